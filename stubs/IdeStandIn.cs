// Stands in for the framework's desktop IDE, the host program that the runtime links to through
// the COM class of InstDev (WebEntryPoint.INDE_X). There is no COM here, and the IDE itself is
// not available: this class plays the IDE's object for the link. A web application uses it when its
// setting "InstDev.PGIDX" (application state or appSettings; it plays the IDE's ProgId) names this
// class, "InstDev.PGIDXStandIn, stubs". It raises the IDE's OnCBTEvent and OnDisconnect events;
// the IDE's methods, which nothing here calls, throw NotSupportedException.
using System;
using System.Runtime.InteropServices;

#pragma warning disable CS0067 // the IDE events other than OnCBTEvent and OnDisconnect are not raised here

namespace InstDev
{
    /// <summary>
    /// Each Raise method copies its event field into a local before testing it, so a handler
    /// removed on another thread between the test and the call cannot leave a null delegate to
    /// invoke; with no handler attached, the method does nothing. The IPGIDX members are
    /// implemented explicitly, so they can be reached only through that interface, and each one
    /// throws at once.
    /// </summary>
    [ProgId("InstDev.PGIDX")]
    public class PGIDXStandIn : PGIDX
    {
        public event _IPGIDXEvents_OnTransactionEventHandler OnTransaction;
        public event _IPGIDXEvents_OnContextMenuEventHandler OnContextMenu;
        public event _IPGIDXEvents_OnActionEventHandler OnAction;
        public event _IPGIDXEvents_OnTooltipEventHandler OnTooltip;
        public event _IPGIDXEvents_OnObjActionEventHandler OnObjAction;
        public event _IPGIDXEvents_OnDropEventHandler OnDrop;
        public event _IPGIDXEvents_GetAuthEventHandler GetAuth;
        public event _IPGIDXEvents_OnDocOpenEventHandler OnDocOpen;
        public event _IPGIDXEvents_OnDocSaveEventHandler OnDocSave;
        public event _IPGIDXEvents_OnDocCloseEventHandler OnDocClose;
        public event _IPGIDXEvents_OnWriteDescrEventHandler OnWriteDescr;
        public event _IPGIDXEvents_OnToolEventHandler OnTool;
        public event _IPGIDXEvents_BeforeProcBodyEventHandler BeforeProcBody;
        public event _IPGIDXEvents_AfterProcBodyEventHandler AfterProcBody;
        public event _IPGIDXEvents_OnMacroEventHandler OnMacro;
        public event _IPGIDXEvents_OnBeginTransEventHandler OnBeginTrans;
        public event _IPGIDXEvents_OnCommitTransEventHandler OnCommitTrans;
        public event _IPGIDXEvents_OnUndoTransEventHandler OnUndoTrans;
        public event _IPGIDXEvents_OnDisconnectEventHandler OnDisconnect;
        public event _IPGIDXEvents_OnCheckInEventHandler OnCheckIn;
        public event _IPGIDXEvents_OnSocketSendEventHandler OnSocketSend;
        public event _IPGIDXEvents_OnCBTEventEventHandler OnCBTEvent;

        /// <summary>
        /// Raises OnCBTEvent, as the IDE does for a CBT event (all eight values as text).
        /// </summary>
        public void RaiseCBTEvent(string EventClass, string EventType, string ObjID, string ViewID, string Par1, string Par2, string Par3, string Par4)
        {
            _IPGIDXEvents_OnCBTEventEventHandler h = OnCBTEvent;
            if (h != null)
                h(EventClass, EventType, ObjID, ViewID, Par1, Par2, Par3, Par4);
        }

        /// <summary>
        /// Raises OnDisconnect, as the IDE does when it ends the link.
        /// </summary>
        public void Disconnect()
        {
            _IPGIDXEvents_OnDisconnectEventHandler h = OnDisconnect;
            if (h != null)
                h();
        }

