/*
 * Lays out one report box on a page, splits it when it does not fit, and keeps the client view in
 * step with it. FormatPage cuts the box in two. The part that fits is returned, and the rest stays
 * in this object for the next page. The cut works on laid-out text pieces (SpanDivList, built by
 * the formatting engine) or on nested sub-sections; SplitSubBox applies the same cut to a box that
 * sits inside a sub-section. CopyFrom clones spans into the new piece and moves sub-sections, so
 * the source gives up its SubSections. RD3RenderDifference compares the box with its earlier copy
 * and writes the changed properties as XML attributes. ProcessRequest routes posted values and
 * clicks to spans, graphs and nested boxes through names built by GetHTMLName, and HandleHTML
 * turns HTML-masked span text into styled spans.
 */
using System;
using System.Web;
using System.Collections;
using com.obrivia.ids;
using System.Drawing;
using System.Text;
using System.Xml;
using Variant = com.obrivia.IDVariant;
using Map = com.obrivia.IDMap;
using CRowset = com.obrivia.IDCachedRowSet;

namespace com.obrivia.idre
{
	/// <summary>
	/// One formatted instance of a design box. Spans holds ARptSpan objects by slot and may contain
	/// null slots; SubSections holds nested sections for sub-report boxes. ParentRptBox is the
	/// design box this instance was made from. Most methods dereference it to reach the book, so it
	/// must be set before formatting, rendering or request handling.
	/// </summary>
	[Serializable()]
	public sealed class ARptBox {
		internal ASection ParentSect;		
		internal APage ParentPage;
		internal int XPos = 0;			// position x of the top left corner
		internal int YPos = 0;			// position y of the top left corner
		internal int Width = 0;		// x dimension
		internal int Height = 0;   	// y dimension
		/// <summary>
		/// The code compares this with IDREGlb constants rather than using it as a boolean. This
		/// class reads only VRsz, where RSZ_STRETCH lets FormatPage shrink and HandleVertResize
		/// grow Height.
		/// </summary>
		internal short HRsz = IDREGlb.RSZ_NONE; 	// If true this box has a fixed horizontal size. If false
									// the box must be large enough to include its contents in
									// horizontal size.
		internal short VRsz = IDREGlb.RSZ_NONE; // as HRsz but in vertical size
		internal short VisAttrIdx = -1; // Index in Book VisualStyle array
		/// <summary>
		/// Zero means no image. Otherwise the absolute value minus one indexes the book's
		/// ImagesPath, so 3 and -3 name the same image.
		/// </summary>
		internal short ImageIdx = 0;		// index in Book images array.
		internal short LastColumnUsed = 0;
		internal int Interline = 0; // extra space between lines
		/// <summary>
		/// The constructor replaces this initial value with IDREGlb.STRTC_AUTO. GetStretch resolves
		/// AUTO per output engine.
		/// </summary>
		internal int Stretch = 1; // How it reacts when stretching
		/// <summary>
		/// Tested against IDREGlb.BOXVISPROP_HYPERLINK in HasHyperLink. The value -1 is treated as
		/// the default and is not written in a full RD3 render.
		/// </summary>
		internal int VisProp = -1; // Visual properties on colors
		internal double Rotation = 0; // in degrees, clockwise
		/// <summary>
		/// A bit field that is read through GetFlag and GetFlags, which hide the visible bit when
		/// the design box's role is not visible.
		/// </summary>
		private int Flags = 0;

		/// <summary>
		/// Slots are aligned by index with the design spans and with the Spans of split pieces. A
		/// null slot means that span was handed to another piece or has no content here.
		/// </summary>
		internal ArrayList Spans = new ArrayList();

		internal CRptBox ParentRptBox;
		/// <summary>
		/// -1 means unset. The setters below push a new color only to spans that still carry the
		/// box's old value.
		/// </summary>
		private int BackColor = -1;
		private int ForeColor = -1;
		private String FontMod = "";
		internal int Alignment = IDREGlb.VISALN_AUTO;
		internal int VAlignment = IDREGlb.VISVALN_TOP;
		internal string Badge = "";
		internal string ClassName = "";
		/// <summary>
		/// The sum of the three row constants is the default. RD3RenderDifference writes the "clk"
		/// attribute only when the value differs from it.
		/// </summary>
		public int ClickEventDef = ConstsIdre.BOX_ROW_LEFT + ConstsIdre.BOX_ROW_SINGLE + ConstsIdre.BOX_ROW_RIGHT;

		/// <summary>
		/// On a mastro box, YFilledPos is the vertical space already used on the page. FormatPage
		/// adds a box's YPos and height to it to test the fit against the mastro's Height.
		/// </summary>
		internal int YFilledPosPrev = 0, YFilledPos = 0;
		internal String ToolTip = "";
		/// <summary>
		/// Laid-out text pieces from PE.PrepareDivList, null until prepared. FormatPage consumes
		/// them from the front as they are placed on pages.
		/// </summary>
		internal ArrayList SpanDivList;
		/// <summary>
		/// Nested ASection objects of a sub-report box. CopyFrom with flCopySubSections moves the
		/// list rather than sharing it, and FormatPage sets it to null once it is empty.
		/// </summary>
		internal ArrayList SubSections;
		/// <summary>
		/// Data-source positions of the enclosing levels, outermost first, as filled by
		/// LogDSEpositions. GetHTMLName reads them from the end.
		/// </summary>
		internal int[] DSEPositions;
		internal String GraphFile;
		internal string GraphClickMap;
		internal CRowset GraphRS;
		internal IMDBTable GraphIMDB;
		public com.obrivia.ids.WebForm SubForm;
		/// <summary>
		/// Cached identity string, built on first use by GetRD3Ident. CopyFrom copies it, so split
		/// pieces keep the identity fixed when the first piece was made.
		/// </summary>
		internal string RD3IdentName = null;
		
		/// <summary>
		/// Resets every field to its empty default. Stretch ends at IDREGlb.STRTC_AUTO, not at the
		/// field's initial value of 1.
		/// </summary>
		public ARptBox() {
			ParentSect = null;
			ParentPage = null;
			ParentRptBox = null;
			XPos = 0;
			YPos = 0;
			Width = 0;
			Height = 0;
			HRsz = IDREGlb.RSZ_NONE;
			VRsz = IDREGlb.RSZ_NONE;
			Interline = 0;
			VisAttrIdx = -1;
			Flags = 0;
			VisProp = -1;
			YFilledPos = 0;
			YFilledPosPrev = 0;
			ImageIdx = 0;
			ToolTip = "";
			LastColumnUsed = 0;
			Stretch = IDREGlb.STRTC_AUTO;
			ClassName = "";
			ForeColor = -1;
			BackColor = -1;
			FontMod = "";
			Badge = "";
			Alignment = IDREGlb.VISALN_AUTO;
			VAlignment = IDREGlb.VISVALN_TOP;
		}

		/// <summary>
		/// Get rectangle for this object
		/// </summary>
		/// <returns>rectangle for this object</returns>
		public CRect GetRect() {
			// CRect takes corners, not sizes: XPos 10, YPos 5, Width 50 and Height 20 give the
			// rectangle (10,5)-(60,25).
			return new CRect( XPos, YPos, XPos+Width, YPos+Height );
		}

		/// <summary>
		/// Return last logface book object in the box hierarchie.
		/// </summary>
		/// <returns>last logface book object in the box hierarchie.</returns>
		public CBook GetParentBook() {
			// Reaches the book through the design box's section chain when the box sits in a
			// section, else through its mastro. A null ParentRptBox throws here.
			if( ParentRptBox.PSection != null )
				return ParentRptBox.PSection.Parent.Parent;
			else 
				return ParentRptBox.PMastro.Parent;
		}

		/// <summary>
		/// Places as much of this box as fits below MastroBox.YFilledPos and returns that part, or
		/// null when nothing fits. Whatever is left stays in this object, with YPos, Height, Spans
		/// and SpanDivList or SubSections reduced, for the next call. A non-null NextBox receives
		/// the spans left over and also triggers lazy preparation of the span divisions.
		/// </summary>
		public ARptBox FormatPage(ARptBox MastroBox, ARptBox NextBox) {
			// Builds and caches the RD3 identity now, while the data sources still sit on this
			// row. CopyFrom then hands the same name to the formatted piece.
			this.GetRD3Ident();
			ARptBox FormattedBox = null;

			if( NextBox != null && this.SpanDivList == null ) {
				this.SpanDivList = ParentRptBox.PSection.Parent.Parent.PE.PrepareDivList(this);
			}

			// Text path: the split happens between laid-out lines.
			if( this.SpanDivList != null ) {
				IDVariant TopPadding = new IDVariant(0),
				LeftPadding = new IDVariant(0),
				BottomPadding = new IDVariant(0),
				RightPadding = new IDVariant(0);

				this.GetPaddings( TopPadding, LeftPadding, BottomPadding, RightPadding );

				// The piece copies the settings and sub-sections but not the spans, and gets its
				// own empty division list that the loop below fills.
				FormattedBox = new ARptBox();
				FormattedBox.CopyFrom( this, false );
				FormattedBox.SpanDivList = new ArrayList();

				// The limit is the box bottom or the page bottom, whichever is higher up. For
				// example, YFilledPos 700, YPos 20, Height 100 and page Height 800 give min(820,
				// 800) = 800.
				int FilledPos = System.Math.Min( MastroBox.YFilledPos + this.YPos+this.Height, MastroBox.Height );
				int i;

				for( i=0 ; i<this.SpanDivList.Count ; i++ ) {
					CSpanDiv Div = (CSpanDiv)this.SpanDivList[i];

					// A division's bottom is its baseline Point.Y plus TextHeight minus
					// TextAscent, plus both paddings. For example, with YFilledPos 700, YPos 20,
					// paddings 2 and 2, and a division at Y 40 with height 12 and ascent 10, the
					// total is 766, which fits under 800.
					if( MastroBox.YFilledPos + this.YPos + TopPadding.intValue() + Div.Point.Y + Div.TextHeight - Div.TextAscent + BottomPadding.intValue() > FilledPos ) {
						// When the box stretches, the piece ends at the last division it took, so
						// its Height becomes the top padding plus that division's bottom.
						if( FormattedBox.SpanDivList.Count > 0 && this.VRsz == IDREGlb.RSZ_STRETCH ) {   // resize vert
							Div = (CSpanDiv)FormattedBox.SpanDivList[FormattedBox.SpanDivList.Count-1];
							FormattedBox.Height = TopPadding.intValue()+Div.Point.Y + Div.TextHeight - Div.TextAscent;
						}
						break;
					}

					// Divisions move in order, and the first one that overflows stops the loop.
					// RemoveAt(i--) keeps i on the element that slid into place.
					FormattedBox.SpanDivList.Add( Div );
					this.SpanDivList.RemoveAt(i--);
				}

				// Keep-together refuses a partial split. Inserting from last to first at index 0
				// returns the divisions to their original order, and the piece ends up empty.
				if( FormattedBox.SpanDivList.Count > 0 && this.SpanDivList.Count > 0 && GetFlag(IDREGlb.FL_RPTBOX_KEEPTOGETHER) ) {
					for( i=FormattedBox.SpanDivList.Count-1 ; i>=0 ; i-- ) {
						CSpanDiv Div = (CSpanDiv)FormattedBox.SpanDivList[i];
						this.SpanDivList.Insert( 0, Div );
					}
					FormattedBox.SpanDivList.Clear();
				}

				// After a real split, the remaining lines are shifted up so the first one starts
				// at the top. For example, a first remaining division at Y 58 with ascent 10 gives
				// top 48, so every division moves up 48, YPos grows by 48 and Height shrinks by
				// 48.
				if( FormattedBox.SpanDivList.Count > 0 && this.SpanDivList.Count > 0 ) {
					// must spaces on begining
					CSpanDiv Div = (CSpanDiv)this.SpanDivList[0];
					int top = Div.Point.Y - Div.TextAscent;

					foreach( CSpanDiv Div2 in this.SpanDivList ) {
						Div2.Point.Y -= top;
					}

					this.YPos += top;
					this.Height -= top;
				}

				// SpanInPrevious collects the spans that still have divisions left here.
				// SpanInCurrent collects the spans with divisions in the piece. SpanNotCompleted
				// collects the spans that appear in both, which were cut in the middle.
				ArrayList SpanInPrevious = new ArrayList();
				ArrayList SpanInCurrent = new ArrayList();
				ArrayList SpanNotCompleted = new ArrayList();

				foreach(CSpanDiv Div in this.SpanDivList) {
					if( SpanInPrevious.IndexOf(Div.Span) == -1 )
						SpanInPrevious.Add( Div.Span );
				}
				foreach(CSpanDiv Div in FormattedBox.SpanDivList) {
					if( SpanInCurrent.IndexOf(Div.Span) == -1 )
						SpanInCurrent.Add( Div.Span );

					if( SpanInPrevious.IndexOf(Div.Span) != -1 && SpanNotCompleted.IndexOf(Div.Span) == -1 )
						SpanNotCompleted.Add( Div.Span );
				}

				// Sizes the piece's Spans to the same count so that a slot index means the same
				// design span in both boxes.
				IDREGlb.SetArraySize( FormattedBox.Spans, this.Spans.Count );

				// Each span either moves whole to the piece, or, when it was cut, is split into
				// two copies whose text is rebuilt from the divisions each side holds.
				for( i=0 ; i<this.Spans.Count ; i++ ) {
					// 1st case split not in the middle of a SpanDiv
					if( this.Spans[i] != null ) {
						// A span with no divisions left here and not cut moves to the piece as the
						// same object, and its slot here becomes null.
						if( SpanInPrevious.IndexOf(this.Spans[i]) == -1 && SpanNotCompleted.IndexOf(this.Spans[i]) == -1 ) {
							FormattedBox.Spans[i] = this.Spans[i];
							((ARptSpan)FormattedBox.Spans[i]).Parent = FormattedBox;
							this.Spans[i] = null;
						}
						// 2nd case: Span not completed
						else if( SpanNotCompleted.IndexOf(this.Spans[i]) != -1 ) {
							// Copy with SpanDiv of Previous box
							FormattedBox.Spans[i] = new ARptSpan();
							((ARptSpan)FormattedBox.Spans[i]).CopyFrom( (ARptSpan)this.Spans[i] );
							((ARptSpan)FormattedBox.Spans[i]).Parent = FormattedBox;

							((ARptSpan)this.Spans[i]).Text = "";

							// Rebuilds this span's text from the divisions that stayed. Deleted
							// trailing spaces are put back so the rejoined text keeps them, and an
							// empty division stands for a line break.
							foreach( CSpanDiv Div in this.SpanDivList ) {
								if( Div.Span == (ARptSpan)this.Spans[i] ) {
									if( Div.DelSpaces > 0 ) {
										Div.Text += new String(' ', Div.DelSpaces);
										Div.DelSpaces = Div.DelSpacesWidth = 0;
									}
									((ARptSpan)this.Spans[i]).Text += Div.Text.Length == 0 ? "\n" : Div.Text;
								}
							}

							// 2nd case: Copy with SpanDiv of Current box
							((ARptSpan)FormattedBox.Spans[i]).Text = "";
									
							foreach( CSpanDiv Div in FormattedBox.SpanDivList ) {
								// Divs are matched by their ParentRptSpan rather than by instance,
								// because Div.Span may point to either copy. Each matching div is
								// then pointed at the fragment's span, so later passes see the new
								// owner.
								if( Div.Span.ParentRptSpan == ((ARptSpan)FormattedBox.Spans[i]).ParentRptSpan ) {
									if( Div.DelSpaces > 0 ) {
										Div.Text += new String(' ', Div.DelSpaces);
										Div.DelSpaces = Div.DelSpacesWidth = 0;
									}
									((ARptSpan)FormattedBox.Spans[i]).Text += Div.Text.Length == 0 ? "\n" : Div.Text;										
									Div.Span = (ARptSpan)FormattedBox.Spans[i];
								}
							}
						}
					}
				}
			}
			else {
				// SubReport with sub sections divs
				if( SubSections != null && !GetFlag(IDREGlb.FL_RPTBOX_KEEPTOGETHER) && ParentRptBox.PSection != null && !ParentRptBox.PSection.GetFlag(IDREGlb.FL_SECT_KEEPTOGETHER) ) {
					// This branch is reached only for a sub-report box that sits in a section when
					// neither the box nor its design section is marked keep-together.
					CBook Book = GetParentBook();

					if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
						Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_NICE_BEGIN_SUBDIVSECTIONS, "ARptBox.FormatPage",
							"Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Sub-report can split -> Calculating what can be placed on the page" );
						Book.DTTObj.AddParameter( "", "", "Number of sub-sections", (long)SubSections.Count );
					}

					// The piece copies the spans but not the sub-sections, so this keeps its list
					// to hand out from. Height starts at zero and grows with each section placed.
					FormattedBox = new ARptBox();
					FormattedBox.CopyFrom( this, true, false );
					FormattedBox.SubSections = new ArrayList();
					FormattedBox.Height = 0;

					// Only the first section that does not fit gets a SplitSubSection attempt.
					bool HaveToSplit = false;

					for( int i=0 ; i<SubSections.Count ; i++ ) {
						ASection Section = (ASection)SubSections[i];

						// The fit test uses the design box's YPos plus the section's bottom
						// relative to the box.
						if( MastroBox.YFilledPos + this.ParentRptBox.YPos+Section.YPos+Section.Height <= MastroBox.Height ) {
							// Moves the section to the piece, repoints its MastroBox, makes the
							// piece end at this section's bottom, and moves this box's top to just
							// below the piece.
							SubSections.RemoveAt(i--);
							FormattedBox.SubSections.Add(Section);
							Section.MastroBox = FormattedBox;
							FormattedBox.Height = Section.YPos + Section.Height;
							this.YPos = FormattedBox.YPos + FormattedBox.Height;

							if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
								Book.AddVerboseMsg( Book.Parent.GetRTCGuid(Section.ParentSection.SectionID), ConstsIdre.MSGCODE_NICE_ADD_SUBDIVSECTIONS, "ARptBox.FormatPage", 
									"Sub-Section "+Book.Parent.GetObjName(Section.ParentSection.SectionID)+": Sub-Section formatted successfully" );
								Book.DTTObj.AddParameter( "", "", "Section YPos", Book.InternalUnitToString(Section.YPos) );
								Book.DTTObj.AddParameter( "", "", "Section Height", Book.InternalUnitToString(Section.Height) );
							}
						}
						else {
							if( !HaveToSplit ) {
								HaveToSplit = true;

								// A successful split may empty the section, which is then dropped.
								// The continue skips the position shift below, because the
								// section's remaining content was already handled by
								// SplitSubSection.
								if( Section.SplitSubSection(MastroBox, FormattedBox) ) {
									if( Section.BoxList.Count == 0 )
										SubSections.RemoveAt(i--);
									continue;
								}

								// no split
								if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
									Book.AddVerboseMsg( Book.Parent.GetRTCGuid(Section.ParentSection.SectionID), ConstsIdre.MSGCODE_NICE_SECTION_TO_END_CACHE, "ARptBox.FormatPage", 
										"Sub-Section "+Book.Parent.GetObjName(Section.ParentSection.SectionID)+": Sub-Section can't be placed on the box and can NOT be split -> Storing in the cache for next page" );
									Book.DTTObj.AddParameter( "", "", "Section YPos", Book.InternalUnitToString(Section.YPos) );
									Book.DTTObj.AddParameter( "", "", "Section Height", Book.InternalUnitToString(Section.Height) );
									Book.DTTObj.AddParameter( "", "", "MastroBox Height", Book.InternalUnitToString(MastroBox.Height) );
									Book.DTTObj.AddParameter( "", "", "Box YPos", Book.InternalUnitToString(ParentRptBox.YPos) );
								}
							}

							// compute new positions
							Section.YPos -= FormattedBox.Height;
						}
					}

