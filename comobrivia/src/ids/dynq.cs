/*
 * Holds two serializable pieces of a web form runtime. ADynQuery takes SQL text with
 * ~~prefix.field~~ markers and turns each marker into a positional "?" with a matching parameter
 * entry. It refreshes the bound values either from a field of another report or from row 0 of an
 * in-memory database table, runs the query into a read-only cached row set, and can copy a result
 * row back into a table or build a key string from it. AFrame is a node of a binary layout tree
 * whose leaves hold a WebFrame. It sizes, renders and processes requests for that tree, and tracks
 * which properties changed so that only the differences are sent again as XML.
 */
using System;
using System.Collections;
using System.Text;

namespace com.obrivia.ids
{
    // DynQuery: represents a dynamic query made on a report
    [Serializable]
    public sealed class ADynQuery
    {
        /// <summary>
        /// After PrepareParam runs, every ~~name~~ marker in this text has been replaced by "?", so
        /// the text is ready to execute and a later scan finds no markers.
        /// </summary>
        internal String SQL;						// Query SQL
        /// <summary>
        /// Fields marked NonSerialized come back with their default value after deserialization, so
        /// ConnDB is null until SetQuery assigns it again.
        /// </summary>
        [NonSerialized]
        internal IDConnection ConnDB;					// Database to use for the query
        internal IDCachedRowSet RS;						// CachedRowSet object for the query
        /// <summary>
        /// Used as the query and parameter key in every DTTObj logging call that FindData makes.
        /// </summary>
        internal String iGuid;						// dynamic server generated id used for parameter and queries log
        /// <summary>
        /// Values bound to the "?" placeholders by position. UpdateParam clears the list and
        /// refills it from QueryParameters in marker order, but only when some value changed.
        /// </summary>
        internal ArrayList RSParam = new ArrayList();	// ArrayList of parameters to use
        /// <summary>
        /// Holds one PQueryParam per marker, in the order the markers appear in the SQL. Its order
        /// must match the "?" order, because RSParam is built from it by position.
        /// </summary>
        internal ArrayList QueryParameters = new ArrayList();// ArrayList of parameter description structures
        internal com.obrivia.idre.CReport ParentRep;					// Report parent of this query
        internal WebFrame Parent;						// WebFrame parent of this query
        /// <summary>
        /// The value -1 makes SelectRow a no-op. Any other value is the table whose fields receive
        /// a result row.
        /// </summary>
        internal int			IMDBTable = -1;					// For IMDB reports Table index
        public ADynQuery(WebFrame pParent)
        {
            // The row set is created here so that SetQuery can mark it read-only before any
            // execution.
            RS = new IDCachedRowSet();
            Parent = pParent;
        }

        // SetQuery: sets the query and param objects
        public void SetQuery(String SQLText, IDConnection CN, WebEntryPoint w)
        {
            SQL = SQLText;
            ConnDB = CN;
            RS.setReadOnly();
            // Only queries with no parent report are parsed here. When ParentRep is set,
            // UpdateParam does the parsing on every call. After the first pass no markers remain,
            // so the later passes add no parameters.
            if (ParentRep == null)
                PrepareParam(Parent.Parent.IMDB, w);
        }

        // PrepareParam: fins the parameters (uses ~~nn.mmm~~ notation)
        // and sets QueryParameters elements accordingly
        private void PrepareParam(IMDBObj IMDB, WebEntryPoint w)
        {
            int i = -1, j = -1, ParamName;
            String iPName;
            bool flFirst = true;
            // flFirst forces one pass. After that the loop goes on only while the last search
            // found both an opening and a closing "~~".
            while (flFirst || (i > -1 && j > -1))
            {
                flFirst = false;
                // The search starts one past the previous match. After a substitution, that
                // position holds the "?" that replaced the marker.
                i = SQL.IndexOf("~~", i + 1);			// First ~~
                // When no opening "~~" was found, i is -1, so this searches from 0. The check
                // below still stops the loop because i is negative.
                j = SQL.IndexOf("~~", i + 1);			// Closed ~~
                if (i >= 0 && j >= 0)
                {
                    // Takes the text between the two delimiters. For example, "A = ~~12.NAME~~"
                    // gives "12.NAME", and "A = ~~CUST.ID~~" gives "CUST.ID".
                    iPName = SQL.Substring(i + 2, j - (i + 2));
                    // Replaces the whole marker, delimiters included, with a positional
                    // placeholder. So "A = ~~12.NAME~~ AND B = 1" becomes "A = ? AND B = 1".
                    SQL = SQL.Substring(0, i) + "?" + SQL.Substring(j + 2);
                    PQueryParam p = new PQueryParam();
                    // The entry is added before any lookup. A name without a dot, or one whose
                    // table or field is not found, still takes a slot that matches its "?".
                    QueryParameters.Add(p);
                    // LastIndexOf splits at the last dot, so "A.B.C" has prefix "A.B" and field
                    // "C".
                    ParamName = iPName.LastIndexOf(".");
                    if (ParamName >= 0)
                    {
                        int IDNum = 0;
                        try
                        {
                            // A numeric prefix such as "12" selects a report by ID. A non-numeric
                            // prefix such as "CUST" throws, the exception is swallowed, and IDNum
                            // stays 0.
                            int iIDNum = Int32.Parse(iPName.Substring(0, ParamName));// iIDNum contains cobol ID of table storing value
                            IDNum = iIDNum;
                        }
                        catch (Exception) { }
                        // Only a positive number takes the report path. A prefix of 0, a negative
                        // prefix or a non-numeric prefix falls through to the in-memory table
                        // lookup by code.
                        if (IDNum > 0)
                        {
                            p.RepIdx = IDNum;
                            com.obrivia.idre.CReport rRep = (com.obrivia.idre.CReport)ParentRep.Parent.Parent.FindObjByID(p.RepIdx);
                            if (p.RepIdx > -1)
                                p.FldIdx = rRep.DSE.GetFldIdx(iPName.Substring(ParamName + 1));
                        }
                        else
                        {
                            // The prefix is treated as a table code in the in-memory database. The
                            // field is looked up only if the table was found.
                            p.TblIdx = IMDB.TblByCode(iPName.Substring(0, ParamName), w);
                            if (p.TblIdx > -1)
                                p.FldIdx = IMDB.FldByCode(p.TblIdx, (iPName.Substring(ParamName + 1)));
                        }
                    }
                    // Type information is filled in only once a field index was resolved, so
                    // unresolved parameters keep the PQueryParam defaults.
                    if (p.FldIdx > -1)
                    {
                        p.AttValue = new IDVariant();
                        // A report-bound parameter takes its starting value and its type, length
                        // and scale from the report's data source. A table-bound parameter takes
                        // only type, length and scale here; its value arrives on the first
                        // UpdateParam that sees the table as modified or is forced.
                        if (p.RepIdx > -1)
                        {
                            com.obrivia.idre.CReport rRep = (com.obrivia.idre.CReport)ParentRep.Parent.Parent.FindObjByID(p.RepIdx);
                            rRep.DSE.GetFieldValue(p.AttValue, p.FldIdx);
                            IDVariant DataType = new IDVariant();
                            IDVariant MaxLength = new IDVariant();
                            IDVariant vScale = new IDVariant();
                            rRep.DSE.GetFldParam(p.FldIdx, DataType, MaxLength, vScale);
                            p.DataType = DataType.intValue();
                            p.MaxLength = MaxLength.intValue();
                            p.vScale = vScale.intValue();
                        }
                        else
                        {
                            p.DataType = IMDB.GetFldDataType(p.TblIdx, p.FldIdx);
                            p.MaxLength = IMDB.GetFldMaxLength(p.TblIdx, p.FldIdx);
                            p.vScale = IMDB.GetFldScale(p.TblIdx, p.FldIdx);
                        }
                    }
                }
            }

        }

