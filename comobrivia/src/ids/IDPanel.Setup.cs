/*
 * Refreshes a panel from its in-memory database (IMDB) and query state, and provides the getters
 * and setters for the panel and for its pages, groups, fields and queries. UpdatePanel is the
 * central path. It checks the frozen and hidden states, copies field values into the master IMDB
 * table when the selected row may take them, and re-runs the main query when its parameters
 * changed. It then refreshes changed rows and lookups and carries out the pending initial status.
 * Most setters compare the old value with the new one to choose between a full redraw (set_RD) and
 * a caption-only redraw (RDCaption), store the value, then report it with RD3Change. ObjType -1
 * addresses the panel itself, while OBJ_PAGE, OBJ_GROUP and OBJ_FIELD pick an element by index.
 * SetFlags and SetRoleFlags both finish through EnableRoleFlags, which recomputes the enabled and
 * visible bits from the role flags.
 */
namespace com.obrivia.ids {
	using System;
	using System.Data.OleDb;
	using System.Web.UI;
	using System.Text;
	
	public sealed partial class IDPanel : com.obrivia.ids.WebFrame {
		
		#region Methods
		/*
		This section defines the methods. Methods are used to change properties.
		*/
		
		/// <summary>
		/// Updates the panel.
		/// </summary>
		public void UpdatePanel(WebEntryPoint w) {
			int AttRecNumber, qcount;
			bool UpdateModified = false;
			int i;
			bool bUpdate;
			
			// Until IMDB is set (SetIMDB does this), the whole refresh is skipped.
			if (IMDB == null) return;

			// A frozen panel only logs an info message through w.DTTObj and returns, so no field,
			// query or layout state is touched.
			if (Freezed) {
				w.DTTObj.AddMsg(
					DTTEngine.DTTMSG_INFO,
					iGuid,
					(int) DTTInfo.PANEL_UPDATE_NOT_PERFORMED_FREEZED,
					"IDPanel.UpdatePanel",
					"Panel " + GetDTTCaption() + ": update not performed (the panel is freezed)"
					);
				return;
			}
			

			// With PAN_FREEWHENHID, the refresh is put off while the panel is invisible, collapsed
			// or not exposed. WasHidden records this so that a later refresh passes it to
			// Queries[0].UpdateParam.
			if ((Flags & (int) Glb.PAN_FREEWHENHID) != 0) {
			    if (!Visible || Collapsed || !Exposed()) {
			        WasHidden = true;
			        w.DTTObj.AddMsg(
			            DTTEngine.DTTMSG_INFO,
			            iGuid,
			            (int) DTTInfo.PANEL_UPDATE_NOT_PERFORMED_HIDDEN,
			            "IDPanel.UpdatePanel",
			            "Panel " + GetDTTCaption() + ": update not performed (the panel is either invisible, collapsed or not exposed)"
			        );
			        return;
			    }
			}
			
			// AttRecNumber is the record number of the selected row: the query's attached record
			// plus the row offset AttR. If GetAttRecNumber returns 11 and AttR is 2, it is 13, and
			// with qcount 12 that row lies beyond the loaded records.
			qcount = Queries[0].RecordCount();
			AttRecNumber = Queries[0].GetAttRecNumber() + AttR;

			// Panel contains the selected record or this is an InsertRecord
			bool ProcessNullRow = iStatus == (int) Glb.PS_QBE;
			ProcessNullRow      = ProcessNullRow || AttRecNumber > qcount && (Flags & 8388608) != 0;
			ProcessNullRow      = ProcessNullRow || AttRecNumber <= qcount && (Flags & (int) Glb.PAN_CANUPDATE) != 0;

			// When IsDO() is true and row AttR has a document, an inserted document also qualifies
			// under the same 8388608 bit.
			if (!ProcessNullRow && IsDO() && this.GetDocument(AttR) != null) {
				ProcessNullRow = ProcessNullRow || this.GetDocument(AttR).Inserted() && (Flags & 8388608) != 0;
			}
			
			if (ProcessNullRow) {
				// Check whether the main table in IMDB has been modified
				if (MstTblIndex > -1 && IMDB.TblModified(MstTblIndex,1) && UseIMDB) {
					// Dump all data in panel fields
					for (i = 0; i < MasterFields.Length; i++) {
						// Every master field is dumped, even after one has reported a change. The
						// conditional keeps UpdateModified true once any UpdateField call returns
						// true.
						bUpdate = MasterFields[i].UpdateField();
						UpdateModified = UpdateModified ? true : bUpdate;
					}

					// If panel update has caused a modification, reset status to modified
					if (UpdateModified) {
						// The row is marked for redraw and the panel set modified before the
						// change-row event fires, so handlers already see the modified state.
						SetRDRowSel(AttR,true);
						SetModified(w);
						FireOnChangeRow();
						// Auto-save needs PS_UPDATE status, PAN_AUTOSAVE and a clear
						// AutoSaveSamFl. The flag is raised around UpdateRecords, so a nested call
						// reaching this point during the save does not start a second save.
						if (Status() == (int) Glb.PS_UPDATE && (Flags & (int) Glb.PAN_AUTOSAVE) != 0 && !AutoSaveSamFl) {
							AutoSaveSamFl = true;
							if (MainFrm != null) {
								MainFrm.DTTObj.AddMsg(
									DTTEngine.DTTMSG_INFO,
									iGuid,
									(int) DTTInfo.PANEL_AUTO_SAVE,
									"IDPanel.SetStatus",
									"Panel " + GetDTTCaption() + ": Auto Saving"
									);
							}
							UpdateRecords(MainFrm, true);
							AutoSaveSamFl = false;
						} else {
							// Without auto-save, the modified row is only re-validated.
							ReValidate();
						}
					}
				}
			} else {
				// A row that fails the checks above is not compared with IMDB at all; only an info
				// message is logged.
				w.DTTObj.AddMsg(
					DTTEngine.DTTMSG_INFO,
					iGuid,
					(int) DTTInfo.PANEL_UPDATE_NOT_POSSIBLE_ON_THIS_REC,
					"IDPanel.UpdatePanel",
					"Panel " + GetDTTCaption() + ": the selected row is not updateable; skipping IMDB check"
					);
			}
			
			// Record has changed
			bool doLookups = true;
			// In data or QBE status, a true result from UpdateParam means the query parameters
			// changed. The query is closed and re-run through FindData, and the attached record is
			// kept as a fallback position.
			if (iStatus == (int) Glb.PS_DATA || iStatus == (int) Glb.PS_QBE) {
				if (UseIMDB && Queries[0].UpdateParam(WasHidden)) {
					int savedRecord=0;
					savedRecord=Queries[0].GetAttRecNumber();
					Queries[0].CloseData();
					RDScrollbar = true;
					SaveQBE(1);
					
					bool flagsModified=false;
					// PAN_STARTFORM is cleared for the FindData call and restored right after it,
					// so FindData runs as if the flag were absent while the panel keeps it.
					if ((Flags&(int)Glb.PAN_STARTFORM)!=0) {
						flagsModified=true;
						Flags = Flags & ~((int) Glb.PAN_STARTFORM);
					}
					 	
					bool found=FindData(w, false, true);
					// FindData has just re-read the query, so the lookup pass later in this method
					// is skipped.
					doLookups=false;
					if (flagsModified) Flags = Flags | (int) Glb.PAN_STARTFORM;

					// A fresh result set loses its order, so any sorting list is applied again.
					if (this.SortingList.Count>0) {
						this.EnableSorting();
					}
					
					// When FindData finds nothing, the panel scrolls back to the record that was
					// attached before the query closed.
					if (!found) ScrollRecTo(savedRecord,w);
				}
			}
			
			// A modified collection puts the panel back in PS_DATA, reports the count property and
			// clears the redraw and blob caches before rows are reloaded.
			if (Queries[0].CollIsModified()) {
				set_Status((int) Glb.PS_DATA);
				RD3Change((int) PROP_COUNT);
				this.ResetRD3Cache();

				// The count and position are read before ScrollRecBy(0), which reloads the visible
				// rows and may change the count.
				int _recordCount         = Queries[0].RecordCount();
				int _actualPositionSaved = Queries[0].ActualPosition;

				Queries[0].BlobCache.Clear();
				
				ScrollRecBy(0, MainFrm);
				// If reloading changed the count, the cache is reset again, the saved position is
				// restored and the dynamic rows are resized to the new count.
				if (Queries[0].RecordCount() != _recordCount) {
					this.ResetRD3Cache();
					ScrollRecTo(_actualPositionSaved, MainFrm);
					this.UpdateDynRows(Queries[0].RecordCount());
				}
			} else {
				// Without a collection change, each visible row compares its document's
				// UpdateCount with RowUpdateCount. A mismatch invalidates that row's list and form
				// cache entries at GetAttRecNumber()+i-1; with attached record 5 and row 2, that
				// is slot 6.
				bool rowsChanged=false;
				for (i = 0;i < NumRows;i++) {
					com.obrivia.doc.IDDocument doc=GetDocument(i);
					
					if (doc!=null && doc.UpdateCount()!=RowUpdateCount(i)) {
						rowsChanged=true;
						this.RD3ListCache[Queries[0].GetAttRecNumber()+i-1]=false;
						this.RD3FormCache[Queries[0].GetAttRecNumber()+i-1]=false;
						for (int j=0;j<Fields.Length;j++) {
							// Only named fields get their per-row values marked with RD3Change(0).
							if (Fields[j].IsNamed) Fields[j].Values[i].RD3Change(0);
						}
					}
				}

				// Any changed row triggers one reload of the visible rows, with the same status,
				// count and blob cache reset as above but without restoring a position.
				if (rowsChanged) {
					set_Status((int) Glb.PS_DATA);
					RD3Change((int) PROP_COUNT);
					Queries[0].BlobCache.Clear();
					ScrollRecBy(0, MainFrm);
				}
			}

			
			// Panel contains the link to the master panel with respect to the parent 
			SearchForMasterPanel();
			
			// call lookups for other (CAMPO) queries 
			if (doLookups && UseIMDB) {
				// Secondary queries are scanned from index 1. A query with no field (FieldIndex
				// -1) counts when CheckIMDBLookupParam returns true. A field-bound query counts
				// only if its field has FLD_AUTOLOOKUP and the check passes. The first match calls
				// DoUpdateLookups once and stops the loop.
				for (i = 1; i < Queries.Length; i++) {
					if (Queries[i].FieldIndex == -1) {
						if (!Queries[i].CheckIMDBLookupParam()) continue;
						Queries[0].DoUpdateLookups(-1, w);
						break;
					} else if ((Fields[Queries[i].FieldIndex].Flags & Glb.FLD_AUTOLOOKUP) > 0) {
						if (Queries[i].CheckIMDBLookupParam()) {
							Queries[0].DoUpdateLookups(-1, w);
							break;
						}
					}
				}
			}
			
			// Pop in list panel
			if (InitStatus == (int) Glb.INITST_SEARCH && iStatus == (int) Glb.PS_QBE &&
				(Flags & (int) Glb.PAN_STARTFORM) != 0 && PanelMode == (int) Glb.PANEL_LIST && MainFrm.IsMobile()==false) {
				// In search initial status, a QBE panel with PAN_STARTFORM that shows a list
				// switches to form layout, except on mobile.
				set_Layout((int) Glb.PANEL_FORM);
			}
			
			// Any pending initial status other than search is carried out once while the panel is
			// in QBE. ss is only the label for the trace message and stays empty for a status not
			// listed.
			if (InitStatus != (int) Glb.INITST_SEARCH && iStatus == (int) Glb.PS_QBE) {
				string ss="";
				switch(InitStatus) {
					case (int)Glb.INITST_DATA:
						ss="Find Data";
						break;
					case (int)Glb.INITST_INSERT:
						ss="Insert";
						break;
					case (int)Glb.INITST_NEWROW:
						ss="New Row";
						break;
					case (int)Glb.INITST_SETFIND:
						ss="Set Values & Find";
						break;
					case (int)Glb.INITST_SETFINDAL:
						ss="Set Values & Find Always";
						break;
				}
				w.DTTObj.AddMsg(
					DTTEngine.DTTMSG_INFO,
					iGuid,
					(int) DTTInfo.PANEL_UPDATEPANEL_HANDLING_INITSTATUS,
					"IDPanel.UpdatePanel",
					"Panel " + GetDTTCaption() + ": handling Initial Status (" + ss + ")"
					);

				switch (InitStatus) {
					case (int) Glb.INITST_SETFIND:  // find assign
						// Set Values & Find searches only when QBE criteria exist.
						if (HasQBE()) FindData(MainFrm, false, false);
						break;
					
					case (int) Glb.INITST_DATA:  // find data
						// After finding data, a list panel with PAN_STARTFORM that got exactly one
						// record opens it in form layout, except on mobile or bootstrap frames.
						FindData(MainFrm, false, false);
						// Pop up at once
						if (iStatus==(int) Glb.PS_DATA && (Flags & (int) Glb.PAN_STARTFORM) != 0 && PanelMode == (int) Glb.PANEL_LIST && Queries[0].RecordCount()==1 && MainFrm.IsMobile()==false && MainFrm.IsBootstrap()==false) {
							set_Layout((int) Glb.PANEL_FORM);
						}
						break;

					case (int) Glb.INITST_SETFINDAL:  //find assign always
						FindData(MainFrm, false, false);
						// Set Values & Find Always also calls SaveQBE(3) after searching.
						SaveQBE(3);
						break;

					case (int) Glb.INITST_INSERT:  // insert
					case (int) Glb.INITST_NEWROW:  // NewRow
						// Insert and New Row both start an insert and unlock the panel so the new
						// row can be edited.
						GoInsertRecord(MainFrm);
						set_Locked(false);
						break;
				}
				
				// Resetting InitStatus to search keeps the initial action from running again on
				// later refreshes, unless the list QBE step below sets it to data.
				InitStatus = (int) Glb.INITST_SEARCH;
				// MOBILE POPUP: Pop up at once the insert or find (in a range) mode - SOLO SE PANELMODE == IDSPanel.WIDGETAUTO (= 0)
				if (MainFrm.IsMobile() || MainFrm.IsBootstrap() || IsFluidPanel()) {					
					// Here, only a list panel with both PAN_QBEFORM and flag bit 1048576 switches
					// to form layout.
					if (PanelMode == (int) Glb.PANEL_LIST && (Flags & Glb.PAN_QBEFORM) > 0 && (Flags & 1048576) > 0){
						set_Layout((int) Glb.PANEL_FORM);
					}					
				}
			}

			
			// Reset UI
			UpdateIndicator(false);
			
			// Update aggregates
			UpdateAggregateFields();

			// SelectedRows is resized to RecordCount()+NumRows and keeps the old selection up to
			// the shorter length. Going from 10 to 15 entries copies 10 and leaves 5 false.
			if (!IsDO()) {
				bool[] old=SelectedRows;
				SelectedRows=new bool[Queries[0].RecordCount()+NumRows];
				for (int a=0;a< Math.Min(old==null ? 0 : old.Length ,SelectedRows.Length);a++) {
					SelectedRows[a]=old[a];
				}
				// With RD3, RD3Sendmulti is set when the length changed or any entry differs. The
				// loop stops at the first difference, and a flag that is already true stays true.
				if (MainFrm.ParamsObj().UseRD3) {
					if (old==null || old.Length!=SelectedRows.Length) {
						RD3Sendmulti=true;
					} else {
						for (int a=0;a< SelectedRows.Length && RD3Sendmulti==false;a++) {
							RD3Sendmulti|=SelectedRows[a]!=old[a];
						}
					}
				}
			}
			
			// With list QBE enabled, a panel still searching in QBE is switched to the data
			// initial status, so a later refresh in QBE runs FindData. A non-DO panel with MaxRows
			// 0 gets a cap of 10000.
			if (this.UseListQBEEnabled() && InitStatus == (int) Glb.INITST_SEARCH && iStatus == (int) Glb.PS_QBE) {
				InitStatus=(int) Glb.INITST_DATA;
				if ( !IsDO()  && Queries[0].MaxRows == 0) SetMaxRows(10000);
			}
			
		}

