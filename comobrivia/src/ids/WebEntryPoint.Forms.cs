using System;
using System.IO;
using System.Web;
using System.Collections;

namespace com.obrivia.ids
{
	public partial class WebEntryPoint : IWebEntryPoint
	{

		// /*
		//     Script : global
		//  */

		/// <summary>
		/// Function : UnLoadForm
		/// Description : Chiusura della form specificata.
		/// </summary>
		public virtual void  UnloadForm(int FormIdx, bool flRis)
		{
			bool RDOpenPopup0;

			// The popup flag is captured before the close runs, so further down the code can tell
			// whether an open popup was requested during this same close.
			RDOpenPopup0 = RDOpenPopup;
			WebForm fmPtr = GetFormByIndex(FormIdx);
			// The docked form is looked up separately and replaces the result of GetFormByIndex
			// when the index matches; the branch below then resizes the client area instead of
			// taking the form off StackForm.
			if (DockedForm() != null && DockedForm().FormIdx == FormIdx)
			{
				fmPtr = DockedForm();
				RDDockForm = true;
			}
			if (fmPtr != null)
			{
				ClosingForm = FormIdx;
				IDVariant Cancel = new IDVariant();
				// The form can veto the close by setting Cancel to a nonzero value; ClosingForm is
				// then reset to -1 so no close appears to be in progress.
				fmPtr.UnloadForm(Cancel, flRis);
				if (Cancel.intValue() != 0)
				{
					DTTObj.AddMsg(3, "", 153, "MainFrm.UnloadForm", 
						"Form " + fmPtr.Caption() + " refuses to close (cancel := true)");
					ClosingForm = - 1;
					return ;
				}
				if (ActiveForm() == fmPtr)
				{
					set_ActiveForm(null);
					RDForm = true;
				}
				TimerObj.ActivateTimers(FormIdx, false);
				if (fmPtr.IsMultiple())
				{
					CmdObj.CloseMultipleForm(FormIdx);
				}
				ArrayList SubForms = new ArrayList();
				fmPtr.GetSubForm(SubForms);
				foreach (WebForm fm in SubForms)
				{
					CmdObj.CloseMultipleForm(fm.FormIdx);
				}
				if (DockedForm() == fmPtr)
				{
					set_DockedForm(null);
					// DockType 2 and 3 give back the docked width to the client area, and any
					// other dock type gives back the height. For example, with ScreenW 800,
					// OrgWidth 200 and padding 4, the new width is 800 + 200 - 4 - 1 = 995.
					if ((fmPtr.DockType == 2) || (fmPtr.DockType == 3))
					{
						ResizeClient(ScreenW() + fmPtr.OrgWidth - fmPtr.GetPadding(false) - 1, 
							ScreenH(), false);
					}
					else
					{
						ResizeClient(ScreenW(), ScreenH() + fmPtr.OrgHeight - fmPtr.GetPadding(true) - 1, 
							false);
					}
				}
				else
				{
					StackForm.Remove(fmPtr);
				}
				RD3Event re = RD3AddEvent("close", fmPtr.GetRD3Ident());
				int i;
				// Walks back from the entry before the new "close" event, since RD3AddEvent is
				// taken to have appended it last, and moves it in front of the nearest "open"
				// event. A form closed and reopened in the same request is then closed before it
				// is opened again. If there is no "open" event the "close" event stays at the end.
				for (i = RD3Events.Count - 2; i >= 0; i--)
				{
					RD3Event re2 = (RD3Event) RD3Events[i];
					if (re2.Name.Equals("open"))
					{
						// The list changes inside the loop, but the loop ends straight after with
						// break, so the index is never used again.
						RD3Events.Remove(re);
						RD3Events.Insert(i, re);
						break;
					}
				}
				if (((fmPtr.OpenAs != 0)) && UseRD && ParamsObj().TruePopup && (IEVer >= 600))
				{
					if (RDOpenPopup && (ActiveForm() == null))
					{
						RDOpenPopup = false;
						RDClosePopup = false;
						RDDelayPopup = false;
					}
					else
					{
						RDClosePopup = true;
						// A popup opened while this form was closing is marked as delayed, so it
						// is not opened in the same pass that closes the old one.
						if (!RDOpenPopup0 && RDOpenPopup)
							RDDelayPopup = true;
					}
				}
				if (UseZones() && fmPtr.Docked && ScreenZone(fmPtr.DockType) != null && ScreenZone(fmPtr.DockType).SelectedForm() == fmPtr.FormIdx)
				{
					ScreenZone(fmPtr.DockType).ActivateNextForm();
				}
				WebForm owfn = GetFormByIndex(fmPtr.Owner, GetLiveForms());
				if (owfn != null)
				{
					// The owner is only brought to the front when nothing else became active or
					// when this form was not opened as a popup (OpenAs 0).
					if ((ActiveForm() == null) || (fmPtr.OpenAs == 0))
					{
						BringToFront(owfn.FormIdx);
					}
					owfn.EndModal(FormIdx, flRis);
					RDSB = true;
					if (UseRD && ParamsObj().TruePopup && (ActiveForm() == owfn) && (IEVer >= 600))
					{
						RDForm = false;
					}
				}
				if (ActiveForm() == null)
				{
					ActivateNextForm();
				}
				// In widget mode, closing the last form on the stack ends the whole application.
				if (WidgetMode && (StackForm.Count == 0))
				{
					ExitApp("");
				}
				ClosingForm = - 1;
				return ;
			}
			// Reached only when no open or docked form matches the index. A live form with that
			// index is still asked to unload, with a fresh Cancel and flRis false, and any veto it
			// sets is ignored.
			fmPtr = GetFormByIndex(FormIdx, GetLiveForms());
			if (fmPtr != null)
			{
				fmPtr.UnloadForm(new IDVariant(), false);
			}
		}



