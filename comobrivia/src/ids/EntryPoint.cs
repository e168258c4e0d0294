using System;
using System.Collections;
using System.Threading;
using System.Web;


namespace com.obrivia.ids
{
	/**
	<summary>Rappresenta i dati di movimento e orientamento inviati dal dispositivo</summary>
	*/
	public class IDDeviceMotion
	{
		/// <summary>
		/// Each field starts as an empty IDVariant, so a reading read before init runs is empty
		/// rather than null.
		/// </summary>
		public IDVariant
			AlphaOrientation = new IDVariant(),
			BetaOrientation = new IDVariant(),
			GammaOrientation = new IDVariant(),

			XAcceleration = new IDVariant(),
			YAcceleration = new IDVariant(),
			ZAcceleration = new IDVariant(),

			XGAcceleration = new IDVariant(),
			YGAcceleration = new IDVariant(),
			ZGAcceleration = new IDVariant(),

			AlphaRotationRate = new IDVariant(),
			BetaRotationRate = new IDVariant(),
			GammaRotationRate = new IDVariant(),

			CompassHeading = new IDVariant(),
			CompassAccuracy = new IDVariant(),

			MilliSecondsTime = new IDVariant();
		/// <summary>
		/// Fields are read in a fixed order from a "|" separated string: acceleration, acceleration
		/// with gravity, rotation rate, orientation, compass heading and accuracy, then time.
		/// Reordering these lines breaks the match with what the client sends.
		/// </summary>
		public void init(string pars)
		{
			StringTokenizer anSt = new StringTokenizer();
			anSt.setString(new IDVariant(pars), new IDVariant("|"));
			XAcceleration = anSt.next();
			// Every reading but the time is converted with type 2, the time with type 1.
			XAcceleration.changeType(2);
			YAcceleration = anSt.next();
			YAcceleration.changeType(2);
			ZAcceleration = anSt.next();
			ZAcceleration.changeType(2);

			XGAcceleration = anSt.next();
			XGAcceleration.changeType(2);
			YGAcceleration = anSt.next();
			YGAcceleration.changeType(2);
			ZGAcceleration = anSt.next();
			ZGAcceleration.changeType(2);

			AlphaRotationRate = anSt.next();
			AlphaRotationRate.changeType(2);
			BetaRotationRate = anSt.next();
			BetaRotationRate.changeType(2);
			GammaRotationRate = anSt.next();
			GammaRotationRate.changeType(2);

			AlphaOrientation = anSt.next();
			AlphaOrientation.changeType(2);
			BetaOrientation = anSt.next();
			BetaOrientation.changeType(2);
			GammaOrientation = anSt.next();
			GammaOrientation.changeType(2);
			CompassHeading = anSt.next();
			CompassHeading.changeType(2);
			CompassAccuracy = anSt.next();
			CompassAccuracy.changeType(2);

			MilliSecondsTime = anSt.next();
			MilliSecondsTime.changeType(1);

		}

	}
	/**
	<summary>Rappresenta la posizione geografica inviata dal dispositivo</summary>
	*/
	public class IDLocation
	{
		public IDVariant
			Status = new IDVariant(),
			Latitude = new IDVariant(),
			Longitude = new IDVariant(),
			Accuracy = new IDVariant(),
			Altitude = new IDVariant(),
			AltitudeAccuracy = new IDVariant(),
			Heading = new IDVariant(),
			Speed = new IDVariant(),
			TStamp = new IDVariant();

		/**
		<summary>Inizializza l'oggetto</summary>
		<remarks>Rende disponibili da subito le variabili pubbliche della classe con i valori pervenuti dal client</remarks>
		<param name="pars">Parametri separati da |</param>
		*/

