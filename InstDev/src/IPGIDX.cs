#pragma warning disable CS1591

namespace InstDev
{
    /// <summary>
    /// TypeLibType 4160 is 0x1040, which is FDispatchable (0x1000) plus FDual (0x40). Casting a COM
    /// object to this interface makes the runtime ask the object for this GUID, and the cast throws
    /// if the object refuses. No InterfaceType is given, so the interface is dual: early-bound
    /// calls use vtable slots in declaration order after the IDispatch slots, and late-bound calls
    /// use the DispIds. Reordering, inserting or deleting members shifts every later slot. No
    /// member sets PreserveSig, so a failing HRESULT is raised as an exception and each declared
    /// return is the hidden retval.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)4160)]
    [global::System.Runtime.InteropServices.GuidAttribute("E7682DC3-6B70-11D3-92E7-1EFDB0000000")]
    [global::System.Runtime.InteropServices.ComImport()]
    public interface IPGIDX
    {
        /// <summary>
        /// Takes nothing and hands back one int. That int has the same type as the DocID parameter
        /// of every doc* call, so callers can keep it and pass it on.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        int idNewDocument();

        /// <summary>
        /// DocPath is converted to a BSTR, so a null string is sent as a null BSTR. Quiet crosses
        /// as a VARIANT_BOOL. Its default of false is compiled into each caller:
        /// idOpenDocument(path) sends false, and changing the default here reaches older callers
        /// only once they are recompiled.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        int idOpenDocument(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string DocPath,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool Quiet = false);

        /// <summary>
        /// Returns nothing, so a failure shows up only as an exception raised from the HRESULT.
        /// Code that closes several documents should catch per call so that one failure does not
        /// skip the rest.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        void docClose(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// Takes only the integer DocID. No path is passed, so where the host writes is left to the
        /// host; docSaveAs is the call that takes a path.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        void docSave(
            [global::System.Runtime.InteropServices.InAttribute()]int DocID);