		/// <summary>
		/// Returns the main query QueryResultSet object of the panel.
		/// </summary>
		public IDCachedRowSet MasterRS() {
			return Queries[0].RS;
		}

		/// <summary>
		/// Sets the main query QueryResultSet object of the panel.
		/// </summary>
		public void set_MasterRS(IDCachedRowSet NewRS) {
			// A new result set resizes the dynamic rows, sets data status and scrolls to the top.
			// It then clears the whole selection and the lookup rows and asks RD3 to resend the
			// selection.
			Queries[0].RS = NewRS ;
			UpdateDynRows(Queries[0].RecordCount());
			set_Status((int) Glb.PS_DATA);
			ScrollRecTo(0, MainFrm);
			SelectedRows=new bool[Queries[0].RecordCount()+NumRows];
			Queries[0].LookupRows = null;
			if (MainFrm.ParamsObj().UseRD3)
				RD3Sendmulti=true;
			
			// Grouping or Sorting
			if (GroupingEnabled() && ShowGroups() && GroupingList.Count>0) {
				this.RefreshGrouping(true);
			} else if (this.SortingList.Count>0) {
				this.EnableSorting();
			}

			// The redraw cache is reset last, after grouping or sorting has rearranged the rows.
			this.ResetRD3Cache();
		}
		
