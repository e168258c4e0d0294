/*
 * Builds the per-request output of a web session: queued PDF prints, redraw flags, a
 * reflection-created link to an external IDE, the temp path, and the RD3 differences XML.
 * AddPDFPrint, RefreshTraylet, RD3Change and RTCReset only store requests or flags.
 * RenderPDFPrints, RenderTrayletCommand and RD3RenderDifferences later consume them.
 * RD3RenderDifferences first gathers pending events (client commands, traylet, redirect, exit URL,
 * PDF prints). It then writes the session's own changed or full properties, has the commands,
 * styles, indicators, timers, voice, zones and stacked forms render themselves, and picks a focus
 * target. Deferred errors, tooltips and commands go out last, and it clears the flags it used.
 */
namespace com.obrivia.ids
{
	using System;
	using System.IO;

	/// <summary>
	/// Entry point of Web Sessions
	/// </summary>
	public partial class WebEntryPoint : IWebEntryPoint
	{
		/// <summary>
		/// Drops leading queue entries that are already printed and auto-delete, deleting their
		/// files, then writes a PrintPDF script call for the first remaining entry. For example,
		/// with [A printed and auto-delete, B new], A's file is deleted, A is removed, and PrintPDF
		/// is written for B. An entry without AutoDelete is removed as soon as it is written. An
		/// auto-delete entry stays queued, marked Printed, so that a later call deletes its file.
		/// </summary>
		public void RenderPDFPrints()
		{
            while (PDFPrints.Count > 0) {
				PDFPrint pdf = (PDFPrint)PDFPrints[0];
				// The loop stops at the first entry that is not yet printed or not auto-delete, so
				// anything behind it stays queued whatever its state.
				if (!pdf.Printed || !pdf.AutoDelete)
					break;
                if (File.Exists(Glb.ToAbsolutePath(this, pdf.PDFFile)))
                    File.Delete(Glb.ToAbsolutePath(this, pdf.PDFFile));
                PDFPrints.RemoveAt(0);
			}
			
			if (PDFPrints.Count > 0) {
                PDFPrint pdf = (PDFPrint)PDFPrints[0];
				Out.Write("PrintPDF("+Glb.JSEncode(pdf.PDFFile)+","+Glb.JSEncode2(pdf.MsgText)+","+
						  		pdf.FromPage+","+pdf.ToPage+","+(pdf.FitToPaper?"true":"false")+","+
								(pdf.PrintDlg?"true":"false")+");");
				pdf.Printed = true;
				if (!pdf.AutoDelete)
					PDFPrints.RemoveAt(0);
			}
		}
        /// <summary>
        /// The new entry is appended, so prints go out in the order they were added.
        /// RD3RenderDifferences also sends each entry once as a printpdf event, tracked through its
        /// Rendered flag.
        /// </summary>
        public void AddPDFPrint(string FilePDF, string MsgText, int FromPage, int ToPage, bool FitToPaper, bool AutoDelete, bool PrintDlg)
		{
            PDFPrint pdf = new PDFPrint();
            PDFPrints.Add(pdf);
            pdf.PDFFile = FilePDF;
			pdf.MsgText   = MsgText;
			pdf.FromPage  = FromPage;
            pdf.ToPage = ToPage;
			pdf.FitToPaper = FitToPaper;
			pdf.AutoDelete = AutoDelete;
			pdf.PrintDlg  = PrintDlg;
        }

		/// <summary>
		/// Marks the header, commands, status bar, form and docked form for redraw and applies
		/// roles with (0, null). It then resets every stacked form and the docked form, and flags
		/// RD3 property 27 for the next render.
		/// </summary>
		public void RTCReset()
		{
			RDHeader = true;
			CmdObj.RDAll = true;
			RDSB=true;
			RDForm=true;
			RDDockForm=true;

			RolObj.ApplyRoles(0,null);
			for (int i=0;i<StackForm.Count;i++) {
				WebForm wf = (WebForm)StackForm[i];
				wf.RTCReset();
			}
			if (DockedForm() != null)
				DockedForm().RTCReset();
			RD3Change(27);
		}

