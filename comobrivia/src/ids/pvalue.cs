/*
 * Keeps the per-row state of one field cell and writes its changes as XML nodes. That state covers
 * the typed Value, its displayed Text, the original and previous values, the validation error, the
 * dynamic display properties and an optional lookup rowset. Edits come in through SetNewText,
 * SetNewValue, SetCheck or the auto-lookup setters: masked text is normalised, Validate converts
 * it to an IDVariant of the field's data type, and SearchValueList maps it to value-list items.
 * Each change sets a bit in RD3PropChg through RD3Change, and RD3RenderDifferences later walks
 * those bits, calls SetRD3Property for each and clears them. SaveDynProp must run before a render
 * for dynamic property changes to be marked. PQueryParam is a plain holder of a parameter value
 * with its type, length, scale and three indexes.
 */
using System;
using System.Drawing;
using com.obrivia.doc;

namespace com.obrivia.ids
{
    /// <summary>
    /// Plain data holder with no behaviour here; the table, field and repetition indexes start at
    /// -1 rather than 0.
    /// </summary>
    [Serializable()]
    sealed internal class PQueryParam
    {
        internal IDVariant AttValue;
        internal int DataType;
        internal int MaxLength;
        internal int TblIdx = -1;
        internal int FldIdx = -1;
        internal int RepIdx = -1;
        internal int vScale;
    }

    /// <summary>
    /// One instance per row slot of a PField. Index is that slot's offset, which is added to the
    /// first query's attached record number to form the row number sent out.
    /// </summary>
    [Serializable()]
    sealed internal class PValue
    {
        /// <summary>
        /// Set by every RD3Change call and cleared by rendering or RD3ResetChange. While it is
        /// false, an incremental render skips the bit scan and adds no change node.
        /// </summary>
        private bool RD3Changed;
        /// <summary>
        /// True after a validated SetNewText whose text failed Validate; every setter resets it to
        /// false.
        /// </summary>
        internal bool NotValidated;
        /// <summary>
        /// Modified stays true until Clear, while LastModified is also reset by ResetRD, so it only
        /// covers changes since the last render reset.
        /// </summary>
        internal bool Modified;
        internal bool LastModified;
        /// <summary>
        /// Set by SetCheck when the box is turned off; IsEmptyValue then reports empty even though
        /// Text holds the second value-list item.
        /// </summary>
        internal bool CheckEmpty;
        internal PField Parent;
        internal int Index;
        /// <summary>
        /// When true on a blob field, the text attribute carries an upload prompt instead of blob
        /// details.
        /// </summary>
        internal bool Uploading;
        /// <summary>
        /// One of the IDValidation codes; together with ErrorAck it decides IsError and
        /// GetErrorType.
        /// </summary>
        private int ErrorType;
        private bool ErrorAck;
        internal bool DynText;
        /// <summary>
        /// Snapshot of the dynamic properties at the previous SaveDynProp, compared with the
        /// current ones to find what changed.
        /// </summary>
        internal int LastEnabled;
        internal int LastVisible;
        internal int LastVisualStyle;
        /// <summary>
        /// Lookup rowset; when present, the value-list attribute is rendered as a lookup list.
        /// </summary>
        private IDCachedRowSet LkeRS;
        public CustomElement iCustomElement;
        internal IDVariant Value = new IDVariant();
        /// <summary>
        /// OrgValue is set only by SetOriginal and Clear; LastValue holds the value before the
        /// latest change.
        /// </summary>
        internal IDVariant OrgValue = new IDVariant();
        internal IDVariant LastValue = new IDVariant();
        internal string Text = "";
        internal string LastText = "";
        internal string Mask = "";
        /// <summary>
        /// Value-list items matching the current Value, rebuilt by SearchValueList and empty when
        /// nothing matches.
        /// </summary>
        internal PVLItem[] ValueListIndexes = new PVLItem[0];
        private string ErrorText = "";
        /// <summary>
        /// The numeric dynamic properties start at -1 and the colours at -2. ClearDynProp resets
        /// them to Glb.VAL_CLEAR and -2, and the renderer skips those unset values in full trees.
        /// </summary>
        internal int Enabled = -1;
        internal int Visible = -1;
        internal int VisualStyle = -1;
        internal String Tooltip = "";
        internal int ForeColor = -2;
        internal int BackColor = -2;
        internal String FontMod = "";
        internal String DynMask = "";
        internal int Alignment = -1;
        internal String Badge = "";
        internal String LastTooltip = "";
        internal int LastForeColor = -2;
        internal int LastBackColor = -2;
        internal String LastFontMod = "";
        internal String LastMask = "";
        internal int LastAlignment = -1;
        internal String LastBadge = "";
        /// <summary>
        /// RDField is set by SetLkeRS, SetError and ClearError and cleared by ResetRD. RDDynChanged
        /// gathers WasDynChanged results across SaveDynProp calls until ResetRD.
        /// </summary>
        internal bool RDField;
        internal bool RDEnabled;
        internal bool RDDynChanged;
        internal String LastRDText = "";

        /// <summary>
        /// One flag per property index passed to RD3Change. It has 16 slots, so every index used
        /// must be below 16 or the BitArray indexer throws.
        /// </summary>
        private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(16);

        /// <summary>
        /// Starts in the valid state. When the parent field names a custom element class, it
        /// creates a CustomElement bound to this cell, which RD3RenderDifferences renders after the
        /// cell itself.
        /// </summary>
        public PValue(PField parent, int index)
        {
            ErrorType = IDValidation.VAL_VALID;
            Parent = parent;
            Index = index;
            if (Parent.CustomElementCls != null)
            {
                this.iCustomElement = new CustomElement(this, Parent.CustomElementCls);

            }
        }

