/*
 * Turns exceptions raised while serving a request into user-facing error texts and writes them out
 * as HTML or as XML attributes. A table of KnownErrors rows maps a provider error code, a
 * connection type, a database operation and a context to a header, description, effect and
 * actions. The constructor creates that table with every code set to -1, and it is then filled
 * either by Init with built-in texts or by ConfigureErrorMessages from a rowset. PanelError and
 * ProcError log the exception and call GetErrorParam, which reads the code through GetErrorNumber,
 * picks a row, lets MainFrm.OnException change or drop the result, and then raises the error flag
 * and an "error" event; ShowMessage sets the same fields directly. Render and Render3 only read
 * that shared state, so one of those paths must run before them.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace com.obrivia.ids
{
	/**
	 * Class to handle a series of possible application errors received by the server.
	 * This class tries to capture all possible errors that can occur and pass understandable
	 * messages to the client browser. Additionally, this class offers support to the developer
	 * to modify the error messages without needing to recompile the project.
	 */
	[Serializable]
	public sealed class ErrorHandler
	{
		public string UnexpectedApplicationTSA = null;
		public string UnexpectedDatabaseTSA = null;
		public string KnownErrorTSA = null;

		/** This is the main array with the errors */
		internal KnownErrors[] KErrors = null;

		/** Type of error to return to the user */
		internal int TechSuppType = 0;

		/** Reference to the WebEntryPoint object */
		internal WebEntryPoint MainFrm = null;

		/// <summary>
		/// These fields hold the error currently shown. GetErrorParam and ShowMessage overwrite
		/// them, and Render, Render3 and DTTTrace read them, so each new error replaces the
		/// previous one.
		/// </summary>
		internal int ErrorNumber = 0;
		public string ErrorDescription = null;
		internal string ErrorSource = null;
		/// <summary>
		/// The connection is kept out of serialization, so it is null on a deserialized copy while
		/// the other fields survive.
		/// </summary>
		[NonSerialized]
		internal IDConnection ErrorConnection = null;
		internal int ErrorDBOper = 0;
		internal int ErrorDBType = 0;
		internal Exception ErrorException = null;
		internal string ErrorHeader = null;
		internal string ErrorEffects = null;
		internal string ErrorActions = null;
		/// <summary>
		/// Set by GetErrorParam and ShowMessage and lowered only by ClearError, which leaves the
		/// error texts in place.
		/// </summary>
		internal bool flIsError = false;
		/// <summary>
		/// True only while MainFrm.OnException runs. GetErrorParam returns at once when it is set,
		/// so an error raised inside that callback cannot overwrite the error being reported.
		/// </summary>
		internal bool Semaphore = false;

		/** Constructor */
		public ErrorHandler(WebEntryPoint p)
		{
			MainFrm = p;
			// Six rows match the six entries Init writes. Every one of the 18 code slots starts at
			// -1, which GetErrorParam reads as no code for that connection type. A row whose slots
			// all stay -1 acts as a generic fallback row.
			KErrors = new KnownErrors[6];
			for (int i = 0; i < KErrors.Length; i++) {
				KErrors[i] = new KnownErrors();
				for (int j = 0; j < 18; j++)
					KErrors[i].ErrCode[j] = -1;
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		// Public Methods

		public void Init()
		{
			// Row 0 sets no codes, so it stays generic and the fallback search in GetErrorParam
			// can pick it for any unmatched error. Each text is looked up through RTCObj.GetConst
			// by a GUID key, with the Italian text passed beside it.
			int n = 0;
			KErrors[n].Header = MainFrm.RTCObj.GetConst("334D5951-7BAD-4444-B5AB-D271A1942991", "Errore imprevisto");
			KErrors[n].Effect = MainFrm.RTCObj.GetConst("AA37ED80-4FFF-4e69-BD4F-65ECA1ADE181", "L'operazione non può essere completata.");
			KErrors[n].Actions = MainFrm.RTCObj.GetConst("FE1CECD1-2FB4-4291-B10C-FCB3093D893F",
				"1) Controlla i dati inseriti e riprova.<BR>2) Riprova più tardi.<BR>3) Richiedi supporto tecnico.");

			// Row 1 covers duplicate data. Each slot holds the code reported for this case on that
			// connection type; slots left at -1 never match.
			KErrors[++n].Header = MainFrm.RTCObj.GetConst("EB82C1FF-6FBC-41b2-8630-3A55100F9AB3", "Dati duplicati");
			KErrors[n].ErrCode[4] = 2627; // MSsql2K
			KErrors[n].ErrCode[5] = 2627; // MSsql2K
			KErrors[n].ErrCode[8] = 2627; // MSsql2K
			KErrors[n].ErrCode[9] = 2627; // MSsql2K

			KErrors[n].ErrCode[2] = 1; // Oracle
			KErrors[n].ErrCode[3] = 1; // Oracle
			KErrors[n].ErrCode[10] = 1; // Oracle
			KErrors[n].ErrCode[11] = 1; // Oracle
			KErrors[n].ErrCode[12] = 1; // Oracle

			KErrors[n].ErrCode[1] = -1605; // MS Access
			KErrors[n].ErrCode[7] = -105121349; // MS Access 2000
			KErrors[n].Description = MainFrm.RTCObj.GetConst("1A413AF1-8D5E-4906-A3CC-D3BFF0D6A2C8",
				"Esiste già un'altra riga con gli stessi dati identificativi. ");
			KErrors[n].Effect = MainFrm.RTCObj.GetConst("043D1E3B-32D8-4485-A38E-C5147F4AB4DA", "Non posso inserire o aggiornare i dati come richiesto.");
			KErrors[n].Actions = MainFrm.RTCObj.GetConst("A7B5392D-F82C-409f-AE7D-AD89A7E82E26",
				"Cambia i valori dei dati identificativi della riga e riprova.");

			KErrors[++n].Header = MainFrm.RTCObj.GetConst("7AD9B3CC-771A-4005-A242-4794C53BA7F1", "Rilevati dati collegati");
			// Rows 2 and 3 store code 547 in the same slots, so the operation tells them apart.
			// Row 2 requires DBOper 3 and comes first, so a 547 during operation 3 gives the
			// linked-data message, while a 547 during any other operation falls through to row 3.
			KErrors[n].DBOper = 3;
			KErrors[n].ErrCode[4] = 547;
			KErrors[n].ErrCode[5] = 547;// MSsql2K
			KErrors[n].ErrCode[8] = 547; // MSsql2K
			KErrors[n].ErrCode[9] = 547; // MSsql2K

			KErrors[n].ErrCode[2] = 2292; // Oracle
			KErrors[n].ErrCode[3] = 2292; // Oracle
			KErrors[n].ErrCode[10] = 2292; // Oracle
			KErrors[n].ErrCode[11] = 2292; // Oracle
			KErrors[n].ErrCode[12] = 2292; // Oracle

			KErrors[n].ErrCode[1] = -1612; // MS Access
			KErrors[n].ErrCode[7] = -534971980; // MS Access 2000
			KErrors[n].Description = MainFrm.RTCObj.GetConst("256A93D4-7C6C-452d-BF48-0D6E774B84D1",
				"Il database contiene altri dati collegati a quello in fase di cancellazione.");
			KErrors[n].Effect = MainFrm.RTCObj.GetConst("607A5133-84B2-44fb-9514-A72D1BF8DFBC", "Non posso cancellare la riga richiesta.");
			KErrors[n].Actions = MainFrm.RTCObj.GetConst("275B7DA0-2153-42fb-B52F-5883456BB99A", "Cancella prima gli altri dati collegati e riprova.");

			// Row 3 covers missing related data. Its DBOper stays 0, so it matches any operation.
			KErrors[++n].Header = MainFrm.RTCObj.GetConst("6EEB0870-47CD-4e2f-99B7-69F8464B42FB", "Dati correlati inesistenti");
			KErrors[n].ErrCode[4] = 547;
			KErrors[n].ErrCode[5] = 547;// MSsql2K
			KErrors[n].ErrCode[8] = 547; // MSsql2K
			KErrors[n].ErrCode[9] = 547; // MSsql2K

			KErrors[n].ErrCode[2] = 2291; // Oracle
			KErrors[n].ErrCode[3] = 2291; // Oracle
			KErrors[n].ErrCode[10] = 2291; // Oracle
			KErrors[n].ErrCode[11] = 2291; // Oracle
			KErrors[n].ErrCode[12] = 2291; // Oracle

			KErrors[n].ErrCode[1] = -1613; // MS Access
			KErrors[n].ErrCode[7] = -535037517; // MS Access 2000
			KErrors[n].Description = MainFrm.RTCObj.GetConst("6FF4CBF8-AD34-4acc-BC3C-6740453DEEAC",
				"Il database non contiene i dati correlati indicati.");
			KErrors[n].Effect = MainFrm.RTCObj.GetConst("B40AE904-E285-48a9-AA11-A3E993732B91", "Non posso inserire o aggiornare i dati come richiesto.");
			KErrors[n].Actions = MainFrm.RTCObj.GetConst("8307D495-E052-402d-98C7-7AE3CB83671B",
				"Modifica i valori dei dati correlati, oppure inserisci i nuovi dati correlati richiesti nelle relative videate.");

			KErrors[++n].Header = MainFrm.RTCObj.GetConst("6E900A2B-70E6-4b12-B066-4E5AD1A1C5BB", "Errore nei parametri di ricerca!");
			// The same code is stored in all 18 slots, so this row matches that code whatever the
			// connection type, including type 0.
			for (int i = 0; i < 18; i++)
				KErrors[n].ErrCode[i] = -542379020;
			KErrors[n].Description = MainFrm.RTCObj.GetConst("A981150D-E216-4bf3-B769-B0F025AE18A8",
				"I parametri di ricerca contengono dati errati.");
			KErrors[n].Effect = MainFrm.RTCObj.GetConst("A158B32B-223C-425a-8B79-2C3EF75DF67C", "Non posso cercare i dati come richiesto.");
			KErrors[n].Actions = MainFrm.RTCObj.GetConst("8599406C-D202-4afe-8551-E0BB65DA2440",
				"Controlla i parametri di ricerca e riprova.");

			KErrors[++n].Header = MainFrm.RTCObj.GetConst("1F9BDBA6-A602-4342-A5C6-240594AA7C7A", "Dati già modificati!");
			// -100001 is the number GetErrorNumber returns for DBConcurrencyException, so a
			// concurrency failure on any connection type maps to this row.
			for (int i = 0; i < 18; i++)
				KErrors[n].ErrCode[i] = -100001;
			KErrors[n].Description = MainFrm.RTCObj.GetConst("9F5D6236-FBC3-47d2-A012-F74A66DFCE25",
				"La riga in fase di modifica era già stata cambiata da un altro utente");
			KErrors[n].Effect = MainFrm.RTCObj.GetConst("BF6E4F9F-21AC-40d6-A132-E80DA8B28DCC", "Non posso modificare i dati come richiesto.");
			KErrors[n].Actions = MainFrm.RTCObj.GetConst("095FFFB6-27B2-406f-9CC3-F0CBB361221E",
				"Riesegui la ricerca in modo da vedere i nuovi dati, poi sarà possibile modificarli.");
		}

		/// <summary>
		/// Writes the current error as an HTML table through MainFrm.WriteStr: header, number,
		/// description, effects, actions and source, then a link back to the menu. Each optional
		/// text is written only when non-empty and is HTML-encoded first; the cell spacing is 5 for
		/// the classic theme and 10 otherwise.
		/// </summary>
		public void Render()
		{
			// Records a trace item for this render before any output is written.
			DTTTrace(MainFrm);

			// Generate table of error
			if (MainFrm.ParamsObj().Theme.Equals("classic") == true)
				MainFrm.WriteStr("<table class=ErrTable cellspacing=5>");
			else
				MainFrm.WriteStr("<table class=ErrTable cellspacing=10>");

			// Error title + image
			MainFrm.WriteStr("<tr><td><img src=\"images/errpg.gif\" alt=\"Error Icon\"></td>");
			MainFrm.WriteStr("<td colspan=2>");
			if (ErrorHeader.Length > 0) {
				MainFrm.WriteStr("<p class=ErrTitle>" + Glb.HTMLEncode(ErrorHeader) + "</p>");
			}
			MainFrm.WriteStr("</td></tr><tr><td></td>");

			// Error code + description
			MainFrm.WriteStr("<td class=ErrPara>" + MainFrm.RTCObj.GetConst("0D21AD28-8DEB-47F5-B216-CF09387064EE", "Errore:", true) + "</td>");
			// The number is written even when it is 0, as it is when the exception carried no
			// recognized code.
			MainFrm.WriteStr("<td class=ErrPara>" + ErrorNumber + "</td></tr>");

			if (ErrorDescription.Length > 0)
				MainFrm.WriteStr("<tr><td></td><td></td><td class=ErrText>" + Glb.HTMLEncode(ErrorDescription) + "</td></tr>");

			// Effects
			if (ErrorEffects.Length > 0) {
				MainFrm.WriteStr("<tr><td></td><td class=ErrPara><BR>" + MainFrm.RTCObj.GetConst("664A0C65-7966-4B99-9A34-197D66E43498", "Effetti:", true) + "</td>");
				MainFrm.WriteStr("<td class=ErrText><BR>");
				MainFrm.WriteStr(Glb.HTMLEncode(ErrorEffects));
				MainFrm.WriteStr("</td></tr>");
			}

			// Actions
			if (ErrorActions.Length > 0) {
				MainFrm.WriteStr("<tr><td></td><td class=ErrPara><BR>" + MainFrm.RTCObj.GetConst("6DB549C8-7FD6-4079-B725-96F50670CA0D", "Cosa fare:", true) + "</td>");
				MainFrm.WriteStr("<td class=ErrText><BR>" + Glb.HTMLEncode(ErrorActions, false, true) + "</td></tr>");
			}

			// Source
			if (ErrorSource.Length > 0) {
				MainFrm.WriteStr("<tr><td></td><td class=ErrPara><BR>" + MainFrm.RTCObj.GetConst("81CAF4C5-9473-4217-A80D-3A65F53692D7", "Causa:", true) + "</td>");
				MainFrm.WriteStr("<td class=ErrText><BR>" + Glb.HTMLEncode(ErrorSource) + "</td></tr>");
			}

			// Back to menu or to the form if we are it
			if (MainFrm.ParamsObj().Theme.Equals("classic") == true) {
				// Both themes link back to the menu through UrlForEnc with Glb.ITEM_MENU. The
				// non-classic theme wraps the link text in an inline-styled block with a
				// background image.
				MainFrm.WriteStr("<tr><td></td><td colspan=2 class=ErrBack>" + "<BR><BR>" +
					"<a href=\"" + MainFrm.UrlForEnc(Glb.ITEM_MENU, ".") + "\">" +
					MainFrm.RTCObj.GetConst("40309EDE-81DD-407F-8F25-B9C39B01055F", "Torna all'applicazione", true) + "</a></td></tr>");
			}
			else {
				MainFrm.WriteStr("<tr><td></td><td colspan=2 class=ErrBack>" + "<BR>" +
					"<a href=\"" + MainFrm.UrlForEnc(Glb.ITEM_MENU, ".") + "\">" +
					"<div style=\"background: url('images/errbk.gif'); height: 25px; width: 160px; text-align:center; cursor:pointer; color:white; font-weight:bold; text-decoration:none; padding-top:2px\">" +
					MainFrm.RTCObj.GetConst("40309EDE-81DD-407F-8F25-B9C39B01055F", "Torna all'applicazione", true) + "</div></a></td></tr>");
			}

			// Exception details and the stack trace appear only when an exception is stored and
			// ICDebug is 1.
			if (ErrorException != null) {
				if (MainFrm.ParamsObj().ICDebug == 1) {
					MainFrm.WriteStr("<tr><td colspan=2><BR><BR></td></tr>");

					// The message is repeated only when it differs from the shown description,
					// which happens when a matched row replaced e.Message with its own text.
					if (ErrorException != null && ErrorException.Message != ErrorDescription) {
						MainFrm.WriteStr("<tr><td></td><td class=ErrPara><BR>Error details:</td>");
						MainFrm.WriteStr("<td class=ErrText><BR>" + Glb.HTMLEncode(ErrorException.Message) + "</td></tr>");
					}

					// Call stack
					MainFrm.WriteStr("<tr><td></td><td class=ErrPara><BR>Stack Trace:</td>");
					MainFrm.WriteStr("<td class=ErrText><BR>");

					// Passing true requests file and line information; the frames run from the
					// throwing method outward.
					StackTrace st = new StackTrace(ErrorException, true);
					StackFrame[] frames = st.GetFrames();
					for (int i = 0; i < frames.Length; i++) {
						// Listing stops at the first frame whose method name contains
						// IDHTTPHANDLER in any letter case, so that frame and every outer frame
						// are left out.
						if (frames[i].GetMethod().Name.ToUpper().IndexOf("IDHTTPHANDLER") > -1)
							break;

						// Frames without a file name or line number are written as type and method
						// only.
						if (frames[i].GetFileName() != null && frames[i].GetFileLineNumber() > 0) {
							MainFrm.WriteStr(Glb.HTMLEncode(
									frames[i].GetMethod().DeclaringType.FullName + "." + frames[i].GetMethod().Name + "(" +
									new FileInfo(frames[i].GetFileName()).Name + ":" +
									frames[i].GetFileLineNumber() + ")") + "<br>");
						}
						else {
							MainFrm.WriteStr(Glb.HTMLEncode(
									frames[i].GetMethod().DeclaringType.FullName + "." + frames[i].GetMethod().Name) + "<br>");
						}
					}

					MainFrm.WriteStr("</td></tr>");
				}
			}

			MainFrm.WriteStr("</table>");
		}

		/// <summary>
		/// Writes the same data as Render onto an XML node, as the attributes hdr, num, des, eff,
		/// act and src. In debug mode it adds erm and exc; exc holds the HTML-encoded frames joined
		/// by &lt;br&gt;, listed with the same stop rule as Render.
		/// </summary>
		public void Render3(XMLNode n)
		{
			DTTTrace(MainFrm);

			n.SetAttribute("hdr", ErrorHeader);
			n.SetAttribute("num", ErrorNumber.ToString());
			n.SetAttribute("des", ErrorDescription);
			n.SetAttribute("eff", ErrorEffects);
			n.SetAttribute("act", ErrorActions);
			n.SetAttribute("src", ErrorSource);

			if (ErrorException != null) {
				if (MainFrm.ParamsObj().ICDebug == 1) {
					if (ErrorException != null && ErrorException.Message != ErrorDescription)
						n.SetAttribute("erm", ErrorException.Message);

					// Call stack
					string s = "";

					StackTrace st = new StackTrace(ErrorException, true);
					StackFrame[] frames = st.GetFrames();
					for (int i = 0; i < frames.Length; i++) {
						if (frames[i].GetMethod().Name.ToUpper().IndexOf("IDHTTPHANDLER") > -1)
							break;

						if (frames[i].GetFileName() != null && frames[i].GetFileLineNumber() > 0) {
							s += Glb.HTMLEncode(
									frames[i].GetMethod().DeclaringType.FullName + "." + frames[i].GetMethod().Name + "(" +
									new FileInfo(frames[i].GetFileName()).Name + ":" +
									frames[i].GetFileLineNumber() + ")") + "<br>";
						}
						else {
							s += Glb.HTMLEncode(
									frames[i].GetMethod().DeclaringType.FullName + "." + frames[i].GetMethod().Name) + "<br>";
						}
					}
					n.SetAttribute("exc", s);

				}
			}
		}

		/// <summary>
		/// Only lowers the flag; the error texts and the stored exception remain until the next
		/// error overwrites them.
		/// </summary>
		public void ClearError()
		{
			flIsError = false;
		}
		public bool IsError()
		{
			return flIsError;
		}

		/** Captures the errors that happen inside the panel code and sends them to the error handler */
		public void PanelError(IDPanel PObj, IDConnection CNObj, int DBType, int DBOper, string Source, Exception e)
		{
			// The panel's RTC GUID becomes the context, so a known-error row whose Context holds
			// that value applies only to errors from that panel.
			Console.Error.WriteLine("[ErrorHandler::PanelError] Panel " + PObj.Code + " error: " + e.Message + "\n" + e.StackTrace);
			Console.Error.Flush();
			GetErrorParam(CNObj, DBType, DBOper, Source, e, PObj.GetRTCGuid(-1, 0));
			MainFrm.TraceError(e);
		}
		public void ProcError(string Form, string Proc, Exception e)
		{
			Console.Error.WriteLine("[ErrorHandler::ProcError] Proc error: " + e.Message + "\n" + e.StackTrace);
			Console.Error.Flush();
			// No connection, type 0 and operation 0 are passed, so only slot 0 and rows with
			// DBOper 0 can match. The empty context also limits matches to rows without a Context;
			// in Init's table that leaves rows 4 and 5 plus the generic row.
			GetErrorParam(null, 0, 0, Form + " - " + Proc, e, "");
			MainFrm.TraceError(e);
		}

		/** Checks the error captured and sets the error params properly */
		private void GetErrorParam(IDConnection CNObj, int DBType, int DBOper, string Source, Exception e, string Context)
		{
			// Skips errors raised while OnException is running, keeping the error already being
			// reported.
			if (Semaphore)
				return;

			ErrorNumber = 0;
			ErrorDescription = null;
			ErrorHeader = null;
			ErrorEffects = null;
			ErrorActions = null;
			// With a null exception the number stays 0, and the description stays null unless a
			// matched row sets it.
			ErrorException = e; // Store the exception object for future use
			if (e != null) {
				ErrorDescription = e.Message;
				ErrorNumber = GetErrorNumber(e);
			}
			ErrorSource = Source;
			ErrorConnection = CNObj;
			ErrorDBOper = DBOper;
			ErrorDBType = DBType;

			// First, we convert the Connection type in an index
			int DBIndex = 0; // This is ODBC type 0
			// The connection type becomes the position of its highest set bit plus one. For
			// example, 0 gives 0, 1 gives 1, 4 gives 3, and 8 gives 4 (the passes for 8, 4, 2 and
			// 1 each add one), while negative types give 0. ErrCode has 18 slots, so only types
			// below 131072 give a valid index.
			for (int i = ErrorDBType; i > 0; i >>= 1) {
				DBIndex++;
			}

			// Looking first for the DBOper index
			int ErrMsgIndex = -1;
			// The first row wins whose code in that slot equals the number, whose DBOper is 0 or
			// equal to the operation, and whose Context is empty or equal to the given context.
			// That row replaces all four texts, including the exception message held in
			// ErrorDescription.
			for (int p = 0; p < KErrors.Length; p++) {
				if (KErrors[p].ErrCode[DBIndex] == ErrorNumber) {
					if (KErrors[p].DBOper == 0 || KErrors[p].DBOper == ErrorDBOper) {
						if ((KErrors[p].Context == null) || (KErrors[p].Context.Length == 0) ||
							(Context.Equals(KErrors[p].Context))) {
							ErrMsgIndex = p;
							ErrorHeader = KErrors[ErrMsgIndex].Header;
							ErrorEffects = KErrors[ErrMsgIndex].Effect;
							ErrorActions = KErrors[ErrMsgIndex].Actions;
							ErrorDescription = KErrors[ErrMsgIndex].Description;
							break;
						}
					}
				}
			}

			//check for unknown + wrong aux table messages in error handler
			//don´t match to a specific error code in the KErrorArray
			if (ErrMsgIndex == -1) {
				for (int p = 0; p < KErrors.Length; p++) {
					int i;
					for (i = 0; i < 18; i++)
						if (KErrors[p].ErrCode[i] != -1)
							break;
					if (i == 18)
						if ((KErrors[p].Context == null) || (KErrors[p].Context.Length == 0) ||
							(Context.Equals(KErrors[p].Context)))
							ErrMsgIndex = p;

					// Check for the Effects to show the generic message associated with the DBOper
					// especially when the rdAccessType == RDA_ACCESS_NONE
					switch (ErrorDBOper) {
						case 1:
							ErrorEffects = MainFrm.RTCObj.GetConst("FCFC62DA-1CEA-4300-817C-7A1701CC8A22", "Non posso cercare i dati.", true);
							break;
						case 3:
							ErrorEffects = MainFrm.RTCObj.GetConst("0B6EDF83-52B0-4706-B249-F15FBC0B6347", "Non posso cancellare la riga selezionata.", true);
							break;
						case 2:
							ErrorEffects = MainFrm.RTCObj.GetConst("DB2DD729-2623-43BB-95E5-93606D10A4DB", "Non posso inserire o aggiornare i dati.", true);
							break;
						default:
							if (ErrMsgIndex != -1)
								ErrorEffects = KErrors[ErrMsgIndex].Effect;
							break;
					}

					if (ErrMsgIndex != -1) {
						ErrorHeader = KErrors[ErrMsgIndex].Header;
						ErrorActions = KErrors[ErrMsgIndex].Actions;
					}
				}
			}

			// Empty strings replace nulls before the values are wrapped; these three stay null
			// only when no row matched.
			if (ErrorHeader == null)
				ErrorHeader = "";
			if (ErrorActions == null)
				ErrorActions = "";
			if (ErrorEffects == null)
				ErrorEffects = "";

			// The values reach OnException wrapped in IDVariant objects and are read back
			// afterwards, so that callback can rewrite any of them. v7 starts false; if it comes
			// back true, the error is dropped and the flag, the fields and the event below are
			// left unchanged.
			IDVariant v1 = new IDVariant(ErrorHeader);
			IDVariant v2 = new IDVariant((long)ErrorNumber);
			IDVariant v3 = new IDVariant(ErrorDescription);
			IDVariant v4 = new IDVariant(ErrorEffects);
			IDVariant v5 = new IDVariant(ErrorActions);
			IDVariant v6 = new IDVariant(ErrorSource);
			IDVariant v7 = new IDVariant(false);

			Semaphore = true;
			MainFrm.OnException(v1, v2, v3, v4, v5, v6, v7);
			Semaphore = false;

			if (!v7.booleanValue()) {
				ErrorHeader = v1.stringValue();
				ErrorNumber = v2.intValue();
				ErrorDescription = v3.stringValue();
				ErrorEffects = v4.stringValue();
				ErrorActions = v5.stringValue();
				ErrorSource = v6.stringValue();

				flIsError = true;
				MainFrm.RDForm = true;
				RD3Event evt = MainFrm.RD3AddEvent("error", "");
				evt.CanSendInFulltree = true;
			}
		}

		/**
		 * Calls the error handler in order to display an error for one of the following cases:
		 * an instruction in the application has not  generated an error but for some reason we want
		 * to show one to the user. Or when we try to request a directory and instead we want to
		 * send an error message.
		 */
		public void ShowMessage(string Title, int ErrNum, string Description, string Effects, string Actions,
					 string Source, bool Fatal, bool HelpButton)
		{
			// Sets the shown fields directly, bypassing the known-error table, OnException and the
			// Semaphore check. ErrorException and ErrorConnection are not touched.
			ErrorHeader = Title;
			ErrorNumber = ErrNum;
			ErrorDescription = Description;
			ErrorEffects = Effects;
			ErrorActions = Actions;
			ErrorSource = Source;

			flIsError = true;
			MainFrm.RDForm = true;
			RD3Event evt = MainFrm.RD3AddEvent("error", "");
			evt.CanSendInFulltree = true;
		}

		/**
		 * Searches in the application database for possibly known errors that can occur.
		 */
		public void ConfigureErrorMessages(IDCachedRowSet RS)
		{
			// Replaces the whole table, Init's rows included, with one row per record. Rows are
			// filled in rowset order, starting from the rowset's current position.
			KErrors = new KnownErrors[RS.RecordCount()];
			int n = 0;
			for (int i = 0; i < KErrors.Length; i++)
				KErrors[i] = new KnownErrors();

			try {
				while (!RS.EOF()) {
					KErrors[n].Actions = RS.Get("RTC_Actions").stringValue();
					KErrors[n].Context = RS.Get("RTC_Context").stringValue();
					KErrors[n].DBOper = RS.Get("RTC_DBOper").intValue();
					KErrors[n].Description = RS.Get("RTC_Description").stringValue();
					KErrors[n].Effect = RS.Get("RTC_Effect").stringValue();
					KErrors[n].Header = RS.Get("RTC_Header").stringValue();
					// Column 0 is never read from the table and is set to -1, so connection type 0
					// matches no code-specific row.
					KErrors[n].ErrCode[0] = -1;
					for (int i = 1; i < 18; i++) {
						KErrors[n].ErrCode[i] = -1;
						IDVariant v = RS.Get("RTC_ErrCode" + i);
						// A variant of Type 0 keeps the slot at -1, so a record with no codes at
						// all becomes a generic fallback row.
						if (v.Type != 0)
							KErrors[n].ErrCode[i] = v.intValue();
					}
					n++;
					RS.MoveNext();
				}
			}
			catch (Exception e) {
				// A read failure is logged and swallowed. Rows not yet reached keep the
				// KnownErrors defaults: empty texts and code slots of 0.
				Console.Error.WriteLine("[ErrorHandler.ConfigureErrorMessages] Exception: " + e.Message + "\n" + e.StackTrace);
				Console.Out.Flush();
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		// Internal Methods

		internal void DTTTrace(WebEntryPoint w)
		{
			// The number and description tokens are added only when AddTraceItem returns true.
			if (w.DTTObj.AddTraceItem("", 12, "Error.Render", "")) {
				w.DTTObj.AddTraceToken("", 14, "Number", ErrorNumber, "");
				w.DTTObj.AddTraceToken("", 15, "Description", ErrorDescription, "");
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		// Static methods

		public static int GetErrorNumber(Exception e)
		{
			// Checked first because this exception carries no provider code. -100001 is the code
			// that Init's concurrency row stores in every slot.
			if (e is System.Data.DBConcurrencyException) {
				return -100001;
			}

			// Specific to the .NET Data Provider for Oracle.
			if (e is System.Data.OracleClient.OracleException) {
				return ((System.Data.OracleClient.OracleException)e).Code;
			}

			// Specific to the .NET Data Provider for ODBC.
			if (e is System.Data.Odbc.OdbcException) {
				// ODBC and OLE DB report the native code of the first error in their list, and
				// fall back to the exception's ErrorCode when the list is empty.
				if (((System.Data.Odbc.OdbcException)e).Errors.Count > 0) {
					return ((System.Data.Odbc.OdbcException)e).Errors[0].NativeError;
				}
				else {
					return ((System.Data.Odbc.OdbcException)e).ErrorCode;
				}
			}

			// Specific to the .NET Data Provider for OLE DB.
			if (e is System.Data.OleDb.OleDbException) {
				if (((System.Data.OleDb.OleDbException)e).Errors.Count > 0) {
					return ((System.Data.OleDb.OleDbException)e).Errors[0].NativeError;
				}
				else {
					return ((System.Data.OleDb.OleDbException)e).ErrorCode;
				}
			}

			// Specific to the .NET Data Provider for Microsoft SQL Server.
			if (e is System.Data.SqlClient.SqlException) {
				return ((System.Data.SqlClient.SqlException)e).Number;
			}

			// Any other exception type goes through a reflection check for Oracle's own providers.
			// Any failure there, such as a missing Number property, yields 0.
			try {
				return GetMyOracleErrorNumber(e);
			}
			catch (Exception) {
			}

			// 0 means no recognized code; such an error matches only table slots that hold 0.
			return 0;
		}

		private static int GetMyOracleErrorNumber(Exception e)
		{
			// Types are compared by full name and the Number property is read by reflection, so
			// those providers need not be referenced at compile time.
			if (e.GetType().FullName.Equals("Oracle.DataAccess.Client.OracleException") ||
				e.GetType().FullName.Equals("Oracle.ManagedDataAccess.Client.OracleException")) {  // needed for test under 64x run on IIS 64x
				return (int)e.GetType().GetProperty("Number").GetValue(e, null);
			}
			return 0;
		}
	}

	/** Class to represent known errors */
	[Serializable]
	internal sealed class KnownErrors
	{
		/** Error Code */
		internal int[] ErrCode;

		/** Data context */
		internal int DBOper = 0;

		/** Header */
		internal string Header = "";
		/** Description */
		internal string Description = "";
		/** Effect */
		internal string Effect = "";
		/** Actions */
		internal string Actions = "";
		/** Data Connection */
		internal string Context = "";
		/** Constructor */
		public KnownErrors()
		{
			// Slots start at 0; ErrorHandler's constructor and ConfigureErrorMessages set them to
			// -1 before use. The slot index is the connection-type index computed in
			// GetErrorParam, and a DBOper of 0 or an empty Context lets the row apply to any
			// operation or any context.
			ErrCode = new int[18];
		}
	}
}
