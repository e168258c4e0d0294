using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Reflection;
using System.Runtime.CompilerServices;
using src.RDBWS;
using com.obrivia;
using com.obrivia.ids;

namespace com.obrivia {
    /// <summary>
    /// Wrapper around the connection classes of different database engines
    /// </summary>
    [Serializable]
    public sealed class IDConnection {
        /// <summary>
        /// The connection
        /// </summary>
        [NonSerialized]
        private IDbConnection IntCon;
        /// <summary>
        /// The assembly that contains the db connection
        /// </summary>
        internal Assembly DrvAss;
        /// <summary>
        /// The database object that contains this connection
        /// </summary>
        public IDBObject Parent;
        /// <summary>
        /// More details about the ADO.NET driver
        /// </summary>
        public String IntConDrvDetails;
        /// <summary>
        /// Type of db connected, according to Glb.DBType_* constants
        /// </summary>
        public int DBType = -1;
        /// <summary>
        /// If true, all strings transferred with this database driver will be unicode
        /// </summary>
        public bool Unicode;
        /// <summary>
        /// Determines if the "LIMIT" keyword is correctly supported by the db connected. 
        /// (In Sybase, Oracle and others "LIMIT" doesn't work).
        /// For the ones who support it, this parameter must be set to true.
        /// </summary>
        public bool UseLimitClause = true;
        /// <summary>
        /// Current transaction
        /// </summary>
        [NonSerialized]
        public IDbTransaction Transaction;
        /// <summary>
        /// Maxrows for the next select
        /// </summary>
        public int MaxRows;
        /// <summary>
        /// Most sort columns a query takes (as the report engine's sort)
        /// </summary>
        public const int MAX_COLUMNS = 32;
        /// <summary>
        /// A counter of iDBTransactions, used to count nested transactions
        /// </summary>
        public int TransCount;
        /// <summary>
        /// Records affected by a query 
        /// </summary>
        public int iRecordsAffected;
        /// <summary>
        /// Used to manage sqlite databases
        /// </summary>
        public IDCachedRowSet sqlite_masterRS;
        /// <summary>
        /// Timeout in seconds to allocate for any Query/Stored Procedures without specified timeout
        /// </summary>
        int IntCommandTimeout = 30;
        /// <summary>
        /// Timeout in seconds to allocate for connection
        /// </summary>
        int IntConnectTimeout = -1;
        public bool UseAS400Date;
        /// <summary>
        /// Strings to be substituted in any SQL before the execution
        /// </summary>
        private ArrayList QuerySubstSrc = new ArrayList();
        /// <summary>
        /// Substituting strings
        /// </summary>
        private ArrayList QuerySubstVal = new ArrayList();
        /// <summary>
        /// Default transaction isolation for this connection,
        /// as defined by java.sql.Connection.TRANSACTION_*)
        /// </summary>
        public int TransactionIsolation = 2;
        /// <summary>
        /// Wrapper to interact with Glb Remote WS
        /// </summary>
        internal src.RDBWS.Service RemoteWS; // it's not null when we work in RDB mode
        /// <summary>
        /// simple crypted password, to send it over the network
        /// </summary>
        internal string RemoteWS_CryptPwd;
        /// <summary>
        /// in RDB mode, know if we are connected to the remote database
        /// </summary>
        internal bool RemoteWS_IsOpen;

        /// <summary>
        /// Default constructor
        /// </summary>
        public IDConnection() {
        }

        /// <summary>
        /// Remove any query substituting string
        /// </summary>
        public void ClearSubstitutions()
        {
            QuerySubstSrc.Clear();
            QuerySubstVal.Clear();
        }

        /// <summary>
        /// Add a substituting pair
        /// </summary>
        public void AddSubstitution(String Src, String Val)
        {
            // A duplicate Src updates the existing pair in place instead of adding a second one,
            // so each source string is replaced only once.
            int i = this.QuerySubstSrc.IndexOf(Src);
            if (i > -1)
            {
                this.QuerySubstVal[i] = Val;
                return;
            }
            this.QuerySubstSrc.Add(Src);
            this.QuerySubstVal.Add(Val);
        }

        /// <summary>
        /// Return the query taking account of all the substitution pairs
        /// </summary>
        public String ApplySubstitutions(String QrySrc)
        {
            // The fast path applies only when no substitutions are set and no limit is needed.
            // Otherwise the query is rebuilt.
            if (QuerySubstSrc.Count==0)
            {
                // Is adding LIMIT required?
                if (MaxRows == 0 || !UseLimitClause)
                    return QrySrc;
            }

            StringBuilder sb = new StringBuilder(QrySrc);
            System.Collections.IEnumerator iterSrc = this.QuerySubstSrc.GetEnumerator();
            System.Collections.IEnumerator iterVal = this.QuerySubstVal.GetEnumerator();

            // The two lists are kept in parallel by AddSubstitution, so index i of each forms one
            // pair. Replacements run in insertion order, so a later pair can rewrite text produced
            // by an earlier one.
            while ((iterSrc.MoveNext()) && (iterVal.MoveNext()))
            {
                String Src = (String)iterSrc.Current;
                String Val = (String)iterVal.Current; 
                sb.Replace(Src, Val);
            }

            // Only statements that start with "select", in any case, are limited. Leading
            // whitespace or a WITH clause skips the limit, and MaxRows is still reset by the
            // caller.
            if (UseLimitClause && MaxRows > 0 && QrySrc.StartsWith("select", StringComparison.InvariantCultureIgnoreCase)) {
                AddMaxRowsClause(sb);
            }

            return sb.ToString(); 
        }

        /// <summary>
        /// Insert a "LIMIT "+MaxRows sentence into the SQL code passed
        /// </summary>
        /// <param name="sql"></param>
        private void AddMaxRowsClause(StringBuilder sql) {
            // The row limit syntax is chosen per engine class. For an engine class not listed here
            // the SQL comes back unchanged.
            switch (Glb.ClassDB(DBType)) {
                case 408: // SQL Server
                    // "set rowcount" stays on the session until it is reset, so the trailing "set
                    // rowcount 0" is required to keep later statements unlimited. For example,
                    // MaxRows=10 wraps the query in "set rowcount 10" and "set rowcount 0".
                    sql.Insert(0, "set rowcount " + MaxRows + "\n");
                    sql.Append("\nset rowcount 0");
                    break;
                case 65: // OleDb
                    int start = "select".Length;
                    string cmd = sql.ToString();
                    if (cmd.StartsWith("select distinct", StringComparison.InvariantCultureIgnoreCase)) {
                        start = "select distinct".Length;
                    }
                    // TOP must come right after SELECT or SELECT DISTINCT. For example, "select
                    // distinct a from t" with MaxRows=5 becomes "select distinct top 5  a from t".
                    sql.Insert(start, " top " + MaxRows + " ");
                    break;
                case 16384: // Postgres
                case 32768: // MySql
                case 65536: // Sqlite
                    sql.Append(" limit " + MaxRows);
                    break;
                case 12288: // DB2
                    sql.Append(" fetch first " + MaxRows + " rows only");
                    break;
                case 3590: // Oracle
                    // rownum is applied to an outer query, so the limit comes after the inner
                    // query's ORDER BY instead of before it.
                    sql.Insert(0, "select * from (");
                    sql.Append(") where rownum<=" + MaxRows);
                    break;
            }
        }
        
        /// <summary>
        /// Set the timeout to allocate for any Query/Stored Procedures without specified timeout
        /// </summary>
        /// <param name="t"></param>
        public void set_CommandTimeout(IDVariant t) {
            IntCommandTimeout = t.intValue();
        }

