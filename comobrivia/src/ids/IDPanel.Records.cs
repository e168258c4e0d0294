using System;
using System.Collections;
using System.Data;
using System.Data.Common;



namespace com.obrivia.ids
{
	/// <summary>
	///	WebFrame extension providing methods to handle database data
	/// </summary>
	public sealed partial class IDPanel : WebFrame
	{
		/// <summary>
		///	Refresh informational text shown on bottom panel indicator respect to the current panel status.
		/// </summary>
		public void UpdateIndicator(bool flEmpty)
		{
			IndText = "";
			if (!flEmpty)
			{
				string imgStyle = (MainFrm.ParamsObj().HtmlConstraints == 1) ? "class=abm" : "align=absmiddle";
				string statusMessage = "";
				switch (iStatus)
				{
					case 1:// QBE
						IndText = MainFrm.RTCObj.GetConst("B04012F8-21CC-45C3-9879-B32D52AF4061", "Inserisci criteri di ricerca");
						statusMessage = MainFrm.RTCObj.GetConst("ED702DCB-EEFD-42B0-BF49-02CF6B902BD4", "Inserisci nella riga evidenziata i criteri di ricerca, poi premi il tasto <img " + imgStyle + " src=\"images/find_sm.gif\" alt=\"\"> per cercare i dati nel database.");
						break;
					case 3:// UPDATED
						IndText = MainFrm.RTCObj.GetConst("C3123089-8533-472D-91BC-F394F71B4FEF", "DATI MODIFICATI");
						statusMessage = MainFrm.RTCObj.GetConst("4F66F26E-D6C9-471C-8C2C-B63B0BB83E31", "Hai modificato i dati visualizzati; se vuoi registrarli nel database premi <img " + imgStyle + " src=\"images/update_sm.gif\" alt=\"\">, se vuoi annullare le modifiche premi <img " + imgStyle + " src=\"images/cancel_sm.gif\" alt=\"\">.");
						break;
					case 2:// DATA
						// RecordCount returns -1 when the total is not known, then only the row
						// number is shown.
						int num = this.Queries[0].RecordCount();
						int att = Queries[0].GetAttRecNumber() + AttR;
						if (num == -1)
						{
							IndText = IDL.FormatMessage(new IDVariant(MainFrm.RTCObj.GetConst("156D9D40-97F9-461C-B8E5-347E75C471FB", "Riga |1")), new IDVariant(att)).stringValue();
						}
						else if (att <= num)
						{
							IndText = IDL.FormatMessage(new IDVariant(MainFrm.RTCObj.GetConst("A681B53C-BE95-4FEC-8BBE-99A4C3C27576", "Riga |1 di |2")), new IDVariant(att), new IDVariant(num)).stringValue();
							if (this.Queries[0].IDColl != null && this.Queries[0].IDColl.HasMoreElements)
							{
								// The trailing plus shows that the collection still has rows not
								// yet loaded.
								IndText += "+";
							}
						}
						else if ((Flags & 8388608) != 0)
						{
							IndText = MainFrm.RTCObj.GetConst("6ABFFB5D-2E2C-40EF-AD39-9FADA6B96563", "Nuova Riga");
						}
						else
						{
							IndText = IDL.FormatMessage(new IDVariant(MainFrm.RTCObj.GetConst("156D9D40-97F9-461C-B8E5-347E75C471FB", "Riga |1")), new IDVariant(att)).stringValue();
						}
						
						if (Locked() && Lockable) 
						{
							statusMessage = MainFrm.RTCObj.GetConst("12218460-A979-4AE4-A515-C2691BC5365E", "Per modificare i dati visualizzati devi prima sbloccare il pannello premendo <img " + imgStyle + " src=\"images/lock_sm.gif\" alt=\"\">.");
						} 
						else if (!Locked())
						{
							if (att > num)
							{
								statusMessage = MainFrm.RTCObj.GetConst("5F525AD6-9B6B-422A-BE62-1AAF758DD5B5", "Puoi inserire una nuova riga scrivendo i dati direttamente qui. Per salvarli premi il tasto <img " + imgStyle + " src=\"images/update_sm.gif\" alt=\"\">.");
							} 
							else if (Parent.OpenAs != 0) 
							{
								if (ShowRowSelector) 
								{
									if (isSimpleList() && Parent.CloseOnSelection) 
									{
										statusMessage = MainFrm.RTCObj.GetConst("76DF611E-651B-47E1-BD35-AF20C5C0A701", "Cliccando un tasto <img " + imgStyle + " src=\"images/rs.gif\" alt=\"\"> riporterai i dati selezionati nella videata sottostante.");
									} 
									else if (Parent.VisualFlag(64) != 0)
									{
										statusMessage = MainFrm.RTCObj.GetConst("CAFC58E3-A710-4182-95C1-02790F6E2CB0", "Seleziona una riga premendo <img " + imgStyle + " src=\"images/rs.gif\" alt=\"\">, poi premi <img " + imgStyle + " src=\"images/myes_sm.gif\" alt=\"\"> per riportare i dati nella videata sottostante.");
									}
								} 
								else if (isSimpleList() && Parent.CloseOnSelection)
								{
									statusMessage = MainFrm.RTCObj.GetConst("55EFD258-557A-476B-847A-75FD6513B9AB", "Facendo doppio click su una cella riporterai i dati selezionati nella videata sottostante.");
								} 
								else if (Parent.VisualFlag(64) != 0)
								{
									statusMessage = MainFrm.RTCObj.GetConst("CDB6D1ED-65FE-4E9C-AFC4-8420A0DA42AB", "Seleziona una riga posizionando il cursore su una cella, poi premi <img " + imgStyle + " src=\"images/myes_sm.gif\" alt=\"\"> per riportare i dati nella videata sottostante.");
								}
							}
							else
							{
								statusMessage = IDL.FormatMessage(new IDVariant(MainFrm.RTCObj.GetConst("C52DA618-C8C9-4FF0-A3A6-81445E3B054E", "Sono state trovate |1 righe; puoi scorrerle con i tasti freccia, oppure modificare i dati")), new IDVariant(num)).stringValue();
							}
						}
						
						// When other messages are present the hint is hidden so it does not cover
						// them.
						if (Parent.HasOtherMessages(this))
						{
							if (MainFrm != null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 41, "IDPanel.UpdateIndicator", "Panel " + GetDTTCaption() + ": hide info message " + statusMessage);
							statusMessage = "";
						}
						break;
				}
				// Update Master indicator
				if (Queries[0].IsMasterDO)
				{
					// A master DO without a collection shows no row indicator.
					if (Queries[0].IDColl == null)
					{
						IndText = "";
					}

					bool doMaster = false;
					if (Queries[0].DocTempl != null)
					{
						// With an external template the modified state comes from the collection,
						// otherwise from the current document.
						doMaster = Queries[0].IDColl.IsModified();
					}
					else
					{
						com.obrivia.doc.IDDocument dd = GetDocument();
						doMaster = dd != null && dd.IsModified();
					}

					// Caption and scrollbar are redrawn only when the modified state flips, not on
					// every call.
					if (doMaster != MasterDocMod)
					{
						MasterDocMod = doMaster;
						set_RDCaption(true);
						this.RDScrollbar = true;
						RD3Change(PROP_RECNUM);
						// Remove Row Selector Cell and Pre Empty Row Cell
						SetRDRowSel(-1, true);
					}

					if (doMaster && Queries[0].DocTempl != null)
					{
						SetRDRowSel(-1, true);
					}

					if (doMaster)
					{
						IndText = MainFrm.RTCObj.GetConst("C3123089-8533-472D-91BC-F394F71B4FEF", "MODIFICATO");
						statusMessage = MainFrm.RTCObj.GetConst("4F66F26E-D6C9-471C-8C2C-B63B0BB83E31", "Hai modificato i dati visualizzati; se vuoi registrarli nel database premi <img " + imgStyle + " src=\"images/update_sm.gif\" alt=\"\">, se vuoi annullare le modifiche premi <img " + imgStyle + " src=\"images/cancel_sm.gif\" alt=\"\">.");
					}
				}

				SetInfoMessage(statusMessage, 0);
			}
		}

