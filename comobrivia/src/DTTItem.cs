/*
 * Holds one node of a recorded execution trace (a procedure call, branch, loop, assignment, query,
 * message or UI snapshot) and turns it into HTML, a plain-text log, XML, database rows or replay
 * script. Items form a tree through SubItem, and the recursive operations (SaveToDB, LoadFromDB,
 * TakeSnapshot, LoadSnapshot) walk that tree depth first. Render carries state between consecutive
 * calls: the count of open block divs it returns, and the extra and LastTick variants it changes
 * in place. The IsReallyTheSame methods compare two traces and set ForceCbp on sub-items that
 * differ, and Render and the Render*Trace helpers then colour those items through Colors.
 */
using System;
using System.Collections;
using System.Text;
using com.obrivia.ids;

namespace com.obrivia
{
	[System.Serializable]
	internal class DTTItem {

		internal DTTItem() { }

		/// <summary>
		/// Writes a collapsed placeholder row: an empty icon, a spacer as wide as the item's
		/// indent, and a dot that links to an expand URL built from previtidx and ReqID.
		/// </summary>
		internal virtual void RenderDots(ids.WebEntryPoint w, int previtidx, int indsize, bool ShowTime, int ReqID) {

			int CurInd = this.IndLevel;

			// An ELSE item is drawn one level to the left of its own IndLevel, so it lines up with
			// the IF it belongs to; Render and SaveToFile apply the same rule.
			if (this.ItemType == DTI_ELSE)
				CurInd--;

			// Indent in pixels: with IndLevel 3 and indsize 20 this gives (3-1)*20+4 = 44; an ELSE
			// at level 3 gets 24.
			int l = (int)((CurInd - 1) * indsize) + 4;

			w.WriteStr("<div class=\"ItemList\"><img align=\"absmiddle\" src=\"dttimg/empty.gif\">");
			// The extra 78 pixels match the width of the two time columns that Render writes when
			// ShowTime is set, so the dot lines up with rendered items.
			w.WriteStr("<span style=\"width:" + (l + (ShowTime ? 78 : 0)) + "px;display:inline-block\"></span>");
			
			w.WriteStr("<a href=\"" + w.UrlFor(Glb.ITEM_DTT, "EXPIT" + previtidx + "REF" + ReqID) + "\" title=\"click to expand\">");
			w.WriteStr("<img align=\"absmiddle\" src=\"dttimg/dot.gif\">");
			w.WriteStr("</a></div>");
			
		}

		/// <summary>
		/// Writes one item's HTML row and returns the updated count of open block divs. An item
		/// that opens a collapsible block leaves its "blk" div open, and the count tells the caller
		/// how many closings are still pending. The extra variant carries a pending icon name from
		/// one call to the next, and LastTick carries the previous item's tick across calls, so
		/// items must be rendered in trace order.
		/// </summary>
		internal virtual int Render(ids.WebEntryPoint w, string itidxspec, int itidx, int indsize,
			IDVariant extra, bool ShowTime, IDVariant LastTick, bool flNullItem, DTTItem previt, DTTItem nextit, int OpenDiv) {
			
			string Note;
			int MyInd, l, bp;
			bool OpenBlock = false;
			bool cp = false;

			// Stores the open-div count as it stood before this item, not including any block this
			// item opens.
			this.NumOpenDiv = OpenDiv;

			// An empty item at level -999 renders nothing and leaves the count unchanged.
			if ((ItemType == DTI_EMPTY) && (IndLevel == -999))
				return OpenDiv;

			// An IF opens a collapsible block only when the next item is a THEN, so an IF with no
			// THEN branch gets no toggle and no nested div.
			if (nextit != null)
				cp = (nextit.ItemType == DTI_THEN);

			if ((ItemType == DTI_CALLPROC) ||
				((ItemType == DTI_IF) && (cp == true)) ||
				(ItemType == DTI_ELSE) ||
				(ItemType == DTI_LOOP) ||
				(ItemType == DTI_WHILE) ||
				(ItemType == DTI_FORLOOP) ||
				(ItemType == DTI_SWITCH)) {
				
				OpenBlock = true;
				// Each block opener adds one to the returned count, matching the "blk" div written
				// near the end of this method.
				OpenDiv++;
			}

			// A THEN item is not drawn. It queues "enter.gif" in extra, and the next rendered item
			// draws that icon in front of its own icon.
			if (ItemType == DTI_THEN) {
				extra.set(new IDVariant("enter.gif"));
				return OpenDiv;
			}

			MyInd = IndLevel;
			if (ItemType == DTI_ELSE)
				MyInd--;

			l = (int)((MyInd - 1) * indsize) + 4;
			// When an icon is queued, the spacer shrinks by 16 pixels (never below 0) to make room
			// for it; for example 44 becomes 28 and 4 becomes 0.
			if (!extra.ToString().Equals("")) {
				l = l - 16;

				if (l < 0)
					l = 0;
			}

			// A ForceCbp set by the comparison methods overrides the breakpoint lookup, so
			// comparison differences are coloured even when no breakpoint matches.
			if (ForceCbp == - 1)
				bp = FindBP(w, this);
			else
				bp = ForceCbp;
			
			// The note is built before the icon is chosen because GetNote sets MsgType to warning
			// when it finds a slow-query sub-item, and that switches the icon below to the warning
			// image.
			Note = GetNote(flNullItem);

			// A gray rule separates top-level procedure calls (IndLevel 1) and empty items at
			// level -1 from the row before them; the first item (itidx 0) gets no rule.
			if (itidx > 0)
				if (((ItemType == DTI_CALLPROC) && (IndLevel == 1)) ||
					((ItemType == DTI_EMPTY) && (IndLevel == -1)))
					w.WriteStr("<hr noshade color=\"gray\" size=1px>");

			// A normal item gets a full row. An item with a note gets a blue left border, and a
			// matching breakpoint sets the row's background colour.
			if (flNullItem == false) {
				w.WriteStr("<div id=dblk" + itidx + " class=\"" + GetItemClass() +
					"\" style=\"" + (Note.Equals("") ? "" : "border-left-color:blue;") +
					(bp != 0 ? "background-color:" + Colors(bp) + ";" : "") + "\">");

				if (ShowTime == true) {
					w.WriteStr("<span class=\"ItemTime\" style=\"width:40px\">" + TickCount + "</span>");
					w.WriteStr("<span class=\"ItemTime\" style=\"width:40px\">");
					// The gap column shows the tick difference only when it exceeds 100; with
					// LastTick 1000 and TickCount 1250 it shows "(250)". LastTick is then moved
					// forward, so the next call measures from this item.
					if ((TickCount - LastTick.intValue()) > 100) w.WriteStr("(" + (TickCount - LastTick.intValue()) + ")");
					w.WriteStr("&nbsp;&nbsp;</span>");
					LastTick.set(new IDVariant(TickCount));
				}

				// When a note exists, the status icon becomes a link that toggles the note div
				// through the page's dt function.
				if (!Note.Equals(""))
					w.WriteStr("<a href=\"javascript:dt('it" + itidx + "')\">");

				if ((MsgType == MT_WARNING) || (MsgType == MT_ERROR))
					w.WriteStr("<img name=\"" +
						((MsgType == MT_WARNING) ? "warn" : "stop") +
						"\" align=\"absmiddle\" src=\"dttimg/" + GetIcon() + "\">");
				else
					w.WriteStr("<img " + (bp != 0 ? "name=\"brkpt\" " : "") + "align=\"absmiddle\" src=\"dttimg/" + GetIcon() + "\">");

				if (!Note.Equals(""))
					w.WriteStr("</a>");

				w.WriteStr("<span style=\"width:" + l + "px;display:inline-block\"></span>");

				// Draws the icon queued by a preceding THEN, ELSE or CASE item and clears it, so
				// the icon is used by exactly one row.
				if (!extra.ToString().Equals("")) {
					w.WriteStr("<img align=\"absmiddle\" src=\"dttimg/" + extra.ToString() + "\">");
					extra.set(new IDVariant(""));
				}

				if (!ObjGuid.Equals(""))
					w.WriteStr("<a href=\"pgid://" + ObjGuid + "\">");

				// Procedure-call icons are named "proc" plus the GUID; RenderProc's findit call
				// looks up the icon by this name.
				w.WriteStr("<img " + ((ItemType == DTI_CALLPROC) ? "name=\"proc" + ObjGuid + "\"" : "") +
							" align=\"absmiddle\" src=\"dttimg/" + GetObjIcon() + "\">");

				if (!ObjGuid.Equals(""))
					w.WriteStr("</a>");

				// The toggle image's id is "t" plus the id of the block div written below, so
				// de('blk...') can switch that div and its icon together.
				if (OpenBlock) {

					w.WriteStr("<img id=tblk" + itidx + itidxspec + " style=\"cursor:hand\"" +
								" onclick=\"de('blk" + itidx + "');\"" +
								" align=\"absmiddle\" src=\"dttimg/cmp.gif\">");
				}

				// The closing span also closes the blue value span that GetName opens for
				// assignments and UI traces.
				w.WriteStr("&nbsp;<span title=\"" + GetTitle() + "\">" + GetName() + "</span></div>");

				if (!Note.Equals("")) {

					// The note is positioned 42 pixels right of the indent, plus 78 when the time
					// columns are shown; for MyInd 3 and indsize 20 without time that is 82
					// pixels.
					w.WriteStr("<div id=\"it" + itidx + itidxspec + "\"" +
						" style=\"left:" + (42 + (indsize * (MyInd - 1)) + (ShowTime == true ? 78 : 0)) + "px\"" +
						" class=\"ItemNote\">");

					w.WriteStr("<table cellpadding=1 cellspacing=0 class=\"NoteTbl\">" + Note + "</table></div>");

				}
			}
			else {
				// A null item keeps its row and breakpoint colour but shows only an empty icon.
				w.WriteStr("<div class=\"ItemList\"" +
					" style=\"" + (bp != 0 ? "background-color:" + Colors(bp) + ";" : "") + "\">");

				w.WriteStr("<img align=\"absmiddle\" src=\"dttimg/empty.gif\">" +
					"</div>");

				if (!Note.Equals("")) {

					w.WriteStr("<div id=\"it" + itidx + itidxspec + "\"" +
						" style=\"left:" + (42 + (indsize * (MyInd - 1)) + (ShowTime == true ? 78 : 0)) + "px\"" +
						" class=\"ItemNote\">");

					// The note is still emitted for a null item, but with white text on a white
					// background, so it takes up space without showing its content.
					w.WriteStr("<table cellpadding=1 cellspacing=0 class=\"NoteTbl\" style=\"background-color:white;color:white\">" + Note + "</table></div>");

				}
			}

			// The block div is left open here; it stays open until the caller writes the closing
			// tags, and the returned count tracks how many are pending.
			if (OpenBlock)
				w.WriteStr("<div id=blk" + itidx + itidxspec + " style=\"display:block\">");

			// ELSE and CASE items queue the "enter.gif" icon for the next row, as THEN does.
			if ((ItemType == DTI_ELSE) || (ItemType == DTI_SWITCHCASE)) {
				extra.set(new IDVariant("enter.gif"));
			}

			return OpenDiv;
		}

		/// <summary>
		/// Maps MsgType to a status icon file name. Any other value, including 0, gives an empty
		/// name, so the image source ends at the folder name.
		/// </summary>
		internal virtual String GetIcon() {
			switch(this.MsgType) {
				case MT_INFO:
				case MT_DEBUG:
					return "info.gif";
				case MT_ERROR:
					return "stop.gif";
				case MT_WARNING:
					return "warn.gif";
			}

			return "";
		}

