/*
 * Records one traced request as a list of DTTItem entries plus a stack of procedure guids, and
 * turns that list into HTML, database rows, XML, test code, diffs and a text log. While recording,
 * Add puts each item at the front of Items. EndRequest then reverses the list into arrival order
 * and derives MaxIndLevel and the most severe State. CheckDiff aligns this request with another
 * one through the longest-common-subsequence pairs from GetDiffVector, and wraps unmatched items
 * in ItemType -1 placeholders that Render draws in place of the missing side. ScanProcs builds
 * per-procedure timing records in Procs once per request; RenderProcs, ProcSize and ProcCommand
 * all call or depend on it.
 */
using System;
using System.Collections;
using System.Globalization;
using com.obrivia.ids;
using System.Xml;
using System.Text;
using System.IO;
namespace com.obrivia
{
	/*************************************************************************************************/
	[System.Serializable]
	public class DTTRequest
	{
		/***********************************************************************/
		public const int PRI_NONE    = 0;
		/// <summary>
		/// Name priorities for SetName: a new name replaces the current one only when its priority
		/// is strictly higher than NamePriority.
		/// </summary>
		public const int PRI_ITEM    = 10;
		public const int PRI_DATA    = 30;
		public const int PRI_CMD     = 50;               

		/// <summary>
		/// Values of Matches set by CheckDiff: REQ_MISSING once any item has no counterpart,
		/// REQ_DIFFERS when paired items differ and nothing was found missing.
		/// </summary>
		public const int REQ_MATCHES  = 0;
		public const int REQ_DIFFERS  = 1;
		public const int REQ_MISSING  = 2;

		/// <summary>
		/// Values for Condition; InitRequest sets REQ_ACTIVE.
		/// </summary>
		public const int REQ_ACTIVE   = 1;
		public const int REQ_PASSIVE  = 2;
				
		/***********************************************************************/
		internal int                ID;
		internal string             Name;
		internal string             Description;
		/// <summary>
		/// Smallest MsgType seen among the items, kept by Add and EndRequest; InitRequest starts it
		/// at MSG_TYPE_INFO, and RenderCaption and GetIcon choose icons from it.
		/// </summary>
		internal int                State;
		internal int                Condition;

		internal string             HelpHTML;
		internal bool               HelpHide;
		internal DTTHelpItem        HelpItem;
		internal DTTHelpItem        HelpVerItem;
		
		internal DateTime           StartTime;
		/// <summary>
		/// Milliseconds from GetTickCount taken in InitRequest; EndRequest subtracts it from the
		/// current count to get ElapsedTime.
		/// </summary>
		internal long               StartTicks;
		internal int                ElapsedTime;
		
		internal int                NamePriority;
		internal int                Matches;
		/// <summary>
		/// Database key read back after the insert in SaveToDB; it is separate from ID.
		/// </summary>
		internal int                RequestID;
		
		/// <summary>
		/// Deepest IndLevel among the items, used by Render to pick the indentation step.
		/// </summary>
		internal int                MaxIndLevel;
		/// <summary>
		/// Set by the first ScanProcs call so that Procs is aggregated only once for this request.
		/// </summary>
		internal bool               ProcsScanned;
		
		/// <summary>
		/// DTTItem entries, newest first while recording and oldest first after EndRequest.
		/// </summary>
		internal ArrayList Items      = new ArrayList();
		/// <summary>
		/// Guids of procedures currently entered, most recent at index 0.
		/// </summary>
		internal ArrayList StackTrace = new ArrayList();       
		/// <summary>
		/// Maps a procedure guid to its aggregated DTTItem record built by ScanProcs.
		/// </summary>
		internal Hashtable Procs      = new System.Collections.Hashtable();
		/// <summary>
		/// Cached breakpoint result for HasBP: -1 not yet computed, 0 none found, 1 found.
		/// </summary>
		internal int iHasBP           = -1;        
       
		/***********************************************************************/
		public DTTRequest()
		{
			Matches = REQ_MATCHES;
			HelpHide = false;
		}

