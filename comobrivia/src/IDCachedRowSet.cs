/*
 * Keeps a query result in memory as the first table of a DataSet, and reads it through a 1-based
 * row cursor and 1-based column indexes. execute either sends the command to a remote service, or
 * picks an ADO.NET data adapter and command builder from the connection's database class, binds
 * parameters named by SubstuteParameters and fills the table. acceptChanges later writes the edits
 * back through that same adapter, opening a transaction when none is active. Get, Set, deleteRow
 * and the insert-row methods all act on the row chosen by getCurrentRow, so cursor moves must come
 * before them. Rows can also be loaded from an IDataReader, a DataTable, XML or AddRow, and the
 * table can be sorted or saved as XML or JSON; edits are reported to an attached pQuery.
 */
using System;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Data.OleDb;
using System.Collections;
using System.Reflection;

namespace com.obrivia {
	[Serializable()]
	public sealed class IDCachedRowSet {

		/// <summary>
		/// Database class codes compared with ids.Glb.ClassDB(DBType); kDbDb2 and kDbOdbcAs400 are
		/// compared with the exact DBType instead, to tell members of the kDbOdbcAs400Class class
		/// apart.
		/// </summary>
		private const int kDbOracle = 3590;
		private const int kDbSqlite = 65536;
		private const int kDbMySql = 32768;
		private const int kDbPostgres = 16384;
		private const int kDbOdbc = 32;
		private const int kDbOdbcAs400Class = 12288;
		private const int kDbOdbcAs400 = 4096;
		private const int kDbDb2 = 8192;
		private const int kDbOleDb = 65;
		private const int kDbSqlServer = 408;

		/// <summary>
		/// IDVariant type codes, as read from IDVariant.Type; kIdvNull (0) is also the value tested
		/// as "v.Type == 0" in Get and Set.
		/// </summary>
		private const int kIdvNull = 0;
		private const int kIdvInt = 1;
		private const int kIdvFloat = 2;
		private const int kIdvDate = 3;
		private const int kIdvDecimal = 4;
		private const int kIdvString = 5;
		private const int kIdvBlob = 6;

		/// <summary>
		/// Only Tables[0] is ever read or written; every accessor assumes this table exists.
		/// </summary>
		private DataSet IntDS;
		private string IntCmd;
		private int MaxRows;
		private bool ReadOnly;
		[NonSerialized()]
		private IDbDataAdapter DBDataAdapt;
		/// <summary>
		/// Typed as Component because some builders are created by reflection from driver
		/// assemblies; it is bound to DBDataAdapt and regenerates its update commands after
		/// RefreshCmdBuilder.
		/// </summary>
		private Component DBCmdBuilder;
		/// <summary>
		/// Cursor position saved by moveToInsertRow and restored by moveToCurrentRow.
		/// </summary>
		private int CurrentRow;
		/// <summary>
		/// 1-based row position: 0 is before the first row (Bof), Rows.Count+1 is after the last
		/// (EOF), and -1 while on the insert row.
		/// </summary>
		private int CursorPos;
		private bool flOpen;
		/// <summary>
		/// Per-column flags indexed by column index minus 1, created lazily by setColUnbound with
		/// the column count at that time.
		/// </summary>
		private bool[] UnboundCols;
		private string TableName;
		private DataRow _insertRow;
		private bool onInsertRow;
		internal com.obrivia.ids.PQuery pQuery = null;
		/// <summary>
		/// When set, the rows live on a remote service and execute, acceptChanges, getParams and
		/// Close call it with iGuid as the set's key.
		/// </summary>
		internal src.RDBWS.Service RemoteWS;
		internal System.Guid iGuid;

		internal int[] SortCriteria = new int[16]; //central list of sorting criterias; values represent column indexes 1-based (positive: ASC, negative: DESC)

		public IDCachedRowSet() {
			onInsertRow = false;
			_insertRow = null;
		}

		public string getCommand() {
			return IntCmd;
		}

		/// <summary>
		/// Throws on both sentinel positions, 0 and Rows.Count+1, and whenever the table is empty.
		/// </summary>
		private void checkCursor() {
			if (Bof() || EOF()) {
				throw new Exception("Invalid cursor position");
			}
		}

		/// <summary>
		/// Column indexes are 1-based, so valid values run from 1 to Columns.Count.
		/// </summary>
		private void checkIndex(int i) {
			if (i < 1 || i > IntDS.Tables[0].Columns.Count) {
				throw new Exception("Invalid column index");
			}
		}

		public void setMaxRows(int vMaxRows) {
			MaxRows = vMaxRows;
		}

		public int getMaxRows() {
			return MaxRows;
		}

