using System;
using System.Collections;
using System.Text;

namespace com.obrivia
{
	/// <summary>
	/// Globally unique identifier with Ascii85 conversion helpers.
	/// </summary>
	sealed public class GUID
	{
		private System.Guid iGuid;
		// Normalize the internal data
		private byte[] iGuid_array;

		// konstruktor ***********************************************
		public GUID()
		{
			iGuid = System.Guid.NewGuid();
			iGuid_array = iGuid.ToByteArray();
		}

		/// <summary>
		/// Converts GUID to a string 
		/// </summary>
		/// <returns>A string representation of GUID value</returns>
		public override String ToString()
		{
			return ( iGuid.ToString().ToUpper() );
		}

		/// <summary>
		/// Converts GUID to Ascii85 string
		/// </summary>
		/// <returns>An Ascii85 string representation of GUID value</returns>
		public String toAscii85()
		{
			// Exactly 20 chars: four 5-char blocks, one per 4 bytes of the 16-byte GUID.
			char[] exit_string={(char)0,(char)0,(char)0,(char)0,(char)0, (char)0,(char)0,(char)0,(char)0,(char)0, (char)0,(char)0,(char)0,(char)0,(char)0, (char)0,(char)0,(char)0,(char)0,(char)0};

			// All four blocks must be encoded before building the string; any skipped block would
			// stay as char 0.
			encode85(iGuid_array, exit_string, 0);
			encode85(iGuid_array, exit_string, 1);
			encode85(iGuid_array, exit_string, 2);
			encode85(iGuid_array, exit_string, 3);

			StringBuilder sbuil=new StringBuilder(20);
			for (int i=0; i<20; i++)
				sbuil.Append(exit_string[i]);

			return sbuil.ToString();
		}

		/// <summary>
		/// A local routine used to encode data in Ascii85 encoding mode
		/// </summary>
		/// <param name="dataIn">The input data</param>
		/// <param name="dataOut">The resultant output array</param>
		/// <param name="dw">The index of the 4-byte block to encode</param>
		private static void encode85(byte[] dataIn, char[]  dataOut, int dw)
		{
			// Block dw covers bytes 4*dw..4*dw+3, read with byte 4*dw+3 as the most significant;
			// dw runs 0..3 over the 16 GUID bytes. The long keeps values above 0x7FFFFFFF
			// positive.
			int idx=3+(dw<<2);
			long sum= (((long)dataIn[idx]<<24) & 0xFF000000);
			idx--;
			sum+=(((long)dataIn[idx]<<16)	 & 0x00FF0000);
			idx--;
			sum+=(((long)dataIn[idx]<<8)	 & 0x0000FF00);
			idx--;
			sum+=(dataIn[idx] & 0x000000FF);
				
			// Each 4-byte block becomes 5 digits with offset 40, least significant digit first in
			// the output, so the code uses chars 40..124. Example: a block value of 85 gives chars
			// 40,41,40,40,40.
			dataOut[4+dw*5]=(char)(sum/85/85/85/85 + 40);
			sum=sum%(85*85*85*85);
			dataOut[3+dw*5]=(char)(sum/85/85/85 + 40);
			sum=sum%(85*85*85);
			dataOut[2+dw*5]=(char)(sum/85/85 + 40);
			sum=sum%(85*85);
			dataOut[1+dw*5]=(char)(sum/85 + 40);
			sum=sum%(85);
			dataOut[0+dw*5]=(char)(sum + 40);
		}

		/// <summary>
		/// A routine to decode data
		/// </summary>
		/// <param name="dataIn">The encoded data</param>
		/// <param name="dataOut">The resultant decoded data</param>
		/// <param name="dw">The index of the 5-character block to decode</param>
		private  static void decode85(char[] dataIn, byte[]  dataOut, int dw)
		{
			// Reverses encode85: the char at 4+5*dw is the most significant digit. Input chars
			// must lie in 40..124 or the sum leaves the 32-bit range and the byte casts wrap.
			int idx=4+(dw*5);
			long sum=( ((long)(dataIn[idx] - 40))   * 85L * 85L * 85L * 85L );
			idx--;
			sum+=(((long)(dataIn[idx] - 40)) * 85L * 85L * 85L);
			idx--;
			sum+=(((long)(dataIn[idx] - 40)) * 85L * 85L);
			idx--;
			sum+=(((long)(dataIn[idx] - 40)) * 85L);
			idx--;
			sum+=((long)(dataIn[idx] - 40));
			idx--;
			// Splits the sum back into four bytes, with the highest byte at index 3+4*dw, matching
			// the order encode85 reads them in.
			dataOut[3 + (dw<<2)]=(byte)(sum / (256*256*256));
			sum %= (256*256*256);
			dataOut[2 + (dw<<2)]=(byte)(sum / (256*256));
			sum %= (256*256);
			dataOut[1 + (dw<<2)]=(byte)(sum / (256));
			sum %= (256);
			dataOut[0 + (dw<<2)]=(byte)sum;
		}

