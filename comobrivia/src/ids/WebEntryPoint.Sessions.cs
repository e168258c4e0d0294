/*
 * Serves several request endpoints and coordinates messaging between sessions. The FLIST event
 * answers with an XML manifest of client files, each with an MD5 hash and size. The query endpoint
 * runs commands against SQLite connections that stay cached by name across requests. The SSCmd
 * endpoint keeps named maps of shared state that carry a message/result handshake and progress.
 * HandleComRequest is a static handler for encrypted administrative messages; it can schedule a
 * shutdown, report traces, or act on the sessions held in the static Sessions table.
 * CheckRestartWarning reads the shutdown time to warn users, and SendSessionMessage polls
 * SSManager until a reply arrives; Sessions and ShutDownTime are both guarded by lock(Sessions).
 */
namespace com.obrivia.ids {
    using System;
    using System.Collections;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.SessionState;

    using com.obrivia.doc;
    using com.obrivia.idre;
    using com.obrivia.idre.pdf;

	public partial class WebEntryPoint:IWebEntryPoint {
		public static byte			cmpInited=0;
		/// <summary>
		/// Maps session IDs to HttpSessionState objects whose "WEP" entry holds the session's
		/// WebEntryPoint; HandleComRequest reads and removes entries only under lock(Sessions).
		/// </summary>
		public static Hashtable		Sessions = new Hashtable();
		/// <summary>
		/// DateTime.MinValue means no shutdown is scheduled; HandleComRequest sets it and
		/// CheckRestartWarning reads it.
		/// </summary>
		public static DateTime		ShutDownTime = DateTime.MinValue;	// Data e ora dell'eventuale instant di arresto del server da parte dell'AMM
		/// <summary>
		/// While empty, HandleComRequest returns without acting on any message.
		/// </summary>
		private static String		iComPassword = "";

