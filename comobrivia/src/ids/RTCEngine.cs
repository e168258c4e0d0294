using System;
using System.Collections;

namespace com.obrivia.ids
{
	/// <summary>
	/// Run-time customisation and translations. When Enabled and DB are set, the texts of the
	/// constants (RTC_Constants) and the settings of the objects of each form (RTC_Forms,
	/// RTC_Panels, RTC_PanelFields, ...) are read from the customisation tables; each RTC_ table
	/// has the design values keyed by RTC_Guid (RTC_Form is the guid of the form the row belongs
	/// to, or of the application for the constants), and its RTCU_ twin holds the values changed
	/// for a language, group and user (RTC_Language, RTC_Group, RTC_User), which win over the
	/// design ones where they are not NULL. Otherwise every call answers the default it is given.
	/// </summary>
	[Serializable()]
	public class RTCEngine
	{
		public bool Enabled = false;
		public IDConnection DB = null;
		public string AppGuid = "";
		public string PrjGuid = "";
		public WebEntryPoint MainFrm = null;

		private Hashtable FormData = new Hashtable();	// RTCData by form guid
		private RTCData ActForm = null;
		private Hashtable Consts = null;				// constant text by guid
		private string ConstsKey = null;				// language/group/user the constants were read for

		public RTCEngine()
		{
		}

		// ======== CONSTANTS ========

		public string GetConst(string Guid, string Default)
		{
			return GetConst(Guid, Default, false);
		}

		/// <summary>
		/// The text of a constant for the current language; HtmlEncode is set by the callers that
		/// write it into HTML.</summary>
		public string GetConst(string Guid, string Default, bool HtmlEncode)
		{
			string s = FindConst(Guid);
			if (s == null)
				s = Default;
			return (HtmlEncode && s != null) ? Glb.HTMLEncode(s) : s;
		}

		public IDVariant GetConst(string Guid, IDVariant Default)
		{
			return GetConst(Guid, Default, false);
		}

		public IDVariant GetConst(string Guid, IDVariant Default, bool HtmlEncode)
		{
			string s = FindConst(Guid);
			if (s == null)
				return HtmlEncode ? new IDVariant(Glb.HTMLEncode(Default)) : Default;
			return new IDVariant(HtmlEncode ? Glb.HTMLEncode(s) : s);
		}

		public int GetConst(string Guid, int Default)
		{
			string s = FindConst(Guid);
			int v;
			if (s != null && Int32.TryParse(s.Trim(), out v))
				return v;
			return Default;
		}

		public bool GetConst(string Guid, bool Default)
		{
			string s = FindConst(Guid);
			if (s == null || s.Trim().Length == 0)
				return Default;
			s = s.Trim().ToUpper();
			return s.Equals("Y") || s.Equals("-1") || s.Equals("1") || s.Equals("TRUE");
		}

		/// <summary>Answers null when the constant is not customised.</summary>
		private string FindConst(string Guid)
		{
			if (!Enabled || DB == null || Guid == null)
				return null;
			string key = Language() + "|" + Group() + "|" + User();
			if (Consts == null || !key.Equals(ConstsKey))
			{
				Hashtable c = new Hashtable();
				IDCachedRowSet rs = LoadRows("Constants", "(RTC_Form = ? or RTC_Form is NULL)", AppGuid);
				if (rs == null)
					return null;	// not readable now: the next call tries again
				for (rs.MoveFirst(); !rs.EOF(); rs.MoveNext())
				{
					IDVariant v = rs.Get("RTC_Value");
					if (v.Type != IDVariant.NULL)
						c[rs.Get("RTC_Guid").stringValue()] = v.stringValue();
				}
				Consts = c;
				ConstsKey = key;
			}
			return (string)Consts[Guid];
		}

		// ======== ROWSETS ========

		/// <summary>
		/// The rows of the customisation table RTC_Table that belong to the form FormGuid, each with
		/// the values changed for the current language, group and user.</summary>
		public IDCachedRowSet LoadRS(string Table, string FormGuid)
		{
			return LoadRows(Table, "RTC_Form = ?", FormGuid);
		}

