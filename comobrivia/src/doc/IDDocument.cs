/*
 * Provides the serializable base class for business documents. Each document holds its property
 * values in two parallel 1-based arrays: aVars for current values and oVars for original values.
 * It also carries state flags, per-property and document-level errors, tags, and links to a parent
 * document and a parent collection. Most loading, saving, validation, XML, lookup and locking
 * operations are overload chains that fill in default arguments and hand the work to MDOInit
 * static helpers. Many members that supply metadata, the main frame, the database connection or
 * event hooks return null or do nothing here, so subclasses provide them. Property edits flow
 * through ChangePropDirect into ChangingProperty, which may cancel the edit. State changes pass
 * through SetUIModified and MarkAsChanged, which climbs the Parent() chain.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.Services;
using System.Text;
using com.obrivia;
using com.obrivia.ids;
using com.obrivia.ws;
using System.Web;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace com.obrivia.doc
{
	/// <summary>
	/// </summary>
	[Serializable]
	public class IDDocument : WebApiSerializable
	{
		/// <summary>
		/// ErrType values tested by HasErrors: ERR_ERROR always counts as an error, ERR_WARNACK
		/// counts only until it is acknowledged, ERR_WARNING counts only when warnings are
		/// requested, and ERR_NONE never counts.
		/// </summary>
		public const int ERR_NONE = 0;
		public const int ERR_ERROR = 1;
		public const int ERR_WARNACK = 2;
		public const int ERR_WARNING = 3;
		public const int NAME_TYPE_STANDARD = 1, NAME_TYPE_FORM = 2;	// GetName: UIName and description, the same for a form caption

		/// <summary>
		/// IsValid starts true while every other state flag starts false. The set_* methods write
		/// these flags and the matching getters read them.
		/// </summary>
		internal bool IsValid = true;
		internal bool IsDeleted;
		internal bool IsUpdated;
		internal bool IsInserted;
		internal bool IsSelected;
		internal bool IsLocked;
		/// <summary>
		/// SetUIModified increments this on every change notification and UpdateCount exposes it,
		/// so a caller can detect a change even when the new value equals the old one.
		/// </summary>
		public int iUpdCount;
		/// <summary>
		/// GetFailedDoc treats any non-null value here as marking this document as the failed one.
		/// </summary>
		public DOMDQuery LastFailedCheck;

		// attributi protected per migrazione
		protected internal com.obrivia.ws.IDWebService iRemote;		// per nome
		protected internal bool iUIBound;
		/// <summary>
		/// Starts true, so no On* hook fires until set_UIBound(true) or set_FreezeEvents(false)
		/// clears it.
		/// </summary>
		protected internal bool iFreezeEvents = true;
		/// <summary>
		/// IsChildOf and MarkAsChanged walk the chain of iParent links through Parent(). oParent is
		/// only stored and returned by OldParent.
		/// </summary>
		protected internal IDDocument iParent;
		protected internal IDDocument oParent;
		/// <summary>
		/// iParentCollection receives ChangeDoc notifications from ChangingProperty and ChangeCount
		/// calls from set_Deleted and set_Hidden.
		/// </summary>
		protected internal IDCollection iParentCollection;
		protected internal IDCollection oParentCollection;
		/// <summary>
		/// Nesting counter for StopEvents/StartEvents. FreezeEvents is true while it is above zero,
		/// so every StopEvents needs a matching StartEvents.
		/// </summary>
		protected internal int iStopEvents;
		protected internal bool iLoaded;
		protected internal bool iHidden;
		/// <summary>
		/// Set between BeginTrans and EndTrans. While it is set, ChangingProperty records each
		/// edited property index in ChgProp.
		/// </summary>
		protected internal bool iInTrans;
		/// <summary>
		/// MarkAsChanged sets this when it queues the document in the modified list, which keeps
		/// the document from being queued twice. ProcessChange clears it.
		/// </summary>
		protected internal bool iChanged;						// client-side changed (for OnChange)
		/// <summary>
		/// Property indexes, stored as boxed ints without duplicates, that were edited in the
		/// current transaction. It is null outside a transaction and also when nothing was edited.
		/// </summary>
		protected internal ArrayList ChgProp;
		/// <summary>
		/// Maps a property index to its DOError. Null means there are no property errors at all.
		/// </summary>
		protected internal Hashtable PropErrors;
		/// <summary>
		/// Document-level error strings in insertion order. Null until AddDocError stores the first
		/// one.
		/// </summary>
		protected internal ArrayList DocErrors;
		/// <summary>
		/// Property Idx lives at slot Idx-1. A null slot means the value was never set, and
		/// GetPropByIndex then returns an empty IDVariant.
		/// </summary>
		protected internal IDVariant[] aVars;
		/// <summary>
		/// Created lazily with the same length as aVars. A null slot means no original value was
		/// recorded, so GetPropOrigValue falls back to the current value.
		/// </summary>
		protected internal IDVariant[] oVars;
		protected internal bool iSuspendSync;
        internal object UIPanel;

		/// <summary>
		/// Keys are tag string values, and entries may be IDVariants or arbitrary objects. GetTag
		/// casts whatever it finds to IDVariant, so an object stored by SetObjTag under a key that
		/// GetTag later reads makes the cast throw unless that object is an IDVariant.
		/// </summary>
		private Hashtable TagMap; // class/instance-level tags


        public IDDocument() : base(){
		}

		/// <summary>
		/// If the document is still marked locked when it is collected, its DNA is queued in the
		/// application's PendingLocks list. The list is read through reflection as a public field
		/// named PendingLocks. It is locked because finalizers run on their own thread,
		/// concurrently with request code.
		/// </summary>
		~IDDocument()
		{
			if( Locked() && GetMainFrm() != null )	// null when serializing, but required after that
			{
				// GetApplication is called so that pending locks from every component collect on
				// the single application object.
				IWebEntryPoint MainFrm = ((IWebEntryPoint) GetMainFrm()).GetApplication();
				ArrayList oPendingLocks = (ArrayList) MainFrm.GetType().GetField("PendingLocks").GetValue(MainFrm);
				lock(oPendingLocks)
				{
					oPendingLocks.Add(GetDNA());
				}
			}
		}

		public virtual IDConnection GetDBObj()
		{
			return GetDBObj(true);
		}

		public virtual IDConnection GetDBObj(bool Open)
		{
			return null;
		}

		/// <summary>
		/// Builds the web service proxy lazily, and only when the metadata names a RemoteType. When
		/// RemoteType is null, iRemote stays null and the check runs again on every call.
		/// </summary>
		public virtual com.obrivia.ws.IDWebService GetRemote()
		{
			if( iRemote == null )
			{
				DOMDObj stMD = GetMD();
				if( stMD.RemoteType != null )
				{
					// The component name is the text before the first dot: RemoteType
					// "Sales.Order" gives "Sales", which keys the entry point's WebServicesUrl
					// table. A RemoteType without a dot makes IndexOf return -1, and Substring
					// then throws.
					string CompName = stMD.RemoteType.Substring(0, stMD.RemoteType.IndexOf("."));
					iRemote = new com.obrivia.ws.IDWebService();
					object oMainFrm = GetMainFrm();
					string RemoteUrl = null;
					if( oMainFrm is com.obrivia.ids.WebEntryPoint )
						RemoteUrl = (string) ((com.obrivia.ids.WebEntryPoint) oMainFrm).WebServicesUrl[CompName];
					else if( oMainFrm is com.obrivia.ws.WebEntryPoint )
						RemoteUrl = (string) ((com.obrivia.ws.WebEntryPoint) oMainFrm).WebServicesUrl[CompName];
					else if( oMainFrm is com.obrivia.ws.WebEntryPoint )
						RemoteUrl = (string) ((com.obrivia.ws.WebEntryPoint) oMainFrm).WebServicesUrl[CompName];
					// A missing or empty URL in the table falls back to a fixed default URL.
					if (RemoteUrl == null || RemoteUrl.Length <= 0)
						iRemote.Url = "http://www.vendor.example";
					else
						iRemote.Url = RemoteUrl;
				}
			}
			return iRemote;
		}

		/// <summary>
		/// Returns null when there is no main frame, which is why every logging call in this class
		/// checks GetDTTObj() for null first.
		/// </summary>
		public DTTEngine GetDTTObj()
		{
			IWebEntryPoint MainFrm = (IWebEntryPoint) GetMainFrm();
			if( MainFrm == null )
				return null;
			return MainFrm.getDTTObj();
		}

		/// <summary>
		/// Passes the main frame and the metadata's ServiceEndpoint. GetMD() must be non-null here.
		/// </summary>
		public virtual IOTConnector GetServiceConnector()
		{
			return IOTConnector.ServiceConnector((IWebEntryPoint) GetMainFrm(), GetMD().ServiceEndpoint);
		}

		public virtual void OnMissingDocument(IDVariant index, IDCollection coll)
		{
		}

		public virtual IDDocument Parent()
		{
			return iParent;
		}

		public virtual IDDocument OldParent()
		{
			return oParent;
		}

		public virtual void set_Parent( IDDocument np)
		{
			iParent = np;
		}

		public virtual void set_OldParent( IDDocument np)
		{
			oParent = np;
		}

		public virtual IDCollection ParentCollection()
		{
			return iParentCollection;
		}

		public virtual IDCollection OldParentCollection()
		{
			return oParentCollection;
		}

		public virtual void set_ParentCollection( IDCollection nc)
		{
			iParentCollection = nc;
		}

		public virtual void set_OldParentCollection( IDCollection nc)
		{
			oParentCollection = nc;
		}

		public virtual void ChangingParent()
		{
			set_Updated( true );
		}

		public virtual void SetMainFrm( object mainfrm, object imdb)
		{
		}

		public virtual object GetMainFrm()
		{
			return null;
		}

		public virtual IDDocHelper GetDocHelper()
		{
			return null;
		}

		public virtual  object GetIMDB()
		{
			return null;
		}

		/// <summary>
		/// The loop moves to the parent before comparing, so a document is never its own child.
		/// Trace for C→B→A with C.IsChildOf(A): B does not match, then A matches and the result is
		/// true. With Par null, the loop returns true as soon as the chain reaches a null parent.
		/// </summary>
		public virtual bool IsChildOf(IDDocument Par)
		{
			IDDocument Daddy = this;
			while( Daddy != null )
			{
				Daddy = Daddy.Parent();
				if( Daddy == Par )
					return true;
			}
			return false;
		}

		public virtual DOMDObj GetMD()
		{
			return null;
		}

		public virtual int GetPropertyIndex(string Name)
		{
			// The shortest overload searches by name and by concept only. Each longer overload
			// adds one more match flag, defaulting to false, until MDOInit receives all five.
			return GetPropertyIndex(Name, true, true, false, false);
		}

		public virtual int GetPropertyIndex(string Name, bool ByName)
		{
			return GetPropertyIndex(Name, ByName, true, false, false);
		}

		public virtual int GetPropertyIndex(string Name, bool ByName, bool ByConcept)
		{
			return GetPropertyIndex(Name, ByName, ByConcept, false, false);
		}

		public virtual int GetPropertyIndex(string Name, bool ByName, bool ByConcept, bool ByDBCode)
		{
			return GetPropertyIndex(Name, ByName, ByConcept, ByDBCode, false);
		}

		public virtual int GetPropertyIndex(string Name, bool ByName, bool ByConcept, bool ByDBCode, bool ByCode)
		{
			return GetPropertyIndex(Name, ByName, ByConcept, ByDBCode, ByCode, false);
		}

		public virtual int GetPropertyIndex(string Name, bool ByName, bool ByConcept, bool ByDBCode, bool ByCode, bool ByIOTCode)
		{
			return MDOInit.GetPropertyIndex(this, Name, ByName, ByConcept, ByDBCode, ByCode, ByIOTCode);
		}

		public virtual DOMDProp GetExtProp(int ExtPropIdx)
		{
			return MDOInit.GetExtProp(this, ExtPropIdx);
		}

		public virtual  DOMDObj GetExtSchema()
		{
			return MDOInit.GetExtSchema(this);
		}

		public virtual void GetSchemaName(IDVariant sn)
		{
		}

		public virtual DOMDObj GetMD(string ClassName)
		{
			return null;
		}

		public virtual IDDocument CreateDocument(string ClassName)
		{
			return null;
		}

		public virtual bool UIBound()
		{
			return iUIBound;
		}

		/// <summary>
		/// Passing true unfreezes events on this document only. Passing false leaves the freeze
		/// state unchanged.
		/// </summary>
		public virtual void set_UIBound(bool b)
		{
			if( b ) 
				set_FreezeEvents(false); // don't propagate; it will be set by SyncTree (via UIAddObj) if necessary
			iUIBound = b;
		}

		public virtual string GetName()
		{
			// These overloads pass NameType 0 with no caller collection, form or frame. The
			// logging calls elsewhere use GetName(1).
			return GetName(0, null, 0, 0);
		}

		public virtual string GetName(int NameType)
		{
			return GetName(NameType, null, 0, 0);
		}
		
		public virtual  string GetName( int NameType, IDCollection CallerCollection, int CallerForm, int CallerFrame)
		{
			return MDOInit.GetName(this, NameType, CallerCollection, CallerForm, CallerFrame);
		}

		public virtual string GetIcon()
		{
			return GetIcon(0, null, 0, 0);
		}

		public virtual string GetIcon(int IconType)
		{
			return GetIcon(IconType, null, 0, 0);
		}
		
		public virtual string GetIcon( int IconType, IDCollection CallerCollection, int CallerForm, int CallerFrame)
		{
			return MDOInit.GetIcon(this, IconType, CallerCollection, CallerForm, CallerFrame);
		}

		public virtual string GetTooltip()
		{
			return GetTooltip(0, null, 0, 0);
		}

		public virtual string GetTooltip(int TipType)
		{
			return GetTooltip(TipType, null, 0, 0);
		}

		public virtual  string GetTooltip( int TipType, IDCollection CallerCollection, int CallerForm, int CallerFrame)
		{
			return MDOInit.GetTooltip(this, TipType, CallerCollection, CallerForm, CallerFrame);
		}

		public virtual bool MayHaveChildren()
		{
			return MDOInit.MayHaveChildren(this);
		}

		public virtual IDVariant DocID()
		{
			return MDOInit.GetDocID(this);
		}

		/// <summary>
		/// Asks the metadata directly by property name, unlike GetPropertyIndex, which goes through
		/// MDOInit with match flags.
		/// </summary>
		public virtual int GetPropIndex( string PropName)
		{
			return GetMD().GetPropIndex(PropName);
		}

		public virtual bool Deleted()
		{
			return IsDeleted;
		}

		/// <summary>
		/// Deleted reports only this object's own flag. DocIsDeleted leaves the decision to
		/// MDOInit.
		/// </summary>
		public virtual bool DocIsDeleted()
		{
			return MDOInit.DocIsDeleted(this);
		}

		public virtual bool Updated()
		{
			return IsUpdated;
		}

		public virtual bool Inserted()
		{
			return IsInserted;
		}

		public virtual bool Selected()
		{
			return IsSelected;
		}

		public virtual bool Loaded()
		{
			return iLoaded;
		}

		public virtual bool Hidden()
		{
			return iHidden;
		}
		
		public virtual bool Valid()
		{
			return IsValid;
		}

		public virtual bool FreezeEvents()
		{
			// Events count as frozen if either the flag is set or the StopEvents counter is
			// positive, so StopEvents suppresses hooks even after set_FreezeEvents(false).
			return iFreezeEvents || iStopEvents > 0;
		}

		public virtual void set_FreezeEvents(bool b)
		{
			iFreezeEvents = b;
		}

		public virtual void StopEvents()
		{
			iStopEvents++;
		}

		public virtual void StartEvents()
		{
			// There is no floor on the counter. An extra StartEvents takes it below zero, after
			// which one more StopEvents is needed before events freeze again.
			iStopEvents--;
		}

		public virtual void SetUIModified()
		{
			// segnala il documento come modificato
			// utile per forzare il RefreshUI anche se un imperscrutabile codice utente
			// usa dei Set IDClass.PROP nei quali il nuovo valore e' uguale al vecchio
			iUpdCount++;
			// The base RefreshUI is empty, so only subclasses that are bound to a UI and override
			// it react here.
			if( UIBound() )
				RefreshUI();
		}

		// event functions overridable on instances
		// don't use the simple types here for outbound parameters
		public virtual void OnChangingProperty(IDVariant PropIdx, IDVariant Cancel)
		{
		}

		public virtual void OnInserting()
		{
		}

		public virtual void OnDeleting()
		{
		}

		public virtual void OnUpdating()
		{
		}

		public virtual void OnSelecting()
		{
		}

		public virtual void OnAddChild(IDCollection pColl, IDDocument NewChild)
		{
		}

		public virtual void OnRemoveChild(IDCollection pColl, IDDocument RemovedChild)
		{
		}

		public virtual void SetOriginal()
		{
			// Default overloads in this class pass 9999 as ChildLevel, except LoadCollectionBE and
			// LoadCollectionRS, which pass 0.
			SetOriginal(9999);
		}

		public virtual  void SetOriginal(int ChildLevel)
		{
			MDOInit.SetOriginal(this, ChildLevel);
		}

		public virtual void RefreshUI()
		{
		}

		public Hashtable GetLookupCache()
		{
			if (GetMainFrm() == null)
				return null;
			// The cache key is the full type name plus "|" plus the metadata DBCode. For example
			// "a.b.Order|ORD", or "a.b.Order|" when DBCode is null. Each key gets its own inner
			// Hashtable, created on first use and shared through the main frame.
			string DOClass = GetType().FullName + "|" + (GetMD().DBCode == null ? "" : GetMD().DBCode);
			// The cast assumes the main frame is a com.obrivia.ids.WebEntryPoint. Any other
			// non-null entry point type throws here.
			Hashtable ResCache = ((com.obrivia.ids.WebEntryPoint) GetMainFrm()).LookupCache;
			if (!ResCache.ContainsKey(DOClass))
				ResCache[DOClass] = new Hashtable();
			return (Hashtable) ResCache[DOClass];
		}

		public virtual ArrayList GetModifiedList()
		{
			return null;
		}

		public virtual Hashtable GetSchemaCache()
		{
			return null;
		}

		public virtual void RestoreOriginal()
		{
			RestoreOriginal(9999);
		}

		public virtual void  RestoreOriginal(int ChildLevel)
		{
			MDOInit.RestoreOriginal(this, ChildLevel);
		}

		public virtual void Clear()
		{
			MDOInit.Clear(this);
		}

		// esegue l'impostazione dei dei valori di default
		// segue la Init e va implementato nelle sottoclassi prima del super.InitDefault()
		public virtual void InitDefaults()
		{
		}

		/// <summary>
		/// InitDefaults runs before MDOInit.Init, so subclass defaults are already in place when
		/// the metadata-driven initialisation runs.
		/// </summary>
		public virtual void Init()
		{
			InitDefaults();
			MDOInit.Init(this);
		}

		/// <summary>
		/// Acts only on a real change of the flag. When events are active it first tries to take
		/// the lock and returns silently, leaving the flag unchanged, if the lock fails. When
		/// events are frozen it does not try to take the lock.
		/// </summary>
		public virtual void set_Deleted(bool b)
		{
			if (IsDeleted != b)
			{
				if ( ! FreezeEvents() )
				{
					// prova a prendere il lock se non lo possiede gia`
					if (!GetLock())
						return;
				}
				SetUIModified();
				// Visibility in the parent collection is sampled before and after the flag flips,
				// so the collection's count stays in step without being recounted.
				bool flVis0 = ParentCollection() != null ? ParentCollection().DocVisible (this) : false;
				IsDeleted = b;
				bool flVis1 = ParentCollection() != null ? ParentCollection().DocVisible (this) : false;
				if (ParentCollection() != null)
				{
					// Visible to hidden gives ChangeCount(-1), and hidden to visible gives
					// ChangeCount(1). If visibility does not change, the count is left alone, as
					// when a document stays visible through the flip.
					if (flVis0 && ! flVis1)
						ParentCollection().ChangeCount (-1);
					if (! flVis0)
						if (flVis1)
							ParentCollection().ChangeCount (1);
				}
				// The hook fires after the flag has changed, and MarkAsChanged runs last so that
				// parents learn of the change after OnDeleting.
				if( ! FreezeEvents() )
					OnDeleting();
				MarkAsChanged();
			}
		}

		/// <summary>
		/// Unlike set_Deleted, this takes no lock and leaves the parent collection's count
		/// untouched.
		/// </summary>
		public virtual void set_Inserted(bool b)
		{
			if (IsInserted != b)
			{
				IsInserted = b;
				SetUIModified();
				if( ! FreezeEvents() )
					OnInserting();
				MarkAsChanged();
			}
		}

		/// <summary>
		/// ChangingProperty and ChangingParent call this to mark the document dirty. A repeated set
		/// to the same value does nothing, including firing no hook.
		/// </summary>
		public virtual void  set_Updated(bool b)
		{
			if (IsUpdated != b)
			{
				IsUpdated = b;
				SetUIModified();
				if( ! FreezeEvents() )
					OnUpdating();
				MarkAsChanged();
			}
		}

		/// <summary>
		/// Selection calls no MarkAsChanged, so selecting a document neither queues it nor notifies
		/// its parents.
		/// </summary>
		public virtual void set_Selected(bool b)
		{
			if (IsSelected != b)
			{
				SetUIModified();
				IsSelected = b;
				if( ! FreezeEvents() )
					OnSelecting();
			}
		}

		/// <summary>
		/// Returns true when the edit is accepted. With events active, OnChangingProperty may set
		/// Cancel, and an uncancelled edit still needs the lock, otherwise it is cancelled. With
		/// events frozen, there is no hook and no lock attempt. An accepted edit marks the document
		/// updated, records the index during a transaction, and tells the parent collection.
		/// </summary>
		protected internal virtual bool ChangingProperty(int PropIdx)
		{
			IDVariant Cancel = new IDVariant();		// false

			// only fire event if it's not fired by DTOB
			// don't if enabled by preview mode
			if( ! FreezeEvents() )
			{
				// The index is passed as an IDVariant and Cancel is passed by reference, so the
				// hook can veto the edit by setting Cancel.
				OnChangingProperty(new IDVariant(PropIdx), Cancel);
				// bug 107 di oleauto: se si cancellano parecchi figli, i lockTimer possono scadere fra una prova e l'altra
				// e non essere piu` acquisibili; questo causa il mancato funzionamento della delete; usciamo da qui con
				// con cancel==true solo se non abbiamo preso l'autolock
				if( Cancel.isFalse() && !GetLock() )
					Cancel.set(IDVariant.TRUE);
			}
			// Whichever branch runs below, an accepted edit raises iUpdCount exactly once:
			// set_Updated calls SetUIModified when the flag flips, and the else branch covers
			// documents that are already updated.
			if( Cancel.isFalse() )
			{
				// they can call this even on a non-Update()d document.
				if( ! Updated() )
					set_Updated(true);		// also modifies update count
				else SetUIModified();
				// ChgProp.Contains compares boxed ints by value, so each index is stored once
				// however many times it is edited.
				if (iInTrans)
				{
					if (ChgProp == null)
						ChgProp = new ArrayList();
					if (!ChgProp.Contains(PropIdx))
						ChgProp.Add(PropIdx);
				}
				if (iParentCollection != null)
					iParentCollection.ChangeDoc(this, PropIdx);
				return true;
			}
			return false;
		}

		public virtual void set_Valid(bool b)
		{
			IsValid = b;
		}

		public virtual void set_Loaded(bool b)
		{
			iLoaded = b;
		}

		/// <summary>
		/// Only a real change of the flag does anything.
		/// </summary>
		public virtual void set_Hidden(bool b)
		{
			if (iHidden != b)
			{
				// Samples DocVisible(this, true) and DocVisible(this) both before and after the
				// flip. If DocVisible(this) changes, the count is adjusted by one and the flag is
				// recorded. Otherwise a change in the DocVisible(this, true) result alone makes
				// the collection call UISetModified. Example: flVis1 true and flVis2 false gives
				// ChangeCount(-1) and skips UISetModified.
				bool flForced = false;		// check visibility change in both states (original/flag)
				bool flVis0 = ParentCollection() != null ? ParentCollection().DocVisible (this, true) : false;
				bool flVis1 = ParentCollection() != null ? ParentCollection().DocVisible (this) : false;
				iHidden = b;
				bool flVis2 = ParentCollection() != null ? ParentCollection().DocVisible (this) : false;
				bool flVis3 = ParentCollection() != null ? ParentCollection().DocVisible (this, true) : false;
				if (ParentCollection() != null)
				{
					if (flVis1 && ! flVis2)						// doesn't matter if original condition was true
					{
						ParentCollection().ChangeCount (-1);	// forced because Count is excluding this
						flForced = true;						// no updateTree necessary
					}
					if (! flVis1)
						if (flVis2)
						{
							ParentCollection().ChangeCount (1);	// forced because Count is excluding this
							flForced = true;					// no updateTree necessary
						}
					if (!flForced && flVis0 != flVis3)
						ParentCollection().UISetModified();
				}
			}
		}

		public virtual void LoadChildren(IDCollection coll)
		{
			// ChildrenType defaults to "", meaning no type filter is passed.
			LoadChildren(coll, "", 9999);
		}

		public virtual void LoadChildren(IDCollection coll, string ChildrenType)
		{
			LoadChildren(coll, ChildrenType, 9999);
		}

		public virtual void LoadChildren(IDCollection coll, string ChildrenType, int ChildLevel)
		{
			MDOInit.LoadChildren(this, coll, ChildrenType, ChildLevel);
		}

		public virtual void  SetLoaded(int ChildLevel, bool flStatus)
		{
			MDOInit.SetLoaded(this, ChildLevel, flStatus);
		}

		public virtual void SetInserted(int ChildLevel, bool flStatus)
		{
			MDOInit.SetInserted(this, ChildLevel, flStatus);
		}

		/// <summary>
		/// The flag is set before OnBeginTrans runs, so the hook already sees InTrans() true. A
		/// second BeginTrans does not nest: the first EndTrans ends the transaction.
		/// </summary>
		public virtual void BeginTrans()
		{
			iInTrans = true;
			OnBeginTrans();
		}

		/// <summary>
		/// Clears the flag first, then removes any acknowledged error on each property edited in
		/// the transaction. It runs OnEndTrans next and calls MarkAsChanged only if something was
		/// edited.
		/// </summary>
		public virtual void EndTrans()
		{
			iInTrans = false;
			if( ChgProp != null )
				foreach( int PropIdx in ChgProp )
				{
					DOError Err = GetPropDOError(PropIdx);
					if( Err != null && Err.Ack )
						PropErrors.Remove(Err.PropIdx);
				}
			// ChgProp is cleared only after OnEndTrans, so the hook can still call WasModified to
			// see which properties changed.
			OnEndTrans();
			if (ChgProp != null)
				MarkAsChanged();
			ChgProp = null;
		}

		/// <summary>
		/// Meaningful only during a transaction or inside OnEndTrans. Everywhere else ChgProp is
		/// null and the result is false.
		/// </summary>
		public virtual bool WasModified(int PropIdx)
		{
			return ChgProp != null && ChgProp.Contains(PropIdx);
		}

		public virtual void OnBeginTrans()
		{
		}

		public virtual void OnEndTrans()
		{
		}

		public virtual bool InTrans()
		{
			return iInTrans;
		}

		/// <summary>
		/// Indexes are 1-based: Idx 0 makes aVars[-1] throw. A never-set slot yields a new empty
		/// IDVariant rather than null.
		/// </summary>
		public virtual  IDVariant GetPropByIndex(int Idx)
		{
			if( aVars[Idx - 1] == null )
				return new IDVariant();
			return new IDVariant(aVars[Idx - 1]);
		}

		/// <summary>
		/// Falls back to the current value when no original was recorded, so an unedited property
		/// reports its current value as its original.
		/// </summary>
		public virtual IDVariant GetPropOrigValue(int Idx)
		{
			if( oVars == null || oVars[Idx - 1] == null )
				return GetPropByIndex(Idx);
			return new IDVariant(oVars[Idx - 1]);
		}

		/// <summary>
		/// This base version stores nothing. It only logs a "not found" message when a DTT engine
		/// exists, so subclasses that keep properties override it.
		/// </summary>
		public virtual void SetPropByIndex(int Idx, IDVariant NewValue)
		{
			if (GetDTTObj() != null)
				GetDTTObj().AddMsg(2, "", 200, "IDDocument.SetPropByIndex", GetName(1) + ": Property " + Idx + " not found");
		}

		/// <summary>
		/// Writes the slot directly: there is no event, lock, original-value tracking or UI update.
		/// Compare ChangePropDirect, which provides all of these.
		/// </summary>
		public virtual void SetPropDirect(int Idx, IDVariant NewValue)
		{
			aVars[Idx - 1] = new IDVariant(NewValue);
		}

		public virtual IDVariant GetPropDirect(int Idx)
		{
			// Unlike GetPropByIndex, this does not substitute an empty value for a null slot. It
			// passes the slot straight to the IDVariant constructor.
			return new IDVariant(aVars[Idx - 1]);
		}

		public virtual void SetPropOrigValue(int Idx, IDVariant NewValue)
		{
			// aVars must already exist, because the original array is sized from it.
			if (oVars == null)
				oVars = new IDVariant[aVars.Length];
			oVars[Idx - 1] = new IDVariant(NewValue);
		}

		public virtual IDCollection GetCollByIndex(int Idx)
		{
			// This base version only logs and returns null. GetFailedDoc and getDebugInfo call it
			// for each collection index from 1 up to the metadata's collection count.
			if (GetDTTObj() != null)
				GetDTTObj().AddMsg(2, "", 200, "IDDocument.GetCollByIndex", GetName(1) + ": Collection " + Idx + " not found");
			return null;
		}

		public virtual void LoadFromDB()
		{
			LoadFromDB(9999, false);
		}

		public virtual void  LoadFromDB(int ChildLevel)
		{
			LoadFromDB(ChildLevel, false);
		}

		public virtual void  LoadFromDB(int ChildLevel, bool IsLookup)
		{
			MDOInit.LoadFromDB(this, ChildLevel, IsLookup);
		}

		public virtual void  GetMasterQuery(string[] SqlText, IDVariant MasterTableAlias, ArrayList ColAssignment)
		{
		}

		public virtual void GetValueSource(IDVariant SQLStmt, ArrayList ColAssignment, IDCollection coll, IDDocument DummyDoc)
		{
		}

		// classi figlie possono overridare per rendere parametriche le espressioni
		public virtual string GetDBExpr(int PropIdx)
		{
			// Returns an empty string here. Subclasses may return a per-property database
			// expression.
			return "";
		}

		public virtual bool LoadChildrenFromDB (int ChildLevel)
		{
			return MDOInit.LoadChildrenFromDB(this, ChildLevel);
		}

		public virtual void LoadCollectionFromDB(int ChildLevel, int idx)
		{
			MDOInit.LoadCollectionFromDB(this, ChildLevel, idx);
		}

		public virtual void LoadCollectionDirect(IDCollection c)
		{
			LoadCollectionDirect(c, 9999);
		}

		public virtual void LoadCollectionDirect(IDCollection c, int ChildLevel)
		{
			LoadCollectionDirect(c, ChildLevel, false);
		}

		public virtual void LoadCollectionDirect(IDCollection c, int ChildLevel, bool CheckTransient)
		{
			MDOInit.LoadCollectionDirect(this, c, ChildLevel, CheckTransient);
		}

		public virtual int LoadCollectionBE(IDCollection Coll)
		{
			// This chain defaults to UseQBE false, ChildLevel 0, a null where clause and no
			// pre-count.
			return LoadCollectionBE(Coll, false, 0, null, false);
		}

		public virtual int LoadCollectionBE(IDCollection Coll, bool UseQBE)
		{
			return LoadCollectionBE(Coll, UseQBE, 0, null, false);
		}

		public virtual int LoadCollectionBE(IDCollection Coll, bool UseQBE, int ChildLevel)
		{
			return LoadCollectionBE(Coll, UseQBE, ChildLevel, null, false);
		}

		public virtual int LoadCollectionBE(IDCollection Coll, bool UseQBE, int ChildLevel, string WC)
		{
			return LoadCollectionBE(Coll, UseQBE, ChildLevel, WC, false);
		}

		public virtual int LoadCollectionBE(IDCollection Coll, bool UseQBE, int ChildLevel, string WC, bool PreCount)
		{
			return MDOInit.LoadCollectionBE(this, Coll, UseQBE, ChildLevel, WC, PreCount);
		}

		public virtual void  GetQBEClauses(IDCollection Coll, bool UseQBE, IDVariant WC, IDVariant OC, IDVariant AL)
		{
			MDOInit.GetQBEClauses(this, Coll, UseQBE, WC, OC, AL);
		}

		/// <summary>
		/// Round-trips through XML: parses the input into a fresh collection, loads it by example,
		/// and serializes the result back at the same ChildLevel. The integer result of the inner
		/// call is discarded.
		/// </summary>
		public virtual string LoadCollectionBE(string XMLColl, bool UseQBE, int ChildLevel, string WC)
		{
			IDCollection ResCol = new IDCollection();
			this.LoadCollectionFromXML(ResCol, XMLColl, false);
			this.LoadCollectionBE (ResCol, UseQBE, ChildLevel, WC);
			return SaveCollectionToXML(ResCol, false, "", ChildLevel);
		}

		public virtual void  LoadCollectionRS(IDCollection Coll, IDCachedRowSet RS)
		{
			// ChildLevel defaults to 0 here, not 9999.
			LoadCollectionRS(Coll, RS, 0);
		}

		public virtual void  LoadCollectionRS(IDCollection Coll, IDCachedRowSet RS, int ChildLevel)
		{
			MDOInit.LoadCollectionRS(this, Coll, RS, ChildLevel);
		}

		public virtual IDDocument GetLinkedDocument(bool flCache, string Doc1)
		{
			// Unused document names are passed as null, up to five linked documents.
			return GetLinkedDocument(flCache, Doc1, null, null, null, null);
		}

		public virtual IDDocument GetLinkedDocument(bool flCache, string Doc1, string Doc2)
		{
			return GetLinkedDocument(flCache, Doc1, Doc2, null, null, null);
		}

		public virtual IDDocument GetLinkedDocument(bool flCache, string Doc1, string Doc2, string Doc3)
		{
			return GetLinkedDocument(flCache, Doc1, Doc2, Doc3, null, null);
		}

		public virtual IDDocument GetLinkedDocument(bool flCache, string Doc1, string Doc2, string Doc3, string Doc4)
		{
			return GetLinkedDocument(flCache, Doc1, Doc2, Doc3, Doc4, null);
		}

		public virtual  IDDocument GetLinkedDocument(bool flCache, string Doc1, string Doc2, string Doc3, string Doc4, string Doc5)
		{
			return MDOInit.GetLinkedDocument(this, flCache, Doc1, Doc2, Doc3, Doc4, Doc5);
		}

		public virtual bool IsModified()
		{
			return IsModified(9999);
		}

		public virtual bool IsModified(int ChildLevel)
		{
			return MDOInit.IsModified(this, ChildLevel);
		}

		public virtual bool Validate()
		{
			// Reason defaults to 0 and Master to false.
			return Validate(0, 9999, false);
		}

		public virtual bool Validate(int Reason)
		{
			return Validate(Reason, 9999, false);
		}

		public virtual bool Validate(int Reason, int ChildLevel)
		{
			return Validate(Reason, ChildLevel, false);
		}

		public virtual bool Validate(int Reason, int ChildLevel, bool Master)
		{
			return MDOInit.Validate(this, Reason, ChildLevel, Master);
		}

		public virtual void InternalValidate(int Reason, IDVariant bError)
		{
			// evidenzia i campi inconsistenti
			// E' invocato da validate e imposta bError a true se riceve errori

			MDOInit.InternalValidate(this, Reason, bError);
		}

		public virtual IDDocument Duplicate()
		{
			return Duplicate(9999);
		}

		public virtual IDDocument Duplicate(int ChildLevel)
		{
			return Duplicate(ChildLevel, null);
		}

		public virtual IDDocument Duplicate(int ChildLevel, IDCollection ParentColl)
		{
			return Duplicate(ChildLevel, ParentColl, false);
		}

		public virtual  IDDocument Duplicate(int ChildLevel, IDCollection ParentColl, bool flAddCopy)
		{
			// The fourth argument to MDOInit.Duplicate is always true. The caller controls only
			// the depth, the target collection and flAddCopy.
			return MDOInit.Duplicate(this, ChildLevel, ParentColl, true, flAddCopy);
		}

		public virtual void OnDuplicate(IDDocument SrcDoc)
		{
		}

		public virtual bool SaveToDB()
		{
			// Revalidate defaults to true, so a plain SaveToDB validates again before saving.
			return SaveToDB(9999, true);
		}

		public virtual bool SaveToDB(int ChildLevel)
		{
			return SaveToDB(ChildLevel, true);
		}

		public virtual bool SaveToDB(int ChildLevel, bool Revalidate)
		{
			return MDOInit.SaveToDB(this, ChildLevel, Revalidate);
		}
		
		public virtual string SaveToXML()
		{
			// Defaults are SaveToFile true, an empty file name, Format 0, CrossLanguage false and
			// SaveNulls false. The final overload also passes two nulls and a false to MDOInit.
			return SaveToXML(true, "", 9999);
		}

		public virtual string SaveToXML(bool SaveToFile)
		{
			return SaveToXML(SaveToFile, "", 9999);
		}

		public virtual string SaveToXML(bool SaveToFile, string FileName)
		{
			return SaveToXML(SaveToFile, FileName, 9999);
		}

		public virtual string SaveToXML(bool SaveToFile, string FileName, int ChildLevel)
		{
			return SaveToXML(SaveToFile, FileName, ChildLevel, 0);
		}

		public virtual string SaveToXML(bool SaveToFile, string FileName, int ChildLevel, int Format)
		{
			return SaveToXML(SaveToFile, FileName, ChildLevel, Format, false);
		}

		public virtual string SaveToXML(bool SaveToFile, string FileName, int ChildLevel, int Format, bool CrossLanguage)
		{
			return SaveToXML(SaveToFile, FileName, ChildLevel, Format, CrossLanguage, false);
		}

		public virtual string SaveToXML(bool SaveToFile, string FileName, int ChildLevel, int Format, bool CrossLanguage, bool SaveNulls)
		{
			return MDOInit.SaveToXML(this, SaveToFile, FileName, ChildLevel, null, null, false, Format, CrossLanguage, SaveNulls);
		}

		public virtual string SaveCollectionToXML (IDCollection Coll, bool SaveToFile, string FileName, int ChildLevel)
		{
			return MDOInit.SaveCollectionToXML(this, Coll, SaveToFile, FileName, ChildLevel);
		}

		public virtual bool LoadFromXML(string FileOrXml)
		{
			// The one-argument form passes LoadFromFile true.
			return LoadFromXML(FileOrXml, true);
		}

		public virtual bool LoadFromXML(string FileOrXml, bool LoadFromFile)
		{
			return LoadFromXML(FileOrXml, LoadFromFile, 0);
		}
		
		public virtual bool LoadFromXML(string FileOrXml, bool LoadFromFile, int Format)
		{
			return LoadFromXML(FileOrXml, LoadFromFile, Format, false);
		}
		
		public virtual  bool LoadFromXML(string FileOrXml, bool LoadFromFile, int Format, bool CrossLanguage)
		{
			return MDOInit.LoadFromXML(this, FileOrXml, LoadFromFile, Format, CrossLanguage);
		}

		public virtual  bool LoadCollectionFromXML(IDCollection Coll, string FileOrXml, bool LoadFromFile)
		{
			// Passes the main frame rather than this document, so the collection's contents are
			// resolved without this instance.
			return MDOInit.LoadCollectionFromXML(GetMainFrm(), Coll, FileOrXml, LoadFromFile);
		}

		public virtual void ReconnectChildren(int ChildLevel)
		{
			MDOInit.ReconnectFK(this, ChildLevel);
		}

		public override string ToString()
		{
			return MDOInit.ToString(this);
		}

		public virtual string TypeName()
		{
			// Requires GetMD() to be non-null. GetDNA and getDebugInfo use this value as the type
			// label.
			return GetMD().ObjTag;
		}

		/// <summary>
		/// Always reports IDDocument itself, never the runtime subclass, because it is static and
		/// uses typeof.
		/// </summary>
		public static string GetClassName(bool FullName)
		{
			if (!FullName)
				return typeof(IDDocument).Name;
			else
				return typeof(IDDocument).FullName;
		}		

		public virtual int UpdateCount()
		{
			return iUpdCount;
		}

		// Xml Lookup
		public virtual void LoadLookupValues()
		{
			// cacheWhenNotLoaded defaults to false.
			LoadLookupValues(false);
		}

		public virtual void LoadLookupValues(bool cacheWhenNotLoaded)
		{
			MDOInit.LoadLookupValues(this, cacheWhenNotLoaded);
		}

		public virtual void LoadValueSource(IDCachedRowSet RS, ArrayList VisibleColumns)
		{
			MDOInit.LoadValueSource(this, RS, VisibleColumns);
		}
		
		public virtual string LoadValueSource(string VisibleColumns)
		{
			// VisibleColumns is split on '|': "CODE|DESC" becomes the list [CODE, DESC]. An empty
			// string passes a null list instead. The filled row set is returned as XML.
			IDCachedRowSet RS = new IDCachedRowSet();
			ArrayList Vis = null;
			if (VisibleColumns.Length > 0)
			{
				String[] ss = VisibleColumns.Split('|');
				Vis = new ArrayList();
				for (int i = 0;i < ss.Length;i++)
					Vis.Add(ss[i]);
			}
			MDOInit.LoadValueSource(this, RS, Vis);
			return RS.SaveToXML();
		}

		public virtual IDVariant GetAutoLookupCode()
		{
			return MDOInit.GetAutoLookupCode(this);
		}

		public virtual IDVariant GetAutoLookupDescription()
		{
			return MDOInit.GetAutoLookupDescription(this);
		}

		public virtual int GetLKE(IDCachedRowSet RS, IDVariant nullv, ArrayList FixedProp, IDDocument CallerDoc)
		{
			return MDOInit.GetLKE(this, RS, nullv, FixedProp, CallerDoc);
		}

		// legge la lookup di questo documento (outer) e la restituisce in array con RS serializzato, i valori delle proprietà fisse, e
		// il valore di ritorno della getLKE; viene invocata dall'oggetto in modalità VALUESOURCE; FixedPropXML è una stringa in cui una
		// serie di interi rappresenta gli indici delle proprietà che erano state messe come fisse sul documento chiamante durante la getLKE
		public virtual object[] GetLKE(string FixedPropXML)
		{
			// Each index must be followed by a comma: "3,7," gives [3, 7]. If the text does not
			// end in a comma, the last pass finds no comma, IndexOf returns -1, and Substring(0,
			// -1) throws.
			ArrayList FixedPropList = new ArrayList();
			while(FixedPropXML.Length > 0)
			{
				int idx = int.Parse(FixedPropXML.Substring(0, FixedPropXML.IndexOf(",")));
				FixedPropList.Add(idx);
				FixedPropXML = FixedPropXML.Substring(FixedPropXML.IndexOf(",") + 1);
			}
			IDCachedRowSet RS = new IDCachedRowSet();
			IDVariant nullv = new IDVariant();
			int callerange = MDOInit.GetLKE(this, RS, nullv, FixedPropList, null);
			string xmlRs = RS.SaveToXML();
			// The array holds, in order, the int result, nullv in SOAP form, and the row set as
			// XML. No caller document is passed on this path.
			object[] ans = {callerange, nullv.GetSOAPobj(), xmlRs};
			return ans;
		}

		public virtual void CopyFrom(IDDocument Src)
		{
			CopyFrom(Src, 9999);
		}

		public virtual void CopyFrom(IDDocument Src, int ChildLevel)
		{
			MDOInit.CopyFrom(this, Src, ChildLevel);
		}

		public virtual IDDocument GetCopy()
		{
			return MDOInit.GetCopy(this);
		}

		public virtual IDVariant Serialize(bool ToRemote)
		{
			// ToRemote selects the remote form of serialization, and ChildLevel defaults to 9999.
			return Serialize(ToRemote, 9999);
		}

		public virtual IDVariant Serialize(bool ToRemote, int ChildLevel)
		{
			return MDOInit.SerializeDocument(this, ToRemote, ChildLevel);
		}

		public virtual  void Deserialize(IDVariant Src, bool FromRemote)
		{
			MDOInit.DeserializeDocument(this, Src, FromRemote);
		}

		public virtual  void ClearErrors()
		{
			ClearErrors(false);
		}

		/// <summary>
		/// Document errors are always dropped. Without SaveAck, all property errors go too. With
		/// SaveAck, only acknowledged entries survive, reset to type 0, empty text and not shown,
		/// so HasErrors ignores them.
		/// </summary>
		public virtual  void ClearErrors(bool SaveAck)
		{
			DocErrors = null;
			if( ! SaveAck || PropErrors == null )
			{
				PropErrors = null;
				return;
			}
			// A new table is built rather than removing entries in place, because a Hashtable
			// cannot be changed while its Values are being enumerated.
			Hashtable NewPropErrors = new Hashtable();
			System.Collections.IEnumerator iter = PropErrors.Values.GetEnumerator();
			while( iter.MoveNext() )
			{
				DOError Err = (DOError) iter.Current;
				if ( Err.Ack )
				{
					NewPropErrors[Err.PropIdx] = Err;
					Err.ErrType = 0;
					Err.Text = "";
					Err.Shown = false;	
				}
			}
			PropErrors = NewPropErrors;
		}

		public virtual bool HasErrors()
		{
			return HasErrors(false);
		}

		/// <summary>
		/// Any document-level error makes the result true at once. For property errors, ERR_ERROR
		/// counts, ERR_WARNACK counts unless acknowledged, and ERR_WARNING counts only with
		/// flWarnings. Example: a single ERR_WARNACK entry with Ack true gives false.
		/// </summary>
		public virtual bool HasErrors(bool flWarnings)
		{
			if( DocErrors != null && DocErrors.Count > 0 )		// errori a livello di documento
				return true;
			if( PropErrors == null  )
				return false;
			// errori e/o warning non acked a livello di property
			System.Collections.IEnumerator iter = PropErrors.Values.GetEnumerator();
			while( iter.MoveNext() )
			{
				DOError Err = (DOError) iter.Current;
				if( Err.ErrType == IDDocument.ERR_ERROR || (Err.ErrType == IDDocument.ERR_WARNACK && ! Err.Ack) || (flWarnings 
                    && Err.ErrType == IDDocument.ERR_WARNING) ) 
					return true;
			}
			return false;
		}

		public virtual string GetPropError(int PropIdx)
		{
			// Returns null both when no entry exists and when the errors table is null.
			DOError Err = GetPropDOError(PropIdx);
			if(Err == null)
				return null;
			return Err.Text;
		}

		public virtual DOError GetPropDOError(int PropIdx)
		{
			if (PropErrors == null)
				return null;
            return (DOError) PropErrors[PropIdx];
		}

		public virtual void GetDocErrors(ArrayList c)
		{
			// When DocErrors is null, c is left as it was rather than cleared, so callers should
			// pass an empty list.
			if( c != null && DocErrors != null )
			{
				c.Clear();
				c.AddRange(DocErrors);
			}
		}

		public virtual IDDocument GetFailedDoc()
		{
			// Searches depth-first: this document first, then each collection in index order,
			// returning the first failing document found.
			if( LastFailedCheck != null )
				return this;
			DOMDObj stMD = GetMD();
			for( int iColl = 1; iColl <= stMD.GetNumColl(); iColl++ )
			{
				IDCollection c = GetCollByIndex(iColl);
				IDDocument dRis = c.GetFailedDoc();
				if( dRis != null )
					return dRis;	// bug 262: errore fantasma in transazioni paralleli
			}
			return null;
		}

		public virtual void SetPropError(int PropIdx, string ErrStr)
		{
			SetPropError(PropIdx, ErrStr, IDDocument.ERR_ERROR);
		}

		/// <summary>
		/// A non-empty text creates an entry or updates the existing one in place, keeping its Ack
		/// and Shown values. So a warning re-raised after ClearErrors(true) stays acknowledged. A
		/// null or empty text removes the entry.
		/// </summary>
		public virtual void SetPropError(int PropIdx, string ErrStr, int ErrType)
		{
			if (ErrStr != null && ErrStr.Length > 0)
			{
				if (PropErrors == null)
					PropErrors = new Hashtable();
				DOError Err = GetPropDOError(PropIdx);
				if( Err == null )
				{
					Err = new DOError();
					PropErrors[PropIdx] = Err;
				}
				Err.Text = ErrStr;
				Err.ErrType = ErrType;
				Err.PropIdx = PropIdx;
			}
			else if( PropErrors != null )
				PropErrors.Remove(PropIdx);
		}

		public virtual  void AddDocError(string ErrStr)
		{
			// Null and empty strings are ignored. Duplicate messages are kept.
			if( ErrStr != null && ErrStr.Length > 0 )
			{
				if( DocErrors == null )
					DocErrors = new ArrayList();
				DocErrors.Add(ErrStr);
			}
		}

		public virtual void SetPropErrorAck(int PropIdx, bool ErrAck)
		{
			// Has no effect for a property that has no error entry.
			DOError Err = GetPropDOError(PropIdx);
			if( Err != null )
				Err.Ack = ErrAck;
		}

		public virtual void BeforeLoad(IDVariant Skip)
		{
		}
		
		public void AfterLoad(IDVariant AlreadyLoaded)
		{
			// This form passes a null CollLoaded. It is not virtual, so overriding the
			// two-argument form changes both forms.
			AfterLoad(AlreadyLoaded, null);
		}

		// la prima e' usata per ricaricare un documento (gli AlreadyLoaded sono saltati)
		// la seconda e' usata da LoadChildren per ricaricare una collezione (in CollLoaded c'e' il flag aggiornato, per
		// tutti i documenti caricati di quella collezione anche quando sono skippati nel load
		// (non si puo' usare la stessa perche' il documento chiamante non sa cosa succede dentro LoadChildren)
		public virtual void AfterLoad(IDVariant AlreadyLoaded, IDArray CollLoaded)
		{
		}

		public virtual  void BeforeLoadCollection(IDDocument Parent, IDCollection Coll, IDVariant Skip)
		{
		}

		public virtual void OnValidate(IDVariant Reason, IDVariant bError, IDVariant bSkip)
		{
		}

		// la Phase serve in quanto l'evento BeforeSave puo' partire da 2 punti diversi del flow:
		// Phase=1 evento partito da IDCollection.SaveToDB, usato come esposto da API
		// Phase=2 evento partito da IDDocument.SaveToDB motivi SOAP:
		//         non avrebbero potuto usare lo stesso evento perche' SaveToDB e' overloaded(collezioni hanno solo evento BeforeLoad)
		public virtual void BeforeSave(IDVariant bSkip, IDVariant bCancel, IDVariant Phase)
		{
		}

		public virtual void AfterSave(IDVariant bCancel)
		{
		}

		public virtual void OnSQLQuery(IDVariant SQLQuery, IDVariant QryType, IDVariant AddWC)
		{
		}

		public virtual void AfterSQLQuery(IDVariant SQLQuery, IDVariant QryType, IDCachedRowSet RS, IDVariant Error)
		{
		}

		public virtual void OnSaveXMLProp(IDVariant IntPropName, IDVariant ExtPropName, IDVariant Value, IDVariant UseElem)
		{
		}

		public virtual void OnSaveXMLObj(IDVariant IntObjName, IDVariant ExtObjName)
		{
		}

		public virtual void OnLoadXMLProp(IDVariant IntPropName, IDVariant ExtPropName, IDVariant Value, IDVariant UseElem, IDVariant Cancel)
		{
		}

		public virtual void OnLoadXMLObj(IDVariant IntObjName, IDVariant ExtObjName, IDVariant Cancel)
		{
		}

		public virtual void OnGetName(IDVariant Name, IDVariant NameType, IDCollection CallerCollection, IDVariant CallerForm, IDVariant CallerFrame)
		{
		}

		public virtual void OnGetIcon(IDVariant Icon, IDVariant IconType, IDCollection CallerCollection, IDVariant CallerForm, IDVariant CallerFrame)
		{
		}

		public virtual void OnGetTooltip(IDVariant Tooltip, IDVariant TipType, IDCollection CallerCollection, IDVariant CallerForm, IDVariant CallerFrame)
		{
		}

		public virtual void OnClick()
		{
		}

		public virtual  void OnExpand()
		{
		}

		public virtual  void OnMayHaveChildren(IDVariant HasChildren)
		{
		}

		public virtual void BeforeLookup(IDVariant bSkip, IDVariant bCancel)
		{
		}

		public virtual void AfterLookup()
		{
		}

		public virtual void OnGetValueSource(IDCachedRowSet RS, IDVariant bSkip)
		{
		}

		public virtual void OnGetLKE(IDCachedRowSet RS, IDVariant ntry, IDVariant nullv, IDVariant bSkip, IDVariant bCancel, IDDocument CallerDoc)
		{
		}

		// non si puo' restituire un documento modificato; sarebbe il caller a dover recuperare l'eventuale nuovo documento
		// da srcdoc.getboundclientdoc().getcopy(); se la durata della scrittura crea dei problemi si puo' risolvere usando un replace della collezione
		// srcdoc, da parte del caller, ma senza evidenziare errori non si capirebbe chi deve eseguire l'asynchreplace del documento srcdoc
		public virtual void OnDrop(IDDocument SrcDoc, IDVariant shiftKey, IDVariant altKey, IDVariant controlKey, IDVariant bCancel)
		{
		}

		public virtual void OnInit()
		{
		}

		public virtual void OnClear()
		{
		}

		 public virtual void OnResyncClient(IDCollection Coll, IDVariant ClientDomain, IDVariant TS, IDVariant Skip, IDVariant NumDoc)
		{
		}

		public virtual void OnWebAPI(IDVariant Cancel)
		{
		}

		public virtual void OnWebAPIResponse(IDVariant StatusCode, IDVariant Content, IDVariant MimeType)
		{
		}

		public virtual void EditAttachments()
		{
			MDOInit.EditAttachments(this);
		}

		public virtual bool ShowAttachment(string Code)
		{
			return MDOInit.ShowAttachment(this, Code);
		}
		
		public virtual string GetAttachment(string Code)
		{
			return MDOInit.GetAttachment(this, Code);
		}

		public virtual string SetAttachment(string AttType, string AttFile, string AttCode, string AttDescription)
		{
			return MDOInit.SetAttachment(this, AttType, AttFile, AttCode, AttDescription);
		}

		public virtual string GetComment(string Code, string Lang, string ComType)
		{
			return MDOInit.GetComment(this, Code, Lang, ComType);
		}

		public virtual string SetComment(string ComType, string ComLang, string ComText, string ComCode)
		{
			return MDOInit.SetComment(this, ComType, ComLang, ComText, ComCode);
		}

		public virtual DOMDProp GetNamedPropertyDefinition(string NamedProp)
		{
			// Creates an empty definition for the hook to fill. With the base hook, which does
			// nothing, the caller gets that empty DOMDProp back.
			DOMDProp ris = new DOMDProp();
			OnGetNamedPropertyDefinition(new IDVariant(NamedProp), ris);
			return ris;
		}

		public virtual IDVariant GetNamedPropertyValue(string NamedProp)
		{
			// Returns an empty IDVariant unless OnGetNamedPropertyValue fills it.
			IDVariant ris = new IDVariant();
			OnGetNamedPropertyValue(new IDVariant(NamedProp), ris);
			return ris;
		}

		public virtual void SetNamedPropertyValue(string NamedProp, IDVariant NewValue)
		{
			OnSetNamedPropertyValue(new IDVariant(NamedProp), NewValue);
		}

		// indica in che modo il DO restituisce il valore degli zoom properties
		public virtual void OnGetNamedPropertyDefinition(IDVariant NamedProp, DOMDProp mdp)
		{
		}

		public virtual void OnGetNamedPropertyValue(IDVariant NamedProp, IDVariant ris)
		{
		}

		public virtual void OnSetNamedPropertyValue(IDVariant NamedProp, IDVariant NewValue)
		{
		}

		public virtual  bool GetLock()
		{
			// The defaults are ParentLevel 9999, an empty UserInfo and an empty LockInfo variant.
			return GetLock(9999, "", new IDVariant());
		}

		public virtual bool GetLock(int ParentLevel)
		{
			return GetLock(ParentLevel, "", new IDVariant());
		}

		// la LockInfo e' una stringa libera salvata insieme al lock; serve tipicamente per debug
		public virtual bool GetLock(int ParentLevel, string UserInfo)
		{
			return GetLock(ParentLevel, UserInfo, new IDVariant());
		}

		public virtual bool GetLock(int ParentLevel, string UserInfo, string LockInfo) {
			// The string is wrapped in an IDVariant so that the call goes to the IDVariant
			// overload.
			return GetLock(ParentLevel, UserInfo, new IDVariant(LockInfo));
		}

		// se UserInfo e' null memorizza in DB MainFrm.GetCurrentUser(), che potrebbe essere anch'esso null
		// se LockInfo e' null recupera eventuali informazioni salvate
		// il parametro avrebbe dovuto essere di tipo string, ma per retrocompatibilita' e' stato reso obbligatorio, creando confusione
		// con il metodo overloaded con lo stesso numero di parametri
		// Il metodo scrive sempre nei campi _CYRIA, _CYRID della tabella master e di tutti i child ancora staccati
		// che avevano la property _CYRIA a null; aggiorna anche l'eventuale timestamp internamente gestito con il DTYPK
		public virtual bool GetLock(int ParentLevel, string UserInfo, IDVariant LockInfo)
		{
			// Any exception becomes a logged false. So set_Deleted and ChangingProperty see a
			// failed lock instead of an exception.
			try
			{
				return MDOInit.GetLock(this, ParentLevel, UserInfo, LockInfo);
			}
			catch(Exception e)
			{
				if (GetDTTObj() != null)
					GetDTTObj().AddException("", "IDDocument.GetLock", GetName(1) + ": Exception while getting lock", e);
				return false;
			}
		}

		public virtual bool ReleaseLock()
		{
			return ReleaseLock(9999);
		}

		public virtual  bool ReleaseLock(int ParentLevel)
		{
			// As with GetLock, exceptions are logged and turned into false.
			try
			{
				return MDOInit.ReleaseLock(this, ParentLevel);
			}
			catch(Exception e)
			{
				if( GetDTTObj() != null )
					GetDTTObj().AddException("", "IDDocument.ReleaseLock", GetName(1) + ": Exception while releasing lock", e);
				return false;
			}
		}

		public virtual bool Locked()
		{
			// Reads only the flag set through set_Locked. The finalizer checks it to decide
			// whether to queue a pending lock.
			return IsLocked;
		}

		public virtual  void set_Locked(bool nv)
		{
			IsLocked = nv;
		}
		
		public void SetTag(IDVariant tag, IDVariant valore)
		{
			if (TagMap == null)
				TagMap = new Hashtable();
			// The key is the tag's string value, so tags whose values print the same share an
			// entry. A later set overwrites the earlier one.
			TagMap[tag.stringValue()] = valore;
		}

		public IDVariant GetTag(IDVariant tag)
		{
			// The instance map is checked first, then the metadata chain through BaseMD. A null
			// stored in the instance map falls through to the metadata.
			if (TagMap != null)
			{
				IDVariant Val = (IDVariant) TagMap[tag.stringValue()];
				if (Val != null)
					return Val;
			}
			for (DOMDObj MD = GetMD(); MD != null; MD = MD.BaseMD)
			{
				IDVariant v = MD.GetTag(tag);
				if (v != null)
					return v;
			}
			return null;
		}


		// un tag puo' contentere un oggetto qualsiasi (necessario per legare ad es il RoDoc del servizio di RO)
		// non puo' essere serializzato in C#
		public void SetObjTag(IDVariant tag, object valore)
		{
			if (TagMap == null)
				TagMap = new Hashtable();
			TagMap[tag.stringValue()] = valore;
		}

		public object GetObjTag(IDVariant tag)
		{
			// Reads only the instance map, with no fallback to metadata tags.
			if (TagMap != null)
				return TagMap[tag.stringValue()];
			return null;
		}

		// 0 = solo chiavi e campi descrittivi, 1 = tutti i campi + object properties + collezioni,
		// altri valori = tutti i campi
		// extra è un parametro libero
		public string getDebugInfo(int detailLevel, string extra)
		{
			// At detail 0, only key properties and properties with DescribeRow are listed. Detail
			// 1 also lists IDVariant-typed and document-typed public fields found by reflection,
			// plus collections and document errors. Any exception along the way makes the whole
			// result an empty string.
			StringBuilder out1 = new StringBuilder();
			try
			{
				out1.Append("<iddocument type=\"" + TypeName() + "\" deleted=\"" + IsDeleted + "\" updated=\"" + IsUpdated + "\"");
				out1.Append(" inserted=\"" + IsInserted + "\" selected=\"" + IsSelected + "\" locked=\"" + IsLocked + "\"");
				out1.Append(" loaded=\"" + iLoaded + "\" hidden=\"" + iHidden + "\" name=\"" + extra + "\" >");
				DOMDObj MD = GetMD();
				if (MD != null)
				{
					for (int i = 1; i <= MD.GetNumProp(); i++)
					{
						DOMDProp p = MD.GetProp(i);
						if (p != null)
							if (detailLevel != 0 || p.PK || p.DescribeRow)
								out1.Append(getPropDebugInfo(i, 0));
					}
					if (detailLevel == 1)
					{
						// Walks from the runtime type up toward IDDocument and stops there, so
						// IDDocument's own fields are not listed as properties.
						for (Type ctype = GetType(); ctype != null && ctype.FullName != "com.obrivia.doc.IDDocument"; ctype = ctype.BaseType)
						{
							System.Reflection.FieldInfo[] fi =  ctype.GetFields();
							for (int i = 0; i < fi.Length; i++)
							{
								System.Type ft = fi[i].FieldType;
								String fn = ft.FullName;
								if (!ft.IsArray && fn == "com.obrivia.IDVariant")
								{
									out1.Append("<property name=\"" + fi[i].Name + "\">");
									IDVariant val = (IDVariant) fi[i].GetValue(this);
									if (val != null)
										out1.Append(val.getDebugInfo(0, ""));
									out1.Append("</property>");
								}
								// Walks the field type's base chain: a field of type IDDocument,
								// or of any subclass, is printed by recursing at detail 0, named
								// after the field.
								bool res = false;
								for (; ft != null && !res; ft = ft.BaseType)
								{
									if (ft.FullName == "com.obrivia.doc.IDDocument")
										res = true;
								}
								if (res)
								{
									IDDocument doc = (IDDocument) fi[i].GetValue(this);
									if (doc != null)
										out1.Append(doc.getDebugInfo(0, fi[i].Name));
									else
										out1.Append("<iddocument type=\"null\" name=\"" + fi[i].Name + "\" />");
								}
							}
						}
						// GetCollByIndex may return null, so collections are printed only when
						// present.
						for (int i = 1; i <= MD.GetNumColl(); i++)
						{
							IDCollection c = GetCollByIndex(i);
							if (c != null)
								out1.Append(c.getDebugInfo(0, ""));
						}
						if (DocErrors != null)
						{
							IEnumerator it = DocErrors.GetEnumerator();
							while(it.MoveNext())
							{
								string s = (string) it.Current;
								out1.Append("<error text=\"" + IDVariant.encodeTextForXml(s) + "\" />");
							}
						}
					}
				}
				out1.Append("</iddocument>");
				return out1.ToString();
			}
			catch (Exception) {
				return "";
			}
		}

		public string getPropDebugInfo(int propertyIndex, int detailLevel)
		{
			// The index form passes sendEvent false, and the name form passes true.
			return getPropDebugInfo(propertyIndex, detailLevel, false);
		}

		public string getPropDebugInfo(string propertyName, int detailLevel)
		{
			int propertyIndex = GetPropertyIndex(propertyName);
			return getPropDebugInfo(propertyIndex, detailLevel, true);
		}

		/// <summary>
		/// Emits the property's UI name and name, its error if one exists, the current value tagged
		/// "act", and the original value tagged "org" only when an original was recorded and
		/// differs. An index with no metadata produces a placeholder element.
		/// </summary>
		public string getPropDebugInfo(int propertyIndex, int detailLevel, bool sendEvent)
		{
			StringBuilder out1 = new StringBuilder();
			DOMDObj MD = GetMD();
			if (MD == null)
				return "";
			DOMDProp prop = MD.GetProp(propertyIndex);
			if (prop == null)
			{
				out1.Append("<property name=\"field non trovato\" />");
			}
			else
			{
				out1.Append("<property uiname=\"" + prop.UIName + "\"");
				out1.Append(" name=\"" + prop.Name + "\"");
				out1.Append(" >");
				DOError err = GetPropDOError(propertyIndex);
				if (err != null)
					out1.Append("<error text=\"" + IDVariant.encodeTextForXml(err.Text) + "\" type=\"" + err.ErrType + "\" />");
				if (aVars != null)
				{
					IDVariant iv = GetPropByIndex(propertyIndex);
					if (iv != null)
						out1.Append(iv.getDebugInfo(detailLevel, "act"));
					if (iv != null && oVars != null && oVars[propertyIndex - 1] != null)
					{
						IDVariant orgIV = GetPropOrigValue(propertyIndex);
						if (!orgIV.equals(iv))
							out1.Append(orgIV.getDebugInfo(detailLevel, "org"));
					}
				}
				out1.Append("</property>");
			}
			return out1.ToString();
		}


		// metodo di servizio a disposizione del framework e dei debugger per modificare
		// le proprieta`; Value di tipo stringa deve poter essere castata a iType
		// La funziona estrae un IDVariant, crea un nuovo da stringa con iType, e se lo fissa
		// (cosi` eventuali SetUIModify ecc. partono correttamente)
		public bool setPropDebug(string propertyName, string Value, int iType)
		{
			// GetPropertyIndex returning 0 means the name was not found.
			int propertyIndex = GetPropertyIndex(propertyName);
			if (propertyIndex == 0)
				return false;
			if (aVars != null)
			{
				IDVariant iv = GetPropByIndex(propertyIndex);
				if (iv == null)
					return false;
				// The current value's type wins. iType is used only when the current type is 0. If
				// the text does not convert to that type, the method returns false without
				// changing anything.
				int vtYpe = iv.Type;
				if (vtYpe == 0)
					vtYpe = iType;
				IDVariant newIV = new IDVariant(Value, vtYpe);
				if (newIV.Type != vtYpe)
					return false;
				// flTransient true bypasses the ChangingProperty hook and the lock, but still
				// records the original value and bumps the update count.
				ChangePropDirect(propertyIndex, newIV, true);
				return true;
			}	
			return false;
		}

		public virtual bool Matchs(IDDocument d)
		{
			return Matchs(d, false);
		}

		// flUseQBE abilita la ricerca per stringhe con pattern * e ?
		public virtual bool Matchs(IDDocument d, bool flUseQBE)
		{
			// Compares, by index, only the properties present in both documents' metadata. The
			// arguments' null values, and with QBE their empty strings, are skipped. qbe starts as
			// flUseQBE, so without QBE an argument with all values null matches nothing, while
			// with QBE it matches everything.
			DOMDObj stThisMD = GetMD();
			DOMDObj stArgMD = d.GetMD();
			bool qbe = flUseQBE ? true : false; 
			for( int iProp = 1; iProp <= stThisMD.GetNumProp() && iProp <= stArgMD.GetNumProp(); iProp++ )
			{
				IDVariant thisValue = GetPropByIndex(iProp);
				IDVariant passedValue = d.GetPropByIndex(iProp);
				if( passedValue.Value == null )
					continue;
				if( flUseQBE && passedValue.stringValue().Length == 0 )
					continue;		// if not specified, ignore
	
				// se è un campo di ownerstate/moderation, possono esserci più valori separati da ; o da spazio, e allora
				// bisogna effettuare il matching legandoli da OR
				bool useQBE = flUseQBE;
				IDVariant sep = new IDVariant(";");
				bool isHoS = false;
				// For a DO_ID concept, tokens are separated by spaces and isHoS is passed on. A
				// single token turns pattern matching off and is compared with equals.
				if( useQBE && "DO_ID".Equals(stThisMD.GetProp(iProp).Concept) )
				{
                	sep = new IDVariant(" ");
					isHoS = true;
	                if( passedValue.stringValue().IndexOf(sep.stringValue()) == -1 )
					{
	    	            useQBE = false;		// there is only one token here

						// bug 336 un caso pero' va escluso, essendo speciale; quello in cui il primo token inizia con §;
						// in tal caso infatti non si deve considerare un match su X significa not_X, ma un match su not_X (assenza di unico token)
						if( passedValue.stringValue()[0] == '§' )
							passedValue = new IDVariant(passedValue.stringValue().Substring(1));
					}
				}
				// The main frame handed to QbeMatch is taken from the argument document, or null
				// when it is not an ids WebEntryPoint.
				com.obrivia.ids.WebEntryPoint MainFrm = d.GetMainFrm() is com.obrivia.ids.WebEntryPoint ? (com.obrivia.ids.WebEntryPoint) d.GetMainFrm() : null;
				if (useQBE ? !IDL.QbeMatch(thisValue, passedValue, MainFrm, sep, isHoS) : !passedValue.equals(thisValue))
					return false;
				qbe = true;
			}
			// Reaching here means no compared property failed. Without QBE, a true result also
			// requires at least one property to have been compared.
			return qbe;
		}

		public virtual com.obrivia.ids.WebForm Show(int OpenAs)
		{
			return null;
		}

		public virtual void OnShow(IDVariant ClassName)
		{
		}

		// restituisce una versione testo di questo documento
		// se il DO richiede due stringhe separate per l'identificazione unica, usarne uno e avere un client-specific handler OnGetDNA per sistemare la seconda
		public virtual IDVariant GetDNA()
		{
			// The first token identifies the class and the remaining tokens are the key property
			// values in property order. GetFromDNA reads them back in the same order. A main frame
			// is required, because its assembly is compared below.
			DOMDObj MD = GetMD();
			StringTokenizer st = new StringTokenizer();
			IWebEntryPoint MainFrm = (IWebEntryPoint) GetMainFrm();
			if (MainFrm is com.obrivia.ids.WebEntryPoint)
				MainFrm = ((com.obrivia.ids.WebEntryPoint) MainFrm).GetApplication();
			// A document from the application's own assembly uses the bare TypeName. Otherwise its
			// assembly path is made relative to the application's real path.
			if (GetType().Assembly != MainFrm.GetType().Assembly)
			{
				// The CodeBase URI is unescaped and its slashes are turned into backslashes so
				// that it can be compared with the real path. Both prefix checks ignore case.
				string sBasePath = System.Uri.UnescapeDataString(new System.UriBuilder(GetType().Assembly.CodeBase).Path);
				sBasePath = sBasePath.Replace('/', '\\');
				string sBaseCli = MainFrm.getRealPath();
				if (sBasePath.ToUpper().StartsWith(sBaseCli.ToUpper()))
					sBasePath = sBasePath.Substring(sBaseCli.Length + 1);
				if (sBasePath.ToUpper().StartsWith("BIN\\"))
					sBasePath = sBasePath.Substring(4);
				// Example: with real path C:\site and assembly C:\site\Bin\Orders.dll, the
				// remainder is Orders.dll. It has no backslash, so the token becomes
				// CompNameSpace$TypeName. A deeper path gives path|TypeName instead.
				if (sBasePath.IndexOf('\\') == -1 && GetMainFrm() is com.obrivia.ids.WebEntryPoint)
				{
					st.addToken(new IDVariant(((com.obrivia.ids.WebEntryPoint) GetMainFrm()).CompNameSpace + "$" + TypeName()));
				}
				else
				{
					st.addToken(new IDVariant(sBasePath + "|" + TypeName()));
				}
			}
			else
				st.addToken(new IDVariant(TypeName()));
			// Key properties are added in property index order. GetFromDNA depends on this same
			// order.
			for (int i = 1; i <= MD.GetNumProp(); i++)
			{
				DOMDProp p = MD.GetProp(i);
				if (p.PK)
					st.addToken(GetPropByIndex(i));
			}
			return st.getString();
		}

		// restituisce un documento a partire da una sua versione a testo
		// da non usarsi da client che hanno schemi dinamici, in quanto non e' possibile trovare l'assemblaggio
		public static IDDocument GetFromDNA(IDVariant DNA, bool FromCache, int NumLevel, object mainfrm, Object imdb)
		{
			// This form always performs the load, by passing SkipLoad false.
			IDDocument Doc = GetFromDNA(DNA, FromCache, NumLevel, mainfrm, imdb, false);
			return Doc;
		}

		/// <summary>
		/// Resets the error description first. On the application-level frame, DocHelper.OnGetDNA
		/// gets the chance to adjust the DNA before parsing. On failure it logs, sets
		/// ErrorDescription and returns null. After the class is created, key values are assigned
		/// and the document is optionally loaded.
		/// </summary>
		public static IDDocument GetFromDNA(IDVariant DNA, bool FromCache, int NumLevel, object mainfrm, Object imdb, bool SkipLoad)
		{
			int iProp;
			IDDocument Doc = null;
			
			if (mainfrm != null && mainfrm is com.obrivia.ids.WebEntryPoint)
			{
				((com.obrivia.ids.WebEntryPoint) mainfrm).ErrObj.ErrorDescription = "";
				com.obrivia.ids.WebEntryPoint MainFrm = (com.obrivia.ids.WebEntryPoint) mainfrm;
				if (MainFrm == MainFrm.GetApplication() && MainFrm.DocHelper != null)
					MainFrm.DocHelper.OnGetDNA(DNA);
			}
			DTTEngine DTT = mainfrm != null ? ((IWebEntryPoint) mainfrm).getDTTObj() : null;
			StringTokenizer st = new StringTokenizer();
			st.setString(DNA);
			if (!st.hasNext())
			{
				if (DTT != null)
					DTT.AddMsg (2, "", 201, "IDDocument.GetFromDNA", "DNA is empty");
				if (mainfrm is com.obrivia.ids.WebEntryPoint)
					((com.obrivia.ids.WebEntryPoint) mainfrm).ErrObj.ErrorDescription = "DNA is empty";
				return null;
			}
			bool isLocal = true;
			string ClassName = st.next().ToString();
			try
			{
				// The class token takes one of three forms: "path|Class" loads from a library
				// file, "NS$Class" asks the component registered under that namespace, and a plain
				// name is tried locally and then through the main frame.
				if (ClassName.IndexOf('|') != -1 && mainfrm != null && mainfrm is IWebEntryPoint)
				{
					string AssemblyPath = ClassName.Substring(0, ClassName.IndexOf('|'));
					string ClassOnly = ClassName.Substring(ClassName.IndexOf('|') + 1);
					// A path is kept as is when its second character is ':' or it starts with '\'.
					// Otherwise "Lib\X.dll" is appended directly to the real path, and a bare
					// "X.dll" is placed under \Bin\.
					if (!(AssemblyPath.Length > 2 && (AssemblyPath[1] == ':' || AssemblyPath[0] == '\\')))
					{
						if (AssemblyPath.IndexOf('\\') != -1 || AssemblyPath.IndexOf('/') != -1)
							AssemblyPath = ((IWebEntryPoint) mainfrm).getRealPath() + AssemblyPath;
						else
							AssemblyPath = ((IWebEntryPoint) mainfrm).getRealPath() + "\\Bin\\" + AssemblyPath;
					}
					Doc = (IDDocument) ((IWebEntryPoint) mainfrm).GetApplication().CreateObjFromLibrary(AssemblyPath, ClassOnly);
					if (Doc == null)
					{
						if (DTT != null)
							DTT.AddMsg (2, "", 201, "IDDocument.GetFromDNA", "Can't find class " + ClassName + " inside the assembly " + AssemblyPath);
						if (mainfrm is com.obrivia.ids.WebEntryPoint)
							((com.obrivia.ids.WebEntryPoint) mainfrm).ErrObj.ErrorDescription = "Can't find class " + ClassName + " inside the assembly " + AssemblyPath;
					}
				}
				else if (ClassName.IndexOf('$') != -1 && mainfrm != null && mainfrm is IWebEntryPoint)
				{
					string compNameSpace = ClassName.Substring(0, ClassName.IndexOf('$'));
					string ClassOnly = ClassName.Substring(ClassName.IndexOf('$') + 1);
					IWebEntryPoint MainFrm = ((IWebEntryPoint) mainfrm).GetApplication().GetCompFromNameSpace(compNameSpace);
					if (MainFrm != null)
					{
						Doc = MainFrm.CreateDocument(ClassOnly);
						isLocal = false;
						if (Doc == null)
						{
							if (DTT != null)
								DTT.AddMsg (2, "", 201, "IDDocument.GetFromDNA", "Can't find class " + ClassName + " inside the component " + compNameSpace);
							if (mainfrm is com.obrivia.ids.WebEntryPoint)
								((com.obrivia.ids.WebEntryPoint) mainfrm).ErrObj.ErrorDescription = "Can't find class " + ClassName + " inside the component " + compNameSpace;
						}
					}
					else
					{
						if (DTT != null)
							DTT.AddMsg (2, "", 201, "IDDocument.GetFromDNA", "Can't find component " + compNameSpace);
						if (mainfrm is com.obrivia.ids.WebEntryPoint)
							((com.obrivia.ids.WebEntryPoint) mainfrm).ErrObj.ErrorDescription = "Can't find component " + compNameSpace;
					}
				}
				else
				{
					// Tries a case-insensitive CreateInstance in the calling assembly first, then
					// the main frame's CreateDocument. A document created by the main frame is
					// marked non-local.
					Doc = (IDDocument) System.Reflection.Assembly.GetCallingAssembly().CreateInstance(ClassName, true);
					if (Doc == null && mainfrm is com.obrivia.ids.WebEntryPoint)
					{
						Doc = ((com.obrivia.ids.WebEntryPoint) mainfrm).CreateDocument(ClassName);
						isLocal = false;
					}
					if (Doc == null)
					{
						if (DTT != null)
							DTT.AddMsg (2, "", 201, "IDDocument.GetFromDNA", "Can't find class " + ClassName);
						if (mainfrm is com.obrivia.ids.WebEntryPoint)
							((com.obrivia.ids.WebEntryPoint) mainfrm).ErrObj.ErrorDescription = "Can't find class " + ClassName;
					}
				}
			}
			catch (Exception e)
			{
				if (DTT != null)
					DTT.AddException (DNA.stringValue(), "IDDocument.GetFromDNA", "Can't find class " + ClassName, e);
				if (mainfrm is com.obrivia.ids.WebEntryPoint)
					((com.obrivia.ids.WebEntryPoint) mainfrm).ErrObj.ErrorDescription = "Can't find class " + ClassName + ": " + e.Message;
			}

			if (Doc != null)
			{
				// SetMainFrm is called only for documents created locally from a plain class name.
				// Documents from a component or a library file are left as created.
				if (isLocal && mainfrm != null && ClassName.IndexOf('|') == -1)
					Doc.SetMainFrm(mainfrm, imdb);
				bool hasPK = true;
				DOMDObj MD = Doc.GetMD();
				for (iProp = 1; iProp <= MD.GetNumProp(); iProp++)
				{
					DOMDProp prop = MD.GetProp(iProp);
					if (prop.PK)
					{
						if (st.hasNext())
						{
							IDVariant v = st.next();
							MDOInit.ConvertVariant(v, prop);
							Doc.SetPropByIndex(iProp, v);      
						}
						else
							hasPK = false;
					}
				}
				// If the DNA holds fewer values than there are key properties, hasPK is false and
				// the document is returned unloaded.
				if (hasPK && !SkipLoad)
				{
					if (FromCache)
						Doc.LoadLookupValues();
					// FromCache loads lookup values only, unless NumLevel is positive. Without the
					// cache, a database load always runs. Exceptions from LoadFromDB are
					// discarded, so a partly loaded document can be returned.
					if (!FromCache || NumLevel > 0)
					{
						try
						{
							Doc.LoadFromDB(NumLevel);
						}
						catch (Exception)
						{}
					}
				}
			}
			return Doc;
		}

		public virtual void OnChange()
		{
		}

		public virtual bool IsChanged()
		{
			return iChanged;
		}

		// internal usage only
		public virtual void MarkAsChanged()
		{
			// questo documento e' stato modificato
			if (GetMD().NotifyOnChange)
			{
				// Runs only when the metadata sets NotifyOnChange. When a modified list exists,
				// the document is queued once and OnChange is deferred. Otherwise OnChange fires
				// at once. The recursion to Parent() happens regardless, so every ancestor is
				// asked in turn.
				if (GetModifiedList() != null)
				{
					if (!IsChanged())
					{
						GetModifiedList().Add(this);
						iChanged = true;
					}
				}
				else
					OnChange();
			}
			// anche quelli padri sono stati modificati
			if (Parent() != null)
				Parent().MarkAsChanged();
		}

		public virtual void ProcessChange(bool flRemove)
		{
			// Clearing iChanged after OnChange lets the next MarkAsChanged queue the document
			// again.
			OnChange();
			iChanged = false;
			if (flRemove && GetModifiedList() != null)
				GetModifiedList().Remove(this);
		}

		public bool IsEmpty()
		{
			// A slot holding an empty IDVariant counts as set, so only never-assigned slots leave
			// the document empty.
			for( int i = 0; i < aVars.Length; i++ )
				if( aVars[i] != null) return false;
			return true;
		}

		public void ResetOrigValues()
		{
			// After this call, GetPropOrigValue reports current values until the next
			// ChangePropDirect records new originals.
			oVars = null;
		}

		/// <summary>
		/// An equal value does nothing. Otherwise the old value is kept as the original only if
		/// none is recorded yet, so edits A→B→C leave A as the original. A veto from
		/// ChangingProperty restores the old value and undoes only the original-value slots this
		/// call created.
		/// </summary>
		public void ChangePropDirect(int PropIdx, IDVariant NewValue, bool flTransient)
		{
			if( NewValue.equals(aVars[PropIdx - 1]) )
				return;
			// cambia l'array dei valori correnti
			IDVariant Old = aVars[PropIdx - 1];
			aVars[PropIdx - 1] = new IDVariant(NewValue);
			// cambia l'array dei valori originali
			bool flCreatedOVars = false;
			if( oVars == null )
			{
				oVars = new IDVariant[aVars.Length];
				flCreatedOVars = true;
			}
			bool flCreatedOVar = false;
			// The check keeps the first recorded original across repeated edits.
			if( oVars[PropIdx - 1] == null )
			{
				oVars[PropIdx - 1] = Old;
				flCreatedOVar = true;
			}
			// documenti standard lanciano l'evento se non c'e` un TIP_ATTACH o flTransient
			// documenti SOAP lo lanciano sempre
			if( !flTransient && !ChangingProperty(PropIdx) )
			{
				 // missed modification: revert it!
				aVars[PropIdx - 1] = Old;
				// If this call allocated oVars it drops the whole array. If it only filled one
				// slot, it clears that slot, leaving originals from earlier edits intact.
				if( flCreatedOVars )
					oVars = null;
				else if( flCreatedOVar )
					oVars[PropIdx - 1] = null;
			}
			// se e` transient, il GetExpr lo lancia cmq
			if( flTransient )		// ensure #'s increment on WithEvents/OnRefresh
				SetUIModified();	// stops evaluation on SetUIModified !
		}

		public void AcknowledgeWarnings()
		{
			DOMDObj stMD = GetMD();
			// Sets Ack on every existing property error, including ERR_ERROR entries. HasErrors
			// still counts those, because Ack only matters for ERR_WARNACK.
			for( int k = 1; k <= stMD.GetNumProp(); k++ )
				SetPropErrorAck(k, true);
		}

		public static bool IsMyInstance(object obj)
		{
			return obj is IDDocument;
		}

		public bool SuspendSync()
		{
			return iSuspendSync;
		}

		/// <summary>
		/// Suspending takes effect at once. Resuming clears the flag only when
		/// MDOInit.ResumeDocSync reports success, so otherwise the document stays suspended.
		/// </summary>
		public void set_SuspendSync(bool suspend)
		{
			if (suspend) {
				iSuspendSync = true;
				return;
			}			
			// send to client
			if( MDOInit.ResumeDocSync(this) )
				iSuspendSync = false;
		}

		public bool WebApi_LoadFromXML(IWebEntryPoint MainFrm, XMLNode xn)
		{
            // necessario per load da XML o serialize/deserialize
			if (GetMainFrm() == null)
			{
				// A document without a main frame is attached to the component entry point that
				// matches its namespace, or to the given entry point when the type has no
				// namespace. This happens before any metadata-dependent loading.
				IWebEntryPoint newMainFrm = MainFrm;
				if (GetType().Namespace != null)
					newMainFrm = MainFrm.GetCompFromNameSpace(GetType().Namespace);
				SetMainFrm(newMainFrm, newMainFrm.getIMDB());
			}
			return MDOInit.LoadXMLNode(this, xn.GetNode(), true, true);
		}

		public string WebApi_SaveToXML(IWebEntryPoint MainFrm, int Format, int ChildLevel)
		{
			// necessario per load da XML o serialize/deserialize
			if (GetMainFrm() == null)
			{
				// The same main frame attachment is done before saving. The save itself passes
				// CrossLanguage true and does not write to a file.
				IWebEntryPoint newMainFrm = MainFrm;
				if (GetType().Namespace != null)
					newMainFrm = MainFrm.GetCompFromNameSpace(GetType().Namespace);
				SetMainFrm(newMainFrm, newMainFrm.getIMDB());
			}
			return MDOInit.SaveToXML(this, false, "", ChildLevel, null, null, false, Format, true);
		}
	}
}
