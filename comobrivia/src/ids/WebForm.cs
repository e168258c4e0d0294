using System;
using com.obrivia.doc;
using com.obrivia.idre;
using System.Web;
using System.Reflection;
using System.Collections;

namespace com.obrivia.ids {
	/// <summary>Simula l'oggetto Formma del DM.</summary>
	[Serializable] public class WebForm {
		/// <summary>Indice nella scacchiera delle form</summary>
		public int FormIdx;                    // Indice della form nella scacchiera
		/// <summary>Indice base del timer</summary>
		public int BaseTimerIdx;
		/// <summary>Indice base del set di comandi</summary>
		public int BaseCmdSetIdx;
		/// <summary>Indice base di comando</summary>
		public int BaseCmdLinIdx;
		/// <summary>Indice del form proprietario (se modale)</summary>
		public int Owner;
		/// <summary>Tipo di apertura della videata</summary>
		public int OpenAs;
		/// <summary>OpenAs of a form shown in its own frame rather than as a modal or popup one.</summary>
		public const int OPEN_NONE = Glb.FRM_MAIN;

		public string HelpFile = "";  // File di help contesto-sensitivo
		// Stile di autosalvataggio dei documenti della videata
		public string AutoSaveType = "NONE";

		internal int HasCaptionToolbar = -1;	// The Form has caption command
		// Tick a cui e' stata attivata la finestra
		public int ActivedTick;

		private IDVariant iCaption = new IDVariant();
		private IDVariant iWebCaption = new IDVariant();
		// Posizione dello scroll nella videata
		public int ScrollTop = -1;
		// Elemento di edit che ha il fuoco nella videata
		public string ActiveElement = "";

		// Contenitori della videata
		public AFrame[]  Frames;                // Frames
		/// <summary>The main entry point</summary>
		public WebEntryPoint MainFrm;          // Main Entry Point
		/// <summary>In memory database.</summary>
		public IMDBObj    IMDB;                 // IMDB
		/// <summary>IndHandler object.</summary>
		public IndHandler IndObj;               // IndHandler

		internal  ArrayList     Messages = new ArrayList();	// Messages in videata
		public    bool          JustLoaded;					// True se la videata ha appena fatto il caricamento
															// automatico
		public    bool          Visible = true;				// Visibilita' della videata
		/// <summary>Integer containing the form visual flags.</summary>
		public int iVisualFlags = -1;						// Flag visuali della videata

		/// <summary>Priorita' dello stato di focus</summary>
		public int FocusPriority;

		/// <summary>Form RTC GUID</summary>
		public string RTCGuid = "";			// Form RTC GUID
		/// <summary>Form image URL</summary>
		public string iImage = "";			// Form image
		/// <summary>Form docked flag</summary>
		public bool Docked;					// TRUE if the form is docked
		/// <summary>Form docking type</summary>
		public int DockType;				// Docking type
		/// <summary>Parent subform (if any)</summary>
		public ASubForm ParentSuf;			// The optional parent subform
		/// <summary>The parent embedded form box (if any)</summary>
		public com.obrivia.idre.ARptBox ParentBox;  // The optinal parent embedded form (box object)
		/// <summary>Active panel cursor</summary>
		public int IdxPanelActived;			// Active panel cursor
		/// <summary>Active field cursor</summary>
		public int IdxFieldActived;			// Active field cursor
		/// <summary>Active Document</summary>
		public IDDocument ActivedDocument;	// The active document for the form
		/// <summary>Active Property</summary>
		public DOMDProp ActivedProperty;	// The active property for a query we are navigating from
		/// <summary>Active Property</summary>
		public DOMDProp ActivedExtProperty;	// The active property to be set with a sid_walkthru command
		/// <summary>Toolbar position</summary>
		public int ToolbarPosition;			// Toolbar position
		/// <summary>Old emulation props</summary>
		public int iBorderType;				// Border type
		/// <summary>Set when user is uploading a file</summary>
		public IDPanel UploadingPanel;		// Panel expecting a blob upload

		// Render state
		public bool RDCaption;
		internal bool RDMessages;
		public bool RDUpload;
		internal int TruePopup;

		/// <summary>Set when user is downloading a blob</summary>
		internal int DownloadingBlob;			// Column blob being downloaded
		/// <summary>Set when user is downloading a blob</summary>
		internal int DownloadingFrame;		// Panel blob being downloaded
		/// <summary>The attach document</summary>
		internal IDDocument iDocAttached;		// The attach document
		internal IDVariant OrgCaption;				// Caption of the form BEFORE we attach a document
		/// <summary >Form's would-be preview book</summary>
		public OBook PreviewBook;			// Would-be preview book
		/// <summary>Closes the form on selection</summary>
		public bool CloseOnSelection;		// Close the form on selection

		/// <summary>Form left position in the new-window emulation</summary>
		public int FormLeft;
		/// <summary>Form top position in the new-window emulation</summary>
		public int FormTop;
		/// <summary>Form width in the new-window emulation</summary>
		public int FormWidth;
		/// <summary>Form height in the new-window emulation</summary>
		public int FormHeight;
		/// <summary>Behavior when, in the new-window emulation, user resizes the window wider than the form size</summary>
		public int ResModeW = 0;
		/// <summary>Behavior when, in the new-window emulation, user resizes the window higher than the form size</summary>
		public int ResModeH = 0;
		/// <summary>Original width in the new-window emulation</summary>
		public int OrgWidth;
		/// <summary>Original height in the new-window emulation</summary>
		public int OrgHeight;

		/// <summary>Contains the width defined in the graphical designer</summary>
		public int DesignWidth, DesignHeight;
		/// <summary>Window state: 0 = Normal, 1 = Maximized, 2 = Minimized</summary>
		public int iWindowState;

		/// <summary>Name of the CSS style of this form</summary>
		public string iClassName = null;

		// Everything that does not fit in predefined fields should go here with SetTag / CetTag
		private Hashtable TagMap;

		bool RD3Changed = false;
		bool FreezePos = false;

		/// <summary>Label of the back button</summary>
		public string iBackButTxt = "";
		/// <summary>Object the form is placed relative to</summary>
		public string iRelatedTo;
		/// <summary>Relative placement of the form</summary>
		public int iRelatedPlacement;

		// Animation definitions
		public string ShowAnimationDef;
		public string ModalAnimationDef;
		public string MessageAnimationDef;
		public string LastMessageAnimationDef;
		public string PreviewAnimationDef;
		public string DockedAnimationDef;
		public string PopupResizeAnimationDef;

		// Client event definitions
		public int ToolbarEventDef = 7;
		public int FormListEventDef = 7;
		public int ResizeEventDef = 7;

		// Keys listened by the form
		private int ListenKeys;

		public virtual void SetMainFrm(WebEntryPoint w, IMDBObj i) {
			Visible = false;
			Init(w, true, false);
		}

		public virtual void SetSubMainFrm(WebEntryPoint w, IMDBObj i) {
			Init(w, true, true);
		}

		public static WebForm NewInstance(WebEntryPoint w, IMDBObj imdb, string ClassName, int OpenAs) {
			return NewInstance(w, imdb, ClassName, OpenAs, null);
		}

		public static WebForm NewInstance(WebEntryPoint w, IMDBObj imdb, string ClassName, int OpenAs, IDDocument AttachTo) {
			WebForm f;

			// Resolves the form class by name in the entry point's assembly. The component
			// namespace is prepended unless the name already carries it. Lookup is
			// case-insensitive (ignoreCase true), and a null result, not an exception, means the
			// class was not found.
			f = (WebForm)w.GetType().Assembly.CreateInstance(
				(w.CompNameSpace == null || ClassName.StartsWith(w.CompNameSpace + ".") ? "" : w.CompNameSpace + ".")
				+ ClassName, true);
			if (f == null) {
				// The class is then searched in each component. When found, the component's entry
				// point and IMDB take over, so the form is bound to the component that owns it.
				foreach (WebEntryPoint mdc in w.CompList) {
					f = (WebForm)mdc.GetType().Assembly.CreateInstance(
						(ClassName.StartsWith(mdc.CompNameSpace + ".") ? "" : mdc.CompNameSpace + ".")
						+ ClassName, true);
					if (f != null) {
						w = mdc;
						imdb = mdc.IMDB;
						break;
					}
				}
			}
			if (f != null) {
				// -3 opens the form as a subform. Both -2 and -3 skip ShowMultipleForm at the end,
				// so the caller displays the form itself.
				if (OpenAs == -3)
					f.SetSubMainFrm(w, imdb);
				else
					f.SetMainFrm(w, imdb);
			}

			if (f != null && AttachTo != null) {
				f.set_Document(AttachTo);
				// Frame 0 is skipped, as in most loops here, because frames are indexed from 1.
				// The attached document goes to the first document-oriented master panel whose
				// main table matches the document type, whose status is not 2, and which has flag
				// bit 262144 set. Only the first such panel is used.
				for (int i = 1; i < f.Frames.Length; i++) {
					if (f.Frames[i].Content != null && f.Frames[i].Content is IDPanel) {
						IDPanel p = (IDPanel)f.Frames[i].Content;
						if (p.IsDO() && AttachTo.TypeName() == p.bQueries(0).MstTableName
							&& p.Status() != 2 && (p.Flags & 262144) != 0
							&& p.MasterPanelCode == null && p.MasterPanelIdx == 0) {
							// The third argument is true only for a root document, one with no
							// parent.
							p.SetQueryDocument(0, AttachTo, AttachTo.Parent() == null);
							break;
						}
					}
				}
			}

			if (f != null && OpenAs != -2 && OpenAs != -3)
				w.ShowMultipleForm(f, OpenAs);
			return f;
		}

		public virtual bool IsMultiple() {
			// A form index above 65536 marks a multiple instance, so the low bits still identify
			// the form class. HasCaptionToolbar masks with 0x7FFF for the same reason.
			return ((FormIdx) > 65536);
		}
		public virtual void Init(WebEntryPoint p, bool flMulti, bool flSubForm) {
			MainFrm = p;
			if (IMDB == null) {
				IMDB = MainFrm.IwImdb.IMDB;
			}
			IndObj = MainFrm.IndObj;
			AutoSaveType = MainFrm.ParamsObj().AutoSaveType;
			ToolbarPosition = MainFrm.ParamsObj().ToolbarPosition;
			iBorderType = MainFrm.ParamsObj().BorderType;

			// Attach document handling:
			if (OpenAs != 0) {
				// The usual scenario is for the form to retain the docs the might have been set with w.ActivedDocument in the JCode
				ActivedDocument = p.ActivedDocument;
				ActivedProperty = p.ActivedProperty;
				ActivedExtProperty = p.ActivedExtProperty;

				p.ActivedExtProperty = null;
				p.ActivedProperty = null;
				p.ActivedDocument = null;
			}

			// -1 means no explicit position or size. SetRD3Property skips -1 values, and
			// FormWidthSize falls back to the designer size.
			FormLeft = -1;
			FormTop = -1;
			FormWidth = -1;
			FormHeight = -1;
		}

		public virtual void set_Document(IDDocument d) {
			IDDocument odoc = iDocAttached;
			// Assigning the same document again does nothing. Otherwise the event sees the old
			// document and the caption is refreshed.
			if (iDocAttached != d) {
				iDocAttached = d;
				OnChangeDocument(odoc);
				DOSetCaption();
			}
		}

		public virtual IDDocument Document() {
			return iDocAttached;
		}

		public virtual void DOSetCaption() {
			if (iDocAttached != null) {
				// The first attach saves the form's own caption so it can be restored when the
				// document is detached.
				if (OrgCaption == null)
					OrgCaption = Caption();
				// A deleted or hidden document is detached. That call re-enters DOSetCaption with
				// null and restores the original caption.
				if (iDocAttached.Deleted() || iDocAttached.Hidden()) {
					set_Document(null);
					return;
				}
				// The short and web names are shown with a trailing "*" while the document has
				// unsaved changes.
				set_Caption(new IDVariant(iDocAttached.GetName(1) + (iDocAttached.IsModified()? "*" : "")));
				set_WebCaption(new IDVariant(iDocAttached.GetName(2) + (iDocAttached.IsModified()? "*" : "")));
			}
			else if (OrgCaption != null) {
				set_Caption(OrgCaption);
				OrgCaption = null;
			}
		}

		public virtual void RenderCaptionTitle() {
			RenderCaptionTitle(false);
		}

		public virtual void RenderCaptionTitle(bool flForceClose) {
			string formName;
			if (Docked)
				formName = "dockform";
			else
				formName = "theform";
			string acx, myx, cmn;
			string[] args;

			string strClass;
			// HtmlConstraints 1 selects the stricter markup. It uses a CSS class instead of the
			// align attribute, and the later code also drops the onactivate handler and the help
			// target.
			if (MainFrm.ParamsObj().HtmlConstraints == 1)
				strClass = "class=abm";
			else
				strClass = "align=absmiddle";

			// The refresh button and its focus-tracking onactivate handler are emitted only when
			// RDStatus is 0. formName is reused to hold that handler text, so the modal branch
			// below writes the handler, not the form name.
			if (MainFrm.RDStatus == 0) {
				formName = "onactivate=\"try { document." + formName + ".ACE.value = event.fromElement.name; } catch(e) {};\"";
				args = new string[] { "&nbsp;<input ", MainFrm.DTTObj.GetDTTID(RTCGuid, "refx"),
					"type=image ", strClass, " name=refx ", MainFrm.ParamsObj().HtmlConstraints == 1 ? "" : formName , " title=\"",
					MainFrm.RTCObj.GetConst("9320F18C-116E-4788-9D72-408754B7414D", "Aggiorna la visualizzazione", true),
					"\" src=\"images/refx.gif\">" };
				MainFrm.WriteStr(string.Concat(args));
			}

			// The form title
			string title = WebCaption().stringValue();
			if (MainFrm.ParamsObj().DemoMode == 1)
				title += "&nbsp;(DEMO)";

			// The standard Maximize/Close buttons
			if (OpenAs == 0 || flForceClose) {
				args = new string[]{ "<input ", MainFrm.DTTObj.GetDTTID(RTCGuid, "closex"),
					"type=image ", strClass, " name=closex title=\"",
					MainFrm.RTCObj.GetConst("78F371EA-E7F4-4F30-A3F0-6F7E6924F157", "Chiude la videata", true),
					"\" src=\"images/closef.gif\" style=\"background-image:url(images/btn_bk.gif);\">",
				};
				cmn = string.Concat(args);
				if (ToolbarPosition == 2) {
					MainFrm.WriteStr("<table class=CaptionTitle style=\"width:100%;border:none;background-color:transparent\"><tr>");
					MainFrm.WriteStr("<td style=\"width:100%;text-align:left\">" + title + "</td>");
					// This condition is always true inside the ToolbarPosition == 2 branch, so the
					// close button is always written here.
					if (ToolbarPosition != 0 || flForceClose)
						MainFrm.WriteStr("<td style=\"text-align:right\">" + cmn + "</td>");
					MainFrm.WriteStr("</tr></table>");
				}
				else {
					if (ToolbarPosition != 0 || flForceClose)
						MainFrm.WriteStr("&nbsp;" + cmn);
					MainFrm.WriteStr("&nbsp;" + title);
				}
			}
			else {
				args = new string[]{ "<input ", MainFrm.DTTObj.GetDTTID(RTCGuid, "myes"),
					"type=image ", strClass, " name=myes ", formName, " title=\"",
					MainFrm.RTCObj.GetConst("CD813F50-12CE-4DDF-AFC1-30B5EB8D85A7", "Conferma la scelta", true),
					"\" src=\"images/myes.gif\">"
				};
				acx = string.Concat(args);

				args = new string[]{ "<input ", MainFrm.DTTObj.GetDTTID(RTCGuid, "mno"),
					"type=image ", strClass, " name=mno title=\"",
					MainFrm.RTCObj.GetConst("2E8B0CC4-B9E8-4579-906D-8A4E9109CF32", "Chiude la videata", true),
					"\" src=\"images/mno.gif\">"
				};
				myx = string.Concat(args);

				MainFrm.WriteStr("<table class=CaptionTitle style=\"width:100%;border:none;background-color:transparent\"><tr>");
				if (ToolbarPosition == 1 || ToolbarPosition == 3)
					MainFrm.WriteStr("<td>" + acx + "</td>");
				if (ToolbarPosition == 1)
					MainFrm.WriteStr("<td>" + myx + "</td>");
				if (ToolbarPosition == 3)
					MainFrm.WriteStr("<td style=\"text-align:center;width:100%\">");
				else
					MainFrm.WriteStr("<td style=\"width:100%\">");
				MainFrm.WriteStr(title);
				MainFrm.WriteStr("</td>");
				if (ToolbarPosition == 2)
					MainFrm.WriteStr("<td>" + acx + "</td>");
				if (ToolbarPosition == 2 || ToolbarPosition == 3)
					MainFrm.WriteStr("<td>" + myx + "</td>");
				MainFrm.WriteStr("</tr></table>");
			}
		}

		public virtual void RenderCaptionCommands() {
			// -1 means not computed yet. The lookup runs once and is cached, using the form class
			// index without the multiple-instance bits.
			if (HasCaptionToolbar == -1)
				HasCaptionToolbar = MainFrm.CmdObj.HasCaptionToolbar(FormIdx & 0x7FFF,0,"");
			if (HasCaptionToolbar > 0)
				MainFrm.CmdObj.RenderCaptionToolbar(FormIdx, 0);
			if (MainFrm.ParamsObj().TruePopup && OpenAs != 0 && HelpFile.Length > 0) {
				string sz = MainFrm.ParamsObj().HelpFeatures;
				if (sz.Length == 0) {
					MainFrm.WriteStr("<a href=\"" + HelpFile + "\""
						+ (MainFrm.ParamsObj().HtmlConstraints == 1 ? "" : " target=Help")
						+ " id=help><img style=\"border:none\" alt=\"Open Help File\" src=\"images/help.gif\"></a>&nbsp;");
				}
				else
					MainFrm.WriteStr("<a onclick=\"return OpenHelpFile('" + HelpFile + "','"
						+ sz + "');\" href=\"" + "" + "\" id=help><img style=\"border:none\" alt=\"Open Help File\" src=\"images/help.gif\"></a>&nbsp;");
			}
		}

		public virtual void RenderDifference() {
			if (HasCaptionToolbar > 0 && RDCaption==false)
				RDCaption = MainFrm.CmdObj.CSetRD(HasCaptionToolbar);

			if (Docked) MainFrm.SetUrlData("dock");
			else MainFrm.SetUrlData("");

			// When TruePopup is 2, the status bar is resent only if the entry point flagged it
			// dirty. A value of 1 is promoted to 2, so the first pass after Render sends nothing
			// extra.
			if (TruePopup > 0) {
				if (TruePopup == 2 && MainFrm.RDSB) {
					MainFrm.ResBuf.Length = 0;
					RenderMessages();
					MainFrm.SendRenderCmd("StatusBarTableTP");
				}
				TruePopup = 2; // Send Empty Status Bar only First Time
			}
 
			// The caption title and commands go to the client as two separate fragments, F{idx}CT
			// and F{idx}CC, matching the cell ids written by Render. ResBuf is emptied before each
			// fragment.
			if (RDCaption) {
				MainFrm.ResBuf.Length = 0;
				RenderCaptionTitle();
				MainFrm.SendRenderCmd("F" + FormIdx + "CT");
				MainFrm.ResBuf.Length = 0;
				RenderCaptionCommands();
				MainFrm.SendRenderCmd("F" + FormIdx + "CC");
			}
			for (int i = 1; i < Frames.Length; i++) {
				/* Render CaptionCommands */
				if ((Frames[i].HasCaptionToolbar > 0) && (!(Frames[i].RDCaption())))
					Frames[i].set_RDCaption(MainFrm.CmdObj.CSetRD(Frames[i].HasCaptionToolbar));
				
				// A frame marked dirty is rerendered as a whole. Otherwise only its caption, if
				// visible and dirty, and the differences in its content are sent.
				if (Frames[i].RD()) {
					MainFrm.ResBuf.Length = 0;
					Frames[i].Render(MainFrm, this, Frames[i].HasBorder);
					Frames[i].ResetRD();
					MainFrm.SendRenderCmd("F" + FormIdx + "I" + i);
				}
				else {
					if (Frames[i].RDCaption() && Frames[i].FrHidden == false) {
						MainFrm.ResBuf.Length = 0;
						Frames[i].RenderFrameCaption(MainFrm, this, Frames[i].HasBorder);
						MainFrm.SendRenderCmd("F" + FormIdx + "I" + i + "C");
					}
					if (Frames[i].Content != null)
						Frames[i].Content.RenderDifference(MainFrm);
				}
			}
		}

		public virtual void ResetRD() {
			RDCaption = false;
			for (int i = 1; i < Frames.Length; i++) {
				// Tabbed frames are skipped here, so their render flags are left for their
				// container to reset.
				if (!(Frames[i].InTabbed))
					Frames[i].ResetRD();
			}
			// A message change during rendering is deferred to a status bar refresh on the next
			// round.
			if (RDMessages) {
				MainFrm.RDSB = true;
				RDMessages = false;
			}
		}

		public virtual void set_Visible(bool v) {
			if (v != Visible) {
				Visible = v;
				// Hiding the active form moves the focus to another form, or to none (-1) if there
				// is no other form.
				if (!Visible && MainFrm.ActiveForm() == this) {
					WebForm p = MainFrm.GetFormToFocus();
					if (p != null)
						MainFrm.BringToFront(p.FormIdx);
					else
						MainFrm.BringToFront(-1);
				}
				if (MainFrm.ParamsObj().UseRD3 && Visible && MainFrm.ActiveForm() == null) {
					MainFrm.BringToFront(FormIdx);
				}

				if (MainFrm.DockedForm() == this)
					MainFrm.RDDockForm = true;
				RD3Change(5);
			}
		}

		public virtual void ProcessRequest(HttpRequest r, bool flData) {
			// A pending upload takes over the whole request. The blob is stored, the upload state
			// is cleared, and the form is rerendered. Frame and close buttons are not processed
			// for this request.
			if (UploadingPanel != null) {
				UploadingPanel.UploadBlob(MainFrm, this, r);
				UploadingPanel = null;
				RDUpload = true;
				SetRD();
				return;
			}
			else if (PreviewBook != null) {
				PreviewBook.ProcessRequest(MainFrm, this, r, flData);
			}
			else {
				for (int i = 1; i < Frames.Length; i++)
				{
					// Tabbed frames and subframes are skipped because their owners forward the
					// request to them.
					if (Frames[i].InTabbed || Frames[i].IsSubFrame) continue;

					Frames[i].ProcessRequest(MainFrm, r, flData);
				}
			}
			// Buttons are read only from a full post (flData false).
			if (!flData) {
				if (MainFrm.GetParameter("closex.x") != null || MainFrm.GetParameter("mno.x") != null) {
					// The form was closed
					RD3Close(false);
				}

				if (MainFrm.GetParameter("myes.x") != null) {
					// yes answer to message that close the form
					RD3Close(true);
				}

				if (HasCaptionToolbar == 1)
					MainFrm.CmdObj.ProcessCaptionRequest(0, this, MainFrm);

				// The user clicked on a temporary message clearing button
				IEnumerator i = Messages.GetEnumerator();
				while (i.MoveNext()) {
					AMessage msg = (AMessage)i.Current;
					// Only permanent messages have a clear button. The enumerator is restarted
					// after removal because the list changed.
					if (!msg.AutoDelete && MainFrm.GetParameter("clmsg" + msg.RIndex + ".x") != null) {
						Messages.Remove(i.Current);
						i = Messages.GetEnumerator();
					}
				}
			}
		}


		internal void RD3Close(bool Confirm) {
			// The parameter name of the button that was pressed is recorded for the test log, with
			// closex as the default.
			String str = "closex";
			if (MainFrm.GetParameter("mno.x") != null)
				str = "mno";
			if (MainFrm.GetParameter("myes.x") != null)
				str = "myes";
			
			MainFrm.DTTObj.AddMsg(3, RTCGuid, 25,
							"Form.ProcessRequest", "Form " + Caption() + " closed");
			MainFrm.DTTObj.SetRequestName("Close Form", "Form " + Caption() + " closed", 50);
			MainFrm.DTTObj.AddTestItem(RTCGuid, 11, "Form " + Caption() + " close", "", str);
			MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Chiudi la videata " + Caption());
			MainFrm.UnloadForm(FormIdx, Confirm);
		}

		public virtual bool HasMessages() {
			return (Messages.Count > 0);
		}
		public virtual void RenderMessages() {
			if (Messages.Count == 0)
				return;
			MainFrm.WriteStr("<div id=Messages");
			// More than three messages get a fixed height and a scroll bar.
			if (Messages.Count > 3)
				MainFrm.WriteStr(" style=\"overflow:auto;height:54;\"");
			if (OpenAs != 0)
				MainFrm.WriteStr(" class=\"MessagesMod\"");
			MainFrm.WriteStr(">");
			IEnumerator i = Messages.GetEnumerator();
			int num = 0;
			while (i.MoveNext()) {
				AMessage msg = (AMessage)i.Current;
				msg.Render(MainFrm);
				// RIndex is set after rendering, from 0, and matches the "clmsg{RIndex}" button
				// that ProcessRequest checks.
				msg.RIndex = num++;
			}
			MainFrm.WriteStr("</div>");
			// Temporary messages are shown once and removed after rendering. RDMessages makes
			// ResetRD request a status bar refresh.
			i = Messages.GetEnumerator();
			while (i.MoveNext()) {
				AMessage msg = (AMessage)i.Current;
				if (msg.AutoDelete) {
					MainFrm.DTTObj.AddMsg(3, RTCGuid, 28,
									 "Form.RenderMessages", "Form " + Caption() + ": remove temporary message "
									 + msg.Text);
					Messages.Remove(msg);
					i = Messages.GetEnumerator();
					RDMessages = true;
				}
			}
		}
		public virtual void ClearMessages(Object Source, string Code, int NumRow) {
			IEnumerator en = Messages.GetEnumerator();
			while (en.MoveNext()) {
				AMessage msg = (AMessage)en.Current;
				// Null Code matches any code, and NumRow -1 matches any row. Removing a message
				// resets Shown on its source error, so the error can be shown again.
				if (msg.Source == Source)
					if (NumRow == -1 || NumRow == msg.NumRow)
						if (Code == null || msg.Code.Equals(Code)) {
							Messages.Remove(msg);
							RD3Changed = true;
							en = Messages.GetEnumerator();
							if (MainFrm != null && MainFrm.ActiveForm() == this)
								MainFrm.RDSB = true;
							if (msg.SrcErr != null)
								msg.SrcErr.Shown = false;
						}
			}
		}

		/// <summary>
		/// Returns true if any message comes from a source other than the one given. It returns
		/// false for an empty list.
		/// </summary>
		internal virtual bool HasOtherMessages(Object Source) {
			IEnumerator en = Messages.GetEnumerator();
			while (en.MoveNext()) {
				AMessage msg = (AMessage)en.Current;
				if (msg.Source != Source)
					return true;
			}
			return false;
		}

		public virtual void SetMessage(Object Source, int Type, string Text, string Icon, string Code, int NumRow, bool Permanent) {
			SetMessage(Source, Type, Text, Icon, Code, NumRow, Permanent, null);
		}
		public virtual void SetMessage(Object Source, int Type, string Text, string Icon, string Code, int NumRow, bool Permanent, DOError SrcErr) {
			IEnumerator en = Messages.GetEnumerator();
			AMessage msg = null;
			bool msgexists = false;

			while (en.MoveNext()) {
				AMessage m = (AMessage)en.Current;
				// A message is identified by source, row and code, so a second call with the same
				// key updates that message instead of adding another one.
				if (m.Source == Source && m.NumRow == NumRow && m.Code.Equals(Code)) {
					// Cancellazione
					if (Text.Equals("") && (MainFrm.ParamsObj().UseRD3==false || m.AutoDelete==true)) {
						Messages.Remove(en.Current);
						en = Messages.GetEnumerator();

						if (MainFrm != null && MainFrm.ActiveForm() == this)
							MainFrm.RDSB = true;
						RD3Changed = true;
						break;
					}
					else {
						msg = m;
						msgexists = true;
						break;
					}
				}
			}

			if (!Text.Equals("") || msgexists) {
				if (msg == null) {
					msg = new AMessage();
					msg.Parent = this;
					Messages.Add(msg);
					if (MainFrm != null && MainFrm.ActiveForm() == this)
						MainFrm.RDSB = true;
					// RIndex here is the count after adding, which is one higher than the 0-based
					// value RenderMessages later assigns.
					msg.RIndex = Messages.Count;
				}
				else if (MainFrm != null && MainFrm.ActiveForm() == this) {
					// On an existing message, the status bar is refreshed only when the icon or
					// text actually changes.
					if (((Icon == null && msg.Icon != null) || (Icon != null && !Icon.Equals(msg.Icon)))
								|| ((Text == null && msg.Text!=null) || (Text!=null && !Text.Equals(msg.Text)))) {
						MainFrm.RDSB = true;
					}
				}

				msg.Source = Source;
				msg.Code = Code;
				msg.NumRow = NumRow;
				msg.Type = Type;
				msg.Text = Text;
				msg.Icon = Icon;
				msg.SrcErr = SrcErr;
				// Empty text always makes the message temporary.
				msg.AutoDelete = (!Permanent || Text.Equals(""));

				// Marks every message property as changed, so the client receives the whole
				// updated message.
				msg.RD3Change(1);
				msg.RD3Change(0);
				msg.RD3Change(2);
				msg.RD3Change(3);
				msg.RD3Change(4);
			}
		}

		public virtual bool FormHasErrors() {
			return Glb.IsFormInError(Frames);
		}

		public virtual bool FormIsUpdated() {
			return Glb.IsFormUpdated(Frames);
		}

		public virtual void SetRD() {
			if (Docked)
				MainFrm.RDDockForm = true;
			else
				MainFrm.RDForm = true;
		}

		public virtual void Render() {
			Render(false);
		}

		public virtual void Render(bool flmsg) {
			string theclass = "PageTable";

			RDUpload = false;
			DTTTrace(MainFrm);

			string formName;
			if (Docked) {
				MainFrm.SetUrlData("dock");
				formName = "dockform";
			}
			else {
				formName = "theform";
				MainFrm.SetUrlData("");
			}

			if (Docked == false) {
				// NB the DIV is removed in the other case and a <body> is supplied
				MainFrm.WriteStr("<div id=pagediv");
				// The "seattle" theme gives modal forms their own page and caption classes.
				if (MainFrm.ParamsObj().Theme.Equals("seattle") && OpenAs != 0)
					MainFrm.WriteStr(" class=pagedivModal");
				MainFrm.WriteStr(">");
			}

			string autoComp = MainFrm.RDStatus==0 && MainFrm.ParamsObj().HtmlConstraints== 1 ? "" : " autocomplete=\"off\"";
			string[] args;
			// While a blob upload is pending, the page posts to the upload item as multipart data,
			// not as a normal form submit.
			if (UploadingPanel != null) {
				// Receiving a file
				MainFrm.WriteStr("<form class=pageform name=" + formName + autoComp + " onsubmit=\"ShowDelay()\" method=post action=\""
						+ MainFrm.UrlForEnc(Glb.ITEM_UPLOAD, "F" + FormIdx) + "\" enctype=\"multipart/form-data\">");
			}
			else {
				args = new string[]{"<form class=pageform name=", formName, autoComp, " onsubmit=\"SubmitForm()\" method=post action=\"",
						MainFrm.UrlForEnc(Glb.ITEM_FORM ,"F" + FormIdx),"\">" };
				MainFrm.WriteStr(string.Concat(args));
			}
			MainFrm.WriteStr("<div>");
			MainFrm.WriteStr("<input type=hidden name=IntSesNumber value=\"" + MainFrm.IntSesNumber + "\">");
			MainFrm.WriteStr("<input type=hidden name=ACE>");

			// This Id is required to track last focused Element in Toolbar or Statusbar
			MainFrm.WriteStr("<input type=hidden name=SCT>");

			MainFrm.WriteStr("</div>");

			if (MainFrm.ParamsObj().Theme.Equals("seattle") && Docked)
				theclass = "PageTable2";
			MainFrm.WriteStr("<table class=" + theclass + " cellspacing=0 cellpadding=0"
					+ ((DockType == 2 || DockType == 3) ? " style=\"height:100%\"" : "") + ">");
			// A form without a caption gets no caption row. In test mode (a non-empty RunMode with
			// RDStatus 0) it still gets one with a forced close button.
			if (Caption().stringValue().Length > 0) {
				string str1 = "class=Caption ";
				string str2 = "";
				if (OpenAs == 0 || !MainFrm.ParamsObj().Theme.Equals("seattle"))
					str2 = "class=CaptionTitle ";

				if (OpenAs != 0 && MainFrm.ParamsObj().Theme.Equals("seattle"))
					str1 = "class=CaptionModal ";
				MainFrm.WriteStr("<tr " + str1 + ">");
				if (ToolbarPosition == 2) {
					# region Devx Specific
					//Devexpress Web's limitation: can't set a "filter"
					MainFrm.WriteStr("<td class=CaptionCommandsDX" 
						+ ((MainFrm.ParamsObj().HtmlConstraints == 1) ? "FF" : "")
						+ " id=\"F" + FormIdx + "CC\" style=\"filter:none\">");
					RenderCaptionCommands();
					if (OpenAs != 0) 
						MainFrm.WriteStr("</td><td " + str2 + "id=\"F" + FormIdx + "CT\" style=\"width:100%\">");
					else
						MainFrm.WriteStr("</td><td " + str2 + "id=\"F" + FormIdx + "CT\">");
					RenderCaptionTitle();
					# endregion
				}
				else {
					MainFrm.WriteStr("<td " + str2 + "id=\"F" + FormIdx + "CT\">");
					RenderCaptionTitle();
					MainFrm.WriteStr("</td>");
					MainFrm.WriteStr("<td class=CaptionCommands id=\"F" + FormIdx + "CC\">");
					RenderCaptionCommands();
				}
				MainFrm.WriteStr("</td></tr>");

			} 
			else {
				if(MainFrm.RDStatus == 0 && MainFrm.DTTObj.RunMode.Length>0){
					MainFrm.WriteStr("<tr class=Caption><td class=CaptionTitle id=\"F" + FormIdx + "CT\">"); 
					RenderCaptionTitle(true);
					MainFrm.WriteStr("</td><td class=CaptionCommands id=\"F" + FormIdx + "CC\">"
					);
					MainFrm.WriteStr("</td></tr>");
				}
			}
			// Once the messages row has been rendered (TruePopup set), it stays in later renders.
			if (flmsg || TruePopup == 2) {
				TruePopup = TruePopup == 2 ? 2 : 1;
				MainFrm.WriteStr("<tr><td colspan=2 id=StatusBarTableTP>");
				RenderMessages();
				MainFrm.WriteStr("</td></tr>");
			}
			MainFrm.WriteStr("<tr><td colspan=2 class=PageContent id=F" + FormIdx + "I1>");
			
			if (PreviewBook != null)
				PreviewBook.RenderPreview(MainFrm, this);
			else
				Frames[1].Render(MainFrm, this, false);
			MainFrm.WriteStr("</td></tr>");
			MainFrm.WriteStr("</table></form>");
			if (!Docked)
				MainFrm.WriteStr("</div>");

			// Without client-side rendering the scroll position and focused element are reset
			// after a full page render.
			if (MainFrm.UseRD) {
				ScrollTop = -1;
			}
			else {
				ScrollTop = 0;
				ActiveElement = "";
			}
		}
		public virtual CIDREObj SearchBook(string Code) {
			return null;
		}
		public virtual IDPanel SearchPanel(string Code) {
			for (int i = 0; i < Frames.Length; i++)
				if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is IDPanel) {
					IDPanel p = (IDPanel)Frames[i].Content;
					if (p.Code.Equals(Code))
						return p;
				}
			return null;
		}