					// When the sub-report really split, each detail section of the design that
					// carries the flag bit tested below, and is not the first remaining section's
					// own design, is formatted again and placed at the top of the remainder,
					// pushing the other sections down.
					if( FormattedBox.SubSections.Count > 0 && SubSections.Count > 0 ) {
						int idxInsert = 0;

						for( int x=0 ; x < ParentRptBox.SubReport.SectionsList.Count ; x++ ) {
							CSection Section = (CSection)ParentRptBox.SubReport.SectionsList[x];

							if( Section.SectType == IDREGlb.SECT_DETAIL && Section.GetFlag(33554432) && ((ASection)SubSections[0]).ParentSection != Section ) {
								MyBoolean isVisible = new MyBoolean(false);
								MyBoolean isContinuation = new MyBoolean(false);
								MyBoolean visibilityDependOnData = new MyBoolean(true);
								ARptBox NewBox = new ARptBox();
								NewBox.CopyFrom( this, false, false );
								NewBox.YFilledPos = NewBox.YFilledPosPrev = 0;
								// An unlimited height lets the scratch formatting place the
								// section without running out of page. The code then takes the
								// first sub-section it produced, so at least one must exist.
								NewBox.Height = int.MaxValue;

								Section.FormatPage( null, null, true, isVisible, isContinuation, visibilityDependOnData, NewBox );

								ASection LineSection = (ASection)NewBox.SubSections[0];
								NewBox.SubSections.Clear();

								LineSection.YPos = ((ASection)SubSections[0]).YPos;

								for( int i=0 ; i < SubSections.Count ; i++ ) {
									ASection Line = (ASection)SubSections[i];
									Line.YPos += LineSection.Height;
								}

								// idxInsert++ keeps several inserted sections in the same order as
								// the design list.
								SubSections.Insert( idxInsert++, LineSection );
								this.Height += LineSection.Height;
							}
						}
					}

					// adjust Height for This with YPos
					this.Height -= this.YPos;

					// Empty lists become null. A piece with no sections becomes null, so the
					// caller learns that nothing fitted.
					if( SubSections.Count == 0 )
						SubSections = null;
					if( FormattedBox.SubSections != null && FormattedBox.SubSections.Count == 0 )
						FormattedBox = null;

