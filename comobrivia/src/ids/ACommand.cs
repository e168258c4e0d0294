/*
 * Represents a tree of commands (menus, toolbars, button bars, popups and caption toolbars) and
 * writes them out either as HTML or as RD3 XML. Each node knows its Parent and its child array
 * iCommands. Whether a node is enabled or visible for a form index comes from that node's own
 * per-form flag arrays combined with its ancestors' answers. The setters change a value only when
 * it differs. When it does, they set iRD and a bit in RD3PropChg, so RD() can report pending
 * changes and RD3RenderDifferences can send only the changed properties before clearing the bits.
 * A tree is built with SetNumCommands followed by AddCommand calls, or cloned for a form with
 * CopyFrom.
 */
namespace com.obrivia.ids {
    using System;
    using System.Collections;
    using System.Web.Services.Protocols;
    using System.Web.UI.WebControls;
    using System.Xml.Serialization;
    [Serializable]
    public sealed class ACommand
    {
        /// <summary>
        /// When false, these override the per-form flag arrays: bEnabled or bVisible then returns
        /// false for every form, and RD3 cases 13 and 14 send "0".
        /// </summary>
        public bool RoleEnabled = true;
        public bool RoleVisible = true;
        public System.String Caption = "";
        public System.String ToolTip = "";
        /// <summary>
        /// A form index of 0 means the node is not tied to a form. When iAllowPWA is off, a value
        /// from 1 to 65535 hides the node on every other form. InitStatus also branches on 0 to
        /// reset every flag slot.
        /// </summary>
        public System.Int32 IdxForm = 0;
        public System.String iGuid;
        /// <summary>
        /// Null marks a root. Enabled and visible checks walk up through this link, and the menu
        /// URL argument uses the prefix "S" for a root and "M" for any other node.
        /// </summary>
        public ACommand Parent = null;
        /// <summary>
        /// Forms the HTML ids, names and URL arguments as "M" + Index, and the RD3 identifier. It
        /// is not necessarily the node's position in its parent's array; GetIndex computes that.
        /// </summary>
        public System.Int32 Index = 0;
        public System.Boolean Expanded = false;
        /// <summary>
        /// Level 1 gives RD3 tag "cms" and any other level "cmd". It also builds the menu CSS
        /// class, e.g. "SLev2" or "MLev2".
        /// </summary>
        public System.Int32 Level = 1;
        /// <summary>
        /// -1 is the default that SetRD3Property omits from a full-tree render.
        /// </summary>
        public System.Int32 ToolCont = -1;
        public System.String iBadge = "";
        public System.String iClassName = "";
        public System.String ToolContCode = null;
        public System.String CmdCode = null;
        public System.String Code = null;
        public System.Boolean IsCmdSet = false;
        public System.Boolean IsMenu = false;
        public System.Boolean IsToolbar = false;
        public System.Boolean ShowNames = false;
        public System.Boolean RequireConfirmation = false;
        public System.Boolean UseHilight = false;
        public System.String ToolName = null;
        public System.String Image = null;
        public System.String Accell = null;
        public System.Boolean FormList = false;
        public System.Int32 Width = 0;
        /// <summary>
        /// When greater than 0 and w.UseRD is on, rendering stores "M" + Index in slot FKNum of the
        /// client's CstFK array.
        /// </summary>
        public System.Int32 FKNum = 0;

        public void CopyFrom(ACommand src, ArrayList l, int FrmIndex)
        {
          // Deep-copies src and its whole subtree into this node, stamping every copy with
          // FrmIndex. This node keeps src.Parent, but each copied child is re-pointed at its new
          // parent. Every new child is appended to l before its own children are copied, so l
          // lists the copies in pre-order: for src children [A, null, B] the list holds A's copy,
          // then A's descendants, then B's copy, and slot 1 stays null. RD3 change state is not
          // copied.
          IdxForm = FrmIndex;
          RoleEnabled = src.RoleEnabled;
          RoleVisible = src.RoleVisible;
          Caption = src.Caption;
          ToolTip = src.ToolTip;
          iGuid = src.iGuid;
          Parent = src.Parent;
          Index = src.Index;
          Expanded = src.Expanded;
          Level = src.Level;
          ToolCont = src.ToolCont;
          ToolContCode = src.ToolContCode;
          CmdCode = src.CmdCode;
          Code = src.Code;
          IsCmdSet = src.IsCmdSet;
          IsMenu = src.IsMenu;
          IsToolbar = src.IsToolbar;
          ShowNames = src.ShowNames;
          RequireConfirmation = src.RequireConfirmation;
          UseHilight = src.UseHilight;
          ToolName = src.ToolName;
          Image = src.Image;
          Width = src.Width;
          FKNum = src.FKNum;
          iAllowPWA = src.iAllowPWA;
          // Cloning the flag arrays means later per-form changes on the copy leave src untouched.
          iEnabled = (System.Boolean[]) src.iEnabled.Clone();
          iVisible = (System.Boolean[]) src.iVisible.Clone();
          iChecked = (System.Boolean[]) src.iChecked.Clone();
          iCommands = new ACommand[src.iCommands.Length];
          for (int aIndex = 0; aIndex < src.iCommands.Length; aIndex++) {
            if (src.iCommands[aIndex] != null) {
              iCommands[aIndex] = new ACommand();
              l.Add(iCommands[aIndex]);
              iCommands[aIndex].CopyFrom(src.iCommands[aIndex], l, FrmIndex);
              // The recursive CopyFrom assigned src's child's Parent (that is, src). This line
              // re-points it at the new copy.
              iCommands[aIndex].Parent = this;
            }
          }

          CmdIter = src.CmdIter;
          ClickEventDef = src.ClickEventDef;
          ExpandEventDef = src.ExpandEventDef;
          ExpandAnimationDef = src.ExpandAnimationDef;
          PopupAnimationDef = src.PopupAnimationDef;
          iClassName = src.iClassName;
          Accell = src.Accell;
          FormList = src.FormList;
          iBadge = src.iBadge;
          CanDrag = src.CanDrag;
          CanDrop = src.CanDrop;
        }

