/*
 * Gives the panel per-field access to badges, style class names, lookup row limits and aggregate
 * settings. It also turns an encoded list filter string into filters on the master fields behind a
 * lookup field. When the list fills, it loads more rows, and it tracks which fields are shown in
 * the list and whether the list is fluid. RD3ListQBE and RD3ClearAllListQBE both wrap their work
 * in PanelCommand(2) and PanelCommand(4), with iUseListQBE held at 0 only while PanelCommand(2)
 * runs. RD3ListQBE also calls PanelCommand(4) before rethrowing an exception.
 */
using System;
using System.Collections;
using System.Resources;
using System.Web.SessionState;
using System.Security.Cryptography;

namespace com.obrivia.ids
{
	public sealed partial class IDPanel: WebFrame
	{
        public string Badge(int FldIdx)
        {
            // The field-level badge is used when no row is being validated or when the field
            // belongs to no query (IdxPanel -1).
            if (ValidatingRow == -1 || Fields[FldIdx].IdxPanel == -1)
                return Fields[FldIdx].iBadge;

            // The badge is read from the validating row's value; a null or empty one falls back to
            // the field-level badge.
            string b = Fields[FldIdx].bValues(ValidatingRow).LastBadge;
            if (b == null || b.Length == 0)
                b = Fields[FldIdx].iBadge;
            return b;
        }

        public void set_Badge(int FldIdx, String NewBadge)
        {
            Fields[FldIdx].SetBadge(NewBadge);
        }

        public String FldClassName(int FldIdx)
        {
            return Fields[FldIdx].ClassName();
        }

        public void set_FldClassName(int FldIdx, String NewClass)
        {
            Fields[FldIdx].set_ClassName(NewClass);
        }

        public String GrpClassName(int GrpIdx)
        {
            return Groups[GrpIdx].ClassName();
        }

        public void set_GrpClassName(int GrpIdx, String NewClass)
        {
            Groups[GrpIdx].set_ClassName(NewClass);
        }

        public IDVariant MaxLKERows(int FldIdx)
        {
            return new IDVariant(Fields[FldIdx].maxLKERows);
        }

        public void set_MaxLKERows(int FldIdx, IDVariant newVal)
        {
            Fields[FldIdx].maxLKERows = newVal.intValue();
        }


		public int     FieldAggregateFunction( int FldIdx )
		{
			return Fields[FldIdx].AggregateFunction;
		}
		public void    set_FieldAggregateFunction( int FldIdx , int Funct )
		{
			Fields[FldIdx].AggregateFunction = Funct;
		}

        /// <summary>
        /// Links FieldSumIdx to a source field, so that UpdateAggregateFields fills it with that
        /// source's aggregate.
        /// </summary>
        public void SetSumField( int FieldSumIdx, int FieldMQIdx )
        {
            Fields[FieldSumIdx].AggregateOfField = FieldMQIdx;
        }

        private void UpdateAggregateFields()
        {
            // Only fields with AggregateOfField of 0 or more are written. Each gets the aggregate
            // of its source field, computed with its own AggregateFunction, as text.
            for (int i = 0; i < Fields.Length; i++)
            {
                PField F = Fields[i];
                if (F.AggregateOfField >= 0)
                    set_FieldText(F.Index, GetFieldAggregate(F.AggregateOfField, F.AggregateFunction).stringValue());
            }
        }

