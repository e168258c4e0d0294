/*
 * Works out how one panel field looks and what it shows in the web client, and sends only the
 * parts that changed. SelectBackColor turns the row's state into a background, either as CSS or as
 * a short token. GetRD2Text calls GetClientMask to build a row's display text and client mask, and
 * caches both on the row value. RenderDifference uses each row's RDField flag and its cached
 * LastRDText to choose between a full RenderValue and a text-only RenderOnlyValue; set_RD raises
 * those flags and ResetRD clears them. The rest covers resize offsets, lookup extension, upload
 * mode and the RD3 identifier.
 */
using System;
using System.Text;


using com.obrivia.doc;
using com.obrivia.ws;


namespace com.obrivia.ids
{
	/// <summary>
	/// Объект, описывающий поле панели.
	/// Он входит в набор полей из класса IDPanel.
	/// </summary>
	public sealed partial class PField
	{
		/// <summary>
		/// Builds the row background by comparing a candidate against the row's baseline (slot 4 of
		/// Colors, GradColor, GradDir and Opacity), and returns "" when nothing differs. Slot
		/// numbers are passed exactly as written here. When flIDTag is false the result is CSS
		/// text; when it is true the result is a compact token starting with "b" or "f".
		/// </summary>
		private String SelectBackColor(int nRow, bool flForm, bool flIDTag)
		{
			int NRBC = Colors(4, nRow);
			int NRGC = GradColor(4, nRow);
			int NRGD = GradDir(4, nRow);
			int NRO = Opacity(4, nRow);
			int SRBC, SRGC, SRGD, SRO;
			int OCRBC, OCRGC, OCRGD, OCRO;
			// The two alternative sets come from slots 4 and 15 in list mode when flag bit 65536
			// is clear, and from slots 9 and 16 otherwise.
			if(!flForm && (Flags & 65536) == 0)
			{
				SRBC = Colors(4, nRow);
				SRGC = GradColor(4, nRow);
				SRGD = GradDir(4, nRow);
				SRO = Opacity(4, nRow);
				OCRBC = Colors(15, nRow);
				OCRGC = GradColor(15, nRow);
				OCRGD = GradDir(15, nRow);
				OCRO = Opacity(15, nRow);
			}else
			{
				SRBC = Colors(9, nRow);
				SRGC = GradColor(9, nRow);
				SRGD = GradDir(9, nRow);
				SRO = Opacity(9, nRow);
				OCRBC = Colors(16, nRow);
				OCRGC = GradColor(16, nRow);
				OCRGD = GradDir(16, nRow);
				OCRO = Opacity(16, nRow);
			}

			//Подумаем, можно ли взять "по умолчанию" другой цвет для строки?
			int TBC = -1;
			// The T* variables hold the candidate override, and -1 in any of them means "no
			// override for this component".
			int TGC = -1;
			int TGD = -1;
			int TO = -1;
			// Cases are tried in priority order, and each one jumps to point1 so a later case
			// cannot overwrite it. First comes QBE on row 0 (slot 14). Next come disabled rows in
			// panel 0 or in queries that have LKEParams: the attached row in list mode, then odd
			// rows with slot 18 defined, then slot 15. Only after those do the attached-row and
			// odd-row rules apply.
			if(nRow==0 && Parent.Status() == Glb.PS_QBE && QBEEnabled)
			{
				if(IdxPanel == 0 || (IdxPanel > 0 && IsEnabled(nRow, true)))
				{
					TBC = Colors(14, nRow);
					TGC = GradColor(14, nRow);
					TGD = GradDir(14, nRow);
					TO  = Opacity(14, nRow);
					goto point1;
				}
			}
			if(IdxPanel == 0 || (IdxPanel > 0 && Parent.Queries[IdxPanel].LKEParams != null))
			{
				if(!IsEnabled(nRow, true))
				{
					// While in QBE status only row 0 takes the disabled colouring; other QBE rows
					// fall through to the attached/odd rules.
					if(Parent.Status() != Glb.PS_QBE || nRow == 0)
					{
						if(!flForm && nRow == Parent.AttR)
						{
							TBC = OCRBC;
							TGC = OCRGC;
							TGD = OCRGD;
							TO  = OCRO;
							goto point1;
						}
						if((nRow % 2) == 1 && Colors(18, nRow) != -1)
						{
							TBC = Colors(18, nRow);
							TGC = GradColor(18, nRow);
							TGD = GradDir(18, nRow);
							TO  = Opacity(18, nRow);
							goto point1;
						}
						else
						{
							TBC = Colors(15, nRow);
							TGC = GradColor(15, nRow);
							TGD = GradDir(15, nRow);
							TO  = Opacity(15, nRow);
							goto point1;
						}
					}
				}
			}
			// The attached row is highlighted only in list mode with more than one row. Otherwise
			// odd rows in list mode take slot 5, so with rows 0..3 and none attached, rows 1 and 3
			// get slot 5.
			if(nRow == Parent.AttR && !flForm && Parent.NumRows > 1)
			{
				TBC = SRBC;
				TGC = SRGC;
				TGD = SRGD;
				TO  = SRO;
			} else
				if((nRow % 2) == 1 && !flForm)
			{
				TBC = Colors(5, nRow);
				TGC = GradColor(5, nRow);
				TGD = GradDir(5, nRow);
				TO  = Opacity(5, nRow);
			}

point1:
			int ErrType = Values[nRow].GetErrorType();
			// Validation state overrides the candidate chosen above, but only when the matching
			// slot defines a colour: 22 for errors, 23 for warnings and missing data. A slot value
			// of -1 leaves the earlier choice unchanged.
			int ETRow = -1;
			switch(ErrType)
			{
				case IDValidation.VAL_ERR:
					ETRow = 22;
					break;
				case IDValidation.VAL_WARN:
				case IDValidation.VAL_NODATA:
					ETRow = 23;
					break;
			}
			if(ETRow > 0)
			{
				int ETCBC = Colors(ETRow, nRow);
				if(ETCBC != -1)
				{
					TBC = Colors(ETRow, nRow);
					TGC = GradColor(ETRow, nRow);
					TGD = GradDir(ETRow, nRow);
					TO  = Opacity(ETRow, nRow);
				}
			}
			// Opacity is cancelled on its own, while colour, gradient colour and direction are
			// cancelled only when all three equal the baseline.
			if(TO == NRO)
				TO = -1; //Unable to determine a different opacity value (cancel different opacity)

			if(TBC == NRBC && TGC == NRGC && TGD == NRGD)
			{
				TBC = -1;
				TGC = -1;
				TGD = -1;
			}
			// When the visual style list defines the frame background colour, a baseline gradient
			// or a baseline opacity below 100 is copied into an empty candidate, so it is written
			// out explicitly.
			if(Parent.MainFrm.VisualStyleList.Color(G.SDI_DESIGN, G.DE_ST_FRAME_BG) != -1)
			{
				if(TGC == -1 && NRGC != -1)
				{
					TBC = NRBC;
					TGC = NRGC;
					TGD = NRGD;
				}
				if(TO == -1 && NRO != -1 && NRO < 100)
				{
					TBC = NRBC;
					TO  = NRO;
				}
			}
			// For the legacy browser class, gradients and translucency are dropped. If no colour
			// was chosen but the baseline has a gradient, the baseline colour takes their place.
			if(Parent.MainFrm.BrowserClass == G.BROWSER_LEGACY)
				if(TGC != -1 || (TO != -1 && TO < 100))
				{
					if(TBC == -1 && NRGC != -1)
						TBC = NRBC;
					TGC = -1;
					TO  = -1;
				}

			// CSS output is chosen in this order: gradient, colour plus opacity, then plain
			// colour. Plain colour gets ";filter:none" appended when the baseline has a gradient
			// or an opacity below 100.
			if(!flIDTag)
			{
				if(TBC != -1)
				{
					if(TGC != -1)
						return Glb.GetWebGradient(TBC, TGC, TGD);
					if(TO != -1 && TO < 100)
						return "background-color:" + Glb.GetWebColor(TBC) + ";" + Glb.GetWebOpacity(TO);
					return "background-color:" + Glb.GetWebColor(TBC) + ((NRGC != -1 || NRO < 100)?";filter:none":"");
				}
				if(TGC != -1)
					return Glb.GetWebGradient(TBC, TGC, TGD);
				if(TO != -1 && TO < 100)
					return Glb.GetWebOpacity(TO);
			}else
			{
				// Token output: "f" followed by two web colours and 1 when the direction is 2
				// (else 0) means a gradient. "b" followed by the first seven characters of the web
				// colour is a plain colour, ending with "f" and a two-digit opacity or with "fn".
				if(TBC != -1)
				{
					if(TGC != -1)
						return "f" + Glb.GetWebColor(TBC) + Glb.GetWebColor(TGC) + ((TGD==2)?1:0);
					if(TO != -1 && TO < 100)
						return "b" + Glb.GetWebColor(TBC).Substring(0, 7) + "f" + ((TO<10)?"0":"") + TO; 
					return "b" + Glb.GetWebColor(TBC).Substring(0, 7) + "fn";
				}
				if(TGC != -1)
					return "f" + Glb.GetWebColor(TBC) + Glb.GetWebColor(TGC) + ((TGD==2)?1:0);
				if(TO != -1 && TO < 100)
					return "f" + ((TO<10)?"0":"") + TO;
			}
			return "";
		}