		/***********************************************************************/
		internal virtual void RenderCaption(WebEntryPoint w, bool flRefreshDetails, bool flTest)
		{
			w.WriteStr("<script src=\"dtt.js\" type=\"text/javascript\"></script><script type=\"text/javascript\">");
			w.WriteStr("function rotateView() {");
			// rotateView loads the ROTATE URL, with this request's ID appended, into the frame
			// named Detail, looked up by gf in the frames of window.parent.parent.
			w.WriteStr(" gf(window.parent.parent.frames,'Detail').location.href=\""+
        w.UrlFor(Glb.ITEM_DTT, "ROTATE", true)+ID+"\";");
			w.WriteStr("}");
			w.WriteStr("</script></head>");

			// The onload handler sets the page script variable ItemsCount to the item count and,
			// when flRefreshDetails is set, first calls refreshdetails.
			if (flRefreshDetails)
				w.WriteStr("<body onload=\"javascript:refreshdetails();ItemsCount="+Items.Count+"\">");
			else
				w.WriteStr("<body onload=\"ItemsCount="+Items.Count+"\">");
			
			w.WriteStr("<table class=\"ReqHdr\"><tr><td>Request ID: "+ID+" - Name: "+
				Glb.HTMLEncode(Name, false, true) +" - Elapsed: "+ElapsedTime+"ms</td><td>");

			// The warning finder appears when State is at or below MSG_TYPE_WARN, and the error
			// finder only when State equals MSG_TYPE_STOP.
			if (State <= DTTItem.MSG_TYPE_WARN)
			{
				w.WriteStr("<a href=\"javascript:findit('warn')\"><img title=\"Find the warning\" src=\"dttimg/twarn.gif\"></a>&nbsp;");
        if (State == DTTItem.MSG_TYPE_STOP)
  				w.WriteStr("<a href=\"javascript:findit('stop')\"><img title=\"Find the error\" src=\"dttimg/tstop.gif\"></a>&nbsp;");
			}
			
			// The breakpoint finder appears whenever the engine holds at least one breakpoint,
			// whether or not this request hits one.
			if (w.DTTObj.BreakPoints.Count > 0)
  			w.WriteStr("<a href=\"javascript:findit('brkpt')\"><img title=\"Find the next breakpoint\" src=\"dttimg/command.gif\"></a>&nbsp;");
			
        if (flTest)
  			w.WriteStr("<a href=\"javascript:rotateView()\"><img title=\"Rotate frames\" src=\"dttimg/rotate.gif\"></a>&nbsp;");

			w.WriteStr("<a href=\"javascript:showall('block')\"><img title=\"Show all notes\" src=\"dttimg/showall.gif\"></a>");
			w.WriteStr("&nbsp;<a href=\"javascript:showall('none')\"><img title=\"Hide all notes\" src=\"dttimg/hideall.gif\"></a>");
			w.WriteStr("&nbsp;<a href=\"javascript:expall(true)\"><img title=\"Expand all blocks\" src=\"dttimg/expall.gif\"></a>");
			w.WriteStr("&nbsp;<a href=\"javascript:expall(false)\"><img title=\"Compress all blocks\" src=\"dttimg/cmpall.gif\"></a>");
      // One link toggles recurrent events; its title and its image name (with an "h" suffix)
      // follow the current ShowRecurr setting.
      w.WriteStr("&nbsp;&nbsp;<a href=\"" + w.UrlFor(Glb.ITEM_DTT,"RECUR")+ "\"><img title=\"" + 
			  (w.DTTObj.ShowRecurr?"Hide":"Show") + " recurrent events\" src=\"dttimg/trecur" + (w.DTTObj.ShowRecurr?"h":"") + ".gif\"></a>");

			// Both selects submit this form on change, posting FLTMSG and FLTIT to the FORM URL.
			w.WriteStr("</td><td><form class=\"DttFlt\" method=post action=\"" + w.UrlFor(Glb.ITEM_DTT,"FORM")+ "\">");
			
			w.WriteStr("<select class=\"DttFlt\" title=\"Filter Messages\" onchange=\"this.form.submit()\" name=\"FLTMSG\">");
			// Offers levels 0 to MsgLevel inclusive and preselects ShowMsgLevel; only values 0 to
			// 4 get a label, so a higher level renders an option with empty text.
			for (int i=0; i <= w.DTTObj.MsgLevel; i++)
			{
				w.WriteStr("<option value=\""+i+"\""+ (w.DTTObj.ShowMsgLevel == i ? " selected>" : ">"));
				
				switch (i)
				{
					case 0:
						w.WriteStr("None");
						break;
					case 1:
						w.WriteStr("Error");
						break;
					case 2:
						w.WriteStr("Warning");
						break;
					case 3:
						w.WriteStr("Info");
						break;
					case 4:
						w.WriteStr("Verbose");
						break;
				}
			}
			w.WriteStr("</select>&nbsp;");
			
			w.WriteStr("<select class=\"DttFlt\" title=\"Filter Items\" onchange=\"this.form.submit()\" name=\"FLTIT\">");
			// Same scheme for item levels 0 to Level, preselecting ShowLevel; labels exist for 0
			// to 5.
			for (int i=0; i <= w.DTTObj.Level; i++)
			{
				w.WriteStr("<option value=\""+i+"\""+ (w.DTTObj.ShowLevel == i ? " selected>":">"));
				
				switch (i)
				{
					case 0:
						w.WriteStr("None");
						break;
					case 1:
						w.WriteStr("Exceptions");
						break;
					case 2:
						w.WriteStr("Procedures");
						break;
					case 3:
						w.WriteStr("Ctrl Blocks");
						break;
					case 4:
						w.WriteStr("Queries");
						break;
					case 5:
						w.WriteStr("Statements");
						break;
				}
			}
			w.WriteStr("</select>&nbsp;");
			
			w.WriteStr("</form></td></tr></table></body></html>");
		}