		private IDCachedRowSet LoadRows(string Table, string Filter, string FilterValue)
		{
			if (!Enabled || DB == null)
				return null;
			try
			{
				if (MainFrm != null)
					MainFrm.OpenConnection(DB);
				ArrayList p = new ArrayList();
				p.Add(new IDVariant(FilterValue));
				IDCachedRowSet rs = new IDCachedRowSet();
				rs.setCommand("select * from RTC_" + Table + " where " + Filter + " order by RTC_Parent, RTC_Sequence");
				rs.execute(p, DB);
				//
				// values changed for this language, group and user
				p = new ArrayList();
				p.Add(new IDVariant(Language()));
				p.Add(new IDVariant(Group()));
				p.Add(new IDVariant(User()));
				IDCachedRowSet us = new IDCachedRowSet();
				us.setCommand("select * from RTCU_" + Table + " where RTC_Language = ? and RTC_Group = ? and RTC_User = ?");
				us.execute(p, DB);
				for (us.MoveFirst(); !us.EOF(); us.MoveNext())
				{
					if (!SearchObject(rs, us.Get("RTC_Guid").stringValue()))
						continue;
					for (int i = 1; i <= us.GetNumFields(); i++)
					{
						string col = us.GetName(i);
						if (col.Equals("RTC_Guid", StringComparison.OrdinalIgnoreCase) || col.Equals("RTC_Language", StringComparison.OrdinalIgnoreCase)
							|| col.Equals("RTC_Group", StringComparison.OrdinalIgnoreCase) || col.Equals("RTC_User", StringComparison.OrdinalIgnoreCase))
							continue;
						IDVariant v = us.Get(i);
						if (v.Type != IDVariant.NULL && rs.findColumn(col) != -1)
							rs.Set(col, v);
					}
				}
				rs.MoveFirst();
				return rs;
			}
			catch (Exception e)
			{
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_ERROR, "", 116, "RTCEngine.LoadRS", "Cannot read the customisation table RTC_" + Table + ": " + e.Message);
				return null;
			}
		}

		/// <summary>Positions RS on the row of the object Guid; false when there is none.</summary>
		public bool SearchObject(IDCachedRowSet RS, string Guid)
		{
			if (RS == null || Guid == null || Guid.Length == 0)
				return false;
			for (RS.MoveFirst(); !RS.EOF(); RS.MoveNext())
			{
				if (RS.Get("RTC_Guid").stringValue().Equals(Guid))
					return true;
			}
			return false;
		}

		private string Language()
		{
			return (MainFrm != null && MainFrm.RolObj != null) ? MainFrm.RolObj.glbLanguage : ".";
		}

		private int Group()
		{
			return (MainFrm != null && MainFrm.RolObj != null) ? MainFrm.RolObj.glbGroup : 0;
		}

		private int User()
		{
			return (MainFrm != null && MainFrm.RolObj != null) ? MainFrm.RolObj.glbUserID : 0;
		}

		// ======== FORMS ========

		/// <summary>Makes the form FormGuid the one the Configure calls apply to.</summary>
		public void SelectForm(string FormGuid)
		{
			ActForm = null;
			if (!Enabled || DB == null || FormGuid == null || FormGuid.Length == 0)
				return;
			string key = FormGuid + "|" + Language() + "|" + Group() + "|" + User();
			ActForm = (RTCData)FormData[key];
			if (ActForm == null)
			{
				ActForm = new RTCData(this, FormGuid);
				ActForm.Load(FormGuid);
				FormData[key] = ActForm;
			}
			ActForm.Reset();
		}

		/// <summary>Reads again the fields of the form f, after they were saved.</summary>
		public void ReloadFields(WebForm f)
		{
			SelectForm(f.RTCGuid);
			if (ActForm != null)
				ActForm.ReloadFields(f.RTCGuid);
		}

		public void ConfigureForm(WebForm f)
		{
			if (ActForm != null) ActForm.ConfigureForm(f, f.MainFrm);
		}

		public void ConfigurePanel(WebForm f, IDPanel p)
		{
			if (ActForm != null) ActForm.ConfigurePanel(f, p, f.MainFrm);
		}

		public void ConfigureTree(WebForm f, ATree p)
		{
			if (ActForm != null) ActForm.ConfigureTree(f, p, f.MainFrm);
		}

		public void ConfigureTabbed(WebForm f, OTabView p)
		{
			if (ActForm != null) ActForm.ConfigureTabbed(f, p, f.MainFrm);
		}

		public void ConfigureGraph(WebForm f, AGraph p)
		{
			if (ActForm != null) ActForm.ConfigureGraph(f, p, f.MainFrm);
		}

		public void ConfigureButtonBar(WebForm f, OButBar p)
		{
			if (ActForm != null) ActForm.ConfigureButtonBar(f, p, f.MainFrm);
		}

		public void ConfigureBook(WebForm f, OBook b)
		{
			if (ActForm != null) ActForm.ConfigureBook(f, b, f.MainFrm);
		}

		public void ConfigureSubForm(WebForm f, ASubForm s)
		{
			if (ActForm != null) ActForm.ConfigureSubForm(f, s, f.MainFrm);
		}
	}
}