					if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
						if( FormattedBox != null )
							Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), 488, "ARptBox.FormatPage", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Sub-Report has been partially formatted" );
						else
							Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), 489, "ARptBox.FormatPage", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Sub-Report has NOT been formatted -> All sub-sections are kept in cache for next page" );
					}

					return FormattedBox;
				}

				// Plain box: the piece takes copies of all spans and takes over any sub-sections.
				FormattedBox = new ARptBox();
				FormattedBox.CopyFrom( this );
			}

			// check if box can be placed whole on the page
			if( MastroBox.YFilledPos + FormattedBox.YPos+FormattedBox.Height <= MastroBox.Height ) {
				// The spans still held here are handed to NextBox slot by slot and cleared here.
				if( NextBox != null ) {
					IDREGlb.SetArraySize( NextBox.Spans, this.Spans.Count );

					for( int i=0 ; i<this.Spans.Count ; i++ ) {
						if( this.Spans[i] != null ) {	// copying not completed string to next span didn't work well
							NextBox.Spans[i] = this.Spans[i];
							((ARptSpan)NextBox.Spans[i]).Parent = NextBox;
							this.Spans[i] = null;
						}
					}
				}
				else {
					// With no following box and no divisions left, every slot is cleared, so
					// IsCompleted reports this box as done.
					if( SpanDivList == null || SpanDivList.Count == 0 )
						for( int i=0 ; i < this.Spans.Count ; i++ )
							this.Spans[i] = null;
				}

				// Divisions remain but none were placed, so nothing is returned for this page.
				if( this.SpanDivList != null && FormattedBox.SpanDivList != null && this.SpanDivList.Count > 0 && FormattedBox.SpanDivList.Count == 0 ) {
					FormattedBox = null;
				}

				CBook Book = GetParentBook();

				if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB && FormattedBox != null ) {
					if( Spans.Count == 0 || IsCompleted() )
						Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), 490, "ARptBox.FormatPage", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Formatted completely (Content = "+FormattedBox.DumpContent()+")" );
					else
						Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), 491, "ARptBox.FormatPage", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Partially formatted -> "+FormattedBox.Spans.Count+" span formatted and "+Spans.Count+" left in cache for next formatting cycle (Formatted Content = "+FormattedBox.DumpContent()+", Content left in cache = "+DumpContent()+")" );
					Book.DTTObj.AddParameter( "", "", "Box Left", Book.InternalUnitToString(FormattedBox.XPos) );
					Book.DTTObj.AddParameter( "", "", "Box Top", Book.InternalUnitToString(FormattedBox.YPos) );
					Book.DTTObj.AddParameter( "", "", "Box Width", Book.InternalUnitToString(FormattedBox.Width) );
					Book.DTTObj.AddParameter( "", "", "Box Height", Book.InternalUnitToString(FormattedBox.Height) );
				}

				return FormattedBox;
			}

			// if box couldn't be placed at all
			if( this.SpanDivList != null ) {
				for( int j=0 ; j < FormattedBox.Spans.Count ; j++ )
					if( FormattedBox.Spans[j] != null ) {
						if( this.Spans[j] != null ) {
							((ARptSpan)this.Spans[j]).Text = ((ARptSpan)FormattedBox.Spans[j]).Text + ((ARptSpan)this.Spans[j]).Text;
						}
						else {
							this.Spans[j] = FormattedBox.Spans[j];
							((ARptSpan)this.Spans[j]).Parent = this;
						}

						FormattedBox.Spans[j] = null;
					}
			}

			CBook Book2 = GetParentBook();

			if( Book2 != null && Book2.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
				if( this.SpanDivList != null )
					Book2.AddVerboseMsg( Book2.Parent.GetRTCGuid(ParentRptBox.BoxID), 492, "ARptBox.FormatPage", "Box "+Book2.Parent.GetObjName(ParentRptBox.BoxID)+": No spans formatted -> no space available on the page (Content = "+DumpContent()+")" );
				else
					Book2.AddVerboseMsg( Book2.Parent.GetRTCGuid(ParentRptBox.BoxID), 493, "ARptBox.FormatPage", "Box "+Book2.Parent.GetObjName(ParentRptBox.BoxID)+": No spans formatted -> KeepTogether flag set and space available on the page is not enough (Content = "+DumpContent()+")" );
				// Space left is the mastro's height minus the used height and this box's top.
				Book2.DTTObj.AddParameter( "", "", "Space Left On Page", Book2.InternalUnitToString(MastroBox.Height - (MastroBox.YFilledPos+this.YPos)) );
				Book2.DTTObj.AddParameter( "", "", "Box Left", Book2.InternalUnitToString(this.XPos) );
				Book2.DTTObj.AddParameter( "", "", "Box Top", Book2.InternalUnitToString(this.YPos) );
				Book2.DTTObj.AddParameter( "", "", "Box Width", Book2.InternalUnitToString(this.Width) );
				Book2.DTTObj.AddParameter( "", "", "Box Height", Book2.InternalUnitToString(this.Height) );
			}

			// The caller keeps this object intact for the next page.
			return null;
		}

		/// <summary>
		/// Try to split sub sub-section in boxes. Sub-section can be splitable (width detail sections)
		/// or sub-graph
		/// </summary>
		/// <param name="MastroBox">the page mastro on which the section is located</param>
		/// <param name="OutSect">the output formatted sub-section</param>
		/// <param name="OffsTop">YPos at the beginning of the section</param>
		/// <returns>true if box can be split, false else.</returns>
		internal bool SplitSubBox(ARptBox MastroBox, ASection OutSect, int OffsTop) {
			// Called for a box inside a sub-section. OffsTop plus OutSect.YPos is the section's
			// offset on the page, and the placed part is added to OutSect.BoxList. Returns true
			// when something was placed from sub-sections, or, on the text path, when the text
			// path also leaves nothing behind.
			CBook Book = MastroBox.GetParentBook();
			
			// Keep-together returns false before anything is moved.
			if( GetFlag(IDREGlb.FL_RPTBOX_KEEPTOGETHER) ) {
				if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
					Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_NICE_SUBBOX_KEEPTOGETHER, "ARptBox.SplitSubBox", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Box has KeepTogether flag set thus can NOT be divided -> This sub-box will remain a single piece" );
				}

				return false;			// Task 'split box' is not allowed
			}

			// Split SubSection
			if( SubSections != null ) {
				// Follows the same steps as the sub-report branch of FormatPage, but the fit test
				// adds the section offsets and this box's YPos, and no sections are repeated at
				// the top.
				ARptBox FormattedBox = new ARptBox();
				FormattedBox.SubSections = new ArrayList();
				FormattedBox.CopyFrom( this, false, false );
				FormattedBox.Height = 0;

				bool HaveToSplit = false;

				for( int i=0 ; i<SubSections.Count ; i++ ) {
					ASection Section = (ASection)SubSections[i];

					// For example, YFilledPos 400, OffsTop 30, OutSect.YPos 50, YPos 10 and a
					// section bottom of 200 give 690, which is compared with the mastro Height.
					if( MastroBox.YFilledPos + OffsTop + OutSect.YPos + this.YPos + Section.YPos + Section.Height <= MastroBox.Height ) {
						SubSections.RemoveAt(i--);
						FormattedBox.SubSections.Add(Section);
						Section.MastroBox = FormattedBox;
						FormattedBox.Height = Section.YPos + Section.Height;

						if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
							Book.AddVerboseMsg( Book.Parent.GetRTCGuid(Section.ParentSection.SectionID), ConstsIdre.MSGCODE_NICE_SPLITBOX_SUPSECTION_ADD, "ARptBox.SplitSubBox", 
								"Sub-Section "+Book.Parent.GetObjName(Section.ParentSection.SectionID)+": Sub-Section formatted successfully" );
							Book.DTTObj.AddParameter( "", "", "Section YPos", Book.InternalUnitToString(Section.YPos) );
							Book.DTTObj.AddParameter( "", "", "Section Height", Book.InternalUnitToString(Section.Height) );
						}
					}
					else {
						// Unlike FormatPage, the "cannot split" message below is logged for every
						// section that does not fit, not only the first.
						if( !HaveToSplit ) {
							HaveToSplit = true;

							if( Section.SplitSubSection(MastroBox, FormattedBox) ) {
								if( Section.BoxList.Count == 0 )
									SubSections.RemoveAt(i--);
								continue;
							}
						}

						// no split
						if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
							Book.AddVerboseMsg( Book.Parent.GetRTCGuid(Section.ParentSection.SectionID), ConstsIdre.MSGCODE_NICE_SPLITBOX_SUPSECTION_KEEP, "ARptBox.SplitSubBox", "Sub-Section "+Book.Parent.GetObjName(Section.ParentSection.SectionID)+": Sub-Section can't be placed on the box and can NOT be split -> Storing in the cache for next page" );
							Book.DTTObj.AddParameter( "", "", "Section YPos", Book.InternalUnitToString(Section.YPos) );
							Book.DTTObj.AddParameter( "", "", "Section Height", Book.InternalUnitToString(Section.Height) );
							Book.DTTObj.AddParameter( "", "", "MastroBox Height", Book.InternalUnitToString(MastroBox.Height) );
							Book.DTTObj.AddParameter( "", "", "Box YPos", Book.InternalUnitToString(this.YPos) );
						}

						// compute new positions
						Section.YPos -= FormattedBox.Height;
					}
				}

				// OutSect grows to contain the new piece. This box loses the placed height, and
				// its YPos is reset to 0 so the remainder starts at the top of its next placement.
				if( FormattedBox.SubSections.Count > 0 ) {
					OutSect.BoxList.Add( FormattedBox );
					OutSect.Height = System.Math.Max(OutSect.Height, FormattedBox.YPos + FormattedBox.Height);
					FormattedBox.ParentSect = OutSect;

					// adjust Height for This with YPos
					this.Height -= FormattedBox.Height;
					this.YPos = 0;

					if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB )
						Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_NICE_SPLITBOX_SUCCESS, "ARptBox.SplitSubBox", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Box has been split in 2 parts (SubSections formatted = "+FormattedBox.SubSections.Count+", SubSections that remains in cache = "+SubSections.Count+")" );

					return true;
				}
				else {
					if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB )
						Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_NICE_SPLITBOX_FAILED, "ARptBox.SplitSubBox", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Box has NOT been split (meybe the box is too short to contain sub-sections)" );
				}
			}
					
			// Split SpanDiv
			else if( SpanDivList != null ) {
				// Temporarily raises the used height by the section's offset so FormatPage's fit
				// test measures from the section's position. It is restored right after. For
				// example, 400 becomes 480 with offsets 30 and 50, and then returns to 400.
				int oldYPos = MastroBox.YFilledPos;
				MastroBox.YFilledPos += OffsTop + OutSect.YPos;

				// NextBox is null, so FormatPage does not prepare divisions again. When the whole
				// box fits and no divisions remain, it clears the span slots here.
				ARptBox SubFormattedBox = FormatPage( MastroBox, null );
				MastroBox.YFilledPos = oldYPos;

				if( SubFormattedBox != null ) {
					OutSect.BoxList.Add( SubFormattedBox );
					OutSect.Height = System.Math.Max(OutSect.Height, SubFormattedBox.YPos + SubFormattedBox.Height);
					SubFormattedBox.ParentSect = OutSect;

					if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB )
						Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_NICE_SPLITBOX_SUCCESS, "ARptBox.SplitSubBox", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Box has been split in 2 parts (SpanDiv formatted = "+SubFormattedBox.SpanDivList.Count+", SpanDiv that remains in cache = "+this.SpanDivList.Count+")" );

					// A partial placement still adds the piece to OutSect but returns false. True
					// is returned only when nothing is left.
					if( IsCompleted() ) {
						return true;
					}
				}
				else {
					if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB )
						Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_NICE_SPLITBOX_FAILED, "ARptBox.SplitSubBox", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Box has NOT been split (meybe the box is too short to contain span divs)" );
				}
			}

			return false;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="Src">source object</param>
		public void CopyFrom(ARptBox Src) {
			// Copies everything, spans and sub-sections included.
			CopyFrom( Src, true, true );
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="Src">source object</param>
		/// <param name="flCopySpans">controls if Spans should be copied</param>
		public void CopyFrom(ARptBox Src, bool flCopySpans) {
			// Copies sub-sections but lets the caller skip the spans.
			CopyFrom( Src, flCopySpans, true );
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="Src">source object</param>
		/// <param name="flCopySpans">controls if Spans should be copied</param>
		/// <param name="flCopySubSections">controls if sub sections should be copied</param>
		public void CopyFrom(ARptBox Src, bool flCopySpans, bool flCopySubSections) {
			// Scalar settings are copied by value. Reference fields such as the parents, graph
			// data and SubForm are shared, not cloned. YFilledPosPrev and SpanDivList are not
			// copied.
			ParentSect = Src.ParentSect;
			ParentPage = Src.ParentPage;
			ParentRptBox = Src.ParentRptBox;
			XPos = Src.XPos;
			YPos = Src.YPos;
			Width = Src.Width;
			Height = Src.Height;
			HRsz = Src.HRsz;
			VRsz = Src.VRsz;
			Interline = Src.Interline;
			VisAttrIdx = Src.VisAttrIdx;
			ImageIdx = Src.ImageIdx;
			YFilledPos = Src.YFilledPos;
			// Goes through GetFlags, so the copy's visible bit is cleared when the design box's
			// role is not visible.
			InitFlags( Src.GetFlags() );
			ToolTip = Src.ToolTip;
			Stretch = Src.Stretch;
			Rotation = Src.Rotation;
			BackColor = Src.BackColor;
			ForeColor = Src.ForeColor;
			Alignment = Src.Alignment;
			VAlignment = Src.VAlignment;
			FontMod = Src.FontMod;
			Badge = Src.Badge;
			VisProp = Src.VisProp;
			LastColumnUsed = Src.LastColumnUsed;
			GraphFile = Src.GraphFile;
			GraphClickMap = Src.GraphClickMap;
			GraphRS = Src.GraphRS;
			GraphIMDB = Src.GraphIMDB;
			RD3IdentName = Src.RD3IdentName;
			ClickEventDef = Src.ClickEventDef;
			SubForm = Src.SubForm;
			ClassName = Src.ClassName;

            // Moves rather than shares the sub-sections: the source loses its list, and each
            // section's MastroBox is repointed to this copy. With the flag off, this keeps
            // whatever list it already had.
            if (flCopySubSections)
            {
                SubSections = null;
                SubSections = Src.SubSections;
                Src.SubSections = null;

                // update the parent box references
                if (SubSections != null)
                {
                    foreach (ASection a in SubSections)
                    {
                        a.MastroBox = this;
                    }
                }
            }

			// Deep-copies each non-null span and repoints its Parent. Null slots stay null after
			// SetArraySize aligns the count.
			if( flCopySpans ) {
				IDREGlb.SetArraySize( Spans, Src.Spans.Count );

				for( int i=0 ; i<Src.Spans.Count ; i++ ) {
					if( Src.Spans[i] != null ) {
						Spans[i] = new ARptSpan();
						((ARptSpan)Spans[i]).CopyFrom( (ARptSpan)Src.Spans[i] );
						((ARptSpan)Spans[i]).Parent = this;
					}
				}
			}

			// The positions are copied into a new array, so later changes to the source's array do
			// not show up here.
			if( DSEPositions != null )
				DSEPositions = null;

			if( Src.DSEPositions != null ) {
				DSEPositions = new int[ Src.DSEPositions.Length ];

				for( int i=0 ; i < Src.DSEPositions.Length ; i++ )
					DSEPositions[i] = Src.DSEPositions[i];
			}
		}

		/// <summary>
		/// Return false if a span in the box has items pending, or a comment line is pending. 
		/// </summary>
		/// <returns>true if formatting of box is completed.</returns>
		public bool IsCompleted() {
			// A span counts as pending while its visible flag is set. Null slots, and spans whose
			// visible flag is off, do not block completion.
			for( int i=0; i < Spans.Count ; i++ ) {
				if( Spans[i] != null && ((ARptSpan)Spans[i]).GetFlag(IDREGlb.FL_RPTSPAN_VISIBLE) ) {
					return false;	// comment line or => some items PENDING
				}
			}

			// Sub-sections still held also mean the box is not done.
			if( SubSections != null && SubSections.Count != 0 )
				return false;

			return true;
		}

		/// <summary>
		/// Return false if there are empty spans between filled spans.
		/// </summary>
		/// <returns>true if fully printed.</returns>
		public bool IsFullyPrinted() {
			// if box is KeepTogether -> return true no matter what has been printed
			if( GetFlag(IDREGlb.FL_RPTBOX_KEEPTOGETHER) )
				return true;
			// can have empty spans only on last position
			for( int i=0 ; i < Spans.Count - 1 ; i++ )
				if( Spans[i] != null && Spans[i+1] == null )
					return false;

			// Reached when no filled slot is followed by an empty one. For example, slots [A, B,
			// null] pass and [A, null, B] fail above.
			return true;
		}

		/// <summary>
		/// methods to delete unused spans at the end of the span container
		/// </summary>
		public void DeleteNullSpans() {
			// Null entries, entries that are not pending, and entries that hold empty text or an
			// empty string value are removed. The index steps back after each removal.
			for( int i=0 ; i < Spans.Count ; i++ ) {
				// Removal also covers spans whose value is a string of length zero, even when Text
				// is not empty.
				ARptSpan sp = (ARptSpan)Spans[i];
				bool NullSpan = false;

				if( sp == null || !sp.GetFlag(IDREGlb.FL_RPTSPAN_VISIBLE) )
					NullSpan = true;
				else if( sp.Text != null && sp.Text.Length == 0 && sp.Value.Type == Variant.VAR_NULL )
					NullSpan = true;
				else if( sp.Value.Type == Variant.STRING && sp.Value.stringValue().Length == 0 )
					NullSpan = true;

				if( NullSpan ) {
					Spans.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Call isZero on all spans in this box. Returns false if one span is not zero.
		/// This method is used to hide empty boxes (for latex export for example).
		/// </summary>
		/// <returns>true if box is zero</returns>
		public bool IsZero() {
			// A box with no spans, or only null slots, counts as zero.
			for( int i=0 ; i<Spans.Count ; i++ )
				if( Spans[i] != null && !((ARptSpan)Spans[i]).IsZero() )
					return false;

			return true;
		}

		/// <summary>
		/// Call isEmpty on all spans in this box. Returns false if one span is not empty.
		/// This method is used to hide empty boxes.
		/// </summary>
		/// <returns>true if box is empty</returns>
		public bool IsEmpty() {
			// Unlike IsZero, this also checks the nested sub-sections.
			for( int i=0 ; i<Spans.Count ; i++ )
				if( Spans[i] != null && !((ARptSpan)Spans[i]).IsEmpty() )
					return false;

			if( SubSections != null ) {
				foreach( ASection Sect in SubSections )
					if( !Sect.IsEmpty() )
						return false;
			}

			return true;
		}

		/// <summary>
		/// Method to set a rectangle property
		/// </summary>
		/// <param name="RectIdx">Idx of the rectangle property: 1-Left, 2-Top, 3-Width, 4-Height.</param>
		/// <param name="newVal">new value.</param>
		public void SetRect(int RectIdx, double newVal) {
			// The value is in the book's user units and is stored in internal units. An index not
			// listed below is ignored.
			CBook Book = null;

			if( ParentRptBox.PSection != null )
				Book = ParentRptBox.PSection.Parent.Parent;
			else 
				Book = ParentRptBox.PMastro.Parent;

			switch( RectIdx ) {
				case IDREGlb.RECT_LEFT : XPos = Book.ConvertToInternalValue(newVal); break;
				case IDREGlb.RECT_TOP : YPos = Book.ConvertToInternalValue(newVal); break;
				case IDREGlb.RECT_WIDTH : Width = Book.ConvertToInternalValue(newVal); break;
				case IDREGlb.RECT_HEIGHT : Height = Book.ConvertToInternalValue(newVal); break;
			} 
		}

		/// <summary>
		/// Method that return one rectangle property
		/// </summary>
		/// <param name="RectIdx">Idx of the property.</param>
		/// <returns>new property value.</returns>
		public double GetRect(int RectIdx) {
			// Returns 0 for an index not listed below.
			CBook Book = null;

			if( ParentRptBox.PSection != null )
				Book = ParentRptBox.PSection.Parent.Parent;
			else 
				Book = ParentRptBox.PMastro.Parent;

			switch( RectIdx ) {
				case IDREGlb.RECT_LEFT : return Book.ConvertFromInternalValue(XPos); 
				case IDREGlb.RECT_TOP : return Book.ConvertFromInternalValue(YPos);
				case IDREGlb.RECT_WIDTH : return Book.ConvertFromInternalValue(Width);
				case IDREGlb.RECT_HEIGHT : return Book.ConvertFromInternalValue(Height);
			}

			return 0;
		}

		/// <summary>
		/// Method to set the box flags (bit field).
		/// </summary>
		/// <param name="vFlags">new flags.</param>
		public void InitFlags(int vFlags) {
			// Stores the bits as given. Unlike SetFlag, it does not re-check the role's
			// visibility.
			Flags = vFlags;
		}

		/// <summary>
		/// Method to get the box flags (bit field).
		/// </summary>
		/// <returns>return box flags.</returns>
		public int GetFlags() {
			// Reports the visible bit as cleared when the design box's role lacks OBJ_VISIBLE,
			// without changing the stored Flags.
			int xFlags = Flags;

			if( (ParentRptBox.RoleFlag & IDREGlb.OBJ_VISIBLE) == 0 )
				xFlags &= ~IDREGlb.FL_RPTBOX_VISIBLE;

			return xFlags;
		}

		/// <summary>
		/// Method that return one box flags property
		/// </summary>
		/// <param name="FlagIdx">Idx of the property.</param>
		/// <returns>new property value.</returns>
		public bool GetFlag(int FlagIdx) {
			// hide invisible section flag
			if( FlagIdx == IDREGlb.FL_RPTBOX_VISIBLE && (ParentRptBox.RoleFlag & IDREGlb.OBJ_VISIBLE) == 0 )
				return false;

			// hack for mobile menus: if not flags then check Span
			if( FlagIdx == IDREGlb.FL_RPTBOX_KEEPTOGETHER && (Flags & IDREGlb.FL_RPTBOX_KEEPTOGETHER) == 0 && Spans != null && Spans.Count == 1 && Spans[0] != null && ((ARptSpan)Spans[0]).GetFlag(536870912) )
				return true;

			// FlagIdx is a bit mask: any overlapping bit gives true.
			return (Flags & FlagIdx) != 0;
		}

		/// <summary>
		/// Method that sets a box flags property
		/// </summary>
		/// <param name="FlagIdx">Idx of the property.</param>
		/// <param name="newVal">new property value.</param>
		public void SetFlag(int FlagIdx, bool newVal) {
			// Sets or clears the bits given as the mask.
			if( newVal )
				Flags |= FlagIdx;
			else
				Flags &= ~FlagIdx;

			// Each call re-clears the visible bit while the role is hidden, so setting it to true
			// has no lasting effect then.
			if( (ParentRptBox.RoleFlag & IDREGlb.OBJ_VISIBLE) == 0 )
				Flags &= ~IDREGlb.FL_RPTBOX_VISIBLE;
		}

		/// <summary>
		/// Returns current SubForm
		/// </summary>
		/// <returns>current sub - form</returns>
		public com.obrivia.ids.WebForm GetSubForm() {
			return SubForm;
		}

		/// <summary>
		/// Sets sub-form for this box
		/// </summary>
		/// <param name="f">new sub-form</param>
		public void SetSubForm(com.obrivia.ids.WebForm f) {
			// Links the form back to this box. When the form has no frames yet, it is initialised
			// from its own main frame and in-memory database.
			SubForm = f;

			if( f != null ) {
				f.ParentBox = this;

				if( f.Frames == null )
					f.SetSubMainFrm( f.MainFrm, f.MainFrm.IMDB );
			}
		}

		public short GetVisualStyle() {
			return VisAttrIdx;
		}

		/// <summary>
		/// Sets visual style for box and all its spans.
		/// </summary>
		/// <param name="newVal">style (in logface index) </param>
		public void SetVisualStyle(short newVal) {
			// Only spans still on the box's old style follow it; spans with their own style keep
			// it. For example, box style 3 with spans on 3 and 5, changed to 7, moves the first
			// span to 7 and leaves the second on 5. Each changed span is reported through
			// AObjectChanged before it is edited.
			CBook Book = GetParentBook();

			for( int i=0 ; i<Spans.Count ; i++ ) {
				ARptSpan sp = (ARptSpan)Spans[i];

				if( sp != null && sp.VisAttrIdx == VisAttrIdx ) {
					Book.Parent.AObjectChanged( sp );
					sp.VisAttrIdx = newVal;
				}
			}

			VisAttrIdx = newVal;
		}

		public int GetBackColor() {
			return BackColor;
		}

		public void SetBackColor(int newCol) {
			// Follows the same rule as SetVisualStyle: only spans whose color equals the box's
			// current color are changed.
			CBook Book = GetParentBook();

			for( int i=0 ; i<Spans.Count ; i++ ) {
				ARptSpan sp = (ARptSpan)Spans[i];

				if( sp != null && sp.BackColor == BackColor ) {
					Book.Parent.AObjectChanged( sp );
					sp.BackColor = newCol;
				}
			}

			BackColor = newCol;
		}

		public int GetForeColor() {
			return ForeColor;
		}

		public void SetForeColor(int newCol) {
			// Only spans whose foreground equals the box's current one are changed and reported.
			CBook Book = GetParentBook();

			for( int i=0 ; i<Spans.Count ; i++ ) {
				ARptSpan sp = (ARptSpan)Spans[i];

				if( sp != null && sp.ForeColor == ForeColor ) {
					Book.Parent.AObjectChanged( sp );
					sp.ForeColor = newCol;
				}
			}

			ForeColor = newCol;
		}

		public String GetFontMod() {
			return FontMod;
		}

		public void SetFontMod(String newVal) {
			// Spans follow only when their FontMod text equals the box's current one.
			CBook Book = GetParentBook();

			for( int i=0 ; i<Spans.Count ; i++ ) {
				ARptSpan sp = (ARptSpan)Spans[i];

				if( sp != null && sp.FontMod.Equals(FontMod) ) {
					Book.Parent.AObjectChanged( sp );
					sp.FontMod = newVal;
				}
			}

			FontMod = newVal;
		}

		/// <summary>
		/// Format the sub report box and handles KeepTogether flags.
		/// </summary>
		/// <param name="maxToFill">Height of the mastro page</param>
		/// <returns></returns>
		public int FormatSubReport(int MaxToFill) {
			// no need to format sub report if it's not displayed.
			if( !GetFlag( IDREGlb.FL_RPTBOX_VISIBLE ) )
				return Height;

			// Returns the height the sub-report content needs: the bottom of the last sub-section,
			// or 0 when none exist. A hidden box, a box without a sub-report, or scroll mode
			// returns the current Height instead. For example, a last section at YPos 200 with
			// Height 40 gives 240.
			if( ParentRptBox.SubReport != null ) {
				YFilledPos = YFilledPosPrev = 0;
				int OldHeight = Height, TotalHeight;

				bool flScroll = false;

				// Height is raised to int.MaxValue during formatting, so all sections are laid out
				// without a page limit, and it is restored afterwards. Scroll mode also requires
				// the engine's CanScroll and uses the section chain, so the box must sit in a
				// section.
				if( VRsz == IDREGlb.RSZ_STRETCH || ( GetFlag(IDREGlb.FL_RPTBOX_CANSCROLL) && ParentRptBox.PSection.Parent.Parent.PE.CanScroll ) ) {
					Height = int.MaxValue;

					if( GetFlag(IDREGlb.FL_RPTBOX_CANSCROLL) && ParentRptBox.PSection.Parent.Parent.PE.CanScroll )
						flScroll = true;
				}

				// Formats only when no sections are cached, so a remainder left by an earlier
				// split is not laid out again.
				if( SubSections == null || SubSections.Count == 0 )
					ParentRptBox.SubReport.FormatSubReport(this);

				Height = OldHeight;

				if( !flScroll ) {
					TotalHeight = 0;
					ASection Section = null;

					if( SubSections != null )
						Section = (ASection)SubSections[SubSections.Count-1];

					if( Section != null )
						TotalHeight = Section.YPos + Section.Height;

					return TotalHeight;
				}
				else
					return Height;
			}
			else
				return Height;
		}

		/// <summary>
		/// Format a sub graph box.
		/// </summary>
		/// <returns>if box is sub graph</returns>
		public bool FormatGraph() {
			// Returns true for any graph box. A graph file that already exists is reused without
			// regenerating it.
			if( ParentRptBox.SubGraph != null ) {
				if( GraphFile != null && GraphFile.Length > 0 ) {
					return true;
				}

				// The graph library is chosen by the runtime's major version. A failure to set it
				// is logged as an error, and the code goes on.
				if( Environment.Version.Major == 2 || Environment.Version.Major == 3 ) {
					try {
						ParentRptBox.SubGraph.setLibrary( com.obrivia.ids.AGraph.JFREECHART );
					}
					catch( Exception ) {
						((com.obrivia.ids.WebEntryPoint)ParentRptBox.PSection.Parent.Parent.MainFrm).DTTObj.AddMsg( DTTEngine.DTTMSG_ERROR, ParentRptBox.SubGraph.iGuid, ConstsIdre.MSGCODE_NICE_UNKNOWN_OBJECT, "ARptBox.FormatGraph", "Cannot load JFreeChart graphic library" );
					}
				}
				else {
					ParentRptBox.SubGraph.setLibrary( com.obrivia.ids.AGraph.OXYPLOT );
				}
				
				// The box size is converted from internal units to pixels before it is given to
				// the graph.
				Size NewSize = new Size(Width, Height);
				ParentRptBox.PSection.Parent.Parent.ConvertFromPhysicalToPixel( ref NewSize );

				ParentRptBox.SubGraph.Width = NewSize.Width;
				ParentRptBox.SubGraph.Height = NewSize.Height;
				// A frame index of -1 on the book means the graph frame constant is used.
				ParentRptBox.SubGraph.FrIndex = ParentRptBox.PSection.Parent.Parent.FrIndex==-1 ? ConstsWeb.FR_GRAPH : ParentRptBox.PSection.Parent.Parent.FrIndex;
				ParentRptBox.SubGraph.UpdateGraph( (com.obrivia.ids.WebEntryPoint)ParentRptBox.PSection.Parent.Parent.MainFrm );

				GraphFile = ParentRptBox.SubGraph.getGraphFile();
				bool flUseRD3 = false;

				string GraphName = GetHTMLName();
				
				// The image-map name is the RD3 identity plus ":map" when the owning form's
				// parameters ask for RD3, else the HTML name. Any exception while checking falls
				// back to the HTML name.
				try {
					if (ParentRptBox.PMastro.Parent.Parent.ParentS != null)
						flUseRD3 = ParentRptBox.PMastro.Parent.Parent.ParentS.MainFrm.ParamsObj().UseRD3;

					GraphName = flUseRD3 ? GetRD3Ident() + ":map" : GetHTMLName();
				}
				catch( Exception) {
					GraphName = GetHTMLName();
				}

                if (ParentRptBox.SubGraph.libraryObj != null)
                    GraphClickMap = ParentRptBox.SubGraph.libraryObj.getImageMap(GraphName);

				// For a hyperlinked graph, the click map is rewritten to call the form with this
				// box's identity instead of the graph's. A snapshot of the graph data is kept so
				// that a later click can restore the row set or in-memory table that was plotted.
				if( ParentRptBox.SubGraph.Hyperlink() ) {
					GraphClickMap = GraphClickMap.Replace( "IWGraphClick", "IWForm" );
					GraphClickMap = GraphClickMap.Replace( ParentRptBox.SubGraph.GetRD3Ident(), GetRD3Ident() );
					// -1 means the graph reads from its query row set rather than from an
					// in-memory table.
					if( ParentRptBox.SubGraph.IMDBDataSource == -1 ) {
						GraphRS = new CRowset();
						GraphRS.CopyFrom( ParentRptBox.SubGraph.QueryObj.RS );
					}
					else {
                        IMDBObj MainIMDB = ParentRptBox.PSection.Parent.Parent.Parent.ParentS.Parent.MainFrm.IMDB;
                        GraphIMDB = new IMDBTable( MainIMDB );
                        GraphIMDB.CopyFrom( MainIMDB.Table(ParentRptBox.SubGraph.IMDBDataSource) );
                    }
				}

				CBook Book = GetParentBook();

				if( Book != null && Book.DTTObj.MsgLevel >= DTTEngine.DTTMSG_VERB ) {
					Book.AddVerboseMsg( Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_NICE_GRAPH, "ARptBox.FormatGraph", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Box Graph has been formatted" );
					Book.DTTObj.AddParameter( "", "", "Box Width", Book.InternalUnitToString(ParentRptBox.SubGraph.Width) );
					Book.DTTObj.AddParameter( "", "", "Box Height", Book.InternalUnitToString(ParentRptBox.SubGraph.Height) );
					Book.DTTObj.AddParameter( "", "", "Graph file name", GraphFile );
				}

				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Resize box vertically.
		/// </summary>
		public void HandleVertResize() {
			// Rebuilds the divisions on every call. A null list means there is no text to measure.
			SpanDivList = ParentRptBox.PSection.Parent.Parent.PE.PrepareDivList( this );

			if( SpanDivList == null )
				return;

			int FullHeight = 0;

			// The full height is the deepest division bottom, computed as baseline plus TextHeight
			// minus TextAscent.
			foreach( CSpanDiv Div in SpanDivList )
				FullHeight = System.Math.Max( FullHeight, Div.Point.Y+Div.TextHeight-Div.TextAscent );

			// to have spacing matching formatting
			IDVariant TopPadding = new IDVariant(0),
				LeftPadding = new IDVariant(0),
				BottomPadding = new IDVariant(0),
				RightPadding = new IDVariant(0);

			this.GetPaddings( TopPadding, LeftPadding, BottomPadding, RightPadding );

			FullHeight += TopPadding.intValue() + BottomPadding.intValue();

			// Only grows. For example, a deepest bottom of 90 with paddings 4 and 4 gives 98, so
			// Height 80 becomes 98 while Height 120 stays.
			if( VRsz == IDREGlb.RSZ_STRETCH && FullHeight > Height )
				Height = FullHeight;
		}

		/// <summary>
		/// Delete all spandiv in this box to recalculate spandiv
		/// at the next formatting
		/// </summary>
		public void DeleteAllSpanDiv() {
			// Clears recursively through nested boxes, so the next CreateAllSpanDiv or FormatPage
			// call with a following box rebuilds them.
			SpanDivList = null;

			if( SubSections != null ) {
				foreach( ASection sect in SubSections ) {
					for( int j=0 ; j<sect.BoxList.Count ; j++ ) {
						((ARptBox)sect.BoxList[j]).DeleteAllSpanDiv();
					}
				}
			}
		}

		/// <summary>
		/// Method to recalculate all SpanDivList of this box
		/// and sub boxes for HTML positiong
		/// </summary>
		/// <param name="PE">formatting engine</param>
		/// <param name="SpanDivMap">storage table</param>
		public void CreateAllSpanDiv( CPEBase PE, IDictionary SpanDivMap ) {
			// The local list shadows the field. Results go into the map keyed by box, and
			// SpanDivList is left untouched. Null lists are not stored.
			ArrayList SpanDivList = PE.PrepareDivList( this );

			if( SpanDivList != null )
				SpanDivMap[this] = SpanDivList;

			if( SubSections != null ) {
				foreach( ASection sect in SubSections ) {
					for( int j=0 ; j<sect.BoxList.Count ; j++ ) {
						((ARptBox)sect.BoxList[j]).CreateAllSpanDiv( PE, SpanDivMap );
					}
				}
			}
		}

		/// <summary>
		/// Method return box padding
		/// </summary>
		/// <param name="TopPadding"></param>
		/// <param name="LeftPadding"></param>
		/// <param name="BottomPadding"></param>
		/// <param name="RightPadding"></param>
		internal void GetPaddings( IDVariant TopPadding, IDVariant LeftPadding, IDVariant BottomPadding, IDVariant RightPadding ) {
			GetPaddings( TopPadding, LeftPadding, BottomPadding, RightPadding, null );			
		}

        internal void GetPaddings(IDVariant TopPadding, IDVariant LeftPadding, IDVariant BottomPadding, IDVariant RightPadding, CPEBase PE) {
			// The book is taken from the engine first, then from the design box, then from the
			// owning section's chain. One of these must supply it.
			CBook Book = null;

			if( PE != null ) {
				Book = PE.Parent;
			}
			else if( ParentRptBox != null ) {
				if( ParentRptBox.PSection != null )
					Book = ParentRptBox.PSection.Parent.Parent;
				else 
					Book = ParentRptBox.PMastro.Parent;
			}
			else if( this.ParentSect != null ) {
				Book = this.ParentSect.ParentSection.Parent.Parent;
			}

            Book.VisualStyleList.GetPaddings(VisAttrIdx, TopPadding, LeftPadding, BottomPadding, RightPadding, Book != null ? Book.UM : -1, PE);

        }

		/// <summary>
		/// Log dse positions for box, in order to have DSE positions for when
		/// fire event.
		/// </summary>
		public void LogDSEpositions() {
			// Records data-source positions only for boxes that can raise events: hyperlinked
			// boxes, hyperlinked graphs, boxes with any of the three flag bits below, or boxes
			// with a span carrying the span flag bit tested below.
			bool flLog = false;

			CBook Book;

			if( ParentRptBox.PSection != null )
				Book = ParentRptBox.PSection.Parent.Parent;
			else 
				Book = ParentRptBox.PMastro.Parent;

			// Rule 1 - box has hyperlink
			if( HasHyperLink() )
				flLog = true;

			// Rule 2 - box is a graph with hyperlink
			if( ParentRptBox.SubGraph != null && ParentRptBox.SubGraph.Hyperlink() )
				flLog = true;

			// Rule 3
			if( !flLog )
				if( GetFlag(8388608) || GetFlag(16777216) || GetFlag(33554432) )
					flLog = true;

			// Rule 4 - span has hyperlink
			if( !flLog )
				for( int i=0 ; i<Spans.Count ; i++ ) {
					ARptSpan sp = (ARptSpan)Spans[i];

					if( sp != null && sp.GetFlag(536870912) ) {
						flLog = true;
						break;
					}
				}

			if( !flLog )	// no need of good pos.
				return;

			CRptBox rep = ParentRptBox;
			ArrayList DsePos = new ArrayList();

			// Walks outward through the parent boxes, inserting at the front so the array runs
			// outermost first. For example, an inner position of 4 and an outer position of 2 give
			// [2, 4]. Every level must sit in a section.
			while( rep != null ) {
				DsePos.Insert(0, rep.PSection.Parent.DSE.GetCurrentPosition() );
				rep = rep.PSection.Parent.ParentBox;
			}

			DSEPositions = new int[ DsePos.Count ];

			for( int i=0 ; i < DsePos.Count ; i++ )
				DSEPositions[i] = (int)DsePos[i];
		}

		public string GetHTMLName() {
			// Appends each level's position and parent box ID from the innermost level outward.
			// For example, BoxID 12 in parent box 5 with positions [2, 4] gives "B12R4B5R2".
			// Without positions, the name is "B12".
			string HTMLIdent = "B"+ParentRptBox.BoxID;

			if( ParentRptBox.PSection != null && DSEPositions != null ) {
				CRptBox rep = ParentRptBox;
				int i=DSEPositions.Length-1;

				while( rep != null ) {
					HTMLIdent += "R" + DSEPositions[i--];
					rep = rep.PSection.Parent.ParentBox;

					if( rep != null )
						HTMLIdent += "B" + rep.BoxID;
				}
			}

			return HTMLIdent;
		}

		/// <summary>
		/// Returns true once the request has been handled, which stops the search in enclosing
		/// boxes. flData selects posted field values; otherwise the method looks for a click on
		/// this box.
		/// </summary>
		public bool ProcessRequest( com.obrivia.ids.WebEntryPoint w, CBook Book, bool flData ) { 
			string HTMLIdent = GetHTMLName();

			if( flData ) {
				for( int i=0 ; i < Spans.Count ; i++ ) {
					ARptSpan sp = (ARptSpan)Spans[i];

					if( sp != null && sp.GetFlag(IDREGlb.FL_RPTSPAN_ENABLED) ) {
						// For example, FrIndex 1, HTML name B12R4 and SpanID 7 give the parameter
						// "F1B12R4S7".
						string paramName = "F"+Book.FrIndex+HTMLIdent+"S"+sp.ParentRptSpan.SpanID;
						Variant param = new Variant(w.GetParameter(paramName));

						// Posted text is applied unless the span has no value and the posted value
						// is empty.
						if( sp.Value.Type != Variant.VAR_NULL || !param.stringValue().Equals("") ) {
							if( param.Type != Variant.VAR_NULL ) {
								sp.ProcessRequest( param );

								if( Book.AbortProcessReq )
									return true;
							}
						}
					}
				}
			}
			else {
				// A click is recognised by the presence of the parameter with the ".x" suffix.
				if( HasHyperLink() || ( ParentRptBox.SubGraph != null && ParentRptBox.SubGraph.Hyperlink() ) ) {
					string paramName = "F"+Book.FrIndex+HTMLIdent+".x";

					if( w.GetParameter(paramName) != null ) {
						if( ParentRptBox.SubGraph != null && ParentRptBox.SubGraph.Hyperlink() ) {
							// Before the graph's click event fires, the data sources are moved
							// back to this box's row and the snapshot saved by FormatGraph is
							// restored.
							ParentRptBox.PSection.Parent.Parent.MoveDSEPositions( this );

							if( GraphRS != null ) {
								ParentRptBox.SubGraph.QueryObj.RS.CopyFrom( GraphRS );
							}
							else {
								w.IMDB.Table(ParentRptBox.SubGraph.IMDBDataSource).CopyFrom( GraphIMDB );
							}

							string WCE = w.iwrd_wce;

							if( WCE == null || WCE.Length == 0 )
								WCE = w.Request["WCE"];

							// The click key comes from iwrd_wce or the WCE request value, and its
							// first two characters are dropped.
							if( WCE != null && WCE.Length > 2 )
								ParentRptBox.SubGraph.FireGraphClick( WCE.Substring(2), w );
						}
						else {
							Book.BoxActivated( this );
						}

						return true;
					}
				}
			}

			// look for any hyperlink on sub boxes
			if( SubSections != null ) {
				// Searches nested boxes depth-first and stops at the first one that handles the
				// request.
				foreach( ASection Section in this.SubSections ) {
					for( int j=0 ; j<Section.BoxList.Count ; j++ ) {
						ARptBox InnerBox = ((ARptBox)Section.BoxList[j]);

						if( InnerBox.ProcessRequest( w, Book, flData ) ) {
							return true;
						}
					}
				}
			}

			return false;
		}

		internal ARptBox GetBoxByID(String ID) {
			// Depth-first search by HTML name. The first match wins.
			if ( GetHTMLName().Equals(ID) ) {
				return this;
			} else if (SubSections != null && SubSections.Count > 0) {
				foreach( ASection Section in SubSections ) {
					for ( int j=0 ; j<Section.BoxList.Count ; j++ ) {
						ARptBox InnerBox = ((ARptBox)Section.BoxList[j]);
						ARptBox found = InnerBox.GetBoxByID(ID);

						if (found != null) {
							return found;
						}
					}
				}
			}

			return null;
		}

		public int GetStretch(CPEBase PE) {
			// AUTO resolves to FILL for the PDF and HTML engines. Other engines receive AUTO
			// unchanged.
			if( Stretch == IDREGlb.STRTC_AUTO ) {
				if( PE is CPEPDF )
					return IDREGlb.STRTC_FILL;
				else if( PE is CPEHTML )
					return IDREGlb.STRTC_FILL;
			}

			return Stretch;
		}

		internal APage GetPage() {
			// Climbs through the owning sections until it reaches a box that holds its page.
			if( ParentPage != null ) return ParentPage;
			return ParentSect.GetPage();
		}

		/// <summary>
		/// Return path (xpath type) of the box since top section.
		/// </summary>
		/// <returns>path of the box</returns>
		public string GetRD3Ident() {
			// Built once and cached, so later moves of the data sources do not change it. For
			// example, box 12 at position 4 inside box 5 at position 2, frame 1 and form 0, gives
			// "box:B12R4B5R2:1:0". Matrix sections use the row ID instead of the position. A box
			// placed on a page uses "P" plus the page number.
			if( RD3IdentName == null ) {
				RD3IdentName = "box:B" + ParentRptBox.BoxID;

				if( ParentRptBox.PSection != null ) {
					CRptBox rep = ParentRptBox;

					while( rep != null && rep.PSection.Parent != null ) {
						RD3IdentName += "R" + ( rep.PSection.SectType != ConstsIdre.SUPTYPE_MATRIX ? rep.PSection.Parent.DSE.GetCurrentPosition().ToString() : rep.PSection.Parent.DSE.GetRowId() );
						rep = rep.PSection.Parent.ParentBox;

						if( rep != null )
							RD3IdentName += "B" + rep.BoxID;
					}
				}
				else if( ParentPage != null ) {
					RD3IdentName += "P" + ParentPage.PageNum;
				}

				RD3IdentName = RD3IdentName + ":" + ParentRptBox.PMastro.Parent.FrIndex + ":" + ParentRptBox.PMastro.Parent.Parent.ParentS.Parent.FormIdx;
			}

			return RD3IdentName;
		}

		internal bool RD3RenderDifference( XMLNode pnode, bool fulltree, APage lastRD3Page ) {
			// Registers this box under its identity in the page map. Then it decides which
			// properties changed and emits a "box", "ins" or "chg" element with those attributes,
			// and renders the spans, sub-sections and sub-form. Returns true when anything in the
			// box or below it changed.
			APage CurPage = GetPage();

			CurPage.RD3ObjMap[GetRD3Ident()] = this;

			// One bit per property index handled by SetRD3Property. A full render needs no bits,
			// because every property is written.
			BitArray ChangedProperties = fulltree ? null : new BitArray(26);
			IDVariant IsInserted = new IDVariant();
			bool PropChanged = fulltree;

			if( !PropChanged ) {
				// default case - use current Change Table, set by Table Browsers
				if( CurPage.RD3ChangedObjects != null ) {
					// A box missing from the changed-objects table is treated as unchanged, not as
					// inserted.
					ARptBox oldMe = (ARptBox)CurPage.RD3ChangedObjects[GetRD3Ident()];

					if( oldMe != null )
						PropChanged = CalcRD3Difference( oldMe, ChangedProperties, IsInserted );
				}
				// experimental - calculate Change Table from previous page
				else if( lastRD3Page != null && lastRD3Page.RD3ObjMap != null ) {
					// A box missing from the previous page's map counts as inserted.
					PropChanged = CalcRD3Difference( (ARptBox)lastRD3Page.RD3ObjMap[GetRD3Ident()], ChangedProperties, IsInserted );

					// A box that is unchanged but listed in the previous page's change table is
					// sent again in full.
					if( !PropChanged && lastRD3Page.RD3ChangedObjects != null && lastRD3Page.RD3ChangedObjects[GetRD3Ident()] != null ) {
						PropChanged = true;
						ChangedProperties.SetAll(true);	
					}
				}
			}

			XMLNode t = null;

			if( fulltree ) {
				t = pnode.AddNewElement("box");
			}

			if( IsInserted.isTrue() ) {
				// The insert node carries the parent's identity, and in "previd" the identity of
				// the box that follows this one in the list, or an empty string when this box is
				// last.
				t = pnode.AddNewElement("ins");

				if( ParentSect != null ) {
					t.SetAttribute( "parid", ParentSect.GetRD3Ident() );
					int idx = ParentSect.BoxList.IndexOf(this);
					t.SetAttribute( "previd", idx == ParentSect.BoxList.Count-1 ? "" : ((ARptBox)ParentSect.BoxList[idx+1]).GetRD3Ident() );
				}
				else {
					t.SetAttribute( "parid", CurPage.GetRD3Ident() );
					int idx = CurPage.MastroBoxes.IndexOf(this);
					t.SetAttribute( "previd", idx == CurPage.MastroBoxes.Count-1 ? "" : ((ARptBox)CurPage.MastroBoxes[idx+1]).GetRD3Ident() );
				}

				PropChanged = true;
				ChangedProperties.SetAll(true);	
			}
			
			if( t == null ) {
				if( PropChanged )
					t = pnode.AddNewElement("chg");
			}

			if( t != null ) {
				t.SetAttribute( "id", GetRD3Ident() );
			}

			if( fulltree || PropChanged ) {
				// In a full render, nodef is true, so default values are left out.
				for( int i = 0 ; i < 26 ; i++ ) {
					if( fulltree || ChangedProperties[i] ) {
						SetRD3Property( i, t, fulltree );
					}
				}
			}

			if( fulltree || IsInserted.isTrue() ) {
				if( ClickEventDef != ( ConstsIdre.BOX_ROW_LEFT + ConstsIdre.BOX_ROW_SINGLE + ConstsIdre.BOX_ROW_RIGHT ) )
					t.SetAttribute("clk", ClickEventDef.ToString());
			}

			bool Changed = PropChanged;

			// Children go inside the box element in a full render, and directly under the parent
			// node otherwise.
			XMLNode u = fulltree ? t : pnode;

			for ( int i=0 ; i < Spans.Count ; i++ ) {
				ARptSpan ars = (ARptSpan)Spans[i];

				if( ars != null ) {
					Changed |= ars.RD3RenderDifference( u, fulltree, lastRD3Page );
				}
			}

			if( SubSections != null ) {
				ASection prevSection = null;

				for ( int j=0 ; j < SubSections.Count ; j++ ) {
					ASection sect = (ASection)SubSections[j];

					if( sect != null ) {
						Changed |= sect.RD3RenderDifference( u, fulltree, lastRD3Page );

						if( fulltree ) {
							// support for OverHeadSection flag on consecutive header sections
							if( sect.GetFlag(IDREGlb.FL_SECT_OVERLAY) && prevSection != null && prevSection.GetFlag(IDREGlb.FL_SECT_OVERLAY) && sect.MastroBox == prevSection.MastroBox ) {
								XmlNode last = u.GetNode().LastChild;

								if( last.Name.Equals("sec") ) {
									XmlAttribute ovr = last.OwnerDocument.CreateAttribute( "ohd" );
									ovr.Value = "1";
									last.Attributes.Append( ovr );
								}
							}
						}

						prevSection = sect;
					}
				}
			}

			// Bit 18 is the sub-form change. The !fulltree test comes first because
			// ChangedProperties is null in a full render, and t is a "chg" node here because any
			// set bit makes PropChanged true. The sub-form is then rendered in full inside it.
			if( !fulltree && ChangedProperties[18] ) {
				fulltree = true;
				u = t;

				t.SetAttribute( "csf", SubForm != null ? "1" : "0" );
				Changed = true;
			}

			if( SubForm != null ) {
				Changed |= SubForm.RD3RenderDifferences( u, fulltree );
			}

			return Changed;
		}

		private bool CalcRD3Difference( ARptBox oldMe, BitArray RD3PropChg, IDVariant RD3Inserted ) {
			// A missing old copy means the box is new. The caller then writes an insert node with
			// every property.
			if( oldMe == null ) {
				RD3Inserted.set( true );
				return true;
			}
			// display Book
			VisAttrList VSL = ( ParentPage != null ) ? ParentPage.ParentMastro.Parent.VisualStyleList : ( ( ParentSect != null ) ? ( ( ParentSect.Parent != null ) ? ParentSect.Parent.ParentMastro.Parent.VisualStyleList : ParentSect.ParentSection.Parent.Parent.VisualStyleList ) : null );

			// Each bit index matches a case in SetRD3Property. The height bit also flips when
			// editability changes, because the written "num" value depends on it.
			if( RD3PropChg != null ) {
				RD3PropChg[0] = oldMe.XPos != XPos;
				RD3PropChg[1] = oldMe.YPos != YPos;
				RD3PropChg[2] = oldMe.Width != Width;
				RD3PropChg[3] = ( oldMe.Height != Height || oldMe.CanBeEdited() != CanBeEdited() );
				RD3PropChg[4] = oldMe.VisAttrIdx != VisAttrIdx;
				RD3PropChg[5] = oldMe.ImageIdx != ImageIdx;
				RD3PropChg[6] = oldMe.Interline != Interline;
				RD3PropChg[7] = oldMe.Stretch != Stretch;
				RD3PropChg[8] = oldMe.GetFlag(IDREGlb.FL_RPTBOX_VISIBLE) != GetFlag(IDREGlb.FL_RPTBOX_VISIBLE);
				RD3PropChg[9] = oldMe.GetFlag(8388608) != GetFlag(8388608);
				RD3PropChg[10] = oldMe.GetFlag(16777216) != GetFlag(16777216);
				RD3PropChg[11] = oldMe.GetFlag(33554432) != GetFlag(33554432);
				RD3PropChg[12] = oldMe.GetFlag(IDREGlb.FL_RPTBOX_CANSCROLL) != GetFlag(IDREGlb.FL_RPTBOX_CANSCROLL);	
				RD3PropChg[13] = ( oldMe.ToolTip == null ) != ( this.ToolTip == null ) || ( oldMe.ToolTip != null && !oldMe.ToolTip.Equals(this.ToolTip) );
				RD3PropChg[14] = ( oldMe.GraphFile == null ) != ( this.GraphFile == null ) || ( oldMe.GraphFile != null && !oldMe.GraphFile.Equals(this.GraphFile) );	// bug if same name
				RD3PropChg[15] = ( oldMe.GraphClickMap == null ) != ( this.GraphClickMap == null ) || ( oldMe.GraphClickMap != null && !oldMe.GraphClickMap.Equals(this.GraphClickMap) );	
				RD3PropChg[16] = ( oldMe.CanClick() != this.CanClick() );
				RD3PropChg[17] = ( oldMe.VisProp != this.VisProp );
				RD3PropChg[18] = ( oldMe.SubForm != this.SubForm );
				RD3PropChg[19] = oldMe.BackColor != BackColor;
				RD3PropChg[20] = oldMe.ForeColor != ForeColor;
				RD3PropChg[21] = oldMe.Alignment != Alignment;
				RD3PropChg[25] = oldMe.VAlignment != VAlignment;
				RD3PropChg[22] = ( oldMe.FontMod == null ) != ( this.FontMod == null ) || ( oldMe.FontMod != null && !oldMe.FontMod.Equals(this.FontMod) );	
				RD3PropChg[23] = ( oldMe.Badge == null ) != ( this.Badge == null ) || ( oldMe.Badge != null && !oldMe.Badge.Equals(this.Badge) );	
				RD3PropChg[24] = ( oldMe.ClassName == null ) != ( this.ClassName == null ) || ( oldMe.ClassName != null && !oldMe.ClassName.Equals(this.ClassName) );	
			}

			for ( int i = 0 ; i < 26 ; i++ ) {
				if( RD3PropChg[i] )
					return true;
			}

			return false;
		}

		private void SetRD3Property( int idx, XMLNode t, bool nodef ) {
			// When nodef is true, a property at its default value is skipped, so a full render
			// writes only non-default attributes.
			switch( idx ) {
				case 0 : 
					if( XPos == 0 && nodef )
						return;
					t.SetAttribute( "xp", XPos.ToString() );
					break;
				case 1 : 
					if( YPos == 0 && nodef )
						return;
					t.SetAttribute( "yp", YPos.ToString() );
					break;
				case 2 : 
					t.SetAttribute( "wid", Width.ToString() );
					break;
				case 3 : 
					t.SetAttribute( "hei", Height.ToString() );
					// The line count is Height divided by FontHeight, truncated for editable boxes
					// and rounded otherwise. For example, 50 / 20 = 2.5 gives 2 when editable and
					// 3 when not. A count of 1 is omitted in a full render.
					int num = 0;

					if( ParentRptBox != null && ParentRptBox.FontHeight > 0  ) {
						if( CanBeEdited() )
							num = (int)((double)Height/(double)ParentRptBox.FontHeight);
						else
							num = (int)((double)Height/(double)ParentRptBox.FontHeight + 0.5);
					}
					
					if( num == 1 && nodef )
						return;
						
					t.SetAttribute( "num", num.ToString() );
					break;
				case 4 : 
					t.SetAttribute( "sty", GetParentBook().VisualStyleList.GetTrueIdx( VisAttrIdx ).ToString() );
					break;
				case 5 : 
					if( ImageIdx == 0 && nodef )
						return;
					if( ImageIdx == 0 )
						t.SetAttribute( "img", "" );
					else {
						// A negative index picks the same file as its positive value, and the file
						// name is adapted for the web.
						String imageIdent = CBook.AdaptWebFileName( (string)ParentRptBox.PMastro.Parent.ImagesPath[System.Math.Abs(ImageIdx)-1] );
						t.SetAttribute( "img", imageIdent );
					}
					break;
				case 6 : 
					if( Interline == 0 && nodef )
						return;
					t.SetAttribute( "int", Interline.ToString() );
					break;
				case 17 : 
					if( VisProp == -1 && nodef )
						return;
					t.SetAttribute( "vfl", VisProp.ToString() );
					break;
				case 7 : 
					if( Stretch == IDREGlb.STRTC_AUTO && nodef )
						return;
					t.SetAttribute( "str", Stretch.ToString() );
					break;
				case 8 : 
					// Reads the raw Flags bit, not GetFlag, so the role's visibility does not
					// affect this attribute.
					if( ((Flags&IDREGlb.FL_RPTBOX_VISIBLE) != 0) && nodef )
						return;
					t.SetAttribute( "vis", ( Flags&IDREGlb.FL_RPTBOX_VISIBLE) != 0 ? "1" : "0" );
					break;
				case 9 : 
					if( ( Flags&8388608) == 0 && nodef )
						return;
					t.SetAttribute( "dra", ( Flags&8388608) != 0 ? "1" : "0" );
					break;
				case 10 : 
					if( ( Flags&16777216) == 0 && nodef )
						return;
					t.SetAttribute( "dro", ( Flags&16777216) != 0 ? "1" : "0" );
					break;
				case 11 : 
					if( ( Flags&33554432) == 0 && nodef )
						return;
					t.SetAttribute( "tra", ( Flags&33554432) != 0 ? "1" : "0" );
					break;
				case 12 : 
					if( ( Flags&IDREGlb.FL_RPTBOX_CANSCROLL) == 0 && nodef )
						return;
					t.SetAttribute( "scr", ( Flags&IDREGlb.FL_RPTBOX_CANSCROLL) != 0 ? "1" : "0" );
					break;
				case 13 : 
					if( ToolTip.Length == 0 && nodef )
						return;
					t.SetAttribute( "tip", ToolTip );
					break;
				case 14 : 
					if( ( GraphFile == null || GraphFile.Length == 0 ) && nodef )
						return;
					// The graph URL is written relative to the web entry point, and only for boxes
					// that sit in a section.
					if( ParentRptBox.PSection != null ) {
						com.obrivia.ids.WebEntryPoint c = (com.obrivia.ids.WebEntryPoint)ParentRptBox.PSection.Parent.Parent.MainFrm;
						t.SetAttribute( "grf", GraphFile != null ? com.obrivia.ids.Glb.ToRelativeUrl(c, GraphFile) : "" );
					}
					break;
				case 15 : 
					if( ( GraphClickMap == null || GraphClickMap.Length == 0 ) && nodef )
						return;
					t.SetAttribute( "grm", GraphClickMap != null ? GraphClickMap : "" );
					break;
				case 16 : 
					bool canclk = CanClick();
					if( !canclk && nodef )
						return;
					t.SetAttribute( "act", canclk ? "1" : "0" );
					break;
				case 19 : 
					if( BackColor == -1 && nodef )
						return;
					// An unset color is written as an empty string when a changed value must reset
					// the client.
					t.SetAttribute( "bkc", BackColor==-1 ? "" : com.obrivia.ids.Glb.GetWebColor(BackColor ) );
					break;
				case 20 : 
					if( ForeColor == -1 && nodef )
						return;
					t.SetAttribute( "frc", ForeColor==-1 ? "" : com.obrivia.ids.Glb.GetWebColor(ForeColor ) );
					break;
				case 21 : 
					if( Alignment == IDREGlb.VISALN_AUTO && nodef )
						return;
					t.SetAttribute( "aln", Alignment.ToString() );
					break;
				case 25 : 
					if( VAlignment == IDREGlb.VISVALN_TOP && nodef )
						return;
					t.SetAttribute( "valn", VAlignment.ToString() );
					break;
				case 22 : 
					if( ( FontMod == null || FontMod.Length == 0 ) && nodef )
						return;
					t.SetAttribute( "ftm", FontMod == null ? "" : FontMod );
					break;
				case 23 : 
					if( ( Badge == null || Badge.Length == 0 ) && nodef )
						return;
					t.SetAttribute( "bdg", Badge == null ? "" : Badge );
					break;
				case 24 : 
					if( ( ClassName == null || ClassName.Length == 0 ) && nodef )
						return;
					t.SetAttribute( "cln", ClassName == null ? "" : ClassName );
					break;
			}	
		}

		internal void RD3GraphClick(string key) {
			// Does the same as the graph branch of ProcessRequest, but the key is passed through
			// as given.
			com.obrivia.ids.WebEntryPoint w = (com.obrivia.ids.WebEntryPoint)ParentRptBox.PSection.Parent.Parent.MainFrm;

			if( ParentRptBox.SubGraph != null && ParentRptBox.SubGraph.Hyperlink() ) {
				ParentRptBox.PSection.Parent.Parent.MoveDSEPositions( this );

				if( GraphRS != null )
					ParentRptBox.SubGraph.QueryObj.RS.CopyFrom( GraphRS );
				else
					w.IMDB.Table(ParentRptBox.SubGraph.IMDBDataSource).CopyFrom( GraphIMDB );

				ParentRptBox.SubGraph.FireGraphClick( key, w);
			}
		}

		internal void RD3Activate() {
			ParentRptBox.PMastro.Parent.BoxActivated(this);
		}

		internal void RD3Drop(ARptBox box) {
			ParentRptBox.PMastro.Parent.BoxDrop(box, this);
		}
		
		internal void RD3Transform( double x, double y, double w, double h ) {
			// Marks this box as the drag source, moves the data sources to its row, and fires the
			// transform event with a section-before formatting context that is reset afterwards.
			CBook Book = ParentRptBox.PMastro.Parent;
			Book.DDSrcBox = this;
			Book.MoveDSEPositions( this );

			if( Book.DTTObj.Level > 0 ) {
				Book.DTTObj.AddMsg( DTTEngine.DTTMSG_INFO, Book.Parent.GetRTCGuid(ParentRptBox.BoxID), ConstsIdre.MSGCODE_USER_ONTRANSBOX, "ARptBox.RD3Transform", "Box "+Book.Parent.GetObjName(ParentRptBox.BoxID)+": Box transformed -> Fire OnBoxTransform event" );
			}

			Variant NewRectangle = new Variant(false);
			Book.FormattingObj = ParentSect;
			Book.FormattingType = CIDREObj.C_FT_SECTION_BEFORE;
			Book.Parent.Fire_OnBoxTransform( ParentRptBox.BoxID, x, y, w, h, NewRectangle );
			Book.FormattingType = CIDREObj.C_FT_NONE;
			Book.FormattingObj = null;
		}

		public int GetIndex() {
			return ParentRptBox.BoxID;
		}

		// for hide/show
		public bool CanClick() {
			// A single check-box span is clickable only while it is enabled. Any other box is
			// clickable when it has a hyperlink.
			CBook Book = GetParentBook();

			if( Spans.Count==1 ) {
				ARptSpan sp = ((ARptSpan)Spans[0]);

				if( sp != null && Book.VisualStyleList.ControlType( sp.VisAttrIdx ) == IDREGlb.VISCTRL_CHECK )
					return sp.GetFlag(IDREGlb.FL_RPTSPAN_ENABLED);
			}

			return HasHyperLink();
		}

		public bool CanBeEdited() {
			// Only a box with exactly one span, whose style is an edit or combo control and which
			// is enabled, can be edited.
			if( Spans != null && Spans.Count==1 ) {
				ARptSpan sp = ((ARptSpan)Spans[0]);

				if( sp == null )
					return false;

				CBook Book = GetParentBook();

				if( (Book.VisualStyleList.ControlType( sp.VisAttrIdx ) != IDREGlb.VISCTRL_EDIT && Book.VisualStyleList.ControlType( sp.VisAttrIdx ) != IDREGlb.VISCTRL_COMBO) )
					return false;

				return sp.GetFlag(IDREGlb.FL_RPTSPAN_ENABLED);
			}

			return false;
		}

		internal String DumpContent() {
			// Builds a short preview: after the opening quote and the span texts pass 50
			// characters, the first 50 are kept and "...'" is added.
			String aux = "'";

			for( int i=0 ; i < Spans.Count ; i++ ) {
				ARptSpan sp = (ARptSpan)Spans[i];

				if( sp != null ) {
					aux += sp.Text;

					if( aux.Length > 50 )
						return aux.Substring(0, 50) + "...'";
				}
			}

			return aux + "'";
		}

		internal bool HasHyperLink() {
			if( (VisProp&IDREGlb.BOXVISPROP_HYPERLINK) != 0 )
				return true;

			if( ( GetParentBook().VisualStyleList.Flags( VisAttrIdx ) & IDREGlb.FL_VIS_HYPERLINK ) != 0 )
				return true;

			return false;
		}

		public String GetToolTip() {
			return ToolTip;
		}

		public string GetInnerText() {
			// Each span's text is followed by a space, including the last one.
			StringBuilder sb = new StringBuilder();

			foreach( object span in Spans ) {
				if( span == null )
					continue;
				sb.Append(((ARptSpan)span).Text);
				sb.Append(" ");
			}

			return sb.ToString();
		}

		public void HandleHTML(CDSEBase DSE) {
			// Runs only when printing to screen. Each span whose own mask, or else whose style
			// mask, marks it as HTML is parsed and replaced by a run of styled spans.
			CBook Book = ParentRptBox.PSection != null ? ParentRptBox.PSection.Parent.Parent : ParentRptBox.PMastro.Parent;

			// only when printing HTML for preview (advanced HTML sticky)
			if( Book.PrintDestination != IDREGlb.PRN_SCREEN )
				return;

			XMLDoc doc = new XMLDoc();

			for( int i=0 ; i < Spans.Count ; i++ ) {
				ARptSpan sp = (ARptSpan)Spans[i];

				if( sp != null ) {
					string mask = Book.VisualStyleList.Mask(sp.VisAttrIdx);

					if( !sp.Mask.Equals("") )
						mask = sp.Mask;

					if( mask.Equals(ConstsIdre.VALUE_HTML_FIELD) ) {
						// Wrapping the text in a DIV gives the XML parser a single root element.
						string text = "<DIV>"+CleanUpHTML(sp.Text)+"</DIV>";

 						if (!doc.LoadFromString(text, XMLDoc.FT_XML)) {
							Book.DTTObj.AddItem( 2, 10, Book.Parent.GetRTCGuid(sp.ParentRptSpan.SpanID), 0, "ARptBox.HandleHTML", "Span "+Book.Parent.GetObjName(sp.ParentRptSpan.SpanID)+": Invalid HTML text ("+com.obrivia.ids.Glb.HTMLEncode(sp.Text, true, true)+")" );
						}
						else {
							XMLNode n = doc.GetRootNode();

							Spans.RemoveAt(i);

							ArrayList len = new ArrayList();

							Map attr = new Map();
							attr.set_Object(new Variant("B"), new Variant(0));
							attr.set_Object(new Variant("I"), new Variant(0));
							attr.set_Value( new Variant("Back"), new Variant(-1) );
							attr.set_Value( new Variant("Fore"), new Variant(-1) );
							CreateSpanFromHTML( sp, DSE, n, len, attr );

							Spans.InsertRange( i, len );
							// Skips the inserted spans. For example, 3 spans inserted at i=2 set i
							// to 4, and the loop then moves to 5. With none inserted, i steps back
							// one, so the span that slid into place is not skipped.
							i += len.Count - 1;
						}
					}
				}
			}
		}

		private static string CleanUpHTML(string HTML) {
			// Makes common HTML parseable as XML: br becomes self-closing, wbr is dropped,
			// non-breaking spaces become plain spaces, and a leading META tag and every img tag
			// are removed. Only the exact casings listed are handled, so "<Br>" stays as it is.
			HTML = HTML.Replace( "<br>", "<br/>" );
			HTML = HTML.Replace( "<BR>", "<br/>" );
			HTML = HTML.Replace( "<wbr>", "" );
			HTML = HTML.Replace( "<WBR>", "" );
			HTML = HTML.Replace( "&nbsp;", " " );
			HTML = HTML.Replace( "&NBSP;", " " );

			if( HTML.Length > 5 && String.Compare( HTML.Substring(0,5), "<META", true ) == 0 )
				HTML = HTML.Substring( HTML.IndexOf(">")+1 );

			// Each pass searches from the start again, lower case before upper case, until no
			// complete img tag is left.
			int start = HTML.IndexOf( "<img " );

			if( start == -1 )
				start = HTML.IndexOf( "<IMG " );

			while( start != -1 ) {
				int end = HTML.IndexOf(">", start);

				if( end == -1 )
					break;

				HTML = HTML.Remove( start, end-start+1 );

				start = HTML.IndexOf( "<img " );

				if( start == -1 )
					start = HTML.IndexOf( "<IMG " );
			}

			return HTML;
		}

		private static void AddSpanText( ARptSpan span, CDSEBase DSE, ArrayList SpanList, string Text ) {
			// Text is appended to the last span when it has text. Otherwise a new span is made
			// from the design span, and a lone line break that starts a new span gets a leading
			// space.
			ARptSpan lastsp = SpanList.Count > 0 ? (ARptSpan)SpanList[SpanList.Count-1] : null;

			if( lastsp != null && lastsp.Text != null ) {
				lastsp.Text += Text;
			}
			else {
				ARptSpan newsp = span.ParentRptSpan.GetARptSpan( DSE );
				newsp.Text = (Text.Equals("\n") ? " " : "")+Text;
				SpanList.Add( newsp );
			}
		}

		private static void CreateSpanFromHTML( ARptSpan span, CDSEBase DSE, XMLNode Node, ArrayList SpanList, Map Attributes ) {
			XMLNode before = null;
			XMLNode curnode = null;

			// Walks the node's children. BR adds a line break. Elements with children update the
			// formatting, recurse, and then restore it, and text leaves become span text.
			while( Node.HasNextNode() ) {
				before = curnode;
				curnode = Node.GetNextNode();

				string nodeName = curnode.Name();

				// ignore STLE and SCRIPT
				if( String.Compare(nodeName, "STYLE", true) == 0 || String.Compare(nodeName, "SCRIPT", true) == 0 )
					continue;

				if( String.Compare(nodeName, "BR", true) == 0 )
					AddSpanText( span, DSE, SpanList, "\n" );

				else if( curnode.HasNextNode() ) {
					Variant curb = Attributes.get_Value(new Variant("B"));
					Variant curi = Attributes.get_Value(new Variant("I"));
					Variant backcol = Attributes.get_Value(new Variant("Back"));
					Variant forecol = Attributes.get_Value(new Variant("Fore"));

					// The counters let nesting work: inside <b><b>x</b></b>, text stays bold until
					// the outer tag closes, because each level restores the count it saw.
					if( String.Compare(nodeName, "B", true) == 0 || String.Compare(nodeName, "STRONG", true) == 0 ) {
						Attributes.set_Value( new Variant("B"), new Variant(Attributes.get_Value(new Variant("B")).intValue()+1) );
					}

					if( String.Compare(nodeName, "I", true) == 0 ) {
						Attributes.set_Value( new Variant("I"), new Variant(Attributes.get_Value(new Variant("I")).intValue()+1) );
					}

					while( curnode.HasNextAttribute() ) {
						Variant at = new Variant(), av = new Variant();
						curnode.GetNextAttribute( at, av );

						if( String.Compare(at.stringValue(), "STYLE", true) == 0 )
							ColorsFromHTMLStyle( av.stringValue(), Attributes );
						// A FONT color attribute is rewritten as a "COLOR:value" declaration so
						// the same style parser handles it.
						if( String.Compare(nodeName, "FONT", true) == 0 && String.Compare(at.stringValue(), "COLOR", true) == 0 )
							ColorsFromHTMLStyle( at.stringValue()+":"+av.stringValue(), Attributes );
					}

					// A paragraph gets a break before it unless it follows another paragraph or a
					// BR, and always gets a break after it.
					if( String.Compare(nodeName, "P", true) == 0 && before != null && String.Compare(before.Name(), "P", true) != 0 && String.Compare(before.Name(), "BR", true) != 0 ) {
						AddSpanText( span, DSE, SpanList, "\n" );
					}

					CreateSpanFromHTML( span, DSE, curnode, SpanList, Attributes );

					if( String.Compare(nodeName, "P", true) == 0 ) {
						AddSpanText( span, DSE, SpanList, "\n" );
					}

					Attributes.set_Value( new Variant("B"), curb );
					Attributes.set_Value( new Variant("I"), curi );
					Attributes.set_Value( new Variant("Back"), backcol );
					Attributes.set_Value( new Variant("Fore"), forecol );
				}
				else if( curnode.GetNode().InnerText.Length > 0 ) {
					bool useB = Attributes.get_Value(new Variant("B")).intValue()>0;
					bool useI = Attributes.get_Value(new Variant("I")).intValue()>0;
					int back = Attributes.get_Value(new Variant("Back")).intValue();
					int fore = Attributes.get_Value(new Variant("Fore")).intValue();

					ARptSpan lastnode = SpanList.Count > 0 ? (ARptSpan)SpanList[SpanList.Count-1] : null;

					if( lastnode != null ) {
						// Text is appended to the last span only when its bold, italic and colors
						// match. Otherwise a new span is started.
						if( (lastnode.FontMod.IndexOf("B") != -1) != useB )
							lastnode = null;
						else if( (lastnode.FontMod.IndexOf("I") != -1) != useI )
							lastnode = null;
						else if( lastnode.BackColor != back )
							lastnode = null;
						else if( lastnode.ForeColor != fore )
							lastnode = null;
					}

					string nodeValue = curnode.GetNode().Value;

					if( nodeValue != null ) {
						// Line breaks in the source text are dropped. Breaks come only from BR and
						// P elements.
						nodeValue = nodeValue.Replace( "\n", "" );
					
						if( lastnode != null )
							lastnode.Text += nodeValue;
						else {
							ARptSpan newsp = span.ParentRptSpan.GetARptSpan( DSE );
							newsp.Text = nodeValue;
							newsp.FontMod = (useB ? "B" : "") + (useI ? "I" : "");
							newsp.BackColor = back;
							newsp.ForeColor = fore;
							SpanList.Add( newsp );
						}
					}
				}
			}
		}

		#region HTML_COLORS
					 //  HTML colors are defined in http://www.w3.org/TR/css-color-3/
private static Hashtable HTMLColors = new Hashtable();
/// <summary>
/// Fills the color-name table. Keys are upper case because ColorsFromHTMLStyle upper-cases names
/// before the lookup.
/// </summary>
static ARptBox()
{
    HTMLColors["BLACK"] = "#000000";
    HTMLColors["NAVY"] = "#000080";
    HTMLColors["DARKBLUE"] = "#00008B";
    HTMLColors["MEDIUMBLUE"] = "#0000CD";
    HTMLColors["BLUE"] = "#0000FF";
    HTMLColors["DARKGREEN"] = "#006400";
    HTMLColors["GREEN"] = "#008000";
    HTMLColors["TEAL"] = "#008080";
    HTMLColors["DARKCYAN"] = "#008B8B";
    HTMLColors["DEEPSKYBLUE"] = "#00BFFF";
    HTMLColors["DARKTURQUOISE"] = "#00CED1";
    HTMLColors["MEDIUMSPRINGGREEN"] = "#00FA9A";
    HTMLColors["LIME"] = "#00FF00";
    HTMLColors["SPRINGGREEN"] = "#00FF7F";
    HTMLColors["AQUA"] = "#00FFFF";
    HTMLColors["CYAN"] = "#00FFFF";
    HTMLColors["MIDNIGHTBLUE"] = "#191970";
    HTMLColors["DODGERBLUE"] = "#1E90FF";
    HTMLColors["LIGHTSEAGREEN"] = "#20B2AA";
    HTMLColors["FORESTGREEN"] = "#228B22";
    HTMLColors["SEAGREEN"] = "#2E8B57";
    HTMLColors["DARKSLATEGRAY"] = "#2F4F4F";
    HTMLColors["DARKSLATEGREY"] = "#2F4F4F";
    HTMLColors["LIMEGREEN"] = "#32CD32";
    HTMLColors["MEDIUMSEAGREEN"] = "#3CB371";
    HTMLColors["TURQUOISE"] = "#40E0D0";
    HTMLColors["ROYALBLUE"] = "#4169E1";
    HTMLColors["STEELBLUE"] = "#4682B4";
    HTMLColors["DARKSLATEBLUE"] = "#483D8B";
    HTMLColors["MEDIUMTURQUOISE"] = "#48D1CC";
    HTMLColors["INDIGO "] = "#4B0082";
    HTMLColors["DARKOLIVEGREEN"] = "#556B2F";
    HTMLColors["CADETBLUE"] = "#5F9EA0";
    HTMLColors["CORNFLOWERBLUE"] = "#6495ED";
    HTMLColors["REBECCAPURPLE"] = "#663399";
    HTMLColors["MEDIUMAQUAMARINE"] = "#66CDAA";
    HTMLColors["DIMGRAY"] = "#696969";
    HTMLColors["DIMGREY"] = "#696969";
    HTMLColors["SLATEBLUE"] = "#6A5ACD";
    HTMLColors["OLIVEDRAB"] = "#6B8E23";
    HTMLColors["SLATEGRAY"] = "#708090";
    HTMLColors["SLATEGREY"] = "#708090";
    HTMLColors["LIGHTSLATEGRAY"] = "#778899";
    HTMLColors["LIGHTSLATEGREY"] = "#778899";
    HTMLColors["MEDIUMSLATEBLUE"] = "#7B68EE";
    HTMLColors["LAWNGREEN"] = "#7CFC00";
    HTMLColors["CHARTREUSE"] = "#7FFF00";
    HTMLColors["AQUAMARINE"] = "#7FFFD4";
    HTMLColors["MAROON"] = "#800000";
    HTMLColors["PURPLE"] = "#800080";
    HTMLColors["OLIVE"] = "#808000";
    HTMLColors["GRAY"] = "#808080";
    HTMLColors["GREY"] = "#808080";
    HTMLColors["SKYBLUE"] = "#87CEEB";
    HTMLColors["LIGHTSKYBLUE"] = "#87CEFA";
    HTMLColors["BLUEVIOLET"] = "#8A2BE2";
    HTMLColors["DARKRED"] = "#8B0000";
    HTMLColors["DARKMAGENTA"] = "#8B008B";
    HTMLColors["SADDLEBROWN"] = "#8B4513";
    HTMLColors["DARKSEAGREEN"] = "#8FBC8F";
    HTMLColors["LIGHTGREEN"] = "#90EE90";
    HTMLColors["MEDIUMPURPLE"] = "#9370DB";
    HTMLColors["DARKVIOLET"] = "#9400D3";
    HTMLColors["PALEGREEN"] = "#98FB98";
    HTMLColors["DARKORCHID"] = "#9932CC";
    HTMLColors["YELLOWGREEN"] = "#9ACD32";
    HTMLColors["SIENNA"] = "#A0522D";
    HTMLColors["BROWN"] = "#A52A2A";
    HTMLColors["DARKGRAY"] = "#A9A9A9";
    HTMLColors["DARKGREY"] = "#A9A9A9";
    HTMLColors["LIGHTBLUE"] = "#ADD8E6";
    HTMLColors["GREENYELLOW"] = "#ADFF2F";
    HTMLColors["PALETURQUOISE"] = "#AFEEEE";
    HTMLColors["LIGHTSTEELBLUE"] = "#B0C4DE";
    HTMLColors["POWDERBLUE"] = "#B0E0E6";
    HTMLColors["FIREBRICK"] = "#B22222";
    HTMLColors["DARKGOLDENROD"] = "#B8860B";
    HTMLColors["MEDIUMORCHID"] = "#BA55D3";
    HTMLColors["ROSYBROWN"] = "#BC8F8F";
    HTMLColors["DARKKHAKI"] = "#BDB76B";
    HTMLColors["SILVER"] = "#C0C0C0";
    HTMLColors["MEDIUMVIOLETRED"] = "#C71585";
    HTMLColors["INDIANRED "] = "#CD5C5C";
    HTMLColors["PERU"] = "#CD853F";
    HTMLColors["CHOCOLATE"] = "#D2691E";
    HTMLColors["TAN"] = "#D2B48C";
    HTMLColors["LIGHTGRAY"] = "#D3D3D3";
    HTMLColors["LIGHTGREY"] = "#D3D3D3";
    HTMLColors["THISTLE"] = "#D8BFD8";
    HTMLColors["ORCHID"] = "#DA70D6";
    HTMLColors["GOLDENROD"] = "#DAA520";
    HTMLColors["PALEVIOLETRED"] = "#DB7093";
    HTMLColors["CRIMSON"] = "#DC143C";
    HTMLColors["GAINSBORO"] = "#DCDCDC";
    HTMLColors["PLUM"] = "#DDA0DD";
    HTMLColors["BURLYWOOD"] = "#DEB887";
    HTMLColors["LIGHTCYAN"] = "#E0FFFF";
    HTMLColors["LAVENDER"] = "#E6E6FA";
    HTMLColors["DARKSALMON"] = "#E9967A";
    HTMLColors["VIOLET"] = "#EE82EE";
    HTMLColors["PALEGOLDENROD"] = "#EEE8AA";
    HTMLColors["LIGHTCORAL"] = "#F08080";
    HTMLColors["KHAKI"] = "#F0E68C";
    HTMLColors["ALICEBLUE"] = "#F0F8FF";
    HTMLColors["HONEYDEW"] = "#F0FFF0";
    HTMLColors["AZURE"] = "#F0FFFF";
    HTMLColors["SANDYBROWN"] = "#F4A460";
    HTMLColors["WHEAT"] = "#F5DEB3";
    HTMLColors["BEIGE"] = "#F5F5DC";
    HTMLColors["WHITESMOKE"] = "#F5F5F5";
    HTMLColors["MINTCREAM"] = "#F5FFFA";
    HTMLColors["GHOSTWHITE"] = "#F8F8FF";
    HTMLColors["SALMON"] = "#FA8072";
    HTMLColors["ANTIQUEWHITE"] = "#FAEBD7";
    HTMLColors["LINEN"] = "#FAF0E6";
    HTMLColors["LIGHTGOLDENRODYELLOW"] = "#FAFAD2";
    HTMLColors["OLDLACE"] = "#FDF5E6";
    HTMLColors["RED"] = "#FF0000";
    HTMLColors["FUCHSIA"] = "#FF00FF";
    HTMLColors["MAGENTA"] = "#FF00FF";
    HTMLColors["DEEPPINK"] = "#FF1493";
    HTMLColors["ORANGERED"] = "#FF4500";
    HTMLColors["TOMATO"] = "#FF6347";
    HTMLColors["HOTPINK"] = "#FF69B4";
    HTMLColors["CORAL"] = "#FF7F50";
    HTMLColors["DARKORANGE"] = "#FF8C00";
    HTMLColors["LIGHTSALMON"] = "#FFA07A";
    HTMLColors["ORANGE"] = "#FFA500";
    HTMLColors["LIGHTPINK"] = "#FFB6C1";
    HTMLColors["PINK"] = "#FFC0CB";
    HTMLColors["GOLD"] = "#FFD700";
    HTMLColors["PEACHPUFF"] = "#FFDAB9";
    HTMLColors["NAVAJOWHITE"] = "#FFDEAD";
    HTMLColors["MOCCASIN"] = "#FFE4B5";
    HTMLColors["BISQUE"] = "#FFE4C4";
    HTMLColors["MISTYROSE"] = "#FFE4E1";
    HTMLColors["BLANCHEDALMOND"] = "#FFEBCD";
    HTMLColors["PAPAYAWHIP"] = "#FFEFD5";
    HTMLColors["LAVENDERBLUSH"] = "#FFF0F5";
    HTMLColors["SEASHELL"] = "#FFF5EE";
    HTMLColors["CORNSILK"] = "#FFF8DC";
    HTMLColors["LEMONCHIFFON"] = "#FFFACD";
    HTMLColors["FLORALWHITE"] = "#FFFAF0";
    HTMLColors["SNOW"] = "#FFFAFA";
    HTMLColors["YELLOW"] = "#FFFF00";
    HTMLColors["LIGHTYELLOW"] = "#FFFFE0";
    HTMLColors["IVORY"] = "#FFFFF0";
    HTMLColors["WHITE"] = "#FFFFFF";
}


		private static void ColorsFromHTMLStyle( string style, Map Attributes ) {
			// Reads semicolon-separated declarations. Only background-color and color are used,
			// filling Back and Fore respectively.
			string[] styl = style.Split( new char[] {';'} );

			for( int i=0 ; i < styl.Length ; i++ ) {
				int idxcol = styl[i].IndexOf(":");

				if( idxcol != -1 ) {
					string style1 = styl[i].Substring(0, idxcol).Trim().ToUpper();
					string val = styl[i].Substring(idxcol+1).Trim().ToUpper();
					string colorat = null;

					if( style1.Equals("BACKGROUND-COLOR") )
						colorat = "Back";
					else if( style1.Equals("COLOR") )
						colorat = "Fore";
					else 
						continue;

					// The length check protects the Substring calls. rgb() and rgba() need at
					// least three components, and an alpha value is ignored.
					if( val.Length > 5 ) {
						if( val.Substring(0, 4).Equals("RGB(") || val.Substring(0, 5).Equals("RGBA(") ) {
							val = val.Substring(val.Substring(0, 4).Equals("RGB(") ? 4 : 5 );
							// Drops the closing parenthesis before splitting. For example,
							// "RGB(255, 0, 0)" stores 255 | 0<<8 | 0<<16 = 255.
							val = val.Substring(0, val.Length-1);
							string[] colors = val.Split( new char[] {','} );

							if( colors.Length < 3 )
								continue;

							Attributes.set_Value( new Variant(colorat), new Variant( int.Parse(colors[0].Trim()) | (int.Parse(colors[1].Trim())<<8) | (int.Parse(colors[2].Trim())<<16) ) ); 
							continue;
						}						
					}

					// A value that does not start with '#' is looked up by name. An unknown name
					// gives null and is ignored.
					if( val[0] != '#' )
						val = (string)HTMLColors[val];	// Html color names

					if( val != null && val[0] == '#' ) {
						int color = int.Parse( val.Substring(1), System.Globalization.NumberStyles.HexNumber);
						// Swaps the red and blue bytes of "#RRGGBB" into the same order used for
						// rgb(). For example, "#0000FF" parses to 0xFF and is stored as 0xFF0000.
						Attributes.set_Value( new Variant(colorat), new Variant( (color&0xFF)<<16 | (color&0xFF00) | ((color&0xFF0000)>>16) ) ); 
					}
				}
			}
		}

		#endregion HTML_COLORS
	} // class ARptBox
} // package
