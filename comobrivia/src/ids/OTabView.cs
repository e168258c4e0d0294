/*
 * Implements a tab view that holds a 1-based list of ATab entries, each wrapping a page AFrame,
 * and tracks which one is selected. Every selection path (posted tab buttons in ProcessRequest,
 * MoveTo/MovePrev/MoveNext, client clicks in RD3SelectTab, hidden-page recovery) ends in
 * SelectTab. SelectTab switches the form's master document, raises Parent.TabClick (which can
 * cancel the switch), and exposes only the chosen page. Render and RenderCaption write the tab
 * strip as HTML. Property changes are recorded as dirty bits and per-tab flags, which
 * RD3RenderDifferences turns into XML change nodes. Tabs added by AddSubForm or marked by
 * DelSubForm are created or removed there.
 */
namespace com.obrivia.ids {
    using System;
    using System.Collections;
    using System.Web;
    using com.obrivia;
    using com.obrivia.doc;

    /// <summary>
    ///     OTabView Class
    /// </summary>
    [Serializable]
    public sealed class OTabView : WebFrame {
        /// <summary>
        /// Dirty bits for the view's own properties, indexed as in SetRD3Property: 0 selection, 1
        /// placement, 2 hidden tabs, 3 autosize; they are cleared together after each diff is
        /// written.
        /// </summary>
        private readonly BitArray RD3PropChg = new BitArray(6);

        public string ChangePageAnimationDef;
        /// <summary>
        /// RD3RenderDifferences writes "clk" only when this differs from 7. RD3SelectTab re-flags
        /// the selection only when it is 7.
        /// </summary>
        public int ClickEventDef = 7;

        /// <summary>
        /// Slot 0 never holds a tab in SetItemCount or AddSubForm, so every loop starts at 1,
        /// ItemCount is Length - 1, and position 0 means "no tab".
        /// </summary>
        internal ATab[] ItemList;

        /// <summary>
        /// When true, RenderCaption draws only the selected tab and SelectTab does not raise
        /// TabClick.
        /// </summary>
        public bool HiddenTabs;

        /// <summary>
        /// When true, SelectTab resizes the outer frame and the selected page to the page's content
        /// height.
        /// </summary>
        public bool AutoSize;

        /// <summary>
        /// Values 3 and 4 right-align the strip cell in Render; 0 is treated as the default and is
        /// omitted from a full tree.
        /// </summary>
        public int Placement;

        /// <summary>
        /// Set by RD3Change, or when a tab is new or deleted; cleared only after
        /// RD3RenderDifferences has written the flagged properties.
        /// </summary>
        private bool RD3Changed;

        /// <summary>
        /// Position in ItemList, not a frame index; 0 means nothing is selected.
        /// </summary>
        public int SelectedTab;

        public OTabView(WebForm p) : base(p) {
            Parent = p;
        }

        /// <summary>
        /// Allocates n + 1 slots so tabs are numbered 1..n. For example, n = 3 gives Length 4 and
        /// ItemCount 3. Any earlier list is replaced.
        /// </summary>
        public void SetItemCount(int n) {
            ItemList = new ATab[n + 1];
            for (int a = 1; a < ItemList.Length; a++) ItemList[a] = new ATab();
        }

        public int ItemCount() {
            return ItemList.Length - 1;
        }

        /// <summary>
        /// Fills tab n, which SetItemCount or AddSubForm must already have created. The frame's
        /// caption always becomes the header. A non-null frame description overrides tt, and a
        /// non-empty content image overrides im.
        /// </summary>
        public void SetItem(int n, AFrame f, int fl, string im, string hr, string tt) {
            ItemList[n].Content = f;
            ItemList[n].Flags = fl;
            ItemList[n].Image = im;
            ItemList[n].Tooltip = tt;
            ItemList[n].Header = f.Caption;
            if (f.Description != null) ItemList[n].Tooltip = f.Description;
            if (f.Content.iImage != null && f.Content.iImage.Length > 0) ItemList[n].Image = f.Content.iImage;
            // Every page starts hidden; only SelectTab and set_Exposed expose the selected one.
            f.Exposed = false;
            f.Content.set_Exposed(false);
            // Links the page back to this view's frame, which GenericDrag follows to forward drops
            // on a tab.
            f.TabIdx = FrIndex;
        }

        public AFrame GetItem(int n) {
            return ItemList[n].Content;
        }

        /// <summary>
        /// Returns the selected page's frame index rather than its tab position, or -1 when no tab
        /// is selected or the position is out of range.
        /// </summary>
        public int SelectedPageIndex() {
            if (SelectedTab >= 0 && SelectedTab < ItemList.Length && ItemList[SelectedTab] != null && ItemList[SelectedTab].Content != null) return ItemList[SelectedTab].Content.Index;
            return -1;
        }


        /// <summary>
        /// Counts tabs whose page content is visible; it dereferences every tab's Content, so each
        /// tab must have a frame.
        /// </summary>
        internal int GetNumTab() {
            int a = 0;
            for (int i = 1; i < ItemList.Length; i++) if (ItemList[i].Content.Content.Visible) a++;
            return a;
        }