		/// <summary>
		/// Returns the where clause as an IDVariant.
		/// </summary>
		public IDVariant GetWhereClause() {
			// The where clause last used by the main query is wrapped in a new IDVariant on each
			// call.
			return new IDVariant(Queries[0].LastWhereClause);
		}
		
		/// <summary>
		/// Returns the header of an object in the panel.
		/// </summary>
		public string Header(int ObjType, int ObjIndex) {
			// ObjIndex is not range-checked; an unknown ObjType returns an empty string.
			switch (ObjType) {
				case (int)Glb.OBJ_PAGE:
					return Pages[ObjIndex].Header;
				case (int)Glb.OBJ_GROUP:
					return Groups[ObjIndex].Header;
				case (int)Glb.OBJ_FIELD:
					return Fields[ObjIndex].Header;
				default:
					return "";
			}
		}
		public void set_Header(int ObjType, int ObjIndex, string NewValue) {
            // The cast to object compares references, not text. An equal header held in a
            // different string instance still counts as changed and triggers the redraw.
            if ((object) Header(ObjType, ObjIndex) != (object) NewValue) {
                if (ObjType != (int) Glb.OBJ_FIELD) {
                    set_RD(true);
                } else {
                    Fields[ObjIndex].RDCaption = true;
                }
            }
            
			switch (ObjType) {
				case (int)Glb.OBJ_PAGE:
					Pages[ObjIndex].Header = NewValue;
					Pages[ObjIndex].RD3Change((int)RD3Glb.PPG_HEADER);
					break;
				case (int)Glb.OBJ_GROUP:
					Groups[ObjIndex].Header = NewValue;
					Groups[ObjIndex].RD3Change((int)RD3Glb.PGR_HEADER);
					break;
				case (int)Glb.OBJ_FIELD:
					// A field's new header also overwrites both abbreviated headers, replacing any
					// value set with SetAbbrHeader.
					Fields[ObjIndex].Header = NewValue;
					Fields[ObjIndex].AbbrHeaderForm = NewValue;
					Fields[ObjIndex].AbbrHeaderList = NewValue;
					Fields[ObjIndex].RD3Change((int)RD3Glb.FLD_FORMHEADER);
					Fields[ObjIndex].RD3Change((int)RD3Glb.FLD_HEADER);
					Fields[ObjIndex].RD3Change((int)RD3Glb.FLD_LISTHEADER);
					break;
			}
		}

