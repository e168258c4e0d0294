using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Web;
using System.Web.Services;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
namespace com.obrivia.ids
{
	/// <summary>
	/// Webentrypoint implemenation for IntalJ.
	/// </summary>
	public partial class WebEntryPoint: IWebEntryPoint
	{
		public virtual void IWRD3_UserEvent(string EventName)
		{
			if (EventName.Length > 0 && EventName.ToUpper().Equals("SW"))
			{
				// Service worker

				try
				{
					string filePath = RealPath + "/serviceWorker.json";
					FileInfo fileInfo = new FileInfo(filePath);
					if (!fileInfo.Exists || fileInfo.Length == 0)
					{
						// Created dynamically
						CreateServiceWorker();
						// FileInfo caches its state, so without Refresh the Exists check below
						// would still report the state from before the worker was created.
						fileInfo.Refresh();
					}

					if (fileInfo.Exists)
					{
						// Read from file
						StringBuilder sb = new StringBuilder();
						sb.Append("const precachingItems = ");
						sb.Append(File.ReadAllText(filePath, System.Text.Encoding.UTF8));
						sb.AppendLine(";");
						sb.AppendLine("const cacheName = \"" + RTCObj.AppGuid + "\";");
						sb.AppendLine("");

						string swPath = RealPath + "/serviceWorker.js";
						FileInfo swInfo = new FileInfo(swPath);
						sb.Append(File.ReadAllText(swPath, System.Text.Encoding.UTF8));

						// The older of the two write times is used so Last-Modified never runs
						// ahead of either source file.
						DateTime lastModified = new DateTime(Math.Min(fileInfo.LastWriteTime.Ticks, swInfo.LastWriteTime.Ticks));
						Response.ContentType = "text/javascript";
						Response.CacheControl = "public";
						Response.Expires = 5;
						Response.Cache.SetLastModified(lastModified);
						// The ETag is the hash of the assembled script, so changing the JSON, the
						// template or the application GUID yields a new tag even when the dates
						// are unchanged.
						string eTag = CalculateETag(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
						Response.Cache.SetETag(eTag);
						string sIfNoneMatch = Request.Headers["If-None-Match"];
						// The tag comparison ignores case, and any mismatch or missing header
						// sends the whole script.
						if (sIfNoneMatch == null || string.Compare(eTag, sIfNoneMatch, true) != 0)
						{
							// No active caching, send file
							WriteStr(sb.ToString());
						}
						else
						{
							// Active caching
							Response.StatusCode = 304;
						}
						// Marking the desktop as rendered keeps the normal page render from being
						// appended to the script.
						DesktopRendered = true;
					}
					else
						Response.StatusCode = 404;
				}
				catch (Exception e)
				{
					DTTObj.AddException("", "MainFrm.IWRD3_UserEvent", "Error while sending serviceWorker.js", e);
					Response.StatusCode = 500;
				}

				return;
			}

			if (EventName.Length > 0 && EventName.ToUpper().Equals("GZ"))
			{
				// Return a file with active caching
				string sFn = GetParameter("FN");

				// Allowed files
				bool allowFile = sFn != null && (sFn.Equals("rd3_sm.css") || sFn.Equals("RD3/full.js") || sFn.Equals("RD4/full.js") || sFn.Equals("JScript/full.js") || sFn.Equals("rtcconst.ini") ||
						sFn.EndsWith(".ttf") || sFn.EndsWith(".idf") || sFn.StartsWith("voice_") || sFn.Equals("prjVoice.xml"));
				// Prevent directory changes
				if (allowFile && sFn.IndexOf("..") != -1)
					allowFile = false;
				// Voice
				if (sFn != null && (sFn.StartsWith("voice_") || sFn.Equals("prjVoice.xml")))
					sFn = "DB/" + sFn;

				// Check if file exists
				if (allowFile && File.Exists(RealPath + "/" + sFn))
				{
					// Set caching strategy
					Response.CacheControl = "Public";

					// Allow caching for 1440 minutes
					if (!sFn.Equals("JScript/full.js"))
						Response.Expires = 1440;

					// Set content type
					string sExt = new FileInfo(sFn).Extension.ToUpper();
					if (sExt == ".CSS")
						Response.ContentType = "text/css";
					else if (sExt == ".JS")
						Response.ContentType = "application/x-javascript";
					else if (sExt == ".TTF" || sExt == ".IDF")
						Response.ContentType = "application/octet-stream";
					else if (sExt == ".XML")
						Response.ContentType = "application/xml";

					// Calculate file hash

					FileStream fs = new FileStream(RealPath + "/" + sFn, FileMode.Open, FileAccess.Read, FileShare.Read);
					// A single Read fills the whole buffer only if the stream returns every byte
					// at once; the hash and the body both come from this buffer.
					byte[] buff = new byte[fs.Length];
					fs.Read(buff, 0, buff.Length);
					fs.Close();
					string eTag = CalculateETag(buff);

					
					// Latest modification date, never in the future
					DateTime lastModified = new FileInfo(RealPath + "/" + sFn).LastWriteTime;
					// A write time later than the server clock is clamped so the Last-Modified
					// header never lies in the future.
					if (lastModified > DateTime.Now)
						lastModified = DateTime.Now;
					Response.Cache.SetLastModified(lastModified);
					
					// Read If-None-Match header
					string sIfNoneMatch = Request.Headers["If-None-Match"];
					if (sIfNoneMatch == null || string.Compare(eTag, sIfNoneMatch, true) != 0)
					{
						// No active caching, send file
						Response.Cache.SetETag(eTag);
						
						// Font files go out as raw bytes; the other files are decoded with the
						// Windows code page 1252 and written as text.
						if (sFn.EndsWith(".ttf") || sFn.EndsWith(".idf"))
							OutStr.Write(buff, 0, buff.Length);
						else
							WriteStr(Encoding.GetEncoding(1252).GetString(buff));
					}
					else
					{
						// Active caching
						Response.StatusCode = 304;
					}
				}
				else
				{
					Response.StatusCode = 404;
					DTTObj.AddMsg(2, "", 100, "MainFrm.IWRD3_UserEvent", "Invalid RD3-GZ request: file " + (sFn != null ? sFn : "<NULL>"));
				}
				return;
			}

			if (EventName.Length > 0 && EventName.ToUpper().Equals("IMG"))
			{
				RenderAllImages(false);
				return;
			}
			
			// Role checking comes after the static-file branches, so the service worker, cached
			// files and images are served without it.
			if (!RolObj.CheckRole())
			{
				// Invalid role got from query string: just rerender the static page
				RD3Reset();
				RenderPage();
				return;
			}

			// Read XML request
			StringBuilder SBuf = new StringBuilder();
			StreamReader SReader = new StreamReader(Request.InputStream);
			while (!SReader.EndOfStream)
				SBuf.Append(SReader.ReadToEnd());

			// Only browser subclass 3 gets this repair; everything else is parsed exactly as
			// received.
			if (BrowserSubClass == 3)
			{
				// IE sends a strange malformed posts that must be changed before parsing - always
				// Remove from the 2nd <?xml tag forward

				string sBuf = SBuf.ToString();
				int iFirstIdx = sBuf.IndexOf("<?xml");
				// The offset of one skips the first "<?xml" so only a second declaration is found;
				// when there is none the buffer is parsed unchanged, and when there is one
				// everything up to the first '>' is dropped.
				int iSecondIdx = sBuf.Substring(iFirstIdx + 1).IndexOf("<?xml");
				if (iFirstIdx != -1 && iSecondIdx != -1)
					SBuf = new StringBuilder(sBuf.Substring(sBuf.IndexOf(">") + 1));
			}


			XMLDoc doc = new XMLDoc();
			// A null resolver stops the parser from loading external entities or DTDs named in the
			// posted XML.
			doc.GetDocument().XmlResolver = null;
			doc.LoadFromString(SBuf.ToString());
			XMLNode rd3Active = doc.GetNextNode();
			// A leading "xml" declaration node is skipped; a document holding nothing else ends
			// the request with no reply.
			if (rd3Active != null && rd3Active.Name().Equals("xml"))
			{
				if (doc.HasNextNode()) rd3Active = doc.GetNextNode(); else return;
			}
			
			if (rd3Active == null)
			{
				RD3Reset();
				RenderPage();
				return;
			}
			
			int iReqNum = 0;
			// A numeric "num" attribute marks a sequenced request; the only other value accepted
			// is "owa".
			if (Int32.TryParse(rd3Active.GetAttribute("num"), out iReqNum))
			{
				// New style
				if (iReqNum < RD3LastRequest)
				{
					// The incoming request has a lower number than the last received, so it may be arrived after and must be skipped
					// The only exception is that it is a Restart (in some devices with browsers in background it may arrive the first message after the second) 
					System.Xml.XmlNode n = rd3Active.GetNode().SelectSingleNode("start");
					// A late request that carries a "start" node is still processed, so a restart
					// that arrives out of order is not lost.
					if (n == null)
					{
						DTTObj.AddMsg(2, "", 200, "MainFrm.IWRD3_UserEvent", "Request number " + iReqNum + " is arrived after request number " + RD3LastRequest + " : Skipping request");

						// Get current tree and shows it
						RenderPage();
						return;
					}
				}
				else if (RD3LastRequest == 0 && iReqNum > 1)
				{
					// Activating a new session reset to reinit everything and than parse request

					RD3Reset();
					RenderPage();
					return;
				}
				
				// The stored number moves only forward, apart from the late "start" case, which
				// sets it back to the lower number.
				RD3LastRequest = iReqNum;
			}
			else
			{
				// Old style
				if (rd3Active.GetAttribute("num") != "owa")
				{
					DTTObj.AddMsg(2, "", 100, "MainFrm.IWRD3_UserEvent", "Request number not found");
					RD3Reset();
					RenderPage();
					return;
				}
			}
			
			// Discard Keypress if the node is after
			XmlNode xmlDoc = rd3Active.GetNode();
			// Keypress nodes are moved to just after the last "chg", so every value change is
			// applied before the keys typed after it.
			XmlNodeList xmlKeyPress = xmlDoc.OwnerDocument.GetElementsByTagName("keypress");
			if (xmlKeyPress.Count > 0)
			{
				XmlNodeList chgNodeList = xmlDoc.OwnerDocument.GetElementsByTagName("chg");
				if (chgNodeList.Count > 0)
				{
					XmlNode refChg = chgNodeList[chgNodeList.Count-1];
					// Inserting from last to first before the same reference node keeps the
					// keypresses in their original order.
					for (int i = xmlKeyPress.Count-1; i >= 0; --i)
						xmlDoc.InsertBefore(xmlKeyPress[i], refChg.NextSibling);
					// The iterator is reset because the nodes were moved after it was built.
					rd3Active.Reset();
				}
			}
			
			ArrayList visibleForms = new ArrayList();
			if (this.ActiveForm() != null)
			{
				visibleForms.Add(this.ActiveForm());
				this.ActiveForm().GetSubForm(visibleForms);
			}
			foreach (WebForm wf in this.StackForm)
				if (wf.Docked)
				{
					visibleForms.Add(wf);
					wf.GetSubForm(visibleForms);
				}
			
			foreach (WebForm wfc in visibleForms)
				wfc.FocusPriority = 0; // Forces a new calc in GetLiveForms() !
			
			// Starts now to manage incoming messages
			RD3StartRequest();

			if (hasConfirm())
			{
				// Data from datatrees, filechoosers and datalookups should not be fired in case of a confirm 
				XmlNode node = rd3Active.GetNode().SelectSingleNode("msgcfr");
				if (node == null)
					node = rd3Active.GetNode().SelectSingleNode("start");
				
				if (node != null)
				{
					// We accumulate the requests here, pressing a button and answering two messages
					// the first messageConfirm should be processed before the second, so the program perform
					// the right Action in this order.
					XmlNode actNode = rd3Active.GetNode();
					XmlDocument actDoc = actNode.OwnerDocument;
					// The confirm answer or the restart is moved to the front so it runs before
					// the messages queued while the confirm was open.
					if (actNode.FirstChild != node) // prepend "msgcfr" or "start"
						actNode.InsertBefore(node, actNode.FirstChild);
					XmlNode referNode = node;
					for (int i = 0; i < this.confirmNodes.Count; i++)
					{
						XMLNode n = (XMLNode) this.confirmNodes[i];
						XmlNode sNode = n.GetNode();
						// Queued nodes belong to an earlier document, so each is rebuilt in this
						// document with its attributes and content copied.
						XmlNode newNode = actDoc.CreateNode(XmlNodeType.Element, sNode.Name, "");
						for (int j = 0; j < sNode.Attributes.Count; j++)
						{
							string nameAttribute = sNode.Attributes.Item(j).Name;
							string valueAttribute = sNode.Attributes.Item(j).Value;
							XmlAttribute attribute = actDoc.CreateAttribute(nameAttribute);
							attribute.Value = valueAttribute;
							newNode.Attributes.Append(attribute);
						}
						newNode.InnerXml = sNode.InnerXml;  // copia il contenuto 
						// Each copy goes after the previous one, so the queued messages keep their
						// arrival order behind the answer.
						actNode.InsertAfter(newNode, referNode); // appende il comando in sequenza al precedente
						referNode = newNode;
					}
					rd3Active.Reset();
					this.set_hasConfirm(false);
					confirmNodes.Clear();
				}
				else
				{
					// Check if the current message is a refresh, if the form is invalidated for any reason,
					// like an ActionFailed or an exception while checking, (set ErrorChecking = 3 for a loop), 
					// we will discard the cached messages, so do not send an extra refresh after panacf. (Dw17136)
					node = rd3Active.GetNode().SelectSingleNode("refresh");
					// A refresh while a confirm is open throws away the queued messages, so they
					// are not replayed after the panel is revalidated.
					if (node != null)
					{
						this.set_hasConfirm(false);
						confirmNodes.Clear();
					}
				}
			}
			
			// modified clients set this flags and the logic activates at the end
			RD3PanRevalidate = false;
			bool bRD3RerenderDone = true;
			while (rd3Active.HasNextNode())
			{
				XMLNode chg = rd3Active.GetNextNode();
				bool bRD3RerenderReq = true;

				// While a confirm is pending, messages are only queued and no handler runs.
				if (hasConfirm())
				{
					// Asking a confirmation we accumulate the queue of messages because the server
					// don't send the display nor reset the incoming queue
					confirmNodes.Add(chg);
				}
				else
				{
					// "-1" is the only value that counts as a pressed modifier; a missing
					// attribute clears the key.
					this.set_ShiftKey(chg.GetAttribute("shp") == "-1");
					this.set_CtrlKey(chg.GetAttribute("ctp") == "-1");
					this.set_AltKey(chg.GetAttribute("atp") == "-1");
					
					string sActiveEl = chg.GetAttribute("ace");
					if (sActiveEl != null && sActiveEl.Length > 0)
					{
						PField fld = RD3FindField(sActiveEl);
						if (fld != null)
						{
							WebForm f = fld.Parent.Parent;
							if (f.FocusPriority == 0)
							{
								// Movement of a field by mouse
								f.ActiveElement = "F" + fld.Parent.FrIndex + "C" + fld.Index + "R0";
							}
						}
						else
						{
							WebFrame fr = FindWebFrame(sActiveEl);
							if (fr != null && fr is IDPanel)
							{
								WebForm f = fr.Parent;
								f.ActiveElement = "F" + fr.FrIndex + "C0R0";
							}
						}
					}
					
					// The "chg" that set the flag does not trigger revalidation; the first message
					// of any other kind does it once.
					if (RD3PanRevalidate && !chg.Name().Equals("chg"))
					{
						// Revalidate panels only if these messages are coming after a value change
						// This means that the phisical client has changed one or more fields in the panel
						// so the panel became in status "Edited" and must revalidate before doing other things
						
						// Design matter: loop again all the zoom controls of the opened frames until
						// no more new frames discovered to have a valid list
						
						ArrayList discovered = new ArrayList();
						bool discoat = true;
						// Ending a panel request can open new forms, so the live forms are scanned
						// again until a pass finds no new one.
						while (discoat)
						{
							discoat = false;
							ArrayList lfs = GetLiveForms();
							for (int k = 0; k < lfs.Count; k++)
							{
								WebForm f = (WebForm) lfs[k];
								if (!discovered.Contains(f))
								{
									discovered.Add(f);
									discoat = true;
									for (int j = 0; j < f.Frames.Length; j++)
									{
										WebFrame wf = f.Frames[j] != null ? f.Frames[j].Content : null;
										if (wf != null && wf is IDPanel)
											wf.RD3EndRequest();
									}
								}
							}
						}

						RD3PanRevalidate = false;
					}
					String cmd = chg.Name();
					if (EventName.Equals("OWABackOnline"))
						cmd = "owa_" + cmd;
					IDVariant oe = new IDVariant();
					MainFrm.DTTObj.AddMsg(3, "", 400, "MainFrm.OnBrowserMessage", "Firing OnBrowserMessage event");
					MainFrm.DTTObj.AddParameter("", "", "Message", new IDVariant(cmd));
					MainFrm.DTTObj.AddParameter("", "", "Node", chg);
			
					OnBrowserMessage(new IDVariant(cmd), chg, oe);
					// When a handler has already eaten a message it is skipped, except in the
					// back-online replay, which always runs.
					if (!oe.isTrue() && !EventName.Equals("OWABackOnline")) // Only the "online" message can't be eaten
					{
					switch (cmd)
					{
						case "rfi":
							// "continue" skips the re-render flag, the eat-next-message handling
							// and the confirm queueing below.
							continue; // Eat message
						case "start":
							bRD3RerenderReq = HandleStartEvent(chg);
							break;
						case "refresh":
							bRD3RerenderReq = HandleRefreshEvent();
							break;
						case "chg":
							bRD3RerenderReq = HandleChgEvent(chg);
							break;
						case "clk":
							bRD3RerenderReq = HandleClkEvent(chg);
							break;
						case "close":
							bRD3RerenderReq = HandleFormCloseEvent(chg);
							break;
						case "confirm":
							bRD3RerenderReq = HandleFormConfirmEvent(chg);
							break;
						case "timer":
							bRD3RerenderReq = this.HandleTimerEvent(chg);
							break;
						case "trnexp":
							bRD3RerenderReq = HandleExpansionEvent(chg);
							break;
						case "flclk":
							bRD3RerenderReq = HandleFlClkEvent(chg);
							break;
						case "claclk":
							bRD3RerenderReq = HandleCloseAllEvent(chg);
							break;
						case "col":
							bRD3RerenderReq = HandleCollapseEvent(chg);
							break;
						case "btb":
							bRD3RerenderReq = HandleButtonBarEvent(chg);
							break;
						case "panscr":
							bRD3RerenderReq = HandlePanelScrollEvent(chg);
							break;
						case "graclk":
							bRD3RerenderReq = HandleGraphClick(chg);
							break;
						case "pdfprint":
							bRD3RerenderReq = HandlePdfPrint(chg);
							break;
						case "tab":
							bRD3RerenderReq = HandleTabClick(chg);
							break;
						case "drp":
							bRD3RerenderReq = HandleDrop(chg);
							break;
						case "trasf":
							bRD3RerenderReq = HandleTransform(chg);
							break;
						case "rclk":
							bRD3RerenderReq = HandleTreeRightClkEvent(chg);
							break;
						case "booktb":
							bRD3RerenderReq = this.HandleBookToolbarEvent(chg);
							break;
						case "pantb":
							bRD3RerenderReq = HandlePanelToolbarEvent(chg);
							break;
						case "srcbox":
							bRD3RerenderReq = HandleSearchBox(chg);
							break;
						case "more":
							bRD3RerenderReq = HandlePanelMoreRows(chg);
							break;
						case "panpg":
							bRD3RerenderReq = HandlePageClick(chg);
							break;
						case "panrs":
							bRD3RerenderReq = HandlePanelRowSelector(chg);
							break;
						case "panms":
							bRD3RerenderReq = HandlePanelMultiSel(chg);
							break;
						case "chgrow":
							bRD3RerenderReq = HandlePanelChangeRow(chg);
							break;
						case "msgcfr":
							bRD3RerenderReq = HandleMessageConfirm(chg);
							break;
						case "resend":
							Response.ContentType = "application/xml";
							Response.ContentEncoding = new UTF8Encoding();
							if (LastRD3Reply != null)
								WriteStr(LastRD3Reply);
							// Return otherwise the resend message must be processed also
							return;
						case "resize":
							bRD3RerenderReq = HandleResize(chg);
							break;
						case "cmd":
							bRD3RerenderReq = this.HandleCommand(chg);
							break;
						case "repos":
							bRD3RerenderReq = this.HandleRepositioning(chg);
							break;
						case "chgwst":
							bRD3RerenderReq = this.HandleChangeWindowState(chg);
							break;
						case "rawclk":
							bRD3RerenderReq = HandleRawClick(chg);
							break;
						case "sound":
							bRD3RerenderReq = this.HandleSound(chg);
							break;
						case "rdcol":
							bRD3RerenderReq = this.HandleReorderColumn(chg);
							break;
						case "rescol":
							bRD3RerenderReq = this.HandleResizeColumn(chg);
							break;
						case "gdd":
							bRD3RerenderReq = HandleGenericDragDrop(chg);
							break;
						case "grlexp":
							bRD3RerenderReq = HandleExpandListGroup(chg);
							break;
						case "grpcol":
							bRD3RerenderReq = HandleGroupCollapseEvent(chg);
							break;
						case "txtsel":
							bRD3RerenderReq = this.HandleTextSelection(chg);
							break;
						case "fev":
							bRD3RerenderReq = this.HandleClientFocus(chg);
							break;
						case "keypress":
							bRD3RerenderReq = this.HandleKeyPress(chg);
							break;
						case "chgloc":
							bRD3RerenderReq = this.HandleChangeLocation(chg);
							break;
						case "chgmot":
							bRD3RerenderReq = this.HandleDeviceMotion(chg);
							break;
						case "menures":
							bRD3RerenderReq = this.HandleSideMenuResize(chg);
							break;
						case "shell":
							bRD3RerenderReq = this.HandleShellReply(chg);
							break;
						case "voice":
							bRD3RerenderReq = this.HandleVoice(chg);
							break;
						case "sczsel":
							bRD3RerenderReq = this.HandleScreenZoneSel(chg);
							break;
						case "graopt":
							bRD3RerenderReq = this.HandleGraphOptions(chg);
							break;
						case "qbeset":
							bRD3RerenderReq = HandleListQBE(chg);
							break;
						case "qbecombo":
							bRD3RerenderReq = HandleListQBECombo(chg);
							break;
						case "qbeclall":
							bRD3RerenderReq = HandleClearAllListQBE(chg);
							break;
						case "moev":
							bRD3RerenderReq = HandleClientMouseOver(chg);
							break;
						case "fldlistvis":
							bRD3RerenderReq = HandleFieldListShow(chg);
							break;
						case "cseev":
							bRD3RerenderReq = this.HandleCustomElementEvent(chg);
							break;
						default:
							break;
					}
					// One handler returning false makes the whole request go through
					// IWRD_UserEvent instead of RenderPage.
					bRD3RerenderDone &= bRD3RerenderReq;
					
					EatNextMessage = false;
					if (ShouldEatNextMessage)
					{
						EatNextMessage = true;
						ShouldEatNextMessage = false;
					}
					UpdateIMDBState();
					
					// A message that opened a confirm is queued itself, so it is replayed once the
					// confirm is answered.
					if (hasConfirm())
					{
						confirmNodes.Add(chg);
					}
					}
				}
			}

			// The loop ends only if RefreshAllLookups removes entries; each entry is
			// "form|lookup", where an empty side means null and a missing '|' throws.
			while (RefreshLookups.Count > 0)
			{
				string temp = (string) RefreshLookups[0];
				string[] sg = temp.Split(new char[] { '|' });

				string prevForm = sg[0].Length > 0 ? sg[0] : null;
				string lookup = sg[1].Length > 0 ? sg[1] : null;

				RefreshAllLookups(prevForm, lookup, false);
			}
			
			// final event starts when all requests processed
			if (EventName.Equals("OWABackOnline"))
				OnBrowserMessage(new IDVariant("owa_final"), rd3Active.AddNewElement("OWA_FINAL"), new IDVariant());
			
				RD3EndRequest();

			if (EventName.Equals("OWABackOnline"))
			{
				// In back-online mode the client expects only "OK", so the desktop is not rendered
				// again.
				DesktopRendered = true; // To ensure that rerender desktop does not happen
				WriteStr("OK");
			}
			else
			{
				if (bRD3RerenderDone)
				{
					// At this point force a render
					RenderPage();
				}
				else
				{
					// The message has been eaten, rerender the page
					IWRD_UserEvent("");
				}
			}
		}
		
		public string CalculateETag(byte[] buffer)
		{
			MD5CryptoServiceProvider md5service = new MD5CryptoServiceProvider();
			byte[] md5hash = md5service.ComputeHash(buffer);
			
			// An MD5 hash is 16 bytes, exactly what the Guid constructor takes, so every tag has
			// the same quoted GUID form.
			Guid guid = new Guid(md5hash);
			return "\"" + guid.ToString() + "\"";
		}
		
		/// <summary>
		/// Renders the RD3 differences to create the difference request that will be sent in the Response
		/// </summary>
		public virtual void RenderDifferences3()
		{
			XMLDoc doc = new XMLDoc();
			XMLNode n = doc.AddNewElement("rd3");
			this.RD3RenderDifferences(n, this.RD3CreateFullTree);
			
			if (this.RD3BlobUploaded)
			{
				// If we use octet-stream the Content-disposition can be set to inline or attachment,
				// inline will print the buffer to the client awfully in IE.
				// With "text/plain" we obtain different behaviour: IE will ask to save the text
				// and NO!!! this part of the buffer is not printed on the user interface.
				// BUT we have a special case: When sending a blob with Mime text/plain and the client
				// is IE6, it will ask to save the stream containing the RD3 XML Differences as ugly
				// binary data, so we have to use OCTET-STREAM there.
				// Another issue is for Access-Denied messages, because in this case IE6 see the txt mime
				// and the attachment as application may cause to download a non intelligible internal error.
				
				string userAgent = Request.Headers[ "User-Agent" ];
				if (userAgent != null && userAgent.IndexOf( "MSIE") != -1)
				{
					// Internet explorer case
					Response.ContentType = "application/octet-stream";
				}
				else
				{
					// Firefox and other clients
					Response.ContentType = "text/plain";
				}
				
				// These 256 filler characters come before the XML in blob-upload replies.
				for (int i = 0; i < 256; i++)
					Out.Write("p"); // tell theand IE blob uploader that the datalength is more than expected (128 in this case)
			}
			else
				Response.ContentType = "application/xml";

			MainFrm.Response.ContentEncoding = new UTF8Encoding();
			doc.SaveToStream(Out);
			
			// These flags and the event list describe one reply, so they are cleared after it is
			// written.
			this.RD3BlobUploaded = false;
			this.RD3CreateFullTree = false;
			this.RD3Events.Clear();
			
			// Only browser type 2 keeps a copy of the reply, so "resend" replays nothing for other
			// browsers.
			if (BrowserInfo() == 2)
			{
				LastRD3Reply = doc.SaveToString();
			}
		}

		#region RD3 Events

		private bool HandleStartEvent(XMLNode chg)
		{
			RD3CreateFullTree = true;
			return true;
		}

		private bool HandleRefreshEvent()
		{
			return true;
		}

		private bool HandleChgEvent(XMLNode chg)
		{
			String objname = chg.GetAttribute("oid");
			String par1 = chg.GetAttribute("par1");
			if (objname.StartsWith("spn"))
			{
				com.obrivia.idre.ARptSpan sp = RD3FindSpan(objname);
				if (sp != null)
				{
					sp.ProcessRequest(new IDVariant(par1));
				}
			}
			if (objname.StartsWith("trn"))
			{
				// The tree id is the text from the second colon on, and the node key lies between
				// the first two colons.
				int c1 = objname.IndexOf(":");
				int c2 = objname.IndexOf(":", c1 + 1);
				if (c1 > -1 && c2 > -1)
				{
					String key = objname.Substring(c1 + 1, c2 - c1 - 1);
					ATree trvw = (ATree) FindWebFrame(objname.Substring(c2));
					if (trvw != null)
					{
						trvw.RD3SelectNode(key, par1 == "on");
					}
				}
			}
			if (objname.StartsWith("val"))
			{
				// Handle a Variable Data Zoom value change
				int c1 = objname.IndexOf(":"); int c2 = objname.IndexOf(":", c1 + 1); int c3 = objname.IndexOf(":", c2 + 1);
				// Three colons are required; the panel id is the text from the third colon on.
				if (c1 > -1 && c2 > -1 && c3 > -1)
				{
					IDPanel pn = (IDPanel) FindWebFrame(objname.Substring(c3));
					if (pn != null)
					{
						pn.RD3ValChange(objname, par1);
						RD3PanRevalidate = true;
					}
				}
			}
			
			return true;
		}

		private bool HandleGenericDragDrop(XMLNode node)
		{
			String objname = node.GetAttribute("oid");
			String dragName = node.GetAttribute("obn");
			Object dragObj = this.FindWebFrame(dragName);
			if (dragObj == null)
				dragObj = RD3FindCommand(dragName);
			Object dropObj = this.FindWebFrame(objname);
			if (dropObj == null)
				dropObj = RD3FindCommand(objname);
			if (dragObj != null && dropObj != null)
			{
				if (dragObj is ACommand)
					CmdObj.GenericDrag(node, (ACommand)dragObj, dropObj);
				if (dragObj is WebFrame)
				{
					WebFrame frame = (WebFrame)dragObj;
					// A frame inside a tab strip passes the drag to the tab view that holds it,
					// not to the frame itself.
					if (dragName.StartsWith("tab") && frame.Parent != null && frame.FrIndex > -1 && frame.Parent.Frames[frame.FrIndex].InTabbed && frame.Parent.Frames[frame.Parent.Frames[frame.FrIndex].TabIdx] != null)
					{
						OTabView view = (OTabView)frame.Parent.Frames[frame.Parent.Frames[frame.FrIndex].TabIdx].Content;
						view.GenericDrag(node, dropObj);
					}
					else
						frame.GenericDrag(node, dropObj);
				}
			}
			return true;
		}

		#endregion
	}
}