		/// <summary>
		/// Set panel in QBE mode, for data searching.
		/// First close or cancel any pending update.
		/// </summary>
		public void EnterQBE()
		{
			// QBE can be entered only from DATA or from status 0; an UPDATED panel must be saved
			// or cancelled first.
			if (this.iStatus != Glb.PS_DATA && this.iStatus != 0)
			{
				if (MainFrm != null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 42, "IDPanel.EnterQBE", "Panel " + GetDTTCaption() 
					+ " status is not DATA (Current status = " + DecodeStatus(iStatus) + ")");
				return;
			}
			if (Queries.Length > 0) 
			{
				Queries[0].CloseData();

				this.RDScrollbar = true;
				if ((Flags & 65536) != 0)
				{
					this.set_Layout(1);
				}
				// The current search criteria are saved before the view switches to QBE.
				SaveQBE(2);
				AttR = 0;
				Queries[0].UpdateIMDB(0, true, true, true);
				set_Status(Glb.PS_QBE);
				ResetRD3Cache();
				Queries[0].DoUpdateLookups(0, MainFrm);
				if (MainFrm.ParamsObj().UseRD3) Parent.RemovePanelTempMsg(this);
			} 
		}
		
		// ------------------------------------------- Delete ----------------------------------------------

		/// <summary>
		/// Delete current row. Can be called only when status is DATA and AttB is NONE; it doesn't change record position.
		/// Fire some events for user custom actions.
		/// </summary>
		public bool DeleteRecord(WebEntryPoint w) { return DeleteRecord(w, false); }
		/// <summary>
		/// With flMultiple the success message, sorting, scroll and sound are skipped, since the
		/// caller loops over several rows.
		/// </summary>
		public bool DeleteRecord(WebEntryPoint w,bool flMultiple) //se flMultiple = true siamo nel caso di selezione Multipla e nn mostriamo l'eventuale msg di ok, se lo mostrassimo verrebbe visualizzato alla fine di ogni loop
		{
			bool ret;
			IDVariant pVal = new IDVariant();
			
			ret = true;
			// Deletion requires DATA status and the flag bit enabling delete; a row past the
			// record count is an empty new row and cannot be deleted.
			if ((iStatus != Glb.PS_DATA) || ((Flags & 4194304) == 0)) ret = false;
			if ((Queries[0].GetAttRecNumber() + AttR) > Queries[0].RecordCount()) ret = false;

			// Fires BeforeDelete(Cancel)
			if (ret)
			{
				if (MainFrm.ParamsObj().UseRD3) Parent.RemovePanelTempMsg(this);
				FireBeforeDelete((IDVariant)pVal);
				if (pVal.isTrue())
				{
					if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
					{
						MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 79, "IDPanel.DeleteRecord", "Panel " + GetDTTCaption() + ": record delete canceled");
					}
					ret = false;
				}
			}