		public void init(string evtype, string pars)
		{
			// An "err" event carries only a status code in pars; the position fields keep whatever
			// they held before.
			if (evtype == "err")
			{
				Status = new IDVariant(pars);
				Status.changeType(1);
				return;
			}
			{
				// Status 0 marks a good reading; any other status comes only from an error event.
				Status = new IDVariant(0L);
				StringTokenizer anSt = new StringTokenizer();
				anSt.setString(new IDVariant(pars), new IDVariant("|"));
				Latitude = anSt.next();
				Latitude.changeType(2);
				Longitude = anSt.next();
				Longitude.changeType(2);
				Accuracy = anSt.next();
				Accuracy.changeType(2);
				Altitude = anSt.next();
				Altitude.changeType(2);
				AltitudeAccuracy = anSt.next();
				AltitudeAccuracy.changeType(2);
				Heading = anSt.next();
				Heading.changeType(2);
				Speed = anSt.next();
				Speed.changeType(2);
				TStamp = anSt.next();
				// The timestamp is the one field converted with type 3.
				TStamp.changeType(3);
			}
		}
	}
	/**
	<summary>Classe che rappresenta una zona dello schermo in cui agganciare le form</summary>
	*/

	[Serializable()]
	public sealed class ScreenZone
	{
		/// <summary>
		/// Each default here (tab visibility 2, pin shown, zone state 0, size 240, vertical
		/// behaviour 1, swipe mode 2) must match the default skipped in SetRD3Property, or a full
		/// render leaves out a value that differs from it.
		/// </summary>
		int iTabVisibility = 2,
			iPosition,
			iZoneState = 0,
			iTabPosition,
			Index;
		bool iShowPin = true;
		/// <summary>
		/// Selected form -1 stands for the hyper options and -2 for no form.
		/// </summary>
		int iSelectedForm = -2;  //-1 = HYPEROPTIONS -2 = NONE
		int iZoneSize = 240;
		bool iHasMobileMenu = false;
		int iVerticalBehaviour = 1;
		int iSwipeMode = 2;

		public WebEntryPoint MainFrm;
		private bool RD3Changed;
		/// <summary>
		/// One bit per property index 0 to 9 used by SetRD3Property; a new property needs a bigger
		/// array.
		/// </summary>
		private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(10);

		/// <summary>
		/// Position and tab position are set through their setters so that both are flagged as
		/// changed on the first render.
		/// </summary>
		public ScreenZone(WebEntryPoint p, int idx, int pos, int tabPos)
		{
			set_Position(pos);
			set_TabPosition(tabPos);
			MainFrm = p;
			Index = idx;
			if (MainFrm.IsMobile())
			{
				// On mobile the size starts at -10, not 240, so a full render always sends it.
				iZoneSize = -10;
				// Menu types 1 and 5 put the mobile menu in zone position 2, types 2 and 6 in
				// position 3.
				if ((MainFrm.MenuType == 1) ||
					(MainFrm.MenuType == 5))
				{
					if (iPosition == 2)
					{
						iHasMobileMenu = true;
					}
				}
				if ((MainFrm.MenuType == 2) ||
					(MainFrm.MenuType == 6))
				{
					if (iPosition == 3)
					{
						iHasMobileMenu = true;
					}
				}
				if (iHasMobileMenu)
				{
					// A zone holding the mobile menu starts with the hyper options selected.
					iSelectedForm = -1;
					iVerticalBehaviour = 2;
				}
				if ((iPosition == 4) ||
					(iPosition == 5))
				{
					iVerticalBehaviour = 3;
				}

			}

		}
		public int Position()
		{
			return iPosition;
		}
		public void set_Position(int pos)
		{
			iPosition = pos;
			RD3Change(0);
		}
		public int TabVisibility()
		{
			return iTabVisibility;
		}
		public void set_TabVisibility(int vis)
		{
			iTabVisibility = vis;
			RD3Change(1);
		}
		public bool ShowPin()
		{
			return iShowPin;
		}
		public void set_ShowPin(bool show)
		{
			iShowPin = show;
			RD3Change(2);
		}
		public int ZoneState()
		{
			return iZoneState;
		}
		/// <summary>
		/// The state is stored and flagged as changed with no range check.
		/// </summary>
		public void set_ZoneState(int state)
		{
			{
				iZoneState = state;
				RD3Change(3);
			}
		}
		public int SelectedForm()
		{
			return iSelectedForm;
		}
		/// <summary>
		/// Besides storing the index, this activates the first form in the stack with that index;
		/// -1 and -2 match no form, so nothing is activated.
		/// </summary>
		public void set_SelectedForm(int frm)
		{
			iSelectedForm = frm;
			RD3Change(4);
			foreach (WebForm c in MainFrm.StackForm)
			{
				if (c.FormIdx == frm)
				{
					c.Form_Activate();
					c.SubForm_Activate();
					break;
				}
			}
		}
		public int ZoneSize()
		{
			return iZoneSize;
		}
		public void set_ZoneSize(int size)
		{
			iZoneSize = size;
			RD3Change(5);
		}
		public int VerticalBehaviour()
		{
			return iVerticalBehaviour;
		}
		public void set_VerticalBehaviour(int behave)
		{
			iVerticalBehaviour = behave;
			RD3Change(6);
		}
		public int TabPosition()
		{
			return iTabPosition;
		}
		public void set_TabPosition(int pos)
		{
			iTabPosition = pos;
			RD3Change(7);
		}
		public int SwipeMode()
		{
			return iSwipeMode;
		}
		/// <summary>
		/// Swipe mode uses bit 9; bit 8 is the mobile menu flag, which has no setter and is sent
		/// only on a full render.
		/// </summary>
		public void set_SwipeMode(int mode)
		{
			iSwipeMode = mode;
			RD3Change(9);
		}