		/// <summary>
		/// A routine to convert number to string with pre-pending zeros
		/// </summary>
		/// <param name="Num">The number</param>
		/// <param name="NumDigits">The number of digits</param>
		/// <returns>More likely than not, a prepended zero string representation</returns>
		private static String HexFull(int Num, int NumDigits)
		{
			// Pads on the left to NumDigits. Longer values are never cut, and a negative Num
			// prints as 8 hex digits.
			StringBuilder sbuf=new StringBuilder(Convert.ToString(Num, 16).ToUpper());
			for (int i = sbuf.Length; i < NumDigits; i++)
				sbuf.Insert(0, '0');
			return(sbuf.ToString());
		}

		/// <summary>
		/// Converts array of bytes to a string (binary) representation of GUID
		/// </summary>
		/// <param name="Guid">The GUID</param>
		/// <returns>A formatted string with dashes and such</returns>
		public static String GUID2Str(byte[] Guid)
		{
			int i, hi, lo, c, d2, d3;
			byte[] d4=new byte[8];
			// The first four bytes are read as two little-endian 16-bit words, and hi is printed
			// first, so bytes 0-3 reverse into the first group of 8 hex digits. This is the
			// inverse of GUID2DocID's byte layout.
			c=Guid[0]+(Guid[1]*256);
			hi=Guid[2]+(Guid[3]*256);
			d2=Guid[4]+(Guid[5]*256);
			d3=Guid[6]+ (Guid[7] * 256);
			for (i=0; i<8; i++)
				d4[i]=Guid[8+i];
			StringBuilder sbuilder=new StringBuilder();
			sbuilder.Append(HexFull(hi, 4));
			sbuilder.Append(HexFull(c, 4));
			sbuilder.Append("-");
			sbuilder.Append(HexFull(d2, 4));
			sbuilder.Append("-");
			sbuilder.Append(HexFull(d3, 4));
			sbuilder.Append("-");
			for (i=0; i<8; i++)
			{
				// Bytes 8-15 print in stored order, with a dash after the second one to give the
				// 4-12 final groups.
				sbuilder.Append(HexFull(d4[i], 2));
				if (i==1)
					sbuilder.Append("-");
			}
			return(sbuilder.ToString());
		}


		/// <summary>
		/// Converts a string (binary) GUID to Ascii85 representation
		/// </summary>
		/// <param name="sGuid">The GUID</param>
		public static string GUID2DocID(string sGuid)
		{
            byte[] GUID = new byte[16];
            char[] DocID = new char[20];

			// Offsets assume the 36-char dashed form. Bytes 0-3 come from the first group reversed
			// and bytes 4-7 from the next two groups with each pair swapped, which matches the
			// byte order of Guid.ToByteArray. The last 8 bytes keep text order. A shorter or
			// malformed string throws.
			GUID[0]=Convert.ToByte(sGuid.Substring(6, 2), 16);
			GUID[1]=Convert.ToByte(sGuid.Substring(4, 2), 16);
			GUID[2]=Convert.ToByte(sGuid.Substring(2, 2), 16);
			GUID[3]=Convert.ToByte(sGuid.Substring(0, 2), 16);
			GUID[4]=Convert.ToByte(sGuid.Substring(11, 2), 16);
			GUID[5]=Convert.ToByte(sGuid.Substring(9, 2), 16);
			GUID[6]=Convert.ToByte(sGuid.Substring(16, 2), 16);
			GUID[7]=Convert.ToByte(sGuid.Substring(14, 2), 16);
			GUID[8]=Convert.ToByte(sGuid.Substring(19, 2), 16);
			GUID[9]=Convert.ToByte(sGuid.Substring(21, 2), 16);
			GUID[10]=Convert.ToByte(sGuid.Substring(24, 2), 16);
			GUID[11]=Convert.ToByte(sGuid.Substring(26, 2), 16);
			GUID[12]=Convert.ToByte(sGuid.Substring(28, 2), 16);
			GUID[13]=Convert.ToByte(sGuid.Substring(30, 2), 16);
			GUID[14]=Convert.ToByte(sGuid.Substring(32, 2), 16);
			GUID[15]=Convert.ToByte(sGuid.Substring(34, 2), 16);

			encode85(GUID, DocID, 0);
			encode85(GUID, DocID, 1);
			encode85(GUID, DocID, 2);
			encode85(GUID, DocID, 3);

			StringBuilder sbuf=new StringBuilder();
			sbuf.Length=20;
			for (int i=0; i<20; i++)
				sbuf[i]=DocID[i];
			return(sbuf.ToString());
		}