		/// <summary>
		/// Function : ActivateNextForm?
		/// Description : Activates the form that comes from the top of the stack.
		/// </summary>
		public virtual void  ActivateNextForm()
		{
			if (ActiveForm() != null)
			{
				IDVariant Cancel = new IDVariant();
				ActiveForm().Form_Deactivate(Cancel);
				ActiveForm().SubForm_Deactivate(Cancel);
				// One Cancel is shared by Form_Deactivate and SubForm_Deactivate, so either one
				// can stop the switch, and the current form then stays active.
				if (Cancel.isTrue())
				{
					return ;
				}
			}
			set_ActiveForm(GetFormToFocus());
			if (ActiveForm() != null)
			{
				ActiveForm().Form_Activate();
				ActiveForm().SubForm_Activate();
			}
			// The client is notified even when no form is left to activate.
			RD3Change(3);
			if (ActiveForm() != null)
			{
				SetHelpFile(ActiveForm().HelpFile);
			}
			else
			{
				SetHelpFile(HelpFile);
			}
		}



		/// <summary>
		/// Function : GetForm
		/// Description : Ritorna la form che corrisponde all'indice specificato trasferendo il file se necessario.
		/// </summary>
		public virtual WebForm GetForm(int FormIdx)
		{
			return GetForm(FormIdx, 0, true, null);
		}



		/// <summary>
		/// Function : GetForm
		/// Description : Ritorna la form che corrisponde all'indice specificato trasferendo il file se necessario.
		/// </summary>
		public virtual WebForm GetForm(int FormIdx, int flModal)
		{
			return GetForm(FormIdx, flModal, true, null);
		}



		/// <summary>
		/// Function : GetForm
		/// Description : Ritorna la form che corrisponde all'indice specificato trasferendo il file se necessario.
		/// </summary>
		public virtual WebForm GetForm(int FormIdx, int flModal, bool flOpen)
		{
			return GetForm(FormIdx, flModal, flOpen, null);
		}


		/// <summary>
		/// Function : GetForm
		/// Description : Ritorna la form che corrisponde all'indice specificato trasferendo il file se necessario.
		/// </summary>
		public virtual WebForm GetForm(int FormIdx, int flModal, bool flOpen, Object ctxObject)
		{
			WebForm fmPtr;

			fmPtr = GetFormByIndex(FormIdx);
			if (fmPtr == null)
			{
				if (flOpen)
				{
					Show(FormIdx, flModal, ctxObject);
				}
			}
			// The form is looked up again after Show, so null comes back if Show did not create it
			// or if flOpen was false.
			return GetFormByIndex(FormIdx);
		}



		/// <summary>
		/// Function : FormIsActive
		/// Description : Test to see if specified form is active.
		/// </summary>
		public virtual bool FormIsActive(int FormIdx)
		{
			return ActiveForm() != null && ActiveForm().FormIdx == FormIdx;
		}



		/// <summary>
		/// Function : Show
		/// Description : Shows the specified form
		/// </summary>
		public virtual void  Show(int FormIdx, int flModal)
		{
			Show(FormIdx, flModal, null);
		}


		/// <summary>
		/// Function : Show
		/// Description : Shows the specified form
		/// </summary>
		public virtual void  Show(int FormIdx, int flModal, Object ParentObj)
		{
		}


		/// <summary>
		/// Function : Show
		/// Description : Shows the specified form
		/// </summary>
		public virtual bool Show(string FormName, int flModal)
		{
			return Show(FormName, flModal, null);
		}


		/// <summary>
		/// Function : Show
		/// Description : Shows the specified form
		/// </summary>
		public virtual bool Show(string FormName, int flModal, Object ParentObj)
		{
			return false;
		}



		/// <summary>
		/// Function : FormEvent?
		/// Description : Handles form events
		/// </summary>
		public virtual void  IWForm_UserEvent(string EventName)
		{
			WebForm Form;
			int SesNumber;

			if (RefreshNextClick)
			{
				//Refresh the page
				RenderPage();
				return ;
			}
			if (RolObj.CheckRole())
			{
				Form = ActiveForm();
				if (URLData.IndexOf("dock") > - 1)
				{
					Form = DockedForm();
				}
				if (Form != null)
				{
					SesNumber = - 1;
					// If the parameter is missing or not a number, TryParse leaves SesNumber at 0,
					// and that also matches an IntSesNumber of 0.
					int.TryParse(Request["IntSesNumber"], out SesNumber);
					// This session number check rejects events from a page older than the current
					// session state. It is skipped when IntSesNumber is 0, when RDStatus is 2, or
					// under RD3.
					if ((SesNumber == IntSesNumber) || (IntSesNumber == 0) || RDStatus == 2 || ParamsObj().UseRD3)
					{
						if (RDStatus == 2 || ParamsObj().UseRD3)
						{
							// Evita il ripristino dello scroll nel client
							Form.ScrollTop = - 1;
						}
						else
						{
							Form.ScrollTop = new IDVariant(GetParameter("SCT")).intValue();
						}
						string ACE = GetParameter("ACE");
						if (ACE != null && ACE.Length > 0)
						{
							Form.ActiveElement = ACE;
						}
						// Process the event with Form Apps
						Form.FocusPriority = 0;
						// The request is processed in two passes with UpdateIMDBState between
						// them, so the second pass sees controls refreshed from the changes of the
						// first. An EventName of "." runs the first pass only and does not render
						// the page.
						Form.ProcessRequest(Request,true);
						UpdateIMDBState();
						if (Form != null && !EventName.Equals("."))
						{
							Form.ProcessRequest(Request,false);
						}
					}
					else
					{
						DTTObj.AddMsg(2, "",154, 
							"MainFrm.FormEvent", 
							"Form event handling failed (session numbers do not match)");
					}
				}
			}
			else
			{
				DTTObj.AddMsg(2, "",24, 
					"MainFrm.FormEvent", 
					"Form event handling failed (undefined session role)");
			}
			if (!EventName.Equals("."))
				RenderPage();
		}



