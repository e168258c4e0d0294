using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.Configuration;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The example application: one instance per browser session, created by the ASP.NET entry
	/// (com.obrivia.ids.WebHandler) from the appSetting "Application" and kept in Session["WEP"].
	/// It runs in classic HTML mode: every request answers a whole page, written by RenderPage.
	/// To add a form: a FRM_ constant (raise MAX_FORMS), a WebForm subclass in src/Forms,
	/// a case in CreateFormByIndex, and a menu command (raise MAX_COMMANDS) in InitCommands.
	/// </summary>
	[Serializable]
	public partial class App : WebEntryPoint
	{
		// Forms
		public const int FRM_PRODUCTS = 1;
		public const int FRM_CATEGORIES = 2;
		public const int FRM_TREE = 10;
		public const int FRM_TABS = 11;
		// Command sets
		public const int CMS_MAIN = 1;
		public const int CMS_FRAMES = 2;
		// Commands
		public const int CMD_PRODUCTS = 1;
		public const int CMD_CATEGORIES = 2;
		public const int CMD_TREE = 10;
		public const int CMD_TABS = 11;
		public const int CMD_PREVPAGE = 12;
		public const int CMD_NEXTPAGE = 13;
		public const int CMD_PRINT = 14;
		public const int CMD_LIBRARY = 15;

		/// <summary>
		/// The example's PostgreSQL database, its connection string from the appSetting "ExampleDB".
		/// </summary>
		public IDBObject ExampleDB;

		/// <summary>
		/// The example's MariaDB database, its connection string from the appSetting "ExampleMyDB".
		/// </summary>
		public IDBObject ExampleMyDB;

		public App()
		{
			IDVer = "21.5.8300";
			iParamsObj = new Params();
			ParamsObj().MAX_FORMS = 60;
			ParamsObj().MAX_COMMAND_SETS = 10;
			ParamsObj().MAX_COMMANDS = 60;
			ParamsObj().MAX_INDICATORS = 5;
			ParamsObj().MAX_TIMERS = 5;
			ParamsObj().EnableVoice = true;
			// Classic HTML: the RD3 browser files are not part of the example.
			ParamsObj().UseRD = false;
			ParamsObj().UseRD3 = false;
			UseRD = false;

			RTCObj = new RTCEngine();
			RTCObj.MainFrm = this;
			ErrObj = new ErrorHandler(this);
			ErrObj.Init();
			CmdObj = new CmdHandler(this);
			IndObj = new IndHandler(this);
			TimerObj = new TimerHandler(this);
			RolObj = new Roles(this);
			VoiceObj = new VoiceHandler(this);
			IwImdb = new ExampleImdb(this);
			IMDB = IwImdb.IMDB;

			ExampleDB = new IDBObject(WebConfigurationManager.AppSettings["ExampleDB"] ?? "", "", "", Glb.DBT_POSTG8);
			ExampleMyDB = new IDBObject(WebConfigurationManager.AppSettings["ExampleMyDB"] ?? "", "", "", Glb.DBT_MYSQL5);
			// Translations and customisation from the example's database (rtc.sql)
			RTCObj.AppGuid = "6D3B9E20-4A7C-4F18-B2E5-8C1D0A9F3E00";
			RTCObj.DB = ExampleDB.GetDB();
			RTCObj.Enabled = true;
			// The admin channel (HandleComRequest) answers when the appSetting "ComPassword" is set.
			set_ComPassword(WebConfigurationManager.AppSettings["ComPassword"] ?? "");

			set_Caption(new IDVariant("Obrivia Example"));
			InitCommands();
			InitRoles();
			InitWeb();
			InitWebServices();
			InitReports();
			InitDocuments();
			InitDtt();
		}

		public override WebEntryPoint CreateWEP()
		{
			return new App();
		}

		public override string GetAppLanguage()
		{
			return "ENG";
		}

		/// <summary>
		/// The main menu: one command set whose commands open the forms.
		/// </summary>
		private void InitCommands()
		{
			ACommand cms = AddCommandSet(CMS_MAIN, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C01", "MainMenu", "Archives", "The example's archives", 2);
			AddCommand(cms, CMD_PRODUCTS, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C02", "PRODUCTS", "Products", "Opens the products form");
			AddCommand(cms, CMD_CATEGORIES, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C03", "CATEGORIES", "Categories", "Opens the categories form");

			// Frames: a menu opening the tree and the tabbed view; the tabbed view's button bar
			// shows this set, where the commands bound to that form (not in the menu) move its pages
			ACommand frm = AddCommandSet(CMS_FRAMES, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D3E01", "FramesMenu", "Frames", "Trees, tabs, graphs", 6);
			AddCommand(frm, CMD_TREE, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D3E02", "TREE", "Catalogue tree", "Opens the catalogue tree");
			AddCommand(frm, CMD_TABS, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D3E03", "TABS", "Chart", "Opens the tabbed view with the chart");
			AddCommand(frm, CMD_PREVPAGE, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D3E04", "PREVPAGE", "Previous page", "Shows the previous page");
			AddCommand(frm, CMD_NEXTPAGE, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D3E05", "NEXTPAGE", "Next page", "Shows the next page");
			AddCommand(frm, CMD_PRINT, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D3E06", "PRINT", "Print", "Prints the products list (PDF print queue)");
			AddCommand(frm, CMD_LIBRARY, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D3E07", "LIBRARY", "Chart library", "Draws the chart with the next library");
			for (int i = CMD_TREE; i <= CMD_LIBRARY; i++)
			{
				CmdObj.CmdLin[i].Width = 100;
				if (i >= CMD_PREVPAGE)
				{
					CmdObj.CmdLin[i].IsMenu = false;
					CmdObj.CmdLin[i].IdxForm = FRM_TABS;
				}
			}
		}

		/// <summary>
		/// A menu (command set) of the application, expanded, with room for NumCommands commands.
		/// </summary>
		private ACommand AddCommandSet(int Index, string Guid, string Code, string Caption, string ToolTip, int NumCommands)
		{
			ACommand cms = new ACommand();
			cms.Index = Index;
			cms.iGuid = Guid;
			cms.Code = Code;
			cms.Caption = Caption;
			cms.ToolTip = ToolTip;
			cms.IsCmdSet = true;
			cms.IsMenu = true;
			cms.Level = 1;
			cms.Expanded = true;
			cms.SetNumCommands(NumCommands);
			cms.InitStatus(true, true, false);
			CmdObj.CmdSets[Index] = cms;
			return cms;
		}

		private void AddCommand(ACommand cms, int Index, string Guid, string Code, string Caption, string ToolTip)
		{
			ACommand cmd = new ACommand();
			cmd.Index = Index;
			cmd.iGuid = Guid;
			cmd.CmdCode = Code;
			cmd.Caption = Caption;
			cmd.ToolTip = ToolTip;
			cmd.Parent = cms;
			cmd.IsMenu = true;
			cmd.Level = 2;
			cmd.InitStatus(true, true, false);
			cms.AddCommand(cmd);
			CmdObj.CmdLin[Index] = cmd;
		}

		/// <summary>
		/// The role table: one role, USER, given to every user in InitApp. Its items (commands,
		/// fields that the role hides or disables) go here.
		/// </summary>
		private void InitRoles()
		{
			ARole user = new ARole();
			user.Code = new IDVariant("USER");
			user.iGuid = "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C10";
			RolObj.iRoles = new ARole[] { user };
		}

		/// <summary>
		/// Runs once per session, on its first request (called by the ASP.NET entry).
		/// </summary>
		public void InitApp()
		{
			set_TempPath(RealPath + Path.DirectorySeparatorChar + "temp");
			if (!Directory.Exists(TempPath()))
				Directory.CreateDirectory(TempPath());
			set_UserName(new IDVariant("user"));
			set_UserRole(new IDVariant("USER"));
			RolObj.ApplyRoles(0, null);
			// Voice commands: DB/voice_eng.xml (the command words), DB/prjVoice.xml (the objects)
			VoiceObj.Init();
			SyncObject.SetSyncDB(ExampleDB);
			SyncObject.AddDocToSync("Order");
			SyncObject.AddDocToSync("OrderLine");
			InitDocServices();
		}

		/// <summary>
		/// The application's documents (src/Documents.cs).
		/// </summary>
		public override com.obrivia.doc.IDDocument CreateDocument(string ClassName, ArrayList compAlreadyNotified)
		{
			return Documents.Create(this, ClassName) ?? base.CreateDocument(ClassName, compAlreadyNotified);
		}

		public override com.obrivia.doc.IDDocument GetFromDNA(IDVariant DNA, bool FromCache, int NumLevel, bool SkipLoad)
		{
			return com.obrivia.doc.IDDocument.GetFromDNA(DNA, FromCache, NumLevel, this, getIMDB(), SkipLoad);
		}

		public override IDBObject GetDBObjByName(string Name)
		{
			if (Name == "ExampleDB")
				return ExampleDB;
			return base.GetDBObjByName(Name);
		}

		public override void OpenConnection(IDConnection DB)
		{
			if (DB == ExampleDB.GetDB())
				ExampleDB.DBO();
			if (DB == ExampleMyDB.GetDB())
				ExampleMyDB.DBO();
			if (DttDB != null && DB == DttDB.GetDB())
				DttDB.DBO();
			base.OpenConnection(DB);
		}

		/// <summary>
		/// At the end of each request the session gives its connections back to the pool;
		/// OpenConnection opens them again when a query needs them.
		/// </summary>
		public override void CloseAllDBConnections()
		{
			ExampleDB.CloseConnection(false);
			ExampleMyDB.CloseConnection(false);
			if (DttDB != null)
				DttDB.CloseConnection(false);
		}

		/// <summary>
		/// Creates the form of the given index (not yet shown).
		/// </summary>
		public override WebForm CreateFormByIndex(int FormIdx)
		{
			WebForm f = null;
			switch (FormIdx)
			{
				case FRM_PRODUCTS:
					f = new ProductsForm();
					break;
				case FRM_CATEGORIES:
					f = new CategoriesForm();
					break;
				case FRM_TREE:
					f = new FramesTreeForm();
					break;
				case FRM_TABS:
					f = new FramesTabForm();
					break;
				case FRM_FILES:
					f = new WebFilesForm();
					break;
				case FRM_REPORTBOOK:
					f = new ReportsBookForm();
					break;
				case FRM_REPORTSOURCES:
					f = new ReportsSourcesForm();
					break;
				case FRM_ORDERS:
					f = new DocumentsOrdersForm();
					break;
				case FRM_CONTACTS:
					f = new DocumentsContactsForm();
					break;
			}
			if (f != null)
			{
				f.Init(this, false, false);
				f.RTCReset();
			}
			return f;
		}

		/// <summary>
		/// Opens the form (creating it on its first opening) and brings it in front.
		/// </summary>
		public override void Show(int FormIdx, int flModal, object ParentObj)
		{
			WebForm f = GetFormByIndex(FormIdx);
			if (f == null)
			{
				f = CreateFormByIndex(FormIdx);
				if (f == null)
				{
					base.Show(FormIdx, flModal, ParentObj);
					return;
				}
				f.ActivedTick = ClickCounter() + 1;
				StackForm.Insert(0, f);
				RD3AddEvent("open", f.GetRD3Ident());
			}
			ShowMultipleForm(f, flModal, ParentObj);
		}

		public override void CmdClickCB(int CmdIdx)
		{
			try
			{
				switch (CmdIdx)
				{
					case CMD_PRODUCTS:
						Show(FRM_PRODUCTS, Glb.FRM_MAIN);
						break;
					case CMD_CATEGORIES:
						Show(FRM_CATEGORIES, Glb.FRM_MAIN);
						break;
					case CMD_TREE:
						Show(FRM_TREE, Glb.FRM_MAIN);
						break;
					case CMD_TABS:
						Show(FRM_TABS, Glb.FRM_MAIN);
						break;
					case CMD_PREVPAGE:
					case CMD_NEXTPAGE:
					case CMD_PRINT:
					case CMD_LIBRARY:
						// the tabbed view's buttons (an RD3 click reaches the application: its set is the menu's)
						if (GetFormByIndex(FRM_TABS) != null)
							GetFormByIndex(FRM_TABS).CmdClickCB(CmdIdx);
						break;
					case CMD_MESSAGE:
					case CMD_CONFIRM:
					case CMD_INPUT:
					case CMD_ERROR:
					case CMD_ADMIN:
					case CMD_FILES:
						WebCmdClick(CmdIdx);
						break;
					case CMD_SERVERSESSION:
					case CMD_COMPONENT:
						WebServicesCmdClick(CmdIdx);
						break;
					case CMD_REPORTBOOK:
					case CMD_XMLREPORT:
					case CMD_REPORTSOURCES:
						ReportsCmdClick(CmdIdx);
						break;
					case CMD_ORDERS:
						Show(FRM_ORDERS, Glb.FRM_MAIN);
						break;
					case CMD_CONTACTS:
						Show(FRM_CONTACTS, Glb.FRM_MAIN);
						// Without a token yet the page sends the browser to the service's sign-in first
						com.obrivia.doc.IOTConnector.ServiceConnector(this, Documents.ContactEndpoint()).Authenticate();
						break;
				}
			}
			catch (Exception e)
			{
				ErrObj.ProcError("MainFrm", "CmdClickCB", e);
			}
			base.CmdClickCB(CmdIdx);
		}

		/// <summary>
		/// A CMD=code parameter in the URL runs the menu command of that code (e.g. ?CMD=PRODUCTS).
		/// </summary>
		public override void OnCommand(IDVariant Cmd)
		{
			try
			{
				CmdObj.ExecCmdCode(Cmd.stringValue());
			}
			catch (Exception e)
			{
				ErrObj.ProcError("MainFrm", "OnCommand", e);
			}
			base.OnCommand(Cmd);
		}

		/// <summary>
		/// The whole page: head, then the desktop table.
		/// </summary>
		public override void RenderPage()
		{
			// An answer already written (SendHtml) stands in for the page.
			if (DisableRender)
			{
				DisableRender = false;
				return;
			}
			// An RD3 request (WCI=RD3, its XML events posted) answers the XML differences, once:
			// the events may render the page again within the same request.
			if (Request != null && "RD3".Equals(Request.QueryString["WCI"]))
			{
				if (HttpContext.Current.Items["RD3Rendered"] == null)
				{
					HttpContext.Current.Items["RD3Rendered"] = true;
					RenderDifferences3();
				}
				return;
			}
			WriteStr("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">");
			WriteStr("<html><head>");
			WriteStr("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
			WriteStr("<title>" + GetPageTitle() + "</title>");
			WriteStr("<link rel=stylesheet type=\"text/css\" href=\"example.css\">");
			WriteStr("<script type=\"text/javascript\" src=\"example.js\"></script>");
			WriteStr("</head><body>");
			RenderPageTable();
			// A pending message box shows once. A classic page cannot answer a confirm or an input
			// box (their answer comes back through RD3): their text shows as a message too.
			if (AlertMessage().stringValue().Length > 0)
			{
				WriteStr("<script type=\"text/javascript\">alert(" + Glb.JSEncode(AlertMessage().stringValue()) + ");</script>");
				set_AlertMessage(new IDVariant());
				set_AlertType(Glb.ALERT_NONE);
			}
			// A file to show (a printed book, an export) opens in a window of its own, or in this one.
			if (RedirectTo().stringValue().Length > 0)
			{
				WriteStr("<script type=\"text/javascript\">" + (RedirectNewWindow() ? "OpenDoc(" + Glb.JSEncode(RedirectTo().stringValue()) + ",'','');" : "location.href=" + Glb.JSEncode(RedirectTo().stringValue()) + ";") + "</script>");
				set_RedirectTo(new IDVariant());
			}
			// The PDF print queue
			WriteStr("<script type=\"text/javascript\">");
			RenderPDFPrints();
			WriteStr("</script>");
			WriteStr("</body></html>");
		}

		/// <summary>
		/// The desktop: caption on top; menu and form list on the left; on the right the error
		/// page when the request ended in an error, else the active form.
		/// </summary>
		public override void RenderPageTable()
		{
			WriteStr("<table class=Desktop cellspacing=0 cellpadding=0>");
			WriteStr("<tr><td colspan=2 class=Header id=Header>" + Glb.HTMLEncode(Caption().stringValue()) + "</td></tr>");
			WriteStr("<tr><td class=LeftBar>");
			if (CmdObj.IsMenuPresent())
			{
				WriteStr("<table class=Menu id=Menu cellspacing=0 cellpadding=0>");
				CmdObj.RenderMenu();
				WriteStr("</table>");
			}
			WriteStr("<table class=FormListTable cellspacing=0 cellpadding=0>");
			RenderFormList();
			WriteStr("</table>");
			WriteStr("</td><td class=MainArea>");
			if (ErrObj.IsError())
				ErrObj.Render();
			else if (ActiveForm() != null)
				ActiveForm().Render();
			WriteStr("</td></tr></table>");
		}
	}
}