				/// <summary>
		/// Converts a Ascii85 format DocID to a string (binary) GUID
		/// </summary>
		/// <param name="sDocID">The DocID</param>
		public static string DocID2GUID(string sDocID)
		{
            // Only the first 20 chars are read. A shorter string throws, and any extra chars are
            // ignored.
            char[] DocID = new char[20];
            byte[] GUID = new byte[16];
			
			for (int i=0; i<20; i++)
				DocID[i]=sDocID[i];

			decode85(DocID, GUID, 0);
			decode85(DocID, GUID, 1);
			decode85(DocID, GUID, 2);
			decode85(DocID, GUID, 3);
			// Returns the uppercase dashed form. Feeding it back through GUID2DocID gives the same
			// DocID.
			return(GUID2Str(GUID));
		}



	}

	/// <summary>
	/// Description of IDArray.
	/// </summary>
	public class IDArray
	{
		private ArrayList arr;
		public const int NOTFOUND = -1; // what FindValue answers when nothing matches

		/// <summary>
		/// Constructor
		/// </summary>
		public IDArray()
		{
			this.arr = new ArrayList();
		}

		/// <summary>
		/// Constructor using native values to initialize array
		/// </summary>
		/// <param name="value">Array of native values</param>
		public IDArray(object[] value)
		{
			this.arr = new ArrayList();
			for (int i = 0; i < value.Length; i++)
				this.arr.Add(IDMap.Wrap(value[i]));
		}

		/// <summary>
		/// Returns the length of the array
		/// </summary>
		public int Size()
		{
			return this.arr.Count;
		}

		/// <summary>
		/// Gets the native system array in which the values are stored
		/// </summary>
		/// <returns>System Array</returns>
		public ArrayList GetNative()
		{
			return this.arr;
		}

		/// <summary>
		/// Sets the element of the array at the given index
		/// </summary>
		/// <param name="Index">IDVariant Index of param</param>
		/// <param name="value">IDVariant value to set at index</param>
		public void set_Value(IDVariant Index, IDVariant value)
		{
			// Writing past the end pads the list with empty IDVariant values up to Index, so the
			// index never goes out of range. A negative index still throws from the list.
			EnsureLength(Index.intValue() + 1); // Make sure this element exists; might make array longer
			// Stores a copy, so later changes to the caller's IDVariant do not reach the array.
			this.arr[Index.intValue()] = (IDVariant)(new IDVariant(value));
		}

		/// <summary>
		/// Gets the element of the array at the given index
		/// </summary>
		/// <param name="Index">IDVariant Index of param</param>
		public IDVariant get_Value(IDVariant Index)
		{
			// Replacing the element if it's one of the single instance values
			Object obj = this.arr[Index.intValue()];
			if (obj == null)
			{
				return new IDVariant();
			}
			else if (obj == (Object)IDVariant.TRUE || obj == (Object)IDVariant.FALSE)
			{
				obj = new IDVariant((IDVariant)obj);
			}

			if (obj is IDVariant)
			{
				return (IDVariant)obj;
			}
			else
			{
				// Items that are not IDVariant (maps, arrays, raw objects) come back as an empty
				// IDVariant rather than throwing.
				return new IDVariant();
			}
		}

		/// <summary>
		/// Adds value to the end of the array
		/// </summary>
		/// <param name="value">value to add IDVariant</param>
		/// <returns>the index where it was added</returns>
		public IDVariant add_Value(IDVariant value)
		{
			this.arr.Add((IDVariant)(new IDVariant(value)));
			return new IDVariant((long)(this.Size() - 1));
		}

