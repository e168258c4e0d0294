/*
 * Holds an ordered list of documents that can belong to a parent document, and tracks which of
 * them are visible under the deleted and hidden filters. It offers cursor-style traversal,
 * ownership-aware insertion and removal, sorting, and bulk validation, saving and XML transfer.
 * The raw list iColl may contain null placeholder slots, which GetAt fills on demand through the
 * document provider stored by SetSize. Normal mode walks iColl with a visible-position counter and
 * a raw index, skipping filtered documents; UI mode walks UILookup, a snapshot of visible
 * documents that set_UIMode rebuilds whenever the update counter has moved. Changes that alter
 * visibility or order call UISetModified, which bumps that counter, optionally re-sorts and asks
 * the parent or main frame to redraw.
 */
namespace com.obrivia.doc
{
    using System;
    using System.Collections;
    using System.Text;

    [Serializable]
    public class IDCollection : WebApiSerializable
    {
        // Locals
        internal ArrayList UILookup;    // Array of iColl for UI bound collections
        internal int UIPos;             // Current Position in UILookup

        /// <summary>
        /// iPos counts visible documents stepped over by the cursor, while iCur is the 1-based raw
        /// slot; the two drift apart whenever filtered slots are skipped.
        /// </summary>
        internal int iPos;          // Actual Collection position in normal mode
        internal int iCur;          // Cuurent position in iColl, maybe varies from iPos
        internal bool ShowDel;      // True if NOT filtering deleted docs
        internal int iCount;        // Actual number of elements (minus deleted)
        internal bool iUIMode;      // True if only lists undeleted and/or non-hidden docs
        internal IDDocument iParent;// Refers the document this collection depends on
        internal Object iMainFrm;   // Refers the MainFrame object of documents in this coll
        internal Object iIMDB;      // Refers the IMDB object of for database access
        internal bool iUIBound;     // True if collection is bound to user interface
        internal int iUpdCount;     // Incremented any time that a doc is added to the coll
        internal bool iLoaded;      // True if collection is fully loaded
        internal bool iVisible;     // Determines whether to show coll as an user Tab
        internal bool bUpdateSort;  // Set to re-run the sort upon redrawing
        /// <summary>
        /// Raised only while UISetModified runs a live sort.
        /// </summary>
        internal bool bSemMod;
        internal int Index;
        /// <summary>
        /// SortBy fills this from the front, and the first zero entry ends the list, so at most 16
        /// criteria apply.
        /// </summary>
        internal int[] SortCriteria = new int[16]; // Sort by properties
        public int MaxRows;                         // Max Rows for queries
        internal ArrayList iColl = new ArrayList();       // List holding all the documents
        internal bool ShowHid = true;      // True if NOT filtering hidden docs

        public bool HasMoreElements;        // True if query returned MaxRows rows
        public bool LiveSort;               // True if sort should be refreshed upon changes
        internal Object UIPanel;

        public IDMap ODataLoadInfo;
        /// <summary>
        /// Its single member reuses an MDOInit query-type constant.
        /// </summary>
        public enum SQLCursorType { SQLQuery = MDOInit.QRY_LOADVALUELIST }   // OnSQLQuery's query type of a value list

        /// <summary>
        /// Holds the value of iUpdCount at the last UILookup rebuild; starting at -1 differs from
        /// the initial update count of 0, so the first set_UIMode(true) rebuilds.
        /// </summary>
        internal int UILastUpd = -1;

        /// <summary>
        /// Set through SetSize; when present, null slots in iColl count as visible and
        /// GetMissingDoc loads them on demand.
        /// </summary>
        IDDocument DocumentProvider = null;

        /// <summary>
        /// Grows iColl with null placeholders up to n slots and never shrinks it; n of -1 only
        /// records the provider. Example: Size 3, n 5, provider given: two nulls are appended and
        /// iCount rises by 2. The provider passed here is stored after the loop, but the loop
        /// already checks dp, so placeholders created in the same call are counted.
        /// </summary>
        public virtual void SetSize(int n,IDDocument dp)
        {
            // Ensures collection has n elements
            if (n != -1)
            {
                // Pre-sizing capacity avoids repeated reallocation while placeholders are appended
                // one by one.
                EnsureCapacity(n);
                while (this.Size() < n)
                {
                    this.iColl.Add(null);
                    // Placeholder slots are counted in iCount when a UI lookup exists or a document provider is set.
                    // DocVisible treats null as visible only when a document provider is set.
                    if (this.UILookup != null)
                    {
                        this.UILookup.Add(null);
                        iCount++;
                    }
                    else if (dp != null || DocumentProvider != null)
                    {
                        iCount++;
                    }
                }
            }
            if(dp != null)
                DocumentProvider = dp;
        }

