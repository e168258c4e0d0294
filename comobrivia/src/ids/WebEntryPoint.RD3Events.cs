/*
 * Turns browser events, each an XML node whose attributes oid, obn and par1 to par6 carry a target
 * id and arguments, into calls on forms, frames, panels, fields, trees, graphs, books and commands
 * of the workstation. Target ids are colon-separated strings, and FindWebForm, FindWebFrame and
 * the RD3Find helpers resolve them by reading the numeric segments as frame and form indexes.
 * Every Handle method returns true, and a target that cannot be resolved is skipped without an
 * error. State shared with the rest of the class includes EatNextMessage, ShouldEatNextMessage,
 * RD3Events, ConfStack and PDFPrints.
 */
namespace com.obrivia.ids
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Web;
	using System.Web.Mail;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using com.obrivia.idre;
	using System.Collections.Generic;

	/// <summary>
	/// The Web UI object for the workstation.
	/// </summary>
	public partial class WebEntryPoint :  IWebEntryPoint
	{
		/// <summary>
		/// Routes a click by the prefix of its oid. Matched cases return early; a cmd:, cms: or
		/// ind: id that matches no entry drops out of the if-else chain and ends in the
		/// unrecognised-click alert.
		/// </summary>
		private bool HandleClkEvent(XMLNode clk)
		{
			// While EatNextMessage is set the click is consumed without any effect.
			if (EatNextMessage)
			{
				return true;
			}
			string oid = clk.GetAttribute("oid");
			string obn = clk.GetAttribute("obn");
			string par1 = clk.GetAttribute("par1");
			string xck = clk.GetAttribute("xck");
			string yck = clk.GetAttribute("yck");
			// A click on a column caption sorts the list. For "fld:4:2:3" the column is "4", and
			// ":2:3" names frame 2 of form 3.
			if (oid.StartsWith("fld") && par1.Equals("cap"))
			{
				int cidx = oid.IndexOf(":");
				int vcidx = oid.IndexOf(":", cidx + 1);
				string cols = oid.Substring(cidx + 1, vcidx - cidx - 1);
				int col = 0;
				try
				{
					// A column number that does not parse leaves col at 0.
					col = int.Parse(cols);
				}
				catch (Exception)
				{
				}
				IDPanel p = (IDPanel) FindWebFrame(oid.Substring(vcidx));
				if(p != null)
				{
					int yc = 0;
					try
					{
						// A y coordinate that does not parse is passed to the sort as 0.
						yc = int.Parse(yck);
					}
					catch (Exception )
					{
					}
					p.RD3Sort(col, yc);
				}
				return true;
			}
			if(oid.StartsWith("box:"))
			{
				com.obrivia.idre.ARptBox b = RD3FindBox(oid);
				if(b != null)
				{
					b.RD3Activate();
				}
				return true;
			}
			if (oid.Equals("cloapp"))
			{
				IWLogoff_UserEvent("");
				return true;
			}
			if (oid.Equals("cmh.con"))
			{
				IWMenu_UserEvent("CON");
				return true;
			}
			if (oid.Equals("cmh.exp"))
			{
				IWMenu_UserEvent("EXP");
				return true;
			}
			if (oid.StartsWith("cmd:"))
			{
				// Null slots in CmdLin are skipped, and the first command whose RD3 ident equals
				// the oid is raised as menu event "M" plus its index.
				foreach (ACommand commd in CmdObj.CmdLin)
				{
					if (commd == null)
					{
						continue;
					}
					if (oid.Equals(commd.GetRD3Ident()))
					{
						IWMenu_UserEvent("M" + commd.Index);
						return true;
					}
				}
			}
			else if (oid.StartsWith("cms:"))
			{
				foreach (ACommand commd in CmdObj.CmdSets)
				{
					if (commd == null)
					{
						continue;
					}
					if (oid.Equals(commd.GetRD3Ident()))
					{
						// With MenuType 3 the command set opens as a popup; otherwise it is raised
						// as menu event "S" plus its index.
						if (MenuType == 3)
						{
							CmdObj.FireOnOpenPopup(commd.Index, 0, new IDVariant(1), new IDVariant());
						}
						else
						{
							IWMenu_UserEvent("S" + commd.Index);
						}
						return true;
					}
				}
			}
			else if (oid.StartsWith("ind:"))
			{
				// The scan starts at index 1, so Indicators[0] is never matched.
				for (int i = 1; i < IndObj.Indicators.Length; i++)
				{
					if (IndObj.Indicators[i] == null)
					{
						continue;
					}
					if (oid.Equals(IndObj.Indicators[i].GetRD3Ident()))
					{
						IWSbInd_UserEvent(IndObj.Indicators[i].Code);
						return true;
					}
				}
			}
			else if (oid.StartsWith("trn:"))
			{
				ATreeNode n = RD3FindNode(oid);
				if(n != null)
				{
					ATree t = n.TreeObj;
					WebForm f = t.Parent;
					// The text between the first two colons is the node index, and it is appended
					// to the tree's frame index formatted with the mask "00" to build the key
					// TreeClick expects.
					int iii = oid.IndexOf(':');
					int jjj = oid.IndexOf(':',iii+1);
					string crndx = oid.Substring(iii+1,jjj-iii-1);
					f.TreeClick(this,IDL.Format(new IDVariant(t.FrIndex),new IDVariant("00"), this).stringValue()+crndx);
				}
				return true;
			}
			else if (oid.StartsWith("val:"))
			{
				int idx1 = oid.IndexOf(":");
				int idx2 = oid.IndexOf(":", idx1+1);
				int idx3 = oid.IndexOf(":", idx2+1);
				// The id needs at least three colons; the text from the third colon onward is used
				// as the panel id.
				if(idx1>-1 && idx2>-1 && idx3>-1 )
				{
					IDPanel p = (IDPanel) FindWebFrame(oid.Substring(idx3));
					if(p != null)
					{
						p.RD3ValClick(oid);
					}
				}
				return true;
			}
			set_AlertMessage(new IDVariant("Click &lt;" + oid + "&gt; non riconosciuto"));
			return true;
		}
		
        
		private bool HandleRawClick(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			// Embedding is on unless obn is "0" or "false" in any case.
			bool emb = (node.GetAttribute("obn")!="0" && node.GetAttribute("obn").ToLower()!="false");

			// par2 and par3 each hold two integers joined by a dash, so "10-20" gives 10 and 20. A
			// missing dash or a non-numeric part throws.
			int par1 = int.Parse(node.GetAttribute("par1"));
			int par2id = node.GetAttribute("par2").IndexOf("-");
			int par2 = int.Parse(node.GetAttribute("par2").Substring(0,par2id)); 
			int par2b = int.Parse(node.GetAttribute("par2").Substring(par2id+1)); 

			par2id = node.GetAttribute("par3").IndexOf("-");
			int par3 = int.Parse(node.GetAttribute("par3").Substring(0,par2id)); 
			int par3b = int.Parse(node.GetAttribute("par3").Substring(par2id+1)); 

			WebFrame f = FindWebFrame(oid);
			if (f != null)
			{
				// The par3 pair is passed ahead of the par2 pair. The frame's answer is stored in
				// ShouldEatNextMessage, and several handlers here return early while
				// EatNextMessage is set.
				ShouldEatNextMessage = f.RD3RawClick(par1, par3, par3b, par2, par2b, emb, node);
			}
			return true;
		}
		
        
		private bool HandleSound(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string obn = node.GetAttribute("obn");
			// Only obn values "finish" and "progress" are acted on; any other value is ignored.
			if (obn.Equals("finish"))
			{
				DTTObj.SetRequestName("Media Finish", "Media Finish", 10);
				OnMediaFinish(new IDVariant(oid));
			}
			if (obn.Equals("progress"))
			{
				DTTObj.SetRequestName("Media Progress", "Media Progress", 10);
				// The position and duration arrive in par1 and par2 and must be integers.
				int pos = int.Parse(node.GetAttribute("par1"));
				int dur = int.Parse(node.GetAttribute("par2"));
				OnMediaProgress(new IDVariant(oid), new IDVariant(pos), new IDVariant(dur));
			}
			return true;
		}
		
        
		/// <summary>
		/// Forwards the media name to DispatchToComp under the name OnMediaFinish.
		/// </summary>
		public virtual void    OnMediaFinish(IDVariant medianame)
		{
			object [] args = new object[1];
			args[0] = medianame;
			DispatchToComp("OnMediaFinish", args);
		}
		
        
		/// <summary>
		/// Forwards the name, position and duration, in that order, to DispatchToComp under the
		/// name OnMediaProgress.
		/// </summary>
		public virtual void    OnMediaProgress(IDVariant medianame, IDVariant pos, IDVariant dur)
		{
			object [] args = new object[3];
			args[0] = medianame;
			args[1] = pos;
			args[2] = dur;
			DispatchToComp("OnMediaProgress", args);
		}
		
        
		private bool HandleReorderColumn(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string par1 = node.GetAttribute("par1");
			string par2 = node.GetAttribute("par2");
			IDPanel p = (IDPanel)FindWebFrame(oid);
			if (p != null)
			{
				// The two column identifiers are handed to the panel as the raw strings received.
				p.RD3ReorderColumn(par1, par2);
			}
			return true;
		}
		
        
		private bool HandleResizeColumn(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			int width = int.Parse(node.GetAttribute("par1"));
			PField f = RD3FindField(oid);
			if (f != null)
			{
				// The column to resize is the field's index within its owning panel.
				f.Parent.RD3ResizeColumn(f.Index, width);
			}
			return true;
		}

		private bool HandleChangeLocation(XMLNode node)
		{
			string obn = node.GetAttribute("obn");
			string par1 = node.GetAttribute("par1");
			IDLocation loc = new IDLocation();
			// The location is built from obn and par1 before OnChangeLocation is raised.
			loc.init(obn, par1);
			OnChangeLocation(loc);
			return true;
		}
		
		private bool HandleDeviceMotion(XMLNode node)
		{
			string par1 = node.GetAttribute("par1");
			IDDeviceMotion dm = new IDDeviceMotion();
			dm.init(par1);
			OnDeviceMotion(dm);
			return true;
		}
		
		/// <summary>
		/// A width in obn that does not parse leaves iSideMenuWidth unchanged.
		/// </summary>
		private bool HandleSideMenuResize(XMLNode node)
		{
			try
			{
				int w = int.Parse(node.GetAttribute("obn"));
				this.iSideMenuWidth = w;
			}
			catch (Exception)
			{
			}
			return true;
		}
		
        
		/// <summary>
		/// For an oid such as "x:12:5:3" the index is "12" and the parent "5" is padded to "05",
		/// giving node key "0512" in form "frm:3". Parents of two or more digits are used as they
		/// are.
		/// </summary>
		private bool HandleExpansionEvent(XMLNode trn)
		{
			string oid = trn.GetAttribute("oid");
			int idx1 = oid.IndexOf(":");
			int idx2 = oid.IndexOf(":",idx1+1);
			string index = oid.Substring(idx1+1,idx2-idx1-1);
			idx1 = idx2;
			idx2 = oid.IndexOf(":",idx1+1);
			string pidx = oid.Substring(idx1+1,idx2-idx1-1);
			if (pidx.Length == 1)
			{
				pidx = "0" + pidx;
			}
			string frid = oid.Substring(idx2+1);
			string node = pidx+index;
			WebForm f = FindWebForm("frm:"+frid);
			if (f != null)
			{
				f.TreeExpand(this, node);
			}
			return true;
		}
		
        
		private bool HandleFlClkEvent(XMLNode clk)
		{
			string oid = clk.GetAttribute("oid");
			WebForm f = FindWebForm(oid);
			if (f != null)
			{
				// Records the selection for the test and help logs before the form is brought to
				// front.
				DTTObj.AddTestItem(f.RTCGuid, 12, "Select form","", "sel");
				DTTObj.AddHelpItem(0, 0, 0, 0, "Attiva la videata " + f.Caption());
				BringToFront(f.FormIdx);
			}
			return true;
		}
		
        
		private bool HandleFormCloseEvent(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			WebForm f = FindWebForm(oid);
			if (f != null)
			{
				// Passing false to RD3Close marks a plain close; the confirm handler below passes
				// true.
				f.RD3Close(false);
			}
			return true;
		}
		
        
		private bool HandleFormConfirmEvent(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			WebForm f = FindWebForm(oid);
			if (f != null)
			{
				f.RD3Close(true);
			}
			return true;
		}
		
        
		/// <summary>
		/// Unloads the stacked forms that are not docked, one at a time. It stops at the first form
		/// for which a msgbox event asking to save that form's changes is found in RD3Events, so
		/// later forms stay open until that question is answered.
		/// </summary>
		public bool HandleCloseAllEvent(XMLNode node)
		{
			DTTObj.AddMsg(3, "", 151, "MainFrm.IWFormList", "Close All command detected");
			DTTObj.SetRequestName("Close All", "Close All", 50);
			DTTObj.AddTestItem("XX", 84, "Main close all","");
			DTTObj.AddHelpItem(0,0,0,0,"Chiudi tutte le videate");
			// Iterates over a copy of StackForm, so the loop is unaffected if unloading changes
			// the stack.
			ArrayList stack = new ArrayList(StackForm);
			foreach (WebForm frm in stack)
			{
				if (frm.Docked == false)
				{
					UnloadForm(frm.FormIdx, false);
				}
				bool cont = false;
				for (int i=0; i<RD3Events.Count && !cont; i++)
				{
					RD3Event find = (RD3Event)RD3Events[i];
					// The message-box ident is compared with the save prompt formatted with this
					// form's caption, so only a prompt for this form stops the loop.
					if (find.Name.Equals("msgbox") && find.Ident.Equals(IDL.FormatMessage(new IDVariant(MainFrm.RTCObj.GetConst("46C4490C-6369-4da4-ACE1-2AFDF7D9A877", "Salvare le modifiche alla videata <b>|1</b>?")), frm.Caption()).stringValue()))
					{
						cont = true;
					}
				}
				if (cont)
				{
					break;
				}
			}
			return true;
		}
        
		private bool HandlePanelScrollEvent(XMLNode node)
		{
			int val;
			// A scroll value that does not parse is ignored, with no call to the panel.
			if (int.TryParse(node.GetAttribute("par1"), out val))
			{
				IDPanel p = (IDPanel) FindWebFrame(node.GetAttribute("oid"));
				if (p != null)
				{
					p.RD3Scroll(val);
				}
			}
			return true;
		}

		private bool HandleTimerEvent(XMLNode t)
		{
			string oid = t.GetAttribute("oid");
			// The timer index is the text after the last colon. An index at or past the end of
			// Timers, or an empty slot, is ignored.
			int idx = oid.LastIndexOf(":");
			int indx = int.Parse(oid.Substring(idx+1));
			if (indx < TimerObj.Timers.Length)
			{
				ATimer a = TimerObj.Timers[indx];
				if (a != null)
				{
					a.RD3Tick(this);
				}
			}
			return true;
		}
		
		private bool HandleCollapseEvent(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string obn = node.GetAttribute("obn");
			WebFrame wf = FindWebFrame(oid);
			if (wf != null)
			{
				bool oldCol = wf.Collapsed;
				// obn "col" collapses the frame and any other value expands it.
				wf.set_Collapsed(obn.Equals("col"));
				// When the frame was already in the requested state and its CollapseClickEventDef
				// is 7, the click is reported through RD3FrameChange(2).
				if (wf.Collapsed == oldCol)
				{
					if (wf.CollapseClickEventDef == 7)
					{
						wf.RD3FrameChange(2);
					}
				}
			}
			return true;
		}
		
		private bool HandleButtonBarEvent(XMLNode node)
		{
			string obn = node.GetAttribute("obn");
			int rpos = obn.IndexOf(":");
			int nBtn = 0;
			try
			{
				// The button number is read from the fifth character of obn onward. A value that
				// does not parse, or that parses as zero or less, clicks nothing.
				nBtn = int.Parse(obn.Substring(4));
			} 
			catch (Exception)
			{
			}
			if (nBtn > 0)
			{
				CmdObj.CmdClick(nBtn);
			}
			return true;
		}
		
        
		private bool HandlePdfPrint(XMLNode clk)
		{
			string pdf = clk.GetAttribute("oid");
			// Only the first print whose PDFFile equals the oid is handled.
			foreach (PDFPrint pprint in PDFPrints)
			{
				if (pprint.PDFFile == pdf)
				{
					pprint.Printed = true;
					// The file is deleted only when AutoDelete is set and the file exists at its
					// absolute path.
					if (pprint.AutoDelete && File.Exists(Glb.ToAbsolutePath(this, pprint.PDFFile)))
					{
						File.Delete(Glb.ToAbsolutePath(this, pprint.PDFFile));
					}
					PDFPrints.Remove(pprint);
					// The break right after Remove ends the loop before the enumerator advances
					// again, which the standard collections do not allow after a change.
					break;
				}
			}
			return true;
		}
		
        
		private bool HandleGraphClick(XMLNode node)
		{
			if (EatNextMessage)
			{
				return true;
			}
			string oid = node.GetAttribute("oid");
			string prm = node.GetAttribute("obn");
			if (oid.StartsWith("box"))
			{
				com.obrivia.idre.ARptBox gra = RD3FindBox(oid);
				if (gra != null)
				{
					gra.RD3GraphClick(prm);
				}
			}
			else
			{
				AGraph gr = (AGraph)FindWebFrame(oid);
				if (gr != null)
				{
					// The graph's frame index is padded to two digits and the click detail is
					// appended, so frame 4 with obn "x" passes "04x" to the form.
					string frix = gr.FrIndex.ToString();
					if (frix.Length == 1)
					{
						frix = "0" + frix;
					}
					frix = frix + prm;
					WebForm f = gr.Parent;
					f.GraphClick(this, frix);
				}
			}
			return true;
		}
		
        
		private bool HandleGraphOptions(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string chartTitle = node.GetAttribute("obn");
			string chartType = node.GetAttribute("par1");
			AGraph gr = (AGraph)FindWebFrame(oid);
			if (gr != null)
			{
				gr.set_GraphOptions(chartTitle, true);
				
				// A chart type name for which getChartTypeCode returns -1 leaves the current chart
				// type in place.
				int newChartType = gr.getChartTypeCode(chartType);
				if (newChartType != -1)
				{
					gr.set_ChartType(newChartType, true);
				}
				
				IDVariant str = new IDVariant(chartTitle);
				WebForm f = gr.Parent;
				f.OnGraphOptions(gr, str);
			}
			return true;
		}
		
        
		private bool HandleListQBE(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			// obn is read but its value is not used.
			node.GetAttribute("obn");
			string par1 = node.GetAttribute("par1");
			PField pf = RD3FindField(oid);
			if (pf != null)
			{
				pf.Parent.RD3ListQBE(pf.Index, par1);
			}
			return true;
		}

		private bool HandleClearAllListQBE(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			node.GetAttribute("obn");
			IDPanel p = (IDPanel) FindWebFrame(oid);
			if (p != null)
			{
				p.RD3ClearAllListQBE();
			}
			return true;
		}

		private bool HandleListQBECombo(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string obn = node.GetAttribute("obn");
			string par1 = node.GetAttribute("par1");
			PField pf = RD3FindField(oid);
			if (pf != null)
			{
				// The combo handler receives par1 first and obn second.
				pf.ExecuteLISTQBECombo(par1, obn);
			}
			return true;
		}
		
        
		private bool HandleTabClick(XMLNode node)
		{
			if (EatNextMessage)
			{
				return true;
			}
			// Here obn carries the tab view id and oid carries the tab being selected.
			string par1 = node.GetAttribute("obn");
			string oid = node.GetAttribute("oid");
			OTabView tv = (OTabView)FindWebFrame(par1);
			if (tv != null)
			{
				tv.RD3SelectTab(oid);
			}
			return true;
		}
		
        
		private bool HandleDrop(XMLNode drp)
		{
			string oid = drp.GetAttribute("oid");
			// For a drop, obn names the dragged source and oid names the target.
			string par1 = drp.GetAttribute("obn");
			if (oid.StartsWith("trn:"))
			{
				ATreeNode src = RD3FindNode(par1);
				ATreeNode dest = RD3FindNode(oid);
				// The current Shift, Alt and Ctrl states go to the tree drop helper together with
				// the two nodes.
				TreeDropHelper(src, dest, ShiftKey(), AltKey(), CtrlKey());
			}
			else if (oid.StartsWith("box:"))
			{
				com.obrivia.idre.ARptBox src = RD3FindBox(par1);
				com.obrivia.idre.ARptBox dest = RD3FindBox(oid);
				// Boxes are moved only when both the source and the target resolve.
				if (src != null && dest != null)
				{
					DTTObj.SetRequestName("Box Drop", "Box Drop", 50);
					dest.RD3Drop(src);
				}
			}
			return true;
		}
		
        
		private bool HandleTransform(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string par1 = node.GetAttribute("par1");
			string par2 = node.GetAttribute("par2");
			string par3 = node.GetAttribute("par3");
			string par4 = node.GetAttribute("par4");
			try
			{
				// The format is fixed to "." for decimals and "," for groups, so client numbers
				// parse the same way whatever the server culture.
				System.Globalization.NumberFormatInfo numberInfo = new System.Globalization.NumberFormatInfo();
				numberInfo.CurrencyDecimalSeparator = ".";
				numberInfo.CurrencyGroupSeparator = ",";
				numberInfo.NumberDecimalSeparator = ".";
				numberInfo.NumberGroupSeparator = ",";
				double x = double.Parse(par1, numberInfo);
				double y = double.Parse(par2, numberInfo);
				double wi = double.Parse(par3, numberInfo);
				double hi = double.Parse(par4, numberInfo);
				com.obrivia.idre.ARptBox b = RD3FindBox(oid);
				if (b != null)
				{
					DTTObj.SetRequestName("Box Transform", "Box Transform", 50);
					b.RD3Transform(x, y, wi, hi);
				}
			}
			catch (Exception)
			{
			}
			return true;
		}
		
        
		private bool HandleTreeRightClkEvent(XMLNode node)
		{
			if (EatNextMessage)
			{
				return true;
			}
			string oid = node.GetAttribute("oid");
			string cmd = node.GetAttribute("par1");
			int cit = 0;
			int iii = oid.IndexOf(':');
			int jjj = oid.IndexOf(':',iii+1);
			string crndx = oid.Substring(iii+1,jjj-iii-1);
			ATreeNode n = RD3FindNode(oid);
			// As with the plain tree click, a node that cannot be found is ignored.
			if (n == null)
			{
				return true;
			}
			ATree t = n.TreeObj;
			WebForm f = t.Parent;
			// Finds the index of the command set whose RD3 ident equals par1; cit stays 0 when
			// none matches.
			foreach (ACommand commd in CmdObj.CmdSets)
			{
				if (commd != null)
				{
					if (commd.GetRD3Ident() == cmd)
					{
						cit = commd.Index;
						break;
					}
				}
			}
			// The node is selected with the same key as a plain tree click before the popup opens,
			// and the popup is shown only when a command set was found.
			f.TreeClick(this,IDL.Format(new IDVariant(t.FrIndex),new IDVariant("00"), this).stringValue()+crndx);
			if (cit > 0)
			{
				CmdObj.ShowPopup(cit, oid, f.FormIdx, 1);
			}
			return true;
		}
		
        
		private bool HandleBookToolbarEvent(XMLNode tlb)
		{
			string oid = tlb.GetAttribute("oid");
			string obn = tlb.GetAttribute("obn");
			int par1 = 0;
			// A par1 that does not parse reaches the toolbar as 0.
			int.TryParse( tlb.GetAttribute("par1"),out par1);
			OBook b = (OBook)FindWebFrame(oid);
			if (b != null)
			{
				b.RD3ToolbarHandler(obn, par1);
			}
			return true;
		}
		
		private bool HandlePanelToolbarEvent(XMLNode tlb)
		{
			string oid = tlb.GetAttribute("oid");
			string obn = tlb.GetAttribute("obn");
			IDPanel b = (IDPanel)FindWebFrame(oid);
			if (b != null)
			{
				b.RD3PanelCommand(obn);
			}
			return true;
		}

		private bool HandleSearchBox(XMLNode tlb)
		{
			string oid = tlb.GetAttribute("oid");
			string obn = tlb.GetAttribute("obn");
			WebFrame b = (WebFrame)FindWebFrame(oid);
			if (b != null)
			{
				b.OnSearchBox(obn);
			}
			return true;
		}
		
		private bool HandlePanelMoreRows(XMLNode tlb)
		{
			string oid = tlb.GetAttribute("oid");
			IDPanel b = (IDPanel)FindWebFrame(oid);
			if (b != null)
			{
				b.RD3MoreRows();
			}
			return true;
		}
		
        
		private bool HandlePanelRowSelector(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			// These values are parsed with int.Parse, so a non-numeric obn or par1 raises a
			// FormatException to the caller.
			int row = int.Parse(node.GetAttribute("obn"));
			int enable = int.Parse(node.GetAttribute("par1"));
			IDPanel panel = (IDPanel)FindWebFrame(oid);
			if (panel != null)
			{
				panel.RD3RowSel(row, enable);
			}
			return true;
		}
		
        
		private bool HandlePanelMultiSel(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			int row = int.Parse(node.GetAttribute("obn"));
			// Only par1 equal to "-1" means the row is selected.
			bool sel = node.GetAttribute("par1").Equals("-1");
			IDPanel panel = (IDPanel)FindWebFrame(oid);
			if (panel != null)
			{
				panel.RD3MultiSel(row, sel);
			}
			return true;
		}
		
        
		private bool HandleFieldListShow(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			// Only par1 equal to "-1" means the list is being opened.
			bool open = node.GetAttribute("par1").Equals("-1");
			PField fld = RD3FindField(oid);
			IDPanel p = null;
			if (fld != null)
			{
				p = fld.Parent;
			}
			if (p != null)
			{
				// Both the field and its owning panel must resolve.
				p.RD3FldChangedShowList(fld, open);
			}
			return true;
		}
		
        
		private bool HandlePanelChangeRow(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			int oldRow = int.Parse(node.GetAttribute("par1"));
			int newRow = int.Parse(node.GetAttribute("par2"));
			IDPanel panel = (IDPanel)FindWebFrame(oid);
			if (panel != null)
			{
				panel.RD3ChangeRow(oldRow, newRow);
			}
			return true;
		}
		
        
		private bool HandlePageClick(XMLNode node)
		{
			string p = node.GetAttribute("obn");
			string oid = node.GetAttribute("oid");
			// As with tabs, obn names the panel and oid names the page to select.
			IDPanel panel = (IDPanel)FindWebFrame(p);
			if(panel != null)
			{
				panel.RD3SelectPage(oid);
			}
			return true;
		}
		
        
		private bool HandleMessageConfirm(XMLNode node)
		{
			string obn = node.GetAttribute("obn");
			// CRLF is turned into LF in the message text, which becomes the ConfStack key for the
			// answer.
			obn = obn.Replace("\r\n","\n");
			string par1 = node.GetAttribute("par1");
			// Answers longer than six characters are shortened in the request name, so "Confirmed"
			// becomes "Confir...".
			DTTObj.SetRequestName("User Response (" + ((par1.Length>6) ? par1.Substring(0, 6)+"...":par1) + ")",
				"User has answered " + par1, 50);
			ConfStack[obn] = par1;
			set_AlertType(0);
			return true;
		}
		
        
		private bool HandleResize(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string obn = node.GetAttribute("obn");
			int par1 = int.Parse(node.GetAttribute("par1"));
			int par2 = int.Parse(node.GetAttribute("par2"));
			// For the main window, par1 and par2 set ScreenW and ScreenH. The optional par3 to
			// par6 give the MDI offset and screen size; if any of them fails to parse, those
			// setters after the failure are skipped while the rest still runs.
			if (oid == "wep")
			{
				try
				{
					int mdiL = int.Parse(node.GetAttribute("par3"));
					int mdiT = int.Parse(node.GetAttribute("par4"));
					int scrW = int.Parse(node.GetAttribute("par5"));
					int scrH = int.Parse(node.GetAttribute("par6"));
					set_ScreenHeight(scrH);
					set_ScreenWidth(scrW);
					set_MDILeft(mdiL);
					set_MDITop(mdiT);
				}
				catch (Exception)
				{
				}
				set_ScreenW(par1);
				set_ScreenH(par2);
				OnWepResize();
				return true;
			}
			// Form ids are matched first, then field ids, and anything else is resized as a frame
			// with obn passed along.
			if (oid.StartsWith("frm"))
			{
				WebForm f1 = FindWebForm(oid);
				if (f1 != null)
				{
					f1.RD3Resize(new IDVariant(par1), new IDVariant(par2), false);
				}
				return true;
			}
			if (oid.StartsWith("fld"))
			{
				PField fi = RD3FindField(oid);
				if (fi != null)
				{
					fi.RD3Resize(node);
				}
				return true;
			}
			WebFrame f2 = FindWebFrame(oid);
			if (f2 != null)
			{
				f2.RD3Resize(par1, par2, obn);
				return true;
			}
			return true;
		}
		
        
		private bool HandleRepositioning(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			int par1 = int.Parse(node.GetAttribute("par1"));
			int par2 = int.Parse(node.GetAttribute("par2"));
			// Only form ids are repositioned; other ids are accepted and ignored.
			if (oid.StartsWith("frm"))
			{
				WebForm f = FindWebForm(oid);
				if (f != null)
				{
					f.RD3Reposition(new IDVariant(par1), new IDVariant(par2), false);
				}
				return true;
			}
			return true;
		}
		
        
		private bool HandleChangeWindowState(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			int par1 = int.Parse(node.GetAttribute("par1"));
			// Only form ids change window state; the new state is par1 wrapped in an IDVariant.
			if (oid.StartsWith("frm"))
			{
				WebForm f = FindWebForm(oid);
				if (f != null)
				{
					f.RD3ChangeWindowState(new IDVariant(par1));
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// Accepts every command and does nothing else, leaving derived classes to override it.
		/// </summary>
		public virtual bool HandleCommand(XMLNode node)
		{
			return true;
		}

		private bool HandleExpandListGroup(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string obn = node.GetAttribute("obn");
			string rid = node.GetAttribute("par1");
			int force = int.Parse(node.GetAttribute("par2"));
			if (!oid.StartsWith("grl:"))
			{
				return true;
			}
			// The three colons must all be present, as in "grl:2:3:9", whose leading part
			// "grl:2:3" is read as frame 2 of form 3.
			int idx = -1;
			int idx1 = oid.IndexOf(':', idx + 1);
			int idxA = oid.IndexOf(':', idx1 + 1);
			int idxB = oid.IndexOf(':', idxA + 1);
			if (idx1 == -1 || idxA == -1 || idxB == -1)
			{
				return true;
			}
			string parid = oid.Substring(0, idxB);
			WebFrame p = FindWebFrame(parid);
			if (p == null || (!(p is IDPanel)))
			{
				return true;
			}
			IDPanel panel = (IDPanel)p;
			int nrid = int.Parse(rid);
			if (panel.GroupRoot != null)
			{
				// obn "1" expands the group, and par1 and par2 give the row id and the force flag.
				panel.GroupRoot.RD3Expand(oid, obn.Equals("1"), nrid, true, force);
			}
			return true;
		}

		private bool HandleGroupCollapseEvent(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			string obn = node.GetAttribute("obn");
			if (!oid.StartsWith("grp"))
			{
				return true;
			}
			int idx1 = oid.IndexOf(":");
			int idx2 = oid.IndexOf(":", idx1 + 1);
			int idx3 = oid.IndexOf(":", idx2 + 1);
			if (idx1 == -1 || idx2 == -1 || idx3 == -1)
			{
				return true;
			}
			// For "grp:1:2:3" the group number is 1 and ":2:3" names frame 2 of form 3.
			string parid = oid.Substring(idx2);
			WebFrame p = FindWebFrame(parid);
			if (p == null || (!(p is IDPanel)))
			{
				return true;
			}
			IDPanel panel = (IDPanel)p;
			int group = int.Parse(oid.Substring(idx1 + 1, idx2 - idx1 - 1));
			// obn "col" collapses the group and any other value expands it.
			panel.bGroups(group).set_Collapsed(obn.Equals("col"), true);
			return true;
		}
		
		private bool HandleTextSelection(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			int p1 = int.Parse(node.GetAttribute("par1"));
			int p2 = int.Parse(node.GetAttribute("par2"));
			PField p = RD3FindField(oid);
			if(p != null && p.Parent != null)
			{
				// The field index and the selection start and end from par1 and par2 go to the
				// owning panel.
				p.Parent.FieldTextSelectionChanged(p.Index, p1, p2);
			}
			return true;
		}

		private bool HandleClientFocus(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			int fldNum = int.Parse(node.GetAttribute("obn"));
			// Only par1 equal to "1" means the field gained focus.
			bool hasFocus = node.GetAttribute("par1").Equals("1");
			WebFrame f = FindWebFrame(oid);
			if (f == null || (!(f is IDPanel)))
			{
				return true;
			}
			IDPanel panel = (IDPanel)f;
			panel.OnRD3ClientFocus(fldNum, hasFocus);
			return true;
		}

		/// <summary>
		/// Any parse or lookup failure is swallowed and the event is dropped.
		/// </summary>
		private bool HandleClientMouseOver(XMLNode node)
		{
			try
			{
				string oid = node.GetAttribute("oid");
				int fldNum = int.Parse(node.GetAttribute("obn"));
				int overflow = int.Parse(node.GetAttribute("par1"));
				WebFrame f = FindWebFrame(oid);
				if (f == null || (!(f is IDPanel)))
				{
					return true;
				}
				IDPanel panel = (IDPanel)f;
				panel.OnRD3ClientMouseOver(fldNum, overflow);
			}
			catch (Exception)
			{
			}
			return true;
		}
		
		private bool HandleKeyPress(XMLNode node)
		{
			try
			{
				int keyCode = int.Parse(node.GetAttribute("obn"));
				int shiftState = int.Parse(node.GetAttribute("par1"));
				string oid = node.GetAttribute("oid");
				node.GetAttribute("ace");
				WebForm form = null;
				WebFrame frame = null;
				// An id starting with "frm:" targets a form directly; any other id is looked up as
				// a frame, and the frame's parent form also gets the key.
				if (oid != null && !oid.Equals(""))
				{
					if (oid.StartsWith("frm:"))
					{
						form = FindWebForm(oid);
					}
					else
					{
						frame = FindWebFrame(oid);
						if (frame != null)
						{
							form = frame.Parent;
						}
					}
				}
				// The key travels from frame to form to application, and each level runs only
				// while no earlier level has set cancel.
				IDVariant cancel = new IDVariant(false);
				if (frame != null)
				{
					frame.FireKeyPress(shiftState, keyCode, cancel);
				}
				if (form != null && cancel.isFalse())
				{
					// The form receives the frame index, or -1 when the key came straight to the
					// form.
					form.FireKeyPress((frame!=null)?frame.FrIndex:-1, shiftState, keyCode, cancel);
				}
				if (cancel.isFalse())
				{
					FireKeyPress(shiftState, keyCode);
				}
			}
			catch (Exception)
			{
			}
			return true;
		}

		private bool HandleShellReply(XMLNode node)
		{
			try
			{
				// Errors raised while the shell object handles the reply are swallowed.
				ShellObject.RD3Reply(node);
			}
			catch (Exception)
			{
			}
			return true;
		}
		
		private bool HandleVoice(XMLNode node)
		{
			try
			{
				// Errors raised while the voice object handles the node are swallowed.
				VoiceObj.HandleVoice(node);
			}
			catch (Exception)
			{
			}
			return true;
		}
		
		private bool HandleScreenZoneSel(XMLNode node)
		{
			try
			{
				string oid = node.GetAttribute("oid");
				int frmIdx = int.Parse(node.GetAttribute("obn"));
				// Only the first zone whose RD3 ident matches takes the form index from obn.
				foreach (ScreenZone sz in this.screenZones)
				{
					if (sz.GetRD3Ident().Equals(oid))
					{
						sz.set_SelectedForm(frmIdx);
						break;
					}
				}
			}
			catch (Exception)
			{
			}
			return true;
		}
		
		private bool HandleCustomElementEvent(XMLNode node)
		{
			string oid = node.GetAttribute("oid");
			CustomElement ce = FindCustomElement(oid);
			if (ce != null)
			{
				ce.HandleRD3Event(node);
			}
			return true;
		}
		
        
		/// <summary>
		/// Always returns the new event, but it is queued in RD3Events only when the UseRD3
		/// parameter is on.
		/// </summary>
		public RD3Event RD3AddEvent(string Name, string Ident)
		{
			RD3Event e = new RD3Event();
			e.Name = Name;
			e.Ident = Ident;
			if (ParamsObj().UseRD3)
			{
				RD3Events.Add(e);
			}
			return e;
		}
		
        
		/// <summary>
		/// Lists each stacked form followed by the subforms that its GetSubForm adds.
		/// </summary>
		public ArrayList GetLiveForms()
		{
			ArrayList sl = new ArrayList();
			foreach (WebForm f in StackForm)
			{
				sl.Add(f);
				f.GetSubForm(sl);
			}
			return sl;
		}
        
		/// <summary>
		/// Reads the number after the first colon, up to the next colon if there is one, so both
		/// "frm:3" and ":3:..." give form 3. A missing colon or a non-numeric index returns null.
		/// </summary>
		internal WebForm FindWebForm(string frid)
		{
			int idx = frid.IndexOf(':');
			int idx2 = frid.IndexOf(':',idx+1);
			if (idx == -1)
			{
				return null;
			}
			string findx = (idx2==-1) ? frid.Substring(idx+1) : frid.Substring(idx+1,idx2-idx-1);
			int indx;
			if (!int.TryParse(findx,out indx))
			{
				return null;
			}
			WebForm f = null;
			// The active form is checked first; otherwise all live forms, subforms included, are
			// scanned and the first with a matching FormIdx is returned.
			if (ActiveForm() != null && ActiveForm().FormIdx == indx)
			{
				f = ActiveForm();
			}
			if (f == null)
			{
				ArrayList fl = GetLiveForms();
				foreach (WebForm FF in fl)
				{
					if (FF.FormIdx == indx)
					{
						f = FF;
						break;
					}
				}
			}
			return f;
		}
		
		internal WebFrame FindWebFrame(string frid)
		{
			int idx = -1;
			// For these prefixes the first segment is an item index and is skipped. After that,
			// the next segment is the frame index and the text from the following colon on names
			// the form, so "pan:2:3" and "fld:4:2:3" both give frame 2 of form 3.
			if (frid.StartsWith("fld:") || frid.StartsWith("trn:") || frid.StartsWith("box:") ||
				frid.StartsWith("ppg:") || frid.StartsWith("grp:"))
			{
				idx = frid.IndexOf(':');
			}
			int idx1 = frid.IndexOf(':',idx+1);
			int idx2 = frid.IndexOf(':',idx1+1);
			if (idx1 == -1 || idx2 == -1)
			{
				return null;
			}
			int frIdx;
			if (!int.TryParse(frid.Substring(idx1+1,idx2-idx1-1), out frIdx))
			{
				return null;
			}
			WebForm findform = FindWebForm(frid.Substring(idx2));
			if (findform == null)
			{
				return null;
			}
			// Frame index -1 refers to the form's preview book rather than one of its frames.
			if (frIdx == -1)
			{
				return findform.PreviewBook;
			}
			else
			{
				return findform.Frames[frIdx].Content;
			}
		}
		
		internal com.obrivia.idre.ARptSpan RD3FindSpan(string spanid)
		{
			int idx = spanid.IndexOf(':');
			int idx1 = spanid.IndexOf(':',idx+1);
			// The text from the second colon on is prefixed with "book" to find the book frame,
			// which then looks up the span by its full id.
			OBook b = (OBook)FindWebFrame("book"+spanid.Substring(idx1));
			if (b != null)
			{
				return b.BookObj.RD3FindSpan(spanid);
			}
			return null;
		}
		
		internal com.obrivia.idre.ARptBox RD3FindBox(string boxid)
		{
			int idx = boxid.IndexOf(':');
			int idx1 = boxid.IndexOf(':',idx+1);
			// Same lookup as for spans: "box:7:1:3" is found in the book "book:1:3".
			OBook b = (OBook)FindWebFrame("book"+boxid.Substring(idx1));
			if (b != null)
			{
				return b.BookObj.RD3FindBox(boxid);
			}
			return null;
		}
		
		internal PField RD3FindField(string fldid)
		{
			if (!fldid.StartsWith("fld"))
			{
				return null;
			}
			int del1 = fldid.IndexOf(':');
			int del2 = fldid.IndexOf(':',del1+1);
			// The field number must parse and be below the panel's field count. The panel is found
			// by replacing the first two segments with "pan".
			if (del1 > 0 && del2 > 0)
			{
				string fldnum = fldid.Substring(del1+1,del2-del1-1);
				IDPanel panel = (IDPanel)FindWebFrame("pan"+fldid.Substring(del2));
				if (panel != null)
				{
					int iiii = 0;
					if (int.TryParse(fldnum,out iiii) && iiii < panel.Fields.Length)
					{
						return panel.Fields[iiii];
					}
				}
			}
			return null;
		}
		
		internal ATreeNode RD3FindNode(string nodeid)
		{
			int idx = nodeid.IndexOf(':');
			int idx2 = nodeid.IndexOf(':',idx+1);
			// The node id is the text between the first two colons, and the text from the second
			// colon on names the tree frame.
			string nid = nodeid.Substring(idx+1,idx2-idx-1);
			ATree t = (ATree)FindWebFrame(nodeid.Substring(idx2));
			if (t != null)
			{
				return t.GetNode(nid);
			}
			return null;
		}

		internal ACommand RD3FindCommand(string nodeid)
		{
			int idx = nodeid.IndexOf(':');
			int idx2 = nodeid.IndexOf(':',idx+1);
			// A plain "cmd:5" with no second colon reads to the end of the string. An index that
			// does not parse, or lies past the end of CmdLin, returns null.
			if (idx2 == -1)
			{
				idx2 = nodeid.Length;
			}
			int indx;
			if (!int.TryParse(nodeid.Substring(idx+1,idx2-idx-1),out indx))
			{
				return null;
			}
			if (CmdObj.CmdLin.Length <= indx)
			{
				return null;
			}
			return CmdObj.CmdLin[indx];
		}
	}
}
