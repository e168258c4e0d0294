/*
 * Serves REST-style requests against the application's document classes. HandleRequest maps the
 * request path to a document class plus optional primary-key segments. It checks the HTTP verb, or
 * a public document method named by the X-HTTP-Method-Override header, against rules on keys, body
 * and URL parameters. It then loads, fills, saves, deletes or invokes on the document and writes
 * the reply. Request state gathered along the way (format, parameters, body text, max rows, child
 * level) lives in instance fields that later steps read, and every reply goes through
 * WriteResponse. A path of $metadata instead returns an OData-style XML description of the
 * WebApi-enabled classes, built recursively over the entry point and its child components.
 */
using System;
using System.Collections;
using System.Text;
using System.Web.Services;

using com.obrivia.doc;

namespace com.obrivia.ids {

	/// <summary>
	/// Fields accumulate during a request (Content is appended to, Parameters are added to), so one
	/// handler serves one request.
	/// </summary>
	public class WebApiHandler {
		
		/// <summary>
		/// Name of the body node that carries the target instance's data when an instance method
		/// also takes parameters; that node is taken out of the body before the rest becomes
		/// parameters.
		/// </summary>
		private const string INSTANCETAG = "_ID_INSTANCE";

		protected WebEntryPoint MainFrm;
		/// <summary>
		/// Set once CheckUri finds a non-empty document id. While true, the finally block of
		/// HandleRequest abandons the session; the redirect path clears it so the session is kept.
		/// </summary>
		public bool IsWebApiRequest;

		/// <summary>
		/// Document the request targets, created by ParseUri. PUT without URL parameters and POST
		/// replace it with another object, and WriteResponse hands it each reply through
		/// OnWebAPIResponse.
		/// </summary>
		public IDDocument instance;

		/// <summary>
		/// Depth of child collections loaded, saved and serialized. HandleRequest sets 0 for a GET
		/// with URL parameters and 9999 otherwise, unless a child-level header overrides it.
		/// </summary>
		public int ChildLevel = -1;
		/// <summary>
		/// Stays JSON unless ParseUri sees a path segment ending in .xml; it selects how the body
		/// is parsed and which content type replies use.
		/// </summary>
		public int Format = IDL.REQ_JSON;

		/// <summary>
		/// Either one of the four REST verbs or the name of a document method, taken from the
		/// override header when present.
		/// </summary>
		public string MethodName = "";
		public IDMap Headers = new IDMap();
		/// <summary>
		/// Form and query values keyed by name; for method calls with a body, also nodes or
		/// attribute values taken from the body.
		/// </summary>
		public IDMap Parameters = new IDMap();
		/// <summary>
		/// Row limit from the $top URL parameter for a filtered GET; TryParse leaves 0 when the
		/// text is not an integer.
		/// </summary>
		public int MaxRows;
		/// <summary>
		/// Result of a filtered GET; a collection that is already loaded when the GET runs is
		/// returned without loading again.
		/// </summary>
		public IDCollection OutputCollection = new IDCollection();

		/// <summary>
		/// Raw request body, read only when the request has no form or query parameters.
		/// </summary>
		public StringBuilder Content = new StringBuilder();

		public WebApiHandler(WebEntryPoint w) {
			MainFrm = w;
		}