		/// <summary>
		/// The reply is always an XML document; for FLIST it also lists the client files, and the
		/// session is abandoned after the reply is written.
		/// </summary>
		public virtual void IWOwa_UserEvent(String EventName) {
		    XMLDoc Doc = new XMLDoc();
		    XMLNode Root = Doc.AddNewElement("Root");

		    if (EventName.Equals("FLIST")) {
    		    // The flags are tested in this order, so UseRD4 wins when several are set; with
    		    // none set the type is 1.
    		    if (ParamsObj().UseRD4) {
    		        Root.SetAttribute("Type", "4");
                } else if (ParamsObj().UseRD3) {
                    Root.SetAttribute("Type", "3");
    		    } else if (ParamsObj().UseRD) {
                    Root.SetAttribute("Type", "2");
                } else {
                    Root.SetAttribute("Type", "1");
                }
		        Root.SetAttribute("ID", this.RTCObj.AppGuid);
		        Root.SetAttribute("Name", Caption().stringValue());
		        Root.SetAttribute("IDEVersion", this.IDVer);
		    }
			IDVariant ErrorDescription = new IDVariant();
			// OnOwaMessage can add content to Root; the file list is added only while
			// ErrorDescription stays false.
			this.OnOwaMessage(new IDVariant(EventName), Root, ErrorDescription);
			if (ErrorDescription.isFalse() && EventName.Equals("FLIST")) {
			    ArrayList FilesList = this.GetManifestFileList();

			    // Aggiungo l'entry point della desktop all'inizio dei file da caricare
			    FilesList.Insert(0, this.RD3EntryPoint);

			    // Entry 0 is the desktop entry point inserted above, so its hash comes from
			    // generated output rather than from disk.
			    for (int I=0; I<FilesList.Count; I++) {
				    String FName = (String)FilesList[I];
				    
                    if (FName.StartsWith("http://") || FName.StartsWith("https://")) continue; //Is a fully qualified URL

				    // For an entry such as "?WCI=RD3&WCE=GZ&FN=voice_it.xml" the path after "FN="
				    // is used, and voice files are looked up under the DB folder.
				    int    FNIdx=FName.IndexOf("FN=");
				    if (FNIdx>0) {
					    FName = FName.Substring(FNIdx+3);
					    if (FName.StartsWith("voice_") || FName.Equals("prjVoice.xml")) FName = "DB/"+FName;
				    }

				    // Entries missing on disk are skipped, but element names still use the list
				    // position, so numbering can have gaps such as File1, File3.
				    FileInfo Fi = new FileInfo(this.RealPath+"/"+FName);
				    if (Fi.Exists) {
				        System.Security.Cryptography.MD5 HashAlgo = new MD5CryptoServiceProvider();
				        byte[] hashValue = null;
				        long fileSize = 0;
				        if (I == 0) {
				            // Calcolo l'hash del client generato dinamicamente
				            StreamWriter OldOut = Out;
				            // Out is redirected to a memory buffer so ShowDesktop renders into it,
				            // then the original writer is restored.
				            MemoryStream MS = new MemoryStream();
				            Out = new StreamWriter(MS);
				            ShowDesktop();
				            // Flushing is needed before ToArray, or text still buffered in the
				            // writer would be missing from the hash and size.
				            Out.Flush();
                            byte[] bytes = MS.ToArray();
				            hashValue = HashAlgo.ComputeHash(bytes);
				            Out = OldOut;
				            fileSize = bytes.Length;
				        } else {
				            // Accedo ad una stream del file
				            FileStream fileStream = new FileStream(this.RealPath+"/"+FName, FileMode.Open, FileAccess.Read, FileShare.Read);
				            // Calcolo hash dello stream
				            hashValue = HashAlgo.ComputeHash(fileStream);
				            // Chiudo lo stream
				            fileStream.Close();
				            fileSize = new System.IO.FileInfo(this.RealPath+"/"+FName).Length;
				        }
				        // Costruisco stringa di rappresentazione FileHex
				        StringBuilder FileHex = new StringBuilder(hashValue.Length * 2);
				        // Each byte becomes two uppercase hex digits, so a 16-byte MD5 gives 32
				        // characters.
				        for (int J=0; J<hashValue.Length; J++) {
				            FileHex.Append(hashValue[J].ToString("X2"));
				        }

				        // Decodifico il nome di un eventuale file nelle parti che non corrispondono ai parametri
				        String FinalFileName = (String)FilesList[I];
				        // Only the part after "FN=" is encoded; slashes encoded as %2f are
				        // restored and "+" becomes %20, so "img/my file.png" ends as
				        // "img/my%20file.png".
				        if (FNIdx==-1) FinalFileName = Glb.URLEncode(FinalFileName).Replace("%2f","/").Replace("+","%20");
				        else           FinalFileName = FinalFileName.Substring(0,FNIdx+3)+Glb.URLEncode(FinalFileName.Substring(FNIdx+3)).Replace("%2f","/").Replace("+","%20");

				        XMLNode File = Root.AddNewElement("File"+Convert.ToString(I+1));

                        // The name attribute drops the DB/ prefix added above, so it shows the
                        // name as listed while the hash came from the DB folder.
                        if (FName.StartsWith("DB/voice_") || FName.Equals("DB/prjVoice.xml")) {
                            FName = FName.Remove(0, 3);
                        }

				        File.SetAttribute("name", FName);
				        File.SetAttribute("url", FinalFileName);
				        File.SetAttribute("hash", FileHex.ToString().ToUpper());
				        File.SetAttribute("size", fileSize.ToString());
				    }
			    }
			}
			Response.ContentEncoding = new System.Text.UTF8Encoding();
            Response.ContentType = "text/xml";
            // Any origin may read this reply.
            Response.AddHeader("Access-Control-Allow-Origin", "*");

		    String DocStr = Doc.SaveToString();
		    Out.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		    // Cuts off everything up to the first '>' to replace XMLDoc's own declaration with a
		    // utf-8 one, relying on the saved string starting with a declaration.
		    Out.Write(DocStr.Substring(DocStr.IndexOf('>')+1));

            HttpContext.Current.Session.Abandon();
		}

		/// <summary>
		/// The part of the state parameter before the first '.' is Base64-decoded to pick the
		/// connector; for "abc.xyz" only "abc" is decoded.
		/// </summary>
		public virtual void IWOAuth_UserEvent(String EventName) {
            DTTObj.AddMsg(3, "", 100, "MainFrm.OAuth_UserEvent", "OAuth request detected");
            DTTObj.SetRequestName("OAuth", "OAuth", 10);
            String state = Request.QueryString["state"];
            if (state == null || state.Length == 0) {
                DTTObj.AddMsg(1, "", 100, "MainFrm.OAuth_UserEvent", "State parameter not found");
            } else {
                // Any exception from decoding, looking up the connector or requesting the token
                // lands here and is logged as a decoding failure.
                try {
                    String decodedState = IDL.Base64Decode(state.Split('.')[0]);
                    IOTConnector conn = IOTConnector.ServiceConnector(this, decodedState);
                    if (conn == null) {
                        DTTObj.AddMsg(1, "", 100, "MainFrm.OAuth_UserEvent", "Connector not found");
                    } else {
                        conn.RequestAccessToken();
                    }
                } catch (Exception) {
                    DTTObj.AddMsg(1, "", 100, "MainFrm.OAuth_UserEvent", "Unable to decode state parameter");
                }
            }
            // The page is reset and rendered whether or not the token step succeeded.
            RD3Reset();
            RenderPage();
        }

