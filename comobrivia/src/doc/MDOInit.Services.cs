using System;
using System.Data;
using System.Collections;
using com.obrivia.doc;
using com.obrivia.ws;
using com.obrivia.ids;

namespace com.obrivia.doc {
  /// <summary>
  /// IDOInit class to load a DOMDObj definition
  /// </summary>
  public partial class MDOInit {
    public static DOMDObj LoadSchema(IDDocument Doc, IDVariant SchemaName) {
      DOMDObj mdoRetVal;

      DOMDObj mdo = Doc.GetMD();
      IDConnection DB = mdo.DBObj;
      // The metadata connection takes precedence; the document connection is only a fallback.
      if (DB == null)
        DB = Doc.GetDBObj();
      if (DB == null)
        throw new Exception("ERR " + DOERR_NODBCONN + ": " + mdo.ObjTag + " Non connesso al DB");
      try {
        string SQL = "select * from DO_SCHEME where DO_CODE = " + IDL.Quote(SchemaName);
        IDCachedRowSet rs = (IDCachedRowSet)DB.OpenRS(SQL);
        // Zero or several schema rows with this code both give a null result rather than an error.
        if (rs.RecordCount() != 1) {
          mdoRetVal = null;
        } else {
          rs.MoveFirst();
          DOMDObj mdoSch = new DOMDObj();
          mdoSch.ObjTag = SchemaName.stringValue();
          mdoSch.UIName = rs.Get("DO_DESCRIPTION").stringValue();
          SQL = "select * from DO_PROPSCHEME" + " where DO_SCHEMAID = " + IDL.Quote(rs.Get("DO_SCHEMAID")) + " order by DO_SEQ";
          IDCachedRowSet rsP = (IDCachedRowSet)DB.OpenRS(SQL);
          mdoSch.SetNumProp(rsP.RecordCount());
          if (!rsP.EOF())
            rsP.MoveFirst();
          int DirPropIdx = 0;
          while (!rsP.EOF()) {
            DOMDProp mdpSch = new DOMDProp();
            // Properties are 1-based and follow DO_SEQ order, so the first row becomes property 1;
            // SetNumProp above sized the list from RecordCount.
            DirPropIdx++;
            mdoSch.SetProp(DirPropIdx, mdpSch);
            mdpSch.ObjTag = rsP.Get("DO_CODE").stringValue();
            mdpSch.Name = rsP.Get("DO_CODE").stringValue();
            mdpSch.UIName = rsP.Get("DO_DESCRIPTION").stringValue();
            mdpSch.Concept = rsP.Get("DO_CONCEPT").stringValue();
            mdpSch.MaxLength = rsP.Get("DO_MAXLEN").intValue();
            mdpSch.Mask = rsP.Get("DO_MASK").stringValue();
            mdpSch.IDList = rsP.Get("DO_LISTID").stringValue();
            mdpSch.DTString = rsP.Get("DO_DATATYPE").stringValue();
            // Any data type other than "NM" or "DT" stays a text (DT_CHAR).
            mdpSch.DataType = Glb.DT_CHAR;
            if (mdpSch.DTString.Equals("NM"))
              mdpSch.DataType = Glb.DT_NUM_FIXED;
            if (mdpSch.DTString.Equals("DT"))
              mdpSch.DataType = Glb.DT_DATE;
            try {
              mdpSch.Nullable = rsP.Get("DO_NULLABLE").stringValue().Equals("Y");
              mdpSch.ReadOnly = rsP.Get("DO_READONLY").stringValue().Equals("Y");
              mdpSch.Lookup = rsP.Get("DO_LOOKUP").stringValue();
              String LnkDocType = rsP.Get("DO_LNKDOC").stringValue();
              if (LnkDocType.Length > 0) {
                IDDocument lnkDoc = Doc.CreateDocument(LnkDocType);
                if (lnkDoc != null) {
                  int PKIndex = -1;
                  DOMDObj lnkMd = lnkDoc.GetMD();
                  for (int i = 1; i <= lnkMd.GetNumProp(); i++) {
                    DOMDProp mdp = lnkMd.GetProp(i);
                    if (mdp.PK) {
                      if (PKIndex == -1)
                        PKIndex = i;
                      else {
                        // A second PK property makes the key composite, which a single-column link
                        // cannot express, so the search stops and no link is made.
                        PKIndex = -1;
                        break;
                      }
                    }
                  } // for
                  // A link is built only when the linked document has exactly one PK property;
                  // with none or with two or more, PKIndex ends at -1 and no LinkedDoc is set.
                  if (PKIndex > -1) {
                    mdpSch.LinkedDoc = new DOMDLinkedDoc(LnkDocType, 1);
                    // Maps this schema property (DirPropIdx, 1-based, the current row position)
                    // onto the single PK of the linked document.
                    mdpSch.LinkedDoc.SetLinkedProp(0, DirPropIdx, PKIndex);
                  }
                }
              }
            } catch (Exception ee) {
              // "Unknown columns specious issues..."
            }
            rsP.MoveNext();
          }
          mdoRetVal = mdoSch;
        } // Schema found
      } catch (Exception xxx) {
        // Load errors are logged to the DTT engine when present and otherwise swallowed; callers
        // only see a null result.
        if (GetDTT(Doc) != null)
          GetDTT(Doc).AddException("", "DO.LoadSchema", Doc.TypeName() + ": Can't load schema", xxx);
        mdoRetVal = null;
      }

      return mdoRetVal;
    }