		/// <summary>
		/// Returns false when the path is not a WebApi address, or when OnWebAPI asks for a
		/// redirect to the application, so the caller continues with normal handling. Returns true
		/// once a reply, error replies included, has been written. The steps run in a fixed order:
		/// resolve class, resolve method, read parameters and body, validate their combination,
		/// decide whether the instance comes from the key, load or fill it, call OnWebAPI, then act
		/// and reply.
		/// </summary>
		public bool HandleRequest() {
			string docID = CheckUri();
			if (docID.Length == 0) {
				return false;
			}

			// Set before the try block so the finally block sees it on every exit path below.
			IsWebApiRequest = true;

			try {

				// Names the request in the trace and logs the path before any branching, so even
				// rejected calls are recorded.
				MainFrm.DTTObj.SetRequestName("WebApi call", "WebApi call", (int)LogLevel.IDTRACE);
				MainFrm.DTTObj.AddMsg((int)LogLevel.INFO, "", (int)LogCategory.EXTERNAL, "WebApiHandler", "WebApi call detected (Uri = " + MainFrm.Request.Path + ")");

				// CORS preflight: echoes the requested headers and method back as allowed, sets a
				// cache age, and replies 204 without creating or touching any document.
				// WriteResponse adds the allowed origin.
				if (MainFrm.Request.HttpMethod.Equals("OPTIONS")) {
					if (MainFrm.Request.Headers["Access-Control-Request-Headers"]!=null) {
						MainFrm.Response.AddHeader("Access-Control-Allow-Headers",MainFrm.Request.Headers["Access-Control-Request-Headers"]);
					}
					if (MainFrm.Request.Headers["Access-Control-Request-Method"]!=null) {
						MainFrm.Response.AddHeader("Access-Control-Allow-Methods",MainFrm.Request.Headers["Access-Control-Request-Method"].ToUpper());
					}
					MainFrm.Response.AddHeader("Access-Control-Max-Age", "1728000");
					WriteResponse(204, "", "");
					return true;
				}
				// Metadata is served before ParseUri, so $metadata never has to resolve to a
				// class.
				if (docID=="$metadata") {
					WriteResponse(200, GetMetaData(MainFrm).SaveToString(0), "text/xml; charset=utf-8");
					return true;
				}

				// ParseUri fills PKs with every path segment after the one naming the class; for
				// example Orders/1/2 gives class Orders and PKs [1, 2].
				IDArray PKs = new IDArray();
				instance = ParseUri(docID, PKs);
				if (instance==null) {
					GenerateError(405, "Class not found for uri '" + docID + "'");
					return true;
				}
				DOMDObj MD = instance.GetMD();
				// Services is a bit set; a class without the WebApi bit is refused even if its
				// name resolves.
				if ((MD.Services & DOMDObj.SERVICE_WEBAPI)==0) {
					GenerateError(405, "Class '" + MD.ObjTag + "' not enabled for WebApi");
					return true;
				}
				
				System.Reflection.MethodInfo Meth = null;
				bool paramsNeeded = false;
				string MethMD = "";

				// The override header lets a request carry another verb or the name of a public
				// document method; any name not contained in the verb list is handled as a method
				// call.
				MethodName = (MainFrm.Request.Headers["X-HTTP-Method-Override"]!=null?MainFrm.Request.Headers["X-HTTP-Method-Override"]:MainFrm.Request.HttpMethod);
				if ("GET,POST,PUT,DELETE".Contains(MethodName)==false) {
					// Searches the class and its base classes for the name in WebApiMethods, a
					// semicolon-separated list of entries shaped like name(types) or
					// ret|name(types). For an entry such as R|Total(A,B) the name is Total,
					// compared ignoring case, and MethMD keeps the whole entry for
					// CheckMethodParameters.
					for (;MD!=null;MD=MD.BaseMD) {
						if (MD.WebApiMethods.Length > 0) {
							string[] l = MD.WebApiMethods.Split(';');
							foreach (string s in l) {
								string n = s.Substring(0, s.IndexOf("("));
								if (n.IndexOf("|")>0) {
									n = n.Substring(s.IndexOf("|")+1);
								}
								if (string.Compare(n, MethodName, true)==0) {
									MethMD = s;
									break;
								}
							}
						}					
					}
					// The search loop leaves MD at null after walking past the root class, so it
					// is fetched again.
					MD = instance.GetMD();
					if (MethMD.Length==0) {
						GenerateError(405, "Method '" + MethodName + "' of class '" + MD.ObjTag + "' not enabled for WebApi");
						return true;	
					}
					// Takes the first public method of the runtime type whose name matches
					// ignoring case, then requires its return type and parameters to be value
					// types, IDVariant or WebApiSerializable.
					System.Reflection.MethodInfo[] l1 = instance.GetType().GetMethods();
					foreach (System.Reflection.MethodInfo m in l1) {
						if (!m.IsPublic)
							continue;
						if (string.Compare(m.Name,MethodName,true)==0) {
							Meth = m;
							if (Meth.ReturnType.IsClass && typeof(WebApiSerializable).IsAssignableFrom(Meth.ReturnType)==false && Meth.ReturnType!=typeof(IDVariant)) {
								GenerateError(400, "Method '" + MethodName + "' of class '" + MD.ObjTag + "' has a return value not serializable");
								return true;	
							}
							System.Reflection.ParameterInfo[] l2 = Meth.GetParameters();
							foreach (System.Reflection.ParameterInfo par in l2) {
								// Static methods receive the entry point and the database object
								// as their last two arguments from the handler itself, so those
								// parameters are skipped and do not set paramsNeeded.
								if (Meth.IsStatic && (typeof(WebEntryPoint).IsAssignableFrom(par.ParameterType) || typeof(IMDBObj).IsAssignableFrom(par.ParameterType))) {
									continue;
								}
								if (par.ParameterType.IsClass && par.ParameterType!=typeof(IDVariant) && typeof(WebApiSerializable).IsAssignableFrom(par.ParameterType)==false) {
									GenerateError(400, "Method '" + MethodName + "' of class '" + MD.ObjTag + "' has at least a paramater not serializable");
									return true;	
								}
								// True once at least one caller-supplied parameter exists; it
								// decides below whether the body holds parameters or only instance
								// data.
								paramsNeeded = true;
							}
							break;
						}
					}
					if (Meth==null) {
						GenerateError(400, "Method '" + MethodName + "' of class '" + MD.ObjTag + "' not found");
						return true;	
					}
				}

				// Form fields and query values must be in Parameters before the body is read,
				// because the body is only read when there are none.
				ExtractUrlParams();

				if (MainFrm.Request.ContentLength>0 && Parameters.Size()==0) {
					System.IO.StreamReader str = new System.IO.StreamReader(MainFrm.Request.InputStream);
					while(!str.EndOfStream) {
						Content.Append(str.ReadToEnd());
					}
				}

				// The checks below reject combinations before any document is loaded: static calls
				// take no key, parameterless static calls take no body, DELETE needs a key and no
				// URL parameters, GET and DELETE take no body, POST needs a body, and PUT needs a
				// body or URL parameters.
				if (Meth!=null && Meth.IsStatic && PKs.Size()>0) {
					GenerateError(400, "Call to static method not require pk values");
					return true;	
				}
				if (Meth!=null && Meth.IsStatic && Content.Length > 0 && paramsNeeded==false) {
					GenerateError(400, "Call to static method without parameters not require body");
					return true;	
				}
				if (MethodName.Equals("DELETE") && PKs.Size()==0) {
					GenerateError(400, "Request with method DELETE require pk values");
					return true;	
				}
				if ("GET,DELETE".IndexOf(MethodName)!=-1 && Content.Length > 0) {
					GenerateError(400, "Request with method GET or DELETE must not have a body");
					return true;	
				}
				if (MethodName.Equals("POST") && Content.Length==0) {
					GenerateError(400, "Request with method POST must have a body");
					return true;	
				}
				if (MethodName.Equals("PUT") && Content.Length==0 && Parameters.Size()==0) {
					GenerateError(400, "Request with method PUT must have a body or url parameters");
					return true;	
				}
				if (MethodName.Equals("DELETE") && Parameters.Size()>0) {
					GenerateError(400, "Request with method DELETE not require url parameters");
					return true;	
				}
				// True when the target is identified by the primary key in the path: a GET without
				// parameters, a DELETE, a PUT with no body, or an instance method called without a
				// body. A filtered GET and a POST carry no key.
				bool newInstanceRequested = false;
				if (MethodName.Equals("GET") && Parameters.Size()==0) {
					newInstanceRequested = true;
				}
				else if (MethodName.Equals("DELETE")) {
					newInstanceRequested = true;
				}
				else if (MethodName.Equals("PUT") && Content.Length==0) {
					newInstanceRequested = true;
				}
				else if (Meth!=null && !Meth.IsStatic && Content.Length==0) {
					newInstanceRequested = true;
				}						

				XMLDoc Body = null;
				// The body is parsed in the format picked by the path suffix; a parse failure
				// echoes the raw body in the 400 reply.
				if (Content.Length>0) {
					Body = new XMLDoc();
					if (Body.LoadFromString(GetBody(),Format)==false) {
						GenerateError(400, "Unable to parse content of the request. Invalid " + (Format==IDL.REQ_JSON?"JSON":"XML") + " format:\r\n\r\n" + GetBody());
						return true;
					}
					XMLNode bodyInst = null;
					// The first node of the parsed body is its root; without a method it is the
					// instance data itself.
					XMLNode b = Body.GetNextNode();
					if (Meth==null) {
						bodyInst = b;
					}
					else {
						// For an instance method with parameters, the body mixes an _ID_INSTANCE
						// node with parameter nodes; without that node the instance is taken from
						// the key instead. A method without parameters treats the whole body as
						// instance data.
						if (paramsNeeded) {
							if (!Meth.IsStatic) {
								while (b.HasNextNode()) {
									XMLNode n3 = b.GetNextNode();
									if (n3.Name().Equals(INSTANCETAG)) {
										bodyInst = n3;
										b.RemoveNode(n3);
										break;
									}
								}
								if (bodyInst==null) {
									newInstanceRequested = true;
								}
							}							
							ExtractParamsFromBody(b);
						}
						else {
							bodyInst = b;						
						}
					}
					if (bodyInst!=null) {
						// A false result from WebApi_LoadFromXML ends the request with true and
						// writes no reply here.
						if (instance.WebApi_LoadFromXML(MainFrm, bodyInst)==false) {
							return true;	
						}
					}
				}

				// Example: GET Orders?Status=1 gives depth 0 for the list, while GET Orders/5
				// gives 9999; a child-level header replaces either value.
				ChildLevel = (MethodName.Equals("GET") && Parameters.Size()>0 ? 0 : 9999);
				if (MainFrm.Request.Headers["child-level"]!=null) {
					try {
						// Int32.Parse throws on text that is not an integer, which is answered
						// with 400.
						ChildLevel = Int32.Parse(MainFrm.Request.Headers["child-level"]);
					}
					catch(Exception ) {
						GenerateError(400, "Header 'child-level' must be an integer");
						return true;    
					}
				}

				// The key in the path must be present exactly when the instance is identified by
				// key.
				if (newInstanceRequested && PKs.Size()==0) {
					GenerateError(400, "Missing primary key");
					return true;					
				}
				if (!newInstanceRequested && PKs.Size()>0) {
					GenerateError(400, "Primary key not necessary");
					return true;					
				}

				// Walks the class properties in order and assigns the n-th key segment to the n-th
				// PK property; for PK properties A and B and path Orders/5/7, A gets 5 and B gets
				// 7. Each value is converted to the property's type before it is set.
				if (newInstanceRequested) {
					// Set PK values
					int lPK = 0;
					int a = 0;
					for (int i=1;i<=MD.GetNumProp();i++) {
						DOMDProp l = MD.GetProp(i);
						if (l.PK==false) {
							continue;
						}
						lPK++;
						if (lPK > PKs.Size()) {
							continue;
						}
						IDVariant val = PKs.get_Value(new IDVariant(lPK-1));
						if (val.Type==IDVariant.ID_NULL) {
							a++;
							continue;
						}
						bool OK = false;
						try {
							val = MDOInit.StringToVariant(MainFrm, val.stringValue(), l);
							OK = MDOInit.ConvertVariant(val, l);
						}
						catch(Exception) {
							OK = false;
						}
						if (!OK) {
							GenerateError(400, "Value '" + PKs.get_Value(new IDVariant(lPK-1)).stringValue() + "' cannot be converted for property '" + l.ObjTag + "' of the class '" + MD.ObjTag + "'");
							return true;
						}						
						instance.SetPropDirect(i,val);
					}
					// lPK counts every key property, so too few or too many segments both fail
					// here, as does any null segment counted in a.
					if (lPK!=PKs.Size() || a>0) {
						GenerateError(400, "Primary key mismatch: the class '" + MD.ObjTag + "' has " + lPK + " properties in the primary key, but the values passed are " + PKs.Size());
						return true;									
					}

					// Apart from GET, which loads later with ChildLevel, the keyed instance is
					// loaded now without children so the changes below apply to stored data; any
					// load exception maps to 404.
					if (MethodName.Equals("GET")==false) {
						// Load original instance
						try {
							instance.LoadFromDB(0);
						}
						catch(Exception) {
							GenerateError(404, instance.GetDNA() + " not found");
							return true;									
						}
					}
				}

				object[] prs = null;
				if (Meth!=null) {
					// A null result means an error reply was already written, or the parameter
					// types did not match the method entry.
					prs = CheckMethodParameters(Meth, MethMD);
					if (prs==null) {
						return true;
					}
					// Static methods get the document's entry point and database object in their
					// last two argument slots, matching the two parameters skipped earlier.
					if (Meth.IsStatic) {
						prs[prs.Length-2] = instance.GetMainFrm();
						prs[prs.Length-1] = instance.GetIMDB();
					}
				}
				else if (MethodName.Equals("GET")) {
					// If there are some parameters, use them to set properties
					if (Parameters.Size()>0 && LoadPropertiesFromParameters(instance,false)==false) {
						return true;
					}
				}
				else if (MethodName.Equals("PUT")) {
					// PUT with URL parameters sets those properties, converted, on the instance
					// loaded from the key.
					if (Parameters.Size()>0) {
						if (LoadPropertiesFromParameters(instance,true) == false) {
							return true;
						}
					}
					else {
						// PUT with a body: the body was loaded into instance, so a fresh copy is
						// loaded from its key fields, receives only the changed or non-null
						// values, and replaces instance for the save.
						IDDocument o = LoadOriginalInstance(instance);
						if (o==null) {
							return true;
						}
						UpdateInstance(o, instance);
						instance = o;
					}
				}
				else if (MethodName.Equals("POST")) {
					// POST saves a freshly initialised document that holds the body's changed or
					// non-null values on top of the defaults set by Init.
					instance = CloneInstanceInited(instance);
				}
				else if (MethodName.Equals("DELETE")) {
					// Only flags the document; the delete itself is written by SaveToDB further
					// down.
					instance.set_Deleted(true);
				}

				Headers = MainFrm.GetRequestHeaders();
				
				// Records whether a role was set before OnWebAPI, so the handler can tell
				// afterwards whether the document logged the user in.
				bool loggedBefore = MainFrm.RolObj.CheckRole();

				IDVariant RdT = new IDVariant(0);
				// OnWebAPI may set RdT true to stop WebApi handling. If a reply was already
				// written (DisableRender) the request ends; otherwise the client is redirected to
				// the application and clearing IsWebApiRequest keeps the session.
				instance.OnWebAPI(RdT);
				if (RdT.isTrue()) {
					if (MainFrm.DisableRender) {
						return true;
					}
					IsWebApiRequest = false;
					MainFrm.Response.Redirect(MainFrm.GetAppUrl(), false);
					if (!loggedBefore && MainFrm.RolObj.CheckRole()) {
						MainFrm.DTTObj.AddMsg((int)LogLevel.INFO, "", (int)LogCategory.LOGIN, "WebApiHandler", "Bypass login (Session Role set while handling a WebApi request)");
						MainFrm.FireAfterLogin();
					}
					return false;
				}

				if (Meth!=null) {
					// Maps the return value to the reply: int 0 gives 204, an IDVariant gives its
					// text, a bool gives -1 or 0, and a serializable object is saved in the
					// request format down to ChildLevel.
					object retVal = Meth.Invoke(instance, prs);
					if ((retVal is int) && (int)retVal==0) {
						WriteResponse(204, "", "");
					}
					else if (retVal is IDVariant) {
						WriteResponse(200, MDOInit.VariantToString(MainFrm, (IDVariant)retVal), "text/plain; charset=utf-8");
					}
					else if (retVal is bool) {
						WriteResponse(200, (bool)retVal?"-1":"0", "text/plain; charset=utf-8");
					}
					else if (retVal is WebApiSerializable) {
						WriteResponse(200, ((WebApiSerializable)retVal).WebApi_SaveToXML(MainFrm, Format, ChildLevel), (Format==IDL.REQ_JSON?"application/json":"text/xml; charset=utf-8"));
					}
					return true;
				}

				// GET with URL parameters returns a collection found through the instance used as
				// a filter template; GET by key returns the single document.
				if (MethodName.Equals("GET")) {
					WebApiSerializable o = null;
					// Load original instance
					if (Parameters.Size()>0) {
						if (OutputCollection==null) {
							OutputCollection = new IDCollection();
						}
						// Only an unloaded collection is filled; MaxRows from $top caps the rows.
						if (OutputCollection.Loaded()==false) {
							OutputCollection.MaxRows = MaxRows;
							instance.LoadCollectionBE(OutputCollection, true, ChildLevel);
						}
						o = OutputCollection;
					}
					else {
						// Load exceptions are dropped; Loaded() alone decides between 404 and the
						// reply.
						try {
							instance.LoadFromDB(ChildLevel);
						}
						catch(Exception ) {
						}
						if (instance.Loaded()==false) {
							GenerateError(404, instance.GetDNA() + " not found");
							return true;									
						}
						o = instance;
					}
					WriteResponse(200, o.WebApi_SaveToXML(MainFrm, Format, ChildLevel), (Format==IDL.REQ_JSON?"application/json":"text/xml; charset=utf-8"));
				}
				else {
					// PUT, POST and DELETE all end here; on failure the document's collected
					// errors become a 500 reply.
					if (instance.SaveToDB(ChildLevel, false)) {
						string retStr = null;
						// After a POST, the first key property that is a counter, or that has
						// concept DO_ID on a class saved directly to the database, is returned as
						// plain text so the client gets the generated key; otherwise the reply is
						// 204.
						if (MethodName.Equals("POST")) {
							for (int i=1;i<=MD.GetNumProp();i++) {
								DOMDProp l = MD.GetProp(i);
								if (l.PK==false) {
									continue;
								}
								if (l.Counter || ("DO_ID".Equals(l.Concept) && (MD.Services & DOMDObj.SERVICE_DIRECT_ON_DB) != 0)) {
									retStr = MDOInit.VariantToString(MainFrm, instance.GetPropByIndex(i), l);
									break;
								}
							}
						}
						if (retStr!=null) {
							WriteResponse(200, retStr, "text/plain");
						}
						else {
							WriteResponse(204, "", "");
						}
					}
					else {
						GenerateError(500, MDOInit.GetDocErrors(instance, ChildLevel));
					}
				}
				return true;

			}
			catch (Exception e) {
				// Any exception in the steps above becomes a 500 reply with the exception text,
				// and the request still counts as handled.
				GenerateError(500, "Unknown error:\r\n" + e);
				return true;
			}
			finally {
				if (IsWebApiRequest) {
					// Pulisco eventuali variabili di sessione (comprese quelle a basso livello)
					System.Web.HttpContext.Current.Session.Abandon();
				}
			}
		}