		public bool UseDecimalDot()
		{
			return ParamsObj().UseDecimalDot;
		}

		/// <summary>
		/// Acts only when the value really changes; a change sets the same redraw flags as RTCReset
		/// and flags RD3 property 4.
		/// </summary>
		public void set_UseDecimalDot(bool b)
		{
			if (ParamsObj().UseDecimalDot != b) {
				ParamsObj().UseDecimalDot = b;
				RDHeader = true;
				CmdObj.RDAll = true;
				RDSB=true;
				RDForm=true;
				RDDockForm=true;
				RD3Change(4);
			}
		}

		public void RefreshTraylet(string Params)
		{
			// Only stores the command; RenderTrayletCommand or RD3RenderDifferences, whichever
			// runs first, sends it once and clears it.
			TrayletRefreshCommand = Params;
		}

		public void RenderTrayletCommand()
		{
			if (TrayletRefreshCommand.Length > 0) {
				// The command is placed unencoded as the source of a 1x1 iframe.
				Out.Write("<iframe id=traylet style=\"width:1px;height:1px\" src=\"" + TrayletRefreshCommand + "\"></iframe>");
				TrayletRefreshCommand = "";
			}
		}

		/// <summary>
		/// RenderPageTable is the function that renders the initial page.
		/// </summary>
		public virtual void RenderPageTable()
		{
			// Derived session classes must override this; the base call always throws.
			throw new Exception("RenderPageTable not overridden!");
		}

		public void SetGlobalMenuStatus(bool CommandSet1, bool CommandSet2, bool Commands)
		{
			GlbRoleCmdSetEnabled = CommandSet1;
			GlbRoleCmdLinEnabled = CommandSet2;
			GlbRoleCommandEnabled = Commands;
		}

		// --- Events
		/// <summary>
		/// Links iINDE_X, once, to the running IDE: the class that the setting "InstDev.PGIDX" (the
		/// IDE's ProgId) names, created by reflection, with its OnCBTEvent and OnDisconnect events
		/// hooked. Without the setting INDE_X stays null.
		/// </summary>
		private void ConnectToInde()
		{
			// Connects at most once; a non-null link is reused until x_OnDisconnect clears it.
			if (iINDE_X != null)
				return;
			string ProgIdClass = GetSetting(new IDVariant("APP"), new IDVariant("InstDev.PGIDX")).stringValue();
			if (ProgIdClass.Length == 0)
				return;
			// Type.GetType is called with throwOnError true, so a setting naming an unknown type
			// throws here instead of leaving the link null.
			iINDE_X = (InstDev.PGIDX)Activator.CreateInstance(Type.GetType(ProgIdClass, true));
			iINDE_X.OnCBTEvent += new InstDev._IPGIDXEvents_OnCBTEventEventHandler(x_OnCBTEvent);
			iINDE_X.OnDisconnect += new InstDev._IPGIDXEvents_OnDisconnectEventHandler(x_OnDisconnect);
		}

		private void x_OnDisconnect()
		{
			if (iINDE_X != null) 
			{
				// The link is unhooked, released (a COM object only) and nulled, so a later
				// disconnect does not release it twice and the next read of INDE_X connects again.
				iINDE_X.OnCBTEvent -= new InstDev._IPGIDXEvents_OnCBTEventEventHandler(x_OnCBTEvent);
				iINDE_X.OnDisconnect -= new InstDev._IPGIDXEvents_OnDisconnectEventHandler(x_OnDisconnect);
				if (System.Runtime.InteropServices.Marshal.IsComObject(iINDE_X))
					System.Runtime.InteropServices.Marshal.ReleaseComObject(iINDE_X);
				iINDE_X = null;
			}
		}

		private void x_OnCBTEvent(string EventClass, string EventType, string ObjID, string ViewID, string Par1, string Par2, string Par3, string Par4)
		{
			// Wraps each string from the IDE event in an IDVariant and forwards it to the virtual
			// OnCBTEvent. The base OnCBTEvent passes the same eight values to DispatchToComp under
			// the name "OnCBTEvent".
			OnCBTEvent(new IDVariant(EventClass),
				new IDVariant(EventType), 
				new IDVariant(ObjID), 
				new IDVariant(ViewID),
				new IDVariant(Par1), 
				new IDVariant(Par2), 
				new IDVariant(Par3), 
				new IDVariant(Par4));
		}