		/// <summary>
		/// Function : BLOBEvent?
		/// Description : Handles BLOB update requests
		/// </summary>
		public virtual void  IWUpload_UserEvent(string EventName)
		{
			WebForm Form;
			int iForm;
			string Cnt;
			string CU;

			RD3BlobUploaded = true;
			if (RefreshNextClick)
			{
				//Refresh the page
				RenderPage();
				return ;
			}
			if (RolObj.CheckRole())
			{
				Form = ActiveForm();
				CU = Request["WCU"];
				if (CU != null && CU.IndexOf("dock") > - 1)
				{
					Form = DockedForm();
				}
				if (ParamsObj().UseRD3)
				{
					int iSep = 0;
					// A "fld:" event name ends with the form index after its last colon. Any other
					// name, such as "F3", is parsed as a form index after its first character, and
					// if parsing fails the form that was already chosen is kept.
					if (EventName.IndexOf("fld:") > -1)
					{
						iSep = EventName.LastIndexOf(":");
					}
					if (int.TryParse(EventName.Substring(iSep + 1), out iForm))
					{
						if (Form == null || Form.FormIdx != iForm)
						{
							Form = GetFormByIndex(iForm, GetLiveForms());
						}
					}
				}
				DTTObj.AddMsg(3, "",155, "MainFrm.IWUpload", 
					"Upload BLOB request detected");
				DTTObj.SetRequestName("Upload", "Upload BLOB", 10);
				if (Form != null)
				{
					Cnt = Request.QueryString["WCE"];
					PField controllo = null;
					if (Cnt != null)
					{
						// When the upload belongs to a known field, its panel handles the BLOB.
						// Otherwise the whole form processes the request.
						controllo = RD3FindField(Cnt);
					}
					if (controllo == null)
					{
						Form.ProcessRequest(Request,true);
					}
					else
					{
						controllo.Parent.UploadBlob(this, Form, Request);
					}
				}
			}
			RenderPage();
		}



		/// <summary>
		/// Function : IWFiles_UserEvent
		/// Description : Handles file upload
		/// ICWC/304
		/// ICWC/846
		/// ICWC/920
		/// </summary>
		public virtual void  IWFiles_UserEvent(string EventName)
		{
			WebForm Form;
			IDPanel panel;
			IDVariant Field;
			IDVariant FileContentType;
			PField controllo;
			string sForm;
			HttpPostedFile httpFile;

			Form = null;
			panel = null;
			Field = new IDVariant();
			try 
			{
				DTTObj.AddMsg(3, "",155, "MainFrm.IWFiles", 
					"Upload Files request detected");
				DTTObj.SetRequestName("Upload Files", "Upload Files", 10);
				if (RolObj.CheckRole())
				{
					sForm = EventName;
					if (EventName != null && EventName.Length > 0)
					{
						// "frm:" names a form. "fld:" names a field, and its panel and form are
						// taken from the field's parents. When a form is found, sForm is cleared,
						// so the event name passed on is empty.
						if (EventName.StartsWith("frm:"))
						{
							Form = FindWebForm(EventName);
						}
						else if (EventName.StartsWith("fld:"))
						{
							controllo = RD3FindField(EventName);
							if (controllo != null)
							{
								Field = new IDVariant(controllo.Index);
								panel = controllo.Parent;
								Form = panel.Parent;
							}
						}
						if (Form != null)
						{
							sForm = "";
						}
					}
					string ribrutto = "";
					string SaveTo;
					if (Request.Files.Count > 0)
					{
						// Handles file collection
						string[] Files = Request.Files.AllKeys;
                        foreach(string FileKey in Files)
						{
							httpFile = Request.Files[FileKey];

							string fileName = httpFile.FileName;
							// The client may send a full path, so everything up to the last
							// backslash or slash is stripped and only the bare file name is kept
							// in TempPath.
							if (fileName.IndexOf("\\") > - 1 || fileName.IndexOf("/") > - 1)
							{
								int l = fileName.LastIndexOf("\\");
								if (l > - 1)
								{
									fileName = fileName.Substring(l + 1);
								}
								l = fileName.LastIndexOf("/");
								if (l > - 1)
								{
									fileName = fileName.Substring(l + 1);
								}
							}
							string filePath = TempPath() + Path.DirectorySeparatorChar + fileName;

							// If a file with that name already exists in TempPath, a random number
							// from 0 to 999999 is added before the extension. For example, "a.txt"
							// becomes "a_123456.txt". The new name is not checked again for a
							// clash.
							if (File.Exists(filePath))
							{
								// Rename
								string sExt = "";
								string sName;
								int n = fileName.LastIndexOf('.');
								if (n > - 1)
								{
									sExt = fileName.Substring(n + 1);
									sName = fileName.Substring(0, (n) - (0));
								}
								else
								{
									sName = fileName;
								}
								Random r = new Random();
								filePath = TempPath() + Path.DirectorySeparatorChar + sName + "_" + ((int) (r.NextDouble() * 1000000));
								if (sExt.Length > 0)
								{
									filePath += "." + sExt;
								}
							}
							httpFile.SaveAs(filePath);
							// The handler can change this value. An empty result means the file is
							// deleted. A bare name means the file is moved to TempPath, a relative
							// path means it is moved under RealPath, and a rooted path (or one with
							// a colon) is used as it is.
							FileContentType = new IDVariant(filePath);
							MainFrm.OnFileUploaded(
								new IDVariant(sForm), // text : Event Name
								new IDVariant(fileName), // text : File Name
								new IDVariant(httpFile.ContentLength), // int : Content Length
								new IDVariant(httpFile.ContentType), // text : Content Type
								FileContentType, // text : Temporary file path
								Form,
								panel, // Object : Scripting Panel ref
								Field); // Object : Scripting Field ref
							SaveTo = FileContentType.stringValue();
							if (SaveTo.Length > 0)
							{
								// Salvata nella cache come file temp
								if (SaveTo.IndexOf("/") == - 1 && SaveTo.IndexOf("\\") == - 1)
								{
									// Da spostare in Temp
									SaveTo = TempPath() + Path.DirectorySeparatorChar + SaveTo;
								}
								else if (SaveTo.IndexOf(":") == - 1 && !Path.IsPathRooted(SaveTo))
								{
									SaveTo = RealPath + Path.DirectorySeparatorChar + SaveTo;
								}
								// Moving a file onto its own path is allowed, and the handler may
								// leave SaveTo unchanged. In that case, when a form is present,
								// the file is recorded in TempFiles.
								File.Move(filePath, SaveTo);
								if (Form != null)
								{
									// Cancellato alla fine della richiesta
									if (filePath.Equals(SaveTo))
									{
										TempFiles.Add(filePath);
									}
								}
								else
								{
									// For an image uploaded from the editor with no form, the
									// reply is an absolute URL built from the request host and the
									// file path relative to RealPath.
									if (SaveTo.IndexOf(RealPath) > - 1 && sForm.IndexOf("EditIMG") > - 1)
									{
										// Editor picture
										try 
										{
											ribrutto = Request.Url.Scheme + "://" + Request.Url.Host + ":" + Request.Url.Port + AppPath + "/";
										}
										catch (System.Exception) 
										{
										}
										ribrutto += SaveTo.Replace(RealPath + "/", "");
										ribrutto = ribrutto.Replace(RealPath + "\\", "");
									}
								}
							}
							else
							{
								File.Delete(filePath);
							}
						}
					}
					else
					{
						// Releases the panel upload function and the BLOB function
						MainFrm.OnFileUploaded(
							new IDVariant(sForm),  // text : Event Name
							new IDVariant(), // text : File Name
							new IDVariant(- 1), // int : Content Length
							new IDVariant(), // text : Content Type
							new IDVariant(), // text : Temporary file path
							Form, 
							panel, // Object : Scripting Panel ref
							Field); // Object : Scripting Field ref
					}
					// Uploads that are not tied to a form get a plain text reply, because no form
					// page is rendered for them.
					if (Form == null && !DisableRender)
					{
						if (sForm.IndexOf("EditIMG") > - 1)
						{
							SendHtml(ribrutto);
						}
						else
						{
							SendHtml("ok");
						}
					}
				}
				else
				{
					SendHtml("Not allowed", 401);
					return ;
				}
			}
			catch (System.Exception e) 
			{
				DTTObj.AddException("", "MainFrm.IWFiles_UserEvent", "Exception while handling files", e);
				// The exception text is sent back only when no form will render the response.
				if (Form == null)
				{
					SendHtml(e.Message);
				}
			}
			RenderPage();
		}