		/// <summary>
		/// Strips the application path and one trailing slash from the request path: with
		/// application path /app, /app/Orders/5/ gives Orders/5, and at the root /Orders gives
		/// Orders. An empty result or the RD3 entry point name, in any case, means the request is
		/// not a WebApi call.
		/// </summary>
		public string CheckUri() {
			if (MainFrm.Request==null) {
				return "";
			}
			string id = MainFrm.Request.Path.Substring(MainFrm.Request.ApplicationPath.Equals("/")?1:MainFrm.Request.ApplicationPath.Length+1);
			if (id.EndsWith("/")) {
				id = id.Substring(0, id.Length-1);
			}
			if (string.Compare(id, MainFrm.RD3EntryPoint, true)==0) {
				return "";    
			}
			return id; 
		}
		
		/// <summary>
		/// Tries the slash-separated segments in order: the first is looked up as a class of the
		/// main entry point, and a later segment as a class of the component whose namespace is the
		/// earlier segments joined by dots. The first segment that yields a document ends the
		/// search and all later segments become key values. For Sales/Orders/7, if Sales is not a
		/// class, Orders is tried in component Sales, leaving key [7]. An extension is stripped
		/// from each tried segment, and .xml switches Format even on a segment that is not a class.
		/// </summary>
		private IDDocument ParseUri(string FilePath, IDArray PKs) {
			string[] b = FilePath.Split('/');
			for (int i=0;i<b.Length;i++) {
				string d = b[i];
				int pos = d.IndexOf(".");
				if (pos > 0) {
					if (d.Substring(pos+1).Equals("xml")) {
						Format = IDL.REQ_XML;
					}
					d = d.Substring(0, pos);
				}
				IDDocument doc = null;
				if (i>0) {
					string compName = string.Join(".",b, 0, i);
					WebEntryPoint child = MainFrm.GetCompFromNameSpace(compName);
					if (child!=null) {
						doc = child.CreateDocument(d);
					}
				}
				else {
					doc = MainFrm.CreateDocument(d);
				}
				if (doc!=null) {
					for (int j=i+1;j<b.Length;j++) {
						PKs.add_Value(new IDVariant(b[j]));					
					}
					return doc;
				}
			}
			return null;
		}