        public void RD3ListQBE(int fieldIndex, string newQBE)
        {
            if (iStatus != 2 || !UseListQBEEnabled())
                return;

            // The current mode is saved and zeroed so that PanelCommand(2) runs with iUseListQBE
            // at 0, then restored right after.
            int sourceType = iUseListQBE;

            //Open QBE Mode
            iUseListQBE = 0;
            PanelCommand(2);
            iUseListQBE = sourceType;

            // A field on a lookup query with lookup parameters has its filter spread over the
            // master fields of those parameters. Any other field gets newQBE as its own filter.
            if (Fields[fieldIndex].IdxPanel > 0
                && Queries[Fields[fieldIndex].IdxPanel].LKEParams != null)
            {
                try
                {
                    PField lookupField = Fields[fieldIndex];
                    System.Collections.IEnumerator myEnum = Queries[lookupField.IdxPanel].LKEParams.GetEnumerator();
                    while (myEnum.MoveNext())
                    {
                        PLookupParam param = (PLookupParam)myEnum.Current;
                        PField mstField = Fields[param.FldIdx];

                        string gMstNewQBE = "";
                        int start = 0;
                        // Collects every value tagged with this master field's identifier followed
                        // by "#". Each value ends at the next "||fld" or "@#@", whichever comes
                        // first, or at the end of the string. Example: ident "F1" and newQBE
                        // "F1#abc||fldF1#def" give "abc" (from 3, length 3), then "def" (from 14
                        // to the end), joined by the field's QBE separator. Empty values are
                        // skipped, and with no match the filter is set to "".
                        while (newQBE.IndexOf(mstField.GetRD3Ident() + "#", start) > -1)
                        {
                            string param1 = "";
                            int iPos = newQBE.IndexOf(mstField.GetRD3Ident() + "#", start);
                            int iOffs = mstField.GetRD3Ident().Length + 1;

                            int iIndFld = newQBE.IndexOf("||fld", iPos);
                            int iIndDH = newQBE.IndexOf("@#@", iPos);
                            if (iIndFld == -1 && iIndDH == -1)
                                param1 = newQBE.Substring(iPos + iOffs);
                            else if (iIndFld == -1)
                                param1 = newQBE.Substring(iPos + iOffs, iIndDH - iPos - iOffs);
                            else if (iIndDH == -1)
                                param1 = newQBE.Substring(iPos + iOffs, iIndFld - iPos - iOffs);
                            else if (iIndFld < iIndDH)
                                param1 = newQBE.Substring(iPos + iOffs, iIndFld - iPos - iOffs);
                            else if (iIndDH < iIndFld)
                                param1 = newQBE.Substring(iPos + iOffs, iIndDH - iPos - iOffs);

                            if (param1.Length > 0)
                            {
                                gMstNewQBE += (gMstNewQBE.Length == 0 ? "" : mstField.GetQBESep()) + param1;
                            }
                            // Scanning resumes just past the matched tag, so the next IndexOf
                            // finds the following occurrence.
                            start = iPos + iOffs;
                        }


                        set_QBEFilter(param.FldIdx, gMstNewQBE);

                        // Only the copy pushed into lookup values gets a space after each ";". The
                        // filter itself was already set with the plain separator.
                        if (mstField.GetQBESep().Equals(";"))
                            gMstNewQBE = gMstNewQBE.Replace(";", "; ");

                        //AttR, Update LookupQBe
                        for (int i = 1; i < Queries.Length; i++)
                        {
                            bool presentInThisQuery = false;
                            // Query 0 is skipped. For every other query whose lookup parameters
                            // use this master field, the first of its fields visible in row AttR
                            // gets the joined values, and then that query's lookup is refreshed.
                            foreach (PLookupParam runParam in Queries[i].LookupParams)
                            {
                                if (runParam.MstField == mstField)
                                    presentInThisQuery = true;
                            }
                            if (presentInThisQuery)
                            {
                                foreach (PField runField in Fields)
                                {
                                    if (runField.IdxPanel == i && runField.IsVisible(AttR, false) == true)
                                    {
                                        runField.bValues(AttR).Value = new IDVariant(gMstNewQBE);
                                        Queries[i].UpdateLookup(-1, MainFrm);
                                        break;
                                    }
                                }
                            }

                        }
                    }

                }
                catch (Exception e)
                {
                    // Leaves QBE mode before the exception propagates, so the panel does not stay
                    // in it after a failure.
                    PanelCommand(4);
                    throw e;
                }
            }
            else
                set_QBEFilter(fieldIndex, newQBE);

            //close QBE Mode
            PanelCommand(4);

		}


        public void RD3ClearAllListQBE()
        {
            if (iStatus != 2 || !UseListQBEEnabled())
                return;

            int sourceType = iUseListQBE;

            //Open QBE Mode
            iUseListQBE = 0;
            PanelCommand(2);
            iUseListQBE = sourceType;

            // PanelCommand(32) runs between entering and leaving QBE mode. Afterwards every field
            // with flag bit 65536 gets RD3Change(77).
            PanelCommand(32);

            //close QBE Mode
            PanelCommand(4);

            for (int i = 0; i < UFields(); i++)
                if ((bFields(i).Flags & 65536) != 0)
                    bFields(i).RD3Change(77);
        }



