/*
 * Lets .NET code create and drive a COM object from InstDev code. Constructing PGIDXClass asks COM
 * to activate the class registered under its GUID, and every member is an extern internal call
 * that the runtime forwards to that object. Documents, objects, transactions, messages, images and
 * files are all passed as plain ints, so an int that one call returns is handed to later calls
 * whose parameters are named DocID, ObjID, TrID, MsgID, ImgID or pFile. Strings cross as BSTRs,
 * and lists and buffers cross as VARIANTs held in object parameters. Optional parameters carry C#
 * defaults that are compiled into each caller. The class declares no fields, so all state lives in
 * the COM object.
 */
namespace InstDev {
    
    
    /// <summary>
    /// ComImport means the class has no managed body: `new PGIDXClass()` creates the COM object
    /// whose CLSID is the Guid below, and it throws COMException if nothing is registered under it.
    /// TypeLibType 2 is TypeLibTypeFlags.FCanCreate. ClassInterface 0 is ClassInterfaceType.None,
    /// so no extra class interface is added. The ComSourceInterfaces string names the event
    /// interface, and the double NUL ends the list that this string form of the attribute expects.
    /// Changing the Guid points every call at a different COM class.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("E7682DC4-6B70-11D3-92E7-1EFDB0000000")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("InstDev._IPGIDXEvents\0\0")]
    public class PGIDXClass : IPGIDX, PGIDX, _IPGIDXEvents_Event {
        
        /// <summary>
        /// With InternalCall and extern there is no IL body; the runtime maps the method to the
        /// implemented COM interface and calls the object. PreserveSig is not applied, so a failing
        /// HRESULT is thrown as an exception rather than returned. The int result is the only
        /// output, and it has the same type as the DocID parameters further down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern int idNewDocument();
        
        /// <summary>
        /// DocPath is marshaled as a BSTR, and a null string goes across as a null BSTR. Quiet
        /// defaults to false, and like every bool in this class without MarshalAs it travels as a
        /// VARIANT_BOOL. The parameter shares its name with the DocPath method at DispId 60; the
        /// two do not clash because a parameter's name is scoped to its own method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern int idOpenDocument([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DocPath, [System.Runtime.InteropServices.In()] bool Quiet = false);
        
        /// <summary>
        /// Returns nothing, so a caller learns that the call failed only through the exception
        /// raised from a failing HRESULT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void docClose([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// Takes only the int handle; any save location comes from the COM side, in contrast with
        /// docSaveAs below, which is handed a path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void docSave([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// NewPath goes across as a BSTR after the int handle. Both are required, so there is no
        /// default path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        public virtual extern void docSaveAs([System.Runtime.InteropServices.In()] int DocID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NewPath);
        
        /// <summary>
        /// Turns a document int into another int. That result has the type that the obj* methods
        /// take as ObjID, which makes this a starting point for walking objects.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern int docGetRootObj([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// PropIdx is a 16-bit short, so an int index must be cast. Because C# casts are unchecked
        /// by default, (short)40000 becomes -25536 rather than failing, and the call then asks
        /// about a different index.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern bool objIsPropReadable([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx);
        
        /// <summary>
        /// Same argument pair as objIsPropReadable. Asking both questions costs two separate COM
        /// round trips, because nothing here combines or caches them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern bool objIsPropWritable([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx);
        
        /// <summary>
        /// Index defaults to (short)0, so objGetPropInt(id, p) sends Index 0. The default is baked
        /// into the caller's compiled code, not looked up at run time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern int objGetPropInt([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// The BSTR return value is turned into a managed string and the native copy is freed by
        /// the marshaler. A null BSTR becomes a null string, so callers should handle null as well
        /// as text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string objGetPropStr([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// Unlike the other getters, the result comes back through list, a VARIANT passed by
        /// reference in both directions. Whatever the caller puts in list is sent in, and the
        /// variable is overwritten with what the callee leaves there.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void objGetPropList([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object list, [System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// The GUID travels as a BSTR, not as System.Guid, so a caller that needs a Guid value must
        /// parse the returned string itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string objGetPropGUID([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// Returns an int of the same type as ObjID, so the result can be fed straight into other
        /// obj* calls. The compiler cannot tell such an int apart from any other int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        public virtual extern int objGetPropObj([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// Flag is a full 32-bit int here, whereas property indexes elsewhere are shorts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        public virtual extern bool objTestFlag([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int Flag);
        
