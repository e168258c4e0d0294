using System;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The server-side jobs of the example (commands 36-37 of command set 4): a named server session
	/// that runs in the background (the admin channel lists and ends it: $$SessID$$ = "SS-EXAMPLE"),
	/// and a form of a component loaded from its own library (component/, examplecomp.dll in bin).
	/// </summary>
	public partial class App
	{
		public const int CMD_SERVERSESSION = 36;
		public const int CMD_COMPONENT = 37;
		/// <summary>The name of the example's server session.</summary>
		public const string SERVER_SESSION = "EXAMPLE";

		private void InitWebServices()
		{
			ACommand cms = CmdObj.CmdSets[CMS_WEB];
			AddCommand(cms, CMD_SERVERSESSION, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C48", "SERVERSESSION", "Server session", "Starts the server session EXAMPLE");
			AddCommand(cms, CMD_COMPONENT, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C49", "COMPONENT", "Component", "Opens the form of the example's component");
		}

		private void WebServicesCmdClick(int CmdIdx)
		{
			switch (CmdIdx)
			{
				case CMD_SERVERSESSION:
					if (SSManager.StartSession(this, SERVER_SESSION))
						set_AlertMessage(new IDVariant("Server session " + SERVER_SESSION + " started"));
					else
						set_AlertMessage(new IDVariant("Server session " + SERVER_SESSION + " is already running"));
					break;
				case CMD_COMPONENT:
					// The component's library names its class (the first WebEntryPoint subclass in it)
					// and its forms stand in the component's namespace.
					WebForm f = (WebForm)CreateObjFromLibrary("examplecomp.dll", "ComponentForm");
					if (f == null)
						break;
					f.Init(f.MainFrm, false, false);
					AddMultipleForm(f, false);
					ShowMultipleForm(f, Glb.FRM_MAIN, null);
					break;
			}
		}
	}
}
