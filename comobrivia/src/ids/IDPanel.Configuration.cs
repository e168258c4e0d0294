/*
 * Manages an IDPanel's state for each request and its user-adjustable layout. RD3StartRequest
 * clears a set of request flags, code run during the request sets them, and RD3EndRequest acts on
 * them in a fixed order: revalidation, selection and list-visibility events, a first update of a
 * panel that was hidden, auto-save, and clearing the fields' last values. Simple setters record
 * each change through RD3Change under a numeric property id. Other methods handle client events
 * for row selection, resizing, clicks, multiselection and column reorder or resize, and keep the
 * visible field values in step with the query's records. PanelConfiguration writes the layout to
 * XML, and set_PanelConfiguration reads the same attribute names back, validating the document
 * before it applies groups, fields, tab orders, fixed columns, sorting and widths.
 */
using System;
using System.Collections;
using System.Data;

namespace com.obrivia.ids 
{
	/// <Summary>
	/// IDPanel
	/// </Summary>
	public sealed partial class IDPanel: WebFrame
		{
        // Clean Memory State
        internal override void RD3StartRequest()
			{
			// Each flag here is read in RD3EndRequest or elsewhere during the request, so
			// resetting them at the start keeps a flag left over from an earlier request from
			// triggering revalidation, events or an auto-save again.
			RD3Validate = false;
			RD3ChangeSel = false;
			RD3ChangeListVis = false;
			NeedAutoSave = false;
			InfoPriority = 0;
			SendPositions = false;
			ForceSendPosition = false;
			} // RD3StartRequest

		/// <summary>
		/// RD3ChangeRow also calls this before it switches rows, so pending work is done against
		/// the row that was current until then.
		/// </summary>
		internal override void RD3EndRequest()
			{
			if (RD3Validate && IMDB != null)
				{
				// ReValidate runs a second time only when the first pass returns true, but Again
				// is not reassigned, so the table's modified mark depends on the first result
				// alone.
				bool Again = ReValidate();
				if (Again)
					ReValidate();
				if (Again)
					IMDB.TblSetModified(MstTblIndex, 1);
				else
					IMDB.TblResetModified(MstTblIndex, 1);
				// Property slot 23 or a pending send pushes row AttR back into the in-memory data,
				// and RD3SendChange is cleared so the push does not repeat next request.
				if (RD3PropChg[23] || RD3SendChange)
					Queries[0].UpdateIMDB(AttR, true, true, true);
				RD3SendChange = false;
				}

			if (RD3ChangeSel)
				{
				// The event gets row -1 and a fresh WasAdded variant set to 0; its value after the
				// call is not read here.
				IDVariant WasAdded=new IDVariant(0);
				FireOnChangeSelection(-1, false, true, true, WasAdded);
				}

			if (RD3ChangeListVis)
				FireOnFieldListVisibilityChanged(-1, false, true);

			// A panel marked WasHidden gets its first UpdatePanel only when shown. With flag bit
			// 256 set, an invisible, collapsed or unexposed panel keeps waiting; without that bit
			// the update runs at once.
			if (WasHidden)
				{
				bool Hide = false;
				if ((Flags & 256) != 0)
					if (!Visible || Collapsed || !Exposed())
						Hide = true;
				if (!Hide)
					{
					MainFrm.DTTObj.AddMsg(3, iGuid, 72, "IDPanel.UpdatePanel", "Panel " + GetDTTCaption() + ": update performed for the first time (the panel was either invisible, collapsed or not exposed)");
					// Forza il riempimento delle dipendenze e
					// la chiamata di SetStatus(...).
					UpdatePanel(MainFrm);
					// Cleared only after UpdatePanel has run, so a panel that is still hidden is
					// checked again at the end of each later request.
					WasHidden = false;
					}
				}

			if (NeedAutoSave)
				{
				// AutoSaveSamFl is true only while UpdateRecords runs and is reset right after,
				// together with NeedAutoSave.
				AutoSaveSamFl = true;
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(3, iGuid, 165, "IDPanel.SetStatus", "Panel " + GetDTTCaption() + ": Auto Saving");
				UpdateRecords(MainFrm, true);
				AutoSaveSamFl = false;
				NeedAutoSave = false;
				}

			// Clear dirty flags on fields
			for (int i = 0; i < Fields.Length; i++)
				Fields[i].ClearLastValue();

			// These three are cleared again so that a call made early by RD3ChangeRow does not
			// repeat the same work when RD3EndRequest runs again later in the request.
			RD3Validate=false;
			RD3ChangeSel = false;
			RD3ChangeListVis = false;
			}

