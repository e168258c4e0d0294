/*
 * Holds a panel field group's header settings and its two rectangles, one for list layout and one
 * for form layout. Setters record which property changed by calling RD3Change, and
 * RD3RenderDifference later writes either the whole group, leaving out several default values, or
 * only the changed properties, then clears the record. Render writes the classic HTML header using
 * the rectangle of the panel's current layout. Resize rebuilds the list rectangle from the columns
 * of the group's fields. Parent must be set before Resize, Render, IsVisible or GetRD3Ident are
 * called.
 */
using System;
using System.Collections;
using System.Text;

namespace com.obrivia.ids
{
	/// <summary>
	/// A group of fields of a panel: a header drawn over its fields (over the columns in list
	/// layout, as a frame in form layout), that can be collapsed. Flags: 1 enabled, 2 visible.
	/// </summary>
	[Serializable]
	public class PGroup
	{
		internal IDPanel Parent;
		internal int Index;
		public string iGuid = "";
		public string Header = "";
		public string Tooltip = "";
		public string Image = "";
		public int VisualStyle;
		/// <summary>
		/// The value 3 sets both bits, so a new group starts enabled and visible.
		/// </summary>
		public int Flags = 3;
		public int RoleFlags = -1;
		public int DesignFlags = -1;
		public int HeaderWidth;
		public int HeaderHeight;
		public int ListHdrPos;
		public int FormHdrPos;
		/// <summary>
		/// -1 means the group shows on every page, because IsVisible hides a group only when Page
		/// is greater than -1.
		/// </summary>
		public int Page = -1;
		public int ListLeft;
		public int ListHeight;
		public bool Collapsible;
		public bool Collapsed;
		public bool ExpandOnError = true;
		internal bool AlreadyRendered;
		private string iClassName = "";
		// list rectangle [0] and form rectangle [1]
		private Rect[] Rects = new Rect[] { new Rect(), new Rect() };
		/// <summary>
		/// Set while any bit of RD3PropChg is set; the bits are indexed by the RD3Glb.PGR_
		/// constants.
		/// </summary>
		private bool RD3Changed;
		private BitArray RD3PropChg = new BitArray(RD3Glb.PGR_MAXPROPS);

		/// <summary>
		/// Any PanMode other than 0 selects the form rectangle. The stored object itself is
		/// returned, so Resize changes the group through it.
		/// </summary>
		public Rect GrpRect(int PanMode)
		{
			return Rects[PanMode == 0 ? 0 : 1];
		}

		public void set_GrpRect(int PanMode, Rect r)
		{
			// A clone is stored, so later edits to the caller's Rect do not move the group. In
			// list layout Left and Height are also copied to ListLeft and ListHeight, and Render
			// takes its list height from ListHeight.
			Rects[PanMode == 0 ? 0 : 1] = (Rect) r.Clone();
			if (PanMode == 0)
			{
				ListLeft = r.Left;
				ListHeight = r.Height;
				RD3Change(RD3Glb.PGR_LISTLEFT);
			}
			else
				RD3Change(RD3Glb.PGR_FORMLEFT);
		}

		public void set_Collapsible(bool value)
		{
			Collapsible = value;
			RD3Change(RD3Glb.PGR_COLLAPSIBLE);
		}

		public void set_Collapsed(bool value)
		{
			set_Collapsed(value, false);
		}

		/// <summary>
		/// Collapses or expands the group; fromClient is true when the browser already shows the
		/// new state, so nothing is sent back.
		/// </summary>
		public void set_Collapsed(bool value, bool fromClient)
		{
			// Collapsing is refused unless the group is collapsible, while expanding is always
			// allowed. An unchanged value returns before anything is flagged.
			if (value && !Collapsible) return;
			if (Collapsed == value) return;
			Collapsed = value;
			if (!fromClient)
				RD3Change(RD3Glb.PGR_COLLAPSED);
			// The panel is still flagged through set_RD(true) when the change came from the
			// browser.
			if (Parent != null)
				Parent.set_RD(true);
		}