    /// <summary>
    /// Sets the Loaded flag on the document and, while ChildLevel is above zero, on every child
    /// collection and its items, one level fewer per step. With ChildLevel 1 the collections and
    /// their direct items are flagged, but not grandchildren.
    /// </summary>
    public static void SetLoaded(IDDocument Doc, int ChildLevel, bool flStatus) {
      Doc.set_Loaded(flStatus);

      if (ChildLevel > 0) {
        DOMDObj mdoMd = Doc.GetMD();
        for (int i = 1; i <= mdoMd.GetNumColl(); i++) {
          IDCollection collColl = Doc.GetCollByIndex(i);
          collColl.set_Loaded(flStatus);

          IEnumerator Iter = collColl.GetCollection().GetEnumerator();
          while (Iter.MoveNext()) {
            IDDocument cItem = (IDDocument)Iter.Current;
            cItem.SetLoaded(ChildLevel - 1, flStatus);
          }
        }
      }
    }

    /// <summary>
    /// Same descent as SetLoaded, but only the documents are flagged; the collections themselves
    /// keep their Inserted state.
    /// </summary>
    public static void SetInserted(IDDocument Doc, int ChildLevel, bool flStatus) {
      Doc.set_Inserted(flStatus);

      if (ChildLevel > 0) {
        DOMDObj mdoMd = Doc.GetMD();
        for (int i = 1; i <= mdoMd.GetNumColl(); i++) {
          IDCollection collColl = Doc.GetCollByIndex(i);

          IEnumerator Iter = collColl.GetCollection().GetEnumerator();
          while (Iter.MoveNext()) {
            IDDocument cItem = (IDDocument)Iter.Current;
            cItem.SetInserted(ChildLevel - 1, flStatus);
          }
        }
      }
    }

    /// <summary>
    /// Get natural sort property for the document
    /// </summary>
    /// <param name="Alias">The SQL alias to use before the DBCode</param>
    /// <returns>The natural sort property, ready to insert in the SQL. The default for empty parameter is return string (" order by Alias" + mdo.DBCode).</returns>
    public static string GetNaturalSort(IDDocument Doc, String Alias) {
      // Search the sort date
      DOMDObj mdoBase = Doc.GetMD();
      // Candidate sort properties are tried in a fixed priority order: DO_SEQUENCE, DO_CODE,
      // DO_DATE, DO_NAME. The first one that exists and has a DB column wins.
      int SortDateIdx = 0;
      for (int i = 0; i < 4; i++) {
        String prop = "";
        switch (i) {
          case 0:
            prop = "DO_SEQUENCE";
            break;
          case 1:
            prop = "DO_CODE";
            break;
          case 2:
            prop = "DO_DATE";
            break;
          case 3:
            prop = "DO_NAME";
            break;
        }
        SortDateIdx = Doc.GetPropertyIndex(prop);
        if (SortDateIdx > 0) {
          if (mdoBase.GetProp(SortDateIdx).DBCode != null && mdoBase.GetProp(SortDateIdx).DBCode.Length > 0)
            break;
          else
            SortDateIdx = 0;
        }
      } // for cycle
      if (SortDateIdx > 0) {
        return " order by " + Alias + mdoBase.GetProp(SortDateIdx).DBCode;
      } else {
        // When no candidate qualifies, an empty string is returned and no order by is added.
        return "";
      }
    } // GetNaturalSort method

    /// <summary>
    /// Generates a string with all document properties errors
    /// </summary>
    /// <returns>String with errors or "" if no errors</returns>
    public static string GetDocErrors(IDDocument Doc) {
      // 9999 stands for unlimited depth in practice.
      return GetDocErrors(Doc, 9999);
    }

    /// <summary>
    /// Generates a string with all document properties errors
    /// </summary>
    /// <returns>String with errors or "" if no errors</returns>
    public static string GetDocErrors(IDDocument Doc, int ChildrenLevel) {
      String allErr = "";
      String Err = "";
      ArrayList ExList = new ArrayList();

      DOMDObj mdoBase = Doc.GetMD();

      // Each document adds a header line even when it has no errors, so the result is never empty.
      allErr += ("*** " + Doc.GetName(1) + "\n");

      for (int i = 1; i <= mdoBase.GetNumProp(); i++) {
        Err = Doc.GetPropError(i);
        if (Err != null && Err.Length > 0)
          allErr += (mdoBase.GetProp(i).UIName + " (" + Doc.GetPropByIndex(i) + "): " + Err + "\n");
      }
      // Document-level errors are gathered after the property errors.
      Doc.GetDocErrors(ExList);
      System.Collections.IEnumerator Iter = ExList.GetEnumerator();
      while (Iter.MoveNext()) {
        allErr += ((String)(Iter.Current) + "\n");
      }
      if (ChildrenLevel > 0) {
        for (int j = 1; j <= mdoBase.GetNumColl(); j++) {
          IDCollection cl = Doc.GetCollByIndex(j);
          Iter = cl.GetCollection().GetEnumerator();
          while (Iter.MoveNext()) {
            allErr += GetDocErrors((IDDocument)Iter.Current, ChildrenLevel - 1);
          }
        }
      }
      return allErr;
    }