        private void LoadMoreRows()
		{
			if (Queries[0] == null)
				return;
			if (Status() == 3)
				return;	// No all-master-details loading during a search
			if ( LoadingPolicy() == 0 )
				return;	// No more loads after the initial.

            // For a document-based main query in status 2, nothing loads when the collection, or
            // otherwise the document, reports modifications.
            if (Status() == 2 && Queries[0].IsDO)
            {
                bool modified = false;
                if (Queries[0].IDColl != null)
                    modified = Queries[0].IDColl.IsModified();
                else
                {
                    com.obrivia.doc.IDDocument doc = GetDocument();
                    if (doc != null)
                        modified = doc.IsModified();
                }
                if (modified)
                    return; // No all rows loading for dirty documents (they would be rendered in the next wrong order, retrieved modified and the new from database)
            }

            // The row limit comes from the collection when the panel is document-based and has
            // one, otherwise from the query.
            int maxRows = IsDO() && Queries[0].IDColl != null ? Queries[0].IDColl.MaxRows : Queries[0].MaxRows;
			if ( maxRows > 0 )
			{
                // More rows exist when the collection reports more elements, or, without
                // documents, when the last fetch filled the limit exactly.
                if (IsDO() ? Queries[0].IDColl != null && Queries[0].IDColl.HasMoreElements
                           : Queries[0].RecordCount() == maxRows)
				{
					// The first page size is kept in MaxRowsOrg, so each load grows the limit by
					// that amount. Example: 50 becomes 100, then 150. The new limit is always
					// written to Queries[0].MaxRows before the refresh.
					if ( MaxRowsOrg == 0 )
						MaxRowsOrg = maxRows;
					Queries[0].MaxRows = maxRows + MaxRowsOrg;
					RefreshQuery(MainFrm);
				}
			}
		}

        public bool HasListVisibilityControl()
        {
            for (int i = 0; i < Fields.Length; i++)
            {
                // A field counts only when flag bits 131072 and 65536 and visual flag 4096 are all
                // set.
                if ((Fields[i].Flags & 131072) != 0 && (Fields[i].Flags & 65536) > 0 &&
                     Fields[i].VisualFlag(4096))
                    return true;
            }
            return false;
        }

        internal void RD3FldChangedShowList(PField fld, bool showInList)
        {
            // Acts only when visual flag 4096 is set and flag 8192 differs from the requested
            // state, so a repeated request does nothing. It records a request name, marks the list
            // layout changed, flags the field as user-changed and fires the event with final set
            // to false.
            if (fld.VisualFlag(8192) != showInList && fld.VisualFlag(4096))
            {
                MainFrm.DTTObj.SetRequestName("Change List Layout", "Panel " + GetDTTCaption() + " changed list layout", 30);
                RD3ChangeListVis = true;
                fld.set_VisualFlag(8192, showInList);
                fld.UserChangedField = true;
                FireOnFieldListVisibilityChanged(fld.Index, showInList, false);
            }
        }


        public void FireOnFieldListVisibilityChanged(int fld, bool newValue, bool final)
        {
            // The trace message needs MainFrm, but the event always reaches Parent.
            if (MainFrm != null)
                MainFrm.DTTObj.AddMsg(3, iGuid, 199, "IDPanel.FireOnFieldListVisibilityChanged", "Panel " + GetDTTCaption() + ": Fire OnFieldListVisibilityChanged Event");

            Parent.OnFieldListVisibilityChanged(this, new IDVariant(fld), new IDVariant(newValue), new IDVariant(final));        
        }

        public bool IsFluidPanel()
        {
            return FluidPanel;
        }

        public void set_FluidList(bool NewValue)
        {
            if (MainFrm.BrowserInfo() == 1) // no support for netscape
                NewValue = false;
                       
            // RD3Change(57) is sent only when the value actually changes. Enabling or disabling
            // also sets dynamic rows to 30 whenever DynamicRows is still 0.
            if (FluidPanel != NewValue)
            {
                FluidPanel = NewValue;                
                RD3Change(57);
                if (DynamicRows == 0)
                    SetDynRows(30, false);
            }
        }


        public bool FluidList()
        {
            return FluidPanel;
        }


        /// <summary>
        /// Groups a field with its index, a two-slot tab order, a list width, a visibility string
        /// and a handled marker.
        /// </summary>
        private class XMLFld
        {
            public PField Fld;
            public int FldIdx;
            public int[] TabOrd = new int[2];
            public int ListWidth;
            public String Visible;
            public bool Handled;
        }

    }
}
