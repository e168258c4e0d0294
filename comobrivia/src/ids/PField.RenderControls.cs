/*
 * Emits the HTML for one panel field's combo boxes, document (blob) cells, row selectors and
 * multi-select checkboxes, and reads the posted values of its cells back. Every renderer writes
 * straight to the WebEntryPoint through WriteStr. Editable cells are named
 * F{FrIndex}C{Index}R{row}, which is the same key ProcessRequest later reads with GetParameter.
 * RenderCombo uses IsComboOptional and GetDisabledComboHtml, and the blob renderers look up
 * document metadata through Parent.bQueries(0).GetBlobData. set_BuffSize resizes the Values array
 * that every row index here points into.
 */
namespace com.obrivia.ids
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public sealed partial class PField
	{
		/// <summary>
		/// Writes an editable select or a read-only div for row nRow. Both branches leave the style
		/// attribute open, so the shared background color and closing quote written after them
		/// complete it. flForm picks style slot 6 and unadjusted left/width, otherwise slot 1 with
		/// left+1 and width-1.
		/// </summary>
		private void RenderCombo(WebEntryPoint w, int nRow, bool flForm, Rect r)
		{
			int vs = GetVisualStyle(nRow);
			if(IsEnabled(nRow, false))
			{
				w.WriteStr("<select " + w.DTTObj.GetDTTID(iGuid, nRow));
				if(IsActive())
				{
					// With RDStatus 0 a change submits the form at once; with any other status
					// only an isactive marker attribute is written.
					if(Parent.MainFrm.RDStatus == 0)
						w.WriteStr(" onchange=\"SubmitForm();this.form.submit();\"");
					else
						w.WriteStr(" isactive=\"\"");
				}
				// Enter submits the form unless RDStatus is 2.
				if(Parent.MainFrm.RDStatus != 2)
					w.WriteStr(" onkeypress=\"if(event.keyCode==13){SubmitForm();this.form.submit();return false;}\"");
				// Example: frame 3, field 7, row 0 gives name F3C7R0, the parameter ProcessRequest
				// looks for.
				w.WriteStr(" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow + " class=VSV" + vs + " style=\"" +
						Parent.VS.GetWebRect(vs, (flForm ? 6 : 1), r.Left + (flForm ? 0 : 1), r.Top + 1, r.Width + (flForm ? 1 : -1), r.Height, 3, w.BrowserClass, "Combo"));
			}
			else
			{
				// The read-only branch writes an id but no name; a div is not a form control, so
				// nothing is posted for it.
				w.WriteStr("<div class=VSV" + vs);
				if(Values[nRow].Tooltip.Length > 0)
				{
					w.WriteStr(" title=\"" + Glb.HTMLEncode(Values[nRow].Tooltip) + "\"");
				}
				w.WriteStr(" id=F" + Parent.FrIndex + "C" + Index + "R" + nRow);
				w.WriteStr(" style=\"" +
						Parent.VS.GetWebRect(vs, (flForm ? 6 : 1), r.Left, r.Top, r.Width + 1,	r.Height + 1, 0, w.BrowserClass));
			}
			// Closes the style attribute that either branch opened.
			w.WriteStr(";" + SelectBackColor(nRow, flForm));
			w.WriteStr("\">");
			if(IsEnabled(nRow, false))
			{
				// The empty option comes first so that a null value, or one missing from the list,
				// has something to show.
				if(IsComboOptional(nRow))
					w.WriteStr("<option value=\"\">");
				System.Collections.IEnumerator ie = ValueList.GetEnumerator();
				while (ie.MoveNext())
				{
					PVLItem lVL = (PVLItem)ie.Current;
					w.WriteStr("<option value=\"" + Glb.HTMLEncode(lVL.Value.ToString()) + "\"");
					// Only the first entry of ValueListIndexes is compared, by reference to the
					// item. If nothing matches and there is no empty option, the browser shows the
					// first option as chosen.
					if(Values[nRow].ValueListIndexes.Length > 0 && Values[nRow].ValueListIndexes[0] == lVL)
						w.WriteStr(" selected");
					// VisIdx -1 means the option gets no style class of its own.
					if(lVL.VisIdx != -1)
						w.WriteStr(" class=VSV" + lVL.VisIdx);
					w.WriteStr(">" + Glb.HTMLEncode(lVL.Name));
				}
				w.WriteStr("</select>");
			}
			else
			{
				w.WriteStr(GetDisabledComboHtml(nRow));
				w.WriteStr("</div>");
			}
		}
		
		/// <summary>
		/// Returns true when the combo needs a leading empty option. That is the case when flag bit
		/// 16384 is set, when Parent.Status() is 1, when the value is null (type 0), or when the
		/// value is not found among the choices. The choices are ValueList, or column 1 of the
		/// query recordset when ValueList is empty.
		/// </summary>
		public bool IsComboOptional(int nRow)
		{
			if((Flags & 16384) != 0)
				return true;
			if(Parent.Status() == 1)
				return true;
			if(Values[nRow].Value.Type == 0) //valore nullo
				return true;
			// Si verifica che il valore corrente del combo sia compreso nella
			// lista dei valori possibili
			if(ValueList.Count > 0)
			{
				bool foundval = false;
				System.Collections.IEnumerator ie = ValueList.GetEnumerator();
				while (ie.MoveNext())
				{
					// Each item's Value is compared to the cell value with Equals, and the scan
					// stops at the first match.
					if(Values[nRow].Value.Equals((object)((PVLItem)ie.Current).Value))
					{
						foundval = true;
						break;
					}
				}
				return !foundval;
			}
			else
			{
				if(QueryValueSource != null && QueryValueSource.RS != null)
				{
					bool foundval = false;
					// The recordset is rewound before the scan, and again afterwards, so other
					// code reading it starts from the first record.
					QueryValueSource.RS.MoveFirst();
					while(!QueryValueSource.RS.EOF())
					{
						if(Values[nRow].Value.Equals((object)QueryValueSource.RS.Get(1)))
						{
							foundval = true;
							break;
						}
						QueryValueSource.RS.MoveNext();
					}
					QueryValueSource.RS.MoveFirst();
					return !foundval;
				}
			}
			// With no list and no recordset there is nothing to check against, so no empty option
			// is added.
			return false;
		}

		/// <summary>
		/// Builds the read-only text of a combo from the first selected item and returns an empty
		/// string when there is none. VisFlags bits pick what is shown: 2097152 gives an activation
		/// button (only when CanActivate), 524288 the item image, and 262144 the item name.
		/// </summary>
		public string GetDisabledComboHtml(int nRow)
		{
			StringBuilder sb = new StringBuilder();
			PVLItem lVL;
			Rect r;
			int vs = GetVisualStyle(nRow);
			// The button size comes from the row-0 rectangle whatever nRow is.
			r = GetValueRect(Parent.PanelMode, 0);
			lVL = Values[nRow].ValueListIndexes.Length > 0 ? Values[nRow].ValueListIndexes[0] : null;
			if(lVL != null)
			{
				if(CanActivate(nRow) && (VisFlags(nRow) & 2097152) != 0)
				{
					sb.Append("<span style=\"position:absolute;" + Parent.VS.GetWebRect(vs, Parent.PanelMode == 1 ? 6 : 1, 0, 0, -999, -999, 2, Parent.MainFrm.BrowserClass) + "\">");
					// The A prefix and the "act" suffix on the DTT id keep this button apart from
					// the F-named value control of the same cell.
					sb.Append("<input " + Parent.MainFrm.DTTObj.GetDTTID(iGuid, nRow + "act") + "type=image name=A" + Parent.FrIndex + "C" + Index + "R" + nRow + " src=\"images/tsubmit.gif\" style=\"" + Parent.VS.GetWebRect(vs, Parent.PanelMode == 1 ? 6 : 1, -999, -999, r.Width, r.Height, 1, Parent.MainFrm.BrowserClass) + "\">");
					sb.Append("</span>");
				}
				if(lVL.Image.Length > 0 && (VisFlags(nRow) & 524288) != 0)
				{
					sb.Append("<img src=\"images/" + lVL.Image + "\" align=top");
					// The image alt uses the item description only when the cell has no tooltip;
					// RenderCombo already puts a non-empty tooltip in the div title.
					if(Values[nRow].Tooltip.Length == 0 && lVL.Description != "")
					{
						sb.Append(" alt=\"" + Glb.HTMLEncode(lVL.Description) + "\"");
					}
					sb.Append(">&nbsp; ");
				}
				if(lVL.Name.Length > 0 && (VisFlags(nRow) & 262144) != 0)
				{
					sb.Append(Glb.HTMLEncode(lVL.Name));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes the upload/delete/view toolbar of a blob field (DataType 10); nothing is written
		/// when Status is 1. i is the toolbar width: 44 when editable without a valid document, 66
		/// when editable with one, 22 when read-only with one, and 0 (no output) when read-only
		/// without one.
		/// </summary>
		internal void GetBlobCaption(WebEntryPoint w, Rect r, int nRow)
		{
			int i;
			PBlobCache blobs = null;
			int vs = GetVisualStyle(nRow);
			if(DataType != 10 || Parent.Status() == 1) return;
			i = 44;
			// The cache entry is found by field index plus the integer value stored in the cell; a
			// null value skips the lookup.
			if(!IDL.IsNull(Values[nRow].Value)) blobs = Parent.bQueries(0).GetBlobData(Index, Values[nRow].Value.intValue());
			if(blobs != null && blobs.IsValid > 0) i = 66;
			if(!IsEnabled(nRow, false))
			{
				i = 0;
				if(blobs != null && blobs.IsValid > 0) i = 22;
			}
			if(i == 0) return;
			// The flag bit depends on PanelMode: 4194304 in mode 1, 2097152 otherwise. When it is
			// clear the toolbar sits at left 0, top 20. When it is set it hugs the right edge at
			// top 0, e.g. width 200 with i 66 gives left 134 and width 66.
			if((Flags & (Parent.PanelMode == 1 ? 4194304 : 2097152)) == 0)
			{
				r.Top = 20;
				r.Left = 0;
			}
			else
			{
				r.Top = 0;
				r.Left = r.Width - i;
				r.Width = i;
			}
			w.WriteStr("<span style=\"position:absolute;" + Parent.VS.GetWebRect(vs, Parent.PanelMode == 1 ? 4 : 2, r.Left, r.Top, r.Width - 1, r.Height - 2, 2, w.BrowserClass) + "\">");
			if(IsEnabled(nRow, false))
			{
				// Each button appears only if its command is enabled: 1024 for upload, 2048 for
				// delete.
				if(Parent.IsCommandEnabled(1024))
					w.WriteStr("<input type=image name=uplblob" + Parent.FrIndex + "_" + Index + " title=\"" + w.RTCObj.GetConst("169C7BE9-A5B4-40E7-AE1B-92B4FE344A5A", "Carica Documento", true) + "\" src=\"images/upload.gif\">&nbsp;");
				if(Parent.IsCommandEnabled(2048))
					w.WriteStr("<input type=image name=delblob" + Parent.FrIndex + "_" + Index + " title=\"" + w.RTCObj.GetConst("E98B1F3C-C3D2-4202-8AE6-539A2CF24551", "Cancella Documento", true) + "\" src=\"images/delbl.gif\">");
			}
			if(blobs != null && blobs.IsValid > 0 && Parent.IsCommandEnabled(8192))
			{
				// i above 22 only in the editable case, where upload or delete buttons may come
				// before the view link.
				if(i > 22) w.WriteStr("&nbsp;");
				string n = Parent.FrIndex.ToString();
				// The frame index is padded to two digits in front of the blob number, e.g. frame
				// 3 with blob 12 gives "0312".
				if(n.Length < 2) n = "0" + n;
				if(BlobNewWindow)
					w.WriteStr("<a onclick=\"return OpenDoc('" + w.UrlForEnc(Glb.ITEM_BLOB, n + blobs.BlobNum) + "&.pdf','','');\" href=\"\">");
				else
					w.WriteStr("<a href=\"" + w.UrlForEnc(Glb.ITEM_BLOB, n + blobs.BlobNum) + "&.pdf\">");
				w.WriteStr("<img style=\"border:none\" src=\"images/zoom.gif\" alt=\"" + w.RTCObj.GetConst("FAD9E562-D3CF-41C4-A548-F06997EC3C4A", "Visualizza Documento", true) + "\"></a>");
			}
			w.WriteStr("</span>");
		}

		/// <summary>
		/// Writes the container div of a blob cell and its content. The div scrolls (overflow auto)
		/// when the layout shows more than one row (FormNumRow or ListNumRow), otherwise it clips.
		/// In PanelMode 1 an explicit border is added when the border type of style slot 6 differs
		/// from slot 1.
		/// </summary>
		internal void RenderBlob(WebEntryPoint w, int nRow, bool flForm, Rect r)
		{
			PBlobCache blobs = null;
			int vs = GetVisualStyle(nRow);
			bool scrollable;
			if(flForm)
				scrollable = (FormNumRow > 1);
			else
				scrollable = (ListNumRow > 1);

			w.WriteStr("<div id=F" + Parent.FrIndex + "C" + Index + "R" + nRow + " class=VSV" + vs + " style=\"" + Parent.VS.GetWebRect(vs, flForm ? 6 : 1, r.Left, r.Top, r.Width + 1, r.Height + 1, 0, w.BrowserClass));
			w.WriteStr(";overflow:" + (scrollable ? "auto" : "hidden") + ";" + SelectBackColor(nRow, flForm));
			if(Parent.PanelMode == 1)
			{
				int bord = Parent.VS.BorderType(vs, 6);
				if(Parent.VS.BorderType(vs, 1) != bord)
					w.WriteStr(";" + Glb.WebBorderStyle(bord, false));
			}
			w.WriteStr("\">");
			// In upload mode the cell shows a prompt with the size limit and a file input named B
			// followed by the current cell value.
			if(Values[nRow].Uploading)
			{
				string sz;
				// Integer division truncates: 1048575 gives "1023 KB" and 2500000 gives "2 MB".
				if(MaxUploadSize < 1024)
					sz = MaxUploadSize + " byte";
				else if(MaxUploadSize < 1048576)
					sz = (MaxUploadSize / 1024) + " KB";
				else
					sz = (MaxUploadSize / 1048576) + " MB";
				// FormatMessage puts the size text in place of |1 in the localized prompt.
				w.WriteStr("<p style=\"padding:2px\">" + IDL.FormatMessage(w.RTCObj.GetConst("BAA77E7E-38E7-44C5-A3DD-243896EA653E", new IDVariant("Scegli un documento da caricare (max dim. |1):"), true), new IDVariant(sz), null, null, null, null, null).stringValue() + "<br><br>");
				// Only BrowserClass 1 gets an explicit 19px height on the file input.
				string addStyle = (w.BrowserClass == 1) ? ";height:19px" : "";
				w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow) + "type=\"file\" class=VSV" + vs + " style=\"width:" + (r.Width - 10) + "px" + addStyle + "\" name=B" + Values[nRow].Value + "></p>");
			}
			else
			{
				if(!IDL.IsNull(Values[nRow].Value)) blobs = Parent.bQueries(0).GetBlobData(Index, Values[nRow].Value.intValue());
				// A document of 16 bytes or less leaves the div empty.
				if(blobs != null && blobs.Size > 16)
				{
					if(blobs.ToDownload)
					{
						// The length check guards Substring; text documents are written inline
						// through WriteTextBlob.
						if(blobs.MimeType.Length > 3 && blobs.MimeType.Substring(0,4).Equals("text"))
						{
							w.WriteStr("<p style=\"padding:2px\">");
							Parent.bQueries(0).WriteTextBlob(blobs.BlobNum, w);
							w.WriteStr("</p>");
						}
						else
						{
							// The file is saved only when it has no FileName yet, and that
							// FileName is then used as the src below.
							if(blobs.FileName.Length == 0)
							{
								Parent.bQueries(0).SaveBlobFile(blobs.BlobNum, w);
							}
							// Images get an img tag; any other type is shown in an iframe that
							// fills the div.
							if(blobs.MimeType.Length > 4 && (blobs.MimeType.Substring(0,5) == "image"))
							{
								w.WriteStr("<img src=\"" + blobs.FileName + "\" alt=\"\">");
							}
							else
							{
								w.WriteStr("<iframe height=\"100%\" width=\"100%\" frameborder=0" + " src=\"" + blobs.FileName + "\"></iframe>");
							}
						}
					}
					else
					{
						// Documents not set for download appear as a link with an icon and a size
						// caption. Wide (at least 100px) or scrollable cells show icon and text;
						// narrow ones show only the icon, with the caption in its alt.
						string n = Parent.FrIndex.ToString();
						string sz = "";
						if(n.Length < 2) n = "0" + n;
						if(r.Width >= 100 || scrollable)
							w.WriteStr("<div style=\"padding:2px\">");
						else
							w.WriteStr("<div style=\"padding:0px;text-align:center\">");
						if(BlobNewWindow)
							w.WriteStr("<a onclick=\"return OpenDoc('" + w.UrlForEnc(Glb.ITEM_BLOB, n + blobs.BlobNum) + "&.pdf','','');\" href=\"\">");
						else
							w.WriteStr("<a isactive=\"no\" href=\"" + w.UrlForEnc(Glb.ITEM_BLOB, n + blobs.BlobNum) + "&.pdf\">");
						if(blobs.Size < 1024)
							sz = sz + blobs.Size + " byte";
						else if(blobs.Size < 1048576)
							sz = sz + (blobs.Size / 1024) + " KB";
						else
							sz = sz + (blobs.Size / 1048576) + " MB";
						sz = IDL.FormatMessage(w.RTCObj.GetConst("B1AC743E-369F-4F50-A80C-F0ABE2850DDF", new IDVariant("Click per aprire il documento (|1)"), true), new IDVariant(sz), null, null, null, null, null).stringValue();
						if(r.Width >= 100 || scrollable)
						{
							string m;
							// HtmlConstraints 1 aligns the icon through the abm class instead of
							// the align attribute.
							if(w.ParamsObj().HtmlConstraints == 1)
								m = "class=abm";
							else
								m = "align=absmiddle";
							w.WriteStr("<img " + m + " style=\"border:none\" src=\"images/blob.gif\" alt=\"\"> ");
							w.WriteStr(sz);
						}
						else
						{
							w.WriteStr("<img style=\"border:none\" src=\"images/blob.gif\" alt=\"");
							w.WriteStr(sz);
							w.WriteStr("\">");
						}
						w.WriteStr("</a></div>");
					}
				}
			}
			w.WriteStr("</div>");
		}

		/// <summary>
		/// With theRow -1, writes the header pieces plus a selector for every row from 0 to
		/// NumRows-1; otherwise writes only theRow. The fast mode gives each row its own image
		/// button. The other mode uses radio buttons sharing the name S{FrIndex}, with value R{i},
		/// and checks row nRow.
		/// </summary>
		internal void RenderSelector(WebEntryPoint w, WebForm pForm, int nRow, int theRow)
		{
			int i, last;
			Rect r;
			int vs = GetVisualStyle(nRow);
			if(theRow == -1)
			{
				if(!w.ParamsObj().UseFastRowSelector)
				{
					r = GetHeaderRect(Parent.PanelMode);
					r.Width = 20;
					r.Left = r.Left - 20;
					w.WriteStr("<span style=\"left:" + r.Left + "px;top:" + r.Top + "px;width:" + (r.Width + 1) + "px;height:" + (r.Height + 1) + "px\" class=VSH" + vs + ">");
					w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, nRow) + "type=image name=select" + Parent.FrIndex + " title=\"Select Row\" src=\"images/select.gif\"> ");
					w.WriteStr("</span>");
				}
				if(Parent.EnableMultipleSel())
				{
					w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, "chks") + "type=\"image\" name=chks" + Parent.FrIndex + " class=\"PanSelTlb\" style=\"" + Parent.VS.GetWebRect(vs, 0, Parent.ListLeft + 5, Parent.ListTop, -999, -999, 1, w.BrowserClass, "PanSelTlb") + "\" src=\"images/pansel1.gif\" title=\"" + w.RTCObj.GetConst("25B0C66D-51F0-44BB-9B3E-B5C4604D4D0A", "Mostra i checkbox per la selezione multipla delle righe", true) + "\">");
				}
			}
			if(theRow == -1)
			{
				i = 0;
				last = Parent.NumRows - 1;
			}
			else
			{
				i = theRow;
				last = theRow;
			}
			for(; i <= last; i++)
			{
				r = GetValueRect(Parent.PanelMode, i);
				if(w.ParamsObj().UseFastRowSelector)
				{
					String classtype;
					String viscl;
					if((w.ParamsObj().Theme).Equals("classic"))
					{
						viscl = " class=VSV" + vs;
						// The classic theme uses an 11x11 icon styled by the field's visual style;
						// other themes use 15x15 with class PanRS. Both sit 17px left of the value
						// and 4px down.
						r.Width = 11;
						r.Height = 11;
						r.Left = r.Left - 17;
						r.Top = r.Top + 4;
						classtype = null;
					}
					else
					{
						viscl = " class=PanRS";
						r.Width = 15;
						r.Height = 15;
						r.Left = r.Left - 17;
						r.Top = r.Top + 4;
						classtype = "PanRS";
					}
					// A row shows as errored only when it is in error and CanAddErrMsg(i, 2)
					// allows it. The modified state is checked only when there is no error: in
					// Status 3 through IsRowModified, otherwise through the row's document.
					bool flerr = Parent.IsRowInError(i) ? (Parent.CanAddErrMsg(i, 2) ? true : false) : false;
					bool flmod = false;
					if(!flerr)
					{
						if(Parent.Status() == 3)
						{
							flmod = Parent.IsRowModified(i);
						}
						else
						{
							com.obrivia.doc.IDDocument doc = Parent.GetDocument(i);
							if(doc != null)
								flmod = doc.IsModified();
						}
					}
					// Plain rows can be written as a compact token from GetIDToken. Errored or
					// modified rows always get a full input, whose image is rse.gif, rsm.gif or
					// rs.gif.
					if(w.CanUseIDTag() && !flerr && !flmod)
					{
						// When a class name is given, visual style 0 is passed instead of vs.
						w.WriteStr(GetIDToken(3, classtype != null ? 0 : vs, Parent.PanelMode == 1 ? 6 : 1, r.Left, r.Top, r.Width, r.Height, classtype) + "S" + Parent.FrIndex + "R" + i + "§~");
					}
					else
					{
						w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, i) + "type=image src=\"images/rs" + (flerr ? "e" : (flmod ? "m" : "")) + ".gif\" name=S" + Parent.FrIndex + "R" + i + viscl + " style=\"" + Parent.VS.GetWebRect(vs, Parent.PanelMode == 1 ? 6 : 1, r.Left, r.Top, r.Width, r.Height, 1, w.BrowserClass, classtype) + "\"");
						if(flerr && Parent.GetRowError(i).Length > 0)
						{
							w.WriteStr(" title=\"" + Glb.HTMLEncode(Parent.GetRowError(i)) + "\"");
						}
						w.WriteStr(">");
					}
				}
				else
				{
					// The radio sits in a 20px column left of the value, the same offset as the
					// header button.
					r.Width = 20;
					r.Left = r.Left - 20;
					w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, i) + "type=radio name=S" + Parent.FrIndex + " class=VSV" + vs);
					w.WriteStr(" style=\"left:" + r.Left + "px;top:" + r.Top + "px;width:" + (r.Width + 1) + "px;height:" + (r.Height + 1) + "px");
					// The red background depends only on IsRowInError, without the CanAddErrMsg
					// check used by the fast selector.
					if(Parent.IsRowInError(i))
						w.WriteStr(";background-color:red;color:yellow");
					w.WriteStr("\"");
					if(i == nRow)
						w.WriteStr(" checked");
					if(Parent.GetRowError(i).Length > 0)
						w.WriteStr(" title=\"" + Glb.HTMLEncode(Parent.GetRowError(i)) + "\"");
					w.WriteStr(" value=R" + i + ">");
				}
			}
		}
		
		/// <summary>
		/// Writes a checkbox per row named CHK{FrIndex}R{i}. With theRow -1 it first writes three
		/// toolbar buttons (chks, chka, chkn) stacked 11px apart; the last two are hidden when
		/// HeaderSize is below 32.
		/// </summary>
		public void RenderSelCheck(WebEntryPoint w, WebForm pForm, int nRow, int theRow)
		{
			int i;
			Rect r;
			com.obrivia.doc.IDDocument doc = null;
			bool flblocked, flsel;
			int first, last;

			if(theRow == -1)
			{
				first = 0;
				last = Parent.NumRows - 1;
			}
			else
			{
				first = theRow;
				last = theRow;
			}
			if(theRow == -1)
			{
				w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, "chks") + "type=\"image\" name=chks" + Parent.FrIndex + " class=\"PanSelTlb\" style=\"left:" + (Parent.ListLeft + 5) + "px;top:" + Parent.ListTop + "px\" src=\"images/pansel.gif\" title=\"" + w.RTCObj.GetConst("0396E047-4630-4059-B451-DE792393929F", "Mostra i bottoni per la selezione delle righe", true) + "\">");
				w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, "chka") + "type=\"image\" name=chka" + Parent.FrIndex + " class=\"PanSelTlb\" style=\"left:" + (Parent.ListLeft + 5) + "px;top:" + (Parent.ListTop+11) + "px" + (Parent.HeaderSize < 32 ? ";display:none" : "") + "\" src=\"images/pansel1.gif\" title=\"" + w.RTCObj.GetConst("59DD9DD1-1E4E-47DF-B2B2-61A28E85D98F", "Seleziona tutte le righe", true) + "\">");
				w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, "chkn") + "type=\"image\" name=chkn" + Parent.FrIndex + " class=\"PanSelTlb\" style=\"left:" + (Parent.ListLeft + 5) + "px;top:" + (Parent.ListTop+22) + "px" + (Parent.HeaderSize < 32 ? ";display:none" : "") + "\" src=\"images/pansel0.gif\" title=\"" + w.RTCObj.GetConst("7A5319D1-4527-4248-8274-938516E162A0", "Deseleziona tutte le righe", true) + "\">");
			}

			for(i = first; i <= last; i++)
			{
				r = GetValueRect(Parent.PanelMode, i);
				flblocked = false;
				flsel = false;
				// In document mode a row without a document cannot be checked.
				if(Parent.IsDO())
				{
					doc = Parent.GetDocument(i);
					if(doc == null)
					{
						flblocked = true;
					}
				}
				// Status 1, or a current record number below 1, blocks every row; a new row is
				// blocked until it is modified.
				if(Parent.Status() == 1 || Parent.bQueries(0).GetAttRecNumber() < 1)
				{
					flblocked = true;
				}
				else if(Parent.IsNewRow(i) && !Parent.IsRowModified(i))
				{
					flblocked = true;
				}
				if(!flblocked)
				{
					if(Parent.IsDO() && doc != null)
					{
						if(doc.Selected())
							flsel = true;
					}
					else
					{
						// Without documents, selection is looked up by record number plus row
						// offset, e.g. 21 + 3 gives 24.
						if(Parent.IsRowSelected(Parent.bQueries(0).GetAttRecNumber() + i))
							flsel = true;
					}
				}

				RenderFakeSelector(w, i);
				// The 10px checkbox is centered vertically, e.g. height 20 and top 100 give top
				// 105. Selected rows get class PanSelChk.
				w.WriteStr("<input " + w.DTTObj.GetDTTID(Parent.iGuid, i) + "type=\"checkbox\" name=CHK" + Parent.FrIndex + "R" + i + " class=\"PanSel" + (flsel ? "Chk" : "") + "\" style=\"height:10px;left:" + Parent.ListLeft + "px;top:" + (((r.Height - 10) / 2) + r.Top) + "px\"" + (flsel ? " checked" : "") + (flblocked ? " disabled" : ""));
				if(Parent.ActiveMultipleSel())
				{
					if(w.RDStatus == 0)
						w.WriteStr(" onclick=\"SubmitForm();this.form.submit();\"");
					else
						w.WriteStr(" isactive=\"\"");
				}
				w.WriteStr(">");
			}
		}

		/// <summary>
		/// Reallocates Values to n entries, keeping each existing non-null entry at its index and
		/// creating a PValue(this, i) for every other slot. Any new slot sets CalculateMask, and
		/// entries beyond n are dropped.
		/// </summary>
		internal void set_BuffSize(int n)
		{
			int i;
			PValue[] nvs = new PValue[n];
			for (i = 0; i < n; i++)
			{
				if(i < Values.Length && Values[i] != null)
					nvs[i] = Values[i];
				else
				{
					nvs[i] = new PValue(this, i);
					this.CalculateMask = true;
				}
			}
			Values = nvs;
		}

		/// <summary>
		/// Passes the posted value of each row in range to ProcessRowChange and returns true when
		/// any call reported a change. Fields that are not present, have a negative IdxPanel, are
		/// blobs, or belong to a query without LKEParams are skipped.
		/// </summary>
		internal bool ProcessRequest(WebEntryPoint w, WebForm pForm, System.Web.HttpRequest r)
		{
			String pdata;
			int i, first, last;
			IDVariant datval;
			bool flag, flagchg = false;

			datval = new IDVariant();
			if(!IsPresent() || IdxPanel < 0 || DataType == 10) return false;
		    if(IdxPanel > 0 && Parent.Queries[IdxPanel].LKEParams == null)
				return false;
			// The row recorded in HadCombo is marked RDField once, and the marker is then cleared.
			if(HadCombo > -1)
			{
				Values[HadCombo].RDField = true;
				HadCombo = -1;
			}

			first = 0;
			last = Parent.NumRows - 1;
			// In PanelMode 0 without flag 65536, only the current row AttR is read.
			if(Parent.PanelMode == 0 && ((Flags & 65536) == 0))
			{
				first = Parent.AttR;
				last = Parent.AttR;
			}
			for(i = first; i <= last; i++)
			{
				if(w.RDStatus == 2)
				{
					datval = new IDVariant(w.GetParameter("F" + Parent.FrIndex + "C" + Index + "R" + i));
					// With RDStatus 2, a value of type 0 skips the row; in other modes a missing
					// parameter becomes "" and is still processed.
					if(datval.Type == 0)
						continue;
					pdata = datval.stringValue();
				}
				else
				{
					pdata = w.GetParameter("F" + Parent.FrIndex + "C" + Index + "R" + i);
				}
				if(pdata == null) pdata = "";
				flag = ProcessRowChange(w, pdata, i);
				// Once set, flagchg stays true, yet ProcessRowChange still runs for every
				// remaining row.
				flagchg = flagchg ? true : flag;
			}
			return flagchg;
		}
	}
}