		internal void RD3ChangeRow(int row, int absrow)
			{
			// Pending end-of-request work is flushed first, and the parent's upload state is reset
			// only when the row index actually changes.
			RD3EndRequest();
			if (this.AttR != row)
				Parent.ResetUpload();
			this.AttR = row;

			if (IsShowingGrouping() && GroupRoot != null)
				{
				// With grouping shown, pos = absrow - row; for example row 2 and absrow 10 give
				// pos 8. If pos is 0 or less, say row 5 and absrow 3 (pos -2), AttR becomes 5 - 2
				// - 1 = 2 and pos is set to 1.
				int pos = absrow - row;
				if (pos <= 0)
					{
					this.AttR = row + pos - 1;
					pos = 1;
					}
				set_ActualPosition(pos);
				RD3Change(31, false);
				RD3Change(23, false);
				}

			// The tutor message shows AttR + 1, the 1-based row, while the test item records AttR
			// as it stands.
			MainFrm.DTTObj.SetRequestName("Row Selection", "Panel"+GetDTTCaption()+" SelRow due to Cursor change", 30);
			MainFrm.DTTObj.AddTestItem(iGuid, 30, "Panel "+GetDTTCaption()+" row selected", "", this.AttR);
			// Tutor Message per selezione riga
			MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona la riga " + (this.AttR + 1) + " del pannello " + GetDTTCaption());
			// The newly selected row is pushed into the in-memory data last, after any grouping
			// adjustment of AttR.
			Queries[0].UpdateIMDB(this.AttR, true, true, true);
			}

		public bool ShowTool()
			{
			return ShowToolbar;
			}

		/// <summary>
		/// Each setter in this group stores its value and calls RD3Change with its own id: 29
		/// toolbar, 30 status bar, 28 QBE tip, 37 right click, 41 command blocking, 42 column
		/// reorder and 43 column resize.
		/// </summary>
		public void set_ShowTool(bool sht)
			{
			this.ShowToolbar = sht;
			RD3Change(29);
			}

		public bool ShowStatus()
			{
			return ShowStatusbar;
			}

		public void set_ShowStatus(bool shs)
			{
			this.ShowStatusbar = shs;
			RD3Change(30);
			}

		public string QbeTip()
			{
			return QBETip;
			}

		public void set_QbeTip(string tip)
			{
			// Both QBETip and QBETipText get the same tip, but QbeTip() returns only QBETip.
			this.QBETip=tip;
			this.QBETipText = tip;
			RD3Change(28);
			}

		public bool ActivateRightClk()
			{
			return ActivateRightClick;
			}

		public void set_ActivateRightClk(bool clk)
			{
			this.ActivateRightClick = clk;
			RD3Change(37);
			}

		public void SetCommandBlocking(int cmd, bool blk)
		{
			// cmd is used as a bit mask: true ORs its bits into BlockingCommands and false clears
			// them. For example, BlockingCommands 5 (binary 101) with cmd 4 and blk false becomes
			// 1.
			if (blk)
				BlockingCommands |= cmd;
			else
				BlockingCommands &= ~cmd;

			RD3Change(41);
		}

		public bool CanReorderColumn()
		{
			return ReorderColumn;
		}

		public void set_CanReorderColumn(bool val)
		{
			this.ReorderColumn = val;
			RD3Change(42);
		}

		public bool CanResizeColumn()
		{
			return ResizeColumn;
		}

		public void set_CanResizeColumn(bool val)
		{
			this.ResizeColumn = val;
			RD3Change(43);
		}

