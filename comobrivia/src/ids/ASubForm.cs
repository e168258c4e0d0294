/*
 * Hosts either a nested WebForm or a CustomElement inside a frame, and passes size changes,
 * messages, end-of-request work and incremental rendering on to it. Init and SetIntForm attach the
 * content, and a WebForm gets a back-link through ParentSuf. Size changes are recorded in a
 * private two-bit set that is separate from the base class's own set. RD3RenderDifferences turns
 * those bits into suh and suw attributes on a "chg" element before the hosted content renders its
 * own differences. Replacing the subform raises a flag that forces the next render to send the
 * whole subtree.
 */
namespace com.obrivia.ids
{
    using com.obrivia.doc;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    [Serializable]
    public sealed class ASubForm : WebFrame
    {
        /// <summary>
        /// The hosted form. When both this and pCustomElem are set, rendering uses only this one,
        /// and messages only ever reach this one.
        /// </summary>
        internal WebForm pSubForm;
        internal CustomElement pCustomElem;
        /// <summary>
        /// Set by RD3Change and cleared after the next render that writes the properties. This
        /// field and RD3PropChg are private to this class, so they share no state with the base
        /// class's change bits.
        /// </summary>
        private bool RD3Changed;
        /// <summary>
        /// Bit 0 marks a height change and bit 1 a width change, matching the two cases of this
        /// class's SetRD3Property.
        /// </summary>
        private BitArray RD3PropChg = new BitArray(2);
        /// <summary>
        /// Raised by SetIntForm when the hosted form is replaced or removed, and cleared by
        /// RD3RenderDifferences once it has written the csf attribute.
        /// </summary>
        private bool SubFormChanged;

        public ASubForm(WebForm p) : base(p)
        {
        }

        public CustomElement GetCustomElem()
        {
            return this.pCustomElem;
        }

        public WebForm GetIntForm()
        {
            return this.pSubForm;
        }

        public void Init(object Content, WebEntryPoint pMainFrm)
        {
            // Content of any type other than WebForm or CustomElement is ignored. Attaching one
            // kind does not clear a field already set for the other kind.
            if (Content is WebForm)
            {
                this.pSubForm = (WebForm) Content;
                // RD3EndRequest follows this back-link to climb from a nested form to the
                // outermost form.
                this.pSubForm.ParentSuf = this;
                // A form that has no Frames array yet is wired to the main frame and its IMDB
                // before use. A form that already has frames keeps its existing setup.
                if (this.pSubForm.Frames == null)
                {
                    this.pSubForm.SetSubMainFrm(pMainFrm, pMainFrm.IMDB);
                }
            }
            else if (Content is CustomElement)
            {
                this.pCustomElem = (CustomElement) Content;
            }
        }

        internal void RD3Change(int idx)
        {
            this.RD3Change(idx, true);
        }

        /// <summary>
        /// This only records the change, and nothing is sent until RD3RenderDifferences runs. idx
        /// must be 0 or 1, because the BitArray holds two bits and throws on any other index.
        /// </summary>
        internal void RD3Change(int idx, bool value)
        {
            this.RD3PropChg[idx] = value;
            this.RD3Changed = true;
        }

        internal override XMLNode RD3RenderDifferences(XMLNode mynode, XMLNode pnode, bool fulltree)
        {
            bool flag = false;
            // The base call writes the frame's own changed properties. It returns a new "chg" node
            // only if it created one, so node stays null when the caller supplied mynode.
            XMLNode node = base.RD3RenderDifferences(mynode, pnode, fulltree);
            if (mynode == null)
            {
                mynode = node;
            }
            // flag records whether anything worth returning was produced, and a node created by
            // the base counts.
            flag |= node != null;
            // If the base made no node but this class has size changes or a swapped subform, a
            // node is created here so that suh, suw and csf have somewhere to be written.
            if ((mynode == null) && (this.RD3Changed || this.SubFormChanged))
            {
                mynode = pnode.AddNewElement("chg");
                mynode.SetAttribute("id", this.GetRD3Ident());
                node = mynode;
            }
            // With fulltree set, both suh and suw are written, because this class's SetRD3Property
            // ignores nodef. Both bits are then cleared, so the next incremental pass sends only
            // new changes.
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
            // A replaced subform switches to fulltree, so the new form renders itself completely
            // below mynode. csf is "1" when a form is attached and "0" when it was removed.
            if (this.SubFormChanged)
            {
                fulltree = true;
                this.SubFormChanged = false;
                mynode.SetAttribute("csf", (this.pSubForm != null) ? "1" : "0");
                flag = true;
            }
            // In a full render the hosted content nests inside this frame's node. In an
            // incremental render its change nodes are added directly under pnode, beside this one.
            XMLNode node2 = fulltree ? mynode : pnode;
            if (this.pSubForm != null)
            {
                flag |= this.pSubForm.RD3RenderDifferences(node2, fulltree);
            }
            else if (this.pCustomElem != null)
            {
                // Only the subform's result feeds flag, so changes reported by the custom element
                // do not affect the return value.
                this.pCustomElem.RD3RenderDifferences(node2, fulltree);
            }
            // The node is returned only when flag was raised by the base node, a subform swap or
            // the subform's own changes; otherwise the result is null.
            if (!flag)
            {
                return null;
            }
            return node;
        }

        internal override string GetRD3Name()
        {
            return "suf";
        }

