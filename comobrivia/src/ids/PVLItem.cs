using System;
namespace com.obrivia.ids
{
	/// <summary>
	/// PopUpValueList item
	/// </summary>
	[Serializable()]
	sealed class PVLItem
	{
		internal IDVariant Value;
		internal string Name;
		internal string Description;
		internal string Image;
		internal string iGuid;
		internal string Parent;
		/// <summary>
		/// nº del visualStyle
		/// </summary>
		internal int VisIdx = -1;
		/// <summary>
		/// Adds one "vli" element; each attribute is written only when its value is set, so an
		/// empty item gives a bare element. Always returns true.
		/// </summary>
		internal bool RD3RenderDifference(XMLNode pnode, bool fulltree, WebEntryPoint w)
		{
			XMLNode node = pnode.AddNewElement("vli");
			//. Dibujamos diferencias
			if (Name != null && Name.Length > 0)
			{
				node.SetAttribute("txt", Name);
			}
			if (Value != null && Value.stringValue().Length>0)
			{
				String ValueStr = Value.stringValue();
				// For value types 2 and 4 the decimal dot becomes a comma when the entry point
				// does not use a decimal dot, e.g. "3.5" goes out as "3,5".
				if(!w.UseDecimalDot())
				{	
					//Si es de tipo float o double cambiamos el '.' por la ' ',' en la salida html.
					if (Value.Type == 4 || Value.Type == 2)
						ValueStr = ValueStr.Replace('.', ',');	
				}
				node.SetAttribute("val", ValueStr);
			}
			if (Description != null && Description.Length > 0)
			{
				node.SetAttribute("tip",Description);
			}
			if (Image != null && Image.Length>0)
			{
				node.SetAttribute("img", Image);
			}
			if (this.VisIdx != -1)
			{
				// VisIdx -1 means no style; any other index is mapped through GetTrueIdx before it
				// is written.
				node.SetAttribute("sty", w.VisualStyleList.GetTrueIdx(this.VisIdx).ToString());
			}
			return true;
		}
	}
}
