using System;
using System.Web.Configuration;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The debug engine (DTT) of the example: its levels and its database come from the appSettings
	/// DTTLevel, DTTMsgLevel, DTTTrace, DTTTest, DTTHelp and DTTDB (web.config). With a level above 0
	/// the debug window (?WCI=IWDTT) shows the session's requests; with DTTTest the requests are
	/// recorded as test steps (a recording starts with ?WCI=IWApp&amp;WCE=SID&lt;session&gt;) and
	/// replayed by ?WCI=IWTest; DTTHelp allows help sessions (?WCI=IWHelp). Recorded sessions are
	/// kept in DTTDB, a MariaDB database (the engine reads new ids back with @@IDENTITY; example/dtt_mysql.sql).
	/// </summary>
	public partial class App
	{
		/// <summary>
		/// The debug engine's database, null when the appSetting "DTTDB" is missing.
		/// </summary>
		public IDBObject DttDB;

		private void InitDtt()
		{
			System.Collections.Specialized.NameValueCollection s = WebConfigurationManager.AppSettings;
			DTTObj.Init(new IDVariant(s["DTTLevel"] ?? "0").intValue(), new IDVariant(s["DTTMsgLevel"] ?? "0").intValue(),
				"true".Equals(s["DTTTrace"]), "true".Equals(s["DTTTest"]), "true".Equals(s["DTTHelp"]), this);
			if (s["DTTDB"] != null)
			{
				DttDB = new IDBObject(s["DTTDB"], "", "", Glb.DBT_MYSQL5);
				DTTObj.InitDB(DttDB.GetDB(), Glb.DBC_MYSQL);
			}
		}
	}
}
