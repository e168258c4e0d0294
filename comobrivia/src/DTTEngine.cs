namespace com.obrivia
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Xml;
    using System.Globalization;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Reflection;
    using System.IO;

    using com.obrivia.ids;
    using com.obrivia.doc;

	/// <summary>
	/// One instance holds the debug state of one session: the open request, the kept list, nesting
	/// and masking state, configuration from Init, and the statements prepared by InitDB. Almost
	/// every method reads or changes these shared fields, so calls have to come in order: Init
	/// once, InitDB before any database work, then AddRequest and EndRequest around each request
	/// with the Add* calls in between.
	/// </summary>
	[Serializable] public class DTTEngine
	{
        /// <summary>
        /// Detail levels from none to statements, ordered so that a larger number means more
        /// detail. MoveReqToPassive drops an item whose Level() is above PassiveLevel, and loaded
        /// sessions set ShowLevel to LEV_STATEM to show everything.
        /// </summary>
        public const int LEV_NONE       = (int)0;
        public const int LEV_EXCEPT     = (int)1;
        public const int LEV_PROCS      = (int)2;
        public const int LEV_CTRLBLCKS  = (int)3;
        public const int LEV_QUERY      = (int)4;
        public const int LEV_STATEM     = (int)5;

        /// <summary>
        /// Item type codes stored in DTTItem.ItemType. Closing methods find their block-opening
        /// item (IT_IF, IT_FOREACH, IT_WHILE, IT_FORI, IT_SWITCH, IT_ENTERPROC) by Guid and type,
        /// and restore CurrentIndLevel from it. IT_TOKEN, IT_PARAMETER, IT_MESSAGE_TK,
        /// IT_DBDATASRC, IT_IMDBDATASRC and IT_ENDQUERY items are created here only as sub-items of
        /// another item, never appended to the request directly.
        /// </summary>
        public const int IT_NULL        = (int)-1;
        public const int IT_LOOPDET     = (int)0;
        public const int IT_ENTERPROC   = (int)1;
        public const int IT_EXITPROC    = (int)2;
		public const int IT_IF			= (int)3;
		public const int IT_ENTERIF		= (int)4;
		public const int IT_ENTERELSE	= (int)5;
		public const int IT_ENDIF		= (int)6;
		public const int IT_ASSIGN		= (int)7;
		public const int IT_ERROR		= (int)8;
		public const int IT_BREAK		= (int)9;
		public const int IT_EXCEPTION	= (int)10;
		public const int IT_RETURN	    = (int)11;
		public const int IT_SUBPROC	    = (int)12;
		public const int IT_FOREACH	    = (int)13;
		public const int IT_ENDFOREACH	= (int)14;
		public const int IT_DBDATASRC   = (int)15;
		public const int IT_IMDBDATASRC = (int)16;
		public const int IT_WHILE       = (int)17;
		public const int IT_ENDWHILE    = (int)18;
		public const int IT_QUERY       = (int)19;
		public const int IT_ENDQUERY    = (int)20;
		public const int IT_PARAMETER   = (int)21;
		public const int IT_TOKEN       = (int)22;
        public const int IT_CONTINUE    = (int)23;
        public const int IT_SWITCH      = (int)24;
        public const int IT_ENTERSWITCH = (int)25;
        public const int IT_ENDSWITCH   = (int)26;
        public const int IT_FORI        = (int)27;
        public const int IT_ENDFORI     = (int)28;
        public const int IT_MESSAGE     = (int)48;
        public const int IT_MESSAGE_TK  = (int)49;
        public const int IT_USER        = (int)50;
		public const int IT_TRACE		= (int)100;
        public const int IT_TEST        = (int)200;

        /// <summary>
        /// Query kinds passed as ObjType to AddQuery. Each is a multiple of 256. EndQuery picks its
        /// slow-query limit from them, and the data-source methods turn a STMT_QRY_SELVAR query
        /// into a warning when it returns more than one row.
        /// </summary>
        public const int STMT_QRY_DELETE= (int)256;
        public const int STMT_QRY_UPDATE= (int)512;
        public const int STMT_QRY_INSVAL= (int)768;
        public const int STMT_QRY_INSSEL= (int)1024;
        public const int STMT_QRY_SELVAR= (int)1280;
        public const int STMT_QRY_SELECT= (int)1536;
        public const int STMT_QRY_SELCOL= (int)1792;

        public const int PT_EVENT        = (int)0; // DTTProcTypes
        public const int PT_EVENT_RECUR  = (int)1; // DTTProcTypes
        public const int PT_FUNCTION     = (int)2; // DTTProcTypes
        public const int PT_PROCEDURE    = (int)3; // DTTProcTypes
        public const int PT_PROC_ITEM    = (int)4; // DTTProcTypes

        /// <summary>
        /// Message severities, where a lower number is more severe. AddMsg keeps a message only
        /// when MsgType &lt;= MsgLevel. For example, MsgLevel 2 keeps errors (1) and warnings (2)
        /// but drops info (3) and verbose (4).
        /// </summary>
        public const int DTTMSG_NONE = (int)0;
        public const int DTTMSG_VERB = (int)4;
        public const int DTTMSG_INFO = (int)3;
        public const int DTTMSG_WARN = (int)2;
        public const int DTTMSG_ERROR= (int)1;
        /// <summary>
        /// Alternate names that resolve to the DTTMSG_ values above. TRACE and DTT_DBG both equal
        /// DTTMSG_VERB. DT_QUERY_FIND reuses the STMT_QRY_SELECT value.
        /// </summary>
        public const int DTT_ERR = DTTMSG_ERROR, DTT_WARNING = DTTMSG_WARN, DTT_INFO = DTTMSG_INFO, DTT_DBG = DTTMSG_VERB, TRACE = DTTMSG_VERB;
        public const int MSG_ERROR = DTTMSG_ERROR, MSG_WARNING = DTTMSG_WARN, JDMSG_WARNING = DTTMSG_WARN, MSG_DEBUG = DTTMSG_VERB;
        public const int DT_APPEND = 0, DT_QUERY_FIND = STMT_QRY_SELECT; // AddQuery's type of a panel's select

        /// <summary>
        /// Object kinds and attribute kinds passed as TraceType to AddTraceItem and as ObjType to
        /// AddTraceToken. This class only stores them in ObjType and never branches on them.
        /// </summary>
        public const int TRC_ITMAIN     = (int)1;
        public const int TRC_ITFORM     = (int)2;
        public const int TRC_ITFRAME    = (int)3;
        public const int TRC_ITPANEL    = (int)4;
        public const int TRC_ITTREE     = (int)5;
        public const int TRC_ITTABBED   = (int)6;
        public const int TRC_ITCOMMAND  = (int)7;
        public const int TRC_ITMENU     = (int)8;
        public const int TRC_ITTOOLBAR  = (int)9;
        public const int TRC_ITBUTBAR   = (int)10;
        public const int TRC_ITCAPTBAR  = (int)11;
        public const int TRC_ITERROR    = (int)12;

        public const int TRC_MAINCAPTION = (int)1;
	    public const int TRC_MAININDIC	 = (int)2;
        public const int TRC_FORMINDIC	 = (int)3;
        public const int TRC_FORMCAPTION = (int)4;
        public const int TRC_FORMMESSAGE = (int)5;
        public const int TRC_FRAMECAPTION= (int)6;
        public const int TRC_PANCAPTION  = (int)7;
        public const int TRC_PANFLDVALUE = (int)8;
        public const int TRC_TREECAPTION = (int)9;
        public const int TRC_TREENODE    = (int)10;
        public const int TRC_TABCAPTION  = (int)11;
        public const int TRC_CMDCAPTION  = (int)12;
        public const int TRC_CMDCOMMAND  = (int)13;
        public const int TRC_ERRNUMBER   = (int)14;
        public const int TRC_ERRDESCR    = (int)15;

        /// <summary>
        /// Test event kinds stored as the ObjType of IT_TEST items. TST_TERM items are left out
        /// whenever help steps are counted or played (EndRequest, RenderHelp). In RenderHelp,
        /// TST_FLDCHG is the one kind that leaves MissingClick true.
        /// </summary>
        public const int TST_APPLOGUP    = (int)1;
        public const int TST_APPLOGIN    = (int)2;
        public const int TST_FRMMENU     = (int)10;
        public const int TST_FRMCLOSE    = (int)11;
        public const int TST_FRMSELECT   = (int)12;
        public const int TST_TREEEXP     = (int)20;
        public const int TST_TREECLK     = (int)21;
        public const int TST_TREENCHK    = (int)22;
        public const int TST_PANROWSEL   = (int)30;
        public const int TST_PANLOCK     = (int)31;
        public const int TST_PANTOOLBAR  = (int)32;
        public const int TST_PANCHGPG    = (int)33;
        public const int TST_PANSORT     = (int)34;
        public const int TST_PANLOOKUP   = (int)35;
        public const int TST_PANMSELTLB  = (int)36;
        public const int TST_FLDCHG      = (int)40;
        public const int TST_FLDACT      = (int)41;
        public const int TST_CMDSET      = (int)50;
        public const int TST_CMD         = (int)51;
        public const int TST_TABSELPG    = (int)60;
        public const int TST_BOOKTOOLBAR = (int)70;
        public const int TST_MENU        = (int)80;
        public const int TST_BLOB        = (int)81;
        public const int TST_TOOLBAR     = (int)82;
        public const int TST_INDIC       = (int)83;
        public const int TST_CLOSEALL    = (int)84;
        public const int TST_ERROR       = (int)85;
        public const int TST_LOGOFF      = (int)86;
        public const int TST_TERM        = (int)87;

        

        /// <summary>
        /// The request being recorded. It is null between EndRequest (or CancelRequest) and the
        /// next AddRequest, and while it is null AddItem and the sub-item methods record nothing.
        /// </summary>
        internal DTTRequest AttRequest = null;
	    /// <summary>
	    /// Nesting counter for AddRequest(w, true). A nested call made while a request is open only
	    /// increments it. Each EndRequest decrements it and returns, so only the outermost
	    /// EndRequest really closes the request.
	    /// </summary>
	    internal int AttRequestCount = 0;
	    /// <summary>
	    /// The item AddItem created last. AddToken and AddParameter attach to it when no parent
	    /// Guid is given, and ExitProc writes TotalTickCount into it. Methods that skip recording
	    /// set it to null so a later token is not hung on an older item.
	    /// </summary>
	    internal DTTItem AttItem = null;
	    /// <summary>
	    /// Request id counter. It is incremented before each new request and decremented by
	    /// CancelRequest. The loaders recount it so that it ends one past the number of loaded
	    /// requests. RenderRequest sends it to the page as ReqsNum.
	    /// </summary>
	    internal int AttID = 0;
        internal bool AlreadyInit = false;
        /// <summary>
        /// Current nesting depth, set to 1 by AddRequest. Procedure and block entries raise it, and
        /// each closing method sets it back to the IndLevel of its matching opening item.
        /// </summary>
        internal int CurrentIndLevel = 0;
        internal bool ShowTime = false;
        /// <summary>
        /// Kept requests in recording order. The open request is always the last entry, which is
        /// why CancelRequest and EndRequest remove the last entry when they discard it.
        /// </summary>
        internal ArrayList Requests = new ArrayList();
        internal bool SnapshotLoaded = false;
        /// <summary>
        /// Per-procedure settings keyed by the 36-character Guid. Each value is a DTTItem used only
        /// for its Collect and Visible flags, which ProcCommand toggles, SaveProcs and LoadProcs
        /// persist, and EnterProc applies.
        /// </summary>
        internal Hashtable Procs = new Hashtable();
        internal bool ProcShowed = true;
        /// <summary>
        /// Milliseconds ExitProc spent on its own bookkeeping. GetTicks subtracts it so that the
        /// exit item's timestamp leaves out that time. It is nonzero only during ExitProc.
        /// </summary>
        internal int ProfileTicks = 0;
        /// <summary>
        /// Message numbers hidden with HideMessage or the HM command. HideMessage skips duplicates,
        /// but the HM branch of ParseCommand adds without checking.
        /// </summary>
        internal ArrayList HiddenMessages = new ArrayList();
        internal bool ProcLoaded = false;
        /// <summary>
        /// Breakpoint strings added with the AB command. They are stored upper-cased, with at most
        /// 8, and each request checks itself against them through HasBP.
        /// </summary>
        public  ArrayList BreakPoints = new ArrayList();
        public string RunMode = "";
        public string FixedDebugFile = "";
        public string ShowRequest = "";
        public string LastCmdRes = "";
        public string Name = "";
        public string Description = "";
        public int Level = 0;
		public int MsgLevel = 0;
        public bool TraceEnabled = false;
        public bool TestEnabled = false;
        public bool HelpGeneration = false;
        public bool HelpGenerationActive = false;
        public bool TestRunning = false;
        public bool RecordRunning = false;
        public int NextSessionID = -1;
        public int ShowLevel = 0;
        public int ShowMsgLevel = 0;
        /// <summary>
        /// Loop and stack limits. CheckLoop compares cycle counts with MaxLoopCycles and
        /// LoggedLoops, and EnterProc reports MaxStackLoops when a call is refused. Init sets their
        /// defaults from TraceEnabled and then lets configuration override them.
        /// </summary>
        public int MaxLoopCycles = 0;
        public int LoggedLoops = 0;
        public int MaxStackLoops = 0;
        /// <summary>
        /// Maximum number of rows copied into a data-source item; Init defaults it to 10. A table
        /// of 25 rows therefore shows only its first 10.
        /// </summary>
        public int MaxRecToDump;
	    public int TraceRecToDump;
        /// <summary>
        /// Thresholds read by CompactRequests. Above RequestsToPassive kept requests, one active
        /// request is trimmed. Above RequestsToPerm, one trimmed request also leaves memory and is
        /// saved to the database if PermSaveToDB allows.
        /// </summary>
        public int RequestsToPassive = 0;
        public int RequestsToPerm = 0;
        /// <summary>
        /// Filters MoveReqToPassive applies when it trims a request: item level, message severity
        /// and whether trace items survive. Init derives them from TestEnabled.
        /// </summary>
        public int PassiveLevel = 0;
        public int PassiveMsgLevel = 0;
        public bool PassiveTraceEnabled = false;
        public bool PermSaveToDB = false;
        /// <summary>
        /// Cleared after a session is loaded from the database or a snapshot, which stops
        /// AddRequest from opening new requests on loaded data. Render still draws when
        /// SnapshotLoaded is set.
        /// </summary>
        public bool Enabled = true;
	    public IDConnection DB;
	  	/// <summary>
	  	/// Chooses the SQL dialect in PrepareSQLcommands. Only the value 3590 is tested, and any
	  	/// other value gets the identity-based statements.
	  	/// </summary>
	  	public int DBClass = 0;
	   	internal IDPreparedStatement SQLSessInsert;
	    internal IDPreparedStatement SQLSessUpdate;
	    /// <summary>
	    /// Database id of the session row. Zero means no row exists yet, so CreateSession inserts
	    /// one the first time something is saved.
	    /// </summary>
	    public int SessionID = 0;
	 	public IDPreparedStatement SQLReqInsert;
	    public IDPreparedStatement SQLItemInsert;
	    internal IDPreparedStatement SQLGetSessID;
	    public IDPreparedStatement SQLGetReqID;
	   	public IDPreparedStatement SQLGetItemID;
	    public IDPreparedStatement SQLSessLoad;
	   	public IDPreparedStatement SQLReqLoad;
	   	public IDPreparedStatement SQLItemLoad;
	   	public IDPreparedStatement SQLSubItemLoad;
	    public int UserID = 0;
        internal int SessionTestSrcID = 0;
        /// <summary>
        /// A second engine that holds the session to compare against. While it is set, Render draws
        /// two detail panes side by side, and the EXPIT/CMPIT and REQCHK events read requests from
        /// it.
        /// </summary>
        public DTTEngine RefDTTObj = null;
        public bool HelpEnabled = false;
 		public string HelpSMTPServer;
        public string HelpSMTPUsername;
        public string HelpSMTPPassword;
	    public string HelpAddress;
	    public string HelpSubject;
	    public string HelpName;
        public string HelpRecallTo;
        public string HelpReplyTo;
	    public string HelpDescription;
	    public bool HelpAutoSendMail = false;
        /// <summary>
        /// Time of the last help mail. Zero ticks means none was sent, which lets the first manual
        /// mail through CanSendHelpMail. LastSentReqID does the same for automatic mails, using -1.
        /// </summary>
        internal DateTime LastSentTime = new DateTime(0);
        internal int LastSentReqID = -1;
        /// <summary>
        /// Loop masking state. CheckLoop stores the Guid and depth of a loop that ran past
        /// LoggedLoops cycles. MaskDebugItems then hides everything at or below that depth until
        /// the loop's own Guid is seen one level above it.
        /// </summary>
        internal string MaskGuid = "";
        internal int MaskIndLevel = -1;
        internal int HelpReqIdx = 0;
        internal int HelpTotItems = 0;
        internal int HelpErrors = 0;
        /// <summary>
        /// Depth at which a procedure's Procs flags turned collection or visibility off. ExitProc
        /// turns the flag back on once CurrentIndLevel is back at or above that depth. LevelCollect
        /// -1 means collection was never turned off by a procedure.
        /// </summary>
        internal int LevelCollect;
        internal int LevelVisible;
        /// <summary>
        /// When ItemCollect is false AddItem records nothing; AddRequest sets it from DTTStarted.
        /// ItemVisible is copied into each new item's Visible flag.
        /// </summary>
        internal bool ItemCollect = true;
        internal bool ItemVisible = true;
        public bool DTTStarted = false;
        public bool DTT2File = false;
        public string DTTFileName = "";
        public bool ShowRecurr = true;
        /// <summary>
        /// Chooses rows instead of columns for the two comparison panes; the ROTATE event toggles
        /// it.
        /// </summary>
        internal bool flTestHorizontal = false;
        /// <summary>
        /// Entry point of the request being served. AddRequest and several session methods set it,
        /// and EndRequest, SaveSession and EndSession clear it. Snapshots, database access, help
        /// mails and data-source dumps use it, so they only work while it is set.
        /// </summary>
        internal IWebEntryPoint MainFrm = null;

       	// ----------------------------------
		// Costruttore
		// ----------------------------------
		public DTTEngine(){
            // Repeats the field defaults. Init must still be called before recording, because the
            // loop limits, thresholds and configured levels are set only there.
            Level = LEV_NONE;
            MsgLevel = LEV_NONE;
            TraceEnabled = false;
            TestEnabled = false;
            HelpGeneration = false;
            HelpGenerationActive = false;
	        MaskGuid = "" ;
	        MaskIndLevel = -1;
	        AlreadyInit = false;
            Enabled = true;
            NextSessionID = -1;
            RecordRunning = false;
            ShowRecurr = true;
            ProcShowed = true;
            DTTStarted = false;
		}

        /// <summary>
        /// Current time in milliseconds. DateTime ticks are 100 ns units, so subtracting the fixed
        /// offset and dividing by 10000 gives ms. ExitProc profiles with the same formula, so
        /// values from the two can be subtracted directly.
        /// </summary>
        public virtual long GetTickCount()
        {
            return (System.DateTime.Now.Ticks-621355968000000000L)/10000;
        }
		// ----------------------------------
		// Inizializza il dtt per un utente
		// ----------------------------------
        public virtual void Init(int vLevel, int vMsgLevel, bool vTrace, bool vTest, bool vHelp, IWebEntryPoint w){
	        // Runs only once per engine. Any later call returns at once, so changing the
	        // configuration requires a new engine.
	        if (AlreadyInit) return;

            // A nonzero requested level also starts collection immediately through DTTStarted, and
            // prints both levels to standard output.
            if (vLevel > 0)
            {
                Console.Out.WriteLine("DTT_LEVEL=" + vLevel);
                Console.Out.Flush();

                Console.Out.WriteLine("DTT_MSGLEVEL=" + vMsgLevel);
                Console.Out.Flush();

                DTTStarted = true;
            }

	        AlreadyInit = true;
	        // The effective Level and MsgLevel come from the application's configured constants,
	        // read by GetConst with these ids, with the arguments as defaults. ShowLevel and
	        // ShowMsgLevel keep the arguments unchanged for the debug window's filters.
	        Level = w.getRTCObj().GetConst("2644B5C1-6387-4E9A-9481-F2A973A4CCD0", vLevel);
	        MsgLevel = w.getRTCObj().GetConst("97A1A665-A117-42A0-8C40-48079EE5F2CD", vMsgLevel);
            ShowLevel = vLevel;
            ShowMsgLevel = vMsgLevel;
	        TraceEnabled = vTrace;
	        TestEnabled = vTest;
	        HelpGeneration = vHelp;

            TraceRecToDump = w.getRTCObj().GetConst("B85E1BB7-E7C0-4D6B-BAB6-EFC98B1FF5B7", 1);
  
            // Default loop limits depend on tracing: 1000 cycles and a stack limit of 32 without
            // it, 1,000,000 and 100 with it. The configured constants read just below can override
            // both.
            if (!TraceEnabled)
            {
                MaxLoopCycles   = 1000;
                MaxStackLoops   = 32;
            }
            else
            {
                MaxLoopCycles   = 1000000;
                MaxStackLoops   = 100;
            }
            MaxLoopCycles   = w.getRTCObj().GetConst("78A3F157-59CD-43CF-9002-2DCDD4D639D7", MaxLoopCycles);
            LoggedLoops     = w.getRTCObj().GetConst("F899CBB9-4C90-40A3-B90C-95852DA339A1", 10);
            MaxStackLoops   = w.getRTCObj().GetConst("8138A398-AFF0-46E5-8614-4ADA34FD090F", MaxStackLoops);
            MaxRecToDump    = w.getRTCObj().GetConst("1EDC9C1F-11C6-4FDF-A4B2-0905D2CC6E2C", 10);
            RequestsToPassive = w.getRTCObj().GetConst("062349E2-029E-4171-BADF-401D041F1E3B", 50);
            RequestsToPerm    = w.getRTCObj().GetConst("22E56642-C0DA-45A5-A1AD-F4FF05E8D38F", 100);
            // With testing on, a trimmed request keeps items at the full Level, MsgLevel and
            // trace. Otherwise MoveReqToPassive keeps only exception-level items and messages of
            // warning severity or worse, and drops trace items.
            PassiveLevel    = TestEnabled ? Level : LEV_EXCEPT;
            PassiveMsgLevel = TestEnabled ? MsgLevel : DTTMSG_WARN;
            PassiveTraceEnabled  = TestEnabled;
            PermSaveToDB         = w.getRTCObj().GetConst("3CD4F00A-A42D-4CD0-B05F-5A5A8C45F295", false);

            // Help mails are on by default only when tracing is, unless configuration says
            // otherwise.
            HelpEnabled  = w.getRTCObj().GetConst("81048684-4515-4A09-872C-0D3FC2817664", TraceEnabled);
            
            // HELP_AUTOSENDMAIL
            HelpAutoSendMail = w.getRTCObj().GetConst("A4FDFFD5-6590-40E0-B469-4B54ED031ADA", false);
            
            // MAILER_HELP_SMTPSERVER
	        HelpSMTPServer = w.getRTCObj().GetConst("45949632-FE35-43E5-9E86-1200433A037A", "");
            
            // MAILER_USERNAME
            HelpSMTPUsername = w.getRTCObj().GetConst("8FADF024-10DB-40fa-90A4-3851B2960E86", "");
            
            // MAILER_PASSWORD
            HelpSMTPPassword = w.getRTCObj().GetConst("FDFF0513-6FD7-49d1-8F45-9F1AB86D5291", "");

            // HELP_ADDRESS
		    HelpAddress = w.getRTCObj().GetConst("769E5A70-9153-4075-8A74-91BF4E76E277", "");
		    
		    // HELP_SUBJECT
		    HelpSubject = w.getRTCObj().GetConst("BBF7F8EF-C0E3-4C4C-9F40-F888A2018706", "");
		    
		    // HELP_NAME
		    HelpName = w.getRTCObj().GetConst("D2C579BC-9E31-4A77-B2AC-9D46310D9B58", "");

            // HELP_DESCRIPTION
            HelpDescription = w.getRTCObj().GetConst("1F9CB062-5F43-47E8-BA4A-BE84DB22BD99", "");

            // HELP_RECALLTO
            HelpRecallTo = w.getRTCObj().GetConst("7A90FA60-E29F-42B3-A206-C66BA869F095", "");

            // HELP_REPLYTO
            HelpReplyTo = w.getRTCObj().GetConst("92E2D505-5147-473E-B454-3E6B6337FBFC", "");
            
            // Resets both mail throttles so that CanSendHelpMail never blocks the first help mail
            // after Init.
            LastSentTime = new DateTime(0);
            LastSentReqID = -1;
        }
		


		// ----------------------------------
		// Inizializza la classe DTTEngine con connessione e prepara statement SQL
		// ----------------------------------
		public virtual void InitDB(IDConnection vDB, int vDBClass){
			// PrepareSQLcommands builds its statements from DBClass, so DBClass must be stored
			// before the call. The connection is only kept here; later methods open it through
			// MainFrm.OpenConnection.
			DB = vDB;
			DBClass = vDBClass;
			PrepareSQLcommands();
		}
		
       	// ----------------------------------
		// This renders HTML for the DTT Window, in response to a DTT call from the browser
        // ----------------------------------
        public virtual void Render(com.obrivia.ids.WebEntryPoint w, string Evn){
            // Nothing is written while debugging is off, unless a loaded snapshot or comparison is
            // on display (SnapshotLoaded).
            if (Level == (int)0 && !SnapshotLoaded) {
                return;
            }
            if (!Enabled && !SnapshotLoaded) {
                return; // DTT off for this user
            }
            DTTRequest idx = null;
            int b = 0;
            // The empty event draws the outer frameset. On the left it puts the request list and,
            // when not comparing, a command form under it; on the right an empty Detail frame that
            // the later REQ events fill.
            if (Evn.Equals("")) {
                w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                w.WriteStr("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=EmulateIE7\" />");
                w.WriteStr("<title>Debug Window</title>");
                w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
                
                w.WriteStr("<frameset cols=\"20%, *\">");
                if (RefDTTObj == null) {
                    w.WriteStr("<frameset rows=\"*, 80\">");
                }
                w.WriteStr("<frame name=\"ItemList\" src=\"" + w.UrlFor(Glb.ITEM_DTT, "Req") + "\" noresize>");
                if (RefDTTObj == null) {
                    w.WriteStr("<frame name=\"CmdForm\" noresize scrolling=no src=\"" + w.UrlFor(Glb.ITEM_DTT, "Cmd") + "\"></frameset>");
                }
                w.WriteStr("<frame name=\"Detail\" src=\"\">");
                
                w.WriteStr("</frameset></html>");
            } else if (Evn.Equals("FORM")) {
                try {
                    // Applies the filter levels posted by the caption form. Any exception while
                    // reading them is ignored, and the caption of the request in ShowRequest is
                    // redrawn either way.
                    ShowMsgLevel = new IDVariant(w.Request["FLTMSG"]).intValue();
                    ShowLevel = new IDVariant(w.Request["FLTIT"]).intValue();
                }
                catch (Exception) {}
                w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
                idx = (DTTRequest)GetRequest(ShowRequest);
                if (idx != null) idx.RenderCaption(w, true, RefDTTObj != null);
            } else if (Evn.Equals("RECUR")) {
                // Flips ShowRecurr and redraws the caption of the shown request; the flag is
                // passed on elsewhere to the request rendering.
                ShowRecurr = !ShowRecurr;
                w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
                idx = (DTTRequest)GetRequest(ShowRequest);
                if (idx != null) {
                    idx.RenderCaption(w, true, RefDTTObj != null);
                }
            }
            else if(Evn.Equals("Req")){
                RenderRequest(w);
            } else if (Evn.Equals("Cmd")){
                RenderCmdForm(w);
            } else if (Evn.Equals("CMDFRM")){
                // Runs the typed command and keeps its HTML result in LastCmdRes, which
                // RenderCmdForm prints under the input box.
                LastCmdRes = ParseCommand(w.Request["CMD"], w);
                RenderCmdForm(w);
            } else if (Evn.Equals("TIMER")){
                // TIMER, START/STOP and PSHOW each flip one flag and redraw the request list.
                // START and STOP both toggle, so their effect depends only on the current
                // DTTStarted state.
                ShowTime = !ShowTime;
                RenderRequest(w);
            } else if (Evn.Equals("START") || Evn.Equals("STOP")) {
                DTTStarted = !DTTStarted;
                RenderRequest(w);
            } else if (Evn.Equals("PSHOW")){
                ProcShowed = !ProcShowed;
                RenderRequest(w);
            } else {
                w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\">");
                w.WriteStr("<script src=\"dtt.js\" type=\"text/javascript\"></script>");
                // COL and VIS events carry the 3-letter action, then a 36-character Guid, then the
                // request id from index 39. ProcCommand applies the toggle, and the method pane of
                // that request is redrawn. For example, 'VIS' + guid + '12' redraws REQPRC12.
                if (Evn.Length > 3) {
                    if (Evn.Substring(0, 3).Equals("COL") || Evn.Substring(0, 3).Equals("VIS")) {
                        ProcCommand(Evn, w);
                        Render(w, "REQPRC" + Evn.Substring(39));
                        return;
                    }
                }
                // RES clears all per-procedure settings, then redraws the method pane for the
                // request id that starts at index 6.
                if (Evn.Length > 3 && Evn.Substring(0, 3).Equals("RES")) {
                    ResetProcs(w);
                    Render(w, "REQPRC" + Evn.Substring(6));
                    return;
                }
                if (Evn.Length > 5) {
                    // EXPIT and CMPIT expand or collapse an item of the reference request. The
                    // item key sits between index 5 and the 'REF' marker, and the request id
                    // follows the marker; for example, EXPITabcREF7 expands key abc in request 7.
                    // RefDTTObj must be set when 'REF' is present, since it is used without a
                    // check.
                    if (Evn.Substring(0, 5).Equals("EXPIT") || Evn.Substring(0, 5).Equals("CMPIT")) {
                        b = Evn.IndexOf("REF");
                        if (b >= 0) {
                            ShowRequest = Evn.Substring(b + 3);
                            idx = (DTTRequest)RefDTTObj.GetRequest(ShowRequest);
                            if (idx != null) idx.ExpandItem(Evn.Substring(5, b - 5), Evn.Substring(0, 5).Equals("EXPIT"), false);
                        } 
                        Render(w, "REQREF" + ShowRequest);
                        return;
                    }
                }
                // REQ events name a sub-frame with three letters at index 3 and carry the request
                // id from index 6, as in REQTOP5, REQREF5, REQCHK5 or REQPRC5. ShowRequest
                // remembers the id for later FORM and RECUR events.
                if (Evn.Length > 3 && Evn.Substring(0, 3).Equals("REQ"))
                {
                    ShowRequest = Evn.Substring(6);
                    if (Evn.Length > 6 && Evn.Substring(3, 3).Equals("TOP")) {
                        idx = (DTTRequest)GetRequest(Evn.Substring(6));
                        if (idx != null) idx.RenderCaption(w, false, RefDTTObj != null);
                    }
                    else if (Evn.Length > 6 && Evn.Substring(3, 3).Equals("REF"))
                    {
                        if (RefDTTObj != null) {
                            idx = (DTTRequest)RefDTTObj.GetRequest(Evn.Substring(6));
                        } else {
                            idx = null;
                        }

                        if (RefDTTObj != null) {
                            w.WriteStr("<script language=\"javascript\" type=\"text/javascript\">");
                            w.WriteStr("function onBodyScroll() {");
                            w.WriteStr(" try {");
                            w.WriteStr("  parent.ReqChk.document.body.scrollTop = parent.ReqRef.document.body.scrollTop;");
                            w.WriteStr("  parent.ReqChk.document.body.scrollLeft = parent.ReqRef.document.body.scrollLeft;");
                            w.WriteStr(" } catch (e) {}");
                            w.WriteStr("}");
                            w.WriteStr("</script>");
                        }
                        w.WriteStr("</head>");
                        DTTRequest req = (DTTRequest)GetRequest(Evn.Substring(6));
                        if (req != null) req.Render(w, ShowTime, "", idx);
                    }
                    else if (Evn.Length > 6 && Evn.Substring(3, 3).Equals("CHK"))
                    {
                        // Right pane while comparing. The roles are swapped: the reference
                        // engine's request is drawn with the 'chk' marker, and this engine's
                        // request with the same id is passed in. RefDTTObj must be set here.
                        idx = (DTTRequest)GetRequest(Evn.Substring(6));
                        w.WriteStr("<script language=\"javascript\" type=\"text/javascript\">");
                        w.WriteStr("function onBodyScroll() {");
                        w.WriteStr(" try {");
                        w.WriteStr("  parent.ReqRef.document.body.scrollTop = parent.ReqChk.document.body.scrollTop;");
                        w.WriteStr("  parent.ReqRef.document.body.scrollLeft = parent.ReqChk.document.body.scrollLeft;");
                        w.WriteStr(" } catch (e) {}");
                        w.WriteStr("}");
                        w.WriteStr("</script>");
                        w.WriteStr("</head>");
                        DTTRequest req = (DTTRequest)RefDTTObj.GetRequest(Evn.Substring(6));
                        if (req != null)  req.Render(w, ShowTime, "chk", idx);
                    }
                    else if (Evn.Length > 6 && Evn.Substring(3, 3).Equals("PRC"))
                    {
                        // Method pane, listing the request's procedures together with their Procs
                        // toggles.
                        idx = (DTTRequest)GetRequest(Evn.Substring(6));
                        if (idx != null) idx.RenderProcs(w, Procs);
                    }
                }
                else {
                    // ROTATE is followed by a request id. It flips the pane orientation and
                    // redraws that request's frameset.
                    if (Evn.Length > 6 && Evn.Substring(0, 6).Equals("ROTATE")) {
                        flTestHorizontal = !flTestHorizontal;
                        Render(w, Evn.Substring(6));
                        return;
                    }
                    // Any other event is taken as a request id and gets its frameset: a caption
                    // bar, one or two detail panes, and the method pane when ProcShowed is on,
                    // with ProcSize giving the pane's height. The id must name a kept request when
                    // ProcShowed is on, because the result of GetRequest is used directly.
                    w.WriteStr("<frameset rows=\"25, *" + (ProcShowed ? ", " + GetRequest(Evn).ProcSize(Procs) : "") + "\">");
                    w.WriteStr("<frame name=\"ReqTop\" frameborder=0 noresize scrolling=no src=\"" + w.UrlFor(Glb.ITEM_DTT, "REQTOP" + Evn) + "\">");
                    if (RefDTTObj != null) {
                        w.WriteStr("<frameset " + (flTestHorizontal ? "rows" : "cols") + "=\"50%, 50%\">");
                    }
                    w.WriteStr("<frame name=\"ReqRef\" src=\"" + w.UrlFor(Glb.ITEM_DTT, "REQREF" + Evn) + "\">");
                    if (RefDTTObj != null) {
                        w.WriteStr("<frame name=\"ReqChk\" src=\"" + w.UrlFor(Glb.ITEM_DTT, "REQCHK" + Evn) + "\">");
                        w.WriteStr("</frameset>");
                    }
                    if (ProcShowed)
                    {
                        w.WriteStr("<frame name=\"ReqPrc\" frameborder=1 src=\"" + w.UrlFor(Glb.ITEM_DTT, "REQPRC" + Evn) + "\">");
                    }
                    w.WriteStr("</frameset></html>");
                }
            }
        }
        
		// ----------------------------------
		// Renders the requests list part of html
		// ----------------------------------
        internal virtual void RenderRequest(WebEntryPoint w){
            // Writes the left-hand list page: a toolbar with refresh, profile, start/stop and
            // method-pane links, followed by one row per kept request that calls showreq with its
            // id.
            w.WriteStr("<html><head>");
            w.WriteStr("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
            w.WriteStr("<script language=\"javascript\" src=\"dtt.js\"></script>");
            w.WriteStr("<script language=\"javascript\" type=\"text/javascript\">");
            w.WriteStr("var ReqsNum=" + AttID + ";\n");
            w.WriteStr("</script>");
            w.WriteStr("<body style=\"overflow:hidden;height:100%\">");
            w.WriteStr("<table class=\"SesHdr\"><tr><td>Session</td><td>");
            w.WriteStr("<a href=\"javascript:refreshreqlist()\"><img title=\"Refresh request list\" src=\"dttimg/rotate.gif\"></a>&nbsp;&nbsp;&nbsp;&nbsp;");
            w.WriteStr("<a href=\"javascript:showprof()\"><img title=\"Show profile data\" src=\"dttimg/timer.gif\"></a>&nbsp;");
            if (DTTStarted) {
                w.WriteStr("<a href=\"" + w.UrlFor(Glb.ITEM_DTT, "STOP") + "\"><img title=\"DTT is enabled. Click to stop collecting debug data\" src=\"dttimg/tstart.gif\"></a>");
            } else {
                w.WriteStr("<a href=\"" + w.UrlFor(Glb.ITEM_DTT, "START") + "\"><img title=\"DTT is disabled. Click to start collecting debug data\" src=\"dttimg/tstop.gif\"></a>");
            }
            w.WriteStr("&nbsp;<a onclick=\"gf(window.parent.frames,'Detail').setTimeout('location.reload(false)',200)\" href=\"" + w.UrlFor(Glb.ITEM_DTT, "PSHOW") + "\"><img title=\"Open/close method window\" src=\"dttimg/tstmt.gif\"></a>");

            w.WriteStr("</td></tr></table>");
            if (Requests.Count == 0)
            {
                w.WriteStr("<br><center>(No requests available)</center>");
            }
            else {
                w.WriteStr("<div id=\"reqlist\" style=\"overflow-y:auto; height:calc(100% - 25px);\">");
                w.WriteStr("<table class=\"ReqList\">");
                IEnumerator m = Requests.GetEnumerator();
                while (m.MoveNext())
                {
                    DTTRequest idx = (DTTRequest)m.Current;
                    w.WriteStr("<tr><td>");
                    w.WriteStr("<img src=\"dttimg/" + idx.GetIcon() + "\"></td><td>");
                    w.WriteStr("<a title=\"" + Glb.HTMLEncode(idx.Description) +
                      "\" href=\"javascript:showreq('" + idx.ID + "')\">");
                    w.WriteStr("<span id=\"R" + idx.ID + "\"");
                    // Highlight order: Matches 1 gives yellow, Matches 2 gives red, and otherwise
                    // green if the request hits a breakpoint. Comparison sets Matches, so a
                    // compared request shows its comparison colour instead of its breakpoint
                    // colour.
                    if (idx.Matches == 1)
                    {
                        w.WriteStr(" style=\"background-color:yellow\"");
                    }
                    else if (idx.Matches == 2)
                    {
                        w.WriteStr(" style=\"background-color:#FF8080\"");
                    }
                    else if (idx.HasBP(w))
                    {
                        w.WriteStr(" style=\"background-color:lightgreen\"");
                    }
                    w.WriteStr(">" + Glb.HTMLEncode(idx.Name, false, true) + "</span>");
                    if (ShowTime)
                    {
                        // With the TIMER toggle on, each row also shows the request's elapsed time
                        // in ms.
                        w.WriteStr(" (" + idx.ElapsedTime + " ms)");
                    }
                    w.WriteStr("</a></td></tr>");
                }
                w.WriteStr("</table>");
                w.WriteStr("</div>");
            }
            w.WriteStr("</body></html>");
        }

		// ********************************
		// Renders the debug Command form
		// ********************************
        internal virtual void RenderCmdForm(WebEntryPoint w){
            w.WriteStr("<html><head>");
            w.WriteStr("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
            w.WriteStr("<script src=\"dtt.js\" type=\"text/javascript\"></script>");
            w.WriteStr("<body class=\"CmdFrm\" onload=\"document.getElementById('CMD').focus()\">");
            // The form posts to CMDFRM. Submitting it, or dropping text on the input, also reloads
            // the Detail and ItemList frames, so the effect of commands such as AB, RB or HM shows
            // at once. The hint lists the verbs ParseCommand accepts.
            w.WriteStr("<form class=\"CmdFrm\" onsubmit=\"gf(window.parent.frames,'Detail').location.reload();gf(window.parent.frames,'ItemList').location.reload()\" method=post action=\"" + w.UrlFor(Glb.ITEM_DTT, "CMDFRM") + "\">");
            w.WriteStr("Command: (HM #, SM, AB g, RB, SS n)<br>");
            w.WriteStr("<input type=\"text\" class=\"CmdEdit\" id=\"CMD\" name=\"CMD\" style=\"width:100%\" " +
                        "ondrop=\"setTimeout('document.forms(0).submit();',100);gf(window.parent.frames,'Detail').setTimeout('location.reload()',200);gf(window.parent.frames,'ItemList').setTimeout('location.reload()',200);\"" +
                        "><br>");
            w.WriteStr(LastCmdRes);
            w.WriteStr("</form></body></html>");
        }

		// ----------------------------------
		// Gets a DTTRequest via its ID
		// ----------------------------------
        internal virtual DTTRequest GetRequest(string ReqID){
            // Linear search by numeric id. A non-numeric or null id makes int.Parse throw; the
            // exception is logged to standard error and the method returns null, the same as for
            // an id that is not found.
            try
            {
                int reqid = int.Parse(ReqID);
                IEnumerator m = Requests.GetEnumerator();
                while (m.MoveNext())
                {
                    DTTRequest idx = (DTTRequest)m.Current;
                    if (idx.ID == reqid) return idx;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[DTTEngine.GetRequest] Exception while getting request: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
            }
            return null;
        }
    
        /// <summary>
        /// Milliseconds since the open request started, minus ProfileTicks, or -1 without a
        /// request. For example, a start at 1000, now 1250 and ProfileTicks 10 give 240.
        /// </summary>
        public virtual int GetTicks()
        {
            if (AttRequest == null)
                return -1;
            else
                return (int)(GetTickCount() - AttRequest.StartTicks - ProfileTicks);
        }

        internal virtual bool MaskDebugItems(string Guid)
        {
            // Returns true when an item for Guid must not be recorded, and everything is masked
            // while collection is off. The call can end a mask as a side effect, so each recording
            // method calls it once per event.
            if (!ItemCollect) return true;
            // Replaces a null mask Guid with an empty string so that Equals below cannot throw.
            if (MaskGuid == null) MaskGuid = "";
            // The masked loop's own Guid seen one level above the mask depth ends the mask, and
            // the item passes. For example, with a mask set at depth 4, items at depth 4 and 5 are
            // hidden, while the loop's end at depth 3 with the same Guid clears the mask and is
            // recorded.
            if (MaskGuid.Equals(Guid) && MaskIndLevel - 1 == CurrentIndLevel)
            {
                MaskGuid = "";
                MaskIndLevel = -1;
                return false;
            }
            if (MaskIndLevel != -1 && CurrentIndLevel >= MaskIndLevel)
            {
                return true;
            }
            return false;
        }

        // -------------------------------------------
		// Version for making it easy in the busint
		// -------------------------------------------
        public virtual void Add(string  Text, int MsgNum, int MsgType)
        {
            // Records free text as an IT_USER item, with the message number in ObjType and the
            // severity in MsgType. Unlike AddMsg, it does not filter on MsgLevel.
            AddItem(MsgType, IT_USER, "", MsgNum, "", Text);
	    }
	

        // Add a recorded message to the debug log
	    public virtual void AddMsg(int MsgType,  string ObjGuid, int ObjType, string ObjName, string ObjDescription){
	        AddMsg( MsgType,  ObjGuid,  ObjType,  ObjName, ObjDescription, new IDVariant(""));
        }

        /// <summary>
        /// Keeps a message only when its severity number is at most MsgLevel. Otherwise AttItem is
        /// cleared, so a following AddToken or AddParameter without a parent Guid does not attach
        /// to an older item.
        /// </summary>
        public virtual void AddMsg(int MsgType,  string ObjGuid, int ObjType, string ObjName, string ObjDescription, object ObjValue){
            if (!ItemCollect) return;
	        if (MsgType <= MsgLevel)
	        {
                AddItem(MsgType, IT_MESSAGE, ObjGuid, ObjType, ObjName, ObjDescription, AdaptVariant(ObjValue));
            }
		    else
                AttItem = null;
	    }

        // -------------------------------------------
		// Version for making easy in the busint
		// -------------------------------------------        
        public virtual void AddMsgToken(string Guid, string TokenStr){
            AddMsgToken(Guid, TokenStr, new IDVariant(""));
        }
		
        public virtual void AddMsgToken(string Guid, string TokenStr, object TokenValue)
        {
	        // Attaches a token as a sub-item of the first IT_MESSAGE item, scanning the request
	        // from its start. If no item has that type, the loop ends on the last item, which then
	        // gets the token; an empty request gets nothing.
	        if (!MaskDebugItems(Guid) && AttRequest != null)
	        {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ItemType == IT_MESSAGE)
					  break;
		        }
		        if (attitem != null)
		        {
                    DTTItem attitem2 = new DTTItem();
				    attitem2.IndLevel = CurrentIndLevel;
                    attitem2.ItemType = IT_MESSAGE_TK;
                    attitem2.MsgType = 0;
                    attitem2.ObjGuid = Guid == null ? "" : Guid;
                    attitem2.ObjName = TokenStr == null ? "" : TokenStr;
				    attitem2.ObjType = 0;
                    attitem2.ObjValue = AdaptVariant(TokenValue);
                    if (attitem.SubItem == null) {
				        attitem.SubItem = new ArrayList();
                    }
                    attitem.SubItem.Add(attitem2);
                    
		        }
	        }
            else
                AttItem = null;
        
		}
            
		// ----------------------------------
		// Aggiunge item di tipo Trace (da chiamarsi all'interno delle funzioni dei tokens)
		// ----------------------------------
       public virtual bool AddTraceItem(string ObjGuid, int TraceType, string ObjName, string ObjDescription)
        {
            return AddTraceItem(ObjGuid, TraceType, ObjName, ObjDescription, new IDVariant(""));
        }
       public virtual bool AddTraceItem(string ObjGuid, int TraceType, string ObjName, string ObjDescription,IDVariant ObjValue)
        {
            // Trace items are recorded only with tracing on, always at info severity. The return
            // value reports whether tracing is on, not whether an item was stored, since AddItem
            // still skips it without a request or with collection off.
            if (TraceEnabled)
            {
                AddItem(DTTMSG_INFO, IT_TRACE, ObjGuid, TraceType, ObjName, ObjDescription, AdaptVariant(ObjValue));
                return true;
            }
            else
                AttItem = null;
            return false;
		}
        
        public virtual void AddTraceToken(string Guid,int ObjType, string TokenStr, string TokenValue, string TokenExtVals)
        {
            AddTraceToken(Guid, ObjType, TokenStr, new IDVariant(TokenValue), TokenExtVals);
        }
        public virtual void AddTraceToken(string Guid,int ObjType, string TokenStr, int TokenValue, string TokenExtVals)
        {
            AddTraceToken(Guid, ObjType, TokenStr, new IDVariant(TokenValue), TokenExtVals);
        }
        public virtual void AddTraceToken(string Guid, int ObjType, string TokenStr, IDVariant TokenValue, string TokenExtVals)
        {
            // Attaches a trace token under the first IT_TRACE item of the request, with the same
            // first-match, last-item fallback as AddMsgToken. TokenExtVals is stored in
            // ObjDescription.
            if (TraceEnabled && !MaskDebugItems(Guid) && AttRequest != null)
            {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ItemType == IT_TRACE)
					  break;
		        }
		        if (attitem != null)
		        {
                    DTTItem attitem2 = new DTTItem();
                    attitem2.ItemType = IT_TOKEN;
				    attitem2.IndLevel = CurrentIndLevel;
                    attitem2.MsgType = DTTMSG_NONE;
                    attitem2.ObjGuid = Guid;
				    attitem2.ObjType = ObjType;
                    attitem2.ObjName = TokenStr;
                    attitem2.ObjValue = AdaptVariant(TokenValue);
                    attitem2.ObjDescription = TokenExtVals;
                    if (attitem.SubItem == null) {
				        attitem.SubItem = new ArrayList();
                    }
                    attitem.SubItem.Add(attitem2);
		        }
	        }
            else
                AttItem = null;
        }

		// ----------------------------------
		// Aggiunge item di tipo Test 
		// ----------------------------------
        public virtual bool AddTestItem(string ObjGuid, int TestType, string ObjName, string ObjDescription){
            return AddTestItem(ObjGuid, TestType, ObjName, ObjDescription, new IDVariant(""));
        }
        public virtual bool AddTestItem(string ObjGuid, int TestType, string ObjName, string ObjDescription, int ObjValue){
            return AddTestItem(ObjGuid, TestType, ObjName, ObjDescription, new IDVariant(ObjValue));
        }
		public virtual bool AddTestItem(string ObjGuid, int TestType, string ObjName, string ObjDescription, object ObjValue)
		{
		    // Test items are recorded only in test mode, at info severity. The boolean result
		    // tells the caller whether test mode is on.
		    if (TestEnabled)
		    {
			    AddItem(DTTMSG_INFO, IT_TEST, ObjGuid, TestType, ObjName, ObjDescription, ObjValue);
			    return true;
		    }
	        AttItem = null;
		    return false;	
        }

		// ---------------------------------
		// Add Item Help
		// ---------------------------------
		public virtual void AddHelpItem(int x, int y, int w, int h, string Text){
	            
            // Help text goes on the first item of the open request, not the latest, and replaces
            // any help item it had. Zero coordinates leave DTTHelpItem's own defaults. The request
            // must already hold at least one item, since Items[0] is read without a check.
            if (TestEnabled && HelpGenerationActive && AttRequest != null) {
	            DTTItem atthlpitem =(DTTItem)AttRequest.Items[0];
	            DTTHelpItem hlpitem= new DTTHelpItem();
		        if (x != 0) hlpitem.x = x;
                if (y != 0) hlpitem.y = y;
                if (w != 0) hlpitem.w = w;
                if (h != 0) hlpitem.h = h;
                hlpitem.Text = Text;
		        atthlpitem.HelpItem = hlpitem;
            }
		} // AddHelpItem


		// ----------------------------------
		// Aggiunge un item al dtt
		// ----------------------------------
        internal virtual void AddItem(int MsgType, int ItemType, string ObjGuid, int ObjType, string ObjName, string ObjDescription){
	        AddItem(MsgType, ItemType,  ObjGuid,  ObjType,  ObjName,  ObjDescription, new IDVariant(""));
	    }
        
        internal virtual void AddItem(int MsgType, int ItemType, string ObjGuid, int ObjType, string ObjName, string ObjDescription, int ObjValue){
            AddItem(MsgType, ItemType, ObjGuid, ObjType, ObjName, ObjDescription, new IDVariant(ObjValue));
        }

        /// <summary>
        /// Central recorder used by most Add* methods. It builds a DTTItem at the current depth and
        /// visibility, timestamps it with GetTicks, appends it to the open request, and leaves it
        /// in AttItem so the caller can hide it or attach sub-items.
        /// </summary>
        internal virtual void AddItem(int MsgType, int ItemType, string ObjGuid, int ObjType, string ObjName, string ObjDescription, object ObjValue){


            if (AttRequest == null) return;
	        if (!ItemCollect) return;
            
	        // Texts over 255 characters are cut to 252 plus '...', exactly 255 in total. Both
	        // lengths are read before the null checks below, so callers must pass non-null name
	        // and description.
	        if (ObjName.Length > 255) ObjName = ObjName.Substring(0, 252) + "...";
	        if (ObjDescription.Length > 255) ObjDescription = ObjDescription.Substring(0, 252) + "...";
	        AttItem = new DTTItem();
            AttItem.Visible = ItemVisible;
	        AttItem.IndLevel = CurrentIndLevel;
 	        AttItem.MsgType = MsgType;
            AttItem.ItemType = ItemType;
	        AttItem.ObjGuid = ObjGuid == null ? "" : ObjGuid;
	        AttItem.ObjType = ObjType;
            AttItem.ObjName = ObjName == null ? "" : ObjName;
            AttItem.ObjDescription = ObjDescription == null ? "" : ObjDescription;
            AttItem.ObjValue = AdaptVariant(ObjValue);
	        AttItem.TickCount = GetTicks();
	        AttRequest.Add(AttItem);
	    }
		  
        // -------------------------
        // Request Handling
        // -------------------------
        public virtual void AddRequest(IWebEntryPoint w){
            AddRequest(w, false);
        }
        public virtual void AddRequest(IWebEntryPoint w, bool checkIfExists){
	        

	        // Re-entrant use: with checkIfExists set and a request already open, the call only
	        // counts nesting, and the matching EndRequest returns early.
	        if (checkIfExists && AttRequest != null)
	        {
	            AttRequestCount++;
		        return;
	        }
	        // MainFrm and the per-procedure settings are set up even when no request will be
	        // opened, so later calls can still reach the entry point. LoadProcs reads dtt.ini only
	        // once per engine.
	        MainFrm = w;
            if (w is WebEntryPoint) {
                LoadProcs((WebEntryPoint)w);
            }

            // With Level 0 or the engine disabled, no request is opened, AttRequest stays null,
            // and every Add* call records nothing.
            if (Level == (int)0) return;
	        if (!Enabled) return;
            
	        // Ids start at 1 and increase. Depth, masking and visibility restart for each request.
	        // Collection starts only if DTTStarted is set, and LevelCollect -1 keeps ExitProc from
	        // turning it on later in this request.
	        AttID++;
	        AttRequest = new DTTRequest();
	        AttRequest.InitRequest(AttID);
	        if (HelpGenerationActive) CreateNewHelpItem();
	        CurrentIndLevel = 1;
	        MaskGuid = "";
	        MaskIndLevel = -1;
            ItemVisible = true;
            LevelVisible = 0;
            ItemCollect = DTTStarted;
            LevelCollect = DTTStarted ? 0 : -1;
            Requests.Add(AttRequest);
	        AttItem = null;
	    }

        /// <summary>
        /// Gives the open request a help popup and a verification popup, both at x 800, y 20, with
        /// Delay 0 and 60. A request that already has a help item is left untouched.
        /// </summary>
        public virtual void CreateNewHelpItem()
        {
            if (AttRequest != null && AttRequest.HelpItem == null)
            {
                AttRequest.HelpItem = new DTTHelpItem();
                AttRequest.HelpItem.x = 800;
                AttRequest.HelpItem.y = 20;
                AttRequest.HelpItem.Delay = 0;
                AttRequest.HelpVerItem = new DTTHelpItem();
                AttRequest.HelpVerItem.x = 800;
                AttRequest.HelpVerItem.y = 20;
                AttRequest.HelpVerItem.Delay = 60;
            }
        }


        public virtual void CancelRequest()
        {
            // Discards the open request: it removes the last entry of Requests, which AddRequest
            // appended, and gives its id back so the next request reuses it.
            if (AttRequest == null || !Enabled)
            {
                MainFrm = null;
                return;
            }
            if (Requests.Count > 0)
            {
                Requests.RemoveAt(Requests.Count - 1);
            }
            AttID--;
            AttRequest = null;
            AttRequestCount = 0;
            MainFrm = null;
        }

        public virtual void EndRequest()
        {
            EndRequest(true);
        }

        public virtual void EndRequest(bool ClearMainFrm)
        {
            int i, j;
            IEnumerator it;
            // An inner EndRequest of a re-entrant AddRequest only unwinds the counter and leaves
            // the request open.
            if (AttRequestCount > 0)
            {
                AttRequestCount--;
                return;
            }

            DTTRequest prevreq = null;
            DTTItem attitem = null;

            if (AttRequest == null || !Enabled)
            {
                if (ClearMainFrm) MainFrm = null;
                return;
            }

            // The request's own end bookkeeping runs before it is inspected, dropped or saved.
            AttRequest.EndRequest();

            // During help generation, this request's test steps become the verification text of
            // the previous request, but only if that text is still empty. Each counted step must
            // carry a HelpItem. With two steps the text is '1) A<br>\r\n2) B'; with one step it is
            // just 'A'.
            if (HelpGenerationActive && Requests.Count > 1) {
                prevreq = (DTTRequest)Requests[Requests.Count - 2];
                if (prevreq.HelpVerItem != null && prevreq.HelpVerItem.Text.Equals("")) {
                String HelpVerText = "";
                i = 0;
                it = AttRequest.Items.GetEnumerator();
                while (it.MoveNext()) {
                    attitem = (DTTItem)it.Current;
                    if (attitem.ItemType == IT_TEST && attitem.ObjType != TST_TERM) {
                        i++;
                    }
                }
                j = 1;
                it = AttRequest.Items.GetEnumerator();
                while (it.MoveNext()) {
                    attitem = (DTTItem)it.Current;
                    if (attitem.ItemType == IT_TEST && attitem.ObjType != TST_TERM) {
                        if (i > 1) {
                            if (j > 1) HelpVerText += "<br>\r\n";
                            HelpVerText += j+") ";
                            j++;
                        }
                        HelpVerText += attitem.HelpItem.Text;
                    }
                }
                prevreq.HelpVerItem.Text = HelpVerText;
                }
            }

            // An empty request recorded while collection is on is dropped, unless its name
            // priority is 50 or more.
            if (AttRequest.Items.Count == 0 && DTTStarted && AttRequest.NamePriority < 50) // DTTPRIORITY_DEBUG
            {
                if (Requests.Count > 0)
                {
                    Requests.RemoveAt(Requests.Count - 1);
                }
                if (ClearMainFrm) MainFrm = null;
                return;
            }

            // With DTT2File, every finished request is written to a log file and then removed from
            // memory. The file name is built once per engine from the application path and the
            // current time. If that file exists, a random 0–999 suffix is added, and the file
            // starts with a timestamp line before SaveToFile appends.
            if (DTT2File) {
                if (DTTFileName.Length == 0) {
                    DTTFileName = MainFrm.getRealPath() + "/logs/dtt" + IDL.Format(new IDVariant(IDL.Now()),new IDVariant("yyyymmdd_hhnnss"),null).stringValue() + ".log";
                    if (File.Exists(DTTFileName))
                        DTTFileName = DTTFileName.Substring(0, DTTFileName.Length-4) + "_" + (int)(Glb.Random.NextDouble() * 1000) + ".log"; 
                    try {
                        StreamWriter sw = new StreamWriter(DTTFileName);
                        sw.Write(DateTime.Now.ToString("r"));
                        sw.Close();
                    } catch( IOException) {}
                }

                AttRequest.SaveToFile(Level, DTTFileName);

                if (Requests.Count > 0)
                {
                    Requests.RemoveAt(Requests.Count - 1);
                }
                if (ClearMainFrm) MainFrm = null;
                AttRequest = null;
                AttRequestCount = 0;
                return;
            }

            // Only trace or test mode compacts the list here. In other modes this method does not
            // trim Requests.
            if (TraceEnabled || TestEnabled) {
                CompactRequests();
            }

            // An automatic help mail is attempted when the request holds a loop detection, an
            // exception or an error. The subject is replaced with the application caption, and
            // CanSendHelpMail throttles by request count.
            if (HelpAutoSendMail) {
                bool sendMail = false;
                it = AttRequest.Items.GetEnumerator();
                while (it.MoveNext()) {
                    attitem = (DTTItem)it.Current;
                    if (attitem.ItemType == IT_LOOPDET || attitem.ItemType == IT_EXCEPTION || attitem.ItemType == IT_ERROR) {
                        sendMail = true;
                        break;
                    }
                }
                if (sendMail) {
                    HelpSubject = "Error occurred in application " + MainFrm.Caption();
                    SendHelpMail(true);
                }
            }
            // The request is closed; with AttRequest null, recording stops until the next
            // AddRequest.
            if (ClearMainFrm) MainFrm = null;
            AttRequest = null;
            AttRequestCount = 0;
        }

        
		
		// ----------------------------------
		// Set the Request name and priority for operating System Updates, etc
		// ----------------------------------
        public virtual void SetRequestName(string Name, string Description, int Priority){
	        // Names the open request and sets its priority. EndRequest keeps an empty request
	        // whose priority is 50 or more.
	        if (AttRequest != null)
	        {
		        AttRequest.SetName(Name, Description, Priority);
	        }
	    }

        public void ShowReqErrors()
        {
            // Acts only when the open request's State is 1. MainFrm must be a WebEntryPoint. With
            // rich tooltips the user is always warned; otherwise only when no alert message is
            // pending and one of the rendering-mode checks below passes.
            if (AttRequest == null) return ;
            if (AttRequest.State==1)
            {
                WebEntryPoint w = (WebEntryPoint)MainFrm;
                bool showAlert = false;
                if (w.UseRD && w.ParamsObj().UseRD3 && w.ParamsObj().EnableRichTooltip) {
                    showAlert = true;
                } else if (w.AlertMessage().stringValue().Length == 0) {
                    if (w.UseRD && w.ParamsObj().UseRD3) {
                        showAlert = true;
                    } else if (w.UseRD && !w.ParamsObj().UseRD3 && w.RDStatus == 2) { //RD_INSESSION
                        showAlert = true;
                    } else if (!w.UseRD) {
                        showAlert = true;
                    }
                }
                if (showAlert)
                {
                    string strm = "Unexpected error occurred in the last request.\nOpen the debug window for details";
                    // With rich tooltips, a tooltip with a different anchor is used on mobile, and
                    // an error sound plays; other modes put the text in the alert message.
                    if (w.UseRD && w.ParamsObj().UseRD3 && w.ParamsObj().EnableRichTooltip) {
                        if (w.IsMobile())
                            w.ShowTooltip(strm, w.Caption().stringValue(), "", -1, IT_MESSAGE, DTTMSG_WARN, (Requests.Count >= 3) ? 0 : 500, 10000, false, -1, -1, "error", false);
                        else
                            w.ShowTooltip(strm, w.Caption().stringValue(), "header-debug-image", -1, -1, DTTMSG_WARN, (Requests.Count >= 3) ? 0 : 500, 10000, false, -1, -1, "error", true);
                        w.SoundAction("play", "error");
                    } else {
                        w.set_AlertMessage(new IDVariant(strm));
                    }
                }
            }
        }

		// ----------------------------------
		// Esegue l'ingesso in una proc
		// ----------------------------------
        public virtual bool EnterProc(string Guid, string ProcName, string Description, int ProcType, string FormName){
	        if (AttRequest != null)
	        {
	            // AttRequest.EnterProc decides whether the call may proceed. When it refuses, a
	            // loop-detection error is recorded with MaxStackLoops as its value, false goes
	            // back to the caller, and depth is not raised.
	            if (!AttRequest.EnterProc(Guid, this))
		        {
                    AddItem(DTTMSG_ERROR, IT_LOOPDET, Guid, ProcType, ProcName, "Stack loop", MaxStackLoops);
		            return false;
		        }

	            // Cleared first so the check below sees only the item just added. If AddItem
	            // skipped it, AttItem stays null.
	            AttItem = null;

                AddItem(DTTMSG_INFO, IT_ENTERPROC, Guid, ProcType, ProcName, Description, FormName);

                // Inside a masked loop the entry item is kept but hidden and renamed '*'. ExitProc
                // recognises that marker and removes the item again.
                if (AttItem != null && MaskDebugItems(Guid)){
                    AttItem.Visible = false;
                    AttItem.ObjName ="*";
                    AttItem = null;
                } else {
                    // Procs settings apply from this procedure downward. The depth where
                    // collection or visibility is switched off is remembered so ExitProc can
                    // switch it back on. Only the outermost switch-off is remembered, since nested
                    // procedures find the flag already false.
                    DTTItem item = (DTTItem)Procs[Guid];

                    if (item != null) {
                        if (ItemCollect && !item.Collect) {
                            ItemCollect = false;
                            LevelCollect = CurrentIndLevel;
                        }
                        if (ItemVisible && !item.Visible) {
                            ItemVisible = false;
                            LevelVisible = CurrentIndLevel;
                        }
                    }
                }
	        }
	        // Depth rises for every accepted entry, including when no request is open.
	        CurrentIndLevel++;
            return true;
	    }

		// ----------------------------------
		// Esegue l'uscita da una proc
		// ----------------------------------
        public virtual void ExitProc(string Guid, string ProcName, string Description, int ProcType, string FormName){
	        DateTime ProfTime;
            long StartTicks;

	   	    if (AttRequest != null)
            {
                // Start of this method's own bookkeeping in ms, measured below into ProfileTicks.
                ProfTime = DateTime.Now;
		        StartTicks = ((ProfTime).Ticks-621355968000000000L)/10000;

		        AttRequest.ExitProc(Guid);
                DTTItem removed = null;
                
		        // Finds the earliest entry item for this Guid that lies above the current depth
		        // and returns depth to its level. If that entry was hidden as '*', it is removed
		        // and kept in removed. The list is scanned from the start, so with recursion the
		        // outermost matching entry wins.
		        foreach (DTTItem ii in AttRequest.Items){
			        if (ii.ObjGuid.Equals(Guid) && ii.ItemType == IT_ENTERPROC && CurrentIndLevel - 1 >= ii.IndLevel)
			        {
				        CurrentIndLevel = ii.IndLevel;
                        if (!ii.Visible && ii.ObjName.Equals("*")) {
                            AttRequest.Items.Remove(ii);
                            removed = ii;
                        }
				        break;
			        }
		        }

                // Turns visibility and collection back on once depth is at or above the level
                // where a procedure turned them off. For example, collection stopped at depth 3;
                // leaving that procedure restores depth 3, and 3 <= 3 turns collection back on.
                if (!ItemVisible && CurrentIndLevel <= LevelVisible) ItemVisible = true;
                if (!ItemCollect && CurrentIndLevel <= LevelCollect) ItemCollect = true;

		        if (!MaskDebugItems(Guid))
		        {
                    // ProfileTicks now holds the time spent so far in this method, so the exit
                    // item's timestamp leaves it out; it is reset to 0 at the end.
                    ProfileTicks = (int)(((DateTime.Now).Ticks-621355968000000000L)/10000 - StartTicks);
			        AddItem(DTTMSG_INFO, IT_EXITPROC, Guid, ProcType, ProcName, Description, FormName);
                    // removed is set only when the entry was a hidden '*' item, so only then does
                    // the exit item just added receive the entry's tick count as TotalTickCount.
                    if (removed != null) AttItem.TotalTickCount = removed.TickCount;
		        } else {
                    AttItem = null;
                }
	   	    } 
            else {
                AttItem = null;
            }
            ProfileTicks = 0;
	    }


        public virtual void AddException(string Guid, string ProcName, string Description, Exception e)
        {
            AddException(Guid, ProcName, Description, e, false);
        }
		// ----------------------------------
		// Add exception
		// ----------------------------------
        public virtual void AddException(string Guid, string ProcName, string Description, Exception e, bool Handled){
	       
            // An exception always ends loop masking so that it is recorded. Handled exceptions
            // become warnings and others errors.
            if (MaskDebugItems(Guid))
            {
                MaskGuid = "";
                MaskIndLevel = -1;
            }
            AddItem(Handled ? DTTMSG_WARN : DTTMSG_ERROR, IT_EXCEPTION, Guid, 0, ProcName, e.Message);
            
            // GetFrames can return null, and the empty array keeps the loop from running on null.
            StackFrame[] st = new StackTrace(e, true).GetFrames() ?? new StackFrame[0];
            for (int i = 0; i < st.Length; i++)
            {
                if (st[i].GetMethod() == null) continue;
                // Frames are added as numbered parameters, with file and line when debug info is
                // present. The walk stops at the first frame whose method name contains
                // IDHTTPHANDLER. AddParameter attaches them to the first item carrying this Guid,
                // which is the exception item when no earlier item has it.
                if (st[i].GetMethod().Name.ToUpper().IndexOf("IDHTTPHANDLER") != -1) return;
                if (st[i].GetFileName() != null && st[i].GetFileLineNumber() > 0) {
                    AddParameter(Guid, "", ""+i, st[i].GetMethod().DeclaringType.FullName + "." + st[i].GetMethod().Name +
                                                 "(" + new FileInfo(st[i].GetFileName()).Name + ":" + st[i].GetFileLineNumber() + ")");
                } else {
                    AddParameter(Guid, "", ""+i, st[i].GetMethod().DeclaringType.FullName + "." + st[i].GetMethod().Name);
                }
            }
        }

		// ----------------------------------
		// Add a Break
		// ----------------------------------
	    public virtual void AddBreak(string Guid, string Name, string Description){
	        // Recorded only outside a masked loop; otherwise AttItem is cleared.
	        if (!MaskDebugItems(Guid))
	        {
                AddItem(DTTMSG_INFO, IT_BREAK, Guid, 0, Name, Description);
            }
            else {
                AttItem = null;
            }
	    }

	
		// ----------------------------------
		// Aggiunge un continue to dtt
		// Il break return anche il livello di indentazione della struttura while o foreach per rientrarvi correttamente
		// ----------------------------------
	    public virtual void AddContinue(string Guid, string Name, string Description)
	    {
		    // A continue is recorded like a break, and then depth is moved back into its loop.
		    if (!MaskDebugItems(Guid))
		    {
			    AddItem(DTTMSG_INFO, IT_CONTINUE, Guid, 0, Name, Description);
		    }
            else {
                AttItem = null;
            }
            // Scans backward for the nearest WHILE, FOREACH or FORI item with this Guid that lies
            // above the current depth, and sets depth to one below its level. For example, with
            // the loop item at 2 and the continue at depth 5, depth becomes 3.
            if (AttRequest != null) {
		        DTTItem attitem = null;
                for (int i = AttRequest.Items.Count -1; i >= 0; i--)
                {
                    attitem = (DTTItem)AttRequest.Items[i];
                    if (attitem.ObjGuid.Equals(Guid)) {
                        if (attitem.ItemType == IT_WHILE || 
                            attitem.ItemType == IT_FOREACH || 
                            attitem.ItemType == IT_FORI) {
			                if (CurrentIndLevel-1 >= attitem.IndLevel)
                            {
                                CurrentIndLevel = attitem.IndLevel + 1;
                                return;
                            }
                        }
			        }
		        }
	        }

	    }

		// ----------------------------------
		// Aggiunge errore to dtt
		// ----------------------------------
	    public virtual void AddError(string Guid, string Name, string Description){
	        if (!MaskDebugItems(Guid))
	        {
                AddItem(DTTMSG_ERROR, IT_ERROR, Guid, 0, Name, Description);
            }
            else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge foreach to dtt
		// ----------------------------------
	    public virtual void AddForEach(string Guid, string Name, string Description){
            
            // Same pattern as AddWhile, AddForI and AddSwitch. AttItem is cleared, the opening
            // item is recorded, and when masked it is hidden and renamed '*' so its end method can
            // remove it.
            AttItem = null;
            AddItem(DTTMSG_INFO, IT_FOREACH, Guid, 0, Name, Description);

            if (AttItem != null && MaskDebugItems(Guid))
            {
                AttItem.Visible =false;
                AttItem.ObjName ="*";
                AttItem = null;
            }
	        // The loop body is recorded one level deeper, and EndForEach restores the level.
	        CurrentIndLevel++;
	    }

		// ----------------------------------
		// Aggiunge un Datasource (tipo IMDB o Database) to dtt
		// ----------------------------------
	    public virtual void AddIMDBDataSource(int TableIdx){
            AddIMDBDataSource(TableIdx,null);
	    }
        public virtual void AddIMDBDataSource(int TableIdx,IMDBObj pIMDB){
	        if (AttRequest != null)
	        {
                // Dumps an in-memory table as a sub-item of the first QUERY or FOREACH item of the
                // request, falling back to the last item. Masking is checked against that item's
                // Guid. Without pIMDB, the table comes from MainFrm.
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
                while (en.MoveNext()) {
                    attitem = (DTTItem)en.Current;
			        if (attitem.ItemType == IT_QUERY || attitem.ItemType == IT_FOREACH)
				        break;
		        }
		        if (attitem != null && !MaskDebugItems(attitem.ObjGuid))
		        {
			        DTTItem attitem2 = new DTTItem();
			        String rec;
                    IMDBObj IMDBTmp = pIMDB;
                    if(IMDBTmp == null)
                        IMDBTmp = MainFrm.getIMDB();

			        attitem2.IndLevel = CurrentIndLevel;
                    attitem2.ItemType = IT_IMDBDATASRC;
                    attitem2.MsgType = DTTMSG_INFO;
                    attitem2.RecordCount = IMDBTmp.TblNumRows(TableIdx);
			        attitem2.ObjType = IMDBTmp.TblNumField(TableIdx);
			        attitem2.SubItem = new ArrayList();

			        DTTItem attitem3 = new DTTItem();
                    rec = "";
			        for(int i= 0; i < IMDBTmp.TblNumField(TableIdx); i++)
                    {
				        // The header row holds the field codes, each followed by '§'. The data
				        // rows use the same separator, so the display can split them into columns.
				        rec +=IMDBTmp.FldCode(TableIdx,i) + "§";
			        }
                    attitem3.ObjValue = new IDVariant(rec);
			        attitem2.SubItem.Add(attitem3);

			        // The cursor is moved to the first row before and after the dump, so the
			        // caller always finds it at the start.
			        IMDBTmp.TblMoveFirst(TableIdx, 0);
			        // Row count is the smaller of the table size and MaxRecToDump. For example, 25
			        // rows with the default 10 dump 10.
			        for(int k = 1; k <= (IMDBTmp.TblNumRows(TableIdx) < MaxRecToDump ? IMDBTmp.TblNumRows(TableIdx) : MaxRecToDump) ; k++)
			        {
				        attitem3 = new DTTItem();
				        rec = "";
				        for(int i= 0; i < IMDBTmp.TblNumField(TableIdx); i++)
					        rec += IMDBTmp.Value(TableIdx,i,0) + "§";
				        attitem3.ObjValue = new IDVariant(rec);
				        attitem2.SubItem.Add(attitem3);
				        IMDBTmp.TblMoveNext(TableIdx, 0);
			        }
			        IMDBTmp.TblMoveFirst(TableIdx, 0);

			            if (attitem.SubItem == null){
				        attitem.SubItem = new ArrayList();
                        }
			        attitem.SubItem.Add(attitem2);

			        // A single-value select that returns more than one row marks its query item as
			        // a warning.
			        if (attitem2.RecordCount > 1 && attitem.ObjType == STMT_QRY_SELVAR)
				        attitem.MsgType = DTTMSG_WARN;
			
		        }		
	        } else {
                AttItem = null;
            }
	    }

        public virtual void AddDBDataSource(IDCachedRowSet RS, StringBuilder SQLstr){
            if (AttRequest != null)
            {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
                while (en.MoveNext()) {
                    attitem = (DTTItem)en.Current;
                    if (attitem.ItemType == IT_QUERY || attitem.ItemType == IT_FOREACH) break;
                }
                if (attitem != null)
                {
                    // The query item takes the SQL text as its value if it had none yet, even when
                    // the dump itself is masked.
                    if (attitem.ObjValue.stringValue().Equals(""))
                    {
                        attitem.ObjValue = new IDVariant(SQLstr.ToString());
                    }
                    if (!MaskDebugItems(attitem.ObjGuid))
                    {
                        // Same dump for a database rowset, with 1-based field numbers. Any
                        // exception while reading is swallowed, and because the data-source item
                        // is attached last, a failed read leaves none.
                        try
                        {
                            DTTItem attitem2 = new DTTItem();
                            attitem2.IndLevel = CurrentIndLevel;
                            attitem2.ItemType = IT_DBDATASRC;
                            attitem2.MsgType = DTTMSG_INFO;
                            attitem2.RecordCount = RS.RecordCount();
                            attitem2.ObjType = RS.GetNumFields();
                            attitem2.SubItem = new ArrayList();

                            DTTItem attitem3 = new DTTItem();
                            string rec = "";
                            for (int i = 1; i <= RS.GetNumFields(); i++) {
                                rec += RS.GetName(i) + "§";
                            }
                            attitem3.ObjValue = new IDVariant(rec);
                            attitem2.SubItem.Add(attitem3);
                            if (RS.RecordCount() > 0) {
                                RS.MoveFirst();

                                for (int k = 1; k <= (RS.RecordCount() < MaxRecToDump ? RS.RecordCount() : MaxRecToDump); k++) {
                                    attitem3 = new DTTItem();
                                    rec = "";
                                    for (int i = 1; i <= RS.GetNumFields(); i++) {
                                        IDVariant val = RS.Get(i);
                                        
                                        // Values of Type 6 are written as the text BLOB DATA
                                        // instead of their content.
                                        if (val.Type == 6) {
                                            rec += "BLOB DATA§";
                                        } else {
                                            rec += val.ToString() + "§";
                                        }
                                    }
                                    attitem3.ObjValue = new IDVariant(rec);
                                    attitem2.SubItem.Add(attitem3);
                                    RS.MoveNext();
                                }
                                // The rowset cursor goes back to the first row after the dump.
                                RS.MoveFirst();
                            }
                            if (attitem.SubItem == null) {
                                attitem.SubItem = new ArrayList();
                            }
                            attitem.SubItem.Add(attitem2);
                            if (attitem2.RecordCount > 1 && attitem.ObjType == STMT_QRY_SELVAR)
                                attitem.MsgType = DTTMSG_WARN;

                        } catch (Exception) { }
                    }
                }
            } else {
                AttItem = null;
            }
        }
		// ----------------------------------
		// Aggiunge fine foreach to dtt
		// ----------------------------------
	    public virtual void EndForEach(string Guid, string Name, string Description, int NumCycles){
	        // Finds the first FOREACH item for this Guid above the current depth, removes it if it
	        // is hidden as '*', and restores depth to its level. The end item, with the cycle
	        // count as value, is recorded at that level. The mask CheckLoop set inside the loop
	        // ends here, since its depth is one below this level.
	        if (AttRequest != null)
	        {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ObjGuid.Equals(Guid) && 
				        attitem.ItemType == IT_FOREACH && 
				        CurrentIndLevel-1 >= attitem.IndLevel)
			        {
                        if (!attitem.Visible && attitem.ObjName.Equals("*"))
                            AttRequest.Items.Remove(attitem);
				        CurrentIndLevel = attitem.IndLevel;
				        break;
			        }
		        }
		        if (!MaskDebugItems(Guid))
		        {	
			        AddItem(DTTMSG_INFO, IT_ENDFOREACH, Guid, 0, Name, Description, NumCycles);
		        } else {
                    AttItem = null;
                }
	        } else {
                AttItem = null;
            }
        }
		
		// ----------------------------------
		// Aggiunge fori to dtt
		// ----------------------------------
	    public virtual void AddForI(string Guid, string Name, string Description){
            
            // Opening item for a counted loop, with the same hide-and-raise pattern as AddForEach.
            AttItem = null;
            AddItem(DTTMSG_INFO, IT_FORI, Guid, 0, Name, Description);

            if (AttItem != null && MaskDebugItems(Guid))
            {
                AttItem.Visible =false;
                AttItem.ObjName ="*";
                AttItem = null;
            }
	        CurrentIndLevel++;
	    }

		// ----------------------------------
		// Aggiunge fine fori to dtt
		// ----------------------------------
	    public virtual void EndForI(string Guid, string Name, string Description, int NumCycles){
	        // Same as EndForEach, but matching FORI items.
	        if (AttRequest != null)
	        {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ObjGuid.Equals(Guid) && 
				        attitem.ItemType == IT_FORI && 
				        CurrentIndLevel-1 >= attitem.IndLevel)
			        {
                        if (!attitem.Visible && attitem.ObjName.Equals("*"))
                            AttRequest.Items.Remove(attitem);
				        CurrentIndLevel = attitem.IndLevel;
				        break;
			        }
		        }
		        if (!MaskDebugItems(Guid))
		        {	
			        AddItem(DTTMSG_INFO, IT_ENDFORI, Guid, 0, Name, Description, NumCycles);
		        } else {
                    AttItem = null;
                }
	        } else {
                AttItem = null;
            }
        }

		// ----------------------------------
		// Controllo loop to dtt
		// ----------------------------------
	    public virtual bool CheckLoop(string Guid, int NumCycles){
            // Called on each iteration with the cycle count, and returns false to stop the loop.
            // Without an open request it always allows the loop.
            if (AttRequest == null) {
                return true;
            }
		    // Past LoggedLoops cycles, masking starts at the current depth, so only the first
		    // iterations are logged. An outer mask already in force is kept unless this depth is
		    // shallower.
		    if (LoggedLoops > 0 && NumCycles > LoggedLoops)
            {
                if (MaskIndLevel == -1 || CurrentIndLevel < MaskIndLevel)
		        { 
                    MaskGuid = Guid;
                    MaskIndLevel = CurrentIndLevel;
                }
            }
    	    
            // Past MaxLoopCycles, the loop's opening item is looked for one level up. If it is
            // found, a loop detection is recorded with the last completed cycle as value and false
            // is returned. For example, with a limit of 1000, cycle 1001 records 1000.
            if (MaxLoopCycles > 0 && NumCycles > MaxLoopCycles)
	        {
		        DTTItem attitem = null;
                String str = "";
		        foreach(DTTItem ii in AttRequest.Items){
			        if (ii.IndLevel == CurrentIndLevel - 1 && ii.ObjGuid.Equals(Guid) && 
				        (ii.ItemType == IT_ENDFOREACH || ii.ItemType == IT_ENDWHILE || ii.ItemType == IT_ENDFORI))
			        {
                        if (MaskIndLevel == -1 || CurrentIndLevel < MaskIndLevel)
				        {
                            str = "STRANO ERRORE";
                        }
			        }
			        if (ii.IndLevel == CurrentIndLevel - 1 && ii.ObjGuid.Equals(Guid) && 
				        (ii.ItemType == IT_FOREACH || ii.ItemType == IT_WHILE || ii.ItemType == IT_FORI))
			        {
                            // str is non-empty only if an end item for the same Guid at that depth
                            // appeared earlier in the list while no deeper mask was in force.
                            AddItem(DTTMSG_ERROR, IT_LOOPDET, Guid, 0, "", str, NumCycles-1);
				            return false;
			        }
		        }
	        }
    
            // Records a separator between iterations unless this loop is the one being masked.
            // Cycle 3 records 'End Iteration 2', and the first cycle records nothing.
            if (MaskGuid != Guid && NumCycles > 1){
		        AddItem(DTTMSG_INFO, IT_MESSAGE, Guid, 199 , "Iteration step", "-------- End Iteration " + (NumCycles - 1) + " --------");
		        }
		    return true;
	    }

		// ----------------------------------
		// Aggiunge item IF to dtt
		// ----------------------------------
	    public virtual void AddIf(string Guid, string Name, string Description){
            
            // Unlike the loop starters, AddIf does not raise depth. EnterIf and EnterElse raise
            // it, and EndIfBlk restores it.
            AttItem = null;
            AddItem(DTTMSG_INFO, IT_IF, Guid, 0, Name, Description);

            if (AttItem != null && MaskDebugItems(Guid))
            {
                AttItem.Visible =false;
                AttItem.ObjName ="*";
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge item enter if to dtt
		// ----------------------------------
	    public virtual void EnterIf(string Guid, string Name, string Description){
            // Depth is raised before the mask check, so the branch marker is recorded at branch
            // depth.
            CurrentIndLevel++;
		    if (!MaskDebugItems(Guid))
		    {	
			    AddItem(DTTMSG_INFO, IT_ENTERIF, Guid, 0, Name, Description);	
		    } else {
                AttItem = null;
            }
		}

		// ----------------------------------
		// Aggiunge item else to dtt
		// ----------------------------------
	    public virtual void EnterElse(string Guid, string Name, string Description, string IfGuid){
		    // An else branch raises depth the same way EnterIf does, and EndIfBlk undoes either.
		    CurrentIndLevel++;
		    if (!MaskDebugItems(Guid))
		    {	
			    AddItem(DTTMSG_INFO, IT_ENTERELSE, Guid, 0, Name, Description);	
		    }  else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge fine blocco if-then-else to dtt
		// ----------------------------------
	    public virtual void EndIfBlk(string Guid)
	    {
	        // Finds the first IF for the Guid at or above the current depth and returns depth to
	        // its level, which undoes the raise of EnterIf or EnterElse. A hidden '*' IF item is
	        // removed here.
	        if (AttRequest != null)
	        {
 		        DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ObjGuid.Equals(Guid) && 
				        attitem.ItemType == IT_IF && 
				        CurrentIndLevel >= attitem.IndLevel)
			        {
                        if (!attitem.Visible && attitem.ObjName.Equals("*"))
                            AttRequest.Items.Remove(attitem);
				        CurrentIndLevel = attitem.IndLevel;
				        break;
			        }
		        }
		        if (!MaskDebugItems(Guid))
		        {	
			        AddItem(DTTMSG_INFO, IT_ENDIF, Guid, 0, "", "");
		        } else {
                    AttItem = null;
                }
	        } else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge item switch to dtt
		// ----------------------------------
	    public virtual void AddSwitch(string Guid, string Name, string Description){
            
            // A switch raises depth once here and again in each EnterSwitch, after the case
            // marker. For example, a switch at 2 puts its case marker at 3 and the body at 4, and
            // EndSwitchBlk restores 2.
            AttItem = null;
            AddItem(DTTMSG_INFO, IT_SWITCH, Guid, 0, Name, Description);

            if (AttItem != null && MaskDebugItems(Guid))
            {
                AttItem.Visible =false;
                AttItem.ObjName ="*";
                AttItem = null;
            }
	        CurrentIndLevel++;
	    }

		// ----------------------------------
		// Aggiunge item EnterCase to dtt
		// ----------------------------------
	    public virtual void EnterSwitch(string Guid, string Name, string Description){
		    // Unlike EnterIf, the case marker is recorded before depth rises.
		    if (!MaskDebugItems(Guid))
		    {	
			    AddItem(DTTMSG_INFO, IT_ENTERSWITCH, Guid, 0, Name, Description);	
		    } else {
                AttItem = null;
            }
            CurrentIndLevel++;
		}

		// ----------------------------------
		// Aggiunge fine blocco switch to dtt
		// ----------------------------------
	    public virtual void EndSwitchBlk(string Guid)
	    {
	        // Finds the first SWITCH item for the Guid at or above the current depth, removes it
	        // if it is hidden, and returns depth to its level however many cases were entered.
	        if (AttRequest != null)
	        {
 		        DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ObjGuid.Equals(Guid) && 
				        attitem.ItemType == IT_SWITCH && 
				        CurrentIndLevel >= attitem.IndLevel)
			        {
                        if (!attitem.Visible && attitem.ObjName.Equals("*"))
                            AttRequest.Items.Remove(attitem);
				        CurrentIndLevel = attitem.IndLevel;
				        break;
			        }
		        }
		        if (!MaskDebugItems(Guid))
		        {	
			        AddItem(DTTMSG_INFO, IT_ENDSWITCH, Guid, 0, "", "");
		        } else {
                    AttItem = null;
                }
	        } else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge item return to dtt
		// ----------------------------------
        public virtual void AddReturn(string Guid, string Name, string Description, bool RetVal){
            AddReturn( Guid,  Name,  Description, new IDVariant(RetVal));
		}
        public virtual void AddReturn(string Guid, string Name, string Description, object RetVal){
		    // The return value is turned into a display variant before being recorded as the
		    // item's value.
		    if (!MaskDebugItems(Guid))
		    {	
			    AddItem(DTTMSG_INFO, IT_RETURN, Guid, 0, Name, Description, AdaptVariant(RetVal));	
		    } else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge item while to dtt
		// ----------------------------------
	    public virtual void AddWhile(string Guid, string Name, string Description){
            
            AttItem = null;
            // Opening item for a while loop, with the same hide-and-raise pattern as AddForEach.
            AddItem(DTTMSG_INFO, IT_WHILE, Guid, 0, Name, Description);

            if (AttItem != null && MaskDebugItems(Guid))
            {
                AttItem.Visible =false;
                AttItem.ObjName ="*";
                AttItem = null;
            }
	        CurrentIndLevel++;
	    }

		// ----------------------------------
		// Aggiunge fine while to dtt
		// ----------------------------------
	    public virtual void EndWhile(string Guid, string Name, string Description, int NumCycles){
	        // Same as EndForEach, but matching WHILE items.
	        if (AttRequest != null)
	        {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ObjGuid.Equals(Guid) && 
				        attitem.ItemType == IT_WHILE && 
				        CurrentIndLevel-1 >= attitem.IndLevel)
			        {
                        if (!attitem.Visible && attitem.ObjName.Equals("*"))
                            AttRequest.Items.Remove(attitem);
				        CurrentIndLevel = attitem.IndLevel;
				        break;
			        }
		        }
		        if (!MaskDebugItems(Guid))
		        {	
			        AddItem(DTTMSG_INFO, IT_ENDWHILE, Guid, 0, Name, Description, NumCycles);
		        } else {
                    AttItem = null;
                }
	        } else {
                AttItem = null;
            }
        }
		
		// ----------------------------------
		// Aggiunge item tipo Token to dtt
		// ----------------------------------
        public virtual void AddToken(string ParentGuid, string Guid, int ObjType, string TokenStr, long TokenValue){
            AddToken(ParentGuid, Guid, ObjType, TokenStr, new IDVariant(TokenValue));
        }
        public virtual void AddToken(string ParentGuid, string Guid, int ObjType, string TokenStr, double TokenValue){
            AddToken(ParentGuid, Guid, ObjType, TokenStr, new IDVariant(TokenValue));
        }
        public virtual void AddToken(string ParentGuid, string Guid, int ObjType, string TokenStr, bool TokenValue){
            AddToken(ParentGuid, Guid, ObjType, TokenStr, new IDVariant(TokenValue));
        }
		public virtual void AddToken(string ParentGuid, string Guid, int ObjType, string TokenStr, object TokenValue)
		{
		    // Attaches a token as a sub-item, with masking checked against ParentGuid. With a
		    // parent Guid, the first item carrying it is used, or the last item when none does.
		    // Without one, the token goes on AttItem, the last item recorded, which is why other
		    // methods clear AttItem when they skip recording.
		    if (!MaskDebugItems(ParentGuid) && AttRequest != null)
		    {
               DTTItem attitem = AttItem;
               if (ParentGuid != null && !ParentGuid.Equals(""))
               {
                   IEnumerator en = AttRequest.Items.GetEnumerator();
                   while (en.MoveNext())
                   {
                       attitem = (DTTItem)en.Current;
                       if (attitem.ObjGuid.Equals(ParentGuid)) break;
                   }
               }
		        if (attitem != null)
		        {	
                    DTTItem attitem2 = new DTTItem();
                    attitem2.ItemType = IT_TOKEN;
			        attitem2.IndLevel = CurrentIndLevel;
                    attitem2.MsgType = DTTMSG_INFO;
                    attitem2.ObjGuid = Guid == null ? "" : Guid;
                    attitem2.ObjName = TokenStr;
			        attitem2.ObjType = ObjType;
                    attitem2.ObjValue = AdaptVariant(TokenValue);
                    if (attitem.SubItem == null) {
				        attitem.SubItem = new ArrayList();
                    }
                    attitem.SubItem.Add(attitem2);
		        }
	        } else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge item tipo Query 
		// ----------------------------------
        public virtual void AddQuery(string Guid, string Name, string Description, int ObjType, String SQLstr){
            
            if (!MaskDebugItems(Guid))
	        {
                // CR LF pairs are removed from the SQL. The text becomes the query item's value,
                // and EndQuery later finds the item by Guid.
                SQLstr = SQLstr.Replace("\r\n", "");
                AddItem(DTTMSG_INFO, IT_QUERY, Guid, ObjType, Name, Description, SQLstr);
            } else {
                AttItem = null;
            }

        }

		// ----------------------------------
		// Aggiunge fine query e controlla se va troppo as loop
		// ----------------------------------
	    public virtual void EndQuery(string Guid)
	    {
	        // Warns about a slow query. The first QUERY or FOREACH item with this Guid gives the
	        // kind and start tick; if none matches, the last item is used, so the request must not
	        // be empty.
	        if (!MaskDebugItems(Guid) && AttRequest != null)
	        {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
                while (en.MoveNext()) {
                    attitem = (DTTItem)en.Current;
			        if (attitem.ObjGuid.Equals(Guid) && 
				        (attitem.ItemType == IT_QUERY || attitem.ItemType == IT_FOREACH))
				        break;
		        }	

		        int TooMuch = 0;
		        if (attitem.ItemType == IT_QUERY)
		        {
			        // Limits in ms: 2000 for delete and update, 400 for insert-values and
			        // single-value selects, 4000 otherwise. A FOREACH item gets 4000 as well.
			        switch(attitem.ObjType)
			        {
			            case STMT_QRY_DELETE: TooMuch = 2000; break;
		                case STMT_QRY_UPDATE: TooMuch = 2000; break;
		                case STMT_QRY_INSVAL: TooMuch = 400; break;
		                case STMT_QRY_INSSEL: TooMuch = 4000; break;
		                case STMT_QRY_SELVAR: TooMuch = 400; break;
		                case STMT_QRY_SELECT: TooMuch = 4000; break;
		                case STMT_QRY_SELCOL: TooMuch = 4000; break;
			        }
		        }
		        else
			        TooMuch = 4000;

                DTTItem attitem2 = null;
                en = AttRequest.Items.GetEnumerator();
		        // The limit is quartered when the request's first loop item is a loop start rather
		        // than a loop end. For example, a select (4000) gets 1000, and 1200 ms elapsed
		        // then adds an IT_ENDQUERY warning and marks the query as a warning.
		        while (en.MoveNext()){
                    attitem2 = (DTTItem)en.Current;
			        if (attitem2.ItemType == IT_ENDFOREACH || attitem2.ItemType == IT_ENDWHILE)
				        break;
			        if (attitem2.ItemType == IT_FOREACH || attitem2.ItemType == IT_WHILE)
			        {
				        TooMuch = TooMuch / 4;
				        break;
			        }
		        }

		        int ElapsedTime = GetTicks() - attitem.TickCount;
		        if (ElapsedTime > TooMuch)
		        {
			        attitem2 = new DTTItem();
                    attitem2.IndLevel = CurrentIndLevel;
			        attitem2.ItemType = IT_ENDQUERY;
			        attitem2.MsgType = DTTMSG_WARN;
			        attitem2.ObjDescription = "The query took too much: " + ElapsedTime + " ms";
			        attitem2.ObjValue = new IDVariant((long)ElapsedTime);
                    attitem.MsgType = DTTMSG_WARN;
                    if (attitem.SubItem == null) {
				        attitem.SubItem = new ArrayList();
                    }
                    attitem.SubItem.Add(attitem2);
                }
	        } else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge item tipo subproc 
		// ----------------------------------
	    public virtual void AddSubProc(string Guid, string ProcName, string Description){
            // Records a call into a sub-procedure, unless masked.
            if (!MaskDebugItems(Guid))
	        {
                AddItem(DTTMSG_INFO, IT_SUBPROC, Guid, 0, ProcName, Description);
            } else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge parameter 
		// ----------------------------------
        public virtual void AddParameter(string ParentGuid, string Guid, string ParName, long ParValue){
            AddParameter(ParentGuid, Guid, ParName, new IDVariant(ParValue));
        }
        public virtual void AddParameter(string ParentGuid, string Guid, string ParName, double ParValue){
            AddParameter(ParentGuid, Guid, ParName, new IDVariant(ParValue));
        }
        public virtual void AddParameter(string ParentGuid, string Guid, string ParName, bool ParValue){
            AddParameter(ParentGuid, Guid, ParName, new IDVariant(ParValue));
        }

        public virtual void AddParameter(string ParentGuid, string Guid, string ParName, object ParValue)
		{
		    // Same parent lookup as AddToken, but stores an IT_PARAMETER sub-item with ObjType 0.
		    // AddException uses it for stack frames.
		    if (!MaskDebugItems(ParentGuid) && AttRequest != null)
		    {
                DTTItem attitem = AttItem;
                if (ParentGuid != null && !ParentGuid.Equals(""))
                {
                    IEnumerator en = AttRequest.Items.GetEnumerator();
                    while (en.MoveNext())
                    {
                        attitem = (DTTItem)en.Current;
                        if (attitem.ObjGuid.Equals(ParentGuid)) break;
                    }
                }
                    

		        if (attitem != null)
		        {
                    DTTItem attitem2 = new DTTItem();
			        attitem2.IndLevel = CurrentIndLevel;
                    attitem2.ItemType = IT_PARAMETER;
                    attitem2.MsgType = DTTMSG_INFO;
                    attitem2.ObjGuid = Guid == null ? "" : Guid;
                    attitem2.ObjName = ParName;
                    attitem2.ObjType = 0;
                    attitem2.ObjValue = AdaptVariant(ParValue);
                    if (attitem.SubItem == null) {
				        attitem.SubItem = new ArrayList();
                    }
                    attitem.SubItem.Add(attitem2);
		        }
	        } else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge assign to dtt
		// ----------------------------------
        public virtual void AddAssign(string Guid, string Name, string Description, long OldValue){
            AddAssign(Guid,  Name,  Description, new IDVariant(OldValue));
        }
        public virtual void AddAssign(string Guid, string Name, string Description, double OldValue){
            AddAssign(Guid,  Name,  Description, new IDVariant(OldValue));
        }
        public virtual void AddAssign(string Guid, string Name, string Description, bool OldValue){
            AddAssign(Guid,  Name,  Description, new IDVariant(OldValue));
        }
		public virtual void AddAssign(string Guid, string Name, string Description, object OldValue)
		{
		    // Records the old value as the assignment item's value; AddAssignNewValue later
		    // attaches the new value to it.
		    if (!MaskDebugItems(Guid))
		    {	
			    AddItem(DTTMSG_INFO, IT_ASSIGN, Guid, 0, Name, Description, OldValue);
		    } 
            else {
                AttItem = null;
            }
	    }

		// ----------------------------------
		// Aggiunge after-change value to dtt
		// ----------------------------------
        public virtual void AddAssignNewValue(string Guid, string VarGuid, long NewValue){
            AddAssignNewValue(Guid, VarGuid, new IDVariant(NewValue));
        }
        public virtual void AddAssignNewValue(string Guid, string VarGuid, double NewValue){
            AddAssignNewValue(Guid, VarGuid, new IDVariant(NewValue));
        }
        public virtual void AddAssignNewValue(string Guid, string VarGuid, bool NewValue){
            AddAssignNewValue(Guid, VarGuid, new IDVariant(NewValue));
        }
		public virtual void AddAssignNewValue(string Guid, string VarGuid, object NewValue)
		{
		    // Attaches the new value as a parameter named by VarGuid to the first ASSIGN item with
		    // this Guid. Assignments repeated in a loop therefore all add their new values to that
		    // first item. If none matches, the last item gets the value.
		    if (!MaskDebugItems(Guid) && AttRequest != null)
		    {
                DTTItem attitem = null;
                IEnumerator en = AttRequest.Items.GetEnumerator();
		        while (en.MoveNext()){
                    attitem = (DTTItem)en.Current;
			        if (attitem.ObjGuid.Equals(Guid) && attitem.ItemType == IT_ASSIGN)
			        {
				        break;
			        }
		        }
		        if (attitem != null)
		        {	
                    DTTItem attitem2 = new DTTItem();
			        attitem2.IndLevel = CurrentIndLevel;
                    attitem2.ItemType = IT_PARAMETER;
                    attitem2.MsgType = DTTMSG_NONE;
                    attitem2.ObjGuid = VarGuid == null ? "" : VarGuid;
                    attitem2.ObjValue = AdaptVariant(NewValue);
                    if (attitem.SubItem == null) {
				        attitem.SubItem = new ArrayList();
                    }
                    attitem.SubItem.Add(attitem2);
		        }
	        } else {
                AttItem = null;
            }
	    }

        /// <summary>
        /// Turns any value into an IDVariant for display. Null and empty variants become the text
        /// Null, Type 3 variants (holding a DateTime) become text, IDDocument objects become their
        /// type name, other objects their ToString, and other variants a new IDVariant built from
        /// the original.
        /// </summary>
        internal virtual IDVariant AdaptVariant(object Value)
        {
            if (Value == null) return new IDVariant("Null");
            if (Value is IDVariant)
            {
                if (((IDVariant)Value).Type == 0) // nothing
                {
                    return new IDVariant("Null");
                }
                else if (((IDVariant)Value).Type == 3)
                {
                    String dateTimeFormat;
                    DateTime dt = (DateTime)((IDVariant)Value).Value;
                    DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
                    dtfi.TimeSeparator = ":";
                    // The date separator follows DefaultDateMask: '/' if the mask contains one,
                    // '-' otherwise.
                    dtfi.DateSeparator = (IDVariant.DefaultDateMask.IndexOf("/") == -1 ? "-" : "/");
                    // A date part equal to the fixed base date means a time-only value and gives
                    // HH:mm:ss, and a midnight time gives the date mask alone. Anything else gets
                    // both, so a mask dd/MM/yyyy with 14:05 prints the date followed by 14:05:00.
                    if (dt.Date.Equals(new DateTime(1899, 12, 30)))
                        dateTimeFormat = "HH:mm:ss";
                    else if (dt.TimeOfDay.Equals(new TimeSpan(0, 0, 0)))
                        dateTimeFormat = IDVariant.DefaultDateMask;
                    else
                        dateTimeFormat = IDVariant.DefaultDateMask+" HH:mm:ss";
                    return new IDVariant(dt.ToString(dateTimeFormat, dtfi));
                }
                else
                {
                    return new IDVariant((IDVariant)Value);
                }
            } 
            else if (Value is IDDocument) {
                return new IDVariant(Value.GetType().FullName);
            }
            else
            {
                return new IDVariant(Value.ToString());
            }
        }

        /// <summary>
        /// Splits the command at its first space into an upper-cased verb and parameter, keeping
        /// the parameter's original case only for SS. Returns HTML for under the command box. For
        /// example, 'ab foo' adds breakpoint FOO.
        /// </summary>
        internal virtual string ParseCommand(string c, WebEntryPoint w) {
            int i;
            i = c.IndexOf(" ");
            string cmd = "";
            string par = "";
            if (i == -1) {
                cmd = c;
            } else {
                cmd = c.Substring(0, i).Trim();
                par = c.Substring(i+1).Trim();
            }
            cmd = cmd.ToUpper();
            string ParCS = par;
            par = par.ToUpper();
            if (cmd.Equals("SM")) {                                      // Show all messages
                HiddenMessages.Clear();
                return "All messages shown";
            } else if (cmd.Equals("RB")) {                               // Remove one/all breakpoints
                // Without a parameter every breakpoint goes; otherwise only an exact upper-cased
                // match. Every kept request then recomputes its breakpoint flag through HasBP(w,
                // true).
                if (par.Equals("")) {
                    BreakPoints.Clear();
                    cmd = "All breakpoints removed";
                } else {
                    cmd = "Breakpoint " + Glb.HTMLEncode(par) + " not found";
                    IEnumerator it = BreakPoints.GetEnumerator();
                    while (it.MoveNext()) {
                        if (((string)it.Current).Equals(par)) {
                            BreakPoints.Remove(it.Current);
                            cmd = "Breakpoint " + Glb.HTMLEncode(par) + " removed";
                            break;
                        }
                    }
                }
                IEnumerator it1 = Requests.GetEnumerator();
                while (it1.MoveNext()) {
                    DTTRequest r1 = (DTTRequest)it1.Current;
                    r1.HasBP(w, true);
                }
                return cmd;
            } else if (cmd.Equals("AB")) {                               // Add one breakpoint
                // Empty names and a ninth breakpoint are rejected. An already present name returns
                // an empty message and changes nothing.
                if (par.Equals("")) {
                    return "Invalid breakpoint";
                } else if (BreakPoints.Count > 7) {
                    return "Too many breakpoints (max 8)";
                } else {
                    IEnumerator it = BreakPoints.GetEnumerator();
                    while (it.MoveNext()) {
                        if (((string)it.Current).Equals(par)) return "";
                    }
                }
                BreakPoints.Add(par);
                IEnumerator it2 = Requests.GetEnumerator();
                while (it2.MoveNext()) {
                    DTTRequest r2 = (DTTRequest)it2.Current;
                    r2.HasBP(w, true);
                }
                return "Breakpoint " + Glb.HTMLEncode(par) + " added";
            } else if (cmd.Equals("HM")) {                              // Hide message #
                // Accepts message numbers 1 to 999; anything else, including non-numbers, reports
                // an invalid message number.
                try {
                    int m = int.Parse(par);
                    if (m > 0 && m < 1000) {
                        HiddenMessages.Add(m);
                        return "message #" + Glb.HTMLEncode(par) + " hidden";
                    } else {
                        return "Invalid message number";
                    }
                } catch (Exception) {
                    return "Invalid message number";
                }
            } else if (cmd.Equals("SS")) {                              // Open a new session window
                // Opens another window on the same page with SESSNAME set, unless this window
                // already shows that session. The name is JavaScript-encoded before going into the
                // script.
                if (!ParCS.Equals(w.Request["SESSNAME"])) {
                    return "<script>window.open(window.parent.location+'&SESSNAME=" + System.Web.HttpUtility.JavaScriptStringEncode(ParCS) + "');</script>";
                } else {
                    return "Session debug already open";
                }
                
            } else {
                return Glb.HTMLEncode(c) + " not recognized";
            }
        }
	    internal virtual bool IsMsgHidden(int n) {
            // Linear search of the hidden message numbers.
            IEnumerator it = HiddenMessages.GetEnumerator();
            while (it.MoveNext()) {
                if ((int)it.Current == n) return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the number only if it is not already hidden.
        /// </summary>
        public virtual void HideMessage(int n) {
            IEnumerator it = HiddenMessages.GetEnumerator();
            while (it.MoveNext()) {
                if ((int)it.Current == n) return; 
            }
            HiddenMessages.Add(n);
        }

        internal virtual void CompactRequests() {
            // Once more than RequestsToPassive requests are kept, the oldest request with
            // Condition 1 is trimmed. If there are also more than RequestsToPerm, the oldest with
            // Condition 2 leaves memory. Each call handles at most one of each, so with the
            // defaults 50 and 100 the list shrinks by one per finished request once it passes 100.
            if (Requests.Count > RequestsToPassive) {
                DTTRequest req1 = null, req2 = null;
                DTTRequest req;
                IEnumerator it = Requests.GetEnumerator();
                while (it.MoveNext()) {
                    req = (DTTRequest)it.Current;
                    if (req1 == null && req.Condition == 1) {
                        req1 = req;
                        if (Requests.Count <= RequestsToPerm) break;
                    }
                    if (req2 == null && Requests.Count > RequestsToPerm && req.Condition == 2) {
                        req2 = req;
                    }
                }
                if (req1 != null) {
                    MoveReqToPassive(req1);
                }
                if (req2 != null) {
                    MoveReqToPermanent(req2);
                }
            }
        }

        internal virtual void MoveReqToPassive(DTTRequest req) {
            // Marks the request with Condition 2 and keeps only items that pass the passive
            // filters: messages by severity, trace items by PassiveTraceEnabled, and the rest by
            // Level(). Sub-items stay with their kept parents.
            req.Condition = 2;
            ArrayList newItems = new ArrayList();
            bool remove;
            DTTItem it;
            IEnumerator en = req.Items.GetEnumerator();
            while (en.MoveNext()) {
                it = (DTTItem)en.Current;
                remove = false;
                if (it.ItemType == IT_MESSAGE) {
                    remove = it.MsgType > PassiveMsgLevel;
                } else if (it.ItemType == IT_TRACE) {
                    remove = !PassiveTraceEnabled;
                } else {
                    remove = it.Level() > PassiveLevel;
                } 
                if (!remove) {
                    newItems.Add(it);
                }
            }
            req.Items = newItems;
        }
        
        internal virtual void MoveReqToPermanent(DTTRequest req) {
            // Always removes the request from memory. It is saved only when a DB is set, the
            // engine is enabled and PermSaveToDB is on. The session row is created first if
            // needed, everything runs in one transaction, and any failure is logged and rolled
            // back.
            Requests.Remove(req);
            if (DB != null && Enabled && PermSaveToDB) {
                try {
                    MainFrm.OpenConnection(DB);
                    DB.BeginTrans();
                    CreateSession();
                    req.SaveToDB(this);
                    DB.CommitTrans();
                } catch (Exception e) {
                    Console.Error.WriteLine("[DTTEngine.MoveReqToPermanent] Exception: " + e.Message + "\n" + e.StackTrace);
                    Console.Error.Flush();
                    try { 
                        DB.RollbackTrans();
                    } catch (DbException) {}
                }
            }
        }

		// ----------------------------------
		// Prepara le istruzioni SQL per salvare on DB
		// ----------------------------------
	    internal virtual void PrepareSQLcommands(){
    
	        // sessions
            string SQLstr = "";
            // The ? placeholders are filled in order by AddParameter, so their order here must
            // match the AddParameter calls in CreateSession, SaveSession and EndSession and in the
            // request and item save code. With DBClass 3590, the id column is listed and filled
            // from the table-named NextVal.
            SQLstr = SQLstr + "insert into DTTSessions ";
            SQLstr = SQLstr + "( ";
            if (DBClass == 3590) {
            SQLstr = SQLstr + "  SessID,";
            }
            SQLstr = SQLstr + "  SessStart, ";
            SQLstr = SQLstr + "  SessName, ";
            SQLstr = SQLstr + "  SessUserID, ";
            SQLstr = SQLstr + "  SessDescr, ";
            SQLstr = SQLstr + "  SessHost ";
            SQLstr = SQLstr + ") ";
            SQLstr = SQLstr + "values ";
            SQLstr = SQLstr + "( ";
            if (DBClass == 3590) {
            SQLstr = SQLstr + "  DTTSessions.NextVal,";
            }
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ? ";
            SQLstr = SQLstr + ") ";
            SQLSessInsert = new IDPreparedStatement(true);
            SQLSessInsert.SetCommand(SQLstr);

            // Seven parameters in order: end time, name, user, description, host, test source, and
            // the session id last.
            SQLstr = "update DTTSessions set ";
            SQLstr = SQLstr + " SessEnd = ?,";
            SQLstr = SQLstr + " SessName = ?,";
            SQLstr = SQLstr + " SessUserID = ?,";
            SQLstr = SQLstr + " SessDescr = ?,";
            SQLstr = SQLstr + " SessHost = ?,";
            SQLstr = SQLstr + " SessTestSrc = ?";
            SQLstr = SQLstr + " where SessID = ?";
            SQLSessUpdate = new IDPreparedStatement(true);
            SQLSessUpdate.SetCommand(SQLstr);
		
	        // requests
            SQLstr = "";
            SQLstr = SQLstr + "insert into DTTRequests ";
            SQLstr = SQLstr + "( ";
            if (DBClass == 3590) {
            SQLstr = SQLstr + "  ReqID,";
            }
            SQLstr = SQLstr + "  ReqName, ";
            SQLstr = SQLstr + "  ReqDescr, ";
            SQLstr = SQLstr + "  ReqState, ";
            SQLstr = SQLstr + "  ReqStart, ";
            SQLstr = SQLstr + "  ReqElapsed, ";
            SQLstr = SQLstr + "  ReqSessionID ";
            SQLstr = SQLstr + ") ";
            SQLstr = SQLstr + "values ";
            SQLstr = SQLstr + "( ";
            if (DBClass == 3590) {
            SQLstr = SQLstr + "  DTTRequests.NextVal,";
            }
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ? ";
            SQLstr = SQLstr + ") ";
            SQLReqInsert = new IDPreparedStatement(true);
            SQLReqInsert.SetCommand(SQLstr);

		
	        // items
            SQLstr = "";
            // Twelve placeholders, in the column order listed above; the parent column links
            // sub-items to their item.
            SQLstr = SQLstr + "insert into DTTItems ";
            SQLstr = SQLstr + "( ";
            if (DBClass == 3590) {
            SQLstr = SQLstr + "  ItemID,";
            }
            SQLstr = SQLstr + "  ItemLevel, ";
            SQLstr = SQLstr + "  ItemType, ";
            SQLstr = SQLstr + "  ItemMsgType, ";
            SQLstr = SQLstr + "  ItemGuid, ";
            SQLstr = SQLstr + "  ItemObjType, ";
            SQLstr = SQLstr + "  ItemName, ";
            SQLstr = SQLstr + "  ItemDescr, ";
            SQLstr = SQLstr + "  ItemValue, ";
            SQLstr = SQLstr + "  ItemRecCount, ";
            SQLstr = SQLstr + "  ItemElapsed, ";
            SQLstr = SQLstr + "  ItemParent, ";
            SQLstr = SQLstr + "  RequestID ";
            SQLstr = SQLstr + ") ";
            SQLstr = SQLstr + "values ";
            SQLstr = SQLstr + "( ";
            if (DBClass == 3590) {
            SQLstr = SQLstr + "  DTTItems.NextVal,";
            }
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ?, ";
            SQLstr = SQLstr + "  ? ";
            SQLstr = SQLstr + ") ";
            SQLItemInsert = new IDPreparedStatement(true);
            SQLItemInsert.SetCommand(SQLstr);

	        // get new sessionID
            SQLGetSessID = new IDPreparedStatement(true);
            // The new id is read back with CurrVal from dual for DBClass 3590, and with @@IDENTITY
            // otherwise. Both report the value generated on the current connection, so the read
            // has to follow the insert on the same connection.
            if (DBClass == 3590) {
                SQLGetSessID.SetCommand("select DTTSessions.CurrVal from dual");
            } else {
                SQLGetSessID.SetCommand("select @@IDENTITY as ident");
            }

	        // get new reqID
            SQLGetReqID = new IDPreparedStatement(true);
            if (DBClass == 3590) {
                SQLGetReqID.SetCommand("select DTTRequests.CurrVal from dual");
            } else {
                SQLGetReqID.SetCommand("select @@IDENTITY as ident");
            }

	        // get new itemID
            SQLGetItemID = new IDPreparedStatement(true);
            if (DBClass == 3590) {
                SQLGetItemID.SetCommand("select DTTItems.CurrVal from dual");
            } else {
                SQLGetItemID.SetCommand("select @@IDENTITY as ident");
            }

	        // sessions load
            SQLstr = "";
            SQLstr = SQLstr + "select ";
            SQLstr = SQLstr + "  SessName, ";
            SQLstr = SQLstr + "  SessUserID, ";
            SQLstr = SQLstr + "  SessDescr, ";
            SQLstr = SQLstr + "  SessHost, ";
            SQLstr = SQLstr + "  SessNext ";
            SQLstr = SQLstr + "from DTTSessions where ";
            SQLstr = SQLstr + "  SessID = ? ";
            SQLSessLoad = new IDPreparedStatement(true);
            SQLSessLoad.SetCommand(SQLstr);
		
	        // requests load
            SQLstr = "";
            SQLstr = SQLstr + "select ";
            SQLstr = SQLstr + "  ReqID, ";
            SQLstr = SQLstr + "  ReqName, ";
            SQLstr = SQLstr + "  ReqDescr, ";
            SQLstr = SQLstr + "  ReqState, ";
            SQLstr = SQLstr + "  ReqStart, ";
            SQLstr = SQLstr + "  ReqElapsed ";
  		    SQLstr = SQLstr + "from DTTRequests where ";
            SQLstr = SQLstr + "  ReqSessionID = ? ";
            SQLstr = SQLstr + "order by ReqID ";
            SQLReqLoad = new IDPreparedStatement(true);
            SQLReqLoad.SetCommand(SQLstr);
		
	        // items load
            SQLstr = "";
            SQLstr = SQLstr + "select ";
            SQLstr = SQLstr + "  ItemID, ";
            SQLstr = SQLstr + "  ItemLevel, ";
            SQLstr = SQLstr + "  ItemType, ";
            SQLstr = SQLstr + "  ItemMsgType, ";
            SQLstr = SQLstr + "  ItemGuid, ";
            SQLstr = SQLstr + "  ItemObjType, ";
            SQLstr = SQLstr + "  ItemName, ";
            SQLstr = SQLstr + "  ItemDescr, ";
            SQLstr = SQLstr + "  ItemValue, ";
            SQLstr = SQLstr + "  ItemRecCount, ";
            SQLstr = SQLstr + "  ItemElapsed, ";
            SQLstr = SQLstr + "  ItemParent ";
            SQLstr = SQLstr + "from DTTItems where ";
            SQLstr = SQLstr + "  RequestID = ? ";
            // Loads top-level items only, those without a parent. SQLSubItemLoad below loads the
            // children of a given item.
            SQLstr = SQLstr + "  And (ItemParent IS NULL) ";
            SQLstr = SQLstr + "order by ItemID ";
            SQLItemLoad = new IDPreparedStatement(true);
            SQLItemLoad.SetCommand(SQLstr);

            SQLstr = "";
            SQLstr = SQLstr + "select ";
            SQLstr = SQLstr + "  ItemID, ";
            SQLstr = SQLstr + "  ItemLevel, ";
            SQLstr = SQLstr + "  ItemType, ";
            SQLstr = SQLstr + "  ItemMsgType, ";
            SQLstr = SQLstr + "  ItemGuid, ";
            SQLstr = SQLstr + "  ItemObjType, ";
            SQLstr = SQLstr + "  ItemName, ";
            SQLstr = SQLstr + "  ItemDescr, ";
            SQLstr = SQLstr + "  ItemValue, ";
            SQLstr = SQLstr + "  ItemRecCount, ";
            SQLstr = SQLstr + "  ItemElapsed, ";
            SQLstr = SQLstr + "  ItemParent ";
            SQLstr = SQLstr + "from DTTItems where ";
            SQLstr = SQLstr + "  RequestID = ? ";
            SQLstr = SQLstr + "  And ItemParent = ? ";
            SQLstr = SQLstr + "order by ItemID ";
            SQLSubItemLoad = new IDPreparedStatement(true);
            SQLSubItemLoad.SetCommand(SQLstr);
	    }

        internal virtual void CreateSession() {
            // Inserts the session row once, while SessionID is 0, and reads its id back. The start
            // time is the first kept request's start, or now if none. Text is cut to 50 (name),
            // 250 (description) and 100 (host), and an empty name or description is stored as an
            // empty variant. MainFrm must be a WebEntryPoint.
            if (SessionID == 0) {
                SQLSessInsert.ClearParameters();
                if (Requests.Count == 0) {
                    SQLSessInsert.AddParameter(IDL.Now());
                } else {
                    SQLSessInsert.AddParameter(new IDVariant(((DTTRequest)Requests[0]).StartTime));
                }
                SQLSessInsert.AddParameter(Name.Equals("") ? new IDVariant() : new IDVariant(Name.Length > 50 ? Name.Substring(0, 50) : Name));
                SQLSessInsert.AddParameter(new IDVariant(UserID));
                SQLSessInsert.AddParameter(Description.Equals("") ? new IDVariant() : new IDVariant(Description.Length > 250 ? Description.Substring(0, 250) : Description));
                WebEntryPoint w = (WebEntryPoint)MainFrm;

                SQLSessInsert.AddParameter(new IDVariant(w.HostName.Length > 100 ? w.HostName.Substring(0, 100) : w.HostName));
                MainFrm.OpenConnection(DB);
                DB.ExecuteIDPS(SQLSessInsert, false);
                IDCachedRowSet rs = DB.ExecuteIDPS(SQLGetSessID, true);
                if (!rs.EOF()) rs.MoveFirst();
                SessionID = rs.Get(1).intValue();
            }
        }

		// ----------------------------------
		// Aggiunge un snap to session
		// ----------------------------------
        public virtual string SaveSession(bool flSaveBlob, bool flSaveToDB, bool flSaveToFile) {
            string snapshot = "";
            string fullPathName = "";

            // Closes the open request first without letting go of MainFrm, since the snapshot and
            // database steps below need it.
            EndRequest(false);
	        try
	        {
                // The snapshot, written as a blob, a file or both, comes before the database step,
                // so the XML still holds every request. The path is returned only when the file is
                // kept.
                if (flSaveBlob || flSaveToFile) 
                {
                    snapshot = TakeSnapshot(flSaveBlob, flSaveToFile);
                    if (flSaveToFile) {
                        fullPathName = snapshot;
			        }
			    }
			    // Saving to the DB trims the still-active requests first. Without a blob, each
			    // request is then saved through MoveReqToPermanent, which always removes it, so
			    // the loop ends. With a blob the snapshot already holds them and the list is just
			    // cleared. The session row is then updated, with [Empty] standing for a blank
			    // name.
			    if (flSaveToDB)
			    {	
                    DTTRequest req;
                    IEnumerator it = Requests.GetEnumerator();
		            while (it.MoveNext()){
                        req = (DTTRequest)it.Current;
				        if (req.Condition == (int)1)
				        {
					        MoveReqToPassive(req);
				        }
			        }
                    if (!flSaveBlob) {
			            while(Requests.Count > 0){
				            MoveReqToPermanent((DTTRequest)Requests[0]);
				        }
			        } else {
			            Requests.Clear();
			        }
			        if (DB != null && SessionID != 0){
						        WebEntryPoint w = (WebEntryPoint)MainFrm;
				        SQLSessUpdate.ClearParameters();
				        SQLSessUpdate.AddParameter(IDL.Now());
                        if (Name.Length == 0)
					        SQLSessUpdate.AddParameter(new IDVariant("[Empty]"));
                        else
                            SQLSessUpdate.AddParameter(new IDVariant(Name.Length > 50 ? Name.Substring(0, 50) : Name));
                        SQLSessUpdate.AddParameter(new IDVariant(UserID));
                        if (Description.Length == 0)
                            SQLSessUpdate.AddParameter(new IDVariant());
                        else
                            SQLSessUpdate.AddParameter(new IDVariant(Description.Length > 250 ? Description.Substring(0, 250) : Description));
                        SQLSessUpdate.AddParameter(new IDVariant(w.HostName.Length > 100 ? w.HostName.Substring(0, 100) : w.HostName));

                        if (TestRunning)
                            SQLSessUpdate.AddParameter(new IDVariant(SessionTestSrcID));
                        else
                            SQLSessUpdate.AddParameter(new IDVariant());
                        
                        SQLSessUpdate.AddParameter(new IDVariant(SessionID));
				        MainFrm.OpenConnection(DB);
                        DB.ExecuteIDPS(SQLSessUpdate,false);
			        }
		        }
	        } catch (Exception e) {
                Console.Error.WriteLine("[DTTEngine.SaveSession] Exception: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
            }
	        MainFrm = null;
            return fullPathName;
	    }

        public virtual void EndSession(WebEntryPoint w)
        {
            EndSession(w,true);
        }
        public virtual void EndSession(WebEntryPoint w, bool flSaveBlob){
	        MainFrm = w;
	        // Recorded or test sessions are saved to the DB, and for a test run UpdateFlags
	        // compares the result with the source session.
	        if ((RecordRunning || TestRunning))
	        {
		        SaveSession(flSaveBlob,true, false);
		        MainFrm = w; // SaveSession lets go of it; UpdateFlags and the trace below still use it
		        if (DB != null && TestRunning)
		        {
			        UpdateFlags();
		        }
            }

            // With trace and PermSaveToDB, the remaining requests are trimmed if still active and
            // saved. MoveReqToPermanent always removes one, so the loop ends. Afterwards the
            // session row gets its end time, and any failure there is only logged.
            if (TraceEnabled && PermSaveToDB) {
                while(Requests.Count > 0){
                    DTTRequest req = (DTTRequest)Requests[0];
		            if (req.Condition == (int)1)
		            {
			            MoveReqToPassive(req);
		            }
		            MoveReqToPermanent(req);
		        }
		        if (DB != null && SessionID != 0)
		        {
                    try
                    {
		                SQLSessUpdate.ClearParameters();
		                SQLSessUpdate.AddParameter(IDL.Now());
                        SQLSessUpdate.AddParameter(new IDVariant(Name.Length == 0 ? "[Empty]" : Name.Length > 50 ? Name.Substring(0, 50) : Name));
		                SQLSessUpdate.AddParameter(new IDVariant(UserID));
                        SQLSessUpdate.AddParameter(new IDVariant(Description.Length == 0 ? null : Description.Length > 250 ? Description.Substring(0, 250) : Description));
                        SQLSessUpdate.AddParameter(new IDVariant(w.HostName.Length > 100 ? w.HostName.Substring(0, 100) : w.HostName));
                        SQLSessUpdate.AddParameter(new IDVariant());
                        SQLSessUpdate.AddParameter(new IDVariant(SessionID));
		                MainFrm.OpenConnection(DB);
                        DB.ExecuteIDPS(SQLSessUpdate,false);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("[DTTEngine::EndSession] Can't update the DTT Trace session (ID=" + SessionID + "): " + e.Message);
                        Console.Error.Flush();
                    }
		        }
	        }
	        // Always lets go of MainFrm and ends the test run.
	        MainFrm = null;
            TestRunning = false;
        }

        internal virtual void UpdateFlags() {
            string SQLstr = "";
            IDPreparedStatement SQLstatement = new IDPreparedStatement(true);
            try {
                DTTRequest req;
                // A helper engine loads the test's source session, and this engine reloads its own
                // run. The helper opens a request only so that its MainFrm is set for LoadFromDB,
                // and ends it afterwards.
                DTTEngine SessAppo = new DTTEngine();
                SessAppo.Init(DTTEngine.LEV_NONE, DTTEngine.LEV_NONE, false, false, false, MainFrm);
                SessAppo.InitDB(DB, DBClass);
                SessAppo.AddRequest(MainFrm);
                if ( !(SessAppo.LoadFromDB(SessionTestSrcID) && LoadFromDB(SessionID)) )
                {
                    SessAppo.EndRequest();
                    return;
                }
                SessAppo.EndRequest();
                ComputeDiff(SessAppo, this);
		        int NewResult, ResultParent;
		        int ResultFinal = 0;
                // The result is DTTMSG_WARN when the request counts differ, and otherwise the
                // highest Matches value on either side after ComputeDiff.
                if (Requests.Count != SessAppo.Requests.Count) {
                    ResultFinal = DTTMSG_WARN; // differences in requests number
                } else {
                    IEnumerator it = Requests.GetEnumerator();
                    while (it.MoveNext()) {
                        req = (DTTRequest)it.Current;
                        if (req.Matches > ResultFinal) ResultFinal = req.Matches;
                    }
                    it = SessAppo.Requests.GetEnumerator();
                    while (it.MoveNext()) {
                        req = (DTTRequest)it.Current;
                        if (req.Matches > ResultFinal) ResultFinal = req.Matches;
                    }
                }

                MainFrm.OpenConnection(DB);

		        SQLstr = "";
		        SQLstr = SQLstr + "update DTTSessions set ";
		        SQLstr = SQLstr + " SessResult = " + ResultFinal;
		        SQLstr = SQLstr + " where SessID = " + SessionID;
		        SQLstatement.SetCommand(SQLstr);
		        DB.ExecuteIDPS(SQLstatement,false);

		        SQLstr = "";
		        SQLstr = SQLstr + "select ";
		        SQLstr = SQLstr + "  A.TEID as TEID ";
		        SQLstr = SQLstr + "from ";
		        SQLstr = SQLstr + "  DTTTestExec A, ";
		        SQLstr = SQLstr + "  DTTSessions B ";
		        SQLstr = SQLstr + "where B.SessTE = A.TEID ";
                SQLstr = SQLstr + "and B.SessID = " + SessionID;
		        SQLstatement.SetCommand(SQLstr);
		        IDCachedRowSet rs = DB.ExecuteIDPS(SQLstatement,true);
                if (!rs.EOF()) rs.MoveFirst();
                int TestExecID = rs.Get(1).intValue();

		        // Raises TEResult along the TEParent chain until a null parent, which is Type 0.
		        // For example, with the chain 7 to 3 to null and result 2, both 7 and 3 are raised
		        // if their result is below 2.
		        for (;;)
		        {
			        SQLstr = "";
			        SQLstr = SQLstr + "select ";
			        SQLstr = SQLstr + "  TEResult, ";
			        SQLstr = SQLstr + "  TEParent ";
			        SQLstr = SQLstr + "from ";
			        SQLstr = SQLstr + "  DTTTestExec ";
			        SQLstr = SQLstr + "where TEID = " + TestExecID;
			        SQLstatement.SetCommand(SQLstr);
			        rs = DB.ExecuteIDPS(SQLstatement,true);
                    if (!rs.EOF()) rs.MoveFirst();
                    ResultParent = rs.Get(1).intValue();
			        if (ResultFinal > ResultParent)
			        {
				        SQLstr = "";
				        SQLstr = SQLstr + "update DTTTestExec set ";
				        SQLstr = SQLstr + " TEResult = " + ResultFinal;
				        SQLstr = SQLstr + " where TEID = " + TestExecID;
				        SQLstatement.SetCommand(SQLstr);
				        DB.ExecuteIDPS(SQLstatement,false);
			        }

                    if (rs.Get(2).Type == 0)
				        break;
                    TestExecID = rs.Get(2).intValue();
                }

	        } catch (Exception e) {
                Console.Error.WriteLine("[DTTEngine.UpdateFlags] Exception: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
            }
        }


		// ----------------------------------
		// Carica la sessione da DB
		// ----------------------------------
        public virtual bool LoadFromDB(int SessID){
            return LoadFromDB(SessID,true,true);
        }
        public virtual bool LoadFromDB(int SessID, bool flLoadSubItems) {
            return LoadFromDB(SessID, flLoadSubItems, true); 
        }
		public virtual bool LoadFromDB(int SessID, bool flLoadSubItems, bool flLoadBlob)
		{
		    try
		    {
		        // With flLoadBlob, the stored snapshot is written to a file by Glb.SaveBlob and
		        // read through LoadSnapshot. The name and description are then refreshed from the
		        // row, with a null name shown as [Empty], and the file is deleted. When no file
		        // results, the rows are loaded instead.
		        if (flLoadBlob) {
                    string SQLstr = "select SessID, SessSnapshot from DTTSessions where SessID = "+SessID;
                    IDPreparedStatement SQLstatement = new IDPreparedStatement(true);
                    SQLstatement.SetCommand(SQLstr);
                    MainFrm.OpenConnection(DB);
                    IDCachedRowSet rs = DB.ExecuteIDPS(SQLstatement, true);
			        if (!rs.EOF()) rs.MoveFirst();
			    	
			        WebEntryPoint w = (WebEntryPoint)MainFrm;
                    string FileName = Glb.SaveBlob(w, rs.Get(2)).stringValue();

                    if (FileName.Length > 0)
			        {
				        LoadSnapshot(FileName);
					SessionID = SessID;
					// Also load the session name/description
                        SQLstatement.SetCommand("select SessName, SessDescr from DTTSessions where SessID = " + SessID);
                        rs = DB.ExecuteIDPS(SQLstatement, true);
                        if (!rs.EOF()) rs.MoveFirst();
                        if (rs.Get(1).Type == 0)
                        {
                            Name = "[Empty]";
                        }
                        else
                        {
                            Name = rs.Get(1).stringValue();
                        }
                        Description = rs.Get(2).stringValue();
				    
				        File.Delete(FileName);
				        return true;
				    }
			    }


			    // Row path: clears the kept requests and rebuilds them from the session's request
			    // rows in ReqID order. Both paths end disabled for recording and showing every
			    // level. Any exception is logged and returns false.
			    Requests.Clear();
			    AttID = 0;
	            Name = "";
		        UserID = 0;
		        Description = "";

		        SQLSessLoad.ClearParameters();
		        SQLSessLoad.AddParameter(new IDVariant((long)SessID));
		        MainFrm.OpenConnection(DB);
		        IDCachedRowSet sessData = DB.ExecuteIDPS(SQLSessLoad,true);
                if (!sessData.EOF()) sessData.MoveFirst();
                Name = sessData.Get(1).stringValue();
		        UserID = sessData.Get(2).intValue();
		        Description = sessData.Get(3).stringValue();

		        SQLReqLoad.ClearParameters();
		        SQLReqLoad.AddParameter(new IDVariant((long)SessID));
    
		        IDCachedRowSet reqData = (IDCachedRowSet)DB.ExecuteIDPS(SQLReqLoad, true);
                if (!reqData.EOF()) reqData.MoveFirst();
		        while (!reqData.EOF()) {
			        DTTRequest req = new DTTRequest();
			        req.LoadFromDB(this, reqData);
			        AttID++;
			        Requests.Add(req);
                    reqData.MoveNext();
		        }
		        // AttID ends one past the number of loaded requests.
		        AttID++;
		        Enabled = false;
		        ShowLevel = LEV_STATEM;
		        ShowMsgLevel = DTTMSG_INFO;
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[DTTEngine.LoadFromDB] Exception: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
                return false;
            }
        }
        
        public virtual string TakeSnapshot(bool flSaveToDB, bool flSaveToFile) {
            return TakeSnapshot(flSaveToDB, flSaveToFile, false);
        }
        // Restituisce il nome dell'ultimo file se il flag e' settato, altrimento restituisce stringa vuota
		public virtual string TakeSnapshot(bool flSaveToDB, bool flSaveToFile, bool flSaveZip)
		{
			IDCachedRowSet RS;

            XmlDocument xml;
            XmlElement xParent;
            string ret = "";
		    // Zip output needs the check below to pass; otherwise plain XML is written.
		    if (flSaveZip && !Glb.IsJSharpAvailable()) {
		        Console.Error.WriteLine("[DTTEngine:TakeSnapshot] Framework J# not available. Saving to XML instead");
				Console.Error.Flush();
		        flSaveZip = false;
            }

            try
            {
                // Builds a Session root carrying the start time, name, user, description and host,
                // with one child per request written by DTTRequest.TakeSnapshot.
                xml = new XmlDocument();
                xParent = (XmlElement)xml.CreateElement("Session");
                xml.AppendChild(xParent);

            
                // Save start time
                if (Requests.Count == 0) {
                    xParent.SetAttribute("StartTime", IDL.Now().stringValue());
                } else {
                    xParent.SetAttribute("StartTime", ((DTTRequest)Requests[0]).StartTime.ToString("r"));
                }
                if (!Name.Equals("")) xParent.SetAttribute("Name", Name);
                xParent.SetAttribute("UserID", UserID + "");
                if (!Description.Equals("")) xParent.SetAttribute("Description", Description);
                if (MainFrm is WebEntryPoint) xParent.SetAttribute("HostName", ((WebEntryPoint)MainFrm).HostName);
                IEnumerator m = Requests.GetEnumerator();
	    
                while (m.MoveNext())
                {
                    DTTRequest req = (DTTRequest)m.Current;
                    req.TakeSnapshot(xml, xParent);
                }

                String fullPathName = FixedDebugFile;
                if (flSaveToFile || flSaveToDB)
                {
                    if (fullPathName.Length == 0)
                    {
                        // With no fixed file name, a temp file XML<random>.xml or .zip is chosen,
                        // and the choice is repeated while that name exists.
                        do {
                            ret = "XML" + (int)(Glb.Random.NextDouble() * Int32.MaxValue) + (flSaveZip ? ".zip" : ".xml");
                            fullPathName = MainFrm.TempPath() + Path.DirectorySeparatorChar + ret;
                        } while (File.Exists(fullPathName));
                    }
                }

                if (flSaveZip) {
                    MemoryStream ms = new MemoryStream();
                    XmlTextWriter xtw = new XmlTextWriter(ms,Encoding.Default);
                    xtw.Formatting = Formatting.Indented;
                    xml.WriteContentTo(xtw);
                    xtw.Flush();
                    xtw.Close();
                    CompressStream(ms, fullPathName, ret);
                } else {
                    xml.Save(fullPathName);
                }
            

                // A database save creates the session row first if needed.
                if (flSaveToDB && SessionID == 0)
                {
                    CreateSession();
                }

                // Opens the session row as updatable and loads the file into column 2,
                // SessSnapshot. Only a WebEntryPoint can do this; other entry points only log a
                // message.
                if(flSaveToDB && SessionID != -1)
                {
                    RS = new IDCachedRowSet();
                    MainFrm.OpenConnection(DB);
                    RS.setCommand("select SessID, SessSnapshot from DTTSessions where SessID = " + SessionID);
                    RS.setUpdatable();
		            RS.execute(new ArrayList(), DB);
                    if (!RS.EOF()) RS.MoveFirst();

                    RS.setTableName("DTTSessions");
                    if (MainFrm is WebEntryPoint)
                    {
                        Glb.LoadBlob((WebEntryPoint)MainFrm, RS, 2, fullPathName, DB);
                    } else {
                        Console.Error.WriteLine("[DTTEngine::TakeSnapshot] Snapshots not supported in Services\n");
                        Console.Error.Flush();
                    }
		        }
		
		        // The file is deleted unless it was asked for. The returned 'temp' + separator +
		        // name is relative, and SendHelpMail prefixes it with RealPath.
		        if (!flSaveToFile)
		        {
		    	    File.Delete(fullPathName);
			        ret = "";
		        } else
		      	    ret = "temp" + Path.DirectorySeparatorChar+ret;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[DTTEngine.TakeSnapshot] Exception: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
                return "";
            }
            return ret;
		}
		
		/// <summary>
		/// Writes the XML bytes as a single zip entry named after the file with its last three
		/// characters replaced by xml, so XML123.zip holds XML123.xml.
		/// </summary>
		private void CompressStream(MemoryStream ms, String FullFileName, String FileName)
        {
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(new FileStream(FullFileName, FileMode.Create), System.IO.Compression.ZipArchiveMode.Create))
            using (Stream str = zip.CreateEntry(FileName.Substring(0, FileName.Length - 3) + "xml").Open())
            {
                byte[] bufSRC = ms.ToArray(); // the written bytes only (GetBuffer has the spare capacity too)
                str.Write(bufSRC, 0, bufSRC.Length);
            }
        }

		// ----------------------------------
		// Carica lo snapshot passato come parametro
		// ----------------------------------
		public virtual void LoadSnapshot(string FileName)
		{
		    try
		    {
    			XmlDocument xml;
                XmlNode xParent = null;
			    XmlNode n = null;
                DTTRequest m = null;

                xml = new XmlDocument();
                // With XmlResolver null, external resources referenced by the file are not
                // resolved.
                xml.XmlResolver = null;
                xml.Load(FileName);

                // Replaces the kept requests with those in the file. The first element is the
                // session, and its element children become requests numbered 1, 2, ... in order.
                // Errors are logged and can leave a partly filled list.
                Requests.Clear();
                AttID = 0;
                Name = "";
                UserID = 0;
                Description = "";
                for (int i = 0; i < xml.ChildNodes.Count; i++)
                {
                    xParent = xml.ChildNodes.Item(i);
                    if (xParent.NodeType == XmlNodeType.Element)
                        break;
                }
                if (xParent == null) return;
                Name = ((XmlElement)xParent).GetAttribute("Name");
                UserID = new IDVariant(((XmlElement)xParent).GetAttribute("UserID")).intValue();
                Description = ((XmlElement)xParent).GetAttribute("Description");

                for (int i = 0; i < xParent.ChildNodes.Count; i++)
			    {
                    n = xParent.ChildNodes.Item(i);
                    if (n.NodeType == XmlNodeType.Element)
                    {
                    m = new DTTRequest();
                        m.LoadSnapshot((XmlElement)n);
				    AttID++;
				    m.ID = AttID;
                    Requests.Add(m);
			        }
			    }
			    // Ends disabled for recording, with the shown levels set to LEV_STATEM and
			    // DTTMSG_INFO values.
			    AttID++;
			    Enabled = false;
			    ShowLevel = 5;
			    ShowMsgLevel = 3;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[DTTEngine.LoadSnapshot] Exception: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
            }
        }

        public virtual bool CanSendHelpMail(bool AutoEmail) {
            // Automatic mails need more than half a window of requests since the last mailed one,
            // where the window is RequestsToPassive capped by the kept count. Manual mails need
            // more than 300 seconds since the last mail. For example, with 50 kept, a window of 50
            // and the last mail at AttID 100, the next automatic mail is allowed from AttID 126.
            bool cansend = true;
            if (AutoEmail) {
                if (LastSentReqID != -1) {
                    int r = (Requests.Count > RequestsToPassive ? RequestsToPassive : Requests.Count);
                    cansend = AttID - LastSentReqID > r / 2;
                }
            } else if (LastSentTime.Ticks != 0) {
                cansend = (DateTime.Now.Ticks - LastSentTime.Ticks)/10000000 > 300;
            }
            return cansend;
        }

		public virtual bool SendHelpMail() {
            return SendHelpMail(false);
        }
        // Restituisce true se l'e-mail e' stata inviata
        public virtual bool SendHelpMail(bool AutoEmail)
		{
			// bDefault goes to the application's OnSendHelpMail hook. If the hook sets it true,
			// nothing is sent and the snapshot file is deleted.
			IDVariant bDefault = new IDVariant(false);
			IDMailer mail;
            string strFile = "";
            WebEntryPoint w = (WebEntryPoint)MainFrm;
            try
            {
                // Builds a snapshot file, fills in the subject, description, relay, recipient,
                // sender and body, and attaches the file. After sending, it records the time and
                // request id that CanSendHelpMail checks.
                if (!CanSendHelpMail(AutoEmail)) return false; // you can't send now
                strFile = w.RealPath + Path.DirectorySeparatorChar + TakeSnapshot(false,true); // retrieve the session Snapshot XML file
                
                // retrieve HelpSubject
                if (HelpSubject.Equals(""))
                    HelpSubject = IDL.FormatMessage(new IDVariant(w.RTCObj.GetConst("6EADA0F9-2C85-40F5-9E49-EA399BA28F97", "Help request from |1")),new IDVariant(HelpName)).stringValue();

                // retrieve HelpDescription
                if (HelpDescription.Equals(""))
                    HelpDescription = Description;

                mail = new IDMailer();

                // SMTP
                if (!HelpSMTPServer.Equals(""))
                {
                    mail.SetRelayServer(HelpSMTPServer, HelpSMTPUsername, HelpSMTPPassword);
                }

                // To
                if (!HelpAddress.Equals(""))
                {
                    mail.AddToAddress(HelpAddress);
                }

                if (!HelpReplyTo.Equals("")) {
                    mail.FromAddress = HelpReplyTo;
                    mail.AddReplyToAddress(HelpReplyTo);
                } else {
                    // Without a reply-to address, the sender is built from the caption. It is
                    // lower-cased, characters other than a–z and 0–9 become spaces, and the spaces
                    // are removed, so 'My App 2' reduces to myapp2 before being wrapped.
                    char[] Appname = w.Caption().stringValue().ToLower().ToCharArray();
                    for (int i = 0; i < Appname.Length; i++)
                    {
                        if (Appname[i] < 'a' || Appname[i] > 'z')
                        {
                            if (Appname[i] < '0' || Appname[i] > '9')
                            {
                                Appname[i] = ' ';
                            }
                        }
                    }
                    string AppRealName = new string(Appname);
                    AppRealName = "dtt@" + AppRealName.Replace(" ", "") + ".com";
                    mail.FromAddress = AppRealName;
                }

                // Subject
                if (!HelpSubject.Equals(""))
                {
                    mail.Subject = HelpSubject;
                }

                // Message
                string crlf = "\r\n";
    	        // The body lists session id, name, description, user and host, then an
    	        // automatic-error or user-request notice, and finally HelpDescription.
    	        string MailBody = "Session data: "+ crlf;
			        MailBody = MailBody + "   Session ID : " + SessionID + crlf;
			        MailBody = MailBody + "   Session Name : " + Name + crlf;
			        MailBody = MailBody + "   Session Description : " + Description + crlf;
			        MailBody = MailBody + "   Session User ID : " + UserID + crlf;
			        MailBody = MailBody + "   Session Host Address : " + w.HostName + crlf;
			        MailBody = MailBody + "------------------------------------------------------------------------" + crlf + crlf;
		
			        if (AutoEmail)
			            MailBody = MailBody + w.RTCObj.GetConst("A29A4CF5-CA86-4F41-9DA8-D3E6A65A7637", "This e-mail has been automatically sent because an error occurred") + crlf + crlf;
			        else
			            MailBody = MailBody + IDL.FormatMessage(new IDVariant(w.RTCObj.GetConst("74E56F3B-E786-40DE-9D78-34B192302EF3", "The user |1 is requesting help. Please call |2")),new IDVariant(HelpName),new IDVariant(HelpRecallTo)) + crlf + crlf;
			        MailBody = MailBody + "------------------------------------------------------------------------" + crlf;
			        
			        MailBody += HelpDescription;
    
			        mail.Body = MailBody;
                // Attachment
                mail.AddAttachment(strFile);

                w.OnSendHelpMail(mail, new IDVariant(AutoEmail), bDefault);
			    if (bDefault.isTrue())
				    {
				        File.Delete(strFile);
				        return false;
				    }
    			
			    // Send It!
			    mail.SendMail();
                LastSentReqID = AttID;
                LastSentTime = new DateTime(DateTime.Now.Ticks);
    			
			    // Delete the temporary file
			    File.Delete(strFile);

                if (!AutoEmail)
			        w.set_AlertMessage(new IDVariant(w.RTCObj.GetConst("46197C41-9EBF-460D-BECE-509C9401476F", "La richiesta di aiuto è stata inoltrata con successo.")));
			    return true;
            }
            catch (Exception e)
            {
                // On failure a manual request shows an alert with the error text, and the snapshot
                // file is deleted.
                if (!AutoEmail)
                    w.set_AlertMessage(IDL.FormatMessage(new IDVariant(w.RTCObj.GetConst("474DFD5B-6AAA-4D65-A017-DED22B940B83", "La richiesta di aiuto non è stata inoltrata. Contattare il servizio di assistenza (|1 - |2)")), new IDVariant(-1), new IDVariant(e.Message)));
                File.Delete(strFile);
                return false;
            }
	    }

		// ----------------------------------
		// Restituisce la definizione html dell'id da riportare in un item di requestForm
		// ----------------------------------
        public virtual string GetDTTID(string Guid){
            return GetDTTID(Guid, new IDVariant(""));
        }
        public virtual string GetDTTID(string Guid, int Param){
            return GetDTTID(Guid, new IDVariant(Param));
        }
        public virtual string GetDTTID(string Guid, string Param){
            return GetDTTID(Guid, new IDVariant(Param));
        }
		public virtual string GetDTTID(string Guid, IDVariant Param)
		{
	        // Only in test mode, returns an HTML id attribute made of the Guid, plus '-' and the
	        // parameter when it is not empty. For example, Guid g with parameter 5 gives id="g-5"
	        // and a trailing space. RenderHelp writes itGUID in the same form.
	        if (TestEnabled)
		    {
			    return "id=\"" + Guid + (!Param.stringValue().Equals("") ? "-" + Param.stringValue() : "") + "\" ";
            }
            else {
                return "";
            }
		}

		// ----------------------------------
		// Restituisce il codice html che renderizza la finestra 'TEST'
		// ----------------------------------
        public virtual void RenderTest(WebEntryPoint w, string Evn){
            IDPreparedStatement SQLstatement = new IDPreparedStatement(true);
            IDCachedRowSet rs;
            string SQLstr = "";
            // Serves the replay window, and writes nothing when testing is off. CP events build
            // the control bar, TS events show a comparison, and anything else draws the two-frame
            // replay page.
            if (!TestEnabled)
	        {
                return; // debug off for this user
	        }
    	    
	        // CP events put the run mode at index 2 and the session id from index 3, optionally
	        // followed by '-' and the test source id. For example, CPS12-7 runs mode S for session
	        // 12 against source 7. Without '-', the source id is read from SessTestSrc.
	        if (Evn.Length > 2 && Evn.Substring(0,2).Equals("CP"))
	        {
		        // A helper engine loads the source session without sub-items and generates the
		        // replay steps. This engine records the new run and sets TestRunning and
		        // SessionTestSrcID, which EndSession and UpdateFlags read.
		        DTTEngine appo = new DTTEngine();
		        
    		    int TestID;
	            appo.Init(DTTMSG_NONE, DTTMSG_NONE, false, false, HelpGeneration, w);
		        appo.HelpGenerationActive = HelpGenerationActive;
		        w.OpenConnection(DB);
		        appo.InitDB(DB, DBClass);
		        appo.AddRequest(w);
		        
    	        
	            if (Evn.IndexOf("-") != -1)
	            {
		            SessionID = new IDVariant(Evn.Substring(3, Evn.IndexOf("-")-3)).intValue();
		            TestID = new IDVariant(Evn.Substring(Evn.IndexOf("-") + 1)).intValue();
	            } else {
	        	    SessionID = new IDVariant(Evn.Substring(3)).intValue();
		            SQLstatement.SetCommand("select SessTestSrc from DTTSessions where SessID = " + SessionID);
		            rs = DB.ExecuteIDPS(SQLstatement,true);
                    if (!rs.EOF()) rs.MoveFirst();
                    TestID = rs.Get(1).intValue();
		        }
    		    
		        SQLstatement.SetCommand("select SessNext from DTTSessions where SessID = " + SessionID);
		        rs = DB.ExecuteIDPS(SQLstatement,true);
                if (!rs.EOF()) rs.MoveFirst();
                // The next session in the chain, if set, is passed to the helper.
                if (rs.Get(1).Type != 0)
                 appo.NextSessionID = rs.Get(1).intValue();
    		    
		        appo.RunMode = Evn.Substring(2, 1).ToUpper();
    		    
		        if (appo.LoadFromDB(TestID,false))
		        {
			        TestRunning = true;
			        if (Name.Equals(""))
			        {
				        if (appo.Name.Equals(""))
				            Name = "[Empty]";
					else
				            Name = appo.Name;
			        }
			        SessionTestSrcID = TestID;
			        w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
			        w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
			        w.WriteStr("<script language=\"javascript\" src=\"dttest.js\"></script>");
			        w.WriteStr("<script language=\"javascript\" type=\"text/javascript\">\r\n");
    		        
			        w.WriteStr("var AttReq = 0;\r\n");
		            w.WriteStr( "var RunMode = \"" + appo.RunMode + "\";\r\n");
			        w.WriteStr("var delay = 0;\r\n");
			        w.WriteStr( "function InitCP()\r\n");
			        w.WriteStr( "{\r\n");
    			    
    			    SQLstr="select ";
    			    SQLstr+="  B.SuiteProcName as ProcName, ";
    			    SQLstr+="  B.SuiteProcGUID as ProcGUID ";
    			    SQLstr+="from ";
    			    SQLstr+="  DTTSessions A, ";
    			    SQLstr+="  DTTTestSuite B ";
    			    SQLstr+="where A.SessSuite = B.SuiteID ";
    			    SQLstr+="and A.SessID = "+SessionID;
			    
			    SQLstatement.SetCommand(SQLstr);
			    rs =DB.ExecuteIDPS(SQLstatement,true);
			    if (!rs.EOF()) rs.MoveFirst();
			    // When the session's suite names a prerequisite procedure by name or GUID, the
			    // script blanks the application frame, alerts, and stops in step mode; otherwise
			    // it loads the application.
			    if (rs.Get(1).Type != 0 || rs.Get(2).Type != 0) {
				    w.WriteStr( " window.parent.frames('Application').document.write('');\r\n");
				    w.WriteStr( " alert('Prima di eseguire questa suite &egrave; necessario\neseguire la procedura "+(rs.Get(1).Type == 0 ? "" : rs.Get(1).stringValue())+(rs.Get(2).Type == 0 ? "" : "\n(GUID:"+rs.Get(2).stringValue()+")")+"');\r\n");
				    w.WriteStr( " RunMode = 'S';\r\n");
				    w.WriteStr( " AttReq = -1;\r\n");
			    } else {
    			        w.WriteStr( " window.parent.frames('Application').location.assign('" + w.UrlFor(Glb.ITEM_APP,"") + "');\r\n");
			    	}
			        w.WriteStr( "}\r\n\r\n");
    		        
		            int TotReq = 0;
			        w.WriteStr( "function NextRequest()\r\n");
			        w.WriteStr( "{\r\n");
			        w.WriteStr( " if (RunMode == 'P') ShowStatus('Tempo Reale');\r\n");
		            w.WriteStr( " else if (RunMode == 'S') ShowStatus('Passo Passo');\r\n");
			        w.WriteStr( " else if (RunMode == 'F') ShowStatus('Accellerato');\r\n");
			        w.WriteStr( " else ShowStatus('');\r\n");
			        // The helper writes one switch case per replayable request into NextRequest
			        // and returns the count, which becomes TotReq.
			        TotReq = appo.RenderTestCode(w);
			        w.WriteStr( "}\r\n\r\n");
			        w.WriteStr("var TotReq = " + TotReq + ";\r\n");
			        w.WriteStr("</script>");
			        w.WriteStr("<body class=cpbody onload=\"InitCP();\">");
			        w.WriteStr("<table class=cpmain><tr><td class=cptd width=300px>");
			        w.WriteStr("<span id=\"stepname\" class=cpspan>Init Test Engine (Sessione " + appo.Name + ")...&nbsp;&nbsp;</span></td>");
			        w.WriteStr("<td class=cptd width=150px><span id=\"status\" class=cpspan></span></td>");
			        w.WriteStr("<td class=cptd width=220px><span class=cpspan><a id=\"stop\" href=\"javascript:HandleCommand('STOP')\"><img title=\"Ferma\" src=\"dttimg/cpstop.gif\"></a></span>");
			        w.WriteStr("<span class=cpspan><a id=\"pause\" href=\"javascript:HandleCommand('PAUSE');\"><img title=\"Pausa\" src=\"dttimg/cppause.gif\"></a></span>");
			        w.WriteStr("<span class=cpspan><a id=\"step\" href=\"javascript:HandleCommand('STEP')\"><img title=\"Esegue un passo e pausa\" src=\"dttimg/cpstep.gif\"></a></span>");
			        w.WriteStr("<span class=cpspan><a id=\"play\" href=\"javascript:HandleCommand('PLAY')\"><img title=\"Avanti (tempo reale)\" src=\"dttimg/cpplay.gif\"></a></span>");
			        w.WriteStr("<span class=cpspan><a id=\"ffwd\" href=\"javascript:HandleCommand('FFWD')\"><img title=\"Accellerato\" src=\"dttimg/cpffwd.gif\"></a></span>");
			        w.WriteStr("</td><td>&nbsp;</td></tr><table>");
			        w.WriteStr("</body></html>");
		        }
		        else
		        {
			        w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
			        w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
			        w.WriteStr("<body>");
			        w.WriteStr("<b>Session " + TestID + " not found.</b><br>");
			        w.WriteStr("</body></html>");
		        }
		        appo.EndRequest();
		        appo = null;
    		    return;
    		    
    	        }
                
		        if (Evn.Length > 2 && Evn.Substring(0,2).Equals("TS"))
		        {
			        // TS<ref>-<check>, so TS12-15 compares session 15 against reference session
			        // 12.
			        int RefSessID = new IDVariant(Evn.Substring(2,Evn.IndexOf("-") - 2)).intValue();
			        int CheckSessID = new IDVariant(Evn.Substring(Evn.IndexOf("-") + 1)).intValue();
			        CheckDiff(w, RefSessID, CheckSessID);
			        return;
		        }

	        if (Evn.IndexOf("-R") != -1)
	        {
		        // A -R suffix resets an active session: the ASP.NET session is abandoned, and the
		        // page reloads the same event after one second. On that reload SessionID is 0, so
		        // the suffix is stripped.
		        if (SessionID != 0)
		        {	
			        SessionID = 0;
			        System.Web.HttpContext.Current.Session.Abandon();
			        w.WriteStr("<html>");
			        w.WriteStr("<head>");
			        w.WriteStr("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
		            w.WriteStr("<meta http-equiv=\"refresh\" content=\"1;url="+w.UrlFor(Glb.ITEM_TEST,Evn)+"\">");
			        w.WriteStr("</head>");
			        w.WriteStr("</html>");
			        return;	
		        } else {
		            Evn = Evn.Substring(0, Evn.Length-2);
		        }
	        }
    	    
	        // Clean
	        if (Evn.IndexOf("\"") != -1) {
		        // Cuts the event at its first double or single quote before the event goes into a
		        // URL.
		        Evn = Evn.Substring(0,Evn.IndexOf("\""));
	        }
	        if (Evn.IndexOf("'") != -1) {
		        Evn = Evn.Substring(0,Evn.IndexOf("'"));
	        }
    	    
	        w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
	        w.WriteStr("<title>Replay Window</title>");
	        w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
	        w.WriteStr("<frameset rows=\"32, *\">");
		    w.WriteStr("<frame noresize scrolling=no frameborder=0 name=\"Control\" src=\""+w.UrlFor(Glb.ITEM_TEST,"CP"+Evn)+"\">");
		    w.WriteStr("<frame noresize frameborder=0 name=\"Application\" src=\"\">");
	        w.WriteStr("</frameset></html>");
	    }

        public virtual int RenderTestCode(WebEntryPoint w) {
            DTTRequest req;
            int Ret = 0;
            string Buffer = "";
		    // Writes the body of NextRequest: a switch on AttReq, where case 0 loads the
		    // application and case n replays the n-th request that produced test code. Returns the
		    // number of cases.
		    w.WriteStr(" if (AttReq == -999) return;\r\n");
            w.WriteStr(" document.getElementById('stepname').innerHTML = 'Session "+Name+" - Step ' + (AttReq+1) + ' of ' + TotReq;\r\n"); 
            w.WriteStr(" if (RunMode=='S')\r\n");
            w.WriteStr(" {\r\n");
			w.WriteStr("  defaultStatus = \"Stopped\";\r\n");
			w.WriteStr("  return;\r\n");
			w.WriteStr(" }\r\n\r\n");
			w.WriteStr(" delay=0;\r\n");
			w.WriteStr(" AttReq++;\r\n");
			w.WriteStr(" switch (AttReq) {\r\n");
			w.WriteStr("   case 0:\r\n");
			w.WriteStr("    window.parent.frames('Application').location.assign('" + w.UrlFor(Glb.ITEM_APP,"") + "');\r\n");
			w.WriteStr("   break;\r\n\r\n");
            IEnumerator m = Requests.GetEnumerator();
            while (m.MoveNext()) {
                req = (DTTRequest)m.Current;
                Buffer = req.RenderTestCode(this, w);
				if (Buffer.Length > 0)
				{
                    Ret++;
					w.WriteStr("   case " + Ret + ":\r\n");
					w.WriteStr(Buffer);
                    DTTRequest pReq = null;
                    // Relies on ids running 1, 2, ... in list order, so index req.ID is the
                    // request after req. RenderTestCode is called here only to find the next
                    // request that yields code.
                    for (int pReqIdx = req.ID; pReqIdx < Requests.Count; pReqIdx++)
                    {
                        Buffer = ((DTTRequest)Requests[pReqIdx]).RenderTestCode(this, w);
                        if (Buffer.Length > 0) {
                            pReq = (DTTRequest)Requests[pReqIdx];
                            break;
                        }
                    }
					if (pReq != null)
					{
						// The delay is the gap between this request's end and the next replayable
						// request's start. For example, a start at 0, a 300 ms run and the next
						// start at 1000 give a delay of 700.
						int QueryDelay = (int)((pReq.StartTime.Ticks - req.StartTime.Ticks)/10000 - req.ElapsedTime);
						if (QueryDelay > 0)
						{
							w.WriteStr("    delay = " + QueryDelay + ";\r\n");
						}
					}

					w.WriteStr("   break;\r\n\r\n");
                }
            }
            w.WriteStr(" }\r\n");
            return Ret;
        }

        public virtual void RenderHelp(WebEntryPoint w, string Evn) {
            // Serves the help player, only when HelpEnabled. CP events build the control bar,
            // 'Req' shows the current page or ends the session, and anything else draws the
            // two-frame page.
            if (!HelpEnabled) {
                return; // help off for this user
            }
            if (Evn.Length >= 2 && Evn.Substring(0, 2).Equals("CP")) {
                DTTItem it;
                int i;
                int si = 0;
                // CP<mode><session>[U<user>]. For example, CPP12U5 is mode P, session 12, user 5.
                if (Evn.Length > 2) {
                    if (Evn.IndexOf("U") != -1) {
                        si = new IDVariant(Evn.Substring(3, Evn.IndexOf("U") - 3)).intValue();
                    } else {
                        si = new IDVariant(Evn.Substring(3)).intValue();
                    }
                }
                // A new or different session is loaded from its rows and must carry help items on
                // its second request. The page index then restarts at 1, and the counters reset.
                if (SessionID == 0 || (si != SessionID && si != 0)) {
                    SessionID = si;
                    int ui = -1;
                    if (Evn.IndexOf("U") != -1) {
                        ui = new IDVariant(Evn.Substring(Evn.IndexOf("U")+1)).intValue();
                    }
                    
                    // Load session //
                    MainFrm = w;
                    if (!LoadFromDB(SessionID, false)) {
                        w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                        w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
                        w.WriteStr("<body>");
                        w.WriteStr("<b>Sessione " + SessionID + " non trovata.</b><br>");
                        w.WriteStr("</body></html>");
                        return;
                    }
                    DTTRequest req;
                    req = (DTTRequest)Requests[1];
                    if (req.HelpItem == null || req.HelpVerItem == null) {
                        w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                        w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
                        w.WriteStr("<body>");
                        w.WriteStr("<b>La sessione " + SessionID + " non contiene i dati di e-Learning.</b><br>");
                        w.WriteStr("</body></html>");
                        return;
                    }
                    if (ui != -1) UserID = ui;
                    HelpReqIdx = 1;
                    Enabled = false;
                    Level = LEV_STATEM;
                    MsgLevel = DTTMSG_INFO;
                    HelpTotItems = 0;
                    HelpErrors = 0;
                }
                if (Evn.Length >= 4) {
                    // Switching run mode restarts at page 1. A RunMode posted by the form
                    // overrides the one in the event.
                    if (!RunMode.Equals(Evn.Substring(2,1))) HelpReqIdx = 1;
                    RunMode = Evn.Substring(2, 1);
                }
                if (w.GetParameter("RunMode") != null) {
                    RunMode = w.GetParameter("RunMode");
                }
                string CurrentReq = "req";
                if (w.GetParameter("CurrentReq") != null) {
                    CurrentReq = w.GetParameter("CurrentReq");
                }
                int curX = 0, curY = 0;
                if (w.GetParameter("curX") != null) {
                    curX = new IDVariant(w.GetParameter("curX")).intValue();
                }
                if (w.GetParameter("curY") != null) {
                    curY = new IDVariant(w.GetParameter("curY")).intValue();
                }
                if (w.GetParameter("HelpErrors") != null) {
                    HelpErrors = new IDVariant(w.GetParameter("HelpErrors")).intValue();
                }
                bool m_CHGD = false;
                // With reqCHGD 1, the posted popup settings are copied back into the current
                // page's request, and into the next request's test steps, matched by their 1-based
                // order. As in EndRequest, the steps of a page are recorded in the request after
                // it.
                if (new IDVariant(w.GetParameter("reqCHGD")).intValue() == 1) {
                    m_CHGD = true;
                    DTTRequest req;
                    req = (DTTRequest)Requests[HelpReqIdx - 1];

                    req.HelpHide = (w.GetParameter("HideReq") != null);
                    req.HelpItem.x = new IDVariant(w.GetParameter("reqX")).intValue();
                    req.HelpItem.y = new IDVariant(w.GetParameter("reqY")).intValue();
                    req.HelpItem.w = new IDVariant(w.GetParameter("reqW")).intValue();
                    req.HelpItem.h = new IDVariant(w.GetParameter("reqH")).intValue();
                    req.HelpItem.Text = new IDVariant(w.GetParameter("reqTXT")).stringValue();
                    req.HelpItem.Delay = new IDVariant(w.GetParameter("reqDELAY")).dblValue();

                    req.HelpVerItem.x = new IDVariant(w.GetParameter("reqVX")).intValue();
                    req.HelpVerItem.y = new IDVariant(w.GetParameter("reqVY")).intValue();
                    req.HelpVerItem.w = new IDVariant(w.GetParameter("reqVW")).intValue();
                    req.HelpVerItem.h = new IDVariant(w.GetParameter("reqVH")).intValue();
                    req.HelpVerItem.Text = new IDVariant(w.GetParameter("reqVTXT")).stringValue();
                    req.HelpVerItem.Delay = new IDVariant(w.GetParameter("reqVDELAY")).dblValue();
                    
                    i = 1;
                    IEnumerator en = ((DTTRequest)Requests[HelpReqIdx]).Items.GetEnumerator();
                    while (en.MoveNext()) {
                        it = (DTTItem)en.Current;
                        if (it.ItemType == IT_TEST && it.ObjType != TST_TERM) {
                            if (w.GetParameter("itX" + i) != null) {
                                it.HelpItem.x = new IDVariant(w.GetParameter("itX" + i)).intValue();
                                it.HelpItem.y = new IDVariant(w.GetParameter("itY" + i)).intValue();
                                it.HelpItem.w = new IDVariant(w.GetParameter("itW" + i)).intValue();
                                it.HelpItem.h = new IDVariant(w.GetParameter("itH" + i)).intValue();
                                it.HelpItem.Text = new IDVariant(w.GetParameter("itTXT" + i)).stringValue();
                                it.HelpItem.Delay = new IDVariant(w.GetParameter("itDELAY" + i)).dblValue();
                                it.HelpItem.Hide = new IDVariant(w.GetParameter("itHIDE" + i)).booleanValue();
                            }
                            i++;
                        }
                    }
                    
                }
                if (w.GetParameter("ReqID") != null) {
                    int ReqID = new IDVariant(w.GetParameter("ReqID")).intValue();
                    // A posted page number is raised to at least 1 and ignored beyond the list.
                    // Edits are first saved to the session's blob. In modes P and V, hidden pages
                    // are skipped forward.
                    if (ReqID <= Requests.Count) {
                        if (ReqID < 1) ReqID = 1;
                        if (m_CHGD) {
                            MainFrm = w;
                            TakeSnapshot(true, false);
                            MainFrm = null;
                        }
                        HelpReqIdx = ReqID;
                        if (RunMode.Equals("P") || RunMode.Equals("V")) {
                            HelpReqIdx = ReqID;
                            while (HelpReqIdx < Requests.Count) {
                                // For example, with pages 3 and 4 hidden, ReqID 3 moves on to page
                                // 5 when that is below the request count.
                                if (!((DTTRequest)Requests[HelpReqIdx-1]).HelpHide) break;
                                HelpReqIdx++;
                            }
                        } 
                    }
                }
                w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
                w.WriteStr("<script language=\"javascript\" src=\"dtthelp.js\"></script>\r\n");
                w.WriteStr("<script language=\"javascript\" type=\"text/javascript\">\r\n");
                w.WriteStr("function PlayItem()\r\n");
                w.WriteStr("{\r\n");
                w.WriteStr(" switch(ItemIdx)\r\n");
                w.WriteStr(" {\r\n");
                string Buffer;
                i = 1;
                bool flIsHidden = false;
                // PlayItem gets one case per step of the next request, numbered from 1, skipping
                // hidden steps except in mode E. MissingClick is true when no played step is other
                // than a field change, including when there are none.
                if (HelpReqIdx < Requests.Count) {
                    IEnumerator en = ((DTTRequest)Requests[HelpReqIdx]).Items.GetEnumerator();
                    while (en.MoveNext()) {
                        it = (DTTItem)en.Current;
                        if (it.ItemType == IT_TEST && it.ObjType != TST_TERM) {
                            
                            if (RunMode == "E" || (!it.HelpItem.Hide)) {
                                if (it.ObjType != TST_FLDCHG)
                                    flIsHidden = true;
                                HelpTotItems++;
                                w.WriteStr("  case " + i + ":\r\n");
                                Buffer = it.RenderTestCode(this, w);
                                w.WriteStr(Buffer);
                                w.WriteStr("  break;\r\n\r\n");
                                i++;
                            }
                        }
                    }
                }
                w.WriteStr(" }\r\n");
                w.WriteStr("}\r\n\r\n");
                
                w.WriteStr("var MaxHelpItems = "+(i-1)+";");
                w.WriteStr("var MissingClick = "+(flIsHidden?"false":"true")+";");

                w.WriteStr("</script>");
                w.WriteStr("<body class=cpbody onload=\"InitCP('"+w.UrlFor(Glb.ITEM_HELP,"Req")+"');\">");
                w.WriteStr("<form name=\"cpform\" action=\""+w.UrlFor(Glb.ITEM_HELP,"CP")+"\" method=\"POST\">");
                w.WriteStr(" <input type=hidden name=\"RunMode\" value=\"" + Glb.HTMLEncode(RunMode) + "\">");
                w.WriteStr(" <input type=hidden name=\"CurrentReq\" value=\"" + Glb.HTMLEncode(CurrentReq) + "\">");
                w.WriteStr(" <input type=hidden name=\"HelpErrors\" value=\"" + HelpErrors + "\">");
                w.WriteStr(" <input type=hidden name=\"curX\" value=\"" + curX + "\">");
                w.WriteStr(" <input type=hidden name=\"curY\" value=\"" + curY + "\">");
                w.WriteStr(" <input type=hidden name=\"reqCHGD\" value=\"0\">");
                // These hidden inputs echo the current page's popup settings, so the script can
                // post them back as reqCHGD edits.
                w.WriteStr(" <input type=hidden name=\"reqTXT\" value=\"" + Glb.HTMLEncode(((DTTRequest)Requests[HelpReqIdx-1]).HelpItem.Text) + "\">");
                w.WriteStr(" <input type=hidden name=\"reqDELAY\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpItem.Delay + "\">");
                w.WriteStr(" <input type=hidden name=\"reqX\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpItem.x + "\">");
                w.WriteStr(" <input type=hidden name=\"reqY\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpItem.y + "\">");
                w.WriteStr(" <input type=hidden name=\"reqW\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpItem.w + "\">");
                w.WriteStr(" <input type=hidden name=\"reqH\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpItem.h + "\">");
                w.WriteStr(" <input type=hidden name=\"reqVTXT\" value=\"" + Glb.HTMLEncode(((DTTRequest)Requests[HelpReqIdx-1]).HelpVerItem.Text) + "\">");
                w.WriteStr(" <input type=hidden name=\"reqVDELAY\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpVerItem.Delay + "\">");
                w.WriteStr(" <input type=hidden name=\"reqVX\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpVerItem.x + "\">");
                w.WriteStr(" <input type=hidden name=\"reqVY\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpVerItem.y + "\">");
                w.WriteStr(" <input type=hidden name=\"reqVW\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpVerItem.w + "\">");
                w.WriteStr(" <input type=hidden name=\"reqVH\" value=\"" + ((DTTRequest)Requests[HelpReqIdx-1]).HelpVerItem.h + "\">");
                if (HelpReqIdx < Requests.Count) {
                    i = 1;
                    IEnumerator en = ((DTTRequest)Requests[HelpReqIdx]).Items.GetEnumerator();
                    while (en.MoveNext()) {
                        it = (DTTItem)en.Current;
                        if (it.ItemType == IT_TEST && it.ObjType != TST_TERM) {
                            
                            if (RunMode == "E" || (!it.HelpItem.Hide)) {
                                // itGUID uses the same Guid-dash-value form as GetDTTID.
                                w.WriteStr(" <input type=hidden name=\"itGUID" + i + "\" value=\"" + it.ObjGuid + (!it.ObjValue.stringValue().Equals("") ? "-" + Glb.HTMLEncode(it.ObjValue.stringValue()) : "") + "\">");
                                w.WriteStr(" <input type=hidden name=\"itTXT" + i + "\" value=\"" + Glb.HTMLEncode(it.HelpItem.Text) + "\">");
                                w.WriteStr(" <input type=hidden name=\"itDELAY" + i + "\" value=\"" + it.HelpItem.Delay + "\">");
                                w.WriteStr(" <input type=hidden name=\"itX" + i + "\" value=\"" + it.HelpItem.x + "\">");
                                w.WriteStr(" <input type=hidden name=\"itY" + i + "\" value=\"" + it.HelpItem.y + "\">");
                                w.WriteStr(" <input type=hidden name=\"itW" + i + "\" value=\"" + it.HelpItem.w + "\">");
                                w.WriteStr(" <input type=hidden name=\"itH" + i + "\" value=\"" + it.HelpItem.h + "\">");
                                w.WriteStr(" <input type=hidden name=\"itHIDE" + i + "\" value=\"" + (it.HelpItem.Hide ? "-1" : "0") + "\">");
                                i++;
                            }
                        }
                    }
                }
                w.WriteStr("<table class=cpmain><tr><td class=cptd width=300px>");
                if (RunMode.Equals("V")) {
                    w.WriteStr("<input id=\"reqID\" type=hidden name=\"ReqID\" value='" + HelpReqIdx + "' style=\"width:50\">");
                    // Pages run from 1 to Count-1, matching the HelpReqIdx < Requests.Count check
                    // of the Req event.
                    w.WriteStr("<span class=cpspan>Pagina " + HelpReqIdx + " di " + (Requests.Count-1) + ": &nbsp;" + Name + "</span></td>");
                } else {
                    w.WriteStr("<span class=cpspan>Pagina &nbsp;</span>");
                    w.WriteStr("<input id=\"reqID\" class=HelpInputDiv type=input name=\"ReqID\" value='" + HelpReqIdx + "' style=\"width:50\">");
                    w.WriteStr("<span class=cpspan>di " + (Requests.Count - 1) + ": &nbsp;" + Name + "</span></td>");
                }
                w.WriteStr("<td class=cptd width=150px><span id=\"status\" class=cpspan></span></td>");
                if (!RunMode.Equals("V")) {
                    if (RunMode.Equals("E")) {
                        w.WriteStr("<td class=cptd width=100px>");
                        w.WriteStr("<input id=\"hidereq\" type=checkbox name=\"HideReq\"" + (((DTTRequest)Requests[HelpReqIdx-1]).HelpHide ? " checked" : "") + ">");
                        w.WriteStr("<span id=\"hidereqlab\" class=cpspan> Hide</span></td>");
                    }
                    w.WriteStr("<td class=cptd width=400px><span class=cpspan><a id=\"prevreq\" href=\"javascript:HandleCommand('PREVREQ',true)\"><img title=\"Pagina precedente\" src=\"dttimg/cphprev.gif\"></a></span>");
                    w.WriteStr("<span class=cpspan><a id=\"nextreq\" href=\"javascript:HandleCommand('NEXTREQ',true)\"><img title=\"Pagina successiva\" src=\"dttimg/cphnext.gif\"></a></span>");
                    w.WriteStr("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                    w.WriteStr("<span class=cpspan><a id=\"previt\" href=\"javascript:HandleCommand('PREVIT',true)\"><img title=\"Step precedente\" src=\"dttimg/cphprevit.gif\"></a></span>");
                    if (RunMode.Equals("P")) {
                        w.WriteStr("<span class=cpspan><a id=\"stopit\" href=\"javascript:HandleCommand('STOPIT',true);\"><img title=\"Pausa\" src=\"dttimg/cphstopit.gif\"></a></span>");
                    }
                    w.WriteStr("<span class=cpspan><a id=\"nextit\" href=\"javascript:HandleCommand('NEXTIT',true);\"><img title=\"Step successivo\" src=\"dttimg/cphnextit.gif\"></a></span>");
                    if (RunMode.Equals("E")) {
                        w.WriteStr("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                        w.WriteStr("<span class=cpspan><a id=\"reqVreq\" href=\"javascript:HandleCommand('REQVREQ',true)\"><img title=\"Scambia tra richiesta e richiesta di verifica\" src=\"dttimg/cphreqvreq.gif\"></a></span>");
                        w.WriteStr("<span class=cpspan><a id=\"posit\" style=\"display:none\" href=\"javascript:HandleCommand('POSIT',true)\"><img title=\"Posiziona il popup dell'item vicino all'oggetto da cui dipende lo step\" src=\"dttimg/cphposit.gif\"></a></span>");
                    }
                    w.WriteStr("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                    w.WriteStr("<span class=cpspan><a id=\"undoreq\" style=\"display:none\" href=\"javascript:HandleCommand('UNDO',true)\"><img title=\"Annulla le modifiche\" src=\"dttimg/cphundo.gif\"></a></span>");
                    w.WriteStr("</td>");

                }
                w.WriteStr("<td>&nbsp;</td></tr></table>");
                w.WriteStr("</form></body></html>");
                return;
            }

            if (Evn.Equals("Req")) {
                // Shows the stored HTML of the current page while pages remain. Past the last page
                // it calls AfterHelpSession with the error percentage and then closes, offers
                // verification (retURL 'V') or moves to the returned URL. For example, 3 errors
                // over 12 items give 25.
                if (HelpReqIdx < Requests.Count) {

                    w.WriteStr(((DTTRequest)Requests[HelpReqIdx - 1]).HelpHTML);
                } else {
                    IDVariant retURL = new IDVariant(""); //String
                    w.AfterHelpSession(new IDVariant((long)SessionID),new IDVariant(RunMode),new IDVariant(HelpErrors*100/HelpTotItems),new IDVariant(UserID),retURL);
                    w.WriteStr("<html>");
                    w.WriteStr("<head>");
                    w.WriteStr("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                    w.WriteStr("<script language=\"javascript\" type=\"text/javascript\">");
                    if (retURL.stringValue().Equals("V")) {
                        w.WriteStr("if confirm('La sessione &egrave; terminata.\nDesideri verificare la sessione appena provata?')\r\n");
                        w.WriteStr("  top.location.search = '" + w.UrlFor(Glb.ITEM_HELP, "V" + SessionID + "U" + UserID) + "';\r\n");
                        w.WriteStr("else\r\n");
                        w.WriteStr("  top.close();");
                    } else if (retURL.stringValue().Equals("")) {
                        w.WriteStr("alert('La sessione \\350 terminata. Ora il browser verr\\340 chiuso');");
                        w.WriteStr("top.close();");
                    } else {
                        w.WriteStr("top.location.assign('"+retURL.stringValue()+"');");
                    }
                    w.WriteStr("</script>");
                    w.WriteStr("</head>");
                    w.WriteStr("</html>");
                    HelpReqIdx = 1;
                }
                return;
            }
            
            // A -R suffix sets SessionID to 0, so the next CP event reloads the session.
            if (Evn.IndexOf("-R") != -1) {
                SessionID = 0;
                Evn = Evn.Substring(0, Evn.Length-2);
            }
            
            // Clean
            if (Evn.IndexOf("\"") != -1) {
                Evn = Evn.Substring(0, Evn.IndexOf("\""));
            }
            if (Evn.IndexOf("'") != -1) {
                Evn = Evn.Substring(0, Evn.IndexOf("'"));
            }

            w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            w.WriteStr("<title>Help Window</title>");
            w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
            w.WriteStr("<frameset rows=\"32, *\">");
            w.WriteStr("<frame noresize scrolling=no frameborder=0 name=\"Control\" src=\"" + w.UrlFor(Glb.ITEM_HELP, "CP" + Evn) + "\">");
            w.WriteStr("<frame noresize frameborder=0 name=\"Application\" src=\"\">");
            w.WriteStr("</frameset></html>");
        }

        public virtual void CheckDiff(WebEntryPoint w, int RefSessID, int CheckSessID) {
            // RefDTTObj loads CheckSessID while this engine loads RefSessID. ComputeDiff then
            // marks differences, and the debug window is drawn in comparison mode.
            MainFrm = w;
            RefDTTObj = new DTTEngine();
            RefDTTObj.Init(DTTEngine.LEV_NONE, DTTEngine.LEV_NONE, false, false, false, w);
            RefDTTObj.InitDB(DB, DBClass);
            RefDTTObj.AddRequest(w);
            bool CheckSessOk = RefDTTObj.LoadFromDB(CheckSessID);
            RefDTTObj.EndRequest();
            bool RefSessOk = LoadFromDB(RefSessID);
            if (!RefSessOk || !CheckSessOk) {
                RefDTTObj = null;
                w.WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
                w.WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
                w.WriteStr("<body>");
                if (!CheckSessOk) {
                    w.WriteStr("<b>Session " + CheckSessID + " not found.</b><br>");
                }
                if (!RefSessOk) {
                    w.WriteStr("<b>Session " + RefSessID + " not found.</b><br>");
                }
                w.WriteStr("</body></html>");
                MainFrm = null;
                return;
            }
            ComputeDiff(RefDTTObj, this);
            SnapshotLoaded = true; // as OpenDebugWindow: the loaded sessions are shown by the debug window
            Render(w, "");
            MainFrm = null;
        }

        public virtual void ComputeDiff(DTTEngine RefSess, DTTEngine CheckSess) {
            DTTRequest RefReq;
            DTTRequest CheckReq;
            IEnumerator it = CheckSess.Requests.GetEnumerator();
            // Pairs requests by id: each request of CheckSess is compared with the RefSess request
            // that has the same id, and extra requests on either side stay unmarked.
            while (it.MoveNext()) {
                CheckReq = (DTTRequest)it.Current;
                RefReq = RefSess.GetRequest(CheckReq.ID+"");
                if (RefReq != null)
                    CheckReq.CheckDiff(RefReq);
            }
        }

        public virtual void DumpGUIDsToFile(int SessID, string FileName) {
	        // Loads the session into a separate engine and writes each request's Guids to the file
	        // after a leading blank line. Nothing is written if loading fails, and write errors
	        // are logged.
	        DTTEngine CheckSess = new DTTEngine();
            CheckSess.Init(DTTEngine.LEV_NONE, DTTEngine.LEV_NONE, false, false, false, MainFrm);
            CheckSess.InitDB(DB, DBClass);
            CheckSess.AddRequest(MainFrm);
            bool CheckSessOk = CheckSess.LoadFromDB(SessID);
            CheckSess.EndRequest();
            if (CheckSessOk) {
                try {
                    DTTRequest req;
                    StreamWriter wr = new StreamWriter(FileName);
                    wr.Write("\r\n");
                    IEnumerator it = CheckSess.Requests.GetEnumerator();
                    while (it.MoveNext()) {
                        req = (DTTRequest)it.Current;
                        req.DumpGUIDsToFile(wr);
                    }
                    wr.Close();
                } catch (Exception e) {
                    Console.Error.WriteLine("[DTTEngine.DumpGUIDsToFile] Exception: " + e.Message + "\n" + e.StackTrace);
                    Console.Error.Flush();
                }
            }
	    }

		// Salva il contenuto html generato
        public virtual void SetHelpSrc(string HTML)
		{
		    // Stores the rendered page HTML on the open request; RenderHelp's Req event shows it
		    // later.
		    if (AttRequest != null)
		    {
			    AttRequest.HelpHTML = HTML;
		    }
		}

        internal virtual void ProcCommand(string cmd, WebEntryPoint w) {
            // cmd is a 3-letter action, VIS or COL, followed by a 36-character Guid. A missing
            // Procs entry is created with both flags on before the toggle. The settings are then
            // written to dtt.ini, and every kept request applies the same command.
            string action = cmd.Substring(0,3);
            string procGUID = cmd.Substring(3, 36);
            
            DTTItem proc = (DTTItem)(Procs[procGUID]);
            if (proc == null) {
                proc = new DTTItem();
                proc.Collect = true;
                proc.Visible = true;
                proc.ObjGuid = procGUID;
                Procs[procGUID] = proc;
            }
            if (action.Equals("VIS")) proc.Visible = !proc.Visible;
            if (action.Equals("COL")) proc.Collect = !proc.Collect;

            SaveProcs(w);

            IEnumerator it = Requests.GetEnumerator();
            while (it.MoveNext()) {
                DTTRequest req = (DTTRequest)it.Current;
                req.ProcCommand(cmd, Procs);
            }
        }

        internal virtual void SaveProcs(WebEntryPoint w) {
            try {
                // Rewrites dtt.ini in the application folder with one line per procedure: the
                // Guid, ':', then Y or N for Collect and Visible. For example, <guid>:YN collects
                // but hides.
                StreamWriter fw = new StreamWriter(w.RealPath + "/dtt.ini");
                IEnumerator it = Procs.Values.GetEnumerator();
                while (it.MoveNext()) {
                    DTTItem p = (DTTItem)it.Current;
                    fw.WriteLine(p.ObjGuid + ":" + (p.Collect ? "Y" : "N") + (p.Visible ? "Y" : "N"));
                }
                fw.Close();
            } catch (Exception e) {
                Console.Error.WriteLine("[DTTEngine.SaveProcs] Cannot Save DTT setting in " + w.RealPath + "/dtt.ini, error = " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
            }
        }

        internal virtual void LoadProcs(WebEntryPoint w) {
            // Reads dtt.ini once per engine, and only when the application path is known. Lines of
            // 36 characters or fewer are skipped, and the others are read in the layout SaveProcs
            // writes, with flags at 37 and 38.
            if (!ProcLoaded && w.RealPath.Length > 0)
            {
                ProcLoaded = true;
                try {
                    FileInfo f = new FileInfo(w.RealPath + "/dtt.ini");
                    if (f.Exists) {
                        StreamReader fr = new StreamReader(w.RealPath + "/dtt.ini");
                        string l = fr.ReadLine();
                        while (l != null) {
                            if (l.Length > 36) {
                                DTTItem p = new DTTItem();
                                p.ObjGuid = l.Substring(0, 36);
                                p.Collect = (l[37] == 'Y');
                                p.Visible = (l[38] == 'Y');
                                Procs[p.ObjGuid] = p;
                            }
                            l = fr.ReadLine();
                        }
                        fr.Close();
                    }
                } catch (FileNotFoundException) {
                } catch (Exception e) {
                    Console.Error.WriteLine("[DTTEngine.LoadProcs] Cannot Load DTT setting from " + w.RealPath + "/dtt.ini, error = " + e.Message + "\n" + e.StackTrace);
                    Console.Error.Flush();
                }
            }
        }

        internal virtual void ResetProcs(WebEntryPoint w) {
            // Turns every hidden or non-collected procedure back on and replays the toggle on each
            // request so its view matches. Afterwards Procs is emptied and dtt.ini is rewritten
            // empty.
            IEnumerator it = Procs.Values.GetEnumerator();
            while (it.MoveNext()) {
                DTTItem proc = (DTTItem)it.Current;
                if (!proc.Visible) {
                    proc.Visible = true;
                    IEnumerator it2 = Requests.GetEnumerator();
                    while (it2.MoveNext()) {
                        DTTRequest req = (DTTRequest)it2.Current;
                        req.ProcCommand("VIS" + proc.ObjGuid, Procs);
                    }
                }
                if (!proc.Collect) {
                    proc.Collect = true;
                    IEnumerator it2 = Requests.GetEnumerator();
                    while (it2.MoveNext()) {
                        DTTRequest req = (DTTRequest)it2.Current;
                        req.ProcCommand("COL" + proc.ObjGuid, Procs);
                    }
                }
            }
            Procs.Clear();
            SaveProcs(w);
        }
        internal virtual bool IsEmptyRequest() {
            // True when no request is open or the open one has no items yet.
            return (AttRequest == null || AttRequest.Items.Count == 0);
        }
	}
}