        /// <summary>
        /// The XML body carries name, cmd and data attributes; connections stay cached by name
        /// across requests, so a transaction can span several calls.
        /// </summary>
        public virtual void IWQuery_UserEvent(String EventName) {
            String reqData = new StreamReader(Request.InputStream).ReadToEnd();
            XMLDoc Doc = new XMLDoc();
            Doc.LoadFromString(reqData, XMLDoc.FT_XML);
            XMLNode XmlRoot = Doc.GetRootNode();

            String stmName  = XmlRoot.GetAttribute("name");
            // A name holding a directory part or equal to ".." is rejected, so the database path
            // is always RealPath/DB/name.
            if (stmName!=null && (!stmName.Equals(Path.GetFileName(stmName)) || stmName.Equals(".."))) {
                SendHtml("Invalid name: "+stmName);
                return;
            }
            String cmd      = XmlRoot.GetAttribute("cmd");
            String data     = XmlRoot.GetAttribute("data");
            
            if (remoteSQLite==null) remoteSQLite = new IDMap();
            IDConnection stm = (IDConnection)remoteSQLite.get_Object(new IDVariant(stmName));
            if (stm==null) {
                stm = new IDConnection();
                // Opened on first use of a name and kept in remoteSQLite until a CLOSE command
                // removes it.
                stm.Open("Data Source="+Path.Combine(RealPath, "DB", stmName), "", "", Glb.DBT_SQLITE);
                remoteSQLite.set_Object(new IDVariant(stmName), stm);
            }
            
            if (cmd.Equals("BEGINTRANS")) {
                stm.BeginTrans();
                SendHtml("{}");
            } else if (cmd.Equals("COMMITTRANS")) {
                stm.CommitTrans();
                SendHtml("{}");
            } else if (cmd.Equals("ROLLBACKTRANS")) {
                stm.RollbackTrans();
                SendHtml("{}");
            } else if (cmd.Equals("CLOSE")) {
                stm.Close(true);
                remoteSQLite.Remove(new IDVariant(stmName));
                SendHtml("{}");
            } else if (cmd.Equals("QUERY")) {
            	try {
                    // The statement type is its first word in lowercase, so "SELECT * FROM t"
                    // gives "select"; data without a space makes Substring throw, and the error
                    // text is sent back below.
                    string cmdType = data.Trim().Substring(0, data.Trim().IndexOf(" ")).ToLower();
                    if (cmdType.Equals("select")) {
                        IDCachedRowSet rs = stm.OpenRS(data);
                        SendHtml(rs.SaveToJSON());
                    } else {
                        stm.Execute(data);
                        StringBuilder resJson = new StringBuilder();
                        // A non-select replies like {"rowsAffected": 1, "insertId": 42}; insertId
                        // appears only for inserts whose last inserted value is not null.
                        resJson.Append("{\"rowsAffected\": ");
                        resJson.Append(stm.RecordsAffected());
                        if (cmdType.Equals("insert")) {
                            IDVariant newKey = Glb.GetLIV(stm, Glb.DBT_SQLITE, "", "");
                            if (newKey.Type!=IDVariant.NULL) resJson.Append(", \"insertId\": "+newKey.intValue());
                        }
                        resJson.Append("}");
                        SendHtml(resJson.ToString());
                    }
                } catch (Exception ex) {
                    // Errors are returned as plain message text, not as JSON.
                    SendHtml(ex.Message);
                }
            } else {
                SendHtml("Invalid command: "+data);
            }
        }