        /// <summary>
        /// Returns a short. The shown code gives no meaning to its values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        public virtual extern short objPropType([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx);
        
        /// <summary>
        /// TrID (default 0) comes before Index. To pass Index positionally a caller must also pass
        /// TrID, or else use a named argument such as Index: 2. In the getters, by contrast, Index
        /// follows PropIdx directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        public virtual extern void objSetPropInt([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] int NewValue, [System.Runtime.InteropServices.In()] int TrID = 0, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// Same parameter order as objSetPropInt, but NewValue is a BSTR. Leaving out TrID sends 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        public virtual extern void objSetPropStr([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NewValue, [System.Runtime.InteropServices.In()] int TrID = 0, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// Takes the new GUID as a string, so a caller holding a System.Guid must format it first.
        /// The remaining parameters follow the other setters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        public virtual extern void objSetPropGUID([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NewValue, [System.Runtime.InteropServices.In()] int TrID = 0, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// NewValue is an int of the same type as the ObjID values returned by getters such as
        /// objGetPropObj. Since ObjID, PropIdx-sized ints and TrID are all ints, swapped arguments
        /// still compile.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        public virtual extern void objSetPropObj([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] int NewValue, [System.Runtime.InteropServices.In()] int TrID = 0, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// NewValue defaults to true and is last, after TrID. So objSetFlag(id, f) sends TrID 0 and
        /// true, and passing false positionally also requires TrID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern void objSetFlag([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int Flag, [System.Runtime.InteropServices.In()] int TrID = 0, [System.Runtime.InteropServices.In()] bool NewValue = true);
        
        /// <summary>
        /// Takes no NewValue at all; the only optional parameter is TrID, which defaults to 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        public virtual extern void objResetFlag([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int Flag, [System.Runtime.InteropServices.In()] int TrID = 0);
        
        /// <summary>
        /// Returns an int of the type that every tr* method and the TrID parameters of the setters
        /// expect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        public virtual extern int docBeginTransaction([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// Takes only the TrID int. It is one of three ending calls in this class, alongside
        /// trCommit and trRollback.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        public virtual extern void trAbort([System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// Takes only the TrID int and returns nothing, so a failure surfaces only as an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        public virtual extern void trCommit([System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// The MsgType parameter is a short here, while the MsgType method at DispId 34 returns
        /// int. A value read back from that method needs an explicit cast before it can be passed
        /// in here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        public virtual extern void trAddMessage([System.Runtime.InteropServices.In()] int TrID, [System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short MsgType, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Message);
        
        /// <summary>
        /// Takes both a TrID and an ObjID and returns a VARIANT_BOOL, which is marshaled to a
        /// managed bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        public virtual extern bool trIsDeleted([System.Runtime.InteropServices.In()] int TrID, [System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Takes the same pair as trIsDeleted and returns an int of the type used as ObjID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        public virtual extern int trOldVersion([System.Runtime.InteropServices.In()] int TrID, [System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// TrName is sent as a BSTR. Nothing is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        public virtual extern void trSetName([System.Runtime.InteropServices.In()] int TrID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string TrName);
        
        /// <summary>
        /// Returns an int. The shown code gives no meaning to its values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        public virtual extern int trStatus([System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// Here list is the second parameter, whereas objGetPropList puts it first. It is an in/out
        /// VARIANT by reference, so the caller's variable is replaced by the callee's value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        public virtual extern void trGetMsgList([System.Runtime.InteropServices.In()] int TrID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object list);
        
        /// <summary>
        /// Takes an int of the MsgID kind and returns a BSTR converted to string; a null BSTR
        /// becomes null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string msgMessage([System.Runtime.InteropServices.In()] int MsgID);
        
        /// <summary>
        /// Maps an int of the MsgID kind to another int, of the type used as ObjID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        public virtual extern int msgObject([System.Runtime.InteropServices.In()] int MsgID);
        
        /// <summary>
        /// The capital M differs from the other msg* methods; callers must use the name exactly as
        /// it stands. It returns int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        public virtual extern int MsgType([System.Runtime.InteropServices.In()] int MsgID);
        
