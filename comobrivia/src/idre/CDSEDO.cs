/*
 * Feeds report sections from business documents instead of SQL rows. A section reads either one
 * document or a collection of documents, walks it with a 1-based cursor and exposes chosen
 * properties as numbered query columns. SetDocumentClass, SetQueryCollection or SetQueryDocument
 * picks the source. Open loads it from a parent report's current document, from the database with
 * a parameterized query, or directly; MoveFirst, MoveNext, IsEof and GetFieldValue then read rows
 * through GetDocument. Parameters written as ~~name~~ in WC become '?' placeholders in
 * PrepareParam and are refreshed by UpdateParam, while UpdateIMDB compares update counters saved
 * at Open and on first read of each row to decide when data must be reloaded.
 */
namespace com.obrivia.idre
{
   using System;
   using System.Collections;
   using com.obrivia.doc;
   using com.obrivia.ids;

   /// <summary>  Direct Object access Data Source Engine
   /// </summary>
   [Serializable]
   public class CDSEDO : CDSEBase
   {
      /// <summary>  DB code of database to query, if query is not a base extraction.
      /// </summary>
      internal System.String MstTableName;
      /// <summary>  Query parameters collection
      /// </summary>
      internal System.Collections.ArrayList WCParameters = new System.Collections.ArrayList();
      /// <summary>  Query parameters values
      /// </summary>
      internal System.Collections.ArrayList RSParam = new System.Collections.ArrayList();
      /// <summary>  Document collection
      /// </summary>
      internal com.obrivia.doc.IDCollection IDColl;
      /// <summary>  Document position in collection
      /// </summary>
      internal int CursorPos;
      /// <summary>  Document when DSE is querying ony 1 document
      /// </summary>
      internal com.obrivia.doc.IDDocument Document;
      /// <summary>  True if this query is the master query for the section (groups...)
      /// </summary>
      internal bool Master;
      /// <summary>  Counters to check when the data have been changed
      /// </summary>
      internal int LastUpdCount;
      /// <summary>  Counters to check when the data inside the document have changed
      /// </summary>
      internal int[] LastUpdCountCol;
      /// <summary>  Query code
      /// </summary>
      internal System.String WC;
      /// <summary>  True if WC has both correct sintax and all parameters solved
      /// </summary>
      internal bool WCOK;
      /// <summary>  Columns in the select
      /// </summary>
      private System.Collections.ArrayList QueryColumns;
      /// <summary>  Document Class when using a query by object key
      /// </summary>
      private com.obrivia.doc.IDDocument DocTemplate;
      /// <summary>  True if the IDCollection is user defined and CDSEDO should not delete it
      /// </summary>
      private bool UserColl;
      /// <summary>  Array of int, used for sorting the collection
      /// </summary>
      internal System.Collections.ArrayList SortArray = new System.Collections.ArrayList();

      /// <summary>
      /// Maps one query column to a document property; entries stay in QueryColumns in the order
      /// AddQueryColumn is called, so column number N is entry N-1.
      /// </summary>
      private class t_ColDef
      {
         /// <summary>
         /// Name looked up first as a regular property and, failing that, as a named property.
         /// </summary>
         public System.String DBCode;
         /// <summary>
         /// -999 until first resolved; then a positive property index, 0 for a named property with
         /// a non-zero DataType, or -1 when neither was found.
         /// </summary>
         public int PropIdx;
      }

      /// <summary>  constructor
      /// </summary>
      public CDSEDO()
      {
         MstTableName = "";
         WC = null;
         // With WCOK true, Open and UpdateParam skip PrepareParam, so ~~ markers in WC are not
         // turned into parameters until WCOK is set to false.
         WCOK = true;
         IDColl = null;
         Document = null;
         DocTemplate = null;
         // Master true lets Close clear an automatically loaded collection on refresh and sends
         // Open down the standalone loading paths instead of the parent-document path.
         Master = true;
         QueryColumns = new System.Collections.ArrayList(10);
         flOrderData = true;
      }

      /// <summary>  add a column to the query, this is NOT a QBE, is just a hint
      /// </summary>
      /// <param name="ColName">
      /// </param>
      public void AddQueryColumn(System.String ColName)
      {
         // The column only names a property to read; it does not filter the documents.
         t_ColDef QC = new t_ColDef();
         QC.DBCode = ColName;
         // Resolution is left to GetColumnPropIdx because it needs a document to look the name up
         // in.
         QC.PropIdx = - 999;
         QueryColumns.Add(QC);
      }