		public string GetBody() {
			return Content.ToString();
		}

		/// <summary>
		/// Every error is both written as a plain-text reply and logged at severe level.
		/// </summary>
		private void GenerateError(int StatusCode, string ErrorText) {
			WriteResponse(StatusCode, ErrorText, "text/plain; charset=utf-8");
			MainFrm.DTTObj.AddMsg((int)LogLevel.SEVERE, "", (int)LogCategory.EXTERNAL, "WebApiHandler", ErrorText);
		}
		/// <summary>
		/// Status -1 lets WriteResponse choose 200 or 204 from whether there is content.
		/// </summary>
		public void WriteResponse(string Content) {
			WriteResponse(-1, Content);
		}
		public void WriteResponse(int StatusCode, string Content) {
			WriteResponse(StatusCode, Content, "");
		}
		/// <summary>
		/// Turns off the entry point's page rendering and points its output writer at UTF-8 without
		/// a byte-order mark. OnWebAPIResponse on the target document may then change status,
		/// content and content type before anything is written. Status -1 becomes 200 with content
		/// or 204 without; an empty content type keeps the response default, and empty content
		/// writes nothing.
		/// </summary>
		public void WriteResponse(int StatusCode, string Content, string MimeType) {
			MainFrm.UseRD = false;
			MainFrm.ParamsObj().UseRD3 = false;
			MainFrm.DisableRender = true;
			MainFrm.Response.ContentEncoding = new UTF8Encoding(false);
			MainFrm.Out = new System.IO.StreamWriter(MainFrm.OutStr, MainFrm.Response.ContentEncoding);
			MainFrm.BeginCompRequest();
			MainFrm.Response.AddHeader("Access-Control-Allow-Origin", "*");

			IDVariant RdT = new IDVariant(StatusCode);
			IDVariant RdT2 = new IDVariant(Content);
			IDVariant RdT3 = new IDVariant(MimeType);
			if (instance != null){
				instance.OnWebAPIResponse(RdT, RdT2, RdT3);
			}
			if (RdT.intValue()==-1) {
				MainFrm.Response.StatusCode = RdT2.stringValue().Length>0?200:204;	
			}
			else {
				MainFrm.Response.StatusCode = RdT.intValue();	
			}
			if (RdT3.stringValue().Length > 0){
				MainFrm.Response.ContentType = RdT3.stringValue();
			}
			if (RdT2.stringValue().Length > 0){
				MainFrm.WriteStr(RdT2.stringValue());
			}

			MainFrm.DTTObj.AddMsg((int)LogLevel.INFO, "", (int)LogCategory.EXTERNAL, "WebApiHandler", "Response status code: " + RdT.stringValue());
			MainFrm.DTTObj.AddMsg((int)LogLevel.INFO, "", (int)LogCategory.EXTERNAL, "WebApiHandler", "Response content length: " + RdT2.stringValue().Length);
			// The full content is logged only at verbose level, since replies can be large.
			if (MainFrm.DTTObj.MsgLevel>=(int)LogLevel.IDVERBOSE && RdT2.stringValue().Length>0) {
				MainFrm.DTTObj.AddMsg((int)LogLevel.IDVERBOSE, "", (int)LogCategory.EXTERNAL, "WebApiHandler", "Response content: " + RdT2.stringValue());
			}
		}