		/// <summary>
		/// Returns the header text-align CSS. A numeric, non-enabled field with an empty value list
		/// that has the VISALN_DX alignment is shown as VISALN_CX instead, either in list layout or
		/// when the mode's read-only print flag is set. Every other case uses the style's alignment
		/// unchanged.
		/// </summary>
		private String GetHeaderAlignStyle(int vis)
		{
			bool flForm = (Parent.PanelMode == Glb.PANEL_FORM) || ((Flags & Glb.FLD_LISTLIST) == 0);
			bool flEditor = (Parent.PanelMode == Glb.PANEL_FORM && (Flags & G.FLD_FORM_READONLY_PRN) != 0) ||
				(Parent.PanelMode == Glb.PANEL_LIST && (Flags & G.FLD_LIST_READONLY_PRN) != 0);

			int WA = Parent.VS.Alignment(vis, flForm?Glb.VISALI_HDRFORM:Glb.VISALI_HDRLIST);
			
			if(WA == Glb.VISALN_DX)
			{
                if (flEditor || !flForm)
                {
                    // Идентификация числового класса. Должна совпадать с соответствующим куском в IDWeb
                    if (Glb.ClassDT(DataType) == Glb.DTC_NUMBER && (Flags & Glb.OBJ_ENABLED) == 0 && ValueList.Count == 0)
                    {
                        return Glb.WebTextAlign(Glb.VISALN_CX, 2);
                    }
                }
			}
			return Glb.WebTextAlign(WA, 2);
		}

		// n = -1 - for Caption
		// n >= 0 - for value in nRow=n

		private bool IsRightAligned(int nRow, bool flForm)
		{
			int WA;
			if (nRow == -1) // caption
			{
				WA = Parent.VS.Alignment(VisualStyle, flForm?Glb.VISALI_HDRFORM:Glb.VISALI_HDRLIST);
			}
			else // value
			{
				WA = Parent.VS.Alignment(GetVisualStyle(nRow), Glb.VISALI_VALUE);
			}
			if(WA == Glb.VISALN_DX)
			{
				// Идентификация числового класса. Должна совпадать с соответствующим куском в IDWeb
				if(Glb.ClassDT(DataType) == Glb.DTC_NUMBER && (Flags & Glb.OBJ_ENABLED) == 0)
					WA = Glb.VISALN_CX;
				else
					WA = Glb.VISALN_SX;
			}
			return (WA == Glb.VISALN_CX);
		}

		/// <summary>
		/// Заголовок поля
		/// </summary>
		/// <returns>Заголовок объекта</returns>
		override public String ToString()
		{
			return Header;
		}