        /// <summary>
        /// Set the timeout to allocate for the connection
        /// </summary>
        /// <param name="t"></param>
        public void set_ConnectionTimeout(IDVariant t) {
            IntConnectTimeout = t.intValue();
        }

        /// <summary>
        /// Get the timeout to allocate for any Query/Stored Procedures without specified timeout
        /// </summary>
        public IDVariant CommandTimeout() {
            return new IDVariant((long)IntCommandTimeout);
        }

        /// <summary>
        /// Get the timeout to allocate for the connection
        /// </summary>
        public IDVariant ConnectionTimeout() {
            return new IDVariant((long)IntConnectTimeout);
        }

        /// <summary>
        /// Get the number of records affected in the last query
        /// </summary>
        public int RecordsAffected() {
            return iRecordsAffected;
        }

        /// <summary>
        /// Get the query optimization setting (only available in native platforms, not in web, not in remote)
        /// </summary>
        public int CacheQueries() {
            throw new Exception("CacheQueries not supported outside the Native Shell");
        }

        /// <summary>
        /// Set the query optimization setting (only available in native platforms, not in web, not in remote)
        /// </summary>
        public void set_CacheQueries(int c) {
            throw new Exception("CacheQueries not supported outside the Native Shell");
        }
        
        /// <summary>
        /// Is the connection opened?
        /// </summary>
        /// <returns></returns>
        public bool IsOpen() {
            if (RemoteWS != null)
                return RemoteWS_IsOpen;
            else
                return IntCon != null && IntCon.State != ConnectionState.Closed;
        }

        /// <summary>
        /// Start a transaction. If a transaction is already active, the new one will be nested
        /// </summary>
        public void BeginTrans() {
            if (RemoteWS != null) {
                RemoteWS.BeginTrans();
            } else if (Transaction == null) {
                // Only one real database transaction exists per connection. TransCount counts
                // begins and ends, but nesting is rejected here.
                Transaction = IntCon.BeginTransaction(ConvertTrIso());
            } else {
                throw new Exception("Nested transaction not allowed");
            }
            // TransCount is incremented only when no exception was thrown, including in remote
            // mode, where nesting is left to the service.
            TransCount++;
        }

        /// <summary>
        /// Commit a transaction
        /// </summary>
        public void CommitTrans() {
            if (RemoteWS != null) {
                RemoteWS.CommitTrans();
            } else if (Transaction != null) {
                Transaction.Commit();
                Transaction = null;
            } else {
                throw new Exception("No pending transaction");
            }
            TransCount--;
        }

        /// <summary>
        /// Rollback a transaction
        /// </summary>
        public void RollbackTrans() {
            if (RemoteWS != null) {
                RemoteWS.RollbackTrans();
            } else if (Transaction != null) {
                Transaction.Rollback();
                Transaction = null;
            } else {
                throw new Exception("No pending transaction");
            }
            TransCount--;
        }

        /// <summary>
        /// Convert the TransactionIsolation integer constant to the C# based IsolationLevel
        /// </summary>
        private IsolationLevel ConvertTrIso() {
            // The values follow the java.sql.Connection TRANSACTION_* numbering. Any other value
            // falls back to ReadCommitted.
            switch (this.TransactionIsolation) {
                case 1: return IsolationLevel.ReadUncommitted;
                case 2: return IsolationLevel.ReadCommitted;
                case 4: return IsolationLevel.RepeatableRead;
                case 8: return IsolationLevel.Serializable;
                default: return IsolationLevel.ReadCommitted;
            }
        }

        /// <summary>
        /// Use a remote http database
        /// </summary>
        /// <param name="URL">URL of remote Glb WS engine</param>
        public void SetRemote(string URL) {
            SetRemote(URL, null);
        }

        /// <summary>
        /// Use a remote http database
        /// </summary>
        /// <param name="URL">URL of remote Glb WS engine</param>
        /// <param name="CryptPwd">Password used to communicate encrypted with remote Glb WS engine</param>
        public void SetRemote(string URL, string CryptPwd) {
            // An empty or null password is replaced with a fixed default, so both sides share the
            // same key when none is given.
            if (CryptPwd == null || CryptPwd.Length == 0)
                CryptPwd = "<default-remote-crypt-password>";
            this.RemoteWS = new Service();
            this.RemoteWS.Url = URL;
            this.RemoteWS_CryptPwd = CryptPwd;
            // The cookie container keeps the web service session across calls. Init, the
            // transactions and the queries rely on reaching the same server-side state.
            this.RemoteWS.CookieContainer = new System.Net.CookieContainer();
        }

        /// <summary>
        /// Reset RDB mode
        /// </summary>
        public void SetLocal() {
            this.RemoteWS = null;
            this.RemoteWS_CryptPwd = null;
            this.RemoteWS_IsOpen = false;
        }

        /// <summary>
        /// Execute without returning a RS
        /// </summary>
        public void Execute(StringBuilder SQL)  {
            Execute(SQL.ToString());
        }

        /// <summary>
        /// Execute without returning a RS
        /// </summary>
        public void Execute(string SQL) {
            int iRC = 0;
            if (RemoteWS != null) {
                SimpleCrypter crypter = new SimpleCrypter();
                iRC = RemoteWS.Execute(crypter.Encrypt(RemoteWS_CryptPwd, ApplySubstitutions(SQL)), IntCommandTimeout, MaxRows);
            } else {
                IDbCommand cm = IntCon.CreateCommand();
                // If A transaction has already been started from the developer
                // we must avoid to start a new one
                bool bJustUseTrans = Transaction != null;
                // When TransactionIsolation is not 2 (ReadCommitted), each statement gets its own
                // transaction at the configured level. A transaction started by the caller is
                // reused and left open.
                if (bJustUseTrans == false) {
                    if (TransactionIsolation != 2) {
                        BeginTrans();
                    }
                }

                cm.Transaction = Transaction;
                // MaxRows is a one-shot setting for the next select. It is cleared here before
                // ApplySubstitutions, so a plain Execute never gets a limit clause, while the
                // remote path above still passes it.
                MaxRows = 0;
                try {
                    cm.CommandTimeout = IntCommandTimeout;
                } catch {
                    // not supported by all db drivers
                }
                cm.CommandText = ApplySubstitutions(SQL);
                try {
                    iRC = cm.ExecuteNonQuery();
                } finally {
                    //  If A transaction has already been started from the developer
                    // we must avoid to commit
                    if (bJustUseTrans == false) {
                        if (TransactionIsolation != 2) {
                            CommitTrans();
                        }
                    }
                }
            }
            // SQL Server's set identity_insert reports no rows of its own. Skipping it keeps the
            // count from the previous real statement.
            if (!SQL.StartsWith("set identity_insert")) {
                this.iRecordsAffected = iRC;
            }
        }

        /// <summary>
        /// Execute and return a RS (RTSegm style)
        /// CAUTION!!! IT MUST RETURN a NEW DataSet, in (New Data.IDCachedRowSet()) form
        /// </summary>
        public IDCachedRowSet OpenRSR(StringBuilder SQL) {
            return OpenRSR(SQL.ToString());
        }

