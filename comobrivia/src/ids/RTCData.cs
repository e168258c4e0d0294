/*
 * Applies design-time settings, read from cached rowsets, to live web-form objects: the form
 * itself, frames, books with their report parts, button bars, graphs, trees, tabbed views, panels
 * and sub-forms. Load fills one rowset per object kind through the owning RTCEngine, all with the
 * same filter. Each Configure method then asks the engine's SearchObject to find the row whose key
 * matches the target object's guid, reads columns with Get and writes them onto the target. Every
 * public method catches any exception and returns quietly, so settings already applied before a
 * failure stay in place while later ones are skipped.
 */
using System;
using System.IO.Compression;

namespace com.obrivia.ids
{
	[Serializable()] public class RTCData
	{
		/// <summary>
		/// One cached rowset per kind of configurable object. Load fills all sixteen, and
		/// ReloadFields refreshes only the panel-field set. Each Configure method reads the row
		/// that SearchObject has positioned.
		/// </summary>
		private IDCachedRowSet RSPanels;
		private IDCachedRowSet RSPanelFields;
		private IDCachedRowSet RSPanelGroups;
		private IDCachedRowSet RSForm;
		private IDCachedRowSet RSTabbeds;
		private IDCachedRowSet RSGraphs;
		private IDCachedRowSet RSTrees;
		private IDCachedRowSet RSTreeItems;
		private IDCachedRowSet RSButtonBars;
		
		private IDCachedRowSet RSBooks;
		private IDCachedRowSet RSMastros;
		private IDCachedRowSet RSBoxes;
		private IDCachedRowSet RSSpans;
		private IDCachedRowSet RSReports;
		private IDCachedRowSet RSSections;
		private IDCachedRowSet RSSubForms;
		/// <summary>
		/// Engine that loads the rowsets, searches them by guid and can select another form's data;
		/// used by every method here.
		/// </summary>
		internal RTCEngine Parent;
		/// <summary>
		/// Guid of the form these rowsets belong to. ConfigureSubForm compares it with a sub-form's
		/// parent guid to decide whether to hand the work to another form's data.
		/// </summary>
		internal string iGuid;

		/// <summary>
		/// Only stores the engine and form guid; no rowset exists until Load runs, so Configure
		/// calls made earlier fail on a null rowset and are silently caught.
		/// </summary>
		internal RTCData(RTCEngine e, string g)
		{
			Parent = e;
			iGuid = g;
		}


		/// <summary>
		/// Shorthand for non-book frames: it reads the border-hiding setting from RTC_HiddenBorder
		/// rather than RTC_FrameBorder's book variant.
		/// </summary>
		private void ConfigureFrame(AFrame f, IDCachedRowSet RS)
		{
			ConfigureFrame(f, RS, false);
		}

		/*
		*   Configura un frame di un WebForm a partire dai valori sulla cache
		*
		*   Quick reference al formato dei dati del frame
		*
		* RTC_Name			(testo)		caption del frame
		* RTC_Description	(testo)		Descrizione del frame
		* RTC_FixedWidth	(Y/N)		se settato e RTC_Width >0 allora il frame avra' larghezza predeterminata
		* RTC_Height		(intero)	fornisce fisso l'altezza del frame
		* RTC_FrameBorder	(Y/N)		se settato abilita il disegno del bordo sul frame
		 */
		private void ConfigureFrame(AFrame f, IDCachedRowSet RS, bool flBook)
		{
			// Any failure, such as a missing mandatory column or a tab content that is not an
			// OTabView, leaves the frame partly configured and is swallowed here.
			try
			{
				f.set_Caption(RS.Get("RTC_Name").stringValue());
				f.Description = RS.Get("RTC_Description").stringValue();

                // Books keep their own RTC_HiddenBorder column for the book object (see
                // ConfigureBook), so their frame-level hidden flag lives in a separate column.
                string columnname = flBook ? "RTC_FrameHiddenBorder" : "RTC_HiddenBorder";
                // Optional column: when the rowset lacks it, FrHidden keeps its current value
                // instead of being forced to false.
                if (RS.findColumn(columnname) != -1)
                {
                    f.FrHidden = RS.Get(columnname).stringValue().Equals("Y");
                }

				f.FrBorder = RS.Get("RTC_FrameBorder").stringValue().Equals("Y");
				
				if (RS.findColumn("RTC_UseSmallIcon") != -1)
				{
					f.set_PUseSmallIcon(RS.Get("RTC_UseSmallIcon").stringValue().Equals("Y"));
				}

				// A height of zero or less means no fixed height, so FixedHeight is left
				// untouched.
				if (RS.Get("RTC_Height").intValue() > 0)
				{
					f.FixedHeight = RS.Get("RTC_Height").intValue();
				}

				// Fixed width needs both the Y flag and a positive width; for example
				// RTC_FixedWidth "Y" with RTC_Width 0 sets nothing.
				if (RS.Get("RTC_FixedWidth").stringValue().Equals("Y") && RS.Get("RTC_Width").intValue() > 0)
				{
					f.FixedWidth = RS.Get("RTC_Width").intValue();
				}

				// A frame hosted inside a tab (non-zero TabIdx within the parent's frame array)
				// also has its tab header and tooltip refreshed from the caption and description
				// just written, so the tab label follows the frame.
				if (f.TabIdx != 0 && f.Parent != null && f.Parent.Frames != null && f.TabIdx < f.Parent.Frames.Length)
				{
					OTabView p = (OTabView) f.Parent.Frames[f.TabIdx].Content;
					int pidx = p.FindFrame(f);
					// Only positive indexes returned by FindFrame are updated; zero and negative
					// results leave the tab strip as is.
					if (pidx > 0)
					{
						ATab pt = p.ItemList[pidx];
						pt.Header = f.Caption;
						pt.RD3Change(2);
						pt.Tooltip = f.Description;
						pt.RD3Change(3);
					}
				}
			}
			catch (System.Exception e)
			{
			}
		}
		/*
		*  Load objects from recordset
		*/
		public virtual void  Load(string w)
		{
			// Every rowset is loaded with the same filter w, so all sets describe the same scope;
			// Reset rewinds them afterwards.
			RSPanels = Parent.LoadRS("Panels", w);
			RSPanelFields = Parent.LoadRS("PanelFields", w);
			RSPanelGroups = Parent.LoadRS("PanelGroups", w);
			RSForm = Parent.LoadRS("Forms", w);
			RSTabbeds = Parent.LoadRS("Tabbeds", w);
			RSGraphs = Parent.LoadRS("Graphs", w);
			RSTrees = Parent.LoadRS("Trees", w);
			RSTreeItems = Parent.LoadRS("TreeItems", w);
			RSBooks = Parent.LoadRS("Books", w);
			RSMastros = Parent.LoadRS("TemplatePages", w);
			RSBoxes = Parent.LoadRS("RptBoxes", w);
			RSSpans = Parent.LoadRS("RptSpans", w);
			RSReports = Parent.LoadRS("Reports", w);
			RSSections = Parent.LoadRS("Sections", w);
			RSButtonBars = Parent.LoadRS("ButtonBars", w);
			RSSubForms = Parent.LoadRS("SubForm", w);
		}
		/*
		*  Move first
		*/
		public virtual void  Reset()
		{
			// The rewinds run in field order and stop at the first failure, for example a rowset
			// still null because Load was never called; later rowsets are then not rewound.
			try
			{
				RSPanels.MoveFirst();
				RSPanelFields.MoveFirst();
				RSPanelGroups.MoveFirst();
				RSForm.MoveFirst();
				RSTabbeds.MoveFirst();
				RSGraphs.MoveFirst();
				RSTrees.MoveFirst();
				RSTreeItems.MoveFirst();
				RSBooks.MoveFirst();
				RSMastros.MoveFirst();
				RSBoxes.MoveFirst();
				RSSpans.MoveFirst();
				RSReports.MoveFirst();
				RSSections.MoveFirst();
				RSButtonBars.MoveFirst();
				RSSubForms.MoveFirst();
			}
			catch (System.Exception e)
			{
			}
		}
		//
		// ======== BOOK RELATED METHODS ========
		//
		
		/*
		* Configura un book (frame più report) in base ai dati nella struttura cache RTC 
		*/ 
		public virtual void ConfigureBook(WebForm f, OBook b, WebEntryPoint MainFrm)
		{
			// Object 0 of the book carries the book's own guid; its RSBooks row drives the frame,
			// the book flags and sizes, and only then are the report objects visited.
			try
			{
				if (Parent.SearchObject(RSBooks, b.BookObj.GetRTCGuid(0)))
				{
					// Frame related data
					if (b.BookObj.FrIndex() != - 1)
					{
						ConfigureFrame(f.Frames[b.BookObj.FrIndex()], RSBooks, true);
					}
					b.Collapsed = RSBooks.Get("RTC_Collapsed").stringValue().Equals("Y");
					b.Visible = RSBooks.Get("RTC_Visible").stringValue().Equals("Y");
					// An empty RTC_ShowStatusBar or RTC_ShowToolBar leaves the book's current
					// setting; any other value counts as true only when it is exactly "Y".
					if (RSBooks.Get("RTC_ShowStatusBar").stringValue().Length > 0)
					{
						b.ShowStatusBar = RSBooks.Get("RTC_ShowStatusBar").stringValue().Equals("Y");
					}
					if (RSBooks.Get("RTC_ShowToolBar").stringValue().Length > 0)
					{
						b.ShowToolbar = RSBooks.Get("RTC_ShowToolBar").stringValue().Equals("Y");
					}
					// Width and height are copied only when positive, so 0 keeps the book's
					// existing size.
					if (RSBooks.Get("RTC_Width").intValue() > 0)
					{
						b.Width = RSBooks.Get("RTC_Width").intValue();
					}
					if (RSBooks.Get("RTC_Height").intValue() > 0)
					{
						b.Height = RSBooks.Get("RTC_Height").intValue();
					}
					// Book related
					b.BookObj.SetFlags(0, RSBooks.Get("RTC_PrecountPages").stringValue().Equals("Y")?1048576:0, 1048576);
					b.BookObj.set_HideBorder(RSBooks.Get("RTC_HiddenBorder").stringValue().Equals("Y"));
					b.set_CanDrag(RSBooks.Get("RTC_CanDrag").stringValue().Equals("Y"));
					b.set_CanDrop(RSBooks.Get("RTC_CanDrop").stringValue().Equals("Y"));
					//
					// Report objects related
					//
					for (int i = 1; i < b.BookObj.GetNumObjects(); i++)
					{
						int itype = b.BookObj.GetObjType(i);
						if (itype == 1) //mastro
						{
							// Mastro related
							if (! Parent.SearchObject(RSMastros, b.BookObj.GetRTCGuid(i)))
							{
								continue;
							}
							b.BookObj.UpdateMastro(i, RSMastros.Get("RTC_Dim1").intValue(), RSMastros.Get("RTC_Dim2").intValue(), RSMastros.Get("RTC_UM").intValue(), RSMastros.Get("RTC_Orientation").intValue(), RSMastros.Get("RTC_FitMode").intValue());
						}
						else if (itype == 2) //Box
						{
							// Box related
							if (! Parent.SearchObject(RSBoxes, b.BookObj.GetRTCGuid(i)))
							{
								continue;
							}
							// Each Y column adds one bit between 65536 and 67108864. The eleven
							// bits add up to setmask 134152192, so UpdateRptBox can clear any of
							// them that are not set here.
							int flags, setmask, boxvisprop, visualstyle;
							flags = 0;
							flags |= RSBoxes.Get("RTC_Visible").stringValue().Equals("Y")?65536:0;
							flags |= RSBoxes.Get("RTC_ShowPreview").stringValue().Equals("Y")?131072:0;
							flags |= RSBoxes.Get("RTC_ShowPrint").stringValue().Equals("Y")?262144:0;
							flags |= RSBoxes.Get("RTC_KeepTogether").stringValue().Equals("Y")?524288:0;
							flags |= RSBoxes.Get("RTC_CloseBorder").stringValue().Equals("Y")?1048576:0;
							flags |= RSBoxes.Get("RTC_OmitZero").stringValue().Equals("Y")?2097152:0;
							flags |= RSBoxes.Get("RTC_OmitDupl").stringValue().Equals("Y")?4194304:0;
							flags |= RSBoxes.Get("RTC_CanDrag").stringValue().Equals("Y")?8388608:0;
							flags |= RSBoxes.Get("RTC_CanDrop").stringValue().Equals("Y")?16777216:0;
							flags |= RSBoxes.Get("RTC_CanTrans").stringValue().Equals("Y")?33554432:0;
							flags |= RSBoxes.Get("RTC_CanScroll").stringValue().Equals("Y")?67108864:0;
							setmask = 134152192;
							// Starts from the box's current visual properties and forces bits 1,
							// 2, 4, 8 and 16 from the resize, move and cancel-move columns. Only
							// an explicit "N" clears a bit; "Y", empty or any other value sets it.
							boxvisprop = b.BookObj.BoxVisProp(i);
							if (RSBoxes.Get("RTC_ResW").stringValue().Equals("N"))
							{
								// -2 is every bit except 1, so this clears only bit 1; likewise
								// -3, -5, -9 and -17 below clear bits 2, 4, 8 and 16. Example: 31
								// &= -2 gives 30.
								boxvisprop &= - 2;
							}
							else
							{
								boxvisprop |= 1;
							}
							if (RSBoxes.Get("RTC_ResH").stringValue().Equals("N"))
							{
								boxvisprop &= - 3;
							}
							else
							{
								boxvisprop |= 2;
							}
							if (RSBoxes.Get("RTC_MoveX").stringValue().Equals("N"))
							{
								boxvisprop &= - 5;
							}
							else
							{
								boxvisprop |= 4;
							}
							if (RSBoxes.Get("RTC_MoveY").stringValue().Equals("N"))
							{
								boxvisprop &= - 9;
							}
							else
							{
								boxvisprop |= 8;
							}
							if (RSBoxes.Get("RTC_CancelMove").stringValue().Equals("N"))
							{
								boxvisprop &= - 17;
							}
							else
							{
								boxvisprop |= 16;
							}
							//
							// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, opposta rispetto al caso di estrazione vs per il client (!!!)
							//
							visualstyle = MainFrm.VisualStyleList.GetVS(RSBoxes.Get("RTC_VisualStyle").stringValue());
							if (b.Parent.MainFrm.CompOwner != null)
							{
								visualstyle = b.Parent.MainFrm.VisualStyleList.GetTrueIdxInverse(b.Parent.MainFrm, visualstyle);
							}
							b.BookObj.UpdateRptBox(i, RSBoxes.Get("RTC_Box1").intValue(), RSBoxes.Get("RTC_Box2").intValue(), RSBoxes.Get("RTC_Box3").intValue(), RSBoxes.Get("RTC_Box4").intValue(), RSBoxes.Get("RTC_Interline").intValue(), RSBoxes.Get("RTC_HResMode").intValue(), RSBoxes.Get("RTC_VResMode").intValue(), visualstyle, flags, setmask, RSBoxes.Get("RTC_Description").stringValue(), RSBoxes.Get("RTC_StretchMode").intValue(), boxvisprop);
							// An empty RTC_Icon leaves the box image unchanged rather than
							// clearing it.
							if (RSBoxes.Get("RTC_Icon").stringValue().Length > 0)
							{
								b.BookObj.SetBoxImage(i, null, RSBoxes.Get("RTC_Icon").stringValue());
							}
							b.BookObj.set_BoxBackgroundColor(i, RSBoxes.Get("RTC_BackColor").intValue());
							b.BookObj.set_BoxForegroundColor(i, RSBoxes.Get("RTC_ForeColor").intValue());
							b.BookObj.set_BoxAlignment(i, RSBoxes.Get("RTC_Align").intValue());
							b.BookObj.set_BoxVAlignment(i, RSBoxes.Get("RTC_VAlign").intValue());
							b.BookObj.set_BoxFontModifiers(i, RSBoxes.Get("RTC_FontMod").stringValue());
						}
						else if (itype == 3) //Span
						{
							// Span related
							if (! Parent.SearchObject(RSSpans, b.BookObj.GetRTCGuid(i)))
							{
								continue;
							}
							// Span flags are the three bits 268435456, 536870912 and 1073741824;
							// setmask 1879048192 is their sum, so only these three bits are
							// rewritten.
							int flags, setmask, visualstyle;
							flags = 0;
							flags |= RSSpans.Get("RTC_Visible").stringValue().Equals("Y")?268435456:0;
							flags |= RSSpans.Get("RTC_Enabled").stringValue().Equals("Y")?536870912:0;
							flags |= RSSpans.Get("RTC_Active").stringValue().Equals("Y")?1073741824:0;
							setmask = 1879048192;
							//
							// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, opposta rispetto al caso di estrazione vs per il client (!!!)
							//
							visualstyle = MainFrm.VisualStyleList.GetVS(RSSpans.Get("RTC_VisualStyle").stringValue());
							if (b.Parent.MainFrm.CompOwner != null)
							{
								visualstyle = b.Parent.MainFrm.VisualStyleList.GetTrueIdxInverse(b.Parent.MainFrm, visualstyle);
							}
							b.BookObj.UpdateRptSpan(i, visualstyle, RSSpans.Get("RTC_DataType").intValue(), RSSpans.Get("RTC_Length").intValue(), RSSpans.Get("RTC_Scale").intValue(), flags, setmask, RSSpans.Get("RTC_SpanTooltip").stringValue(), RSSpans.Get("RTC_SpanValue").stringValue(), RSSpans.Get("RTC_StretchMode").intValue());
							b.BookObj.set_SpanBackgroundColor(i, RSSpans.Get("RTC_BackColor").intValue());
							b.BookObj.set_SpanForegroundColor(i, RSSpans.Get("RTC_ForeColor").intValue());
							b.BookObj.set_SpanMask(i, RSSpans.Get("RTC_Mask").stringValue());
							b.BookObj.set_SpanWatermark(i, RSSpans.Get("RTC_Watermark").stringValue());
							b.BookObj.set_SpanFontModifiers(i, RSSpans.Get("RTC_FontMod").stringValue());
						}
						else if (itype == 4) //Report
						{
							//Report related
							if (! Parent.SearchObject(RSReports, b.BookObj.GetRTCGuid(i)))
							{
								continue;
							}
							// Report flags use bits 65536, 131072 and 262144; setmask 458752 is
							// their sum.
							int flags, setmask;
							flags = 0;
							flags |= RSReports.Get("RTC_HideIfEmpty").stringValue().Equals("Y")?65536:0;
							flags |= RSReports.Get("RTC_Visible").stringValue().Equals("Y")?131072:0;
							flags |= RSReports.Get("RTC_AnyPage").stringValue().Equals("Y")?262144:0;
							setmask = 458752;
							b.BookObj.UpdateReport(i, flags, setmask);
						}
						else if (itype == 5) // Section
						{
							//Section related
							if (! Parent.SearchObject(RSSections, b.BookObj.GetRTCGuid(i)))
							{
								continue;
							}
							// Section flags take the eleven bits from 65536 to 67108864, the same
							// range as boxes, so setmask 134152192 again covers exactly these
							// bits.
							int flags, setmask, visualstyle;
							flags = 0;
							flags |= RSSections.Get("RTC_Visible").stringValue().Equals("Y")?65536:0;
							flags |= RSSections.Get("RTC_NewPageAfter").stringValue().Equals("Y")?131072:0;
							flags |= RSSections.Get("RTC_NewPageBefore").stringValue().Equals("Y")?262144:0;
							flags |= RSSections.Get("RTC_KeepTogether").stringValue().Equals("Y")?524288:0;
							flags |= RSSections.Get("RTC_KeepWithNext").stringValue().Equals("Y")?1048576:0;
							flags |= RSSections.Get("RTC_HideIfEmpty").stringValue().Equals("Y")?2097152:0;
							flags |= RSSections.Get("RTC_VerticalColumns").stringValue().Equals("Y")?4194304:0;
							flags |= RSSections.Get("RTC_ShowChildren").stringValue().Equals("Y")?8388608:0;
							flags |= RSSections.Get("RTC_Overlay").stringValue().Equals("Y")?16777216:0;
							flags |= RSSections.Get("RTC_Showonnewpage").stringValue().Equals("Y")?33554432:0;
							flags |= RSSections.Get("RTC_Showatboxbottom").stringValue().Equals("Y")?67108864:0;
							setmask = 134152192;
							//
							// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, opposta rispetto al caso di estrazione vs per il client (!!!)
							//
							visualstyle = MainFrm.VisualStyleList.GetVS(RSSections.Get("RTC_VisualStyle").stringValue());
							if (b.Parent.MainFrm.CompOwner != null)
							{
								visualstyle = b.Parent.MainFrm.VisualStyleList.GetTrueIdxInverse(b.Parent.MainFrm, visualstyle);
							}
							b.BookObj.UpdateSection(i, RSSections.Get("RTC_Height").intValue(), RSSections.Get("RTC_NumCol").intValue(), RSSections.Get("RTC_ColSpace").intValue(), visualstyle, flags, setmask);
						}
					}
				}
			}
			catch (System.Exception e)
			{
			}
		}
		
		/*
		 * Configura un buttonbar (fusione fra frame e barra dei bottoni con proprietà di 
		 * visibilità, collasso, verticalità presa da RTC in base al guid  
		 */
		public virtual void ConfigureButtonBar(WebForm f, OButBar p, WebEntryPoint MainFrm)
		{
			/*	Quick reference to the output data from RTCData.RSButtonBars
			 * 
			 *  RTC_Height 			(intero) 	 
			 *  RTC_Width			(intero)
			 *  RTC_Collpased 		(Y/N)  
			 *  RTC_Visible 		(Y/N)
			 */
			try
			{
				// The frame is configured with f.Frames[p.FrIndex] without checking for -1, unlike
				// books, graphs and panels.
				if (Parent.SearchObject(RSButtonBars, p.iGuid))
				{
					ConfigureFrame(f.Frames[p.FrIndex], RSButtonBars);
					p.Collapsed = RSButtonBars.Get("RTC_Collapsed").stringValue().Equals("Y");
					p.Visible = RSButtonBars.Get("RTC_Visible").stringValue().Equals("Y");
					// The orientation comes from the design size: for example width 30 and height
					// 200 gives a vertical bar, while equal sides give a horizontal one.
					p.Vertical = RSButtonBars.Get("RTC_Width").intValue() < RSButtonBars.Get("RTC_Height").intValue();
				}
			}
			catch (System.Exception e)
			{
			}
		} //eof ConfigureButtonBar()
		
		/*
		*  Configura un grafico (fusione fra frame e grafico vero e proprio) con proprietà di visibilità, collasso, numero di colonne, 
		*  di titolo,  tipo grafico, nomi assi, legenda, stile visuale,assi grafici visibili/invisibili, hyperlink e visibilità.
		*/
		public virtual void ConfigureGraph(WebForm f, AGraph p, WebEntryPoint MainFrm)
		{
			/*	Quick reference to the output data from RTCData.RSGraphs
			 * 
			 *  RTC_Collapsed 		(Y/N)  
			 *  RTC_NumColumns		(intero) 
			 *  RTC_Description 	(testo)	
			 *  RTC_GraphType		(intero)
			 *  RTC_NameX 			(testo)	
			 *  RTC_NameY 			(testo)	
			 *  RTC_LegType			(intero)	
			 *  RTC_VStyle 			(testo)	
			 *  RTC_XAxis 			(Y/N) 	
			 *  RTC_YAxis 			(Y/N) 	
			 *  RTC_XGrid 			(Y/N) 	
			 *  RTC_YGrid 			(Y/N) 	
			 *  RTC_Active 			(Y/N) 
			 *  RTC_Visible 		(Y/N) 	
			 */
			try
			{
				// Graph settings are applied only when a row matches the graph's guid; a missing
				// row leaves the graph untouched.
				if (Parent.SearchObject(RSGraphs, p.iGuid))
				{
					if (p.FrIndex != - 1)
					{
						ConfigureFrame(f.Frames[p.FrIndex], RSGraphs);
					}
					p.Collapsed = RSGraphs.Get("RTC_Collapsed").stringValue().Equals("Y");
					p.set_NumSeries(RSGraphs.Get("RTC_NumColumns").intValue());
					p.set_Title(RSGraphs.Get("RTC_Description").stringValue());
					p.set_ChartType(RSGraphs.Get("RTC_GraphType").intValue());
					p.set_LabelAxisX(RSGraphs.Get("RTC_NameX").stringValue());
					p.set_LabelAxisY(RSGraphs.Get("RTC_NameY").stringValue());
					p.set_Legenda(RSGraphs.Get("RTC_LegType").intValue());
					// An empty style name keeps the chart's current style. After mapping, only a
					// positive index is applied, so 0 or a negative result also keeps it.
					if (RSGraphs.Get("RTC_VStyle").stringValue().Length > 0)
					{
						int vs = MainFrm.VisualStyleList.GetVS(RSGraphs.Get("RTC_VStyle").stringValue());
						//
						// aggiornamento del visualStyle futuro dopo rgenerazione appserver
						//
						// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, 
						//       opposta rispetto al caso di estrazione vs per il client (!!!)
						//
						if (p.Parent.MainFrm.CompOwner != null)
						{
							vs = p.Parent.MainFrm.VisualStyleList.GetTrueIdxInverse(p.Parent.MainFrm, vs);
						}
						if (vs > 0)
						{
							p.set_VisualStyleChart(vs);
						}
					}
					p.set_AxisXVisible(RSGraphs.Get("RTC_XAxis").stringValue().Equals("Y"));
					p.set_AxisYVisible(RSGraphs.Get("RTC_YAxis").stringValue().Equals("Y"));
					p.set_GridXVisible(RSGraphs.Get("RTC_XGrid").stringValue().Equals("Y"));
					p.set_GridYVisible(RSGraphs.Get("RTC_YGrid").stringValue().Equals("Y"));
					p.set_Hyperlink(RSGraphs.Get("RTC_Active").stringValue().Equals("Y"), true);
					p.Visible = RSGraphs.Get("RTC_Visible").stringValue().Equals("Y");
				}
			}
			catch (System.Exception e)
			{
			}
		} //eof ConfigureGraph()
		
		/*
		*  Configura un albero (fusione fra frame e albero) con proprietà di visibilità, 
		*  collasso, attivazione, configurazione drag e drop 
		*/
		public virtual void ConfigureTree(WebForm f, ATree p, WebEntryPoint MainFrm)
		{
			/*	Quick reference to the output data from RTCData.RSTrees
			 * 
			 *  RTC_Visible 		(Y/N) 	
			 *  RTC_Collapsed 		(Y/N) 
			 *  RTC_Width 			(intero) 
			 *  RTC_Height 			(intero) 
			 *  RTC_Active 			(Y/N) 
			 *  RTC_CanDrag 		(Y/N) 
			 *  RTC_CanDrop 		(Y/N) 
			 */
			try
			{
				// Tree-level settings depend on finding the tree row, but the item loop below runs
				// either way.
				if (Parent.SearchObject(RSTrees, p.iGuid))
				{
					ConfigureFrame(f.Frames[p.FrIndex], RSTrees);
					p.Visible = RSTrees.Get("RTC_Visible").stringValue().Equals("Y");
					p.set_Collapsed(RSTrees.Get("RTC_Collapsed").stringValue().Equals("Y"));
					if (RSTrees.Get("RTC_Width").intValue() > 0)
					{
						// The stored size includes the frame, so 8 is taken from the width and 24
						// from the height: a 200 by 300 design gives a 192 by 276 tree. Zero or
						// negative values leave the size unchanged.
						p.Width = RSTrees.Get("RTC_Width").intValue() - 8;
					}
					if (RSTrees.Get("RTC_Height").intValue() > 0)
					{
						p.Height = RSTrees.Get("RTC_Height").intValue() - 24;
					}
					p.set_IsActive(RSTrees.Get("RTC_Active").stringValue().Equals("Y"));
					p.set_CanDrag(RSTrees.Get("RTC_CanDrag").stringValue().Equals("Y"));
					p.set_CanDrop(RSTrees.Get("RTC_CanDrop").stringValue().Equals("Y"));
				}
				// Items start at index 1, so the entry at 0 is never looked up; each item with a
				// matching RSTreeItems row gets its image, name, tooltip and tooltip flag.
				for (int i = 1; i < p.ItemList.Length; i++)
				{
					if (Parent.SearchObject(RSTreeItems, p.GetItem(i).iGuid))
					{
					/*	Quick reference to the output data from RTCData.RSTreeItems
					*  RTC_Icon 			(testo) 	
					*  RTC_Name 			(testo) 	 
					*  RTC_Description 		(testo) 	 
					*  RTC_Tooltip 			(Y/N) 
					*/
						p.GetItem(i).Image = RSTreeItems.Get("RTC_Icon").stringValue();
						p.GetItem(i).Name = RSTreeItems.Get("RTC_Name").stringValue();
						p.GetItem(i).Tooltip = RSTreeItems.Get("RTC_Description").stringValue();
						p.GetItem(i).HasTooltip = RSTreeItems.Get("RTC_Tooltip").stringValue().Equals("Y");
					}
				}
			}
			catch (System.Exception e)
			{
			}
		} //eof ConfigureTree()
		
		/*
		*  Configura un layout a tabbed configurando frame (che gestisce caption ed iconina)
		* e layout a tabbed di testa in base a: posizione dei tab, visibilità, collasso, overlap autosizing, 
		*  attivazione tabbed vuoti, configurazione drag e drop 
		*/ 
		public virtual void ConfigureTabbed(WebForm f, OTabView p, WebEntryPoint MainFrm)
		{
			/*	Quick reference to the output data from RTCData.RSTabbeds
			 * 
			 *  RTC_Orientation 	(intero) 
			 *  RTC_Visible 		(Y/N) 
			 *  RTC_Collpased 		(Y/N) 	 
			 *  RTC_AutoSize 		(Y/N) 	
			 *  RTC_HiddenTabs		(Y/N) 
			 *  RTC_CanDrag 		(Y/N)	
			 *  RTC_CanDrop 		(Y/N)
			 */
			try
			{
				// Tab settings are copied only when a row matches the view's guid; the frame is
				// configured first, so ConfigureFrame's tab-header refresh reads the frame before
				// the view's own properties change.
				if (Parent.SearchObject(RSTabbeds, p.iGuid))
				{
					ConfigureFrame(f.Frames[p.FrIndex], RSTabbeds);
					
					// RTC_Orientation is copied as a raw integer into Placement without any
					// mapping.
					p.Placement = RSTabbeds.Get("RTC_Orientation").intValue();
					p.Visible = RSTabbeds.Get("RTC_Visible").stringValue().Equals("Y");
					p.Collapsed = RSTabbeds.Get("RTC_Collapsed").stringValue().Equals("Y");
					p.AutoSize = RSTabbeds.Get("RTC_AutoSize").stringValue().Equals("Y");
					p.HiddenTabs = RSTabbeds.Get("RTC_HiddenTabs").stringValue().Equals("Y");
					p.set_CanDrag(RSTabbeds.Get("RTC_CanDrag").stringValue().Equals("Y"));
					p.set_CanDrop(RSTabbeds.Get("RTC_CanDrop").stringValue().Equals("Y"));
				}
			}
			catch (System.Exception e)
			{
			}
		} //eof ConfigureTabbed()
		
		
		/*
		*  Configura un pannello (fusione fra frame, lista, form) con misure lista form, proprietà di visibilità, 
		*  collasso, permessi crud, reorder colonne, giornamento automatico di campi, stile visuale,
		*  submit application, autosalvataggio, liste dinamiche, informare sulle modifiche
		*/
		public virtual void ConfigurePanel(WebForm f, IDPanel p, WebEntryPoint MainFrm)
		{
			/*	Quick reference to the output data from RTCData.RSPanels
			 * 
			 *  RTC_Width 			(intero) 
			 *  RTC_Height 			(intero) 
			 *  RTC_ListDim1 		(intero) 
			 *  RTC_ListDim2 		(intero)
			 *  RTC_ListDim3 		(intero)	 
			 *  RTC_ListDim4 		(intero) 
			 *  RTC_ListDim5 		(intero) 
			 *  RTC_ListHResMode 	(intero) 
			 *  RTC_ListVResMode 	(intero)
			 *  RTC_InitStatus 		(intero)  
			 *  RTC_Icon 			(testo)
			 *  RTC_QBEForm 		(Y/N) 
			 *  RTC_ScrollRecords 	(Y/N) 
			 *  RTC_HasForm 		(Y/N) 
			 *  RTC_HasList 		(Y/N) 
			 *  RTC_StartForm		(Y/N) 
			 *  RTC_CanUpdate 		(Y/N) 
			 *  RTC_CanDelete 		(Y/N) 
			 *  RTC_CanInsert 		(Y/N)
			 *  RTC_CanSelect 		(Y/N) 
			 *  RTC_CanSort 		(Y/N)
			 *  RTC_AutoSave 		(Y/N)
			 *  RTC_Lockable 		(Y/N) 
			 *  RTC_Locked 			(Y/N) 
			 *  RTC_ShowInfoMessages(Y/N) 
			 *  RTC_ShowToolBar 	(Y/N) 
			 *  RTC_ShowStatusBar 	(Y/N) 
			 *  RTC_ShowRowSelector (Y/N) 
			 *  RTC_VStyle 			(testo) 
			 *  RTC_DynamicRows 	(intero) 
			 *  RTC_VariableHeight 	(Y/N) 
			 *  RTC_Visible 		(Y/N) 
			 *  RTC_Collapsed 		(Y/N) 
			 *  RTC_EnableMultiSel 	(Y/N) 
			 *  RTC_ShowMultiSel 	(Y/N) 
			 *  RTC_ConfDelete 		(Y/N) 
			 *  RTC_ReorderCols 	(Y/N) 
			 *  RTC_ResizeCols 		(Y/N) 
			 *  RTC_CanDrag 		(Y/N) 
			 *  RTC_CanDrop 		(Y/N) 
			 *  RTC_CanGroup 		(Y/N) 
			 *  RTC_ShowGroups 		(Y/N) 
			 *  RTC_ResOnlyVis 		(Y/N)
			 */
			try
			{
				// Panel-level settings come from the row for guid (-1, 0); fields, pages, groups
				// and the list width below are handled whether or not this row exists.
				if (Parent.SearchObject(RSPanels, p.GetRTCGuid(- 1, 0)))
				{
					if (p.FrIndex != - 1)
					{
						ConfigureFrame(f.Frames[p.FrIndex], RSPanels);
					}
					if (RSPanels.Get("RTC_Width").intValue() > 0)
					{
						// The panel size is the stored size minus the frame, 8 in width and 24 in
						// height: 400 by 300 becomes 392 by 276. It is applied only when the width
						// is positive.
						p.SetRect(- 2, 0, 0, 0, 0, RSPanels.Get("RTC_Width").intValue() - 8, RSPanels.Get("RTC_Height").intValue() - 24, 0, 0);
					}
					// List geometry is always applied: four dimensions plus horizontal and
					// vertical resize modes, then the header size taken from RTC_ListDim5.
					p.SetRect(- 1, 0, 0, RSPanels.Get("RTC_ListDim1").intValue(), RSPanels.Get("RTC_ListDim2").intValue(), RSPanels.Get("RTC_ListDim3").intValue(), RSPanels.Get("RTC_ListDim4").intValue(), RSPanels.Get("RTC_ListHResMode").intValue(), RSPanels.Get("RTC_ListVResMode").intValue());
					p.SetHeaderSize(- 1, 0, 0, RSPanels.Get("RTC_ListDim5").intValue());
					p.InitStatus = RSPanels.Get("RTC_InitStatus").intValue();
					if (RSPanels.Get("RTC_Icon").stringValue().Length > 0)
					{
						p.SetImage(- 1, 0, 0, RSPanels.Get("RTC_Icon").stringValue().Trim());
						// When the panel's frame sits inside a tabbed view, the tab entry at the
						// frame's TabIdx takes the panel image just set, so the tab shows the same
						// icon.
						if (p.Parent != null && p.FrIndex != - 1 && p.Parent.Frames[p.FrIndex].InTabbed && p.Parent.Frames[p.Parent.Frames[p.FrIndex].TabIdx] != null)
						{
							OTabView pt = (OTabView) p.Parent.Frames[p.Parent.Frames[p.FrIndex].TabIdx].Content;
							ATab patt = pt.ItemList[p.Parent.Frames[p.FrIndex].TabIdx];
							patt.Image = p.iImage;
							patt.RD3Change(1);
						}
					}
					// Each call passes the same single bit as value and mask, so it sets or clears
					// just that bit. The HasForm (262144) and HasList (524288) bits set here are
					// read again by the field visibility check further down, so this block must
					// run before the field loop.
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_QBEForm").stringValue().Equals("Y")?65536:0, 65536);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_ScrollRecords").stringValue().Equals("Y")?131072:0, 131072);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_HasForm").stringValue().Equals("Y")?262144:0, 262144);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_HasList").stringValue().Equals("Y")?524288:0, 524288);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_StartForm").stringValue().Equals("Y")?1048576:0, 1048576);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_CanUpdate").stringValue().Equals("Y")?2097152:0, 2097152);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_CanDelete").stringValue().Equals("Y")?4194304:0, 4194304);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_CanInsert").stringValue().Equals("Y")?8388608:0, 8388608);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_CanSelect").stringValue().Equals("Y")?16777216:0, 16777216);
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_CanSort").stringValue().Equals("Y")?8192:0, 8192);
					
					
					p.SetFlags(- 1, 0, RSPanels.Get("RTC_AutoSave").stringValue().Equals("Y")?33554432:0, 33554432);
					
					// These three settings are applied only when their column is non-empty; an
					// empty value keeps the panel's current setting.
					if (RSPanels.Get("RTC_Lockable").stringValue().Length > 0)
					{
						p.Lockable = RSPanels.Get("RTC_Lockable").stringValue().Equals("Y");
					}
					if (RSPanels.Get("RTC_Locked").stringValue().Length > 0)
					{
						p.iLocked = RSPanels.Get("RTC_Locked").stringValue().Equals("Y");
					}
					if (RSPanels.Get("RTC_ShowInfoMessages").stringValue().Length > 0)
					{
						p.ShowInfoMessages = RSPanels.Get("RTC_ShowInfoMessages").stringValue().Equals("Y");
					}
					p.ShowToolbar = RSPanels.Get("RTC_ShowToolBar").stringValue().Equals("Y");
					p.ShowStatusbar = RSPanels.Get("RTC_ShowStatusBar").stringValue().Equals("Y");
					p.ShowRowSelector = RSPanels.Get("RTC_ShowRowSelector").stringValue().Equals("Y");

					if (RSPanels.Get("RTC_DynamicRows").stringValue().Length > 0)
					{
						p.SetDynRows(RSPanels.Get("RTC_DynamicRows").intValue(), RSPanels.Get("RTC_VariableHeight").stringValue().Equals("Y"));
					}
					// Enabled is an integer here: "Y" gives 1 and any other value gives 0.
					p.Enabled = RSPanels.Get("RTC_Enabled").stringValue().Equals("Y")?1:0;
					p.Visible = RSPanels.Get("RTC_Visible").stringValue().Equals("Y");
					p.Collapsed = RSPanels.Get("RTC_Collapsed").stringValue().Equals("Y");
					// The visibility just read is copied into bit 2 of the panel flags as well, so
					// the property and the flag agree.
					p.SetFlags(- 1, 0, p.Visible?2:0, 2);
					if (RSPanels.Get("RTC_EnableMultiSel").stringValue().Length > 0)
					{
						p.iEnableMultipleSel = RSPanels.Get("RTC_EnableMultiSel").stringValue().Equals("Y");
					}
					if (RSPanels.Get("RTC_ShowMultiSel").stringValue().Length > 0)
					{
						p.iShowMultipleSel = RSPanels.Get("RTC_ShowMultiSel").stringValue().Equals("Y");
					}
					if (RSPanels.Get("RTC_ConfDelete").stringValue().Length > 0)
					{
						p.ConfirmDelete = RSPanels.Get("RTC_ConfDelete").stringValue().Equals("Y");
					}
					// The same style mapping as graphs: an empty name or a resulting index of 0 or
					// less leaves the panel style unchanged.
					if (RSPanels.Get("RTC_VStyle").stringValue().Length > 0)
					{
						int vs = MainFrm.VisualStyleList.GetVS(RSPanels.Get("RTC_VStyle").stringValue());
						//
						// aggiornamento del visualStyle futuro dopo rgenerazione appserver
						//
						// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, 
						//       opposta rispetto al caso di estrazione vs per il client (!!!)
						//
						if (p.Parent.MainFrm.CompOwner != null)
						{
							vs = p.Parent.MainFrm.VisualStyleList.GetTrueIdxInverse(p.Parent.MainFrm, vs);
						}
						if (vs > 0)
						{
							p.set_VisualStyle(- 1, 0, vs);
						}
					}
               p.set_CanReorderColumn(RSPanels.Get("RTC_ReorderCols").stringValue().Equals("Y"));
               p.set_CanResizeColumn(RSPanels.Get("RTC_ResizeCols").stringValue().Equals("Y"));
					p.set_CanDrag(RSPanels.Get("RTC_CanDrag").stringValue().Equals("Y"));
					p.set_CanDrop(RSPanels.Get("RTC_CanDrop").stringValue().Equals("Y"));
               // Grouping and group display are updated only when the stored value differs from
               // the current one, so their setters are not called needlessly.
               if (p.iEnabledGrouping != RSPanels.Get("RTC_CanGroup").stringValue().Equals("Y"))
               {
                  p.set_GroupingEnabled(RSPanels.Get("RTC_CanGroup").stringValue().Equals("Y"));
               }
               if (p.iShowGroups != RSPanels.Get("RTC_ShowGroups").stringValue().Equals("Y"))
               {
                  p.set_ShowGroups(RSPanels.Get("RTC_ShowGroups").stringValue().Equals("Y"));
               }
					p.ResOnlyVisFlds = RSPanels.Get("RTC_ResOnlyVis").stringValue().Equals("Y");
				}
				
				//
				// Campi ...
				//
				for (int i = 0; i < p.UFields(); i++)
				{
					if (Parent.SearchObject(RSPanelFields, p.GetRTCGuid(2, i)))
					{
						//
						// Campi visibili nel client
						//
						if (p.bFields(i).IdxPanel == - 1 && RSPanelFields.Get("RTC_MaxAutoShow").intValue() != - 1)
						{
							p.set_Header(2, i, RSPanelFields.Get("RTC_Description").stringValue());
						}
						else
						{
							p.set_Header(2, i, RSPanelFields.Get("RTC_Name").stringValue());
							p.set_ToolTip(2, i, RSPanelFields.Get("RTC_Description").stringValue());
						}
						p.SetAbbrHeader(2, i, 0, RSPanelFields.Get("RTC_ListHeader").stringValue());
						p.SetAbbrHeader(2, i, 1, RSPanelFields.Get("RTC_FormHeader").stringValue());
						p.bFields(i).DataType = RSPanelFields.Get("RTC_DataType").intValue();
						p.bFields(i).MaxLength = RSPanelFields.Get("RTC_Length").intValue();
						p.bFields(i).vScale = RSPanelFields.Get("RTC_Scale").intValue();
						p.SetImage(2, i, 0, RSPanelFields.Get("RTC_Icon").stringValue(), p.bFields(i).UseHilight);
						//
						// Nota: su Grid per le dim verticali non si considera la dim del titolo perch'e non c'e'
						//
						int pos1 = RSPanelFields.Get("RTC_Pos1").intValue();
						int pos2 = RSPanelFields.Get("RTC_Pos2").intValue();
						int dim1 = RSPanelFields.Get("RTC_Dim1").intValue();
						int dim2 = RSPanelFields.Get("RTC_Dim2").intValue();
						int dh;
						// When the field already has both bits 131072 and 65536 in its current
						// flags, its list header height is forced to 0 and no offset is applied.
						if ( (p.bFields(i).Flags & 131072) != 0 && (p.bFields(i).Flags & 65536) != 0)
						{
							dh = 0;
						}
						else
						{
							// With RTC_HdrHL "Y" the header takes dh plus 4 units from the cell.
							// Example with dh 20, pos1 10 and dim1 100: horizontal gives pos1 34
							// and dim1 76. If RTC_HdrVL is also "Y", pos2 and dim2 shift by 24
							// instead.
							dh = RSPanelFields.Get("RTC_Dim3").intValue();
							if (RSPanelFields.Get("RTC_HdrHL").stringValue().Equals("Y"))
							{
								// header orizzontale
								if (RSPanelFields.Get("RTC_HdrVL").stringValue().Equals("Y"))
								{
									// vertic
									pos2 += dh + 4;
									dim2 -= dh + 4;
								}
								else
								{
									// horiz
									pos1 += dh + 4;
									dim1 -= dh + 4;
								}
							}
						}
						p.SetRect(2, i, 0, pos1, pos2, dim1, dim2, RSPanelFields.Get("RTC_HResMode1").intValue(), RSPanelFields.Get("RTC_VResMode1").intValue());
						p.SetHeaderSize(2, i, 0, dh);
						//
						// Nota: su Form per le dim verticali si aggiunge la dim del titolo perch'e' c'e'
						//
						pos1 = RSPanelFields.Get("RTC_Pos3").intValue();
						pos2 = RSPanelFields.Get("RTC_Pos4").intValue();
						dim1 = RSPanelFields.Get("RTC_Dim4").intValue();
						dim2 = RSPanelFields.Get("RTC_Dim5").intValue();
						dh = RSPanelFields.Get("RTC_Dim6").intValue();
						if (RSPanelFields.Get("RTC_HdrHF").stringValue().Equals("Y"))
						{
							// header orizzontale
							if (RSPanelFields.Get("RTC_HdrVF").stringValue().Equals("Y"))
							{
								// vertval
								pos2 += dh + 4;
								dim2 -= dh + 4;
							}
							else
							{
								// horiz
								pos1 += dh + 4;
								dim1 -= dh + 4;
							}
						}
						p.SetRect(2, i, 1, pos1, pos2, dim1, dim2, RSPanelFields.Get("RTC_HResMode2").intValue(), RSPanelFields.Get("RTC_VResMode2").intValue());
						p.SetHeaderSize(2, i, 1, dh);
						//
						// RTC_Visible
						//
						bool vis = RSPanelFields.Get("RTC_Visible").stringValue().Equals("Y");
						// A field marked visible is kept visible only if it can show somewhere: it
						// is in the form and the panel has its form bit 262144, or it is in the
						// list ("Y" or "L") and the panel has its list bit 524288.
						if (vis)
						{
							bool fm = RSPanelFields.Get("RTC_InForm").stringValue().Equals("Y") && (p.Flags & 262144) != 0;
							bool gr = (RSPanelFields.Get("RTC_InList").stringValue().Equals("Y") || RSPanelFields.Get("RTC_InList").stringValue().Equals("L")) && (p.Flags & 524288) != 0;
							if (!fm && !gr)
							{
								vis = false;
							}
						}
						p.SetFlags(2, i, vis?2:0, 2);
						p.SetFlags(2, i, RSPanelFields.Get("RTC_Enabled").stringValue().Equals("Y")?1:0, 1);
						//
						// Escamotage per conservare questo flag al vecchio modo
						//
						p.SetFlags(2, i, RSPanelFields.Get("RTC_Vertical").stringValue().Equals("Y")?4:0, 4);
						// Bit 262144 marks the field as placed in the form, and bit 131072 as
						// placed in the list for either "Y" or "L". Only "L" also sets 65536; "Y"
						// leaves that bit as it was.
						p.SetFlags(2, i, RSPanelFields.Get("RTC_InForm").stringValue().Equals("Y")?262144:0, 262144);
						p.SetFlags(2, i, RSPanelFields.Get("RTC_InList").stringValue().Equals("Y") || RSPanelFields.Get("RTC_InList").stringValue().Equals("L")?131072:0, 131072);
						//
						// varianti di ListedFlag
						//
						if (RSPanelFields.Get("RTC_InList").stringValue().Equals("L"))
						{
							p.SetFlags(2, i, 65536, 65536);
						}
						p.SetFlags(2, i, RSPanelFields.Get("RTC_HdrVF").stringValue().Equals("Y")?4194304:0, 4194304);
						p.SetFlags(2, i, RSPanelFields.Get("RTC_HdrVL").stringValue().Equals("Y")?2097152:0, 2097152);
						p.SetFlags(2, i, RSPanelFields.Get("RTC_HdrHF").stringValue().Equals("Y")?1048576:0, 1048576);
						p.SetFlags(2, i, RSPanelFields.Get("RTC_HdrHL").stringValue().Equals("Y")?524288:0, 524288);
						p.SetFlags(2, i, RSPanelFields.Get("RTC_IsOptional").stringValue().Equals("Y")?16384:0, 16384);
						p.SetFlags(2, i, RSPanelFields.Get("RTC_NoActDis").stringValue().Equals("Y")?16777216:0, 16777216);
						// Bit 65536 is kept only together with 131072: a field that is not in the
						// list loses 65536 even if it was set earlier.
						if ( (p.Fields[i].Flags & 131072) == 0 && (p.Fields[i].Flags & 65536) != 0)
						{
							p.SetFlags(2, i, 0, 65536);
						}
						//
						// visual style
						//
						if (RSPanelFields.Get("RTC_VStyle").stringValue().Length > 0)
						{
							int vs = MainFrm.VisualStyleList.GetVS(RSPanelFields.Get("RTC_VStyle").stringValue());
							//
							// aggiornamento del visualStyle futuro dopo rgenerazione appserver
							//
							// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, 
							//       opposta rispetto al caso di estrazione vs per il client (!!!)
							//
							if (p.Parent.MainFrm.CompOwner != null)
							{
								vs = p.Parent.MainFrm.VisualStyleList.GetTrueIdxInverse(p.Parent.MainFrm, vs);
							}
							if (vs > 0)
							{
								p.set_VisualStyle(2, i, vs);
							}
						}
						p.SetFieldActive(i, RSPanelFields.Get("RTC_IsActive").stringValue().Equals("Y"));
						//
						// Blobsize
						//
						if (p.Fields[i].DataType == 10)
						{
							p.SetFieldBlobSize(i, RSPanelFields.Get("RTC_MaxAutoShow").intValue(), RSPanelFields.Get("RTC_MaxUpload").intValue(), true);
						}
						// Advanced tab ordering is switched on by the first field that has either
						// order different from -1. Orders are then stored only for field 0 or
						// fields placed in the form or the list, and are capped at the field
						// count: with 12 fields, an order of 50 becomes 12.
						if (RSPanelFields.Get("RTC_TabOrder1").intValue() != - 1 || RSPanelFields.Get("RTC_TabOrder2").intValue() != - 1)
						{
							if (!p.IsAdvTabOrderEnabled())
							{
								p.InitTabOrder();
							}
							if (i == 0 || (p.Fields[i].Flags & 262144) != 0 || (p.Fields[i].Flags & 131072) != 0)
							{
								int t1 = RSPanelFields.Get("RTC_TabOrder1").intValue();
								if (t1 > p.UFields())
								{
									t1 = p.UFields();
								}
								int t2 = RSPanelFields.Get("RTC_TabOrder2").intValue();
								if (t2 > p.UFields())
								{
									t2 = p.UFields();
								}
								// The first order goes to slot 1 and the second to slot 0.
								p.SetTabOrder(i, t1, 1);
								p.SetTabOrder(i, t2, 0);
							}
						}
						// Each visual-flag bit (1, 2, 4, 8 and 16, then 4096 and 8192 at the end)
						// is set or cleared from one Y/N column.
						p.Fields[i].set_VisualFlag(1, RSPanelFields.Get("RTC_CanSort").stringValue().Equals("Y"));
						p.Fields[i].set_VisualFlag(2, RSPanelFields.Get("RTC_AutoGroup").stringValue().Equals("Y"));
						p.Fields[i].set_VisualFlag(4, RSPanelFields.Get("RTC_OnEachKey").stringValue().Equals("Y"));
						p.Fields[i].set_VisualFlag(8, RSPanelFields.Get("RTC_OnlyIcon").stringValue().Equals("Y"));
						p.Fields[i].set_VisualFlag(16, RSPanelFields.Get("RTC_ShowAct").stringValue().Equals("Y"));
						// A stored colour of -1 is stored as -2, and alignment 1 is stored as -1;
						// every other value is copied unchanged.
						p.Fields[i].BackColor = RSPanelFields.Get("RTC_BackColor").intValue() == - 1? - 2: RSPanelFields.Get("RTC_BackColor").intValue();
						p.Fields[i].ForeColor = RSPanelFields.Get("RTC_ForeColor").intValue() == - 1? - 2: RSPanelFields.Get("RTC_ForeColor").intValue();
						p.Fields[i].Alignment = RSPanelFields.Get("RTC_Align").intValue() == 1? - 1: RSPanelFields.Get("RTC_Align").intValue();
						p.Fields[i].Mask = RSPanelFields.Get("RTC_Mask").stringValue();
						p.Fields[i].FontMod = RSPanelFields.Get("RTC_FontMod").stringValue();
						p.Fields[i].iWaterMark = RSPanelFields.Get("RTC_Watermark").stringValue();
						p.Fields[i].ImageResMode = RSPanelFields.Get("RTC_ResImg").intValue();
               p.Fields[i].set_VisualFlag(8192, RSPanelFields.Get("RTC_Hidden").stringValue().Equals("Y"));
					     p.Fields[i].set_VisualFlag(4096, RSPanelFields.Get("RTC_CanHide").stringValue().Equals("Y"));
					}
				}
				//
				// Pagine ...
				//
				for (int i = 0; i < p.UPages(); i++)
				{
					if (Parent.SearchObject(RSPanelGroups, p.GetRTCGuid(0, i)))
					{
						p.set_Header(0, i, RSPanelGroups.Get("RTC_Name").stringValue());
						p.set_ToolTip(0, i, RSPanelGroups.Get("RTC_Description").stringValue());
						p.SetImage(0, i, 0, RSPanelGroups.Get("RTC_Icon").stringValue());
						p.SetFlags(0, i, RSPanelGroups.Get("RTC_Visible").stringValue().Equals("Y")?2:0, 2);
						p.SetFlags(0, i, RSPanelGroups.Get("RTC_Enabled").stringValue().Equals("Y")?1:0, 1);
						p.SetFlags(0, i, RSPanelGroups.Get("RTC_Vertical").stringValue().Equals("Y")?4:0, 4);
						if (RSPanelGroups.Get("RTC_VStyle").stringValue().Length > 0)
						{
							int vs = MainFrm.VisualStyleList.GetVS(RSPanelGroups.Get("RTC_VStyle").stringValue());
							//
							// aggiornamento del visualStyle futuro dopo rgenerazione appserver
							//
							// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, 
							//       opposta rispetto al caso di estrazione vs per il client (!!!)
							//
							if (p.Parent.MainFrm.CompOwner != null)
							{
								vs = MainFrm.VisualStyleList.GetTrueIdxInverse(p.Parent.MainFrm, vs);
							}
							if (vs > 0)
							{
								p.set_VisualStyle(0, i, vs);
							}
						}
					}
				}
				// Groups (kind 1) also get separate horizontal and vertical header positions and
				// their collapsible and collapsed state, written straight to p.Groups[i].
				for (int i = 0; i < p.UGroups(); i++)
				{
					if (Parent.SearchObject(RSPanelGroups, p.GetRTCGuid(1, i)))
					{
						p.set_Header(1, i, RSPanelGroups.Get("RTC_Name").stringValue());
						p.set_ToolTip(1, i, RSPanelGroups.Get("RTC_Description").stringValue());
						p.SetImage(1, i, 0, RSPanelGroups.Get("RTC_Icon").stringValue());
						//
						// Nota: per i panelgroups le dim orizzontali sono diverse da quelle verticali
						//
						p.SetHeaderPos(1, i, 0, RSPanelGroups.Get("RTC_HdrPos1").intValue());
						p.SetHeaderPos(1, i, 1, RSPanelGroups.Get("RTC_HdrPos2").intValue());
						p.SetFlags(1, i, RSPanelGroups.Get("RTC_Visible").stringValue().Equals("Y")?2:0, 2);
						p.SetFlags(1, i, RSPanelGroups.Get("RTC_Enabled").stringValue().Equals("Y")?1:0, 1);
						p.SetFlags(1, i, RSPanelGroups.Get("RTC_Vertical").stringValue().Equals("Y")?4:0, 4);
						if (RSPanelGroups.Get("RTC_VStyle").stringValue().Length > 0)
						{
							int vs = MainFrm.VisualStyleList.GetVS(RSPanelGroups.Get("RTC_VStyle").stringValue());
							//
							// aggiornamento del visualStyle futuro dopo rgenerazione appserver
							//
							// Nota: dovendo clonare il visualstyle si usa la GetTrueIdxInverse, 
							//       opposta rispetto al caso di estrazione vs per il client (!!!)
							//
							if (p.Parent.MainFrm.CompOwner != null)
							{
								vs = MainFrm.VisualStyleList.GetTrueIdxInverse(p.Parent.MainFrm, vs);
							}
							if (vs > 0)
							{
								p.set_VisualStyle(1, i, vs);
							}
						}
						p.Groups[i].Collapsible = RSPanelGroups.Get("RTC_CanCollapse").stringValue().Equals("Y");
						p.Groups[i].Collapsed = RSPanelGroups.Get("RTC_Collapsed").stringValue().Equals("Y");
					}
				}

				// The new list width counts only fields that have both bits 131072 and 65536, are
				// visible (bit 2), and are not in a hidden group. Fields on no page (Page -1) are
				// always added.
				int newLw = 0;
				for (int i = 0; i < p.UFields(); i++)
				{
					PField fld = p.Fields[i];
					if ( (fld.Flags & 131072) != 0 && (fld.Flags & 65536) != 0 && fld.Page == - 1)
					{
						bool fldInView = true;
						if (fld.Group != - 1 && (p.bGroups(fld.Group).Flags & 2) == 0)
						{
							fldInView = false;
						}
						if (fldInView && (fld.Flags & 2) == 0)
						{
							fldInView = false;
						}
						if (fldInView)
						{
							newLw += fld.ListWidth;
						}
					}
				}
				// Once all fields have been handled, the advanced tab order is checked, if an
				// earlier field enabled it.
				if (p.IsAdvTabOrderEnabled())
				{
					p.VerifyTabOrder();
				}

                // Only the widest visible page counts, since pages are shown one at a time.
                // Example: unpaged fields 100 plus 80, page 0 totalling 120, page 1 totalling 150
                // gives ListWidth 180 + 150 = 330.
                int maxpagelw = 0;
                for (int pg = 0; pg < p.UPages(); pg++)
                {
                    int pagelw = 0;
                    if ((p.bPages(pg).Flags & 2) != 0)
                    {
                        for (int i = 0; i < p.UFields(); i++)
                        {
                            PField fld = p.Fields[i];
                            if ((fld.Flags & 131072) != 0 && (fld.Flags & 65536) != 0 && fld.Page == pg)
                            {
                                bool fldInView = true;
                                if (fld.Group != -1 && (p.bGroups(fld.Group).Flags & 2) == 0)
                                {
                                    fldInView = false;
                                }
                                if (fldInView && (fld.Flags & 2) == 0)
                                {
                                    fldInView = false;
                                }
                                if (fldInView)
                                {
                                    pagelw += fld.ListWidth;
                                }
                            }
                        }
                        if (pagelw > maxpagelw)
                        {
                            maxpagelw = pagelw;
                        }
                    }
                }

                newLw += maxpagelw;

				p.ListWidth = newLw;

				// The panel is notified once, after all fields, pages and groups have been
				// updated; this runs even when the panel row was not found.
				p.RD3Change(21);
			}
			catch (System.Exception e)
			{
			}
		}
		
		/* Configura un subform ed eventualmente la sua form collegata in base a posizioni, form di riferimento */
		public virtual void ConfigureSubForm(WebForm f, ASubForm s, WebEntryPoint MainFrm)
		{
			/* Quick reference to the output data from RTCData.RSSubForms
			 * 
			 *  RTC_Name 			(testo) 		
			 *  RTC_Description 	(testo) 
			 *  RTC_Visible 		(Y/N) 	
			 *  RTC_Collapsed 		(Y/N) 
			 */
			try
			{
				// A sub-form belonging to another form cannot use these rowsets, so the engine
				// selects that form's data and configures the sub-form there, and this call
				// returns.
				if (! iGuid.Equals(s.Parent.RTCGuid))
				{
					Parent.SelectForm(s.Parent.RTCGuid);
					Parent.ConfigureSubForm(f, s);
					return ;
				}
				
				// Frame, visibility and collapsed state come from the sub-form row; the linked
				// form, if one exists, also takes the RTC_Name column as its caption.
				if (Parent.SearchObject(RSSubForms, s.iGuid))
				{
					ConfigureFrame(f.Frames[s.FrIndex], RSSubForms);
					s.set_Visible(RSSubForms.Get("RTC_Visible").stringValue().Equals("Y"));
					s.set_Collapsed(RSSubForms.Get("RTC_Collapsed").stringValue().Equals("Y"));
					
					// La sub_form ha una sua form collegata (esiste) 
					//
					if (s.pSubForm != null)
					{
						// The column object from Get is passed to set_Caption directly, without
						// calling stringValue, as ConfigureForm also does.
						s.pSubForm.set_Caption(RSSubForms.Get("RTC_Name"));
					}
				}
			}
			catch (System.Exception e)
			{

			}
		}  //eof ConfigureSubForm()
		
		/*
		* Configura un web form (non le subform)
		*/
		public virtual void  ConfigureForm(WebForm f, WebEntryPoint MainFrm)
		{
			try
			{
				// Form settings are read from the RSForm row whose key matches the form's guid;
				// with no match, the form is left unchanged.
				if (Parent.SearchObject(RSForm, f.RTCGuid))
				{
					f.set_Caption(RSForm.Get("RTC_Name"));
					if (RSForm.Get("RTC_Icon").stringValue().Length > 0)
					{
						f.set_Image(RSForm.Get("RTC_Icon").stringValue().Trim());
					}
					f.HelpFile = RSForm.Get("RTC_HelpFile").stringValue();
					//
					// La posizione RD3 del docking type e' diverso tra client e server !!!
					//
					f.DockType = RSForm.Get("RTC_Docking").intValue() != 1?RSForm.Get("RTC_Docking").intValue():0;
					f.DesignWidth = RSForm.Get("RTC_Dim1").intValue();
					f.DesignHeight = RSForm.Get("RTC_Dim2").intValue();
					f.ResModeW = RSForm.Get("RTC_ResMode1").intValue();
					f.ResModeH = RSForm.Get("RTC_ResMode2").intValue();
					// A border value of 1 leaves iBorderType unchanged; other values are shifted
					// down by one, so 3 becomes 2.
					if (RSForm.Get("RTC_Border").intValue() != 1)
					{
						f.iBorderType = RSForm.Get("RTC_Border").intValue() - 1;
					}
					//
					// Nota: manca "FormStatus" che uniformera' Minimized/Maximized/Normal
					//
					if (RSForm.Get("RTC_ToolPos").intValue() != 1)
					{
						f.ToolbarPosition = RSForm.Get("RTC_ToolPos").intValue() - 2;
					}
					// Each column controls one bit of iVisualFlags, from 1 up to 1024. Only an
					// explicit "N" clears a bit, using its complement (-2, -3, -5 and so on). Any
					// other value, including an empty one, sets it.
					if (RSForm.Get("RTC_HasCaption").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 2;
					}
					else
					{
						f.iVisualFlags |= 1;
					}
					if (RSForm.Get("RTC_Resizable").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 3;
					}
					else
					{
						f.iVisualFlags |= 2;
					}
					if (RSForm.Get("RTC_Moveable").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 5;
					}
					else
					{
						f.iVisualFlags |= 4;
					}
					if (RSForm.Get("RTC_MinBtn").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 9;
					}
					else
					{
						f.iVisualFlags |= 8;
					}
					if (RSForm.Get("RTC_MaxBtn").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 17;
					}
					else
					{
						f.iVisualFlags |= 16;
					}
					if (RSForm.Get("RTC_CloseBtn").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 33;
					}
					else
					{
						f.iVisualFlags |= 32;
					}
					if (RSForm.Get("RTC_ConfBtn").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 65;
					}
					else
					{
						f.iVisualFlags |= 64;
					}
					if (RSForm.Get("RTC_HelpBtn").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 129;
					}
					else
					{
						f.iVisualFlags |= 128;
					}
					if (RSForm.Get("RTC_DebugBtn").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 257;
					}
					else
					{
						f.iVisualFlags |= 256;
					}
					if (RSForm.Get("RTC_HasIcon").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 513;
					}
					else
					{
						f.iVisualFlags |= 512;
					}
					if (RSForm.Get("RTC_ShowMessages").stringValue().Equals("N"))
					{
						f.iVisualFlags &= - 1025;
					}
					else
					{
						f.iVisualFlags |= 1024;
					}
				}
			}
			catch (System.Exception e)
			{
			}
		}
		
		/// <summary>
		/// Only the panel-field rowset is replaced, using a new filter; the other rowsets keep what
		/// Load read. The new set is not rewound here, because Reset is what calls MoveFirst.
		/// </summary>
		internal void ReloadFields(string whereclause)
		{
			RSPanelFields = Parent.LoadRS("PanelFields", whereclause);
		}
		
	} //eof RTCData class
} //eof com.obrivia.ids namespace