      /// <summary>  add a column as sort element of the query
      /// </summary>
      /// <param name="PropIdx">
      /// </param>
      public void AddSortColumn(int PropIdx)
      {
         // SortArray stores property indexes as given, unlike GroupArray entries, which
         // SortRecords treats as query column numbers.
         SortArray.Add(PropIdx);
      }

      /// <summary>
      /// Resolves a 1-based query column to a property index once and caches it in the t_ColDef, so
      /// later calls on any document reuse the first result. Example: FldIdx 2 reads
      /// QueryColumns[1]; if its name is not a regular property but has a named-property definition
      /// with non-zero DataType, 0 is cached and callers use the named-property accessors; a -1
      /// result makes callers skip the column.
      /// </summary>
      private int GetColumnPropIdx(com.obrivia.doc.IDDocument d, int FldIdx)
      {
         t_ColDef QC = (t_ColDef) QueryColumns[FldIdx - 1];
         if (QC.PropIdx != - 999)
            return QC.PropIdx;
         QC.PropIdx = d.GetPropIndex(QC.DBCode);
         if (QC.PropIdx == - 1)
         {
            // A definition whose DataType is 0 leaves PropIdx at -1.
            com.obrivia.doc.DOMDProp VDMDProp = d.GetNamedPropertyDefinition(QC.DBCode);
            if (VDMDProp.DataType != 0)
               QC.PropIdx = 0;
         }
         return QC.PropIdx;
      }