        /// <summary>
        /// Focus state is captured before anything changes. On a real switch, TabClick receives the
        /// old page's frame index and can set f to cancel, which undoes the selection and the
        /// document swap. The remaining steps run even when n equals the current tab.
        /// </summary>
        public void SelectTab(int n, bool flSet) {
            // Length 1 means only the empty slot 0 exists, so there is nothing to select.
            if (ItemList.Length == 1) return;
            // Records whether the outgoing panel had focus, so focus can be handed to the incoming
            // page afterwards.
            bool flFocus = SelectedTab > 0 && ItemList[SelectedTab].Content != null && ItemList[SelectedTab].Content.Content is IDPanel && ((IDPanel) ItemList[SelectedTab].Content.Content).HasFocus();
            if (n != SelectedTab) {
                int s = SelectedTab;
                SelectedTab = n;
                IDVariant f = new IDVariant();
                int t = 0;
                // t stays 0 when no tab was selected; otherwise it is the frame index handed to
                // TabClick.
                if (s > 0) t = ItemList[s].Content.Index;
                // Saved so a cancelled click can put the form's document back.
                IDDocument olddoc = Parent.Document();
                // If the new page is a panel, it finds its master panel by code first, then by
                // frame index. When the master's first query is a master DO, its document becomes
                // the form's document. A panel with no master whose own first query is a master DO
                // clears the document instead.
                if (SelectedTab > 0 && ItemList[SelectedTab].Content != null && ItemList[SelectedTab].Content.Content is IDPanel) {
                    IDPanel pnl = (IDPanel) ItemList[SelectedTab].Content.Content;
                    IDPanel ds = null;
                    if (pnl.MasterPanelCode != null) ds = Parent.SearchPanel(pnl.MasterPanelCode);
                    else if (pnl.MasterPanelIdx > 0) ds = (IDPanel) Parent.Frames[pnl.MasterPanelIdx].Content;
                    if (ds != null) {
                        if (ds.Queries[0].IsMasterDO) Parent.set_Document(ds.GetDocument());
                    } else if (pnl.Queries[0].IsMasterDO) Parent.set_Document(null);
                }
                IDDocument newdoc = Parent.Document();
                // f is only ever set by the handler; with HiddenTabs it stays false, so the switch
                // cannot be cancelled.
                if (!HiddenTabs) Parent.TabClick(this, new IDVariant((long) t), f);
                // Cancel path: the old tab comes back, and the old document is restored only if
                // the handler left the one set above in place.
                if (f.isTrue()) {
                    SelectedTab = s;
                    if (newdoc == Parent.Document()) Parent.set_Document(olddoc);
                    return;
                }
                // Flags the outer frame for redraw after an accepted switch.
                Parent.Frames[FrIndex].set_RD(true);
            }
            // Adds room for the strip. For example, a content height of 300 gives the outer frame
            // 344 and the page 324.
            if (SelectedTab > 0 && AutoSize) {
                Rect dim = ItemList[SelectedTab].Content.Content.GetContentSize();
                if (dim != null) {
                    Parent.Frames[FrIndex].FixedHeight = (dim.Height + 20) + 24;
                    ItemList[SelectedTab].Content.FixedHeight = dim.Height + 24;
                }
            }
            // All pages are hidden first, then only the selected one is exposed, and only while
            // the tab view's own frame is exposed.
            for (int i = 1; i < ItemList.Length; i++) {
                ItemList[i].Content.Exposed = false;
                ItemList[i].Content.Content.set_Exposed(false);
            }
            if (SelectedTab > 0 && Parent.Frames[FrIndex].Exposed) {
                ItemList[SelectedTab].Content.Exposed = true;
                ItemList[SelectedTab].Content.Content.set_Exposed(true);
                // A panel page receives input focus directly. Other pages send focus to the
                // command area unless FocusPriority is already 2 or more.
                if (flFocus) {
                    if (SelectedTab > 0 && ItemList[SelectedTab].Content != null && ItemList[SelectedTab].Content.Content is IDPanel) ((IDPanel) ItemList[SelectedTab].Content.Content).SetInput();
                    else if (Parent.FocusPriority < 2) //only set focus if not already assigned by panel (eg search dialog)
                        Parent.ActiveElement = "CMD";
                }
            }
            // Flags the selection even when it did not change, so the next diff sends "sel" again.
            RD3Change(0);
        }