		/// <summary>
		/// Picks the object icon from ItemType, and for procedure calls, queries and UI traces also
		/// from ObjType. An ObjType with no match in those inner switches breaks out and returns an
		/// empty name.
		/// </summary>
		internal virtual string GetObjIcon() {
			
			switch (this.ItemType) {
				case DTI_LOOPDET: 
					return "loopdet.gif";
				case DTI_CALLPROC:
					switch(this.ObjType) {
						case DTO_EVENT:
							return "event.gif";
						case DTO_RECUR:
							return "event_recur.gif";
						case DTO_FUNCT:
							return "funct.gif";
						case DTO_PROC:
							return "proc.gif";
						case DTO_METHOD:
							return "stmt.gif";
					}
					break;
				case DTI_PROCEND:
					return "exit.gif";
				case DTI_IF:
					return "if.gif";
				case DTI_THEN:
					return "enter.gif";
				case DTI_ELSE:
					return "else.gif";
				case DTI_ENDIF:
					return "exit.gif";
				case DTI_ASSIGNMENT:
					return "assign.gif";
				case DTI_ERROR:
					return "error.gif";
				case DTI_BREAK:
					return "break.gif";
				case DTI_CONTINUE:
					return "cont.gif";
				case DTI_RUNTIMEERR:
					return "stop.gif";
				case DTI_RETURN:
					return "return.gif";
				case DTI_STATEMENT:
					return "stmt.gif";
				case DTI_LOOP:
					return "loop.gif";
				case DTI_LOOPEND:
					return "exit.gif";
				case DTI_QUERYSELECT:
					return "query.gif";
				case DTI_QUERYFROM:
					return "query.gif";
				case DTI_WHILE:
					return "loop.gif";
				case DTI_WHILEEND:
					return "exit.gif";
				case DTI_FORLOOP:
					return "fori.gif";
				case DTI_FORLOOPEND:
					return "exit.gif";
				case DTI_SWITCH:
					return "switch.gif";
				case DTI_SWITCHCASE:
					return "case.gif";
				case DTI_SWITCHEND:
					return "exit.gif";
				
				case DTI_QUERY:
					switch(this.ObjType) {
						case DTQ_DELETE:
							return "qrydel.gif";
						case DTQ_UPDATE:
							return "qryupd.gif";
						case DTQ_INSVALUE:
							return "insval.gif";
						case DTQ_INSROW:
							return "insrow.gif";
						case DTQ_SELECTVALUE:
							return "selvar.gif";
						case DTQ_SELECT:
							return "query.gif";
						case DTQ_IMDB:
							return "query.gif";
					}
					break;
				case DTI_QUERYTIME:
					return "query.gif";
				case DTI_GENTRACE:
					return "msg.gif";
				case DTI_USERTRACE:
					return "user.gif";

				case DTI_UITRACE:
					switch(this.ObjType) {
						case DTO_CLIENT:
							return "cliapp.gif";
						case DTO_FORM:
							return "form.gif";
						case DTO_TRACE:
							return "trace.gif";
						case DTO_PANEL:
							return "panel.gif";
						case DTO_TREE:
							return "tree.gif";
						case DTO_TAB:
							return "tabbed.gif";
						case DTO_COMMAND:
							return "command.gif";
						case DTO_CMDSET:
							return "cmdset.gif";
						case DTO_MENU:
							return "cmdset.gif";
						case DTO_BAR:
							return "cmdset.gif";
						case DTO_POPUP:
							return "cmdset.gif";
						case DTO_UIWARN:
							return "warn.gif";
					}
					break;
			}

			return "";
		}

		internal virtual string GetName() {	return GetName(false); }
		
		/// <summary>
		/// Builds the display name, as HTML when txtfmt is false and as plain text when it is true.
		/// HTML mode encodes the text and, in most cases, turns spaces into non-breaking spaces so
		/// that the row does not wrap.
		/// </summary>
		internal virtual string GetName(bool txtfmt) {
			
			string fm;
			string sep;
			DTTItem t1;
			
			switch (this.ItemType) {
				case DTI_LOOPDET:
					return "LOOP DETECTED (BREAK after " + ObjValue.ToString() + " loops - " + ObjDescription + ")";
				case DTI_CALLPROC:
				case DTI_STATEMENT:
					// A procedure call shows "prefix.name (arg1, arg2)" from the sub-items'
					// values: ObjValue "Form1", ObjName "Save" and sub-item values 1 and "x" give
					// "Form1.Save (1, x)". An empty ObjValue drops the prefix and dot.
					fm = (ObjValue.ToString().Equals("") ? "" : ObjValue.ToString() + ".") + ObjName;
					sep = " (";
					if (SubItem != null) {
						IEnumerator myEnum = SubItem.GetEnumerator();
						while (myEnum.MoveNext()) {
							t1 = (DTTItem) myEnum.Current;
							fm = fm + sep + t1.ObjValue;
							sep = ", ";
						}
						// A SubItem list that exists but is empty adds no brackets, because no
						// separator was written.
						fm += (SubItem.Count > 0 ? ")" : "");
					}

					if(!txtfmt)
						return Glb.HTMLEncode(fm, true).Replace(" ","&nbsp;");
					else
						return fm;
				case DTI_PROCEND:
					return "end";
				case DTI_THEN:
					return "";
				case DTI_ELSE:
					return "else";
				case DTI_ENDIF:
					return "end if";
				case DTI_ASSIGNMENT:
					fm = (txtfmt ? ObjName : Glb.HTMLEncode(ObjName));
					if ((SubItem != null) && (SubItem.Count > 0)) {
						// Only the last subitem is shown as the assigned value. An empty
						// SubItem adds no value.
						t1 = (DTTItem) SubItem[SubItem.Count-1];
						if (txtfmt)
							fm += "     ";
						else
							fm += "</span><span style=\"color:blue\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
						fm = fm + "[" + (txtfmt ? t1.ObjValue.ToString() : Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;")) + "]";
					}

					return fm;
				case DTI_BREAK:
					return "break";
				case DTI_CONTINUE:
					return "continue";
				case DTI_RUNTIMEERR:
					return "(" + (txtfmt ? ObjName : Glb.HTMLEncode(ObjName)) + ") Err " + (txtfmt ? ObjValue.ToString() : Glb.HTMLEncode(ObjValue.ToString(), true)) + ": " + (txtfmt ? ObjDescription : Glb.HTMLEncode(ObjDescription, false, true));
				case DTI_RETURN:
					return "return " + (txtfmt ? ObjValue.ToString() : Glb.HTMLEncode(ObjValue.ToString(), true).Replace(" ","&nbsp;"));
				case DTI_LOOPEND:
					return "end loop (" + (txtfmt ? ObjValue.ToString() : Glb.HTMLEncode(ObjValue.ToString())) + " loops)";
				case DTI_FORLOOPEND:
					return "end loop (" + (txtfmt ? ObjValue.ToString() : Glb.HTMLEncode(ObjValue.ToString())) + " loops)";
				case DTI_WHILEEND:
					return "end while (" + (txtfmt ? ObjValue.ToString() : Glb.HTMLEncode(ObjValue.ToString())) + " loops)";
				case DTI_GENTRACE:
				case DTI_USERTRACE:
					// Trace messages show ObjType formatted with the "000" mask, followed by the
					// description.
					return IDL.Format(new IDVariant(this.ObjType), new IDVariant("000"), null).ToString() + " - " + (txtfmt ? ObjDescription : Glb.HTMLEncode(ObjDescription, false, false).Replace(" ","&nbsp;"));
				case DTI_ERROR:
					return (txtfmt ? ObjName : Glb.HTMLEncode(ObjName)) + ": " + (txtfmt ? ObjDescription : Glb.HTMLEncode(ObjDescription, false, true));
				case DTI_LOOP:
				case DTI_QUERY:
					fm = (txtfmt ? ObjName : Glb.HTMLEncode(ObjName, false, true));

					if (SubItem != null) {
						IEnumerator myEnum = SubItem.GetEnumerator();
						while (myEnum.MoveNext()) {
							t1 = (DTTItem) myEnum.Current;
							// Each result-set sub-item adds its own " (N records)" suffix, so a
							// query with two such sub-items shows two counts.
							if ((t1.ItemType == DTI_QUERYSELECT) || (t1.ItemType == DTI_QUERYFROM))
								fm = fm + " (" + t1.RecordCount + " records)";
						}
					}

					return fm;
				case DTI_UITRACE:
					// UI trace names are HTML encoded in both modes. The first sub-item's value,
					// not the last, is shown in brackets.
					fm = Glb.HTMLEncode(ObjName);
					if ((SubItem != null) && (SubItem.Count > 0))
						if (txtfmt)
							fm = fm + "     [" + ((DTTItem)SubItem[0]).ObjValue.stringValue() + "]";
						else
							fm = fm + "</span><span style=\"color:blue\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;[" + Glb.HTMLEncode(((DTTItem)SubItem[0]).ObjValue.stringValue(), true) + "]";
					return fm;
			}

			// Item types with no case above show only ObjName.
			if (!txtfmt)
				return Glb.HTMLEncode(ObjName);
			else
				return ObjName;
		}

		/// <summary>
		/// Returns the tooltip for the name span. Errors get no tooltip because GetName already
		/// shows their description.
		/// </summary>
		internal virtual string GetTitle() {
			
			switch (this.ItemType) {
				case DTI_GENTRACE:
				case DTI_USERTRACE:
					return "MsgID = " + ObjType + " - " + Glb.HTMLEncode(ObjName, false, true);
				case DTI_ERROR:
				case DTI_RUNTIMEERR:
					return "";
				case DTI_BREAK:
				case DTI_TRACEPAR:
				default:
					return Glb.HTMLEncode(ObjDescription, false, true);
			}
		}