    /// <summary>
    /// Returns all document in error
    /// </summary>
    /// <param name="DocList">ArrayList containing Document in error</param>
    public static void GetDocErrorList(IDDocument Doc, ArrayList DocList) {
      GetDocErrorList(Doc, DocList, 9999);
    }

    /// <summary>
    /// Returns all document in error
    /// </summary>
    /// <param name="DocList">ArrayList containing Document in error</param>
    public static void GetDocErrorList(IDDocument Doc, ArrayList DocList, int ChildrenLevel) {
      // A parent is added before its children, so the list is in depth-first pre-order.
      if (Doc.HasErrors()) {
        DocList.Add(Doc);
      }

      if (ChildrenLevel > 0) {
        DOMDObj mdoBase = Doc.GetMD();
        for (int j = 1; j <= mdoBase.GetNumColl(); j++) {
          IDCollection cl = Doc.GetCollByIndex(j);
          IEnumerator Iter = cl.GetCollection().GetEnumerator();
          while (Iter.MoveNext()) {
            GetDocErrorList((IDDocument)Iter.Current, DocList, ChildrenLevel - 1);
          } // while Iterator
        }
      }
    }

    /// <summary>
    /// Verify if a service has been configured
    /// </summary>
    /// <param name="d">Document</param>
    /// <param name="s">Service ID</param>
    public static void VerifyService(IDDocument d, int s) {
      DOMDObj mdoMd = d.GetMD();
      // Services is a bit mask, and s must be one of its flags.
      if ((mdoMd.Services & s) == 0)
        throw new Exception("ERR " + DOERR_NOSERV + ": [" + d.TypeName() + "] Servizio non attivo");
      if (d.GetDocHelper() == null)
        throw new Exception("ERR " + DOERR_NOHLP + ": [" + d.TypeName() + "] Document helper non attivo");
    }

    /// <summary>
    /// Service: Edit document attachments
    /// </summary>
    /// <param name="d">The document</param>
    public static void EditAttachments(IDDocument d) {
      VerifyService(d, IVBDocument.DO_DEFSRV_ATTCHM);
      d.GetDocHelper().OpenAttachmentForm(d);
    }

    /// <summary>
    /// Service: Show an attachment (on all kind o eportal clients)
    /// </summary>
    /// <param name="d">The document</param>
    /// <param name="Code">The attachment code</param>
    public static bool ShowAttachment(IDDocument d, String Code) {
      IDVariant Result = new IDVariant();

      VerifyService(d, IVBDocument.DO_DEFSRV_ATTCHMGET);
      d.GetDocHelper().ShowAttachment(d, new IDVariant(Code), Result);
      return Result.booleanValue();
    }

    /// <summary>
    /// Service: Get an attachment
    /// </summary>
    /// <param name="d">The document</param>
    /// <param name="Code">The attachment code</param>
    /// <returns>The path</returns>
    public static string GetAttachment(IDDocument d, String Code) {
      IDVariant Result = new IDVariant();

      VerifyService(d, IVBDocument.DO_DEFSRV_ATTCHMGET);
      d.GetDocHelper().GetAttachment(d, new IDVariant(Code), Result);
      return Result.stringValue();
    }

    /// <summary>
    /// Service: Set an attachment
    /// </summary>
    /// <param name="d">The document</param>
    /// <param name="AttType">The attachment type</param>
    /// <param name="AttFile">The file path (empty for windows clients: it will be asked by file open;</param>
    /// <param name="AttDescrtiption">The attachment description</param>
    /// <returns>The attachment code</returns>
    public static string SetAttachment(IDDocument d, String AttType, String AttFile, String AttCode, String AttDescription) {
      IDVariant Result = new IDVariant();

      // Setting an attachment is checked against the same GET service flag as reading one.
      VerifyService(d, IVBDocument.DO_DEFSRV_ATTCHMGET);
      d.GetDocHelper().SetAttachment(d, new IDVariant(AttType), new IDVariant(AttFile), new IDVariant(AttCode), new IDVariant(AttDescription), Result);
      return Result.stringValue();
    }

    /// <summary>
    /// Service: Delete all document attachments
    /// </summary>
    /// <param name="d">The document</param>
    private static void DeleteAttachments(IDDocument d, int ChildLevel) {
      DOMDObj mdoMd = d.GetMD();
      // Unlike VerifyService, a document without the service or without a helper is skipped
      // without error, so the recursion still reaches its children.
      if ((mdoMd.Services & IVBDocument.DO_DEFSRV_ATTCHMGET) > 0 && d.GetDocHelper() != null) {
        d.GetDocHelper().DeleteAttachments(d);
      }
      if (ChildLevel > 0) {
        for (int i = 1; i <= mdoMd.GetNumColl(); i++) {
          IDCollection collColl = d.GetCollByIndex(i);

          IEnumerator Iter = collColl.GetCollection().GetEnumerator();
          while (Iter.MoveNext()) {
            IDDocument cItem = (IDDocument)Iter.Current;
            DeleteAttachments(cItem, ChildLevel - 1);
          }
        }
      }
    }

    public static string GetComment(IDDocument d, String Code, String Lang, String ComType) {
      IDVariant Result = new IDVariant();

      VerifyService(d, IVBDocument.DO_DEFSRV_COMMENTS);
      d.GetDocHelper().GetComment(d, new IDVariant(Code), new IDVariant(Lang), new IDVariant(ComType), Result);
      return Result.stringValue();
    }