        /// <summary>
        /// The JSON body carries ssname, cmd and data; remoteSS maps each name to a map holding
        /// progress, phase, aborted, result and from, and every command runs under lock(remoteSS).
        /// </summary>
        public virtual void IWSSCmd_UserEvent(String EventName) {
            String reqData = new StreamReader(Request.InputStream).ReadToEnd();
            IDMap parReq = (IDMap)IDL.JSON_Parse(reqData);
            String ssname = parReq.get_Value(new IDVariant("ssname")).stringValue();
            String cmd = parReq.get_Value(new IDVariant("cmd")).stringValue();
            IDMap data = (IDMap)parReq.get_Object(new IDVariant("data"));
            
            if (remoteSS==null) remoteSS = new IDMap();
            lock(remoteSS) {
                IDMap mySS = (IDMap)remoteSS.get_Object(new IDVariant(ssname));
			
	            if (cmd.Equals("StartSession")) {
	                // Starting replaces any existing map for the name with an empty one.
	                remoteSS.set_Object(new IDVariant(ssname), new IDMap());
	                SendHtml("");
	            } else if (cmd.Equals("RemoveSession")) {
	                remoteSS.Remove(new IDVariant(ssname));
	                SendHtml("");
	            } else if (cmd.Equals("ExistsSession")) {
		            bool hasSS = remoteSS.ContainsKey(new IDVariant(ssname));
		            SendHtml(hasSS ? "true" : "false");
	            } else if (cmd.Equals("SendMessage")) {
			        String to = data.get_Value(new IDVariant("to")).stringValue();
	                IDMap toSS = (IDMap)remoteSS.get_Object(new IDVariant(to));
	                
	                // A target that still holds a from value refuses new messages until
	                // ResetResult removes it.
	                bool canSend = toSS!=null && !toSS.ContainsKey(new IDVariant("from"));
	                if (canSend) {
	                	toSS.set_Value(new IDVariant("result"), new IDVariant("1;0"));
	                	toSS.set_Value(new IDVariant("from"), new IDVariant(ssname));
	                }
	                
	                SendHtml(canSend ? "true" : "false");
	            } else if (cmd.Equals("GetProgress")) {
    	            // Returns the current progress and stores the caller's aborted flag, which
    	            // SetProgress then reports back to the session doing the work.
    	            String currProgress = mySS.get_Value(new IDVariant("progress")).stringValue();
    	            
    	            mySS.set_Value(new IDVariant("aborted"), data.get_Value(new IDVariant("aborted")));
    	                
    	            SendHtml(currProgress);
    	        } else if (cmd.Equals("HandleMessage")) {
	                if (mySS!=null && mySS.get_Value(new IDVariant("result")).Equals(new IDVariant("1;0"))) {
	                    mySS.set_Value(new IDVariant("result"), new IDVariant("1;-1"));
	                    SendHtml("true");
	                } else {
	                    SendHtml("false");
	                }
	            } else if (cmd.Equals("SetResult")) {
	                // A result is accepted only after HandleMessage has moved the state to "1;-1".
	                if (mySS!=null && mySS.get_Value(new IDVariant("result")).Equals(new IDVariant("1;-1"))) {
	                    mySS.set_Value(new IDVariant("result"), data.get_Value(new IDVariant("result")));
	                    SendHtml("true");
	                } else {
	                    SendHtml("false");
	                }
	            } else if (cmd.Equals("GetResult")) {
	                // Only the caller whose data.from matches the stored sender gets the result,
	                // serialized as JSON.
	                if (mySS!=null && mySS.get_Value(new IDVariant("from")).Equals(data.get_Value(new IDVariant("from")))) {
                        SendHtml(IDL.JSON_Stringify(mySS.get_Value(new IDVariant("result"))));
	                } else {
	                    SendHtml("");
	                }
	            } else if (cmd.Equals("ResetResult")) {
	                if (mySS!=null && mySS.get_Value(new IDVariant("from")).Equals(data.get_Value(new IDVariant("from")))) {
	                    mySS.Remove(new IDVariant("result"));
                	    mySS.Remove(new IDVariant("from"));
	                }
	                SendHtml("");
	            } else if (cmd.Equals("SetProgress")) {
	                // Only the keys present in data are updated; the reply is the stored aborted
	                // flag, so the working side learns when GetProgress set it.
	                if (mySS!=null) {
	                    if (data.ContainsKey(new IDVariant("progress"))) mySS.set_Value(new IDVariant("progress"), data.get_Value(new IDVariant("progress")));
    	                if (data.ContainsKey(new IDVariant("phase"))) mySS.set_Value(new IDVariant("phase"), data.get_Value(new IDVariant("phase")));
                	    if (data.ContainsKey(new IDVariant("aborted"))) mySS.set_Value(new IDVariant("aborted"), data.get_Value(new IDVariant("aborted")));
                	    bool aborted = mySS.get_Value(new IDVariant("aborted")).booleanValue();
                	    SendHtml(aborted ? "true" : "false");
    	            } else {
        	            SendHtml("false");
    	            }
    	        }
            }
        }

		//Aggiunge alla lista Cachedfiles (doppio di FilesList!) il nome dei files dei fonts da caricare sul browser
		public virtual void GetFontsList(ArrayList Fonts) { 
		}

