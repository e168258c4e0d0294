/*
 * Builds a PDF page content stream out of text operators. Drawing calls format their numbers with
 * FormatDouble and pass each operator string to Add, which writes it after a newline into the
 * inherited Data buffer at one byte per char. A t_GRState cache holds the last value written for
 * each setting, so setters write an operator only when the value changes; SetRotation and
 * UndoRotation push and pop copies of that cache around q/Q. AddText records the fonts it uses.
 * FormatObject later sets /Length to the bytes written and registers those fonts in the parent
 * page's resources.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;

namespace com.obrivia.idre.pdf
{
	// Helper class for tracking the graphics state
	class t_GRState
	{
		/// <summary>
		/// Each field holds the value last written to the stream, so setters can skip repeats; -1
		/// in the dash and color fields means no value has been written yet.
		/// </summary>
		internal double		LineWidth;
		internal int		LineCap;
		internal int		LineJoin;
		internal double		LineMiterLimit;
		internal int		DashPhase;
		internal double		DashOn;
		internal double		DashOff;
		internal int		LineColorRGB;
		internal int		LineColorGray;
		internal int		FillColorRGB;
		internal int		FillColorGray;
		internal int		TextMode;
		internal String		TextFont;
		internal double		Rotation;

		/// <summary>
		/// Sets the values a PDF content stream starts with (width 1, miter limit 10, butt caps,
		/// miter joins) and marks colors and dash as unset.
		/// </summary>
		internal void Reset()
		{
			LineWidth			= 1.0;
			LineCap				= 0;
			LineJoin			= 0;
			LineMiterLimit		= 10.0;
			DashPhase			= 0;
			DashOn				= -1;
			DashOff				= -1;
			LineColorRGB		= -1;
			LineColorGray		= -1;
			FillColorRGB		= -1;
			FillColorGray		= -1;
			TextMode			= 0;
			TextFont			= "";
			Rotation			= 0.0;
		}

		/// <summary>
		/// MemberwiseClone gives an independent copy here, because every field is a value type or
		/// an immutable string.
		/// </summary>
		internal t_GRState Copy()
		{
			return (t_GRState)MemberwiseClone();
		}
	}


	[Serializable]
	public sealed class PdfGraphics : PdfObject
	{
		public  const int LINE_CAP_BUTTCAP	= 0;
		public  const int LINE_CAP_ROUND	= 1;
		public  const int LINE_CAP_SQUARE	= 2;
		public  const int LINE_JOIN_MITER	= 0;
		public  const int LINE_JOIN_ROUND	= 1;
		public  const int LINE_JOIN_BEVEL	= 2;
		public  const int TEXT_FILL			= 0;
		public  const int TEXT_STRO			= 1;
		public  const int TEXT_FILL_STRO	= 2;
		public  const int TEXT_NONE			= 3;
		public  const int TEXT_FILL_CLIP	= 4;
		public  const int TEXT_STRO_CLIP	= 5;
		public  const int TEXT_FILL_STRO_CLIP= 6;
		public  const int TEXT_CLIP			= 7;

		/// <summary>
		/// Page whose resources receive the fonts used here; FormatObject dereferences it whenever
		/// Fonts is non-empty.
		/// </summary>
		internal PdfDictionary ParentPage;
		/// <summary>
		/// Fonts referenced by AddText, each added once, so that FormatObject can register them.
		/// </summary>
		internal ArrayList	Fonts = new ArrayList();
		internal t_GRState	CurrState = new t_GRState();
		/// <summary>
		/// Text cursor set by AddRectangle to a rectangle's top-left corner and consumed by the
		/// next AddText that has no explicit position.
		/// </summary>
		internal double		CursTx, CursTy;
		/// <summary>
		/// Copies of CurrState pushed by SetRotation and popped by UndoRotation.
		/// </summary>
		System.Collections.Stack	SavedStates = new System.Collections.Stack();

		/// <summary>
		/// Bytes written into Data so far; DataSize is the buffer's capacity until FormatObject
		/// sets it to this count.
		/// </summary>
		int					CurrentLen; 


		public PdfGraphics()
		{
			CursTx = CursTy = 0.0;
			ParentPage = null;
			// HasStream is set because the drawing operators are written as this object's stream
			// data.
			HasStream = true;
			CurrentLen = 0;
			CurrState.Reset();
		}

		/// <summary>
		/// Formats with two decimals and a fixed '.' separator, so the output doesn't depend on the
		/// current culture; 2 becomes "2.00" and 0.5 becomes "0.50".
		/// </summary>
		internal String FormatDouble(double data)
		{
			NumberFormatInfo NumberFormat = new NumberFormatInfo();
			NumberFormat.NumberDecimalSeparator = ".";
			return data.ToString("0.00", NumberFormat);
		}

		/// <summary>
		/// Appends one operator line; a DataSize of -1 means no buffer has been allocated yet.
		/// </summary>
		public void Add(String Str)
		{
			if (DataSize == -1)
			{
				// The first buffer holds 200 bytes, or the string plus separator plus 10 spare
				// bytes if that is larger.
				DataSize = 200;
				if (PdfDocument.CR_LEN + Str.Length > DataSize)
					DataSize = PdfDocument.CR_LEN + Str.Length + 10;
				Data = new byte[DataSize];
			}

			if (PdfDocument.CR_LEN + CurrentLen + Str.Length > DataSize)
			{
				// Doubling keeps repeated appends cheap, and Math.Max covers a string longer than
				// the doubled size. With CR_LEN 1, a 200-byte buffer with 190 used and a 20-char
				// string gives 211 > 200, so it grows to 400.
				DataSize = Math.Max(DataSize*2, PdfDocument.CR_LEN + CurrentLen + Str.Length);

				byte[] OldData = Data;
				Data = new byte[DataSize];
				Buffer.BlockCopy(OldData, 0, Data, 0, CurrentLen);
				OldData = null;
			}

			byte[] CharData;

			// A separator goes before every line except the first, so the stream never starts with
			// one.
			if (CurrentLen > 0)
			{
				CharData = Encoding.GetEncoding(1252).GetBytes("\n");
				Buffer.BlockCopy(CharData, 0, Data, CurrentLen, CharData.Length); 
				CurrentLen += PdfDocument.CR_LEN;
			}
			
			// Encoding.Unicode yields two little-endian bytes per UTF-16 code unit. Each unit is
			// rebuilt, mapped by WinAnsiDecode, and stored as its low byte only, so one byte is
			// written per char, as the size check assumed.
			CharData = Encoding.Unicode.GetBytes(Str);
			for (int i=0; i<CharData.Length; i+=2)
			{
				int WideChar = (CharData[i+1] << 8) + CharData[i];
				WideChar = PdfFont.WinAnsiDecode(WideChar);
				Data[CurrentLen++] = (byte)(WideChar & 0xff);
			}
		}

		public override void FormatObject()
		{
			// Shrinks DataSize to the bytes actually written, so /Length counts only the used part
			// of Data.
			DataSize = CurrentLen;

			if (Dict == null)
			{
				Dict = new PdfDictionary();
				Dict.Doc = Doc;
			}

			PdfCollectionElem LengthElem = Dict.Get("/Length");
			if (LengthElem == null)
			{
				LengthElem = Dict.Add("/Length", 0);
			}
			LengthElem.Value = DataSize;

			// Each font used by AddText is added to ParentPage's /Font resources as /F<ID>, the
			// name its Tf operators use. The page is then formatted again after these entries are
			// added.
			if (Fonts.Count > 0)
			{
				IEnumerator en = Fonts.GetEnumerator();
				while (en.MoveNext())
				{
					PdfFont p = (PdfFont)en.Current;
					String FontName = "/F" + p.ID;
					Doc.AddToResource(ParentPage, "/Font", FontName, p);
				}
				Doc.AddToResource(ParentPage, "/ProcSet", "/Text");
				ParentPage.FormatObject();
			}

			base.FormatObject();
		}

		/// <summary>
		/// Returns the document's ExtGState for this alpha, creating and registering one on first
		/// use; /ca and /CA set fill and stroke opacity alike. It is named /GS&lt;ID&gt; in
		/// Doc.CurrPage's resources, which matches the gs operator that AddRectangle writes.
		/// </summary>
		public PdfDictionary AddExtGS(double Alpha)
		{
			PdfDictionary p = Doc.GetExtGS(Alpha);
			if (p == null)
			{
				p = new PdfDictionary();
				p.Add("/Type", "/ExtGState");
				p.Add("/ca", (float) Alpha);
				p.Add("/CA", (float) Alpha);
				Doc.AddChild(p);

				Doc.ExtGRStates.Add(p);
			}

			String ExtGName = "/GS" + p.ID;
			Doc.AddToResource(Doc.CurrPage, "/ExtGState", ExtGName, p);

			return p;
		}

		/// <summary>
		/// This setter and the similar ones below write their operator only when the value differs
		/// from CurrState, and then record the new value there.
		/// </summary>
		public void SetLineWidth(double w)
		{
			if (CurrState.LineWidth != w)
			{
				CurrState.LineWidth = w;
				Add(FormatDouble(w) + " w");
			}
		}

		public void SetLineCap(int c)
		{
			if (CurrState.LineCap != c)
			{
				CurrState.LineCap = c;
				Add(c.ToString() + " J");
			}
		}

		public void SetLineJoin(int lj)
		{
			if (CurrState.LineJoin != lj)
			{
				CurrState.LineJoin = lj;
				Add(lj.ToString() + " j");
			}
		}

		public void SetLineMiterLimit(double ml)
		{
			if (CurrState.LineMiterLimit != ml)
			{
				CurrState.LineMiterLimit = ml;
				Add(FormatDouble(ml) + " M");
			}
		}

		/// <summary>
		/// A value of -1 for on or off leaves that entry out of the array. Phase 0, on 3, off 2
		/// gives "[3.00 2.00] 0 d"; on = -1 gives "[] 0 d", which is a solid line.
		/// </summary>
		public void SetLineDashPattern(int phase, double on, double off)
		{
			if (CurrState.DashPhase!=phase || CurrState.DashOn!=on || CurrState.DashOff!=off)
			{
				CurrState.DashPhase	= phase;
				CurrState.DashOn	= on;
				CurrState.DashOff	= off;

				String pat;

				if (on != -1)
				{
					if (off != -1)
						pat = "[" + FormatDouble(on) + " " + FormatDouble(off); 
					else
						pat = "[" + FormatDouble(on); 
				}
				else
					pat = "["; 

				String end = "] " + phase + " d";

				Add(pat + end);
			}
		}

		/// <summary>
		/// r, g and b are divided by 256 to form the RG operands, so 128 gives 0.50. The packed
		/// value serves only as the cache key and is kept apart from the gray cache.
		/// </summary>
		public void SetLineColor(int r, int g, int b)
		{
			if (CurrState.LineColorRGB != ((r << 16) | (g << 8) | (b)))
			{
				CurrState.LineColorRGB = (r << 16) | (g << 8) | (b);
				Add(FormatDouble((double)r/256.0) + " " + FormatDouble((double)g/256.0) + " " + FormatDouble((double)b/256.0) + " RG");
			}
		}

		public void SetLineColor(int gr)
		{
			if (CurrState.LineColorGray != gr)
			{
				CurrState.LineColorGray = gr;
				Add(FormatDouble((double)gr/256.0) + " G");
			}
		}

		/// <summary>
		/// The cache key here packs blue high and red low, and it is compared only with keys built
		/// the same way.
		/// </summary>
		public void SetFillColor(int r, int g, int b)
		{
			if (CurrState.FillColorRGB != ((b << 16) | (g << 8) | (r)))
			{
				CurrState.FillColorRGB = (b << 16) | (g << 8) | (r);
				Add(FormatDouble((double)r/256.0) + " " + FormatDouble((double)g/256.0) + " " + FormatDouble((double)b/256.0) + " rg");
			}
		}

		public void SetFillColor(int gr)
		{
			if (CurrState.FillColorGray != gr)
			{
				CurrState.FillColorGray = gr;
				Add(FormatDouble((double)gr/256.0) + " g");
			}
		}

		/// <summary>
		/// Opens a q that CloseFillPattern's Q must close, then selects the pattern named
		/// /P&lt;ID&gt; as the fill color.
		/// </summary>
		public void SetFillPattern(PdfDictionary Pattern)
		{
			Add("q\n/Pattern cs\n/P" + Pattern.ID + " scn");
		}
		public void CloseFillPattern()
		{
			Add("Q");
		}


		/// <summary>
		/// Sets stroke and fill together; each half still writes only on change.
		/// </summary>
		public void SetColor(int r, int g, int b)
		{
			SetLineColor(r, g, b);
			SetFillColor(r, g, b);
		}

		public void SetColor(int gr)
		{
			SetLineColor(gr);
			SetFillColor(gr);
		}

		public void SetTextMode(int m)
		{
			if (CurrState.TextMode != m)
			{
				CurrState.TextMode = m;
				Add(m.ToString() + " Tr");
			}
		}

		/// <summary>
		/// The cache key is the whole Tf line, so a change in size alone also writes it again.
		/// </summary>
		public void SetTextFont(PdfFont Font, double FontHeight)
		{
			String str = "/F" + Font.ID + " " + FormatDouble(FontHeight) + " Tf";
			if (!CurrState.TextFont.Equals(str))
			{
				CurrState.TextFont	= str;
				Add(str);
			}
		}

		/// <summary>
		/// Td moves relative to the start of the current text line, and its value is not cached.
		/// </summary>
		public void SetTextPosition(double x, double y)
		{
			Add(FormatDouble(x) + " " + FormatDouble(y) + " Td");
		}

		/// <summary>
		/// The matrix is written only when the angle changes. The rotation is wrapped in translate(x,y) and
		/// translate(-x,-y), so it turns about (x,y). For a=90 the middle matrix is "0.00 1.00
		/// -1.00 0.00 0 0 cm". The q it opens is closed by UndoRotation.
		/// </summary>
		public void SetRotation(double a, double x, double y)
		{
			// The copy is pushed before Rotation changes, so UndoRotation brings back the old
			// angle, and a later call with the same angle writes the matrix again. q is written
			// even when the angle is unchanged, so every call needs a matching UndoRotation.
			SavedStates.Push(CurrState.Copy());
			Add("q");
			if (CurrState.Rotation != a)
			{
				CurrState.Rotation = a;
				double Arad	= CurrState.Rotation * Math.PI / 180.0;

				float Cos = (float)Math.Cos(Arad);
				float Sin = (float)Math.Sin(Arad);

				Add("1 0 0 1 " + FormatDouble(x) + " " + FormatDouble(y) + " cm");
				Add(FormatDouble(Cos) + " " + FormatDouble(Sin) + " " +	
									FormatDouble(-Sin) + " " +
									FormatDouble(Cos) + " 0 0 cm");
				Add("1 0 0 1 " + FormatDouble(-x) + " " + FormatDouble(-y) + " cm");
			}		
		}

		/// <summary>
		/// Q restores every graphics setting, so the cache is restored to the state saved by
		/// SetRotation to keep it matching the stream.
		/// </summary>
		public void UndoRotation()
		{
			Add("Q");
			if (SavedStates.Count > 0)
				CurrState = (t_GRState)SavedStates.Pop();
			else
				CurrState.Reset();
		}

		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID)
		{
			AddText(txt, x, y, w, h, tm, FontID, false, false, -1, 100, 0, 0, 100);
		}
		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID, bool flForceBold)
		{
			AddText(txt, x, y, w, h, tm, FontID, flForceBold, false, -1, 100, 0, 0, 100);
		}
		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID, bool flForceBold, bool flForceItalic)
		{
			AddText(txt, x, y, w, h, tm, FontID, flForceBold, flForceItalic, -1, 100, 0, 0, 100);
		}
		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace)
		{
			AddText(txt, x, y, w, h, tm, FontID, flForceBold, flForceItalic, EmptySpace, 100, 0, 0, 100);
		}
		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha)
		{
			AddText(txt, x, y, w, h, tm, FontID, flForceBold, flForceItalic, EmptySpace, Alpha, 0, 0, 100);
		}
		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha, int LettSpc)
		{
			AddText(txt, x, y, w, h, tm, FontID, flForceBold, flForceItalic, EmptySpace, Alpha, LettSpc, 0, 100);
		}
		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha, int LettSpc, int WordSpc)
		{
			AddText(txt, x, y, w, h, tm, FontID, flForceBold, flForceItalic, EmptySpace, Alpha, LettSpc, WordSpc, 100);
		}

		/// <summary>
		/// Builds one BT…ET block in a StringBuilder and passes it to Add once. Temporary settings
		/// (bold, italic, spacing, scaling) are undone before ET, while width, mode and font
		/// changes stay in CurrState. A value of -1 in x/y, w, tm, FontID, h or EmptySpace means
		/// use the current value or none.
		/// </summary>
		public void AddText(String txt, double x, double y, double w, double h, int tm, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha, int LettSpc, int WordSpc, int HorizScale)
		{
			StringBuilder str = new StringBuilder("BT");

			if (h == -1)
				h = Doc.CurrFontHeight;

			double TdX=0, TdY=0;	/*	Track x and y position We'll need it in case we have to force italic or bold */


			// With no explicit position, the cursor from AddRectangle is used one font height
			// lower and then cleared. After AddRectangle(10, 20, 100, 30) with h = 12, this writes
			// "10.00 38.00 Td"; when CursTx is 0 and CursTy equals h, no Td is written.
			if (x!=-1 && y!=-1)
			{
				String str2 = "\n" + FormatDouble(x) + " " + FormatDouble(y) + " Td";
				TdX = x;
				TdY = y;
				str.Append(str2);
			}
			else if (CursTx!=0 || CursTy - h !=0)
			{
				String str2 = "\n" + FormatDouble(CursTx) + " " + FormatDouble(CursTy-h) + " Td";
				str.Append(str2);
				TdX = CursTx;
				TdY = CursTy - h;

				CursTx = 0;
				CursTy = 0;

			}

			// Width and text mode are recorded in CurrState, so they persist after ET and later
			// setters compare against them.
			if (w != -1 && CurrState.LineWidth != w)
			{
				CurrState.LineWidth = w;
				String str2 = "\n" + FormatDouble(w) + " w";
				str.Append(str2);			
			}

			if (tm != -1 && CurrState.TextMode != tm)
			{
				CurrState.TextMode = tm;
				String str2 = "\n" + tm + " Tr";
				str.Append(str2);		
			}

			// An ID that isn't a PdfFont leaves Font null, yet the font must resolve, because
			// IsUnicode and AddedText below are called on it.
			PdfFont Font = null;
			if (FontID != -1)
			{
				PdfObject Obj = Doc.GetObjectByID(FontID);
				if (Obj is PdfFont)
					Font = (PdfFont)Obj;
			}
			else
				Font = Doc.CurrFont;

			if (Font != null)
			{
				// Recorded so that FormatObject can put the font into the page resources.
				if (! Fonts.Contains(Font))
					Fonts.Add(Font);

				String str2 = "\n/F" + Font.ID + " " + FormatDouble(h) + " Tf"; 
				if (!CurrState.TextFont.Equals(str2))
				{
					CurrState.TextFont	= str2;
					str.Append(str2);			
				}			
			}

			if (flForceBold)		//We don't support BOLD font. That's why we simulate it by drawing with a heavier line
			{
				// The stroke width is h/30, so h = 12 gives 0.40. CurrState is left unchanged, and
				// its width and mode are written back after Tj.
				str.Append("\n" + FormatDouble((double)h/30.0) + " w");		//Change ine width
				str.Append("\n" + 2 + " Tr");								//Change text mode to draw by outlining intead of filling
			}

			if (flForceItalic)		//We don't support ITALIC font. That's why we simulate it by shearing the text
			{
				// Tm sets the whole text matrix, so the position is given again; the value in the
				// third slot shears each glyph sideways in proportion to its height. TdX and TdY
				// stay 0 when no Td was written.
				str.Append("\n1 0 0.21256 1 " + FormatDouble(TdX) + " " + FormatDouble(TdY) + " Tm");
			}

			// Tz also scales Tc and Tw, so the gap is divided by the scale first; 9 at HorizScale
			// 90 becomes 10.
			if (EmptySpace >0 && HorizScale!=100)
				EmptySpace = (EmptySpace / HorizScale) * 100;

			if (EmptySpace >0)		//Text width is incorrect, so we distibute the difference among spaces and chars
			{
				int NumSpaces=0, NumChars=0, i=0;
				bool flStarted = false;

				// Scans from the end, skipping trailing spaces, then counts every char and every
				// space before them. "ab c  " gives NumChars 4 and NumSpaces 1.
				for (i=txt.Length-1; i>=0; i--)
				{
					if (txt[i] != ' ')
						flStarted = true;
					if (flStarted)
					{
						if (txt[i] == ' ')
							NumSpaces++;
						NumChars++;
					}
				}

				double OldWordWidth = -1, OldCharWidth = -1;

				// A gap wider than four spaces is split, 40% to word spacing and 60% to char
				// spacing over NumChars-1 gaps; a narrower gap goes to spaces only. With "ab c", h
				// = 10, GetCharWidth(' ') returning 250 and EmptySpace 12: 12/2.5 = 4.8 > 4, so Tw
				// = 4.80 and Tc = 7.2/3 = 2.40.
				if (NumSpaces >0)
				{
					double SpaceWidth = Font.GetCharWidth(' ')/1000.0 * h;
					if (EmptySpace / SpaceWidth > 4.0)
					{
						OldWordWidth = EmptySpace * 0.40 / NumSpaces;
						OldCharWidth = EmptySpace * 0.60 / (NumChars-1);
					}
					else
						OldWordWidth = EmptySpace / NumSpaces;
				}
				else if (NumChars > 1)
					OldCharWidth = EmptySpace / (NumChars-1);

				// Word and letter spacing are always added, since 0 means no extra spacing
				if (WordSpc != 0)
					OldWordWidth = (OldWordWidth==-1? 0 : OldWordWidth) + (WordSpc/100.0f);
					
				if (LettSpc != 0)
					OldCharWidth = (OldCharWidth==-1? 0 : OldCharWidth) + (LettSpc/100.0f);

				if (OldWordWidth != -1)
					str.Append("\n" + FormatDouble(OldWordWidth) + " Tw");

				if (OldCharWidth != -1)
					str.Append("\n" + FormatDouble(OldCharWidth) + " Tc");
	
			}
			else
			{
				// With no gap to spread, WordSpc and LettSpc are in hundredths and go straight to
				// Tw and Tc; 150 gives 1.50.
				if (WordSpc != 0)
					str.Append("\n" + FormatDouble(WordSpc/100.0f) + " Tw");
				
				if (LettSpc != 0)
					str.Append("\n" + FormatDouble(LettSpc/100.0f) + " Tc");
			}

			if (HorizScale!=100)
				str.Append("\n" + HorizScale + " Tz");
								
			// Single-byte fonts write the text through AdaptString. Unicode fonts write each
			// char's two-byte glyph code from EncodingTable, high byte first.
			if (! Font.IsUnicode())
				str.Append("\n(" + AdaptString(txt) + ")Tj");
			else
			{
				str.Append("\n(");

				int i;
				char WideChar;
				String StrUnicode;
				for (i=0; i<txt.Length; i++)
				{
					WideChar = txt[i];
					PdfFont.t_Glyph g = (PdfFont.t_Glyph)Font.EncodingTable[(int)WideChar];
					// A char with no entry in the table is left out of the string and reported on
					// standard error.
					if (g != null)
					{
						// Each byte is passed through WinAnsiEncode, because Add later runs every
						// char through WinAnsiDecode before keeping its low byte.
						StrUnicode = "" + (char)(PdfFont.WinAnsiEncode(g.glyph >> 8));
						StrUnicode += (char)(PdfFont.WinAnsiEncode(g.glyph & 0xff));

						str.Append(AdaptString(StrUnicode));
					}
					else
						System.Console.Error.WriteLine("[PdfGraphics::AddText] Can't find encoding for glyph '" + WideChar + "' (" + (int)(WideChar) + ")");
					System.Console.Error.Flush();
				}
				str.Append(")Tj");
			}

			// Restores the cached width and mode that the bold simulation overrode.
			if (flForceBold)
			{
				str.Append("\n" + FormatDouble(CurrState.LineWidth) + " w");
				str.Append("\n" + CurrState.TextMode + " Tr");		
			}

			// Resets the text matrix to unsheared at the same point.
			if (flForceItalic)
			{
				str.Append("\n1 0 0 1 " + FormatDouble(TdX) + " " + FormatDouble(TdY) + " Tm");
			}

			// Any EmptySpace other than -1, including 0, resets both spacings; otherwise only the
			// spacings set from WordSpc or LettSpc are reset.
			if (EmptySpace != -1.0)
				str.Append("\n0 Tc\n0 Tw");
			else
			{
				if (WordSpc != 0)
					str.Append("\n0 Tw");
				if (LettSpc != 0)
					str.Append("\n0 Tc");
			}

			if (HorizScale != 100)
			{
				str.Append("\n100 Tz");
			}
			str.Append("\nET");

			Add(str.ToString());

			// Tells the font which chars it has been used for.
			Font.AddedText(txt);
		}

		public void AddRectangle(double x, double y, double cx, double cy)
		{
			AddRectangle(x, y, cx, cy, false, 100);
		}

		public void AddRectangle(double x, double y, double cx, double cy, bool flFill)
		{
			AddRectangle(x, y, cx, cy, flFill, 100);
		}

		/// <summary>
		/// Below 100, the rectangle is drawn inside q…Q with an ExtGState of Alpha/100, so 50 gives
		/// opacity 0.5 without changing later drawing.
		/// </summary>
		public void AddRectangle(double x, double y, double cx, double cy, bool flFill, int Alpha)
		{
			PdfDictionary ExtGR = null;
			if (Alpha < 100)
			{
				ExtGR = AddExtGS((Alpha/100.0));
				Add("q\n/GS" + ExtGR.ID + " gs");				//Set graphic state
			}

			String str = FormatDouble(x) + " " + FormatDouble(y) + " " + FormatDouble(cx) + " " + FormatDouble(cy);
			// s closes and strokes the outline; f fills it without a stroke.
			str += " re\n" + (flFill? "f" : "s") ;
			Add(str);

			if (Alpha < 100)
				Add("Q");										//Pop graphic state

			// Leaves the cursor at the top-left corner (y + cy) for the next AddText that has no
			// position.
			CursTx	= x;
			CursTy	= y + cy;
		}

		public void AddBezier(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			AddBezier(x1, y1, x2, y2, x3, y3, x4, y4, false);
		}

		public void AddBezier(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, bool flFill)
		{
			String str;
			str = FormatDouble(x1) + " " + FormatDouble(y1) +		//m
						" m\n" + FormatDouble(x2) + " " + FormatDouble(y2) + " " + FormatDouble(x3) + " " + FormatDouble(y3) + " " + FormatDouble(x4) + " " + FormatDouble(y4) + " c\n"; //c

			// b closes, fills and strokes the path; s closes and strokes it.
			str	+= (flFill? "b" : "s");
			Add(str);
		}

		public void AddCircle(double x, double y, double r)
		{
			AddCircle(x, y, r, false);
		}

		/// <summary>
		/// Four cubic curves run from the leftmost point through the top, right and bottom points
		/// and back. Each control point lies KAPPA*r from its end point along the tangent, so r =
		/// 10 gives offsets of 5.52.
		/// </summary>
		public void AddCircle(double x, double y, double r, bool flFill)
		{
			StringBuilder str = new StringBuilder();
			String str2 = "";

			str2 = FormatDouble(x - r) + " " + FormatDouble(y) + " m\n";
			str.Append(str2);

			str2 = FormatDouble(x-r) + " " + FormatDouble(y + KAPPA*r) + " " +
					FormatDouble(x-KAPPA*r) + " " +  FormatDouble(y + r) + " " +
					FormatDouble(x) + " " + FormatDouble(y + r) + " c\n";

			str.Append(str2);

			str2 = FormatDouble(x+KAPPA*r) + " " + FormatDouble(y+r) + " " +
					FormatDouble(x+r) + " " +  FormatDouble(y + KAPPA*r) + " " +
					FormatDouble(x+r) + " " + FormatDouble(y) + " c\n";

			str.Append(str2);

			str2 = FormatDouble(x+r) + " " + FormatDouble(y-KAPPA*r) + " " +
					FormatDouble(x+KAPPA*r) + " " +  FormatDouble(y - r) + " " +
					FormatDouble(x) + " " + FormatDouble(y-r) + " c\n";

			str.Append(str2);

			str2 = FormatDouble(x-KAPPA*r) + " " + FormatDouble(y-r) + " " +
					FormatDouble(x-r) + " " +  FormatDouble(y - KAPPA*r) + " " +
					FormatDouble(x-r) + " " + FormatDouble(y) + " c\n";

			str.Append(str2);

			if (flFill)
				str.Append("b");
			else
				str.Append("s");

			Add(str.ToString());
		}


		public void AddLine(double x1, double y1, double x2, double y2)
		{
			String str;
			// S strokes the open segment without closing it.
			str = FormatDouble(x1) + " " + FormatDouble(y1) +		//m
					" m\n" + FormatDouble(x2) + " " + FormatDouble(y2) + " l\nS";
			Add(str);
		}


		/// <summary>
		/// An optional clip is opened first in its own q and closed after the image's Q, so the
		/// clip ends together with the image.
		/// </summary>
		public void AddImage(double x, double y, PdfObject ImgData, double w, double h, CFloatRect ClipRect)
		{
			String str;

			if(ClipRect != null)
			{
				str		= "q\n";
				str+= FormatDouble(ClipRect.left()) + " ";
				str+= FormatDouble(ClipRect.top()) + " "; 
				str+= FormatDouble(ClipRect.right()-ClipRect.left()) + " ";
				// The clip height is bottom minus top, with top used as the re origin.
				str+= FormatDouble(ClipRect.bottom()-ClipRect.top()) + " re\n";
				str+= "W n";
				
				Add(str);
			}

			// cm maps the unit square into which Do draws /Image<ID> onto a w by h box at (x, y).
			str		= "q\n";
			str+= FormatDouble(w) + " 0 0 ";
			str+= FormatDouble(h) + " "; 
			str+= FormatDouble(x) + " ";
			str+= FormatDouble(y) + " cm\n";
			str+= "/Image" + ImgData.ID + " Do\n";
			str += "Q";
			Add(str);
			if(ClipRect != null)Add("Q");
		}

		/// <summary>
		/// Fraction of the radius at which the control points sit, so that one cubic closely
		/// follows a quarter circle.
		/// </summary>
		static internal double KAPPA = 0.5522847498;// 4.0 * (Math.Sqrt(2.0) - 1.0) / 3.0

	}
}