    public static String SetComment(IDDocument d, String ComType, String ComLang, String ComText, String ComCode) {
      IDVariant Result = new IDVariant();

      VerifyService(d, IVBDocument.DO_DEFSRV_COMMENTS);
      d.GetDocHelper().SetComment(d, new IDVariant(ComType), new IDVariant(ComLang), new IDVariant(ComText), new IDVariant(ComCode), Result);
      return Result.stringValue();
    }

    /// <summary>
    /// Service: Delete all document comments
    /// </summary>
    /// <param name="d">The document</param>
    private static void DeleteComments(IDDocument d, int ChildLevel) {
      DOMDObj mdoMd = d.GetMD();
      // Same silent skip as DeleteAttachments, so children are still visited.
      if ((mdoMd.Services & IVBDocument.DO_DEFSRV_COMMENTS) > 0 && d.GetDocHelper() != null) {
        d.GetDocHelper().DeleteComments(d);
      }
      if (ChildLevel > 0) {
        for (int i = 1; i <= mdoMd.GetNumColl(); i++) {
          IDCollection collColl = d.GetCollByIndex(i);

          IEnumerator Iter = collColl.GetCollection().GetEnumerator();
          while (Iter.MoveNext()) {
            IDDocument cItem = (IDDocument)Iter.Current;
            DeleteComments(cItem, ChildLevel - 1);
          }
        }
      }
    }

    /// <summary>
    /// Builds the extra WHERE text for the company/domain, authorization level and logical deletion
    /// services, joined with " and ". It returns "" when no service applies, or when the main form
    /// is not an IWebEntryPoint.
    /// </summary>
    private static String HandleServiceFilters(IDDocument d) {
      String Filter = "";
      try {
        IWebEntryPoint MainFrm = (IWebEntryPoint)d.GetMainFrm();

        String CompSQL = "";
        String AutSQL = "";
        String LDelSQL = "";

        DOMDObj mdoMd = d.GetMD();

        if ((mdoMd.Services & SERV_DOMAIN) > 0) {
          int CompIdx = d.GetPropertyIndex("DO_COMPANY", false, true);
          int DomainIdx = d.GetPropertyIndex("DO_DOMAIN", false, true);
          int ScopeIdx = d.GetPropertyIndex("DO_SCOPE", false, true);
          if (CompIdx < 1 || DomainIdx < 1 || ScopeIdx < 1)
            throw new Exception("ERR " + DOERR_BADDOM + ": Cannot find domain properties");
          String CompField = mdoMd.GetProp(CompIdx).DBCode;
          String DomainField = mdoMd.GetProp(DomainIdx).DBCode;
          String ScopeField = mdoMd.GetProp(ScopeIdx).DBCode;
          if (CompField.Length == 0 || DomainField.Length == 0 || ScopeField.Length == 0)
            throw new Exception("ERR " + DOERR_BADDOM + ": Cannot find domain fields");
          if (MainFrm == null)
            throw new Exception("ERR " + DOERR_BADDOM + ": Framework object not set");
          String LoginCompany = MainFrm.getRolObj().glbCompanyID;
          String LoginDomain = MainFrm.getRolObj().glbDomainID;
          if (LoginCompany.Length > 0 || LoginDomain.Length > 0) {
            CompSQL = "(";
            if (LoginCompany.Length > 0)
              CompSQL += "(" + CompField + " = '" + LoginCompany.Replace("'", "''") + "' or " + ScopeField + " < 30)";
            if (LoginDomain.Length > 0)
              CompSQL += ((CompSQL.Length > 1) ? " and " : "") + "(" + DomainField + " = '" + LoginDomain.Replace("'", "''") + "' or " + ScopeField + " < 20)";
            CompSQL += ")";
          }
        }

        if ((mdoMd.Services & SERV_USERINFO) > 0) {
          int AutLevelIdx = d.GetPropertyIndex("DO_AUTLEVEL", false, true);
          if (AutLevelIdx < 1)
            throw new Exception("ERR " + DOERR_BADDOM + ": Cannot find authorization level property");
          String AutLevelField = mdoMd.GetProp(AutLevelIdx).DBCode;
          if (AutLevelField.Length == 0)
            throw new Exception("ERR " + DOERR_BADDOM + ": Cannot find authorization level field");
          if (MainFrm == null)
            throw new Exception("ERR " + DOERR_BADDOM + ": Framework object not set");
          int LoginAutLevel = MainFrm.getRolObj().glbAutLevel;
          // Only rows at or below the login authorization level pass; for example, level 5 keeps
          // rows with a level from 0 to 5.
          AutSQL = "(" + AutLevelField + " <= " + LoginAutLevel + ")";
        }

        if ((mdoMd.Services & SERV_LDELETE) > 0) {
          int LogDelIdx = d.GetPropertyIndex("DO_LDELETE", false, true);
          if (LogDelIdx < 1)
            throw new Exception("ERR " + DOERR_BADDOM + ": Cannot find logical deletion property");
          String LogDelField = mdoMd.GetProp(LogDelIdx).DBCode;
          if (LogDelField.Length == 0)
            throw new Exception("ERR " + DOERR_BADDOM + ": Cannot find logical deletion field");
          // Only rows whose deletion flag is 'N' are kept.
          LDelSQL = "(" + LogDelField + " = 'N')";
        }

        Filter = CompSQL;
        if (AutSQL.Length > 0)
          Filter = ((Filter.Length == 0) ? "" : (Filter + " and ")) + AutSQL;
        if (LDelSQL.Length > 0)
          Filter = ((Filter.Length == 0) ? "" : (Filter + " and ")) + LDelSQL;

        return Filter;
      } catch (InvalidCastException) {
        return "";
      }
    }

