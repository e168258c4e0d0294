/*
 * Holds one book's report model and is the entry point its owner calls. The Init* methods register
 * design-time objects (CMastro pages, boxes, spans, reports and sections) by integer index in
 * ObjMap, together with name, code and GUID tables. After ResetBook and a reload, CalcBookNewIDs
 * matches GUIDs so that indexes callers already hold still resolve through GetOldID2NewID. Nearly
 * every property getter and setter first maps the index. While a formatting event runs, it then
 * works on the runtime instance that Book.GetFormattingObj returns; otherwise it works on the
 * design-time object and logs through Book.DTTObj when that choice is made during an event.
 * Runtime changes call AObjectChanged before mutating and set_RD after, so the changed page is
 * dropped from the owner's RD3PageCache; printing, refreshing and query reloads go to Book, and
 * the Fire_* methods forward engine events to ParentA and ParentS.
 */
namespace com.obrivia.idre
{
	using System;
	using System.IO;
	using com.obrivia.ids;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	 using com.obrivia.doc;

	/// <summary>This is the main class of the REngine, every instance of an IDREngine must have one instance of this class associated. It contains the reference to the book and has as many accessory structures as needed.</summary>
	[Serializable]
	public sealed class CIDREObj
	{
		/// <summary>
		/// Kinds of formatting in progress, compared against Book.FormattingType. C_FT_AFTER_ALL
		/// pairs with ASectionState runtime objects and the two section kinds pair with ASection.
		/// ShowDragBox and ShowDropBox set C_FT_PAGE for page boxes. C_FT_NONE means no event is
		/// firing and suppresses the "object is not the one that fired the event" messages.
		/// </summary>
		internal const int C_FT_NONE = 0;
		private const int C_FT_AFTER_ALL = 1;
		private const int C_FT_PAGE = 2;
		internal const int C_FT_SECTION_BEFORE = 3;
		private const int C_FT_SECTION_AFTER = 4;

		/// <summary>
		/// Owner that receives events and RD3 notifications through RD3Change, RD3PageCache and
		/// RD3Changed. SetScrollMode, set_CacheSize, set_FixedWidth, set_FixedHeight and
		/// SetCommandEnabled use it without a null check, so those calls need an owner to be set.
		/// </summary>
		public OBook ParentS;
		
		/// <summary>
		/// Second owner: each Fire_* method except Fire_OnPreview forwards to it before ParentS
		/// when it is set. Nothing in this class assigns it.
		/// </summary>
		public OBook ParentA;
		
		/// <summary>
		/// Snapshot of GUIDMap taken by the first ResetBook. It stays null until then, and while it
		/// is null GetOldID2NewID and GetNewID2OldID return their argument unchanged.
		/// </summary>
		internal ArrayList OldGUIDMap;
		/// <summary>
		/// The book model that does the formatting, printing and rendering; the constructor points
		/// its Parent back at this object.
		/// </summary>
		public CBook Book = new CBook(); 
		
		/// <summary>
		/// Index-to-object table filled by the Init* methods. The index passed to those methods is
		/// the object's ID in every other call; index 0 stands for the book itself in log calls
		/// such as GetObjName(0).
		/// </summary>
		internal ArrayList ObjMap = new ArrayList();
		/// <summary>
		/// GUIDMap, NameMap and Index2CodeMap are parallel tables keyed by object index, filled by
		/// SetRTCGuid, SetObjName and SetObjCode; Code2IndexMap is the reverse lookup for codes.
		/// </summary>
		internal ArrayList GUIDMap = new ArrayList();
		internal ArrayList NameMap = new ArrayList ();
		internal Dictionary<string, int>  Code2IndexMap = new Dictionary<string, int>(); 
		internal ArrayList Index2CodeMap = new ArrayList (); 

		/// <summary>
		/// Filled by CalcBookNewIDs. OldID2NewIDArray[old] is the index after the reload, with 0
		/// meaning the old object has no match; NewID2OldIDArray is the reverse direction.
		/// </summary>
		internal ArrayList OldID2NewIDArray = new ArrayList();
		internal ArrayList NewID2OldIDArray = new ArrayList();

		/// <summary>
		/// Scroll and DOM options, changed together through SetScrollMode, which notifies the owner
		/// only about the values that actually change.
		/// </summary>
		public bool OptimizeDOM;
		public int ScrollDir;
		/// <summary>
		/// Default masks stored as given by SetDefaultMasks.
		/// </summary>
		public string CurrencyMsk="";
		public string FloatMsk="";
		public string DateMsk="";
		public string TimeMsk="";
		public bool ForceSnap=true;

		/// <summary>
		/// InitBook sets IsServlet; SetSpanValueListItem uses IsServlet and IsApplet to choose how
		/// a value-list image is stored.
		/// </summary>
		internal bool IsServlet;
		internal bool IsApplet;
        /// <summary>
        /// Backing field for RD() and set_RD. The property setters raise it whenever they change a
        /// runtime object.
        /// </summary>
        internal bool iRD = false;

		/// <summary>Constructor</summary>
		public CIDREObj(OBook w)
		{
			// The owner may be null. MainFrm is copied only when both the owner and its Parent
			// exist.
			ParentS = w;
			Book.Parent = this;
			if (w != null && w.Parent!=null)
				Book.MainFrm = w.Parent.MainFrm;
		}

		/// <summary>
		/// Returns null for an index past the end of ObjMap. Callers cast the result to a concrete
		/// type, so they rely on the index having been registered by the matching Init* call.
		/// </summary>
		public object FindObjByID(int ObjID)
		{
			if (ObjID > ObjMap.Count-1)
				return null;

			return ObjMap[ObjID];
		}

		/// <summary>
		/// Translates an index from before the last reload into the current one. The mapping
		/// applies only after a reset (OldGUIDMap set) and CalcBookNewIDs (array filled); otherwise
		/// the ID comes back unchanged. An old ID past the array gives 0, which callers treat as
		/// "object gone" and return early. Example: with OldID2NewIDArray [0, 0, 1], old 2 maps to
		/// 1, while old 1 and old 5 both give 0.
		/// </summary>
		public int GetOldID2NewID (int OldID)
		{
			if (OldGUIDMap != null && OldID2NewIDArray.Count > 0)
			{
				if (OldID > OldID2NewIDArray.Count-1)
				{
					return 0;
				}
				else
				{
					return (int) OldID2NewIDArray[OldID];
				}
			}
			else
			{
				return OldID;
			}
		}

		/// <summary>
		/// Reverse of GetOldID2NewID under the same conditions. SetReportWhereClause uses it to
		/// hand ReportRefreshQuery an ID in the caller's numbering, which that method maps forward
		/// again.
		/// </summary>
		public int GetNewID2OldID (int NewID)
		{
			if (OldGUIDMap != null && NewID2OldIDArray.Count > 0)
			{
				if (NewID > NewID2OldIDArray.Count-1)
				{
					return 0;
				}
				else
				{
					return (int) NewID2OldIDArray[NewID];
				}
			}
			else
			{
				return NewID;
			}
		}

		/// <summary>
		/// Empties the object tables before the book is defined again. GUIDMap is copied to
		/// OldGUIDMap only on the first reset, so later resets keep mapping from the original
		/// GUIDs. The translation arrays are replaced by empty ones, so the mapping methods return
		/// IDs unchanged until CalcBookNewIDs runs.
		/// </summary>
		public void ResetBook()
		{
			ObjMap.Clear();
			if (OldGUIDMap == null)
			{
				OldGUIDMap = new ArrayList (GUIDMap);
			}
			GUIDMap.Clear();
			NameMap.Clear ();
			Code2IndexMap.Clear (); 
			Index2CodeMap.Clear (); 
			
			OldID2NewIDArray = new ArrayList();
			NewID2OldIDArray = new ArrayList();

			// The page, CMastro, report and image lists are replaced rather than cleared. The
			// printing page is dropped so GetPageNumber and the refresh methods see no page in
			// preview.
			Book.PagesList = new ArrayList();
			Book.PE.PrintingPage = null;
			Book.MastroList = new ArrayList();
			Book.ReportsList = new ArrayList();
			Book.ImagesPath = new ArrayList();
		}

		/// <summary>
		/// Matches each GUID recorded before the reset against the GUIDs registered since, and
		/// fills both translation arrays. It reads OldGUIDMap.Count, so ResetBook must have run
		/// first. Both arrays are cleared and then padded with zeros to the old and new object
		/// counts before matching.
		/// </summary>
		public void CalcBookNewIDs()
		{
			int i;
			int j;

			OldID2NewIDArray.Clear();
			for (i=OldID2NewIDArray.Count; i<OldGUIDMap.Count; i++)
			{
				OldID2NewIDArray.Add(0);
			}

			NewID2OldIDArray.Clear();
			for (j=NewID2OldIDArray.Count; j<GUIDMap.Count; j++)
			{
				NewID2OldIDArray.Add(0);
			}

			// For each old index, the new index holding an equal GUID becomes its new ID, and 0
			// stays when nothing matches. Example: old [g0, g1, g2] and new [g0, g2, g5] give old
			// 2 → 1 and old 1 → 0, and NewID2OldIDArray[1] becomes 2.
			for (i=0; i<OldGUIDMap.Count; i++)
			{
				string OldGuid = (string) OldGUIDMap[i];
				int newID = 0;
				for (j=0; j<GUIDMap.Count && newID==0; j++)
				{
					string newGuid = (string) GUIDMap[j];
					if (newGuid.Equals(OldGuid))
						newID = j;
				}
				OldID2NewIDArray[i] = newID;
				NewID2OldIDArray[newID] = i;
			}
		}

		/// <summary>
		/// Stores the settings passed by the host, hands the visual style list over with the book
		/// as its parent, and marks this instance as running as a servlet.
		/// </summary>
		public void InitBook(int UM, int Flags, string BookName, IMDBObj IMDB, com.obrivia.ids.VisAttrList VisualStyleList)
		{
			Book.UM = UM;
			Book.Flags = Flags;
			Book.Name = BookName;
			Book.IMDB = IMDB;
			Book.VisualStyleList.set_VisualStyleList(VisualStyleList);
			Book.VisualStyleList.Parent = Book;

			IsServlet = true;
		}

		/// <summary>
		/// Installs the CPEHTML output engine. SetSize and SetHTMLValidate cast Book.PE to CPEHTML,
		/// so this must run before them.
		/// </summary>
		public void InitHTML()
		{
			Book.PE = new CPEHTML();
			Book.PE.Parent = Book;
		}

		public int FrIndex()
		{
			return Book.FrIndex;
		}
		public void set_FrIndex(int newVal)
		{
			Book.FrIndex = newVal;
		}

		public void ProcessRequest(WebEntryPoint w, bool flData)
		{
			Book.ProcessRequest(w, flData);
		}

		/// <summary>
		/// Prints pages FromPage to ToPage, with a shortcut for the RD3 page cache. When
		/// PrintDestination is at most 1 and the owner's parameters enable RD3, a cache entry for
		/// ToPage means the client already holds that page.
		/// </summary>
		public void PrintBook(int FromPage, int ToPage)
		{
			try
			{
				bool RD3UsePageFromCache = false;
				if (Book.PrintDestination <= 1 && ParentS != null && ParentS.MainFrm.ParamsObj().UseRD3)
				{
					if (ParentS.RD3PageCache.ContainsKey(ToPage))
						RD3UsePageFromCache = true;
				}
				// The cache is cloned before printing. On a cache hit the clone is put back
				// afterwards, which undoes any cache changes made while printing, and the skipped
				// send is logged.
				Hashtable PWPCache = (ParentS != null) ? (Hashtable) ParentS.RD3PageCache.Clone() : null;
		
				Book.PrintPages(FromPage, ToPage);
		
				if (RD3UsePageFromCache)
				{
					ParentS.RD3PageCache = PWPCache;
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(3, GetRTCGuid(0), 570, "CIDREObj.PrintBook", "Book "+GetObjName(0)+": the page "+ToPage+" is already available on client side -> skipping send");
				}
			}
			catch(Exception e)
			{
				// Failures are logged under the book's GUID and name (index 0) and then rethrown
				// to the caller.
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(1, GetRTCGuid(0), 423, "CIDREObj.PrintBook", "Book "+GetObjName(0)+": Error while printing book (Msg = "+e.Message+")");

				throw e;
			}

		}
		/// <summary>
		/// Starts a multi-document PDF. Any earlier multi engine is discarded, PrintDestination is
		/// forced to 3, and a new CPEPDF document is opened. An empty OutputFile leaves the file
		/// name for CloseMultiPDF to choose.
		/// </summary>
		public void OpenMultiPDF(string OutputFile)
		{
			if (Book.MultiplePE != null)
			{
				Book.MultiplePE = null;
			}

			if (Book.PrintDestination != 3)
				Book.PrintDestination = 3;

			Book.MultiplePE = new CPEPDF();
			Book.MultiplePE.Parent = Book;
			
			if (OutputFile.Length > 0) 
			{
				((CPEPDF)Book.MultiplePE).PDFFileName = OutputFile;
			}
			Book.MultiplePE.StartDocument();
		}
		/// <summary>
		/// Finishes the multi-document PDF and returns Book.WebFileName with forward slashes. It
		/// returns an empty string when no multi PDF is open.
		/// </summary>
		public string CloseMultiPDF()
		{
			if (Book.MultiplePE!=null)
			{
				string PDFFileName;
				PDFFileName = ((CPEPDF)Book.MultiplePE).PDFFileName;
				if (PDFFileName.Length==0)
				{
					string PDFFileNameAux;
					// With no name set, names of the form PDF<number>.pdf in the book's temp
					// directory are drawn at random until one does not exist on disk. That file is
					// then registered with AddToTempFiles and given to the engine.
					do
					{
						//AVOID OVERWRITING OF FILES THAT IS MAYBE ALREADY IN USE
						PDFFileNameAux = "PDF"+(int)(Glb.Random.NextDouble()*2147483647)+".pdf";
						PDFFileName = Book.GetTempDir()+Path.DirectorySeparatorChar+PDFFileNameAux;
					} while (File.Exists(PDFFileName));

					Book.AddToTempFiles(PDFFileName);
					((CPEPDF)Book.MultiplePE).PDFFileName = PDFFileName;
				}
				((CPEPDF)Book.MultiplePE).EndDocument();

				// Dropping the engine lets a later OpenMultiPDF start fresh and makes a second
				// close return an empty string.
				Book.MultiplePE = null;

				return GetWebFileName();
			}

			return "";

		}

		/// <summary>
		/// Each of the three settings is compared on its own, and the owner receives a separate
		/// RD3Change code (10, 11 or 12) only for the ones that changed.
		/// </summary>
		public void SetScrollMode(int dir, bool forcesnap, bool optimize)
		{
			if (dir!=ScrollDir)
			{
				ScrollDir=dir;
				ParentS.RD3Change(10);
			}
			if (forcesnap!=ForceSnap)
			{
				ForceSnap=forcesnap;
				ParentS.RD3Change(11);
			}
			if (optimize!=OptimizeDOM)
			{
				OptimizeDOM=optimize;
				ParentS.RD3Change(12);
			}
		}

