/*
 * Edits and maintains an IDPanel's layout, sorting, redraw state and data summaries, and forwards
 * record and lock operations to the panel's first query. The Resize entry point records the size
 * delta since the last call, lets ResizeForm and ResizeList move or stretch the fields, recomputes
 * layout and groups, and then stores the new bounds; both helpers switch PanelMode, so Resize
 * saves and restores it. ResetRD takes a snapshot of the active row, status and row-selector
 * flags, and RD and RenderDifference compare the live state against that snapshot to decide what
 * to redraw. GetFieldAggregate builds sum, average, variance, deviation, minimum, maximum and
 * range from the list that GetFieldValues collects from the data object, the in-memory table or
 * the recordset.
 */
using System;
using System.Collections;
using com.obrivia.doc;

namespace com.obrivia.ids {
    public sealed partial class IDPanel : WebFrame {
        /// <summary>
        /// Moves a field to a new place in the tab-order array of the mode given by PanMode (0 uses
        /// ListTabOrder, otherwise FormTabOrder) by shifting the entries in between one slot.
        /// Example: order [A,B,C,D], moving A (idx 0) before D (bidx 3) shifts B and C left to give
        /// [B,C,C,D], then bidx becomes 2 and A lands there: [B,C,A,D].
        /// </summary>
        public void MoveField(int FldIndex, int BeforeFieldIndex, int PanMode) {
            if (IsAdvTabOrderEnabled()) {
                int idx = GetFieldIdxTabOrder(FldIndex, PanMode);
                int bidx;
                // A BeforeFieldIndex of -1 makes the last index of the chosen order array the
                // target position.
                if (BeforeFieldIndex == -1) {
                    bidx = (((PanMode == 0) ? ListTabOrder.Length : FormTabOrder.Length) - 1);
                } else {
                    bidx = GetFieldIdxTabOrder(BeforeFieldIndex, PanMode);
                }

                // If the field already sits at the target or just before it, moving it would not
                // change the order, so the method returns without marking anything changed.
                if ((idx == bidx) || (idx == (bidx - 1))) {
                    return;
                }

                Fields[ListTabOrder[idx]].UserChangedField = true;
                Fields[ListTabOrder[bidx]].UserChangedField = true;
                // Moving toward the front: entries from bidx to idx-1 each move one slot right,
                // which frees bidx for the moved field.
                if (idx > bidx) {
                    //shift succ
                    for (int j = idx - 1; j >= bidx; j--) {
                        if (PanMode == 0) {
                            ListTabOrder[j + 1] = ListTabOrder[j];
                            Fields[ListTabOrder[j + 1]].UserChangedField = true;
                        } else {
                            FormTabOrder[j + 1] = FormTabOrder[j];
                        }
                    }
                } else {
                    //shift predc
                    for (int j = idx + 1; j < bidx; j++) {
                        if (PanMode == 0) {
                            ListTabOrder[j - 1] = ListTabOrder[j];
                            Fields[ListTabOrder[j - 1]].UserChangedField = true;
                        } else {
                            FormTabOrder[j - 1] = FormTabOrder[j];
                        }
                    }
                    bidx--;
                }

                if (PanMode == 0) {
                    ListTabOrder[bidx] = FldIndex;
                } else {
                    FormTabOrder[bidx] = FldIndex;
                }

                // Layout is recalculated after the move and the panel is flagged for redraw, so
                // the new order takes effect on the next render.
                CalcLayout();
                set_RD(true);
            } else {
                // Without advanced tab order the move is refused, and only a diagnostic message is
                // logged when a main frame exists.
                if (MainFrm != null) {
                    MainFrm.DTTObj.AddMsg(1, iGuid, 196, "IDPanel.MoveField", "Panel " + GetDTTCaption() + ": before moving fields you must enable advanced tab order!");
                }
            }
        }

        public void SetFieldActivator(int FldIndex, int ActW) {
            SetFieldActivator(FldIndex, ActW, null);
        }

        /// <summary>
        /// Each property records a change only when its value actually differs, so calling this
        /// again with the same values produces no redraw work.
        /// </summary>
        public void SetFieldActivator(int FldIndex, int ActW, string ActImg) {
            if (Fields[FldIndex].ActImg != ActImg) {
                Fields[FldIndex].ActImg = ActImg;
                Fields[FldIndex].RD3Change(43);
            }
            if (Fields[FldIndex].ActWidth != ActW) {
                Fields[FldIndex].ActWidth = ActW;
                Fields[FldIndex].RD3Change(42);
            }
        }

        /// <summary>
        /// The ten values are packed in the fixed order LX, LY, FX, FY, LW, LH, LC, FW, FH, FC. Any
        /// code that reads PosDimPerc depends on this order.
        /// </summary>
        public void SetFieldPercPosDim(int FldIndex, int LX, int LY, int FX, int FY, int LW, int LH, int LC, int FW, int FH, int FC) {
            Fields[FldIndex].PosDimPerc = (new int[]{LX,LY,FX,FY,LW,LH,LC,FW,FH,FC});
        }