        // UpdateParam: updates the parameters if necessary
        public bool UpdateParam(WebEntryPoint w, bool ForceModified)
        {
            // The result starts as ForceModified, so a forced call reports a change and rebuilds
            // RSParam even if no value differs.
            bool flRet = ForceModified;
            if (ParentRep != null)
                PrepareParam(Parent.Parent.IMDB, w);
            IEnumerator Ie = QueryParameters.GetEnumerator();
            PQueryParam param;
            while (Ie.MoveNext())
            {
                param = (PQueryParam)Ie.Current;
                // Report-bound parameters are compared on every call against the current value of
                // the report field.
                if (param.RepIdx > -1 && param.FldIdx > -1)
                {
                    com.obrivia.idre.CReport rRep = (com.obrivia.idre.CReport)ParentRep.Parent.Parent.FindObjByID(param.RepIdx);
                    IDVariant NewValue = new IDVariant();
                    rRep.DSE.GetFieldValue(NewValue, param.FldIdx);
                    if (NewValue.CompareTo(param.AttValue) != 0)
                    {
                        // A difference counts only when at least one of the two values has a
                        // nonzero Type. When both have Type 0, the stored value is kept and no
                        // change is reported.
                        if (param.AttValue.Type != 0 || NewValue.Type != 0)
                        {
                            param.AttValue = NewValue;
                            flRet = true;
                        }
                    }
                }
                if (param.TblIdx > -1 && param.FldIdx > -1)
                {
                    // Table-bound parameters are checked only when row 0 of their table is flagged
                    // as modified, or when the caller forces it. Otherwise an edit in an
                    // unmodified table is not picked up.
                    if (Parent.Parent.IMDB.TblModified(param.TblIdx, 0) || ForceModified)
                    {
                        if (!Parent.Parent.IMDB.Value(param.TblIdx, param.FldIdx, 0).Equals(param.AttValue))
                        {
                            param.AttValue = Parent.Parent.IMDB.Value(param.TblIdx, param.FldIdx, 0);
                            flRet = true;
                        }
                    }
                }
            }
            // The list is emptied on every call. When nothing changed and nothing was forced,
            // RSParam is left empty and the method returns false.
            RSParam.Clear();
            if (flRet)
            {
                // Refills the bound values in QueryParameters order, which is the order of the "?"
                // placeholders in SQL.
                IEnumerator Im = QueryParameters.GetEnumerator();
                while (Im.MoveNext())
                {
                    param = (PQueryParam)Im.Current;
                    RSParam.Add(param.AttValue);
                }
            }
            return flRet;
        }