        public bool RD() {
          // Depth-first check for pending changes: returns true as soon as this node or any
          // descendant has iRD set. It does not clear the flags; set_RD(false) does that.
          if (iRD) return true;
          for (int aIndex = 0; aIndex < iCommands.Length; aIndex++) {
            if (iCommands[aIndex].RD()) return true;
          }

          return false;
        }

        public void set_RD(bool b) {
          iRD = b;
        }

        /// <summary>
        /// Set to true by every setter that actually changes a value.
        /// </summary>
        internal bool iRD = false;
        /// <summary>
        /// These hold one slot by default, and slot 0 serves every form while iAllowPWA is false.
        /// set_AllowPWA resizes them to MAX_FORMS + 1 so each form index has its own slot.
        /// </summary>
        internal System.Boolean[] iEnabled = new System.Boolean[1];
        internal System.Boolean[] iVisible = new System.Boolean[1];
        internal System.Boolean[] iChecked = new System.Boolean[1];
        internal bool iAllowPWA = false;
        /// <summary>
        /// Sized by SetNumCommands and filled in order by AddCommand through CmdIter. Slots may
        /// stay null.
        /// </summary>
        internal ACommand[] iCommands = new ACommand[0];
        internal int CmdIter = 0;
        /// <summary>
        /// The defaults 15 and 1 are not written to RD3 output; only other values produce the "clk"
        /// and "exe" attributes.
        /// </summary>
        public int ClickEventDef = 15;
        public int ExpandEventDef = 1;
        /// <summary>
        /// One bit per SetRD3Property index, 0 through 25. RD3Change sets them, and
        /// RD3RenderDifferences clears them all after writing.
        /// </summary>
        private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(26);
        private bool RD3Changed = false;
        /// <summary>
        /// When set on a child, the parent's next RD3RenderDifferences writes that child as a full
        /// subtree inside a "chg" element and then clears the flag.
        /// </summary>
        internal bool RD3NewObj = false;
        public String ExpandAnimationDef = null;
        public String PopupAnimationDef = null;
        public bool CanDrag = false;
        public bool CanDrop = false;

        /// <summary>
        /// Counts slots, including any null ones.
        /// </summary>
        public int uCommands() { return iCommands.Length; }

        public ACommand bCommands(int i) { return iCommands[i]; }

        public bool bEnabled(int i)
        {
          // Enabled requires four things: visibility for form i, an enabled parent (a root counts
          // as enabled), RoleEnabled, and this node's own flag. Without iAllowPWA the flag always
          // comes from slot 0, so for i = 3 it reads iEnabled[0].
          bool ret;
          if (!bVisible(i)) ret = false;
          else if (Parent == null) ret = true;
          else ret = Parent.bEnabled(i);

          if (ret) {
            if (!RoleEnabled) ret = false;
            else ret = iEnabled[iAllowPWA ? i : 0];
          }
          return ret;
        }

        public void set_bEnabled(int i, bool b)
        {
          // With iAllowPWA off, any i writes slot 0. A change marks RD and records property 13
          // ("ena").
          if (iEnabled[iAllowPWA ? i : 0] != b)
          {
            iEnabled[iAllowPWA ? i : 0] = b;
            set_RD(true);
            RD3Change(13);
          }
        }

        public bool bVisible(int i)
        {
          // Own visibility comes first. Without iAllowPWA, a node with IdxForm = 2 asked about
          // form 5 is hidden, while IdxForm = 0 reads slot 0 for any form. A visible result then
          // also requires every ancestor to be visible.
          bool ret;
          if (!RoleVisible) ret = false;
          else if (iAllowPWA) ret = iVisible[i];
          else if ((IdxForm != i) && (IdxForm > 0) && (IdxForm < 65536)) ret = false;
          else ret = iVisible[0];

          if (ret) {
            if (Parent != null) 
              ret = Parent.bVisible(i);
          }
          return ret;
        }

        public void set_bVisible(int i, bool b)
        {
          if (iVisible[iAllowPWA ? i : 0] != b)
          {
            iVisible[iAllowPWA ? i : 0] = b;
            set_RD(true);
            RD3Change(14);
          }
        }

        /// <summary>
        /// Unlike enabled and visible, the checked state does not consult Parent or the role flags.
        /// </summary>
        public bool bChecked(int i) { return iChecked[iAllowPWA ? i : 0]; }

        public void set_bChecked(int i, bool b)
        {
          // Marks RD but sets no RD3 property bit; SetRD3Property has no case for the checked
          // state.
          if (iChecked[iAllowPWA ? i : 0] != b)
          {
            iChecked[iAllowPWA ? i : 0] = b;
            set_RD(true);
          }
        }

        public System.String bCaption() { return Caption; }