      public override bool Open()
      {
         // A non-master engine whose enclosing box belongs to a section fed by another CDSEDO
         // takes its rows from a child collection of that engine's current document, matched by
         // ChildrenName equal to MstTableName.
         if (Master == false && this.Parent.ParentBox != null && this.Parent.ParentBox.PSection.Parent.DSE is CDSEDO)
         {
            com.obrivia.doc.IDDocument pdoc = ((CDSEDO) this.Parent.ParentBox.PSection.Parent.DSE).GetDocument();
            if (pdoc != null)
            {
               com.obrivia.doc.DOMDObj ParentMD = pdoc.GetMD();
               // Collections are numbered from 1, so Cnt is also the index passed to
               // GetCollByIndex and LoadCollectionFromDB.
               for (int Cnt = 1; Cnt <= ParentMD.GetNumColl(); Cnt++)
               {
                  com.obrivia.doc.DOMDColl Coll = ParentMD.GetColl(Cnt);
                  if (Coll.ChildrenName.Equals(MstTableName))
                  {
                     IDColl = pdoc.GetCollByIndex(Cnt);
                     if (!((com.obrivia.doc.IDCollection) IDColl).Loaded())
                     {
                        // A load failure is reported only when the diagnostics Level is above 0
                        // and does not stop Open; the possibly empty collection is still used.
                        try
                        {
                           pdoc.LoadCollectionFromDB(0, Cnt);
                        }
                        catch (System.Exception ex)
                        {
                           if (this.Parent.Parent.DTTObj.Level > 0)
                              this.Parent.Parent.DTTObj.AddMsg(1, iGuid, 422, "CDSEDO.Open", "Report '" + this.Parent.Parent.Parent.GetObjName(this.Parent.ReportID) + "': can't read data - ERROR = " + ex.Message);
                        }
                        if (this.Parent.Parent.DTTObj.Level > 0 && IDColl.Count() == 0)
                           this.Parent.Parent.DTTObj.AddMsg(2, iGuid, 422, "CDSEDO.Open", "Report '" + this.Parent.Parent.Parent.GetObjName(this.Parent.ReportID) + "': the query returned NO data");
                     }
                     IDColl.set_UIBound(true);
                     break;
                  }
               }
            }
         }
         else if (IDColl != null && !((com.obrivia.doc.IDCollection) IDColl).Loaded())
         {
            try
            {
               // A collection owned by a document is loaded through that document; a standalone
               // one is loaded through DocTemplate with the query text built below.
               if (IDColl.Parent() != null)
                  IDColl.Parent().LoadCollectionDirect(IDColl, 0, true);
               else
               {
                  // make current value preparation
                  if (WC != null && WC.Length > 0 && WCOK == false)
                     UpdateParam(false);
                  // Query stays null when WC is empty and is passed to LoadCollectionBE as is.
                  System.String Query = null;
                  if (WC != null && WC.Length > 0)
                  {
                     Query = WC;
                     if (WCParameters.Count > 0)
                     {
                        IDConnection Conn = DocTemplate.GetDBObj();
                        int wpi = 0;
                        bool Quoted = false;
                        // replace params with their value
                        for (int i = 0; i < Query.Length; i++)
                        {
                           // Each single quote flips Quoted, so a '?' inside a string literal is
                           // left alone; a doubled quote flips twice and keeps the state.
                           if (Query[i] == '\'')
                           {
                              Quoted = ! Quoted;
                           }
                           else if ((!Quoted) && (Query[i] == '?'))
                           {
                              // Placeholders take RSParam values in order, so RSParam needs at
                              // least as many entries as there are unquoted '?' marks.
                              IDVariant V1 = (IDVariant) RSParam[wpi++];
                              System.String PV1 = Glb.ToSql(V1, Conn.DBType, Conn);
                              Query = Query.Substring(0, (i) - (0)) + PV1 + Query.Substring(i + 1);
                              // Example: Query "A = ? AND B = '?'" with RSParam [5] gets only the
                              // first mark replaced; i moves to the last inserted character, so
                              // scanning resumes after the value and never rescans quotes or
                              // question marks it contains.
                              i = i + PV1.Length - 1;
                           }
                        }
                     }
                  }
                  // DocTemplate, set by SetDocumentClass, performs the load into IDColl.
                  DocTemplate.LoadCollectionBE(IDColl, false, 0, Query);
               }
            }
            catch (System.Exception ex)
            {
               if (this.Parent.Parent.DTTObj.Level > 0)
                  this.Parent.Parent.DTTObj.AddMsg(1, iGuid, 422, "CDSEDO.Open", "Report '" + this.Parent.Parent.Parent.GetObjName(this.Parent.ReportID) + "': can't read data - ERROR = " + ex.Message);
            }
            // The empty-result message can follow a failed load too, since Count is checked
            // outside the try.
            if (this.Parent.Parent.DTTObj.Level > 0 && IDColl.Count() == 0)
               this.Parent.Parent.DTTObj.AddMsg(2, iGuid, 422, "CDSEDO.Open", "Report '" + this.Parent.Parent.Parent.GetObjName(this.Parent.ReportID) + "': the query returned NO data");
         }
         else if (Document != null && !((com.obrivia.doc.IDDocument) Document).Loaded() && !((com.obrivia.doc.IDDocument) Document).Inserted())
         {
            try
            {
               // A single document is read only when it is neither loaded nor newly inserted; a
               // failure is reported as no data rather than as an error.
               Document.LoadFromDB(0);
            }
            catch (System.Exception)
            {
               if (this.Parent.Parent.DTTObj.Level > 0)
                  this.Parent.Parent.DTTObj.AddMsg(2, iGuid, 422, "CDSEDO.Open", "Report '" + this.Parent.Parent.Parent.GetObjName(this.Parent.ReportID) + "': the query returned NO data");
            }
         }
         // UI mode stays on from Open until Close turns it off again.
         if (IDColl != null)
            IDColl.set_UIMode(true);
         if (IDColl != null)
         {
            LastUpdCount = IDColl.UpdateCount();
            // -1 marks each row as not read yet; GetDocument stores a row's UpdateCount the first
            // time the cursor reads it, and UpdateIMDB compares only rows that have a stored
            // value.
            LastUpdCountCol = new int[IDColl.Count()];
            for (int i = 0; i < LastUpdCountCol.Length; i++)
               LastUpdCountCol[i] = - 1;
         }
         else if (Document != null)
            LastUpdCount = Document.UpdateCount();
         // The cursor is reset before the base class finishes opening, so reading starts at row 1.
         MoveFirst();
         base.Open();
         return true;
      }

      public override void Close(bool flRefresh)
      {
         // Clears the collection only on a refresh of a master engine, and never while UserColl is
         // true, so a collection supplied through SetQueryCollection is kept.
         base.Close(flRefresh);
         if (flRefresh && Master && IDColl != null && UserColl == false)
            // delete documents automatically loaded
            IDColl.Clear();
         if (IDColl != null)
            IDColl.set_UIMode(false);
      }

