/*
 * Holds PDF dictionary entries keyed by name text, each value a PdfCollectionElem, and renders
 * them into Data as "<< /Key value ... >>". Adding under a key that already has a different value
 * does not overwrite it. The existing element is turned into, or extended as, a PdfArray holding
 * all the values. Add(PdfDictionary) merges another dictionary entry by entry through the typed
 * Add overloads, moving or copying object values. Formatting is done by PdfCollectionElem and
 * PdfArray, so nested values are formatted when this dictionary is.
 */
using System;
using System.IO;

namespace com.obrivia.idre.pdf
{
	[Serializable]
	public class PdfDictionary : PdfObject
	{
		/// <summary>
		/// Keys are written exactly as given, so they must carry the leading slash, as in "/Type".
		/// Hashtable enumeration order is unspecified, so entries may be written in any order.
		/// </summary>
		public System.Collections.Hashtable Dictionary = new System.Collections.Hashtable();

		public PdfDictionary()
			: base()
		{
		}

		public override void FormatObject()
		{
			PdfCollectionElem Val;
			String NextKey;
			try
			{
				this.Data = null;

				String Text;
				MemoryStream mem = new MemoryStream();
				Text = "<< ";
				mem.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Text), 0, Text.Length);
				System.Collections.IEnumerator Enum = this.Dictionary.Keys.GetEnumerator();
				while (Enum.MoveNext())
				{
					NextKey = (String) Enum.Current;
					Val = (PdfCollectionElem) this.Dictionary[(object) NextKey];

					// Each entry is written as the key, a space, the value's text and then a line
					// break.
					Text = NextKey + " ";
					mem.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Text), 0, Text.Length);
					Val.WriteData(mem);
					mem.Write(System.Text.Encoding.GetEncoding(1252).GetBytes("\n"), 0, com.obrivia.idre.pdf.PdfDocument.CR_LEN);
				}

				Text = ">>";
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

		public virtual void RemoveAll()
		{
			this.Dictionary.Clear();
		}

		public virtual PdfCollectionElem Add(String Key, int Value)
		{
			return Add(Key, Value, true);
		}

		/// <summary>
		/// The returned element is always the dictionary's entry, never an array item. With the
		/// check on, re-adding the same int returns the entry unchanged; any other existing value
		/// is kept and the new one joins it. So Add("/Kids", 1) then Add("/Kids", 2) writes "/Kids
		/// [ 1 2 ]", and with the check off, adding 1 twice writes "/Kids [ 1 1 ]".
		/// </summary>
		public virtual PdfCollectionElem Add(String Key, int Value, bool flCheckNoDouble)
		{
			PdfCollectionElem oldElem = Get(Key);
			if (flCheckNoDouble)
			{
				if (oldElem != null && oldElem.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_INT && (int) oldElem.Value == Value)
				{
					return oldElem;
				}
			}
			if (oldElem == null)
			{
				oldElem = new PdfCollectionElem();
				oldElem.SetData(Value);
				this.Dictionary[(object) Key] = oldElem;
			}
			else
			{
				PdfArray TArray = oldElem.ChangeToArray();
				TArray.Add(Value);
			}
			return oldElem;
		}

		public virtual PdfCollectionElem Add(String Key, float Value)
		{
			return Add(Key, Value, true);
		}

		/// <summary>
		/// Same rules as the int overload, with exact float comparison for the duplicate check.
		/// </summary>
		public virtual PdfCollectionElem Add(String Key, float Value, bool flCheckNoDouble)
		{
			PdfCollectionElem oldElem = Get(Key);
			if (flCheckNoDouble)
			{
				if (oldElem != null && oldElem.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_FLOAT && (float) oldElem.Value == Value)
				{
					return oldElem;
				}
			}
			if (oldElem == null)
			{
				oldElem = new PdfCollectionElem();
				oldElem.SetData(Value);
				this.Dictionary[(object) Key] = oldElem;
			}
			else
			{
				PdfArray TArray = oldElem.ChangeToArray();
				TArray.Add(Value);
			}
			return oldElem;
		}

		public virtual PdfCollectionElem Add(String Key, string Value)
		{
			return Add(Key, Value, true);
		}

		/// <summary>
		/// Same rules as the int overload; the duplicate check uses ordinal string equality.
		/// </summary>
		public virtual PdfCollectionElem Add(String Key, string Value, bool flCheckNoDouble)
		{
			PdfCollectionElem oldElem = Get(Key);
			if (flCheckNoDouble)
			{
				if (oldElem != null && oldElem.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_STRING && ((String) oldElem.Value).Equals(Value))
				{
					return oldElem;
				}
			}
			if (oldElem == null)
			{
				oldElem = new PdfCollectionElem();
				oldElem.SetData(Value);
				this.Dictionary[(object) Key] = oldElem;
			}
			else
			{
				PdfArray TArray = oldElem.ChangeToArray();
				TArray.Add(Value);
			}
			return oldElem;
		}

		public virtual PdfCollectionElem Add(String Key, PdfObject Value)
		{
			return Add(Key, Value, false, true);
		}

		public virtual PdfCollectionElem Add(String Key, PdfObject Value, bool flRef)
		{
			return Add(Key, Value, flRef, true);
		}

		/// <summary>
		/// Unlike the scalar overloads, an existing array or dictionary value is extended in place.
		/// An array gets the object, or its reference, appended with the same duplicate rule, and a
		/// nested dictionary receives the object under the same key. Any other existing value is
		/// first wrapped with ChangeToArray.
		/// </summary>
		public virtual PdfCollectionElem Add(String Key, PdfObject Value, bool flRef, bool flCheckNoDouble)
		{
			PdfCollectionElem oldElem = Get(Key);
			if (flCheckNoDouble)
			{
				if (flRef)
				{
					if (oldElem != null && oldElem.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_STRING && ((String) oldElem.Value).Equals(Value.GetIndirectRef()))
					{
						return oldElem;
					}
				}
				else
				{
					if (oldElem != null && oldElem.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_PDFOBJ && (PdfObject) oldElem.Value == Value)
					{
						return oldElem;
					}
				}
			}
			if (oldElem == null)
			{
				oldElem = new PdfCollectionElem();
				if (flRef)
				{
					oldElem.SetData(Value.GetIndirectRef());
				}
				else
				{
					oldElem.SetData(Value);
				}
				this.Dictionary[(object) Key] = oldElem;
			}
			else
			{
				if (oldElem.Value is PdfArray)
				{
					if (flRef)
					{
						((PdfArray) oldElem.Value).Add(Value.GetIndirectRef(), flCheckNoDouble);
					}
					else
					{
						((PdfArray) oldElem.Value).Add(Value, flCheckNoDouble);
					}
				}
				else if (oldElem.Value is PdfDictionary)
				{
					((PdfDictionary) oldElem.Value).Add(Key, Value, flRef, flCheckNoDouble);
				}
				else
				{
					PdfArray TArray = oldElem.ChangeToArray();
					if (flRef)
					{
						TArray.Add(Value.GetIndirectRef());
					}
					else
					{
						TArray.Add(Value);
					}
				}
			}
			return oldElem;
		}

		public virtual void Add(PdfDictionary NewDict)
		{
			Add(NewDict, true);
		}

		/// <summary>
		/// Each entry of NewDict goes through the typed Add overloads, so existing keys here gain
		/// arrays and duplicate checks apply. Byte-buffer and VAL_NULL entries are skipped, and
		/// after a move NewDict is left empty.
		/// </summary>
		public virtual void Add(PdfDictionary NewDict, bool flMove)
		{
			System.Collections.IEnumerator Enum = NewDict.Dictionary.Keys.GetEnumerator();
			while (Enum.MoveNext())
			{
				String Key = (String) Enum.Current;
				PdfCollectionElem Val = (PdfCollectionElem) NewDict.Dictionary[(object) Key];
				switch (Val.Type)
				{
					case PdfCollectionElem.VAL_INT:
						Add(Key, (int) Val.Value);
						break;
					case PdfCollectionElem.VAL_FLOAT:
						Add(Key, (float) Val.Value);
						break;
					case PdfCollectionElem.VAL_STRING:
						Add(Key, (String) Val.Value);
						break;
					case PdfCollectionElem.VAL_PDFOBJ:
						// Moving adds the object itself, not a reference, and empties the source
						// element so it no longer points at the moved object.
						if (flMove)
						{
							Add(Key, Val.pdfObjectValue());
							Val.Type = PdfCollectionElem.VAL_NULL;
							Val.Value = null;
						}
						else
						{
							// Copying handles arrays only: a new array is added under the key and
							// filled with the int, float and string items, without duplicate
							// checks. Nested objects and non-array objects are reported on the
							// error stream and dropped.
							PdfObject TVal = Val.pdfObjectValue();
							if (TVal is PdfArray)
							{
								PdfArray TArr = new PdfArray();
								Add(Key, TArr);
								for (int i = 0; i < ((PdfArray) TVal).ObjArray.Count; i++)
								{
									PdfCollectionElem TVal2 = (PdfCollectionElem) ((PdfArray) TVal).ObjArray[i];
									if (TVal2.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_INT)
									{
										TArr.Add(TVal2.intValue(), false);
									}
									else if (TVal2.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_FLOAT)
									{
										TArr.Add(TVal2.floatValue(), false);
									}
									else if (TVal2.Type == com.obrivia.idre.pdf.PdfCollectionElem.VAL_STRING)
									{
										TArr.Add(TVal2.stringValue(), false);
									}
									else
									{
										Console.Error.WriteLine("[PdfDictionary::Add] Can't add a PdfObject contained in an array");
										Console.Error.Flush();
									}
								}
							}
							else
							{
								Console.Error.WriteLine("[PdfDictionary::Add] Don't know how to move a PdfObject between two dictionaries");
								Console.Error.Flush();
							}
						}
						break;
				}
			}
			if (flMove)
			{
				NewDict.RemoveAll();
			}
		}

		/// <summary>
		/// Returns null when the key is absent; the Hashtable indexer throws ArgumentNullException
		/// for a null key.
		/// </summary>
		public virtual PdfCollectionElem Get(String Key)
		{
			PdfCollectionElem result = (PdfCollectionElem) this.Dictionary[(object) Key];
			return result;
		}
	}
}