		/// <summary>
		/// Dispatches on t. Any other value, including "listwidth" on a panel that is not fluid,
		/// goes to the base class, which is the only place h is used.
		/// </summary>
		internal override void RD3Resize(int w, int h, string t)
			{
			if (t == "top")
				{
				this.ListTop = w;
				CalcLayout();
				return;
				}

			if (t == "height")
			{
				// If the new layout changes NumRows, the list is rescrolled in place. An Uploading
				// flag found on the current row before ScrollRecBy is set again after it, but only
				// when AttR is within the new NumRows and CalcLayout left it unchanged; with
				// several uploading fields, the last one wins.
				int oldAttR = AttR;
				// Fluid panels keep the height in DesignListHeight, others in ListHeight.
				if (IsFluidPanel())
					DesignListHeight = w;
				else
					this.ListHeight = w;
				int oldNumRows = NumRows;
				CalcLayout();
				if (oldNumRows != NumRows)
				{
					PField uploadField = null;
					if (AttR >= 0 && AttR < NumRows && AttR==oldAttR)
						for (int fi=0; fi < Fields.Length; fi++)
							if (Fields[fi].bValues(AttR).Uploading)
								uploadField = Fields[fi];
					ScrollRecBy(0, MainFrm);
					if (uploadField != null)
						uploadField.bValues(AttR).Uploading = true;
				}
				return;
			}

			if (t == "listwidth" && IsFluidPanel())
			{
				this.ListWidth = w;
				return;
			}

			if (t == "dynrows")
				{
				UpdateDynRows(w);
				return;
				}

			base.RD3Resize(w, h, t);
			}

		// Disattivazione dei lookup
		void RD3ClearLookups()
			{
			// Every visible row is scanned, and values of fields with IdxPanel above 0 and
			// non-empty text get RD3Change(0); empty values and fields with IdxPanel 0 or less are
			// skipped.
			for (int i = 0; i < NumRows; i++)
				{
				for (int j = 0; j < Fields.Length; j++)
					{
					if (Fields[j].IdxPanel > 0 && Fields[j].Values[i].Text.Length > 0)
						Fields[j].Values[i].RD3Change(0);
					}
				}
			}

		internal void OnValueChange(int row, int colidx, IDVariant NewValue)
			{
			// Nothing happens when RD3ListCache is null or row lies outside it; row is an absolute
			// 0-based record index.
			if (RD3ListCache!=null && row>=0 && row<RD3ListCache.Count)
				{
				// pos is the 0-based index of the first visible record, for example
				// GetAttRecNumber 11 and NumRows 10 give pos 10, so rows 10 to 19 are visible and
				// row 15 maps to Values[5].
				int pos=Queries[0].GetAttRecNumber()-1;
				if (row>=pos && row<pos+NumRows)
					{
					for (int fi=0; fi<Fields.Length; fi++)
						{
						// RSIdx is one higher than colidx, and only the first field that matches
						// is updated.
						if (Fields[fi].RSIdx-1==colidx)
							{
							// SetValue runs only when the value differs, but RD3Change(0) is
							// raised either way.
							if (!Fields[fi].Values[row-pos].Value.Equals(NewValue))
								Fields[fi].Values[row-pos].SetValue(NewValue);
							Fields[fi].Values[row-pos].RD3Change(0);
							return;
							}
						}
					return;
					}
				// A row outside the visible window only has its entries in both RD3 caches set to
				// false.
				RD3ListCache.Set(row, false);
				RD3FormCache.Set(row, false);
				}
			}

		public void SetDataSource(ref DataSet ds)
			{
			// Order matters: the data is bound, dynamic rows are sized to the record count, status
			// 2 is set, the list scrolls to the first record, and only then are the RD3 caches
			// reset.
			Queries[0].SetDataSource(ref ds);
			UpdateDynRows(Queries[0].RecordCount());
			set_Status(2);
			ScrollRecTo(0, MainFrm);
			ResetRD3Cache();
			}

		// Undo a Row
		public void UndoRow(int row)
			{
			// The visible index is row - recNumber, without the -1 that OnValueChange applies to
			// GetAttRecNumber.
			int recNumber = Queries[0].GetAttRecNumber();
			for (int i = 0; i < Fields.Length; i++)
				{
				// Fields with RSIdx -1 are skipped. A row at or beyond the record set's count
				// reverts to an empty IDVariant, otherwise to the record set's value for RSIdx.
				if (Fields[i].RSIdx != -1)
					{
					IDVariant value;
					if (row >= Queries[0].RS.RecordCount())
						value = new IDVariant();
					else
						value = Queries[0].RS.Get(Fields[i].RSIdx);
					// The value is rewritten and marked changed only when it differs, but its
					// error is cleared in every case.
					if (!Fields[i].Values[row-recNumber].Value.Equals(value))
						{
						Fields[i].Values[row-recNumber].SetValue(value);
						Fields[i].Values[row-recNumber].RD3Change(0);
						}
					Fields[i].Values[row-recNumber].ClearError();
					}
				}
			SetRDRowSel(row-1, true);
			}

