/*
 * Records local document changes as rows of the ZZ_SYNC table and exchanges them with a partner as
 * small XML packets over HTTP. It plays both sides: the client calls SyncToServer, Query,
 * SyncCollection and GetLock, and the server answers the same packets in SyncToLocal and its Exec
 * helpers. The row with ID=1 and STATUS '.' is the sync pointer: DNA holds the partner's last ID,
 * DOCDOM the domain, TS the cut date and CONTENT the document a full resync resumes from.
 * AddVariation writes one row per changed document, and GetClientVariations or GetServerVariations
 * turn those rows into <do> elements. ProcessAndSave and ProcessVariation apply incoming <do>
 * elements and save them. CheckTables must succeed before any ZZ_SYNC access; counters, error
 * lists and session flags live on the instance for the length of one run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml;

using com.obrivia.ids;


namespace com.obrivia.doc
{
	/// 
	/// Summary description for SyncService.
	/// 
	public partial class SyncService
	{
		/// <summary>
		/// Bit values tested against SessionFlags. FL_SYNCME gates applying incoming variations
		/// through ProcessAndSave on both client and server. FL_SYNCPARTNER gates sending this
		/// side's variations: GetClientVariations on the client and GetServerVariations on the
		/// server.
		/// </summary>
		public const int FL_SYNCME = 0x1;
		public const int FL_SYNCPARTNER = 0x2;
		/// <summary>
		/// In ResyncErrors this flag makes error documents reload before they are resent. In
		/// GetAllDocument it chooses ss_err "1" with property values included, or ss_err "2" with
		/// only the error texts.
		/// </summary>
		public const int FL_RESYNCPARTNER = 0x4;
		/// <summary>
		/// Only enables the "_old" comparison in ProcessVariation for classes registered through
		/// EnableOptimisticLock; GetContent adds "_old" attributes for those classes regardless of
		/// this flag.
		/// </summary>
		public const int FL_USEOPTLOCK = 0x8;
		/// <summary>
		/// ValueToString writes this text for a vNULL value, and ProcessVariation turns any
		/// attribute equal to it back into an empty IDVariant. A genuine property whose text equals
		/// the marker therefore arrives as null.
		/// </summary>
		public const string NULL_Marker = "~~NULL~~"; // Indica un valore nullo quando non sono usati gli attributi originali

		protected WebEntryPoint MainFrm;

		public IDBObject DB;
		public bool TablesAlreadyChecked;
		protected bool ResetSchemaCache;
		public bool IsSynchronizing;

		// Server client info
		public string ServerURL = "";
		/// <summary>
		/// Every client call switches this to IDL.RESPONSE_XML once a reply starts with "&lt;". The
		/// switch persists, so later requests on this instance also send that format in FTR.
		/// </summary>
		public int ResponseFormat;
		/// <summary>
		/// Sent as ID_TIMEOUT only when greater than zero; otherwise the request carries no timeout
		/// entry.
		/// </summary>
		public int ConnectionTimeout;
		public string ClientUsername = "";
		public string ClientPassword = "";
		/// <summary>
		/// DeleteOldVariations returns at once when this is zero or negative. Otherwise it deletes
		/// every non-pointer row whose TS is earlier than IDL.Sub(Now, MaxAge).
		/// </summary>
		public int MaxAge = 30;//0=all
		/// <summary>
		/// Passed to ShellObject.IsServerReachable by CheckSyncServer; zero or less skips the
		/// reachability probe.
		/// </summary>
		public int CheckServer = 5;

		public int TotalDocuments = -1; // -1 = Sconosciuto
		public int ProcessedDocs = -1; // >= 0, Se =-1 non č mai stato chiamato SyncToLocal
		/// <summary>
		/// On the server, GetServerVariations counts this down once per row sent and stops at zero.
		/// It also fetches MaxDocuments+1 rows, so the extra row tells whether more remain.
		/// Example: with 50, the server reads up to 51 rows, sends 50 and sets Completed to false
		/// if the 51st exists.
		/// </summary>
		public int MaxDocuments = 0; // 0 = Any
		/// <summary>
		/// ProcessAndSave increments this for each document saved successfully; UpdateProgressBar
		/// adds it to ProcessedDocs.
		/// </summary>
		public int ActualDocument = 0; // Documento processato [0, MaxDocuments]
		public bool Aborted = false;
		public bool Completed = false;
		/// <summary>
		/// Allocated fresh at the start of each non-native SyncToServer run and filled by
		/// ProcessVariation. GetAllDocsInError treats a null list as "no client run yet" and
		/// reports nothing.
		/// </summary>
		protected ArrayList ServerErrList;
		/// <summary>
		/// Class names kept unique by AddDocToSync. GetAllDocuments walks them in insertion order
		/// and stops early when a batch limit is reached.
		/// </summary>
		protected ArrayList DocToSync = new ArrayList();
		protected ArrayList OptLockList = new ArrayList();
		/// <summary>
		/// On the client these become &lt;rs cls&gt; requests; on the server ProcessVariation adds
		/// the received names, and each one gets a full GetAllDocumentClass download.
		/// SyncToServer's finally block and SyncToLocal both clear the list after use.
		/// </summary>
		protected ArrayList ClassToResync = new ArrayList();
		/// <summary>
		/// When true, the next request asks only for a document count. The client turns it off
		/// after the first reply. On the server it makes GetServerVariations return a COUNT instead
		/// of rows and keeps the pointer from moving.
		/// </summary>
		public bool PreCount = false;
		/// <summary>
		/// While true, AddVariation records nothing and ProcessVariation skips the optimistic-lock
		/// check. SyncToServer sets it around ProcessAndSave, so saves made from downloaded data do
		/// not create new outgoing rows.
		/// </summary>
		public bool DontAddVariations = false;
		protected System.DateTime StartSyncTS;
		protected int SessionFlags;

		public string LastDocument = "";

		/// <summary>
		/// Documents that failed validation or save in the last ProcessAndSave pass. ResyncErrors
		/// resends them, and GetAllDocsInError reports them as client errors.
		/// </summary>
		protected ArrayList ErrList = new ArrayList();
		/// <summary>
		/// Documents whose incoming value was refused because the optimistic-lock "_old" value did
		/// not match the local original.
		/// </summary>
		protected ArrayList ConflictList = new ArrayList();
		/// <summary>
		/// Entries of the form DNA + "§§§" + property index. ResyncErrors matches them by DNA
		/// prefix and parses the index after the separator.
		/// </summary>
		protected ArrayList ConflictPropList = new ArrayList();
		/// <summary>
		/// Maps a document type name to a BitArray with one bit per property. Bit i-1 false means
		/// property i is never sent or applied; a type with no entry has all properties included.
		/// </summary>
		protected IDMap DontSyncMap = new IDMap();
		// gestione della richiesta di cancellare la sincronizzazione
		protected bool iCanAbort = true;

		/// <summary>
		/// Keyed by the upper-cased application GUID through SetRTCDB; ExecSyncRTC upper-cases the
		/// requested "app" before the lookup.
		/// </summary>
		public Hashtable RTCDB = new Hashtable();

		/// <summary>
		/// Raw setting read by the server code paths. NativeSync() additionally requires the UseRD4
		/// parameter and a Caravel shell.
		/// </summary>
		protected bool iNativeSync = true;
		/// <summary>
		/// Filled while native rows are produced: the first comma-separated part of a document DNA
		/// maps to the metadata that was sent. GetAllMD emits one &lt;md&gt; element per entry.
		/// </summary>
		protected Hashtable MDMap = new Hashtable();

		// Tempi sync in millisecondi
		protected int ServerElapsedTime = -1;
		/// <summary>
		/// These three and TotalChanges stay -1 until ClearPartialCounters sets them to zero at the
		/// start of a client run.
		/// </summary>
		protected int NetworkElapsedTime = -1;
		protected int ClientElapsedTime = -1;
		public int TotalChanges = -1;
		
		
		/// <summary>
		/// The constructor turns on every session flag, so a fresh service both sends and applies
		/// variations until a caller clears a flag.
		/// </summary>
		public SyncService(WebEntryPoint w)
		{
			this.MainFrm = w;
			this.ResetSessionFlags();
		}
		
		/// <summary>
		/// All three conditions must hold: the instance setting, the UseRD4 parameter and a
		/// non-null IsInsideCaravel result. In non-native mode SyncToServer does the work itself;
		/// otherwise it throws.
		/// </summary>
		public bool NativeSync()
		{
			return iNativeSync && MainFrm.ParamsObj().UseRD4 && !IDL.IsNull(MainFrm.ShellObject.IsInsideCaravel());
		}

		public void set_NativeSync( bool newVal ) {
			iNativeSync = newVal;
		}


		public IDVariant GetProgress()
		{
			return GetProgress(false);
		}
		
		public IDVariant GetProgress(bool Aborted)
		{
			throw new Exception("Not supported outside the Native Shell");			
		}

		/// <summary>
		/// Abort is offered only when batching is on, that is when MaxDocuments is positive, and
		/// iCanAbort has not been cleared.
		/// </summary>
		public bool CanAbort()
		{
			return ( iCanAbort && MaxDocuments > 0 );
		}

		public void set_CanAbort(bool newVal) {
			iCanAbort = newVal;
		}


		public void SetSyncDB(IDBObject db)
		{
			DB = db;
		}
		
		/// <summary>
		/// IndexOf compares the strings, so a class added twice is kept once.
		/// </summary>
		public void AddDocToSync(string DocClass)
		{
			if (DocToSync.IndexOf(DocClass) == -1)
				this.DocToSync.Add(DocClass);
		}

		public void EnableOptimisticLock(string DocClass)
		{
			if  (OptLockList.IndexOf(DocClass) == -1)
				this.OptLockList.Add(DocClass);
		}

		/// <summary>
		/// 0xFF sets the four defined FL_ bits and four bits no constant uses.
		/// </summary>
		public void ResetSessionFlags()
		{
			this.SessionFlags = 0xFF;
		}

		public bool TestSessionFlag(int flag) 
		{
			return ( this.SessionFlags & flag ) !=0;
		}

		/// <summary>
		/// Example: starting from 0xFF, ResetSessionFlag(FL_SYNCPARTNER) leaves 0xFD, and
		/// TestSessionFlag(FL_SYNCPARTNER) then returns false.
		/// </summary>
		public void ResetSessionFlag(int flag)
		{
			this.SessionFlags = this.SessionFlags & ~flag;
		}

		public void SetSessionFlag(int flag)
		{
			this.SessionFlags = this.SessionFlags | flag;
		}

		/// <summary>
		/// The entry for the type is created lazily with every bit set. PropIdx is 1-based; callers
		/// pass 0 only to create the all-true entry before reading DO_DONTSYNC.
		/// </summary>
		public void DontSync(IDDocument Doc, int PropIdx)
		{
			BitArray bf = (BitArray)DontSyncMap.get_Object(new IDVariant(Doc.TypeName()));
			if (bf == null)
			{
				bf = new BitArray(Doc.GetMD().GetNumProp());
				bf.SetAll(true);
				DontSyncMap.set_Object(new IDVariant(Doc.TypeName()), bf);
			}
			// Example: PropIdx 3 clears bit 2, so property 3 is dropped by GetContent,
			// GetAllDocument and ProcessVariation.
			if (PropIdx > 0)
                bf[PropIdx - 1] = false;
		}

		public void ResyncClass(string DocClass)
		{
			if (ClassToResync.IndexOf(DocClass) == -1)
				this.ClassToResync.Add(DocClass);
		}

		/// <summary>
		/// Returns the pointer row's TS, or an empty IDVariant when the tables are missing, the row
		/// is absent or any exception occurs; errors are swallowed.
		/// </summary>
		public IDVariant LastSync()
		{
			IDVariant ts = new IDVariant();
			try 
			{
				if (!CheckTables())
					return ts;
				string sql = "select TS from ZZ_SYNC where ID=1 and STATUS='.'";
				IDCachedRowSet rs1 = DB.DBO().OpenRS(sql);
				if (rs1.RecordCount() > 0)
				{
					rs1.MoveFirst();
					ts = rs1.Get(1);
				}
			}
			catch(Exception)
			{
			}
			return ts;
		}

		/// <summary>
		/// Counts every row except the pointer, including suspended rows with STATUS '0', '1' or
		/// '2'. Returns empty on any failure.
		/// </summary>
		public IDVariant VariationNumber()
		{
			IDVariant i = new IDVariant();
			try 
			{
				if (!CheckTables())
					return i;
				string sql = "select count(*) from ZZ_SYNC where ID>1";
				IDCachedRowSet rs1 = DB.DBO().OpenRS(sql);
				if (rs1.RecordCount() > 0)
				{
					rs1.MoveFirst();
					i = rs1.Get(1);
				}
			}
			catch(Exception)
			{
			}
			return i;
		}

		/// <summary>
		/// Resets the per-run progress and timing state. ProcessedDocs becomes 0, not -1, so
		/// GetTotalDocuments reports processed documents from then on.
		/// </summary>
		protected void ClearPartialCounters()
		{
			// Le righe seguenti si usano solo in caso di ExecSC
			this.TotalDocuments = -1;
			this.ActualDocument = 0;
			this.Aborted = false;
			this.Completed = false;
			this.ProcessedDocs = 0;
			ServerElapsedTime = 0;
			NetworkElapsedTime = 0;
			ClientElapsedTime = 0;
			TotalChanges = 0;
		}
		
		/// <summary>
		/// Returns true when ZZ_SYNC exists or has just been created. TablesAlreadyChecked is set
		/// before probing, so only the first call per instance touches the database; every later
		/// call returns true immediately.
		/// </summary>
		public bool CheckTables()
		{
			if (this.TablesAlreadyChecked)
				return true;
			if (DB == null)
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 602,
				    "SyncService.CheckTables", "No database can contain sync data; verify your license");
				return false;
			}
			this.TablesAlreadyChecked = true;
			
			try 
			{
				// Check existence of ZZ_SYNC
				if (com.obrivia.ids.Glb.ClassDB(DB.DBaseType()) == Glb.dbClassPostgreSQL)
				{
				    // The PostgreSQL class looks up the lower-case table name in
				    // information_schema; zero rows fall through to creation.
				    IDCachedRowSet rs = DB.DBO().OpenRS("select * from information_schema.tables where table_name = 'zz_sync'");
				    if (rs.RecordCount() > 0)
				        return true;
				}
				else
				{
				    // The other classes select nothing with 0=1: the statement throws only when
				    // the table is missing, and that exception leads to creation.
				    DB.DBO().OpenRS("select * from ZZ_SYNC where 0=1");
				    return true;
				}
			}
			catch(Exception ex)
			{
				// A failed probe is logged as information only, because creation is tried next.
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 600,
					"SyncService.CheckTables", "ZZ_SYNC is not readable " + ex.Message);
			}
			
			// Se non esiste lo creo
			try
			{
				// Creation order matters: the table first, then its primary key, then the
				// sequence, then the pointer row. In the Oracle branch the pointer insert uses
				// ZZ_SYNC_ID.nextval, so the sequence must already exist. Empty statements are
				// skipped for classes that need no such step.
				string sql = GetZZSQL1().stringValue();
				MainFrm.DTTObj.AddQuery("SyncService.CheckTables", "Creating table ZZ_SYNC", 
					"SyncService.CheckTables", DTTQuery.ST_UPDATE, sql);
				DB.DBO().Execute(sql);
				MainFrm.DTTObj.EndQuery("SyncService.CheckTables");
				sql = GetZZSQL2().stringValue();
				if (sql != "")
					DB.DBO().Execute(sql);
				sql = GetZZSQL3().stringValue();
				if (sql != "")
					DB.DBO().Execute(sql);
				sql = GetZZSQL4().stringValue();
				if (sql != "")
					DB.DBO().Execute(sql);
				return true;
			}
			catch(Exception ex) 
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_WARNING, "", 601,
					"SyncService.CheckTables", "ZZ_SYNC is not creatable " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Builds the CREATE TABLE statement for the current database class. In every branch DNA is
		/// not null and STATUS holds one character. TS defaults to the current time, except in the
		/// Oracle branch, where it defaults to SYSDATE and ID has no generator because inserts take
		/// it from a sequence.
		/// </summary>
		protected IDVariant GetZZSQL1()
		{
			string sql = "";
			switch (com.obrivia.ids.Glb.ClassDB(DB.DBaseType()))
			{
				case Glb.dbClassMSAccess:
					sql = "create table ZZ_SYNC( " +
							"ID counter not null, " +
							"DNA longtext not null, " +
							"STATUS text(1) not null, " +
							"DOCDOM text(200), " +
							"CONTENT longtext, " + 
							"TS datetime default NOW() " +
						")";
					break;
				case Glb.dbClassSQLServer:
					sql = "create table ZZ_SYNC( " +
							"ID int identity not null, " +
							"DNA varchar(1000) not null, " +
							"STATUS varchar(1) not null, " +
							"DOCDOM varchar(200), " +
							"CONTENT text, " + 
							"TS datetime default GETDATE() " +
						")";
					break;
				case Glb.dbClassOracle:
					sql = "create table ZZ_SYNC( " +
							"ID number(10), " +
							"DNA varchar2(1000) not null, " +
							"STATUS varchar2(1) not null, " +
							"DOCDOM varchar2(200), " +
							"CONTENT clob, " + 
							"TS date default SYSDATE " +
						")";
					break;
				case Glb.dbClassDB2:
					sql = "create table ZZ_SYNC( " +
							"ID integer generated by default as identity, " +
							"DNA varchar(1000) not null, " +
							"STATUS varchar(1) not null, " +
							"DOCDOM varchar(200), " +
							"CONTENT clob, " + 
							"TS timestamp default CURRENT_TIMESTAMP " +
						")";
					break;
				case Glb.dbClassPostgreSQL:
					sql = "create table ZZ_SYNC( " +
							"ID serial not null, " +
							"DNA varchar(1000) not null, " +
							"STATUS varchar(1) not null, " +
							"DOCDOM varchar(200), " +
							"CONTENT text, " +
							"TS timestamp default NOW() " +
						")";
					break;
				case Glb.dbClassMySQL:
					sql = "create table ZZ_SYNC( " +
						"ID int auto_increment not null primary key, " +
						"DNA varchar(1000) not null, " +
						"STATUS varchar(1) not null, " +
						"DOCDOM varchar(200), " +
						"CONTENT longtext, " +
						"TS timestamp default NOW() " +
						")";
					break;
				case Glb.dbClassSQLite3:
					sql = "create table ZZ_SYNC( " +
						"ID integer primary key autoincrement not null, " +
						"DNA varchar(1000) not null, " +
						"STATUS varchar(1) not null, " +
						"DOCDOM varchar(200), " +
						"CONTENT varchar(10000), " +
						"TS datetime default (datetime(CURRENT_TIMESTAMP,'localtime')) " +
						")";
					break;
			}
			return new IDVariant(sql);
		}

		/// <summary>
		/// Adds ZZ_SYNC_PK for the classes whose CREATE statement has no primary key. The MySQL and
		/// SQLite3 branches declare it inline and get an empty string here.
		/// </summary>
		protected IDVariant GetZZSQL2()
		{
			string sql = "";
			switch (com.obrivia.ids.Glb.ClassDB(DB.DBaseType()))
			{
				case Glb.dbClassMSAccess:
					sql = "create index ZZ_SYNC_PK on ZZ_SYNC (ID) with primary";
					break;

				case Glb.dbClassSQLServer:
				case Glb.dbClassOracle:
				case Glb.dbClassDB2:
				case Glb.dbClassPostgreSQL:
					sql = "alter table ZZ_SYNC add constraint ZZ_SYNC_PK primary key (ID)";
					break;
			}
			return new IDVariant(sql);
		}
		
		/// <summary>
		/// Only the Oracle class needs a separate sequence; every other class returns an empty
		/// string, which CheckTables skips.
		/// </summary>
		protected IDVariant GetZZSQL3()
		{
			string sql = "";
			int dbClass = Glb.ClassDB(DB.DBaseType());
			switch (dbClass)
			{
				case Glb.dbClassOracle:
					sql = "create sequence ZZ_SYNC_ID start with 1 nocache";
					break;
			}
			return new IDVariant(sql);
		}

		/// <summary>
		/// Inserts the pointer row with DNA '0' (so the first sync starts from ID 0), STATUS '.'
		/// and TS null. Because it is the first insert into a new table, it is expected to receive
		/// ID 1, the ID every other query reads.
		/// </summary>
		protected IDVariant GetZZSQL4()
		{
			string sql = "";
			int dbClass = Glb.ClassDB(DB.DBaseType());
			switch (dbClass)
			{
				case Glb.dbClassOracle:
					sql = "insert into ZZ_SYNC(ID, DNA, STATUS, TS) values (ZZ_SYNC_ID.nextval, '0', '.', NULL)";
					break;
				default:
					sql = "insert into ZZ_SYNC(DNA, STATUS, TS) values ('0', '.', NULL)";
					break;
			}
			
			return new IDVariant(sql);
		}

		/// <summary>
		/// Writes one ZZ_SYNC row for a changed document unless variations are suppressed. A
		/// document both inserted and deleted before saving leaves no trace. With force set, the
		/// row is recorded as an insert even if nothing changed.
		/// </summary>
		public void AddVariation(IDDocument doc, bool force)
		{
			if (DontAddVariations)
				return;
			
			if (!force && !doc.Inserted() && !doc.Updated() && !doc.Deleted())
				return;
			if (doc.Inserted() && doc.Deleted())
				return;
			
			if (!this.CheckTables())
				return;
			
			string DNA = this.GetCompleteDNA(doc);
			IDVariant Domain = this.GetDomain(doc);
			string Content = "";
			string Status = "I";
			
			// Status stays "I" for inserts and forced rows. Example: a document flagged both
			// updated and deleted ends with "D", because the deleted test runs last.
			if (!force && !doc.Inserted())
			{
				if (doc.Updated()) Status = "U";
				if (doc.Deleted()) Status = "D";
			}
			
			if (Status != "D")
			{
				Content = this.GetContent(doc);
				if (Content == "")
					return;
			}

			// Suspended documents get digit statuses ('0' insert, '1' update, '2' delete). Sends
			// and the post-sync cleanup skip those rows until ResumeDocSync turns them back into
			// I, U or D.
			if (doc.SuspendSync())
			{
				switch (Status)
				{
					case "I":
						Status = "0";
						break;
					case "U":
						Status = "1";
						break;
					case "D":
						Status = "2";
						break;
				}
			}
			
			// The ID comes from the column's identity or counter, except in the Oracle branch,
			// which draws it from ZZ_SYNC_ID. DOCDOM receives the domain variant as is, so it may
			// be null.
			string sql = "insert into ZZ_SYNC(DNA, STATUS, DOCDOM, CONTENT) values (?, ?, ?, ?)";
			if (com.obrivia.ids.Glb.ClassDB(DB.DBaseType()) == Glb.dbClassOracle)
				sql = "insert into ZZ_SYNC(ID, DNA, STATUS, DOCDOM, CONTENT) values (ZZ_SYNC_ID.nextval, ?, ?, ?, ?)";
			IDPreparedStatement ips = new IDPreparedStatement(true);
			ips.SetCommand(sql);
			ips.AddParameter(new IDVariant(DNA));
			ips.AddParameter(new IDVariant(Status));
			ips.AddParameter(Domain);
			ips.AddParameter(new IDVariant(Content));
			DB.DBO().ExecuteIDPS(ips, false);
		}
		
		/// <summary>
		/// Prepends each ancestor's DNA in braces, root first. Example: a document "b" whose parent
		/// is "a" yields "{a}{b}". GetFromCompleteDNA parses this shape back.
		/// </summary>
		protected string GetCompleteDNA(IDDocument Doc)
		{
			string retVal = "";
			while (Doc != null)
			{
				retVal = "{" + Doc.GetDNA().stringValue() + "}" + retVal;
				Doc = Doc.Parent();
			}
			return retVal;
		}
		
		/// <summary>
		/// Prefers a real property called DO_DOMAIN and falls back to a named property of that
		/// name. The result may be empty; VerifyDocDomain treats empty as "look at the parent".
		/// </summary>
		protected IDVariant GetDomain(IDDocument Doc)
		{
			IDVariant retVal = new IDVariant();
			int idx = Doc.GetPropertyIndex("DO_DOMAIN", true, true, true, true);
			if (idx > 0)
				retVal = Doc.GetPropByIndex(idx);
			else
				retVal = Doc.GetNamedPropertyValue("DO_DOMAIN");
			return retVal;
		}
		
		/// <summary>
		/// Serializes the changed properties as attributes of a single &lt;do&gt; element keyed by
		/// ObjTag; an inserted document includes every included property. Returns "" when nothing
		/// changed, which tells AddVariation to skip the row. Changing a primary key on an existing
		/// document throws instead.
		/// </summary>
		protected string GetContent(IDDocument Doc)
		{
			XMLDoc xdoc = new XMLDoc();
			XMLNode root = xdoc.AddNewElement("do");
			bool hasChanged = false;

			bool flOptLock = OptLockList.IndexOf(Doc.TypeName()) > -1;

			DOMDObj MD = Doc.GetMD();
			// On first use for a type, an all-true entry is created and DO_DONTSYNC is read. The
			// map is then fetched again, so any exclusions applied while reading that named
			// property are picked up.
			BitArray bf = (BitArray)DontSyncMap.get_Object(new IDVariant(Doc.TypeName()));
			if (bf == null)
			{
				DontSync(Doc, 0);
				Doc.GetNamedPropertyValue("DO_DONTSYNC");
				bf = (BitArray)DontSyncMap.get_Object(new IDVariant(Doc.TypeName()));
			}
			for (int i = 1; i <= MD.GetNumProp(); i++)
			{
				// A null BitArray means no exclusion map exists, and every property is considered.
				if (bf == null || bf[i - 1])
				{
					IDVariant NewVal = Doc.GetPropByIndex(i);
					IDVariant OldVal = Doc.GetPropOrigValue(i);
					DOMDProp prop = MD.GetProp(i);
					if ( Doc.Inserted() || !NewVal.Equals(OldVal) )
					{
						root.SetAttribute(prop.ObjTag, ValueToString(NewVal));
						// With optimistic lock on the class, the original value travels as ObjTag
						// + "_old", except for properties whose DataType is 10.
						if (flOptLock && prop.DataType != 10)
							root.SetAttribute( prop.ObjTag + "_old", ValueToString(OldVal) );
						hasChanged = true;
						if (prop.PK && !Doc.Inserted())
							throw new Exception("Cannot sync a primary key change");
					}
				}
			}
			if (hasChanged)
				return root.SaveToString();
			else
				return "";
		}
/// ---------------------- CLIENT Syncronize -----------------------
		public bool SyncToServer(bool Async)
		{
			// The run start time is stored so that client time can later be worked out as total
			// time minus server and network time.
			this.StartSyncTS = System.DateTime.Now;
			// In native mode, early failures still call EndSynchronization(false), so the
			// OnEndSynchronization event fires even when nothing was sent.
			if (!this.CheckSyncServer())
			{
				if (NativeSync())
					this.EndSynchronization(false, false, new IDArray());
				return false;
			}
			// An empty class list only produces a warning; the round trip still happens, so resync
			// requests and variations can still be exchanged.
			if (DocToSync.Count == 0)
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_WARNING, "", 630,
					"SyncToServer", "There is no class to synchronize");
			if (!this.CheckTables())	
			{
				if (NativeSync())
					this.EndSynchronization(false, false, new IDArray());
				return false;
			}

			this.ResetSchemaCache = false;
			this.ClearPartialCounters();
			// Only the non-native path is implemented here; in native mode the method falls
			// through to the final throw.
			if (!NativeSync())
			{
				this.IsSynchronizing = true;
				bool Success = true, Success2 = true;
				this.ServerErrList = new ArrayList();
				bool TransOpen = false;
				try
				{
					MainFrm.StartPhase(0, MainFrm.RTCObj.GetConst("F163BC6B-AB8F-46bc-BCCD-74BBF92B0154", 
						"Sincronizzazione in corso...", false), this.CanAbort());
					// Each round sends one packet and applies one reply. Rounds repeat while the
					// server reports "completed" as "no" and nothing has aborted. A transaction is
					// opened only when none is active; a caller's outer transaction is reused and
					// never committed or rolled back here except in the catch block.
					while (!Completed && !Aborted)
					{
						TransOpen = false;
						if (DB.DBO().TransCount == 0)
						{
							DB.BeginTrans();
							TransOpen = true;
						}
					
						int from = 0;
						string LocalDomain = "";
						IDVariant CutData = null;
						string MaxLastDoc = "";
						string LastDoc = "";
						// Reads the pointer row: DNA holds the last server ID as an integer, TS
						// the cut date and CONTENT the document a resumed resync continues from.
						string sql = "select DNA,DOCDOM,TS,CONTENT from ZZ_SYNC where ID=1 and STATUS='.'";
						IDCachedRowSet rs = DB.DBO().OpenRS(sql);
						if (rs.RecordCount() > 0)
						{
							rs.MoveFirst();
							from = rs.Get(1).intValue();
							LocalDomain = rs.Get(2).stringValue();
							CutData = rs.Get(3);
							// The cut date is rendered with IDL.CSql, and any '#' characters are
							// removed before it goes into the ts attribute.
							MaxLastDoc = IDL.CSql(CutData, 2, DB.DBO());
							MaxLastDoc = MaxLastDoc.Replace("#", "");
							LastDoc = rs.Get(4).stringValue();
						}

						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 603, "SyncToServer", 
							"Start synchronization from ID=" + from);
						MainFrm.DTTObj.AddMsgToken("", "Server", this.ServerURL);
						MainFrm.DTTObj.AddMsgToken("", "UserName", this.ClientUsername);
						// The password is masked in the debug log but sent in clear inside the
						// packet.
						MainFrm.DTTObj.AddMsgToken("", "Password", "********");
						MainFrm.DTTObj.AddMsgToken("", "Last Dom", LocalDomain);
						MainFrm.DTTObj.AddMsgToken("", "Last Doc", LastDoc);
						MainFrm.DTTObj.AddMsgToken("", "Time Stamp", MaxLastDoc);
						MainFrm.DTTObj.AddMsgToken("", "Pre Count", PreCount);
					
						// Packet shape: <ss username password dom lastdoc ts from [precount] max>,
						// then the pending variations as <do> children, then one <rs cls> per
						// class to resync. Only the text fields are HTML-encoded; ts, from and max
						// are inserted as they are.
						StringBuilder packet = new StringBuilder();
						packet.Append("<ss username=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientUsername) + "\" ");
						packet.Append("password=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientPassword) + "\" ");
						packet.Append("dom=\"" + com.obrivia.ids.Glb.HTMLEncode(LocalDomain) + "\" ");
						packet.Append("lastdoc=\"" + com.obrivia.ids.Glb.HTMLEncode(LastDoc) + "\" ");
						packet.Append("ts=\"" + MaxLastDoc + "\" ");
						packet.Append("from=\"" + from + "\" ");
						if (PreCount)
							packet.Append("precount=\"1\" ");
						packet.Append("max=\"" + MaxDocuments + "\">");
						if (TestSessionFlag(FL_SYNCPARTNER))
							this.GetClientVariations(packet);
						foreach (string resync in ClassToResync)
						{
							packet.Append("<rs cls=\"" + com.obrivia.ids.Glb.HTMLEncode(resync) + "\" />");
						}
						packet.Append("</ss>");

						// SYNCDATA carries the packet and WCI=SYNC selects the sync handler. FTR
						// announces the format this client expects back.
						IDMap idm = new IDMap();
						idm.set_Value(new IDVariant("SYNCDATA"), new IDVariant(packet.ToString()));
						idm.set_Value(new IDVariant("WCI"), new IDVariant("SYNC"));
						idm.set_Value(new IDVariant("FTR"), new IDVariant(ResponseFormat));
						idm.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("TEXT"));
						if (this.ConnectionTimeout > 0)
							idm.set_Value(new IDVariant("ID_TIMEOUT"), new IDVariant(ConnectionTimeout));

						// The request is timed, so UpdateElapdedTimes can split the round trip
						// into server time and network time.
						System.DateTime RequestTS = System.DateTime.Now;
						IDVariant ris = IDL.HttpRequest(MainFrm, new IDVariant(this.ServerURL), idm);
						System.DateTime StopRequestTS = System.DateTime.Now;
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 604, "SyncToServer", 
							"Received " + ris.stringValue().Length + " bytes from server");
						if (ris.stringValue().Length < Glb.MAX_LOG_CONTENT && MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
                            MainFrm.DTTObj.AddMsgToken("", "Content", ris.stringValue());

						if (ResponseFormat != IDL.RESPONSE_XML
							&& ris.stringValue().StartsWith("<"))
							ResponseFormat = IDL.RESPONSE_XML;

						XMLDoc xd = new XMLDoc();
						if (!xd.LoadFromString(ris.stringValue(), ResponseFormat))
							MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 628, "SyncToServer", "Parse XML failed");
						XMLNode rootNode = xd.GetRootNode();
						this.ErrList.Clear();

						// A reply whose root is not "ss" aborts the run without moving the
						// pointer. The open transaction is still committed after this branch.
						if (rootNode.GetNode() != null && rootNode.Name() == "ss")
						{
							// Ticks are 100 ns each, so dividing by 10000 gives milliseconds.
							// Example: 25,000,000 ticks becomes 2500 ms.
							UpdateElapdedTimes(rootNode, (int)((StopRequestTS.Ticks - RequestTS.Ticks)/10000));
							// A canceled or error reply rolls back this round's transaction. The
							// continue then exits the loop, because Aborted is now true.
							if (!CheckResponse(rootNode, "SyncToServer"))
							{
								this.Aborted = true;
								Success2 = false;
								if (TransOpen)
									DB.RollbackTrans();
								continue;
							}
							else
							{
								// Se ho un lastdoc != "" significa che sto continuando un resync precedente
								// oppure č un resync esplicito
								if (!PreCount)
								{
									// If the server is not resuming a previous full resync (no
									// lastdoc) or has just done one, the resync requests are
									// treated as answered and dropped.
									if ( rootNode.GetAttribute("lastdoc").Length == 0
										|| rootNode.GetAttribute("resync").Equals("yes") )
										ClassToResync.Clear();
								}

								if (PreCount)
								{
									// A precount reply only carries the total; PreCount is turned
									// off, so the next round fetches real data.
									TotalDocuments = new IDVariant( rootNode.GetAttribute("total") ).intValue();
									PreCount = false;
								}
								else if (TotalDocuments == -1 && MaxDocuments == 0)
								{
									// Without a precount or a batch limit, the total is the number
									// of <do> children that carry an ss_err attribute whose value
									// is not "2".
									TotalDocuments = 0;
									System.Xml.XmlNodeList l = rootNode.GetNode().ChildNodes;
									int nc = l.Count;
									for (int j = 0;j < nc;j++)
									{
										System.Xml.XmlNode xn = l[j];
										if (xn.Name.Equals("do"))
										{
											if (xn.Attributes["ss_err"] != null && xn.Attributes["ss_err"].Value != "2")
												TotalDocuments++;
										}
									}
								}
					
								if (TotalDocuments != -1)
									MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 605, "SyncToServer", 
										"Total documents to sync = " + TotalDocuments);

								// The flag is set only around the save, so downloaded changes are
								// not recorded again as local variations.
								DontAddVariations = true;
								if (TestSessionFlag(FL_SYNCME))
									Success = this.ProcessAndSave(rootNode, "", Glb.UPD_DOWNLOAD);
								DontAddVariations = false;
					
								// Any value other than "no", including a missing attribute, ends
								// the loop after this round.
								Completed = !rootNode.GetAttribute("completed").Equals("no");
								Success2 = Success2 && ErrList.Count == 0 && Success != false && !Aborted;

								// Aggiorno il puntatore di sincronizzazione
								IDPreparedStatement ips1 = new IDPreparedStatement(true);
								// Moves the pointer: DNA takes the server's maxid, and TS becomes
								// Now only when the run completed with no error. Otherwise the old
								// cut date is kept, so the next run asks again from the same
								// point. Every I, U or D row is then deleted; the pointer row and
								// suspended rows stay.
								ips1.SetCommand("update ZZ_SYNC set DNA=?, DOCDOM=?, TS=?, CONTENT=? where ID=1");
								ips1.AddParameter(new IDVariant(rootNode.GetAttribute("maxid")));
								ips1.AddParameter(new IDVariant(rootNode.GetAttribute("dom")));
								ips1.AddParameter( Completed && Success2 != false ? IDL.Now() : CutData );
								ips1.AddParameter(new IDVariant(rootNode.GetAttribute("lastdoc")));
								DB.DBO().ExecuteIDPS(ips1, false);

								// Delete variations and temporary one
								DB.DBO().Execute("delete from ZZ_SYNC where STATUS NOT IN ('.','0','1','2')");

								// Final message
								MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 605, "SyncToServer",
									"End synchronization. Server MaxID=" + rootNode.GetAttribute("maxid"));
								if (!Completed)
								{
									MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 605, "SyncToServer",
										"Synchronization is not yet completed. Running again.");
									MainFrm.DTTObj.AddMsgToken("", "Aborted", Aborted);
								}
							}
						}
						else
						{
							this.Aborted = true;
							Success2 = false;
						}
						// Commits only a transaction this round opened itself, so a caller's
						// transaction stays under the caller's control.
						if (TransOpen)
							DB.CommitTrans();
					}
				}
				catch (Exception ex)
				{
					// Se l'eccezione si verifica prima dell'apertura della transazione
					// va restituito il controllo alla finestra chiamante. In caso contrario
					// si rischia di andare in CanCloseApp = false della finestra chiamante
					// e di non poterla piů chiudere
					if (TransOpen)
						DB.RollbackTrans();
					throw ex;
				}
				finally
				{
					// Runs after success or rethrow: clears the sync flags, clears the schema
					// cache if a schema document was saved, and drops the resync requests.
					this.IsSynchronizing = false;
					this.DontAddVariations = false;
					if (this.ResetSchemaCache)
						MainFrm.SchemaCache.Clear();
					this.ResetSchemaCache = false;
					this.ClassToResync.Clear();
				}
				// Client time is what remains of the total run once the server's reported time and
				// the network time are subtracted.
				ClientElapsedTime = (int)((DateTime.Now.Ticks - StartSyncTS.Ticks)/10000)
						- ServerElapsedTime - NetworkElapsedTime;

				return Success2;
			}
			// Native
			throw new Exception("Native synchronization can not be performed outside shell");
		}
		
		/// <summary>
		/// Appends every pending I, U or D row, in ID order, as a &lt;do&gt; element with ss_id,
		/// ss_dna and ss_stt. Rows are skipped when the class name in double quotes appears in the
		/// last DNA segment of a class being fully resynced, since that download replaces them.
		/// </summary>
		protected void GetClientVariations(StringBuilder sb)
		{
			string sql = "select ID, DNA, STATUS, CONTENT from ZZ_SYNC "
				+ "where STATUS NOT IN ('.','0','1','2') order by ID";
			IDCachedRowSet rs = DB.DBO().OpenRS(sql);
			if (rs.RecordCount() > 0)
				rs.MoveFirst();
			while (!rs.EOF())
			{
				string ID = rs.Get(1).stringValue();
				string DNA = rs.Get(2).stringValue();
				string Status = rs.Get(3).stringValue();
				string content = rs.Get(4).stringValue();
				rs.MoveNext();
				
				bool flSkip = false;
				foreach (string resync in ClassToResync)
				{
					string s1 = "\"" + resync + "\"";
					// The match counts only when no "}{" follows it, that is when the class name
					// sits in the last DNA segment, which is the document itself rather than one
					// of its parents.
					int p1 = DNA.IndexOf(s1);
					if (p1 > -1)
					{
						if (DNA.IndexOf("}{", p1) == -1)
						{
							flSkip = true;
							break;
						}
					}
				}
				if (!flSkip)
				{
					sb.Append("<do ss_id=\"" + ID + "\"");
					sb.Append(" ss_dna=\"" + com.obrivia.ids.Glb.HTMLEncode(DNA) + "\"");
					sb.Append(" ss_stt=\"" + Status + "\"");
					if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
					{
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 606, "GetClientVariations", 
							"Send ID=" + ID + ", ST=" + Status + ", dna=" + DNA);
						MainFrm.DTTObj.AddMsgToken("", "Content", content);
					}
					// CONTENT was written by GetContent as a <do> element. Removing its first
					// three characters keeps its attributes and closing, so they extend the tag
					// opened above. A delete row has empty content and gets "/>" instead.
					if (content.Length > 3)
						sb.Append(content.Remove(0,3));
					else
						sb.Append("/>");
				}
			}
		}

		/// <summary>
		/// Server entry point: dispatches on the request root (qry, sc, gl, ss or rtc) and returns
		/// a reply whose root element has the same name. OnSynchronize can cancel any request, and
		/// the reply then carries canceled="yes". The HTTP session is abandoned before returning.
		/// </summary>
		public XMLDoc SyncToLocal(XMLDoc ClientData, int Format)
		{
			XMLDoc mydoc = new XMLDoc();
			
			XMLNode rn = ClientData.GetNextNode();
			
			// Query requests do not set IsSynchronizing; every other request does until the
			// finally block.
			if (rn != null && rn.Name() != "qry")
				IsSynchronizing = true;

			try 
			{
				if (rn != null)
				{
					string username = rn.GetAttribute("username");
					string password = rn.GetAttribute("password");
					int from = 0;
					// TryParse leaves 0 on a missing or malformed value, so from defaults to the
					// start of the table.
					Int32.TryParse(rn.GetAttribute("from"), out from);
					// The client's batch size becomes this instance's MaxDocuments, and
					// GetServerVariations consumes it.
					Int32.TryParse(rn.GetAttribute("max"), out MaxDocuments);
					set_NativeSync( rn.GetAttribute("native") == "1" );

					if (rn.GetAttribute("precount").Length > 0)
						PreCount = true;
					TotalDocuments = 0;
					MainFrm.ShellObject.iDNID = new IDVariant( rn.GetAttribute("dnid") );

					LastDocument = rn.GetAttribute("lastdoc");
					string CurrentLastDocument = LastDocument;
					// A non-empty lastdoc means the client is continuing a full resync; the reply
					// then reports "completed" as "no" and echoes the client's from as maxid.
					bool ResumeSync = LastDocument != "";
					// Starts as true; the batch limit in GetServerVariations or in the class
					// downloads can turn it false.
					Completed = true;
					
					MainFrm.set_UserName(new IDVariant(username));
					IDVariant LocalDomain = new IDVariant( rn.GetAttribute("dom") );
					IDVariant TS = new IDVariant( rn.GetAttribute("ts") );
					// The client's cut timestamp is converted to a date before it reaches
					// OnSynchronize and the class downloads.
					TS.changeType(IDVariant.vDATE);
			
					IDVariant Canc = new IDVariant();
					MainFrm.OnSynchronize(new IDVariant(username), new IDVariant(password), LocalDomain, TS, Canc);
					if (Canc.isTrue())
					{
						XMLNode xn = mydoc.AddNewElement( rn.Name() );
						xn.SetAttribute("canceled", "yes");
					}
					else if (rn.Name() == "qry")
					{
						XMLNode xn = mydoc.AddNewElement("qry");
						this.ExecQuery(xn, rn, LocalDomain, Format);
					}
					else if (rn.Name() == "sc")
					{
						XMLNode xn = mydoc.AddNewElement("sc");
						this.ExecSyncCollection(xn, rn, LocalDomain);
					}
					else if (rn.Name() == "gl")
					{
						XMLNode xn = mydoc.AddNewElement("gl");
						this.ExecGetLock(xn, rn, LocalDomain);
					}
					else if (rn.Name() == "ss")
					{
						if (!this.CheckTables())
							throw new Exception("CheckTables failed");
						// Old rows are pruned first, so a client whose pointer row has been
						// deleted gets a full download.
						this.DeleteOldVariations();

						this.ErrList.Clear();
						this.ConflictList.Clear();
						this.ConflictPropList.Clear();
						MDMap.Clear();

						if (DocToSync.Count == 0)
							MainFrm.DTTObj.AddMsg(DTTEngine.DTT_WARNING, "", 630,
								"SyncToLocal", "There is no class to synchronize");
						// MaxID is the highest row before the client's changes are applied. Rows
						// created by that apply have higher IDs, and GetServerVariations filters
						// their attributes differently.
						int MaxID = 0;
						string sql = "select max(ID) from ZZ_SYNC";
						IDCachedRowSet rs = DB.DBO().OpenRS(sql);
						if (rs.RecordCount() > 0)
						{
							rs.MoveFirst();
							MaxID = rs.Get(1).intValue();
						}
				
						// The client's <do> children are applied with the upload reason; the
						// DocToSync warning above does not stop this.
						if (TestSessionFlag(FL_SYNCME))
							ProcessAndSave(rn, LocalDomain.stringValue(), Glb.UPD_UPLOAD);
		
						XMLNode ris = mydoc.AddNewElement("ss");
						int attid = this.GetServerVariations(ris, LocalDomain.stringValue(), rn, from, MaxID, TS);
						// When resuming or counting, the reply echoes the client's own from as
						// maxid, so the client pointer does not move.
						if (ResumeSync || PreCount)
							ris.SetAttribute("maxid", from.ToString());
						else
							ris.SetAttribute("maxid", attid.ToString());
						ris.SetAttribute("dom", LocalDomain.stringValue());
						if (PreCount)
							ris.SetAttribute("total", TotalDocuments.ToString());
		
						// Each class collected from <rs> requests during ProcessAndSave is
						// appended as a full document image.
						foreach (string resync in ClassToResync)
						{
							this.GetAllDocumentClass(ris, LocalDomain.stringValue(), resync, TS);
						}
						ClassToResync.Clear();
		
						// A precount must not change the resume point, so the received lastdoc is
						// restored before it is echoed.
						if (this.PreCount)
							LastDocument = CurrentLastDocument;
						ris.SetAttribute("lastdoc", LastDocument);
						if (Completed == false || ResumeSync || this.PreCount)
							ris.SetAttribute("completed", "no");
			
						// Failed and conflicting documents are resent with their errors, so the
						// client can show or correct them.
						this.ResyncErrors(ris);

						// Uses the raw instance setting, which the client's native attribute set
						// above, rather than NativeSync().
						if (this.iNativeSync)
							this.GetAllMD(ris);
					} 
					else if (rn.Name() == "rtc")
					{
						XMLNode xn = mydoc.AddNewElement("rtc");
						this.ExecSyncRTC(xn, rn, Format);
					}
				} 
			}
			catch (Exception ex)
			{
				// Any failure replaces the whole reply with a single element named after the
				// request root and an error attribute; the client's CheckResponse then reports it.
				mydoc = new XMLDoc();
				XMLNode xn = mydoc.AddNewElement(rn.Name());
				xn.SetAttribute("error", com.obrivia.ids.Glb.HTMLEncode(ex.Message));
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 608, "SyncToLocal", 
					"Synchronization aborted due to an exception: " + ex.Message);
			}
			finally
			{
				IsSynchronizing = false;
				// elapsedMS is server time since the request started; the client subtracts it from
				// the round trip to estimate network time.
				mydoc.GetRootNode().SetAttribute("elapsedMS", ((int)(( System.DateTime.Now.Ticks - MainFrm.StartRequestTS.Ticks)/10000)).ToString() );
			}

			HttpContext.Current.Session.Abandon();
			return mydoc;
		}

		/// <summary>
		/// Runs in two phases. First it turns every child node into documents held in DocMap and
		/// DocList. Then it saves in passes: a pass tries every pending document, and if at least
		/// one saved but some failed, only the failures are retried. Example: a child listed before
		/// its parent fails in pass one and saves in pass two. Returns false if any variation
		/// carried server errors.
		/// </summary>
		protected bool ProcessAndSave(XMLNode rn, string LocalDomain, int Reason)
		{
			IDMap DocMap = new IDMap();
			ArrayList DocList = new ArrayList();
			bool retVal = true;
			while (rn.HasNextNode())
			{
				XMLNode xn = rn.GetNextNode();
				bool success = this.ProcessVariation(xn, LocalDomain, DocMap, DocList);
				// Once any variation reports failure, the result stays false.
				retVal = retVal ? success : false;
				UpdateProgressBar(Reason);
			}
			
			bool KeepTrying = true;
			while (KeepTrying)
			{
				KeepTrying = false;
				ErrList.Clear();
				foreach (IDDocument Doc in DocList)
				{
					DOMDObj MD = Doc.GetMD();
					// FastResync documents that are new on a download skip Validate and go
					// straight to SaveToDB.
					bool FastResync = (Reason == Glb.UPD_DOWNLOAD) && MD.FastResync && Doc.Inserted();
					if (FastResync || Doc.Validate(Reason))
					{
						if (Doc.SaveToDB(Glb.DO_ORIG_MAXLEVEL, false))
						{
							// Un DocumentoSchema o un DocumentoPropSchema sono stati salvati
							// Devo forzare il reload di tutta la cache alla chiusura
							if (!ResetSchemaCache && (MD.DBCode == "DO_SCHEME" || MD.DBCode == "DO_PROPSCHEME"))
								ResetSchemaCache = true;
							
							// A successful save allows another pass, because it may have resolved
							// a dependency of a failed document.
							KeepTrying = true;
							ActualDocument++;

							UpdateProgressBar(Reason);
						}
						else
							ErrList.Add(Doc);
					}
					else
						ErrList.Add(Doc);
				}
				// Stops when everything saved, or after a pass that saved nothing. In that case
				// ErrList keeps the documents that never saved.
				if (ErrList.Count == 0)
					KeepTrying = false;
				else
				{
					if (KeepTrying)
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 607,
							"ProcessAndSave", ErrList.Count + " documents cannot be saved. Trying again...");
					else
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 608,
							"ProcessAndSave", ErrList.Count + " documents cannot be saved.");
					DocList.Clear();
					DocList.AddRange(ErrList);
				}
			}
			// Panels redraw their error markers only when some variation carried server errors.
			if (!retVal)
				UpdatePanels();
			return retVal;
		}

		// Ogni uno per cento di Doc processati, ne considera trenta di trasmessi, considerando che
		// mediamente ogni Doc processato causa tre Doc trasmessi
		
		// incrementa il numero di documenti elaborati nella sincronizzazione
		// in modo da riportare la barra al 50%
		protected void UpdateProgressBar(int Reason)
		{
			// Progress only moves during downloads, and only when processed plus saved reaches a
			// multiple of 100. With a known total the maximum is twice that total, so processing
			// every document fills half the bar. Example: with a total of 400, the maximum is 800,
			// and 400 processed shows 50%. With an unknown total, 100 processed and MaxDocuments
			// 50 gives 100 out of 200.
			if (Reason != Glb.UPD_DOWNLOAD)
				return;
			if ( ( ProcessedDocs + ActualDocument ) % 100 > 0 )
				return;

            ClientElapsedTime = (int)((DateTime.Now.Ticks - StartSyncTS.Ticks) / 10000) - ServerElapsedTime - NetworkElapsedTime;

			int TotProg = 0;
			if ( TotalDocuments == -1 )
				TotProg = ProcessedDocs + ActualDocument + ( MaxDocuments * 2 );
			else
				TotProg = TotalDocuments * 2;
			
			// TrackPhase returning false, that is a user stop, sets Aborted, which ends the
			// SyncToServer loop after the current round.
			Aborted = !MainFrm.TrackPhase(ProcessedDocs + ActualDocument, TotProg);

            return;
		}


		// Ritorna false se la variazione non su un Doc
		// Ritorna, in DocList, il Doc esattamente indicato dalla variazione
		protected bool ProcessVariation(XMLNode xn, string LocalDomain, IDMap DocMap, ArrayList DocList)
		{
			// Returns false only when the node carries "_err" attributes or do_err messages from
			// the partner. Unknown nodes, documents that cannot be resolved and documents outside
			// the domain all return true.
			bool retVal = true;

			// <rs cls> nodes only queue a full resync of the named class on this side.
			if (xn.Name() == "rs")
			{
				string cls = xn.GetAttribute("cls");
				if (cls != "")
					ResyncClass(cls);
				return retVal;
			}
			
			if (xn.Name() != "do")
				return retVal;
			
			string DNA = xn.GetAttribute("ss_dna");
			string Status = xn.GetAttribute("ss_stt");
			string ID = xn.GetAttribute("ss_id");
			string ErrStatus = xn.GetAttribute("ss_err");
			// ss_id "0" marks full document images built by GetAllDocument, not rows from ZZ_SYNC;
			// those get default-reset, HTML-decoded values and P-index names.
			bool isPub = ID == "0";
				
			IDDocument Doc = null;
			// Documents with ss_err "2" are resolved with a throwaway map and list, so
			// ProcessAndSave never saves them and ProcessedDocs does not count them.
			if (ErrStatus != "2")
			{
				Doc = this.GetFromCompleteDNA(DNA, DocMap, DocList, true);
				ProcessedDocs++;
			}
			else
				// Ignora i suoi dati in schema, accede direttamente a DO_TABMAP
				Doc = this.GetFromCompleteDNA(DNA, new IDMap(), new ArrayList(), true);
			
			if (Doc == null)
			{
				// Il Documento non esiste e non puo' essere creato da una variazione non di Inserted
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 609,
					"ProcessVariation", "Cannot get document from DNA " + DNA);
				return retVal;
			}
			
			IDDocument ErrDoc = null;
			// ss_err "1" builds a detached document of the same type that carries the errors.
			// ss_err "2" puts the errors on the resolved document itself. Either way it is listed
			// as a server error.
			if (ErrStatus.Length > 0)
			{
				if (ErrStatus == "1")
				{
					ErrDoc = Doc.CreateDocument(Doc.TypeName());
					if (Status == "I")
						ErrDoc.set_Inserted(true);
					else if (Status == "D")
						ErrDoc.set_Deleted(true);
					else
						ErrDoc.set_Updated(true);
				}
				else if (ErrStatus == "2")
					ErrDoc = Doc;
				ServerErrList.Add(ErrDoc);
			}
			
			// A document outside the client's domain is dropped silently; VerifyDocDomain has
			// already logged it.
			if (!VerifyDocDomain(Doc, LocalDomain))
				return retVal;
			
			// Copies of the same document shown in open panels and trees receive the same changes
			// and errors.
			IDCollection UIDocs = this.GetUIDocs(Doc);

			// Controlla se il documento č "protetto"
			BitArray bf = (BitArray)this.DontSyncMap.get_Object(new IDVariant(Doc.TypeName()));
			if (bf == null)
			{
				DontSync(Doc, 0);
				Doc.GetNamedPropertyValue("DO_DONTSYNC");
				bf = (BitArray)this.DontSyncMap.get_Object(new IDVariant(Doc.TypeName()));
			}
			
			// Controlli opzionali
			bool flOptLock = OptLockList.IndexOf(Doc.TypeName()) > -1;

			// Processa la variazione
			if (Status == "D")
			{
				if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
					MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 611,
						"ProcessVariation", Doc.GetName(Glb.DO_ALWAYSREFRESH) + ": deleted");
				// Deleting the copies on screen also purges them from their collections, so panels
				// stop showing them.
				Doc.set_Deleted(true);
				IEnumerator ie = UIDocs.GetLoopCollection().GetEnumerator();
				while (ie.MoveNext())
				{
					IDDocument UIDoc = (IDDocument)ie.Current;
					UIDoc.set_Deleted(true);
					if (UIDoc.ParentCollection() != null)
						UIDoc.ParentCollection().PurgeDeleted();
				}
			}
			else
			{
				if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
					MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 612,
						"ProcessVariation", Doc.GetName(Glb.DO_ALWAYSREFRESH) + ": updated");

				DOMDObj MD = Doc.GetMD();
				// A full image of an unloaded FastResync document is written with SetPropDirect
				// and no document transaction.
				bool flFastResync = isPub && !Doc.Loaded() && MD.FastResync;
				if (!flFastResync)
					Doc.BeginTrans();
				// A full image applied over a loaded document first nulls every property, so
				// properties absent from the image end up null instead of keeping stale values.
				if (isPub && Doc.Loaded()) // Assegna i valori di default del documento se necessario
				{
					int i;
					for (i = 1; i <= MD.GetNumProp(); i++)
						Doc.SetPropByIndex(i, new IDVariant());
				}
				// Walks the node's attributes; "ss_" control attributes are skipped here.
				while (xn.HasNextAttribute())
				{
					IDVariant n = new IDVariant();
					IDVariant v = new IDVariant();
					xn.GetNextAttribute(n, v);
					string name = n.stringValue();
					if (!name.StartsWith("ss_"))
					{
						// The null marker wins over decoding; only full images (ss_id "0") are
						// HTML-decoded, because GetAllDocument encoded them.
						if (v.stringValue().Equals(NULL_Marker))
							v = new IDVariant();
						else if (isPub)
							v = new IDVariant(Glb.HTMLDecode(v.stringValue(), true));

						// "_old" attributes are never applied as values; they are read only by the
						// optimistic-lock lookup below.
						if (!name.EndsWith("_old"))
						{
							if (name.EndsWith("_err"))
							{
								// Example: "NAME_err" gives "NAME". The error is attached to that
								// property on the UI copies and the error document.
								string pname = name.Substring(0, name.Length - 4);
								int propIdx = Doc.GetPropertyIndex(pname, false, false, false, true);
								if (propIdx > 0)
								{
									string Err = Glb.HTMLDecode(v.stringValue(), true);
									IEnumerator ie = UIDocs.GetLoopCollection().GetEnumerator();
									while (ie.MoveNext())
									{
										IDDocument UIDoc = (IDDocument)ie.Current;
										UIDoc.SetPropError(propIdx, Err);
									}
									ErrDoc.SetPropError(propIdx, Err);
									MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 614, "ProcessVariation", 
										ErrDoc.GetName(Glb.DO_ALWAYSREFRESH) + ": server error while saving document: "
										+ "property " + MD.GetProp(propIdx).UIName + ": " + Err);
									retVal = false;
								}
							}
							else
							{
								// Example: with FastResync, an attribute "P3" parses to property
								// index 3 through Substring(1); a name that does not parse leaves
								// 0.
								int propIdx = 0;

								// Se č pubblico il nome della variazione č l'indice di prop
								// Altrimenti si cerca il nome della prop
								if (isPub && MD.FastResync)
									Int32.TryParse(name.Substring(1), out propIdx);
								else
									propIdx = Doc.GetPropertyIndex(name, false, false, false, true);
								
								// Index 0 means no such property, so the value goes into a named
								// property instead.
								if (propIdx == 0)
								{
									// Non trovo la proprietā normale e neppure quella di tipo schema
									if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG
										&& !name.StartsWith("ss_"))
										MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 613, "ProcessVariation",
											Doc.GetName(Glb.DO_ALWAYSREFRESH) + " property " + n.stringValue() + " not found. Try using a named property" );
									Doc.SetNamedPropertyValue(name, v);
								}
								else if (bf == null || bf[propIdx - 1])
								{
									DOMDProp p = MD.GetProp(propIdx);
									// Values arrive as text and are converted to the property's
									// own type; nulls stay null.
									if (v.Type != IDVariant.vNULL)
										v.changeType(IDL.DataType2IDVariantType(p.DataType));

									bool flMustDo = true;
									// The value is applied only when the sender's "_old" value
									// equals the local original. A mismatch means the property
									// changed here too, so it is recorded as a conflict rather
									// than overwritten.
									if (flOptLock && p.DataType != 10 && TestSessionFlag(FL_USEOPTLOCK) && !DontAddVariations)
									{
										IDVariant OldVal = new IDVariant( xn.GetAttribute(p.ObjTag + "_old") );
										if (OldVal.stringValue().Equals(NULL_Marker))
											OldVal = new IDVariant();
										else
											OldVal.changeType(IDL.DataType2IDVariantType(p.DataType));
										if (!OldVal.Equals(Doc.GetPropOrigValue(propIdx)))
											flMustDo = false;
									}

									// Copia la variazione sulla prop nel Doc dove si č verificata (non sul Doc in collection)
									if (ErrDoc != null && ErrDoc != Doc)
										ErrDoc.SetPropDirect(propIdx, v);

									if ( flMustDo )
									{
										// TotalChanges counts property values actually applied,
										// not documents.
										TotalChanges ++;

										if (flFastResync)
											Doc.SetPropDirect(propIdx, v);
										else
										{
											Doc.SetPropByIndex(propIdx, v);
											
											// Aggiorna anche la prop corrispondente dei documenti in UI
											// senza cambiare il suo wasUpdated
											IEnumerator ie = UIDocs.GetLoopCollection().GetEnumerator();
											while (ie.MoveNext())
											{
												IDDocument UIDoc = (IDDocument)ie.Current;
												// UI copies also receive the value as their
												// original, and their Updated flag is restored, so
												// the incoming data does not look like an unsaved
												// user edit.
												bool oldU = UIDoc.Updated();
												UIDoc.SetPropByIndex(propIdx, v);
												UIDoc.SetPropOrigValue(propIdx, v);
												UIDoc.set_Updated(oldU);
											}
										}
									}
									else
									{
										// A document is listed once per conflict, while every
										// conflicting property is kept in ConflictPropList for
										// ResyncErrors.
										if (ConflictList.IndexOf(Doc) == -1)
											ConflictList.Add(Doc);
										ConflictPropList.Add(Doc.GetDNA() + "§§§" + propIdx);
									}
								}
							}
						}
					}
				}
				if (!flFastResync)
					Doc.EndTrans();
				
				// Messaggi di errore
				for (int i = 1;;i++)
				{
					// Document-level errors are numbered do_err1, do_err2 and so on; reading stops
					// at the first missing number.
					string err = xn.GetAttribute("do_err" + i);
					if (err == "")
						break;
					IEnumerator ie = UIDocs.GetLoopCollection().GetEnumerator();
					while (ie.MoveNext())
					{
						IDDocument UIDoc = (IDDocument)ie.Current;
						UIDoc.AddDocError(err);
					}
					ErrDoc.AddDocError(err);
					MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 614, "ProcessVariation",
						ErrDoc.GetName(Glb.DO_ALWAYSREFRESH) + ": server error while saving document: " + err);
					retVal = false;
				}
			}
			return retVal;
		}

		// ritorna un oggetto di tipo Doc identificato dal DNA se č in DocMap
		// o se lo crea ex-novo se non lo trova
		public IDDocument GetFromCompleteDNA(string dna, IDMap DocMap, ArrayList DocList, bool create)
		{
			return this.GetFromCompleteDNA(dna, DocMap, DocList, create, false);
		}

		/// <summary>
		/// Resolves a complete DNA one segment at a time. Example: "{a}{b}{c}" is stripped to
		/// "a}{b}{c"; the segments "a", "b" and "c" come out as start moves past each "}{". The
		/// first segment is found in DocMap or loaded through MainFrm.GetFromDNA. Each later
		/// segment is found, or created when create is true, in the collections of the document
		/// found so far. New documents are added to DocMap and DocList for ProcessAndSave.
		/// </summary>
		public IDDocument GetFromCompleteDNA(string dna, IDMap DocMap, ArrayList DocList, bool create, bool SkipLoad)
		{
			IDDocument retVal = null;
			
			// Anything shorter than two characters cannot hold a braced segment and resolves to
			// null.
			if (dna.Length < 2)
				return null;
			if (dna[0] != '{' && dna[dna.Length - 1] != '}')
				return null;
			dna = dna.Substring(1, dna.Length - 2);
			
			// Cerca se č un figlio
			int idx = dna.IndexOf("}{");
			int start = 0;
			
			bool keepSearching = true;
			while (keepSearching)
			{
				keepSearching = false;
				string data = dna.Substring(start);
				if (idx > 0)
				{
					keepSearching = true;
					data = dna.Substring(start, idx - start);
					start = idx + 2;
					idx = dna.IndexOf("}{", idx + 1);
				}

				// Skip del load per tutti i padri
				if (SkipLoad && keepSearching)
					continue;
				
				// With SkipLoad, every segment but the last is skipped by the continue above, so
				// the last segment alone is resolved through GetFromDNA without loading.
				if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
					MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 614, "GetFromCompleteDNA",
						"searching for " + data);
				if (retVal == null)
				{
					// Il primo figlio o papą
					retVal = (IDDocument)DocMap.get_Object(new IDVariant(data));
					if (retVal != null)
					{
						// Significa che č un doc di ErrorMessage che č stato cancellato localmente
						if (retVal.IsDeleted && !keepSearching)
						{
							retVal = MainFrm.GetFromDNA(new IDVariant(data), false, 0, true);
							retVal.Init();
							DocMap.set_Object(new IDVariant(data), retVal);
							DocList.Add(retVal);
						}
					}
					if (retVal == null)
					{
						if (create)
						{
							if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
								MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 615, "GetFromCompleteDNA",
									"creating base object " + data);
							// Documents not found in the database are initialized as new ones
							// unless loading is skipped.
							retVal = MainFrm.GetFromDNA(new IDVariant(data), false, 0, SkipLoad);
							if (retVal != null)
							{
								if (!retVal.Loaded() && !SkipLoad)
									retVal.Init();
								DocMap.set_Object(new IDVariant(data), retVal);
								DocList.Add(retVal);
							}
							else
							{
								if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
									MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 616, "GetFromCompleteDNA",
										"cannot create base object " + data);
								return null;
							}
						}
					}
				}
				else
				{
					// Quando proseguo la ricerca sul dna, faccio un reload poiché l'oggetto completo deve
					// essere accessibile dal DB collegato
					if (retVal.Loaded())
						retVal.LoadFromDB(Glb.DO_DONTLOADUI);

					// Searches every collection of the current parent for a child whose DNA equals
					// this segment.
					bool flFound = false;
					DOMDObj MD = retVal.GetMD();
					for (int i = 1; i <= MD.GetNumColl(); i++)
					{
						IDCollection coll = retVal.GetCollByIndex(i);
						coll.MoveFirst();
						while (!coll.IsEof())
						{
							IDDocument d = coll.GetAt();
							if (d.GetDNA().stringValue() == data)
							{
								if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
									MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 617, "GetFromCompleteDNA",
										"document found in collection " + data);
								// If DocMap already holds a different live instance for this DNA,
								// that instance replaces the one in the collection. Every
								// variation for the same DNA then edits one object.
								IDDocument oldDoc = (IDDocument)DocMap.get_Object(new IDVariant(data));
								if (oldDoc != null && d != oldDoc && !oldDoc.IsDeleted)
								{
									coll.RemoveAt();
									coll.Add(oldDoc);
									coll.Parent().ReconnectChildren(Glb.DO_ALWAYSREFRESH);
									d = oldDoc;
								}
								else
								{
									DocMap.set_Object(new IDVariant(data), d);
								}
								retVal = d;
								flFound = true;
								break;
							}
							coll.MoveNext();
						}
						if (flFound)
							break;
					}
					if (!flFound)
					{
						if (create)
						{
							// The child class comes from the first comma-separated token, cut
							// after the first "|" and then after the first "$". Example: "p|q$R,1"
							// gives "R", which must equal a collection's ChildrenName.
							StringTokenizer st = new StringTokenizer();
							st.setString(new IDVariant(data), new IDVariant(","));
							string name = st.next().stringValue();
							if (name == "")
								return null;
							int p = name.IndexOf("|");
							if (p > -1)
								name = name.Substring(p + 1);
							p = name.IndexOf("$");
							if (p > -1)
								name = name.Substring(p + 1);
							for (int i = 1; i <= MD.GetNumColl(); i++)
							{
								DOMDColl MC = MD.GetColl(i);
								if (MC.ChildrenName == name)
								{
									if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
										MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 618, "GetFromCompleteDNA",
											"creating child document in collection " + data);
									IDCollection coll = retVal.GetCollByIndex(i);
									// A child already created by an earlier variation is reused
									// unless it has since been deleted.
									IDDocument newDoc = (IDDocument)DocMap.get_Object(new IDVariant(data));
									if (newDoc == null || newDoc.IsDeleted)
									{
										newDoc = retVal.CreateDocument(name);
										newDoc.Init();
										DocMap.set_Object(new IDVariant(data), newDoc);
                                    }
									coll.Add(newDoc);
									coll.Parent().ReconnectChildren(Glb.DO_ALWAYSREFRESH);
									retVal = newDoc;
									flFound = true;
									break;
								}
							}
						}
					}
					if (!flFound)
					{
						if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
							MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 619, "GetFromCompleteDNA",
								"no collection can contain " + data);
						return null;
					}
				}
				if (retVal == null)
					keepSearching = false;
			}
			return retVal;
		}
		
		/// <summary>
		/// Builds the server's part of an ss reply and returns the ID that becomes maxid. "on" is
		/// the client's request, used to find attributes the client changed; srvattid is the
		/// highest row before the client's changes were applied.
		/// </summary>
		protected int GetServerVariations(XMLNode rn, string LocalDomain, XMLNode on, int from, 
			int srvattid, IDVariant TS)
		{
			// By default the reply advances the client to the highest non-suspended row, even when
			// nothing is sent.
			int attid = from;
			
			string sql = "select max(ID) from ZZ_SYNC where STATUS NOT IN ('0','1','2')";
			IDCachedRowSet rs = DB.DBO().OpenRS(sql);
			if (rs.RecordCount() > 0)
			{
				rs.MoveFirst();
				attid = rs.Get(1).intValue();
			}

			// With the partner flag off the server sends no rows, but maxid still advances.
			if (!TestSessionFlag(FL_SYNCPARTNER))
				return attid;

			// Cerca se esiste il record ricevuto
			sql = "select ID from ZZ_SYNC where ID = " + from;
			// If the client's pointer row is not in this table (pruned, or the table was
			// recreated), an incremental replay is impossible. Pending class resyncs are dropped
			// in favour of a full download.
			rs = DB.DBO().OpenRS(sql);
			if (rs.RecordCount() == 0)
				// Non esiste il record di attenzione ricevuto in on, l'unico modo di sincronizzarsi č fare il resync completo dopo avr
				// aggiornato il punto di sincronizzazione
				ClassToResync.Clear();
			
			// Se Č stata ripristinata puntare a "0"
			if (rs.RecordCount() == 0 || (LastDocument != "" && ClassToResync.Count == 0))
			{
				// A full download also happens when the client resumes an earlier full resync with
				// no explicit class request.
				rn.SetAttribute("resync", "yes");
				if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
				{
					if (LastDocument != "")
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 620,
							"GetServerVariations", "Continue complete resync from document " + LastDocument);
					else
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 620,
							"GetServerVariations", "Client maxID=" + from + " not found, perform full data download");
				}
				this.GetAllDocuments(rn, LocalDomain.ToString(), TS);
				return attid;
			}
			
			// The domain filter keeps rows whose DOCDOM starts with the client domain, plus rows
			// with no domain; OnSyncFilter may rewrite it. Example: domain "ab" gives DOCDOM like
			// 'ab%' or DOCDOM is null, plus the database's escape clause.
			IDVariant Domain = new IDVariant(LocalDomain);
			IDVariant esc = new IDVariant();
			IDL.LikeEscape(DB.DBaseType(), Domain, esc);
			Domain = new IDVariant(Domain.stringValue() + "%");
			IDVariant Dominio = new IDVariant("DOCDOM like " + IDL.Quote(Domain) 
				+ esc.stringValue() + " or DOCDOM is null");
			MainFrm.OnSyncFilter( new IDVariant(LocalDomain), Dominio );
			
			// Suspended rows ('0', '1' and '2') are never sent.
			string sqlEnd = " and STATUS NOT IN ('0','1','2')";
			if (PreCount)
			{
				sql = "select COUNT(*) from ZZ_SYNC where ID>" + from;
				sql += sqlEnd;
				sql = sql + " and (" + Dominio.stringValue() + ")";
			}
			else
			{
				sql = "select ID, DNA, STATUS, CONTENT from ZZ_SYNC where ID>" + from;
				sql += sqlEnd;
				sql = sql + " and (" + Dominio.stringValue() + ") order by ID";
				// One row beyond the batch is fetched, so the loop below can tell whether more
				// rows remain.
				if (this.MaxDocuments > 0)
					DB.DBO().MaxRows = this.MaxDocuments + 1;
			}

			rs = DB.DBO().OpenRS(sql);
			if (rs.RecordCount() > 0)
				rs.MoveFirst();

			// A precount stores the number of matching rows in TotalDocuments and returns the
			// client's own from, leaving its pointer in place.
			if (PreCount)
			{
				TotalDocuments = rs.Get(1).intValue();
				return from;
			}

			if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 621,
					"GetServerVariations", "Sending " + rs.RecordCount() + " variations to client");
			while (!rs.EOF())
			{
				string ID = rs.Get(1).stringValue();
				string DNA = rs.Get(2).stringValue();
				string Status = rs.Get(3).stringValue();
				string content = rs.Get(4).stringValue();
				int i = 0;
				Int32.TryParse(ID, out i);
				if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
				{
					MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 622, "GetServerVariations", 
						"Send ID=" + ID + ", ST=" + Status + ", dna=" + DNA);
					MainFrm.DTTObj.AddMsgToken("", "Content", content);
				}

				// Collects everything the client sent for this DNA; a local delete on the client
				// reduces it to the single key do_deleted.
				IDMap changed = this.GetChangedAttr(DNA, on);
				// As used below, true means the row is sent; the two checks that follow turn it
				// false.
				bool flSkip = true;
				
				// A document the client just deleted must not be sent back, or the client would
				// restore it.
				if (flSkip && changed.ContainsKey(new IDVariant("do_deleted")))
				{
					// Il documento in this stato non deve assolutamente essere inviato se appena cancellato localmente
					// altrimenti il record verrebbe ripristinato come situazione finale
					if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 623, "GetServerVariations",
							"The client has deleted this document, cannot send data");
					flSkip = false;
				}

				// GetChangedAttr also copies the ss_ attributes, so any client row for this DNA
				// makes the map non-empty. The server's delete is then held back rather than
				// overriding the client's edit.
				if (flSkip && Status == "D" && changed.Size() > 0)
				{
					// Il documento in this stato non deve assolutamente essere inviato se appena cancellato localmente
					// altrimenti il record verrebbe ripristinato come situazione finale
					if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
						MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 624, "GetServerVariations",
							"The client has updated this document, while here is deleted. Cannot send data");
					flSkip = false;
				}

				if (flSkip)
				{
					IDDocument Doc = null;
					DOMDObj MD = null;
					IDDocument Records = null;

					// Native mode emits one <do> per table in the inheritance chain, walking
					// BaseMD. Each row is named by the table's DBCode rather than the DNA.
					if (iNativeSync)
					{
						Doc = this.GetFromCompleteDNA(DNA, new IDMap(), new ArrayList(), true, true);
						Records = Doc;
						MD = Doc.GetMD();
					}

					// Non-native mode runs this body once and leaves through the break below.
					while (MD != null || !iNativeSync)
					{
						// (*OPT2*) Se č native alcune attivitā non devono essere eseguibili, come il caricamento di Constant da RTC per esempio
						if (!iNativeSync || MD.DBCode != null)
						{
							bool valChanged = false;
							XMLNode newrow = rn.AddNewElement("do");
							newrow.SetAttribute("ss_id", ID);
							if (iNativeSync)
								newrow.SetAttribute("ss_dna", MD.DBCode);
							else
								newrow.SetAttribute("ss_dna", DNA);
							if (content != "")
							{
								XMLDoc xd = new XMLDoc();
								if (!xd.LoadFromString(content) && MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
									MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 628, "GetServerVariations", "Parse XML failed");
								XMLNode att = xd.GetNextNode();
								while (att.HasNextAttribute())
								{
									IDVariant nam = new IDVariant();
									IDVariant val = new IDVariant();
									att.GetNextAttribute(nam, val);
									bool add = true;

									// For rows that existed before the client's upload, attributes
									// the client changed are dropped, so the client's value is
									// kept. For rows created by applying that upload, only values
									// differing from what the client sent are returned. Example:
									// the client sent NAME=x and the save produced NAME=x and
									// CODE=7, so only CODE goes back.
									if (i <= srvattid)
										add = !changed.ContainsKey(nam);
									else
									{
										add = !val.Equals(changed.get_Value(nam));
										// Si tratta di un Inserted o in uno stato non conosciuto al server,
										// se esiste il documento sul server invio tutti i valori come Update
										// includendo anche quelli modificati dal server stesso
										if (Status.Equals("I") && changed.Size() > 0)
											Status = "U";
									}

									if (add)
									{
										if (iNativeSync)
										{
											// Native rows name values P1, P2 and so on, counting
											// only properties with a DBCode and skipping inherited
											// non-key base properties. Example: with BaseProps 2,
											// a key property 1, a plain property 2, and property 4
											// lacking a DBCode, property 1 is P1, property 3 is P2
											// and property 5 is P3.
											string checkName = nam.stringValue();
											int propIdx = 0;
											for (int i1 = 1; i1 <= MD.GetNumProp(); i1++)
											{
												DOMDProp prop = MD.GetProp(i1);
												if (prop.DBCode == null || prop.DBCode.Length == 0)
													continue;
												if (i1 <= MD.BaseProps && !prop.PK)
													continue;
												propIdx ++;
												if (checkName == prop.ObjTag)
												{
													newrow.SetAttribute("P" + propIdx, val.stringValue());
													valChanged = true;
													break;
												}
											}
										}
										else
										{
											newrow.SetAttribute(nam.stringValue(), val.stringValue());
											valChanged = true;
										}
									}
									else if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
										MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 625,
											"GetServerVariations", 
											"Purging " + nam.stringValue());
								}
							}
							newrow.SetAttribute("ss_stt", Status);
							// Inserts and updates left with no values are removed rather than sent
							// empty.
							if (!valChanged && (Status == "I" || Status == "U"))
								rn.RemoveNode(newrow);
							else if (iNativeSync)
							{
								// Native deletes and updates also carry the primary key values in
								// the same P numbering, so the client can locate the row.
								if (Status == "D" || Status == "U")
								{
									int propIdx = 0;
									for (int i1 = 1; i1 <= MD.GetNumProp(); i1++)
									{
										DOMDProp prop = MD.GetProp(i1);
										if (prop.DBCode == null || prop.DBCode.Length == 0)
											continue;
										if (i1 <= MD.BaseProps && !prop.PK)
											continue;
										propIdx ++;
										if (prop.PK)
											newrow.SetAttribute("P" + propIdx, ValueToString(Records.GetPropByIndex(i1)));
									}
								}
								// Remembers which metadata was sent under the DNA's first
								// comma-separated part; GetAllMD describes these tables.
								MDMap[Doc.GetDNA().stringValue().Split(new char[]{','})[0]] = MD;
							}
						}
						
						// Se č native, si spostano le variazioni anche di eventuali tabelle ereditate oltre alla madre
						if (!iNativeSync)
							break;

						MD = MD.BaseMD;
						if (MD != null)
						{
							// Crea un oggetto di tipo "figlio, senza passare per il create cosi' da non inserire in UI
							Doc = (IDDocument)System.Activator.CreateInstance(Doc.GetType().BaseType);
							// The base-class instance is attached to the component that owns its
							// namespace, or to this entry point when the type has no namespace.
							WebEntryPoint MF = null;
							if (Doc.GetType().Namespace  != null)
								MF = ((WebEntryPoint)Records.GetMainFrm()).GetCompFromNameSpace(Doc.GetType().Namespace);
							else
								MF = this.MainFrm;
							Doc.SetMainFrm(MF, MF.getIMDB());
						}
					}
				}
				rs.MoveNext();
				// Each sent row uses up one unit of the batch. At zero, completeness is decided by
				// whether the extra fetched row exists, and the last sent ID becomes the returned
				// maxid.
				if (MaxDocuments > 0)
				{
					this.MaxDocuments --;
					if (this.MaxDocuments == 0)
					{
						this.Completed = rs.EOF();
						attid = i;
						break;
					}
				}
			}
			
			return attid;
		}

		/// <summary>
		/// Merges the attributes of every client &lt;do&gt; whose ss_dna equals dna; a later node
		/// overwrites an earlier one. A delete status short-circuits with only do_deleted=true.
		/// </summary>
		protected IDMap GetChangedAttr(string dna, XMLNode org)
		{
			IDMap retVal = new IDMap();
			// The request node is rescanned for each server row, so its cursor is reset first.
			org.Reset();
			while (org.HasNextNode())
			{
				XMLNode xn = org.GetNextNode();
				if (xn.GetAttribute("ss_dna") == dna)
				{
					if (xn.GetAttribute("ss_stt") == "D")
					{
						// Ho trovato un documento cancellato localmente che deve essere ignorato
						retVal.Clear();
						retVal.set_Value(new IDVariant("do_deleted"), IDVariant.TRUE);
						return retVal;
					}
					while (xn.HasNextAttribute())
					{
						IDVariant n = new IDVariant();
						IDVariant v = new IDVariant();
						xn.GetNextAttribute(n, v);
						retVal.set_Value(n, v);
					}
				}
			}
			return retVal;
		}

		protected void ResyncErrors(XMLNode rn)
		{
			// A local list, separate from the class-name field of the same name, that holds the
			// documents to resend.
			ArrayList DocToSync = new ArrayList();

			// Trova tutti i documenti di messaggi di errore tra Doc, collegati via FKey
			foreach (IDDocument Doc in ErrList)
				MDOInit.GetDocErrorList(Doc, DocToSync);
			
			// Ricarica i documenti di messaggi di errore
			if (TestSessionFlag(FL_RESYNCPARTNER))
			{
				// Error documents are reloaded from the database only when the partner resync flag
				// is set.
				foreach (IDDocument Doc in DocToSync)
				{
					Doc.set_Loaded(false);
					Doc.LoadFromDB(Glb.DO_DONTREGISTER);
				}
			}
			
			// Each conflicting property is flagged "Already changed by another user", and its
			// document is resent so the sender sees the value kept here.
			foreach (IDDocument Doc in this.ConflictList)
			{
				string dnaS = Doc.GetDNA().stringValue();
				foreach (string propS in ConflictPropList)
				{
					if (propS.StartsWith(dnaS + "§§§"))
					{
						int propN = 0;
						// Example: an entry "dna§§§4" parses to property 4; a malformed index
						// leaves 0, which is ignored.
						Int32.TryParse(propS.Substring(propS.IndexOf("§§§") + 3), out propN);
						if (propN > 0)
							Doc.SetPropError(propN, "Already changed by another user");
					}
				}
				if (DocToSync.IndexOf(Doc) == -1)
					DocToSync.Add(Doc);
			}

			// Invia la rielaborazione dei documenti di messaggio di errore
			ResyncDocuments(rn, DocToSync, true);
		}
		
		protected void ResyncDocuments(XMLNode rn, ArrayList DocList, bool ShowErrors)
		{
			foreach (IDDocument Doc in DocList)
				this.GetAllDocument(rn, Doc, ShowErrors);
		}

		/// <summary>
		/// Stops after the first class that exhausts the batch, because Completed turns false and
		/// the client will call again.
		/// </summary>
		protected void GetAllDocuments(XMLNode rn, string LocalDomain, IDVariant TS)
		{
			foreach (string DocClass in DocToSync)
			{
				GetAllDocumentClass(rn, LocalDomain, DocClass, TS);
				if (!Completed)
					break;
			}
		}

		protected void GetAllDocument(XMLNode rn, IDDocument Doc, bool ShowErrors)
		{
			DOMDObj MD = Doc.GetMD();

			IDDocument Records = Doc;
			while (MD != null)
			{
				// (*OPT2*) Se č native alcune attivitā non devono essere eseguibili, come il caricamento di Constant da RTC per esempio
				if (!iNativeSync || MD.DBCode != null)
				{
					XMLNode row = rn.AddNewElement("do");
					row.SetAttribute("ss_id", "0");
					row.SetAttribute("ss_dna", iNativeSync ? MD.DBCode : GetCompleteDNA(Doc));
					if (Doc.Deleted())
						row.SetAttribute("ss_stt", "D");
					else
						row.SetAttribute("ss_stt", "I");

					if (iNativeSync)
						MDMap[Records.GetDNA().stringValue().Split(new char[]{','})[0]] = MD;

					BitArray bf = (BitArray)DontSyncMap.get_Object(new IDVariant(Doc.TypeName()));
					if (bf == null)
					{
						DontSync(Doc, 0);
                        Doc.GetNamedPropertyValue("DO_DONTSYNC");
						bf = (BitArray)DontSyncMap.get_Object(new IDVariant(Doc.TypeName()));
					}
					// propIdx counts only properties that pass the native filter; it numbers the P
					// attributes when the class is FastResync.
					int propIdx = 0;
					for (int i = 1; i <= MD.GetNumProp(); i++)
					{
						IDVariant v = Doc.GetPropByIndex(i);
						DOMDProp prop = MD.GetProp(i);
						if (iNativeSync)
						{
							if (prop.DBCode == null || prop.DBCode.Length == 0)
								continue;
							if (i <= MD.BaseProps && !prop.PK)
								continue;
						}
						propIdx ++;
						if (bf == null || bf[i - 1])
						{
							// Null values are omitted, and the receiver reset them before
							// applying. When errors are being shown without the partner resync
							// flag, the values are left out too and only error attributes go.
							if (v.Type != IDVariant.vNULL)
								if (!ShowErrors || TestSessionFlag(FL_RESYNCPARTNER))
									row.SetAttribute(MD.FastResync ? "P" + propIdx : prop.ObjTag, 
										Glb.HTMLEncode(ValueToString(v), false, false, true));
							if (ShowErrors)
							{
								string Err = Doc.GetPropError(i);
								if (Err != null)
								{
									// "1" lets the receiver build a separate error copy, while "2"
									// puts the errors on its existing document without saving it.
									row.SetAttribute("ss_err", TestSessionFlag(FL_RESYNCPARTNER) ? "1" : "2");
									row.SetAttribute(prop.ObjTag + "_err", Glb.HTMLEncode(Err));
								}
							}
						}
					}
					// Messaggi di errore sul documento
					if (ShowErrors)
					{
						ArrayList DocErr = new ArrayList();
						Doc.GetDocErrors(DocErr);
						if (DocErr.Count > 0)
						{
							int j = 1;
							row.SetAttribute("ss_err", TestSessionFlag(FL_RESYNCPARTNER) ? "1" : "2");
							foreach(string err in DocErr)
							{
								row.SetAttribute("do_err" + j, err);
								j ++;
							}
						}
					}
				}
				
				// Se č native, si spostano le variazioni anche di eventuali tabelle ereditate oltre alla madre
				if (!iNativeSync)
					break;

				MD = MD.BaseMD;
				if (MD != null)
				{
					// Crea un oggetto di tipo "figlio, senza passare per il create cosi' da non inserire in UI
					Records = (IDDocument)System.Activator.CreateInstance(Records.GetType().BaseType);
					WebEntryPoint MF = null;
					if (Records.GetType().Namespace  != null)
						MF = ((WebEntryPoint)Doc.GetMainFrm()).GetCompFromNameSpace(Records.GetType().Namespace);
					else
						MF = this.MainFrm;
					Records.SetMainFrm(MF, MF.getIMDB());
				}
			}
		}
		
		
		/// <summary>
		/// Looks through every open form's frames, in panels with a collection, a single document,
		/// or tree root nodes, for documents of the same type and DNA as Doc.
		/// </summary>
		protected IDCollection GetUIDocs(IDDocument Doc)
		{
			IDCollection retVal = new IDCollection();
			for (int i = 0; i < this.MainFrm.StackForm.Count; i++)
			{
				WebForm f = (WebForm)this.MainFrm.StackForm[i];
				foreach (AFrame jf in f.Frames)
				{
					if (jf != null)
					{
						WebFrame c = jf.Content;
						if (c != null)
						{
							if (c is IDPanel)
							{
								if ( ((IDPanel)c).pCollection() != null )
								{
									IEnumerator ieList = ((IDPanel)c).pCollection().GetLoopCollection().GetEnumerator();
									while (ieList.MoveNext())
									{
										IDDocument d = (IDDocument)ieList.Current;
										this.SearchForDocs(retVal, d, Doc);
									}
								}
								else if ( ((IDPanel)c).pDocument() != null )
								{
									this.SearchForDocs(retVal, ((IDPanel)c).pDocument(), Doc);
								}
							}
							if (c is ATree)
							{
								foreach (ATreeNode node in ((ATree)c).Nodes)
								{
									if (node.Doc != null && node.Parent == null)
										this.SearchForDocs(retVal, node.Doc, Doc);
								}
							}
						}
					}
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Returns true at the first match in a branch, descending only into collections whose
		/// child type is the searched type.
		/// </summary>
		protected bool SearchForDocs(IDCollection c, IDDocument DocToSearch, IDDocument DocToFind)
		{
			if ( DocToSearch.TypeName() == DocToFind.TypeName() 
				&& DocToSearch.GetDNA().stringValue() == DocToFind.GetDNA().stringValue())
			{
				// La casistica del WasUpdated, Deleted, Inserted non interessa
				// si possono ignorare per differenti motivi in diversi punti negli attuali
				// flussi di lavoro
				c.Add(DocToSearch, null, true, false);
				return true;
			}
			
			DOMDObj MD = DocToSearch.GetMD();
			for (int i = 1; i <= MD.GetNumColl(); i++)
			{
				DOMDColl MC = MD.GetColl(i);
				if (MC.ChildrenName == DocToFind.TypeName())
				{
					IDCollection coll = DocToSearch.GetCollByIndex(i);
					IEnumerator ieList = coll.GetLoopCollection().GetEnumerator();
					while (ieList.MoveNext())
					{
						IDDocument childrenDoc  = (IDDocument)ieList.Current;
						if (this.SearchForDocs(c, childrenDoc, DocToFind))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Asks every panel that shows documents to redraw their error markers.
		/// </summary>
		protected void UpdatePanels()
		{
			for (int i = 0; i < this.MainFrm.StackForm.Count; i++)
			{
				WebForm f = (WebForm)this.MainFrm.StackForm[i];
				foreach (AFrame jf in f.Frames)
				{
					if (jf != null)
					{
						WebFrame c = jf.Content;
						if (c != null)
						{
							if (c is IDPanel)
							{
								if (((IDPanel)c).pCollection() != null
									|| ((IDPanel)c).pDocument() != null)
									((IDPanel)c).DumpDOErrors();
							}
						}
					}
				}
			}
		}
		
		// Esegue una query sul server e ritorna il risultato come IDCachedRowSet
		public IDCachedRowSet Query(IDVariant Command)
		{
			return this.Query(Command, null);
		}

		/// <summary>
		/// Sends &lt;qry cmd&gt; with one &lt;par val&gt; per parameter and returns the server's
		/// rowset. Returns null when the server is unreachable or reports cancel or error. A reply
		/// with another root still returns the empty rowset.
		/// </summary>
		public IDCachedRowSet Query(IDVariant Command, IDArray Params)
		{
			if (!CheckSyncServer())
				return null;
			IDCachedRowSet RetVal = new IDCachedRowSet();
			StringBuilder packet = new StringBuilder();
			packet.Append("<qry username=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientUsername) + "\" ");
			packet.Append("password=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientPassword) + "\" ");
			packet.Append("cmd=\"" + com.obrivia.ids.Glb.HTMLEncode(Command.stringValue()) + "\">");
			if (Params != null)
			{
				foreach (IDVariant d in Params.GetNative())
				{
					packet.Append("<par val=\"" + com.obrivia.ids.Glb.HTMLEncode(d.stringValue()) + "\"/>");
				}
			}
			packet.Append("</qry>");

			IDMap idm = new IDMap();
			idm.set_Value(new IDVariant("SYNCDATA"), new IDVariant(packet.ToString()));
			idm.set_Value(new IDVariant("WCI"), new IDVariant("SYNC"));
			idm.set_Value(new IDVariant("FTR"), new IDVariant(ResponseFormat));
			idm.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("TEXT"));
			if (this.ConnectionTimeout > 0)
				idm.set_Value(new IDVariant("ID_TIMEOUT"), new IDVariant(ConnectionTimeout));
			
			System.DateTime RequestTS = System.DateTime.Now;
			IDVariant ris = IDL.HttpRequest(MainFrm, new IDVariant(this.ServerURL), idm);
			System.DateTime EndRequestTS = System.DateTime.Now;
			MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 604, "SyncService.Query", 
				"Received " + ris.stringValue().Length + " bytes from server");
			if (ris.stringValue().Length < Glb.MAX_LOG_CONTENT && MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
				MainFrm.DTTObj.AddMsgToken("", "Content", ris.stringValue());

			if (ResponseFormat != IDL.RESPONSE_XML
				&& ris.stringValue().StartsWith("<"))
				ResponseFormat = IDL.RESPONSE_XML;

			XMLDoc xd = new XMLDoc();
			if (!xd.LoadFromString(ris.stringValue(), ResponseFormat))
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 628, "SyncService.Query", "Parse XML failed");
			XMLNode rootNode = xd.GetRootNode();
			if (rootNode != null && rootNode.Name() == "qry")
			{
				UpdateElapdedTimes(rootNode, (int)((EndRequestTS.Ticks - RequestTS.Ticks)/10000));
				if (!CheckResponse(rootNode, "SyncService.Query"))
					return null;
				// The XML format carries the rowset HTML-encoded in the rs attribute; the other
				// format carries it as child nodes, mirroring ExecQuery.
				if ( ResponseFormat == IDL.RESPONSE_XML )
					RetVal.LoadFromXML(Glb.HTMLDecode(rootNode.GetAttribute("rs"), true), true);
				else
					RetVal.LoadFromXMLNode(rootNode);
			}
			MainFrm.DTTObj.AddQuery("SyncService.Query", "Query: " + Command.stringValue(),
				"SyncService.Query", DTTQuery.ST_SELECT, Command.ToString());
			MainFrm.DTTObj.AddDBDataSource(RetVal, new StringBuilder(Command.ToString()));
			MainFrm.DTTObj.EndQuery("SyncService.Query");
			return RetVal;
		}
		
		/// <summary>
		/// Server side of Query: gathers the par values and lets OnSyncQuery fill the rowset, which
		/// is encoded in the format the client asked for.
		/// </summary>
		protected void ExecQuery(XMLNode ris, XMLNode rn, IDVariant ClientDomain, int Format)
		{
			IDCachedRowSet RetVal = new IDCachedRowSet();
			IDVariant Command = new IDVariant( rn.GetAttribute("cmd") );
			IDArray Params = new IDArray();
			while (rn.HasNextNode())
			{
				XMLNode par = rn.GetNextNode();
				if (par.Name() == "par")
					Params.add_Value(new IDVariant( par.GetAttribute("val") ));
			}
			this.MainFrm.OnSyncQuery(Command, Params, ClientDomain, RetVal);
			
			if ( Format == IDL.RESPONSE_XML )
				ris.SetAttribute("rs", com.obrivia.ids.Glb.HTMLEncode(RetVal.SaveToXML(true)));
			else 
				RetVal.SaveToXMLNode(ris);
		}

		public bool SyncDocument(IDDocument Doc)
		{
			return SyncDocument(Doc, Glb.DO_ORIG_MAXLEVEL);
		}

		public bool SyncCollection(IDCollection Coll)
		{
			return SyncCollection(Coll, Glb.DO_ORIG_MAXLEVEL);
		}

		/// <summary>
		/// Wraps one document in a temporary collection, so a single request covers it.
		/// </summary>
		public bool SyncDocument(IDDocument Doc, int NumLevel)
		{
			IDCollection c = new IDCollection();
			c.Add(Doc, null, true, false);
			return SyncCollection(c, NumLevel);
		}

		/// <summary>
		/// Asks the server for the current content of each document's DNA and loads each reply into
		/// the document with the same DNA. Returns false only when the server is unreachable or
		/// reports cancel or error.
		/// </summary>
		public bool SyncCollection(IDCollection Coll, int NumLevel)
		{
			if (!CheckSyncServer())
				return false;
			StringBuilder packet = new StringBuilder();
			packet.Append("<sc username=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientUsername) + "\" ");
			packet.Append("password=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientPassword) + "\" ");
			packet.Append("numlev=\"" + NumLevel + "\">");

			foreach (IDDocument Doc in Coll.GetLoopCollection())
			{
				packet.Append("<do dna=\"" + com.obrivia.ids.Glb.HTMLEncode(Doc.GetDNA()) + "\"/>");
			}
			packet.Append("</sc>");
			
			IDMap idm = new IDMap();
			idm.set_Value(new IDVariant("SYNCDATA"), new IDVariant(packet.ToString()));
			idm.set_Value(new IDVariant("WCI"), new IDVariant("SYNC"));
			idm.set_Value(new IDVariant("FTR"), new IDVariant(ResponseFormat));
			idm.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("TEXT"));
			if (this.ConnectionTimeout > 0)
				idm.set_Value(new IDVariant("ID_TIMEOUT"), new IDVariant(ConnectionTimeout));
			System.DateTime RequestTS = System.DateTime.Now;
			IDVariant ris = IDL.HttpRequest(MainFrm, new IDVariant(this.ServerURL), idm);
			System.DateTime EndRequestTS = System.DateTime.Now;
			MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 604, "SyncCollection", 
				"Received " + ris.stringValue().Length + " bytes from server");
			if (ris.stringValue().Length < Glb.MAX_LOG_CONTENT && MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
				MainFrm.DTTObj.AddMsgToken("", "Content", ris.stringValue());

			if (ResponseFormat != IDL.RESPONSE_XML
				&& ris.stringValue().StartsWith("<"))
				ResponseFormat = IDL.RESPONSE_XML;

			XMLDoc xd = new XMLDoc();
			if (!xd.LoadFromString(ris.stringValue(), ResponseFormat))
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 628, "SyncCollection", "Parse XML failed");
			XMLNode rootNode = xd.GetRootNode();

			if (rootNode != null && rootNode.Name() == "sc")
			{
				UpdateElapdedTimes(rootNode, (int)((EndRequestTS.Ticks - RequestTS.Ticks)/10000));
				if (!CheckResponse(rootNode, "SyncCollection"))
					return false;
				while (rootNode.HasNextNode())
				{
					XMLNode node = rootNode.GetNextNode();
					if (node.Name() == "do")
					{
						string key = node.GetAttribute("dna");
						// Matching is linear per reply node, and the first document with that DNA
						// wins.
						foreach (IDDocument Doc in Coll.GetLoopCollection())
						{
							if (Doc.GetDNA().stringValue() == key)
							{
								Doc.LoadFromXML(Glb.HTMLDecode(node.GetAttribute("cnt"), true), false);
								break;
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Server side of SyncCollection. Documents outside the client's domain are left out of the
		/// reply. A document that could not be loaded is marked deleted first, so the client
		/// receives its deletion.
		/// </summary>
		protected void ExecSyncCollection(XMLNode ris, XMLNode rn, IDVariant ClientDomain)
		{
			int NumLevel = 0;
			Int32.TryParse(rn.GetAttribute("numlev"), out NumLevel);
			
			while (rn.HasNextNode())
			{
				XMLNode node = rn.GetNextNode();
				if (node.Name() == "do")
				{
					string DNA = node.GetAttribute("dna");
					IDDocument Doc = this.MainFrm.GetFromDNA(new IDVariant(DNA), false, NumLevel);
					if (Doc != null && VerifyDocDomain(Doc, ClientDomain.stringValue()))
					{
						if (!Doc.Loaded())
							Doc.set_Deleted(true);
                        string Content = Doc.SaveToXML(false);
						XMLNode data = ris.AddNewElement("do");
						data.SetAttribute("dna", DNA);
						data.SetAttribute("cnt", Glb.HTMLEncode(Content));
					}
				}
			}
		}

		public bool ReleaseLock( IDDocument Doc )
		{
			return GetLock(Doc, new IDVariant(), false);
		}
		
		public bool GetLock( IDDocument Doc, IDVariant ErrMsg )
		{
			return GetLock(Doc, ErrMsg, true);
		}

		public bool GetLock( IDDocument Doc )
		{
			return GetLock(Doc, new IDVariant(), true);
		}

		/// <summary>
		/// Asks the server to take (get="1") or release (get="0") the lock on the document's DNA.
		/// Returns the server's ris flag and puts its err text in ErrMsg. Returns false without
		/// touching ErrMsg when the server is unreachable or reports cancel or error.
		/// </summary>
		public bool GetLock( IDDocument Doc, IDVariant ErrMsg, bool flGet )
		{
			if (!CheckSyncServer())
				return false;

			// Returns false to indicate an Error
			bool retVal = false;
			StringBuilder packet = new StringBuilder();
			packet.Append("<gl username=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientUsername) + "\" ");
			packet.Append("password=\"" + com.obrivia.ids.Glb.HTMLEncode(ClientPassword) + "\" ");
			packet.Append("get=\"" + (flGet ? "1" : "0") + "\" ");
			packet.Append("dna=\"" + com.obrivia.ids.Glb.HTMLEncode(Doc.GetDNA()) + "\">");
			packet.Append("</gl>");
			
			IDMap idm = new IDMap();
			idm.set_Value(new IDVariant("SYNCDATA"), new IDVariant(packet.ToString()));
			idm.set_Value(new IDVariant("WCI"), new IDVariant("SYNC"));
			idm.set_Value(new IDVariant("FTR"), new IDVariant(ResponseFormat));
			idm.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("TEXT"));
			if (this.ConnectionTimeout > 0)
				idm.set_Value(new IDVariant("ID_TIMEOUT"), new IDVariant(ConnectionTimeout));
			
			System.DateTime RequestTS = System.DateTime.Now;
			IDVariant ris = IDL.HttpRequest(MainFrm, new IDVariant(this.ServerURL), idm);
			System.DateTime EndRequestTS = System.DateTime.Now;
			MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, "", 604, "GetLock", 
				"Received " + ris.stringValue().Length + " bytes from server");
			if (ris.stringValue().Length < Glb.MAX_LOG_CONTENT && MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
				MainFrm.DTTObj.AddMsgToken("", "Content", ris.stringValue());

			if (ResponseFormat != IDL.RESPONSE_XML
				&& ris.stringValue().StartsWith("<"))
				ResponseFormat = IDL.RESPONSE_XML;

			XMLDoc xd = new XMLDoc();
			if (!xd.LoadFromString(ris.stringValue(), ResponseFormat))
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 628, "GetLock", "Parse XML failed");
			XMLNode rootNode = xd.GetRootNode();
			if (rootNode != null && rootNode.Name() == "gl")
			{
				UpdateElapdedTimes(rootNode, (int)((EndRequestTS.Ticks - RequestTS.Ticks)/10000));
				if (!CheckResponse(rootNode, "GetLock"))
					return false;
				retVal = rootNode.GetAttribute("ris") == "1";
				ErrMsg.set( new IDVariant( Glb.HTMLDecode(rootNode.GetAttribute("err"), true) ) );
			}
			return retVal;
		}
		
		protected void ExecGetLock(XMLNode ris, XMLNode rn, IDVariant ClientDomain)
		{
			string DNA = rn.GetAttribute("dna");
			IDDocument Doc = this.MainFrm.GetFromDNA(new IDVariant(DNA), false, 0);
			// The result starts as failure, so an unknown document or one from another domain
			// answers ris="0".
			ris.SetAttribute("ris", "0");
			if (Doc != null && VerifyDocDomain(Doc, ClientDomain.stringValue()))
			{
				if (rn.GetAttribute("get") == "1")
				{
					IDVariant ErrMsg = new IDVariant();
					bool Success = Doc.GetLock( Glb.DO_ORIG_MAXLEVEL, "", ErrMsg );
					ris.SetAttribute("ris", Success ? "1" : "0");
					ris.SetAttribute("err", Glb.HTMLEncode(ErrMsg.stringValue()));
					Doc.set_Locked(false);	// Ho acquisito il lock ma non voglio "mantenerlo"
				}
				else
				{
					Doc.set_Locked(true);	// the lock was kept by the get="1" request, not by this instance
					bool Success = Doc.ReleaseLock(Glb.DO_ORIG_MAXLEVEL);
					ris.SetAttribute("ris", Success ? "1" : "0");
				}
			}
		}

		/// <summary>
		/// Walks from the document up through its parents to the first non-empty domain and
		/// requires it to start with the client domain. Example: client "ab" accepts "abc" but
		/// rejects "ax". An empty client domain, or no domain on the chain, accepts everything.
		/// </summary>
		protected bool VerifyDocDomain(IDDocument doc, string ClientDomain)
		{
			for (IDDocument Doc = doc; Doc != null && ClientDomain != ""; Doc = Doc.Parent())
			{
				string DocDomain = GetDomain(Doc).stringValue();
				if (DocDomain != "")
				{
					if (!DocDomain.StartsWith(ClientDomain))
					{
						this.MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 610, "VerifyDocDomain", doc.GetName(Glb.DO_ALWAYSREFRESH) +
							": client domain " + ClientDomain +	" cannot be match with document domain " + DocDomain + ". The document won't be processed");
						return false;
					}
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// Copies this service's classes into Dest, each prefixed with this component's namespace
		/// and "$".
		/// </summary>
		public void AppendTo(SyncService Dest)
		{
			for (int i = 0; i < this.DocToSync.Count; i++)
				Dest.AddDocToSync(MainFrm.CompNameSpace + "$" + (string)DocToSync[i]);
		}

		/// <summary>
		/// TS is compared against a literal built with Glb.ToSql, so rows written with no TS are
		/// not matched by the comparison.
		/// </summary>
		public void DeleteOldVariations()
		{
			if (this.MaxAge <= 0)
				return;
			IDVariant d = IDL.Sub(IDL.Now(), new IDVariant(MaxAge));
			string sql = "delete from ZZ_SYNC where ID>1 and TS<" + com.obrivia.ids.Glb.ToSql(d, DB.DBaseType(), DB.DBO() );
			DB.DBO().Execute(sql);
		}
		
		/// <summary>
		/// Dates are written as "yyyy-MM-dd HH:mm:ss" with explicit separators, so the text does
		/// not depend on the current culture.
		/// </summary>
		private string ValueToString(IDVariant v)
		{
			if (v.Type == IDVariant.vNULL)
				return NULL_Marker;
			if (v.Type == IDVariant.vDATE)
			{
				System.Globalization.DateTimeFormatInfo direct=new System.Globalization.DateTimeFormatInfo();
				direct.TimeSeparator = ":";
				direct.DateSeparator = "-";
				return v.dateValue().ToString("yyyy-MM-dd HH:mm:ss", direct);
			}
			return v.stringValue();
		}
		/// <summary>
		/// Fails when no URL is set. Inside the shell, with a positive CheckServer, it also fails
		/// when the server does not answer within that many seconds.
		/// </summary>
		public bool CheckSyncServer()
		{
			if (this.ServerURL == "")
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 629, "CheckSyncServer", "No sync server specified");
				return false;
			}
			if (this.MainFrm.ShellObject != null && this.MainFrm.ShellObject.IsInsideShell() && this.CheckServer > 0)
			{
				if (!this.MainFrm.ShellObject.IsServerReachable(new IDVariant(this.ServerURL), new IDVariant(this.CheckServer)))
				{
					MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 629, "CheckSyncServer", "Sync server " + this.ServerURL
						+ " was not reached in " + this.CheckServer + " seconds");					
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Keys are upper-cased, so lookups ignore the GUID's letter case.
		/// </summary>
		public void SetRTCDB(string AppGUID, IDBObject RtcDB)
		{
			RTCDB[AppGUID.ToUpper()] = RtcDB;
		}

		public IDVariant GetHash()
		{
			return GetHash(false);
		}

		public IDVariant GetHash(bool recalc)
		{
			return new IDVariant();
		}

		public IDVariant GetTimestamp()
		{
			return GetTimestamp(false);
		}

		public IDVariant GetTimestamp(bool recalc)
		{
			return new IDVariant();
		}

		// Invia i dati relativi alle tabelle RTC e RTCU per l'applicazione in esame
		protected void ExecSyncRTC(XMLNode ris, XMLNode rn, int Format)
		{
			// Server side of the rtc request: for the application, language, group and user in the
			// request, returns one RTCU_<table> element per listed table. The whole reply is then
			// reduced to a hash check.
			IDVariant Application = new IDVariant( rn.GetAttribute("app") );
			IDVariant Lang = new IDVariant( rn.GetAttribute("lang") );
			IDVariant Group = new IDVariant( rn.GetAttribute("gid") );
			IDVariant User = new IDVariant( rn.GetAttribute("uid") );
			IDVariant OldHash = new IDVariant( rn.GetAttribute("hash") );

			IDBObject RtcDB = (IDBObject)RTCDB[Application.stringValue().ToUpper()];
			if (RtcDB == null)
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 600, "ExecSyncRTC",
					"Can't locate DB for application " + Application.stringValue());
				return;
			}
			// The table names are joined into RTC_ and RTCU_ table names, so each one needs both
			// tables in the RTC database, except ErrorMessages, which needs only RTCU_.
			ArrayList tables = new ArrayList();
			tables.Add("Applications");
			tables.Add("Books");
			tables.Add("ButtonBars");
			tables.Add("CmdSets");
			tables.Add("Commands");
			tables.Add("Constants");
			tables.Add("Enums");
			tables.Add("ErrorMessages");
			tables.Add("Forms");
			tables.Add("Graphs");
			tables.Add("Indicators");
			tables.Add("PanelFields");
			tables.Add("PanelGroups");
			tables.Add("Panels");
			tables.Add("Reports");
			tables.Add("RoleItems");
			tables.Add("Roles");
			tables.Add("RptBoxes");
			tables.Add("RptSpans");
			tables.Add("Sections");
			tables.Add("SubForm");
			tables.Add("Tabbeds");
			tables.Add("TemplatePages");
			tables.Add("Timers");
			tables.Add("TreeItems");
			tables.Add("Trees");
			tables.Add("VStyles");

			try
			{
				for (int d = 0; d < tables.Count; d++)
				{
					string tblName = (string)tables[d];
					IDCachedRowSet rowSet = new IDCachedRowSet();
					string sqlcmd = "";
					if (!tblName.Equals("ErrorMessages"))
					{
						// Every original row is joined to its user override with the outer-join
						// syntax of the RTC database's class.
						if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassMSAccess)
							sqlcmd = "select U.*, O.RTC_Form from RTC_" + tblName + " O left join RTCU_" 
								+ tblName + " U on O.RTC_Guid = U.RTC_Guid" + " where ";
						else if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassOracle)
							sqlcmd = "select U.*, O.RTC_Form from RTC_" + tblName + " O, RTCU_" + tblName
								+ " U where O.RTC_Guid = U.RTC_Guid(+) and ";
						else
							sqlcmd = "select U.*, O.RTC_Form from RTC_" + tblName + " O left outer join RTCU_" 
								+ tblName + " U on O.RTC_Guid = U.RTC_Guid" + " where ";
						if (tblName.Equals("PanelFields"))
						{
							string subst = "";
							if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassMSAccess)
								subst = "IIF (O.RTC_MaxAutoShow = -1, -1, NULL)";
							else if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassOracle)
								subst = "CASE WHEN O.RTC_MaxAutoShow = -1 THEN -1 ELSE to_number(NULL) END";
							else
								subst = "CASE WHEN O.RTC_MaxAutoShow = -1 THEN -1 ELSE NULL END";
							// Offset 12 is just after "select U.*, ", so the computed
							// RTC_StaticWithTitle column is inserted before the other columns.
							sqlcmd = sqlcmd.Insert(12, subst + " as RTC_StaticWithTitle, ");
						}
						else if (tblName.Equals("Constants"))
						{
							// Constants list their columns one by one, so each value can fall back
							// from the user override to the original.
							sqlcmd = "select U.RTC_Guid, U.RTC_Language, U.RTC_Group, U.RTC_User, ";

							string subst = "";
							if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassMSAccess)
								subst = "IIF(ISNULL($1), $2 ,$1)";
							else if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassOracle)
								subst = "NVL($1, $2)";
							else if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassSQLServer)
								subst = "ISNULL($1, $2)";
							else if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == 32)
								subst = "{fn IFNULL($1,$2) }";
							else
								subst = "COALESCE($1, $2)";

							foreach (String name in new String[]{"RTC_Name", "RTC_Description", "RTC_Length",
									"RTC_Value", "RTC_Scale", "RTC_Icon", "RTC_Parent", "RTC_Sequence",
									"RTC_IsNull", "RTC_DataType", "RTC_VStyle"})
							{
								// Example: for RTC_Name the default branch adds
								// "COALESCE(U.RTC_Name, O.RTC_Name) as RTC_Name, ".
								sqlcmd = sqlcmd + subst.Replace("$1", "U." + name).Replace("$2", "O." + name) + " as " + name + ", ";
							}
							sqlcmd = sqlcmd + "O.RTC_Name as RTC_Name2, ";

							if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassMSAccess)
								sqlcmd = sqlcmd + "O.RTC_Form from RTC_" + tblName + " O left join RTCU_" 
									+ tblName + " U on O.RTC_Guid = U.RTC_Guid" + " where ";
							else if (Glb.ClassDB(MainFrm.RTCObj.DB.DBType) == Glb.dbClassOracle)
								sqlcmd = sqlcmd + "O.RTC_Form from RTC_" + tblName + " O, RTCU_" + tblName
									+ " U where O.RTC_Guid = U.RTC_Guid(+) and ";
							else
								sqlcmd = sqlcmd + "O.RTC_Form from RTC_" + tblName + " O left outer join RTCU_" 
									+ tblName + " U on O.RTC_Guid = U.RTC_Guid" + " where ";
						}
						// Group and user are forced to integers, and the language is quoted.
						// Applications and Constants are further restricted to this application,
						// and Constants also keep rows with no form.
						sqlcmd = sqlcmd + "U.RTC_Language = " + IDL.Quote(Lang) + " and U.RTC_Group = " + Group.intValue()
							+ " and U.RTC_User = " + User.intValue();
						if (tblName.Equals("Applications"))
							sqlcmd = sqlcmd + " and O.RTC_Form = " + IDL.Quote(Application);
						else if (tblName.Equals("Constants"))
							sqlcmd = sqlcmd + " and (O.RTC_Form = " + IDL.Quote(Application) + " or O.RTC_Form is NULL)";
						sqlcmd += " order by U.RTC_Parent, U.RTC_Sequence";
					}
					else
						sqlcmd = "select U.* from RTCU_" + tblName + " U where U.RTC_Language = " + IDL.Quote(Lang) + " and U.RTC_Group = " + Group.intValue()
							+ " and U.RTC_User = " + User.intValue();
					rowSet.setCommand(sqlcmd);
					rowSet.execute(null, RtcDB.DBO());
					XMLNode elm_rtc = ris.AddNewElement("RTCU_" + tblName);
					if (Format == IDL.RESPONSE_XML)
						elm_rtc.SetAttribute("rs", Glb.HTMLEncode(rowSet.SaveToXML(true)));
					else
						rowSet.SaveToXMLNode(elm_rtc);
				}
			}
			catch (Exception Ex)
			{
				MainFrm.DTTObj.AddException("", "SyncService::ExecSyncRTC",
					"Error while loading RTC data", Ex);
			}

			// The RTC connection is closed after the loop, whether or not a table query failed.
			RtcDB.CloseConnection(false);

			// The reply is hashed with CalculateETag, and its first and last characters are
			// removed. If the result matches the client's hash regardless of case, all data
			// children are removed; otherwise the new hash is returned upper-cased.
			string hash = MainFrm.CalculateETag(System.Text.Encoding.Default.GetBytes(ris.SaveToString()));
			hash = hash.Substring(1, hash.Length - 2);
			if (String.Compare(hash, OldHash.stringValue(), true) == 0)
			{
				while (ris.HasNextNode())
					ris.RemoveNode(ris.GetNextNode());
			}
			else
				ris.SetAttribute("hash", hash.ToString().ToUpper());
		}

		/// <summary>
		/// A "canceled" value of "yes" or any non-empty "error" on the reply root fails the call
		/// and logs the HTML-decoded text.
		/// </summary>
		private bool CheckResponse(XMLNode rootNode, string functName)
		{
			string canceled = rootNode.GetAttribute("canceled");
			if (canceled != null && canceled == "yes")
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_WARNING, "", 605, functName,
					"Synchronization canceled by the server");
				return false;
			}
			string error = rootNode.GetAttribute("error");
			if (error != null && error.Length > 0)
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 605, functName,
					"Synchronization failed with error: " + Glb.HTMLDecode(error, true));
				return false;
			}
			return true;
		}
		
		// Manda in sincronizzazione le marshalling definition
		protected void GetAllMD(XMLNode rn)
		{
			// Each new <md> element is moved in front of the previous one, so all of them precede
			// the <do> rows. pk lists 1-based positions in the same P numbering. Example: key
			// properties first and third among the counted ones give pk "1,3".
			XmlNode prevNode = rn.GetNode().FirstChild;
			foreach (string DNA in MDMap.Keys)
			{
				DOMDObj MD = (DOMDObj)MDMap[DNA];
				XMLNode mdNode = rn.AddNewElement("md");
				rn.GetNode().InsertBefore(mdNode.GetNode(), prevNode);
				prevNode = mdNode.GetNode();
				mdNode.SetAttribute("table", MD.DBCode);
				string pk = "";
				string dbcodes = "";
				string dt = "";
				int j = 0;
				for (int i = 1; i <= MD.GetNumProp(); i++)
				{
					DOMDProp prop = MD.GetProp(i);
					if (prop.DBCode == null || prop.DBCode.Length == 0)
						continue;
					if (i <= MD.BaseProps && !prop.PK)
						continue;
					j++;
					if (prop.PK)
						pk += (pk.Length > 0 ? "," : "") + j;
					dbcodes += (dbcodes.Length > 0 ? "," : "") + prop.DBCode;
					dt += (dt.Length > 0 ? "," : "") + Glb.ClassDT(prop.DataType);
				}
				mdNode.SetAttribute("pk", pk);
				mdNode.SetAttribute("dbcodes", dbcodes);
				mdNode.SetAttribute("types", dt);
				mdNode.SetAttribute("dna", DNA);
			}
		}

		/// <summary>
		/// Clears the schema cache if asked, stores the totals, dumps error documents to the log
		/// when tracing is on, then fires OnEndSynchronization. Panels are refreshed only if the
		/// handler leaves Cancel false and some table changed.
		/// </summary>
		public void EndSynchronization(bool Success, bool ResetSchemaCache, IDArray TablesChanged)
		{
			EndSynchronization(Success, ResetSchemaCache, TablesChanged, -1, -1);
		}

		public void EndSynchronization(bool Success, bool ResetSchemaCache, IDArray TablesChanged, int TotalDocs, int TotalChg)
		{
			if (ResetSchemaCache)
				MainFrm.SchemaCache.Clear();
			this.TotalDocuments = TotalDocs;
			this.TotalChanges = TotalChg;
			
			if (MainFrm.DTTObj.Level > 0)
			{
				IDCollection ServerErrors = new IDCollection();
				IDCollection ClientErrors = new IDCollection();
				GetAllDocsInError(ServerErrors, ClientErrors);
				ServerErrors.MoveFirst();
				while (!ServerErrors.IsEof())
				{
					IDDocument Doc = ServerErrors.GetAt();
					DumpDocErrors(Doc, true);
					ServerErrors.MoveNext();
				}
				ClientErrors.MoveFirst();
				while (!ClientErrors.IsEof())
				{
					IDDocument Doc = ClientErrors.GetAt();
					DumpDocErrors(Doc, false);
					ClientErrors.MoveNext();
				}
			}
			
			IDVariant Cancel = new IDVariant(0);
			MainFrm.DTTObj.AddMsg(DTTEngine.DTT_INFO, null, 640, "SyncService.EndSynchronization",
				"Native synchronization terminated: fire OnEndSynchronization event");
			this.MainFrm.OnEndSynchronization(new IDVariant(Success), Cancel, TablesChanged);
			if (Cancel.isFalse() && TablesChanged.Size() > 0)
				this.RefreshPanels(TablesChanged);
		}

		/// <summary>
		/// Skips panels with no query, IMDB panels, panels being edited and panels with unsaved
		/// changes. Other panels re-query when their master table is in TablesChanged. Document
		/// panels also match any table in their BaseMD chain and then re-query or reload through
		/// their master panel.
		/// </summary>
		public void RefreshPanels(IDArray TablesChanged)
		{
			for (int i = 0; i < this.MainFrm.StackForm.Count; i++)
			{
				WebForm f = (WebForm)this.MainFrm.StackForm[i];
				foreach (AFrame jf in f.Frames)
				{
					if (jf != null)
					{
						WebFrame c = jf.Content;
						if (c != null)
						{
							if (c is IDPanel)
							{
								if (((IDPanel)c).bQueries(0) == null || ((IDPanel)c).IsIMDB()
									|| ((IDPanel)c).Status() == Glb.PS_UPDATE || ((IDPanel)c).IsContentModified())
									continue;
								if (!((IDPanel)c).IsDO())
								{
									if (TablesChanged.FindValue(new IDVariant(((IDPanel)c).GetMasterTable(0)), true).intValue() != IDArray.NOTFOUND)
									{
										((IDPanel)c).RefreshQuery(this.MainFrm);
									}
								} 
								else
								{
									IDDocument Doc = ((IDPanel)c).bQueries(0).DocTempl;
									if (Doc == null) Doc = ((IDPanel)c).bQueries(0).DocFilter;
									if (Doc == null) Doc = MainFrm.CreateDocument(((IDPanel)c).GetMasterTable(0));
									if (Doc == null) continue;
									
									bool flUpd = false;
									for (DOMDObj MD = Doc.GetMD(); MD != null; MD = MD.BaseMD)
									{
										if (TablesChanged.FindValue(new IDVariant(MD.DBCode), true).intValue() != IDArray.NOTFOUND)
										{
											flUpd = true;
											break;
										}
									}
									if (!flUpd)
										continue;
									
									if(((IDPanel)c).bQueries(0).IsMasterDO)
									{
										((IDPanel)c).RefreshQuery(MainFrm);
									} 
									else if(((IDPanel)c).MasterPanelIdx != 0 && ((IDPanel)c).bQueries(0).IDColl != null)
									{
										((IDPanel)c).bQueries(0).IDColl.set_Loaded(false);
										((IDPanel)c).CheckMasterDocument(true);
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Copies the document's suspended rows back as I, U or D rows with new IDs, then deletes
		/// the suspended originals. The pattern "%{" + DNA + "}" matches complete DNAs ending with
		/// this document's segment. Example: DNA "b" matches "{a}{b}" but not "{a}{b}{c}". Returns
		/// true when the tables are missing; failures are logged and return false.
		/// </summary>
		public bool ResumeDocSync(IDDocument Doc)
		{
			// Ripristina i dati originali delle variazioni di storico di Doc, cancellando
			// quelle di stato P(ini) dalla tabella ZZ_SYNC
			try
			{
				if (!CheckTables())
					return true;
				string DNA = Doc.GetDNA().stringValue();
				string createNew = "insert into ZZ_SYNC(STATUS, DNA, DOCDOM, CONTENT) select ";

				if (com.obrivia.ids.Glb.ClassDB(DB.DBaseType()) == Glb.dbClassMSAccess)
					createNew += "IIF(STATUS='0', 'I', IIF(STATUS='1', 'U', 'D'))";
				else
					createNew += "CASE WHEN STATUS='0' THEN 'I' WHEN STATUS='1' THEN 'U' ELSE 'D' END";
				createNew += ", DNA, DOCDOM, CONTENT from ZZ_SYNC where DNA LIKE ? and STATUS IN ('0','1','2')";

				MainFrm.DTTObj.AddQuery("SyncService.ResumeDocSync", Doc.GetName(Glb.DO_ALWAYSREFRESH)
					+ ": Resuming variations", "SyncService.ResumeDocSync", DTTQuery.ST_INSERT, createNew);
				MainFrm.DTTObj.AddParameter("", "", "DNA", DNA);
				IDPreparedStatement ips = new IDPreparedStatement(true);
				ips.SetCommand(createNew);
				ips.AddParameter(new IDVariant("%{" + DNA + "}"));
				DB.DBO().ExecuteIDPS(ips, false);
				MainFrm.DTTObj.EndQuery("SyncService.ResumeDocSync");

				string sql = "delete from ZZ_SYNC where DNA LIKE ? and STATUS IN ('0','1','2')";
				MainFrm.DTTObj.AddQuery("SyncService.ResumeDocSync", Doc.GetName(Glb.DO_ALWAYSREFRESH)
					+ ": Deleting temporary variations", "SyncService.ResumeDocSync", DTTQuery.ST_DELETE, sql);
				MainFrm.DTTObj.AddParameter("", "", "DNA", DNA);
				ips = new IDPreparedStatement(true);
				ips.SetCommand(sql);
				ips.AddParameter(new IDVariant("%{" + DNA + "}"));
				DB.DBO().ExecuteIDPS(ips, false);
				MainFrm.DTTObj.EndQuery("SyncService.ResumeDocSync");
				return true;
			}
			catch(Exception ex)
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 601,
					"SyncService.ResumeDocSync", "Unable to resume variation of " + Doc.GetName(Glb.DO_ALWAYSREFRESH) + ": " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Example: a 800 ms round trip with elapsedMS 300 adds 300 to server time and 500 to
		/// network time. A missing attribute adds nothing; a non-numeric one makes int.Parse throw.
		/// </summary>
		protected void UpdateElapdedTimes(XMLNode RootNode, int HttpRequestMS)
		{
			if (RootNode.GetAttribute("elapsedMS").Length > 0)
			{
				int sMS = int.Parse(RootNode.GetAttribute("elapsedMS"));

				ServerElapsedTime += sMS;
				NetworkElapsedTime += HttpRequestMS - sMS;
			}
		}
		
		/// <summary>
		/// Fills the three outputs with the accumulated milliseconds. Throws in native mode while
		/// client time is still zero.
		/// </summary>
		public void GetElapsedTimes( IDVariant ServerTime, IDVariant NetworkTime, IDVariant ClientTime ) {
			if (this.NativeSync() && this.ClientElapsedTime == 0)
				throw new Exception("Not supported outside the Native Shell");
			ServerTime.set( new IDVariant( this.ServerElapsedTime ) );
			NetworkTime.set( new IDVariant( this.NetworkElapsedTime ) );
			ClientTime.set( new IDVariant( this.ClientElapsedTime ) );
		}

		/// <summary>
		/// Prefers the known or counted total and falls back to the number of documents processed;
		/// -1 means neither is known.
		/// </summary>
		public int GetTotalDocuments()
		{
			if ( TotalDocuments != -1 )
				return TotalDocuments;
			return ProcessedDocs;
		}
		
		/// <summary>
		/// Client errors are copied only when ServerErrList exists, that is after a SyncToServer
		/// run has started; exceptions are ignored.
		/// </summary>
		public void GetAllDocsInError(IDCollection ServerErrors, IDCollection ClientErrors)
		{
			try
			{
				if (ServerErrList != null)
				{
					foreach (IDDocument Doc in ServerErrList)
						ServerErrors.Add(Doc);
					foreach (IDDocument Doc in ErrList)
						ClientErrors.Add(Doc);
				}
			}
			catch(Exception) { }
		}

		/// <summary>
		/// Logs each document-level error, then each property error with the property's UI name,
		/// labelled as server or client according to ServerSide.
		/// </summary>
		protected void DumpDocErrors(IDDocument Doc, bool ServerSide)
		{
			ArrayList DocErr = new ArrayList();
			Doc.GetDocErrors(DocErr);
			for (int i = 0; i< DocErr.Count; i++)
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 614, "DumpDocErrors",	
					Doc.GetName(Glb.DO_ALWAYSREFRESH) + ": " + (ServerSide ? "server" : "client") + " error while saving document: "
					+ DocErr[i]);

			DOMDObj MD = Doc.GetMD();
			for (int i = 1; i <= MD.GetNumProp(); i++)
			{
				string Err = Doc.GetPropError(i);
				if (Err != null)
					MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 614, "DumpDocErrors",
						Doc.GetName(Glb.DO_ALWAYSREFRESH) + ": " + (ServerSide ? "server" : "client") + " error while saving document: "
						+ "property " + MD.GetProp(i).UIName + ": " + Err);
			}
		}
	}
}