		/// <summary>
		/// Function : OnFileUploaded
		/// Description : Primitive evento richiamata alla ricezione di qualsiasi file e gestione in generale di tutti i file ricevuti.
		/// </summary>
		public virtual void  OnFileUploaded(IDVariant EventName, IDVariant FileName, IDVariant ContentLength, IDVariant ContentType, IDVariant SaveTo, WebForm Form, IDPanel Panel, IDVariant Field)
		{
			object[] __ID_PARAMS = new object[]{ EventName, FileName, ContentLength, ContentType, SaveTo, Form, Panel, Field } ;
			DispatchToComp("OnFileUploaded", __ID_PARAMS);
		}



		/// <summary>
		/// Function : OpenConnection
		/// Description : Opens the web application data connection.
		/// Note : Override in application entry point to enable SQL access.
		/// </summary>
		public virtual void  OpenConnection(IDConnection DB)
		{
		}



		/// <summary>
		/// Function : CmdClickCB
		/// Description : Command click callback
		/// </summary>
		public virtual void  CmdClickCB(int CmdIdx)
		{
			object[] __ID_PARAMS = new object[]{ CmdIdx } ;
			DispatchToComp("CmdClickCB", __ID_PARAMS);
		}



		/// <summary>
		/// Function : TimerTickCB
		/// Description : Function body
		/// </summary>
		public virtual void  TimerTickCB(int TimerIdx)
		{
			object[] __ID_PARAMS = new object[]{ TimerIdx } ;
			DispatchToComp("TimerTickCB", __ID_PARAMS);
		}



		/// <summary>
		/// Function : UpdateIMDBState?
		/// Description : Update controls from changes in iMDB state
		/// </summary>
		public virtual void  UpdateIMDBState()
		{
			foreach (com.obrivia.doc.IDDocument D in DOModifiedList)
			{
				//Refresh Field
				D.ProcessChange(false);
			}
			// The list is cleared after every document has processed its change, so each change is
			// applied only once.
			DOModifiedList.Clear();
			if (IwImdb.IMDB.IsModified(1) || RefreshUI())
			{
				DTTObj.AddMsg(3, "", 7, "MainFrm.UpdateIMDBState", 
					"IMDB is changed: Updating Controls");
				UpdateControls();
			}
			ArrayList SavedStack = GetLiveForms();
			foreach (WebForm Form in SavedStack)
			{
				// The global modified flag is cleared only after the live forms and the docked
				// form are updated, so every form sees the same change in this pass.
				if (IwImdb.IMDB.IsModified(1) || RefreshUI() || (Form.IsMultiple() && Form.IMDB.IsModified(1)))
				{
					Form.UpdateControls();
				}
			}
			if (IwImdb.IMDB.IsModified(1) || RefreshUI())
			{
				if (DockedForm() != null)
				{
					DockedForm().UpdateControls();
				}
				IwImdb.IMDB.ResetModified(1);
				set_RefreshUI(false);
			}
		}