        /// <summary>
        /// Returns an int for the given MsgID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        public virtual extern int msgHelpId([System.Runtime.InteropServices.In()] int MsgID);
        
        /// <summary>
        /// Code, Name and Description are BSTRs. NewTrans has no default, so every caller must pass
        /// it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        public virtual extern void idAddCommand([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Code, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Description, [System.Runtime.InteropServices.In()] bool NewTrans);
        
        /// <summary>
        /// Returns an int for an ObjID. The same name is used as a parameter of objAddChild, which
        /// causes no clash because of scope.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern int objType([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Int in, int out, with nothing else passed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        public virtual extern int objModel([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Returns an int. The same type is taken by imgGetVersion and is involved in trOldVersion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        public virtual extern int objVersion([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// TypeMask -65536 is 0xFFFF0000 in 32-bit two's complement, with the upper 16 bits set and
        /// the lower 16 clear. It is written as a cast negative number because the literal
        /// 0xFFFF0000 is a uint in C# and will not fit an int without an unchecked cast. CaseSens
        /// defaults to true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        public virtual extern int objGetObjByCode([System.Runtime.InteropServices.In()] int RootID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Code, [System.Runtime.InteropServices.In()] int Type = 0, [System.Runtime.InteropServices.In()] int TypeMask = ((int)(-65536)), [System.Runtime.InteropServices.In()] bool CaseSens = true);
        
        /// <summary>
        /// Same Type and TypeMask defaults as objGetObjByCode (0 and 0xFFFF0000) but with no
        /// CaseSens parameter, so case handling cannot be chosen here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        public virtual extern int objGetObjByName([System.Runtime.InteropServices.In()] int RootID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In()] int Type = 0, [System.Runtime.InteropServices.In()] int TypeMask = ((int)(-65536)));
        
        /// <summary>
        /// ID is a BSTR, not an int like ObjID. flUseMap defaults to false. Its name sits beside
        /// docPrepareMap and docReleaseMap, but the shown code does not link the three.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        public virtual extern int objGetObjByID([System.Runtime.InteropServices.In()] int RootID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ID, [System.Runtime.InteropServices.In()] bool flUseMap = false);
        
        /// <summary>
        /// SetFocus defaults to true, so a plain call sends true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        public virtual extern void objShowInTree([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] bool SetFocus = true);
        
        /// <summary>
        /// TrID is required here, unlike the setters where it defaults to 0. WarnUser defaults to
        /// true and ForceDeletion to false, and both are sent as VARIANT_BOOL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        public virtual extern void objDelete([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int TrID, [System.Runtime.InteropServices.In()] bool WarnUser = true, [System.Runtime.InteropServices.In()] bool ForceDeletion = false);
        
