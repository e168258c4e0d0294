/*
 * Turns panel state into XML differences for a client renderer, tracking what has already been
 * sent so each pass carries only what changed. RD3Change marks one property index dirty in
 * RD3PropChg, sets RD3Changed, and keeps the per-row caches sized to the record count.
 * RD3RenderDifferences runs SetRD3Property for the dirty properties, or for every property on a
 * full tree. It then renders values for visible rows not yet marked in RD3ListCache or
 * RD3FormCache, passes on to fields, pages and groups, and marks the visible rows as sent.
 * ResetRD3Cache and ClearRD3Cache wipe those marks and queue "rcache" events, while RD3Scroll and
 * RD3RowSel apply client scroll and row-selection requests and flag the properties to send back.
 */
using System;
using System.Collections;
using System.Web.Services.Protocols;

namespace com.obrivia.ids
{
// -----------------------------------------------------------------------
using System.Data.Odbc;

using com.obrivia.doc;

	public sealed partial class	IDPanel : WebFrame
	{
		/// <summary>
		/// Marks property idx with the given flag and always sets RD3Changed, even when value is
		/// false. Changing the row or record count resizes both caches to record count plus visible
		/// rows: for example 40 records and 10 rows give 50 bits. Resizing a BitArray keeps the
		/// existing bits and adds new ones as false, so newly reachable rows count as not yet sent.
		/// In status 1 the caches shrink to a single bit.
		/// </summary>
		internal void RD3Change(int idx, bool value)
		{
			RD3PropChg[idx] = value;
			RD3Changed = true;
			if (idx == PROP_RECNUM || idx == PROP_COUNT) {
				if (RD3ListCache != null) {
					if (Status() == 1) {
						RD3ListCache.Length = 1;
						RD3FormCache.Length = 1;
					} else {
						RD3ListCache.Length = Queries[0].RecordCount() + NumRows;
						RD3FormCache.Length = Queries[0].RecordCount() + NumRows;
					}
				}
			}
			// Array.Resize keeps the existing counters, and new slots start at zero.
			if (idx == PROP_COUNT && Queries[0].IDColl != null && MainFrm.ParamsObj().UseRD3) {
				if (RD3UpdateCount == null) {
					RD3UpdateCount = new int[Queries[0].RecordCount()];
				} else {
					Array.Resize(ref RD3UpdateCount, (Queries[0].RecordCount()));
				}
			}
		}
		/// <summary>
		/// Fixed name this panel reports through the base class's override.
		/// </summary>
		internal override String GetRD3Name()
		{
		  return "pan";
		}		
		
		/// <summary>
		/// Builds the client id for a panel sub-object. "frame" gives the bare panel id. "toolbar"
		/// maps a command code to a button name, so ("toolbar", 128) gives id + ":save". Any other
		/// obj is appended as it is. An unmapped command leaves btn empty, and then no ":" suffix
		/// is added.
		/// </summary>
		public String GetRD3Ident(String obj, int cmd)
		{
			if (obj.Equals("frame")) return GetRD3Ident();
			String btn = "";
			if (obj.Equals("toolbar")) {
				switch (cmd) {
					case	8:
						btn = "new";
					break;
					case	128:
						btn = "save";
					break;
					case	16:
						btn = "del";
					break;
					case	2:
						btn = "search";
					break;
					case	4:
						btn = "find";
					break;
					case	16384:
						btn = "print";
					break;
					case	32768:
						btn = "group";
					break;
					case	131072:
						btn = "csv";
					break;
					case	65536:
						btn = "attach";
					break;
					case	1073741824:
						btn = "top";
					break;
					case	64:
						btn = "refresh";
					break;
					case	1:
						btn = "formlist";
					break;
					case	32:
						btn = "cancel";
					break;
					case	256:
						btn = "dupl";
					break;
					case	262144:
						btn = "custom0";
					break;
					case	524288:
						btn = "custom1";
					break;
					case	1048576:
						btn = "custom2";
					break;
					case	2097152:
						btn = "custom3";
					break;
					case	4194304:
						btn = "custom4";
					break;
					case	8388608:
						btn = "custom5";
					break;
					case	16777216:
						btn = "custom6";
					break;
					case	33554432:
						btn = "custom7";
					break;
					case	-1:
						btn = "custom8";
					break;
					case	-2:
						btn = "custom9";
					break;
					case	-4:
						btn = "custom10";
					break;
					case	-8:
						btn = "custom11";
					break;
					case	-16:
						btn = "custom12";
					break;
					case	-32:
						btn = "custom13";
					break;
					case	-64:
						btn = "custom14";
					break;
					case	-128:
						btn = "custom15";
					break;
				}
			} else {
				btn = obj;
			}
			return GetRD3Ident()+((btn.Length > 0) ? ":"+btn : "");
		}
		
