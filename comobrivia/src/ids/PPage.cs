using System;
using System.Collections;
using System.Text;

namespace com.obrivia.ids
{
	/// <summary>
	/// A page of a panel in form layout: its fields show only while it is the panel's active
	/// page (IDPanel.PanelPage). Flags: 1 enabled, 2 visible.
	/// </summary>
	[Serializable]
	public class PPage
	{
		internal IDPanel Parent;
		internal int Index;
		public string iGuid = "";
		public string Header = "";
		public string Tooltip = "";
		public string Image = "";
		public int VisualStyle;
		public int Flags = 3;
		public int RoleFlags = -1;
		public int DesignFlags = -1;
		private bool RD3Changed;
		private BitArray RD3PropChg = new BitArray(RD3Glb.PPG_MAXPROPS);

		/// <summary>
		/// Writes the page tab as a table cell (classic HTML); the image button posts
		/// "page{panel}_{index}", which IDPanel.ProcessRequest turns into set_Page.
		/// </summary>
		public void Render(WebEntryPoint w, WebForm pForm)
		{
			if ((Flags & 2) == 0) return;
			bool active = Parent.PanelPage == Index;
			w.WriteStr("<td class=\"" + (active ? "PanPageSel" : "PanPage") + " VSH" + VisualStyle + "\"");
			if (Tooltip.Length > 0)
				w.WriteStr(" title=\"" + Glb.HTMLEncode(Tooltip) + "\"");
			w.WriteStr(" style=\"white-space:nowrap" + (active ? ";font-weight:bold" : "") + "\">");
			if (!active && (Flags & 1) != 0)
			{
				w.WriteStr("<span style=\"position:relative\"><span style=\"position:absolute;left:0px;top:0px\">");
				w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, Index) + "type=image name=page" + Parent.FrIndex + "_" + Index +
					" src=\"images/tsubmit.gif\" style=\"width:100%;height:18px\"></span></span>");
			}
			if (Image.Length > 0)
				w.WriteStr("<img src=\"images/" + Image + "\" alt=\"\">&nbsp;");
			w.WriteStr(Glb.HTMLEncode(Header, false, true));
			w.WriteStr("</td>");
		}

		internal string GetRD3Name()
		{
			return "pag";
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
		/// Writes the page (full tree) or its changed properties ("chg") under pnode; returns
		/// true when something was written.
		/// </summary>
		internal bool RD3RenderDifference(XMLNode pnode, bool fulltree)
		{
			if (!fulltree && !RD3Changed) return false;
			XMLNode node = pnode.AddNewElement(fulltree ? GetRD3Name() : "chg");
			node.SetAttribute("id", GetRD3Ident());
			for (int a = 0; a < RD3PropChg.Length; a++)
				if (RD3PropChg[a] || fulltree)
					SetRD3Property(a, node, fulltree);
			RD3Changed = false;
			RD3PropChg.SetAll(false);
			return true;
		}

		private void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch (idx)
			{
				case RD3Glb.PPG_HEADER:
					t.SetAttribute("cap", Header);
					break;
				case RD3Glb.PPG_TOOLTIP:
					if (Tooltip.Length == 0 && nodef) return;
					t.SetAttribute("tip", Tooltip);
					break;
				case RD3Glb.PPG_VISUALSTYLE:
					t.SetAttribute("sty", Parent.MainFrm.VisualStyleList.GetTrueIdx(VisualStyle).ToString());
					break;
				case RD3Glb.PPG_FLAGS:
					if ((Flags & 2) == 0 || !nodef)
						t.SetAttribute("vis", ((Flags & 2) != 0) ? "1" : "0");
					if ((Flags & 1) == 0 || !nodef)
						t.SetAttribute("ena", ((Flags & 1) != 0) ? "1" : "0");
					break;
				case RD3Glb.PPG_IMAGE:
					if (Image.Length == 0 && nodef) return;
					t.SetAttribute("img", Image);
					break;
			}
		}
	}
}