		/// <summary>
		/// Special WCP routine. Returns whether the field is visible.
		/// </summary>
		public bool FieldVisible(int ObjIndex, int Row) {
			// A field counts as visible in a row only when it is visible for that row and also
			// present.
			return Fields[ObjIndex].IsVisible(Row) && Fields[ObjIndex].IsPresent();
		}

		/// <summary>
		/// Special WCP routine. Sets the abbreviated header.
		/// </summary>
		public void SetAbbrHeader(int ObjType, int ObjIndex, int PropType, string NewValue) {
			// PropType PANEL_LIST sets the list header; any other value sets the form header and
			// reports FLD_HEADER.
			if (PropType == (int) Glb.PANEL_LIST) {
				Fields[ObjIndex].AbbrHeaderList = NewValue;
				Fields[ObjIndex].RD3Change((int) RD3Glb.FLD_LISTHEADER);
			} else {
				Fields[ObjIndex].AbbrHeaderForm = NewValue;
				Fields[ObjIndex].RD3Change((int)RD3Glb.FLD_HEADER);	
			}
		}
		
		/// <summary>
		/// Returns the tooltip of an object in the panel.
		/// </summary>
		public string ToolTip(int ObjType, int ObjIndex) {
			string Tmp;
			switch (ObjType) {
				case (int)Glb.OBJ_PAGE:
					return Pages[ObjIndex].Tooltip;
				case (int)Glb.OBJ_GROUP:
					return Groups[ObjIndex].Tooltip;
				case (int)Glb.OBJ_FIELD:
					// While a row is being validated, a field whose IdxPanel is not -1 returns
					// that row's LastTooltip. It falls back to the field tooltip when that tooltip
					// is null or empty.
					if (ValidatingRow == -1 || Fields[ObjIndex].IdxPanel == -1) 
						return Fields[ObjIndex].Tooltip;
					else {
						Tmp  =Fields[ObjIndex].bValues(ValidatingRow).LastTooltip;
						if (Tmp == null || Tmp.Length == 0) Tmp = Fields[ObjIndex].Tooltip;
						
						return Tmp;
					}
				default:
					return "";
			}
		}
		public void set_ToolTip(int ObjType, int ObjIndex, string NewValue) {
			// This uses value equality, unlike set_Header. A per-row tooltip change during
			// validation marks nothing for redraw.
			if (ToolTip(ObjType, ObjIndex).Equals(NewValue) == false) {
				if (ObjType != (int)Glb.OBJ_FIELD) {
					set_RD(true);
				} else if (ValidatingRow == -1 || Fields[ObjIndex].IdxPanel == -1) {
					Fields[ObjIndex].RDCaption = true;
				}
			}
			
			switch (ObjType) {
				case (int)Glb.OBJ_PAGE:
					Pages[ObjIndex].Tooltip = NewValue;
					Pages[ObjIndex].RD3Change((int) RD3Glb.PPG_TOOLTIP);
					break;
				case (int)Glb.OBJ_GROUP:
					Groups[ObjIndex].Tooltip = NewValue;
					Groups[ObjIndex].RD3Change((int) RD3Glb.PGR_TOOLTIP);
					break;
				case (int)Glb.OBJ_FIELD:
					if (ValidatingRow == -1 || Fields[ObjIndex].IdxPanel == -1) {
						Fields[ObjIndex].Tooltip = NewValue;
						Fields[ObjIndex].RD3Change((int) RD3Glb.FLD_TOOLTIP);
					}
					else
						Fields[ObjIndex].Values[ValidatingRow].Tooltip=NewValue;
					break;
			}
		}

		/// <summary>
		/// Returns the visual style of an object in the panel.
		/// </summary>

		public int VisualStyle(int ObjType, int ObjIndex) {
			// ObjType -1 returns the panel's own style. A per-row LastVisualStyle of -1 or 0 means
			// none was set, so the field's style is used.
			int ret;
			switch (ObjType) {
				case -1:
					return iVisualStyle;
				case (int)Glb.OBJ_PAGE:
					return Pages[ObjIndex].VisualStyle;
				case (int)Glb.OBJ_GROUP:
					return Groups[ObjIndex].VisualStyle;
				case (int)Glb.OBJ_FIELD:
				   if (ValidatingRow == -1 || Fields[ObjIndex].IdxPanel == -1)
				       return Fields[ObjIndex].VisualStyle;
				   else {
				       ret = Fields[ObjIndex].bValues(ValidatingRow).LastVisualStyle;
				       if (ret == -1 || ret == 0) return Fields[ObjIndex].VisualStyle;
				       else return ret;
				   }
				default:
					return 0;
			}
		}
		public void set_VisualStyle(int ObjType, int ObjIndex, int NewValue) {
			if (VisualStyle(ObjType, ObjIndex) != NewValue) {
				if (ObjType != (int)Glb.OBJ_FIELD) {
					set_RD(true);
				} else {
					// For fields, both can apply: a full redraw when no row is being validated,
					// and a caption redraw when IdxPanel is -1.
					if (ValidatingRow == -1) set_RD(true);
					if (Fields[ObjIndex].IdxPanel == -1) Fields[ObjIndex].RDCaption = true;

				}
			}
			
			switch (ObjType) {
				case -1:
					this.iVisualStyle = NewValue;
					RD3Change((int) PROP_VISSTYLE);
					break;	
				case (int)Glb.OBJ_PAGE:
					Pages[ObjIndex].VisualStyle = NewValue;
					Pages[ObjIndex].RD3Change((int) RD3Glb.PPG_VISUALSTYLE);
					break;
				case (int)Glb.OBJ_GROUP:
					Groups[ObjIndex].VisualStyle = NewValue;
					Groups[ObjIndex].RD3Change((int) RD3Glb.PGR_VISUALSTYLE);
					break;
				case (int)Glb.OBJ_FIELD:
					Fields[ObjIndex].SetVisualStyle(NewValue);
					break;
				
			}
		}
		
		/// <summary>
		/// Sets the container of a field in the panel.
		/// </summary>
		public void SetFieldPage(int FldIndex, int Page, int Group) {
			// Page and group are set together and both reported to RD3.
			Fields[FldIndex].Page = Page;
			Fields[FldIndex].Group = Group;
			Fields[FldIndex].RD3Change((int) RD3Glb.FLD_PAGE);
			Fields[FldIndex].RD3Change((int) RD3Glb.FLD_GROUP);
		}
		
		/// <summary>
		/// For QBE fields: sets whether field is QBE enabled.
		/// </summary>
		public void SetFieldQBEEnabled(int FldIndex, bool Enabled) {
			Fields[FldIndex].QBEEnabled = Enabled;
			// Rd3
			Fields[FldIndex].RD3Change((int) RD3Glb.FLD_QBEENAB);
		}
		