        // FindData: EXECUTE QUERY
        public bool FindData(WebEntryPoint w, String Name)
        {
            // The table substitution result is used for this execution only. The finally block
            // puts the stored text back, so each call starts again from the unsubstituted SQL.
            String OrgSQL = SQL;
            SQL = w.HandleTableSubst(SQL, 0);
            try
            {
                // Opens the connection on demand. An opening failure goes to the catch below and
                // makes the method return false.
                if (!ConnDB.IsOpen())
                    w.OpenConnection(ConnDB);
                w.DTTObj.AddQuery(iGuid, Name + " - Find data", Name + " find data", 1536, SQL);
                // A failure while logging parameters is swallowed on purpose, so the query still
                // runs.
                try
                {
                    int nParam = 1;
                    IEnumerator ie = RSParam.GetEnumerator();
                    while (ie.MoveNext())
                    {
                        IDVariant rs = (IDVariant)ie.Current;
                        w.DTTObj.AddParameter(iGuid, iGuid, "Param " + nParam++, rs);
                    }
                }
                catch (Exception) { }
                // Connection-level substitutions are applied on top of the table substitution just
                // before the command is set.
                RS.setCommand(ConnDB.ApplySubstitutions(SQL));
                // Binds RSParam by position, so the call relies on the last UpdateParam having
                // filled it to match the placeholders.
                RS.execute(RSParam, ConnDB);
                // Moves to the first row only when the result is not empty. An empty result leaves
                // the row set at EOF.
                if (!RS.EOF())
                    RS.MoveFirst();
                w.DTTObj.AddDBDataSource(RS, new StringBuilder(SQL));
                w.DTTObj.EndQuery(iGuid);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in opening, setting or executing is logged together with the SQL
                // that was actually used, and is reported as false instead of being thrown.
                w.DTTObj.AddMsg(1, "", 156, Name + " - Find data", Name + " - Error: " + ex.Message);
                w.DTTObj.AddParameter("", "", "SQL", new IDVariant(SQL));
                return false;
            }
            finally
            {
                // Runs on both success and failure, so a substituted SQL never replaces the stored
                // text with its markers already turned into "?".
                if (!SQL.Equals(OrgSQL))
                    SQL = OrgSQL;
            }
        }