        /// <summary>
        /// pos is 1-based. The provider's OnMissingDocument gets the first chance to fill the slot;
        /// the service connector is asked, with the 0-based index, only if the slot is still null
        /// and a connector exists. Without a provider the slot stays null.
        /// </summary>
        internal virtual void GetMissingDoc(int pos)
        {
            if (DocumentProvider != null)
            {
                DocumentProvider.OnMissingDocument(new IDVariant((long)pos), this);
                if (iColl[pos - 1] == null && DocumentProvider.GetServiceConnector() != null)
                {
                    DocumentProvider.GetServiceConnector().GetMissingDoc(DocumentProvider, this, pos - 1);
                }
            }
        }
        /// <summary>
        /// Reads by 1-based position from UILookup in UI mode or from iColl otherwise, without
        /// moving the cursor or loading placeholders; out-of-range positions yield null.
        /// </summary>
        public virtual IDDocument GetDirect(int npos)
        {
            if (UIMode())
            {
                if (npos >= 1 && npos <= UILookup.Count)
                {
                    return (IDDocument)UILookup[npos - 1];
                }
            }
            else
            if (npos >= 1 && npos <= iColl.Count)
            {
                return (IDDocument)iColl[npos - 1];
            }
            return null;
        }
        // Access document at pos (bypass current position)
        public virtual void SetDirect(int npos, IDDocument doc)
        {
            // Modifies a document at a position
            if (UIMode())
            {
                if (npos >= 1 && npos <= UILookup.Count)
                {
                    UILookup[npos - 1] = doc;
                    // In UI mode the UI position is mapped to a raw index by counting visible
                    // documents under the current filters. Example: iColl [A, B deleted, C],
                    // ShowDel false, npos 2: A brings npos2 to 1, B is skipped, C brings it to 0,
                    // so npos2 becomes 3 and iColl[2] is replaced. When both lists have the same
                    // length, the positions are taken to coincide.
                    int npos2 = npos;
                    if (UILookup.Count != iColl.Count)
                        for (int j = 0; j < iColl.Count; j++)
                            if (DocVisible((IDDocument)iColl[j], false))
                            {
                                if (--npos2 == 0)
                                {
                                    npos2 = j + 1;
                                    break;
                                }
                            }
                    iColl[npos2 - 1] = doc;
                    // Advancing both counters together leaves their difference unchanged, so this
                    // in-place edit alone does not make set_UIMode rebuild the lookup.
                    iUpdCount++;
                    UILastUpd++;
                }
            }
            else
            {
                if (npos >= 1 && npos <= iColl.Count)
                {
                    iColl[npos - 1] = doc;
                }
                iUpdCount++;
            }
            // Notify document of it's container
            if (doc.ParentCollection() == null)
            {
                // Only a document with no owner is adopted; one already owned elsewhere keeps that
                // link.
                doc.set_ParentCollection(this);
            }
        }
        /// <summary>
        /// The counter rises on every UISetModified and on SetDirect; comparing two readings tells
        /// whether the collection changed in between.
        /// </summary>
        public virtual int UpdateCount()
        {
            // Returns update count, internal use only
            return iUpdCount;
        }
        public virtual bool UIBound()
        {
            // Gets collection visibility
            return iUIBound;
        }
        /// <summary>
        /// Passes the flag to every loaded document, skipping null placeholders, and replaces
        /// UILookup with a new empty list sized for iColl; setting the current value again does
        /// nothing.
        /// </summary>
        public virtual void set_UIBound(bool b)
        {
            // Sets collection visibility
            if (b != iUIBound)
            {
                iUIBound = b;
                for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
                {
                    IDDocument obj = (IDDocument)e.Current;
                    if (obj != null)
                    {
                        obj.set_UIBound(b);
                    }
                }

                UILookup = new System.Collections.ArrayList(iColl.Count);
            }
        }
        public virtual void set_UIMode(bool b)
        {
            // Sets UI Bound mode
            iUIMode = b;
            // The lookup is rebuilt only when the update counter has moved since the last rebuild.
            // Both filters are forced on for the rebuild, so the lookup holds only undeleted,
            // unhidden documents (plus null placeholders when a provider is set), whatever ShowDel
            // and ShowHid say; the two settings are restored afterwards.
            if (b && UILastUpd != iUpdCount)
            {
                UILastUpd = iUpdCount;
                bool tmp1 = ShowDel;
                ShowDel = false;
                bool tmp2 = ShowHid;
                ShowHid = false;

                UILookup.Clear();
                for (int i = 0; i < iColl.Count; i++)
                {
                    if (DocVisible((IDDocument)iColl[i], false))
                    {
                        UILookup.Add(iColl[i]);
                    }
                }

                ShowDel = tmp1;
                ShowHid = tmp2;
            }

        }
        public virtual bool UIMode()
        {
            // Returns collection UI Bound mode
            return iUIMode;
        }
        public virtual bool Loaded()
        {
            // Returns collection Loaded state
            return iLoaded;
        }
        public virtual void set_Loaded(bool b)
        {
            // Sets collection Loaded state
            iLoaded = b;
        }
        public virtual bool Visible()
        {
            // Returns whether to show coll as an user tab
            return iVisible;
        }
        /// <summary>
        /// The UI is refreshed only when the value actually changes.
        /// </summary>
        public virtual void set_Visible(bool b)
        {
            // Sets whether to show coll as an user tab
            if (iVisible != b)
            {
                iVisible = b;
                UISetModified();
            }
        }
        public virtual IDDocument Parent()
        {
            // Returns document that owns the collection
            return iParent;
        }
        public virtual void set_Parent(IDDocument np)
        {
            // Sets document that owns the collection.
            iParent = np;
        }
        public virtual Object MainFrm()
        {
            // Returns object that owns documents on collection
            return iMainFrm;
        }
        public virtual void set_MainFrm(Object np)
        {
            // Sets object that owns documents in collection
            iMainFrm = np;
        }
        public virtual Object IMDB()
        {
            // Returns object IntelliML used to access database
            return iIMDB;
        }
        public virtual void set_imdb(Object np)
        {
            // Sets IMDB object
            iIMDB = np;
        }
        /// <summary>
        /// Returns a new list, so callers can add or remove entries without touching iColl. With a
        /// provider, null placeholders are left out; without one the copy keeps every slot, nulls
        /// included. Both forms include deleted and hidden documents.
        /// </summary>
        public virtual ArrayList GetCollection()
        {
            // Returns complete collection
            if (DocumentProvider != null)
            {
                ArrayList c2 = new ArrayList(iColl.Count);
                for (int i = 0; i < iColl.Count; i++)
                    if (iColl[i] != null)
                        c2.Add(iColl[i]);
                return c2;
            }
            else
            {
                ArrayList c = new ArrayList(iColl);
                return c;
            }
        }

