using System.Runtime.InteropServices;

namespace InstDev
{
    /// <summary>
    /// Managed event view of the _IPGIDXEvents source interface: one event per method of it. On a
    /// COM object the runtime hands the subscriptions to _IPGIDXEvents_EventProvider, which connects
    /// sink helpers to the object's connection point.
    /// </summary>
    [ComEventInterface(typeof(_IPGIDXEvents), typeof(_IPGIDXEvents_EventProvider))]
    [TypeLibType((short)16)]
    [ComVisible(false)]
    public interface _IPGIDXEvents_Event
    {
        event _IPGIDXEvents_OnTransactionEventHandler OnTransaction;
        event _IPGIDXEvents_OnContextMenuEventHandler OnContextMenu;
        event _IPGIDXEvents_OnActionEventHandler OnAction;
        event _IPGIDXEvents_OnTooltipEventHandler OnTooltip;
        event _IPGIDXEvents_OnObjActionEventHandler OnObjAction;
        event _IPGIDXEvents_OnDropEventHandler OnDrop;
        event _IPGIDXEvents_GetAuthEventHandler GetAuth;
        event _IPGIDXEvents_OnDocOpenEventHandler OnDocOpen;
        event _IPGIDXEvents_OnDocSaveEventHandler OnDocSave;
        event _IPGIDXEvents_OnDocCloseEventHandler OnDocClose;
        event _IPGIDXEvents_OnWriteDescrEventHandler OnWriteDescr;
        event _IPGIDXEvents_OnToolEventHandler OnTool;
        event _IPGIDXEvents_BeforeProcBodyEventHandler BeforeProcBody;
        event _IPGIDXEvents_AfterProcBodyEventHandler AfterProcBody;
        event _IPGIDXEvents_OnMacroEventHandler OnMacro;
        event _IPGIDXEvents_OnBeginTransEventHandler OnBeginTrans;
        event _IPGIDXEvents_OnCommitTransEventHandler OnCommitTrans;
        event _IPGIDXEvents_OnUndoTransEventHandler OnUndoTrans;
        event _IPGIDXEvents_OnDisconnectEventHandler OnDisconnect;
        event _IPGIDXEvents_OnCheckInEventHandler OnCheckIn;
        event _IPGIDXEvents_OnSocketSendEventHandler OnSocketSend;
        event _IPGIDXEvents_OnCBTEventEventHandler OnCBTEvent;
    }
}