		/// <summary>
		/// Fills vText, vMask and vMaskType as outputs for a single value. With client masks turned
		/// off, the text is formatted on the server unless in QBE or the mask is empty, and the
		/// mask is always cleared. With client masks on, the data class chooses a mask type ("A",
		/// "N" or "D"), the mask and the text.
		/// </summary>
		internal void GetClientMask(IDVariant vText, IDVariant vMask, IDVariant Value, String Mask, 
			String Text, IDVariant vMaskType, bool DynText, bool VSMask)
		{
			if(Parent.MainFrm.ParamsObj().UseClientMask)
			{
				// In QBE or for enabled fields, only masks found as substrings of "=<>" (such as
				// "<" or ">") go on to processing; any other mask returns the raw text with an
				// empty mask and no mask type. The empty mask is excluded separately because
				// IndexOf("") returns 0.
				if(Parent.Status() == Glb.PS_QBE || (Flags & Glb.OBJ_ENABLED) != 0)
					if("=<>".IndexOf(Mask) == -1 || Mask.Length == 0)
				{
					vText.set(new IDVariant(Text));
					vMask.set(new IDVariant(""));
					return;
				}
				// Data classes other than character, number and date set neither text nor mask
				// here; only DynText below sets text for them.
				int cdt = Glb.ClassDT(DataType);
				switch(cdt)
				{
					// ">" and "<" pass through as the mask and also change the case of the text.
					// Other non-empty masks are expanded and filled, except on lookup panels with
					// flag bit 1 set, which keep the raw text.
					case Glb.DTC_CHAR:
						vMaskType.set(new IDVariant("A"));
						StringBuilder sbCMask = new StringBuilder(Mask);

						if(Mask.Equals(">"))
						{
							vText.set(new IDVariant(Text.ToUpper()));
							vMask.set(new IDVariant(Mask));
						}
						else if(Mask.Equals("<"))
						{
							vText.set(new IDVariant(Text.ToLower()));
							vMask.set(new IDVariant(Mask));
						}
						else if(!(Mask.Length == 0 || (IdxPanel > 0 && (Flags & 1) != 0)))
						{
							char LastMC = sbCMask[sbCMask.Length - 1];
							// Only a mask taken from the visual style (VSMask) is stretched. Its
							// last character, if it is a placeholder, is repeated until the mask
							// reaches MaxLength; a literal last character leaves the loop at once.
							if (VSMask)
								while(sbCMask.Length < MaxLength)
									switch(LastMC)
								{
									case G.AC_UPPER:
									case G.AC_LOWER:
									case G.AC_ALPHA:
									case G.AC_DIGIT:
									case G.AC_SPEC:
										sbCMask.Append(LastMC);
										break;
									default:
										goto point1; 
								}
// The mask is capped at MaxLength whether or not it was stretched.
point1:
							if(sbCMask.Length > MaxLength)
								sbCMask.Remove(MaxLength, sbCMask.Length - MaxLength);

							// Text is merged into a copy of the mask. Each placeholder takes the
							// next text character. Literals stay in place and skip a matching text
							// character, and the result is cut at the first position where the
							// text runs out. Writing P for a placeholder, mask "PP.PP" gives
							// "12.34" for either "1234" or "12.34", and gives "12" for "12".
							StringBuilder sbText = new StringBuilder(sbCMask.ToString());

							int nText = 0;
							bool flRightJustify = true;
							for(int i = 0; i < sbText.Length; i++)
							{
								char mc = sbText[i];
								switch(mc)
								{
									case G.AC_UPPER: // Номер типа VS_MASK_CHARLIST
									case G.AC_LOWER:
									case G.AC_ALPHA:
									case G.AC_DIGIT:
									case G.AC_SPEC:
										if(nText >= Text.Length)
										{
											sbText.Remove(i, sbText.Length - i);
											goto point2;
										}
										sbText[i] = Text[nText++];
										flRightJustify = false;
										continue;
									// Before any placeholder has been filled, literals that match
									// the start of the text are taken as already typed. On the
									// first mismatch the text index returns to 0, so the matched
									// prefix is used as data.
									default: // Не маскируемый символ из шаблона! Например, дата или точка.
										if(flRightJustify && nText < Text.Length)
										{
											if(sbText[i] == Text[nText])
												nText++;
											else
											{
												nText = 0;
												flRightJustify = false;
											}
										}else if(!flRightJustify && nText < Text.Length)
										{
											if(sbText[i] == Text[nText])
												nText++;
										}else
										{
											sbText.Remove(i, sbText.Length - i);
											goto point2;
										}
										continue;
								}
							}
point2:
							vText.set(new IDVariant(sbText.ToString()));
							vMask.set(new IDVariant(sbCMask.ToString()));
						}else
							vText.set(new IDVariant(Text));
						break;
					// With no mask of its own, a number gets a default chosen by data type.
					// Fixed-point also uses the currency default. An integer gets MaxLength-1 "#"
					// characters followed by "0", so MaxLength 5 gives "####0".
					case Glb.DTC_NUMBER:
						vMaskType.set(new IDVariant("N"));
						if(Mask.Length > 0)
							vMask.set(new IDVariant(Mask));
						else
							switch(DataType)
							{
								case Glb.DT_NUM_CURRENCY:
									vMask.set(new IDVariant(Parent.MainFrm.ParamsObj().DefaultCurrencyMask));
									break;
								case Glb.DT_NUM_FIXED:
									vMask.set(new IDVariant(Parent.MainFrm.ParamsObj().DefaultCurrencyMask));
									break;
								case Glb.DT_NUM_FLOAT:
									vMask.set(new IDVariant(Parent.MainFrm.ParamsObj().DefaultFloatMask));
									break;
								case Glb.DT_NUM_INTEGER: // IntegerMask
									vMask.set(IDL.Add(IDL.Replicate(new IDVariant("#"), 
										new IDVariant((long)(MaxLength - 1))), new IDVariant("0")));
									break;
							}
						if(vMask.stringValue().Length == 0)
							vText.set(new IDVariant(Text));
						else
						{
							// nDLen is the total digit count and nPLen the decimal count. Currency
							// takes its decimals from the mask after the dot, fixed-point from
							// vScale, and integer uses 0. Float leaves both at -1, so neither trim
							// below changes its mask.
							sbCMask = new StringBuilder(vMask.stringValue());
							int nDLen = -1, nPLen = -1, 
							    pDotP = sbCMask.ToString().IndexOf(".");
							switch(DataType)
							{
								case Glb.DT_NUM_CURRENCY:
									nDLen = MaxLength;
									if(pDotP > -1) // Точка есть
										nPLen = sbCMask.Length - pDotP - 1;
									break;
								case Glb.DT_NUM_FIXED:
									nDLen = MaxLength;
									nPLen = vScale;
									break;
								case Glb.DT_NUM_INTEGER: // IntegerMask
									nDLen = MaxLength;
									nPLen = 0;
									break;
							}
							// The integer part is cut from the left to j digits, counting only '0'
							// and '#'. For currency "#,###,##0.00" with MaxLength 6, j = 4, and
							// the scan leftward from the dot stops at the fourth digit, leaving
							// "#,##0.00".
							int i, j = nDLen - nPLen, lData;
							if(j > 0)
							{
								if(pDotP == -1)
									pDotP = sbCMask.Length;
								lData = 0;
								for(i = pDotP - 1; i >= 0; i--)
									if(sbCMask[i] == '0' || sbCMask[i] == '#')
								{
									lData++;
									if(lData == j)
									{
										if(i <= 0)
											break;
										sbCMask.Remove(0, i);
										break;
									}
								}
							}
							// The decimal part is cut after the nPLen-th digit, or removed
							// entirely when nPLen is 0. For example, fixed-point with vScale 1
							// turns "0.00" into "0.0".
							pDotP = sbCMask.ToString().IndexOf(".");
							if(pDotP > -1 && nPLen >= 0) // Была точка и целые
							{
								j = nPLen;
								if(j == 0) // Только целые
									sbCMask.Length = pDotP;
								else
								{
									lData = 0;
									for(i = pDotP + 1; i < sbCMask.Length; i++)
										if(sbCMask[i] == '0' || sbCMask[i] == '#')
									{
										lData++;
										if(lData == j)
										{
											sbCMask.Length = i + 1;
											break;
										}
									}
								}
							}
							// The value is formatted with the trimmed mask before the mask is
							// changed further for the client.
							vMask.set(new IDVariant(sbCMask.ToString()));
							vText.set(IDL.Format(Value, vMask, Parent.MainFrm));
							// In the integer part '0' becomes '#', so "#,##0.00" is sent as
							// "#,###.00".
							for(i =0;i<sbCMask.Length;i++)
							{
								if(sbCMask[i] == '.')
									break;
								if(sbCMask[i] == '0')
									sbCMask[i] = '#';
							}
							// Without a decimal dot, separators are swapped by remembering the dot
							// position, turning every comma into a dot, and then putting a comma
							// at that position: "#,###.00" becomes "#.###,00".
							if(!Parent.MainFrm.ParamsObj().UseDecimalDot)
							{
								pDotP = sbCMask.ToString().IndexOf(".");
								sbCMask.Replace(',', '.');
								if(pDotP >= 0)
									sbCMask[pDotP] = ',';
							}
							vMask.set(new IDVariant(sbCMask.ToString()));
						}
						break;
					// A datetime default joins the date mask and the time mask with one space; an
					// empty mask leaves the text raw.
					case Glb.DTC_DATE:
						vMaskType.set(new IDVariant("D"));
						if(Mask.Length > 0)
							vMask.set(new IDVariant(Mask));
						else
							switch(DataType)
						{
							case Glb.DT_DATE:
								vMask.set(new IDVariant(Parent.MainFrm.ParamsObj().DefaultDateMask));
								break;
							case Glb.DT_TIME:
								vMask.set(new IDVariant(Parent.MainFrm.ParamsObj().DefaultTimeMask));
								break;
							case Glb.DT_DATETIME:
								vMask.set(new IDVariant(Parent.MainFrm.ParamsObj().DefaultDateMask + " " +
									Parent.MainFrm.ParamsObj().DefaultTimeMask));
								break;
						}
						if(vMask.stringValue().Length == 0)
							vText.set(new IDVariant(Text));
						else
							vText.set(IDL.Format(Value, vMask, Parent.MainFrm));
						break;
				}
				// DynText keeps the caller's text for any data class, while the mask and mask type
				// computed above remain.
				if(DynText)
					vText.set(new IDVariant(Text));

			}else
			{
				if(Parent.Status() != Glb.PS_QBE && Mask.Length > 0)
					vText.set(IDL.Format(Value, new IDVariant(Mask), Parent.MainFrm));
				else
					vText.set(new IDVariant(Text));
				
				vMask.set(new IDVariant(""));
			}
		}