        /// <summary>
        /// Execute and return a RS (RTSegm style)
        /// CAUTION!!! IT MUST RETURN a NEW DataSet, in (New Data.IDCachedRowSet()) form
        /// </summary>
        public IDCachedRowSet OpenRSR(string SQL)
        {
            IDCachedRowSet rs = new IDCachedRowSet();
            if (RemoteWS != null) {
                SimpleCrypter crypter = new SimpleCrypter();
                DataSet ds = RemoteWS.OpenRS(crypter.Encrypt(RemoteWS_CryptPwd, ApplySubstitutions(SQL)), MaxRows);
                // The remote service returns a DataSet. Only its first table is used.
                rs.populate(ds.Tables[0]);
                MaxRows = 0;
            } else {
                IDbCommand cmd = IntCon.CreateCommand();
                try {
                    cmd.CommandTimeout = IntCommandTimeout;
                } catch {
                    // not supported by all db drivers
                }
                cmd.CommandText = ApplySubstitutions(SQL);
                // If A transaction has already been started from the developer
                // we must avoid to start a new one
                bool bJustUseTrans = Transaction != null;
                if (bJustUseTrans == false) {
                    if (this.TransactionIsolation != 2) {
                        BeginTrans();
                    }
                }
                cmd.Transaction = Transaction;
                IDataReader dr = null;
                // The limit is handed to the row set before MaxRows is cleared, so it applies to
                // this query only.
                rs.setMaxRows(MaxRows);
                MaxRows = 0;
                try {
                    dr = cmd.ExecuteReader();
                    rs.populate(dr);
                    dr.Close();
                } finally {
                    // If A transaction has already been started from the developer
                    // we must avoid to commit
                    if (bJustUseTrans == false) {
                        if (this.TransactionIsolation != 2) {
                            CommitTrans();
                        }
                    }
                }
            }
            // Force a movetofirst, if the rs is not empty
            if (rs.EOF() == false)
                rs.MoveFirst();

            return rs;
        }

        /// <summary>
        /// Execute and return a RS (RTSegm style)
        /// CAUTION!!! IT MUST RETURN a NEW DataSet, in (New Data.IDCachedRowSet()) form
        /// </summary>
        public IDCachedRowSet OpenRS(StringBuilder SQL) {
            return OpenRS(SQL.ToString());
        }
        
        /// <summary>
        /// Execute and return a RS (RTSegm style)
        /// CAUTION!!! IT MUST RETURN a NEW DataSet, in (New Data.IDCachedRowSet()) form
        /// </summary>
        public IDCachedRowSet OpenRS(string SQL) {
            // Prepare the RS
            IDCachedRowSet rs = new IDCachedRowSet();
            // Substitutions and the LIMIT clause are applied here, using the current MaxRows,
            // before the row set executes, so MaxRows is cleared only after the limit has been
            // built into the command.
            rs.setCommand(ApplySubstitutions(SQL)); // Apply substitutions
            rs.setMaxRows(MaxRows);
            // Execute the Query and return the RS
            rs.execute(null, this);
            MaxRows = 0;
            return rs;
        }

        /// <summary>
        /// Open the connection to the database
        /// </summary>
        /// <param name="ConnString">ADO.NET connection string, or others syntax such as DRIVER={SQL SERVER}; SERVER=xxx; DATABASE=xxx (ODBC style)</param>
        /// <param name="UserName">Used if ConnString doesn't specify the User</param>
        /// <param name="Password">Used if ConnString doesn't specify the Password</param>
        /// <param name="DBTyp">Database type, as defined by Glb.DBType_* constants</param>
        /// <returns>True if connection is successfull</returns>
        public bool Open(String ConnString, String UserName, String Password, int DBTyp) {
            bool rc = false;
            // DBType is set before anything else, so remote mode and the later engine switches all
            // see the requested type.
            DBType = DBTyp;
            if (RemoteWS != null) {
                // In remote mode the service is initialised only once per open. The credentials
                // are encrypted before they are sent.
                if (!RemoteWS_IsOpen) {
                    SimpleCrypter crypter = new SimpleCrypter();
                    RemoteWS.Init(crypter.Encrypt(RemoteWS_CryptPwd, ConnString), crypter.Encrypt(RemoteWS_CryptPwd, UserName), crypter.Encrypt(RemoteWS_CryptPwd, Password), DBType);
                    RemoteWS_IsOpen = true;
                }
                return true;
            }
            // An empty connection string returns false without throwing. Other failures throw.
            if (ConnString.Length == 0) {
                return (false);
            }

            // if FILE=, then extract the connecion string from the file
            if (ConnString.ToUpper().StartsWith("FILE NAME=") || ConnString.ToUpper().StartsWith("FILE=")) {
                try {
                    // The path is everything after the first '='. The file's lines are joined with
                    // no separator, and lines starting with ';' (comments) or '[' (sections) are
                    // skipped, so each line must end its own entries with ';'.
                    ConnString = ConnString.Substring(ConnString.IndexOf("=") + 1);
                    using (StreamReader s = new StreamReader(ConnString)) {
                        ConnString = "";
                        String l;
                        while ((l = s.ReadLine()) != null) {
                            l = (l.Length > 0 && l[0] == ';') ? "" : l;
                            l = (l.Length > 0 && l[0] == '[') ? "" : l;
                            ConnString += l;
                        }
                        s.Close();
                    }
                } catch (System.Exception ex) {
                    Console.Error.WriteLine("[IDConnection::Open] Can't open connection (FILE): " + ex.Message + "\n" + ex.StackTrace);
                    Console.Error.Flush();
                    throw ex;
                }
            }

            // if OLEDB connection and we need something different from OLEDB, skip "PROVIDER=XX" from conn string
            if (ConnString.ToUpper().StartsWith("PROVIDER=")) {
                if (Glb.ClassDB(DBType) != 65 &&
                        Glb.ClassDB(DBType) != 32) {
                    // The "Provider=..." entry is dropped for drivers other than OleDb and ODBC,
                    // which reject it. Only the text up to the first ';' is removed.
                    ConnString = ConnString.Substring(ConnString.IndexOf(';') + 1);
                }
            }

            String LangUid = "";
            String LangPwd = "";
            String ConTmOut = "Connection Timeout=";
            switch (Glb.ClassDB(DBType)) {
                case 65:   // OleDb
                case 408:  // SQL Server
                case 3590: // Oracle
                    LangUid = "User ID=";
                    LangPwd = "Password=";
                    break;
                case 12288: // DB2
                    // and DB2UDB, special connection parameters
                    if (DBType == 8192) {
                        LangUid = "User ID=";
                        LangPwd = "Password=";
                    } else {
                        LangUid = "Uid=";
                        LangPwd = "Pwd=";
                    }
                    break;
                case 32:    // ODBC
                case 16384: // Postgres
                case 32768: // MySql
                    LangUid = "Uid=";
                    LangPwd = "Pwd=";
                    if (Glb.ClassDB(DBType) == Glb.DBC_POSTGRES) ConTmOut = "Timeout="; // Npgsql's name for it
                    break;
            }
            // If the two (or three) entries are not specified, the developer will pass
            // the missing informations as parameters in the constructor.
            if (UserName.Length > 0 && ConnString.ToUpper().IndexOf(LangUid.ToUpper()) == -1)
                ConnString += ";" + LangUid + UserName;
            if (Password.Length > 0 && ConnString.ToUpper().IndexOf(LangPwd.ToUpper()) == -1)
                ConnString += ";" + LangPwd + Password;
            // A negative IntConnectTimeout, with -1 as the default, leaves the driver's own
            // default in place.
            if (IntConnectTimeout >= 0 && ConnString.ToUpper().IndexOf(ConTmOut.ToUpper()) == -1)
                ConnString += ";" + ConTmOut + IntConnectTimeout;
            try {
                IntConDrvDetails = null;
                switch (Glb.ClassDB(DBType)) {
                    case 3590: // Oracle
                        IntCon = MyOracleConnection(ConnString);
                        // The native Oracle drivers are preferred. The System.Data.OracleClient
                        // provider is used only when neither assembly loads.
                        if (IntCon == null) {
                            IntCon = new OracleConnection(ConnString);
                            IntConDrvDetails = "Microsoft Oracle Driver";
                        }
                        break;
                    case 32768: // MySql
                        IntCon = MySqlConnection(ConnString);
                        IntConDrvDetails = "MySql Driver";
                        break;
                    case 32: // ODBC
                        IntCon = new OdbcConnection(ConnString);
                        IntConDrvDetails = "ODBC Driver";
                        break;
                    case 16384: // Postgres
                        IntCon = MyPostgresConnection(ConnString);
                        IntConDrvDetails = "Postgres Driver";
                        break;
                    case 12288: // DB2
                        if (DBType == 8192) {
                            IntCon = DB2Connection(ConnString); 
                            IntConDrvDetails = "DB2UDB Driver";
                        } else {
                            IntCon = new OdbcConnection(ConnString);
                            IntConDrvDetails = "ODBC Driver";
                        }
                        break;
                    case 65: // OleDb
                        IntCon = new OleDbConnection(ConnString);
                        IntConDrvDetails = "OleDB Driver";
                        break;
                    case 408: // SQL Server
                        IntCon = new SqlConnection(ConnString);
                        IntConDrvDetails = "SqlServer Driver";
                        break;
                    case 65536: // Sqlite
                        IntCon = SqliteConnection(ConnString);
                        IntConDrvDetails = "Sqlite Driver";
                        break;
                }
                IntCon.Open();
                // If a pending transaction is open already, rollback
                if (Transaction != null) {
                    Transaction.Rollback();
                    Transaction = null;
                }
                FixConnection();
                rc = true;
            } catch (System.Exception ex) {
                Console.Error.WriteLine("[IDConnection::Open] Can't open connection: " + ex.Message + "\n" + ex.StackTrace);
                Console.Error.Flush();
                throw ex;
            }
            return (rc);
        }