        /// <summary>
        /// Only grows the capacity; a smaller request is ignored.
        /// </summary>
        public virtual void EnsureCapacity(int nel)
        {
            if(nel > iColl.Capacity)
                iColl.Capacity = nel;
        }

        /// <summary>
        /// Collects the documents that a cursor walk visits in the current mode, then restores
        /// iPos, iCur and UIPos so callers keep their place. GetAt may load placeholders on demand
        /// along the way. The result is a separate list, so it can be enumerated while the
        /// collection itself changes, which AddAll relies on.
        /// </summary>
        public virtual ArrayList GetLoopCollection()
        {
            // Returns complete collection to transverse
            ArrayList c = new ArrayList();
            int tmppos = iPos;
            int tmpcur = iCur;
            int tmpuipos = UIPos;
            for (MoveFirst(); !IsEof(); MoveNext())
            {
                c.Add(GetAt());
            }
            // Restore original position
            iPos = tmppos;
            iCur = tmpcur;
            UIPos = tmpuipos;
            return c;
        }

        /// <summary>
        /// The shorter Add overloads append at the end and take ownership.
        /// </summary>
        public virtual void Add(IDDocument v)
        {
            Add(v, (IDDocument)null);
        }

        // Add document
        public virtual void Add(IDDocument v, IDDocument RefDoc)
        {
            Add(v, RefDoc, true);
        }
        public  virtual void Add(IDDocument v, IDDocument RefDoc, bool After)
        {
            Add(v, RefDoc, After, true);
        }

        public virtual void Add(IDDocument v, IDDocument RefDoc, bool After, bool TakeOwnerShip)
        {
            // Sets parent and main frame
            if (TakeOwnerShip && v.ParentCollection() == this)
            {
                // A document this collection already owns is being repositioned. Find leaves the
                // cursor on it; it is removed with the parent's events frozen, so no remove
                // notification fires, and then re-linked. Ownership transfer is then skipped, so
                // no lock, OnAddChild or MarkAsChanged follow.
                TakeOwnerShip = false;
                if (v.ParentCollection().Find(v))
                {
                    bool tmp = false;
                    if (v.Parent() != null)
                    {
                        tmp = v.Parent().FreezeEvents();
                        v.Parent().set_FreezeEvents(true);
                    }
                    v.ParentCollection().RemoveAt();
                    v.set_ParentCollection(this);
                    if (v.Parent() != null)
                    {
                        v.Parent().set_FreezeEvents(tmp);
                    }
                }
            }
            // Adding under a parent that is not freezing events requires the parent's lock; if
            // GetLock fails, an exception carrying the lock information is thrown before anything
            // is inserted.
            if (TakeOwnerShip && Parent() != null && !Parent().FreezeEvents())
            {
                IDVariant lockInfo = new IDVariant();
                if (!Parent().GetLock(9999, "", lockInfo))
                    throw new System.Exception("ERR " + (-100201) + " [ " + Parent() + "] " + lockInfo);
            }
            // With a reference document, v goes right after or before it. If RefDoc is not in the
            // list, v is appended even when After is false. UILookup gets the same placement, but
            // only in UI mode and only for a visible document.
            if (RefDoc != null)
            {
                int p = iColl.IndexOf(RefDoc);
                
                if (p == -1)
                    iColl.Add(v);
                else if (After)
                    iColl.Insert(p + 1, v);
                else
                    iColl.Insert(p, v);

                if (UIMode() && DocVisible(v, false))
                {
                    p = UILookup.IndexOf(RefDoc);
                    if (p == -1)
                        UILookup.Add(v);
                    else if (After)
                        UILookup.Insert(p + 1, v);
                    else
                        UILookup.Insert(p, v);
                }
            }
            else
            {
                // Without a reference, After true appends and false prepends.
                if (After)
                    iColl.Add(v);
                else
                    iColl.Insert(0, v);

                if (UIMode() && DocVisible(v, false))
                {
                    if (After)
                        UILookup.Add(v);
                    else
                        UILookup.Insert(0, v);
                }
            }

            // Set up links between parent and new document
            if (iMainFrm != null)
            {
                v.SetMainFrm(iMainFrm, iIMDB);
            }
            if (UIBound())
            {
                v.set_UIBound(true);
            }
            // Only visible documents add to iCount and trigger a re-sort request and a UI refresh.
            if (DocVisible(v, false))
            {
                iCount++;
                bUpdateSort = true;
                UISetModified();
            }
            if (TakeOwnerShip)
            {
                // Remove document from possible old collection before connecting it to
                // new parent.
                if (v.ParentCollection() != null && v.ParentCollection().Find(v))
                {
                    v.ParentCollection().RemoveAt();
                }
                // The old collection's RemoveAt runs first and clears the old link only while it
                // still points at that collection, so the new link is set afterwards.
                v.set_ParentCollection(this);
                // The new parent is attached and told through OnAddChild unless it is freezing
                // events; ChangingParent runs in either case.
                if (iParent != null)
                {
                    v.set_Parent(iParent);
                    if (!iParent.FreezeEvents())
                        iParent.OnAddChild(this, v);
                    v.ChangingParent();
                }
                if (v.OldParent() == null)
                    v.set_OldParentCollection(null);
                v.MarkAsChanged();
            }
        }

        // Move/Clone complete another collection
        public virtual void AddAll(IDCollection src)
        {
            AddAll(src, false);
        }
        /// <summary>
        /// Enumerates a snapshot of src's visible documents, so moving them out of src does not
        /// disturb the loop. flMove true transfers ownership and removes each document from src;
        /// false adds references only and leaves each document's parent and parent collection
        /// unchanged.
        /// </summary>
        public virtual void AddAll(IDCollection src, bool flMove)
        {
            // Add all
            for (IEnumerator e = src.GetLoopCollection().GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                Add(obj, null, true, flMove);
            }
        }