		/// <summary>
		/// Возвращает подпись к полю
		/// </summary>
		public String GetDTTCaption()
		{
			// If the header is empty, the longer of the two abbreviations is used, and the form
			// abbreviation wins a tie.
			if(!Header.Equals(""))
				return Header;
			if(AbbrHeaderList.Length > AbbrHeaderForm.Length)
				return AbbrHeaderList;
			return AbbrHeaderForm;
		}

		internal String GetIDToken(int n, int vi, int vidx, int l, int t, int w, int h)
		{
			return GetIDToken(n, vi, vidx, l, t, w, h, null);
		}

		/// <summary>
		/// Lets the visual style adapt the rectangle for the browser class and the optional class
		/// name. It then encodes the kind n as a single character (48+n) and the visual index and
		/// rectangle as five two-character Int85 values after the " §~" prefix.
		/// </summary>
		internal String GetIDToken(int n, int vi, int vidx, int l, int t, int w, int h, String clsName)
		{
			Rect r = new Rect();
			r.Left = l;
			r.Top = t;
			r.Width = w;
			r.Height = h;

			Parent.VS.AdaptWebRect(vi, vidx, r, 0, Parent.MainFrm.BrowserClass, clsName);

			return " §~" + (char)(48+n) + Int85(vi)
				+ Int85(r.Left) + Int85(r.Top) + Int85(r.Width) + Int85(r.Height);
		}

