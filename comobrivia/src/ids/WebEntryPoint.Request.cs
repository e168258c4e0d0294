namespace com.obrivia.ids
{
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Collections;
using System.Threading;
using System.Reflection;
using com.obrivia.doc;
using System.Text.RegularExpressions;

/// <summary>
/// The main class of Interface Web.
/// Used to subclass the main web form of the program.
/// </summary>
public partial class WebEntryPoint : IWebEntryPoint
{
	// Creates an new FORM object and places it into the collection
	/// <summary>
	/// Creates a new WebForm from his class name.
	/// </summary>
	/// <param name="LibName">Library to load the class from.</param>
	/// <param name="ClsName">Name of a subclass of WebForm.</param>
	public object CreateObjFromLibrary(
		String LibName,
		String ClsName
		)
	{
		// The same loader serves both branches. With an empty LibName it still creates the form,
		// using this component's CompNameSpace.
		Assembly loader = GetLoader(
			LibName
			);
		WebEntryPoint cmp = null;
		if (!LibName.Equals(""))
		{
			Type cmpType = null;
			// Cerco il tipo specifico contenuto nella dll
			Type fType = typeof(WebEntryPoint);
			// Only the first type in the library that derives from WebEntryPoint is used as the
			// component class.
			foreach (Type itype in loader.GetTypes())
				if (itype.IsSubclassOf(fType))
				{
					cmpType = itype;
					break;
				}
			// Cerco nella lista dei component se c'e' gia la classe di interesse
			// Se si la uso altrimenti la creo ex-novo
			foreach (WebEntryPoint comp in CompList)
				if (cmpType.IsInstanceOfType(comp))
				{
					cmp = comp;
					break;
				}
			// Namespace is the full type name up to the last dot, e.g. "A.B.MainCmp" gives "A.B".
			// It later prefixes ClsName when the form is created.
			string NameSpace = cmpType.FullName.Substring(
				0,
				cmpType.FullName.LastIndexOf('.')
				);
			// Se non è riuscito si prova a vedere anche se esiste un'istanza condivisa per questa dll
			if (cmp == null)
			{
				// A component already registered under the same namespace is reused only when it
				// declares SharedInstance; otherwise a private instance is created.
				cmp = GetApplication().GetCompFromNameSpace(NameSpace);
				if (cmp != null)
					if (!cmp.SharedInstance)
						cmp = null;
			}
			// Se ancora non l'ho trovata ne creo una nuova
			if (cmp == null)
			{
				// Attende se un altra istanza sta facendo il suo Init
				if (cmpInited == 1)
				{
					// cmpInited is 1 while some instance is inside the locked creation block below
					// and 2 once it is done. Poll every 50 ms, and after 5 seconds force it to 2
					// so a stalled init cannot hold later requests forever.
					DateTime t3 = DateTime.Now;
					while (cmpInited != 2)
					{
						Thread.Sleep(50);
						TimeSpan t6 = DateTime.Now - t3;
						if (t6.TotalSeconds > 5) // Timeout 5 secondi
							cmpInited = 2;
					}
				}
				// Locking on the type serializes component creation across every WebEntryPoint
				// instance, not just this one.
				lock(typeof(WebEntryPoint))
				{
					cmpInited = 1;
					cmp = (WebEntryPoint)loader.CreateInstance(
						cmpType.FullName,
						false,
						BindingFlags.CreateInstance,
						null,
						new Object[1],
						null,
						null
						);
					// Non posso creare component nelle applicazioni in modalità demo
					if (cmp.ParamsObj().DemoMode == 1)
					{
						// Demo libraries return null here, before the component gets a namespace,
						// is attached or is given an owner.
						DTTObj.AddMsg(1, "", 200, "MainFrm.CreateObjFromLibrary", "You can't create objects from a DEMO library");
						return null;
					}
					cmp.CompNameSpace = NameSpace;
					cmp.AttachCompTo(this);
					// Forzo il reset di stato delle componenti visuali che verranno usate in questo giro
					// (in questo modo NON perdo le variabili, se il component e' ATTIVO)
					cmp.FlagAllUIAsNew();
					cmp.SetOwner(this);
					cmpInited = 2;
				}
				// Timers, BeginCompRequest and InitApp run outside the lock and only for a newly
				// created component. InitApp is looked up by name and invoked with no arguments,
				// so it must be a public parameterless method.
				cmp.TimerObj.ActivateTimers(0, true);
				// La componente (deve essere) attiva (nel caso si tratti di una nuova
				// creazione...)
				BeginCompRequest();
				MethodInfo mInfo = cmpType.GetMethod("InitApp");
				mInfo.Invoke(cmp, null);
			}
		}
		else
		{
			// With an empty LibName the new form belongs to this component.
			cmp = this;
		}
		// Creo la nuova form dentro alla component
		Object obj = loader.CreateInstance(
			(
			cmp.CompNameSpace != null
			? cmp.CompNameSpace + "."
			: ""
			) + ClsName
			);
		//
		if (obj is WebForm)
			((WebForm)obj).MainFrm = cmp;
		else if (obj is IDDocument)
			((IDDocument)obj).SetMainFrm(cmp, cmp.IMDB);
		//
		return obj;
	}

	// Create a list of objects implementing 'WebForm' and belonging to an Interface
	// Multimedia Library Object
	/// <summary>
	/// Creates an IDArray of WebForm naming from a library.
	/// </summary>
	/// <param name="LibName">Lib name with all WebForm subclasses.</param>
	/// <param name="flDocs">If true the array will contain all 
	/// Interface Document subclasses.</param>
	public IDArray GetLibraryObjList(
		String LibName,
		bool flDocs
		)
	{
		Assembly loader = GetLoader(
				LibName
				);
		IDArray open = new IDArray();
		// flDocs picks the base type. Only public subclasses are listed, by simple name, and
		// "MyWebForm" is always left out.
		Type sVal = flDocs ? typeof(IDDocument) : typeof(WebForm);
		foreach (Type itype in loader.GetTypes())
			if (!itype.IsNotPublic)
				if (itype.IsSubclassOf(sVal))
					if (!itype.Name.Equals("MyWebForm"))
						open.add_Value(new IDVariant(itype.Name));
		//
		return open;
	}

	// Flags as 'new' all the visual components in order that they should be
	// rendered to screen again (because a new object was created).
	/// <summary>
	/// Forces re-render of all interface objects.
	/// </summary>
	public void FlagAllUIAsNew()
	{
		// Null slots are skipped. Flagging every command set, line, timer and indicator makes each
		// one render again.
		int minx, maxx;
		//
		// Toolbar
		minx = 0;
		maxx = CmdObj.CmdSets.Length;
		for (int i = minx; i < maxx; i++)
			if (CmdObj.CmdSets[i] != null)
				CmdObj.CmdSets[i].RD3NewObj = true;
		//
		// Linebar
		minx = 0;
		maxx = CmdObj.CmdLin.Length;
		for (int i = minx; i < maxx; i++)
			if (CmdObj.CmdLin[i] != null)
				CmdObj.CmdLin[i].RD3NewObj = true;
		//
		// Timers
		minx = 0;
		maxx = TimerObj.Timers.Length;
		for (int i = minx; i < maxx; i++)
			if (TimerObj.Timers[i] != null)
				TimerObj.Timers[i].RD3NewObj = true;
		//
		// Indicators
		minx = 0;
		maxx = IndObj.Indicators.Length;
		for (int i = minx; i < maxx; i++)
			if (IndObj.Indicators[i] != null)
				IndObj.Indicators[i].RD3NewObj = true;
	}

	/// <summary>
	/// Appends to logs\&lt;name&gt;.log under RealPath. If the file was last written on an earlier
	/// day, it is first renamed to &lt;name&gt;_ddMMyyyy.log using that last-write date. Rename
	/// failures are ignored and the old file keeps growing.
	/// </summary>
	public System.IO.TextWriter CreateLogFile(
		string LogFileName
		)
	{
		string fname = Path.Combine(RealPath, "logs", LogFileName + ".log");
		try
		{
			FileInfo info = new FileInfo(fname);
			if (info.Exists)
			{
				DateTime dt = info.LastWriteTime;
				if (dt.Date != DateTime.Now.Date)
					File.Move(
						fname,
						Path.Combine(RealPath, "logs", LogFileName + "_" + info.LastWriteTime.Date.ToString("ddMMyyyy") + ".log")
						);
			}
		}
		catch (Exception) { }
		try
		{
			// The synchronized wrapper lets threads share the writer. Each open writes a separator
			// and a timestamp and flushes at once.
			System.IO.TextWriter tw = System.IO.TextWriter.Synchronized(
				new StreamWriter(fname, true)
				);
			tw.WriteLine("------------------------------------------------------------------------");
			tw.WriteLine(DateTime.Now.ToLongDateString() + " - " + DateTime.Now.ToLongTimeString());
			tw.Flush();
			return tw;
		}
		catch (Exception) { }
		// Null is returned when the file cannot be opened.
		return null;
	}

	/// <summary>
	/// The destructor of the class.
	/// </summary>
	~WebEntryPoint()
	{
	}

	/// <summary>
	/// The termination function for the component.
	/// </summary>
	public virtual void _WebEntryPoint()
	{
		// Cancella i timer
		TimerObj.ActivateTimers(0, false);
		//
		// Termino tutte le sessioni che sono
		// rimaste aperte come se si fosse premuto il
		// pulsante UNLOAD
		DTTObj.SetRequestName("End Request", "End Request", 50);
		DTTObj.AddTestItem("", 87, "Main terminate", "");
		// Copio la lista dei forms prima di chiuderli,
		// (perche' il numero di forms nello stack potrebbe cambiare
		//  mentre sto rimuovendo o spostando forms)
		ArrayList ListForm = new ArrayList(StackForm);
		IEnumerator fEnum = ListForm.GetEnumerator();
		while (fEnum.MoveNext())
		{
			// Provvedo alla destroy del contenuto
			WebForm frm = (WebForm)fEnum.Current;
			// Each stacked form is unloaded before its lock is released.
			UnloadForm(frm.FormIdx, false);
			frm.ReleaseLock();
		}
		// Copio la docked prima di chiuderla,
		// (perche' il puntatore potrebbe cambiare
		//  mentre sto svuotando il suo stack)
		if (DockedForm() != null)
		{
			// DockedForm() is read again on each call. Here the lock is released before the
			// unload.
			DockedForm().ReleaseLock();
			UnloadForm(DockedForm().FormIdx, false);
		}
		// Rilascio tutti i lock ai documenti ancora acquisiti
		MDOInit.ReleasePendingLocks(
			this
			);
		//
		// Delete temporary files
		for (int i = 0; i < TempFiles.Count; i++)
            try
            {
                // Each temp file is tried on its own, so one failing delete does not stop the
                // rest.
                string tempFile = (string)TempFiles[i];
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
            }
            catch (Exception) { }
		//
		for (int i = 0; i < PDFPrints.Count; i++)
			try
			{
				PDFPrint pr = (PDFPrint)PDFPrints[i];
				// Only PDFs flagged AutoDelete are removed, with the path taken relative to
				// RealPath.
				if (pr.AutoDelete && File.Exists(RealPath + "/" + pr.PDFFile))
					File.Delete(RealPath + "/" + pr.PDFFile);
			}
			catch (Exception) { }
		//
		// Chiudo il DTT
		// (per forzare la chiamata dell'EndRun)
		DTTObj.EndRequest();
		DTTObj.EndSession(this);

		// Call external disconnect function in the HTTPHandler
		x_OnDisconnect();
		//
		if (IsServerSession())
		{
			// The server session is removed only while it still points to this main form.
			ServerSession ss = SSManager.GetSessionByName(SessionName);
			if (ss != null)
				if (ss.MainFrm == this)
					SSManager.RemoveSession(SessionName);
		}
	}

	public virtual void HandleRequest(
		HttpRequest req,
		HttpResponse resp
		)
	{
		StartRequestTS = DateTime.Now;

		if (ParamsObj().UseRD3)
		{
			if (req != null)
			{
				try
				{
					string nv = req["WCI"];
				}
				catch (Exception) { }
			}
		}

		// Controllo sulla versione del browser
		if (IEVer == 0)
		{
			//
			// Controllo che ci sia il RD abilitato
			// Solo se non siamo in RD abbiamo bisogno
			// di sapere le info sul browser
			if (!VSInited && req != null)
			{
				// Reached only while VSInited is false. A port outside 1308..1320, or a process
				// path without "\IDWS", writes a refusal page, abandons the session and throws to
				// stop the request.
				string hostname = req.ServerVariables["SERVER_PORT"];
				int hPort = new IDVariant(hostname).intValue();
				if (hPort < 1308 ||
					hPort > 1320 ||
					System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.IndexOf("\\IDWS") == -1
					)
				{
					resp.Write("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\"></head>");
					resp.Write("<body>");
					if (GetAppLanguage().Equals("ITA"))
						resp.Write("<b>Questa applicazione web può essere eseguita solo localmente e non può essere pubblicata sul Web.</b><br>");
					else
						resp.Write("<b>This web application can run only locally and cannot be published on the Web.</b><br>");
					resp.Write("</body></html>");
					HttpContext.Current.Session.Abandon();
					throw new System.Exception();
				}
			}
			//
			RD3CompressFiles = DTTObj.Level == 0 || DTTObj.TraceEnabled;
			if (IsMobile() || IsBootstrap())
				iSideMenuWidth = 0;
			if (req != null)
			{
				Request = req;
				// Da ora noti le info sul browser
				BrowserInfo();
				//
				string UserAgent = Request.Headers["User-Agent"];
				// The manifest is used only for iPhone, iPad or Android agents that are not
				// CaravelShell. For CaravelShell, WCI=RD3 sets DesktopRendered instead.
				if (UserAgent != null)
					if (UserAgent.IndexOf("CaravelShell") == -1)
					{
						RD3UseManifest =
							UserAgent.IndexOf("iPhone") != -1 ||
							UserAgent.IndexOf("iPad") != -1 ||
							UserAgent.IndexOf("Android") != -1;
					}
				if (UserAgent != null)
					if (UserAgent.IndexOf("CaravelShell") != -1)
						if ("RD3".Equals(Request["WCI"]))
							DesktopRendered = true;

				// Imposta l'UseRD
				foreach (String qsKey in req.QueryString.AllKeys)
				{
					// Query keys are handled in order, so a later RD0/RD2/RD3 overrides an earlier
					// one. RD0 alone also turns off UseRD.
					if (qsKey == null) continue;

					// Abilita RD come "RD1"
					if (qsKey.Equals("RD0"))
					{
						UseRD = false;
						ParamsObj().UseRD3 = false;
					}
					if (qsKey.Equals("RD2"))
						ParamsObj().UseRD3 = false;
					if (qsKey.Equals("RD3"))
						ParamsObj().UseRD3 = true;
				}
			}
			else
				// Sessione di Server -> non ho la request
				if (IsServerSession())
				{
					// Without a request, both render modes are switched off only for server
					// sessions.
					UseRD = false;
					ParamsObj().UseRD3 = false;
				}
			//
			InitComponents();
		}
		else if (VSInited != ParamsObj().UseDynVS)
		{
			// attendo che l'init del MainFrm sia concluso in un thread diverso...
			Thread.Sleep(1000);
		}
		//
		// Shell
		ShellObject.RD3Init(req);
	}

	// Extracts arguments from URL string (ie the "args" recognized by Interface Web): Object ->
	/// <summary>
	/// Extracts Query string parameters from a HTTP request.
	/// The parameters starting with WC are ignored.
	/// To retrive parameters call 
	/// 'MainFrm.GetUrlParam()'
	/// or
	/// 'MainFrm.GetUrlParam(new IDVariant("PARAM"))'
	/// </summary>
	/// <param name="req">Request containing URL.</param>
	public virtual void ExtractUrlParams(
		HttpRequest req
		)
	{
		try
		{
			UrlParams.Clear();
			// Parameters are collected only when CMD is present; otherwise the map stays empty
			// after Clear. Keys starting with WC are skipped.
			if (req.QueryString["CMD"] != null)
			{
				DTTObj.AddMsg(3, "", 1, "MainFrm.ExtractUrlParams", "Query string command detected");
				ArrayList qKeys = new ArrayList();
				qKeys.AddRange(req.QueryString.Keys);
				// Aggiungo i parametri alla collection
				for (int i = 0; i < qKeys.Count; i++)
				{
					string Key = (string)qKeys[i];
					if (Key.StartsWith("WC")) continue;
					//
					string Value = req.QueryString[Key];
					UrlParams[Key] = Value;
					DTTObj.AddParameter("", "", Key, new IDVariant(Value));
				}
			}
		}
		catch (Exception exc)
		{
			if (req == null)
				DTTObj.AddMsg(1, "", 2, "MainFrm.ExtractUrlParams", "Request = NULL!");
			else
				DTTObj.AddMsg(1, "", 2, "MainFrm.ExtractUrlParams", "Exception while parsing the URL string", exc.Message);
		}
	}

	// Extracts arguments from URL string (ie the "args" recognized by Interface Web): Array ->
	/// <summary>
	/// Extracts Query string parameters from a command string.
	/// To retrive parameters call 
	/// 'MainFrm.GetUrlParam()'
	/// or
	/// 'MainFrm.GetUrlParam(new IDVariant("PARAM"))'
	/// </summary>
	/// <param name="cmd">Command string containing the parameters.</param>
	public virtual void ExtractUrlParams2(string cmd)
	{
		// An empty or null cmd returns before Clear, so the previous parameters are kept.
		if (cmd == null || cmd.Length == 0)
			return;
		try
		{
			UrlParams.Clear();
			if (cmd.IndexOf("CMD=") != -1)
			{
				DTTObj.AddMsg(3, "", 1, "MainFrm.ExtractUrlParams2", "Query string command detected");
				while (!cmd.Equals(""))
				{
					// Pieces split on '&' and then on the first '='. E.g. "CMD=open&WCX=1&A" keeps
					// CMD=open, skips WCX, and ignores A because it has no '='. Only values go
					// through Glb.URLDecode.
					int i = cmd.IndexOf("&");
					string l;
					if (i != -1)
					{
						l = cmd.Substring(0, i).Trim();
						cmd = cmd.Substring(i + 1);
					}
					else
					{
						l = cmd.Trim();
						cmd = "";
					}
					i = l.IndexOf("=");
					if (i != -1)
					{
						string Key = l.Substring(0, i);
						if (Key.StartsWith("WC")) continue;
						//
						string Value = Glb.URLDecode(l.Substring(i + 1));
						UrlParams[Key] = Value;
						DTTObj.AddParameter("", "", Key, new IDVariant(Value));
					}
				}
			}
		}
		catch (Exception exc)
		{
			DTTObj.AddMsg(1, "", 2, "MainFrm.ExtractUrlParams2", "Exception while parsing the URL string", exc.Message);
		}
	}

	/// <summary>
	/// Retrieves the value of a command line parameter.
	/// </summary>
	public virtual IDVariant GetUrlParam()
	{
		// The parameterless overload reads the CMD key.
		return GetUrlParam(
			new IDVariant("CMD")
			);
	}

	/// <summary>
	/// Retrieves the value of a command line parameter.
	/// </summary>
	/// <param name="UrlKey">Parameter name.</param>
	/// <returns>Value of the UrlParam.</returns>
	public virtual IDVariant GetUrlParam(
		IDVariant UrlKey
		)
	{
		// A missing key and an empty value both come back as "", so the two cannot be told apart.
		string ret = (string)UrlParams[UrlKey.stringValue()];
		if (ret == null)
			ret = "";
		return new IDVariant(ret);
	}

	/// <summary>
	/// Retrieves all the request parameters.
	/// </summary>
	public IDMap GetRequestParams()
	{
		IDMap ret = new IDMap();
		// Form fields are stored first, then the query string. For a nameless entry, the value is
		// stored as the key and the null name as the value.
		foreach (String k in Request.Form)
		{
			if (k == null)
				ret.set_Value(new IDVariant(Request.Form[k]), new IDVariant(k));
			else
				ret.set_Value(new IDVariant(k), new IDVariant(Request.Form[k]));
		}
		foreach (String k in Request.QueryString)
		{
			if (k == null)
				ret.set_Value(new IDVariant(Request.QueryString[k]), new IDVariant(k));
			else
				ret.set_Value(new IDVariant(k), new IDVariant(Request.QueryString[k]));
		}
		return ret;
	}
	
	/// <summary>
	/// Here the programmer can assign values to global variables associated 
	/// with a PanelDialog
	/// </summary>
	public virtual void InitPanelGlbFlags()
	{
	}

	/// <summary>
	/// Renders to browser the debug information (command IWDTT).
	/// </summary>
	/// <param name="EventName">Command sent to MainFrm.</param>
	public virtual void IWDTT_UserEvent(
		String EventName
		)
	{
		// BUG20061005_001
		int aux = RDStatus;
		// RDStatus is forced to 0 while the debug output is produced and restored at the end.
		RDStatus = 0;
		// Cancello la eventuale pagina che doveva essere renderizzata..
		DTTObj.CancelRequest();
		// With SESSNAME, the request is forwarded as a DTT message to the named session instead of
		// being rendered here.
		if (Request["SESSNAME"] != null)
		{
			IDArray args = new IDArray();
			args.add_Object(this);
			args.add_Value(new IDVariant(EventName));
			SendSessionMessage(
				Request["SESSNAME"],
				Glb.ITEM_DTT,
				0,
				args
				);
		}
		else
			// Stampo le info dell'IWDTT a browser
			if (DTTObj.DTT2File)
			{
				// Converte il riferimento ai log in .log in riferimenti a .txt
				// e li manda direttamente al browser senza renderizzare la pag
				if (DTTObj.DTTFileName.IndexOf(".log") != -1)
				{
					// The log is copied to a .txt name for the browser, and the copy is registered
					// as a temp file so termination deletes it.
					String modifFileName = DTTObj.DTTFileName.Replace(".log", ".txt");
					Glb.CopyFile(modifFileName, DTTObj.DTTFileName);
					Response.Redirect(Glb.ToRelativeUrl(this, modifFileName));
					AddTempFile(modifFileName);
				}
				else
					Response.Redirect(Glb.ToRelativeUrl(this, DTTObj.DTTFileName));
			}
			else
				DTTObj.Render(this, EventName);
		RDStatus = aux;
	}

	/// <summary>
	/// Renders to browser the Frames Inspector.
	/// Used by interface.
	/// </summary>
	public virtual void IWFrames_Respond()
	{
		IWFrames_UserEvent("");
	}

	/// <summary>
	/// Renders to browser the Frames Inspector.
	/// </summary>
	/// <param name="EventName">Empty command.</param>
	public virtual void IWFrames_UserEvent(
		String EventName
		)
	{
		RenderFrames();
	}

	/// <summary>
	/// Renders to browser the help of the component.
	/// </summary>
	/// <param name="EventName">Help command determining the page.</param>
	public virtual void IWHelp_UserEvent(
		String EventName
		)
	{
		int aux = RDStatus;
		// RDStatus is held at 0 while help renders and restored afterwards, even if RenderHelp
		// throws.
		RDStatus = 0;
		// Cancello la eventuale pagina che doveva essere renderizzata..
		DTTObj.CancelRequest();
		try
		{
			DTTObj.RenderHelp(this, EventName);
		}
		catch (Exception exc)
		{
			// Cannot use the AddFail
			// because the DTT may be RenderingHelp
			DTTObj.AddException("", "MainFrm.IWHelp_UserEvent", "Exception while rendering HELP", exc);
		}
		RDStatus = aux;
	}
	// Logon chiamata dall'external Login

	/// <summary>
	/// Not used in IJ.
	/// </summary>
	/// <param name="EventName"></param>
	public virtual void IWLogin_UserEvent(
		String EventName
		)
	{
	}
	// Usata quando il Logon chiama con la WebDLG

	/// <summary>
	/// Used in IJ render pages that call MainFrm.IWBlob
	/// </summary>
	/// <param name="EventName">Parameters of the IWBlob.</param>
	public virtual void IWBlob_UserEvent(
		String EventName
		)
	{
		if (RefreshNextClick)
		{
			// Devo ricreare l'output stream e inviare l'header
			// in quanto non era ancora stato chiamato BEGINREQUEST
			Out = new StreamWriter(
				OutStr,
				Response.ContentEncoding
				);
			Response.ContentType = "text/html";
			RenderPage();
		}
		else
		{
			// Uso ATTIVO fisso (anche perche', se arrivo qui e ci sone
			// stati problemi, la pagina ATTIVA potrebbe essere 'vecchia'
			// (in quanto non ancora ricreata)
			if (RolObj.CheckRole())
			{
				WebForm act = ActiveForm();
				// A WCU value containing "dock" targets the docked form instead of the active one.
				string WCU = Request["WCU"];
				if (WCU != null)
					if (WCU.IndexOf("dock") > -1)
						act = DockedForm();
				// Gestisco la BLOB (se c'e' una WebForm attiva)
				if (EventName.IndexOf("form_") != -1) //Siamo in presenza di uno sIWDocsplit e nella BLOB specifichiamo la form a cui fare riferimento
				{
					int fno = -1;
					// E.g. "form_3:img" selects form 3 among the live forms and leaves "img" as
					// the BLOB name.
					int.TryParse(EventName.Substring(5, EventName.IndexOf(":") - 5), out fno);
					if (fno != -1)
					{
						EventName = EventName.Substring(EventName.IndexOf(":") + 1);

						WebForm frm = GetFormByIndex(fno, GetLiveForms());
						if (frm != null)
							act = frm;
					}
				}
				if (act != null)
				{
					DTTObj.SetRequestName("Download", "Download BLOB", 10);
					// True means DownloadBlob has written the response itself; otherwise a normal
					// page is rendered.
					if (act.DownloadBlob(EventName))
						return;
					// Devo ricreare l'output stream e inviare l'header
					// in quanto non era ancora stato chiamato BEGINREQUEST
					Out = new StreamWriter(
						OutStr,
						Response.ContentEncoding
						);
					Response.ContentType = "text/html";
					RenderPage();
				}
			}
		}
	}

	/// <summary>
	/// Unused.
	/// </summary>
	/// <param name="EventName">Unknown.</param>
	public virtual void IWLogoff_UserEvent(
		String EventName)
	{
	}
	
	// Richiama una funzione di test, precedentemente caricata sulla WebEntryPoint(2006-03-06):
	// Object -> void

	/// <summary>
	/// Renders a test page to the browser.
	/// </summary>
	/// <param name="EventName">Test command passed to MainFrm.</param>
	public virtual void IWTest_UserEvent(
		String EventName
		)
	{
		// BUG20061005_001
		int aux = RDStatus;
		RDStatus = 0;
		// "-H" enables help generation only when HelpGeneration is already allowed. It is stripped
		// before the command reaches RenderTest.
		if (EventName.IndexOf("-H") != -1)
		{
			if (DTTObj.HelpGeneration)
				DTTObj.HelpGenerationActive = true;
			EventName = Regex.Replace(EventName, "-H", "");
		}
		// Cancello la eventuale pagina che doveva essere renderizzata..
		DTTObj.CancelRequest();
		try
		{
			DTTObj.RenderTest(this, EventName);
		}
		catch (Exception exc)
		{
			// Cannot use AddFail
			// since the DTT may be RenderingTest
			DTTObj.AddException("", "MainFrm.IWTest_UserEvent", "Exception while rendering TEST", exc);
		}
		RDStatus = aux;
		// Resetting IEVer to 0 makes the next HandleRequest redo the browser checks and
		// InitComponents.
		IEVer = 0;
	}

	public virtual void IWTreeDrop_UserEvent(String EventName)
	{
		// Tree button indexes
		int sfridx; // From Frame Index
		String sznod; // HashKey del source node
		int dfridx; // To Frame Index
		String sznod2; // HashKey del dest node
		bool ShiftKey = false; // Shift key pressed
		bool AltKey = false; // Alt key pressed
		bool CtrlKey = false; // Ctrl key pressed
		// Parsa il source
		String a;
		AFrame fr = null;
		ATree stree = null;
		ATree dtree = null;
		ATreeNode sznodD = null;
		ATreeNode sznod2D = null;
		// The event format is source:dest:keys. In each part the node key is the text after the
		// first 'I', and the frame index is the digits between the first 'N' and the next 'I'.
		// E.g. "N3I17:N5I22:S-C" gives frame 3 node "17", frame 5 node "22", with Shift and Ctrl
		// set.
		a = EventName.Substring(
			0,
			EventName.IndexOf(":")
			);
		sznod = a.Substring(a.IndexOf("I") + 1);
		a = a.Substring(a.IndexOf("N") + 1);
		sfridx = int.Parse(a.Substring(
			0,
			a.IndexOf("I")
			));
		EventName = EventName.Substring(EventName.IndexOf(":") + 1);
		// Parsa il destinatario
		a = EventName.Substring(
			0,
			EventName.IndexOf(":")
			);
		sznod2 = a.Substring(a.IndexOf("I") + 1);
		a = a.Substring(a.IndexOf("N") + 1);
		dfridx = int.Parse(a.Substring(
			0,
			a.IndexOf("I")
			));
		// The remaining text must have at least three characters; positions 0, 1 and 2 carry the
		// S, A and C flags.
		EventName = EventName.Substring(EventName.IndexOf(":") + 1);
		// Parsa il resto
		if (EventName[0] == 'S') // Shift key was pressed
			ShiftKey = true;
		if (EventName[1] == 'A') // Alt key was pressed
			AltKey = true;
		if (EventName[2] == 'C') // Ctrl key was pressed
			CtrlKey = true;
		// Cerco nel WebEntryPoint via via le campagne e le frames (se ci sono..)
		// (per adesso uso solo la attiva...)
		ArrayList arrForm = new ArrayList();
		if (ActiveForm() != null)
			arrForm.Add(ActiveForm());
		if (DockedForm() != null)
			arrForm.Add(DockedForm());
		IEnumerator enForm = arrForm.GetEnumerator();
		while (enForm.MoveNext())
		{
			WebForm frmWeb = (WebForm)enForm.Current;
			// Frame slot 0 is not searched. Once a node is found for source or destination, later
			// frames are no longer searched for it, so the active form wins over the docked one.
			for (int j = 1; j < frmWeb.Frames.Length; j++)
			{
				fr = frmWeb.Frames[j];
				if (fr.Content != null && fr.Content is ATree)
				{
					if (sznodD == null && ((ATree)fr.Content).FrIndex == sfridx)
					{
						stree = (ATree)fr.Content;
						IEnumerator innerEn = stree.Nodes.GetEnumerator();
						while (innerEn.MoveNext())
						{
							ATreeNode tn = (ATreeNode)innerEn.Current;
							if (tn.Key.Equals(sznod))
							{
								sznodD = tn;
								break;
							}
						}
					}
					if (sznod2D == null && ((ATree)fr.Content).FrIndex == dfridx)
					{
						dtree = (ATree)fr.Content;
						IEnumerator innerEn = dtree.Nodes.GetEnumerator();
						while (innerEn.MoveNext())
						{
							ATreeNode tn = (ATreeNode)innerEn.Current;
							if (tn.Key.Equals(sznod2))
							{
								sznod2D = tn;
								break;
							}
						}
					}
				}
			}
		}
		// Esegue il drop dal tree
		TreeDropHelper(
			sznodD,
			sznod2D,
			ShiftKey,
			AltKey,
			CtrlKey
			);
		// Ridisegna la pagina
		RenderPage();
	}

    // Helper for tree dropping
    private void TreeDropHelper(
        ATreeNode tnsrc,
        ATreeNode tndst,
        bool ShiftKey,
        bool AltKey,
        bool CtrlKey
        )
    {
        ATree stree = null;
        ATree dtree = null;
        String sznod = "";
        String sznod2 = "";
        if (tnsrc != null)
        {
            sznod = tnsrc.HashKey;
            dtree = tnsrc.TreeObj;
        }
        if (tndst != null)
        {
            sznod2 = tndst.HashKey;
            stree = tndst.TreeObj;
        }
        // Se la sorgente e' buona
        if (stree != null && dtree != null)
        {
            // Aggiorno l'oggetto del DTT
            DTTObj.SetRequestName("Tree Drop", "Node Tree dropped", 10);
            bool proc = false;
            // When both trees are document based, the drop fires per document. With multi-select,
            // every other selected document in dtree is dropped on the same target, and all calls
            // share the same eNum.
            if (stree.IsDO && dtree.IsDO)
            {
                proc = true;
                DTTObj.AddMsg(
                    3,
                    stree.iGuid,
                    182,
                    "MainFrm.TreeDrop",
                    "Tree " + stree.Code
                    + ": dropped node " + tnsrc.Doc.GetName() + (stree == dtree ? "" : " (from tree " + dtree.Code) + " onto node " + tndst.Doc.GetName()
                    );
                // Hash Code della notifica
                IDVariant eNum = new IDVariant(0L);
                stree.FireOnDropDoc(
                    tnsrc.Doc,
                    tndst.Doc,
                    ShiftKey,
                    AltKey,
                    CtrlKey,
                    eNum
                    );
                if (dtree.SelectMulti())
                {
                    IEnumerator itn = dtree.Nodes.GetEnumerator();
                    while (itn.MoveNext())
                    {
                        ATreeNode tmpNode = (ATreeNode)itn.Current;
                        if (tmpNode != tnsrc)
                            if (tmpNode.Doc != null)
                                if (tmpNode.Doc.Selected())
                                    stree.FireOnDropDoc(
                                        tmpNode.Doc,
                                        tndst.Doc,
                                        ShiftKey,
                                        AltKey,
                                        CtrlKey,
                                        eNum
                                        );
                    }
                }
            }
            // When neither tree is document based, the drop fires by hash key, with the same
            // multi-select repetition.
            if (!stree.IsDO && !dtree.IsDO)
            {
                proc = true;
                DTTObj.AddMsg(
                    3,
                    stree.iGuid,
                    182,
                    "MainFrm.TreeDrop",
                    "Tree " + stree.Code
                    + ": dropped node "
                    + tnsrc.Key
                    + " (Hash Code = " + tnsrc.HashKey + (stree == dtree ? "" : " from tree " + dtree.Code) + ") onto node "
                    + tndst.Key
                    + " (Hash Code = " + tndst.HashKey + ")"
                    );
                stree.FireOnDrop(
                    sznod,
                    dtree.FrIndex,
                    sznod2,
                    ShiftKey,
                    AltKey,
                    CtrlKey
                    );
                if (dtree.SelectMulti())
                {
                    IEnumerator itn = dtree.Nodes.GetEnumerator();
                    while (itn.MoveNext())
                    {
                        ATreeNode tmpNode = (ATreeNode)itn.Current;
                        if (tmpNode != tnsrc)
                            if (tmpNode.Selected())
                                stree.FireOnDrop(
                                    tmpNode.HashKey,
                                    dtree.FrIndex,
                                    sznod2,
                                    ShiftKey,
                                    AltKey,
                                    CtrlKey
                                    );
                    }
                }
            }
            // With one document tree and one plain tree nothing fires; only message 183 is logged.
            if (!proc)
                DTTObj.AddMsg(
                    3,
                    stree.iGuid,
                    183,
                    "MainFrm.TreeDrop",
                    "Tree " + dtree.Code + " and Tree " + stree.Code + " are of different type"
                    );
        }
    }

	// Virtual event handlers
	/// <summary>
	/// Unimplemented virtual method.
	/// </summary>
	/// <param name="EventName">Unused.</param>
	public virtual void IW3C_UserEvent(
		String EventName
		)
	{
	}

	#region Error Handling/TracingMethods

	/// <summary>
	/// Function that handles session fatal errors
	/// and renders an HTML error page.
	/// </summary>
	/// <param name="e">Exception occurred.</param>
	public virtual void FatalErrorResponse(System.Exception e)
	{
		// Only traces the error; nothing else is done here.
		this.TraceError(e);
	}
	
	#endregion
}
}