        // Remove document
        public  virtual void RemoveLast()
        {
            // Remove last element
            if (iColl.Count > 0)
            {
                // Removes the last raw slot, which may hold a deleted or hidden document.
                RemoveAt(iColl.Count);
            }
        }

        /// <summary>
        /// Removes at the raw cursor iCur, so callers position the cursor first, as Find and Remove
        /// do.
        /// </summary>
        public virtual void RemoveAt()
        {
            RemoveAt(iCur);
        }
        /// <summary>
        /// pos is a 1-based raw index, and out-of-range values are ignored. The visible count drops
        /// before the slot is removed. If the cursor sat on the removed slot and the document that
        /// slides into it is filtered, the cursor advances to the next visible one. OnRemoveChild
        /// and MarkAsChanged run only when the document's parent is this collection's parent and is
        /// not freezing events.
        /// </summary>
        public virtual void RemoveAt(int pos)
        {
            // Removes document at a position from collection
            if (pos > 0 && pos <= iColl.Count)
            {
                // remove list variable from list
                IDDocument obj = (IDDocument)iColl[pos - 1];
                if (DocVisible(obj, false))
                {
                    iCount--;
                    UISetModified();
                }
                iColl.RemoveAt(pos - 1);
                if (iCur == pos && pos <= iColl.Count && !DocVisible((IDDocument)iColl[pos - 1], false))
                {
                    SkipFiltered(1);
                }
                // Release all links between parent and document
                if (obj.ParentCollection() == this)
                {
                    obj.set_ParentCollection(null);
                }
                if ((obj.Parent() != null) && (!obj.Parent().FreezeEvents()) && Parent() != null && Parent() == obj.Parent())
                {
                    obj.Parent().OnRemoveChild(this, obj);
                    obj.Parent().MarkAsChanged();
                }
            }
        }

        /// <summary>
        /// Matches by reference over raw slots, using iCur as the loop index so RemoveAt() removes
        /// the match, then restores the caller's iCur. Returns false if doc is not present.
        /// </summary>
        public virtual bool Remove(IDDocument doc)
        {
            // Remove document coming from iCur
            int ncur = iCur;
            bool retval = false;
            for (iCur = 1; iCur <= iColl.Count; iCur++)
            {
                IDDocument obj;
                obj = (IDDocument)iColl[iCur - 1];
                if (obj == doc)
                {
                    RemoveAt();
                    retval = true;
                    break;
                }
            }
            iCur = ncur;
            return retval;
        }

        /// <summary>
        /// Resets counts and positions and marks the collection not loaded.
        /// </summary>
        public virtual void Clear()
        {
            // Clears the whole collection
            iColl.Clear();
            iCount = 0;
            iPos = 0; UIPos = 0;
            iLoaded = false;
            UISetModified();
        }

        /// <summary>
        /// In UI mode this is the size of the visible snapshot; otherwise it is the maintained
        /// visible count, which can differ from Size when documents are deleted or hidden or
        /// placeholders are uncounted.
        /// </summary>
        public virtual int Count()
        {
            // Returns number of elements (minus deleted)
            if (iUIMode)
            {
                return UILookup.Count;
            }
            return iCount;
        }
        public virtual int Size()
        {
            // Returns collection size
            return iColl.Count;
        }
        /// <summary>
        /// In normal mode both counters start at 1, and SkipFiltered then moves only iCur forward
        /// past filtered slots. UI mode just moves UIPos, since UILookup holds only visible
        /// entries.
        /// </summary>
        public virtual void MoveFirst()
        {
            // Moves to the first element of collection
            if (iUIMode)
            {
                UIPos = 1;
            }
            else
            {
                iPos = 1;
                iCur = 1;
                UIPos = 1;
                SkipFiltered(1);
            }
        }
        public virtual void MoveNext()
        {
            // Moves to next locally visible object
            if (iUIMode)
            {
                UIPos++;
            }
            else
            {
                // Example: iColl [A, B hidden, C], ShowHid false, cursor on A (iPos 1, iCur 1):
                // MoveNext gives iPos 2 and iCur 2, then SkipFiltered lands on C with iCur 3.
                iPos++;
                iCur++;
                SkipFiltered(1);
            }
        }

        public virtual void MovePrev()
        {
            // Moves to previous locally visible object
            if (iUIMode)
            {
                UIPos--;
            }
            else
            {
                iPos--;
                iCur--;
                SkipFiltered(-1);
            }
        }
        /// <summary>
        /// iPos jumps to the visible count, while iCur starts at the last raw slot and steps back
        /// past filtered ones.
        /// </summary>
        public virtual void MoveLast()
        {
            // Moves to the last element of collection
            if (iUIMode)
            {
                UIPos = UILookup.Count;
            }
            else
            {
                iPos = iCount;
                iCur = iColl.Count;
                SkipFiltered(-1);
            }
        }

        // Returns True when an end-of-collection is reached when transversing
        public virtual bool IsEof()
        {
            // Normal mode reports the end once either counter passes its limit, so the walk ends
            // at the raw end even if iCount is too large.
            if (iUIMode)
            {
                return UIPos > UILookup.Count;
            }
            return (iPos > iCount || iCur > iColl.Count);
        }
        public virtual int AbsolutePosition()
        {
            // Returns current position
            if (iUIMode)
            {
                return UIPos;
            }
            return iPos;
        }
        /// <summary>
        /// p is a 1-based visible position. UI mode stores it as is, with no range check; normal
        /// mode walks from the first document until iPos reaches p or the end. Example: [A, B
        /// hidden, C, D] with ShowHid false and p 3 stops on D with iCur 4. A p beyond the count
        /// leaves the cursor at the end.
        /// </summary>
        public virtual void set_AbsolutePosition(int p)
        {
            // Sets current position
            if (iUIMode)
            {
                UIPos = p;
            }
            else
            {
                MoveFirst();
                while (iPos < p && !IsEof())
                {
                    MoveNext();
                }
            }
        }