		/// <summary>
		/// Two characters in base 85 offset by 40 cover 0..7224 (85*85 = 7225). For example 200
		/// gives (char)42 and (char)70, which is "*F". Values out of range give "((", which is the
		/// same as the encoding of 0.
		/// </summary>
		private String Int85(int n)
		{
			if(n >= 7225 || n < 0)
				return "((";
			else
				return "" + (char)((n / 85)+40) + (char)((n % 85)+40);
		}

		/// <summary>
		/// Обновляет объект SubFrame данного поля и содержимое этого Frame
		/// </summary>
		public void UpdateSubFrame()
		{
			// A SubFrame below 1 means the field has no subframe. The subframe is exposed only
			// when row 0 is visible and the field is present, and its content is told the same.
			if(SubFrame < 1 || Parent.Parent == null)
				return;
			AFrame nf = Parent.Parent.Frames[SubFrame];
			nf.Exposed = IsVisible(0) && IsPresent();
			// A zero width marks a frame that has never been sized. It is set 20 pixels smaller
			// than the field's form size in both directions, and both changes are reported through
			// RD3Change.
			if(nf.Width == 0)
			{
				nf.Width = FormWidth - 20;
				nf.Height = FormHeight - 20;
				nf.RD3Change(RD3Glb.FLD_LISTWIDTH);
				nf.RD3Change(RD3Glb.FLD_LISTHEIGHT);
			}
			if(nf.Content != null)
				nf.Content.set_Exposed(IsVisible(0) && IsPresent());
		}

		/// <summary>
		/// Returns true only when UseFK or UseRD3 is on and FLD_READ_ONLY is set on a bound field
		/// (IdxPanel &gt;= 0). It also requires that the row is not a QBE row after 0, that the
		/// query is not a lookup, and that style flag bit 2097152 is clear; every other case is
		/// false.
		/// </summary>
		internal bool IsReadOnly(int vsi, int nRow)
		{
			if(Parent.MainFrm.ParamsObj().UseFK || Parent.MainFrm.ParamsObj().UseRD3)
			{
				if(((Flags & G.FLD_READ_ONLY) == 0 || IdxPanel < 0))
					return false;
				if(Parent.Status() == Glb.PS_QBE && nRow > 0)
					return false;
				if(IdxPanel > 0 && Parent.Queries[IdxPanel].LKEParams == null) // LOOKUP
					return false;
				if((Parent.VS.Flags(vsi) & 2097152) == 0)
					return true;
			}
			return false;
		}