		/// <summary>
		/// Function : ExitApp
		/// </summary>
		public virtual void  ExitApp(string NewURL)
		{
			if (CompOwner != null)
			{
				CompOwner.ExitApp(NewURL);
				return ;
			}
			// An empty URL means exit. Inside the shell, the shell is told to exit. Otherwise the
			// browser goes to about:blank. "???" means going back to the application's own start
			// URL.
			if (NewURL.Length == 0)
			{
				if (ShellObject.IsInsideShell())
				{
					ShellObject.SendCmd("EXIT");
					return ;
				}
				else
				{
					NewURL = "about:blank";
				}
			}
			if (NewURL.Equals("???"))
			{
				if (UseRD)
				{
					if (ParamsObj().UseRD3)
					{
						NewURL = GetAppUrl();
					}
					else
					{
						NewURL = UrlFor(Glb.ITEM_FRAMES);
					}
				}
				else
				{
					NewURL = UrlFor(Glb.ITEM_APP);
				}
			}
			// The session is abandoned before the redirect. Under RD3 with a desktop rendered, or
			// when RDStatus is 2, the redirect is left to the client through RDExitURL, because
			// Response.Redirect cannot be used there.
			HttpContext.Current.Session.Abandon();
			if (!DisableRender)
			{
				if (RDStatus == 2 || (ParamsObj().UseRD3 && DesktopRendered))
				{
					RDExitURL = NewURL;
				}
				else
				{
					Response.Redirect(NewURL);
				}
			}
		}

		public void Redirect(string NewURL)
		{
			if (RDStatus == 2 || (ParamsObj().UseRD3 && DesktopRendered))
			{
				RDExitURL = NewURL;
			}
			else
			{
				Response.Redirect(NewURL);
			}
		}


		/// <summary>
		/// Function : LogoffButton
		/// Description : Overload per generare tondino di logoff
		/// </summary>
		public virtual string LogoffButton()
		{
			return null;
		}



		/// <summary>
		/// Function : MenuButton
		/// Description : Shows or hides the command bar
		/// </summary>
		public virtual string MenuButton()
		{
			if (CmdObj.SuppressMenu())
			{
				return "<a " + DTTObj.GetDTTID("EXP") + "href=\"" + UrlForEnc(Glb.ITEM_MENU, "EXP") + "\"><img style=\"border:none; background-image:url(images/btn_bk.gif);\" alt=\"" + RTCObj.GetConst("EDBD7ED0-0DA7-4877-968F-04F500C68009", "Mostra il menù", true) + "\" src=\"images/showmenu.gif\"></a>";
			}
			else
			{
				return "<a " + DTTObj.GetDTTID("CON") + "href=\"" + UrlForEnc(Glb.ITEM_MENU, "CON") + "\"><img style=\"border:none; background-image:url(images/btn_bk.gif);\" alt=\"" + RTCObj.GetConst("673FEFC1-2B3E-4FAA-A203-2AE4A0BFF4EA", "Nasconde il menù", true) + "\" src=\"images/hidemenu.gif\"></a>";
			}
		}



		/// <summary>
		/// Function : IWTreeExp?
		/// Description : Handles tree expansion
		/// </summary>
		public virtual void  IWTreeExp_UserEvent(string EventName)
		{
			WebForm Form;

			if (RefreshNextClick)
			{
				//Refresh the page
				RenderPage();
				return ;
			}
			Form = ActiveForm();
			if (URLData.IndexOf("dock") > - 1)
			{
				Form = DockedForm();
			}
			if (RolObj.CheckRole() && Form != null)
			{
				Form.TreeExpand(this, EventName);
			}
			RenderPage();
		}



		/// <summary>
		/// Function : IWTreeClick?
		/// Description : Handles tree click (for popup commands)
		/// </summary>
		public virtual void  IWTreeClick_UserEvent(string EventName)
		{
			int NRow;
			int NLevel;
			int Idx;
			string EN;
			WebForm Form;
			int i;
			string EvName;

			if (RefreshNextClick)
			{
				//Refresh the page
				RenderPage();
				return ;
			}
			// A name starting with "+" is a popup command on a tree node. It reads the index up to
			// ":", skips one more character, then reads the row up to "N" and the level up to "I".
			// Under RD3 the node key ends at the last "#", and the event name follows that "#".
			if (EventName[0] == '+')
			{
				EN = EventName.Substring(1);
				Idx = new IDVariant(EN.Substring(0, (EN.IndexOf(":")) - (0))).intValue();
				EN = EN.Substring(EN.IndexOf(":") + 1 + 1);
				NRow = new IDVariant(EN.Substring(0, (EN.IndexOf("N")) - (0))).intValue();
				EN = EN.Substring(EN.IndexOf("N") + 1);
				NLevel = new IDVariant(EN.Substring(0, (EN.IndexOf("I")) - (0))).intValue();
				Form = ActiveForm();
				if (URLData.IndexOf("dock") > - 1)
				{
					Form = DockedForm();
				}
				if (RolObj.CheckRole() && Form != null)
				{
					if (ParamsObj().UseRD3)
					{
						i = EN.LastIndexOf("#") - EN.IndexOf("I") - 1;
						EN = EN.Substring(EN.IndexOf("I") + 1, i);
					}
					else
					{
						EN = EN.Substring(EN.IndexOf("I") + 1);
					}
					// The level is padded to two digits before the node key, for example level 3
					// with key "K" becomes "03K".
					Form.TreeClick(this, IDL.Format(new IDVariant(NLevel), new IDVariant("00"), this).stringValue() + EN);
					if (ParamsObj().UseRD3)
					{
						EvName = EventName.Substring(EventName.LastIndexOf("#") + 1);
					}
					else
					{
						EvName = EventName.Substring(EventName.IndexOf(":") + 1);
					}
					CmdObj.ShowPopup(Idx, EvName, NRow, 1);
				}
				RenderPage();
				return ;
			}
			Form = ActiveForm();
			if (URLData.IndexOf("dock") > - 1)
			{
				Form = DockedForm();
			}
			if (RolObj.CheckRole() && Form != null)
			{
				Form.TreeClick(this, EventName);
			}
			RenderPage();
		}