      public override bool IsEof()
      {
         // CursorPos is 1-based: with MaxRows 10 the cursor is at EOF on position 11 even if the
         // collection has more rows, and a single document is at EOF once the cursor passes 1.
         // With no collection, no document and MaxRows 0 it never reports EOF.
         if ((MaxRows > 0 && CursorPos == MaxRows + 1)
                 || (IDColl != null && CursorPos > IDColl.Count())
                 || (Document != null && CursorPos > 1))
            return true;
         return false;
      }

      public override int GetFldIdx(System.String DBFieldName)
      {
         // Returns the 1-based column number of the first column with that name, or 0 when none
         // matches.
         for (int i = 0; i < QueryColumns.Count; i++)
         {
            t_ColDef QC = (t_ColDef) QueryColumns[i];
            if (QC.DBCode.Equals(DBFieldName))
               return i + 1;
         }
         return 0;
      }

      public override System.String FieldName(int FieldIdx)
      {
         // FieldIdx is 1-based here.
         t_ColDef QC = (t_ColDef) QueryColumns[FieldIdx - 1];
         return QC.DBCode;
      }

      public override void GetFldParam(int FldIdx, IDVariant DataType, IDVariant MaxLength, IDVariant Scale)
      {
         // Types come from DocTemplate rather than the current row, so no row has to be loaded;
         // with no definition found the output variants are left as passed in.
         int PropIdx = GetColumnPropIdx(DocTemplate, FldIdx);
         com.obrivia.doc.DOMDProp D = null;
         if (PropIdx > 0)
            D = DocTemplate.GetMD().GetProp(PropIdx);
         else if (PropIdx == 0)
            D = DocTemplate.GetNamedPropertyDefinition(((t_ColDef) QueryColumns[FldIdx - 1]).DBCode);
         if (D != null)
         {
            DataType.@set(new IDVariant((long) D.DataType));
            MaxLength.@set(new IDVariant((long) D.MaxLength));
            Scale.@set(new IDVariant((long) D.vScale));
         }
      }

      public override void GetFieldValue(IDVariant ris, int FldIdx)
      {
         // With no current document the result is an empty IDVariant; a column that resolves to -1
         // leaves ris unchanged.
         com.obrivia.doc.IDDocument d = GetDocument();
         if (d == null)
         {
            ris.@set(new IDVariant());
            return;
         }
         int PropIdx = GetColumnPropIdx(d, FldIdx);
         if (PropIdx > 0)
            ris.@set(d.GetPropByIndex(PropIdx));
         else if (PropIdx == 0)
            ris.@set(d.GetNamedPropertyValue(((t_ColDef) QueryColumns[FldIdx - 1]).DBCode));
      }

      public override void SetFieldValue(int FieldIdx, IDVariant Value)
      {
         com.obrivia.doc.IDDocument d = GetDocument();
         IDVariant user = new IDVariant();
         // The value is written only if the document lock is obtained; otherwise it is dropped
         // without any message.
         bool DocLock = d.GetLock(9999, "", user);
         if (DocLock)
         {
            d.BeginTrans();
            int PropIdx = GetColumnPropIdx(d, FieldIdx);
            if (PropIdx > 0)
               d.SetPropByIndex(PropIdx, Value);
            else if (PropIdx == 0)
               d.SetNamedPropertyValue((((t_ColDef) QueryColumns[FieldIdx - 1]).DBCode), Value);
            d.EndTrans();
            d.Validate(1, 0, true);
         }
      }

      public override void GetBlobContent(int FldIdx, MyImage Image, IDVariant Text, bool IsNative)
      {
         // Text is emptied first, so a missing value or one whose Type is not 6 yields empty text;
         // only a Type 6 value has its Value cast to byte[] and passed to the stream-based
         // overload.
         Text.@set(new IDVariant(""));
         com.obrivia.doc.IDDocument v = GetDocument();
         int PropIdx = GetColumnPropIdx(v, FldIdx);
         IDVariant It = null;
         if (PropIdx > 0)
            It = v.GetPropByIndex(PropIdx);
         else if (PropIdx == 0)
            It = v.GetNamedPropertyValue(((t_ColDef) QueryColumns[FldIdx - 1]).DBCode);
         if (It == null || It.Type != 6)
            return ;
         System.IO.MemoryStream Blob = new System.IO.MemoryStream((byte[]) It.Value);
         GetBlobContent( Blob, Image, Text, IsNative, true);
      }