		public void AddFontsFileList(ArrayList CachedFiles) {
		    ArrayList Fonts = new ArrayList();
		    GetFontsList(Fonts);
		    
		    // Se non ci sono fonts, termina
		    if (Fonts.Count==0) return;

		    // Lista dei VisAttr
		    VisAttrList VAL = new VisAttrList();
		    
		    // Lista dei fonts caricati
		    ArrayList LoadedFonts = new ArrayList();
		    
		    // Esecuzione
		    for (int I=0; I<Fonts.Count; I++) {
		        String FontName = (String)Fonts[I];
		        
		        bool ForceTrueType=false;
		        bool Bold = false;
		        bool Italic = false;
		        
		        if (FontName.Length>0 && FontName[0]=='+') {
		            ForceTrueType=true;
		            FontName = FontName.Substring(1);
		        }
		        
		        if (FontName.IndexOf('|')!=-1) {
		            String Style = FontName.Substring(FontName.IndexOf('|')+1);
		            FontName = FontName.Substring(0, FontName.IndexOf('|'));
		            Bold   = (Style.IndexOf('B') != -1);
		            Italic = (Style.IndexOf('I') != -1);
		        }
		        
		        try {
		            PdfFont PF = PdfFont.getFont(FontName, Bold, Italic);
		            // Duplicates are detected by PF.SrcFont, so two names that resolve to the same
		            // source font add their files only once.
		            if (PF!=null && LoadedFonts.IndexOf(PF.SrcFont)==-1) {
		                if (Bold || Italic) FontName = FontName + "_" + (Bold ? "B" : "") + (Italic ? "I" : "");
		                
		                String IDFName = "fonts/"+FontName+".idf";
		                // The IDF file is created only when missing; if creation fails, nothing is
		                // added to CachedFiles but the font is still marked as loaded.
		                if (VBFiles.FileExists(new IDVariant(this.RealPath+"\\"+IDFName)) || PF.CreateIDF(this.RealPath+"\\"+IDFName)) {
		                    CachedFiles.Add("?WCI=RD3&WCE=GZ&FN="+IDFName);
		                
		                    if (ForceTrueType) {
		                        String TTFName = "fonts/"+FontName+".ttf";
		                        Glb.CopyFile(this.RealPath+"\\"+TTFName, PF.FontPath);
	    	                    CachedFiles.Add("?WCI=RD3&WCE=GZ&FN="+TTFName);
		                    }
		                }
		                
		                LoadedFonts.Add(PF.SrcFont);
		            }
		        } catch (Exception ex) {
		            // A failure on one font is logged and the loop moves on to the next.
		            DTTObj.AddException("", "MainFrm.AddFontsFileList", "Exception while adding fonts file list", ex);
		        }
		    }
		}
		
		public bool SupportsHTML5Upload() {
			bool Res = false;
			if (ParamsObj().UseHTML5Upload) {
				// BrowserInfo(false) gives the browser value and BrowserInfo(true) its minor
				// version; a major value of 11 qualifies as well as BROWSER_FIREFOX.
				int IEMajor = BrowserInfo(false);
				int IEMinor = BrowserInfo(true);
				if (IEMajor == BROWSER_FIREFOX || IEMajor == 11) Res = true;
				if (IEMajor == BROWSER_SAFARI && IEMinor >= 6) Res = true;
				if (IEMajor == BROWSER_OPERA && IEMinor >= 4) Res = true;
                if (IEMajor == BROWSER_CHROME && IEMinor >= 10) Res = true;   // 10.0 e' chrome for android, in teoria supporta da sempre 
			}
			return Res;
		}

		public IDMap GetRequestHeaders() {
		    IDMap Res = new IDMap();
		    if (Request!=null) {
		        for (int I=0; I<Request.Headers.Count; I++) {
		            // Get(I) joins repeated values of one header with commas, so each key appears
		            // once; with no Request the map stays empty.
		            Res.set_Value(new IDVariant(Request.Headers.GetKey(I)), new IDVariant(Request.Headers.Get(I)));
		        }
		    }
		    return Res;
		}

		public String GetRequestBody() {
		    // Reads from the stream's current position, so if another reader has already consumed
		    // the body the result may be empty.
		    return new StreamReader(Request.InputStream).ReadToEnd();
		}
		
		public static String ComPassword() {
			lock (iComPassword) {
				return iComPassword;
			}
		}
		
		public static void set_ComPassword(String NewVal) {
			lock (iComPassword) {
				iComPassword = NewVal;
			}
		}