		public virtual void OnCBTEvent(IDVariant EventClass, IDVariant EventType, IDVariant ObjID, IDVariant ViewID, IDVariant Par1, IDVariant Par2, IDVariant Par3, IDVariant Par4)
		{
			this.DispatchToComp("OnCBTEvent", new object[] { EventClass, EventType, ObjID, ViewID, Par1, Par2, Par3, Par4 });
		}

		public string ProgrBarFileName()
		{
			return ProgrBar.FileName;
		}

		// Progress Bar
		public void StartPhase(int Total, string Msg, bool CanAbort)
		{
			ProgrBar.StartPhase(Total, Msg, CanAbort);
		}

		public bool TrackPhase(int Present, int Total)
		{
			return ProgrBar.TrackPhase(Present, Total);
		}


		public IMDBObj getIMDB() 
		{
			return IMDB;
		}

		public DTTEngine getDTTObj() 
		{
			return DTTObj;
		}

		public RTCEngine getRTCObj() 
		{
			return RTCObj;
		}

		public Roles getRolObj()
		{
			return RolObj;
		}
		
		public string getRealPath() {
			return RealPath;
		}

		/// <summary>
		/// Reads from CompOwnerNT first, then CompOwner, then the local iTempPath. set_TempPath
		/// follows the same order, so a get and a set always reach the same store.
		/// </summary>
		public String TempPath() 
		{
			if (CompOwnerNT != null)
				return CompOwnerNT.TempPath();
			if (CompOwner != null)
				return CompOwner.TempPath();
			return iTempPath;
		}
		public void set_TempPath(String newVal)
		{
			if (CompOwnerNT != null) {
				CompOwnerNT.set_TempPath(newVal);
			} else if (CompOwner != null) {
				CompOwner.set_TempPath(newVal);
			} else {
				iTempPath=newVal;
			}
		}


		// RD3
		//----
		public string GetRD3Ident()
		{
			return GetRD3Ident(-1);
		}

		/// <summary>
		/// Maps fixed element numbers to client identifiers; -1 is the session itself ("wep") and
		/// any unlisted number gives an empty string.
		/// </summary>
		public string GetRD3Ident(int ObjID)
		{
			switch (ObjID) {
				case -1: return "wep";
				case 1: return "header-suppress-menu";
				case 2: return "header-main-caption";
				case 3: return "header-help-button";
				case 4: return "header-debug-image";
				case 5: return "header-close-app";
				case 6: return "taskbar-start-cell";
				case 7: return "header-command-input";
				case 8: return "form-list-header";
				case 9: return "form-list-close-all-box";
				default: return "";
			}
		}
		
		public void RD3Change(int idx) { RD3Change(idx,true); }
		/// <summary>
		/// With a CompOwner the flag is recorded only on the owner and nothing local changes.
		/// Otherwise idx must be a valid index of RD3PropChg. The flag is consumed by the next
		/// RD3RenderDifferences.
		/// </summary>
		public void RD3Change(int idx, bool value)
		{
			if (CompOwner != null) {
				CompOwner.RD3Change(idx,value);
				return;
			}
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}

