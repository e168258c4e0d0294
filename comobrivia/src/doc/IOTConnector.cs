/*
 * Maps metadata-described documents onto a Salesforce or OData REST service for login, loading,
 * saving, lookups and remote actions. InitMetadata parses each class's IOT_TAG XML once, and
 * ServiceConnector keeps one connector per endpoint in the application's ServiceConnectors table.
 * Each data method builds a relative URL, adds a header from AddAuthorizationHeader, lets a
 * virtual hook rewrite or skip the request, and sends it through DoHttpRequest, which prefixes
 * ServiceEndpoint and parses JSON replies. Collection replies pass through LoadCollectionFromJSON,
 * and OData totals beyond the first page are fetched later by GetMissingDoc. OAuth runs as
 * Authenticate, then RequestAccessToken on the callback, with IsAuthenticated refreshing expired
 * tokens.
 */
using System;
using System.Collections;

namespace com.obrivia.doc;

/// <summary>
/// Holds one service's settings and OAuth session state. Instances belong to one application and
/// endpoint, while FirstConnectors and DocMDMap are static and shared by every instance. Most
/// instance methods log through MainFrm, so a connector must pass through set_ServiceConnector or
/// SetMainFrm before its first request.
/// </summary>
public class IOTConnector
{
    /// <summary>
    /// Base URL that DoHttpRequest puts in front of every relative path. It is also the key in the
    /// ServiceConnectors table and in FirstConnectors, and the prefix of DocMDMap keys, so changing
    /// it after registration leaves those entries under the old value.
    /// </summary>
    public String ServiceEndpoint = "";
    
    /// <summary>
    /// 1 selects JSON: an application/json Accept header, JSON request bodies and the JSON-only
    /// markers in VariantToString; any other value asks for text/xml. The value is also passed as
    /// the format to XMLDoc.LoadFromString for token replies and to SaveToXML for save bodies.
    /// </summary>
    public int ServiceFormat = 1;
    
    /// <summary>
    /// AuthenticationRequired turns OAuth on only when both AuthorizationEndpoint and TokenEndpoint
    /// are non-empty, and for the Salesforce type set_ServiceConnector fills both. RedirectUri gets
    /// the WCI callback item appended when sent, and ClientID and ClientSecret are the only values
    /// CheckAuthenticationParameters demands.
    /// </summary>
    public String AuthorizationEndpoint = "";
    public String TokenEndpoint = "";
    public String RedirectUri = "";
    public String ClientID = "";
    public String ClientSecret = "";
    public String Scope = "";
    
    /// <summary>
    /// Written by RequestAccessToken. RefreshAccessToken blanks AccessToken before asking again, so
    /// any failed refresh leaves it empty and IsAuthenticated false. RefreshToken is replaced only
    /// by a full code exchange, never by a refresh.
    /// </summary>
    public String AccessToken = "";
    public String RefreshToken = "";
    /// <summary>
    /// Holds the state value sent by Authenticate until RequestAccessToken compares and clears it;
    /// while it is empty, no request is pending and every callback is refused.
    /// </summary>
    private String OAuthState = "";
    /// <summary>
    /// DateTime.MaxValue means the token never expires; IsAuthenticated compares this value with
    /// IDL.Now to decide on a refresh.
    /// </summary>
    public DateTime AccessTokenLifetime = DateTime.MaxValue;
    
    /// <summary>
    /// Used for a Basic Authorization header only when OAuth is not required and Username is
    /// non-empty.
    /// </summary>
    public String Username = "";
    public String Password = "";

    /// <summary>
    /// Service kinds chosen by ServiceType. Most URL and filter builders branch only on
    /// SERTYPE_SALESFORCE and SERTYPE_ODATA, so with SERTYPE_OTHER many of them produce an empty or
    /// bare string.
    /// </summary>
    public const int SERTYPE_OTHER = 0;
    public const int SERTYPE_SALESFORCE = 1;
    public const int SERTYPE_ODATA = 2;
    public int ServiceType = SERTYPE_OTHER;
    
    /// <summary>
    /// Added to IDL.Now with interval code "n" to set the token lifetime when a Salesforce token
    /// reply carries no expire_in.
    /// </summary>
    public int SalesforceSessionTimeout = 120;
    /// <summary>
    /// Stays -1 until metadata or a first connector sets it. The version tests below use &lt;= 2,
    /// == 3, == 4 or &lt; 4, so -1 follows the version-2 branches such as __count and results, and
    /// also the $inlinecount branches chosen for anything other than 4.
    /// </summary>
    public int ODataVersion = -1;
    
    /// <summary>
    /// Name of the metadata tag that holds the class's service description; InitMetadata reads it
    /// and then blanks it.
    /// </summary>
    public const String IOT_TAG = "ID_IOTDATA";
    
	/// <summary>
	/// Entry point used for logging through getDTTObj, for redirects and for request parameters;
	/// the OAuth methods cast it to the ids WebEntryPoint.
	/// </summary>
	protected IWebEntryPoint MainFrm;
	
    /// <summary>
    /// imdb is not used in this implementation; the cast throws when mainfrm is not an
    /// IWebEntryPoint.
    /// </summary>
    public virtual void SetMainFrm(Object mainfrm, Object imdb)
    {
        MainFrm = (IWebEntryPoint)mainfrm;
    }

    /// <summary>
    /// Registers Connector under ServiceEndpoint in the table owned by w's application, replacing
    /// any earlier entry, so every caller that resolves to that application gets the same instance.
    /// The application must be an ids or a ws WebEntryPoint: otherwise the table stays null and the
    /// indexer throws. MainFrm is set only if still empty, RedirectUri defaults to the ids
    /// application URL, and the Salesforce endpoints are written last.
    /// </summary>
    public static void set_ServiceConnector(IWebEntryPoint w, String ServiceEndpoint, IOTConnector Connector)
    {
        IWebEntryPoint w2 = w.GetApplication();
        
        Hashtable serviceConnectors = null;
        if (w2 is com.obrivia.ids.WebEntryPoint)
            serviceConnectors = ((com.obrivia.ids.WebEntryPoint)w2).ServiceConnectors;
        if (w2 is com.obrivia.ws.WebEntryPoint)
            serviceConnectors = ((com.obrivia.ws.WebEntryPoint)w2).ServiceConnectors;
        
        serviceConnectors[ServiceEndpoint] = Connector;
        
        Connector.ServiceEndpoint = ServiceEndpoint;

        // An existing MainFrm is kept, so re-registering a connector does not move its logging and
        // redirects to another entry point.
        if (Connector.MainFrm == null)
            Connector.SetMainFrm(w2, w2.getIMDB());

        // Only an ids application supplies a URL to return to; under a ws application RedirectUri
        // stays empty unless it was set beforehand.
        if (Connector.RedirectUri.Length == 0 && w2 is com.obrivia.ids.WebEntryPoint)
            Connector.RedirectUri = ((com.obrivia.ids.WebEntryPoint)w2).GetAppUrl(true, true);

        // For the Salesforce type both OAuth endpoints are overwritten at every registration, so
        // values set earlier are replaced and AuthenticationRequired becomes true.
        switch (Connector.ServiceType)
        {
            case SERTYPE_SALESFORCE:
                Connector.AuthorizationEndpoint = "https://login.salesforce.com/services/oauth2/authorize";
                Connector.TokenEndpoint = "https://login.salesforce.com/services/oauth2/token";
                break;
        }
    }
    
    /// <summary>
    /// Returns the application's connector for ServiceEndpoint and creates and registers one on
    /// first use. A null or empty endpoint gives null, so callers must check. A new connector
    /// copies ServiceType, ServiceFormat and ODataVersion from the FirstConnectors entry; settings
    /// such as ClientID are not copied and start empty.
    /// </summary>
    public static IOTConnector ServiceConnector(IWebEntryPoint w, String ServiceEndpoint)
    {
        if (ServiceEndpoint == null || ServiceEndpoint.Length == 0)
            return null;

        IWebEntryPoint w2 = w.GetApplication();
        
        Hashtable serviceConnectors = null;
        if (w2 is com.obrivia.ids.WebEntryPoint)
            serviceConnectors = ((com.obrivia.ids.WebEntryPoint)w2).ServiceConnectors;
        if (w2 is com.obrivia.ws.WebEntryPoint)
            serviceConnectors = ((com.obrivia.ws.WebEntryPoint)w2).ServiceConnectors;

        // The application's own table is consulted first, so a connector already registered in
        // this application wins over the FirstConnectors copy.
        IOTConnector ret = (IOTConnector)serviceConnectors[ServiceEndpoint];
        
        if (ret == null)
        {
            ret = new IOTConnector();
            // The class metadata is read once (InitMetadata); a later session's connector takes
            // the service's kind and format from the first one.
            IOTConnector first = (IOTConnector)FirstConnectors[ServiceEndpoint];
            // Without a first entry the new connector keeps the defaults: SERTYPE_OTHER, format 1
            // and ODataVersion -1.
            if (first != null)
            {
                ret.ServiceType = first.ServiceType;
                ret.ServiceFormat = first.ServiceFormat;
                ret.ODataVersion = first.ODataVersion;
            }
            // Registration runs after the copy, so set_ServiceConnector's switch sees the copied
            // ServiceType and fills the Salesforce OAuth endpoints for this new instance too.
            set_ServiceConnector(w, ServiceEndpoint, ret);
        }

        return ret;
    }
    
    /// <summary>
    /// Static and synchronized: maps an endpoint to the connector that InitMetadata last
    /// configured. It is shared by every application in the process and read when another
    /// application first asks for that endpoint.
    /// </summary>
    private static Hashtable FirstConnectors = Hashtable.Synchronized(new Hashtable());
    /// <summary>
    /// Static map from "endpoint|IOTCode" to a class ObjTag; SetDocMDMap writes it and
    /// CreateIOTDocument reads it, both under a lock on the map.
    /// </summary>
    private static IDMap DocMDMap = new IDMap();
    