		/// <summary>
		/// Sets the active flag of a field in the panel.
		/// </summary>
		public void SetFieldActive(int FldIndex, bool Active) {
			// The mask limits the change to the FLD_ACTIVE bit: true sets it, false clears it, and
			// the field's other flags stay as they were.
			SetFlags((int) Glb.OBJ_FIELD,FldIndex,
				                   (Active ? (int) Glb.FLD_ACTIVE : 0),
				                                                  (int) Glb.FLD_ACTIVE
				              );
		}
		
		/// <summary>
		/// Sets the superactive flag of a field in the panel.
		/// </summary>
		public void SetFieldSuperActive(int FldIndex, bool SuperActive) {
			SetFlags((int) Glb.OBJ_FIELD,FldIndex,
				(SuperActive ? (int) Glb.FLD_SUPERACTIVE : 0),
				                  (int) Glb.FLD_SUPERACTIVE
				);
		}
		
		/// <summary>
		/// Sets the sorting index to a field in the panel.
		/// </summary>
		public void SetFieldSort(int FldIndex, int SortIdx) {
			// The link is made both ways: field FldIndex points to SortIdx and field SortIdx
			// points back to FldIndex.
			Fields[FldIndex].SortFld = SortIdx;
			//id of 2 fields are be the same
			Fields[SortIdx].SortFld = FldIndex;
		}

        public void SetFieldPrimaryIndex(int FldIndex, int pi) {
            Fields[FldIndex].PriIdx = pi;
        }

        /// <summary>
        /// Sets the properties of a field.
        /// </summary>
        public void SetFieldPanel(int FldIndex, int PanelIndex, string FldExpr, string FldCode, int vDataType,
			int vMaxLength, int vScale, int vProp) {
			
			// A null or empty code or expression keeps the current value. Data type, length,
			// scale, IdxPanel and visual flags are always overwritten.
			if (FldCode != null && FldCode.Length > 0)
				Fields[FldIndex].Code = FldCode;
			
			Fields[FldIndex].DataType = vDataType;
			if (FldExpr != null && FldExpr.Length > 0)
				Fields[FldIndex].Expr = FldExpr;
			
			Fields[FldIndex].MaxLength = vMaxLength;
			Fields[FldIndex].vScale= vScale;
			Fields[FldIndex].IdxPanel = PanelIndex;
			Fields[FldIndex].iVisualFlags = vProp;
			
			Fields[FldIndex].RD3Change((int) RD3Glb.FLD_DATATYPE);
			Fields[FldIndex].RD3Change((int) RD3Glb.FLD_INDEX);
			Fields[FldIndex].RD3Change((int) RD3Glb.FLD_MAXLENGTH);
			
			// visualflags
			if ((vProp&(int) Glb.FLD_SUPERACTIVE)>0) {
				this.SetFieldSuperActive(FldIndex,true);
			}
			if ((vProp&(int) Glb.FLD_CANACTIVATE)==0) {
				this.SetFieldActivator(FldIndex,-1);
			}

			// The lookup row limit always comes from the main frame parameters.
			Fields[FldIndex].maxLKERows = MainFrm.ParamsObj().MaxLookupRows; 
		}

		public void SetFieldUnbound(int FldIdx, bool Unbound){
		    // Validation is switched off whatever Unbound is. A later SetFieldValidation can turn
		    // it back on.
		    Fields[FldIdx].Unbound = Unbound;
		    Fields[FldIdx].CauseValidation = false;
		}
		
        public void SetFieldValidation(int FldIdx, bool Validation) {
            Fields[FldIdx].CauseValidation = Validation;
        }

        public void SetFieldTransformation(int FldIdx, int Transformation, string TrFormat, int TrOffset){
    	    Fields[FldIdx].Transformation = Transformation;
            Fields[FldIdx].TrFormat = TrFormat;
            Fields[FldIdx].TrOffset = TrOffset;
        }
        
        /// <summary>
		/// For objects supporting subframes (fields and pages), sets the
		/// subframe index.
		/// </summary>
		public void SetSubFrame(int FldIndex, int FrameIndex) {
			// The subframe change is reported to RD3 as FLD_SUBFRAME.
			Fields[FldIndex].SubFrame = FrameIndex;
			Fields[FldIndex].RD3Change((int) RD3Glb.FLD_SUBFRAME);
		}
		
		public void SetSubForm(int FldIndex, WebForm newForm, bool IsStatic, int Layout, int RowNumber){
			Fields[FldIndex].SetSubForm(newForm, IsStatic, Layout, RowNumber);
		}
		
		public WebForm GetSubForm(int FldIndex, bool IsStatic, int RowNumber){
			return Fields[FldIndex].GetSubForm(IsStatic, RowNumber);
		}

		public void SetFieldCustomContentCls(int FldIdx, string code, string classname){
			Fields[FldIdx].SetCustomContentCls(code, classname);
		}
		
		/// <summary>
		/// Returns the flags of an object in the panel.
		/// </summary>
		public int GetFlags(int ObjType, int ObjIndex) {
			// An unknown ObjType returns 0. During row validation, a field whose IdxPanel is not
			// -1 reports its dynamic per-row flags.
			int i = 0;
			switch (ObjType) {
					case -1:
						i = Flags;
						break;
					case (int)Glb.OBJ_PAGE:
						i = Pages[ObjIndex].Flags;
						break;
					case (int)Glb.OBJ_GROUP:
						i = Groups[ObjIndex].Flags;
						break;
					case (int)Glb.OBJ_FIELD:
						if (ValidatingRow != -1 && Fields[ObjIndex].IdxPanel != -1) i = Fields[ObjIndex].GetDynFlags();
						else i= Fields[ObjIndex].Flags;
						break;
			}
			return i;
		}
		