        /// <summary>
        /// Int in, int out; the result has the type that the doc* methods take as DocID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        public virtual extern int objGetDocument([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Int in, int out, with no other parameters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(46)]
        public virtual extern int objGetApplication([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Int in, int out, with no other parameters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(47)]
        public virtual extern int objGetLibrary([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// All five parameters after ObjID are optional: Type 0, TypeMask 0xFFFF0000, Level 0,
        /// IncludeMe false and IncludeFolders false. Setting only IncludeFolders positionally means
        /// repeating all four earlier defaults, so named arguments are the simpler way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(48)]
        public virtual extern int objGetParent([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int Type = 0, [System.Runtime.InteropServices.In()] int TypeMask = ((int)(-65536)), [System.Runtime.InteropServices.In()] int Level = 0, [System.Runtime.InteropServices.In()] bool IncludeMe = false, [System.Runtime.InteropServices.In()] bool IncludeFolders = false);
        
        /// <summary>
        /// Returns a VARIANT_BOOL marshaled to bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(49)]
        public virtual extern bool objIsClient([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Returns a BSTR, so a null result reaches the caller as a null string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string objTypeName([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// IconIndex has no default and must always be supplied along with the Message BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        public virtual extern void idSetStatusMessage([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Message, [System.Runtime.InteropServices.In()] int IconIndex);
        
        /// <summary>
        /// NewText is sent as a BSTR and there is no TrID parameter, unlike objSetPropStr.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        public virtual extern void objSetTooltip([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NewText);
        
        /// <summary>
        /// All three parameters are required ints and the result is an int. ObjID, ActionID and
        /// TrID can be swapped without any compile error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(53)]
        public virtual extern int objAction([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int ActionID, [System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// The second parameter is named objDrop, the same as the method, which C# allows. KeyState
        /// is passed as a plain int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(54)]
        public virtual extern void objDrop([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int objDrop, [System.Runtime.InteropServices.In()] int KeyState, [System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// Takes a DocID. Its paired name docReleaseMap, below, takes no arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(55)]
        public virtual extern void docPrepareMap([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// Has no parameters and no result, so it does not say which document it applies to; the
        /// COM object alone decides.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(56)]
        public virtual extern void docReleaseMap();
        
        /// <summary>
        /// DropEffect is a plain int that is passed through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(57)]
        public virtual extern void objDropEffect([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int DropEffect);
        
        /// <summary>
        /// AuIndex is an int, not a short like PropIdx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(58)]
        public virtual extern void objDenyAuth([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int AuIndex);
        
        /// <summary>
        /// Takes only the ObjID and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(59)]
        public virtual extern void objCancelAction([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Spelled in PascalCase, unlike its doc* siblings. It shares its name with the
        /// idOpenDocument parameter, and returns a BSTR as a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(60)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string DocPath([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// Has no parameters. The int it returns has the type taken by the doc* methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(61)]
        public virtual extern int idGetActiveDoc();
        
        /// <summary>
        /// Takes a DocID and returns an int. The shown code gives no meaning to that int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(62)]
        public virtual extern int docValidate([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// Same shape as docValidate: an int in and an int out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(63)]
        public virtual extern int docUpdateLibraries([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// Takes an ObjID rather than a DocID and returns a BSTR converted to string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(64)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string dbConnectionString([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// ObjID comes first and list second; list is an in/out VARIANT whose final value replaces
        /// the caller's variable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(65)]
        public virtual extern void objGetRefList([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object list);
        
        /// <summary>
        /// Descr is a BSTR. There is no TrID, unlike the setProp methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(66)]
        public virtual extern void objSetDescr([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Descr);
        
        /// <summary>
        /// Flags defaults to 0. The result is an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(67)]
        public virtual extern int dbImport([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int Flags = 0);
        
        /// <summary>
        /// Takes a DocID with Flags defaulting to 0, matching the shape of dbImport.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(68)]
        public virtual extern int docBuild([System.Runtime.InteropServices.In()] int DocID, [System.Runtime.InteropServices.In()] int Flags = 0);
        
        /// <summary>
        /// The only parameter is list, an in/out VARIANT by reference, which is overwritten on
        /// return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(69)]
        public virtual extern void idListDoc([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object list);
        
        /// <summary>
        /// image is a stdole.StdPicture marshaled as an interface pointer, so the project needs a
        /// reference to the stdole interop types. The null default sends a null interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(70)]
        public virtual extern void idAddTool([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Code, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Description, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] stdole.StdPicture image = null);
        
        /// <summary>
        /// Takes a single BSTR and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(71)]
        public virtual extern void idSetName([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);
        
        /// <summary>
        /// Line is sent as a BSTR, with no file handle. idWriteFileLine is the variant that takes a
        /// pFile.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(72)]
        public virtual extern void idWriteLine([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Line);
        
        /// <summary>
        /// Has no parameters and no return value, so callers can see only whether it threw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(73)]
        public virtual extern void idCancelDefProc();
        
        /// <summary>
        /// Returns a BSTR for the ObjID, delivered as a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(74)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string objGetDropText([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// ObjID, SrcID and TrID are all ints, so passing them in the wrong order still compiles
        /// and reaches the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(75)]
        public virtual extern void objUpdate([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int SrcID, [System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// The parameter objType shadows the method of the same name inside this signature only.
        /// The int result has the type used as ObjID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(76)]
        public virtual extern int objAddChild([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] int objType, [System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// ObjIDList is out-only, so no value is sent in. The VARIANT the callee fills is unpacked
        /// into object, and C# requires nothing to be assigned to it beforehand.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(77)]
        public virtual extern int twExecuteCheckIn([System.Runtime.InteropServices.In()] int SrcDocID, [System.Runtime.InteropServices.In()] int DstDocID, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object ObjIDList);
        
        /// <summary>
        /// OrgFile, UpdFile and DiffFile are three BSTR paths in a fixed order; swapping them still
        /// compiles. The result is a VARIANT_BOOL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(79)]
        public virtual extern bool twSubtractFiles([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string OrgFile, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string UpdFile, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DiffFile);
        
        /// <summary>
        /// Has exactly the same signature as twSubtractFiles. Only the name and DispId 80 tell the
        /// two apart.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(80)]
        public virtual extern bool twAddFiles([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string OrgFile, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string UpdFile, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DiffFile);
        
        /// <summary>
        /// InBuffer is sent as a VARIANT by value, and a managed byte[] placed in it goes across as
        /// a SAFEARRAY of bytes. OutBuffer is out-only, and the int result is separate from it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(81)]
        public virtual extern int twCompressBuffer([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object InBuffer, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object OutBuffer);
        
        /// <summary>
        /// Same in and out VARIANT pattern as twCompressBuffer, plus a required int Length as the
        /// last argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(82)]
        public virtual extern void twExpandBuffer([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object InBuffer, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object OutBuffer, [System.Runtime.InteropServices.In()] int Length);
        
        /// <summary>
        /// ForceTransfer and Recursive are ints, not bools. The three in VARIANTs are sent by
        /// value, while OutBuffer comes back out-only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(83)]
        public virtual extern void twGetLatestVersion([System.Runtime.InteropServices.In()] int ForceTransfer, [System.Runtime.InteropServices.In()] int Recursive, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ParentObjIDs, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ObjIDs, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ObjVersions, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object OutBuffer);
        
        /// <summary>
        /// Takes a DocID and a string ID, and returns an int of the type used as ImgID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(84)]
        public virtual extern int imgGetImageById([System.Runtime.InteropServices.In()] int DocID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ID);
        
        /// <summary>
        /// Takes an int of the ImgID kind and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(85)]
        public virtual extern int imgGetVersion([System.Runtime.InteropServices.In()] int ImgID);
        
        /// <summary>
        /// The parameter is named ID and is an int, unlike the string ID taken by imgGetImageById.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(86)]
        public virtual extern bool imgIsImage([System.Runtime.InteropServices.In()] int ID);
        
        /// <summary>
        /// Goes from an int ImgID to a BSTR string, the reverse in types of imgGetImageById.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(87)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string imgGetID([System.Runtime.InteropServices.In()] int ImgID);
        
        /// <summary>
        /// Returns a VARIANT_BOOL for an ObjID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(90)]
        public virtual extern bool objIsVersionable([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// Takes only a DocID and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(91)]
        public virtual extern void twDeleteLocks([System.Runtime.InteropServices.In()] int DocID);
        
        /// <summary>
        /// ObjIDList is out-only and is filled by the callee as a VARIANT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(92)]
        public virtual extern void twGetVersionableChildren([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object ObjIDList);
        
        /// <summary>
        /// Takes nine required arguments. The four path and GUID strings are followed by Overwrite,
        /// StepNumber and three in/out VARIANTs, each of which is sent in and then overwritten on
        /// return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(93)]
        public virtual extern bool twMergeProjects([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string SrcFileName, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DstFileName, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string RefFileName, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ObjGUID, [System.Runtime.InteropServices.In()] bool Overwrite, [System.Runtime.InteropServices.In()] int StepNumber, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object ChgGUIDs, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object ChgNames, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object ChgMessages);
        
        /// <summary>
        /// Like objGetPropStr but without an ObjID; Index again defaults to 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(94)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string idGetPropStr([System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// Index comes after NewValue and there is no TrID, unlike objSetPropStr.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(95)]
        public virtual extern void idSetPropStr([System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NewValue, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// ActParam defaults to "" and is sent as a BSTR. The int result is returned directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(96)]
        public virtual extern int idAction([System.Runtime.InteropServices.In()] int ActionID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ActParam = "");
        
        /// <summary>
        /// Section, Name and Value are all BSTRs, so an argument order mistake still compiles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(97)]
        public virtual extern void idSetCookie([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Section, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);
        
        /// <summary>
        /// Takes the same Section and Name order as idSetCookie and returns the value as a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(98)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string idGetCookie([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Section, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);
        
        /// <summary>
        /// An int goes in and a VARIANT_BOOL comes out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(99)]
        public virtual extern bool idCanBuildApp([System.Runtime.InteropServices.In()] int AppType);
        
        /// <summary>
        /// Takes an int named CliAppID and returns a BSTR string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(100)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string idGetLastBldErr([System.Runtime.InteropServices.In()] int CliAppID);
        
        /// <summary>
        /// Takes eight BSTRs followed by three bools, with no defaults. Every argument must be
        /// supplied in order, and the compiler cannot catch two strings swapped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(102)]
        public virtual extern void cbtPlayEvent([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string EventClass, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string EventType, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ObjID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ViewID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Par1, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Par2, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Par3, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Par4, [System.Runtime.InteropServices.In()] bool VisualClue, [System.Runtime.InteropServices.In()] bool VisualPlay, [System.Runtime.InteropServices.In()] bool Execute);
        
        /// <summary>
        /// XMLDef and Titolo are both BSTRs. The same XMLDef string is what cbtIsSessionAvailable
        /// takes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(103)]
        public virtual extern void cbtStartSession([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string XMLDef, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Titolo);
        
        /// <summary>
        /// Has no parameters and no result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(104)]
        public virtual extern void cbtStopSession();
        
        /// <summary>
        /// x, y, w and h are plain ints, sent in that order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(105)]
        public virtual extern void cbtMoveWindow([System.Runtime.InteropServices.In()] int x, [System.Runtime.InteropServices.In()] int y, [System.Runtime.InteropServices.In()] int w, [System.Runtime.InteropServices.In()] int h);
        
        /// <summary>
        /// Takes a TrID like trAbort and trCommit, but sits at DispId 106, away from their 24 and
        /// 25.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(106)]
        public virtual extern void trRollback([System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// TipNumber is an int followed by three BSTRs: Text, Type and Extra.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(107)]
        public virtual extern void cbtEnableTip([System.Runtime.InteropServices.In()] int TipNumber, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Text, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Type, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Extra);
        
        /// <summary>
        /// Ref, Target and Extra are three required BSTRs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(108)]
        public virtual extern void cbtOpenLink([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Ref, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Target, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Extra);
        
        /// <summary>
        /// Takes the XMLDef string alone and returns a VARIANT_BOOL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(109)]
        public virtual extern bool cbtIsSessionAvailable([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string XMLDef);
        
        /// <summary>
        /// RemoveUsersInfo has no default. The result is an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(110)]
        public virtual extern int idReinstall([System.Runtime.InteropServices.In()] bool RemoveUsersInfo);
        
        /// <summary>
        /// Has no parameters and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(111)]
        public virtual extern int idUninstall();
        
        /// <summary>
        /// flCDInstall is required. The result is an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(112)]
        public virtual extern int idCreateInstaller([System.Runtime.InteropServices.In()] bool flCDInstall);
        
        /// <summary>
        /// Has no parameters and no result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(113)]
        public virtual extern void idCheckUpdates();
        
        /// <summary>
        /// SQL goes across as a BSTR and the outcome returns as a single BSTR string. ReturnData is
        /// required, and MaxRows defaults to 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(114)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string idExecuteQuery([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string SQL, [System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] bool ReturnData, [System.Runtime.InteropServices.In()] int MaxRows = 0);
        
        /// <summary>
        /// Returns the list as one BSTR string rather than as a VARIANT array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(115)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string idGetRecentFilesList();
        
        /// <summary>
        /// FileIdx is a plain int index.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(116)]
        public virtual extern void idDelRecentFile([System.Runtime.InteropServices.In()] int FileIdx);
        
        /// <summary>
        /// Takes an ObjID and returns a BSTR, like dbConnectionString.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(117)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string dbCheckConnection([System.Runtime.InteropServices.In()] int ObjID);
        
        /// <summary>
        /// nBar is an int, Show a bool, and the result a VARIANT_BOOL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(118)]
        public virtual extern bool idShowBar([System.Runtime.InteropServices.In()] int nBar, [System.Runtime.InteropServices.In()] bool Show);
        
        /// <summary>
        /// WinTitle is a BSTR, and the method reports its outcome as a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(119)]
        public virtual extern bool idActivateMDIPage([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string WinTitle);
        
        /// <summary>
        /// Returns an int. The next three methods take an int named pFile, so this result is what
        /// gets passed to them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(120)]
        public virtual extern int idOpenFile([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilePath, [System.Runtime.InteropServices.In()] int Flags);
        
        /// <summary>
        /// Takes an int pFile and a BSTR, and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(121)]
        public virtual extern int idWriteFileLine([System.Runtime.InteropServices.In()] int pFile, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Text);
        
        /// <summary>
        /// Returns a BSTR, and a null one arrives as a null string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(122)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string idReadFileLine([System.Runtime.InteropServices.In()] int pFile);
        
        /// <summary>
        /// Takes the int pFile and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(123)]
        public virtual extern int idCloseFile([System.Runtime.InteropServices.In()] int pFile);
        
        /// <summary>
        /// Takes four required arguments of mixed int and string types, including a TrID with no
        /// default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(124)]
        public virtual extern bool idAddToCustom([System.Runtime.InteropServices.In()] int CliAppID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilePath, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string CustomPrefix, [System.Runtime.InteropServices.In()] int TrID);
        
        /// <summary>
        /// Same parameters as objGetPropList, but the VARIANT is the return value rather than a ref
        /// argument, so no variable is overwritten.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(125)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object objGetPropListJS([System.Runtime.InteropServices.In()] int ObjID, [System.Runtime.InteropServices.In()] short PropIdx, [System.Runtime.InteropServices.In()] short Index = ((short)(0)));
        
        /// <summary>
        /// Url is required. Params, Username and Password each default to "" and are sent as BSTRs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(126)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string idHttpRequest([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Url, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Params = "", [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Username = "", [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password = "");
        
        /// <summary>
        /// The events of _IPGIDXEvents; on the COM object the runtime routes them through
        /// _IPGIDXEvents_EventProvider.
        /// </summary>
        public virtual extern event _IPGIDXEvents_OnTransactionEventHandler OnTransaction;
        public virtual extern event _IPGIDXEvents_OnContextMenuEventHandler OnContextMenu;
        public virtual extern event _IPGIDXEvents_OnActionEventHandler OnAction;
        public virtual extern event _IPGIDXEvents_OnTooltipEventHandler OnTooltip;
        public virtual extern event _IPGIDXEvents_OnObjActionEventHandler OnObjAction;
        public virtual extern event _IPGIDXEvents_OnDropEventHandler OnDrop;
        public virtual extern event _IPGIDXEvents_GetAuthEventHandler GetAuth;
        public virtual extern event _IPGIDXEvents_OnDocOpenEventHandler OnDocOpen;
        public virtual extern event _IPGIDXEvents_OnDocSaveEventHandler OnDocSave;
        public virtual extern event _IPGIDXEvents_OnDocCloseEventHandler OnDocClose;
        public virtual extern event _IPGIDXEvents_OnWriteDescrEventHandler OnWriteDescr;
        public virtual extern event _IPGIDXEvents_OnToolEventHandler OnTool;
        public virtual extern event _IPGIDXEvents_BeforeProcBodyEventHandler BeforeProcBody;
        public virtual extern event _IPGIDXEvents_AfterProcBodyEventHandler AfterProcBody;
        public virtual extern event _IPGIDXEvents_OnMacroEventHandler OnMacro;
        public virtual extern event _IPGIDXEvents_OnBeginTransEventHandler OnBeginTrans;
        public virtual extern event _IPGIDXEvents_OnCommitTransEventHandler OnCommitTrans;
        public virtual extern event _IPGIDXEvents_OnUndoTransEventHandler OnUndoTrans;
        public virtual extern event _IPGIDXEvents_OnDisconnectEventHandler OnDisconnect;
        public virtual extern event _IPGIDXEvents_OnCheckInEventHandler OnCheckIn;
        public virtual extern event _IPGIDXEvents_OnSocketSendEventHandler OnSocketSend;
        public virtual extern event _IPGIDXEvents_OnCBTEventEventHandler OnCBTEvent;
    }
}
