/*
 * Bundles the entry point, a new IMDBObj for each instance and a menu-suppression flag; AppendTo
 * does nothing here and can be overridden.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Resources;
using com.obrivia.ids;

namespace com.obrivia.ids
{
    [Serializable()]
    public class ImdbInit									// ImdbInit Class
	{
        public WebEntryPoint MainFrm;
		public IMDBObj               IMDB       = new IMDBObj();
		public bool                  SuppressMenu = false;

        public ImdbInit(WebEntryPoint p)
	    {
		    MainFrm = p;
	    }

        public virtual void AppendTo(Object Dst)
        {
        }
	}
}