        /// <summary>
        /// Stores a new IDCachedRowSet filled by CopyFrom, not rs itself; null drops the lookup.
        /// Either way the value-list attribute is marked for resend.
        /// </summary>
        internal void SetLkeRS(IDCachedRowSet rs)
        {
            if (rs == null)
            {
                LkeRS = null;
            }
            else
            {
                LkeRS = new IDCachedRowSet();
                LkeRS.CopyFrom(rs);
            }

            RD3Change(Glb.RD3_ATT_VLS);
            RDField = true;
        }
        internal IDCachedRowSet GetLkeRS()
        {
            return LkeRS;
        }
        /// <summary>
        /// Applies typed text. With flValidate and a mask, the text is first rewritten into a form
        /// Validate can parse. It is then validated and committed only if the raw input differs
        /// from Text, or if a panel field still shows the * placeholder. The comparison uses the
        /// raw input, so unchanged typing is ignored even when normalising would alter it. The
        /// return is Modified, which can already be true from an earlier edit.
        /// </summary>
        internal bool SetNewText(String NewText, bool flValidate)
        {
            System.Text.StringBuilder strVal = new System.Text.StringBuilder();
            string val;

            String vLastText = NewText;
            if (Mask.Length > 0)
            {
                if (flValidate)
                {
                    // Normalising depends on the data class; other classes pass through unchanged.
                    switch (Glb.ClassDT(Parent.DataType))
                    {
                        case Glb.DATA_CLASS_NUM:
                            String NewTextW = NewText;
                            int p;
                            // Removes every group separator: dots when the form uses a decimal
                            // comma, commas otherwise. Example: with UseDecimalDot false, 1.234,5
                            // becomes 1234,5.
                            while (true)
                            {
                                if (!Parent.Parent.MainFrm.ParamsObj().UseDecimalDot)
                                {
                                    p = NewTextW.IndexOf(".");
                                }
                                else
                                {
                                    p = NewTextW.IndexOf(",");
                                }
                                if (p == -1)
                                {
                                    break;
                                }
                                NewTextW = NewTextW.Remove(p, 1);
                            }
                            // The first remaining comma becomes a dot, so the example ends as
                            // 1234.5; with UseDecimalDot true no comma is left here.
                            int cmmIdx = NewTextW.IndexOf(",");
                            if (cmmIdx > -1)
                            {
                                char[] chars = NewTextW.ToCharArray();
                                chars[cmmIdx] = '.';
                                NewTextW = new String(chars);
                            }
                            NewText = NewTextW;
                            break;
                        case Glb.DATA_CLASS_DATE:

                            // Rebuilds the text as year-month-day then hours:minutes:seconds,
                            // taking each token from the position it has in the mask. A two-digit
                            // yy token is used when yyyy is absent. Example for a time field: mask
                            // hh:nn and text 14:30 give 14:30.
                            if (Parent.DataType == Glb.TYP_DATE || Parent.DataType == Glb.TYP_DATETIME)
                            {
                                val = GetToken(NewText, Mask, "yyyy");
                                if (val.Length > 0)
                                {
                                    strVal.Append(val + "-");
                                }
                                else
                                {
                                    val = GetToken(NewText, Mask, "yy");
                                    strVal.Append(val + "-");
                                }
                                strVal.Append(GetToken(NewText, Mask, "mm") + "-");
                                strVal.Append(GetToken(NewText, Mask, "dd") + " ");
                            }
                            if (Parent.DataType == Glb.TYP_TIME || Parent.DataType == Glb.TYP_DATETIME)
                            {
                                val = GetToken(NewText, Mask, "hh");
                                if (val.Length > 0)
                                {
                                    strVal.Append(val + ":");
                                }
                                val = GetToken(NewText, Mask, "nn");
                                if (val.Length > 0)
                                {
                                    strVal.Append(val);
                                }
                                val = GetToken(NewText, Mask, "ss");
                                if (val.Length > 0)
                                {
                                    strVal.Append(":" + val);
                                }
                            }
                            // A date mask whose tokens all still show their letters leaves exactly
                            // two dashes and a space, which counts as empty input. Otherwise the
                            // text is parsed with the mask and formatted back, so the stored text
                            // follows the mask layout.
                            if (strVal.Length == 0 || strVal.ToString().Equals("-- "))
                            {
                                NewText = "";
                            }
                            else
                            {
                                IDVariant newVal = new IDVariant(strVal.ToString());
                                newVal = IDL.ToDateTime(newVal, new IDVariant(Mask));
                                NewText = IDL.Format(newVal, new IDVariant(Mask), Parent.Parent.MainFrm).stringValue();
                            }

                            break;
                        case Glb.DATA_CLASS_STR:
                            // A mask of exactly > or < only forces upper or lower case.
                            if (Mask.Equals(">"))
                            {
                                NewText = NewText.ToUpper();
                            }
                            else if (Mask.Equals("<"))
                            {
                                NewText = NewText.ToLower();
                            }
                            else if (Parent.IdxPanel <= 0 || !Parent.IsEnabled(Index)) // Caratteri speciali mask
                            {
                                // Walks mask and text together up to the shorter length, keeping
                                // only characters at A, a, #, & or % positions that are not
                                // underscores. Example: mask ##-## and text 12-3_ give 123.
                                for (int iMask = 0, StrMaskLen = Mask.Length; ; iMask++)
                                {
                                    if (iMask >= StrMaskLen || iMask >= NewText.Length)
                                    {
                                        break;
                                    }
                                    if ("Aa#&%".IndexOf(Mask[iMask]) < 0)
                                    {
                                        continue;
                                    }
                                    if (NewText[iMask] == '_')
                                    {
                                        continue;
                                    }
                                    strVal.Append(NewText[iMask]);
                                }
                                NewText = strVal.ToString();
                            }
                            break;
                    }
                }
            }
            // LastText records the normalised text whether or not it is committed.
            LastText = NewText;
            NotValidated = false;
            if (!vLastText.Equals(Text) || (Parent.IdxPanel > 0 && Text.Equals("*")))
            {
                // Validate runs even when flValidate is false, so Value, LastValue and
                // ValueListIndexes change in both cases; flValidate only decides whether a failed
                // conversion blocks the commit.
                bool bValid = Validate(NewText);
                if (!flValidate || bValid)
                {
                    Text = NewText;
                    Modified = true;
                    LastModified = true;
                    RD3Change(Glb.RD3_ATT_TXT);
                }
                else
                {
                    // This branch is reached only with flValidate true and a failed conversion, so
                    // NotValidated becomes true and Text keeps its old content, although Validate
                    // has already replaced Value.
                    NotValidated = flValidate;
                }
            }
            return Modified;
        }

        /// <summary>
        /// Maps a check box state to the first two value-list entries: non-empty Active picks item
        /// 0 and empty picks item 1. It relies on the list holding at least two items, and it
        /// commits through SetNewValue.
        /// </summary>
        internal bool SetCheck(String Active, bool flValidate)
        {
            PVLItem I;
            if (Active.Length > 0)
            {
                CheckEmpty = false;
                I = (PVLItem)Parent.ValueList[0];
            }
            else
            {
                CheckEmpty = true;
                I = (PVLItem)Parent.ValueList[1];
            }
            return SetNewValue(I.Value);
        }

