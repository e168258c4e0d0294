<%@ WebService Language="C#" Class="example.ExampleService" %>
// The SOAP entry of the example: a remote application's documents (com.obrivia.ws.IDWebService, the
// client that an IDDocument with a RemoteType uses) call their methods here, and send and fetch files.
// Each web method hands on to the runtime's ...INT method of com.obrivia.ws.WebEntryPoint.
using System;
using System.Collections;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using com.obrivia;
using com.obrivia.doc;

namespace example
{
	[WebService(Namespace = "http://www.webservice.example")]
	public class ExampleService : com.obrivia.ws.WebEntryPoint
	{
		[WebMethod, SoapRpcMethod]
		public object[] ID_DOExecute(string DOXML, string MethodName, string ClassName, object[] Params, bool RetDoc)
		{
			string RetDocXML = "";
			return (object[])ID_DOExecuteINT(DOXML, MethodName, ClassName, Params, RetDoc, ref RetDocXML);
		}

		[WebMethod, SoapRpcMethod]
		public string ID_ReceiveFile(byte[] FileData, string Extension)
		{
			return ID_ReceiveFileINT(FileData, Extension);
		}

		[WebMethod, SoapRpcMethod]
		public byte[] ID_SendFile(string FileName)
		{
			return ID_SendFileINT(FileName);
		}

		/// <summary>The example's database, as the application has it (appSetting "ExampleDB"): the documents' database.</summary>
		public IDBObject ExampleDB = new IDBObject(WebConfigurationManager.AppSettings["ExampleDB"] ?? "", "", "", com.obrivia.ids.Glb.DBT_POSTG8);

		public override IDBObject GetDBObjByName(string Name)
		{
			return Name == "ExampleDB" ? ExampleDB : base.GetDBObjByName(Name);
		}

		/// <summary>At the end of each call the service gives its connection back to the pool.</summary>
		public override void CloseDBConnections()
		{
			ExampleDB.CloseConnection(false);
		}

		/// <summary>The example's documents (src/Documents.cs).</summary>
		public override IDDocument CreateDocument(string ClassName, ArrayList compAlreadyNotified)
		{
			return Documents.Create(null, ClassName);
		}
	}
}