      public override void GetWEBBlobContent(int FldIdx, IDVariant Text, IDVariant MimeType, bool flDownloadAlways, bool IsNative)
      {
         // Same lookup as GetBlobContent, also clearing MimeType before any early return.
         Text.@set(new IDVariant(""));
         MimeType.@set(new IDVariant(""));
         com.obrivia.doc.IDDocument v = GetDocument();
         int PropIdx = GetColumnPropIdx(v, FldIdx);
         IDVariant It = null;
         if (PropIdx > 0)
            It = v.GetPropByIndex(PropIdx);
         else if (PropIdx == 0)
            It = v.GetNamedPropertyValue(((t_ColDef) QueryColumns[FldIdx - 1]).DBCode);
         if (It == null || It.Type != 6)
            return ;
         System.IO.MemoryStream Blob = new System.IO.MemoryStream((byte[]) It.Value);
         GetWEBBlobContent(Blob, Text, MimeType, flDownloadAlways, IsNative, true);
      }

      /// <summary>
      /// Recomputes parameter values from their sources and rebuilds RSParam; returns true only
      /// when at least one parameter was read from a source and some value changed. When WCOK is
      /// false it first reparses WC, which counts as a change if parameters exist, yet still needs
      /// a read source to return true.
      /// </summary>
      public virtual bool UpdateParam(bool ForceModified)
      {
         bool ParamChanged = false;
         bool ParamFound = false;
         if (WCOK == false)
         {
            PrepareParam();
            ParamChanged = (WCParameters.Count > 0);
         }
         int ParamIdx = 0;
         System.Collections.IEnumerator m = WCParameters.GetEnumerator();
         while (m.MoveNext())
         {
            CQueryParam P = (CQueryParam) m.Current;
            // Report-sourced parameter: the current field value of another report's engine is read
            // on every call.
            if (P.RepIdx > - 1 && P.FldIdx > - 1)
            {
               CReport Rep = (CReport) Parent.Parent.Parent.FindObjByID(P.RepIdx);
               IDVariant Alfa = new IDVariant();
               Rep.DSE.GetFieldValue(Alfa, P.FldIdx);
               ParamFound = true;
               // A differing value replaces AttValue unless both the old and the new value have
               // Type 0.
               if (Alfa.CompareTo(P.AttValue) != 0)
               {
                  if (P.AttValue.Type != 0 || Alfa.Type != 0)
                  {
                     P.AttValue = Alfa;
                     ParamChanged = true;
                  }
               }
            }
            // Table-sourced parameter: read only when the IMDB table reports a modification or
            // ForceModified is set, so an untouched table neither counts as found nor changes the
            // value.
            if (P.TblIdx > - 1 && P.FldIdx > - 1)
            {
               if (Parent.Parent.IMDB.TblModified(P.TblIdx, 1) || ForceModified)
               {
                  IDVariant Alfa = new IDVariant(Parent.Parent.IMDB.Value(P.TblIdx, P.FldIdx, 0));
                  ParamFound = true;
                  if (Alfa.CompareTo(P.AttValue) != 0)
                  {
                     if (P.AttValue.Type != 0 || Alfa.Type != 0)
                     {
                        P.AttValue = Alfa;
                        ParamChanged = true;
                     }
                  }
               }
            }
            ParamIdx++;
         }
         if (ParamChanged)
         {
            // RSParam is rebuilt in WCParameters order, the order of the '?' marks that Open
            // fills.
            RSParam.Clear();
            ParamIdx = 0;
            m = WCParameters.GetEnumerator();
            while (m.MoveNext())
            {
               CQueryParam P = (CQueryParam) m.Current;
               RSParam.Add(P.AttValue);
            }
            ParamIdx++;
         }
         return ParamFound && ParamChanged;
      }