		public virtual void Form_Activate() {}
		public virtual void Form_Deactivate(IDVariant Cancel) {}
		public virtual void OnResize(IDVariant NewWidth, IDVariant NewHeight, IDVariant Cancel) {}
		public virtual void OnMove(IDVariant NewLeft, IDVariant NewTop, IDVariant Cancel) {}
		public virtual void OnChangeState(IDVariant NewValue, IDVariant Cancel) {}
		public virtual void IntFormUnload(IDVariant Cancel, IDVariant flRis) {}
		public virtual void OnChangeDocument(IDDocument OldDoc) {}
		// frmUnload
		public virtual void UnloadForm(IDVariant Cancel, bool flRis) {
			// On a confirmed close of a form opened from a linked property, the primary key of the
			// first matching document is copied into the calling document's property. Only the
			// first primary key property is used.
			if (ActivedDocument != null && ActivedProperty != null && ActivedExtProperty != null
					&& ActivedExtProperty.LinkedDoc != null) {
				// Made these steps just for unload form only when send OK to avoid unsync arrived from cancel
				if (flRis) {
					bool flFound = false;
					for (int i = 0; i < Frames.Length && !flFound; i++)
						if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is IDPanel) {
							IDDocument d = ((IDPanel)Frames[i].Content).GetDocument();
							if (d != null && ActivedExtProperty.LinkedDoc.GetDocumentClass() == d.TypeName()) {
								flFound = true;
								// Change the PK value here
								DOMDObj md = d.GetMD();
								for (int j = 1; j <= md.GetNumProp(); j++)
									if (md.GetProp(j).PK) {
										ActivedDocument.SetPropByIndex(ActivedProperty.Index, d.GetPropByIndex(j));
										break;
									}
							}
						}
				}
			}
			for (int i = 0; i < Frames.Length; i++)
				if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is IDPanel)
					((IDPanel)Frames[i].Content).RD3EndRequest();
		}

		public virtual void UpdateControls() {
			if (IsMultiple()) {
				// Only a multiple-instance form resets its IMDB modified flags. It skips master
				// tables, then resets the global flag.
				for (int i = 0; i < IMDB.DBSize(); i++)
					if (IMDB.IsMasterTable(i) == false) {
						IMDB.TblResetModified(i, 1);
					}
				IMDB.ResetModified(1, false);
			}
			for (int i = 0; i < Frames.Length; i++)
				if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is ASubForm
					&& ((ASubForm)Frames[i].Content).pSubForm != null) {
					((ASubForm)Frames[i].Content).pSubForm.UpdateControls();
				}
		}

		#region User Event

		//CmdSetClickCB
		public virtual void CmdClickCB(int CmdIdx) {}
		public virtual void TimerTickCB(int TimIdx) {}
		public virtual void EndModal(int FormIdx, bool flRis) {}
		public virtual void TreeExpand(WebEntryPoint w, string Key) {
			// The first two characters of Key are the frame index, and the rest is the node key.
			// For example, "03AB" means frame 3, node "AB". Other characters in that position make
			// int.Parse throw.
			int iframe = int.Parse(Key.Substring(0, 2));
			ATree obj = (ATree)Frames[iframe].Content;
			ATreeNode n = obj.GetNode(Key.Substring(2));
			if (n != null) {
				w.DTTObj.SetRequestName("Tree " + (n.Expanded ? "Collapse" : "Expand"), "Form " + Caption()
										+ ": tree item " + n.Name + (n.Expanded ? " collapsed" : " expanded"), 50);
				IDVariant Cancel = new IDVariant();
				if (obj.IsDO)
					obj.FireOnChangeExpandDoc(n.Doc, !n.Expanded, Cancel);
				else
					obj.FireOnChangeExpandNode(n.HashKey, !n.Expanded, Cancel);
				// The node is toggled only if no handler cancelled the change, but its state is
				// marked changed in either case so the client resyncs.
				if (Cancel.isFalse())
					n.ToggleExpansion(MainFrm, true);
				n.RD3Change(1);
			}
		}
		public virtual void TreeClick(WebEntryPoint w, string Key) {
			int iframe = int.Parse(Key.Substring(0, 2));
			ATree obj = (ATree)Frames[iframe].Content;
			ATreeNode n = obj.GetNode(Key.Substring(2));
			if (n != null) {
				w.DTTObj.SetRequestName("Tree Click", "Form " + Caption()
										+ ": tree item " + n.Name + " clicked", 50);

				obj.FireNodeClick(n, w);
			}
		}
		public virtual void GraphClick(WebEntryPoint w, string Key) {
			int iframe = int.Parse(Key.Substring(0, 2));
			AGraph obj = (AGraph)Frames[iframe].Content;
			w.DTTObj.SetRequestName("Graph Click", "Form " + Caption()
								+ ": graph point " + Key.Substring(2) + " clicked", 50);

			obj.FireGraphClick(Key.Substring(2), w);
		}



		// SendMessage
		public virtual void OnSendMessage(IDVariant Message, WebForm Sender, IDDocument Document,
			IDVariant Par1, IDVariant Par2, IDVariant Par3, IDVariant Par4) {
		}


		#endregion

		#region SendMessage
		public void SendMessage(IDVariant Message, Object Sender) {
			SendMessage(Message, Sender, null, new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant());
		}

		public void SendMessage(IDVariant Message, Object Sender, IDDocument Document) {
			SendMessage(Message, Sender, Document, new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant());
		}

		public void SendMessage(IDVariant Message, Object Sender, IDDocument Document, IDVariant Par1) {
			SendMessage(Message, Sender, Document, Par1, new IDVariant(), new IDVariant(), new IDVariant());
		}

		public void SendMessage(IDVariant Message, Object Sender, IDDocument Document, IDVariant Par1, IDVariant Par2) {
			SendMessage(Message, Sender, Document, Par1, Par2, new IDVariant(), new IDVariant());
		}

		public void SendMessage(IDVariant Message, Object Sender, IDDocument Document, IDVariant Par1, IDVariant Par2, IDVariant Par3) {
			SendMessage(Message, Sender, Document, Par1, Par2, Par3, new IDVariant());
		}

		public void SendMessage(IDVariant Message, Object Sender, IDDocument Document, IDVariant Par1, IDVariant
							Par2, IDVariant Par3, IDVariant Par4)
		{
			WebForm f = null;
			if (Sender != null && Sender is WebForm)
				f = (WebForm)Sender;
			OnSendMessage(Message, f, Document, Par1, Par2, Par3, Par4);
		}

		#endregion

		// GetParent
		public WebForm GetParent() {
			// Called by subforms
			if (ParentSuf != null)
				return ParentSuf.Parent;
			if (ParentBox != null && ParentBox.GetParentBook().Parent.ParentS != null)
				return ParentBox.GetParentBook().Parent.ParentS.Parent;
			return null;
		}

		//SubForm_Activate
		//Fa la Activate a tutte le form di un subform
		public void SubForm_Activate() {
			for (int i = 0; i < Frames.Length; i++) {
				if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is ASubForm
					&& ((ASubForm)Frames[i].Content).pSubForm != null) {
					((ASubForm)Frames[i].Content).pSubForm.Form_Activate();
					((ASubForm)Frames[i].Content).pSubForm.SubForm_Activate();
				}
			}
		}

		//SubForm_Deactivate
		//Fa la Deactivate a tutte le form di un subform
		public void SubForm_Deactivate(IDVariant Cancel) {
			for (int i = 0; i < Frames.Length; i++) {
				if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is ASubForm
					&& ((ASubForm)Frames[i].Content).pSubForm != null) {
					((ASubForm)Frames[i].Content).pSubForm.Form_Deactivate(Cancel);
					((ASubForm)Frames[i].Content).pSubForm.SubForm_Deactivate(Cancel);
				}
			}
		}

		//SubIntFormUnload
		//Fa la IntFormUnload a tutte le form di un subform
		public void SubIntFormUnload(IDVariant Cancel, IDVariant flRis) {
			for (int i = 0; i < Frames.Length; i++) {
				if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is ASubForm
					&& ((ASubForm)Frames[i].Content).pSubForm != null) {
					((ASubForm)Frames[i].Content).pSubForm.IntFormUnload(Cancel, flRis);
					((ASubForm)Frames[i].Content).pSubForm.SubIntFormUnload(Cancel, flRis);
				}
			}
		}

		//DownloadBlob
		public virtual bool DownloadBlob(string EventName) {
			// EventName is a two-digit frame index followed by a column index, for example "0205"
			// for frame 2, column 5. A bad frame index, or an exception from the download, returns
			// false.
			int iframe = int.Parse(EventName.Substring(0, 2));
			int icol = int.Parse(EventName.Substring(2));
			if (iframe < 0 || iframe>=Frames.Length)
				return false;
			try {
				DownloadingFrame = iframe;
				DownloadingBlob = icol;
				return Frames[iframe].Content.DownloadBlob(icol, MainFrm);
			}
			catch (Exception) {
				return false;
			}
		}

		public virtual void set_Caption(IDVariant v) {
			// The web caption is rebuilt HTML-encoded from the plain caption. Calling
			// set_WebCaption after this, as DOSetCaption does, overrides that value.
			if (!iCaption.Equals(v)) {
				iCaption.set(v);
				iWebCaption = new IDVariant(Glb.HTMLEncode(v.stringValue()));
				RDCaption = true;
				RD3Change(1);
				RD3Change(18);
			}
		}

		/// <summary>Form's caption</summary>
		public virtual IDVariant Caption() {
			// Returns a copy, so callers cannot change the stored caption without going through
			// set_Caption.
			return new IDVariant(iCaption);
		}

		/// <summary>Form's caption</summary>
		public virtual IDVariant WebCaption() {
			// The WebCaption is the only one that can be seen by the user
			return new IDVariant(iWebCaption);
		}

		public virtual void set_WebCaption(IDVariant v) {
			if (!iWebCaption.Equals(v)) {
				iWebCaption.set(v);
				RDCaption = true;
				RD3Change(18);
			}
		}

		/// <summary>Form docking type</summary>
		public virtual int DockingType() {
			return DockType;
		}

		public virtual void set_DockingType(int v) {
			if (DockType != v) {
				// Move the form to the relative screen zone
				if (MainFrm.UseZones()) {
					ScreenZone zone = MainFrm.ScreenZone(v);
					if (zone != null)
						zone.AddForm(this);
					else
						MainFrm.DTTObj.AddMsg(3, RTCGuid, 280,
							"Form.DockType", "Form " + Caption() + ": Unable to find zone " + v + ", docking not changed");
				}
				else
					DockType = v;
			}
		}

		/// <summary>CSS class name of the form</summary>
		public string ClassName() {
			return iClassName;
		}
		public void set_ClassName(string c) {
			iClassName = c;
			RD3Change(21);
		}

		//DTTTrace
		internal virtual void DTTTrace(WebEntryPoint w) {
			if (w.DTTObj.AddTraceItem(RTCGuid, 2, "ActiveForm.Render", "")) {
				w.DTTObj.AddTraceToken(RTCGuid, 4, "Form.Caption", Caption(), "");
			}
		}

		public override string ToString() {
			return Caption().stringValue();
		}

		public virtual void Resize(int NewWidth, int NewHeight) {
			// Under RD3 the client lays out the controls, so nothing is resized here.
			if (MainFrm.ParamsObj().UseRD3 == true)
				return; // the client will do this, we don't need to resize controls

			int hpadding = 0;
			int vpadding = 0;

			// Calcola il padding legato al caption
			hpadding = GetPadding(false);
			vpadding = GetPadding(true);

			// ResMode values: 1 keeps the original size, 2 never shrinks below the original size,
			// 0 is free. Fixed on both axes ends the method.
			if (ResModeH == 1 && ResModeW == 1)	// fixed size
				return;

			// Se NewWidth e/o Newheight e' nullo e' una propagazione dall'alto o dal basso verso il basso
			if (NewWidth == 0)
				NewWidth = Frames[1].Width + hpadding;
			if (NewHeight == 0)
				NewHeight = Frames[1].Height + vpadding;

			// Calcola il comportamento in fase di resize
			if (ResModeH == 1)
				NewHeight = OrgHeight;
			if (ResModeW == 1)
				NewWidth = OrgWidth;
			if (ResModeH == 2 && NewHeight < OrgHeight)
				NewHeight = OrgHeight;
			if (ResModeW == 2 && NewWidth < OrgWidth)
				NewWidth = OrgWidth;

			try {
				// FreezePos makes the position and size setters, if called by the OnResize
				// handler, write the fields directly instead of re-entering the event.
				FreezePos = true;
				// The handler receives the inner size. For example, 500x400 with a caption gives
				// 484x336 (paddings 16 and 64).
				IDVariant oW = new IDVariant((long)(NewWidth - hpadding));
				IDVariant oH = new IDVariant((long)(NewHeight - vpadding));

				IDVariant Cancel = new IDVariant();
				if(MainFrm!=null)
					MainFrm.DTTObj.AddMsg(3, RTCGuid, 195,
						GetType().FullName + ".FireOnResize", "Form " + GetType().FullName
									+ ": Fire On Resize Event (dx=" + (NewWidth - OrgWidth) + ", dy="
									+ (NewHeight - OrgHeight) + ")");
				OnResize(oW, oH, Cancel);
				// Solo se non resize, NB in questo caso si deve fare anche la move
				if (Cancel.isFalse()) {
					Frames[1].Resize(oW.intValue(), oH.intValue());
				}
			}
			finally {
				FreezePos = false;
			}
		}

		//GetPadding
		public virtual int GetPadding(bool flVert) {
			// Se e' verticale
			if (flVert) {
				// The vertical padding is 64 with a caption and 16 without. The horizontal padding
				// is always 16.
				if (Caption().stringValue().Length > 0)
					return 64;
				else
					return 16;
			}
			else
				return 16;
		}

		//UpdateScreen
		public virtual void UpdateScreen() {
			if (Docked)
				MainFrm.RDDockForm = true;
			else
				MainFrm.RDForm = true;
		}

		//ReleaseLock
		public virtual void ReleaseLock() {
			Glb.ReleaseForm(Frames);
		}

		public virtual void DBError(IDPanel SrcObj, IDConnection DBConn, IDVariant DBType, IDVariant DBOper, Exception s) 
		{
			// FrIndex must be a valid index into Frames.
			String FullPath = Caption() + " - " + Frames[SrcObj.FrIndex].Caption;
			MainFrm.ErrObj.PanelError(SrcObj, DBConn, DBType.intValue(), DBOper.intValue(), FullPath, s);
		}

		/// <summary>Reads and applies the run-time configuration to the form and frames</summary>
		public void RTCReset() {
			// The form must be selected before it is configured, because the Configure calls apply
			// to the selected form. Roles are applied last, so they override the configuration.
			MainFrm.RTCObj.SelectForm(RTCGuid);
			MainFrm.RTCObj.ConfigureForm(this);
			for (int i = 1; i < Frames.Length; i++) {
				AFrame p = Frames[i];
				if (p != null) {
					if (p.Content is OBook)
						MainFrm.RTCObj.ConfigureBook(this, (OBook)p.Content);
					else if (p.Content is OButBar)
						MainFrm.RTCObj.ConfigureButtonBar(this, (OButBar)p.Content);
					else if (p.Content is ATree)
						MainFrm.RTCObj.ConfigureTree(this, (ATree)p.Content);
					else if (p.Content is AGraph)
						MainFrm.RTCObj.ConfigureGraph(this, (AGraph)p.Content);
					else if (p.Content is OTabView)
						MainFrm.RTCObj.ConfigureTabbed(this, (OTabView)p.Content);
					else if (p.Content is IDPanel) {
						MainFrm.RTCObj.ConfigurePanel(this, (IDPanel)p.Content);
						// recalc pnl
						((IDPanel)p.Content).CalcLayout();
					}
				}
			}
			// Apply roles
			MainFrm.RolObj.ApplyRoles(FormIdx, this);
		}

		/// <summary>Sets a value associated with the form, and containes in the TagMap hashtable</summary>
		public void SetTag(IDVariant tag, IDVariant valore) {
			if (TagMap == null)
				TagMap = new Hashtable();
			// Keys compare by their string value. GetTag returns an empty IDVariant for a missing
			// key or for a value that is not an IDVariant stored with SetObjTag, which makes the
			// cast fail.
			TagMap[tag.stringValue()] = valore;
		}

		/// <summary>Gets a custom value associated with the form</summary>
		public IDVariant GetTag(IDVariant tag) {
			if (TagMap != null) {
				IDVariant v = (IDVariant)TagMap[tag.stringValue()];
				if (v != null)
					return v;
			}
			return new IDVariant();
		}

		/// <summary>Sets a value associated with the form, and containes in the TagMap hashtable</summary>
		public void SetObjTag(IDVariant tag, Object valore) {
			if (TagMap == null)
				TagMap = new Hashtable();
			TagMap[tag.stringValue()] = valore;
		}

		/// <summary>Gets the custom object associated with the form</summary>
		public Object GetObjTag(IDVariant tag) {
			if (TagMap != null)
				return TagMap[tag.stringValue()];
			return null;
		}

		/// <summary>Gets the number of panels contained in this form</summary>
		public IDVariant GetPanelsCount() {
			int x = 0;
			for (int i = 1; i < Frames.Length; i++)
				if (Frames[i].Content != null && Frames[i].Content is IDPanel)
					x++;

			return new IDVariant((long)x);
		}

		/// <summary>Get a specific panel from the database</summary>
		public IDPanel GetPanel(IDVariant Index) {
			int x = 0;
			for (int i = 1; i < Frames.Length; i++)
				if (Frames[i].Content != null && Frames[i].Content is IDPanel) {
					// Index is 0-based over panel frames only, skipping frames with other content.
					// For example, with a tree in frame 1 and panels in 2 and 3, index 0 returns
					// frame 2.
					if (x++ == Index.intValue())
						return (IDPanel)Frames[i].Content;
				}
			return null;
		}

		/// <summary>Get's the number of books (dictioanary only)</summary>
		public IDVariant GetBooksCount() {
			int x = 0;
			// Counts only non-public instance fields declared as OBook, in reflection order.
			// GetBook uses the same order, so both must use the same filter.
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) {
				if (f.FieldType == typeof(OBook))
					x++;
			}
			return new IDVariant((long)x);
		}

		/// <summary>Get a specific book (reflection + macros)</summary>
		public CIDREObj GetBook(IDVariant Index) {
			int x = 0;
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) {
				if (f.FieldType == typeof(OBook)) {
					if (x++ == Index.intValue()) {
						return ((OBook)f.GetValue(this)).BookObj;
					}
				}
			}
			return null;
		}

		/// <summary> Reset Active Upload</summary>
		public void ResetUpload() {
			if (UploadingPanel != null) {
				for (int i = 0; i < UploadingPanel.UFields(); i++)
					if (UploadingPanel.bFields(i).bValues(UploadingPanel.AttR).Uploading) {
						UploadingPanel.bFields(i).bValues(UploadingPanel.AttR).Uploading = false;
						UploadingPanel.bFields(i).bValues(UploadingPanel.AttR).RD3Change(0);
						SetRD();
					}
				UploadingPanel = null;
			}
		}

		/// <summary>Validates the current cell (DM-live) in the given panel</summary>
		public virtual void ValidateCell(IDPanel SrcObj, IDVariant ColIndex, IDVariant CellModified, IDVariant Cancel, IDVariant FldWasModified, IDVariant RowWasModified, IDVariant IsInsert) {}

		/// <summary>Validates the current row (DM-live) in the given panel</summary>
		public virtual void ValidateRow(IDPanel SrcObj, IDVariant Cancel) {}

		/// <summary>Invoked before the current panel is about to display it's content</summary>
		/// <see cref="OnChangeRow"/>
		public virtual void DynamicProperties(IDPanel SrcObj) {}

		/// <summary>Fired when the driver selects the "current field"</summary>
		public virtual void CellActivated(IDPanel SrcObj, IDVariant ColIndex, IDVariant Cancel) {}

		/// <summary>Fired when the driver is about to change the current page of the panel</summary>
		public virtual void OnChangePage(IDPanel SrcObj, IDVariant NewPage, IDVariant Cancel) {}

		/// <summary>Fired when the driver is about to change the current graphical layout of the panel</summary>
		public virtual void OnChangeLayout(IDPanel SrcObj, IDVariant NewLayout, IDVariant Cancel) {}

		/// <summary>Fired when the driver is about to change the current locking of the panel.</summary>
		public virtual void OnChangeLocking(IDPanel SrcObj, IDVariant NewLocking, IDVariant Cancel) {}

		/// <summary>Fired when the driver selects the current row of the current document</summary>
		public virtual void OnChangeRow(IDPanel SrcObj) {}

		/// <summary>Fired when the driver changes the status of the panel</summary>
		public virtual void OnChangeStatus(IDPanel SrcObj, IDVariant OldStatus) {}

		/// <summary>Fired when the panel executes an internal command</summary>
		public virtual void OnPanelCommand(IDPanel SrcObj, IDVariant Command, IDVariant Cancel, IDVariant UserOp) {}

		/// <summary>Fired when the driver is about to execute a new read-query</summary>
		/// <param name="SrcObj">the panel performing the query</param>
		/// <param name="Cancel">skips the operation if set to true</param>
		public virtual void BeforeFind(IDPanel SrcObj, IDVariant Cancel) {}

		/// <summary>Fired when the driver is about to write to a new row in the database</summary>
		public virtual void BeforeInsert(IDPanel SrcObj, IDVariant Cancel) {}

		/// <summary>Fired when the driver is about to modify an existing row in the database</summary>
		public virtual void BeforeUpdate(IDPanel SrcObj, IDVariant Cancel) {}

		/// <summary>Fired when the driver is about to transfer a blob to the database</summary>
		public virtual void BeforeBlobUpdate(IDPanel SrcObj, IDVariant Cancel, IDVariant Column, IDVariant Size, IDVariant Extension, IDVariant FilePath) {}

		/// <summary>Fired when a blob is transferred from database to client.</summary>
		public virtual void OnDownloadBlob(IDPanel SrcObj, IDVariant Cancel, IDVariant Column, IDVariant Size, IDVariant Extension, IDVariant InLine, IDVariant FileName, IDVariant MimeType) {}

		/// <summary>Fired when driver is about to delete the current row from the database</summary>
		public virtual void BeforeDelete(IDPanel SrcObj, IDVariant Cancel) {}

		/// <summary>Fired after a succesful insert to a new row has taken place in the database</summary>
		public virtual void AfterInsert(IDPanel SrcObj) {}

		/// <summary>Fired after a succesful update an existing row has taken place in the database</summary>
		public virtual void AfterUpdate(IDPanel SrcObj) {}

		/// <summary>Fired when the driver completed query execution</summary>
		public virtual void AfterFind(IDPanel SrcObj, IDVariant CmdFind) {}

		/// <summary>Fired whenever, when driver feels the need, scans rows</summary>
		public virtual void OnSelectingRow(IDPanel SrcObj) {}

		/// <summary>Fired when the a field is about to be sorted</summary>
		public virtual void OnSorting(IDPanel SrcObj, IDVariant FldIdx, IDVariant Cancel) {}

		/// <summary>Fired when the driver is about to select a row in the query set</summary>
		public virtual void OnChangeSelection(IDPanel SrcObj, IDVariant NewVal, IDVariant Final, IDVariant Cancel) {}

		/// <summary>Fired when a blob has been succesfully received from client and updated in the database</summary>
		public virtual void AfterBlobUpdate(IDPanel SrcObj, IDVariant Column, IDVariant Size, IDVariant Extension) {}

		/// <summary>Fired when a row deletion succesfully took place</summary>
		public virtual void AfterDelete(IDPanel SrcObj) {}

		/// <summary>Fired when the user called a commi operation (MCommit, MSave or EndJ)</summary>
		public virtual void BeforeCommit(IDPanel SrcObj, IDVariant Cancel) {}

		/// <summary>Fired when the commit operations has run for the docuemnt</summary>
		public virtual void AfterCommit(IDPanel SrcObj, IDVariant RowUpdated, IDVariant RowError) {}

		/// <summary>Fired when the database engine has thrown an error</summary>
		public virtual void OnDBError(IDPanel SrcObj, IDVariant Cancel, IDVariant Skip, IDVariant ErrNum, IDVariant ErrMsg, IDVariant NativeErrNum, IDVariant PanOp, IDDocument Doc) {}

		/// <summary>Fired when the user clicked on a non-active tab</summary>
		public virtual void TabClick(OTabView SrcObj, IDVariant PreviousPage, IDVariant Cancel) {}

		/// <summary>-</summary>
		public virtual void NodeClick(ATree SrcObj, ATreeNode Node) {}

		/// <summary>Fired when the user has drag-and-droppped a node in a three</summary>
		public virtual void OnTreeDropNode(ATree SrcObj, IDVariant SourceHash, IDVariant SourceTreeIndex, IDVariant DestinationHash, IDVariant ShiftKey, IDVariant AltKey, IDVariant ControlKey) {}

		/// <summary>Fired when the user is about to expand a node in the tree</summary>
		public virtual void OnTreeExpandNode(ATree SrcObj, IDVariant HashKey, IDVariant Cancel) {}

		/// <summary>Fired when the user is about to select a node of the tree while navigating the data set</summary>
		public virtual void OnTreeActivateNode(ATree SrcObj, IDVariant HashKey, IDVariant Cancel) {}

		/// <summary>Fired when the user is about to check or about to uncheck a node of the tree</summary>
		public virtual void OnTreeChangeSelNode(ATree SrcObj, IDVariant HashKey, IDVariant Selected, IDVariant Cancel, IDVariant Final) {}

		/// <summary>Fired when the user has dropped a document node in the tree</summary>
		public virtual void OnTreeDropDoc(ATree SrcObj, IDDocument SourceDoc, IDDocument DestDoc, IDVariant ShiftKey, IDVariant AltKey, IDVariant ControlKey, IDVariant Cancel) {}

		/// <summary>Fired when the user is about to expand a document node in the tree</summary>
		public virtual void OnTreeExpandDoc(ATree SrcObj, IDDocument Doc, IDVariant Cancel) {}

		/// <summary>Fired when the user is about to activate a document node in the tree</summary>
		public virtual void OnTreeActivateDoc(ATree SrcObj, IDDocument Doc, IDVariant Cancel) {}

		/// <summary>Fired when the user is about to change the selection status for a node in the tree (DM-Live)</summary>
		public virtual void OnTreeChangeSelDoc(ATree SrcObj, IDDocument Doc, IDVariant Selected, IDVariant Cancel, IDVariant Final) {}

		/// <summary>Fired when when a page is about to be formatted in the embedded book of a form</summary>
		public virtual void OnFormattingPage(OBook SrcObj, int PageID) {}

		/// <summary>Fired when a section is about to be formatted in the embedded book of a form</summary>
		public virtual void OnFormattingSection(OBook SrcObj, int SectionID) {}

		/// <summary>Fired when a section has been formatted in the embedded book of a form</summary>
		public virtual void OnAfterFormattingSection(OBook SrcObj, int SectionID) {}

		/// <summary>Fired when the user moved the resizing bar of a frame or a page in the embedded book</summary>
		public virtual void OnChangingSpan(OBook SrcObj, int SpanIdx, IDVariant OldVal, IDVariant NewVal, IDVariant Cancel) {}

		/// <summary>Fired when a box in the book one form has been succesfully dropped into another</summary>
		public virtual void OnBoxDrop(OBook SrcObj, IDVariant SrcBoxIdx, IDVariant DstBoxIdx) {}

		/// <summary>Fired when the user resizes a box of the form's book</summary>
		public virtual void OnBoxTransform(OBook SrcObj, IDVariant BoxIdx, IDVariant NewX, IDVariant NewY, IDVariant NewW, IDVariant NewH, IDVariant Cancel) {}

		/// <summary>Fired when a book is going to use the database connection of the form</summary>
		public virtual void OnConnecting(OBook SrcObj, IDConnection DBConn) {}

		/// <summary>Fired when a box of the book is activated</summary>
		public virtual void Activated(OBook SrcObj, int ObjID, String BoxName) { }

		/// <summary>Fired after the in memory database of a form's book has been updated</summary>
		public virtual void OnIMDBUpdate(OBook SrcObj, int ReportIdx) { }

		/// <summary>Fired when the form asks for a preview of its book</summary>
		public virtual void OnPreview(OBook SrcObj) {}

		/// <summary>Fired when a panel is about to print</summary>
		public virtual void OnPrint(IDPanel SrcObj, IDVariant Cancel, IDVariant Dest, IDVariant SetWC) {}

		/// <summary>Fierd by the driver when a new document it be created to acommodate the rows of the result set</summary>
		public virtual void CreateDocument(IDPanel SrcObj, IDCollection IDColl, String ClassName) { }

		// user event OnOpenPopup
		/// <summary> Command is about to open a popup subframe</summary>
		public virtual void OnOpenPopup(ACommand SrcObj, IDVariant Direction, IDVariant Cancel) {}

		/// <summary>Fired when a command in the command set is about to be executed by the driver</summary>
		public virtual void OnCmdSetCommand(ACommand SrcObj, IDVariant CmdIdx, IDVariant ChildIdx, IDVariant Cancel) {}

		/// <summary>Fired when the user starts to drag-and-drop a command</summary>
		public virtual void OnCmdSetGeneralDrag(ACommand SrcObj, IDVariant DragInfo, IDVariant CmdIdx, IDVariant ChildIdx) {}

		/// <summary>Fired when the user ended a drag-and-drop operaton on a command</summary>
		public virtual void OnCmdSetGeneralDrop(ACommand SrcObj, IDVariant DragInfo, IDVariant CmdIdx, IDVariant ChildIdx) {}

		/// <summary>Fired when the driver is about to expand or collapse a foldable framec (PageOwner)</summary>
		public virtual void OnChangeCollapse(WebFrame SrcObj, IDVariant Collapse, IDVariant Cancel) {}

		/// <summary>Fired when u user clicks on a graph</summary>
		public virtual void OnGraphClick(WebFrame SrcObj, IDVariant NumSerie, IDVariant NumPoint) {}

		/// <summary>Fired when a graph is going to render with Chart interface </summary>
		public virtual void OnGraphOptions(WebFrame SrcObj, IDVariant Options) {}

		/// <summary>Fired when a command in one of the toolbars is about to show up</summary>
		public virtual void OnRenderToolbar(WebFrame SrcObj, IDVariant CmdIdx, IDVariant Visible) {}

		/// <summary>Fired when a book internal command is about to beexecuted(NEXT, SEARCH, UP ther to DOWN page)</summary>
		public virtual void OnBookCommand(OBook SrcObj, IDVariant Command, IDVariant Cancel, IDVariant UserOp) {}

		/// <summary> Command set is about to be expanded or collapsed</summary>
		public virtual void OnCmdSetChangeExpand(ACommand SrcObj, IDVariant Expand, IDVariant Cancel) {}

		/// <summary>Called when a node is about to be expanded (DM-Live)</summary>
		public virtual void OnTreeChangeExpandNode(ATree SrcObj, IDVariant HashKey, IDVariant Expanded, IDVariant Cancel) {}
		/// <summary>Called when a node is about to be expanded (Handler only)</summary>
		public virtual void OnTreeChangeExpandDoc(ATree SrcObj, IDDocument Doc, IDVariant Expanded, IDVariant Cancel) {}

		/// <summary>Fired when the user clicked on a panel</summary>
		public virtual void OnMouseClick(IDPanel SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant c, IDVariant r, IDVariant cancel) {}
		/// <summary>Fired when the user double clicked on a panel</summary>
		public virtual void OnMouseDoubleClick(IDPanel SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant c, IDVariant r, IDVariant cancel) {}

		/// <summary>Fired when the user clicked on a book</summary>
		public virtual void OnMouseClick(OBook SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant boxid, IDVariant cancel) {}
		/// <summary>Fired when the user double clicked on a book</summary>
		public virtual void OnMouseDoubleClick(OBook SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant boxid, IDVariant cancel) {}

		/// <summary>Fired when the user clicked on a tree</summary>
		public virtual void OnMouseClick(ATree SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant nodehash, IDDocument doc, IDVariant cancel) {}

		/// <summary>Fired when the user double clicked on a tree</summary>
		public virtual void OnMouseDoubleClick(ATree SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant nodehash, IDDocument doc, IDVariant cancel) {}

		/// <summary>Fired when the user clicked on a graph</summary>
		public virtual void OnMouseClick(AGraph SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant numserie, IDVariant recordselected, IDVariant cancel) {}

		/// <summary>Fired when the user double clicked on a graph</summary>
		public virtual void OnMouseDoubleClick(AGraph SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
								IDVariant numserie, IDVariant recordselected, IDVariant cancel) {}

		/// <summary>Fired when the user clicked on a tab view</summary>
		public virtual void OnMouseClick(OTabView SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
						IDVariant tabid, IDVariant cancel) {}

		/// <summary>Fired when the user doubleclicked on a tab view</summary>
		public virtual void OnMouseDoubleClick(OTabView SrcObj, IDVariant btn, IDVariant x, IDVariant y, IDVariant xb, IDVariant yb, 
						IDVariant tabid, IDVariant cancel) {}

		/// <summary>Fired when the user moved a panel column to another</summary>
		public virtual void OnReorderColum(IDPanel SrcObj, IDVariant sourcefield, IDVariant targetfield) {}

		/// <summary>Fired when the user resized a panel column</summary>
		public virtual void OnResizeColum(IDPanel SrcObj, IDVariant sourcefield, IDVariant oldwidth) {}
		
		/// <summary>Fired when the user dragged a panel</summary>
		public virtual void OnGenericDrag(IDPanel SrcObj, IDVariant draginfo, IDVariant button, IDVariant colidx) {}

		/// <summary>Fired when the user dropped a panel over a generic drop site</summary>
		public virtual void OnGenericDrop(IDPanel SrcObj, IDVariant draginfo, IDVariant cancel, IDVariant button, IDVariant x,
														IDVariant y, IDVariant xb, IDVariant yb, IDVariant colidx, IDVariant rownum, IDDocument doc) {}

		/// <summary>Fired when the user dragged a tree</summary>
		public virtual void OnGenericDrag(ATree SrcObj, IDVariant draginfo, IDVariant button, IDVariant hashkey) {}

		/// <summary>Fired when the user dropped a tree over a generic drop site</summary>
		public virtual void OnGenericDrop(ATree SrcObj, IDVariant draginfo, IDVariant cancel, IDVariant button, IDVariant x,
														IDVariant y, IDVariant xb, IDVariant yb, IDVariant hashkey, IDDocument doc) {}

		/// <summary>Fired when the user dragged a book</summary>
		public virtual void OnGenericDrag(OBook SrcObj, IDVariant draginfo, IDVariant button, IDVariant boxid) {}

		/// <summary>Fired when the user dropped a book over a generic drop site</summary>
		public virtual void OnGenericDrop(OBook SrcObj, IDVariant draginfo, IDVariant cancel, IDVariant button, IDVariant x,
														IDVariant y, IDVariant xb, IDVariant yb, IDVariant boxid) {}

		/// <summary>Fired when the user dragged a tab view</summary>
		public virtual void OnGenericDrag(OTabView SrcObj, IDVariant draginfo, IDVariant button, IDVariant pageindex) {}

		/// <summary>Fired when the user dropped a tab view over a generic drop site</summary>
		public virtual void OnGenericDrop(OTabView SrcObj, IDVariant draginfo, IDVariant cancel, IDVariant button, IDVariant x,
														IDVariant y, IDVariant xb, IDVariant yb, IDVariant pageindex) {}
		/// <summary>Called when a group is about to be expanded or collapsed in a table (DM-Live)</summary>
		public virtual void OnExpandingGroup(IDPanel SrcObj, IDVariant expanded, IDVariant userOperation) {}

		/// <summary>Called when a group has been expanded or collapsed (DM-Live)</summary>
		public virtual void OnChangeGroupCollapse(IDPanel SrcObj, IDVariant GrpIndex) {}

		/// <summary>Called when multiple selection flag is going to be changed</summary>
		public virtual void OnShowMultipleSelection(IDPanel SrcObj, IDVariant NewValue, IDVariant Cancel, IDVariant UserOperation) {}
		
		/// <summary> text selection has been changed</summary>
		public virtual void OnChangeTextSelection(IDPanel SrcObj, IDVariant Field, IDVariant OldSelectionStart, IDVariant OldSelectionEnd) {}

		/// <summary>Called from panel when a field reached/lost focus</summary>
		public virtual void OnFocus(IDPanel SrcObj,IDVariant Field, IDVariant  GotFocus) {}

		/// <summary>Called when a frame registered for keyboard captre has lsitened a keystroke combination</summary>
		public virtual void OnFrameKeyPress(WebFrame SrcObj,IDVariant KeySet, IDVariant  KeyCode,
							IDVariant Skip) {}
		/// <summary>Called when a frame registered for keyboard captre has lsitened a keystroke combination</summary>
		public virtual void OnFormKeyPress(IDVariant frameIdx, IDVariant KeySet, IDVariant KeyCode, IDVariant Skip) {}

		/// <summary>Called when a LKE has been triggered into a panel field in one of the form frames</summary>
		public virtual void OnGetLKE(IDPanel SrcObj, IDCachedRowSet RS, IDVariant ntry, IDVariant nullv,
						IDVariant bskip, IDVariant bcancel, IDVariant fldindex) {}

		/// <summary>Called when mouse is in over control in a panel</summary>
		public virtual void OnMouseOver(IDPanel SrcObj, IDVariant Field,
						IDVariant Row) {}
		/// <summary>Called when the list of fields visible on the report has changed</summary>
		public virtual void OnFieldListVisibilityChanged(IDPanel SrcObj, IDVariant FieldIndex, IDVariant NewValue, IDVariant Final) {}

		#region RD3 Events

		/// <summary>Gets the RDWeb's meta-element to identify the XML fragment containing the form properties or changes</summary>
		public string GetRD3Ident() {
			return GetRD3Name() + ":" + FormIdx;
		}
		/// <summary>Gets the RDWeb's meta-element to identify the XML fragment containing the form properties or changes</summary>
		internal string GetRD3Name() {
			return "frm";
		}

		/// <summary>Marks a property of the form as changed</summary>
		internal void RD3Change(int idx) {
			RD3Change(idx, true);
		}
		/// <summary>Marks a property of the form as changed</summary>
		internal void RD3Change(int idx, bool value) {
			// Records which property index changed and marks the form dirty, so the next
			// differential render emits that property. The index must be below 24, the size of
			// RD3PropChg, or BitArray throws.
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}

		/// <summary>
		/// One bit per property case handled by SetRD3Property (0..23). Adding a property case
		/// needs a larger array, otherwise RD3Change throws on the new index.
		/// </summary>
		private BitArray RD3PropChg = new BitArray(24);

		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree) {
			if (MainFrm.ActiveForm() != null && MainFrm.ActiveForm() == this)
				ActivedTick = MainFrm.ClickCounter();

			DTTTrace(MainFrm);
			XMLNode header = null;
			if (fulltree) {
				header = pnode.AddNewElement(GetRD3Name());
			}
			// In a differential pass the form header must still be emitted when a frame gained or
			// lost an object, even if no form property changed, because the frame changes are
			// written under it.
			if (!fulltree && !RD3Changed) {
				for (int f = 1; f < Frames.Length; f++)
					if (Frames[f].RD3NewObj || Frames[f].RD3DelObj) {
						RD3Changed = true;
						break;
					}
			}
			// A message not yet sent to the client forces a "chg" header, since new messages are
			// rendered as children of the header.
			foreach (AMessage msg in Messages)
				if (!msg.RD3Rendered) {
					RD3Changed = true;
					break;
				}

			// In fulltree mode the header is already the form element. Otherwise a "chg" element
			// is created only when something changed, so untouched forms add nothing to the
			// response.
			if (header == null && RD3Changed)
				header = pnode.AddNewElement("chg");
			if (header != null)
				header.SetAttribute("id", GetRD3Ident());

			// Captured before RD3Changed is cleared below, so the caller learns that this form
			// produced output.
			bool retVal = RD3Changed;

			if (fulltree || RD3Changed) {
				for (int i = 0; i < RD3PropChg.Length; i++) {
					// In fulltree mode every property is passed to SetRD3Property with nodef=true,
					// which lets each case skip values equal to their default. In a differential
					// pass only flagged properties are sent, and they are always written.
					if (RD3PropChg[i] || fulltree) {
						SetRD3Property(i, header, fulltree);
					}
				}

				// Clearing the change flags here means that a change made later in this same pass
				// (for example by message removal below) is sent in the next round.
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}

			if (fulltree) {
				// The value 7 is treated as the default for these event definitions, so it is
				// never sent. Only values that differ are serialized.
				if (FormListEventDef != 7)
					header.SetAttribute("flc", FormListEventDef.ToString());

				if (ToolbarEventDef != 7)
					header.SetAttribute("clk", ToolbarEventDef.ToString());

				if (ResizeEventDef != 7)
					header.SetAttribute("res", ResizeEventDef.ToString());

				if (ShowAnimationDef != null)
					header.SetAttribute("sha", ShowAnimationDef);

				if (ModalAnimationDef != null)
					header.SetAttribute("mda", ModalAnimationDef);

				if (MessageAnimationDef != null)
					header.SetAttribute("mga", MessageAnimationDef);

				if (LastMessageAnimationDef != null)
					header.SetAttribute("lma", LastMessageAnimationDef);

				if (PreviewAnimationDef != null)
					header.SetAttribute("pra", PreviewAnimationDef);

				if (DockedAnimationDef != null)
					header.SetAttribute("dka", DockedAnimationDef);

				if (PopupResizeAnimationDef != null)
					header.SetAttribute("ppr", PopupResizeAnimationDef);

				if (ListenKeys != 0)
					header.SetAttribute("hks", ListenKeys.ToString());

				// Owner is a form index. The owner is referenced by its RD3 identifier, and only
				// if that form still exists.
				if (Owner != 0) {
					WebForm own = MainFrm.GetFormByIndex(Owner);
					if (own != null)
						header.SetAttribute("own", own.GetRD3Ident());
				}
			}
			// In fulltree mode frames nest under the form element. In differential mode their
			// "chg" nodes go flat beside it under the same parent.
			XMLNode parent = fulltree ? header : pnode;
			for (int f = 1; f < Frames.Length; f++) {
				// A new frame object is always rendered as a full tree under the header. In a
				// differential pass the header exists only if RD3Changed was set above, which the
				// RD3NewObj check guarantees.
				if (Frames[f].RD3NewObj) {
					Frames[f].RD3RenderDifferences(header, true);
					Frames[f].RD3NewObj = false;
				}
				else {
					// The removed content is announced with dcl=1 only in differential mode. The
					// frame slot is then replaced by an empty AFrame that keeps RD3DelObj set, so
					// the next pass, finding Content null, falls through to a normal render.
					if (Frames[f].RD3DelObj && Frames[f].Content != null) {
						// An object has been removed from that frame
						if (!fulltree) {
							XMLNode prop = pnode.AddNewElement("chg");
							prop.SetAttribute("id", Frames[f].GetRD3Ident());
							prop.SetAttribute("dcl", "1");
						}
						Frames[f] = new AFrame(f);
						Frames[f].RD3DelObj = true;
					}
					else
						retVal |= Frames[f].RD3RenderDifferences(parent, fulltree);
				}
			}

			if (PreviewBook != null) {
				XMLNode bk = null;

				if (fulltree) {
					bk = parent.AddNewElement(PreviewBook.GetRD3Name());
					bk.SetAttribute("id", PreviewBook.GetRD3Ident());
					bk.SetAttribute("cap", PreviewBook.BookObj.GetName());
				}

				retVal |= (PreviewBook.RD3RenderDifferences(bk, parent, fulltree) != null);
			}

			foreach (AMessage msg in Messages) {
				// Messages never rendered before go as full trees under the header. Already
				// rendered ones send only their differences.
				if (!msg.RD3Rendered) {
					retVal |= msg.RD3RenderDifferences(header, true);
				}
				else {
					retVal |= msg.RD3RenderDifferences(parent, fulltree);
				}
			}

			// Removing an item invalidates the enumerator, so the scan restarts from the beginning
			// after each removal. This makes the loop quadratic in the worst case, but correct.
			IEnumerator en = Messages.GetEnumerator();
			while (en.MoveNext()) {
				AMessage t_msg = (AMessage)en.Current;
				if (t_msg.AutoDelete) {
					// A temporary non-type-1 message tied to a panel, field, document or property
					// is kept and only marked unrendered, so it is resent each round until its
					// source clears it, for example through RemovePanelTempMsg or ClearMessages.
					if (t_msg.Type != 1 && (t_msg.Source is IDPanel || t_msg.Source is PField
						|| t_msg.Source is IDDocument || t_msg.Source is DOMDProp)) {
							// Non rimuovere il messaggio dall'elenco, ma resettalo
							t_msg.RD3Rendered = false;
							continue;
					}

					MainFrm.DTTObj.AddMsg(3, RTCGuid, 28, "Form.RenderMessages",
						"Form " + Caption() + ": remove temporary message " + t_msg.Text);

					Messages.Remove(en.Current);
					en = Messages.GetEnumerator();
					RD3Changed = true;
				}
			}

			if (fulltree) {
				// Timers and command sets belonging to this form are only included in a full
				// render. Zero means the form owns none.
				if (BaseTimerIdx > 0)
					MainFrm.TimerObj.RD3RenderDifferences(header, true,FormIdx);
				if (BaseCmdSetIdx > 0)
					MainFrm.CmdObj.RD3RenderDifferences(header, true,FormIdx);
			}

			return retVal;
		}

		#region RD3 Get/Set Prop

		/// <summary>
		/// Writes property idx as an attribute of t. When nodef is true, a value equal to its
		/// default is skipped, so a full render sends only non-default values. The attribute names
		/// form the client protocol and must stay in step with the client.
		/// </summary>
		public void SetRD3Property(int idx, XMLNode t, bool nodef) {

			switch (idx) {
				case 0:
					t.SetAttribute("idx", FormIdx.ToString());
					break;
				case 1:
					string cap = Caption().stringValue();
					t.SetAttribute("cap", cap);
					break;
				case 18:
					string wc = WebCaption().stringValue();
					if (MainFrm.ParamsObj().DemoMode == 1)
						wc += "&nbsp;(DEMO)";
					t.SetAttribute("wcp", wc);
					break;
				case 17:
					if (nodef && iImage.Length == 0)
						break;
					t.SetAttribute("img", iImage);
					break;
				case 2:
					if (nodef && OpenAs == 0)
						break;
					t.SetAttribute("mod", OpenAs.ToString());
					break;
				case 3:
					if (nodef && !Docked)
						break;
					t.SetAttribute("doc", Docked ? "1" : "0");
					break;
				case 4:
					if (nodef && DockType == 0)
						break;
					t.SetAttribute("dot", DockType.ToString());
					break;
				case 5:
					if (nodef && Visible)
						break;
					t.SetAttribute("vis", Visible ? "1" : "0");
					break;
				case 6:
					if (nodef && ToolbarPosition == 1)
						break;
					t.SetAttribute("tbp", ToolbarPosition.ToString());
					break;
				case 15:
					if (nodef && iBorderType == 3)
						break;
					t.SetAttribute("bdt", iBorderType.ToString());
					break;
				case 16:
					if (nodef && iVisualFlags == -1)
						break;
					t.SetAttribute("vfl", iVisualFlags.ToString());
					break;
				case 8:
					if (nodef && FormLeft == -1)
						break;
					t.SetAttribute("lef", FormLeft.ToString());
					break;
				case 9:
					if (nodef && FormTop == -1)
						break;
					t.SetAttribute("top", FormTop.ToString());
					break;
				// A docked form without an explicit width reports the total size of its first
				// frame, so the client gets a real width instead of -1.
				case 10: {
					int wd = FormWidth;
					if (Docked && wd==-1) {
						Rect r = Frames[1].GetTotalSize();
						wd = r.Width;
					}
					if (nodef && wd == -1)
						break;
					t.SetAttribute("wid", wd.ToString());
				}
					break;
				case 11: {
					int hg = FormHeight;
					if (Docked && hg == -1) {
						Rect r = Frames[1].GetTotalSize();
						hg = r.Height;
					}
					if (nodef && hg == -1)
						break;
					t.SetAttribute("hei", hg.ToString());
				}
					break;
				case 12:
					if (nodef && ResModeW == 0)
						break;
					t.SetAttribute("rew", ResModeW.ToString());
					break;
				case 13:
					if (nodef && ResModeH == 0)
						break;
					t.SetAttribute("reh", ResModeH.ToString());
					break;
				case 14: {
					if (nodef && PreviewBook == null)
						break;
					// On removal of the preview (PreviewBook null) an empty "pre" attribute tells
					// the client to drop it. The book subtree is attached only in a differential
					// pass, because a full render emits the book separately in
					// RD3RenderDifferences.
					t.SetAttribute("pre", PreviewBook == null ? "" : PreviewBook.GetRD3Ident());

					if (PreviewBook != null && !nodef) {
						XMLNode book = t.AddNewElement(PreviewBook.GetRD3Name());
						book.SetAttribute("id", PreviewBook.GetRD3Ident());
						book.SetAttribute("cap", PreviewBook.BookObj.GetName());
						PreviewBook.RD3RenderDifferences(book, t, true);
					}
				}
					break;
				case 7:
					if (nodef && iWindowState == 0)
						break;
					t.SetAttribute("wst", iWindowState.ToString());
					break;
				case 19:
					if (nodef && iBackButTxt.Length == 0)
						break;
					t.SetAttribute("bbt", iBackButTxt);
					break;
				case 20:
					if (nodef && !CloseOnSelection)
						break;
					t.SetAttribute("cls", CloseOnSelection ? "1" : "0");
					break;

				case 21:
					if (nodef && (iClassName == null || iClassName.Length == 0))
						break;
					t.SetAttribute("cln", iClassName == null ? "" : iClassName);
					break;

				case 22:
					if (nodef && (iRelatedTo == null || iRelatedTo.Length == 0))
						break;
					t.SetAttribute("rlt", iRelatedTo == null ? "" : iRelatedTo);
					break;

				case 23:
					if (nodef && iRelatedPlacement == 0)
						break;
					t.SetAttribute("rlp", iRelatedPlacement.ToString());
					break;
			}
		}

		/// <summary>Left position of the form window</summary>
		public int FormLeftPosition() {
			// With a border of type 3, FormLeft stores the inner position. The outer window
			// position is reported by subtracting the border. For example, FormLeft 108 with an 8
			// px border gives 100. RD3Reposition adds the border back when the client sends a
			// value.
			if (MainFrm.ParamsObj().UseRD3 == true && iBorderType == 3) {
				// Fiero di questa acrobazia
				return FormLeft - GetModalBorderWidth();
			}
			return FormLeft;
		}
		/// <summary>Left position of the form window</summary>
		public void set_FormLeftPosition(int left) {
			// Outside a resize or move that is already in progress, the setter goes through
			// RD3Reposition so that OnMove fires and can cancel. While FreezePos is set, such as
			// during an OnResize or OnMove handler, the field is written directly to avoid
			// re-entering the event.
			if (FreezePos == false) {
				IDVariant vl = new IDVariant((long)left), vt = new IDVariant((long)FormTopPosition());
				RD3Reposition(vl, vt, true);
			}
			else
				FormLeft = left;
			RD3Change(8);
		}

		/// <summary>Top position of the form window</summary>
		public int FormTopPosition() {
			if (MainFrm.ParamsObj().UseRD3 == true && iBorderType == 3) {
				// Fiero di questa acrobazia
				return FormTop - GetModalBorderWidth();
			}
			return FormTop;
		}
		/// <summary>Top position of the form window</summary>
		public void set_FormTopPosition(int top) {
			if (FreezePos == false) {
				IDVariant vl = new IDVariant((long)FormLeftPosition()), vt = new IDVariant((long)top);
				RD3Reposition(vl, vt, true);
			}
			else
				FormTop = top;
			RD3Change(9);
		}

		/// <summary>Width of the form window</summary>
		public int FormWidthSize() {
			// -1 means no explicit size, so the designer size is used. Modal forms under RD3 add
			// both borders. For example, DesignWidth 400 with border type 3 gives 400 + 16 = 416.
			return (FormWidth == -1 ? DesignWidth : FormWidth)
					+ (MainFrm.ParamsObj().UseRD3 && OpenAs != 0 ? 2 * GetModalBorderWidth() : 0);
		}
		/// <summary>Width of the form window</summary>
		public void set_FormWidthSize(int width) {
			if (FreezePos == false) {
				IDVariant vh = new IDVariant((long)width), vl = new IDVariant((long)FormHeightSize());
				RD3Resize(vh, vl, true);
			}
			else
				FormWidth = width;
			RD3Change(10);
		}

		/// <summary>Height of the form window</summary>
		public int FormHeightSize() {
			return (FormHeight == -1 ? DesignHeight : FormHeight)
					+ (MainFrm.ParamsObj().UseRD3 && OpenAs != 0 ? 2 * GetModalBorderWidth() : 0);
		}
		/// <summary>Height of the form window</summary>
		public void set_FormHeightSize(int height) {
			if (FreezePos == false) {
				IDVariant vh = new IDVariant((long)FormWidthSize()), vl = new IDVariant((long)height);
				RD3Resize(vh, vl, true);
			}
			else
				FormHeight = height;
			RD3Change(11);
		}

		/// <summary>Toolbar disposition</summary>
		public int ToolPosition() {
			return ToolbarPosition;
		}
		/// <summary>Toolbar disposition</summary>
		public void set_ToolPosition(int pos) {
			ToolbarPosition = pos;
			RD3Change(6);
		}

		/// <summary>Form border type</summary>
		public int BorderType() {
			return iBorderType;
		}
		/// <summary>Form border type</summary>
		public void set_BorderType(int bt) {
			iBorderType = bt;
			RD3Change(15);
		}

		/// <summary>Integer containing the form all visual flags</summary>
		/// <param name="flag">One of Ctx.FORM_VISUAL_xxx constants</param>
		/// <returns>The result of the binary AND operator between the visual flags of the form and the maske flag</returns>
		public int VisualFlag(int flag) {
			return iVisualFlags & flag;
		}
		/// <summary>Sets one of the individual bits in the form visual flags</summary>
		/// <param name="value">Value to set</param>
		/// <param name="flag">One of Ctx.FORM_VISUAL_xxx constants</param>
		public void set_VisualFlag(int value, int flag) {
			// Clears the bits in the mask and then ORs in value. Bits of value outside the mask
			// are also set, so callers pass value equal to flag or 0, as set_bVisualFlag does.
			iVisualFlags = (iVisualFlags & (~flag)) | value;
			RD3Change(16);
		}
		/// <summary>Same as <see cref="VisualFlag"/> but returns a boolean value</summary>
		/// <param name="flag">A constant like Ctx.FORM_VISUAL_xxx (not mutually exclusive)</param>
		public bool bVisualFlag(int flag) {
			return (VisualFlag(flag) != 0) ? true : false;
		}
		/// <summary>Alias of set_VisualFlag(...)</summary>
		/// <param name="flag">One of Ctx.FORM_VISUAL_xxx constants</param>
		/// <param name="value">Value to set</param>
		public void set_bVisualFlag(int flag, bool value) {
			set_VisualFlag(value ? flag : 0, flag);
		}

		/// <summary>Optional form image</summary>
		public string Image() {
			return iImage;
		}
		/// <summary>Optional form image</summary>
		public void set_Image(string img) {
			iImage = img;
			RD3Change(17);
		}

		/// <summary>Form window state</summary>
		public int WindowState() {
			return iWindowState;
		}
		/// <summary>Form window state</summary>
		public void set_WindowState(int ws) {
			RD3ChangeWindowState(new IDVariant((long)ws));
		}

		/// <summary>Label for the '&lt;-[ Back]' button displayed by the HTML client on a link panel</summary>
		public string BackButTxt() {
			return iBackButTxt;
		}
		/// <summary>Label for the '&lt;-[ Back]' button displayed by the HTML client on a link panel</summary>
		public void set_BackButTxt(string txt) {
			iBackButTxt = txt;
			RD3Change(19);
		}
		#endregion

		internal void GetSubForm(ArrayList al) {
			if (Frames == null)
				return;
			for (int i = 0; i < Frames.Length; i++) {
				if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is ASubForm) {
					ASubForm sf = (ASubForm)Frames[i].Content;
					// The Contains check prevents infinite recursion when subforms reference each
					// other, and also prevents duplicates.
					if (sf.pSubForm != null && al.Contains(sf.pSubForm) == false) {
						al.Add(sf.pSubForm);
						sf.pSubForm.GetSubForm(al);
					}
				}
				else if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content is OBook)
					((OBook)Frames[i].Content).BookObj.Book.GetSubForm(al);
			}
		}

		/// <summary>
		/// Applies a new size after OnResize. When clientSide is true, a modal form under RD3
		/// receives outer dimensions, so twice the border is removed: for example 416 with border
		/// type 3 stores 400. On cancel, both flags are raised anyway so the client is reset to the
		/// stored size.
		/// </summary>
		internal void RD3Resize(IDVariant w, IDVariant h, bool clientSide) {
			try {
				FreezePos = true;

				int ow = w.intValue();
				int oh = h.intValue();

				IDVariant Cancel = new IDVariant();
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(3, RTCGuid, 195,
						GetType().FullName + ".FireOnResize", "Form " + GetType().FullName
									+ ": Fire On Resize Event (w=" + w.intValue() + ", h=" + h.intValue() + ")");
				OnResize(w, h, Cancel);
				// Solo se non resize, NB in questo caso si deve fare anche la move
				if (Cancel.isFalse()) {
					int iw = w.intValue();
					int ih = h.intValue();

					if (OpenAs != 0 && MainFrm.ParamsObj().UseRD3 == true) {
						// Il client ha le dimensioni totali
						if (clientSide) {
							iw -= 2 * GetModalBorderWidth();
							ih -= 2 * GetModalBorderWidth();
						}
					}
					FormWidth = iw;
					FormHeight = ih;
					// ow and oh hold the values before the border was subtracted, so they differ
					// from the stored size whenever a border was removed. In that case the size is
					// sent back to the client.
					if (FormWidth != ow)
						RD3Change(10);
					if (FormHeight != oh)
						RD3Change(11);

				}
				else {
					RD3Change(10);
					RD3Change(11);
				}

			}
			finally {
				FreezePos = false;
			}
		}

		/// <summary>
		/// The counterpart of RD3Resize for position. Client coordinates are outer ones, so with
		/// border type 3 the border is added to get the stored inner position. A cancel still flags
		/// both coordinates so the client snaps back.
		/// </summary>
		internal void RD3Reposition(IDVariant l, IDVariant t, bool clientSide) {
			try {
				FreezePos = true;
				int ot = t.intValue();
				int ol = l.intValue();

				IDVariant Cancel = new IDVariant();
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(3, RTCGuid, 195,
						GetType().FullName + ".FireOnMove", "Form " + GetType().FullName
									+ ": Fire On Move Event (t=" + t.intValue() + ", l=" + l.intValue() + ")");
				OnMove(l, t, Cancel);
				// Solo se non move
				if (Cancel.isFalse()) {

					int il = l.intValue();
					int it = t.intValue();

					if (MainFrm.ParamsObj().UseRD3 == true) {
						// Il client ha le dimensioni totali
						if (clientSide && iBorderType == 3) {
							il += GetModalBorderWidth();
							it += GetModalBorderWidth();
						}
					}

					FormLeft = il;
					FormTop = it;
					if (FormLeft != ol)
						RD3Change(8);
					if (FormTop != ot)
						RD3Change(9);
				}
				else {
					RD3Change(8);
					RD3Change(9);
				}

			}
			finally {
				FreezePos = false;
			}
		}

		/// <summary>
		/// Fires OnChangeState only on a real change. Minimizing (2) the active form passes
		/// activation to the next form. Exceptions from the handler are swallowed, and the state is
		/// then left unchanged.
		/// </summary>
		internal void RD3ChangeWindowState(IDVariant v) {
			int oldws = iWindowState;
			if (v.intValue() != oldws) {
				try {
					IDVariant Cancel = new IDVariant();
					if (MainFrm != null)
						MainFrm.DTTObj.AddMsg(3, RTCGuid, 195,
							GetType().FullName + ".FireOnChangeState", "Form " + GetType().FullName
										+ ": Fire OnChangeState (v=" + v.intValue() + ")");
					OnChangeState(v, Cancel);
					// Solo se non move
					if (Cancel.isFalse()) {

						iWindowState = v.intValue();
						if (iWindowState != oldws)
							RD3Change(7);

						if (iWindowState==2 && MainFrm.ActiveForm() == this) {
							MainFrm.ActivateNextForm();
						}
					}
					else {
						RD3Change(7);
					}
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Border thickness in pixels per border type: 3 gives 8 and 2 gives 2. Any other type has
		/// no border.
		/// </summary>
		public int GetModalBorderWidth() {
			if(iBorderType==3)
				return 8;
			else if(iBorderType==2)
				return 2;
			else if(iBorderType==1)
				return 0;
			return 0;
		}

		public void ResetTooltip() {
			RD3Event ev = MainFrm.RD3AddEvent("restip", GetRD3Ident());
			ev.CanSendInFulltree = true;
		}

		public int KeyHandle() {
			return ListenKeys;
		}

		public void set_KeyHandle(int keys) {
			ListenKeys = keys;
		}

		/// <summary>
		/// The key event reaches OnFormKeyPress only when at least one bit of KeySet is among the
		/// keys registered through set_KeyHandle.
		/// </summary>
		public virtual void FireKeyPress(int frindex, int KeySet, int KeyCode, IDVariant Skip) {
			if ((KeyHandle() & KeySet) == 0)
				return;
			OnFormKeyPress(new IDVariant((long)frindex), new IDVariant((long)KeySet), new IDVariant((long)KeyCode), Skip);
		}

		/// <summary>Removes a temporary from the queue</summary>
		public void RemovePanelTempMsg(IDPanel Source) {
			// Removes the temporary messages tied to this panel, to its fields, or to documents or
			// properties reachable from its first query. The enumerator restarts after each
			// removal because the list is changed in place.
			IEnumerator en = Messages.GetEnumerator();

			while (en.MoveNext()) {
				AMessage t_msg = (AMessage)en.Current;
				if (t_msg.AutoDelete) {
					bool delMsg = false;
					if (t_msg.Source == Source)
						delMsg = true;
					else if (t_msg.Source is PField && ((PField)t_msg.Source).Parent == Source)
						delMsg = true;
					else if (t_msg.Source is IDDocument || t_msg.Source is DOMDProp) {
						// Without a first query there is no document to match, so messages tied to
						// documents are left in place.
						if (Source.Queries[0] == null)
							continue;

						if (Source.Queries[0].Document != null)
							delMsg = CheckMessageForDoc(t_msg, Source.Queries[0].Document);
						else if (Source.Queries[0].IDColl != null) {
							// Walking the collection moves its current position and leaves it at
							// EOF afterwards.
							Source.Queries[0].IDColl.MoveFirst();
							while (!Source.Queries[0].IDColl.IsEof()) {
								if (CheckMessageForDoc(t_msg, Source.Queries[0].IDColl.GetAt())) {
									delMsg = true;
									break;
								}
								Source.Queries[0].IDColl.MoveNext();
							}
						}
					}

					if (delMsg) {
						MainFrm.DTTObj.AddMsg(3, RTCGuid, 28, "Form.RenderMessages",
								"Form " + Caption() + ": remove temporary message " + t_msg.Text);
						Messages.Remove(en.Current);
						en = Messages.GetEnumerator();
						RD3Changed = true;
					}
				}
			}
			// For a document-oriented panel, the same cleanup is applied recursively to each
			// detail panel whose master is this panel.
			if (Source.Queries[0].IsDO) {
				for (int i = 0; i < Frames.Length; i++) {
					if (Frames[i] != null && Frames[i].Content != null && Frames[i].Content != Source
						&& Frames[i].Content is IDPanel) {
						IDPanel p = (IDPanel)Frames[i].Content;
						if (p.MasterPanelIdx != 0 && p.MasterPanelIdx == Source.FrIndex) {
							RemovePanelTempMsg(p);
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks recursively whether the message source is this document, one of its metadata
		/// properties, or anything in its child collections. The property check compares metadata
		/// objects, so a message on a property matches every document of that class.
		/// </summary>
		private bool CheckMessageForDoc(AMessage msg, IDDocument doc) {
			DOMDObj md = doc.GetMD();
			if (msg.Source is IDDocument) {
				if (msg.Source == doc)
					return true;
			}
			else if (msg.Source is DOMDProp) {
				for (int i = 1; i <= md.GetNumProp(); i++) {
					if (msg.Source == md.GetProp(i))
						return true;
				}
			}
			for (int i = 1; i <= md.GetNumColl(); i++) {
				IDCollection coll = doc.GetCollByIndex(i);
				IEnumerator en = coll.GetCollection().GetEnumerator();
				while (en.MoveNext()) {
					if (CheckMessageForDoc(msg, (IDDocument)en.Current))
						return true;
				}
			}
			return false;
		}

		/// <summary>Requests a relative placement of this form in the client window</summary>
		public void RelateTo(string objectId) {
			RelateTo(objectId, 0);
		}
		/// <summary>Requests a relative placement of this form in the client window</summary>
		public void RelateTo(string objectId, int placement) {
			// Both values are flagged together, so the client always receives a consistent target
			// and placement pair.
			iRelatedTo = objectId;
			iRelatedPlacement = placement;
			RD3Change(22);
			RD3Change(23);
		}

		public static bool IsMyInstance(object obj) {
			return (obj is WebForm);
		}

		public static String GetClassName(bool FullName)
		{
			if (FullName == false)
				return typeof(WebForm).Name;
			else
				return typeof(WebForm).FullName;
		}
		#endregion
	}
}