    /// <summary>
    /// Ask a lock on a document and its children (up to a level)
    /// </summary>
    /// <param name="Doc">The document to lock</param>
    /// <param name="ParentLevel">The level of parents (of children in the case of a root document) to verify (1: only Doc, > 1 consider parents)</param>
    /// <param name="LockInfo">Infos about the locked document(s)</param>
    /// <returns>True if the lock has been obtained</returns>
    public static bool GetLock(IDDocument Doc, int ParentLevel, String UserInfo, IDVariant LockInfo) {
      // New records are not in the DB yet, so there is nothing to lock.
      if (Doc.Inserted())
        return true;
      if (Doc.Locked()) // If the document has been locked the flag is up
        return true;
      DOMDObj mdoMd = Doc.GetMD();
      if ((mdoMd.Services & SERV_LOCKING) > 0) {
        IDWebService ws = Doc.GetRemote();
        if (ws != null) {
          String RootXML = SaveToXML(Doc, false, "", 9999, null, null, true);
          IDVariant Result = new IDVariant("");
          String RemoteDocType = mdoMd.RemoteType;
          // RemoteType is expected to look like "Service.Method"; with no dot, IndexOf returns -1
          // and Substring throws.
          String WSName = RemoteDocType.Substring(0, RemoteDocType.IndexOf("."));
          String MethName = RemoteDocType.Substring(RemoteDocType.IndexOf(".") + 1);
          return ((Boolean)ws.ID_DOExecute(RootXML, "GetLock", MethName, new Object[] { ParentLevel, UserInfo, LockInfo.stringValue() }, true, Result));
        } else {
          if (Doc.GetDocHelper() != null) {
            IDVariant Result = new IDVariant(IDVariant.TRUE);
            Doc.GetDocHelper().GetLock(Doc, new IDVariant(UserInfo), LockInfo, Result);
            // The Locked flag is set only on success, so a later call will retry.
            if (Result.isTrue())
              Doc.set_Locked(true);
            return Result.isTrue();
          } else
            return false;
        }
      } else {
        // Documents without locking delegate to the parent, one level fewer each step. With
        // ParentLevel 0 or no parent, the call counts as a success.
        return ParentLevel <= 0 || Doc.Parent() == null || Doc.Parent().GetLock(ParentLevel - 1, UserInfo, LockInfo);
      }
    }

    /// <summary>
    /// Release document lock (and parent locks up to a level)
    /// </summary>
    /// <param name="ParentLevel">The level of locks release (1: only Doc, > 1 consider parents and children for root, etc)</param>
    public static bool ReleaseLock(IDDocument Doc, int ParentLevel) {
      DOMDObj mdoMd = Doc.GetMD();
      if ((mdoMd.Services & SERV_LOCKING) > 0) {
        IDWebService ws = Doc.GetRemote();
        if (ws != null) {
          String RootXML = SaveToXML(Doc, false, "", 9999, null, null, true);
          IDVariant Result = new IDVariant("");
          String RemoteDocType = mdoMd.RemoteType;
          String WSName = RemoteDocType.Substring(0, RemoteDocType.IndexOf("."));
          String MethName = RemoteDocType.Substring(RemoteDocType.IndexOf(".") + 1);
          return ((Boolean)ws.ID_DOExecute(RootXML, "ReleaseLock", MethName, new Object[] { ParentLevel }, true, Result));
        } else {
          // Locally, nothing is released unless this instance holds the lock.
          if (!Doc.Locked())
            return false;
          if (Doc.GetDocHelper() != null) {
            // The flag is cleared before the helper call, so a helper failure still leaves the
            // document unlocked.
            Doc.set_Locked(false);
            Doc.GetDocHelper().ReleaseLock(Doc);
            return true;
          } else
            return false;
        }
      } else {
        // Also stops at documents that have a parent but no parent collection.
        return ParentLevel <= 0 || (Doc.Parent() == null || Doc.ParentCollection() == null) || Doc.Parent().ReleaseLock(ParentLevel - 1);
      }
    }

