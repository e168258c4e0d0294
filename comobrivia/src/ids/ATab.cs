using System;
using System.Web;
using System.Collections;

namespace com.obrivia.ids
{
	[Serializable]
	internal class ATab
	{
		internal string Image = "";
		internal string Header = "";
		internal string Tooltip = "";
		internal string Badge = "";
		internal AFrame Content;
		internal int Flags;
		internal int Style;
		
		//RD
		private bool RD3Changed;
		public bool RD3NewObj;
		public bool RD3DelObj;
		//RD: Bit Array which keeps track which properties have changed
		private BitArray RD3PropChg = new BitArray(6);

		//RD: Node identifier is name:grpidx:tabidx
		public string GetRD3Ident()
		{
			string aframeid = Content.GetRD3Ident();
			int i = aframeid.IndexOf(':');
			return GetRD3Name() + aframeid.Substring(i);
		}

		internal string GetRD3Name()
		{
			return "tab";
		}

		// (re)set all render difference to true
		internal void RD3Change(int idx)
		{
			RD3Change(idx, true);
		}
		// (re)set render difference of a certain property (bit)
		internal void RD3Change(int idx, bool value)
		{
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}

		//RD: Render object differences
		// pnode: current parent difference node
		// returns: true if something changed
		public bool RD3RenderDifference(XMLNode pnode, bool fulltree, WebEntryPoint w)
		{
			XMLNode newnode = null;

			// Check for new node
			if (fulltree) {
				// A full render writes a complete tab element; otherwise only a "chg" element for
				// changed properties.
				newnode = pnode.AddNewElement(GetRD3Name());
			}
			if (newnode == null && RD3Changed)
			{
				newnode = pnode.AddNewElement("chg");
			}
			if (newnode != null) {
				// Ident keeps the content's ":grpidx:tabidx" suffix, e.g. content "frm:2:1" gives
				// "tab:2:1"; Content must be set and its ident must contain ':'.
				newnode.SetAttribute("id", GetRD3Ident()); // "cmd:0"
			}

			bool rtnchanged = RD3Changed;
			// Render full tree, or properties if new node is added
			if (fulltree || RD3Changed)
			{
				int i;
				for (i = 0; i < RD3PropChg.Length; i++)
				{
					// newnode is non-null here because either fulltree or RD3Changed created it
					// above.
					if (RD3PropChg[i] || fulltree)
						SetRD3Property(i, newnode, fulltree, w);
				}
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}
			return rtnchanged;
		}

		// write RD3 property value
		public void SetRD3Property(int idx, XMLNode t, bool nodef, WebEntryPoint w)
		{
			switch (idx)
			{
				case 0: // "Tabbed page frame"
					// Written even in a full render, since the tab is useless without its content
					// reference.
					t.SetAttribute("con", Content.GetRD3Ident()); //any sub class, always render / never remove
				break;
				case 1: // "Image URL"
					if (Image.Length == 0 && nodef) break;
					t.SetAttribute("img", Image); // url
				break;
				case 2: // "Caption"
					if (Header.Length == 0 && nodef) break;
					t.SetAttribute("cap", Header);
				break;
				case 3: // "Tooltip"
					if (Tooltip.Length == 0 && nodef) break;
					t.SetAttribute("tip", Tooltip);
				break;
				case 4: // "Style"
					if (Style == 0 && nodef) break;
					// Style is stored as a local index and mapped to the style list's true index
					// before writing.
					t.SetAttribute("sty", w.VisualStyleList.GetTrueIdx(Style).ToString());
				break;
				case 5: // "Badge"
					if (Badge.Length == 0 && nodef) break;
					t.SetAttribute("bdg", Badge);
				break;
			}
		}
	}
}