      /// <summary>
      /// Turns each ~~name~~ marker in WC into '?' and adds one CQueryParam per marker, in order.
      /// Example: "X = ~~5.CODE~~" becomes "X = ?" with a parameter reading column CODE of report
      /// 5, while "~~ORDERS.ID~~" reads field ID of IMDB table ORDERS. WC is rewritten in place, so
      /// the markers are gone after this runs.
      /// </summary>
      public virtual void PrepareParam()
      {
         int IQ0 = - 1;
         int IQ1 = - 1;
         WCParameters.Clear();
         do
         {
            // Each search starts one past the previous marker start; that spot now holds '?', so
            // scanning continues right after the replaced marker. An unmatched ~~ ends the loop.
            IQ0 = WC.IndexOf("~~", IQ0 + 1);
            IQ1 = WC.IndexOf("~~", IQ0 + 1);
            if (IQ0 > - 1 && IQ1 > - 1)
            {
               System.String ParamName = WC.Substring(IQ0 + 2, IQ1 - (IQ0 + 2));
               WC = WC.Substring(0, IQ0) + "?" + WC.Substring(IQ1 + 2);
               CQueryParam QP = new CQueryParam();
               WCParameters.Add(QP);
               // The text before the last dot picks the source; a name without a dot still adds a
               // parameter, but no source is set here.
               int IP = ParamName.LastIndexOf('.');
               // any param iD? ==> Report refers to another Report (FREE REPORT)
               if (IP > - 1)
               {
                  // extract the report set name
                  int ReportId = 0;
                  try
                  {
                     // A prefix that does not parse, or parses to 0 or less, leaves ReportId at 0
                     // and falls through to the IMDB table lookup.
                     int tempParseInt = System.Int32.Parse(ParamName.Substring(0, IP));
                     ReportId = tempParseInt;
                  }
                  catch (System.Exception)
                  {
                  }
                  if (ReportId > 0)
                  {
                     QP.RepIdx = ReportId;
                     CReport Rep = (CReport) Parent.Parent.Parent.FindObjByID(QP.RepIdx);
                     if (QP.RepIdx > - 1)
                        QP.FldIdx = Rep.DSE.GetFldIdx(ParamName.Substring(IP + 1));
                  }
                  else
                  {
                     IWebEntryPoint MainForm = (Parent.Parent.Parent.ParentS != null
                        ? Parent.Parent.Parent.ParentS.MainFrm
                        : null);
                     // Table codes are resolved in the IMDB, passing the main form only when
                     // ParentS exists.
                     QP.TblIdx = Parent.Parent.IMDB.TblByCode(ParamName.Substring(0, IP), MainForm);
                     if (QP.TblIdx > - 1)
                        QP.FldIdx = Parent.Parent.IMDB.FldByCode(QP.TblIdx, ParamName.Substring(IP + 1));
                  }
               }
               // Seeds the parameter's initial value and its type, length and scale from its
               // source.
               if (QP.FldIdx > - 1)
               {
                  if (QP.RepIdx > - 1)
                  {
                     CReport Rep = (CReport) Parent.Parent.Parent.FindObjByID(QP.RepIdx);
                     Rep.DSE.GetFieldValue(QP.AttValue, QP.FldIdx);
                     IDVariant DataType = new IDVariant();
                     IDVariant MaxLength = new IDVariant();
                     IDVariant Scale = new IDVariant();
                     Rep.DSE.GetFldParam(QP.FldIdx, DataType, MaxLength, Scale);
                     QP.DataType = DataType.intValue();
                     QP.MaxLength = MaxLength.intValue();
                     QP.Scale = Scale.intValue();
                  }
                  else
                  {
                     QP.AttValue.@set(Parent.Parent.IMDB.Value(QP.TblIdx, QP.FldIdx, 0));
                     QP.DataType = Parent.Parent.IMDB.GetFldDataType(QP.TblIdx, QP.FldIdx);
                     QP.MaxLength = Parent.Parent.IMDB.GetFldMaxLength(QP.TblIdx, QP.FldIdx);
                     QP.Scale = Parent.Parent.IMDB.GetFldScale(QP.TblIdx, QP.FldIdx);
                  }
               }
            }
         }
         while (IQ0 > - 1 && IQ1 > - 1);
         // Marks WC as prepared so later UpdateParam calls skip reparsing.
         WCOK = true;
      }