		/// <summary>
		/// Copies form fields and then query values into Parameters, so a query value replaces a
		/// form value of the same name. A value without a key, as in ?abc, is stored with its text
		/// as the key. $top is removed after setting MaxRows so it is never taken as a property or
		/// a method parameter.
		/// </summary>
		private void ExtractUrlParams() {
			
			foreach(string n in MainFrm.Request.Form) {
				if (n==null) {
					Parameters.set_Value(new IDVariant(MainFrm.Request.Form[n]), new IDVariant(n));	
				}
				else {
					Parameters.set_Value(new IDVariant(n), new IDVariant(MainFrm.Request.Form[n]));		
				}
			}
			foreach(string n in MainFrm.Request.QueryString) {
				if (n==null) {
					Parameters.set_Value(new IDVariant(MainFrm.Request.QueryString[n]), new IDVariant(n));	
				}
				else {
					Parameters.set_Value(new IDVariant(n), new IDVariant(MainFrm.Request.QueryString[n]));
				}
			}
			if (Parameters.ContainsKey(new IDVariant("$top"))) {
				Int32.TryParse(Parameters.get_Value(new IDVariant("$top")).stringValue(), out MaxRows);
				Parameters.Remove(new IDVariant("$top"));
			}
		}

		/// <summary>
		/// In JSON, a body whose root is not the Root_JSON wrapper is one parameter named after
		/// that root. Otherwise Reset restarts iteration, which the _ID_INSTANCE search may have
		/// advanced; each child node becomes an object parameter and each attribute a value
		/// parameter, with the text ~~NULL~~ meaning null.
		/// </summary>
		private void ExtractParamsFromBody(XMLNode Body) {
			if (Format==IDL.REQ_JSON && Body.Name()!="Root_JSON") {
				Parameters.set_Object(new IDVariant(Body.Name()), Body);
			}
			else {
				Body.Reset();
				while (Body.HasNextNode()) {
					XMLNode no = Body.GetNextNode();
					Parameters.set_Object(new IDVariant(no.Name()), no);
				}
				while (Body.HasNextAttribute()) {
					IDVariant n = new IDVariant();
					IDVariant v = new IDVariant();
					Body.GetNextAttribute(n, v);
					if (v.stringValue().Equals("~~NULL~~")) {
						v = new IDVariant();
					}
					Parameters.set_Value(n,v);
				}
			}
		}

		/// <summary>
		/// Builds the argument array for Meth by matching Parameters to parameter names, with type
		/// codes taken from MethMD's parenthesised list in declaration order. The count of supplied
		/// values must equal the method's parameters minus the two framework ones of a static
		/// method, whose slots stay empty for the caller. Returns null after writing an error
		/// reply.
		/// </summary>
		private object[] CheckMethodParameters(System.Reflection.MethodInfo Meth, string MethMD) {
			System.Reflection.ParameterInfo[] l = Meth.GetParameters();
			int numParams = l.Length - (Meth.IsStatic?2:0);

			if (Parameters.Size()!=numParams) {
				GenerateError(400, "Parameters mismatch: the method '" + Meth.Name + "' has " + numParams + " parameters, but the values passed are " + Parameters.Size());
				return null;				
			}

			// For an entry R|Total(A,B<C>), ClearParams becomes [A, B<C>], and only the text
			// before '<' is parsed as the type code.
			string ClearMD = MethMD.Substring(MethMD.IndexOf("(")+1);
			ClearMD = ClearMD.Substring(0, ClearMD.Length-1);
			string[] ClearParams = ClearMD.Split(',');

			object[] prs = new object[l.Length];
			for (int i=0;i<numParams;i++) {
				System.Reflection.ParameterInfo p = l[i];
				if (Parameters.ContainsKey(new IDVariant(p.Name))==false) {
					GenerateError(400, "Parameter '" + p.Name + "' not found for the method '" + Meth.Name + "'");
					return null;				
				}
				int type = Int32.Parse(ClearParams[i].Split('<')[0]);
				// Booleans are converted as integers, matching the -1 and 0 used for bool replies.
				if (type==IDL.ID_BOOL) {
					type = IDL.ID_INT;
				}
				if (p.ParameterType.IsClass) {
					if (p.ParameterType==typeof(IDVariant)) {
						if (type==IDL.ID_OBJECT) {
							return null;
						}
						IDVariant o = Parameters.get_Value(new IDVariant(p.Name));
						// A null value leaves the argument null; otherwise it is converted to the
						// declared type, and a conversion that yields null is answered with 400.
						if (o.Type!=IDVariant.ID_NULL) {
							string origVal = o.stringValue();
							o.changeType(IDL.DataType2IDVariantType(type));
							if (o.Type==IDVariant.ID_NULL) {
								GenerateError(400, "Value '" + origVal + "' cannot be converted for parameter '" + p.Name + "' of the method '" + Meth.Name + "'");
								return null;									
							}
							prs[i] = o;
						}
					}
					else if (typeof(WebApiSerializable).IsAssignableFrom(p.ParameterType)) {
						if (type!=IDL.ID_OBJECT) {
							return null;
						}
						WebApiSerializable oParam;
						try {
							oParam = (WebApiSerializable)Activator.CreateInstance(p.ParameterType);
						}
						catch(Exception ex) {
							GenerateError(400, "Cannot be created an instance of class '" + p.ParameterType.Name + "' for parameter '" + p.Name + "' of the method '" + Meth.Name + "':" + ex);
							return null;
						}

						// A parameter that arrived as a plain value rather than a node passes null
						// to the method.
						if (Parameters.GetDataType(new IDVariant(p.Name)).intValue()!=IDL.ID_OBJECT) {
							oParam = null;
						}						
						else {
							bool OK = false;
							XMLNode n = (XMLNode)Parameters.get_Object(new IDVariant(p.Name));
							try {
								// JSON nodes are marked to ignore their own name when loaded; in
								// XML the object sits in a child of the parameter node, which is
								// loaded instead. The loaded object then replaces the node in
								// Parameters.
								if (Format == IDL.REQ_JSON) {
									n.SetAttribute("JSON_IGNORENAME", "1");
								}
								else {
									n = n.GetNextNode();
								}
								OK =  oParam.WebApi_LoadFromXML(MainFrm, n);
								Parameters.set_Object(new IDVariant(p.Name), oParam);
							}
							catch(Exception ) {
							}
							if (OK==false) {
								GenerateError(400, "Value '" + n.SaveToString() + "' cannot be converted for parameter '" + p.Name + "' of the method '" + Meth.Name + "'");
								return null;									
							}
						}
						prs[i] = oParam;
					}
				}
			}			

			return prs;
		}

		/// <summary>
		/// Creates an empty document of the same class, copies only the key properties, and loads
		/// it without children; a load exception or a missing row gives 404 and null.
		/// </summary>
		private IDDocument LoadOriginalInstance(IDDocument Instance) {
			DOMDObj MD = Instance.GetMD();
			IDDocument o = Instance.CreateDocument(MD.ObjTag);
			for (int i=1;i<=MD.GetNumProp();i++) {
				if (MD.GetProp(i).PK) {
					o.SetPropByIndex(i, Instance.GetPropByIndex(i));
				}
			}
			try {
				o.LoadFromDB(0);
			}
			catch(Exception) {
			}
			if (o.Loaded()==false) {
				GenerateError(404, o.GetDNA() + " not found");
				return null;									
			}
			return o;
		}