		/// <summary>
		/// Returns wnode only when something was rendered, so the caller can tell an unchanged
		/// panel from a changed one. fulltree emits every property and skips attributes equal to
		/// client defaults; otherwise only flagged properties and unsent rows are written.
		/// </summary>
		internal override XMLNode RD3RenderDifferences(XMLNode mynode, XMLNode pnode, bool fulltree)
		{
		  MainFrm.DTTObj.AddTraceItem(iGuid, DTTEngine.TRC_ITPANEL, "Render differences", "For panel "+GetDTTCaption());
			bool retcode = RD3Changed;

			// On a full tree with dynamic rows on mobile, bootstrap or fluid layouts, a form-mode
			// panel showing one row drops its original list height to 0.
			if (fulltree && DynamicRows > 0) {
				if (MainFrm.IsMobile() || MainFrm.IsBootstrap() || IsFluidPanel()) {
					if (PanelMode == 1 && NumRows == 1) {
						OriginalListHeight = 0;
					}
				}
			}
			// Per-row value rendering below runs only on incremental passes; a full tree renders
			// fields through the field loop instead.
			bool attgen = !fulltree;
			
			// The base class may create the panel's node; if the caller passed none, that node is
			// adopted.
			XMLNode	wnode = base.RD3RenderDifferences(mynode, pnode, fulltree);
			if (mynode == null) mynode = wnode;
			retcode |= (wnode != null);
			
			// Creates the "chg" node lazily, only when properties are dirty and no node exists
			// yet.
			if (mynode == null && RD3Changed) {
				mynode = pnode.AddNewElement("chg");
				mynode.SetAttribute("id", GetRD3Ident());
				wnode = mynode;
			}
			
			int i;
			// After writing, every property flag and RD3Changed are cleared, so the next
			// incremental pass starts clean.
			if (fulltree || RD3Changed) {
				for (i=0; i<RD3PropChg.Length; i++) {
					if ((RD3PropChg[i] || fulltree)) {
						SetRD3Property(i, mynode, fulltree);
					}
				}
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}
			
			int temp;
			// Per motivi di performance alcune proprieta' vengono trasmesse solo nel fulltree
			if (fulltree) {
				// Each event setting is written only when it differs from its default (7, 1 or 3
				// depending on the attribute).
				if (RowSelectEventDef != 7) mynode.SetAttribute("rck", RowSelectEventDef.ToString());
				if (ScrollEventDef != 7) mynode.SetAttribute("sck", ScrollEventDef.ToString());
				if (ToolbarEventDef != 7) mynode.SetAttribute("tck", ToolbarEventDef.ToString());
				if (PageClickEventDef != 7) mynode.SetAttribute("pck", PageClickEventDef.ToString());
				if (FocusEventDef != 1) mynode.SetAttribute("fed", FocusEventDef.ToString());
				if (MouseOverEventDef != 1) mynode.SetAttribute("moe", MouseOverEventDef.ToString());
				if (TextSelectionEventDef != 3) mynode.SetAttribute("tsk", TextSelectionEventDef.ToString());
				// Bit 4 is added when multiple selection is active: a base of 3 with active
				// selection gives 7, which is sent; plain 3 is not.
				temp = MultiSelEventDef | ((iActiveMultipleSel) ? 4 : 0);
				if (temp != 3) mynode.SetAttribute("mse", temp.ToString());
				if (ChangeLayoutAnimationDef != null) mynode.SetAttribute("cla", ChangeLayoutAnimationDef);
				if (QBETipAnimationDef != null) mynode.SetAttribute("qta", QBETipAnimationDef);
				// Written only when true, so the value is always "1"; similarly "ssc" and "amp"
				// below are written only as "0".
				if (ResOnlyVisFlds) mynode.SetAttribute("rvf", (ResOnlyVisFlds) ? "1" : "0");
				// Sends a data source tag such as "DO:" or "DB:" followed by the master table
				// name.
				if (MainFrm.RD3CanOWA && !IsIMDB() && Queries[0].MstTableName != null)
					mynode.SetAttribute("dsn", ((IsDO()) ? "DO" : "DB") + ':' + Queries[0].MstTableName);
				if ((Flags & 65536) != 0) mynode.SetAttribute("qbf", "1");
				if (Queries[0].IsDO) mynode.SetAttribute("ido", "1");
				if (!iSearchInContent) mynode.SetAttribute("ssc", (iSearchInContent) ? "1" : "0");
				if (!AllowMasterPanelNav) mynode.SetAttribute("amp", (AllowMasterPanelNav) ? "1" : "0");
			}
			
			// fromrow is the zero-based cache index of the first visible record. For example,
			// GetAttRecNumber 21 with NumRows 10 covers cache bits 20 to 29.
			int fromrow = Queries[0].GetAttRecNumber()-1;
			int len = NumRows;
			// Status 1 shows a single row at index 0, or none when the cache has zero length.
			if (Status() == 1) {
				fromrow = 0;
				len = 1;
				if (RD3ListCache.Length == 0) len = 0;
			}
			
			
			// Evento per gli attributi di generazione di interfaccia
			if (attgen) {
				// pocola becomes true if any visible row is unsent in the cache for the current
				// mode (list uses RD3ListCache, form uses RD3FormCache).
				bool pocola = false;
				for (i=0; i<len; i++) {
					if (fromrow >= 0) {
						if (PanelMode == 0) 
							pocola |= !RD3ListCache[fromrow+i];
						else
							pocola |= !RD3FormCache[fromrow+i];
					}
				}
				if (pocola) {
					if (mynode == null) {
						mynode = pnode.AddNewElement("chg");
						mynode.SetAttribute("id", GetRD3Ident());
						wnode = mynode;
					}
					// In list mode only the first column (unless it has flag 131072) and fields
					// with 131072 that sit in the panel get per-row "fvl" values. In form mode,
					// fields with 262144 get row 0.
					for (int j=0; j<Fields.Length; j++) {
						PField fld = Fields[j];
						if (PanelMode == 0) {
							bool FirstColumn = j == 0 && (fld.Flags & 131072) == 0;
							if (FirstColumn || ((fld.Flags & 131072) != 0 && fld.IdxPanel >= 0)) {
								XMLNode fnode = mynode.AddNewElement("fvl");
								fnode.SetAttribute("id", fld.GetRD3Ident());
								for (int k=0; k<len; k++) {
									if (!RD3ListCache[fromrow+k]) {
										// Attenzione false per evitare il giro nei vsrecedit e nei Radiogroup
										bool Checked = false;
										// Flags 8 and 9 are read before the render and set again
										// afterwards (flag 9 only if it was set), so this per-row
										// pass leaves them as they were for the later field pass.
										if (FirstColumn) Checked = fld.Values[k].GetRD3Changed(8);
										bool Status = fld.Values[k].GetRD3Changed(9);
										fld.Values[k].RD3RenderDifferences(fnode, true);
										if (FirstColumn) fld.Values[k].RD3Change(8, Checked);
										if (Status) fld.Values[k].RD3Change(9);
									}
								}
							}
						} else {
							if (((fld.Flags & 262144) != 0) && fld.IdxPanel >= 0) {
								// A negative fromrow skips the cache test, so the form value is
								// always rendered in that case.
								if (fromrow < 0 || !RD3FormCache[fromrow]) {
									XMLNode fnode = mynode.AddNewElement("fvl");
									fnode.SetAttribute("id", fld.GetRD3Ident());
									bool Status = fld.Values[0].GetRD3Changed(9);						
									fld.Values[0].RD3RenderDifferences(fnode, true);
									if (Status) fld.Values[0].RD3Change(9);
								}
							}
						}
					}
					// For DO panels with multiple selection, UI mode is switched on around the
					// loop and off after it. Each unsent row with a document queues a "mulsel"
					// event with its 1-based row: fromrow 20 and x 0 send row "21".
					if (Queries[0].IsDO && EnableMultipleSel()) {
						if (Queries[0].IDColl != null) Queries[0].IDColl.set_UIMode(true);
						for (int x=0; x<len; x++) {
							if ((fromrow >= 0) && !RD3ListCache[fromrow+x]) {
								IDDocument doc = GetDocument(x);
								if (doc != null) {
									
									if ((Flags & 524288) != 0) {
										RD3Event sev = MainFrm.RD3AddEvent("mulsel", GetRD3Ident());
										sev.SetAttribute("row", ((fromrow+x)+1).ToString());
										sev.SetAttribute("value", (doc.Selected()) ? "1" : "0");
									}
								}
							}
						}
						if (Queries[0].IDColl != null) Queries[0].IDColl.set_UIMode(false);
					}
				}
			}
		
			// On a full tree, fields nest under the panel's own node; incremental field changes go
			// to the parent node.
			XMLNode dnode = (fulltree) ? mynode : pnode;

			if (fulltree && Queries[0].IDColl != null) Queries[0].IDColl.set_UIMode(true);

			// When the client-side option is on and more records exist than rows, dynamic rows are
			// set to 1000, rows grow to the record count and the view scrolls to 0.
			if (MainFrm.RD3EnableOWA && Queries[0].RecordCount() > NumRows) {
				SetDynRows(1000, false);
				UpdateDynRows(Queries[0].RecordCount());
				ScrollRecTo(0, MainFrm);
			}
			
			bool status = false;
			// status ends true if any RDRowSel entry is set; the loop stops at the first one
			// found. It is passed only to field 0.
			for (i=0; i<RDRowSel.Length && !status; status |= RDRowSel[i], i++) {}

			// Fields rendered are list fields with 131072, field 0, form fields with 262144, or
			// every field on a full tree.
			for (i=0; i<Fields.Length; i++) {
				if (((PanelMode==0) && (Fields[i].Flags & 131072) != 0) ||
					(((i==0) || ((PanelMode==1) && (Fields[i].Flags & 262144) != 0)) || fulltree)) 
					retcode |= Fields[i].RD3RenderDifference(dnode, fulltree, (status && (i==0)));
			}
			if (fulltree && Queries[0].IDColl != null) Queries[0].IDColl.set_UIMode(false);
			
			for (i=0; i<Pages.Length; i++) retcode |= Pages[i].RD3RenderDifference(dnode, fulltree);
			for (i=0; i<Groups.Length; i++) retcode |= Groups[i].RD3RenderDifference(dnode, fulltree);

			// Once anything was rendered, the visible rows are marked as sent in the current
			// mode's cache, so later incremental passes skip them until ClearRD3Cache or
			// ResetRD3Cache resets the bits.
			if (retcode && RD3ListCache != null)
			{
				for (i=0; i<len; i++) {
					if (fromrow >= 0) {
						if (PanelMode == 1) {
							RD3FormCache[fromrow+i] = true;
						} else {
							RD3ListCache[fromrow+i] = true;
						}
					}
				}
			}
			// Save della multiselezione
			if (RD3Sendmulti || (fulltree && !Queries[0].IsDO && iStatus != 1))
			{
				// Multiselection is sent when explicitly requested, or on a full tree for non-DO
				// panels not in status 1, and only if flag 524288 and multiple selection are both
				// on.
				if (EnableMultipleSel() && ((Flags & 524288) != 0))
				{
					RD3SendMultiselection();
				}
			}
			
			FinalUpdate = false;
			
			return (retcode) ? wnode : null;
		}
		
