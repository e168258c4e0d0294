using com.obrivia.ids;

namespace com.obrivia.doc
{
	// Names the document code uses for values that stand elsewhere.

	/// <summary>Document services (DOMDObj.Services bits) under their other names.</summary>
	public static class IVBDocument
	{
		public const int DO_DEFSRV_ATTCHM = MDOInit.SERV_ATTACH, DO_DEFSRV_ATTCHMGET = MDOInit.SERV_ATTACH, DO_DEFSRV_COMMENTS = MDOInit.SERV_COMMENT;
	}

	/// <summary>Database classes, as Glb.ClassDB answers them.</summary>
	public static class IVBDatabase
	{
		public const int DB_SQLSERV = Glb.DBC_SQLSRV, DB_ORACLE = Glb.DBC_ORACLE;
	}

	/// <summary>Level and code of the trace message of a value that fails DO.InternalValidate (205, as DO.Validate's).</summary>
	public static class IDIError
	{
		public const int MSG_WARNING = DTTEngine.MSG_WARNING, ERR_INVALID_INSERT = 205;
	}

	/// <summary>Levels of the trace messages (DTTEngine.AddMsg).</summary>
	public static partial class DTTMessages
	{
		public const int INFORMATIVE = DTTEngine.DTT_INFO, WARNING = DTTEngine.DTT_WARNING;
	}

	/// <summary>Statement types of a traced query (DTTEngine.AddQuery).</summary>
	public static class DTTQuery
	{
		public const int ST_SELECT = DTTEngine.STMT_QRY_SELECT, ST_UPDATE = DTTEngine.STMT_QRY_UPDATE, ST_INSERT = DTTEngine.STMT_QRY_INSVAL, ST_DELETE = DTTEngine.STMT_QRY_DELETE;
	}
}
