/*
 * Holds the items of a PDF array as PdfCollectionElem entries in ObjArray and renders them into
 * Data as bracketed PDF text. Each typed Add wraps a value in a new element. It can return an
 * existing equal element instead, and can insert at the front. PdfDictionary builds these arrays
 * when a key receives a second value. FormatObject asks each element to write itself, so nested
 * objects are formatted at the moment the parent is formatted.
 */
using System;
using System.IO;

namespace com.obrivia.idre.pdf
{
	[Serializable]
	sealed public class PdfArray : PdfObject
	{
		/// <summary>
		/// FormatObject and the lookup loops cast every item to PdfCollectionElem without checking,
		/// so nothing else may be stored here.
		/// </summary>
		internal System.Collections.ArrayList ObjArray = new System.Collections.ArrayList();

		public PdfArray()
			: base()
		{
		}

		public override void FormatObject()
		{
			try
			{
				// Cleared first so that an IOException leaves Data null rather than holding bytes
				// from an earlier format; DataSize is not reset here.
				this.Data = null;

				String Text;
				MemoryStream mem = new MemoryStream();
				Text = "[ ";
				mem.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Text), 0, Text.Length);
                // Items are separated by one space, so items 1, 2.5f and "/Name" give "[ 1 2.50
                // /Name ]", and an empty array gives "[  ]".
                for (int i = 0; i < this.ObjArray.Count; i++)
                {
                    if (i > 0) mem.WriteByte((byte)' ');

                    PdfCollectionElem cur = (PdfCollectionElem)this.ObjArray[i];
                    cur.WriteData(mem);
                }