		/// <summary>
		/// Property indices into RD3PropChg, passed to RD3Change and dispatched by SetRD3Property.
		/// PROP_RECNUM and PROP_COUNT also resize the caches.
		/// </summary>
		private const int PROP_MODE = 0;
		private const int PROP_STATUS = 1;
		private const int PROP_RECNUM = 2;
		private const int PROP_MAXHROW = 3;
		private const int PROP_PAGE = 4;
		private const int PROP_HEADERSIZE = 5;
		private const int PROP_SHOWTOOLBAR = 29;
		private const int PROP_SHOWSTATUSBAR = 30;
		private const int PROP_SHOWRSEL = 6;
		private const int PROP_SHOWMSEL = 7;
		private const int PROP_ENABLEMSEL = 8;
		private const int PROP_SELECTALL = 48;
		private const int PROP_DYNROWS = 9;
		private const int PROP_DYNHEIGHT = 10;
		private const int PROP_HIDESEARCHCMD = 11;
		private const int PROP_HIDELOCATECMD = 12;
		private const int PROP_HIDEPREVIEWCMD = 13;
		private const int PROP_HIDEUPDATECMD = 14;
		private const int PROP_HIDEDELETECMD = 15;
		private const int PROP_HIDEINSERTCMD = 16;
		private const int PROP_HIDEQBESEARCHCMD = 17;
		private const int PROP_HIDESORTCMD = 18;
		private const int PROP_LISTLEFT = 19;
		private const int PROP_LISTTOP = 20;
		private const int PROP_LISTWIDTH = 21;
		private const int PROP_LISTHEIGHT = 22;
		private const int PROP_ROW = 23;
		private const int PROP_VLISTRESIZEMODE = 24;
		private const int PROP_HLISTRESIZEMODE = 25;
		private const int PROP_VISSTYLE = 26;
		private const int PROP_FIXCOLUMNS = 27;
		private const int PROP_QBETIP = 28;
		private const int PROP_ACTIVEROW = 31;
		private const int PROP_COUNT = 32;
		private const int PROP_ENCOMMANDS = 33;
		private const int PROP_EXTENDEDENCOMMANDS = 55;
		private const int PROP_BOOKMARK = 34;
		private const int PROP_IDMASTER = 35;
		private const int PROP_AITABO = 36;
		private const int PROP_RIGHTCLICK = 37;
		private const int PROP_INFOMESSAGE = 38;
		private const int PROP_SERVMASTER = 39;
		private const int PROP_CONFIRMDELETE = 40;
		private const int PROP_HIDEDELETESELECTION = 47;
		private const int PROP_BLOCKINGCOMMANDS = 41;
		private const int PROP_ROWREORDER = 42;
		private const int PROP_COLUMNRESIZE = 43;
		private const int PROP_GROUPROOT = 44;
		private const int PROP_GROUPINGENABLED = 45;
		private const int PROP_SHOWGROUPS = 46;
		private const int PROP_TOOLTIPONEACHROW = 49;
		private const int PROP_ENABLEINSERTWHENLOCKED = 50;
		private const int PROP_HASDOCTEMPLATE = 51;
		private const int PROP_VISUALFLAGS = 52;
		private const int PROP_USELISTQBE = 56;
		private const int PROP_LOADINGPOLICY = 53;
		private const int PROP_PULLTOREFRESH = 54;
		private const int PROP_FLUIDPANEL = 57;