		/// <summary>
		/// Function : IWGraphClick?
		/// Description : Handles graph click events
		/// </summary>
		public virtual void  IWGraphClick_UserEvent(string EventName)
		{
			WebForm Form;

			if (RefreshNextClick)
			{
				//Refresh the page
				RenderPage();
				return ;
			}
			Form = ActiveForm();
			if (URLData.IndexOf("dock") > - 1)
			{
				Form = DockedForm();
			}
			if (RolObj.CheckRole() && Form != null)
			{
				Form.GraphClick(this, EventName);
			}
			RenderPage();
		}



		/// <summary>
		/// Function : log
		/// Description : Scrive un commento sul log?
		/// </summary>
		public virtual void  log(string Message)
		{
		}



		/// <summary>
		/// Function : GetMimeType
		/// Description : Resolves MIME types
		/// </summary>
		public virtual string GetMimeType(string ext)
		{
			DTTObj.AddMsg(2, "",400, "MainFrm.GetMimeType", 
				"Unknown MIME-TYPE for extension " + ext);
			return null;
		}



		/// <summary>
		/// Function : GetSetting
		/// Description : Reads settings from Session and Cookies.
		/// Note : Replaces IW's own storage
		/// </summary>
		public virtual IDVariant GetSetting(IDVariant Section, IDVariant Key)
		{
			HttpCookieCollection FlattenCookie;
			string FullKey;
			HttpCookie a;
			int k;
			HttpCookie b;
			int l;
			int j;
			bool Flag;

			// Each section is read from its own store: FORM from request parameters, SES from the
			// session, APP from application state and then from appSettings. Any other section is
			// read from cookies, and with a server session it returns empty.
			if (Section.stringValue().Equals("FORM"))
			{
				return IDVariant.convertObject(GetParameter(Key.stringValue()));
			}
			if (Section.stringValue().Equals("SES"))
			{
				if (IsServerSession())
				{
					return new IDVariant();
				}
				else
				{
					return IDVariant.convertObject(HttpContext.Current.Session[Key.stringValue()]);
				}
			}
			if (Section.stringValue().Equals("APP"))
			{
				HttpContext Context = HttpContext.Current != null ? HttpContext.Current : Parent();
				object o = Context.Application.Get(Key.stringValue());
				if (o == null)
				{
					o = System.Web.Configuration.WebConfigurationManager.AppSettings[Key.stringValue()];
				}
				return IDVariant.convertObject(o);
			}
			if (!IsServerSession())
			{
				// Reads cookies
				FullKey = Section.stringValue() + Key.stringValue();
				FlattenCookie = new HttpCookieCollection();
				Flag = false;
				int iget;
				// Duplicate cookie names are reduced to the one with the earliest expiry. Secure
				// cookies are skipped. Only the first entry for each name is kept.
				for (iget = 0; iget < Request.Cookies.Count; iget++)
				{
					a = Request.Cookies[iget];
					for (k = 0; k < Request.Cookies.Count; k++)
					{
						b = Request.Cookies[k];
						if (a.Name.Equals(b.Name))
						{
							if (b.Expires.CompareTo(a.Expires) < 0)
							{
								a = b;
							}
						}
					}
					for (l = 0; l < FlattenCookie.Count; l++)
					{
						if (FlattenCookie.Get(l).Name.Equals(a.Name))
						{
							Flag = true;
						}
					}
					if (!a.Secure && !Flag)
					{
						FlattenCookie.Add(a);
					}
					Flag = false;
				}
				for (j = 0; j < FlattenCookie.Count; j++)
				{
					if (FlattenCookie[j].Name.Equals(FullKey))
					{
						return new IDVariant(FlattenCookie[j].Value);
					}
				}
			}
			return new IDVariant();
		}


		/// <summary>
		/// Function : SaveSetting
		/// Description : Saves the specified setting in session or cookies.
		/// </summary>
		public virtual void  SaveSetting(IDVariant Section, IDVariant Key, IDVariant Value)
		{
			HttpCookie aCookie;
			string CookieName;

			if (Section.stringValue().Equals("SES"))
			{
				if (!IsServerSession())
				{
					// An empty value removes the key, so an empty string cannot be stored.
					if (Value.stringValue().Length == 0)
					{
						HttpContext.Current.Session.Remove(Key.stringValue());
						return ;
					}
					HttpContext.Current.Session.Add(Key.stringValue(), Value.Value);
				}
				return ;
			}
			if (Section.stringValue().Equals("APP"))
			{
				HttpContext Context = HttpContext.Current != null ? HttpContext.Current : Parent();
				if (Value.stringValue().Length == 0)
				{
					Context.Application.Remove(Key.stringValue());
					return ;
				}
				Context.Application.Add(Key.stringValue(), Value.Value);
				return ;
			}
			if (!IsServerSession())
			{
				CookieName = Section.stringValue() + Key.stringValue();
				aCookie = new HttpCookie(CookieName, Value.stringValue());
				// 2000000000 seconds is about 63 years, which keeps the cookie effectively without
				// expiry.
				aCookie.Expires = DateTime.Now.Add(new System.TimeSpan(0, 0, 2000000000));
				Response.Cookies.Add(aCookie);
			}
		}



		/// <summary>
		/// Function : OpenResponse
		/// </summary>
		public virtual void  OpenResponse(bool flNoCompr)
		{
		}



		/// <summary>
		/// Function : ShowLogin?
		/// Description : ?
		/// </summary>
		public virtual void  ShowLogin()
		{
		}



		/// <summary>
		/// Function : UpdateControls
		/// </summary>
		public virtual void  UpdateControls()
		{
			DispatchToComp("UpdateControls", new object[]{});
		}