        private void FixConnection() {
            if (Glb.ClassDB(DBType) == 16384) {
                try {
                    // Execute clears MaxRows, so it is saved and restored to keep any limit the
                    // caller set before Open.
                    int olmaxrows = this.MaxRows;
                    // bytea values are made to come back in escape format rather than hex, for the
                    // code that reads them.
                    this.Execute("SET bytea_output = 'escape'");
                    this.MaxRows = olmaxrows;
                } catch (System.Exception) {
                    // giving permission to execute this command is difficult, better not throwing an exception
                }
            }
        }

        /// <summary>
        /// Load Mono or Net dependent SqliteConnection
        /// </summary>
        /// <param name="ConnString"></param>
        /// <returns>IDbConnection or null, if unable to load</returns>
        public IDbConnection SqliteConnection(String ConnString) {
            // DrvAss is cached on the first load and reused by every loader. Once one driver's
            // assembly is loaded, a connection for another engine type looks up its type in the
            // wrong assembly.
            if (DrvAss == null)
                DrvAss = Assembly.LoadWithPartialName("System.Data.SQLite");
            if (DrvAss == null) // Mono's own provider: the same classes as Mono.Data.Sqlite.Sqlite*
                DrvAss = Assembly.LoadWithPartialName("Mono.Data.Sqlite");
            object cnstr = DrvAss.CreateInstance(DrvAss.GetName().Name == "Mono.Data.Sqlite" ? "Mono.Data.Sqlite.SqliteConnection" : "System.Data.SQLite.SQLiteConnection", false, BindingFlags.CreateInstance, null, new object[] { ConnString }, null, null);
            return (IDbConnection)cnstr;
        }

        /// <summary>
        /// Load MySql native connection
        /// </summary>
        /// <param name="ConnString"></param>
        /// <returns>IDbConnection or null, if unable to load</returns>
        public IDbConnection MySqlConnection(String ConnString) {
            if (DrvAss == null)
                DrvAss = Assembly.LoadWithPartialName("MySql.Data");
            object cnstr = DrvAss.CreateInstance("MySql.Data.MySqlClient.MySqlConnection", false, BindingFlags.CreateInstance, null, new object[] { ConnString }, null, null);
            return (IDbConnection)cnstr;
        }

        /// <summary>
        /// Load DB2 native connection
        /// </summary>
        /// <param name="ConnString"></param>
        /// <returns>IDbConnection or null, if unable to load</returns>
        public IDbConnection DB2Connection(String ConnString) {
            if (DrvAss == null)
                DrvAss = Assembly.LoadWithPartialName("IBM.Data.DB2");
            object cnstr = DrvAss.CreateInstance("IBM.Data.DB2.DB2Connection", false, BindingFlags.CreateInstance, null, new object[] { ConnString }, null, null);
            return (IDbConnection)cnstr;
        }

        /// <summary>
        /// Load Oracle native connection
        /// </summary>
        /// <param name="ConnString"></param>
        /// <returns>IDbConnection or null, if unable to load</returns>
        public IDbConnection MyOracleConnection(String ConnString) {
            IDbConnection conn = null;
            if (DrvAss == null)
                DrvAss = Assembly.LoadWithPartialName("Oracle.ManagedDataAccess");
            if (DrvAss == null)
                DrvAss = Assembly.LoadWithPartialName("Oracle.DataAccess");
            if (DrvAss != null) {
                // The driver flavour is read from the assembly name, because a cached DrvAss may
                // come from either Oracle package.
                string asname = new AssemblyName(DrvAss.FullName).Name;
                if (asname == "Oracle.ManagedDataAccess") {
                    object cnstr = DrvAss.CreateInstance("Oracle.ManagedDataAccess.Client.OracleConnection", false, BindingFlags.CreateInstance, null, new object[] { ConnString }, null, null);
                    conn = (IDbConnection)cnstr;
                    IntConDrvDetails = "Oracle Native Managed Driver";
                } else if (asname == "Oracle.DataAccess") {
                    object cnstr = DrvAss.CreateInstance("Oracle.DataAccess.Client.OracleConnection", false, BindingFlags.CreateInstance, null, new object[] { ConnString }, null, null);
                    conn = (IDbConnection)cnstr;
                    IntConDrvDetails = "Oracle Native Driver";
                }
            }
            return conn;
        }
        /// <summary>
        /// Load PostgreSql native connection
        /// </summary>
        /// <param name="ConnString"></param>
        /// <returns>IDbConnection or null, if unable to load</returns>
        public IDbConnection MyPostgresConnection(String ConnString) {
            if (DrvAss == null) {
                DrvAss = Assembly.LoadWithPartialName("Npgsql");
            }
            object cnstr = DrvAss.CreateInstance("Npgsql.NpgsqlConnection", false, BindingFlags.CreateInstance, null, new object[] { ConnString }, null, null);
            return (IDbConnection)cnstr;
        }

        /// <summary>
        /// Close the database connection
        /// </summary>
        public void Close() {
            Close(false);
        }

        /// <summary>
        /// Close the database connection forcibly ?
        /// </summary>
        public void Close(bool force) {
            if (RemoteWS != null) {
                RemoteWS.Close();
                RemoteWS_IsOpen = false;
                return;
            }
            /* Rollback any active transaction in all cases
             */

            if (Transaction != null) {
                Transaction.Rollback();
                Transaction = null;
            }

            IntCon.Close();
            IntCon = null;
        }

