namespace com.obrivia.doc
{
	/// <summary>
	/// An object the REST web API (WebApiHandler) can read from a request body and write as a
	/// response: documents and collections. Format is IDL.REQ_JSON or the XML one.
	/// </summary>
	public interface WebApiSerializable
	{
		bool WebApi_LoadFromXML(IWebEntryPoint MainFrm, XMLNode xn);
		string WebApi_SaveToXML(IWebEntryPoint MainFrm, int Format, int ChildLevel);
	}
}
