/*--------------------------------------------------------------------------*/
/* C BOOK OBJECT                                                      (IDRE) */
/*--------------------------------------------------------------------------*/
// This object represents the whole document computed by the printing engine.
// There are methods to convert units, to "fire" initialization of report's state and
// many other features used globally by the printing engine.

using com.obrivia.ids;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing;
using OComRectangle = System.Drawing.Rectangle;
using OComColor = System.Drawing.Color;


namespace com.obrivia.idre
{
	/// <summary>
	/// CBook keeps the Mastro, report and formatted-page lists of one book and produces pages from
	/// them. PrintPages picks a print engine for the destination, can run a pre-count pass first,
	/// and then loops over FormatPage. FormatPage returns a cached page or rebuilds forward from
	/// the nearest earlier cached page through CreateNextPage, where the top-level reports choose
	/// the next Mastro and fill the page. RefreshPages and Update drop cached pages when data
	/// changes; ProcessRequest, BoxActivated and BoxDrop handle client actions by repositioning
	/// data sources before firing events. Every event is wrapped by setting FormattingObj and
	/// FormattingType and clearing them afterwards, so GetFormattingObj and IsChildOfFormattingObj
	/// can resolve objects while handlers run.
	/// </summary>
	[Serializable]
	public sealed class CBook
	{
		internal string Name;
		/// <summary>
		/// Unit of measure: 1 stores lengths in hundredths of a millimetre; other values are
		/// treated as thousandths of an inch by the conversion methods below.
		/// </summary>
		internal int UM;
		/// <summary>
		/// Bit flags; bit 1048576 asks PrintPages to pre-count the whole book before the real pass.
		/// </summary>
		internal int Flags;
		internal IMDBObj IMDB;
		/// <summary>
		/// Box IDs arriving from the client carry the prefix "F" followed by this number;
		/// GetABoxByID strips it. It stays -1 until set.
		/// </summary>
		public int FrIndex;
		public object MainFrm;
		public DTTEngine DTTObj;
		/// <summary>
		/// Context object for event handlers. It is read according to FormattingType, is set only
		/// around an event and is reset to null afterwards.
		/// </summary>
		internal object FormattingObj;
		/// <summary>
		/// 0 means no context, 1 an ASectionState, 2 an APage, 3 or 4 an ASection.
		/// </summary>
		internal int FormattingType;
		/// <summary>
		/// The page CreateNextPage is building. GetSubForm includes it even though it is not yet
		/// stored in PagesList.
		/// </summary>
		internal APage FormattingPage;
		public CIDREObj Parent;
		/// <summary>
		/// Active print engine. PrintPages swaps in a temporary PDF or GDI engine for file and
		/// spooler output and puts this one back afterwards.
		/// </summary>
		internal CPEBase PE;
		/// <summary>
		/// Optional second engine that gets the same device code, the same pages and the same
		/// resets as PE.
		/// </summary>
		internal CPEBase MultiplePE;
		internal int PrintDestination;
		internal string OutputFileName;
		internal bool AutoOutFileName;
		internal string WebFileName;
		internal string PrinterName;
		internal bool IsPrinting;
		/// <summary>
		/// Highest page number formatted so far; TotalPagesNumberConf becomes true once formatting
		/// has reached the end of the book.
		/// </summary>
		internal int TotalPagesNumber;
		internal bool TotalPagesNumberConf;
		/// <summary>
		/// True during the pre-count pass, when pages are formatted only to learn the page total
		/// and are not shown.
		/// </summary>
		internal bool IsPrecounting;
		internal string Bookmark;
		internal int FixedWidth;
		internal int FixedHeight;
		/// <summary>
		/// Last range passed to the engine, after FromPage has been clamped and any cache window
		/// applied; -1 until the first print.
		/// </summary>
		internal int PrintingFromPage;
		internal int PrintingToPage;
		/// <summary>
		/// Source and destination boxes of the current drag-and-drop, reset at the start of every
		/// ProcessRequest.
		/// </summary>
		internal ARptBox DDSrcBox;
		internal ARptBox DDDstBox;
		/// <summary>
		/// Incremented by RefreshPages and Update. ProcessRequest compares it before and after
		/// firing an event to detect that the book was rebuilt inside a handler.
		/// </summary>
		internal int UpdateCount;
		internal bool AbortProcessReq;
		public int HtmlFontHStretch;

		//--CBook methods--------------

        public void SetMainFrm(IWebEntryPoint w)
        {
            // Must run before any tracing method, because nearly every method here dereferences
            // DTTObj.
            MainFrm = (object)w;
            DTTObj = w.getDTTObj();
        }

		/// <summary>
		/// Number of Mastro objects, wrapped as a long IDVariant.
		/// </summary>
		public IDVariant UMastro()
		{
			return new IDVariant((long) MastroList.Count);
		}

		/// <summary>
		/// Variant type 1 is read as a 0-based index into MastroList, and an out-of-range index
		/// gives null. Type 5 is read as a code and resolved through Parent.Code2IndexMap and
		/// FindObjByID. Any other type, or an unknown code, gives null.
		/// </summary>
		public CMastro bMastro(IDVariant IndexOrCode)
		{
			if (IndexOrCode.Type == 1)
			{
				if (IndexOrCode.intValue() >= 0 && IndexOrCode.intValue() < MastroList.Count)
				{
					CMastro tempRetVar = (CMastro) MastroList[IndexOrCode.intValue()];
					return tempRetVar;
				}
				return null;
			}
			else if (IndexOrCode.Type == 5 && Parent.Code2IndexMap.ContainsKey(IndexOrCode.stringValue()))
			{
                CMastro tempRetVar2 = (CMastro)Parent.FindObjByID(Parent.Code2IndexMap[IndexOrCode.stringValue()]);
				return tempRetVar2;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Number of reports, wrapped as a long IDVariant.
		/// </summary>
		public IDVariant UReport()
		{
			return new IDVariant((long) ReportsList.Count);
		}

		/// <summary>
		/// Same lookup as bMastro, applied to ReportsList: type 1 is an index, type 5 a code, and
		/// anything else gives null.
		/// </summary>
		public CReport bReport(IDVariant IndexOrCode)
		{
			if (IndexOrCode.Type == 1)
			{
				if (IndexOrCode.intValue() >= 0 && IndexOrCode.intValue() < ReportsList.Count)
				{
					CReport tempRetVar = (CReport) ReportsList[IndexOrCode.intValue()];
					return tempRetVar;
				}
				return null;
			}
			else if (IndexOrCode.Type == 5 && Parent.Code2IndexMap.ContainsKey(IndexOrCode.stringValue()))
			{
                CReport tempRetVar2 = (CReport)Parent.FindObjByID(Parent.Code2IndexMap[IndexOrCode.stringValue()]);
				return tempRetVar2;
			}
			else
			{
				return null;
			}
		}

		public void AddVerboseMsg(string ObjGuid, int ObjType, string ObjName, string ObjDescription)
		{
			// Supplies an empty IDVariant as the value of the message.
			AddVerboseMsg(ObjGuid, ObjType, ObjName, ObjDescription, new IDVariant(""));
		}

		public void AddVerboseMsg(string ObjGuid, int ObjType, string ObjName, string ObjDescription, object ObjValue)
		{
			// Logs at message level 4; callers check DTTObj.MsgLevel >= 4 before building the
			// text.
			DTTObj.AddMsg(4, ObjGuid, ObjType, ObjName, ObjDescription, ObjValue);
		}

		public string InternalUnitToString(int Value)
		{
			// Example: 1250 gives "12.50 mm" when UM is 1, and "1.25 inch" with any other UM. The
			// decimal separator follows the current culture.
			return ConvertFromInternalValue(Value).ToString("0.00") + (UM == 1?" mm":" inch");
		}

        public int GetPEDevice()
        {
            // Only the HTML control and the Windows spooler have their own engines here. Every
            // other destination, PDF included, maps to the screen engine, and PrintPages then
            // overrides the PDF case.
            switch (PrintDestination)
            {
                case (int)PrintDestinations.PD_HTMLControl:
                    return (int)PrintEngines.PE_HTML;
                case (int)PrintDestinations.PD_WindowsSpooler:
                    return (int)PrintEngines.PE_Sprinter;
                default:
                    return (int)PrintEngines.PE_Screen;
            }
        }

        //*--------------------------------------------------------------------------
        //* PrintPages
        //*-----------
        //* INPUT:
        //*     FromPage    First page to print (1 = first rendered page)
        //* RETURN:
        //*     TRUE if OK
        //*--------------------------------------------------------------------------
		public bool PrintPages(int FromPage)
		{
			// -1 as ToPage means print to the end of the book.
			return PrintPages(FromPage, -1);
		}

		public bool PrintPages(int FromPage, int ToPage)
		{
			bool Result;
			int TempToPage;
			IDVariant From = new IDVariant(0), To = new IDVariant(0);
			CPEBase oldPE = null;

			// Level-3 trace of the requested range; FromPage 1 or lower is reported as the
			// beginning.
			if (DTTObj.Level > 0)
			{
				DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 401, "CBook.PrintPages", "Book " + Name + ": Printing from " + ((FromPage <= 1)?"beginning":("page " + FromPage)) + " to " + ((ToPage == -1)?"end":("page " + ToPage)));
			}

			// Pre-count: a nested full pass with IsPrecounting set formats every page without
			// showing it and sets TotalPagesNumberConf at the end. This keeps the nested call from
			// pre-counting again. RefreshPages(1) then drops the pages, and because IsPrecounting
			// is still true at that point, the total it learned is kept.
			if ((Flags & 1048576) != 0 && !IsPrecounting && !TotalPagesNumberConf)
			{
				if (DTTObj.Level > 0)
				{
					DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 402, "CBook.PrintPages", "Book " + Name + ": Precount flag active -> start precounting...");
				}
				IsPrecounting = true;
				bool precountOk = PrintPages(1, -1);
				RefreshPages(1);
				IsPrecounting = false;
				if (!precountOk)
				{
					return false;
				}
				if (DTTObj.Level > 0)
				{
					DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 403, "CBook.PrintPages", "Book " + Name + ": Precount complete (Total Pages = " + TotalPagesNumber + ") -> Restart printing from " + ((FromPage <= 1)?"beginning":("page " + FromPage)) + " to " + ((ToPage == -1)?"end":("page " + ToPage)));
				}
			}
			Result = true;
			if (FromPage < 1)
			{
				FromPage = 1;
			}
			TempToPage = ToPage;
			// With a multi-page HTML cache, ToPage is the page the client asked for. It is
			// replaced by a window around that page, so FromPage is overwritten too. TempToPage
			// keeps the page asked for, so later pages of the window are formatted but not shown.
			if (CacheSize() != 1 && ToPage != - 1)
			{
				From = new IDVariant(0);
				To = new IDVariant(0);
				GetPageIntervals(ToPage, From, To);
				FromPage = From.intValue();
				ToPage = To.intValue();
			}
			PE.Device = GetPEDevice();