        /// <summary>
        /// Return the IDbConnection associated to this IDConnection.
        /// </summary>
        public IDbConnection getConnection() {
            return IntCon;
        }

        /// <summary>
        /// Return the Database ID for accessing caches 
        /// </summary>
        /// <returns></returns>
        public string getDatabaseID() {
            return IntCon.Database;
        }

        /// <summary>
        /// Call a Stored Procedure
        /// </summary>
        public void CallSP(string SPName, ArrayList SPParam, ArrayList SPParamNames, ArrayList OutPar) {
            // We create a command for execute the Stored Procedure
            IDbCommand cmd = IntCon.CreateCommand();
            // If A transaction has already been started from the developer
            // we must avoid to start a new one
            bool bJustUseTrans = Transaction != null;
            if (bJustUseTrans == false) {
                if (TransactionIsolation != 2) {
                    BeginTrans();
                }
            }

            cmd.Transaction = Transaction;
            cmd.CommandText = SPName;
            cmd.CommandType = CommandType.StoredProcedure;
            try {
                // A CommandTimeout of 0 means no timeout for stored procedures, regardless of
                // IntCommandTimeout.
                cmd.CommandTimeout = 0;
            } catch {
                // not supported by all db drivers, we should ignore this when specifying 0
            }
            //
            // Adding parameters
            //
            for (int t = 0; t < SPParam.Count; t++) {
                IDVariant p = (IDVariant)SPParam[t];
                // OutPar encodes the type code in its absolute value and the direction in its
                // sign: a negative value means InputOutput. For example, -5 is an InputOutput
                // string.
                int io = (int)OutPar[t];
                // We must try to determine the Parameter DB type according to the IDVariant type
                DbType dt = DbType.AnsiString;
                switch (Math.Abs(io)) {
                    case 1: dt = DbType.Int32; break; // IDVariant.INTEGER
                    case 3: dt = DbType.DateTime; break; // IDVariant.DATE
                    case 5: dt = (Unicode == true) ? DbType.String : DbType.AnsiString; break; // IDVariant.STRING
                    case 2: dt = DbType.Double; break; // IDVariant.DOUBLE
                    case 4: dt = DbType.Decimal; break; // IDVariant.CURRENCY
                }
                IDbDataParameter code = cmd.CreateParameter();
                code.ParameterName = (String)SPParamNames[t];
                code.DbType = dt;
                code.Direction = (io < 0) ? ParameterDirection.InputOutput : ParameterDirection.Input;
                if (Math.Abs(io) == 5 && code.Direction == ParameterDirection.InputOutput) {
                    // Variable-length output parameters need a buffer size. Oracle uses 2000, SQL
                    // Server uses 4000 characters for Unicode and 8000 bytes for ANSI.
                    code.Size = Glb.ClassDB(DBType) == 3590 ? 2000 : Unicode ? 4000 : 8000; // Size must be specified for output parameters of type String
                }
                // Solving problem of SQL Server with rounded Currency values
                if (Math.Abs(io) == 4 && code.Direction == ParameterDirection.InputOutput) {
                    code.Precision = 38; code.Scale = 10; // And make important, set also precision and scale
                }
                
                // An IDVariant of type 0 is sent as DBNull whatever the declared parameter type.
                if (p.Type == 0) {
                    code.Value = DBNull.Value;
                } else {
                    int desiredType = Math.Abs(io);
                    if (desiredType == 1) {
                        code.Value = p.intValue(); // force 32bit conversion
                    } else {
                        // The variant passed in is itself converted to the declared type. This
                        // changes the caller's object even for plain input parameters.
                        p.changeType(Math.Abs(io)); // force change the Type of the Variant
                        code.Value = p.Value;
                    }
                }

                cmd.Parameters.Add(code);
            }
            try {
                cmd.ExecuteNonQuery();
            } finally {
                // If A transaction has already been started from the developer
                // we must avoid to commit
                if (bJustUseTrans == false) {
                    if (TransactionIsolation != 2) {
                        CommitTrans();
                    }
                }
            }
            for (int t = 0; t < SPParam.Count; t++) {
                IDVariant p = (IDVariant)SPParam[t];
                int io = (int)OutPar[t];
                if (io < 0) {
                    // Outputs are read back by position, so the parameters must have been added in
                    // the same order as SPParam.
                    p.set(IDVariant.convertObject(((IDataParameter)cmd.Parameters[t]).Value));
                }
            }
        }

        /// <summary>
        /// Update a RS (RTSegm syntax)
        /// </summary>
        public IDCachedRowSet UpdateRS(string TableName, IDCachedRowSet InRS) {
            // Set the table name and call the update routine
            InRS.setTableName(TableName);
            InRS.acceptChanges(this);
            return InRS;
        }

        /// <summary>
        /// Execute a prepared statement (RTSegm syntax)
        /// </summary>
        public IDCachedRowSet ExecuteIDPS(IDPreparedStatement PS, bool RetRS) {
            // The database command is built once per prepared statement and reused. Later calls
            // only rebind the parameters, keeping the command text made from PS.Cmd the first
            // time.
            if (PS.IntPS == null) {
                // If prepared statement has not beed initialized
                PS.IntPS = IntCon.CreateCommand();
                try {
                    PS.IntPS.CommandTimeout = 0;
                } catch {
                    // not supported by all db drivers, we should ignore this when specifying 0
                }
                PS.IntPS.CommandText = IDCachedRowSet.SubstuteParameters(PS.Cmd, DBType);
                PS.IntCmd = PS.Cmd;

            } else {
                PS.IntPS.Parameters.Clear();
            }

            // If A transaction has already been started from the developer
            // we must avoid to start a new one
            bool bJustUseTrans = Transaction != null;
            if (bJustUseTrans == false) {
                if (TransactionIsolation != 2) {
                    BeginTrans();
                }
            }

            PS.IntPS.Transaction = Transaction;
            //
            // Adding parameters
            //
            IEnumerator iter = PS.Parameters.GetEnumerator();
            int paramcounter = 1; 
            while (iter.MoveNext()) {
                // We must try to determine the Parameter DB type according to the IDVariant type
                IDVariant arg = (IDVariant)iter.Current;
                var dt = DbType.AnsiString;
                switch (arg.Type) {
                    case 0: dt = DBType == Glb.DBC_POSTGRES ? DbType.Object : DbType.String; break;
                    case 1: dt = DbType.Int32; break;
                    case 3: dt = DbType.DateTime; break;
                    case 5: dt = DbType.String; break;
                    case 2: dt = DbType.Double; break;
                    case 4: dt = DbType.Decimal; break;
                    case 6: dt = DbType.Binary; break;
                }

                IDbDataParameter param = PS.IntPS.CreateParameter();
                param.DbType = dt;
                // Parameters are named positionally: the engine-specific prefix, then "P", then a
                // 1-based index. This gives names like P1 and P2, which must match the
                // placeholders made by SubstuteParameters.
                param.ParameterName = Glb.ParamsPrefixDB(DBType) + "P" + (paramcounter++);
                switch (arg.Type) {
                    case 0:
                        param.Value = DBNull.Value;
                        break;
                    case 1:
                        param.Value = arg.intValue(); // force convert it to 32bit integer
                        break;
                    default:
                        param.Value = arg.Value;
                        break;
                }

                PS.IntPS.Parameters.Add(param);
            }

            // Cases in which PS need to return a RS
            if (RetRS) {
                IDCachedRowSet rs = null;
                try {
                    try {
                        IDataReader dr = PS.IntPS.ExecuteReader();
                        rs = new IDCachedRowSet();
                        rs.populate(dr);
                        dr.Close();
                        // Let's close the PS, if requested before return
                        if (PS.AutoClose) {
                            PS.Close();
                        }
                        if (rs.EOF() == false) {
                            rs.MoveFirst();
                        }
                    } finally {
                        // If A transaction has already been started from the developer
                        // we must avoid to commit
                        if (bJustUseTrans == false) {
                            if (TransactionIsolation != 2) {
                                CommitTrans();
                            }
                        }
                    }
                } catch (Exception ex) {
                    // we need to close PS, cause of error
                    if (PS.AutoClose) {
                        PS.Close();
                    }
                    throw ex;
                }
                // Let's return the populated RS
                return (rs);
            }

            // Update query
            try {
                try {
                    iRecordsAffected = PS.IntPS.ExecuteNonQuery();
                } finally {
                    // If A transaction has already been started from the developer
                    // we must avoid to commit
                    if (bJustUseTrans == false) {
                        if (TransactionIsolation != 2) {
                            CommitTrans();
                        }
                    }
                }
                // let's close the PS, if requested before return
                if (PS.AutoClose) {
                    PS.Close();
                }
            } catch (Exception ex) {
                // we need to close PS, cause of error
                if (PS.AutoClose) {
                    PS.Close();
                }
                throw ex;
            }
            return null;
        }

