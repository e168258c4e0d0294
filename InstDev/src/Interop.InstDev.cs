/*
 * Receives calls made through the _IPGIDXEvents interface and hands each one to a delegate kept in
 * a public field of the same instance. The code holding the instance assigns those fields. Each
 * interface method checks its own field and, when a delegate is present, invokes it with the same
 * arguments in the same order; otherwise the call does nothing. The fields are the only state, and
 * the only ordering need is that a delegate must be assigned before the event it should receive
 * arrives.
 */
namespace InstDev
{

    /// <summary>
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so COM callers
    /// reach this object only through the interfaces it implements, here _IPGIDXEvents.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IPGIDXEvents_SinkHelper : _IPGIDXEvents
    {

        /// <summary>
        /// Set to 0 by the constructor; none of the event methods below read or change it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Each m_...Delegate field backs exactly one interface method. Null means that event is
        /// dropped. A combined multicast delegate makes every subscriber run, in invocation-list
        /// order, for one incoming call.
        /// </summary>
        public _IPGIDXEvents_OnTransactionEventHandler m_OnTransactionDelegate;

        public _IPGIDXEvents_OnContextMenuEventHandler m_OnContextMenuDelegate;

        public _IPGIDXEvents_OnActionEventHandler m_OnActionDelegate;

        public _IPGIDXEvents_OnTooltipEventHandler m_OnTooltipDelegate;

        public _IPGIDXEvents_OnObjActionEventHandler m_OnObjActionDelegate;

        public _IPGIDXEvents_OnDropEventHandler m_OnDropDelegate;

        public _IPGIDXEvents_GetAuthEventHandler m_GetAuthDelegate;

        public _IPGIDXEvents_OnDocOpenEventHandler m_OnDocOpenDelegate;

        public _IPGIDXEvents_OnDocSaveEventHandler m_OnDocSaveDelegate;

        public _IPGIDXEvents_OnDocCloseEventHandler m_OnDocCloseDelegate;

        public _IPGIDXEvents_OnWriteDescrEventHandler m_OnWriteDescrDelegate;

        public _IPGIDXEvents_OnToolEventHandler m_OnToolDelegate;

        public _IPGIDXEvents_BeforeProcBodyEventHandler m_BeforeProcBodyDelegate;

        public _IPGIDXEvents_AfterProcBodyEventHandler m_AfterProcBodyDelegate;

        public _IPGIDXEvents_OnMacroEventHandler m_OnMacroDelegate;

        public _IPGIDXEvents_OnBeginTransEventHandler m_OnBeginTransDelegate;

        public _IPGIDXEvents_OnCommitTransEventHandler m_OnCommitTransDelegate;

        public _IPGIDXEvents_OnUndoTransEventHandler m_OnUndoTransDelegate;

        public _IPGIDXEvents_OnDisconnectEventHandler m_OnDisconnectDelegate;

        public _IPGIDXEvents_OnCheckInEventHandler m_OnCheckInDelegate;

        public _IPGIDXEvents_OnSocketSendEventHandler m_OnSocketSendDelegate;

        public _IPGIDXEvents_OnCBTEventEventHandler m_OnCBTEventDelegate;


        /// <summary>
        /// Passes all six values through unchanged. If a subscriber throws, the exception leaves
        /// this method and reaches whoever called the interface method, and later subscribers in a
        /// multicast list do not run.
        /// </summary>
        public void OnTransaction(int iMajorType, int iMinorType, int iObjType, int lObject, int lTransNo, bool blSave)
        {
            // With no delegate assigned the call returns silently; the same null check guards
            // every method below.
            if (this.m_OnTransactionDelegate != null)
            {
                this.m_OnTransactionDelegate(iMajorType, iMinorType, iObjType, lObject, lTransNo, blSave);
                return;
            }
        }

        public void OnContextMenu(int lTransNo)
        {
            if (this.m_OnContextMenuDelegate != null)
            {
                this.m_OnContextMenuDelegate(lTransNo);
                return;
            }
        }

        public void OnAction(int iActionType, int lTransNo, string sText)
        {
            if (this.m_OnActionDelegate != null)
            {
                this.m_OnActionDelegate(iActionType, lTransNo, sText);
                return;
            }
        }

        /// <summary>
        /// The parameter name iResponce is kept as declared, so the handler's delegate type must
        /// match it positionally, not by spelling.
        /// </summary>
        public void OnTooltip(int iResponce, string sText)
        {
            if (this.m_OnTooltipDelegate != null)
            {
                this.m_OnTooltipDelegate(iResponce, sText);
                return;
            }
        }

        public void OnObjAction(int iActionType, int lTransNo, int lObject)
        {
            if (this.m_OnObjActionDelegate != null)
            {
                this.m_OnObjActionDelegate(iActionType, lTransNo, lObject);
                return;
            }
        }

        /// <summary>
        /// The five integers keep the order format, action, target, target path, data, and the
        /// delegate type fixes that order for handlers.
        /// </summary>
        public void OnDrop(int iFormat, int iAction, int iTarget, int lTargetPath, int lData)
        {
            if (this.m_OnDropDelegate != null)
            {
                this.m_OnDropDelegate(iFormat, iAction, iTarget, lTargetPath, lData);
                return;
            }
        }

        /// <summary>
        /// Returns nothing to its caller, so a handler here can only receive the three integers.
        /// </summary>
        public void GetAuth(int Type, int Recname, int iVal)
        {
            if (this.m_GetAuthDelegate != null)
            {
                this.m_GetAuthDelegate(Type, Recname, iVal);
                return;
            }
        }

        public void OnDocOpen(int lDocObject)
        {
            if (this.m_OnDocOpenDelegate != null)
            {
                this.m_OnDocOpenDelegate(lDocObject);
                return;
            }
        }

        public void OnDocSave(int lDocObject)
        {
            if (this.m_OnDocSaveDelegate != null)
            {
                this.m_OnDocSaveDelegate(lDocObject);
                return;
            }
        }

        public void OnDocClose(int lDocObject)
        {
            if (this.m_OnDocCloseDelegate != null)
            {
                this.m_OnDocCloseDelegate(lDocObject);
                return;
            }
        }

        public void OnWriteDescr(int lDesrLink, string sText)
        {
            if (this.m_OnWriteDescrDelegate != null)
            {
                this.m_OnWriteDescrDelegate(lDesrLink, sText);
                return;
            }
        }

        public void OnTool(string toolName)
        {
            if (this.m_OnToolDelegate != null)
            {
                this.m_OnToolDelegate(toolName);
                return;
            }
        }

        /// <summary>
        /// BeforeProcBody and AfterProcBody use separate fields, so a handler can be attached to
        /// one without the other.
        /// </summary>
        public void BeforeProcBody(int log_class)
        {
            if (this.m_BeforeProcBodyDelegate != null)
            {
                this.m_BeforeProcBodyDelegate(log_class);
                return;
            }
        }

        public void AfterProcBody(int log_class)
        {
            if (this.m_AfterProcBodyDelegate != null)
            {
                this.m_AfterProcBodyDelegate(log_class);
                return;
            }
        }

        public void OnMacro(int nAction, string Parameter, string Value)
        {
            if (this.m_OnMacroDelegate != null)
            {
                this.m_OnMacroDelegate(nAction, Parameter, Value);
                return;
            }
        }

        public void OnBeginTrans(int lTransNo)
        {
            if (this.m_OnBeginTransDelegate != null)
            {
                this.m_OnBeginTransDelegate(lTransNo);
                return;
            }
        }

        /// <summary>
        /// Argument order differs from OnTransaction: here the transaction number comes first,
        /// followed by major type, minor type, object type and object.
        /// </summary>
        public void OnCommitTrans(int lTransNo, int iMajorType, int iMinorType, int iObjType, int lObject)
        {
            if (this.m_OnCommitTransDelegate != null)
            {
                this.m_OnCommitTransDelegate(lTransNo, iMajorType, iMinorType, iObjType, lObject);
                return;
            }
        }

        /// <summary>
        /// Forwards the transaction number together with the undo level as two plain integers.
        /// </summary>
        public void OnUndoTrans(int lTransNo, int lUndoLevel)
        {
            if (this.m_OnUndoTransDelegate != null)
            {
                this.m_OnUndoTransDelegate(lTransNo, lUndoLevel);
                return;
            }
        }

        /// <summary>
        /// Takes no arguments, so its delegate is invoked with none.
        /// </summary>
        public void OnDisconnect()
        {
            if (this.m_OnDisconnectDelegate != null)
            {
                this.m_OnDisconnectDelegate();
                return;
            }
        }

        public void OnCheckIn(int iLibMajorType, int iLibMinorType, int iLibObjType)
        {
            if (this.m_OnCheckInDelegate != null)
            {
                this.m_OnCheckInDelegate(iLibMajorType, iLibMinorType, iLibObjType);
                return;
            }
        }

        /// <summary>
        /// Buffer is passed by reference. If the handler assigns a new array to its parameter, that
        /// array is what this method's caller finds in Buffer after the call. With no handler, the
        /// caller's array is left as it was.
        /// </summary>
        public void OnSocketSend(ref System.Array Buffer)
        {
            if (this.m_OnSocketSendDelegate != null)
            {
                this.m_OnSocketSendDelegate(ref Buffer);
                return;
            }
        }

        /// <summary>
        /// All eight values arrive as strings, including the time and the point coordinates, so any
        /// numeric use needs parsing inside the handler.
        /// </summary>
        public void OnCBTEvent(string hCode, string wParam, string lParam, string nCode, string time, string pt_x, string pt_y, string menu)
        {
            if (this.m_OnCBTEventDelegate != null)
            {
                this.m_OnCBTEventDelegate(hCode, wParam, lParam, nCode, time, pt_x, pt_y, menu);
                return;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a sink. It starts with the cookie at
        /// 0 and every delegate null, matching the fields' default values, so each event is a no-op
        /// until its field is assigned.
        /// </summary>
        internal _IPGIDXEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnTransactionDelegate = null;
            this.m_OnContextMenuDelegate = null;
            this.m_OnActionDelegate = null;
            this.m_OnTooltipDelegate = null;
            this.m_OnObjActionDelegate = null;
            this.m_OnDropDelegate = null;
            this.m_GetAuthDelegate = null;
            this.m_OnDocOpenDelegate = null;
            this.m_OnDocSaveDelegate = null;
            this.m_OnDocCloseDelegate = null;
            this.m_OnWriteDescrDelegate = null;
            this.m_OnToolDelegate = null;
            this.m_BeforeProcBodyDelegate = null;
            this.m_AfterProcBodyDelegate = null;
            this.m_OnMacroDelegate = null;
            this.m_OnBeginTransDelegate = null;
            this.m_OnCommitTransDelegate = null;
            this.m_OnUndoTransDelegate = null;
            this.m_OnDisconnectDelegate = null;
            this.m_OnCheckInDelegate = null;
            this.m_OnSocketSendDelegate = null;
            this.m_OnCBTEventDelegate = null;
        }

    }

}
