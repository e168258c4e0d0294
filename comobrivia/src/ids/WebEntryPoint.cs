/*
 * Holds the per-session state of an application entry point and lets a tree of component entry
 * points share it. When an instance has a CompOwner, most getter and setter pairs forward to that
 * owner, so the root instance's private fields hold the one value the whole tree sees.
 * AttachCompTo adds a component to an owner's CompList and binds it to an owner. InitComponents
 * then calls SetOwner on each listed component, which points the component at the owner's
 * handlers, caches and lists and merges its own command, timer, indicator, IMDB and sync objects
 * into the owner's. On each request BeginCompRequest walks the component tree to hand out the
 * request objects, and EndCompRequest walks it again to clear them.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Web;
namespace com.obrivia.ids
{
	[Serializable]
	public partial class WebEntryPoint : IWebEntryPoint
	{
		/// <summary>
		/// IdxForm of the command sets that belong to documents rather than to a form: outside
		/// 1..65535, so ACommand shows them on every form.</summary>
		public enum CMD_IDX_VALUES { CMD_IDX_DOCUMENTS = -1 }
		/// <summary>
		/// Points to this same instance from the constructor onward.
		/// </summary>
		public	WebEntryPoint MainFrm=null;
		public	bool AlreadyDestroyed=false;
		/// <summary>
		/// The request-bound objects below are excluded from serialization of this Serializable
		/// class. BeginCompRequest copies them from the owner into each component on every request.
		/// </summary>
		[NonSerialized]		public	HttpRequest Request=null;
		[NonSerialized]		public	HttpResponse Response=null;
		[NonSerialized]		public	StreamWriter Out=null;
		[NonSerialized]		public	Stream OutStr=null;
		[NonSerialized] private		HttpContext iParent=null;
		public String iWelcomeURL="";
		public String iLogoffURL="";
		public String AppPath="";
		public String AppName="";
		public String RealPath="";
		public String iTempPath="";
		public DTTEngine DTTObj=new DTTEngine();
		public CmdHandler CmdObj=null;
		public IndHandler IndObj=null;
		public Roles RolObj=null;
		public RTCEngine RTCObj=null;
		public TimerHandler TimerObj=null;
		public ErrorHandler ErrObj=null;
		public VoiceHandler VoiceObj=null;
		public ImdbInit IwImdb=null;
		public IMDBObj IMDB=null;
		public VisAttrList VisualStyleList=new VisAttrList();
		public int RevNum=0;
		public int LastCheckIn=0;
		public DateTime StartRequestTS;
		public VBFiles VBFile=new VBFiles();
		public String IDVer="";
		public String AppVersion="";
		public IDMap remoteSQLite;
		public IDMap remoteSS;
		public bool InitAppDone=false;
		private WebForm iActiveForm=null;
		private WebForm iDockedForm=null;
		public int GlbPanelFlags=0;
		public int IntSesNumber=0;
		public bool RefreshNextClick=false;
		public int iClickCounter=0;
		public int TreeScrollTop=0;
		private bool VoiceCommandExecuted=false;
		public bool WidgetMode=false;
		private bool iRedirectNewWindow=false;
		private int iAlertType=0;
		public bool ShowCalendar=false;
		public int IEVer=0;
		public int BrowserClass=0;
		public int BrowserSubClass=0;
		private bool iShiftKey=false;
		private bool iCtrlKey=false;
		private bool iAltKey=false;
		public int MenuAutoCollapse=0;
		public ArrayList StackForm=new ArrayList();
		public ArrayList screenZones=new ArrayList();
		public Hashtable QwlRoles=new Hashtable();
		public IDMap MimeMap;
		public bool UseRD=false;
		public StringBuilder ResBuf=null;
		public int ResCount=0;
		public int ResTotal=0;
		public int RDStatus=0;
		public bool RDHeader=false;
		public bool RDForm=false;
		public bool RDDockForm=false;
		public bool RDSB=false;
		public bool RDOpenPopup=false;
		public bool RDClosePopup=false;
		public bool RDDelayPopup=false;
		public bool RDPopupClosedForcibly=false;
		public int GZipEnabled=0;
		public bool DisableRender=false;
		public int LastDockType=0;
		public bool iRefreshUI=false;
		public com.obrivia.doc.IDDocument ActivedDocument=null;
		public com.obrivia.doc.DOMDProp ActivedProperty=null;
		public com.obrivia.doc.DOMDProp ActivedExtProperty=null;
		public com.obrivia.doc.IDDocHelper DocHelper=null;
		public com.obrivia.doc.SyncService SyncObject=null;
		public Shell ShellObject=null;
		public WebApiHandler WebApiObject=null;
        public int MenuW=0;
		/// <summary>
		/// Bit mask read by VisualFlag and changed by set_VisualFlag, only on the root instance of
		/// a component tree.
		/// </summary>
		protected int iVisualFlags=3839;
		/// <summary>
		/// Replaced only by SetMotionThreshold, together with iRotMotionThreshold, and only when
		/// either new value differs.
		/// </summary>
		private IDVariant iAccelMotionThreshold=new IDVariant(999);
		private IDVariant iRotMotionThreshold=new IDVariant(999);
		private int iScreenW=0;
		private int iScreenH=0;
		internal IDVariant iCaption=new IDVariant();
		internal String iImage="";
		public Params iParamsObj=null;
		public ProgressBar ProgrBar=null;
		internal String TrayletRefreshCommand="";
		public String LoginMessage="";
		[NonSerialized]		public InstDev.PGIDX iINDE_X=null;
		public IDVariant iRefreshInterval=new IDVariant(-1);
		public int iIsMobile=-1;
		public int iAccentColor=0xC28100;
		public int iIsBootsrap=-1;
		public int iIsIonic=-1;
		public int iSecondaryColor=0x64DB32;
		public int iDangerColor=0x3D3DF5;
		public int iLightColor=0xF4F4F4;
		public int iDarkColor=0x222222;
		public int iBrightColor=0x25C1FF;
		public int iVibrantColor=0x993366;
		public int BaseTimerIdx=0;
		public int BaseCmdSetIdx=0;
		public int BaseCmdLinIdx=0;
		public ArrayList TempFiles=new ArrayList();
		public ArrayList PDFPrints=new ArrayList();
		private IDVariant iRedirectTo=new IDVariant();
		private IDVariant iRedirectFeatures=new IDVariant();
		private IDVariant iAlertMessage=new IDVariant();
		private IDVariant iRefreshLocation=new IDVariant(0L);
		public Hashtable ConfStack=new Hashtable();
		public WebEntryPoint CompOwner=null;
		public IWebEntryPoint CompOwnerNT=null;
		internal ArrayList CompAlreadyNotified=null;
		public ArrayList CompList=new ArrayList();
		private Hashtable CompDispatchMethodsCache=new Hashtable();
		public String CompNameSpace;
		/// <summary>
		/// Running form-index offset shared by reference through a component tree. The root creates
		/// it at MAX_FORMS, and each SetOwner shifts a component's form constants by the current
		/// value and then adds MAX_FORMS again.
		/// </summary>
		public IDVariant iFrmOffs=null;
		/// <summary>
		/// Full type names of components already merged into the owner's handlers. The list is
		/// shared from the root so each component type is merged at most once.
		/// </summary>
		public ArrayList InitComps=null;
		/// <summary>
		/// Static, so one value is shared by every instance in the process rather than kept per
		/// session.
		/// </summary>
		public static ServerSessionManager SSManager=null;
		internal	String iwrd_ss="";
		internal	String iwrd_ace="";
		internal	String iwrd_pd="";
		internal	String iwrd_wci="";
		internal	String iwrd_wce="";
		internal	String iwrd_wcu="";

		public String URLData="";
		public Hashtable UrlParams=new Hashtable();
		public bool GlbRoleCmdSetEnabled=true;
		public bool GlbRoleCmdLinEnabled=true;
		public bool GlbRoleCommandEnabled=true;
		public String HelpFile="";
		public String iActiveHelpFile="";
		public int MenuType=1;
		public String HostName="";
		public int BInfo_Type=-1;
		public int BInfo_Ver=-1;
		public bool DesktopRendered=false;
		public bool RD3CreateFullTree=false;
		public bool RD3CompressFiles=false;
		public bool RD3PanRevalidate=false;
		public bool RD3UseManifest=false;
		public bool RD3CanOWA=false;
		public bool RD3EnableOWA=false;
		private String LastRD3Reply;
		private int RD3LastRequest=0;
		private bool RD3Changed=false;
		private bool RD3BlobUploaded=false;
		private bool iHasConfirm=false;
		private bool VSInited=true;
		public bool DeleteAfterDownload=false;
		public bool SaveAttachment=false;
		public String RDExitURL="";
		public int ClosingForm=-1;

		internal Hashtable RDToken=new Hashtable();
		public String MenuIdx="";
		public ArrayList PrelImgs=new ArrayList();
		public Hashtable LookupCache=new Hashtable();
		public Hashtable SchemaCache=new Hashtable();
		public ArrayList DOModifiedList=new ArrayList();
		public Hashtable WebServicesUrl=new Hashtable();
		public Hashtable ServiceConnectors=new Hashtable();
		public ArrayList PendingLocks=new ArrayList();
		public ArrayList RefreshLookups=new ArrayList();
		public bool SharedInstance=true;
		public String SessionName="";
		public String SessionQueryString="";

		private int iMDITop;
		private int iMDILeft;
		private int iScreenHeight;
		private int iScreenWidth;

		// Description: variables for the rendering animations
		public String StartAnimationDef;                 //when an application is activated
		public String ExpandCmdSetAnimationDef;          //when a command set is executed
		public String PopupMenuAnimationDef;             //opening the command menu and context menus
		public String ShowFormAnimationDef;              //when a form (including popup ones) is opened
		public String OpenModalAnimationDef;             //when a modal window is opened
		public String MessageAnimationDef;               //when a new message line is rendered, 1st sub-state
		public String LastMessageAnimationDef;           //when a new message line is rendered, 2nd sub-state
		public String CollapseFrameAnimationDef;         //when a frame is collapsed
		public String ExpandTreeAnimationDef;            //when a tree node is expanded & refresh the tree
		public String ChangeLayoutAnimationDef;          //when a layout changed
		public String QBETipAnimationDef;                //when a QBE tip is rendered
		public String ChangeTabPageAnimationDef;         //when a new tab page is shown
		public String ShowGraphAnimationDef;             //when a graphcontrol is previewd
		public String ChangeBookPageAnimationDef;        //when a new book page is shown
		public String RedirectAnimationDef;              //when the window shows new content
		public String PreviewAnimationDef;               //when a preview is shown
		public String DockedAnimationDef;                //when a docked window is opend
		public String PopupResizeAnimationDef;           //when a popup is resized
		public String TooltipAnimationDef;               //when a tooltip is rendered
		public String TaskbarAnimationDef;               //when a new message line is rendered
		public String ComboAnimationDef;                 //when a ComboBox is rendered

		private bool ShouldEatNextMessage=false;
		private bool EatNextMessage=false;

		public ArrayList RD3Events=new ArrayList();
		/// <summary>
		/// Fixed set of 28 change flags. The BitArray does not grow on its own.
		/// </summary>
		private BitArray RD3PropChg=new BitArray(28);

		private int iSideMenuWidth=160;
		public int CloseAllEvent=6;
		public int CloseAppEvent=6;
		private ArrayList confirmNodes=new ArrayList();
		public String RD3EntryPoint="";
		public ArrayList RD3CliExecute=new ArrayList();
		public String FileToSend="";
		public String ComboNameSep="; ";
		private int ListenKeys=0;
		public bool InitializingQueries=false;

		bool iLateDBTableSubstitution=false;			//LateDBTableSubstitution property
		int ShutDownMessage=0;
		/// <summary>
		/// Like the other accessor pairs below, this walks up CompOwner links until it reaches an
		/// instance with no owner and uses that instance's field.
		/// </summary>
		public HttpContext Parent()
		{
			return CompOwner==null ? iParent : CompOwner.Parent();
		}
		public void set_Parent(HttpContext newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_Parent(newVal);
			else
				iParent=newVal;
		}
		public VisAttrList GetVisualStyleList()
		{
			return CompOwner==null ? VisualStyleList : CompOwner.GetVisualStyleList();
		}
		public WebForm ActiveForm()
		{
			return CompOwner==null ? iActiveForm : CompOwner.ActiveForm();
		}
		public void set_ActiveForm(WebForm newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_ActiveForm(newVal);
			else
				iActiveForm=newVal;
		}
		/// <summary>
		/// Yields 0 when no form is active, so callers need no null check.
		/// </summary>
		public int ActiveFormIdx()
		{
			return ActiveForm()==null ? 0 : ActiveForm().FormIdx;
		}
		/// <summary>
		/// When RD3 rendering is on, this reports no docked form even if one was stored through
		/// set_DockedForm.
		/// </summary>
		public WebForm DockedForm()
		{
			if (CompOwner!=null)
				return CompOwner.DockedForm();
			return ParamsObj().UseRD3 ? null : iDockedForm;
		}
		public void set_DockedForm(WebForm newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_DockedForm(newVal);
			else
				iDockedForm=newVal;
		}
		public int ClickCounter()
		{
			return CompOwner==null ? iClickCounter : CompOwner.ClickCounter();
		}
		public void set_ClickCounter(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_ClickCounter(newVal);
			else
				iClickCounter=newVal;
		}
		public IDVariant RedirectTo()
		{
			return CompOwner==null ? iRedirectTo : CompOwner.RedirectTo();
		}
		public void set_RedirectTo(IDVariant newVal)
		{
			// A component stores nothing itself; the root keeps the value and applies the path
			// check.
			if (CompOwner!=null)
				CompOwner.set_RedirectTo(newVal);
			else
			{
				iRedirectTo=newVal;
				// Without this guard an empty RealPath would make StartsWith true for every url,
				// so every redirect would be rewritten.
				if (RealPath.Length>0)
				{
					String url=iRedirectTo.stringValue();
					// A url that begins with the physical root or the temp path is replaced by
					// Glb.ToRelativeUrl's result, and a message is logged through DTTObj. For
					// example, with RealPath "/srv/app" and url "/srv/app/temp/a.pdf", the url is
					// rewritten.
					if (url.StartsWith(RealPath) || url.StartsWith(TempPath()))
					{
						String url2=Glb.ToRelativeUrl(this,iRedirectTo.stringValue());
						DTTObj.AddMsg(2,"",225,"MainFrm.set_RedirectTo","The redirect url must be a relative path: changed to '"+url2+"'");
						iRedirectTo=new IDVariant(url2);
					}
				}
			}
		}
		public IDVariant RedirectFeatures()
		{
			return CompOwner==null ? iRedirectFeatures : CompOwner.RedirectFeatures();
		}
		/// <summary>
		/// The word "save", in any case, is turned into empty features plus SaveAttachment=true.
		/// Any other value is stored as given and clears SaveAttachment. For example, "SAVE" stores
		/// "" and sets the flag, while "width=300" stores "width=300" and leaves the flag false.
		/// </summary>
		public void set_RedirectFeatures(IDVariant newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_RedirectFeatures(newVal);
			else
			{
				SaveAttachment=false;
				if (newVal.CompareToIgnoreCase(new IDVariant("save"))==0)
				{
					newVal=new IDVariant("");
					SaveAttachment=true;
				}
				iRedirectFeatures=newVal;
			}
		}
		public IDVariant AlertMessage()
		{
			return CompOwner==null ? iAlertMessage : CompOwner.AlertMessage();
		}
		public void set_AlertMessage(IDVariant newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_AlertMessage(newVal);
			else
				iAlertMessage=newVal;
			// Runs in both branches, after forwarding too, so VoiceObj must be set on this
			// instance when an alert is assigned.
			VoiceCommandExecuted=VoiceObj.VoiceCommandExecuted;
		}
		public IDVariant RefreshLocation()
		{
			return CompOwner==null ? iRefreshLocation : CompOwner.RefreshLocation();
		}
		public void set_RefreshLocation(IDVariant newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_RefreshLocation(newVal);
			else
			{
				iRefreshLocation=newVal;
				// The change mark is set only on the root, which holds the value.
				RD3Change(16);
			}
		}
		/// <summary>
		/// Returns the masked bits, not a bool. With flag 4, the result is 4 when that bit is set
		/// and 0 otherwise.
		/// </summary>
		public int VisualFlag(int flag)
		{
			return CompOwner==null ? iVisualFlags & flag : CompOwner.VisualFlag(flag);
		}
		public void set_VisualFlag(int value, int flag)
		{
			if (CompOwner!=null)
				CompOwner.set_VisualFlag(value,flag);
			else
			{
				// Parsed as (iVisualFlags & ~flag) | value. The bits in flag are cleared first,
				// then value is OR-ed in, so bits of value outside flag are also set. For example,
				// flags 1010b with flag 0010b and value 0 become 1000b.
				iVisualFlags=iVisualFlags & ~flag | value;
				RD3Change(20);
			}
		}
		public void SetMotionThreshold(IDVariant accel,IDVariant rot)
		{
			if (CompOwner!=null)
				CompOwner.SetMotionThreshold(accel,rot);
			else
			{
				// Both thresholds are replaced together, and the change is marked only when at
				// least one differs by equals.
				if (iAccelMotionThreshold.equals(accel) == false || iRotMotionThreshold.equals(rot) == false)
				{
					iAccelMotionThreshold=accel;
					iRotMotionThreshold=rot;
					RD3Change(19);
				}
			}
		}
		public bool RedirectNewWindow()
		{
			return CompOwner==null ? iRedirectNewWindow : CompOwner.RedirectNewWindow();
		}
		public void set_RedirectNewWindow(bool newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_RedirectNewWindow(newVal);
			else
				iRedirectNewWindow=newVal;
		}
		public String LoginMsg()
		{
			return CompOwner==null ? LoginMessage : CompOwner.LoginMsg();
		}
		public void set_LoginMsg(String newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_LoginMsg(newVal);
			else
				LoginMessage=newVal;
		}
		public int AlertType()
		{
			return CompOwner==null ? iAlertType : CompOwner.AlertType();
		}
		public void set_AlertType(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_AlertType(newVal);
			else
				iAlertType=newVal;
		}
		public String ActiveHelpFile()
		{
			return CompOwner==null ? iActiveHelpFile : CompOwner.ActiveHelpFile();
		}
		public bool ShiftKey()
		{
			return CompOwner==null ? iShiftKey : CompOwner.ShiftKey();
		}
		public void set_ShiftKey(bool newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_ShiftKey(newVal);
			else
				iShiftKey=newVal;
		}
		public bool CtrlKey()
		{
			return CompOwner==null ? iCtrlKey : CompOwner.CtrlKey();
		}
		public void set_CtrlKey(bool newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_CtrlKey(newVal);
			else
				iCtrlKey=newVal;
		}
		public bool AltKey()
		{
			return CompOwner==null ? iAltKey : CompOwner.AltKey();
		}
		public void set_AltKey(bool newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_AltKey(newVal);
			else
				iAltKey=newVal;
		}
		/// <summary>
		/// Any nonzero n counts as true.
		/// </summary>
		public void SetVSInited(int n)
		{
			VSInited = n!=0;
		}
		public int ScreenW()
		{
			return CompOwner==null ? iScreenW : CompOwner.ScreenW();
		}
		public void set_ScreenW(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_ScreenW(newVal);
			else
				iScreenW=newVal;
		}
		public int ScreenH()
		{
			return CompOwner==null ? iScreenH : CompOwner.ScreenH();
		}
		public void set_ScreenH(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_ScreenH(newVal);
			else
				iScreenH=newVal;
		}
		/// <summary>
		/// Each read calls ConnectToInde before returning the stored object.
		/// </summary>
		public InstDev.PGIDX INDE_X
		{
			get {ConnectToInde(); return iINDE_X;}
		}
		public bool hasConfirm()
		{
			return CompOwner==null ? iHasConfirm : CompOwner.hasConfirm();
		}
		public void set_hasConfirm(bool newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_hasConfirm(newVal);
			else
				iHasConfirm=newVal;
		}
		public int MDITop()
		{
			return CompOwner==null ? iMDITop : CompOwner.MDITop();
		}
		public void set_MDITop(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_MDITop(newVal);
			else
				iMDITop=newVal;
		}
		public int MDILeft()
		{
			return CompOwner==null ? iMDILeft : CompOwner.MDILeft();
		}
		public void set_MDILeft(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_MDILeft(newVal);
			else
				iMDILeft=newVal;
		}
		public int ScreenHeight()
		{
			return CompOwner==null ? iScreenHeight : CompOwner.ScreenHeight();
		}
		public void set_ScreenHeight(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_ScreenHeight(newVal);
			else
				iScreenHeight=newVal;
		}
		public int ScreenWidth()
		{
			return CompOwner==null ? iScreenWidth : CompOwner.ScreenWidth();
		}
		public void set_ScreenWidth(int newVal)
		{
			if (CompOwner!=null)
				CompOwner.set_ScreenWidth(newVal);
			else
				iScreenWidth=newVal;
		}
		/// <summary>
		/// The helper objects receive this instance, and SetOwner later replaces several of them
		/// with the owner's. WebFrame.InitTBZones is a static call, made again for every instance.
		/// </summary>
		public WebEntryPoint()
		{
			MainFrm=this;
			BrowserClass=0;
			BrowserSubClass=0;
			ProgrBar=new ProgressBar(this);
			SyncObject=new com.obrivia.doc.SyncService(this);
			ShellObject=new Shell(this);
			WebApiObject=new WebApiHandler(this);
			WebFrame.InitTBZones();
		}

		/// <summary>
		/// Empty in this class. SetOwner calls it with the current form offset on the first
		/// instance of each component type.
		/// </summary>
		public virtual void ShiftFrmConst(int frmOfs)
		{
		}

		/// <summary>
		/// The base versions from here down return 0, null or false. The shorter overloads pass a
		/// new empty list for the component-notification argument.
		/// </summary>
		public virtual int IMDBOffset()
		{
			return 0;
		}

		public virtual com.obrivia.doc.IDDocument CreateDocument(String ClassName)
		{
			return CreateDocument(ClassName,new ArrayList());
		}
		public virtual com.obrivia.doc.IDDocument CreateDocument(String ClassName, ArrayList compAlreadyNotified)
		{
			return null;
		}
		public virtual bool CreateDocument(com.obrivia.doc.IDCollection IDColl, String ClassName)
		{
			return CreateDocument(IDColl,ClassName,new ArrayList());
		}
		public virtual bool CreateDocument(com.obrivia.doc.IDCollection IDColl, String ClassName, ArrayList compAlreadyNotified)
		{
			return false;
		}
		public virtual com.obrivia.doc.IDDocument GetFromDNA(IDVariant DNA, bool FromCache, int NumLevel)
		{
			return GetFromDNA(DNA,FromCache,NumLevel,false);
		}
		public virtual com.obrivia.doc.IDDocument GetFromDNA(IDVariant DNA, bool FromCache, int NumLevel, bool SkipLoad)
		{
			return null;
		}

		/// <summary>
		/// The component is added to the owner's CompList before any other check, so it is listed
		/// there even when it is already bound elsewhere. Owner must be one of the two
		/// WebEntryPoint types, or owncl stays null.
		/// </summary>
		public void AttachCompTo(IWebEntryPoint Owner)
		{
			ArrayList owncl=null;
			if(Owner is com.obrivia.ids.WebEntryPoint)
				owncl=((com.obrivia.ids.WebEntryPoint)Owner).CompList;
			else if(Owner is com.obrivia.ws.WebEntryPoint)
				owncl=((com.obrivia.ws.WebEntryPoint)Owner).CompList;

			owncl.Add(this);
			// A shared instance that already has an owner is only listed again. It stays bound to
			// its first owner, and CreateComponents is not repeated.
			if(SharedInstance)
			{
				if(CompOwner!=null || CompOwnerNT!=null)
					return;
			}
			// A shared instance is bound to the owner's application object rather than to the
			// direct Owner.
			if(SharedInstance)
				Owner=Owner.GetApplication();
			if(Owner is WebEntryPoint)
				CompOwner=(WebEntryPoint)Owner;
			else
				CompOwnerNT=Owner;
			CreateComponents();
		}

		public WebEntryPoint GetCompFromNameSpace(String ns)
		{
			return GetCompFromNameSpace(ns,null);
		}
		/// <summary>
		/// Depth-first search that returns this instance or the first component whose CompNameSpace
		/// equals ns, or null if none matches. compHandled holds the namespaces already entered, so
		/// a shared component reached through two owners is searched once, while a non-shared one
		/// is searched each time it is reached.
		/// </summary>
		public WebEntryPoint GetCompFromNameSpace(String ns, ArrayList compHandled)
		{
			if(CompNameSpace!=null && CompNameSpace.Equals(ns))
				return this;
			if(compHandled==null)
				compHandled=new ArrayList();

			WebEntryPoint ret=null;
			foreach(WebEntryPoint o in CompList)
			{
				if(!o.SharedInstance || compHandled.IndexOf(o.CompNameSpace)==-1)
				{
					compHandled.Add(o.CompNameSpace);
					WebEntryPoint r=o.GetCompFromNameSpace(ns,compHandled);
					if(r!=null)
					{
						ret=r;
						break;
					}
				}
			}
			return ret;
		}
		public virtual void CreateComponents()
		{
		}
		/// <summary>
		/// Only a root with no owner and an empty CompList creates its components here. Only a root
		/// without CompOwner creates the shared offset and type list that SetOwner hands down.
		/// After the SetOwner calls, cmpInited moves from 1 to 2 on such a root.
		/// </summary>
		public void InitComponents()
		{
			if(CompOwner==null && CompOwnerNT==null && CompList.Count==0)
				CreateComponents();
			if(CompOwner==null && iFrmOffs==null)
				iFrmOffs=new IDVariant((long)ParamsObj().MAX_FORMS);
			if(CompOwner==null && InitComps==null)
				InitComps=new ArrayList();

			foreach(WebEntryPoint COT in CompList)
				COT.SetOwner(this);

			if(CompOwner==null && cmpInited==1)
				cmpInited=2;
		}

		/// <summary>
		/// Keeps an owner already set and copies the owner's object references rather than their
		/// contents, so later changes on either side are seen by both.
		/// </summary>
		private void SetOwner(WebEntryPoint own)
		{
			if(CompOwner==null)
				CompOwner=own;

			DTTObj=CompOwner.DTTObj;
			ErrObj=CompOwner.ErrObj;
			RTCObj=CompOwner.RTCObj;
			StackForm=CompOwner.StackForm;
			ConfStack=CompOwner.ConfStack;
			confirmNodes=CompOwner.confirmNodes;
			UrlParams=CompOwner.UrlParams;
			RDToken=CompOwner.RDToken;
			PrelImgs=CompOwner.PrelImgs;
			TempFiles=CompOwner.TempFiles;
			PDFPrints=CompOwner.PDFPrints;
			RD3Events=CompOwner.RD3Events;
			// ParamsObj settings are copied as values, so later changes on the owner are not
			// reflected here.
			ParamsObj().UseRD3=CompOwner.ParamsObj().UseRD3;
			ParamsObj().DefaultDateMask=CompOwner.ParamsObj().DefaultDateMask;
			ParamsObj().DefaultTimeMask=CompOwner.ParamsObj().DefaultTimeMask;
			ParamsObj().UseDecimalDot=CompOwner.ParamsObj().UseDecimalDot;
			ParamsObj().AutoDynRows=CompOwner.ParamsObj().AutoDynRows;
			UseRD=CompOwner.UseRD;
			RD3CliExecute=CompOwner.RD3CliExecute;
			ProgrBar=CompOwner.ProgrBar;
			SessionName=CompOwner.SessionName;
			SessionQueryString=CompOwner.SessionQueryString;
			LookupCache=CompOwner.LookupCache;
			DOModifiedList=CompOwner.DOModifiedList;
			WebServicesUrl=CompOwner.WebServicesUrl;
			SchemaCache=CompOwner.SchemaCache;
			ShellObject=CompOwner.ShellObject;
			VoiceObj=CompOwner.VoiceObj;
			WebApiObject=CompOwner.WebApiObject;
			if(CompOwner.ParamsObj().DemoMode!=0)
				ParamsObj().DemoMode=CompOwner.ParamsObj().DemoMode;

			iFrmOffs=CompOwner.iFrmOffs;
			InitComps=CompOwner.InitComps;
			// bnu is true when this component type was already merged. A second instance of the
			// same type then reuses the owner's objects without appending its own or shifting its
			// form constants.
			bool bnu=InitComps.IndexOf(GetType().FullName)!=-1;
			if(!bnu)
				ShiftFrmConst(iFrmOffs.intValue());
			if(!bnu)
				CmdObj.AppendTo(CompOwner.CmdObj);
			// After appending, the component drops its own handler and uses the owner's merged
			// one. The same order holds for TimerObj, IndObj and SyncObject.
			CmdObj=CompOwner.CmdObj;
			if(!bnu)
				TimerObj.AppendTo(CompOwner.TimerObj);
			TimerObj=CompOwner.TimerObj;
			if(!bnu)
				IndObj.AppendTo(CompOwner.IndObj);
			IndObj=CompOwner.IndObj;
			if(!bnu)
				IwImdb.AppendTo(CompOwner.IwImdb);
			else
				IwImdb.IMDB=CompOwner.IwImdb.IMDB;
			IMDB=IwImdb.IMDB;
			VisualStyleList.SynchTo(CompOwner.GetVisualStyleList());
			if(!bnu)
				SyncObject.AppendTo(CompOwner.SyncObject);
			SyncObject=CompOwner.SyncObject;
			VBFile=CompOwner.VBFile;

			// The offset advances by MAX_FORMS on every call, including for repeated types. For
			// example, with MAX_FORMS 100 the root starts at 100, the first component shifts by
			// 100 and leaves 200, and the next shifts by 200.
			iFrmOffs.@set(new IDVariant((long)(iFrmOffs.intValue()+ParamsObj().MAX_FORMS)));
			if(!bnu)
				InitComps.Add(GetType().FullName);
			// Recursion into the component's own CompList happens only the first time its type is
			// seen, and the type name is added first so the nested call sees it.
			if(!bnu)
				InitComponents();
		}
		/// <summary>
		/// Binding to an owner of the com.obrivia.ws type shares only tracing, RTC, service urls,
		/// the type list and the IMDB. Unlike the other overload, it always calls InitComponents.
		/// </summary>
		public void SetOwner(com.obrivia.ws.WebEntryPoint own)
		{
			if(CompOwnerNT==null)
				CompOwnerNT=own;

			DTTObj=own.DTTObj;
			RTCObj=own.RTCObj;
			WebServicesUrl=own.WebServicesUrl;
			InitComps=own.InitComps;
			bool bnu=InitComps.IndexOf(GetType().FullName)!=-1;

			if(!bnu)
				IwImdb.AppendTo(own.IwImdb);
			else
				IwImdb.IMDB=own.IwImdb.IMDB;
			IMDB=IwImdb.IMDB;

			if(!bnu)
				InitComps.Add(GetType().FullName);
			InitComponents();
		}


		public virtual void BeginCompRequest()
		{
			BeginCompRequest(null);
		}
		/// <summary>
		/// Each request first fills the component's path fields when the component has none, then
		/// hands it the owner's request, response and output objects and version data. The
		/// component then does the same for its own components. The namespace list keeps a shared
		/// component from being visited twice.
		/// </summary>
		public virtual void BeginCompRequest(ArrayList compAlreadyNotified)
		{
			if(compAlreadyNotified==null)
				compAlreadyNotified=new ArrayList();

			foreach(WebEntryPoint o in CompList)
			{
				if(!o.SharedInstance || compAlreadyNotified.IndexOf(o.CompNameSpace)==-1)
				{
					compAlreadyNotified.Add(o.CompNameSpace);
					if(RealPath.Length>0 && o.RealPath.Length==0)
					{
						o.AppPath=AppPath;
						o.AppName=AppName;
						o.RealPath=RealPath;
					}
					o.Request=Request;
					o.Response=Response;
					o.Out=Out;
					o.OutStr=OutStr;
					o.RevNum=RevNum;
					o.IDVer=IDVer;
					o.AppVersion=AppVersion;
					if(RolObj!=null && o.RolObj == null)
						o.CreateCompRoles();
					o.BeginCompRequest(compAlreadyNotified);
				}
			}
		}
		public virtual void EndCompRequest()
		{
			EndCompRequest(null);
		}
		/// <summary>
		/// Only Request and Response are cleared on the way back down the tree. Out and OutStr keep
		/// their last values.
		/// </summary>
		public virtual void EndCompRequest(ArrayList compAlreadyNotified)
		{
			if(compAlreadyNotified==null)
				compAlreadyNotified=new ArrayList();

			foreach(WebEntryPoint o in CompList)
			{
				if(!o.SharedInstance || compAlreadyNotified.IndexOf(o.CompNameSpace)==-1)
				{
					compAlreadyNotified.Add(o.CompNameSpace);
					o.Request=null;
					o.Response=null;
					o.EndCompRequest(compAlreadyNotified);
				}
			}
		}

		/// <summary>
		/// bnu stays true when there are no role entries or every role has no items. In that case,
		/// or when RTCObj is enabled, the component takes its owner's role objects. A component
		/// with at least one non-empty role and RTC disabled keeps its own.
		/// </summary>
		public virtual void CreateCompRoles()
		{
			bool bnu=true;
			if (RolObj.iRoles != null)
			{
				for (int i = 0; i < RolObj.iRoles.Length && bnu != false; i++ )
				{
					ARole role = RolObj.iRoles[i];
					if (role != null && role.Items.Length > 0)
						bnu = false;
				}
			}
			if (bnu || RTCObj.Enabled)
			{
				if (CompOwner != null)
				{
					RolObj = CompOwner.RolObj;
					QwlRoles = CompOwner.QwlRoles;
				}
				else if (CompOwnerNT != null)
				{
					RolObj = CompOwnerNT.getRolObj();
				}
			}
		}

		/// <summary>
		/// An empty name returns this type's assembly. A bare file name is resolved under
		/// the site's bin folder, and a name containing a slash is passed to LoadFrom as given.
		/// </summary>
		private System.Reflection.Assembly GetLoader(String LibName)
		{
			if(LibName=="")
				return this.GetType().Assembly;
			
			if(LibName.IndexOf('\\')==-1 && LibName.IndexOf('/')==-1)
				LibName=System.IO.Path.Combine(RealPath, "bin", LibName);
            // Assembly.LoadFrom throws FileNotFoundException when the resolved file does not
            // exist.
            return System.Reflection.Assembly.LoadFrom(LibName);
		}
	}
}