		// FCK!
		public void RenderFCK(WebEntryPoint w, int nRow, bool flForm, Rect r)
		{
			// The editor instance name joins "FCK" to a random number formatted with "00000000",
			// so the hidden input and the iframe share one name. The input name
			// F{frame}C{index}R{row} follows the same pattern as the render targets in
			// RenderDifference, and the container div is one pixel larger than r on each side.
			int wvsi = GetVisualStyle(nRow);
			IDVariant rv = IDL.Format(new IDVariant(Glb.Random.NextDouble() * 1000000000), new IDVariant("00000000"), w);
			w.WriteStr("<div id=FCKD class=VSV" + wvsi + " style=\"left:" + r.Left + "px;top:" + r.Top + "px;width:" +
				(r.Width + 1) + "px;height:" +
				(r.Height + 1) + "px\">");
			w.WriteStr("<input id=FCK" + rv + " type=\"hidden\" value=\"" + Glb.HTMLEncode(bValues(nRow).Text) + "\"" +
				" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow + ">");
			w.WriteStr("<input id=\"FCK___Config\" type=\"hidden\" value=\"\">");
			w.WriteStr("<iframe id=\"FCK___Frame\" src=\"/FCKeditor/editor/fckeditor.html?InstanceName=FCK" + rv +
				"&Toolbar=Default\" width=\"100%\" height=\"100%\" frameborder=\"no\" scrolling=\"no\"></iframe></div>");
		}

		// Needed to set focus on selector for DTTCode call purpose
		public void RenderFakeSelector(WebEntryPoint w, int row)
		{
			w.WriteStr("<input "+w.DTTObj.GetDTTID(Parent.iGuid, 0) + "type=image class=abm src=\"images/tsubmit.gif\" name=S" +
				Parent.FrIndex + "R" + row + " style=\"left:1px;top:1px;width:1px;height:1px\">");
		}

		/// <summary>
		/// Освежение измененных значений
		/// </summary>
		public void RenderDifference(WebEntryPoint w, WebForm pForm)
		{
			// Marks each row whose output must change and sends ApplyHTML commands for it, then
			// does the same for the caption or static part. Rows that are not visible (LastVisible
			// 0) are skipped, so nothing is computed for them.
			int a, b;
			Rect br;

			if(!IsPresent(IdxPanel != -1))
				return;
			if(IdxPanel != -1)
			{
                // Normally every value row is checked. In list mode for a field without
                // FLD_LISTLIST only the attached row is checked, and its command targets
                // Parent.RDRow instead of the loop index.
                int from = 0;
                int to = Values.Length - 1;
                bool isList = false;
                // retrieve ATTACHED row value
                if (Parent.PanelMode == Glb.PANEL_LIST && (Flags & Glb.FLD_LISTLIST) == 0)
                {
                    from = Parent.AttR;
                    to = Parent.AttR;
                    isList = true;
                }
				for(a = from; a <= to; a++)
				{
					if(Values[a].RDDynChanged) // Изменение значения через динамическое выражение -> перерисовать всегда
						Values[a].RDField = true;
					else if(IsEnabled(a) != Values[a].RDEnabled) // Изменение СФР -> перерисовать всегда
						Values[a].RDField = true;
					else if((Flags & Glb.OBJ_ENABLED) != 0 && IsEnabled(a))
						// Динамическое поле
					{
						// The field's query value source is looked up once per call by matching
						// FieldIndex and reused for later rows. It is set back to null at the end,
						// so the next call searches again.
						if(QueryValueSource == null)
							for(b = 0; b < Parent.UQueries(); b++)
							if(Parent.bQueries(b).FieldIndex == Index)
							{
								QueryValueSource = Parent.bQueries(b);
								break;
							}
						// A dynamic field is redrawn when the row is the attached one, when its
						// value is null, when its display text differs from the last text sent, or
						// when GetValueSource returns true.
						if(QueryValueSource != null)
						{
							if(a == Parent.AttR || Values[a].Value.Type==IDVariant.IDT_NULL ||
								!GetRD2Text(a).Equals(Values[a].LastRDText) ||
								QueryValueSource.GetValueSource(w, a, new IDVariant(""), false, true, true, null))
							{
								Values[a].RDField = true;
							}
						}
					} // if динамического поля
					if(Values[a].LastVisible != 0) // Если поле не отображается - незачем его обновлять и вызывать обсчеты
					{
						// A full render happens for marked rows, subframe fields and any non-zero
						// editor type. Every other row goes through RenderOnlyValue, which sends
						// nothing when its text is unchanged.
						if(Values[a].RDField || DataType == G.SUBFRAME_TYPE || EditorType != 0)
						{
							w.ResBuf.Length = 0;
							br = GetValueRect(Parent.PanelMode, a);
							RenderValue(w, a, Parent.PanelMode == Glb.PANEL_FORM, br);
							// Editor type 1 renders into the fixed "FCKD" container written by
							// RenderFCK rather than into the per-row cell.
							if(EditorType == 1)
								w.SendRenderCmd("FCKD", "ApplyHTML");
							else
								w.SendRenderCmd("F" + Parent.FrIndex + "C" + Index + "R" + (isList ? Parent.RDRow : a), "ApplyHTML");
						}else
						{
						  RenderOnlyValue(w, a);
						}
					}
				}
			}
			// A subframe field's header is re-rendered on every call. Its target is the subframe
			// element F{form}I{subframe} when it has one, and F{frame}H{index} otherwise.
			if(RDCaption || DataType == G.SUBFRAME_TYPE)
			{
				w.ResBuf.Length = 0;
				if(IdxPanel == -1)
					RenderStatic(w, pForm);
				else if(Parent.PanelMode == Glb.PANEL_LIST && (Flags & Glb.FLD_LISTLIST) > 0)
					RenderList(w, pForm, 0, 0, true);
				else
					RenderForm(w, pForm, Parent.AttR, true);

				if(SubFrame != 0) // Проверка subframe
					w.SendRenderCmd("F" + pForm.FormIdx + "I" + SubFrame, "ApplyHTML");
				else
					w.SendRenderCmd("F" + Parent.FrIndex + "H" + Index, "ApplyHTML");
			}
			QueryValueSource = null;
		}

		/// <summary>
		/// Сбросить признаки изменения поля
		/// </summary>
		public void ResetRD()
		{
			// Static fields (IdxPanel -1) have no values, so only the caption flag is cleared for
			// them.
			if(IdxPanel != -1)
				for(int i = 0;i < Values.Length; i++)
				Values[i].ResetRD();
			RDCaption = false;
		}

		/// <summary>
		/// Записать во все содержимые значения признак изменимости 
		/// </summary>
		public void set_RD(bool b)
		{
			// Fields that are not present are left untouched, so a later RenderDifference does not
			// redraw them.
			if(!IsPresent())
				return;
			if(IdxPanel != -1)
				for(int i = 0; i < Values.Length; i++)
				Values[i].RDField = b;
		}

        /// <summary>
        /// Sends a row's text only when it differs from LastRDText, and stores the new text
        /// afterwards so the same text is never sent twice in a row.
        /// </summary>
        public void RenderOnlyValue(WebEntryPoint w, int nRow)
        {
            string rdText = GetRD2Text(nRow);
            if (!rdText.Equals(Values[nRow].LastRDText))
            {
                // writing tag value via tag
                if (CanActivate(nRow) && (VisFlags(nRow) & 2097152) > 0 && rdText.Length > 0)
                {
                    // Activatable rows with visual flag bit 2097152 and non-empty text are
                    // rendered fully instead of as encoded text.
                    w.ResBuf.Length = 0;
					Rect r = GetValueRect(Parent.PanelMode, nRow);
                    RenderValue(w, nRow, Parent.PanelMode == Glb.PANEL_FORM, r);
                    w.SendRenderCmd("F" + Parent.FrIndex + "C" + Index + "R" + nRow, "ApplyHTML");
                }
                else
                {
                    w.ResBuf.Length = 0;
                    w.WriteStr(Glb.HTMLEncodeRD2(rdText));
                    w.SendRenderCmd("F" + Parent.FrIndex + "C" + Index + "R" + nRow, "ApplyHTML");
                }
                Values[nRow].LastRDText = rdText;
            }
        }

        /// <summary>
        /// Produces a row's display text, trying cases in this order: checkbox state, disabled
        /// combo or option, raw value of an enabled dynamic field, stars, then masked text. The
        /// masked path also writes the resulting Text and Mask back onto the row value.
        /// </summary>
        public string GetRD2Text(int nRow)
        {
            string str;
            IDVariant vTextValue = new IDVariant();
            IDVariant vMask = new IDVariant();
            IDVariant vMaskType = new IDVariant();

            // wrapOff is true when the field's row count for the current mode is above 1. It is
            // used only in the HTML-encoding test at the end.
            bool wrapOff;
            if (Parent.PanelMode == Glb.PANEL_LIST)
                wrapOff = ListNumRow > 1;
            else
                wrapOff = FormNumRow > 1;

            int wvsi = GetVisualStyle(nRow);
            int ctrlType = CtrlType(nRow);

            if (ctrlType == Glb.VISCTRL_CHECK && ValueList.Count > 0) // Значок галочки
            {
                // The cast makes this a reference comparison, so "on" requires the first selected
                // entry to be the same instance as ValueList[0].
                if (Values[nRow].ValueListIndexes.Length > 0 && (object) Values[nRow].ValueListIndexes[0] == ValueList[0])
                {
                    str = "on";
                }
                else
                {
                    str = "no";
                }
            }
            else if (ValueList.Count > 0 && (ctrlType == Glb.VISCTRL_COMBO || ctrlType == Glb.VISCTRL_OPTION) && 
                !IsEnabled(nRow)) 
            {
                str = GetDisabledComboHtml(nRow);
            }
            else if (IsEnabled(nRow) && (Flags & Glb.OBJ_ENABLED) != 0 && (Flags & G.FLD_COMBO_DEFAULT) == 0)
            {
                str = Values[nRow].Value.ToString();
            }
            else
            {
                // When the style's "seen as stars" flag is set, the result has one '*' per
                // character of the stored text, so its length is still visible.
                bool mausgespert = !((Parent.VS.Flags(wvsi) & G.VS_FLAG_SEEN_AS_STARS) == 0);

                if (mausgespert)
                {
                    str = IDL.Replicate(new IDVariant("*"), new IDVariant((long) Values[nRow].Text.Length)).stringValue();
                }
                else
                {
                    // A dynamic mask takes precedence over the field mask, and the field mask over
                    // the style mask. VSMask stays true only for the style mask, which is the only
                    // one GetClientMask stretches to MaxLength.
                    String vsmask = Parent.VS.Mask(wvsi);
                    bool VSMask = true;
                    if (!Values[nRow].DynMask.Equals(""))
                    {
                        vsmask = Values[nRow].DynMask;
                        VSMask = false;
                    }
                    else if (!Mask.Equals(""))
                    {
                        vsmask = Mask;
                        VSMask = false;
                    }

                    // The mask "=" and the rich editor keep the stored text exactly as it is.
                    if (!vsmask.Equals("=") && EditorType != G.EDTAV_FCK)
                    {
                        GetClientMask(vTextValue, vMask, Values[nRow].Value, vsmask, Values[nRow].Text, vMaskType,
                            Values[nRow].DynText, VSMask);
                        str = vTextValue.stringValue();
                        Values[nRow].Text = str;
                        Values[nRow].Mask = vMask.stringValue();
                    }
                    else
                        str = Values[nRow].Text;

                    // Disabled rows shown as HTML are encoded, keep their runs of spaces, and turn
                    // every CRLF, CR or LF into <br>. This happens only when the field is not
                    // read-only or has more than one row.
                    if (!IsEnabled(nRow) && (!IsReadOnly(wvsi, nRow) || wrapOff))
                    {
                        if (!vsmask.Equals("=") && EditorType != G.EDTAV_FCK)
                        {
                            str = Glb.HTMLEncode(str);

                            str = EncodeMultiLineSpaces(str);  // Multiline поля
                            str = str.Replace("\r\n", "<br>");  // Multiline поля
                            str = str.Replace("\r", "<br>");  // Multiline поля
						    str = str.Replace("\n", "<br>");
                        }
                    }
                }
            }
            return str;
        }

		#region Resize

		/// <summary>
		/// ox and oy are size differences for the window. Per axis, move mode adds them to left or
		/// top and stretch mode adds them to width or height, each change reported through
		/// RD3Change. In list mode nothing moves for a field with FLD_LISTLIST.
		/// </summary>
		public void Resize(int ox, int oy, int mode) // mode = Glb.PANEL_LIST || Glb.PANEL_FORM
		{
			// Размер и позиция поля изменяются при изменении размера окна
			bool flResize;
			if(mode == Glb.PANEL_LIST)
				flResize = (Flags & G.FLD_LIST_RESIZE) != 0 && (Flags & Glb.FLD_LISTLIST) == 0;
			else
				flResize = (Flags & G.FLD_FORM_RESIZE) != 0;
			if(flResize && HResMode[mode] == Glb.RESMODE_MOVE) // Move axes: X
				if(mode == Glb.PANEL_LIST)
				{
					ListLeft += ox;
					RD3Change(RD3Glb.FLD_LISTLEFT);
				}else
				{
					FormLeft += ox;
					RD3Change(RD3Glb.FLD_FORMLEFT);
				}
			if(flResize && HResMode[mode] == Glb.RESMODE_STRETCH) // Resize axes: X
				if(mode == Glb.PANEL_LIST)
				{
					ListWidth += ox;
					RD3Change(RD3Glb.FLD_LISTWIDTH);
				}else
				{
					FormWidth += ox;
					RD3Change(RD3Glb.FLD_FORMWIDTH);
				}
			if(flResize && VResMode[mode] == Glb.RESMODE_MOVE) // Move axes: Y
				if(mode == Glb.PANEL_LIST)
				{
					ListTop += oy;
					RD3Change(RD3Glb.FLD_LISTTOP);
				}else
				{
					FormTop += oy;
					RD3Change(RD3Glb.FLD_FORMTOP);
				}
			if(flResize && VResMode[mode] == Glb.RESMODE_STRETCH) // Resize axes: Y
				if(mode == Glb.PANEL_LIST)
				{
					ListHeight += oy;
					RD3Change(RD3Glb.FLD_LISTHEIGHT);
				} else
				{
					FormHeight += oy;
					RD3Change(RD3Glb.FLD_FORMHEIGHT);
				}
			// Если поле с компонентом SubFrame меняет свой размер
			if(SubFrame != 0)
			{
				// Subframe content is resized whenever either axis stretches, even when flResize
				// is false. It gets the field size minus 20 wide and minus 38 high, so a form
				// width of 340 gives 320.
				if(VResMode[mode] == Glb.RESMODE_STRETCH || HResMode[mode] == Glb.RESMODE_STRETCH)
				{
					int sw = 0, sh = 0;
					if(mode == Glb.PANEL_LIST)
					{
						sw = ListWidth - 20;
						sh = ListHeight - 38;
					}
					else
					{
						sw = FormWidth - 20;
						sh = FormHeight - 38;
					}
					if(Parent.Parent.Frames[SubFrame].Content != null)
						Parent.Parent.Frames[SubFrame].Content.Resize(sw, sh);
				}
			}
		}

		/// <summary>
		/// Allows list resizing only for a field on page p (or on every page, when Page is -1) that
		/// is shown in list, resizable, has FLD_LISTLIST and stretches horizontally. At or below
		/// G.MIN_LIST_WIDTH only a positive difference is accepted.
		/// </summary>
		public bool CanResizeList(int oxl, int p) // oxl - long dif
		{
			if(Page != -1 && Page != p)
				return false;
			if((Flags & G.FLD_LIST_SHOW_ON) == 0)
				return false;
			if((Flags & G.FLD_LIST_RESIZE) == 0)
				return false;
			if((Flags & Glb.FLD_LISTLIST) == 0)
				return false;
			if(HResMode[Glb.PANEL_LIST] != Glb.RESMODE_STRETCH)
				return false;
			if(ListWidth <= G.MIN_LIST_WIDTH && oxl < 0)
				return false;
			return true;
		}
		#endregion

		/// <summary>
		/// Errors use colour slot 20 with font slot 4, and warnings or missing data use colour slot
		/// 21 with font slot 5. The result is empty when there is no error or the slot has no
		/// colour.
		/// </summary>
		public string HandleErrorText(int nRow)
		{
			int etr = Values[nRow].GetErrorType();
			int pr1 = -1, pr2 = -1;
			if(etr == IDValidation.VAL_ERR)
			{
				pr1 = 20;
				pr2 = 4;
			}
			if(etr == IDValidation.VAL_WARN || etr == IDValidation.VAL_NODATA)
			{
				pr1 = 21;
				pr2 = 5;
			}

			if(pr1 > 0)
			{
				int WC = Colors(pr1, nRow);
				if(WC != -1)
					return ";color:" + Glb.GetWebColor(WC) + Glb.GetWebFont(Fonts(pr2, nRow));
			}
			return "";
		}

		public string HandleNNStyle()
		{
			// Check for mark NOT NULL
			if((Flags & G.FLD_CONDENSED_FORM) == 0 && Parent.Status() != Glb.PS_QBE)
				if((Parent.Flags & G.PNL_DIRECT_ACCESS) != 0 || (Parent.Flags & G.PNL_QUICK_SEARCH) != 0)
					if(!Parent.Locked() && (Flags & G.FLD_READ_ONLY) != 0)
			{
				// The result is ";color:" plus the web colour and the font of the style's not-null
				// entries, or empty when the style defines no such colour.
				int WC  = Parent.VS.Color(VisualStyle, Glb.VISCLR_FOREHEADNN);
				String WF = Parent.VS.Font(VisualStyle, Glb.VISFNT_NOTNULL);
				if(WC != -1)
					return ";color:" + Glb.GetWebColor(WC) + Glb.GetWebFont(WF);
			}
			return "";
		}

		public static string EncodeMultiLineSpaces(String sText)
		{
			StringBuilder sb = new StringBuilder(sText);

			bool flSetSTL = true;
			bool flSPRes = true;
			// Of each run of spaces, the first after text stays a normal space and the rest become
			// &nbsp;; a space at the start or after a line break is always &nbsp;. The index skips
			// the five extra characters inserted.
			for(int i = 0; i < sb.Length; i++)
			{
				char sc = sb[i];
				// Tracing "a  b": the first space after 'a' stays normal and the second becomes
				// &nbsp;, giving "a &nbsp;b". A space at the very start becomes &nbsp; because
				// flSPRes starts true.
				if(sc == ' ')
				{
					if(!flSPRes)
						flSPRes = true;
					else
					{
						sb.Remove(i, 1);
						sb.Insert(i, "&nbsp;");
						i += 5;
					}
				}
				else
				{
					// \r\n, \r and \n types multiline devider
					flSetSTL = (sc == '\r' || sc == '\n');
					flSPRes = flSetSTL;
				}
			}

			return sb.ToString();
		}


		#region Lookup

		/// <summary>
		/// Switches lookup extension on or off. The field's left edge, second header size and form
		/// abbreviation are swapped with the query's master field. The query's ExtendLookup runs
		/// whether or not the state changed.
		/// </summary>
		public void ExtendLookup(DOMDLinkedDoc ld, bool flExtend)
		{
			PField msf = Parent.Queries[IdxPanel].GetMstField();
			
			if(msf != null && flLookupExtended != flExtend)
			{
				flLookupExtended = flExtend;

				int temp = FormLeft;
				int temp2 = HeaderSize[1];
				String temp3 = AbbrHeaderForm;
				
				// Width grows by the distance to the master's left edge, so the right edge stays
				// put. Left 200, width 100 with master left 50 gives left 50, width 250, and a
				// second call with the opposite flag restores 200 and 100.
				FormWidth = FormWidth + FormLeft - msf.FormLeft;
				FormLeft = msf.FormLeft;
				HeaderSize[1] = msf.HeaderSize[1];
				AbbrHeaderForm = msf.AbbrHeaderForm;

				msf.FormLeft = temp;
				msf.HeaderSize[1] = temp2;
				msf.AbbrHeaderForm = temp3;

				// Extending clears FLD_HIDDEN_ALL for this field's index, and collapsing sets it.
				Parent.SetFlags(2, Index, flExtend?0:G.FLD_HIDDEN_ALL, G.FLD_HIDDEN_ALL);
			}

			PQuery q = Parent.Queries[IdxPanel];
			q.ExtendLookup(ld);
		}
		
		#endregion

		public void EnterUploadMode()
		{
			EnterUploadMode(true);
		}

		/// <summary>
		/// Only subframe fields respond, and only when the attached row's upload state differs from
		/// flUpload. The form's previous upload is reset, this panel is registered as the uploading
		/// panel (or none), and both the row and the form are flagged for redraw.
		/// </summary>
		public void EnterUploadMode(bool flUpload)
		{
			if(DataType != G.SUBFRAME_TYPE)
				return;
			if(bValues(Parent.AttR).Uploading == flUpload)
				return;
			WebForm sf = Parent.Parent;
			sf.ResetUpload();
			sf.UploadingPanel = (flUpload?Parent:null);
			bValues(Parent.AttR).Uploading = flUpload;
			bValues(Parent.AttR).RD3Change(0);
		    sf.SetRD();
		}

		#region RD3
		internal String GetRD3Name()
		{
			return "fld";
		}

		/// <summary>
		/// Joins the prefix, field index, frame index and form index with colons, for example
		/// "fld:3:1:0".
		/// </summary>
		public String GetRD3Ident()
		{
			return GetRD3Name() + ":" + Index + ":" + Parent.FrIndex + ":" + Parent.Parent.FormIdx;
		}
		#endregion
	}
}
