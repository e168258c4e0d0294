/*
 * Renders report pages into a PDF held in MyPDF by overriding the CPEBase document, page and box
 * hooks. StartDocument copies document info and resets fonts, PrintPage opens a PDF page sized in
 * points and renders it between creating and deleting span divisions, PrintBox draws each box's
 * background, border, image, option and check controls and text, and EndDocument picks the output
 * path and saves. Box coordinates are physical units with y growing downward. They are converted
 * to points and flipped against PageSizeY, so PrintPage has to set the page size before any box of
 * that page is drawn. While precounting, StartDocument and EndDocument skip all PDF work.
 */
using System;
using System.Collections;

namespace com.obrivia.idre
{
	[System.Serializable]
	public sealed class CPEPDF : CPEBase
	{
		/// <summary>
		/// PDF writer that collects every page, font, shape and text; it is only written to disk by
		/// Save in EndDocument.
		/// </summary>
		public com.obrivia.idre.pdf.PdfDocument MyPDF;
		/// <summary>
		/// Output path; left empty, EndDocument builds a name from the report name inside the temp
		/// directory.
		/// </summary>
		public String PDFFileName;
		/// <summary>
		/// Current page width in points, set by PrintPage for each page.
		/// </summary>
		internal float PageSizeX;
		/// <summary>
		/// Current page height in points; PrintBox subtracts y positions from it to turn top-down
		/// coordinates into the PDF's bottom-up ones.
		/// </summary>
		internal float PageSizeY;
		/// <summary>
		/// Cleared after the first printed page so that PrintPage adds the bookmark outline only
		/// once.
		/// </summary>
		internal bool IsFirstPage = true;

		public CPEPDF() : base()
		{
			PDFFileName = "";
			BlobInFile = true;
			MyPDF = new com.obrivia.idre.pdf.PdfDocument();
			// The window-fit viewer preference is set once here, before any document is started.
			MyPDF.SetPreference("/FitWindow");
		}

		public override bool StartDocument()
		{
			// Precounting passes produce no PDF output, so document info and font state are left
			// untouched.
			if (Parent.IsPrecounting)
			{
				return true;
			}

			// Title and producer get defaults here; a TITLE or PRODUCER key in PDFDocInfo
			// overwrites them in the loop below.
			MyPDF.SetDocumentInfo("/Title", Parent.Name);
			MyPDF.SetDocumentInfo("/Producer", "IDRE Pro-Gamma");

			// Add Document Info
			IDArray keys = Parent.PDFDocInfo.GetKeys();
			for (int i = 0; i < keys.Size(); i++)
			{
				// Keys are compared case-sensitively against upper-case names; any other key,
				// including a lower-case spelling, only adds a message to DTTObj.
				String key = keys.get_Value(new IDVariant(i)).stringValue();
				String value = Parent.PDFDocInfo.get_Value(new IDVariant(key)).stringValue();

				if (key.Equals("TITLE"))
					MyPDF.SetDocumentInfo("/Title", value);
				else if (key.Equals("AUTHOR"))
					MyPDF.SetDocumentInfo("/Author", value);
				else if (key.Equals("SUBJECT"))
					MyPDF.SetDocumentInfo("/Subject", value);
				else if (key.Equals("KEYWORDS"))
					MyPDF.SetDocumentInfo("/Keywords", value);
				else if (key.Equals("CREATOR"))
					MyPDF.SetDocumentInfo("/Creator", value);
				else if (key.Equals("PRODUCER"))
					MyPDF.SetDocumentInfo("/Producer", value);
				else
					Parent.DTTObj.AddMsg(2, Parent.Parent.GetRTCGuid(0), 625, "CPEPDF.StartDocument", "Wrong PDF Document Info value: " + key);
			}

			// The selector is 2 when this writer is the report's MultiplePE and 1 otherwise, the
			// same value later passed to VisualStyleList.Font.
			Parent.VisualStyleList.ResetFonts((Parent.MultiplePE == this) ? 2 : 1);
			IsFirstPage = true;
			if (Parent.MultiplePE != null)
			{ // has to be done also if we have just one pdf file and it creates more than one page
				((CPEPDF)Parent.MultiplePE).IsFirstPage = true;
			}
			return true;
		}

		public override void PrintPage(APage Pg)
		{
			base.PrintPage(Pg);
			CreateAllSpanDiv();
			// Orientation 1 keeps width and height as given; any other value swaps them, so a 210
			// by 297 page becomes 297 wide and 210 high in converted points.
			if (Pg.Orientation == 1)
			{
				PageSizeX = FromPhysicalToPoints(Pg.Width);
				PageSizeY = FromPhysicalToPoints(Pg.Height);
			}
			else
			{
				PageSizeX = FromPhysicalToPoints(Pg.Height);
				PageSizeY = FromPhysicalToPoints(Pg.Width);
			}
			// The new page must exist before RenderPage draws boxes onto it.
			MyPDF.AddPage(PageSizeX, PageSizeY);
			// The bookmark is attached only by the MultiplePE writer and only on its first page
			// since the last StartDocument.
			if ((Parent.MultiplePE == this) && (Parent.Bookmark != null) && (Parent.Bookmark.Length > 0) && IsFirstPage)
			{
				MyPDF.AddOutline(Parent.Bookmark);
			}
			RenderPage();
			// Span divisions are built and dropped around each page, so PrintBox can only use
			// SpanDivMap while RenderPage runs.
			DeleteAllSpanDiv();
			IsFirstPage = false;
		}