        /// <summary>
        /// Acknowledges the warnings on the active row for every field, then passes the
        /// acknowledgement on to the bound document when there is one.
        /// </summary>
        public void AcknowledgeWarnings() {
            IDDocument doc = GetDocument();
            if ((Status() == 3) || (doc != null)) {
                // ValidatingRow is switched to the active row while the flags are set, then put
                // back, so the caller's validation row is left unchanged.
                int a = ValidatingRow;
                ValidatingRow = AttR;
                for (int i = 0; i < Fields.Length; i++) {
                    Fields[i].bValues(AttR).SetAck(true);
                }
                ValidatingRow = a;
            }
            if (doc != null) {
                doc.AcknowledgeWarnings();
            }
        }

        /// <summary>
        /// Returns the column number encoded in the focused element name as the digits between "C"
        /// and "R". Example: "P1C4R2" gives cidx 2, ridx 4 and Substring(3, 1) = "4". The result is
        /// -1 when the panel has no focus, when either letter is missing or at position 0, or when
        /// the text between them is not an integer.
        /// </summary>
        public int FocusedColumn() {
            int idx = -1;
            if (HasFocus()) {
                int ridx = ((string)Parent.ActiveElement).IndexOf("R");
                int cidx = ((string)Parent.ActiveElement).IndexOf("C");
                if ((ridx > 0) && (cidx > 0)) {
                    try {
                        idx = Int32.Parse(((string)Parent.ActiveElement).Substring(cidx + 1, ridx - (cidx + 1)));
                    } catch (System.FormatException) {
                    }
                }
            }
            return (idx);
        }

        /// <summary>
        /// Builds the sort description from SortingList in list order. It includes only fields with
        /// a non-zero SortMode and IdxPanel 0, and appends " desc" when SortMode is negative.
        /// Example: A with SortMode 1 and B with SortMode -1 give "A, B desc"; an empty list gives
        /// "".
        /// </summary>
        public string SortingListStr() {
            System.Text.StringBuilder strbuffer = new System.Text.StringBuilder();
            IEnumerator i = SortingList.GetEnumerator();
            while (i.MoveNext()) {
                PField fld = (PField)i.Current;
                if (fld.SortMode != 0 && fld.IdxPanel == 0) {
                    if (strbuffer.Length > 0) {
                        strbuffer.Append(", ");
                    }
                    strbuffer.Append(fld.Code + (fld.SortMode > 0 ? "" : " desc"));
                }
            }
            return (strbuffer.ToString());
        }

        /// <summary>
        /// Replaces the whole sort list from a string of tokens, each holding a field code with an
        /// optional " asc" or " desc" suffix (case-insensitive). Example: "NAME DESC" trims to
        /// "NAME" and sorts descending. A token with no suffix sorts ascending, and a code that
        /// matches no master field is skipped.
        /// </summary>
        public void set_SortingListStr(string NewValue) {
            StringTokenizer strTokenizer = new StringTokenizer();
            strTokenizer.setString(new IDVariant(NewValue));
            // The existing sort list is cleared first, so only the fields named in the new string
            // stay sorted.
            ResetSortList();
            while (strTokenizer.hasNext()) {
                string sf = strTokenizer.next().stringValue();
                bool doasc = true;
                if (sf.Length >= 4 && String.Compare(sf.Substring(sf.Length - 4, 4), " asc", true) == 0) {
                    doasc = true;
                    sf = sf.Substring(0, sf.Length - 4);
                }
                if (sf.Length >= 5 && String.Compare(sf.Substring(sf.Length - 5, 5), " desc", true) == 0) {
                    doasc = false;
                    sf = sf.Substring(0, sf.Length - 5);
                }
                // The code comparison below is exact and case-sensitive, so the token is trimmed
                // on both sides first to drop spacing around separators.
                sf = IDL.Trim(new IDVariant(sf), true, true).stringValue();
                for (int j = 0; j < MasterFields.Length; j++) {
                    if (MasterFields[j].Code.Equals(sf)) {
                        int idx = MasterFields[j].Index;
                        // A master field with SortFld set sorts through that field index instead
                        // of its own.
                        if (MasterFields[j].SortFld != -1) {
                            idx = MasterFields[j].SortFld;
                        }
                        AddToSortList(idx, doasc);
                        break;
                    }
                }
            }
            EnableSorting();
        }

        /// <summary>
        /// Takes the current row, status, field state and row-selector flags as the baseline that
        /// RD and RenderDifference later compare against.
        /// </summary>
        public override void ResetRD() {
            base.ResetRD();
            RDRow = AttR;
            RDStatus = iStatus;
            for (int j = 0; j < Fields.Length; j++) {
                Fields[j].ResetRD();
            }
            for (int k = 0; k < RDRowSel.Length; k++) {
                RDRowSel[k] = false;
            }
            RDScrollbar = false;
            RDScrolltips = false;
        }