		/// <summary>
		/// Recursively builds a new Init-ed document of the same type, copying each property that
		/// changed from its original value or is not null, and cloning every child collection item
		/// the same way.
		/// </summary>
		private static IDDocument CloneInstanceInited(IDDocument InstanceNew) {
			IDDocument InstanceOrg = InstanceNew.CreateDocument(InstanceNew.TypeName());
			InstanceOrg.Init();
			DOMDObj MD = InstanceOrg.GetMD();
			for (int i=1;i<=MD.GetNumProp();i++) {
				IDVariant n = InstanceNew.GetPropByIndex(i);
				if (InstanceNew.GetPropOrigValue(i).Equals(n) == false || n.Type != IDVariant.ID_NULL) {
					InstanceOrg.SetPropByIndex(i, n);
				}
			}
			for (int i=1;i<=MD.GetNumColl();i++) {
				IDCollection l = InstanceOrg.GetCollByIndex(i);
				IDCollection l2 = InstanceNew.GetCollByIndex(i);
				l2.MoveFirst();
				while (l2.IsEof()==false) {
					l.Add(CloneInstanceInited(l2.GetAt()));
					l2.MoveNext();
				}
			}
			return InstanceOrg;				
		}

		/// <summary>
		/// Copies changed or non-null properties onto the loaded original. For each non-empty child
		/// collection it loads the stored children and matches each incoming child to a stored one
		/// by equal values of all its key properties; a match is updated recursively and removed
		/// from the incoming list.
		/// </summary>
		private static void UpdateInstance(IDDocument InstanceOrg, IDDocument InstanceNew) {
			DOMDObj MD = InstanceOrg.GetMD();
			for (int i=1;i<=MD.GetNumProp();i++) {
				IDVariant n = InstanceNew.GetPropByIndex(i);
				if (InstanceNew.GetPropOrigValue(i).Equals(n) == false || n.Type != IDVariant.ID_NULL) {
					InstanceOrg.SetPropByIndex(i, n);
				}
			}
			for (int i=1;i<=MD.GetNumColl();i++) {
				IDCollection cOrg = InstanceOrg.GetCollByIndex(i);
				IDCollection cNew = InstanceNew.GetCollByIndex(i);
				// An empty incoming collection leaves the stored children untouched.
				if (cNew.Count()==0) {
					continue;
				}
				MDOInit.LoadCollectionFromDB(InstanceOrg, 0, i);
				cNew.MoveFirst();
				while (cNew.IsEof()==false) {
					IDDocument doc = cNew.GetAt();
					DOMDObj dMD = doc.GetMD();
					cOrg.MoveFirst();
					while (cOrg.IsEof()==false) {
						IDDocument docChild = cOrg.GetAt();
						bool ok = false;
						for (int j=1;j<=dMD.GetNumProp();j++) {
							if (dMD.GetProp(j).PK) {
								if (docChild.GetPropByIndex(j).Equals(doc.GetPropByIndex(j))) {
									ok = true;
								}
								else {
									ok = false;
									break;
								}
							}
						}
						if (ok) {
							UpdateInstance(docChild, doc);
							cNew.RemoveAt();
							cNew.MovePrev();
							break;
						}
						cOrg.MoveNext();
					}
					cNew.MoveNext();
				}
				cNew.MoveFirst();
				while (cNew.IsEof()==false) {
					IDDocument doc = cNew.GetAt();
					doc.SetInserted(9999,true);
					cOrg.Add(doc);
				}
			}
		}

		/// <summary>
		/// Sets each parameter on the property whose name matches; GetPropertyIndex returns 0 for
		/// an unknown name, giving 400. With Convert true, as for PUT, ConvertVariant must also
		/// succeed; for a filtered GET only StringToVariant runs.
		/// </summary>
		private bool LoadPropertiesFromParameters(IDDocument Instance, bool Convert) {
			DOMDObj MD = Instance.GetMD();
			IDArray l2 = Parameters.GetKeys();
			for (int o=0;o<l2.Size();o++) {
				IDVariant n = l2.get_Value(new IDVariant(o));
				IDVariant v = Parameters.get_Value(n);
				int p = Instance.GetPropertyIndex(n.stringValue(), false, false, false, true);
				if (p==0) {
					GenerateError(400, "Property '" + n + "' not found");
					return false;
				}
				DOMDProp l = MD.GetProp(p);
				bool OK = true;
				try {
					v = MDOInit.StringToVariant(MainFrm, v.stringValue(), l, !Convert);
					if (Convert) {
						OK = MDOInit.ConvertVariant(v, l);
					}
				}
				catch(Exception) {
					OK = false;
				}
				if (!OK) {
					GenerateError(400, "Value '" + v.stringValue() + "' cannot be converted for property '" + l.ObjTag + "' of the class '" + MD.ObjTag + "'");
					return false;
				}
				Instance.SetPropByIndex(p,v);
			}
			return true;
		}

		/// <summary>
		/// Starts the description with an empty class map, which the recursive overload shares
		/// across all components.
		/// </summary>
		private XMLDoc GetMetaData(WebEntryPoint w) {
			return GetMetaData(w, null, new ArrayList());
		}