		public IDVariant this[IDVariant Index] { get { return get_Value(Index); } set { set_Value(Index, value); } }

		public void Remove(IDVariant Index)
		{
			this.arr.RemoveAt(Index.intValue());
		}

		public void Clear()
		{
			this.arr.Clear();
		}

		public void set_Object(IDVariant Index, Object value)
		{
			EnsureLength(Index.intValue() + 1); // Make sure this element exists; might make array longer
			// Unlike set_Value, this stores the reference itself with no copy or wrapping.
			this.arr[Index.intValue()] = (Object)value;
		}
		public Object get_Object(IDVariant Index)
		{
			Object obj = this.arr[Index.intValue()];
			// A Type of 0 IDVariant, such as the padding added by EnsureLength, reads back as
			// null.
			if (obj is IDVariant && ((IDVariant)obj).Type == 0)
				return null;
			return obj;
		}
		public IDVariant add_Object(Object value)
		{
			this.arr.Add((Object)value);
			return new IDVariant((long)(this.Size() - 1));
		}

		public void set_Boolean(IDVariant Index, bool value)
		{
			this.set_Object(Index, IDMap.Wrap(value));
		}

		public IDVariant add_Boolean(bool value)
		{
			return (IDVariant)add_Object(IDMap.Wrap(value));
		}

		/// <summary>
		/// Forces the array to have a minimum level (length)
		/// </summary>
		/// <param name="newLength">The minimum length</param>
		public void EnsureLength(int newLength)
		{
			// Does nothing when the list is already at least newLength long; it never shrinks the
			// list.
			for (int i = this.arr.Count; i < newLength; i++)
				this.arr.Add(new IDVariant());
		}

		/// <summary>
		/// Sorts the array
		/// </summary>
		public void Sort()
		{
			// ArrayList.Sort needs every element to be IComparable with the others; mixed types
			// can throw InvalidOperationException.
			this.arr.Sort();
		}

		/// <summary>
		/// Finds (first instance of) an IDVariant value in the array and returns the index
		/// </summary>
		/// <param name="value">The value to search for</param>
		/// <param name="CaseSensitive">Whether the comparison is case sensitive</param>
		/// <returns>The index of the value, or -1 if not found</returns>
		public IDVariant FindValue(IDVariant value, bool CaseSensitive)
		{
			for (int index = 0; index < this.arr.Count; index++)
			{
				Object obj = this.arr[index];
				if (obj != null && obj is IDVariant)
				{
					IDVariant orig = (IDVariant)obj;
					// Only IDVariant items are compared; other objects are skipped in both modes.
					// The first match wins.
					if (CaseSensitive && orig.compareTo((Object)value) == 0)
					{
						return new IDVariant((long)index);
					} 
					else if (!CaseSensitive && orig.CompareToIgnoreCase(value) == 0)
					{
						return new IDVariant((long)index);
					}
				}
			}
			return new IDVariant(-1L);
		}

		public IDVariant FindObject(Object value)
		{
			for (int index = 0; index < this.arr.Count; index++)
			{
				Object obj = this.arr[index];
				// Uses the stored object's Equals, so an IDVariant item matches only by its own
				// Equals rule.
				if (obj != null && obj.Equals(value))
				{
					return new IDVariant((long)index);
				}
			}
			return new IDVariant(-1L);
		}


		public IDVariant GetDataType(IDVariant Index)
		{
			return (new IDVariant((long)IDMap.GetDataType(this.arr[Index.intValue()])));
		}

		/// <summary>
		/// Returns JSON array string representation of the IDArray
		/// </summary>
		/// <param name="sb">String builder used to build the string</param>
		/// <returns>String builder used to build the string</returns>
		public StringBuilder ToJSON(StringBuilder sb)
		{
			sb.Append("[");
			for (int i = 0; i < this.arr.Count; i++)
			{
				if (i > 0)
					sb.Append(",");

				Object obj = this.arr[i];
				if (obj is IDMap)
				{
					((IDMap)obj).ToJSON(sb);
				}
				else if (obj is IDArray)
				{
					((IDArray)obj).ToJSON(sb);
				}
				else if (obj is IDVariant)
				{
					((IDVariant)obj).ToJSON(sb);
				}
				else
				{
					// Items of any other type, including null, are written as JSON null so that
					// the array length is kept.
					sb.Append("null");
				}
			}
			sb.Append("]");
			return sb;
		}
	}
}