		/// <summary>
		/// Resizes the HTML output area from a pixel size. Width and height each lose 10 pixels
		/// before being converted to the book's UM units, so 810 x 610 is converted as 800 x 600.
		/// </summary>
		public void SetSize(int PixWidth, int PixHeight)
		{
			Size NSize = new Size(PixWidth-10, PixHeight-10);
			Book.ConvertFromPixelToPhysical(ref NSize, Book.UM);
			// Nothing happens if the converted size equals the current one. Otherwise the new size
			// is stored, and the loop below looks for a cached page whose FitMode is not 1.
			if (((CPEHTML)Book.PE).Width != (int) NSize.Width || ((CPEHTML)Book.PE).Height != (int) NSize.Height)
			{
				((CPEHTML)Book.PE).Width = (int) NSize.Width;
				((CPEHTML)Book.PE).Height = (int) NSize.Height;

				// The first page found with FitMode other than 1 triggers one full RefreshBook(1,
				// -1) and ends the scan; null entries in PagesList are skipped.
				for (int i=0; i<Book.PagesList.Count; i++)
				{
					APage p = (APage)Book.PagesList[i];
					if (p!=null)
					{
						if (p.FitMode != 1)
						{
							if (Book.DTTObj.Level>0)
								Book.DTTObj.AddMsg(3, GetRTCGuid(0), 424, "CIDREObj.SetSize", "Book "+GetObjName(0)+": content size changed and page '"+GetObjName(p.ParentMastro.MastroID) + "' has FitMode != NONE -> Refreshing book's content using new dimensions");
							RefreshBook(1, -1);
							break;
						}
					}
				}
			}
		}

		public bool IsPrinting()
		{
			return Book.IsPrinting;
		}

		public void set_IsPrinting(bool newVal)
		{
			Book.IsPrinting = newVal;
		}

		public string PrinterName()
		{
			return Book.PrinterName;
		}

		public void set_PrinterName(string newVal)
		{
			Book.PrinterName = newVal;
		}

		public string OutputFileName()
		{
			return Book.OutputFileName;
		}

		/// <summary>
		/// Setting a name explicitly turns off automatic output naming.
		/// </summary>
		public void set_OutputFileName(string newVal)
		{
			Book.OutputFileName = newVal;
			Book.AutoOutFileName = false;
		}

		public string GetWebFileName()
		{
			return Book.WebFileName.Replace('\\','/');
		}

		public string Bookmark()
		{
			return Book.Bookmark;
		}

		public void set_Bookmark(string newVal)
		{
			Book.Bookmark = newVal;
		}

		public int CacheSize()
		{
			return Book.CacheSize();
		}
		/// <summary>
		/// The owner is notified with code 7 only when the cache size actually changes.
		/// </summary>
		public void set_CacheSize(int newVal)
		{
			if (Book.CacheSize() != newVal)
			{
				Book.set_CacheSize(newVal);
				ParentS.RD3Change(7);
			}
		}

		public double FixedWidth()
		{
			return Book.ConvertFromInternalValue(Book.FixedWidth);
		}
		/// <summary>
		/// Stores the width in internal units through ConvertToInternalValue. Unlike set_CacheSize,
		/// the owner is notified even when the value is the same; set_FixedHeight does the same
		/// with code 9.
		/// </summary>
		public void set_FixedWidth(double newVal)
		{
			Book.FixedWidth = Book.ConvertToInternalValue(newVal);
			ParentS.RD3Change(8);
		}

		public double FixedHeight()
		{
			return Book.ConvertFromInternalValue(Book.FixedHeight);
		}
		public void set_FixedHeight(double newVal)
		{
			Book.FixedHeight = Book.ConvertToInternalValue(newVal);
			ParentS.RD3Change(9);
		}

		/// <summary>
		/// Refreshes pages FromPage to ToPage and keeps the preview where it was. The page shown
		/// before the refresh is remembered, and pages 1 up to that page are formatted again. If
		/// the book then reports a different page, the owner is told through RD3DeletePage to drop
		/// the old one.
		/// </summary>
		public void RefreshBook(int FromPage, int ToPage)
		{
			int page = -1;
			if (Book.PE != null && Book.PE.PrintingPage != null)
				page = Book.PE.PrintingPage.PageNum;
			Book.RefreshPages(FromPage, ToPage);
			if (page != -1)
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(3, GetRTCGuid(0), 425, "CIDREObj.RefreshBook", "Book "+GetObjName(0)+": Book refresh done. The book was showing page "+page+" in preview -> Reformatting up to that page");
				Book.PrintPages(1, page);

				if (ParentS!=null && GetPageNumber() != page)
					ParentS.RD3DeletePage = page;

				// GetPageNumber returning 0 means neither a formatting page nor a printing page
				// exists. The book is then flagged RD and the owner receives three RD3Change
				// codes.
				if (GetPageNumber() == 0)
				{
					set_RD(true);
					if (ParentS!=null)
					{
						ParentS.RD3Change(4);
						ParentS.RD3Change(2);
						ParentS.RD3Change(3);
					}
				}
			}
		}

