/*
 * The contract the runtime uses to reach an application object. It supplies the tracing, engine,
 * roles and metadata objects, paths and temporary files, and the creation of documents and library
 * objects. It also opens connections, substitutes table names and passes application messages.
 */
using System;
using System.Collections;

namespace com.obrivia
{
	/// <summary>
	/// What the runtime asks of an application object: the web interface's
	/// (com.obrivia.ids.WebEntryPoint) and the web service's (com.obrivia.ws.WebEntryPoint).
	/// </summary>
	public interface IWebEntryPoint
	{
		DTTEngine getDTTObj();
		com.obrivia.ids.RTCEngine getRTCObj();
		IMDBObj getIMDB();
		com.obrivia.ids.Roles getRolObj();
		string getRealPath();
		string TempPath();
		void set_TempPath(string newVal);
		void AddTempFile(string FilePath);
		IWebEntryPoint GetApplication();
		com.obrivia.ids.WebEntryPoint GetCompFromNameSpace(string ns);
		com.obrivia.doc.IDDocument CreateDocument(string ClassName);
		bool CreateDocument(com.obrivia.doc.IDCollection IDColl, string ClassName);
		object CreateObjFromLibrary(string LibName, string ClsName);
		IDArray GetLibraryObjList(string LibName, bool flDocs);
		void OpenConnection(IDConnection DB);
		/// <summary>
		/// SaveDocToDB calls this as TableSubst("", "", table, 0, QryType) and writes to the
		/// returned name instead of the class's own table.
		/// </summary>
		string TableSubst(string PreviousTable, string JoinType, string SrcTable, int Reason, int QryType);
		void SendAppMessage(IDVariant message, object param);
		IDVariant Caption();
	}
}