    /// <summary>
    /// Parses the class metadata's IOT_TAG XML once per DOMDObj: the lock on MD and the non-null
    /// MD.ServiceEndpoint test make every later call return at once. On success it configures and
    /// records the connector for the endpoint and resolves property links and collection keys. Any
    /// exception is logged and swallowed, and whatever was set before it stays set.
    /// </summary>
    public static void InitMetadata(Object w, DOMDObj MD)
    {
        lock (MD)
        {
            if (MD.ServiceEndpoint != null)
                return;

            // The root element's attributes carry Endpoint, Code, Type, Format, ODataVersion,
            // ODataEntitySet, ODataNamespace, ODataWithEtag and Methods; each property and
            // collection carries its own IOTData XML.
            string data = MD.GetTag(new IDVariant(IOT_TAG)).stringValue();

            // An empty tag, including one already blanked, marks the class as handled with
            // endpoint "", so later calls return at once.
            if (data.Length == 0)
            {
                MD.ServiceEndpoint = "";
                return;
            }
            
            // The tag is blanked before parsing. If parsing fails before MD.ServiceEndpoint is
            // set, the next call reads empty data and marks the class as having no service instead
            // of retrying.
            MD.SetTag(new IDVariant(IOT_TAG), new IDVariant());

            try
            {
                XMLDoc d = new XMLDoc();

                d.LoadFromString(data);

                XMLNode n = d.GetRootNode();

                MD.ServiceEndpoint = n.GetAttribute("Endpoint");
                MD.IOTCode = n.GetAttribute("Code");
                
                // Gets or creates this application's connector. Type, Format and ODataVersion
                // override its fields only when the attribute is present, and int.Parse throws on
                // non-numeric text, which the catch below logs.
                IOTConnector conn = ServiceConnector((IWebEntryPoint)w, MD.ServiceEndpoint);
                
                if (n.GetAttribute("Type").Length > 0)
                    conn.ServiceType = int.Parse(n.GetAttribute("Type"));
                if (n.GetAttribute("Format").Length > 0)
                    conn.ServiceFormat = int.Parse(n.GetAttribute("Format"));
                if (n.GetAttribute("ODataVersion").Length > 0)
                    conn.ODataVersion = int.Parse(n.GetAttribute("ODataVersion"));
                if (n.GetAttribute("ODataEntitySet").Length > 0)
                    MD.ODataEntitySet = n.GetAttribute("ODataEntitySet");
                if (n.GetAttribute("ODataNamespace").Length > 0)
                    MD.ODataNamespace = n.GetAttribute("ODataNamespace");
                // Any non-empty value, even "0", turns ETag handling on; SaveDocToDB then sends
                // If-Match: * in phases 2 and 3.
                if (n.GetAttribute("ODataWithEtag").Length > 0)
                    MD.ODataWithEtag = true;
                
                // Recorded after the overrides, so connectors created later for other applications
                // copy the parsed type, format and version. SetDocMDMap lets CreateIOTDocument
                // find this class by its Code without scanning the library.
                FirstConnectors[MD.ServiceEndpoint] = conn;
                SetDocMDMap(MD);
                
                // Kept as raw text; CallAction parses the ';'-separated method descriptors on each
                // call.
                if (n.GetAttribute("Methods").Length > 0)
                    MD.IOTMethods = n.GetAttribute("Methods");

                // Properties are 1-based. Each IOTData root gives Code, ODataType, Counter (true
                // only for the exact text "-1") and an optional FK list; child LinkedDocs nodes
                // describe multi-column links.
                for (int i = 1; i <= MD.GetNumProp(); ++i)
                {
                    DOMDProp p = MD.GetProp(i);
                    if (p.IOTData != null && p.IOTData.Length > 0)
                    {
                        d.LoadFromString(p.IOTData);

                        n = d.GetRootNode();

                        p.IOTCode = n.GetAttribute("Code");
                        p.ODataType = n.GetAttribute("ODataType");
                        p.Counter = n.GetAttribute("Counter").Equals("-1");
                        
                        if (n.GetAttribute("FK").Length > 0)
                        {
                            // FK is a comma list of "Type.field" entries, each split at its first
                            // dot. An entry without a dot makes Substring throw, which ends the
                            // rest of the parse through the catch. Each resolvable entry creates a
                            // new link and assigns it to p.LinkedDoc, so with several entries only
                            // the last one that resolves remains.
                            String[] fks = n.GetAttribute("FK").Split(',');
                            
                            foreach (String fk in fks)
                            {
                                int j = fk.IndexOf(".");
                                String type = fk.Substring(0, j);
                                String fieldname = fk.Substring(j + 1);
                                
                                IDDocument ldoc = CreateIOTDocument(conn, (IWebEntryPoint)w, type);
                                if (ldoc != null)
                                {
                                    // A one-column link: slot 0 pairs the named field's index in
                                    // the linked class with this property's own index, the order
                                    // in which SaveDocToDB reads them back through GetSrcProp and
                                    // GetDstProp.
                                    DOMDLinkedDoc l = new DOMDLinkedDoc(ldoc.TypeName(), 1);
                                    l.SetLinkedProp(0, ldoc.GetPropertyIndex(fieldname, false, false, false, false, true), p.Index);
                                    p.LinkedDoc = l;
                                }
                            }
                        }
                            
                        // Each LinkedDocs child replaces p.LinkedDoc with a link named by its Name
                        // attribute, which GetODataExpand and SaveDocToDB use as the navigation
                        // name.
                        while (n.HasNextNode())
                        {
                            XMLNode ln = n.GetNextNode();
                            if (ln.Name().Equals("LinkedDocs"))
                            {
                                String type = ln.GetAttribute("Type");
                                
                                IDDocument ldoc = CreateIOTDocument(conn, (IWebEntryPoint)w, type);
                                if (ldoc != null)
                                {
                                    // SrcProp and DstProp are parallel comma lists: DstProp names
                                    // are resolved in the linked class and SrcProp codes in this
                                    // class by IOTCode. For SrcProp "A,B" and DstProp "X,Y" the
                                    // link gets the slots (X, A) and (Y, B); a DstProp list
                                    // shorter than SrcProp makes the index throw.
                                    String[] srcs = ln.GetAttribute("SrcProp").Split(',');
                                    String[] dsts = ln.GetAttribute("DstProp").Split(',');
                                    
                                    DOMDLinkedDoc l = new DOMDLinkedDoc(ldoc.TypeName(), srcs.Length);
                                    l.SetName(ln.GetAttribute("Name"));
                                    p.LinkedDoc = l;
                                    
                                    for (int j = 0; j < srcs.Length; j++)
                                        l.SetLinkedProp(j, ldoc.GetPropertyIndex(dsts[j], false, false, false, false, true), MD.GetIOTCodeIndex(srcs[j]));
                                }
                            }
                        }
                    }
                }
                
                // Collections are 1-based too. Code names the navigation path used by
                // LoadCollectionFromDB, any NM value flags a many-to-many collection for
                // SaveDocToDB, and PKs/FKs pair parent key codes with child codes.
                for (int i = 1; i <= MD.GetNumColl(); ++i)
                {
                    DOMDColl c = MD.GetColl(i);
                    if (c.IOTData.Length > 0)
                    {
                        d.LoadFromString(c.IOTData);

                        n = d.GetRootNode();
                        c.IOTCode = n.GetAttribute("Code");
                        if (n.GetAttribute("NM").Length > 0)
                            c.IOTMultiplicityNM = true;
                        
                        if (n.GetAttribute("PKs").Length > 0)
                        {
                            // A child document is created only to reach its metadata, so child
                            // property codes are looked up in the child class's own DOMDObj.
                            DOMDObj md = ((IWebEntryPoint)w).CreateDocument(c.ChildrenName).GetMD();
                            
                            String[] pks = n.GetAttribute("PKs").Split(',');
                            String[] fks = n.GetAttribute("FKs").Split(',');
                            // For each position j, the ObjTags of the parent property whose
                            // IOTCode equals pks[j] and of the child property whose IOTCode equals
                            // fks[j] are stored. A code with no match adds nothing, so the two
                            // lists stay in parallel order only when every code matches. FKs needs
                            // at least as many entries as PKs, or the index throws.
                            for (int j = 0; j < pks.Length; j++)
                            {
                                for (int k = 1; k <= MD.GetNumProp(); ++k)
                                {
                                    DOMDProp p = MD.GetProp(k);
                                    if (p.IOTCode.Equals(pks[j]))
                                    {
                                        c.PKColl.Add(p.ObjTag);
                                        break;
                                    }
                                }
                                for (int k = 1; k <= md.GetNumProp(); ++k)
                                {
                                    DOMDProp p = md.GetProp(k);
                                    if (p.IOTCode.Equals(fks[j]))
                                    {
                                        c.FKColl.Add(p.ObjTag);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ((IWebEntryPoint)w).getDTTObj().AddException("", "IOTConnector.InitMetadata", MD.UIName + ": Can't init MetaData", e);
            }
        }
    }

    /// <summary>
    /// Starts the OAuth authorization-code flow by redirecting the browser to
    /// AuthorizationEndpoint. It returns without a redirect when a token is already valid, when
    /// MainFrm is a ws WebEntryPoint, or when ClientID or ClientSecret is missing. The reply
    /// arrives later as a request that RequestAccessToken handles, and it must run on this same
    /// instance to find the OAuthState set here.
    /// </summary>
    public void Authenticate()
    {
        if (IsAuthenticated())
        {
            MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.Authenticate", "Authentication already done");
            return;
        }
        
        if (MainFrm is com.obrivia.ws.WebEntryPoint)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.Authenticate", "Unable to authenticate user in Batch Service");
            return;
        }
        
        if (MainFrm is com.obrivia.ws.WebEntryPoint)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.Authenticate", "Unable to authenticate user in Web Service");
            return;
        }
        
        if (!CheckAuthenticationParameters())
            return;

        IDMap parameters = new IDMap();
        
        parameters.set_Value(new IDVariant("response_type"), new IDVariant("code"));
        parameters.set_Value(new IDVariant("client_id"), new IDVariant(ClientID));
        // The redirect URI is RedirectUri plus the WCI callback item. RequestAccessToken sends the
        // identical string, since the token endpoint compares the two.
        parameters.set_Value(new IDVariant("redirect_uri"), new IDVariant(RedirectUri + "?WCI=" + com.obrivia.ids.Glb.ITEM_OAUTH));
        if (Scope.Length > 0)
            parameters.set_Value(new IDVariant("scope"), new IDVariant(Scope));
        // The state names the service for the callback and carries a random nonce that the callback must give back.
        byte[] nonce = new byte[16];
        using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            rng.GetBytes(nonce);
        // 16 random bytes become 32 hexadecimal characters once BitConverter's dashes are removed,
        // joined to the Base64 endpoint by a dot.
        OAuthState = IDL.Base64Encode(ServiceEndpoint) + "." + BitConverter.ToString(nonce).Replace("-", "");
        parameters.set_Value(new IDVariant("state"), new IDVariant(OAuthState));

        IDVariant skip = new IDVariant();
        MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.Authenticate", "Service " + ServiceEndpoint + ": Fire BeforeOAuthRequestCode Event");
        // The hook may add, change or remove parameters, including state, and may set Skip.
        // OAuthState keeps the value generated here even if the hook changes the state it sends,
        // so the callback would then be refused.
        BeforeOAuthRequestCode(parameters, skip);

        if (skip.isFalse())
        {
            String url = AuthorizationEndpoint;
            
        	// The query string follows the order GetKeys returns. Keys are written as they are,
        	// and only values are URL-encoded.
        	IDArray arraykeys = parameters.GetKeys();
        	for (int i = 0; i < arraykeys.Size(); ++i)
        	{
        	    IDVariant key = arraykeys.get_Value(new IDVariant(i));
        	    String value = parameters.get_Value(key).stringValue();
        	    url += (i == 0 ? "?" : "&") + key.stringValue() + "=" + com.obrivia.ids.Glb.URLEncode(value);
        	}
        	
        	// The cast requires an ids WebEntryPoint; the redirect opens a new window only when
        	// the UseRD4 parameter is on and the page runs inside the shell.
        	com.obrivia.ids.WebEntryPoint wep = (com.obrivia.ids.WebEntryPoint)MainFrm;
        	wep.set_RedirectTo(new IDVariant(url));
        	wep.set_RedirectNewWindow(wep.ParamsObj().UseRD4 && wep.ShellObject.IsInsideShell());
        }
    }
    
    /// <summary>
    /// Handles the authorization callback: it checks state, logs the error or code, fires
    /// AfterOAuthRequestCode, then exchanges the code at TokenEndpoint and stores AccessToken,
    /// RefreshToken and AccessTokenLifetime. AfterOAuthRequestToken fires whether the exchange
    /// succeeded, got an OAuth error or threw, but not when a hook skipped the exchange.
    /// </summary>
    public void RequestAccessToken()
    {
        // The callback's query values come from the ids entry point, so this method needs that
        // kind of MainFrm.
        IDMap parameters = ((com.obrivia.ids.WebEntryPoint)MainFrm).GetRequestParams();
        
        IDVariant vError = parameters.get_Value(new IDVariant("error"));
        IDVariant vCode = parameters.get_Value(new IDVariant("code"));
        
        // Only the answer to this connector's own request (Authenticate) is taken, and only once.
        if (OAuthState.Length == 0 || !OAuthState.Equals(parameters.get_Value(new IDVariant("state")).stringValue()))
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.RequestAccessToken", "OAuth state not valid");
            return;
        }
        // Cleared before the reply is examined, so even an error reply uses up the state, and a
        // new Authenticate call is needed to try again.
        OAuthState = "";

        if (vError.stringValue().Length > 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.RequestAccessToken", "OAuth request code error");
            MainFrm.getDTTObj().AddMsgToken("", "error", vError);
            MainFrm.getDTTObj().AddMsgToken("", "error_description", parameters.get_Value(new IDVariant("error_description")));
        }
        else if (vCode.stringValue().Length == 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.RequestAccessToken", "Code not found");
        }
        else
        {
            MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.RequestAccessToken", "Code obtained");
            MainFrm.getDTTObj().AddMsgToken("", "code", vCode.stringValue());
        }
        
        IDVariant skip = new IDVariant();
        MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.RequestAccessToken", "Service " + ServiceEndpoint + ": Fire AfterOAuthRequestCode Event");
        AfterOAuthRequestCode(parameters, skip);

        // The hook runs even for error or codeless replies. Afterwards the exchange stops when the
        // hook set Skip, the provider sent an error, or no code arrived.
        if (skip.isTrue() || vError.stringValue().Length > 0 || vCode.stringValue().Length == 0)
        {
            MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.RequestAccessToken", "Service " + ServiceEndpoint + ": access token request interrupted");
            return;
        }

        // The request map is cleared and reused for the token request, which carries grant_type
        // authorization_code with the code, the client credentials and the same redirect URI that
        // Authenticate sent.
        parameters.Clear();

        parameters.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("TEXT"));
        parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
        parameters.set_Value(new IDVariant("code"), new IDVariant(vCode));
        parameters.set_Value(new IDVariant("grant_type"), new IDVariant("authorization_code"));
        parameters.set_Value(new IDVariant("client_id"), new IDVariant(ClientID));
        parameters.set_Value(new IDVariant("client_secret"), new IDVariant(ClientSecret));
        parameters.set_Value(new IDVariant("redirect_uri"), new IDVariant(RedirectUri + "?WCI=" + com.obrivia.ids.Glb.ITEM_OAUTH));

        skip = new IDVariant();
        MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.BeforeOAuthRequestToken", "Service " + ServiceEndpoint + ": Fire BeforeOAuthRequestToken Event");
        BeforeOAuthRequestToken(parameters, skip);

        if (skip.isTrue())
            return;

        IDVariant content = new IDVariant();
        try
        {
            // TokenEndpoint is used as a full URL rather than through DoHttpRequest, so
            // ServiceEndpoint is not prefixed and no status check is made. Failures show up only
            // as an error attribute in the reply or as an exception.
            content = IDL.HttpRequest(MainFrm, new IDVariant(TokenEndpoint), parameters);

            XMLDoc json = new XMLDoc();
            
            // The reply is parsed in ServiceFormat, and its fields are read as attributes of the
            // root node.
            json.LoadFromString(content.stringValue(), ServiceFormat);
            
            XMLNode n = json.GetRootNode();
            
            if (n.GetAttribute("error").Length > 0)
            {
                MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.RequestAccessToken", "OAuth request access token error");
                MainFrm.getDTTObj().AddMsgToken("", "error", n.GetAttribute("error"));
                MainFrm.getDTTObj().AddMsgToken("", "error_description", n.GetAttribute("error_description"));
            }
            else
            {
                AccessToken = n.GetAttribute("access_token");
                RefreshToken = n.GetAttribute("refresh_token");
                // Lifetime rules: with expire_in, that many units of interval "s" are added to
                // now; for Salesforce without it, SalesforceSessionTimeout units of "n" (120 by
                // default); otherwise the token never expires. For expire_in "3600" the token
                // counts as expired once IDL.Now passes the load time plus 3600 "s" units.
                if (n.GetAttribute("expire_in").Length > 0)
                    AccessTokenLifetime = IDL.DateAdd(new IDVariant("s"), new IDVariant(n.GetAttribute("expire_in")), IDL.Now()).dateValue();
                else if (ServiceType == SERTYPE_SALESFORCE)
                    AccessTokenLifetime = IDL.DateAdd(new IDVariant("n"), new IDVariant(SalesforceSessionTimeout), IDL.Now()).dateValue();
                else
                    AccessTokenLifetime = DateTime.MaxValue;
                
                if (AccessToken.Length > 0)
                {
                    MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.RequestAccessToken", "AccessToken obtained");
                    // Token values are never logged, only "***" placeholders.
                    MainFrm.getDTTObj().AddMsgToken("", "access_token", "***");
                    if (RefreshToken.Length > 0)
                        MainFrm.getDTTObj().AddMsgToken("", "refresh_token", "***");
                }
            }
        }
        catch (Exception e)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.RequestAccessToken", "OAuth request access token error: " + e);
        }
        
        MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.AfterOAuthRequestToken", "Service " + ServiceEndpoint + ": Fire AfterOAuthRequestToken Event");
        // After the request the same map holds the response header lines under ID_HEADERS and the
        // status under ID_RESPONSECODE. Each line is split at its first colon, so "Content-Type:
        // text/plain" becomes key "Content-Type" with value " text/plain", leading space kept.
        IDMap headers = new IDMap();
        IDArray aheaders = (IDArray)parameters.get_Object(new IDVariant("ID_HEADERS"));
        for (int i = 0; i < aheaders.Size(); ++i)
        {
            String[] vHeader = aheaders.get_Value(new IDVariant(i)).stringValue().Split(new char[] { ':' }, 2);
            headers.set_Value(new IDVariant(vHeader[0]), new IDVariant(vHeader[1]));
        }
        AfterOAuthRequestToken(content, parameters.get_Value(new IDVariant("ID_RESPONSECODE")), headers);
    }

    /// <summary>
    /// Refreshes only when a token exists, its lifetime has passed and a refresh token is
    /// available. An expired token without a refresh token still counts as authenticated, and after
    /// a refresh the answer depends on whether a new token arrived.
    /// </summary>
    public bool IsAuthenticated()
    {
        if (AccessToken.Length > 0 && AccessTokenLifetime < IDL.Now().dateValue() && RefreshToken.Length > 0)
            RefreshAccessToken();
        
        return AccessToken.Length > 0;
    }

    /// <summary>
    /// Exchanges RefreshToken for a new AccessToken at TokenEndpoint. The old token and lifetime
    /// are cleared first, so a skip by BeforeOAuthRequestToken, an error reply or an exception all
    /// leave the connector unauthenticated. RefreshToken itself is kept as is, and
    /// AfterOAuthRequestToken fires unless the hook skipped.
    /// </summary>
    public void RefreshAccessToken()
    {
        AccessToken = "";
        AccessTokenLifetime = DateTime.MaxValue;
        
        IDMap parameters = new IDMap();

        parameters.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("TEXT"));
        parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
        parameters.set_Value(new IDVariant("grant_type"), new IDVariant("refresh_token"));
        parameters.set_Value(new IDVariant("client_id"), new IDVariant(ClientID));
        parameters.set_Value(new IDVariant("client_secret"), new IDVariant(ClientSecret));
        parameters.set_Value(new IDVariant("refresh_token"), new IDVariant(RefreshToken));
        if (Scope.Length > 0)
            parameters.set_Value(new IDVariant("scope"), new IDVariant(Scope));

        IDVariant skip = new IDVariant();
        MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.BeforeOAuthRequestToken", "Service " + ServiceEndpoint + ": Fire BeforeOAuthRequestToken Event");
        BeforeOAuthRequestToken(parameters, skip);

        if (skip.isTrue())
            return;

        IDVariant content = new IDVariant();
        try
        {
            content = IDL.HttpRequest(MainFrm, new IDVariant(TokenEndpoint), parameters);

            XMLDoc json = new XMLDoc();
            
            json.LoadFromString(content.stringValue(), ServiceFormat);
            
            XMLNode n = json.GetRootNode();
            
            // An error attribute means the refresh was refused; AccessToken stays empty from the
            // reset above.
            if (n.GetAttribute("error").Length > 0)
            {
                MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.RefreshAccessToken", "OAuth refresh access token error");
                MainFrm.getDTTObj().AddMsgToken("", "error", n.GetAttribute("error"));
                MainFrm.getDTTObj().AddMsgToken("", "error_description", n.GetAttribute("error_description"));
            }
            else
            {
                AccessToken = n.GetAttribute("access_token");
                // Same lifetime rules as the code exchange: expire_in first, then the Salesforce
                // session timeout, then no expiry.
                if (n.GetAttribute("expire_in").Length > 0)
                    AccessTokenLifetime = IDL.DateAdd(new IDVariant("s"), new IDVariant(n.GetAttribute("expire_in")), IDL.Now()).dateValue();
                else if (ServiceType == SERTYPE_SALESFORCE)
                    AccessTokenLifetime = IDL.DateAdd(new IDVariant("n"), new IDVariant(SalesforceSessionTimeout), IDL.Now()).dateValue();
                else
                    AccessTokenLifetime = DateTime.MaxValue;
                
                if (AccessToken.Length > 0)
                {
                    MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.RequestAccessToken", "AccessToken obtained");
                    MainFrm.getDTTObj().AddMsgToken("", "access_token", "***");
                }
            }
        }
        catch (Exception e)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.RefreshAccessToken", "OAuth refresh access token error: " + e);
        }