        internal override void RD3Resize(int w, int h, string t)
        {
            this.Height = h;
            this.Width = w;
            // Both bits are marked. base.RD3Resize then updates the parent's frame entry when t is
            // empty, and the subform is resized last so it sees the new Width and Height.
            this.RD3Change(0);
            this.RD3Change(1);
            base.RD3Resize(w, h, t);
            if (this.pSubForm != null)
            {
                this.pSubForm.Resize(this.Width, this.Height);
            }
        }

        internal override void RD3EndRequest()
        {
            if (this.pSubForm != null)
            {
                WebForm parent;
                // Climbs from the hosting form through each ParentSuf to the outermost form.
                // Example: this frame sits in form B, and B is hosted by a subform frame in form
                // A. parent starts at B, moves to A, and stops because A has no ParentSuf.
                for (parent = this.Parent; ((parent != null) && (parent.ParentSuf != null)) && (parent.ParentSuf.Parent != null); parent = parent.ParentSuf.Parent)
                {
                }
                for (int i = 0; i < this.pSubForm.Frames.Length; i++)
                {
                    if ((this.pSubForm.Frames[i] != null) && (this.pSubForm.Frames[i].Content != null))
                    {
                        // IDPanels in the subform are marked for validation only when that
                        // outermost form is the main frame's active form. Every frame that has
                        // content still has RD3EndRequest forwarded to it.
                        if (object.ReferenceEquals(parent, this.MainFrm.ActiveForm()) && (this.pSubForm.Frames[i].Content is IDPanel))
                        {
                            ((IDPanel) this.pSubForm.Frames[i].Content).RD3Validate = true;
                        }
                        this.pSubForm.Frames[i].Content.RD3EndRequest();
                    }
                }
            }
        }

        private void SetRD3Property(int idx, XMLNode t, bool nodef)
        {
            switch (idx)
            {
                case 0:
                    t.SetAttribute("suh", this.Height.ToString());
                    break;

                case 1:
                    t.SetAttribute("suw", this.Width.ToString());
                    break;
            }
        }

        /// <summary>
        /// Each shorter overload fills the missing arguments with a null document and new empty
        /// IDVariant values, then delegates to the seven-argument form.
        /// </summary>
        public void SendMessage(IDVariant Message, object Sender)
        {
            this.SendMessage(Message, Sender, null, new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant());
        }

        public void SendMessage(IDVariant Message, object Sender, IDDocument Document)
        {
            this.SendMessage(Message, Sender, Document, new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant());
        }

        public void SendMessage(IDVariant Message, object Sender, IDDocument Document, IDVariant Par1)
        {
            this.SendMessage(Message, Sender, Document, Par1, new IDVariant(), new IDVariant(), new IDVariant());
        }

        public void SendMessage(IDVariant Message, object Sender, IDDocument Document, IDVariant Par1, IDVariant Par2)
        {
            this.SendMessage(Message, Sender, Document, Par1, Par2, new IDVariant(), new IDVariant());
        }

        public void SendMessage(IDVariant Message, object Sender, IDDocument Document, IDVariant Par1, IDVariant Par2, IDVariant Par3)
        {
            this.SendMessage(Message, Sender, Document, Par1, Par2, Par3, new IDVariant());
        }

        public void SendMessage(IDVariant Message, object Sender, IDDocument Document, IDVariant Par1, IDVariant Par2, IDVariant Par3, IDVariant Par4)
        {
            // A Sender that is not a WebForm is passed on as null. The message reaches only a
            // hosted WebForm, never a custom element, and is dropped when no form is attached.
            WebForm frmSender = null;
            if ((Sender != null) && (Sender is WebForm))
            {
                frmSender = (WebForm) Sender;
            }
            if (this.pSubForm != null)
            {
                this.pSubForm.OnSendMessage(Message, frmSender, Document, Par1, Par2, Par3, Par4);
            }
        }

        public void set_Flags(int flags)
        {
        }

        public override void set_Height(int h)
        {
            // An equal height returns early, with no change bit and no subform resize. Bit 0 here
            // is this class's own height bit, while base.set_Height updates the parent's frame
            // entry and Height. The subform is resized after that, so it receives the new height.
            if (this.Height != h)
            {
                this.set_RD(true);
                this.RD3Change(0);
                base.set_Height(h);
                if (this.pSubForm != null)
                {
                    this.pSubForm.Resize(this.Width, this.Height);
                }
            }
        }

        public void SetIntForm(WebForm newf)
        {
            // Passing the form that is already attached does nothing. A new form goes through Init
            // with its own MainFrm, while null detaches the form but leaves any custom element in
            // place. In both cases the next render sends csf and a full subtree.
            if (!object.ReferenceEquals(newf, this.pSubForm))
            {
                if (newf != null)
                {
                    this.Init(newf, newf.MainFrm);
                }
                else
                {
                    this.pSubForm = null;
                }
                this.SubFormChanged = true;
            }
        }

        public override void set_Width(int w)
        {
            // This mirrors set_Height but uses bit 1, and the subform is resized only after
            // base.set_Width has stored the new width.
            if (this.Width != w)
            {
                this.set_RD(true);
                this.RD3Change(1);
                base.set_Width(w);
                if (this.pSubForm != null)
                {
                    this.pSubForm.Resize(this.Width, this.Height);
                }
            }
        }
    }
}