      public override bool UpdateIMDB(bool ForceModified)
      {
         // A frozen report is never refreshed; a warning goes to the main form's trace object when
         // it has one.
         if (Parent.Freezed)
         {
            IWebEntryPoint NX = (IWebEntryPoint) Parent.Parent.MainFrm;
            if (NX.getDTTObj() != null)
               NX.getDTTObj().AddMsg(3, iGuid, 71, "CDSEDO.UpdateIMDB", "Report " + Parent.Parent.Parent.GetObjName(Parent.ReportID) + ": update not performed (the report is freezed)");
            return false;
         }
         // Changed parameters close with refresh, which clears an automatically loaded collection
         // of a master engine.
         bool Modified = UpdateParam(ForceModified);
         if (Modified)
            Close(true);
         if (Modified == false)
         {
            // Without parameter changes, data counts as modified when the collection's overall
            // update count, or the update count of any already-read row, differs from the value
            // saved at Open or first read.
            if (IDColl != null)
            {
               if (LastUpdCount != IDColl.UpdateCount())
                  Modified = true;
               else
                  for (int i = 0; i < IDColl.Count(); i++)
                  {
                     com.obrivia.doc.IDDocument d = IDColl.GetDirect(i + 1);
                     // Rows still at -1 were never read, and GetDirect may return null for rows
                     // not yet loaded. Both cases are skipped.
                     if (d != null && LastUpdCountCol[i] != - 1 && d.UpdateCount() != LastUpdCountCol[i])
                     {
                        Modified = true;
                        break;
                     }
                  }
            }
            else if (Document != null && LastUpdCount != Document.UpdateCount())
               Modified = true;
         }
         // Returns whether the data changed, closing the engine if it is still open.
         if (Modified && IsOpen())
            Close();
         return Modified;
      }

      public override void MoveFirst()
      {
         CursorPos = 1;
      }

      public override void MoveLast()
      {
         // With a single document, or no source, the last position is 1.
         CursorPos = (IDColl != null ? IDColl.Count() : 1);
      }

      public override void MoveNext()
      {
         // With a collection the cursor stops at Count + 1, the EOF position; without one it keeps
         // increasing, and IsEof reports EOF past 1 for a single document.
         if (IDColl != null)
         {
            if (CursorPos <= IDColl.Count())
               CursorPos++;
         }
         else
            CursorPos++;
      }

      public override void MovePrevious()
      {
         // Only moves with a collection; a single document keeps its position.
         if (IDColl != null && CursorPos >= 1)
            CursorPos--;
      }

      public override int RecordCount()
      {
         // Reports 1 for a single document and also when no source is set.
         return (IDColl != null ? IDColl.Count() : 1);
      }

      public override int ColumnCount()
      {
         return QueryColumns.Count;
      }

      public override System.String GetFieldName(int FldIdx)
      {
         // Unlike FieldName, FldIdx is used here as a 0-based index: GetFieldName(0) returns the
         // name FieldName(1) returns.
         t_ColDef QC = (t_ColDef) QueryColumns[FldIdx];
         return QC.DBCode;
      }

      public override bool SortRecords()
      {
         // Sorting needs a collection; a single-document engine returns false.
         if (IDColl == null)
            return false;
         IDColl.ClearSort();
         // Group keys are added before sort keys, so SortArray orders rows within each group;
         // GroupArray holds query column numbers mapped to properties through DocTemplate.
         for (int i = 0; i < GroupArray.Count; i++)
         {
            int Idx = GetColumnPropIdx(DocTemplate, (int) GroupArray[i]);
            IDColl.SortBy(Idx);
         }
         for (int i = 0; i < SortArray.Count; i++)
            IDColl.SortBy(((System.Int32) SortArray[i]));
         IDColl.EnableSort();
         // The sort can reorder rows, so the cursor returns to the first one.
         MoveFirst();
         // sort if needed
         if (IDColl.UIMode())
         {
            // UI mode is set again only when it was already on and at least one key was added.
            if (GroupArray.Count > 0 || SortArray.Count > 0)
               IDColl.set_UIMode(true);
         }
         return true;
      }

      /// <summary>  set the collection returned by a query
      /// </summary>
      /// <param name="vIDColl">
      /// </param>
      public void SetQueryCollection(com.obrivia.doc.IDCollection vIDColl)
      {
         // Installs a caller-owned collection: UserColl keeps Close from clearing it, and the
         // counters reset to -1 until Open records new ones. An open engine is closed so the next
         // Open starts from the new source.
         IDColl = vIDColl;
         IDColl.set_UIBound(true);
         IDColl.set_ShowDeleted(false);
         Document = null;
         Master = true;
         LastUpdCount = - 1;
         LastUpdCountCol = null;
         UserColl = true;
         if (IsOpen())
            Close();
      }

