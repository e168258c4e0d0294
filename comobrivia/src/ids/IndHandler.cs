/*
 * Keeps the indicators of an entry point in an array and reads and writes their enabled state,
 * text, visibility and image for the active form. Every setter also sets MainFrm.RDSB. Render
 * writes the indicators as an HTML table, and RD3RenderDifferences writes them as XML nodes. Slot
 * 0 is skipped by the rendering, presence and per-indicator XML loops.
 */
using System.Web;

namespace com.obrivia.ids
{

    [System.Serializable()]
	public class IndHandler
	{
	    public WebEntryPoint MainFrm;
	    public AIndicator[] Indicators = new AIndicator[0];
        /// <summary>
        /// Index of the indicator that SetSysMsg writes to; 0 or less means there is none, and the
        /// message is only traced.
        /// </summary>
        public int SystemIndicator;
    	/// <summary>
    	/// Static, so one value is shared by every instance.
    	/// </summary>
    	public static int FilledTo;

		public IndHandler(WebEntryPoint p)
	    {
		    MainFrm = p;
			// The size is MAX_INDICATORS + 1 so that indexes 1 to MAX_INDICATORS are usable. With
			// a limit of 0 or less, the array stays empty and both render methods return at once.
			if (p.ParamsObj().MAX_INDICATORS > 0)
				Indicators = new AIndicator[p.ParamsObj().MAX_INDICATORS + 1];
		}

        public virtual void AppendTo(IndHandler Dst)
        {
        }

        public virtual void set_Enabled(int idx, bool bEnabled)
        {
            Indicators[idx].set_bEnabled(MainFrm.ActiveFormIdx(), bEnabled);
            MainFrm.RDSB = true;
        }

        public virtual void set_Text(int idx, string bText)
        {
            Indicators[idx].set_bText(MainFrm.ActiveFormIdx(), bText);
	        MainFrm.RDSB = true;
        }

        public virtual void set_Visible(int idx, bool bVisible)
        {
            Indicators[idx].set_bVisible(MainFrm.ActiveFormIdx(), bVisible);
			MainFrm.RDSB = true;
        }

        public virtual void set_Image(int idx, string bImage)
        {
            Indicators[idx].set_bImage(MainFrm.ActiveFormIdx(), bImage);
			MainFrm.RDSB = true;
        }

        public virtual bool Enabled(int idx)
        {
            return Indicators[idx].bEnabled(MainFrm.ActiveFormIdx());
        }

        public virtual string Text(int idx)
        {
            return Indicators[idx].bText(MainFrm.ActiveFormIdx());
        }

        public virtual bool Visible(int idx)
        {
            return Indicators[idx].bVisible(MainFrm.ActiveFormIdx());
        }

        public virtual string Image(int idx)
        {
            return Indicators[idx].bImage(MainFrm.ActiveFormIdx());
        }

        public virtual void Render()
		{
			if (Indicators.Length <= 0)
				return;
            MainFrm.WriteStr("<table id=IntSBTable style=\"width:100%\"><tr>");
            // Empty slots are skipped; each indicator renders its state for the active form.
            for (int i = 1 ; i < Indicators.Length ; i++)
                if (Indicators[i] != null)
                    Indicators[i].Render(MainFrm.ActiveFormIdx(), MainFrm);
            MainFrm.WriteStr("</tr></table>");
		}

        public virtual bool IsStatusBarPresent()
        {
            for (int i = 1; i < Indicators.Length; i++)
                if (Indicators[i] != null && Indicators[i].bVisible(MainFrm.ActiveFormIdx()))
                    return true;

            return false;
        }


        public virtual void SetSysMsg(string Msg)
        {
            SetSysMsg(Msg, "");
        }

        public virtual void SetSysMsg(string Msg, string ImgIdx)
        {
            // Text and image are set through the normal setters, so the change also sets
            // MainFrm.RDSB.
            if (SystemIndicator > 0)
            {
                if (MainFrm != null)
                    MainFrm.DTTObj.AddMsg(3, "", 21, "IndicatorHandler.SystemMessage", "Set message to: " + Msg + (ImgIdx.Length > 0 ? "(Img=" + ImgIdx + ")" : ""));
                set_Text(SystemIndicator, Msg);
                set_Image(SystemIndicator, ImgIdx);
            }
            else
                if (MainFrm != null)
                    MainFrm.DTTObj.AddMsg(3, "", 22, "IndicatorHandler.SystemMessage", "Message " + Msg + " not added: Indicator Panel not found");
        }



        /*
		* RD3 Rendering
		*/
    
    
		private string GetRD3Name()
		{
			return "inh";
		}

    
		/**
		 * If fulltree is set to true, the full xml tree will be rendered.
		 * This full tree can be used for inserting the whole form into the document/tree.
		 */
        internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
		{
			if (Indicators.Length == 0)
				return false;

			XMLNode ins = null;
			// In full-tree mode, a new "inh" element receives every indicator. Otherwise a single
			// "ins" element with parid "inh" is added, and only when some indicator is new.
			if (fulltree)
				ins = pnode.AddNewElement(GetRD3Name());
			else
			{
				for (int i = 0; i < Indicators.Length; i++)
				{
					if (Indicators[i] != null)
					{
						if (Indicators[i].RD3NewObj)
						{
							ins = pnode.AddNewElement("ins");
							ins.SetAttribute("parid", GetRD3Name());
							break;
						}
					}
				}
			}
            bool RD3retchanged = false;
			XMLNode inhnode = fulltree ? ins : pnode;
			// New indicators render fully into the "ins" node and have their new flag cleared. The
			// others render only their differences, and only those differences make up the return
			// value. When nothing is new, ins stays null and is never used.
			for (int j = 1; j < Indicators.Length; j++)
			{
				if (Indicators[j] != null)
				{
					if (Indicators[j].RD3NewObj)
					{
						Indicators[j].RD3RenderDifferences(ins, true);
                        Indicators[j].RD3NewObj = false; 
                    }
					else
					{
                        RD3retchanged |= Indicators[j].RD3RenderDifferences(inhnode, fulltree);
                    }
                }
			}
            return RD3retchanged;
        }
    
    }
}
