/*
 * Loads documents and collections from XML, converts values between variants and their string
 * forms, and answers lookups, value sources and smart lookups for documents. LoadValueSource and
 * GetLKE try three sources in order: a remote endpoint when the document has one, then a service
 * connector, then SQL built from the document's metadata and run on a database object.
 * LoadLookupValues puts a cache keyed by the DNA string in front of LoadFromDB, and it stores
 * separate copies made by GetCopy and CopyFrom. Hooks on the document (BeforeLookup,
 * OnGetValueSource, OnGetLKE, OnSQLQuery, AfterSQLQuery) can replace or extend each step. Each
 * query is reported to the trace object from GetDTT when one exists.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Xml;
using com.obrivia.ids;
using com.obrivia.ws;
using WebEntryPoint = com.obrivia.ids.WebEntryPoint;

namespace com.obrivia.doc {
    public partial class MDOInit {
        /// <summary>
        /// Reads either a file (LoadFromFile true) or an XML string into Coll and returns whether
        /// it succeeded. Any exception raised while loading or filling the collection is caught and
        /// turns into false. An input that yields no nodes returns true and leaves Coll as it was.
        /// </summary>
        public static bool LoadCollectionFromXML(Object MainFrm, IDCollection Coll, string FileOrXml, bool LoadFromFile,
            int Format, bool CrossLanguage) {
            try {
                var xmlDoc = new XmlDocument();
                var mDoc = new XMLDoc(xmlDoc);

                if (LoadFromFile) {
                    mDoc.Load(FileOrXml, Format);
                } else {
                    // A string load that reports failure returns false at once. The file branch
                    // ignores the result of Load and relies on the catch block instead.
                    if (mDoc.LoadFromString(FileOrXml, Format) == false) {
                        return false;
                    }
                }
                if (mDoc.HasNextNode()) {
                    var root = mDoc.GetNextNode();
                    // Skips leading nodes that are not elements, such as a declaration or
                    // comments, so the collection loader receives the first element.
                    while (root != null && (root.GetNode().NodeType != XmlNodeType.Element)) {
                        root = mDoc.GetNextNode();
                    }
                    return LoadCollXMLNode(MainFrm, Coll, root.GetNode(), CrossLanguage);
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }

        public static bool LoadCollXMLNode(object MainFrm, IDCollection Coll, XmlNode XmlNode) {
            return LoadCollXMLNode(MainFrm, Coll, XmlNode, false);
        }
        /// <summary>
        /// Returns true only when XmlNode is recognised as a collection node. Any other node
        /// returns false and leaves Coll untouched.
        /// </summary>
        public static bool LoadCollXMLNode(object MainFrm, IDCollection Coll, XmlNode XmlNode, bool CrossLanguage) {
            var name = XmlNode.Name;
            // A node named Root_JSON, or one that carries JSON_IGNORENAME, is treated as a
            // collection whatever its real name is.
            if (name.Equals("Root_JSON")) {
                name = "IDCollection";
            } else if (XmlNode.Attributes["JSON_IGNORENAME"] != null) {
                // The marker attribute is removed from the caller's node, so a second pass over
                // the same node still sees it as a collection only when its name says so.
                XmlNode.Attributes.Remove(XmlNode.Attributes["JSON_IGNORENAME"]);
                name = "IDCollection";
            }
            if (name.Equals("IDCollection")) { // It is a collection
                var atts = XmlNode.Attributes;
                if (atts != null) {
                    var item_loaded = atts["do_loaded"];
                    if (item_loaded != null) {
                        // In cross-language mode only the exact text "-1" marks the collection as
                        // loaded. Otherwise bool.Parse is used, which accepts "True" or "false" in
                        // any case and throws on other text such as "1".
                        Coll.set_Loaded(CrossLanguage ? item_loaded.Value.Equals("-1") : bool.Parse(item_loaded.Value));
                    }
                }
                // Every child node becomes one document. MainFrm must implement IWebEntryPoint,
                // because it is the factory that creates a document from the child's node name.
                foreach (XmlNode n in XmlNode.ChildNodes) {
                    var Doc = ((IWebEntryPoint) MainFrm).CreateDocument(n.Name);
                    LoadXMLNode(Doc, n, true, CrossLanguage);
                    Coll.Add(Doc);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Coerces v in place to the variant type that matches the property's DataType and reports
        /// whether v is non-empty afterwards. An empty variant (type 0) returns true unchanged.
        /// </summary>
        public static bool ConvertVariant(IDVariant v, DOMDProp mdp) {
            if (v.Type == 0) {
                return true;
            }
            // Several DataTypes share one target type: for example 3 and 4 both become type 4, and
            // 6, 7 and 8 become type 3. A DataType not listed leaves v unchanged.
            switch (mdp.DataType) {
                case 1:
                    v.changeType(1);
                    break;
                case 2:
                    v.changeType(2);
                    break;
                case 3:
                case 4:
                    v.changeType(4);
                    break;
                case 5:
                case 9:
                case 12:
                    v.changeType(5);
                    break;
                case 6:
                case 7:
                case 8:
                    v.changeType(3);
                    break;
                case 11:
                    v.changeType(1);
                    break;
                case 10:
                    v.changeType(6);
                    break;
            }
            return (v.Type != 0);
        }

        public static string VariantToString(object w, IDVariant v) {
            return VariantToString(w, v, null);
        }

        /// <summary>
        /// Produces the text form of a variant for XML or remote transfer. mdp may be null, in
        /// which case no DataType or concept rules apply and dates use the full date-time pattern.
        /// </summary>
        public static string VariantToString(object w, IDVariant v, DOMDProp mdp) {
            if (v.Type == 0) {
                // An empty variant is written as the marker "~~IOTNULL~~" instead of an empty
                // string, so it stays apart from a real empty value.
                return "~~IOTNULL~~";
            }
            switch (v.Type) {
                case 0:
                    return "~~IOTNULL~~";
                case 3:
                    // Date variants follow the property's DataType: 6 writes only the date, 7
                    // writes only the time, and any other DataType writes both, for example
                    // "2020-01-31 14:05:00".
                    if (mdp != null && mdp.DataType == 6) {
                        return v.dateValue().ToString("yyyy-MM-dd");
                    }
                    if (mdp != null && mdp.DataType == 7) {
                        return v.dateValue().ToString("HH:mm:ss");
                    }
                    return v.dateValue().ToString("yyyy-MM-dd HH:mm:ss");
                case 5:
                    // A string holding a document ID under the DO_ID concept is turned into its
                    // GUID form. StringToVariant applies GUID2DocID to reverse this.
                    if (mdp != null && "DO_ID".Equals(mdp.Concept)) {
                        return GUID.DocID2GUID(v.stringValue());
                    }
                    break;
                case 6:
                    // A blob variant is handed to Glb.SaveBlob, and the string it returns is used
                    // in place of the blob's contents.
                    return Glb.SaveBlob(w, v, new IDVariant(), new IDVariant(), true).stringValue();
            }
            return v.stringValue();
        }

        public static IDVariant StringToVariant(object w, string v, DOMDProp mdp) {
            return StringToVariant(w, v, mdp, false);
        }

        /// <summary>
        /// Parses text back into a variant for the property mdp. mdp must not be null once the
        /// early marker checks are passed, because its DataType and Concept are read.
        /// </summary>
        public static IDVariant StringToVariant(object w, string v, DOMDProp mdp, bool qbe) {
            // In query-by-example mode the single characters "." and "!" are kept as literal
            // strings and skip every conversion below.
            if (qbe == true && (v.Equals(".") || v.Equals("!"))) {
                return new IDVariant(v);
            }
            if (v.Equals("~~NULL~~")) {
                return new IDVariant();
            }
            switch (mdp.DataType) {
                case 10:
                    // For DataType 10 an empty string gives an empty variant. Any other text is
                    // passed to Glb.LoadBlob to rebuild the blob.
                    if (v.Length <= 0) {
                        return new IDVariant();
                    }
                    return new IDVariant(Glb.LoadBlob(w, v));
            }
            if ("DO_ID".Equals(mdp.Concept) && v.Length > 0) {
                // QBE text may list several GUIDs separated by ';'. Each one is converted to a
                // document ID and the results are joined with spaces, so "g1;g2" becomes "id1
                // id2".
                if (qbe == true) {
                    string[] concepts = v.Split(';');
                    for (int i = 0; i < concepts.Length; i++) {
                        concepts[i] = GUID.GUID2DocID(concepts[i]);
                    }
                    return new IDVariant(String.Join(" ", concepts));
                } else {
                    return new IDVariant(GUID.GUID2DocID(v));
                }
            }
            return new IDVariant(v);
        }

        /// <summary>
        /// Copies the parent's primary-key values into the foreign-key properties of every child
        /// document, pairing FKColl[i] with PKColl[i] by position. ChildLevel counts the levels to
        /// walk: 1 updates only direct children, and 3 goes down to great-grandchildren.
        /// </summary>
        public static void ReconnectFK(IDDocument Doc, int ChildLevel) {
            DOMDObj mdo = Doc.GetMD();
            // Collections
            for (int iColl = 1; iColl <= mdo.GetNumColl(); iColl++) {
                DOMDColl mdc = mdo.GetColl(iColl);
                IDCollection coll = Doc.GetCollByIndex(iColl);
                var en = coll.GetCollection().GetEnumerator();
                while (en.MoveNext()) {
                    var childdoc = (IDDocument) en.Current;
                    // Reconnect FK
                    for (int i = 0; i < mdc.FKColl.Count; i++) {
                        // Both the child's FK names and the parent's PK names are resolved to
                        // property indexes on each iteration, so the two lists must hold the same
                        // number of entries for the loop to stay in range.
                        childdoc.SetPropByIndex(childdoc.GetPropIndex((String) mdc.FKColl[i]),
                            Doc.GetPropByIndex(Doc.GetPropIndex((string) mdc.PKColl[i])));
                    }
                    // Go down to describe childdoc's children
                    if (ChildLevel > 1) {
                        ReconnectFK(childdoc, ChildLevel - 1);
                    }
                }
            }
        }

        public static String ToString(IDDocument Doc) {
            return Doc.GetName(3);
        }

        /// <summary>
        /// Fills Doc's fields from the lookup cache when a usable entry exists, and otherwise loads
        /// Doc from the database and adds a copy to the cache. cacheWhenNotLoaded lets documents
        /// whose load found nothing be cached and reused as well.
        /// </summary>
        public static void LoadLookupValues(IDDocument Doc, bool cacheWhenNotLoaded) {
            var lkecache = Doc.GetLookupCache();
            DOMDObj mdo = Doc.GetMD();
            // Check if there are any PKs set
            var isPKSet = false;
            // The loop does not stop at the first PK that is set, so isPKSet is true when any PK
            // property holds a value.
            for (int Ipr = 1; Ipr <= mdo.GetNumProp(); Ipr++) {
                if (mdo.GetProp(Ipr).PK && Doc.GetPropByIndex(Ipr).Type != 0) {
                    isPKSet = true;
                }
            }
            if (lkecache != null) {
                Object cachedDoc = null;
                if (isPKSet == true) {
                    // When a PK is set, the cache is read directly by Doc's DNA string, the same
                    // key used when entries are stored at the end of this method.
                    cachedDoc = lkecache[Doc.GetDNA().stringValue()];
                } else {
                    // Try an alternate key (unique fields)
                    var en = lkecache.GetEnumerator();
                    while (en.MoveNext()) {
                        var CachedDoc = (IDDocument) ((DictionaryEntry) en.Current).Value;
                        // A cached document matches only if every non-null field of Doc equals the
                        // same field there; the first matching entry found wins. A Doc with no
                        // non-null fields matches nothing.
                        for (int Ipr = 1; Ipr <= mdo.GetNumProp(); Ipr++) {
                            var v1 = Doc.GetPropByIndex(Ipr);
                            if (v1.Type != 0) {
                                if (v1.Equals(CachedDoc.GetPropByIndex(Ipr))) {
                                    cachedDoc = CachedDoc;
                                } else {
                                    cachedDoc = null;
                                    break;
                                }
                            }
                        }
                        if (cachedDoc != null) {
                            break;
                        }
                    }
                }
                // A cached entry that was never loaded is reused only when cacheWhenNotLoaded is
                // true. Otherwise the code falls through to a fresh database lookup.
                if (cachedDoc != null && (((IDDocument) cachedDoc).Loaded() || cacheWhenNotLoaded)) {
                    Doc.CopyFrom((IDDocument) cachedDoc);
                    // SetOriginal runs after CopyFrom, so the values taken from the cache become
                    // the baseline rather than pending changes, and the loaded flag then mirrors
                    // the cached entry.
                    Doc.SetOriginal();
                    Doc.set_Loaded(((IDDocument) cachedDoc).Loaded());
                    return;
                }
            }

            var v = new IDVariant();
            var busy = new IDVariant();
            Doc.BeforeLookup(v, busy);
            // A busy result from BeforeLookup returns at once, so AfterLookup is not called and
            // nothing is cached.
            if (busy.isTrue()) {
                return;
            }
            // LoadFromDB runs only when BeforeLookup leaves v false. Any exception it throws is
            // swallowed, and Doc.Loaded() then decides whether the result is cached.
            if (v.isFalse()) {
                try {
                    Doc.LoadFromDB(0, true);
                } catch (Exception) {
                    // Silent fail
                }
            }

            Doc.AfterLookup();
            if (lkecache != null) {
                if (Doc.Loaded() || cacheWhenNotLoaded) {
                    // The cache stores a separate document from GetCopy, under the copy's own DNA
                    // string, and never Doc itself.
                    var newDoc = Doc.GetCopy();
                    lkecache[newDoc.GetDNA().stringValue()] = newDoc;
                    newDoc.set_Loaded(Doc.Loaded());
                }
            }
        }

        /// <summary>
        /// Copies property values and the Updated, Inserted and Deleted flags from Src into Doc.
        /// When ChildLevel is above 0 it also rebuilds every collection, with ChildLevel limiting
        /// how many levels of children are copied.
        /// </summary>
        public static void CopyFrom(IDDocument Doc, IDDocument Src, int ChildLevel) {
            var mdo = Doc.GetMD();
            // Copy fields (values of them directly)
            for (int i = 1; i <= mdo.GetNumProp(); i++) {
                Doc.ChangePropDirect(i, new IDVariant(Src.GetPropByIndex(i)), true);
            }
            Doc.set_Updated(Src.Updated());
            Doc.set_Inserted(Src.Inserted());
            Doc.set_Deleted(Src.Deleted());

            if (ChildLevel > 0) {
                // Copy the collections
                for (int i = 1; i <= mdo.GetNumColl(); i++) {
                    var collSrc = Src.GetCollByIndex(i);
                    var collTrg = Doc.GetCollByIndex(i);
                    // The target collection is cleared first, so after the copy it holds exactly
                    // one new document for each document in the source collection.
                    collTrg.Clear();
                    var en = collSrc.GetCollection().GetEnumerator();
                    while (en.MoveNext()) {
                        var docSrc = (IDDocument) en.Current;
                        var docTrg = Doc.CreateDocument(docSrc.GetMD().ObjTag);
                        try {
                            // A failure while adding the new child is swallowed. The child's
                            // values are still copied on the next step whether or not the add
                            // succeeded.
                            collTrg.Add(docTrg);
                        } catch (Exception) {
                        }
                        // Recursion goes through the child document's own CopyFrom with one level
                        // fewer, so ChildLevel 1 copies direct children but not their collections.
                        docTrg.CopyFrom(docSrc, ChildLevel - 1);
                    }
                }
            }
        }

        public static IDDocument GetCopy(IDDocument Doc) {
            var mdo = Doc.GetMD();
            var newDoc = Doc.CreateDocument(mdo.ObjTag);
            newDoc.SetMainFrm(Doc.GetMainFrm(), Doc.GetIMDB());
            // The level count of 9999 lets the copy include the whole tree of child collections
            // for any realistic depth.
            MDOInit.CopyFrom(newDoc, Doc, 9999);
            return newDoc;
        }

        /// <summary>
        /// Fills RS with the value-source rows for Doc. The remote and connector paths return as
        /// soon as they answer, and the SQL path runs only when OnGetValueSource leaves
        /// IOT_ALREADYLOADED false.
        /// </summary>
        public static void LoadValueSource(IDDocument Doc, IDCachedRowSet RS, ArrayList VisibleColumns) {
            var mdo = Doc.GetMD();
            var remote = Doc.GetRemote();
            if (remote != null) {
                var XMLSrcDoc = SaveToXML(Doc, false, "", 0, null, null, true);
                var Objectid = new IDVariant("");
                // RemoteType is expected to hold a dot. The text after the first dot is the method
                // name passed to the remote call.
                var pkgClsCreate = (mdo.RemoteType).Substring(0, (mdo.RemoteType).IndexOf("."));
                var methNameCreate = (mdo.RemoteType).Substring((mdo.RemoteType).IndexOf(".") + 1);
                var columns = new StringBuilder();
                if (VisibleColumns != null) {
                    for (int i = 0; i < VisibleColumns.Count; i++) {
                        // The visible column names are sent as one string separated by '|', for
                        // example "CODE|NAME".
                        columns.Append((i > 0 ? "|" : "") + VisibleColumns[i]);
                    }
                }
                var result = (string) remote.ID_DOExecute(XMLSrcDoc, "LoadValueSource", methNameCreate,
                    new object[] {columns.ToString()}, false, Objectid);
                RS.LoadFromXML(result);
                return;
            }
            var conobj = Doc.GetServiceConnector();
            if (conobj != null) {
                conobj.LoadValueSource(Doc, RS, VisibleColumns);
                return;
            }
            RS.PrepareForValueSource();
            var IOT_ALREADYLOADED = new IDVariant();
            Doc.OnGetValueSource(RS, IOT_ALREADYLOADED);
            if (IOT_ALREADYLOADED.isTrue()) {
                // When the hook has filled RS itself, the cursor is moved to the first row, but
                // only if RS has at least one row.
                if (!RS.EOF()) {
                    RS.MoveFirst();
                }
                return;
            }
            var ldo = GetDOBase(mdo);
            var sb = new StringBuilder("select ");
            var dbo = mdo.DBObj;
            if (dbo == null) {
                dbo = Doc.GetDBObj();
            }
            for (int Ipr = 1; Ipr <= mdo.GetNumProp(); Ipr++) {
                var mdp = mdo.GetProp(Ipr);
                // Only the first PK property becomes the leading select column. It gets an "as"
                // alias only when its database code differs from its tag, compared without case.
                if (mdp.PK) {
                    sb.Append(GetPropExpr(mdp, Doc, ldo));
                    if (string.Compare(mdp.DBCode, mdp.ObjTag, true) == 0) {
                        break;
                    }
                    sb.Append(" as " + mdp.ObjTag);
                    break;
                }
            }
            for (int Ipr = 1; Ipr <= mdo.GetNumProp(); Ipr++) {
                var pr = mdo.GetProp(Ipr);
                bool IsVC = false;
                if (VisibleColumns != null) {
                    foreach (string s in VisibleColumns) {
                        if (string.Compare(pr.ObjTag, s, true) == 0) {
                            IsVC = true;
                            break;
                        }
                    }
                } else {
                    // Without a list of visible columns, properties flagged DescribeRow are
                    // selected instead, and the check below stops after the first of them.
                    IsVC = pr.DescribeRow;
                }

                if (IsVC) {
                    sb.Append(", ");
                    sb.Append(GetPropExpr(pr, Doc, ldo));
                    if (string.Compare(pr.DBCode, pr.ObjTag, true) != 0) {
                        sb.Append(" as " + pr.ObjTag);
                    }
                    if (pr.DescribeRow && VisibleColumns == null) {
                        break;
                    }
                }
            }

            bool addedQBEfromAnnotations = false;
            string FieldSeparator = " where ";
            string MasterOrderBy = "";
            var MasterList = new ArrayList();
            var bcancel = new IDVariant();
            string[] solution = new string[6] { "", "", "", "", "", "" };
            // GetMasterQuery fills six slots. A non-empty slot 0 switches to master-query mode;
            // slots 1 to 4 are then appended in order and slot 5 is kept as the order-by clause.
            Doc.GetMasterQuery(solution, bcancel, MasterList);
            if (solution[0].Length > 0) {
                // We got a master query, use it and add other parts.
                sb.Append(" ");
                for (int iSol = 1; iSol < 6; iSol++) {
                    if (iSol == 5) {
                        MasterOrderBy = solution[iSol];
                    } else {
                        sb.Append(solution[iSol]);
                    }
                    // A non-empty slot 2 counts as a where clause, so the conditions added later
                    // are joined with " and " instead of starting a new " where ".
                    if (iSol == 2 && solution[iSol].Length > 0) {
                        addedQBEfromAnnotations = true;
                        FieldSeparator = " and ";
                    }
                }
            } else {
                // We did not get a master query
                var q = GetFromList(Doc.GetMainFrm(), ldo, sb, 2);
                if (q.Length > 0) {
                    sb.Append(FieldSeparator);
                    sb.Append(q);
                    addedQBEfromAnnotations = true;
                    FieldSeparator = " and ";
                }
            }
            // Add the default where clause
            for (int Ipr = 1; Ipr <= mdo.GetNumProp(); Ipr++) {
                var mdp = mdo.GetProp(Ipr);
                var v = Doc.GetPropByIndex(Ipr);
                // Each property holding a value adds an equality condition, so values preset on
                // Doc act as filters; for example a set CODE gives "... where CODE = 'A'".
                if (v.Type != 0) {
                    addedQBEfromAnnotations = true;
                    sb.Append(FieldSeparator + GetPropExpr(mdp, Doc, ldo) + " = " +
                              Glb.ToSql(v, mdo.GetDBType(), dbo, mdp.IsUnicode));
                    FieldSeparator = " and ";
                }
            }
            if (solution[0].Length == 0) { // No need when in Master Query mode
                String convalue = HandleServiceFilters(Doc);
                if (convalue.Length > 0) {
                    addedQBEfromAnnotations = true;
                    sb.Append(FieldSeparator + convalue);
                }
            }
            var Filter = new IDVariant();
            // The SQL built so far is passed to OnSQLQuery together with the code 7, also used for
            // AfterSQLQuery in this method. Any filter text it returns is appended with where or
            // and, depending on whether a condition already exists.
            Doc.OnSQLQuery(new IDVariant(sb.ToString()), new IDVariant(7L), Filter);
            if (Filter.stringValue().Length > 0) {
                if (!addedQBEfromAnnotations) {
                    sb.Append(" where ");
                } else {
                    sb.Append(" and ");
                }
                sb.Append(Filter);
                sb.Append(" ");
            }

            // The check is case-sensitive, so only a lower-case "order by" already in the SQL
            // prevents adding the master order-by or the natural sort.
            if (sb.ToString().IndexOf("order by") == -1) {
                if (MasterOrderBy.Length > 0) {
                    sb.Append(MasterOrderBy);
                } else {
                    sb.Append(GetNaturalSort(Doc, ""));
                }
            }
            // With no database object from the metadata or from Doc, the SQL is built but never
            // run, and RS is left as PrepareForValueSource left it.
            if (dbo != null) {
                try {
                    var LookupRS = dbo.OpenRS(sb);
                    Doc.AfterSQLQuery(new IDVariant(sb.ToString()), new IDVariant(7L), LookupRS,
                        new IDVariant());
                    if (LookupRS.EOF() == false) {
                        LookupRS.MoveFirst();
                    }
                    RS.CopyFrom(LookupRS);
                    if (GetDTT(Doc) != null) {
                        GetDTT(Doc)
                            .AddQuery("DOVS", Doc.GetName(1) + ": loading value source",
                                "DO.LoadValueSource",
                                1536, sb.ToString());
                    }
                    if (GetDTT(Doc) != null) {
                        GetDTT(Doc).AddDBDataSource(RS, sb);
                    }
                    if (GetDTT(Doc) != null) {
                        GetDTT(Doc).EndQuery("DOVS");
                    }
                } catch (Exception e) {
                    Doc.AfterSQLQuery(new IDVariant(sb.ToString()), new IDVariant(7L), null,
                        new IDVariant(e.Message));
                    if (GetDTT(Doc) != null) {
                        GetDTT(Doc).AddException("", "DO.LoadValueSource",
                            Doc.TypeName() + ": Exception while loading a value source",
                            e);
                    }
                }
            }
        }

        public static void AddValueSourceRow(IDCachedRowSet RS, IDVariant Code, IDVariant Description) {
            // Passes the raw Value of both variants straight to the row set.
            RS.AddValueSourceRow(Code.Value, Description.Value);
        }

        /// <summary>
        /// Returns the value of the first PK property, or an empty variant when the metadata has no
        /// PK.
        /// </summary>
        public static IDVariant GetAutoLookupCode(IDDocument Doc) {
            DOMDObj mdo = Doc.GetMD();
            for (int Ipr = 1; Ipr <= mdo.GetNumProp(); Ipr++) {
                if (mdo.GetProp(Ipr).PK) {
                    return Doc.GetPropByIndex(Ipr);
                }
            }
            return new IDVariant();
        }

        /// <summary>
        /// Joins the values of every DescribeRow property with " - ", so "A1" and "Alpha" give "A1
        /// - Alpha". The separator is added only after a non-empty part.
        /// </summary>
        public static IDVariant GetAutoLookupDescription(IDDocument Doc) {
            DOMDObj mdo = Doc.GetMD();
            var IOT_RES = new IDVariant();
            for (int Ipr = 1; Ipr <= mdo.GetNumProp(); Ipr++) {
                if (mdo.GetProp(Ipr).DescribeRow) {
                    if (IOT_RES.stringValue().Length > 0) {
                        IOT_RES = IDL.Add(IOT_RES, new IDVariant(" - "));
                    }
                    IOT_RES = IDL.Add(IOT_RES, Doc.GetPropByIndex(Ipr));
                }
            }
            return IOT_RES;
        }

        public static IDVariant SerializeDocument(IDDocument Doc, bool ToRemote, int ChildLevel) {
            return null;
        }

        private static IDVariant SerializeCollection(IDCollection Coll, bool ToRemote, int ChildLevel) {
            return null;
        }

        public static void DeserializeDocument(IDDocument Doc, IDVariant Src, bool FromRemote) {
        }

        private static void DeserializeCollection(IDCollection Coll, IDVariant Src, bool FromRemote,
            string ChildrenName) {
        }

        /// <summary>
        /// Runs the smart-lookup search for Doc into RS and returns the index of the try that ended
        /// the search. nullv is both read as a stop flag and written by the remote path and by the
        /// OnGetLKE hook.
        /// </summary>
        public static int GetLKE(IDDocument Doc, IDCachedRowSet RS, IDVariant nullv, ArrayList FixedProp,
            IDDocument CallerDoc) {
            var mdo = Doc.GetMD();
            var remote = Doc.GetRemote();
            if (remote != null) {
                var XMLSrcDoc = SaveToXML(Doc, false, "", 0, null, null, true);
                var Objectid = new IDVariant("");
                var pkgClsCreate = (mdo.RemoteType).Substring(0, (mdo.RemoteType).IndexOf("."));
                var methNameCreate = (mdo.RemoteType).Substring((mdo.RemoteType).IndexOf(".") + 1);
                var fProp = "";
                // Each fixed property is followed by a comma, so a trailing comma is always sent;
                // an empty or missing (null) list sends an empty string.
                for (int i = 0; FixedProp != null && i < FixedProp.Count; i++) {
                    // The fixed properties are joined with a trailing comma after each one, for
                    // example "A,B,".
                    fProp = fProp + FixedProp[i] + ",";
                }
                var Result = (object[]) remote.ID_DOExecute(XMLSrcDoc, "GetLKE", methNameCreate, new object[] {fProp},
                    false, Objectid);
                // The remote result is a three-slot array: slot 0 is returned, slot 1 goes into
                // nullv, and slot 2 is XML loaded into RS.
                var result2 = (int) Result[0];
                nullv.@set(new IDVariant((long) (int) Result[1]));
                var result3 = (string) Result[2];
                RS.LoadFromXML(result3);
                return result2;
            }
            var conobj = Doc.GetServiceConnector();
            if (conobj != null) {
                return conobj.GetLKE(Doc, RS, nullv, FixedProp, CallerDoc);
            }
            var dbo = mdo.DBObj;
            var IOT_CANCEL = new IDVariant();
            var IOT_ADDQBE = new IDVariant();
            int Ilke = -1;
            string LastQuery = null;
            // Each pass increments Ilke, so the first try is 0. The hook or the default query can
            // end the search by finding rows, by setting cancel, or by setting nullv.
            do {
                Ilke++;
                if (RS.IsOpen()) {
                    RS.Close();
                }
                // OnGetLKE gets the try index and may fill RS itself, set IOT_CANCEL to stop, or
                // set IOT_ADDQBE to skip the default query on this pass.
                Doc.OnGetLKE(RS, new IDVariant((long) Ilke), nullv, IOT_ADDQBE, IOT_CANCEL, CallerDoc);
                if (RS.pQuery != null) {
                    if (Doc.GetMainFrm() is WebEntryPoint) {
                        RS.pQuery.LkeRSLimitedBySystem =
                            ((WebEntryPoint) Doc.GetMainFrm()).ParamsObj().PanelLimitOnGetSmartLookup;
                    } else {
                        RS.pQuery.LkeRSLimitedBySystem = false;
                    }
                }
                if (IOT_CANCEL.isTrue() || RS.RecordCount() > 0) {
                    break;
                }
                if (IOT_ADDQBE.isFalse()) {
                    if (dbo == null) {
                        dbo = Doc.GetDBObj();
                    }
                    var DefaultQuery = GetLKEQbe(Doc, Ilke, nullv, mdo.GetDBType(), FixedProp, dbo, RS.pQuery);
                    // The default query runs only when nullv is still false, the text is non-empty
                    // and differs from the previous try, and a database object exists. This keeps
                    // the same SQL from running twice in a row.
                    if (nullv.isFalse() && !DefaultQuery.Equals(LastQuery) && DefaultQuery.Length > 0 &&
                        dbo != null) {
                        if (RS.IsOpen()) {
                            RS.Close();
                        }

                        int maxrows = 30;
                        if (Doc.GetMainFrm() is WebEntryPoint) {
                            maxrows = ((WebEntryPoint) Doc.GetMainFrm()).ParamsObj().MaxLookupRows;
                        }
                        // MaxRows is one more than the configured limit, 31 with the default of
                        // 30. A panel field whose IdxPanel matches the query index replaces that
                        // limit with its own maxLKERows plus one.
                        dbo.MaxRows = maxrows + 1;
                        if (RS.pQuery != null) {
                            if (RS.pQuery.Parent != null) {
                                for (var f = 0; f < RS.pQuery.Parent.UFields(); f++) {
                                    if (RS.pQuery.Parent.bFields(f).IdxPanel == RS.pQuery.Index) {
                                        dbo.MaxRows = RS.pQuery.Parent.bFields(f).maxLKERows + 1;
                                        break;
                                    }
                                }
                            }
                            RS.pQuery.LkeRSLimitedBySystem = true;
                        }
                        LastQuery = DefaultQuery;
                        try {
                            if (GetDTT(Doc) != null) {
                                GetDTT(Doc)
                                    .AddQuery("DOLKE", Doc.GetName(1) + ": Update LKE", "Editable Lookup Query",
                                        1536,
                                        DefaultQuery.ToString());
                            }
                            var LookupRS = dbo.OpenRS(DefaultQuery);
                            if (GetDTT(Doc) != null) {
                                GetDTT(Doc)
                                    .AddDBDataSource(LookupRS, new StringBuilder(DefaultQuery.ToString()));
                            }
                            if (GetDTT(Doc) != null) {
                                GetDTT(Doc).EndQuery("DOLKE");
                            }
                            Doc.AfterSQLQuery(new IDVariant(DefaultQuery.ToString()), new IDVariant(8L),
                                LookupRS, new IDVariant());
                            if (LookupRS.EOF() == false)
                                LookupRS.MoveFirst();
                            RS.CopyFrom(LookupRS);
                        } catch (Exception e) {
                            Doc.AfterSQLQuery(new IDVariant(DefaultQuery.ToString()), new IDVariant(8L), null,
                                new IDVariant(e.Message));
                            if (GetDTT(Doc) != null) {
                                GetDTT(Doc).AddException("", "DO.GetLKE",
                                    Doc.TypeName() +
                                    ": Exception while loading a smart lookup",
                                    e);
                            }
                        }
                        if (RS.RecordCount() > 0) {
                            break;
                        }
                    }
                }
                // A hard stop after try 101 ends the loop even while the hook keeps setting
                // IOT_ADDQBE, and it leaves a trace message when tracing is on.
                if (Ilke > 100) {
                    if (GetDTT(Doc) != null) {
                        GetDTT(Doc)
                            .AddMsg(1, "", 169, "DO.GetLKE",
                                Doc.GetName(1) +
                                ": Too many Smart Lookup tries. Did you forget to set Cancel to TRUE?");
                    }
                    break;
                }
                // Without IOT_ADDQBE the search makes at most six tries, 0 to 5. The continue
                // still checks nullv in the while condition, so a true nullv ends the loop early.
                if (Ilke < 5 || IOT_ADDQBE.isTrue()) {
                    continue;
                }
                break;
            } while (nullv.isFalse());
            return Ilke;
        }
    }
}