		/// <summary>
		/// Reloads the data of every top-level report and reformats the book. Sub-reports
		/// (ParentBox set) are skipped, and each reload passes flReprint false so the book is
		/// refreshed from page 1 only once, at the end. Only the page that was in preview is
		/// printed again, not the pages before it as in RefreshBook.
		/// </summary>
		public void RefreshQuery ()
		{
			int i;
			CReport rep;
			int page = -1;

			//1: reload all report's DataSources!
			for (i=0; i<Book.ReportsList.Count; i++)
			{
				rep = (CReport)Book.ReportsList[i];
				if (rep.ParentBox==null)
					ReportRefreshQuery (rep.ReportID, false);
			}

			// Book.PE is dereferenced without a check here, so an output engine must exist.
			if (Book.PE.PrintingPage != null)
				page = Book.PE.PrintingPage.PageNum;
			Book.RefreshPages(1);
			if (page != -1)
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(3, GetRTCGuid(0), 569, "CIDREObj.RefreshQuery", "Book "+GetObjName(0)+": The book was showing page "+page+" in preview -> Reformatting up to that page");
				Book.PrintPages(page, page);
			}
		}

		public string Render(WebEntryPoint w, StreamWriter RespWriter)
		{
			return Book.Render(w, RespWriter);
		}

		public void UpdateBook()
		{
			UpdateBook(false);
		}

		public void UpdateBook(bool ForceModified)
		{
			// The update is skipped when the owner is hidden, collapsed or not exposed, and
			// WasHidden is recorded on the owner. With no owner, Book.Update always runs.
			if (ParentS != null)
			if (!ParentS.Visible || ParentS.Collapsed || !ParentS.Exposed())
			{
				ParentS.WasHidden = true;
				Book.DTTObj.AddMsg(3, GetRTCGuid(0), 72, "CIDREObj.UpdateBook", "Book "+GetObjName(0)+": update not performed (the book is either invisible, collapsed or not exposed)");
				return;
			}
			Book.Update(ForceModified);
		}

		public string GetName()
		{
			return Book.Name;
		}

		/// <summary>
		/// HideBorder is one bit of Book.Flags. The setter changes only that bit and, when Flags
		/// really changes, marks RD and notifies the owner with code 5.
		/// </summary>
		public bool HideBorder()
		{
			return ((Book.Flags & 0x000200000) != 0);
		}

		public void set_HideBorder(bool newVal)
		{
			int FlagsOld = Book.Flags;
			int FlagsNew = FlagsOld;
			if (newVal)
				FlagsNew |= 0x000200000;
			else
				FlagsNew &= ~0x000200000;
			if (Book.Flags != FlagsNew)
			{
				Book.Flags = FlagsNew;
				set_RD (true);
				if (ParentS != null)
					ParentS.RD3Change(5);
			}
		}

		/// <summary>
		/// cmd is a bit mask: its bits are cleared, then set again only when st is true. Example:
		/// EnabledCommands 0b0110 with cmd 0b0010 and st false gives 0b0100. The owner's caption
		/// and RD3 state are flagged only when the value changed.
		/// </summary>
		public void SetCommandEnabled(int cmd, bool st)
		{
			int oldEC = Book.EnabledCommands;
			Book.EnabledCommands = (Book.EnabledCommands & ~cmd) | (st?cmd:0);
			if (oldEC != Book.EnabledCommands)
			{
				ParentS.set_RDCaption(true);
				ParentS.RD3Change(6);
			}
		}


		/// <summary>
		/// True when any bit of cmd is enabled, so a multi-bit cmd counts as enabled if one of its
		/// commands is.
		/// </summary>
		public bool IsCommandEnabled(int cmd)
		{
			return ((Book.EnabledCommands & cmd) != 0);
		}


		public void SetZoom(int ZoomLevel)
		{
			Book.PE.SetZoomLevel(ZoomLevel);
		}

		public int GetZoom()
		{
			return Book.PE.ZoomLevel;
		}

		public int PrintDestination()
		{
			return Book.PrintDestination;
		}

		/// <summary>
		/// Destination 4 is stored as 3. A change of destination refreshes all pages from page 1
		/// before the new value is stored.
		/// </summary>
		public void set_PrintDestination(int newVal)
		{
			if (newVal == 4)
				newVal = 3;
			if (Book.PrintDestination != newVal)
				Book.RefreshPages(1);
			Book.PrintDestination = newVal;
		}

		public int GetTotalPagesNumber()
		{
			return Book.TotalPagesNumber;
		}

		public bool GetTotalPagesNumberConf()
		{
			return Book.TotalPagesNumberConf;
		}

		/// <summary>
		/// Registers a CMastro at MastroIdx. Boxes added later with InitMastroBox look their page
		/// up at that index, so this call must come first.
		/// </summary>
		public void InitMastro(int MastroIdx,   int PageType,   int Width,   int Height,   int UM,   int Orientation,   int FitMode)
		{
			CMastro Page = new CMastro();

			Page.MastroID=MastroIdx;
			Page.PageType=PageType;
			Page.Width=Width;
			Page.Height=Height;
			Page.UM=UM;
			Page.Orientation=Orientation;
			Page.FitMode=FitMode;
			Page.Parent = Book;
			Book.MastroList.Add(Page);
			IDREGlb.SetArraySize(ObjMap, MastroIdx+1);
			ObjMap[MastroIdx] = Page;
		}

		/// <summary>
		/// Short form: no own colours (-1), no font modifiers, alignment 1.
		/// </summary>
		public void InitMastroBox (int MastroIdx,   int BoxIdx,   int X,   int Y,   int Width,   int Height,   int Interline,   int HorizResize,   int VertResize,   int VisAttrIdx,   int Flags,   int FontHeight,   string ToolTip,   int Stretch,   int VisProp)
		{
			InitMastroBox(MastroIdx, BoxIdx, X, Y,   Width,   Height,   Interline,   HorizResize,   VertResize,   VisAttrIdx,   Flags,   FontHeight,   ToolTip,   Stretch,   VisProp, -1, -1, "", 1);
		}
		/// <summary>
		/// Adds a box to a page registered by InitMastro; the cast fails if MastroIdx holds another
		/// kind of object. Page boxes get PSection null: BoxSubForm uses that to pick its message,
		/// and SetBoxGraph needs it set.
		/// </summary>
		public void InitMastroBox (int MastroIdx, int BoxIdx, int X, int Y, int Width, int Height, int Interline, int HorizResize, int VertResize, int VisAttrIdx, int Flags, int FontHeight, string ToolTip, int Stretch, int VisProp, int BackColor, int ForeColor, string FontMod, int Alignment)
		{
			CMastro Page = (CMastro)FindObjByID(MastroIdx);
			CRptBox Box = new CRptBox();

			Box.BoxID=BoxIdx;
			Box.XPos=X;
			Box.YPos=Y;
			Box.Width=Width;
			Box.Height=Height;
			Box.Interline=Interline;
			Box.HRsz=HorizResize;
			Box.VRsz=VertResize;
			Box.VisAttrIdx=VisAttrIdx;
			Box.FontHeight = (short) FontHeight;
			Box.InitFlags(Flags);
			Box.ToolTip=ToolTip;
			Box.Stretch=Stretch;
			Box.VisProp=VisProp;
			Box.SetBackColor(BackColor);
			Box.SetForeColor(ForeColor);
			Box.SetFontMod(FontMod);
			Box.Alignment=Alignment;
			Box.PMastro=Page;
			Box.PSection=null;
			Page.BoxList.Add(Box);
			IDREGlb.SetArraySize(ObjMap, BoxIdx+1);
			ObjMap[BoxIdx] = Box;
		}
		/// <summary>
		/// Short form with no own colours, font modifiers or mask, so the span inherits from its
		/// box.
		/// </summary>
		public void InitBoxSpan (int BoxIdx,   int SpanIdx,   int VisAttrIdx,   int DataType,   int MaxLen,   int Scale,   int Flags,   string ToolTip,   string Text,   int Stretch)
		{
			InitBoxSpan( BoxIdx,   SpanIdx,   VisAttrIdx,   DataType,   MaxLen,   Scale,   Flags,   ToolTip,   Text,   Stretch,   -1, -1, "", "");
		}
		/// <summary>
		/// Adds a span to a registered box. Colours and font modifiers the call leaves unset (-1 or
		/// empty) are copied from the box when the box has one. For example, BackColor -1 with a
		/// box back colour of 0xFFFFFF gives the span 0xFFFFFF. A mask is stored only when it is
		/// not empty.
		/// </summary>
		public void InitBoxSpan (int BoxIdx,   int SpanIdx,   int VisAttrIdx,   int DataType,   int MaxLen,   int Scale,   int Flags,   string ToolTip,   string Text,   int Stretch,   int BackColor,   int ForeColor,   string FontMod,   string Mask)
		{
			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			CRptSpan Span = new CRptSpan();

			Span.SpanID=SpanIdx;
			Span.Text=Text;
			Span.VisAttrIdx=VisAttrIdx;
			Span.DataType=DataType;
			Span.MaxLen=MaxLen;
			Span.Scale=Scale;
			Span.InitFlags(Flags);
			Span.ToolTip=ToolTip;
			Span.Stretch=Stretch;
			if (BackColor!=-1)
				Span.BackColor=BackColor;
			else if (Box.GetBackColor()!=-1)
				Span.BackColor = Box.GetBackColor();
			if (ForeColor!=-1)
				Span.ForeColor=ForeColor;
			else if (Box.GetForeColor()!=-1)
				Span.ForeColor = Box.GetForeColor();
			if (!FontMod.Equals(""))
				Span.FontMod=FontMod;
			else if (Box.GetFontMod().Length>0)
				Span.FontMod = Box.GetFontMod();
			if (!Mask.Equals(""))
				Span.Mask=Mask;
			Span.Parent = Box;
			Box.SpanList.Add(Span);
			IDREGlb.SetArraySize(ObjMap, SpanIdx+1);
			ObjMap[SpanIdx] = Span;
		}
		/// <summary>
		/// Registers a report with no parent box; SetSubReportBox links it into a box later when it
		/// is a sub-report. Its data source is attached afterwards by SetReportQuery or
		/// SetReportQueryDO, and InitSection needs that source for grouped sections.
		/// </summary>
		public void InitReport (int RepIdx,   int Flags)
		{
			CReport Rep = new CReport();

			Rep.ReportID=RepIdx;
			Rep.InitFlags(Flags);
			Rep.Parent = Book;
			Rep.ParentBox=null;
			Book.ReportsList.Add(Rep);
			IDREGlb.SetArraySize(ObjMap, RepIdx+1);
			ObjMap[RepIdx] = Rep;
		}
		/// <summary>
		/// IMDBTable -1 selects a CDSEDB source built from Connection and SQL. Any other value
		/// selects a CDSEIMDB source on that table and ignores Connection and SQL.
		/// </summary>
		public void SetReportQuery (int ReportIdx,   IDConnection Connection,   int IMDBTable,   string SQL, string iGuid)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			CDSEBase DSEObj = null;

			if (IMDBTable == -1)
			{
				DSEObj = new CDSEDB();
				((CDSEDB)DSEObj).ConnectionS=Connection;
				((CDSEDB)DSEObj).SQLstr=SQL;
			}
			else
			{
				DSEObj = new CDSEIMDB();
				((CDSEIMDB)DSEObj).IMDBTable=IMDBTable;
			}
			Rep.DSE=DSEObj;
			DSEObj.Parent=Rep;
			DSEObj.iGuid = iGuid;
		}
	
		/// <summary>
		/// Attaches a CDSEDO source. The *DO methods below cast DSE to CDSEDO, so this call must
		/// come before them.
		/// </summary>
		public void SetReportQueryDO (int ReportIdx,  string DocClass, bool Master, string iGuid)
		{
			CDSEDO DSEObj = new CDSEDO();
			CReport Rep = (CReport)FindObjByID(ReportIdx);

			Rep.DSE=DSEObj;
			DSEObj.Parent=Rep;
			DSEObj.iGuid = iGuid;

			DSEObj.SetDocumentClass(DocClass);
			DSEObj.Master=Master;
		}

		public void AddReportQueryColumnDO (int ReportIdx, string ColName)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			((CDSEDO)Rep.DSE).AddQueryColumn (ColName);
		}

		public void AddReportOrderByColumnDO (int ReportIdx, int PropIdx)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			((CDSEDO)Rep.DSE).AddSortColumn (PropIdx);
		}

		public void SetReportWhereClauseDO (int ReportIdx, string WC)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			((CDSEDO)Rep.DSE).WC=WC;
			((CDSEDO)Rep.DSE).WCOK=false;
		}

		/// <summary>
		/// Only reports with a CDSEDO source accept a document; the others only log and return.
		/// After the document is set, the query is reloaded, and the book is reprinted only for a
		/// top-level report.
		/// </summary>
		public void set_ReportDocument (int ReportIdx, IDDocument doc)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (!(Rep.DSE is CDSEDO))
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(2, GetRTCGuid(0), 572, "CIDREObj.set_ReportDocument", "Report "+GetObjName(ReportIdx)+": report is not DocumentOriented");
				return;
			}
			((CDSEDO)Rep.DSE).SetQueryDocument(doc);
			ReportRefreshQuery(ReportIdx, Rep.ParentBox==null);
		}

		public IDDocument ReportDocument (int ReportIdx)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (!(Rep.DSE is CDSEDO))
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(2, GetRTCGuid(0), 572, "CIDREObj.ReportDocument", "Report "+GetObjName(ReportIdx)+": report is not DocumentOriented");
				return null;
			}
			return ((CDSEDO)Rep.DSE).GetDocument();
		}

		/// <summary>
		/// Same rules as set_ReportDocument, applied to a collection.
		/// </summary>
		public void set_ReportCollection (int ReportIdx, IDCollection col)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (!(Rep.DSE is CDSEDO))
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(2, GetRTCGuid(0), 572, "CIDREObj.set_ReportCollection", "Report "+GetObjName(ReportIdx)+": report is not DocumentOriented");
				return;
			}
			((CDSEDO)Rep.DSE).SetQueryCollection(col);

			ReportRefreshQuery(ReportIdx, Rep.ParentBox==null);
		}

		public IDCollection ReportCollection (int ReportIdx)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (!(Rep.DSE is CDSEDO))
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(2, GetRTCGuid(0), 572, "CIDREObj.ReportCollection", "Report "+GetObjName(ReportIdx)+": report is not DocumentOriented");
				return null;
			}
			return ((CDSEDO)Rep.DSE).IDColl;
		}

		/// <summary>
		/// Links report and box in both directions. The box's SubReport then makes set_BoxSubForm
		/// refuse a form for it.
		/// </summary>
		public void SetSubReportBox (int ReportIdx, int ParentBoxIdx)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			CRptBox Box = (CRptBox)FindObjByID(ParentBoxIdx);
			Box.SubReport=Rep;
			Rep.ParentBox=Box;
		}

		public bool ReportFreezed (int ReportIdx)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			return Rep.Freezed;
		}

		public void set_ReportFreezed (int ReportIdx, bool newVal)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			Rep.Freezed = newVal;
		}

		/// <summary>
		/// Adds a section to a registered report. Section types 3 and 5 register DBFieldName as a
		/// group in the report's data source and keep the returned level, so the source must
		/// already be attached.
		/// </summary>
		public void InitSection (int ReportIdx,   int SectionIdx,   int Height,   int NumCol,   int ColSpace,   int SecType,   int VisAttrIdx,   int Flags,   string DBFieldName)
		{
			CReport Rep = (CReport)FindObjByID(ReportIdx);
			CSection Sec = new CSection();
			

			Sec.SectionID=SectionIdx;
			Sec.Height=Height;
			Sec.NumCol=NumCol;
			Sec.ColSpace=ColSpace;
			Sec.SectType=SecType;
			Sec.VisAttrIdx=VisAttrIdx;
			Sec.InitFlags(Flags);
			Sec.DBFieldName=DBFieldName;
			
			if (SecType == 3 || SecType == 5)
				Sec.GroupLevel=(Rep.DSE.AddGroup(Sec.DBFieldName));
	
			Sec.Parent=Rep;
			Rep.SectionsList.Add(Sec);
			IDREGlb.SetArraySize(ObjMap, SectionIdx+1);
			ObjMap[SectionIdx] = Sec;
		}
		/// <summary>
		/// Re-registers the section's group. When the report's ReInitGroups flag is set, this call
		/// empties the group list and clears the flag, so the calls that follow rebuild the list in
		/// call order.
		/// </summary>
		public void AddReportGroup(int SectionIdx, string DBFieldName)
		{
			CSection Sec = (CSection)FindObjByID(SectionIdx);

			if (((CReport)Sec.Parent).ReInitGroups)
			{
				((CReport)Sec.Parent).ReInitGroups = false;
				Sec.Parent.DSE.GroupStringArray.Clear();
			}

			Sec.GroupLevel = Sec.Parent.DSE.AddGroup(Sec.DBFieldName);
		}
		/// <summary>
		/// Must precede InitReportBox for this section's boxes, because each box copies the page of
		/// the RendersInto box when it is created.
		/// </summary>
		public void SetSectionRendersInto (int SectionIdx, int ParentBoxIdx)
		{
			CSection Sec = (CSection)FindObjByID(SectionIdx);
			CRptBox Box = (CRptBox)FindObjByID(ParentBoxIdx);

			Sec.RendersInto=Box;
		}
		public void InitReportBox (int SectionIdx,   int BoxIdx,   int X,   int Y,   int Width,   int Height,   int Interline,   int HorizResize,   int VertResize,   int VisAttrIdx,   int Flags,   int FontHeight,   string ToolTip,   int Stretch,   int VisProp)
		{
			InitReportBox(SectionIdx,   BoxIdx,   X,   Y,   Width,   Height,   Interline,   HorizResize,   VertResize,   VisAttrIdx,   Flags,   FontHeight,   ToolTip,   Stretch,   VisProp, -1, -1, "", 1);
		}

		/// <summary>
		/// A section box takes its page from the section's RendersInto box, or null when the
		/// section has none.
		/// </summary>
		public void InitReportBox (int SectionIdx,   int BoxIdx,    int X,   int Y,   int Width,   int Height,   int Interline,   int HorizResize,   int VertResize,   int VisAttrIdx,   int Flags,   int FontHeight,   string ToolTip,   int Stretch,   int VisProp,  int BackColor,   int ForeColor,   string FontMod,   int Alignment)
		{
			CSection Sec = (CSection)FindObjByID(SectionIdx);
			CRptBox Box = new CRptBox();

			Box.BoxID=BoxIdx;
			Box.XPos=X;
			Box.YPos=Y;
			Box.Width=Width;
			Box.Height=Height;
			Box.Interline=Interline;
			Box.HRsz=HorizResize;
			Box.VRsz=VertResize;
			Box.VisAttrIdx=VisAttrIdx;
			Box.FontHeight = (short) FontHeight;
			Box.InitFlags(Flags);
			Box.ToolTip=ToolTip;
			Box.Stretch=Stretch;
			Box.VisProp=VisProp;
			Box.SetBackColor(BackColor);
			Box.SetForeColor(ForeColor);
			Box.SetFontMod(FontMod);
			Box.Alignment=Alignment;
			if (Sec.RendersInto!=null)
				Box.PMastro=Sec.RendersInto.PMastro;
			else
				Box.PMastro=null;
			Box.PSection=Sec;
			Sec.BoxList.Add(Box);
			IDREGlb.SetArraySize(ObjMap, BoxIdx+1);
			ObjMap[BoxIdx] = Box;
		}

		/// <summary>
		/// Sets a box image by path. Each path is kept once in Book.ImagesPath, and the box stores
		/// a 1-based index, with 0 for no image. Example: with [a.png, b.png], b.png gives 2, a new
		/// c.png is appended and gives 3, and an empty path gives 0.
		/// </summary>
		public void SetBoxImage (int BoxIdx,   Image Image,   string ImagePath)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			int ImageIdx = 0;

			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			if (!ImagePath.Equals(""))
			{
				ImageIdx = 0;
				for (int i=0; i<Book.ImagesPath.Count; i++)
				{
					string AImagePath = (string)Book.ImagesPath[i];
					if (String.CompareOrdinal(AImagePath, ImagePath) == 0)
					{
						ImageIdx = i+1;
						break;
					}
				}
				if (ImageIdx == 0)
				{
					Book.ImagesPath.Add(ImagePath); //Add on pos ImageIdx
					ImageIdx = Book.ImagesPath.Count;
				}
			}

			// Pattern shared by the property setters below. During formatting the runtime copy is
			// changed, after AObjectChanged has saved its earlier state, and RD is raised.
			// Otherwise the design-time box is changed unless it lies inside the formatting
			// object; in that case a box without a runtime copy is left alone.
			if (RBox != null)
			{
				if (RBox.ImageIdx != (short)ImageIdx)
				{
					AObjectChanged(RBox);
					RBox.ImageIdx = (short)ImageIdx;
					set_RD (true);
				}
			}
			else
			{
				// The message is written only when an event is actually firing and tracing is on;
				// outside events, changing the design-time value is the normal path.
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 426, "CIDREObj.SetBoxImage", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");

					Box.ImageIdx = (short)ImageIdx;
				}
			}
		}


		/// <summary>
		/// Like the other Init-style setup calls, both indexes are used without old-to-new mapping,
		/// unlike the property methods.
		/// </summary>
		public void SetBoxNextBox (int BoxIdx,   int NextBoxIdx)
		{
			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			CRptBox NextBox = (CRptBox)FindObjByID(NextBoxIdx);
			Box.NextBox=NextBox;
		}

		/// <summary>
		/// Needs a section box: the graph's query is tied to the report that owns the box's
		/// section.
		/// </summary>
		public void SetBoxGraph(int BoxIdx, AGraph g)
		{
			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			Box.SubGraph = g;
			Box.SubGraph.QueryObj.ParentRep = Box.PSection.Parent;
		}

		/// <summary>
		/// Builds a value-list item. Its image is stored as a servlet image or an applet image
		/// depending on IsServlet and IsApplet.
		/// </summary>
		public void SetSpanValueListItem (int SpanIdx,   string Name,   string Description,   IDVariant Value, object Image, string ImagePath, int VisIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			CRptSpanValItem RptSpanValItem = new CRptSpanValItem();

			RptSpanValItem.Name=Name;
			RptSpanValItem.Value.set(Value);
			RptSpanValItem.Description=Description;
			RptSpanValItem.VisualStyle=VisIdx;
			if (IsServlet)
				RptSpanValItem.Image.set_ServletImage(Image);
			if (IsApplet)
				RptSpanValItem.Image.set_AppletImage(Image);
			RptSpanValItem.ImagePath=ImagePath;

			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			// At runtime the item is appended, and the current value is applied again through
			// SetNewValue once ValueSourceIdx falls inside the list.
			if (RSpan!=null)
			{
				AObjectChanged(RSpan);
				if (RSpan.ValueList==null)
					RSpan.ValueList = new ArrayList();
				RSpan.ValueList.Add(RptSpanValItem);
				if (RSpan.ValueSourceIdx < RSpan.ValueList.Count)
					RSpan.SetNewValue (RSpan.Value);
				set_RD (true);
			}
			else
			{
				// At design time the item is appended, and the span is recorded once in
				// Book.ChangedObj.
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 427, "CIDREObj.SetSpanValueListItem", "Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the object that fired the event -> Changing object's design time property");

					if (Span.ValueList==null)
						Span.ValueList = new ArrayList();
					Span.ValueList.Add(RptSpanValItem);
					if (!Book.ChangedObj.Contains(Span))
						Book.ChangedObj.Add(Span);
				}
			}
		}


		//Properties

		// Report ///////////////////
		public IDVariant GetReportColumn (int ReportIdx,   string FieldName)
		{
			// The field index is looked up first. A closed source, or one at EOF, yields an empty
			// IDVariant instead of a read.
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return new IDVariant();

			CReport Report = (CReport)FindObjByID(ReportIdx);
			int Idx = Report.DSE.GetFldIdx(FieldName);
			IDVariant FieldValue = new IDVariant();
			if (!Report.DSE.IsOpen() || Report.DSE.IsEof())
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Report.ReportID), 428, "CIDREObj.GetReportColumn", "Report "+GetObjName(Report.ReportID)+": Report's DataSource is closed or in EOF -> Can't read report's column value");
				FieldValue.set(new IDVariant());
				return FieldValue;
			}
			Report.DSE.GetFieldValue(FieldValue, Idx);
			return FieldValue; 
		}

		/// <summary>
		/// Returns 0 for an unknown report or one without a data source.
		/// </summary>
		public int GetReportTotalRecords (int ReportIdx)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return 0;

			CReport Report = (CReport)FindObjByID(ReportIdx);
			if (Report.DSE!=null)
				return Report.DSE.GetNumRecords();

			return 0;
		}

		/// <summary>
		/// Asks the report's data source for the FunctType aggregate of FieldName at the section's
		/// GroupLevel; the result is written into a fresh IDVariant.
		/// </summary>
		public IDVariant GetAggrFunct (int FunctType,   int SectionIdx,   string FieldName)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return new IDVariant();

			CSection Sec = (CSection)FindObjByID(SectionIdx);
			IDVariant returnValue = new IDVariant();
			Sec.Parent.DSE.GetAggrFunct(FunctType, Sec.GroupLevel, FieldName, returnValue);
			return returnValue;
		}

		/// <summary>
		/// The page being formatted takes precedence over the page in preview; the result is 0 when
		/// there is neither.
		/// </summary>
		public int GetPageNumber()
		{
			int pg = 0;
			if (Book.FormattingPage!=null)
				pg = Book.FormattingPage.PageNum;
			else if (Book.PE.PrintingPage != null)
				pg = Book.PE.PrintingPage.PageNum;
			return pg;
		}

		/// <summary>
		/// Returns 0 when no page is cached.
		/// </summary>
		public int GetLastCachedPage()
		{
			APage lastp = Book.GetLastCachedPage();
			if (lastp != null)
				return lastp.PageNum;
			return 0;
		}


		/// <summary>
		/// The CMastro accessors differ from the box accessors. With no runtime page they always
		/// fall back to the design-time CMastro, logging only during an event, and changes to the
		/// runtime page go through neither AObjectChanged nor RD.
		/// </summary>
		public double MastroRect (int MastroIdx,   int RectIdx)
		{
			MastroIdx = GetOldID2NewID(MastroIdx);
			if (MastroIdx == 0)
				return 0;

			CMastro Mastro = (CMastro)FindObjByID(MastroIdx);
			APage RMastro = null;
			if (Book.FormattingObj != null)
				RMastro = (APage)Book.GetFormattingObj(Mastro);
			if (RMastro != null)
				return RMastro.GetRect(RectIdx);
			else
			{
				if (Book.FormattingType!=C_FT_NONE)
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Mastro.MastroID), 573, "CIDREObj.MastroRect", "Page "+GetObjName(Mastro.MastroID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
				return Mastro.GetRect(RectIdx);
			}
		}
		/// <summary>
		/// RectIdx selects the coordinate; the fallback is the same as in MastroRect.
		/// </summary>
		public void set_MastroRect (int MastroIdx,   int RectIdx,   double newVal)
		{
			MastroIdx = GetOldID2NewID(MastroIdx);
			if (MastroIdx == 0)
				return;

			CMastro Mastro = (CMastro)FindObjByID(MastroIdx);
			APage RMastro = null;
			if (Book.FormattingObj!=null)
				RMastro = (APage)Book.GetFormattingObj(Mastro);
			if (RMastro != null)
				RMastro.SetRect(RectIdx, newVal);
			else
			{
				if (Book.FormattingType!=C_FT_NONE)
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Mastro.MastroID), 429,"CIDREObj.set_MastroRect","Page "+GetObjName(Mastro.MastroID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
				Mastro.SetRect(RectIdx, newVal);
			}
		}

		/// <summary>
		/// Returns 0 for an unknown page, the same default as the other CMastro getters.
		/// </summary>
		public int MastroOrientation (int MastroIdx)
		{
			MastroIdx = GetOldID2NewID(MastroIdx);
			if (MastroIdx == 0)
				return 0;

			CMastro Mastro = (CMastro)FindObjByID(MastroIdx);
			APage RMastro = null;
			if (Book.FormattingObj != null)
				RMastro = (APage)Book.GetFormattingObj(Mastro);

			if (RMastro != null)
				return RMastro.Orientation;
			else
			{
				if (Book.FormattingType!=C_FT_NONE)
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Mastro.MastroID), 574, "CIDREObj.MastroOrientation", "Page "+GetObjName(Mastro.MastroID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
				return Mastro.Orientation;
			}
		}
		public void set_MastroOrientation (int MastroIdx,   int newVal)
		{
			MastroIdx = GetOldID2NewID(MastroIdx);
			if (MastroIdx == 0)
				return;

			CMastro Mastro = (CMastro)FindObjByID(MastroIdx);
			APage RMastro = null;
			if (Book.FormattingObj != null)
				RMastro = (APage)Book.GetFormattingObj(Mastro);

			if (RMastro != null)
				RMastro.Orientation = newVal;
			else
			{
				if (Book.FormattingType!=C_FT_NONE)
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Mastro.MastroID), 430, "CIDREObj.set_MastroOrientation", "Page "+GetObjName(Mastro.MastroID)+": Changing properties while a formatting event is firing but the object is not inside the object that fired the event -> Changing object's design time property");
				Mastro.Orientation=newVal;
			}
		}

		/// <summary>
		/// A FitMode other than 1 on a cached page makes SetSize refresh the whole book when the
		/// output area changes size.
		/// </summary>
		public int MastroFitMode (int MastroIdx)
		{
			MastroIdx = GetOldID2NewID(MastroIdx);
			if (MastroIdx == 0)
				return 0;

			CMastro Mastro = (CMastro)FindObjByID(MastroIdx);
			APage RMastro = null;
			if (Book.FormattingObj != null)
				RMastro = (APage)Book.GetFormattingObj(Mastro);
			if (RMastro != null)
				return RMastro.FitMode;
			else
			{
				if (Book.FormattingType != C_FT_NONE)
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Mastro.MastroID), 575, "CIDREObj.MastroFitMode", "Page "+GetObjName(Mastro.MastroID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
				return Mastro.FitMode;
			}
		}
		public void set_MastroFitMode (int MastroIdx,   int newVal)
		{
			MastroIdx = GetOldID2NewID(MastroIdx);
			if (MastroIdx == 0)
				return;

			CMastro Mastro = (CMastro)FindObjByID(MastroIdx);
			APage RMastro = null;
			if (Book.FormattingObj != null)
				RMastro = (APage)Book.GetFormattingObj(Mastro);
			if (RMastro != null)
				RMastro.FitMode = newVal;
			else
			{
				if (Book.FormattingType != C_FT_NONE)
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Mastro.MastroID), 431, "CIDREObj.set_MastroFitMode", "Page "+GetObjName(Mastro.MastroID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
				Mastro.FitMode = newVal;
			}
		}

		//Boxes

		public double BoxRect (int BoxIdx,   int RectIdx)
		{
			// Box getters share one rule. During formatting they return the runtime box's value.
			// When the box lies outside the formatting object they return the design-time value.
			// When it lies inside the formatting object but has no runtime copy they return a
			// fixed default, which is 0 here.
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return 0;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.GetRect(RectIdx);
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 576, "CIDREObj.BoxRect", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.GetRect(RectIdx);
				}

				return 0;
			}
		}

		/// <summary>
		/// The value is compared before changing, so writing an unchanged value neither snapshots
		/// the box nor raises RD.
		/// </summary>
		public void set_BoxRect (int BoxIdx,   int RectIdx,   double newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (RBox.GetRect(RectIdx) != newVal)
				{
					AObjectChanged(RBox);
					RBox.SetRect(RectIdx, newVal);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 432, "CIDREObj.set_BoxRect", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");

					Box.SetRect(RectIdx, newVal);
				}
			}
		}

		/// <summary>
		/// Visibility is the RPTBOX_VISIBLE flag. False is also the answer for unknown IDs and for
		/// boxes inside the formatting object that have no runtime copy.
		/// </summary>
		public bool BoxVisible (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return false;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.GetFlag((int)AFlags.RPTBOX_VISIBLE);
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 577, "CIDREObj.BoxVisible", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.GetFlag((int)AFlags.RPTBOX_VISIBLE);
				}
				return false;
			}
		}
		/// <summary>
		/// Same compare, snapshot and RD sequence as set_BoxRect, applied to the visibility flag.
		/// </summary>
		public void set_BoxVisible (int BoxIdx,   bool newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			if (RBox != null)
			{
				if (RBox.GetFlag((int)AFlags.RPTBOX_VISIBLE) != newVal)
				{
					AObjectChanged(RBox);
					RBox.SetFlag((int)AFlags.RPTBOX_VISIBLE, newVal);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 433, "CIDREObj.set_BoxVisible", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.SetFlag((int)AFlags.RPTBOX_VISIBLE, newVal);
				}
			}
		}

		/// <summary>
		/// 0 is the fallback here, as for the visual style.
		/// </summary>
		public int BoxInterline (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return 0;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.Interline;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 578, "CIDREObj.BoxInterline", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.Interline;
				}
				return 0;
			}
		}
		/// <summary>
		/// Unchanged values are ignored at runtime; at design time the value is written without a
		/// comparison.
		/// </summary>
		public void set_BoxInterline (int BoxIdx,   int newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (RBox.Interline != newVal)
				{
					AObjectChanged(RBox);
					RBox.Interline = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 434, "CIDREObj.set_BoxInterline", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.Interline = newVal;
				}
			}
		}

		/// <summary>
		/// Returns the runtime or design-time VisAttrIdx, or 0 as the fallback.
		/// </summary>
		public int BoxVisualStyle (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return 0;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.VisAttrIdx;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 579, "CIDREObj.BoxVisualStyle", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.VisAttrIdx;
				}

				return 0;
			}
		}

		/// <summary>
		/// The runtime style is a short, so newVal is truncated to 16 bits both for the comparison
		/// and for storage; the design-time path passes the int unchanged.
		/// </summary>
		public void set_BoxVisualStyle (int BoxIdx,   int newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (RBox.VisAttrIdx != (short)newVal)
				{
					AObjectChanged(RBox);
					RBox.SetVisualStyle((short)newVal);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 435, "CIDREObj.set_BoxVisualStyle", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.SetVisualStyle(newVal);	
				}
			}
		}

		/// <summary>
		/// An empty string is the fallback for text getters.
		/// </summary>
		public string BoxToolTip (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return "";

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			if (RBox != null)
				return RBox.ToolTip;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 580, "CIDREObj.BoxToolTip", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.ToolTip;
				}
				return "";
			}
		}
		/// <summary>
		/// Compared with string Equals, so only a different text counts as a change.
		/// </summary>
		public void set_BoxToolTip (int BoxIdx,   string newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj != null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			if (RBox != null)
			{
				if (!RBox.ToolTip.Equals(newVal))			
				{
					AObjectChanged(RBox);
					RBox.ToolTip = newVal;
					set_RD(true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 436, "CIDREObj.set_BoxToolTip", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.ToolTip = newVal;
				}
			}
		}

		/// <summary>
		/// FlagIdx is passed to GetFlag as given; the AFlags values used elsewhere, such as
		/// RPTBOX_VISIBLE, are valid arguments.
		/// </summary>
		public bool BoxFlag (int BoxIdx,   int FlagIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return false;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.GetFlag(FlagIdx);
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 581, "CIDREObj.BoxFlag", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.GetFlag(FlagIdx);
				}
				return false;
			}
		}

		/// <summary>
		/// The generic form of set_BoxVisible for any flag index.
		/// </summary>
		public void set_BoxFlag (int BoxIdx,   int FlagIdx,   bool newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			if (RBox != null)
			{
				if (RBox.GetFlag(FlagIdx) != newVal)
				{
					AObjectChanged(RBox);
					RBox.SetFlag(FlagIdx, newVal);
					set_RD(true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 437, "CIDREObj.set_BoxFlag", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.SetFlag(FlagIdx, newVal);
				}
			}
		}

		/// <summary>
		/// -1 is the fallback, as in most integer box getters except the style and interline
		/// getters, which use 0.
		/// </summary>
		public int BoxStretch (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return -1;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.Stretch;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 582, "CIDREObj.BoxStretch", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.Stretch;
				}
				return -1;
			}
		}

		/// <summary>
		/// Same runtime/design-time rule as the other setters, applied to Stretch.
		/// </summary>
		public void set_BoxStretch (int BoxIdx,   int newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (RBox.Stretch != newVal)
				{
					AObjectChanged(RBox);
					RBox.Stretch = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 438, "CIDREObj.set_BoxStretch", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.Stretch = newVal;
				}
			}
		}

		/// <summary>
		/// Rotation is stored as an integer. The getter returns it as a double and uses -1 as its
		/// fallback.
		/// </summary>
		public double BoxRotation (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return -1;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.Rotation;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 583, "CIDREObj.BoxRotation", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.Rotation;
				}
				return -1;
			}
		}

		/// <summary>
		/// The setter truncates, so 45.9 is stored as 45. The comparison uses the untruncated
		/// value, so 45.9 against a stored 45 counts as a change.
		/// </summary>
		public void set_BoxRotation (int BoxIdx,   double newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (RBox.Rotation != newVal)
				{
					AObjectChanged(RBox);
					RBox.Rotation = (int)newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 439, "CIDREObj.set_BoxRotation", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.Rotation = (int)newVal;
				}
			}
		}

		/// <summary>
		/// -2 marks "no answer", which keeps it distinct from -1, the "no own colour" value used by
		/// InitMastroBox.
		/// </summary>
		public int BoxBackgroundColor (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return -2;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.GetBackColor();
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 584, "CIDREObj.BoxBackgroundColor", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.GetBackColor();	
				}
				return -2;
			}
		}

		/// <summary>
		/// Runtime and design-time boxes both go through SetBackColor rather than a plain field.
		/// </summary>
		public void set_BoxBackgroundColor (int BoxIdx,   int newCol)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (RBox.GetBackColor() != newCol)
				{
					AObjectChanged(RBox);
					RBox.SetBackColor(newCol);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 464, "CIDREObj.set_BoxBackgroundColor", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.SetBackColor(newCol);
				}
			}
		}

		/// <summary>
		/// Same -2 fallback as the background colour.
		/// </summary>
		public int BoxForegroundColor (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return -2;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.GetForeColor();
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 585, "CIDREObj.BoxForegroundColor", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.GetForeColor();
				}
				return -2;
			}
		}

		public void set_BoxForegroundColor (int BoxIdx,   int newCol)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (RBox.GetForeColor() != newCol)
				{
					AObjectChanged(RBox);
					RBox.SetForeColor(newCol);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 473, "CIDREObj.set_BoxForegroundColor", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.SetForeColor(newCol);
				}
			}
		}

		/// <summary>
		/// -1 is the fallback for horizontal alignment.
		/// </summary>
		public int BoxAlignment (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return -1;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.Alignment;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 586, "CIDREObj.BoxAlignment", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.Alignment;
				}
				return -1;
			}
		}

		public void set_BoxAlignment (int BoxIdx,   int newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			if (RBox != null)
			{
				if (RBox.Alignment != newVal)
				{
					AObjectChanged(RBox);
					RBox.Alignment = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 474, "CIDREObj.set_BoxAlignment", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.Alignment = newVal;	
				}
			}
		}

		/// <summary>
		/// Same shape as BoxAlignment, for the vertical alignment.
		/// </summary>
		public int BoxVAlignment (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return -1;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.VAlignment;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 586, "CIDREObj.BoxVAlignment", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.VAlignment;
				}
				return -1;
			}
		}

		public void set_BoxVAlignment (int BoxIdx,   int newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			if (RBox != null)
			{
				if (RBox.VAlignment != newVal)
				{
					AObjectChanged(RBox);
					RBox.VAlignment = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 474, "CIDREObj.set_BoxVAlignment", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.VAlignment = newVal;	
				}
			}
		}

		/// <summary>
		/// Font modifiers are read through GetFontMod, with an empty string as the fallback.
		/// </summary>
		public string BoxFontModifiers (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return "";

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.GetFontMod();
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 587, "CIDREObj.BoxFontModifiers", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.GetFontMod();
				}
				return "";
			}
		}
		/// <summary>
		/// The comparison uses the runtime GetFontMod value; the design-time path writes without a
		/// comparison.
		/// </summary>
		public void set_BoxFontModifiers (int BoxIdx,   string newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (!RBox.GetFontMod().Equals(newVal))
				{
					AObjectChanged(RBox);
					RBox.SetFontMod(newVal);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 475, "CIDREObj.set_BoxFontModifiers", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.SetFontMod(newVal);
				}
			}
		}

		/// <summary>
		/// A sub-form exists only on a runtime box, so outside formatting this returns null. Before
		/// that, it logs where the property can be read, depending on whether the box sits in a
		/// section or on a page.
		/// </summary>
		public WebForm BoxSubForm (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return null;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				return RBox.GetSubForm();
			}
			else
			{
				if (Book.DTTObj.Level>0)
				{
					if (Box.PSection!=null)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 465,"CIDREObj.BoxSubForm","Box "+GetObjName(Box.BoxID)+": The sub-form property can be read only inside BeforeFormatting or AfterFormatting of the section that contains this box");
					else
						Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 465,"CIDREObj.BoxSubForm","Box "+GetObjName(Box.BoxID)+": The sub-form property can be read only inside OnFormatting event of the page that contains this box");
				}
			}
			return null;
		}

		/// <summary>
		/// Only a runtime box accepts a form, and only when it holds neither a graph nor a
		/// sub-report. The change goes through neither AObjectChanged nor RD.
		/// </summary>
		public void set_BoxSubForm (int BoxIdx,   WebForm f)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (Box.SubGraph!=null)
				{
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 466,"CIDREObj.set_BoxSubForm","Box "+GetObjName(Box.BoxID)+": This box contains a graph thus you can't insert a form into it");
				}
				else if (Box.SubReport!=null)
				{
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 466,"CIDREObj.set_BoxSubForm","Box "+GetObjName(Box.BoxID)+": This box contains a sub-report thus you can't insert a form into it");
				}
				else if (RBox.SubForm!=f)
				{
					RBox.SetSubForm(f);
				}
			}
			else
			{
				if (Book.DTTObj.Level>0)
				{
					if (Box.PSection!=null)
						Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 467,"CIDREObj.set_BoxSubForm","Box "+GetObjName(Box.BoxID)+": SubForm can be set only inside BeforeFormatting or AfterFormatting of the section that contains this box");
					else
						Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 467,"CIDREObj.set_BoxSubForm","Box "+GetObjName(Box.BoxID)+": SubForm can be set only inside OnFormatting event of the page that contains this box");
				}
			}
		}

		/// <summary>
		/// Returns the whole VisProp bit set, with -1 as the fallback.
		/// </summary>
		public int BoxVisProp (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return -1;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.VisProp;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 588, "CIDREObj.BoxVisProp", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.VisProp;
				}
				return -1;
			}
		}

		/// <summary>
		/// Tests bits of VisProp and returns true when any bit of PropIdx is set. Unlike the other
		/// getters, unknown IDs and boxes without a runtime copy answer true.
		/// </summary>
		public bool BoxVisProp (int BoxIdx,   int PropIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return true;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return ((RBox.VisProp & PropIdx)!=0);
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 588, "CIDREObj.BoxVisProp", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return ((Box.VisProp & PropIdx)!=0);
				}
				return true;
			}
		}
		/// <summary>
		/// Clears the PropIdx bits and sets them again when newVal is true. Example: VisProp 0b101
		/// with PropIdx 0b100 and newVal false gives 0b001.
		/// </summary>
		public void set_BoxVisProp (int BoxIdx,   int PropIdx,   bool newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				int myVisProp = (RBox.VisProp &~PropIdx) | (newVal?PropIdx:0);
				if (RBox.VisProp != myVisProp)
				{
					AObjectChanged(RBox);
					RBox.VisProp = myVisProp;
					set_RD(true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 439, "CIDREObj.set_BoxVisProp", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.VisProp = (Box.VisProp &~PropIdx) | (newVal?PropIdx:0);
				}
			}
		}

		/// <summary>
		/// Badge text, with an empty string as the fallback.
		/// </summary>
		public string BoxBadge (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return "";

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.Badge;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 589, "CIDREObj.BoxBadge", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.Badge;
				}
				return "";
			}
		}
		public void set_BoxBadge (int BoxIdx,   string newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (!RBox.Badge.Equals(newVal))
				{
					AObjectChanged(RBox);
					RBox.Badge = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 439, "CIDREObj.set_BoxBadge", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.Badge = newVal;
				}
			}
		}


		/// <summary>
		/// Class name, with an empty string as the fallback.
		/// </summary>
		public string BoxClassName (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return "";

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
				return RBox.ClassName;
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 589, "CIDREObj.BoxClassName", "Box "+GetObjName(Box.BoxID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Box.ClassName;
				}
				return "";
			}
		}
		/// <summary>
		/// String comparison as for the tooltip; the runtime ClassName must not be null for Equals
		/// to run.
		/// </summary>
		public void set_BoxClassName (int BoxIdx,   string newVal)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);

			if (RBox != null)
			{
				if (!RBox.ClassName.Equals(newVal))
				{
					AObjectChanged(RBox);
					RBox.ClassName = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Box))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Box.BoxID), 439, "CIDREObj.set_BoxClassName", "Box "+GetObjName(Box.BoxID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Box.ClassName = newVal;
				}
			}
		}


		/// <summary>
		/// Span accessors follow the same runtime/design-time rule as the box accessors, with the
		/// inside-formatting-object test applied to the span.
		/// </summary>
		public string SpanText (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return "";

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.Text;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 590, "CIDREObj.SpanText", "Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.Text;
				}
				return "";
			}
		}
		public void set_SpanText (int SpanIdx,   string newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (!RSpan.Text.Equals(newVal))
				{
					AObjectChanged(RSpan);
					RSpan.Text = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 440, "CIDREObj.set_SpanText", "Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.Text = newVal;
				}
			}
		}

		/// <summary>
		/// Values exist only on runtime spans. Outside formatting, or without a runtime copy, the
		/// result is an empty IDVariant.
		/// </summary>
		public IDVariant SpanValue (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return new IDVariant ();

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			if (Book.FormattingObj != null)
			{
				ARptSpan RSpan = (ARptSpan)Book.GetFormattingObj(Span);
				if (RSpan != null)
					return RSpan.Value;
			}
			return new IDVariant();
		}

		/// <summary>
		/// Outside formatting the call does nothing and logs nothing. A different value goes
		/// through SetNewValue instead of a plain assignment.
		/// </summary>
		public void set_SpanValue (int SpanIdx,   IDVariant newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			if (Book.FormattingObj != null)
			{
				ARptSpan RSpan = (ARptSpan)Book.GetFormattingObj(Span);
				if (RSpan != null)
				{
					if (!RSpan.Value.Equals (newVal))
					{
						AObjectChanged(RSpan);
						RSpan.SetNewValue(newVal);
						set_RD (true);
					}
				}
			}
		}

		/// <summary>
		/// Visibility is the RPTSPAN_VISIBLE flag, with false as the fallback.
		/// </summary>
		public bool SpanVisible (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return false;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.GetFlag((int)AFlags.RPTSPAN_VISIBLE);
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 591,"CIDREObj.SpanVisible","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.GetFlag((int)AFlags.RPTSPAN_VISIBLE);
				}
				return false;
			}
		}

		public void set_SpanVisible (int SpanIdx,   bool newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (RSpan.GetFlag((int)AFlags.RPTSPAN_VISIBLE) != newVal)
				{
					AObjectChanged(RSpan);
					RSpan.SetFlag((int)AFlags.RPTSPAN_VISIBLE, newVal);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 441,"CIDREObj.set_SpanVisible","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.SetFlag((int)AFlags.RPTSPAN_VISIBLE, newVal);
				}
			}
		}

		/// <summary>
		/// The enabled state is the RPTSPAN_ENABLED flag, with false as the fallback.
		/// </summary>
		public bool SpanEnabled (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return false;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj != null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.GetFlag((int)AFlags.RPTSPAN_ENABLED);
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 592,"CIDREObj.SpanEnabled","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.GetFlag((int)AFlags.RPTSPAN_ENABLED);
				}
				return false;
			}
		}

		public void set_SpanEnabled (int SpanIdx,   bool newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (RSpan.GetFlag((int)AFlags.RPTSPAN_ENABLED) != newVal)
				{
					AObjectChanged(RSpan);
					RSpan.SetFlag((int)AFlags.RPTSPAN_ENABLED, newVal);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 442,"CIDREObj.set_SpanEnabled","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.SetFlag((int)AFlags.RPTSPAN_ENABLED, newVal);
				}
			}
		}

		/// <summary>
		/// The active state is the RPTSPAN_ACTIVE flag, with false as the fallback.
		/// </summary>
		public bool SpanActive (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return false;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.GetFlag((int)AFlags.RPTSPAN_ACTIVE);
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 593,"CIDREObj.SpanActive","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.GetFlag((int)AFlags.RPTSPAN_ACTIVE);
				}
				return false;
			}
		}

		public void set_SpanActive (int SpanIdx,   bool newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (RSpan.GetFlag((int)AFlags.RPTSPAN_ACTIVE) != newVal)
				{
					AObjectChanged(RSpan);
					RSpan.SetFlag((int)AFlags.RPTSPAN_ACTIVE, newVal);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 443,"CIDREObj.set_SpanActive","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.SetFlag((int)AFlags.RPTSPAN_ACTIVE, newVal);
				}
			}
		}

		/// <summary>
		/// Returns the span's VisAttrIdx, or 0 as the fallback.
		/// </summary>
		public int SpanVisualStyle (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return 0;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.VisAttrIdx;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 594,"CIDREObj.SpanVisualStyle","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.VisAttrIdx;
				}
				return 0;
			}

		}
		/// <summary>
		/// The runtime style is stored as a short. The style is assigned both before and after a
		/// non-null value is passed through SetNewValue again, so the span ends with newVal
		/// whatever that call does.
		/// </summary>
		public void set_SpanVisualStyle (int SpanIdx,   int newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (RSpan.VisAttrIdx != (short)newVal)
				{
					AObjectChanged(RSpan);
					RSpan.VisAttrIdx = (short)newVal;
					if (RSpan.Value.Type != IDVariant.C_VAR_NULL)
						RSpan.SetNewValue (RSpan.Value);
					RSpan.VisAttrIdx = (short)newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 444,"CIDREObj.set_SpanVisualStyle","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.VisAttrIdx = (short)newVal;	
				}
			}
		}

		/// <summary>
		/// Tooltip text, with an empty string as the fallback.
		/// </summary>
		public string SpanToolTip (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return "";

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);
			if (RSpan != null)
				return RSpan.ToolTip;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 595,"CIDREObj.SpanToolTip","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.ToolTip;
				}
				return "";
			}
		}
		public void set_SpanToolTip (int SpanIdx,   string newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);
			if (RSpan != null)
			{
				if (!RSpan.ToolTip.Equals(newVal))			
				{
					AObjectChanged(RSpan);
					RSpan.ToolTip = newVal;
					set_RD(true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 445,"CIDREObj.set_SpanToolTip","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.ToolTip = newVal;
				}
			}
		}

		/// <summary>
		/// -1 is the fallback for span stretch.
		/// </summary>
		public int SpanStretch (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return -1;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.Stretch;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 596,"CIDREObj.SpanStretch","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.Stretch;
				}
				return -1;
			}
		}
		public void set_SpanStretch (int SpanIdx,   int newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (RSpan.Stretch != newVal)
				{
					AObjectChanged(RSpan);
					RSpan.Stretch = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 446,"CIDREObj.set_SpanStretch","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.Stretch = newVal;	
				}
			}
		}

		/// <summary>
		/// Span colours are plain fields, unlike the box's SetBackColor; -2 is the fallback.
		/// </summary>
		public int SpanBackgroundColor (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return -2;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.BackColor;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 597,"CIDREObj.SpanBackgroundColor","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.BackColor;
				}
				return -2;
			}
		}

		public void set_SpanBackgroundColor (int SpanIdx,   int newCol)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (RSpan.BackColor != newCol)
				{
					AObjectChanged(RSpan);
					RSpan.BackColor = newCol;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 468,"CIDREObj.set_SpanBackgroundColor","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.BackColor = newCol;
				}
			}
		}

		/// <summary>
		/// Same -2 fallback as the span background colour.
		/// </summary>
		public int SpanForegroundColor (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return -2;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.ForeColor;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 598,"CIDREObj.SpanForegroundColor","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.ForeColor;
				}
				return -2;
			}
		}
		public void set_SpanForegroundColor (int SpanIdx,   int newCol)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (RSpan.ForeColor != newCol)
				{
					AObjectChanged(RSpan);
					RSpan.ForeColor = newCol;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 469,"CIDREObj.set_SpanForegroundColor","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.ForeColor = newCol;	
				}
			}
		}

		/// <summary>
		/// Font modifiers as a plain string, with an empty string as the fallback.
		/// </summary>
		public string SpanFontModifiers (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return "";

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.FontMod;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 599,"CIDREObj.SpanFontModifiers","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.FontMod;
				}
				return "";
			}
		}
		public void set_SpanFontModifiers (int SpanIdx,   string newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (!RSpan.FontMod.Equals(newVal))
				{
					AObjectChanged(RSpan);
					RSpan.FontMod = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 470,"CIDREObj.set_SpanFontModifiers","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.FontMod = newVal;
				}
			}
		}

		public string SpanMask (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return "";

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.Mask;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 600,"CIDREObj.SpanMask","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.Mask;
				}
				return "";
			}
		}
		/// <summary>
		/// A new mask makes a non-null value pass through SetNewValue again, so the value is
		/// formatted with that mask.
		/// </summary>
		public void set_SpanMask (int SpanIdx,   string newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (!RSpan.Mask.Equals(newVal))
				{
					AObjectChanged(RSpan);
					RSpan.Mask = newVal;
					if (RSpan.Value.Type != IDVariant.C_VAR_NULL)
						RSpan.SetNewValue (RSpan.Value);
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 471,"CIDREObj.set_SpanMask","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.Mask = newVal;
				}
			}
		}

		/// <summary>
		/// Watermark text, with an empty string as the fallback.
		/// </summary>
		public string SpanWatermark (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return "";

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.Watermark;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 601,"CIDREObj.SpanWatermark","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.Watermark;
				}
				return "";
			}
		}
		public void set_SpanWatermark (int SpanIdx,   string newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (!RSpan.Watermark.Equals(newVal))
				{
					AObjectChanged(RSpan);
					RSpan.Watermark = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 472,"CIDREObj.set_SpanWatermark","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.Watermark = newVal;	
				}
			}
		}

		/// <summary>
		/// Class name, with an empty string as the fallback.
		/// </summary>
		public string SpanClassName (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return "";

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
				return RSpan.ClassName;
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType != C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 601,"CIDREObj.SpanClassName","Box "+GetObjName(Span.SpanID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
					return Span.ClassName;
				}
				return "";
			}
		}
		public void set_SpanClassName (int SpanIdx, string newVal)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				if (!RSpan.ClassName.Equals(newVal))
				{
					AObjectChanged(RSpan);
					RSpan.ClassName = newVal;
					set_RD (true);
				}
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 472,"CIDREObj.set_SpanClassName","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.ClassName = newVal;	
				}
			}
		}


		/// <summary>
		/// Replaces the list with a new empty one without checking whether it was already empty, so
		/// every runtime call snapshots the span and raises RD.
		/// </summary>
		public void EmptySpanValueList (int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			if (RSpan != null)
			{
				AObjectChanged(RSpan);
				RSpan.ValueList=new ArrayList();
				set_RD (true);
			}
			else
			{
				if (!Book.IsChildOfFormattingObj(Span))
				{
					if (Book.FormattingType!=C_FT_NONE)
						if (Book.DTTObj.Level>0)
							Book.DTTObj.AddMsg(2, GetRTCGuid(Span.SpanID), 447,"CIDREObj.EmptySpanValueList","Span "+GetObjName(Span.SpanID)+": Changing properties while a formatting event is firing but the object is not inside the one that fired the event -> Changing object's design time property");
					Span.ValueList = new ArrayList();	
				}
			}
		}


		/// <summary>
		/// Section accessors choose the runtime type from FormattingType: ASectionState under
		/// C_FT_AFTER_ALL, and ASection during the section before and after events. Without a
		/// runtime copy the design-time section is used in every case; there is no
		/// inside-the-formatting-object test as for boxes.
		/// </summary>
		public double SectionHeight (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return 0.0;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetHeight();
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetHeight();
				}
			}
			if (Book.FormattingType!=C_FT_NONE)
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 602,"CIDREObj.SectionHeight","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");

			return Section.GetHeight();
		}

		/// <summary>
		/// Under C_FT_AFTER_ALL the state object is changed directly, without AObjectChanged or RD.
		/// During the section events the usual compare, snapshot and RD steps apply.
		/// </summary>
		public void set_SectionHeight (int SectionIdx,   double newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.SetHeight(newVal);
						return;
					}
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						if (RSection.GetHeight() != newVal)
						{
							AObjectChanged(RSection);
							RSection.SetHeight(newVal);
							set_RD (true);
						}
						return;
					}
				}
			}
			// When nothing at runtime took the value, a write during AfterFormatting gets its own
			// message, and the design-time height is changed anyway.
			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 448,"CIDREObj.set_SectionHeight","Section "+GetObjName(Section.SectionID)+": Changing Height during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 449,"CIDREObj.set_SectionHeight","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			Section.SetHeight(newVal);
		}

		/// <summary>
		/// Visibility is the RPTSECTION_VISIBLE flag, read through the same type selection as
		/// SectionHeight.
		/// </summary>
		public bool SectionVisible (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return false;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetFlag((int) AFlags.RPTSECTION_VISIBLE);
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetFlag((int) AFlags.RPTSECTION_VISIBLE);
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 603,"CIDREObj.SectionVisible","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return Section.GetFlag((int) AFlags.RPTSECTION_VISIBLE);
		}

		/// <summary>
		/// Same branches as set_SectionHeight, applied to the visibility flag.
		/// </summary>
		public void set_SectionVisible (int SectionIdx,   bool newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.SetFlag((int) AFlags.RPTSECTION_VISIBLE, newVal);
						return;
					}
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						if (RSection.GetFlag((int) AFlags.RPTSECTION_VISIBLE) != newVal)
						{
							AObjectChanged(RSection);
							RSection.SetFlag((int) AFlags.RPTSECTION_VISIBLE, newVal);
							set_RD (true);
						}
						return;
					}
				}
			}
			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 450,"CIDREObj.set_SectionVisible","Section "+GetObjName(Section.SectionID)+": Changing Visibility during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 451,"CIDREObj.set_SectionVisible","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			Section.SetFlag((int) AFlags.RPTSECTION_VISIBLE, newVal);
		}

		/// <summary>
		/// Same lookup as the other section getters, with the two section events handled in
		/// separate branches.
		/// </summary>
		public bool SectionShowChildren (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return false;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetFlag((int) AFlags.RPTSECTION_SHOW_CHILDREN);
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetFlag((int) AFlags.RPTSECTION_SHOW_CHILDREN);
				}
				else if ((Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetFlag((int) AFlags.RPTSECTION_SHOW_CHILDREN);
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 604,"CIDREObj.SectionShowChildren","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return Section.GetFlag((int) AFlags.RPTSECTION_SHOW_CHILDREN);
		}

		/// <summary>
		/// ShowChildren is also kept in PSectionState entries in the report's PermStatesList. Each
		/// runtime branch finds or creates the entry and sets the flag there as well.
		/// </summary>
		public void set_SectionShowChildren (int SectionIdx,   bool newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.SetFlag((int) AFlags.RPTSECTION_SHOW_CHILDREN, newVal);
						// Under C_FT_AFTER_ALL a new permanent state takes the section's ID, the
						// source's current position and the runtime flags, with PageNum -1 meaning
						// no particular page.
						PSectionState PSec = Section.Parent.GetPermanentState(RSection);
						if (PSec == null)
						{
							PSec = new PSectionState();
							Section.Parent.PermStatesList.Add(PSec);
							PSec.SectionID = Section.SectionID;
							PSec.DSECurrentPosition = Section.Parent.DSE.GetCurrentPosition();
							PSec.Flags = RSection.GetFlags();
							PSec.PageNum = -1;
						}
						PSec.SetFlag((int) AFlags.RPTSECTION_SHOW_CHILDREN, newVal);
						return;
					}
				}
				else if (Book.FormattingType == C_FT_SECTION_BEFORE)
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						// During BeforeFormatting the entry is keyed by the parent section and
						// this runtime section's data position, and it records the page being
						// formatted.
						PSectionState PSec = RSection.ParentSection.Parent.GetPermanentState(RSection.ParentSection.SectionID, RSection.DSEPosition);
						if (PSec == null)
						{
							PSec = new PSectionState();
							RSection.ParentSection.Parent.PermStatesList.Add(PSec);
							PSec.SectionID = RSection.ParentSection.SectionID;
							PSec.DSECurrentPosition = RSection.DSEPosition;
							PSec.Flags = RSection.GetFlags();
							PSec.PageNum = RSection.Parent.PageNum;
						}
						PSec.SetFlag((int)AFlags.RPTSECTION_SHOW_CHILDREN, newVal);

						// When a page is being printed, it is refreshed and printed again at once.
						// A GH_PageNum other than -1 replaces the printing page as the page to
						// redo.
						if (Book.PE.PrintingPage != null)
						{
							int pageNum = Book.PE.PrintingPage.PageNum;
							if (PSec.GH_PageNum != -1)
								pageNum = PSec.GH_PageNum;
							// For a repeating group header, entries in every report for the same
							// section at the same group-header position are removed when they have
							// no page or lie after that page. j-- keeps the loop on the element
							// that moved into the removed slot.
							if (Section.SectType == IDREGlb.SECT_GROUPHEADER && Section.GetFlag ((int) AFlags.RPTSECTION_REPEAT))
							{
								for (int i=0; i<Book.ReportsList.Count; i++)
								{
									CReport Report = (CReport) Book.ReportsList[i];
									for (int j=0; j<Report.PermStatesList.Count; j++)
									{
										PSectionState PSecState = (PSectionState) Report.PermStatesList[j];
										if (PSecState.PageNum == -1 || PSecState.PageNum > pageNum)
											if (PSecState.SectionID == Section.SectionID)
												if (PSecState.GH_DSECurrentPosition == PSec.GH_DSECurrentPosition)
													Report.PermStatesList.RemoveAt(j--);
									}
								}
							}
							Book.RefreshPages(pageNum);
							Book.PrintPages(pageNum, pageNum);
						}
						return;
					}
				}
			}

			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 452,"CIDREObj.set_SectionShowChildren","Section "+GetObjName(Section.SectionID)+": Changing ShowChildren flag during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 453,"CIDREObj.set_SectionShowChildren","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			// A design-time change discards every permanent entry for this section in all reports,
			// so only the new design-time value remains.
			if (Section.GetFlag((int)AFlags.RPTSECTION_SHOW_CHILDREN) != newVal)
			{
				Section.SetFlag((int) AFlags.RPTSECTION_SHOW_CHILDREN, newVal);
				for (int i=0; i<Book.ReportsList.Count; i++)
				{
					CReport Report = (CReport) Book.ReportsList[i];
					for (int j=0; j<Report.PermStatesList.Count; j++)
					{
						PSectionState PSec = (PSectionState) Report.PermStatesList[j];
						if (PSec.SectionID == Section.SectionID)
							Report.PermStatesList.RemoveAt(j--);
					}
				}
			}
		}

		/// <summary>
		/// Generic flag read with the same runtime type selection.
		/// </summary>
		public bool SectionFlag (int SectionIdx,   int FlagIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return false;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetFlag(FlagIdx);
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetFlag(FlagIdx);
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingType!=C_FT_NONE)			
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 605,"CIDREObj.SectionFlag","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return Section.GetFlag(FlagIdx);
		}

		/// <summary>
		/// Generic flag write with the same branches as set_SectionVisible.
		/// </summary>
		public void set_SectionFlag (int SectionIdx,   int FlagIdx,   bool newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.SetFlag(FlagIdx, newVal);
						return;
					}
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						if (RSection.GetFlag(FlagIdx) != newVal)
						{
							AObjectChanged(RSection);
							RSection.SetFlag(FlagIdx, newVal);
							set_RD (true);
						}
						return;
					}
				}
			}
			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 454,"CIDREObj.set_SectionFlag","Section "+GetObjName(Section.SectionID)+": Changing flag during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 455,"CIDREObj.set_SectionFlag","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			Section.SetFlag(FlagIdx, newVal);
		}

		/// <summary>
		/// Returns the style index from the state object, the runtime section or the design-time
		/// section.
		/// </summary>
		public int SectionVisualStyle (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return 0;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.VisAttrIdx;
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.VisAttrIdx;
				}
			}

			if (Book.DTTObj.Level>0)
				if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 606,"CIDREObj.SectionVisualStyle","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return Section.VisAttrIdx;
		}

		/// <summary>
		/// Under C_FT_AFTER_ALL the style is written directly; during section events it goes
		/// through the compare, snapshot and RD steps.
		/// </summary>
		public void set_SectionVisualStyle (int SectionIdx,   int newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.VisAttrIdx = newVal;
						return;
					}
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						if (RSection.VisAttrIdx != newVal)
						{
							AObjectChanged(RSection);
							RSection.VisAttrIdx = newVal;
							set_RD (true);
						}
						return;
					}
				}
			}
			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 456,"CIDREObj.set_SectionVisualStyle","Section "+GetObjName(Section.SectionID)+": Changing VisualStyle during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 457,"CIDREObj.set_SectionVisualStyle","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			Section.VisAttrIdx = newVal;
		}

		/// <summary>
		/// Levels are 0-based internally and 1-based to callers: the getter adds 1 and the setter
		/// subtracts 1.
		/// </summary>
		public int SectionGroupLevel (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return 0;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			return Section.GroupLevel+1;
		}
		/// <summary>
		/// Moves a group to another level. The move is refused, with a log message, while any
		/// formatting object is set.
		/// </summary>
		public void set_SectionGroupLevel (int SectionIdx,   int newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.DTTObj.Level>0)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 458,"CIDREObj.set_SectionGroupLevel","Section "+GetObjName(Section.SectionID)+": Changing of GroupLevel property is not is not allowed during a formatting event -> Skipping operation");
			}
			else
			{
				if ((Section.Parent.DSE.GroupArray.Count == 0) && (Section.Parent.DSE.GroupStringArray.Count > 0)) //Only initialize GroupArray if it needs to
					Section.Parent.DSE.CreateGroups();

				newVal--;
				// Out-of-range levels and the current level are ignored. Example: groups A, B and
				// C at levels 0, 1 and 2; moving A to caller level 3 (internal 2) shifts B to 0
				// and C to 1, and A's header and footer both get 2.
				if (newVal >= 0 && newVal < Section.Parent.DSE.GroupArray.Count && Section.GroupLevel != newVal)
				{
					//Re-order GroupStringArray
					int FromPos = Section.GroupLevel; 
					string NewDBFieldName = (string)Section.Parent.DSE.GroupStringArray[FromPos];
					int NewFieldIndex = (int)Section.Parent.DSE.GroupArray[FromPos];

					int i;
					for (i=0; i < Section.Parent.SectionsList.Count; i++)
					{
						CSection AuxSection = (CSection)Section.Parent.SectionsList[i];
						if (AuxSection.SectType== IDREGlb.SECT_GROUPHEADER || AuxSection.SectType == IDREGlb.SECT_GROUPFOOTER) //Only the Group Header and Footer sections are really groups.
							if (AuxSection != Section)
							{
								// A group's header and footer share DBFieldName and move together.
								// Other groups between the old and the new level slide one step
								// toward the vacated level.
								if (AuxSection.DBFieldName.Equals(Section.DBFieldName))
									AuxSection.GroupLevel = newVal;
								else if (AuxSection.GroupLevel <= Math.Max(Section.GroupLevel, newVal) && AuxSection.GroupLevel >= Math.Min(Section.GroupLevel, newVal))
								{
									if (newVal > Section.GroupLevel)
										AuxSection.GroupLevel--;
									else
										AuxSection.GroupLevel++;
								}
							}
					}

					Section.GroupLevel = newVal;
					// The moved entry is taken out of both group arrays and reinserted at the new
					// level, so GroupStringArray and GroupArray stay aligned.
					Section.Parent.DSE.GroupStringArray.RemoveAt(FromPos);
					Section.Parent.DSE.GroupArray.RemoveAt(FromPos);
					Section.Parent.DSE.GroupStringArray.Insert(newVal, NewDBFieldName);
					Section.Parent.DSE.GroupArray.Insert(newVal, NewFieldIndex);

					//Re-order Section List
					for (i=0; i < Section.Parent.SectionsList.Count; i++)
					{
						CSection AuxSection = (CSection)Section.Parent.SectionsList[i];
						// Group headers are sorted by ascending level within the slots they
						// already occupy. A later header with a lower level is swapped in, and the
						// scan restarts from the beginning (i = -1 becomes 0 after the increment).
						if (AuxSection.SectType== IDREGlb.SECT_GROUPHEADER)
						{
							for (int j=i; j < Section.Parent.SectionsList.Count; j++)
							{
								CSection AuxSection2 = (CSection)Section.Parent.SectionsList[j];
								if (AuxSection2.SectType == IDREGlb.SECT_GROUPHEADER && AuxSection.GroupLevel > AuxSection2.GroupLevel)
								{
									Section.Parent.SectionsList[i] = AuxSection2;
									Section.Parent.SectionsList[j] = AuxSection;
									i = -1;
									break;
								}
							}
						}
					}
					for (i=0; i < Section.Parent.SectionsList.Count; i++)
					{
						CSection AuxSection = (CSection)Section.Parent.SectionsList[i];
						// Footers are sorted the same way, but by descending level.
						if (AuxSection.SectType== IDREGlb.SECT_GROUPFOOTER)
						{
							for (int j=i; j < Section.Parent.SectionsList.Count; j++)
							{
								CSection AuxSection2 = (CSection)Section.Parent.SectionsList[j];
								if (AuxSection2.SectType == IDREGlb.SECT_GROUPFOOTER && AuxSection.GroupLevel < AuxSection2.GroupLevel)
								{
									Section.Parent.SectionsList[i] = AuxSection2;
									Section.Parent.SectionsList[j] = AuxSection;
									i = -1;
									break;
								}
							}
						}
					}

					Section.Parent.DSE.OrderGroups();
				}
			}
		}

		/// <summary>
		/// Returns the column count from the state object, the runtime section or the design-time
		/// section.
		/// </summary>
		public long SectionColumns (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return 0;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.NumCol;
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.NumCol;
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 607,"CIDREObj.SectionColumns","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return Section.NumCol;
		}
		/// <summary>
		/// Only the C_FT_AFTER_ALL state object accepts a runtime column count. During section
		/// events the value goes to the design-time section, with the AfterFormatting message when
		/// that event is running.
		/// </summary>
		public void set_SectionColumns (int SectionIdx, int newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = null;
					RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.NumCol = newVal;
						return;
					}
				}
			}
			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 459,"CIDREObj.set_SectionColumns","Section "+GetObjName(Section.SectionID)+": Changing ColumnNumber during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 460,"CIDREObj.set_SectionColumns","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			Section.NumCol = newVal;
		}

		/// <summary>
		/// Column spacing is read through GetColSpace at every level.
		/// </summary>
		public double SectionColSpace (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return 0.0;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetColSpace();
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetColSpace();
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 608,"CIDREObj.SectionColSpace","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return Section.GetColSpace();
		}
		/// <summary>
		/// Same restriction as set_SectionColumns: only C_FT_AFTER_ALL changes the runtime value.
		/// </summary>
		public void set_SectionColSpace (int SectionIdx,   double newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.SetColSpace(newVal);
						return;
					}
				}
			}
			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 461,"CIDREObj.set_SectionColSpace","Section "+GetObjName(Section.SectionID)+": Changing ColumnSpace during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 462,"CIDREObj.set_SectionColSpace","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			Section.SetColSpace(newVal);
		}

		public string SectionClassName (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return "";

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.ClassName;
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.ClassName;
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 608,"CIDREObj.SectionClassName","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return Section.ClassName;
		}
		/// <summary>
		/// The runtime ClassName may be null, so the comparison treats null and a string as
		/// different and two nulls as equal.
		/// </summary>
		public void set_SectionClassName (int SectionIdx,   string newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						RSection.ClassName = newVal;
						return;
					}
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
					{
						if ((RSection.ClassName!=null && !RSection.ClassName.Equals(newVal)) || (RSection.ClassName==null && newVal!=null))
						{
							AObjectChanged(RSection);
							RSection.ClassName = newVal;
							set_RD (true);
						}
						return;
					}
				}
			}
			if (Book.DTTObj.Level>0)
			{
				if (Book.FormattingObj!=null && Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 456,"CIDREObj.set_SectionClassName","Section "+GetObjName(Section.SectionID)+": Changing ClassName during AfterFormatting event is not allowed -> Changing section's design time property");
				else if (Book.FormattingType!=C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 457,"CIDREObj.set_SectionClassName","Section "+GetObjName(Section.SectionID)+": Changing properties while a formatting event is firing but the object is not the one that fired the event -> Changing object's design time property");
			}
			Section.ClassName = newVal;
		}

		/// <summary>
		/// A position exists only at runtime. Without a runtime section the result is 0.0, not a
		/// design-time value.
		/// </summary>
		public double GetSectionYPos (int SectionIdx)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return 0.0;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetYPos();
				}
				else if ((Book.FormattingType == C_FT_SECTION_BEFORE)||
					(Book.FormattingType == C_FT_SECTION_AFTER))
				{
					ASection RSection = (ASection)Book.GetFormattingObj(Section);
					if (RSection!=null)
						return RSection.GetYPos();
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingType != C_FT_NONE)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 609,"CIDREObj.GetSectionYPos","Section "+GetObjName(Section.SectionID)+": Reading properties while a formatting event is firing but the object is not the one that fired the event -> Return object's design time property");
			return 0.0;
		}

		/// <summary>
		/// Reprint is set only on a C_FT_AFTER_ALL state object. The message is written when no
		/// formatting object exists or during AfterFormatting; otherwise the call ends silently,
		/// whether or not anything was set.
		/// </summary>
		public void SetSectionReprint (int SectionIdx,   bool newVal)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			if (Book.FormattingObj!=null)
			{
				if (Book.FormattingType == C_FT_AFTER_ALL)
				{
					ASectionState RSection = (ASectionState)Book.GetFormattingObj(Section);
					if (RSection!=null)
						RSection.Reprint = newVal;
				}
			}
			if (Book.DTTObj.Level>0)
				if (Book.FormattingObj==null || Book.FormattingType == C_FT_SECTION_AFTER)
					Book.DTTObj.AddMsg(2, GetRTCGuid(Section.SectionID), 463,"CIDREObj.SetSectionReprint","Section "+GetObjName(Section.SectionID)+": Reprint can only be called during BeforeFormatting event -> Skipping operation");
		}


		//Report's properties

		public bool ReportVisible (int ReportIdx)
		{
			// Report properties act on the design-time report only, with no runtime lookup.
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return false;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (Rep!=null)
				return Rep.GetFlag((int)AFlags.RPTREPORT_VISIBLE);

			return false;
		}

		public void set_ReportVisible (int ReportIdx,   bool newVal)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (Rep!=null)
				Rep.SetFlag((int)AFlags.RPTREPORT_VISIBLE, newVal);
		}

		/// <summary>
		/// Reads the row limit stored on the report's data source, which must be attached.
		/// </summary>
		public int ReportMaxRows (int ReportIdx)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return 0;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (Rep!=null)
				return Rep.DSE.MaxRows;
			
			return 0;
		}

		public void set_ReportMaxRows (int ReportIdx,   int newVal)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (Rep!=null)
				Rep.DSE.MaxRows=newVal;
		}

		/// <summary>
		/// The short form reprints after reloading.
		/// </summary>
		public void ReportRefreshQuery (int ReportIdx)
		{
			ReportRefreshQuery(ReportIdx, true);
		}
		/// <summary>
		/// The total page count is marked unconfirmed because the data changed. With flReprint the
		/// book is refreshed from page 1 and the page in preview is printed again. Without it the
		/// caller does the refresh, as RefreshQuery does once for all reports.
		/// </summary>
		public void ReportRefreshQuery (int ReportIdx, bool flReprint)
		{
			
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			Rep.DSE.Close( true);
			if (Rep.DSE is CDSEDB)
				((CDSEDB)Rep.DSE).UpdateParam(true);

			if (Book.DTTObj.Level>0)
				Book.DTTObj.AddMsg(3, GetRTCGuid(Rep.ReportID), 568,"CIDREObj.ReportRefreshQuery","Report "+GetObjName(Rep.ReportID)+": Refreshing report's query");

			Book.TotalPagesNumberConf=false;
			if (flReprint)
			{
				int PageNum = -1;
				if (Book.PE.PrintingPage!=null)
					PageNum = Book.PE.PrintingPage.PageNum;
				Book.RefreshPages (1);
				if (PageNum!=-1)
				{
					if (Book.DTTObj.Level>0)
						Book.DTTObj.AddMsg(3, GetRTCGuid(Rep.ReportID), 569,"CIDREObj.ReportRefreshQuery","Report "+GetObjName(Rep.ReportID)+": The book was showing page "+PageNum+" in preview -> Reformatting up to that page");
					Book.PrintPages(PageNum, PageNum);
				}
			}
		}

		/// <summary>
		/// Short forms: no order-by clause, and replacement of the existing order-by.
		/// </summary>
		public void SetReportWhereClause (int ReportIdx,   string WhereClause)
		{
			SetReportWhereClause( ReportIdx,   WhereClause, "");
		}

		public void SetReportWhereClause (int ReportIdx,   string WhereClause,   string OrderByClause)
		{
			SetReportWhereClause( ReportIdx,  WhereClause,   OrderByClause, true);
		}

		/// <summary>
		/// ReportIdx -1 picks the first report in ReportsList. CallerIdx holds an ID in the
		/// caller's numbering because ReportRefreshQuery maps it forward again. For example, if old
		/// ID 9 became 12, the lookup uses 12 while CallerIdx stays 9; in the -1 case it is derived
		/// back as 9. Only CDSEDB sources take the clause; others are neither changed nor
		/// refreshed.
		/// </summary>
		public void SetReportWhereClause (int ReportIdx,   string WhereClause,   string OrderByClause, bool flReplaceOrderBy)
		{
			CReport Rep;
			int CallerIdx = ReportIdx;
			if (ReportIdx == -1) //We have one report in all the book...
			{
				Rep = (CReport)Book.ReportsList[0];
				ReportIdx = Rep.ReportID;
				CallerIdx = GetNewID2OldID(ReportIdx);
			}
			else 
			{
				ReportIdx = GetOldID2NewID(ReportIdx);
				if (ReportIdx == 0)
					return;
				Rep = (CReport)FindObjByID(ReportIdx);
			}

			if (Rep!=null && Rep.DSE is CDSEDB)
			{
				((CDSEDB)Rep.DSE).MergeWhereClause(WhereClause, OrderByClause, flReplaceOrderBy);
				ReportRefreshQuery(CallerIdx); 
			}
		}

		/// <summary>
		/// SectionIdx and RecNumOrHash are passed to the report without mapping.
		/// </summary>
		public bool ReportSelectSection (int ReportIdx,   int SectionIdx,   IDVariant RecNumOrHash)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return false;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (Rep!=null)
				return Rep.SelectSection(SectionIdx, RecNumOrHash);

			return false;
		}

		//Mapping

		public void SetObjName (int ObjIdx,   string Name)
		{
			// The Set* methods here store at the index as given, while the Get* methods first map
			// it through GetOldID2NewID, so readers may pass IDs from before the reload.
			IDREGlb.SetArraySize(NameMap, ObjIdx+1);
			NameMap[ObjIdx] = Name;
		}
		/// <summary>
		/// An index past the table gives an empty string.
		/// </summary>
		public string GetObjName(int ObjIdx)
		{
			ObjIdx = GetOldID2NewID(ObjIdx);
			string st = "";
			if (ObjIdx < NameMap.Count)
				st = (string)NameMap[ObjIdx];
			return st;
		}
		public void SetObjCode(int ObjIdx,   string Code)
		{
			Code2IndexMap[Code] = ObjIdx;
			IDREGlb.SetArraySize(Index2CodeMap, ObjIdx+1);
			Index2CodeMap[ObjIdx] = Code;
		}
		public string GetObjCode(int ObjIdx)
		{
			ObjIdx = GetOldID2NewID(ObjIdx);
			string st = "";
			if (ObjIdx < Index2CodeMap.Count)
				st = (string)Index2CodeMap[ObjIdx];
			return st;
		}
		/// <summary>
		/// Uses the Dictionary indexer, so an unregistered code throws KeyNotFoundException rather
		/// than returning null.
		/// </summary>
		public object GetObjByCode(string Code)
		{
			int ObjIdx = (int) Code2IndexMap[Code];
			object o = FindObjByID(ObjIdx);
			return o;
		}
	
		/// <summary>
		/// These GUIDs are what ResetBook snapshots and CalcBookNewIDs matches across a reload.
		/// </summary>
		public void SetRTCGuid(int ObjIdx,   string Guid)
		{
			IDREGlb.SetArraySize(GUIDMap, ObjIdx+1);
			GUIDMap[ObjIdx] = Guid;
		}

		public string GetRTCGuid(int ObjIdx)
		{
			ObjIdx = GetOldID2NewID(ObjIdx);
			string st = "";
			if (ObjIdx < GUIDMap.Count)
				st = (string)GUIDMap[ObjIdx];
			return st;
		}

		/// <summary>
		/// Linear search over current indexes; returns -1 when the GUID is not registered.
		/// </summary>
		public int GetRTCID(string Guid)
		{
			for (int i=0; i<GUIDMap.Count; i++)
			{
				if (((string)GUIDMap[i]).Equals(Guid))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// For a book, the Mask bits of Flags take newVal's bits. The other objects receive Mask
		/// from SetFlag together with whether any masked bit of newVal is set.
		/// </summary>
		public void SetFlags (int ObjIdx,   int newVal, int Mask)
		{
			ObjIdx = GetOldID2NewID(ObjIdx);
			if (ObjIdx == 0)
				return;

			object AObj = FindObjByID(ObjIdx);
			if (AObj is CBook)
				((CBook)AObj).Flags = ((CBook)AObj).Flags&~Mask | (newVal&Mask);
			if (AObj is CRptBox)
				((CRptBox)AObj).SetFlag (Mask, (newVal&Mask)!=0);
			if (AObj is CRptSpan)
				((CRptSpan)AObj).SetFlag (Mask, (newVal&Mask)!=0);
			if (AObj is CReport)
				((CReport)AObj).SetFlag (Mask, (newVal&Mask)!=0);
			if (AObj is CSection)
				((CSection)AObj).SetFlag (Mask, (newVal&Mask)!=0);
		}

		public int GetNumObjects()
		{
			return GUIDMap.Count;
		}
		/// <summary>
		/// Type codes: 0 book, 1 CMastro, 2 box, 3 span, 4 report, 5 section, -1 anything else. A
		/// mapped ID of 0 returns 0.
		/// </summary>
		public int GetObjType (int ObjIdx)
		{
			ObjIdx = GetOldID2NewID(ObjIdx);
			if (ObjIdx == 0)
				return 0;

			object AObj = FindObjByID(ObjIdx);
			int RTCType = -1;
			if (AObj is CBook)
				RTCType = 0;
			if (AObj is CMastro)
				RTCType = 1;
			if (AObj is CRptBox)
				RTCType = 2;
			if (AObj is CRptSpan)
				RTCType = 3;
			if (AObj is CReport)
				RTCType = 4;
			if (AObj is CSection)
				RTCType = 5;
			return RTCType;
		}

		/// <summary>
		/// Only the Mask bits of Flags are passed on; books and CMastro objects are not affected.
		/// </summary>
		public void SetRoleFlags (int ObjIdx,   int Flags, int Mask)
		{
			ObjIdx = GetOldID2NewID(ObjIdx);
			if (ObjIdx == 0)
				return;

			object AObj = FindObjByID(ObjIdx);
			if (AObj is CRptBox)
				((CRptBox)AObj).SetRoleFlag ((Flags & Mask));
			if (AObj is CRptSpan)
				((CRptSpan)AObj).SetRoleFlag ((Flags & Mask));
			if (AObj is CReport)
				((CReport)AObj).SetRoleFlag ((Flags & Mask));
			if (AObj is CSection)
				((CSection)AObj).SetRoleFlag ((Flags & Mask));
		}

		//Tasks 

		public void UpdateMastro (int MastroIdx,   int Width,   int Height,   int UM,   int Orientation,   int FitMode)
		{
			// The Update* methods re-apply design data to an already registered object after
			// mapping its old ID; unknown IDs are skipped.
			MastroIdx = GetOldID2NewID(MastroIdx);
			if (MastroIdx == 0)
				return;

			CMastro Mastro = (CMastro)FindObjByID(MastroIdx);
			Mastro.Width=Width;
			Mastro.Height=Height;
			Mastro.UM=UM;
			Mastro.Orientation=Orientation;
			Mastro.FitMode=FitMode;
		}

		/// <summary>
		/// A VisAttrIdx of 0 keeps the current style. Flags are merged through FlagsMask: current
		/// 0b1010 with mask 0b0011 and Flags 0b0001 gives 0b1001. InitFlags is then applied a
		/// second time to the merged value.
		/// </summary>
		public void UpdateRptBox (int BoxIdx,   int X,   int Y,   int Width,   int Height,   int Interline,   int HorizResize,   int VertResize,   int VisAttrIdx,   int Flags,   int FlagsMask,   string ToolTip,   int Stretch,   int VisProp)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);

			Box.XPos=X;
			Box.YPos=Y;
			Box.Width=Width;
			Box.Height=Height;
			Box.Interline=Interline;
			Box.HRsz=HorizResize;
			Box.VRsz=VertResize;
			Box.Stretch=Stretch;
			Box.VisProp=VisProp;
			if (VisAttrIdx != 0)
				Box.VisAttrIdx=VisAttrIdx;
			Box.InitFlags((Box.GetFlags()&~FlagsMask) | (Flags&FlagsMask));
			Box.InitFlags(Box.GetFlags());
			Box.ToolTip=ToolTip;
		}

		/// <summary>
		/// Same rules as UpdateRptBox: a style of 0 is kept and flags are merged through the mask.
		/// Text and ToolTip are always replaced.
		/// </summary>
		public void UpdateRptSpan (int SpanIdx,   int VisAttrIdx,   int DataType,   int MaxLen,   int Scale,   int Flags,   int FlagsMask,   string ToolTip,   string Text,   int Stretch)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);

			if (VisAttrIdx != 0)
				Span.VisAttrIdx=VisAttrIdx;
			Span.DataType=DataType;
			Span.MaxLen=MaxLen;
			Span.Scale=Scale;
			Span.Stretch=Stretch;
			Span.InitFlags((Span.GetFlags()&~FlagsMask) | (Flags&FlagsMask));
			Span.InitFlags(Span.GetFlags());
			Span.ToolTip=ToolTip;
			Span.Text=Text;
		}

		/// <summary>
		/// Merges the report flags through FlagsMask in the same way as the box and span updates.
		/// </summary>
		public void UpdateReport (int ReportIdx,   int Flags,   int FlagsMask)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			Rep.InitFlags((Rep.GetFlags()&~FlagsMask) | (Flags&FlagsMask));
			Rep.InitFlags(Rep.GetFlags());
		}

		/// <summary>
		/// Only a CDSEIMDB source is retargeted, and only when IMDBTable is not -1; a database
		/// source is left as it is.
		/// </summary>
		public void UpdateReportQuery (int ReportIdx,   IDCachedRowSet RS,   int IMDBTable)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return;

			CReport Rep = (CReport)FindObjByID(ReportIdx);
			if (IMDBTable != -1 && Rep.DSE is CDSEIMDB)
			{
				((CDSEIMDB)Rep.DSE).IMDBTable=IMDBTable;
			}
		}

		/// <summary>
		/// A VisAttrIdx of 0 keeps the current style, and the flags are merged through FlagsMask.
		/// </summary>
		public void UpdateSection (int SectionIdx,   int Height,   int NumCol,   int ColSpace,   int VisAttrIdx,   int Flags,   int FlagsMask)
		{
			SectionIdx = GetOldID2NewID(SectionIdx);
			if (SectionIdx == 0)
				return;

			CSection Section = (CSection)FindObjByID(SectionIdx);
			Section.Height=Height;
			Section.NumCol=NumCol;
			Section.ColSpace=ColSpace;
			if (VisAttrIdx != 0)
				Section.VisAttrIdx=VisAttrIdx;
			// Without RendersInto, the incoming Flags cannot turn RPTSECTION_VARIABLE on, because
			// that bit is cleared before the masked merge.
			if (Section.RendersInto == null)
				Flags &= ~((int) AFlags.RPTSECTION_VARIABLE);
			Section.InitFlags((Section.GetFlags()&~FlagsMask) | (Flags&FlagsMask));	
			Section.InitFlags(Section.GetFlags());
		}

		public bool RD()
		{
			return iRD;
		}
		/// <summary>
		/// Besides setting the flag, the section or section state being formatted is marked
		/// PageChanged; Fire_OnAfterFormattingSection uses that mark to drop the page from the
		/// owner's cache.
		/// </summary>
		public void set_RD(bool newVal)
		{
			iRD = newVal;
			if (Book.FormattingObj != null)
			{
				if (Book.FormattingObj is ASectionState)
					((ASectionState)Book.FormattingObj).PageChanged = true;
				if (Book.FormattingObj is ASection)
					((ASection)Book.FormattingObj).PageChanged = true;
			}
		}

		/// <summary>
		/// Painting is forwarded only when the output engine is a CPEGDI.
		/// </summary>
		public void OnPaint(System.Drawing.Graphics g)
		{
			if (Book.PE != null && Book.PE is CPEGDI)
				((CPEGDI)Book.PE).OnPaint(g);
		}

		/// <summary>
		/// Each Fire_* method forwards to ParentA first and then ParentS, skipping whichever is
		/// null.
		/// </summary>
		public void Fire_OnFormattingPage (int PageID)
		{
			if (ParentA != null)
				ParentA.Fire_OnFormattingPage(PageID);
			if (ParentS != null)
				ParentS.Fire_OnFormattingPage(PageID);
		}

		public void Fire_OnFormattingSection (int SectionID)
		{
			if (ParentA != null)
				ParentA.Fire_OnFormattingSection(SectionID);
			if (ParentS != null)
				ParentS.Fire_OnFormattingSection(SectionID);
		}

		public void Fire_OnAfterFormattingSection (int SectionID)
		{
			if (ParentA != null)
				ParentA.Fire_OnAfterFormattingSection(SectionID);
			if (ParentS != null)
			{
				ParentS.Fire_OnAfterFormattingSection(SectionID);
				// After the owner's handler has run, a section marked PageChanged removes the
				// formatting page from RD3PageCache and sets RD3Changed. FormattingObj is cast to
				// ASection here.
				if (Book.FormattingObj != null && Book.FormattingPage != null && ((ASection)Book.FormattingObj).PageChanged)
				{
					ParentS.RD3PageCache.Remove(Book.FormattingPage.PageNum);
					ParentS.RD3Changed = true;
				}
			}
		}

		public void Fire_OnChangingSpan(int SpanIdx, IDVariant OldVal, IDVariant NewVal, IDVariant Cancel)
		{
			if (ParentA != null)
				ParentA.Fire_OnChangingSpan (SpanIdx, OldVal, NewVal, Cancel);
			if (ParentS != null)
				ParentS.Fire_OnChangingSpan (SpanIdx, OldVal, NewVal, Cancel);
		}

		/// <summary>
		/// Box indexes are wrapped as long IDVariants for both owners.
		/// </summary>
		public void Fire_OnBoxDrop (int SrcBoxIdx, int DstBoxIdx)
		{
			if (ParentA != null)
				ParentA.Fire_OnBoxDrop (new IDVariant((long)SrcBoxIdx), new IDVariant((long)DstBoxIdx));
			if (ParentS != null)
				ParentS.Fire_OnBoxDrop (new IDVariant((long)SrcBoxIdx), new IDVariant((long)DstBoxIdx));
		}

		/// <summary>
		/// Coordinates are wrapped as IDVariants, and Cancel is passed through so either handler
		/// can set it.
		/// </summary>
		public void Fire_OnBoxTransform(int BoxIdx, double NewX, double NewY, double NewW, double NewH, IDVariant Cancel)
		{
			if (ParentA != null)
				ParentA.Fire_OnBoxTransform (new IDVariant((long)BoxIdx), new IDVariant(NewX), new IDVariant(NewY), new IDVariant(NewW), new IDVariant(NewH), Cancel);
			if (ParentS != null)
				ParentS.Fire_OnBoxTransform (new IDVariant((long)BoxIdx), new IDVariant(NewX), new IDVariant(NewY), new IDVariant(NewW), new IDVariant(NewH), Cancel);
		}

		public void Fire_OnConnecting(IDConnection DBConn)
		{
			if (ParentA != null)
				ParentA.Fire_OnConnecting(DBConn);
			if (ParentS != null)
				ParentS.Fire_OnConnecting(DBConn);
		}

		public void Fire_Activated(int ObjID, string BoxName)
		{
			if (ParentA != null)
				ParentA.Fire_Activated(ObjID, BoxName);
			if (ParentS != null)
				ParentS.Fire_Activated(ObjID, BoxName);
		}

		public void Fire_OnIMDBUpdate(int ReportIdx)
		{
			if (ParentA != null)
				ParentA.Fire_OnIMDBUpdate(ReportIdx);
			if (ParentS != null)
				ParentS.Fire_OnIMDBUpdate(ReportIdx);
		}

		/// <summary>
		/// Only ParentS receives this event.
		/// </summary>
		public void Fire_OnPreview()
		{
			if (ParentS != null)
				ParentS.Fire_OnPreview();
		}

		/// <summary>
		/// Makes the drag source box the formatting context. Its section (as C_FT_SECTION_BEFORE)
		/// or its page (C_FT_PAGE) becomes FormattingObj, and the data sources move to the box's
		/// positions, so the property accessors then act on that box's runtime objects. Nothing
		/// here restores the previous context.
		/// </summary>
		public void ShowDragBox()
		{
			if (Book.DDSrcBox != null)
			{
				if (Book.DDSrcBox.ParentSect!=null)
				{
					Book.FormattingObj = Book.DDSrcBox.ParentSect;
					Book.FormattingType = C_FT_SECTION_BEFORE;
				} 
				else if (Book.DDSrcBox.ParentPage!=null)
				{
					Book.FormattingObj = Book.DDSrcBox.ParentPage;
					Book.FormattingType = C_FT_PAGE;
				}
				Book.MoveDSEPositions(Book.DDSrcBox);
			}
		}

		/// <summary>
		/// Same as ShowDragBox, for the drop target box.
		/// </summary>
		public void ShowDropBox()
		{
			if (Book.DDDstBox != null)
			{
				if (Book.DDDstBox.ParentSect!=null)
				{
					Book.FormattingObj = Book.DDDstBox.ParentSect;
					Book.FormattingType = C_FT_SECTION_BEFORE;
				}
				else if (Book.DDDstBox.ParentPage!=null)
				{
					Book.FormattingObj = Book.DDDstBox.ParentPage;
					Book.FormattingType = C_FT_PAGE;
				}
				Book.MoveDSEPositions(Book.DDDstBox);
			}
		}

		/// <summary>
		/// Requires the CPEHTML engine installed by InitHTML.
		/// </summary>
		public void SetHTMLValidate (int BrowserClass, int ValidType)
		{
			((CPEHTML)Book.PE).BrowserClass = BrowserClass;
			((CPEHTML)Book.PE).ValidType = ValidType;
		}

		public void SetDefaultMasks(string pCurrencyMsk, string pFloatMsk, string pDateMsk, string pTimeMsk)
		{
			CurrencyMsk=pCurrencyMsk;
			FloatMsk=pFloatMsk;
			DateMsk=pDateMsk;
			TimeMsk=pTimeMsk;
		}

		internal bool RD3RenderDifference(XMLNode mynode, XMLNode pnode, bool fulltree)
		{
			return Book.RD3RenderDifference(mynode, pnode, fulltree);
		}
		/// <summary>
		/// True when the page must be sent again: there is no engine, nothing has been sent yet, or
		/// a different page was sent last.
		/// </summary>
		internal bool RD3ResendPage(int pg)
		{
			return (Book.PE == null || Book.PE.LastRD3Page == null || Book.PE.LastRD3Page.PageNum != pg);
		}

		/// <summary>
		/// Returns -1 when no page has been sent.
		/// </summary>
		internal int GetLastRD3Page()
		{
			if (Book.PE!=null && Book.PE.LastRD3Page!=null)
				return Book.PE.LastRD3Page.PageNum;
			return -1;
		}

		/// <summary>
		/// Forgets the last page sent. The multi-page array is recreated empty at the current cache
		/// size only if it already existed.
		/// </summary>
		internal void RD3ResetLastPage()
		{
			if (Book.PE!=null)
			{
				Book.PE.LastRD3Page=null;
				if (Book.PE.LastRD3MultiPages!=null)
					Book.PE.LastRD3MultiPages = new APage[Book.CacheSize()];
			}
		}
		internal ARptSpan RD3FindSpan(string spanid)
		{
			return Book.RD3FindSpan(spanid);
		}
		internal ARptBox RD3FindBox(string boxid)
		{
			return Book.RD3FindBox(boxid);
		}

		/// <summary>
		/// Returns only the runtime box: null outside formatting or when the box has no runtime
		/// copy.
		/// </summary>
		public ARptBox FindBox (int BoxIdx)
		{
			BoxIdx = GetOldID2NewID(BoxIdx);
			if (BoxIdx == 0)
				return null;

			CRptBox Box = (CRptBox)FindObjByID(BoxIdx);
			ARptBox RBox = null;
			if (Book.FormattingObj!=null)
				RBox = (ARptBox)Book.GetFormattingObj(Box);
			return RBox;
		}

		/// <summary>
		/// Same as FindBox, for spans.
		/// </summary>
		public ARptSpan FindSpan(int SpanIdx)
		{
			SpanIdx = GetOldID2NewID(SpanIdx);
			if (SpanIdx == 0)
				return null;

			CRptSpan Span = (CRptSpan)FindObjByID(SpanIdx);
			ARptSpan RSpan = null;
			if (Book.FormattingObj!=null)
				RSpan = (ARptSpan)Book.GetFormattingObj(Span);

			return RSpan;
		}

		/// <summary>
		/// Returns the design-time index of the box's ParentRptBox. For a section box without saved
		/// data positions, the first box in the same section that has them is used to move the data
		/// sources; a page box moves nothing.
		/// </summary>
		public int MoveDSEToBox (ARptBox box)
		{
			int idx = box.ParentRptBox.BoxID;
			if (box.ParentSect!=null)
			{
				ARptBox xbox = box;
				if (xbox.DSEPositions==null)
				{
					//find another box on section
					foreach (ARptBox rb in box.ParentSect.BoxList)
						if (rb.DSEPositions!=null)
						{
							xbox = rb;
							break;
						}
				}

				if (xbox.DSEPositions!=null)
					Book.MoveDSEPositions(xbox);
			}
			return idx;
		}

		/// <summary>
		/// Returns null for an unknown report.
		/// </summary>
		public CReport GetReportByIndex(int ReportIdx)
		{
			ReportIdx = GetOldID2NewID(ReportIdx);
			if (ReportIdx == 0)
				return null;

			return (CReport)FindObjByID(ReportIdx);
		}

		/// <summary>
		/// Returns an empty string when the object is unknown, has no runtime copy, or is a runtime
		/// kind without an RD3 identifier, such as a page.
		/// </summary>
		public string GetRD3ID(int ObjIdx)
		{
			ObjIdx = GetOldID2NewID(ObjIdx);
			if (ObjIdx == 0)
				return "";

			object AObj = FindObjByID(ObjIdx);
			if (AObj==null)
				return "";

			object RObj = null;
			if (Book.FormattingObj!=null)
				RObj = Book.GetFormattingObj(AObj);
			if (RObj == null)
				return "";

			if (RObj is ARptBox)
				return ((ARptBox)RObj).GetRD3Ident();
			else if (RObj is ARptSpan)
				return ((ARptSpan)RObj).GetRD3Ident();
			else if (RObj is ASection)
				return ((ASection)RObj).GetRD3Ident();
			else if (RObj is ASectionState)
				return ((ASectionState)RObj).GetRD3Ident();
			return "";
		}

		/// <summary>
		/// Saves a copy of a runtime box, span or section before its first change on a page, but
		/// only while FormattingType is C_FT_SECTION_BEFORE; other objects and event kinds are
		/// ignored. Copies are kept per page in RD3ChangedObjects under the object's RD3
		/// identifier.
		/// </summary>
		internal void AObjectChanged(object o)
		{
			if (Book.FormattingType != C_FT_SECTION_BEFORE)
				return;

			string rd3ident = null;
			APage page = null;
			if (o is ARptBox)
			{
				rd3ident = ((ARptBox)o).GetRD3Ident();
				page = ((ARptBox)o).GetPage();
			}
			else if (o is ARptSpan)
			{
				rd3ident = ((ARptSpan)o).GetRD3Ident();
				page = ((ARptSpan)o).Parent.GetPage();
			}
			else if (o is ASection)
			{
				rd3ident = ((ASection)o).GetRD3Ident();
				page = ((ASection)o).GetPage();
			}
			else
				return;

			// A second change to the same object on the same page returns here, so the copy keeps
			// the state from before the first change and the owner's cache is not touched again.
			if (page.RD3ChangedObjects == null)
				page.RD3ChangedObjects = new Hashtable();
			else if (page.RD3ChangedObjects[rd3ident] != null)
				return;

			object oaux = null;
			if (o is ARptBox)
			{
				oaux = new ARptBox();
				((ARptBox)oaux).CopyFrom((ARptBox)o, false, false);
			}
			else if (o is ARptSpan)
			{
				oaux = new ARptSpan();
				((ARptSpan)oaux).CopyFrom((ARptSpan)o);
			}
			else if (o is ASection)
			{
				oaux = new ASection();
				((ASection)oaux).CopyFrom((ASection)o);
			}
			// Storing the copy is followed by dropping that page from the owner's RD3PageCache and
			// flagging RD3Changed, so the page is rendered again.
			page.RD3ChangedObjects[rd3ident] = oaux;
			if (ParentS != null)
			{
				ParentS.RD3PageCache.Remove(page.PageNum);
				ParentS.RD3Changed = true;
			}
		}
	}
}
