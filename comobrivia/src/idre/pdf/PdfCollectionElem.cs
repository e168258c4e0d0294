/*
 * A tagged value cell shared by PdfArray and PdfDictionary: Type says which kind of payload Value
 * holds, and WriteData renders it as PDF text into a stream. The SetData overloads always set Type
 * and Value together. ChangeToArray wraps the current value in a new PdfArray held by this
 * element. The typed accessors unbox Value for callers.
 */
using System;
using System.IO;
using System.Globalization;

namespace com.obrivia.idre.pdf
{
	[Serializable]
	sealed public class PdfCollectionElem
	{
		public const int VAL_NULL		= 0;
		public const int VAL_INT		= 1;
		public const int VAL_FLOAT		= 2;
		public const int VAL_STRING		= 3;
		public const int VAL_PDFOBJ		= 4;
		public const int VAL_BYTEBUFF	= 5;

		public int Type;
		public Object Value;
		/// <summary>
		/// Meaningful only for VAL_BYTEBUFF, where it is the number of bytes WriteData writes; -1
		/// otherwise.
		/// </summary>
		public int ValueLen;

		public PdfCollectionElem()
		{
			this.Type = VAL_NULL;
			this.Value = null;
			this.ValueLen = -1;
		}

		public void SetData(int NewValue)
		{
			this.Type = VAL_INT;
			this.Value = NewValue;
		}

		public void SetData(float NewValue)
		{
			this.Type = VAL_FLOAT;
			this.Value = NewValue;
		}

		public void SetData(string NewValue)
		{
			this.Type = VAL_STRING;
			this.Value = NewValue;
		}

		public void SetData(PdfObject NewValue)
		{
			this.Type = VAL_PDFOBJ;
			this.Value = NewValue;
		}

		public void SetData(Byte[] NewValue,int Len)
		{
			this.Type = VAL_BYTEBUFF;
			this.Value = NewValue;
			this.ValueLen = Len;
		}

		/// <summary>
		/// Moves rather than copies: the source loses its Value but keeps its Type, so only this
		/// element should be read afterwards.
		/// </summary>
		public void SetData(PdfCollectionElem NewValue)
		{
			this.Type = NewValue.Type;
			this.Value = NewValue.Value;
			this.ValueLen = NewValue.ValueLen;
			NewValue.Value = null;
		}

		/// <summary>
		/// Strings are written exactly as stored, so they must already be PDF tokens such as names
		/// or references. Floats always get two decimals and a dot separator whatever the culture,
		/// so 1.5f writes "1.50" and 0.004f writes "0.00".
		/// </summary>
		public void WriteData(MemoryStream ar)
		{
			String s = "";
			switch(this.Type)
			{
				case VAL_NULL:
					return;

				case VAL_INT:
					s = ((int) this.Value).ToString();
					break;

				case VAL_FLOAT:
					NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
					nfi.NumberDecimalSeparator = ".";
					s = ((float) this.Value).ToString("0.00", nfi);
					break;

				case VAL_STRING:
					s = (string) this.Value;
					break;

				case VAL_PDFOBJ:
					PdfObject pt = (PdfObject) this.Value;
					// The object is formatted each time it is written, so changes made to it after
					// it was added still appear.
					pt.FormatObject();
					ar.Write(pt.Data, 0, pt.DataSize);
					return;

				case VAL_BYTEBUFF:
					ar.Write((byte[]) this.Value, 0, this.ValueLen);
					return;
			}
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(s), 0, s.Length);
		}

		/// <summary>
		/// Replaces this element's value with a new PdfArray whose only item is the old value, and
		/// returns that array so the caller can append. An element holding 5 becomes [ 5 ], and
		/// after Add(7) it writes "[ 5 7 ]". A VAL_NULL element becomes an empty array.
		/// </summary>
		public PdfArray ChangeToArray()
		{
			int oldType = this.Type;
			int TVal_INT = 0;
			float TVal_FLOAT = 0;
			String TVal_STRING = "";
			com.obrivia.idre.pdf.PdfObject TVal_PDFOBJ = null;
			Byte[] TVal_BYTEBUFF = null;
			int TValueLen = 0;

			switch(oldType)
			{
				case VAL_INT:
					TVal_INT = (int) this.Value;
					break;
				case VAL_FLOAT:
					TVal_FLOAT = (float) this.Value;
					break;
				case VAL_STRING:
					TVal_STRING = (string) this.Value;
					break;
				case VAL_PDFOBJ:
					TVal_PDFOBJ = (com.obrivia.idre.pdf.PdfObject) this.Value;
					break;
				case VAL_BYTEBUFF:
					TVal_BYTEBUFF = (Byte[]) this.Value;
					TValueLen = this.ValueLen;
					break;
			}
			if (oldType != VAL_PDFOBJ && oldType != VAL_STRING)
			{
				this.Value = null;
			}
			PdfArray TArray = new PdfArray();
			this.SetData(TArray);
			switch(oldType)
			{
				case VAL_INT:
					TArray.Add(TVal_INT);
					break;
				case VAL_FLOAT:
					TArray.Add(TVal_FLOAT);
					break;
				case VAL_STRING:
					TArray.Add(TVal_STRING);
					break;
				case VAL_PDFOBJ:
					TArray.Add(TVal_PDFOBJ);
					break;
				case VAL_BYTEBUFF:
					TArray.Add(TVal_BYTEBUFF,TValueLen);
					break;
			}
			return TArray;
		}


		internal int intValue()
		{
			// The message is only a warning: the unboxing still runs, so a Value of another type
			// throws InvalidCastException and a null Value throws NullReferenceException.
			if (this.Type != VAL_INT)
			{
				Console.Error.WriteLine("[PdfCollectionElem::intValue] wrong type (" + this.Type + ")");
				Console.Error.Flush();
			}
			return (int) this.Value;
		}

		internal float floatValue()
		{
			if (this.Type != VAL_FLOAT)
			{
				Console.Error.WriteLine("[PdfCollectionElem::floatValue] wrong type (" + this.Type + ")");
				Console.Error.Flush();
			}
			return (float) this.Value;
		}

		internal String stringValue()
		{
			// A mismatched non-string Value still throws InvalidCastException at the cast after
			// the message; a null Value is returned as null.
			if (this.Type != VAL_STRING)
			{
				Console.Error.WriteLine("[PdfCollectionElem::stringValue] wrong type (" + this.Type + ")");
				Console.Error.Flush();
			}
			return (String) this.Value;
		}

		internal PdfObject pdfObjectValue()
		{
			if (this.Type != VAL_PDFOBJ)
			{
				Console.Error.WriteLine("[PdfCollectionElem::pdfObjectValue] wrong type (" + this.Type + ")");
				Console.Error.Flush();
			}
			return (PdfObject) this.Value;
		}
	}
}
