/*
 * Stores a help item's screen box, display delay, text and hide flag, and saves or restores them
 * as XML attributes. TakeSnapshot and LoadSnapshot use matching attribute names, so a saved
 * element can be read back into an item.
 */
using System;
namespace com.obrivia
{
	[Serializable()]  public class DTTHelpItem
	{
		public int x;
		public int y;
		public int w;
		public int h;
		public double Delay;
		public String Text;
		public bool Hide;

        /// <summary>
        /// The defaults give a 200 by 100 box at 160, 20 that shows for 3 and is visible.
        /// </summary>
        public DTTHelpItem() {
            x = 160;
            y = 20;
            w = 200;
            h = 100;
            Delay = 3d;
            Text = "";
            Hide = false;
        }

        /// <summary>
        /// Adds a new child element named ItemName under XMLtopel, rather than writing onto
        /// XMLtopel itself.
        /// </summary>
        public virtual void TakeSnapshot(System.Xml.XmlDocument XMLdoc, System.Xml.XmlElement XMLtopel, String ItemName) {
            System.Xml.XmlElement XMLitemel = XMLdoc.CreateElement(ItemName);
            XMLtopel.AppendChild(XMLitemel);
            XMLitemel.SetAttribute("Left",Convert.ToString(x));
            XMLitemel.SetAttribute("Top", Convert.ToString(y));
            XMLitemel.SetAttribute("Width", Convert.ToString(w));
            XMLitemel.SetAttribute("Height", Convert.ToString(h));
            XMLitemel.SetAttribute("Text", Text);
            XMLitemel.SetAttribute("Delay", Convert.ToString(Delay));
            // The flag is stored as -1 for true and 0 for false.
            XMLitemel.SetAttribute("Hide", Hide?"-1":"0");
        }

        /// <summary>
        /// Unlike TakeSnapshot, this takes the item's own element, not its parent.
        /// </summary>
        public virtual void LoadSnapshot(System.Xml.XmlElement XMLtopel) {
            x = new IDVariant(XMLtopel.GetAttribute("Left")).intValue();
            y = new IDVariant(XMLtopel.GetAttribute("Top")).intValue();
            w = new IDVariant(XMLtopel.GetAttribute("Width")).intValue();
            h = new IDVariant(XMLtopel.GetAttribute("Height")).intValue();
            // GetAttribute returns an empty string when the attribute is missing.
            Text = XMLtopel.GetAttribute("Text");
            Delay = new IDVariant(XMLtopel.GetAttribute("Delay")).dblValue();
            Hide = new IDVariant(XMLtopel.GetAttribute("Hide")).booleanValue();

        }
    }
}