        /// <summary>
        /// Converts text into an IDVariant of the type matching the field and stores it in Value,
        /// after saving a new IDVariant of the old value in LastValue. Empty text gives a null
        /// value and counts as valid. Any other text is valid only if the result is not of type
        /// NULL.
        /// </summary>
        internal bool Validate(String TextValue)
        {
            LastValue = new IDVariant(Value);
            if (TextValue.Length == 0)
            {
                Value = new IDVariant();
                ValueListIndexes = new PVLItem[0];
                return true;
            }

            // Data types not listed keep STRING.
            int ValueType = IDVariant.STRING;
            switch (Parent.DataType)
            {
                case Glb.TYP_INTEGER:
                    ValueType = IDVariant.INTEGER;
                    break;
                case Glb.TYP_SINGLE:
                    ValueType = IDVariant.FLOAT;
                    break;
                case Glb.TYP_CURRENCY:
                case Glb.TYP_DOUBLE:
                    ValueType = IDVariant.DOUBLE;
                    break;
                case Glb.TYP_TIME:
                case Glb.TYP_DATE:
                case Glb.TYP_DATETIME:
                    ValueType = IDVariant.DATETIME;
                    break;
                case Glb.TYP_STRING:
                case Glb.TYP_TEXT:
                    // Plain strings with no value list lose leading and trailing whitespace; text
                    // fields and listed strings keep it.
                    if (TextValue.Length > 0 && Parent.ValueList.Count == 0 && Parent.DataType == Glb.TYP_STRING)
                    {
                        if (Char.IsWhiteSpace(TextValue[TextValue.Length - 1]) || Char.IsWhiteSpace(TextValue[0]))
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder(TextValue);
                            while (sb.Length > 0 && Char.IsWhiteSpace(sb[sb.Length - 1]))
                            {
                                // The count argument works out to 1, so one trailing character is
                                // removed per pass.
                                sb.Remove(sb.Length - 1, sb.Length - (sb.Length - 1));
                            }
                            while (sb.Length > 0 && Char.IsWhiteSpace(sb[0]))
                            {
                                sb.Remove(0, 1);
                            }
                            TextValue = sb.ToString();
                        }
                    }
                    // Text longer than MaxLength is cut to it, except in QBE status or when
                    // IdxPanel is not zero.
                    if (Parent.MaxLength > 0 && TextValue.Length > Parent.MaxLength && Parent.Parent.Status() != Glb.PS_QBE && Parent.IdxPanel == 0)
                    {
                        TextValue = TextValue.Substring(0, Parent.MaxLength);
                    }
                    break;
            }

            String TV = TextValue;
            // Outside QBE, a masked date or time is rebuilt in the same layout as in SetNewText.
            // If the tokens yield nothing usable, TV keeps the raw text.
            if (Parent.Parent.Status() != Glb.PS_QBE)
            {
                if (Mask.Length > 0 && Glb.ClassDT(Parent.DataType) == Glb.DATA_CLASS_DATE)
                {
                    System.Text.StringBuilder strVal = new System.Text.StringBuilder();
                    if (Parent.DataType == Glb.TYP_DATE || Parent.DataType == Glb.TYP_DATETIME)
                    {
                        String val = GetToken(TextValue, Mask, "yyyy");
                        if (val.Length > 0)
                        {
                            strVal.Append(val + "-");
                        }
                        else
                        {
                            val = GetToken(TextValue, Mask, "yy");
                            strVal.Append(val + "-");
                        }
                        strVal.Append(GetToken(TextValue, Mask, "mm") + "-");
                        strVal.Append(GetToken(TextValue, Mask, "dd") + " ");
                    }
                    if (Parent.DataType == Glb.TYP_TIME || Parent.DataType == Glb.TYP_DATETIME)
                    {
                        String val;
                        val = GetToken(TextValue, Mask, "hh");
                        if (val.Length > 0)
                        {
                            strVal.Append(val + ":");
                        }
                        val = GetToken(TextValue, Mask, "nn");
                        if (val.Length > 0)
                        {
                            strVal.Append(val);
                        }
                        val = GetToken(TextValue, Mask, "ss");
                        if (val.Length > 0)
                        {
                            strVal.Append(":" + val);
                        }
                    }
                    if (strVal.Length != 0 && !strVal.ToString().Equals("-- "))
                    {
                        TV = strVal.ToString();
                    }
                }
            }
            Value = new IDVariant(TV);
            // Dates are parsed with the cell's mask if set, else with the field's mask. Without
            // either mask, or in QBE status, the plain changeType conversion applies.
            if (ValueType == IDVariant.DATETIME && Parent.Parent.Status() != Glb.PS_QBE && (Mask.Length > 0 || Parent.Mask.Length > 0))
            {
                Value = IDL.ToDateTime(Value, new IDVariant(Mask.Length > 0 ? Mask : Parent.Mask));
            }
            else
            {
                Value.changeType(ValueType);
            }
            // Matching value-list items are refreshed from the new value before the result is
            // returned.
            SearchValueList();
            return Value.Type != IDVariant.NULL;
        }

        internal void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// Resets value, text, flags, error and dynamic properties to empty. The text attribute is
        /// marked only if the cell was modified or a lookup rowset is dropped, so clearing an
        /// untouched cell sends nothing for it. Passing false keeps LkeRS; Clear() passes true.
        /// </summary>
        internal void Clear(bool flLKE)
        {
            Value = new IDVariant();
            OrgValue = new IDVariant();
            LastValue = new IDVariant();
            // Set to 0, not the cleared value, so the next SaveDynProp compares VisualStyle
            // against 0.
            LastVisualStyle = 0;
            if (Modified)
            {
                RD3Change(Glb.RD3_ATT_TXT);
            }
            Text = "";
            NotValidated = false;
            Modified = false;
            LastModified = false;
            ValueListIndexes = new PVLItem[0];
            Uploading = false;
            CheckEmpty = false;
            if (flLKE)
            {
                if (LkeRS != null)
                {
                    RD3Change(Glb.RD3_ATT_TXT);
                    LkeRS = null;
                }
            }
            // The acknowledgement is dropped with the error, so a later warning must be
            // acknowledged again.
            ErrorAck = false;
            ClearError();
            // Runs after ValueListIndexes was emptied, so VisualStyle ends cleared rather than
            // taking a list item's style.
            ClearDynProp();

            if (iCustomElement != null)
            {
                iCustomElement.Clear();
            }
        }

        /// <summary>
        /// Takes the current Value as both the original and the last value, each as a new
        /// IDVariant.
        /// </summary>
        internal void SetOriginal()
        {
            OrgValue = new IDVariant(Value);
            LastValue = new IDVariant(Value);
        }