		public override bool EndDocument()
		{
			if (Parent.IsPrecounting)
			{
				return true;
			}

			// Example: report name Invoice gives Invoice.pdf, WebFileName temp/Invoice.pdf and an
			// output path in the temp directory.
			if (PDFFileName.Length == 0)
			{ // if PDFFileName is not set, then always should be placed in temp dir
				PDFFileName = Parent.Name + ".pdf";
				Parent.WebFileName = "temp/" + PDFFileName;
				Parent.OutputFileName = Parent.GetTempDir() + System.IO.Path.DirectorySeparatorChar + PDFFileName;
			}
			else
			{
				Parent.OutputFileName = PDFFileName;
				Parent.WebFileName = PDFFileName;

				// if out file is inside temp dir then make it relative to temp dir
				System.Text.StringBuilder uppOutFile = new System.Text.StringBuilder(Parent.WebFileName.ToUpper());
				System.Text.StringBuilder uppTmpDir = new System.Text.StringBuilder(Parent.GetTempDir().ToUpper() + System.IO.Path.DirectorySeparatorChar);
				uppOutFile.Replace('\\', '/');
				uppTmpDir.Replace('\\', '/');
				if (uppOutFile.ToString().StartsWith(uppTmpDir.ToString()))
				{
					// Example: temp directory C:\app\tmp and file C:\app\tmp\a\r.pdf give prefix
					// C:/APP/TMP/ of length 11, so WebFileName becomes temp/a\r.pdf with the tail
					// in its own case and separators.
					Parent.WebFileName = "temp/" + Parent.WebFileName.Substring(uppTmpDir.Length);
				}
			}

			// Save returning 0 is counted as success; any other value makes EndDocument return
			// false.
			return MyPDF.Save(Parent.OutputFileName) == 0;
		}