        // At the current posotion
        public virtual IDDocument GetAt()
        {
            // Returns null outside the range. A null slot triggers GetMissingDoc and is then read
            // again, so the result is the loaded document or still null. In normal mode a document
            // hidden by the filters also yields null.
            IDDocument obj;
            // Returns document at the current position
            if (iUIMode)
            {
                if (UIPos < 1 || UIPos > UILookup.Count)
                {
                    return null;
                }
                obj = (IDDocument)UILookup[UIPos - 1];
                if (obj == null)
                    GetMissingDoc(UIPos);
                obj = (IDDocument)UILookup[UIPos - 1];
                return obj;
            }
            else
            {
                if (iCur < 1 || iCur > iColl.Count)
                {
                    return null;
                }
                obj = (IDDocument)iColl[iCur - 1];
                if (obj == null)
                    GetMissingDoc(iCur);
                obj = (IDDocument)iColl[iCur - 1];
                if(!DocVisible(obj,false))
                    return null;
                return obj;
            }
        }
        /// <summary>
        /// Replaces the raw slot at iCur and does nothing when the cursor is out of range. The new
        /// document inherits UI binding. It takes this collection as owner if it has none, and this
        /// collection's parent, with ChangingParent called, if it has none. Only a visible document
        /// updates UILookup, requests a re-sort and refreshes the UI.
        /// </summary>
        public virtual void SetAt(IDDocument n)
        {
            // Sets document at the current position
            if (iCur >= 1 && iCur <= iColl.Count)
            {
                iColl[iCur-1] = n;
                if(UIBound())
                    n.set_UIBound(true);
                if (n.ParentCollection() == null)
                    n.set_ParentCollection(this);
                if (n.Parent() == null && iParent != null)
                {
                    n.set_Parent(iParent);
                    n.ChangingParent();
                }
                if (DocVisible(n, false))
                {
                    if (UIMode())
                    {
                        // The UI lookup entry at the raw index is replaced, which assumes the UI and raw
                        // positions match.
                        if (iCur - 1 < UILookup.Count)
                            UILookup[iCur - 1] = n;
                        else
                            UILookup.Insert(iCur - 1 , n);
                    }
                    bUpdateSort = true;
                    UISetModified();
                }
            }
        }

        // Flag document as deleted without actually deleting it
        public virtual void DeleteAt()
        {
            // Works on the document under the cursor. Deletion only sets a flag, and the slot
            // stays. If the flag makes the document invisible, the UI refreshes and the cursor
            // advances to the next visible slot.
            IDDocument doc = GetAt();
            if (doc != null)
            {
                if (!doc.Deleted())
                {
                    bool flVisible = DocVisible(doc, false);
                    doc.set_Deleted(true);
                    if (flVisible && !DocVisible(doc, false))
                    {
                        UISetModified();
                        SkipFiltered(1);
                    }
                }
            }
        }

        public virtual bool ShowHidden()
        {
            return ShowHid;
        }
        public virtual bool ShowDeleted()
        {
            return ShowDel;
        }
        /// <summary>
        /// Recount runs after the filter changes and realigns iPos; the UI is refreshed only when
        /// the visible count actually changes.
        /// </summary>
        public virtual void set_ShowDeleted(bool b)
        {
            // Sets the collection to filter deleted docs
            if (ShowDel != b)
            {
                ShowDel = b;
                if (Recount())
                {
                    UISetModified();
                }
            }
        }
        /// <summary>
        /// Same steps as set_ShowDeleted, for hidden documents.
        /// </summary>
        public virtual void set_ShowHidden(bool b)
        {
            // Sets the collection to filter hidden docs
            if (ShowHid != b)
            {
                ShowHid = b;
                if (Recount())
                {
                    UISetModified();
                }
            }
        }
        /// <summary>
        /// Moves iCur by incr (1 or -1) until it reaches a visible slot or the list end, leaving
        /// iPos alone. With both filters off every loaded document is visible, so it returns at
        /// once. Each slot is read through GetAt, so placeholders met during the skip may be loaded
        /// on demand.
        /// </summary>
        internal virtual void SkipFiltered(int incr)
        {
            // Adjusts to filter
            if (ShowDel && ShowHid) return;
            while (true)
            {
                // A forward skip stops past the end and a backward skip before the start, leaving
                // iCur at Size()+1 or 0, where GetAt returns null.
                if (incr > 0 ? iCur > iColl.Count : iCur < 1)
                    break;

                IDDocument doc = GetAt();
                if (DocVisible(doc, false))
                {
                    break;
                }
                iCur += incr;
            }
        }