        /// <summary>
        /// Reports whether the panel needs a redraw. A status change counts only when the old or
        /// the new status is 1, and the result is always false while the panel is not exposed.
        /// </summary>
        public override bool RD() {
            bool b = false;
            if (iStatus != RDStatus) {
                if ((iStatus == 1) || (RDStatus == 1)) {
                    b = true;
                }
            }
            return ((iRD || b) && Exposed());
        }

        /// <summary>
        /// Sends only what changed since the last ResetRD: the active-row switch, each field in tab
        /// order, the row selectors that were flagged and the scrollbar.
        /// </summary>
        public override void RenderDifference(WebEntryPoint w) {
            int j;
            int cv = 0;
            if (!Exposed() || (!Visible || Collapsed)) {
                return;
            }
            // When the active row moved, the values of both the old and the new row are flagged on
            // every field so both repaint, and the client is told the new active row.
            if (RDRow != AttR) {
                for (j = 0; j < Fields.Length; j++) {
                    Fields[j].bValues(RDRow).RDField = true;
                    Fields[j].bValues(AttR).RDField = true;
                }
                set_RDCaption(true);
                if (Queries[0].IsDO) {
                    SetRDRowSel(RDRow, true);
                }
                MainFrm.Out.Write("UpdateActRow(" + FrIndex + "," + AttR + ");");
            }
            // Fields are drawn in tab order. Counted columns (flag 65536 and present) beyond the
            // first iFixedCols take the scrolled LastLeftOffs. Example: with iFixedCols 2, the
            // third counted column is drawn with LastLeftOffs and the first two with 0.
            for (j = 0; j < Fields.Length; j++) {
                LeftOffs = 0;
                int idx = GetTabOrderFieldIdx(j, PanelMode);
                if (((Fields[idx].Flags & 65536) != 0) && Fields[idx].IsPresent()) {
                    cv++;
                    if (cv > iFixedCols) {
                        LeftOffs = LastLeftOffs;
                    }
                }
                Fields[idx].RenderDifference(w, Parent);
            }
            // LeftOffs is reset so that later rendering does not inherit the scroll offset of the
            // last column.
            LeftOffs = 0;
            if (ShowRowSelector && PanelMode == 0) {
                for (j = 0; j < Fields.Length; j++) {
                    // Selectors are drawn through the first field that is a present list column.
                    // The break stops the loop after that field, so each row's selector is sent
                    // once.
                    if (((Fields[j].Flags & 65536) != 0) && Fields[j].IsPresent()) {
                        for (int r = 0; r < RDRowSel.Length; r++) {
                            if (RDRowSel[r]) {
                                // The result buffer is cleared before each selector so each render
                                // command carries only that row's markup.
                                w.ResBuf.Length = 0;
                                if (ShowMultipleSel()) {
                                    Fields[j].RenderSelCheck(w, Parent, AttR, r);
                                    w.SendRenderCmd("CHK" + FrIndex + "R" + r, "b");
                                } else {
                                    Fields[j].RenderSelector(w, Parent, AttR, r);
                                    w.SendRenderCmd("S" + FrIndex + "R" + r, "b");
                                }
                            }
                        }
                        break;
                    }
                }
            }
            if (RDScrollbar) {
                MainFrm.Out.Write(UpdateScrollbar(RDScrolltips));
            }
        }

        /// <summary>
        /// Flags one row (r) or, with r = -1, every row for a selector redraw. Indexes past
        /// RDRowSel are ignored. Setting a flag also records change 8 on the matching value of
        /// field 0.
        /// </summary>
        public void SetRDRowSel(int r, bool b) {
            // Form mode without RD3 and a panel without fields have no row selectors to track, so
            // nothing is flagged.
            if ((PanelMode == 1 && !MainFrm.ParamsObj().UseRD3) || (Fields.Length == 0)) {
                return;
            }
            int fromr;
            int tor;
            if (r == -1) {
                fromr = 0;
                tor = RDRowSel.Length - 1;
            } else {
                fromr = r;
                tor = r;
            }
            for (int k = fromr; k <= tor; k++) {
                if (k < RDRowSel.Length) {
                    RDRowSel[k] = b;
                    if (b) {
                        Fields[0].Values[k].RD3Change(8);
                    }
                }
            }
        }

