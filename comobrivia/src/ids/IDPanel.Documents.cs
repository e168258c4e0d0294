/*
 * Binds the panel to document-model data: each query slot holds a collection or a single document,
 * secondary slots can hold lookup documents, and a detail panel takes its collection from the
 * current document of a master panel. SetQueryCollection and SetDocumentClass fill the Queries
 * entries. GetDocument maps a visible row to a document by moving the collection to an absolute
 * record position. AdjustExtProp reads the document's extended schema and reshapes field headers,
 * types, flags and value lists to match it. The Dump* methods walk documents and their child
 * collections and route property and document errors to a field, a row or a parent message,
 * setting DOError.Shown so later passes skip them.
 */
namespace com.obrivia.ids {
using System;
using System.Collections;
using com.obrivia.doc;



public sealed partial class IDPanel : WebFrame {

  /// <summary>
  /// Query 0 is the panel's own data, so only that index cancels or resets edits, unbinds the old
  /// data, reloads and restores the row position; other indexes only swap the collection and clear
  /// their template and document.
  /// </summary>
  public void SetQueryCollection(int QryIndex, IDCollection IDColl, bool MasterPanel) {
    // The attached row and record number are captured before the swap so the same position can be
    // restored after FindData reloads the new collection.
    int TmpAttR = AttR;
    int rn = Queries[QryIndex].GetAttRecNumber();
    if (QryIndex == 0) {
      // A pending edit is cancelled only when a different collection comes in; with the same
      // collection the changes are kept, but the status still drops from update to data below.
      if (Status() == (int)Glb.PS_UPDATE && Queries[QryIndex].IDColl != IDColl) {
        CancelUpdate((WebEntryPoint)MainFrm);
      }
      if (Status() == (int)Glb.PS_UPDATE) {
        set_Status((int)Glb.PS_DATA);
      }
      SaveQBE((int)Glb.PS_QBE);
      // The outgoing collection and document are unbound from this panel so they no longer point
      // their UI at it.
      if (Queries[QryIndex].IDColl != null) {
        Queries[QryIndex].IDColl.UIPanel = null;
      }
      if (Queries[QryIndex].Document != null) {
        Queries[QryIndex].Document.UIPanel = null;
      }
    }
    Queries[QryIndex].IDColl = IDColl;
    IDColl.set_ShowDeleted(false);
    IDColl.set_UIBound(true);
    // The template is held in a local and cleared on the query; it is put back at the end only
    // when query 0 is a master panel.
    IDDocument DocTempl = Queries[QryIndex].DocTempl;
    Queries[QryIndex].DocTempl = null;
    Queries[QryIndex].Document = null;
    // The record-number property is re-sent when the requested master role differs from the one
    // query 0 had until now.
    if (MasterPanel != Queries[0].IsMasterDO) {
      RD3Change((int)PROP_RECNUM);
    }
    Queries[QryIndex].IsMasterDO = MasterPanel;
    if (QryIndex == 0) {
      if (Queries[QryIndex].IDColl != null) {
        Queries[QryIndex].IDColl.UIPanel = this;
      }
      RD3Change((int)PROP_STATUS);
      // A non-master panel drops locking (except on mobile) and info messages, and may get a
      // filter document of the master table class created once.
      if (!MasterPanel) {
        if (Lockable && !MainFrm.IsMobile()) {
          Lockable = false;
          RD3FrameChange((int)RD3Glb.WFR_LOCKABLE);
        }
        if (ShowInfoMessages) {
          set_ShowInfoMessages(false);
        }
        if ((Flags & (int)0x40) != 0) { //DOCFILTER_RELATED_CODE
          if (Queries[0].DocFilter == null) {
            IDDocument oDoc = MainFrm.CreateDocument(Queries[0].MstTableName);
            // On failure a warning is logged and DocFilter stays null, so the next call tries to
            // create it again.
            if (oDoc == null) {
              MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN, iGuid, 335, "IDPanel.SetQueryCollection",
                                    "Panel " + GetDTTCaption() + ": cannot create DocFilter class " + Queries[0].MstTableName);
            } else {
              oDoc.Clear();
              oDoc.SetMainFrm(MainFrm, IMDB);
            }
            Queries[0].DocFilter = oDoc;
          }
        }
      }
      // FindData reports whether the sort changed; in that case the old row position is not
      // restored and the view is not scrolled here.
      bool SortChanged = FindData(MainFrm, false, true);
      if (TmpAttR >= 0 && TmpAttR < NumRows && !SortChanged) {
        AttR = TmpAttR;
        // Clamping keeps the last record on screen, e.g. NumRows 10, Count 25, rn 20, AttR 8: 28 >
        // 25, so rn becomes 16 and AttR 9, showing record 25 in the last row. With Count 4, rn
        // becomes -5, so rn is set to 1 and AttR to 3.
        if (IDColl.Count() > 0 && rn + AttR > IDColl.Count()) {
          rn = IDColl.Count() - NumRows + 1;
          if (rn < 1) {
            rn = 1;
            AttR = IDColl.Count() - 1;
          } else {
            AttR = NumRows - 1;
          }
        }
      }
      UpdateDynRows(Queries[0].RecordCount());
      if (!SortChanged) {
        // Mobile, bootstrap and fluid layouts scroll to the top, grow the dynamic rows until
        // record rn is reachable and select row rn-1. Fixed grids instead scroll so that rn is the
        // first visible record.
        if (MainFrm.IsMobile() || MainFrm.IsBootstrap() || IsFluidPanel()) {
          ScrollRecTo(1, MainFrm);
          if (DynamicRows < rn) {
            SetDynRows(rn, DynamicHeight);
          }
          set_SelectedRow(rn - 1);
        } else {
          ScrollRecTo(rn, MainFrm);
        }
      }
      if (SortingList.Count != 0) {
        EnableSorting();
      }
      // Without an explicit sorting list, the collection's SortCriteria are turned into text from
      // the first document's metadata. A positive entry sorts ascending, a negative one
      // descending, and zero ends the list, e.g. {3, -5, 0} gives "tag3 asc, tag5 desc".
      if (SortingList.Count == 0 && IDColl.Count() > 0) {
        IDColl.MoveFirst();
        IDDocument tDoc = IDColl.GetAt();
        string sort = "";
        DOMDObj tDOMD = tDoc.GetMD();
        for (int i = 0; i < IDColl.SortCriteria.Length; i++) {
          if (IDColl.SortCriteria[i] == 0) break;
          DOMDProp tDOMDP = tDOMD.GetProp(Math.Abs(IDColl.SortCriteria[i]));
          sort += (sort.Length == 0 ? "" : ", ") + tDOMDP.ObjTag + (IDColl.SortCriteria[i] > 0 ? " asc" : " desc");
        }
        if (sort.Length > 0) {
          set_SortingListStr(sort);
        }
      }
      // Clears the row selection so nothing from the previous collection stays selected.
      SetRDRowSel(-1, true);
    }
    if (QryIndex == 0 && MasterPanel) {
      Queries[QryIndex].DocTempl = DocTempl;
      RD3Change((int)PROP_STATUS);
    }
  }

