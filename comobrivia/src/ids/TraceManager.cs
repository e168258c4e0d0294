/*
 * Collects per-session request statistics, errors and debug trace data for a web application and
 * serializes them, with global events, into one TRACE XML string. TraceManager keys TraceSession
 * objects by session ID in a Hashtable that every access locks. BeginRequest and EndRequest wrap
 * each request so the session can time it, and TraceError and TraceEvent queue items that the next
 * SaveToXML writes and clears. Each TraceSession's Status field is a busy flag shared between
 * request handling and XML export: a session is written only while idle, and busy sessions are
 * retried for up to 30 seconds before a reduced snapshot is written instead. Terminated sessions
 * are reported once more and then dropped from the table.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Globalization;
using System.Collections;

namespace com.obrivia.ids
{
	//
	//	TraceError
	//

    internal class TraceError
    {
		internal DateTime Date;
		internal string Message;

        /// <summary>
        /// The explicit separators make the '/' and ':' in the custom format print literally, so
        /// the date text does not depend on the thread culture.
        /// </summary>
        public bool SaveToXML(XmlDocument xdoc, XmlElement root)
        {
            DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
			dtfi.TimeSeparator = ":";
			dtfi.DateSeparator = "/";
			XmlElement eError = xdoc.CreateElement("ERROR");
			root.AppendChild(eError);
			eError.SetAttribute("Date",Date.ToString("dd/MM/yyyy HH:mm:ss",dtfi));
			eError.SetAttribute("Message",Message);
			return true;
        }
    }

	//
	//	TraceEvent
	//

    internal class TraceEvent
    {
		internal DateTime Date;
        internal String Name;
        internal String Description;
		internal bool SendMail;

        /// <summary>
        /// Uses the same fixed date format as errors; SendMail is written as -1 when set and 0
        /// otherwise.
        /// </summary>
        public bool SaveToXML(XmlDocument xdoc, XmlElement root)
        {
            DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
			dtfi.TimeSeparator = ":";
			dtfi.DateSeparator = "/";
			XmlElement eEvent = xdoc.CreateElement("EVENT");
			root.AppendChild(eEvent);
			eEvent.SetAttribute("Date",Date.ToString("dd/MM/yyyy HH:mm:ss",dtfi));
			eEvent.SetAttribute("Name",Name);
			eEvent.SetAttribute("Description",Description);
			eEvent.SetAttribute("SendMail",(SendMail?(-1):(0)).ToString());
			return true;
        }
    }

	//
	//	TraceSession
	//

    internal class TraceSession
    {

        /// <summary>
        /// Codes for the Status attribute of the SESSION element: 0 when written while idle, 2 once
        /// terminated, and 1 only in the reduced snapshot of SaveToXMLRunning. They are separate
        /// from the byte Status field, which holds TransactionStatus values.
        /// </summary>
        internal static int STATUS_IDLE    = 0;
        internal static int STATUS_RUNNING = 1;
        internal static int STATUS_DEAD    = 2;

		internal String ID;
        internal String SessionID;
        internal string UserName;

        internal DateTime LastUITime;
        internal DateTime StartTime;
        /// <summary>
        /// Running statistics updated by EndRequest; SumReqTimeSquared keeps the sum of squared
        /// elapsed times so the deviation can be derived without storing each sample.
        /// </summary>
        internal int NumReq;
		internal DateTime StartTimeReqPerMin;
        internal double NumReqPerMin;
        internal double AveReqTime;
		internal double SigmaReqTime;
		private double SumReqTimeSquared;

        internal DTTEngine DTTObj;
        internal bool Terminated;
		internal ArrayList Errors;
        /// <summary>
        /// Busy flag: BeginRequest and SaveToXML set it to TRANSACTION_STATUS_RUNNING while they
        /// work, and EndRequest, EndSession and SaveToXML set it back to TRANSACTION_STATUS_NONE.
        /// </summary>
        public byte Status;

        public TraceSession()
        {
            // ID is a per-instance identifier, kept apart from SessionID, so a re-keyed terminated
            // session and its successor get different ID attributes.
            ID = new GUID().toAscii85();
            SessionID = "";
            LastUITime = DateTime.MinValue;
            NumReq = 0;
			StartTimeReqPerMin = DateTime.MinValue;
            NumReqPerMin = 0;
            AveReqTime = 0;
			SigmaReqTime = 0;
			SumReqTimeSquared = 0;
            DTTObj = null;
            Terminated = false;
			Errors = new ArrayList();
            Status = 255;
        }

        public void BeginRequest(WebEntryPoint w)
        {
            // Waits, polling every 50 ms, while an export or a previous request holds the session;
            // after 5 seconds the flag is taken over anyway, so a stuck holder cannot block
            // requests indefinitely.
            DateTime StartWait = DateTime.Now;
            while (Status == TransactionStatus.TRANSACTION_STATUS_RUNNING)
            {
                System.Threading.Thread.Sleep(50);
                if ((DateTime.Now - StartWait).TotalSeconds > 5)
                {
                    // Force a reset
                    Status = TransactionStatus.TRANSACTION_STATUS_NONE;
                    break;
               }
            }

            // Marks the session busy so SaveToXML skips it until EndRequest; LastUITime is also
            // the start point EndRequest measures from.
            Status = TransactionStatus.TRANSACTION_STATUS_RUNNING;

            LastUITime = DateTime.Now;

            // Update UserName and DTTObj
            if (w!=null)
            {
                // Special case for Client-Server sessions coming form ServicePoint
                if (w.IsServerSession())
                    UserName = "SS-"+w.SessionName;
                // Normal case
                else if (w.RolObj != null)
				{
                    UserName = w.UserName().stringValue();
					if (UserName==null || UserName.Length==0)
					{
						// The current implementation just detect the caller host name.
						// It's not possible to get the Client IP Address.
						// The Webserver (apache or IIS) get the remote IP address
						// and convert it into host name, and this host name become the 
						// server HostName.
                    	UserName = w.HostName;
					}
				}

                // Enable Active DTT
                DTTObj = w.DTTObj;
                // Tracing data is gathered only while DTTStarted is set; SaveToXML clears it again
                // for sessions not selected for debug.
                if (DTTObj!=null)
                {
                    if (DTTObj.TraceEnabled)
                        DTTObj.DTTStarted = true;
                }
            }
        }

        public void EndRequest()
        {
            // Calculate the Elapsed Time in ms
            double ElapsedTime;
            // Elapsed time runs from the LastUITime set in BeginRequest, so calling EndRequest
            // without BeginRequest measures from the previous request or from DateTime.MinValue.
            TimeSpan tSpan = DateTime.Now - LastUITime;
            ElapsedTime = (double)tSpan.TotalMilliseconds;

            // Update Statistics
            NumReq++;
			// Divides by at least one minute since ResetStat: 10 requests 30 seconds after a reset
			// give 10, and 10 requests after 4 minutes give 2.5.
			NumReqPerMin = ((double)NumReq) / Math.Max((DateTime.Now - StartTimeReqPerMin).TotalMinutes,1);
            // Incremental mean: with a previous average of 100 ms over one request and a new
            // elapsed time of 300 ms, (100*1+300)/2 gives 200.
            AveReqTime = (AveReqTime * (NumReq - 1) + ElapsedTime) / NumReq;
			SumReqTimeSquared += (ElapsedTime * ElapsedTime);
			// Population standard deviation as the square root of the mean of squares minus the
			// squared mean: continuing the example, (10000+90000)/2 - 200*200 = 10000, so
			// SigmaReqTime is 100.
			SigmaReqTime = Math.Sqrt((SumReqTimeSquared / NumReq) - (AveReqTime*AveReqTime));

            // Releases the busy flag so a pending SaveToXML can write this session.
            Status = TransactionStatus.TRANSACTION_STATUS_NONE;
        }

        /// <summary>
        /// Also restarts the per-minute window; the manager calls this on each session it creates,
        /// so StartTimeReqPerMin does not stay at DateTime.MinValue.
        /// </summary>
        public void ResetStat()
        {
            NumReq = 0;
			StartTimeReqPerMin = DateTime.Now;
            NumReqPerMin = 0;
            AveReqTime = 0;
			SigmaReqTime = 0;
			SumReqTimeSquared = 0;
       }

        public void EndSession()
        {
            // Only flags the session; the manager removes it from its table after the next
            // successful SaveToXML has reported it.
            Terminated = true;
            Status = TransactionStatus.TRANSACTION_STATUS_NONE;
        }

		public void TraceError(Exception e)
		{
			// Locked because request threads add errors while the exporter may read the list; a
			// null exception still records an entry with a date and a null message.
			lock (Errors)
			{
				TraceError te = new TraceError();
				te.Date = DateTime.Now;
				if (e != null)
				{
					te.Message = e.Message;
				}
				Errors.Add(te);
			}
		}

        /// <summary>
        /// Returns false without writing anything while the session is busy, so the caller can
        /// retry; otherwise it holds the busy flag itself so no request starts mid-export.
        /// </summary>
        public bool SaveToXML(XmlDocument xdoc, XmlElement root, bool fullDebug)
        {
            if (Status == TransactionStatus.TRANSACTION_STATUS_NONE)
            {
                Status = TransactionStatus.TRANSACTION_STATUS_RUNNING;
                try
                {
                    // Session attributes
                    DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
                    dtfi.TimeSeparator = ":";
                    dtfi.DateSeparator = "/";
                    NumberFormatInfo nfi = new NumberFormatInfo();
                    nfi.CurrencyDecimalSeparator = ".";
                    nfi.CurrencyGroupSeparator = ",";
                    nfi.NumberDecimalSeparator = ".";
                    nfi.NumberGroupSeparator = ",";
                    XmlElement eS = xdoc.CreateElement("SESSION");
                    root.AppendChild(eS);
                    eS.SetAttribute("ID", ID);
					eS.SetAttribute("SessionID", SessionID);
					eS.SetAttribute("StartTime", StartTime.ToString("dd/MM/yyyy HH:mm:ss", dtfi));
                    eS.SetAttribute("LastUITime", LastUITime.ToString("dd/MM/yyyy HH:mm:ss", dtfi));
                    eS.SetAttribute("UserName", UserName);
                    eS.SetAttribute("Status", (Terminated?(Int32)(TraceSession.STATUS_DEAD):(Int32)(TraceSession.STATUS_IDLE)).ToString());

                    // Statistics
                    eS.SetAttribute("NumReq", NumReq.ToString(nfi));
					eS.SetAttribute("NumReqPerMin", NumReqPerMin.ToString(nfi));
                    eS.SetAttribute("AverageReqTime", AveReqTime.ToString(nfi));
					eS.SetAttribute("SigmaReqTime", SigmaReqTime.ToString(nfi));

                    // Save DTT Data
                    if (fullDebug && DTTObj!=null)
                    {
                        if (DTTObj.TraceEnabled)
                        {
                            if (DTTObj.Requests.Count>0)
                            {
                                XmlElement eDTT = xdoc.CreateElement("DTT");
                                eS.AppendChild(eDTT);
								if (!DTTObj.Name.Equals(""))
	                                eDTT.SetAttribute("Name",DTTObj.Name);
								if (!DTTObj.Description.Equals(""))
	                                eDTT.SetAttribute("Description",DTTObj.Description);
                                foreach (DTTRequest r in DTTObj.Requests)
                                {
                                    r.TakeSnapshot(xdoc,eDTT);
                                }
                                DTTObj.Requests.Clear();
                            }
                        }
                    } else if (!fullDebug && DTTObj!=null) {
                        DTTObj.DTTStarted=false;
                        DTTObj.Requests.Clear();
                    }

                    //
                    // Errors
                    //
                    for (int i=0;i<Errors.Count;i++)
                        ((TraceError)Errors[i]).SaveToXML(xdoc,eS);

					// Draining after writing keeps an error written here out of the next export.
					Errors.Clear();

                    // Only the DTT reference is dropped here; the manager removes the terminated
                    // session itself once this call returns true.
                    if (Terminated)
                    {
                        // Unlink DTT Object
                        DTTObj = null;
                    }
                }
                catch (Exception)
                {
                }

                // A failure while writing is swallowed and the flag is still released, so the
                // method returns true and the caller treats the session as written.
                Status = TransactionStatus.TRANSACTION_STATUS_NONE;

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes the basic info of a session that is still in the middle of a request.
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        internal bool SaveToXMLRunning(XmlDocument xdoc, XmlElement root)
        {
            // Session attributes
            DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
            dtfi.TimeSeparator = ":";
            dtfi.DateSeparator = "/";
            XmlElement eS = xdoc.CreateElement("SESSION");
            root.AppendChild(eS);
			eS.SetAttribute("SessionID",SessionID);
            eS.SetAttribute("StartTime",StartTime.ToString("dd/MM/yyyy HH:mm:ss",dtfi));
			eS.SetAttribute("LastUITime",LastUITime.ToString("dd/MM/yyyy HH:mm:ss",dtfi));
            eS.SetAttribute("UserName",UserName);
            // Only basic attributes with Status STATUS_RUNNING are written; queued errors are left
            // in place for a later full export.
            eS.SetAttribute("Status",STATUS_RUNNING.ToString());

            return true;
        }
    }


	//
	//	TraceManager
	//
	[Serializable]
	public class TraceManager 
	{
		/// <summary>
		/// Maps session ID to TraceSession; a terminated session replaced by a new one stays under
		/// a suffixed key until exported.
		/// </summary>
		private Hashtable SessionsData;
		private ArrayList Events;
		private int PollingTime;
		/// <summary>
		/// Comma-separated list of user-name fragments selecting which sessions get DTT data when
		/// full debug is off.
		/// </summary>
		private string SessionsToDTT;
		private DateTime LastIDMTime;

		public TraceManager()
		{
			SessionsData = new Hashtable();
			Events = new ArrayList();
			
			PollingTime = 0;
			LastIDMTime = DateTime.MinValue;
			SessionsToDTT = "";
		}

		/// <summary>
		/// An empty SessList makes MustCollectDTT select no session.
		/// </summary>
		public void Update(int PolTime, String SessList)
		{
			PollingTime = PolTime;
			SessionsToDTT = SessList;
		}

		public void ResetStat(String SessionID)
		{
			// Find the TransactionData instance relative to the SessionID
			TraceSession s = null;
			lock (SessionsData) s=(TraceSession)SessionsData[SessionID];
			if (s!=null)
			{
				s.ResetStat();
			}
			else
			{
				Console.Error.WriteLine("[TraceManager::ResetStat] Can't find Session with ID = "+SessionID);
				Console.Error.Flush();
			}
		}

		/// <summary>
		/// Selects a session when its DTT object has tracing enabled and any list entry occurs
		/// case-insensitively inside the user name: with the list "ann,bob", user "BOBBY" matches.
		/// An empty entry, as left by a trailing comma, matches any non-null user name.
		/// </summary>
		private Boolean MustCollectDTT(TraceSession Sess)
		{
			if (!SessionsToDTT.Equals("") && Sess.DTTObj!=null)
				if (Sess.DTTObj.TraceEnabled)
				{
					String[] MatchUsers = SessionsToDTT.Split(new Char[]{','});
					for (int i=0;i<MatchUsers.Length;i++)
						if (Sess.UserName!=null && Sess.UserName.ToUpper().IndexOf(MatchUsers[i].ToUpper())!=-1)
							return true;
					return false;
				}

			return false;
		}

		public void BeginRequest(String SessionID, WebEntryPoint w)
		{
			// Exceptions from lookup, request start or housekeeping are swallowed, so callers get
			// no signal.
			try
			{
				// Find the TransactionData instance relative to the SessionID
				// or create a new one
				TraceSession s = null;
				lock (SessionsData)
				{
					s=(TraceSession)SessionsData[SessionID];
					if (s != null)
					{
						// A session ID reused after its session ended gets a fresh TraceSession;
						// the old one moves to SessionID plus '_' and a random number, stays
						// reportable, and SaveToXML later finds and removes it by value.
						if (s.Terminated)
						{
							// Change the index in the hash table
							SessionsData[SessionID+"_"+new Random().Next().ToString()] = s;
							s=null;
						}

					}					
					

					if (s==null)
					{
						s = new TraceSession();
						s.SessionID = SessionID;
						s.StartTime = DateTime.Now;
						SessionsData[SessionID] = s;
						s.ResetStat();
					}
				}

				// Called outside the table lock because it may wait up to 5 seconds for the
				// session's busy flag.
				s.BeginRequest(w);

				// Now we check if we have to disable the tracing for some 
				// old sessions that are not IDM tracked
				if (PollingTime>0 && LastIDMTime!=DateTime.MinValue)
				{
					// Runs when more than 5 * PollingTime minutes have passed since LastIDMTime:
					// with PollingTime 2, after 10 minutes. It stops DTT capture on idle sessions
					// and unlinks it from terminated ones.
					if ((DateTime.Now - LastIDMTime).TotalMinutes > 5 * PollingTime)
					{
						// Time to clean 
						lock(SessionsData)
						{
							IEnumerator Keys = SessionsData.Keys.GetEnumerator();
							while (Keys.MoveNext())
							{
								String R = (String) Keys.Current;
								s = (TraceSession)SessionsData[R];
							
								// Housekeeping
								if (s.Status == TransactionStatus.TRANSACTION_STATUS_NONE)
								{
									if (s.DTTObj.TraceEnabled)
										s.DTTObj.DTTStarted = false;
								}

								// Housekeeping
								if (s.Terminated)
									s.DTTObj = null;
								
							}
						}
					}
				}
			}
			catch (Exception )
			{
			}
		}

		
		/// <summary>
		/// An unknown ID is only reported on standard error; nothing is created, so the table is
		/// left unchanged.
		/// </summary>
		public void EndRequest(String SessionID)
		{
			try
			{
				// Find the TransactionData instance relative to the SessionID
				TraceSession s;
				lock (SessionsData) s=(TraceSession)SessionsData[SessionID];
				if (s!=null)
				{
					s.EndRequest();
				}
				else
				{
					Console.Error.WriteLine("[TraceManager::EndRequest] Can't find Session with ID = "+SessionID);
					Console.Error.Flush();
				}
			}
			catch (Exception )
			{
			}
		}

		
		public void EndSession(String SessionID)
		{
			try
			{
				// Find the TransactionData instance relative to the SessionID
				TraceSession s;
				lock (SessionsData) s=(TraceSession)SessionsData[SessionID];
				if (s!=null)
				{
					s.EndSession();
				}
				else
				{
					Console.Error.WriteLine("[TraceManager::EndSession] Can't find Session with ID = "+SessionID);
					Console.Error.Flush();
				}
			}
			catch (Exception )
			{
			}
		}

		/// <summary>
		/// Events are global rather than per session and stay queued until the next SaveToXML
		/// writes and clears them.
		/// </summary>
		public void TraceEvent(IDVariant Name, IDVariant Description, bool SendMail)
		{
			TraceEvent evt = new TraceEvent();
			evt.Date = DateTime.Now;
			evt.Name = Name.stringValue();
			evt.Description = Description.stringValue();
			evt.SendMail = SendMail;

			lock (Events) Events.Add(evt);
		}

		public void TraceError(String SessionID, Exception e)
		{
			// Find the TransactionData instance relative to the SessionID
			TraceSession s = null;
			lock (SessionsData) s=(TraceSession)SessionsData[SessionID];
			if (s!=null)
			{
				s.TraceError(e);
			}
			else
			{
				Console.Error.WriteLine("[TraceManager::TraceError] Can't find Session with ID = "+SessionID);
				Console.Error.Flush();
			}
		}

		/// <summary>
		/// Copies the sessions under the lock and writes them outside it, so requests can start and
		/// end while the export waits for busy sessions.
		/// </summary>
		public String SaveToXML(bool FullDebug)
		{
			ArrayList SessList = new ArrayList();

			lock (SessionsData)
			{
				IEnumerator Keys = SessionsData.Keys.GetEnumerator();
				while (Keys.MoveNext())
				{
					String R = (String) Keys.Current;
					TraceSession Sess =  (TraceSession)SessionsData[R];

					SessList.Add(Sess);
				}
			}

			XmlDocument xdoc = new XmlDocument();
			XmlElement root = xdoc.CreateElement("TRACE");
			xdoc.AppendChild(root);

			// General Information
			root.SetAttribute("AllocMem",GC.GetTotalMemory(false).ToString());
			// AllocMem is the managed heap size without forcing a collection; AvailDisk is the
			// free space in bytes on the drive holding the application directory.
			DriveInfo dinfo = new DriveInfo(HttpRuntime.AppDomainAppPath);
			root.SetAttribute("AvailDisk",dinfo.TotalFreeSpace.ToString());

			// Collect data for registred sessions
			DateTime StartTime = DateTime.Now;
			// Sweeps the pending sessions every 25 ms until each is written; after 30 seconds the
			// rest get the reduced running snapshot instead.
			while (SessList.Count > 0)
			{
				for (int j=0;j<SessList.Count;j++)
				{
					TraceSession s = (TraceSession)SessList[j];
					bool DebugSession = FullDebug || 
						(!FullDebug && MustCollectDTT(s));
					if (s.SaveToXML(xdoc,root,DebugSession?true:false))
					{
						SessList.Remove(s);
						// Removal shifts later items down, so the index steps back to visit the
						// item now at position j.
						j--;

						// Delete session from list
						if (s.Terminated)
						{
							lock(SessionsData) 
							{
								s.DTTObj = null;
								// Removal looks up the key holding this instance, since a renamed
								// terminated session sits under a suffixed key.
								object key = null;
								foreach (DictionaryEntry de in SessionsData)
									if (de.Value == s) { key = de.Key; break; }
								if (key != null)
									SessionsData.Remove(key);
							}
						}
					}
				}

				if (SessList.Count!=0)
				{
					// Emergency exit: stop scanning for TraceSession
					// after 30 second
					if ((DateTime.Now - StartTime).TotalSeconds>30)
					{
						for (int j=0;j<SessList.Count;j++)
							((TraceSession)SessList[j]).SaveToXMLRunning(xdoc,root);
						break;
					}

					// Wait 25 ms
					System.Threading.Thread.Sleep(25);
				}
			}

			// Save Events
			for (int i=0;i<Events.Count;i++)
				((TraceEvent)Events[i]).SaveToXML(xdoc,root);
			// Clearing after writing means each event appears in one export only.
			Events.Clear();

			// Convert the XML DOM into an XML String
			StringWriter sw = new XMLDoc.Utf8StringWriter();
			xdoc.Save(sw);
			sw.Close();

			// Return it!
			return sw.ToString();
		}
	}
}
