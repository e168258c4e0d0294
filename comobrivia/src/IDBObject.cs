using System;

namespace com.obrivia
{
    /// <summary>
    /// Base of an application's database objects: it holds one IDConnection and the
    /// parameters to open it, and opens it on first use.
    /// </summary>
    [Serializable]
    public class IDBObject
    {
        /// <summary>
        /// The connection of this database
        /// </summary>
        protected IDConnection DB = new IDConnection();
        /// <summary>
        /// ADO.NET connection string, user and password passed to IDConnection.Open
        /// </summary>
        public string ConnectionString = "";
        public string UserName = "";
        public string Password = "";
        /// <summary>
        /// Type of database, according to Glb.DBType_* constants
        /// </summary>
        public int DBType = -1;

        public IDBObject()
        {
            DB.Parent = this;
        }

        public IDBObject(string ConnString, string User, string Pwd, int DBTyp) : this()
        {
            ConnectionString = ConnString;
            UserName = User;
            Password = Pwd;
            DBType = DBTyp;
        }

        /// <summary>
        /// The connection, opened if it is not
        /// </summary>
        public virtual IDConnection DBO()
        {
            if (!DB.IsOpen())
                DB.Open(ConnectionString, UserName, Password, DBType);
            return DB;
        }

        /// <summary>
        /// The connection as it is, open or not
        /// </summary>
        public IDConnection GetDB()
        {
            if (!DB.IsOpen())
                DB.DBType = DBType; // the SQL built before the first open asks for it
            return DB;
        }

        public int DBaseType()
        {
            return DBType;
        }

        public void BeginTrans()
        {
            DBO().BeginTrans();
        }

        public void CommitTrans()
        {
            DBO().CommitTrans();
        }

        public void RollbackTrans()
        {
            DBO().RollbackTrans();
        }

        public void CloseConnection(bool force)
        {
            if (DB.IsOpen())
                DB.Close(force);
        }
    }
}