		/// <summary>
		/// Sets the flags of an object in the panel.
		/// </summary>
		public void SetFlags(int ObjType, int ObjIndex, int vFlags, int Mask) {
			// The bits under Mask are replaced by vFlags. With i 1010, Mask 0110 and vFlags 0100,
			// i&Mask is 0010, so Modified is true and i becomes 1100. Bits of vFlags outside Mask
			// are ORed in as well and make the comparison report a change.
			int i=0;
			bool Modified=false;
			bool fUseDyn=false;
			
			bool oldVisible=true;
			bool IsVisible=true;
	
			bool fieldExistsPage=true;
			
			
			// oldVisible records whether the field was present before the change, so that layout
			// can be recalculated when the field appears or disappears.
			fieldExistsPage=PanelMode!=-1;
			if (ObjType == (int)Glb.OBJ_FIELD) {
				fUseDyn = (ValidatingRow != -1 && Fields[ObjIndex].IdxPanel != -1);
				if (fieldExistsPage && Fields[ObjIndex].IdxPanel!=-1) oldVisible=Fields[ObjIndex].IsPresent();
			}
			
			switch (ObjType) {
					case -1:
						i = Flags;
						break;
					case (int)Glb.OBJ_PAGE:
						i = Pages[ObjIndex].Flags;
						break;
					case (int)Glb.OBJ_GROUP:
						i = Groups[ObjIndex].Flags;
						break;
					case (int)Glb.OBJ_FIELD:
						if (fUseDyn) i = Fields[ObjIndex].GetDynFlags();
						else i= Fields[ObjIndex].Flags;
						break;
				}
			//change
			if ((i & Mask) != vFlags) {
						Modified = true;
			}
	
			i &= ~Mask;
			i |= vFlags;
			
			switch (ObjType) {
					case -1:
						Flags = i;

						// Each changed panel bit is reported through its own RD3 property, and
						// several bits share PROP_ENCOMMANDS.
						if (Modified && (Mask & (int) Glb.PAN_CANUPDATE) != 0) RD3Change((int) PROP_HIDEUPDATECMD);
						if (Modified && (Mask & (int) Glb.PAN_CANINSERT) != 0) RD3Change((int) PROP_HIDEINSERTCMD);
						if (Modified && (Mask & (int) Glb.PAN_AUTOSAVE) != 0) RD3Change((int) PROP_ENCOMMANDS);
						if (Modified && (Mask & (int) Glb.PAN_NEWINSMODE) != 0) RD3Change((int) PROP_ENCOMMANDS);
						if (Modified && (Mask & (int) Glb.PAN_CANSELECT) != 0) RD3Change((int) PROP_ENCOMMANDS);
						// Layout
						if (Modified && (Mask & (int) Glb.PAN_HASFORM) != 0) RD3Change((int) PROP_MODE);
						break;
					case (int)Glb.OBJ_PAGE:
						Pages[ObjIndex].Flags = i;
						Pages[ObjIndex].RD3Change((int) RD3Glb.PPG_FLAGS);
						break;
					case (int)Glb.OBJ_GROUP:
						Groups[ObjIndex].Flags = i;
						Groups[ObjIndex].RD3Change((int) RD3Glb.PGR_FLAGS);
						break;
					case (int)Glb.OBJ_FIELD:
						// Per-row flags receive the raw vFlags and Mask, and the field's own Flags
						// are left unchanged.
						if (fUseDyn) Fields[ObjIndex].SetDynFlags(vFlags,Mask);
						else {
						if (Modified && (Mask & (int) Glb.OBJ_VISIBLE) != 0) {
								Fields[ObjIndex].RD3Change((int) RD3Glb.FLD_VISIBLE);
								
								// if it is not an aggregate then maintain consistency with 
								// aggregates of this field
								if (Fields[ObjIndex].AggregateOfField==-1) {
									for (int a=0;a<Fields.Length;a++) {
										if (Fields[a].AggregateOfField==Fields[ObjIndex].Index) {
											SetFlags((int) Glb.OBJ_FIELD,Fields[a].Index,vFlags,Mask);
										}
									}
								}
							}
							
							if (Modified && (Mask & (int) Glb.OBJ_ENABLED) != 0)
								Fields[ObjIndex].RD3Change((int) RD3Glb.FLD_ENABLED);
							
							if (Modified && (Mask & (int) Glb.FLD_SUPERACTIVE) != 0)
								Fields[ObjIndex].RD3Change((int) RD3Glb.FLD_SUPERACTIVE);
							
							Fields[ObjIndex].Flags = i;
							
						}
						break;
			}
			
			// Role flags
			EnableRoleFlags(ObjType, ObjIndex);

			//visible update
			if (ObjType == (int)Glb.OBJ_FIELD) {
				if (fieldExistsPage && Fields[ObjIndex].IdxPanel!=-1) IsVisible=Fields[ObjIndex].IsPresent();
			}
			
			// For non-field objects both values stay true, so with PanelMode not -1 a layout pass
			// follows any change.
			if (PanelMode!=-1) fieldExistsPage=oldVisible || IsVisible;
	
			// Update arrangement of panel. 
			if (Modified && PanelMode!=-1 && fUseDyn==false) {	
				// After a full layout and redraw the method returns, because the caption redraw
				// below would be redundant.
				if (fieldExistsPage){
					CalcLayout();
	    			 set_RD(true);
					return;
				}
			}
			
			// Como al variar el Flags de la propiedad activa tambien se le debe de variar el del campo, se chequea si es el caso
			if (ObjType == (int)Glb.OBJ_FIELD) {
				// A field that was and stays absent gets only a caption redraw.
				if (Modified && PanelMode!=-1 && fUseDyn==false){
		    		Fields[ObjIndex].RDCaption=true;
				}
			} 
		}

		/// <summary>
		/// Sets the role flags of an object of the panel.
		/// </summary>
		public void SetRoleFlags(int ObjType, int ObjIndex, int vFlags, int Mask) {
			// The role flags are merged under Mask the same way SetFlags merges ordinary flags.
			int i = 0;
			
			switch (ObjType) {
					case -1:
						i = RoleFlags;
						break;
					case (int)Glb.OBJ_PAGE:
						i = Pages[ObjIndex].RoleFlags;
						break;
					case (int)Glb.OBJ_GROUP:
						i = Groups[ObjIndex].RoleFlags;
						break;
					case (int)Glb.OBJ_FIELD:
						i = Fields[ObjIndex].RoleFlags;
						break;
				}

			i &= ~Mask;
			i |= vFlags;

			switch (ObjType) {
					case -1:
						RoleFlags = i;
						break;
					case (int)Glb.OBJ_PAGE:
						Pages[ObjIndex].RoleFlags = i;
						break;
					case (int)Glb.OBJ_GROUP:
						Groups[ObjIndex].RoleFlags = i;
						break;
					case (int)Glb.OBJ_FIELD:
						Fields[ObjIndex].RoleFlags = i;
						break;
				}

			switch (ObjType) {
					case -1:
						// DesignFlags -1 means no snapshot exists yet. The first call stores the
						// current flags, and later calls restore them before the roles are
						// applied, so each role change starts from those flags and not from flags
						// an earlier role already reduced.
						if (DesignFlags == -1) DesignFlags = Flags;
						else Flags = DesignFlags;
						break;
					case (int)Glb.OBJ_PAGE:
						if (Pages[ObjIndex].DesignFlags == -1) Pages[ObjIndex].DesignFlags = Pages[ObjIndex].Flags;
						else Pages[ObjIndex].Flags = Pages[ObjIndex].DesignFlags;
						break;
					case (int)Glb.OBJ_GROUP:
						if (Groups[ObjIndex].DesignFlags == -1) Groups[ObjIndex].DesignFlags = Groups[ObjIndex].Flags;
						else Groups[ObjIndex].Flags = Groups[ObjIndex].DesignFlags;
						break;
					case (int)Glb.OBJ_FIELD:
						if (Fields[ObjIndex].DesignFlags == -1) Fields[ObjIndex].DesignFlags = Fields[ObjIndex].Flags;
						else Fields[ObjIndex].Flags = Fields[ObjIndex].DesignFlags;
						break;

			}
			
			// Role flags
			EnableRoleFlags(ObjType, ObjIndex);

			//visible update
			if (PanelMode!=-1) {
				// The panel's visibility is reapplied from its own visible bit whatever ObjType
				// was changed, and the layout is recalculated.
				set_Visible(!((Flags&Glb.OBJ_VISIBLE) == 0));	
				CalcLayout();
			}
		}
		