		/// <summary>
		/// First gathers into ClassMap every WebApi-enabled class plus the classes reachable from
		/// it. Then, for each library class in the map, it emits an EntityType with its own key and
		/// properties, EnumTypes for domains, navigation properties for links and collections, and
		/// Actions for listed methods. WebApi-enabled classes also get an EntitySet in one
		/// EntityContainer per schema. A nested call passes ds so child components add to the same
		/// DataServices node.
		/// </summary>
		private XMLDoc GetMetaData(WebEntryPoint w, XMLNode ds, ArrayList ClassMap) {
			XMLDoc o;
			XMLNode n;
			if (ds==null) {
				o = new XMLDoc();
				XMLNode p = o.AddNewElement("edmx:Edmx", "http://docs.oasis-open.org/odata/ns/edmx");
				p.SetAttribute("Version", "4.0");
				n = p.AddNewElement("edmx:DataServices", "http://docs.oasis-open.org/odata/ns/edmx");
			}
			else {
				o = ds.OwnerDocument;
				n = ds;
			}
			string XML_NS = "http://docs.oasis-open.org/odata/ns/edm";
			XMLNode schema = null;
			XMLNode container = null;
			IDMap l = new IDMap();

			// The second loop reads the created documents back from l2, so each class is
			// instantiated once per pass.
			IDArray l2 = w.GetLibraryObjList("",true);
			for (int i=0;i<l2.Size();i++) {
				IDDocument r2 = w.CreateDocument(l2.get_Value(new IDVariant(i)).stringValue());
				DOMDObj MD = r2.GetMD();
				if ((MD.Services&DOMDObj.SERVICE_WEBAPI) > 0) {
					GetClassHierarchy(w, MD, ClassMap);
				}
				l2.set_Object(new IDVariant(i), r2);
			}
			for (int i=0;i<l2.Size();i++) {
				IDDocument doc = (IDDocument)l2.get_Object(new IDVariant(i));
				DOMDObj MD = doc.GetMD();
				if (ClassMap.IndexOf(MD)==-1) {
					continue;
				}
				if (schema==null) {
					schema = n.AddNewElement("Schema", XML_NS);
					if (w.CompNameSpace!=null) {
						schema.SetAttribute("Namespace", w.CompNameSpace);
					}
					else {
						schema.SetAttribute("Namespace", "");
					}
				}
				XMLNode entitySet = null;
				if ((MD.Services & DOMDObj.SERVICE_WEBAPI)>0) {
					if (container==null) {
						container = schema.AddNewElement("EntityContainer", XML_NS);
						container.SetAttribute("Name", (w.CompNameSpace!=null?w.CompNameSpace.Substring(w.CompNameSpace.LastIndexOf(".")+1):w.Caption().stringValue()));
					}
					entitySet = container.AddNewElement("EntitySet", XML_NS);
					entitySet.SetAttribute("Name", MD.ObjTag);
					entitySet.SetAttribute("EntityType", (w.CompNameSpace!=null?w.CompNameSpace + ".":"") + MD.ObjTag);
				}			
				XMLNode entityType = schema.AddNewElement("EntityType", XML_NS);
				entityType.SetAttribute("Name", MD.ObjTag);	
				if (MD.BaseMD!=null) {
					entityType.SetAttribute("BaseType", doc.CreateDocument(MD.BaseMD.ObjTag).GetType().FullName);						
				}
				XMLNode key = null;
				// Only properties declared by this class, after BaseProps, are emitted; inherited
				// ones come through BaseType.
				for (int j=MD.BaseProps+1;j<=MD.GetNumProp();j++) {
					DOMDProp l3 = MD.GetProp(j);
					if (l3.PK) {
						if (key==null) {
							key = entityType.AddNewElement("Key", XML_NS);
						}
						XMLNode keyProp = key.AddNewElement("PropertyRef", XML_NS);
						keyProp.SetAttribute("Name", l3.ObjTag);						
					}
					XMLNode p4 = entityType.AddNewElement("Property", XML_NS);
					p4.SetAttribute("Name", l3.ObjTag);
					if (l3.Nullable==false) {
						p4.SetAttribute("Nullable", "false");
					}
					if (l3.Counter) {
						p4.SetAttribute("StoreGeneratedPattern", "Identity", "http://schemas.microsoft.com/ado/2009/02/edm/annotation");
					}
					string p = DataType2ODataType(l3.DataType, l3.MaxLength, l3.Concept);
					// A property with a value domain gets an enum type shared by every property
					// with the same data type and domain text; the first such property names it
					// ClassTag_PropTag_Types. The domain is read as alternating name and value
					// tokens.
					if (l3.Domain!=null) {
						string ns = MD.ObjTag + "_" + l3.ObjTag + "_Types";
						bool exists = l.ContainsKey(new IDVariant(l3.DataType + "$" + l3.Domain));
						if (exists) {
							ns = l.get_Value(new IDVariant(l3.DataType + "$" + l3.Domain)).stringValue();
						}
						else {
							l.set_Value(new IDVariant(l3.DataType + "$" + l3.Domain), new IDVariant(ns));						
						}
						p4.SetAttribute("Type", (w.CompNameSpace!=null?w.CompNameSpace+ ".":"") + ns);						
						if (exists==false) {
							XMLNode enumType = schema.AddNewElement("EnumType", XML_NS);
							enumType.SetAttribute("Name", ns);
							// Edm.Int32 is the default underlying enum type, so it is not written.
							if (p!="Edm.Int32") {
								enumType.SetAttribute("UnderlyingType", p);
							}
							StringTokenizer toks = new StringTokenizer();
							toks.setString(new IDVariant(l3.Domain));
							while (toks.hasNext()) {
								XMLNode enumMem = enumType.AddNewElement("Member", XML_NS);
								enumMem.SetAttribute("Name",toks.next().stringValue());
								enumMem.SetAttribute("Value",toks.next().stringValue());
							}
						}
					}
					else {
						p4.SetAttribute("Type", p);
						switch(l3.DataType) {
						case IDL.ID_STRING:
						case IDL.ID_PASSWORD:
						case IDL.ID_MEMO:
							// DO_ID strings map to Edm.Guid and get no MaxLength.
							if ("DO_ID".Equals(l3.Concept)) {
							}
							else {
								p4.SetAttribute("MaxLength", l3.MaxLength.ToString());
							}
							break;
						case IDL.ID_CURRENCY:
						case IDL.ID_NUMERIC:
							p4.SetAttribute("Precision", l3.MaxLength.ToString());
							p4.SetAttribute("Scale", l3.vScale.ToString());
							break;
						}
					}
				}
				for (int j=MD.BaseProps+1;j<=MD.GetNumProp();j++) {
					DOMDProp l3 = MD.GetProp(j);
					// A link to a class in the map becomes a navigation property with referential
					// constraints pairing this class's destination properties with the linked
					// class's source properties. Its partner is the first collection of the linked
					// class whose children are this class, and the entity set gets a binding only
					// when the linked class is WebApi-enabled too.
					if (l3.LinkedDoc!=null) {
						IDDocument doc2 = doc.CreateDocument(l3.LinkedDoc.GetDocumentClass());
						DOMDObj MD2 = doc2.GetMD();
						if (ClassMap.IndexOf(MD2) >= 0) {
							if (entitySet!=null && (MD2.Services & DOMDObj.SERVICE_WEBAPI)>0) {
								XMLNode navPro = entitySet.AddNewElement("NavigationPropertyBinding", XML_NS);
								navPro.SetAttribute("Path", l3.LinkedDoc.GetName());
								navPro.SetAttribute("Target", l3.LinkedDoc.GetDocumentClass());
							}
							XMLNode navPro2 = entityType.AddNewElement("NavigationProperty", XML_NS);
							navPro2.SetAttribute("Name", l3.LinkedDoc.GetName());
							navPro2.SetAttribute("Type", doc2.GetType().FullName);
							for (int k=1;k<=MD2.GetNumColl();k++) {
								DOMDColl l4 = MD2.GetColl(k);
								if (l4.ChildrenName==MD.ObjTag) {
									navPro2.SetAttribute("Partner", l4.Name);									
									break;
								}
							}
							for (int k=0;k<l3.LinkedDoc.GetNumProp();k++) {
								XMLNode constr = navPro2.AddNewElement("ReferentialConstraint", XML_NS);
								constr.SetAttribute("Property", MD.GetProp(l3.LinkedDoc.GetDstProp(k)).ObjTag);
								constr.SetAttribute("ReferencedProperty", MD2.GetProp(l3.LinkedDoc.GetSrcProp(k)).ObjTag);
							}
						}
					}
				}
				// Each own child collection becomes a collection-valued navigation property, whose
				// partner is the link on the first foreign-key property of the child class.
				for (int j=MD.BaseColls+1;j<=MD.GetNumColl();j++) {
					DOMDColl l4 = MD.GetColl(j);
					IDDocument doc2 = doc.CreateDocument(l4.ChildrenName);
					DOMDObj MD2 = doc2.GetMD();
					XMLNode navPro = entityType.AddNewElement("NavigationProperty", XML_NS);
					navPro.SetAttribute("Name", l4.Name);
					navPro.SetAttribute("Type", "Collection(" + doc2.GetType().FullName + ")");
					if (l4.PKColl.Count>0) {
						DOMDProp l3 = MD2.GetProp(MD2.GetPropIndex((string)l4.FKColl[0]));
						if (l3!=null && l3.LinkedDoc!=null) {
							navPro.SetAttribute("Partner", l3.LinkedDoc.GetName());
						}
					}
				}
				
				// Each listed entry matched to a public method becomes an Action. Instance methods
				// are bound through an instance parameter of this type, while static ones are also
				// exposed as ActionImport ClassTag__name. Parameter types follow the entry's list
				// in order, skipping the two framework parameters of static methods, and an int
				// return adds no ReturnType.
				if (MD.WebApiMethods.Length > 0) {
					string[] l5 = MD.WebApiMethods.Split(';');
					foreach (string ms in l5) {
						string retType = "";
						string action = "";
						string z = ms.Substring(0, ms.IndexOf("("));
						string[] t = z.Split('|');
						if (t.Length==2) {
							retType = t[0];
							action = t[1];
						}
						else {
							action = t[0];
						}
						System.Reflection.MethodInfo[] l6 = doc.GetType().GetMethods();
						foreach (System.Reflection.MethodInfo m in l6) {
							if (m.IsPublic==false)
								continue;
							if (string.Compare(m.Name, action, true)==0) {
								XMLNode act = schema.AddNewElement("Action", XML_NS);
								act.SetAttribute("Name", action);
								if (m.IsStatic==false) {
									act.SetAttribute("IsBound", "true");
									XMLNode ab = act.AddNewElement("Parameter", XML_NS);
									ab.SetAttribute("Name", "instance");
									ab.SetAttribute("Type", doc.GetType().FullName);
								}
								else {
									// Expose also as a static method
									if (container==null) {
										container = schema.AddNewElement("EntityContainer", XML_NS);
										container.SetAttribute("Name", (w.CompNameSpace!=null?w.CompNameSpace.Substring(w.CompNameSpace.LastIndexOf(".")+1):w.Caption().stringValue()));
									}
									XMLNode actS = container.AddNewElement("ActionImport", XML_NS);
									actS.SetAttribute("Name", MD.ObjTag + "__" + action);
									actS.SetAttribute("Action", (w.CompNameSpace!=null?w.CompNameSpace + ".":"") + action);
								}
								int k = 0;
								string ClearMD = ms.Substring(ms.IndexOf("(")+1);
								ClearMD = ClearMD.Substring(0, ClearMD.Length-1);
								string[] ClearParams = ClearMD.Split(',');
								System.Reflection.ParameterInfo[] l7 = m.GetParameters();
								foreach (System.Reflection.ParameterInfo par in l7) {
									if (m.IsStatic && (typeof(WebEntryPoint).IsAssignableFrom(par.ParameterType) || typeof(IMDBObj).IsAssignableFrom(par.ParameterType))) {
										continue;
									}
									string type = ClearParams[k];
									XMLNode parNo = act.AddNewElement("Parameter", XML_NS);
									parNo.SetAttribute("Name", par.Name);
									if (par.ParameterType==typeof(IDVariant)) {
										parNo.SetAttribute("Type", DataType2ODataType(Int32.Parse(type)));
									}
									else if (par.ParameterType==typeof(IDCollection)) {
										string t2 = "";
										if (type.IndexOf("<")>0) {
											IDDocument le = doc.CreateDocument(type.Substring(type.IndexOf("<")+1,type.Length-4));
											t2 = le.GetType().FullName;
										}
										parNo.SetAttribute("Type", "Collection(" + t2 + ")");								
									}
									else if (typeof(IDDocument).IsAssignableFrom(par.ParameterType)) {
										parNo.SetAttribute("Type", par.ParameterType.FullName);
									}
									k++;
								}
								if (m.ReturnType!=typeof(int)) {
									XMLNode ret = act.AddNewElement("ReturnType", XML_NS);
									if (m.ReturnType==typeof(bool)) {
										ret.SetAttribute("Type", DataType2ODataType(IDL.ID_BOOL));
									}
									else if (m.ReturnType==typeof(IDVariant)) {
										ret.SetAttribute("Type", DataType2ODataType(Int32.Parse(retType)));
									}
									else if (m.ReturnType==typeof(IDCollection)) {
										string t2 = "";
										if (retType.IndexOf("<")>0) {
											IDDocument le = doc.CreateDocument(retType.Substring(retType.IndexOf("<")+1,retType.Length-4));
											t2 = le.GetType().FullName;
										}
										ret.SetAttribute("Type", "Collection(" + t2 + ")");								
									}
									else if (typeof(IDDocument).IsAssignableFrom(m.ReturnType)) {
										ret.SetAttribute("Type", m.ReturnType.FullName);
									}
								}
							}
						}
					}
				}
			}
			
			// Child components are described into the same DataServices node with the same class
			// map.
			for (int i=0;i<w.CompList.Count;i++) {
				GetMetaData((WebEntryPoint)w.CompList[i], n, ClassMap);
			}
			return o;
		}

