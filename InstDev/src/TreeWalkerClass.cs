using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace InstDev
{
    /// <summary>
    /// COM class wrapping the object-tree walker. Every member is an extern stub, so calls go to
    /// the registered COM server and none of the behaviour is in managed code.
    /// </summary>
    [ComImport]
    [Guid("EB01ADE4-6B42-11D3-92F9-16C28A000000")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class TreeWalkerClass : ITreeWalker, TreeWalker
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void SetRoot([In] int ObjID, [In] int Type = 0, [In] int TypeMask = -65536, [In] short MaxLevels = (short)9999, [In] int flFlt = 0);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern int GetNextObject();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void Reset();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern bool Find([In] int ObjID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern int FindCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern int FindDerived([In] int ObjID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern int FindLinked([In] int ObjID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern int FindIndex([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern void GetList([In, Out, MarshalAs(UnmanagedType.Struct)] ref object list);
    }
}
