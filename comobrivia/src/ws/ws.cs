using System;
using System.IO;
using System.Web;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using com.obrivia.ws;
namespace com.obrivia.ws
{
	[System.ComponentModel.DesignerCategoryAttribute("code"), System.Web.Services.WebServiceBindingAttribute(Name = "ServiceSoap", Namespace = "http://www.webservice.example")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
	public class IDWebService : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		public string NameSpace = "";
		[System.Web.Services.Protocols.SoapRpcMethodAttribute()]
		public object ID_DOExecute(string DOXML, string MethodName, string ClassName, object[] Params, bool RetDoc, IDVariant RetDocXML)
		{
			//Convert IDVariant objects to standard object
			for (int i = 0; i < Params.Length; i++)
			{
				if (Params[i] is IDVariant)
				{
					Params[i] = ((IDVariant)Params[i]).GetSOAPobj();
				}
			}
			object[] results = this.Invoke("ID_DOExecute", new object[] {DOXML, MethodName, ClassName, Params, RetDoc});
			if (RetDoc)
			{
				RetDocXML.set(new IDVariant((String)((object[])results[0])[1]));
			}
			return ((object[])results[0])[0];
		}
		[System.Web.Services.Protocols.SoapRpcMethodAttribute()]
		public string ID_ReceiveFile(byte[] FileData, string Extension)
		{
			object[] results = this.Invoke("ID_ReceiveFile", new object[] {FileData, Extension});
			return ((string)(results[0]));
		}
		public IDVariant SendFile(IDVariant FileName)
		{
			byte[] FileData = System.IO.File.ReadAllBytes(FileName.stringValue());
			String Extension;
			if (FileName.stringValue().LastIndexOf(".") != - 1)
			{
				Extension = FileName.stringValue().Substring(FileName.stringValue().LastIndexOf(".") + 1);
			}
			else
			{
				Extension = "";
			}
			String ID = ID_ReceiveFile(FileData, Extension);
			return new IDVariant((ID.Length != 0)?ID:null);
		}

		[System.Web.Services.Protocols.SoapRpcMethodAttribute()]
		public byte[] ID_SendFile(string FileName)
		{
			object[] results = this.Invoke("ID_SendFile", new object[] {FileName});
			return ((byte[])(results[0]));
		}

		public IDVariant ReceiveFile(IDVariant DestFile, IDVariant SrcFile)
		{
			byte[] FileData = ID_SendFile(SrcFile.stringValue());
			if (FileData.Length == 0)
			{
				return new IDVariant();
			}
			String Dest = DestFile.stringValue();
			if (System.IO.Directory.Exists(Dest))
			{
				string fileExt;
				if (SrcFile.stringValue().LastIndexOf(".") != - 1)
				{
					fileExt = SrcFile.stringValue().Substring(SrcFile.stringValue().LastIndexOf(".") + 1);
				}
				else
				{
					fileExt = "";
				}
				Dest = System.IO.Path.Combine(Dest, new GUID().ToString() + "." + fileExt);
			}
			System.IO.File.WriteAllBytes(Dest, FileData);
			return new IDVariant(Dest);
		}
	}
	[System.SerializableAttribute()]
	public class ImdbInit
	{
		public IMDBObj IMDB = new IMDBObj();
		public WebEntryPoint MainFrm;
		public ImdbInit(WebEntryPoint p)
		{
			MainFrm = p;
		}
		public virtual int GetBaseIndex()
		{
			return 0;
		}
		public virtual void SetBaseIndex(int newIndex)
		{
		}
		public virtual void AppendTo(object Dst)
		{
		}
	}
}