    /// <summary>
    /// Load a document property by resultset
    /// </summary>
    /// <param name="Doc">Document to load property</param>
    /// <param name="ColAss">List of document properties indexes (headers properties have to be in BaseProps to be considered)</param>
    /// <param name="RS">ResultSet with DB values (the first column is the DB code, the last one is the base position in the expression)</param>
    private static void LoadDocProp(IDDocument d, ArrayList ColAss, IDCachedRowSet RS) {
      DOMDObj mdoMd = d.GetMD();
      int ii = 0;

      int lenColAss = 0;
      if (ColAss != null) {
        lenColAss = ColAss.Count;
      }

      // ColAss null means columns are found by name (ObjTag first, then DBCode). An empty list
      // means they are read by position, counting only properties that have a DBCode.
      if (lenColAss == 0) {
        for (int i = 1; i <= mdoMd.GetNumProp(); i++) {
          DOMDProp mdp = mdoMd.GetProp(i);
          IDVariant val = null;
          Boolean flVal = false;
          if (ColAss == null) { // This means that RS.Header has been built istitutionally only with the filled ones
            int hIdx = RS.findColumn(mdp.ObjTag);
            if (hIdx == -1 && mdp.DBCode != null && mdp.DBCode.Length > 0) {
              hIdx = RS.findColumn(mdp.DBCode);
            }
            if (hIdx != -1) {
              try {
                val = RS.Get(hIdx);
                flVal = true;
              }
              catch (Exception) { }
            }
          } else if (mdp.DBCode != null && mdp.DBCode.Length > 0) {
            try {
              // RS.Get is 1-based, and ii counts the columns used so far, so the next column is
              // ii+1.
              val = RS.Get(ii+1);
              flVal = true;
            }
            catch (Exception ee) { }
          }
          if (flVal) {
            // Global settings for transformations
            if (mdp.Transformation < DOMDProp.TI_BINARY) {
              d.SetPropDirect(i, val);
              ii++;
            } else if (!UseRecord(mdp)) {
              d.SetPropDirect(i, Glb.GetTD(val, mdp.Transformation, mdp.TrFormat, mdp.TrOffset, mdp.MaxLength));
              ii++;
            }
          }
        } // for (i)
      } else {
        IEnumerator ITER = ColAss.GetEnumerator();
        while (ITER.MoveNext()) {
          int IDXProp = (int)(ITER.Current);

          int i = IDXProp;
          DOMDProp mdp = mdoMd.GetProp(i);
          // Global settings for transformations
          if (mdp.Transformation < DOMDProp.TI_BINARY) {
            d.SetPropDirect(i, RS.Get(ii + 1));
            ii++;
          } else if (!UseRecord(mdp)) {
            d.SetPropDirect(i, Glb.GetTD(RS.Get(ii + 1), mdp.Transformation, mdp.TrFormat, mdp.TrOffset, mdp.MaxLength));
            ii++;
          }
        } // while
      } // if/else
      // Second pass for TI field record

      for (int i = 1; i <= mdoMd.GetNumProp(); i++) {
        DOMDProp mdp = mdoMd.GetProp(i);
        if (UseRecord(mdp)) {
          if (mdp.RecordIdxProp == 0) {
            // The resolved index is cached on the shared metadata, so later loads skip the lookup.
            mdp.RecordIdxProp = d.GetPropertyIndex(mdp.TrFormat, false, false, true, false);
          }
          if (mdp.RecordIdxProp > 0) {
            d.SetPropDirect(i, Glb.GetTD(d.GetPropByIndex(mdp.RecordIdxProp), mdp.Transformation, mdp.TrFormat, mdp.TrOffset, mdp.MaxLength));
          }
        }
      }

      // Load datetime
      if ((mdoMd.Services & SERV_LOCKING) > 0) {
        // With locking on, the load time is stamped so that later saves can compare against it.
        int LoadTimeIdx = d.GetPropertyIndex("DO_LOADTIME", false, true);
        if (LoadTimeIdx > 0) {
          d.SetPropDirect(LoadTimeIdx, IDL.Now());
        }
      }
    }

    /// <summary>
    /// From a property return the expression to emulate the property on DB inside an expression. Attention: the expression is ready for a query on SQL SERVER only
    /// </summary>
    /// <param name="Alias">The table alias</param>
    /// <param name="mdp">Metadata property</param>
    /// <param name="bLike">If inside a Like expression</param>
    private static string GetTIExpr(String Alias, DOMDProp mdp, bool bLike, int DBType) {
      // Plain properties and binary ones inside a LIKE use the bare column; the rest are wrapped
      // in a GetTD DB function. For example, a numeric property gives
      // "dbo.GetTDN(T.COL,3,'fmt',0,10)" on SQL Server.
      if ((mdp.Transformation < DOMDProp.TI_BINARY) || (mdp.Transformation == DOMDProp.TI_BINARY && bLike == true))
        return Alias + mdp.DBCode;

      String ret = "";
      if (Glb.ClassDB(DBType) == IVBDatabase.DB_SQLSERV)
        ret = "dbo.";

      ret += "GetTD";
      int DataType = Glb.ClassDT(mdp.DataType);
      switch (DataType) {
        case 1: // numeric
          ret += "N";
          break;
        case 2: // date
          ret += "D";
          break;
        default:
          ret += "C";
          break;
      }
      ret += "(" + Alias;
      if (UseRecord(mdp))
        ret += mdp.TrFormat;
      else {
        // On Oracle the column is wrapped in CHAR() before it is passed.
        if (Glb.ClassDB(DBType) == IVBDatabase.DB_ORACLE)
          ret += "CHAR(";
        // The "convert" should be done using the DO_SCHEMAS' types
        ret += mdp.DBCode;
        if (Glb.ClassDB(DBType) == IVBDatabase.DB_ORACLE)
          ret += ")";
      }
      ret += "," + mdp.Transformation + ",'" + mdp.TrFormat + "'," + mdp.TrOffset + "," + mdp.MaxLength + ")";
      return ret;
    }

    private static Boolean UseRecord(DOMDProp mdp) {
      return mdp.Transformation == DOMDProp.TI_METADOC || mdp.Transformation == DOMDProp.TI_RECORD;
    }

    private static ArrayList GetDOBase(DOMDObj DS) {
      return GetDOBase(DS, true);
    }