		public string ClassName()
		{
			return iClassName;
		}

		public void set_ClassName(string NewClass)
		{
			// Null becomes an empty string, so the Length checks in Render and SetRD3Property
			// never see null.
			iClassName = NewClass == null ? "" : NewClass;
			RD3Change(RD3Glb.PGR_CLASSNAME);
		}

		/// <summary>
		/// The panel was resized: the list rectangle follows the columns of the group.
		/// </summary>
		internal void Resize()
		{
			// Example: two group fields at ListLeft 100 (width 50) and 160 (width 40) give left
			// 100 and right 200, so the width is 100. With the row selector shown, Left becomes
			// 80. Top and Height are not touched.
			int left = -1, right = -1;
			for (int i = 0; i < Parent.UFields(); i++)
			{
				PField f = Parent.bFields(i);
				// Fields of other groups are skipped, and so are fields without bit 65536 in their
				// Flags.
				if (f.Group != Index || (f.Flags & 65536) == 0) continue;
				if (left == -1 || f.ListLeft < left) left = f.ListLeft;
				if (f.ListLeft + f.ListWidth > right) right = f.ListLeft + f.ListWidth;
			}
			// No qualifying field leaves left at -1, and the rectangle stays as it was.
			if (left == -1) return;
			Rect r = GrpRect(0);
			r.Left = left - (Parent.ShowRowSelector ? 20 : 0);
			r.Width = right - left;
			ListLeft = r.Left;
			RD3Change(RD3Glb.PGR_LISTLEFT);
		}

		internal bool IsVisible()
		{
			if ((Flags & 2) == 0) return false;
			// The page test applies only in form layout (PanelMode 1).
			if (Page > -1 && Parent.PanelPage != Page && Parent.PanelMode == 1) return false;
			return true;
		}

		public void Render(WebEntryPoint w, WebForm pForm)
		{
			Render(w, pForm, -1, -1);
		}

		/// <summary>
		/// Writes the group header (classic HTML). In list layout left and width, when given,
		/// replace the list rectangle's (fixed columns and scrolling area).
		/// </summary>
		public void Render(WebEntryPoint w, WebForm pForm, int left, int width)
		{
			if (!IsVisible()) return;
			int mode = Parent.PanelMode == 0 ? 0 : 1;
			// The copy lets the left and width overrides apply without changing the stored
			// rectangle.
			Rect r = (Rect) GrpRect(mode).Clone();
			if (mode == 0)
			{
				if (left != -1) r.Left = left;
				if (width != -1) r.Width = width;
				r.Height = ListHeight;
			}
			// A zero or negative size writes no HTML at all.
			if (r.Width <= 0 || r.Height <= 0) return;
			int vs = VisualStyle;
			w.WriteStr("<div id=\"G" + Parent.FrIndex + "_" + Index + "\" class=\"VSH" + vs + (iClassName.Length > 0 ? " " + iClassName : "") + "\"");
			if (Tooltip.Length > 0)
				w.WriteStr(" title=\"" + Glb.HTMLEncode(Tooltip) + "\"");
			w.WriteStr(" style=\"position:absolute;left:" + r.Left + "px;top:" + r.Top + "px;width:" + r.Width + "px;height:" + r.Height + "px");
			if (mode == 1)
				w.WriteStr(";border:1px solid #c0c0c0");
			if (Image.Length > 0)
				w.WriteStr(";background-image:url(images/" + Image + ");background-repeat:no-repeat");
			w.WriteStr("\">");
			w.WriteStr(Glb.HTMLEncode(Header));
			w.WriteStr("</div>");
		}

		internal string GetRD3Name()
		{
			return "grp";
		}

		public string GetRD3Ident()
		{
			return GetRD3Name() + ":" + Index + ":" + Parent.FrIndex + ":" + Parent.Parent.FormIdx;
		}