        MainFrm.getDTTObj().AddMsg(3, "", 100, "IOTConnector.AfterOAuthRequestToken", "Service " + ServiceEndpoint + ": Fire AfterOAuthRequestToken Event");
        IDMap headers = new IDMap();
        IDArray aheaders = (IDArray)parameters.get_Object(new IDVariant("ID_HEADERS"));
        for (int i = 0; i < aheaders.Size(); ++i)
        {
            String[] vHeader = aheaders.get_Value(new IDVariant(i)).stringValue().Split(new char[] { ':' }, 2);
            headers.set_Value(new IDVariant(vHeader[0]), new IDVariant(vHeader[1]));
        }
        AfterOAuthRequestToken(content, parameters.get_Value(new IDVariant("ID_RESPONSECODE")), headers);
    }
    
    /// <summary>
    /// Checks only ClientID and ClientSecret and logs the first one missing; the endpoints and
    /// RedirectUri are not checked.
    /// </summary>
    private bool CheckAuthenticationParameters()
    {
        if (ClientID.Length == 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.CheckAuthenticationParameters", "Missing ClientID required for authentication");
            return false;
        }

        if (ClientSecret.Length == 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 100, "IOTConnector.CheckAuthenticationParameters", "Missing ClientSecret required for authentication");
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// OAuth applies only when both endpoints are set; with either one empty,
    /// AddAuthorizationHeader falls back to Basic authentication or no header.
    /// </summary>
    private bool AuthenticationRequired()
    {
        return AuthorizationEndpoint.Length > 0 && TokenEndpoint.Length > 0;
    }
    
    /// <summary>
    /// Loads Coll with the documents that match Doc's property values and returns Coll.Count().
    /// Salesforce gets a "SELECT codes FROM code WHERE ..." text sent as /query?q=, and OData gets
    /// /EntitySet with count, $expand, $top, $orderby and $filter options. Service errors are
    /// logged and thrown; a skip by BeforeLoadCollection returns the current count, and missing
    /// authorization returns 0 without a request.
    /// </summary>
    public int LoadCollectionBE(IDDocument Doc, IDCollection Coll, bool UseQBE, int ChildLevel)
    {
        DOMDObj MD = Doc.GetMD();
    
        System.Text.StringBuilder url = new System.Text.StringBuilder();
        
        if (ServiceType == SERTYPE_SALESFORCE)
        {
            url.Append("SELECT ");
    
            // Only properties with an IOTCode are selected, comma-separated in property order,
            // e.g. "SELECT Id,Name FROM Account" for the codes Id and Name on class code Account.
            int c = 0;
            for (int i = 1; i <= MD.GetNumProp(); ++i)
            {
                DOMDProp p = MD.GetProp(i);
                if (p.IOTCode.Length > 0)
                {
                    if (c > 0)
                        url.Append(",");
                    
                    ++c;
                    
                    url.Append(p.IOTCode);
                }
            }
            
            url.Append(" FROM ").Append(MD.IOTCode);
        }
        
        // For OData the builder from here on holds only the filter expression, which is placed
        // after $filter= later; for Salesforce the first condition is preceded by WHERE.
        String separator = "";
        if (ServiceType == SERTYPE_SALESFORCE)
            separator = " WHERE ";

        for (int i = 1; i <= MD.GetNumProp(); ++i)
        {
            DOMDProp p = MD.GetProp(i);
            IDVariant value = Doc.GetPropByIndex(i);
            
            // In QBE mode each value's text is parsed by GetQBEFilter, skipping DO_ID properties;
            // otherwise every non-null value is an exact match. For a numeric property Amount
            // holding 5, OData gets "(Amount eq 5)" and Salesforce "(Amount=5)", with terms joined
            // by " and ".
            if (UseQBE)
            {
                String where = "";
                if (!"DO_ID".Equals(p.Concept))
                    where = GetQBEFilter(value.stringValue(), p);
                    
                if (where.Length > 0)
                {
                    url.Append(separator + "(" + where + ")");
                    separator = " and ";
                    where = "";
                }
            }
            else if (value.Type != 0)
            {
                url.Append(separator + "(" + p.IOTCode + (ServiceType == SERTYPE_ODATA ? " eq " : "=") + ToSOQL(value, p) + ")");
                separator = " and ";
            }
        }
        
        // The Salesforce text is URL-encoded as a single q value.
        if (ServiceType == SERTYPE_SALESFORCE)
            url = (System.Text.StringBuilder)(new System.Text.StringBuilder("/query?q=").Append(com.obrivia.ids.Glb.URLEncode(url.ToString())));
        else if (ServiceType == SERTYPE_ODATA && MD.ODataEntitySet.Length > 0)
        {
            System.Text.StringBuilder url2 = new System.Text.StringBuilder("/").Append(MD.ODataEntitySet);
            // Version 4 asks for the total with $count=true, older versions with
            // $inlinecount=allpages. GetCollectionCount and GetMissingDoc later find and replace
            // exactly these strings, so they must stay as written.
            if (ODataVersion == 4)
                url2.Append("?$count=true");
            else
                url2.Append("?$inlinecount=allpages");
            
            String expand = GetODataExpand(Doc);
            if (expand.Length > 0)
                url2.Append("&").Append(expand);
            
            // A class with BaseMD adds isof('Namespace.Code') to the filter, so only rows of that
            // type are returned.
            if (MD.BaseMD != null)
            {
                if (url.Length > 0)
                    url.Append(" and ");
                    
                url.Append("isof('" + MD.ODataNamespace + "." + MD.IOTCode + "')");
            }
    
            // $top is sent only when MaxRows is positive.
            if (Coll.MaxRows > 0)
                url2.Append("&$top=").Append(Coll.MaxRows);
            String ob2 = "";
            // Up to 16 sort criteria, each a signed 1-based property index, with 0 ending the list
            // and a negative index sorting descending. Criteria 3 and -5 give "$orderby=C3,C5
            // desc" before encoding, where C3 and C5 are the codes of properties 3 and 5.
            for (int I = 1; I <= 16; ++I)
            {
                int ci = Coll.GetSortCriteria(I);
                if (ci == 0)
                    break;
                
                if (ob2.Length > 0)
                    ob2 += ",";
                    
                ob2 += MD.GetProp(Math.Abs(ci)).IOTCode;
                
                if (ci < 0)
                    ob2 += " desc";
            }
            if (ob2.Length > 0)
                url2.Append("&$orderby=").Append(com.obrivia.ids.Glb.URLEncode(ob2));
            
            if (url.Length > 0)
                url = (System.Text.StringBuilder)url2.Append("&$filter=").Append(com.obrivia.ids.Glb.URLEncode(url.ToString()));
            else
                url = url2;
        }
        
        // Every request map starts as GET with ID_NOERROR -1 and an Accept header matching
        // ServiceFormat. The header array is shared by reference, so AddAuthorizationHeader adds
        // to the array already placed in the map.
        IDMap parameters = new IDMap();
        parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("GET"));
        parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
        IDArray headers = new IDArray();
        headers.add_Value(new IDVariant("Accept: " + (ServiceFormat == 1 ? "application/json" : "text/xml")));
        parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
        
        // Without a usable token the method returns 0 before the hook runs, with no message of its
        // own.
        if (!AddAuthorizationHeader(headers))
            return 0;
        
        IDVariant skip = new IDVariant();
        IDVariant vurl = new IDVariant(url.ToString());
        // The hook gets the URL as a mutable variant along with the parameter map, so it can
        // rewrite the request; Parent is null for a top-level load.
        BeforeLoadCollection(Doc, null, Coll, skip, vurl, parameters);
        if (skip.isTrue())
            return Coll.Count();
        
        IDVariant error = new IDVariant();
        XMLDoc json = DoHttpRequest("LoadCollectionBE", vurl.stringValue(), parameters, error);
        if (error.stringValue().Length > 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadCollectionBE", Doc.TypeName() + ": error while loading collection: " + error);
            throw new Exception(error.stringValue());
        }
        
        if (json != null)
        {
            try
            {
                XMLNode root = json.GetRootNode();
                
                // LoadCollectionFromJSON returns the server's total, or -1 when the reply gives
                // none that can be used. A separate /$count request then asks for it, and its
                // failure ends the load with an exception.
                int count = LoadCollectionFromJSON(Doc, Coll, root, ChildLevel);
                if (count == -1)
                {
                    count = GetCollectionCount("LoadCollectionBE", vurl.stringValue(), headers, parameters, error);
                    if (error.stringValue().Length > 0)
                    {
                        MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadCollectionBE", Doc.TypeName() + ": error while get collection count: " + error);
                        throw new Exception(error.stringValue());
                    }
                }
                
                // MaxRows caps the total. With OData, a capped total larger than the rows just
                // loaded sets up lazy paging: for a total of 250 with 100 rows loaded and MaxRows
                // 0, ODataLoadInfo records pageSize 100 and Coll grows to 250 slots, which
                // GetMissingDoc fills on demand.
                int maxcount = Coll.MaxRows == 0 ? count : Math.Min(Coll.MaxRows, count);
                if (ServiceType == SERTYPE_ODATA)
                {
                    if (maxcount > Coll.Count())
                    {
                        // The HTTP call leaves the response header lines in ID_HEADERS, so the
                        // request header array is put back before the map is stored for later page
                        // requests.
                        parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
                        Coll.ODataLoadInfo = new IDMap();
                        Coll.ODataLoadInfo.set_Value(new IDVariant("url"), new IDVariant(vurl));
                        Coll.ODataLoadInfo.set_Value(new IDVariant("action"), new IDVariant("LoadCollectionBE"));
                        Coll.ODataLoadInfo.set_Value(new IDVariant("pageSize"), new IDVariant(Coll.Count()));
                        Coll.ODataLoadInfo.set_Value(new IDVariant("childLevel"), new IDVariant(ChildLevel));
                        Coll.ODataLoadInfo.set_Object(new IDVariant("args"), parameters);
                        
                        Coll.SetSize(maxcount, Doc);
                    }
                }
            }
            catch (Exception e)
            {
                // Parsing or paging failures are logged under the class's UIName and passed on to
                // the caller.
                MainFrm.getDTTObj().AddException("", "IOTConnector.LoadCollectionBE", MD.UIName + ": Exception while loading a collection BE", e);
                throw e;
            }
        }
    
        return Coll.Count();
    }
    
    /// <summary>
    /// Loads collection idx of Doc from the service. Salesforce filters the child class by the
    /// parent key pairs recorded in PKColl/FKColl, while OData navigates from the parent's resource
    /// path to the collection's IOTCode. The owning document's events are stopped during the fill;
    /// errors are logged and thrown, and a hook skip or missing authorization returns without
    /// loading.
    /// </summary>
    public void LoadCollectionFromDB(IDDocument Doc, int ChildLevel, int idx)
    {
        IDCollection Coll = Doc.GetCollByIndex(idx);
        DOMDObj MD = Doc.GetMD();
        DOMDColl C = MD.GetColl(idx);

        DOMDObj MDT = Doc.GetMD(C.ChildrenName);
        IDDocument CDoc = Doc.CreateDocument(C.ChildrenName);

        System.Text.StringBuilder url = new System.Text.StringBuilder();
        
        if (ServiceType == SERTYPE_SALESFORCE)
        {
            url.Append("SELECT ");
    
            int c = 0;
            for (int i = 1; i <= MDT.GetNumProp(); ++i)
            {
                DOMDProp p = MDT.GetProp(i);
                if (p.IOTCode.Length > 0)
                {
                    if (c > 0)
                        url.Append(", ");
                    
                    ++c;
                    
                    url.Append(p.IOTCode);
                }
            }
            
            url.Append(" FROM ").Append(MDT.IOTCode);
    
            String separator = " WHERE ";
            for (int j = 1; j <= C.PKColl.Count; j++)
            {
                // PKColl and FKColl are read as parallel lists of ObjTags, with entry j pairing a
                // parent property and a child property. A null parent value throws ERR -100003;
                // for parent value 42 and child code OrderId the condition is "(OrderId=42)".
                int pkidx = MD.GetPropIndex((String)C.PKColl[j - 1]);
                int fkidx = MDT.GetPropIndex((String)C.FKColl[j - 1]);
                DOMDProp p = MDT.GetProp(fkidx);
                IDVariant value = Doc.GetPropByIndex(pkidx);
                
                if (value.Type == 0)
                    throw new Exception(String.Concat(new Object[] {
                        "ERR ", -100003, ": ", MD.IOTCode, " PK Non Definita"
                    }));
                
                url.Append(separator + "(" + p.IOTCode + "=" + ToSOQL(value, p) + ")");
                separator = " and ";
            }
            
            url = (System.Text.StringBuilder)(new System.Text.StringBuilder("/query?q=").Append(com.obrivia.ids.Glb.URLEncode(url.ToString())));
        }
        else if (ServiceType == SERTYPE_ODATA)
        {
            // For parent key 7 on entity set Orders and collection code Lines the path is
            // "/Orders(7)/Lines", followed by the count option and any $expand of the child class.
            url = url.Append("/" + GetResourcePath(Doc) + "/" + C.IOTCode);
            if (ODataVersion == 4)
                url.Append("?$count=true");
            else
                url.Append("?$inlinecount=allpages");
            
            String expand = GetODataExpand(CDoc);
            if (expand.Length > 0)
                url.Append("&" + expand);
        }

        IDMap parameters = new IDMap();
        parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("GET"));
        parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
        IDArray headers = new IDArray();
        headers.add_Value(new IDVariant("Accept: " + (ServiceFormat == 1 ? "application/json" : "text/xml")));
        parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
        
        if (!AddAuthorizationHeader(headers))
            return;
        
        IDVariant skip = new IDVariant();
        IDVariant vurl = new IDVariant(url.ToString());
        BeforeLoadCollection(CDoc, Doc, Coll, skip, vurl, parameters);
        if (skip.isTrue())
            return;
        
        IDVariant error = new IDVariant();
        XMLDoc json = DoHttpRequest("LoadCollectionFromDB", vurl.stringValue(), parameters, error);
        if (error.stringValue().Length > 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadCollectionFromDB", Doc.TypeName() + ": error while loading " + C.ChildrenName + ": " + error.stringValue());
            throw new Exception(error.stringValue());
        }
        
        // Events of the owning document are stopped while the collection fills, and they restart
        // only after a parsed reply has been processed.
        if (Coll.Parent() != null)
            Coll.Parent().StopEvents();

        if (json != null)
        {
            XMLNode root = json.GetRootNode();
            
            int count = LoadCollectionFromJSON(CDoc, Coll, root, ChildLevel);
            if (count == -1)
            {
                count = GetCollectionCount("LoadCollectionFromDB", vurl.stringValue(), headers, parameters, error);
                if (error.stringValue().Length > 0)
                {
                    MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadCollectionFromDB", Doc.TypeName() + ": error while get collection count: " + error);
                    throw new Exception(error.stringValue());
                }
            }
            
            int maxcount = Coll.MaxRows == 0 ? count : Math.Min(Coll.MaxRows, count);
            if (ServiceType == SERTYPE_ODATA)
            {
                if (maxcount > Coll.Count())
                {
                    parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
                    Coll.ODataLoadInfo = new IDMap();
                    Coll.ODataLoadInfo.set_Value(new IDVariant("url"), new IDVariant(vurl));
                    Coll.ODataLoadInfo.set_Value(new IDVariant("action"), new IDVariant("LoadCollectionFromDB"));
                    Coll.ODataLoadInfo.set_Value(new IDVariant("pageSize"), new IDVariant(Coll.Count()));
                    Coll.ODataLoadInfo.set_Value(new IDVariant("childLevel"), new IDVariant(ChildLevel));
                    Coll.ODataLoadInfo.set_Object(new IDVariant("args"), parameters);
                    
                    Coll.SetSize(maxcount, Doc);
                }
            }

            if (Coll.Parent() != null)
                Coll.Parent().StartEvents();
        }
    }
    
    /// <summary>
    /// Overload without a link property; Link -1 counts as no link.
    /// </summary>
    public bool SaveDocToDB(IDDocument Doc, int Phase)
    {
        return SaveDocToDB(Doc, Phase, -1);
    }
    
    /// <summary>
    /// Writes one document for one save phase and returns false on cancel, hook exception or
    /// service error. A request goes out only for phase 1 with an inserted, not deleted document
    /// (POST), phase 2 with an updated one (PUT, sent as POST plus a method override), phase 3 with
    /// a deleted, not inserted one (DELETE), and always for phase 4, which writes OData links.
    /// BeforeSave sees the computed Skip and may change it, the URL or the parameters.
    /// </summary>
    public bool SaveDocToDB(IDDocument Doc, int Phase, int Link)
    {
        DOMDObj MD = Doc.GetMD();
        
        IDMap parameters = new IDMap();

        parameters.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("TEXT"));
        parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
        
        IDArray headers = new IDArray();
        headers.add_Value(new IDVariant("Accept: " + (ServiceFormat == 1 ? "application/json" : "text/xml")));
        parameters.set_Object(new IDVariant("ID_HEADERS"), headers);

        // Without authorization nothing is sent and false is returned, so the caller sees the save
        // as failed.
        if (!AddAuthorizationHeader(headers))
            return false;
        
        // Method choice: a deleted document gets DELETE. In phases 1 and 2 the serialized document
        // is the body, posted when inserted and put when updated; phase 4 builds a link body
        // below.
        if (Doc.Deleted())
        {
            parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("DELETE"));
        }
        else
        {
            if (Phase == 1 || Phase == 2)
            {
                parameters.set_Value(new IDVariant("ID_BODYTYPE"), new IDVariant(ServiceFormat == 1 ? "application/json" : "text/xml; charset:utf-8"));
                // SaveToXML serializes the whole document in ServiceFormat; JSON is sent as
                // application/json and anything else as text/xml.
                parameters.set_Value(new IDVariant("ID_BODY"), new IDVariant(Doc.SaveToXML(false, "", 0, ServiceFormat)));
                
                if (Doc.Inserted())
                    parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("POST"));
                else if (Doc.Updated())
                    parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("PUT"));
            }
            else if (Phase == 4)
            {
                parameters.set_Value(new IDVariant("ID_BODYTYPE"), new IDVariant("application/json"));

                bool deleted = false;
                String id;
                
                // With a link property, a document of the linked class is filled from this
                // document's key columns to get the target path, and the link is removed if any of
                // those columns is null. Without one (Link 0, an N:M member) the path is this
                // document's own, and IsDeleted decides removal.
                if (Link > 0)
                {
                    DOMDLinkedDoc ld = MD.GetProp(Link).LinkedDoc;
                    IDDocument ldoc = Doc.CreateDocument(ld.GetDocumentClass());
                    for (int i = 0; i < ld.GetNumProp(); ++i)
                    {
                        ldoc.SetPropByIndex(ld.GetSrcProp(i), Doc.GetPropByIndex(ld.GetDstProp(i)));
                        if (Doc.GetPropByIndex(ld.GetDstProp(i)).Type == 0)
                            deleted = true;
                    }
                    id = GetResourcePath(ldoc);
                }
                else
                {
                    id = GetResourcePath(Doc);
                    deleted = Doc.IsDeleted;
                }
                
                if (deleted)
                {
                    parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("DELETE"));
                }
                else
                {
                    if (Link > 0)
                        parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("PUT"));
                    else
                        parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("POST"));
                    
                    XMLDoc body = new XMLDoc();
                    body.FromJSON = true;
                    
                    XMLNode root = body.AddNewElement("Root_JSON");
                    
                    // The reference body names the target by version: "uri" up to version 2 (unset
                    // -1 included), "url" for 3 and "@odata.id" for 4, e.g.
                    // {"@odata.id":"Customers(5)"}.
                    if (ODataVersion <= 2)
                        root.SetAttribute("uri", id);
                    else if (ODataVersion == 3)
                        root.SetAttribute("url", id);
                    else if (ODataVersion == 4)
                        root.SetAttribute("@odata.id", id);
                    
                    parameters.set_Value(new IDVariant("ID_BODY"), new IDVariant(body.SaveToString(1)));
                }
            }
        }
            
        // With ODataWithEtag set, updates and deletes send If-Match: *, which matches whatever
        // ETag the entity currently has.
        if (ServiceType == SERTYPE_ODATA)
        {
            if (Phase == 2 || Phase == 3)
            {
                if (MD.ODataWithEtag)
                    headers.add_Value(new IDVariant("If-Match: *"));
            }
        }
        
        // Phase 4 paths: with a link property, "/Doc(key)/$links/Name" before version 4 and
        // "/Doc(key)/Name/$ref" from 4; for an N:M member the path starts at the parent and adds
        // the member's own path when removing and the collection code when adding. Other phases
        // use the resource path, without the key for an inserted document, e.g.
        // "/sobjects/Account" against "/sobjects/Account/<Id>".
        String url = "/";
        if (Phase == 4)
        {
            if (Link > 0)
            {
                url += GetResourcePath(Doc);
            
                DOMDLinkedDoc ld = MD.GetProp(Link).LinkedDoc;
                if (ODataVersion < 4)
                    url += "/$links/" + ld.GetName();
                else
                    url += "/" + ld.GetName() + "/$ref";
            }
            else
            {
                url += GetResourcePath(Doc.Parent());
                if (ODataVersion < 4)
                {
                    if (Doc.Deleted())
                        url += "/$links/" + GetResourcePath(Doc);
                    else
                        url += "/$links/" + Doc.Parent().GetMD().GetColl(Doc.ParentCollection().Index).IOTCode;
                }
                else
                {
                    if (Doc.Deleted())
                        url += "/" + GetResourcePath(Doc) + "/$ref";
                    else
                        url += "/" + Doc.Parent().GetMD().GetColl(Doc.ParentCollection().Index).IOTCode + "/$ref";
                }
            }
        }
        else
        {
            url += GetResourcePath(Doc, !Doc.Inserted());
        }
        
        // Updates of existing documents are sent as POST: Salesforce with ?_HttpMethod=PATCH in
        // the URL, OData with an X-HTTP-Method header of MERGE up to version 2 and PATCH after.
        // This replaces the method chosen above.
        if (!Doc.Inserted() && Doc.Updated())
        {
            if (ServiceType == SERTYPE_SALESFORCE)
            {
                parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("POST"));
                url += "?_HttpMethod=PATCH";
            }
            else if (ServiceType == SERTYPE_ODATA)
            {
                parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("POST"));
                if (ODataVersion <= 2)
                    headers.add_Value(new IDVariant("X-HTTP-Method: MERGE"));
                else
                    headers.add_Value(new IDVariant("X-HTTP-Method: PATCH"));
            }
        }

        IDVariant skip = new IDVariant();
        IDVariant cancel = new IDVariant();
        IDVariant vurl = new IDVariant(url);
        
        // Skip starts true when the document has no change, or is both inserted and deleted, so
        // nothing goes to the service for it.
        if (!Doc.Updated() && !Doc.Inserted() && !Doc.Deleted() || Doc.Deleted() && Doc.Inserted())
            skip = new IDVariant(-1);
        
        // The nested tests leave Skip unchanged only in three sendable cases: phase 1 inserted and
        // not deleted, phase 2 neither deleted nor inserted, phase 3 deleted and not inserted.
        // Every other pairing of phase and state skips.
        if (Phase != 1 || !Doc.Inserted() || Doc.Deleted())
        {
            if (Phase != 2 || Doc.Deleted() || Doc.Inserted())
            {
                if (Phase != 3 || !Doc.Deleted() || Doc.Inserted())
                    skip = new IDVariant(-1);
            }
        }
        
        // True when the document sits in a parent collection marked NM. Such members are not
        // posted in phase 1, and their membership is written as a link in phase 4 instead.
        bool nmcoll = Doc.ParentCollection() != null && Doc.Parent() != null && Doc.Parent().GetMD().GetColl(Doc.ParentCollection().Index).IOTMultiplicityNM;
        if (Phase == 1)
        {
            if (nmcoll)
                skip = new IDVariant(-1);
        }
        // Phase 4 ignores the document's state flags and is sent unless BeforeSave sets Skip.
        if (Phase == 4)
            skip = new IDVariant(0);
        
        try
        {
            // The hook receives Phase and Link as variants. Skip true ends the call with success
            // and Cancel true with failure, and an exception is recorded on the document and also
            // ends it with failure.
            BeforeSave(Doc, skip, cancel, new IDVariant(Phase), vurl, parameters, new IDVariant(Link));
        }
        catch (Exception e)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.SaveDocToDB", Doc.GetName(1) + ": exception in Before Save event: " + e);
            Doc.AddDocError(e.ToString());
            return false;
        }

        if (cancel.isTrue())
            return false;

        if (skip.isTrue())
            return true;
        
        // Reset skip
        skip = new IDVariant(0);
        
        // OData second pass: in phase 2 the entity write goes out only when the document is not an
        // N:M member and some non-link property differs from its original value, so a change
        // limited to links sends no entity write. In phase 3 an N:M member is not deleted, only
        // unlinked below.
        if (ServiceType == SERTYPE_ODATA)
        {
            if (Phase == 2)
            {
                skip = new IDVariant(-1);
                
                // Do a PUT the Doc had changes in properties and no FK changed
                if (!nmcoll)
                {
                    for (int i = 1; i <= MD.GetNumProp(); i++)
                    {
                        DOMDProp p = MD.GetProp(i);
                        if (!p.ODataType.Equals("link") && !Doc.GetPropOrigValue(i).Equals(Doc.GetPropByIndex(i)))
                        {
                            skip = new IDVariant(0);
                            break;
                        }
                    }
                }
            }
            else if (Phase == 3)
            {
                skip = new IDVariant(nmcoll);
            }
        }

        if (skip.isFalse())
        {
            IDVariant error = new IDVariant();
            // A service error becomes a document error and ends the save with false before the
            // reply or any link writes are handled.
            XMLDoc json = DoHttpRequest("SaveDocToDB", vurl.stringValue(), parameters, error);
            if (error.stringValue().Length > 0)
            {
                Doc.AddDocError(error.stringValue());
                return false;
            }
            
            if (json != null)
            {
                // Update id and etag
                XMLNode n = json.GetRootNode();
                // Salesforce returns the new record's id, which is copied into the property named
                // Id. OData returns the saved entity, and each property whose reply value converts
                // to non-null is overwritten with it.
                if (ServiceType == SERTYPE_SALESFORCE)
                {
                    Doc.SetPropByIndex(Doc.GetPropertyIndex("Id", false, false, false, false, true), new IDVariant(n.GetAttribute("id")));
                }
                else if (ServiceType == SERTYPE_ODATA)
                {
                    for (int i = 1; i <= MD.GetNumProp(); ++i)
                    {
                        DOMDProp p = MD.GetProp(i);
                        IDVariant newValue = StringToVariant(n.GetAttribute(p.IOTCode), p);
                        if (newValue.Type != 0)
                            Doc.SetPropByIndex(i, newValue);
                    }
                }
                
                Doc.ReconnectChildren(9999);
            }
        }
        
        if (ServiceType == SERTYPE_ODATA)
        {
            // An N:M member's collection link is written by a phase-4 call with Link 0 in phases 2
            // and 3: added when the document is not deleted, removed when it is.
            if (nmcoll)
            {
                if (Phase == 2 || Phase == 3)
                {
                    if (!SaveDocToDB(Doc, 4, 0))
                        return false;
                }
            }
            
            // For other documents, each link property whose value changed since load gets its own
            // phase-4 call with its index as Link, unless one of the link's key columns has a
            // lower index than the property itself. A failed link write fails the whole save.
            if (!nmcoll)
            {
                if (Phase == 1 || Phase == 2)
                {
                    for (int i = 1; i <= MD.GetNumProp(); ++i)
                    {
                        DOMDProp p = MD.GetProp(i);
                        if (p.ODataType.Equals("link") && p.LinkedDoc != null && !Doc.GetPropOrigValue(i).Equals(Doc.GetPropByIndex(i)))
                        {
                            bool foundfk = false;
                            for (int j = 0; j < p.LinkedDoc.GetNumProp(); j++)
                                if (p.LinkedDoc.GetDstProp(j) < i)
                                {
                                    foundfk = true;
                                    break;
                                }
                            
                            if (!foundfk)
                            {
                                if (!SaveDocToDB(Doc, 4, i))
                                    return false;
                            }
                        }
                    }
                }
            }
        }

        return true;
    }
    
    /// <summary>
    /// Fills RS with key columns plus display columns for the rows matching Doc's non-null values.
    /// The select list starts with every PK property, then each property whose ObjTag is in
    /// VisibleColumns (ignoring case), or, with no list, only the first DescribeRow property.
    /// Results go into a temporary collection, are copied row by row into a rowset with those
    /// columns in that order, and then into RS; errors are logged, not thrown.
    /// </summary>
    public void LoadValueSource(IDDocument Doc, IDCachedRowSet RS, System.Collections.ArrayList VisibleColumns)
    {
        DOMDObj MD = Doc.GetMD();

        RS.PrepareForValueSource();

        System.Text.StringBuilder url = new System.Text.StringBuilder();
        System.Text.StringBuilder url2 = new System.Text.StringBuilder();
        ArrayList portvispk = new ArrayList();

        if (ServiceType == SERTYPE_SALESFORCE)
            url.Append("SELECT ");
        
        String separator = "";
        for (int i = 1; i <= MD.GetNumProp(); ++i)
        {
            DOMDProp p = MD.GetProp(i);
            if (p.PK)
            {
                url.Append(separator);
                url.Append(p.IOTCode);
    
                separator = ",";
                portvispk.Add(i);
            }
        }

        for (int i = 1; i <= MD.GetNumProp(); ++i)
        {
            DOMDProp p = MD.GetProp(i);
            bool addtoqueryresult = false;
            
            if (VisibleColumns != null)
            {
                foreach (String VisibleColumn in VisibleColumns)
                {
                    if (String.Compare(p.ObjTag, VisibleColumn, true) == 0)
                    {
                        addtoqueryresult = true;
                        break;
                    }
                }
            }
            else
                addtoqueryresult = p.DescribeRow;
            
            if (addtoqueryresult)
            {
                url.Append(",");
                url.Append(p.IOTCode);
    
                portvispk.Add(i);

                // With no VisibleColumns only the first DescribeRow property is taken, because the
                // loop stops there.
                if (p.DescribeRow && VisibleColumns == null)
                    break;
            }
        }
        
        if (ServiceType == SERTYPE_SALESFORCE)
        {
            url.Append(" FROM ").Append(MD.IOTCode);
            separator = " WHERE ";
        }
        else
            separator = "";

        // Every non-null property value becomes an equality term joined by " and ", e.g. "Status =
        // 1" for Salesforce or "Status eq 1" for OData, without the parentheses LoadCollectionBE
        // adds. OData terms go to url2, the $filter text, since url holds the $select list.
        for (int i = 1; i <= MD.GetNumProp(); ++i)
        {
            DOMDProp p = MD.GetProp(i);
            IDVariant value = Doc.GetPropByIndex(i);
            
            if (value.Type != 0)
            {
                if (ServiceType == SERTYPE_SALESFORCE)
                    url.Append(separator + p.IOTCode + " = " + ToSOQL(value, p));
                else if (ServiceType == SERTYPE_ODATA)
                    url2.Append(separator + p.IOTCode + " eq " + ToSOQL(value, p));
                
                separator = " and ";
            }
        }
            
        if (ServiceType == SERTYPE_SALESFORCE)
            url = (System.Text.StringBuilder)(new System.Text.StringBuilder("/query?q=").Append(com.obrivia.ids.Glb.URLEncode(url.ToString())));
        else if (ServiceType == SERTYPE_ODATA)
        {
            System.Text.StringBuilder url1 = new System.Text.StringBuilder("/").Append(MD.ODataEntitySet);
            if (ODataVersion == 4)
                url1.Append("?$count=true");
            else
                url1.Append("?$inlinecount=allpages");
            
            String expand = GetODataExpand(Doc);
            if (expand.Length > 0)
                url1.Append("&").Append(expand);
            
            // The list of key and display codes becomes $select, so the service returns only those
            // columns.
            url1.Append("&$select=").Append(com.obrivia.ids.Glb.URLEncode(url.ToString()));
            
            if (MD.BaseMD != null)
            {
                if (url2.Length > 0)
                    url2.Append(" and ");
                    
                url2.Append("isof('" + MD.ODataNamespace + "." + MD.IOTCode + "')");
            }
            
            if (url2.Length > 0)
                url = (System.Text.StringBuilder)url1.Append("&$filter=").Append(com.obrivia.ids.Glb.URLEncode(url2.ToString()));
            else
                url = url1;
        }
        
        IDMap parameters = new IDMap();
        parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("GET"));
        parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
        
        IDArray headers = new IDArray();
        headers.add_Value(new IDVariant("Accept: " + (ServiceFormat == 1 ? "application/json" : "text/xml")));
        parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
        
        if (!AddAuthorizationHeader(headers))
            return;
        
        IDVariant skip = new IDVariant();
        IDVariant vurl = new IDVariant(url.ToString());
        OnGetValueSource(Doc, RS, skip, vurl, parameters);
        // When the hook supplies the rows itself and sets Skip, RS is only rewound.
        if (skip.isTrue())
        {
            if (!RS.EOF())
                RS.MoveFirst();
            return;
        }
        
        IDVariant error = new IDVariant();
        XMLDoc json = DoHttpRequest("LoadValueSource", vurl.stringValue(), parameters, error);
        if (error.stringValue().Length > 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadValueSource", Doc.TypeName() + ": error while loading value source: " + error.stringValue());
            return;
        }
        
        if (json != null)
        {
            try
            {
                XMLNode root = json.GetRootNode();

                // A detached IDCollection receives the parsed documents, and only its loaded rows
                // are copied into RS.
                IDCollection Coll = new IDCollection();
                int count = LoadCollectionFromJSON(Doc, Coll, root, 0);
                if (count == -1)
                {
                    count = GetCollectionCount("LoadValueSource", vurl.stringValue(), headers, parameters, error);
                    if (error.stringValue().Length > 0)
                    {
                        MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadValueSource", Doc.TypeName() + ": error while get collection count: " + error);
                        return;
                    }
                }
                
                int maxcount = Coll.MaxRows == 0 ? count : Math.Min(Coll.MaxRows, count);
                if (ServiceType == SERTYPE_ODATA)
                {
                    if (maxcount > Coll.Count())
                    {
                        parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
                        Coll.ODataLoadInfo = new IDMap();
                        Coll.ODataLoadInfo.set_Value(new IDVariant("url"), new IDVariant(vurl));
                        Coll.ODataLoadInfo.set_Value(new IDVariant("action"), new IDVariant("LoadValueSource"));
                        Coll.ODataLoadInfo.set_Value(new IDVariant("pageSize"), new IDVariant(Coll.Count()));
                        Coll.ODataLoadInfo.set_Value(new IDVariant("childLevel"), new IDVariant(0));
                        Coll.ODataLoadInfo.set_Object(new IDVariant("args"), parameters);
                        
                        Coll.SetSize(maxcount, Doc);
                    }
                }
                
                IDCachedRowSet RSDoc = new IDCachedRowSet();
                IDCachedRowSetMetaData RSMDDoc = new IDCachedRowSetMetaData();
                
                // Columns are named by ObjTag and typed from DataType, in select-list order with
                // the PKs first.
                RSMDDoc.Columns = new System.Data.DataColumn[portvispk.Count];
                for (int i = 0; i < portvispk.Count; ++i)
                {
                    DOMDProp p = MD.GetProp((int)portvispk[i]);
                    RSMDDoc.Columns[i] = new System.Data.DataColumn(p.ObjTag, IDCachedRowSetMetaData.GetCSharpType(p.DataType));
                }

                RSDoc.setMetaData(RSMDDoc);
                
                LoadRSFromCollection(RSDoc, Coll);

                if (!RSDoc.EOF())
                    RSDoc.MoveFirst();
                RS.CopyFrom(RSDoc);
            }
            catch (Exception e)
            {
                MainFrm.getDTTObj().AddException("", "IOTConnector.LoadValueSource", MD.UIName + ": Exception while loading a value source", e);
            }
        }
    }
    
    /// <summary>
    /// Runs the smart-lookup search with looser filters on each try until rows arrive. Each try
    /// builds a URL with GetLKEQbe for try number ntry, calls OnGetLKE, and sends the request only
    /// if there is a filter and the URL differs from the last one sent. The loop ends on Cancel,
    /// Skip, rows in RS, an error, after try 5, or when no property holds search text, and the last
    /// try number is returned.
    /// </summary>
    public int GetLKE(IDDocument Doc, IDCachedRowSet RS, IDVariant nullv, System.Collections.ArrayList FixedProp, IDDocument CallerDoc)
    {
        DOMDObj MD = Doc.GetMD();
        
        IDVariant skip = new IDVariant();
        int ntry = -1;
        String lastval = null;
        do
        {
            ++ntry;
            
            if (RS.IsOpen())
                RS.Close();

            // PanelHeaders is null when there is no query or LKEDOAllProperties is on; otherwise
            // the panel's header columns limit the result columns below.
            Hashtable PanelHeaders = RS.pQuery == null || RS.pQuery.Parent.MainFrm.ParamsObj().LKEDOAllProperties ? null : RS.pQuery.HeaderColumns;
            
            String url = GetLKEQbe(Doc, ntry, nullv, FixedProp, RS.pQuery);

            IDMap parameters = new IDMap();
            parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("GET"));
            parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
            
            IDArray headers = new IDArray();
            headers.add_Value(new IDVariant("Accept: " + (ServiceFormat == 1 ? "application/json" : "text/xml")));
            parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
            
            if (!AddAuthorizationHeader(headers))
                break;
            
            IDVariant cancel = new IDVariant();
            IDVariant vurl = new IDVariant(url.ToString());
            OnGetLKE(Doc, RS, new IDVariant(ntry), nullv, skip, cancel, CallerDoc, vurl, parameters);
            
            // Sets Limited by System
            if (RS.pQuery != null)
            {
                // Before any request the limited flag follows PanelLimitOnGetSmartLookup; it
                // becomes true once a reply is loaded.
                if (MainFrm is com.obrivia.ids.WebEntryPoint)
                    RS.pQuery.LkeRSLimitedBySystem = ((com.obrivia.ids.WebEntryPoint)MainFrm).ParamsObj().PanelLimitOnGetSmartLookup;
                else
                    RS.pQuery.LkeRSLimitedBySystem = false;
            }

            // Cancel, Skip, or rows already in RS end the search before any request is sent.
            if (cancel.isTrue() || RS.RecordCount() > 0 || skip.isTrue())
                break;
            
            // Nothing is sent when no property held search text (nullv true), when GetLKEQbe
            // returned an empty URL, or when the URL equals an earlier try's. For example, the
            // text "ros*" gives the same prefix filter on tries 0 to 2, so only the first of them
            // is sent.
            if (nullv.isFalse() && !url.Equals(lastval) && url.Length > 0)
            {
                lastval = url;
                
                IDVariant error = new IDVariant();
                XMLDoc json = DoHttpRequest("GetLKE", vurl.stringValue(), parameters, error);
                if (error.stringValue().Length > 0)
                {
                    MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.GetLKE", Doc.TypeName() + ": error while loading LKE data: " + error.stringValue());
                    break;
                }
                if (json != null)
                {
                    try
                    {
                        XMLNode root = json.GetRootNode();
                        
                        if (RS.IsOpen())
                            RS.Close();

                        if (RS.pQuery != null)
                            // Sets Limited by System
                            RS.pQuery.LkeRSLimitedBySystem = true;

                        IDCollection Coll = new IDCollection();
                        // Results are read into a detached collection and copied into RS with only
                        // the kept columns.
                        int count = LoadCollectionFromJSON(Doc, Coll, root, 0);
                        if (count == -1)
                        {
                            count = GetCollectionCount("GetLKE", vurl.stringValue(), headers, parameters, error);
                            if (error.stringValue().Length > 0)
                            {
                                MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.GetLKE", Doc.TypeName() + ": error while get collection count: " + error);
                            }
                        }
                        
                        int maxcount = Coll.MaxRows == 0 ? count : Math.Min(Coll.MaxRows, count);
                        if (ServiceType == SERTYPE_ODATA)
                        {
                            if (maxcount > Coll.Count())
                            {
                                parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
                                Coll.ODataLoadInfo = new IDMap();
                                Coll.ODataLoadInfo.set_Value(new IDVariant("url"), new IDVariant(vurl));
                                Coll.ODataLoadInfo.set_Value(new IDVariant("action"), new IDVariant("GetLKE"));
                                Coll.ODataLoadInfo.set_Value(new IDVariant("pageSize"), new IDVariant(Coll.Count()));
                                Coll.ODataLoadInfo.set_Value(new IDVariant("childLevel"), new IDVariant(0));
                                Coll.ODataLoadInfo.set_Object(new IDVariant("args"), parameters);
                                
                                Coll.SetSize(maxcount, Doc);
                            }
                        }

                        IDCachedRowSet RSDoc = new IDCachedRowSet();
                        ArrayList portvisprop = new ArrayList();
                        
                        for (int i = 1; i <= MD.GetNumProp(); ++i)
                        {
                            DOMDProp p = MD.GetProp(i);
                            if (p.IOTCode.Length > 0 && p.DataType != 10)
                            {
                                // Here addtoqueryresult ending true means the property is left out
                                // of the rowset. With PanelHeaders that applies to everything
                                // except PK, DO_CODE and header columns; without PanelHeaders
                                // nothing is left out apart from DataType 10 and uncoded
                                // properties.
                                bool addtoqueryresult = false;
                                
                                if (PanelHeaders != null && !p.PK && !"DO_CODE".Equals(p.Concept))
                                {
                                    addtoqueryresult = true;
                                    
                                    foreach (string PanelHeader in PanelHeaders.Keys)
                                    {
                                        if (string.Compare(PanelHeader, p.ObjTag, true) == 0)
                                        {
                                            addtoqueryresult = false;
                                            break;
                                        }
                                    }
                                }
                                
                                if (!addtoqueryresult)
                                    portvisprop.Add(i);
                            }
                        }
                        
                        IDCachedRowSetMetaData RSMDDoc = new IDCachedRowSetMetaData();
                        RSMDDoc.Columns = new System.Data.DataColumn[portvisprop.Count];
                        for (int i = 0; i < portvisprop.Count; ++i)
                        {
                            DOMDProp p = MD.GetProp((int)portvisprop[i]);
                            RSMDDoc.Columns[i] = new System.Data.DataColumn(p.ObjTag, IDCachedRowSetMetaData.GetCSharpType(p.DataType));
                        }
                        RSDoc.setMetaData(RSMDDoc);
                        
                        LoadRSFromCollection(RSDoc, Coll);
                        RS.CopyFrom(RSDoc);
                    }
                    catch (Exception e)
                    {
                        MainFrm.getDTTObj().AddException("", "IOTConnector.GetLKE", MD.UIName + ": Exception while loading a LKE", e);
                    }
                }
                
                // Rows found end the loop at once; otherwise the next try loosens the filter.
                if (RS.RecordCount() > 0)
                    break;
            }
            
            if (ntry > 100)
            {
                MainFrm.getDTTObj().AddMsg(1, "", 169, "IOTConnector.GetLKE", Doc.GetName(1) + ": Too many Smart Lookup tries. Did you forget to set Cancel to TRUE?");
                break;
            }
            if (ntry >= 5 && !skip.isTrue())
                break;
        } while (nullv.isFalse());
        
        return ntry;
    }
    
    /// <summary>
    /// Builds the lookup URL for try ntry and sets nullv false once any non-fixed property has
    /// search text. FixedProp values are always exact matches, ANDed in parentheses. Other values
    /// match exactly on try 0, as a prefix on try 1 and as a substring from try 2 on; tries above 2
    /// join terms with or instead of and, and tries above 3 also search the typed text in other
    /// columns. An empty string means no filter.
    /// </summary>
    private String GetLKEQbe(IDDocument Doc, int ntry, IDVariant nullv, System.Collections.ArrayList FixedProp, com.obrivia.ids.PQuery pQuery)
    {
        Hashtable PanelHeaders = pQuery == null || pQuery.Parent.MainFrm.ParamsObj().LKEDOAllProperties ? null : pQuery.HeaderColumns;
        ArrayList VisibleColumns = pQuery == null ? null : pQuery.VisibleColumns;
        
        DOMDObj MD = Doc.GetMD();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        int c = 0;
        
        if (ServiceType == SERTYPE_SALESFORCE)
            sb.Append("SELECT ");

        for (int i = 1; i <= MD.GetNumProp(); ++i)
        {
            DOMDProp p = MD.GetProp(i);
            if (p.IOTCode.Length > 0 && p.DataType != 10)
            {
                bool addtoqueryresult = false;
                
                if (PanelHeaders != null && !p.PK && !"DO_CODE".Equals(p.Concept))
                {
                    addtoqueryresult = true;
                    
                    foreach (string PanelHeader in PanelHeaders.Keys)
                    {
                        if (string.Compare(PanelHeader, p.ObjTag, true) == 0)
                        {
                            addtoqueryresult = false;
                            break;
                        }
                    }
                }
                
                if (!addtoqueryresult)
                {
                    if (c > 0)
                        sb.Append(",");
                    
                    ++c;
                    
                    sb.Append(p.IOTCode);
                }
            }
        }
        // The Salesforce text so far is "SELECT codes FROM code WHERE "; the fixed and search
        // terms follow, then the LIMIT.
        if (ServiceType == SERTYPE_SALESFORCE)
            sb.Append(" FROM ").Append(MD.IOTCode).Append(" WHERE ");
        
        // nullv starts true and turns false once any search text is found, which tells GetLKE
        // whether to send a request and whether to try again.
        nullv.set(IDVariant.TRUE);
        
        String where = "";
        if (FixedProp != null)
        {
            // FixedProp holds 1-based property indexes whose current values must match exactly,
            // and empty values are ignored. Two fixed values give "(a = x and b = y) and " before
            // the search terms.
            foreach (int i in FixedProp)
            {
                DOMDProp p = MD.GetProp(i);
                IDVariant value = Doc.GetPropByIndex(i);
                
                String mask = value.stringValue();
                if (mask.Length > 0)
                {
                    String look = ToSOQL(new IDVariant(mask), p);
                    if (ServiceType == SERTYPE_SALESFORCE)
                        look = p.IOTCode + " = " + look;
                    else if (ServiceType == SERTYPE_ODATA)
                        look = p.IOTCode + " eq " + look;
                    
                    if (where.Length > 0)
                        where += " and ";
                    where += look;
                }
            }
            
            if (where.Length > 0)
            {
                sb.Append("(" + where + ") and ");
                where = "";
            }
        }

        // The properties searched are the panel's header columns when PanelHeaders is set,
        // otherwise every property; fixed properties are emptied so they are not searched a second
        // time.
        for (int i = 1; i <= MD.GetNumProp(); ++i)
        {
            String mask = Doc.GetPropByIndex(i).stringValue();
            
            DOMDProp p = MD.GetProp(i);
            bool addtoqueryresult = false;
            
            if (PanelHeaders != null)
            {
                addtoqueryresult = true;
                
                foreach (string PanelHeader in PanelHeaders.Keys)
                {
                    if (string.Compare(PanelHeader, p.ObjTag, true) == 0)
                    {
                        addtoqueryresult = false;
                        break;
                    }
                }
            }
            
            if (!addtoqueryresult)
            {
                foreach (int j in FixedProp ?? new ArrayList())
                {
                    if (j == i)
                    {
                        mask = "";
                        break;
                    }
                }
                
                bool exactmatch = false;
                
                if (mask.Length > 0)
                {
                    nullv.set(IDVariant.FALSE);
                    
                    // A leading or trailing '*' becomes '%'. Text without a wildcard at either
                    // end, such as "ros", becomes the exact "ros" on try 0, "ros%" on try 1 and
                    // "%ros%" from try 2 on.
                    if (mask[0] == '*')
                        mask = "%" + mask.Substring(1);
                    if (mask[mask.Length - 1] == '*')
                        mask = mask.Substring(0, mask.Length - 1) + "%";
                    
                    if (mask[0] != '%' && mask[mask.Length - 1] != '%')
                    {
                        if (ntry == 0)
                            exactmatch = true;
                        else if (ntry == 1)
                            mask = mask + "%";
                        else
                            mask = "%" + mask + "%";
                    }
                    
                    String look = "";
                    if (exactmatch)
                    {
                        if (ServiceType == SERTYPE_SALESFORCE)
                            look = p.IOTCode + " = " + ToSOQL(new IDVariant(mask), p);
                        else if (ServiceType == SERTYPE_ODATA)
                            look = p.IOTCode + " eq " + ToSOQL(new IDVariant(mask), p);
                    }
                    else
                    {
                        if (ServiceType == SERTYPE_SALESFORCE)
                            look = p.IOTCode + " like " + ToSOQL(new IDVariant(mask), p);
                        else if (ServiceType == SERTYPE_ODATA)
                        {
                            // OData has no like, so the pattern's shape picks a function: "%"
                            // alone means not null, "%x" endswith, "x%" startswith and "%x%"
                            // indexof(...) gt -1, all on lowercased values. A '%' anywhere else
                            // leaves a lowercased equality that keeps the '%'.
                            int chfirst = mask.IndexOf("%");
                            int chlast = mask.LastIndexOf("%");
                            if (chfirst == chlast && mask.Length == 1)
                                look = p.IOTCode + " ne null";
                            else if (chfirst == chlast && chfirst == 0)
                                look = "endswith(tolower(" + p.IOTCode + "), tolower(" + ToSOQL(new IDVariant(mask.Substring(1)), p) + "))";
                            else if (chfirst == chlast && chfirst == mask.Length - 1)
                                look = "startswith(tolower(" + p.IOTCode + "), tolower(" + ToSOQL(new IDVariant(mask.Substring(0, mask.Length - 1)), p) + "))";
                            else if (chfirst == 0 && chlast == mask.Length - 1)
                                look = "indexof(tolower(" + p.IOTCode + "), tolower(" + ToSOQL(new IDVariant(mask.Substring(1, mask.Length - 2)), p) + ")) gt -1";
                            else
                                look = "tolower(" + p.IOTCode + ") eq tolower(" + ToSOQL(new IDVariant(mask), p) + ")";
                        }
                    }
                
                    // Tries 0 to 2 require every term; from try 3 on any term is enough, which
                    // widens the match.
                    if (where.Length > 0)
                    {
                        if (ntry > 2)
                            where += " or ";
                        else
                            where += " and ";
                    }
                    where += look;
                }
            }
        }
        
        // From try 4 on the typed text is also searched in other columns: those in VisibleColumns,
        // or, when VisibilityColumnsMode is 0, the non-fixed header columns or, without headers,
        // columns of DataType class 3 with MaxLength over 4 that are neither PK nor FK. Only
        // columns that are empty and have an IOTCode qualify.
        if (ntry > 3)
        {
            for (int i = 1; i <= MD.GetNumProp(); ++i)
            {
                DOMDProp p = MD.GetProp(i);
                bool addtoqueryresult = false;
                
                if (VisibleColumns != null)
                {
                    for (int j = 0; j < VisibleColumns.Count; j++)
                    {
                        if (String.Compare((string)VisibleColumns[j], p.ObjTag, true) == 0)
                        {
                            addtoqueryresult = true;
                            break;
                        }
                    }
                }
                
                if (!addtoqueryresult && pQuery != null && pQuery.VisibilityColumnsMode == 0)
                {
                    addtoqueryresult = true;
                    
                    foreach (int j in FixedProp ?? new ArrayList())
                    {
                        if (j == i)
                        {
                            addtoqueryresult = false;
                            break;
                        }
                    }
                    
                    if (addtoqueryresult)
                    {
                        if (PanelHeaders != null)
                        {
                            addtoqueryresult = false;
                            
                            foreach (string PanelHeader in PanelHeaders.Keys)
                            {
                                if (string.Compare(PanelHeader, p.ObjTag, true) == 0)
                                {
                                    addtoqueryresult = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            addtoqueryresult = com.obrivia.ids.Glb.ClassDT(p.DataType) == 3 && p.MaxLength > 4 && !p.PK && !p.FK;
                        }
                    }
                }
                
                if (addtoqueryresult && Doc.GetPropByIndex(i).stringValue().Length > 0)
                    addtoqueryresult = false;
                
                if (addtoqueryresult && p.IOTCode.Length == 0)
                    addtoqueryresult = false;
                
                if (addtoqueryresult)
                {
                    String mask = Doc.GetPropByIndex(i).stringValue();
                    
                    if (mask.Length == 0)
                    {
                        // Every non-fixed property's text is tried against the chosen column.
                        // Typing "ros" in a code field thus adds, on try 4, a term like "Descr
                        // like" followed by ToSOQL's quoting of "%ros%", joined by or.
                        for (int j = 1; j <= MD.GetNumProp(); ++j)
                        {
                            mask = Doc.GetPropByIndex(j).stringValue();
                            
                            foreach (int k in FixedProp ?? new ArrayList())
                            {
                                if (k == j)
                                {
                                    mask = "";
                                    break;
                                }
                            }
                            
                            if (mask.Length > 0)
                            {
                                nullv.set(IDVariant.FALSE);
                                
                                if (mask[0] == '*')
                                    mask = "%" + mask.Substring(1);
                                if (mask[mask.Length - 1] == '*')
                                    mask = mask.Substring(0, mask.Length - 1) + "%";
                                
                                if (mask[0] != '%' && mask[mask.Length - 1] != '%')
                                {
                                    if (ntry == 1)
                                        mask = mask + "%";
                                    else
                                        mask = "%" + mask + "%";
                                }
                                
                                String look = "";
                                if (ServiceType == SERTYPE_SALESFORCE)
                                {
                                    look = p.IOTCode + " like " + ToSOQL(new IDVariant(mask), p);
                                }
                                else if (ServiceType == SERTYPE_ODATA)
                                {
                                    if (!mask.Equals("%"))
                                    {
                                        int chfirst = mask.IndexOf("%");
                                        int chlast = mask.LastIndexOf("%");
                                        if (chfirst == chlast && mask.Length == 1)
                                            look = p.IOTCode + " ne null";
                                        else if (chfirst == chlast && chfirst == 0)
                                            look = "endswith(tolower(" + p.IOTCode + "), tolower(" + ToSOQL(new IDVariant(mask.Substring(1)), p) + "))";
                                        else if (chfirst == chlast && chfirst == mask.Length - 1)
                                            look = "startswith(tolower(" + p.IOTCode + "), tolower(" + ToSOQL(new IDVariant(mask.Substring(0, mask.Length - 1)), p) + "))";
                                        else if (chfirst == 0 && chlast == mask.Length - 1)
                                            look = "indexof(tolower(" + p.IOTCode + "), tolower(" + ToSOQL(new IDVariant(mask.Substring(1, mask.Length - 2)), p) + ")) gt -1";
                                        else
                                            look = "tolower(" + p.IOTCode + ") eq tolower(" + ToSOQL(new IDVariant(mask), p) + ")";
                                    }
                                }
                            
                                if (where.Length > 0)
                                {
                                    if (ntry > 2)
                                        where += " or ";
                                    else
                                        where += " and ";
                                }
                                where += look;
                            }
                        }
                    }
                }
            }
        }
        
        // No search text means no request, since GetLKE does not send an empty URL.
        if (where.Length == 0)
            return "";

        // The row limit comes from MaxLookupRows under an ids entry point, else 30. One row more
        // is requested, e.g. LIMIT 31 or $top=31 for the default.
        int top = 30;
        if (MainFrm is com.obrivia.ids.WebEntryPoint)
            top = ((com.obrivia.ids.WebEntryPoint)MainFrm).ParamsObj().MaxLookupRows;

        if (ServiceType == SERTYPE_SALESFORCE)
        {
            sb.Append("(" + where + ") LIMIT " + (top + 1));
            // The whole Salesforce text is URL-encoded after "/query?q=".
            sb = (System.Text.StringBuilder)(new System.Text.StringBuilder("/query?q=" + com.obrivia.ids.Glb.URLEncode(sb.ToString())));
        }
        else if (ServiceType == SERTYPE_ODATA && MD.ODataEntitySet.Length > 0)
        {
            System.Text.StringBuilder sbres = new System.Text.StringBuilder("/").Append(MD.ODataEntitySet);
            if (ODataVersion == 4)
                sbres.Append("?$count=true");
            else
                sbres.Append("?$inlinecount=allpages");
            
            String expand = GetODataExpand(Doc);
            if (expand.Length > 0)
                sbres.Append("&").Append(expand);
            
            // OData puts the column list into $select and the search terms into $filter, both
            // URL-encoded.
            sb = (System.Text.StringBuilder)(sbres.Append("&$select=").Append(com.obrivia.ids.Glb.URLEncode(sb.ToString())));

            if (MD.BaseMD != null)
            {
                if (where.Length > 0)
                    where += " and ";
                where += "isof('" + MD.ODataNamespace + "." + MD.IOTCode + "')";
            }

            if (where.Length > 0)
                sb.Append("&$filter=").Append(com.obrivia.ids.Glb.URLEncode(where));
            
            sb.Append("&$top=").Append(top + 1);
        }
        
        return sb.ToString();
    }
    
    /// <summary>
    /// Loads Doc from the service unless it is already loaded, then loads its children to
    /// ChildLevel. With every PK set it GETs the resource path; otherwise it queries by all
    /// non-null coded properties and requires exactly one match. Errors are logged and thrown with
    /// codes -100003 (no value to search by), -100004 (nothing found) and -100005 (more than one
    /// match).
    /// </summary>
    public void LoadFromDB(IDDocument Doc, int ChildLevel)
    {
        DOMDObj MD = Doc.GetMD();
        
        if (!Doc.Loaded())
        {
            // pkloaded stays true only when every PK property has a value, so a class with no PK
            // counts as fully keyed.
            bool pkloaded = true;
            bool loaded = false;
            for (int i = 1; i <= MD.GetNumProp(); ++i)
            {
                DOMDProp p = MD.GetProp(i);
                if (p.PK)
                {
                    IDVariant value = Doc.GetPropByIndex(i);
                    if (value.Type == 0)
                    {
                        pkloaded = false;
                        break;
                    }
                }
            }

            System.Text.StringBuilder url = new System.Text.StringBuilder();

            if (pkloaded)
            {
                // Key path example: "/Orders(7)" for OData or "/sobjects/Account/<Id>" for
                // Salesforce, with OData's $expand as the only query option.
                url.Append("/").Append(GetResourcePath(Doc));
                if (ServiceType == SERTYPE_ODATA)
                {
                    String expand = GetODataExpand(Doc);
                    if (expand.Length > 0)
                        url.Append("?").Append(expand);
                }
            }
            else
            {
                // Load by value
                String separator = "";
                if (ServiceType == SERTYPE_SALESFORCE)
                {
                    url.Append("SELECT ");
    
                    int c = 0;
                    for (int i = 1; i <= MD.GetNumProp(); ++i)
                    {
                        DOMDProp p = MD.GetProp(i);
                        if (p.IOTCode.Length > 0)
                        {
                            if (c > 0)
                                url.Append(", ");
                            
                            ++c;
                            
                            url.Append(p.IOTCode);
                        }
                    }
                    
                    url.Append(" FROM ").Append(MD.IOTCode);
                    
                    separator = " WHERE ";
                }
    
                for (int i = 1; i <= MD.GetNumProp(); ++i)
                {
                    DOMDProp p = MD.GetProp(i);
                    if (p.IOTCode.Length > 0)
                    {
                        IDVariant value = Doc.GetPropByIndex(i);
                        
                        if (value.Type != 0)
                        {
                            if (ServiceType == SERTYPE_SALESFORCE)
                                url.Append(separator + "(" + p.IOTCode + "=" + ToSOQL(value, p) + ")");
                            else if (ServiceType == SERTYPE_ODATA)
                                url.Append(separator + "(" + p.IOTCode + " eq " + ToSOQL(value, p) + ")");
                            
                            separator = " and ";
                            loaded = true;
                        }
                    }
                }
                
                if (ServiceType == SERTYPE_SALESFORCE)
                    url = (System.Text.StringBuilder)(new System.Text.StringBuilder("/query?q=").Append(com.obrivia.ids.Glb.URLEncode(url.ToString())));
                else if (ServiceType == SERTYPE_ODATA)
                {
                    System.Text.StringBuilder url2 = new System.Text.StringBuilder("/").Append(MD.ODataEntitySet);
                    if (ODataVersion == 4)
                        url2.Append("?$count=true");
                    else
                        url2.Append("?$inlinecount=allpages");
                    
                    String expand = GetODataExpand(Doc);
                    if (expand.Length > 0)
                        url2.Append("&").Append(expand);

                    if (MD.BaseMD != null)
                        url.Append(" and isof('" + MD.ODataNamespace + "." + MD.IOTCode + "')");
                    
                    url = (System.Text.StringBuilder)url2.Append("&$filter=").Append(com.obrivia.ids.Glb.URLEncode(url.ToString()));
                }
            }
            
            if (!pkloaded && !loaded)
                throw new Exception(String.Concat(new Object[] { "ERR ", -100003, ": ", MD.IOTCode, " Nessun campo valorizzato" }));
                
            IDMap parameters = new IDMap();
            parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant("GET"));
            parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
            IDArray headers = new IDArray();
            headers.add_Value(new IDVariant("Accept: " + (ServiceFormat == 1 ? "application/json" : "text/xml")));
            parameters.set_Object(new IDVariant("ID_HEADERS"), headers);

            if (!AddAuthorizationHeader(headers))
                return;

            IDVariant skip = new IDVariant();
            IDVariant vurl = new IDVariant(url.ToString());
            BeforeLoad(Doc, skip, vurl, parameters);
            if (skip.isTrue())
                return;

            IDVariant error = new IDVariant();
            XMLDoc json = DoHttpRequest("LoadFromDB", vurl.stringValue(), parameters, error);
            if (error.stringValue().Length > 0)
            {
                MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadFromDB", Doc.TypeName() + ": error while loading document: " + error.stringValue());
                throw new Exception(error.stringValue());
            }
            
            // A key load counts as one hit once the reply is JSON, and a query counts the reply's
            // total. A non-JSON reply leaves 0 and reports not found, while a total of -1 (none in
            // the reply) passes both checks and the first record is taken.
            int count = 0;
            XMLNode root = json != null ? json.GetRootNode() : null;
            if (json != null)
            {
                if (pkloaded)
                {
                    count = 1;
                }
                else
                {
                    count = GetCountFromResult(root);
                }
            }
            if (count == 0)
                throw new Exception(String.Concat(new Object[] { "ERR ", -100004, ": ", MD.IOTCode, " Object not found" }));
            if (count > 1)
                throw new Exception(String.Concat(new Object[] { "ERR ", -100005, ": ", MD.IOTCode, " Can not identify the object" }));

            // Events stay off from here until the document is marked loaded below, and SetOriginal
            // makes the fetched values the baseline that the save phases compare against.
            Doc.StopEvents();
            try
            {
                XMLNode childnode = null;
                // A key load reads the entity from the root; for a query the first child node of
                // the root is loaded.
                if (pkloaded)
                    childnode = root;
                else
                    childnode = root.GetNextNode();
                    
                childnode.SetAttribute("JSON_IGNORENAME", "1");
                MDOInit.LoadXMLNode(Doc, childnode.GetNode(), true);
            }
            catch (Exception E)
            {
                MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.LoadFromDB", Doc.GetName(1) + ": error while loading document: " + E);
                throw E;
            }
            Doc.SetOriginal();
        }
        
        // Children load both for fresh and for already loaded documents; for a loaded document a
        // change among them only marks it changed.
        bool changed = Doc.LoadChildrenFromDB(ChildLevel);
        
        if (!Doc.Loaded())
        {
            Doc.set_Loaded(true);
            Doc.MarkAsChanged();
            Doc.StartEvents();
        }
        else if (changed)
            Doc.MarkAsChanged();
    }
    
    /// <summary>
    /// Copies each document of Coll into one RS row, reading properties by the rowset's column
    /// names (ObjTags) in column order; Coll's cursor ends past the last element.
    /// </summary>
    private void LoadRSFromCollection(IDCachedRowSet RS, IDCollection Coll)
    {
        Coll.MoveFirst();
        while (!Coll.IsEof())
        {
            IDDocument curElem = Coll.GetAt();
            ArrayList selvalues = new ArrayList();
            for (int i = 1; i <= RS.GetNumFields(); i++)
            {
                selvalues.Add(curElem.GetPropDirect(curElem.GetPropIndex(RS.GetName(i))));
            }
            RS.AddRow(selvalues);
            Coll.MoveNext();
        }
    }
    
    /// <summary>
    /// Renders a value as a filter or key literal for the property's DataType. Null gives "null",
    /// types 5, 9 and 12 are quoted by IDL.Quote, and 1 to 4 stay as text when the variant already
    /// has Type 1, 2 or 4 and go through a double otherwise. Types 6, 7 and 8 use date, time and
    /// date-time patterns, 11 gives true or false, and any other type gives an empty string.
    /// </summary>
    public String ToSOQL(IDVariant Value, DOMDProp mdp)
    {
        if (IDL.IsNull(Value))
            return "null";
        
        switch (mdp.DataType)
        {
            default:
                return "";

            case 5:
            case 9:
            case 12:
                return IDL.Quote(Value);

            case 1:
            case 2:
            case 3:
            case 4:
                if (Value.Type == 4 || Value.Type == 2 || Value.Type == 1)
                    return Value.stringValue();
                else
                    return new IDVariant(Value.dblValue()).stringValue();
            
            case 6:
            case 7:
            case 8:
                String format = "";
                switch (mdp.DataType)
                {
                    case 6:
                        format = "yyyy-MM-dd";
                        break;
                    case 7:
                        format = "HH:mm:ssZ";
                        break;
                    case 8:
                        format = "yyyy-MM-ddTHH:mm:ssZ";
                        break;
                }
                
                // The explicit time separator keeps ':' in the time parts whatever the current
                // culture; 'T' and 'Z' in the patterns are written literally.
                System.Globalization.DateTimeFormatInfo df = new System.Globalization.DateTimeFormatInfo();
                df.TimeSeparator = ":";
                df.DateSeparator = "-";
                DateTime DT = Value.dateValue();
                // Time and date-time values are converted to UTC to match the literal 'Z', while
                // date-only values are not shifted.
                if (mdp.DataType == 7 || mdp.DataType == 8)
                    DT = DT.ToUniversalTime();
                // OData up to version 3, unset -1 included, gets the typed literal form
                // datetime'yyyy-MM-ddTHH:mm:ss' with the Z dropped; version 4 and Salesforce take
                // the bare text.
                if (ServiceType == SERTYPE_ODATA && ODataVersion <= 3)
                    return "datetime'" + DT.ToString(format, df).Replace("Z", "") + "'";
                else
                    return DT.ToString(format, df);
            
            case 11:
                if (Value.booleanValue())
                    return "true";
                else
                    return "false";
        }
    }

    /// <summary>
    /// Turns one query-by-example text into a filter expression for the property, or "" when there
    /// is nothing to filter. A leading '§' turns off pattern matching for text types. Unless the
    /// text starts with '=', ';' separates alternatives that are ORed, each in parentheses. Each
    /// alternative takes one form, &gt;x, &lt;x, '.', '!', #x, =x, a range a:b or a plain value,
    /// and the '?' marks in that form are replaced by ToSOQL literals.
    /// </summary>
    internal String GetQBEFilter(String Text, DOMDProp mdp)
    {
        String Filter = "";
        String sql;
        
        int semicolon = -1;
        int lastsemicolon = -1;
        
        bool UseDTPDD = true;
        
        if (Text.Length > 0 && Text[0] == '\u00a7')
        {
            Text = Text.Substring(1);
            UseDTPDD = false;
        }
        
        if (Text.Length == 0)
            return "";

        com.obrivia.ids.WebEntryPoint w2 = null;
        if (MainFrm is com.obrivia.ids.WebEntryPoint)
            w2 = (com.obrivia.ids.WebEntryPoint)MainFrm;

        // QBETrueLessThan makes > and < strict, and PanelsLikeMode 2 lets plain text match
        // anywhere instead of only at the start. Without an ids entry point both take their
        // defaults: non-strict and mode 1.
        bool QBETrueLessThan = w2 != null ? w2.ParamsObj().QBETrueLessThan : false;
        int QBELikeMode = w2 != null ? w2.ParamsObj().PanelsLikeMode : 1;
        
        do
        {
            // Text starting with '=' is one exact value even if it contains ';', because semicolon
            // stays -1 and the whole text is taken.
            if (Text[0] != '=') 
            {
                semicolon = Text.IndexOf(";", semicolon + 1);
            }
            
            // Each pass takes the text between the previous and the next ';', so for "a;;b" the
            // passes see "a", "" and "b", and the empty one adds nothing.
            if (semicolon >= 0)
                sql = Text.Substring(lastsemicolon + 1, semicolon - (lastsemicolon + 1));
            else
                sql = Text.Substring(lastsemicolon + 1);
            
            String sqlpart = "";
            String[] Args = { "", "" };
            
            if (sql.Length > 0)
            {
                // ">5" gives "Code ge 5" in OData or "Code >= 5" in Salesforce, or the strict
                // forms under QBETrueLessThan. For date types 6 and 8 a partial date is widened by
                // ParsePartialDate and compared with ge against the start of its period, or
                // against its end when the comparison is strict.
                if (sql.Length > 1 && sql[0] == '>')
                {
                    if (QBETrueLessThan)
                    {
                        if (ServiceType == SERTYPE_SALESFORCE)
                            sqlpart = mdp.IOTCode + " > ?";
                        else if (ServiceType == SERTYPE_ODATA)
                            sqlpart = mdp.IOTCode + " gt ?";
                    }
                    else
                    {
                        if (ServiceType == SERTYPE_SALESFORCE)
                            sqlpart = mdp.IOTCode + " >= ?";
                        else if (ServiceType == SERTYPE_ODATA)
                            sqlpart = mdp.IOTCode + " ge ?";
                    }
                    Args[0] = sql.Substring(1);
                    
                    if (mdp.DataType == 8 || mdp.DataType == 6)
                    {
                        IDVariant V = IDL.ParsePartialDate(w2, Args[0], QBETrueLessThan ? 1 : 0);
                        if (V.Type != 0)
                        {
                            if (ServiceType == SERTYPE_SALESFORCE)
                                sqlpart = mdp.IOTCode + " >= ?";
                            else if (ServiceType == SERTYPE_ODATA)
                                sqlpart = mdp.IOTCode + " ge ?";
                            
                            Args[0] = V.stringValue();
                        }
                    }
                }
                
                // '<' mirrors '>': le, or lt when strict, and a partial date is compared with lt
                // against the end of its period, or against its start when strict.
                if (sql.Length > 1 && sql[0] == '<')
                {
                    if (QBETrueLessThan)
                    {
                        if (ServiceType == SERTYPE_SALESFORCE)
                            sqlpart = mdp.IOTCode + " < ?";
                        else if (ServiceType == SERTYPE_ODATA)
                            sqlpart = mdp.IOTCode + " lt ?";
                    }
                    else
                    {
                        if (ServiceType == SERTYPE_SALESFORCE)
                            sqlpart = mdp.IOTCode + " <= ?";
                        else if (ServiceType == SERTYPE_ODATA)
                            sqlpart = mdp.IOTCode + " le ?";
                    }
                    Args[0] = sql.Substring(1);
                    
                    if (mdp.DataType == 8 || mdp.DataType == 6)
                    {
                        IDVariant V = IDL.ParsePartialDate(w2, Args[0], QBETrueLessThan ? 0 : 1);
                        if (V.Type != 0)
                        {
                            if (ServiceType == SERTYPE_SALESFORCE)
                                sqlpart = mdp.IOTCode + " < ?";
                            else if (ServiceType == SERTYPE_ODATA)
                                sqlpart = mdp.IOTCode + " lt ?";
                            
                            Args[0] = V.stringValue();
                        }
                    }
                }
                
                // '.' alone means the value is set, '!' alone that it is null.
                if (sql.Length == 1 && sql[0] == '.')
                {
                    if (ServiceType == SERTYPE_SALESFORCE)
                        sqlpart = mdp.IOTCode + " != null";
                    else if (ServiceType == SERTYPE_ODATA)
                        sqlpart = mdp.IOTCode + " ne null";
                }
                
                if (sql.Length == 1 && sql[0] == '!')
                {
                    if (ServiceType == SERTYPE_SALESFORCE)
                        sqlpart = mdp.IOTCode + " = null";
                    else if (ServiceType == SERTYPE_ODATA)
                        sqlpart = mdp.IOTCode + " eq null";
                }
                
                // '#' negates: for text with patterns allowed it is a not-like with the same
                // wildcard rules as a plain value, for dates it excludes the whole partial-date
                // period (lt start or ge end), and otherwise it is a plain not-equal.
                if (sql.Length > 1 && sql[0] == '#')
                {
                    sql = sql.Substring(1);
                    if (UseDTPDD && com.obrivia.ids.Glb.ClassDT(mdp.DataType) == 3)
                    {
                        if (sql.IndexOf("*") == -1 && sql.IndexOf("%") == -1)
                            sql = (QBELikeMode == 2 ? "*" : "") + sql + "*";

                        sql = sql.Replace('*', '%');
                        
                        if (ServiceType == SERTYPE_SALESFORCE)
                            sqlpart = sqlpart + " not " + mdp.IOTCode + " like ?";
                        else if (ServiceType == SERTYPE_ODATA)
                        {
                            // The negated OData forms use not endswith, not startswith, or indexof
                            // eq -1, and strip the '%' marks the functions do not take.
                            int chfirst = sql.IndexOf("%");
                            int chlast = sql.LastIndexOf("%");
                            if (chfirst == chlast && chfirst == 0)
                            {
                                sqlpart = sqlpart + "not endswith(tolower(" + mdp.IOTCode + "), tolower(?))";
                                sql = sql.Substring(1);
                            }
                            else if (chfirst == chlast && chfirst == sql.Length - 1)
                            {
                                sqlpart = sqlpart + "not startswith(tolower(" + mdp.IOTCode + "), tolower(?))";
                                sql = sql.Substring(0, sql.Length - 1);
                            }
                            else if (chfirst == 0 && chlast == sql.Length - 1)
                            {
                                sqlpart = sqlpart + "indexof(tolower(" + mdp.IOTCode + "), tolower(?)) eq -1";
                                sql = sql.Substring(1, sql.Length - 2);
                            }
                            else
                                sqlpart = "tolower(" + mdp.IOTCode + ") ne tolower(?)";
                        }
                        Args[0] = sql;
                    }
                    else
                    {
                        if (ServiceType == SERTYPE_SALESFORCE)
                            sqlpart = mdp.IOTCode + " != ?";
                        else if (ServiceType == SERTYPE_ODATA)
                            sqlpart =mdp.IOTCode + " ne ?";
                        
                        Args[0] = sql;

                        if (mdp.DataType == 8 || mdp.DataType == 6)
                        {
                            IDVariant S1v = IDL.ParsePartialDate(w2, Args[0], 0);
                            IDVariant S2v = IDL.ParsePartialDate(w2, Args[0], 1);
                            if (S1v.Type != 0)
                            {
                                if (ServiceType == SERTYPE_SALESFORCE)
                                    sqlpart = mdp.IOTCode + " < ? or " + mdp.IOTCode + " >= ?";
                                else if (ServiceType == SERTYPE_ODATA)
                                    sqlpart = mdp.IOTCode + " lt ? or " + mdp.IOTCode + " ge ?";
                                
                                Args[0] = ToSOQL(S1v, mdp);
                                Args[1] = ToSOQL(S2v, mdp);
                            }
                        }
                    }
                }
                
                // '=' forces an exact match on the rest of the text, skipping patterns and ranges.
                if (sql.Length > 1 && sql[0] == '=')
                {
                    if (ServiceType == SERTYPE_SALESFORCE)
                        sqlpart = mdp.IOTCode + " = ?";
                    else if (ServiceType == SERTYPE_ODATA)
                        sqlpart = mdp.IOTCode + " eq ?";
                    
                    Args[0] = sql.Substring(1);
                }
                else
                {
                    if (sqlpart.Length == 0)
                    {
                        int colon = sql.IndexOf(":");
                        if (colon >= 0)
                        {
                            bool bDate = false;
                            // For date-class properties the split must not fall on a time colon.
                            // When the text has '/' or '-', or either side parses as a partial
                            // date, the split moves to the last ':' before the next '/' or '-', so
                            // in "D1 10:30:D2", where D2 contains '/', it lands on the colon just
                            // before D2.
                            if (com.obrivia.ids.Glb.ClassDT(mdp.DataType) == 2)
                            {
                                bDate = true;
                                
                                IDVariant sd = IDL.ParsePartialDate(w2, sql.Substring(0, colon), 0);
                                IDVariant ed = IDL.ParsePartialDate(w2, sql.Substring(colon + 1), 1);
                                
                                bool single = sd.Type != 0 || ed.Type != 0;
                                
                                if (sql.IndexOfAny(new char[] { '/', '-' }) != -1 || single)
                                {
                                    int i = colon + 1;
                                    while (i < sql.Length)
                                    {
                                        if (sql[i] == ':')
                                        {
                                            colon = i;
                                        }
                                        else if (sql[i] == '/' || sql[i] == '-')
                                        {
                                            break;
                                        }
                                        
                                        ++i;
                                    }
                                    
                                    if (i <= sql.Length)
                                    {
                                        String S1 = sql.Substring(0, colon);
                                        String S2 = sql.Substring(colon + 1);
                                        if (S1.Length > 0 && S2.Length > 0)
                                        {
                                            // Bounds that parse as partial dates use their period
                                            // edges, the start with ge and the end with lt;
                                            // unparsed text falls back to ge and le on the raw
                                            // text.
                                            if (sd.Type == 0 && ed.Type == 0)
                                            {
                                                if (ServiceType == SERTYPE_SALESFORCE)
                                                    sqlpart = mdp.IOTCode + " >= ? and " + mdp.IOTCode + " < ?";
                                                else if (ServiceType == SERTYPE_ODATA)
                                                    sqlpart = mdp.IOTCode + " ge ? and " + mdp.IOTCode + " lt ?";
                                                Args[0] = S1;
                                                Args[1] = S2;
                                            }
                                            else
                                            {
                                                if (ServiceType == SERTYPE_SALESFORCE)
                                                    sqlpart = mdp.IOTCode + " >= ?";
                                                else if (ServiceType == SERTYPE_ODATA)
                                                    sqlpart = mdp.IOTCode + " ge ?";
                                                
                                                if (sd.Type == 0)
                                                    Args[0] = S1;
                                                else
                                                    Args[0] = sd.stringValue();
                                                
                                                if (ed.Type == 0)
                                                {
                                                    if (ServiceType == SERTYPE_SALESFORCE)
                                                        sqlpart = sqlpart + " and " + mdp.IOTCode + " <= ?";
                                                    else if (ServiceType == SERTYPE_ODATA)
                                                        sqlpart = sqlpart + " and " + mdp.IOTCode + " le ?";
                                                    
                                                    Args[1] = S2;
                                                }
                                                else
                                                {
                                                    if (ServiceType == SERTYPE_SALESFORCE)
                                                        sqlpart = sqlpart + " and " + mdp.IOTCode + " < ?";
                                                    else if (ServiceType == SERTYPE_ODATA)
                                                        sqlpart = sqlpart + " and " + mdp.IOTCode + " lt ?";
                                                    
                                                    Args[1] = ed.stringValue();
                                                }
                                            }
                                        }
                                        else if (S1.Length > 0)
                                        {
                                            if (ServiceType == SERTYPE_SALESFORCE)
                                                sqlpart = mdp.IOTCode + " >= ?";
                                            else if (ServiceType == SERTYPE_ODATA)
                                                sqlpart = mdp.IOTCode + " ge ?";
                                            
                                            if (sd.Type == 0)
                                                Args[0] = S1;
                                            else
                                                Args[0] = sd.stringValue();
                                        }
                                        else if (S2.Length > 0)
                                        {
                                            if (ed.Type == 0)
                                            {
                                                if (ServiceType == SERTYPE_SALESFORCE)
                                                    sqlpart = mdp.IOTCode + " <= ?";
                                                else if (ServiceType == SERTYPE_ODATA)
                                                    sqlpart = mdp.IOTCode + " le ?";
                                                
                                                Args[0] = S2;
                                            }
                                            else
                                            {
                                                if (ServiceType == SERTYPE_SALESFORCE)
                                                    sqlpart = mdp.IOTCode + " < ?";
                                                else if (ServiceType == SERTYPE_ODATA)
                                                    sqlpart = mdp.IOTCode + " lt ?";
                                                
                                                Args[0] = ed.stringValue();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without date separators, an odd number of colons above two
                                    // splits at the middle one, so "10:30:11:45" (three colons)
                                    // becomes "10:30" to "11:45"; a single colon is handled as a
                                    // plain value further down.
                                    ArrayList colons = new ArrayList();
                                    
                                    for (int i = 0; i < sql.Length; i++)
                                        if (sql[i] == ':')
                                            colons.Add(i);
                                    
                                    if (colons.Count > 2 && colons.Count % 2 == 1)
                                    {
                                        colon = (int)colons[(colons.Count - 1) / 2];
                                        String S1 = sql.Substring(0, colon);
                                        String S2 = sql.Substring(colon + 1);
                                        if (S1.Length > 0 && S2.Length > 0)
                                        {
                                            if (ServiceType == SERTYPE_SALESFORCE)
                                                sqlpart = mdp.IOTCode + " >= ? and " + mdp.IOTCode + " < ?";
                                            else if (ServiceType == SERTYPE_ODATA)
                                                sqlpart = mdp.IOTCode + " ge ? and " + mdp.IOTCode + " lt ?";

                                            Args[0] = S1;
                                            Args[1] = S2;
                                        }
                                        else if (S1.Length > 0)
                                        {
                                            if (ServiceType == SERTYPE_SALESFORCE)
                                                sqlpart = mdp.IOTCode + " >= ?";
                                            else if (ServiceType == SERTYPE_ODATA)
                                                sqlpart = mdp.IOTCode + " ge ?";
                                            
                                            Args[0] = S1;
                                        }
                                        else if (S2.Length > 0)
                                        {
                                            if (ServiceType == SERTYPE_SALESFORCE)
                                                sqlpart = mdp.IOTCode + " <= ?";
                                            else if (ServiceType == SERTYPE_ODATA)
                                                sqlpart = mdp.IOTCode + " le ?";
                                            
                                            Args[0] = S2;
                                        }
                                    }
                                }
                            }
                            
                            // For non-date types "10:20" gives ge 10 and lt 20, with the upper
                            // bound excluded; "10:" gives ge 10 and ":20" gives le 20.
                            if (!bDate)
                            {
                                String S1 = sql.Substring(0, colon);
                                String S2 = sql.Substring(colon + 1);
                                if (S1.Length > 0 && S2.Length > 0)
                                {
                                    if (ServiceType == SERTYPE_SALESFORCE)
                                        sqlpart = mdp.IOTCode + " >= ? and " + mdp.IOTCode + " < ?";
                                    else if (ServiceType == SERTYPE_ODATA)
                                        sqlpart = mdp.IOTCode + " ge ? and " + mdp.IOTCode + " lt ?";
                                    Args[0] = S1;
                                    Args[1] = S2;
                                }
                                else if (S1.Length > 0)
                                {
                                    if (ServiceType == SERTYPE_SALESFORCE)
                                        sqlpart = mdp.IOTCode + " >= ?";
                                    else if (ServiceType == SERTYPE_ODATA)
                                        sqlpart = mdp.IOTCode + " ge ?";
                                    
                                    Args[0] = S1;
                                }
                                else if (S2.Length > 0)
                                {
                                    if (ServiceType == SERTYPE_SALESFORCE)
                                        sqlpart = mdp.IOTCode + " <= ?";
                                    else if (ServiceType == SERTYPE_ODATA)
                                        sqlpart = mdp.IOTCode + " le ?";
                                    
                                    Args[0] = S2;
                                }
                            }
                        }
                    }
                    
                    // Plain value: a partial date matches its whole period [start, end), and a
                    // date-time of type 8 without a time part matches that day up to 23:59:59.
                    // Text uses patterns, with '*' or '%' as wildcards, a '*' appended when there
                    // is none and a leading '*' added in mode 2, so "ros" in mode 1 becomes
                    // startswith in OData and like ros% in Salesforce. Anything else is an exact
                    // match.
                    if (sqlpart.Length == 0)
                    {
                        // sqlwork flags text containing a space plus ':' or '.', which keeps it
                        // out of the whole-day range.
                        bool sqlwork = sql.IndexOf(" ") >= 0 && (sql.IndexOf(":") >= 0 || sql.IndexOf(".") >= 0);
                        IDVariant S1v = IDL.ParsePartialDate(w2, sql, 0);
                        IDVariant S2v = IDL.ParsePartialDate(w2, sql, 1);
                        
                        if ((mdp.DataType == 8 || mdp.DataType == 6) && S1v.Type != 0)
                        {
                            if (ServiceType == SERTYPE_SALESFORCE)
                                sqlpart = mdp.IOTCode + " >= ? and " + mdp.IOTCode + " < ?";
                            else if (ServiceType == SERTYPE_ODATA)
                                sqlpart = mdp.IOTCode + " ge ? and " + mdp.IOTCode + " lt ?";
                            Args[0] = S1v.stringValue();
                            Args[1] = S2v.stringValue();
                        }
                        else if (mdp.DataType == 8 && !sqlwork)
                        {
                            S1v = new IDVariant(sql, 3);
                            if (S1v.Type != 0)
                            {
                                if (ServiceType == SERTYPE_SALESFORCE)
                                    sqlpart = mdp.IOTCode + " >= ? and " + mdp.IOTCode + " <= ?";
                                else if (ServiceType == SERTYPE_ODATA)
                                    sqlpart = mdp.IOTCode + " ge ? and " + mdp.IOTCode + " lt ?";
                                Args[0] = sql;
                                Args[1] = sql + " 23:59:59";
                            }
                            else
                            {
                                if (ServiceType == SERTYPE_SALESFORCE)
                                    sqlpart = mdp.IOTCode + " = ?";
                                else if (ServiceType == SERTYPE_ODATA)
                                    sqlpart = mdp.IOTCode + " eq ?";
                                Args[0] = sql;
                            }
                        }

                        else if (UseDTPDD && com.obrivia.ids.Glb.ClassDT(mdp.DataType) == 3)
                        {
                            if (sql.IndexOf("*") == -1 && sql.IndexOf("%") == -1)
                                sql = (QBELikeMode == 2 ? "*" : "") + sql + "*";

                            sql = sql.Replace('*', '%');
                            
                            if (ServiceType == SERTYPE_SALESFORCE)
                                sqlpart = mdp.IOTCode + " like ?";
                            else if (ServiceType == SERTYPE_ODATA)
                            {
                                int chfirst = sql.IndexOf("%");
                                int chlast = sql.LastIndexOf("%");
                                if (chfirst == chlast && chfirst == 0)
                                {
                                    sqlpart = sqlpart + "endswith(tolower(" + mdp.IOTCode + "), tolower(?))";
                                    sql = sql.Substring(1);
                                }
                                else if (chfirst == chlast && chfirst == sql.Length - 1)
                                {
                                    sqlpart = sqlpart + "startswith(tolower(" + mdp.IOTCode + "), tolower(?))";
                                    sql = sql.Substring(0, sql.Length - 1);
                                }
                                else if (chfirst == 0 && chlast == sql.Length - 1)
                                {
                                    sqlpart = sqlpart + "indexof(tolower(" + mdp.IOTCode + "), tolower(?)) gt -1";
                                    sql = sql.Substring(1, sql.Length - 2);
                                }
                                else
                                    sqlpart = "tolower(" + mdp.IOTCode + ") eq tolower(?)";
                            }

                            Args[0] = sql;
                        }
                        else
                        {
                            if (ServiceType == SERTYPE_SALESFORCE)
                                sqlpart = mdp.IOTCode + " = ?";
                            else if (ServiceType == SERTYPE_ODATA)
                                sqlpart = mdp.IOTCode + " eq ?";
                            
                            Args[0] = sql;
                        }
                    }
                }
                
                // Each Args entry fills the next '?' after ToSOQL quoting for the property type,
                // so the range "10:20" on numeric code Qty becomes "Qty ge 10 and Qty lt 20".
                for (int j = 0; j < Args.Length; j++)
                {
                    int l = sqlpart.IndexOf("?");
                    if (l >= 0)
                    {
                        Args[j] = ToSOQL(new IDVariant(Args[j]), mdp);
                        sqlpart = sqlpart.Substring(0, l) + Args[j] + sqlpart.Substring(l + 1);
                    }
                }
                
                if (sqlpart.Length > 0)
                {
                    if (Filter.Length > 0)
                        Filter += " or ";
                    Filter += "(" + sqlpart + ")";
                }
            }
            
            lastsemicolon = semicolon;
        } while (semicolon >= 0);
        
        return Filter;
    }

    /// <summary>
    /// Converts a reply string into a variant for the property, and empty text gives a null
    /// variant. For OData properties with a Domain (except type 11) the Domain's pairs map the
    /// service value to the local one, and an unmatched value is returned as raw text without
    /// conversion. Otherwise type 10 is loaded as a blob from a data URL, date-class values go
    /// through DateTime.Parse after version fixes, and everything else stays text.
    /// </summary>
    public IDVariant StringToVariant(String v, DOMDProp mdp)
    {
        if (v.Length == 0)
            return new IDVariant();
        
        if (ServiceType == SERTYPE_ODATA && mdp.Domain != null && mdp.DataType != 11)
        {
            // Domain is read as alternating tokens, a service value then a local value, and the
            // comparison is exact and case-sensitive.
            StringTokenizer tok = new StringTokenizer();
            tok.setString(new IDVariant(mdp.Domain));
            while (tok.hasNext())
            {
                IDVariant sver = tok.next();
                IDVariant sstr = tok.next();
                
                if (v == sver.stringValue())
                    return sstr;
            }
        }
        else
        {
            if (mdp.DataType == 10)
            {
                // Bare Base64 gets a generic octet-stream data-URL prefix, so LoadBlob always
                // receives a data URL.
                if (!v.StartsWith("data:"))
                    v = "data:application/octet-stream;base64," + v;
                return new IDVariant(com.obrivia.ids.Glb.LoadBlob(MainFrm, v));
            }
            
            if (com.obrivia.ids.Glb.ClassDT(mdp.DataType) == 2)
            {
                if (ServiceType == SERTYPE_ODATA)
                {
                    // Up to version 2 (or unset), OData dates may arrive as "/Date(...)/" JSON
                    // dates. For version 3, time and date-time text gets 'Z' appended when
                    // missing, so DateTime.Parse reads it as UTC.
                    if (ODataVersion <= 2 && v.StartsWith("/Date("))
                        return new IDVariant(XMLDoc.DeserializeJsonDate(v));
                    else if (ODataVersion == 3)
                    {
                        if (mdp.DataType == 8 || mdp.DataType == 7)
                        {
                            if (!v.EndsWith("Z"))
                                v += "Z";
                        }
                    }
                }
                
                // DateTime.Parse uses the current culture and throws on unreadable text.
                return new IDVariant(DateTime.Parse(v));
            }
        }
        
        return new IDVariant(v);
   }

    /// <summary>
    /// Converts a variant into the text sent to the service, the inverse of StringToVariant. A
    /// Domain maps the local value back to the service value; otherwise the variant's Type decides.
    /// Null becomes the ~~IOTNULL~~ marker in JSON format, dates are written in UTC ISO form with
    /// milliseconds (date only for type 6), type-11 booleans become the ~~TRUE~~/~~FALSE~~ markers
    /// in JSON, and blobs their Base64 payload.
    /// </summary>
    public String VariantToString(IDVariant v, DOMDProp mdp)
    {
        if (ServiceType == SERTYPE_ODATA && mdp.Domain != null && mdp.DataType != 11)
        {
            StringTokenizer tok = new StringTokenizer();
            tok.setString(new IDVariant(mdp.Domain));
            while (tok.hasNext())
            {
                String sver = tok.next().stringValue();
                String sstr = tok.next().stringValue();
                
                if (v.stringValue() == sstr)
                    return sver;
            }
        }
        
        switch (v.Type)
        {
            case 0:
                if (ServiceFormat == 1)
                    return "~~IOTNULL~~";
                break;

            case 3:
                if (mdp.DataType == 6)
                {
                    DateTime date = v.dateValue();
			        return date.ToString("yyyy-MM-dd");
				}
				
				// ToUniversalTime returns a UTC value, so the K specifier writes "Z"; a time of
				// type 7 reads like "08:15:00.000Z".
				if (mdp != null && mdp.DataType == 7)
				{
					DateTime date = v.dateValue();
			        DateTime utc = date.ToUniversalTime();
					return utc.ToString("HH:mm:ss.fffK");
				}

			    DateTime date2 = v.dateValue();
                return date2.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffK");

            case 1:
                if (mdp.DataType == 11 && ServiceFormat == 1)
                {
                    if (v.intValue() != 0)
                        return "~~TRUE~~";
                    else
                        return "~~FALSE~~";
                }
                break;
                
            case 4:
                // Variant Type 4 values get a leading "0" for OData up to version 2; other
                // versions send the plain text.
                if (ServiceType == SERTYPE_ODATA && ODataVersion <= 2)
                    return "0" + v.stringValue();
                break;
                
            case 6:
                // SaveBlob yields a data URL, and the text after its first comma is the Base64
                // payload sent to the service.
                String blob = com.obrivia.ids.Glb.SaveBlob(MainFrm, v, new IDVariant(), new IDVariant(), true).stringValue();
                return blob.Substring(blob.IndexOf(",") + 1);
        }
        
        return v.stringValue();
    }
    
    /// <summary>
    /// Returns the trimmed value of the first header line that starts with Name and ':', ignoring
    /// case, or "" when there is none.
    /// </summary>
    private static String GetHeader(IDArray Headers, String Name)
    {
        for (int i = 0; i < Headers.Size(); ++i)
        {
            String header = Headers.get_Value(new IDVariant(i)).stringValue();
            if (header.StartsWith(Name + ":", StringComparison.InvariantCultureIgnoreCase))
                return header.Substring(Name.Length + 1).Trim();
        }
        return "";
    }
    
    /// <summary>
    /// Sends one request to ServiceEndpoint + Url and returns the parsed JSON reply, or null for
    /// other content types, whose raw text is stored as ID_RESPONSE in Args. After the call Args
    /// holds the response header lines under ID_HEADERS and the status under ID_RESPONSECODE. A
    /// status outside 200–399 or a JSON parse failure is reported through Error, and callers must
    /// test Error, since a JSON body can come back together with an error.
    /// </summary>
    private XMLDoc DoHttpRequest(String Action, String Url, IDMap Args, IDVariant Error)
    {
        IDVariant content = IDL.HttpRequest(MainFrm, new IDVariant(ServiceEndpoint + Url), Args);
        String ctype = "";
        if (Args.get_Object(new IDVariant("ID_HEADERS")) is IDArray)
            ctype = GetHeader((IDArray)Args.get_Object(new IDVariant("ID_HEADERS")), "content-type");
        int status = Args.get_Value(new IDVariant("ID_RESPONSECODE")).intValue();
        
        // At message level 4 or above the request URL, method, content type, length and at most
        // the first 1000 characters of the body are logged.
        if (MainFrm.getDTTObj().MsgLevel >= 4)
        {
            String len = "";
            if (Args.get_Object(new IDVariant("ID_HEADERS")) is IDArray)
                len = GetHeader((IDArray)Args.get_Object(new IDVariant("ID_HEADERS")), "content-length");
            
            MainFrm.getDTTObj().AddMsg(4, "", 100, "IOTConnector." + Action, "Service " + ServiceEndpoint + " http request: " + Url);
            MainFrm.getDTTObj().AddParameter("", "", "Method", Args.get_Value(new IDVariant("ID_TYPE")));
            MainFrm.getDTTObj().AddParameter("", "", "Response content-type", ctype);
            MainFrm.getDTTObj().AddParameter("", "", "Response content-length", len);
            MainFrm.getDTTObj().AddParameter("", "", "Response content", content.stringValue().Length > 1000 ? content.stringValue().Substring(0,1000) + " ..." : content.stringValue());
        }

        XMLDoc json = null;
        // Only application/json replies are parsed, and LoadFromString returning false counts as a
        // parse failure.
        if (ctype.StartsWith("application/json", StringComparison.InvariantCultureIgnoreCase))
        {
            try
            {
                json = new XMLDoc();
                if (!json.LoadFromString(content.stringValue(), 1))
                    throw new Exception("Unknown error");
            }
            catch (Exception e)
            {
                json = null;
                MainFrm.getDTTObj().AddException("", "IOTConnector.DoHttpRequest", "Exception while parsing the JSON response", e);
                Error.set(new IDVariant("Error while parsing JSON response: " + e));
            }
        }
        else
            Args.set_Value(new IDVariant("ID_RESPONSE"), content);
        
        // Error text: Salesforce takes the root's message attribute; OData takes the root's
        // message attribute or, failing that, the value attribute of a first child named message.
        // A text/plain body is used as it is, and anything else gives "Unknown error".
        if (status < 200 || status >= 400)
        {
            if (json != null)
            {
                XMLNode root = json.GetRootNode();
                switch (ServiceType)
                {
                    case SERTYPE_SALESFORCE:
                        Error.set(new IDVariant(root.GetAttribute("message")));
                        break;
                    
                    case SERTYPE_ODATA:
                        if (root.GetAttribute("message").Length > 0)
                            Error.set(new IDVariant(root.GetAttribute("message")));
                        else if (root.HasNextNode())
                        {
                            XMLNode childnode = root.GetNextNode();
                            if (childnode.Name().Equals("message"))
                                Error.set(new IDVariant(childnode.GetAttribute("value")));
                        }
                        break;
                }
            }
            else if (ctype.StartsWith("text/plain", StringComparison.InvariantCultureIgnoreCase))
                Error.set(content);
            else
                Error.set(new IDVariant("Unknown error"));
        }
        
        return json;
    }
    
    /// <summary>
    /// Joins the LinkedDoc names of the link-type properties; links named Customer and Items give
    /// "$expand=Customer,Items", and no links give "".
    /// </summary>
    private String GetODataExpand(IDDocument Doc)
    {
        String expand = "";
        
        DOMDObj MD = Doc.GetMD();
        
        for (int i = 1; i <= MD.GetNumProp(); i++)
        {
            DOMDProp p = MD.GetProp(i);
            if (p.ODataType.Equals("link") && p.LinkedDoc != null)
                expand += (expand.Length > 0 ? "," : "") + p.LinkedDoc.GetName();
        }
        
        if (expand.Length > 0)
            return "$expand=" + expand;
        
        return "";
    }
    
    private int LoadCollectionFromJSON(IDDocument Doc, IDCollection Coll, XMLNode Json, int ChildLevel)
    {
        return LoadCollectionFromJSON(Doc, Coll, Json, ChildLevel, -1);
    }
    
    /// <summary>
    /// Adds one document per record node of Json to Coll and returns the service's total, or -1
    /// when it is unknown. Offset -1 appends and computes the total; any other Offset returns -1,
    /// and a positive one stores the records at positions Offset+1 onward for GetMissingDoc. For
    /// Salesforce a reply whose done attribute is not "-1" loads nothing and returns -1.
    /// </summary>
    private int LoadCollectionFromJSON(IDDocument Doc, IDCollection Coll, XMLNode Json, int ChildLevel, int Offset)
    {
        if (ServiceType == SERTYPE_SALESFORCE)
        {
            if (!Json.GetAttribute("done").Equals("-1"))
                return -1;
        }
        
        int c = 0;

        // c counts every child node, including those skipped for their name; once it passes
        // MaxRows the collection is flagged HasMoreElements and reading stops.
        while (Json.HasNextNode())
        {
            ++c;

            if (Coll.MaxRows > 0 && c > Coll.MaxRows)
            {
                Coll.HasMoreElements = true;
                break;
            }

            XMLNode childnode = Json.GetNextNode();

            // Only record nodes are loaded: records for Salesforce, results for OData up to
            // version 2, and value from version 3 on.
            if (ServiceType == SERTYPE_SALESFORCE)
            {
                if (!childnode.Name().Equals("records"))
                    continue;
            }
            else if (ServiceType == SERTYPE_ODATA)
            {
                if (ODataVersion <= 2)
                {
                    if (!childnode.Name().Equals("results"))
                        continue;
                }
                else if (!childnode.Name().Equals("value"))
                    continue;
            }
            
            IDDocument d = null;
            // OData records may belong to a derived type. The type name comes from
            // __metadata.type, odata.type or @odata.type by version, is cut to the part after the
            // last dot, and is resolved by CreateIOTDocument; an unknown or missing type falls
            // back to Doc's own class.
            if (ServiceType == SERTYPE_ODATA)
            {
                String type = "";
                
                if (ODataVersion <= 2)
                {
                    while (childnode.HasNextNode())
                    {
                        XMLNode env = childnode.GetNextNode();
                        if (env.Name().Equals("__metadata"))
                        {
                            type = env.GetAttribute("type");
                            break;
                        }
                    }
                    // The metadata scan walks the node's children with GetNextNode, so Reset is
                    // called before the node is loaded.
                    childnode.Reset();
                }

                if (ODataVersion == 3 && childnode.GetAttribute("odata.type").Length > 0)
                    type = childnode.GetAttribute("odata.type");

                if (ODataVersion == 4 && childnode.GetAttribute("@odata.type").Length > 0)
                    type = childnode.GetAttribute("@odata.type");
                
                if (type.IndexOf(".") > 0)
                    type = type.Substring(type.LastIndexOf(".") + 1);
                
                if (type.Length > 0)
                    d = CreateIOTDocument(Doc.GetServiceConnector(), (IWebEntryPoint)Doc.GetMainFrm(), type);
            }
            
            if (d == null)
                d = Doc.CreateDocument(Doc.TypeName());

            if (Offset > 0)
                Coll.SetDirect(Offset + c, d);
            else
                Coll.Add(d);

            // Each record is loaded from its node and made the unchanged baseline; it then gets
            // its children one level shallower, is marked loaded and changed, and has its events
            // started.
            childnode.SetAttribute("JSON_IGNORENAME", "1");
            MDOInit.LoadXMLNode(d, childnode.GetNode(), true);
            d.SetOriginal();
            d.LoadChildrenFromDB(ChildLevel - 1);
            d.set_Loaded(true);
            d.MarkAsChanged();
            d.StartEvents();
        }
        Coll.set_Loaded(true);
        
        // When the reply has no count and no next link either, OData treats the collection as
        // complete and uses the loaded count as the total. With a next link the total stays -1,
        // and the caller asks /$count.
        if (Offset == -1)
        {
            int totalrecord = GetCountFromResult(Json);
            String next = "";

            if (ServiceType == SERTYPE_ODATA)
            {
                if (ODataVersion <= 2 && Json.GetAttribute("__next").Length > 0)
                    next = Json.GetAttribute("__next");
                else if (ODataVersion == 3 && Json.GetAttribute("odata.nextLink").Length > 0)
                    next = Json.GetAttribute("odata.nextLink");
                else if (ODataVersion == 4 && Json.GetAttribute("@odata.nextLink").Length > 0)
                    next = Json.GetAttribute("@odata.nextLink");

                if (totalrecord == -1 && next.Length == 0)
                    totalrecord = Coll.Count();
            }
            
            return totalrecord;
        }
        
        return -1;
    }
    
    /// <summary>
    /// Loads the OData page that holds position Pos of a lazily sized collection, using the request
    /// recorded in ODataLoadInfo. The page start is Pos rounded down to a multiple of pageSize:
    /// with pageSize 100 and Pos 257, $skip=200 replaces the count option and the records fill
    /// positions 201 to 300. Service errors are logged and exceptions ignored, and in both cases
    /// the collection keeps its empty slots.
    /// </summary>
    public void GetMissingDoc(IDDocument Doc, IDCollection Coll, int Pos)
    {
        if (ServiceType != SERTYPE_ODATA)
            return;

        try
        {
            String url = Coll.ODataLoadInfo.get_Value(new IDVariant("url")).stringValue();
            String action = Coll.ODataLoadInfo.get_Value(new IDVariant("action")).stringValue();
            int pageSize = Coll.ODataLoadInfo.get_Value(new IDVariant("pageSize")).intValue();
            int childLevel = Coll.ODataLoadInfo.get_Value(new IDVariant("childLevel")).intValue();
            IDMap args = (IDMap)Coll.ODataLoadInfo.get_Object(new IDVariant("args"));
            IDArray headers = (IDArray)args.get_Object(new IDVariant("ID_HEADERS"));
            
            int skip = Pos - Pos % pageSize;
            
            if (ODataVersion == 4)
                url = url.Replace("$count=true", "$skip=" + skip);
            else
                url = url.Replace("$inlinecount=allpages", "$skip=" + skip);
            
            IDVariant error = new IDVariant();
            XMLDoc json = DoHttpRequest(action, url, args, error);
            if (error.stringValue().Length > 0)
            {
                MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector." + action, Doc.TypeName() + ": error while loading collection from " + skip + " to " + (skip + pageSize) + ": " + error);
                return;
            }

            LoadCollectionFromJSON(Doc, Coll, json.GetRootNode(), childLevel, skip);
            // The request header array is put back into the stored map, since the call replaced
            // ID_HEADERS with the response headers.
            args.set_Object(new IDVariant("ID_HEADERS"), headers);
        }
        catch (Exception)
        {
        }
    }
    
    private int GetCountFromResult(XMLNode Json)
    {
        int totalrecord = -1;
        
        if (ServiceType == SERTYPE_SALESFORCE)
        {
            if (Json.GetAttribute("done").Equals("-1") && Json.GetAttribute("totalSize").Length > 0)
                totalrecord = int.Parse(Json.GetAttribute("totalSize"));
        }
        else if (ServiceType == SERTYPE_ODATA)
        {
            if (ODataVersion <= 2 && Json.GetAttribute("__count").Length > 0)
                totalrecord = int.Parse(Json.GetAttribute("__count"));
            else if (ODataVersion == 3 && Json.GetAttribute("odata.count").Length > 0)
                totalrecord = int.Parse(Json.GetAttribute("odata.count"));
            else if (ODataVersion == 4 && Json.GetAttribute("@odata.count").Length > 0)
                totalrecord = int.Parse(Json.GetAttribute("@odata.count"));
        }
        
        return totalrecord;
    }
    
    /// <summary>
    /// Asks the service for the plain total: "/Orders?$count=true&amp;$top=10" becomes
    /// "/Orders/$count?&amp;$top=10", and Accept is replaced by text/plain or JSON. The total is
    /// read from ID_RESPONSE, which DoHttpRequest fills only for non-JSON replies; on error -1 is
    /// returned and Error stays set for the caller.
    /// </summary>
    private int GetCollectionCount(String Action, String Url, IDArray Headers, IDMap Args, IDVariant Error)
    {
        String url = Url;
        if (ODataVersion == 4)
            url = url.Replace("?$count=true", "/$count?");
        else
            url = url.Replace("?$inlinecount=allpages", "/$count?");

        // Remove a previous Accept header
        for (int i = 0; i < Headers.Size(); ++i)
            if (Headers.get_Value(new IDVariant(i)).stringValue().StartsWith("Accept: "))
                Headers.Remove(new IDVariant(i));
        
        Headers.add_Value(new IDVariant("Accept: text/plain, application/json"));
        Args.set_Object(new IDVariant("ID_HEADERS"), Headers);

        DoHttpRequest("LoadCollectionBE", url, Args, Error);
        if (Error.stringValue().Length == 0)
            return Args.get_Value(new IDVariant("ID_RESPONSE")).intValue();
        else
            return -1;
    }
    
    /// <summary>
    /// Classes without an IOTCode are not registered, and a later class with the same endpoint and
    /// code replaces the earlier entry.
    /// </summary>
    private static void SetDocMDMap(DOMDObj MD)
    {
        if (MD.IOTCode.Length == 0)
            return;
        
        lock (DocMDMap)
            DocMDMap.set_Value(new IDVariant(MD.ServiceEndpoint + "|" + MD.IOTCode), new IDVariant(MD.ObjTag));
    }
    
    /// <summary>
    /// Finds and creates the document class whose IOTCode matches: first through DocMDMap, then by
    /// scanning every class of w's library and registering each scanned class on the way, and
    /// finally by recursing into w's component entry points. The scan compares IOTCode only, not
    /// the endpoint. It returns null when nothing matches, and the lock is re-entrant, so the
    /// recursion is allowed.
    /// </summary>
    private static IDDocument CreateIOTDocument(IOTConnector Conn, IWebEntryPoint w, String IOTCode)
    {
        lock (DocMDMap)
        {
            String ObjTag = DocMDMap.get_Value(new IDVariant(Conn.ServiceEndpoint + "|" + IOTCode)).stringValue();
            if (ObjTag.Length > 0)
                return w.CreateDocument(ObjTag);

            IDArray classes = w.GetLibraryObjList("", true);

            for (int i = 0; i < classes.Size(); ++i)
            {
                IDDocument d = w.CreateDocument(classes.get_Value(new IDVariant(i)).stringValue());
                
                SetDocMDMap(d.GetMD());
                
                if (d.GetMD().IOTCode.Equals(IOTCode))
                    return d;
            }
            
            ArrayList CompList = null;
            if (w is com.obrivia.ids.WebEntryPoint)
                CompList = ((com.obrivia.ids.WebEntryPoint)w).CompList;
            else if (w is com.obrivia.ws.WebEntryPoint)
                CompList = ((com.obrivia.ws.WebEntryPoint)w).CompList;
            
            // Reaching the component list requires w to be an ids or a ws WebEntryPoint; otherwise
            // CompList stays null.
            for (int i = 0; i < CompList.Count; i++)
            {
                IDDocument d = CreateIOTDocument(Conn, (IWebEntryPoint)CompList[i], IOTCode);
                if (d != null)
                    return d;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Form with the key included.
    /// </summary>
    public String GetResourcePath(IDDocument Doc)
    {
        return GetResourcePath(Doc, true);
    }
    
    /// <summary>
    /// Builds Doc's path relative to ServiceEndpoint. OData writes keys as Code=literal pairs, e.g.
    /// "Items(OrderId=7,Line=2)", reduced to the bare literal for a single key, "Orders(7)".
    /// Salesforce gives "sobjects/Code/&lt;values&gt;" and other types "Code/&lt;values&gt;", with
    /// keys joined by '/'. With WithPK false only the part without the key remains, as used for
    /// inserts.
    /// </summary>
    public String GetResourcePath(IDDocument Doc, bool WithPK)
    {
        DOMDObj MD = Doc.GetMD();
        
        String pkval = "";
        if (WithPK)
        {
            for (int i = 1; i <= MD.GetNumProp(); ++i)
            {
                DOMDProp p = MD.GetProp(i);
                if (p.PK)
                {
                    IDVariant v = Doc.GetPropByIndex(i);

                    if (ServiceType == SERTYPE_ODATA)
                        pkval += (pkval.Length > 0 ? "," : "") + p.IOTCode + "=" + ToSOQL(v, p);
                    else
                        pkval += (pkval.Length > 0 ? "/" : "") + v;
                }
            }
            
            if (ServiceType == SERTYPE_ODATA && pkval.IndexOf(",") == -1)
                pkval = pkval.Substring(pkval.IndexOf("=") + 1);
        }
        
        switch (ServiceType)
        {
            case SERTYPE_SALESFORCE:
                return "sobjects/" + MD.IOTCode + (WithPK ? "/" + pkval : "");
            
            case SERTYPE_ODATA:
                return MD.ODataEntitySet + (WithPK ? "(" + pkval + ")" : "");
            
            default:
                return MD.IOTCode + (WithPK ? "/" + pkval : "");
        }
    }
    
    /// <summary>
    /// Static entry for a remote action: the first dot of a dotted ClassName is turned into '$' to
    /// form the DNA name, the document is created from it, and its own connector runs the action.
    /// </summary>
    public static Object CallAction(String ClassName, String Action, IDArray Params, IWebEntryPoint MainFrm)
    {
        String cn = ClassName;
        if (ClassName.IndexOf(".") != -1)
            cn = ClassName.Substring(0, ClassName.IndexOf(".")) + "$" + ClassName.Substring(ClassName.IndexOf(".") + 1);

        IDDocument d = IDDocument.GetFromDNA(new IDVariant(cn), false, 0, MainFrm, MainFrm.getIMDB(), true);
        return d.GetServiceConnector().CallAction(d, Action, Params);
    }
    
    /// <summary>
    /// Runs a remote method described in MD.IOTMethods and returns 0, a variant, a document or a
    /// collection. Each descriptor reads "VERB[f] [ret] name(type arg,...)": an 'f' suffix puts the
    /// arguments inside the URL as name(a=x,b=y), and a '-' before the name makes the call static,
    /// without an instance path. A return of one or two characters is a DataType number, a longer
    /// one a class IOTCode, and a '+' before it means a collection. It throws when no descriptor
    /// matches Action.
    /// </summary>
    public Object CallAction(IDDocument Doc, String Action, IDArray Params)
    {
        DOMDObj MD = Doc.GetMD();

        String[] methods = MD.IOTMethods.Split(';');
        
        String met = "";
        for (int i = 0; i < methods.Length; i++)
        {
            // A descriptor's name is the last space-separated word before '(', with any leading
            // '-' removed, and names are compared exactly.
            String aname = methods[i].Substring(0, methods[i].IndexOf("("));
            aname = aname.Substring(aname.LastIndexOf(" ") + 1);
            if (aname.StartsWith("-"))
                aname = aname.Substring(1);
            
            if (aname.Equals(Action))
            {
                met = methods[i];
                break;
            }
        }
        if (met.Length == 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.CallAction", "Missing metadata of method " + Action + " of class " + Doc.TypeName());
            throw new Exception("Missing metadata of method " + Action + " of class " + Doc.TypeName());
        }

        bool staticaction = met.IndexOf("-") != -1;

        bool meteach = false;
        bool methtriv = false;
        IDDocument rdoc = null;
        
        // For "POST +Orders Recent(8 since)" the verb is POST and the result a collection of class
        // code Orders, and an instance call goes to "/Customers(5)/Recent" with body {"since":
        // ...}; OData version 4 puts "Namespace." before the name.
        String[] tkrit = met.Substring(0, met.IndexOf("(")).Split(' ');
        String HTTPMet = tkrit[0];
        if (HTTPMet.EndsWith("f"))
        {
            HTTPMet = HTTPMet.Substring(0, HTTPMet.Length - 1);
            meteach = true;
        }
        String retc = tkrit.Length == 3 ? tkrit[1] : "";
        if (retc.StartsWith("+"))
        {
            methtriv = true;
            retc = retc.Substring(1);
        }
        // A return code longer than two characters is resolved to a class now, so $expand and the
        // result document can use it.
        if (retc.Length > 2)
            rdoc = CreateIOTDocument(this, (IWebEntryPoint)Doc.GetMainFrm(), retc);
        
        System.Text.StringBuilder url = new System.Text.StringBuilder("/");
        if (!staticaction)
        {
            url.Append(GetResourcePath(Doc, !staticaction) + "/");
            if (ServiceType == SERTYPE_ODATA && ODataVersion == 4)
                url.Append(MD.ODataNamespace).Append(".");
        }
        url.Append(Action);
        if (meteach)
            url.Append("(");
        
        String sep = "?";
        // For 'f' methods the query options go into a separate builder appended after the closing
        // parenthesis; otherwise they go straight onto url.
        System.Text.StringBuilder qurl = meteach ? new System.Text.StringBuilder() : url;
        if (ServiceType == SERTYPE_ODATA)
        {
            if (methtriv)
            {
                if (ODataVersion == 4)
                    qurl.Append(sep + "$count=true");
                else
                    qurl.Append(sep + "$inlinecount=allpages");
                
                sep = "&";
            }
            
            if (retc.Length > 2)
            {
                String expand = GetODataExpand(rdoc);
                if (expand.Length > 0)
                    qurl.Append(sep + expand);
                sep = "&";
            }
        }
        
        XMLDoc json = new XMLDoc();
        json.FromJSON = true;
        XMLNode root = json.AddNewElement("Root_JSON");

        // Arguments are "DataType name" pairs matched by position with Params. Variants go into
        // the URL through ToSOQL for 'f' methods, GET and DELETE, and into the JSON body through
        // VariantToString for other verbs; a null becomes the null marker, and a document is
        // serialized into the body root.
        String metargs = met.Substring(met.IndexOf("(") + 1);
        metargs = metargs.Substring(0, metargs.Length - 1);
        if (metargs.Length > 0)
        {
            String[] args = metargs.Split(',');
            for (int i = 0; i < args.Length; i++)
            {
                String asort = args[i].Substring(0, args[i].IndexOf(" "));
                String aname = args[i].Substring(args[i].IndexOf(" ") + 1);
                
                Object arg = Params.get_Object(new IDVariant(i));
                if (arg is IDVariant)
                {
                    DOMDProp p = new DOMDProp();
                    p.DataType = int.Parse(asort);
                    
                    if (meteach)
                        url.Append((i == 0 ? "" : ",") + aname + "=" + ToSOQL((IDVariant)arg, p));
                    else if (HTTPMet.Equals("GET") || HTTPMet.Equals("DELETE"))
                        url.Append(sep + aname + "=" + ToSOQL((IDVariant)arg, p));
                    else
                        root.SetAttribute(aname, VariantToString((IDVariant)arg, p));
                }
                else if (arg == null)
                {
                    root.SetAttribute(aname, "~~IOTNULL~~");
                }
                else if (arg is IDDocument)
                {
                    MDOInit.SaveToXML((IDDocument)arg, false, "", 999, (json.GetDocument()), (System.Xml.XmlElement)root.GetNode(), false, 1);
                }
            }
        }

        if (meteach)
            url.Append(")").Append(qurl);

        IDMap parameters = new IDMap();
        parameters.set_Value(new IDVariant("ID_TYPE"), new IDVariant(HTTPMet));
        parameters.set_Value(new IDVariant("ID_NOERROR"), new IDVariant("-1"));
        // Only body-carrying calls get the JSON body; GET, DELETE and 'f' methods send their
        // arguments in the URL.
        if (!meteach && !HTTPMet.Equals("GET") && !HTTPMet.Equals("DELETE"))
        {
            parameters.set_Value(new IDVariant("ID_BODYTYPE"), new IDVariant("application/json"));
            parameters.set_Value(new IDVariant("ID_BODY"), new IDVariant(json.SaveToString(1)));
        }
        
        IDArray headers = new IDArray();
        headers.add_Value(new IDVariant("Accept: application/json"));
        parameters.set_Object(new IDVariant("ID_HEADERS"), headers);

        if (!AddAuthorizationHeader(headers))
            return 0;

        IDVariant vurl = new IDVariant(url.ToString());
        IDVariant error = new IDVariant();
        XMLDoc ret = DoHttpRequest("CallAction", vurl.stringValue(), parameters, error);
        if (error.stringValue().Length > 0)
        {
            MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.CallAction", Doc.TypeName() + ": error while calling action: " + error);
            throw new Exception(error.stringValue());
        }
        
        // No return type gives 0. A primitive is read from OData's value attribute, while other
        // service types read nothing and get a null variant.
        if (retc.Length == 0)
            return 0;
        
        root = ret.GetRootNode();
        if (retc.Length <= 2)
        {
            // Primitive return type
            String str = "";
            if (ServiceType == SERTYPE_ODATA)
                str = root.GetAttribute("value");
            
            DOMDProp mdp = new DOMDProp();
            mdp.DataType = int.Parse(retc);
            return StringToVariant(str, mdp);
        }
        else if (methtriv)
        {
            // Document collection
            IDCollection Coll = new IDCollection();
            int count = LoadCollectionFromJSON(rdoc, Coll, root, 0);
            if (count == -1)
            {
                count = GetCollectionCount("CallAction", vurl.stringValue(), headers, parameters, error);
                if (error.stringValue().Length > 0)
                {
                    MainFrm.getDTTObj().AddMsg(1, "", 201, "IOTConnector.CallAction", rdoc.TypeName() + ": error while get collection count: " + error);
                    throw new Exception(error.stringValue());
                }
            }
            
            // Paging is set up as in LoadCollectionBE, with CallAction recorded as the action.
            int maxcount = Coll.MaxRows == 0 ? count : Math.Min(Coll.MaxRows, count);
            if (ServiceType == SERTYPE_ODATA)
            {
                if (maxcount > Coll.Count())
                {
                    parameters.set_Object(new IDVariant("ID_HEADERS"), headers);
                    Coll.ODataLoadInfo = new IDMap();
                    Coll.ODataLoadInfo.set_Value(new IDVariant("url"), new IDVariant(vurl));
                    Coll.ODataLoadInfo.set_Value(new IDVariant("action"), new IDVariant("CallAction"));
                    Coll.ODataLoadInfo.set_Value(new IDVariant("pageSize"), new IDVariant(Coll.Count()));
                    Coll.ODataLoadInfo.set_Value(new IDVariant("childLevel"), new IDVariant(0));
                    Coll.ODataLoadInfo.set_Object(new IDVariant("args"), parameters);
                    
                    Coll.SetSize(maxcount, rdoc);
                }
            }
            
            return Coll;
        }
        else
        {
            // Single document
            root.SetAttribute("JSON_IGNORENAME", "1");
            // A single result is loaded straight from the reply root into the return-class
            // document.
            MDOInit.LoadXMLNode(rdoc, root.GetNode(), true);
            return rdoc;
        }
    }
    
    /// <summary>
    /// Adds the Authorization header: Bearer with the current token when OAuth is required,
    /// refreshing the token if needed, otherwise Basic with Base64 of "Username:Password" when a
    /// user name is set. It returns false only when OAuth is required and no token is available;
    /// callers then stop without a request, and nothing here starts the interactive login.
    /// </summary>
    private bool AddAuthorizationHeader(IDArray headers)
    {
        if (AuthenticationRequired())
        {
            if (!IsAuthenticated())
                return false;
            headers.add_Value(new IDVariant("Authorization: Bearer " + AccessToken));
        }
        else if (Username.Length > 0)
        {
            headers.add_Value(new IDVariant("Authorization: Basic " + IDL.Base64Encode(Username + ":" + Password)));
        }
        
        return true;
    }

    /// <summary>
    /// OAuth hooks, empty here: the Before hooks may edit Parameters, and setting Skip to true
    /// stops that step; AfterOAuthRequestToken receives the raw reply, the status and the response
    /// headers.
    /// </summary>
    public virtual void BeforeOAuthRequestCode(IDMap Parameters, IDVariant Skip) {}
    public virtual void AfterOAuthRequestCode(IDMap Parameters, IDVariant Skip) {}
    public virtual void BeforeOAuthRequestToken(IDMap Parameters, IDVariant Skip) {}
    public virtual void AfterOAuthRequestToken(IDVariant Content, IDVariant Status, IDMap Headers) {}
    
    /// <summary>
    /// Data hooks, empty here, called just before a request: they may rewrite UrlPath and
    /// Parameters, and Skip set to true bypasses the request. BeforeSave also has Cancel to fail
    /// the save, OnGetValueSource must fill RS itself when it skips, and OnGetLKE sees the try
    /// number and may end the search with Cancel.
    /// </summary>
    public virtual void BeforeLoad(IDDocument Doc, IDVariant Skip, IDVariant UrlPath, IDMap Parameter) {}
    public virtual void BeforeLoadCollection(IDDocument Doc, IDDocument Parent, IDCollection Coll, IDVariant Skip, IDVariant UrlPath, IDMap Parameters) {}
    public virtual void BeforeSave(IDDocument Doc, IDVariant Skip, IDVariant Cancel, IDVariant Phase, IDVariant UrlPath, IDMap Parameters, IDVariant Link) {}
    public virtual void OnGetValueSource(IDDocument Doc, IDCachedRowSet RS, IDVariant bSkip, IDVariant UrlPath, IDMap Parameters) {}
    public virtual void OnGetLKE(IDDocument Doc, IDCachedRowSet RS, IDVariant Ntry, IDVariant Nullv, IDVariant Skip, IDVariant Cancel, IDDocument CallerDoc, IDVariant UrlPath, IDMap Parameters) {}
}