		/// <summary>
		/// Adds MD, then recursively its base class, its WebApi-enabled linked classes and every
		/// child-collection class; the IndexOf check stops loops between classes that refer to each
		/// other.
		/// </summary>
		private void GetClassHierarchy(WebEntryPoint w, DOMDObj MD, ArrayList map) {
			if(map.IndexOf(MD)>=0) {
				return;
			}
			map.Add(MD);
			if (MD.BaseMD!=null) {
				GetClassHierarchy(w, MD.BaseMD, map);
			}
			for (int i=MD.BaseProps+1;i<=MD.GetNumProp();i++) {
				DOMDProp l = MD.GetProp(i);
				if (l.LinkedDoc!=null) {
					IDDocument r2 = w.CreateDocument(l.LinkedDoc.GetDocumentClass());
					if ((r2.GetMD().Services&DOMDObj.SERVICE_WEBAPI) > 0) {
						GetClassHierarchy((WebEntryPoint)r2.GetMainFrm(), r2.GetMD(), map);
					}
				}
			}
			for (int i=MD.BaseColls+1;i<=MD.GetNumColl();i++) {
				DOMDColl l4 = MD.GetColl(i);
				IDDocument doc2 = w.CreateDocument(l4.ChildrenName);
				GetClassHierarchy((WebEntryPoint)doc2.GetMainFrm(), doc2.GetMD(), map);
			}
		}

		/// <summary>
		/// With MaxLength 0, any integer type maps to Edm.Int16 and any float to Edm.Single.
		/// </summary>
		public static string DataType2ODataType(int DataType) {
			return DataType2ODataType(DataType, 0);
		}
		public static string DataType2ODataType(int DataType, int MaxLength) {
			return DataType2ODataType(DataType, MaxLength, null);
		}
		/// <summary>
		/// Integer width follows MaxLength as a digit count: under 5 gives Int16, under 10 Int32,
		/// otherwise Int64, so MaxLength 9 gives Edm.Int32. Floats under 8 give Single, and an
		/// unknown type gives null.
		/// </summary>
		public static string DataType2ODataType(int DataType, int MaxLength, string Concept) {
			switch(DataType) {
			case IDL.ID_STRING:
			case IDL.ID_PASSWORD:
			case IDL.ID_MEMO:
				if ("DO_ID".Equals(Concept)) {
					return "Edm.Guid";
				}
				return "Edm.String";
			case IDL.ID_INT:
				if (MaxLength < 5) {
					return "Edm.Int16";
				}
				else if (MaxLength < 10) {
					return "Edm.Int32";
				}
				return "Edm.Int64";
			case IDL.ID_FLOAT:
				if (MaxLength < 8) {
					return "Edm.Single";
				}
				return "Edm.Double";
			case IDL.ID_CURRENCY:
			case IDL.ID_NUMERIC:
				return "Edm.Decimal";
			case IDL.ID_DATE:
				return "Edm.Date";
			case IDL.ID_TIME: 
				return "Edm.TimeOfDay";
			case IDL.ID_DATETIME: 
				return "Edm.DateTimeOffset";
			case IDL.ID_BOOL: 
				return "Edm.Boolean";
			case IDL.ID_BINARY:
				return "Edm.Binary";
			default:
				return null;
			}	
		}
	}
}
