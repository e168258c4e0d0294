using System;
using System.IO;
using System.Text;

namespace com.obrivia.idre.pdf
{
	/// <summary>
	/// Types of the values read back from a PdfCollectionElem (names are kept as strings, numbers as floats).
	/// </summary>
	public enum ElemTypes
	{
		VTNumber = PdfCollectionElem.VAL_FLOAT,
		VTName = PdfCollectionElem.VAL_STRING
	}

	/// <summary>
	/// One object of a PDF file: Data holds its formatted text (dictionaries, arrays) or, with
	/// HasStream, the bytes of its stream described by Dict. It also holds the binary readers used
	/// by PdfFont and the image decoders.
	/// </summary>
	[Serializable]
	public class PdfObject
	{
		public int ID = -1;
		public PdfDocument Doc;
		public PdfDictionary Dict;
		public byte[] Data;
		public int DataSize = -1;
		public bool HasStream;
		public long PosOnFile;

		public PdfObject()
		{
		}

		/// <summary>
		/// Readies the object for writing: a stream gets its /Length, and the dictionary is formatted.
		/// </summary>
		public virtual void FormatObject()
		{
			if (HasStream)
			{
				if (Dict == null)
				{
					Dict = new PdfDictionary();
					Dict.Doc = Doc;
				}
				PdfCollectionElem len = Dict.Get("/Length");
				if (len == null)
					Dict.Add("/Length", Math.Max(DataSize, 0));
				else
					len.SetData(Math.Max(DataSize, 0));
			}
			if (Dict != null)
				Dict.FormatObject();
		}

		/// <summary>
		/// Writes "ID 0 obj ... endobj", recording its offset for the xref table.
		/// </summary>
		public virtual void Save(FileStream ar)
		{
			ar.Flush();
			PosOnFile = ar.Position;
			Write(ar, ID + " 0 obj" + PdfDocument.CR);
			if (HasStream)
			{
				ar.Write(Dict.Data, 0, Dict.DataSize);
				Write(ar, PdfDocument.CR + "stream" + PdfDocument.CR);
				if (Data != null && DataSize > 0)
					ar.Write(Data, 0, DataSize);
				Write(ar, PdfDocument.CR + "endstream");
			}
			else if (Data != null && DataSize > 0)
				ar.Write(Data, 0, DataSize);
			Write(ar, PdfDocument.CR + "endobj" + PdfDocument.CR);
		}

		private static void Write(Stream ar, String s)
		{
			byte[] b = Encoding.GetEncoding(1252).GetBytes(s);
			ar.Write(b, 0, b.Length);
		}

		public String GetIndirectRef()
		{
			return ID + " 0 R";
		}

		/// <summary>
		/// Escapes a text for a PDF literal string: "\", "(", ")" and the control characters.
		/// </summary>
		public static String AdaptString(String s)
		{
			if (s == null)
				return "";
			StringBuilder sb = new StringBuilder(s.Length + 8);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '(': case ')': case '\\': sb.Append('\\').Append(c); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reads an unsigned integer of n bytes, little-endian unless flBigEndian.
		/// </summary>
		public static long GetNUINT(Stream s, int n)
		{
			return GetNUINT(s, n, false);
		}

		public static long GetNUINT(Stream s, int n, bool flBigEndian)
		{
			long ret = 0;
			for (int i = 0; i < n; i++)
			{
				long b = s.ReadByte() & 0xFF;
				if (flBigEndian)
					ret = (ret << 8) | b;
				else
					ret |= b << (8 * i);
			}
			return ret;
		}

		/// <summary>
		/// Reads a signed 16 bit integer, little-endian unless flBigEndian.
		/// </summary>
		public static int GetSHORT(Stream s)
		{
			return GetSHORT(s, false);
		}

		public static int GetSHORT(Stream s, bool flBigEndian)
		{
			return (short) GetNUINT(s, 2, flBigEndian);
		}

		/// <summary>
		/// Reads an unsigned 32 bit integer, little-endian unless flBigEndian.
		/// </summary>
		public static uint GetUINT(Stream s, bool flBigEndian)
		{
			return (uint) GetNUINT(s, 4, flBigEndian);
		}

		/// <summary>
		/// Reads Len bytes as single-byte characters.
		/// </summary>
		public static String GetString(Stream s, int Len)
		{
			StringBuilder sb = new StringBuilder(Len);
			for (int i = 0; i < Len; i++)
				sb.Append((char) (s.ReadByte() & 0xFF));
			return sb.ToString();
		}

		/// <summary>
		/// Reads Len bytes as big-endian UTF-16 characters (Len/2 characters).
		/// </summary>
		public static String GetUNICODEString(Stream s, int Len)
		{
			StringBuilder sb = new StringBuilder(Len / 2);
			for (int i = 0; i < Len / 2; i++)
				sb.Append((char) GetNUINT(s, 2, true));
			return sb.ToString();
		}
	}
}
