using System;
using System.Web;
using System.Collections;

#pragma warning disable 1591

namespace com.obrivia.ids
{
	[Serializable()]
	public sealed class OButBar : WebFrame
	{
		/// <summary>
		/// Index of the command set this bar shows; rendered as "cms:" plus this index and left out
		/// of a full render when it is zero.
		/// </summary>
		public int CSetIndex;
		public bool Vertical;
		//RD
		private bool RD3Changed;
		//RD: Bit Array which keeps track which properties have changed
		private BitArray RD3PropChg = new BitArray(2);
		
		//constructor
		public OButBar(WebForm p):base(p) { }
		
		public override bool RD()
		{
			// False until a request has set MainFrm, so no difference is reported before the first
			// request.
			return MainFrm != null && MainFrm.CmdObj.CSetRD(CSetIndex);
		}
		
		public override void Render(WebEntryPoint w, WebForm pForm)
		{
			w.CmdObj.RenderButtonBar(CSetIndex, Vertical, pForm.FormIdx);
		}

		public override void ProcessRequest(WebEntryPoint w, WebForm pForm, HttpRequest r, bool flData)
		{
			MainFrm = w;
			if (!flData)
			{
				// Command processing runs only when flData is false; the frame is still attached
				// to w either way.
				w.CmdObj.ProcessRequest(CSetIndex, pForm, w);
			}
		}

		internal override String GetRD3Name()
		{
			return "bbr";
		}

		// (re)set all render difference to true
		internal void RD3Change(int idx)
		{
			RD3Change(idx, true);
		}
		// (re)set render difference of a certain property (bit)
		internal void RD3Change(int idx, bool value)
		{
			// Bit index must be 0 or 1, the size of RD3PropChg; any other value makes BitArray
			// throw.
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}

		//RD: Render object differences
		// mynode: main parent difference node (may be null in the beginning)
		// pnode: current parent difference node
		// returns: main parent difference node (with or without new element)
		internal override XMLNode RD3RenderDifferences(XMLNode mynode, XMLNode pnode, bool fulltree)
		{
			Parent.MainFrm.CmdObj.DTTTrace(Parent.MainFrm, CSetIndex, 10);

			// Captured before the base call and before the flags are cleared below, so the return
			// value still reflects this object's own changes.
			bool rtnchanged = RD3Changed;
			// Always call subclass method
			XMLNode tmpmynode = base.RD3RenderDifferences(mynode, pnode, fulltree);
			if (mynode == null) mynode = tmpmynode;
			rtnchanged = rtnchanged || tmpmynode != null;

			// Check for new node
			if (mynode == null && RD3Changed)
			{
				// Reached only when the base call added no node and a property changed; pnode must
				// then be non-null.
				mynode = pnode.AddNewElement("chg");
				mynode.SetAttribute("id", GetRD3Ident()); // "cmd:0"
				tmpmynode = mynode;
			}
			// Render full tree, or properties if new node is added
			if (fulltree || RD3Changed)
			{
				int i;
				for (i = 0; i < RD3PropChg.Length; i++)
				{
					if (RD3PropChg[i] || fulltree)
					{
						SetRD3Property(i, mynode, fulltree);
					}
				}
				// Flags are cleared only after writing, so a full render also drops pending
				// partial changes.
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}
			// return null if nothing changed
			if (!rtnchanged) return null;
			return tmpmynode;
		}
		// write RD3 property value
		private void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch (idx)
			{
				case 0: // "Cmd set"
					// In a full render default values are omitted; in a partial render the value
					// is always written so the browser can reset it.
					if (CSetIndex == 0 && nodef) break;
					t.SetAttribute("cms", "cms:" + CSetIndex);
				break;
				case 1: // "Vertical layout"
					if (!Vertical && nodef) break;
					t.SetAttribute("bvr", (Vertical ? "1" : "0"));
				break;
			}
		}
	}
}

#pragma warning restore 1591