			if (MultiplePE != null)
			{
				MultiplePE.Device = GetPEDevice();
			}

			// PDF output swaps in a fresh CPEPDF engine. IsPrinting makes the end of the method
			// restore the old engine kept in oldPE.
			if (PrintDestination == (int)PrintDestinations.PD_PDFFile)
			{
				IsPrinting = true;
				oldPE = PE;
				oldPE.Device = (int) PrintEngines.PE_PDF;
				PE = new CPEPDF();
				((CPEBase) PE).Parent = this;
                if ((object)oldPE is CPEHTML)
				{
					PE.Device = (int) PrintEngines.PE_HTMLPDF;
					// An automatic name is not reused: it is cleared so that each PDF print gets a
					// new random file.
					if ((!OutputFileName.Equals("")) && (AutoOutFileName)) OutputFileName = "";
					if (OutputFileName.Length == 0)
					{
						AutoOutFileName = true;
						// Builds a name from 4 random bytes masked with Int32.MaxValue, so the
						// number is never negative. It retries until no file of that name exists
						// in the temp directory. WebFileName keeps the matching "temp/" path for
						// the web side.
						do
						{
							byte[] rnd = new byte[4];
							using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
							{
								rng.GetBytes(rnd);
							}
							string num = "PDF" + (BitConverter.ToInt32(rnd, 0) & System.Int32.MaxValue) + ".pdf";
							WebFileName = "temp/" + num;
							OutputFileName = GetTempDir() + Path.DirectorySeparatorChar + num;
						} while (File.Exists(OutputFileName));
						AddToTempFiles(OutputFileName);
						if (DTTObj.Level > 0)
						{
							DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 404, "CBook.PrintPages", "Book " + Name + ": Printing book to PDF using random file name");
							DTTObj.AddParameter("", "", "Output File Name", new IDVariant(OutputFileName));
						}
					}
					else if (DTTObj.Level > 0)
					{
						DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 405, "CBook.PrintPages", "Book " + Name + ": Printing book to PDF");
						DTTObj.AddParameter("", "", "Output File Name", new IDVariant(OutputFileName));
					}
				}
                else if ((object)oldPE is CPEGDI)
				{
					// When the previous engine was GDI, the PDF engine is told not to keep blobs
					// in files.
					PE.BlobInFile = false;
				}
				((CPEPDF) PE).PDFFileName = OutputFileName;
			}
			else if (PrintDestination == (int)PrintDestinations.PD_WindowsSpooler)
			{
				// Spooler output uses a temporary CPEGDI engine, which is also restored at the
				// end.
				IsPrinting = true;
				oldPE = PE;
				oldPE.Device = (int) PrintEngines.PE_PDF;
				PE = new CPEGDI(0);
				((CPEBase) PE).Parent = this;
				PE.Device = (int) PrintEngines.PE_Sprinter;
			}
			PrintingFromPage = FromPage;
			PrintingToPage = ToPage;
			// If the engine cannot start the document, nothing is formatted and the method returns
			// false.
			if (PE.StartDocument())
			{
				if (DTTObj.Level > 0)
				{
					DTTObj.AddWhile(Parent.GetRTCGuid(0), "Book " + Name + ".Print" + (IsPrecounting?" (pre-counting)":""), "");
				}
				// The trace engine's logged-loop count is raised to its maximum for the page loop
				// and restored right after it.
				int OldMaxLoopCycles = DTTObj.LoggedLoops;
				DTTObj.LoggedLoops = DTTObj.MaxLoopCycles;

                // pageNum is 1-based while FormatPage takes a 0-based index. Example: FromPage 3
                // and ToPage 4 with a cache of 1 format indexes 2 and 3, show both, and stop once
                // pageNum reaches 5.
                int pageNum = FromPage;
				APage pg = null;
				while (true)
				{
					// When tracing, CheckLoop can stop the loop early.
					if (DTTObj.Level > 0 && !DTTObj.CheckLoop(Parent.GetRTCGuid(0), pageNum - FromPage + 1))
					{
						break;
					}
					pg = FormatPage(pageNum - 1);
					if (pg != null)
					{
						int oldTotalPages = TotalPagesNumber;
						// The total only grows here, and the screen is told when it changes.
						TotalPagesNumber = Math.Max(TotalPagesNumber, pageNum);
						if (Parent!=null && Parent.ParentS!=null && oldTotalPages!=TotalPagesNumber) Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_TOTALPAGES);
						if (!IsPrecounting)
						{
							if (CacheSize() == 1 || pageNum <= TempToPage)
							{
								ShowPage(pg);
							}
						}
						pageNum++;
					}
					else
					{
						// A null page means no report has anything left to print, so the page
						// total is now final.
						TotalPagesNumberConf = true;
						if (Parent != null && Parent.ParentS != null) Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_LASTPAGE);
					}
					// With ToPage -1, only the end of the book stops the loop.
					if (ToPage != -1 && pageNum > ToPage) break;
					if (pg == null) break;
				}
				DTTObj.LoggedLoops = OldMaxLoopCycles;
				if (DTTObj.Level > 0)
				{
					DTTObj.EndWhile(Parent.GetRTCGuid(0), "Book " + Name, "", pageNum - FromPage);
				}
				PE.EndDocument();
			}
			else
			{
				Result = false;
				DTTObj.AddMsg(2, Parent.GetRTCGuid(0), 400, "CBook.PrintPages", "Book " + Name + ": Can't start the document");
			}

			// Puts back the engine that was replaced for PDF or spooler output.
			if (IsPrinting)
			{
				IsPrinting = false;
				PE = null;
				PE = oldPE;
			}
			return Result;
		}

		public void RefreshPages(int FromPage)
		{
			// -1 as ToPage means up to the last cached page.
			RefreshPages(FromPage, -1);
		}

		public void RefreshPages(int FromPage, int ToPage)
		{
			if (DTTObj.Level > 0)
			{
				DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 406, "CBook.RefreshPages", "Book " + Name + ": Deleting pages from " + ((FromPage <= 1)?"beginning":("page " + FromPage)) + " to " + ((ToPage == - 1)?"end":("page " + ToPage)));
			}
			UpdateCount++;
			if (FromPage < 1)
			{
				FromPage = 1;
			}
			// A ToPage past the list is clamped to its size. Example: 5 cached pages with FromPage
			// 4 empty indexes 3 and 4.
			if (ToPage == - 1 || ToPage > PagesList.Count)
			{
				ToPage = PagesList.Count;
			}

			for (int i = FromPage - 1; i < ToPage; i++)
			{
				// Slots are set to null instead of removed, so each index still equals the page
				// number minus 1.
				PagesList[i] = null;
			}
			// Skipped during pre-count so that the counted total survives. In the example above,
			// the scan finds index 2 filled, the total becomes 3, and TotalPagesNumberConf becomes
			// false.
			if (!IsPrecounting)
			{
				bool found = false;
				int oldTotPages = TotalPagesNumber;
                TotalPagesNumber = PagesList.Count;
                // Scans down from the end of the list. A null slot at the end means the last page is no
                // longer known to be final. TotalPagesNumber ends at the number of the last cached
                // page, and at 0 when no page is cached.
                while (TotalPagesNumber > 0)
                {
                    if (PagesList[TotalPagesNumber - 1] == null)
                    {
                        if (TotalPagesNumberConf && (Parent != null && Parent.ParentS != null))
                            Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_LASTPAGE);
                        TotalPagesNumberConf = false;
                    }
                    else
                    {
                        found = true;
                        break;
                    }
                    TotalPagesNumber--;
                }
                if (found == false)
                {
                    TotalPagesNumber = 0;
                }

				// The screen is told only when the total actually changed.
				if (Parent != null && Parent.ParentS != null && oldTotPages != TotalPagesNumber) Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_TOTALPAGES);
				
			}
			// Refreshing from the first page closes every open report data source, so that the
			// next formatting reopens them from the start.
			if (FromPage == 1)
			{
				for (int i = 0; i < ReportsList.Count; i++)
				{
					CReport Rpt = (CReport) ReportsList[i];
					if (Rpt.DSE.IsOpen())
					{
						Rpt.DSE.Close((Rpt.ParentBox != null));
					}
				}
			}

			// Both engines forget their state, and the screen drops its own page cache.
			PE.Reset();
			if (MultiplePE != null)
			{
				MultiplePE.Reset();
			}

			if (Parent != null && Parent.ParentS != null) Parent.ParentS.RD3ResetPageCache();
		}

		/// <summary>
		/// NumPage is 0-based. A cached page is returned as is. Otherwise formatting restarts from
		/// the nearest earlier cached page, or from nothing, and builds each page in between,
		/// because every page depends on the report states of the one before.
		/// </summary>
		public APage FormatPage(int NumPage)
		{
			APage Result;
			bool StartAlwaysFromBeginning;
			int FirstCachedPageFromBottom;

			if (DTTObj.MsgLevel >= 4)
			{
                this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 465, "CBook.FormatPage", "Book " + this.Name + ": Start formatting page " + (NumPage + 1));
			}
			if (NumPage <= PagesList.Count - 1 && PagesList[NumPage]!=null)
			{
				if (DTTObj.MsgLevel >= 4)
				{
                    this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 466, "CBook.FormatPage", "Book " + this.Name + ": Page " + (NumPage + 1) + " has been already printed. Retrieving it from cache");
				}
				return (APage) PagesList[NumPage];
			}
			if (NumPage != 0 && DTTObj.MsgLevel >= 4)
			{
				this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 467, "CBook.FormatPage", "Book " + Name + ": Page " + (NumPage + 1) + " was not printed before. Looking for a good starting point");
			}
			// Looking from where we could restart printing...
			FirstCachedPageFromBottom = Math.Min(NumPage, PagesList.Count - 1);
			// Ends at -1 when nothing at or below NumPage is cached; -1 means starting with no
			// previous page.
			for (; FirstCachedPageFromBottom >= 0; FirstCachedPageFromBottom--)
			{
				if (PagesList[FirstCachedPageFromBottom]!=null)
				{
					if (DTTObj.MsgLevel >= 4)
					{
                        this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 468, "CBook.FormatPage", "Book " + this.Name + ": Found page " + (FirstCachedPageFromBottom + 1) + " in cache: starting from here");
					}
					break;
				}
			}
			if (NumPage != 0 && FirstCachedPageFromBottom < 0 && DTTObj.MsgLevel >= 4)
			{
                this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 469, "CBook.FormatPage", "Book " + this.Name + ": Starting point not found -> start from beginning");
			}

			//---Bug 10148---
			//if for some reasons, during the formatting of a page, a managed object was loaded,
			//  it could cause a report, used by the page, to be no more able to go backward
			//We check if at least one report as a parent box and can't be skipped
			StartAlwaysFromBeginning = false;
			// When a nested report sits in a box and section that both lack flag 524288,
			// intermediate pages are kept instead of freed. This applies only to printer and
			// HTML-control output.
			if (PrintDestination == (int)PrintDestinations.PD_Printer || PrintDestination == (int)PrintDestinations.PD_HTMLControl)
			{
				for (int i = 0; i < ReportsList.Count; i++)
				{
					CReport RTemp = (CReport) ReportsList[i];
					if (RTemp.ParentBox != null && !RTemp.ParentBox.GetFlag(524288) && RTemp.ParentBox.PSection != null && !RTemp.ParentBox.PSection.GetFlag(524288))
					{
						StartAlwaysFromBeginning = true;
						break;
					}
				}
			}

			if (NumPage >= PagesList.Count)
			{
				// Grows the list so that slot NumPage exists before pages are stored into it.
				IDREGlb.SetArraySize(PagesList, NumPage + 1);
			}
			Result = null;
			// Each step builds page i+1 from page i, and i = -1 builds the first page. Example:
			// pages 0 to 2 cached and NumPage 5 builds 3, 4 and 5. If the book ends first, Result
			// is null.
			for (int i = FirstCachedPageFromBottom; i < NumPage; i++)
			{
				PagesList[i + 1] = CreateNextPage((i == -1)?null:((APage) PagesList[i]));
				Result = (APage) PagesList[i + 1];
				if (Result == null)
				{
					break;
				}
				//R1DIREN-383 Intense memory usage during printing process
				// if we are showing on the screen or printing we don't clear the unwate pages as we need them if we need to print or show 
				// also if you are running the viewer with the front end.
				if ((CacheSize() == 1 || NumPage - FirstCachedPageFromBottom >= CacheSize()))
				{
					if (i > -1)
					{
						if (IsPrinting || ((i % 10) != 0))
						{
							if (!StartAlwaysFromBeginning)
							{
								// The engine must not keep pointing at a page that has left the
								// cache.
								if (PE.PrintingPage == PagesList[i])
								{
									PE.PrintingPage = null;
								}

								PagesList[i] = null;
								if (DTTObj.MsgLevel >= 4)
								{
									this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 470, "CBook.FormatPage", "Book " + this.Name + ": Deleting page " + (i + 1) + " in order to save memory");
								}
							}
						}
					}
				}
			}

			//In caso di Preview delle pagine R1DIREN-383
            if (Result != null && PE.PrintingPage != null
                    && ((PE.PrintingPage.PageNum - 1) % 10) != 0
                    && StartAlwaysFromBeginning == false && CacheSize() == 1)
			{
				int pgnum = PE.PrintingPage.PageNum - 1;
				PE.PrintingPage = null;
                if( PagesList[pgnum]!=null )
				{
				    PagesList[pgnum] = null;
					if (DTTObj.MsgLevel >= 4)
					{
	                    this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 471, "CBook.FormatPage", "Book " + this.Name + ": Deleting page " + (pgnum + 1) + " in order to save memory");
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Returns the page after PrevPage, or null at the end of the book; PrevPage null means the
		/// first page.
		/// </summary>
		public APage CreateNextPage(APage PrevPage)
		{
			if (DTTObj.MsgLevel >= 4)
			{
                this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 472, "CBook.CreateNextPage", "Book " + this.Name + ": Looking for a report that needs to print something and asking him which page it needs");
			}
			// Look for a report that needs to print something
			CMastro Instance = null;

			int i;
			// Only top-level reports with flag 131072 set and flag 262144 clear take part. The
			// first one in ReportsList order that asks for a Mastro decides the page type.
			for (i = 0; i < ReportsList.Count; i++)
			{
				CReport Rpt = (CReport) ReportsList[i];
				if (Rpt.ParentBox == null && Rpt.GetFlag(131072) && !Rpt.GetFlag(262144))
				{
					Instance = Rpt.GetNextMastro(PrevPage);
					if (Instance != null)
					{
						if (DTTObj.MsgLevel >= 4)
						{
                            this.AddVerboseMsg(this.Parent.GetRTCGuid(Rpt.ReportID), 473, "CBook.CreateNextPage", "Report " + Parent.GetObjName(Rpt.ReportID) + ": Report asks for a new page of type '" + Parent.GetObjName(Instance.MastroID) + "'");
						}
						break;
					}
				}
			}
			if (Instance == null)
			{
				// Fallback when no report asked: an open report that printed nothing yet, or whose
				// state shows it printed after PrevPage, is checked from record 0 if it never
				// printed. Its data-source position is restored on every path.
				for (i = 0; i < ReportsList.Count; i++)
				{
					CReport Rpt = (CReport) ReportsList[i];
					if (Rpt.ParentBox == null && Rpt.GetFlag(131072) && !Rpt.GetFlag(262144))
					{
						AReportState RptSt = (PrevPage!=null) ? PrevPage.GetState(Rpt) : null;
						if (Rpt.DSE.IsOpen())
						{
							if (RptSt == null || RptSt.PrintedSomething == 0 || RptSt.PrintedSomething > PrevPage.PageNum)
							{
								int DesPos = Rpt.DSE.GetCurrentPosition();
								if (RptSt == null || RptSt.PrintedSomething == 0)
								{
									Rpt.DSE.SetCurrentPosition(0);
								}
								if (!(Rpt.DSE.IsEof()))
								{
									Instance = Rpt.GetNextMastro(null);
									if (Instance != null)
									{
										if (DTTObj.MsgLevel >= 4)
										{
                                            this.AddVerboseMsg(this.Parent.GetRTCGuid(Rpt.ReportID), 473, "CBook.CreateNextPage", "Report " + Parent.GetObjName(Rpt.ReportID) + ": Book was finished but report was never started and asks for a new page of type '" + Parent.GetObjName(Instance.MastroID) + "'");
										}
										Rpt.DSE.SetCurrentPosition(DesPos);
										break;
									}
								}
								Rpt.DSE.SetCurrentPosition(DesPos);
							}
						}
					}
				}
			}
			// No report wants a page, so the book is finished.
			if (Instance == null)
			{
				if (DTTObj.MsgLevel >= 4)
				{
                    this.AddVerboseMsg(this.Parent.GetRTCGuid(0), 474, "CBook.CreateNextPage", "Book " + Name + ": No report wants to print anything. Done printing");
				}

				return null;
			}

			APage Result = new APage(Instance);
			FormattingPage = Result;
			// Page numbers are 1-based and follow PrevPage.
			Result.PageNum = (PrevPage != null)?(PrevPage.PageNum + 1):1;
			// The engine's page size is swapped for landscape. A 0 by 0 size falls back to the
			// Mastro's own size.
			Size ps = PE.GetPageSize();
			if (Result.Orientation == IDREGlb.MASTRO_OR_LANDSCAPE)
			{
				int w = ps.Width;

				ps.Width = ps.Height;
				ps.Height = w;
			}

			// if the page size is 0,0 we use the mastro's values.
			if (ps.Width == 0 && ps.Height == 0)
				ps = new Size(Result.Width, Result.Height);

			if (Result.FitMode == IDREGlb.MASTRO_FM_WIDTH || Result.FitMode == IDREGlb.MASTRO_FM_PAGE)
			{
				Size predim = new Size(Result.Width, Result.Height);
				if (DTTObj.MsgLevel >= 4)
				{
                    this.AddVerboseMsg(this.Parent.GetRTCGuid(Result.ParentMastro.MastroID), 475, "CBook.CreateNextPage", "Page " + Parent.GetObjName(Result.ParentMastro.MastroID) + ": FitMode = " + ((Result.FitMode == IDREGlb.MASTRO_FM_PAGE)?"Page":"Width") + " -> handling " + ((Result.FitMode == IDREGlb.MASTRO_FM_PAGE)?"page":"horizontal") + " resize");
				}
				// Tolerance in internal units: 200 is 2 mm when UM is 1, and (int)(200 / 2.54) =
				// 78, or 0.078 inch, when UM is 2. Sizes closer to the paper than this are left
				// alone.
				int precision = 200;
				if (this.UM == 2)
					precision = (int)(precision / 2.54);

                // HTML width fitting off mobile leaves room for a 24-pixel scrollbar. Example with
                // UM 1: 24 / 96 * 1000 = 250, times 2.54 = 635, so 6.35 mm is taken off.
                int scrollbarsize = 0;
                bool bIsMobile = MainFrm is com.obrivia.ids.WebEntryPoint && ((com.obrivia.ids.WebEntryPoint)MainFrm).IsMobile();
                if (PE != null && PE is CPEHTML && Result.FitMode == IDREGlb.MASTRO_FM_WIDTH && !bIsMobile)
                {
                    Size sbsizeinpixel = new Size(24, 0);
                    ConvertFromPixelToPhysical(ref sbsizeinpixel, this.UM);
                    scrollbarsize = sbsizeinpixel.Width;
                }

				// Portrait fits the width and landscape fits the height; page fit then also
				// adjusts the other dimension.
				if (Result.Orientation == IDREGlb.MASTRO_OR_PORTRAIT && Math.Abs(Result.Width - ps.Width) > precision)
                    Result.Width = ps.Width-scrollbarsize;
                if (Result.Orientation == IDREGlb.MASTRO_OR_LANDSCAPE && Math.Abs(Result.Height - ps.Height) > precision)
                    Result.Height = ps.Height - scrollbarsize;

				if (Result.FitMode == IDREGlb.MASTRO_FM_PAGE)
				{
					if (Result.Orientation == IDREGlb.MASTRO_OR_PORTRAIT && Math.Abs(Result.Height - ps.Height) > precision)
					{
						Result.Height = ps.Height;
					}
					if (Result.Orientation == IDREGlb.MASTRO_OR_LANDSCAPE && Math.Abs(Result.Width - ps.Width) > precision)
					{
						Result.Width = ps.Width;
					}
				}
				if (DTTObj.MsgLevel >= 4)
				{
					if (predim.Width != Result.Width)
						this.AddVerboseMsg(this.Parent.GetRTCGuid(Result.ParentMastro.MastroID), 476, "CBook.CreateNextPage", "Page " + Parent.GetObjName(Result.ParentMastro.MastroID) + ": Width changed from " + InternalUnitToString(predim.Width) + " to " + InternalUnitToString(Result.Width));
					if (predim.Height != Result.Height)
						this.AddVerboseMsg(this.Parent.GetRTCGuid(Result.ParentMastro.MastroID), 476, "CBook.CreateNextPage", "Page " + Parent.GetObjName(Result.ParentMastro.MastroID) + ": Heigth changed from " + InternalUnitToString(predim.Height) + " to " + InternalUnitToString(Result.Height));
				}
			}


			if (DTTObj.MsgLevel >= 4)
			{
                this.AddVerboseMsg(this.Parent.GetRTCGuid(Result.ParentMastro.MastroID), 477, "CBook.CreateNextPage", "Page " + Parent.GetObjName(Result.ParentMastro.MastroID) + ": Fire OnFormatting event");
			}
			// The handler sees the new page as formatting context (type 2). The Mastro ID is
			// mapped back with GetNewID2OldID before firing.
			FormattingObj = Result;
			FormattingType = 2;
			Parent.Fire_OnFormattingPage(Parent.GetNewID2OldID(Result.ParentMastro.MastroID));
			FormattingType = 0;
			FormattingObj = null;

			Result.Arrange();

            // Boxes flagged 0x04000000 on a scrolling engine get unlimited height while reports
            // fill the page. Their old heights are kept in this table and put back afterwards.
            Hashtable Resized = new Hashtable();

            // if hight is AUTO we reevaluate the height after the autoresize to recalculate the new one after so the viewer will have the space it needs ... R1DIREN468
            for (i = 0; i < Result.MastroBoxes.Count; i++)
            {
                ARptBox aBox = (ARptBox)Result.MastroBoxes[i];
                if (aBox.GetFlag(0x04000000) && PE.CanScroll )
                {
                    Resized[aBox] = aBox.Height;
                    aBox.Height = int.MaxValue;
                }
            }

			// ***** Prepare for formatting each report of the book *****
			for (i = 0; i < ReportsList.Count; i++)
			{
				CReport Rpt = (CReport) ReportsList[i];
				if (Rpt.ParentBox == null && Rpt.GetFlag(131072))
				{
					// Flag 262144 closes the report's data source on every page and removes the
					// report's state from the previous page, so the report starts over.
					if (Rpt.GetFlag(262144))
					{
						Rpt.DSE.Close();
						if (PrevPage!=null && PrevPage.GetState(Rpt)!=null)
						{
							foreach(AReportState RSt in PrevPage.ReportStates)
								if (RSt.ParentReport == Rpt)
								{
									PrevPage.ReportStates.Remove(RSt);
									break;
								}
						}
					}
					if (!Rpt.DSE.IsOpen())
					{
						if (DTTObj.MsgLevel >= 4)
						{
                            this.AddVerboseMsg(this.Parent.GetRTCGuid(Rpt.ReportID), 478, "CBook.CreateNextPage", "Report " + Parent.GetObjName(Rpt.ReportID) + ": Opening data source");
						}
						Rpt.OpenDSE();
					}
					else
					{
						if (DTTObj.MsgLevel >= 4)
						{
                            this.AddVerboseMsg(this.Parent.GetRTCGuid(Rpt.ReportID), 479, "CBook.CreateNextPage", "Report " + Parent.GetObjName(Rpt.ReportID) + ": Data source was already open");
						}
					}
					// Flag 65536 with an empty data source skips the report on this page.
					if (Rpt.GetFlag(65536) && Rpt.DSE.GetNumRecords() == 0)
					{
						if (DTTObj.MsgLevel >= 4)
						{
                            this.AddVerboseMsg(this.Parent.GetRTCGuid(Rpt.ReportID), 480, "CBook.CreateNextPage", "Report " + Parent.GetObjName(Rpt.ReportID) + ": HideIfEmpty flag set and data source is empty -> skipping report");
						}
					}
					else
					{
						//--*** Bug#17679 fora Test For Tracker_17679
						if (DTTObj.MsgLevel >= 4)
						{
                            this.AddVerboseMsg("", 0, "", "---------- Report " + Parent.GetObjName(Rpt.ReportID) + " ----------");
						}

						Rpt.FormatPage(PrevPage, Result);
					}
				}
			}

			Result.RotateSections(null);

			FormattingPage = null;

            // if hight is AUTO we reevaluate the height after the autoresize to recalculate the new one after so the viewer will have the space it needs ... R1DIREN468
            for (i = 0; i < Result.MastroBoxes.Count; i++)
            {
                ARptBox aBox = (ARptBox)Result.MastroBoxes[i];
                if (aBox.GetFlag(0x04000000) && PE.CanScroll && Resized[aBox]!=null)
                {
                    aBox.Height = (int)Resized[aBox];
                }
            }

			// Actually generates an empty page if it can't do anything
			return ((Result.Sections.Count == 0)?null:Result);
		}

		public void ShowPage(APage Pg)
		{
			// The screen is told to render again only when the page differs from the last page
			// rendered.
			if (Parent != null && Parent.ParentS != null)
			{
				if (PE.LastRD3Page==null || Pg == null || PE.LastRD3Page.PageNum!=Pg.PageNum) Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_RENDER);
			}
			
			PE.PrintPage(Pg);
			if (MultiplePE != null)
			{
				MultiplePE.PrintPage(Pg);			
			}
		}

        public object GetFormattingObj(object CObj)
		{
			// Resolves CObj inside the current formatting context. Type 0, or any unknown type,
			// gives null.
			switch (FormattingType)
			{
			case 1:
				{
					return ((ASectionState) FormattingObj).FindObject(CObj);
				}
			case 4:
			case 3:
				{
					return ((ASection) FormattingObj).FindObject(CObj);
				}
			case 2:
				{
					return ((APage) FormattingObj).FindObject(CObj);
				}
			default:
				return null;
			}
		}

		public bool IsChildOfFormattingObj(object CObj)
		{
			// Tells whether CObj is an ancestor of the context's section or Mastro. Type 0 gives
			// false.
			switch (FormattingType)
			{
			case 1:
				{
					return ((ASectionState) FormattingObj).ParentSection.IsChildOf(CObj);
				}
			case 4:
			case 3:
				{
					return ((ASection) FormattingObj).ParentSection.IsChildOf(CObj);
				}
			case 2:
				{
					return ((APage) FormattingObj).ParentMastro.IsChildOf(CObj);
				}
			default:
				return false;
			}
		}

		//--CEngComp methods--------------

		public void Update(bool ForceModified)
		{
			if (DTTObj.Level > 0)
			{
				DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 407, "CBook.Update", "Book " + Name + ": IMDB is changed");
			}
			UpdateCount++;
			bool AQueryHasChanged = false;
			for (int i = 0; i < ReportsList.Count; i++)
			{
				CReport Rpt = (CReport) ReportsList[i];
				if (Rpt.ParentBox == null && Rpt.GetFlag(131072) && Rpt.DSE.UpdateIMDB(ForceModified))
				{
					if (DTTObj.Level > 0)
					{
						DTTObj.AddMsg(3, Parent.GetRTCGuid(Rpt.ReportID), 408, "CBook.Update", "Report " + Parent.GetObjName(Rpt.ReportID) + ": Query has changed.");
					}
					AQueryHasChanged = true;
				}
			}
			if (!AQueryHasChanged)
			{
				if (DTTObj.Level > 0)
				{
					DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 409, "CBook.Update", "Book " + Name + ": None of reports query have changed. Skipping update");
				}

				return;
			}


			int CurrPageNum = - 1;
			// Remembers the shown page before the cache is cleared, so that formatting can go back
			// to it.
			if (PE != null && PE.PrintingPage != null)
			{
				CurrPageNum = PE.PrintingPage.PageNum;
				if (DTTObj.Level > 0)
				{
					DTTObj.AddMsg(3, Parent.GetRTCGuid(0), 410, "CBook.Update", "Book " + Name + ": Page " + CurrPageNum + " was shown at the moment. Updating book from beginning to this page");
				}
			}
			int oldCount = PagesList.Count;
			PagesList.Clear();
			if (Parent != null && Parent.ParentS != null) 
			{
				Parent.ParentS.RD3ResetPageCache();
				Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_RENDER);
				Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_TOTALPAGES);
				Parent.ParentS.RD3Change(webscreens.RD3_CHANGETYPE_LASTPAGE);
			}
			PE.PrintingPage = null;
			TotalPagesNumber = 0;
			TotalPagesNumberConf = false;
			if (CurrPageNum == -1)
				CurrPageNum = 1;

			PrintPages(1, CurrPageNum);

			// If the book had pages and the reformat produced none, Parent.set_RD(true) is called.
			if (oldCount != 0)
			{
				if (PagesList.Count == 0 || (PagesList.Count == 1 && (APage) PagesList[0]==null) )
				{
					Parent.set_RD(true);
				}
			}
		}

		/// <summary>
		/// PE must be a CPEHTML, or the casts throw. The buffer is emptied first, and the entry
		/// point is attached only for the duration of the render.
		/// </summary>
		public string Render(WebEntryPoint w, System.IO.StreamWriter RespWriter)
		{
			((CPEHTML) PE).MainFrm = w;
			((CPEHTML) PE).HTMLBuffer.Length = 0;
			((CPEHTML) PE).RespWriter = RespWriter;
			PE.RenderPage();
			((CPEHTML) PE).MainFrm = null;
			return ((CPEHTML) PE).HTMLBuffer.ToString();
		}

		/// <summary>
		/// The engine handles the request first. Only when it declines, and flData is false, are
		/// drag-and-drop (DDDstID) or box-transform (DDTrID) parameters read.
		/// </summary>
		public void ProcessRequest(WebEntryPoint w, bool flData)
		{

			AbortProcessReq = false;
			int oldUpdateCount = UpdateCount;
			DDSrcBox = null;
			DDDstBox = null;

			if (!PE.ProcessRequest(w, flData))
			{
				if (!flData)
				{
					string DstBoxIDStr;
					string SrcBoxIDStr;
					if ((DstBoxIDStr = w.GetParameter("DDDstID")) !=null)
					{
						SrcBoxIDStr = w.GetParameter("DDSrcID");
						DDSrcBox = GetABoxByID(SrcBoxIDStr);
						DDDstBox = GetABoxByID(DstBoxIDStr);
						this.BoxDrop(DDSrcBox, DDDstBox);

						// If the drop handler rebuilt the book, the request is marked aborted and
						// no redraw is requested.
						if (UpdateCount != oldUpdateCount)
						{
							AbortProcessReq = true;
							return;
						}
						Parent.set_RD(true);
					}
					else if ((DstBoxIDStr = w.GetParameter("DDTrID"))!=null)
					{
						string DDStrNewX = w.GetParameter("DDNewX");
						string DDStrNewY = w.GetParameter("DDNewY");
						string DDStrNewW = w.GetParameter("DDNewW");
						string DDStrNewH = w.GetParameter("DDNewH");
						ARptBox Box = GetABoxByID(DstBoxIDStr);
						if (Box != null)
						{
							// Enabled flag must be equal 1, otherwise box won't be moved.
							if ((Box.ParentRptBox.RoleFlag & (int) IDREGlb.OBJ_ENABLED) == 0)
							{
								return;
							}

							double NewX = 0f, NewY = 0f, NewW = 0f, NewH = 0f;

							// Values the client did not send come from the box's current geometry,
							// converted to user units. double.Parse uses the current culture and
							// throws FormatException on malformed text.
							if (DDStrNewX != null)
							{
								NewX = double.Parse(DDStrNewX);
							}
							else
							{
								NewX = ConvertFromInternalValue(Box.XPos);
							}

							if (DDStrNewY != null)
							{
								NewY = double.Parse(DDStrNewY);
							}
							else
							{
								NewY = ConvertFromInternalValue(Box.YPos);
							}

							if (DDStrNewW != null)
							{
								NewW = double.Parse(DDStrNewW);
							}
							else
							{
								NewW = ConvertFromInternalValue(Box.Width);
							}

							if (DDStrNewH != null)
							{
								NewH = double.Parse(DDStrNewH);
							}
							else
							{
								NewH = ConvertFromInternalValue(Box.Height);
							}

							// Moves the data sources to the records the box was printed from, so
							// the handler sees that row.
							MoveDSEPositions(Box);
							ARptBox parent = Box;

							// Converts client coordinates to section-relative ones by subtracting
							// each enclosing section and Mastro box position. Example: a box in a
							// section at Y 10 inside a box at Y 5, sent at Y 40, gets 25.
							while (parent.ParentSect != null)
							{
								if (DDStrNewX != null)
								{
									NewX -= ConvertFromInternalValue(parent.ParentSect.XPos);
								}
								if (DDStrNewY != null)
								{
									NewY -= ConvertFromInternalValue(parent.ParentSect.YPos);
								}
								parent = parent.ParentSect.MastroBox;

								if (DDStrNewX != null)
								{
									NewX -= ConvertFromInternalValue(parent.XPos);
								}
								if (DDStrNewY != null)
								{
									NewY -= ConvertFromInternalValue(parent.YPos);
								}
							}

							// Stays false unless the handler sets it; only then is a redraw
							// requested.
							IDVariant AllowResize = new IDVariant(false);

							FormattingObj = Box.ParentSect;
							FormattingType = 3;

							Parent.Fire_OnBoxTransform(Box.ParentRptBox.BoxID, NewX, NewY, NewW, NewH, AllowResize);

							FormattingType = 0;
							FormattingObj = null;

							if (UpdateCount != oldUpdateCount)
							{
								AbortProcessReq = true;
								return;
							}

							if (AllowResize.isTrue())
							{
								Parent.set_RD(true);
							}
						}
					}
				}
			}
		}

		//--CBase methods--------------

		internal ARptBox GetABoxByID(string ID)
		{
			// Example: with FrIndex 2, "F2abc" becomes "abc". An ID without the prefix gives null.
			string ctx = "F" + FrIndex;
			if (ID.IndexOf(ctx) < 0)
				return null;

			ID = ID.Substring(ctx.Length);

			// Searches only pages still in the cache, Mastro boxes before section boxes, and the
			// first match wins.
			for (int p = 0; p < PagesList.Count; p++)
			{
				APage Pg = (APage) PagesList[p];
				if (Pg == null)
					continue;

				for (int i = 0; i < Pg.MastroBoxes.Count; i++)
				{
					ARptBox box = (ARptBox) Pg.MastroBoxes[i];
					ARptBox res = box.GetBoxByID(ID);
					if (res != null)
					{
						return res;
					}
				}
				foreach(ASection Sec in Pg.Sections)
				{
					for (int i = 0; i < Sec.BoxList.Count; i++)
					{
						ARptBox box = (ARptBox) Sec.BoxList[i];
						ARptBox res = box.GetBoxByID(ID);
						if (res != null)
						{
							return res;
						}
					}
				}
			}
			return null;
		}

		public int ConvertToInternalValue(double RealValue)
		{
			// Example: 12.5 mm gives 1250 with UM 1, and 1.25 inch gives 1250 with UM 2. The cast
			// truncates toward zero.
			return (int)(RealValue * (UM == 1?100:1000));
		}

		public double ConvertFromInternalValue(int InternalValue)
		{
			// Inverse of ConvertToInternalValue: 1250 gives 12.5 with UM 1 and 1.25 otherwise.
			return (double) InternalValue / (UM == 1?100:1000);
		}


		public Size ConvertFromPixelToPhysical(ref Size PixSize, int UseUM)
		{
			// Pixels at 96 dpi become thousandths of an inch. UseUM 1 then multiplies by 2.54 to
			// get hundredths of a millimetre: 96 px gives 1000, then 2540, which is 25.40 mm. The
			// ref argument is changed in place and also returned.
			PixSize.Width = (int)(PixSize.Width / 96f * 1000f);
			PixSize.Height = (int)(PixSize.Height / 96f * 1000f);
			if (UseUM == 1)
			{
				PixSize.Width = (int)(PixSize.Width * 2.54);
				PixSize.Height = (int)(PixSize.Height * 2.54);
			}
			return PixSize; 
		}

		public Size ConvertFromPhysicalToPixel(ref Size PysSize)
		{
			float wDiv = 0, hDiv = 0;
			// Hundredths of a millimetre are divided by 2540 and thousandths of an inch by 1000 to
			// get inches, which are then multiplied by 96. Example: 2540 with UM 1 gives 96 px.
			// Any other UM gives 0 by 0.
			if (UM == 1)
			{
				wDiv = PysSize.Width / 100f / 25.4f;
				hDiv = PysSize.Height / 100f / 25.4f;
			}
			else if (UM == 2)
			{
				wDiv = PysSize.Width / 1000f;
				hDiv = PysSize.Height / 1000f;
			}
			PysSize.Width = (int)(wDiv * 96);
			PysSize.Height = (int)(hDiv * 96);
			
			return PysSize;
		}

		internal void MoveDSEPositions(ARptBox box)
		{
			if (box.ParentSect != null)
			{
				// Collects the chain of enclosing report boxes with the outermost first, walking
				// up through each section's report and its parent box.
				ArrayList Stack = new ArrayList();
				CRptBox aBox = box.ParentRptBox;
				while (aBox != null)
				{
					Stack.Insert(0, aBox);
					aBox = aBox.PSection.Parent.ParentBox;
				}

				for (int i = 0; i < Stack.Count; i++)
				{
					aBox = (CRptBox) Stack[i];
					// Nested report data sources are closed, refreshed from the IMDB and reopened
					// before positioning. Each level i takes its position from
					// box.DSEPositions[i], outer levels first.
					if (aBox.PSection.Parent.ParentBox != null)	// Avoid closing main report
					{
						aBox.PSection.Parent.DSE.Close();
						aBox.PSection.Parent.DSE.UpdateIMDB(true);
						aBox.PSection.Parent.DSE.Open();
					}
					aBox.PSection.Parent.DSE.SetCurrentPosition(box.DSEPositions[i]);
				}
			}
		}

		// Notify the CBook that a box has been activated
		public void BoxActivated(ARptBox box)
		{
            //--*** Bug#17679 Tracker_17679
            DTTObj.SetRequestName("Activate Box", "Book " + Name + ": box " + box.ParentRptBox.BoxID + " activated", 50);
            // A box whose role lacks OBJ_ENABLED is ignored.
            if ((box.ParentRptBox.RoleFlag & (int)IDREGlb.OBJ_ENABLED) == 0)
			{
				if (DTTObj.Level > 0)
				{
					DTTObj.AddMsg(3, Parent.GetRTCGuid(box.ParentRptBox.BoxID), 411, "CBook.BoxActivated", "Box " + Parent.GetObjName(box.ParentRptBox.BoxID) + ": Box has been activated but a Role item prevent the box to be ENABLED -> skipping activation");
				}
				return;
			}
			if (DTTObj.Level > 0)
			{
				DTTObj.AddMsg(3, Parent.GetRTCGuid(box.ParentRptBox.BoxID), 412, "CBook.BoxActivated", "Box " + Parent.GetObjName(box.ParentRptBox.BoxID) + ": Box has been activated -> Activating object connected with the box");
			}
			// A box inside a section gets that section as context (type 3); a box directly on a
			// page gets the page (type 2).
			if (box.ParentSect != null)
			{
				MoveDSEPositions(box);

				FormattingObj = box.ParentSect;
				FormattingType = 3;
				int _local_id = Parent.GetNewID2OldID(box.ParentRptBox.BoxID);
				Parent.Fire_Activated(_local_id, box.GetHTMLName());

				FormattingType = 0;
				FormattingObj = null;
			}
			else
			{

				FormattingObj = box.ParentPage;
				FormattingType = 2;
				int _local_id2 = Parent.GetNewID2OldID(box.ParentRptBox.BoxID);
				Parent.Fire_Activated(_local_id2, box.GetHTMLName());

				FormattingType = 0;
				FormattingObj = null;
			}
		}

        public void AddToTempFiles(string FileName)
        {
			// Does nothing when there is no screen.
			if (Parent.ParentS != null)
				Parent.ParentS.Parent.MainFrm.TempFiles.Add(FileName);
        }

		public string GetBaseDir()
		{
			// Without a screen, files are resolved against the process's current directory.
			if (Parent.ParentS != null)
			{
				return Parent.ParentS.Parent.MainFrm.RealPath;
			}
			return System.Environment.CurrentDirectory;
		}

		public string GetTempDir()
		{
			// Without a screen, the temp directory is the current directory.
			if (Parent.ParentS != null)
			{
				return Parent.ParentS.Parent.MainFrm.TempPath();
			}
			return System.Environment.CurrentDirectory;
		}

		//--CPrintBook methods--------------

		public APage GetLastCachedPage()
		{
			// Scans from the end because discarded pages leave null slots.
			for (int i = PagesList.Count - 1; i >= 0; i--)
			{
				if (PagesList[i]!=null)
				{
					return ((APage) PagesList[i]);
				}
			}
			return null;
		}

		public static string AdaptWebFileName(string FileName)
		{
			// Names without a path separator go under "images/": "logo.png" becomes
			// "images/logo.png", while "img/logo.png" is returned unchanged.
			if (FileName.IndexOf('/') != - 1 || FileName.IndexOf('\\') != - 1)
			{
				return FileName;
			}
			return "images/" + FileName;
		}

		internal bool RD3RenderDifference(XMLNode mynode, XMLNode pnode, bool fulltree)
		{
			bool changed = PE.RD3RenderDifference(mynode, pnode, fulltree);
			// Changed objects are forgotten once the engine has computed the difference.
			ChangedObj.Clear();
			return changed;
		}

		internal ARptSpan RD3FindSpan(string spanid)
		{
			return PE.RD3FindSpan(spanid);
		}

		internal ARptBox RD3FindBox(string boxid)
		{
			return PE.RD3FindBox(boxid);
		}

		internal void BoxDrop(ARptBox SrcBox, ARptBox DstBox)
		{
			// A drop involving a box that was not found is ignored.
			if (SrcBox == null || DstBox == null)
			{
				return;
			}
			DDSrcBox = SrcBox;
			DDDstBox = DstBox;
			// Either box lacking OBJ_ENABLED cancels the drop; the trace names the source first
			// when both lack it.
			if ((DDSrcBox.ParentRptBox.RoleFlag & (int)IDREGlb.OBJ_ENABLED) == 0 || (DDDstBox.ParentRptBox.RoleFlag & (int)IDREGlb.OBJ_ENABLED) == 0)
			{
				if (DTTObj.Level > 0)
				{
					string which = "";
					if ((DDSrcBox.ParentRptBox.RoleFlag & (int)IDREGlb.OBJ_ENABLED) == 0)
					{
						which = "source";
					}
					else if ((DDDstBox.ParentRptBox.RoleFlag & (int)IDREGlb.OBJ_ENABLED) == 0)
					{
						which = "destination";
					}
					DTTObj.AddMsg(3, Parent.GetRTCGuid(SrcBox.ParentRptBox.BoxID), 413, "CBook.BoxDrop", "Box " + Parent.GetObjName(SrcBox.ParentRptBox.BoxID) + ": Box has been dropped onto box " + Parent.GetObjName(DstBox.ParentRptBox.BoxID) + " but " + which + " box's Role prevent the box to handle the operation > Skipping");
				}
				return;
			}
			// The destination's data sources and context are set up for the OnBoxDrop handler and
			// cleared afterwards.
			MoveDSEPositions(DDDstBox);
			if (DDDstBox.ParentSect != null)
			{
				FormattingObj = DDDstBox.ParentSect;
				FormattingType = 3;
			}
			else
			{
				FormattingObj = DDDstBox.ParentPage;
				FormattingType = 2;
			}
			if (DTTObj.Level > 0)
			{
				DTTObj.AddMsg(3, Parent.GetRTCGuid(SrcBox.ParentRptBox.BoxID), 414, "CBook.BoxDrop", "Box " + Parent.GetObjName(SrcBox.ParentRptBox.BoxID) + ": Box has been dropped onto box " + Parent.GetObjName(DstBox.ParentRptBox.BoxID) + " -> Fire OnBoxDrop event");
			}
			Parent.Fire_OnBoxDrop(Parent.GetNewID2OldID(DDSrcBox.ParentRptBox.BoxID), Parent.GetNewID2OldID(DDDstBox.ParentRptBox.BoxID));
			FormattingType = 0;
			FormattingObj = null;
		}

		public CBook()
		{
			this.Parent = null;
			Name = "";
			// Defaults: millimetre units, printer destination, no frame index, and no page range.
			UM = 1;
			Flags = 0;
			PE = null;
			MultiplePE = null;
			FormattingObj = null;
			FormattingType = 0;
			FormattingPage = null;
			PrintDestination = (int) PrintDestinations.PD_Printer;
			FrIndex = - 1;
			IsPrinting = false;
			TotalPagesNumber = 0;
			TotalPagesNumberConf = false;
			IsPrecounting = false;
			OutputFileName = "";
			AutoOutFileName = false;
			WebFileName = "";
			PrinterName = "";
			PrintingFromPage = - 1;
			PrintingToPage = - 1;
			DDSrcBox = null;
			DDDstBox = null;
			UpdateCount = 0;
			AbortProcessReq = false;
		}

		internal VisAttrList VisualStyleList = new VisAttrList();

		/// <summary>
		/// ArrayLists accessed by index; a Mastro or report position in them is the index that
		/// bMastro and bReport use.
		/// </summary>
		internal ArrayList MastroList = new ArrayList();

		internal ArrayList ReportsList = new ArrayList();

		/// <summary>
		/// Index = page number - 1. Null slots are pages not formatted yet or dropped to save
		/// memory.
		/// </summary>
		internal ArrayList PagesList = new ArrayList();

        internal ArrayList ImagesPath = new ArrayList();
		public IDMap PDFDocInfo = new IDMap();
		internal int EnabledCommands = -5;
		/// <summary>
		/// Filled elsewhere and cleared after each RD3RenderDifference.
		/// </summary>
		internal ArrayList ChangedObj = new ArrayList();

		internal void GetSubForm(System.Collections.ArrayList al)
		{
			// Copies the cached pages and adds the page being formatted, if it is not already
			// cached.
			ArrayList temp = new ArrayList(PagesList);
			if (FormattingPage != null && !temp.Contains(FormattingPage))
				temp.Add(FormattingPage);

			for (int p = 0; p < temp.Count; p++)
			{
				APage Pg = (com.obrivia.idre.APage) temp[p];
				if (Pg == null)
					continue;
				for (int i = 0; i < Pg.MastroBoxes.Count; i++)
				{
					ARptBox box = (com.obrivia.idre.ARptBox) Pg.MastroBoxes[i];
					if (box.SubForm != null)
					{
						// Checking al before adding prevents duplicates and stops recursion on
						// forms that are already listed.
						if (!al.Contains(box.SubForm))
						{
							al.Add(box.SubForm);
							box.SubForm.GetSubForm(al);
						}
					}
				}
				for (int i = 0; i < Pg.Sections.Count; i++)
				{
					ASection sec = (ASection) Pg.Sections[i];
					for (int j = 0; j < sec.BoxList.Count; j++)
					{

						ARptBox box = (com.obrivia.idre.ARptBox) sec.BoxList[j];
						if (box.SubForm != null)
						{
							if (!al.Contains(box.SubForm))
							{
								al.Add(box.SubForm);
								box.SubForm.GetSubForm(al);
							}
						}
					}
				}
			}

			// While a section state is being formatted, its box states may hold sub forms not yet
			// placed on any page; only those with FormIdx above 65536 are added.
			if (FormattingType == 1 && FormattingObj != null)
			{
				ASectionState S = (ASectionState) FormattingObj;
				for (int i=0;i < S.BoxStates.Count;i++)
				{
					ARptBox b = (ARptBox) S.BoxStates[i];
					if (b.SubForm!=null && b.SubForm.FormIdx>65536 && !al.Contains(b.SubForm))
					{
						al.Add(b.SubForm);
						b.SubForm.GetSubForm(al);
					}
				}
			}
		}

		internal int CacheSize()
		{
			// Only an HTML engine keeps several pages; every other engine, or no engine, counts as
			// 1.
			if (PE == null || !(PE is CPEHTML)) return 1;
			return PE.CacheSize;
		}

		internal void set_CacheSize(int newValue)
		{
			// Ignored for non-HTML engines. The page array is reallocated to the new size and
			// keeps as many old entries as fit.
			if (PE == null || !(PE is CPEHTML)) return;
			PE.CacheSize = newValue;
			APage[] tmp = PE.LastRD3MultiPages;
			PE.LastRD3MultiPages = new APage[PE.CacheSize];
			if (tmp != null)
			{
				for (int i = 0; i < Math.Min(tmp.Length, PE.CacheSize); i++)
					PE.LastRD3MultiPages[i] = tmp[i];
			}
		}

		internal void GetPageIntervals(int pgNum, IDVariant From, IDVariant To)
		{
			// A window of cs pages centred on pgNum. Example: cs 5 and page 10 give 8 to 12; cs 4
			// gives 9 to 12.
			int cs = CacheSize();
			int f = pgNum - cs / 2;
			int t = pgNum + cs / 2;
			if (cs % 2 == 0) f++;
			// With a known total under cs, the window is the whole book: total 3 and cs 5 give 1
			// to 3.
			if (TotalPagesNumberConf && TotalPagesNumber < cs)
			{
				f = 1;
				t = TotalPagesNumber;
			}
			else
			{
				// Near a known end, the window ends at the last page: total 7, cs 5 and page 6
				// give 3 to 7.
				if (TotalPagesNumberConf && pgNum > TotalPagesNumber - cs)
				{
					t = TotalPagesNumber;
					f = Math.Max(t - cs + 1, 1);
				}
				// A window starting at 0 or below is shifted up: cs 5 and page 1 give -1 to 3,
				// which becomes 1 to 5.
				if (f <= 0)
				{
					t += -f + 1;
					f += -f + 1;
				}
			}
			From.set(new IDVariant(f));
			To.set(new IDVariant(t));
		}

		/// <summary>
		/// Restituisce la pagina con indice indicato (indice a partire da 0), a partire da tutte le pagine che sono state formattate finora. Utilizzato per script lato server.
		/// </summary>
		/// <param name="pageNum"></param>
		/// <returns></returns>
		public APage getPage(int pageNum)
		{
			APage res = null;
			if (pageNum < PagesList.Count)
			{
				res = (APage)PagesList[pageNum];
			}
			if (res == null)
			{
				// Formats the one missing page on demand. PE.PrintingPage must already be set,
				// since its page number is compared before and after.
				int x = PE.PrintingPage.PageNum;
				PrintPages(pageNum + 1, pageNum + 1);
				// restituire null se non e` cambiato (c'e stato un errore)
				if (PE.PrintingPage.PageNum == x)
					return null;
				res = (APage)PagesList[pageNum];
			}
			return res;
		}
	}
}