			// Delete current record
			if (ret)
			{
				if (!Queries[0].DeleteRecord(w))
				{
					ret = false;
					if (!IsDO())
					{
						Queries[0].RefreshQuery(w); // To avoid inconsistency refresh query
					}
					else
					{
						com.obrivia.doc.IDDocument dd = GetDocument();
						if (dd != null)
						{
							this.DumpDocErrors(dd, AttR, true, null);
						}
					}
				}
			}

			// Fires AfterDelete()
			if (ret)
			{
				if (!IsDO())
				{
					// After deleting, selection flags after the deleted absolute row shift down
					// one place and the last slot is cleared, keeping flags aligned with records.
					for (int i=Queries[0].GetAttRecNumber() + AttR - 1; i <SelectedRows.Length - 1; i++)
					{
						SelectedRows[i] = SelectedRows[i + 1];
					}
					SelectedRows[SelectedRows.Length - 1] = false;
					if (MainFrm.ParamsObj().UseRD3) RD3Sendmulti = true;
				}
				FireAfterDelete();

				ClearRD3Cache(Queries[0].GetAttRecNumber() + AttR);
				RD3Change(PROP_COUNT);
				if (IsDO())
				{
					RD3Change(PROP_RECNUM);
				}

				if(!flMultiple && this.SortingList != null && this.SortingList.Count>0)
				{
					this.EnableSorting();
				}
				
				int scroll = 0;
				if(!flMultiple)
				{
					// Refresh the grid
					int cur = Queries[0].GetAttRecNumber();
					int recs = Queries[0].RecordCount();

					// When the view would extend past the record count the scroll is negative;
					// e.g. 20 records, first visible 15, NumRows 10 gives -4, pulling the view
					// back.
					if (cur + NumRows > recs)
					{
						scroll = recs - (cur + NumRows) + 1;
					}
				}
				ScrollRecBy(scroll, w);
				
				if(!flMultiple)
				{
					int cur = Queries[0].GetAttRecNumber();
					int recs = Queries[0].RecordCount();
					// When the view starts at record 1 and the current row is beyond the last
					// record, focus moves to the last remaining row.
					if (cur == 1 && AttR >= recs)
					{
						SetInput(recs - 1, FocusedColumn(), 1, false);
					}
					SetInfoMessage(w.RTCObj.GetConst("3B24C9F0-A217-41B3-BC27-D02224BCE92E", "La riga è stata cancellata come richiesto."));
				
					if (!this.IsIMDB())
					{
						if (!IsDO() || Queries[0].IsMasterDO) 
							MainFrm.SoundAction("play", "delete");
					}
					
					UpdateDynRows(Queries[0].RecordCount());
				}
			}
			return ret;
		}
		
		// ------------------------------------------- FindData/Commit/SaveQBE -----------------------------------