        int IPGIDX.idNewDocument() { throw new NotSupportedException(); }
        int IPGIDX.idOpenDocument(string DocPath, bool Quiet) { throw new NotSupportedException(); }
        void IPGIDX.docClose(int DocID) { throw new NotSupportedException(); }
        void IPGIDX.docSave(int DocID) { throw new NotSupportedException(); }
        void IPGIDX.docSaveAs(int DocID, string NewPath) { throw new NotSupportedException(); }
        int IPGIDX.docGetRootObj(int DocID) { throw new NotSupportedException(); }
        bool IPGIDX.objIsPropReadable(int ObjID, short PropIdx) { throw new NotSupportedException(); }
        bool IPGIDX.objIsPropWritable(int ObjID, short PropIdx) { throw new NotSupportedException(); }
        int IPGIDX.objGetPropInt(int ObjID, short PropIdx, short Index) { throw new NotSupportedException(); }
        string IPGIDX.objGetPropStr(int ObjID, short PropIdx, short Index) { throw new NotSupportedException(); }
        void IPGIDX.objGetPropList(ref object list, int ObjID, short PropIdx, short Index) { throw new NotSupportedException(); }
        string IPGIDX.objGetPropGUID(int ObjID, short PropIdx, short Index) { throw new NotSupportedException(); }
        int IPGIDX.objGetPropObj(int ObjID, short PropIdx, short Index) { throw new NotSupportedException(); }
        bool IPGIDX.objTestFlag(int ObjID, int Flag) { throw new NotSupportedException(); }
        short IPGIDX.objPropType(int ObjID, short PropIdx) { throw new NotSupportedException(); }
        void IPGIDX.objSetPropInt(int ObjID, short PropIdx, int NewValue, int TrID, short Index) { throw new NotSupportedException(); }
        void IPGIDX.objSetPropStr(int ObjID, short PropIdx, string NewValue, int TrID, short Index) { throw new NotSupportedException(); }
        void IPGIDX.objSetPropGUID(int ObjID, short PropIdx, string NewValue, int TrID, short Index) { throw new NotSupportedException(); }
        void IPGIDX.objSetPropObj(int ObjID, short PropIdx, int NewValue, int TrID, short Index) { throw new NotSupportedException(); }
        void IPGIDX.objSetFlag(int ObjID, int Flag, int TrID, bool NewValue) { throw new NotSupportedException(); }
        void IPGIDX.objResetFlag(int ObjID, int Flag, int TrID) { throw new NotSupportedException(); }
        int IPGIDX.docBeginTransaction(int DocID) { throw new NotSupportedException(); }
        void IPGIDX.trAbort(int TrID) { throw new NotSupportedException(); }
        void IPGIDX.trCommit(int TrID) { throw new NotSupportedException(); }
        void IPGIDX.trAddMessage(int TrID, int ObjID, short MsgType, string Message) { throw new NotSupportedException(); }
        bool IPGIDX.trIsDeleted(int TrID, int ObjID) { throw new NotSupportedException(); }
        int IPGIDX.trOldVersion(int TrID, int ObjID) { throw new NotSupportedException(); }
        void IPGIDX.trSetName(int TrID, string TrName) { throw new NotSupportedException(); }
        int IPGIDX.trStatus(int TrID) { throw new NotSupportedException(); }
        void IPGIDX.trGetMsgList(int TrID, ref object list) { throw new NotSupportedException(); }
        string IPGIDX.msgMessage(int MsgID) { throw new NotSupportedException(); }
        int IPGIDX.msgObject(int MsgID) { throw new NotSupportedException(); }
        int IPGIDX.MsgType(int MsgID) { throw new NotSupportedException(); }
        int IPGIDX.msgHelpId(int MsgID) { throw new NotSupportedException(); }
        void IPGIDX.idAddCommand(string Code, string Name, string Description, bool NewTrans) { throw new NotSupportedException(); }
        int IPGIDX.objType(int ObjID) { throw new NotSupportedException(); }
        int IPGIDX.objModel(int ObjID) { throw new NotSupportedException(); }
        int IPGIDX.objVersion(int ObjID) { throw new NotSupportedException(); }
        int IPGIDX.objGetObjByCode(int RootID, string Code, int Type, int TypeMask, bool CaseSens) { throw new NotSupportedException(); }
        int IPGIDX.objGetObjByName(int RootID, string Name, int Type, int TypeMask) { throw new NotSupportedException(); }
        int IPGIDX.objGetObjByID(int RootID, string ID, bool flUseMap) { throw new NotSupportedException(); }
        void IPGIDX.objShowInTree(int ObjID, bool SetFocus) { throw new NotSupportedException(); }
        void IPGIDX.objDelete(int ObjID, int TrID, bool WarnUser, bool ForceDeletion) { throw new NotSupportedException(); }
        int IPGIDX.objGetDocument(int ObjID) { throw new NotSupportedException(); }
        int IPGIDX.objGetApplication(int ObjID) { throw new NotSupportedException(); }
        int IPGIDX.objGetLibrary(int ObjID) { throw new NotSupportedException(); }
        int IPGIDX.objGetParent(int ObjID, int Type, int TypeMask, int Level, bool IncludeMe, bool IncludeFolders) { throw new NotSupportedException(); }
        bool IPGIDX.objIsClient(int ObjID) { throw new NotSupportedException(); }
        string IPGIDX.objTypeName(int ObjID) { throw new NotSupportedException(); }
        void IPGIDX.idSetStatusMessage(string Message, int IconIndex) { throw new NotSupportedException(); }
        void IPGIDX.objSetTooltip(int ObjID, string NewText) { throw new NotSupportedException(); }
        int IPGIDX.objAction(int ObjID, int ActionID, int TrID) { throw new NotSupportedException(); }
        void IPGIDX.objDrop(int ObjID, int objDrop, int KeyState, int TrID) { throw new NotSupportedException(); }
        void IPGIDX.docPrepareMap(int DocID) { throw new NotSupportedException(); }
        void IPGIDX.docReleaseMap() { throw new NotSupportedException(); }
        void IPGIDX.objDropEffect(int ObjID, int DropEffect) { throw new NotSupportedException(); }
        void IPGIDX.objDenyAuth(int ObjID, int AuIndex) { throw new NotSupportedException(); }
        void IPGIDX.objCancelAction(int ObjID) { throw new NotSupportedException(); }
        string IPGIDX.DocPath(int DocID) { throw new NotSupportedException(); }
        int IPGIDX.idGetActiveDoc() { throw new NotSupportedException(); }
        int IPGIDX.docValidate(int DocID) { throw new NotSupportedException(); }
        int IPGIDX.docUpdateLibraries(int DocID) { throw new NotSupportedException(); }
        string IPGIDX.dbConnectionString(int ObjID) { throw new NotSupportedException(); }
        void IPGIDX.objGetRefList(int ObjID, ref object list) { throw new NotSupportedException(); }
        void IPGIDX.objSetDescr(int ObjID, string Descr) { throw new NotSupportedException(); }
        int IPGIDX.dbImport(int ObjID, int Flags) { throw new NotSupportedException(); }
        int IPGIDX.docBuild(int DocID, int Flags) { throw new NotSupportedException(); }
        void IPGIDX.idListDoc(ref object list) { throw new NotSupportedException(); }
        void IPGIDX.idAddTool(string Code, string Name, string Description, stdole.StdPicture image) { throw new NotSupportedException(); }
        void IPGIDX.idSetName(string Name) { throw new NotSupportedException(); }
        void IPGIDX.idWriteLine(string Line) { throw new NotSupportedException(); }
        void IPGIDX.idCancelDefProc() { throw new NotSupportedException(); }
        string IPGIDX.objGetDropText(int ObjID) { throw new NotSupportedException(); }
        void IPGIDX.objUpdate(int ObjID, int SrcID, int TrID) { throw new NotSupportedException(); }
        int IPGIDX.objAddChild(int ObjID, int objType, int TrID) { throw new NotSupportedException(); }
        int IPGIDX.twExecuteCheckIn(int SrcDocID, int DstDocID, out object ObjIDList) { throw new NotSupportedException(); }
        bool IPGIDX.twSubtractFiles(string OrgFile, string UpdFile, string DiffFile) { throw new NotSupportedException(); }
        bool IPGIDX.twAddFiles(string OrgFile, string UpdFile, string DiffFile) { throw new NotSupportedException(); }
        int IPGIDX.twCompressBuffer(object InBuffer, out object OutBuffer) { throw new NotSupportedException(); }
        void IPGIDX.twExpandBuffer(object InBuffer, out object OutBuffer, int Length) { throw new NotSupportedException(); }
        void IPGIDX.twGetLatestVersion(int ForceTransfer, int Recursive, object ParentObjIDs, object ObjIDs, object ObjVersions, out object OutBuffer) { throw new NotSupportedException(); }
        int IPGIDX.imgGetImageById(int DocID, string ID) { throw new NotSupportedException(); }
        int IPGIDX.imgGetVersion(int ImgID) { throw new NotSupportedException(); }
        bool IPGIDX.imgIsImage(int ID) { throw new NotSupportedException(); }
        string IPGIDX.imgGetID(int ImgID) { throw new NotSupportedException(); }
        bool IPGIDX.objIsVersionable(int ObjID) { throw new NotSupportedException(); }
        void IPGIDX.twDeleteLocks(int DocID) { throw new NotSupportedException(); }
        void IPGIDX.twGetVersionableChildren(int ObjID, out object ObjIDList) { throw new NotSupportedException(); }
        bool IPGIDX.twMergeProjects(string SrcFileName, string DstFileName, string RefFileName, string ObjGUID, bool Overwrite, int StepNumber, ref object ChgGUIDs, ref object ChgNames, ref object ChgMessages) { throw new NotSupportedException(); }
        string IPGIDX.idGetPropStr(short PropIdx, short Index) { throw new NotSupportedException(); }
        void IPGIDX.idSetPropStr(short PropIdx, string NewValue, short Index) { throw new NotSupportedException(); }
        int IPGIDX.idAction(int ActionID, string ActParam) { throw new NotSupportedException(); }
        void IPGIDX.idSetCookie(string Section, string Name, string Value) { throw new NotSupportedException(); }
        string IPGIDX.idGetCookie(string Section, string Name) { throw new NotSupportedException(); }
        bool IPGIDX.idCanBuildApp(int AppType) { throw new NotSupportedException(); }
        string IPGIDX.idGetLastBldErr(int CliAppID) { throw new NotSupportedException(); }
        void IPGIDX.cbtPlayEvent(string EventClass, string EventType, string ObjID, string ViewID, string Par1, string Par2, string Par3, string Par4, bool VisualClue, bool VisualPlay, bool Execute) { throw new NotSupportedException(); }
        void IPGIDX.cbtStartSession(string XMLDef, string Titolo) { throw new NotSupportedException(); }
        void IPGIDX.cbtStopSession() { throw new NotSupportedException(); }
        void IPGIDX.cbtMoveWindow(int x, int y, int w, int h) { throw new NotSupportedException(); }
        void IPGIDX.trRollback(int TrID) { throw new NotSupportedException(); }
        void IPGIDX.cbtEnableTip(int TipNumber, string Text, string Type, string Extra) { throw new NotSupportedException(); }
        void IPGIDX.cbtOpenLink(string Ref, string Target, string Extra) { throw new NotSupportedException(); }
        bool IPGIDX.cbtIsSessionAvailable(string XMLDef) { throw new NotSupportedException(); }
        int IPGIDX.idReinstall(bool RemoveUsersInfo) { throw new NotSupportedException(); }
        int IPGIDX.idUninstall() { throw new NotSupportedException(); }
        int IPGIDX.idCreateInstaller(bool flCDInstall) { throw new NotSupportedException(); }
        void IPGIDX.idCheckUpdates() { throw new NotSupportedException(); }
        string IPGIDX.idExecuteQuery(string SQL, int ObjID, bool ReturnData, int MaxRows) { throw new NotSupportedException(); }
        string IPGIDX.idGetRecentFilesList() { throw new NotSupportedException(); }
        void IPGIDX.idDelRecentFile(int FileIdx) { throw new NotSupportedException(); }
        string IPGIDX.dbCheckConnection(int ObjID) { throw new NotSupportedException(); }
        bool IPGIDX.idShowBar(int nBar, bool Show) { throw new NotSupportedException(); }
        bool IPGIDX.idActivateMDIPage(string WinTitle) { throw new NotSupportedException(); }
        int IPGIDX.idOpenFile(string FilePath, int Flags) { throw new NotSupportedException(); }
        int IPGIDX.idWriteFileLine(int pFile, string Text) { throw new NotSupportedException(); }
        string IPGIDX.idReadFileLine(int pFile) { throw new NotSupportedException(); }
        int IPGIDX.idCloseFile(int pFile) { throw new NotSupportedException(); }
        bool IPGIDX.idAddToCustom(int CliAppID, string FilePath, string CustomPrefix, int TrID) { throw new NotSupportedException(); }
        object IPGIDX.objGetPropListJS(int ObjID, short PropIdx, short Index) { throw new NotSupportedException(); }
        string IPGIDX.idHttpRequest(string Url, string Params, string Username, string Password) { throw new NotSupportedException(); }
    }
}
