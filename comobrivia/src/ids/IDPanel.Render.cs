/*
 * Writes the HTML for a panel frame: a toolbar of image buttons in the caption, and a body made of
 * page tabs, a scrolling container, list borders, a row selector, fields, groups and a custom
 * vertical scrollbar. RenderCaption decides each button from three things: its enabled command
 * bit, the panel status in iStatus, and bits in Flags and the document's modified state. Render
 * writes fields row by row in tab order, or, when fixed columns are used, splits them into a fixed
 * block and a horizontally scrolling div. That fixed-column path sets ScrollPos, which
 * RenderScrollbar reads as the scrollbar's left edge, and RenderScrollbar embeds the client call
 * that UpdateScrollbar builds. SetModified moves status 2 to 3 and refreshes lookup queries.
 */
using System;

using System.Web;

using com.obrivia.doc;
using com.obrivia.idre;

namespace com.obrivia.ids
{
	public sealed partial class IDPanel : WebFrame
	{
		/// <summary>
		/// Buttons come in clusters, and the local ok flag makes sure only one separator image is
		/// written before each cluster. ok is reset before the insert, print and custom-command
		/// clusters, so each of those opens with its own separator.
		/// </summary>
		public override void RenderCaption (WebEntryPoint w, WebForm Parent)
		{
			// Every icon path gets this suffix, so "images/top" + s becomes images/top_sm.gif when
			// the frame asks for small icons and images/top.gif otherwise.
			string s = (Parent.Frames [FrIndex].UseSmallIcon (w) ? "_sm.gif" : ".gif");
			// vert is inserted into every img and input tag; with HtmlConstraints 1 it is a CSS
			// class, otherwise an align attribute.
			string vert = (w.ParamsObj ().HtmlConstraints == 1 ? "class=abm" : "align=absmiddle");
			
			// s and vert are computed first, but when ShowToolbar is false nothing at all is
			// written.
			if (!ShowToolbar)
				return ;
			
			// IDCollMod records whether the first query's data has pending changes; later it can
			// show the cancel button, and together with CanSave the save button, whatever the
			// status.
			bool IDCollMod;
			bool CanSave = true;
			com.obrivia.doc.IDDocument doc = null;
			DOMDObj dmodoc = null;

			// The collection's state takes precedence over the document's. CanSaveMasterDoc is
			// consulted only on the document path and only when that document is modified;
			// otherwise CanSave stays true.
			if (Queries [0] != null && Queries [0].IsDO)
			{
				doc = GetDocument ();
				if (doc != null)
					dmodoc = doc.GetMD ();
				

				if (Queries [0].IDColl != null)
					IDCollMod = Queries [0].IDColl.IsModified ();
				else
				{
					IDCollMod = false;
					if (doc != null)
						IDCollMod = doc.IsModified ();
					if (IDCollMod)
						CanSave = CanSaveMasterDoc ();
				}
			}
			else
				IDCollMod = false;
			
			bool ok = false;
			MainFrm.WriteStr ("&nbsp;");
			// Navigation needs status 2 plus more records than fit on one page or a
			// GetAttRecNumber above 1; for example 30 records with NumRows 10 shows it. This
			// cluster writes its own separator without setting ok, so the next cluster writes
			// another.
			if (IsCommandEnabled (1073741824) && iStatus == 2 && (Queries[0].RecordCount() > NumRows || 
			                                                         Queries[0].GetAttRecNumber() > 1))
			{
				MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "top") + "type=image " + vert + 
							      " name=top" + FrIndex + " title=\"" + 
                                  w.RTCObj.GetConst("E94579CB-4078-4A7d-803F-55E270FCACCD", "Vai all'inizio", true) + 
                                  "\" src=\"images/top" + s + "\"> ");
	          	MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "prev") + "type=image " + vert +
								  " name=prev" + FrIndex + " title=\"" + 
                                  w.RTCObj.GetConst("6980AD68-ED7B-4072-AA7B-0D6E0601E0D3", "Pagina precedente", true) +
								  "\" src=\"images/prev" + s + "\"> ");
		  		MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "next") + "type=image " + vert + 
								  " name=next" + FrIndex + " title=\"" + 
                                  w.RTCObj.GetConst("1E96B37D-935E-490B-9D33-BB8644B53528", "Pagina successiva", true) + 
								  "\" src=\"images/next" + s + "\"> ");
		  		MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "bottom") + "type=image " + vert + 
								  " name=bottom" + FrIndex + " title=\"" +
                                  w.RTCObj.GetConst("45ED1144-48EE-4B32-852C-91FCCDF88930", "Vai alla fine", true) + 
								  "\" src=\"images/bottom" + s + "\">&nbsp;&nbsp;&nbsp;");
			}
			
			// Search and find test the same Flags bit but require status 2 and status 1
			// respectively, so at most one of them appears.
			if (IsCommandEnabled (2) && iStatus == 2 && (Flags & 16777216) > 0)
			{
				if (!ok)
				{
					MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
					ok = true;
				}

				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "search") + "type=image " + vert + 
								  " name=search" + FrIndex + " title=\"" + 
                                  w.RTCObj.GetConst("27745E44-6434-4FD9-97FD-8A38D1B51D57", "Cerca i dati tramite i criteri di ricerca", true) +
								  "\" src=\"images/search" + s + "\"> ");
			}
			
			if (IsCommandEnabled (4) && iStatus == 1 && (Flags & 16777216) > 0)
			{
				if (!ok)
				{
					MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
					ok = true;
				}

				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "find") + "type=image " + vert + 
								  " name=find" + FrIndex + " title=\"" +
                                  w.RTCObj.GetConst("B5D47A63-66DA-49F6-BF37-0D5762173EDE", "Trova i dati nel database", true) + 
								  "\" src=\"images/find" + s + "\"> ");
			}
			
			if (IsCommandEnabled (1))
			{
				// The list toggle is hidden in status 3, and in status 1 when Flags bit 65536 is
				// set; the Flags bit it needs depends on PanelMode.
				if ((iStatus != 1 || (Flags & 65536) == 0) && iStatus != 3)
				{
					if ((PanelMode == 0 && (Flags & 262144) > 0) || 
						(PanelMode == 1 && (Flags & 524288) > 0))
					{
						if (!ok)
						{
							MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
							ok = true;
						}
						MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "list") + "type=image " + vert + 
								          " name=list" + FrIndex + " title=\"" +
                                          w.RTCObj.GetConst("2652029A-73A8-4CB0-BF89-3D0820FEF165", "Visualizza la lista o il dettaglio", true) +
								          "\" src=\"images/list" + s + "\"> ");
					}
				}
			}
			
			if (IsCommandEnabled (32))
			{
				// Cancel shows in status 1, in status 3 when either Flags bit 2097152 or 8388608
				// is set, or whenever IDCollMod is true.
				if ((iStatus == 3 && ((Flags & 2097152) > 0 || (Flags & 8388608) > 0)) ||
					iStatus == 1 || IDCollMod)
				{
					if (!ok)
					{
						MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
						ok = true;
					}
					MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "cancel") + "type=image " + vert + 
							          " name=cancel" + FrIndex + " title=\"" + 
                                      w.RTCObj.GetConst("198FC43B-3EFC-4326-9E28-3077DD5C4107", "Annulla le modifiche", true) +
							          "\" src=\"images/cancel" + s + "\"> ");
				}
			}
			
			if (IsCommandEnabled (64))
			{
				if (iStatus == 3 || iStatus == 2)
				{
					// Refresh applies in status 2 or 3, to queries that are not IsDO or that have
					// a DocTempl.
					if (!Queries[0].IsDO || Queries[0].DocTempl != null)
					{
						if (!ok)
						{
							MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
							ok = true;
						}
						MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "refresh") + "type=image " + vert + 
							              " name=refresh" + FrIndex + " title=\"" +
                                          w.RTCObj.GetConst("BF8E9457-11AB-4EAA-889E-9477F2380097", "Ricarica i dati dal database", true) +
							              "\" src=\"images/refresh" + s + "\"> ");
					}
				}
			}

			// The delete tag is left open so a confirmation attribute can be appended before the
			// closing bracket below. It always writes its own separator.
			if (IsCommandEnabled (16) && !Locked() && iStatus == 2 && (Flags & 4194304) > 0)
			{
				MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "delete") + "type=image " + vert + " name=delete" + FrIndex + " title=\"" +
                                  w.RTCObj.GetConst("3C3FA079-82BB-4F79-8352-A38E00BE0E4C", "Cancella la riga selezionata", true) +
				                  "\" src=\"images/delete" + s + "\"");
				if (ConfirmDelete)
				{
					// With RDStatus 0 the confirmation runs as an inline window.confirm; otherwise
					// the text is only stored in an isactive attribute.
					if (MainFrm.RDStatus == 0)
						MainFrm.WriteStr (" onclick=\"return window.confirm('" +
                                          w.RTCObj.GetConst("8B4A3A38-94D6-4FB0-AC8C-E954025FFE75", "Confermi la cancellazione?", true) + "');\"");
					else
						MainFrm.WriteStr (" isactive=\"" + 
                                          w.RTCObj.GetConst("8B4A3A38-94D6-4FB0-AC8C-E954025FFE75", "Confermi la cancellazione?", true) + "\"");
				}
				MainFrm.WriteStr (">");
			}
			
			// The insert, duplicate and save buttons form a new cluster.
			ok = false;
			if (IsCommandEnabled (8))
			{
				// Insert is allowed when the panel is not Locked, or when a locked IsDO query has
				// neither a Document nor an IDColl loaded.
				if (!Locked() || (Queries[0].IsDO && Queries[0].Document == null && Queries[0].IDColl == null))
				{
					if (iStatus == 1 || iStatus == 2)
					{
						if ((Flags & 8388608) > 0)
						{
							MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
							ok = true;
							MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "insert") + "type=image " + vert + 
									          " name=insert" + FrIndex + " title=\"" +
                                              w.RTCObj.GetConst("894F3A97-E470-4524-AC63-6761FF30FEC8", "Vai ad una riga vuota per inserire un nuovo dato", true) +
									          "\" src=\"images/new" + s + "\"> ");
						}
					}
				}
			}
			
			// Duplicate follows insert directly and writes no separator of its own.
			if (IsCommandEnabled (256) && !Locked() && iStatus == 2 && (Flags & 8388608) > 0)
			{
				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "dupl") + "type=image " + vert + " name=dupl" + 
					              FrIndex + " title=\"" + 
                                  w.RTCObj.GetConst("CABC5476-EF69-4F9D-AC4A-11B26625A963", "Duplica la riga", true) + 
					              "\" src=\"images/dupl" + s + "\"> ");
			}
			
			if (IsCommandEnabled (128) && !Locked())
			{
				// Save needs status 2 or 3 with either edit bit set, or pending collection changes
				// that CanSave permits. It adds a separator only if insert did not already write
				// one.
				if (((iStatus == 3 || iStatus == 2) && ((Flags & 2097152) > 0 || (Flags & 8388608) > 0)) || 
					(IDCollMod && CanSave != false))
				{
					if (!ok)
						MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
					MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "save") + "type=image " + vert + 
							          " name=save" + FrIndex + " title=\"" +
                                      w.RTCObj.GetConst("2769ADE5-2860-4F74-907C-57F84D893EAE", "Registra le modifiche", true) +
							          "\" src=\"images/update" + s + "\"> ");
				}
			}
			
			ok = false;
			// Print needs a report object in MyBook as well as status 2.
			if (IsCommandEnabled (16384) && MyBook != null && iStatus == 2)
			{
				if (!ok)
				{
					MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
					ok = true;
				}

				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "print") + "type=image " + vert + 
				                  " name=print" + FrIndex + " title=\"" +
				                  w.RTCObj.GetConst("AAE29D7E-7545-4115-9945-5CD74D125325", "Stampa il report", true) +
				                  "\" src=\"images/print" + s + "\"> ");
			}
			
			// CSV export is offered only in PanelMode 0.
			if (IsCommandEnabled (131072) && iStatus == 2 && PanelMode == 0)
			{
				if (!ok)
				{
					MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
					ok = true;
				}

				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "csv") + "type=image " + vert + " name=csv" + FrIndex + " title=\"" +
                                  w.RTCObj.GetConst("58C9F7B6-E6E6-4BAB-B184-2D0C18569BF8", "Esporta i dati in Excel", true) +
				                  "\" src=\"images/csv" + s + "\"> ");
			}
			
			// Attachments need a loaded document whose metadata Services has any bit in 0xFC set,
			// and the document must not be Inserted.
			if (IsCommandEnabled (65536) && doc != null && (dmodoc.Services & 0xFC) != 0 &&
			    !doc.Inserted())
			{
				if (!ok)
				{
					MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
					ok = true;
				}

				MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID  (iGuid, "att") + "type=image " + vert + " name=att" + FrIndex + " title=\"" +
                                  w.RTCObj.GetConst("677C7F88-80DD-4483-9003-1268B5852F5C", "Gestisci Allegati", true) +
				                  "\" src=\"images/clip" + s + "\"> ");
			}
			
			ok = false;
			// Slots 0 to 7 map to command values that double from 262144 to 33554432; slots 8 to
			// 15 map to -1, -2, -4 and on down to -128. For example slot 3 tests 2097152. A slot
			// renders only when its CustomCommands entry exists.
			for (int i=0; i<16; i++)
			{
				int n = 0;
				switch (i)
				{
				case  0: n=262144; break;
				case  1: n=524288; break;
				case  2: n=1048576; break;
				case  3: n=2097152; break;
				case  4: n=4194304; break;
				case  5: n=8388608; break;
				case  6: n=16777216; break;
				case  7: n=33554432; break;
				
				case  8: n=-1;   break;
				case  9: n=-2;   break;
				case 10: n=-4;   break;
				case 11: n=-8;   break;
				case 12: n=-16;  break;
				case 13: n=-32;  break;
				case 14: n=-64;  break;
				case 15: n=-128; break;
				}
				
				if (IsCommandEnabled (n) && CustomCommands[i] != null)
				{
					if (!ok)
					{
						MainFrm.WriteStr ("<img " + vert + " src=\"images/sep.gif\" alt=\"\">");
						ok = true;
					}

					// The name joins the slot number and the frame index, so slot 0 on frame 2 is
					// named cc12. Tooltip and image come from the custom command, with the size
					// suffix added to the image.
					MainFrm.WriteStr ("<input " + w.DTTObj.GetDTTID (iGuid, "cc" + (i + 1)) + "type=image " + vert + 
							          " name=cc" + (i + 1) + FrIndex + " title=\"" + 
                                      CustomCommands[i].ToolTip + "\" src=\"images/" + 
                                      CustomCommands[i].Image + s + "\"> ");
				}
			}
		}
		
		public override void Render (WebEntryPoint w, WebForm Parent)
		{
			DTTTrace(w);
			
			Rect r = GetBoundRect();
			int p;
			
			int verlineCont = 0;
			int np = 0;
			// Pages whose Flags has bit 2 are counted both in verlineCont, which sizes the filler
			// cell, and in np, which starts a new table row once NumPagPerLine pages are on the
			// current line.
			if (Pages.Length > 0)
			{
				MainFrm.WriteStr ("<table class=PanPages cellspacing=0><tr>");
				for (int i=0; i<Pages.Length; i++)
				{
					Pages[i].Render(w, Parent);
					if ((Pages[i].Flags & 2) != 0)
					{
						verlineCont++;
						np++;
					}
					
					//questo gestisce il ritorno a capo 
					if (NumPagPerLine > 0 && NumPagPerLine == np)
					{
						np = 0;
						MainFrm.WriteStr("</tr><tr>");
					}
				}

				// The filler cell takes the width left after the counted tabs, at 60 px each when
				// UPages() exceeds 5 and 110 px otherwise; for example width 800 with 4 tabs at
				// 110 gives 360. The next cell spans verlineCont*4+1 columns, which is 17 for 4
				// tabs.
				MainFrm.WriteStr("<td style=\"width:" + (r.Width - (UPages() > 5 ? 60 : 110) * verlineCont) + 
				                 "px\" class=PPExt></td></tr><tr>" +
				                 "<td colspan=" + (verlineCont * 4+1) + ">");
			}

			// The extra 18 px applies only under the same PanelMode 0 and Flags bit 131072
			// conditions that make Render draw the custom scrollbar.
			int LineOffs = 0;
			if (PanelMode == 0 && FixedCols() > 0 && (Flags & 131072) != 0)
				LineOffs = 18;
			
			MainFrm.WriteStr ("<div id=PC" + FrIndex + 
			                            (MainFrm.ParamsObj().HtmlConstraints == 1 ? "" : 
			                                                            " onscroll=\"javascript:panscr()\"") + 
											" style=\"" + GetWebStyleColor() + 
											";overflow:auto;position:relative;width:" + (r.Width + LineOffs) + 
											"px;height:" + r.Height + "px" + 
											GetShowScrollbarStyle() + "\"");
			if (ActivateRightClick)
				MainFrm.WriteStr (" oncontextmenu=\"javascript:RightClk(-1, false, event)\"");
			
			if (IsAdvTabOrderEnabled())
				MainFrm.WriteStr (" advtab=true");
			
			// The actrow attribute passes AttR to the client, except when RDStatus is 0 and
			// HtmlConstraints is 1.
			if (MainFrm.RDStatus != 0 || 
			    MainFrm.ParamsObj().HtmlConstraints != 1)
            {
				MainFrm.WriteStr ($" actrow={AttR}");
            }
            MainFrm.WriteStr (">");

			// Border width is the sum of the value widths of the present list fields that have
			// both flag bits. Its height runs from ListTop to the bottom of the first such field
			// in the last row.
			if (PanelMode==0 && VS.BorderType (iVisualStyle, 1)!=1)
			{
				int bw = 0, bh = 0;
				for (int i=0; i<Fields.Length; i++)
				{
					p = GetTabOrderFieldIdx (i, PanelMode);
					if (Fields[p].IsPresent() && (Fields[p].Flags & 131072) != 0 &&
						(Fields[p].Flags & 65536) != 0)
					{
						Rect fldr = Fields[p].GetValueRect(PanelMode, NumRows-1);
						bw += fldr.Width;
						if (bh == 0)
							bh = fldr.Top + fldr.Height - ListTop;
					}
				}
				
				// With fixed columns the summed width is replaced by the span from the first list
				// field's left edge to the panel edge, minus 2.
				if (FixedCols() != 0)
				{
					Rect fldr = FirstListFld.GetValueRect(0, NumRows-1);
					bw = r.Width - fldr.Left - 2;
				}
				
				if (w.BrowserClass != 0)
				{
					VisAttrObj visAttrObj = VS.VisualAttribute(iVisualStyle);
					if (visAttrObj != null)
					{
						Rect WR = new Rect();
						WR.Left = 0;
						WR.Top = 0;
						WR.Width = bw;
						WR.Height = bh;
						visAttrObj.AdaptWebRect (1, WR, 0,  w.BrowserClass, "", false, true);
						bw = WR.Width;
						bh = WR.Height;
					}
				}
				
				// The border box moves 20 px right when a row selector is shown. It is written
				// through w, while the rest goes through MainFrm.
				w.WriteStr ("<div style=\"position:absolute;left:" + (ListLeft + (ShowRowSelector ? 20 : 0)) + 
				            "px;top:" + ListTop + "px;width:" + (bw + 1) + "px;height:" + (bh + 1) + 
							"px;" + Glb.WebBorderStyle (VS.BorderType(iVisualStyle, 1), false) +
							";border-color:" + Glb.GetWebColor(VS.Color(iVisualStyle, 11)) + "\">");
				w.WriteStr ("</div>");
			}
			
			if (ShowRowSelector)
			{
				// In PanelMode 0 the first present field with bit 65536 draws either a checkbox or
				// a single selector, then the loop stops; in other modes Fields[0] draws a
				// placeholder selector.
				if (PanelMode==0)
				   for (int i=0; i<Fields.Length; i++)
				{
					if ((Fields[i].Flags & 65536) != 0 &&  Fields[i].IsPresent())
					{
						if (ShowMultipleSel())
						{
							Fields[i].RenderSelCheck (w, Parent, AttR, -1);
							break;
						}
						else
						{
							Fields[i].RenderSelector (w, Parent, AttR, -1);
							break;
						}
					}
				}
				else
					Fields[0].RenderFakeSelector (w, 0);
			}
			
			int j;
			// AlreadyRendered is reset because it survives from the previous render. Each group is
			// drawn just before the first of its fields, and groups that no field referenced are
			// drawn after all rows.
			if (FixedCols() == 0 || PanelMode == 1)
			{
				for (int i=0; i<Groups.Length; i++)
					Groups[i].AlreadyRendered = false;
				for (j = 0; j < NumRows; j++)
				{
					for (int i = 0; i < Fields.Length; i++)
					{
						p = GetTabOrderFieldIdx(i, PanelMode);
						if (Fields[p].Group != -1 && !Groups[Fields[p].Group].AlreadyRendered)
						{
							Groups[Fields[p].Group].Render(w, Parent);
							Groups[Fields[p].Group].AlreadyRendered = true;
						}
							
						Fields[p].Render (w, Parent, AttR, j);
					}
				}
				for (int i=0; i<Groups.Length; i++)
					if (!Groups[i].AlreadyRendered)
						Groups[i].Render (w, Parent);
			}
			else
			{
				// The first iFixedCols present list fields stay fixed, and so do fields without
				// bit 65536. nonFixed records the tab position of the first list field past that
				// count; for example with iFixedCols 2 and list fields A, B, C it is 2. It stays 0
				// if no field passes the count.
				int cnt=0;
				int nonFixed = 0;
				for (int i=0; i<Fields.Length; i++)
				{
					p = GetTabOrderFieldIdx (i, PanelMode);
					bool isFixed = true;
					if ((Fields[p].Flags & 65536) != 0 && Fields[p].IsPresent())
					{
						if (cnt < iFixedCols)
							cnt++;
						else
						{
							if (nonFixed == 0)
								nonFixed = i;
							isFixed = false;
						}
					}
					if (isFixed)
					{
						for (j = 0; j < NumRows; j++)
							Fields[p].Render (w, Parent, AttR, j);
					}
				}
				
				for (int i=0; i<Groups.Length; i++)
					Groups[i].AlreadyRendered = false;
				// A group in the fixed part is given the summed ListWidth of its fields between
				// its first field and nonFixed, with left -1.
				for (int i=0; i<nonFixed; i++)
				{
					p = GetTabOrderFieldIdx (i, PanelMode);
					if (Fields[p].Group != -1 && !Groups[Fields[p].Group].AlreadyRendered)
					{
						int width = 0;
						for (j=i; j<nonFixed; j++)
						{
							if (Fields[GetTabOrderFieldIdx (j, PanelMode)].Group == Fields[p].Group)
								width += Fields[GetTabOrderFieldIdx (j, PanelMode)].ListWidth;
						}
						
						Groups[Fields[p].Group].Render(w, Parent, -1, width);
						Groups[Fields[p].Group].AlreadyRendered = true;
					}
				}
				
				// The scrolling div starts at the left edge of the first non-fixed field in the
				// last row and reaches 18 px below that row's bottom.
				Rect colr = Fields[GetTabOrderFieldIdx(nonFixed, PanelMode)].GetValueRect(0, NumRows-1);
				WebEntryPoint w1 = MainFrm;
				w1.WriteStr ("<div id=SA" + FrIndex + 
				             (MainFrm.ParamsObj().HtmlConstraints == 1 ? "" : 
				              					" onscroll=\"SAScroll()\"") +
							 " style=\"border-left: 1px dotted #c0c0c0;" +
							 "border-right: 1px dotted #c0c0c0;" +
                             ";overflow:auto" +
							 ";position:absolute;top:0px;left:" + (colr.Left) +
							 "px;width:" + (r.Width - colr.Left - 
							               (MainFrm.ParamsObj().HtmlConstraints == 1 ? 2 : 0)) +
							 "px;height:" + (colr.Top + colr.Height + 18) + "px\">");
				// RenderScrollbar uses ScrollPos as its left coordinate, so it has to be set
				// before the scrollbar is drawn below.
				ScrollPos = r.Width + r.Left;
				
				for (int i=0; i<Groups.Length; i++)
					Groups[i].AlreadyRendered = false;
				// While LeftOffs holds colr.Left, groups are placed relative to the scrolling div;
				// a field at ListLeft 300 with colr.Left 200 gives a group left of 100. The value
				// is kept in LastLeftOffs and LeftOffs returns to 0.
				LeftOffs = colr.Left;
				for (int i=nonFixed; i<Fields.Length; i++)
				{
					p = GetTabOrderFieldIdx (i, PanelMode);
					if ((Fields[p].Flags & 65536) != 0 && Fields[p].IsPresent())
					{
						if (Fields[p].Group != -1 && !Groups[Fields[p].Group].AlreadyRendered)
						{
							int width = 0;
							for (j = nonFixed; j < Fields.Length; j++)
							{
								if (Fields[GetTabOrderFieldIdx (j, PanelMode)].Group == Fields[p].Group)
									width += Fields[GetTabOrderFieldIdx (j, PanelMode)].ListWidth;
							}
							
							Groups[Fields[p].Group].Render(w, Parent, Fields[p].ListLeft - LeftOffs, width);
							Groups[Fields[p].Group].AlreadyRendered = true;
						}

						for (j = 0; j < NumRows; j++)
							Fields[p].Render(w, Parent, AttR, j);
					}
				}
				LastLeftOffs = LeftOffs;
				LeftOffs = 0;
				MainFrm.WriteStr ("</div>");
			}

			if ((Flags & 131072) != 0 && PanelMode == 0)
				RenderScrollbar();
			
			MainFrm.WriteStr ("<div id=PSC" + FrIndex + " class=PanelScrollTips></div>");
			
			MainFrm.WriteStr ("</div>");
			if (Pages.Length > 0)
				MainFrm.WriteStr ("</td></tr></table>");
			
			// A full render clears FinalUpdate.
			FinalUpdate = false;
		}
		
		/// <summary>
		/// Draws a 24 px-wide bar starting at ScrollPos and one pixel above ListTop; colt is the
		/// top offset of the first present list field in row 0.
		/// </summary>
		private void RenderScrollbar ()
		{
			Rect r = new Rect();
			r.Left = ScrollPos;
			r.Top = ListTop - 1;
			r.Width = 24;
			int colt=0;
			for (int i=0; i<Fields.Length; i++)
			{
				if (Fields[i].IsPresent() && (Fields[i].Flags & 131072) != 0 && (Fields[i].Flags & 65536) != 0)
				{
					Rect fldr = Fields[i].GetValueRect(PanelMode, 0);
					colt = fldr.Top - ListTop;
					break;
				}
			}
			
			// For example colt 20, MaxHRow 18, NumRows 10 and OffsetRow 2 give 20 + 180 + 18 + 2 =
			// 220 px.
			r.Height = colt + MaxHRow * NumRows + OffsetRow() * (NumRows - 1) + 2;
			
			MainFrm.WriteStr ("<div id=PSA" + FrIndex + " class=PanelScrollBar onscroll=\"Scrolla(" + FrIndex + 
			             "," + (Parent.Docked ? "true" : "false") + ")\" " +
						 "style=\"left:" + r.Left + "px;" +
						 	   "top:" + r.Top + "px;" +
						 	   "height:" + r.Height + "px;\">");
			
			MainFrm.WriteStr ("<div id=PSB" + FrIndex + " class=PanelScrollCnt></div></div>");
			
			// With RDStatus 2 the initial UpdateScrollBar call goes inside an HTML comment tagged
			// scr instead of a script element.
			if (MainFrm.RDStatus != 2)
				MainFrm.WriteStr("<script>" + UpdateScrollbar (true) + "</script>");
			else
				MainFrm.WriteStr("<!--scr>" + UpdateScrollbar (true) + "-->");
		}
		
		/// <summary>
		/// Returns an empty string unless the custom scrollbar is active. Otherwise it returns a
		/// client call carrying frame, record count, ActualPosition, NumRows, MaxHRow, colt, and
		/// the encoded ScrollTip or the literal '.'.
		/// </summary>
		internal String UpdateScrollbar (bool Tips)
		{
			if ((Flags & 131072) != 0 && (PanelMode == 0))
			{
				int rc = 0;
				bool isMod = false;
				com.obrivia.doc.IDDocument doc;
				if (Queries[0] != null && Queries[0].IsDO)
				{
					if (Queries[0].IDColl != null)
						isMod = Queries[0].IDColl.IsModified ();
					else
					{
						doc = GetDocument ();
						if (doc != null)
							isMod = doc.IsModified ();
					}
				}
				
				// The count stays 0 unless the status is 2 and navigation is allowed: by
				// AllowMasterPanelNav, by the query not being a master DO, or by there being no
				// pending changes.
				if (iStatus == 2 && (AllowMasterPanelNav || !Queries[0].IsMasterDO || !isMod))
					rc = Queries[0].RecordCount();

				// This repeats the colt computation in RenderScrollbar, and the two must agree for
				// the client to line up rows.
				int colt=0;
				for (int i=0; i<Fields.Length; i++)
				{
					if (Fields[i].IsPresent() && (Fields[i].Flags & 131072) != 0 && (Fields[i].Flags & 65536) != 0)
					{
						Rect fldr = Fields[i].GetValueRect(PanelMode, 0);
						colt = fldr.Top - ListTop;
						break;
					}
				}
				
				return "UpdateScrollBar(" + FrIndex + "," + (rc) + "," + Queries[0].ActualPosition + "," + NumRows + 
				                       "," + MaxHRow  + "," + colt + "," + 
				                       (Tips ? Glb.JSEncode(ScrollTip.ToString()) : "'.'") + ");";
			}
			else
				return "";
		}

        /// <summary>
        /// The move from status 2 to 3 goes through set_Status. Auto-save is requested only with
        /// Flags bit 33554432, status 3 and AutoSaveSamFl unset.
        /// </summary>
        public void SetModified (WebEntryPoint w)
		{
            if (iStatus == 2)
                set_Status (3);
			if ((Flags & 33554432) != 0 && iStatus == 3 && !AutoSaveSamFl)
				NeedAutoSave = true;
			
			// Query 0 is skipped; only the lookup queries whose FieldIndex is -1 are refreshed.
			for (int i=1; i<UQueries(); i++)
			{
				if (Queries[i].FieldIndex == -1)
					Queries[i].UpdateLookup(-1, w);
			}
		}
	}
}