		private void EnableRoleFlags(int ObjType, int ObjIndex) {
			// These locals hide the DesignFlags and RoleFlags fields, which is why the panel case
			// reads this.RoleFlags.
			int DesignFlags = 0;
			int RoleFlags = 0;
			int Mask=0;
			
			switch(ObjType) {
				case -1: Mask =(int) Glb.OBJ_ENABLED | (int) Glb.OBJ_VISIBLE; break;
				default:Mask = (int) Glb.OBJ_ENABLED | (int) Glb.OBJ_VISIBLE;break;
			}
			
			// Only the enabled and visible bits change: each becomes current AND role. A field
			// that is visible and enabled but whose role lacks VISIBLE ends up enabled and hidden.
			// A role can only clear these bits, never set them.
			switch (ObjType) {
					case -1:
						DesignFlags = Flags;
						break;
					case (int)Glb.OBJ_PAGE:
						DesignFlags = Pages[ObjIndex].Flags;
						break;
					case (int)Glb.OBJ_GROUP:
						DesignFlags = Groups[ObjIndex].Flags;
						break;
					case (int)Glb.OBJ_FIELD:
						DesignFlags = Fields[ObjIndex].Flags;
						break;
				}

			switch (ObjType) {
					case -1:
						RoleFlags = DesignFlags & this.RoleFlags;
						break;
					case (int)Glb.OBJ_PAGE:
						RoleFlags = DesignFlags & Pages[ObjIndex].RoleFlags;
						break;
					case (int)Glb.OBJ_GROUP:
						RoleFlags = DesignFlags & Groups[ObjIndex].RoleFlags;
						break;
					case (int)Glb.OBJ_FIELD:
						RoleFlags = DesignFlags & Fields[ObjIndex].RoleFlags;
						break;
				}

			// modify masked flags only.

			DesignFlags &= ~Mask;
			DesignFlags |= RoleFlags & Mask;
			
			switch (ObjType) {
					case -1:
						Flags = DesignFlags;
						break;
					case (int)Glb.OBJ_PAGE:
						Pages[ObjIndex].Flags = DesignFlags;
						Pages[ObjIndex].RD3Change((int) RD3Glb.PPG_FLAGS);
						break;
					case (int)Glb.OBJ_GROUP:
						Groups[ObjIndex].Flags = DesignFlags;
						Groups[ObjIndex].RD3Change((int) RD3Glb.PGR_FLAGS);
						break;
					// The field case stores the flags without an RD3Change of its own.
					case (int)Glb.OBJ_FIELD:
						Fields[ObjIndex].Flags = DesignFlags;
						break;
			}
		}
		
		/// <summary>
		/// For the page, group and field objects, sets the header size (height
		/// for fields, or height in group or page).
		/// </summary>
		public void SetHeaderSize(int ObjType, int ObjIndex, int PropType, int NewSize) {
			// For groups, RT_WIDTH sets the header width and any other PropType sets the height,
			// with no RD3Change. Pages are ignored.
			switch (ObjType) {
				case -1:
					HeaderSize = NewSize;
					RD3Change((int) PROP_HEADERSIZE);
					break;
				case (int)Glb.OBJ_GROUP:
					if (PropType == (int) IDPanel.RT_WIDTH) Groups[ObjIndex].HeaderWidth = NewSize;
					else Groups[ObjIndex].HeaderHeight = NewSize;
					break;
				case (int)Glb.OBJ_FIELD:
					Fields[ObjIndex].SetHeaderSize(PropType, NewSize);
					break;
			}
		}

		/// <summary>
		/// For the group object, sets the header position (width
		/// for fields, or height in group or page).
		/// </summary>
		public void SetHeaderPos(int ObjType, int ObjIndex, int PropType, int NewPos) {
			// Only groups have a header position: PANEL_LIST sets the list position, and any other
			// PropType sets the form position.
			switch (ObjType) {
				case (int) Glb.OBJ_GROUP:
					if (PropType == (int) Glb.PANEL_LIST) {
						Groups[ObjIndex].ListHdrPos = NewPos;
						Groups[ObjIndex].RD3Change((int) RD3Glb.PGR_LISTHDERPOS);
					} else {
						Groups[ObjIndex].FormHdrPos = NewPos;
						Groups[ObjIndex].RD3Change((int) RD3Glb.PGR_FORMHDRPOS);
					}
					break;
			}
		}
		
		/// <summary>
		/// Returns the image of an object of the panel.
		/// </summary>
		public string GetImage(int ObjType, int ObjIndex, int PropType) {
			switch (ObjType) {
				case (int)Glb.OBJ_PAGE:
					return Pages[ObjIndex].Image;
				case (int)Glb.OBJ_GROUP:
					return Groups[ObjIndex].Image;
				case (int)Glb.OBJ_FIELD:
					return Fields[ObjIndex].Image;
				case -1:
					return iImage; 
			default:
				return "";
			}
		}
		
		/// <summary>
		/// Sets the image of an object of the panel.
		/// </summary>
		public void SetImage(int ObjType, int ObjIndex, int PropType, string Image) {
			// The shorter overload turns highlighting off.
			SetImage(ObjType, ObjIndex, PropType, Image, false);
		}
		public void SetImage(int ObjType, int ObjIndex, int PropType, string Image, bool UseHilight) {
			if (GetImage(ObjType, ObjIndex, PropType).Equals(Image) == false) {
                if (ObjType != (int) Glb.OBJ_FIELD) {
					set_RD(true);
				} else {
				    // For a field, a changed image redraws only the caption when IdxPanel is -1,
				    // and the whole panel otherwise.
				    if (Fields[ObjIndex].IdxPanel == -1) {
					    Fields[ObjIndex].RDCaption = true;
				    } else {
				        set_RD(true);
				    }
				}
			}
			
			switch (ObjType) {
				case (int)Glb.OBJ_PAGE:
					Pages[ObjIndex].Image = Image;
					Pages[ObjIndex].RD3Change( (int) RD3Glb.PPG_IMAGE);
					break;
				case (int)Glb.OBJ_GROUP:
					Groups[ObjIndex].Image = Image;
					Groups[ObjIndex].RD3Change( (int) RD3Glb.PGR_IMAGE);
					break;
				case (int)Glb.OBJ_FIELD:
					Fields[ObjIndex].Image = Image;
					// UseHilight is stored and reported even when the image itself is unchanged.
					Fields[ObjIndex].UseHilight = UseHilight;
					Fields[ObjIndex].RD3Change( (int) RD3Glb.FLD_IMAGE);
					Fields[ObjIndex].RD3Change( (int) RD3Glb.FLD_USEHL);
					break;
				case -1:
					// The panel's own image is reported as a frame property, not as a panel
					// property.
					iImage = Image;
					RD3FrameChange((int) RD3Glb.WFR_IMAGE);
					break;
			}
		}