		/// <summary>
		/// Builds the detail note that Render places in a hidden div. Most cases return table rows
		/// for Render's NoteTbl table; queries and loops return SQL and warning divs and nested
		/// tables instead. An empty result means no note, no blue border and no clickable icon.
		/// When flNullItem is set, nbg turns the query blocks white on white.
		/// </summary>
		internal virtual string GetNote(bool flNullItem) {

			string note = "";
			DTTItem t1;
			int j;
			String MyTok;
			string nbg = ((flNullItem == false) ? "" : " style=\"background-color:white;color:white\"");

			switch(this.ItemType) {
				case DTI_CALLPROC:
				case DTI_IF:
				case DTI_STATEMENT:
				case DTI_WHILE:
				case DTI_SWITCH:
				case DTI_SWITCHCASE:
					note = "";
					if (SubItem != null) {
						IEnumerator myEnum = SubItem.GetEnumerator();
						while (myEnum.MoveNext()) {
							t1 = (DTTItem) myEnum.Current;
							// Call-like items list every sub-item as a name and value row, in the
							// order they were recorded.
							note = note + "<tr><td>" + Glb.HTMLEncode(t1.ObjName) + "</td><td> = " + Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;") + "</td></tr>";
						}
					}
					return note;
				case DTI_GENTRACE:
				case DTI_USERTRACE:
					note = "";
					if (SubItem != null) {
						IEnumerator myEnum = SubItem.GetEnumerator();
						while (myEnum.MoveNext()) {
							t1 = (DTTItem) myEnum.Current;
							// Trace messages show only variable assignments and trace parameters;
							// a parameter with an empty value is shown as a bare name.
							if (t1.ItemType == DTI_VARASSIGN)
								note = note + "<tr><td>" + Glb.HTMLEncode(t1.ObjName) + " = " + Glb.HTMLEncode(t1.ObjValue.ToString(), true) + "</td></tr>";
							if (t1.ItemType == DTI_TRACEPAR)
								note = note + "<tr><td>" + Glb.HTMLEncode(t1.ObjName) +
								(t1.ObjValue.ToString().Equals("") ? "" : (" = " + Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;"))) + "</td></tr>";
						}
					}
					return note;
				case DTI_UITRACE:
					// A UI trace with no SubItem, or with an ObjType not listed here, has no note.
					if (this.SubItem != null) {
						switch(this.ObjType) {
							case DTO_CLIENT:
								note = RenderGenTrace();
								break;
							case DTO_FORM:
								note = RenderGenTrace();
								break;
							case DTO_PANEL:
								note = RenderPanelTrace();
								break;
							case DTO_TREE:
								note = RenderTreeTrace();
								break;
							case DTO_TAB:
								note = RenderGenTrace();
								break;
							case DTO_CMDSET:
								note = RenderCmdTrace();
								break;
							case DTO_MENU:
								note = RenderCmdTrace();
								break;
							case DTO_BAR:
								note = RenderCmdTrace();
								break;
							case DTO_POPUP:
								note = RenderCmdTrace();
								break;
							case DTO_UIWARN:
								note = RenderGenTrace();
								break;
						}
					}

					return note;
				case DTI_ASSIGNMENT:
					// The assignment's own ObjValue is shown as the old value; the new value comes
					// from the last sub-item in GetName.
					note = "<tr><td>Old Value = " + Glb.HTMLEncode(ObjValue.ToString(), true).Replace(" ","&nbsp;") + "</td></tr>";
					if (SubItem != null) {
						IEnumerator myEnum = SubItem.GetEnumerator();
						while (myEnum.MoveNext()) {
							t1 = (DTTItem) myEnum.Current;
							if (t1.ItemType == DTI_COMPARE)
								note = note + "<tr><td>" + Glb.HTMLEncode(t1.ObjName) + " = " + Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;") + "</td></tr>";
						}
					}
					return note;
				case DTI_RUNTIMEERR:
					note = "";
					if (SubItem != null) {
						IEnumerator myEnum = SubItem.GetEnumerator();
						while (myEnum.MoveNext()) {
							t1 = (DTTItem) myEnum.Current;
							if (t1.ItemType == DTI_VARASSIGN)
								note = note + "<tr><td>" + Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;") + "</td></tr>";
						}
					}
					return note;
				case DTI_QUERY:
				case DTI_LOOP:
				case DTI_FORLOOP:
					if (this.ItemType == DTI_QUERY) {
						// A query's SQL comes from its own ObjValue when that is set; otherwise,
						// further down, the text of each result-set sub-item is shown in its
						// place.
						if (!ObjValue.ToString().Equals(""))
							note = note + "<div class=\"SQL\"" +
								((flNullItem == false) ? "" : nbg) +
								">" + Glb.HTMLEncode(ObjValue.ToString(), true).Replace(" ","&nbsp;") + "<br></div>";
					}
					if (SubItem != null) {
						IEnumerator myEnum = SubItem.GetEnumerator();
						while (myEnum.MoveNext()) {
							t1 = (DTTItem) myEnum.Current;
							if (t1.ItemType == DTI_QUERYTIME) {
								// A slow-query sub-item changes this item's MsgType to warning.
								// The change stays on the item, so later calls to GetIcon, Render
								// and SaveToFile also treat it as a warning.
								MsgType = MT_WARNING;
								note = note + "<div class=\"Warn\"" +
									((flNullItem == false) ? "" : nbg) +
									">Query took too long to execute: " + t1.ObjValue + " ms</div>";
							}
							if (t1.ItemType == DTI_VARASSIGN)
								note = note + "<div class=\"SQL\"" +
									((flNullItem == false) ? "" : nbg) +
									">" + Glb.HTMLEncode(t1.ObjName) + " = " + Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;") + "</div>";
							if (t1.ItemType == DTI_COMPARE)
								note = note + "<div class=\"SQL\"" +
									((flNullItem == false) ? "" : nbg) +
									">" + Glb.HTMLEncode(t1.ObjName) + " = " + Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;") + "</div>";
							if ((t1.ItemType == DTI_QUERYFROM) || (t1.ItemType == DTI_QUERYSELECT)) {
								if (ObjValue.ToString().Equals("") && !t1.ObjValue.ToString().Equals("")) {
									note = note + "<div class=\"SQL\"" +
										((flNullItem == false) ? "" : nbg) +
										">" +	Glb.HTMLEncode(t1.ObjValue.ToString(), true).Replace(" ","&nbsp;") + "<br></div>";

								}

								if (t1.ItemType == DTI_QUERYFROM)
									note = note + "<div class=\"SQL\"" +
										((flNullItem == false) ? "" : nbg) +
										">IMDB Data Source<br></div>";

								// A result table is drawn only when the result set has more than
								// one row item.
								if((t1.SubItem != null) && (t1.SubItem.Count > 1)) {

									note = note + "<table class=\"SQLTbl\"" +
										((flNullItem == false) ? "" : nbg) + ">";

									for(j = 0; j < t1.SubItem.Count; j++) {
										MyTok = ((DTTItem)t1.SubItem[j]).ObjValue.ToString();
										// Character 167 is the section sign, the same separator as
										// the "§" used in the panel error list. A trailing
										// separator is removed first so that the row does not end
										// with an empty cell.
										if ((MyTok.Length > 0) && (((int)MyTok[MyTok.Length-1]) == 167))
											MyTok = MyTok.Substring(0, MyTok.Length-1);

										MyTok = Glb.HTMLEncode(MyTok).Replace(" ","&nbsp;");
										// The separator is turned into a cell break only after
										// HTML encoding; this depends on the encoder writing that
										// character as "&#167;". If the encoding changes, the
										// separators appear as plain text.
										MyTok = MyTok.Replace("&#167;", "</td><td>");
										// "A§B§" becomes "A§B", then "A&#167;B" after encoding,
										// then the row "<tr><td>A</td><td>B</td></tr>".
										note = note + "<tr><td>" + MyTok + "</td></tr>";
									}

									note = note + "</table>";
								}
							}
						}
					}
					return note;
			}

			return "";
		}

		/// <summary>
		/// Ranks an item type on a scale of 1 to 5. Loop detection and runtime errors rank 1,
		/// procedure calls 2, control flow 3, queries 4, and assignments and statements 5. Any
		/// other type ranks 0.
		/// </summary>
		internal virtual int Level() {
			
			switch(this.ItemType) {
				case DTI_LOOPDET:
				case DTI_RUNTIMEERR:
					return 1;
				case DTI_CALLPROC:
				case DTI_PROCEND:
					return 2;
				case DTI_IF:
				case DTI_THEN:
				case DTI_ELSE:
				case DTI_ENDIF:
				case DTI_ERROR:
				case DTI_BREAK:
				case DTI_RETURN:
				case DTI_LOOP:
				case DTI_LOOPEND:
				case DTI_WHILE:
				case DTI_WHILEEND:
				case DTI_CONTINUE:
				case DTI_SWITCH:
				case DTI_SWITCHCASE:
				case DTI_SWITCHEND:
				case DTI_FORLOOP:
				case DTI_FORLOOPEND:
					return 3;
				case DTI_ASSIGNMENT:
				case DTI_STATEMENT: 
					return 5;
				case DTI_QUERY:
				case DTI_QUERYTIME:
					return 4;
			}

			return 0;
		}

		/// <summary>
		/// Returns the 1-based position of the first breakpoint GUID that equals the item's GUID or
		/// any sub-item's GUID, or 0 when none matches. With breakpoints [g1, g2] and an item whose
		/// GUID is g2, the result is 2, which Colors shows as lightgreen.
		/// </summary>
		internal virtual int FindBP(ids.WebEntryPoint w, DTTItem i) {
			int cnt = 0;
			String bpobj;
			DTTItem chk;

			IEnumerator myEnum = w.DTTObj.BreakPoints.GetEnumerator();
			while (myEnum.MoveNext()) {
				bpobj = (String) myEnum.Current;
				cnt++;

				if (i.ObjGuid.Equals(bpobj))
					return cnt;

				if (i.SubItem != null) {
					IEnumerator myEnum1 = i.SubItem.GetEnumerator();
					while (myEnum1.MoveNext()) {
						chk = (DTTItem) myEnum1.Current;
						if (chk.ObjGuid.Equals(bpobj))
							return cnt;
					}
				}
				
			}

			return 0;
		}

		/// <summary>
		/// Lists the widgets, windows, tabs, assignments, messages, errors and prompts of a generic
		/// UI trace as three-column rows. Sub-items whose ObjType is not listed add nothing. A
		/// ForceCbp set by IsReallyTheSameGen colours the name and value cells.
		/// </summary>
		internal virtual string RenderGenTrace() {

			string tr = "";
			string col = "";
			string bgcol1 = "";
			DTTItem t1;

			IEnumerator myEnum = SubItem.GetEnumerator();
			while (myEnum.MoveNext()) {
				t1 = (DTTItem) myEnum.Current;
				bgcol1 = "";
				if (t1.ForceCbp != -1)
					bgcol1 = " style=\"background-color:" + Colors(t1.ForceCbp) + "\"";
				switch(t1.ObjType) {
					case DTI_GENWIDGET: 
					case DTI_GENWINDOW:
					case DTI_GENTAB:
					case DTI_GENASSIGN:
						// The icon comes from this item's GetObjIcon, not from the sub-item, so
						// all widget rows share the parent trace's icon.
						tr = tr + "<tr><td><img src=\"dttimg/" + GetObjIcon() + "\"></td><td" + bgcol1 + ">";
						tr = tr + Glb.HTMLEncode(t1.ObjName) + "</td><td" + bgcol1 + ">= " + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";
						// A "PG=" token in the sub-item's description adds a "Page Selected" row
						// showing the token's text.
						col = t1.GetExtToken("PG", false);
						if (!col.Equals(""))
							tr = tr + "<tr class=\"TraceToken\"><td></td><td>Page Selected</td><td" + bgcol1 + ">= " + Glb.HTMLEncode(col) + "</td></tr>";
						break;
					case DTI_GENVAAS:
					case DTI_GENVAFR:
						tr = tr + "<tr><td><img src=\"dttimg/indic.gif\"></td><td" + bgcol1 + ">";
						tr = tr + Glb.HTMLEncode(t1.ObjName) + "</td><td" + bgcol1 + ">= " + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";
						break;
					case DTI_GENDIS: 
						tr = tr + "<tr><td><img src=\"dttimg/msg.gif\"></td><td" + bgcol1 + ">";
						tr = tr + Glb.HTMLEncode(t1.ObjName) + "</td><td" + bgcol1 + ">= " + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";
						break;
					case DTI_GENERR:
						tr = tr + "<tr><td><img src=\"dttimg/stop.gif\"></td><td" + bgcol1 + ">";
						tr = tr + Glb.HTMLEncode(t1.ObjName) + "</td><td" + bgcol1 + ">= " + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";
						break;
					case DTI_PROMPT:
						tr = tr + "<tr class=\"TraceToken\"><td></td><td" + bgcol1 + ">";
						tr = tr + Glb.HTMLEncode(t1.ObjName) + "</td><td" + bgcol1 + ">= " + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";
						break;
				}
			}
			return tr;
		}

		/// <summary>
		/// Renders a panel snapshot in two passes over SubItem (k = 0 and k = 1). The PANWIDGET
		/// item, read in pass 0, sets the field count pgs, the row count vtdis and the form size tw
		/// and th. Because those locals are read when rows are drawn, the PANWIDGET item must come
		/// before its rows. The first row decides the layout once for both passes: a free-form
		/// layout when its description contains "X=", otherwise a list or grid.
		/// </summary>
		internal virtual String RenderPanelTrace() {

			int pgs = 0;
			bool UpdateAllowed, InsertAllowed, DeleteAllowed, SelectAllowed, Locked;
			int pg;
			int vis;
			String errs;
			String err;
			int ei;
			int dir;
			int vtdis = 0;
			int vtexp;
			int tw = 0;
			int th = 0;
			int visl;
			int haseh;
			int x;
			int y;
			int w;
			int h;
			int hx;
			int hy;
			int hw;
			int hh;
			int vtf;
			string tr = "";
			string pfld = "";
			string status = "";
			int j;
			DTTItem t1 = null;
			int k = 0;
			int p = 0;
			int ncol = 0;

			string bgcol;
			string bgcol1 = "";

			// -1 means the layout has not been chosen yet; it becomes 1 for free-form and 0 for
			// list or grid at the first row, and is not reset between passes.
			vtf = -1;

			for(k = 0; k < 2; k++) {
				bool rowdone = false;
		
				IEnumerator myEnum = SubItem.GetEnumerator();
				while (myEnum.MoveNext()) {
					t1 = (DTTItem) myEnum.Current;
					
					bgcol = "";
					bgcol1 = "";
					if (t1.ForceCbp != -1) {
						bgcol = "background-color:" + Colors(t1.ForceCbp);
						bgcol1 = " style=\"" + bgcol + "\"";
					}
					switch(t1.ObjType) {
						case DTI_PANWIDGET:

							if (k == 0) {

								pgs = new IDVariant(t1.GetExtToken("NF", true)).intValue();
								if (pgs > 0)
									vtdis = (SubItem.Count - 1) / pgs;
								else
									vtdis = 0;
							
								dir = new IDVariant(t1.GetExtToken("LAY", true)).intValue();
								UpdateAllowed = !(new IDVariant(t1.GetExtToken("U", true)).intValue() == 0);
								DeleteAllowed = !(new IDVariant(t1.GetExtToken("D", true)).intValue() == 0);
								InsertAllowed = !(new IDVariant(t1.GetExtToken("I", true)).intValue() == 0);
								SelectAllowed = !(new IDVariant(t1.GetExtToken("S", true)).intValue() == 0);
								Locked = !(new IDVariant(t1.GetExtToken("L", true)).intValue() == 0);
								pg = new IDVariant(t1.GetExtToken("ST", true)).intValue();
								visl = new IDVariant(t1.GetExtToken("NR", true)).intValue();
								vis = new IDVariant(t1.GetExtToken("AR", true)).intValue();
								
								pfld = new IDVariant(t1.GetExtToken("AP", true)).intValue().ToString();
								p = new IDVariant(t1.GetExtToken("PG", true)).intValue();
								haseh = new IDVariant(t1.GetExtToken("V", true)).intValue();
								vtexp = new IDVariant(t1.GetExtToken("C", true)).intValue();
								errs = t1.GetExtToken("ERR", false);
								tw = new IDVariant(t1.GetExtToken("TW", true)).intValue();
								th = new IDVariant(t1.GetExtToken("TH", true)).intValue();
							
								switch(pg) {
									case DTRS_NONE:
										status = "NONE";
										break;
									case DTRS_QBE:
										status = "QBE";
										break;
									case DTRS_DATA:
										status = "DATA";
										break;
									case DTRS_UPDATED:
										status = "UPDATED";
										break;
								}
							
								tr = tr + "<tr><td><img src=\"dttimg/panel.gif\"></td><td colspan=2" + bgcol1 + ">";
								tr = tr + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";

								// A panel that allows no update, insert or delete shows a single
								// Read Only row; otherwise each missing permission gets its own
								// FALSE row.
								if ((UpdateAllowed == false && InsertAllowed == false && DeleteAllowed == false))
									tr = tr + "<tr><td></td><td" + bgcol1 + ">Read Only</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;TRUE</td></tr>";
								else {									
									if(UpdateAllowed == false)
										tr = tr + "<tr><td></td><td" + bgcol1 + ">Can Update</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;FALSE</td></tr>";
							
									if(InsertAllowed == false)
										tr = tr + "<tr><td></td><td" + bgcol1 + ">Can Insert</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;FALSE</td></tr>";
							
									if(DeleteAllowed == false)
										tr = tr + "<tr><td></td><td" + bgcol1 + ">Can Delete</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;FALSE</td></tr>";

									if(SelectAllowed == false)
										tr = tr + "<tr><td></td><td" + bgcol1 + ">Can Select</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;FALSE</td></tr>";
								}

								if(Locked == true)
									tr = tr + "<tr><td></td><td" + bgcol1 + ">Locked</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;TRUE</td></tr>";
		
								tr = tr + "<tr><td></td><td" + bgcol1 + ">Status</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + status + "</td></tr>";
								tr = tr + "<tr><td></td><td" + bgcol1 + ">Num. Rows</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + visl + "</td></tr>";
								tr = tr + "<tr><td></td><td" + bgcol1 + ">Actual Pos.</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + pfld + "</td></tr>";
								// The selected row and page are stored 0-based and shown 1-based.
								tr = tr + "<tr><td></td><td" + bgcol1 + ">Selected Row</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + (vis + 1) + "</td></tr>";
								tr = tr + "<tr><td></td><td" + bgcol1 + ">Selected Page</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + (p + 1) + "</td></tr>";
	
								if(haseh == 0)
									tr = tr + "<tr><td></td><td" + bgcol1 + ">Visible</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;FALSE</td></tr>";

								if(vtexp != 0)
									tr = tr + "<tr><td></td><td" + bgcol1 + ">Collapsed</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;TRUE</td></tr>";

								ei = 0;
								// ERR holds row errors ended by "§", numbered from 1. Empty
								// entries are skipped but still counted, and text after the last
								// separator is not shown: "a§§b§" gives Error Row 1 = a and Error
								// Row 3 = b.
								while(!errs.Equals("")) {
									ei++;
									j = errs.IndexOf("§");
									if (j == -1)
										break;
								
									err = errs.Substring(0, j);
									errs = errs.Substring(j+1);
									if (!err.Equals(""))
										tr = tr + "<tr><td></td><td" + bgcol1 + ">Error Row " + ei + "</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + Glb.HTMLEncode(err) + "</td></tr>";
	
								}
							}

							break;
						case DTI_PANWIDGETROW:
							// The first row fixes the layout and opens its container: an
							// absolutely positioned area of tw by th pixels for free-form, or a
							// grid table only when there is more than one row of fields.
							if (vtf == -1) {
								if (t1.ObjDescription.IndexOf("X=") != -1) {
									vtf = 1;
									tr = tr + "<tr><td colspan=3><br><div class=\"pantrc\" style=\"width:" + tw + "px;height:" + th + "px\">";
								}
								else {
									vtf = 0;
									if (vtdis > 1)
										tr = tr + "<tr><td colspan=3><br><table cellpadding=3px cellspacing=0px style=\"border-collapse:collapse\">";
								}
							}

							UpdateAllowed = !(new IDVariant(t1.GetExtToken("E", true)).intValue() == 0);
							InsertAllowed = !(new IDVariant(t1.GetExtToken("V", true)).intValue() == 0);
							DeleteAllowed = !(new IDVariant(t1.GetExtToken("P", true)).intValue() == 0);

							haseh = new IDVariant(t1.GetExtToken("PI", true)).intValue();
							err = t1.GetExtToken("ERR", false);
							if (vtf == 1) {
								if (k == 0) {
									// In free-form layout, pass 0 places each field whose V and P
									// tokens are both non-zero at its X, Y, W and H position, with
									// a header box when HW and HH are both non-zero.
									if (InsertAllowed && DeleteAllowed) {

										x = new IDVariant(t1.GetExtToken("X", true)).intValue();
										y = new IDVariant(t1.GetExtToken("Y", true)).intValue();
										w = new IDVariant(t1.GetExtToken("W", true)).intValue();
										h = new IDVariant(t1.GetExtToken("H", true)).intValue();
										
										hx = new IDVariant(t1.GetExtToken("HX", true)).intValue();
										hy = new IDVariant(t1.GetExtToken("HY", true)).intValue();
										hw = new IDVariant(t1.GetExtToken("HW", true)).intValue();
										hh = new IDVariant(t1.GetExtToken("HH", true)).intValue();
										if ((hw != 0) && (hh != 0)) {
											tr += "<div class=\"panhdr\" style=\"left:" + hx + "px;top:" + hy + "px;width:" + hw + "px;height:" + hh + "px;" + bgcol + "\">";
											tr += Glb.HTMLEncode(t1.ObjName) + "</div>";
										}

										// The CSS class starts as npf. A zero E token gives dpf, a
										// positive PI gives lpf and a PI of -1 gives spf; later
										// tests override earlier ones, so PI takes precedence over
										// E.
										pfld = "npf";
										if (!UpdateAllowed)
											pfld = "dpf";

										if (haseh > 0)
											pfld = "lpf";

										if (haseh == -1)
											pfld = "spf";
									
										tr = tr + "<div title=\"" + Glb.HTMLEncode(err) + "\" class=\"pan" + pfld + "\" style=\"left:" + x + "px;top:" + y + "px;width:" + w + "px;height:" + h + "px;" + bgcol + "\">";
										tr = tr + Glb.HTMLEncode((haseh == -1 ? t1.ObjName : t1.ObjValue.stringValue())) + "</div>";
									}
								}
								else if (!InsertAllowed || !DeleteAllowed) {
									pfld = "pfldhid";

									tr = tr + "<tr><td" + bgcol1 + "><img src=\"dttimg/" + pfld + ".gif\"></td><td" + (!UpdateAllowed ? " class=\"DisPFld\"": "") + bgcol1 + ">";
									tr = tr + Glb.HTMLEncode(t1.ObjName) + "</td><td" + bgcol1 + ">";
									tr = tr + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";

									if (!err.Equals(""))
										tr = tr + "<tr class=\"TraceToken\"><td></td><td>Error</td><td>&nbsp;" + Glb.HTMLEncode(err) + "</td></tr>";
								}
							}
							else if (vtdis == 1) {
								pfld = "pfield";
								if (haseh > 0)
									pfld = "pfldlook";

								if (haseh == -1)
									pfld = "pfldstat";
						
								if (InsertAllowed == false || DeleteAllowed == false)
									pfld = "pfldhid";

								tr = tr + "<tr><td><img src=\"dttimg/" + pfld + ".gif\"></td><td" + (UpdateAllowed == false ? " class=\"DisPFld\"": "") + bgcol1 + ">";
								tr = tr + Glb.HTMLEncode(t1.ObjName) + "</td><td" + bgcol1 + ">";
								tr = tr + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td></tr>";

								if (!err.Equals(""))
									tr = tr + "<tr class=\"TraceToken\"><td></td><td>Error</td><td>&nbsp;" + Glb.HTMLEncode(err) + "</td></tr>";
							}
							else {
								pfld = "npf";
								if (!UpdateAllowed)
									pfld = "dpf";

								if (haseh > 0)
									pfld = "lpf";

								if (haseh == -1)
									pfld = "spf";

								// Grid layout: pass 0 writes one header row of field names and
								// pass 1 writes the value cells, starting a new row after every
								// pgs cells.
								if (!InsertAllowed || !DeleteAllowed)
									pfld = "hpf";

								if (ncol == 0)
									tr = tr + "<tr>";

								if (k == 0)
									tr = tr + "<td class=\"" + pfld + "h\">" + Glb.HTMLEncode(t1.ObjName) + "</td>";
								else
									tr = tr + "<td class=\"" + pfld + "\" title=\"" + Glb.HTMLEncode(err) + "\">" + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td>";

								ncol++;
								if (ncol == pgs) {
									ncol = 0;
									tr = tr + "</tr>";
									// In pass 0, rowdone stops the scan after the first complete
									// header row, so names are not repeated for later rows.
									if (k == 0)
										rowdone = true;
								}
							}
						
							break;
					}

					if (rowdone)
						break;
				}

				// The single-row list is complete after pass 0, so the second pass is skipped.
				if (vtf == 0 && vtdis == 1)
					break;

				// The grid table is closed after the value pass and the free-form area after the
				// placement pass.
				if (vtf == 0 && k == 1)
					tr = tr + "</table></td></tr>";

				if (vtf == 1 && k == 0)
					tr = tr + "</div></td></tr>";
			}
		
			return tr;
		}

		/// <summary>
		/// Lists a tree trace: the root with a HIDDEN or DISABLED marker, then each node indented
		/// 16 units per level from its L token. A node whose S token is 1 gets the selnode class.
		/// </summary>
		internal virtual string RenderTreeTrace() {

			bool SelectAllowed;
			bool VisibleInput;
			int lvl;
			int selected;
			String disty = "";
			string tr = "";
			DTTItem t1;
			string bgcol1 = "";

			IEnumerator myEnum = SubItem.GetEnumerator();
			while (myEnum.MoveNext()) {
				t1 = (DTTItem) myEnum.Current;
				bgcol1 = "";
				if (t1.ForceCbp != -1)
					bgcol1 = " style=\"background-color:" + Colors(t1.ForceCbp) + "\"";
				switch(t1.ObjType) {
					case DTI_TREEROOT:

						SelectAllowed = !(new IDVariant(t1.GetExtToken("E", true)).intValue() == 0);
						VisibleInput = !(new IDVariant(t1.GetExtToken("V", true)).intValue() == 0);

						// A zero V token gives HIDDEN, which takes precedence over the DISABLED
						// given by a zero E token.
						if (VisibleInput == false)
							disty = "&nbsp;HIDDEN";
						else if (SelectAllowed == false)
							disty = "&nbsp;DISABLED";

						tr = tr + "<tr><td><img src=\"dttimg/tree.gif\"></td><td" + bgcol1 + ">";
						tr = tr + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td><td class=\"TraceToken\"" + bgcol1 + ">" + disty + "</td></tr>";
						break;
					case DTI_TREENODE:
						lvl = new IDVariant(t1.GetExtToken("L", true)).intValue();
						selected = new IDVariant(t1.GetExtToken("S", true)).intValue();
						tr = tr + "<tr class=\"treetrc\"><td></td><td " + (selected == 1 ? "class=\"selnode\"" : "" ) + bgcol1 + "><span style=\"width:" + (lvl * 16) + "\"></span>";
						tr = tr + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td><td></td></tr>";
						break;
				}
			}

			return tr;
		}

		/// <summary>
		/// Lists only the command sets and commands that are disabled or hidden, so a command bar
		/// whose items are all enabled and visible produces no note.
		/// </summary>
		internal virtual string RenderCmdTrace() {

			bool SelectAllowed;
			bool VisibleInput;
			string tr = "";
			string stat = "";
			DTTItem t1;
			string bgcol1 = "";

			IEnumerator myEnum = SubItem.GetEnumerator();
			while (myEnum.MoveNext()) {
				t1 = (DTTItem) myEnum.Current;
				bgcol1 = "";
				if (t1.ForceCbp != -1)
					bgcol1 = " style=\"background-color:" + Colors(t1.ForceCbp) + "\"";
				SelectAllowed = !(new IDVariant(t1.GetExtToken("E", true)).intValue() == 0);
				VisibleInput = !(new IDVariant(t1.GetExtToken("V", true)).intValue() == 0);

				if (VisibleInput == false)
					stat = "HIDDEN";
				else if (SelectAllowed == false)
					stat = "DISABLED";

				if(SelectAllowed==false || VisibleInput==false)
					switch(t1.ObjType) {
						case DTI_CMDSET:
							tr = tr + "<tr><td><img src=\"dttimg/cmdset.gif\"></td><td" + bgcol1 + ">";
							tr = tr + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + stat + "</td></tr>";
							break;
						case DTI_COMMAND:
							tr = tr + "<tr><td><img src=\"dttimg/command.gif\"></td><td" + bgcol1 + ">";
							tr = tr + Glb.HTMLEncode(t1.ObjValue.stringValue()) + "</td><td class=\"TraceToken\"" + bgcol1 + ">&nbsp;" + stat + "</td></tr>";
						break;
					}
			}

			return tr;
		}

		/// <summary>
		/// Reads the value of a "key=value" token from ObjDescription. With sep set the value ends
		/// at the next space; otherwise it runs to the end of the string. For "NF=4 LAY=1 ERR=x y",
		/// GetExtToken("NF", true) gives "4" and GetExtToken("ERR", false) gives "x y". A missing
		/// key gives an empty string, which the callers turn into 0 through IDVariant.
		/// </summary>
		internal virtual string GetExtToken(string tk, bool sep) {
			int ctk;
			int scan = -1;

			ctk = ObjDescription.IndexOf(tk + "=");
			if (ctk != -1) {
				if (sep) {
					try {
						scan = ObjDescription.IndexOf(" ", ctk);
					} catch (System.ArgumentOutOfRangeException) {
						scan = -1;
					}
				}
				if (scan == -1)
					scan = ObjDescription.Length;
				return ObjDescription.Substring(ctk + tk.Length + 1, scan - (ctk + tk.Length + 1));
			}
			return "";

		}

		/// <summary>
		/// Parses an integer and returns 0 for any text that cannot be parsed.
		/// </summary>
		internal virtual int Val(string ValStr) {
			try {
				return Int32.Parse(ValStr);
			} catch (Exception) {
				return 0;
			}
		}

		/// <summary>
		/// Inserts this item and then, recursively, its sub-items as database rows linked to their
		/// parent's ItemID. Nothing is saved while the request has no positive RequestID. The
		/// parameters are positional, so their order must match the insert statement's placeholders
		/// and the column order that LoadFromDB reads back.
		/// </summary>
		internal virtual void SaveToDB(DTTEngine ParentEngine, DTTRequest ParentRequest, DTTItem ParentItem) {
			
			if (ParentRequest.RequestID < 1) return;

			ParentEngine.SQLItemInsert.ClearParameters();
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(this.IndLevel));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(this.ItemType));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(this.MsgType));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(this.ObjGuid));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(this.ObjType));
			// Names, descriptions and values are cut to 250 characters, so longer text does not
			// survive a save and reload.
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant((ObjName.Length > 250) ? ObjName.Substring(0,250) : ObjName));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant((ObjDescription.Length > 250) ? ObjDescription.Substring(0,250) : ObjDescription));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant((ObjValue.ToString().Length > 250) ? ObjValue.ToString().Substring(0,250) : ObjValue.ToString()));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(this.RecordCount));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(this.TickCount));
			// A top-level item is saved with an empty variant as its parent ID.
			if (ParentItem == null)
				ParentEngine.SQLItemInsert.AddParameter(new IDVariant());
			else
				ParentEngine.SQLItemInsert.AddParameter(new IDVariant(ParentItem.ItemID));
			ParentEngine.SQLItemInsert.AddParameter(new IDVariant(ParentRequest.RequestID));

			ParentEngine.DB.ExecuteIDPS(ParentEngine.SQLItemInsert, false);

			// The new row's ID is read back only for items that have a SubItem list, because only
			// their children need it as a parent reference; ItemID stays unset for leaf items.
			if (this.SubItem != null) {
				IDCachedRowSet ItemSet = ParentEngine.DB.ExecuteIDPS(ParentEngine.SQLGetItemID, true);
				if (!ItemSet.EOF()) ItemSet.MoveFirst();
				this.ItemID = ItemSet.Get(1).intValue();

				DTTItem t1;

				IEnumerator myEnum = this.SubItem.GetEnumerator();
				while (myEnum.MoveNext()) {
					t1 = (DTTItem) myEnum.Current;
					t1.SaveToDB(ParentEngine, ParentRequest, this);
				}
			}
		}
		
		/// <summary>
		/// Fills the item from the current row of RS: column 1 is the row's ID and columns 2 to 11
		/// follow SaveToDB's order. The ID is then used to query the child rows, and each child
		/// loads its own children recursively. SubItem stays null when there are no child rows.
		/// </summary>
		internal virtual void LoadFromDB(DTTEngine ParentEngine, DTTRequest ParentRequest,
			DTTItem Parent, IDCachedRowSet RS) {

			IndLevel = RS.Get(2).intValue();

			ItemType = RS.Get(3).intValue();

			MsgType = RS.Get(4).intValue();

			ObjGuid = RS.Get(5).stringValue();

			ObjType = RS.Get(6).intValue();

			ObjName = RS.Get(7).stringValue();

			ObjDescription = RS.Get(8).stringValue();

			ObjValue = RS.Get(9);

			RecordCount = RS.Get(10).intValue();

			TickCount = RS.Get(11).intValue();

			ParentEngine.SQLSubItemLoad.ClearParameters();
			ParentEngine.SQLSubItemLoad.AddParameter(new IDVariant(ParentRequest.ID));
			ParentEngine.SQLSubItemLoad.AddParameter(RS.Get(1));
			IDCachedRowSet ItemSet = ParentEngine.DB.ExecuteIDPS(ParentEngine.SQLSubItemLoad, true);

			if (!ItemSet.EOF()) ItemSet.MoveFirst();
			if (ItemSet.RecordCount() > 0) {
				SubItem = new ArrayList();

				while(!ItemSet.EOF()) {
					DTTItem t1 = new DTTItem();
					t1.LoadFromDB(ParentEngine, ParentRequest, this, ItemSet);

					SubItem.Add(t1);

					ItemSet.MoveNext();
				}

			}

		}

		/// <summary>
		/// Writes the item as an "Item" element with one attribute per stored field, then the help
		/// item and the sub-items as nested child elements, depth first. Elapsed holds TickCount.
		/// </summary>
		internal virtual void TakeSnapshot(System.Xml.XmlDocument XMLdoc, System.Xml.XmlElement XMLtopel) {
			
			System.Xml.XmlElement XMLitemel;
			
			XMLitemel = XMLdoc.CreateElement("Item");
			XMLtopel.AppendChild(XMLitemel);
			XMLitemel.SetAttribute("Level", IndLevel + "");
			XMLitemel.SetAttribute("Type", ItemType + "");
			XMLitemel.SetAttribute("MsgType", MsgType + "");
			XMLitemel.SetAttribute("Guid", ObjGuid);
			XMLitemel.SetAttribute("ObjType", ObjType + "");
			XMLitemel.SetAttribute("Name", ObjName);
			XMLitemel.SetAttribute("Description", ObjDescription);
			XMLitemel.SetAttribute("Value", ObjValue.stringValue());
			XMLitemel.SetAttribute("RecordCount", RecordCount + "");
			XMLitemel.SetAttribute("Elapsed", TickCount + "");

			if (HelpItem != null)
				HelpItem.TakeSnapshot(XMLdoc, XMLitemel, "HelpItem");
				
			if (SubItem != null) {
				DTTItem t1;

				IEnumerator myEnum = SubItem.GetEnumerator();
				while (myEnum.MoveNext()) {
					t1 = (DTTItem) myEnum.Current;
					t1.TakeSnapshot(XMLdoc, XMLitemel);
				}
			}
		}

		/// <summary>
		/// Reads back an element written by TakeSnapshot. A "HelpItem" child fills HelpItem, each
		/// "Item" child becomes a sub-item in document order, and other child nodes are ignored.
		/// </summary>
		internal virtual void LoadSnapshot(System.Xml.XmlElement XMLtopel, DTTItem Parent) {

			System.Xml.XmlNode XMLnode;

			IndLevel = new IDVariant(XMLtopel.GetAttribute("Level")).intValue();

			ItemType = new IDVariant(XMLtopel.GetAttribute("Type")).intValue();

			MsgType = new IDVariant(XMLtopel.GetAttribute("MsgType")).intValue();

			ObjGuid = XMLtopel.GetAttribute("Guid");

			ObjType = new IDVariant(XMLtopel.GetAttribute("ObjType")).intValue();

			ObjName = XMLtopel.GetAttribute("Name");

			ObjDescription = XMLtopel.GetAttribute("Description");

			ObjValue = new IDVariant(XMLtopel.GetAttribute("Value"));

			RecordCount = new IDVariant(XMLtopel.GetAttribute("RecordCount")).intValue();

			TickCount = new IDVariant(XMLtopel.GetAttribute("Elapsed")).intValue();

			// The list is created whenever the element has any child node, so an item with only a
			// help child gets an empty SubItem rather than null. In GetName and SaveToDB, an empty
			// list behaves differently from a null one.
			if (XMLtopel.ChildNodes.Count > 0) {
				SubItem = new ArrayList();

				for(int i = 0; i < XMLtopel.ChildNodes.Count; i++) {
					XMLnode = XMLtopel.ChildNodes.Item(i);
					
					if (XMLnode.NodeType == System.Xml.XmlNodeType.Element) {
						if (XMLnode.Name.Equals("HelpItem")) {
							HelpItem = new DTTHelpItem();
							HelpItem.LoadSnapshot((System.Xml.XmlElement)XMLnode);
						}
						else {
							if (XMLnode.Name.Equals("Item")) {
								DTTItem t1 = new DTTItem();
								t1.LoadSnapshot((System.Xml.XmlElement) XMLnode, this);

								SubItem.Add(t1);
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// Turns a recorded UI command into one line of replay script; items other than EXECCOMMAND
		/// produce nothing. The object id is the GUID, followed by "-value" when ObjValue is set,
		/// so that different rows or cells of the same object can be told apart.
		/// </summary>
		internal virtual String RenderTestCode(DTTEngine Engine, ids.WebEntryPoint w) {
			string tstcd = "";
			string suff = "";
			
			if (ItemType != DTI_EXECCOMMAND)
				return "";
			
			if ((ObjValue.Type != 0) && (!ObjValue.stringValue().Equals("")))
				suff = "-" + ObjValue.stringValue();
			
			switch(ObjType) {
			case ECI_SETVALUE:
				tstcd = tstcd + "    SetObjectValue('" + ObjGuid + "'," + Glb.JSEncode(ObjName) + ");\r\n";
				break;
			case ECI_INPUTCOMMANDLINE:
				tstcd = tstcd + "    ClickObject('LOGIN');\r\n";
				break;
			case ECI_ENDTEST:
				tstcd = tstcd + "    EndReplay();\r\n";
				// NextSessionID -1 means no test follows. Otherwise the script navigates to the
				// next test's URL, built from the script variable RunMode, the session ID and "-H"
				// when help generation is active.
				if (Engine.NextSessionID != -1) {
					tstcd = tstcd + "    document.getElementById('stepname').innerHTML = 'Loading next test...';\r\n";
					tstcd = tstcd + "    var NextURL = '" + w.UrlFor(Glb.ITEM_TEST, "CP", true) + "' + RunMode + '"+Engine.NextSessionID+(Engine.HelpGenerationActive ? "-H" : "")+"';\r\n";
					tstcd = tstcd + "    document.location.assign(NextURL);\r\n";
				}
				else
					tstcd = tstcd + "    if (ErrorMessages.length == 0) top.window.close();\r\n";
				break;
			case ECI_INPUTLOGOFF:
				tstcd = tstcd + "    ClickObject('LOGOFF');\r\n";
				break;
			case ECI_SELECTCELL:
				tstcd = tstcd + "    SetObjectValue(" + Glb.JSEncode(ObjGuid + suff) + "," + Glb.JSEncode(ObjDescription) + ");\r\n";
				break;
			default:
				tstcd = tstcd + "    ClickObject(" + Glb.JSEncode(ObjGuid + suff) + ");\r\n";
				break;
			}

			return tstcd;
		}

		/// <summary>
		/// THEN markers, empty items (-1) and replay commands have no line of their own in output.
		/// </summary>
		internal virtual bool IsPrintable() {
			if ((ItemType == DTI_THEN) || 
				(ItemType == -1) ||
				(ItemType == DTI_EXECCOMMAND))
				return false;
			else
				return true;
		}

		/// <summary>
		/// Matches on item type, GUID and object type only. It is an overload, not an override of
		/// Object.Equals, so it is chosen only when the argument's static type is DTTItem.
		/// </summary>
		public virtual bool Equals(DTTItem chkit) {
			bool issame;
	
			issame = (ItemType == chkit.ItemType) &&
				(ObjGuid.Equals(chkit.ObjGuid)) &&
				(ObjType == chkit.ObjType);

			return issame;
		}

		/// <summary>
		/// Compares this item with the matching item of another trace. A difference in type, GUID,
		/// object type, main fields or sub-item count returns false at once. A difference inside a
		/// sub-item sets ForceCbp to 1 (yellow in Colors) on both sub-items and makes the result
		/// false, but the scan continues so that every differing sub-item is marked.
		/// </summary>
		internal virtual bool IsReallyTheSame(DTTItem chkit) {
			int j;
			bool mand = true;

			// An empty item (-1) on either side matches anything.
			if ((ItemType == -1) ||
				(chkit.ItemType == -1))
				return true;

			if ((ItemType != chkit.ItemType) ||
				(!ObjGuid.Equals(chkit.ObjGuid)) ||
				(ObjType != chkit.ObjType))
				return false;

			DTTItem t1, t2, e1, e2;
			
			switch(ItemType) {
				case DTI_CALLPROC:
				case DTI_IF:
				case DTI_STATEMENT:
				case DTI_WHILE:
					if ((!ObjName.Equals(chkit.ObjName)) ||
						(!ObjValue.Equals(chkit.ObjValue)) ||
						(ObjType != chkit.ObjType) ||
						((SubItem == null) != (chkit.SubItem == null)))
						return false;
					// Sub-items are paired by position, so an inserted sub-item makes every later
					// pair look different.
					if (SubItem != null) {
						if (SubItem.Count != chkit.SubItem.Count)
							return false;
						for(j = 0; j < SubItem.Count; j++) {
							t1 = (DTTItem) SubItem[j];
							t2 = (DTTItem) chkit.SubItem[j];
							if (t1.ItemType != t2.ItemType) {
								// ForceCbp is only ever set to 1 here, never cleared, so marks
								// from an earlier comparison stay on the items.
								t1.ForceCbp = 1;
								t2.ForceCbp = 1;
								mand = false;
							}
							if ((!t1.ObjName.Equals(t2.ObjName)) ||
								(!t1.ObjValue.Equals(t2.ObjValue))) {
								t1.ForceCbp = 1;
								t2.ForceCbp = 1;
								mand = false;
							}
						}
					}
					break;
				case DTI_ASSIGNMENT:
					if ((!ObjName.Equals(chkit.ObjName)) ||
						(!ObjValue.Equals(chkit.ObjValue)) ||
						((SubItem == null) != (chkit.SubItem == null)))
						return false;

					if (SubItem != null) {
						if (SubItem.Count != chkit.SubItem.Count)
							return false;
						for(j = 0; j < SubItem.Count; j++) {
							e1 = (DTTItem) SubItem[j];
							e2 = (DTTItem) chkit.SubItem[j];
							if (e1.ItemType != e2.ItemType) {
								e1.ForceCbp = 1;
								e2.ForceCbp = 1;
								mand = false;
							}
							// For assignments only the compare sub-items are checked by name and
							// value; other sub-item types are checked only by type.
							if (e1.ItemType == DTI_COMPARE) {
								if ((!e1.ObjName.Equals(e2.ObjName)) ||
									(!e1.ObjValue.Equals(e2.ObjValue))) {
									e1.ForceCbp = 1;
									e2.ForceCbp = 1;
									mand = false;
								}
							}
						}
					}
					break;
				case DTI_RUNTIMEERR:
				case DTI_RETURN:
				case DTI_GENTRACE:
				case DTI_USERTRACE:
					if ((!ObjName.Equals(chkit.ObjName)) ||
						(!ObjValue.Equals(chkit.ObjValue)) ||
						(ObjType != chkit.ObjType) ||
						(!ObjDescription.Equals(chkit.ObjDescription)) ||
						((SubItem == null) != (chkit.SubItem == null)))
						return false;

					if (SubItem != null) {
						if (SubItem.Count != chkit.SubItem.Count)
							return false;
						for(j = 0; j < SubItem.Count; j++) {
							e1 = (DTTItem) SubItem[j];
							e2 = (DTTItem) chkit.SubItem[j];
							if (e1.ItemType != e2.ItemType) {
								e1.ForceCbp = 1;
								e2.ForceCbp = 1;
								mand = false;
							}
							if ((e1.ItemType == DTI_VARASSIGN) ||
								(e1.ItemType == DTI_TRACEPAR)) {
								if ((!e1.ObjName.Equals(e2.ObjName)) ||
									(!e1.ObjValue.Equals(e2.ObjValue))) {
									e1.ForceCbp = 1;
									e2.ForceCbp = 1;
									mand = false;
								}
							}
						}
					}
					break;
				case DTI_UITRACE:
					// Only the sub-item comparison applies to UI traces, chosen by ObjType as in
					// GetNote. A UI trace with no sub-items on either side, or an ObjType not
					// listed, counts as the same.
					if (((SubItem == null) != (chkit.SubItem == null)))
						return false;
					if (SubItem == null)
						break;
					switch(ObjType) {
						case DTO_CLIENT:
							if (!IsReallyTheSameGen(chkit))
								return false;
							break;
						case DTO_FORM:
							if (!IsReallyTheSameGen(chkit))
								return false;
							break;
						case DTO_PANEL:
							if (!IsReallyTheSamePanel(chkit))
								return false;
							break;
						case DTO_TREE:
							if (!IsReallyTheSameTree(chkit))
								return false;
							break;
						case DTO_TAB:
							if (!IsReallyTheSameGen(chkit))
								return false;
							break;
						case DTO_CMDSET:
							if (!IsReallyTheSameCmd(chkit))
								return false;
							break;
						case DTO_MENU:
							if (!IsReallyTheSameCmd(chkit))
								return false;
							break;
						case DTO_BAR:
							if (!IsReallyTheSameCmd(chkit))
								return false;
							break;
						case DTO_POPUP:
							if (!IsReallyTheSameCmd(chkit))
								return false;
							break;
						case DTO_UIWARN:
							if (!IsReallyTheSameGen(chkit))
								return false;
							break;
						default:
							break;
					}
					break;
				case DTI_LOOP:
				case DTI_QUERY:
					if (!ObjValue.Equals(chkit.ObjValue))
						return false;
					if (ObjType != chkit.ObjType)
						return false;
					if ((SubItem == null) != (chkit.SubItem == null))
						return false;

					if (SubItem != null) {
						if (SubItem.Count != chkit.SubItem.Count)
							return false;
						for(j = 0; j < SubItem.Count; j++) {
							e1 = (DTTItem) SubItem[j];
							e2 = (DTTItem) chkit.SubItem[j];
							if (e1.ItemType != e2.ItemType) {
								e1.ForceCbp = 1;
								e2.ForceCbp = 1;
								mand = false;
							}
							// For loops the first sub-item's value is also compared.
							if ((ItemType == DTI_LOOP) && (j == 0))
								if (!e1.ObjValue.Equals(e2.ObjValue)) {
									e1.ForceCbp = 1;
									e2.ForceCbp = 1;
									mand = false;
								}

							if (e1.ItemType == DTI_QUERYTIME)
								if (!e1.ObjValue.Equals(e2.ObjValue)) {
									e1.ForceCbp = 1;
									e2.ForceCbp = 1;
									mand = false;
							}
							if (e1.ItemType == DTI_VARASSIGN)
								if ((!e1.ObjName.Equals(e2.ObjName)) ||
									(!e1.ObjValue.Equals(e2.ObjValue))) {
									e1.ForceCbp = 1;
									e2.ForceCbp = 1;
									mand = false;
							}
							if (e1.ItemType == DTI_COMPARE)
								if ((!e1.ObjName.Equals(e2.ObjName)) ||
									(!e1.ObjValue.Equals(e2.ObjValue))) {
								e1.ForceCbp = 1;
								e2.ForceCbp = 1;
								mand = false;
							}
							if ((e1.ItemType == DTI_QUERYFROM) ||
								(e1.ItemType == DTI_QUERYSELECT)) {
								if (!e1.ObjValue.Equals(e2.ObjValue) ||
									((e1.SubItem == null) != (e2.SubItem == null))) {
									e1.ForceCbp = 1;
									e2.ForceCbp = 1;
									mand = false;
								}
								if (e1.SubItem != null) {
									// A different number of result rows marks both result sets and
									// returns false at once, without checking the remaining
									// sub-items.
									if (e1.SubItem.Count != e2.SubItem.Count) {
										e1.ForceCbp = 1;
										e2.ForceCbp = 1;
										return false;
									}
									for(int i = 0; i < e1.SubItem.Count; i++) {
										t1 = (DTTItem) e1.SubItem[i];
										t2 = (DTTItem) e2.SubItem[i];
										if (!t1.ObjValue.Equals(t2.ObjValue)) {
											t1.ForceCbp = 1;
											t2.ForceCbp = 1;
											mand = false;
										}

									}
								}
							}
						}
					}
					break;
			}

			return mand;
		}

		/// <summary>
		/// Compares the sub-items of a generic UI trace pairwise. Widget-like entries must match in
		/// name, value and description; messages, errors and prompts only in name and value.
		/// Differences are marked with ForceCbp and make the result false.
		/// </summary>
		internal virtual bool IsReallyTheSameGen(DTTItem chkit) {
			int j;
			bool mand = true;
			DTTItem t1, t2;

			if (((SubItem == null) != (chkit.SubItem == null)))
				return false;

			if (SubItem != null) {
				if (SubItem.Count != chkit.SubItem.Count)
					return false;
				for(j = 0; j < SubItem.Count; j++) {
					t1 = (DTTItem) SubItem[j];
					t2 = (DTTItem) chkit.SubItem[j];
					if (t1.ObjType != t2.ObjType) {
						t1.ForceCbp = 1;
						t2.ForceCbp = 1;
						mand = false;
					}
						
					switch(t1.ObjType) {
						case DTI_GENWIDGET:
						case DTI_GENWINDOW:
						case DTI_GENTAB:
						case DTI_GENASSIGN:
							if (t1.ObjName.Equals(t2.ObjName) &&
								t1.ObjValue.Equals(t2.ObjValue) &&
								t1.ObjDescription.Equals(t2.ObjDescription))
								continue;
							t1.ForceCbp = 1;
							t2.ForceCbp = 1;
							mand = false;
							break;
						case DTI_GENVAAS:
						case DTI_GENVAFR:
						case DTI_GENDIS:
						case DTI_GENERR:
						case DTI_PROMPT:
							if ((!t1.ObjName.Equals(t2.ObjName)) ||
								(!t1.ObjValue.Equals(t2.ObjValue))) {
								t1.ForceCbp = 1;
								t2.ForceCbp = 1;
								mand = false;
							}
							break;
					}
				}
			}

			return mand;
		}

		/// <summary>
		/// Compares tree sub-items pairwise: the root by its description, and each node by
		/// description and value.
		/// </summary>
		internal virtual bool IsReallyTheSameTree(DTTItem chkit) {
			int j;
			bool mand = true;
			DTTItem t1, t2;

			if (((SubItem == null) != (chkit.SubItem == null)))
				return false;

			if (SubItem != null) {
				if (SubItem.Count != chkit.SubItem.Count)
					return false;
				for(j = 0; j < SubItem.Count; j++) {
					t1 = (DTTItem) SubItem[j];
					t2 = (DTTItem) chkit.SubItem[j];
					if (t1.ObjType != t2.ObjType) {
						t1.ForceCbp = 1;
						t2.ForceCbp = 1;
						mand = false;
					}
						
					switch(t1.ObjType) {
						case DTI_TREEROOT:
							if (t1.ObjDescription.Equals(t2.ObjDescription))
								continue;
							t1.ForceCbp = 1;
							t2.ForceCbp = 1;
							mand = false;
							break;
						case DTI_TREENODE:
							if ((!t1.ObjDescription.Equals(t2.ObjDescription)) ||
								(!t1.ObjValue.Equals(t2.ObjValue))) {
								t1.ForceCbp = 1;
								t2.ForceCbp = 1;
								mand = false;
							}
							break;
					}
				}
			}
			return mand;
		}

		/// <summary>
		/// Compares command-trace sub-items pairwise, marking a pair as different only when their
		/// values differ.
		/// </summary>
		internal virtual bool IsReallyTheSameCmd(DTTItem chkit) {
			int j;
			bool mand = true;
			DTTItem t1, t2;

			if (((SubItem == null) != (chkit.SubItem == null)))
				return false;

			if (SubItem != null) {
				if (SubItem.Count != chkit.SubItem.Count)
					return false;
				for(j = 0; j < SubItem.Count; j++) {
					t1 = (DTTItem) SubItem[j];
					t2 = (DTTItem) chkit.SubItem[j];
					if ((!t1.ObjDescription.Equals(t2.ObjDescription)) ||
						(t1.ObjType != t2.ObjType) ||
						(t1.ObjType == DTI_CMDSET) ||
						(t1.ObjType == DTI_COMMAND))
						if (!t1.ObjValue.Equals(t2.ObjValue)) {
							t1.ForceCbp = 1;
							t2.ForceCbp = 1;
							mand = false;
						}
				}
			}
			return mand;
		}

		/// <summary>
		/// Compares panel sub-items pairwise. The header must match in description and value. Each
		/// field row must match in name, value, layout (whether its description contains "X=") and
		/// the E, V, P and VS tokens. Index 0 holds this trace's row and index 1 the other trace's.
		/// </summary>
		internal virtual bool IsReallyTheSamePanel(DTTItem chkit) {
			int j;
			bool mand;
			DTTItem t1, t2;

			int[] vt = new int[2];
			
			bool[] u = new bool[2];
			bool[] ins = new bool[2];
			bool[] del = new bool[2];
			int[] vd = new int[2];

			mand = true;

			if (((SubItem == null) != (chkit.SubItem == null)))
				return false;

			if (SubItem != null) {
				// Each side's layout is decided by its first row only, as in RenderPanelTrace.
				vt[0] = -1;
				vt[1] = -1;
				if (SubItem.Count != chkit.SubItem.Count)
					return false;
				for(j = 0; j < SubItem.Count; j++) {
					t1 = (DTTItem) SubItem[j];
					t2 = (DTTItem) chkit.SubItem[j];
					if (t1.ObjType != t2.ObjType) {
						t1.ForceCbp = 1;
						t2.ForceCbp = 1;
						mand = false;
					}
						
					switch(t1.ObjType) {
						case DTI_PANWIDGET:
							if (t1.ObjDescription.Equals(t2.ObjDescription) &&
								t1.ObjValue.Equals(t2.ObjValue))
								continue;
							t1.ForceCbp = 1;
							t2.ForceCbp = 1;
							mand = false;
							break;
						case DTI_PANWIDGETROW:
							u[0] = !(new IDVariant(t1.GetExtToken("E", true)).intValue() == 0);
							ins[0] = !(new IDVariant(t1.GetExtToken("V", true)).intValue() == 0);
							del[0] = !(new IDVariant(t1.GetExtToken("P", true)).intValue() == 0);
							vd[0] = new IDVariant(t1.GetExtToken("VS", true)).intValue();
							if (vt[0] == -1) {
								if (t1.ObjDescription.IndexOf("X=") != -1) {
									vt[0] = 1;
								}
								else
									vt[0] = 0;
							}

							u[1] = !(new IDVariant(t2.GetExtToken("E", true)).intValue() == 0);
							ins[1] = !(new IDVariant(t2.GetExtToken("V", true)).intValue() == 0);
							del[1] = !(new IDVariant(t2.GetExtToken("P", true)).intValue() == 0);
							vd[1] = new IDVariant(t2.GetExtToken("VS", true)).intValue();
							if (vt[1] == -1) {
								if (t2.ObjDescription.IndexOf("X=") != -1) {
									vt[1] = 1;
								}
								else
									vt[1] = 0;
							}

							
							if ((!t1.ObjName.Equals(t2.ObjName)) ||
								(!t1.ObjValue.Equals(t2.ObjValue)) ||
								(vt[0] != vt[1]) ||
								(u[0] != u[1]) ||
								(ins[0] != ins[1]) || 
								(del[0] != del[1]) || 
								(vd[0] != vd[1])) {
								t1.ForceCbp = 1;
								t2.ForceCbp = 1;
								mand = false;
							}
							break;
					}
				}
			}
			return mand;
		}

		/// <summary>
		/// Writes this item's GUID as one line; items with no GUID, UI traces and replay commands
		/// are left out. Sub-items are not visited.
		/// </summary>
		internal virtual void DumpGUIDsToFile(System.IO.StreamWriter outf) {
			if ((ObjGuid.Length > 0) &&
				(ItemType != DTI_UITRACE) &&
				(ItemType != DTI_EXECCOMMAND))
				outf.Write(ObjGuid + "\r\n");
		}

		/// <summary>
		/// Palette for breakpoint numbers and forced marks: 1 to 8 give a colour, and any other
		/// number, including 0, gives an empty string.
		/// </summary>
		internal virtual String Colors(int ColNum) {
			switch(ColNum) {
				case 1:
					return "yellow";
				case 2:
					return "lightgreen";
				case 3:
					return "orange";
				case 4:
					return "lightblue";
				case 5:
					return "pink";
				case 6:
					return "#FF4040";
				case 7:
					return "#CC6600";
				case 8:
					return "#D0D0D0";
			}
			
			return "";
		}

		/// <summary>
		/// Writes a row of the procedure table with a link each to toggle data collection (COL) and
		/// display (VIS) for this GUID, then the net time, total time and record count. The icon
		/// calls findit with the name that Render gives to procedure-call icons.
		/// </summary>
		internal virtual void RenderProc(ids.WebEntryPoint w, int ReqID) {
			w.WriteStr("<tr><td class=\"ProcItem\" title=\""+Glb.HTMLEncode(ObjDescription)+"\">");
			w.WriteStr("<a href=\"" + w.UrlFor(Glb.ITEM_DTT, "COL" + ObjGuid + ReqID) + "\"><img align=\"absmiddle\" alt=\"Collect debug data?\" src=\"dttimg/" + (Collect == true ? "myes" : "mno") + ".gif\"></a>&nbsp;");
			w.WriteStr("<a onclick=\"parent.ReqRef.setTimeout('location.reload(false)',200);\" href=\"" + w.UrlFor(Glb.ITEM_DTT, "VIS" + ObjGuid + ReqID) + "\"><img align=\"absmiddle\" alt=\"Show debug data?\" src=\"dttimg/" + ((Visible == true) ? "myes" : "mno") + ".gif\"></a>&nbsp;");
			w.WriteStr("<img align=\"absmiddle\" style=\"cursor:hand\" onclick=\"findit('proc" + ObjGuid + "')\" src=\"dttimg/" + GetObjIcon() + "\">&nbsp;" + Glb.HTMLEncode(ObjValue + "." + ObjName) + "</td>");
			w.WriteStr("<td class=ProcTime>" + TotalNetTickCount + "</td><td class=ProcTime>" + TotalTickCount + "</td><td class=ProcTime>" + RecordCount + "</td><td class=ProcTool>&nbsp;</td></tr>");
		}

		/// <summary>
		/// The CSS class of a row picks the style for messages, queries and user traces; all other
		/// items use ItemList.
		/// </summary>
		internal virtual string GetItemClass() {
			switch(ItemType) {
				case DTI_GENTRACE:
					return "ItemMsg";
				case DTI_QUERY:
					return "ItemQry";
				case DTI_USERTRACE:
					return "ItemUser";
				default:
					return "ItemList";
			}
		}

		/// <summary>
		/// MsgType values; the MSG_TYPE_* aliases expose the private ones to the rest of the
		/// assembly.
		/// </summary>
		private const int MT_ERROR = 1;
		private const int MT_WARNING = 2;
		private const int MT_INFO = 3;
		private const int MT_DEBUG = 4;
		internal const int MSG_TYPE_STOP = MT_ERROR, MSG_TYPE_WARN = MT_WARNING, MSG_TYPE_INFO = MT_INFO;

		/// <summary>
		/// ItemType values. Rendering, naming, comparing and saving all switch on these.
		/// </summary>
		private const int DTI_EMPTY = -1;
		private const int DTI_LOOPDET = 0;
		private const int DTI_CALLPROC = 1;
		private const int DTI_PROCEND = 2;
		private const int DTI_IF = 3;
		private const int DTI_THEN = 4;
		private const int DTI_ELSE = 5;
		private const int DTI_ENDIF = 6;
		private const int DTI_ASSIGNMENT = 7;
		private const int DTI_ERROR = 8;
		private const int DTI_BREAK = 9;
		private const int DTI_RUNTIMEERR = 10;
		private const int DTI_RETURN = 11;
		private const int DTI_STATEMENT = 12;
		private const int DTI_LOOP = 13;
		private const int DTI_LOOPEND = 14;
		private const int DTI_QUERYSELECT = 15;
		private const int DTI_QUERYFROM = 16;
		private const int DTI_WHILE = 17;
		private const int DTI_WHILEEND = 18;
		private const int DTI_QUERY = 19;
		private const int DTI_QUERYTIME = 20;
		private const int DTI_VARASSIGN = 21;
		private const int DTI_COMPARE = 22;
		private const int DTI_CONTINUE = 23;
		private const int DTI_SWITCH = 24;
		private const int DTI_SWITCHCASE = 25;
		private const int DTI_SWITCHEND = 26;
		private const int DTI_FORLOOP = 27;
		private const int DTI_FORLOOPEND = 28;
		private const int DTI_GENTRACE = 48;
		private const int DTI_TRACEPAR = 49;
		private const int DTI_USERTRACE = 50;
		private const int DTI_UITRACE = 100;
		private const int DTI_EXECCOMMAND = 200;

		/// <summary>
		/// ObjType values for procedure calls. The DTO_CLIENT group below reuses some of the same
		/// numbers for UI traces, so an ObjType value only has meaning together with ItemType.
		/// </summary>
		private const int DTO_EVENT = 0;
		private const int DTO_RECUR = 1;
		private const int DTO_FUNCT = 2;
		private const int DTO_PROC = 3;
		private const int DTO_METHOD = 4;

		private const int DTO_CLIENT = 1;
		private const int DTO_FORM = 2;
		private const int DTO_TRACE = 3;
		private const int DTO_PANEL = 4;
		private const int DTO_TREE = 5;
		private const int DTO_TAB = 6;
		private const int DTO_COMMAND = 7;
		private const int DTO_CMDSET = 8;
		private const int DTO_MENU = 9;
		private const int DTO_BAR = 10;
		private const int DTO_POPUP = 11;
		private const int DTO_UIWARN = 12;

		/// <summary>
		/// ObjType values for query items; each is a multiple of 256.
		/// </summary>
		private const int DTQ_DELETE = 256;
		private const int DTQ_UPDATE = 512;
		private const int DTQ_INSVALUE = 768;
		private const int DTQ_INSROW = 1024;
		private const int DTQ_SELECTVALUE = 1280;
		private const int DTQ_SELECT = 1536;
		private const int DTQ_IMDB = 1792;

		/// <summary>
		/// ObjType values of UI-trace sub-items; RenderGenTrace, RenderPanelTrace, RenderTreeTrace
		/// and RenderCmdTrace switch on them.
		/// </summary>
		private const int DTI_GENWIDGET = 1;
		private const int DTI_GENVAAS = 2;
		private const int DTI_GENVAFR = 3;
		private const int DTI_GENWINDOW = 4;
		private const int DTI_GENDIS = 5;
		private const int DTI_GENTAB = 6;
		private const int DTI_PANWIDGET = 7;
		private const int DTI_PANWIDGETROW = 8;
		private const int DTI_TREEROOT = 9;
		private const int DTI_TREENODE = 10;
		private const int DTI_GENASSIGN = 11;
		private const int DTI_CMDSET = 12;
		private const int DTI_COMMAND = 13;
		private const int DTI_GENERR = 14;
		private const int DTI_PROMPT = 15;

		/// <summary>
		/// Panel status codes read from the ST token.
		/// </summary>
		private const int DTRS_NONE = 0;
		private const int DTRS_QBE = 1;
		private const int DTRS_DATA = 2;
		private const int DTRS_UPDATED = 3;

		/// <summary>
		/// ObjType values of replay commands; any other value replays as a click.
		/// </summary>
		private const int ECI_SETVALUE = 1;
		private const int ECI_INPUTCOMMANDLINE = 2;
		private const int ECI_SELECTCELL = 40;
		private const int ECI_INPUTLOGOFF = 86;
		private const int ECI_ENDTEST = 87;

		/// <summary>
		/// HelpItem is stored only through snapshots and is not saved by SaveToDB.
		/// </summary>
		internal DTTHelpItem HelpItem = null;
		internal string ObjGuid = "";
		internal string ObjName = "";
		internal string ObjDescription = "";
		internal IDVariant ObjValue = new IDVariant();
		internal bool Visible = true;
		internal bool Collect = true;
		internal int IndLevel;
		internal int MsgType;
		internal int ItemType;
		internal int ObjType;
		internal int RecordCount;
		internal int TickCount;
		/// <summary>
		/// Open-div count as it stood before this item was rendered.
		/// </summary>
		internal int NumOpenDiv;
		internal int TotalTickCount;
		internal int NetTickCount;
		internal int TotalNetTickCount;
		/// <summary>
		/// -1 means no forced colour, and FindBP is used instead; the comparison methods set it to
		/// 1.
		/// </summary>
		internal int ForceCbp = -1;
		/// <summary>
		/// Database ID, assigned by SaveToDB only to items that have a SubItem list.
		/// </summary>
		internal int ItemID;
		/// <summary>
		/// Child items in recorded order. It may be null, which most methods treat as having no
		/// children.
		/// </summary>
		internal ArrayList SubItem = null;

		/// <summary>
		/// Writes the item as one line of a plain-text log: an 8-character right-aligned tick, an
		/// 8-character gap column, a severity tag, the indent and the text name. Loops and queries
		/// add detail lines below. LastTick is moved forward as in Render, so items must be written
		/// in order.
		/// </summary>
		public virtual void SaveToFile(System.IO.StreamWriter ps, IDVariant LastTick, bool OnlyQuery) {
			int ck;
			string estr = "";
			string MyTok;
			int sp;
			StringBuilder os = new StringBuilder(TickCount + "");
			ck = os.Length;
			while (ck < 8) {
				os.Insert(0, ' ');
				ck++;
			}
			ps.Write(os);

			// With LastTick 1000 and TickCount 1250 the line starts "    1250 (250)  [INFO]  "; a
			// gap of 100 or less leaves eight blanks.
			if ((TickCount - LastTick.intValue()) > 100)
				os = new StringBuilder(" (" + (TickCount - LastTick.intValue()) + ")");
			else
				os = new StringBuilder();

			ck = os.Length;
			while (ck < 8) {
				os.Append(" ");
				ck++;
			}
			ps.Write(os);

			LastTick.set(new IDVariant(TickCount));
			
			if (MsgType == MT_ERROR)
				ps.Write("[ERR]   ");
			else if (MsgType == MT_WARNING)
				ps.Write("[WARN]  ");
			else
				ps.Write("[INFO]  ");
			
			DTTItem t1;

			// OnlyQuery drops the indent, and the detail lines then get only the fixed 24-space
			// offset.
			if (!OnlyQuery) {
				int MyInd = IndLevel;
				if (ItemType == DTI_ELSE)
					MyInd--;

				// The indent is 2 spaces per level plus 4, so level 3 gives 8 spaces; ELSE items
				// are moved one level left, as in Render.
				int l = (int)((MyInd - 1) * 2) + 4;
				os = new StringBuilder();
				for(int i = 0; i < l; i++)
					os.Append(" ");

				estr = os.ToString();
			}

			ps.WriteLine(estr + GetName(true));

			if ((ItemType == DTI_LOOP) ||
				(ItemType == DTI_QUERY)) {
				estr = estr + "                        ";

				if (ItemType == DTI_QUERY)
					if (!ObjValue.stringValue().Equals(""))
						ps.WriteLine(estr + "SQL = " + ObjValue.ToString());

				if (SubItem != null) {
					IEnumerator myEnum = SubItem.GetEnumerator();
					while (myEnum.MoveNext()) {
						t1 = (DTTItem) myEnum.Current;

						if (t1.ItemType == DTI_QUERYTIME)
							ps.WriteLine(estr + "Warning, query took too long to execute: " + t1.ObjValue + " ms");
						if ((t1.ItemType == DTI_VARASSIGN) ||
							(t1.ItemType == DTI_COMPARE))
							ps.WriteLine(estr + t1.ObjName + " = " + t1.ObjValue);
						if ((t1.ItemType == DTI_QUERYFROM) ||
							(t1.ItemType == DTI_QUERYSELECT)) {
							
							if (ObjValue.ToString().Equals("") && !t1.ObjValue.ToString().Equals(""))
								ps.WriteLine(estr + t1.ObjValue.ToString());

							if (t1.ItemType == DTI_QUERYFROM)
								ps.WriteLine(estr + "IMDB Data Source");

							if ((t1.SubItem != null) &&
								(t1.SubItem.Count > 1)) {
	
								for(int j = 0; j < t1.SubItem.Count; j++) {

									MyTok = ((DTTItem)t1.SubItem[j]).ObjValue.ToString();
									os = new StringBuilder();
									sp = 0;
									// Each cell ended by the section sign (167) is right-aligned
									// to 20 characters, and a longer cell is cut to 17 characters
									// plus "..."; text after the last separator is not written.
									// "Bob§" becomes 17 spaces followed by "Bob".
									for(int xi = 0; xi < MyTok.Length; xi++)
										if (((int)MyTok[xi]) == 167) {
											if ((xi - sp) > 20) {
												os.Append(MyTok.Substring(sp, 17) + "...");
											}
											else {
												for(int k = xi - sp; k < 20; k++) os.Append(' ');
												os.Append(MyTok.Substring(sp, xi - sp));
											}
											sp = xi + 1;
										}

									ps.WriteLine(estr + os);
								}
							}
						}
					}
				}
			}
		}
	}
}