		/// <summary>
		/// Only docked forms whose dock type equals this zone's position are returned, in stack
		/// order.
		/// </summary>
		public IDArray GetForms()
		{
			IDArray retv = new IDArray();
			foreach (WebForm c in MainFrm.StackForm)
			{
				if (c.Docked && c.DockType == Position())
				{
					retv.add_Object(c);
				}
			}
			return retv;
		}
		/// <summary>
		/// With no docked forms the selection falls back to -1 when the zone holds the mobile menu,
		/// else -2; otherwise the first docked form is chosen.
		/// </summary>
		public void ActivateNextForm()
		{
			IDArray a = GetForms();
			if (a.Size() == 0)
			{
				if (iHasMobileMenu)
				{
					set_SelectedForm(-1);
				}
				else
				{
					set_SelectedForm(-2);
				}
				return;
			}
			set_SelectedForm(((WebForm)(a.get_Object(new IDVariant(0L)))).FormIdx);
		}
		/// <summary>
		/// A form already docked here is left as is.
		/// </summary>
		public void AddForm(WebForm frm)
		{
			foreach (WebForm c in MainFrm.StackForm)
			{
				if (c.Docked && c.DockType == Position() && c.FormIdx == frm.FormIdx)
				{
					return;
				}
			}
			// When the form is docked in another zone it moves here, and that zone picks another
			// form only if the moved form was its selected one.
			if (frm.Docked && frm.DockType != Position())
			{
				ScreenZone z = MainFrm.ScreenZone(frm.DockType);
				bool b_active = false;
				if (z.SelectedForm() == frm.FormIdx)
				{
					b_active = true;
				}
				frm.DockType = Position();
				frm.RD3Change(4);
				if (b_active)
				{
					z.ActivateNextForm();
				}
			}
			else
			{
				// An undocked form becomes docked and flags the docked and dock type changes. The
				// main window then picks its next active form, since this one has left it.
				frm.Docked = true;
				frm.DockType = Position();
				frm.RD3Change(3);
				frm.RD3Change(4);
				MainFrm.ActivateNextForm();
			}
			// The new form is selected only when the zone had nothing selected.
			if (SelectedForm() == -2)
			{
				this.set_SelectedForm(frm.FormIdx);
			}

		}