    /// <summary>
    /// With dir set to true, the root base comes first and the most derived comes last; with false,
    /// the order is reversed.
    /// </summary>
    private static ArrayList GetDOBase(DOMDObj DS, bool dir) {
      ArrayList lst = new ArrayList();
      while (DS != null) {
        if (dir)
          lst.Insert(0, DS);
        else
          lst.Add(DS);
        DS = DS.BaseMD;
      }
      return lst;
    }

    /// <summary>
    /// Get binding expression for MDProp
    /// Note: because of the way o document is created the Doc class is used only for the expression (if present, otherwise the DBCode is scratch) otherwise only the DBCode is accessed.
    /// </summary>
    private static string GetPropExpr(DOMDProp mdp, IDDocument Doc, ArrayList DocMD) {
      // This strange cycle comes because this method gets the expression for the document and not for each single MD in the hierarchy
      return GetPropExpr(mdp, Doc, DocMD, true);
    }

    private static string GetPropExpr(DOMDProp mdp, IDDocument Doc, ArrayList DocMD, bool applyTI) {
      String PropExpr;

      // This strange cycle comes because this method gets the expression for the document and not for each single MD in the hierarchy
      PropExpr = Doc.GetDBExpr(mdp.Index);

      // GetDBExpr uses the numeric index (faster) but in some case the expression should be persistent
      if (PropExpr == "" && mdp.DBCode != null && mdp.DBCode.Length > 0) {
        int baseIdx = 0;
        DOMDObj baseMD = (DOMDObj)DocMD[baseIdx];
        // Property indexes accumulate along the hierarchy, so the first metadata holding at least
        // mdp.Index properties is the one that owns the property.
        while (baseMD.GetNumProp() < mdp.Index) {
          baseIdx++;
          baseMD = (DOMDObj)DocMD[baseIdx];
        }
        // A single table needs no alias prefix.
        String Alias = ((DocMD.Count == 1) ? "" : (baseMD.DBCode + "."));
        if (applyTI) {
          PropExpr = GetTIExpr(Alias, mdp, true, baseMD.GetDBType());
        } else {
          PropExpr = Alias + mdp.DBCode;
        }
      }
      return PropExpr;
    }

    /// <summary>
    /// Appends " from T1, T2, ..." to SQL and returns the join conditions that link each derived
    /// table's PK to its base table. For example, "B.ID = A.ID" is returned rather than appended.
    /// </summary>
    private static string GetFromList(Object MainFrm, ArrayList DocMD, System.Text.StringBuilder SQL, int QryType) {

      int baseIdx = 0;
      DOMDObj baseMD = (DOMDObj)DocMD[baseIdx];

      IWebEntryPoint fmwrk = (MainFrm is IWebEntryPoint) ? (IWebEntryPoint)MainFrm : null;

      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      bool isFirstDocMD = true;
      for (baseIdx = 0; baseIdx < DocMD.Count; baseIdx++) {
        baseMD = (DOMDObj)DocMD[baseIdx];
        if (baseMD.DBCode != null && baseMD.DBCode.Length > 0) {
          string DBCode = baseMD.DBCode;
          if (baseMD.TableSubst && fmwrk != null) {
            if (baseIdx == 0) {
              DBCode = fmwrk.TableSubst("", "", baseMD.DBCode, 0, QryType);
            } else {
              DBCode = fmwrk.TableSubst(((DOMDObj)DocMD[baseIdx - 1]).DBCode, "inner join", baseMD.DBCode, 0, QryType);
            }
            // When the substituted text differs, the original name is appended as an alias, so the
            // column references still resolve.
            if (!DBCode.Equals(baseMD.DBCode)) {
              DBCode = DBCode + " " + baseMD.DBCode;
            }
          }
          if (isFirstDocMD) {
            SQL.Append(" from " + DBCode);
            isFirstDocMD = false;
          } else {
            SQL.Append(", " + DBCode);
          }
        }
      }

      if (DocMD.Count > 1) {
        for (int i = 1; i < DocMD.Count; i++) {
          DOMDObj mdoMd = (DOMDObj)DocMD[i];
          if (mdoMd.DBCode != null && mdoMd.DBCode.Length > 0) {
            baseIdx = 0;
            baseMD = (DOMDObj)DocMD[baseIdx];
            for (int j = 1; j <= mdoMd.GetNumProp(); j++) {
              DOMDProp mdp = mdoMd.GetProp(j);
              // Only inherited PKs, those within BaseProps, that have a field conversion produce a
              // join condition.
              if (mdp.PK && j <= mdoMd.BaseProps && mdp.DBCode != null && mdp.DBCode.Length > 0) {
                String fldConv = mdoMd.GetFieldConversion(j);
                if (fldConv != null) {
                  while (baseMD.GetNumProp() < j) {
                    baseIdx++;
                    baseMD = (DOMDObj)DocMD[baseIdx];
                  }
                  if (sb.Length > 0)
                    sb.Append(" and ");
                  sb.Append(mdoMd.DBCode);
                  sb.Append(".");
                  sb.Append(fldConv);
                  sb.Append(" = ");
                  sb.Append(baseMD.DBCode);
                  sb.Append(".");
                  sb.Append(mdp.DBCode);
                }
              }
            } // for
          } // null
        } // for
      } // if DocMD.Count

      return sb.ToString();
    }

