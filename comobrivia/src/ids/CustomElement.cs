using System;
using System.Collections;
using System.Text;

namespace com.obrivia.ids
{
	/// <summary>
	/// A client widget shown inside a panel cell (or a subform frame): a class name the browser
	/// builds it from, and named properties kept on both sides. Changed properties go to the
	/// browser as RD3 differences; the browser's changes come back through HandleRD3Event.
	/// </summary>
	[Serializable]
	public class CustomElement
	{
		internal PValue Owner;
		internal string ClassName;
		internal bool RD3NewObj;
		private Hashtable Props = new Hashtable();
		private ArrayList ChangedProps = new ArrayList();

		internal CustomElement(PValue owner, string cls)
		{
			Owner = owner;
			ClassName = cls;
		}

		/// <summary>
		/// The id the browser uses in its events: absolute line, field, frame and form index,
		/// the form way WebEntryPoint.FindCustomElement reads it.
		/// </summary>
		public string GetRD3Ident()
		{
			PField f = Owner.Parent;
			return (Owner.Index + f.Parent.bQueries(0).GetAttRecNumber()) + ":" + f.Index + ":" + f.Parent.FrIndex + ":" + f.Parent.Parent.FormIdx;
		}

		public object Property(string Name)
		{
			return Props[Name];
		}

		public void set_Property(string Name, object Value)
		{
			Props[Name] = Value;
			if (!ChangedProps.Contains(Name))
				ChangedProps.Add(Name);
			if (Owner != null)
				Owner.RD3Change(0);
		}

		/// <summary>
		/// The row was emptied: the properties go and the browser is told so.
		/// </summary>
		public void Clear()
		{
			foreach (object k in Props.Keys)
				if (!ChangedProps.Contains(k))
					ChangedProps.Add(k);
			Props.Clear();
		}

		/// <summary>
		/// Writes the element (full tree: class and every property) or its changed properties
		/// under pnode; returns true when something was written.
		/// </summary>
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
		{
			if (!fulltree && ChangedProps.Count == 0) return false;
			XMLNode node = pnode.AddNewElement(fulltree ? "cel" : "chg");
			node.SetAttribute("id", "cel:" + GetRD3Ident());
			if (fulltree)
				node.SetAttribute("cls", ClassName);
			ICollection names = fulltree ? (ICollection) Props.Keys : ChangedProps;
			foreach (object k in names)
			{
				XMLNode p = node.AddNewElement("prop");
				p.SetAttribute("name", k.ToString());
				object v = Props[k];
				p.SetAttribute("value", v == null ? "" : (v is IDVariant ? ((IDVariant) v).stringValue() : v.ToString()));
			}
			ChangedProps.Clear();
			return true;
		}

		/// <summary>
		/// A change made in the browser: each prop child (name, value) sets the property without
		/// sending it back.
		/// </summary>
		internal void HandleRD3Event(XMLNode node)
		{
			node.Reset();
			while (node.HasNextNode())
			{
				XMLNode p = node.GetNextNode();
				if (p.IsElement() && p.Name().Equals("prop"))
					Props[p.GetAttribute("name")] = new IDVariant(p.GetAttribute("value"));
			}
		}
	}
}
