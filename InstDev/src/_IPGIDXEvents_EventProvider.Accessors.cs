/*
 * Completes the COM event provider behind the IDE object's events. Each managed event of
 * _IPGIDXEvents_Event is implemented explicitly and hands its add and remove to the class's add_
 * and remove_ methods of the same name. Teardown withdraws whatever sinks are still advised. The
 * state these parts share is the connection point and the list of sink helpers, each helper
 * carrying the cookie that Unadvise takes. Release holds the provider's monitor while it reads and
 * clears that state, and the finalizer calls it last.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace InstDev
{
  internal sealed partial class _IPGIDXEvents_EventProvider
  {
    /// <summary>
    /// Explicit implementations, so the events are reached only through the _IPGIDXEvents_Event
    /// interface; every accessor below follows this same forwarding pattern.
    /// </summary>
    event _IPGIDXEvents_OnTransactionEventHandler _IPGIDXEvents_Event.OnTransaction { add { add_OnTransaction(value); } remove { remove_OnTransaction(value); } }
    event _IPGIDXEvents_OnContextMenuEventHandler _IPGIDXEvents_Event.OnContextMenu { add { add_OnContextMenu(value); } remove { remove_OnContextMenu(value); } }
    event _IPGIDXEvents_OnActionEventHandler _IPGIDXEvents_Event.OnAction { add { add_OnAction(value); } remove { remove_OnAction(value); } }
    event _IPGIDXEvents_OnTooltipEventHandler _IPGIDXEvents_Event.OnTooltip { add { add_OnTooltip(value); } remove { remove_OnTooltip(value); } }
    event _IPGIDXEvents_OnObjActionEventHandler _IPGIDXEvents_Event.OnObjAction { add { add_OnObjAction(value); } remove { remove_OnObjAction(value); } }
    event _IPGIDXEvents_OnDropEventHandler _IPGIDXEvents_Event.OnDrop { add { add_OnDrop(value); } remove { remove_OnDrop(value); } }
    event _IPGIDXEvents_GetAuthEventHandler _IPGIDXEvents_Event.GetAuth { add { add_GetAuth(value); } remove { remove_GetAuth(value); } }
    event _IPGIDXEvents_OnDocOpenEventHandler _IPGIDXEvents_Event.OnDocOpen { add { add_OnDocOpen(value); } remove { remove_OnDocOpen(value); } }
    event _IPGIDXEvents_OnDocSaveEventHandler _IPGIDXEvents_Event.OnDocSave { add { add_OnDocSave(value); } remove { remove_OnDocSave(value); } }
    event _IPGIDXEvents_OnDocCloseEventHandler _IPGIDXEvents_Event.OnDocClose { add { add_OnDocClose(value); } remove { remove_OnDocClose(value); } }
    event _IPGIDXEvents_OnWriteDescrEventHandler _IPGIDXEvents_Event.OnWriteDescr { add { add_OnWriteDescr(value); } remove { remove_OnWriteDescr(value); } }
    event _IPGIDXEvents_OnToolEventHandler _IPGIDXEvents_Event.OnTool { add { add_OnTool(value); } remove { remove_OnTool(value); } }
    event _IPGIDXEvents_BeforeProcBodyEventHandler _IPGIDXEvents_Event.BeforeProcBody { add { add_BeforeProcBody(value); } remove { remove_BeforeProcBody(value); } }
    event _IPGIDXEvents_AfterProcBodyEventHandler _IPGIDXEvents_Event.AfterProcBody { add { add_AfterProcBody(value); } remove { remove_AfterProcBody(value); } }
    event _IPGIDXEvents_OnMacroEventHandler _IPGIDXEvents_Event.OnMacro { add { add_OnMacro(value); } remove { remove_OnMacro(value); } }
    event _IPGIDXEvents_OnBeginTransEventHandler _IPGIDXEvents_Event.OnBeginTrans { add { add_OnBeginTrans(value); } remove { remove_OnBeginTrans(value); } }
    event _IPGIDXEvents_OnCommitTransEventHandler _IPGIDXEvents_Event.OnCommitTrans { add { add_OnCommitTrans(value); } remove { remove_OnCommitTrans(value); } }
    event _IPGIDXEvents_OnUndoTransEventHandler _IPGIDXEvents_Event.OnUndoTrans { add { add_OnUndoTrans(value); } remove { remove_OnUndoTrans(value); } }
    event _IPGIDXEvents_OnDisconnectEventHandler _IPGIDXEvents_Event.OnDisconnect { add { add_OnDisconnect(value); } remove { remove_OnDisconnect(value); } }
    event _IPGIDXEvents_OnCheckInEventHandler _IPGIDXEvents_Event.OnCheckIn { add { add_OnCheckIn(value); } remove { remove_OnCheckIn(value); } }
    event _IPGIDXEvents_OnSocketSendEventHandler _IPGIDXEvents_Event.OnSocketSend { add { add_OnSocketSend(value); } remove { remove_OnSocketSend(value); } }
    event _IPGIDXEvents_OnCBTEventEventHandler _IPGIDXEvents_Event.OnCBTEvent { add { add_OnCBTEvent(value); } remove { remove_OnCBTEvent(value); } }

    /// <summary>
    /// Finalization step: withdraws every sink still advised and releases the connection point.
    /// Dispose runs it directly; the destructor runs it when Dispose was never called.
    /// </summary>
    private void Release()
    {
      // Enter here pairs with Exit in the finally block, so the monitor is let go even when a COM
      // call throws.
      Monitor.Enter(this);
      try
      {
        // Release clears this field at its end, so a later run finds null and does nothing.
        if (m_ConnectionPoint != null)
        {
          // The count is read once; each element is cast to _IPGIDXEvents_SinkHelper, so the list
          // must hold only those helpers.
          Int32 count = m_aEventSinkHelpers.Count;
          for (Int32 i1 = 0; i1 < count; i1++)
          {
            _IPGIDXEvents_SinkHelper s1 = (_IPGIDXEvents_SinkHelper)m_aEventSinkHelpers[i1];
            m_ConnectionPoint.Unadvise(s1.m_dwCookie);
          }
          // Drops this wrapper's reference to the COM connection point, then clears both fields.
          Marshal.ReleaseComObject(m_ConnectionPoint);
          m_ConnectionPoint = null;
          m_aEventSinkHelpers = null;
        }
      }
      catch (Exception) { }
      finally { Monitor.Exit(this); }
    }

    /// <summary>
    /// Runs on the finalizer thread, where an exception would end the process; Release's empty
    /// catch keeps that from happening.
    /// </summary>
    ~_IPGIDXEvents_EventProvider()
    {
      Release();
    }
  }
}
