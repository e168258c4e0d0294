/*
 * Base frame of a form: it holds per-frame state such as visibility, collapse, lock, drag and
 * drop, image and scrollbar, and keeps the parent form's frame entry in step when sizes change.
 * Each setter of a client-visible property records its index in a ten-bit change set.
 * RD3RenderDifferences later writes those properties as attributes of a "chg" element identified
 * by name, frame index and form index, then clears the bits. Static tables shared by all frames
 * map command flags to toolbar zones and hold up to sixteen custom commands. InitTBZones fills the
 * defaults once and must run before InitTBZone, and RenderCustomCommands and GetCCFK publish the
 * tables.
 */
namespace com.obrivia.ids
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;

    [Serializable]
    public class WebFrame
    {
        /// <summary>
        /// Size of CustomCommands; InitCustomCommand ignores any slot outside 0 to 15.
        /// </summary>
        internal const int MAX_CUSTOMCOMMANDS = 0x10;
        /// <summary>
        /// Bit position of the first positive custom command. InitCustomCommand subtracts it from
        /// log2 of the flag, so 1 &lt;&lt; 18 lands in slot 0 and 1 &lt;&lt; 20 in slot 2.
        /// </summary>
        internal const int FIRST_CUSTOMCOMMANDS = 0x12;
        /// <summary>Flag of the custom command in slot 0 (bit FIRST_CUSTOMCOMMANDS); slot n is this shifted by n.</summary>
        public const int TR_CUSTOMCOMMAND = 1 << FIRST_CUSTOMCOMMANDS;
        /// <summary>SaveQBE operation that stores the criteria (1 saving, 2 loading, 3 clearing).</summary>
        public const int TR_QBRSAVE = 1;
        /// <summary>IdxPanel of a field of the panel's own query (lookups have 1 and up, unbound -1).</summary>
        public const int IDX_PANEL_MASTER = 0;
        /// <summary>CanAddErrMsg type of a warning: shown unless the error mode asks for final updates only.</summary>
        public const int VMODE_WARN = 1;
        /// <summary>
        /// Highest toolbar zone number. TBZones has eleven entries, 0 to 10, and the init methods
        /// reject zones above this value.
        /// </summary>
        internal const int MAX_TBZONES = 10;
        /// <summary>
        /// The CZ_* values are fixed CommandZones slots 32 to 36. They sit above slots 0 to 31,
        /// used by positive flags, and below slots 37 and up, used by negative indices.
        /// </summary>
        internal const int CZ_COLLAPSE = 0x20;
        internal const int CZ_LOCK = 0x21;
        internal const int CZ_STATUSBAR = 0x22;
        internal const int CZ_CMDSET = 0x23;
        internal const int CZ_QBETIP = 0x24;
        /// <summary>
        /// Shared by every frame in the process. Positive flag 1 &lt;&lt; n maps to slot n - 18 and
        /// negative index -(1 &lt;&lt; n) to slot n + 8, so -1 maps to 8 and -128 to 15.
        /// </summary>
        protected static ACommand[] CustomCommands = new ACommand[0x10];
        /// <summary>
        /// Zone number for each command slot, where 0 means none. Positive flag 1 &lt;&lt; n uses
        /// slot n, negative index -(1 &lt;&lt; n) uses slot n + 37, and slots 32 to 36 are the CZ_*
        /// entries; for example -8 maps to slot 40.
        /// </summary>
        protected static int[] CommandZones = new int[0x30];
        public bool Collapsed;
        public string CollapseAnimationDef;
        /// <summary>
        /// The defaults of the three event settings (7, 1 and 1) are not written in a full render;
        /// only other values go out, as clc, mck and mdk.
        /// </summary>
        public int CollapseClickEventDef = 7;
        public bool iCanDrag;
        public bool iCanDrop;
        public string iGuid = "";
        public bool iLocked;
        internal string iImage = "";
        public bool Lockable;
        internal bool iExposed = true;
        internal bool iRD;
        internal bool iRDCaption;
        /// <summary>
        /// 3 is the default, so GetShowScrollbarStyle adds no style and a full render omits scr.
        /// </summary>
        public int ShowScrollbar = 3;
        public bool ShowInfoMessages;
        /// <summary>
        /// Bit mask of key sets this frame listens to, tested by FireKeyPress. A full render sends
        /// it as hks when it is non-zero.
        /// </summary>
        private int ListenKeys;
        public bool Collapsable = true;
        public bool Enabled = true;
        public int Height;
        public WebEntryPoint MainFrm;
        public int MouseClickEventDef = 1;
        public int MouseDoubleClickEventDef = 1;
        public WebForm Parent;
        private bool RD3Changed;
        /// <summary>
        /// SetRD3Property handles bits 1 to 9; bit 0 has no case there. This set and RD3Changed are
        /// private to this class, so a subclass with its own fields keeps separate bits.
        /// </summary>
        private BitArray RD3PropChg = new BitArray(10);
        /// <summary>
        /// Created by the first SetTag or SetObjTag call and shared by both, keyed by the tag's
        /// string value.
        /// </summary>
        private Hashtable TagMap;
        public bool Visible = true;
        public int Width;
        public string Code = "";
        /// <summary>
        /// Position of this frame in Parent.Frames, -1 until the frame is placed. Setters that
        /// index Parent.Frames need a valid value here.
        /// </summary>
        public int FrIndex = -1;
        /// <summary>
        /// Layout strings for zones 0 to 10, shared by all frames. The entries stay null until
        /// InitTBZones runs.
        /// </summary>
        internal static TBZone[] TBZones = new TBZone[11];

        internal WebFrame(WebForm p)
        {
            // Both the lock state and lockability start from the PanelIsLockable parameter, so a
            // lockable frame starts out locked.
            this.iLocked = p.MainFrm.ParamsObj().PanelIsLockable;
            this.Lockable = p.MainFrm.ParamsObj().PanelIsLockable;
            this.MainFrm = p.MainFrm;
            this.Parent = p;
            this.ShowInfoMessages = p.MainFrm.ParamsObj().InfoMessages;
        }

        public virtual bool CanDrag()
        {
            return this.iCanDrag;
        }

        public virtual bool CanDrop()
        {
            return this.iCanDrop;
        }

        internal virtual bool CanBeUnlocked()
        {
            // Scans the parent's frames from index 1 and refuses when any other lockable IDPanel
            // reports Status() 3. The frame at index 0 is never checked.
            for (int i = 1; i < this.Parent.Frames.Length; i++)
            {
                if ((this.Parent.Frames[i] != null) && (this.Parent.Frames[i].Content != null))
                {
                    if (((this.Parent.Frames[i].Content is IDPanel) && !object.ReferenceEquals((object) this.Parent.Frames[i].Content, this)) && (this.Parent.Frames[i].Content.Lockable && (((IDPanel) (this.Parent.Frames[i].Content)).Status() == 3)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected int GetCommandZones(int CmdIndex)
        {
            // A positive flag reads slot log2(flag). Zero and negative values read slot
            // log2(|flag|) + 37, so -4 reads slot 39 and 0 reads slot 36, since log2(0) is -1.
            if (CmdIndex > 0)
            {
                return CommandZones[log2(CmdIndex)];
            }
            return CommandZones[log2(Math.Abs(CmdIndex)) + 0x25];
        }

        public IDVariant GetTag(IDVariant tag)
        {
            if (this.TagMap != null)
            {
                // The cast expects an IDVariant, so a key stored through SetObjTag with another
                // type makes it throw. A missing key yields a new empty IDVariant rather than
                // null.
                IDVariant iDV = (IDVariant) this.TagMap[tag.stringValue()];
                if (iDV != null)
                {
                    return iDV;
                }
            }
            return new IDVariant();
        }

        public virtual string GetRD3Ident()
        {
            // For example, an ASubForm in frame 2 of the form whose FormIdx is 5 gets "suf:2:5".
            return (this.GetRD3Name() + ":" + this.FrIndex + ":" + this.Parent.FormIdx);
        }

        public object GetObjTag(IDVariant tag)
        {
            if (this.TagMap != null)
            {
                return this.TagMap[tag.stringValue()];
            }
            return null;
        }

        public virtual string GetCaption(string SrcCaption, WebEntryPoint w)
        {
            return Glb.HTMLEncode(SrcCaption, false, true);
        }

        internal virtual string GetRD3Name()
        {
            return "wfr";
        }

        public string GetShowScrollbarStyle()
        {
            // 0 hides both scrollbars, 1 only the vertical one and 2 only the horizontal one. 3,
            // or any other value, adds no style.
            switch (this.ShowScrollbar)
            {
                case 0:
                    return ";overflow-x:hidden;overflow-y:hidden";

                case 1:
                    return ";overflow-y:hidden";

                case 2:
                    return ";overflow-x:hidden";
            }
            return "";
        }

        public virtual bool Locked()
        {
            return this.iLocked;
        }

        public int KeyHandle()
        {
            return this.ListenKeys;
        }

        public bool iLockable()
        {
            return this.Lockable;
        }

        public virtual void Resize(int NewWidth, int NewHeight)
        {
            // Four units are taken off the width, so 200 becomes 196, while the height is kept as
            // given. Only the redraw flag is raised, not a change bit.
            this.Width = NewWidth - 4;
            this.Height = NewHeight;
            this.set_RD(true);
        }

        public virtual bool Exposed()
        {
            return this.iExposed;
        }

        public virtual bool RD()
        {
            // A frame that is not exposed never reports a pending redraw, whatever iRD holds.
            return (this.iRD && this.Exposed());
        }

        public virtual bool RDCaption()
        {
            return (this.iRDCaption && this.Exposed());
        }

        public int Scrollbar()
        {
            return this.ShowScrollbar;
        }

        public string Image()
        {
            return this.iImage;
        }

        public virtual void ProcessRequest(WebEntryPoint w, WebForm Parent, HttpRequest r, bool flData)
        {
        }

        public virtual void set_CanDrag(bool l)
        {
            this.iCanDrag = l;
            this.RD3FrameChange(8);
        }

        public virtual void set_CanDrop(bool l)
        {
            this.iCanDrop = l;
            this.RD3FrameChange(9);
        }

        public virtual void set_Collapsable(bool c)
        {
            // Only a real change marks the caption for redraw and sets bit 3.
            if (this.Collapsable != c)
            {
                this.Collapsable = c;
                this.set_RDCaption(true);
                this.RD3FrameChange(3);
            }
        }

        public virtual void set_Collapsed(bool c)
        {
            if (this.Collapsed != c)
            {
                IDVariant iDV = new IDVariant();
                string msg = "";
                // Frame 0, and frames without a parent, are logged with an empty caption.
                if ((this.FrIndex > 0) && (this.Parent != null))
                {
                    msg = this.Parent.Frames[this.FrIndex].Caption;
                }
                this.MainFrm.DTTObj.AddMsg(3, "", 30, "WebFrame.SetCollapsed", ("Frame " + msg) + ": Firing OnChangeCollapse event");
                if (this.Parent != null)
                {
                    // The parent's OnChangeCollapse handler receives the new state and iDV. The
                    // collapse goes ahead only if iDV still tests false afterwards.
                    this.Parent.OnChangeCollapse(this, new IDVariant(c), iDV);
                }
                if (iDV.isFalse())
                {
                    // When this frame is the parent's preview book, the change closes the preview
                    // instead. Its page cache is reset, the parent drops it and marks parent
                    // property 14, and Collapsed itself is left unchanged.
                    if (object.ReferenceEquals(this.Parent.PreviewBook, this))
                    {
                        this.Parent.PreviewBook.RD3ResetPageCache(true);
                        this.Parent.PreviewBook = null;
                        this.Parent.RD3Change(14);
                    }
                    else
                    {
                        this.set_RD(true);
                        this.RD3FrameChange(2);
                        this.Collapsed = c;
                    }
                    // The debug, test and help entries are recorded for both branches, but only
                    // when the handler allowed the change.
                    this.MainFrm.DTTObj.AddMsg(3, "", 30, "WebFrame.SetCollapsed", ("Frame " + msg) + (c ? " collapsed" : " expanded"));
                    this.MainFrm.DTTObj.SetRequestName((c ? "Collapse" : "Expand") + " Frame", ("Frame " + msg) + (c ? " collapsed" : " expanded"), 50);
                    this.MainFrm.DTTObj.AddTestItem(this.iGuid, 10, ("Frame " + msg) + (c ? " collapsed" : " expanded"), "", "exp");
                    this.MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Apri il riquadro " + msg);
                }
            }
        }

        public virtual void set_Exposed(bool l)
        {
            this.iExposed = l;
            // Hiding a frame clears the parent's message for it by passing empty texts; showing it
            // again makes no call.
            if (!l && (this.Parent != null))
            {
                this.Parent.SetMessage(this, 0, "", "", "INFO", 0, false);
            }
        }

        public virtual void set_FrameHeight(int h, bool fix)
        {
            // An unchanged height returns at once, so calling with fix set and the same height
            // does not pin MinHeight and MaxHeight. Otherwise the parent's frame entry gets both
            // Height and OriginalHeight and bits 3 and 14. With fix set, MinHeight and MaxHeight
            // are also pinned to h, with bits 5 and 7.
            if (this.Height != h)
            {
                this.set_RD(true);
                this.Parent.Frames[this.FrIndex].Height = h;
                this.Parent.Frames[this.FrIndex].OriginalHeight = h;
                this.Parent.Frames[this.FrIndex].RD3Change(3);
                this.Parent.Frames[this.FrIndex].RD3Change(14);
                if (fix)
                {
                    this.Parent.Frames[this.FrIndex].MinHeight = h;
                    this.Parent.Frames[this.FrIndex].MaxHeight = h;
                    this.Parent.Frames[this.FrIndex].RD3Change(5);
                    this.Parent.Frames[this.FrIndex].RD3Change(7);
                }
                this.Height = h;
            }
        }

        public virtual void set_FrameWidth(int w)
        {
            // Same pattern as set_FrameHeight, applied to width: the frame entry's Width and
            // OriginalWidth follow w, and its bits 2 and 13 are marked.
            if (this.Width != w)
            {
                this.set_RD(true);
                this.Parent.Frames[this.FrIndex].Width = w;
                this.Parent.Frames[this.FrIndex].OriginalWidth = w;
                this.Parent.Frames[this.FrIndex].RD3Change(2);
                this.Parent.Frames[this.FrIndex].RD3Change(13);
                this.Width = w;
            }
        }

        public virtual void set_Height(int h)
        {
            // Unlike set_FrameHeight, this leaves OriginalHeight alone. FrIndex must point at this
            // frame's entry in Parent.Frames.
            if (this.Height != h)
            {
                this.set_RD(true);
                this.Parent.Frames[this.FrIndex].Height = h;
                this.Parent.Frames[this.FrIndex].RD3Change(3);
                this.Height = h;
            }
        }

        public void set_Image(string img)
        {
            this.iImage = img;
            this.RD3FrameChange(6);
        }

        public void set_iLockable(bool lockab)
        {
            this.Lockable = lockab;
            this.RD3FrameChange(5);
        }

        public virtual void set_Locked(bool l)
        {
            // Unlocking is refused without notice when CanBeUnlocked fails; otherwise every other
            // lockable frame content in the parent, from index 1, is locked first. Those nested
            // calls pass true, so they skip this block and do not recurse further. Locking needs
            // no check.
            if (!l)
            {
                if (!this.CanBeUnlocked())
                {
                    return;
                }
                for (int i = 1; i < this.Parent.Frames.Length; i++)
                {
                    if (((this.Parent.Frames[i] != null) && (this.Parent.Frames[i].Content != null)) && (!object.ReferenceEquals(this.Parent.Frames[i].Content, this) && this.Parent.Frames[i].Content.Lockable))
                    {
                        this.Parent.Frames[i].Content.set_Locked(true);
                    }
                }
            }
            this.iLocked = l;
            this.RD3FrameChange(4);
        }

        public virtual void set_RD(bool b)
        {
            this.iRD = b;
        }

        public virtual void set_RDCaption(bool b)
        {
            this.iRDCaption = b;
        }

        public void set_Scrollbar(int scr)
        {
            this.ShowScrollbar = scr;
            this.RD3FrameChange(7);
        }

        public virtual void set_Visible(bool v)
        {
            if (this.Visible != v)
            {
                this.Visible = v;
                this.set_RD(true);
                this.RD3FrameChange(1);
                // When the frame sits in a tab, the tab view frame at TabIdx is notified so it can
                // update the matching tab item. Frames with FrIndex -1, or with no parent, skip
                // this step.
                if (((this.Parent != null) && (this.FrIndex > -1)) && (this.Parent.Frames[this.FrIndex].InTabbed && (this.Parent.Frames[this.Parent.Frames[this.FrIndex].TabIdx] != null)))
                {
                    ((OTabView) this.Parent.Frames[this.Parent.Frames[this.FrIndex].TabIdx].Content).ChangeItemVisibility(this.FrIndex, this.MainFrm);
                }
            }
        }

        public virtual void set_Width(int w)
        {
            if (this.Width != w)
            {
                this.set_RD(true);
                this.Parent.Frames[this.FrIndex].Width = w;
                this.Parent.Frames[this.FrIndex].RD3Change(2);
                this.Width = w;
            }
        }

        public void set_KeyHandle(int keys)
        {
            this.ListenKeys = keys;
        }

        public static void InitCustomCommand(int Index, string Name, string Image, string Tooltip, int FK)
        {
            lock (CustomCommands)
            {
                int index = 0;
                // Negative index -(1 << n) maps to slot n + 8 and positive flag 1 << n to slot n -
                // 18, so -4 gives slot 10 and 1 << 19 gives slot 1.
                if (Index < 0)
                {
                    index = log2(Math.Abs(Index)) + 8;
                }
                else
                {
                    index = log2(Index);
                    index -= 0x12;
                }
                // Out-of-range slots are ignored, and the first registration of a slot wins; later
                // calls for that slot change nothing.
                if (((index >= 0) && (index < 0x10)) && (CustomCommands[index] == null))
                {
                    CustomCommands[index] = new ACommand();
                    CustomCommands[index].Caption = Name;
                    CustomCommands[index].ToolTip = Tooltip;
                    CustomCommands[index].Image = Image;
                    CustomCommands[index].FKNum = FK;
                }
            }
        }

        public static void InitTBZone(int Index, string Prefix, string Suffix, string CmdSep)
        {
            lock (TBZones)
            {
                // Zones outside 0 to 10 are ignored. The TBZone entries must already exist, so
                // InitTBZones has to run first.
                if ((Index >= 0) && (Index <= 10))
                {
                    TBZones[Index].Prefix = Prefix;
                    TBZones[Index].Suffix = Suffix;
                    TBZones[Index].CmdSep = CmdSep;
                }
            }
        }

        public static void InitCommandZone(int CmdIndex, int SPIndex, int Zone)
        {
            // Zones outside 0 to 10 are ignored. A non-zero SPIndex, such as a CZ_* constant, is
            // used as the slot directly; otherwise the slot comes from CmdIndex, as in
            // GetCommandZones.
            if ((Zone >= 0) && (Zone <= 10))
            {
                if (SPIndex != 0)
                {
                    CommandZones[SPIndex] = Zone;
                }
                else if (CmdIndex > 0)
                {
                    CommandZones[log2(CmdIndex)] = Zone;
                }
                else
                {
                    CommandZones[log2(Math.Abs(CmdIndex)) + 0x25] = Zone;
                }
            }
        }

        public static void InitTBZones()
        {
            lock (TBZones)
            {
                // TBZones[0] serves as the done marker, so only the first call fills the defaults.
                // Later calls keep any values set since then by InitTBZone or InitCommandZone.
                if (TBZones[0] == null)
                {
                    for (int i = 0; i <= 10; i++)
                    {
                        TBZones[i] = new TBZone();
                    }
                    TBZones[0].Prefix = "";
                    TBZones[0].Suffix = "";
                    CommandZones[0x20] = 1;
                    CommandZones[0x21] = 1;
                    CommandZones[0x22] = 2;
                    CommandZones[0x24] = 2;
                    // log2 turns each single-bit flag into its slot, so 0x40000000 becomes 30 and
                    // 0x10 becomes 4.
                    CommandZones[log2(0x40000000)] = 3;
                    CommandZones[log2(1)] = 4;
                    CommandZones[log2(2)] = 4;
                    CommandZones[log2(4)] = 4;
                    CommandZones[log2(0x20)] = 4;
                    CommandZones[log2(0x40)] = 4;
                    CommandZones[log2(0x10)] = 5;
                    CommandZones[log2(8)] = 6;
                    CommandZones[log2(0x80)] = 6;
                    CommandZones[log2(0x100)] = 6;
                    CommandZones[log2(0x4000)] = 7;
                    CommandZones[log2(0x20000)] = 7;
                    CommandZones[log2(0x10000)] = 7;
                    CommandZones[log2(0x8000)] = 7;
                    CommandZones[log2(0x40000)] = 8;
                    CommandZones[log2(0x80000)] = 8;
                    CommandZones[log2(0x100000)] = 8;
                    CommandZones[log2(0x200000)] = 8;
                    CommandZones[log2(0x400000)] = 8;
                    CommandZones[log2(0x800000)] = 8;
                    CommandZones[log2(0x1000000)] = 8;
                    CommandZones[log2(0x2000000)] = 8;
                    // Negative indices -1 to -128 fill slots 37 to 44.
                    CommandZones[log2(Math.Abs(-1)) + 0x25] = 8;
                    CommandZones[log2(Math.Abs(-2)) + 0x25] = 8;
                    CommandZones[log2(Math.Abs(-4)) + 0x25] = 8;
                    CommandZones[log2(Math.Abs(-8)) + 0x25] = 8;
                    CommandZones[log2(Math.Abs(-16)) + 0x25] = 8;
                    CommandZones[log2(Math.Abs(-32)) + 0x25] = 8;
                    CommandZones[log2(Math.Abs(-64)) + 0x25] = 8;
                    CommandZones[log2(Math.Abs(-128)) + 0x25] = 8;
                    // 35 is the CZ_CMDSET slot.
                    CommandZones[35] = 9;
                }
            }
        }

        private static int log2(int CmdIndex)
        {
            // Counts the bits up to the highest set one and subtracts one. 1 gives 0, 0x20 gives
            // 5, a non-power such as 6 gives 2, and 0 gives -1. Callers turn negative indices
            // positive with Math.Abs first.
            int num = 0;
            while (CmdIndex != 0)
            {
                num++;
                CmdIndex = CmdIndex >> 1;
            }
            num--;
            return num;
        }

        internal virtual void RD3StartRequest()
        {
        }

        internal virtual void RD3EndRequest()
        {
        }

        internal void RD3FrameChange(int idx)
        {
            this.RD3FrameChange(idx, true);
        }

        internal void RD3FrameChange(int idx, bool value)
        {
            // This only records the change; the next RD3RenderDifferences writes the attribute.
            // idx must lie between 0 and 9 to fit the ten-bit set.
            this.RD3PropChg[idx] = value;
            this.RD3Changed = true;
        }

        internal static void RenderCustomCommands(XMLNode pnode)
        {
            // Every non-zero zone slot is written as an attribute named cz plus the slot number;
            // with the defaults, for example, cz34 is "2".
            for (int i = 0; i < 0x30; i++)
            {
                if (CommandZones[i] != 0)
                {
                    pnode.SetAttribute("cz" + i, CommandZones[i].ToString());
                }
            }
            // Each registered custom command becomes a ccm child that carries its slot number, not
            // its flag.
            for (int j = 0; j < 0x10; j++)
            {
                if (CustomCommands[j] != null)
                {
                    XMLNode node = pnode.AddNewElement("ccm");
                    node.SetAttribute("idx", j.ToString());
                    node.SetAttribute("cap", CustomCommands[j].Caption);
                    node.SetAttribute("tip", CustomCommands[j].ToolTip);
                    node.SetAttribute("img", CustomCommands[j].Image);
                    node.SetAttribute("fkn", CustomCommands[j].FKNum.ToString());
                }
            }
        }

        public virtual void RenderCaption(WebEntryPoint w, WebForm Parent)
        {
        }

        internal virtual bool RD3RawClick(int btn, int x, int y, int xb, int yb, bool dbl, XMLNode node)
        {
            return false;
        }

        /// <summary>
        /// Returns the new "chg" element only when this call created it. If the caller supplied
        /// mynode, or nothing changed and fulltree is not set, it returns null. With fulltree set,
        /// every property is written, but only the non-default ones.
        /// </summary>
        internal virtual XMLNode RD3RenderDifferences(XMLNode mynode, XMLNode pnode, bool fulltree)
        {
            XMLNode node = null;
            // If mynode is null, a new node is created whenever something changed or fulltree is
            // set, so the SetAttribute calls below always have a node to write to.
            if ((mynode == null) && (this.RD3Changed || fulltree))
            {
                mynode = pnode.AddNewElement("chg");
                mynode.SetAttribute("id", this.GetRD3Ident());
                node = mynode;
            }
            // After writing, both RD3Changed and all the bits are cleared, so the next incremental
            // pass sends only later changes.
            if (fulltree || this.RD3Changed)
            {
                for (int i = 0; i < this.RD3PropChg.Length; i++)
                {
                    if (this.RD3PropChg[i] || fulltree)
                    {
                        this.SetRD3Property(i, mynode, fulltree);
                    }
                }
                this.RD3Changed = false;
                this.RD3PropChg.SetAll(false);
            }
            // These settings have no change bits, so they are sent only in a full render, and only
            // when they differ from their field defaults.
            if (fulltree)
            {
                if (this.CollapseClickEventDef != 7)
                {
                    mynode.SetAttribute("clc", this.CollapseClickEventDef.ToString());
                }
                if (this.MouseClickEventDef != 1)
                {
                    mynode.SetAttribute("mck", this.MouseClickEventDef.ToString());
                }
                if (this.MouseDoubleClickEventDef != 1)
                {
                    mynode.SetAttribute("mdk", this.MouseDoubleClickEventDef.ToString());
                }
                if (this.CollapseAnimationDef != null)
                {
                    mynode.SetAttribute("cla", this.CollapseAnimationDef);
                }
                if (this.ListenKeys != 0)
                {
                    mynode.SetAttribute("hks", this.ListenKeys.ToString());
                }
            }
            return node;
        }

        private void SetRD3Property(int idx, XMLNode t, bool nodef)
        {
            bool lockable;
            // nodef is true in a full render. Each property is then written only when it differs
            // from its default: visible, expanded, collapsable, unlocked, not lockable, no image,
            // scrollbar 3, no drag and no drop. In an incremental render nodef is false and the
            // changed property is always written. Index 0 has no case.
            switch (idx)
            {
                case 1:
                    if (!this.Visible || !nodef)
                    {
                        t.SetAttribute("vis", this.Visible ? "1" : "0");
                    }
                    break;

                case 2:
                    if (this.Collapsed || !nodef)
                    {
                        t.SetAttribute("col", this.Collapsed ? "1" : "0");
                    }
                    break;

                case 3:
                    if (!this.Collapsable || !nodef)
                    {
                        t.SetAttribute("clp", this.Collapsable ? "1" : "0");
                    }
                    break;

                case 4:
                    if (this.iLocked || !nodef)
                    {
                        t.SetAttribute("lok", this.iLocked ? "1" : "0");
                    }
                    break;

                case 5:
                    // Lockability is reported as true only for an IDPanel.
                    lockable = this.Lockable & (this is IDPanel);
                    if (lockable || !nodef)
                    {
                        t.SetAttribute("lkb", lockable ? "1" : "0");
                    }
                    break;

                case 6:
                    if ((this.iImage.Length != 0) || !nodef)
                    {
                        t.SetAttribute("img", this.iImage);
                    }
                    break;

                case 7:
                    if ((this.ShowScrollbar != 3) || !nodef)
                    {
                        t.SetAttribute("scr", this.ShowScrollbar.ToString());
                    }
                    break;

                case 8:
                    if (this.iCanDrag || !nodef)
                    {
                        t.SetAttribute("dra", this.iCanDrag ? "1" : "0");
                    }
                    break;

                case 9:
                    if (this.iCanDrop || !nodef)
                    {
                        t.SetAttribute("dro", this.iCanDrop ? "1" : "0");
                    }
                    break;
            }
        }

        internal virtual void RD3Resize(int w, int h, string t)
        {
            // Only an empty t updates the sizes, both here and in the parent's frame entry; any
            // other t leaves both unchanged.
            if (t == "")
            {
                this.Width = w;
                this.Height = h;
                this.Parent.Frames[this.FrIndex].Width = w;
                this.Parent.Frames[this.FrIndex].Height = h;
            }
        }

        public virtual bool DownloadBlob(int BlobNum, WebEntryPoint w)
        {
            return false;
        }

        public virtual void FireKeyPress(int KeySet, int KeyCode, IDVariant Skip)
        {
            // Fires only when KeySet shares a bit with ListenKeys. With ListenKeys 6, KeySet 2
            // fires but KeySet 1 does not.
            if ((this.KeyHandle() & KeySet) != 0)
            {
                this.Parent.OnFrameKeyPress(this, new IDVariant((long) KeySet), new IDVariant((long) KeyCode), Skip);
            }
        }

        internal virtual void GenericDrag(XMLNode node, object dropframe)
        {
        }

        internal virtual void GenericDrop(XMLNode node, IDVariant draginfo)
        {
        }

        public virtual Rect GetContentSize()
        {
            return null;
        }

        public virtual bool HasCaptionCommands()
        {
            return false;
        }

        internal virtual void OnSearchBox(string txt)
        {
        }

        public virtual void Render(WebEntryPoint w, WebForm Parent)
        {
        }

        public virtual void RenderDifference(WebEntryPoint w)
        {
        }

        public virtual void ResetRD()
        {
            this.set_RD(false);
            this.set_RDCaption(false);
        }

        public virtual WebFrame SearchObject(string iCode)
        {
            return null;
        }

        public void SetObjTag(IDVariant tag, object valore)
        {
            if (this.TagMap == null)
            {
                this.TagMap = new Hashtable();
            }
            // Storing under an existing key replaces its value, whichever of the two setters
            // stored it.
            this.TagMap[tag.stringValue()] = valore;
        }

        public void SetTag(IDVariant tag, IDVariant valore)
        {
            if (this.TagMap == null)
            {
                this.TagMap = new Hashtable();
            }
            this.TagMap[tag.stringValue()] = valore;
        }

        protected static void AppendToZone(StringBuilder[] Zones, int Zone, string Cmd)
        {
            // The zone's separator goes only between commands: appending "a" then "b" gives "a",
            // the separator, then "b". Both Zones[Zone] and TBZones[Zone] must exist.
            if (Zones[Zone].Length > 0)
            {
                Zones[Zone].Append(TBZones[Zone].CmdSep);
            }
            Zones[Zone].Append(Cmd);
        }

        public static string GetCCFK()
        {
            bool flag = false;
            StringBuilder builder = new StringBuilder();
            // Builds a script for each command with a positive FKNum, starting once with
            // InitStdFK(). For example, slot 0 with FKNum 5 adds StdFK[5]='cc1', because the name
            // uses the slot plus one. With no such command the result is an empty string.
            for (int i = 0; i < 0x10; i++)
            {
                if ((CustomCommands[i] != null) && (CustomCommands[i].FKNum > 0))
                {
                    if (!flag)
                    {
                        builder.Append("InitStdFK();");
                        flag = true;
                    }
                    builder.Append(string.Concat(new object[] { "window.parent.frames['Main'].StdFK[", CustomCommands[i].FKNum, "]='cc", i + 1, "';" }));
                }
            }
            return builder.ToString();
        }
    }
}