		internal void RD3Change(int idx)
		{
			RD3PropChg[idx] = true;
			RD3Changed = true;
		}

		/// <summary>
		/// Writes the group (full tree) or its changed properties ("chg") under pnode; returns
		/// true when something was written.
		/// </summary>
		internal bool RD3RenderDifference(XMLNode pnode, bool fulltree)
		{
			// Returns false and writes nothing when there are no pending changes.
			if (!fulltree && !RD3Changed) return false;
			XMLNode node = pnode.AddNewElement(fulltree ? GetRD3Name() : "chg");
			node.SetAttribute("id", GetRD3Ident());
			for (int a = 0; a < RD3PropChg.Length; a++)
				if (RD3PropChg[a] || fulltree)
					SetRD3Property(a, node, fulltree);
			// Clearing the flags here means the next pass sends only later changes; a full tree
			// also discards any changes still pending.
			RD3Changed = false;
			RD3PropChg.SetAll(false);
			return true;
		}

		private void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch (idx)
			{
				case RD3Glb.PGR_HEADER:
					t.SetAttribute("cap", Header);
					break;
				case RD3Glb.PGR_TOOLTIP:
					if (Tooltip.Length == 0 && nodef) return;
					t.SetAttribute("tip", Tooltip);
					break;
				case RD3Glb.PGR_VISUALSTYLE:
					t.SetAttribute("sty", Parent.MainFrm.VisualStyleList.GetTrueIdx(VisualStyle).ToString());
					break;
				case RD3Glb.PGR_CLASSNAME:
					if (iClassName.Length == 0 && nodef) return;
					t.SetAttribute("cln", iClassName);
					break;
				case RD3Glb.PGR_PAGE:
					if (Page == -1 && nodef) return;
					t.SetAttribute("pag", Page.ToString());
					break;
				case RD3Glb.PGR_FLAGS:
					// In a full tree, vis is written only when the group is hidden and ena only
					// when it is disabled. For example, Flags 2 (visible but disabled) writes just
					// ena="0".
					if ((Flags & 2) != 0 && nodef) { }
					else t.SetAttribute("vis", ((Flags & 2) != 0) ? "1" : "0");
					if ((Flags & 1) != 0 && nodef) return;
					t.SetAttribute("ena", ((Flags & 1) != 0) ? "1" : "0");
					break;
				case RD3Glb.PGR_IMAGE:
					if (Image.Length == 0 && nodef) return;
					t.SetAttribute("img", Image);
					break;
				case RD3Glb.PGR_LISTHDERPOS:
					if (ListHdrPos == 0 && nodef) return;
					t.SetAttribute("lhp", ListHdrPos.ToString());
					break;
				case RD3Glb.PGR_FORMHDRPOS:
					if (FormHdrPos == 0 && nodef) return;
					t.SetAttribute("fhp", FormHdrPos.ToString());
					break;
				case RD3Glb.PGR_COLLAPSIBLE:
					if (!Collapsible && nodef) return;
					t.SetAttribute("col", Collapsible ? "1" : "0");
					break;
				case RD3Glb.PGR_COLLAPSED:
					if (!Collapsed && nodef) return;
					t.SetAttribute("clp", Collapsed ? "1" : "0");
					break;
				case RD3Glb.PGR_LISTLEFT:
					Rect l = GrpRect(0);
					t.SetAttribute("lle", l.Left.ToString());
					t.SetAttribute("lto", l.Top.ToString());
					t.SetAttribute("lwi", l.Width.ToString());
					t.SetAttribute("lhe", l.Height.ToString());
					break;
				case RD3Glb.PGR_FORMLEFT:
					Rect f = GrpRect(1);
					t.SetAttribute("fle", f.Left.ToString());
					t.SetAttribute("fto", f.Top.ToString());
					t.SetAttribute("fwi", f.Width.ToString());
					t.SetAttribute("fhe", f.Height.ToString());
					break;
			}
		}
	}
}
