/*
 * Adapts a report book (BookObj) to a web frame of a form. It renders the book's HTML container
 * and toolbar, and turns toolbar clicks into BookCommand calls. BookCommand raises the parent
 * form's OnBookCommand event, then prints, navigates or exports, and marks the frame for redraw.
 * For incremental updates, RD3RenderDifferences writes changed properties (tracked in RD3PropChg)
 * and page content into an XML diff. RD3PageCache remembers which page numbers the client already
 * holds, and RD3ResetPageCache tells the client to drop them. The Fire_ methods and the drag, drop
 * and click handlers forward book events to Parent with this frame as the sender.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;

namespace com.obrivia.ids
{
	// ************************** OBook ************************** //

	/// <summary>
	/// Book Object
	/// </summary>
	[Serializable]
	public sealed class OBook : WebFrame
	{
		/// <summary>
		/// The wrapped book engine object. The constructor does not set it, so it must be assigned
		/// before any rendering, request or command method runs, because almost all of them
		/// dereference it.
		/// </summary>
		public com.obrivia.idre.CIDREObj BookObj;
		/// <summary>
		/// Identifier passed to every DTTObj trace, test and help call so those entries can be tied
		/// to this book.
		/// </summary>
		public string			iGuid = "";
		public bool				ShowToolbar;
		public bool				ShowStatusBar;
		/// <summary>
		/// Page number seen at the last Render; it starts at 0, so the first render never emits a
		/// scroll reset.
		/// </summary>
		internal int			LastPage;
		public WebForm			Parent;
		/// <summary>
		/// Set elsewhere; RD3EndRequest consumes it to run a deferred UpdateBook once the book is
		/// visible, expanded and exposed.
		/// </summary>
		internal bool			WasHidden;
		public bool				RD3Changed;
		/// <summary>
		/// One bit per property index 0–12 handled by SetRD3Property; RD3Change sets a bit, and
		/// RD3RenderDifferences clears them all after writing.
		/// </summary>
		public BitArray			RD3PropChg = new BitArray(13);
		/// <summary>
		/// Page numbers whose content BookObj.RD3RenderDifference reported as sent; the stored
		/// value is always true, so only the key matters.
		/// </summary>
		public Hashtable		RD3PageCache = new Hashtable();
		/// <summary>
		/// Page number to report as deleted in the next diff (attribute dgp); -1 means none, and it
		/// is reset to -1 after being written.
		/// </summary>
		public int				RD3DeletePage = - 1;
		public string			ChangePageAnimationDef;
		/// <summary>
		/// Bit mask sent as attribute tck only when it differs from 7; when bit 0 is clear, every
		/// navigation flags the page properties for resend.
		/// </summary>
		public int				ToolbarEventDef = 7;

		/// <summary>
		/// Command codes; 1 and 2 are also the values passed to BookObj.IsCommandEnabled when
		/// deciding which toolbar buttons to draw.
		/// </summary>
		private const int		CMD_PRINT = 1;
		private const int		CMD_NAVIGATE = 2;
		private const int		CMD_EXPORT = 4;
		private const int		NAV_FIRST = 0;
		private const int		NAV_LAST = 1;
		private const int		NAV_PREVIOUS = 2;
		private const int		NAV_NEXT = 3;
		private const int		NAV_PAGE = 4;
		/// <summary>
		/// Print destinations; a print switches to PRN_WEB and then restores PRN_CLIENT.
		/// </summary>
		private const int		PRN_CLIENT = 1;
		private const int		PRN_WEB = 3;

		/// <summary>
		/// Starts visible and expanded, with toolbar and status bar shown.
		/// </summary>
		public OBook (WebForm par) : base (par)
		{
			Parent = par;
			Visible = true;
			Collapsed = false;
			ShowToolbar = true;
			ShowStatusBar = true;
		}

		public override bool HasCaptionCommands ()
		{
			return ShowToolbar;
		}

		/// <summary>
		/// Writes a div with id PC plus the frame index, which holds the rendered book. Outside
		/// preview it gets an explicit pixel size: 8px is taken off each dimension when the border
		/// is hidden, so a 400x300 frame yields 392x292. In preview the div only gets a scrollbar
		/// style, and none when ShowScrollbar is 3.
		/// </summary>
		public override void Render (WebEntryPoint w, WebForm pForm)
		{
			w.WriteStr ("<div id=PC" + BookObj.FrIndex () + (w.ParamsObj ().HtmlConstraints == 1 ? "" : " onscroll=\"javascript:panscr()\"").ToString () + " class=bookcont");
			if (pForm.PreviewBook == null)
			{
				int bordreduce = BookObj.HideBorder () ? 8 : 0;
				int tbordreduce = BookObj.HideBorder () ? 8 : 0;
				w.WriteStr (" style=\"width:" + (Width - bordreduce) + "px;height:" + (Height - tbordreduce) + "px");
				if (BookObj.HideBorder ())
					w.WriteStr (";background-color:white;border-style:hidden;border-width:0px;padding:0px");
				w.WriteStr (GetShowScrollbarStyle () + "\"");
			}
			else if (ShowScrollbar != 3)
			{
				w.WriteStr (" style=\"" + GetShowScrollbarStyle () + "\"");
			}
			w.WriteStr (">");
			// With RDStatus 2 or during help generation the book renders with a null second
			// argument; otherwise it gets w.Out as well.
			if (w.RDStatus == 2 || w.DTTObj.HelpGenerationActive)
			{
				w.WriteStr (BookObj.Render (w, null));
			}
			else
			{
				w.WriteStr (BookObj.Render (w, w.Out));
			}
			w.WriteStr ("</div>");
			// A page change since the last render writes a ResetPanScr call for this frame to
			// w.Out, but not on the first recorded page (LastPage 0). Either way LastPage is then
			// updated.
			if (LastPage != BookObj.GetPageNumber ())
			{
				if (LastPage > 0)
				{
					w.Out.Write ("ResetPanScr(" + BookObj.FrIndex () + ");");
				}
				LastPage = BookObj.GetPageNumber ();
			}
		}

		/// <summary>
		/// Draws navigation buttons when command 2 (navigate) is enabled and a print button when
		/// command 1 (print) is enabled. Each is an image input whose name is the action plus the
		/// frame index, which is the key ProcessRequest looks for. Small icons and the -small style
		/// are used only outside preview, when the frame asks for them.
		/// </summary>
		public override void RenderCaption (WebEntryPoint w, WebForm pForm)
		{
			if (!ShowToolbar) return;
			int fi = BookObj.FrIndex ();
			string onimage = pForm.PreviewBook == null && pForm.Frames[fi].UseSmallIcon (w) ? "_sm.gif" : ".gif";
			string style = w.ParamsObj ().HtmlConstraints == 1 ? "class=\"abm toolbar-button" + (onimage == "_sm.gif" ? "-small" : "") + "\"" : "align=absmiddle class=\"toolbar-button" + (onimage == "_sm.gif" ? "-small" : "") + "\"";
			if (BookObj.IsCommandEnabled (2))
			{
				w.WriteStr ("&nbsp;&nbsp;");
				w.WriteStr ("<img " + style + " src=\"images/sep.gif\" alt=\"\" style=\"background-image:none\">");
				w.WriteStr ("<input " + w.DTTObj.GetDTTID (iGuid, "top") + "type=image " + style + " name=top" + fi + " title=\"" + w.RTCObj.GetConst ("146D7307-76B5-4252-A762-B9CBF88F7C57", "Vai all'inizio", true) + "\" src=\"images/top" + onimage + "\"> ");
				w.WriteStr ("<input " + w.DTTObj.GetDTTID (iGuid, "prev") + "type=image " + style + " name=prev" + fi + " title=\"" + w.RTCObj.GetConst ("3948B6AB-6CC2-487B-BFC7-43E3703F8409", "Pagina precedente", true) + "\" src=\"images/prev" + onimage + "\"> ");
				w.WriteStr ("<input " + w.DTTObj.GetDTTID (iGuid, "next") + "type=image " + style + " name=next" + fi + " title=\"" + w.RTCObj.GetConst ("3B623495-689F-4581-B23B-EA5DE94FDC90", "Pagina successiva", true) + "\" src=\"images/next" + onimage + "\"> ");
				w.WriteStr ("<input " + w.DTTObj.GetDTTID (iGuid, "bottom") + "type=image " + style + " name=bottom" + fi + " title=\"" + w.RTCObj.GetConst ("E86FAD7D-D471-4BAB-A551-B7D348CF8F20", "Vai alla fine", true) + "\" src=\"images/bottom" + onimage + "\">&nbsp;&nbsp;&nbsp;");
			}
			if (BookObj.IsCommandEnabled (1))
			{
				w.WriteStr ("<img " + style + " src=\"images/sep.gif\" alt=\"\" style=\"background-image:none\">");
				w.WriteStr ("<input " + w.DTTObj.GetDTTID (iGuid, "print") + "type=image " + style + " name=print" + fi + " title=\"" + w.RTCObj.GetConst ("F4DD1CE8-BF24-43AF-9753-1302DFDFE68E", "Crea un file PDF per la stampa", true) + "\" src=\"images/print" + onimage + "\">");
			}
		}

		/// <summary>
		/// Renders the book as a standalone table for preview. The caption row starts with a
		/// col&lt;index&gt; button that ProcessRequest treats as closing the preview. The content
		/// cell spans 2 columns when caption commands are present, 1 otherwise.
		/// </summary>
		public void RenderPreview (WebEntryPoint w, WebForm pForm)
		{
			string style = w.ParamsObj ().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle";
			string onimage = ".gif";
			bool bdr = false;
			w.WriteStr("<table cellspacing=0 class=FrmTable>");
			w.WriteStr("<tr class=FrmCaption><td class=FrmCaptionTitle>");
			w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, "col") + "type=image " + style + " name=col" + BookObj.FrIndex() + " title=\"" + w.RTCObj.GetConst("F947D8CD-BBBB-408A-8BCD-F8FE88172649", "Nascondi il riquadro", true) + "\" src=\"images/collapse" + onimage + "\"> ");
			string cap = GetCaption (BookObj.GetName (), w);
			bdr = HasCaptionCommands();
			w.WriteStr(cap);
			if (bdr)
			{
				RenderCaption(w, pForm);
				w.WriteStr("</td></tr>");
			}
			w.WriteStr("<tr><td colspan=" + (bdr ? 2 : 1) + " class=FrmContent>");
			Render(w, pForm);
			w.WriteStr("</td></tr>");
			w.WriteStr("</table>");
		}

	    /// <summary>
	    /// Image inputs post their click position as name.x and name.y, so a non-empty
	    /// "&lt;button&gt;&lt;index&gt;.x" parameter means that button was pressed. In preview, a
	    /// collapse click clears the preview and returns without passing the request on to the
	    /// book. Toolbar buttons are checked only when flData is false. Prev is acted on only when
	    /// the current page is above 1. Each button is checked on its own, and
	    /// BookObj.ProcessRequest runs at the end.
	    /// </summary>
	    public override void ProcessRequest (WebEntryPoint w, WebForm pForm, HttpRequest r, bool flData)
	    {
		    int fi = BookObj.FrIndex();
		    if (pForm.PreviewBook != null)
		    {
			    string clickcol = w.GetParameter ("col" + fi + "." + "x");
			    if ((clickcol != null) && (clickcol.Length > 0))
			    {
				    pForm.PreviewBook = null;
				    pForm.SetRD();
				    w.DTTObj.AddMsg(3, "", 110, "ABook.ProcessRequest", "Book " + BookObj.GetName() + ": preview closed");
				    w.DTTObj.SetRequestName("Book Close Preview", "Book " + BookObj.GetName() + ": preview closed", 50);
				    w.DTTObj.AddTestItem(iGuid, 70, "Book " + BookObj.GetName() + " preview closed", "", "col");
				    w.DTTObj.AddHelpItem(0, 0, 0, 0, "Chiudi la preview del book " + BookObj.GetName());
				    return;
			    }
		    }
		    if (!flData)
		    {
			    string text = w.GetParameter("top" + fi + "." + "x");
			    if ((text != null) && (text.Length > 0))
			    {
				    w.DTTObj.SetRequestName("Book First Page", "Book " + BookObj.GetName() + ": Go to first page", 50);
				    w.DTTObj.AddTestItem(iGuid, 70, "Book go to first", "", "top");
				    w.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone TOP nella toolbar del book");
				    this.BookCommand(CMD_NAVIGATE, NAV_FIRST, true);
			    }
			    text = w.GetParameter("bottom" + fi + "." + "x");
			    if ((text != null) && (text.Length > 0))
			    {
					    w.DTTObj.SetRequestName("Book Last Page", "Book " + BookObj.GetName() + ": Go to last page", 50);
					    w.DTTObj.AddTestItem(iGuid, 70, "Book go to last", "", "bottom");
					    w.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone BOTTOM nella toolbar del book");
				    this.BookCommand(CMD_NAVIGATE, NAV_LAST, true);
			    }
			    text = w.GetParameter("next" + fi + "." + "x");
			    if ((text != null) && (text.Length > 0))
			    {
					    w.DTTObj.SetRequestName("Book Next Page", "Book " + BookObj.GetName() + ": Go to next page", 50);
					    w.DTTObj.AddTestItem(iGuid, 70, "Book go to next", "", "next");
					    w.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone NEXT nella toolbar del book");
				    this.BookCommand(CMD_NAVIGATE, NAV_NEXT, true);
			    }
			    text = w.GetParameter("prev" + fi + "." + "x");
			    if ((text != null) && (text.Length > 0) && BookObj.GetPageNumber() > 1)
			    {
					    w.DTTObj.SetRequestName("Book Previous Page", "Book " + BookObj.GetName() + ": Go to previous page", 50);
					    w.DTTObj.AddTestItem(iGuid, 70, "Book go to prev", "", "prev");
					    w.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone PREVIOUS nella toolbar del book");
				    this.BookCommand(CMD_NAVIGATE, NAV_PREVIOUS, true);
			    }
			    text = w.GetParameter("print" + fi + "." + "x");
			    if ((text != null) && (text.Length > 0))
			    {
					    w.DTTObj.SetRequestName("Book Print", "Book " + BookObj.GetName() + ": printing to PDF file", 50);
					    w.DTTObj.AddTestItem(iGuid, 70, "Book print", "", "print");
					    w.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone PRINT nella toolbar del book");
				    this.BookCommand(CMD_PRINT, 0, true);
			    }
		    }
		    BookObj.ProcessRequest(w, flData);
	    }

		/// <summary>
		/// With the status bar on and the frame expanded, appends a page indicator to the
		/// HTML-encoded caption. The localized template's |1 and |2 are filled with the current
		/// page and the total. A "+" is added when the total is not confirmed, so page 3 of an
		/// unconfirmed 10 shows 3 and 10+.
		/// </summary>
		public override string GetCaption(string SrcCaption, WebEntryPoint w)
		{
			if (ShowStatusBar && !Collapsed)
				return Glb.HTMLEncode(SrcCaption, false, true) + ":&nbsp;<span class=PanInd>" +
					IDL.FormatMessage(w.RTCObj.GetConst("44F06A32-2D4F-41F5-805A-151C0C38BF1E", new IDVariant("Pagina |1 di |2"), true), new IDVariant(BookObj.GetPageNumber()), new IDVariant(BookObj.GetTotalPagesNumber() + (BookObj.GetTotalPagesNumberConf() ? "" : "+")), null, null, null, null) +
					"</span>";
			return Glb.HTMLEncode(SrcCaption, false, true);
		}

		public override void ResetRD ()
		{
			base.ResetRD ();
			BookObj.set_RD (false);
		}

		/// <summary>
		/// Needs a redraw when either the book engine or the frame does; ResetRD clears both flags.
		/// </summary>
		public override bool RD ()
		{
			return (BookObj.RD () || base.RD ()) ? true : false;
		}

		/// <summary>
		/// Keeps the engine 8px smaller than the frame in each dimension when the border is hidden,
		/// matching the div size in Render.
		/// </summary>
		public override void Resize (int NewWidth, int NewHeight)
		{
			int bordreduce = BookObj.HideBorder () ? 8 : 0;
			int tbordreduce = BookObj.HideBorder () ? 8 : 0;
			base.Resize (NewWidth, NewHeight);
			BookObj.SetSize (NewWidth - bordreduce, NewHeight - tbordreduce);
		}

		public void InitDefMasks ()
		{
			BookObj.SetDefaultMasks (Parent.MainFrm.ParamsObj ().DefaultCurrencyMask, Parent.MainFrm.ParamsObj ().DefaultFloatMask, Parent.MainFrm.ParamsObj ().DefaultDateMask, Parent.MainFrm.ParamsObj ().DefaultTimeMask);
		}

		/// <summary>
		/// Each Fire_ method forwards an engine event to the parent form's handler with this frame
		/// as the sender; output values such as Cancel travel back through the IDVariant arguments.
		/// </summary>
		public void Fire_OnFormattingPage (int PageID)
		{
			Parent.OnFormattingPage (this, PageID);
		}

		public void Fire_OnFormattingSection (int SectionID)
		{
			Parent.OnFormattingSection (this, SectionID);
		}

		public void Fire_OnAfterFormattingSection (int SectionID)
		{
			Parent.OnAfterFormattingSection (this, SectionID);
		}

		public void Fire_OnChangingSpan (int SpanIdx, IDVariant OldVal, IDVariant NewVal, IDVariant Cancel)
		{
			Parent.OnChangingSpan (this, SpanIdx, OldVal, NewVal, Cancel);
		}

		public void Fire_OnBoxDrop (IDVariant SrcBoxIdx, IDVariant DstBoxIdx)
		{
			Parent.OnBoxDrop (this, SrcBoxIdx, DstBoxIdx);
		}

		public void Fire_OnBoxTransform (IDVariant BoxIdx, IDVariant NewX, IDVariant NewY, IDVariant NewW, IDVariant NewH, IDVariant Cancel)
		{
			Parent.OnBoxTransform (this, BoxIdx, NewX, NewY, NewW, NewH, Cancel);
		}

		public void Fire_OnConnecting(IDConnection DBConn)
		{
			Parent.OnConnecting(this, DBConn);
		}

		public void Fire_Activated(int ObjID, String BoxName)
		{
			Parent.Activated(this, ObjID, BoxName);
		}

		public void Fire_OnIMDBUpdate(int ReportIdx)
		{
			Parent.OnIMDBUpdate(this, ReportIdx);
		}

		/// <summary>
		/// When no preview is open, flags property 14 on the parent form before raising OnPreview.
		/// </summary>
		public void Fire_OnPreview()
		{
			if (Parent.PreviewBook == null)
				Parent.RD3Change(14);
			Parent.OnPreview(this);
		}

		/// <summary>
		/// These overloads default to a non-user command and page 0.
		/// </summary>
		public bool BookCommand (int CmdIdx)
		{
			return BookCommand (CmdIdx, 0, false, 0);
		}

		public bool BookCommand (int CmdIdx, int CmdType)
		{
			return BookCommand (CmdIdx, CmdType, false, 0);
		}

		public bool BookCommand (int CmdIdx, int CmdType, bool flUser)
		{
			return BookCommand (CmdIdx, CmdType, flUser, 0);
		}

		/// <summary>
		/// Raises OnBookCommand first; if a handler sets Cancel, nothing runs and false is
		/// returned. Navigation turns the request into a page range, and the shared tail then
		/// prints that range, marks redraw and flags page, total and confirmed-total for resend.
		/// startpage and endpage stay -2 for export or any unknown code, which skips the tail, yet
		/// the call still returns true.
		/// </summary>
		public bool BookCommand (int CmdIdx, int CmdType, bool flUser, int pag)
		{
			int startpage = -2;
			int endpage = -2;
			IDVariant Cancel = new IDVariant ();
			MainFrm.DTTObj.AddMsg(3, iGuid, 63, "Book.OnBookCommand", "Book " + BookObj.GetName() + ": received command " + DecodeCommand(CmdIdx) + "; fire OnBookCommand event" + (flUser ? " (USER operation)" : ""));
			Parent.OnBookCommand (this, new IDVariant (CmdIdx), Cancel, new IDVariant (flUser));
			if (Cancel.isTrue ())
			{
				MainFrm.DTTObj.AddMsg(3, iGuid, 77, "Book.OnBookCommand", "Book " + BookObj.GetName() + ": command canceled");
				return false;
			}
			switch (CmdIdx)
			{
			// Prints from page 1 with end -1 to the web file and redirects a new window to it. It
			// then sets the range to the current page, so the shared tail re-renders the page
			// being viewed.
			case CMD_PRINT:
				startpage = BookObj.GetPageNumber ();
				endpage = startpage;
				BookObj.set_PrintDestination(PRN_WEB);
				BookObj.PrintBook(1, -1);
				MainFrm.RedirectTo().set(new IDVariant(BookObj.GetWebFileName()));
				MainFrm.DTTObj.AddMsg(3, "", 111, "Book.OnBookCommand", "Book " + BookObj.GetName() + ": printed to file " + BookObj.GetWebFileName());
				MainFrm.set_RedirectNewWindow(true);
				BookObj.set_PrintDestination(PRN_CLIENT);

				break;

			case CMD_NAVIGATE:
				switch (CmdType)
				{
				case NAV_FIRST:
					startpage = 1;
					endpage = 1;
					break;

				case NAV_LAST:
					// Last page jumps to the last cached page, or page 1 if none is cached. End -1
					// is passed so printing continues from there.
					startpage = BookObj.GetLastCachedPage ();
					if (startpage == 0) startpage = 1;
					endpage = -1;
					break;

				case NAV_PREVIOUS:
					startpage = BookObj.GetPageNumber() - 1;
					endpage = startpage;
					break;

				case NAV_NEXT:
					startpage = BookObj.GetPageNumber() + 1;
					endpage = startpage;
					break;
				case NAV_PAGE:
					startpage = pag;
					endpage = pag;
					break;
				}
				break;
			case CMD_EXPORT:
				ExportData();
				break;
			}
			if (startpage > -2 && endpage > -2)
			{
				BookObj.PrintBook(startpage, endpage);
				// Redraws just this frame when the book's frame index is above 0; otherwise the
				// whole parent form is marked.
				if (BookObj.Book.FrIndex > 0)
				{
					this.set_RD(true);
				}
				else
				{
					Parent.SetRD();
				}
				// Page properties are flagged when other changes are already pending or when bit 0
				// of ToolbarEventDef is clear.
				if (RD3Changed || (ToolbarEventDef & 1) == 0)
				{
					RD3Change(2);
					RD3Change(3);
					RD3Change(4);
				}
			}
			return true;
		}

		/// <summary>
		/// Gives a readable name for trace messages; unknown codes appear as their number.
		/// </summary>
		internal String DecodeCommand(int CmdIdx)
		{
			switch (CmdIdx)
			{
			case CMD_PRINT:
				return "Print";
			case CMD_NAVIGATE:
				return "Navigate";
			case CMD_EXPORT:
				return "Export";
			default:
				return CmdIdx.ToString();
			}
		}


		public String ExportData()
		{
			return ExportData(true, true);
		}

		/// <summary>
		/// When flUser is false, this method raises OnBookCommand itself and returns an empty
		/// string if it is canceled. BookCommand has already raised the event before calling with
		/// flUser true. The first report with no parent box, flag 131072 set and flag 262144 clear
		/// does the export, and its result is returned; if none matches, the result is empty.
		/// </summary>
		public String ExportData(bool flOpen, bool flUser)
		{
			if (!flUser)
			{
				IDVariant Cancel = new IDVariant();
				if (MainFrm != null) MainFrm.DTTObj.AddMsg(3, iGuid, 63, "Book.OnBookCommand", "Book " + BookObj.GetName() + ": received command " + DecodeCommand(CMD_EXPORT) + "; fire OnBookCommand event");
				Parent.OnBookCommand(this, new IDVariant(CMD_EXPORT), Cancel, new IDVariant(false));
				if (Cancel.isTrue())
				{
					if (MainFrm != null) MainFrm.DTTObj.AddMsg(3, iGuid, 77, "Book.OnBookCommand", "Book " + BookObj.GetName() + ": command canceled");
					return "";
				}
			}
			for (int i = 0; i < BookObj.Book.ReportsList.Count; i++)
			{
				com.obrivia.idre.CReport rpt =	(com.obrivia.idre.CReport)BookObj.Book.ReportsList[i];
				if (rpt.ParentBox == null && rpt.GetFlag (131072) && (!rpt.GetFlag (262144)))
					return rpt.ExportData (MainFrm, flOpen);
			}
			return "";
		}

	    /// <summary>
	    /// Client-side id of the form "book:&lt;frame index&gt;:&lt;form index&gt;", used as the id
	    /// of the chg node and of rcache events.
	    /// </summary>
	    public override string GetRD3Ident ()
	    {
		    return GetRD3Name () + ":" + BookObj.FrIndex () + ":" + Parent.FormIdx;
	    }

		internal override String GetRD3Name ()
		{
			return "book";
		}

		internal void RD3Change (int idx)
		{
			RD3Change (idx, true);
		}

		/// <summary>
		/// Records a property change by index and marks the frame as having pending changes.
		/// </summary>
		internal void RD3Change (int idx, bool value)
		{
			RD3PropChg.Set (idx, value);
			RD3Changed = true;
		}

		/// <summary>
		/// Builds this book's part of an incremental update under pnode. If the base class wrote
		/// nothing but changes are pending, a chg node with this frame's id is created. In a full
		/// tree every property is written; otherwise only the flagged ones are. A created chg node
		/// is removed again if it ends up with no property or page deletion. The return value is
		/// the local node only when this frame or one of its subforms produced output.
		/// </summary>
		internal override XMLNode RD3RenderDifferences (XMLNode mynode, XMLNode pnode, bool fulltree)
		{
			// Syncs the frame index from the engine before the base class builds ids from it.
			FrIndex = BookObj.FrIndex ();

			bool renderChildren = RD3Changed;
			XMLNode localnode = base.RD3RenderDifferences (mynode, pnode, fulltree);
			if (mynode == null) mynode = localnode;
			renderChildren |= localnode != null;
			if (mynode == null && RD3Changed)
			{
				mynode = pnode.AddNewElement ("chg");
				mynode.SetAttribute ("id", GetRD3Ident ());
				localnode = mynode;
			}
			if (fulltree)
			{
				if (ToolbarEventDef != 7) mynode.SetAttribute ("tck", ToolbarEventDef.ToString ());
				if (ChangePageAnimationDef != null) mynode.SetAttribute ("cpa", ChangePageAnimationDef);
			}
			if (fulltree || RD3Changed)
			{
				bool bAddProperty = false;
				for (int i = 0; i < 13; i++)
				{
					if (RD3PropChg.Get (i) || fulltree)
					{
						bAddProperty = true;
						SetRD3Property (i, mynode, fulltree);
					}
				}
				RD3PropChg.SetAll (false);

				if (RD3DeletePage != - 1)
				{
					mynode.SetAttribute ("dgp", RD3DeletePage.ToString ());
					RD3DeletePage = - 1;
					bAddProperty = true;
				}
				if (!fulltree && !bAddProperty)
				{
					pnode.RemoveNode (mynode);
					mynode = null;
				}
			}
			// Page content is sent when the page is not yet cached, in a full tree, or whenever
			// the engine keeps more than one page. With a single-page cache, the engine may ask
			// for the page to be resent, and that forces full rendering.
			if (fulltree || RD3Changed)
			{
				int pagnum = BookObj.GetPageNumber ();
				if (! RD3PageCache.ContainsKey (pagnum) || fulltree || BookObj.Book.CacheSize () != 1)
				{
					if (BookObj.Book.CacheSize () == 1 && ! fulltree && (BookObj.RD3ResendPage (pagnum) == true))
					{
						fulltree = true;
					}
					if (BookObj.RD3RenderDifference (mynode, pnode, fulltree))
						RD3PageCache[pagnum] = true;
					// With a multi-page cache under an rd3 root, del nodes whose ids start with
					// sec, box or spn are collected first. They are then moved to the front of
					// their parent, ahead of the other change nodes.
					if (BookObj.Book.CacheSize () != 1 && pnode != null && "rd3".Equals (pnode.Name ()) && pnode.HasNextNode ())
					{
						System.Collections.ArrayList lastsectionlist = new System.Collections.ArrayList ();
						while (pnode.HasNextNode ())
						{
							XMLNode testnod = pnode.GetNextNode ();
							if (testnod.Name ()!=null && testnod.Name().Equals ("del"))
							{
								String testival = testnod.GetAttribute ("id");
								if (testival != null && testival.Length >= 3)
								{
									testival = testival.Substring (0, 3);
									if (testival.Equals ("sec") || testival.Equals ("box") || testival.Equals ("spn"))
									{
										lastsectionlist.Add (testnod);
									}
								}
							}
						}
						for (int i = 0; i < lastsectionlist.Count; i++)
						{
							XMLNode testnod = (XMLNode)lastsectionlist[i];
							testnod.GetNode ().ParentNode.InsertBefore (testnod.GetNode (), testnod.GetNode ().ParentNode.FirstChild);
						}
					}
				}
				else
				{
					// The page is already cached on the client. If the engine's last sent page is
					// a different one, the page being printed becomes the last sent page. Its
					// object map is built by rendering into a throwaway element when it is
					// missing.
					if (BookObj.Book.PE.PrintingPage != null &&
						BookObj.Book.PE.LastRD3Page != null &&
						BookObj.Book.PE.LastRD3Page.PageNum != pagnum)
					{	// se vado a pagina gia' in cache copio in LastRD3Page il valore di PrintingPage
						BookObj.Book.PE.LastRD3Page = BookObj.Book.PE.PrintingPage;
						if (BookObj.Book.PE.LastRD3Page.RD3ObjMap == null)
							BookObj.Book.PE.LastRD3Page.RD3RenderDifference(new XMLDoc().AddNewElement("dummy"), false, null);
					}
				}
			}
			// Subforms embedded in the book add their own differences only in incremental mode;
			// any output from them makes this method return its node.
			if (fulltree == false)
			{
				ArrayList tabsf = new ArrayList ();
				BookObj.Book.GetSubForm (tabsf);
				System.Collections.IEnumerator testsf = tabsf.GetEnumerator ();
				while (testsf.MoveNext ())
				{
					WebForm forms = (WebForm)testsf.Current;
					renderChildren |= forms.RD3RenderDifferences (pnode, fulltree);
				}
			}
			RD3Changed = false;
			return renderChildren ? localnode : null;
		}

		/// <summary>
		/// Writes one property attribute. When nodef is true (full tree), properties at their
		/// default value are skipped: toolbar and status bar shown, enabled commands -5, cache size
		/// 1, fixed sizes 0, scroll direction 0, snap forced, DOM optimization off. Page, total,
		/// confirmed flag and border are always written.
		/// </summary>
		void SetRD3Property (int idx, XMLNode t, bool nodef)
		{
			switch (idx)
			{
			case 1:
				if (nodef && ShowStatusBar) return;
				t.SetAttribute ("ssb", ShowStatusBar ? "1" : "0");
				break;

			case 0:
				if (nodef && ShowToolbar) return;
				t.SetAttribute ("stb", ShowToolbar ? "1" : "0");
				break;

			case 2:
				t.SetAttribute ("pag", BookObj.GetPageNumber ().ToString ());
				break;

			case 3:
				t.SetAttribute ("ptt", BookObj.GetTotalPagesNumber ().ToString ());
				break;

			case 4:
				t.SetAttribute ("pcf", BookObj.GetTotalPagesNumberConf () ? "1" : "0");
				break;

			case 5:
				t.SetAttribute ("hib", BookObj.HideBorder () ? "1" : "0");
				break;

			case 6:
				if (nodef && BookObj.Book.EnabledCommands == -5)
					return;
				t.SetAttribute ("enc", BookObj.Book.EnabledCommands.ToString ());
				break;

			case 7:
				if (nodef && BookObj.Book.CacheSize () == 1) return;
				t.SetAttribute ("csz", BookObj.Book.CacheSize ().ToString ());
				break;

			case 8:
				if (nodef && BookObj.Book.FixedWidth == 0) return;
				t.SetAttribute ("fiw", BookObj.Book.FixedWidth.ToString ());
				break;

			case 9:
				if (nodef && BookObj.Book.FixedHeight == 0) return;
				t.SetAttribute ("fih", BookObj.Book.FixedHeight.ToString ());
				break;

			case 10:
				if (nodef && BookObj.ScrollDir == 0) return;
				t.SetAttribute ("scd", BookObj.ScrollDir.ToString ());
				break;

			case 11:
				if (nodef && BookObj.ForceSnap) return;
				t.SetAttribute ("fsn", BookObj.ForceSnap ? "1" : "0");
				break;

			case 12:
				if (nodef && !BookObj.OptimizeDOM) return;
				t.SetAttribute ("opt", BookObj.OptimizeDOM ? "1" : "0");
				break;
			}
		}

		internal void RD3ResetPageCache ()
		{
			RD3ResetPageCache (false);
		}

		/// <summary>
		/// Forgets cached pages and queues an rcache event for the client. No event is queued when
		/// the cache holds only the engine's last sent page. With a multi-page cache, removal is
		/// limited to pages outside the range of the last sent page set plus those pages
		/// themselves. For example, with cached {1,2,3,8} and a last set of 2..3, pages 1 and 8 go
		/// as outside the range and 2 and 3 as members. The event then carries from and to.
		/// </summary>
		internal void RD3ResetPageCache (bool removeAll)
		{
			bool firevt = true;
			if (RD3PageCache.Count == 1 && RD3PageCache.ContainsKey (BookObj.GetLastRD3Page ()))
				firevt = false;
			if (BookObj.Book.CacheSize () != 1 && ! removeAll)
			{
				com.obrivia.idre.APage[] LP = BookObj.Book.PE.LastRD3MultiPages;
				int frompag, topag;
				frompag = LP[0] == null ? 0 : LP[0].PageNum;
				topag = LP[LP.Length - 1] == null ? 0 : LP[LP.Length - 1].PageNum;
				if (frompag > 0 && topag > 0)
				{
					ArrayList keylist = new ArrayList ();
					System.Collections.IEnumerator keys = RD3PageCache.Keys.GetEnumerator ();
					while (keys.MoveNext ())
					{
						int key = (int)keys.Current;
						if (key < frompag || key > topag)
							keylist.Add (key);
					}
					for (int i = 0; i < LP.Length; i++)
						if (LP[i] != null) keylist.Add (LP[i].PageNum);
					keys = keylist.GetEnumerator ();
					while (keys.MoveNext ())
					{
						int key = (int)keys.Current;
						RD3PageCache.Remove (key);
					}
				}
				else
					RD3PageCache.Clear ();
				if (firevt)
				{
					RD3Event rdevt = MainFrm.RD3AddEvent ("rcache", GetRD3Ident ());
					if (frompag > 0) rdevt.SetAttribute ("from", frompag.ToString ());
					if (topag > 0) rdevt.SetAttribute ("to", topag.ToString ());
				}
			}
			else
			{
				RD3PageCache.Clear ();
				if (firevt) MainFrm.RD3AddEvent ("rcache", GetRD3Ident ());
			}
			RD3Changed = true;
		}

		/// <summary>
		/// Handles toolbar commands that arrive through the RD3 channel, using the same trace
		/// entries and BookCommand calls as ProcessRequest. It also handles csv, which exports, and
		/// goto, which navigates to pag.
		/// </summary>
		internal void RD3ToolbarHandler (String command, int pag)
		{
			if (command == "top")
			{
				MainFrm.DTTObj.SetRequestName("Book First Page", "Book " + BookObj.GetName() + ": Go to first page", 50);
				MainFrm.DTTObj.AddTestItem(iGuid, 70, "Book go to first", "", "top");
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone TOP nella toolbar del book");
				this.BookCommand(CMD_NAVIGATE, NAV_FIRST, true);
			}
			else if (command == "bottom")
			{
				MainFrm.DTTObj.SetRequestName ("Book Last Page", "Book " + BookObj.GetName () + ": Go to last page", 50);
				MainFrm.DTTObj.AddTestItem (iGuid, 70, "Book go to last", "", "bottom");
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone BOTTOM nella toolbar del book");
				this.BookCommand (CMD_NAVIGATE, NAV_LAST, true);
			}
			else if (command == "prev")
			{
				MainFrm.DTTObj.SetRequestName ("Book Previous Page", "Book " + BookObj.GetName () + ": Go to previous page", 50);
				MainFrm.DTTObj.AddTestItem (iGuid, 70, "Book go to prev", "", "prev");
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone PREVIOUS nella toolbar del book");
				this.BookCommand (CMD_NAVIGATE, NAV_PREVIOUS, true);
			}
			else if (command == "next")
			{
				MainFrm.DTTObj.SetRequestName ("Book Next Page", "Book " + BookObj.GetName () + ": Go to next page", 50);
				MainFrm.DTTObj.AddTestItem (iGuid, 70, "Book go to next", "", "next");
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone NEXT nella toolbar del book");
				this.BookCommand (CMD_NAVIGATE, NAV_NEXT, true);
			}
			else if (command == "print")
			{
				MainFrm.DTTObj.SetRequestName ("Book Print", "Book " + BookObj.GetName () + ": printing to PDF file", 50);
				MainFrm.DTTObj.AddTestItem(iGuid, 70, "Book print", "", "print");
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone PRINT nella toolbar del book");
				BookCommand (CMD_PRINT, 0, true);
			}
			else if (command == "csv")
			{
				MainFrm.DTTObj.SetRequestName ("Book Export", "Book " + BookObj.GetName () + ": exporting to CSV file", 50);
				MainFrm.DTTObj.AddTestItem (iGuid, 70, "Book export", "", "csv");
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone EXCEL nella toolbar del book");
				BookCommand (CMD_EXPORT, 0, true);
			}
			else if (command == "goto")
			{
					MainFrm.DTTObj.SetRequestName ("Goto Page", "Book " + BookObj.GetName () + ": going to page " + pag, 50);
					BookCommand (CMD_NAVIGATE, NAV_PAGE, true, pag);
			}
		}

		public bool ShowTool ()
		{
			return ShowToolbar;
		}

		/// <summary>
		/// Setters flag the matching property index so the next diff carries the new value.
		/// </summary>
		public void set_ShowTool(bool sht)
		{
			ShowToolbar = sht;
			RD3Change (0);
		}

		public bool ShowStatus ()
		{
			return ShowStatusBar;
		}

		public void set_ShowStatus(bool shs)
		{
			ShowStatusBar = shs;
			RD3Change (1);
		}

		/// <summary>
		/// Only an actual change marks redraw; the width is mirrored into the parent's frame entry,
		/// whose own property 2 is flagged.
		/// </summary>
		public override void set_Width (int w)
		{
			if (Width != w)
			{
				set_RD(true);
				Parent.Frames[BookObj.FrIndex ()].Width = w;
				Parent.Frames[BookObj.FrIndex ()].RD3Change (2);
				Width = w;
			}
		}

		public override void set_Height (int h)
		{
			if (Height != h)
			{
				set_RD (true);
				Parent.Frames[BookObj.FrIndex ()].Height = h;
				Parent.Frames[BookObj.FrIndex ()].RD3Change (3);
				Height = h;
			}
		}

		/// <summary>
		/// Fits the engine to the new frame size. With a hidden border the engine gets the frame
		/// size plus 10 (400 becomes 410); otherwise it gets the frame size unchanged. The engine
		/// is resized only while visible.
		/// </summary>
		internal override void RD3Resize (int w, int h, String t)
		{
			int bordreduce = BookObj.HideBorder () ? -4 : 6;
			int tbordreduce = BookObj.HideBorder () ? -4 : 6;
			base.RD3Resize (w, h, t);
			if (Visible)
				BookObj.SetSize (Width - bordreduce + 6, Height - tbordreduce + 6);
		}

		/// <summary>
		/// Ends the request for each frame of each subform embedded in the book. Panels are marked
		/// for validation only when this book's form is the active one.
		/// </summary>
		internal override void RD3EndRequest ()
		{
			ArrayList tabsf = new ArrayList ();
			BookObj.Book.GetSubForm (tabsf);
			System.Collections.IEnumerator testsf = tabsf.GetEnumerator ();
			while (testsf.MoveNext ())
			{
				WebForm forms = (WebForm)testsf.Current;
				for (int i = 0; i < forms.Frames.Length; i++)
				{
					if (forms.Frames[i] != null && forms.Frames[i].Content != null)
					{
						if (Parent == MainFrm.ActiveForm () && forms.Frames[i].Content is IDPanel)
							((IDPanel)(object)forms.Frames[i].Content).RD3Validate = true;
						forms.Frames[i].Content.RD3EndRequest ();
					}
				}
			}
			// An update skipped while the book was not shown runs once it is visible, expanded and
			// exposed, and the flag is then cleared.
			if (WasHidden && Visible && ! Collapsed && Exposed ())
			{ // if the book was previously hidden but is visible now (and so not collapsed), update it
				MainFrm.DTTObj.AddMsg (3, iGuid, 72, "OBook.UpdateBook", "Book" + BookObj.GetName () + ": update performed for the first time (the book was either invisible, collapsed or not exposed)");
				BookObj.UpdateBook (WasHidden);
				WasHidden = false;
			}
		}

		/// <summary>
		/// par4 names the clicked element. Only names starting with "box:" are looked up, and a
		/// found box moves the data cursor to it. The resulting buffer index (-1 when no box
		/// matched) is passed to the click or double-click event. The return value tells whether a
		/// handler canceled.
		/// </summary>
		internal override bool RD3RawClick (int btn, int x, int y, int xb, int yb, bool dbl, XMLNode node)
		{
			String boxname = node.GetAttribute ("par4");
			int bufindex = -1;
			com.obrivia.idre.ARptBox boxobj = null;
			if (boxname.StartsWith ("box:"))
				boxobj = BookObj.RD3FindBox (boxname);
			if (boxobj != null)
				bufindex = BookObj.MoveDSEToBox (boxobj);
			IDVariant Cancel = new IDVariant ();
			if (MainFrm != null)
			{
				String descr = dbl ? "OnMouseDoubleClick" : "OnMouseClick";
				MainFrm.DTTObj.SetRequestName (descr, "Book" + BookObj.GetName () + " " + descr, 10);
				MainFrm.DTTObj.AddMsg (3, iGuid, 205, "Book." + descr, "Book " + BookObj.GetName () + ": firing event " + descr);
			}
			if (dbl)
				Parent.OnMouseDoubleClick (this, new IDVariant (btn), new IDVariant (x), new IDVariant (y), new IDVariant (xb), new IDVariant (yb), new IDVariant (bufindex), Cancel);
			else
				Parent.OnMouseClick (this, new IDVariant (btn), new IDVariant (x), new IDVariant (y), new IDVariant (xb), new IDVariant (yb), new IDVariant (bufindex), Cancel);
			return Cancel.isTrue ();
		}

		/// <summary>
		/// Starts a drag from a box: moves the data cursor to it, clears the main form's active
		/// document and property, and raises OnGenericDrag. The drop is then forwarded to the
		/// target. If oid starts with "tab" and the target frame is inside a tabbed view, the
		/// owning tab view gets the drop instead of the frame. A command target goes to the command
		/// object.
		/// </summary>
		internal override void GenericDrag (XMLNode node, Object dropobj)
		{
			int btn = int.Parse (node.GetAttribute ("par1"));
			String boxname = node.GetAttribute ("obn");
			String bookfid = node.GetAttribute ("oid");
			com.obrivia.idre.ARptBox boxobj = MainFrm.RD3FindBox (boxname);
			BookObj.MoveDSEToBox (boxobj);
			MainFrm.ActivedDocument = null;
			MainFrm.ActivedProperty = null;
			MainFrm.DTTObj.AddMsg (3, iGuid, 210, "OBook.OnGenericDrag", "Book " + BookObj.GetName () + ": firing event OnGenericDrag");
			IDVariant Cancel = new IDVariant ();
			Parent.OnGenericDrag (this, Cancel, new IDVariant (btn), new IDVariant (boxobj.GetIndex ()));
			if (dropobj is WebFrame)
			{
				WebFrame tgtframe = (WebFrame)dropobj;
				if (bookfid.StartsWith ("tab") && tgtframe.Parent != null && tgtframe.FrIndex > -1 && tgtframe.Parent.Frames[tgtframe.FrIndex].InTabbed && tgtframe.Parent.Frames[tgtframe.Parent.Frames[tgtframe.FrIndex].TabIdx] != null)
				{
					OTabView targettab = (OTabView)tgtframe.Parent.Frames[tgtframe.Parent.Frames[tgtframe.FrIndex].TabIdx].Content;
					targettab.GenericDrop (node, Cancel);
				}
				else
					tgtframe.GenericDrop (node, Cancel);
			}
			if (dropobj is ACommand)
			{
				MainFrm.CmdObj.GenericDrop ((ACommand)dropobj, Cancel);
			}
		}

		internal override void GenericDrop (XMLNode node, IDVariant draginfo)
		{
			// Fixed "." decimal and "," group separators let the client's coordinates, such as
			// "12.5", parse the same way whatever the server culture. A missing or malformed
			// attribute makes the parse throw.
			System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo ();
			ni.CurrencyDecimalSeparator = ".";
			ni.CurrencyGroupSeparator = ",";
			ni.NumberDecimalSeparator = ".";
			ni.NumberGroupSeparator = ",";
			double x = Double.Parse (node.GetAttribute ("par4"), ni);
			double y = Double.Parse (node.GetAttribute ("par5"), ni);
			int btn = int.Parse (node.GetAttribute ("par1"));
			int xb = int.Parse (node.GetAttribute ("par2"));
			int yb = int.Parse (node.GetAttribute ("par3"));
			String boxfid = node.GetAttribute ("oid");
			// The drop target box is found by oid, and the data cursor is moved to it before
			// OnGenericDrop is raised with its index.
			com.obrivia.idre.ARptBox boxobj = MainFrm.RD3FindBox (boxfid);
			BookObj.MoveDSEToBox (boxobj);
			MainFrm.DTTObj.SetRequestName ("Generic Drop", "Book " + BookObj.GetName () + " Generic Drop", 50);
			MainFrm.DTTObj.AddMsg (3, iGuid, 210, "OBook.OnGenericDrop", "Book " + BookObj.GetName () + ": firing event OnGenericDrop");
			IDVariant Cancel = new IDVariant ();
			Parent.OnGenericDrop (this, draginfo, Cancel, new IDVariant (btn), new IDVariant (x), new IDVariant (y), new IDVariant (xb), new IDVariant (yb), new IDVariant (boxobj.GetIndex ()));
		}
	}
	// ************************** OBook ************************** //
}
