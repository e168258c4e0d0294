using System;
using System.Collections;
namespace com.obrivia.ids
{
	/** Render Difference Event*/
	public class RD3Event
	{
		/** Element Name
		 *  i.e. tbl, tbr, pnl, ... */
		public string Name;
		/** ID of the element */
		public string Ident;
		/** dont send the event */
		public bool DontSend=false;
		/** send the event also in fulltree */
		public bool CanSendInFulltree=false;
		/// <summary>
		/// This is created lazily and stays null until the first attribute is set.
		/// </summary>
		private Hashtable Attributes;
		/** Element attributes setting
         * @param	Name    Attribute Name
         * @param	Value   Attribute Value
		 */
		public void SetAttribute(string Name, string Value)
		{
			if (Attributes==null)
				Attributes=new Hashtable();
			// Setting an existing name again overwrites its previous value.
			Attributes[Name]=Value;
		}

		/** Element sending to parent
		 * @param	pnode   Parent Node
		 */
		public XMLNode Send(XMLNode pnode)
		{
			return Send(pnode, false);
		}
		/** Element sending in FR3 file
		 * @param	pnode           Parent Node
		 * @param	fulltree        sending in .FR3 file
		 */
		public XMLNode Send(XMLNode pnode, bool fulltree)
		{
			// Events are dropped when DontSend is set, or in a full-tree send unless
			// CanSendInFulltree allows them, in which case Send returns null.
			if (fulltree && !this.CanSendInFulltree || DontSend)
				return null;
			XMLNode nd=pnode.AddNewElement(Name);
			nd.SetAttribute("id",Ident);
			if (Attributes!=null)
			{
                // The order of attributes follows the Hashtable's enumeration order, not the order
                // in which they were set.
                foreach (String key in Attributes.Keys)
				{
					string val=(string)Attributes[key];
					nd.SetAttribute(key,val);
				}
			}
			return nd;
		}
				

	}
}