		/// <summary>
		/// Writes the attribute for property idx on t. When nodef is true (full tree), most cases
		/// skip the attribute if the value equals the client default: for example PROP_MODE is
		/// omitted when PanelMode is 0.
		/// </summary>
		private void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			int temp;
			switch (idx) {
			 case	PROP_MODE:
			  if (!(nodef && (PanelMode == 0)))
				t.SetAttribute("mod", ((PanelMode == 0) ? 0 : PanelMode).ToString());
			 break;
			 case	PROP_STATUS:
		 		// For DO queries, "dom" reports modification, taken from the collection when
		 		// present and otherwise from the single document.
		 		t.SetAttribute("sta", iStatus.ToString());
		 		if (Queries[0] != null && Queries[0].IsDO) {
		 			bool modified = false;
		 			bool canSave = true;
		 			if (Queries[0].IDColl != null)	modified = Queries[0].IDColl.IsModified();
		 			else {
		 				IDDocument doc = GetDocument();
		 				if (doc != null) 				modified = doc.IsModified();
		 			}
		 			// canSave is checked only for modified data; unmodified data always reports
		 			// that it can be saved.
		 			if (modified) canSave = CanSaveMasterDoc();
		 			if (!nodef || modified)	t.SetAttribute("dom", ((modified) ? "1" : "0"));
		 			if (!nodef || !canSave)	t.SetAttribute("csa", ((canSave) ? "1" : "0"));
		 		}
			 break;
			 case	PROP_RECNUM:
				// On mobile with grouping shown and all records loaded, group labels count as
				// rows: 12 rows and 3 labels send "15".
				int nrows = NumRows;
				if (MainFrm.IsMobile() && IsShowingGrouping() && Queries[0].RecordCount() == NumRows) {
					int numG = GroupRoot.getLabelNumber();	
					nrows = nrows + numG;
				}
			  t.SetAttribute("num", nrows.ToString());
			 break;
			 case	PROP_MAXHROW:
			  // A MaxHRow of 0 is sent as 20.
			  t.SetAttribute("mhr", ((MaxHRow != 0) ? MaxHRow : 20).ToString());
			 break;
			 case	PROP_PAGE:
			  if (!(nodef && PanelPage == 0))
				t.SetAttribute("pag", PanelPage.ToString());
			 break;
			 case	PROP_HEADERSIZE:
			  t.SetAttribute("hds", HeaderSize.ToString());
			 break;
			 case	PROP_SHOWTOOLBAR:
			  if (!(nodef && ShowToolbar))
				t.SetAttribute("stb", ((ShowToolbar) ? "1" : "0"));
			 break;
			 case	PROP_SHOWSTATUSBAR:
			  if (!(nodef && ShowStatusbar))
				t.SetAttribute("ssb", ((ShowStatusbar) ? "1" : "0"));
			 break;
			 case	PROP_SHOWRSEL:
			  if (!(nodef && ShowRowSelector))
				t.SetAttribute("srs", ((ShowRowSelector) ? "1" : "0"));
			 break;
			 case	PROP_SHOWMSEL:
			  if (!(nodef && !ShowMultipleSel(false)))
				t.SetAttribute("sms", ((ShowMultipleSel(false)) ? "1" : "0"));
			 break;
			 case	PROP_ENABLEMSEL:
			  if (!(nodef && EnableMultipleSel()))
				t.SetAttribute("ems", ((EnableMultipleSel()) ? "1" : "0"));
			 break;
			 case	PROP_SELECTALL:
			  if (!(nodef && !SelectAllOnlyVisible()))
				t.SetAttribute("sov", ((SelectAllOnlyVisible()) ? "1" : "0"));
			 break;
			 case	PROP_DYNROWS:
			  if (!(nodef && DynamicRows == 0))
				t.SetAttribute("dyr", DynamicRows.ToString());
			 break;
			 case	PROP_DYNHEIGHT:
			  if (!(nodef && !DynamicHeight))
				t.SetAttribute("dyh", ((DynamicHeight) ? "1" : "0"));
			 break;
			 case	PROP_HIDESEARCHCMD:
			  if (!(nodef && (Flags & 131072) != 0))
				t.SetAttribute("hsc", (((Flags & 131072) != 0) ? "1" : "0"));
			 break;
			 case	PROP_HIDELOCATECMD:
			  if (!(nodef && (Flags & 524288) != 0))
				t.SetAttribute("hli", (((Flags & 524288) != 0) ? "1" : "0"));
			 break;
			 case	PROP_HIDEPREVIEWCMD:
			  if (!(nodef && (Flags & 262144) != 0))
				t.SetAttribute("hfo", (((Flags & 262144) != 0) ? "1" : "0"));
			 break;
			 case	PROP_HIDEUPDATECMD:
			  if (!(nodef && (Flags & 2097152) != 0))
				t.SetAttribute("upd", (((Flags & 2097152) != 0) ? "1" : "0"));
			 break;
			 case	PROP_HIDEDELETECMD:
			  if (!(nodef && (Flags & 4194304) != 0))
				t.SetAttribute("del", (((Flags & 4194304) != 0) ? "1" : "0"));
			 break;
			 case	PROP_HIDEINSERTCMD:
			  if (!(nodef && (Flags & 8388608) != 0))
				t.SetAttribute("ins", (((Flags & 8388608) != 0) ? "1" : "0"));
			 break;
			 case	PROP_HIDEQBESEARCHCMD:
			  if (!(nodef && (Flags & 16777216) != 0))
				t.SetAttribute("sea", (((Flags & 16777216) != 0) ? "1" : "0"));
			 break;
			 case	PROP_HIDESORTCMD:
			  if (!(nodef && (Flags & 8192) != 0))
				t.SetAttribute("sor", (((Flags & 8192) != 0) ? "1" : "0"));
			 break;
			 case	PROP_LISTLEFT:
			  if (!(nodef && ListLeft == 0))
				t.SetAttribute("lle", ListLeft.ToString());
			 break;
			 case PROP_LISTTOP:
			  if (!(nodef && ListTop == 0))
				t.SetAttribute("lto", ListTop.ToString());
			 break;
			 case	PROP_LISTWIDTH:
			  t.SetAttribute("lwi", ListWidth.ToString());
			 break;
			 case	PROP_LISTHEIGHT:
				int height = ListHeight;
				// Fluid panels use DesignListHeight unless it equals -100. With mobile grouping,
				// each label adds one row height: 300 + 3 × 20 gives 360.
				if (IsFluidPanel() && DesignListHeight != -100) {
					height = DesignListHeight;
				}
				if (MainFrm.IsMobile() && IsShowingGrouping() && Queries[0].RecordCount() == NumRows) {
					int numG = GroupRoot.getLabelNumber();	
					height = height + (numG * MaxHRow);
				}
			  t.SetAttribute("lhe", height.ToString());
			 break;
			 case	PROP_ROW:
			  // The active row goes out only when grouping is hidden or positions are requested;
			  // "ftr" also marks a forced send.
			  if (!IsShowingGrouping() || SendPositions ||  ForceSendPosition) {
				  if (!(nodef && AttR == 0)) {
					t.SetAttribute("atr", AttR.ToString());
				    if (ForceSendPosition) t.SetAttribute("ftr", "1");
				  }
			  }
			 break;
			 case	PROP_VLISTRESIZEMODE:
			  if (!(nodef && VListResizeMode == 3))
				t.SetAttribute("vre", VListResizeMode.ToString());
			 break;
			 case	PROP_HLISTRESIZEMODE:
			  if (!(nodef && HListResizeMode == 3))
				t.SetAttribute("hre", HListResizeMode.ToString());
			 break;
			 case	PROP_VISSTYLE:
			  t.SetAttribute("sty", MainFrm.VisualStyleList.GetTrueIdx(iVisualStyle).ToString());
			 break;
			 case	PROP_FIXCOLUMNS:
			  if (!(nodef && FixedCols() == 0))
				t.SetAttribute("fix", FixedCols().ToString());
			 break;
			 case	PROP_QBETIP:
			  if (!(nodef && QBETip.Length == 0))
				t.SetAttribute("qtp", QBETip.ToString());
			 break;
			 case	PROP_ACTIVEROW:
          if (!IsShowingGrouping() || (SendPositions || ForceSendPosition)) {
				temp = Queries[0].GetAttRecNumber();
				// The position is 1-based; 0 or status 1 becomes 1, which on a full tree is the
				// default and is not sent.
				if (temp == 0  || Status() == 1) temp = 1;
				if (!(nodef && temp == 1)) t.SetAttribute("acp", temp.ToString());
          }
			 break;
			 case	PROP_COUNT:
				// A count of -1 is skipped on a full tree; "mor" is added only for collections.
				if (!(nodef && Queries[0].RecordCount() == -1)) {
					t.SetAttribute("tot", Queries[0].RecordCount().ToString());
					if (Queries[0].IDColl != null)
						t.SetAttribute("mor", ((Queries[0].IDColl.HasMoreElements) ? "1" : "0"));
				}
			 break;
			 case	PROP_ENCOMMANDS:
			  // Starts from EnabledCommands. Bit 64 is cleared for non-master DOs. Bit 65536 is
			  // cleared without a document, when the document's services have none of the bits in
			  // 252, for inserted documents, or for non-DO panels. ~0 (all bits) is the default.
			  temp = EnabledCommands;
				if (IsDO()) {
					IDDocument doc = GetDocument();
					DOMDObj mdDT = (doc != null) ? doc.GetMD() : null;
					if (!Queries[0].IsMasterDO)	temp &= ~64;		
					if (doc == null || (mdDT.Services & 252) == 0 || doc.Inserted())
						temp &= ~65536;
				} else {
					temp &= ~65536;
				}
			  if (!(nodef && temp == ~0))
				t.SetAttribute("enc", temp.ToString());
			 break;
			 case PROP_EXTENDEDENCOMMANDS:
			 	temp = ExtendedEnabledCommands;
				if (!(nodef && temp == ~0))
				t.SetAttribute("eec", temp.ToString());
			 break;
			 case	PROP_BOOKMARK:
			  if (!(nodef && MyBook == null))
				t.SetAttribute("bok", ((MyBook != null) ? "1":"0"));
			 break;
			 case	PROP_IDMASTER:
				bool master = (Queries[0] != null && Queries[0].IsDO && Queries[0].IsMasterDO);
			  if (!(nodef && !master))
				t.SetAttribute("mst", ((master) ? "1" : "0"));
			 break;
			 case	PROP_AITABO:
				bool temp2 = IsAdvTabOrderEnabled();
			  if (!(nodef && !temp2))
				t.SetAttribute("ata", ((temp2) ? "1" : "0"));
			 break;
			 case	PROP_RIGHTCLICK:
				bool temp3 = ActivateRightClick;
			  if (!(nodef && !temp3))
				t.SetAttribute("arc", ((temp3) ? "1" : "0"));
			 break;
			 case	PROP_INFOMESSAGE:
			  if (!(nodef && !ShowInfoMessages))
				t.SetAttribute("inf", ((ShowInfoMessages) ? "1" : "0"));
			 break;
			 case	PROP_SERVMASTER:
				bool temp4 = (IsDO() && Queries[0].IsMasterDO && (Queries[0].IDColl == null)); // Attenzione DO singolo !!
			  if (!(nodef && !temp4))
				t.SetAttribute("sdo", ((temp4) ? "1" : "0"));
			 break;
			 case	PROP_CONFIRMDELETE:
			  if (!(nodef && ConfirmDelete))
				t.SetAttribute("cde", ((ConfirmDelete) ? "1" : "0"));
			 break;
			 case	PROP_HIDEDELETESELECTION:
			  if (!(nodef && HighlightDelete))
					t.SetAttribute("hde", (((HighlightDelete) ? "1" : "0")));
			 break;
			 case	PROP_BLOCKINGCOMMANDS:
				t.SetAttribute("cbk", BlockingCommands.ToString());
			 break;
			 case	PROP_ROWREORDER:
			  if (!(nodef && !ReorderColumn))
				t.SetAttribute("rcl", ((ReorderColumn) ? "1" : "0"));
			 break;
			 case	PROP_COLUMNRESIZE:
			  if (!(nodef && !ResizeColumn))
				t.SetAttribute("rsc", ((ResizeColumn) ? "1" : "0"));
			 break;
			 case	PROP_GROUPROOT:
			  // Group data is rendered only when grouping is enabled and shown; a null GroupRoot
			  // ends the method without writing.
			  if (GroupingEnabled() && ShowGroups()) {
			  		if (GroupRoot == null) {
    			  		return;
				 	}
					GroupRoot.RD3RenderDifference(t);
			  }
			 break;
			 case	PROP_GROUPINGENABLED:
			  if (!(nodef && !GroupingEnabled()))
				t.SetAttribute("grn", ((GroupingEnabled()) ? "1" : "0"));
			 break;
			 case	PROP_SHOWGROUPS:
			  if (!(nodef && !ShowGroups()))
				t.SetAttribute("sgr", ((ShowGroups()) ? "1" : "0"));
			 break;
			 case	PROP_TOOLTIPONEACHROW:
			  if (!(nodef && !TooltipOnEachRow))
				t.SetAttribute("tor", ((TooltipOnEachRow) ? "1" : "0"));
			 break;
			 case	PROP_ENABLEINSERTWHENLOCKED:
			  if (!(nodef && !EnableInsertWhenLocked()))
				t.SetAttribute("eil", ((EnableInsertWhenLocked()) ? "1" : "0"));
			 break;
			 case	PROP_HASDOCTEMPLATE:
			  if (!(nodef && (Queries[0].DocTempl == null)))
				t.SetAttribute("hdt", ((Queries[0].DocTempl != null) ? "1" : "0"));
			 break;
			 case	PROP_VISUALFLAGS:
			  if (!(nodef && (iVisualFlags == 0)))
				t.SetAttribute("vfl", iVisualFlags.ToString());
			 break;
			 case	PROP_LOADINGPOLICY:
			  if (!(nodef && (LoadingPolicy() == 1)))
				t.SetAttribute("lpl", LoadingPolicy().ToString());
			 break;
			 case	PROP_PULLTOREFRESH:
			  if (!(nodef && PullToRefresh()))
				t.SetAttribute("pre", ((PullToRefresh()) ? "1" : "0"));
			 break;
			 case	PROP_USELISTQBE:
			  // Sends the iUseListQBE value itself, not a 0/1 flag.
			  if (!(nodef && !UseListQBEEnabled()))
				t.SetAttribute("lqb", this.iUseListQBE.ToString());
			 break;
			 case	PROP_FLUIDPANEL:
			  if (!(nodef && !FluidPanel))
				t.SetAttribute("pfp", ((FluidPanel) ? "1" : "0"));
			 break;
			}
		}
		/// <summary>
		/// Invalidates the whole client cache. It queues an "rcache" event without a range,
		/// reallocates both BitArrays all false (RecordCount + NumRows, or 1 in status 1), restarts
		/// update counters for collections when UseRD3 is set, and flags the count.
		/// </summary>
		public void ResetRD3Cache() {
			MainFrm.RD3AddEvent("rcache", GetRD3Ident());
			if (Status() == 1) {
				RD3ListCache = new BitArray(1);
				RD3FormCache = new BitArray(1);
			} else {
				RD3ListCache = new BitArray(Queries[0].RecordCount() + NumRows);
				RD3FormCache = new BitArray(Queries[0].RecordCount() + NumRows);
			}
			if (Queries[0].IDColl != null) {
				if (MainFrm.ParamsObj().UseRD3) {
					RD3UpdateCount = new int[Queries[0].RecordCount()];
				}
			}
			RD3Change(PROP_COUNT);
		}
		/// <summary>
		/// The same as ResetRD3Cache.
		/// </summary>
		public void ClearRD3Cache() {
			ResetRD3Cache();
		}
		/// <summary>
		/// Clears from the given 1-based row through the end of the list cache.
		/// </summary>
		public void ClearRD3Cache(int from) { ClearRD3Cache(from, RD3ListCache.Length); }
		/// <summary>
		/// from is 1-based and to inclusive: from 5, to 8 clears indices 4 to 7 in both caches. The
		/// event carries the range as given.
		/// </summary>
		public void ClearRD3Cache(int from, int to) {
			for (int i=from-1; i<to; i++) {
				RD3ListCache[i] = false;
				RD3FormCache[i] = false;
			}
			RD3Event ev = MainFrm.RD3AddEvent("rcache", GetRD3Ident());
			ev.SetAttribute("from", from.ToString());
			ev.SetAttribute("to", to.ToString());
			
			if (RD3UpdateCount != null) {
				// The update counters are sized to the record count, shorter than the caches, so
				// the range is clamped before they are zeroed.
				if (to > RD3UpdateCount.Length) to = RD3UpdateCount.Length;
				for (int i=from-1; i<to; i++) {
	        		RD3UpdateCount[i] = 0;
	    		}
			}
		}
		/// <summary>
		/// Handles a client scroll to position ap. It runs PanelCommand with code 1073741824 first,
		/// and scrolls only if that succeeds.
		/// </summary>
		internal void RD3Scroll(int ap)
		{
			int arabs = AttR;
			bool ok = PanelCommand(1073741824, 4, true);
			if (ok) {
				// When the active row is fixed during scrolling in list mode, row changes are
				// suppressed while the view moves.
				if (PanelMode == 0 && IsPanelFixActiveRowWhenScrolled()) {
					DisableChangeRow = true;
				}
				int backup = Queries[0].ActualPosition;
				ScrollRecTo(ap, MainFrm);	// Scroll
				int newactual = Queries[0].ActualPosition;
				if (PanelMode == 0 && IsPanelFixActiveRowWhenScrolled()) {
					// Shifts AttR by the scroll delta so the same record stays active: AttR 5 with
					// a scroll from 10 to 13 gives 2.
					AttR = AttR - ((newactual-backup)); // restore active row
					RD3Change(PROP_ROW, false);
					// The in-memory row is updated only when it is still visible and the position
					// actually moved.
					if ((AttR >= 0) && (AttR < NumRows) && (newactual != backup) ) {
						Queries[0].UpdateIMDB(AttR, true, true, true);
					}
					DisableChangeRow = false;
				}
			}
			if (AttR == arabs) RD3Change(PROP_ROW, false);	// Riea row=xx messo da LoadRowIMDB su scroll orizzontale deve essere buttato via
			// If the final position differs from ap, the active position is flagged for sending;
			// otherwise its flag is cleared, since the client already shows it.
			if (Queries[0].ActualPosition != ap)
					RD3Change(PROP_ACTIVEROW);
				else	RD3Change(PROP_ACTIVEROW, false);
			// Input moves to the active row when the panel lacks focus and the row is visible.
			if (!HasFocus() && AttR >= 0 && AttR < NumRows)	SetInput();
			
			// Reaching the loaded end loads more rows: position 30 plus 10 rows against 40 records
			// triggers it.
			if (Queries[0].ActualPosition + NumRows >= Queries[0].RecordCount())
				LoadMoreRows();
		}
		/// <summary>
		/// Applies a client row click. row is the visible row and absrow includes group labels;
		/// both property flags are cleared because the client already knows the selection.
		/// </summary>
		internal void RD3RowSel(int row, int absrow)
		{
			RD3EndRequest(); // si presume selezione con mouse
			set_SelectedRow(row);	// RD3Change(ATTR) dentro
			if (IsShowingGrouping() && GroupRoot != null) {
				// A non-positive difference means a label or child was clicked. For example, row 4
				// and absrow 3 give AttR 2 and position 1.
				int tmp = absrow - row;
				if (tmp <= 0) {// highlight label or child node, set active row at begin
					AttR = (row + tmp) - 1;
					tmp = 1;
				}
				set_ActualPosition(tmp);
				RD3Change(PROP_ACTIVEROW, false);
				RD3Change(PROP_ROW, false);
			}
			// Next test if lookup
			bool test = false;
			// Lookups opened from a parent that closes on selection are recorded as lookup
			// selections; other panels are recorded as plain row selections.
			if (Parent != null && Parent.OpenAs != 0 && Parent.CloseOnSelection) {
				MainFrm.DTTObj.SetRequestName("Lookup Selection", "Lookup "+GetDTTCaption()+" closed", 50);
				MainFrm.DTTObj.AddTestItem(iGuid, 35, "Lookup "+GetDTTCaption()+" selection", "", row);
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga "+(row+1)+" nel pannello "+GetDTTCaption());
				test = true;
			}
			if (!test) {
				MainFrm.DTTObj.SetRequestName("Row Selection", "Panel"+GetDTTCaption()+" SelRow", 50);
				MainFrm.DTTObj.AddTestItem(iGuid, 30, "Panel "+GetDTTCaption()+" row selected", "", AttR);
				MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga "+(AttR+1)+" del pannello "+GetDTTCaption());
			}
			AcknowledgeWarnings();
			FireOnSelectingRow();
			// The lookup form is unloaded only after warnings are acknowledged and
			// FireOnSelectingRow has run.
			if (Parent != null && Parent.OpenAs != 0 && Parent.CloseOnSelection) MainFrm.UnloadForm(Parent.FormIdx, true); 
		}
	}
// -----------------------------------------------------------------------
}