		/// <summary>
		///	Refresh current record and all linked lookups
		/// </summary>
		public void RefreshQuery(WebEntryPoint w)
		{
			bool bRet = true;

			if (iStatus == Glb.PS_QBE)
			{
				if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
				{
					MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 80, "IDPanel.RefreshQuery", "Panel " + GetDTTCaption() + ": refresh not done (status = QBE)");
				}
				bRet = false;
			}
			if (bRet) ReleaseLock();
			if (bRet && MainFrm.ParamsObj().UseRD3) Parent.RemovePanelTempMsg(this);
			if (bRet && Queries[0].RefreshQuery(w))
			{
				set_Status(Glb.PS_DATA);
				ResetRD3Cache();
				ScrollRecTo(Queries[0].GetAttRecNumber(), w);
				RefreshScrollTips();
				if (!IsDO())
				{
					// Selection flags are resized to the new record count plus one page of rows,
					// dropping earlier selections.
					SelectedRows = new bool[Queries[0].RecordCount() + NumRows];
				}
				FireAfterFind(64);
				ReValidate();
				SetInfoMessage(w.RTCObj.GetConst("D6EBD0AE-8610-419F-B17C-6B89516A780F", "I dati sono stati riletti dal database."));
				
				// Force content refresh for reload working on form fields
				if (!IsDO() && MainFrm.ParamsObj().UseRD3) RD3Sendmulti = true;
			}
			else
			{
				bRet = false;
			}
		}

		/// <summary>
		/// Cancel update current modifications, rereading from current datasource.
		/// </summary>
		public void CancelUpdate(WebEntryPoint w)
		{
			if (iStatus == Glb.PS_QBE)
			{
				SaveQBE(3);
				Queries[0].DoUpdateLookups(0, MainFrm);
				Queries[0].UpdateIMDB(0, true, true, true);
				SetInfoMessage(w.RTCObj.GetConst("B9659CF1-1CF2-43f1-A8B8-BC093C796877", "I criteri di ricerca sono stati azzerati"));
			}
			else
			{
				if (MainFrm.ParamsObj().UseRD3) Parent.RemovePanelTempMsg(this);
				if (Queries[0].IsDO)
				{
					if (Queries[0].IDColl != null)
					{
						Queries[0].IDColl.RestoreOriginal();
						Queries[0].IDColl.ClearErrors();
						ResetRD3Cache();
						Queries[0].BlobCache.Clear();
					}
					else
					{
						com.obrivia.doc.IDDocument oDoc = GetDocument();
						if (oDoc != null)
						{
							if (oDoc.IsModified())
							{
								ResetRD3Cache();
								Queries[0].BlobCache.Clear();
							}
							oDoc.RestoreOriginal();
							oDoc.ClearErrors();
						}
					}
					ReleaseLock();
				}

				int old_status = iStatus;
				RD3ClearLookups();
				// ScrollRecBy is run with status forced to DATA and the old status then restored,
				// so set_Status below sees the real transition.
				iStatus = Glb.PS_DATA;
				ScrollRecBy(0, w, false);
				iStatus = old_status;
				set_Status(Glb.PS_DATA);
				this.SetRDRowSel(-1, true);
				RD3Change(PROP_RECNUM);
				if (IsDO())
				{
					RD3Change(PROP_COUNT);
				}

				// Recover empty rows
				int rc = Queries[0].ActualPosition;
				int rt = Queries[0].RecordCount();
				// If the position was on empty rows past the last record, scroll by the difference
				// so those rows are recovered.
				if (rc > rt)
				{
					ScrollRecBy(rc - rt, w, false);
				}
				
				SetInfoMessage(w.RTCObj.GetConst("DDF707E9-8BED-48E6-B60E-2FE128DAD5C9", "Le modifiche ai dati sono state annullate"));
				this.UpdateDynRows(Queries[0].RecordCount());
			}

		}

		/// <summary>
		///	Register current modificies on database
		/// </summary>
		public bool UpdateRecords(WebEntryPoint w) { return UpdateRecords(w, false); }

		/// <summary>
		/// Register current modificies on database
		/// </summary>
		/// <param name="AutoSave">True in case of message 1680</param>
		public bool UpdateRecords(WebEntryPoint w, bool AutoSave)
		{ 
			return UpdateRecords(w, AutoSave, null);
		}
		public bool UpdateRecords(WebEntryPoint w, bool AutoSave, ArrayList NoCollList)
		{ 
			bool bRet = true;
			bool alreadyFired = false;

			if (iStatus != Glb.PS_UPDATE)
			{
				bRet = Queries[0].IsDO;
				if (!bRet)
				{
					// Test not done for DO because a Commit Command should not stop the operation
					if (MainFrm != null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 81, "IDPanel.UpdateRecords", "Panel " + GetDTTCaption() + ": update not done (status <> UPDATED)");
				}
			}
			// An auto-save on a DO is not a final update; CanAddErrMsg of detail panels reads this
			// flag from the topmost master.
			FinalUpdate = !AutoSave || !Queries[0].IsDO;

			ReValidate();
			
			if (iStatus == Glb.PS_UPDATE && IsPanelInError() && !Queries[0].IsDO)
			{
				if (MainFrm != null) MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 82, "IDPanel.UpdateRecords", "Panel " + GetDTTCaption() + ": update not done (panel is in error state)");
				bRet = false;
			}

			if (MainFrm.ParamsObj().UseRD3 && Queries[0].IsMasterDO && !AutoSave) Parent.RemovePanelTempMsg(this);

			if (bRet && !Queries[0].UpdateRecords(w))
			{
				bRet = false;
			}
			
			// A detail panel that saved its own rows then asks its master to save; NoCollList is
			// created when a collection exists so the master knows it is called from a detail.
			if (!Queries[0].IsMasterDO && !AutoSave && MasterPanelIdx > 0)
			{
				if (bRet)
				{
					if (Queries[0].IDColl != null && NoCollList == null)														// if the panel has two documents (Query master + detail), but the collection TOKEN is empty																	
					{
						NoCollList = new ArrayList();
					}
					((IDPanel)Parent.Frames[this.MasterPanelIdx].Content).UpdateRecords(MainFrm, false, NoCollList);
					RD3Change(PROP_RECNUM);
				}
				else if (Queries[0].IDColl != null)
				{
					DumpCollErrors(Queries[0].IDColl, true, null, NoCollList);
				}
				else
				{
					DumpDocErrors(this.GetDocument(), AttR, true, NoCollList);
				}
			}
			else if (NoCollList != null)
			{
				IDVariant cancel = new IDVariant();
				if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
				{
					MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, this.iGuid, 63, "IDPanel.OnPanelCommand", "Panel " + GetDTTCaption() + ": Updating Master Document -> Firing OnPanelCommand(PCM_UPDATE) event");
				}
				// 128 is passed as the panel command for the master-document update; a cancel from
				// the handler aborts the save.
				Parent.OnPanelCommand(this, new IDVariant(128L), cancel, new IDVariant(false));
				if (cancel.isTrue())
				{
					if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
					{
						MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, iGuid, 77, "IDPanel.OnPanelCommand", "Panel " + GetDTTCaption() + ": Updating Master Document canceled");
					}
					return false;
				}
			}
			
			// Update current document
			if (Queries[0].IsMasterDO && !AutoSave)
			{
				// Ignore the following controls if the document is an external template
				if (Queries[0].DocTempl != null || this.CanSaveMasterDoc())
				{
					com.obrivia.doc.IDDocument oDoc = this.GetDocument();
					if (Queries[0].DocTempl != null)
					{
						// Synching of IDCollections should be made earlier
						bRet = Queries[0].IDColl.Validate(0);
					}
					else if (oDoc != null)
					{
						// 9999 is passed as depth to reconnect, validate and save the whole
						// document tree.
						oDoc.ReconnectChildren(9999);
						bRet = oDoc.Validate(0, 9999, true);
					}
					else
					{
						bRet = false;
					}

					Exception caughtEx = null;
					if (bRet)
					{
						try
						{
							if (Queries[0].DocTempl != null)
							{
								bRet = Queries[0].IDColl.SaveToDB(9999, false);
								if (bRet)
								{
									Queries[0].IDColl.PurgeDeleted();
								}
							}
							else
							{
								bRet = oDoc.SaveToDB(9999, false);
							}
							if (bRet)
							{
								Queries[0].RefreshAllLookups();

								this.ReleaseLock();
							}
							w.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, this.iGuid, 59, "IDPanel.FireAfterCommit", "Panel " + GetDTTCaption() + ": Fire AfterCommit After Document Saving");
							// AfterCommit fires even when SaveToDB returned false, because it sits
							// inside the try after the save.
							Parent.AfterCommit(this, new IDVariant(1L), new IDVariant(0L));
						}
						catch (Exception exe)
						{
							caughtEx = exe;
							bRet = false;
						}
					}
					if (!bRet)
					{
						alreadyFired = true;
						// Save error for OnDatabaseError(FailedDoc)
						com.obrivia.doc.IDDocument failedDoc;
						if (Queries[0].DocTempl == null)
						{
							failedDoc = null;
							if (oDoc != null)
							{
								DumpDocErrors(oDoc, AttR, true, NoCollList);
								failedDoc = oDoc.GetFailedDoc();
							}
						}
						else
						{
							int msgCount = Parent.Messages.Count;
							DumpCollErrors(Queries[0].IDColl, true, null, NoCollList);
							failedDoc = Queries[0].IDColl.GetFailedDoc();
							// Move the panel to the row where the error occurred
							if (msgCount == Parent.Messages.Count && this.AllowMasterPanelNav)
							{
								// The walk changes UI mode and cursor position of the collection;
								// both are restored before any scroll so the collection ends where
								// it started.
								bool prevUIMode = Queries[0].IDColl.UIMode();
								int savePos = Queries[0].IDColl.AbsolutePosition();
								Queries[0].IDColl.set_UIMode(true);
								Queries[0].IDColl.MoveFirst();
								int idx = 0;
								bool found = false;
								while (!Queries[0].IDColl.IsEof())
								{
									com.obrivia.doc.IDDocument curDoc = Queries[0].IDColl.GetAt();
									if (curDoc.HasErrors())
									{
										found = true;
										break;
									}
									Queries[0].IDColl.MoveNext();
									idx++;
								}
								Queries[0].IDColl.set_UIMode(prevUIMode);
								Queries[0].IDColl.set_AbsolutePosition(savePos);
								if (found)
								{
									// The failing row is 0-based idx while GetAttRecNumber is the
									// 1-based first visible record; e.g. first visible 11 with
									// NumRows 10 shows idx 10..19, so idx 25 scrolls and idx 12
									// only moves the selection to row 2.
									if (idx + 1 < Queries[0].GetAttRecNumber() || idx + 1 >= Queries[0].GetAttRecNumber() + NumRows)
									{
										if (this.Layout() == 0 && (MainFrm.IsMobile() || MainFrm.IsBootstrap() || this.IsFluidPanel())) 
										{
											this.SetDynRows(idx + 1, this.DynamicHeight);
											this.set_SelectedRow(idx);
										} 
										else 
										{
											ScrollRecTo(idx + 1, MainFrm, false);
											set_SelectedRow(0);
										}
									}
									else if (idx + 1 - Queries[0].GetAttRecNumber() != AttR)
									{
										set_SelectedRow(idx + 1 - Queries[0].GetAttRecNumber());
									}
									// Errors are dumped again after moving, so they are attached
									// to the rows now visible and the failed document is re-read.
									DumpCollErrors(Queries[0].IDColl, true, null, NoCollList);
									failedDoc = Queries[0].IDColl.GetFailedDoc();
								}
							}
						}
						FireDBError(new IDVariant(true), new IDVariant(true), caughtEx, 2, failedDoc);
					}
				}
			}
			if (bRet)
			{
				set_Status(Glb.PS_DATA);
				ScrollRecBy(0, w, true, !AutoSave);
				if (!AutoSave && (!IsDO() || Queries[0].IsMasterDO)) 
				{
					SetInfoMessage(w.RTCObj.GetConst("F2967EE7-7E44-494E-851E-C92610167032", "Le modifiche ai dati sono state registrate nel database"));
					MainFrm.SoundAction("play", "update");
				}
			}
			else if (alreadyFired || IsPanelInError())
			{
				PField errField = null;

				// Search error to re-Focus
				bool errShown = false;
				int errRow = -1;
				int errCol = -1;
				// Looks for the first field in error; if none is on the current page, the panel
				// switches to the page of the first one found and focuses it.
				for (int j = 0; j < NumRows && !errShown; j++)
				{
					for (int i = 0; i < Fields.Length && !errShown; i++)
					{
						if (Fields[i].bValues(j).IsError())
						{
							if(errField == null)
							{
								errField = Fields[i];
								errCol = i;
								errRow = j;
							}

							if(Fields[i].Page == Page())
							{
								errShown = true;
							}
						}
					}
				}
				if(!errShown && errField != null && errField.Page != -1 && errField.Page != Page())
				{
					set_Page(errField.Page);
					if(Page() == errField.Page)
					{
						SetInput(errRow, errCol, 1);
					}
				}

				// Nothing in this path sets a type-0 request, so the alert appears only when error
				// mode allows final-update messages.
				if (CanAddErrMsg(-1, 0) && MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
				{
					w.set_AlertMessage(new IDVariant(
						w.RTCObj.GetConst("2B8EC54C-226D-46B7-AF0B-47A1489AAAEC",
						"Impossibile salvare i dati. E' necessario prima correggere gli errori indicati nella barra dei messaggi.")));
				}
				else 
				{
					SetInfoMessage(w.RTCObj.GetConst("E785334F-B7B1-4BF9-9E32-8C3101DDB78C",
						"Non è stato possibile registrare i dati nel database per gli indicati motivi."));
				}
			}
			SetRDRowSel(-1, true);
			RD3Change(PROP_COUNT);
			return bRet;
		}

		/// <summary></summary>
		public void GoInsertRecord(WebEntryPoint w)
		{
			int tmp;
			bool bRet = true;

			// Clear current selection
			if (iStatus == Glb.PS_UPDATE)
			{
				if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
				{
					MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 83, "IDPanel.GoInsertRecord", "Panel " + GetDTTCaption() + ": insert not done (status = UPDATED)");
				}
				bRet = false;
			}
			
			if (bRet && this.Locked() && EnableInsertWhenLocked())
			{
				set_Locked(false);
				if (Locked())
				{
					RD3FrameChange(4); // Can't Unlock
					if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
					{
						MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 83, "IDPanel.GoInsertRecord", "Panel " + GetDTTCaption() + ": insert not done (locked = true)");
					}
					bRet = false;
				}
			}
			
			if (bRet && iStatus == Glb.PS_QBE)
			{
				// FindData may reset InitStatus; a saved value of 4 is put back so the
				// insert-default logic below still applies.
				int ss = InitStatus; //save initstatus cause FindData() change it
				FindData(w, true, false);
				if (iStatus != Glb.PS_DATA)
				{
					bRet = false;
				}
				if (ss != InitStatus && ss == 4)
				{
					InitStatus = 4;
				}
			}

			if (bRet)
			{
				if ((Flags & 65536) != 0 || MainFrm.IsBootstrap())
				{
					set_Layout(1);
				}
				if (MainFrm.IsMobile() || MainFrm.IsBootstrap() || this.IsFluidPanel())
				{
					if (DynamicRows <= Queries[0].RecordCount())
					{
						SetDynRows(Queries[0].RecordCount() + 1, this.DynamicHeight);
					}
				}
				if ((!MainFrm.IsMobile() && !MainFrm.IsBootstrap() && !this.IsFluidPanel()) || this.Layout() == 1)
				{
					if (MainFrm.ParamsObj().PanelInsertMaxScroll)
					{
						ScrollRecTo(System.Int32.MaxValue, MainFrm);
					} 
					else if (Queries[0].GetAttRecNumber() + NumRows - 1 <= Queries[0].RecordCount())
					{
						// Scrolls so the last record sits on the second-to-last visible row,
						// leaving the last visible row empty for the insert; e.g. 30 records,
						// NumRows 10 starts at 22.
						ScrollRecTo(Queries[0].RecordCount() - NumRows + 2, MainFrm);
					}
				}
				
				// Index within the visible rows of the row just past the last record, clamped to
				// 0..NumRows-1; e.g. 25 records, first visible 20, NumRows 10 gives 6.
				tmp = Queries[0].RecordCount() - Queries[0].GetAttRecNumber() + 1;
				if (tmp < 0) 
				{
					tmp = 0;
				}
				if (tmp > NumRows - 1)
				{
					tmp = NumRows - 1;
				}
				AttR = tmp;
				
				Queries[0].UpdateIMDB(AttR, true, true, true);
				SetInput();

				// Running OnBeforeInsert(), it fires automatic default valuated fields
				if ((Flags & 512) != 0 || InitStatus == 4)
				{
					MasterFields[0].bValues(AttR).Modified = true;
					// A marker text is written so that the revalidation fires OnBeforeInsert; if
					// the marker is still there afterwards no default value was set and the field
					// is cleared again.
					MasterFields[0].bValues(AttR).Text = "§";
					SetModified(w);
					ReValidate();
					if (MasterFields[0].bValues(AttR).Text.Equals("§"))
					{
						MasterFields[0].bValues(AttR).Text = "";
						// For a non-DO query the row goes back to unmodified so an untouched new
						// row does not count as a pending change; DOs keep it modified and may
						// auto-save.
						if (!Queries[0].IsDO)
						{
							MasterFields[0].bValues(AttR).Modified = false;
						} 
						else if ((Flags & 33554432) != 0)
						{
							this.AutoSaveSamFl = true;
							if (this.MainFrm != null)
							{
								this.MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_VERB, this.iGuid, 165, "IDPanel.SetStatus", "Panel " + GetDTTCaption() + ": Auto Saving");
							}
							// AutoSaveSamFl is raised only around this call so CanAddErrMsg hides
							// final-only errors of the row being auto-inserted.
							UpdateRecords(MainFrm, true);   // it could be better calling SetStatus() after as in message 1680,
							this.AutoSaveSamFl = false;    // but this manner doesn't consider UpdateRec params
							this.NeedAutoSave = false;
						}
					}
				}
			}
		}

		/// <summary></summary>
		public void DuplicateRecord(WebEntryPoint w)
		{
			bool bRet = true;

			if (iStatus == Glb.PS_UPDATE) 
			{
				if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
				{
					MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 83, "IDPanel.DuplicateRecord", "Panel " + GetDTTCaption() + ": duplicate not done (status = UPDATED)");
				}
				bRet = false;
			}
			if (IsNewRow())
			{
				if (MainFrm != null) // Client 0 is the WebFrameMgr output stream : if FM != null then it was created by WebFrameMgr
				{
					MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 83, "IDPanel.DuplicateRecord", "Panel " + GetDTTCaption() + ": duplicate not done (empty row selected)");
				}
				bRet = false;
			}
			
			if (bRet)
			{
				if (!Queries[0].IsDO)
				{
					bool prewrite = false;
					// The auto-increment field and unbound fields are left empty so the copy gets
					// its own key.
					IDVariant[] Duplicated = new IDVariant[this.UMaster()];
					for (int i = 0; i < this.UMaster(); i++)
					{
						if (!this.MasterFields[i].Unbound && this.MasterFields[i].Index != this.Queries[0].AIFieldIndex)
						{
							// Only the first fitting string field with flag 8192 gets the suffix,
							// and only if MaxLength leaves room for its 7 characters.
							if (!prewrite && (this.MasterFields[i].Flags & 8192) != 0 &&
								Glb.ClassDT(this.MasterFields[i].DataType) == 3
								&& this.MasterFields[i].MaxLength >= this.MasterFields[i].bValues(this.AttR).Value.stringValue().Length + 7)
							{
								prewrite = true;
								Duplicated[i] = IDL.Add(this.MasterFields[i].bValues(this.AttR).Value, new IDVariant(" (Copy)"));
							}
							else
							{
								Duplicated[i] = this.MasterFields[i].bValues(this.AttR).Value;
							}
						}
						else
						{
							Duplicated[i] = new IDVariant();
						}
					}
					if (MainFrm.ParamsObj().PanelInsertMaxScroll)
					{
						ScrollRecTo(System.Int32.MaxValue, MainFrm);
					} 
					else if (Queries[0].RecordCount() + 1 > NumRows) 
					{
						ScrollRecTo(Queries[0].RecordCount() - NumRows + 2, w);
					}

					int tmp = Queries[0].RecordCount() - Queries[0].GetAttRecNumber() + 1;
					if (tmp < 0) 
					{
						tmp = 0;
					}
					if (tmp > NumRows - 1) 
					{
						tmp = NumRows - 1;
					}
					this.AttR = tmp;
					SetInput();

					for (int i = 0; i < this.UMaster(); i++)
					{
						this.MasterFields[i].bValues(this.AttR).SetNewValue(Duplicated[i]);
					}

					Queries[0].UpdateIMDB(this.AttR, true, true, true);
					SetModified(w);
					ReValidate();
					this.SetRDRowSel(this.AttR, true);
				}
				else
				{
					com.obrivia.doc.IDDocument dd = GetDocument();
					if (Queries[0].IDColl != null && dd != null)
					{
						ClearRD3Cache(Queries[0].GetAttRecNumber() + AttR);
						dd.Duplicate(9999, Queries[0].IDColl);
						this.SetRDRowSel(this.AttR + 1, true);
						// The DO document is added directly, so the cached record count is bumped
						// before the scroll bounds are resent.
						Queries[0].LastRC++;
						RD3Change(PROP_COUNT);
						ScrollRecBy(1, MainFrm); // so it updates IMDB too
					}
				}
			}
		}

		/// <summary>
		/// Fire OnDatabaseError given exception information.
		/// It is used also in Query.
		/// </summary>
		public void FireDBError(IDVariant Cancel, IDVariant Skip, Exception Ex, int DBOper, com.obrivia.doc.IDDocument FailedDoc)
		{
			if (FailedDoc != null)
			{
				// For a failed document the exception is taken from its last failed check,
				// replacing the one passed in.
				Ex = FailedDoc.LastFailedCheck.OrgEx; // foolish, but it greatly simplifies the code

			}
			string nat = "";
			int dbErr = 0;
			int ijErr = 0;

			if (Ex != null)
			{
				nat = Ex.Message;
				ijErr = ErrorHandler.GetErrorNumber(Ex);
				if (Ex is DbException)
				{
					dbErr = ((DbException)Ex).ErrorCode;
				}
				else if (Ex is DBConcurrencyException)
				{
					// Concurrency errors carry no provider code, so a fixed negative code is
					// reported instead.
					dbErr = -100001;
				}
			}

			MainFrm.DTTObj.AddMsg(1, iGuid, 60, "IDPanel.FireOnDBError", "Panel " + GetDTTCaption() + ": Fire OnDatabaseError Event");
			Parent.OnDBError(this, Cancel, Skip, new IDVariant(dbErr), new IDVariant(nat), new IDVariant(ijErr), new IDVariant(DBOper), FailedDoc);
			// The generic DB error handling runs only if OnDatabaseError left Skip false and there
			// is an exception.
			if (Skip.isFalse() && Ex != null)
			{
				//for multi-db app: DB could not be in the first position
				Parent.DBError(this, Queries[0].DB, new IDVariant(Queries[0].DBType), new IDVariant(DBOper), Ex);
			}
		}

		/// <summary>
		/// Provides Blob download; it overrides the WebFrame method; it was moved to allow DOs download
		/// </summary>
		public override bool DownloadBlob(int BlobNum, WebEntryPoint w)
		{
			bool bRet = false;
			int i, j;
			int MasterBlobRow = -1;

			// find master blob row
			for (i = 0; i < UMaster() && MasterBlobRow == -1; i++)
			{
				if (MasterFields[i].DataType == 10)
				{
					for (j = 0; j < NumRows; j++)
					{
						// A blob field holds the blob number, so the matching visible row is the
						// one whose value equals BlobNum.
						if (MasterFields[i].bValues(j).Value.intValue() == BlobNum)
						{
							MasterBlobRow = j;
							break;
						}
					}
				}
			}

			// Force IMDB and current record change if needed
			if (MasterBlobRow != AttR && MasterBlobRow > -1)
			{
				// IMDB is moved to the blob row only for the download and moved back afterwards,
				// then its modified marks are reset so the move does not count as an edit.
				Queries[0].UpdateIMDB(MasterBlobRow, true, false, false);
			}

			// This protects DO download when you start from an empty row
			// Row cannot be empty because server must download data
			bRet = Queries[0].DownloadBlob(BlobNum, w, false);

			// Back to select row, or IMDB will be updated wrongly
			if (MasterBlobRow != AttR && MasterBlobRow > -1)
			{
				Queries[0].UpdateIMDB(AttR, true, false, false);
				IMDB.TblResetModified(MstTblIndex, -1);
			}

			return bRet;
		}

		/// <summary>
		///	This is a system method to evaluate if it is convenient to generate an error message in current panel
		/// </summary>
		public bool CanAddErrMsg() { return CanAddErrMsg(-1, 1); }

		/// <summary>
		/// This is a system method to evaluate if it is convenient to generate an error message in current panel
		/// </summary>
		public bool CanAddErrMsg(int nRow) { return CanAddErrMsg(nRow, 1); }

		/// <summary>
		/// Specific for DO
		/// nType
		/// 0 = only final update
		/// 1 = default (always show)
		/// </summary>
		public bool CanAddErrMsg(int nRow, int ntype)
		{
			bool ins = IsNewRow(nRow);

			if (!ins && Queries[0].IsDO)
			{
				com.obrivia.doc.IDDocument dd = GetDocument(nRow);
				if (dd != null)
				{
					ins = dd.Inserted();
				}
			}

			// Synchronize with the master panel
			// the panel associated with the query has to be checked
			IDPanel p = this;
			// Error mode depends on the topmost master panel, reached by following MasterPanelIdx
			// until it is 0.
			while (p.MasterPanelIdx > 0)
			{
				p = (IDPanel)Parent.Frames[p.MasterPanelIdx].Content;
			}

			bool show;
			if (p.FinalUpdate)
			{
				if (AutoSaveSamFl && ntype == 0)
				{
					// Can happen during FireAfterAppendInsert: because the new record is shown, but the value
					// shown by a lookup may be wrong, the Sazi is fired (even if it is not appropriate when the row is not saved);
					// The code after fires another Sazi, but the errors of row inserted at this level
					// should be ignored
					show = false;
				}
				else if (ins) 
				{
					// Error modes are thresholds: a message is shown when the mode is not above
					// ntype, so mode 0 always shows and mode 1 shows only on type-1 requests.
					show = FinalInsErrorMode <= ntype;
				}
				else
				{
					show = FinalUpdErrorMode <= ntype;
				}
			}
			else if (ins)
			{
				show = EditInsErrorMode <= ntype;
			}
			else
			{
				show = EditUpdErrorMode <= ntype;
			}
			return show;
		}
	}
}
