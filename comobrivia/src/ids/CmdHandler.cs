/*
 * Keeps the registry of command sets and commands behind the menus, toolbars, button bars and
 * popups of a web application, and turns user events and request parameters into expand, collapse
 * and click actions. Both arrays leave slot 0 unused, and each item's Index matches its slot, so
 * every other method works by index: a set's Index is its CmdSets slot and a command's Index is
 * its CmdLin slot. Each change goes first to a handler on the main entry point or on the owning
 * form, which can cancel or reject it, and only then is the state changed. Changes are tracked in
 * two ways: per-item RD flags, which ResetRD clears and the HTML difference renderers read, and
 * numbered RD3 property changes, which RD3RenderDifferences writes into an XML tree and then
 * clears. Forms opened more than once get copies of their command sets and commands through
 * OpenMultipleFormCS and OpenMultipleFormCL, and CloseMultipleForm removes them again.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Web;

namespace com.obrivia.ids
{
	[Serializable]
	public class CmdHandler
	{
		/// <summary>
		/// Entry point that supplies the active form index, the HTML output buffer and the event
		/// handlers; most methods read it without a null check.
		/// </summary>
		public WebEntryPoint MainFrm = null;
		/// <summary>
		/// Command sets, each at the slot equal to its Index and each with Level 1; slot 0 is never
		/// used and slots become null when a form copy is closed.
		/// </summary>
		public ACommand[] CmdSets = new ACommand[0];
		/// <summary>
		/// Flat list of every command across all sets and sub-levels, indexed by the command's
		/// Index; slot 0 is unused and any slot may be null.
		/// </summary>
		public ACommand[] CmdLin = new ACommand[0];
		/// <summary>
		/// Active form index recorded by ResetRD; IsTBRD and RenderMenuDifference compare it with
		/// the current active form to find a form switch.
		/// </summary>
		internal int LastRDActiveForm = 0;
		internal bool iSuppressMenu = false;
		/// <summary>
		/// Set by set_SuppressMenu when the menu appears or disappears, and cleared again by
		/// ResetRD.
		/// </summary>
		public bool RDAll = false;
		/// <summary>
		/// Has a single bit, index 0, which marks the "sup" (menu suppressed) property for
		/// SetRD3Property.
		/// </summary>
		private BitArray RD3PropChg = new BitArray(1);
		/// <summary>
		/// True while any handler-level property waits to be written by RD3RenderDifferences.
		/// </summary>
		private bool RD3Changed = false;
		/// <summary>
		/// Written as the "clk" attribute only in a full render, and only when it differs from the
		/// default 7.
		/// </summary>
		public int ClickEventDef = 7;
		/// <summary>
		/// Written as the "sma" attribute in a full render whenever it is not null.
		/// </summary>
		public string SuppressMenuAnimationDef;
		/// <summary>
		/// Static, so it is shared by every handler instance; slot 0 goes with CmdSets and slot 1
		/// with CmdLin in the Glb.GetObjects calls of the multiple-form methods.
		/// </summary>
		public static int[] FilledTo = new int[2];

		/// <summary>
		/// Arrays get MAX+1 slots so that indices 1..MAX can be used directly; when a limit is 0 or
		/// negative the array stays empty and can only grow through the Append methods.
		/// </summary>
		public CmdHandler(WebEntryPoint p)
		{
			MainFrm = p;
			if (p.ParamsObj().MAX_COMMAND_SETS > 0)
				CmdSets = new ACommand[p.ParamsObj().MAX_COMMAND_SETS + 1];

			if (p.ParamsObj().MAX_COMMANDS > 0)
				CmdLin = new ACommand[p.ParamsObj().MAX_COMMANDS + 1];
		}

		public virtual void AppendTo(CmdHandler Dst)
		{

		}

		public virtual bool SuppressMenu()
		{
			return iSuppressMenu;
		}

		/// <summary>
		/// The client area is resized before the flags change: hiding the menu widens it by MenuW
		/// and showing it narrows it by the same amount, so repeated calls with the same value do
		/// nothing.
		/// </summary>
		public virtual void set_SuppressMenu(bool b)
		{
			if (iSuppressMenu != b)
			{
				iSuppressMenu = b;
				if (b)
					MainFrm.ResizeClient(MainFrm.ScreenW() + MainFrm.MenuW, MainFrm.ScreenH(), true);
				else
					MainFrm.ResizeClient(MainFrm.ScreenW() - MainFrm.MenuW, MainFrm.ScreenH(), true);

                // Forces a full HTML redraw, and marks property 0 so the next RD3 difference
                // writes the new "sup" value.
                RDAll = true;
                RD3Change(0);
				if(MainFrm != null){
					MainFrm.RDHeader = true;
				}
			}
		}	

		/// <summary>
		/// Clears every RD flag after a render and stores the active form, so that the next
		/// difference pass can detect a form switch.
		/// </summary>
		public virtual void ResetRD()
		{
			RDAll = false;
			for (int i = 1; i < CmdLin.Length; i++)
				if (CmdLin[i] != null) CmdLin[i].set_RD(false);

			for (int i = 1; i < CmdSets.Length; i++)
				if (CmdSets[i] != null) CmdSets[i].set_RD(false);

			LastRDActiveForm = MainFrm.ActiveFormIdx();
		}

		//---------------------------------------------------------------
		// Commands Sets back door functions
		//---------------------------------------------------------------
		public virtual void set_CmdEnabled(int CmdIdx, bool bEnabled) { CmdLin[CmdIdx].set_bEnabled(MainFrm.ActiveFormIdx(), bEnabled); }
		/// <summary>
		/// The setters and getters below act on one item addressed by its slot index; enabled,
		/// checked and visible are stored per form and always use the current active form.
		/// </summary>
		public virtual void set_CmdChecked(int CmdIdx, bool bChecked) { CmdLin[CmdIdx].set_bChecked(MainFrm.ActiveFormIdx(), bChecked); }
		public virtual void set_CmdVisible(int CmdIdx, bool bVisible) { CmdLin[CmdIdx].set_bVisible(MainFrm.ActiveFormIdx(), bVisible); }
		/// <summary>
		/// Only commands that have sub-items and whose state would actually change go on; the main
		/// form's OnCmdSetChangeExpand handler can reject the change by setting rs.
		/// </summary>
		public virtual void set_CmdExpanded(int CmdIdx, bool bExpanded) 
		{ 
            if((CmdLin[CmdIdx].uCommands() > 0)&&(CmdLin[CmdIdx].Expanded != bExpanded))
            {
				IDVariant rs = new IDVariant();
				MainFrm.OnCmdSetChangeExpand(CmdLin[CmdIdx],new IDVariant(bExpanded),rs);
				if(rs.isFalse())
				{
					// AutoCollapse runs before the flag flips, because it acts only on items that
					// are still collapsed, which means it closes other branches only when this one
					// is about to open.
					AutoCollapse(CmdLin[CmdIdx]);
					CmdLin[CmdIdx].Expanded = bExpanded; 
					CmdLin[CmdIdx].set_RD(true);
					// Marks property 4 (the expanded state) for the RD3 difference, in addition to
					// the HTML RD flag.
					CmdLin[CmdIdx].RD3Change(4);
				}
            }
        }
		public virtual void set_CmdCaption(int CmdIdx, string bCaption) { CmdLin[CmdIdx].set_bCaption(bCaption); }
		public virtual void set_CmdToolTip(int CmdIdx, string bToolTip) { CmdLin[CmdIdx].set_bToolTip(bToolTip); }
		public virtual void set_CmdBadge(int CmdIdx, string badge) { CmdLin[CmdIdx].set_Badge(badge); }
		public virtual void set_CmdClassName(int CmdIdx, string className) { CmdLin[CmdIdx].set_ClassName(className); }

		public virtual void set_CmdSetEnabled(int CmdSetIdx, bool bEnabled) { CmdSets[CmdSetIdx].set_bEnabled(MainFrm.ActiveFormIdx(), bEnabled); }
		public virtual void set_CmdSetVisible(int CmdSetIdx, bool bVisible) { CmdSets[CmdSetIdx].set_bVisible(MainFrm.ActiveFormIdx(), bVisible); }
		/// <summary>
		/// Sets Width directly, with no RD flag and no RD3 change marked.
		/// </summary>
		public virtual void set_CmdWidth(int CmdIdx, int Width) { CmdLin[CmdIdx].Width = Width; }
		/// <summary>
		/// The expand request goes to the form that owns the set (IdxForm &gt; 0) or to the main
		/// form otherwise; if the owning form is not found, no handler runs and rs keeps its
		/// initial value.
		/// </summary>
		public virtual void set_CmdSetExpanded(int CmdSetIdx, bool Expanded)
		{
			if (CmdSets[CmdSetIdx].Expanded != Expanded)
			{
				IDVariant rs = new IDVariant();
				if(CmdSets[CmdSetIdx].IdxForm > 0)
				{
					WebForm z = MainFrm.GetForm(CmdSets[CmdSetIdx].IdxForm);
					if (z != null)
						z.OnCmdSetChangeExpand(CmdSets[CmdSetIdx],new IDVariant(Expanded),rs);
				}
                // fire OnChangeExpanded Event on the Main Form
                else
                    MainFrm.OnCmdSetChangeExpand(CmdSets[CmdSetIdx],new IDVariant(Expanded),rs);

                // if not rejected, change state!
                if(rs.isFalse())
                {
					AutoCollapse(CmdSets[CmdSetIdx]);
                    // Expand() is called only when the state has to flip; this class also calls it
                    // on expanded items to close them (CollapseButThose, ShowMenu).
                    CmdSets[CmdSetIdx].Expand();
                }
			}
		}
		
		public virtual void set_CmdSetCaption(int CmdSetIdx, string bCaption) { CmdSets[CmdSetIdx].set_bCaption(bCaption); }
		public virtual void set_CmdSetToolTip(int CmdSetIdx, string bToolTip) { CmdSets[CmdSetIdx].set_bToolTip(bToolTip); }
		public virtual void set_CmdSetBadge(int CmdSetIdx, string badge) { CmdSets[CmdSetIdx].set_Badge(badge); }
		public virtual void set_CmdSetClassName(int CmdSetIdx, string className) { CmdSets[CmdSetIdx].set_ClassName(className); }

		public virtual bool CmdEnabled(int CmdIdx) { return CmdLin[CmdIdx].bEnabled(MainFrm.ActiveFormIdx()); }
		public virtual bool CmdChecked(int CmdIdx) { return CmdLin[CmdIdx].bChecked(MainFrm.ActiveFormIdx()); }
		public virtual bool CmdVisible(int CmdIdx) { return CmdLin[CmdIdx].bVisible(MainFrm.ActiveFormIdx()); }
		/// <summary>
		/// Expanded is not stored per form, unlike enabled, checked and visible.
		/// </summary>
		public virtual bool CmdExpanded(int CmdIdx) { return CmdLin[CmdIdx].Expanded ; }
		public virtual string CmdCaption(int CmdIdx) { return CmdLin[CmdIdx].Caption; }
		public virtual string CmdToolTip(int CmdIdx) { return CmdLin[CmdIdx].ToolTip; }
		public virtual string CmdBadge(int CmdIdx) { return CmdLin[CmdIdx].iBadge; }
		public virtual string CmdClassName(int CmdIdx) { return CmdLin[CmdIdx].iClassName; }

		public virtual bool CmdSetEnabled(int CmdSetIdx) { return CmdSets[CmdSetIdx].bEnabled(MainFrm.ActiveFormIdx()); }
		public virtual bool CmdSetVisible(int CmdSetIdx) { return CmdSets[CmdSetIdx].bVisible(MainFrm.ActiveFormIdx()); }
		public virtual bool CmdSetExpanded(int CmdSetIdx) { return CmdSets[CmdSetIdx].Expanded; }
		public virtual string CmdSetCaption(int CmdSetIdx) { return CmdSets[CmdSetIdx].Caption; }
		public virtual string CmdSetToolTip(int CmdSetIdx) { return CmdSets[CmdSetIdx].ToolTip; }
		public virtual string CmdSetBadge(int CmdSetIdx) { return CmdSets[CmdSetIdx].iBadge; }
		public virtual string CmdSetClassName(int CmdSetIdx) { return CmdSets[CmdSetIdx].iClassName; }

		/// <summary>
		/// A click goes through up to three steps, each needing Cancel to stay false: the global
		/// GlobalCmdSetCommand event, then the set's OnCommand handler on the main form or the
		/// owning form, then CmdClickCB on that same target.
		/// </summary>
		public virtual void CmdClick(int CmdIdx)
		{
			IDVariant Cancel = new IDVariant((long)0);
			ACommand cmd = null;
			int j = -1;
			WebForm form = null;
			
			// j becomes the command's position among its parent's children and is passed to the
			// OnCommand handler; it stays -1 if the parent does not list the command.
			cmd = CmdLin[CmdIdx].Parent; 
			for(int i=0;i<cmd.uCommands();i++)
				if(cmd.bCommands(i).Index == CmdIdx)
				{
					j = i;
					break;
				}

			MainFrm.DTTObj.AddMsg(3,cmd.iGuid,188,"CmdHandler.CmdClick","MainFrm: Fire GlobalCmdSetCommand Event");
			MainFrm.GlobalCmdSetCommand(CmdLin[CmdIdx].Parent,CmdLin[CmdIdx],Cancel);

			// go on if not cancelled!!!
			if (Cancel.isFalse()) 
			{
				// always a form idx
				if(CmdLin[CmdIdx].Parent.IdxForm == 0)
                {
					MainFrm.DTTObj.AddMsg(3,cmd.iGuid,188,"CmdHandler.CmdClick","MainFrm: Fire CmdSet " + cmd.Code + ".OnCommand Event");
				    MainFrm.OnCmdSetCommand(CmdLin[CmdIdx].Parent,new IDVariant((long)CmdIdx),new IDVariant((long)j),Cancel);
                }
				else
				{
					// Form-owned sets are looked up only among live forms; when none matches, the
					// OnCommand step and the callback are both skipped, even though the global
					// event already ran.
					form = MainFrm.GetFormByIndex(CmdLin[CmdIdx].Parent.IdxForm,MainFrm.GetLiveForms());
					if(form != null)
					{
						MainFrm.DTTObj.AddMsg(3,cmd.iGuid,188,"CmdHandler.CmdClick","Form " + form.Caption() + ": Fire CmdSet " + cmd.Code + ".OnCommand Event");
						form.OnCmdSetCommand(CmdLin[CmdIdx].Parent,new IDVariant((long)CmdIdx),new IDVariant((long)j),Cancel);
					}
				}
				// go on if not cancelled!!!
				if (Cancel.isFalse()) 
				{
					if (CmdLin[CmdIdx].Parent.IdxForm == 0)
                    {
						MainFrm.CmdClickCB(CmdIdx);
                    }
                    else
					{
						if (form != null)
	                        form.CmdClickCB(CmdIdx);
                    }
				}
			}
		}
		
		//-------------------------------------------------------
		// Apply Roles
		//-------------------------------------------------------
		public virtual void CmdSetApplyRole(int CmdSetIdx, bool Enabled, bool Visible)
		{
			// The role flags are stored apart from the per-form enabled and visible states;
			// properties 13 and 14 are marked so the client gets both.
			CmdSets[CmdSetIdx].RoleEnabled = Enabled;
			CmdSets[CmdSetIdx].RoleVisible = Visible;
			CmdSets[CmdSetIdx].RD3Change(13);
			CmdSets[CmdSetIdx].RD3Change(14);
		}

		public virtual void CommandApplyRole(int CommandIdx, bool Enabled, bool Visible)
		{
			CmdLin[CommandIdx].RoleEnabled = Enabled;
			CmdLin[CommandIdx].RoleVisible = Visible;
			CmdLin[CommandIdx].RD3Change(13);
			CmdLin[CommandIdx].RD3Change(14);
		}

		//-------------------------------------------------------
		// Commands Sets rendering functions
		//-------------------------------------------------------
		public virtual void RenderMenu()
		{
			// Counts the menu sets that actually produced items, so each set's RenderMenu knows
			// whether it is the first one drawn (row 0).
			int MenuRow = 0;

			// DO render separator line
			if (!MainFrm.ParamsObj().Theme.Equals("classic") && !MainFrm.ParamsObj().Theme.Equals("seattle"))
				MainFrm.WriteStr("<tr><td class=MenuSep>&nbsp;</td></tr>");

			// Sets are emitted from the highest index down; the "S" + i cell id is the target that
			// RenderMenuDifference later replaces.
			for(int i=CmdSets.Length-1;i > 0;i--)
				if (CmdSets[i] != null && CmdSets[i].IsMenu)
				{
					// dtt tracing
					DTTTrace(MainFrm,i,8);

					// If a set renders no items, an empty MENoItem row keeps its cell in the
					// layout.
					MainFrm.WriteStr("<tr><td id=S" + i + "><table cellspacing=0 cellpadding=0 style=\"width:100%\">");
			
					// menu detto di piu' livelli
					if (CmdSets[i].RenderMenu(MainFrm.ActiveFormIdx(),MainFrm,MenuRow))
						MenuRow++;
					else
						MainFrm.WriteStr("<tr><td class=MENoItem style=\"width:100%\"><span style=\"overflow:hidden;height:1px\">&nbsp;</span></td></tr>");

					MainFrm.WriteStr("</table></td></tr>");
				}

			if (!MainFrm.ParamsObj().Theme.Equals("classic") && !MainFrm.ParamsObj().Theme.Equals("seattle"))
				MainFrm.WriteStr("<tr><td class=MenuSep>&nbsp;</td></tr>");
		}

		public virtual void RenderToolbar()
		{
				// Only toolbars not placed in a frame caption (ToolCont == -1) belong to the main
				// toolbar; caption toolbars are drawn by RenderCaptionToolbar.
				for(int i=CmdSets.Length-1;i > 0;i--)
					if (CmdSets[i] != null && CmdSets[i].IsToolbar && CmdSets[i].ToolCont == -1)
					{
						// dtt tracing
						DTTTrace(MainFrm,i,9);

						CmdSets[i].RenderToolbar(MainFrm.ActiveFormIdx(),MainFrm);
					}
		}

		public virtual void RenderButtonBar(int CSet,bool Vert,int FormIdx)
		{
			// dtt tracing
			DTTTrace(MainFrm,CSet,10);

			// Trace type 10 makes DTTTrace use the "ButtonBar" labels instead of "CommandSet".
			CmdSets[CSet].RenderButtonBar(FormIdx,MainFrm,Vert);
		}

		public virtual void RenderPopupMenu(int CSet,int FormIdx)
		{
			// The caller must give a valid CSet; the set writes its rows inside the PopupMain
			// table written here.
			MainFrm.WriteStr("<div id=PopupMain class=PopupMain>");
			MainFrm.WriteStr("<table class=PopupTable cellpadding=0 cellspacing=0>");
			CmdSets[CSet].RenderPopup(MainFrm,FormIdx);
			MainFrm.WriteStr("</table></div>");
		}

		//-------------------------------------------------------
		// Events Processing Functions
		//-------------------------------------------------------
		public virtual void UserEvent(string Evn)
		{
            // sometime we receive this value
            if(Evn.Equals("."))
            {
                // Evn is a letter followed by an index, e.g. "S3" for command set 3 or "M12" for
                // CmdLin entry 12; the lone "." is logged as a back-button error and ignored.
                if(MainFrm != null)
                    MainFrm.DTTObj.AddTestItem("ERROR", 85, "Error back button detected", "");

                return;
            }

			// int.Parse throws if the text after the letter is not a number; indices of 0 or less
			// are ignored, as are letters other than S and M.
			int nIdx = int.Parse(Evn.Substring(1));
            if(nIdx > 0)
            {
				switch (Evn[0]) {
					case 'S' :
						if(MainFrm != null)
							MainFrm.DTTObj.AddMsg(3,CmdSets[nIdx].iGuid,9,"CmdHandler.UserEvent",(CmdSets[nIdx].Expanded ? "Collapse" : "Expand") + " menu command " + CmdSets[nIdx].Caption);
						if(MainFrm != null)
							MainFrm.DTTObj.SetRequestName((CmdSets[nIdx].Expanded ? "Collapse" : "Expand") + " Menu ", (CmdSets[nIdx].Expanded ? "Collapse" : "Expand") + " Menu " + CmdSets[nIdx].Caption,50);
						if(MainFrm != null)
							MainFrm.DTTObj.AddTestItem(CmdSets[nIdx].iGuid, 50, "Command set " + CmdSets[nIdx].Caption + " action","");
                        if(MainFrm != null)
                            MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, (CmdSets[nIdx].Expanded ? "Chiudi" : "Apri") + " il menu " + CmdSets[nIdx].Caption);

						// If the handler rejects the toggle, or no form handled it, the state is
						// unchanged; when ExpandEventDef is 7, property 4 is still marked so the
						// client gets the unchanged state back.
						bool wasExpanded = CmdSets[nIdx].Expanded;
						set_CmdSetExpanded(nIdx, !CmdSets[nIdx].Expanded);
						if (CmdSets[nIdx].Expanded == wasExpanded && CmdSets[nIdx].ExpandEventDef == 7)
						{
							CmdSets[nIdx].RD3Change(4);
						}
                        break;		
					// A leaf command is clicked only when it is visible and enabled on the form it
					// belongs to; a command with sub-items toggles its expansion like a set does.
					case 'M':
						if(CmdLin[nIdx].uCommands() == 0)
                        {
                            // find the active form
                            int l_nform = MainFrm.ActiveFormIdx();
                            if(CmdLin[nIdx].Parent !=null)
                            {
                                // The command's visible and enabled state is read at a form index:
                                // the active form by default, or a docked form when the command's
                                // set belongs to another form.
                                if(CmdLin[nIdx].Parent.IdxForm != l_nform)
                                {
                                    // Without RD3 the single docked form is used; with RD3 the
                                    // stacked forms are searched for a docked one that owns the
                                    // set.
                                    if(!MainFrm.ParamsObj().UseRD3)
                                    {      
                                        WebForm lf = MainFrm.DockedForm();
                                        if(lf !=null)
                                            l_nform = lf.FormIdx;
                                    }
                                    else
                                    {
                                        foreach(WebForm sf in MainFrm.StackForm)
                                            if (sf.Docked && CmdLin[nIdx].Parent.IdxForm == sf.FormIdx)
                                            {
                                                l_nform = sf.FormIdx;
                                                break;
                                            }
                                    }
                                }

                                // If neither matched, the owner may be a subform of a docked or
                                // the active stacked form, so all of their subforms are collected
                                // and searched.
                                if (CmdLin[nIdx].Parent.IdxForm != l_nform)
                                {
                                    // loop on list of subforms
                                    ArrayList ss = new ArrayList();
                                    foreach(WebForm sm in MainFrm.StackForm)
                                        if(sm.Docked || sm == MainFrm.ActiveForm())
                                            sm.GetSubForm(ss);

                                    foreach(WebForm m in ss)
                                    {
                                        if (CmdLin[nIdx].Parent.IdxForm == m.FormIdx)
                                        {
                                            l_nform = m.FormIdx;
                                            break;
                                        }
                                    }
                                }
                            }

                            // verify enabled & visible
                            if (CmdLin[nIdx].bVisible(l_nform) && CmdLin[nIdx].bEnabled(l_nform))
                            {
						        if(MainFrm != null)
							        MainFrm.DTTObj.AddMsg(3,CmdLin[nIdx].iGuid,10,"CmdHandler.UserEvent","Command " + CmdLin[nIdx].Caption + " received");
						        if(MainFrm != null)
							        MainFrm.DTTObj.SetRequestName("Menu " + CmdLin[nIdx].Caption, "Menu " + CmdLin[nIdx].Caption,50);
						        if(MainFrm != null)
							        MainFrm.DTTObj.AddTestItem(CmdLin[nIdx].iGuid, 51, "Command " + CmdLin[nIdx].Caption + " action","");
                                if(MainFrm != null)
                                    MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Clicca sulla voce di menu " + CmdLin[nIdx].Caption);

                                // Going through CmdClick means the global and OnCommand events run
                                // before the callback.
                                CmdClick(nIdx);
                            }
                            else
						        if(MainFrm != null)
							        MainFrm.DTTObj.AddMsg(2,CmdLin[nIdx].iGuid,11,"CmdHandler.UserEvent","Command " + CmdLin[nIdx].Caption + " either invisible or disabled");
						}
						else
                        {
						    if(MainFrm != null)
							    MainFrm.DTTObj.AddMsg(3,CmdLin[nIdx].iGuid,9,"CmdHandler.UserEvent",(CmdLin[nIdx].Expanded ? "Collapse" : "Expand") + " menu command " + CmdLin[nIdx].Caption);
						    if(MainFrm != null)
							    MainFrm.DTTObj.SetRequestName((CmdLin[nIdx].Expanded ? "Collapse" : "Expand") + " Menu ", (CmdLin[nIdx].Expanded ? "Collapse" : "Expand") + " Menu " + CmdLin[nIdx].Caption,50);
						    if(MainFrm != null)
							    MainFrm.DTTObj.AddTestItem(CmdLin[nIdx].iGuid, 50, "Command set " + CmdLin[nIdx].Caption + " action","");
                            if(MainFrm != null)
                                MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, (CmdLin[nIdx].Expanded ? "Chiudi" : "Apri") + " il menu " + CmdLin[nIdx].Caption);

						    // Reuses the variable declared in the "S" branch; both branches share
						    // the switch block's scope.
						    wasExpanded = CmdLin[nIdx].Expanded;
						    set_CmdExpanded(nIdx, !CmdLin[nIdx].Expanded);
						    if (CmdLin[nIdx].Expanded == wasExpanded && CmdLin[nIdx].ExpandEventDef == 7)
						    {
							    CmdLin[nIdx].RD3Change(4);
						    }
						}
						break;
			    }
            }
		}

		//-------------------------------------------------------
		// Process Requests Functions
		//-------------------------------------------------------
		public virtual void ProcessRequest(int CSetIdx,WebForm pForm,WebEntryPoint w)
		{
			string s;

			// The loop bound is inclusive, so it covers positions 0 to MaxCommands(); a non-empty
			// parameter "M" + Index means that command was submitted.
			for(int i=0;i <= CmdSets[CSetIdx].MaxCommands();i++)
			{
				ACommand cmd = CmdSets[CSetIdx].Commands(i);
				s = w.GetParameter("M" + cmd.Index);
				if (s != null && s.Length > 0)
				{
					// verify enabled & visible
					if (cmd.bVisible(pForm.FormIdx) && cmd.bEnabled(pForm.FormIdx))
					{
						if(MainFrm != null)
							MainFrm.DTTObj.AddMsg(3,cmd.iGuid,17,"CmdHandler.ProcessRequest","Command " + cmd.Caption + " received");
						if(MainFrm != null)
							MainFrm.DTTObj.SetRequestName("Menu " + cmd.Caption, "Menu " + cmd.Caption,50);
						if(MainFrm != null)
							MainFrm.DTTObj.AddTestItem(cmd.iGuid, 51, "Command " + cmd.Caption + " action","");
                        if(MainFrm != null)
                            MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Clicca sulla voce di menu " + cmd.Caption);

						// Calls the form callback directly; GlobalCmdSetCommand and
						// OnCmdSetCommand are not fired on this path.
						pForm.CmdClickCB(cmd.Index);
					}
					else
					{
						if(MainFrm != null)
							MainFrm.DTTObj.AddMsg(2,cmd.iGuid,18,"CmdHandler.ProcessRequest","Command " + cmd.Caption + " either invisible or disabled");
					}
				}
			}
		}

		public virtual bool IsToolbarPresent()
		{
			// Counts only main toolbars visible on the active form; caption toolbars (ToolCont !=
			// -1) do not count.
			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].IsToolbar && CmdSets[i].bVisible(MainFrm.ActiveFormIdx())  && CmdSets[i].ToolCont == -1)
					return true;

			return false;
		}

		public virtual bool IsMenuPresent()
		{
			// A suppressed menu is reported as absent even when visible menu sets exist.
			if (iSuppressMenu)
				return false;
		
			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].IsMenu && CmdSets[i].bVisible(MainFrm.ActiveFormIdx()))
					return true;

			return false;
		}

		//-------------------------------------------------------
		// In Caption Toolbars methods
		//-------------------------------------------------------
		public virtual int HasCaptionToolbar(int FormIdx,int FrIdx,string FrCode)
		{
			// Finds the first toolbar of the form that is bound to the frame either by its index
			// or by its code; returns 1 on a match and 0 otherwise.
			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].IsToolbar && CmdSets[i].IdxForm == FormIdx)
					if (CmdSets[i].ToolCont == FrIdx || (FrCode != null && CmdSets[i].ToolContCode != null && CmdSets[i].ToolContCode.Equals(FrCode)))
					{
						// Matching by code rebinds the set to the frame's current index, and
						// property 15 is marked so the client moves it; e.g. a set with ToolCont 0
						// and code matching frame 3 gets ToolCont 3.
						CmdSets[i].ToolCont = FrIdx; // update frame index...may be changed
						CmdSets[i].RD3Change(15);
						return 1;
					}

			return 0;
		}

		/// <summary>
		/// Same as the three-argument form with Prefix set to true.
		/// </summary>
		public virtual void RenderCaptionToolbar(int FormIdx,int FrIdx)
		{
			RenderCaptionToolbar(FormIdx,FrIdx,true);
		}

		public virtual void RenderCaptionToolbar(int FormIdx,int FrIdx,bool Prefix)
		{
			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].IsToolbar && CmdSets[i].IdxForm == FormIdx && CmdSets[i].ToolCont == FrIdx)
				{
					// dtt tracing
					DTTTrace(MainFrm,i,11);

					CmdSets[i].RenderCaptionToolbar(FormIdx,MainFrm,Prefix);
				}
		}

		public virtual void ProcessCaptionRequest(int FrIdx,WebForm pForm,WebEntryPoint w)
		{
			string s;

			// Caption toolbars are image buttons, so a click arrives as the "M" + Index + ".x"
			// coordinate parameter.
			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].IsToolbar && CmdSets[i].IdxForm == pForm.FormIdx && CmdSets[i].ToolCont == FrIdx)
					for(int j=0;j <= CmdSets[i].MaxCommands();j++)
					{
						ACommand cmd = CmdSets[i].Commands(j);
						s = w.GetParameter("M" + cmd.Index + ".x");
						if (s != null && s.Length > 0)
						{
							// verify enabled & visible
							if (cmd.bVisible(pForm.FormIdx) && cmd.bEnabled(pForm.FormIdx))
							{
								if(MainFrm != null)
									MainFrm.DTTObj.AddMsg(3,cmd.iGuid,15,"CmdHandler.ProcessCaptionRequest","Command " + cmd.Caption + " received");
								if(MainFrm != null)
									MainFrm.DTTObj.SetRequestName("Menu " + cmd.Caption, "Menu " + cmd.Caption,50);
								if(MainFrm != null)
									MainFrm.DTTObj.AddTestItem(cmd.iGuid, 51, "Command " + cmd.Caption + " action","");
                                if(MainFrm != null)
                                    MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Clicca sulla voce di menu " + cmd.Caption);

								// Unlike CmdClick, only the form's OnCommand handler runs here,
								// not the global event.
								IDVariant Cancel = new IDVariant((long)0);

								if(MainFrm != null)
									MainFrm.DTTObj.AddMsg(3,CmdSets[i].iGuid,188,"CmdHandler.ProcessCaptionRequest","Form " + pForm.Caption() + ": Fire CmdSet " + CmdSets[i].Code + ".OnCommand Event");
								pForm.OnCmdSetCommand(CmdSets[i],new IDVariant((long)cmd.Index),new IDVariant((long)j),Cancel);
								// go on if not cancelled!!!
								if (Cancel.isFalse())
								{
									pForm.CmdClickCB(cmd.Index);
								}
							}
							else
							{
								if(MainFrm != null)
									MainFrm.DTTObj.AddMsg(2,cmd.iGuid,16,"CmdHandler.ProcessCaptionRequest","Command " + cmd.Caption + " either invisible or disabled");
							}
						}
					}
		}

		// verifica se gli attributi dei root command sono cambiati
		public virtual void ResetRoles(WebEntryPoint w)
		{
			// elabora gli attributi
			for(int i=1;i < CmdLin.Length;i++)
				// solo menu
				if (CmdLin[i] != null && CmdLin[i].IdxForm == 0 && CmdLin[i].uCommands() > 0)
				{
					// Both RoleEnabled and RoleVisible take the Enabled value of the global role;
					// this pass covers main-form commands that have sub-items.
					CmdLin[i].RoleEnabled = w.GlbRoleCmdLinEnabled;
					CmdLin[i].RoleVisible = w.GlbRoleCmdLinEnabled;
					CmdLin[i].set_RD(true);
					CmdLin[i].RD3Change(14); 
					CmdLin[i].RD3Change(13); 
				}
	
			// set the flags in the main menus
			for(int i=1;i < CmdSets.Length;i++)
				// role has to be calculated only for main menus ... not for subforms menus
				if (CmdSets[i] != null && CmdSets[i].IdxForm == 0 && CmdSets[i].uCommands() > 0)
				{
					// Main-form sets with at least one command take the global set role.
					CmdSets[i].RoleEnabled = w.GlbRoleCmdSetEnabled;
					CmdSets[i].RoleVisible = w.GlbRoleCmdSetEnabled;
					CmdSets[i].set_RD(true);
					CmdSets[i].RD3Change(14); 
					CmdSets[i].RD3Change(13); 
				}
	
			// element in the main toolbar
			for(int i=1;i < CmdLin.Length;i++)
				if (CmdLin[i] != null && CmdLin[i].IdxForm == 0 && CmdLin[i].uCommands() == 0)
				{
					// Main-form leaf commands take the global command role; sub-items and
					// form-owned items are not touched in any of the three passes.
					CmdLin[i].RoleEnabled = w.GlbRoleCommandEnabled;
					CmdLin[i].RoleVisible = w.GlbRoleCommandEnabled;
					CmdLin[i].set_RD(true);
					CmdLin[i].RD3Change(14); 
					CmdLin[i].RD3Change(13); 
				}
		}

		//-----------------------------------
		// DTT Tracing calls
		//-----------------------------------
		internal virtual void DTTTrace(WebEntryPoint w,int CSIdx,int ItemType)
		{
			int j;
			string tkval = "";

			// Sets owned by a form that is not active are skipped; main-form sets (IdxForm 0) are
			// always checked.
			if (CmdSets[CSIdx].IdxForm != MainFrm.ActiveFormIdx() && CmdSets[CSIdx].IdxForm != 0)
				return;

			// A trace is written only when the set itself, or at least one of its commands, is
			// disabled or hidden on the active form.
			bool pr = CmdSets[CSIdx].bEnabled(MainFrm.ActiveFormIdx()) == false || CmdSets[CSIdx].bVisible(MainFrm.ActiveFormIdx()) == false;
			if(pr == false)
				for(j=0;j < CmdSets[CSIdx].uCommands();j++)
					if(CmdSets[CSIdx].bCommands(j).IsEnabled(MainFrm.ActiveFormIdx()) == false || CmdSets[CSIdx].bCommands(j).bVisible(MainFrm.ActiveFormIdx()) == false)
					{
						pr = true;
						break;
					}

			if(pr == false)
				return;

			// Tokens are added only if AddTraceItem accepts the item.
			if (w.DTTObj.AddTraceItem(CmdSets[CSIdx].iGuid, ItemType, ItemType == 10 ? "ButtonBar.Render" : "CommandSet.Render", ""))
            {
				// Flags use -1 for true and 0 for false, e.g. an enabled but hidden set gives
				// "E=-1 V=0".
				tkval = "E=" + (CmdSets[CSIdx].bEnabled(MainFrm.ActiveFormIdx())? -1 : 0) + 
						" V=" + (CmdSets[CSIdx].bVisible(MainFrm.ActiveFormIdx())? -1 : 0);
				w.DTTObj.AddTraceToken(CmdSets[CSIdx].iGuid, 12, ItemType == 10 ? "ButtonBar.Caption" : "CommandSet.Caption", CmdSets[CSIdx].Caption, tkval);
				for(j=0;j < CmdSets[CSIdx].uCommands();j++)
					if(CmdSets[CSIdx].bCommands(j).bEnabled(MainFrm.ActiveFormIdx()) == false || CmdSets[CSIdx].bCommands(j).bVisible(MainFrm.ActiveFormIdx()) == false)
                    {
						tkval = "E=" + (CmdSets[CSIdx].bCommands(j).bEnabled(MainFrm.ActiveFormIdx())? -1 : 0) + 
								" V=" + (CmdSets[CSIdx].bCommands(j).bVisible(MainFrm.ActiveFormIdx())? -1 : 0);
                        w.DTTObj.AddTraceToken(CmdSets[CSIdx].bCommands(j).iGuid, 13, ItemType == 10 ? "ButtonBar.Button" : "CommandSet.Cmd", CmdSets[CSIdx].bCommands(j).Caption, tkval);
					}
			}
		}

		//-------------------------------------------------------
		// Differences rendering functions
		//-------------------------------------------------------
		public virtual void RenderMenuDifference()
		{
			// Set to false after the first visible menu set with a caption, so that set and any
			// menu sets drawn before it get row 0 and later ones row 1.
			bool First = true;
			int CurrAct = MainFrm.ActiveFormIdx();
			int Difform = LastRDActiveForm;
		
			// render only main ones...no submenus
			for(int i=CmdSets.Length-1;i > 0;i--)
				if (CmdSets[i] != null)
				{
					// A menu set is redrawn when its RD flag is set, or when the active form
					// changed and the set belongs to the old or new form; e.g. with
					// LastRDActiveForm 2 and active form 5, sets of forms 2 and 5 are redrawn.
					if (CmdSets[i].IsMenu)
						if(CmdSets[i].RD() ||
                            (CurrAct != Difform && ((CmdSets[i].IdxForm == Difform && Difform > 0) || (CmdSets[i].IdxForm == CurrAct && CurrAct > 0)))
                            )
						{
							// The buffer is emptied so SendRenderCmd sends only this set's table,
							// replacing the "S" + i cell written by RenderMenu.
							MainFrm.ResBuf.Length = 0;

							MainFrm.WriteStr("<table cellspacing=0 cellpadding=0 style=\"width:100%\">");

							if (!CmdSets[i].RenderMenu(MainFrm.ActiveFormIdx(),MainFrm,First ? 0 : 1))
								MainFrm.WriteStr("<tr><td class=MENoItem style=\"width:100%\"><span style=\"overflow:hidden;height:1px\">&nbsp;</span></td></tr>");

							MainFrm.WriteStr("</table>");
							MainFrm.SendRenderCmd("S" + i);
						}

					if(CmdSets[i].IsMenu && !CmdSets[i].Caption.Equals("") && CmdSets[i].bVisible(MainFrm.ActiveFormIdx()))
						First = false;
				}
		}

		public virtual bool CSetRD(int idx) { return CmdSets[idx].RD(); }

		/// <summary>
		/// A form switch since the last ResetRD forces a toolbar redraw; otherwise only a flagged
		/// main toolbar does.
		/// </summary>
		public virtual bool IsTBRD()
		{
			// check the form idx
			if (LastRDActiveForm != MainFrm.ActiveFormIdx())
				return true;

			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].IsToolbar && CmdSets[i].ToolCont == -1 && CmdSets[i].RD())
					return true;

			return false;
		}

        /// <summary>
        /// Returns true as soon as a command with that code is found, even if it is disabled and
        /// was not clicked; only the first match is used.
        /// </summary>
        public virtual bool ExecCmdCode(String c)
        {
			for(int i=1;i < CmdLin.Length;i++)
				if (CmdLin[i] != null && CmdLin[i].CmdCode != null && CmdLin[i].CmdCode.Equals(c))
				{
					if(CmdEnabled(i))
					{
						CmdClick(i);
						ShowMenu(i);
					}
					return true;
				}

			return false;
        }

        /// <summary>
        /// Opens every collapsed ancestor of the command, then closes every other expanded set and
        /// command, so only the path to this command stays open.
        /// </summary>
        public virtual void ShowMenu(int i)
        {
            ACommand dummy = null;
            // The path also stores the final null, so it holds at most 15 ancestors.
            ACommand[] cpath = new ACommand[16];
            int pathlen = 0;
            dummy = CmdLin[i];

            //busco file del menu
            do
            {
                // The command itself is not added to the path, so if it has sub-items and is
                // expanded it gets closed in the passes below.
                dummy = dummy.Parent;
                cpath[pathlen++] = dummy;
                if(dummy !=null && dummy.Expanded == false)
                    dummy.Expand();
            }while(dummy != null );

            for(int k=1; k < CmdSets.Length; k++)
                if(CmdSets[k]!=null)
                {
                    bool found = false;
                    for(int j = 0; j < pathlen; j++)
                        if(cpath[j] == CmdSets[k])
                        {
                            found = true;
                            break;
                        }

                    if(found == false && CmdSets[k].Expanded == true)
                            CmdSets[k].Expand();
                }

            for(int k=1; k < CmdLin.Length; k++)
                if(CmdLin[k]!=null)
                {
                    bool found = false;
                    for(int j = 0; j < pathlen; j++)
                        if(cpath[j] == CmdLin[k])
                        {
                            found = true;
                            break;
                        }

                    if(found == false && CmdLin[k].Expanded == true)
                        CmdLin[k].Expand();
                }
        }

		// GENERIC SYNONIMOUS FUNCTIONS OF CMDHANDLER
		public virtual int GetIdx(int CmdIdx) { return CmdLin[CmdIdx].Index; }
		
		/// <summary>
		/// Set-level helpers address a child by its position inside a CmdSets entry; a setter only
		/// acts on a real change and then flags the set and marks the child's caption (1), tooltip
		/// (2) or icon (11) property.
		/// </summary>
		public virtual void SetCmdCaption(int CmdSet,int Index,string Caption) 
		{
			if(CmdSets[CmdSet].bCommands(Index).Caption.Equals(Caption) == false)
			{
				CmdSets[CmdSet].bCommands(Index).Caption = Caption;
				CmdSets[CmdSet].set_RD(true);
				CmdSets[CmdSet].bCommands(Index).RD3Change(1); 
			}
		}
		public virtual string GetCmdCaption(int CmdSet,int Index) { return CmdSets[CmdSet].bCommands(Index).Caption; }
		
		public virtual void SetCmdTooltip(int CmdSet,int Index,string Tooltip) 
		{
			if(CmdSets[CmdSet].bCommands(Index).ToolTip.Equals(Tooltip) == false)
			{
				CmdSets[CmdSet].bCommands(Index).ToolTip = Tooltip;
				CmdSets[CmdSet].set_RD(true);
				CmdSets[CmdSet].bCommands(Index).RD3Change(2); 
			}
        }
		public virtual string GetCmdTooltip(int CmdSet,int Index) { return CmdSets[CmdSet].bCommands(Index).ToolTip;}
		
		public virtual void SetCmdIcon(int CmdSet,int Index,string IconPath) 
		{
			// A null Image always counts as a change, so the first icon is always stored.
			if(CmdSets[CmdSet].bCommands(Index).Image == null || CmdSets[CmdSet].bCommands(Index).Image.Equals(IconPath) == false)
			{
				CmdSets[CmdSet].bCommands(Index).Image = IconPath;
				CmdSets[CmdSet].set_RD(true);
				CmdSets[CmdSet].bCommands(Index).RD3Change(11); 
			}
        }
		public virtual string GetCmdIcon(int CmdSet,int Index) { return CmdSets[CmdSet].bCommands(Index).Image; }

		public virtual void SetCmdVisible(int CmdSet,int Index,bool Visible) { CmdSets[CmdSet].bCommands(Index).set_bVisible(MainFrm.ActiveFormIdx(),Visible); }
		public virtual bool GetCmdVisible(int CmdSet,int Index) { return CmdSets[CmdSet].bCommands(Index).bVisible(MainFrm.ActiveFormIdx()); }

		public virtual void SetCmdEnabled(int CmdSet,int Index,bool Enabled) { CmdSets[CmdSet].bCommands(Index).set_bEnabled(MainFrm.ActiveFormIdx(),Enabled);  }
		public virtual bool GetCmdEnabled(int CmdSet,int Index) { return CmdSets[CmdSet].bCommands(Index).bEnabled(MainFrm.ActiveFormIdx());  }

		/// <summary>
		/// Changing the code does not flag any redraw, because the code is not shown.
		/// </summary>
		public virtual void SetCmdCode(int CmdSet,int Index,string Code) 
		{
			if(CmdSets[CmdSet].bCommands(Index).CmdCode==null || CmdSets[CmdSet].bCommands(Index).CmdCode.Equals(Code) == false)
				CmdSets[CmdSet].bCommands(Index).CmdCode = Code;
		}
		public virtual string GetCmdCode(int CmdSet,int Index) { return CmdSets[CmdSet].bCommands(Index).CmdCode; }

		/// <summary>
		/// Returns the number of children of the set at that CmdSets slot.
		/// </summary>
		public virtual int GetCommandsCount(int CmdSet) { return CmdSets[CmdSet].uCommands(); }

		// THE SAME FOR ROOT LEVEL
		public virtual void SetCmdCaption2(int CmdSet,int Index,string Caption) 
		{
			// These variants take the parent from CmdLin instead of CmdSets, so they work on
			// sub-menus whose parent is a command with sub-items.
			if(CmdLin[CmdSet].bCommands(Index).Caption.Equals(Caption) == false)
			{
				CmdLin[CmdSet].bCommands(Index).Caption = Caption;
				CmdLin[CmdSet].set_RD(true);
				CmdLin[CmdSet].bCommands(Index).RD3Change(1); 
			}
		}
		public virtual string GetCmdCaption2(int CmdSet,int Index) { return CmdLin[CmdSet].bCommands(Index).Caption; }
		public virtual void SetCmdTooltip2(int CmdSet,int Index,string ToolTip) 
		{
			if(CmdLin[CmdSet].bCommands(Index).ToolTip.Equals(ToolTip) == false)
			{
				CmdLin[CmdSet].bCommands(Index).ToolTip = ToolTip;
				CmdLin[CmdSet].set_RD(true);
				CmdLin[CmdSet].bCommands(Index).RD3Change(2); 
			}
        }
		public virtual string GetCmdTooltip2(int CmdSet,int Index) { return CmdLin[CmdSet].bCommands(Index).ToolTip; }
		public virtual void SetCmdIcon2(int CmdSet,int Index,string IconPath) 
		{
			if(CmdLin[CmdSet].bCommands(Index).Image == null || CmdLin[CmdSet].bCommands(Index).Image.Equals(IconPath)==false)
			{
				CmdLin[CmdSet].bCommands(Index).Image = IconPath;
				CmdLin[CmdSet].set_RD(true);
				CmdLin[CmdSet].bCommands(Index).RD3Change(11); 
			}
        }
		public virtual string GetCmdIcon2(int CmdSet,int Index) { return CmdLin[CmdSet].bCommands(Index).Image; }
		public virtual void SetCmdVisible2(int CmdSet,int Index,bool Visible) { CmdLin[CmdSet].bCommands(Index).set_bVisible(MainFrm.ActiveFormIdx(),Visible); }
		public virtual bool GetCmdVisible2(int CmdSet,int Index) { return CmdLin[CmdSet].bCommands(Index).bVisible(MainFrm.ActiveFormIdx()); }
		public virtual void SetCmdEnabled2(int CmdSet,int Index,bool Enabled) { CmdLin[CmdSet].bCommands(Index).set_bEnabled(MainFrm.ActiveFormIdx(),Enabled);  }
		public virtual bool GetCmdEnabled2(int CmdSet,int Index) { return CmdLin[CmdSet].bCommands(Index).bEnabled(MainFrm.ActiveFormIdx());  }
		public virtual void SetCmdClassName2(int CmdSet, int Index, string className) { CmdLin[CmdSet].bCommands(Index).set_ClassName(className); }
		public virtual string GetCmdClassName2(int CmdSet, int Index) { return CmdLin[CmdSet].bCommands(Index).ClassName(); }
		public virtual void SetCmdCode2(int CmdSet,int Index,string Code) 
		{
			if(CmdLin[CmdSet].bCommands(Index).CmdCode==null || CmdLin[CmdSet].bCommands(Index).CmdCode.Equals(Code) ==false)
				CmdLin[CmdSet].bCommands(Index).CmdCode = Code;
		}
		public virtual string GetCmdCode2(int CmdSet,int Index) { return CmdLin[CmdSet].bCommands(Index).CmdCode; }

		/// <summary>
		/// Returns the number of children of the command at that CmdLin slot.
		/// </summary>
		public virtual int GetCommandsCount2(int CmdSet) { return CmdLin[CmdSet].uCommands(); }

		/// <summary>
		/// Same as the six-argument form with no explicit form.
		/// </summary>
		public virtual void OpenPopup(int CmdSet,int Direction,int PanelIdx,int PanelFldIdx,int RowNum) {
			OpenPopup(CmdSet,Direction,PanelIdx,PanelFldIdx,RowNum,null);
		}
		
		public virtual void OpenPopup(int CmdSet,int Direction,int PanelIdx,int PanelFldIdx,int RowNum, object Frm) {
            // Uses the active form unless Frm is a WebForm; when no form is found, nothing is
            // shown.
            WebForm form = MainFrm.ActiveForm();

            // if data is provided use that form
            if(Frm !=null && Frm is WebForm)
                form = (WebForm) Frm;

            // safety test
            if(form != null)
            {
			// A field target is written as "F<panel>C<field>R<row>", e.g. panel 2, field 5, row 3
			// gives "F2C5R3", which ShowPopup later converts.
			if(PanelIdx >= 0 && PanelFldIdx >= 0)
				ShowPopup(CmdSet,"F" + PanelIdx + "C" + PanelFldIdx + "R" + RowNum,form.FormIdx,Direction);
			else
				ShowPopup(CmdSet,null,form.FormIdx,Direction);
            }
        }

		/// <summary>
		/// Uses form index -1, so FireOnOpenPopup falls back to the active form, and direction 1.
		/// </summary>
		public virtual void ShowPopup(int CmdSet,string ObjID)
        {
			ShowPopup(CmdSet,ObjID,-1,1);
        }
		
		/// <summary>
		/// Same as the four-argument form with direction 1.
		/// </summary>
		public virtual void ShowPopup(int CmdSet,string ObjID,int FormIdx)
        {
			ShowPopup(CmdSet,ObjID,FormIdx,1);
        }

		/// <summary>
		/// With no ObjID the active element of the found form is used, or an empty string. The
		/// OnOpenPopup handler may change the direction or cancel the popup.
		/// </summary>
		public virtual void ShowPopup(int CmdSet,string ObjID,int FormIdx,int Direction)
		{
		    WebForm form;
            // With no ObjID, e.g. ObjID null and FormIdx 0, the active form's ActiveElement is
            // used; with no form at all the empty string is used, and it then matches none of the
            // prefixes below.
            if(ObjID==null)
            {
                // find the isActive form
                if(FormIdx > 0)
                    form = MainFrm.GetFormByIndex(FormIdx, MainFrm.GetLiveForms());
                else
                    form = MainFrm.ActiveForm();

                if(form !=null)
                    ObjID = form.ActiveElement;
                else
                    ObjID="";
            }

			IDVariant Cancel = new IDVariant((long)0);
			IDVariant Direct = new IDVariant((long)Direction);
			// The handler may change Direct or set Cancel; only the changed direction is used
			// after this.
			FireOnOpenPopup(CmdSet,FormIdx,Direct,Cancel);

			if(Cancel.isFalse())
			{
				// Stores the untranslated target, e.g. "4:F2C5R3:7|1" for set 4, field target
				// F2C5R3, form 7 and direction 1.
				MainFrm.MenuIdx = CmdSet + ":" + ObjID + ":" + FormIdx + "|" + Direct.intValue();

				// The form attribute holds the FormIdx as passed, so -1 gives "frm:-1".
				RD3Event ev = MainFrm.RD3AddEvent("popup",CmdSets[CmdSet].GetRD3Ident());
                ev.SetAttribute("dir",Direct.ToString());
                ev.SetAttribute("form","frm:" + FormIdx);
				string foCt="";
				// "M<n>" names a CmdLin entry and becomes that command's RD3 identifier, with type
				// "menu".
				if(ObjID.StartsWith("M"))
				{
                    int menuIdx = int.Parse(ObjID.Substring(1));
					ObjID = CmdLin[menuIdx].GetRD3Ident();
					foCt = "menu";
				}
				if(ObjID.StartsWith("F"))
				{
					// A "B" marks a box: e.g. "F2B1" with FormIdx 7 becomes "box:B1:2:7", keeping
					// the text from B onward and the frame number between F and B.
					int ind = ObjID.IndexOf('B');
					if(ind > -1)
					{
						foCt = "box";
						ObjID="box:" + ObjID.Substring(ind) + ":" + ObjID.Substring(1,ind-1)+ ":" + FormIdx;
					}
					ind = ObjID.IndexOf('C');
					if(ind > -1)
					{
						// Field targets need a numeric row after "R"; if it does not parse, ObjID
						// is left as it was.
						int ri = ObjID.IndexOf('R');
						int editrow = 0;
						bool canConv = int.TryParse(ObjID.Substring(ri+1),out editrow);
						if(canConv)
						{
							foCt = "fld";
							// E.g. "F2C5R3" with FormIdx 7 becomes "fld:5:2:7", i.e. field, frame,
							// form.
							ObjID="fld:" + ObjID.Substring(ind+1,ri - ind -1)+ ":" + ObjID.Substring(1,ind-1)+ ":" + FormIdx;
							// If that field is found and belongs to a panel, the target becomes a
							// value cell with a 1-based row, e.g. "val:4:<field index>:<frame
							// index>:7" for row 3.
							PField fie = MainFrm.RD3FindField(ObjID);
							if(fie !=null && fie.IdxPanel >=0)
							{
								foCt="val";
								ObjID="val:" + (editrow+1) + ":" + fie.Index + ":" + fie.Parent.FrIndex +  ":" + fie.Parent.Parent.FormIdx;
							}
						}
					}
				}
				// "A" targets are converted to "fld:" without a row check; the text between C and
				// R is the field and the text between A and C the frame.
				if(ObjID.StartsWith("A"))
				{
					int ind = ObjID.IndexOf('C');
					if(ind > -1)
					{
						int ri = ObjID.IndexOf('R');
						foCt = "fld";
						ObjID="fld:" + ObjID.Substring(ind+1,ri - ind -1)+ ":" + ObjID.Substring(1,ind-1)+ ":" + FormIdx;
					}
				}
				// objtype stays empty when no prefix matched.
				ev.SetAttribute("objid",ObjID);
                ev.SetAttribute("objtype",foCt);
			}
		}

        /// <summary>
        /// Same as the four-argument owner form with direction 1.
        /// </summary>
        public virtual void ShowPopup(int CmdSet, string ObjID, object Owner)
		{
			ShowPopup(CmdSet, ObjID, Owner, 1);
		}

		public virtual void ShowPopup(int CmdSet, string ObjID, object Owner, int Direction)
		{
			IDVariant Cancel = new IDVariant((long)0);
			IDVariant Direct = new IDVariant((long)Direction);
			// Owners that are not WebForm map to form index 0, which makes FireOnOpenPopup use the
			// active form for form-owned sets.
			int FormIdx = Owner is WebForm ? ((WebForm) Owner).FormIdx : 0;
			FireOnOpenPopup(CmdSet,FormIdx,Direct,Cancel);

			if(Cancel.isFalse())
			{
				RD3Event ev = MainFrm.RD3AddEvent("popup", CmdSets[CmdSet].GetRD3Ident());
				ev.SetAttribute("dir", Direct.ToString());
				ev.SetAttribute("objid", ObjID);
			}
		}

		/// <summary>
		/// Opens the popup at a given position; the direction starts at 0 and the handler may
		/// change it before it is sent.
		/// </summary>
		public virtual void ShowPopupXY(int CmdSet, object Owner, int xpos, int ypos)
		{
			IDVariant Cancel = new IDVariant((long)0);
			IDVariant selectDOT = new IDVariant((long)0);
			int FormIdx = Owner is WebForm ? ((WebForm) Owner).FormIdx : 0;
			FireOnOpenPopup(CmdSet,FormIdx,selectDOT,Cancel);

			if(Cancel.isFalse())
			{
				RD3Event ev = MainFrm.RD3AddEvent("popup", CmdSets[CmdSet].GetRD3Ident());
				ev.SetAttribute("dir", selectDOT.ToString());
				ev.SetAttribute("xpos", xpos.ToString());
				ev.SetAttribute("ypos", ypos.ToString());
			}
		}

		/// <summary>
		/// Main-form sets (IdxForm 0) always raise the main form's handler; form-owned sets use the
		/// form FormIdx among live forms, or the active form when FormIdx is 0 or less.
		/// </summary>
		public virtual void FireOnOpenPopup(int CmdSet,int FormIdx,IDVariant Direction,IDVariant Cancel) 
		{
			WebForm form;
			if(CmdSets[CmdSet].IdxForm == 0)
            {
				MainFrm.DTTObj.AddMsg(3,CmdSets[CmdSet].iGuid,187,"CmdHandler.FireOnOpenPopup","MainFrm: Fire CmdSet " + CmdSets[CmdSet].Code + ".OnOpenPopup Event");
				MainFrm.OnOpenPopup(CmdSets[CmdSet],Direction,Cancel);
            }
            else
			{
				// find the isActive form
				if(FormIdx > 0)
					form = MainFrm.GetFormByIndex(FormIdx,MainFrm.GetLiveForms());
				else
					form = MainFrm.ActiveForm();

				// If no form is found, no handler runs and Cancel keeps the value it had, 0 when
				// it comes from the ShowPopup methods.
				if(form != null)
				{
					MainFrm.DTTObj.AddMsg(3,CmdSets[CmdSet].iGuid,187,"CmdHandler.FireOnOpenPopup","Form " + form.Caption() +": Fire CmdSet " + CmdSets[CmdSet].Code + ".OnOpenPopup Event");
					form.OnOpenPopup(CmdSets[CmdSet],Direction,Cancel);
				}
			}
		}
        
		/// <summary>
		/// Acts only when the item is still collapsed, i.e. about to open, and its Level is within
		/// MenuAutoCollapse; e.g. with MenuAutoCollapse 2, opening a level-2 item closes every
		/// expanded branch except its ancestors.
		/// </summary>
		public virtual void AutoCollapse(ACommand CmdSet) 
		{
			if (!CmdSet.Expanded && CmdSet.Level <= MainFrm.MenuAutoCollapse) 
			{
				// Holds the chain of ancestors, which must stay open so the opened item stays
				// reachable.
				ArrayList doNotCollapse = new ArrayList();
				ACommand current = CmdSet.Parent;

				while (current!=null)
				{
					doNotCollapse.Add(current);
					current = current.Parent;
				}

				// Starting from every set covers every expanded branch in the tree.
				for (int i=1;i < CmdSets.Length; i++) 
				{
					if (CmdSets[i]!=null)
						CollapseButThose(CmdSets[i],doNotCollapse);
				}
			}
		}

		/// <summary>
		/// Recursion goes down only through ancestors on the protected list; any other expanded
		/// item is closed as a whole and its children are not visited.
		/// </summary>
		public virtual void CollapseButThose(ACommand CmdSet, ArrayList DoNotCollapse)
		{
			if (CmdSet.Expanded)
			{
				if (!DoNotCollapse.Contains(CmdSet))
					CmdSet.Expand();
				else
				{
					for (int i=0;i<CmdSet.iCommands.Length;i++)
						CollapseButThose(CmdSet.iCommands[i],DoNotCollapse);
				}
			}
		}

        /// <summary>
        /// Returns the first command whose CmdCode matches, or null; command sets are not searched.
        /// </summary>
        public ACommand GetCommandByCode(string Code)
        {
			for(int i=1;i < CmdLin.Length;i++)
				if (CmdLin[i] != null && CmdLin[i].CmdCode != null && CmdLin[i].CmdCode.Equals(Code))
					return CmdLin[i];

			return null;
		}

        /// <summary>
        /// Gives a form copy its own command sets and returns the offset to add to a base set index
        /// to reach its copy, or 0 when the base form has no sets.
        /// </summary>
        public virtual int OpenMultipleFormCS(int formidx, ArrayList cmdlist)
        {
            // The low 16 bits of formidx give the base form, e.g. 0x20005 gives 5; the full value
            // identifies the copy.
            int actidx = formidx & 0xFFFF, bg = 0, cont = 0, i, j;
            for(i=1;i < CmdSets.Length;i++)
                if(CmdSets[i]!=null && CmdSets[i].IdxForm == actidx)
                {
                    // bg is the first set of the base form and cont the number of its sets; the
                    // copy loop below takes cont sets in a row from bg onward.
                    if(bg==0)
                        bg = i;
                    cont++;
                }

            if(cont==0)
                return 0;

            // If the copy already has sets, the offset to its first one is returned and nothing is
            // copied again.
            for(i=1;i < CmdSets.Length;i++)
                if(CmdSets[i]!=null && CmdSets[i].IdxForm == formidx)
                    return i - bg;

			// A 0 result means no place was returned, so cont new slots are added at the end; e.g.
			// bg 10, cont 3 and Length 20 put the copies at 20..22 and return 10.
			int to = Glb.GetObjects(CmdSets,cont,FilledTo[0]);
            if(to==0)
            {
				to = CmdSets.Length;
				Array.Resize(ref CmdSets, to + cont);
			}
            for(j=cont-1;j>=0;j--)
            {
				CmdSets[to+j] = new ACommand();
				// Each copy is built from the base set at the same relative position, with cmdlist
				// and the copy's formidx passed on.
				CmdSets[to+j].CopyFrom(CmdSets[bg+j],cmdlist,formidx);
				CmdSets[to+j].Index = (to+j);
            }
            return to-bg;

        }

        /// <summary>
        /// Places the commands of cmdlist for a form copy and returns the offset from the first
        /// base-form command to the first placed one.
        /// </summary>
        public virtual int OpenMultipleFormCL(int formidx, ArrayList cmdlist)
        {
            int actidx = formidx & 0xFFFF, bg = 0, cont = cmdlist.Count, to, i;
			bool ok; ACommand j;
			// A command belongs to a form when it or any ancestor has that IdxForm; bg is the
			// first CmdLin slot belonging to the base form, or 0 if none does.
			for(i=1;i < CmdLin.Length;i++)
            {
				ok = false;
				for(j=CmdLin[i];j!=null;j=j.Parent)
					if(j.IdxForm == actidx)
                    {
						ok=true;
                        break;
                    }
				if(ok)
                {
					bg = i;
					break;
                }
            }
			// If the copy already has commands, the offset to its first one is returned and
			// nothing is placed.
			for(i=1;i < CmdLin.Length;i++)
            {
				ok = false;
				for(j=CmdLin[i];j!=null;j=j.Parent)
					if(j.IdxForm ==	formidx)
                    {
						ok=true;
                        break;
                    }
				if(ok)
					return i - bg;
            }
            if(cont==0)
                return 0;

			// A 0 result means no place was returned, so cmdlist.Count slots are added at the end.
			to = Glb.GetObjects(CmdLin,cont,FilledTo[1]);
			if(to==0)
            {
				to = CmdLin.Length;
				Array.Resize(ref CmdLin, to + cont);
			}
            i=0;
            // Commands are placed in list order and their Index is renumbered to their new slot.
            foreach(ACommand k in cmdlist)
            {
                CmdLin[to+i] = k;
                k.Index = (to+i);
                i++;
            }
            return to-bg;
        }

        /// <summary>
        /// Empties the slots of every command whose ancestor chain reaches formidx and of every set
        /// with that IdxForm; the arrays keep their length, which is why other loops skip null
        /// slots.
        /// </summary>
        public virtual void CloseMultipleForm(int formidx)
        {
            int i;
            for(i=1;i<CmdLin.Length;i++)
				if(CmdLin[i]!=null)
                {
					bool ok = false;
					ACommand j;
					for(j=CmdLin[i];j!=null;j=j.Parent)
						if(j.IdxForm == formidx)
                        {
							ok=true;
                            break;
                        }
					if(ok)
						CmdLin[i]=null;
                }
            for(i=1;i<CmdSets.Length;i++)
				if(CmdSets[i]!=null && CmdSets[i].IdxForm==formidx)
					CmdSets[i]=null;
        }

		// RD3 interface methods
		public string GetRD3Ident() { return GetRD3Name(); }
		/// <summary>
		/// Fixed identifier "cmh" used as the handler's element name, id and parent id.
		/// </summary>
		private string GetRD3Name() { return "cmh"; }
		internal void RD3Change(int idx) { RD3Change(idx, true); }
		/// <summary>
		/// idx must be a valid bit of RD3PropChg, which only has index 0.
		/// </summary>
		internal void RD3Change(int idx, bool value) { RD3PropChg[idx] = value; RD3Changed = true; }

		/// <summary>
		/// Builds the handler node for the RD3 XML update: a full "cmh" element when fulltree is
		/// true, otherwise an "ins" node if any set is new or a "chg" node if only handler
		/// properties changed; returns true when anything changed.
		/// </summary>
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree, int formidx)
		{
			XMLNode t = null;
			if(fulltree)
				t = pnode.AddNewElement(GetRD3Ident());
			else
				for(int i=0;i < CmdSets.Length;i++)
					if (CmdSets[i] != null && CmdSets[i].RD3NewObj)
					{
						// New sets are written in full under the "ins" node with parid "cmh"; the
						// break keeps it to one node however many sets are new.
						t = pnode.AddNewElement("ins");
						t.SetAttribute("parid", GetRD3Name());
						break;
					}

			if(t == null && RD3Changed)
				t = pnode.AddNewElement("chg");

			if(t!=null)
				t.SetAttribute("id", GetRD3Ident());

			// final flag
			bool retval = RD3Changed; 

			// properties changed
			if(fulltree || RD3Changed)
			{
				// In a full tree every property is passed with nodef set, so defaults can be left
				// out; afterwards all change flags are cleared.
				for(int i=0;i < RD3PropChg.Length;i++)
					if(RD3PropChg[i] || fulltree) SetRD3Property(i, t, fulltree);

				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}

			if(fulltree)
			{
				// The default values of clk and sma are not written.
				if(ClickEventDef!=7)
					t.SetAttribute("clk", ClickEventDef.ToString());

                if(SuppressMenuAnimationDef != null)
                    t.SetAttribute("sma", SuppressMenuAnimationDef);
			}

			// render foreach
			XMLNode ptmp = fulltree ? t : pnode;
			// In a full tree children go under the "cmh" node, otherwise each set writes its own
			// differences straight under pnode; formidx of 0 or less takes sets of every form.
			for(int i=CmdSets.Length-1;i>=1;i--)
                if (CmdSets[i] != null)
                {
                    ACommand cs = CmdSets[i];

					// Trace types: 8 for menus, 9 for main toolbars, and 11 for caption toolbars,
					// which are traced only when their form is active or docked.
					if(formidx <= 0 || cs.IdxForm == formidx)
					{
						// DTT trace
						// menu to render?
						if(cs.IsMenu)
                    		DTTTrace(MainFrm,i,8);
						else
							// toolbar to render?
							if(cs.IsToolbar && cs.ToolCont == -1)
                    			DTTTrace(MainFrm,i,9);
							else
							// toolbar in caption to render?
							if(cs.IsToolbar) {
								bool isInActiveForm = false;
								if (MainFrm.ActiveForm() != null && cs.IdxForm == MainFrm.ActiveForm().FormIdx) {
									isInActiveForm = true;
								}
								foreach(WebForm formTmp in MainFrm.StackForm)
									if(formTmp.Docked && formTmp.FormIdx == cs.IdxForm) {
										isInActiveForm = true;
										break;
									}
								if (isInActiveForm) {
									DTTTrace(MainFrm,i,11);
								}
							}

						// render only the differences...but if it's new then render all
						if (cs.RD3NewObj)
	                    {
	                        // A new set is written in full under t, then its new flag is cleared
	                        // so the next pass sends only its differences.
	                        cs.RD3RenderDifferences(t, true);
	                        cs.RD3NewObj = false;
	                    }
	                    else
	                        retval |= cs.RD3RenderDifferences(ptmp, fulltree); 
					}
                }

			// The handler's "ins" or "chg" node is moved to the end of pnode, after the nodes the
			// sets just appended.
			if(!fulltree && t!=null)
			{
				pnode.RemoveNode(t);
				pnode.GetNode().AppendChild(t.GetNode());
			}

			return retval;
		}

		// RD3 RENDERING - SUPPORT METHODS
		public void SetRD3Property(int idx, XMLNode t, bool nodef)
        {
            // Only property 0 exists: "sup" is written as "1" or "0", but a full tree leaves it
            // out when the menu is not suppressed.
            int adj=idx;
            switch(adj)
            {
                case 0:
					if(!iSuppressMenu && nodef) return;
					t.SetAttribute("sup",iSuppressMenu ? "1" : "0");
                    break;
            }
        }

		// Generic drag
		public void GenericDrag(XMLNode node, ACommand dragcmd, object dropObj)
		{
			// j is the dragged command's position among its parent's children, or -1 if the parent
			// does not list it.
			int j = -1;
			ACommand cmd = dragcmd.Parent; 
			for(int i=0;i<cmd.uCommands();i++)
				if(cmd.bCommands(i).Index == dragcmd.Index)
				{
					j = i;
					break;
				}

			// rs is filled by the OnCmdSetGeneralDrag handler and passed to the drop target as the
			// drag information.
			IDVariant rs = new IDVariant();
			if(dragcmd.Parent.IdxForm == 0)
            {
				MainFrm.DTTObj.AddMsg(3,dragcmd.Parent.iGuid,188,"CmdHandler.GenericDrag","MainFrm: Fire CmdSet " + dragcmd.Parent.Code + ".OnGenericDrag Event");
				MainFrm.OnCmdSetGeneralDrag(dragcmd.Parent,rs,new IDVariant((long)dragcmd.Index),new IDVariant((long)j));
            }
            else
			{
				WebForm form = MainFrm.GetFormByIndex(dragcmd.Parent.IdxForm,MainFrm.GetLiveForms());
				if(form != null)
				{
					MainFrm.DTTObj.AddMsg(3,dragcmd.Parent.iGuid,188,"CmdHandler.GenericDrag","Form " + form.Caption() + ": Fire CmdSet " + dragcmd.Parent.Code + ".GenericDrag Event");
					form.OnCmdSetGeneralDrag(dragcmd.Parent,rs,new IDVariant((long)dragcmd.Index),new IDVariant((long)j));
				}
			}

			if(dropObj is WebFrame)
			{
				WebFrame fs = (WebFrame)dropObj;
				string oid = node.GetAttribute("oid");
				// For an "oid" beginning with "tab" on a frame inside a tabbed container, the drop
				// goes to the tab view frame's OTabView content instead of to the frame itself.
				if(oid.StartsWith("tab") && fs.Parent !=null && fs.FrIndex > -1 && fs.Parent.Frames[fs.FrIndex].InTabbed && fs.Parent.Frames[fs.Parent.Frames[fs.FrIndex].TabIdx]!=null)
				{
					OTabView ot = (OTabView)(fs.Parent.Frames[fs.Parent.Frames[fs.FrIndex].TabIdx]).Content;
					ot.GenericDrop(node,rs);
				}
				else {
					fs.GenericDrop(node,rs);
				}
			}

			// Dropping onto a command raises that command set's drop handler.
			if(dropObj is ACommand)
			{
				GenericDrop((ACommand)dropObj,rs);
			}

		}

		/// <summary>
		/// Raises OnCmdSetGeneralDrop on the main form or on the set's owning live form, passing
		/// the drag information and the command's Index and position; no form found means no
		/// handler runs.
		/// </summary>
		public void GenericDrop(ACommand dropcmd, IDVariant draginfo)
		{
			int j = -1;
			ACommand cmd = dropcmd.Parent; 
			for(int i=0;i<cmd.uCommands();i++)
				if(cmd.bCommands(i).Index == dropcmd.Index)
				{
					j = i;
					break;
				}

			if(dropcmd.Parent.IdxForm == 0)
            {
				MainFrm.DTTObj.SetRequestName("Generic Drop","CmdSet" + dropcmd.Parent.Code + " Generic Drop",50);
				MainFrm.DTTObj.AddMsg(3,dropcmd.Parent.iGuid,188,"Acommand.GenericDrop","MainFrm: Fire CmdSet " + dropcmd.Parent.Code + ".OnGenericDrop Event");
                MainFrm.OnCmdSetGeneralDrop(dropcmd.Parent,draginfo,new IDVariant((long)dropcmd.Index),new IDVariant((long)j));
            }
            else
            {
                // find the isActive form
				WebForm form = MainFrm.GetFormByIndex(dropcmd.Parent.IdxForm,MainFrm.GetLiveForms());
				if(form != null)
				{
					MainFrm.DTTObj.SetRequestName("Generic Drop","CmdSet" + dropcmd.Parent.Code + " Generic Drop",50);
					MainFrm.DTTObj.AddMsg(3,dropcmd.Parent.iGuid,188,"CmdHandler.GenericDrop","Form " + form.Caption()+ ": Fire CmdSet " + dropcmd.Parent.Code + ".OnGenericDrop Event");
                	form.OnCmdSetGeneralDrop(dropcmd.Parent,draginfo,new IDVariant((long)dropcmd.Index),new IDVariant((long)j));
				}
			}
		}

		/// <summary>
		/// Returns the sets owned by the given form; an index of 0 returns the main-form sets.
		/// </summary>
		public IDArray GetCommandSets(int FrmIndex)
		{
			IDArray arra = new IDArray();

			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].IdxForm == FrmIndex)
					arra.add_Object(CmdSets[i]);
			
			return arra;
		}

		/// <summary>
		/// Sets are searched before commands, so a set wins when both share a Code; unlike the set
		/// search, the command search does not skip null Code values.
		/// </summary>
		public ACommand GetCommandByDBCode(string Code)
		{
			// first find a comm set
			for(int i=1;i < CmdSets.Length;i++)
				if (CmdSets[i] != null && CmdSets[i].Code != null && CmdSets[i].Code.Equals(Code))
					return CmdSets[i];
				
			// now search a command
			for(int i=1;i < CmdLin.Length;i++)
				if (CmdLin[i] != null && CmdLin[i].Code.Equals(Code))
					return CmdLin[i];

			return null;
		}

		// GenericCmd commands
		public bool GenericCmdExpanded(ACommand cmd)
		{
			// does the command have sub items?
			if (cmd.uCommands()==0)
				return false;
            
			// if first level is a command set, otherwise a command
			if (cmd.Level==1)
				return CmdSetExpanded(cmd.Index);
			return CmdExpanded(cmd.Index);
		}
		/// <summary>
		/// Level-1 items are command sets whose Index is a CmdSets slot, deeper items are commands
		/// whose Index is a CmdLin slot, so the level picks the array; leaf items are ignored, and
		/// GenericCmdExpanded reports false for them.
		/// </summary>
		public void set_GenericCmdExpanded(ACommand cmd, bool Expanded)
		{
			if (cmd.uCommands()==0)
				return;
			if (cmd.Level==1)
				set_CmdSetExpanded(cmd.Index,Expanded);
			else
				set_CmdExpanded(cmd.Index,Expanded);
		}

		// GenericCmd commands
		public void CommandClick(ACommand Cmd)
		  {
		    // Items with sub-items are not clicked, since a click on them is an expand or
		    // collapse.
		    if (Cmd.uCommands()>0) 
				return;
		    CmdClick(Cmd.Index);
		  }

		public int AppendCommand(int CmdSet, ACommand Cmd, bool MainCmdSet)
		{
			// MainCmdSet picks whether CmdSet is read as a CmdSets slot or as a CmdLin slot for
			// the parent.
			ACommand cSet = (MainCmdSet ? CmdSets[CmdSet] : CmdLin[CmdSet]);

			return AppendCommand(cSet, Cmd);
		}

		public int AppendCommand(ACommand cSet, ACommand Cmd)
		{
			// Grows CmdLin by one and uses the last slot; Math.Max keeps slot 0 unused, e.g.
			// Length 0 grows to 2 with the command at 1, while Length 5 grows to 6 with it at 5.
			Array.Resize(ref CmdLin, (Math.Max(CmdLin.Length, 1)) + 1);
			CmdLin[CmdLin.Length - 1] = Cmd;
			Array.Resize(ref cSet.iCommands, cSet.iCommands.Length + 1);
			cSet.AddCommand(Cmd);

			// Marks the command as new so its next RD3 render sends it in full.
			Cmd.RD3NewObj = true;

			// The command takes its position from the parent: one level deeper, the same form, and
			// the same menu and toolbar kind.
			Cmd.Parent = cSet;
			Cmd.Index = CmdLin.Length - 1;
			Cmd.Level = cSet.Level + 1;
			Cmd.IdxForm = cSet.IdxForm;
			Cmd.IsMenu = cSet.IsMenu;
            Cmd.IsToolbar = cSet.IsToolbar;
            // command is managed with LWI
            int actfm = ((cSet.iAllowPWA || Cmd.IdxForm != 0) ? MainFrm.ActiveFormIdx() : 0);
			// Items of a form or of a set that allows PWA store their initial status at the active
			// form; other items use index 0.
			Cmd.InitStatus(Cmd.bEnabled(actfm), Cmd.bVisible(actfm), Cmd.bChecked(actfm));

			return Cmd.Index;
		}

		public int AppendCmdSet(ACommand CmdSet)
		{
			// Like AppendCommand, the array grows by one and slot 0 stays empty; the set's Index
			// equals its slot and its Level is always 1.
			Array.Resize(ref CmdSets, (Math.Max(CmdSets.Length, 1)) + 1);
			CmdSets[CmdSets.Length - 1] = CmdSet;

			CmdSet.RD3NewObj = true;

			CmdSet.IsCmdSet = true;
			CmdSet.Index = CmdSets.Length - 1;
			CmdSet.Level = 1;
			// if it's a toolbar in caption ... set the frame index
			if (CmdSet.IdxForm > 0)
				CmdSet.ToolCont = 0;
			// command is managed with LWI
			int actfm = (CmdSet.iAllowPWA || CmdSet.IdxForm != 0) ? MainFrm.ActiveFormIdx() : 0;
			// Checked starts false for a set; enabled and visible are read at the same form index
			// rule as AppendCommand.
			CmdSet.InitStatus(CmdSet.bEnabled(actfm),CmdSet.bVisible(actfm),false);

			return CmdSet.Index;
		}
	}
}