		public String GetRD3Ident()
		{
			return GetRD3Name() + ":" + Index;
		}
		internal String GetRD3Name()
		{
			return "scz";
		}
		internal void RD3Change(int idx)
		{
			RD3Change(idx, true);
		}
		internal void RD3Change(int idx, bool value)
		{
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}
		/// <summary>
		/// A full render writes an "scz" element with every property that differs from its default.
		/// Otherwise a "chg" element is written only when something changed, and it carries only
		/// the flagged properties. The flags are cleared either way. Returns whether anything had
		/// changed, not whether a node was written.
		/// </summary>
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
		{
			XMLNode tnode = null;
			if (fulltree)
				tnode = pnode.AddNewElement(GetRD3Name());
			if (tnode == null && RD3Changed)
			{
				tnode = pnode.AddNewElement("chg");
			}
			if (tnode != null)
			{
				tnode.SetAttribute("id", GetRD3Ident());
			}
			bool retv = RD3Changed;
			if (fulltree || RD3Changed)
			{
				for (int i = 0; i < RD3PropChg.Length; i++)
				{
					if (RD3PropChg[i] || fulltree)
					{
						SetRD3Property(i, tnode, fulltree);
					}
				}
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}
			return retv;
		}

		/// <summary>
		/// When nodef is true a property equal to its default is not written; position, selected
		/// form and tab position are always written.
		/// </summary>
		public void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch (idx)
			{

				case 0:
					t.SetAttribute("pos", Convert.ToString(iPosition));
					break;
				case 1:
					if (iTabVisibility == 2)
					{
						if (nodef)
							return;
					}
					t.SetAttribute("tvs", Convert.ToString(iTabVisibility));
					break;
				case 2:
					if (iShowPin == true)
					{
						if (nodef)
							return;
					}
					t.SetAttribute("spn", iShowPin ? "1" : "0");
					break;
				case 3:
					if (iZoneState == 0)
					{
						if (nodef)
							return;
					}
					t.SetAttribute("zst", Convert.ToString(iZoneState));
					break;
				case 4:
					t.SetAttribute("sel", Convert.ToString(iSelectedForm));
					break;
				case 5:
					if (iZoneSize == 240)
					{
						if (nodef)
							return;
					}
					t.SetAttribute("siz", Convert.ToString(iZoneSize));
					break;
				case 6:
					if (iVerticalBehaviour == 1)
					{
						if (nodef)
							return;
					}
					t.SetAttribute("vbh", Convert.ToString(iVerticalBehaviour));
					break;
				case 7:
					t.SetAttribute("tps", Convert.ToString(iTabPosition));
					break;
				case 8:
					if (iHasMobileMenu == false)
					{
						if (nodef)
							return;
					}
					t.SetAttribute("hmm", iHasMobileMenu ? "1" : "0");
					break;
				case 9:
					if (iSwipeMode == 2)
					{
						if (nodef)
							return;
					}
					t.SetAttribute("swm", Convert.ToString(iSwipeMode));
					break;

			}
		}

	}

	/**
	<summary>Classe per la gestione delle sessioni server indipendenti</summary>
	<remarks>
	Una sessione server pu essere avviate chiamando il metodo StartSession specificando il
	nome della sessione.
	La sessione stessa  un oggetto indipendente dal thread del gestore delle connessioni che
	esegue gli eventi predefiniti dei timers e/o di WebEntryPoint.OnSessionStart(..)
	<p>E' possibile comunicare con la sessione chiamando il metodo SendMessage a cui viene
	passato un messaggio ed eventulamente degli argomenti.</p>
	<p>Per distruggere una sessione basta chiamare il metodo EndSession passando il nome
	della sessione.</p>
	
	</remarks>
	*/
	public class ServerSessionManager
	{
		/**
		<summary>Raccoglie le sessioni esistenti</summary>
		<remarks>ServerSessions // Name of ServerSession -&gt; ServerSession</remarks>
		*/
		private System.Collections.Hashtable ServerSessions = new System.Collections.Hashtable();

		/// <summary>
		/// The lock is reentrant, so callers already holding it can call this.
		/// </summary>
		internal ServerSession GetSessionByName(String SessionName)
		{
			lock (ServerSessions)
			{
				return (ServerSession)ServerSessions[SessionName];
			}
		}
		/**
		<summary>Avvia una sessione server</summary>
		<remarks>
		Avvia una sessione con un nome specificato; la sessione  un oggetto webEntryPoint
		indipendente dal gestore delle connessioni che vengono generate
		dal client per poter svolgere eventi periodici o attivati su sendMessage.
		</remarks>
		<param name="SessionName">Nome della sessione</param>
		<returns>True se la sessione  stata avviata dalla chiamata corrente</returns>
		*/
		public bool StartSession(WebEntryPoint w, String SessionName)
		{
			return StartSession(w, SessionName, "");
		}
		/// <summary>
		/// The session is built from the application object, not from w. Creating it and adding it
		/// happen under one lock, so two callers with the same name cannot both start it.
		/// </summary>
		public bool StartSession(WebEntryPoint w, String SessionName, String QueryString)
		{
			IWebEntryPoint anIwep = w.GetApplication();
			if ((anIwep is WebEntryPoint) == false)
			{
				anIwep.getDTTObj().AddMsg(1, "", 444, "ServerSessionManager.StartSession", "Can't start a session from something that is not a web application");
				return false;
			}
			lock (ServerSessions)
			{
				ServerSession TheSession = GetSessionByName(SessionName);
				if (TheSession != null)
				{
					//Already exists
					return false;
				}
				//Create a new one
				TheSession = new ServerSession((WebEntryPoint)anIwep, SessionName, QueryString);
				ServerSessions.Add(SessionName, TheSession);
				TheSession.Start();
				return true;

			}

		}

		/**
		<summary>Distrugge una sessione server</summary>
		<param name="SessionName">Nome della sessione</param>
		<returns>True se la sessione  stata terminata dalla chiamata corrente</returns>
		*/
		public bool EndSession(String SessionName)
		{
			return EndSession(SessionName, false);
		}
		/**
		<summary>Distrugge una sessione server (anche forzatamente)</summary>
		<param name="SessionName">Nome della sessione</param>
		<param name="Kill">True se la sessione deve essere terminata anche forzatamente</param>
		<returns>True se la sessione  stata terminata dalla chiamata corrente</returns>
		*/
		public bool EndSession(String SessionName, bool Kill)
		{
			lock (ServerSessions)
			{
				ServerSession TheSession = GetSessionByName(SessionName);
				if (TheSession != null) {
					TheSession.Stop(Kill);
					return true;
				}
				else {
					return false;
				}
			}
		}
		/**
		<summary>Distrugge tutte le sessioni di questo gestore (chiamata nella _WebEntryPoint)</summary>
		*/
		public void Terminate()
		{
			lock (ServerSessions)
			{
				foreach (String s in ServerSessions.Keys)
				{
					EndSession(s, true);
				}
			}
		}
		public void RemoveSession(String SessionName)
		{
			lock (ServerSessions)
			{
				ServerSessions.Remove(SessionName);
			}
		}
		/**
		<summary>Verifica l'esistenza di una sessione server</summary>
		*/
		public bool ExistsSession(String SessionName)
		{
			return GetSessionByName(SessionName) != null;
		}
		/**
		<summary>Invia un messaggio ad una sessione</summary>
		<param name="Msg">Messaggio</param>
		<param name="Args">Array di argomenti</param>
		<returns>Eventuale variabile di ritorno</returns>
		*/
		public IDVariant SendMessage(String FromSessionName, String ToSessionName, String Msg, IDArray Args)
		{
			ServerSession TheSession = GetSessionByName(ToSessionName);
			if (TheSession != null)
			{
				return TheSession.SendMessage(FromSessionName, Msg, Args);
			}
			return new IDVariant(); //ToSessionName not found
		}
		/**
		<summary>Ritorna la percentuale di avanzamento di una sessione</summary>
		<param name="SessionName">Nome della sessione</param>
		<returns>-1 se la sessione non esiste oppure la percentuale di avanzamento</returns>
		*/
		public float GetProgress(String SessionName)
		{
			return GetProgress(SessionName, false);
		}
		/**
		<summary>Ritorna la percentuale di avanzamento di una sessione</summary>
		<param name="SessionName">Nome della sessione</param>
		<param name="Abort">True se l'operazione di progressBar in corso deve essere interrotta</param>
		<returns>-1 se la sessione non esiste oppure la percentuale di avanzamento</returns>
		*/
		public float GetProgress(String SessionName, bool Abort)
		{
			ServerSession TheSession = GetSessionByName(SessionName);
			if (TheSession != null)
			{
				return TheSession.GetProgress(Abort);
			}
			return -1;
		}
		/**
		<summary>Imposta la priorit della sessione a LowPriority</summary>
		<param name="SessionName">Nome della sessione</param>
		*/
		public void SetLowPriority(String SessionName)
		{
			SetLowPriority(SessionName, true);
		}
		/**
		<summary>Imposta la priorit della sessione a LowPriority</summary>
		<param name="SessionName">Nome della sessione</param>
		<param name="low">True se la sessione deve avere priorit low, False se normale</param>
		*/
		public void SetLowPriority(String SessionName, bool low)
		{
			ServerSession TheSession = GetSessionByName(SessionName);
			if (TheSession != null)
			{
				TheSession.SetLowPriority(low);
			}
		}
	}

	/**
	<summary>Classe di utilit per la gestione delle sessioni server</summary>
	*/
	class ServerSession
	{
		public WebEntryPoint MainFrm;
		public String SessionName = "";
		private bool Unloading;
		private Thread th;
		private String iMessage;
		private IDArray iArgs;
		private String iFromSessionName = "";
		private IDVariant iResult = new IDVariant();

		public ServerSession(WebEntryPoint w, String Name, String QueryString)
		{
			SessionName = Name;
			// A query string of "§" makes the session run on the given entry point instead of a
			// new one.
			if (QueryString != null && QueryString.Equals("§")) {
				MainFrm = w;
			}
			else
			{
				MainFrm = w.CreateWEP();
				MainFrm.SessionQueryString = QueryString;
				// The new entry point has no request of its own: it runs in the site of w, whose
				// context Init reads the trace manager from.
				MainFrm.set_Parent(w.Parent());
				MainFrm.RealPath = w.RealPath;
				MainFrm.AppPath = w.AppPath;
				MainFrm.AppName = w.AppName;
				MainFrm.set_TempPath(w.TempPath());
			}
			// SessionName has to be set before Init runs HandleRequest on the new thread.
			MainFrm.SessionName = SessionName; // needed but must be set before Init() is called
		}
		public void Start()
		{
			th = new Thread(new ThreadStart(Init));
			th.Start();
		}
		public void Stop(bool Kill)
		{
			Unloading = true;
			if (Kill)
			{
				th.Abort();
			}
		}
		private void Init()
		{
			TraceManager TheTraceManager = null;
			try
			{
			// On a background thread HttpContext.Current may be null, so the entry point's stored
			// context is used to reach the trace manager.
			HttpContext anHContext = (HttpContext.Current != null) ? HttpContext.Current : MainFrm.Parent();
			lock (anHContext.Application)
			{
				TheTraceManager = (TraceManager)anHContext.Application.Get("$TraceManager$");
			}
			if (TheTraceManager != null)
				TheTraceManager.BeginRequest("SS-" + SessionName, MainFrm);
			MainFrm.HandleRequest(null, null);
			if (TheTraceManager != null)
				TheTraceManager.EndRequest("SS-" + SessionName);

			// Each loop pass runs the timers and at most one message, then sleeps 50 ms. An
			// exception is logged and the loop goes on, so only Unloading or an abort ends it.
			while (!Unloading)
			{
				try {
					if (TheTraceManager != null)
						TheTraceManager.BeginRequest("SS-" + SessionName, MainFrm);
					MainFrm.DTTObj.AddRequest(MainFrm);
					MainFrm.DTTObj.SetRequestName("Session Tick", "Server Session Tick", 10);
					MainFrm.TimerObj.Tick(MainFrm);
					HandleMessage();
					MainFrm.UpdateIMDBState();
					MainFrm.CloseAllDBConnections();

					// A tick that recorded nothing is dropped, so idle ticks do not fill the
					// trace.
					if (MainFrm.DTTObj.IsEmptyRequest())
					{
						MainFrm.DTTObj.CancelRequest();
					}
					else
					{
						MainFrm.DTTObj.EndRequest();
					}

					if (TheTraceManager != null)
						TheTraceManager.EndRequest("SS-" + SessionName);
					Thread.Sleep(50);
				}
				catch (Exception exc)
				{
					MainFrm.DTTObj.AddException("", "ServerSession.Init", "Exception during Init: ", exc);
					MainFrm.DTTObj.EndRequest();
					if (TheTraceManager != null)
						TheTraceManager.EndRequest("SS-" + SessionName);
					Thread.Sleep(50);
				}

			}
			}
			catch(Exception exc)
			{
					MainFrm.DTTObj.AddException("", "ServerSession.Init", "Exception during Init (2): ", exc);
				}
			finally
			{
				// The entry point is shut down however the thread ends, including after an abort.
				MainFrm._WebEntryPoint();
				if (TheTraceManager != null)
					TheTraceManager.EndSession("SS-" + SessionName);

			}

		}
		/// <summary>
		/// Only one message can be queued at a time: a result whose type is not 0 means the slot is
		/// taken. The caller gets the shared result object and reads the outcome from it later.
		/// </summary>
		public IDVariant SendMessage(String FromSessionName, String Msg, IDArray Args)
		{
			lock (iResult)
			{
				if (iResult.Type != 0)
				{
					//Another message is in queue
					return new IDVariant();
				}
				iMessage = Msg;
				iArgs = Args;
				iFromSessionName = FromSessionName;


				iResult.set(new IDVariant(0L));
				return iResult;
			}
		}
		public float GetProgress(bool Abort)
		{
			return MainFrm.ProgrBar.GetProgress(Abort);
		}
		public void SetLowPriority()
		{
			SetLowPriority(true);
		}
		public void SetLowPriority(bool low)
		{
			th.Priority = ((low == true) ? ThreadPriority.Lowest : ThreadPriority.Normal);
		}

		private void HandleMessage()
		{

			lock (iResult)
			{
				// Value 0 marks a queued message. It is set to -1 under the lock before handling
				// starts, so a new SendMessage is turned away while this one runs.
				if (iResult.Type == 1 && iResult.Equals(new IDVariant(0L)) && iMessage != null)
				{
					//Message in progress
					iResult.set(new IDVariant(-1L));
				}
				else
				{
					//No message to handle
					return;
				}
			}
			IDVariant result = new IDVariant();
			MainFrm.DTTObj.SetRequestName("Session Message " + iMessage, "Handle Session Message " + iMessage, 50);
			try
			{
				// The DTT message expects the entry point in argument 0 and a string in argument
				// 1.
				if (iMessage.Equals(Glb.ITEM_DTT))
				{
					ArrayList a = iArgs.GetNative();
					MainFrm.DTTObj.Render((WebEntryPoint)a[0], ((IDVariant)a[1]).stringValue());
					result = new IDVariant(1L);	//ok
				}
				else
				{
					MainFrm.DTTObj.AddMsg(3, "", 400, "MainFrm.OnSessionMessage", "Firing OnSessionMessage event");
					MainFrm.DTTObj.AddParameter("", "", "SessionName", iFromSessionName);
					MainFrm.DTTObj.AddParameter("", "", "Message", iMessage);
					MainFrm.DTTObj.AddParameter("", "", "Parameters.Count", iArgs.Size());
					MainFrm.DTTObj.AddParameter("", "", "Result", result);
					MainFrm.OnSessionMessage(new IDVariant(iFromSessionName), new IDVariant(iMessage), iArgs, result);
					// A handler that leaves the result empty counts as success, 1.
					if (result.Type == 0)
					{
						//result is void --> ok
						result = new IDVariant(1L);	//ok
					}
				}
			}
			catch (Exception ex)
			{
				result = new IDVariant(2L);	//exception
				MainFrm.DTTObj.AddException("", "MainFrm.OnSessionMessage", "Exception while handling message", ex);
			}
			// The result is written only if it still holds -1.
			lock (iResult)
				if (iResult.Equals(new IDVariant(-1L)))
				{
					//No new message arrived, else the result would be lost

					iResult.set(result);
				}
		}
	}
}