		/// <summary>
		/// The message comes from the form or query field "$$Message$$" and is decrypted with
		/// ComPassword; a missing or empty message or an empty password ends the call silently, and
		/// any exception is written back after "EXCEPTION".
		/// </summary>
		public static void HandleComRequest(HttpContext context) {
			try {
				String TheMessage = context.Request.Form["$$Message$$"];
				if (TheMessage == null) TheMessage = context.Request.Params["$$Message$$"];
				if (TheMessage == null) return;
				if (ComPassword().Length==0) return;
				SimpleCrypter crypter = new SimpleCrypter();
				TheMessage = crypter.Decrypt(ComPassword(), TheMessage);
				if (TheMessage==null				) return;
				if (TheMessage.Length==0			) return;
				// "SHUTUNDO" cancels the shutdown; otherwise the text after "SHUT" is parsed as
				// "ddMMyyyy HHmmss".
				if (TheMessage.Length>4				) if (TheMessage.Substring(0,4).Equals("SHUT")) {
					if (TheMessage.Substring(4).Equals("UNDO")) {
						lock (Sessions) {
							ShutDownTime = DateTime.MinValue;
						}
						context.Response.Write("Undo ShutDown completed");
					} else {
						DateTime SDT = DateTime.ParseExact(TheMessage.Substring(4), "ddMMyyyy HHmmss", System.Globalization.CultureInfo.InvariantCulture);
						// A time up to 30 seconds in the past becomes one second from now; the
						// result is accepted only within the next 30 minutes, so a message 10
						// seconds late is scheduled but one 40 seconds late is rejected.
						if (DateTime.Now > SDT && (DateTime.Now - SDT).TotalSeconds <= 30) {
							// Se il tempo dista meno di 30 secondi dal 
							// tempo corrente, lo arrotondo al secondo successivo
							SDT = DateTime.Now.AddSeconds(1);
						}
						if (SDT > DateTime.Now && (SDT - DateTime.Now).TotalMinutes <= 30) {
							lock (Sessions) {
								ShutDownTime = SDT;
							}
							context.Response.Write("ShutDown scheduled at " + SDT.ToLongDateString() + " " + SDT.ToLongTimeString());
						} else {
							context.Response.Write("ShutDown not scheduled. Invalid date/time: " + SDT.ToLongDateString() + " " + SDT.ToLongTimeString());
						}
					}
					return;
				}
				// The payload after "TRACE" and one separator character is "id,stat,type"; fewer
				// than three fields throw and end up in the exception reply.
				if (TheMessage.Length>5) if (TheMessage.Substring(0,5).Equals("TRACE" )) {
					TraceManager TM = null;
					// The trace manager is created once per application, and logs an APPRESTART
					// event the first time.
					lock (context.Application) {
						TM = (TraceManager)context.Application.Get("$TraceManager$");
						if (TM==null) {
							TM = new TraceManager();
							context.Application.Set("$TraceManager$", TM);
							TM.TraceEvent(new IDVariant("APPRESTART"), new IDVariant("L'applicazione è stata riavviata"), false);
						}
					}
					String[] Params = TheMessage.Substring(6).Split(',');
					// TryParse leaves 0 on unreadable input, so a bad stat field gives the
					// non-statistics XML.
					int IDVidX; int.TryParse(Params[0], out IDVidX);
					int IsStat; int.TryParse(Params[1], out IsStat);
					String Type = Params[2];
					TM.Update(IDVidX, Type);
					context.Response.ContentType = "application/xml";
					context.Response.Write(TM.SaveToXML(IsStat != 0));
					return;
				}
				// With $$SessID$$ a single session is targeted, looked up in Sessions or, with an
				// "SS-" prefix, through SSManager; without it every HttpSessionState whose WEP is
				// set is taken.
				String TheVid = context.Request.Form["$$SessID$$"];
				ArrayList Sess = new ArrayList();
				if (TheVid != null && TheVid.Length>0) {
					Object S = null;
					lock (Sessions) { S = Sessions[TheVid]; }
					if (S==null && TheVid.StartsWith("SS-")) S = SSManager.GetSessionByName(TheVid.Substring(3));
					if (S == null) {
						context.Response.Write("Session with ID = " + TheVid + " not found");
						return;
					}
					// Only HttpSessionState entries are checked for a WebEntryPoint; a
					// ServerSession is added as found.
					if (S is HttpSessionState) {
						WebEntryPoint WEP = (WebEntryPoint)((HttpSessionState)S)["WEP"];
						if (WEP == null) {
							context.Response.Write("Session with ID = " + TheVid + " not yet initialized");
							return;
						}
					}
					Sess.Add(S);
				} else {
					lock (Sessions) {
						foreach (DictionaryEntry T in Sessions) {
							HttpSessionState S = (HttpSessionState)T.Value;
							WebEntryPoint WEP = (WebEntryPoint)S["WEP"];
							if (WEP!=null) Sess.Add(S);
						}
					}
				}
				if (TheMessage.Equals("NUMSES")) {
					context.Response.Write(Sess.Count);
					return;
				}
				if (TheMessage.Equals("ABANDON") && Sess.Count==0) {
					context.Response.Write("No session running");
					return;
				}
				for (int J=0; J<Sess.Count; J++) {
					Object SS = Sess[J];
					WebEntryPoint WEP = null;
					if (SS is HttpSessionState) {
						WEP = (WebEntryPoint)((HttpSessionState)SS)["WEP"];
					} else if (SS is ServerSession) {
						WEP = ((ServerSession)SS).MainFrm;
					}
					
					// Abandoning removes the session from Sessions, ends its trace, clears WEP and
					// abandons it; a ServerSession is ended through SSManager instead.
					if (TheMessage.Equals("ABANDON")) {
						if (SS is HttpSessionState) {
						    HttpSessionState Ss = (HttpSessionState)SS;
						    lock (Sessions) {
							    Sessions.Remove(Ss.SessionID);
							}
							TraceManager TM2 = null;
							lock (context.Application) {
								TM2 = (TraceManager)context.Application.Get("$TraceManager$");
							}
							if (TM2!=null) TM2.EndSession(Ss.SessionID);
						    Ss["WEP"] = null;
						    Ss.Abandon();
						} else if (SS is ServerSession) {
							ServerSession Ss = (ServerSession)SS;
							SSManager.EndSession(Ss.SessionName);
						}
					} else if (TheMessage.Length>6 && TheMessage.Substring(0,6).Equals("MSGBOX")) {
						WEP.set_AlertMessage(new IDVariant(TheMessage.Substring(6)));
					} else if (TheMessage.Equals("RESSTAT")) {
						TraceManager TM2 = null;
						lock (context.Application) {
							TM2 = (TraceManager)context.Application.Get("$TraceManager$");
						}
						if (TM2 != null) {
							if (SS is HttpSessionState) {
							    HttpSessionState Ss = (HttpSessionState)SS;
								TM2.ResetStat(Ss.SessionID);
							} else if (SS is ServerSession) {
							    ServerSession Ss = (ServerSession)SS;
							    TM2.ResetStat("SS-"+Ss.SessionName);
							}
						}
					} else {
						// Any other message is parsed as XML and its first element is passed as an
						// AppMessage; if none is found the raw text becomes the event name, and
						// ServerSessions receive the text through SSManager with "COM" as sender.
						XMLNode XMLrunmessage = null;
						XMLDoc slotMessageDoc = new XMLDoc();
						if (slotMessageDoc.LoadFromString(TheMessage)) {
							while (slotMessageDoc.HasNextNode() && XMLrunmessage==null) {
								XMLNode n = slotMessageDoc.GetNextNode();
								if (n.Type()==1/*Element*/) {		// tipo del nodo di Element
  									XMLrunmessage = n;
								}
							}
						}
					    if (SS is HttpSessionState) {
							// Locking the WebEntryPoint keeps this call from running alongside
							// other code that locks the same instance.
							lock (WEP) {
								if (XMLrunmessage!=null) {
									WEP.OnBrowserMessage(new IDVariant("AppMessage"), XMLrunmessage, new IDVariant());
								} else {
									WEP.OnBrowserMessage(new IDVariant(TheMessage), null, new IDVariant());
								}
							}
					    } else if (SS is ServerSession) {
					        ServerSession Ss = (ServerSession)SS;
					        SSManager.SendMessage("COM", Ss.SessionName, TheMessage, null);
					    }
					}
				}
				context.Response.Write("OK");
			} catch (Exception ex) {
				context.Response.Write("EXCEPTION\n\n");
				context.Response.Write(ex.Message);
			}
		}
	
