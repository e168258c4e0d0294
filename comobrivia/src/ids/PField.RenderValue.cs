/*
 * Writes the HTML for one row of a field's value into the WebEntryPoint output. RenderValue first
 * adjusts the cell rectangle for list borders and decides whether an activator icon is shown. It
 * then either hands off to RenderBlob, RenderFCK, RenderCheck, RenderOption or RenderCombo, or
 * builds a select, input, textarea or div itself, followed by the icon span and an error marker.
 * Styling is either packed into an ID token (when w.CanUseIDTag()) or written inline into a style
 * attribute that stays open until closed. Each path records the row's rendered text in
 * Values[nRow].LastRDText.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Drawing;
using System.Drawing.Imaging;
using com.obrivia.ids;

namespace com.obrivia.ids {
    public sealed partial class PField
    {
        /// <summary>
        /// Renders row nRow of this field inside rectangle r, in form layout when flForm is true
        /// and in list layout otherwise. Every control gets the name F{FrIndex}C{Index}R{nRow},
        /// which the calendar link further down also uses to find its input. The method changes the
        /// fields of r while it runs, so the caller's rectangle object is modified.
        /// </summary>
        internal void RenderValue(WebEntryPoint w, int nRow, bool flForm, Rect r)
        {
            bool CanExtend;
			int VSIndex;
            // Starts from the global activator width in the parameters; ActWidth below can
            // override it for this field.
            int ActImgWidth = w.ParamsObj().ActImgWidth;
            int RightMargin = 0;
            bool HasActImg = false;
            bool NoActImg = false;
            string ID = "";
            string Style = "";

            // Stores the enabled state for this row before any markup is written.
            Values[nRow].RDEnabled = IsEnabled(nRow);
            if (!flForm)
			{
                // Border corrections apply only in list layout, and only when the list's own
                // visual style is not framed.
                if (Parent.VS.BorderType(Parent.VisualStyle(-1, 0), 1) != Glb.VISBRD_FRAME)
                {
                    // With custom borders, the first list column moves right and the last one
                    // narrows, by 1 pixel when BrowserClass is 0 and by 2 otherwise. For example,
                    // a single column that is both first and last, with Left 100, Width 80 and
                    // BrowserClass 1, ends up with Left 102 and Width 76.
                    if (Parent.VS.BorderType(GetVisualStyle(nRow), 1) == Glb.VISBRD_CUSTOM)
                    {
                        if (Parent.FirstListFld == this)
                        {
                            r.Left += (Parent.MainFrm.BrowserClass == 0) ? 1 : 2;
                            r.Width -= (Parent.MainFrm.BrowserClass == 0) ? 1 : 2;
                        }
                        if (Parent.LastListFld == this)
                        {
                            r.Width -= (Parent.MainFrm.BrowserClass == 0) ? 1 : 2;
                        }
                    }
                    // With horizontal borders, the first row moves down one pixel and the last row
                    // loses one pixel of height. A list with only one row gets both corrections:
                    // Top +1 and Height -2.
                    if (Parent.VS.BorderType(GetVisualStyle(nRow), 1) == Glb.VISBRD_HORIZ)
                    {
                        if (nRow == 0)
                        {
                            r.Top++;
                            r.Height--;
                        }
                        if (nRow == Parent.NumRows - 1)
                        {
                            r.Height--;
                        }
                    }
                }
			}
            // A value of -9999 means this field sets no width of its own, so the parameter width
            // is kept.
            if (ActWidth != -9999)
            {
                ActImgWidth = ActWidth;
            }
            // The signed width is kept here before any clamping below. A negative width therefore
            // still produces an icon size later, through Math.Abs.
            int ActWidthTotal = ActImgWidth;
            VSIndex = GetVisualStyle(nRow);
            if (flForm)
            {
                // The field is multi-line, rendered as a textarea or wrapping div, when its row
                // count in the current layout is above one.
                CanExtend = FormNumRow > 1;
            }
            else
            {
                CanExtend = ListNumRow > 1;
            }
            // The activator icon is shown when the field can activate and is either enabled or
            // allowed to show while disabled. In lists this is limited to row 0 or to a Parent
            // status other than 1.
            if (CanActivate(nRow) && (((VisFlags(nRow) & 2097152) == 0 && w.ParamsObj().ShowDisabledFieldActivator) || IsEnabled(nRow, false)) && (nRow == 0 || (Parent.Status() != 1)))
            {
                HasActImg = true;
            }
            else
            {
                // DataType 8 and 6 get an icon (the calendar link below) when enabled. This
                // requires that HtmlConstraints is not 1, or that RD is in use with a non-zero
                // RDStatus.
                if ((DataType == 8 || DataType == 6) &&
                     IsEnabled(nRow, false) && (w.ParamsObj().HtmlConstraints != 1 || 
                    (w.UseRD && w.RDStatus != 0)))
                {
                    HasActImg = true;
                }
            }
            // Fields with an IdxPanel get the lookup icon unless SmartLookupIcon is "NO".
            if (!HasActImg && IdxPanel > 0 && w.ParamsObj().SmartLookupIcon != "NO" && IsEnabled(nRow, false))
            {
                HasActImg = true;
            }
            // With ShowDisabledIcons, a field that could have an icon still gets one, but NoActImg
            // marks it as shown in its disabled form.
            if (!HasActImg && w.ParamsObj().ShowDisabledIcons)
            {
                if (CouldActivate(nRow) ||
                    DataType == 8 || DataType == 6 ||
                    (IdxPanel > 0 && w.ParamsObj().SmartLookupIcon != "NO" && IsEnabled(nRow, false)))
                {
                    if (nRow == 0 || Parent.Status() != 1)
                    {
                        HasActImg = true;
                        NoActImg = true;
                    }
                }
            }

            // A negative width reserves no space. A right margin is reserved only when the field
            // is right-aligned and icons are not forced to the right; the icon then sits on the
            // left and the value is pushed right by the icon's width.
            if (ActImgWidth < 0)
            {
                ActImgWidth = 0;
            }
            else if (!w.ParamsObj().RightAlignedIcons && IsRightAligned(nRow, flForm))
            {
                RightMargin = ActImgWidth;
            }
            // Without an icon, neither width nor margin is subtracted from the value box.
            if (!HasActImg)
            {
                ActImgWidth = 0;
                RightMargin = 0;
            }

            // DataType 10 and the enabled EditorType 1 case are handled entirely by their own
            // renderers. These early returns skip the icon and the error marker written at the end
            // of this method.
            if (DataType == 10)
            {
                RenderBlob(w, nRow, flForm, r);
                Values[nRow].LastRDText = GetRD2Text(nRow);
                return;
            }
            if (EditorType == 1 && IsEnabled(nRow) && (Parent.Status() != 1))
            {
                RenderFCK(w, nRow, flForm, r);
                Values[nRow].LastRDText = GetRD2Text(nRow);
                return;
            }

            // A value list usually means a dedicated control. CtrlType 2 is the exception: it
            // falls through to the text rendering below, which overwrites LastRDText.
            bool TextPossible = true;
            if (ValueList.Count > 0)
            {
                TextPossible = false;
                switch (CtrlType(nRow))
                {
                    case 5:
                        RenderOption(w, nRow, flForm, r);
                        break;
                    case 4:
                        RenderCheck(w, nRow, flForm, r);
                        break;
                    case 2:
                        TextPossible = true;
                        break;
                    default:
                        RenderCombo(w, nRow, flForm, r);
                        break;
                }
                Values[nRow].LastRDText = GetRD2Text(nRow);
            }

            if (TextPossible)
            {
                IDVariant ClientMask = new IDVariant();
                IDVariant Mask = new IDVariant();
                IDVariant NativeText = new IDVariant();
                bool SuppressType = false;
                // Bit 65536 of the visual style flags turns the value into a password. Its text
                // becomes one asterisk per character, so a 6-character value shows as "******",
                // and no mask is applied.
                bool IsPwd = ((Parent.VS.Flags(VSIndex) & 65536) != 0);
                string Text;
                string AMask;
                if (IsPwd)
                {
                    Text = IDL.Replicate(new IDVariant("*"), new IDVariant(Values[nRow].Text.Length)).stringValue();
                }
                else
                {
                    // Mask precedence is the row's DynMask first, then the field's Mask, then the
                    // visual style mask. ClientSide stays true only when the visual style mask is
                    // the one used.
                    AMask = Parent.VS.Mask(VSIndex);
                    bool ClientSide = true;
                    if (Values[nRow].DynMask.Equals(""))
                    {
                        if (!this.Mask.Equals(""))
                        {
                            AMask = this.Mask;
                            ClientSide = false;
                        }
                    }
                    else
                    {
                        AMask = Values[nRow].DynMask;
                        ClientSide = false;
                    }
                    // The mask "=" and EditorType 1 leave the text unformatted. Otherwise
                    // GetClientMask fills the displayed text, the client edit mask and NativeText,
                    // and the text and mask are saved back on the row.
                    if (!AMask.Equals("=") && (EditorType != 1))
                    {
                        GetClientMask(ClientMask, Mask, Values[nRow].Value, AMask, Values[nRow].Text, NativeText, Values[nRow].DynText, ClientSide);
                        Text = ClientMask.stringValue();
                        Values[nRow].Text = Text;
                        Values[nRow].Mask = Mask.stringValue();
                        // For ">" and "<" the row keeps its saved mask, but the local Mask is
                        // emptied. That removes the client mask handlers and allows multi-line
                        // rendering.
                        if (AMask.Equals(">") || AMask.Equals("<"))
                        {
                            Mask = new IDVariant();
                        }
                    }
                    else
                    {
                        Text = Values[nRow].Text;
                    }
                }
                // HTML encoding is skipped when the visual style's own mask is "=" or EditorType
                // is 1, whichever mask was applied above.
                if (!Parent.VS.Mask(VSIndex).Equals("=") && (EditorType != 1))
                {
                    Text = Glb.HTMLEncode(Text);
                }
                Values[nRow].LastRDText = Text;
                // A masked value is always rendered on one line, never as a textarea.
                if (Mask.stringValue().Length > 0)
                {
                    CanExtend = false;
                }
                // Editable controls are written unless the field is disabled or has both flag bits
                // 8388608 and 4096 set.
                if (IsEnabled(nRow, false) && ((Flags & 8388608) == 0 || (Flags & 4096) == 0)) // Enabled.
                {
                    // A select is written for the attribute row that has a QueryValueSource, for
                    // bit 8388608 on row 0 or when Parent status is not 1, and for any row with a
                    // lookup record set. A select takes the full width with no icon, and
                    // SuppressType stops right alignment later.
                    if ((Parent.AttR == nRow && QueryValueSource != null) ||
                        ((Parent.Status() != 1 || nRow == 0) && (Flags & 8388608) > 0) ||
                        Values[nRow].GetLkeRS() != null) // ComboBox
                    {
                        HasActImg = false;
                        RightMargin = 0;
                        ActImgWidth = 0;
                        w.WriteStr("<select " + w.DTTObj.GetDTTID(iGuid, nRow));
                        SuppressType = true;
                        if (IsActive())
                        {
                            // When RDStatus is 0, a change submits the whole form. Otherwise the
                            // control only carries an isactive marker attribute.
                            if (Parent.MainFrm.RDStatus == 0)
                            {
                                w.WriteStr(" onchange=\"SubmitForm();this.form.submit();\"");
                            }
                            else
                            {
                                w.WriteStr(" isactive=\"\"");
                            }
                        }
                        // Pressing Enter submits the form unless RDStatus is 2. Returning false
                        // stops the browser's own handling of the key.
                        if (Parent.MainFrm.RDStatus != 2)
                        {
                            w.WriteStr(" onkeypress=\"if(event.keyCode==13){SubmitForm();this.form.submit();return false;}\"");
                        }
                        w.WriteStr(" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow);
                        // The width argument is -999 unless bit 8388608 is set, in which case the
                        // icon width is subtracted and form layout adds 1 while list layout
                        // removes 1.
                        if (w.CanUseIDTag())
                        {
                            ID = GetIDToken(0, VSIndex, (flForm) ? 6 : 1,
                                r.Left + ((flForm) ? 0 : 1) + RightMargin, r.Top + 1,
                                ((Flags & 8388608) != 0) ? r.Width - ActImgWidth + ((flForm) ? 1 : -1) : -999, r.Height, "Combo");
                        }
                        else
                        {
                            // The style attribute opened here is left open on purpose. The later
                            // ";..." writes add to it, and the closing quote is written further
                            // down.
                            w.WriteStr(" class=VSV" + VSIndex + " style=\"z-index:1;" +
                                Parent.VS.GetWebRect(VSIndex, (flForm) ? 6 : 1,
                                r.Left + ((flForm) ? 0 : 1) + RightMargin, r.Top + 1,
                                ((Flags & 8388608) > 0) ? r.Width - ActImgWidth + ((flForm) ? 1 : -1) : -999, r.Height,
                                3, w.BrowserClass, "Combo"));
                        }
                    }
                    else
                    {
                        // Single-line fields put their text in the value attribute. Multi-line
                        // fields use a textarea whose text is written after the closing '>'
                        // further down.
                        if (!CanExtend)
                        {
                            if (IsPwd)
                            {
                                w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow) + "type=\"password\"" + " value=\"" + Text + "\" ");
                            }
                            else
                            {
                                w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow) + "type=\"text\"" + " value=\"" + Text + "\" ");
                            }
                        }
                        else
                        {
                            w.WriteStr("<textarea " + w.DTTObj.GetDTTID(iGuid, nRow));
                        }
                        if (IsActive())
                        {
                            if (Parent.MainFrm.RDStatus == 0)
                            {
                                w.WriteStr(" onchange=\"SubmitForm();this.form.submit();\"");
                            }
                            else
                            {
                                w.WriteStr(" isactive=\"\"");
                            }
                        }
                        else if (CanExtend && (Parent.Status() != 1))
                        {
                            // A multi-line field that is not active limits typing to MaxLength
                            // through chklen, because the maxlength attribute is only emitted for
                            // single-line inputs.
                            w.WriteStr(" onkeypress=\"chklen(" + MaxLength + ", event);\"");
                        }
                        // With a client mask, focus hands the mask and the native text to mc, blur
                        // calls umc, and key presses are filtered by hk.
                        if (Mask.stringValue().Length > 0)
                        {
                            w.WriteStr(" onblur=\"umc(event)\" onfocus=\"mc('" + Mask + "','" + NativeText + "', event)\" onkeydown=\"return hk(event)\"");
                        }
                        w.WriteStr(" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow);
                        if (w.CanUseIDTag())
                        {
                            ID = GetIDToken(1, VSIndex, (flForm) ? 6 : 1,
                                r.Left + RightMargin, r.Top, r.Width + 1 - ActImgWidth, r.Height + 1);
                        }
                        else
                        {
                            w.WriteStr(" class=VSV" + VSIndex + " style=\"" +
                            Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1),
                            r.Left + RightMargin, r.Top, r.Width + 1 - ActImgWidth, r.Height + 1,
                            ((CanExtend) ? 4 : 1), (w.BrowserSubClass == 1) ? 0 : w.BrowserClass));
                        }
                    }
                }
                else
                {
                    // A read-only single-line value still uses an input so it stays selectable,
                    // but key presses are routed through idro and dropping is blocked. Anything
                    // else not editable becomes a div.
                    if (IsReadOnly(VSIndex, nRow) // Readonly non multi-line field.
                        && !CanExtend)
                    {
                        w.WriteStr("<input onkeydown=\"return idro(event)\" ondrop=\"return false;\" type=\"text\" " + "value=\"" + Text + "\" ");
                        w.WriteStr(" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow);
                        w.WriteStr(" id=F" + Parent.FrIndex + "C" + Index + "R" + nRow);
                        if (w.CanUseIDTag())
                        {
                            ID = GetIDToken(1, VSIndex, (flForm) ? 6 : 1, 
                                r.Left + RightMargin, r.Top, r.Width + 1 - ActImgWidth, r.Height + 1);
                        }
                        else
                        {
                            w.WriteStr(" class=VSV" + VSIndex + " style=\"" +
                                Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1), 
                                r.Left + RightMargin, r.Top, r.Width + 1 - ActImgWidth, r.Height + 1,
                                1, w.BrowserClass));
                        }
                    }
                    else // Divs: non-editable or multiline fields.
                    {
                        // In this branch, the closing '>' and the div's content and end tag are
                        // written further down, in the not-editable section.
                        w.WriteStr("<div id=F" + Parent.FrIndex + "C" + Index + "R" + nRow);
                        if (w.CanUseIDTag())
                        {
                            ID = GetIDToken(2, VSIndex, (flForm) ? 6 : 1,
                                r.Left + RightMargin, r.Top, r.Width + 1 - ActImgWidth, r.Height + 1);
                        }
                        else
                        {
                            w.WriteStr(" class=VSV" + VSIndex + " style=\"" + ((CanExtend) ? "" : "white-space:nowrap;") +
                            Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1),
                            r.Left + RightMargin, r.Top, r.Width + 1 - ActImgWidth, r.Height + 1,
                            0, w.BrowserClass));
                        }
                    }
                    // The field image is shown as a background only on non-editable values. In
                    // inline mode it is appended to the style attribute that is still open.
                    if (w.ParamsObj().ShowFieldImageInValue && Image.Length > 0)
                    {
                        if (w.CanUseIDTag())
                        {
                            Style += ";background-image:url(images/" + Image + ")";
                        }
                        else
                        {
                            w.WriteStr(";background-image:url(images/" + Image + ")");
                        }
                    }
                }
                // In ID-token mode, the back color, overflow and alignment are folded into the
                // token. The error text style goes into the separate Style string.
                if (w.CanUseIDTag())
                {
                    ID += SelectBackColor(nRow, flForm, true);
                }
                else
                {
                    w.WriteStr(";" + SelectBackColor(nRow, flForm));
                }
                if (w.CanUseIDTag())
                {
                    Style += HandleErrorText(nRow);
                }
                else
                {
                    w.WriteStr(HandleErrorText(nRow));
                }
                // Multi-line values scroll instead of growing.
                if (CanExtend)
                {
                    if (w.CanUseIDTag())
                    {
                        ID += "o";
                    }
                    else
                    {
                        w.WriteStr(";overflow:auto");
                    }
                }
                // Right alignment is applied only to auto-aligned values whose data type class is
                // 1, and never to selects.
                if (!SuppressType && AutoAlign(nRow) && Glb.ClassDT(DataType) == 1 && (Flags & 8388608) == 0)
                {
                    if (w.CanUseIDTag())
                    {
                        ID += "r";
                    }
                    else
                    {
                        w.WriteStr(";text-align:right");
                    }
                }
                // In panel mode 1, the style-6 border replaces the style-1 border when the two
                // differ.
                if (Parent.PanelMode == 1 && Parent.VS.BorderType(VSIndex, 1) != Parent.VS.BorderType(VSIndex, 6)) // For list style output.
                {
                    if (w.CanUseIDTag())
                    {
                        Style += ";" + Glb.WebBorderStyle(Parent.VS.BorderType(VSIndex, 6), false);
                    }
                    else
                    {
                        w.WriteStr(";" + Glb.WebBorderStyle(Parent.VS.BorderType(VSIndex, 6), false));
                    }
                }
                // The ID token is closed with the character 0xa7 and "~" and written as a whole.
                // In inline mode only the open style attribute needs closing.
                if (w.CanUseIDTag())
                {
                    ID += ((char)0xa7) + "~";
                    w.WriteStr(ID);
                    if (!Style.Equals(""))
                    {
                        w.WriteStr(" style=\"" + Style + "\"");
                    }
                }
                else
                {
                    w.WriteStr("\"");
                }

                if (Values[nRow].Tooltip.Length > 0)
                {
                    w.WriteStr(" title=\"" + Glb.HTMLEncode(Values[nRow].Tooltip) + "\"");
                }

                if (IsEnabled(nRow, false) && ((Flags & 8388608) == 0 || (Flags & 4096) == 0))
                {
                    // A smart lookup select gets its options from the query at IdxPanel. A
                    // non-active field gets isactive="R" instead of the submit handlers. HadCombo
                    // records the row.
                    if (Values[nRow].GetLkeRS() != null) // Smart Lookup
                    {
                        if (!IsActive())
                        {
                            w.WriteStr(" isactive=\"R\"");
                        }
                        w.WriteStr(">");
                        Parent.bQueries(IdxPanel).GetLKEValues(w, CanActivate(nRow), Values[nRow], null);
                        HadCombo = nRow;
                        w.WriteStr("</select>");
                    }
                    else if ((Parent.AttR == nRow && QueryValueSource != null) ||
                        ((Parent.Status() != 1 || nRow == 0) && (Flags & 8388608) != 0)) // Combo
                    {
                        w.WriteStr(">");
                        // When no query is assigned, the first query whose FieldIndex equals this
                        // field's Index is used. It is cleared again after rendering, so the next
                        // render repeats the search.
                        if (QueryValueSource == null)
                        {
                            int i = 0;
                            for (; i < Parent.UQueries(); i++)
                            {
                                if (Parent.bQueries(i).FieldIndex == Index)
                                {
                                    QueryValueSource = Parent.bQueries(i);
                                    break;
                                }
                            }
                        }
                        if (QueryValueSource.LKEParams == null)
                        {
                            // With bit 8388608, the options are matched against the stored Value;
                            // otherwise against the displayed text. The last boolean flags are
                            // fixed here.
                            QueryValueSource.GetValueSource(w, nRow, ((Flags & 8388608) != 0) ? Values[nRow].Value : new IDVariant(Values[nRow].Text), (Glb.ClassDT(DataType) == 3), ((Flags & 8388608) != 0), false, null);
                            Values[nRow].LastRDText = Values[nRow].Value.ToString();
                        }
                        QueryValueSource = null;
                        if ((Flags & 8388608) == 0)
                        {
                            HadCombo = nRow;
                        }
                        w.WriteStr("</select>");
                    }
                    else
                    { // Editable field or ordinary text
                        // maxlength uses the mask length when a mask exists, so a mask such as
                        // "99/99" gives 5. It is omitted for multi-line fields and when Parent
                        // status is 1.
                        if (MaxLength > 0 && Parent.Status() != 1 && !CanExtend)
                        {
                            w.WriteStr(" maxlength=" + ((Mask.stringValue().Length == 0) ? MaxLength : Mask.stringValue().Length));
                        }
                        if (CanExtend && w.ParamsObj().HtmlConstraints == 1)
                        {
                            w.WriteStr(" rows=1 cols=1");
                        }
                        if (Values[nRow].GetErrorText().Length > 0)
                        {
                            w.WriteStr(" title=\"" + Glb.HTMLEncode(Values[nRow].GetErrorText()) + "\"");
                        }
                        w.WriteStr(">");
                        if (CanExtend)
                        {
                            w.WriteStr("\n" + Text + "</textarea>");
                        }
                    }
                }
                else
                { // Not possible to edit
                    // Closes the opening tag of the read-only input or the div.
                    w.WriteStr(">");
                    // An active field showing text, with VisFlags bit 2097152 set, gets an image
                    // button named A{FrIndex}C{Index}R{nRow} over its value. The button is
                    // narrowed by the icon width and by 26 pixels for multi-line fields or 4 for
                    // single-line ones.
                    if (CanActivate(nRow) && (VisFlags(nRow) & 2097152) != 0 && Text.Length > 0)
                    {
                        w.WriteStr("<span id=SA" + Parent.FrIndex + "C" + Index + "R" + nRow + " style=\"position:absolute;" +
                            Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1), 0, 0, -999, -999, 2, w.BrowserClass) + "\">");
                        w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow + "act") + "type=image name=A" + Parent.FrIndex + "C" + Index + "R" + nRow + " src=\"images/tsubmit.gif\" style=\"" +
                            Parent.VS.GetWebRect(0, ((flForm) ? 6 : 1), -999, -999, r.Width - ActImgWidth - ((CanExtend) ? 26 : 4), r.Height - 4, 1, w.BrowserClass) + "\">");
                        w.WriteStr("</span>");
                    }

                    // This condition is the opposite of the read-only single-line case above, so
                    // it runs exactly when a div was opened. Spaces are encoded before line breaks
                    // become <br>. "\r\n" is replaced first, so "a\r\nb" gives one break, not two.
                    if (!IsReadOnly(VSIndex, nRow) || CanExtend)
                    {
                        AMask = Parent.VS.Mask(VSIndex);
                        if (!AMask.Equals("=") && (EditorType != 1))
                        {
                            Text = EncodeMultiLineSpaces(Text);
                            Text = Text.Replace("\r\n", "<br>");
                            Text = Text.Replace("\r", "<br>");
                            Text = Text.Replace("\n", "<br>");
                        }
                        Values[nRow].LastRDText = Text;
                        w.WriteStr(Text + "</div>");
                    }
                }

                // The icon is placed in a copy of r, so the value rectangle is not affected.
                if (HasActImg) // Image for smartlookup, combo or icon only activator
                {
                    Rect rAct = (Rect)r.Clone();
                    int ImgW = 8;
                    int ImgH = 8;
                    string ImgName = "act.gif";
                    string prefix = "p";
                    bool ActImgDisabled = NoActImg;

                    // The file name prefix is "n" for activation, "d" for DataType 8 and 6, and
                    // the SmartLookupIcon value for lookups; lookups override "d". Otherwise it
                    // stays "p". A disabled icon adds another leading "d", so "n" becomes "dn".
                    if (CanActivate(nRow, false) || (ActImgDisabled && (Flags & 4096) != 0))
                    {
                        prefix = "n";
                    }
                    else
                    {
                        if (DataType == 8 || DataType == 6)
                        {
                            prefix = "d";
                        }
                        if (IdxPanel > 0)
                        {
                            prefix = w.ParamsObj().SmartLookupIcon;
                        }
                    }
                    if (ActImgDisabled)
                    {
                        prefix = "d" + prefix;
                    }
                    // With a configured width, the icon fills the row height and the absolute
                    // width plus one. For example, -20 gives ImgW 21. By default it goes at the
                    // right edge as "pr.gif": with Left 100 and Width 80 it starts at 159.
                    // Left-placed icons use "pl.gif" and shift one pixel left.
                    if (ActWidthTotal != 0)
                    {
                        ImgW = System.Math.Abs(ActWidthTotal) + 1;
                        ImgH = r.Height + 1;
                        ImgName = prefix + "pl.gif";
                        if (!IsRightAligned(nRow, flForm) || w.ParamsObj().RightAlignedIcons)
                        {
                            rAct.Left = rAct.Left + rAct.Width - ImgW;
                            ImgName = prefix + "pr.gif";
                        }
                        else
                        {
                            rAct.Left--;
                        }
                    }
                    else
                    {
                        if (!IsRightAligned(nRow, flForm) || w.ParamsObj().RightAlignedIcons)
                        {
                            rAct.Left = rAct.Left + rAct.Width - ImgW;
                        }
                    }
                    // The default 8x8 "act.gif" is moved one pixel right and down.
                    if (ActWidthTotal == 0)
                    {
                        rAct.Left++;
                        rAct.Top++;
                    }

                    if (ActImg != null)
                    {
                        ImgName = ActImg;
                    }

                    // An ImgW of 2 comes from a configured width of 1 or -1. Such an icon is given
                    // zero size.
                    if (ImgW == 2)
                    {
                        ImgW = 0;
                        ImgH = 0;
                    }
                    w.WriteStr("<span id=SA" + Parent.FrIndex + "C" + Index + "R" + nRow + " style=\"position:absolute;overflow:hidden;" +
                        Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1), rAct.Left + 1, rAct.Top, ImgW, ImgH, 2, w.BrowserClass, "ActImg") + "\">");
                    // DataType 8 and 6 fields that cannot activate get a calendar link to the
                    // input F{FrIndex}C{Index}R{nRow}. The link uses the docked or main form
                    // depending on Parent.Parent.Docked, and the row's mask or else
                    // DefaultDateMask. ShowCalendar is set on the main frame only when the link is
                    // live.
                    if ((DataType == 8 || DataType == 6) && !CanActivate(nRow))
                    {
                        if (!ActImgDisabled)
                        {
                            w.WriteStr("<a href=\"javascript:ShowCalendar(document." + ((Parent.Parent.Docked) ? "dock" : "the") + "form.F" + Parent.FrIndex + "C" + Index + "R" + nRow + ", '" +
                                ((Values[nRow].Mask.Length == 0) ? w.ParamsObj().DefaultDateMask : Values[nRow].Mask) + "')\">");
                        }
                        w.WriteStr("<img style=\"border:none\" src=\"images/" + ImgName + "\" alt=\"\">");
                        if (!ActImgDisabled)
                        {
                            w.WriteStr("</a>");
                            Parent.MainFrm.ShowCalendar = true;
                        }
                    }
                    else
                    {
                        // For other icons, an image input submits the activation. It carries the
                        // command's confirmation event when CmdIdx is positive, and has tabindex
                        // -1 unless HtmlConstraints is 1.
                        string s = (CmdIdx > 0) ? w.CmdObj.CmdLin[CmdIdx].ConfirmationEvent(w) : "";
                        w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow + "act") + "type=image " + s + ((w.ParamsObj().HtmlConstraints == 1) ? "" : " tabindex=-1")
                            + " name=\"A" + Parent.FrIndex + "C" + Index + "R" + nRow + "\"" + " src=\"images/" + ImgName + "\"" + " " + ((ActImgDisabled) ? "disabled" : "") + ">");
                    }
                    w.WriteStr("</span>");
                }
            } // Text edit or ordinary text

            // Error and warning markers are written after the value so they are drawn on top of
            // it. They appear only when Parent allows an error message for this row.
            if (Values[nRow].GetErrorType() != 0 && Parent.CanAddErrMsg(nRow, 2)) // Write error ball
            {
                Rect rEB = (Rect)r.Clone();
               // The classic theme puts a 5x5 image 6 pixels in from the bottom-right corner; with
               // Left 100 and Width 80 it starts at x 175. Other themes draw an ErrSpan or
               // WarnSpan strip along the bottom edge, with ErrSpan used for error type 1.
               rEB.Left += rEB.Width - 6;
                rEB.Top += rEB.Height - 6;
                if (w.ParamsObj().Theme.Equals("classic"))
                {
                    w.WriteStr("<span id=SE" + Parent.FrIndex + "C" + Index + "R" + nRow + " style=\"position:absolute;" +
                        Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1), rEB.Left + 1 + RightMargin, rEB.Top + 1, 5, 5, 2, w.BrowserClass) + "\">");
                    w.WriteStr("<img src=\"images/nn.gif\" alt=\"\">");
                    w.WriteStr("</span>");
                }
                else
                {
                    w.WriteStr("<span id=SE" + Parent.FrIndex + "C" + Index + "R" + nRow + " class=" + ((Values[nRow].GetErrorType() == 1) ? "Err" : "Warn") + "Span style=\"" +
                        Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1), r.Left + 3 + RightMargin, r.Top + r.Height - 2, r.Width - 4 - RightMargin, -999, 2, w.BrowserClass) + "\">");
                    w.WriteStr("</span>");
                }
            }
        }

        /// <summary>
        /// Renders a value-list field as a checkbox. It is checked when the row's first selected
        /// item is the same object as the list's first item.
        /// </summary>
        private void RenderCheck(WebEntryPoint w, int nRow, bool flForm, Rect r)
        {
            int VSIndex = GetVisualStyle(nRow);

            // Rows taller than 20 pixels, or BrowserClass 2, get a styled div for the cell
            // background with a separate checkbox on top. Otherwise the checkbox itself carries
            // the cell style.
            if (r.Height > 20 || w.BrowserClass == 2)
            {
                w.WriteStr("<div class=VSV" + VSIndex + " style=\"" +
                    Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1), 
                    r.Left, r.Top, r.Width + 1, r.Height + 1,
                    0, w.BrowserClass));
            }
            else
            {
                w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow) + "type=\"checkbox\" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow + 
                    " class=VSV" + VSIndex + " style=\"" +
                    Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1),
                    r.Left, r.Top, r.Width + 1, r.Height + 1, 1, w.BrowserClass, "ChkBox"));
            }
            w.WriteStr(";" + SelectBackColor(nRow, flForm));
            if (Parent.PanelMode == 1 && Parent.VS.BorderType(VSIndex, 1) != Parent.VS.BorderType(VSIndex, 6)) // For list style output.
            {
                w.WriteStr(";" + Glb.WebBorderStyle(Parent.VS.BorderType(VSIndex, 6), false));
            }
            // Closes the style attribute opened by either branch above.
            w.WriteStr("\"");
            // The checkbox is centered in a 16-pixel box. For example, a width of 30 moves Left by
            // 7 and sets Width to 16. The new input's style attribute is closed inside its own
            // string, so the checked and disabled attributes below go onto this input.
            if (r.Height > 20 || w.BrowserClass == 2)
            { // ordinary HTML checkboxes are always 16x16
                w.WriteStr("></div>");
                if (r.Width > 16)
                {
                    r.Left += (r.Width - 16) / 2;
                    r.Width = 16;
                }
                if (r.Height > 16)
                {
                    r.Top += (r.Height - 16) / 2;
                    r.Height = 16;
                }
                w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow) + "type=\"checkbox\" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow + 
                    " class=VSV" + VSIndex + " style=\"border:0px;background-color:transparent;" +
                    Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1),
                    r.Left, r.Top, r.Width + 1, r.Height + 1, 1, w.BrowserClass) + "\"");
            }
            if (Values[nRow].ValueListIndexes.Length > 0 && (object)Values[nRow].ValueListIndexes[0] == ValueList[0])
            {
                w.WriteStr(" checked");
            }
            // A disabled checkbox never gets submit handlers. An active one submits on click when
            // RDStatus is 0 and otherwise carries isactive.
            if (!IsEnabled(nRow, false))
            {
                w.WriteStr(" disabled");
            }
            else if (IsActive())
            {
                if (Parent.MainFrm.RDStatus == 0)
                {
                    w.WriteStr(" onclick=\"SubmitForm();this.form.submit();\"");
                }
                else
                {
                    w.WriteStr(" isactive=\"\"");
                }
            }
            w.WriteStr(">");
        }

        /// <summary>
        /// Renders a value-list field as a group of radio buttons inside one span. All buttons
        /// share the row's name, so the browser allows only one choice. Each button submits the
        /// item's Value.
        /// </summary>
        private void RenderOption(WebEntryPoint w, int nRow, bool flForm, Rect r)
        {
            PVLItem Item;
            bool CanExtend;
            int VSIndex = GetVisualStyle(nRow);
            bool Enabled = IsEnabled(nRow, false);

            if (flForm)
            {
                CanExtend = FormNumRow > 1;
            }
            else
            {
                CanExtend = ListNumRow > 1;
            }
            w.WriteStr("<span class=VSV" + VSIndex + " style=\"padding:0px;" +
                Parent.VS.GetWebRect(VSIndex, ((flForm) ? 6 : 1), 
                r.Left, r.Top, r.Width + 1, r.Height + 1,
                2, w.BrowserClass, "Radio"));
            w.WriteStr(";" + SelectBackColor(nRow, flForm));
            if (Parent.PanelMode == 1 && Parent.VS.BorderType(VSIndex, 1) != Parent.VS.BorderType(VSIndex, 6)) // For list style output.
            {
                w.WriteStr(";" + Glb.WebBorderStyle(Parent.VS.BorderType(VSIndex, 6), false));
            }
            w.WriteStr("\">");
            foreach (Object o in ValueList)
            {
                Item = (PVLItem)o;
                w.WriteStr("<input " + w.DTTObj.GetDTTID(iGuid, nRow) + "type=radio value=\"" + Item.Value + "\" name=F" + Parent.FrIndex + "C" + Index + "R" + nRow);
                // The item that is the same object as the row's first selected item is checked.
                if (Values[nRow].ValueListIndexes.Length > 0 && Values[nRow].ValueListIndexes[0] == Item)
                {
                    w.WriteStr(" checked");
                }
                if (!Enabled)
                {
                    w.WriteStr(" disabled");
                    // On a new row, disabled buttons and their labels are hidden but still take up
                    // space.
                    if (Parent.IsNewRow(nRow))
                    {
                        w.WriteStr(" style=\"visibility:hidden\"");
                    }
                }
                else if (IsActive())
                {
                    if (Parent.MainFrm.RDStatus == 0)
                    {
                        w.WriteStr(" onclick=\"SubmitForm();this.form.submit();\"");
                    }
                    else
                    {
                        w.WriteStr(" isactive=\"\"");
                    }
                }
                // The label is HTML-encoded. The item's Description, when present, becomes the
                // label's tooltip.
                w.WriteStr("><span style=\"position:relative;top:-2px\"" + ((Item.Description != null && Item.Description.Length > 0) ? (" title=\"" + Glb.HTMLEncode(Item.Description) + "\"") : ""));
                if (!Enabled && Parent.IsNewRow(nRow))
                {
                    w.WriteStr(" style=\"visibility:hidden\"");
                }
                w.WriteStr(">" + Glb.HTMLEncode(Item.Name) + "&nbsp;</span>");
                // Multi-line fields stack the options vertically with a <br> after each one;
                // single-line fields keep them on one line.
                if (CanExtend)
                {
                    w.WriteStr("<br>");
                }
            }
            w.WriteStr("</span>");
        }
    }
}