				Text = " ]";
				mem.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Text), 0, Text.Length);
				mem.Flush();
				this.DataSize = (int) mem.Length;
				this.Data = mem.ToArray();
				mem.Close();
				mem = null;
			}
			catch (System.IO.IOException)
			{
			}
			base.FormatObject();
		}

		public void RemoveAll()
		{
			this.ObjArray.Clear();
			// ObjArray is an empty list afterwards, so later Add, Get or FormatObject calls work
			// on an empty array.
			this.ObjArray = new System.Collections.ArrayList();
		}

		public PdfCollectionElem Add(int Value)
		{
			return Add(Value, true, false);
		}

		public PdfCollectionElem Add(int Value, bool flCheckNoDouble)
		{
			return Add(Value, flCheckNoDouble, false);
		}

		/// <summary>
		/// With flCheckNoDouble set, the first VAL_INT item with the same value is returned and
		/// nothing is added; a float or string that prints the same is not a duplicate. The
		/// returned element is the stored one, so changing it changes the array.
		/// </summary>
		public PdfCollectionElem Add(int Value, bool flCheckNoDouble, bool flAddFirst)
		{
			if (flCheckNoDouble)
			{
				for (int i = 0; i < this.ObjArray.Count; i++)
				{
					PdfCollectionElem elem = (PdfCollectionElem) this.ObjArray[i];
					if (elem.Type == PdfCollectionElem.VAL_INT && (int) elem.Value == Value)
					{
						return elem;
					}
				}
			}
			PdfCollectionElem NewElem = new PdfCollectionElem();
			NewElem.SetData(Value);
			if (flAddFirst)
			{
				this.ObjArray.Insert(0, NewElem);
			}
			else
			{
				this.ObjArray.Add(NewElem);
			}
			return NewElem;
		}

		public PdfCollectionElem Add(String Value)
		{
			return Add(Value, true, false);
		}

		public PdfCollectionElem Add(String Value, bool flCheckNoDouble)
		{
			return Add(Value, flCheckNoDouble, false);
		}

		/// <summary>
		/// Duplicates are found by ordinal string equality against VAL_STRING items only, which
		/// also matches indirect references added through the flRef path.
		/// </summary>
		public PdfCollectionElem Add(String Value, bool flCheckNoDouble, bool flAddFirst)
		{
			if (flCheckNoDouble)
			{
				for (int i = 0; i < this.ObjArray.Count; i++)
				{
					PdfCollectionElem elem = (PdfCollectionElem) this.ObjArray[i];
					if (elem.Type == PdfCollectionElem.VAL_STRING && ((String) elem.Value).Equals(Value))
					{
						return elem;
					}
				}
			}
			PdfCollectionElem NewElem = new PdfCollectionElem();
			NewElem.SetData(Value);
			if (flAddFirst)
			{
				this.ObjArray.Insert(0, NewElem);
			}
			else
			{
				this.ObjArray.Add(NewElem);
			}
			return NewElem;
		}

		public PdfCollectionElem Add(float Value)
		{
			return Add(Value, true, false);
		}

		public PdfCollectionElem Add(float Value, bool flCheckNoDouble)
		{
			return Add(Value, flCheckNoDouble, false);
		}

		/// <summary>
		/// Duplicate detection uses exact float equality, so 0.1f and 0.1000001f are both kept even
		/// though both print as "0.10".
		/// </summary>
		public PdfCollectionElem Add(float Value, bool flCheckNoDouble, bool flAddFirst)
		{
			if (flCheckNoDouble)
			{
				for (int i = 0; i < this.ObjArray.Count; i++)
				{
					PdfCollectionElem elem = (PdfCollectionElem) this.ObjArray[i];
					if (elem.Type == PdfCollectionElem.VAL_FLOAT && ((float) elem.Value) == Value)
					{
						return elem;
					}
				}
			}
			PdfCollectionElem NewElem = new PdfCollectionElem();
			NewElem.SetData(Value);
			if (flAddFirst)
			{
				this.ObjArray.Insert(0, NewElem);
			}
			else
			{
				this.ObjArray.Add(NewElem);
			}
			return NewElem;
		}

		public PdfCollectionElem Add(PdfObject Value)
		{
			return Add(Value, false, true, false);
		}

		public PdfCollectionElem Add(PdfObject Value, bool flRef)
		{
			return Add(Value, flRef, true, false);
		}

		public PdfCollectionElem Add(PdfObject Value, bool flRef, bool flCheckNoDouble)
		{
			return Add(Value, flRef, flCheckNoDouble, false);
		}

		/// <summary>
		/// flRef stores the object's indirect reference text as a VAL_STRING item instead of the
		/// object, so FormatObject writes the reference, not the body. The duplicate check follows
		/// the same choice: references compare as strings, direct objects by reference identity.
		/// </summary>
		public PdfCollectionElem Add(PdfObject Value, bool flRef, bool flCheckNoDouble, bool flAddFirst)
		{
			if (flCheckNoDouble)
			{
				for (int i = 0; i < this.ObjArray.Count; i++)
				{
					PdfCollectionElem elem = (PdfCollectionElem) this.ObjArray[i];
					if (flRef)
					{
						if (elem.Type == PdfCollectionElem.VAL_STRING && ((String) elem.Value).Equals(Value.GetIndirectRef()))
						{
							return elem;
						}
					}
					else
					{
						if (elem.Type == PdfCollectionElem.VAL_PDFOBJ && elem.Value == Value)
						{
							return elem;
						}
					}
				}
			}
			PdfCollectionElem NewElem = new PdfCollectionElem();
			if (flRef)
			{
				NewElem.SetData(Value.GetIndirectRef());
			}
			else
			{
				NewElem.SetData(Value);
			}
			if (flAddFirst)
			{
				this.ObjArray.Insert(0, NewElem);
			}
			else
			{
				this.ObjArray.Add(NewElem);
			}
			return NewElem;
		}

		/// <summary>
		/// Raw bytes are always appended at the end with no duplicate check; only the first
		/// ValueLen bytes are written later.
		/// </summary>
		public PdfCollectionElem Add(Byte[] Value, int ValueLen)
		{
			PdfCollectionElem NewElem = new PdfCollectionElem();
			NewElem.SetData(Value, ValueLen);
			this.ObjArray.Add(NewElem);
			return NewElem;
		}

		/// <summary>
		/// Returns the first VAL_STRING item equal to Value, or null; int, float, object and byte
		/// items are never matched.
		/// </summary>
		public PdfCollectionElem Get(String Value)
		{
			for (int i = 0; i < this.ObjArray.Count; i++)
			{
				PdfCollectionElem elem = (PdfCollectionElem) this.ObjArray[i];
				if (elem.Type == PdfCollectionElem.VAL_STRING && ((String) elem.Value).Equals(Value))
				{
					return elem;
				}
			}
			return null;
		}
	}
}
