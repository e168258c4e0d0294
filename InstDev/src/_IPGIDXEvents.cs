using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace InstDev
{
    /// <summary>
    /// Dispatch-only event source interface. Hosts bind to it by DispId, so changing a DispId or a
    /// parameter order breaks existing sinks.
    /// </summary>
    [ComImport]
    [Guid("E7682DC5-6B70-11D3-92E7-1EFDB0000000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IPGIDXEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnTransaction([In] int TrID, [In] int ObjID, [In] int UType, [In] int PropIdx, [In] int Index, [In] bool WasOpen);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void OnContextMenu([In] int ObjID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void OnAction([In] int TrID, [In] int ObjID, [In, MarshalAs(UnmanagedType.BStr)] string CmdCode);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void OnTooltip([In] int ObjID, [In, MarshalAs(UnmanagedType.BStr)] string Text);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void OnObjAction([In] int ObjID, [In] int ActionID, [In] int TrID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void OnDrop([In] int ObjID, [In] int objDrop, [In] int KeyState, [In] int Execute, [In] int TrID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void GetAuth([In] int ObjID, [In] int AuType, [In] int AuIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void OnDocOpen([In] int DocID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void OnDocSave([In] int DocID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void OnDocClose([In] int DocID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void OnWriteDescr([In] int ObjID, [In, MarshalAs(UnmanagedType.BStr)] string Text);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void OnTool([In, MarshalAs(UnmanagedType.BStr)] string CmdCode);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void BeforeProcBody([In] int ProcID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        void AfterProcBody([In] int ProcID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void OnMacro([In] int ObjID, [In, MarshalAs(UnmanagedType.BStr)] string Macro, [In, MarshalAs(UnmanagedType.BStr)] string Line);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void OnBeginTrans([In] int TrID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void OnCommitTrans([In] int TrID, [In] int ObjID, [In] int UType, [In] int PropIdx, [In] int Index);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void OnUndoTrans([In] int TrID, [In] int ObjID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void OnDisconnect();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void OnCheckIn([In] int ObjID, [In] int LockType, [In] int LockAction);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void OnSocketSend([In, Out] ref System.Array Buffer);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        void OnCBTEvent([In, MarshalAs(UnmanagedType.BStr)] string EventClass, [In, MarshalAs(UnmanagedType.BStr)] string EventType, [In, MarshalAs(UnmanagedType.BStr)] string ObjID, [In, MarshalAs(UnmanagedType.BStr)] string ViewID, [In, MarshalAs(UnmanagedType.BStr)] string Par1, [In, MarshalAs(UnmanagedType.BStr)] string Par2, [In, MarshalAs(UnmanagedType.BStr)] string Par3, [In, MarshalAs(UnmanagedType.BStr)] string Par4);
    }
}