		public int ImageResizeMode(int FldIdx) {
			return Fields[FldIdx].ImageResMode;
		}
		public void set_ImageResizeMode(int FldIdx, int ResMode) {
			// An unchanged mode returns early, so no RD3Change is sent.
			if (Fields[FldIdx].ImageResMode == ResMode) return;
			Fields[FldIdx].ImageResMode = ResMode;
			Fields[FldIdx].RD3Change((int) RD3Glb.FLD_IMGRESMODE);
		}


		public void SetIMDB(IMDBObj vIMDB, string MstTblCode) {
			// Without the flag, the panel uses the IMDB it is given.
			SetIMDB(vIMDB, MstTblCode, true);
		}
		public void SetIMDB(IMDBObj vIMDB, string MstTblCode, bool bUseIMDB) {
			int i;
			IMDB = vIMDB;
			UseIMDB = bUseIMDB;
			// The table index is looked up by code and also copied into mMstTblIndex.
			MstTblIndex = IMDB.TblByCode(MstTblCode,this.MainFrm);
			mMstTblIndex = MstTblIndex;
			// Zeros if new table is on the way (except <Set> & <Find>)

			if (MstTblIndex > -1 & InitStatus != (int) Glb.INITST_SETFIND & InitStatus != (int) Glb.INITST_SETFINDAL) {
				for (i = 0; i < IMDB.TblNumField(MstTblIndex)-1; i++) {
					IMDB.set_Value(MstTblIndex,i,0,new IDVariant());
				}
			}
		}
		
		/// <summary>
		/// For document objects: sets imdb (document propagation)
		/// </summary>
		public void SetDOIMDB(IMDBObj vIMDB){
		  // Query 0 is skipped; every secondary query's collection and document get the new IMDB.
		  for(int i=1;i<Queries.Length;i++) {
		     if (Queries[i].IDColl!=null) Queries[i].IDColl.set_imdb(vIMDB);
		     if (Queries[i].Document!=null) Queries[i].Document.SetMainFrm(this.MainFrm,vIMDB);
		  }
		}
		
		public void SetQuery(int QueryIndex, int QueryType, StringBuilder Text, int FldIndex, string guid) {
			// Type 1 stores the text and field as the AI query. Every other type goes through
			// SetText, and only type 0 also records the guid.
			if(QueryType == 1) {
				Queries[QueryIndex].AIQuery=Text.ToString();
				Queries[QueryIndex].AIFieldIndex=FldIndex;
			} else {
				Queries[QueryIndex].SetText(QueryType, Text.ToString());
				Queries[QueryIndex].FieldIndex = FldIndex;
				if (QueryType == 0) Queries[QueryIndex].iGuid=guid;
			}	
		}
		public void SetQueryText(int QueryIndex, int QueryType, string Text) {
			Queries[QueryIndex].SetText(QueryType,Text);
		}
		public string GetQueryText(int QueryIndex, int QueryType) {
			// QueryType indexes the query's text array directly, without a range check.
			return Queries[QueryIndex].Text[QueryType];
		}

		public void SetQueryDB(int QueryIndex, IDConnection DB, int DBType) {
			Queries[QueryIndex].DB = DB;
			Queries[QueryIndex].DBType = DBType;
		}
		public void SetQueryLKE(int QueryIndex,int FldIdx,string DBCode) {
			// After the lookup parameter is added, each field on this query whose type is in the
			// character class is set to DT_CHAR.
			Queries[QueryIndex].AddLKEParam(FldIdx, DBCode);
			for (int i=0;i<this.Fields.Length;i++) {
				PField tmpF=Fields[i];
				if (tmpF.IdxPanel==QueryIndex && Glb.ClassDT(tmpF.DataType)==(int) Glb.DTC_CHAR) tmpF.DataType=(int) Glb.DT_CHAR;
			}
		}
		
		public void SetQueryIMDB(int QueryIndex, int IMDBDataSource, int IMDBPrimaryTable) {
			Queries[QueryIndex].IMDBDataSource = IMDBDataSource;
			Queries[QueryIndex].IMDBPrimaryTable = IMDBPrimaryTable;
			// Outside mobile frames, a panel fed by an IMDB query is unlocked and made
			// non-lockable, and each change is reported as a frame property.
			if (this.MainFrm.IsMobile()==false) {
				if (iLocked) {
					RD3FrameChange((int) RD3Glb.WFR_LOCKED);
					iLocked=false;
				}
				if (Lockable) {
					Lockable=false;
					RD3FrameChange((int) RD3Glb.WFR_LOCKABLE);	
				}
			}
			// disable en query by form/list
			if(ShowInfoMessages) set_ShowInfoMessages(false);
		}
		
		public void SetQueryVisibleColumn(int QueryIndex, string DBCode) {
			Queries[QueryIndex].AddVisibleColumn(DBCode);
		}
		public void SetQueryHeaderColumn(int QueryIndex, string DBCode, string Header) {
			Queries[QueryIndex].AddHeaderColumn(DBCode, Header);
		}
		public void SetQueryDecodeColumn(int QueryIndex, int ColumnIndex) {
			Queries[QueryIndex].SetDecodeColumn(ColumnIndex);
		}
		public void SetQueryVisibilityColumnsMode(int QueryIndex, int Mode) {
			Queries[QueryIndex].VisibilityColumnsMode = Mode;
		}
		public void SetMasterTable(int QueryIndex , string MstTableName) {
			Queries[QueryIndex].MstTableName = MstTableName;
		}

		public void SetMasterTableSequence(string SeqCode) {
			// The sequence code always goes to the main query.
			Queries[0].SeqCode = SeqCode;
		}

		public string GetMasterTable(int QueryIndex) {
			return Queries[QueryIndex].MstTableName;
		}

        public void SetMaxRows(int MaxRows) {
            // Setting the row cap also resets MaxRowsOrg to 0.
            Queries[0].MaxRows = MaxRows;
            MaxRowsOrg = 0;
        }

        #endregion
	}
}
