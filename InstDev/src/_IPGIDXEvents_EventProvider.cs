/*
 * Connects COM connection-point events to .NET delegates. Each add_ method subscribes one handler:
 * it creates a new sink helper, advises it on the container's connection point, stores the
 * returned cookie on the helper, and keeps the helper in a shared list. Each remove_ method finds
 * the first helper holding an equal delegate for its event, takes it out of the list and unadvises
 * its cookie. Init looks up the connection point lazily on the first subscription. When the last
 * helper of any event is removed, the connection point is released and both fields return to null,
 * so a later subscription looks it up again. Every add_ and remove_ body holds a Monitor lock on
 * this instance while it touches the shared list and connection point, and Dispose calls Release
 * and then suppresses finalization.
 */
using InstDev;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace InstDev
{
  internal sealed partial class _IPGIDXEvents_EventProvider : _IPGIDXEvents_Event, IDisposable
  {
    /// <summary>
    /// Source of the connection point. The constructor sets it once, and Init queries it each time
    /// the connection point has to be found again.
    /// </summary>
    private IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// Holds one sink helper per subscription, in the order they were added, for every event type
    /// together. It is null before the first add and again after the last remove, and Init creates
    /// it empty.
    /// </summary>
    private ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Receives every Advise and Unadvise. Null means it has not been looked up yet or was released
    /// after the last removal, and every add_ method treats null as the signal to call Init.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Called only from add_ methods, inside their lock, and only while m_ConnectionPoint is null.
    /// It asks the container for the connection point and starts a new empty helper list.
    /// </summary>
    private void Init()
    {
      IConnectionPoint I1;
      Guid G1;
      // These 16 bytes form the interface identifier passed to FindConnectionPoint, which uses it
      // to choose the connection point to return.
      G1 = new Guid(new Byte[16] { 197, 45, 104, 231, 112, 107, 211, 17, 146, 231, 30, 253, 176, 0, 0, 0 });
      this.m_ConnectionPointContainer.FindConnectionPoint(ref G1, out I1);
      // The is test is false for a null result, so a lookup that yields nothing leaves
      // m_ConnectionPoint null.
      if (I1 is IConnectionPoint) this.m_ConnectionPoint = I1;
      else this.m_ConnectionPoint = null;
      // Init runs only when m_ConnectionPoint is null. In the shown code that happens before the
      // first add, or after the last remove has already set the list to null, so replacing the
      // list drops no recorded helper.
      this.m_aEventSinkHelpers = new ArrayList();
    }

    /// <summary>
    /// Subscribes h with its own sink helper and its own Advise cookie. Adding the same handler
    /// twice therefore creates two helpers and two advisories, and each one needs a separate
    /// remove_OnTransaction call.
    /// </summary>
    public void add_OnTransaction(_IPGIDXEvents_OnTransactionEventHandler h)
    {
      IConnectionPoint I1;
      // Locking on this makes every add_ and remove_ on this provider run one at a time over the
      // shared list and connection point. The finally block releases the lock even if Init or
      // Advise throws.
      Monitor.Enter(this);
      try
      {
        // This is the lazy lookup. The first subscription, or the first one after the last helper
        // was removed, finds the connection point and creates a fresh helper list.
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        // Advise registers the helper as an event sink and returns a cookie naming that
        // registration. It runs before the helper is stored, so a failing Advise leaves nothing in
        // the list.
        I1.Advise(s1, out dw1);
        // The cookie is kept on the helper because Unadvise in the matching remove_ method needs
        // it to end exactly this registration.
        s1.m_dwCookie = dw1;
        // Only the OnTransaction delegate is assigned on this helper, and remove_OnTransaction
        // matches helpers by that field alone.
        s1.m_OnTransactionDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes at most one subscription: the first helper, in insertion order, whose OnTransaction
    /// delegate equals h. An unknown or null h, or a call when nothing is subscribed, changes
    /// nothing.
    /// </summary>
    public void remove_OnTransaction(_IPGIDXEvents_OnTransactionEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        // Null here means nothing was ever subscribed or the last subscription was already
        // removed, so there is no registration to end.
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          // count is read once before the loop. The loop breaks right after RemoveAt, so the
          // shortened list is never indexed with the old count.
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            // Delegate equality compares target object and method, so a new delegate built from
            // the same instance method still matches. The null test skips helpers whose
            // OnTransaction field was not set.
            if (s1.m_OnTransactionDelegate != null && s1.m_OnTransactionDelegate.Equals(h))
            {
              // The helper leaves the list before Unadvise runs. If Unadvise throws, the entry is
              // already gone and the exception passes out through the finally block.
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // count is the size before removal, so count <= 1 means the removed helper was the
              // only one left for any event. For example, with one OnTransaction and one OnDrop
              // helper, count is 2 and the connection point stays; with only one helper, count is
              // 1 and everything is torn down.
              if (count <= 1)
              {
                // ReleaseComObject drops the runtime callable wrapper's reference to the
                // connection point. Nulling both fields afterwards makes the next add_ call run
                // Init again.
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              // Stopping at the first match keeps the index valid and limits each call to one
              // removal, even when h was added several times.
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Same pattern as add_OnTransaction, except this helper carries only the OnContextMenu
    /// delegate. Its Advise cookie goes to the same shared list and connection point as every other
    /// event.
    /// </summary>
    public void add_OnContextMenu(_IPGIDXEvents_OnContextMenuEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        // A null connection point means no subscription exists for any event, so Init runs here as
        // it would in any other add_ method.
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Assigned after Advise succeeded, so the helper is only stored once its cookie is valid.
        s1.m_OnContextMenuDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Unsubscribes the first helper whose OnContextMenu delegate equals h, then unadvises its
    /// cookie. Helpers of other events stay in place.
    /// </summary>
    public void remove_OnContextMenu(_IPGIDXEvents_OnContextMenuEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            // Helpers without an OnContextMenu delegate fail the null test and are passed over.
            if (s1.m_OnContextMenuDelegate != null && s1.m_OnContextMenuDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Subscribes an OnAction handler through a fresh helper advised on the shared connection
    /// point. The lock is held from Init through the list insertion.
    /// </summary>
    public void add_OnAction(_IPGIDXEvents_OnActionEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // The delegate is stored on the helper that owns cookie dw1, tying this handler to exactly
        // one registration.
        s1.m_OnActionDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes one OnAction subscription matching h. Delegates that compare unequal, including
    /// null, leave the list and the connection point untouched.
    /// </summary>
    public void remove_OnAction(_IPGIDXEvents_OnActionEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnActionDelegate != null && s1.m_OnActionDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // The count taken before RemoveAt decides teardown: a value of 1 means the list is
              // now empty.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds an OnTooltip handler. Each call advises a separate sink, so the connection point holds
    /// one registration per stored helper.
    /// </summary>
    public void add_OnTooltip(_IPGIDXEvents_OnTooltipEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // This helper serves only the OnTooltip subscription; remove_OnTooltip looks only at this
        // field.
        s1.m_OnTooltipDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Finds the earliest OnTooltip helper equal to h, removes it and ends its registration with
    /// the stored cookie.
    /// </summary>
    public void remove_OnTooltip(_IPGIDXEvents_OnTooltipEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnTooltipDelegate != null && s1.m_OnTooltipDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              // Breaking here is required: after RemoveAt, index i1 and later positions have
              // shifted down by one.
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Registers an OnObjAction handler on its own helper and cookie, creating the connection point
    /// first if none is held.
    /// </summary>
    public void add_OnObjAction(_IPGIDXEvents_OnObjActionEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Set on the new helper only after Advise has filled dw1 and the cookie has been stored.
        s1.m_OnObjActionDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Undoes one add_OnObjAction for an equal delegate. A second identical subscription stays
    /// until another call removes it.
    /// </summary>
    public void remove_OnObjAction(_IPGIDXEvents_OnObjActionEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnObjActionDelegate != null && s1.m_OnObjActionDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // For example, three helpers give count 3 and no teardown; removing the final one
              // gives count 1 and releases the connection point.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds an OnDrop handler using the shared lazy lookup, Advise, and list insertion, all under
    /// the instance lock.
    /// </summary>
    public void add_OnDrop(_IPGIDXEvents_OnDropEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Only the OnDrop field is filled, so this helper is invisible to every other remove_
        // method.
        s1.m_OnDropDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes the first OnDrop helper whose delegate equals h and unadvises it. Nothing happens
    /// when the list is null.
    /// </summary>
    public void remove_OnDrop(_IPGIDXEvents_OnDropEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnDropDelegate != null && s1.m_OnDropDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                // After this release the provider returns to its initial state, and a later add_
                // of any event looks the connection point up again.
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds a GetAuth handler. Because Advise runs before the list insertion, a failed Advise
    /// leaves the list unchanged and the lock released.
    /// </summary>
    public void add_GetAuth(_IPGIDXEvents_GetAuthEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // The helper keeps both the cookie and the GetAuth delegate; remove_GetAuth needs both,
        // one to find the helper and one to unadvise it.
        s1.m_GetAuthDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes one GetAuth subscription equal to h, searching from the oldest helper forward.
    /// </summary>
    public void remove_GetAuth(_IPGIDXEvents_GetAuthEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_GetAuthDelegate != null && s1.m_GetAuthDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // Teardown here also covers subscriptions made through other add_ methods, because
              // all of them share this list.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Subscribes an OnDocOpen handler with its own helper and cookie on the shared connection
    /// point.
    /// </summary>
    public void add_OnDocOpen(_IPGIDXEvents_OnDocOpenEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // The OnDocOpen delegate is the only one this helper holds, which is what remove_OnDocOpen
        // relies on to match it.
        s1.m_OnDocOpenDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Ends the first OnDocOpen subscription whose delegate equals h; other OnDocOpen helpers stay
    /// registered.
    /// </summary>
    public void remove_OnDocOpen(_IPGIDXEvents_OnDocOpenEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnDocOpenDelegate != null && s1.m_OnDocOpenDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              // Unadvise uses the cookie saved by add_OnDocOpen, which ends only this helper's
              // registration.
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds an OnDocSave handler; a new registration is created even if an equal handler is already
    /// subscribed.
    /// </summary>
    public void add_OnDocSave(_IPGIDXEvents_OnDocSaveEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Stored after Advise, so every helper in the list carries a cookie from a successful
        // registration.
        s1.m_OnDocSaveDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes a single OnDocSave helper equal to h, unadvises it, and releases the connection
    /// point if no helpers remain.
    /// </summary>
    public void remove_OnDocSave(_IPGIDXEvents_OnDocSaveEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnDocSaveDelegate != null && s1.m_OnDocSaveDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // count <= 1 also covers the case where this was the only helper in the list.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds an OnDocClose handler, running Init first when no connection point is held.
    /// </summary>
    public void add_OnDocClose(_IPGIDXEvents_OnDocCloseEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Marks this helper as the OnDocClose subscription for h.
        s1.m_OnDocCloseDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes the first matching OnDocClose helper. The list and the connection point are released
    /// together when it was the last helper.
    /// </summary>
    public void remove_OnDocClose(_IPGIDXEvents_OnDocCloseEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnDocCloseDelegate != null && s1.m_OnDocCloseDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              // The helper was removed just before this call, so an exception from Unadvise cannot
              // leave a stale entry in the list.
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Registers an OnWriteDescr handler through a new sink helper advised on the shared connection
    /// point.
    /// </summary>
    public void add_OnWriteDescr(_IPGIDXEvents_OnWriteDescrEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Only the OnWriteDescr field is set, which lets remove_OnWriteDescr find this helper.
        s1.m_OnWriteDescrDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes one OnWriteDescr subscription equal to h and ends its Advise registration.
    /// </summary>
    public void remove_OnWriteDescr(_IPGIDXEvents_OnWriteDescrEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnWriteDescrDelegate != null && s1.m_OnWriteDescrDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // Example: after two add_OnWriteDescr calls with the same h, the first remove sees
              // count 2 and keeps the connection point, and the second sees count 1 and releases
              // it.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds an OnTool handler following the same lazy lookup, Advise, and store sequence under the
    /// lock.
    /// </summary>
    public void add_OnTool(_IPGIDXEvents_OnToolEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // The helper now links cookie dw1 to this OnTool delegate.
        s1.m_OnToolDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Drops the earliest OnTool helper equal to h and unadvises its cookie.
    /// </summary>
    public void remove_OnTool(_IPGIDXEvents_OnToolEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnToolDelegate != null && s1.m_OnToolDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              // Exits after one removal so the loop does not read past the shortened list.
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Subscribes a BeforeProcBody handler with its own registration on the shared connection
    /// point.
    /// </summary>
    public void add_BeforeProcBody(_IPGIDXEvents_BeforeProcBodyEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // This field is what remove_BeforeProcBody compares against h.
        s1.m_BeforeProcBodyDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes one BeforeProcBody subscription equal to h; subscriptions of other events are
    /// unaffected unless this was the last helper.
    /// </summary>
    public void remove_BeforeProcBody(_IPGIDXEvents_BeforeProcBodyEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_BeforeProcBodyDelegate != null && s1.m_BeforeProcBodyDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // The size is compared as it was before RemoveAt, so 1 here means the list is now
              // empty.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Subscribes an AfterProcBody handler, independent of any BeforeProcBody subscription for the
    /// same target.
    /// </summary>
    public void add_AfterProcBody(_IPGIDXEvents_AfterProcBodyEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Assigned after the cookie, so the stored helper always has both fields filled.
        s1.m_AfterProcBodyDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes the first AfterProcBody helper equal to h and ends its registration.
    /// </summary>
    public void remove_AfterProcBody(_IPGIDXEvents_AfterProcBodyEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_AfterProcBodyDelegate != null && s1.m_AfterProcBodyDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                // Resetting the list to null makes the guard at the top of every remove_ method
                // skip the search until the next add.
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds an OnMacro handler via a new helper, advising it before storing it in the shared list.
    /// </summary>
    public void add_OnMacro(_IPGIDXEvents_OnMacroEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Records h as this helper's only delegate.
        s1.m_OnMacroDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes one OnMacro subscription equal to h, starting from the oldest helper.
    /// </summary>
    public void remove_OnMacro(_IPGIDXEvents_OnMacroEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnMacroDelegate != null && s1.m_OnMacroDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // Only the last remaining helper triggers release of the connection point.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Registers an OnBeginTrans handler with its own cookie.
    /// </summary>
    public void add_OnBeginTrans(_IPGIDXEvents_OnBeginTransEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // This helper is matched later through its OnBeginTrans delegate alone.
        s1.m_OnBeginTransDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Unsubscribes the first OnBeginTrans helper equal to h.
    /// </summary>
    public void remove_OnBeginTrans(_IPGIDXEvents_OnBeginTransEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnBeginTransDelegate != null && s1.m_OnBeginTransDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              if (count <= 1)
              {
                // Releases the wrapper's reference; the next add_ starts again from Init.
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Registers an OnCommitTrans handler on the shared connection point.
    /// </summary>
    public void add_OnCommitTrans(_IPGIDXEvents_OnCommitTransEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Ties this helper's cookie to the OnCommitTrans delegate h.
        s1.m_OnCommitTransDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes one OnCommitTrans subscription matching h, unadvising it by its stored cookie.
    /// </summary>
    public void remove_OnCommitTrans(_IPGIDXEvents_OnCommitTransEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnCommitTransDelegate != null && s1.m_OnCommitTransDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // Teardown happens only when the list held just this helper.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Registers an OnUndoTrans handler on its own new helper.
    /// </summary>
    public void add_OnUndoTrans(_IPGIDXEvents_OnUndoTransEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Only this field identifies the helper as an OnUndoTrans subscription.
        s1.m_OnUndoTransDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes the first OnUndoTrans helper equal to h.
    /// </summary>
    public void remove_OnUndoTrans(_IPGIDXEvents_OnUndoTransEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnUndoTransDelegate != null && s1.m_OnUndoTransDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // A list of size 1 before removal means no subscriptions remain afterwards.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Subscribes an OnDisconnect handler through a fresh helper and its own Advise cookie.
    /// </summary>
    public void add_OnDisconnect(_IPGIDXEvents_OnDisconnectEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Set once the helper has a valid cookie from Advise.
        s1.m_OnDisconnectDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Ends one OnDisconnect subscription equal to h, if one exists.
    /// </summary>
    public void remove_OnDisconnect(_IPGIDXEvents_OnDisconnectEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnDisconnectDelegate != null && s1.m_OnDisconnectDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // Releasing here frees the connection point only after its last registration has
              // been unadvised.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Registers an OnCheckIn handler on the shared connection point, calling Init first if needed.
    /// </summary>
    public void add_OnCheckIn(_IPGIDXEvents_OnCheckInEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Stores h as this helper's OnCheckIn delegate.
        s1.m_OnCheckInDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes the first helper whose OnCheckIn delegate equals h.
    /// </summary>
    public void remove_OnCheckIn(_IPGIDXEvents_OnCheckInEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnCheckInDelegate != null && s1.m_OnCheckInDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // Teardown runs only when this helper was the only one in the list.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Adds an OnSocketSend handler with a separate registration.
    /// </summary>
    public void add_OnSocketSend(_IPGIDXEvents_OnSocketSendEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // The OnSocketSend field is what remove_OnSocketSend matches on.
        s1.m_OnSocketSendDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes one OnSocketSend subscription equal to h and unadvises it.
    /// </summary>
    public void remove_OnSocketSend(_IPGIDXEvents_OnSocketSendEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnSocketSendDelegate != null && s1.m_OnSocketSendDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // The count before removal decides whether the connection point is released.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Subscribes an OnCBTEvent handler through its own helper and cookie.
    /// </summary>
    public void add_OnCBTEvent(_IPGIDXEvents_OnCBTEventEventHandler h)
    {
      IConnectionPoint I1;
      Monitor.Enter(this);
      try
      {
        if (m_ConnectionPoint == null) Init();
        _IPGIDXEvents_SinkHelper s1 = new _IPGIDXEvents_SinkHelper();
        Int32 dw1;
        I1 = this.m_ConnectionPoint;
        I1.Advise(s1, out dw1);
        s1.m_dwCookie = dw1;
        // Marks this helper as the OnCBTEvent subscription for h.
        s1.m_OnCBTEventDelegate = h;
        m_aEventSinkHelpers.Add(s1);
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Removes the first OnCBTEvent helper equal to h, then releases everything if it was the last
    /// helper.
    /// </summary>
    public void remove_OnCBTEvent(_IPGIDXEvents_OnCBTEventEventHandler h)
    {
      Monitor.Enter(this);
      try
      {
        if (m_aEventSinkHelpers != null)
        {
          Int32 count;
          count = this.m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1;
            s1 = (_IPGIDXEvents_SinkHelper)this.m_aEventSinkHelpers[i1];
            if (s1.m_OnCBTEventDelegate != null && s1.m_OnCBTEventDelegate.Equals(h))
            {
              m_aEventSinkHelpers.RemoveAt(i1);
              m_ConnectionPoint.Unadvise(s1.m_dwCookie);
              // A count of 1 means the removed helper was the last subscription of any event.
              if (count <= 1)
              {
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
              }
              break;
            }
          }
        }
      }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Only stores the container. No connection point is looked up until the first add_ call. The
    /// cast throws if the object does not support IConnectionPointContainer.
    /// </summary>
    public _IPGIDXEvents_EventProvider(Object container)
    {
      this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
    }

    public void Dispose()
    {
      // Release runs first, while the instance is still fully usable.
      Release();
      // Tells the runtime not to run a finalizer for this instance once it has been disposed
      // explicitly.
      GC.SuppressFinalize(this);
    }
  }
}