        /// <summary>
        /// The parameter hides the FrIndex field and is matched against page frame indexes; the
        /// call does nothing when no tab matches.
        /// </summary>
        public void SelectFrameByIndex(int FrIndex) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    SelectTab(i, true);
                    break;
                }
            }
        }

        /// <summary>
        /// Clamps to 1..ItemCount. With 5 tabs, MoveTo(9) selects 5 and MoveTo(0) selects 1.
        /// </summary>
        public void MoveTo(int PageIndex) {
            SelectTab(Math.Min(Math.Max(1, PageIndex), ItemList.Length - 1), true);
        }

        /// <summary>
        /// Steps back past tabs marked for deletion or with hidden content; the selection stays put
        /// if no earlier tab qualifies.
        /// </summary>
        public void MovePrev() {
            for (int i = SelectedTab - 1; i > 0; i--)
                if (!ItemList[i].RD3DelObj && ItemList[i].Content.Content.Visible) {
                    SelectTab(i, true);
                    break;
                }
        }

        /// <summary>
        /// Mirror of MovePrev, searching forward to the last tab.
        /// </summary>
        public void MoveNext() {
            for (int i = SelectedTab + 1; i < ItemList.Length; i++)
                if (!ItemList[i].RD3DelObj && ItemList[i].Content.Content.Visible) {
                    SelectTab(i, true);
                    break;
                }
        }

        /// <summary>
        /// Maps a frame index to a tab position; 0 signals "not found", since 0 is never a tab.
        /// </summary>
        public int GetPageIndex(int FrIndex) {
            for (int i = 1; i < ItemList.Length; i++)
                if (ItemList[i].Content.Index == FrIndex) {
                    return i;
                }
            return 0;
        }

        /// <summary>
        /// Compares frame references; 0 when the frame is not a page of this view.
        /// </summary>
        public int FindFrame(AFrame f) {
            for (int i = 1; i < ItemList.Length; i++)
                if (ItemList[i].Content == f) {
                    return i;
                }
            return 0;
        }

        /// <summary>
        /// Writes a gap, a left edge, a body and a right edge for each visible tab. With HiddenTabs
        /// the range is Max(1, SelectedTab)..SelectedTab, which is empty when SelectedTab is 0.
        /// </summary>
        public override void RenderCaption(WebEntryPoint w, WebForm pForm) {
            string s1;
            string sc = "";
            // HtmlConstraints 1 aligns icons with a CSS class instead of the align attribute.
            string abs = w.ParamsObj().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle";
            string ssz = "";
            int dw = 0,
                ld = 0;
            // Non-classic themes on IEVer below 550, other than browser class 2, get a fixed 10px
            // height.
            if (!w.ParamsObj().Theme.Equals("classic") && w.IEVer < 550 && w.BrowserClass != 2) ssz = " style=\"height:10px\"";
            for (int i = HiddenTabs ? Math.Max(1, SelectedTab) : 1; i <= (HiddenTabs ? SelectedTab : ItemList.Length - 1); i++) {
                if (ItemList[i].Content.Content.Visible) {
                    if (i == SelectedTab) s1 = "class=Sel";
                    else s1 = "class=";
                    // A non-zero Style number is appended to the class names. For example, a
                    // selected tab with Style 2 yields "class=SelTabLeft2".
                    sc = ItemList[i].Style != 0 ? String.Concat(ItemList[i].Style, "") : "";
                    // Width is 100px, or 40px when there are more than five tabs, raised to 6px
                    // per header character. With 8 tabs, a 12-character header gives 72px.
                    dw = 100;
                    if (ItemList.Length > 6) dw = 40;
                    ld = ItemList[i].Header.Length*6;
                    if (ld > dw) dw = ld;
                    w.WriteStr("<span class=TabViewGap" + ssz + ">&nbsp;</span>");
                    w.WriteStr("<span " + s1 + "TabLeft" + sc + ssz + (w.BrowserClass == 2 ? " style=\"padding-bottom:7px\"" : "") + ">");
                    w.WriteStr("<img style=\"vertical-align:top\" src=\"images/pgleft.gif\" alt=\"\"></span>");
                    w.WriteStr("<span " + s1 + "TabView" + sc + ssz + (w.BrowserClass == 2 ? " style=\"padding-bottom:7px\"" : "") + ">&nbsp;&nbsp;");
                    // A transparent image submit input is overlaid on every unselected tab, and on
                    // all tabs for browser class 2. Clicking it posts "page{FrIndex}_{i}.x", which
                    // ProcessRequest looks for. The tab number doubles as its accesskey.
                    if (i != SelectedTab || w.BrowserClass == 2) {
                        w.WriteStr("<span style=\"position:relative\">");
                        w.WriteStr("<span style=\"position:absolute;left:0px;top:0px\">");
                        w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, i) + "type=image " +
                                   "accesskey=\"" + i + "\" style=\"width:" +
                                   dw + "px;height:18px\" " +
                                   "name=page" + FrIndex + "_" + i +
                                   " src=\"images/tsubmit.gif\"> ");
                        w.WriteStr("</span></span>");
                    }

                    w.WriteStr("<span style=\"width:" + dw + "px;height:20px;vertical-align:top;display:inline-block\">");
                    if (ItemList[i].Image.Length > 0) w.WriteStr("<img " + abs + " src=\"images/" + ItemList[i].Image + "\" alt=\"\">&nbsp;");
                    // The header is HTML-encoded before writing, so caption text cannot inject
                    // markup.
                    w.WriteStr(Glb.HTMLEncode(ItemList[i].Header, false, true));
                    w.WriteStr("</span>");
                    w.WriteStr("&nbsp;&nbsp;</span>");
                    w.WriteStr("<span " + s1 + "TabRight" + sc + ssz + (w.BrowserClass == 2 ? " style=\"padding-bottom:7px\"" : "") + ">");
                    w.WriteStr("<img style=\"vertical-align:top\" src=\"images/pgright.gif\" alt=\"\">");
                    w.WriteStr("</span>");
                }
            }
        }

        /// <summary>
        ///     Render method implements the rendering of an OTabView component
        /// </summary>
        public override void Render(WebEntryPoint w, WebForm pForm) {
            string strFrIndex;
            string ssz = "";

            if (!w.ParamsObj().Theme.Equals("classic") && w.IEVer < 550) ssz = " style=\"padding:0px\"";
            // Before writing, moves the selection off a page whose content has become invisible,
            // so the body cell never shows a hidden page.
            CheckForHiddenPage(w);
            DTTTrace(w);
            w.WriteStr("<table cellspacing=0><tr class=TabStrip style=\"cellPadding:0px;cellSpacing:0px" +
                       (w.BrowserClass == 2 ? ";height:22px" : "") + "\">" +
                       "<td id=F" + pForm.FormIdx + "I" + FrIndex + "C" + ssz +
                       (Placement == 4 || Placement == 3 ? " align=right" : "") + ">");
            RenderCaption(w, pForm);
            // The body cell id carries the selected page's frame index, or 0 when nothing is
            // selected.
            if (SelectedTab > 0) strFrIndex = String.Concat(ItemList[SelectedTab].Content.Index, "");
            else strFrIndex = "0";
            w.WriteStr("</td></tr>" +
                       "<tr><td id=F" + pForm.FormIdx + "I" + strFrIndex + ">");
            if (SelectedTab > 0) ItemList[SelectedTab].Content.Render(w, pForm);
            w.WriteStr("</td></tr></table>");
        }

        /// <summary>
        /// Only the non-data pass looks for a posted tab button; the first match selects that tab
        /// and is logged. Both passes then forward the request to whichever page is selected
        /// afterwards.
        /// </summary>
        public override void ProcessRequest(WebEntryPoint w, WebForm pForm, HttpRequest r, bool flData) {
            if (!flData) {
                for (int i = 1; i < ItemList.Length; i++) {
                    string s = w.GetParameter("page" + FrIndex + "_" + i + ".x");
                    if (s != null && s.Length > 0) {
                        SelectTab(i, true);
                        w.DTTObj.AddMsg(3, iGuid, 31, "ATabView.ProcessRequest", "Tabbed " + Parent.Frames[FrIndex].Caption + ": selected page " + ItemList[SelectedTab].Content.Caption);
                        w.DTTObj.SetRequestName("Tab Page Select", "Selected page " + ItemList[SelectedTab].Content.Caption, 50);
                        w.DTTObj.AddTestItem(iGuid, 60, "Tabbed change page", "", i);
                        w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la pagina " + ItemList[SelectedTab].Content.Caption + " nella tab view");
                        break;
                    }
                }
                // Runs even when no tab was posted, so a page hidden during this request is
                // replaced.
                CheckForHiddenPage(w);
            }
            // Only the selected page processes the request; hidden pages get nothing.
            if (SelectedTab > 0) ItemList[SelectedTab].Content.ProcessRequest(w, r, flData);
        }

        /// <summary>
        /// Searches every page, shown or not, and returns the first match in tab order.
        /// </summary>
        public override WebFrame SearchObject(string Code) {
            for (int i = 1; i < ItemList.Length; i++) {
                WebFrame o = ItemList[i].Content.Content.SearchObject(Code);
                if (o != null) return o;
            }
            return null;
        }

        /// <summary>
        /// If the selected page's content is invisible, the first visible tab is selected. When
        /// none is visible, the selection drops to 0.
        /// </summary>
        internal void CheckForHiddenPage(WebEntryPoint w) {
            if (SelectedTab > 0 && !ItemList[SelectedTab].Content.Content.Visible) {
                bool bRepl = false;
                for (int i = 1; i < ItemList.Length; i++) {
                    if (ItemList[i].Content.Content.Visible) {
                        bRepl = true;
                        w.DTTObj.AddMsg(2, iGuid, 32, "ATabView.CheckHiddenPage", "The page " + ItemList[SelectedTab].Content.Caption + " has an invisible content. Selecting page " + ItemList[i].Content.Caption + " instead");
                        SelectTab(i, true);
                        break;
                    }
                }
                if (!bRepl) {
                    w.DTTObj.AddMsg(2, iGuid, 33, "ATabView.CheckHiddenPage", "The page " + ItemList[SelectedTab].Content.Caption + " has an invisible content and no visible pages have been found");
                    // SelectTab(0) hides every page and raises TabClick like any other switch, so
                    // a handler can still cancel it.
                    SelectTab(0, true);
                }
            }
        }

        /// <summary>
        /// Emits a trace token naming the current page only when the tracer accepts the item. The
        /// null checks cover SelectedTab 0, whose slot holds no tab.
        /// </summary>
        internal void DTTTrace(WebEntryPoint w) {
            string currenttabs = "";
            if (w.DTTObj.AddTraceItem(iGuid, 6, "Tabbed.Render", "") && ItemList[SelectedTab] != null && ItemList[SelectedTab].Content != null) {
                currenttabs = "PG=" + ItemList[SelectedTab].Content.Caption;
                w.DTTObj.AddTraceToken(iGuid, 11, "Tabbed.Caption", Parent.Frames[FrIndex].Caption, currenttabs);
            }
        }

        public override void ResetRD() {
            base.ResetRD();
            // Pages are reset too, so none keeps a pending redraw after the view is reset.
            for (int i = 1; i < ItemList.Length; i++) ItemList[i].Content.ResetRD();
        }

        /// <summary>
        /// Looks up the tab by page frame index. The strip and the tab's own bit 1 are flagged only
        /// when the image actually changes.
        /// </summary>
        public void SetItemImage(int FrIndex, string NewImage) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    if (!ItemList[i].Image.Equals(NewImage)) {
                        ItemList[i].Image = NewImage;
                        set_RDCaption(true);
                        ItemList[i].RD3Change(1);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Same lookup as SetItemImage. A changed caption flags the strip and the tab's bit 2.
        /// </summary>
        public void SetItemCaption(int FrIndex, string NewCaption) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    if (!ItemList[i].Header.Equals(NewCaption)) {
                        ItemList[i].Header = NewCaption;
                        set_RDCaption(true);
                        ItemList[i].RD3Change(2);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns "" when no page has this frame index.
        /// </summary>
        public string GetItemCaption(int FrIndex) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    return ItemList[i].Header;
                }
            }
            return "";
        }

        /// <summary>
        /// A changed style flags the strip and the tab's bit 4; equal values are ignored.
        /// </summary>
        public void SetItemStyle(int FrIndex, int NewStyle) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    if (ItemList[i].Style != NewStyle) {
                        ItemList[i].Style = NewStyle;
                        set_RDCaption(true);
                        ItemList[i].RD3Change(4);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the frame index is not found, which is also the "no style" value.
        /// </summary>
        public int GetItemStyle(int FrIndex) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    return ItemList[i].Style;
                }
            }
            return 0;
        }

        /// <summary>
        /// A visibility change redraws the strip and may move the selection off a page that just
        /// became hidden.
        /// </summary>
        public void ChangeItemVisibility(int fi, WebEntryPoint w) {
            set_RDCaption(true);
            CheckForHiddenPage(w);
        }

        /// <summary>
        /// Every page gets the same size as both its current and its fixed dimensions, then the
        /// strip is flagged for redraw.
        /// </summary>
        public override void Resize(int NewWidth, int NewHeight) {
            int l;
            int Width = NewWidth;
            int Height = NewHeight;
            for (l = 1; l < ItemList.Length; l++) {
                ItemList[l].Content.Resize(Width, Height);
                ItemList[l].Content.Width = Width;
                ItemList[l].Content.Height = Height;
                ItemList[l].Content.FixedWidth = Width;
                ItemList[l].Content.FixedHeight = Height;
            }
            set_RDCaption(true);
        }

        /// <summary>
        /// Only the selected page follows the view's exposure; the other pages stay hidden.
        /// </summary>
        public override void set_Exposed(bool l) {
            base.set_Exposed(l);
            if (SelectedTab > 0) {
                ItemList[SelectedTab].Content.Exposed = l;
                ItemList[SelectedTab].Content.Content.set_Exposed(l);
            }
        }

        //-------------------------------------------------
        // RapidDisplay 3

        internal override string GetRD3Name() {
            return "tbv";
        }

        /// <summary>
        /// Shorthand that sets the dirty bit to true.
        /// </summary>
        internal void RD3Change(int idx) {
            RD3Change(idx, true);
        }

        internal void RD3Change(int idx, bool value) {
            RD3PropChg[idx] = value;
            RD3Changed = true;
        }

        /// <summary>
        /// Returns null when nothing changed and the base produced nothing. In an incremental pass,
        /// a new or deleted tab counts as a change even with no property flagged. Tabs marked
        /// deleted are removed from ItemList here, not in DelSubForm.
        /// </summary>
        internal override XMLNode RD3RenderDifferences(XMLNode mynode, XMLNode pnode, bool fulltree) {
            DTTTrace(Parent.MainFrm);
            if (!fulltree && !RD3Changed) {
                for (int i = 1; i < ItemList.Length; i++)
                    if (ItemList[i].RD3NewObj || ItemList[i].RD3DelObj) {
                        RD3Changed = true;
                        break;
                    }
            }
            // haschildren starts out saying whether this view has its own changes to send.
            bool haschildren = RD3Changed;
            XMLNode thisnode = base.RD3RenderDifferences(mynode, pnode, fulltree);
            if (mynode == null) {
                mynode = thisnode;
            }
            haschildren |= (thisnode != null);
            // When neither the caller nor the base supplied a node, a "chg" node with this view's
            // id is created to hold the attributes.
            if (mynode == null && RD3Changed) {
                mynode = pnode.AddNewElement("chg");
                mynode.SetAttribute("id", GetRD3Ident());
                thisnode = mynode;
            }
            // In a full tree, every property is offered, but SetRD3Property skips default values.
            // Otherwise only flagged bits are written, and all flags are then cleared.
            if (fulltree || RD3Changed) {
                for (int i = 0; i < RD3PropChg.Length; i++) {
                    if (RD3PropChg[i] || fulltree) {
                        SetRD3Property(i, mynode, fulltree);
                    }
                }
                RD3Changed = false;
                RD3PropChg.SetAll(false);
            }
            if (fulltree) {
                if (ClickEventDef != 7) mynode.SetAttribute("clk", ClickEventDef.ToString());
                if (ChangePageAnimationDef != null) mynode.SetAttribute("cpa", ChangePageAnimationDef);
            }
            // Render children updates
            if (ItemList != null) {
                // In a full tree, existing tabs nest under this view's node; in incremental
                // updates they attach to the parent node.
                XMLNode n_node = (fulltree ? mynode : pnode);
                for (int i = 1; i < ItemList.Length; i++) {
                    // New tabs are always rendered in full under this view's node, then unflagged.
                    if (ItemList[i].RD3NewObj) {
                        ItemList[i].RD3RenderDifference(mynode, true, MainFrm);
                        ItemList[i].RD3NewObj = false;
                    } else if (ItemList[i].RD3DelObj) {
                        // A delete notice ("dcl") is sent only in incremental updates; a full tree
                        // simply omits the tab.
                        if (!fulltree) {
                            XMLNode dn = pnode.AddNewElement("chg");
                            dn.SetAttribute("id", ItemList[i].GetRD3Ident());
                            dn.SetAttribute("dcl", "1");
                        }
                        // Shrinks the array by one around position i. For example, with Length 5
                        // and i = 2, slots 0..1 are kept, slots 3..4 move to 2..3, and a
                        // SelectedTab of 4 becomes 3.
                        ATab[] L = ItemList;
                        ItemList = new ATab[L.Length - 1];
                        Array.Copy(L, 0, ItemList, 0, i);
                        if (L.Length > i + 1) Array.Copy(L, i + 1, ItemList, i, L.Length - i - 1);
                        if (SelectedTab > i) {
                            SelectedTab--;
                            RD3Change(0);
                        }
                        // Revisits position i, which now holds the tab that followed the removed
                        // one.
                        i--;
                    } else {
                        haschildren |= ItemList[i].RD3RenderDifference(n_node, fulltree, Parent.MainFrm);
                    }
                }
            }
            if (!haschildren) return null;
            return thisnode;
        }

        /// <summary>
        /// nodef is true in a full tree and suppresses defaults: selection 0, placement 0, tabs
        /// shown, autosize off. Case 0 re-checks for a hidden page before sending "sel".
        /// </summary>
        private void SetRD3Property(int idx, XMLNode t, bool nodef) {
            switch (idx) {
                case 0:
                    if (SelectedTab == 0 && nodef) return;
                    if (Parent != null) CheckForHiddenPage(Parent.MainFrm);
                    t.SetAttribute("sel", SelectedTab.ToString());
                    break;
                case 1:
                    if (Placement == 0 && nodef) return;
                    t.SetAttribute("pla", Placement.ToString());
                    break;
                case 2:
                    if (!HiddenTabs && nodef) return;
                    t.SetAttribute("hid", (HiddenTabs ? "1" : "0"));
                    break;
                case 3:
                    if (!AutoSize && nodef) return;
                    t.SetAttribute("asz", (AutoSize ? "1" : "0"));
                    break;
            }
        }

        /// <summary>
        /// Matches the client-side tab id; returns null when no tab has it.
        /// </summary>
        internal ATab RD3FindTab(string tid) {
            for (int i = 1; i < ItemList.Length; i++) {
                ATab v = ItemList[i];
                if (v.GetRD3Ident() == tid) return v;
            }
            return null;
        }

        /// <summary>
        /// Handles a tab chosen on the client. It goes through the page frame index so SelectTab's
        /// events and document logic run, then re-checks hidden pages.
        /// </summary>
        internal void RD3SelectTab(string tid) {
            int a = SelectedTab;
            ATab v = RD3FindTab(tid);
            WebEntryPoint w = Parent.MainFrm;
            if (v != null) {
                SelectFrameByIndex(v.Content.Index);
                if (SelectedTab > 0) {
                    w.DTTObj.AddMsg(3, iGuid, 31, "ATabView.ProcessRequest", "Tabbed " + Parent.Frames[FrIndex].Caption + ": selected page " + ItemList[SelectedTab].Content.Caption);
                    w.DTTObj.SetRequestName("Tab Page Select", "Selected page " + ItemList[SelectedTab].Content.Caption, 50);
                    w.DTTObj.AddTestItem(iGuid, 60, "Tabbed change page", "", SelectedTab);
                    w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la pagina " + ItemList[SelectedTab].Content.Caption + " nella tab view");
                }
                CheckForHiddenPage(w);
            }
            if (SelectedTab == a && ClickEventDef == 7) RD3Change(0); // flag a change so the heartbeat event can pick it up
        }

        /// <summary>
        /// par4 of the form "tab:N:..." yields tab position N; for example, "tab:3:x" gives p1 = 3,
        /// p2 = 5 and idx 3. Any other form leaves idx at -1. The result is true when the click or
        /// double-click handler set retval.
        /// </summary>
        internal override bool RD3RawClick(int btn, int x, int y, int xb, int yb, bool dbl, XMLNode node) {
            string param4 = node.GetAttribute("par4");
            int p1 = param4.IndexOf(":");
            int p2 = param4.IndexOf(":", p1 + 1);
            int idx = -1;
            if (p1 > -1 && p2 > -1 && param4.StartsWith("tab:")) {
                string s = param4.Substring(p1 + 1, p2 - p1 - 1);
                idx = int.Parse(s);
            }
            IDVariant retval = new IDVariant();
            if (MainFrm != null) {
                string t = (dbl ? "OnMouseDoubleClick" : "OnMouseClick");
                MainFrm.DTTObj.SetRequestName(t, "TabbedView " + Code + " " + t, 10);
                MainFrm.DTTObj.AddMsg(3, iGuid, 205, "TabbedView." + t, "TabbedView " + Code + ": firing event " + t);
            }
            if (dbl) Parent.OnMouseDoubleClick(this, new IDVariant((long) btn), new IDVariant((long) x), new IDVariant((long) y), new IDVariant((long) xb), new IDVariant((long) yb), new IDVariant((long) idx), retval);
            else Parent.OnMouseClick(this, new IDVariant((long) btn), new IDVariant((long) x), new IDVariant((long) y), new IDVariant((long) xb), new IDVariant((long) yb), new IDVariant((long) idx), retval);
            return retval.isTrue();
        }

        /// <summary>
        /// Creates a form by its index, then hosts it as a new tab.
        /// </summary>
        public WebForm AddSubFormByIndex(IDVariant FormIdx) {
            WebForm subf = MainFrm.CreateFormByIndex(FormIdx.intValue());
            AddSubForm(subf);
            return subf;
        }

        /// <summary>
        /// Appends a hidden, tabbed AFrame to the end of Parent.Frames; for example, with Length 8
        /// the new frame gets index 8. The form is wrapped in an ASubForm sized like this view. A
        /// tab flagged as new is then appended and filled by SetItem, which takes the header from
        /// the frame caption set just above.
        /// </summary>
        public void AddSubForm(WebForm newForm) {
            Array.Resize(ref Parent.Frames, Parent.Frames.Length + 1);
            AFrame f = new AFrame(Parent.Frames.Length - 1);
            Parent.Frames[Parent.Frames.Length - 1] = f;
            f.Parent = Parent;
            f.InTabbed = true;
            f.FrHidden = true;
            f.RD3NewObj = true;
            ASubForm a = new ASubForm(Parent);
            f.Content = a;
            a.FrIndex = f.Index;
            a.Height = Height;
            a.Width = Width;
            a.Init(newForm, newForm.MainFrm);
            f.Caption = newForm.Caption().stringValue();

            Array.Resize(ref ItemList, ItemList.Length + 1);
            ItemList[ItemList.Length - 1] = new ATab();
            ItemList[ItemList.Length - 1].RD3NewObj = true;
            SetItem(ItemList.Length - 1, f, 0, newForm.Image(), "", "");
        }

        /// <summary>
        /// Finds the frame hosting the form and its tab, then only marks both as deleted; removal
        /// happens in the next RD3RenderDifferences. Returns false when the form is not hosted in
        /// this view.
        /// </summary>
        public bool DelSubForm(WebForm pForm) {
            AFrame af = null;
            ATab at = null;
            for (int i = 1; i < Parent.Frames.Length; i++) {
                if (Parent.Frames[i].Content is ASubForm && ((ASubForm) Parent.Frames[i].Content).pSubForm == pForm) {
                    af = Parent.Frames[i];
                    for (int j = 1; j < ItemList.Length; j++) {
                        if (ItemList[j].Content != null && ItemList[j].Content.Content == Parent.Frames[i].Content) {
                            at = ItemList[j];
                            break;
                        }
                    }
                    break;
                }
            }

            if (af != null && at != null) {
                af.RD3DelObj = true;
                at.RD3DelObj = true;

                // If the deleted tab is selected and is not the first, the nearest earlier live,
                // visible tab is selected. A first-position tab keeps its selection.
                if (ItemList[SelectedTab] == at && SelectedTab > 1) {
                    for (int j = SelectedTab - 1; j >= 1; j--) {
                        if (!ItemList[j].RD3DelObj && ItemList[j].Content != null && ItemList[j].Content.Content != null && ItemList[j].Content.Content.Visible) {
                            SelectTab(j, true);
                            break;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the hosting page's frame index, or -1 when the form is not a page here.
        /// </summary>
        public IDVariant GetSubFormIndex(WebForm pForm) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content != null && ItemList[i].Content.Content != null && ItemList[i].Content.Content is ASubForm) {
                    ASubForm at = (ASubForm) ItemList[i].Content.Content;
                    if (at.pSubForm == pForm) {
                        return new IDVariant((long) ItemList[i].Content.Index);
                    }
                }
            }
            return new IDVariant(-1L);
        }

        /// <summary>
        /// The page index is the frame index of the first tab whose RD3 id prefixes the dragged
        /// object's name, or -1. After OnGenericDrag fills retval, the drop is forwarded with it.
        /// </summary>
        internal override void GenericDrag(XMLNode node, object dropobj) {
            int detail = int.Parse(node.GetAttribute("par1"));
            string ObjName = node.GetAttribute("obn");
            string ObjId = node.GetAttribute("oid");
            MainFrm.ActivedDocument = null;
            MainFrm.ActivedProperty = null;
            int pageIdx = -1;
            for (int i = 1; i < ItemList.Length; i++) {
                ATab item = ItemList[i];
                if (ObjName.StartsWith(item.GetRD3Ident())) {
                    pageIdx = item.Content.Index;
                    break;
                }
            }
            MainFrm.DTTObj.AddMsg(3, iGuid, 210, "OBook.OnGenericDrag", "TabbedView " + Parent.Frames[FrIndex].Caption + ": firing event OnGenericDrag");
            IDVariant retval = new IDVariant();
            Parent.OnGenericDrag(this, retval, new IDVariant((long) detail), new IDVariant((long) pageIdx));
            if (dropobj is WebFrame) {
                WebFrame frm = (WebFrame) dropobj;
                // A drop target whose id starts with "tab" and whose frame sits in a tab view is
                // redirected, through TabIdx, to the owning OTabView instead of the page itself.
                if (ObjId.StartsWith("tab") && frm.Parent != null && frm.FrIndex > -1 && frm.Parent.Frames[frm.FrIndex].InTabbed && frm.Parent.Frames[frm.Parent.Frames[frm.FrIndex].TabIdx] != null) {
                    OTabView pg = (OTabView) frm.Parent.Frames[frm.Parent.Frames[frm.FrIndex].TabIdx].Content;
                    pg.GenericDrop(node, retval);
                } else frm.GenericDrop(node, retval);
            }
            // Command targets are routed to the command object rather than to a frame.
            if (dropobj is ACommand) MainFrm.CmdObj.GenericDrop((ACommand) dropobj, retval);
        }

        internal override void GenericDrop(XMLNode node, IDVariant draginfo) {
            // Fixed "." decimal and "," group separators let par4/par5 parse independently of the
            // server culture; for example, "12.5" always reads as 12.5.
            System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
            provider.CurrencyDecimalSeparator = ".";
            provider.CurrencyGroupSeparator = ",";
            provider.NumberDecimalSeparator = ".";
            provider.NumberGroupSeparator = ",";
            double mouseX = double.Parse(node.GetAttribute("par4"), provider);
            double mouseY = double.Parse(node.GetAttribute("par5"), provider);
            int detail = int.Parse(node.GetAttribute("par1"));
            int clientX = int.Parse(node.GetAttribute("par2"));
            int clientY = int.Parse(node.GetAttribute("par3"));
            string ObjId = node.GetAttribute("oid");
            // The page is found the same way as in GenericDrag, but from the target id; -1 when no
            // tab prefix matches.
            int pageIdx = -1;
            for (int i = 1; i < ItemList.Length; i++) {
                ATab item = ItemList[i];
                if (ObjId.StartsWith(item.GetRD3Ident())) {
                    pageIdx = item.Content.Index;
                    break;
                }
            }
            MainFrm.DTTObj.SetRequestName("Generic Drop", "Tabbed " + Code + " Generic Drop", 50);
            MainFrm.DTTObj.AddMsg(3, iGuid, 210, "TabbedView.OnGenericDrop", "TabbedView " + Parent.Frames[FrIndex].Caption + ": firing event OnGenericDrop");
            IDVariant retval = new IDVariant();
            Parent.OnGenericDrop(this, draginfo, retval, new IDVariant((long) detail), new IDVariant(mouseX), new IDVariant(mouseY), new IDVariant((long) clientX), new IDVariant((long) clientY), new IDVariant((long) pageIdx));
        }

        /// <summary>
        /// A changed badge flags the strip and the tab's bit 5; equal values are ignored.
        /// </summary>
        public void SetItemBadge(int FrIndex, string NewBadge) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    if (!ItemList[i].Badge.Equals(NewBadge)) {
                        ItemList[i].Badge = NewBadge;
                        set_RDCaption(true);
                        ItemList[i].RD3Change(5);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns "" when no page has this frame index.
        /// </summary>
        public string GetItemBadge(int FrIndex) {
            for (int i = 1; i < ItemList.Length; i++) {
                if (ItemList[i].Content.Index == FrIndex) {
                    return ItemList[i].Badge;
                }
            }
            return "";
        }

        /// <summary>
        /// Flags bit 2 only when the value changes, so repeated calls send nothing new.
        /// </summary>
        public void set_HideTabs(bool hidden) {
            if (HiddenTabs != hidden) {
                HiddenTabs = hidden;
                RD3Change(2);
            }
        }

        public bool HideTabs() {
            return HiddenTabs;
        }
    }
}