        /// <summary>
        /// Returns the database schema informations (list of tables and views in the database).
        /// </summary>
        /// <param name="SchemaName">Schema name filter, optional</param>
        /// <param name="TableFilter">Table name filter, optional</param>
        public IDCachedRowSet GetSchema(string SchemaName, string TableFilter) {
            if (IntCon is System.Data.Common.DbConnection == false)
                return null;
            try {
                string[] TblTypes = { "TABLE", "VIEW" };
                // The connection is opened for the schema read if needed, and closed afterwards
                // only when it was closed before.
                bool wasOpen = IntCon.State != ConnectionState.Closed;
                if (!wasOpen)
                    IntCon.Open();
                System.Data.Common.DbConnection dbconn = ((System.Data.Common.DbConnection)IntCon);
                // The restriction order is catalog, schema, table and type. An empty schema
                // becomes null, meaning no filter. Tables and views are fetched separately and
                // merged into one table.
                string[] Fltr = { null, (SchemaName == null || SchemaName.Length == 0) ? null : SchemaName, TableFilter, TblTypes[0] };
                DataTable sch = dbconn.GetSchema("Tables", Fltr);
                for (int t = 1; t < TblTypes.Length; t++) {
                    System.Data.Common.DbConnection otherconn = ((System.Data.Common.DbConnection)IntCon);
                    string[] OtherFltr = { null, (SchemaName == null || SchemaName.Length == 0) ? null : SchemaName, TableFilter, TblTypes[t] };
                    DataTable others = otherconn.GetSchema("Tables", OtherFltr);
                    for (int i = 0; i < others.Rows.Count; i++) {
                        sch.ImportRow(others.Rows[i]);
                    }
                }
                if (!wasOpen)
                    IntCon.Close();
                IDCachedRowSet rs = new IDCachedRowSet();
                rs.populate(sch);
                return rs;
            } catch (System.Exception ex) {
                Console.Error.WriteLine("[IDConnection::GetSchema] Can't read schema: " + ex.Message + "\n" + ex.StackTrace);
                Console.Error.Flush();
                return null;
            }
        }

        /// <summary>
        /// Returns the table schema informations (list of fields)
        /// </summary>
        /// <param name="TableCode"></param>
        /// <param name="FiledFilter"></param>
        public IDCachedRowSet GetTableSchema(string TableCode, string FiledFilter) {
            if (IntCon is System.Data.Common.DbConnection == false)
                return null;
            try {
                bool wasOpen = IntCon.State != ConnectionState.Closed;
                if (!wasOpen)
                    IntCon.Open();
                System.Data.Common.DbConnection dbconn = ((System.Data.Common.DbConnection)IntCon);
                string[] TabFltr = { null, null, TableCode, FiledFilter };
                DataTable tblsch = dbconn.GetSchema("Columns", TabFltr);
                if (!wasOpen)
                    IntCon.Close();
                IDCachedRowSet rs = new IDCachedRowSet();
                rs.populate(tblsch);
                return rs;
            } catch (Exception ex) {
              Console.Error.WriteLine("[IDConnection::GetTableSchema] Can't read table schema: " + ex.Message + "\n" + ex.StackTrace);
              Console.Error.Flush();
              return null;
            }
        }

        /// <summary>
        /// Returns the table primary key informations
        /// </summary>
        /// <param name="TableCode"></param>
        public IDCachedRowSet GetTablePK(string TableCode) {
            if (IntCon is System.Data.Common.DbConnection == false) {
                return null;
            }
            try {
                bool wasOpen = IntCon.State != ConnectionState.Closed;
                if (!wasOpen)
                    IntCon.Open();
                System.Data.Common.DbConnection dbconn = ((System.Data.Common.DbConnection)IntCon);
                string[] TabFltr = { null, null, TableCode };
                DataTable pk = dbconn.GetSchema("Primary_Keys", TabFltr);
                if (!wasOpen)
                    IntCon.Close();
                IDCachedRowSet rs = new IDCachedRowSet();
                rs.populate(pk);
                return rs;
            } catch (Exception ex) {
                Console.Error.WriteLine("[IDConnection::GetTablePK] Can't read table PK: " + ex.Message + "\n" + ex.StackTrace);
                Console.Error.Flush();
                return null;
            }
        }

        /// <summary>
        /// Returns the table foreign keys informations. Use SrcTableCode and DestTableCode to get
        /// the relationships where a table is source or destination (String.Empty for any)
        /// </summary>
        /// <param name="SrcTableCode"></param>
        /// <param name="DestTableCode"></param>
        public IDCachedRowSet GetTableFK(string SrcTableCode, string DestTableCode) {
            if (IntCon is System.Data.Common.DbConnection == false) {
                return null;
            }
            try {
                bool wasOpen = IntCon.State != ConnectionState.Closed;
                if (!wasOpen)
                    IntCon.Open();
                System.Data.Common.DbConnection dbconn = ((System.Data.Common.DbConnection)IntCon);
                // The ForeignKeys restriction puts the destination table in slot 2 and the source
                // in slot 5. An empty string becomes null, meaning any. A null argument throws
                // inside the try and yields null.
                string[] TabFltr = { null, null, DestTableCode.Length > 0 ? DestTableCode : null, null, null, SrcTableCode.Length > 0 ? SrcTableCode : null };
                DataTable fk = dbconn.GetSchema("ForeignKeys", TabFltr);
                if (!wasOpen)
                    IntCon.Close();
                IDCachedRowSet rs = new IDCachedRowSet();
                rs.populate(fk);
                return rs;
            } catch (Exception ex) {
                Console.Error.WriteLine("[IDConnection::GetTableFK] Can't read table FK: " + ex.Message + "\n" + ex.StackTrace);
                Console.Error.Flush();
                return null;
            }
        }