        //resize when panel is shrinked you don't specify shrink amounts like
        //you do for fields. A panel must shrink as much as possible.
        public override void Resize(int NewWidth, int NewHeight) {
            bool bRD3 = MainFrm.ParamsObj().UseRD3;
            int oldmode = PanelMode;
            int oldNumRows = NumRows;
            Rect BoundR = GetBoundRect();
            // On the first call there is no previous size, so the current bounds become the
            // baseline and this call adds the delta from them.
            if (LastResizeWidth == 0) {
                LastResizeWidth = BoundR.Width;
                LastResizeHeight = BoundR.Height;
            }
            // Without RD3, room is reserved for the page tabs: 4 in width and 20 in height for
            // each tab line. Example: 7 pages at 3 per line give 7 / 3 = 2 in integer division, so
            // 40.
            int PageTabForm = 0;
            int PageTabList = 0;
            if (!bRD3 && Pages.Length > 0) {
                PageTabForm = 4;
                PageTabList = 20;
                if (NumPagPerLine > 0 && Pages.Length > NumPagPerLine) {
                    PageTabList = (int)(Pages.Length / NumPagPerLine * 20);
                }
            }
            if ((Flags & 262144) != 0) { //resizable form
                // Both helpers receive the change since the previous call as the offset and the
                // new size minus the tab room as the maximum.
                ResizeForm(NewWidth - LastResizeWidth, NewHeight - LastResizeHeight, NewWidth - PageTabForm, NewHeight - PageTabList);
            }
            if ((Flags & 524288) != 0) { // resizable list
                ResizeList(NewWidth - LastResizeWidth, NewHeight - LastResizeHeight, NewWidth - PageTabForm, NewHeight - PageTabList);
            }
            // ResizeForm and ResizeList each force their own PanelMode, so the mode the panel had
            // on entry is restored before layout is recalculated.
            PanelMode = oldmode;
            CalcLayout();
            for (int v = 0; v < Groups.Length; v++) {
                Groups[v].Resize();
            }
            // When the number of visible rows changed, scroll tips are rebuilt and a zero scroll
            // reloads the rows into the new row count.
            if (NumRows != oldNumRows) {
                RefreshScrollTips();
                ScrollRecBy(0, MainFrm);
            }
            // The bounds are the ones measured on entry plus the size change. The new size is
            // stored as the baseline for the next call, and the panel is flagged for redraw.
            BoundRect = BoundR;
            BoundRect.Width += (NewWidth - LastResizeWidth);
            BoundRect.Height += (NewHeight - LastResizeHeight);
            LastResizeHeight = NewHeight;
            LastResizeWidth = NewWidth;
            set_RD(true);
        }

        /// <summary>
        /// Applies a size change to the form layout and then pulls the fields in further if the
        /// form still exceeds MaxWidth or MaxHeight. GetBoundRect(true) is read after PanelMode is
        /// set to 1.
        /// </summary>
        public void ResizeForm(int ox, int oy, int MaxWidth, int MaxHeight) {
            PanelMode = 1;
            Rect r = GetBoundRect(true);
            // past_dox and past_doy hold how far the content already exceeds the previous size,
            // clamped at 0. Growth uses up this overflow first. Example: content 520 wide,
            // previous size 500 and a growth of 30 give past_dox 20, so the fields grow by only
            // 10.
            int past_dox = r.Width - LastResizeWidth;
            int past_doy = r.Height - LastResizeHeight;
            if (past_dox < 0) {
                past_dox = 0;
            }
            if (past_doy < 0) {
                past_doy = 0;
            }
            if (ox > 0 && past_dox > 0) {
                ox -= past_dox;
                if (ox < 0) {
                    ox = 0;
                }
            }
            if (oy > 0 && past_doy > 0) {
                oy -= past_doy;
                if (oy < 0) {
                    oy = 0;
                }
            }
            int j;
            if (ox != 0 || oy != 0) {
                for (j = 0; j < Fields.Length; j++) {
                    Fields[j].Resize(ox, oy, 1);
                }
            }
            int prev_sx = past_dox;
            int prev_sy = past_doy;
            // After the first pass the bounds are measured again. On a shrink, any overflow beyond
            // the earlier overflow is passed to the fields as a second resize. Example: ox -50,
            // new width 480, MaxWidth 450 and prev_sx 0 give sx 30.
            r = GetBoundRect(true);
            int dox = r.Width - MaxWidth;
            int doy = r.Height - MaxHeight;
            int sx = 0;
            if (ox < 0 && dox > prev_sx) {
                sx = dox - prev_sx;
            }
            int sy = 0;
            if (oy < 0 && doy > prev_sy) {
                sy = doy - prev_sy;
            }
            if (sx > 0 || sy > 0) {
                for (j = 0; j < Fields.Length; j++) {
                    Fields[j].Resize(sx, sy, 1);
                }
            }
        }

