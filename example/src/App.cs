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
	public class App : WebEntryPoint
	{
		// Forms
		public const int FRM_PRODUCTS = 1;
		public const int FRM_CATEGORIES = 2;
		// Command sets
		public const int CMS_MAIN = 1;
		// Commands
		public const int CMD_PRODUCTS = 1;
		public const int CMD_CATEGORIES = 2;

		/// <summary>
		/// The example's PostgreSQL database, its connection string from the appSetting "ExampleDB".
		/// </summary>
		public IDBObject ExampleDB;

		public App()
		{
			IDVer = "21.5.8300";
			iParamsObj = new Params();
			ParamsObj().MAX_FORMS = 60;
			ParamsObj().MAX_COMMAND_SETS = 10;
			ParamsObj().MAX_COMMANDS = 60;
			ParamsObj().MAX_INDICATORS = 5;
			ParamsObj().MAX_TIMERS = 5;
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

			set_Caption(new IDVariant("Obrivia Example"));
			InitCommands();
			InitRoles();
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
			ACommand cms = new ACommand();
			cms.Index = CMS_MAIN;
			cms.iGuid = "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C01";
			cms.Code = "MainMenu";
			cms.Caption = "Archives";
			cms.ToolTip = "The example's archives";
			cms.IsCmdSet = true;
			cms.IsMenu = true;
			cms.Level = 1;
			cms.Expanded = true;
			cms.SetNumCommands(2);
			cms.InitStatus(true, true, false);
			CmdObj.CmdSets[CMS_MAIN] = cms;
			AddCommand(cms, CMD_PRODUCTS, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C02", "PRODUCTS", "Products", "Opens the products form");
			AddCommand(cms, CMD_CATEGORIES, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C03", "CATEGORIES", "Categories", "Opens the categories form");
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
		}

		/// <summary>
		/// The application's documents (src/Documents.cs).
		/// </summary>
		public override com.obrivia.doc.IDDocument CreateDocument(string ClassName, ArrayList compAlreadyNotified)
		{
			return Documents.Create(this, ClassName) ?? base.CreateDocument(ClassName, compAlreadyNotified);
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
			base.OpenConnection(DB);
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
			}
			if (f != null)
				f.Init(this, false, false);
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
			WriteStr("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">");
			WriteStr("<html><head>");
			WriteStr("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
			WriteStr("<title>" + GetPageTitle() + "</title>");
			WriteStr("<link rel=stylesheet type=\"text/css\" href=\"example.css\">");
			WriteStr("<script type=\"text/javascript\" src=\"example.js\"></script>");
			WriteStr("</head><body>");
			RenderPageTable();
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
