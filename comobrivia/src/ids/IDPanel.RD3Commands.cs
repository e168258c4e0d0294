/*
 * Turns client requests on a panel into panel operations: row checkbox changes, toolbar commands,
 * column header clicks, page tab clicks, value edits and field clicks. Each handler records a
 * request name plus test and help items on MainFrm.DTTObj, then calls panel operations such as
 * PanelCommand, set_Page, AddToSortList or Field.Activate. Every entry point except RD3MultiSel
 * and RD3ValChange calls RD3EndRequest first. Row numbers sent by the client are turned into
 * indexes into the field value arrays by subtracting Queries[0].GetAttRecNumber(), except in
 * grouping or QBE status. Flags such as RD3ChangeSel, RD3Validate, RD3SendChange and SendPositions
 * are set as side effects.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace com.obrivia.ids
{
	public sealed partial class IDPanel : WebFrame
		{
		/// <summary>
		/// Sets the selection of one row to check and returns true only when its state actually
		/// changed. If the row already has the requested state, nothing is changed or logged and
		/// false is returned.
		/// </summary>
		internal bool RD3MultiSel(int row, bool check)
		{			
			bool res = false;			
			// With grouping shown, the incoming row is used as the selection index as is, and the
			// log shows it unchanged rather than 1-based.
			if(IsShowingGrouping())
			{
				if(IsRowSelected(row) != check)
				{
					// RD3ChangeSel is raised only when the selection really differs, so a repeated
					// identical checkbox event leaves it untouched.
					RD3ChangeSel = true;										
					res = true;
					SetRowSelected(check, row);
					MainFrm.DTTObj.SetRequestName("Row Multi-Selection","Panel " + GetDTTCaption() + " row multi-selection",30);	
					MainFrm.DTTObj.AddTestItem(iGuid,30, "Panel " + GetDTTCaption() + " " + row + " record selected","", row);
					MainFrm.DTTObj.AddHelpItem(0,0,0,0, (check?"Seleziona":"Deseleziona") + " la riga " + row + " del pannello " + GetDTTCaption() + " usando il check accanto alla riga stessa");
				}
				return res;
			} 
			// Without grouping the row is relative to the current record window. For example, row
			// 2 with GetAttRecNumber() 40 selects record 42.
			if(IsRowSelected(Queries[0].GetAttRecNumber() + row) != check)
			{
				RD3ChangeSel = true;				
				res = true;
				SetRowSelected(check, Queries[0].GetAttRecNumber() + row);
				MainFrm.DTTObj.SetRequestName("Row Multi-Selection","Panel " + GetDTTCaption() + " row multi-selection",30);	
				// The logged row number here is 1-based (row+1), unlike the grouped branch.
				MainFrm.DTTObj.AddTestItem(iGuid,30, "Panel " + GetDTTCaption() + " " + (row+1) + " row selected","", row);
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, (check?"Seleziona":"Deseleziona") + " la riga " + (row+1) + " del pannello " + GetDTTCaption() + " usando il check accanto alla riga stessa");				
			}		
			return res;
		}
		
		/// <summary>
		/// Dispatches one toolbar command string. Most commands are exact matches. delblob, upload
		/// and cb carry a numeric suffix and are matched by prefix. An unknown string does nothing
		/// beyond RD3EndRequest.
		/// </summary>
		internal void RD3PanelCommand(string cmd)
		{		
			bool res;		
			int oldidx;
			int endidx;
			int checqbit;
			// Runs before any command is examined, including unknown ones.
			RD3EndRequest();
			if(cmd.Equals("lock"))
			{		
				// The lock state changes only in QBE or DATA status. Otherwise the flag is left as
				// it was, and only the frame change below can run.
				if(iStatus == Glb.PS_QBE || iStatus == Glb.PS_DATA)
				{
					MainFrm.DTTObj.SetRequestName("Lock Panel","Panel " + GetDTTCaption() + ": locked",50);	
					MainFrm.DTTObj.AddTestItem(iGuid,31, "Panel " + GetDTTCaption() + " locked","", "lock");
					MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Blocca il pannello " + GetDTTCaption());
					set_Locked(true);
					set_RD(true);
					RD3FrameChange(RD3Glb.WFR_LOCKED, false);
				}
				// A second WFR_LOCKED frame change is sent depending on ToolbarEventDef. With the
				// client-side bit set, it is sent when the panel is still unlocked after the
				// request, which covers statuses where the lock above was skipped. Without that
				// bit, it is sent whenever the panel is locked.
				if((ToolbarEventDef & RD3Glb.EVENT_CLIENTSIDE) > 0)
				{
					if(!Locked()) RD3FrameChange(RD3Glb.WFR_LOCKED);						
				}
				else
				{
					if(Locked()) RD3FrameChange(RD3Glb.WFR_LOCKED);
				}
			}
			else if(cmd.Equals("unlock"))
			{		
				if(iStatus == Glb.PS_QBE || iStatus == Glb.PS_DATA)
				{
					MainFrm.DTTObj.SetRequestName("Unlock Panel","Panel " + GetDTTCaption() + ": unlocked",50);	
					MainFrm.DTTObj.AddTestItem(iGuid,31, "Panel " + GetDTTCaption() + " unlocked","", "lock");
					MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Sblocca il pannello " + GetDTTCaption());
					set_Locked(false);
					set_RD(true);
					RD3FrameChange(RD3Glb.WFR_LOCKED, false);
				}	
				// Mirror of the lock case. With the client-side bit, the change is resent if the
				// panel is still locked; otherwise it is resent if it is unlocked.
				if((ToolbarEventDef & RD3Glb.EVENT_CLIENTSIDE) > 0)
				{
					if(Locked()) RD3FrameChange(RD3Glb.WFR_LOCKED);						
				}
				else
				{
					if(!Locked()) RD3FrameChange(RD3Glb.WFR_LOCKED);
				}
			}
			else if(cmd.Equals("top"))
			{		
				MainFrm.DTTObj.SetRequestName("Go Top","Panel " + GetDTTCaption() + ": go to top",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "top");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone TOP nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_NAVIGATION, 0);
			}
			else if(cmd.Equals("prev"))
			{		
				// endidx is where the position lands when a full page back is taken. For example,
				// position 21 with NumRows 10 gives 12.
				endidx = ActualPosition() - NumRows + 1;
				MainFrm.DTTObj.SetRequestName("Previous Page","Panel " + GetDTTCaption() + ": previous page",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "prev");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone PREVIOUS nella toolbar del pannello " + GetDTTCaption());
				// Glb.PCM_NAVIGATION is passed as the first argument and the real navigation as the second;
				// next and bottom follow the same pattern.
				PanelCommand(Glb.PCM_NAVIGATION, (int) ENavCmdType.CT_PREV);
				// With deferred toolbar events in DATA status, the record number and row are also
				// flagged changed (with false) when the position ended on endidx.
				if(ToolbarEventDef == RD3Glb.EVENT_DEFERRED && ActualPosition() == endidx && Status() == Glb.PS_DATA)
				{					
					RD3Change(PROP_RECNUM, false);
					RD3Change(PROP_ROW, false);
				}
			}
			else if(cmd.Equals("next"))
			{		
				// For example, position 11 with NumRows 10 gives endidx 20, the position after a
				// full page forward.
				endidx = ActualPosition() + NumRows - 1;
				MainFrm.DTTObj.SetRequestName("Next Page","Panel " + GetDTTCaption() + ": next page",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "next");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone NEXT nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_NAVIGATION, (int) ENavCmdType.CT_NEXT);
				if(ToolbarEventDef == RD3Glb.EVENT_DEFERRED && ActualPosition() == endidx && Status() == Glb.PS_DATA)
				{					
					RD3Change(PROP_RECNUM, false);
					RD3Change(PROP_ROW, false);						
				}
			}
			else if(cmd.Equals("bottom"))
			{		
				MainFrm.DTTObj.SetRequestName("Go Bottom","Panel " + GetDTTCaption() + ": go to bottom",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "bottom");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone BOTTOM nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_NAVIGATION, (int) ENavCmdType.CT_LAST);
			}
			else if(cmd.Equals("search"))
			{		
				MainFrm.DTTObj.SetRequestName("Search Data","Panel " + GetDTTCaption() + ": search data",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "search");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone SEARCH nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_SEARCH, 0);
			}
			else if(cmd.Equals("find"))
			{		
				MainFrm.DTTObj.SetRequestName("Find Data","Panel " + GetDTTCaption() + ": find data",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "find");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone FIND nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_FIND, 0);
			}
			else if(cmd.Equals("list"))
			{		
				// oldidx keeps the mode from before the toggle, so the deferred check below can
				// tell whether PanelCommand changed it. The captions treat PanelMode 0 as LIST.
				oldidx = PanelMode;
				MainFrm.DTTObj.SetRequestName("Change panel mode","Panel " + GetDTTCaption() + ": mode change from " + (PanelMode==0?"LIST":"FORM")  + " to " + (PanelMode==0?"FORM":"LIST") ,50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "list");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone FORM-LIST nella toolbar del pannello " + GetDTTCaption() + " (il pannello cambia stato in "+ (PanelMode==0?"FORM":"LIST") +")");
				PanelCommand(Glb.PCM_FORMLIST, 0);
				// With deferred events, an unchanged mode resends PROP_MODE. A changed mode
				// resends PROP_DYNROWS (with false) only when DynamicRows is 0.
				if(ToolbarEventDef == RD3Glb.EVENT_DEFERRED)
				{
					if(PanelMode == oldidx) RD3Change(PROP_MODE);						
					else if(DynamicRows == 0) RD3Change(PROP_DYNROWS, false);	
				}
			}
			else if(cmd.Equals("cancel"))
			{		
				MainFrm.DTTObj.SetRequestName("Cancel Update","Panel " + GetDTTCaption() + ": undo changes",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "cancel");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone UNDO nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_CANCEL, 0);
			}
			else if(cmd.Equals("refresh"))
			{		
				MainFrm.DTTObj.SetRequestName("Refresh Query","Panel " + GetDTTCaption() + ": refresh query",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "refresh");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone REFRESH nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_REQUERY, 0);
			}
			else if(cmd.Equals("csv"))
			{		
				MainFrm.DTTObj.SetRequestName("Export Data","Panel " + GetDTTCaption() + ": export",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "csv");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone EXCEL nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_CSV, 0);
			} 			
			else if(cmd.Equals("save"))
			{		
				MainFrm.DTTObj.SetRequestName("Update Data","Panel " + GetDTTCaption() + ": update data",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "save");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone UPDATE nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_UPDATE, 0);
			}
			else if(cmd.Equals("delete"))
			{		
				MainFrm.DTTObj.SetRequestName("Delete Record","Panel " + GetDTTCaption() + ": delete record",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "delete");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone DELETE nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_DELETE, 0);

			}			 	
			else if(cmd.Equals("insert"))
			{		
				MainFrm.DTTObj.SetRequestName("Insert Row","Panel " + GetDTTCaption() + ": go to new row",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "insert");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone NEW nella toolbar del pannello " + GetDTTCaption());
				// res keeps the result of the insert so a failed insert can be detected.
				res = PanelCommand(Glb.PCM_INSERT, 0);
				// When the panel is locked, inserting while locked is enabled, and the insert
				// returned false, the lock frame change is resent.
				if(Locked() && EnableInsertWhenLocked() && !res)
				{
					RD3FrameChange(RD3Glb.WFR_LOCKED);				
				}
			}			
			else if(cmd.Equals("dupl"))
			{		
				MainFrm.DTTObj.SetRequestName("Duplicate Row","Panel " + GetDTTCaption() + ": duplicate record",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "dupl");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone DUPLICATE nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_DUPLICATE, 0);
			}			
			else if(cmd.Equals("print"))
			{		
				MainFrm.DTTObj.SetRequestName("Print Data","Panel " + GetDTTCaption() + ": print",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "print");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone PRINT nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_PRINT, 0);
			}
			else if(cmd.Equals("group"))
			{		
				MainFrm.DTTObj.SetRequestName("Grouping","Panel " + GetDTTCaption() + ": Handle Grouping",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "grouping");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone RAGGRUPPA nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_GROUP, 0);
			}
			else if(cmd.Equals("attach"))
			{		
				MainFrm.DTTObj.SetRequestName("Open Attachment Form","Panel " + GetDTTCaption() + ": Open Attachment",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "att");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone GRAFFETTA nella toolbar del pannello " + GetDTTCaption());
				PanelCommand(Glb.PCM_ATTACH, 0);
			}
			else if(cmd.StartsWith("delblob"))
			{					
				// The blob field index follows the 7 characters of "delblob". TryParse leaves 0 on
				// failure, so a bare or non-numeric suffix targets field 0. An index outside
				// Fields returns with nothing done.
				int idx = 0;
				int.TryParse(cmd.Substring(7), out idx);
				if(idx < 0 || idx >= Fields.Length) return;
				// set_RD(true) is called before the blob is deleted.
				set_RD(true);
				MainFrm.DTTObj.SetRequestName("Delete Blob","Panel " + GetDTTCaption() + ": delete Blob",50);	
				Fields[idx].DeleteBlob(MainFrm);
				// GetConst receives a key and the default Italian text, which says the document
				// was deleted.
				SetInfoMessage(MainFrm.RTCObj.GetConst("C2AC5078-2E12-4B35-AFCA-611D9EA24BB7", "Il documento è stato cancellato."));
			}
			else if(cmd.StartsWith("upload"))
			{					
				// The icon markup in the upload hint depends on the HTML constraints setting: a
				// class attribute with 1, the align attribute otherwise.
				string layout = MainFrm.ParamsObj().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle";
				int idx = 0;
				// Same parsing rules as delblob, with the 6-character "upload" prefix; a bare
				// "upload" targets field 0.
				int.TryParse(cmd.Substring(6), out idx);
				if(idx < 0 || idx >= Fields.Length) return;
				MainFrm.DTTObj.SetRequestName("Upload Blob","Panel " + GetDTTCaption() + ": upload Blob",50);	
				// The field is put into upload mode. The message asks the user to fill in the file
				// and press the upload icon again, and says an empty field uploads nothing.
				Fields[idx].EnterUploadMode(true);
				SetInfoMessage(MainFrm.RTCObj.GetConst("D47E7A4C-A11A-4170-B5FC-F9A8AACD4B9A", "Indica nel campo il file da caricare sul server, poi premi ancora <img " + layout + " src=\"images/upload.gif\" alt=\"\"> per confermare. Se lasci il campo vuoto, nessun file verrà caricato."));
			}  
			else if(cmd == "seltog")
			{
				// Toggles row selectors. Turning them off also calls SetRDRowSel(-1, true).
				if(ShowMultipleSel())
				{
					set_ShowMultipleSel(false, true);
					SetRDRowSel(-1, true);
					MainFrm.DTTObj.SetRequestName("Show row selectors","Panel " + GetDTTCaption() + " show row selector",50);	
					MainFrm.DTTObj.AddTestItem(iGuid,34, "Panel " + GetDTTCaption() + " show row selectors","", "chks");
					MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Mostra i row selector del pannello " + GetDTTCaption() + " usando l'apposito comando");
				} 
				else
				{
					set_ShowMultipleSel(true, true);
					MainFrm.DTTObj.SetRequestName("Hide row selectors","Panel " + GetDTTCaption() + " hide row selector",50);	
					MainFrm.DTTObj.AddTestItem(iGuid,34, "Panel " + GetDTTCaption() + " hide row selectors","", "chks");
					MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Mostra i checkbox delle righe del pannello " + GetDTTCaption() + " usando l'apposito comando");
				}
				// Set in both branches of the toggle.
				SendPositions = true;
			}
			else if(cmd == "selnone")
			{
				// ChangeSelection is called with 0 for deselect-all here and with 2 for select-all
				// below.
				ChangeSelection(0);
				MainFrm.DTTObj.SetRequestName("No rows selected","Panel " + GetDTTCaption() + " MultiSelRow",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,34, "Panel " + GetDTTCaption() + " deselect all rows","", "chkn");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "De-seleziona tutte le righe del pannello " + GetDTTCaption() + " usando l'apposito comando");
				SendPositions = true;
			}
			else if(cmd == "selall")
			{
				ChangeSelection(2);
				MainFrm.DTTObj.SetRequestName("All rows selected","Panel " + GetDTTCaption() + " MultiSelRow",50);	
				MainFrm.DTTObj.AddTestItem(iGuid,34, "Panel " + GetDTTCaption() + " select all rows","", "chka");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Seleziona tutte le righe del pannello " + GetDTTCaption() + " usando l'apposito comando");
				SendPositions = true;
			}
			else if(cmd.StartsWith("cb"))
			{
				// Custom command number after "cb". Numbers 0 to 7 map to Glb.PCM_CUSTOM1 shifted
				// left, for example cb3 gives Glb.PCM_CUSTOM1 << 3. Numbers 8 to 15 map to negative
				// single-bit values from -1 to -128. Any other value of 16 or more leaves the bit
				// at 0.
				int fld = 0;
				// A bare or non-numeric suffix parses to 0, so "cb" alone refers to the first
				// custom command.
				int.TryParse(cmd.Substring(2), out fld);
				checqbit = 0;
				if(fld >= 8)
				{
					switch(fld)
					{
						case 8  : checqbit = -1; break;
						case 9  : checqbit = -2; break;
						case 10 : checqbit = -4; break; 
						case 11 : checqbit = -8; break;
						case 12 : checqbit = -16; break;
						case 13 : checqbit = -32; break; 
						case 14 : checqbit = -64; break;
						case 15 : checqbit = -128; break;		
					}
				}
				else
				{
					checqbit = Glb.PCM_CUSTOM1 << fld;
				}
				// Runs only when fld indexes CustomCommands, IsCommandEnabled accepts the computed
				// bit, and the entry is not null. A negative fld is rejected here. After the
				// command, SendPositions is cleared.
				if(fld >= 0 && fld < CustomCommands.Length && IsCommandEnabled(checqbit) && CustomCommands[fld] != null)
				{
					MainFrm.DTTObj.SetRequestName("Command " + CustomCommands[fld].Caption,"Panel " + GetDTTCaption() + ": custom command " + CustomCommands[fld].Caption,50);	
					// The test item names the command 1-based, so cb0 is logged as "cc1".
					MainFrm.DTTObj.AddTestItem(iGuid,32, "Panel " + GetDTTCaption() + " toolbar action","", "cc" + (fld+1));
					MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone " + CustomCommands[fld].Caption + " nella toolbar del pannello " + GetDTTCaption()+ " (" + CustomCommands[fld].ToolTip + ")");
					PanelCommand(checqbit, 0);
					SendPositions = false;
				}				
			} 
		}
				
		/// <summary>
		/// Handles a click on the header of field fldidx, with yp as the click position or code. A
		/// field with IdxPanel below 0 is activated on row 0 instead of being sorted. Otherwise the
		/// sort direction flag first is computed and FireOnSorting may cancel. Then the sort list,
		/// or the grouping list while groups are shown, is updated.
		/// </summary>
		internal void RD3Sort(int fldidx, int yp)
		{
			// RD3EndRequest runs even when fldidx turns out to be out of range.
			RD3EndRequest();			
			bool first;						
			IDVariant cancel;
			string qbe;
			if(fldidx < 0 || fldidx >= Fields.Length) return;
			if(Fields[fldidx].IdxPanel < 0)
			{
				MainFrm.DTTObj.SetRequestName("Activate Field","Panel " + GetDTTCaption() + ": field " + Fields[fldidx].GetDTTCaption() + " activated",50);	
				MainFrm.DTTObj.AddTestItem(Fields[fldidx].iGuid,41, "Panel field " + Fields[fldidx].GetDTTCaption() + " activation","", "0act");
				MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Attiva il campo " + Fields[fldidx].GetDTTCaption() + (Layout() == 1?"":" della riga 1 nel panello " + GetDTTCaption()));
				Fields[fldidx].Activate(0);
			}
			else
			{	
				first = false;
				// When sorting is always on, or a QBE header or visibility control is used, first
				// comes from yp against the threshold 6, reversed for the classic theme. For
				// example, yp 8 gives true in classic and false otherwise. Otherwise first is true
				// when the field's SortMode is 0 or below.
				if(MainFrm.ParamsObj().PanelsSortAlways || UseListQBEHeader() || HasListVisibilityControl() )
				{						
					if(MainFrm.ParamsObj().Theme.Equals("classic"))
					{
						first = (yp > 6); 
					}
					else
					{
						first = (yp < 6);
					}
				}
				else
				{
					first = Fields[fldidx].SortMode <= 0;
				}

				// cancel starts false, and handlers of the sorting event can set it to stop the
				// sort.
				cancel = new IDVariant(false);
				FireOnSorting(fldidx, cancel);
				if(cancel.isFalse())
				{

					// Plain sorting applies when grouping is disabled or groups are not shown.
					if(!GroupingEnabled() || !ShowGroups())
					{
						// The list is reset unless Shift is held, so Shift adds the field to the
						// existing sort. Ctrl also resets it, except when a QBE header or
						// visibility control is used; there only this field is removed below.
						if(!MainFrm.ShiftKey() || (MainFrm.CtrlKey() && !UseListQBEHeader() && !HasListVisibilityControl() ))
						{
							ResetSortList();
						} 
						if(MainFrm.CtrlKey())
						{										
							if(UseListQBEHeader() || HasListVisibilityControl() )
							{
								RemoveFromSortList(fldidx);
							}
							MainFrm.DTTObj.SetRequestName("Reset Sort","Panel " + GetDTTCaption() + ": reset sort",50);	
							MainFrm.DTTObj.AddTestItem(Fields[fldidx].iGuid,34, "Panel " + GetDTTCaption() + " reset sort detected","", "sort");
							MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone SORT sul campo  " + Fields[fldidx].GetDTTCaption() + " nel pannello " + GetDTTCaption() + " tenendo premuto il tasto CTRL");									
						}
						else
						{						
							AddToSortList(fldidx, first);
							MainFrm.DTTObj.SetRequestName("Sort Data","Panel " + GetDTTCaption() + ": sort data",50);	
							MainFrm.DTTObj.AddTestItem(Fields[fldidx].iGuid,34, "Panel " + GetDTTCaption() + " sort detected","", "sort");
							MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone SORT sul campo  " + Fields[fldidx].GetDTTCaption() + " nel pannello " + GetDTTCaption() + (MainFrm.ShiftKey()?" tenendo premuto il tasto SHIFT":""));
						}
						EnableSorting();
				
						// A requery follows only with RefreshOnSort on and IMDBDataSource equal to
						// -1.
						if(RefreshOnSort && Queries[0].IMDBDataSource == -1)
						{
							if(IsDO())
							{
								// For a DO panel the query is refreshed only when the collection
								// exists, a row limit is set, more elements remain, and it has no
								// modifications. In that case only part of the data is loaded, so
								// the new order is applied to the full set.
								if(Queries[0].IDColl != null && (Queries[0].MaxRows > 0 || Queries[0].IDColl.MaxRows > 0) && Queries[0].IDColl.HasMoreElements && !Queries[0].IDColl.IsModified()) 
								{
									RefreshQuery(MainFrm);
								}
							}
							else
							{
								// Otherwise a requery happens only in DATA status when the loaded
								// count exactly equals MaxRows. A non-empty sorting string s
								// becomes " order by s" in the query's ORDER BY text; an empty one
								// sets it empty. Then EnterQBE and FindData rerun the search.
								if(Queries[0].MaxRows > 0 && Queries[0].RecordCount() == Queries[0].MaxRows && Status() == Glb.PS_DATA)
								{
									qbe = SortingListStr();
									if(qbe.Length > 0) qbe = " order by " + qbe;
									Queries[0].SetText(Glb.SQL_ORDERBY, qbe);										
									EnterQBE();
									FindData(MainFrm, false, false);
								}
							}
						}							
					}
					else
					{
						// With a QBE header or visibility control, yp -1 or -2 moves the field out
						// of the grouping list and into the sort list.
						if((UseListQBEHeader() || HasListVisibilityControl() ) && (yp == -1 || yp == -2))
						{
							RemoveFromGroupingList(fldidx);
							AddToSortList(fldidx, first);
						} 
						else
						{									
							// Same reset rule as for sorting, applied to the grouping list.
							if(!MainFrm.ShiftKey() || (MainFrm.CtrlKey() && !UseListQBEHeader() && !HasListVisibilityControl() ))
							{
								ResetGroupList();
							}
							if(MainFrm.CtrlKey())
							{												
								if(UseListQBEHeader() || HasListVisibilityControl() )
								{
									RemoveFromSortList(fldidx);
								}
								MainFrm.DTTObj.SetRequestName("Reset Grouping","Panel " + GetDTTCaption() + ": reset grouping",50);	
								MainFrm.DTTObj.AddTestItem(Fields[fldidx].iGuid,34, "Panel " + GetDTTCaption() + " reset grouping detected","", "grouping");
								MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone SORT sul campo  " + Fields[fldidx].GetDTTCaption() + " nel pannello " + GetDTTCaption() + " tenendo premuto il tasto CTRL");
								SendPositions = true;
							}
							else
							{		
								// yp 2 only removes the field from grouping, without adding it
								// anywhere.
								if((UseListQBEHeader() || HasListVisibilityControl() ) && yp == 2)
								{
									RemoveFromGroupingList(fldidx);						
								}
								else
								{
									if(UseListQBEHeader() || HasListVisibilityControl() )
									{
										RemoveFromSortList(fldidx);
									}
									AddToGroupingList(fldidx, first);
									MainFrm.DTTObj.SetRequestName("Group Data","Panel " + GetDTTCaption() + ": group data",50);	
									MainFrm.DTTObj.AddTestItem(Fields[fldidx].iGuid,34, "Panel " + GetDTTCaption() + " grouping detected","", "grouping");
									MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone SORT sul campo  " + Fields[fldidx].GetDTTCaption() + " nel pannello " + GetDTTCaption() + (MainFrm.ShiftKey()?" tenendo premuto il tasto SHIFT":""));
								}
							}
						}
						// Grouping is refreshed after every change made in the grouping branch.
						RefreshGrouping(true);									
					}
				}
			}
		}
		
		/// <summary>
		/// Switches to the first page whose GetRD3Ident equals pageid. If no page matches, nothing
		/// happens beyond RD3EndRequest.
		/// </summary>
		internal void RD3SelectPage(string pageid)
		{
			int oldpage;
			int i;
			RD3EndRequest();
			oldpage = Page();
			for(i=0; i<Pages.Length; i++)
			{					
				if(Pages[i].GetRD3Ident().Equals(pageid))
				{
					MainFrm.DTTObj.SetRequestName("Change Page","Panel " + GetDTTCaption() + ": go to page " + Pages[i].Header,50);	
					set_Page(i);
					MainFrm.DTTObj.AddTestItem(Pages[i].iGuid,33, "Panel " + GetDTTCaption() + " change page","");
					MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Premi il bottone CHANGE-PAGE nella toolbar del pannello " + GetDTTCaption());
					// With deferred page-click events, when set_Page left the page unchanged,
					// RD3Change(4) is still sent.
					if(PageClickEventDef == RD3Glb.EVENT_DEFERRED && Page() == oldpage) 
					{
						RD3Change(4);		
					}
					break;
				}
			}					
		}

		/// <summary>
		/// Applies a value edited on the client. id holds colon-separated parts: the row number
		/// sits between the first and second colon, and the field index between the second and
		/// third. For example, "p:45:3:v" gives row 45 and field 3. int.Parse throws if those parts
		/// are not integers. This method does not call RD3EndRequest.
		/// </summary>
		internal bool RD3ValChange(string id, string value)
		{
			int rowno;
			int fldidx;
			bool val;
			int first = id.IndexOf(":");
			int second = id.IndexOf(":", first+1);
			int third = id.IndexOf(":", second+1);
			rowno = int.Parse(id.Substring(first+1, second-first-1));
			fldidx = int.Parse(id.Substring(second+1, third-second-1));	
			if(Status() == Glb.PS_QBE)
			{
				rowno = 0; // in find mode there is a single row
			}
			else
			{
				// For example, row 45 with GetAttRecNumber() 40 becomes value index 5.
				rowno = rowno - Queries[0].GetAttRecNumber();
			}
			// An index out of range returns false with no changes.
			if(fldidx < 0 || fldidx >= Fields.Length || rowno < 0 || rowno >= Fields[fldidx].Values.Length)
			{
				return false;
			}
		
			// The result of ProcessRowChange drives the validate, modified and send flags and is
			// the method's return value.
			val = Fields[fldidx].ProcessRowChange(MainFrm, value, rowno);
			if(val)
			{
				RD3Validate = true;
				SetModified(MainFrm);
				RD3SendChange = true;
			} 
			// When the stored text already equals the incoming value and the field has the tested
			// flag bit, the text change on that value is cleared, so it is not flagged as changed.
			if(Fields[fldidx].Values[rowno].Text.Equals(value) && (Fields[fldidx].Flags & 67108864) != 0)
			{						
				Fields[fldidx].Values[rowno].RD3Change(RD3Glb.VAL_TEXT, false);
				Fields[fldidx].Values[rowno].RD3ResetChange();			
			}
			// Only fields with IdxPanel strictly above 0 update lookups. Parent.IdxFieldActived
			// holds fldidx while each query from index 1 runs UpdateLKE, and is reset to 0
			// afterwards. Queries[0] is skipped.
			if(Fields[fldidx].IdxPanel > 0)
			{
				Parent.IdxFieldActived = fldidx;			
				for(int i=1; i<Queries.Length; i++)
				{
					if(Queries[i].UpdateLKE(MainFrm)) 
					{
						RD3Validate = true;
						SetModified(MainFrm);
					}
				}
				Parent.IdxFieldActived = 0;
			}
			// The lookup updates do not change the returned value.
			return val;
		}

		/// <summary>
		/// Activates a clicked field on a row, using the same id format and row conversion as
		/// RD3ValChange. An out-of-range field or row is ignored silently.
		/// </summary>
		internal void RD3ValClick(string id)
		{
			int rowno;
			int fldidx;
			RD3EndRequest();
			int first = id.IndexOf(":");
			int second = id.IndexOf(":", first+1);
			int third = id.IndexOf(":", second+1);
			rowno = int.Parse(id.Substring(first+1, second-first-1));
			fldidx = int.Parse(id.Substring(second+1, third-second-1));
			if(Status() == Glb.PS_QBE)
			{
				rowno = 0; // in find mode there is a single row
			}
			else
			{
				rowno = rowno - Queries[0].GetAttRecNumber();
			}
			if(fldidx < 0 || fldidx >= Fields.Length || rowno < 0 || rowno >= Fields[fldidx].Values.Length)
			{
				return;
			}
			// The request name and help text show the row 1-based, while the test item uses the
			// 0-based row.
			MainFrm.DTTObj.SetRequestName("Activate Field","Panel " + GetDTTCaption() + ": field " + Fields[fldidx].GetDTTCaption() + " activated for row" + (rowno+1),50);	
			MainFrm.DTTObj.AddTestItem(Fields[fldidx].iGuid,41, "Panel field " + Fields[fldidx].GetDTTCaption() + " activation","", rowno+"act");
			MainFrm.DTTObj.AddHelpItem(0,0,0,0, "Attiva il campo " + Fields[fldidx].GetDTTCaption() + (Layout() == 1?"":" della riga " + (rowno+1)) +" nel panello " + GetDTTCaption());
			Fields[fldidx].Activate(rowno);
		}
	}
}