		//
		// Position della Recordlist
		//
		public int GetAbsoluteRowPosition()
			{
			// ActualPosition is 1-based and the result 0-based; with LookupRows present the
			// position is mapped through it, so ActualPosition 3 with LookupRows[2] = 17 gives 16.
			if (Queries[0].LookupRows != null)
				return Queries[0].LookupRows[ActualPosition() - 1] - 1;
			else
				return ActualPosition() - 1;
			}

		// Genera il messaggio multiple selection
		void RD3SendMultiselection()
			{
			int selSum1=0;
			int selSum2=0;
			for (int i=0; i<SelectedRows.Length; i++)
				{
				if (SelectedRows[i])
					selSum1++;
				else
					selSum2++;
				}

			// select is true when selected rows are at least as many as unselected ones.
			bool select=selSum1<selSum2 ? false : true;
			RD3Event evn = MainFrm.RD3AddEvent("mulsel", GetRD3Ident());
			evn.CanSendInFulltree = true;
			// A first event for row -1 carries "0" when select is true and "2" otherwise; then
			// each row whose state equals select gets its own event with a 1-based row number. For
			// example, 3 selected of 10 gives select false, value "2", then seven events with "0".
			evn.SetAttribute("row", "-1");
			evn.SetAttribute("value", select ? "0" : "2");
			for (int i=0; i<SelectedRows.Length; i++)
				{
				if (SelectedRows[i]==select)
					{
					evn = MainFrm.RD3AddEvent("mulsel", GetRD3Ident());
					evn.CanSendInFulltree = true;
					evn.SetAttribute("row", (i+1).ToString());
					evn.SetAttribute("value", SelectedRows[i] ? "1" : "0");
					}
				}
			RD3Sendmulti=false;
			}

		// click del mouse
		// returns TRUE if web server has processed the event
		internal override bool RD3RawClick(int btn, int x, int y, int xb, int yb, bool dbl, XMLNode node)
			{
			// par4 and par5 go through int.Parse, so a missing or non-numeric value throws before
			// any handler runs.
			int row = int.Parse(node.GetAttribute("par4"));
			int wlRow = int.Parse(node.GetAttribute("par5"));
			IDVariant Processed=new IDVariant();

			if (MainFrm != null)
				{
				string what = (dbl == true ? "OnMouseDoubleClick" : "OnMouseClick");
				MainFrm.DTTObj.SetRequestName(what, "Panel"+GetDTTCaption()+" "+what, 10);
				MainFrm.DTTObj.AddMsg(3, iGuid, 205, "IDPanel."+what, "Panel " + GetDTTCaption() + ": firing event " + what);
				}

			if (dbl == true)
				Parent.OnMouseDoubleClick(this, new IDVariant(btn), new IDVariant(x), new IDVariant(y), new IDVariant(xb), new IDVariant(yb), new IDVariant(row), new IDVariant(wlRow), Processed);
			else
				Parent.OnMouseClick(this, new IDVariant(btn), new IDVariant(x), new IDVariant(y), new IDVariant(xb), new IDVariant(yb), new IDVariant(row), new IDVariant(wlRow), Processed);

			// The result is whatever Processed.isTrue() reports after the parent's handler has had
			// the chance to set it.
			return Processed.isTrue();
			}

		// reordinamento colonne
		internal void RD3ReorderColumn(string sourceid, string targetid)
			{
			// The tab order arrays are set up before MoveField when advanced tab order is off, and
			// nothing happens, not even the event, unless both ids match a field.
			if (!IsAdvTabOrderEnabled())
				InitTabOrder();
			PField sourceField = null;
			PField targetField = null;
			for(int i=0;i<Fields.Length;i++)
				{
				if(Fields[i].GetRD3Ident().Equals(sourceid))
					sourceField = Fields[i];
				if(Fields[i].GetRD3Ident().Equals(targetid))
					targetField = Fields[i];
				}
			if(sourceField!=null && targetField!=null)
				{
				// oldPos and newPos are 1-based positions in list tab order (index 0).
				int oldPos = GetFieldIdxTabOrder(sourceField.Index,0)+1;
				MoveField(sourceField.Index, targetField.Index, 0);
				int newPos = GetFieldIdxTabOrder(sourceField.Index, 0)+1;
				// The fixed-column count follows the move: leaving the fixed block shrinks it by
				// one but not below 1, and entering it grows it but not beyond Fields.Length - 1.
				// For example, iFixedCols 2 with a column moved from position 1 to 4 becomes 1.
				if(FixedCols()!=0)
					{
					if(oldPos <= iFixedCols && newPos > iFixedCols)
						{
						iFixedCols = iFixedCols > 1 ? iFixedCols-1 : iFixedCols;
						}
					else if(oldPos > iFixedCols && newPos <= iFixedCols)
						{
						iFixedCols = iFixedCols < (Fields.Length - 1) ? iFixedCols+1 : iFixedCols;
						}
					}
				if (MainFrm != null)
					{
					MainFrm.DTTObj.SetRequestName("Column Reorder", "Column Reorder", 30);
					MainFrm.DTTObj.AddMsg(3, iGuid, 120, "IDPanel.OnReorderColum", "Panel " + GetDTTCaption() + ": Fire OnReorderColum Event");
					}
				Parent.OnReorderColum(this, new IDVariant(sourceField.Index), new IDVariant(targetField.Index));
				}
			}