        /// <summary>
        /// Only an existing error triggers work: the cell is marked, the form clears this field's
        /// messages, both error attributes are flagged and the row is flagged for rerender.
        /// ClearMessages gets ValidatingRow + 1 on multi-row panels and 0 otherwise.
        /// </summary>
        internal void ClearError()
        {
            if (ErrorType != IDValidation.VAL_VALID)
            {
                RDField = true;
                Parent.Parent.Parent.ClearMessages(Parent, null, Parent.Parent.NumRows > 1 ? Parent.Parent.ValidatingRow + 1 : 0);
                RD3Change(Glb.RD3_ATT_ERR);
                RD3Change(Glb.RD3_ATT_ETY);
                // Zero-based panel row: attached record 11 and Index 2 give row 12.
                int row = Parent.Parent.Queries[0].GetAttRecNumber() - 1;
                Parent.Parent.SetRDRowSel(row + Index, true);
            }

            ErrorType = IDValidation.VAL_VALID;
            ErrorText = "";
        }

        /// <summary>
        /// Marks the cell and both error attributes only when the type or text differs, so
        /// repeating the same error sends nothing new. A group marked ExpandOnError is uncollapsed.
        /// Returns true only for a non-error type while ErrorAck is set.
        /// </summary>
        public bool SetError(String ErrTxt, int ErrTyp)
        {
            if (ErrorType != ErrTyp || !ErrTxt.Equals(ErrorText))
            {
                RDField = true;
                RD3Change(Glb.RD3_ATT_ETY);
                RD3Change(Glb.RD3_ATT_ERR);
                if (Parent.Group != -1)
                {
                    PGroup g = Parent.Parent.Groups[Parent.Group];
                    if (g.ExpandOnError)
                    {
                        g.set_Collapsed(false);
                    }
                }
            }
            ErrorType = ErrTyp;
            ErrorText = ErrTxt;
            return ErrTyp != IDValidation.VAL_ERR && ErrorAck;
        }

        /// <summary>
        /// Only no-data and warning states can be acknowledged; a hard error ignores the call.
        /// ErrorAck stays true after ClearError, so a later SetError with a warning returns true
        /// until Clear resets it.
        /// </summary>
        public void SetAck(bool b)
        {
            if (ErrorType == IDValidation.VAL_NODATA || ErrorType == IDValidation.VAL_WARN)
            {
                ErrorAck = b;
                if (b)
                {
                    ClearError();
                }
            }
        }

        public String GetErrorText()
        {
            return ErrorText;
        }

        /// <summary>
        /// A hard error always counts, a warning counts until acknowledged, and no-data never
        /// counts.
        /// </summary>
        public bool IsError()
        {
            return ErrorType == IDValidation.VAL_ERR || (ErrorType == IDValidation.VAL_WARN && !ErrorAck);
        }

        /// <summary>
        /// Acknowledged warnings and no-data states report as valid, and the error-type attribute
        /// is sent from this value.
        /// </summary>
        public int GetErrorType()
        {
            if (ErrorAck)
            {
                if (ErrorType == IDValidation.VAL_NODATA
                    || ErrorType == IDValidation.VAL_WARN)
                {
                    return IDValidation.VAL_VALID;
                }
            }
            return ErrorType;
        }

        /// <summary>
        /// Resets every dynamic property to its unset value. If Visible was set and the field is
        /// present, the panel is flagged for rerender. VisualStyle then falls back to the first
        /// matched value-list item's style, if any.
        /// </summary>
        internal void ClearDynProp()
        {
            if (Visible != Glb.VAL_CLEAR && Parent.IsPresent(false))
            {
                Parent.Parent.set_RD(true);
            }

            DynText = false;
            Enabled = Glb.VAL_CLEAR;
            Visible = Glb.VAL_CLEAR;
            VisualStyle = Glb.VAL_CLEAR;
            Tooltip = "";
            BackColor = -2;
            ForeColor = -2;
            FontMod = "";
            Alignment = Glb.VAL_CLEAR;
            DynMask = "";
            Badge = "";
            if (ValueListIndexes.Length > 0)
            {
                VisualStyle = ValueListIndexes[0].VisIdx;
            }
        }
        /// <summary>
        /// Unlike SetNewValue, it never sets Modified. It marks the text attribute only when the
        /// cell is already modified and the text actually changes. LastValue takes the old Value
        /// object itself.
        /// </summary>
        internal void SetValue(IDVariant v)
        {
            String lastText = Text;
            LastValue = Value;
            Value = v;
            NotValidated = false;
            SearchValueList();
            Text = v.stringValue();
            if (Modified && !Text.Equals(lastText))
            {
                RD3Change(Glb.RD3_ATT_TXT);
            }
        }

        /// <summary>
        /// An equal value returns early, leaving Text and the modified flags as they were. Any
        /// other value replaces Text with the value's string form and sets both modified flags.
        /// </summary>
        internal bool SetNewValue(IDVariant v)
        {
            LastValue = Value;
            NotValidated = false;
            if (Value.Equals(v))
            {
                return Modified;
            }
            String lastText = Text;
            Value = v;
            SearchValueList();
            Text = v.stringValue();
            if (!Text.Equals(lastText))
            {
                RD3Change(Glb.RD3_ATT_TXT);
            }
            Modified = true;
            LastModified = true;
            return Modified;
        }

