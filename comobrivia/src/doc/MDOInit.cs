/*
 * Static helpers for a document object model that load a document and its child collections and
 * manage each document's snapshot of original values. A load has three possible routes, tried in
 * order: a remote web service that exchanges the document as XML, a service connector that takes
 * over entirely, or SQL built here and run on a connection. The SQL comes from either the master
 * query parts or the metadata properties, filtered by primary or foreign keys, and passes through
 * the BeforeLoad, OnSQLQuery, AfterSQLQuery and AfterLoad hooks. LoadFromDB, LoadChildrenFromDB
 * and LoadCollectionFromDB call each other down the tree, lowering ChildLevel by one at each step,
 * and they stop a document's events while its properties are filled.
 */
using System;
using System.Text;
namespace com.obrivia.doc{
/// <remarks>
/// Summary description for MDOInit.
/// </remarks>
[Serializable]

public partial class  MDOInit
{
	/// <summary>
	/// Error codes are negative numbers; LoadFromDB and LoadCollectionFromDB put some of them into
	/// exception text in the form "ERR &lt;code&gt;: &lt;object tag&gt; &lt;message&gt;".
	/// </summary>
	public const int	DOERR_PROPNOTFOUND = -100000,
						DOERR_COLLNOTFOUND = -100001,
						DOERR_NODBCONN	   = -100002,
						DOERR_OBJNOTDEF	   = -100003,
						DOERR_OBJNOTFOUND  = -100004,
						DOERR_OBJMULDEF	   = -100005,
						DOERR_NOCLASS	   = -100006,
						DOERR_NOSERV	   = -100100,
						DOERR_NOFRM		   = -100101,
						DOERR_NOHLP		   = -100102,
						DOERR_BADDOM		= -100103,
						DOERR_NOLOCK		= -100201;
	
	/// <summary>
	/// Each service flag is a distinct power of two, so several flags can be combined with bitwise
	/// OR into one mask and tested separately.
	/// </summary>
	public const int	SERV_DOCID			= 0x0001,
						SERV_EXTSCHEMA		= 0x0002,
						SERV_ATTACH			= 0x0004,
						SERV_COMMENT		= 0x0008,
						SERV_DOMAIN			= 0x0010,
						SERV_USERINFO		= 0x0020,
						SERV_LOCKING		= 0x0040,
						SERV_LDELETE		= 0x0080,
						SERV_FACTORY		= 0x0100,
						SERV_SYNC			= 0x0200,
						SERV_WEBAPI			= 0x0400;

	private const int	MAX_COLL_ROWS 		= 500;

	/// <summary>
	/// These query kind codes are passed as Int64 variants to OnSQLQuery and AfterSQLQuery, so
	/// handlers can tell which operation built the SQL; this code passes only QRY_LOADFROMDB and
	/// QRY_LOADCOLLECTION.
	/// </summary>
	public const int	QRY_LOADFROMDB =  1,
						QRY_LOADCOLLECTION = 2,
						QRY_LOADCOLLECTIONBE = 3,
						QRY_INSERT	   =  4,
						QRY_UPDATE	   =  5,
						QRY_DELETE	   =  6,
						QRY_LOADVALUESOURCE = 7,
						QRY_LOADSMARTLOOKUP = 8,
						QRY_LOADVALUELIST = 9;
	
	/// <summary>
	/// Returns the trace engine only when the main form implements IWebEntryPoint and null
	/// otherwise, so every caller checks for null before it logs.
	/// </summary>
	private static DTTEngine GetDTT(IDDocument Doc)
	{
		Object MainFrm = Doc.GetMainFrm();
		if ( MainFrm != null && MainFrm is IWebEntryPoint )
		{
			return ((IWebEntryPoint)MainFrm).getDTTObj();
		}
		return null;
	}
	
	/// <summary>
	/// Looks up the main form in the same way as GetDTT, but returns its RTC object.
	/// </summary>
	private static com.obrivia.ids.RTCEngine GetRTC(IDDocument Doc)
	{
		Object MainFrm = Doc.GetMainFrm();
		if ( MainFrm != null && MainFrm is IWebEntryPoint )
		{
			return ((IWebEntryPoint)MainFrm).getRTCObj();
		}
		return null;
	}

	/// <summary>
	/// Unlike GetDTT, this requires the concrete WebEntryPoint class, not just the interface.
	/// </summary>
	private static SyncService GetSyncObj(IDDocument Doc)
	{
		Object MainFrm = Doc.GetMainFrm();
		if ( MainFrm != null && MainFrm is com.obrivia.ids.WebEntryPoint )
		{
			return ((com.obrivia.ids.WebEntryPoint)MainFrm).SyncObject;
		}
		return null;
	}
	