		// ridimensionamento colonne
		internal void RD3ResizeColumn(int fieldidx, int newwidth)
			{
			// The width after set_ObjRect is compared with the old one, so the event fires, with
			// the old width, only on a real change; UserChangedField is set regardless.
			int oldWidth = Fields[fieldidx].ListWidth;
			set_ObjRect(2,fieldidx,2,0,newwidth);
			Fields[fieldidx].UserChangedField=true;
			if (oldWidth != Fields[fieldidx].ListWidth)
				{
				if (MainFrm != null)
					{
					MainFrm.DTTObj.SetRequestName("Column Resize", "Column Resize", 30);
					MainFrm.DTTObj.AddMsg(3, iGuid, 121, "IDPanel.OnResizeColumn", "Panel " + GetDTTCaption() + ": Fire OnResizeColumn Event");
					}
				Parent.OnResizeColum(this,new IDVariant(fieldidx),new IDVariant(oldWidth));
				}
			}

        public string PanelConfiguration()
        {
            // The attribute names written here are the ones set_PanelConfiguration reads back.
            XMLDoc xmldoc = new XMLDoc();
            XMLNode panelnode = xmldoc.AddNewElement("panel");
            panelnode.SetAttribute("code", Code);
            panelnode.SetAttribute("fcols", iFixedCols.ToString());
            panelnode.SetAttribute("width", this.Parent.Frames[FrIndex].Width.ToString());
            panelnode.SetAttribute("lwidth", this.ListWidth.ToString());
            string XMLSC = "";
            // Each sort entry is the field index, prefixed with "-" when SortMode is not 1. Index
            // 0 cannot carry a sign, so it is written as int.MinValue; for example, field 3 in
            // mode 1 then field 0 in another mode gives "3,-2147483648".
            foreach (PField SField in SortingList)
            {
                if (XMLSC.Length > 0) XMLSC += ",";
                if (SField.Index == 0 && SField.SortMode != 1)
                    XMLSC += int.MinValue;
                else
                    XMLSC += (SField.SortMode != 1 ? "-" : "") + SField.Index;
            }
            panelnode.SetAttribute("sort", XMLSC);

            for (int gr = 0; gr < Groups.Length; gr++)
            {
                PGroup pg = Groups[gr];
                // Only collapsible groups are written, keyed by their guid.
                if (pg.Collapsible)
                {
                    XMLNode pgroup = panelnode.AddNewElement("group");
                    pgroup.SetAttribute("guid", pg.iGuid);
                    pgroup.SetAttribute("clp", (pg.Collapsed) ? "1" : "0");
                }
            }
            // The first field is always written and later ones only with flag bit 131072 or
            // 262144. Without advanced tab order, ftab and ltab both take a running counter over
            // written fields, so the saved order is their array order.
            int ti = 0;
            bool ff = true;
            for (int fi = 0; fi < Fields.Length; fi++)
            {
                if (ff || (Fields[fi].Flags & 131072) != 0 || (Fields[fi].Flags & 262144) != 0)
                {
                    PField cf = Fields[fi];
                    XMLNode cfld = panelnode.AddNewElement("field");
                    cfld.SetAttribute("code", cf.Code);
                    cfld.SetAttribute("idxpan", cf.IdxPanel.ToString());
                    cfld.SetAttribute("lw", cf.ListWidth.ToString());
                    cfld.SetAttribute("vis", ((cf.Flags & 2) == 0) ? "0":"1");
                    if (IsAdvTabOrderEnabled())
                    {
                    	cfld.SetAttribute("ftab", GetFieldIdxTabOrder(cf.Index, 1).ToString());
                    	cfld.SetAttribute("ltab", GetFieldIdxTabOrder(cf.Index, 0).ToString());
                    }
                    else
                    {
                    	cfld.SetAttribute("ftab", ti.ToString());
                    	cfld.SetAttribute("ltab", ti.ToString());
                    	ti++;
                    }
                    
                    cfld.SetAttribute("fil", cf.VisualFlag(4096)?"1":"0");
                    cfld.SetAttribute("sil", cf.VisualFlag(8192)?"1":"0");
                }
                ff = false;
            }
            return xmldoc.SaveToString();
        }

