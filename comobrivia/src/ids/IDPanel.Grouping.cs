/*
 * Extends the panel with six kinds of work: saving per-user layout settings, dispatching
 * drag-and-drop, managing list grouping, answering per-row display queries, adding fields, pages
 * and groups at run time, and a search box. Grouping centres on GroupingList. AddToGroupingList
 * fills it and set_ShowGroups swaps its entries with SortingList. RefreshGrouping copies each
 * group direction into SortMode, can sort, then calls CreateGroups to rebuild the GroupRoot tree
 * record by record. A drag starts on the source panel in GenericDrag, which runs GenericDropHelper
 * once per dropped row; the helper fires OnGenericDrag and passes the same draginfo to the
 * target's GenericDrop. OnRD3ClientMouseOver sets ValidatingRow for the duration of its event, and
 * while it is set the BackgroundColor, ForegroundColor, FontModifiers, Mask and Alignment getters
 * return that row's values.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Data.OracleClient;


using Microsoft.Win32;

namespace com.obrivia.ids
{
public sealed partial class IDPanel : WebFrame {

    /// <summary>
    /// Saves layout settings for the language, group and user held in RolObj, all inside one
    /// transaction. Changed fields go to RTCU_PanelFields and collapsible groups to
    /// RTCU_PanelGroups. Each row is written by trying an update first and inserting only when the
    /// update touched nothing. RTCObj reloads its fields for the parent only after a successful
    /// commit.
    /// </summary>
    public void SaveRTCPanelConfiguration()
    {
        if (MainFrm == null)
            return;

        // When the RTC object is disabled nothing is written; the call only logs and returns.
        if(!MainFrm.RTCObj.Enabled)
        {
            MainFrm.DTTObj.AddMsg(2, iGuid, 211, "name", "Panel " + this.GetDTTCaption() + ": SaveRTCPanelConfiguration - RTC not enabled");
            return;
        }

        String cmdIns, cmdUpd;
        //Status - Create update command
        IDPreparedStatement insCmd = new IDPreparedStatement();
        IDPreparedStatement updCmd = new IDPreparedStatement();

        cmdIns = "insert into RTCU_PanelFields (";
        cmdIns += " RTC_Guid";
        cmdIns += ",RTC_Parent";
        cmdIns += ",RTC_Language";
        cmdIns += ",RTC_Group";
        cmdIns += ",RTC_User";
        cmdIns += ",RTC_Dim1";
        cmdIns += ",RTC_TabOrder1";
        cmdIns += ",RTC_TabOrder2";
        cmdIns += ",RTC_Visible";
        cmdIns += ",RTC_Hidden";
        cmdIns += ",RTC_CanHide";
        // Insert parameters run key columns first (guid, parent, language, group, user), then the
        // six value columns; the AddParameter calls below must keep this order.
        cmdIns += ") values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

        
        cmdUpd = "update RTCU_PanelFields set ";
        cmdUpd += " RTC_Dim1 = ?";
        cmdUpd += ",RTC_TabOrder1 = ?";
        cmdUpd += ",RTC_TabOrder2 = ?";
        cmdUpd += ",RTC_Visible = ?";
        cmdUpd += ",RTC_Hidden = ?";
        cmdUpd += ",RTC_CanHide = ?";
        // Update parameters run the other way round: the six value columns first, then the four
        // key columns of the where clause.
        cmdUpd += " where RTC_Guid = ? AND RTC_Language  = ? AND RTC_Group  = ? AND RTC_User  = ?";

        insCmd.SetCommand(cmdIns);
        updCmd.SetCommand(cmdUpd);
        // The connection is opened before BeginTrans so the transaction and every statement use
        // the same RTC database.
        MainFrm.OpenConnection(MainFrm.RTCObj.DB);
		bool bSaved = false;
		try
		{
			MainFrm.RTCObj.DB.BeginTrans();
			//RTCU_PanelFields
			for(int i=0; i<Fields.Length;i++)
			{
				PField fld = Fields[i];
				// Only fields with UserChangedField and both bits 131072 and 65536 in Flags are
				// saved; any other field is skipped and keeps its UserChangedField value.
				if(fld.UserChangedField && (fld.Flags & 131072) > 0 && (fld.Flags & 65536) > 0)
				{
					updCmd.ClearParameters();
					// ListWidth is stored as RTC_Dim1, and GetFieldIdxTabOrder with 1 and then 0
					// gives RTC_TabOrder1 and RTC_TabOrder2.
					updCmd.AddParameter(new IDVariant(fld.ListWidth));
					updCmd.AddParameter(new IDVariant(GetFieldIdxTabOrder(fld.Index, 1)));
					updCmd.AddParameter(new IDVariant(GetFieldIdxTabOrder(fld.Index, 0)));
					// Bit 2 of Flags becomes RTC_Visible, and visual flags 8192 and 4096 become
					// RTC_Hidden and RTC_CanHide, each stored as "Y" or "N".
					updCmd.AddParameter(new IDVariant((fld.Flags & 2) == 0 ? "N" : "Y"));
					updCmd.AddParameter(new IDVariant(fld.VisualFlag(8192) ? "Y" : "N"));
					updCmd.AddParameter(new IDVariant(fld.VisualFlag(4096) ? "Y" : "N"));

					updCmd.AddParameter(new IDVariant( fld.iGuid));
					updCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbLanguage ));
					updCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbGroup ));
					updCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbUserID ));

                    // Zero affected records below means no row exists yet for this guid, language,
                    // group and user, so the insert creates it.
                    MainFrm.RTCObj.DB.ExecuteIDPS(updCmd, false);
					// Check if we Have to insert...
					if(MainFrm.RTCObj.DB.RecordsAffected() == 0)
                    {
                        // The parent guid is the field's group when it has one, otherwise its
                        // page, otherwise the panel; -1 marks a missing group or page.
                        String parGuid = "";
                        if(fld.Group != -1)
                            parGuid = Groups[fld.Group].iGuid;
                        else if(fld.Page != -1)
                            parGuid = Pages[fld.Page].iGuid;
                        else
                            parGuid = this.iGuid;

						insCmd.ClearParameters();
						insCmd.AddParameter(new IDVariant( fld.iGuid));
						insCmd.AddParameter(new IDVariant( parGuid));
						insCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbLanguage ));
						insCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbGroup ));
						insCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbUserID ));

						insCmd.AddParameter(new IDVariant(fld.ListWidth));
						insCmd.AddParameter(new IDVariant(GetFieldIdxTabOrder(fld.Index, 1)));
						insCmd.AddParameter(new IDVariant(GetFieldIdxTabOrder(fld.Index, 0)));
						insCmd.AddParameter(new IDVariant((fld.Flags & 2) == 0 ? "N" : "Y"));
						insCmd.AddParameter(new IDVariant(fld.VisualFlag(8192) ? "Y" : "N"));
						insCmd.AddParameter(new IDVariant(fld.VisualFlag(4096) ? "Y" : "N"));

                        MainFrm.RTCObj.DB.ExecuteIDPS(insCmd, false);
					}
					// Cleared after the statements run, so later saves skip this field until the
					// user changes it again.
					fld.UserChangedField = false; 
				}
			}

			//RTCU_PanelGroups
			cmdIns = "insert into RTCU_PanelGroups (";
			cmdIns += " RTC_Guid";
			cmdIns += ",RTC_Parent";
			cmdIns += ",RTC_Language";
			cmdIns += ",RTC_Group";
			cmdIns += ",RTC_User";
			cmdIns += ",RTC_Collapsed";
			cmdIns += ") values (?, ?, ?, ?, ?, ?)";

			
			cmdUpd = "update RTCU_PanelGroups set ";
			cmdUpd += " RTC_Collapsed = ?";
			cmdUpd += " where RTC_Guid = ? AND RTC_Language  = ? AND RTC_Group  = ? AND RTC_User  = ?";

			insCmd.SetCommand(cmdIns);
			updCmd.SetCommand(cmdUpd);
			for(int i=0; i<Groups.Length;i++)
			{
				PGroup grp = Groups[i];
				// Only collapsible groups are stored, and their parent is always the panel's guid.
				if(grp.Collapsible )
				{
					updCmd.ClearParameters();
					updCmd.AddParameter(new IDVariant(grp.Collapsed ? "Y" : "N"));
					updCmd.AddParameter(new IDVariant( grp.iGuid));
					updCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbLanguage ));
					updCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbGroup ));
					updCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbUserID ));

                    MainFrm.RTCObj.DB.ExecuteIDPS(updCmd, false);

					// Check if we Have to insert...
					if(MainFrm.RTCObj.DB.RecordsAffected() == 0)
					{
						insCmd.ClearParameters();
						insCmd.AddParameter(new IDVariant( grp.iGuid));
						insCmd.AddParameter(new IDVariant( this.iGuid));
						insCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbLanguage ));
						insCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbGroup ));
						insCmd.AddParameter(new IDVariant( MainFrm.RolObj.glbUserID ));
						insCmd.AddParameter(new IDVariant(grp.Collapsed ? "Y" : "N"));

                        MainFrm.RTCObj.DB.ExecuteIDPS(insCmd, false);
					}
				}
			}
			// Commit comes only after both loops finish; an exception in either loop rolls back
			// the writes to both tables together.
			MainFrm.RTCObj.DB.CommitTrans();
			bSaved = true;
			MainFrm.DTTObj.AddMsg(3, iGuid, 212, "name", "Panel " + this.GetDTTCaption() + ": SaveRTCPanelConfiguration - RTC configuration saved");
		}
		catch(System.Exception e)
		{
			// On failure the error is only logged with its message; bSaved stays false, so no
			// reload happens.
			MainFrm.RTCObj.DB.RollbackTrans();
			MainFrm.DTTObj.AddMsg(1, iGuid, 213, "name", "Panel " + this.GetDTTCaption() + ": SaveRTCPanelConfiguration - error while saving RTC configuration (err="+ e.Message + ")");
		}
		finally
		{
			insCmd.Close();
			updCmd.Close();
		}
		if(bSaved)
			MainFrm.RTCObj.ReloadFields(this.Parent);

    }
    /// <summary>
    /// Runs on the source panel when a drag ends. Attribute par1 is the mouse button, and obn names
    /// the dragged object, which is resolved to a field. When multiple selection is enabled and
    /// shown, the drop fires once per selected row; otherwise it fires once for the current row.
    /// </summary>
    internal override void GenericDrag(XMLNode node, Object dropobj)
    {
        int button = int.Parse(node.GetAttribute("par1"));
        String obname = node.GetAttribute("obn");
        PField fld = MainFrm.RD3FindField(obname);
        if (this.EnableMultipleSel() && this.ShowMultipleSel())
        {
            //DO SCENARIO
            if (this.IsDO())
            {
                // In the document case each selected document of Queries[0] is handed to the
                // helper directly; when IDColl is null nothing is dropped.
                com.obrivia.doc.IDCollection selRows = Queries[0].IDColl;
                if (selRows != null)
                {
                    IEnumerator enumRow = selRows.GetCollection().GetEnumerator();
                    while (enumRow.MoveNext())
                    {
                        com.obrivia.doc.IDDocument actrow = (com.obrivia.doc.IDDocument)enumRow.Current;
                        if (actrow.Selected())
                        {
                            GenericDropHelper(node, fld, dropobj, button, actrow);
                        }
                    }
                    return;
                }
            }
            // NON-DO SCENARIO
            else
            {
                // In the non-document case the attached row and record are saved, and each
                // selected row is then made current in turn.
                int oldAttR = this.AttR;
                int curAttRecIdx = Queries[0].GetAttRecNumber();
                bool syncDropExecuted = true;

                for (int r = 0; r < SelectedRows.Length; r++)
                {
                    if (SelectedRows[r] == true)
                    {
                        // Entry r of SelectedRows is record r + 1, because record numbers start at
                        // 1; scrolling to it and setting AttR to 0 makes it the attached row, and
                        // UpdateIMDB loads it into memory.
                        this.ScrollRecTo(r + 1, MainFrm);
                        AttR = 0;
                        Queries[0].UpdateIMDB(AttR, true, false, true);
                        // The saved positions travel with the call so the helper can restore them
                        // before a panel target handles the drop.
                        this.GenericDropHelper(node, fld, dropobj, button, null, oldAttR, curAttRecIdx);
                        syncDropExecuted = false;
                    }
                }

                // Stays true only when no row was selected, in which case the saved position is
                // restored here; after real drops, restoring is left to GenericDropHelper.
                if (syncDropExecuted)
                {
                    AttR = oldAttR;
                    this.ScrollRecTo(curAttRecIdx, MainFrm);
                    Queries[0].UpdateIMDB(AttR, true, false, true);
                }
            }
        }
        else // Only 1 selected row
        {
            this.GenericDropHelper(node, fld, dropobj, button, null);
        }
    }

    /// <summary>
    /// Overload for drops that need no restore; -1 for both positions turns off the restore step in
    /// the main helper.
    /// </summary>
    private void GenericDropHelper(XMLNode node, PField f, object dropobj, int button, com.obrivia.doc.IDDocument sd)
    {
        GenericDropHelper(node, f, dropobj, button, sd, -1, -1);
    }

    /// <summary>
    /// Sets ActivedDocument to the given document, or to the panel's current one when none is
    /// given, and ActivedProperty to the dragged field's property in it. It then fires
    /// OnGenericDrag with a new draginfo that handlers may fill, and passes that same draginfo to
    /// the drop target.
    /// </summary>
    private void GenericDropHelper(XMLNode node, PField f, object dropobj, int button, com.obrivia.doc.IDDocument sd, int iAttR, int iActPos)
    {
        if(sd == null)
            sd = this.GetDocument();
        MainFrm.ActivedDocument = sd;

        if (MainFrm.ActivedDocument != null)
        {
            com.obrivia.doc.DOMDObj md = MainFrm.ActivedDocument.GetMD();
            MainFrm.ActivedProperty = md.GetProp(f.GetDOIdx(MainFrm.ActivedDocument));
        }

        MainFrm.DTTObj.AddMsg(3, iGuid, 210, "IDPanel.OnGenericDrag", "Panel " + this.GetDTTCaption() + ": firing event OnGenericDrag");
        IDVariant draginfo = new IDVariant();
        Parent.OnGenericDrag(this, draginfo, new IDVariant(button), new IDVariant(f.Index));

        if (dropobj is WebFrame)
        {
            WebFrame ctrl = (WebFrame)dropobj;
            String dropObjId = node.GetAttribute("oid");
            // An oid starting with "tab" whose target frame sits in a tabbed container sends the
            // drop to the tab view that holds the frame, not to the frame itself.
            if (dropObjId.StartsWith("tab") && ctrl.Parent != null && ctrl.FrIndex > -1 &&
                ctrl.Parent.Frames[ctrl.FrIndex].InTabbed &&
                ctrl.Parent.Frames[ctrl.Parent.Frames[ctrl.FrIndex].TabIdx] != null)
            {//Handle drop on tabview...
                OTabView view = (OTabView)ctrl.Parent.Frames[ctrl.Parent.Frames[ctrl.FrIndex].TabIdx].Content;
                view.GenericDrop(node, draginfo);
            }
            else
            {
                // For a panel target the source's saved row and record are restored first; iActPos
                // must be positive because record numbers start at 1.
                if (dropobj is IDPanel && iAttR >= 0 && iActPos > 0)
                {
                    this.AttR = iAttR;
                    this.ScrollRecTo(iActPos, MainFrm);
                    Queries[0].UpdateIMDB(AttR, true, false, true);
                }
                ctrl.GenericDrop(node, draginfo);
            }
        }
        // Command targets get the same draginfo through CmdObj.
        if (dropobj is ACommand)
            MainFrm.CmdObj.GenericDrop((ACommand)dropobj, draginfo);
    }

    /// <summary>
    /// Runs on the target panel. par1 to par5 give the position, scroll increment, index, button
    /// and click count, and oid is the target's id. A ":lv" part followed by a number gives the
    /// row; for example "x:lv3" finds ":lv" at 1, parses the text from 4 and yields 3. Without that
    /// part iPosAr is -1, and foffset is -1 when oid is not a field.
    /// </summary>
    internal override void GenericDrop(XMLNode node, IDVariant draginfo)
    {
        int button = int.Parse(node.GetAttribute("par4"));
        int nclicks = int.Parse(node.GetAttribute("par5"));
        int setPos = int.Parse(node.GetAttribute("par1"));
        int scrollInc = int.Parse(node.GetAttribute("par2"));
        int index = int.Parse(node.GetAttribute("par3"));
        String dragObjId = node.GetAttribute("oid");
        PField f = MainFrm.RD3FindField(dragObjId);
        int idxcoll = dragObjId.IndexOf(":lv");
        int iPosAr = idxcoll == -1 ? -1 : int.Parse(dragObjId.Substring(idxcoll + 3));
        int foffset = f == null ? -1 : f.Index;

        MainFrm.DTTObj.SetRequestName("Generic Drop", "Panel" + this.GetDTTCaption() + " Generic Drop", 50);
        MainFrm.DTTObj.AddMsg(3, iGuid, 210, "IDPanel.OnGenericDrop", "Panel " + this.GetDTTCaption() + ": firing event OnGenericDrop");

        IDVariant drpinfo = new IDVariant();
        // Current active row...
        com.obrivia.doc.IDDocument doc = this.GetDocument(iPosAr);
        // When grouping is shown, par6 is an absolute record number in the grouped view. The
        // collection is switched into UI mode only for as long as it takes to position on that
        // record and fetch it, then its old mode comes back. When par6 is above RecordCount, the
        // document found from iPosAr is kept.
        if (node.GetAttribute("par6") != null)
        {
            if (this.IsShowingGrouping() && Queries[0].IDColl != null)
            {
                int iLocPos = int.Parse(node.GetAttribute("par6"));
                if (iLocPos <= Queries[0].RecordCount())
                {
                    bool currentUIMode = Queries[0].IDColl.UIMode();
                    if (!currentUIMode)
                        Queries[0].IDColl.set_UIMode(true);
                    Queries[0].IDColl.set_AbsolutePosition(iLocPos);
                    doc = Queries[0].IDColl.GetAt();
                    if (!currentUIMode)
                        Queries[0].IDColl.set_UIMode(false);
                }
            }
        }
        Parent.OnGenericDrop(this, draginfo, drpinfo,
            new IDVariant(setPos), new IDVariant(button), new IDVariant(nclicks), new IDVariant(scrollInc), new IDVariant(index), new IDVariant(foffset), new IDVariant(iPosAr), doc);
    }

    /// <summary>
    /// For each grouped field, and for its sort field when SortFld is set, SortMode and
    /// GroupDirection are reset to 0 and change 14 is flagged; then the list is emptied.
    /// </summary>
    public void ResetGroupList()
    {//Set reset all fields...
        for (int i = 0; i < GroupingList.Count; i++)
        {
            PField fg = (PField)GroupingList[i];
            PField fg1 = fg;
            if (fg.SortFld != -1)
                fg1 = Fields[fg.SortFld];
            fg1.SortMode = 0;
            fg1.GroupDirection = 0;
            fg1.RD3Change(14);
            fg.RD3Change(14);
            fg.SortMode = 0;
            fg.GroupDirection = 0;
        }
        GroupingList.Clear();

    }
    public void AddToGroupingList(int fieldIdx, bool ascending)
    {
        AddToGroupingList(fieldIdx, ascending, -1);
    }
    /// <summary>
    /// The field is skipped when its effective field (the sort field when SortFld is set) has a
    /// nonzero IdxPanel. Adding a field twice keeps one entry but still updates the direction, 1
    /// for ascending and -1 for descending, on both fields; vs is stored as GroupVS.
    /// </summary>
    public void AddToGroupingList(int fieldIdx, bool ascending, int vs)
    {
        PField f = Fields[fieldIdx];
        PField f1 = f;
        if (f.SortFld != -1)
            f1 = Fields[f.SortFld];
        if (f1.IdxPanel != 0)//Only aplies for complete panel fields
            return;
        if (GroupingList.IndexOf(f) == -1)
            GroupingList.Add(f);
        f1.GroupDirection = ascending ? 1 : -1;
        f.GroupVS = vs;
        f.GroupDirection = ascending ? 1 : -1;
    }


    /// <summary>
    /// Ignored for the same IdxPanel rule as adding. Here only the field's own SortMode and
    /// GroupDirection are reset; the values on its sort field are not touched.
    /// </summary>
    public void RemoveFromGroupingList(int fieldIdx)
    {
        PField f = Fields[fieldIdx];
        PField f1 = f;
        if (f.SortFld != -1)
            f1 = Fields[f.SortFld];
        if (f1.IdxPanel != 0)//Only aplies for complete panel fields
            return;
        if (GroupingList.IndexOf(f) >= 0)
            GroupingList.Remove(f);
        f.RD3Change(14);
        f.SortMode = 0;
        f.GroupDirection = 0;
        Fields[fieldIdx].RD3Change(14);
        Fields[fieldIdx].SortMode = 0;
        Fields[fieldIdx].GroupDirection = 0;
    }

    public bool GroupingEnabled()
    {
        return iEnabledGrouping;
    }
    /// <summary>
    /// Disabling grouping drops the group tree, resets the grouping list, sends "rstgrp" to the
    /// client, clears the cache and sorts again when SortingList still has fields.
    /// </summary>
    public void set_GroupingEnabled(bool en)
    {
        iEnabledGrouping = en;
        RD3Change(45);
        if (!en)
        {
            GroupRoot = null;
            this.ResetGroupList();
            MainFrm.RD3AddEvent("rstgrp", GetRD3Ident());
            ResetRD3Cache();
            if (this.SortingList.Count > 0) // If there are fields
                this.EnableSorting();
        }
    }

    public bool ShowGroups()
    {
        return iShowGroups;
    }

    /// <summary>
    /// The flag is always stored, but the lists move only while grouping is enabled. Showing turns
    /// each sort field into a group with the same direction (SortMode above 0 means ascending) and
    /// empties SortingList; hiding does the reverse. Both directions keep the list order.
    /// </summary>
    public void set_ShowGroups(bool sh)
    {
        iShowGroups = sh;
        RD3Change(46);
        if (!GroupingEnabled())
            return;
        if (sh)
        {
            IEnumerator ie = SortingList.GetEnumerator();
            while (ie.MoveNext())
            {
                PField f = (PField)ie.Current;
                AddToGroupingList(f.Index, f.SortMode > 0);
            }
            SortingList.Clear();
        }
        else
        {
            for (int i = 0; i < GroupingList.Count; i++)
            {
                PField f = (PField)GroupingList[i];
                AddToSortList(f.Index, f.SortMode > 0);
            }
            GroupingList.Clear();
        }
    }

    /// <summary>
    /// Runs only when grouping is enabled and shown and iStatus is 2. GroupDirection is copied into
    /// SortMode on every grouped field and its sort field, so a sort orders records by the group
    /// keys in list order before CreateGroups rebuilds the tree.
    /// </summary>
    public void RefreshGrouping(bool doSort)
    {
        if (!GroupingEnabled() || !ShowGroups())
            return;
        if (iStatus != 2)
            return;
        //Set the groups back for sorting...
        for (int i = 0; i < GroupingList.Count; i++)
        {
            PField f = (PField)GroupingList[i];
            PField f1 = f;
            if (f.SortFld != -1)
                f1 = Fields[f.SortFld];
            f1.SortMode = f1.GroupDirection;
            f1.RD3Change(14);
            f.RD3Change(14);
            f.SortMode = f.GroupDirection;
        }
        if (doSort)
            EnableSorting();
        //Now create the groups
        CreateGroups();
        ResetRD3Cache();
        MainFrm.RD3AddEvent("rstgrp", GetRD3Ident());
    }

    /// <summary>
    /// Intervals are accepted only for fields already in GroupingList, so AddToGroupingList must
    /// come first; any other call is silently ignored.
    /// </summary>
    public void AddGroupInterval(int fldIdx, IDVariant min, IDVariant max, IDVariant label)
    {
        PField f = Fields[fldIdx];
        PField f1 = f;
        if (f.SortFld != -1)
            f1 = Fields[f.SortFld];
        if (f1.IdxPanel != 0)//Only aplies for complete panel fields
            return;
        if (GroupingList.IndexOf(f) == -1)
            return;
        f.AddGroupInterval(min, max, label);
    }

    public void ResetGroupIntervals(int fldIdx)
    {
        PField f = Fields[fldIdx];
        if (GroupingList.IndexOf(f) == -1)
            return;
        f.ResetGroupIntervals();
    }

    /// <summary>
    /// All six conditions must hold, among them Status other than 1, PanelMode 0 and a built tree
    /// with at least one grouped field.
    /// </summary>
    public bool IsShowingGrouping()
    {
        return GroupingEnabled() && this.GroupRoot != null && ShowGroups() && Status() != 1
            && this.PanelMode == 0 && this.GroupingList.Count > 0;
    }

    public void SetGroupAggregation(int fldIdx, int aggr)
    {
        SetGroupAggregation(fldIdx, aggr, new IDVariant());
    }
    /// <summary>
    /// The one-argument overload passes an empty IDVariant as the label.
    /// </summary>
    public void SetGroupAggregation(int fldIdx, int aggr, IDVariant label)
    {
        PField f = Fields[fldIdx];
        f.GroupAggregation = aggr;
        f.GroupAggrLabel = label;
    }
    public void FireOnExpandingGroup(IDVariant expanded, IDVariant userOperation)
    {
        if (MainFrm != null)
            MainFrm.DTTObj.AddMsg(3, iGuid, 57, "IDPanel.FireOnExpandingGroup", "Panel " + this.GetDTTCaption() + ": Fire FireOnExpandingGroup Event");
        Parent.OnExpandingGroup(this, expanded, userOperation);
    }

    /// <summary>
    /// Toggles group display. On hiding, the client is reset and the position is moved one page
    /// back around selecting row 0 and then put back, before changes 23 and 31 are flagged and
    /// positions are sent; on showing, groups are rebuilt and sorted when a tree or grouped fields
    /// exist.
    /// </summary>
    public void HandleGrouping()
    {
        set_ShowGroups(!ShowGroups());
        if (!ShowGroups())
        {
            MainFrm.RD3AddEvent("rstgrp", GetRD3Ident());
            ResetRD3Cache();
            int oldpos = ActualPosition();
            set_ActualPosition(ActualPosition() - NumRows);
            set_SelectedRow(0);
            set_ActualPosition(oldpos);
            RD3Change(23);
            RD3Change(31);
            SendPositions = true;
        }
        else
        {
            if (GroupRoot != null || GroupingList.Count > 0)
                RefreshGrouping(true);
        }         
    }

    public void RD3ExpandGroup(int expansionType, bool expand)
    {
        if (!GroupingEnabled() || !ShowGroups() || GroupRoot == null)
            return;
        // The tree gets the absolute current record, which is the scroll position plus the
        // attached row.
        GroupRoot.RD3ExpandGroups(expansionType, expand, ActualPosition() + AttR);
    }

    /// <summary>
    /// Builds a new root over records 1 to GetNumRows. Each record of Queries[0] is then made
    /// current in order so GenerateGroups can place it, with notification and lookups turned off
    /// for speed. The old position is rebuilt as scroll position oldPos - oldAttPos with selected
    /// row oldAttPos. Finally lookups are refreshed and the previous tree is given to
    /// MantainStatus.
    /// </summary>
    public void CreateGroups()
    {
        PListGroup aux = null;
        if (GroupingList.Count > 0)
        {
            aux = new PListGroup(this);
            aux.iStartingRecord = 1;
            aux.iEndingRecord = GetNumRows();
            aux.iExpanded = true;
        }

        // With an empty GroupingList nothing is built, and any existing GroupRoot is left in
        // place.
        if (aux == null)
            return;

        PListGroup oldRoot = this.GroupRoot;
        GroupRoot = aux;
        DisableNotification = true;
        DisableLookups = true;
        int oldPos = ActualPosition();
        int oldAttPos = AttR;
        set_SelectedRow(0);
        for (int i = 1; i <= Queries[0].RecordCount(); i++)
        {
            set_ActualPosition(i);
            aux.GenerateGroups();
        }
        set_ActualPosition(oldPos - oldAttPos);
        set_SelectedRow(oldAttPos);

        DisableNotification = false;
        DisableLookups = false;
        Queries[0].DoUpdateLookups(-1, MainFrm); // the rows shown again were filled without their lookups
        RD3Change(44);

        GroupRoot.MantainStatus(oldRoot);
    }

    /// <summary>
    /// Searches the lookup queries from index 1 for one whose master-linked parameters all point to
    /// fld, and returns that query's first field visible on the attached row. Since found starts
    /// true, a query with no master-linked parameters matches too. When nothing matches, fld itself
    /// is returned.
    /// </summary>
    public PField GetDecodingField(PField fld)
    {
        for(int q=1;q<Queries.Length;q++)
        {
            bool found = true;
            for(int p=0;p<Queries[q].LookupParams.Count;p++)
            {
                if(((PLookupParam)Queries[q].LookupParams[p]).MstField == null)
                    continue;
                found &= ((PLookupParam)Queries[q].LookupParams[p]).MstField == fld;
            }
            if(found)
            {
                for(int f=0;f<Fields.Length;f++)
                {
                    if(Fields[f].IdxPanel == q && Fields[f].IsVisible(AttR, false))
                        return Fields[f];
                }
            }
        }
        return fld;
    }

    public IDVariant ExportHeader()
    {
        return ExportLabel;
    }
    public void set_ExportHeader(IDVariant lab)
    {
        ExportLabel = lab;
    }
    public void FieldTextSelectionChanged(int fieldIndex, int start, int end)
    {
        // The old range is captured before the new one is stored, so handlers get the old bounds
        // as arguments and read the new ones from the field.
        PField pf = Fields[fieldIndex];
        IDVariant oldStart = new IDVariant(pf.selStart);
        IDVariant oldEnd = new IDVariant(pf.selEnd);
        pf.selStart = start;
        pf.selEnd = end;
        Parent.OnChangeTextSelection(this, new IDVariant(fieldIndex), oldStart, oldEnd);
    }

    public void OnRD3ClientFocus(int fldIndex, bool gotFocus)
    {
        Parent.OnFocus(this, new IDVariant(fldIndex), new IDVariant(gotFocus));
    }

    /// <summary>
    /// Rows outside 0 to NumRows - 1 are ignored. The hovered row is loaded and ValidatingRow is
    /// set during OnMouseOver, so the display getters answer for that row. Afterwards ValidatingRow
    /// goes back to -1 and the attached row is reloaded.
    /// </summary>
    public void OnRD3ClientMouseOver(int fldIndex, int row)
    {
        if (row < 0 || row >= NumRows)
            return;
        ValidatingRow = row;
        if (row != AttR)
        {
            Queries[0].UpdateIMDB(row, true, false, false);
        }
        Parent.OnMouseOver(this, new IDVariant(fldIndex), new IDVariant(row));
        ValidatingRow = -1;
        if (row != AttR)
        {
            Queries[0].UpdateIMDB(AttR, true, false, false);
        }
    }

    /// <summary>
    /// Outside a mouse-over, or for a field with IdxPanel -1, the field's own color is returned.
    /// Otherwise the last color applied to that row's value is used, where -1 means none and falls
    /// back to the field color; the getters below follow the same rule.
    /// </summary>
    public int BackgroundColor(int FldIdx)
    {
        if(ValidatingRow == -1 || Fields[FldIdx].IdxPanel == -1)
            return Fields[FldIdx].BackColor;
        int col = Fields[FldIdx].bValues(ValidatingRow).LastBackColor;
        if (col == -1)
            col = Fields[FldIdx].BackColor;
        return col;
    }
    public void set_BackgroundColor(int FldIdx, int NewColor)
    {
        Fields[FldIdx].SetBackgroundColor(NewColor);
    }

    public int ForegroundColor(int FldIdx)
    {
        if(ValidatingRow == -1 || Fields[FldIdx].IdxPanel == -1)
            return Fields[FldIdx].ForeColor;
        int col = Fields[FldIdx].bValues(ValidatingRow).LastForeColor;
        if (col == -1)
            col = Fields[FldIdx].ForeColor;
        return col;
    }
    public void set_ForegroundColor(int FldIdx, int NewColor)
    {
        Fields[FldIdx].SetForegroundColor(NewColor);
    }
    public String FontModifiers(int FldIdx)
    {
        if (ValidatingRow == -1 || Fields[FldIdx].IdxPanel == -1)
            return Fields[FldIdx].FontMod;
        String fnt = Fields[FldIdx].bValues(ValidatingRow).LastFontMod;
        // A null or empty per-row font modifier counts as unset, as an empty mask does in Mask.
        if (fnt == null || fnt.Length == 0)
            fnt = Fields[FldIdx].FontMod;
        return fnt;
    }
    public void set_FontModifiers(int FldIdx, String NewValue)
    {
        Fields[FldIdx].SetFontModifiers(NewValue);
    }

    public String Mask(int FldIdx)
    {
        if(ValidatingRow == -1 || Fields[FldIdx].IdxPanel == -1)
            return Fields[FldIdx].Mask;
        String msk = Fields[FldIdx].bValues(ValidatingRow).LastMask;
        if(msk == null || msk.Length == 0)
            msk = Fields[FldIdx].Mask;
        return msk;
    }
    public void set_Mask(int FldIdx, String NewMask)
    {
        Fields[FldIdx].SetMask(NewMask);
    }		

    public int Alignment(int FldIdx)
    {
        if(ValidatingRow == -1 || Fields[FldIdx].IdxPanel == -1)
            return Fields[FldIdx].Alignment;
        int alig = Fields[FldIdx].bValues(ValidatingRow).LastAlignment;
        if(alig == -1)
            alig = Fields[FldIdx].Alignment;
        return alig;
    }

    public void set_Alignment(int FldIdx, int NewValue)
    {
        Fields[FldIdx].SetAlignment(NewValue);
    }

    public String Watermark(int FldIdx)
    {
        return Fields[FldIdx].WaterMark();
    }
    public void set_Watermark(int FldIdx, String NewValue)
    {
        Fields[FldIdx].set_WaterMark(NewValue);
    }

    public void FireGetLKE(IDCachedRowSet RS, IDVariant ntry, IDVariant nullv, IDVariant bskip, IDVariant bcancel, IDVariant fldindex)
    {
        Parent.OnGetLKE(this, RS, ntry, nullv, bskip, bcancel, fldindex);
    }
    /// <summary>
    /// Flags change 67 on the field and sets input to it through SetInput with row -1 and mode 2.
    /// </summary>
    public void OpenFieldComboBox(int FldIndex)
    {
        Fields[FldIndex].RD3Change(67);
        SetInput(-1, FldIndex, 2);
    }

    public void OpenFieldQBEFilterPopup(int FldIndex)
    {
        // Does nothing unless list QBE is enabled.
        if (UseListQBEEnabled())
            Fields[FldIndex].RD3Change(79);
    }
    /// <summary>
    /// Overload with no page; PageIdx -1 is passed on.
    /// </summary>
    public int AddField(String Header, String FldCode, int DataType, int MaxLength, int Scale,
        int Flags, int NumRows, int VisualStyle, int QueryIndex, int GroupIdx)
    {
        return AddField(Header, FldCode, DataType, MaxLength, Scale,
            Flags, NumRows, VisualStyle, QueryIndex, GroupIdx, -1);
    }
    /// <summary>
    /// Grows Fields by one and returns the new index, which equals the old length. When advanced
    /// tab order is on, both tab-order arrays are resized to UFields() + 2 first. The field is set
    /// up through the usual setters, and a visual style of -1 means the default style is looked up.
    /// </summary>
    public int AddField(String Header, String FldCode, int DataType, int MaxLength, int Scale,
        int Flags, int NumRows, int VisualStyle, int QueryIndex, int GroupIdx, int PageIdx)
    {
        int oldLen = Fields.Length;
        PField[] aux = new PField[oldLen + 1];
        Fields.CopyTo(aux, 0);
        Fields = aux;

        if(IsAdvTabOrderEnabled())
        {
            if(FormTabOrder != null)
            {
                int[] auxTab = new int[this.UFields() + 2];
                FormTabOrder.CopyTo(auxTab, 0);
                FormTabOrder = auxTab;
            }
            if(ListTabOrder != null)
            {
                int[] auxTab = new int[this.UFields() + 2];
                ListTabOrder.CopyTo(auxTab, 0);
                ListTabOrder = auxTab;
            }
        }
        Fields[oldLen] = new PField();
        Fields[oldLen].Index = oldLen;
        Fields[oldLen].Parent = this;
        Fields[oldLen].set_MultiSelectionComboBox(MainFrm.ParamsObj().MultiSelectionComboBox);
        set_Header(2, oldLen, Header);
        SetFieldPage(oldLen, PageIdx, GroupIdx);
        SetFlags(2, oldLen, Flags, -1);
        SetNumRow(2, oldLen, 0, NumRows);
        SetNumRow(2, oldLen, 1, NumRows);
        SetFieldPanel(oldLen, QueryIndex, FldCode, FldCode, DataType, MaxLength, Scale, -13997);
        if(VisualStyle == -1)
            VisualStyle = MainFrm.VisualStyleList.GetVS("2CBA05B9-623A-11D4-BDF0-301B4CC10101");
        set_VisualStyle(2, oldLen, VisualStyle ); // Default visual style always exists

        //IMDB - Find FldIndex...
        IMDB.TblDelete(MstTblIndex, 0);
        if (oldLen >= IMDB.TblNumField(MstTblIndex))
        {
            int fld = IMDB.add_TblField(MstTblIndex);
            IMDB.set_FldCode(MstTblIndex, fld, FldCode);
            IMDB.SetFldParams(MstTblIndex, fld, DataType, MaxLength, Scale);
        }
        else
        {
            IMDB.set_FldCode(MstTblIndex, oldLen, FldCode);
            IMDB.SetFldParams(MstTblIndex, oldLen, DataType, MaxLength, Scale);
        }
        IMDB.TblAddNew(MstTblIndex, 0);
        
        // The new field goes into each tab-order array at the first position after 0 whose field
        // has neither bit 131072 nor 262144, and the later entries shift right by one. For
        // example, [0,3,5,7,0] with field 5 qualifying and new field 9 becomes [0,3,9,5,7]. When
        // no entry qualifies, the first 0 entry after position 0 is used instead.
        if(IsAdvTabOrderEnabled())
        {   // No put it at the end of the list so it will enter in its corresponding order in next resize. 
            bool found = false;
            int tmp = 0;
            if(ListTabOrder != null)
            {
                for(int s=0;s<ListTabOrder.Length;s++)
                {
                    if(found)
                    {
                        int next = ListTabOrder[s];
                        ListTabOrder[s] = tmp;
                        tmp = next;
                    }
                    if((Fields[ListTabOrder[s]].Flags & 131072) == 0 
                        && (Fields[ListTabOrder[s]].Flags & 262144) == 0 
                        && !found && s > 0)
                    {
                        tmp = ListTabOrder[s];
                        ListTabOrder[s] = oldLen;
                        found = true;
                    }
                }
                if(!found)
                {
                    //Find a value = 0 ....
                    for(int s=1;s<ListTabOrder.Length;s++)
                    {
                        if(ListTabOrder[s] == 0)
                        {
                            ListTabOrder[s] = oldLen;
                            break;
                        }
                    }
                }
            }
            found = false;
            tmp = 0;
            if(FormTabOrder != null)
            {
                for(int s=0;s<FormTabOrder.Length;s++)
                {
                    if(found)
                    {
                        int next = FormTabOrder[s];
                        FormTabOrder[s] = tmp;
                        tmp = next;
                    }
                    if((Fields[FormTabOrder[s]].Flags & 131072) == 0  
                        && (Fields[FormTabOrder[s]].Flags & 262144) == 0   
                        && !found && s > 0)
                    {
                        tmp = FormTabOrder[s];
                        FormTabOrder[s] = oldLen;
                        found = true;
                    }
                }
                if(!found)
                {
                    //Find a value = 0 ....
                    for(int s=1;s<FormTabOrder.Length;s++)
                    {
                        if(FormTabOrder[s] == 0)
                        {
                            FormTabOrder[s] = oldLen;
                            break;
                        }
                    }
                }
            }
        }
        return oldLen;
    }

    /// <summary>
    /// ObjType 0 adds a page and 1 adds a group, and each returns its new index; any other ObjType
    /// adds nothing and returns -1. New groups take their collapsible setting from the application
    /// parameters.
    /// </summary>
    public int AddGroup(int ObjType, String Header, int Flags, int VisualStyle)
    {
	    int idx = -1;
	    switch(ObjType)
	    {
            case 0 :
                idx = Pages.Length;
                PPage[] pages = new PPage[idx + 1];
                Pages.CopyTo(pages, 0);
                Pages = pages;
                Pages[idx] = new PPage();
			    Pages[idx].Index = idx;
			    Pages[idx].Parent = this;
			    set_Header(0, idx, Header);
			    SetFlags(0, idx, Flags, -1);
			    set_VisualStyle(0, idx, VisualStyle);
                break;
            case 1 :
                idx = Groups.Length;
                PGroup[] groups = new PGroup[idx + 1];
                Groups.CopyTo(groups, 0);
                Groups = groups;
                Groups[idx] = new PGroup();
			    Groups[idx].Index = idx;
			    Groups[idx].Parent = this;
			    Groups[idx].set_Collapsible(MainFrm.ParamsObj().UseCollapsableGroups);
			    set_Header(1, idx, Header);
			    SetFlags(1, idx, Flags, -1);
			    set_VisualStyle(1, idx, VisualStyle);
                break;
	    }
	    return idx;
    }
    internal override void OnSearchBox(String txt)
    {
        IDVariant cancel = IDVariant.FALSE;
        if (cancel == IDVariant.FALSE)
        {
            DoSearch(txt);
        }
    }

    /// <summary>
    /// The filter is set between PanelCommand(2) and PanelCommand(4). It goes to the configured
    /// search field when that index is valid. Otherwise it goes to the first field with bits 131072
    /// and 65536 whose data-type class is 3 and whose mask is not "="; when none qualifies, no
    /// filter is set but both commands still run.
    /// </summary>
    public void DoSearch(String txt)
    {
        PanelCommand(2);

        if(iSearchBoxMobileFld >= 0 && iSearchBoxMobileFld < Fields.Length)
        {
            set_QBEFilter(iSearchBoxMobileFld, txt, false);
        }
        else
        {
            for (int i=0; i<this.Fields.Length; i++)
            {
                PField f = Fields[i];
                bool fieldHasMask = "=".Equals(VS.Mask(f.VisualStyle)) || "=".Equals(f.Mask);
                if ((f.Flags & 131072) != 0
                        && (f.Flags & 65536) != 0
                        && Glb.ClassDT(f.DataType) == 3
                        && !fieldHasMask)
                {
                    this.set_QBEFilter(i, txt, false);
                    break;
                }
            }
        }
        PanelCommand(4);
    }

    public void set_SearchBoxMobileFld(int f)
    {
        this.iSearchBoxMobileFld = f;
    }
    public int SearchBoxMobileFld()
    {
        return this.iSearchBoxMobileFld;
    }            
    /// <summary>
    /// Grows the dynamic rows by OrgDynRows only when status is 2 and records remain unseen; for
    /// example, 20 + 20 with 50 records gives 40.
    /// </summary>
    public void RD3MoreRows()
    {
        if(Status() == 2 && Queries[0].RecordCount() > this.DynamicRows)
        {
            int dynrows = DynamicRows + OrgDynRows;
            SetDynRows(dynrows, DynamicHeight);
        }
    }


    public bool VisualFlag(int flag)
	{
		return (iVisualFlags & flag) != 0;
	}
	/// <summary>
	/// Flags change 52 only when the bit really changes; for example, flags 5 with flag 4 set to
	/// false become 1, while setting it to true again changes nothing.
	/// </summary>
	public void set_VisualFlag(int flag, bool value)
	{
		if( (iVisualFlags & flag) != ((value)?flag:0))
		{
			iVisualFlags = (iVisualFlags & ~flag) | ((value)?flag:0);
			RD3Change(52);
		}
	}

}
}
