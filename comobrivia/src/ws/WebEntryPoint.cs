using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;

using com.obrivia.doc;
using com.obrivia.ws;

namespace com.obrivia.ws
{
	[WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
	public class WebEntryPoint: WebService, IWebEntryPoint
	{
		// OBJECTS
		public WebEntryPoint MainFrm;
		public ImdbInit IwImdb;
		public IMDBObj IMDB;
		public DTTEngine DTTObj = new DTTEngine();
		public com.obrivia.ids.RTCEngine RTCObj = new com.obrivia.ids.RTCEngine();
		public com.obrivia.ids.Roles RolObj = new com.obrivia.ids.Roles(null);
		public VBFiles VBFile = new VBFiles();
		// VARIABLES
		public	bool	iUseDecimalDot;
		public	bool	UseNativeBlob;
		public	string	RealPath = "";
		public	string	iTempPath = "";
		public	string	IDVer = "";
		public	string	AppVersion = "";
		public	int	RevNum;
		public	int	LastCheckIn;
		IDVariant iUserName = new IDVariant();
		public Hashtable WebServicesUrl = new Hashtable();
		public Hashtable ServiceConnectors = new Hashtable();
		public com.obrivia.doc.IDDocHelper DocHelper;
		// COLLECTIONS
		public ArrayList PendingLocks = new ArrayList();
		public ArrayList TempFiles = new ArrayList();
		public ArrayList CompList = new ArrayList();
		public ArrayList InitComps = new ArrayList();
		internal ArrayList CompAlreadyNotified;
		
		public WebEntryPoint() : base()
		{
			MainFrm = this;
			// PATH
			IDVariant oPATH = GetSetting(new IDVariant(), new IDVariant("PATH"));
			if (oPATH.Type != IDVariant.VAR_NULL )
				RealPath = oPATH.stringValue();
			else
			    RealPath = System.Web.HttpContext.Current.Server.MapPath("");
			iTempPath = RealPath + Path.DirectorySeparatorChar + "temp";
		}
		
		~WebEntryPoint()
		{
			EndSession();
		}
		
		public IDVariant GetSetting(IDVariant Section, IDVariant Key)
		{
			object val = WebConfigurationManager.AppSettings[Key.stringValue()];
			return IDVariant.convertObject(val);
		}
		
		public bool UseDecimalDot()
		{
			return iUseDecimalDot;
		}
		
		public void set_UseDecimalDot(bool b)
		{
			iUseDecimalDot = b;
		}

		public virtual string GetAppUrl()
		{
			return GetAppUrl(true);
		}

		public virtual string GetAppUrl(bool defDoc)
		{
			return GetAppUrl(defDoc, true);
		}

		public virtual string GetAppUrl(bool defDoc, bool defPort)
		{
			return com.obrivia.ids.Glb.GetAppUrl(defDoc, defPort);
		}
		
		public virtual IDDocument CreateDocument(string ClassName)
		{
			return CreateDocument(ClassName, new ArrayList());
		}

		public virtual IDDocument CreateDocument(string ClassName, ArrayList compAlreadyNotified)
		{
			return null;
		}
		
		public virtual bool CreateDocument(IDCollection IDColl, string ClassName)
		{
			return CreateDocument(IDColl, ClassName, new ArrayList());
		}
		
		public virtual bool CreateDocument(IDCollection IDColl, string ClassName, ArrayList compAlreadyNotified)
		{
			return false;
		}
		
		public virtual void OpenConnection(IDConnection DB)
		{
		}
		
		public IDConnection GetDBByName(string Name)
		{
			IDBObject db = GetDBObjByName(Name);
			if (db == null)
				return null;
			return db.GetDB();
		}
		
		public virtual IDBObject GetDBObjByName(string Name)
		{
			return null;
		}
		
		public virtual void CloseDBConnections()
		{
		}

		public virtual void log(string Message)
		{
		}

		public virtual int IMDBOffset()
		{
			return 0;
		}
		
		public void InitComponents()
		{
			if (CompList.Count == 0)
				return;
			foreach (com.obrivia.ids.WebEntryPoint comp in CompList)
			{
				comp.SetOwner(this);
			}
			BeginCompRequest();
		}

		public virtual void BeginCompRequest()
		{
			foreach (com.obrivia.ids.WebEntryPoint comp in CompList)
			{
				// Copy these object explicitely only if they have not been setted in the component
				// NOTE: there will be issues when trying to pass as parameter of a document's method
				// a string reffering one of these objects.
				if (RealPath.Length > 0 && comp.RealPath.Length == 0)
					comp.RealPath = RealPath;

				comp.RevNum = this.RevNum;
				comp.IDVer = this.IDVer;
				comp.AppVersion = this.AppVersion;

				if (comp.RolObj == null)
					comp.CreateCompRoles();
				comp.BeginCompRequest();
			}
		}
		
		private Assembly GetLoader(string LibName)
		{
			if (LibName.Equals(""))
				return this.GetType().Assembly;
			if (LibName.IndexOf('\\') == -1 && LibName.IndexOf('/') == -1) // not absolute path
				LibName = Path.Combine(RealPath, "bin", LibName);
			return Assembly.LoadFrom(LibName);
		}
		
		public object CreateObjFromLibrary(string LibName, string ClsName)
		{
			Assembly loader = GetLoader(LibName);
			com.obrivia.ids.WebEntryPoint comp = null;
			object obj = null;
			if (!LibName.Equals(""))
			{
				Type type = null;
				Type comType = typeof(com.obrivia.ids.WebEntryPoint);
				Type[] lTypes = loader.GetTypes();
				foreach (Type lType in lTypes)
				{
					if (lType.IsSubclassOf(comType))
					{
						type = lType;
						break;
					}
				}		
				foreach (com.obrivia.ids.WebEntryPoint c in this.CompList)
				{
					if (type.IsInstanceOfType(c))
					{
						comp = c;
						break;
					}				
				}
				string nameSpace = type.FullName.Substring(0, type.FullName.LastIndexOf('.'));
				if (comp == null)
				{
					comp = this.GetApplication().GetCompFromNameSpace(nameSpace);
					if (comp != null && !comp.SharedInstance)
						comp = null;
				}
				if (comp == null)
				{
					comp = (com.obrivia.ids.WebEntryPoint)loader.CreateInstance(type.FullName, false, BindingFlags.CreateInstance, null, new object[1], null, null);
					if (comp.ParamsObj().DemoMode == 1)
						return null;
					comp.CompNameSpace = nameSpace;
					comp.AttachCompTo(this);
					comp.SetOwner(this);
					comp.TimerObj.ActivateTimers(0, true); // Initialize the component's timers
					BeginCompRequest();
					MethodInfo method = type.GetMethod("InitApp");
					method.Invoke(comp, null);
				}
				if (comp != null)
				{
					obj = loader.CreateInstance((comp.CompNameSpace != null ? comp.CompNameSpace + "." : "") + ClsName);
					if (obj is IDDocument) {
						((IDDocument)obj).SetMainFrm(comp, comp.IMDB);
					}
				}
			}
			else
			{
				obj = loader.CreateInstance(ClsName);
				if (obj is IDDocument) {
					((IDDocument)obj).SetMainFrm(this, IMDB);
				}
			}
			return obj;
		}
		
		public IDArray GetLibraryObjList(string LibName, bool flDocs)
		{
			Assembly loader = GetLoader(LibName);
			Type docType = typeof(IDDocument);
			IDArray objList = new IDArray();
			Type[] lTypes = loader.GetTypes();
			foreach (Type lType in lTypes)
			{
				if (lType.IsNotPublic)
					continue;
				if (lType.IsSubclassOf(docType))
				{
					if (!lType.Name.Equals("MyWebForm"))
						objList.add_Value(new IDVariant(lType.Name));
				}
			}
			return objList;
		}
		
		public com.obrivia.ids.WebEntryPoint GetCompFromNameSpace(string ns)
		{
			for (int i = 0; i < CompList.Count; i++)
			{
				com.obrivia.ids.WebEntryPoint comp = ((com.obrivia.ids.WebEntryPoint)CompList[i]).GetCompFromNameSpace(ns);
				if (comp != null)
					return comp;
			}
			return null;
		}
		
		public IDVariant UserName()
		{
			return iUserName;
		}
		
		public void set_UserName(IDVariant v)
		{
			iUserName = v;
		}
		
		public void DispatchToComp(string meth, object[] par)
		{
			if (CompList.Count == 0)
				return;
			if (CompAlreadyNotified == null)
				CompAlreadyNotified = new ArrayList();
			foreach (com.obrivia.ids.WebEntryPoint comp in CompList)
			{
				if (comp.SharedInstance && CompAlreadyNotified.IndexOf(comp.CompNameSpace) != -1)
					continue;
				MethodInfo m = comp.GetType().GetMethod(meth);
				if (m != null)
				{
					CompAlreadyNotified.Add(comp.CompNameSpace);
					m.Invoke(comp, par);
				}
			}
			CompAlreadyNotified = null;
		}
		
		// Notification and event managment
		public void SendAppMessage(IDVariant message, object param)
		{
			FireOnAppMessage(message, param, new ArrayList());
		}

		public void FireOnAppMessage(IDVariant message, object param, ArrayList compAlreadyNotified)
		{
			OnAppMessage(message, param);
			
			foreach (com.obrivia.ids.WebEntryPoint comp in CompList)
				comp.FireOnAppMessage(message, param, compAlreadyNotified);
		}
		
		public virtual void OnAppMessage(IDVariant message, object param)
		{
		}
		
		// Table substitution
		public string TableSubst(string PreviousTable, string JoinType, string SrcTable, int Reason, int QryType)
		{
			IDVariant PreviousTableVar = new IDVariant(PreviousTable);
			IDVariant JoinTypeVar = new IDVariant(JoinType);
			IDVariant SrcTableVar = new IDVariant(SrcTable);
			IDVariant ReasonVar = new IDVariant((long)Reason);
			IDVariant QryTypeVar = new IDVariant((long)QryType);
			OnTableSubstitution(PreviousTableVar, JoinTypeVar, SrcTableVar, ReasonVar, QryTypeVar);
			if (Reason == 0)
				return SrcTableVar.stringValue();
			else
				return JoinTypeVar.stringValue();
		}

		public virtual void OnTableSubstitution(IDVariant PreviousTable, IDVariant JoinType, IDVariant SrcTable, IDVariant Reason, IDVariant QryType)
		{
			DispatchToComp("OnTableSubstitution", new object[] { PreviousTable, JoinType, SrcTable, Reason, QryType });
		}
		
		public IMDBObj getIMDB()
		{
			return IMDB;
		}
		
		public DTTEngine getDTTObj()
		{
			return DTTObj;
		}

		public com.obrivia.ids.RTCEngine getRTCObj()
		{
			return RTCObj;
		}

		public com.obrivia.ids.Roles getRolObj()
		{
			return RolObj;
		}

		public string getRealPath()
		{
			return RealPath;
		}
		
		public string TempPath()
		{
			return iTempPath;
		}
		
		public void set_TempPath(string newVal)
		{
			iTempPath = newVal;
		}
		
		public IDVariant Caption()
		{
			return new IDVariant(AppDomain.CurrentDomain.FriendlyName);
		}
		
		public IWebEntryPoint GetApplication()
		{
			return this;
		}
		
		public void AddTempFile(string FilePath)
		{
			TempFiles.Add(FilePath);
		}

		public object ID_DOExecuteINT(string DOXML, string MethodName, string ClassName, object[] Params, bool RetDoc, ref string RetDocXML)
		{
			object Res;
			try {
				IDDocument doc = CreateDocument(ClassName);
				doc.SetMainFrm(this, null);
				com.obrivia.doc.MDOInit.LoadFromXML(doc, DOXML, false);
				Type[] aTypes = new Type[Params.Length];
				int i;
				for (i = 0; i < Params.Length; i++)
					aTypes[i] = Params[i].GetType();
				MethodInfo method = doc.GetType().GetMethod(MethodName, aTypes);
				Res = method.Invoke(doc, Params);
				if (RetDoc)
				{
					if (MethodName == "LoadCollectionBE")
						RetDocXML = (string)Res;
					else
						RetDocXML = doc.SaveToXML(false, "", 9999);
				}
			} finally {
				EndSession();
			}
			object[] iResDOEx = new object[2];
			iResDOEx[0] = Res;
			iResDOEx[1] = RetDocXML;
			return iResDOEx;
		}
		
		public virtual void OnFileOperation(IDVariant Operation, IDVariant FileName, IDVariant Allow)
		{
		}

		public string ID_ReceiveFileINT(byte[] FileData, string Extension)
		{
			DTTObj.AddRequest(this, true);
			string tmpFile = Path.Combine(RealPath, new GUID().ToString() + "." + Extension);
			IDVariant tmpFileVar = new IDVariant(tmpFile);
			IDVariant allow = new IDVariant();
			try {
				OnFileOperation(new IDVariant("RECEIVE"), tmpFileVar, allow);
				if ((allow.Type == IDVariant.VAR_NULL || !allow.isFalse()) && (allow.Type != IDVariant.VAR_NULL || IsInsideRealPath(tmpFileVar.stringValue())))
					File.WriteAllBytes(tmpFileVar.stringValue(), FileData);
				else {
					tmpFileVar = new IDVariant();
					DTTObj.AddMsg(2, "", 100, "ID_ReceiveFileINT", "Operation not allowed");
				}
			} finally {
				EndSession();
			}
			return (tmpFileVar.Type != IDVariant.VAR_NULL ? tmpFileVar.stringValue() : "");
		}

		public byte[] ID_SendFileINT(string FileName)
		{
			DTTObj.AddRequest(this, true);
			IDVariant fileNameVar = new IDVariant(FileName);
			IDVariant allow = new IDVariant();
			byte[] ris;
			try {
				OnFileOperation(new IDVariant("SEND"), fileNameVar, allow);
				if ((allow.Type == IDVariant.VAR_NULL || !allow.isFalse()) && (allow.Type != IDVariant.VAR_NULL || IsInsideRealPath(fileNameVar.stringValue()))) {
					ris = File.ReadAllBytes(fileNameVar.stringValue());
				} else {
					ris = new byte[0];
					DTTObj.AddMsg(2, "", 101, "ID_SendFileINT", "Operation not allowed");
				}
			} finally {
				EndSession();
			}
			return ris;
		}

		private bool IsInsideRealPath(string filePath)
		{
			string basePath = Path.GetFullPath(RealPath.Length > 0 ? RealPath : ".");
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(filePath);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		public virtual void EndSession()
		{
			com.obrivia.doc.MDOInit.ReleasePendingLocks(this);
			for (int i = 0; i < TempFiles.Count; i++) {
				try {
					string filePath = (string)TempFiles[i];
					if (File.Exists(filePath))
						File.Delete(filePath);
				} catch (Exception) {
				}
			}
			CloseDBConnections();
			DTTObj.EndRequest();
		}
	}

}