		public override void PrintBox(ARptBox Box)
		{
			// Edges are converted to points but still measured from the page top; the flip to PDF
			// coordinates happens after clipping.
			double Left = FromPhysicalToPoints(Box.XPos);
			double Top = FromPhysicalToPoints(Box.YPos);
			double Right = FromPhysicalToPoints(Box.XPos + Box.Width);
			double Bottom = FromPhysicalToPoints(Box.YPos + Box.Height);

			// Boxes nested inside a section's box are clipped to that section's area.
			if ((Box.ParentSect != null) && (Box.ParentRptBox != null))
			{
				CRect sectRect = new CRect(0, 0, 0, 0);
				sectRect.setLeft(Box.ParentSect.MastroBox.XPos + Box.ParentSect.XPos);
				sectRect.setRight(sectRect.left() + Box.ParentSect.MastroBox.Width);
				sectRect.setTop(Box.ParentSect.MastroBox.YPos + Box.ParentSect.YPos);
				sectRect.setBottom(sectRect.top() + Box.ParentSect.Height);
				// With several columns the clip is one column wide: width 1000, 2 columns and
				// spacing 100 give (1000 - 100) / 2 = 450.
				if (Box.ParentSect.NumCol > 1)
				{
					sectRect.setRight(sectRect.left() + (Box.ParentSect.MastroBox.Width - (Box.ParentSect.NumCol - 1) * Box.ParentSect.ColSpace) / Box.ParentSect.NumCol);
				}
				// Rotated boxes are not clipped, but the empty-area test below still applies to
				// them.
				if (Box.Rotation == 0)
				{
					CRect boxRect = Box.GetRect();
					if (sectRect.top() > boxRect.top())
					{
						Top = FromPhysicalToPoints(sectRect.top());
					}
					if (sectRect.bottom() < boxRect.bottom())
					{
						Bottom = FromPhysicalToPoints(sectRect.bottom());
					}
					if (sectRect.left() > boxRect.left())
					{
						Left = FromPhysicalToPoints(sectRect.left());
					}
					if (sectRect.right() < boxRect.right())
					{
						Right = FromPhysicalToPoints(sectRect.right());
					}
				}
				// A box fully outside its section leaves nothing to draw, so it is skipped before
				// any PDF state changes.
				if ((Left >= Right) || (Top >= Bottom))
				{
					return;
				}
			}

			// pdf has its own way for calculating points
			Top = PageSizeY - Top;
			Bottom = PageSizeY - Bottom;

			IDVariant LeftPadding = new IDVariant(0), TopPadding = new IDVariant(0), RightPadding = new IDVariant(0), BottomPadding = new IDVariant(0);
			// The padding variants are filled here and read later to place border images, controls
			// and text inside the box.
			Box.GetPaddings(TopPadding, LeftPadding, BottomPadding, RightPadding, this);

			//** draws the border
			if (((Box.ImageIdx != 0) || (Box.GraphFile != null)) && (Parent.VisualStyleList.BorderType(Box.VisAttrIdx, 1) != 9))
			{
				Parent.VisualStyleList.GetBorderWidths((int)Box.VisAttrIdx, TopPadding, LeftPadding, BottomPadding, RightPadding, Parent.UM, this);
			}
			// Style slot 4 supplies background colour, gradient colour, gradient direction and
			// opacity; -1 means none.
			int BackColor = Parent.VisualStyleList.Color(Box.VisAttrIdx, 4);
			int GrCol = Parent.VisualStyleList.GradCol(Box.VisAttrIdx, 4);
			int GrDir = Parent.VisualStyleList.GradDir(Box.VisAttrIdx, 4);
			int Opacity = Parent.VisualStyleList.Opacity(Box.VisAttrIdx, 4);
			// Rows at even DSEPosition of a type 4 section take the style's slot 5 values where
			// they are set.
			if ((Box.ParentSect != null) && (Box.ParentSect.ParentSection.SectType == 4) && (Box.ParentSect.DSEPosition%2 == 0))
			{ // alternating color for odd lines
				int AltnBckColor = Parent.VisualStyleList.Color(Box.VisAttrIdx, 5);
				int AltnGrCol = Parent.VisualStyleList.GradCol(Box.VisAttrIdx, 5);
				int AltnGrDir = Parent.VisualStyleList.GradDir(Box.VisAttrIdx, 5);
				int AltnOpacity = Parent.VisualStyleList.Opacity(Box.VisAttrIdx, 5);
				if (AltnBckColor != -1)
				{
					BackColor = AltnBckColor;
					// A slot 5 gradient replaces the gradient, otherwise slot 5 opacity is used if
					// below 100; without a slot 5 gradient the slot 4 gradient stays.
					if (AltnGrCol != -1)
					{
						GrCol = AltnGrCol;
						GrDir = AltnGrDir;
					}
					else if (AltnOpacity < 100)
					{
						Opacity = AltnOpacity;
					}
				}
			}
			// An explicit box back color wins over the style: the gradient is dropped and
			// opacity forced to 100.
			if (Box.GetBackColor() != -1)
			{
				BackColor = Box.GetBackColor();
				GrCol = -1;
				GrDir = -2;
				Opacity = 100;
			}
			if (Box.Rotation != 0)
			{
				// Rotation is about the box centre in PDF coordinates and stays active for
				// everything drawn until UndoRotation at the end of this method.
				MyPDF.SetRotation(Box.Rotation, Left + (Right - Left)/2, Bottom + (Top - Bottom)/2);
			}

			//** draws the background color
			if (BackColor != -1)
			{
				if (GrCol != -1)
				{
					// Direction 2 runs the gradient left to right across the vertical middle;
					// every other direction runs it top to bottom across the horizontal middle.
					if (GrDir == 2)
						MyPDF.SetFillGradient(Left, (Top + Bottom)/2, Right, (Top + Bottom)/2, BackColor, GrCol);
					else
						MyPDF.SetFillGradient((Left + Right)/2, Top, (Left + Right)/2, Bottom, BackColor, GrCol);
				}
				else
				{
					// Colours are packed integers split into low, middle and high byte in that
					// order: 0x336699 gives 0x99, 0x66, 0x33.
					MyPDF.SetFillColor(BackColor & 0xFF, (BackColor & 0xFF00) >> 8, (BackColor & 0xFF0000) >> 16);
				}
				MyPDF.SetLineWidth(0.5);
				// The rectangle is given by its lower-left corner and positive width and height in
				// PDF coordinates.
				MyPDF.AddRectangle(Left, Bottom, Right - Left, Top - Bottom, true, Opacity);
				if (GrCol != -1)
				{
					// The gradient fill is closed right after the rectangle it paints.
					MyPDF.CloseFillGradient();
				}
			}
			// The border is drawn after the background so it is painted on top of it.
			DrawBorder(Box.VisAttrIdx, Left, Top, Right, Bottom);

			//** inserts the image
			if ((Box.ImageIdx != 0) || (Box.GraphFile != null))
			{
				// A non-zero ImageIdx is a 1-based index into ImagesPath with its sign ignored; an
				// index past the list or a null entry draws no image.
				if ((Box.ImageIdx == 0) || ((Parent.ImagesPath.Count >= Math.Abs(Box.ImageIdx)) && (Parent.ImagesPath[Math.Abs(Box.ImageIdx) - 1] != null)))
				{
					String image;
					if (Box.ImageIdx != 0)
					{
						image = com.obrivia.ids.Glb.ToAbsolutePath((IWebEntryPoint)Parent.MainFrm, CBook.AdaptWebFileName((String)Parent.ImagesPath[Math.Abs(Box.ImageIdx) - 1]));
					}
					else
					{
						image = Box.GraphFile;
					}
					if (image.Length > 0)
					{

						IDVariant _Left = new IDVariant(Left, 2);
						IDVariant _Right = new IDVariant(Right, 2);
						// _Bottom starts at the flipped Top and _Top at the flipped Bottom; source
						// records these values before HandleStretch receives the same variants.
						IDVariant _Bottom = new IDVariant(Top, 2);
						IDVariant _Top = new IDVariant(Bottom, 2);
						CFloatRect source = new CFloatRect((float)_Left.dblValue(), (float)_Top.dblValue(), (float)_Right.dblValue(), (float)_Bottom.dblValue());
						HandleStretch(Box.GetStretch(this), Box, null, image, Left, Top, Right, Bottom, _Left, _Bottom, _Right, _Top);
						MyPDF.AddImage(image, _Left.dblValue(), _Bottom.dblValue(), _Right.dblValue() - _Left.dblValue(), _Top.dblValue() - _Bottom.dblValue(), -9999, source);
					}
				}
			}

			//** prints the spans
			ArrayList ControlSpans = new ArrayList();
			for (int j = 0; j < Box.Spans.Count; j++)
			{
				ARptSpan Span = (ARptSpan)Box.Spans[j];
				// Only spans with this flag bit set are drawn as border images or controls here.
				if ((Span != null) && Span.GetFlag(268435456))
				{
					//** image for the border
					if (Span.Image.ServletImage() != null)
					{
						if (Parent.VisualStyleList.BorderType(Box.VisAttrIdx, 1) != 9)
						{
							Parent.VisualStyleList.GetBorderWidths((int)Box.VisAttrIdx, TopPadding, LeftPadding, BottomPadding, RightPadding, Parent.UM, this);
						}
						// The border image is inset by the paddings, which for border types other
						// than 9 were just passed to GetBorderWidths.
						IDVariant _Left = new IDVariant(Left + FromPhysicalToPoints(LeftPadding.intValue()), 2);
						IDVariant _Right = new IDVariant(Right - FromPhysicalToPoints(RightPadding.intValue()), 2);
						IDVariant _Bottom = new IDVariant(Top - FromPhysicalToPoints(TopPadding.intValue()), 2);
						IDVariant _Top = new IDVariant(Bottom + FromPhysicalToPoints(BottomPadding.intValue()), 2);
						CFloatRect source = new CFloatRect((float)_Left.dblValue(), (float)_Top.dblValue(), (float)_Right.dblValue(), (float)_Bottom.dblValue());
						HandleStretch(Span.GetStretch(this), Box, Span.Image.ServletImage(), "", Left, Top, Right, Bottom, _Left, _Bottom, _Right, _Top);
						// A non-empty span text is treated as an image path and loaded from disk;
						// otherwise the image already held by the span is drawn.
						if (Span.Text.Length > 0)
						{
							MyPDF.AddImage(com.obrivia.ids.Glb.ToAbsolutePath((IWebEntryPoint)Parent.MainFrm, Span.Text), _Left.dblValue(), _Bottom.dblValue(), _Right.dblValue() - _Left.dblValue(), _Top.dblValue() - _Bottom.dblValue(), -9999, source);
						}
						else
						{
							MyPDF.AddImage(Span.Image.ServletImage(), _Left.dblValue(), _Bottom.dblValue(), _Right.dblValue() - _Left.dblValue(), _Top.dblValue() - _Bottom.dblValue(), source);
						}
					}

					int ctrl = Parent.VisualStyleList.ControlType(Span.VisAttrIdx);
					ArrayList _ValueList = Span.ValueList;
					// A span without its own value list uses its parent span's list.
					if (_ValueList == null)
					{
						_ValueList = Span.ParentRptSpan.ValueList;
					}
					if ((_ValueList != null) && (_ValueList.Count != 0))
					{
						int _BackColor = Parent.VisualStyleList.Color(Span.VisAttrIdx, 4);
						if ((Box.ParentSect != null) && (Box.ParentSect.ParentSection.SectType == 4) && (Box.ParentSect.DSEPosition % 2 == 0))
						{ // alternating color for odd lines
							_BackColor = Parent.VisualStyleList.Color(Span.VisAttrIdx, 5);
						}
						if (Span.BackColor != -1)
						{
							_BackColor = Span.BackColor;
						}
						// A span colour equal to the box background is dropped so the same colour
						// is not painted twice.
						if (_BackColor == BackColor)
						{
							_BackColor = -1;
						}
						// Option and check box spans are drawn as controls, not as text divisions
						if (ctrl == 5 || ctrl == 4)
							ControlSpans.Add(Span);
						// OPTION
						if (ctrl == 5)
						{
							this.RenderOption(Span, _BackColor, Left, Top, Right, Bottom, LeftPadding.intValue(), TopPadding.intValue(), RightPadding.intValue(), BottomPadding.intValue());
							continue;
						}
						// CHECK BOX
						if (ctrl == 4)
						{
							this.RenderCheck(Span, _BackColor, Left, Top, Right, Bottom, LeftPadding.intValue(), TopPadding.intValue(), RightPadding.intValue(), BottomPadding.intValue());
							continue;
						}
						// COMBOBOX & TEXTBOX & SLIDERBOX
						if (ctrl == 3 || ctrl == 1 || ctrl == 2)
						{
							// These controls get only a background and border here; their text
							// comes from the span division loop.
							if (_BackColor != -1)
							{
								MyPDF.SetColor(_BackColor & 0xFF, (_BackColor & 0xFF00) >> 8, (_BackColor & 0xFF0000) >> 16);
								MyPDF.SetLineWidth(0.5);
								// The height Bottom - Top is negative, so the rectangle is drawn
								// downward from the box top.
								MyPDF.AddRectangle(Left, Top, Right - Left, Bottom - Top, true);
							}
							DrawBorder(Span.VisAttrIdx, Left, Top, Right, Bottom);
						}
					} // if (_ValueList)
				} // if (Span)
				} // for (j)

			//** prints this box span divisions
			ArrayList _SpanDivList = Box.SpanDivList;
			if (_SpanDivList == null)
			{
				// Without its own list the box uses the divisions stored for it in SpanDivMap.
				_SpanDivList = (ArrayList)SpanDivMap[Box];
			}
			if (_SpanDivList != null)
			{
				ArrayList alreadyPrintedImages = new ArrayList();
				System.Collections.IEnumerator enumerator = _SpanDivList.GetEnumerator();
				while (enumerator.MoveNext())
				{
					CSpanDiv sd = (CSpanDiv)enumerator.Current;
					// A division is drawn if it has text or a value source, and only if its span
					// is not an option or check control.
					if (((sd.Text.Length != 0) || (sd.Span.ValueSourceIdx != -1)) && !ControlSpans.Contains(sd.Span))
					{
						if (sd.Span.GetFlag(268435456))
						{
							double _Top = Top - FromPhysicalToPoints(sd.Point.Y);
							// Divisions whose position falls below the box bottom are not drawn.
							if (_Top >= Bottom)
							{
								//** checks, if in the block the mimetype, if exists, is image or text
								if (sd.Span.MimeType.Length > 0)
								{
									String mime = sd.Span.MimeType;
									// Only the major type is compared: image/png gives image,
									// while application/pdf skips the division.
									if (mime.IndexOf('/') != -1)
									{
										mime = mime.Substring(0, (mime.IndexOf('/')));
									}
									if (mime != "image" && mime != "text")
										continue;
								}

								//** prints image, if it exists, for parameters
								// image for multi-lines parameter field must be printed once for entire paragraph
								if ((sd.Span.ValueSourceIdx != -1) && ((Parent.VisualStyleList.Flags(sd.Span.VisAttrIdx) & 524288) != 0) && (alreadyPrintedImages.IndexOf(sd.Span) == -1))
								{
									ArrayList _ValueList = sd.Span.ValueList;
									if (_ValueList == null)
									{
										_ValueList = sd.Span.ParentRptSpan.ValueList;
									}
									CRptSpanValItem spanVI = (CRptSpanValItem)_ValueList[(int)sd.Span.ValueSourceIdx];
									// The image is loaded from ImagePath the first time it is
									// needed and then kept on the value item.
									if ((spanVI != null) && (spanVI.Image.ServletImage() == null) && (spanVI.ImagePath.Length > 0))
									{
										spanVI.Image.LoadServletImage(com.obrivia.ids.Glb.ToAbsolutePath((IWebEntryPoint)Parent.MainFrm, CBook.AdaptWebFileName(spanVI.ImagePath)));
									}
									if (spanVI.Image.ServletImage() != null)
									{
										//** the dimension of the image is converted in physical units
										float sizey = FromPointsToPhysical(spanVI.Image.height() * 72f / 96f);
										float sizex = FromPointsToPhysical(spanVI.Image.width() * 72f / 96f);
										// The image sits left of the text with a gap of 100
										// physical units, or 254 when Parent.UM is 2.
										int PaddingRight = 100;
										if (Parent.UM == 2)
										{
											PaddingRight = 254;
										}
										float _Left = sd.Point.X + Box.XPos - sizex - PaddingRight + LeftPadding.intValue();
										float _Top2 = sd.Point.Y + Box.YPos - sd.TextAscent + ((float)(sd.TextHeight - sizey) / 2);
										// An image that would start left of the box is moved to
										// the box's left edge.
										if (_Left < Box.XPos)
										{
											_Left = Box.XPos;
										}
										double _Right = _Left + sizex;
										double _Bottom = _Top2 + sizey;
										_Left = FromPhysicalToPoints((int)_Left);
										_Right = FromPhysicalToPoints((int)_Right);
										// Both vertical edges are flipped against the page height
										// like the box edges above.
										_Top2 = PageSizeY - FromPhysicalToPoints((int)_Top2);
										_Bottom = PageSizeY - FromPhysicalToPoints((int)_Bottom);
										String URL = ((CRptSpanValItem)_ValueList[(int)sd.Span.ValueSourceIdx]).ImagePath;
										if (URL.Length > 0)
										{
											// With an image path the file is read from the base
											// directory; otherwise the loaded image is drawn.
											MyPDF.AddImage(Parent.GetBaseDir() + "/" + CBook.AdaptWebFileName(URL), _Left, _Top2, _Right - _Left, _Bottom - _Top2);
										}
										else
										{
											MyPDF.AddImage(spanVI.Image.ServletImage(), _Left, _Top2, _Right - _Left, _Bottom - _Top2);
										}
									}
									alreadyPrintedImages.Add(sd.Span);
								}

								//** the background
								int spanBackColor = Parent.VisualStyleList.Color(sd.Span.VisAttrIdx, 4);
								if ((Box.ParentSect != null) && (Box.ParentSect.ParentSection.SectType == 4) && (Box.ParentSect.DSEPosition % 2 == 0))
								{ // alternating color for odd lines
									spanBackColor = Parent.VisualStyleList.Color(sd.Span.VisAttrIdx, 5);
								}
								if (sd.Span.BackColor != -1)
								{
									spanBackColor = sd.Span.BackColor;
								}
								if (spanBackColor == BackColor)
								{
									spanBackColor = -1;
								}
								if (spanBackColor != -1)
								{
									double spLeft = Left + FromPhysicalToPoints(sd.Point.X + LeftPadding.intValue());
									// Despite its name this is a width: the text width in points
									// plus half a point.
									double spRight = FromPhysicalToPoints(sd.TextWidth) + 0.5;
									// TopPadding is added only for border type 9, matching the
									// text baseline below.
									double spTop = Top - FromPhysicalToPoints(sd.Point.Y - sd.TextAscent + ((Parent.VisualStyleList.BorderType(Box.VisAttrIdx, 1) == 9) ? TopPadding.intValue() : 0));
									// The negative height makes the rectangle extend downward from
									// the text ascent line.
									double spHeight = -FromPhysicalToPoints(sd.TextHeight);
									MyPDF.SetColor(spanBackColor & 0xFF, (spanBackColor & 0xFF00) >> 8, (spanBackColor & 0xFF0000) >> 16);
									MyPDF.SetLineWidth(0.5);
									MyPDF.AddRectangle(spLeft, spTop, spRight, spHeight, true);
								}

								//** chooses the right font
								int ForeColor = Parent.VisualStyleList.Color(sd.Span.VisAttrIdx, 1);
								if (sd.Span.ForeColor != -1)
								{
									ForeColor = sd.Span.ForeColor;
								}
								MyPDF.SetColor(ForeColor & 0xFF, (ForeColor & 0xFF00) >> 8, (ForeColor & 0xFF0000) >> 16);
								MyFont _MyFont = (MyFont)Parent.VisualStyleList.Font(sd.Span.VisAttrIdx, 1, sd.Span.FontMod, (Parent.MultiplePE == this) ? 2 : 1);
								// ID -1 marks a font not yet added to this PDF; AddFont registers
								// it once and the ID is stored on the font for later spans.
								if ((_MyFont.ServletFont() != null) && (_MyFont.ServletFont().ID == -1)) // gets the correct ID from the servlet
								{
									// Embedding depends on a flag bit of the span's style.
									bool embed = ((Parent.VisualStyleList.Flags(sd.Span.VisAttrIdx) & 4194304) != 0);
									_MyFont.ServletFont().ID = MyPDF.AddFont(_MyFont.ServletFont(), embed);
								}

								//** adds the text for this span
								double _TextLeft = Left + FromPhysicalToPoints(sd.Point.X + LeftPadding.intValue());
								double _TextBottom = Top - FromPhysicalToPoints(sd.Point.Y + ((Parent.VisualStyleList.BorderType(Box.VisAttrIdx, 1) == 9) ? TopPadding.intValue() : 0));
								//adds the bold and italic, if not supported then must be emulated
								bool bold = _MyFont.Bold && !(_MyFont.ServletFont().IsBold);
								bool italic = _MyFont.Italic && !(_MyFont.ServletFont().IsItalic);
								// The text is limited to the width between the division's x
								// position and the box's right edge, converted back to physical
								// units.
								String txt = sd.GetText(FromPointsToPhysical((float)(Right - Left)) - sd.Point.X);
								//EOL is threaten as one space
								txt = RemoveEOLandLF(txt);
								if (txt.Length != 0)
								{
									MyPDF.AddText(	txt,
										_TextLeft,
										_TextBottom,
										0.5,
										_MyFont.Size,
										-1,
										_MyFont.ServletFont().ID,
										bold,
										italic,
										(sd.JustSpace != 0) ? FromPhysicalToPoints(sd.JustSpace) : -1,
										100,
										_MyFont.LetterSpacing,
										_MyFont.WordSpacing,
										_MyFont.HorizontalScale == 0 ? 100 : _MyFont.HorizontalScale
									);
									if (_MyFont.Underline)
									{
										MyPDF.SetLineWidth(0.5);
										// The underline sits 0.15 of the font size below the
										// baseline: 1.5 points for a 10-point font.
										MyPDF.AddLine(_TextLeft, _TextBottom - _MyFont.Size * 0.15, _TextLeft + FromPhysicalToPoints(sd.TextWidth + sd.JustSpace), _TextBottom - _MyFont.Size * 0.15);
									}
									if (_MyFont.StrikeOut)
									{
										MyPDF.SetLineWidth(0.5);
										// The strike line sits 0.25 of the font size above the
										// baseline: 2.5 points for a 10-point font.
										MyPDF.AddLine(_TextLeft, _TextBottom + _MyFont.Size * 0.25, _TextLeft + FromPhysicalToPoints(sd.TextWidth + sd.JustSpace), _TextBottom + _MyFont.Size * 0.25);
									}

									if ((Parent.VisualStyleList.Flags(sd.Span.VisAttrIdx) & 2097152) != 0)
									{
										String url = sd.Span.Value.stringValue();
										bool urlhttp = url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase);
										bool texthttp = sd.Text.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || sd.Text.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase);
										if (urlhttp)
										{
											//if the url is equal to the text, there is no needs for doing this, because the URL is opened when the text is clicked
											if (!texthttp || (url != sd.Text))
											{
												// The link box starts 0.15 of the font size below
												// the baseline and is 1.15 times the font size high.
												MyPDF.AddLink(_TextLeft, _TextBottom - _MyFont.Size * 0.15, FromPhysicalToPoints(sd.TextWidth + sd.JustSpace), _MyFont.Size + _MyFont.Size * 0.15, url);
											}
										}
									}
								} // if (txt.Length != 0)
							} // if (_Top)
						} // if (Flags)
					} // if (sd.Text)
				} // while
			} // if (_SpanDivList)