		/*********************/
		internal virtual void Render(WebEntryPoint w, bool ShowTime, string Preidx, DTTRequest CheckReq)
		{
			int idx = 0;
			int idxx = 0;
			DTTItem Item, ItemX, ItemP;
			int curInd;
			IDVariant LastTime = new IDVariant("");
			IDVariant Millis  = new IDVariant(0L);
			bool FoundProcedure;
			bool SkipItem;
			int ForceCbp;
			string RecurGuid = "";
			DTTItem NextItem = null;
			int vNumOpenDiv = 0;
			int vNumOpenDiv2;

			// The scroll handler is attached only when a comparison request is passed in.
			if (CheckReq == null)
			{
				w.WriteStr("<body>");
			}
			else
			{
				w.WriteStr("<body onscroll=\"javascript:onBodyScroll()\">");
			}

			// Indentation per level shrinks as nesting deepens so deep traces still fit; for
			// example MaxIndLevel 50 passes the 20 and 40 thresholds but not 80, giving 4.
			curInd = 16;
			
			idx = 0;
			if (MaxIndLevel > 20)   curInd = 8;
			if (MaxIndLevel > 40)   curInd = 4;
			if (MaxIndLevel > 80)   curInd = 3;
			if (MaxIndLevel > 120)  curInd = 2;
			if (MaxIndLevel > 200)  curInd = 1;

      // Non-empty while a recurrent block is being hidden; it holds the guid of the block's
      // opening item.
      RecurGuid = "";

			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				Item = (DTTItem)ie.Current;
				++idxx;
				SkipItem = false;
				// Filters everything except ItemType 100. Types 48 and 50 are dropped by MsgType
				// against ShowMsgLevel or by a hidden ObjType, other types by Level() against
				// ShowLevel, and type 200 is always dropped.
				if (Item.ItemType != 100)
				{
					if ((Item.ItemType == 48) || (Item.ItemType == 50))
					{
						if (Item.MsgType > w.DTTObj.ShowMsgLevel)   SkipItem = true;
					  if (w.DTTObj.IsMsgHidden(Item.ObjType))     SkipItem = true;
					}
					else
					{
						if (Item.Level() > w.DTTObj.ShowLevel)  SkipItem = true;
					}

					if (Item.ItemType == 200)   SkipItem = true;
				}

				// A placeholder is also filtered by the item it wraps in ObjValue.Value, so it
				// disappears whenever its referent would.
				if (Item.ItemType == -1)
        {
          DTTItem xItem = (DTTItem)Item.ObjValue.Value;
				  if (xItem.ItemType != 100)
				  {
					  if ((xItem.ItemType == 48) || (xItem.ItemType == 50))
					  {
						  if (xItem.MsgType > w.DTTObj.ShowMsgLevel)   SkipItem = true;
						  if (w.DTTObj.IsMsgHidden(xItem.ObjType))     SkipItem = true;
					  }
					  else
					  {
						  if (xItem.Level() > w.DTTObj.ShowLevel)  SkipItem = true;
					  }
          }

					if (xItem.ItemType == 200)  SkipItem = true;
        }

				// With recurrent events hidden, an ItemType 1 with ObjType 1 starts a hidden span
				// and records its guid. Everything after it is skipped up to and including an
				// ItemType 2 with ObjType 1 and the same guid. Items already skipped by the
				// filters above are not examined here.
				if (!SkipItem && !w.DTTObj.ShowRecurr)
				{
					if (!RecurGuid.Equals(""))
					{
						if (Item.ItemType == 2 && Item.ObjGuid.Equals(RecurGuid) && 
							  Item.ObjType == 1)
							RecurGuid = "";

						SkipItem = true;
					}
					else if (Item.ItemType == 1 && Item.ObjType == 1)
					{
						RecurGuid = Item.ObjGuid;
						SkipItem = true;
      }
				}
				
				if (!SkipItem)
				{
					// Visible is the per-item flag changed by ExpandItem and ProcCommand.
					SkipItem = !Item.Visible;
				}

				if (!SkipItem)
				{
				  // idx counts only rendered items and is the index passed to DTTItem.Render.
				  ++idx;
				  FoundProcedure = false;

				  // A placeholder whose IndLevel is not -999 is drawn as the item it wraps, with
				  // FoundProcedure set. The wrapped item's ForceCbp is held aside and cleared to
				  // -1 while it renders, then restored after rendering; -999 placeholders render
				  // themselves.
				  ForceCbp = Item.ForceCbp;
				  if (Item.ItemType == -1 && Item.IndLevel != -999)
				  {
					  Item = (DTTItem)Item.ObjValue.Value;
					  ForceCbp = Item.ForceCbp;
					  Item.ForceCbp = -1;
					  FoundProcedure = true;
				  }

          // For ItemType 3, ItemP becomes the entry that follows the current one in Items, found
          // by rescanning the list from its start; otherwise it is null.
          if (Item.ItemType == 3)
          {
            IEnumerator iex = Items.GetEnumerator();
            while (iex.MoveNext())
            {
              if (iex.Current == ie.Current)
                break;
            }
            if (iex.MoveNext())
              ItemP = (DTTItem)iex.Current;
            else
              ItemP = null;
          }
          else
            ItemP = null;

				  // DTTItem.Render returns the updated count of open divs. NextItem holds the
				  // entry from the previous iteration.
				  vNumOpenDiv = Item.Render(w, Preidx, idx, curInd, LastTime, ShowTime, Millis, FoundProcedure,
        NextItem, ItemP, vNumOpenDiv);

				  // Close open divs for procedures
				  if ((Item.ItemType == 6) || (Item.ItemType == 2) ||
					     (Item.ItemType == 9) || (Item.ItemType == 23))
				  { 
					  // For closing types 6, 2, 9 and 23, rescans Items from the start up to the
					  // current item and keeps the last matching opener. For 6 that is a type 3
					  // with the same guid and IndLevel; for 2, a type 1 with the same guid at the
					  // same or lower IndLevel. For 9, any type 13, 17, 27 or 24 at a lower
					  // IndLevel, and for 23 the same without 24.
					  ItemX = null;
					  IEnumerator iex = Items.GetEnumerator();
					  while (iex.MoveNext())
					  {
						  ItemX = (DTTItem)iex.Current;
						  if ((Item.ItemType == 6) && (ItemX.ItemType == 3) &&
							     (ItemX.ObjGuid.Equals(Item.ObjGuid)) && (ItemX.IndLevel == Item.IndLevel))
						  {
              ItemP = ItemX;
						  }
						  if ((Item.ItemType == 2) && (ItemX.ItemType == 1) &&
							     (ItemX.ObjGuid.Equals(Item.ObjGuid)) && (ItemX.IndLevel <= Item.IndLevel))
						  {
              ItemP = ItemX;
						  }
						  if (Item.ItemType == 9)
						  {
							  if ((ItemX.ItemType == 13) || (ItemX.ItemType == 17) ||
          					(ItemX.ItemType == 27) || (ItemX.ItemType == 24))
           			{
								  if (ItemX.IndLevel < Item.IndLevel)
								  {
              		  ItemP = ItemX;
								  }
							  }
						  }
						  if (Item.ItemType == 23)
						  {
							  if ((ItemX.ItemType == 13) || (ItemX.ItemType == 17) ||
          					(ItemX.ItemType == 27))
           			{
								  if (ItemX.IndLevel < Item.IndLevel)
								  {
              		  ItemP = ItemX;
								  }
							  }
						  }
						  if (ItemX == Item)
						  {
							  break;
						  }
					  }
  					
  					if (ItemP != null)
  					{
              // Closes divs from the opener's NumOpenDiv up to vNumOpenDiv - 1, one less for types
              // 9 and 23. Example: opener NumOpenDiv 3 and vNumOpenDiv 6 on a type 2 closes three
              // divs, leaving 3; on a type 9 it closes two, leaving 4.
              int fromNumOpenDiv = ItemP.NumOpenDiv;
              int toNumOpenDiv = vNumOpenDiv - 1 - ((Item.ItemType == 9) || (Item.ItemType == 23) ? 1 : 0);
              
              vNumOpenDiv2 = fromNumOpenDiv;
              while (vNumOpenDiv2 <= toNumOpenDiv)
              {
  						  w.WriteStr("</div>");
                vNumOpenDiv--;
                vNumOpenDiv2++;
              }
  					}
			    }
					
				  // These item types each close exactly one div.
				  if (Item.ItemType == 14 ||
          			Item.ItemType == 18 ||
                Item.ItemType == 28 ||
                Item.ItemType == 26)
				  {
            w.WriteStr("</div>");
            vNumOpenDiv--;
				  }

				  Item.ForceCbp = ForceCbp;
        }

		    // Updated for every entry, including skipped ones.
		    NextItem = Item;
			}