	/// <summary>
	/// Makes the current values the new baseline and records the current parent and parent
	/// collection as the old ones. With ChildLevel 0 only this document is affected; with 1 its
	/// direct children are also processed, and so on. PurgeDeleted runs on each collection after
	/// its children have been handled.
	/// </summary>
	public static void SetOriginal( IDDocument Doc, int ChildLevel)
	{
		DOMDObj MD = Doc.GetMD();
		
		Doc.ResetOrigValues();
		Doc.set_OldParent(Doc.Parent());
		Doc.set_OldParentCollection(Doc.ParentCollection());
		Doc.set_Updated(false);
		Doc.set_Inserted(false);

		if ( ChildLevel > 0 )	
		{
			for(int i = 1; i <= MD.GetNumColl(); i++)
			{
				IDCollection Coll = Doc.GetCollByIndex(i);
				foreach (IDDocument ChildDoc in Coll.GetCollection())
				{
					ChildDoc.SetOriginal(ChildLevel-1);
				}		
				Doc.GetCollByIndex(i).PurgeDeleted();
			}
		}
	}
	
	/// <summary>
	/// Undoes changes since the last SetOriginal. Events stay stopped for the whole restore and
	/// restart only at the end, so the property writes below raise no events.
	/// </summary>
	public static void RestoreOriginal( IDDocument Doc, int ChildLevel)
	{
		Doc.StopEvents();
		DOMDObj MD = Doc.GetMD();
		for(int i = 1; i <= MD.GetNumProp(); i++)
		{
			// Only properties whose current value differs from the original are written back and
			// flagged as UI-modified.
			if (!(Doc.GetPropOrigValue(i).Equals(Doc.GetPropByIndex(i))))
			{
				Doc.SetUIModified();
				Doc.SetPropDirect(i, Doc.GetPropOrigValue(i));
			}
		}
		Doc.ResetOrigValues();
		// A document that moved to another collection is added back to its old one, and any
		// failure of that add is swallowed. The reference comparison stops it being re-added to
		// the collection it is already in.
		if ((Doc.OldParentCollection() != null )
			&& ((Object) Doc.OldParentCollection() != (Object) Doc.ParentCollection()))
		{
			try
			{
				Doc.OldParentCollection().Add(Doc);
			}
			catch (System.Exception)
			{
			}
		}

		Doc.set_Updated(false);
		// A document inserted since the baseline has no original state, so undoing it marks it
		// deleted. Any other document gets its deleted flag cleared.
		if (Doc.Inserted())
		{
			Doc.set_Deleted(true);
		}
		else
		{
			Doc.set_Deleted(false);
		}
			
		Doc.set_Inserted(false);
		if ( ChildLevel > 0 )	
		{
			for(int i = 1; i <= MD.GetNumColl(); i++)
			{
				// The children are enumerated from a copy, because a child's restore can add it to
				// another collection while the loop is running.
				System.Collections.ArrayList DocVec = new System.Collections.ArrayList(Doc.GetCollByIndex(i).GetCollection());
				foreach(IDDocument ChildDoc in DocVec)
				{
					ChildDoc.RestoreOriginal(ChildLevel-1);
				}

				
				Doc.GetCollByIndex(i).PurgeDeleted();
			}
		}	
		Doc.ClearErrors();
		Doc.StartEvents();
	}

	/// <summary>
	/// Same as the three-argument overload with IsLookup false.
	/// </summary>
	public static void LoadFromDB(IDDocument Doc, int ChildLevel)
	{
	    LoadFromDB(Doc, ChildLevel, false);
	}