        /// <summary>
        /// Applies a size change to the list layout: vertical changes snap to whole rows, and
        /// horizontal changes either move the list or stretch its columns, as set by
        /// HListResizeMode and VListResizeMode. PanelPage is saved because stretching changes it.
        /// </summary>
        public void ResizeList(int ox, int oy, int MaxWidth, int MaxHeight) {
            PanelMode = 0;
            int oldmode = PanelPage;
            Rect r = GetBoundRect(true);
            // The remainder kept back by the previous call is added here, so vertical changes
            // smaller than one row pile up until they fill a whole row.
            oy += LastDeltaY;
            LastDeltaY = 0;
            int past_dox = r.Width - LastResizeWidth;
            int past_doy = r.Height - LastResizeHeight;
            if (past_dox < 0) {
                past_dox = 0;
            }
            if (past_doy < 0) {
                past_doy = 0;
            }
            if (ox > 0 && past_dox > 0) {
                ox -= past_dox;
                if (ox < 0) {
                    ox = 0;
                }
            }
            if (oy > 0 && past_doy > 0) {
                oy -= past_doy;
                if (oy < 0) {
                    oy = 0;
                }
            }
            // The row pitch is MaxHRow + OffsetRow(). Growth keeps the remainder: with pitch 20,
            // oy 45 becomes 40 and LastDeltaY 5. Shrinking rounds down to the next whole row: oy
            // -45 gives 45 % 20 = 5, LastDeltaY 15 and oy -60, and the next call adds the 15 back.
            if (MaxHRow > 0) {
                if (oy > 0) {
                    LastDeltaY = oy % (MaxHRow + OffsetRow());
                    oy -= LastDeltaY; // oy is an integer multiple of the rows
                }
                if (oy < 0) {
                    LastDeltaY = -oy % (MaxHRow + OffsetRow());
                    LastDeltaY = (MaxHRow + OffsetRow()) - LastDeltaY;
                    oy -= LastDeltaY;
                }
            }
            // With flag 131072 and no fixed columns, the allowed maximum width is raised by 18
            // before the overflow check at the end.
            if (((Flags & 131072) != 0) && (FixedCols() == 0)) {
                MaxWidth += 18;
            }
            // i is the horizontal amount later passed to every field. Stretching lowers it by any
            // width that no column could take.
            int i = ox;
            if (ox != 0) {
                if (HListResizeMode == 2) { //move
                    ListLeft += ox;
                    RD3Change(19);
                }
                // Stretch mode first finds the page whose list columns (flags 131072 and 65536)
                // add up to the greatest width. That page becomes PanelPage and is the one the
                // width is spread over.
                if (HListResizeMode == 3) { //stretch last column
                    int w = ox;
                    ListWidth += w;
                    RD3Change(21);
                    int k;
                    int stp = -1;
                    int mp = -1;
                    int mx = 0;
                    for (k = 0; k < Pages.Length; k++) {
                        int cx = 0;
                        for (int l = 0; l < Fields.Length; l++) {
                            if (Fields[l].Page == k && ((Fields[l].Flags & 131072) != 0 && (Fields[l].Flags & 65536) != 0)) {
                                cx += Fields[l].ListWidth;
                            }
                        }
                        if (cx > mx) {
                            mp = k;
                            PanelPage = k;
                            mx = cx;
                        }
                    }
                    i = w;
                    bool change = true;
                    // The width is spread one unit at a time, in turn, across the fields that
                    // CanResizeList accepts. The turn starts at LastColumnStretched so repeated
                    // resizes do not always widen the same column. The loop ends when w reaches 0
                    // or a full pass changes nothing.
                    while (w != 0 && change != false) {
                        change = false;
                        for (k = 0; k < Fields.Length; k++) {
                            int j = (k + LastColumnStretched) % Fields.Length;
                            PField F = Fields[j];
                            if (F.CanResizeList(w, mp)) {
                                change = true;
                                stp = j;
                                if (w > 0) {
                                    F.ListWidth++;
                                    F.RD3Change(21);
                                    w--;
                                } else {
                                    F.ListWidth--;
                                    F.RD3Change(21);
                                    w++;
                                }
                            }
                            if (w == 0) {
                                break;
                            }
                        }
                    }
                    // The next stretch starts at the field after the last one changed. The modulo
                    // above keeps that index in range.
                    if (stp > -1) {
                        LastColumnStretched = (stp + 1);
                    }
                    // Width that no column could take is removed from ListWidth and from i, so the
                    // list does not grow past its columns.
                    if (!change) {
                        i -= w;
                        ListWidth -= w;
                        RD3Change(21);
                    }
                    // fix adds up the list columns with Page -1, which appear with every page.
                    // Each other page then closes the gap between ListWidth and its own columns
                    // plus fix.
                    int fix = 0;
                    for (k = 0; k < Fields.Length; k++) {
                        if (Fields[k].Page == -1 && ((Fields[k].Flags & 131072) != 0 &&
                                 (Fields[k].Flags & 65536) != 0)) {
                            fix += Fields[k].ListWidth;
                        }
                    }
                    for (k = 0; k < Pages.Length; k++) {
                        if (k != mp) {
                            int cx = 0;
                            for (int l = 0; l < Fields.Length; l++) {
                                if (Fields[l].Page == k && ((Fields[l].Flags & 131072) != 0 &&
                                        (Fields[l].Flags & 65536) != 0)) {
                                    cx += Fields[l].ListWidth;
                                }
                            }
                            // Example: ListWidth 600, fix 100 and page columns of 450 give w = 50,
                            // which is spread over that page's fields in the same unit-by-unit
                            // way.
                            w = ListWidth - (cx + fix);
                            while (w != 0 && change != false) {
                                change = false;
                                for (int j = 0; j < Fields.Length; j++) {
                                    PField F = Fields[j];
                                    if (F.Page == k) {
                                        if (F.CanResizeList(w, k)) {
                                            change = true;
                                            if (w > 0) {
                                                F.ListWidth++;
                                                F.RD3Change(21);
                                                w--;
                                            } else {
                                                F.ListWidth--;
                                                F.RD3Change(21);
                                                w++;
                                            }
                                        }
                                        if (w == 0) {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (oy != 0) {
                if (VListResizeMode == 2) { //move
                    // Move mode shifts the list and each of its list columns down by oy, so they
                    // keep their positions relative to each other.
                    ListTop += oy;
                    for (int k = 0; k < Fields.Length; k++) {
                        if ((Fields[k].Flags & 131072) != 0 && (Fields[k].Flags & 65536) != 0) {
                            Fields[k].ListTop += oy;
                        }
                    }
                    RD3Change(20);
                }
                if (VListResizeMode == 3) { //stretch
                    ListHeight += oy;
                    RD3Change(22);
                }
            }
            // Every field then receives the horizontal amount actually used and the row-snapped
            // vertical amount in list mode (0), before layout is recalculated.
            if (i != 0 || oy != 0) {
                for (int n = 0; n < Fields.Length; n++) {
                    Fields[n].Resize(i, oy, 0);
                }
            }
            CalcLayout();
            int prev_sx = past_dox;
            int prev_sy = past_doy;
            // Same overflow check as in ResizeForm, against the list bounds and the maximum that
            // may have been widened by 18.
            r = GetBoundRect(true);
            int dox = r.Width - MaxWidth;
            int doy = r.Height - MaxHeight;
            int sx = 0;
            if (ox < 0 && dox > prev_sx) {
                sx = dox - prev_sx;
            }
            int sy = 0;
            if (oy < 0 && doy > prev_sy) {
                sy = doy - prev_sy;
            }
            if (sx > 0 || sy > 0) {
                for (int n = 0; n < Fields.Length; n++) {
                    Fields[n].Resize(sx, sy, 0);
                }
            }
            // PanelPage was changed by the stretch search above, so it is restored to the page
            // shown before the resize.
            PanelPage = oldmode;
        }

        public IDVariant GetFieldSum(int FldIdx) {
            return (GetFieldAggregate(FldIdx, 1));
        }

        /// <summary>
        /// Function 1 sums, 2 averages, 3 gives the population variance, 4 the standard deviation,
        /// 5 the minimum, 6 the maximum and 7 the range. An empty value list or an unknown code
        /// returns an empty IDVariant.
        /// </summary>
        public IDVariant GetFieldAggregate(int FldIdx, int Function) {
            ArrayList vals = GetFieldValues(FldIdx);
            if (vals.Count == 0) {
                return (new IDVariant());
            }
            IDVariant ai;
            IDVariant avg;
            IDVariant a = new IDVariant();
            switch (Function) {
                case 1: { //sum
                    IEnumerator i = vals.GetEnumerator();
                    while (i.MoveNext()) {
                        a = IDL.Add(a, (IDVariant)i.Current);
                    }
                    break;
                }
                case 2: { //average
                    // The average calls this method again for the sum, so the values are collected
                    // a second time.
                    a = IDL.Div(GetFieldAggregate(FldIdx, 1), new IDVariant((long)vals.Count));
                    break;
                }
                case 3: { //var
                    avg = GetFieldAggregate(FldIdx, 2);
                    IEnumerator i = vals.GetEnumerator();
                    while (i.MoveNext()) {
                        ai = (IDVariant)i.Current;
                        // The variance divides by the count, not count-1. Example: values 2, 4 and
                        // 6 have average 4 and squared deviations 4, 0 and 4, so 8 / 3.
                        a = IDL.Add(a, IDL.Pow(IDL.Sub(ai, avg), new IDVariant(2L)));
                    }
                    a = IDL.Div(a, new IDVariant((long)vals.Count));
                    break;
                }
                case 4: { //stddev
                    a = IDL.Sqrt(GetFieldAggregate(FldIdx, 3));
                    break;
                }
                case 5: { //minimum
                    // Minimum and maximum work in doubles, starting from the largest and the most
                    // negative double, so any value replaces the starting value.
                    a = new IDVariant(Double.MaxValue);
                    IEnumerator i = vals.GetEnumerator();
                    while (i.MoveNext()) {
                        ai = (IDVariant)i.Current;
                        a = new IDVariant(Math.Min(a.dblValue(), ai.dblValue()));
                    }
                    break;
                }
                case 6: { //maximum
                    a = new IDVariant(Double.MinValue);
                    IEnumerator i = vals.GetEnumerator();
                    while (i.MoveNext()) {
                        ai = (IDVariant)i.Current;
                        a = new IDVariant(Math.Max(a.dblValue(), ai.dblValue()));
                    }
                    break;
                }
                case 7: { //range = maximum - minimum
                    a = IDL.Sub(GetFieldAggregate(FldIdx, 6), GetFieldAggregate(FldIdx, 5));
                    break;
                }
            }
            return (a);
        }

        /// <summary>
        /// Collects the non-empty values of one field across all records, but only for fields with
        /// IdxPanel 0 and data type class 1, and only in QBE or update status. Otherwise it returns
        /// an empty list.
        /// </summary>
        public ArrayList GetFieldValues(int FldIdx) {
            ArrayList retValue = new ArrayList();
            try {
                if ((Fields[FldIdx].IdxPanel == 0) && (Glb.ClassDT(Fields[FldIdx].DataType) == 1)) {
                    if ((Status() == (int)Glb.PS_QBE) || (Status() == (int)Glb.PS_UPDATE)) {
                        int rc = 0;
                        IDDocument idoc;
                        int imdbidx = Queries[0].IMDBDataSource;
                        // limit is the zero-based first record shown in the panel. In update
                        // status, records limit to limit+NumRows-1 are skipped in the source and
                        // taken from the panel rows instead, so unsaved edits count. Example:
                        // AttRecNumber 11 and NumRows 10 skip records 10 to 19.
                        int limit = (Queries[0].GetAttRecNumber() - 1);
                        //data object support
                        if (Queries[0].IsDO) {
                            int DOIdx = Fields[FldIdx].GetDOIdx(null);
                            // A data object with no collection has a single document. It supplies
                            // a value only in QBE status.
                            if (Queries[0].IDColl == null) {
                                IDDocument doc = GetDocument();
                                if (doc != null) {
                                    if (Status() == (int)Glb.PS_QBE) {
                                        IDVariant v = (IDVariant)doc.GetPropByIndex(DOIdx);
                                        if (v.Type != 0) {
                                            retValue.Add((object)(v));
                                        }
                                    }
                                }
                            } else {
                                // The collection is read with UIMode on and switched off again
                                // after the loop.
                                Queries[0].IDColl.set_UIMode(true);
                                Queries[0].IDColl.MoveFirst();
                                while (!Queries[0].IDColl.IsEof()) {
                                    bool skipit = (Status() == (int)Glb.PS_UPDATE) && ((rc >= limit) &&
                                        (rc < (limit + NumRows)));
                                    if (!skipit) {
                                        idoc = Queries[0].IDColl.GetAt();
                                        IDVariant v = (IDVariant)idoc.GetPropByIndex(DOIdx);
                                        if (v.Type != 0) {
                                            retValue.Add((object)(v));
                                        }
                                    }
                                    Queries[0].IDColl.MoveNext();
                                    rc++;
                                }
                                Queries[0].IDColl.set_UIMode(false);
                            }
                        } else {
                            if (imdbidx > -1) {
                                int FSQLIdx = Fields[FldIdx].GetIMDBIdx();
                                IMDB.TblMoveFirst(imdbidx, 10);
                                while (!IMDB.Eof(imdbidx, 10)) {
                                    bool skipit = (Status() == (int)Glb.PS_UPDATE) && ((rc >= limit) && (rc < (limit + NumRows)));
                                    if (!skipit) {
                                        IDVariant v = (IDVariant)IMDB.Value(imdbidx, FSQLIdx, 10);
                                        if (v.Type != 0) {
                                            retValue.Add((object)(v));
                                        }
                                    }
                                    IMDB.TblMoveNext(imdbidx, 10);
                                    rc++;
                                }
                            } else {
                                int FSQLIdx = Fields[FldIdx].GetRSIdx(Queries[0].RS);
                                int leftValues = 0;
                                // The current recordset row is saved and restored after the full
                                // scan, so the scan does not move the panel's position.
                                if (Queries[0].RS.getRow() > 0) {
                                    leftValues = Queries[0].RS.getRow();
                                    Queries[0].RS.MoveFirst();
                                }
                                while (!Queries[0].RS.EOF()) {
                                    bool skipit = (Status() == (int)Glb.PS_UPDATE) && ((rc >= limit) && (rc < (limit + NumRows)));
                                    if (!skipit) {
                                        IDVariant v = (IDVariant)Queries[0].RS.Get(FSQLIdx);
                                        if (v.Type != 0) {
                                            retValue.Add((object)(v));
                                        }
                                    }
                                    Queries[0].RS.MoveNext();
                                    rc++;
                                }
                                if (leftValues > 0) {
                                    Queries[0].RS.absolute(leftValues);
                                }
                            }
                        }
                        // Adds the values the panel currently holds in each of its rows, which
                        // stand in for the records skipped above.
                        if (Status() == (int)Glb.PS_UPDATE) {
                            for (int j = 0; j < NumRows; j++) {
                                IDVariant v = (IDVariant)Fields[FldIdx].bValues(j).Value;
                                if (v.Type != 0) {
                                    retValue.Add((object)(v));
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // Any failure is logged and an empty list is returned, so aggregates then yield an
                // empty result instead of raising an error.
                MainFrm.DTTObj.AddException(iGuid, "Panel.GetFieldValues", "Can't get Field Value (" + FldIdx + ")", e);
                retValue = new ArrayList();
            }
            return (retValue);
        }

        public string GetWebStyleColor() {
            string s;
            // A gradient is used when the browser class is not 2 and a gradient colour is set (not
            // -1). Otherwise a plain background colour is used, with opacity added below 100 on
            // browsers other than class 2.
            if ((MainFrm.BrowserClass != 2) && (BackGradColor() != -1)) {
                s = Glb.GetWebGradient(BackColor(), BackGradColor(), BackGradDir());
            } else {
                s = "background-color:" + Glb.GetWebColor(BackColor());
                if (MainFrm.BrowserClass != 2 && Opacity() < 100) {
                    s += ";" + Glb.GetWebOpacity(Opacity());
                }
            }
            return (s);
        }

        /// <summary>
        /// Returns "" for an index outside 0..UFields()-1 instead of raising an error.
        /// GetFieldDBCode follows the same rule.
        /// </summary>
        public string GetFieldCode(int FldIdx) {
            if (FldIdx >= 0 && FldIdx < UFields()) {
                return (bFields(FldIdx).Code);
            } else {
                return ("");
            }
        }

        public string GetFieldDBCode(int FldIdx) {
            if (FldIdx >= 0 && FldIdx < UFields()) {
                return (bFields(FldIdx).Expr);
            } else {
                return ("");
            }
        }

        /// <summary>
        /// A field with IdxPanel -1 has no row values, so bit 1 of its flags decides. Other fields
        /// are checked on the given row, and an out-of-range index gives false.
        /// </summary>
        public bool GetFieldEnabled(int FldIdx, int RowNum) {
            if (FldIdx >= 0 && FldIdx < UFields()) {
                PField F = bFields(FldIdx);
                if (F.IdxPanel == -1) {
                    return (!((F.Flags & 1) == 0));
                } else {
                    return (F.IsEnabled(RowNum));
                }
            } else {
                return (false);
            }
        }

        /// <summary>
        /// The primary-key state is bit 2048 of the field flags. An out-of-range index gives false.
        /// </summary>
        public bool GetFieldPK(int FldIdx) {
            if (FldIdx >= 0 && FldIdx < UFields()) {
                PField F = bFields(FldIdx);
                return (!((F.Flags & 2048) == 0));
            } else {
                return (false);
            }
        }

        public void GotoAbsolute(int r) {
            Queries[0].GotoAbsolute(r);
        }

        public void GotoNext() {
            Queries[0].GotoNext();
        }

        public void GotoFirst() {
            Queries[0].GotoFirst();
        }

        public void GotoLast() {
            Queries[0].GotoLast();
        }

        public bool RSEOF() {
            return (Queries[0].RSEOF());
        }

        /// <summary>
        /// Resets each field's RSIdx to -1 and then scrolls to record 0 to reload the panel.
        /// </summary>
        public void RefreshFields() {
            for (int j = 0; j < Fields.Length; j++) {
                Fields[j].RSIdx = -1;
            }
            ScrollRecTo(0, MainFrm);
        }

        /// <summary>
        /// The first query's collection decides if there is one, then its document, and otherwise
        /// update status counts as modified. If these report no change, panels in sub-frames are
        /// checked recursively and the first modified one ends the search.
        /// </summary>
        public bool IsContentModified() {
            bool b = false;
            if (Queries[0].IDColl != null) {
                b = Queries[0].IDColl.IsModified();
            } else {
                if (Queries[0].Document != null) {
                    b = Queries[0].Document.IsModified();
                } else {
                    b = (Status() == (int)Glb.PS_UPDATE);
                }
            }
            if (!b) {
                for (int j = 0; j < Fields.Length; j++) {
                    if (Fields[j].SubFrame != 0) {
                        if (Parent.Frames[Fields[j].SubFrame].Content is IDPanel) {
                            IDPanel panel = (IDPanel)Parent.Frames[Fields[j].SubFrame].Content;
                            b = panel.IsContentModified();
                            if (b) {
                                break;
                            }
                        }
                    }
                }
            }
            return (b);
        }

        /// <summary>
        /// Sub-frame panels are checked recursively only when this panel itself is not in error.
        /// The search stops at the first panel in error.
        /// </summary>
        public bool IsContentInError() {
            bool b = IsPanelInError();
            if (!b) {
                for (int j = 0; j < Fields.Length; j++) {
                    if (Fields[j].SubFrame != 0) {
                        if (Parent.Frames[Fields[j].SubFrame].Content is IDPanel) {
                            IDPanel panel = (IDPanel)Parent.Frames[Fields[j].SubFrame].Content;
                            b = panel.IsContentInError();
                            if (b) {
                                break;
                            }
                        }
                    }
                }
            }
            return (b);
        }

        /// <summary>
        /// Releases the lock on every document in the first query's collection, or on its single
        /// document when there is no collection.
        /// </summary>
        public void ReleaseLock() {
            if (Queries[0].IDColl != null) {
                ArrayList v = Queries[0].IDColl.GetCollection();
                IEnumerator i = v.GetEnumerator();
                while (i.MoveNext()) {
                    IDDocument doc = (IDDocument)i.Current;
                    doc.ReleaseLock();
                }
            } else {
                if (Queries[0].Document != null) {
                    Queries[0].Document.ReleaseLock();
                }
            }
        }

        /// <summary>
        /// Both flags default to true, and the three-argument overload is called with null as the
        /// last argument.
        /// </summary>
        public string ExportData()
        {
            return ExportData(true, true);
        }

        public string ExportData(bool flOpen, bool flUser)
        {
            return ExportData(flOpen, flUser, null);
        }
    }
}