        /// <summary>
        /// Adjust SQLite Schemas for new table, or modify it
        /// </summary>
        public void AdjustSchemaObject(WebEntryPoint MainFrm, ArrayList ObjList, string ObjName, string TblName, string ObjType, string SQLCreation) {
            // ObjList records the names already handled in this pass, so a repeated call is a
            // no-op. The name is added before any work, so it counts as handled even if the work
            // later throws.
            if (ObjList.IndexOf(ObjName) != -1)
                return;
            ObjList.Add(ObjName);
            // sqlite_masterRS must already hold sqlite_master rows with name, type and sql
            // columns. It is scanned in full on every call.
            this.sqlite_masterRS.MoveFirst();
            while (this.sqlite_masterRS.EOF() == false) {
                if (this.sqlite_masterRS.Get("name").stringValue() == ObjName &&
                        this.sqlite_masterRS.Get("type").stringValue() == ObjType) {
                    // entry found, check its schema
                    string CurSql = this.sqlite_masterRS.Get("sql").stringValue();
                    // The comparison is on the exact stored text. SQLite keeps the original CREATE
                    // statement, so any change in whitespace or case triggers an update.
                    if (CurSql != SQLCreation) {
                        if (ObjType == "table") {
                            ModifyTableSchema(MainFrm, ObjName, CurSql, SQLCreation);
                        } else {
                            String sName = ObjName;
                            MainFrm.DTTObj.AddQuery("DB.AdjustSchemaObject", ObjType + " " + ObjName + ": updating schema", "DB.AdjustSchemaObject", 512, SQLCreation);
                            try {
                                // Indexes, views and triggers hold no data, so they are dropped
                                // and recreated. A failed drop is ignored so that the create still
                                // runs.
                                this.Execute("drop " + ObjType + " " + sName);
                            } catch (System.Exception) {
                            }
                            this.Execute(SQLCreation);
                            MainFrm.DTTObj.EndQuery("DB.AdjustSchemaObject");
                        }
                    }
                    // A matching entry ends the search whether or not its schema changed.
                    return;
                }
                this.sqlite_masterRS.MoveNext();
            } // while
            // entry not found: must create it
            MainFrm.DTTObj.AddQuery("DB.AdjustSchemaObject", ObjType + " " + ObjName + ": Creating new", "DB.AdjustSchemaObject", 768, SQLCreation);
            this.Execute(SQLCreation);
            MainFrm.DTTObj.EndQuery("DB.AdjustSchemaObject");
        }

        /// <summary>
        /// Drop all objects that are no more used locally
        /// </summary>
        public void DropUselessObjects(WebEntryPoint MainFrm, ArrayList ObjList, string ObjType) {
            // First check which objects we have locally
            string SQL = "select name, tbl_name from sqlite_master";
            // A null ObjType produces the literal text where type = '', which matches no rows, so
            // nothing is dropped.
            SQL = SQL + " where type = '" + (ObjType == null ? null : ObjType.Replace("'", "''")) + "'";
            // system reserved: don't know why WebKit cache tables are not shown
            SQL = SQL + " and name not like 'sqlite%'";
            // In LIKE the underscore matches any single character, so these patterns also skip
            // names such as "ZZx..." or "RTCx...", not only ones with a literal underscore.
            SQL = SQL + " and name not like 'ZZ_%'";
            SQL = SQL + " and name not like '__WebKit%'";
            SQL = SQL + " and name not like 'android_%'";
            // replication objects
            // after upgrade app will change structure of structure keeping tables
            // and RTCU_ contains data to be uploaded to server
            if (MainFrm.RTCObj.Enabled && MainFrm.RTCObj.DB == this) {
                // These filters are added only when replication is enabled on this very
                // connection; on any other connection RTC_ and RTCU_ objects can be dropped like
                // any other object.
                SQL = SQL + " and name not like 'RTC_%'";
                SQL = SQL + " and name not like 'RTCU_%'";
            }

            // Now tbls contains all objects in master
            IDCachedRowSet tbls = this.OpenRS(SQL);
            // Iterate for all of them and compare against entries in ObjList
            if (tbls.RecordCount() > 0) {
                tbls.MoveFirst();
            }
            while (tbls.EOF() == false) {
                string name = tbls.Get(1).stringValue();
                string objname = name;
                if (ObjList.IndexOf(objname) == -1) {
                    // not found, need to drop it
                    SQL = "drop " + ObjType + " \"" + (objname == null ? null : objname.Replace("\"", "\"\"")) + "\"";
                    MainFrm.DTTObj.AddQuery("DB.DropUselessObjects", ObjType + " " + objname + " is no more used: dropping", "DB.AdjustSchemaObject", 256, SQL);
                    this.Execute(SQL);
                    MainFrm.DTTObj.EndQuery("DB.DropUselessObjects");
                }
                tbls.MoveNext();
            } // while eof
        }

        /// <summary>
        /// Change table schema preserving data in local SQLite database
        /// </summary>
        void ModifyTableSchema(WebEntryPoint MainFrm, string TblName, string SQLAtt, string SQLCreation) {
            bool isRemodeling = false;
            string Reason = "";
            ArrayList att = new ArrayList();
            ArrayList cur = new ArrayList();
            ExtractSqlToken(att, SQLAtt);
            ExtractSqlToken(cur, SQLCreation);
            // First, get the list of fields to remove or change type
            ArrayList remlist = PurgeList(att, cur);
            if (remlist.Count > 0) {
                // we must totally recreate the table and move data over
                isRemodeling = true;
                Reason = "need to drop or change";
                foreach (string f in remlist) {
                    int p = f.IndexOf(" ");
                    string fld = f;
                    if (p > 0)
                        fld = f.Substring(0, p);
                    Reason = Reason + " " + fld;
                }
            } else {
                // check if something changed on the definition (this list only contains new items
                remlist = PurgeList(cur, att);
                foreach (string frel in remlist) {
                    // if it is a primary key or a foreign key change, it is not a simple add field (we are dealing with OLE, PICTURE, ... types)
                    string typ = (frel.Length >= 11 ? frel.Substring(0, 11) : frel).ToLower();
                    // Table constraints cannot be added with ALTER TABLE ADD COLUMN, so they need
                    // a full rebuild.
                    if (typ == "primary key" || typ == "foreign key" || typ == "constraint ") {
                        Reason = typ + " is changed";
                        isRemodeling = true;
                        break;
                    } else if (frel.ToLower().IndexOf("not null") > -1 && frel.ToLower().IndexOf("default") == -1) {
                        // cannot create a new field with NOT NULL
                        Reason = typ + " is not null";
                        isRemodeling = true;
                        break;
                    }
                    // Remove trailing comma if present
                    string fld = frel;
                    // Tokens are trimmed pieces between commas, so a trailing comma is not
                    // expected. This only strips one if it is there.
                    if (frel.EndsWith(",")) {
                        fld = frel.Remove(frel.Length - 1).Trim();
                    }
                    // Otherwise, just add the new fields to the table
                    string updt = "alter table " + TblName + " add column " + fld;
                    MainFrm.DTTObj.AddQuery("DB.ModifyTableSchema", "Adding field " + fld, "DB.ModifyTableSchema", 768, updt);
                    this.Execute(updt);
                    MainFrm.DTTObj.EndQuery("DB.ModifyTableSchema");
                }
            }
            // The order is rename, create, copy, drop. The old table must keep existing until
            // MoveData has read it, and the new one must exist under the original name before the
            // insert. No transaction is started here, so a failure partway leaves the _old table
            // in place.
            if (isRemodeling) {
                // rename old table
                Execute("alter table " + TblName + " rename to " + TblName + "_old");
                // Create new one
                MainFrm.DTTObj.AddQuery("DB.ModifyTableSchema", "Table " + TblName + ": Recreating schema. Reason: " + Reason, "DB.ModifyTableSchema", 768, SQLCreation);
                this.Execute(SQLCreation);
                MainFrm.DTTObj.EndQuery("DB.ModifyTableSchema");
                // Transfer data over, column by column
                MoveData(MainFrm, TblName, cur, att);
                // drop old one
                Execute("drop table " + TblName + "_old");
            }
        }