	/// <summary>
	/// An inserted document has no database row yet, so the call only logs a warning and returns.
	/// </summary>
	public static void LoadFromDB(IDDocument Doc, int ChildLevel, bool IsLookup)
	{
		if (Doc.Inserted())
		{
			if ( GetDTT(Doc) != null )
			{
				GetDTT(Doc).AddMsg(2, "", 208, "DO.LoadFromDB", Doc.GetName(1) + ": cannot load an inserted document");
			}
			return;
		}

		DOMDObj MD = Doc.GetMD();
		
		com.obrivia.ws.IDWebService remoteObj = Doc.GetRemote();
		
		if(remoteObj != null)
		{
			// Remote route: the document is serialized, "LoadFromDB" runs remotely and the
			// document is reloaded from the returned XML. RemoteType must contain a dot; for
			// "Sales.Order" the class sent is "Order".
			string xml = SaveToXML(Doc , false , ""  , 0 , (System.Xml.XmlDocument)null, (System.Xml.XmlElement)null, true); 
			IDVariant returnedDoc = new IDVariant("");
			string Bundle = MD.RemoteType.Substring(0, MD.RemoteType.IndexOf("."));
			string Class = MD.RemoteType.Substring(MD.RemoteType.IndexOf(".") + 1);
			remoteObj.ID_DOExecute(xml , "LoadFromDB" , Class , new object[]{ChildLevel} , true, returnedDoc);
			LoadFromXML(Doc, returnedDoc.stringValue() ,  false);
			
		}
		else
		{
		
			// A service connector replaces the whole local load, including the hooks below, and
			// the method returns at once.
			IOTConnector connector = Doc.GetServiceConnector();
			
			if (connector != null)
			{
				connector.LoadFromDB(Doc, ChildLevel);
				return;
			}
			
			IDVariant Cancel = new IDVariant();
			// A handler can cancel the load by setting Cancel to true.
			Doc.BeforeLoad(Cancel);
			if (Cancel.isTrue())
			{
				return;	
			}
			// The row query runs only on the first load; an already loaded document goes straight
			// to loading its children.
			if (!Doc.Loaded())
			{
				System.Collections.ArrayList AliasTable = GetDOBase(MD);
	
				IDConnection DBConn = MD.DBObj;
				if (DBConn == null) 
				{
					DBConn = Doc.GetDBObj();
				}
				System.Collections.ArrayList OrderClass = new System.Collections.ArrayList();
					
				IDVariant Parent = new IDVariant();
				// GetMasterQuery fills six parts. Part 0 being non-empty means a custom query is
				// used; part 2 is where the key filter goes and part 5 is kept aside as the sort
				// clause.
				string[] Query = new string[6];
				for (int i = 0; i < 6; i++)
				{
					Query[i] = "";
				}
				StringBuilder Filter = new StringBuilder();
				Doc.GetMasterQuery(Query, Parent, OrderClass);
				string andString = "";
				bool foundPK = true;
				int PKCnt = 0;
				// Builds an AND of "(expr=literal)" terms over the primary key properties; for
				// keys 5 and 2020 it gives "(<expr1>=5) and (<expr2>=2020)". One undefined key
				// abandons the key filter.
				for(int i = 1; i <= MD.GetNumProp(); i++)
				{
					DOMDProp Prop = MD.GetProp(i);
					if (Prop.PK) 
					{
						PKCnt++;
						IDVariant PKProp = Doc.GetPropByIndex(i);
						if ( PKProp.Type == IDVariant.UNDEFINED) 
						{
							foundPK = false;
							break;
						} 
						else 
						{
							string DBField = GetPropExpr(Prop, Doc, AliasTable);
							Filter.Append(andString + "(" + DBField + "=" + com.obrivia.ids.Glb.ToSql(PKProp, MD.GetDBType(), DBConn, Prop.IsUnicode/*isuni*/) + ")");
							andString = " and ";
						}
					}
				}
				if (PKCnt == 0) { foundPK = false; }
				// Fallback when a key is missing or no key exists: every bound property that has a
				// value becomes a filter term, and one such term is enough to count as identified.
				if (!foundPK) {
					Filter = new StringBuilder();
					andString = "";
					for(int i = 1; i <= MD.GetNumProp(); i++) {
						DOMDProp Prop = MD.GetProp(i);
						// se ha un DBCode eval se il valore e' valorizzato
						if ((Prop.DBCode != null) && (Prop.DBCode .Length > 0)) {
							IDVariant TheProp = Doc.GetPropByIndex(i);
							if (TheProp.Type != IDVariant.UNDEFINED) {
								string DBField = GetPropExpr(Prop, Doc, AliasTable);
								Filter.Append(andString + "(" + DBField + "=" + com.obrivia.ids.Glb.ToSql(TheProp, MD.GetDBType(), DBConn, Prop.IsUnicode/*isuni*/) + ")");
								andString = " and ";
								foundPK = true;
							}
						}
					}
				}
				//se nessun campo pk e' stato assegnato genera un errore
				if ((DBConn != null) && (!foundPK))
				{
					// This is raised only when a connection exists; without one the query is built
					// but never run.
					throw new System.Exception("ERR " + DOERR_OBJNOTDEF + ": " + MD.ObjTag + 
										  " Nessun campo valorizzato");
				}
				
				StringBuilder DBQuery;
				bool PKFiltered = false;
	
				string SortClause = "";
				// Parts 0 to 4 are concatenated. Directly after part 2 the key filter is added
				// with " where " if part 2 is empty, or with " and " otherwise. Part 5 is appended
				// last so that OnSQLQuery conditions come before it.
				if (Query[0].Length > 0)
				{
					DBQuery = new StringBuilder();
					for(int i = 0; i < 6; i++)
					{
						if (i != 5)
						{
							DBQuery.Append(Query[i]);
						}
						if (i == 5 && SortClause.Length == 0)
						{
							SortClause = Query[i];
						}
						if (i == 2)
						{
							if (Filter.Length > 0) 
							{
								if (Query[i].Length == 0) 
								{
									DBQuery.Append(" where ");
								} 
								else 
								{
									DBQuery.Append(" and ");
								}
								DBQuery.Append(Filter);
							}
							if (Query[i].Length > 0 || Filter.Length > 0) 
							{
								PKFiltered = true;
							}
						}
					}
				}
				else
				{
					// Default query: a select list of the bound properties for which UseRecord is
					// false. GetFromList appends to DBQuery and returns join conditions, which are
					// put in front of the key filter with " and ".
					DBQuery = new StringBuilder("select ");
			
					int cnt = 0;
					for(int i = 1; i <= MD.GetNumProp(); i++)
					{
						DOMDProp Prop = MD.GetProp(i);
						if (Prop.DBCode != null && Prop.DBCode.Length > 0 && !UseRecord(Prop))
						{
							if (cnt > 0)
							{
								DBQuery.Append(", ");
							}
							cnt++;
							DBQuery.Append(GetPropExpr(Prop, Doc, AliasTable, false));
						}
					}
					String from = GetFromList(Doc.GetMainFrm(), AliasTable, DBQuery, (IsLookup ? 1 : 0));
					if (from.Length > 0)
					{
						if (Filter.Length == 0)
						{
							Filter.Append(from);
						}
						else
						{
							from = from + " and ";
							Filter.Insert(0, from);
						}
					}
					
					String filterServ = HandleServiceFilters(Doc);
					if (filterServ.Length > 0)
					{
						if (Filter.Length == 0)
						{
							Filter.Append(filterServ);
						}
						else
						{
							// Existing conditions are parenthesized before the service filter is
							// added; "A and B" with service filter S becomes "(A and B) and S".
							Filter.Insert(0, "(");
							Filter.Append(") and "+filterServ);
						}
					}
					
					if (Filter.Length > 0)
					{
						DBQuery.Append(" where " + Filter);
						PKFiltered = true;
					}
					
				}
				
				IDVariant SQLWhere = new IDVariant();
				// OnSQLQuery sees the query built so far and may return extra conditions, which
				// are joined with " where " or " and " depending on whether a where clause already
				// exists.
				Doc.OnSQLQuery(new IDVariant(DBQuery.ToString()), new IDVariant((System.Int64) QRY_LOADFROMDB), SQLWhere);
				if (SQLWhere.stringValue().Length > 0)
				{
					if (!PKFiltered)
					{
						DBQuery.Append(" where ");
					}
					else
					{
						DBQuery.Append(" and ");
					}
					DBQuery.Append(SQLWhere);
					DBQuery.Append(" ");
				}

				// The search for "order by" is a case-sensitive literal match, so a clause written
				// in another case still gets the sort appended.
				if (DBQuery.ToString().IndexOf("order by") == -1 &&  SortClause.Length > 0)
				{
					DBQuery.Append(SortClause);
				}

				IDCachedRowSet RS = null;
				if (DBConn != null)
				{
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddQuery("DO.LoadFromDB", Doc.GetName(1) + ": loading" ,"DO.LoadFromDB", 1536, DBQuery.ToString());
					}

					try
					{
						// AfterSQLQuery receives the row set on success, or null and the error
						// message on failure; the error is logged and then rethrown.
						RS = DBConn.OpenRS(DBQuery);
						if (GetDTT(Doc) != null)
						{
							GetDTT(Doc).AddDBDataSource(RS, DBQuery);
						}
						if (GetDTT(Doc) != null)
						{
							GetDTT(Doc).EndQuery("DO.LoadFromDB");
						}
						
						Doc.AfterSQLQuery(new IDVariant(DBQuery.ToString()), new IDVariant((System.Int64) QRY_LOADFROMDB), RS, new IDVariant());
					}
					catch (System.Exception e2)
					{
						Doc.AfterSQLQuery(new IDVariant(DBQuery.ToString()), new IDVariant((System.Int64) QRY_LOADFROMDB), null, new IDVariant(e2.Message));
						if (GetDTT(Doc) != null)
						{
							GetDTT(Doc).AddMsg(1, "", 201, "DO.LoadFromDB", Doc.GetName(1) + ": DB error while loading document: " + e2);
						}
						throw(e2);
					}
					
					if (RS.EOF() == false) { RS.MoveFirst(); }
					// No row is an error except while the sync object is synchronizing; more than
					// one row is also an error, so exactly one row reaches LoadDocProp.
					if (RS.RecordCount() <= 0)
					{
						bool isSync = false;
						if (Doc.GetMainFrm() is com.obrivia.ids.WebEntryPoint)
						{
							isSync = ((com.obrivia.ids.WebEntryPoint) Doc.GetMainFrm()).SyncObject.IsSynchronizing;
						}
						if (isSync) 
						{
							// durante sync chiave non trovata va bene
							return;
						}
						throw new System.Exception("ERR " + DOERR_OBJNOTFOUND + ": " + MD.ObjTag + 
											  " Object not found");
					}
					if (RS.RecordCount() > 1)
					{
						throw new System.Exception("ERR " + DOERR_OBJMULDEF + ": " + MD.ObjTag + 
											  " Can not identify the object");
					}
					// Events stay stopped from here until the first-load branch below restarts
					// them.
					Doc.StopEvents();
					LoadDocProp(Doc, OrderClass, RS);
				}
				else
				{
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsg(3, "", 210, "DO.LoadFromDB", Doc.GetName(1) + " (" + MD.ObjTag + "): not loaded because the class is not linked to a DB table");
					}
				}
	
				// Runs even without a connection, so the baseline is whatever the properties hold
				// after this step.
				Doc.SetOriginal();
			}
			// Sized GetNumColl()+1 so that 1-based collection indexes fit, with slot 0 unused. It
			// records which collections were loaded before, so that afterwards only newly loaded
			// ones are reported.
			bool[] OldColLoaded = new bool[MD.GetNumColl() + 1];
			for(int i = 1; i <= MD.GetNumColl(); i++)
			{
				OldColLoaded[i] = Doc.GetCollByIndex(i).Loaded();
			}
			bool ChildChanged = Doc.LoadChildrenFromDB(ChildLevel);
			// On a first load AfterLoad gets FALSE. On a reload it gets TRUE plus the collections
			// that became loaded, and only if some child collection changed.
			if (!Doc.Loaded())
			{
				Doc.set_Loaded(true);
				Doc.AfterLoad(IDVariant.FALSE);
				Doc.MarkAsChanged();
				Doc.StartEvents();
			}
			else
			{
				if (ChildChanged)
				{
					IDArray ChangedColl = new IDArray();
					for(int i = 1; i <= MD.GetNumColl(); i++)
					{
						if (!OldColLoaded[i] && Doc.GetCollByIndex(i).Loaded())
						{
							ChangedColl.add_Object(Doc.GetCollByIndex(i));
						}
					}
					Doc.AfterLoad(IDVariant.TRUE, ChangedColl);
					Doc.MarkAsChanged();
				}
			}
		}
	}
	
	/// <summary>
	/// Calls LoadCollectionFromDB for every non-transient collection, including ones already
	/// loaded, which then only refresh their children. Returns true if at least one collection was
	/// not loaded before. ChildLevel 0 does nothing and returns false.
	/// </summary>
	public static bool LoadChildrenFromDB( IDDocument Doc, int ChildLevel)
	{
		DOMDObj MD = Doc.GetMD();

		bool ChildChanged = false;
		if ( ChildLevel > 0 )	
		{
			for(int i = 1; i <= MD.GetNumColl(); i++)
			{
				if (!MD.GetColl(i).Transient)
				{
					if (!Doc.GetCollByIndex(i).Loaded())
					{
						ChildChanged = true;
					}
					{
						Doc.LoadCollectionFromDB(ChildLevel, i);
					}
				}
			}
		}	
		return ChildChanged;
	}
	
	public static void LoadCollectionFromDB(IDDocument Doc, int ChildLevel, int idx)
	{
		IDCollection Coll = Doc.GetCollByIndex(idx);
		// A collection owned by an inserted document has no rows in the database, so the call logs
		// a warning and returns.
		if ((Coll.Parent() != null) && Coll.Parent().Inserted())
		{
			if ( GetDTT(Coll.Parent()) != null )
			{
				GetDTT(Coll.Parent()).AddMsg(2, "", 208, "DO.LoadCollectionFromDB", Coll.Parent().GetName(1) + ": cannot load a collection belonging to an inserted document");
			}
			return;
		}
	
		if (!Coll.Loaded())
		{
			Coll.Clear();
			
			DOMDObj MasterMD = Doc.GetMD();

			DOMDColl Info = MasterMD.GetColl(idx);
			
			// A child document is created to read the child metadata. If the master cannot create
			// it, the application is asked, which requires the main form to implement
			// IWebEntryPoint.
			IDDocument ChildDoc = Doc.CreateDocument(Info.ChildrenName);
			if (ChildDoc == null) 
			{
				ChildDoc = ((IWebEntryPoint) Doc.GetMainFrm()).GetApplication().CreateDocument(Info.ChildrenName);
			}
			DOMDObj ChildMD = ChildDoc.GetMD();
			com.obrivia.ws.IDWebService remoteObj = Doc.GetRemote();
			if(remoteObj != null)
			{
				string xml = SaveToXML(Doc , false , ""  , 0, (System.Xml.XmlDocument)null, (System.Xml.XmlElement)null, true); 
				
				IDVariant returnedDoc = new IDVariant("");
				
				string Bundle = MasterMD.RemoteType.Substring(0, MasterMD.RemoteType.IndexOf("."));
				string Class = MasterMD.RemoteType.Substring(MasterMD.RemoteType.IndexOf(".") + 1);
				remoteObj.ID_DOExecute(xml , "LoadCollectionFromDB" , Class , new object[]{ChildLevel, idx} , true , returnedDoc);
				try
				{
					// The returned XML describes the master, so it is loaded into a new document
					// of the master's type. Each loaded collection is then copied into Doc. If any
					// step fails, the XML is loaded straight into Doc.
					ChildDoc = Doc.CreateDocument(Doc.TypeName());
					LoadFromXML(ChildDoc, returnedDoc.stringValue() ,  false);
					for (int i = 1; i <= MasterMD.GetNumColl(); i++)
					{
						IDCollection ColRet = ChildDoc.GetCollByIndex(i);
						if (ColRet.Loaded())
						{
							IDCollection ColDest = Doc.GetCollByIndex(i);
							ColDest.Clear();
							ColDest.AddAll(ColRet, true);
							ColDest.set_Loaded(ColRet.Loaded());
						}
					}
				}
				catch
				{
					LoadFromXML(Doc, returnedDoc.stringValue() ,  false);
				}
			}
			else
			{
				IOTConnector connector = Doc.GetServiceConnector();
				
				if (connector != null)
				{
					connector.LoadCollectionFromDB(Doc, ChildLevel, idx);
					return;
				}	
				
				IDConnection DBConn = null;
				
				DBConn = ChildMD.DBObj;
				if ( DBConn == null ) 
				{
					DBConn = ChildDoc.GetDBObj();
				}
	
				IDVariant Cancel = new IDVariant();
				ChildDoc.BeforeLoadCollection(Doc, Coll, Cancel);
				if (Cancel.isTrue())
				{
					return;	
				}
				
				System.Collections.ArrayList AliasTable = GetDOBase(ChildMD);
				System.Collections.ArrayList OrderClass = new System.Collections.ArrayList();
				
				string tbl = "";
				IDVariant Parent = new IDVariant();
				string[] Query = new string[6];
				StringBuilder Filter = new StringBuilder();

				IDVariant tempVal = new IDVariant();
				// A non-empty value source is used as the complete query, with no foreign key
				// filter, hook or sort added.
				Doc.GetValueSource(tempVal, OrderClass, Coll, ChildDoc);
				StringBuilder DBQuery = new StringBuilder(tempVal.stringValue());
				bool PKFiltered = false;
				if (tempVal.stringValue().Length == 0)
				{
					for(int j = 0; j < 6; j++)
					{
						Query[j] = "";
					}
					ChildDoc.GetMasterQuery(Query, Parent, OrderClass);
					// A non-empty Parent value becomes the "alias." prefix for the natural sort
					// below.
					if (Parent.stringValue().Length > 0)
					{
						tbl = Parent.stringValue() + ".";
					}
		
					string SortClause = GetCollSort(ChildDoc, Coll, ChildMD.GetDBType(), ChildMD, tbl);
					string andString = "";
					// PKColl and FKColl are parallel name lists; the i-th master key is matched to
					// the i-th child foreign key. For PKColl ["ID"], FKColl ["ORDER_ID"] and ID=7,
					// the filter is "(<ORDER_ID expr>=7)". An undefined master key throws.
					for (int i = 1; i <= Info.PKColl.Count; i++)
					{
						int j = MasterMD.GetPropIndex(((String) Info.PKColl[i - 1]));
						int k = ChildMD.GetPropIndex(((String) Info.FKColl[i - 1]));
						DOMDProp FKProp = ChildMD.GetProp(k);
						IDVariant MasterPK = Doc.GetPropByIndex(j);
						if (MasterPK.Type == IDVariant.UNDEFINED)
						{
							throw new System.Exception("ERR " + DOERR_OBJNOTDEF + ": " + MasterMD.ObjTag + 
													   " PK Non Definita");
						}
						
						Filter.Append(andString + "(" + GetPropExpr(FKProp, ChildDoc, AliasTable) + "=" + 
										com.obrivia.ids.Glb.ToSql(MasterPK, ChildMD.GetDBType(),
													DBConn, FKProp.IsUnicode/*isuni*/) + ")");
						andString = " and ";
					}
				
					if (Query[0].Length > 0)
					{
						DBQuery = new StringBuilder();
						for(int j = 0; j < 6; j++)
						{
							if (j != 5)
							{
								DBQuery.Append(Query[j]);
							}
							if (j == 5 && SortClause.Length == 0)
							{
								SortClause = Query[j];
							}
							if (j == 2)
							{
								if (Filter.Length > 0)
								{
									if (Query[j].Length == 0)
									{
										DBQuery.Append(" where ");
									}
									else
									{
										DBQuery.Append(" and ");
									}
									DBQuery.Append(Filter);
								}
								if ((Filter.Length > 0) ||
									(Query[j].Length > 0))
								{
									PKFiltered = true;
								}
							}
						}
					}
					else 
					{
						DBQuery = new StringBuilder("select ");
			
						int cnt = 0;
						for(int i = 1; i <= ChildMD.GetNumProp(); i++)
						{
							DOMDProp Prop = ChildMD.GetProp(i);
							if (Prop.DBCode != null && Prop.DBCode.Length > 0 && !UseRecord(Prop))
							{
								if (cnt > 0)
								{
									DBQuery.Append(", ");
								}
								cnt++;
								DBQuery.Append(GetPropExpr(Prop, ChildDoc, AliasTable, false));
							}
						}
						String from = GetFromList(Doc.GetMainFrm(), AliasTable, DBQuery, 0);
						if (from.Length > 0)
						{
							if (Filter.Length == 0)
							{
								Filter.Append(from);
							}
							else
							{
								from = from + " and ";
								Filter.Insert(0, from);
							}
						}
						
						String filterServ = HandleServiceFilters(ChildDoc);
						if (filterServ.Length > 0)
						{
							if (Filter.Length == 0)
							{
								Filter.Append(filterServ);
							}
							else
							{
								Filter.Insert(0, "(");
								Filter.Append(") and "+filterServ);
							}
						}
						
						if (Filter.Length > 0)
						{
							DBQuery.Append(" where " + Filter);
							PKFiltered = true;
						}
					}
					
					IDVariant SQLWhere = new IDVariant();
					ChildDoc.OnSQLQuery(new IDVariant(DBQuery.ToString()), new IDVariant((System.Int64) QRY_LOADCOLLECTION), SQLWhere);
					if (SQLWhere.stringValue().Length > 0)
					{
						if (!PKFiltered)
						{
							DBQuery.Append(" where ");
						}
						else
						{
							DBQuery.Append(" and ");
						}
						DBQuery.Append(SQLWhere);
						DBQuery.Append(" ");
					}
		
					// Sort precedence: the collection's sort criteria, then part 5 of the master
					// query, then the natural sort; none is added if "order by" already appears.
					if (DBQuery.ToString().IndexOf("order by") == -1)
					{
						if (SortClause.Length > 0)
						{
							DBQuery.Append(SortClause);
						}
						else
						{
							DBQuery.Append(GetNaturalSort(ChildDoc, tbl));
						}
					}
				}
				if (DBConn != null)
				{
					// One extra row is fetched so that more rows can be detected. With MaxRows 50
					// the limit is 51, the loop stops after 50 documents, and HasMoreElements is
					// true when 51 rows came back. With MaxRows 0 no limit is set and every row is
					// loaded.
					if (Coll.MaxRows > 0)
					{
						DBConn.MaxRows = Coll.MaxRows + 1;
					}
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddQuery("DODB", Doc.TypeName() + ": loading "+Info.ChildrenName, "DO.LoadCollectionFromDB", 1536, DBQuery.ToString());
					}

					IDCachedRowSet RS;
					try
					{
						RS = DBConn.OpenRS(DBQuery);
						if (GetDTT(Doc) != null)
						{
							GetDTT(Doc).AddDBDataSource(RS, DBQuery);
						}
						if (GetDTT(Doc) != null)
						{
							GetDTT(Doc).EndQuery("DODB");
						}
						ChildDoc.AfterSQLQuery(new IDVariant(DBQuery.ToString()), new IDVariant((System.Int64) QRY_LOADCOLLECTION), RS, new IDVariant());
					}
					catch (System.Exception e2)
					{
						ChildDoc.AfterSQLQuery(new IDVariant(DBQuery.ToString()), new IDVariant((System.Int64) QRY_LOADCOLLECTION), null, new IDVariant(e2.Message));
						if (GetDTT(Doc) != null)
						{
							GetDTT(Doc).AddMsg(1, "", 201, "DO.LoadCollectionFromDB", Doc.TypeName() + ": DB error while loading " + Info.ChildrenName + ": " + e2);
						}
						throw(e2);
					}

					long RecCnt = 0;
					// The owner's events stay stopped while the collection fills and restart after
					// HasMoreElements is set.
					if (Coll.Parent() != null)
					{
						Coll.Parent().StopEvents();
					}
					Coll.EnsureCapacity((int) (RS.RecordCount() * 1.1));
					if (RS.EOF() == false) { RS.MoveFirst(); }
					while (RS.EOF() == false)
					{
						// Each row becomes a new child document. Its baseline is set before its
						// own children load, and it is marked loaded and gets AfterLoad(FALSE)
						// before its events restart.
						IDDocument newDoc = Doc.CreateDocument(Info.ChildrenName);
						Coll.Add(newDoc);
						
						newDoc.StopEvents();
						LoadDocProp(newDoc, OrderClass, RS);
						
						newDoc.SetOriginal();
						if (ChildLevel > 0)
						{
							newDoc.LoadChildrenFromDB(ChildLevel - 1);
						}
						newDoc.set_Loaded(true);
						newDoc.AfterLoad(IDVariant.FALSE);
						newDoc.MarkAsChanged();
						newDoc.StartEvents();
						RS.MoveNext();
					// Brute check against max rows
						RecCnt ++;
						if (RecCnt == Coll.MaxRows)
						{
							break;
						}
					}
					Coll.set_Loaded(true);
					Coll.HasMoreElements = RS.RecordCount() > Coll.MaxRows && Coll.MaxRows > 0;
					if (Coll.Parent() != null)
					{			
						Coll.Parent().StartEvents();
					}
				}
			}
		}
		else
		{
			// For a collection that is already loaded, only its saved children are reloaded, one
			// level lower; inserted ones are skipped.
			if (ChildLevel > 0)
			{
				foreach(IDDocument ChildDoc in Coll.GetCollection())
				{
					if (!ChildDoc.Inserted())
					{
						ChildDoc.LoadFromDB(ChildLevel-1);		
					}
				}		
			}
		}
	}

	/// <summary>
	/// Reads up to 16 sort slots. Each slot holds a property index whose sign gives the direction,
	/// and 0 marks an unused slot. The slots 3 and -5 give " order by &lt;p3&gt;, &lt;p5&gt; desc".
	/// Properties with an empty expression are skipped.
	/// </summary>
	private static string GetCollSort(IDDocument Doc, IDCollection Coll, int DBType, DOMDObj MD, String Alias)
	{
		String sortOrder = "";
		System.Collections.ArrayList AliasTable = GetDOBase(MD);
	
		for(int i = 1; i <= 16; i++)
		{
			int prop = Coll.GetSortCriteria(i);
			if (prop != 0)
			{
				DOMDProp Prop = MD.GetProp(Math.Abs(prop));
				String DBField = GetPropExpr(Prop, Doc, AliasTable);
				if (DBField.Length > 0)
				{
					if ( sortOrder.Length == 0)
					{
						sortOrder = " order by ";
					}
					else
					{
						sortOrder += ", ";
					}
					sortOrder += DBField;
					if ( prop < 0 )
					{
						sortOrder += " desc";
					}
				}
			}
		}

		return sortOrder;
	}
	
	/// <summary>
	/// Finds the index of c by reference and loads that collection. The search stops at the first
	/// match, does nothing if c is absent, and skips a transient collection when CheckTransient is
	/// set. The owner gets AfterLoad(TRUE, [c]) only if c became loaded and the owner's events are
	/// not frozen.
	/// </summary>
	public static void LoadCollectionDirect(IDDocument Doc, IDCollection c, int ChildLevel, bool CheckTransient)
	{
		DOMDObj MD = Doc.GetMD();
		for(int i = 1; i <= MD.GetNumColl(); i++)
		{
			if ((Object)Doc.GetCollByIndex(i) == (Object)c)
			{
				if (CheckTransient && (MD.GetColl(i).Transient))
				{
					break;
				}
				bool OldLoaded = c.Loaded();
				LoadCollectionFromDB(Doc, ChildLevel, i); 
				if (c.Loaded() && !OldLoaded) 
				{
					if (c.Parent() != null) 
					{
						if (!c.Parent().FreezeEvents()) 
						{
							IDArray DocVec = new IDArray();
							DocVec.add_Object(c);
							c.Parent().AfterLoad(IDVariant.TRUE, DocVec);
							c.Parent().MarkAsChanged();
						}
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Fills Coll from an already open row set. Each row becomes a document of Doc's own type that
	/// shares its main form and IMDB, with no row limit. Any exception is logged and swallowed, and
	/// then the collection is not marked loaded.
	/// </summary>
	public static void LoadCollectionRS(IDDocument Doc, IDCollection Coll, IDCachedRowSet RS, 
										int ChildLevel)
	{
		Coll.set_MainFrm(Doc.GetMainFrm());
		Coll.set_imdb(Doc.GetIMDB());
		Coll.EnsureCapacity((int) (RS.RecordCount() * 1.1));
		if (RS.EOF() == false) { RS.MoveFirst(); }
		try
		{
			while (RS.EOF() == false)
			{
				IDDocument newDoc = Doc.CreateDocument(Doc.TypeName());
				newDoc.StopEvents();
				Coll.Add(newDoc);
				LoadDocProp(newDoc, null, RS);
				newDoc.SetOriginal();
				newDoc.LoadChildrenFromDB(ChildLevel - 1);
				newDoc.set_Loaded(true);
				newDoc.AfterLoad(IDVariant.FALSE);
				newDoc.MarkAsChanged();
				newDoc.StartEvents();
				RS.MoveNext();
			}
			Coll.set_Loaded(true);
		}
		catch (System.Exception e1)
		{
			if (GetDTT(Doc) != null)
			{
				GetDTT(Doc).AddException("", "DO.LoadCollectionRS", Doc.TypeName() + ": Can't load collection from RS", e1);
			}
		}
	}

}}