    internal static IDDocument GetLinkedDocument(IDDocument Doc, bool flCache, String Doc1, String Doc2, String Doc3, String Doc4, String Doc5) {
      DOMDObj mdoMd = Doc.GetMD();
      DTTEngine DTT = GetDTT(Doc);

      int iLnk = -1;

      // Doc1 may be either a numeric property index or a document class name. A number takes that
      // property directly, and its name is used in the messages.
      if (!Int32.TryParse(Doc1, out iLnk)) {
        iLnk = -1;
        for (int i = 1; i <= mdoMd.GetNumProp(); i++) {
          DOMDProp mdp = mdoMd.GetProp(i);
          if (mdp.LinkedDoc != null && mdp.LinkedDoc.GetDocumentClass() == Doc1) {
            iLnk = i;
            break;
          }
        }
      } else {
        Doc1 = mdoMd.GetProp(iLnk).Name;
      }

      if (iLnk == -1) {
        if (DTT != null) {
          DTT.AddMsg(DTTMessages.WARNING, "", 209, "DO.GetLinkedDocument", Doc.GetName(1) + ": cannot find the linked document requested (" + Doc1 + ")");
        }
        return null;
      }

      DOMDLinkedDoc lnkDoc = mdoMd.GetProp(iLnk).LinkedDoc;
      if (lnkDoc == null) {
        if (DTT != null) {
          DTT.AddMsg(DTTMessages.WARNING, "", 209, "DO.GetLinkedDocument", Doc.GetName(1) + ": no linked document cannot defined for property " + mdoMd.GetProp(iLnk).Name);
        }
        return null;
      }
      IDDocument lnkDocRef = Doc.CreateDocument(lnkDoc.GetDocumentClass());
      if (lnkDocRef == null) {
        if (DTT != null) {
          DTT.AddMsg(DTTMessages.WARNING, "", 209, "DO.GetLinkedDocument", Doc.GetName(1) + ": cannot create the linked document requested (" + lnkDoc.GetDocumentClass() + ")");
        }
        return null;
      }
      for (int i = 0; i < lnkDoc.GetNumProp(); i++) {
        lnkDocRef.SetPropByIndex(lnkDoc.GetSrcProp(i), Doc.GetPropByIndex(lnkDoc.GetDstProp(i)));
      }

      // The cache path calls LoadLookupValues; otherwise load errors are swallowed and detected
      // through Loaded() below.
      if (flCache)
        lnkDocRef.LoadLookupValues();
      else {
        try {
          lnkDocRef.LoadFromDB(0);
        } catch (Exception xxx) { }
      }
      if (!lnkDocRef.Loaded()) {
        if (DTT != null) {
          DTT.AddMsg(DTTMessages.WARNING, "", 209, "DO.GetLinkedDocument", Doc.GetName(1) + ": cannot load the linked document (see previous messages)");
        }
        return null;
      }

      if (Doc2 == null)
        return lnkDocRef;

      // Search in a sublevel!

      if (DTT != null) {
        DTT.AddMsg(DTTMessages.INFORMATIVE, "", 209, "DO.GetLinkedDocument", Doc.GetName(1) + ": " + Doc1 + " linked document loaded. Now searching for the next one (" + Doc2 + ")");
      }

      // Each level shifts the remaining names by one, so up to five hops can be followed.
      return GetLinkedDocument(lnkDocRef, flCache, Doc2, Doc3, Doc4, Doc5, null);
    }

    /// <summary>
    /// Resume document sync after a network fail
    /// </summary>
    /// <param name="Doc">Document to restore sync</param>
    /// <returns>True: sync resumed, False: a network error or client/device unknown</returns>
    public static bool ResumeDocSync(IDDocument Doc) {
      DOMDObj mdoMd = Doc.GetMD();
      if ((mdoMd.Services & SERV_SYNC) > 0) {
        SyncService SyncObj = GetSyncObj(Doc);
        if (SyncObj != null) {
          return (SyncObj.ResumeDocSync(Doc));
        }
      }
      // Documents without sync, or with no sync object, count as resumed.
      return true;
    }

    /// <summary>
    /// Release all pending locks for the given MainForm (and related applications in the ArrayList structure in the MainForm)
    /// </summary>
    /// <param name="MainFrm">Entry point</param>
    public static void ReleasePendingLocks(IWebEntryPoint MainFrm) {
      try {
        MainFrm = MainFrm.GetApplication();
        // PendingLocks is read through reflection from the application object, which must expose a
        // public field of that name.
        ArrayList PL = (ArrayList)(MainFrm.GetType().GetField("PendingLocks").GetValue(MainFrm));
        lock (PL) {
          if (PL.Count > 0) {
            MainFrm.getDTTObj().AddMsg(DTTMessages.INFORMATIVE, "", 1, "MainFrm.ReleasePendingLocks", "Release of " + PL.Count+ " pending locks");
            for (int i = 0; i < PL.Count; i++) {
              IDDocument doc = IDDocument.GetFromDNA(((IDVariant)PL[i]), true, 0, MainFrm, MainFrm.getIMDB(), false);
              // Locked is forced to true so that Terminate actually releases the rebuilt
              // document's lock.
              doc.set_Locked(true);
              Terminate(doc);
            }
            // The list is cleared only after every entry has been processed; any exception skips
            // the clearing and is swallowed.
            PL.Clear();
          }
        }
      } catch (Exception ex) { }
    }
  }
}