		/// <summary>
		/// Positions beyond the end clamp to the EOF slot and non-positive values go to the BOF
		/// slot. With 5 rows, absolute(7) sets CursorPos to 6 and returns false, absolute(0) or
		/// absolute(-2) sets 0 and returns false, and absolute(3) returns true.
		/// </summary>
		public bool absolute(int i) {
			if (i > 0) {
				if (i > IntDS.Tables[0].Rows.Count) {
					CursorPos = IntDS.Tables[0].Rows.Count + 1;
				} else {
					CursorPos = i;
				}
			} else {
				CursorPos = 0;
			}
			if (EOF() || Bof()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Without a connection only the remote path can write anything; for a local set the method
		/// then returns without touching the data.
		/// </summary>
		public void acceptChanges() {
			acceptChanges(null);
		}

		public void acceptChanges(IDConnection c)
		{
			// The pending insert row is not yet in the table, so it must be added with insertRow
			// and left with moveToCurrentRow first.
			if (onInsertRow) throw new Exception("Invalid operation while on insert row");
			if (RemoteWS != null) { // RS is remote
				// Only the changed rows are sent; the local DataSet then marks everything
				// unchanged so the same edits are not sent twice.
				RemoteWS.AcceptChangesRS(iGuid, IntDS.GetChanges());
				IntDS.AcceptChanges();
				return;
			}
			if (DBDataAdapt != null && c != null) {
				bool isInTransaction = c.Transaction != null;
				// A transaction is opened here only when none is active and the isolation setting
				// is not 2. The commit (or, when the update fails, the rollback) in the finally
				// block uses the same test, so an outer transaction is never ended here.
				if (!isInTransaction && c.TransactionIsolation != 2) {
					c.BeginTrans();
				}
				// The adapter's select command borrows the caller's connection and transaction
				// just for this update.
				DBDataAdapt.SelectCommand.Connection = c.getConnection();
				DBDataAdapt.SelectCommand.Transaction = c.Transaction;
				try {
					DBDataAdapt.SelectCommand.CommandTimeout = c.CommandTimeout().intValue();
				} catch{}
				string origselcmdtext = null;
				// A command wrapped for a row limit, such as "select * from (select a from t)
				// where rownum<=10", is unwrapped to "select a from t", so the command builder
				// derives update statements from the inner query; the finally block puts the
				// wrapped text back.
				if (ids.Glb.ClassDB(c.DBType) == kDbOracle && c.UseLimitClause &&
					DBDataAdapt.SelectCommand.CommandText.StartsWith("select * from (") && DBDataAdapt.SelectCommand.CommandText.LastIndexOf(") where rownum<=") != -1) {
					origselcmdtext = DBDataAdapt.SelectCommand.CommandText;
					string selcmdtext = DBDataAdapt.SelectCommand.CommandText;
					selcmdtext = selcmdtext.Remove(0, "select * from (".Length);
					selcmdtext = selcmdtext.Substring(0, selcmdtext.LastIndexOf(") where rownum<="));
					DBDataAdapt.SelectCommand.CommandText = selcmdtext;
				}
				// The command text and connection have just changed, so the builder must
				// regenerate its commands before Update uses them.
				RefreshCmdBuilder(c);
				bool updated = false;
				try {
					// Sends every added, modified and deleted row of IntDS through the builder's
					// generated commands; updated stays false if this throws.
					DBDataAdapt.Update(IntDS);
					updated = true;
				} finally {
					if (origselcmdtext != null)
						DBDataAdapt.SelectCommand.CommandText = origselcmdtext;
					if (!isInTransaction && c.TransactionIsolation != 2) {
						if (updated)
							c.CommitTrans();
						else
							c.RollbackTrans();
					}
					
					// Only connections outside kDbOdbcAs400Class, or of the exact kDbOdbcAs400
					// type, have the connection and transaction detached again; other types in
					// that class keep them on the select command.
					if (ids.Glb.ClassDB(c.DBType) != kDbOdbcAs400Class || c.DBType == kDbOdbcAs400) {
						DBDataAdapt.SelectCommand.Transaction = null;
						DBDataAdapt.SelectCommand.Connection = null;
						RefreshCmdBuilder(c);
					}
				}
			}
		}

		/// <summary>
		/// Delete only marks the row; it is removed from the database by acceptChanges, or dropped
		/// at once if it was never saved.
		/// </summary>
		public void deleteRow() {
			checkCursor();
			getCurrentRow().Delete();
		}

		/// <summary>
		/// Replaces IntDS with a new result and puts the cursor before the first row; the caller
		/// has to move to row 1 before reading.
		/// </summary>
		public void execute(ArrayList Params, IDConnection Con)
		{
			if (Con.RemoteWS != null) {
				// Close resets iGuid to empty, so each fresh remote execute after a Close gets a
				// new key.
				if (iGuid == System.Guid.Empty) iGuid = System.Guid.NewGuid(); // fix guid
				if (RemoteWS == null) RemoteWS = Con.RemoteWS;
				SimpleCrypter sc = new SimpleCrypter();
				object[] pparams = null;
				if (Params!=null) {
					pparams = new object[Params.Count];
					for (int i=0; i<Params.Count; i++) {
						// Only the raw values are sent, so the remote side does not receive the
						// IDVariant type codes used below for local binding.
						pparams[i] = ((IDVariant)Params[i]).Value;
					}
				}
				// The command text is encrypted with the connection's RemoteWS_CryptPwd before it
				// is sent, together with MaxRows.
				IntDS = RemoteWS.ExecuteRS(iGuid, pparams, sc.Encrypt(Con.RemoteWS_CryptPwd, IntCmd), MaxRows);
				flOpen = true;
				CursorPos = 0;
				return;
			}
			// IntCmd itself is overwritten with the renamed parameters, so getCommand returns the
			// rewritten text after this call.
			IntCmd = SubstuteParameters(IntCmd, Con.DBType);
			switch (ids.Glb.ClassDB(Con.DBType)) {
				case kDbOracle:
					// A driver assembly loaded on the connection takes precedence;
					// System.Data.OracleClient is used only when MyOracleDataAdapter returns null.
					DBDataAdapt = MyOracleDataAdapter(IntCmd, Con);
					if (DBDataAdapt == null) {
						DBDataAdapt = new System.Data.OracleClient.OracleDataAdapter(IntCmd, (System.Data.OracleClient.OracleConnection)Con.getConnection());
					}
					break;
				case kDbSqlite:
					DBDataAdapt = SqliteDataAdapter(IntCmd, Con);
					break;
				case kDbMySql:
					DBDataAdapt = MySqlDataAdapter(IntCmd, Con);
					break;
				case kDbPostgres:
					DBDataAdapt = MyPostgresDataAdapter(IntCmd, Con);
					break;
				case kDbOdbc:
					DBDataAdapt = new System.Data.Odbc.OdbcDataAdapter(IntCmd, (System.Data.Odbc.OdbcConnection)Con.getConnection());
					break;
				case kDbOdbcAs400Class:
					if (Con.DBType == kDbDb2) {
						DBDataAdapt = DB2DataAdapter(IntCmd, Con);
					} else {
						DBDataAdapt = new System.Data.Odbc.OdbcDataAdapter(IntCmd, (System.Data.Odbc.OdbcConnection)Con.getConnection());
					}
					break;
				case kDbOleDb:
					DBDataAdapt = new System.Data.OleDb.OleDbDataAdapter(IntCmd, (OleDbConnection)Con.getConnection());
					break;
				case kDbSqlServer:
					DBDataAdapt = new System.Data.SqlClient.SqlDataAdapter(IntCmd, (System.Data.SqlClient.SqlConnection)Con.getConnection());
					break;
			}
			// binds parameters
			if (Params!=null) {
				for (int i = 0; i < Params.Count; i++) {
					IDVariant par = (IDVariant)Params[i];
					IDbDataParameter p = DBDataAdapt.SelectCommand.CreateParameter();
					// The names match those produced by SubstuteParameters: with prefix "@", the
					// second parameter becomes "@P2".
					p.ParameterName = ids.Glb.ParamsPrefixDB(Con.DBType) + "P" + (i + 1);
					// A null variant is bound as DBNull; its DbType is still chosen below, because
					// the driver cannot infer one from DBNull.
					if (par.Type == kIdvNull) {
						p.Value = Convert.DBNull;
					} else {
						p.Value = par.Value;
					}
					switch (par.Type) {
						case kIdvNull:
							if (Con != null && Con.DBType == kDbPostgres) {
								p.DbType = System.Data.DbType.Object;
							} else {
								p.DbType = System.Data.DbType.String;
							} 
							break;
						case kIdvDate:
							p.DbType = System.Data.DbType.DateTime;
							break;
						case kIdvString:
							p.DbType = (Con.Unicode ? System.Data.DbType.String : System.Data.DbType.AnsiString);
							break;
						case kIdvFloat:
							p.DbType = System.Data.DbType.Double;
							break;
						case kIdvDecimal:
							p.DbType = System.Data.DbType.Decimal;
							break;
						case kIdvInt:
							// The unbox expects the integer value to be a boxed long; 3000000000
							// exceeds Int32.MaxValue and is bound as Int64, while 42 is bound as
							// Int32.
							if ((long)p.Value > Int32.MaxValue || (long)p.Value < Int32.MinValue)
								p.DbType = System.Data.DbType.Int64;
							else
								p.DbType = System.Data.DbType.Int32;
							break;
					}
					// String parameters get the exact length of the string; a null bound as
					// String, where Postgres is not in use, gets a fixed size of 255.
					if (p.DbType == System.Data.DbType.String || p.DbType == System.Data.DbType.AnsiString) {
						if (par.Type == kIdvString) {
							p.Size = par.stringValue().Length;
						} else {
							p.Size = 255;
						}
					}
					this.DBDataAdapt.SelectCommand.Parameters.Add(p);
				}
			}

			bool isInTransaction = false;
			if (Con!=null) {
				isInTransaction = Con.Transaction != null;
				// As in acceptChanges, a transaction is opened only when none is active and the
				// isolation setting is not 2, and only such a transaction is committed in the
				// finally block below.
				if (!isInTransaction && Con.TransactionIsolation != 2) {
					Con.BeginTrans();
				}
				DBDataAdapt.SelectCommand.Transaction = Con.Transaction;
				try {
					DBDataAdapt.SelectCommand.CommandTimeout = Con.CommandTimeout().intValue();
				} catch {}
			}

			// The builder is created right after the adapter, so that acceptChanges can later
			// generate insert, update and delete commands from this select.
			switch (com.obrivia.ids.Glb.ClassDB(Con.DBType)) {
				case kDbOracle:
					DBCmdBuilder = MyOracleCommandBuilder(DBDataAdapt);
					if (DBCmdBuilder == null) {
						DBCmdBuilder = new System.Data.OracleClient.OracleCommandBuilder((System.Data.OracleClient.OracleDataAdapter)DBDataAdapt);
					}
					break;
				case kDbSqlite:
					DBCmdBuilder = SqliteCommandBuilder(DBDataAdapt);
					break;
				case kDbMySql:
					DBCmdBuilder = MySqlCommandBuilder(DBDataAdapt);
					break;
				case kDbPostgres:
					DBCmdBuilder = MyPostgresCommandBuilder(DBDataAdapt);
					break;
				case kDbOdbc:
					DBCmdBuilder = new System.Data.Odbc.OdbcCommandBuilder((System.Data.Odbc.OdbcDataAdapter)DBDataAdapt);
					break;
				case kDbOdbcAs400Class:
					if (Con.DBType == kDbDb2) {
						DBCmdBuilder = DB2CommandBuilder(DBDataAdapt);
					} else {
						DBCmdBuilder = new System.Data.Odbc.OdbcCommandBuilder((System.Data.Odbc.OdbcDataAdapter)DBDataAdapt);
					}
					break;
				case kDbOleDb:
					// Identifiers are quoted with square brackets, and OverwriteChanges makes the
					// generated update and delete commands find rows by key columns only, without
					// comparing the other original values.
					DBCmdBuilder = new System.Data.OleDb.OleDbCommandBuilder((System.Data.OleDb.OleDbDataAdapter)DBDataAdapt);
					((OleDbCommandBuilder)DBCmdBuilder).QuotePrefix="[";
					((OleDbCommandBuilder)DBCmdBuilder).QuoteSuffix="]";
					((OleDbCommandBuilder)DBCmdBuilder).ConflictOption = System.Data.ConflictOption.OverwriteChanges;
					break;
				case kDbSqlServer:
					DBCmdBuilder = new System.Data.SqlClient.SqlCommandBuilder((System.Data.SqlClient.SqlDataAdapter)DBDataAdapt);
					break;
			}
			// Each execute starts from a new DataSet, so rows or edits from an earlier result are
			// dropped.
			IntDS = new DataSet();
			try {
				// DbDataAdapter.Fill with maxRecords 0 reads every row, so MaxRows 0 means no
				// limit; adapters that are not DbDataAdapter ignore MaxRows.
				if (this.DBDataAdapt is System.Data.Common.DbDataAdapter) {
					((System.Data.Common.DbDataAdapter)DBDataAdapt).Fill(IntDS, 0, this.MaxRows, "Table");
				} else {
					DBDataAdapt.Fill(IntDS);
				}
			} finally {
				// The commit runs in the finally block, so the transaction opened above is ended
				// whether or not Fill threw.
				if (!isInTransaction && Con.TransactionIsolation != 2 && Con!=null) {
					Con.CommitTrans();
				}
			}
			flOpen = true;
			CursorPos = 0;
		}

		/// <summary>
		/// RefreshSchema clears the builder's cached commands so they are rebuilt from the current
		/// select command. Builders created by reflection are reached through reflection here, and
		/// all others are cast to DbCommandBuilder.
		/// </summary>
		private void RefreshCmdBuilder(IDConnection Con)
		{
			switch (com.obrivia.ids.Glb.ClassDB(Con.DBType)) {
				case kDbMySql:
					MySqlRefreshSchema();
					break;
				case kDbPostgres:
					MyPostgresRefreshSchema();
					break;
				case kDbOracle:
					MyOracleRefreshSchema();
					break;
				case kDbSqlite:
					SqliteRefreshSchema();
					break;
				default:
					((System.Data.Common.DbCommandBuilder)DBCmdBuilder).RefreshSchema();
					break;
			}
		}

		private IDbDataAdapter SqliteDataAdapter(string IntCmd, IDConnection Con)
		{
			//IntCmd: sql statement
			//Con: IDConnection object
			object[] oParams = new object[] { IntCmd, Con.getConnection() };
			// The adapter type name is derived from the connection's type name, so a connection
			// class "X.SQLiteConnection" yields "X.SQLiteDataAdapter" from the driver assembly.
			return (IDbDataAdapter)Con.DrvAss.CreateInstance( Con.getConnection().GetType().FullName.Replace("Connection", "DataAdapter"), false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
		}
	
		private Component SqliteCommandBuilder(IDbDataAdapter DBDataAdapt)
		{
			//DBDataAdapt: current DBdataAdapter (from previous method)
			object[] oParams = new object[] { DBDataAdapt };
			// The builder type is looked up in the adapter's own assembly, by replacing
			// "DataAdapter" with "CommandBuilder" in the adapter's type name.
			return (Component)((IDbDataAdapter)DBDataAdapt).GetType().Assembly.CreateInstance( DBDataAdapt.GetType().FullName.Replace("DataAdapter", "CommandBuilder"), false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
		}

		private void SqliteRefreshSchema()
		{
			((System.ComponentModel.Component)DBCmdBuilder).GetType().GetMethod("RefreshSchema").Invoke(DBCmdBuilder, null);
		}

		private IDbDataAdapter MySqlDataAdapter(string IntCmd, IDConnection Con)
		{
			//IntCmd: sql statement
			//Con: IDConnection object
			object[] oParams = new object[] { IntCmd, Con.getConnection() };			
			// Created by name from the connection's driver assembly; the constructor receives the
			// command text and the open connection.
			return (IDbDataAdapter)Con.DrvAss.CreateInstance("MySql.Data.MySqlClient.MySqlDataAdapter", false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
		}

		private Component MySqlCommandBuilder(IDbDataAdapter DBDataAdapt)
		{
			//DBDataAdapt: current DBdataAdapter (from previous method)
			object[] oParams = new object[] { DBDataAdapt };

			Assembly ass = ((IDbDataAdapter)DBDataAdapt).GetType().Assembly;
			return (Component)ass.CreateInstance("MySql.Data.MySqlClient.MySqlCommandBuilder", false, BindingFlags.CreateInstance, null, oParams, null, null );
		}

		private void MySqlRefreshSchema()
		{			
			((System.ComponentModel.Component)DBCmdBuilder).GetType().GetMethod("RefreshSchema").Invoke(DBCmdBuilder, null);
		}

		private IDbDataAdapter DB2DataAdapter(string IntCmd, IDConnection Con)
		{
			//IntCmd: sql statement
			//Con: IDConnection object
			object[] oParams = new object[] { IntCmd, Con.getConnection() };
			// Same pattern as MySqlDataAdapter, with the DB2 adapter type in the connection's
			// driver assembly.
			return (IDbDataAdapter)Con.DrvAss.CreateInstance("IBM.Data.DB2.DB2DataAdapter", false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
		}

		private System.Data.Common.DbCommandBuilder DB2CommandBuilder(IDbDataAdapter DBDataAdapt)
		{
			//DBDataAdapt: current DBdataAdapter (from previous method)
			object[] oParams = new object[] { DBDataAdapt };
			return (System.Data.Common.DbCommandBuilder)((IDbDataAdapter)DBDataAdapt).GetType().Assembly.CreateInstance("IBM.Data.DB2.DB2CommandBuilder", false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
		}

		/// <summary>
		/// Returns null when no driver assembly is loaded or when its name matches neither Oracle
		/// assembly; execute then falls back to System.Data.OracleClient.
		/// </summary>
		private IDbDataAdapter MyOracleDataAdapter(string IntCmd, IDConnection Con)
		{
			if (Con.DrvAss != null) {
				string name = new System.Reflection.AssemblyName(Con.DrvAss.FullName).Name;
			 	if (name == "Oracle.ManagedDataAccess") {
					//IntCmd: sql statement
					//Con: IDConnection object
					object[] oParams = new object[] { IntCmd, Con.getConnection() };
					return (IDbDataAdapter)Con.DrvAss.CreateInstance("Oracle.ManagedDataAccess.Client.OracleDataAdapter", false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
				} else if (name == "Oracle.DataAccess") {
					//IntCmd: sql statement
					//Con: IDConnection object
					object[] oParams = new object[] { IntCmd, Con.getConnection() };
					return (IDbDataAdapter)Con.DrvAss.CreateInstance("Oracle.DataAccess.Client.OracleDataAdapter", false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
				}
			}
			return null;
		}

		private Component MyOracleCommandBuilder(IDbDataAdapter DBDataAdapt)
		{
			// The adapter's own assembly decides which builder is created; a
			// System.Data.OracleClient adapter matches neither name, so this returns null and
			// execute builds the built-in builder.
			string name = new System.Reflection.AssemblyName(((IDbDataAdapter)DBDataAdapt).GetType().Assembly.FullName).Name;
		 	if (name == "Oracle.ManagedDataAccess") {
				//DBDataAdapt: current DBdataAdapter (from previous method)
				object[] oParams = new object[] { DBDataAdapt };
				Assembly ass = ((IDbDataAdapter)DBDataAdapt).GetType().Assembly;
				return (Component)ass.CreateInstance("Oracle.ManagedDataAccess.Client.OracleCommandBuilder", false, BindingFlags.CreateInstance, null, oParams, null, null );
			} else if (name == "Oracle.DataAccess") {
				//DBDataAdapt: current DBdataAdapter (from previous method)
				object[] oParams = new object[] { DBDataAdapt };
				Assembly ass = ((IDbDataAdapter)DBDataAdapt).GetType().Assembly;
				return (Component)ass.CreateInstance("Oracle.DataAccess.Client.OracleCommandBuilder", false, BindingFlags.CreateInstance, null, oParams, null, null );
			}
			return null;
		}

		private void MyOracleRefreshSchema()
		{
			((System.ComponentModel.Component)DBCmdBuilder).GetType().GetMethod("RefreshSchema").Invoke(DBCmdBuilder, null);
		}

		private IDbDataAdapter MyPostgresDataAdapter(string IntCmd, IDConnection Con)
		{
			//IntCmd: sql statement
			//Con: IDConnection object
			object[] oParams = new object[] { IntCmd, Con.getConnection() };
			return (IDbDataAdapter)Con.DrvAss.CreateInstance("Npgsql.NpgsqlDataAdapter", false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
		}

		private Component MyPostgresCommandBuilder(IDbDataAdapter DBDataAdapt)
		{
			//DBDataAdapt: current DBdataAdapter (from previous method)
			object[] oParams = new object[] { DBDataAdapt };
			return (Component)((IDbDataAdapter)DBDataAdapt).GetType().Assembly.CreateInstance("Npgsql.NpgsqlCommandBuilder", false, System.Reflection.BindingFlags.CreateInstance, null, oParams, null, null );
		}

		private void MyPostgresRefreshSchema()
		{
			((System.ComponentModel.Component)DBCmdBuilder).GetType().GetMethod("RefreshSchema").Invoke(DBCmdBuilder, null);
		}

		/// <summary>
		/// Returns a 1-based ordinal, or -1 when the name matches no column or the table cannot be
		/// read. For "Name" it tries the column Name first, then a column literally named "Name" in
		/// double quotes.
		/// </summary>
		public int findColumn(string str) {
			// Returns:
			//  Gets the ordinal of the column.
			//The ordinal of the column.
			// Note: columns start from 1
			try {
				DataColumn Col = IntDS.Tables[0].Columns[str];
				if (Col != null) return Col.Ordinal + 1;
				Col = IntDS.Tables[0].Columns['\"' + str + '\"'];
				if (Col != null) return Col.Ordinal + 1;
			} catch (Exception){};
			return -1;
		}

		public MemoryStream getBinaryStream(int i) {
			byte[] blob = getBlob(i);
			if (blob != null) {
				return new MemoryStream((byte[])blob);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Any value that is not a byte array, DBNull included, yields null, and getBinaryStream
		/// passes that null on.
		/// </summary>
		public byte[] getBlob(int i) {
			checkIndex(i);
			checkCursor();
			object o = getCurrentRow()[i-1];
			if (o is byte[]) {
				return (byte[])o;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Every field accessor goes through here: on the insert row it returns the detached new
		/// row, otherwise row CursorPos-1 of the table.
		/// </summary>
		private DataRow getCurrentRow() {
			if (onInsertRow) {
				return _insertRow;
			} else {
				return IntDS.Tables[0].Rows[CursorPos-1];
			}
		}

		public int getRow() {
			return CursorPos;
		}

		/// <summary>
		/// Adds the pending row to the table but does not leave insert mode; moveToCurrentRow is
		/// needed to return the cursor to where it was.
		/// </summary>
		public void insertRow() {
			if (!onInsertRow ) {
				throw new Exception("Not on insert row");
			}
			IntDS.Tables[0].Rows.Add(_insertRow);
		}

		public void moveToCurrentRow() {
			if (onInsertRow) {
				CursorPos = CurrentRow;
				onInsertRow = false;
				_insertRow = null;
			}
		}

		public void moveToInsertRow() {
			// A pending insert row is reused, so values set before an earlier moveToCurrentRow...
			// are kept only while _insertRow is still set; moveToCurrentRow clears it.
			if (this._insertRow == null) {
				_insertRow = IntDS.Tables[0].NewRow();
			}
			onInsertRow = true;
			CurrentRow = CursorPos;
			CursorPos = -1;
		}

		/// <summary>
		/// Builds the table schema from the reader's field names and types; a nameless third field
		/// becomes "Col3".
		/// </summary>
		public void populate(IDataReader resultset) {
			IntDS = new DataSet();
			DataTable DT = new DataTable();
			IntDS.Tables.Add(DT);
			for (int i = 0; i < resultset.FieldCount; i++) {
				DataColumn C = new DataColumn();
				DT.Columns.Add(C);
				string CName = resultset.GetName(i);
				C.ColumnName = ((CName.Length > 0) ? CName : "Col" + (i + 1));
				C.DataType = resultset.GetFieldType(i);
			}
			int j = 0;
			// MaxRows 0 reads until the reader ends; otherwise at most MaxRows rows are stored.
			while(resultset.Read() && (MaxRows==0 || j<MaxRows)) {
				DataRow R = DT.NewRow();
				DT.Rows.Add(R);
				for (int i = 0; i < resultset.FieldCount; i++) {
						R[i] = resultset.GetValue(i);
				}
				j++;
			}
			// With no rows, flOpen and CursorPos are left as they were.
			if (IntDS.Tables[0].Rows.Count > 0) {
				flOpen = true;
				CursorPos = 0;
			}
		}

		public void populate(DataTable dt) {
			IntDS = new DataSet();
			// A copy is added because a DataTable can belong to only one DataSet; the caller's
			// table stays unchanged and attached to its own set.
			IntDS.Tables.Add(dt.Copy());
			if (IntDS.Tables[0].Rows.Count > 0) {
				flOpen = true;
				CursorPos = 0;
			}
		}

		public void refreshRow() {
			checkCursor();
			if (onInsertRow) {
				throw new Exception("Invalid cursor position.");
			}
			// RejectChanges returns the row to its last accepted values.
			getCurrentRow().RejectChanges();
		}

		public void restoreOriginal() {
			// Undoes every pending edit in the table: modified rows get their old values, added
			// rows are removed and deleted rows come back.
			IntDS.Tables[0].RejectChanges();
		}

		public void setCommand(string cmd) {
			IntCmd = cmd;
		}

		public void setOriginalRow() {
			if (onInsertRow) throw new Exception("Invalid operation on Insert Row");
			// AcceptChanges makes the current values the original ones, so acceptChanges will no
			// longer send this row's edits.
			getCurrentRow().AcceptChanges();
		}

		public int size() {
			try {
				// Returns 0 when no DataSet is held or it has no table.
				if (IntDS != null) return IntDS.Tables[0].Rows.Count;
			} catch (Exception){};
			return 0;
		}

		public void setTableName(string str) {
			TableName = str;
		}

		public void updateBinaryStream(int i, MemoryStream inputstream) {
			checkIndex(i);
			checkCursor();
			getCurrentRow()[i-1] = inputstream.ToArray();
		}

		public void updateNull(int i) {
			checkIndex(i);
			checkCursor();
			getCurrentRow()[i-1] = System.DBNull.Value;
		}

		public void updateRow() {
			if (onInsertRow) {
				throw new Exception ("updateRow called while on insert row");
			}
		}

		/// <summary>
		/// Column indexes are 1-based; when no flags exist, or the index is past the array, the
		/// column counts as bound.
		/// </summary>
		public bool isColUnbound(int colidx) {
			return (UnboundCols != null && colidx <= UnboundCols.Length && UnboundCols[colidx-1]);
		}

		/// <summary>
		/// The array is sized to the column count on first use, so it should be created after the
		/// table has its columns.
		/// </summary>
		public void setColUnbound(int colidx, bool b) {
			if (UnboundCols == null) {
				UnboundCols = new bool[GetNumFields()];
			}
			if (UnboundCols != null && colidx <= UnboundCols.Length) {
				UnboundCols[colidx-1] = b;
			}
		}

		private bool hasUnboundCol() {
			for (int i = 0; i < UnboundCols.Length; i++) {
				if (UnboundCols[i]) return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts the changes of the whole current row, not just one column, so every pending edit
		/// in that row stops being sent by acceptChanges.
		/// </summary>
		public void setOriginalValue(int colidx) {
			getCurrentRow().AcceptChanges();
		}

        public object[] getParams()
        {
            try
            {
				if (RemoteWS != null) {
					return RemoteWS.GetRSParams(iGuid);
				}
                // Returns the values currently bound to the select command, in binding order; any
                // failure, such as having no adapter, yields null.
                System.Data.IDataParameterCollection ps = DBDataAdapt.SelectCommand.Parameters;
                if (ps != null)
                {
                    object[] ret = new object[ps.Count];
                    for (int i = 0; i < ps.Count; i++)
                    {
                        IDataParameter p = (IDataParameter)((IList)ps)[i];
                        ret[i] = p.Value;
                    }
                    return ret;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public IDCachedRowSetMetaData getMetaData() 
        {
			IDCachedRowSetMetaData MD = new IDCachedRowSetMetaData();
			MD.Columns = new System.Data.DataColumn[IntDS.Tables[0].Columns.Count];
			// CopyTo hands out the same DataColumn objects the table still owns; getMetaDataCloned
			// builds new ones instead.
			IntDS.Tables[0].Columns.CopyTo(MD.Columns, 0);
			return MD;
		}

        /// <summary>
        /// Starts a new empty table from the given columns. A DataColumn can belong to only one
        /// table, so columns from getMetaDataCloned can be added here, while those from getMetaData
        /// still belong to another table.
        /// </summary>
        public void setMetaData(IDCachedRowSetMetaData MD)
        {
			IntDS = new System.Data.DataSet();
			IntDS.Tables.Add();
			IntDS.Tables[0].Columns.Clear();
			IntDS.Tables[0].Rows.Clear();
			for (int i = 0; i < MD.Columns.Length; i++) {
				IntDS.Tables[0].Columns.Add(MD.Columns[i]);
			}
		}

		public void setReadOnly() {
			ReadOnly = true;
		}

		public void setUpdatable() {
			ReadOnly = false;
		}

		public void CopyFrom(IDCachedRowSet src)
		{
			// The DataSet is copied deeply and UnboundCols is cloned below, so editing either set
			// afterwards does not change the other; the adapter, builder and remote link are not
			// copied.
			IntDS = src.IntDS.Copy();
			IntCmd = src.IntCmd;
			MaxRows = src.MaxRows;
			ReadOnly = src.ReadOnly;
			onInsertRow = src.onInsertRow;
			_insertRow = src._insertRow;
			CurrentRow = src.CurrentRow;
			CursorPos = src.CursorPos;
			TableName = src.TableName;
			UnboundCols = null;
			if (src.UnboundCols != null) UnboundCols = (bool[])src.UnboundCols.Clone();
			flOpen = src.flOpen;
		}

		public DataSet GetIntDS()
		{
			return IntDS;
		}

		/// <summary>
		/// The caller's DataSet is used as is, not copied, and from here on edits made directly on
		/// its first table are reported through OnColumnChanged.
		/// </summary>
		public void SetIntDS(ref DataSet ds)
		{
			IntDS = ds;
			flOpen = true;
			CursorPos = 0;
			ds.Tables[0].ColumnChanged += new System.Data.DataColumnChangeEventHandler(OnColumnChanged);
		}

		internal void OnColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			if (this.pQuery != null) {
				// The row index passed is 0-based, from the row's position in its table, and so is
				// the column ordinal.
				this.pQuery.OnValueChange(e.Row.Table.Rows.IndexOf(e.Row), e.Column.Ordinal, IDVariant.convertObject(e.ProposedValue));
			}
		}

		public IDVariant Get(string FldCode)
		{
			return Get(FldCode, 0);
		}
		
		public IDVariant Get(string FldCode, int DesiredType)
		{
			return Get(this.findColumn(FldCode), DesiredType);
		}
		
		public IDVariant Get(int FldIdx)
		{
			return Get(FldIdx, 0);
		}
		
		/// <summary>
		/// DesiredType 0 keeps the type produced by IDVariant.convertObject, and a null value is
		/// never converted.
		/// </summary>
		public IDVariant Get(int FldIdx, int DesiredType)
		{
			checkIndex(FldIdx);
			object o = getCurrentRow()[FldIdx - 1];
			IDVariant v = IDVariant.convertObject(o);
			if (DesiredType != 0 && v.Type != 0) {
				v.changeType(DesiredType);
			} else if (DBDataAdapt != null) {
				if (DBDataAdapt is System.Data.SqlClient.SqlDataAdapter || DBDataAdapt.GetType().FullName.Equals("MySql.Data.MySqlClient.MySqlDataAdapter")) {
					// SQL Server/MySQL boolean columns: true read as -1 is returned as 1
					if (IntDS.Tables[0].Columns[FldIdx-1].DataType == typeof(System.Boolean) && v.Type != kIdvNull && v.Value is long && ((long)v.Value == -1L)) {
						v.Value = (long)0x1;
					}
				}
			}
			return v;
		}
		
		public void Set(string FldCode, IDVariant v)
		{
			Set(this.findColumn(FldCode), v);
		}
		public void Set(int FldIdx, IDVariant v)
		{
			checkIndex(FldIdx);
			object oldvalue = getCurrentRow()[FldIdx - 1];
			// A null variant is stored as DBNull, and the column-type adjustments below are
			// skipped for it.
			object value = (v.Type == 0 ? Convert.DBNull : v.Value);
			if (DBDataAdapt is System.Data.SqlClient.SqlDataAdapter && value != System.Convert.DBNull) {
				// SQL Server 2008 datetimeoffset type
				if (IntDS.Tables[0].Columns[FldIdx-1].DataType.ToString().Equals("System.DateTimeOffset")) {
					try {
						// When the DateTimeOffset type cannot be loaded, the error is logged to
						// the query's debug object if one is reachable, otherwise to standard
						// error, and value becomes null.
						value = DateTime2DateTimeOffset(v.dateValue());
					} catch (System.IO.FileNotFoundException){
						if (this.pQuery != null && this.pQuery.Parent != null && this.pQuery.Parent.MainFrm != null) {
							this.pQuery.Parent.MainFrm.DTTObj.AddMsg(1, iGuid.ToString(), 105, "IDCachedRowSet.DateTime2DateTimeOffset", "Query " + this.pQuery.Parent.GetDTTCaption() + ": Can't locate DateTimeOffset class. You should install .NET SP1 in order to use SqlServer2008 'datetimeoffset' type.");
						} else {
							System.Console.Error.WriteLine("[IDCachedRowSet.Set] Can't locate DateTimeOffset class. You should install .NET SP1 in order to use SqlServer2008 'datetimeoffset' type.");
							System.Console.Error.Flush();
						}
						value = null;
					} catch (System.DllNotFoundException){
						if (this.pQuery != null && this.pQuery.Parent != null && this.pQuery.Parent.MainFrm != null) {
							this.pQuery.Parent.MainFrm.DTTObj.AddMsg(1, iGuid.ToString(), 105, "IDCachedRowSet.DateTime2DateTimeOffset", "Query " + this.pQuery.Parent.GetDTTCaption() + ": Can't locate DateTimeOffset class. You should install .NET SP1 in order to use SqlServer2008 'datetimeoffset' type.");
						} else {
							System.Console.Error.WriteLine("[IDCachedRowSet.Set] Can't locate DateTimeOffset class. You should install .NET SP1 in order to use SqlServer2008 'datetimeoffset' type.");
							System.Console.Error.Flush();
						}
						value = null;
					}
				} else if (IntDS.Tables[0].Columns[FldIdx-1].DataType == typeof(System.TimeSpan)) {
					// SQL Server 2008 time type
					System.DateTime dt = (System.DateTime)v.dateValue();
					// Only the time of day is kept: a date value of 10:30 on any day is stored as
					// the TimeSpan 10:30:00.
					value = (System.TimeSpan)dt.TimeOfDay;
				}
			} else if (DBDataAdapt != null && DBDataAdapt.GetType().FullName.Equals("MySql.Data.MySqlClient.MySqlDataAdapter") 
				&& value != System.Convert.DBNull) {
				// MySQL time type
				if (IntDS.Tables[0].Columns[FldIdx-1].DataType == typeof(System.TimeSpan)) {
					value = (System.TimeSpan)v.dateValue().TimeOfDay;
				}
			}
			getCurrentRow()[FldIdx - 1] = value;
			// The change is reported with 0-based row and column indexes only when the stored
			// value really differs from the old one; edits on the insert row are not reported.
			if (this.pQuery != null && !this.onInsertRow && !this.getCurrentRow()[FldIdx - 1].Equals(oldvalue))
			{
				this.pQuery.OnValueChange(this.CursorPos - 1, FldIdx - 1, v);
			}
			// An unbound column's edit is accepted at once, so acceptChanges never writes it to
			// the database.
			if (isColUnbound(FldIdx))
			{
				this.setOriginalValue(FldIdx);
			}
		}

		/// <summary>
		/// Set calls this inside a try block that catches FileNotFoundException and
		/// DllNotFoundException; DateTimeOffset is referenced only here.
		/// </summary>
		private object DateTime2DateTimeOffset(System.DateTime dt) {
			return new DateTimeOffset(dt);
		}

		public int GetNumFields()
		{
			return IntDS.Tables[0].Columns.Count;
		}

		public string GetName(int FldIdx)
		{
			checkIndex(FldIdx);
			return IntDS.Tables[0].Columns[FldIdx - 1].ColumnName;
		}

		public string GetAlias(int FldIdx)
		{
			string Alias = ""; // no alias
			checkIndex(FldIdx);
			string FldName = GetName(FldIdx);
			// Looks for ".Name " in the command and takes the text from the previous space through
			// the dot: for "select t.Name from tab t" it returns " t.", leading space and dot
			// included; it returns "" when the pattern is absent or starts the command.
			int pos = IntCmd.IndexOf("." + FldName + " ");
			if (pos > 0) {
				int start = IntCmd.Substring(0, pos).LastIndexOf(" ");
				if (start > 0) {
					Alias = IntCmd.Substring(start, pos - start + 1 );
				}
			}
			return Alias;
		}

		public int BookMark()
		{
			return getRow();
		}

		public bool EOF()
		{
			// With an empty table both EOF and Bof are true, whatever CursorPos holds.
			return (CursorPos > IntDS.Tables[0].Rows.Count || size()==0);
		}

		public bool Bof()
		{
			return (CursorPos == 0 || size()==0);
		}

		public void MoveNext()
		{
			// Moving forward is allowed from positions 0 through Rows.Count; with 3 rows, position
			// 3 moves to the EOF slot 4, and calling again at 4 throws.
			if (CursorPos < 0 || CursorPos >= IntDS.Tables[0].Rows.Count + 1)
			{
				throw new Exception("Invalid Cursor position");
			}
			if (CursorPos <= IntDS.Tables[0].Rows.Count)
			{
				CursorPos++;
			}
		}

		public void MovePrevious()
		{
			// Moving back is allowed from positions 1 through Rows.Count+1; position 1 moves to
			// the BOF slot 0, and calling again at 0 throws.
			if (CursorPos <= 0 || CursorPos > IntDS.Tables[0].Rows.Count + 1)
			{
				throw new Exception("Invalid Cursor position");
			}
			if (CursorPos >= 1)
			{
				CursorPos--;
			}
		}

		public void MoveLast()
		{
			// With an empty table this sets 0, the BOF slot.
			CursorPos = IntDS.Tables[0].Rows.Count;
		}

		public void MoveFirst()
		{
			// Sets 1 even on an empty table, where EOF is then true.
			CursorPos = 1;
		}

		public bool IsOpen()
		{
			// Tests only whether a DataSet is held, not flOpen.
			return (IntDS != null);
		}

		public int RecordCount()
		{
			return size();
		}

		public void Close()
		{
			IntDS = null;
			DBDataAdapt = null;
			flOpen = false;
			if (RemoteWS != null) {
				// The remote service is told to drop its copy, and iGuid is cleared so the next
				// remote execute creates a new key.
				RemoteWS.CloseRS(iGuid);
				iGuid = System.Guid.Empty;
			}
		}

		public void AddRow(ArrayList r)
		{
			DataRow row = IntDS.Tables[0].NewRow();
			// The row is added before its values are set, and the cursor is not moved.
			IntDS.Tables[0].Rows.Add(row);
			for (int i = 0; i < r.Count; i++) {
				if (r[i] != null && r[i] is IDVariant) {
					// Each variant is copied before changeType, so the caller's variants keep
					// their types; nulls are stored as DBNull.
					IDVariant v = new IDVariant((IDVariant)r[i]);
					if (v.Type != kIdvNull) {
						v.changeType(IDVariant.GetIDVariantType(IntDS.Tables[0].Columns[i].DataType));
					}
					row[i] = (v.Value == null ? System.DBNull.Value : v.Value);
				} else {
					// A string aimed at a byte[] column is converted to a blob, and the converted
					// value is also written back into the caller's list.
					if (r[i] != null && r[i] is string && IntDS.Tables[0].Columns[i].DataType.FullName.Equals("System.Byte[]")) {
						IDVariant v = IDVariant.convertObject(r[i]);
						v.changeType(kIdvBlob);
						r[i] = v.Value;
					}
					row[i] = r[i];
				}
			}
			flOpen = true;
		}

		public void PrepareForValueSource()
		{
			IntDS = new DataSet();
			DataTable DT = new DataTable();
			IntDS.Tables.Add(DT);
			// Two string columns; AddValueSourceRow fills them by position, code first and
			// description second.
			DataColumn DC = new DataColumn("Code", Type.GetType("System.String"));
			DT.Columns.Add(DC);
			DC = new DataColumn("Description", Type.GetType("System.String"));
			DT.Columns.Add(DC);
		}

		public void AddValueSourceRow(object Code, object Description)
		{
			DataRow row = IntDS.Tables[0].NewRow();
			row[0] = Code;
			row[1] = Description;
			IntDS.Tables[0].Rows.Add(row);
		}

		/// <summary>
		/// Reads any row by its 1-based position without moving the cursor, and returns DBNull as
		/// null; a failed read, such as a negative row, also returns null.
		/// </summary>
		public object GetObjectDirect(int vCursorPos, int ColumnIndex)
		{
			checkIndex(ColumnIndex);
			if (vCursorPos > IntDS.Tables[0].Rows.Count || size()==0 || vCursorPos==0) {
				throw new Exception("Invalid cursor position");
			}
			try {
				object o = IntDS.Tables[0].Rows[vCursorPos-1][ColumnIndex-1];
				return (o is DBNull ? null : o);
			} catch (Exception) {
				return null;
			}
		}

		// Parameters indicated by '?' outside quotes are replaced by the database prefix followed by 'PN' (N=1,2,3,...).
		// ODBC statements keep the '?' marker.
		public static string SubstuteParameters(string sql, int DBType)
		{
			if (DBType == kDbOdbcAs400 || DBType == kDbOdbc) {
				return sql;
			}
			string prefix = ids.Glb.ParamsPrefixDB(DBType);
			bool inQuotes = false;
			int cnt = 1;
			for (int i = 0; i < sql.Length; i++) {
				if (sql[i] == '\'') {
					inQuotes = !inQuotes;
				} else {
					if ((sql[i] == '?')  && !inQuotes) {
						// With the prefix "?", a '?' already followed by 'P' is treated as an
						// existing "?PN" marker and kept, so rewritten text is not rewritten
						// again.
						if (!(prefix == "?" && i + 1 < sql.Length && sql[i + 1] == 'P')) {
							// Example with prefix ":" : "a=? and b='?' and c=?" becomes "a=:P1 and
							// b='?' and c=:P2", because a '?' inside single quotes is skipped. A
							// doubled quote toggles twice, so the quote state stays right.
							sql = sql.Substring(0, i) + prefix + 'P' + cnt++ + sql.Substring(i + 1);
						}
					}
				}
			}
			return sql;
		}

		/// <summary>
		/// Clears every slot, so EnableSort has nothing to apply until SortBy is called again.
		/// </summary>
		public void ClearSort()
		{
			for (int i = 0; i < this.SortCriteria.Length; i++)
			{
				this.SortCriteria[i] = 0;
			}
		}

		/// <summary>
		/// Fills the first empty slot; when all 16 are used the call has no effect. A string "Name
		/// DESC", for a column at ordinal 3, stores -3, and a number is stored as given, its sign
		/// giving the direction.
		/// </summary>
		public void SortBy(IDVariant pn)
		{
			for (int i = 0; i < this.SortCriteria.Length; i++)
			{
				if (this.SortCriteria[i] == 0)
				{
					if (pn.Type == kIdvString)
					{
						string s = pn.stringValue().Trim();
						if (s.ToUpper().EndsWith(" ASC"))
						{
							this.SortCriteria[i] = this.findColumn(s.Substring(0, s.Length - 4).Trim());
						}
						else if (s.ToUpper().EndsWith(" DESC"))
						{
							this.SortCriteria[i] = -(this.findColumn(s.Substring(0, s.Length - 5).Trim()));
						}
						else this.SortCriteria[i] = this.findColumn(s);
					}
					else
					{
						this.SortCriteria[i] = pn.intValue();
					}
					break;
				}
			}
		}

		public int GetSortCriteria(int idx)
		{
			// Slots are numbered from 1; an index outside 1..16 returns 0, as does an empty slot.
			return ((idx <= 0 || idx > this.SortCriteria.Length) ? 0 : this.SortCriteria[idx-1]);
		}

		public void EnableSort()
		{
			string sortstr = "";
			for (int i = 0; i < this.SortCriteria.Length; i++)
			{
				// The first empty slot ends the list, so criteria after a cleared slot are
				// ignored.
				if (this.SortCriteria[i] == 0) break;
				sortstr += (sortstr.Length > 0 ? ", " : "");
				sortstr += this.IntDS.Tables[0].Columns[Math.Abs(this.SortCriteria[i])-1].ColumnName;
				// Example: slots {2, -1} over columns A and B give "B ASC, A DESC".
				sortstr += (this.SortCriteria[i] > 0 ? " ASC" : " DESC");
			}
			if (sortstr.Length > 0)
			{
				this.IntDS.Tables[0].DefaultView.Sort = sortstr;
				// The sorted rows are copied into a new table that replaces the old one at index
				// 0, so positions and row states now follow the new order; the cursor then returns
				// to the BOF slot.
				System.Data.DataTable sortedTable = this.IntDS.Tables[0].DefaultView.ToTable();
				this.IntDS.Tables.RemoveAt(0);
				this.IntDS.Tables.Add(sortedTable);
				if (IntDS.Tables[0].Rows.Count > 0)
				{
						flOpen = true;
						CursorPos = 0;
				}
			}
		}

		public string getDebugInfo(int detailLevel, string extra)
		{
			string ret = "";
			try {
				// A non-empty extra names one field of the current row; otherwise detail level 1
				// dumps the schema and every row, and any other level gives only the count and
				// position.
				if (extra.Length > 0) {
					IDVariant v = Get(extra);
					ret = v.getDebugInfo(detailLevel, "");
				} else {
					if (detailLevel == 1) {
						StringBuilder builder = new StringBuilder();
						builder.Append("<recordset count=\"" + RecordCount() + "\" position=\""
							+ BookMark() + "\" >");
						builder.Append("<columns>");
						int last = (this.IntDS.Tables[0] == null ? 0 : this.IntDS.Tables[0].Columns.Count);
						for (int i = 0; i < last; i++)
						{
							builder.Append("<column name=\"" + this.IntDS.Tables[0].Columns[i].ColumnName + "\""
								+ " type=\"" + IDCachedRowSetMetaData.GetSQLType(this.IntDS.Tables[0].Columns[i].DataType) + "\""
								+ " size=\"" + this.IntDS.Tables[0].Columns[i].MaxLength + "\""
								+ " />");						
						}
						builder.Append("</columns>");
						builder.Append("<rows>");
						for (int i = 1; i <= size(); i++)
						{
							builder.Append("<row");
							for (int j = 1; j <= this.IntDS.Tables[0].Columns.Count; j++)
							{
								IDVariant v = IDVariant.convertObject(this.GetObjectDirect(i, j));
								builder.Append(" c" + j + "=\"" + IDVariant.encodeTextForXml(v.ToString()) + "\"");
							}
							builder.Append(" />");
						}
						builder.Append("</rows>");
						builder.Append("</recordset>");
						ret = builder.ToString();
					} else {
						ret = "<recordset count=\"" + RecordCount() + "\" position=\""
							+ BookMark() + "\" />";
					}
				}
			} catch(Exception){};
			return ret;
		}

		public string SaveToXML()
		{
			return this.SaveToXML(false);
		}

		public string SaveToXML(bool CrossLanguages)
		{
			if (this.IntDS == null)
				return "";
			// The cross-language form is the RS/MD/Rows structure built by SaveToXMLNode; the
			// other form is DataSet XML with an inline schema, which LoadFromXML reads back with
			// the same flag.
			if (CrossLanguages)
			{
				try
				{
					XMLDoc xmlDoc = new XMLDoc();
					XMLNode RSObj = xmlDoc.AddNewElement("RS");
					this.SaveToXMLNode(RSObj);
					return xmlDoc.SaveToString();
				}
				catch (Exception ex)
				{
					if (this.pQuery != null && this.pQuery.Parent != null && this.pQuery.Parent.MainFrm != null) {
						this.pQuery.Parent.MainFrm.DTTObj.AddException("", "IDCachedRowSet::SaveToXML", "Exception while saving to XML", ex);
					} else {
						System.Console.Error.WriteLine("[IDCachedRowSet::SaveToXML] Exception while saving to XML: " + ex.Message + "\n" + ex.StackTrace);
						System.Console.Error.Flush();
					}
				}
			}
			else
			{
				System.IO.StringWriter stringWriter = new System.IO.StringWriter();
				IntDS.WriteXml(stringWriter, System.Data.XmlWriteMode.WriteSchema);
				return stringWriter.ToString();
			}
			// Reached only after a failure in the cross-language branch, which has already logged
			// it.
			return "";
		}

		public void SaveToXMLNode(XMLNode RSObj)
		{
			if (!IsOpen())
				return;

			XMLNode MDObj = RSObj.AddNewElement("MD");
			int numFields = GetNumFields();
			for (int column = 1; column <= numFields; column++)
			{
				XMLNode FDObj = MDObj.AddNewElement("Column");
				FDObj.SetAttribute("Name", this.IntDS.Tables[0].Columns[column - 1].ColumnName);
				// Column types are saved as the numeric codes from IDL.Type2DT, which
				// LoadFromXMLNode turns back with IDCachedRowSetMetaData.GetCSharpType.
				FDObj.SetAttribute("Type", IDL.Type2DT(this.IntDS.Tables[0].Columns[column - 1].DataType).ToString());				
			}

			XMLNode RowsObj = RSObj.AddNewElement("Rows");
			for (int row = 1; row <= this.size(); row++)
			{
				XMLNode RObj = RowsObj.AddNewElement("Row");
				RObj.set_IsArrayChild(true);			
				for (int column = 1; column<= numFields; column++) 
				{
					IDVariant vField = IDVariant.convertObject(this.GetObjectDirect(row, column));
					// Null fields get no attribute at all, and dates are written as text in the
					// "dd/mm/yyyy hh:nn:ss" form; the attribute for column 3 is named "c3".
					if (vField.Type != kIdvNull)
					{
						if (vField.Type == kIdvDate) {
							RObj.SetAttribute("c" + column, IDL.Format(vField, new IDVariant("dd/mm/yyyy hh:nn:ss"), null).stringValue());
						} else {
							RObj.SetAttribute("c" + column, vField.stringValue());
						}
					}
				}
			}
		}

		public bool LoadFromXML(string XML)
		{
			return this.LoadFromXML(XML, false);
		}

		public bool LoadFromXML(string XML, bool CrossLanguages)
		{
			if (CrossLanguages)
			{
				try
				{
					XMLDoc xmlDoc = new XMLDoc();
					if (!xmlDoc.LoadFromString(XML)) return false;
					if (! xmlDoc.HasNextNode()) throw new Exception("Empty XML document");
					XMLNode RSObj = xmlDoc.GetNextNode();
					// An "xml" declaration node in front of the root is skipped, so the root may
					// come first or second.
					if (RSObj.Name().Equals("xml")) RSObj = xmlDoc.GetNextNode();
					if (!RSObj.Name().Equals("RS")) 
						throw new Exception("Wrong node type: expected 'RS', got '" + RSObj.Name() + "'");
					this.LoadFromXMLNode(RSObj);
					return true;
				}
				catch (Exception ex)
				{
					if (this.pQuery != null && this.pQuery.Parent != null && this.pQuery.Parent.MainFrm != null) {
						this.pQuery.Parent.MainFrm.DTTObj.AddException("", "IDCachedRowSet::LoadFromML", "Exception while loading from XML", ex);
					} else {
						System.Console.Error.WriteLine("[IDCachedRowSet::LoadFromML] Exception while loading from XML: " + ex.Message + "\n" + ex.StackTrace);
						System.Console.Error.Flush();
					}
					return false;
				}
			}
			else
			{
				DataSet ds = new DataSet();
				System.IO.StringReader stringReader = new System.IO.StringReader(XML);
				System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
				// DTDs are ignored and no external resolver is used, so reading the string fetches
				// no outside resources.
				settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
				settings.XmlResolver = null;
				ds.ReadXml(System.Xml.XmlReader.Create(stringReader, settings), System.Data.XmlReadMode.ReadSchema);
				if (ds.Tables != null)
				{
					this.populate(ds.Tables[0]);
					// Unlike populate alone, a non-empty result leaves the cursor on the first
					// row.
					if (!EOF()) MoveFirst();
				}
				return true;
			}
		}

		public void LoadFromXMLNode(XMLNode RSObj)
		{
			IntDS = new System.Data.DataSet();
			System.Data.DataTable DT = new System.Data.DataTable();
			IntDS.Tables.Add(DT);
			XMLNode MDObj = RSObj.GetNextNode();
			int numFields = 0;
			int[] FldType = null;
			if (MDObj != null)
			{
				if (!MDObj.Name().Equals("MD"))
					throw new Exception("Wrong node type: expected 'MD', got '" + MDObj.Name() + "'");
				// The field count comes from the number of child nodes under MD, and it fixes how
				// many values each row list gets below.
				numFields = MDObj.GetNode().ChildNodes.Count;
				FldType = new int[numFields];
				int column = 0;
				while (MDObj.HasNextNode())
				{
					XMLNode FDObj = MDObj.GetNextNode();
					System.Data.DataColumn DC = new System.Data.DataColumn();
					DT.Columns.Add(DC);
					DC.ColumnName = FDObj.GetAttribute("Name");
					FldType[column] = Int32.Parse(FDObj.GetAttribute("Type"));
					DC.DataType = IDCachedRowSetMetaData.GetCSharpType(FldType[column]);
					column++;
				}
			}
			this.RemoveAllRows();
			XMLNode RowsObj = RSObj.GetNextNode();
			if (RowsObj != null)
			{
				if (!RowsObj.Name().Equals("Rows"))
					throw new Exception("Wrong node type: expected 'Rows', got '" + RowsObj.Name() + "'");
				while (RowsObj.HasNextNode())
				{
					XMLNode RObj = RowsObj.GetNextNode();
					if (!RObj.Name().Equals("Row"))
						throw new Exception("Wrong node type: expected 'Row', got '" + RObj.Name() + "'");
					ArrayList Row = new ArrayList();
					for (int j = 0; j < numFields; j++)
					{
						// Every field starts as a default IDVariant, so a column with no attribute
						// in the row keeps that value.
						Row.Add(new IDVariant());
					}
					int idx = 0;
					while (RObj.HasNextAttribute())
					{
						IDVariant vFieldValue = new IDVariant();
						IDVariant vFieldCode = new IDVariant();
						RObj.GetNextAttribute(vFieldCode, vFieldValue);
						if (vFieldCode.stringValue().StartsWith("c"))
						{
							// The attribute name gives the column: "c3" goes to list index 2;
							// attributes not starting with "c" are ignored.
							Row[Int32.Parse(vFieldCode.stringValue().Substring(1)) - 1] = vFieldValue;
						}
						idx++;
					}
					this.AddRow(Row);
				}
			}
			// Leaves the cursor on row 1, even when no rows were loaded.
			MoveFirst();
		}

		public IDCachedRowSetMetaData getMetaDataCloned()
		{
			IDCachedRowSetMetaData MD = new IDCachedRowSetMetaData();
			MD.Columns = new System.Data.DataColumn[IntDS.Tables[0].Columns.Count];
			for (int i = 0; i < IntDS.Tables[0].Columns.Count; i++) {
				// New columns with only the name and type, owned by no table, so they can be added
				// to another table by setMetaData.
				MD.Columns[i] = new DataColumn(IntDS.Tables[0].Columns[i].ColumnName, IntDS.Tables[0].Columns[i].DataType);
			}
			return MD;
		}

		public void RemoveAllRows()
		{
			if (IntDS != null) IntDS.Tables[0].Rows.Clear();
		}

		/// <summary>
		/// Walks the rows with the cursor from the first row to EOF, so afterwards the cursor is
		/// left at the EOF slot.
		/// </summary>
		public string SaveToJSON() {
			if (!EOF()) {
				MoveFirst();
			}
			// Sized one larger so column names can be indexed from 1 like Get; index 0 is not
			// used.
			string[] cols = new string[GetNumFields() + 1];
			for (int i = 1; i <= GetNumFields(); i++) {
				cols[i] = GetName(i);
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("{\"rows\":[");
			while (!EOF()) {
				// The text "{\"rows\":[" is 9 characters long, so a comma is added only once a row
				// has been written.
				if (sb.Length > 9) {
					sb.Append(",");
				}
				sb.Append("{");
				for (int i = 1; i <= GetNumFields(); i++) {
					if (i > 1) {
						sb.Append(",");
					}
					IDVariant X = Get(i);
					string value = "null";
					// Null values and types with no case here are written as the literal null.
					switch (X.Type) {
						case kIdvInt:
						case kIdvFloat:
						case kIdvDecimal:
							value = X.stringValue();
							break;
						case kIdvDate:
							value = "\"" + ((DateTime)X.Value).ToString(@"yyyy-MM-dd HH\:mm\:ss") + "\""; break;
						case kIdvString:
							value = X.stringValue();
							// Backslashes are escaped first, so those added for quotes, newlines
							// and tabs are not doubled; carriage returns are dropped.
							value = value.Replace(@"\", @"\\");
							value = value.Replace(@"""", @"\""");
							value = value.Replace("\r", "");
							value = value.Replace("\n", @"\n");
							value = value.Replace("\t", @"\t");
							value = "\"" + value + "\"";
							break;
						case kIdvBlob:
							byte[] bytes = (byte[])X.Value;
							// The bytes are decoded with the system default encoding before
							// XMLDoc.SafeJSON prepares the text for JSON.
							value = "\"" + XMLDoc.SafeJSON(System.Text.Encoding.Default.GetString(bytes, 0, bytes.Length)) + "\"";
							break;
					}
					sb.Append("\"" + cols[i] + "\": " + value);
				}
				sb.Append("}");
				MoveNext();
			}
			sb.Append("]}");
			return sb.ToString();
		}
	}
}
