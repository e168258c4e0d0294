using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
namespace com.obrivia.ids
{
	/// <summary>
	/// The ASP.NET entry: web.config maps the application's pages to this handler, and the
	/// appSetting "Application" names the WebEntryPoint subclass that each session gets.
	/// </summary>
	public class WebHandler : IHttpHandler, IRequiresSessionState
	{
		public bool IsReusable
		{
			get { return true; }
		}

		public void ProcessRequest(HttpContext context)
		{
			HttpRequest req = context.Request;
			HttpResponse resp = context.Response;
			// The admin channel talks to the application, not to this session.
			if (req.Params["$$Message$$"] != null)
			{
				WebEntryPoint.HandleComRequest(context);
				return;
			}
			WebEntryPoint wep = (WebEntryPoint)context.Session["WEP"];
			if (wep == null)
			{
				wep = (WebEntryPoint)Activator.CreateInstance(Type.GetType(ConfigurationManager.AppSettings["Application"], true));
				context.Session["WEP"] = wep;
			}
			TraceManager tm = (TraceManager)context.Application.Get("$TraceManager$");
			lock (wep)
			{
				try
				{
					if (tm != null)
						tm.BeginRequest(context.Session.SessionID, wep);
					wep.set_Parent(context);
					wep.Request = req;
					wep.Response = resp;
					wep.AppPath = req.ApplicationPath;
					wep.AppName = Path.GetFileName(req.FilePath);
					wep.RealPath = req.PhysicalApplicationPath.TrimEnd('/', '\\');
					if (wep.ResBuf == null)
						wep.ResBuf = new StringBuilder();
					wep.OutStr = resp.OutputStream;
					wep.Out = new StreamWriter(wep.OutStr, new UTF8Encoding(false));
					wep.HandleRequest(req, resp);
					wep.DTTObj.AddRequest(wep);
					wep.BeginRequest();
					wep.BeginCompRequest();
					if (!wep.InitAppDone)
					{
						wep.InitAppDone = true;
						MethodInfo initApp = wep.GetType().GetMethod("InitApp");
						if (initApp != null)
							initApp.Invoke(wep, null);
						// The IMDB's changes of the session's start, like those of a command below, reach the forms before the page.
						wep.UpdateIMDBState();
					}
					wep.ExtractUrlParams(req);
					if (req["CMD"] != null)
					{
						wep.OnCommand(new IDVariant(req["CMD"]));
						wep.UpdateIMDBState();
					}
					string wci = req["WCI"] == null ? "" : req["WCI"];
					string wce = req["WCE"] == null ? "" : req["WCE"];
					if (!wep.WebApiObject.HandleRequest())
					{
						if (wci.Equals(Glb.ITEM_RD))
							wep.IWRD_UserEvent(wce);
						else
							wep.DispatchWCI(wci, wce);
					}
					wep.EndRequest();
					wep.EndCompRequest();
					wep.Out.Flush();
				}
				catch (Exception e)
				{
					wep.FatalErrorResponse(e);
				}
				finally
				{
					if (tm != null)
						tm.EndRequest(context.Session.SessionID);
				}
			}
		}
	}

	/// <summary>
	/// The application and session hooks; the example's Global.asax inherits this class.
	/// </summary>
	public class WebApplication : HttpApplication
	{
		protected void Application_Start(object sender, EventArgs e)
		{
			WebEntryPoint.SSManager = new ServerSessionManager();
			Application["$TraceManager$"] = new TraceManager();
		}

		protected void Session_Start(object sender, EventArgs e)
		{
			lock (WebEntryPoint.Sessions)
			{
				WebEntryPoint.Sessions[Session.SessionID] = Session;
			}
		}

		protected void Session_End(object sender, EventArgs e)
		{
			lock (WebEntryPoint.Sessions)
			{
				WebEntryPoint.Sessions.Remove(Session.SessionID);
			}
			TraceManager tm = (TraceManager)Application["$TraceManager$"];
			if (tm != null)
				tm.EndSession(Session.SessionID);
			WebEntryPoint wep = (WebEntryPoint)Session["WEP"];
			if (wep != null)
				lock (wep)
					wep._WebEntryPoint();
		}
	}
}
