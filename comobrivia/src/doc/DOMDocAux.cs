/*
 * Describes document checks: each DOMDQuery holds a SQL template, a check type and a message, and
 * runs in three steps. Init prepares the fields, CanByApplied picks the phases the check runs in,
 * and GetSQL fills the template from the document's property values. ApplyTo formats the failure
 * message, attaches it to the document and records the check. IDCollCompare orders document
 * collections by a list of signed property indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using com.obrivia;
using com.obrivia.ids;


namespace com.obrivia.doc {

  [Serializable()]
  public sealed class DOMDQuery {
    public String ID;
    public String Tag;
    public String Query;
    public String MsgText;
    public int QryType;
    public bool NeedRecord;
    public String DocDipName;
    public Exception OrgEx;
    /// <summary>
    /// Only type 3 sets NeedRecord to true; an unknown type leaves it unchanged. A "§" after the
    /// first character splits MsgText, so "Orders§text" gives DocDipName "Orders" and MsgText
    /// "text".
    /// </summary>
    public void Init() {
      switch (QryType) {
        case 1: NeedRecord = false; break;
        case 2: NeedRecord = false; break;
        case 3: NeedRecord = true; break;
        case 4: NeedRecord = false; break;
      }
      int CRIdx = MsgText.IndexOf("§");
      if (CRIdx > 0) {
        DocDipName = MsgText.Substring(0, CRIdx);
        MsgText = MsgText.Substring(CRIdx + 1);
      } else DocDipName = "";
    }
    /// <summary>
    /// Types 2 and 3 run in phases 1 and 2, type 1 only in phase 1, type 4 only in phase 3; any
    /// other type never runs. Doc is not used.
    /// </summary>
    public bool CanByApplied(IDDocument Doc, int Phase) {
      switch (QryType) {
        case 1: return Phase == 1;
        case 2: return Phase == 2 || Phase == 1;
        case 3: return Phase == 2 || Phase == 1;
        case 4: return Phase == 3;
        default: return false;
      }
    }
    /// <summary>
    /// Each ~~Name~~ token becomes the SQL literal of that property's value. An empty result means
    /// skip the check: every token was null, or a null foreign key on DB class 408 was found.
    /// </summary>
    public String GetSQL(IDDocument Doc, IDConnection DBO) {
      String SQL = Query;
      DOMDObj MD = Doc.GetMD();
      bool NotAllNull = false;
      while (true) {
        int i = SQL.IndexOf("~~");
        int j = SQL.IndexOf("~~", i + 1);
        if (i == -1 || j == -1)
          break;
        int PI = Doc.GetPropertyIndex(SQL.Substring(i + 2, j - i - 2));
        // An unknown property name stops the loop and leaves the remaining tokens in place.
        if (PI == 0)
          break;
        IDVariant V = Doc.GetPropByIndex(PI);
        if (V.Type == IDVariant.ID_NULL) {
          if (Glb.ClassDB(DBO.DBType) == 408 && MD.GetProp(PI).FK)
            return "";
          // The character before the token is dropped, so "A=~~X~~" with X null becomes "A is NULL
          // ".
          SQL = SQL.Substring(0, i - 1) + " is NULL " + SQL.Substring(j + 2);
        } else {
          NotAllNull = true;
          SQL = SQL.Substring(0, i) + Glb.ToSql(V, MD.GetDBType(), DBO) + SQL.Substring(j + 2);
        }
      }
      return NotAllNull ? SQL : "";
    }
    public void ApplyTo(IDDocument Doc, Exception Ex, String SQL) {
      String msg = MsgText;
      int PI = -1;
      DOMDObj MD = Doc.GetMD();

      RTCEngine RTCObj = null;
      Object MF;
      try {
        MF = Doc.GetMainFrm();
        if (MF is WebEntryPoint)
          RTCObj = ((WebEntryPoint)MF).RTCObj;
      } catch (Exception) { }

      String newTxt = "";
      // Default message templates, replaced below by localized constants when a runtime engine is
      // reachable.
      switch (QryType) {
        case 1: case 2: newTxt = "Impossibile salvare il documento perchè ne esiste già un altro con gli stessi dati identificativi (|1)"; break;
        case 3: newTxt = "Impossibile salvare il documento perchè esso si riferisce ad un altro documento |2 non presente nel database (|1)"; break;
        case 4: newTxt = "Impossibile cancellare il documento perchè ci sono altri documenti |2 che si riferiscono ad esso"; break;
      }
      if (RTCObj != null) {
        switch (QryType) {
          case 1: case 2: newTxt = RTCObj.GetConst("9B598652-135D-4680-9968-BD32EA55636B", newTxt); break;
          case 3: newTxt = RTCObj.GetConst("D06AED6A-84E2-4474-B0DC-AEF9B4A7F572", newTxt); break;
          case 4: newTxt = RTCObj.GetConst("0B41D50A-1EAD-484B-B1B7-97F4FE484017", newTxt); break;
        }
      }
      while (true) {
        int i = msg.IndexOf("~~");
        int j = msg.IndexOf("~~", i + 1);
        if (i == -1 || j == -1)
          break;
        String M = msg.Substring(i + 2, j - i - 2);
        bool DP = false;
        // A leading "!" puts the property's UIName in the message instead of its value.
        if (M.Substring(0, 1) == "!") {
          DP = true;
          M = M.Remove(0, 1);
        }
        int MI = Doc.GetPropertyIndex(M);
        if (MI == 0)
          break;
        // PI ends positive only when exactly one value token appears. It then becomes -2 on a
        // second token, even one naming the same property. Type 4 never sets it, so its error
        // always goes to the document.
        if (!DP && QryType != 4) {
          if (PI == -1) PI = MI;
          else PI = -2;
        }
        if (DP) {
          DOMDProp Pr = MD.GetProp(MI);
          msg = msg.Substring(0, i) + Pr.UIName + msg.Substring(j + 2);
        } else {
          msg = msg.Substring(0, i) + Doc.GetPropByIndex(MI).ToString() + msg.Substring(j + 2);
        }
      }
      IDVariant rmsg = IDL.FormatMessage(new IDVariant(newTxt), new IDVariant(msg), new IDVariant(DocDipName));
      String outMsg = rmsg.ToString();
      if (PI > 0) Doc.SetPropError(PI, outMsg);
      else Doc.AddDocError(outMsg);
      // LastFailedCheck gets a new query object with the formatted message, the SQL and the
      // original exception, so the check's own fields stay unchanged.
      DOMDQuery q = new DOMDQuery();
      q.Query = SQL;
      q.Tag = Tag;
      q.ID = ID;
      q.NeedRecord = NeedRecord;
      q.MsgText = outMsg;
      q.QryType = QryType;
      q.DocDipName = DocDipName;
      q.OrgEx = Ex;
      Doc.LastFailedCheck = q;
    }
  }

  /// <summary>
  /// SortCriteria lists property indexes: the sign sets the direction, negative for descending, and
  /// a 0 ends the list. For {3,-5}, property 3 is compared ascending without case and ties go to
  /// property 5 descending.
  /// </summary>
  internal class IDCollCompare : IComparer {
    internal int[] SortCriteria;
    internal IDCollCompare(int[] cols) {
      SortCriteria = cols;
    }
    public int Compare(Object o1, Object o2) {
      IDDocument D1 = (IDDocument)o1;
      IDDocument D2 = (IDDocument)o2;
      IDVariant V1, V2;
      // Null documents sort after all non-null ones.
      if (D1 == null && D2 == null)
        return 0;
      else if (D1 == null)
        return 1;
      else if (D2 == null)
        return -1;
      int Ret = 0;
      for (int i = 0; i < SortCriteria.Length; i++) {
        if (SortCriteria[i] == 0)
          break;
        V1 = D1.GetPropByIndex(Math.Abs(SortCriteria[i]));
        V2 = D2.GetPropByIndex(Math.Abs(SortCriteria[i]));
        Ret = V1.CompareToIgnoreCase(V2);
        if (SortCriteria[i] < 0)
          Ret = -Ret;
        if (Ret != 0)
          break;
      }
      return Ret;
    }
  }

}
