/*
 * Validates and saves a document together with its child collections down to a given depth.
 * Validate runs the custom OnValidate hook, then the built-in checks, then recurses into each
 * collection. SaveToDB either hands the whole tree to a remote service as XML or saves it locally.
 * Locally it validates, opens a transaction if none is open, collects the documents through
 * LoadDocToSave and runs SaveDocToDB in four passes. It then calls AfterSaveDoc and
 * AfterSaveReset, and commits or rolls back only a transaction it opened itself.
 */
using System;
using System.Collections;
using System.Web;

using com.obrivia;
using com.obrivia.doc;
using com.obrivia.ids;
using com.obrivia.ws;
using WebEntryPoint = com.obrivia.ids.WebEntryPoint;

namespace com.obrivia.doc
{
	public partial class MDOInit 
	{
		public static bool Validate(IDDocument Doc, int Reason, int ChildLevel, Boolean Master)
		{
			// Change processing and error clearing run first, so the checks below see current
			// values and no errors left from an earlier attempt.
			Doc.ProcessChange(true);
			Doc.ClearErrors(true);
			Doc.LastFailedCheck = null;
        
			IDVariant Error = new IDVariant();
			IDVariant Suppress = new IDVariant();
			IDVariant Params = new IDVariant(Reason);
			Doc.OnValidate(Params, Error, Suppress);
			if (Error.isTrue()) 
			{
				if (GetDTT(Doc) != null)
				{
					GetDTT(Doc).AddMsg(2, "", 204, "DO.Validate", Doc.GetName(1) + ": invalidated by custom event");
				}//end if
				if (GetDTT(Doc) != null)
				{
					GetDTT(Doc).AddMsgToken("", "ERR", GetDocErrors(Doc));
				}//end if
				return false;
			}//end if
			// If OnValidate sets Suppress, the internal checks and the HasErrors test are skipped,
			// but children are still validated below.
			if (Suppress.isFalse()) 
			{
				// A deleted document skips InternalValidate, yet leftover errors on it still fail
				// the HasErrors check.
				if (!(Doc.Deleted())) 
				{
					Doc.InternalValidate(Reason, Error);
				}//end if
				if (Error.isTrue()) 
				{
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsg(2, "", 205, "DO.Validate", Doc.GetName(1) + ": internally invalidated");
					}//end if
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsgToken("", "ERR", GetDocErrors(Doc));
					}//end if
					return false;
				}//end if
				if (Doc.HasErrors()) 
				{
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsg(2, "", 205, "DO.Validate", Doc.GetName(1) + ": document has errors");
					}//end if
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsgToken("", "ERR", GetDocErrors(Doc));
					}//end if
					return false;
				}//end if
			}//end if
        
			DOMDObj MD = Doc.GetMD();
			// Each recursion lowers ChildLevel by one, so 0 validates only this document and 1
			// also validates its direct children. Children are validated with Master false, and
			// the first failing child stops the loop.
			if (ChildLevel > 0) 
			{
				for (int i = 1; i <= MD.GetNumColl(); i++) 
				{
					ArrayList Coll = Doc.GetCollByIndex(i).GetCollection();
					IEnumerator MyEnumerator = Coll.GetEnumerator();
					while (MyEnumerator.MoveNext()) 
					{
						IDDocument CollDoc = (IDDocument) MyEnumerator.Current;
						if (CollDoc.Validate(Reason, ChildLevel-1, false) != true) 
						{
							return false;
						}//end if
					}//end for
				}//end for
			}//end if
			return true;
		}//end Validate

		/// <summary>
		/// Builds a pre-order list in which each parent comes before its children. Children whose
		/// ParentCollection is a different collection are only referenced here, so they go to
		/// CollRef and are not walked.
		/// </summary>
		private static void LoadDocToSave(IDDocument Doc, ArrayList CollSave, ArrayList CollRef, int ChildLevel)
		{
			// A document that was inserted and then deleted cascades: its children that are also
			// inserted are marked deleted before they are added.
			Boolean CascadeDelete = (Doc.Inserted() && Doc.Deleted());
			CollSave.Add(Doc);
			if (ChildLevel > 0) 
			{
				DOMDObj MD = Doc.GetMD();
				for (int i = 1; i <= MD.GetNumColl(); i++) 
				{
					IDCollection Coll = Doc.GetCollByIndex(i);
					ArrayList CollEmp = Coll.GetCollection();
					foreach(object o in CollEmp)
					{
						IDDocument CollDoc = (IDDocument) o;
						if (CollDoc.ParentCollection() != Coll) 
						{
							CollRef.Add(CollDoc);
						}
						else 
						{
							if (CascadeDelete && CollDoc.Inserted()) 
							{
								CollDoc.set_Deleted(true);
							}//end if
							LoadDocToSave(CollDoc, CollSave, CollRef, ChildLevel-1);
						}//end if
					}//end for
				}//end for
			}//end if
		}//end LoadDocToSave

		public static bool SaveToDB(IDDocument Doc, int ChildLevel, bool ReValidate)
		{
			DOMDObj MD = Doc.GetMD();
			IDWebService RemoteServer = Doc.GetRemote();
			if(RemoteServer != null)
			{
				// The remote call sends the document as XML and reloads the result into Doc. The
				// service name is whatever follows the first dot of RemoteType, so "Orders.Svc"
				// gives "Svc".
				String theXML = SaveToXML(Doc, false, "", ChildLevel, null, null, true);
				IDVariant theReturn = new IDVariant("");
				String theRemoteDoc = MD.RemoteType.Substring(0, MD.RemoteType.IndexOf("."));
				String theService = MD.RemoteType.Substring(MD.RemoteType.IndexOf(".")+1);
                Object[] myparams = new Object[] { ChildLevel, ReValidate };
				bool b = (Boolean) RemoteServer.ID_DOExecute(theXML, "SaveToDB", theService, myparams, true, theReturn);
				LoadFromXML(Doc, theReturn.stringValue(), false);
				return b;
			}//end if
			Boolean IsValid = true;
			Boolean bTrans = false;
			ReconnectFK(Doc, ChildLevel);
			if (ReValidate == true) 
			{
				if (Doc.Validate(0, ChildLevel) != true) 
				{
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsg(2, "", 202, "DO.SaveToDB", Doc.GetName(1) + ": error while validating document");
					}//end if
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsgToken("", "ERR", GetDocErrors(Doc));
					}//end if
					return false;
				}//end if
			}//end if
			IDConnection myconn = MD.DBObj;
			if (myconn == null)
			{
				myconn = Doc.GetDBObj();
			}//end if
			// A transaction is started only when none is open on the connection. Inside an outer
			// transaction, commit or rollback is left to the outer caller.
			if (myconn != null && myconn.TransCount == 0) 
			{
				myconn.BeginTrans();
				bTrans = true;
			}//end if
			ArrayList DocSave = new ArrayList();
			ArrayList DocRef = new ArrayList();
			LoadDocToSave(Doc, DocSave, DocRef, ChildLevel);
			// Modified referenced documents are not saved, only reported.
			foreach(object o in DocRef)
			{
				IDDocument mydoc = (IDDocument) o;
				if (mydoc.IsModified())
				{
					if (GetDTT(Doc) != null)
					{
						GetDTT(Doc).AddMsg(2, "", 207, "DO.SaveToDB", mydoc.GetName(1) + "</b> is a referenced document and won't be saved");
					}//end if
				}//end if
			}//end for
			if (IsValid) 
			{
				foreach(object o in DocSave)
				{
					IDDocument mydoc = (IDDocument) o;
					if (!(SaveDocToDB(mydoc, 0, myconn))) 
					{
						IsValid = false;
						break;
					}//end if
				}//end for
			}//end if
			// The list is built again after pass 0, so passes 1 to 3 work on the tree as it stands
			// after that pass.
			DocSave = new ArrayList();
			DocRef = new ArrayList();
			LoadDocToSave(Doc, DocSave, DocRef, ChildLevel);
			if (IsValid) 
			{
				foreach(object o in DocSave)
				{
					IDDocument mydoc = (IDDocument) o;
					if (!(SaveDocToDB(mydoc, 1, myconn))) 
					{
						IsValid = false;
						break;
					}//end if
				}//end for
			}//end if
			if (IsValid) 
			{
				foreach(object o in DocSave)
				{
					IDDocument mydoc = (IDDocument) o;
					if (!(SaveDocToDB(mydoc, 2, myconn))) 
					{
						IsValid = false;
						break;
					}//end if
				}//end for
			}//end if
			if (IsValid) 
			{
				// Pass 3 runs the pre-order list backwards, so every child is handled before its
				// parent.
				for (int i = DocSave.Count - 1; i >= 0; i -= 1) 
				{
					IDDocument mydoc = (IDDocument) DocSave[i];
					if (!(SaveDocToDB(mydoc, 3, myconn))) 
					{
						IsValid = false;
						break;
					}//end if
				}//end for
			}//end if
			if (IsValid) 
			{
				// The post-save steps run only when all four passes succeeded. A failure here
				// still leads to a rollback below.
				IsValid = AfterSaveDoc(Doc, ChildLevel);
			}//end if
			if (IsValid) 
			{
				AfterSaveReset(Doc, ChildLevel);
			}//end if
			if (bTrans) 
			{
				if (IsValid) 
				{
					myconn.CommitTrans();
				}
				else 
				{
					myconn.RollbackTrans();
				}//end if
			}//end if
			return IsValid;
		}//end SaveToDB

	
		private static bool AfterSaveDoc(IDDocument Doc, int ChildLevel)
		{
			// With a service connector set, the method returns success at once and skips sync, the
			// AfterSave hook and the children.
			if (Doc.GetServiceConnector() != null) 
			{
				return true;
			}//end if
			try 
			{
				DOMDObj MD = Doc.GetMD();
				// The sync variation is recorded only when the SERV_SYNC bit is set in
				// MD.Services.
				if ((MD.Services & SERV_SYNC) != 0) 
				{
					SyncService Sync = GetSyncObj(Doc);
					if (Sync != null) 
					{
						Sync.AddVariation(Doc, false);
					}//end if
				}//end if
				IDVariant Suppress = new IDVariant();
				Doc.AfterSave(Suppress);
				// Setting Suppress in the AfterSave hook turns the whole save into a failure.
				if (Suppress.isTrue()) 
				{
					return false;
				}//end if
				if (ChildLevel > 0) 
				{
					for (int i = 1; i <= MD.GetNumColl(); i++) 
					{
						IDCollection Coll = Doc.GetCollByIndex(i);
						ArrayList CollEmp = Coll.GetCollection();
						foreach(object o in CollEmp)
						{
							IDDocument CollDoc = (IDDocument) o;
							if (CollDoc.ParentCollection() == Coll) 
							{
								if (AfterSaveDoc(CollDoc, ChildLevel-1) != true) 
								{
									return false;
								}//end if
							}//end if
						}//end if
					}//end for
				}//end if
				return true;
			}//end try
			catch(Exception e) 
			{
				// Any exception is logged and stored as a document error, and it turns into a
				// false result rather than propagating.
				if (GetDTT(Doc) != null)
				{
					GetDTT(Doc).AddMsg(1, "", 201, "DO.SaveToDB", Doc.GetName(1) + ": DB error after saving document: " + e);
				}//end if
				Doc.AddDocError(e.ToString());
				return false;
			}//end try
		}//end AfterSaveDoc

		/// <summary>
		/// Resets state after a successful save. Owned children are reset first, so the parent's
		/// own flags change only after the whole subtree is done.
		/// </summary>
		private static void AfterSaveReset(IDDocument Doc, int ChildLevel)
		{
			DOMDObj MD = Doc.GetMD();
			if (ChildLevel > 0) 
			{
				for (int i = 1; i <= MD.GetNumColl(); i++) 
				{
					IDCollection Coll = Doc.GetCollByIndex(i);
					ArrayList CollEmp = Coll.GetCollection();
					foreach(object o in CollEmp)
					{
						IDDocument CollDoc = (IDDocument) o;
						if (CollDoc.ParentCollection() == Coll) 
						{
							AfterSaveReset(CollDoc, ChildLevel-1);
						}//end if
					}//end for
				}//end for
			}//end if
			Doc.ClearErrors();
			// Inserted must be read before set_Inserted(false) below. A newly inserted document is
			// then marked loaded, with all its collections.
			if (Doc.Inserted()) 
			{
				Doc.set_Loaded(true);
				for (int i = 1; i <= MD.GetNumColl(); i++) 
				{
					Doc.GetCollByIndex(i).set_Loaded(true);
				}//end for
			}//end if
			// Deleted children are purged only when the save went below this level.
			if (ChildLevel > 0) 
			{
				for (int i = 1; i <= MD.GetNumColl(); i++) 
				{
					Doc.GetCollByIndex(i).PurgeDeleted();
				}//end for
			}//end if
			Doc.SetOriginal(0);
			Doc.set_Inserted(false);
			// For a web entry point, the cached lookup for this document is dropped and a refresh
			// key is queued once. The key is the type's full name, a bar, then DBCode. For
			// example, type App.Order with a null DBCode gives "App.Order|".
			if (Doc.GetMainFrm() is WebEntryPoint)
			{
				Doc.GetLookupCache().Remove(Doc.GetDNA().stringValue());
				String Docname = Doc.GetType().FullName;
                String dbcd = Doc.GetMD().DBCode;
                String dbCode = Docname + "|" + (dbcd == null ? "" : dbcd);
                WebEntryPoint web = (WebEntryPoint)Doc.GetMainFrm();
				if (!web.RefreshLookups.Contains(dbCode) )
				{
					web.RefreshLookups.Add(dbCode);
				}//end if
			}//end if
		}//end AfterSaveReset		
	}//end MDOInit
}//end namespace