        /// <summary>
        /// The same as docSave plus a NewPath BSTR. Both arguments are required, and NewPath comes
        /// second.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        void docSaveAs(
            [global::System.Runtime.InteropServices.InAttribute()]int DocID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string NewPath);

        /// <summary>
        /// Returns an int from a DocID. objGetObjByCode, objGetObjByName and objGetObjByID take an
        /// int named RootID, so a value obtained here can be passed to them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        int docGetRootObj(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// Returns bool as a VARIANT_BOOL converted back to a managed bool. PropIdx is a short, so
        /// an int index needs an explicit cast, for example (short)5, and values above 32767 cannot
        /// be expressed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        bool objIsPropReadable(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx);

        /// <summary>
        /// Mirrors objIsPropReadable and takes the same pair of ObjID and short PropIdx. A caller
        /// can test this before objSetPropInt or the other objSetProp* calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        bool objIsPropWritable(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx);

        /// <summary>
        /// Index is an optional short that defaults to 0. Calling objGetPropInt(o, p) sends Index
        /// 0, and the result comes back through the hidden retval as an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        int objGetPropInt(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Same arguments as objGetPropInt, but the return is a BSTR. The marshaler converts it to
        /// a managed string and frees the unmanaged copy.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string objGetPropStr(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID, [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Unlike the other property getters, the ref VARIANT comes first and ObjID second, so
        /// positional callers must pass the list before the object. The value passed in is sent to
        /// the host, and whatever the host leaves in it replaces the caller's variable after the
        /// call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        void objGetPropList(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            ref object list,
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Returns a BSTR, not a System.Guid. Callers that need a Guid must parse the string
        /// themselves, and parsing will throw if the text is not in a form Guid accepts.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string objGetPropGUID(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Returns an int of the same type as ObjID. The result can therefore be passed straight
        /// into further obj* calls to walk from one object to another.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(14)]
        int objGetPropObj(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Flag is a full int here, while PropIdx elsewhere is a short. Flag values that need more
        /// than 16 bits can therefore be passed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(15)]
        bool objTestFlag(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Flag);

        /// <summary>
        /// Returns a short, in contrast to the int returned by objType. Code that stores both in
        /// one variable must widen this one.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        short objPropType(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx);

        /// <summary>
        /// Parameter order is ObjID, PropIdx, NewValue, TrID, Index. To set only Index, use a named
        /// argument: objSetPropInt(o, p, 7, Index: 2) sends TrID 0 and Index 2. Passing Index
        /// positionally would require writing TrID first.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(17)]
        void objSetPropInt(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            int NewValue,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Same order and defaults as objSetPropInt, but NewValue is a BSTR. A null NewValue is
        /// sent as a null BSTR, not as an empty string.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        void objSetPropStr(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string NewValue,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// NewValue is text, not a System.Guid. A Guid must be formatted to a string before the
        /// call, and the host receives whatever format the caller chose.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        void objSetPropGUID(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string NewValue,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// NewValue is an int, the same type the obj* getters return as object handles. The TrID
        /// default of 0 and the Index default of 0 work as in objSetPropInt.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        void objSetPropObj(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            int NewValue,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// NewValue defaults to true and comes after TrID. objSetFlag(o, f) therefore sends TrID 0
        /// and true. To send false, write objSetFlag(o, f, tr, false) or use NewValue: false.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        void objSetFlag(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Flag,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool NewValue = true);

        /// <summary>
        /// Has no value argument, unlike objSetFlag. TrID is the only optional argument and
        /// defaults to 0.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        void objResetFlag(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Flag,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID = 0);

        /// <summary>
        /// Returns an int of the same type as the TrID parameters. trCommit, trAbort and trRollback
        /// each take one such int, and so do the set, delete, add and update calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(23)]
        int docBeginTransaction(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// Takes only the TrID and returns nothing. Any error from the host comes back as an
        /// exception, so cleanup code that calls it in a finally block can itself throw.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        void trAbort(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// Takes a TrID and returns void. After it succeeds, calls that reuse the same TrID depend
        /// on host behaviour that is not visible here.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(25)]
        void trCommit(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// MsgType is a short here, while the MsgType method returns an int. A value read back from
        /// it must be cast to short before it can be passed in, and it fits only within
        /// -32768..32767.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(26)]
        void trAddMessage(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short MsgType,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Message);

        /// <summary>
        /// Takes a TrID first and an ObjID second, the reverse of the setters, where ObjID leads
        /// and TrID trails. Swapping them compiles silently because both are ints.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(27)]
        bool trIsDeleted(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Same argument order and types as trIsDeleted, TrID then ObjID, but the result is an int
        /// that can be passed where an ObjID is expected.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        int trOldVersion(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// TrName is a BSTR and the call returns nothing. A null name is sent as a null BSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(29)]
        void trSetName(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string TrName);

        /// <summary>
        /// Returns an int read from a TrID. The numeric codes it can return are not fixed by this
        /// declaration.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        int trStatus(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// TrID first, then an in/out VARIANT, the opposite of objGetPropList's order. The caller
        /// passes a variable by ref and reads the replaced value afterwards, casting it to the
        /// expected array or object type.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        void trGetMsgList(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            ref object list);

        /// <summary>
        /// Reads the text for an int MsgID, returned as a BSTR converted to string. MsgIDs may come
        /// from the list filled by trGetMsgList.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string msgMessage(
            [global::System.Runtime.InteropServices.InAttribute()]
            int MsgID);

        /// <summary>
        /// Returns an int of the ObjID type for an int MsgID. That allows a message to be followed
        /// back to an object and passed to objShowInTree or other obj* calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        int msgObject(
            [global::System.Runtime.InteropServices.InAttribute()]
            int MsgID);

        /// <summary>
        /// Returns a full int, while the MsgType parameter of trAddMessage is a short. See that
        /// call before reusing this value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        int MsgType(
            [global::System.Runtime.InteropServices.InAttribute()]
            int MsgID);

        /// <summary>
        /// Another per-message accessor on the same int MsgID. It returns an int, and its meaning
        /// is fixed by the host.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        int msgHelpId(
            [global::System.Runtime.InteropServices.InAttribute()]
            int MsgID);

        /// <summary>
        /// Four required arguments; NewTrans is a bool and has no default. Every call must state it
        /// explicitly, and it crosses as a VARIANT_BOOL.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        void idAddCommand(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Code,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Name,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Description,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool NewTrans);

        /// <summary>
        /// Returns an int. objGetObjByCode, objGetObjByName and objGetParent take an int Type
        /// together with a TypeMask, so a result read here can be passed as their Type.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        int objType(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Returns an int for an ObjID. The call is read-only and takes no TrID.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        int objModel(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Returns an int for an ObjID. trOldVersion and imgGetVersion also return ints, and code
        /// comparing them should keep them apart by source.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        int objVersion(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// TypeMask defaults to -65536, which is 0xFFFF0000 in two's complement: the upper 16 bits
        /// set and the lower 16 clear. CaseSens defaults to true. objGetObjByCode(root, "X")
        /// therefore sends Type 0, mask 0xFFFF0000 and case-sensitive matching.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        int objGetObjByCode(
            [global::System.Runtime.InteropServices.InAttribute()]
            int RootID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Code,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Type = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TypeMask = -65536,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool CaseSens = true);

        /// <summary>
        /// Takes the same RootID, Type and TypeMask as objGetObjByCode, with the same defaults of 0
        /// and 0xFFFF0000, but has no CaseSens argument. Case handling cannot be chosen from
        /// managed code.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        int objGetObjByName(
            [global::System.Runtime.InteropServices.InAttribute()]
            int RootID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Name,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Type = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TypeMask = -65536);

        /// <summary>
        /// ID is a BSTR and flUseMap defaults to false. docPrepareMap and docReleaseMap exist
        /// alongside it, so a caller that sets flUseMap true may need docPrepareMap first; the
        /// ordering rule is the host's.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(42)]
        int objGetObjByID(
            [global::System.Runtime.InteropServices.InAttribute()]
            int RootID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string ID,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool flUseMap = false);

        /// <summary>
        /// SetFocus defaults to true, so objShowInTree(o) sends true. Pass false explicitly to
        /// leave focus where it is.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(43)]
        void objShowInTree(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool SetFocus = true);

        /// <summary>
        /// TrID is required here, unlike in the setters. WarnUser defaults to true and
        /// ForceDeletion to false, so objDelete(o, tr) sends true and false.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(44)]
        void objDelete(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool WarnUser = true,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool ForceDeletion = false);

        /// <summary>
        /// Maps an ObjID to an int of the DocID type. The result can be passed to docSave, docBuild
        /// and the other doc* calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(45)]
        int objGetDocument(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Returns an int for an ObjID. The value can be passed to calls that take an int ObjID or
        /// CliAppID, but this declaration does not tie it to either.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(46)]
        int objGetApplication(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Returns an int for an ObjID, in the same shape as objGetDocument and objGetApplication.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(47)]
        int objGetLibrary(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Five optional arguments follow ObjID: Type 0, TypeMask 0xFFFF0000, Level 0, IncludeMe
        /// false and IncludeFolders false. Named arguments are the practical way to set one of the
        /// later ones without writing out the rest.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(48)]
        int objGetParent(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Type = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TypeMask = -65536,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Level = 0,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool IncludeMe = false,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool IncludeFolders = false);

        /// <summary>
        /// Returns a VARIANT_BOOL, converted to a managed bool, for an ObjID.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(49)]
        bool objIsClient(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Returns a BSTR for an ObjID, while objType returns an int for the same object. Display
        /// code reads this one; comparisons should use objType.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(50)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string objTypeName(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Both arguments are required. IconIndex is an int whose valid range is set by the host.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(51)]
        void idSetStatusMessage(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Message,
            [global::System.Runtime.InteropServices.InAttribute()]
            int IconIndex);

        /// <summary>
        /// NewText is a BSTR; a null string is sent as a null BSTR. The call returns nothing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(52)]
        void objSetTooltip(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string NewText);

        /// <summary>
        /// TrID is required and comes last. The int result goes through the hidden retval, and a
        /// failing HRESULT becomes an exception instead of a return value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(53)]
        int objAction(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int ActionID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// The second parameter is named objDrop, the same as the method, which C# allows; inside
        /// the signature it means the int. TrID is required and comes last, after KeyState.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(54)]
        void objDrop(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int objDrop,
            [global::System.Runtime.InteropServices.InAttribute()]
            int KeyState,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// Takes a DocID. docReleaseMap takes nothing, so a caller that prepares maps for several
        /// documents cannot release them one at a time through this interface.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(55)]
        void docPrepareMap(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// Takes no arguments and returns nothing. A caller that ran docPrepareMap can call it in a
        /// finally block.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(56)]
        void docReleaseMap();

        /// <summary>
        /// Both arguments are ints. DropEffect has no default and must always be supplied.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(57)]
        void objDropEffect(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int DropEffect);

        /// <summary>
        /// AuIndex is an int paired with an ObjID, and the call returns void.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(58)]
        void objDenyAuth(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int AuIndex);

        /// <summary>
        /// Takes only an ObjID. There is no TrID, unlike objAction.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(59)]
        void objCancelAction(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// The method shares its name with idOpenDocument's parameter, which causes no conflict. It
        /// returns the path for a DocID as a BSTR converted to string.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(60)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string DocPath(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// Takes nothing and returns an int of the DocID type. The result can be passed straight to
        /// the doc* calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(61)]
        int idGetActiveDoc();

        /// <summary>
        /// Returns an int for a DocID instead of a bool. Callers must know the host's codes to read
        /// the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(62)]
        int docValidate(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// Same shape as docValidate: an int DocID in and an int out through the retval.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(63)]
        int docUpdateLibraries(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// Returns a BSTR for an ObjID. The text is whatever the host stores and is not parsed
        /// here.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(64)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string dbConnectionString(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// ObjID first, then an in/out VARIANT. This order matches trGetMsgList and is the opposite
        /// of objGetPropList. The variable passed in is replaced on return.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(65)]
        void objGetRefList(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            ref object list);

        /// <summary>
        /// Descr is a BSTR and the call returns nothing. Unlike the objSetProp* calls, it takes no
        /// TrID.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(66)]
        void objSetDescr(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Descr);

        /// <summary>
        /// Flags defaults to 0 and the result is an int. dbImport(o) sends Flags 0.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(67)]
        int dbImport(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Flags = 0);

        /// <summary>
        /// Flags defaults to 0, so docBuild(d) sends 0. The int result comes back through the
        /// retval, and failures are raised as exceptions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(68)]
        int docBuild(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Flags = 0);

        /// <summary>
        /// Its only parameter is an in/out VARIANT. The caller must pass a variable by ref and cast
        /// the filled value afterwards.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(69)]
        void idListDoc(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            ref object list);

        /// <summary>
        /// image is a stdole.StdPicture marshaled as an interface pointer. Its default of null
        /// sends a null pointer, so idAddTool(c, n, d) registers no picture.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(70)]
        void idAddTool(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Code,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Name,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Description,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
            stdole.StdPicture image = null);

        /// <summary>
        /// Takes one BSTR and returns nothing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(71)]
        void idSetName(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Name);

        /// <summary>
        /// Sends one BSTR line per call. Several lines mean several calls, and each one crosses
        /// into the host.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(72)]
        void idWriteLine(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Line);

        /// <summary>
        /// Takes nothing and returns nothing. Whether it has any effect depends on when the host is
        /// asked, which this declaration does not show.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(73)]
        void idCancelDefProc();

        /// <summary>
        /// Returns a BSTR for an ObjID, converted to a managed string.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(74)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string objGetDropText(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Three required ints in the order ObjID, SrcID, TrID. They are all the same type, so the
        /// compiler cannot catch a swapped pair.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(75)]
        void objUpdate(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int SrcID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// The middle parameter is named objType, the same as another method of this interface,
        /// which C# allows. The result is an int of the ObjID type, and TrID is required.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(76)]
        int objAddChild(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int objType,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// ObjIDList is an out VARIANT, so the caller does not need to set it and must cast it
        /// after the call. The int result is separate from the list.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(77)]
        int twExecuteCheckIn(
            [global::System.Runtime.InteropServices.InAttribute()]
            int SrcDocID,
            [global::System.Runtime.InteropServices.InAttribute()]
            int DstDocID,
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            out object ObjIDList);

        /// <summary>
        /// All three paths are required BSTRs, and the bool result crosses as a VARIANT_BOOL. The
        /// DispId here is 79, while the previous call uses 77.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(79)]
        bool twSubtractFiles(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string OrgFile,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string UpdFile,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string DiffFile);

        /// <summary>
        /// Same signature as twSubtractFiles, three BSTR paths in and a bool out, with the next
        /// DispId.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(80)]
        bool twAddFiles(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string OrgFile,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string UpdFile,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string DiffFile);

        /// <summary>
        /// InBuffer is sent as a VARIANT, so a managed byte array goes as a SAFEARRAY. OutBuffer is
        /// out-only and must be cast on return. The int result travels separately.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(81)]
        int twCompressBuffer(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            object InBuffer,
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            out object OutBuffer);

        /// <summary>
        /// Takes the same VARIANT in and out as twCompressBuffer, plus a required int Length, and
        /// returns nothing. An int returned by twCompressBuffer can be passed here as Length.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(82)]
        void twExpandBuffer(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            object InBuffer,
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            out object OutBuffer,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Length);

        /// <summary>
        /// ForceTransfer and Recursive are declared int, not bool, so no VARIANT_BOOL conversion
        /// applies and the caller's integer is passed unchanged. The three inputs are VARIANTs, and
        /// OutBuffer is out-only.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(83)]
        void twGetLatestVersion(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ForceTransfer,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Recursive,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            object ParentObjIDs,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            object ObjIDs,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            object ObjVersions,
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            out object OutBuffer);

        /// <summary>
        /// ID is a BSTR looked up within a DocID. The result is an int that imgGetVersion and
        /// imgGetID take back.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(84)]
        int imgGetImageById(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string ID);

        /// <summary>
        /// Takes an int ImgID, the type imgGetImageById returns, and returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(85)]
        int imgGetVersion(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ImgID);

        /// <summary>
        /// The parameter is named ID and is an int, while the ID in imgGetImageById is a string.
        /// The call returns a bool.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(86)]
        bool imgIsImage(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ID);

        /// <summary>
        /// The reverse of imgGetImageById: an int ImgID in and a BSTR out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(87)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string imgGetID(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ImgID);

        /// <summary>
        /// Returns a bool for an ObjID, converted from VARIANT_BOOL. Callers can check it before
        /// the tw* calls that take object handles.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(90)]
        bool objIsVersionable(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// Takes a DocID and returns void. Any failure comes back as an exception.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(91)]
        void twDeleteLocks(
            [global::System.Runtime.InteropServices.InAttribute()]
            int DocID);

        /// <summary>
        /// ObjIDList is an out VARIANT filled by the host. Cast it to the expected array type after
        /// the call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(92)]
        void twGetVersionableChildren(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            out object ObjIDList);

        /// <summary>
        /// Ten arguments, none optional. Four are BSTRs, then Overwrite (bool) and StepNumber
        /// (int), then three in/out VARIANTs. Each ref variable is sent to the host and replaced on
        /// return, so all three must be assignable locals or fields.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(93)]
        bool twMergeProjects(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string SrcFileName,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string DstFileName,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string RefFileName,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string ObjGUID,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool Overwrite,
            [global::System.Runtime.InteropServices.InAttribute()]
            int StepNumber,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            ref object ChgGUIDs,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            ref object ChgNames,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.OutAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
            ref object ChgMessages);

        /// <summary>
        /// Has no ObjID, unlike objGetPropStr. PropIdx is a short and Index defaults to 0.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(94)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string idGetPropStr(
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Pairs with idGetPropStr. NewValue comes between PropIdx and Index, and Index defaults to
        /// 0.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(95)]
        void idSetPropStr(
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string NewValue,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// ActionID is an int, and ActParam is an optional BSTR that follows it. The int result
        /// returns through the retval.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(96)]
        int idAction(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ActionID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string ActParam = "");

        /// <summary>
        /// Three required BSTRs in the order Section, Name, Value. idGetCookie takes the first two
        /// of these.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(97)]
        void idSetCookie(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Section,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Name,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Value);

        /// <summary>
        /// Takes Section and Name as BSTRs in the same order as idSetCookie and returns a BSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(98)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string idGetCookie(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Section,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Name);

        /// <summary>
        /// AppType is an int, and the answer comes back as a bool.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(99)]
        bool idCanBuildApp(
            [global::System.Runtime.InteropServices.InAttribute()]
            int AppType);

        /// <summary>
        /// Returns a BSTR for an int CliAppID. idAddToCustom takes a parameter of the same name and
        /// type.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(100)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string idGetLastBldErr(
            [global::System.Runtime.InteropServices.InAttribute()]
            int CliAppID);

        /// <summary>
        /// Eleven required arguments: eight BSTRs, then three bools. ObjID here is a string, unlike
        /// the int ObjID used elsewhere, so an integer handle must be converted to text before it
        /// is passed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(102)]
        void cbtPlayEvent(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string EventClass,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string EventType,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string ViewID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Par1,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Par2,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Par3,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Par4,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool VisualClue,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool VisualPlay,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool Execute);

        /// <summary>
        /// Both arguments are BSTRs, and the second is named Titolo. cbtStopSession ends what this
        /// starts and takes no arguments.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(103)]
        void cbtStartSession(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string XMLDef,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Titolo);

        /// <summary>
        /// Takes no arguments. If it is skipped, whatever cbtStartSession opened stays with the
        /// host.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(104)]
        void cbtStopSession();

        /// <summary>
        /// Four required ints in the order x, y, w, h. Mixing up position and size compiles without
        /// error.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(105)]
        void cbtMoveWindow(
            [global::System.Runtime.InteropServices.InAttribute()]
            int x,
            [global::System.Runtime.InteropServices.InAttribute()]
            int y,
            [global::System.Runtime.InteropServices.InAttribute()]
            int w,
            [global::System.Runtime.InteropServices.InAttribute()]
            int h);

        /// <summary>
        /// Takes a TrID like trAbort and trCommit, with a different DispId of 106. Which of these
        /// fits a given case is host behaviour not visible here.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(106)]
        void trRollback(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// TipNumber is an int, followed by three required BSTRs. A null string is sent as a null
        /// BSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(107)]
        void cbtEnableTip(
            [global::System.Runtime.InteropServices.InAttribute()]
            int TipNumber,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Text,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Type,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Extra);

        /// <summary>
        /// Three required BSTRs named Ref, Target and Extra. The call returns nothing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(108)]
        void cbtOpenLink(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Ref,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Target,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Extra);

        /// <summary>
        /// Takes the same XMLDef BSTR as cbtStartSession and returns a bool. A caller can test it
        /// before starting a session.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(109)]
        bool cbtIsSessionAvailable(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string XMLDef);

        /// <summary>
        /// RemoveUsersInfo is a required bool, and the int result returns through the retval.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(110)]
        int idReinstall(
            [global::System.Runtime.InteropServices.InAttribute()]
            bool RemoveUsersInfo);

        /// <summary>
        /// Takes no arguments and returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(111)]
        int idUninstall();

        /// <summary>
        /// flCDInstall is a required bool, and the call returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(112)]
        int idCreateInstaller(
            [global::System.Runtime.InteropServices.InAttribute()]
            bool flCDInstall);

        /// <summary>
        /// Takes nothing and returns nothing. Failures can only arrive as exceptions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(113)]
        void idCheckUpdates();

        /// <summary>
        /// SQL is a BSTR, and ObjID and ReturnData are required. MaxRows defaults to 0, so
        /// idExecuteQuery(q, o, true) sends 0. The result comes back as one BSTR that the caller
        /// must parse.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(114)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string idExecuteQuery(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string SQL,
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool ReturnData,
            [global::System.Runtime.InteropServices.InAttribute()]
            int MaxRows = 0);

        /// <summary>
        /// Returns the whole list as a single BSTR, not an array. idDelRecentFile takes an int
        /// FileIdx, so callers must derive positions from this text.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(115)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string idGetRecentFilesList();

        /// <summary>
        /// FileIdx is an int. Valid positions depend on the list idGetRecentFilesList returns.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(116)]
        void idDelRecentFile(
            [global::System.Runtime.InteropServices.InAttribute()]
            int FileIdx);

        /// <summary>
        /// Returns a BSTR instead of a bool for an ObjID. The caller must read the text to tell the
        /// outcome.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(117)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string dbCheckConnection(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID);

        /// <summary>
        /// nBar is an int and Show a required bool. The bool result is converted from VARIANT_BOOL.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(118)]
        bool idShowBar(
            [global::System.Runtime.InteropServices.InAttribute()]
            int nBar,
            [global::System.Runtime.InteropServices.InAttribute()]
            bool Show);

        /// <summary>
        /// WinTitle is a BSTR and the result is a bool.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(119)]
        bool idActivateMDIPage(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string WinTitle);

        /// <summary>
        /// FilePath is a BSTR and Flags is required. The int result is the kind of value
        /// idWriteFileLine, idReadFileLine and idCloseFile take as pFile.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(120)]
        int idOpenFile(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string FilePath,
            [global::System.Runtime.InteropServices.InAttribute()]
            int Flags);

        /// <summary>
        /// pFile is an int, so any handle from idOpenFile must fit in 32 bits. Text is sent as a
        /// BSTR, and the call returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(121)]
        int idWriteFileLine(
            [global::System.Runtime.InteropServices.InAttribute()]
            int pFile,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Text);

        /// <summary>
        /// Takes the same int pFile and returns one BSTR per call. A caller that reads in a loop
        /// stops on whatever condition the host uses, which is not fixed here.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(122)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string idReadFileLine(
            [global::System.Runtime.InteropServices.InAttribute()]
            int pFile);

        /// <summary>
        /// Takes the int pFile and returns an int. It can go in a finally block after idOpenFile so
        /// the handle is passed back even when a write or read throws.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(123)]
        int idCloseFile(
            [global::System.Runtime.InteropServices.InAttribute()]
            int pFile);

        /// <summary>
        /// Four required arguments: an int CliAppID, two BSTRs and an int TrID. The bool result is
        /// converted from VARIANT_BOOL.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(124)]
        bool idAddToCustom(
            [global::System.Runtime.InteropServices.InAttribute()]
            int CliAppID,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string FilePath,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string CustomPrefix,
            [global::System.Runtime.InteropServices.InAttribute()]
            int TrID);

        /// <summary>
        /// Same arguments as objGetPropList, with Index defaulting to 0, but the VARIANT comes back
        /// as the return value instead of through a ref parameter. It arrives as object and must be
        /// cast.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(125)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        object objGetPropListJS(
            [global::System.Runtime.InteropServices.InAttribute()]
            int ObjID,
            [global::System.Runtime.InteropServices.InAttribute()]
            short PropIdx,
            [global::System.Runtime.InteropServices.InAttribute()]
            short Index = 0);

        /// <summary>
        /// Url is required. Params, Username and Password are optional BSTRs, all defaulting to the
        /// same literal. Their defaults are compiled into callers, and the result comes back as a
        /// single BSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(126)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string idHttpRequest(
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Url,
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Params = "",
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Username = "",
            [global::System.Runtime.InteropServices.InAttribute()]
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            string Password = "");
    }
}
#pragma warning restore CS1591