		/// <summary>
		/// Function : SetWaitCursor
		/// Description : Displays a waiting cursor on client.
		/// Note : Ignored with HTML Client
		/// </summary>
		public virtual void  SetWaitCursor(int n)
		{
		}



		/// <summary>
		/// Function : RefreshAllLookups
		/// Description : Nuovo metodo per l'aggiornamento automatico delle lookup.
		/// </summary>
		public virtual void  RefreshAllLookups()
		{
			RefreshAllLookups(null, null);
		}


		/// <summary>
		/// Function : RefreshAllLookups
		/// Description : Nuovo metodo per l'aggiornamento automatico delle lookup.
		/// </summary>
		public virtual void  RefreshAllLookups(string ClassName, string TableName)
		{
			RefreshAllLookups(ClassName, TableName, true);
		}


		/// <summary>
		/// Function : RefreshAllLookups
		/// Description : Nuovo metodo per l'aggiornamento automatico delle lookup.
		/// </summary>
		public virtual void  RefreshAllLookups(string ClassName, string TableName, bool ClearCache)
		{
			// With both names null, every pending refresh and the whole cache are cleared. Open
			// panels are refreshed in both cases.
			if (ClassName == null && TableName == null)
			{
				RefreshLookups.Clear();
				if (ClearCache)
				{
					LookupCache.Clear();
				}
			}
			else
			{
				// Cache keys have the form "Class|Table". A null name becomes an empty part.
				string sLookup = (ClassName != null ? ClassName : "") + "|" + (TableName != null ? TableName : "");
				RefreshLookups.Remove(sLookup);
				if (ClearCache)
				{
					ArrayList lstLookup = new ArrayList(LookupCache.Keys);
					string[] Arr;
					foreach (string lmk in lstLookup)
					{
						Arr = lmk.Split('|');
						// A class match or a table match removes every matching entry.
						if (ClassName != null && string.Compare(Arr[0], ClassName, true) == 0)
						{
							LookupCache.Remove(lmk);
							continue;
						}
						else if (TableName != null && string.Compare(Arr[1], TableName, true) == 0)
						{
							LookupCache.Remove(lmk);
						}
					}
				}
			}
			foreach (WebForm Form in StackForm)
			{
				for (int I = 0; I < Form.Frames.Length; I++)
				{
					if (Form.Frames[I] != null && Form.Frames[I].Content is IDPanel)
					{
						((IDPanel) Form.Frames[I].Content).RefreshLookup(ClassName, TableName);
					}
				}
			}
		}



		/// <summary>
		/// Function : GetNewGuid
		/// Description : Ritorna un nuovo GUID in formato stringa
		/// </summary>
		public virtual IDVariant GetNewGuid()
		{
			GUID Guid = new GUID();
			return new IDVariant(Guid.ToString());
		}



		/// <summary>
		/// Function : OnCommand
		/// </summary>
		public virtual void  OnCommand(IDVariant Cmd)
		{
			object[] __ID_PARAMS = new object[]{ Cmd } ;
			DispatchToComp("OnCommand", __ID_PARAMS);
		}



		/// <summary>
		/// Function : OnWepResize?
		/// </summary>
		public virtual void  OnWepResize()
		{
			DispatchToComp("OnWepResize", new object[]{});
		}



		/// <summary>
		/// Function : OnChangeLocation?
		/// </summary>
		public virtual void  OnChangeLocation(IDLocation loc)
		{
			object[] __ID_PARAMS = new object[]{ loc } ;
			DispatchToComp("OnChangeLocation", __ID_PARAMS);
		}


		/// <summary>
		/// Function : OnDeviceMotion?
		/// </summary>
		public virtual void OnDeviceMotion(IDDeviceMotion mot)
		{
			object[] __ID_PARAMS = new object[] { mot };
			DispatchToComp("OnDeviceMotion", __ID_PARAMS);
		}

		/// <summary>
		/// Function : SetHelpFile
		/// Description : Sets a help file for the current form
		/// </summary>
		public virtual void  SetHelpFile(string hf)
		{
			if (CompOwner != null)
			{
				CompOwner.SetHelpFile(hf);
			}
			else
			{
				if (hf != null && !hf.Equals(iActiveHelpFile))
				{
					iActiveHelpFile = hf;
					RDHeader = true;
					RD3Change(7);
				}
			}
		}



		/// <summary>
		/// Function : DTTTrace
		/// Description : DTTTrace?
		/// </summary>
		public virtual void  DTTTrace()
		{
			if (DTTObj.AddTraceItem("", 1, "MainFrm.Render", ""))
			{
				DTTObj.AddTraceToken(RTCObj.AppGuid, 1, "Caption", Caption(), "");
				// Index 0 of Indicators is never used. Indicators with IdxForm 0 belong to the
				// application, and the others are traced only for the active form.
				for (int i = 1; i < IndObj.Indicators.Length; i++)
				{
					if (IndObj.Indicators[i] != null)
					{
						if (IndObj.Indicators[i].IdxForm == 0 && IndObj.Indicators[i].bVisible(0))
						{
							DTTObj.AddTraceToken(IndObj.Indicators[i].iGuid, 2, "Indicator " + IndObj.Indicators[i].Code, IndObj.Indicators[i].bText(0), "");
						}
						if (ActiveForm() != null && IndObj.Indicators[i].IdxForm == ActiveForm().FormIdx && IndObj.Indicators[i].bVisible(IndObj.Indicators[i].IdxForm))
						{
							DTTObj.AddTraceToken(IndObj.Indicators[i].iGuid, 3, "Indicator " + IndObj.Indicators[i].Code, IndObj.Indicators[i].bText(ActiveForm().FormIdx), "");
						}
					}
				}
				if (ActiveForm() != null)
				{
					foreach (AMessage m in ActiveForm().Messages)
					{
						DTTObj.AddTraceToken(ActiveForm().RTCGuid, 5, "Message", m.Text, "");
					}
				}
			}
		}