			w.WriteStr("</body></html>");
		}

		/*********************/
		internal virtual long GetTickCount()
		{
      // DateTime ticks are 100 ns units counted from year 1. Subtracting the tick value of
      // 1970-01-01 and dividing by 10000 gives milliseconds since the Unix epoch on the local
      // clock.
      return (DateTime.Now.Ticks - 621355968000000000L) / 10000;
		}

		/*********************/
		internal virtual void InitRequest(int vID)
		{
			// The default name uses PRI_NONE, so any SetName call with a positive priority
			// replaces it.
			ID = vID;
			Name = "Request " + ID;
			StartTime = new DateTime(System.DateTime.Now.Ticks);
			StartTicks = GetTickCount();
			NamePriority = PRI_NONE;
			Condition = REQ_ACTIVE;
			State = DTTItem.MSG_TYPE_INFO;
		}

		/*********************/
		internal virtual void EndRequest()
		{
			// Must run once at the end of recording: it fixes ElapsedTime and raises MaxIndLevel
			// from its current value. Rebuilding the list by inserting each item at index 0 flips
			// the newest-first order into arrival order, so a second call would flip it back.
			ElapsedTime = (int)(GetTickCount() - StartTicks);
			ArrayList Reversed = new ArrayList();
			
			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
				if (Item.IndLevel > MaxIndLevel)    MaxIndLevel = Item.IndLevel;
				if (Item.MsgType < State)           State = Item.MsgType;
				Reversed.Insert(0, Item);
			}
			Items = Reversed;
		}
		
		/*********************/
		internal virtual void SetName(string NewName, string NewDescription, int Priority)
		{
			// Equal priority keeps the earlier name. Example: a name set with PRI_DATA is replaced
			// by one with PRI_CMD, but not by a later PRI_ITEM or PRI_DATA name.
			if (Priority <= NamePriority)  return;
			Name = NewName;
			Description = NewDescription;
			NamePriority = Priority;
		}

		/*********************/
		internal virtual void Add(DTTItem AttItem)
		{
			// Newest item goes first; EndRequest restores arrival order.
			Items.Insert(0, AttItem);
			if (AttItem.MsgType < State)  State = AttItem.MsgType;
		}

		/*********************/
		internal virtual bool EnterProc(string Guid, DTTEngine Parent)
		{
			// Pushes the guid, then counts its occurrences on the stack including this one. With
			// MaxStackLoops 3, the fourth nested entry of the same guid returns false; the guid
			// stays pushed even then.
			StackTrace.Insert(0, Guid);
			
			int num = 0;
			IEnumerator ie = StackTrace.GetEnumerator();
			while (ie.MoveNext())
			{
				if (((string)ie.Current).Equals(Guid))  num++;
			}
			if (Parent.MaxStackLoops > 0 && num > Parent.MaxStackLoops)  return false;
			
			return true;
		}

		/*********************/
		internal virtual void ExitProc(string Guid)
		{
			// Removes the most recent occurrence, the one nearest index 0; the method returns
			// right after Remove, so the enumerator is never advanced over the changed list.
			IEnumerator ie = StackTrace.GetEnumerator();
			while (ie.MoveNext())
			{
				if (((string)ie.Current).Equals(Guid))
				{
					StackTrace.Remove(ie.Current);
					return;
				}
			}

			// An unknown guid leaves the stack unchanged and is reported on standard error.
			Console.Error.WriteLine("[DTTRequest::ExitProc] Guid " + Guid + " not found!!!");
			Console.Error.Flush();
		}

		/*********************/
		internal virtual string GetIcon()
		{
			return GetIcon(0);
		}

		internal virtual string GetIcon(int icontype)
		{
			// An empty request shows the empty icon whatever its State; a State other than info,
			// stop or warn yields an empty string.
			if (Items.Count == 0)  return ("empty.gif");

      switch (State)
      {
      case DTTItem.MSG_TYPE_INFO:
        return ("info.gif");
      case DTTItem.MSG_TYPE_STOP:
        return ("stop.gif");
      case DTTItem.MSG_TYPE_WARN:
        return ("warn.gif");
      default:
        return "";
      }
    }

		/*********************/
		internal virtual void SaveToDB(DTTEngine Parent)
		{
			// Does nothing unless the engine has a session ID of at least 1.
			if (Parent.SessionID < 1) return;

			// Parameters are added in the order Name, Description, State, StartTime, ElapsedTime,
			// SessionID, which must match the placeholders of SQLReqInsert.
			Parent.SQLReqInsert.ClearParameters();
			Parent.SQLReqInsert.AddParameter(new IDVariant(Name));
			Parent.SQLReqInsert.AddParameter(new IDVariant(Description));
			Parent.SQLReqInsert.AddParameter(new IDVariant((long)State));
			Parent.SQLReqInsert.AddParameter(new IDVariant(StartTime));
			Parent.SQLReqInsert.AddParameter(new IDVariant((long)ElapsedTime));
			Parent.SQLReqInsert.AddParameter(new IDVariant((long)Parent.SessionID));
    	Parent.DB.ExecuteIDPS(Parent.SQLReqInsert, false);

			// Get inserted request id
      IDCachedRowSet RS = Parent.DB.ExecuteIDPS(Parent.SQLGetReqID, true);      
      if (!RS.EOF()) RS.MoveFirst();
      RequestID = RS.Get(1).intValue();
			
			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
				// Each item is saved with this request passed as its owner and null as the third
				// argument.
				Item.SaveToDB(Parent, this, null);
			}
		}

		/*********************/
		internal virtual void LoadFromDB(DTTEngine Parent, IDCachedRowSet RS)
		{
			// Columns 1 to 6 of the current row supply ID, Name, Description, State, StartTime and
			// ElapsedTime. State is taken from the row, not recomputed from the items.
			ID = RS.Get(1).intValue();
			Name = RS.Get(2).stringValue();
			Description = RS.Get(3).stringValue();
			State = RS.Get(4).intValue();
			StartTime = RS.Get(5).dateValue();
			ElapsedTime = RS.Get(6).intValue();
			
			Parent.SQLItemLoad.ClearParameters();
			Parent.SQLItemLoad.AddParameter(new IDVariant((long)ID));

      // Items are loaded by this request's ID and appended in row order, without the front
      // insertion used by Add.
      IDCachedRowSet RSi = Parent.DB.ExecuteIDPS(Parent.SQLItemLoad, true);
      if (!RSi.EOF()) RSi.MoveFirst();
      
      DTTItem Item;
			if (RSi.RecordCount() > 0)
      {
        while (!RSi.EOF())
			  {
			    Item = new DTTItem();
			    Item.LoadFromDB(Parent, this, null, RSi);
				  Items.Add(Item);
				  RSi.MoveNext();
			  }
      }

			// MaxIndLevel is recomputed from zero so Render can size indentation.
			MaxIndLevel = 0;
			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				Item = (DTTItem)ie.Current;
				if (Item.IndLevel > MaxIndLevel)  MaxIndLevel = Item.IndLevel;
			}
		}

		/*********************/
		internal virtual void TakeSnapshot(XmlDocument XMLdoc, XmlElement XMLtopel)
		{
			// Writes a Request element under XMLtopel with the header fields as attributes and one
			// child per item in list order. ID is not written.
			XmlElement req = XMLdoc.CreateElement("Request");
			XMLtopel.AppendChild(req);
			req.SetAttribute("Name", Name);
			req.SetAttribute("Description", Description);
			req.SetAttribute("State", State+"");
			// StartTime uses DateToStr, the format that LoadSnapshot parses back with StrToDate.
			req.SetAttribute("StartTime", DateToStr(StartTime));
			req.SetAttribute("ElapsedTime", ElapsedTime+"");
			req.SetAttribute("HelpHTML", HelpHTML);
			req.SetAttribute("HelpHide", HelpHide+"");
			
			// HelpVerItem is written under the same test as HelpItem, so whenever HelpItem is set
			// HelpVerItem must be set as well.
			if (HelpItem != null)
			{
				HelpItem.TakeSnapshot(XMLdoc, req, "HelpItem");
				HelpVerItem.TakeSnapshot(XMLdoc, req, "HelpVerifyItem");
			}
			
			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
				Item.TakeSnapshot(XMLdoc, req);
			}
		}

		/*********************/
		internal virtual void LoadSnapshot(XmlElement XMLtopel)
		{
			// Reads the header attributes, then walks the child elements by name. Unknown names
			// and non-element nodes are ignored, and items are appended in document order.
			Name = XMLtopel.GetAttribute("Name");
			Description = XMLtopel.GetAttribute("Description");
			
			State = new IDVariant(XMLtopel.GetAttribute("State")).intValue();
			StartTime = StrToDate(XMLtopel.GetAttribute("StartTime"));
			ElapsedTime = new IDVariant(XMLtopel.GetAttribute("ElapsedTime")).intValue();
			HelpHTML = new IDVariant(XMLtopel.GetAttribute("HelpHTML")).stringValue();
			HelpHide = (new IDVariant(XMLtopel.GetAttribute("HelpHide")).intValue() != 0);

			if (XMLtopel.ChildNodes.Count > 0)
			{
				for (int i = 0; i < XMLtopel.ChildNodes.Count; i++)
				{
					XmlNode XMLnode = XMLtopel.ChildNodes.Item(i);
					if (XMLnode.NodeType == XmlNodeType.Element)
					{
						if (XMLnode.Name.Equals("HelpItem"))
						{
							HelpItem = new DTTHelpItem();
							HelpItem.LoadSnapshot((XmlElement)XMLnode);
						}
						else if (XMLnode.Name.Equals("HelpVerifyItem"))
						{
							HelpVerItem = new DTTHelpItem();
							HelpVerItem.LoadSnapshot((XmlElement)XMLnode);
						}
						else if (XMLnode.Name.Equals("Item"))
						{
            	DTTItem Item = new DTTItem();
							Item.LoadSnapshot((XmlElement)XMLnode, null);
							Items.Add(Item);
						}
					}
				}
			}
			
			// MaxIndLevel is recomputed from zero over the loaded items.
			MaxIndLevel = 0;
			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
				if (Item.IndLevel > MaxIndLevel)  MaxIndLevel = Item.IndLevel;
			}
		}

		/*********************/
		internal virtual string RenderTestCode(DTTEngine Engine, WebEntryPoint w)
		{
      // Concatenates each item's test code in list order.
      DTTItem Item;
			string ret = "";
      bool QuitFound = false;

			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				Item = (DTTItem)ie.Current;
        ret += Item.RenderTestCode(Engine, w);
        if ((Item.ItemType == 200) && (Item.ObjType != 40))
          QuitFound = true;
      }
      
      // A ClickObjectByName('refx') line is appended when no item has ItemType 200 with an ObjType
      // other than 40, and ID is greater than 1.
      if (!QuitFound && ID > 1)
      {
        ret += "    ClickObjectByName('refx');\r\n";
      }
      
			return ret;
		}

		/*********************/
		internal virtual void CheckDiff(DTTRequest chkreq)
		{
			DTTItem It, ItChk;
			int a, b, i;
			IDVariant Each;

			// rShift counts placeholders inserted so far into this request's Items, and lShift
			// those inserted into chkreq.Items; they shift the original indices so each later pair
			// lines up.
			int rShift = 0;
			int lShift = 0;
			
			ArrayList DiffElements = GetDiffVector(chkreq);

			IEnumerator ie = DiffElements.GetEnumerator();
			while (ie.MoveNext())
			{
				Each = (IDVariant)ie.Current;
				// Each pair is encoded as i * 1000000 + j by GetDiffVector. Example: Items A B C
				// against A C gives (0,0) then (2,1); the second pair has a > b, so a placeholder
				// for B is inserted into chkreq at index 1 and lShift becomes 1.
				a = (int)(Each.longValue() / 1000000) + rShift;
				b = (int)(Each.longValue() % 1000000) + lShift;

				if (a != b)
				{
					// Items of this request at indices b to a-1 get placeholders inserted into
					// chkreq at the same indices, so both matched items end up at index a.
					if (a > b)
					{
						for (i = b; i <= (a - 1); i++)
						{
							It = (DTTItem)Items[i];
							ItChk = new DTTItem();
							// A placeholder wraps the missing item in ObjValue.Value with Type 6.
							// IndLevel -999 marks a non-printable referent, which Render draws as
							// the placeholder itself; -1 is used for a type 1 item at IndLevel 1.
							ItChk.ItemType = -1;
							ItChk.MsgType = DTTItem.MSG_TYPE_WARN;
							ItChk.ObjGuid = It.ObjGuid;

							if (!It.IsPrintable())
							{
								ItChk.IndLevel = -999;
							}
							else
							{
							  if (It.ItemType == 1 && It.IndLevel == 1)
								{
                  ItChk.IndLevel = -1;
							  }
							}

							ItChk.ObjValue.Type = 6;
							ItChk.ObjValue.Value = It;
							chkreq.Items.Insert(i, ItChk);
							Matches = REQ_MISSING;
							// ForceCbp 6 marks the item that has no counterpart.
							It.ForceCbp = 6;
						}
						lShift = lShift + a - b;
					}
					else
					{
						// Mirror case: chkreq items a to b-1 are wrapped and inserted into this
						// request's Items.
						for (i = a; i <= (b - 1); i++)
						{
							ItChk = (DTTItem)chkreq.Items[i];
							It = new DTTItem();
							It.ItemType = -1;
							It.MsgType = DTTItem.MSG_TYPE_WARN;
							It.ObjGuid = ItChk.ObjGuid;

							if (!ItChk.IsPrintable())
							{
								It.IndLevel = -999;
							}
							else
							{
							  if (ItChk.ItemType == 1 && ItChk.IndLevel == 1)
								{
                  It.IndLevel = -1;
							  }
							}

							It.ObjValue.Type = 6;
							It.ObjValue.Value = ItChk;
							Items.Insert(i, It);
							Matches = REQ_MISSING;
							ItChk.ForceCbp = 6;
						}
						rShift = rShift + b - a;
					}
				}
				else
				{
					// Aligned pairs are compared with IsReallyTheSame. A difference marks both
					// items with ForceCbp 1 and sets REQ_DIFFERS unless REQ_MISSING is already
					// set.
					It = (DTTItem)Items[a];
					ItChk = (DTTItem)chkreq.Items[b];
					if (!It.IsReallyTheSame(ItChk))
					{
						It.ForceCbp = 1;
						ItChk.ForceCbp = 1;
						if (Matches == REQ_MATCHES)
							Matches = REQ_DIFFERS;
					}
				}
			}
		}

		/*********************/
		internal virtual ArrayList GetDiffVector(DTTRequest chkreq)
		{
			// Longest-common-subsequence table: matrix[i][j] is the length of the longest common
			// subsequence of Items[i..] and chkreq.Items[j..]. The extra last row and column stay
			// zero as the base case, and the table needs (len+1)*(lenr+1) ints.
			int i, j;
			int len = Items.Count;
			int lenr = chkreq.Items.Count;
			int[][] matrix = new int[len+1][];
			for (int k=0; k < len+1; k++)  matrix[k] = new int[lenr+1];

			/********* Find the best diff ***************/
			for (i = len - 1; i >= 0; i--)
			{
				for (j = lenr - 1; j >= 0; j--)
				{
					DTTItem a = (DTTItem)Items[i];
					DTTItem b = (DTTItem)chkreq.Items[j];
					if (a.Equals(b))
					{
						matrix[i][j] = 1 + matrix[i + 1][j + 1];
					}
					else
					{
						matrix[i][j] = matrix[i + 1][j] > matrix[i][j + 1] ? matrix[i + 1][j] : matrix[i][j + 1];
					}
				}
			}

			ArrayList result = new ArrayList();

			// Walks forward from (0,0), recording each equal pair in increasing order. On a tie
			// the walk skips an item of this request first.
			i = 0;
			j = 0;
			while ((i < len) && (j < lenr))
			{
				DTTItem a = (DTTItem)Items[i];
				DTTItem b = (DTTItem)chkreq.Items[j];
				if (a.Equals(b))
				{
					// Decoding in CheckDiff by / and % 1000000 holds only while j stays below
					// 1000000.
					result.Add(new IDVariant((long)i * 1000000 + j));
					i++;
					j++;
				}
				else if (matrix[i + 1][j] >= matrix[i][j + 1])
				{
					i++;
				}
				else
				{
					j++;
				}
			}
			return result;
		}


		/*********************/
		internal virtual void DumpGUIDsToFile(StreamWriter outf)
		{
			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
        Item.DumpGUIDsToFile(outf);
			}
		}

		/*********************/
		internal static string DateToStr(System.DateTime value)
		{
			// Formats as day-month-year, then hour:minute:second:fraction, where FFF writes up to
			// three fraction digits without trailing zeros. When the text from position 11 on
			// reads exactly 00:00:00, only the 10-character date is kept.
			DateTimeFormatInfo Fmt = new DateTimeFormatInfo();
			Fmt.TimeSeparator = ":";
			Fmt.DateSeparator = "-";
			string ret = value.ToString("dd-MM-yyyy HH:mm:ss:FFF", Fmt);
			if (ret.Length > 11 && ret.Substring(11).Equals("00:00:00"))  ret = ret.Substring(0, 10);
			return ret;
		}

		/*********************/
		internal static System.DateTime StrToDate(string value)
		{
			// A string that does not match the pattern is reported on standard error and yields
			// new DateTime(0) instead of throwing.
			try
			{
	 			return DateTime.ParseExact(value, "dd-MM-yyyy HH:mm:ss:FFF", null);
			}
			catch (FormatException)
			{
				Console.Error.WriteLine("[DTTRequest::StrToDate] Can't convert " + value + " to Date");
				Console.Error.Flush();
				return new DateTime(0);
			}
		}

		/*********************/
		internal virtual void ExpandItem(string sItemIdx, bool flVisible, bool flAll)
		{
			// sItemIdx is a 1-based position over all entries in Items; text that does not parse
			// leaves it 0.
			int ItemIdx = 0;
			
			try 
			{
				ItemIdx = System.Int32.Parse(sItemIdx);
			} 
			catch (Exception) {}
			
			IEnumerator ie = Items.GetEnumerator();
			int idx = 0;
			int indlevel = 0;
			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
				++idx;
				if (idx == ItemIdx)  indlevel = Item.IndLevel;
				
				// Acts on the items after the target up to the next item back at the target's
				// IndLevel. Hiding or flAll applies to all of them; showing without flAll only
				// affects items exactly one level deeper, or two for ItemType 5. Example: target
				// at level 2 shows level-3 items and leaves level-4 items unchanged.
				if (idx > ItemIdx)
				{
					if (Item.IndLevel == indlevel)  break;
					if (!flAll)
					{
						if (Item.IndLevel != (indlevel+ (Item.ItemType == 5 ? 2 : 1) ))
						{
							if (flVisible)  continue;
						}
					}
					Item.Visible = flVisible;
				}
			}
		}

		/*********************/
    internal virtual void ScanProcs(Hashtable GlbProcs)
    {
			// StackTraceLocal holds the records of procedures open at the current point of the
			// walk, innermost last. TmpID numbers new records 0, 1, 2 in first-seen order, and
			// RenderProcs relies on that numbering.
			ArrayList StackTraceLocal = new ArrayList();
      int TmpID = 0;
      
      if (!ProcsScanned)
      {
      ProcsScanned = true;
      IEnumerator ie = Items.GetEnumerator();

			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
        // On a procedure entry, a record is created on first sight or has RecordCount raised. A
        // new record takes Visible and Collect from the GlbProcs entry, or true when none exists;
        // ObjType 3 is stored as 4.
        if (Item.ItemType == 1)
        {
				  DTTItem LocalItem = (DTTItem)Procs[Item.ObjGuid];
				  if (LocalItem == null)
				  {
				    LocalItem = new DTTItem();
					  LocalItem.ItemType = Item.ItemType;
					  LocalItem.ObjGuid = Item.ObjGuid;
					  LocalItem.ObjName = Item.ObjName;
					  LocalItem.ObjValue = Item.ObjValue;
					  LocalItem.ObjType = (Item.ObjType == 3 ? 4 : Item.ObjType);
					  LocalItem.ObjDescription = Item.ObjDescription;
					  LocalItem.TickCount = Item.TickCount;
					  LocalItem.NetTickCount = Item.TickCount;
					  LocalItem.RecordCount = 1;
					  LocalItem.ItemID = TmpID++;

				    DTTItem GlbItem = (DTTItem)GlbProcs[Item.ObjGuid];
            if (GlbItem == null)
            {
					    LocalItem.Visible = true;
					    LocalItem.Collect = true;
				    }
            else
            {
					    LocalItem.Visible = GlbItem.Visible;
					    LocalItem.Collect = GlbItem.Collect;
            }
            
					  Procs[LocalItem.ObjGuid] = LocalItem;
				  }
				  else
				  {
					  LocalItem.RecordCount++;
					  if (LocalItem.TickCount == 0)  LocalItem.TickCount = Item.TickCount;
					  LocalItem.NetTickCount = Item.TickCount;
				  }
				  
				  // The caller's net time gains the span since its NetTickCount mark, and the mark
				  // is zeroed. Example: A enters at 100 and B at 130, so A gains 30.
				  if (StackTraceLocal.Count > 0)
				  {
				    DTTItem CallerItem = (DTTItem)StackTraceLocal[StackTraceLocal.Count-1];
				    CallerItem.TotalNetTickCount += Item.TickCount - CallerItem.NetTickCount;
				    CallerItem.NetTickCount = 0;
				  }
				  StackTraceLocal.Add(LocalItem);
			  }
        
			  // On an exit, TotalTickCount gains the time since the entry mark and
			  // TotalNetTickCount the time since the net mark. Continuing the example, B exits at
			  // 150 (gross 20, net 20) and A exits at 160: gross 60, net 30 + 10 = 40.
			  if (Item.ItemType == 2)
			  {
			    DTTItem LocalItem = (DTTItem)Procs[Item.ObjGuid];
          if (LocalItem != null)
          {
            // An exit item carrying TotalTickCount above zero is counted as a call as well and
            // pushed before its totals are applied.
            if (Item.TotalTickCount > 0)
            {
  				    LocalItem.RecordCount++;
            	if (LocalItem.TickCount == 0)  LocalItem.TickCount = Item.TotalTickCount;
            	LocalItem.NetTickCount = Item.TotalTickCount;
            	if (StackTraceLocal.Count > 0)
            	  ((DTTItem)StackTraceLocal[StackTraceLocal.Count-1]).NetTickCount = 0;
					    StackTraceLocal.Add(LocalItem);
            }
					  LocalItem.TotalTickCount += Item.TickCount - LocalItem.TickCount;
            LocalItem.TickCount = 0;
            LocalItem.TotalNetTickCount += Item.TickCount - LocalItem.NetTickCount;
          }
            
          // Pops records up to and including the one with this guid, then restarts the new top's
          // net mark at this exit's TickCount.
          while (StackTraceLocal.Count > 0)
          {
            DTTItem TopItem = (DTTItem)StackTraceLocal[StackTraceLocal.Count-1];
            StackTraceLocal.RemoveAt(StackTraceLocal.Count-1);
            if (TopItem.ObjGuid.Equals(Item.ObjGuid))
            {
              if (StackTraceLocal.Count > 0)
                ((DTTItem)StackTraceLocal[StackTraceLocal.Count-1]).NetTickCount = Item.TickCount;
              break;
            }
          }
			  }
			}
      }
    }
    
		/*********************/
    internal virtual void RenderProcs(WebEntryPoint w, Hashtable GlbProcs)
    {
      // Aggregates first, then prints one row per record in ItemID order 0 to Count-1, searching
      // the values for each ID.
      ScanProcs(GlbProcs);
      
      ICollection coll = Procs.Values;
      w.WriteStr("<table cellspacing=0 cellpadding=0 class=\"ProcTable\">");
      w.WriteStr("<tr><td class=\"ProcHdr\">Method Name</td><td class=\"ProcHdr\" style=\"text-align:right\">Time</td>");
      w.WriteStr("<td class=\"ProcHdr\" style=\"text-align:right\">Time Total</td><td class=\"ProcHdr\" style=\"text-align:right\">Call Count</td>");
      w.WriteStr("<td class=\"ProcHdr\" style=\"text-align:center\"><a onclick=\"parent.ReqRef.setTimeout('location.reload(false)',200);\" href=\"" + w.UrlFor(Glb.ITEM_DTT,"RESPRC"+ID) + "\"><img alt=\"WARNING: Click to reset all methods status!\" src=\"dttimg/mno.gif\" border=0></a></td></tr>");

      for (int ti=0; ti < Procs.Count; ti++)
      {
       IEnumerator ie = coll.GetEnumerator();

			 while (ie.MoveNext())
			 {
			 DTTItem Item = (DTTItem)ie.Current;
        if (Item.ItemID == ti)
        {
        Item.RenderProc(w,ID);
			  break;
			  }
			 }
      }
    }

		/*********************/
    internal virtual void ProcCommand(string cmd, Hashtable GlbProcs)
    {
      // The command is a 3-character type followed by a 36-character guid; an unknown guid does
      // nothing.
      string Type = cmd.Substring(0,3);
      string Guid = cmd.Substring(3,36);
      
      DTTItem LocalItem, GlbItem;
      LocalItem = (DTTItem)Procs[Guid];
      if (LocalItem != null)
      {
        if (Type.Equals("VIS"))
        {
          // After toggling the record, visibility of every item is recomputed from GlbProcs. After
          // an entry or exit item whose global record is hidden, the following items are hidden
          // until one at or above its IndLevel appears; the triggering item itself stays visible.
          LocalItem.Visible = !LocalItem.Visible;

          bool Visible = true;
				  bool VisibilityChanged = false;
        int IndLevel = 0;

          IEnumerator ie = Items.GetEnumerator();
			    while (ie.MoveNext())
			    {
			    DTTItem Item = (DTTItem)ie.Current;
            if (Visible)
            {
              if ((Item.ItemType == 1) || (Item.ItemType == 2))
              {
				        GlbItem = (DTTItem)GlbProcs[Item.ObjGuid];
              if ((GlbItem != null) && (!GlbItem.Visible))
                {
                  Visible = false;
                IndLevel = Item.IndLevel;
				          VisibilityChanged = true;
                } 
              }
            }
            else
            {
              if (Item.IndLevel <= IndLevel)   Visible = true;
            }
				    Item.Visible = (Visible ? true : VisibilityChanged);
				  VisibilityChanged = false;
            
        }
			  }
			  
			  if (Type.Equals("COL"))
			  {
			    LocalItem.Collect = !LocalItem.Collect;
			  }
      }
    }
    
		/*********************/
    internal virtual bool HasBP(WebEntryPoint w)
    {
      return HasBP(w, false);
    }
    
    internal virtual bool HasBP(WebEntryPoint w, bool flForce)
    {
      // The scan stops at the first item whose FindBP result is non-zero. The result is cached in
      // iHasBP, and flForce bypasses the cache.
      if ((iHasBP == -1) || flForce)
      {
        IEnumerator ie = Items.GetEnumerator();
  			while (ie.MoveNext())
  			{
  		    DTTItem Item = (DTTItem)ie.Current;
        if (Item.FindBP(w, Item) != 0)
        {
          iHasBP = 1;
          return true;
        }
      }
        iHasBP = 0;
      }
      
      if (iHasBP != 0)
      {
        return true;
      }
      
      return false;
    }
      
		/*********************/
    internal virtual int ProcSize(Hashtable GlbProcs)
    {
      ScanProcs(GlbProcs);

      // Height grows 20 per procedure plus 32 and is capped at 300; 5 procedures give 132, 14
      // would give 312 and are cut to 300.
      int i = Procs.Count*20 + 32;
      if (i > 300)   i = 300;
      return i;
    }
    
    /*********************/
    public virtual void SaveToFile(int Level, string DTTFileName)
    {
      // Level 4 keeps only ItemType 13 and 19. All levels drop -999 placeholders and types 100,
      // 200 and 4, and nothing is written when no item remains.
      bool Method = Level == 4;
      ArrayList Elements = new ArrayList();
			IEnumerator ie = Items.GetEnumerator();
			while (ie.MoveNext())
			{
				DTTItem Item = (DTTItem)ie.Current;
				if ((Item.ItemType != -1) || (Item.IndLevel != -999))
				{
					if ((Item.ItemType != 100) && (Item.ItemType != 200) &&
							(Item.ItemType != 4))
					{
						if (!Method || (Item.ItemType == 13 || 
                            Item.ItemType == 19))
						{
							Elements.Add(Item);
						}
					}
				}
			}
      if (Elements.Count == 0)   return;

      IDVariant Millis = new IDVariant(0L);
			try
			{
      // Appends to the file. The header line is padded with dashes to 80 characters, and one
      // Millis value is shared across all items; IOException is swallowed, while other exceptions
      // propagate.
      StreamWriter outf = new StreamWriter(DTTFileName, true);

                  StringBuilder sb = new StringBuilder("\n-------- ReqID: "+ID+" - Name: "+Name+" - Time: "+System.DateTime.Now.ToString("dd/MM/yyyy HH\\:mm\\:ss\\.fff")+" ");
                  for (int i= sb.Length; i < 80; i++)   sb.Append("-");
                  outf.WriteLine(sb);

			ie = Elements.GetEnumerator();
      while (ie.MoveNext())
      {
        DTTItem Item = (DTTItem)ie.Current;
        Item.SaveToFile(outf, Millis, Method);
      }
      outf.Close();
      }
      catch (System.IO.IOException)
      {
      }
    }
	}
}