      /// <summary>  set the document returned by a query
      /// </summary>
      /// <param name="vDocument">
      /// </param>
      public void SetQueryDocument(com.obrivia.doc.IDDocument vDocument)
      {
         // Switches to a single document and drops any collection; Master and UserColl are left as
         // they were. A null document leaves the engine with no source.
         Document = vDocument;
         if (Document != null)
            Document.set_UIBound(true);
         IDColl = null;
         LastUpdCount = - 1;
         LastUpdCountCol = null;
         if (IsOpen())
            Close();
      }

      /// <summary>
      /// Returns the document at the cursor, fetching rows not loaded yet when printing needs them,
      /// and records each row's UpdateCount the first time it is read.
      /// </summary>
      public com.obrivia.doc.IDDocument GetDocument()
      {
         if (IDColl != null)
         {
            com.obrivia.doc.IDDocument doc = IDColl.GetDirect(CursorPos);
            // A null entry is a row not yet fetched. It is fetched for PDF output; otherwise only
            // when the page being formatted lies between PrintingFromPage - 1 and PrintingToPage,
            // or PageNum - 1 ends in 0 or 9. Example: with a print range of 5 to 6, pages 4 to 6
            // and pages 1, 10, 11, 20, 21 fetch rows; page 15 does not.
            if (doc == null && Parent.Parent.PE != null)
            {
               bool NeedsAdvance = false;
               if (Parent.Parent.PE is CPEPDF)
                  NeedsAdvance = true;
               else if (Parent.Parent.FormattingPage != null)
               {
                  if (Parent.Parent.FormattingPage.PageNum >= Parent.Parent.PrintingFromPage - 1 && Parent.Parent.FormattingPage.PageNum <= Parent.Parent.PrintingToPage)
                     NeedsAdvance = true;
                  else if ((Parent.Parent.FormattingPage.PageNum - 1) % 10 == 0 || (Parent.Parent.FormattingPage.PageNum - 1) % 10 == 9)
                     NeedsAdvance = true;
               }
               if (NeedsAdvance)
               {
                  IDColl.GetMissingDoc(CursorPos);
                  doc = IDColl.GetDirect(CursorPos);
                  // LastUpdCount is re-read after a fetch, so any change to the collection's count
                  // caused by the fetch itself is not later taken by UpdateIMDB as modified data.
                  if (doc != null)
                     LastUpdCount = IDColl.UpdateCount();
               }
            }
            // LastUpdCountCol is indexed from 0 while CursorPos starts at 1, and it is sized by
            // Open; a stored count is written only while the slot is still -1.
            if (doc != null && LastUpdCountCol[CursorPos - 1] == - 1)
               LastUpdCountCol[CursorPos - 1] = doc.UpdateCount();
            return doc;
         }
         else
            return Document;
      }

      /// <summary>
      /// Creates a throwaway document of class DocClass through the main form, keeps it emptied as
      /// DocTemplate, and creates an empty collection that Open later fills through DocTemplate.
      /// </summary>
      public void SetDocumentClass(System.String DocClass)
      {
         MstTableName = DocClass;
         try
         {
            IWebEntryPoint MainForm = (IWebEntryPoint) Parent.Parent.MainFrm;
            com.obrivia.doc.IDCollection Coll = new com.obrivia.doc.IDCollection();
            MainForm.CreateDocument(Coll, MstTableName);
            Coll.MoveFirst();
            com.obrivia.doc.IDDocument doc = Coll.GetAt();
            // When no document was created the failure is logged, DocTemplate becomes null and a
            // fresh collection is still created.
            if (doc == null)
               Parent.Parent.DTTObj.AddMsg(1, iGuid, 100, "CDSEDO.SetDocumentClass", "Report '" + Parent.Parent.Parent.GetObjName(Parent.ReportID) + "': can't create a " + MstTableName + " class");
            else
            {
               doc.Clear();
               doc.SetMainFrm(MainForm, MainForm.getIMDB());
            }
            DocTemplate = doc;
            IDColl = new com.obrivia.doc.IDCollection();
            IDColl.set_MainFrm(MainForm);
            IDColl.set_imdb(MainForm.getIMDB());
            IDColl.set_UIBound(true);
            IDColl.set_ShowDeleted(false);
         }
         catch (System.Exception ex)
         {
            // Exceptions are recorded through AddException rather than thrown, leaving the fields
            // as far as they were set.
            Parent.Parent.DTTObj.AddException(iGuid, "CDSEDO.SetDocumentClass", "Report '" + Parent.Parent.Parent.GetObjName(Parent.ReportID) + "': exception while setting document class", ex);
         }
      }
   }
}