		/// <summary>
		/// Function : OpenDebugWindow
		/// Description : Apertura della finestra di debug.
		/// </summary>
		public virtual void  OpenDebugWindow()
		{
			OpenDebugWindow(0, "");
		}



		/// <summary>
		/// Function : OpenDebugWindow
		/// Description : Apertura della finestra di debug.
		/// </summary>
		public virtual void  OpenDebugWindow(int SessionID)
		{
			OpenDebugWindow(SessionID, "");
		}



		/// <summary>
		/// Function : OpenDebugWindow
		/// Description : Apertura della finestra di debug.
		/// </summary>
		public virtual void  OpenDebugWindow(string FileName)
		{
			OpenDebugWindow(0, FileName);
		}



		/// <summary>
		/// Function : OpenDebugWindow
		/// Description : Apertura della finestra di debug.
		/// </summary>
		public virtual void  OpenDebugWindow(int SessionID, string FileName)
		{
			OpenDebugWindow(SessionID, FileName, "");
		}



		/// <summary>
		/// Function : OpenDebugWindow
		/// Description : Apertura della finestra di debug.
		/// </summary>
		public virtual void  OpenDebugWindow(int SessionID, string FileName, string SessionName)
		{
			bool tempFile = false;
			try 
			{
				if (SessionID != 0 && DTTObj.DB != null)
				{
					IDCachedRowSet rs = new IDCachedRowSet();
					OpenConnection(DTTObj.DB);
					rs.setCommand("select SessSnapshot from DTTSessions where SessID = " + SessionID);
					rs.execute(new ArrayList(), DTTObj.DB);
					if (!rs.EOF())
					{
						rs.MoveFirst();
					}
					// A snapshot column of type 0 means there is no BLOB, so the session is loaded
					// from the database. Otherwise the BLOB is written to a temporary file,
					// loaded, and then deleted.
					if (rs.Get(1).Type == 0)
					{
						FileName = "";
						DTTObj.LoadFromDB(SessionID);
					}
					else
					{
						FileName = Glb.SaveBlob(this, rs.Get(1)).stringValue();
						tempFile = true;
					}
					DTTObj.RefDTTObj = null;
				}
				if (!FileName.Equals(""))
				{
					DTTObj.LoadSnapshot(FileName);
					if (tempFile)
					{
						File.Delete(FileName);
					}
				}
				DTTObj.SnapshotLoaded = true;
				if (!SessionName.Equals(""))
				{
					set_RedirectTo(new IDVariant(UrlFor(Glb.ITEM_DTT, "") + "&SESSNAME=" + SessionName));
				}
				else
				{
					set_RedirectTo(new IDVariant(UrlFor(Glb.ITEM_DTT, "")));
				}
				set_RedirectNewWindow(true);
			}
			catch (System.Exception e) 
			{
				DTTObj.AddException("", "MainFrm.OpenDebugWindow", "Can't open debug window", e);
			}
		}



		/// <summary>
		/// Function : CheckDTTDiff
		/// Description : Compare two sessions with DTT test
		/// </summary>
		public virtual void  CheckDTTDiff(int RefSessID, int CheckSessID)
		{
			set_RedirectTo(new IDVariant(UrlFor(Glb.ITEM_TEST, "TS" + IDL.FormatMessage(new IDVariant("|1-|2"), new IDVariant(RefSessID), new IDVariant(CheckSessID)).stringValue())));
			set_RedirectNewWindow(true);
		}



		/// <summary>
		/// Function : SetUrlData
		/// Description : Aggiunge dati in chiaro all'URL (se possibile) per simulare l'utilizzo del proxy
		/// </summary>
		public virtual void  SetUrlData(string UD)
		{
			URLData = "";
			if (ParamsObj().IWCacheControl.Equals("URL"))
			{
				// With URL cache control, a random number is put in front so that each URL is
				// unique.
				URLData = (Glb.Random.NextDouble() * 2147483647.0).ToString();
			}
			URLData += UD;
		}



		/// <summary>
		/// Function : WriteStr
		/// Description : Writes the specified string in the response buffer
		/// </summary>
		public virtual void  WriteStr(string s)
		{
			if (CompOwner != null)
			{
				CompOwner.WriteStr(s);
			}
			else
			{
				// When RDStatus is 2, or help is being generated, output is held in ResBuf and
				// later sent by SendRenderCmd instead of being written directly.
				if (RDStatus == 2 || DTTObj.HelpGenerationActive)
				{
					ResBuf.Append(s);
				}
				else
				{
					Out.Write(s);
				}
			}
		}





		/// <summary>
		/// Function : RenderDifferences
		/// Description : Render only panels, calculator and status bar
		/// onlyFrm changes only the root from desktop to form
		/// </summary>
		public virtual void  RenderDifferences()
		{
			RenderDifferences(false);
		}


		/// <summary>
		/// Function : RenderDifferences
		/// Description : Render only panels, calculator and status bar
		/// onlyFrm changes only the root from desktop to form
		/// </summary>
		public virtual void  RenderDifferences(bool onlyform)
		{
		}



		/// <summary>
		/// Function : SendRenderCmd
		/// Description : Sends a rendering command to the client
		/// </summary>
		public virtual void  SendRenderCmd(string ID)
		{
			SendRenderCmd(ID, "ApplyHTML");
		}


		/// <summary>
		/// Function : SendRenderCmd
		/// Description : Sends a rendering command to the client
		/// </summary>
		public virtual void  SendRenderCmd(string ID, string Method)
		{
			ResCount++;
			ResTotal += ResBuf.Length;
			// The output is a JavaScript call, Method('ID', encoded buffer). ResBuf is not cleared
			// here.
			Out.Write(Method + "('" + ID + "',");
			Out.Write(Glb.JSEncode(ResBuf.ToString()));
			Out.Write(");");
		}
	}


}