		/// <summary>
		/// ShutDownMessage moves from 0 to 1 to 2 so each warning appears once; minutes are rounded
		/// up, so 12.3 minutes left shows 13.
		/// </summary>
		public void CheckRestartWarning() {
			lock (Sessions) {
				if (ShutDownTime != DateTime.MinValue) {
					int minutesLeft = (int)Math.Ceiling((ShutDownTime - DateTime.Now).TotalMinutes);
					// With at most one minute left at the first check, the state skips to 1 so
					// only the one-minute warning is shown.
					if (minutesLeft >= 0 && ShutDownMessage == 0 && minutesLeft <= 1) ShutDownMessage = 1;

					IDVariant TheMessage = new IDVariant();
					if (minutesLeft >= 0 && ShutDownMessage == 0) {
						ShutDownMessage = 1;
						TheMessage = IDL.FormatMessage(new IDVariant(this.RTCObj.GetConst("09FBCD44-0100-47DE-BC87-6A33FB5AFC1C", "L'applicazione è in fase di aggiornamento e verrà riavviata tra |1 minuti. Si consiglia di terminare la sessione di lavoro e chiudere il browser")), new IDVariant((long)minutesLeft));
						if (iLogoffURL.Length>0) TheMessage = IDL.Add(TheMessage, new IDVariant(this.RTCObj.GetConst("2CCC6E02-DBC6-441f-BDCB-8BC7CC9B0D2D", " cliccando sull'icona X in alto a destra")));
					} else if (minutesLeft >= 0 && ShutDownMessage == 1 && minutesLeft <= 1) {
						ShutDownMessage = 2;
						TheMessage = new IDVariant(this.RTCObj.GetConst("CFDACC16-E400-468E-A8E5-315D7AF44EF5", "L'applicazione è in fase di aggiornamento e verrà riavviata tra 1 minuto. Salvare i dati e chiudere il browser prima possibile"));
					}
					// Called even when no warning applies, in which case the empty IDVariant is
					// set as the alert.
					this.set_AlertMessage(TheMessage);
				}
			}
		}