        public void set_bCaption(System.String bCaption)
        {
          // String inequality in C# compares contents, so setting an equal caption changes
          // nothing. A change records property 1 ("cap").
          if (Caption != bCaption)
          {
            Caption = bCaption;
            set_RD(true);
            RD3Change(1);
          }
        }

        public System.String bToolTip() { return ToolTip; }

        public void set_bToolTip(System.String bToolTip)
        {
          if (ToolTip != bToolTip)
          {
            ToolTip = bToolTip;
            set_RD(true);
            RD3Change(2);
          }
        }

        public System.String bImage() 
        {
          return Image;
        }
    
        public void set_bImage(System.String IconPath) 
        {
          // While Image is null this branch is taken for any argument, null included, so the call
          // always marks RD and property 11 ("img").
          if (Image == null || !Image.Equals(IconPath))
          {
            Image = IconPath;
            set_RD(true);
            RD3Change(11);
          }
        }

        public System.String bToolName()
        {
          return ToolName;
        }

        public void set_bToolName(System.String bToolName)
        {
          // A change records property 10 ("tnm").
          if (ToolName != bToolName)
          {
            this.ToolName = bToolName;
            this.set_RD(true);
            this.RD3Change(10);
          }
        }

        public void set_AllowPWA(WebEntryPoint w, bool b)
        {
          // Turning it on replaces all three arrays with MAX_FORMS + 1 slots set to false, which
          // drops earlier values; call InitStatus or the setters afterwards. Turning it off keeps
          // the arrays, and only slot 0 is read from then on.
          iAllowPWA = b;
          if (b)
          {
            iEnabled = new System.Boolean[w.ParamsObj().MAX_FORMS + 1];
            iVisible = new System.Boolean[w.ParamsObj().MAX_FORMS + 1];
            iChecked = new System.Boolean[w.ParamsObj().MAX_FORMS + 1];
          }
        }

