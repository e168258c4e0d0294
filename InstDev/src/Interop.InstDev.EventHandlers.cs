namespace InstDev {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnCheckInEventHandler(
                [In] int ObjID, 
                [In] int LockType, 
                [In] int LockAction);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnTransactionEventHandler(
                [In] int TrID, 
                [In] int ObjID, 
                [In] int UType, 
                [In] int PropIdx, 
                [In] int Index, 
                [In] bool WasOpen);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnCommitTransEventHandler(
                [In] int TrID, 
                [In] int ObjID, 
                [In] int UType, 
                [In] int PropIdx, 
                [In] int Index);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnBeginTransEventHandler(
                [In] int TrID);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnUndoTransEventHandler(
                [In] int TrID, 
                [In] int ObjID);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_GetAuthEventHandler(
                [In] int ObjID, 
                [In] int AuType, 
                [In] int AuIndex);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnObjActionEventHandler(
                [In] int ObjID, 
                [In] int ActionID, 
                [In] int TrID);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnDropEventHandler(
                [In] int ObjID, 
                [In] int objDrop, 
                [In] int KeyState, 
                [In] int Execute, 
                [In] int TrID);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnSocketSendEventHandler(
                [In, Out] ref System.Array Buffer);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnDisconnectEventHandler();
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnContextMenuEventHandler(
                [In] int ObjID);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnDocOpenEventHandler(
                [In] int DocID);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnDocCloseEventHandler(
                [In] int DocID);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnDocSaveEventHandler(
                [In] int DocID);

    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnActionEventHandler(
                [In] int TrID, 
                [In] int ObjID, 
                [In, MarshalAs(UnmanagedType.BStr)] string CmdCode);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnTooltipEventHandler(
                [In] int ObjID, 
                [In, MarshalAs(UnmanagedType.BStr)] string Text);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnWriteDescrEventHandler(
                [In] int ObjID, 
                [In, MarshalAs(UnmanagedType.BStr)] string Text);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnToolEventHandler(
                [In, MarshalAs(UnmanagedType.BStr)] string CmdCode);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnMacroEventHandler(
                [In] int ObjID, 
                [In, MarshalAs(UnmanagedType.BStr)] string Macro, 
                [In, MarshalAs(UnmanagedType.BStr)] string Line);
    
    /// <summary>
    ///EventInterface _IPGIDXEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_OnCBTEventEventHandler(
                [In, MarshalAs(UnmanagedType.BStr)] string EventClass, 
                [In, MarshalAs(UnmanagedType.BStr)] string EventType, 
                [In, MarshalAs(UnmanagedType.BStr)] string ObjID, 
                [In, MarshalAs(UnmanagedType.BStr)] string ViewID, 
                [In, MarshalAs(UnmanagedType.BStr)] string Par1, 
                [In, MarshalAs(UnmanagedType.BStr)] string Par2, 
                [In, MarshalAs(UnmanagedType.BStr)] string Par3, 
                [In, MarshalAs(UnmanagedType.BStr)] string Par4);
}