		private void RD3RenderDifferences(XMLNode pnode, bool fulltree)
		{
			// With OWA enabled, the whole tree is always sent, and the session is ended by ExitApp
			// at the end of this method.
			if (RD3EnableOWA)
				fulltree = true;

			RD3Event ErrEvent = null;
			// Commands starting with '!' go out first with the '!' removed; the others go out at
			// the very end. For example, "!a" becomes exe cmd="a" before any event, while "b"
			// becomes exe cmd="b" after all of them.
			foreach (string cmd in RD3CliExecute) {
				if (cmd.Length>0 && cmd[0]=='!') {
					XMLNode xn = pnode.AddNewElement("exe");
					xn.SetAttribute("cmd",cmd.Substring(1));
				}
			}

			if (TrayletRefreshCommand.Length > 0) {
				RD3AddEvent("traylet",TrayletRefreshCommand);
				TrayletRefreshCommand = "";
			}

			if (RedirectTo().stringValue().Length > 0) {
				// If the redirect target resolves to an existing file, the redirect is switched to
				// the stream item URL and FileToSend keeps the file's full path. If path
				// resolution fails, the original redirect is kept.
				if (DeleteAfterDownload || SaveAttachment) {
					try {
						System.IO.FileInfo fi = new System.IO.FileInfo(Glb.ToAbsolutePath(this, RedirectTo().stringValue()));
						if (fi.Exists) {
							set_RedirectTo(new IDVariant(UrlFor(Glb.ITEM_STREAM)));
							FileToSend = fi.FullName;
						}
					} catch (Exception) {
						/* skip */
					}
				}
				// A new-window redirect becomes "opendoc", otherwise "redirect". The target is
				// cleared afterwards so it is sent only once.
				RD3Event ev = RD3AddEvent(RedirectNewWindow()?"opendoc":"redirect",RedirectTo().stringValue());
				ev.CanSendInFulltree = true;
				ev.SetAttribute("fea",RedirectFeatures().ToString());
				set_RedirectTo(new IDVariant());
			}

			if (RDExitURL.Length > 0) {
				RD3AddEvent("redirect",RDExitURL);
				RDExitURL = "";
			}

			// Entries stay in PDFPrints; the Rendered flag alone keeps each one from being sent
			// twice.
			foreach (PDFPrint pdf in PDFPrints) {
				if (pdf.Rendered==false) {
					RD3Event ev = RD3AddEvent("printpdf",pdf.PDFFile);
					ev.SetAttribute("msg",pdf.MsgText.ToString());
					ev.SetAttribute("from",pdf.FromPage.ToString());
					ev.SetAttribute("to",pdf.ToPage.ToString());
					ev.SetAttribute("fit",pdf.FitToPaper?"1":"0");
					ev.SetAttribute("dlg",pdf.PrintDlg?"1":"0");
					pdf.Rendered = true;
				}
			}
			System.Collections.ArrayList quickTooltips = new System.Collections.ArrayList();

			// The batch is copied and RD3Events cleared before sending. Any event added while the
			// batch is processed, for example by the form renders below, is picked up by the next
			// pass of the outer loop.
			while (RD3Events.Count>0) {
				System.Collections.ArrayList ToExec=new System.Collections.ArrayList();
				ToExec.AddRange(RD3Events);
				RD3Events.Clear();
				foreach (RD3Event evit in ToExec) {
					// Errors are held back to be sent after every other queued event; only the
					// last error seen is kept. Tooltips, searchval events and full-tree msgboxes
					// marked CanSendInFulltree are deferred to the very end.
					if (evit.Name.Equals("error"))
					{
						ErrEvent = evit;
						continue;
					}
					if (evit.Name.Equals("tooltip"))
					{
						quickTooltips.Add(evit);
						continue;
					}
					if (evit.Name.Equals("searchval"))
					{
						quickTooltips.Add(evit);
						continue;
					}
					if (evit.Name.Equals("msgbox") && fulltree && evit.CanSendInFulltree) 
					{
						quickTooltips.Add(evit);
						continue;
					}
					XMLNode xev = null;
					xev = evit.Send(pnode,fulltree);
					// Only an "open" event that actually produced a node gets more work: the
					// stacked form with the same identifier renders its full tree inside that
					// node.
					if (xev == null || !evit.Name.Equals("open"))
						continue;
					// Don't send more caches and structures than needed
					WebForm wf = null;
					foreach (WebForm TestWF in StackForm) {
						if (TestWF.GetRD3Ident() == evit.Ident) {
							TestWF.RD3RenderDifferences(xev,true);
							wf = TestWF;
						}
					}
					if (wf == null)
						continue;
					// Each rcache or rstgrp event in the same batch has an Ident ending in ":n",
					// e.g. "x:12" gives 12. If n is the opened form's FormIdx or belongs to one of
					// the forms GetSubForm collects for it, the event is marked DontSend. An Ident
					// without a number after the last ':' is left alone.
					foreach (RD3Event ev in ToExec) {
						if (ev.Name.Equals("rcache") || ev.Name.Equals("rstgrp")) {
							int auxidx = ev.Ident.LastIndexOf(":");
							int testval = 0;
							if (!int.TryParse(ev.Ident.Substring(auxidx+1), out testval))
								continue;
							if (testval == wf.FormIdx) {
								ev.DontSend = true;
								continue;
							}
							System.Collections.ArrayList sfs = new System.Collections.ArrayList();
							wf.GetSubForm(sfs);
							for (int i=0;i<sfs.Count;i++) {
								WebForm subf = (WebForm)sfs[i];
								if (subf.FormIdx == testval) {
									ev.DontSend = true;
									break;
								}
							}
						}
					}
				}
			}
			RD3Events.Clear();
			
			XMLNode xw = null;
			// The full tree puts the session under a "start" element. An incremental render adds a
			// "chg" element only when some RD3 property was flagged; otherwise xw stays null.
			if (fulltree) {
				XMLNode st = pnode.AddNewElement("start");
				if (RD3EnableOWA)
					st.SetAttribute("owa","1");
				xw = st.AddNewElement(GetRD3Ident());
			}
			if (xw == null && RD3Changed) {
				xw = pnode.AddNewElement("chg");
			}
			if (xw != null) xw.SetAttribute("id",GetRD3Ident());

			// Every flagged property, or every property on a full tree, is written through
			// SetRD3Property. All flags are then cleared so the next incremental render sends only
			// new changes.
			if (fulltree || RD3Changed) {
				for (int i=0;i<RD3PropChg.Length;i++)
					if (RD3PropChg[i] || fulltree)
						SetRD3Property(i,xw,fulltree);
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}
			
			if (fulltree) {
				xw.SetAttribute("sid",System.Web.HttpContext.Current.Session.SessionID);
				xw.SetAttribute("lan",GetAppLanguage());
				if (RD3CanOWA)
					xw.SetAttribute("owa","1");
				// These attributes are written only when they differ from the values tested here
				// (6, null, "; ", "AUTO", 0), so a default value produces no attribute.
				if (CloseAllEvent != 6) {
					xw.SetAttribute("clo",CloseAllEvent.ToString());
				}
				if (CloseAppEvent != 6) {
					xw.SetAttribute("cla",CloseAppEvent.ToString());
				}
				if (StartAnimationDef != null) {
					xw.SetAttribute("sta",StartAnimationDef);
				}
				if (ExpandCmdSetAnimationDef != null) {
					xw.SetAttribute("eca",ExpandCmdSetAnimationDef);
				}
				if (PopupMenuAnimationDef   != null) { xw.SetAttribute("pma",PopupMenuAnimationDef);  }
				if (ShowFormAnimationDef    != null) { xw.SetAttribute("sfa",ShowFormAnimationDef);  }
				if (OpenModalAnimationDef   != null) { xw.SetAttribute("oma",OpenModalAnimationDef);  }
				if (MessageAnimationDef     != null) { xw.SetAttribute("msa",MessageAnimationDef);  }
				if (LastMessageAnimationDef != null) { xw.SetAttribute("lma",LastMessageAnimationDef);  }
				if (CollapseFrameAnimationDef != null) { xw.SetAttribute("cfa",CollapseFrameAnimationDef);  }
				if (ExpandTreeAnimationDef  != null) { xw.SetAttribute("eta",ExpandTreeAnimationDef);  }
				if (ChangeLayoutAnimationDef  != null) { xw.SetAttribute("cya",ChangeLayoutAnimationDef);  }
				if (QBETipAnimationDef      != null) { xw.SetAttribute("qta",QBETipAnimationDef);  }
				if (ChangeTabPageAnimationDef != null) { xw.SetAttribute("cta",ChangeTabPageAnimationDef);  }
				if (ShowGraphAnimationDef   != null) { xw.SetAttribute("sga",ShowGraphAnimationDef);  }
				if (ChangeBookPageAnimationDef != null) { xw.SetAttribute("cba",ChangeBookPageAnimationDef);  }
				if (RedirectAnimationDef    != null) { xw.SetAttribute("rda",RedirectAnimationDef);  }
				if (PreviewAnimationDef     != null) { xw.SetAttribute("pra",PreviewAnimationDef);  }
				if (DockedAnimationDef      != null) { xw.SetAttribute("dka",DockedAnimationDef);  }
				if (PopupResizeAnimationDef != null) { xw.SetAttribute("ppr",PopupResizeAnimationDef);  }
				if (TooltipAnimationDef     != null) { xw.SetAttribute("ttp",TooltipAnimationDef);  }
				if (TaskbarAnimationDef     != null) { xw.SetAttribute("tsk",TaskbarAnimationDef);  }
				if (ComboAnimationDef       != null) { xw.SetAttribute("cmb",ComboAnimationDef);  }
				// The attribute is written only when rich tooltips are disabled, so its value is
				// always "0".
				if (!ParamsObj().EnableRichTooltip) { xw.SetAttribute("tme",ParamsObj().EnableRichTooltip?"1":"0"); }
				if (ComboNameSep != "; ") {
					xw.SetAttribute("cns",ComboNameSep);
				}
				if (!"AUTO".Equals(ParamsObj().IonicDarkMode)) {
					xw.SetAttribute("dmt",ParamsObj().IonicDarkMode);
				}

				if (ListenKeys != 0)
					xw.SetAttribute("hks",ListenKeys.ToString());
			}
			// On a full tree, child objects render inside the session element; on an incremental
			// render they attach directly to pnode.
			XMLNode targ = fulltree?xw:pnode;
			CmdObj.RD3RenderDifferences(targ,fulltree,0);
			VisualStyleList.RD3RenderDifferences(targ,fulltree);
			IndObj.RD3RenderDifferences(targ,fulltree);
			TimerObj.RD3RenderDifferences(targ,fulltree,0);
			VoiceObj.RD3RenderDifferences(targ,fulltree);
			if (fulltree) WebFrame.RenderCustomCommands(targ);
			
			if (UseZones()) {
				foreach (ScreenZone scz in screenZones) {
					scz.RD3RenderDifferences(targ,fulltree);
				}
			}
			// Stacked forms are rendered from the top of the stack (last added) down to the first.
			for (int i=StackForm.Count-1;i>=0;i--) {
				WebForm wf = (WebForm)StackForm[i];
				wf.RD3RenderDifferences(targ,fulltree);
			}
			if (fulltree) RD3ServerParams(targ);

			// The on-screen set is the active form plus each docked form, so a docked active form
			// appears twice.
			System.Collections.ArrayList ScreenForm = new System.Collections.ArrayList();
			if (ActiveForm() != null)
				ScreenForm.Add(ActiveForm());
			foreach (WebForm wf in StackForm)
				if (wf.Docked)
					ScreenForm.Add(wf);

			bool someForm = false;
			foreach(WebForm wf in ScreenForm)
				if (wf.FocusPriority == 0)
					someForm = true;

			WebForm forcedForm = null;
			// When some on-screen form has focus priority 0, the first form with a priority above
			// 0 among those collected by GetSubForm becomes the forced focus target.
			if (someForm) {
				System.Collections.ArrayList sel = new System.Collections.ArrayList();
				foreach (WebForm swf in ScreenForm) swf.GetSubForm(sel);
				System.Collections.IEnumerator subForms = sel.GetEnumerator();
				while(subForms.MoveNext()) {
					WebForm cwf = (WebForm) subForms.Current;
					if (cwf.FocusPriority > 0) {
						forcedForm = cwf;
						break;
					}
				}
			}

			// We're interested in at least one form with a focus priority>0
			// If found, the focus is sent
			bool frmFocused = false;
			foreach (WebForm ScrForm in ScreenForm) {
				if (ScrForm.FocusPriority > 0) frmFocused = true;
			}

			// Focus goes first to the active form with priority above 0, else the first docked
			// form with priority above 0. A full tree falls back to the active form or the first
			// docked form. A forced form replaces the choice, and so does a chosen form with
			// priority 0, even when the forced form is null.
			if (frmFocused || fulltree || forcedForm != null) {
				WebForm actForm = null;
				if (ActiveForm() != null && ActiveForm().FocusPriority > 0) {
					actForm = ActiveForm();
				} else {
					foreach (WebForm doc in ScreenForm) {
						if (doc.Docked && doc.FocusPriority > 0) { actForm = doc; break; }
					}
				}
				if (fulltree && actForm == null) {
					if (ActiveForm() != null) {
						actForm = ActiveForm();
					} else {
						foreach (WebForm doc in ScreenForm) {
							if (doc.Docked) { actForm = doc; break; }
						}
					}
				}
				if (actForm != null && actForm.FocusPriority == 0 || forcedForm != null) {
					actForm = forcedForm;
				}
				// ActiveElement is parsed as F<frame>C<field>R<row>, e.g. "F2C15R3" gives frame 2,
				// field 15 and row 3. Any parse or lookup failure silently skips the focus event.
				// The event is queued here and sent in the final loop below.
				if (actForm != null && actForm.ActiveElement.Length > 5 && actForm.ActiveElement.StartsWith("F")) {
					int idx1 = actForm.ActiveElement.IndexOf("C");
					int idx2 = actForm.ActiveElement.IndexOf("R");
					try {
						int FrameNumber = int.Parse(actForm.ActiveElement.Substring(1,idx1-1));
						int FieldNumber = int.Parse(actForm.ActiveElement.Substring(idx1+1,idx2-idx1-1));
						int FieldRow    = int.Parse(actForm.ActiveElement.Substring(idx2+1));
						IDPanel pnl = (IDPanel) actForm.Frames[FrameNumber].Content;
						PField pf = pnl.bFields(FieldNumber);
						RD3Event RD3FocEvent = RD3AddEvent("focus",pf.GetRD3Ident());

						RD3FocEvent.SetAttribute("row",FieldRow.ToString());
						RD3FocEvent.CanSendInFulltree = true;
						if (pf.sendSelection) {
							RD3FocEvent.SetAttribute("sels",pf.SelStart().ToString());
							RD3FocEvent.SetAttribute("sele",pf.SelEnd().ToString());
							pf.sendSelection=false;
						}
						if (pnl.IsShowingGrouping() && pnl.GroupRoot != null) {
							RD3FocEvent.SetAttribute("absrow",pnl.ActualPosition().ToString());
						}
					} catch (Exception) {
						// Skip
					}
				}
			}
			
			// The pending alert is queued as a type 0 msgbox and cleared, so it is shown once.
			if (AlertMessage().stringValue().Length > 0) {
				RD3Event RD3MsgBox = RD3AddEvent("msgbox",AlertMessage().stringValue());
				RD3MsgBox.SetAttribute("type","0");
				if (VoiceCommandExecuted) 
					RD3MsgBox.SetAttribute("voice","1");
				RD3MsgBox.CanSendInFulltree = true;	
				set_AlertMessage(new IDVariant());
			}

			// The held error is appended after the focus and msgbox events, so it is sent after
			// them. ErrObj adds its details only when the error node was actually produced.
			if (ErrEvent != null)
				RD3Events.Add(ErrEvent);
			foreach (RD3Event ev in RD3Events) {
				XMLNode xev = ev.Send(pnode,fulltree);
				if (ev.Name.Equals("error") && xev != null) 
					ErrObj.Render3(xev);
			}
			foreach (RD3Event xev in quickTooltips) {
				xev.Send(pnode,fulltree);
			}

			foreach (string cmd in RD3CliExecute) {
				if (cmd.Length>0 && cmd[0]!='!') {
					XMLNode xn = pnode.AddNewElement("exe");
					xn.SetAttribute("cmd",cmd);
				}
			}
			// Commands and the voice flags are reset so the next render starts empty.
			RD3CliExecute.Clear();
			VoiceCommandExecuted = false;
			VoiceObj.VoiceCommandExecuted = false;
			if (RD3EnableOWA)
				ExitApp(iLogoffURL);
		}

    }
}