        // SelectRow: popola un oggetto IMDB su di una riga della RS
        public void SelectRow(int nRow, IMDBObj IMDB, WebEntryPoint w)
        {
            // Does nothing for queries not linked to a table.
            if (IMDBTable == -1)
                return;
            int i;
            // All fields are first reset with changeType(0). If positioning or reading fails
            // below, the fields stay reset or are left partly filled.
            for (i = 0; i < IMDB.TblNumField(IMDBTable); i++)
                IMDB.Value(IMDBTable, i, 0).changeType(0);
            try
            {
                // Row set columns start at 1 and table fields start at 0, so field i receives
                // column i + 1. Column order must match field order.
                RS.absolute(nRow);
                for (i = 0; i < IMDB.TblNumField(IMDBTable); i++)
                    IMDB.set_Value(IMDBTable, i, 0, RS.Get(i + 1));
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Builds a row key for the current row by joining the string values of the columns, in
        /// column order and with no separator. With an empty PKColumns every column is used;
        /// otherwise only columns whose names are in the list. For example, two key columns holding
        /// 12 and AB give "12AB". Any exception ends the loop and returns the part built so far.
        /// </summary>
        internal String GetHashKey(ArrayList PKColumns)
        {
            StringBuilder ret = new StringBuilder();
            try
            {
                for (int i = 1; i <= RS.GetNumFields(); i++)
                {
                    if (PKColumns.Count == 0)
                        ret.Append(RS.Get(i).stringValue());
                    else if (PKColumns.Contains(RS.GetName(i)))
                            ret.Append(RS.Get(i).stringValue());
                }
            }
            catch (Exception) { }
            return ret.ToString();
        }
    }

    // AFrame: descrittore di un contenitore di contenuti (forms contengono frame)
    [Serializable]
    public sealed class AFrame
    {
        /// <summary>
        /// Decides how the two children are stacked. When true they sit one above the other and
        /// their heights add; when false they sit side by side and their widths add.
        /// </summary>
        public bool Vertical;					// Is this frame a vertical container ?
        public AFrame ChildFrame1;				// Children frames or null
        public AFrame ChildFrame2;				// Children frames or null
        public String Caption = "";		        // Caption if Vertical==false (must be == null);
        public String Description;				// Descrizione (magari x il principiante)
        public int Width;					    // Desidered Width
        public int Height;					    // Desidered Height
        /// <summary>
        /// Written at the end of Resize. Render uses it for the cell and table widths, and
        /// GetTotalSize uses it for leaf frames.
        /// </summary>
        public int FixedWidth;					// Viene settata al momento del Resize. 0 se non c'e` Frame figlio che limiti la sua dimensione
        public int FixedHeight;					// Viene settata al momento del Resize. 0 se non c'e` Frame figlio che limiti la sua dimensione
        public int OriginalHeight;				// Dimensione di progetto
        public int OriginalWidth;				// Dimensione di progetto
        public int MinWidth;			 			//Minima Ampiezza orizzontale
        public int MaxWidth; 						//Massima Ampiezza orizzontale
        public int MinHeight;						//Minima Ampiezza Verticale
        public int MaxHeight;						//Massima Ampiezza Verticale
        public double FormFactor;				//Rapporto di forma
        public WebForm Parent;						//WebForm
        public WebFrame Content;					//Contenuto del descriptor di frame
        public int Index;							//Indice di riferimento al frame nell'array dei frame di Parent
        /// <summary>
        /// An unexposed frame always reports false from RD, so it never asks to be rendered again.
        /// </summary>
        public bool Exposed = true; 				//Quando false il frame corrente non viene esposto nella  (salvo in presenza di
        public bool InTabbed;				        //Indica che la form e'tabbed
        public int TabIdx;							//Tab Index
        public bool FrHidden;						//indica che il frame deve essere aperto collapsato
        public bool FrBorder;		                //border destro
        public bool IsSubFrame;						//indica che il frame corrisponde ad un report pagina interno alla form
        public bool HasBorder;						//indica che il frame rendered ha un border
        /// <summary>
        /// The frame's own dirty flag. RD also looks at the content's flag, and ResetRD clears
        /// both.
        /// </summary>
        internal bool iRD;								//Memorizza se i contenuti sono variati
        internal bool iRDCaption;							//Memorizza se la caption del frame e'variata
        /// <summary>
        /// Holds -1 until UseSmallIcon first computes and caches a value. PUseSmallIcon treats -1
        /// as true, because the value is not 0.
        /// </summary>
        internal int iUseSmallIcon=-1;						//indica se disegnare per i vari comandi correlati al frame le icone piccole o grandi
        /// <summary>
        /// Holds -1 until RenderFrameCaption asks CmdObj for it. ProcessRequest routes caption
        /// toolbar commands only when it is 1.
        /// </summary>
        public int HasCaptionToolbar = -1; //è uguale a 1 se il frame ha una toolbar associata nella caption
        public String iClassName;                    // imposta la classe dei contenuti
        //dir delle chg dei prop
        private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(16);
        /// <summary>
        /// Set by RD3Change and cleared once RD3RenderDifferences has written the pending
        /// properties.
        /// </summary>
        private bool RD3Changed = false;			// Se false indica che e` gia stato trasmesso in forma invariata
        public bool RD3NewObj = false;				// Indica un cambiamento della struttura dell'albero (quindi le proprieta figlie vanno ritrasmesse
        public bool RD3DelObj = false;				// Indica un cambiamento della struttura dell'albero (quindi le proprieta figlie vanno ritrasmesse

        /// <summary>
        /// Index must match this frame's position in the parent form's frame array, because element
        /// ids and request parameter names are built from it.
        /// </summary>
        public AFrame(int idx)
        {
            Index = idx;
        }

        //===================AFrame: class methods==================================
        //***** GetTotalSize *****
        public Rect GetTotalSize()
        {
            // A frame with only one child set is measured as a leaf.
            Rect r = new Rect();

            // Combines the children's sizes. For example, children of 200x100 and 150x80 give
            // 200x180 when Vertical and 350x100 otherwise.
            if (ChildFrame1 != null && ChildFrame2 != null)
            {
                Rect r1, r2;
                r1 = ChildFrame1.GetTotalSize();
                r2 = ChildFrame2.GetTotalSize();
                if (Vertical)
                {
                    r.Width = (r1.Width > r2.Width) ? r1.Width : r2.Width;
                    r.Height = r1.Height + r2.Height;
                }
                else
                {
                    r.Height = (r1.Height > r2.Height) ? r1.Height : r2.Height;
                    r.Width = r1.Width + r2.Width;
                }
            }
            else
            {
                // Leaf frames start from the size Resize last fixed. A content type listed below
                // can replace it.
                r.Width = FixedWidth;
                r.Height = FixedHeight;
                if (Content != null)
                {
                    if (Content is IDPanel)
                    {
                        Rect r1 = ((IDPanel)Content).GetBoundRect();
                        // Adds 8 to the width for the panel border and 20 + 24 to the height for
                        // the panel's extra rows. A 300x200 bound rect gives 308x244.
                        r.Width = r1.Width + 8; // 8 pixel per il bordo del panel
                        r.Height = r1.Height + 20 + 24;
                    }
                    if (Content is ATree)
                    {
                        r.Width = ((ATree)Content).Width;
                        r.Height = ((ATree)Content).Height;
                    }
                    // With a tab selected, the size is that tab's frame size plus 20 for the tab
                    // bar. With SelectedTab at 0 or below, the leaf size is kept.
                    if (Content is OTabView && ((OTabView)Content).SelectedTab > 0)
                    {
                        AFrame f=((OTabView)(Content)).GetItem(((OTabView)(Content)).SelectedTab);
                        r = f.GetTotalSize();
                        r.Height = r.Height + 20; // altezza barra tab
                    }
                }
            }
            return r;
        }


        //***** PUBLIC BOOL TEXT METHODS ******

        //set_Caption
        public void set_Caption(String v)
        {
            // Flags are set only on a real change, so setting the same caption again causes no
            // retransmission.
            if (!Caption.Equals(v)) 
            {
                Caption = v;
                set_RDCaption(true);
                RD3Change((int)RD3Glb.AFR_CAPTION);
            }
        }

        //RD
        public bool RD()	// Da ResetRD
        {
            // Checked first, so content changes inside an unexposed frame are ignored.
            if (!Exposed) return false;
            if (iRD)
                return true;
            if (Content != null && Content.RD())
                return true;
            return false;
        }

        //set_RD
        public void set_RD(bool b)
        {
            iRD = b;
        }

        //set_RDCaption
        public void set_RDCaption(bool b)
        {
            iRDCaption = b;
        }

        //RDCaption
        public bool RDCaption()
        {
            if (!iRDCaption)
            {
                if (Content == null) return false;
                return Content.RDCaption();
            }
            return true;
        }

        //ResetRD
        public void ResetRD()
        {
            // Clears the flags of the whole subtree. Render calls this on every exit path so that
            // the next RD check starts clean.
            set_RD(false);
            set_RDCaption(false);
            if (Content != null)
                Content.ResetRD();
        }

        //set_SubFrame
        public void set_SubFrame(bool b)
        {
            IsSubFrame = b;
        }


        //***** AFrame RENDER METHODS ******

        //Render Overrived
        public void Render(WebEntryPoint w, WebForm pForm)
        {
            Render(w, pForm, false);
        }

        //Render
        public void Render(WebEntryPoint w, WebForm pForm, bool flBorder)
        {
            HasBorder = flBorder;
            if (ChildFrame1 != null && ChildFrame2 != null)
            {
                // Split frames emit a nested table with one cell per child. Cell ids have the form
                // F<FormIdx>I<Index>, the same scheme the leaf caption div uses.
                w.WriteStr("<table class=FrmCont" + (Vertical ? "H" : "V") +
                    " cellspacing=0 cellpadding=0" +
                    (flBorder ? " style=\"border-right-width:1px\"" : "") + ">" +
                    "<tr>");
                w.WriteStr("<td valign=top id=F" + pForm.FormIdx + "I" + ChildFrame1.Index);
                if (ChildFrame1.FixedWidth > 0)
                    w.WriteStr(" style=\"width:" + ChildFrame1.FixedWidth + "px\"");
                w.WriteStr(">");
                // In a side-by-side split, the first child gets a right border separating it from
                // the second. In a stacked split, no border is passed down.
                ChildFrame1.Render(w, pForm, !Vertical);
                w.WriteStr("</td>");
                // A stacked split closes the row, so the second child goes on its own row.
                if (Vertical) w.WriteStr("</tr><tr>");
                w.WriteStr("<td valign=top id=F" + pForm.FormIdx + "I" + ChildFrame2.Index);
                if (ChildFrame2.FixedWidth > 0)
                    w.WriteStr(" style=\"width:" + ChildFrame2.FixedWidth + "px\"");
                w.WriteStr(">");
                ChildFrame2.Render(w, pForm, false);
                w.WriteStr("</td>");
                w.WriteStr("</tr>");
                w.WriteStr("</table>");
                ResetRD();
                return;
            }

            DTTTrace(w);
            // Hidden content emits nothing, but the dirty flags are still cleared.
            if (Content != null && !Content.Visible)
            {
                ResetRD();
                return;
            }

            w.WriteStr("<table cellspacing=0 class=FrmTable");
            bool seenFrmText = false;
            String st = "";
            if (FixedWidth > 0) st += "width:" + FixedWidth + "px;";
            // For forms with DockType 2 or 3 that have exactly two frames, the table fills the
            // available height instead of using a fixed height.
            if (pForm != null
                && (pForm.DockType == 2 || pForm.DockType == 3)
                && pForm.Frames.Length == 2)
            {
                st += "height:100%;";
            }
            else
            {
                if (!pForm.Docked && FixedHeight > 0 && !Content.Collapsed)
                {
                    // The fixed height is reduced by 24 when the caption is hidden. For example,
                    // FixedHeight 300 with FrHidden becomes 276px.
                    st += "height:" + (FixedHeight - (FrHidden ? 24 : 0)) + "px;";
                }
                else if (pForm.DockType == 2 || pForm.DockType == 3)
                {
                    if (Content is OTabView)
                        st += "height:100%;";
                }
            }
            if (flBorder) st += "border-right-width:1px";
            if (st.Length > 0) w.WriteStr(" style=\"" + st + "\"");
            w.WriteStr(">");

            // A caption row is emitted only for non-tab content whose caption is shown. Tab views
            // render their own header.
            if (Content != null && !(Content is OTabView) && !FrHidden)
            {
                w.WriteStr("<tr class=FrmCaption>" +
                    "<td>" +
                    "<div class=FrmCaptionTitle id=F" + pForm.FormIdx + "I" + Index + "C");
                // The title is clipped 10px narrower than the frame, and only when the frame is
                // wider than 10px.
                if (FixedWidth > 10)
                    w.WriteStr(" style=\"overflow:hidden;width:" + (FixedWidth - 10) + "px\"");
                w.WriteStr(">");
                RenderFrameCaption(w, pForm, flBorder);
                w.WriteStr("</div></td>");
                w.WriteStr("</tr>");
            }
            // Collapsed content gets its caption row only. A frame without content gets an empty
            // placeholder cell.
            if (Content == null || !Content.Collapsed)
            {
                w.WriteStr(
                    "<tr><td colspan=" + (seenFrmText ? 2 : 1) + " class=FrmContent");
                if (InTabbed && w.ParamsObj().Theme.Equals("simplicity"))
                    w.WriteStr(" style=\"background-color:white\"");
                w.WriteStr(">");
                if (Content != null)
                    Content.Render(w, pForm);
                else
                    w.WriteStr("<BR><BR>");
                w.WriteStr("</td></tr>");
            }
            w.WriteStr("</table>");
            ResetRD();
        }
        //===================AFrame: class methods==================================
        //***** ProcessRequest *****

        //ProcessRequest
        public void ProcessRequest(WebEntryPoint w, System.Web.HttpRequest r, bool flData)
        {
            // I comandi vengono elaborati solo quando flData == false
            if (!flData)
            {
                // Commands are handled only in the pass where flData is false. In that pass the
                // caption toolbar, expand and collapse are checked before the content sees the
                // request.
                if (this.HasCaptionToolbar == 1)
                    w.CmdObj.ProcessCaptionRequest(Index, Parent, w);
                // An HTML image input submits name.x and name.y when clicked, so the presence of
                // "exp<Index>.x" or "col<Index>.x" means that button of this frame was pressed.
                // The names match the inputs written by RenderFrameCaption.
                if (w.GetParameter("exp" + Index + ".x") != null)
                    Content.set_Collapsed(false);
                if (w.GetParameter("col" + Index + ".x") != null)
                    Content.set_Collapsed(true);
            }
            // The data pass reaches only content that is visible and expanded. The command pass
            // always reaches the content.
            if (Content != null && (Content.Visible && !Content.Collapsed || !flData))
            {
                Content.ProcessRequest(w, Parent, r, flData);
            }
        }

        //===================AFrame: class methods==================================
        //***** VARIABLES ACTION METHODS *****

        //DTTTrace
        internal void DTTTrace(WebEntryPoint w)
        {
        }

        //UpdateFrame
        public void UpdateFrame()
        {
        }

        //UseSmallIcon
        public bool UseSmallIcon(WebEntryPoint w)
        {
            // Computed once and cached. The result is small icons when the global parameter asks
            // for them or when the frame is a subframe.
            if (iUseSmallIcon == -1)
                iUseSmallIcon = (!w.ParamsObj().UseSmallIcon && !IsSubFrame) ? 0 : 1;
            return iUseSmallIcon != 0;
        }

        //PUseSmallIcon
        public bool PUseSmallIcon()
        {
            // Returns the cached value without computing it, so it reports true until a value has
            // been computed or set.
            return iUseSmallIcon != 0;
        }

        //set_PUseSmallIcon
        public void set_PUseSmallIcon(bool b)
        {
            // Overrides any computed value and queues the property for the next difference render.
            iUseSmallIcon = b ? 1 : 0;
            RD3Change((int)RD3Glb.AFR_USESMALLICON);
        }

        //ClassName
        public String ClassName()
        {
            return iClassName;
        }

        //set_ClassName
        public void set_ClassName(String c)
        {
            // The new value is always queued for retransmission, even when it equals the old one.
            iClassName = c;
            RD3Change((int)RD3Glb.AFR_CLASSNAME);
        }


        //***** AFrame DISPLAY METHODS ******

        //RenderFrameCaption
        public void RenderFrameCaption(WebEntryPoint w, WebForm pForm, bool flBorder)
        {
            String buf;
            String upDownBut;
            // The suffix chosen here picks the icon files and also the "-small" button class
            // below.
            upDownBut = UseSmallIcon(w) ? "_sm.gif" : ".gif";
            if (Content is OTabView)
            {
                Content.RenderCaption(w, pForm);
                return;
            }
            // Asked of CmdObj only once per frame. After that the cached value is reused.
            if (HasCaptionToolbar == -1)
                HasCaptionToolbar = w.CmdObj.HasCaptionToolbar(pForm.FormIdx, Index, Content.Code);

            if (Content is IDPanel)
            {
                ((IDPanel)Content).RenderCaption2(w, pForm, InTabbed, HasCaptionToolbar, Caption);
                return;
            }
            // Expand and collapse buttons appear only for frames outside tabs whose content can
            // collapse. Exactly one of the two is shown, depending on the current state.
            if (!InTabbed)
            {
                // HtmlConstraints 1 uses a CSS class for vertical alignment. Any other value falls
                // back to the align attribute.
                String imgBut = w.ParamsObj().HtmlConstraints == 1 ?
                                                "class=\"abm toolbar-button" + (upDownBut == "_sm.gif" ? "-small" : "") +"\"" :
                                                "align=absmiddle class=\"toolbar-button" + (upDownBut == "_sm.gif" ? "-small" : "") +"\"";
                if (Content.Collapsable)
                {
                    if (Content.Collapsed)
                        w.WriteStr("<input " + w.DTTObj.GetDTTID(Content.iGuid, "exp") +
                            "type=image " + imgBut + " name=exp" + Index +
                            " title=\"" +
                            w.RTCObj.GetConst("07F7A1CE-D5F3-415C-B18B-221D2A53B11B", "Mostra il riquadro", true) +
                            "\" src=\"images/expand" + upDownBut + "\"> ");
                    else w.WriteStr("<input " + w.DTTObj.GetDTTID(Content.iGuid, "col") +
                            "type=image " + imgBut + " name=col" + Index +
                            " title=\"" +
                            w.RTCObj.GetConst("F947D8CD-BBBB-408A-8BCD-F8FE88172649", "Nascondi il riquadro", true) +
                            "\" src=\"images/collapse" + upDownBut + "\"> ");
                }
            }
            buf = Content.GetCaption(Caption, w);
            bool parentHasCmd = Content.HasCaptionCommands();
            w.WriteStr(buf);
            // Caption commands and the caption toolbar are drawn only for expanded content.
            if (parentHasCmd && !Content.Collapsed)
            {
                Content.RenderCaption(w, pForm);
                if (this.HasCaptionToolbar == 1)
                    w.CmdObj.RenderCaptionToolbar(pForm.FormIdx, Index);
            }
        }


        //...Resize...
        public void Resize(int NewWidth, int NewHeight)
        {
            // The design size is captured on the first call and kept from then on. It feeds the
            // minimum below and the orw and orh attributes.
            if (OriginalHeight == 0) OriginalHeight = Height;
            if (OriginalWidth == 0) OriginalWidth = Width;

            // Sets a floor for the size. A design size above 120 gives 128; otherwise the design
            // size plus 8 is used. For example, 100 gives 108 and 300 gives 128.
            int MinH = (OriginalHeight > 120) ? 128 : OriginalHeight + 8;
            int MinW = (OriginalWidth > 120) ? 128 : OriginalWidth + 8;

            // Maximum limits apply only when positive. Minimum limits come next, and the MinH and
            // MinW floors come last, so a floor wins over MaxWidth or MaxHeight.
            if (NewWidth > MaxWidth && MaxWidth > 0) NewWidth = MaxWidth;
            if (NewWidth < MinWidth) NewWidth = MinWidth;
            if (NewHeight > MaxHeight && MaxHeight > 0) NewHeight = MaxHeight;
            if (NewHeight < MinHeight) NewHeight = MinHeight;

            if (NewHeight < MinH) NewHeight = MinH;
            if (NewWidth < MinW) NewWidth = MinW;

            //Ricalcola i valori di width e height appena calcolati
            if (ChildFrame1 != null)
            {
                int tmp;
                if (Vertical)
                {
                    // The first child takes a FormFactor share of the height, rounded down to a
                    // multiple of 4. For example, 500 * 0.37 = 185 becomes 184, and the second
                    // child is offered 316.
                    tmp = (int)(NewHeight * FormFactor);
                    tmp -= tmp % 4;

                    ChildFrame1.Resize(NewWidth, tmp);
                    NewWidth = ChildFrame1.Width;
                    ChildFrame2.Resize(NewWidth, NewHeight - ChildFrame1.Height);
                    // If the second child's own limits stopped it from taking the rest, the first
                    // child is resized to absorb the difference. The width is then aligned to the
                    // second child's final width.
                    if (ChildFrame2.Height != NewHeight - ChildFrame1.Height)
                    {
                        ChildFrame1.Resize(NewWidth, NewHeight - ChildFrame2.Height);
                        ChildFrame2.Resize(ChildFrame2.Width, ChildFrame2.Height);
                    }
                    if (ChildFrame2.Width != NewWidth)
                    {
                        NewWidth = ChildFrame2.Width;
                        ChildFrame1.Resize(NewWidth, ChildFrame1.Height);
                    }
                    // The frame's final size is rebuilt from what the children actually accepted,
                    // not from the requested size.
                    NewHeight = ChildFrame1.Height+ChildFrame2.Height;
                    NewWidth = (ChildFrame1.Width > ChildFrame2.Width) ? ChildFrame1.Width : ChildFrame2.Width;
                }
                else
                {
                    // This is the same split applied across the width. For example, 600 * 0.5 =
                    // 300 for the first child and 300 offered to the second.
                    tmp = (int)(NewWidth * FormFactor);
                    tmp -= tmp % 4;

                    ChildFrame1.Resize(tmp, NewHeight);
                    NewHeight = ChildFrame1.Height;
                    ChildFrame2.Resize((NewWidth - ChildFrame1.Width), NewHeight);

                    if (ChildFrame2.Width != (NewWidth - ChildFrame1.Width))
                    {
                        ChildFrame1.Resize((NewWidth - ChildFrame2.Width), NewHeight);
                        ChildFrame2.Resize(ChildFrame2.Width, ChildFrame2.Height);
                    }
                    if (ChildFrame2.Height != NewHeight)
                    {
                        NewHeight = ChildFrame2.Height;
                        ChildFrame1.Resize(ChildFrame1.Width, NewHeight);
                    }
                    NewWidth = ChildFrame1.Width + ChildFrame2.Width;
                    NewHeight = (ChildFrame1.Height > ChildFrame2.Height) ? ChildFrame1.Height : ChildFrame2.Height;
                }
            }

            Width = NewWidth;
            Height = NewHeight;

            int newW, newH;
            int FrHeight1;	//Altezza toolbar+comandi collapse+label
            int FrWidth2;	// Left and right borders, no more
            //nella versione con html tables
            FrWidth2 = 8;	//Frame border (4 px per border) + padding (2 px) x cella tabella
            FrHeight1 = 8;

            // Panel && rdrPage

            if (Content is IDPanel || Content is OBook)
            {
                // Panels and books with a visible caption reserve 28px with small icons or 38px
                // with large ones. When Parent is null, the cached icon flag is used instead.
                if (!FrHidden)
                {
                    if (Parent != null)
                        FrHeight1 = UseSmallIcon(Parent.MainFrm) ? 28 : 38;
                    else
                        FrHeight1 = PUseSmallIcon() ? 28 : 38; 
                }
            }

            if (Content is OTabView)
            {
                FrHeight1 = 28; //altezza della caption del tabview
            }
            // The content receives the inner size. For example, a 400x300 panel frame with small
            // icons gives 392x272.
            newW=(Width-FrWidth2);
            newH=(Height-FrHeight1);

            if (Content!=null) 
            {
                Content.Resize(newW, newH);
            }
            // Adding the chrome back restores the outer size computed above, so FixedWidth and
            // FixedHeight match the final Width and Height.
            Width = newW + FrWidth2;
            Height = newH + FrHeight1;
            FixedHeight = Height;
            FixedWidth = Width;
        }

        //GetRD3Ident
        public String GetRD3Ident()
        {
            // A frame without content identifies itself as "wfr:<Index>:<FormIdx>", for example
            // "wfr:3:1". A frame with content takes its content's identity.
            if (Content == null)
                return GetRD3Name() + ":" + (Index) + ":" + Parent.FormIdx;
            return Content.GetRD3Ident();
        }

        //GetRD3Name
        internal String GetRD3Name()
        {
            if (Content == null) return "wfr";
            return Content.GetRD3Name();
        }
        //RD3ChangedAux
        internal void RD3Change(int idx)
        {
            RD3Change(idx, true);
        }

        //RD3Change
        internal void RD3Change(int idx, bool value)
        {
            // Marks one property for the next difference render and flags the frame as changed.
            RD3PropChg[idx] = value;
            RD3Changed = true;
        }

        //...RD3RenderDifferences...
        // Ritorna true in caso un cui una proprieta sia stata ritrasmessa cosi come e` stata
        // o un child e` stato ritrasmesso nell'insieme delle differenze
        // Quando ritrasmette proprieta' false e `falso e il nodo non e` stato creato
        internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
        {
            XMLNode t;										// Nodo di rasmissione delle differenze
            bool ret = false;								// Valore da ritornare
            int i;

            // Deleted frames write nothing and report no change.
            if (RD3DelObj) return false;
            DTTTrace(this.Parent.MainFrm);

            t = null;
            // A full tree always creates an element named after the content. A difference render
            // creates a "chg" element only when this frame changed, so t stays null when nothing
            // changed.
            if (fulltree) t = pnode.AddNewElement(this.GetRD3Name());
            if (t == null && RD3Changed) t = pnode.AddNewElement("chg");
            if (t != null) t.SetAttribute("id", GetRD3Ident());

            ret = RD3Changed;

            // Writes every property on a full tree and only the flagged ones otherwise. The flags
            // are then cleared so the same change is not sent twice.
            if (fulltree || RD3Changed)
            {
                for (i = 0; i < RD3PropChg.Length; i++)
                    if (RD3PropChg[i] || fulltree)
                        SetRD3Property(i, t, fulltree);
                RD3Changed = false;
                RD3PropChg.SetAll(false);
            }

            if (fulltree)
            {
                // A full tree always carries the design size, filled from the current size if
                // Resize has not set it yet.
                if (OriginalHeight == 0)
                    OriginalHeight = Height;
                if (OriginalWidth == 0)
                    OriginalWidth = Width;
                t.SetAttribute("orh", OriginalHeight.ToString());
                t.SetAttribute("orw", OriginalWidth.ToString());
            }

            if (Content != null)
                ret |= Content.RD3RenderDifferences(t, pnode, fulltree) != null;

            return ret;
        }

        //SetRD3Property
        public void SetRD3Property(int idx, XMLNode t, bool nodef)
        {
            // When nodef is true (a full tree), most properties are skipped when they hold their
            // default, such as an empty caption, 0 sizes or 9999 maximums. A difference render
            // always writes them. The child references and the border ignore nodef: they are
            // written only when set.
            switch (idx)
            {
                case (int)RD3Glb.AFR_CAPTION:
                    if (Caption.Length == 0 && nodef) return;
                    t.SetAttribute("cap", Caption);
                    break;

                case (int)RD3Glb.AFR_VERTICAL:
                    if (!Vertical && nodef) return;
                    t.SetAttribute("ver", Vertical ? "1" : "0");
                    break;

                case (int)RD3Glb.AFR_WIDTH:
                    if (Width == 0 && nodef) return;
                    t.SetAttribute("wid", Width.ToString());
                    break;

                case (int)RD3Glb.AFR_HEIGHT:
                    if (Height == 0 && nodef) return;
                    int tmpRD3Height = Height;
                    if ((Content is IDPanel))
                    {
                        IDPanel panel = (IDPanel)Content;
                        // On mobile, a grouped panel showing all its rows grows by one row height
                        // per group label. For example, Height 300 with 4 labels and MaxHRow 24
                        // sends 396.
                        if (panel.MainFrm.IsMobile() && panel.IsShowingGrouping() &&
                            panel.Queries[0].RecordCount() == panel.NumRows)
                        {
                            // in mobile tutte le righe sono visualizzate e non ha senso avere un inner frame
                            // con una dimensione diversa dal suo contenuto; occorre quindi ridimenzionare la 
                            // dim del frame
                            int labelNumber = panel.GroupRoot.getLabelNumber();
                            tmpRD3Height += labelNumber * panel.MaxHRow;
                        }
                    }
                    t.SetAttribute("hei", tmpRD3Height.ToString());
                    break;

                case (int)RD3Glb.AFR_MINWIDTH:
                    if (MinWidth == 0 && nodef) return;
                    t.SetAttribute("miw", MinWidth.ToString());
                    break;

                case (int)RD3Glb.AFR_MINHEIGHT:
                    if (MinHeight == 0 && nodef) return;
                    t.SetAttribute("mih", MinHeight.ToString());
                    break;

                case (int)RD3Glb.AFR_MAXWIDTH:
                    if (MaxWidth == 9999 && nodef) return;
                    t.SetAttribute("maw", MaxWidth.ToString());
                    break;

                case (int)RD3Glb.AFR_MAXHEIGHT:
                    if (MaxHeight == 9999 && nodef) return;
                    t.SetAttribute("mah", MaxHeight.ToString());
                    break;

                case (int)RD3Glb.AFR_FRHIDDEN:
                    if (!FrHidden && nodef) return;
                    t.SetAttribute("ocn", FrHidden ? "1" : "0");
                    break;

                case (int)RD3Glb.AFR_USESMALLICON:
                    // Reading this property computes and caches the icon choice if it was not
                    // known yet.
                    if (UseSmallIcon(Parent.MainFrm) == false && nodef) return;
                    t.SetAttribute("smi", UseSmallIcon(Parent.MainFrm) ? "1" : "0");
                    break;

                case (int)RD3Glb.AFR_CHILD1:
                    if (ChildFrame1 == null) break;
                    t.SetAttribute("fr1", ChildFrame1.GetRD3Ident());
                    break;

                case (int)RD3Glb.AFR_CHILD2:
                    if (ChildFrame2 == null) break;
                    t.SetAttribute("fr2", ChildFrame2.GetRD3Ident());
                    break;

                case (int)RD3Glb.AFR_FRBORDER:
                    if (FrBorder == false) break;
                    t.SetAttribute("frb", FrBorder ? "1" : "0");
                    break;

                case (int)RD3Glb.AFR_ORGWIDTH:
                    if (OriginalWidth == 0 && nodef) return;
                    t.SetAttribute("orw", OriginalWidth.ToString());
                    break;

                case (int)RD3Glb.AFR_ORGHEIGHT:
                    if (OriginalHeight == 0 && nodef) return;
                    t.SetAttribute("orh", OriginalHeight.ToString());
                    break;

                case (int)RD3Glb.AFR_CLASSNAME:
                    if ((iClassName == null || iClassName.Length == 0) && nodef) return;
                    t.SetAttribute("cln", "" + iClassName);
                    break;
            }
        }
    }
}
