/*
 * Processes one posted request for a panel, runs searches and scrolling on its main query, and
 * computes its size and HTML caption. ProcessRequest has two halves chosen by flData. The true
 * half reads posted field values, row selection, multiple-selection checkboxes and field
 * activation, then pushes the selected row to Queries[0]. The false half turns toolbar,
 * custom-command, page, blob, sort and lookup buttons into RD3PanelCommand or PanelCommand calls.
 * Both halves end by running a pending auto-save, updating the indicator and passing the request
 * to sub-frames. FindData and the ScrollRec methods refill the panel through Queries[0].FillPanel.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;

namespace com.obrivia.ids
{
public sealed partial class IDPanel : WebFrame
{

/// <summary>
/// Buttons are found by parameter name, mostly "&lt;name&gt;&lt;FrIndex&gt;.x", which is the x
/// coordinate a clicked image input posts. A button's presence alone counts as a click, so several
/// buttons checked in sequence can all act in one request.
/// </summary>
public override void ProcessRequest (WebEntryPoint w, WebForm Parent, HttpRequest r, bool flData)
{
	int i, j, k, row;
	bool flModified = false;
	bool flField = false;
	int savedAttR;
	bool flChangedSelectedRow = false;
	bool flmod, tmpModified;
	string params_;
	bool flClose;
	bool flQueryData;
	string chks;
	IDVariant tmp_id;
	bool flFldAct;
	int t;
	int zFrmCmdFlg;
	string sSortNum;
	int sNum;

	// Cleared first so that only commands raised during this request trigger the auto-save block
	// near the end.
	NeedAutoSave = false;

	if (flData)
	{
		InfoPriority = 0;

		for (i = 0 ; i < Fields.Length; i++)
		{
			// Each field parses its own posted value; flField records whether any changed field
			// uses the HTML-edit control style.
			tmpModified = Fields[i].ProcessRequest(w, Parent, r);
			if (tmpModified && !flField && (VS.ControlType(Fields[i].VisualStyle) == Glb.VISCTRL_HTMLEDIT))
				flField = true;

			flModified = flModified || tmpModified;
		}
		
		// Queries[0] holds the panel's rows (used below for RecordCount, FillPanel and
		// UpdateIMDB), so only the other queries are asked for lookup-edit changes.
		for (i = 1 ; i < Queries.Length; i++)
			if (Queries[i].UpdateLKE(w))
				flModified = true;
	
		if (flModified)
		{
			if (flField && iStatus != Glb.PS_UPDATE && (Flags & (Glb.PAN_CANDELETE | Glb.PAN_CANINSERT | Glb.PAN_CANUPDATE)) != 0)
			{ 
				flQueryData = true;
				row = Queries[0].GetAttRecNumber();
				t = Queries[0].RecordCount();
				// Unmodified rows lying past the last record have their values cleared in every
				// field. Example: with row = 5, t = 6 and NumRows = 4, rows 2 and 3 (7 > 6, 8 > 6)
				// are cleared, while row 1 (6 > 6 is false) is kept.
				for (i = 0; i < NumRows; i++)
				{ 
					flmod = IsRowModified(i);
					flQueryData = flQueryData || flmod;
					if (!flmod)
						if ((i + row) > t)
							for (j = 0; j < Fields.Length; j++)
								Fields[j].bValues(i).Clear();
				} 

				if (!flQueryData) 
					flModified = false;
			} 
		}
		
		if (flModified)
			SetModified(w);
		
		ReValidate();
		
		// Holds the row as it was before any selection below, so the comparison after the
		// selection steps can tell whether Queries[0] must be told about a new row.
		savedAttR = AttR;
		if (ShowRowSelector)
		{
			if (!w.ParamsObj().UseFastRowSelector)
			{
				// In this format one parameter carries the row. Its first character is skipped and
				// the rest parsed, so a tail of "2" selects row 2, which the help text shows as
				// row 3.
				params_ = w.GetParameter("S" + FrIndex);
				if (params_ != null && params_.Length > 0)
				{
					AttR = int.Parse(params_.Substring(1));
					SetInput();
					w.DTTObj.SetRequestName("Row Selection", "Panel" + GetDTTCaption() + " SelRow", 50);
					w.DTTObj.AddTestItem(iGuid, 30, "Panel " + GetDTTCaption() + " row selected", "", AttR);
					w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga " + (AttR + 1) + " del pannello " + GetDTTCaption());
					flChangedSelectedRow = true;
				}
			}
			else
				for (i = 0 ; i < NumRows ; i++)
				{
					// In the fast format each row has its own image button "S<FrIndex>R<i>", and
					// the first one found wins.
					if (w.GetParameter("S" + FrIndex + "R" + i + ".x") != null)
					{
						AttR = i;
						SetInput();

						flClose = false;
						// When the parent form is a lookup that closes on selection, the click is
						// logged as a lookup selection; the form itself is unloaded later, in the
						// flData == false half.
						if (Parent != null && Parent.OpenAs != WebForm.OPEN_NONE && Parent.CloseOnSelection)
						{
							w.DTTObj.SetRequestName("Lookup Selection", "Lookup " + GetDTTCaption() + " closed", 50);
							w.DTTObj.AddTestItem(iGuid, 35, "Lookup " + GetDTTCaption() + " selection", "", i);
							w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga " + (i + 1) + " nel pannello " + GetDTTCaption());
							flClose = true;
						}

						if (!flClose)
						{
							w.DTTObj.SetRequestName("Row Selection", "Panel" + GetDTTCaption() + " SelRow", 50);
							w.DTTObj.AddTestItem(iGuid, 30, "Panel " + GetDTTCaption() + " row selected", "", AttR);
							w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga " + (AttR + 1) + " del pannello " + GetDTTCaption());
						}

						flChangedSelectedRow = true;
						AcknowledgeWarnings();
						
						break;
					}
				}

			// Keeps AttR within 0..NumRows-1 even when no selector was posted this time.
			if (AttR >= NumRows || AttR < 0)
				AttR = 0;
		}

		if (EnableMultipleSel())
		{
			if (ShowMultipleSel())
			{
				flField = false;
				for (i = 0 ; i < NumRows ; i++)
				{
					// A posted checkbox with a non-empty value means checked. OnChangeSelection
					// fires once, with row -1, if RD3MultiSel reported true for any row.
					chks = w.GetParameter("CHK" + FrIndex + "R" + i); 
					if (chks != null && RD3MultiSel(i, chks.Length > 0))
						flField = true;
				}

				if (flField)
				{
					tmp_id = new IDVariant(0L);
					FireOnChangeSelection(-1, false, true, true, tmp_id);
				}
			}

			if (w.GetParameter("chks" + FrIndex + ".x") != null)
			{
				RD3PanelCommand("seltog");
				set_RD(true);
			}
			if (w.GetParameter("chkn" + FrIndex + ".x") != null)
				RD3PanelCommand("selnone");

			if (w.GetParameter("chka" + FrIndex + ".x") != null)
				RD3PanelCommand("selall");
		}

		// ActiveElement names the focused cell as "F<FrIndex>C<col>R<row>". Example: with FrIndex
		// 2, "F2C3R5" gives i = 4 and k = 5. The first "C" is at 2, so j = Substring(3, 1) = 3.
		// Row 5 is selected if field 3 is read-only on the current row and 5 differs from AttR. A
		// malformed name raises FormatException, which is swallowed, leaving the selection
		// unchanged.
		if (!flChangedSelectedRow && Parent.ActiveElement.Length > 5)
			if (Parent.ActiveElement.Substring(0, ("F" + FrIndex + "C").Length).Equals("F" + FrIndex + "C"))
			{
				i = Parent.ActiveElement.IndexOf("R");
				if (i > 0)
				{
					try
					{
						k = int.Parse(Parent.ActiveElement.Substring(i + 1));
						
						if ((k >= 0 && k < NumRows) && (k != AttR))
						{
							j = Parent.ActiveElement.IndexOf("C");
							j = int.Parse(Parent.ActiveElement.Substring(j + 1, i - (j + 1)));
							if ((j >= 0 && j < Fields.Length) && (Fields[j].IsReadOnly(Fields[j].VisualStyle, AttR)))
							{
								AttR = k;
								w.DTTObj.SetRequestName("Row Selection", "Panel" + GetDTTCaption() + " SelRow due to Cursor change", 30);
								w.DTTObj.AddTestItem(iGuid, 30, "Panel " + GetDTTCaption() + " row selected by pressing ENTER onto the field " + Fields[j].GetDTTCaption(), "", AttR);
								w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga " + (AttR + 1) + " del pannello " + GetDTTCaption() + " premendo ENTER sul campo " + Fields[j].GetDTTCaption());
							}
						}
					}
					catch (FormatException) {;}
				}
			}

		// Here activation only moves AttR to the clicked row, and only for fields with IdxPanel !=
		// -1; the field itself is activated in the flData == false half.
		flFldAct = false;
		for (i = 0 ; i < Fields.Length && !flFldAct ; i++)
		{
			for (j = 0 ; j < NumRows ; j++)
			{
				if (Fields[i].CanActivate(j) && Fields[i].IdxPanel != -1)
				{
					if (w.GetParameter("A" + FrIndex + "C" + i + "R" + j + ".x") != null)
					{
						AttR = j;
						w.DTTObj.SetRequestName("Row Selection", "Panel" + GetDTTCaption() + " SelRow due to field activation", 30);
						flFldAct = true;
						break;
					}
				}
			}
		}

		// A modification also triggers UpdateIMDB, so edited values reach Queries[0] even when the
		// row did not change.
		if (savedAttR != AttR || flModified)
		{
			w.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 37, "IDPanel.ProcessRequest", "Panel " + GetDTTCaption() + ": selected Row = " + (AttR + 1));
			Queries[0].UpdateIMDB(AttR, true, true, true);
		}
		// Raised only for selector clicks, not for cursor or activation moves.
		if (flChangedSelectedRow)
			FireOnSelectingRow();
	}

	// A panel that was not refreshed while hidden gets one full UpdatePanel on its first
	// command-half request.
	if (WasHidden && !flData)
	{
		w.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 72, "IDPanel.UpdatePanel", "Panel " + GetDTTCaption() + ": update performed for the first time (the panel was either invisible, collapsed or not exposed)");
		UpdatePanel(w);
		WasHidden = false;
	}
	if (!flData)
	{
		ReValidate();
		if (w.GetParameter("lck" + FrIndex + ".x") != null)
			RD3PanelCommand("lock");
		if (w.GetParameter("unl" + FrIndex + ".x") != null)
			RD3PanelCommand("unlock");
		if (w.GetParameter("top" + FrIndex + ".x") != null)
			RD3PanelCommand("top");
		if (w.GetParameter("bottom" + FrIndex + ".x") != null)
			RD3PanelCommand("bottom");
		if (w.GetParameter("next" + FrIndex + ".x") != null)
			RD3PanelCommand("next");
		// The posted string "PAN<FrIndex>:MOV<n>" asks to scroll to record n; for example,
		// "PAN2:MOV40" calls ScrollRecTo(40). ScrollRecTo sets RDScrollbar, which is then cleared;
		// if PanelCommand refuses the move, RDScrollbar is set instead.
		if (w.iwrd_wce.StartsWith("PAN" + FrIndex + ":MOV"))
		{
			if (PanelCommand(Glb.PCM_NAVIGATION, (int) ENavCmdType.CT_GOTO, true))
			{
				ScrollRecTo(int.Parse(w.iwrd_wce.Substring(("PAN" + FrIndex + ":MOV").Length)), w);
				RDScrollbar = false;
			}
			else
				RDScrollbar = true;
		}
		if (w.GetParameter("prev" + FrIndex + ".x") != null)
			RD3PanelCommand("prev");
		if (w.GetParameter("find" + FrIndex + ".x") != null)
			RD3PanelCommand("find");
		if (w.GetParameter("search" + FrIndex + ".x") != null)
			RD3PanelCommand("search");
		if (w.GetParameter("delete" + FrIndex + ".x") != null)
			RD3PanelCommand("delete");
		if (w.GetParameter("refresh" + FrIndex + ".x") != null)
			RD3PanelCommand("refresh");
		if (w.GetParameter("cancel" + FrIndex + ".x") != null)
			RD3PanelCommand("cancel");
		if (w.GetParameter("save" + FrIndex + ".x") != null)
			RD3PanelCommand("save");
		if (w.GetParameter("insert" + FrIndex + ".x") != null)
			RD3PanelCommand("insert");
		if (w.GetParameter("dupl" + FrIndex + ".x") != null)
			RD3PanelCommand("dupl");
		if (w.GetParameter("print" + FrIndex + ".x") != null)
			RD3PanelCommand("print");
		if (w.GetParameter("csv" + FrIndex + ".x") != null)
			RD3PanelCommand("csv");
		if (w.GetParameter("att" + FrIndex + ".x") != null)
			RD3PanelCommand("attach");
		if (w.GetParameter("list" + FrIndex + ".x") != null)
			RD3PanelCommand("list");

		
		// There are 16 custom-command slots. Slots 0..7 use TR_CUSTOMCOMMAND shifted left by the
		// slot number; slots 8..15 use negated powers of two, so slot 10 gives -(1 << 2) = -4. The
		// button name is "cc<slot+1><FrIndex>".
		for (zFrmCmdFlg = 0 ; zFrmCmdFlg < 16 ; zFrmCmdFlg++)
		{
			int z_FlagForCommand = 0;
			if (zFrmCmdFlg >= 8)
			{
				switch (zFrmCmdFlg)
				{
					case 8 :  z_FlagForCommand = -(1) ; break;
					case 9 :  z_FlagForCommand = -(1 << 1) ; break;
					case 10:  z_FlagForCommand = -(1 << 2) ; break;
					case 11:  z_FlagForCommand = -(1 << 3) ; break;
					case 12:  z_FlagForCommand = -(1 << 4) ; break;
					case 13:  z_FlagForCommand = -(1 << 5) ; break;
					case 14:  z_FlagForCommand = -(1 << 6) ; break;
					case 15:  z_FlagForCommand = -(1 << 7) ; break; 
				}
			}
			else
				z_FlagForCommand = WebFrame.TR_CUSTOMCOMMAND << zFrmCmdFlg;

			if (IsCommandEnabled(z_FlagForCommand) && WebFrame.CustomCommands[zFrmCmdFlg] != null)
				if (w.GetParameter("cc" + (zFrmCmdFlg + 1) + FrIndex + ".x") != null)
				{
					w.DTTObj.SetRequestName("Command " + WebFrame.CustomCommands[zFrmCmdFlg].Caption, "Panel " + GetDTTCaption() + ": custom command " + WebFrame.CustomCommands[zFrmCmdFlg].Caption, 50);
					w.DTTObj.AddTestItem(iGuid, 32, "Panel " + GetDTTCaption() + " toolbar action", "", ("cc" + (zFrmCmdFlg + 1)));
					w.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone " + WebFrame.CustomCommands[zFrmCmdFlg].Caption + " nella toolbar del pannello " + GetDTTCaption() + " (" + WebFrame.CustomCommands[zFrmCmdFlg].ToolTip + ")");

					PanelCommand(z_FlagForCommand, 0, true);
				}
		}

		// Only the first page button found is honoured.
		for (i = 0 ; i < Pages.Length; i++)
			if (w.GetParameter("page" + FrIndex + "_" + i + ".x") != null)
			{
				w.DTTObj.SetRequestName("Change Page", "Panel " + GetDTTCaption() + ": go to page " + Pages[i].Header, 50);
				set_Page(i);
				w.DTTObj.AddTestItem(Pages[i].iGuid, 33, "Panel " + GetDTTCaption() + " change page", "");
				w.DTTObj.AddHelpItem(0, 0, 0, 0, "Premi il bottone CHANGE-PAGE nella toolbar del pannello " + GetDTTCaption());
				break;
			}

		// For fields with DataType 10 in data status, only the blob delete/upload buttons are
		// checked, and sorting is skipped. The first blob action found ends the loop.
		for (i = 0 ; i < Fields.Length; i++)
		{
			if ((Fields[i].DataType == 10) && Status() == Glb.PS_DATA)
			{
				if (w.GetParameter("delblob" + FrIndex + "_" + i + ".x") != null)
				{
					RD3PanelCommand("delblob" + i);
					break;
				}
				if (w.GetParameter("uplblob" + FrIndex + "_" + i + ".x") != null)
				{
					RD3PanelCommand("upload" + i);
					break;
				}
				continue;
			}
			
			sSortNum = w.GetParameter("sort" + FrIndex + "_" + i + ".x");
			if ((sSortNum != null) && (sSortNum.Length > 0))
			{
				sNum = 0;
				try
				{
					// The y click coordinate is passed to RD3Sort; if it is missing or unparsable,
					// 0 is used. For example, y = 7 calls RD3Sort(i, 7).
					sNum = int.Parse(w.GetParameter("sort" + FrIndex + "_" + i + ".y"));
				}
				catch (Exception) { ; }
				RD3Sort(i, sNum);
			}
		}

		flFldAct = false;
		for (i = 0 ; i < Fields.Length && !flFldAct; i++)
		{
			for (j = 0 ; j < NumRows ; j++)
			{
				if (Fields[i].CanActivate(j))
				{
					if (w.GetParameter("A" + FrIndex + "C" + i + "R" + j + ".x") != null)
					{
						w.DTTObj.SetRequestName("Activate Field", "Panel " + GetDTTCaption() + ": field " + Fields[i].GetDTTCaption() + " activated for row" + (j + 1), 50);
						w.DTTObj.AddTestItem(Fields[i].iGuid, 41, "Panel field " + Fields[i].GetDTTCaption() + " activation", "", (j + "act"));
						w.DTTObj.AddHelpItem(0, 0, 0, 0, "Attiva il campo " + Fields[i].GetDTTCaption() + (Layout() == Glb.PANEL_FORM ? "" : " della riga " + (j + 1)) + " nel panello " + GetDTTCaption());
						Fields[i].Activate(j);
						// RDField is set only when the row index lies within the field's UValues()
						// count.
						if (j < Fields[i].UValues())
							Fields[i].bValues(j).RDField = true;
						flFldAct = true;
						break;
					}
				}
			}
		}

		// Any row-selector click closes a lookup parent. The test and help items are added here
		// only in the non-fast mode, because the fast path in the data half already added them.
		if (Parent.OpenAs != WebForm.OPEN_NONE && Parent.CloseOnSelection)
		{
			for (i = 0 ; i < NumRows ; i++)
				if (w.GetParameter("S" + FrIndex + "R" + i + ".x") != null)
				{
					w.DTTObj.SetRequestName("Lookup Selection", "Lookup " + GetDTTCaption() + " closed", 50);
					if (!w.ParamsObj().UseFastRowSelector)
					{
						w.DTTObj.AddTestItem(iGuid, 35, "Lookup " + GetDTTCaption() + " selection", "", i);
						w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga " + (i + 1) + " nel pannello " + GetDTTCaption());
					}
					MainFrm.UnloadForm(Parent.FormIdx, true);
					break;
				}
		}
	}

	if (NeedAutoSave)
	{
		// AutoSaveSamFl is true only for the duration of UpdateRecords.
		AutoSaveSamFl = true;
		if (MainFrm != null)
			MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 165, "IDPanel.SetStatus", "Panel " + GetDTTCaption() + ": Auto Saving");
		UpdateRecords(MainFrm, true);
		AutoSaveSamFl = false;
		NeedAutoSave = false;
	}

	UpdateIndicator(false);

	// Sub-frames receive the same request with the same flData.
	for (i = 0 ; i < Fields.Length; i++)
		if (Fields[i].SubFrame > 0)
			Parent.Frames[Fields[i].SubFrame].ProcessRequest(w, r, flData);
}

/// <summary>
/// Returns the cached BoundRect unless it is missing or has zero width or height.
/// </summary>
public Rect GetBoundRect()
{
	return GetBoundRect(false);
}

/// <summary>
/// The extent is the furthest right and bottom edge of every present field's header rect and its
/// value rect for the last row, plus a 2 * PAN_OFFS_X margin. Example: a value rect with Left 10
/// and Width 100 makes Width at least 110 before the margin.
/// </summary>
public Rect GetBoundRect(bool recalc)
{
	if (!recalc && BoundRect != null && BoundRect.Width > 0 && BoundRect.Height > 0)
		return BoundRect;

	Rect rTo = new Rect();
	Rect rFrom = new Rect();

	for (int i = 0 ; i < Fields.Length ; i++)
	{
		if (Fields[i].IsPresent())
		{
			rFrom = Fields[i].GetValueRect(PanelMode, (NumRows - 1));
			if ((rFrom.Left + rFrom.Width) > rTo.Width)
				rTo.Width = rFrom.Left + rFrom.Width;
			if ((rFrom.Top + rFrom.Height) > rTo.Height)
				rTo.Height = rFrom.Top + rFrom.Height;
			
			rFrom = Fields[i].GetHeaderRect(PanelMode);
			if ((rFrom.Left + rFrom.Width) > rTo.Width)
				rTo.Width = rFrom.Left + rFrom.Width;
			if ((rFrom.Top + rFrom.Height) > rTo.Height)
				rTo.Height = rFrom.Top + rFrom.Height;
		}
	}

	if (PanelMode == Glb.PANEL_LIST && (Flags & Glb.PAN_SCROLLREC) != 0)
	{
		// A scrolling list is at least ScrollPos + 18 wide.
		int SCR_WIDTH = ScrollPos + 18;
		if (rTo.Width < SCR_WIDTH)
			rTo.Width = SCR_WIDTH;
	}

	rTo.Width = rTo.Width + 2 * Glb.PAN_OFFS_X;
	rTo.Height = rTo.Height + 2 * Glb.PAN_OFFS_X;

	return rTo;
}


// FindData: search data; handles the complete find cycle
//           returns true when FireAfterFind is invoked with the state changed
//
public bool FindData(WebEntryPoint w, bool flEmpty, bool flUpdate)
{
	bool ret = false;

	// Requires QBE status unless flUpdate asks for a re-run of the query.
	if (iStatus != Glb.PS_QBE && !flUpdate)
	{
		if (MainFrm != null)
			MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN, iGuid, 78, "IDPanel.FindData", "Panel " + GetDTTCaption() + ": can't find data (status <> QBE)");
		return ret;
	}

	// Saves the entered criteria before Queries[0] runs the search.
	if (iStatus == Glb.PS_QBE)
		SaveQBE(WebFrame.TR_QBRSAVE);

	if (Queries[0].FindData(w, flEmpty))
	{
		// An empty result for a query with QBE parameters shows an alert, passes through data
		// status and re-enters QBE, so the user can change the criteria. In this case the method
		// returns false.
		if (QBEEmpty && Queries[0].RecordCount() == 0 && !flUpdate && !flEmpty && Queries[0].NumQBEParameters > 0)
		{
			MainFrm.set_AlertMessage(new IDVariant(w.RTCObj.GetConst("D6CE2977-47A4-4BB4-BB6A-D28B1F5D63EB", "Nessun dato trovato. Modificate i criteri di ricerca oppure premete F7 per inserire un nuovo dato")));
			iStatus = Glb.PS_DATA;
			RD3Change(PROP_STATUS);
			EnterQBE();
			RefreshDynProp();
			return ret;
		}

		if (Queries[0].IMDBDataSource == IMDBTable.TABLE_LOCAL || iStatus == Glb.PS_QBE)
		{
			// Status is switched to QBE only while the tips are computed, then restored.
			int tmpStatus = iStatus;
			iStatus = Glb.PS_QBE;
			QBETip = GetQBETips();
			QBETipText = GetQBETips(false);
			RD3Change(PROP_QBETIP);
			iStatus = tmpStatus;
		}
		set_Status(Glb.PS_DATA);
		Queries[0].FillPanel(w);

		RefreshScrollTips();

		if (MainFrm.IsMobile() || MainFrm.IsBootstrap() || IsFluidPanel())
		{
			if (OrgDynRows > 0)
			{
				// Dynamic rows are reset to OrgDynRows when the position, capped at RecordCount,
				// is no greater than OrgDynRows.
				int p = ActualPosition();
				if (p > Queries[0].RecordCount())
					p = Queries[0].RecordCount();
				if (p <= OrgDynRows)
					SetDynRows(OrgDynRows, DynamicHeight);
			}
		}
		
		if (IsDO())
			UpdateDynRows(Queries[0].RecordCount());
		if (!IsDO())
		{
			// Reallocating clears every multiple-selection flag. The array has room for
			// RecordCount + NumRows rows.
			SelectedRows = new bool[Queries[0].RecordCount() + NumRows];
			if (MainFrm.ParamsObj().UseRD3)
				RD3Sendmulti = true;
		}

		// Position and AttR are captured before FireAfterFind and grouping, so ret is true only if
		// those steps moved them.
		int tSaveAtt = AttR;
		int ap = ActualPosition();
		FireAfterFind(flEmpty ? 1 : 0);
		if (GroupingEnabled() && ShowGroups() && GroupingList.Count > 0)
			RefreshGrouping(true);
		
		ret = tSaveAtt != AttR || !(ap == ActualPosition());
		// A start-form panel switches to list layout when more than one record is found, or always
		// on mobile, Bootstrap or fluid panels.
		if ((Flags & Glb.PAN_STARTFORM) != 0 && !flEmpty)
		{
			if (Queries[0].RecordCount() > 1 || MainFrm.IsMobile() || MainFrm.IsBootstrap() || IsFluidPanel())
				set_Layout(Glb.PANEL_LIST);
		}

		ReValidate();
		ResetRD3Cache();
	}
	
	return ret;
}

public void ScrollRecBy(int n, WebEntryPoint w)
{
	ScrollRecBy(n, w, true);
}

public void ScrollRecBy(int n, WebEntryPoint w, bool flCheckStatus)
{
	ScrollRecBy(n, w, flCheckStatus, true);
}

/// <summary>
/// When flCheckStatus is true, the scroll happens only in data status. In update status only the
/// info-message property is marked changed, and in other statuses nothing happens. The shorter
/// overloads pass true for flCheckStatus and flLKE.
/// </summary>
public void ScrollRecBy(int n, WebEntryPoint w, bool flCheckStatus, bool flLKE)
{
	if (!flCheckStatus || iStatus == Glb.PS_DATA)
	{
		set_RDCaption(true);
		Queries[0].ScrollBy(n);
		Queries[0].FillPanel(w, flLKE);
		RDScrollbar = true;
		ReValidate();
	}
	else
		if (iStatus == Glb.PS_UPDATE)
			RD3Change(PROP_INFOMESSAGE);
}

public void ScrollRecTo(int n, WebEntryPoint w)
{
	ScrollRecTo(n, w, true);
}

public void ScrollRecTo(int n, WebEntryPoint w, bool flCheckStatus)
{
	if (!flCheckStatus || iStatus == Glb.PS_DATA)
	{
		set_RDCaption(true);
		Queries[0].ScrollTo(n);
		Queries[0].FillPanel(w);
		RDScrollbar = true;
		ReValidate();
	}
	else
		if (iStatus == Glb.PS_UPDATE)
			RD3Change(PROP_INFOMESSAGE);
}

/// <summary>
/// Builds HTML from an optional icon and the encoded caption. When IndText is set, the status bar
/// is shown and the panel is not collapsed, it appends a status span whose class depends on data,
/// QBE or update status.
/// </summary>
public override String GetCaption(String SrcCaption, WebEntryPoint w)
{
	Parent.Frames[FrIndex].UseSmallIcon(w);

	// HtmlConstraints == 1 selects a CSS class in place of the align attribute on the icon.
	string patt = w.ParamsObj().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle";
	StringBuilder Caption = new StringBuilder();
	
	if (iImage.Length > 0)
		Caption.Append("<img " + patt + " src=\"images/" + iImage + "\" alt=\"\">&nbsp;&nbsp;");	
	Caption.Append(Glb.HTMLEncode(SrcCaption, false, true));
	
	if (IndText.Length > 0 && ShowStatusbar && !Collapsed)
	{
		string indclass = "PanIndData";
		if (Status() == Glb.PS_QBE)
			indclass = "PanIndQbe";
		if (Status() == Glb.PS_UPDATE)
	    indclass = "PanIndUpd";
		Caption.Append(":&nbsp;<span class=" + indclass + ">" + Glb.HTMLEncode(IndText, false, true) + "</span>");
	}
	
	return Caption.ToString();
}

} // end class IDPanel
} // end namespace