		public virtual WebEntryPoint CreateWEP() {
			return null;
		}

		        // Supportato solo con ServerSession e request endpoint
        public virtual void OnSessionMessage(IDVariant SessionName, IDVariant Message, IDArray Args, IDVariant Result) {
            DispatchToComp("OnSessionMessage", new object[] { SessionName, Message, Args, Result });
        }
        
        // Ritorna true se l'istanza di WEP è collegata ad una runtime che gira all'interno di una ServerSession (è false su IIS e nelle localsession in ILE)
        public bool IsServerSession() {
            // An empty SessionName means no ServerSession.
            return !SessionName.Equals("");
        }
        
        public IDVariant SendSessionMessage(String ToSessionName, String Msg) {
            // Waits up to 5000 ms by default.
            return SendSessionMessage(ToSessionName, Msg, 5000);
        }
        
        // Supportato solo con ServerSession e request endpoint
        public IDVariant SendSessionMessage(String ToSessionName, String Msg, int Timeout) {
			return SendSessionMessage(ToSessionName, Msg, Timeout, new IDArray());
        }
        
        // Supportato solo con ServerSession e request endpoint, il valore di Timeout 0 significa attesa teoricamente infinita, -1 termina con valore 0 la prima volta che non c'è risposta
		public IDVariant SendSessionMessage(String ToSessionName, String Msg, int Timeout, IDArray Args) {
		    // Imposta il tempo massimo di attesta
			DateTime currTime = DateTime.Now;
			// The deadline is in milliseconds; a Timeout of 0 or less uses 30000 ms for the
			// sending phase.
			long maxTicks = (currTime.Ticks / TimeSpan.TicksPerMillisecond) + (Timeout <= 0 ? 30000 : Timeout);

			// Avviso se tra gli argomenti ci sono oggetti
			for (int I=0; I<Args.Size(); I++) {
				Object Arg = Args.GetNative()[I];
				if (Arg!=null && !(Arg is IDVariant)) DTTObj.AddMsg(2, "", 400, "MainFrm.SendSessionMessage", "It's not recommended to pass objects as arguments of a message to avoid problems of concurrent memory access");
			}

			// Invio del messaggio finché il destinatario non lo accetta
			IDVariant Result = new IDVariant();
			bool Sent = false;
			// Sending is retried every 50 ms until SSManager hands back a Result whose type is not
			// 0, meaning the recipient accepted it.
			while (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond < maxTicks) {
				Result = SSManager.SendMessage(this.SessionName, ToSessionName, Msg, Args);
				lock (Result) {
					Sent = Result.Type != 0;
				}
				if (Sent) break;
				// Breve attesa di 50 millisecondi
				Thread.Sleep(50);
			}

			if (!Sent) return new IDVariant();

			// A Timeout of 0 adds 24 hours for the reply; otherwise the reply shares the same
			// deadline, so with 5000 ms and 1200 ms spent sending, 3800 ms remain.
			if (Timeout == 0) maxTicks += 86400000;

			// Attesa della risposta
			while (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond < maxTicks) {
				lock (Result) {
					// Result is shared with the recipient and read under its lock; an integer of 0
					// or less means still pending, and with Timeout -1 a value of -1 returns 0 at
					// once.
					if (Timeout == -1 && Result.Type == 1 && Result.intValue() == -1) {
						// Il messaggio non è stato recepito dal programma
						Result.set(new IDVariant());
						return new IDVariant(0L);
					}
					// A positive integer ends the wait with an empty answer, and any other type is
					// copied out as the answer; Result is then cleared.
					if (Result.Type != 1 || Result.intValue() > 0) {
						IDVariant Answer = Result.Type == 1 ? new IDVariant() : new IDVariant(Result);
						Result.set(new IDVariant());
						return Answer;
					}
				}
				// Breve attesa di 50 millisecondi
				Thread.Sleep(50);
			}

			// Non viene restituita nessuna risposta
			lock (Result) {
				// On timeout the shared Result is cleared so a late reply is not left behind, and
				// an empty value is returned.
				Result.set(new IDVariant());
			}
			return new IDVariant();
		}
	}
}