        /// <summary>
        /// Each deleted document is detached from this collection. It is reported through
        /// OnRemoveChild when it shares this collection's parent and that parent is not freezing
        /// events.
        /// </summary>
        public virtual void PurgeDeleted()
        {
            // Permanently removes deleted docs from collection
            ArrayList tmp = new ArrayList(iColl.Count);
            bool bModified = false;
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj == null || !obj.Deleted())
                {
                    tmp.Add(obj);
                }
                else
                {
                    if (obj.ParentCollection() == this)
                    {
                        obj.set_ParentCollection(null);
                    }
                    if ((obj.Parent() != null) && (!obj.Parent().FreezeEvents()) && Parent() != null && Parent() == obj.Parent())
                    {
                        obj.Parent().OnRemoveChild(this, obj);
                    }
                    bModified = true;
                }
            }
            // Null placeholders are kept, so slot positions for on-demand loading survive the
            // purge. iCount is then recounted with the active filters.
            iColl = tmp;
            Recount();
            // The UI is refreshed whenever something was removed, even if Recount found the
            // visible count unchanged because the deleted documents were already filtered.
            if (bModified)
            {
                UISetModified();
            }
        }

        /// <summary>
        /// Zeroing every slot empties the criteria list, so later SortBy calls start from the first
        /// slot again.
        /// </summary>
        public virtual void ClearSort()
        {
            for (int i = 0; i < SortCriteria.Length; i++)
                SortCriteria[i] = 0;
        }

        /// <summary>
        /// Appends pn to the first free slot, and the request is dropped when all 16 are taken. A
        /// pn of 0 would be stored as the end marker and so has no effect.
        /// </summary>
        public virtual void SortBy(int pn)
        {
            for (int i = 0; i < SortCriteria.Length; i++)
                if (SortCriteria[i] == 0)
                {
                    SortCriteria[i] = pn;
                    break;
                }
        }

        /// <summary>
        /// idx is 1-based; out of range returns 0, the same value as an unused slot.
        /// </summary>
        public virtual int GetSortCriteria(int idx)
        {
            if (idx > 0 && idx <= SortCriteria.Length)
                return SortCriteria[idx - 1];
            return 0;
        }

        /// <summary>
        /// Sorts iColl in place with IDCollCompare over the criteria, only when at least one is
        /// set, then clears the pending-sort flag and refreshes the UI.
        /// </summary>
        public virtual void EnableSort()
        {
            if (SortCriteria[0] != 0)
            {
                iColl.Sort(new IDCollCompare(SortCriteria));
                bUpdateSort = false;
                UISetModified();
            }
        }

        /// <summary>
        /// Stops at the first modified document; placeholders count as unmodified.
        /// </summary>
        public virtual bool IsModified()
        {
            // Returns True if any document was modified
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null && obj.IsModified())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Placeholders are skipped; unloaded slots are not fetched.
        /// </summary>
        public virtual void SetOriginal()
        {
            // Makes all modified documents unmodified
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null)
                {
                    obj.SetOriginal();
                }
            }
        }

        /// <summary>
        /// Delegates to each loaded document in raw order, including deleted and hidden ones, with
        /// the same target collection and arguments.
        /// </summary>
        public virtual void LoadChildren(IDCollection coll, String ChildrenType, int ChildLevel)
        {
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null)
                {
                    obj.LoadChildren(coll, ChildrenType, ChildLevel);
                }
            }
        }

        /// <summary>
        /// Inserted documents are flagged deleted and all others undeleted before their values are
        /// reverted, so the closing PurgeDeleted drops the inserted documents and keeps the rest.
        /// </summary>
        public virtual void RestoreOriginal()
        {
            // Reverts modified documents, also deletes insertions
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null)
                {
                    if (obj.Inserted())
                    {
                        obj.set_Deleted(true);
                    }
                    else
                    {
                        obj.set_Deleted(false);
                    }
                    obj.RestoreOriginal();
                }
            }
            bUpdateSort = true;
            PurgeDeleted();
        }

        public virtual void ClearErrors()
        {
            // Clears all errors
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null)
                {
                    obj.ClearErrors();
                }
            }
        }

        public virtual bool Validate()
        {
            return Validate(0);
        }
        /// <summary>
        /// Only modified documents are validated, each after ReconnectChildren. Results are
        /// combined with &amp;=, so every modified document is checked even after a failure, and
        /// the return is false if any one failed.
        /// </summary>
        public virtual bool Validate(int Reason)
        {
            bool nRes = true;
            // Validates elements
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null && obj.IsModified())
                {
                    obj.ReconnectChildren(9999);
                    bool Res = obj.Validate(Reason, 9999, true);
                    nRes &= Res;
                }
            }
            return nRes;
        }

        public virtual bool SaveToDB()
        {
            return SaveToDB(9999, true);
        }
        public virtual bool SaveToDB(int ChildLevel)
        {
            return SaveToDB(ChildLevel, true);
        }


        /// <summary>
        /// Like Validate, this attempts every modified document in raw order, and one failure makes
        /// the result false without stopping the loop; unmodified documents and placeholders are
        /// skipped. The shorter overloads pass Revalidate as true.
        /// </summary>
        public virtual bool SaveToDB(int ChildLevel,bool Revalidate)
        {
            bool nRes = true;
            // Saves (INSERT|UPDATE|DELETE) on database (through IMDB object)
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null && obj.IsModified())
                {
                    bool Res = obj.SaveToDB(ChildLevel, Revalidate);
                    nRes &= Res;
                }
            }
            return nRes;
        }


        // Save and Load XML
        public virtual String SaveToXML(IWebEntryPoint MainFrm)
        {
            // The overload chain fills defaults in turn: save to file, empty file name, child
            // level 9999, format 0, no cross-language output, no nulls.
            return SaveToXML(MainFrm, true);
        }
        public virtual String SaveToXML(IWebEntryPoint MainFrm, bool SaveToFile)
        {
            return SaveToXML(MainFrm, SaveToFile, "");
        }
        public virtual String SaveToXML(IWebEntryPoint MainFrm, bool SaveToFile, String FileName)
        {
            return SaveToXML(MainFrm, SaveToFile, FileName, 9999);
        }
        public virtual String SaveToXML(IWebEntryPoint MainFrm, bool SaveToFile, String FileName, int ChildLevel)
        {
            return SaveToXML(MainFrm, SaveToFile, FileName, ChildLevel, 0);
        }
        public virtual String SaveToXML(IWebEntryPoint MainFrm, bool SaveToFile, String FileName, int ChildLevel, int Format)
        {
            return SaveToXML(MainFrm, SaveToFile, FileName, ChildLevel, Format, false);
        }
        public virtual String SaveToXML(IWebEntryPoint MainFrm, bool SaveToFile, String FileName, int ChildLevel, int Format, bool CrossLanguage)
        {
            return SaveToXML(MainFrm, SaveToFile, FileName, ChildLevel, Format, CrossLanguage, false);
        }
        /// <summary>
        /// Adopts the caller's main frame and its IMDB only when none is set, then hands the work
        /// to MDOInit.SaveCollectionToXML with a null first argument.
        /// </summary>
        public virtual String SaveToXML(IWebEntryPoint MainFrm, bool SaveToFile, String FileName, int ChildLevel, int Format, bool CrossLanguage, bool SaveNulls)
        {
            if (this.MainFrm() == null)
            {
                set_MainFrm(MainFrm);
                set_imdb(MainFrm.getIMDB());
            }
            return MDOInit.SaveCollectionToXML(null, this, SaveToFile, FileName, ChildLevel, Format, CrossLanguage, SaveNulls);
        }

        /// <summary>
        /// The overloads default to loading from a file, format 0 and no cross-language input, and
        /// they adopt the main frame the same way SaveToXML does.
        /// </summary>
        public virtual bool LoadFromXML(IWebEntryPoint MainFrm, String FileOrXml)
        {
            return LoadFromXML(MainFrm, FileOrXml, true);
        }
        public virtual bool LoadFromXML(IWebEntryPoint MainFrm, String FileOrXml, bool LoadFromFile)
        {
            return LoadFromXML(MainFrm, FileOrXml, LoadFromFile, 0);
        }
        public virtual bool LoadFromXML(IWebEntryPoint MainFrm, String FileOrXml, bool LoadFromFile, int Format)
        {
            return LoadFromXML(MainFrm, FileOrXml, LoadFromFile, Format, false);
        }
        public virtual bool LoadFromXML(IWebEntryPoint MainFrm, String FileOrXml, bool LoadFromFile, int Format, bool CrossLanguage)
        {
            if (this.MainFrm() == null)
            {
                set_MainFrm(MainFrm);
                set_imdb(MainFrm.getIMDB());
            }
            return MDOInit.LoadCollectionFromXML(MainFrm, this, FileOrXml, LoadFromFile, Format, CrossLanguage);
        }

        /// <summary>
        /// Walks with the collection cursor and leaves it on the match, which Add relies on before
        /// calling RemoveAt(); on a miss the cursor ends past the end. Only documents GetAt returns
        /// can match, so filtered ones are not found in normal mode.
        /// </summary>
        public virtual bool Find(IDDocument Doc)
        {
            // Searches collection for the particular document
            for (MoveFirst(); !IsEof(); MoveNext())
            {
                IDDocument obj = GetAt();
                if (obj == Doc)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the 1-based position among the visited documents, the same numbering
        /// AbsolutePosition uses, or 0; it also moves the cursor.
        /// </summary>
        public virtual int FindIndex(IDDocument Doc)
        {
            // Searches collection for the particular document
            int Index = 1;
            for (MoveFirst(); !IsEof(); MoveNext())
            {
                IDDocument obj = GetAt();
                if (obj == Doc)
                {
                    return Index;
                }
                Index++;
            }
            return 0;
        }

        /// <summary>
        /// Does nothing unless the collection is UI bound. With LiveSort, set criteria and a
        /// pending sort request, it re-sorts first, with bSemMod raised and any sort exception
        /// discarded. The update counter then rises, which makes set_UIMode rebuild UILookup. The
        /// redraw goes to the parent when there is one, otherwise to the main frame if it is a
        /// WebEntryPoint.
        /// </summary>
        internal void UISetModified()
        {
            if (iUIBound)
            {
                if (LiveSort && SortCriteria[0] != 0 && bUpdateSort)
                {
                    bSemMod = true;
                    try
                    {
                        EnableSort();
                    }
                    catch (Exception)
                    {
                    }
                    bSemMod = false;
                }
                iUpdCount++;
                if (iParent != null)
                {
                    iParent.RefreshUI();
                    return;
                }
                if ((iMainFrm != null) && (iMainFrm is com.obrivia.ids.WebEntryPoint))
                {
                    ((com.obrivia.ids.WebEntryPoint)iMainFrm).set_RefreshUI(true);
                }
            }
        }


        // Internals
        public virtual bool Recount()
        {
            // Recount number of elements with active filtering
            IEnumerator e = iColl.GetEnumerator();
            // Counts visible slots, and for raw slots up to and including iCur keeps iPos equal to
            // the running count, which realigns the visible position with the raw cursor. Example:
            // [A, B hidden, C] with ShowHid false and iCur 3 gives iPos 2 and n 2. Returns true
            // only when iCount changed, which callers use to decide on a UI refresh.
            int n = 0, ncur = 0;
            while (e.MoveNext())
            {
                IDDocument doc = (IDDocument)e.Current;
                if (DocVisible(doc, false))
                {
                    n++;
                }
                if (ncur < iCur)
                    iPos = n;
                ncur++;
            }
            if (n != iCount)
            {
                iCount = n;
                return true;
            }
            return false;
        }

        /// <summary>
        /// With both filters off a status change cannot alter visibility, so the recount is
        /// skipped.
        /// </summary>
        public virtual void ChangeStatus(IDDocument Doc)
        {
            // Process change on a document status
            if (!((ShowDeleted()) && (ShowHidden())))
            {
                if (Recount())
                {
                    UISetModified();
                }
            }
        }

        /// <summary>
        /// Scans the criteria up to the first zero. A criterion equal to PropIdx in absolute value,
        /// whatever its sign, requests a re-sort and a UI refresh.
        /// </summary>
        public virtual void ChangeDoc(IDDocument doc, int PropIdx)
        {
            for (int i = 0; i < SortCriteria.Length; i++)
            {
                if (SortCriteria[i] == 0)
                    return;
                if (System.Math.Abs(SortCriteria[i]) == PropIdx)
                {
                    bUpdateSort = true;
                    UISetModified();
                    break;
                }
            }
        }

        public bool DocVisible(IDDocument d)
        {
            return DocVisible(d, false);
        }

        /// <summary>
        /// A null placeholder counts as visible only when a provider can load it. Without CheckUI,
        /// a document shows if it passes both filters; with CheckUI, ShowHid lets hidden documents
        /// through only while the collection is not UI bound.
        /// </summary>
        public bool DocVisible(IDDocument d, bool CheckUI)
        {
            if (d == null)
                return (DocumentProvider != null);
            if (CheckUI)
                return ((ShowDel || (!d.Deleted())) && ((ShowHid && !UIBound()) || (!d.Hidden())));
            else
                return ((ShowDel || (!d.Deleted())) && (ShowHid || (!d.Hidden())));
        }

        /// <summary>
        /// Adjusts iCount directly by a known amount; zero is a no-op, so no refresh happens.
        /// </summary>
        public void ChangeCount(int increment)
        {
            if (increment == 0) return;
            iCount += increment;
            bUpdateSort = true;
            UISetModified();
        }

        /// <summary>
        /// Returns the first non-null result of the loaded documents' own GetFailedDoc, in raw
        /// order, or null.
        /// </summary>
        public virtual IDDocument GetFailedDoc()
        {
            IDDocument doc;
            IEnumerator e;

            e = iColl.GetEnumerator();
            while(e.MoveNext())
            {
                doc = (IDDocument)e.Current;
                if(doc != null)
                {
                    IDDocument doc_1 = doc.GetFailedDoc();
                    if(doc_1 != null)
                        return doc_1;
                }
            }

            return null;
        }

        /// <summary>
        /// size reports raw slots and count the visible ones (or the UI snapshot). Only detailLevel
        /// 1 appends each loaded document's own info at level 0.
        /// </summary>
        public String getDebugInfo(int detailLevel, String extra)
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("<idcollection size=\"" + this.Size() + "\" count=\"" + this.Count() + "\" >");

            if (detailLevel == 1)
            {
                for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
                {
                    IDDocument obj = (IDDocument)e.Current;
                    if (obj != null)
                    {
                        buf.Append(obj.getDebugInfo(0, ""));
                    }
                }
            }
            buf.Append("</idcollection>");
            return buf.ToString();
        }

        /// <summary>
        /// index is a 1-based raw index; an out-of-range index throws inside the try and yields
        /// null.
        /// </summary>
        public IDDocument getDebugObject(int index)
        {
            try
            {
                return (IDDocument)iColl[index - 1];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a new collection of the visited documents that match the template. They are added
        /// without ownership transfer, so each keeps its current parent links. The walk moves this
        /// collection's cursor.
        /// </summary>
        public virtual IDCollection FindDocs(IDDocument Doc)
        {
            IDCollection c = new IDCollection();
            for (MoveFirst(); !IsEof(); MoveNext())
            {
                IDDocument obj = GetAt();
                if (obj != null && obj.Matchs(Doc))
                {
                    c.Add(obj, (IDDocument)null, true, false);
                }
            }
            return c;
        }

        /// <summary>
        /// Returns the 1-based visited position of the first match, or 0, and moves the cursor.
        /// </summary>
        public virtual int FindDoc(IDDocument Doc)
        {
            int i = 1;
            for (MoveFirst(); !IsEof(); MoveNext())
            {
                IDDocument obj = GetAt();
                if (obj != null && obj.Matchs(Doc))
                {
                    return i;
                }
                i++;
            }
            return 0;
        }
        /// <summary>
        /// An empty template unhides every loaded document. Otherwise each document's hidden flag
        /// is set to the opposite of its match result, with flUseQBE passed to Matchs. Placeholders
        /// are skipped.
        /// </summary>
        public virtual void FilterDocs(IDDocument Doc, bool flUseQBE)
        {
            bool flEmpty = Doc.IsEmpty();
            for (IEnumerator e = iColl.GetEnumerator(); e.MoveNext(); )
            {
                IDDocument obj = (IDDocument)e.Current;
                if (obj != null)
                {
                    if (flEmpty)
                    {
                        obj.set_Hidden(false);
                    }
                    else
                    {
                        obj.set_Hidden(!obj.Matchs(Doc, flUseQBE));
                    }
                }
            }
        }

        /// <summary>
        /// Adopts the main frame as the other XML methods do, then hands the node's underlying node
        /// to MDOInit.LoadCollXMLNode with the final flag true.
        /// </summary>
        public bool WebApi_LoadFromXML(IWebEntryPoint MainFrm, XMLNode xn)
        {
            if (this.MainFrm() == null)
            {
                set_MainFrm(MainFrm);
                set_imdb(MainFrm.getIMDB());
            }
            return MDOInit.LoadCollXMLNode(this.MainFrm(), this, xn.GetNode(), true);
        }

        /// <summary>
        /// Returns the XML without writing a file, passing true where the other save path passes
        /// CrossLanguage.
        /// </summary>
        public String WebApi_SaveToXML(IWebEntryPoint MainFrm, int Format, int ChildLevel)
        {
            if (this.MainFrm() == null)
            {
                set_MainFrm(MainFrm);
                set_imdb(MainFrm.getIMDB());
            }
            return MDOInit.SaveCollectionToXML(null, this, false, "", ChildLevel, Format, true);
        }
    }

}