    /// Implementation of menu tree.
    /// 
    public bool RenderMenu(int FormIdx, WebEntryPoint w, int c)
    {
      // Writes this node's menu row and returns true only when it wrote a non-separator row;
      // children's results are not included. c > 0 means the caller has already written items, so
      // a separator row goes first. Children are rendered with c = 0 only while this node is
      // expanded and enabled, and that recursion also runs for visible nodes whose IsMenu is
      // false.
      String imgcls;
      bool ret = false;
      String aClass;
      // With HtmlConstraints 1 the alignment is expressed as a CSS class; otherwise the align
      // attribute is used.
      String acss = (w.ParamsObj().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle");
      if (bVisible(FormIdx) ) {
        if (IsMenu) {
          // An empty caption makes the row a separator, which gets class MenuSep and no link.
          bool SeparatorOnly = (Caption.Length == 0);
          if (SeparatorOnly) {
            aClass = "MenuSep";
          } else {
            // For example, a Level 2 node with children gets "SLev2", and a Level 2 leaf gets
            // "MLev2".
            aClass = (iCommands.Length > 0) ? "S" : "M";
            aClass += "Lev" + Level;
          }

          if (c > 0) 
            w.WriteStr("<tr><td align=center class=MenuSep><img src=\"images/menusep.gif\" alt=\"\"></td></tr>");

          if (!w.ParamsObj().Theme.Equals("seattle")) {
            w.WriteStr("<tr><td class=" + aClass
              + "><div" + ((iCommands.Length > 0) ? "" : " id=\"M" + Index + "\"") +">");
            if (Expanded) {
              // The opened/closed marker is drawn only when the item has no image of its own.
              if (Image == null || (Image != null && Image.Length == 0)) 
                w.WriteStr("<img src=\"images/opened.gif\" alt=\"\">");
            } else if (iCommands.Length > 0) {
              if (Image == null || (Image != null && Image.Length == 0)) 
                w.WriteStr("<img src=\"images/closed.gif\" alt=\"\">");
            }
            if(SeparatorOnly) 
              w.WriteStr("&nbsp;");
            else {
              if(Image != null && Image.Length > 0) {
                w.WriteStr("<img "+ acss +" src=\"images/" + Image + "\" alt=\"\">");
              }
              if(bEnabled(FormIdx)) {
                // The link target encodes "S" + Index for a root and "M" + Index for any other
                // node. The tooltip gets the CmdCode appended in parentheses when one is set.
                w.WriteStr("<a " + ConfirmationEvent(w) + w.DTTObj.GetDTTID(iGuid) + "href=\"" + w.UrlForEnc(Glb.ITEM_MENU, ((Parent==null) ? "S" : "M") + Index)
                  + "\" title=\"" + Glb.HTMLEncode(ToolTip) + ((CmdCode!=null)?" ("+CmdCode+")":"") +"\"> " + Glb.HTMLEncode(this.Caption, false, true) + "</a>");
              } else {
                w.WriteStr("<span class=MenuDisabled> " + Glb.HTMLEncode(this.Caption, false, true) + "</span>");
              }
            }
            w.WriteStr("</div></td></tr>");
            if (!SeparatorOnly) ret = true;
          }
          // The "seattle" theme wraps each item in a small table. Its id and hover handlers are
          // built from Level and Index, e.g. Level 2 and Index 7 give "MLev27TBL", toggling class
          // "MLev2Sup" for a leaf.
          if (w.ParamsObj().Theme.Equals("seattle")) {
            w.WriteStr("<tr class=\"MenuTR\"><td>");
            if (!SeparatorOnly) {
              w.WriteStr("<div"+((iCommands.Length > 0) ? "" : " id=\"M"+Index+"\"")+">");
              w.WriteStr("<table id=MLev" + Level + Index + "TBL class=" + aClass
              + "Sup cellspacing=0 cellpadding=0 onmouseover=\"javascript:ObjHover('MLev" + Level + Index + "TBL', '" + aClass + "Sup', true);\" onmouseout=\"javascript:ObjHover('MLev" + Level + Index + "TBL', '" + aClass + "Sup', false);\">" +
              "<tr><td class=" + aClass + ">");
              if (Expanded) {
                if (Image == null || (Image != null && Image.Length == 0)) 
                  w.WriteStr("<img src=\"images/opened" + aClass.ToLower()  + ".gif\" alt=\"\" class=\"" + aClass + "ImgSX\" align=\"absmiddle\">&nbsp;");
              } else if (iCommands.Length > 0) {
                if (Image == null || (Image != null && Image.Length == 0)) 
                  w.WriteStr("<img src=\"images/closed" + aClass.ToLower()  + ".gif\" alt=\"\" class=\"" + aClass + "ImgSX\" align=\"absmiddle\">&nbsp;");
              } else {
                bool endndx = false; //indica se č l'ultima cella della gerarchia
                if(Parent != null) { // aggiungere per gestire stile 'last' su ultimo elemento dell'ultimo level
                  // The reference comparison with the parent's last array slot gives the final
                  // child the "end" image, e.g. "images/cmdmlev3end.gif" for aClass "MLev3".
                  if(Parent.iCommands[Parent.iCommands.Length-1] == this)
                    endndx = true;
                }
                if(endndx) {
                  w.WriteStr("<img src=\"images/cmd" + aClass.ToLower()  + "end.gif\" alt=\"\" class=\"" + aClass + "ImgSX\" align=\"absmiddle\">");
                } else {
                  w.WriteStr("<img src=\"images/cmd" + aClass.ToLower()  + ".gif\" alt=\"\" class=\"" + aClass + "ImgSX\" align=\"absmiddle\">");
                }
              }
              if(SeparatorOnly) 
                w.WriteStr("&nbsp;");
              else {
                if(Image != null && Image.Length > 0) {
                  w.WriteStr("<img "+ acss +" src=\"images/" + Image + "\" alt=\"\">&nbsp;");
                }
                if(bEnabled(FormIdx)) {
                  w.WriteStr("<a " + ConfirmationEvent(w) + w.DTTObj.GetDTTID(iGuid) + "href=\"" + w.UrlForEnc(Glb.ITEM_MENU, ((Parent==null) ? "S" : "M") + Index)
                    + "\" title=\"" + Glb.HTMLEncode(ToolTip) + ((CmdCode!=null)?" ("+CmdCode+")":"") +"\"> " + Glb.HTMLEncode(this.Caption, false, true) + "</a>");
                } else {
                  w.WriteStr("<span class=MenuDisabled> " + Glb.HTMLEncode(this.Caption, false, true) + "</span>");
                }
              }
              // The right-hand cell repeats the state image with the ImgDX class; here it is drawn
              // even when the item has its own image.
              w.WriteStr("</div></td><td class=" + aClass + ">");
              if(Expanded) {
                w.WriteStr("<img src=\"images/opened" + aClass.ToLower() + ".gif\" alt=\"\" class=\"" + aClass + "ImgDX\" align=\"absmiddle\">");
              } else if(iCommands.Length>0) {
                w.WriteStr("<img src=\"images/closed" + aClass.ToLower() + ".gif\" alt=\"\" class=\"" + aClass + "ImgDX\" align=\"absmiddle\">");
              } else {
                w.WriteStr("<img src=\"images/cmd" + aClass.ToLower() + ".gif\" alt=\"\" class=\"" + aClass + "ImgDX\" align=\"absmiddle\">");
              }
              w.WriteStr("</td></tr></table>");
            } else {
              // Separators in this theme become an empty div whose class is named after the level.
              w.WriteStr("<div class=\"MenuSepL" + Level + "\"></div>");
            }
            w.WriteStr("</td></tr>");
            if (!SeparatorOnly) ret = true;
          }
        }

        if (Expanded && bEnabled(FormIdx)) {
          for (int cIndex = 0; cIndex < iCommands.Length; cIndex++) {
            iCommands[cIndex].RenderMenu(FormIdx, w, 0);
          }
        }
      }
      return ret;
    }

    /// Implementation of standard toolbar.
    /// 
    public void RenderToolbar(int FormIdx, WebEntryPoint w) 
        {
          // Applies to visible nodes only. A root toolbar opens the outer table, each child
          // toolbar item becomes one cell, and children are rendered only while this node is
          // enabled. A root toolbar closes the table after its children.
          if (bVisible(FormIdx) )
          {
            if (IsToolbar)
        {
                if (Parent == null) {
                  w.WriteStr("<td><table class=Toolbar><tr>");
                } else {
                  w.WriteStr("<td id=\"M"+Index+"\">");
                  if (Caption.Length > 0) {
                    if (bEnabled(FormIdx)) {
                      // The statement assigning CstFK[FKNum] = "M" + Index is written straight to
                      // w.Out. When RDStatus is 2 it is written without the script wrapper and
                      // without the InitStdFK call.
                      if (w.UseRD && FKNum > 0) {
                        if(w.RDStatus != 2)
                          w.Out.Write("<script>if (!StdFKInit) InitStdFK();");
                        w.Out.Write("window.parent.frames['Main'].CstFK["+FKNum + "]='M" + Index+"';");
                        if(w.RDStatus != 2)
                          w.Out.Write("</script>");
                      }

                    w.WriteStr("<a " + ConfirmationEvent(w) + w.DTTObj.GetDTTID(iGuid) + " name=M"+Index+" href=\"" + w.UrlForEnc(Glb.ITEM_MENU, ((Parent==null) ? "S" : "M") + Index) + "\" title=\"" + Glb.HTMLEncode(ToolTip) + "\">");
                   
                    }
                    // The image is written even when disabled; the surrounding anchor is opened
                    // and closed only when enabled, so the two checks must stay in step.
                    w.WriteStr("<img src=\"images/" + Image + "\" alt=\"" + Glb.HTMLEncode(ToolTip) + "\">");
                    if (ShowNames) w.WriteStr ("<br>" + Glb.HTMLEncode(ToolName, false, true));
                    if (bEnabled(FormIdx)) 
                      w.WriteStr("</a>");
                  }
                  w.WriteStr("</td>");
        }
      }
            for (int cIndex = 0; cIndex < iCommands.Length; cIndex++) 
      {
              if (bEnabled(FormIdx)) 
               iCommands[cIndex].RenderToolbar(FormIdx, w);
      }
            if (IsToolbar && Parent == null)
              w.WriteStr("</tr></table></td>");
    }
        }

    /// Implementation of button bar toolbar.
    /// 
    public void RenderButtonBar (int FormIdx, WebEntryPoint w, bool Vert) 
    {
      // Renders only the direct children, with no recursion, as submit buttons named "M" + Index
      // in one table. If this node is disabled the table stays empty. Vert closes the row after
      // each visible child so the buttons stack.
      if (bVisible(FormIdx) ) {
        w.WriteStr("<table class=ButtonBar><tr>");
        if (bEnabled(FormIdx)) {
          for (int cIndex = 0; cIndex < iCommands.Length; cIndex++) {
            ACommand c = iCommands[cIndex];
            if (c.bVisible(FormIdx)) {
              w.WriteStr("<td>");
              if (c.Caption.Length > 0) {
                // The width is 110% of Width truncated to an int: 100 gives 110, and 95 gives 104.
                w.WriteStr("<input " + c.ConfirmationEvent(w) + w.DTTObj.GetDTTID(c.iGuid) + "type=\"submit\" class=BarBtn name=\"M" + c.Index + "\" value=\"" + Glb.HTMLEncode(c.Caption, false, true) + "\" title=\"" + Glb.HTMLEncode(c.ToolTip) + "\" style=\"width:" + ((int)(c.Width*1.1)) + "\"");
                if (!c.bEnabled(FormIdx)) 
                  w.WriteStr (" DISABLED");
                w.WriteStr (">");
              }
              w.WriteStr("</td>");
              if (Vert) 
                w.WriteStr("</tr><tr>");
            }
          }
        }
        w.WriteStr("</tr></table>");
      }
    }

    public void RenderPopup(WebEntryPoint w, int FormIdx) {
      String acss = (w.ParamsObj().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle");
      // When a form index is given, the URL data becomes "dock" if that form is the docked one and
      // is cleared otherwise. With FormIdx 0 the URL data is left as it was.
      if(FormIdx > 0) {
        WebForm wf = w.GetForm(FormIdx);
        if(wf != null && w.DockedForm() == wf) w.SetUrlData("dock");
        else w.SetUrlData("");
      }
        // Command sets write no row of their own, but their children are still visited by the loop
        // below. The loop runs even for a hidden node, and each child's bVisible already fails
        // through its hidden parent.
        if(!IsCmdSet && bVisible(FormIdx)) {
          w.WriteStr("<tr>");
          if(Caption.Length == 0) {
          w.WriteStr("<td class=PopupIcon>&nbsp;</td><td class=PopupSep>&nbsp;</td>");
      } else {
        w.WriteStr("<td class=PopupIcon>");
        if(Image != null && Image.Length > 0) {
            w.WriteStr("<img "+acss+" src=\"images/" + Image + "\" alt=\"\">");
        }

        w.WriteStr("</td><td class=PopupText " + w.DTTObj.GetDTTID(iGuid));
        if(bEnabled(FormIdx)) {
          w.WriteStr("onmouseover=\"this.className='PopupHover';\" onmouseout=\"this.className='PopupText';\" onclick=\"");

          // With RequireConfirmation, the navigation that follows runs only if the browser confirm
          // dialog returns true.
          if (RequireConfirmation) w.WriteStr(" if (window.confirm('" +
                                                             IDL.FormatMessage(w.RTCObj.GetConst("58BF840D-5DA5-4667-B34C-403F3BE24CA0", new IDVariant("|1: Confermi?"), true),
                                                             new IDVariant(Caption)) + "')) ");
          // RDStatus 2 posts back through parent.pb; any other status navigates the parent window
          // to the encoded menu URL.
          if (w.RDStatus == 2)
            w.WriteStr(" parent.pb('WCI=IWMenu&WCE=M" + Index + "');\">");
          else
            w.WriteStr(" parent.location.href = '" + w.UrlForEnc(Glb.ITEM_MENU, "M"+Index) + "';\">");
        } else {
          w.WriteStr(">");
        }
        w.WriteStr("<span");
        if(!bEnabled(FormIdx)) w.WriteStr(" class=PopupDisabled");
        w.WriteStr(" title=\"" + Glb.HTMLEncode(ToolTip) + (CmdCode != null ? " ("+CmdCode+")" : "") + "\">");
        w.WriteStr(Glb.HTMLEncode(this.Caption, false, true));
        w.WriteStr("</span>");
        if(bEnabled(FormIdx) && w.RDStatus != 2) w.WriteStr(" </a>");
        w.WriteStr(" </td>");
      }
      w.WriteStr("</tr>");
    }
      for (int cIndex = 0; cIndex < iCommands.Length; cIndex++) {
        iCommands[cIndex].RenderPopup(w, FormIdx);
      }
}

public bool IsEnabled(int FormIdx) {
  if (Parent != null) {
    // Combines this node's bEnabled with IsEnabled of each ancestor in turn, up to the root.
    return (bEnabled(FormIdx) && Parent.IsEnabled(FormIdx));
  }
  return bEnabled(FormIdx);
}

/// Method used to reinitialize flags.
/// 
public void InitStatus(bool bEnabled, bool bVisible, bool bChecked) 
{
  // IdxForm 0 resets every slot of all three arrays. A form-bound node resets only its own form's
  // slot under iAllowPWA, and only slot 0 otherwise. No RD or RD3 change is recorded, and after
  // set_AllowPWA(true) this is what gives the new arrays their values.
  if (IdxForm == 0) 
  {
    for (int idx=0; idx < iEnabled.Length; idx++) 
    {
      iEnabled[idx] = bEnabled;
      iVisible[idx] = bVisible;
      iChecked[idx] = bChecked;
    }
  } else {
    if (iAllowPWA) 
    {
      iVisible[IdxForm]	= bVisible;
      iEnabled[IdxForm]	= bEnabled;
      iChecked[IdxForm]	= bChecked;
    } else {	
      iVisible[0]	= bVisible;
      iEnabled[0]	= bEnabled;
      iChecked[0]	= bChecked;
    }
  }

}

/// Access methods for Typed data array, Commands
/// 
public ACommand Commands(int i) { return iCommands[i]; }
/// <summary>
/// Replaces a slot directly and leaves CmdIter alone, so it does not combine with AddCommand.
/// </summary>
public void set_Commands(int i, ACommand b) { iCommands[i] = b; }
/// <summary>
/// Needs SetNumCommands first. Adding more commands than the array holds throws
/// IndexOutOfRangeException.
/// </summary>
public void AddCommand(ACommand b) { iCommands[CmdIter++] = b;}

/// <summary>
/// Returns the highest valid slot index, so an empty array gives -1.
/// </summary>
public int MaxCommands() { return iCommands.Length-1; }

public void SetNumCommands(int Num) 
{
  // Num of zero or less leaves iCommands null rather than an empty array. CmdIter restarts at 0
  // either way.
  if (Num > 0) iCommands = new ACommand[Num]; else iCommands = null;
  CmdIter = 0;
}


/// EXPAND: Expand changing the _expanded status. If false the command has no subcommands
/// 
public bool Expand() {
  // A node without child slots cannot expand and returns false unchanged. Otherwise the state
  // toggles and is recorded as property 4 ("exp").
  if(iCommands.Length == 0) return false;
  Expanded = !Expanded;
  set_RD(true);
  RD3Change(4);

  return true;
}

public void RenderCaptionToolbar(int FormIdx, WebEntryPoint w) {
  // The short form always draws the leading separator image.
  RenderCaptionToolbar(FormIdx, w, true);
}

/// Render of _CaptionToolbar
///
public void RenderCaptionToolbar(int FormIdx, WebEntryPoint w, bool Prefix) {
  // Writes the direct children as image inputs only when this node is visible and enabled. A child
  // with an empty caption becomes a separator image whether or not it is visible. The CstFK
  // registration below runs for every child with FKNum > 0, even ones not drawn.
  if(bVisible(FormIdx) && bEnabled(FormIdx)) {
    string acss = (w.ParamsObj().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle");
    if(Prefix) {
      w.WriteStr("<img " + acss + " src=\"images/sep.gif\" alt=\"\">");
    }
    for(int cIndex = 0; cIndex < iCommands.Length; cIndex++) {
      ACommand c = iCommands[cIndex];
      if(c.Caption.Length == 0) { 
        w.WriteStr("<img " + acss + " src=\"images/sep.gif\" alt=\"\">");
      } else  if(c.bVisible(FormIdx) && c.bEnabled(FormIdx)) {  
        w.WriteStr("<input " + c.ConfirmationEvent(w) + w.DTTObj.GetDTTID(c.iGuid) + "type=image " + acss + " name=\"M" + c.Index +
          "\" title=\"" + Glb.HTMLEncode(c.ToolTip) + "\" src=\"images/" + c.Image + "\"> ");
      }
      if (w.UseRD && c.FKNum > 0) {
        if (w.RDStatus != 2)
          w.Out.Write("<script>if (!StdFKInit) InitStdFK();");
        w.Out.Write("window.parent.frames['Main'].CstFK["+c.FKNum + "]='M" + c.Index+"';");
        if (w.RDStatus != 2)
          w.Out.Write("</script>");
      }
    }
  }
}

internal string ConfirmationEvent(WebEntryPoint w) {
  // Returns an attribute string to insert into an element. RDStatus 0 gives an onclick that
  // returns the confirm result, so cancelling stops the click. Any other status puts the same
  // message in an isactive attribute. The message is the configured constant with Caption passed
  // as its parameter, and the result is empty when no confirmation is required.
  if(RequireConfirmation) {
    if (w.RDStatus == 0) {  
      return " onclick=\"return window.confirm('" +
                       IDL.FormatMessage(w.RTCObj.GetConst("58BF840D-5DA5-4667-B34C-403F3BE24CA0", 
                       new IDVariant("|1: Confermi?"), true), new IDVariant(Caption)) + "');\" ";
    } else {
      return " isactive=\"" + IDL.FormatMessage(w.RTCObj.GetConst("58BF840D-5DA5-4667-B34C-403F3BE24CA0", 
        new IDVariant("|1: Confermi?"), true), new IDVariant(Caption)) + "\" ";
    }
  }
  return "";
}

public int GetIndex() {
  // Finds this node's slot in the parent's array by reference. It returns -1 for a root, or when
  // the node is not found.
  if(Parent != null) {
    for(int i = 0; i < Parent.iCommands.Length; i++) {
      if(Parent.iCommands[i] == this) {
        return i;
      }
    }
  }
  return -1;
}

/// Get the RD3 identifier of the current node in REASON RD3 language.
///
public string GetRD3Ident() {
  // For example, Level 1 with Index 3 gives "cms:3", and Level 2 with Index 7 gives "cmd:7".
  return GetRD3Name() + ":" + Index;
}

/// Get the RD3 tag name of the current node in REASON RD3 language.
///
internal string GetRD3Name() {
  if(Level == 1)
    return "cms";
  else
    return "cmd";
}

/// Notify a change in a property. 
/// The effective data will be rendered only when the next rendering phase comes.
/// If the object is new, this notification is not needed.
/// @param idx is the property index defined in class WebServerParams and defined for this object type.
///
internal void RD3Change(int idx) {
  // Marks the property as changed; the value is written at the next RD3 render.
  RD3Change(idx, true);
}

internal void RD3Change(int idx, bool value) {
  // Passing false clears the bit but still marks the node as changed.
  RD3PropChg[idx] = value;
  RD3Changed = true;
}

/// Render all the differecences in this node and down in the REASON RD3 language.
/// @param pnode is the parent fragment to contains all the differences.
/// @param fulltree is a flag to indicate the rendering of the data for a full download or the RD3 differences.
/// return true if there are differences.
///
internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree) {
  // A full tree creates a "cms" or "cmd" element. An incremental pass creates a "chg" element only
  // if a child is new or this node changed; otherwise t stays null and neither the property writes
  // nor the definitions below are reached. Changed descendants in an incremental pass are placed
  // flat under pnode, each carrying its own id. The return value is true if this node or any
  // non-new descendant had changes.
  XMLNode t = null;
  //Create content
  if(fulltree) {
    t = pnode.AddNewElement(GetRD3Name());
  } else {
    int i;
    for(i = 0; i < iCommands.Length; i++) {
      if(iCommands[i].RD3NewObj) {
        t = pnode.AddNewElement("chg");
        break;
      }
    }
  }
  if(t == null && RD3Changed) {
    t = pnode.AddNewElement("chg");
  }
  if(t != null)
    t.SetAttribute("id", GetRD3Ident());

  bool ret = RD3Changed;
  //Data Properties
  if(fulltree || RD3Changed) {
    for(int i = 0; i < RD3PropChg.Length; i++) {
      // A full tree walks all 26 indices and lets SetRD3Property skip default values; an
      // incremental pass writes only the flagged ones.
      if(RD3PropChg[i] || fulltree) {
        SetRD3Property(i, t, fulltree);
      }
    }
    RD3Changed = false;
    RD3PropChg.SetAll(false);
  }
  //object definitions
  if(fulltree) {
    // These definitions are not change-tracked, so they reach the client only in a full-tree
    // render.
    if(IsCmdSet)
      t.SetAttribute("cmds", "1");
    if(ClickEventDef != 15)
      t.SetAttribute("clk", ClickEventDef + "");
    if(ExpandEventDef != 1)
      t.SetAttribute("exe", ExpandEventDef + "");
    if(ExpandAnimationDef != null)
      t.SetAttribute("exa", ExpandAnimationDef);
    if(PopupAnimationDef != null)
      t.SetAttribute("poa", PopupAnimationDef);
  }

  //Recursively call sub objects
  XMLNode pn = (fulltree ? t : pnode);
  for(int i = 0; i < iCommands.Length; i++) {
    if(iCommands[i].RD3NewObj) {
      // A new child always has a "chg" element to go into, because finding it created t above.
      // Clearing the flag afterwards makes later passes incremental for that child.
      iCommands[i].RD3RenderDifferences(t, true);
      iCommands[i].RD3NewObj = false;
    } else {
      ret |= iCommands[i].RD3RenderDifferences(pn, fulltree);
    }
  }
  return ret;
}

/// Properties rendering in the REASON RD3 language for this object.
/// @param idx is the property index be rendered or changed.
/// @param t is the fragment where to place the property definition.
/// @param nodef if true means no default value should be rendered.
///
public void SetRD3Property(int idx, XMLNode t, bool nodef) {
  // With nodef true a property holding its default is skipped, e.g. Level 1 writes no "lev".
  // Incremental passes call with false so the value is always sent, even when it is back at its
  // default. For IsMenu, true counts as the default. Indices without a case, such as 12, write
  // nothing.
  switch(idx) {
    case 0:
    if(IdxForm == 0 && nodef)
      return;
    t.SetAttribute("frm", IdxForm + "");
    break;
    case 1:
    if(this.Caption.Length == 0 && nodef)
      return;
    t.SetAttribute("cap", this.Caption);
    break;
    case 2:
    if(this.ToolTip.Length == 0 && nodef)
      return;
    t.SetAttribute("tip", this.ToolTip);
    break;
    case 3:
    if(Index == 0 && nodef)
      return;
    t.SetAttribute("idx", Index + "");
    break;
    case 4:
    if(!Expanded && nodef)
      return;
    t.SetAttribute("exp", Expanded ? "1" : "0");
    break;
    case 5:
    if(Level == 1 && nodef)
      return;
    t.SetAttribute("lev", Level + "");
    break;
    case 6:
    if(IsMenu && nodef)
      return;
    t.SetAttribute("ism", (IsMenu ? "1" : "0"));
    break;
    case 7:
    if(!IsToolbar && nodef)
      return;
    t.SetAttribute("ist", (IsToolbar ? "1" : "0"));
    break;
    case 8:
    if(ShowNames == false && nodef)
      return;
    t.SetAttribute("shn", (ShowNames ? "1" : "0"));
    break;
    case 9:
    if(RequireConfirmation == false && nodef)
      return;
    t.SetAttribute("rqc", (RequireConfirmation ? "1" : "0"));
    break;
    case 10:
    if((ToolName == null || ToolName == "") && nodef)
      return;
    t.SetAttribute("tnm", ToolName);
    break;
    case 11:
    if((Image == null || Image == "") && nodef)
      return;
    t.SetAttribute("img", Image);
    break;
    case 13:
    // Only slot 0 and RoleEnabled are reported, so per-form slots used under iAllowPWA do not
    // appear in this attribute. The same applies to visibility in case 14.
    bool ena = iEnabled[0] && RoleEnabled;
    if(ena && nodef)
      return;
    t.SetAttribute("ena", (ena ? "1" : "0"));
    break;
    case 14:
    bool vis = iVisible[0] && RoleVisible;
    if(vis && nodef)
      return;
    t.SetAttribute("vis", (vis ? "1" : "0"));
    break;
    case 15:
    if(ToolCont == -1 && nodef)
      return;
    t.SetAttribute("cnt", ToolCont + "");
    break;
    case 16:
    if(FKNum == 0 && nodef)
      return;
    t.SetAttribute("fkn", FKNum + "");
    break;
    case 17:
    if((CmdCode == null || CmdCode.Length == 0) && nodef)
      return;
    // A null CmdCode is sent as an empty string.
    t.SetAttribute("cco", (CmdCode == null ? "" : CmdCode));
    break;
    case 18:
    if(Width == 0 && nodef)
      return;
    t.SetAttribute("wid", Width + "");
    break;
    case 19:
    if(UseHilight == false && nodef)
      return;
    t.SetAttribute("thl", UseHilight ? "1" : "0");
    break;
    case 21:
    if(FormList == false && nodef)
      return;
    t.SetAttribute("fli", FormList ? "1" : "0");
    break;
    case 20:
    if(Accell == null || Accell.Length == 0 && nodef)
      return;
    t.SetAttribute("acc", Accell == null ? "" : Accell);
    break;
    case 22:
    if(CanDrag == false && nodef)
      return;
    t.SetAttribute("cdg", CanDrag ? "1" : "0");
    break;
    case 23:
    if(CanDrop == false && nodef)
      return;
    t.SetAttribute("cdp", CanDrop ? "1" : "0");
    break;
    case 24:
    if(iBadge.Length == 0 && nodef)
      return;
    t.SetAttribute("bdg", iBadge);
    break;
    case 25:
    if(iClassName.Length == 0 && nodef)
      return;
    t.SetAttribute("cls", iClassName);
    break;
  }
}

/// Autocollapse the menu because another menu has been opened. 
/// It is a recursive method that prepars all the tree menu of this object to be rendered.
/// @lev is the level of the tree.
///
public void PrepareForAutocollapse(int lev) {
  // Non-menu nodes stop here, their children included. Each menu node reached gets ExpandEventDef
  // 7, and the walk descends only while lev is greater than the node's Level. With lev 3, nodes at
  // Levels 1 and 2 recurse, and their Level 3 children are set but not descended into. No RD3
  // change is recorded, so the new value is sent only with a full-tree render.
  if(IsMenu) {
    ExpandEventDef = 7;
    if(lev > Level) {
      for(int cIndex = 0; cIndex < iCommands.Length; cIndex++) {
        if(iCommands[cIndex] != null) {
          iCommands[cIndex].PrepareForAutocollapse(lev);
        }
      }
    }
  }
}

public string Badge() {
  return iBadge;
}

public void set_Badge(string badge) {
  // A change marks RD and records property 24 ("bdg").
  if(iBadge != badge) {
    iBadge = badge;
    set_RD(true);
    RD3Change(24);
  }
}

public string ClassName() {
  return iClassName;
}

public void set_ClassName(string className) {
  // A change marks RD and records property 25 ("cls").
  if(iClassName != className) {
    iClassName = className;
    set_RD(true);
    RD3Change(25);
  }
}
    }
}