			// The base implementation runs while rotation is still active, before it is undone
			// below.
			base.PrintBox(Box);

			// Removes rotation
			if (Box.Rotation != 0)
			{
				MyPDF.UndoRotation();
			}
		} // End PrintBox

		public void DrawBorder(int VisAttrIdx, double Left, double Top, double Right, double Bottom)
		{
			// Type 1 draws nothing, type 9 draws each side from its own settings, and other types
			// use one thin line in slot 11's colour.
			int BorderType = Parent.VisualStyleList.BorderType(VisAttrIdx, 1);
			if (BorderType == 1)
			{
				return;
			}
			else if (BorderType == 9)
			{
				int i;
				// Sides are numbered 1 top, 2 right, 3 bottom, 4 left, as the switch on i shows.
				for (i = 1; i <= 4; i++)
				{
					// The stored side width is divided by 4; a side with width 0 or colour -1 is
					// skipped.
					float borderw = Parent.VisualStyleList.CBorWidth(VisAttrIdx, i)/4f;
					int borderc = Parent.VisualStyleList.CBorColor(VisAttrIdx, i);
					int bordert = Parent.VisualStyleList.CBorType(VisAttrIdx, i);
					if ((borderw != 0) && (borderc != -1))
					{
						switch (bordert)
						{
							case 1:
								MyPDF.SetLineDashPattern(0);
								break;
							case 2:
								// Pattern types 2 and 3 use gaps of one and five times the line
								// width; unknown types skip the side entirely.
								MyPDF.SetLineDashPattern(0, borderw);
								break;
							case 3:
								MyPDF.SetLineDashPattern(0, 5 * borderw);
								break;
							case 4:
								MyPDF.SetLineDashPattern(0);
								// Type 4 draws two lines a third of the width thick: stored width
								// 12 gives 3, then 1, with lines at Top - 0.5 and Top - 2.5.
								borderw = borderw/3;
								break;
							default:
								continue;
						}
						MyPDF.SetLineWidth(borderw);
						MyPDF.SetLineColor(borderc & 0xFF, (borderc & 0xFF00) >> 8, (borderc & 0xFF0000) >> 16);
						switch (i)
						{
							case 1:
								// Each line is moved inward by half its width so the stroke stays
								// inside the box edge.
								MyPDF.AddLine(Left, Top - borderw/2, Right, Top - borderw/2);
								if (bordert == 4)
								{
									MyPDF.AddLine(Left, Top - 2 * borderw - borderw/2, Right, Top - 2 * borderw - borderw/2);
								}
								break;
							case 2:
								MyPDF.AddLine(Right - borderw/2, Top, Right - borderw/2, Bottom);
								if (bordert == 4)
								{
									MyPDF.AddLine(Right - 2 * borderw - borderw/2, Top, Right - 2 * borderw - borderw/2, Bottom);
								}
								break;
							case 3:
								MyPDF.AddLine(Left, Bottom + borderw/2, Right, Bottom + borderw/2);
								if (bordert == 4)
								{
									MyPDF.AddLine(Left, Bottom + 2 * borderw + borderw/2, Right, Bottom + 2 * borderw + borderw/2);
								}
								break;
							case 4:
								MyPDF.AddLine(Left + borderw/2, Top, Left + borderw/2, Bottom);
								if (bordert == 4)
								{
									MyPDF.AddLine(Left + 2 * borderw + borderw/2, Top, Left + 2 * borderw + borderw/2, Bottom);
								}
								break;
						}
					}
				}
				// The dash pattern is reset so later lines are not drawn with a side's pattern.
				MyPDF.SetLineDashPattern(0);
				return;
			}
			else
			{
				int BorderColor = Parent.VisualStyleList.Color(VisAttrIdx, 11);
				MyPDF.SetLineDashPattern(0);
				MyPDF.SetLineWidth(0.5);
				MyPDF.SetLineColor(BorderColor & 0xFF, (BorderColor & 0xFF00) >> 8, (BorderColor & 0xFF0000) >> 16);
				// Types 4 to 8 draw a full rectangle, 2 only the top edge, 3 the left and right
				// edges; other types draw nothing.
				switch (BorderType)
				{
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
						MyPDF.AddRectangle(Left, Top, Right - Left, Bottom - Top);
						break;
					case 2:
						MyPDF.AddLine(Left, Top, Right, Top);
						break;
					case 3:
						MyPDF.AddLine(Left, Top, Left, Bottom);
						MyPDF.AddLine(Right, Top, Right, Bottom);
						break;
				}
			}
		}

		// Parameter Container
		// Render the script for container with class=radio (options)
		internal void RenderOption(ARptSpan span, int BackColor, double BoxLeft, double BoxTop, double BoxRight, double BoxBottom, double LeftPadding, double TopPadding, double RightPadding, double BottomPadding)
		{
			// The option text uses the span's font, registered in the PDF on first use like the
			// text fonts in PrintBox.
			MyFont MyFont = (MyFont)Parent.VisualStyleList.Font(span.VisAttrIdx, 1, span.FontMod, (Parent.MultiplePE == this) ? 2 : 1);
			if ((MyFont.ServletFont() != null) && (MyFont.ServletFont().ID == -1)) // gets the correct ID from the servlet
			{
				bool embed = ((Parent.VisualStyleList.Flags(span.VisAttrIdx) & 4194304) != 0);
				MyFont.ServletFont().ID = MyPDF.AddFont(MyFont.ServletFont(), embed);
			}
			int ForeColor = Parent.VisualStyleList.Color(span.VisAttrIdx, 1);
			if (span.ForeColor != -1)
			{
				ForeColor = span.ForeColor;
			}
			ArrayList ValueList = span.ValueList;
			if (ValueList == null)
			{
				ValueList = span.ParentRptSpan.ValueList;
			}
			// Options are stacked vertically when the box is at least two font heights tall,
			// otherwise laid out in a row.
			bool vertical = (((BoxTop - BoxBottom) / MyFont.Height) >= 2);
			if (BackColor != -1)
			{
				MyPDF.SetColor(BackColor & 0xFF, (BackColor & 0xFF00) >> 8, (BackColor & 0xFF0000) >> 16);
				MyPDF.SetLineWidth(0.5);
				MyPDF.AddRectangle(BoxLeft, BoxTop, BoxRight - BoxLeft, BoxBottom - BoxTop, true);
				MyPDF.SetColor(0, 0, 0);
			}
			double radius = 4;
			// The first circle's centre is 6 points below the box top and 6 points right of its
			// left edge, given the 4-point radius and 2-point margin.
			double Y = BoxTop - radius - 2;
			double X = BoxLeft;
			for (int i = 0; i < ValueList.Count; i++)
			{
				CRptSpanValItem spanValue = (CRptSpanValItem)ValueList[i];
				double valueWidth = FromPhysicalToPoints(MyFont.GetStringWidth(spanValue.Name, null, this));
				// the white circle
				if (BackColor != -1)
				{
					// With a background the circle is filled white first, then outlined.
					MyPDF.SetColor(255, 255, 255);
					MyPDF.AddCircle(X + radius + 2, Y, radius, true);
					MyPDF.SetColor(0, 0, 0);
				}
				MyPDF.AddCircle(X + radius + 2, Y, radius);
				// the black circle
				if (spanValue.Value.Equals(span.Value))
				{
					MyPDF.AddCircle(X + radius + 2, Y, radius - 2, true);
				}
				MyPDF.SetColor(ForeColor & 0xFF, (ForeColor & 0xFF00) >> 8, (ForeColor & 0xFF0000) >> 16);
				// Labels start 12 points right of the option's left position, past the circle.
				MyPDF.AddText(spanValue.Name, X + radius * 2 + 2 + 2, Y - 2, -1, -1, -1, MyFont.ServletFont().ID);
				if (vertical)
				{
					Y -= ((MyFont.Height) + MyFont.LineGap);
				}
				else
				{
					// Horizontally each option advances by its label width plus 18 points.
					X += (valueWidth + radius * 2 + 2 + 4 + 4);
				}
			}
		}
		// Render the script for container with class=check (checks)
		internal void RenderCheck(ARptSpan span, int BackColor, double BoxLeft, double BoxTop, double BoxRight, double BoxBottom, double LeftPadding, double TopPadding, double RightPadding, double BottomPadding)
		{
			// The check box is a 10-point square centred horizontally in the box.
			double size = 10;
			double X = BoxLeft + (BoxRight - BoxLeft - size) / 2;
			if (BackColor != -1)
			{
				MyPDF.SetColor(BackColor & 0xFF, (BackColor & 0xFF00) >> 8, (BackColor & 0xFF0000) >> 16);
				MyPDF.SetLineWidth(0.5);
				MyPDF.AddRectangle(BoxLeft, BoxTop, BoxRight - BoxLeft, BoxBottom - BoxTop, true);
			}
			DrawBorder(span.VisAttrIdx, BoxLeft, BoxTop, BoxRight, BoxBottom);
			int borderType = Parent.VisualStyleList.BorderType(span.VisAttrIdx, 1);
			if (borderType != 1)
			{
				IDVariant LeftPadding2 = new IDVariant(0), TopPadding2 = new IDVariant(0), RightPadding2 = new IDVariant(0), BottomPadding2 = new IDVariant(0);
				Parent.VisualStyleList.GetBorderWidths((int)span.VisAttrIdx, TopPadding2, LeftPadding2, BottomPadding2, RightPadding2, Parent.UM, this);
				// The top edge moves down by the top border width plus one point; X was computed
				// before and keeps its value.
				BoxLeft += (FromPhysicalToPoints(LeftPadding2.intValue()) + 1);
				BoxTop -= (FromPhysicalToPoints(TopPadding2.intValue()) + 1);
			}
			// internal background color
			if (BackColor != -1)
			{
				MyPDF.SetColor(255, 255, 255);
				MyPDF.AddRectangle(X, BoxTop, size, -size, true);
				MyPDF.SetColor(0, 0, 0);
			}
			// writes the 3D-check box
			MyPDF.SetLineWidth(0.8);
			MyPDF.SetLineColor(176, 176, 176);
			MyPDF.AddLine(X - 0.4, BoxTop, X + size + 0.4, BoxTop);
			MyPDF.AddLine(X, BoxTop + 0.4, X, BoxTop - size + 0.4);
			MyPDF.SetLineColor(128, 128, 128);
			MyPDF.AddLine(X + 0.4, BoxTop - 0.8, X + size - 0.4, BoxTop - 0.8);
			MyPDF.AddLine(X + 0.8, BoxTop - 0.8, X + 0.8, BoxTop - size + 0.4);
			MyPDF.SetLineColor(224, 224, 224);
			MyPDF.AddLine(X - 0.4, BoxTop - size, X + size + 0.4, BoxTop - size);
			MyPDF.AddLine(X + size, BoxTop - size, X + size, BoxTop + 0.4);
			// The box counts as checked only when ValueSourceIdx is 0.
			if (span.ValueSourceIdx == 0)
			{
				// writes the check
				MyPDF.SetLineWidth(1.2);
				MyPDF.SetLineColor(0, 0, 0);
				// The check mark runs from 3/10 across and half down, to 5/10 across and 8/10
				// down, then up to 7/10 across and 3/10 down.
				MyPDF.AddLine(X + (size * 3.0 / 10.0), BoxTop - size / 2, X + (size * 5.0 / 10.0), BoxTop - (size * 8.0 / 10.0));
				MyPDF.AddLine(X + (size * 5.0 / 10.0), BoxTop - (size * 8.0 / 10.0), X + (size * 7.0 / 10.0), BoxTop - (size * 3.0 / 10.0));
			}
		}

		public override System.Drawing.Size GetPageSize()
		{
			return new System.Drawing.Size(0, 0);
		}

		internal override float GetBorderSize()
		{
			return 2;
		}
	}
}