  /// <summary>
  /// Stores the class name, marks the query as document-based and sets MaxRows to 0. Query 0 gets a
  /// fresh, empty, UI-bound collection with the created document as its template and becomes a
  /// master. Any other query keeps the document itself, marked as not inserted, as its single
  /// lookup document. Exceptions are logged rather than thrown.
  /// </summary>
  public void SetDocumentClass(int QryIndex, String DocClass) {
    Queries[QryIndex].MstTableName = DocClass;
    Queries[QryIndex].IsDO = true;
    Queries[QryIndex].MaxRows = 0;
    try {
      IDDocument IDDoc = MainFrm.CreateDocument(DocClass);
      if (IDDoc == null) {
        MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN, iGuid, 335, "IDPanel.SetDocumentClass",
                              "Panel " + GetDTTCaption() + ": cannot create DocTemplate class " + DocClass);
      } else {
        IDDoc.Clear();
        IDDoc.SetMainFrm(MainFrm, IMDB);
      }
      if (QryIndex == 0) {
        Queries[QryIndex].Document = null;
        Queries[QryIndex].IDColl = new IDCollection();
        Queries[QryIndex].IDColl.set_UIBound(true);
        Queries[QryIndex].IDColl.set_MainFrm(MainFrm);
        Queries[QryIndex].IDColl.set_imdb(IMDB);
        Queries[QryIndex].DocTempl = IDDoc;
        Queries[QryIndex].IsMasterDO = true;
        Queries[QryIndex].IDColl.UIPanel = this;
        RD3Change((int)PROP_STATUS);
      } else {
        Queries[QryIndex].Document = IDDoc;
        IDDoc.set_Inserted(false);
      }
    } catch (System.Exception e) {
      MainFrm.DTTObj.AddException(iGuid, "Panel.SetDocumentClass", "Can't set document class", e);
    }
  }

  public void SetDOWhereClause(string wc) {
    // Only query 0's WHERE slot is written; the text is used the next time that query loads.
    Queries[0].Text[(int)Glb.SQL_WHERE] = wc;
  }
    
  public IDDocument GetDocument() {
    return GetDocument(-1);
  }

  /// <summary>
  /// Passing -1 means the current row: ValidatingRow while a row is being validated, otherwise
  /// AttR. The record number is the attached record number plus r, e.g. 11 + 2 = 13. Rows past
  /// RecordCount return null. Without a collection, only row 0 maps to the single document.
  /// </summary>
  public IDDocument GetDocument(int r) {
    IDDocument oDoc = null;
    if (r == -1) {
      if (ValidatingRow != -1) {
        r = ValidatingRow;
      } else {
        r = AttR;
      }
    }
    if (Queries[0].IDColl != null) {
      int rn = Queries[0].GetAttRecNumber() + r;
      if (rn <= Queries[0].RecordCount()) {
        bool IsUIM = Queries[0].IDColl.UIMode();
        // UI mode is switched on around the positioning and switched back only if it was off
        // before, so the collection's mode is left as the caller had it.
        if (!IsUIM) Queries[0].IDColl.set_UIMode(true);
        Queries[0].IDColl.set_AbsolutePosition(rn);
        oDoc = Queries[0].IDColl.GetAt();
        if (!IsUIM) Queries[0].IDColl.set_UIMode(false);
      }
    } else {
      if (r == 0) {
        oDoc = Queries[0].Document;
      }
    }
    return oDoc;
  }

  public void SetDocument(IDDocument NewValue) {
    SetQueryDocument(0, NewValue, false);
  }

  public void AddLookupParam(int QryIndex, int TblIdx, int FldIdx, String PropName)  {
    AddLookupParam(QryIndex, TblIdx, FldIdx, PropName, false);
  }

  public void AddLookupParam(int QryIndex, int TblIdx, int FldIdx, String PropName, bool AutoLookup) {
    Queries[QryIndex].AddLookupParam(TblIdx, FldIdx, PropName, AutoLookup);
  }

  public void AddLookupValue(int QryIndex, String PropName, IDVariant Value) {
    Queries[QryIndex].AddLookupValue(PropName, Value);
  }

  /// <summary>
  /// Every secondary query (index 1 and up) that is document-based and whose master table name
  /// equals the document's type name gets this document, so several queries can share one lookup
  /// document.
  /// </summary>
  public void SetLookupDocument(IDDocument Document) {
    if (Document != null) {
      string doName = Document.TypeName();
      for (int i = 1; i < Queries.Length; i++) {
        if (Queries[i].IsDO && Queries[i].MstTableName.Equals(doName)) {
          Queries[i].IsDO = true;
          Queries[i].Document = Document; 
        }
      }
    }
  }

  public IDDocument pDocument() { 
    return GetDocument();
  }

  public void set_pDocument(IDDocument d) {
    SetDocument(d);
  }

  public IDCollection pCollection() { 
    return Queries[0].IDColl;
  }

  public void set_pCollection(IDCollection c) {
    SetQueryCollection(0, c);
  }

  public IDVariant FieldValue(int FldIndex) {
    // Reads the value at the attached row AttR and wraps it in a new IDVariant.
    return new IDVariant(Fields[FldIndex].bValues(AttR).Value);
  }

  public void set_FieldValue(int FldIndex, IDVariant NewValue) {
    // The panel is marked modified and revalidated only when UpdateField reports that the value
    // was accepted.
    if (Fields[FldIndex].UpdateField(NewValue)) {
      SetModified(MainFrm);
      ReValidate();
    }
  }

  public int RowUpdateCount(int i) {
    return iRowUpdateCount[i];
  }

  public void set_RowUpdateCount(int i, int n) {
    iRowUpdateCount[i] = n;
  }

  /// <summary>
  /// A positive code is a bit set in EnabledCommands, and a negative code's absolute value is a bit
  /// set in ExtendedEnabledCommands. For example, mask 6 with cmd 4 and st false gives (6 &amp; ~4)
  /// | 0 = 2. The caption and client are refreshed only when the mask really changed, so a code of
  /// 0 never triggers a refresh.
  /// </summary>
  public void SetCommandEnabled(int cmd, bool st) {
    int oldEnabledCmds = (cmd > 0) ? EnabledCommands : ExtendedEnabledCommands; 
    if (cmd > 0) {
      EnabledCommands = (EnabledCommands & ~cmd) | (st ? cmd :  0);
    } else {
      ExtendedEnabledCommands = (ExtendedEnabledCommands & ~Math.Abs(cmd)) | (st ? Math.Abs(cmd) : 0);
    }

    if ((cmd > 0 && oldEnabledCmds != EnabledCommands) || (cmd < 0 && oldEnabledCmds != ExtendedEnabledCommands)) {
      set_RDCaption(true);
      if (cmd > 0) {
        RD3Change((int)PROP_ENCOMMANDS);
      } else {
        RD3Change((int)PROP_EXTENDEDENCOMMANDS);
      }
    }
  }

  public bool IsCommandEnabled(int cmd) {
    // Uses the same sign split as SetCommandEnabled; a code of 0 checks no bit and returns false.
    if (cmd > 0) {
      return (EnabledCommands & cmd) != 0;
    } else {
      return (ExtendedEnabledCommands & Math.Abs(cmd)) != 0;
    }
  }

  public int FixedCols() {
    return iFixedCols;
  }

  public void set_FixedCols(int n) {
    // The redraw flag and client notice are raised only for a real change.
    if (iFixedCols != n) {
      set_RD(true);
      iFixedCols = n;
      RD3Change((int)PROP_FIXCOLUMNS);
    }
  }

  /// <summary>
  /// Uses the row-0 document, or the template when there is none. When there is no document, or its
  /// metadata lacks SERV_EXTSCHEMA, the panel is treated as web tier and extended fields are
  /// hidden. Otherwise the extended schema is fetched and applied field by field. Nothing is done
  /// when neither the document nor the schema changed since the last call.
  /// </summary>
  internal void AdjustExtProp() {
    int i = 0;
    int idxDO = 0;
    DOMDObj d = null;
    DOMDObj ed = null;
    DOMDProp p = null;
    DOMDProp xp = null;
    bool isExtended = false;
    bool IsWebTier = false;
    PField mf = null;
    bool ExtSchemaChanged = false;
    bool DocChanged = false;
    IDDocument oDoc = GetDocument(0);
    if (oDoc == null) oDoc = Queries[0].DocTempl;

    if (oDoc != null) {
      d = oDoc.GetMD();
      if ((d.Services & MDOInit.SERV_EXTSCHEMA) == 0) {
        IsWebTier = true;
      }
    } else {
      IsWebTier = true;
    }
    if (!IsWebTier) {
      try {
        ed = oDoc.GetExtSchema();
      }  catch (System.Exception e) {
        MainFrm.DTTObj.AddException(iGuid, "Panel.AdjustExtProp", "Can't get Extended Schema", e);
      }
    }
    // LastExtSchema keeps the last non-null schema, so a call that gets no schema counts as a
    // schema change whenever one was cached before.
    DocChanged = (LastExtDoc != oDoc);
    ExtSchemaChanged = (LastExtSchema != ed);
    if (!DocChanged && !ExtSchemaChanged) { // no need to do anything
      return;
    }
    LastExtDoc = oDoc;
    if (ed != null) {
      LastExtSchema = ed;
    }
    if (IsWebTier) { // if doc is not in memory create an extimate schema based on the list of extended properties
      // Main-query fields flagged IsExtended, and lookup fields whose master field is extended,
      // get OBJ_VISIBLE set to 0; the lookup fields also lose any lookup extension.
      for (i = 0; i < Fields.Length; i++) {
        if (Fields[i].IdxPanel == 0) {
          if (Fields[i].IsExtended) {
            SetFlags(2, i, 0, (int)Glb.OBJ_VISIBLE);
          }
        } else if (Fields[i].IdxPanel > 0) {
          mf = Queries[Fields[i].IdxPanel].GetMstField();
          if (mf != null && mf.IsExtended) {
            SetFlags(2, i, 0, (int)Glb.OBJ_VISIBLE);
            Fields[i].ExtendLookup(null, false);
          }
        }
      }
    } else {
      for (i = 0; i < Fields.Length; i++) {
        // A field counts as extended when its document property has ExtPropIdx > 0. With a schema
        // entry in range, headers, list id, flags, max length, data type and mask come from that
        // entry, and the field stays extended only if the entry's type string is "DO".
        if (Fields[i].IdxPanel == 0) { // if field is in a main query
          idxDO = Fields[i].GetDOIdx(oDoc);
          if (idxDO > 0) {
            p = d.GetProp(idxDO);
            if (p.ExtPropIdx > 0) {
              isExtended = true;
              Fields[i].IsExtended = true;
              if (ed != null) {
                if (p.ExtPropIdx <= ed.GetNumProp()) {
                  xp = ed.GetProp(p.ExtPropIdx);
                  isExtended = xp.DTString == "DO";
                  Fields[i].AbbrHeaderForm = xp.UIName;
                  Fields[i].AbbrHeaderList = xp.UIName;
                  Fields[i].Header = xp.UIName;
                  Fields[i].RD3Change((int)RD3Glb.FLD_LISTHEADER);
                  Fields[i].RD3Change((int)RD3Glb.FLD_HEADER);
                  Fields[i].RD3Change((int)RD3Glb.FLD_FORMHEADER);
                  Fields[i].IDLista = xp.IDList;
                  // On mobile, when the schema has changed and the entry names a list id, the
                  // values are loaded here from DO_VALUES in DO_SEQ order. IDLista is cleared
                  // because the list now lives in the field. The document's OnSQLQuery may return
                  // extra WHERE text that is ANDed to the query.
                  if (MainFrm.IsMobile() && (xp.IDList != "") && ExtSchemaChanged) {
                    Fields[i].IDLista = "";
                    ClearValueList(i);
                    IDConnection oDBObj = d.DBObj;
                    if (oDBObj == null)
                      oDBObj = oDoc.GetDBObj();
                    if (oDBObj != null) {
                      string query = "";
                      try {
                        query = "select DO_CODE, DO_DESCRIPTION from DO_VALUES where DO_LISTID = "
                                        + IDL.Quote(new IDVariant(xp.IDList));
                        IDVariant WhereClause = new IDVariant();
                        oDoc.OnSQLQuery(new IDVariant(query), new IDVariant((long)IDCollection.SQLCursorType.SQLQuery), WhereClause);
                        if (WhereClause.stringValue().Length > 0) {
                          query = query + " and ";
                          query = query + WhereClause;
                        }
                        query = query + " order by DO_SEQ";
                        IDCachedRowSet oRowSet = oDBObj.OpenRS(query);
                        oDoc.AfterSQLQuery(new IDVariant(query), new IDVariant((long)IDCollection.SQLCursorType.SQLQuery), oRowSet, new IDVariant());

                        int nRows = oRowSet.RecordCount();
                        int i1 = 0;
                        if (!oRowSet.EOF()) {
                          oRowSet.MoveFirst();
                        }
                        while (!oRowSet.EOF()) {
                          i1++;
                          // The last argument is true for every row but the last, e.g. for 3 rows:
                          // true, true, false.
                          SetValueListItem(i, oRowSet.Get("DO_CODE"), oRowSet.Get("DO_DESCRIPTION").stringValue(), "", "", -1, i1 < nRows);
                          oRowSet.MoveNext();
                        }
                      } catch (System.Exception e) {
                        // AfterSQLQuery is still called, with a null row set and the error text,
                        // before the warning is logged.
                        oDoc.AfterSQLQuery(new IDVariant(query), new IDVariant((long)IDCollection.SQLCursorType.SQLQuery), null, new IDVariant(e.Message));
                        MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN, iGuid, 336, "IDPanel.AdjustExtProp", "Panel " + GetDTTCaption() +
                                              ": cannot load value list for extended properties. Error is " + e.Message);
                      }
                    }
                  } else if ((xp.IDList == "") && (MainFrm.IsMobile())) {
                    ClearValueList(i);
                  }
                  // Optional follows Nullable. The field stays enabled unless the property is
                  // read-only and the document is not newly inserted, so inserted documents can
                  // still fill read-only properties. The mask limits the change to these two bits.
                  SetFlags(2, i, (xp.Nullable ? (int)Glb.FLD_ISOPT : 0) | ((xp.ReadOnly && !oDoc.Inserted()) ? 0 : (int)Glb.OBJ_ENABLED), (int)(Glb.FLD_ISOPT | Glb.OBJ_ENABLED));
                  if (xp.MaxLength > 0) {
                    Fields[i].MaxLength = xp.MaxLength;
                    Fields[i].RD3Change((int)RD3Glb.FLD_MAXLENGTH);
                  }
                  Fields[i].DataType = xp.DataType;
                  Fields[i].RD3Change((int)RD3Glb.FLD_DATATYPE);
                  if (xp.Mask != null && xp.Mask.Length > 0) {
                      Fields[i].Mask = xp.Mask;
                      Fields[i].RD3Change((int)RD3Glb.FLD_MASK);
                  }
                }
              }
              // isExtended is still true here when no schema entry was read or the entry's type is
              // "DO"; such a field loses its list id and gets OBJ_VISIBLE set to 0.
              if (isExtended) {
                Fields[i].IDLista = "";
              }
              SetFlags(2, i, isExtended ? 0 : (int)Glb.OBJ_VISIBLE, (int)Glb.OBJ_VISIBLE);
              if (xp != null && xp.Lookup != null && xp.Lookup.Length > 0) {
                SetFlags(2, i, 0, (int)Glb.FLD_AUTOLOOKUP);
              } else {
                SetFlags(2, i, (int)Glb.FLD_AUTOLOOKUP, (int)Glb.FLD_AUTOLOOKUP);
              }
            }
          }
        }  else if (Fields[i].IdxPanel > 0) {
          // A lookup field follows its query's master field. It is hidden while that field is
          // extended, unless the master field has a value list or the schema entry links to
          // another document. Its enabled bit is copied from the master field.
          mf = Queries[Fields[i].IdxPanel].GetMstField();
          if (mf != null && mf.IsExtended) {
            isExtended = true;
            xp = null;
            idxDO = mf.GetDOIdx(oDoc);
            if (idxDO > 0 && ed != null) {
              p = d.GetProp(idxDO);
              if (p.ExtPropIdx > 0 && p.ExtPropIdx <= ed.GetNumProp()) {
                xp = ed.GetProp(p.ExtPropIdx);
              }
            }
            if (mf.IDLista.Length > 0) {
                isExtended = false;
            }
            if (xp != null && xp.LinkedDoc != null) {
                isExtended = false;
                // fash is true for a description field whose first value rect has the same top and
                // height as the master field's, i.e. laid out on the same line.
                Rect rect1 = Fields[i].GetValueRect(1, 0);
                Rect rect2 = mf.GetValueRect(1, 0);
                bool fash = false;
                if ((rect1.Top == rect2.Top && rect1.Height == rect2.Height) && ((Fields[i].Flags & (int)Glb.FLD_ISDESCR) != 0)){
                  fash = true;
                }
                Fields[i].ExtendLookup(xp.LinkedDoc, fash || Fields[i].flLookupExtended);
            } else {
                Fields[i].ExtendLookup(null, false);
            }
            if (xp != null && xp.Lookup != null && xp.Lookup.Length > 0) {
                SetFlags(2, i, 0, (int)Glb.FLD_AUTOLOOKUP);
            } else {
                SetFlags(2, i, (int)Glb.FLD_AUTOLOOKUP, (int)Glb.FLD_AUTOLOOKUP);
            }
            SetFlags(2, i, (isExtended ? 0 : (int)Glb.OBJ_VISIBLE) | (mf.Flags & (int)Glb.OBJ_ENABLED), (int)(Glb.OBJ_VISIBLE | Glb.OBJ_ENABLED));
          }
        }
      }
    }
  }

  /// <summary>
  /// ActiveElement is read as a frame prefix before the first "C", e.g. "F3C2" has the prefix "F3".
  /// With FrIndex 3 it matches, but "F31C2" gives "F31" and does not. A string without "C", or a
  /// missing parent, gives false.
  /// </summary>
  public bool HasFocus() {
    if (Parent == null) {
      return false;
    }
    int idx = Parent.ActiveElement.IndexOf("C");
    if (idx >= 0) {
      if (Parent.ActiveElement.Substring(0, idx).Equals("F" + FrIndex)) {
        return true;
      } else {
        return false;
      }
    } else {
      return false;
    }
  }
  /// <summary>
  /// The master panel code is resolved to a frame index at most once; the code is cleared when
  /// found. If a code was pending, the check is forced, provided MasterPanelIdx is positive.
  /// </summary>
  private void SearchForMasterPanel() {
    bool fl = false;
    if (MasterPanelCode != null) {
      fl = true;
      IDPanel tmpPanel = Parent.SearchPanel(MasterPanelCode);
      if (tmpPanel != null) {
        MasterPanelIdx = tmpPanel.FrIndex;
        MasterPanelCode = null;
      }
    }
    if (MasterPanelIdx > 0) {
      CheckMasterDocument(fl);
    }
  }

  /// <summary>
  /// Works only when the master's current document changed or force is set. A null master document
  /// empties this panel. Otherwise the child collection is taken by its stored index, or as the
  /// first metadata collection whose ChildrenName equals this panel's master table name. Its sort
  /// is rebuilt from DOSortCriteria in order, it is loaded, bound, and the panel copies the
  /// master's lock state.
  /// </summary>
  public void CheckMasterDocument(bool force) {
    IDPanel MasterPanel = (IDPanel)Parent.Frames[MasterPanelIdx].Content;
    IDDocument CurrentMasterDocument = MasterPanel.GetDocument();
    if ((LastMasterDocument != CurrentMasterDocument) || force) {
      LastMasterDocument = CurrentMasterDocument;
      if (CurrentMasterDocument == null) {
        SetQueryDocument(0, null, false);
      } else {
        IDCollection DetailCollection = null;
        if (iDetailCollection != -1) {
          DetailCollection = CurrentMasterDocument.GetCollByIndex(iDetailCollection);
        } else {
          DOMDObj d = CurrentMasterDocument.GetMD();
          for (int i = 1; i <= d.GetNumColl(); i++) {
            DOMDColl c = d.GetColl(i);
            if (c.ChildrenName.Equals(Queries[0].MstTableName)) {
              DetailCollection = CurrentMasterDocument.GetCollByIndex(i);
              break;
            }
          }
        }
        if (DetailCollection != null) {
          DetailCollection.ClearSort();
          if (Queries[0].DOSortCriteria!=null) {
            IEnumerator it =  Queries[0].DOSortCriteria.GetEnumerator();
            while (it.MoveNext()) {
              int PropIdx = (int) it.Current;
              DetailCollection.SortBy(PropIdx);
            }
          }
          try {
            if (!CurrentMasterDocument.Inserted()) {
              int oldUpdCount = CurrentMasterDocument.UpdateCount();
              CurrentMasterDocument.LoadCollectionDirect(DetailCollection, 9999, true);
              if (CurrentMasterDocument.UpdateCount() != oldUpdCount) {
                MasterPanel.UpdatePanel(MainFrm);
              }
            }
          } catch (System.Exception) {}
          SetQueryCollection(0, DetailCollection);
        }
      }
      set_Locked(MasterPanel.Locked());
    }
  }

  public void SetDetailCollection(IDVariant CollIdx) {
    // Only a change of index acts: the master panel is looked up if only its code is known, then
    // the detail collection is rebound by a forced check.
    if (iDetailCollection != CollIdx.intValue()) {
      iDetailCollection = CollIdx.intValue();
      if (MasterPanelIdx == 0 && MasterPanelCode != null) {
        SearchForMasterPanel();
      }
      CheckMasterDocument(true);
    }
  }

  /// <summary>
  /// nRow is the visible row. ValidatingRow is set to it for the duration so the field and row
  /// error calls target that row, then it is restored. Main-query field errors are shown first.
  /// Next come the merged collection errors of each lookup query. Last, the remaining property
  /// errors and the document-level errors go together into one row error.
  /// </summary>
  public void DumpDocErrors(IDDocument Doc, int nRow, bool Children, ArrayList NoCollList) {
    int i = 0;
    int idxDO = 0;
    DOError DOErr = null;
    string s = null;
    string err = null;
    ArrayList collections = new ArrayList();
    ArrayList panelIdxs = new ArrayList();
    ArrayList usedProps = new ArrayList();
    bool TopFrm;
    if (Doc.HasErrors(true)) {
      int oldValidatingRow = ValidatingRow;
      ValidatingRow = nRow;
      for (i = 0; i < Fields.Length; i++) {
        if (Fields[i].IdxPanel == 0) {
          idxDO = Fields[i].GetDOIdx(Doc);
          // Fields that are visible or enabled take their property's error, and the property is
          // recorded in usedProps so the later pass does not repeat it.
          if (idxDO > -1 && ((Fields[i].Flags & 
          ((int)Glb.OBJ_VISIBLE | (int)Glb.OBJ_ENABLED))!=0)) {
            usedProps.Add(idxDO);
            DOErr = Doc.GetPropDOError(idxDO);
            if (DOErr != null) {
              if (DOErr.ErrType == (int)IDDocument.ERR_ERROR || !DOErr.Ack) {
                SetFieldErrorText(Fields[i].Index, DOErr.Text, DOErr.ErrType, DOErr.Shown, DOErr);
              }
            }
          }
        }
        if (Fields[i].IdxPanel > 0) {
          // panelIdxs makes each lookup query handled once, at the first field that refers to it.
          TopFrm = (panelIdxs.IndexOf(Fields[i].IdxPanel) == -1);
          if (TopFrm) {
            Queries[Fields[i].IdxPanel].GetRelevantDocProp(collections, Doc);
            s = "";
            int iSev = 9999;
            IEnumerator it = collections.GetEnumerator();
            bool AllShown = true;
            while (it.MoveNext()) {
              int CollProp = (int)it.Current;
              DOErr = Doc.GetPropDOError(CollProp);
              usedProps.Add(CollProp);
              if (DOErr != null) {
                AllShown &= DOErr.Shown;
                // Identical texts are merged and joined with " - ", e.g. "A - B". The severity
                // kept is the lowest ErrType among the collected errors.
                if (!s.Contains(DOErr.Text)) {
                  if (s.Length > 0) s += " - ";
                  s += DOErr.Text;
                  if (DOErr.ErrType < iSev) { iSev = DOErr.ErrType; }
                }
              }
            }
            if (s.Length > 0) {
              // The field that carries the merged message is chosen by score: 4 if visible, 2 if
              // enabled, 1 if not a description field. For example, a visible, enabled code field
              // (7) beats a visible, disabled description field (4). On a tie the earliest field
              // is kept.
              int iFld = i;
              int iSeqR = Fields[i].IsVisible(nRow) ? 4 : 0;
              iSeqR += Fields[i].IsEnabled(nRow) ? 2 : 0;
              iSeqR += ((Fields[i].Flags & (int)Glb.FLD_ISDESCR) != 0) ? 0 : 1;
              for (int k = i + 1; k < Fields.Length; k++) {
                if (Fields[k].IdxPanel == Fields[iFld].IdxPanel) {
                  int iSeqRk = Fields[k].IsVisible(nRow) ? 4 : 0;
                  iSeqRk += Fields[k].IsEnabled(nRow) ? 2 : 0;
                  iSeqRk += ((Fields[k].Flags & (int)Glb.FLD_ISDESCR) != 0) ? 0 : 1;
                  if (iSeqRk > iSeqR) {
                    iFld = k;
                    iSeqR = iSeqRk;
                  }
                }
              }
              bool SetErrInFrame = SetFieldErrorText(Fields[iFld].Index, s, iSev, AllShown);
              // The errors are marked shown only when the text was placed in the frame, so
              // otherwise they can still surface in a later pass.
              if (SetErrInFrame) {
                IEnumerator it2 = collections.GetEnumerator();
                while (it2.MoveNext()) {
                  int CollProp = (int)it2.Current;
                  DOErr = Doc.GetPropDOError(CollProp);
                  if (DOErr != null) {
                    DOErr.Shown = true;
                  }
                }
              }
            }
            panelIdxs.Add(Fields[i].IdxPanel);
          }
        }
      }
      collections.Clear();
      DOMDObj Doc_d = Doc.GetMD();
      s = "";
      for (i = 1; i <= Doc_d.GetNumProp(); i++) { // It IS NOT a number of errors
        // Only properties not already used by a field, with an unshown error or warning, are
        // added, as "<b>UIName</b>: text" joined by commas, and each one is marked shown.
        TopFrm = (usedProps.IndexOf(i) == -1);
        if (TopFrm) {
          DOErr = Doc.GetPropDOError(i);
          if (DOErr != null) {
            if (DOErr.ErrType == (int)IDDocument.ERR_ERROR || DOErr.ErrType == (int)IDDocument.ERR_WARNING) {
              if (!DOErr.Shown) {
                if (s.Length > 0) { s += ", "; }
                s += "<b>" + Doc_d.GetProp(i).UIName + "</b>: " + DOErr.Text;
                DOErr.Shown = true;
              }
            }
          }
        }
      }
      collections.Clear();
      // Document-level errors are appended to the same text, which then becomes the error of the
      // validating row.
      Doc.GetDocErrors(collections);
      i = 0;
      IEnumerator it1 = collections.GetEnumerator();
      while (it1.MoveNext()) {
        err = (string)it1.Current;
        if (s.Length > 0) {
          s += ", ";
        }
        s += err;
      }
      if (s.Length > 0) {
        SetRowError(ValidatingRow, s);
      }
      ValidatingRow = oldValidatingRow;
    }
    if (Children) {
      DumpChildrenError(Doc, true, NoCollList);
    }
  }

  public void DumpCollErrors(IDCollection Coll, bool Children, IDDocument OnlyDoc, ArrayList NoCollList)  {
    int i = 0;
    IDDocument Doc = null;
    String message = null;
    String s = null;
    ArrayList collections = null;
    // offset is the zero-based index of the first visible record, e.g. ActualPosition 15 and AttR
    // 2 give 12. Documents 12 to 12+NumRows-1 get per-field errors on row i-offset. The others are
    // posted as parent messages with the one-based index i+1. Deleted documents are included and
    // counted in i.
    int offset = ActualPosition() - AttR - 1;

    Coll.set_ShowDeleted(true);
    Coll.MoveFirst();
    i = 0;
    while (!Coll.IsEof()) {
      Doc = Coll.GetAt();
      if (OnlyDoc == null || OnlyDoc == Doc) {
        if (Doc.HasErrors()) {
          if (i>= offset && i < offset + NumRows) {
            DumpDocErrors(Doc, i - offset, false, NoCollList);
          } else {
            collections = new ArrayList();
            Doc.GetDocErrors(collections);
            message = "";
            IEnumerator it = collections.GetEnumerator();
            while (it.MoveNext()) {
              s = (string)it.Current;
              if (message.Length > 0) {
                message += "\n";
              }
              message += Doc.GetName(1) + s;
            }
            if (message.Length > 0) {
              Parent.SetMessage(this,3, message, "", "DOC", i+1, false);
            }
          }
        }
        if (Children) {
          DumpChildrenError(Doc, true, NoCollList);
        }
      }
      Coll.MoveNext();
      i++;
    }
    Coll.set_ShowDeleted(false);
  }

  /// <summary>
  /// The root document's own errors are left to the caller; only its child collections are walked,
  /// recursively. For a non-root document, each unshown property error is placed on a field of a
  /// detail panel bound to its parent collection when the document is in that panel's visible
  /// range. Otherwise it goes to a parent message, at level 3 for ERR_ERROR and 2 otherwise. Either
  /// way the error is marked shown.
  /// </summary>
  public void DumpChildrenError(IDDocument Doc, bool Root, ArrayList NoCollList) {
    int idxCollPosition = 0;
    DOMDObj DOMD = Doc.GetMD();
    ArrayList errorMsgs = null;
    string s = null;
    string err = null;
    DOError DOErr = null;
    if (!Root) {
      if (Doc.HasErrors()) {
        for (idxCollPosition = 1; idxCollPosition <= DOMD.GetNumProp(); idxCollPosition++) { // It IS NOT a number of errors
          DOErr = Doc.GetPropDOError(idxCollPosition);
          if (DOErr != null && !DOErr.Shown) {
            err = DOErr.Text;
            bool doAdd = false;
            if (Doc.ParentCollection() != null) {
              IDPanel panel = null;
              // Frames are searched from index 1, and the first panel that has a master index and
              // is bound to this document's parent collection is taken.
              for(int i=1;i< Parent.Frames.Length;i++) {
                if (Parent.Frames[i].Content != null && Parent.Frames[i].Content is IDPanel) {
                  IDPanel p = (IDPanel)Parent.Frames[i].Content;
                  if (p.MasterPanelIdx > 0 && p.pCollection() == Doc.ParentCollection()) {
                    panel = p;
                    break;
                  }
                }
              }
              if (panel != null) {
                int idx = Doc.ParentCollection().FindDoc(Doc);
                int oldIdx = panel.ValidatingRow;
                int pos = panel.ActualPosition() - panel.AttR;
                // The visible range starts at pos = ActualPosition - AttR, e.g. 15 - 2 = 13, so
                // idx 14 maps to row 1. The panel's ValidatingRow is borrowed for the error call
                // and restored afterwards.
                if (idx >= pos && idx <= pos + panel.NumRows - 1) {
                  panel.ValidatingRow = idx - pos;
                  for (int i = 0; i < panel.UFields() ; i++) {
                    if (panel.bFields(i).IdxPanel == 0) {
                      int idxDO = panel.bFields(i).GetDOIdx(Doc);
                      if (idxDO > -1 && ((panel.bFields(i).Flags & (int)(Glb.OBJ_VISIBLE | Glb.OBJ_ENABLED))!=0)) {
                        if (idxDO == idxCollPosition) {
                          if (DOErr.ErrType == (int)IDDocument.ERR_ERROR || !DOErr.Ack) {
                            panel.SetFieldErrorText(panel.bFields(i).Index, DOErr.Text, DOErr.ErrType, DOErr.Shown, DOErr);
                            panel.SetRDRowSel(panel.ValidatingRow, true);
                            doAdd = true;
                            break;
                          }
                        }
                      }
                    }
                  }
                  panel.ValidatingRow = oldIdx;
                }
              }
            }
            if (!doAdd) {
              Parent.SetMessage(DOMD.GetProp(idxCollPosition), DOErr.ErrType == (int)IDDocument.ERR_ERROR ? 3 : 2, err, "", "VAL", 0, false);
            }
            DOErr.Shown = true;
          }
        }
        errorMsgs = new ArrayList();
        Doc.GetDocErrors(errorMsgs);
        err = "";
        IEnumerator it = errorMsgs.GetEnumerator();
        while (it.MoveNext()) {
          s = (string)it.Current;
          if (err.Length > 0) {
            err += "\n";
          }
          err += s;
        }
        // Document-level errors are joined by newlines and posted as one message at the document's
        // index in its parent collection, or 0 when it has none.
        if (err.Length > 0) {
          int pos = 0;
          if (Doc.ParentCollection() != null) {
            pos = Doc.ParentCollection().FindIndex(Doc);
          }
          Parent.SetMessage(Doc, 3, err, "", "DOC", pos, false);
        }
      }
    }
    for (idxCollPosition = 1; idxCollPosition <= DOMD.GetNumColl(); idxCollPosition++) {
      IDCollection Coll = Doc.GetCollByIndex(idxCollPosition);
      bool Skip = NoCollList!=null && NoCollList.Contains(Coll);
      // Deleted children are shown for the walk so their errors are reached, and hiding is
      // switched back on afterwards.
      Coll.set_ShowDeleted(true);
      Coll.MoveFirst();
      while (!Coll.IsEof()) {
        IDDocument Doc2 = Coll.GetAt();
        // If [Skip] is true we only look into deleted docs or docs alredy shown in a guicomponent
        if (!Skip || Doc2.Deleted() || Doc2.Hidden()) {
          DumpChildrenError(Doc2, false, NoCollList);
        }
        Coll.MoveNext();
      }
      Coll.set_ShowDeleted(false);
    }
  }

  public void DumpDOErrors() {
    DumpDOErrors((IDDocument)null, false);
  }

  public void DumpDOErrors(IDDocument Doc) {
    DumpDOErrors(Doc, false);
  }

  public void DumpDOErrors(IDDocument Doc, bool FlChildren) {
    // Under RD3, the panel's temporary messages are cleared before new ones are posted.
    if (MainFrm.ParamsObj().UseRD3) {
      Parent.RemovePanelTempMsg(this);
    }
    if (Queries[0].IDColl != null) {
      // A panel bound to a collection always walks children; FlChildren applies only to a
      // single-document panel, whose errors go to the AttR row.
      DumpCollErrors(Queries[0].IDColl, true, Doc, null);
    } else {
      if (Queries[0].Document != null) {
        if (Doc == null || Doc == Queries[0].Document) {
          DumpDocErrors(Queries[0].Document, AttR, FlChildren, null);
        }
      }
    }
  }

  public bool HasQBE() {
    return HasQBE(true);
  }

  /// <summary>
  /// Looks at the row-0 text of the master fields. Any non-empty text counts, except that with
  /// ExcludeVL a field that has a value list is ignored.
  /// </summary>
  public bool HasQBE(bool ExcludeVL) {
    for (int i=0;i<MasterFields.Length;i++) {
      String s = MasterFields[i].bValues(0).Text;
      if (s.Length > 0) {
        if ((MasterFields[i].ValueList.Count == 0) || !ExcludeVL) {
          return true;
        }
      }
    }
    return false;
  }

  public void OpenAttachmentForm() {
    // Any failure while opening the attachment form is ignored.
    try {
      IDDocument Doc = GetDocument();
      if (Doc != null && MainFrm.DocHelper != null) {
        MainFrm.DocHelper.OpenAttachmentForm(Doc);
      }
    } catch(System.Exception) {
    }
  }
  
  public void AddDOSortCriteria(int idx) {
    Queries[0].AddDOSortCriteria(idx);
  }
  
  public void SetCmdIdx(WebEntryPoint MainFrm, int FldIdx, int CmdIdx) {
    Fields[FldIdx].CmdIdx  = CmdIdx;
    // The tooltip is copied from the command table only for fields with IdxPanel -1.
    if (Fields[FldIdx].IdxPanel == -1) {
      Fields[FldIdx].Tooltip = MainFrm.CmdObj.CmdLin[CmdIdx].ToolTip;
      Fields[FldIdx].RD3Change((int)RD3Glb.FLD_TOOLTIP);
    }
  }

  public bool IsIMDB() {
    // True when query 0 has a non-negative IMDB data source index.
    return Queries[0].IMDBDataSource > -1;
  }

  public bool IsDO() {
    return Queries[0].IsDO;
  }

  public void SetFieldEditor(int FldIndex, int Editor) {
    // Acts only on a real change of editor; the field's editor is set up again only when
    // UseIDEditor is on.
    if (Editor != Fields[FldIndex].EditorType) {
      Fields[FldIndex].EditorType = Editor;
      Fields[FldIndex].RD3Change((int)RD3Glb.FLD_EDITORTYPE);
      set_RD(true);
      if (MainFrm.ParamsObj().UseIDEditor) {
        Fields[FldIndex].setFieldEditor();
      }

    }
  }
}
}
