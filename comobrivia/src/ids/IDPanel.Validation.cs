/*
 * Implements part of the data panel: status changes, sorting, search filters, blob upload limits,
 * field text, validation and event forwarding. Most methods work on Fields, whose cells are read
 * through bValues(row), and on Queries[0], the master query backed by an in-memory database.
 * ValidatingRow is shared state: -1 means the cell is read at AttR, the current row, and any other
 * value points reads and writes at that row while validation or a selection event runs. Changes
 * are queued for the client with RD3Change and redraw flags. Each Fire method writes a trace
 * message and then calls the matching Parent handler.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using com.obrivia.doc;
using System.Web.SessionState;

namespace com.obrivia.ids
{
	public sealed partial class IDPanel : WebFrame
	{
		#region Status
		/// <summary>
		/// Returns the stored iStatus; only set_Status applies side effects when the status
		/// changes.
		/// </summary>
		public int Status()
		{
			return iStatus;
		}

		/// <summary>
		/// Nothing happens when the new status equals the old one. iStatus is assigned first, so
		/// the caption refresh, the grouping event and Parent.OnChangeStatus already see the new
		/// status, while the handler gets the previous one as an IDVariant.
		/// </summary>
		new public void set_Status(int NewStatus)
		{
			int OldStatus = iStatus;
			iStatus=NewStatus;

			if (NewStatus!=OldStatus)
			{            
				set_RDCaption(true);
				RDScrollbar=true;
				RD3Change(PROP_STATUS);

				// Any status other than Glb.PS_QBE resets InitStatus to Glb.INITST_SEARCH.
				if (NewStatus!=Glb.PS_QBE) InitStatus=Glb.INITST_SEARCH;

				//We need to call RST_GRPSEL when returning from search state, becasue the panel
				//will most likely sort its data by group filed value when back
				if(GroupingEnabled() && ShowGroups() && iStatus==Glb.PS_QBE)
					MainFrm.RD3AddEvent("rstgrp", GetRD3Ident());
		
				if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 36, "IDPanel.SetStatus", "Panel " + GetDTTCaption() + ": status changed from " + DecodeStatus(OldStatus) + " to " + DecodeStatus(NewStatus));
				Parent.OnChangeStatus(this,new IDVariant(OldStatus));
			}
		}

		#endregion

		#region Native styles
		/// <summary>
		/// These style getters read from VS using iVisualStyle; the colour, gradient and opacity
		/// getters use the body attribute.
		/// </summary>
		public int OffsetRow()
		{
			return VS.RowOffset(iVisualStyle);
		}
		public int OffsetHeader()
		{
			return VS.HeaderOffset(iVisualStyle);
		}
		public int BackColor()
		{
			return VS.Color(iVisualStyle,VisAttrList.ATT_BODY);
		}
		public int BackGradColor()
		{
			// The gradient colour is reported only when a body colour exists; a BackColor of -1
			// also gives -1 here.
			return (BackColor() != -1) ? VS.GradCol(iVisualStyle, VisAttrList.ATT_BODY) : -1; 
		}
		public int BackGradDir()
		{
			return VS.GradDir(iVisualStyle, VisAttrList.ATT_BODY);
		}
		public int Opacity()
		{
			return VS.Opacity(iVisualStyle, VisAttrList.ATT_BODY);
		}
		#endregion

		#region Sort

		/// <summary>
		/// Clears the sort mode on every listed field and on its linked field (SortFld). Each
		/// caption is flagged for redraw, but a sort-mode delta is queued only where the mode was
		/// not already 0.
		/// </summary>
		public void ResetSortList()
		{
			//Unmark all fields in the sort list
			IEnumerator lstEnum=SortingList.GetEnumerator();
			while (lstEnum.MoveNext()) 
			{
				PField SortPField=(PField)lstEnum.Current;
				if (SortPField.SortMode!=0) SortPField.RD3Change(RD3Glb.FLD_SORTMODE);
				SortPField.SortMode=0;
				SortPField.RDCaption=true;
				if (SortPField.SortFld!=-1)
				{
					if (Fields[SortPField.SortFld].SortMode!=0) Fields[SortPField.SortFld].RD3Change(RD3Glb.FLD_SORTMODE);
					Fields[SortPField.SortFld].SortMode=0;
					Fields[SortPField.SortFld].RDCaption=true;
				}
			}
			SortingList.Clear();

			//Remove the scrolling tips for sorting		
			ClearScrollTips();
		}

		/// <summary>
		/// The sort is always recorded on the linked field when SortFld is set. Fields that don't
		/// resolve to the master panel are ignored. A field already in the list keeps its position
		/// and only changes direction. SortMode is 1 for ascending, -1 for descending and 0 for
		/// none.
		/// </summary>
		public void AddToSortList(int FldIdx,bool Ascending)
		{
			//If the field is linked to another one then use the liked one for the sort
			PField SortPField=Fields[FldIdx];
			if (SortPField.SortFld!=-1) SortPField=Fields[SortPField.SortFld];
			if (SortPField.IdxPanel!=WebFrame.IDX_PANEL_MASTER) return;

			//Add the master field to the dynamic sorting list
			if (SortingList.IndexOf(SortPField)==-1) SortingList.Add(SortPField);
		
			//Set the sort mode to given field
			SortPField.RD3Change(RD3Glb.FLD_SORTMODE);
			// Example: AddToSortList(4, false) with Fields[4].SortFld = 9 appends Fields[9] with
			// mode -1, and Fields[4] is also set to -1 so its header shows the arrow. Without a
			// link, both writes hit the same field.
			SortPField.SortMode=Ascending?1:-1;

			//If the masterfied is linked to another field set the sortmode in the original panel as well
			Fields[FldIdx].RD3Change(RD3Glb.FLD_SORTMODE);
			Fields[FldIdx].SortMode=Ascending?1:-1;
		}

		/// <summary>
		/// Mirrors AddToSortList: resolves the linked field, accepts only master-panel fields,
		/// removes the field if it is listed and sets mode 0 on both fields.
		/// </summary>
		public void RemoveFromSortList(int FldIdx)
		{
			//if the field is linked to another one then use the liked one for the sort
			PField SortPField=Fields[FldIdx];
			if (SortPField.SortFld!=-1) SortPField=Fields[SortPField.SortFld];
			if (SortPField.IdxPanel!=WebFrame.IDX_PANEL_MASTER) return;

			//Remove the field from the dynamic sorting list
			if (SortingList.IndexOf(SortPField)>=0) SortingList.Remove(SortPField);
		
			//Remove the field sortmodes
			SortPField.RD3Change(RD3Glb.FLD_SORTMODE);
			SortPField.SortMode=0;

			//If the masterfied is linked to another field remove the sortmode from the original panel as well
			Fields[FldIdx].RD3Change(RD3Glb.FLD_SORTMODE);
			Fields[FldIdx].SortMode=0;
		}

		/// <summary>
		/// Runs only in Glb.PS_DATA. It refreshes sort captions, snapshots the selection, asks the
		/// master query to re-sort, and then remaps SelectedRows so that each selected record stays
		/// selected in its new position.
		/// </summary>
		public void EnableSorting()
		{
			//If we're just searcing
			if (iStatus!=Glb.PS_DATA) return;
			//We'll need to refresh the sorting symbols in all headers and sorting positions
			int i;
			for (i=0;i<SortingList.Count ;i++ )
			{
				PField p=(PField)SortingList[i];
				p.RDCaption=true;
				if (p.SortFld!=-1) Fields[p.SortFld].RDCaption=true;
			}

			// Both arrays are cloned before sorting because the query replaces the row order held
			// in LookupRows.
			bool [] tmp;
			if (SelectedRows != null) tmp = (bool []) SelectedRows.Clone();
			else tmp = null;
			int[] lk;
			if (Queries[0].LookupRows != null) lk = (int[]) Queries[0].LookupRows.Clone();
			else lk=null;

			//Set the new sorting list in the query
			System.Collections.ArrayList tmpSortingList=new System.Collections.ArrayList();
			//Add grouping fields
			if(GroupingEnabled() &&  ShowGroups() && iStatus!=Glb.PS_QBE && GroupingList.Count>0 )
			{
				//Add only master table fields
				for(i=0;i<GroupingList.Count;i++)
				{
					PField gf=(PField)GroupingList[i];
					if (gf.SortFld!=-1) gf=Fields[gf.SortFld];
					tmpSortingList.Add(gf);
				}
			}
			// Grouping fields go first so rows stay together by group; the user's sort fields
			// follow.
			tmpSortingList.AddRange(SortingList);

			// SortingList holds the combined list only while the query sorts, then the user-only
			// list is restored, so grouping fields never stay in the user sort list.
			System.Collections.ArrayList tmpOld=SortingList;
			SortingList=tmpSortingList;
			// Scrolling, scroll tips and the RD3 cache are refreshed only when the query reports
			// that it applied the sort.
			if (Queries[0].EnableSorting(tmpSortingList))
			{
				ScrollRecTo(Queries[0].GetAttRecNumber(),MainFrm); 
				RefreshScrollTips();
				ResetRD3Cache();				
			}
			SortingList=tmpOld;
			
			//Recalc the panel selection after sorting
			if (Queries[0].IMDBDataSource != -1) 
			{
				// clear selection for merged panels
				SelectedRows = new bool[SelectedRows.Length];
				if (MainFrm.ParamsObj().UseRD3) RD3Sendmulti=true;
			} 
			else if (!IsDO())
			{
				// Two steps, with lookup numbers 1-based. First the old map sends each displayed
				// flag back to its record slot, then the new map places the slots in display
				// order. Example: old lk = {3,1,2} with tmp = {true,false,false} gives slots
				// {false,false,true}; new LookupRows = {2,3,1} gives display {false,true,false},
				// so the same record stays selected.
				if (lk != null)
				{
					SelectedRows = new bool[SelectedRows.Length];
					for (i = 0;i < SelectedRows.Length; i++)
					{
						if (i < lk.Length) SelectedRows[lk[i] - 1] = tmp[i];
						else SelectedRows[i] = false;
					}
				}
				if (Queries[0].LookupRows != null)
				{
					// The clone is read while SelectedRows is rewritten, so no entry is read after
					// being overwritten.
					tmp = (bool []) SelectedRows.Clone();
					for (i = 0; i < SelectedRows.Length; i++)
					{
						if (i < Queries[0].LookupRows.Length) SelectedRows[i] = tmp[Queries[0].LookupRows[i] - 1];
						else SelectedRows[i] = false;
					}
				}
				if (MainFrm.ParamsObj().UseRD3) RD3Sendmulti=true;
			}
		}
		#endregion

		#region QBE filters
		/// <summary>
		/// nOper 1 saves the current filter text of each master field into LastQBE, 2 loads it back
		/// into the edit buffer, and 3 clears it. Any other value only writes a trace message with
		/// an empty operation label.
		/// </summary>
		void SaveQBE(int nOper)
		{
			String strOper="";
			switch (nOper)
			{
				case 1:
					strOper="Saving";
					break;
				case 2:
					strOper="Loading";
					break;
				case 3:
					strOper="Clearing";
					break;
			}
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 38, "IDPanel.SaveQBE", "Panel " + GetDTTCaption() + ": " + strOper + " QBE criteria");
			for (int i=0;i<UMaster();i++)
			{
				switch(nOper)
				{
					case 1:
						// DO-item selections, which are changed by the user, get no field text in the QBE cache
						// otherwise, the QBE filter would display an item instead of the correct ID
						if ((MasterFields[i].Flags &Glb.CMPF_DO)!=0&&!MasterFields[i].iMultiCriteria)
							MasterFields[i].LastQBE=MasterFields[i].bValues(0).Value.stringValue();
						else
						MasterFields[i].LastQBE=MasterFields[i].bValues(0).Text;
						// The value-list positions are saved along with the text so that loading
						// can restore the chosen items.
						MasterFields[i].LastQBEPos=MasterFields[i].bValues(0).ValueListIndexes;
						break;
					case 2:
						// The flag passed is the same DO/no-multi-criteria test used when saving,
						// so the text is restored in the form in which it was stored.
						MasterFields[i].bValues(0).SetNewText(MasterFields[i].LastQBE,((MasterFields[i].Flags &Glb.CMPF_DO)!=0)&&!MasterFields[i].iMultiCriteria);
						MasterFields[i].bValues(0).ValueListIndexes=MasterFields[i].LastQBEPos;
						continue;
					case 3:
						//Reset the query fields only if we're in search mode
						MasterFields[i].LastQBE="";
						MasterFields[i].LastQBEPos=new PVLItem[0];
						MasterFields[i].iMultiCriteria=false;
						if (iStatus==Glb.PS_QBE) 
						{
							MasterFields[i].bValues(0).Clear();
						}						
						//If we have a tip in fieldname mode reset it as well
						QBETip="";
						QBETipText="";
						RD3Change(PROP_QBETIP);
						break;
				}

			}

		}

		/// <summary>
		/// Returns the cached LastQBE, not the text currently in the field's edit buffer.
		/// </summary>
		public String QBEFilter(int FldIdx)
		{
			return Fields[FldIdx].LastQBE;
		}

		//Overridden to send changed values to server (otherwise inplgetframe (setframe) does not know a value changed
		public new void set_QBEFilter(int FldIdx, String NewQBEFlt)
		{
			set_QBEFilter(FldIdx, NewQBEFlt, true);
		}

		/// <summary>
		/// Stores the filter and queues its delta. In search mode it also writes the text into the
		/// edit buffer and updates the in-memory row 0.
		/// </summary>
		public void set_QBEFilter(int FldIdx, String NewQBEFlt, bool sendSearch)
		{
			Fields[FldIdx].LastQBE=NewQBEFlt;
			Fields[FldIdx].RD3Change(RD3Glb.FLD_QBEFILTER);
			if (iStatus==Glb.PS_QBE) 
			{
				Fields[FldIdx].bValues(0).SetNewText(NewQBEFlt, false);
				Queries[0].UpdateIMDB(0,true, false, false);
			}

			//Check for multicriteria
			if (NewQBEFlt.Length==0 || (NewQBEFlt[0]=='=' && !Fields[FldIdx].HasConcept("DO_ID"))) Fields[FldIdx].iMultiCriteria=false;
			else Fields[FldIdx].iMultiCriteria=(NewQBEFlt.IndexOf(Fields[FldIdx].GetQBESep())>0);

			//Search for field name mode on device
			if (MainFrm.IsMobile())
			{
				if (sendSearch) //sendSearch = true if search is needed
				{
					// Only the first field with the alternate-header and do-not-use flags and a
					// string type counts. If it is the filtered field, a "searchval" event
					// carrying the text is queued; if it is another field, the scan stops without
					// an event.
					for (int i=0;i<Fields.Length;i++)
					{
						PField fld = Fields[i];
						if ((fld.Flags & Glb.CMPF_ALTHEADER)!=0
							&& (fld.Flags & Glb.CMPF_DONOTUSE)!=0
							&& Glb.ClassDT(fld.DataType)==Glb.TP_STR)
						{
							if (FldIdx!=i) break;

							//Just send single string to analyze, use match code functionality
							RD3Event ev = MainFrm.RD3AddEvent("searchval", GetRD3Ident());
							ev.SetAttribute("val", NewQBEFlt);
							return;
						}
					}
				}
			}
		}
		#endregion

		#region Blob fields
		/// <summary>
		/// The target is the first field whose current-row cell is marked Uploading or whose RD3
		/// ident equals the WCE query parameter. Its cell's integer value and upload limit go to
		/// the master query, and then the upload flag is cleared. With no match, nothing happens.
		/// </summary>
		public void UploadBlob(WebEntryPoint w, WebForm Parent, HttpRequest r)
		{
			string s = r.QueryString["WCE"];
			for (int i=0;i<Fields.Length;i++)
				if (Fields[i].bValues(AttR).Uploading || Fields[i].GetRD3Ident().Equals(s))
				{
					Queries[0].UploadBlob(Fields[i].bValues(AttR).Value.intValue(),w,Fields[i].MaxUploadSize);
					Fields[i].bValues(AttR).Uploading=false;
					Fields[i].bValues(AttR).RD3Change(0);
					break;
				}
		}

		public void SetFieldBlobSize(int FldIdx, int MaxAutoShowSize, int MaxUploadSize, bool NewWindow)
		{
			Fields[FldIdx].MaxAutoShowSize=MaxAutoShowSize;
			// MaxRequestSize is taken in KB, so the cap in bytes is 1024 times it. Example: with
			// 4096 KB, a size of 0 or 5000000 becomes 4194304, and a warning is logged.
			if (MaxUploadSize==0 || MaxUploadSize>1024*MainFrm.ParamsObj().MaxRequestSize)
			{
				MaxUploadSize=1024*MainFrm.ParamsObj().MaxRequestSize;
				if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN,iGuid, 197, "PField.SetBlobSize", "Field " + Fields[FldIdx].GetDTTCaption()  + ": MaxUploadSize set to MaxRequestSize = " + MainFrm.ParamsObj().MaxRequestSize + "KB");
			}
			Fields[FldIdx].MaxUploadSize=MaxUploadSize;
			Fields[FldIdx].BlobNewWindow=NewWindow;
		}

		public void SetFieldBlobExtensions(int FldIdx, String Extensions, String Description)
		{			
			Fields[FldIdx].UploadExtensions=Extensions;
			Fields[FldIdx].UploadDescription=Description;
		}

		/// <summary>
		/// Applies only to fields whose IdxPanel is -1; calls for any other field change nothing.
		/// </summary>
		public void SetFieldMultiUpload(int FldIdx, int MaxFiles, int MaxSize)
		{
			if (Fields[FldIdx].IdxPanel==-1) // Only query table
			{
				Fields[FldIdx].MultiUpload=true;
				Fields[FldIdx].MaxUploadFiles=MaxFiles;
				// The same KB-based cap as in SetFieldBlobSize, but the warning is logged only for
				// a positive size that exceeds it; 0 silently takes the cap.
				if (MaxSize == 0 || MaxSize > 1024*MainFrm.ParamsObj().MaxRequestSize)
				{
					if (MainFrm != null && MaxSize > 0)
						MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN,iGuid, 197, "PField.SetMultiUpload", "Field " + Fields[FldIdx].GetDTTCaption()  + ": MaxSize set to MaxRequestSize = " + MainFrm.ParamsObj().MaxRequestSize + "KB");
					MaxSize = 1024*MainFrm.ParamsObj().MaxRequestSize;
				}
				Fields[FldIdx].MaxUploadSize=MaxSize;
			}
		}
		#endregion
				
		#region Fields attributes
		public int MaxLength(int FldIdx)
		{
			return Fields[FldIdx].MaxLength;
		}
	
		public void set_MaxLength(int FldIdx, int NewLength)
		{
			// A full panel redraw is flagged only when the length actually changes, while the RD3
			// delta is queued every time.
			if (MaxLength(FldIdx)!=NewLength) set_RD(true);
			Fields[FldIdx].MaxLength=NewLength;
			Fields[FldIdx].RD3Change(RD3Glb.FLD_MAXLENGTH);
		}

		public void set_FieldCode(int FldIdx, String NewCode)
		{
			Fields[FldIdx].Code=NewCode;
		}
		#endregion

		#region Field values (text)
		public String FieldText(int FldIdx)
		{
			// Fields with IdxPanel -1 return their header caption. Otherwise the text comes from
			// the current row, or from ValidatingRow while a validation runs.
			if (Fields[FldIdx].IdxPanel==-1) return Fields[FldIdx].Header;
			else if (ValidatingRow==-1) return Fields[FldIdx].bValues(AttR).Text;
			else 
			{
				// DB-Items which are not validated should return description of the old key
				// If no query, then we should still return the value which is set onto the intmdb
				if (Fields[FldIdx].bValues(ValidatingRow).NotValidated) return Fields[FldIdx].bValues(ValidatingRow).LastText; 
				return Fields[FldIdx].bValues(ValidatingRow).Text;
			}
		}
		public void set_FieldText(int FldIdx, String NewText)
		{
			// Same three cases as FieldText. A header is replaced, and its redraw flagged, only
			// when the text differs; a cell written during validation is also marked DynText.
			if (Fields[FldIdx].IdxPanel==-1)
			{
				//Set the new caption only if it differs from the last one
				if (!Fields[FldIdx].Header.Equals(NewText))
				{
					Fields[FldIdx].Header=NewText;
					Fields[FldIdx].RDCaption=true;
					Fields[FldIdx].RD3Change(RD3Glb.FLD_HEADER);
				}
			}
			else if (ValidatingRow==-1)
			{
				Fields[FldIdx].bValues(AttR).Text=NewText;
				Fields[FldIdx].bValues(AttR).RD3Change(0);
			}
			else
			{
				Fields[FldIdx].bValues(ValidatingRow).DynText=true;
				Fields[FldIdx].bValues(ValidatingRow).Text=NewText;
				Fields[FldIdx].bValues(ValidatingRow).RD3Change(0);
			}
		}
		#endregion

		#region Validation

		/// <summary>
		/// Defaults: error type 1, message shown, no source error.
		/// </summary>
		public bool SetFieldErrorText(int ColIndex, String Text)
		{
			return SetFieldErrorText(ColIndex,
				Text,
				1, // ErrTyp
				false, //ForceNoMessage
				null //SrcErr
				);
		}

		public bool SetFieldErrorText(int ColIndex, String Text, int ErrTyp)
		{
			return SetFieldErrorText(ColIndex,
				Text,
				ErrTyp, 
				false, // ForceNoMessage
				null // SrcErr
				);
		}

		public bool SetFieldErrorText(int ColIndex, String Text, int ErrTyp, bool ForceNoMessage)
		{
			return SetFieldErrorText(ColIndex,
				Text, 
				ErrTyp, 
				ForceNoMessage, // ForceNoMessage
				null // SrcErr
				);
		}

		/// <summary>
		/// Works on ValidatingRow when set, otherwise AttR. SetError runs only if warnings may be
		/// added for that row, and the rest proceeds only when SetError returns false and
		/// CanAddErrMsg() allows it. Returns true only when a message was posted. The row is
		/// flagged for redraw in every case.
		/// </summary>
		public bool SetFieldErrorText(int ColIndex, String Text, int ErrTyp, bool ForceNoMessage, DOError SrcErr)
		{
			bool ret=false;
			int r = (ValidatingRow>-1?ValidatingRow:AttR);

			if (CanAddErrMsg(r, WebFrame.VMODE_WARN) && !Fields[ColIndex].bValues(r).SetError(Text, ErrTyp) && CanAddErrMsg())
			{
				if (!ForceNoMessage)
				{
					// VAL_ERR maps to message kind 3 and any other type to 2. Rows are numbered
					// from 1 in multi-row panels and given as 0 in single-row ones.
					Parent.SetMessage(Fields[ColIndex],ErrTyp==IDValidation.VAL_ERR?3:2,Text,"","VAL",NumRows>1?r+1:0,false, SrcErr);
					ret=true;
				}
			
				// set colors if field is visible; currently, visibility is supported
				if (Fields[ColIndex].IsPresent() && (Fields[ColIndex].IsVisible(r)))
				{
					// do only if error means that GUI has to do something (i.e. not happen in ReValidate)
					if (ErrTyp==IDValidation.VAL_WARN || ErrTyp==IDValidation.VAL_ERR) 
					{
					
						// SetInput is called with ValidatingRow at -1, the state outside
						// validation, and the old value is then restored so that the ongoing
						// validation keeps its row.
						int tmpValidatingRow = ValidatingRow;
						ValidatingRow = -1;
						SetInput(r,ColIndex, (int) EFocusPriority.PRIO_SET, false);
						ValidatingRow = tmpValidatingRow;
					}
				}
			}

			RDRowSel[r]=true;
			return ret;
		}

		/// <summary>
		/// The row error is stored and the row flagged for redraw whether or not a message may be
		/// added.
		/// </summary>
		public void SetErrorText(String Text)
		{
			int ValRow = (ValidatingRow>-1?ValidatingRow:AttR);
			RowErrors[ValRow]=Text;
			RDRowSel[ValRow]=true;
			if (CanAddErrMsg())
			{
				Parent.SetMessage(this,3,Text,"","VAL",NumRows>1?ValidatingRow+1:0,false);
			}
		}

		/// <summary>
		/// Each Fire method writes a trace message and passes its IDVariant arguments to the Parent
		/// handler unchanged, so any value the handler writes into them, such as Cancel, is seen by
		/// the caller.
		/// </summary>
		public void FireValidateCell(IDVariant ColIndex, IDVariant CellModified, IDVariant Cancel,IDVariant FldWasModified,IDVariant RowWasModified,IDVariant IsInsert)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 65, "IDPanel.FireValidateCell", "Panel " + GetDTTCaption() + ": Fire ValidateCell Event");
			Parent.ValidateCell(this, ColIndex, CellModified, Cancel, FldWasModified, RowWasModified, IsInsert);
		}

		public void FireValidateRow(IDVariant Cancel)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 66, "IDPanel.FireValidateRow", "Panel " + GetDTTCaption() + ": Fire ValidateRow Event");
			Parent.ValidateRow(this, Cancel);
		}


		/// <summary>
		/// A row is in error when it has row error text or any field's cell in that row reports an
		/// error.
		/// </summary>
		public bool IsRowInError(int nRow)
		{
			if (RowErrors[nRow].Length>0) return true;
			for (int i=0;i<Fields.Length;i++)
			{
				if  (Fields[i].bValues(nRow).IsError()) return true;
			}
			return false;
		}

		/// <summary>
		/// Scans rows 0 to NumRows-1 and returns at the first row in error.
		/// </summary>
		public bool IsPanelInError()
		{
			for (int i=0;i<NumRows;i++)
			{
				if (IsRowInError(i)) return true;
			}
			return false;
		}

		public String GetRowError(int nRow)
		{
			return RowErrors[nRow];
		}

		/// <summary>
		/// An empty text always posts its message, so clearing is always reported; non-empty text
		/// is posted only when CanAddErrMsg() allows it. The text is stored in both cases.
		/// </summary>
		public void SetRowError(int nRow, String e)
		{
			bool Msg=true;
			if (e.Length!=0) Msg=CanAddErrMsg();
			RowErrors[nRow]=e;
			if (Msg) Parent.SetMessage(this,3,e,"","VAL",NumRows>1?nRow+1:0, false);
		}

		/// <summary>
		/// For each displayed row: loads the row into the in-memory database, sets ValidatingRow,
		/// decides whether the row needs validation, validates it, fires DynamicProperties and
		/// saves the dynamic properties. Only status 3 can trigger validation; in other statuses
		/// rows get just the dynamic-property pass. Returns true when a master field value changed,
		/// and marks the panel modified in that case.
		/// </summary>
		public bool ReValidate()
		{
			int i, j, nAttRecNumber, nRecordCount;
			IDVariant NotUsed=new IDVariant();
			bool bNeedsValidation=false;
			bool bRowMod=false;
			bool bModInPan=false;
			bool bMstModInPan=false;

			// remember previous record count, because in case of non-FIND insert row record count might get incremented temporarily
			//
			nRecordCount=Queries[0].RecordCount();
			nAttRecNumber=Queries[0].GetAttRecNumber();

			for (i=0;i<Fields.Length;i++)
			{
				// Dynamic properties are reset once here and saved per row at the end of each
				// pass.
				Fields[i].ResetDynProp();
			}

			// now remove all temp messages and rev it
			//
			if(iStatus==3 && MainFrm.ParamsObj().UseRD3)
			{
				Parent.RemovePanelTempMsg(this);
			}
			
			if (MainFrm!=null && !DisableNotification) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 69, "IDPanel.ReValidate", "Panel " + GetDTTCaption() + ": Fire OnDynamicProperties Event for rows = 1 to " + (NumRows));
			for (i=0; i<NumRows; i++)
			{
				// update IMDB with changes from field buffer
				Queries[0].UpdateIMDB(i, true, false, true);

				ValidatingRow=i;
				
				// always check if the row is empty, even if field not modified
				//
				bNeedsValidation=false;
				if (Status()==3)
				{
					// IDPanel_ReValidate revalidates also empty rows; 
					// we should not touch them
					//
					bNeedsValidation=(RowErrors[i].Length>0);
					
					// A row needs validation when it has row error text or a master field is not
					// yet validated, is in error, or was modified to a value other than LastValue.
					// bModInPan ends up true only when every master field's text is empty.
					if (!bNeedsValidation)
					{
						bModInPan=true;
						for (j=0;j<MasterFields.Length;j++)
						{
							bModInPan=bModInPan && (MasterFields[j].bValues(i).Text.Length==0); // save current empty status
							bNeedsValidation=bNeedsValidation || 
								( MasterFields[j].bValues(i).NotValidated ||
								MasterFields[j].bValues(i).IsError() || 
								(MasterFields[j].bValues(i).Modified && !MasterFields[j].bValues(i).Value.Equals(MasterFields[j].bValues(i).LastValue))
								);
						}

						// if current record is empty an the row number is greater than the record count, and the panel contains changed values we
						// should remove all the Errors because this row does not really exist.
						//
						if (nAttRecNumber + ValidatingRow > nRecordCount)
						{
							// A row past the end with all master fields empty is skipped and all
							// its errors are cleared. A non-empty one is always validated.
							bNeedsValidation = !bModInPan;

							if (bModInPan == true)
							{
								RowErrors[i] = "";
								for (int j1 = 0;j1<Fields.Length; j1++)
								{
									if (bFields(j1).IdxPanel != 0) bFields(j1).bValues(i).ClearError();
								}
							}
						}
					}
				}

				if (bNeedsValidation)
				{
					if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 39, "IDPanel.ReValidate", "Panel " + GetDTTCaption() + ": revalidating row " + (ValidatingRow+1));
					
					// bRowMod records whether the row had an error, so that modified cells are
					// revalidated even when their value equals LastValue.
					bRowMod=(RowErrors[i].Length>0);
					RowErrors[i]="";
					for (j=0;j<Fields.Length;j++)
					{
						if (bFields(j).IdxPanel != 0) bFields(j).bValues(i).ClearError();
					}

					// Rows past the end validate every cell; other rows validate only cells that
					// are not yet validated, in error or modified.
					for (j=0;j<Fields.Length;j++)
						if (nAttRecNumber + ValidatingRow > nRecordCount || Fields[j].bValues(i).NotValidated
							|| Fields[j].bValues(i).IsError() || 
							(Fields[j].bValues(i).Modified && !Fields[j].bValues(i).Value.Equals(Fields[j].bValues(i).LastValue)
							|| Fields[j].bValues(i).Modified && bRowMod != false))
						Fields[j].ValidateCell(ValidatingRow);

					// Lookups are revalidated for every query except the master one at index 0.
					for(j=1; j<Queries.Length; j++) Queries[j].ValidateLookup(i);
					FireValidateRow(NotUsed);

					// set lock messages
					if (LastMasterDocument!=null)
					{
						IDVariant MsgText=new IDVariant();
						// If the last master document can't get its lock, the lock's message text
						// is posted as a row message.
						if (!LastMasterDocument.GetLock(9999,"",MsgText))
							Parent.SetMessage(this,3,MsgText.ToString(),"","VAL",NumRows>1?i+1:0,false);
					}

					// Every master-panel field writes its validated value back; bMstModInPan
					// collects changes across all rows.
					for (j=0;j<UMaster();j++) if (bMaster(j).IdxPanel==WebFrame.IDX_PANEL_MASTER)
							{
								bool bValueChanged=bMaster(j).UpdateField(i);
								bMstModInPan=bMstModInPan || bValueChanged;
							}
				}
				// Fires for every row, validated or not, unless notifications are disabled.
				if (!DisableNotification) Parent.DynamicProperties(this);
				for (j=0;j<Fields.Length;j++)
				{
					Fields[j].bValues(i).SaveDynProp();
				}					
			}

			// restore old record data in internal master after revalidate
			//
			Queries[0].UpdateIMDB(AttR, true, false, true);

			ValidatingRow=-1;

			// set panel modified here
			//
			if (bMstModInPan) SetModified(MainFrm);

			return bMstModInPan;
		}

		// returns true if row N is modified
		public bool IsRowModified(int nRow)
		{
			// A row counts as modified only if some master field is modified and at least one
			// master field is not empty. The loop stops as soon as both are known; a row whose
			// only modified field is empty returns false.
			bool bMod=false;
			bool bEmpty=true;
			for (int i=0;i<UMaster(); i++)
			{
				bMod = bMod || bMaster(i).bValues(nRow).Modified;
				bEmpty=bEmpty && bMaster(i).bValues(nRow).IsEmptyValue();
				if (bMod && !bEmpty)
				{
					break;
				}
			}
		
			return bMod && !bEmpty;
		}


		#endregion

		#region Events

		public void FireCellActivated(IDVariant ColIndex, IDVariant Cancel)
		{
			// The trace shows the row and column numbered from 1.
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 44, "IDPanel.FireCellActivated", "Panel " + GetDTTCaption() + ": Fire CellActivated Event (Current Row = " + (ValidatingRow+1) + ", Column Index = " + (ColIndex.intValue()+1) + ")");
			Parent.CellActivated(this,ColIndex,Cancel);
		}

		public void FireBeforeFind(IDVariant Cancel)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 45, "IDPanel.FireBeforeFind", "Panel " + GetDTTCaption() + ": Fire BeforeFind Event");
			Parent.BeforeFind(this,Cancel);
		}

		public void FireOnChangeRow()
		{
			// Suppressed when either flag is set. The caption is redrawn only when AttR differs
			// from RDRow, and DO panels also queue the command enablement.
			if (!DisableNotification && !DisableChangeRow)
			{
				if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 46, "IDPanel.FireOnChangeRow", "Panel " + GetDTTCaption() + ": Fire OnChangeRow Event");
				AdjustExtProp();
				if (AttR!=RDRow) set_RDCaption(true);
				Parent.OnChangeRow(this);
				if (IsDO()) RD3Change(PROP_ENCOMMANDS);
			}
		}

		public void FireBeforeUpdate(IDVariant Cancel)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 47, "IDPanel.FireBeforeUpdate", "Panel " + GetDTTCaption() + ": Fire BeforeUpdate Event");
			Parent.BeforeUpdate(this,Cancel);
		}

		public void FireBeforeInsert(IDVariant Cancel)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 50, "IDPanel.FireBeforeInsert", "Panel " + GetDTTCaption() + ": Fire BeforeInsert Event");
			Parent.BeforeInsert(this,Cancel);
		}

		public void FireBeforeDelete(IDVariant Cancel)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 51, "IDPanel.FireBeforeDelete", "Panel " + GetDTTCaption() + ": Fire BeforeDelete Event");
			Parent.BeforeDelete(this,Cancel);
		}

		public void FireAfterFind(int CmdFind)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 56, "IDPanel.FireAfterFind", "Panel " + GetDTTCaption() + ": Fire AfterFind Event");
			Parent.AfterFind(this, new IDVariant(CmdFind));
		}

		public void FireOnSelectingRow()
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 57, "IDPanel.FireOnSelectingRow", "Panel " + GetDTTCaption() + ": Fire OnSelectingRow Event");
			Parent.OnSelectingRow(this);
		}

		public void FireOnSorting(int FldIdx, IDVariant Cancel)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 172, "IDPanel.FireOnSorting", "Panel " + GetDTTCaption() + ": Fire OnSorting Event");
			Parent.OnSorting(this, new IDVariant(FldIdx), Cancel);
		}

		public void FireOnChangeSelection(int nRow, bool NewVal, bool Final, bool bRepos, IDVariant Cancel)
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 190, "IDPanel.FireOnChangeSelection", "Panel " + GetDTTCaption() + ": Fire OnChangeSelection " + (Final?"final":"") + " Event");
			int oldValidatingRow = ValidatingRow;
			// For a non-final notification, nRow is an absolute record number and is turned into a
			// panel row: attached record 21 and nRow 23 give row 2. That row is loaded and set as
			// ValidatingRow for the handler, then AttR and the old ValidatingRow are restored. A
			// final notification runs on the current state.
			if (!Final) 
			{
				Queries[0].UpdateIMDB(nRow - Queries[0].GetAttRecNumber(), true, false, bRepos);
				ValidatingRow = nRow - Queries[0].GetAttRecNumber();
			}
			Parent.OnChangeSelection(this, new IDVariant(NewVal), new IDVariant(Final), Cancel);
			if (!Final) 
			{
				Queries[0].UpdateIMDB(AttR, true, false, bRepos);
				ValidatingRow = oldValidatingRow;
			}
		}

		public void FireAfterUpdate()
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 52, "IDPanel.FireAfterUpdate", "Panel " + GetDTTCaption() + ": Fire AfterUpdate Event");
			Parent.AfterUpdate(this);
		}

		public void FireAfterInsert()
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 54, "IDPanel.FireAfterInsert", "Panel " + GetDTTCaption() + ": Fire AfterInsert Event");
			Parent.AfterInsert(this);
		}

		public void FireAfterDelete()
		{
			if (MainFrm!=null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 55, "IDPanel.FireAfterDelete", "Panel " + GetDTTCaption() + ": Fire AfterDelete Event");
			Parent.AfterDelete(this);
		}
		
		/// <summary>
		/// Unlike the other Fire methods, this writes no trace message and forwards to MainFrm
		/// instead of Parent.
		/// </summary>
		public void FireCreateDocument(com.obrivia.doc.IDCollection IDColl, String ClassName)
		{
			MainFrm.CreateDocument(IDColl, ClassName);
		}
		#endregion

		#region Values(Read / write) 
		public IDVariant Value(string Code)
		{
			// Reads row 0 of the master table by field code. With no master table or an unknown
			// code, it returns a new empty IDVariant, and set_Value does nothing.
			if (MstTblIndex>-1)
			{
				int idxFld=IMDB.FldByCode(MstTblIndex,Code);
				if (idxFld>-1) return IMDB.Value(MstTblIndex,idxFld,0);
			}

			return new IDVariant();
		}
		
		public void set_Value(string Code, IDVariant NewValue)
		{
			if (MstTblIndex>-1)
			{
				int idxFld=IMDB.FldByCode(MstTblIndex,Code);
				if (idxFld>-1) IMDB.set_Value(MstTblIndex,idxFld,0,NewValue);
			}
		}

		public IDVariant OrgValue(int idx)
		{
			// Uses the same row choice as FieldText: ValidatingRow during validation, otherwise
			// AttR.
			if (ValidatingRow==-1) return Fields[idx].bValues(AttR).OrgValue;
			else return Fields[idx].bValues(ValidatingRow).OrgValue;
		}		

		#endregion

		#region Built-In Toolbar
		public override bool HasCaptionCommands() 
		{
			// The built-in toolbar supplies the caption commands, so they exist exactly when
			// ShowToolbar is set.
			return (ShowToolbar);
		}

		#endregion
	}
}