        /// <summary>
        /// Splits the value's string at the first character of the field's QBE separator and
        /// collects each value-list item equal to any part, in value-list order. Example: separator
        /// ; and value A;B match items A and B. VisualStyle takes the style of the last match whose
        /// VisIdx is not -1, and stays unchanged when nothing matches. Returns whether any item
        /// matched.
        /// </summary>
        internal bool SearchValueList()
        {
            ValueListIndexes = new PVLItem[0];
            System.Collections.ArrayList alist = new System.Collections.ArrayList();
            System.Collections.IEnumerator e = Parent.ValueList.GetEnumerator();
            String Body = Value.stringValue();
            String[] bodyS = Body.Split(new char[] { Parent.GetQBESep()[0] });

            PVLItem I;
            int i;

            while (e.MoveNext())
            {
                I = (PVLItem) e.Current;
                for (i = 0; i < bodyS.Length; i++)
                {
                    if (I.Value.Equals(new IDVariant(bodyS[i])))
                    {
                        alist.Add(I);
                        if (I.VisIdx != -1)
                        {
                            VisualStyle = I.VisIdx;
                        }
                    }
                }
            }
            if (alist.Count > 0)
            {
                ValueListIndexes = new PVLItem[alist.Count];
                for (int j = 0; j < alist.Count; j++)
                {
                    ValueListIndexes[j] = (PVLItem) alist[j];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Joins the matched item names with the form's ComboNameSep; items X and Y with a comma
        /// give X,Y, and no match gives an empty string.
        /// </summary>
        public String GetComboName()
        {
            String s = "";
            System.Collections.IEnumerator e = ValueListIndexes.GetEnumerator();
            while (e.MoveNext())
            {
                PVLItem I = (PVLItem) e.Current;
                s += ((s.Length > 0) ? Parent.Parent.MainFrm.ComboNameSep : "") + I.Name;
            }
            return s;
        }

        /// <summary>
        /// Sets key and display text directly, without validation or modified flags. LastValue
        /// moves only when the key differs, and Text always takes vName.
        /// </summary>
        internal void SetAutoLookupValues(IDVariant vKey, IDVariant vName)
        {
            if (vKey == null || !vKey.Equals(Value))
            {
                LastValue = Value;
                Value = new IDVariant(vKey);
            }
            Text = vName.stringValue();
        }

        /// <summary>
        /// Validates the text, which also sets LastValue. If the value did not change, it returns
        /// the current Modified. Otherwise LastValue is set to the old object and Text becomes the
        /// value's string form rather than vText.
        /// </summary>
        internal bool SetNewAutoLookupValue(String vText)
        {
            IDVariant OldValue = Value;
            NotValidated = false;
            Validate(vText);
            if (Value.Equals(OldValue))
            {
                return Modified;
            }
            LastValue = OldValue;
            Text = Value.stringValue();
            Modified = true;
            LastModified = true;
            return Modified;
        }

        /// <summary>
        /// Returns the characters of sText at the position where Token appears in sMask. It returns
        /// empty if the mask lacks the token, the text is too short, or the text still shows the
        /// token letters there. Example: mask hh:nn and text 14:30 give 14 for hh, but text hh:30
        /// gives empty.
        /// </summary>
        internal String GetToken(String sText, String sMask, String Token)
        {
            int idx = sMask.IndexOf(Token);
            if (idx == -1 || sText.Length < idx + Token.Length || sText.Substring(idx, Token.Length).Equals(Token))
            {
                return "";
            }
            return sText.Substring(idx, Token.Length);
        }

        internal bool IsEmptyValue()
        {
            if (CheckEmpty || Text.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the attribute for each dynamic property that differs from its Last copy, then
        /// copies all current values into the Last fields, so each change is marked once. A new
        /// dynamic mask also resends the text, because the text is formatted with DynMask.
        /// RDDynChanged is ORed, so it stays true until ResetRD.
        /// </summary>
        public void SaveDynProp()
        {
            RDDynChanged = RDDynChanged || WasDynChanged();
            if (Visible != LastVisible)
            {
                RD3Change(Glb.RD3_DEF_VIS);
            }
            if (Enabled != LastEnabled)
            {
                RD3Change(Glb.RD3_ATT_ENA);
            }
            if (VisualStyle != LastVisualStyle)
            {
                RD3Change(Glb.RD3_ATT_STY);
            }
            if (!Tooltip.Equals(LastTooltip))
            {
                RD3Change(Glb.RD3_ATT_TIP);
            }
            if (BackColor != LastBackColor)
            {
                RD3Change(Glb.RD3_ATT_BKC);
            }
            if (ForeColor != LastForeColor)
            {
                RD3Change(Glb.RD3_ATT_FRC);
            }
            if (!DynMask.Equals(LastMask))
            {
                RD3Change(Glb.RD3_ATT_MSK);
                RD3Change(Glb.RD3_ATT_TXT);
            }
            if (!FontMod.Equals(LastFontMod))
            {
                RD3Change(Glb.RD3_ATT_FTM);
            }
            if (Alignment != LastAlignment)
            {
                RD3Change(Glb.RD3_ATT_ALN);
            }
            if (!Badge.Equals(LastBadge))
            {
                RD3Change(Glb.RD3_ATT_BDG);
            }
            LastEnabled = Enabled;
            LastVisible = Visible;
            LastVisualStyle = VisualStyle;
            LastTooltip = Tooltip;
            LastBackColor = BackColor;
            LastForeColor = ForeColor;
            LastMask = DynMask;
            LastAlignment = Alignment;
            LastFontMod = FontMod;
            LastBadge = Badge;
        }

        private bool WasDynChanged()
        {
            if (LastVisualStyle != VisualStyle ||
                LastEnabled != Enabled ||
                LastVisible != Visible ||
                !LastTooltip.Equals(Tooltip) ||
                LastBackColor != BackColor ||
                LastForeColor != ForeColor ||
                !LastMask.Equals(DynMask) ||
                LastAlignment != Alignment ||
                !LastFontMod.Equals(FontMod) ||
                !LastBadge.Equals(Badge))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the per-render flags, but not the property bits in RD3PropChg.
        /// </summary>
        public void ResetRD()
        {
            RDField = false;
            RDDynChanged = false;
            LastModified = false;
        }

        /// <summary>
        /// Joins with colons the name from GetRD3Name, the row number, the field index, the panel's
        /// FrIndex and the form index. The row number is the first query's attached record number
        /// plus Index, using 1 when that number is 0 or in QBE status. Example: record 5, Index 2,
        /// field 3, panel 1, form 0 give name:7:3:1:0.
        /// </summary>
        public String GetRD3Ident()
        {
            int recNr = Parent.Parent.bQueries(0).GetAttRecNumber();
            if (recNr == 0 || Parent.Parent.Status() == Glb.PS_QBE)
            {
                recNr = 1;
            }

            return GetRD3Name() + ":"
                   + (recNr + Index) + ":"
                   + Parent.Index + ":"
                   + Parent.Parent.FrIndex + ":"
                   + Parent.Parent.Parent.FormIdx;
        }
        internal String GetRD3Name()
        {
            return IDRenderDifferences.RD3_PAR_VAL;
        }

        internal void RD3Change(int idx)
        {
            RD3Change(idx, true);
        }
        /// <summary>
        /// Passing false clears one bit but still sets RD3Changed, so the next render still adds a
        /// change node for this cell.
        /// </summary>
        internal void RD3Change(int idx, bool value)
        {
            RD3PropChg[idx] = value;
            RD3Changed = true;
        }
        /// <summary>
        /// Clears only the summary flag; the per-property bits stay set and go out with the next
        /// marked change or full tree.
        /// </summary>
        internal void RD3ResetChange()
        {
            RD3Changed = false;
        }
        internal bool GetRD3Changed(int idx)
        {
            return RD3PropChg[idx];
        }

        /// <summary>
        /// Writes this cell under pnode. A full tree adds a node named by GetRD3Name with every
        /// property. An incremental pass adds a chg node only when something was marked and writes
        /// just the marked properties. All marks are then cleared, and the return says whether any
        /// were set before the call.
        /// </summary>
        internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
        {
            // For value-source fields, the query bound to this field is looked up once and cached
            // on the field.
            if ((Parent.Flags & Glb.FLD_VALUESOURCE) != 0)
            {
                if (Parent.QueryValueSource == null)
                {
                    for (int i = 0; i < Parent.Parent.UQueries(); i++)
                    {
                        if (Parent.Parent.bQueries(i).FieldIndex == Parent.Index)
                        {
                            Parent.QueryValueSource = Parent.Parent.bQueries(i);
                            break;
                        }
                    }
                }
                // In incremental passes, an enabled cell resends its value list when Index equals
                // the panel's AttR or when GetValueSource, called here without a node, returns
                // true.
                if (!fulltree && Parent.IsEnabled(Index) && Parent.QueryValueSource != null
                    && (Index == Parent.Parent.AttR || Parent.QueryValueSource.GetValueSource(Parent.Parent.MainFrm, Index, new IDVariant(""), false, true, true, null)))
                {
                    RD3Change(Glb.RD3_ATT_VLS);
                }
                if (fulltree && !Parent.IsEnabled(Index) && Parent.QueryValueSource != null && Parent.QueryValueSource.LastPreparedQueryIndex == 0)
                {
                    Parent.QueryValueSource.LastPreparedQueryIndex = -1;
                }
            }
            XMLNode vnode = null;
            if (fulltree)
            {
                vnode = pnode.AddNewElement(GetRD3Name());
            }
            // vnode stays null only in an incremental pass with nothing marked.
            if (vnode == null && RD3Changed)
            {
                vnode = pnode.AddNewElement("chg");
            }
            if (vnode != null)
            {
                vnode.SetAttribute(IDRenderDifferences.RD3_ATT_ID, GetRD3Ident());
            }
            bool old = RD3Changed;
            if (fulltree || RD3Changed)
            {
                // In a full tree all 16 indexes are tried, and SetRD3Property skips those still at
                // their unset value.
                for (int i = 0; i < RD3PropChg.Length; i++)
                {
                    if ((RD3PropChg[i] || fulltree))
                    {
                        SetRD3Property(i, vnode, fulltree);
                    }
                }
                RD3Changed = false;
                RD3PropChg.SetAll(false);
            }

            // A new custom element renders once as a full tree under the cell node. After that it
            // renders under the cell node in full trees and under pnode in incremental passes.
            if (iCustomElement != null)
            {
                if (iCustomElement.RD3NewObj)
                {
                    iCustomElement.RD3RenderDifferences(vnode, true);
                    iCustomElement.RD3NewObj = false;
                }
                else
                {
                    XMLNode vnode2 = fulltree ? vnode : pnode;
                    iCustomElement.RD3RenderDifferences(vnode2, fulltree);
                }
            }

            return old;
        }

        /// <summary>
        /// Writes the attribute for one property index onto t. nodef is true in full trees, where
        /// properties still unset are skipped. Incremental passes write them anyway, so an emptied
        /// tooltip or cleared state goes out as well.
        /// </summary>
        private void SetRD3Property(int idx, XMLNode t, bool nodef)
	    {
		    switch (idx)
		    {
		    case Glb.RD3_ATT_TXT:
                String s = Text;
                PBlobCache bc = null;
			    if (Parent.DataType == Glb.TYP_BLOB)
			    {
                    if (Uploading)
                    {
                        t.SetAttribute(IDRenderDifferences.RD3_ATT_MIME, IDRenderDifferences.RD3_MIME_UPL);
                        // Size label: under 1024 bytes the byte count, under 1024*1024 whole
                        // kilobytes, otherwise whole megabytes by integer division; 3000000 gives
                        // 2 MB.
                        if (Parent.MaxUploadSize < 1024)
                        {
                            s = Parent.MaxUploadSize + " byte";
                        }
                        else if (Parent.MaxUploadSize < 1024 * 1024)
                        {
                            s = (Parent.MaxUploadSize / 1024) + " KB";
                        }
                        else
                        {
                            s = (Parent.MaxUploadSize / (1024 * 1024)) + " MB";
                        }
                        // The size is placed into a text constant fetched from RTCObj, with the
                        // default text given in the call.
                        s = IDL.FormatMessage(Parent.Parent.MainFrm.RTCObj.GetConst("BAA77E7E-38E7-44C5-A3DD-243896EA653E", new IDVariant("Scegli un documento da caricare (max dim. |1):"), true), new IDVariant(s), null, null, null, null, null).stringValue();
                    }
                    else
                    {
                        // A non-null Value is read as an integer key into the first query's blob
                        // cache.
                        if (!IDL.IsNull(Value))
                        {
                            bc = Parent.Parent.bQueries(0).GetBlobData(Parent.Index, Value.intValue());
                        }

                        // Blobs of 16 bytes or less render the same as a missing blob, with the
                        // empty MIME marker and no text.
                        if (bc != null && bc.Size > 16)
                        {
                            // The frame index is padded to two digits. For a form inside another
                            // form or box, it is prefixed with form_, the form index and a colon,
                            // so FrIndex 7 in form 3 gives form_3:07 followed by the blob number.
                            String urlFrStr = Parent.Parent.FrIndex.ToString();
                            if (urlFrStr.Length < 2)
                            {
                                urlFrStr = "0" + urlFrStr;
                            }
                            String urlBlobNum = "";
                            if ((Parent.Parent.Parent.ParentSuf != null) || (Parent.Parent.Parent.ParentBox != null))
                            {
                                urlBlobNum = "form_" + Parent.Parent.Parent.FormIdx + ":";
                            }
                            urlBlobNum += urlFrStr + bc.BlobNum;

                            t.SetAttribute(IDRenderDifferences.RD3_ATT_URL, Parent.Parent.MainFrm.UrlForEnc(Glb.ITEM_BLOB, urlBlobNum));
                            t.SetAttribute(IDRenderDifferences.RD3_ATT_MIME_TYPE, bc.MimeType);
                            if (bc.ToDownload)
                            {
                                // The length checks keep Substring from running past short MIME
                                // types.
                                if (bc.MimeType.Length > 3 && bc.MimeType.Substring(0, 4).Equals("text"))
                                {
                                    t.SetAttribute(IDRenderDifferences.RD3_ATT_MIME, IDRenderDifferences.RD3_MIME_TEXT);
                                    Parent.Parent.bQueries(0).WriteTextBlob(bc.BlobNum, null);
                                    s = bc.FileName;
                                }
                                else
                                {
                                    if (bc.FileName.Length == 0)
                                    {
                                        Parent.Parent.bQueries(0).SaveBlobFile(bc.BlobNum, Parent.Parent.MainFrm);
                                    }

                                    if (bc.MimeType.Length > 4 && bc.MimeType.Substring(0, 5).Equals("image"))
                                    {
                                        t.SetAttribute(IDRenderDifferences.RD3_ATT_MIME, IDRenderDifferences.RD3_MIME_IMG);
                                        s = bc.FileName;
                                    }
                                    else
                                    {
                                        t.SetAttribute(IDRenderDifferences.RD3_ATT_MIME, bc.MimeType);
                                        s = bc.FileName;
                                    }
                                }
                            }
                            else
                            {
                                // A blob not marked for download shows its size, for example 5000
                                // bytes as 4 KB, inside a prompt with an icon.
                                t.SetAttribute(IDRenderDifferences.RD3_ATT_MIME, IDRenderDifferences.RD3_MIME_SIZ);
                                s = "";
                                if (bc.Size < 1024)
                                {
                                    s = bc.Size + " byte";
                                }
                                else if (bc.Size < 1024 * 1024)
                                {
                                    s = (bc.Size / 1024) + " KB";
                                }
                                else
                                {
                                    s = (bc.Size / (1024 * 1024)) + " MB";
                                }
                                s = IDL.FormatMessage(Parent.Parent.MainFrm.RTCObj.GetConst("B1AC743E-369F-4F50-A80C-F0ABE2850DDF", new IDVariant("Click per aprire il documento (|1)"), true), new IDVariant(s), null, null, null, null, null).stringValue();
                                s = "<img style=\"border:none\" src=\"images/blob.gif\" alt=\"\"> " + s;
                            }
                        }
                        else
                        {
                            t.SetAttribute(IDRenderDifferences.RD3_ATT_MIME, IDRenderDifferences.RD3_MIME_EMP);
                            s = "";
                        }
                    }
			    }
			    else
			    {
				    // Non-blob fields start from Text.
				    int idxVisStyle = VisualStyle == -1 ? Parent.VisualStyle : VisualStyle;
				    bool isOldIE = Parent.Parent.MainFrm.BrowserInfo(false) == 1 && Parent.Parent.MainFrm.BrowserInfo(true) < 10 || Parent.Parent.MainFrm.BrowserInfo(false) == 3 && Parent.Parent.MainFrm.BrowserInfo(true) < 6;
				    // In QBE status, an empty combo cell with a value list sends the RD3_TXT_ALL
				    // marker instead of text, unless isOldIE holds.
				    if (Parent.Parent.Status() == Glb.PS_QBE && s.Length == 0 && !isOldIE && Parent.ValueList != null
						    && Parent.ValueList.Count > 0 && Parent.Parent.VS.ControlType(idxVisStyle) == Glb.VISCTRL_COMBO)
				    {
					    t.SetAttribute(IDRenderDifferences.RD3_ATT_TXT, IDRenderDifferences.RD3_TXT_ALL);
						    return;
				    }
				    if (s.Length == 0)
				    {
					    if (nodef) {
						    return;
                        }
                    }
				    bool valueListText = false;
				    // Value-list and value-source fields send the raw value, except multi-criteria
				    // fields in QBE status. Floating values get a decimal comma when the form does
				    // not use the decimal dot, so 2.5 becomes 2,5.
				    if ((Parent.Flags & Glb.FLD_VALUESOURCE) != 0 || (Parent.ValueList != null && Parent.ValueList.Count > 0))
				    {
					    if (Parent.Parent.Status() != Glb.PS_QBE || !Parent.iMultiCriteria) {	
						    s = Value.ToString();
						    if (!Parent.Parent.MainFrm.UseDecimalDot() && (Value.Type == IDVariant.FLOAT || Value.Type == IDVariant.DOUBLE))
							    s = s.Replace('.', ',');
						    valueListText = true;
					    }
				    }
				    // Password styles hide any non-empty text as eight asterisks. Other styles
				    // format through GetClientMask, choosing the dynamic mask, then the field
				    // mask, then the style mask; flS is true only for the style mask. The = mask
				    // and memo editors keep Text as it is.
				    if (!valueListText)
				    {
					    int viewStyle = VisualStyle == -1 ? Parent.VisualStyle : VisualStyle;
				        bool pswfl = (Parent.Parent.VS.Flags(viewStyle) & Glb.FL_VIS_PASSWORD) != 0;
					    if (pswfl)
					    {
						    if (s.Length > 0)
						    {
							    s = "********";
						    }
					    }
					    else
					    {
						    String mask = Parent.Parent.VS.Mask(viewStyle);
						    bool flS = true;
						    if (!DynMask.Equals(""))
						    {
							    mask = DynMask;
							    flS = false;
						    }
						    else if (!Parent.Mask.Equals(""))
						    {
							    mask = Parent.Mask;
							    flS = false;
						    }

						    if (!mask.Equals("=") && Parent.EditorType != Glb.EDT_MEMO)
						    {
							    IDVariant vret = new IDVariant();
							    IDVariant vmask = new IDVariant();
							    IDVariant styleV = new IDVariant();
							    Parent.GetClientMask(vret, vmask, Value, mask, Text, styleV, DynText, flS);
							    s = vret.stringValue();
						    }
						    if (Parent.Parent.MainFrm != null)
						    {
							    int browserClass = Parent.Parent.MainFrm.BrowserClass;
							    // This browser class gets bare newlines in place of CR LF pairs.
							    if (browserClass == Glb.BRWCLS_FIREFOX || browserClass == Glb.BRWCLS_FIREFOX)
							    {
								    s = s.Replace("\r\n", "\n");
							    }
						    }
					    }
				    }
			    }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_TXT, s);
			    return;
		    case Glb.RD3_ATT_ERR:
			    if (ErrorText.Length == 0)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_ERR, ErrorText);
			    return;
		    case Glb.RD3_ATT_ETY:
			    // Uses GetErrorType, so an acknowledged warning is sent as valid.
			    if (GetErrorType() == IDValidation.VAL_VALID)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_ETY, "" + GetErrorType());
			    return;
		    case Glb.RD3_ATT_ENA:
			    if (Enabled == Glb.VAL_CLEAR)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_ENA, "" + Enabled);
			    return;
		    case Glb.RD3_DEF_VIS:
			    if (Visible == Glb.VAL_CLEAR)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_VIS, "" + Visible);
			    return;
		    case Glb.RD3_ATT_STY:
			    if (VisualStyle == Glb.VAL_CLEAR)
			    {
				    if (nodef) {
					    return;
                    }
                }
                // A set VisualStyle is translated through VisualStyleList.GetTrueIdx before being
                // sent.
                t.SetAttribute(IDRenderDifferences.RD3_ATT_STY, "" + (VisualStyle == Glb.VAL_CLEAR ? VisualStyle : Parent.Parent.MainFrm.VisualStyleList.GetTrueIdx(VisualStyle)));
			    return;
		    case Glb.RD3_ATT_TIP:
			    if (Tooltip.Length == 0)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_TIP, Tooltip);
			    return;
		    // Same row number rule as GetRD3Ident.
		    case Glb.RD3_ATT_IDX:
			    {
				    int recNr = Parent.Parent.bQueries(0).GetAttRecNumber();
				    if (recNr == 0 || Parent.Parent.Status() == Glb.PS_QBE)
				    {
					    recNr = 1;
                    }

                    t.SetAttribute(IDRenderDifferences.RD3_ATT_IDX, "" + (recNr + Index));
				    return;
			    }
		    // Row status is sent only from the field at index 0, so each row gets it once. It is 1
		    // for a row in error, or 3 if also inserted, then 2 for a modified row, or 4 if also
		    // inserted, else 0. A row counts as in error only when CanAddErrMsg allows a warning
		    // for it. The inserted state is checked only outside update status.
		    case Glb.RD3_ATT_RSE:
			    if (Parent.Index != 0)
				    return;
			    bool isRowErrComplete = Parent.Parent.IsRowInError(Index) ? Parent.Parent.CanAddErrMsg(Index, IDValidation.VAL_WARN) : false;
			    bool isRowModified = false;
			    bool isRowInserted = false;
			    if (!isRowErrComplete)
			    {
				    if (Parent.Parent.Status() == Glb.PS_UPDATE)
			    	{
					    isRowModified = Parent.Parent.IsRowModified(Index);
				    }
				    else
				    {
					    IDDocument rowDocUF = Parent.Parent.GetDocument(Index);
					    if (rowDocUF != null)
					    {
						    isRowModified = rowDocUF.IsModified();
                        }
                    }
			    }
			    if (Parent.Parent.Status() != Glb.PS_UPDATE)
			    {
				    IDDocument rowDocDB = Parent.Parent.GetDocument(Index);
				    if (rowDocDB != null)
				    {
					    isRowInserted = rowDocDB.Inserted();
                    }
                }
                int rse = 0;
			    if (isRowErrComplete)
			    {
				    rse = isRowInserted ? 3 : 1;
			    }
			    else if (isRowModified)
			    {
				    rse = isRowInserted ? 4 : 2;
                }

                t.SetAttribute(IDRenderDifferences.RD3_ATT_RSE, "" + rse);

                // Only in full trees, and only for collection-backed panels with multiple
                // selection enabled, the row's selection state is queued as a separate event with
                // its absolute row number.
                IDCollection colD = Parent.Parent.Queries[0].IDColl;
                if (nodef && colD != null && colD.UIMode() && Parent.Parent.EnableMultipleSel() && (Parent.Parent.Flags & Glb.UF_MULTIPLE_SELECT) != 0)
                {
                    IDDocument rowDoc = Parent.Parent.GetDocument(Index);
                    if (rowDoc != null)
                    {
                        RD3Event ev = Parent.Parent.MainFrm.RD3AddEvent(Glb.RD3_EVT_MULSEL, Parent.Parent.GetRD3Ident());
					    ev.SetAttribute(IDRenderDifferences.RD3_ATT_ROW, "" + (Parent.Parent.Queries[0].GetAttRecNumber() + Index));
					    ev.SetAttribute(IDRenderDifferences.RD3_ATT_VALUE, rowDoc.Selected() ? "1" : "0");
					    ev.CanSendInFulltree = true;
                    }
                }
                return;
		    // The list kind is a lookup rowset, overridden by the value-source flag. In an
		    // incremental pass, a field with neither takes a query bound to it as a list value,
		    // cached only for this call and cleared after use. With no kind found, full trees skip
		    // the node, while incremental passes write one with type 0.
		    case Glb.RD3_ATT_VLS:
                int vlstyp = 0;
                if (LkeRS != null)
                {
                    vlstyp = IDRenderDifferences.RD3_VALLIST_LKE;
                }
                if ((Parent.Flags & Glb.FLD_VALUESOURCE) != 0)
                {
                    vlstyp = IDRenderDifferences.RD3_VALLIST_VALUESRC;
                }
                if (vlstyp == 0 && !nodef)
                {
                    for (int i = 0; i < Parent.Parent.UQueries(); i++)
                    {
                        if (Parent.Parent.bQueries(i).FieldIndex == Parent.Index)
                        {
                            Parent.QueryValueSource = Parent.Parent.bQueries(i);
                            vlstyp = IDRenderDifferences.RD3_VALLIST_LISTVALUE;
                            break;
                        }
                    }
                }
                if (vlstyp == 0)
                {
                    if (nodef) {
                        return;
                    }
                }

                XMLNode nvlsNode = t.AddNewElement(IDRenderDifferences.RD3_PAR_VLS);
                nvlsNode.SetAttribute(IDRenderDifferences.RD3_ATT_TYP, "" + vlstyp);
                switch (vlstyp)
                {
                    case IDRenderDifferences.RD3_VALLIST_LKE:
                        Parent.Parent.bQueries(Parent.IdxPanel).GetLKEValues(Parent.Parent.MainFrm, Parent.CanActivate(Index), this, nvlsNode);
                        break;
                    case IDRenderDifferences.RD3_VALLIST_VALUESRC:
                        Parent.QueryValueSource.GetValueSource(Parent.Parent.MainFrm, Index, Value, Glb.ClassDT(Parent.DataType) == Glb.DATA_CLASS_STR, Parent.IsEnabled(Index), false, nvlsNode);
                        break;
                    case IDRenderDifferences.RD3_VALLIST_LISTVALUE:
                        Parent.QueryValueSource.GetValueSource(Parent.Parent.MainFrm, Index, Value, Glb.ClassDT(Parent.DataType) == Glb.DATA_CLASS_STR, false, false, nvlsNode);
                        Parent.QueryValueSource = null;
                        break;
                }
                return;
		    case Glb.RD3_ATT_BKC:
			    if (BackColor == -2)
			    {
				    if (nodef) {
					    return;
                    }
                }
                // Unset colours are sent as an empty string and set ones through GetWebColor.
                t.SetAttribute(IDRenderDifferences.RD3_ATT_BKC, BackColor == -2 ? "" : Glb.GetWebColor(BackColor));
			    return;
		    case Glb.RD3_ATT_FRC:
			    if (ForeColor == -2)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_FRC, ForeColor == -2 ? "" : Glb.GetWebColor(ForeColor));
			    return;
		    case Glb.RD3_ATT_MSK:
			    if (DynMask.Length == 0)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_MSK, DynMask);
			    return;
		    case Glb.RD3_ATT_FTM:
			    if (FontMod.Length == 0)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_FTM, FontMod);
			    return;
		    case Glb.RD3_ATT_ALN:
			    if (Alignment == Glb.VAL_CLEAR)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_ALN, "" + Alignment);
			    return;
		    case Glb.RD3_ATT_BDG:
			    if (Badge.Length == 0)
			    {
				    if (nodef) {
					    return;
                    }
                }
                t.SetAttribute(IDRenderDifferences.RD3_ATT_BDG, Badge);
			    return;
            }
        }
    }
}