        public bool set_PanelConfiguration(string xmlconfiguration)
        {
            try{
                // Every failure logs a message and returns false. Settings applied before a later
                // failure, such as group collapse or visual flags, stay applied.
                if (xmlconfiguration == null || xmlconfiguration.Length == 0)
                {
                    MainFrm.DTTObj.AddMsg(1, iGuid, 170, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Parameter null or empty");
                    return false;
                }
                XMLDoc docStructure = new XMLDoc();
                docStructure.LoadFromString(xmlconfiguration);
                if (!docStructure.HasNextNode())
                {
                    MainFrm.DTTObj.AddMsg(1, iGuid, 200, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Empty XML document");
                    return false;
                }
                XMLNode xmlpanelnode = docStructure.GetNextNode();
                // A leading node named "xml" is skipped; the root must then be "panel" and its
                // code must match this panel's Code, ignoring case.
                if (xmlpanelnode != null && string.Compare(xmlpanelnode.Name(), "xml", true) == 0)
                    xmlpanelnode = (docStructure.HasNextNode()) ? docStructure.GetNextNode() : null;
                if (xmlpanelnode == null || string.Compare(xmlpanelnode.Name(), "panel", true) != 0)
                {
                    MainFrm.DTTObj.AddMsg(1, iGuid, 200, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Missing Root node");
                    return false;
                }
                string xmlpanelcode = xmlpanelnode.GetAttribute("code");
                if (xmlpanelcode == null || string.Compare(xmlpanelcode, this.Code, true) != 0)
                {
                    if (xmlpanelcode == null)
                        MainFrm.DTTObj.AddMsg(1, iGuid, 180, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Missing CODE node");
                    else
                        MainFrm.DTTObj.AddMsg(1, iGuid, 180, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: " +
                                          "The given configuration is not for this panel (my code is " + this.Code + ", the xml panel's code is " + xmlpanelcode + ")");
                    return false;
                }
                // Child names are matched case-sensitively, and a group guid with no match is
                // ignored.
                ArrayList xmlflds = new ArrayList();
                while (xmlpanelnode.HasNextNode())
                {
                    XMLNode ch = xmlpanelnode.GetNextNode();
                    if (string.Compare(ch.Name(), "group") == 0)
                    {
                        string xmlgroupid = ch.GetAttribute("guid");
                        for (int gr = 0; gr < Groups.Length; gr++)
                        {
                            PGroup pg = Groups[gr];
                            if (pg.iGuid == xmlgroupid)
                            {
                                pg.Collapsed = ch.GetAttribute("clp") == "1";
                                break;
                            }
                        }
                    }
                    if (string.Compare(ch.Name(), "field") == 0)
                    {
                        string xmlfieldcode = ch.GetAttribute("code");
                        string xmlfieldpanel = ch.GetAttribute("idxpan");
                        // An empty idxpan becomes -999 for the lookup, and a value int.Parse
                        // rejects ends in the outer catch.
                        int fldidx = this.FindField(xmlfieldcode, xmlfieldpanel.Length > 0 ? Int32.Parse(xmlfieldpanel) : -999);
                        if (fldidx != -1)
                        {
                            try
                            {
                                // sil and fil are applied at once, while width, visibility and
                                // both tab positions are kept in XMLFld for the ordering pass; a
                                // non-integer lw, ltab or ftab aborts the whole call.
                                XMLFld xf = new XMLFld();
                                xmlflds.Add(xf);
                                xf.Fld = this.Fields[fldidx];            // il field esiste nel pannello
                                xf.FldIdx = fldidx;                      // memorizza l'index del field
                                xf.ListWidth = int.Parse(ch.GetAttribute("lw"));
                                xf.TabOrd[0] = int.Parse(ch.GetAttribute("ltab"));
                                xf.TabOrd[1] = int.Parse(ch.GetAttribute("ftab"));
                                xf.Visible = ch.GetAttribute("vis");
                                if (!"".Equals(ch.GetAttribute("sil")))
                                	xf.Fld.set_VisualFlag(8192, "1".Equals(ch.GetAttribute("sil")));
                                if (!"".Equals(ch.GetAttribute("fil")))
                                	xf.Fld.set_VisualFlag(4096, "1".Equals(ch.GetAttribute("fil")));
                                continue;
                            }
                            catch (Exception)
                            {
                                MainFrm.DTTObj.AddMsg(1, iGuid, 189, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: some of the Field " + xmlfieldcode + " attributes are not integer");
                                return false;
                            }
                        }
                        // An unknown field is logged and skipped rather than failing the call.
                        if (xmlfieldcode != null)
                            MainFrm.DTTObj.AddMsg(1, iGuid, 189, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: the Field " + xmlfieldcode + " does not exist anymore. Skipping field configuration...");
                    }
                }
                // A count mismatch is only a level-2 message; the fields that did match are still
                // applied.
                if (xmlflds.Count != Fields.Length)
                {
                    MainFrm.DTTObj.AddMsg(2, iGuid, 196, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: the panel has a different number of fields with respect to the given configuration (FieldCount = " + Fields.Length + ", XML FieldCount = " + xmlflds.Count + ")");
                }
                // Sistema i TabOrder
                if (xmlflds.Count > 0)
                {
                    // The loop runs once for list order (ListTabOrder) and once for form order
                    // (FormTabOrder). Each round takes the unhandled entry with the lowest saved
                    // position and moves its field to just after the one placed before it.
                    // Example: saved A=0, B=1, C=2 with current order C,A,B gives A first, then B
                    // after A, then C after B, ending as A,B,C.
                    if (!IsAdvTabOrderEnabled())
                        InitTabOrder();
                    // Usiamo un algoritmo di Insertion Sort
                    for (int tord = 0; tord <= 1; tord++) // TO=0 e TO=1
                    {
                        // resetta tutto l'Handled a false
                        if (tord == 1)
                            for (int ix = 0; ix < xmlflds.Count; ix++)
                                ((XMLFld)xmlflds[ix]).Handled = false;
                        int[] myTo = (tord == 0 ? this.ListTabOrder : this.FormTabOrder);
                        XMLFld xfBefore = null;
                        while (true)
                        {
                            // Cerca l'elemento corrente da sistemare (con TO minimo)
                            XMLFld xc = null;
                            for (int ix = 0; ix < xmlflds.Count; ix++)
                            {
                                XMLFld xf = (XMLFld)xmlflds[ix];
                                if (xf.Handled)     // "gia' fatto"
                                    continue;
                                if (xc == null || xf.TabOrd[tord] < xc.TabOrd[tord])    // se a TabO piu bassa -> selezionalo
                                    xc = xf;
                            }
                            if (xc == null)    // se non ci sono piu',  fine
                                break;
                            xc.Handled = true;  // contrassegna come gestito
                            if (xfBefore != null)   // aveva un "predecessore"
                            {
                                int cfi = GetFieldIdxTabOrder(xc.FldIdx, tord);
                                int pfi = GetFieldIdxTabOrder(xfBefore.FldIdx, tord);
                                // Shifta indietro
                                for (int i = 0; i < Fields.Length - 1; i++)
                                    if (i >= cfi)
                                        myTo[i] = myTo[i + 1];
                                myTo[Fields.Length - 1] = 0;  // fake
                                // Shifta in avanti
                                if (pfi > cfi)
                                    --pfi;
                                for (int i = Fields.Length - 1; i >= 0; --i)
                                    if (i >= pfi)
                                        myTo[i + 1] = myTo[i];
                                myTo[pfi + 1] = xc.FldIdx;
                            }
                            // Width and visibility are applied only in the list pass, and an empty
                            // vis attribute leaves visibility as it was.
                            if (tord == 0)
                            {
                                set_ObjRect(2, xc.Fld.Index, 2, 0, xc.ListWidth);
                                if (xc.Visible.Length > 0)
                                    SetFlags(2, xc.Fld.Index, (xc.Visible == "1" ? 2 : 0), 2);
                            }
                            xfBefore = xc;
                        }
                    }
                    // Each field other than the first lacking bits 131072 and 262144, the ones
                    // PanelConfiguration omits, is taken out of its place in both arrays; later
                    // entries move down one and it is written at Length - 2.
                    bool ff = true;
                    for (int fi = 0; fi < Fields.Length; fi++)
                    {
                        if (!ff && (Fields[fi].Flags & 131072) == 0 && (Fields[fi].Flags & 262144) == 0) 
                        {
                            int myToInt = -1;
                            for (int i = 0; i < ListTabOrder.Length; i++)
                            {
                                if (ListTabOrder[i] == fi)
                                	myToInt = ListTabOrder[i];
                                if (myToInt != -1 && i<(ListTabOrder.Length-1))
                                	ListTabOrder[i] = ListTabOrder[i+1];
                            }
                            ListTabOrder[ListTabOrder.Length-2] = myToInt;
                            myToInt = -1;
                            for (int i = 0; i < FormTabOrder.Length; i++)
                            {
                                if (FormTabOrder[i] == fi)
                                	myToInt = FormTabOrder[i];
                                if (myToInt != -1 && i<(FormTabOrder.Length-1))
                                	FormTabOrder[i] = FormTabOrder[i+1];
                            }
                            FormTabOrder[FormTabOrder.Length-2] = myToInt;
                        }
                        ff = false;
                    }
                    CalcLayout();
                }
                try
                {
                    // fcols is required: a value int.Parse rejects fails the call after the field
                    // layout has already been applied.
                    int tmpfix = int.Parse(xmlpanelnode.GetAttribute("fcols"));
                    iFixedCols = tmpfix;
                }
                catch(Exception)
                {
                    MainFrm.DTTObj.AddMsg(1, iGuid, 198, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Invalid format while reading FixedColumns property from configuration");
                    return false;
                }
                if(xmlpanelnode.HasAttribute("sort"))
                {
                    try
                    {
                        // When sort is present the list is cleared first, so an empty value leaves
                        // no sorting and EnableSorting is not called.
                        ResetSortList();
                        if (xmlpanelnode.GetAttribute("sort").Length > 0)
                        {
                            foreach (String SpColIndex in xmlpanelnode.GetAttribute("sort").Split(new char[] { ',' }))
                            {
                                int TmpSpColIndex = int.Parse(SpColIndex);
                                // int.MinValue maps to AddToSortList(0, false) and avoids
                                // Math.Abs, which throws an OverflowException for int.MinValue;
                                // otherwise "-3" gives (3, false) and "3" gives (3, true).
                                if (TmpSpColIndex == int.MinValue)
                                    AddToSortList(0,false);
                                else
                                    AddToSortList(System.Math.Abs(TmpSpColIndex), TmpSpColIndex >= 0);
                            }
                            EnableSorting();
                        }
                    }
                    catch(Exception)
                    {
                        MainFrm.DTTObj.AddMsg(1, iGuid, 198, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Invalid format while reading SortCriterias property from configuration");
                        return false;
                    }
                }
                // width and lwidth are optional, but either one fails the call when present and
                // not an integer.
                if(xmlpanelnode.HasAttribute("width"))
                {
                    try
                    {
                        set_ObjRect(-2, 0, 2, 0, int.Parse(xmlpanelnode.GetAttribute("width")));
                    }
                    catch(Exception)
                    {
                        MainFrm.DTTObj.AddMsg(1, iGuid, 198, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Invalid format while reading PanelWidth property from configuration");
                        return false;
                    }
                }
                if(xmlpanelnode.HasAttribute("lwidth"))
                {
                    try
                    {
                        this.ListWidth=int.Parse(xmlpanelnode.GetAttribute("lwidth"));
                    }
                    catch(Exception)
                    {
                        MainFrm.DTTObj.AddMsg(1, iGuid, 198, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Invalid format while reading ListWidth property from configuration");
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Any other exception, such as from LoadFromString or from parsing idxpan, is
                // logged here with its message.
                MainFrm.DTTObj.AddMsg(1, iGuid, 210, "name", "Panel " + GetDTTCaption() + ": SetPanelConfiguration: Generic error. Message = " + e.Message);
                return false;
            }
        }
    } // Panel
}