        /// <summary>
        /// Move data from old table to new one (fldlist = new table columns, oldlist=old table columns)
        /// </summary>
        void MoveData(WebEntryPoint MainFrm, string TblName, ArrayList fldlist, ArrayList oldlist) {
            // Builds one INSERT ... SELECT whose select list follows the new table's column order
            // exactly. The INSERT has no column list, so each position must line up with the new
            // schema.
            string final = "insert into " + TblName + " select ";
            bool firstfld = true;
            foreach (string fld in fldlist) {
                string fullsql = (string)fld;
                string fldname = this.ExtractSqlFieldName(fullsql);
                // skip items on table definition
                string p = fldname.ToLower();
                // Table constraints also appear as tokens, but they are not columns and must not
                // add an expression to the select list.
                if (p == "primary" || p == "foreign" || p == "constraint") {
                    continue;
                }
                if (firstfld == false) {
                    final += ", ";
                }
                firstfld = false;
                // find correct old field
                string OldFldFullSql = null;
                foreach (string fldt in oldlist) {
                    // Matching is by exact, case-sensitive column name. A renamed column counts as
                    // new and gets only its default.
                    if (ExtractSqlFieldName(fldt) == fldname) {
                        OldFldFullSql = fldt;
                        break;
                    }
                }
                if (OldFldFullSql != null) {
                    // check for not null column, if it changed from null to not null, fill it with the default value
                    if (fullsql.ToLower().IndexOf("not null") > 0 && OldFldFullSql.ToLower().IndexOf("not null") == -1) {
                        // try to use the default value from schema
                        final += "COALESCE([" + fldname + "], " + ExtractSqlFieldDefault(fullsql) + ")";
                    } else {
                        final = final + "[" + fldname + "]";
                    }
                } else {
                    // A column with no old counterpart gets a constant: its default, a type-based
                    // fallback, or NULL.
                    final += ExtractSqlFieldDefault(fullsql);
                }
            }
            final = final + " from " + TblName + "_old";
            MainFrm.DTTObj.AddQuery("DB.MoveData", "Table " + TblName + ": Moving Data", "DB.MoveData", 1024, final);
            this.Execute(final);
            MainFrm.DTTObj.EndQuery("DB.MoveData");
        }

        /// <summary>
        /// Returns an SQL expression for filling a NOT NULL column, or "NULL" for a nullable one.
        /// The default is read as the text between the first '(' after "default" and the next ')'.
        /// For example, "qty integer not null default (5)" gives "5". A default written without
        /// parentheses, such as "default 5", is read up to the next space, or a quoted one to its
        /// closing quote.
        /// </summary>
        private string ExtractSqlFieldDefault(string sql) {
            sql = sql.ToLower();
            string NullVal = "NULL";
            if (sql.IndexOf("not null") >= 0) {
                // look for default
                int dfp = sql.IndexOf("default");
                if (dfp > -1) {
                    NullVal = sql.Substring(dfp + 8).Trim();
                    int opp = NullVal.IndexOf("(");
                    if (opp == 0) {
                        NullVal = NullVal.Substring(opp + 1, NullVal.IndexOf(")") - opp - 1);
                    } else if (NullVal.StartsWith("'")) {
                        NullVal = NullVal.Substring(0, NullVal.IndexOf("'", 1) + 1);
                    } else if (NullVal.IndexOf(" ") > 0) {
                        NullVal = NullVal.Substring(0, NullVal.IndexOf(" "));
                    }
                } else if (sql.IndexOf("varchar") > -1) {
                    NullVal = "'.'";
                } else if (sql.IndexOf("date") > -1) {
                    NullVal = "CURRENT_DATE";
                } else if (sql.IndexOf("time") > -1) {
                    NullVal = "CURRENT_TIME";
                } else {
                    NullVal = "0";
                }
            }
            return NullVal;
        }

        /// <summary>
        /// The name is the text inside leading double quotes or brackets, otherwise the text up to
        /// the first space. A bare token with no space, such as a column declared without a type,
        /// makes Substring throw.
        /// </summary>
        private string ExtractSqlFieldName(string SQL) {
            if (SQL.StartsWith("\"")) {
                return SQL.Substring(1, SQL.IndexOf('\"', 1) - 1);
            }
            if (SQL.StartsWith("[")) {
                return SQL.Substring(1, SQL.IndexOf(']', 1) - 1);
            }
            return SQL.Substring(0, SQL.IndexOf(" "));
        }

        /// <summary>
        /// Get a token list that is usefull to compaer schemas (ignore quotes, names...etc)
        /// </summary>
        void ExtractSqlToken(ArrayList tklist, string SQL) {
            // Only the text between the first '(' and the last ')' is kept, which is the column
            // and constraint list of a CREATE TABLE. With no parentheses the list is left
            // unchanged.
            int p = SQL.IndexOf("(");
            int e = SQL.LastIndexOf(")");
            if (p == -1 || e == -1 || p > e) {
                return;
            }
            SQL = SQL.Substring(p + 1, e - p - 1).Trim();
            bool insidestr = false;
            int infnc = 0;
            for (int t = 0; t < SQL.Length; t++) {
                char ch = SQL[t];
                // Single quotes toggle string mode, so commas and parentheses inside literals do
                // not split or nest. A doubled '' quote toggles twice and so keeps the state.
                if (ch == '\'') {
                    insidestr = ! insidestr;
                } else if (insidestr == false) {
                    if (ch == '(') {
                        infnc++;
                    } else if (ch == ')') {
                        infnc--;
                    } else if (ch == ',' && infnc == 0) {
                        tklist.Add(SQL.Substring(0, t).Trim());
                        SQL = SQL.Substring(t + 1);
                        // After cutting a token the remaining string is rescanned from its start.
                        // t = -1 becomes 0 after the loop increment.
                        t = -1;
                    }
                }
            }
            if (SQL.Length > 0) {
                tklist.Add(SQL.Trim());
            }
        }


        /// <summary>
        /// Returns the items of ListToPurge that have no exact, case-sensitive match in TkList.
        /// Tokens are whole trimmed column definitions, so any text difference (case, spacing,
        /// quoting) counts as a changed column, and the result keeps ListToPurge's order and
        /// duplicates.
        /// </summary>
        ArrayList PurgeList(ArrayList ListToPurge, ArrayList TkList) {
            ArrayList LstNew = new ArrayList();
            foreach (string fld in ListToPurge) {
                int p = TkList.IndexOf(fld);
                if (p == -1) {
                    LstNew.Add(fld);
                }
            }
            return LstNew;
        }


        /// <summary>
        /// Backup the sqlite database to file specified
        /// </summary>
        /// <returns>true if success, false if error</returns>
        public bool BackupDB(string FileName) {
            throw new Exception("Backup not supported outside the Native Shell"); 
        }

        /// <summary>
        /// Restore the sqlite database from file specified
        /// </summary>
        /// <returns>true if success, false if error</returns>
        public bool RestoreDB(string FileName) {
            throw new Exception("Restore not supported outside the Native Shell"); 
        }

    }
}
