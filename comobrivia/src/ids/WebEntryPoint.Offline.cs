/*
 * Builds per-component client behaviour for the web entry point: tooltip events, dispatch of named
 * calls down to child components and up to the owner, application messages, key masks, theme
 * detection, the offline file list and service-worker JSON, MIME lookups, tracing and sync
 * requests. Many members first hand the call to CompOwner, so state such as key masks, the MIME
 * map and tracing lives on the top owner. DispatchToComp and FireOnAppMessage share a list of
 * already-notified namespaces so a shared component instance runs once per dispatch.
 * GetManifestFileList feeds CreateServiceWorker, which writes each listed URL with its file's
 * last-write time.
 */
using System;

namespace com.obrivia.ids
{
	public partial class WebEntryPoint: IWebEntryPoint
	{
		#region Tooltip

		/// <summary>
		/// Adds a "tooltip" event for ObjID and sends an attribute only when its value differs from
		/// the default the code assumes: -1 for anchors and size, 0 for position, 750 and 4000 for
		/// the delays, "info" for style, true for the whisker and null for the image. For example,
		/// ShowDelay 750 adds nothing, while ShowDelay 500 adds showdelay="500". Title and text are
		/// always set.
		/// </summary>
		public void ShowTooltip(string Text, string Title, string ObjID, int AnchorX, int AnchorY, int Position, int ShowDelay, int HideDelay,
									  bool ShowOnInactivity, int Width, int Height, string Style, bool HasWhisker, string Image)
		{
			RD3Event ev = RD3AddEvent("tooltip", ObjID);
			ev.CanSendInFulltree = true;
			ev.SetAttribute("title", Title);
			ev.SetAttribute("text", Text);
			if (AnchorX != -1)
				ev.SetAttribute("anchorx", AnchorX.ToString());
			if (AnchorY != -1)
				ev.SetAttribute("anchory", AnchorY.ToString());
			if (Position != 0)
				ev.SetAttribute("position", Position.ToString());
			if (ShowDelay != 750)
				ev.SetAttribute("showdelay", ShowDelay.ToString());
			if (HideDelay != 4000)
				ev.SetAttribute("hidedelay", HideDelay.ToString());
			if (ShowOnInactivity)
				ev.SetAttribute("showoninactivity", "1");
			if (Width != -1)
				ev.SetAttribute("width", Width.ToString());
			if (Height != -1)
				ev.SetAttribute("height", Height.ToString());
			if (Style != "info")
				ev.SetAttribute("style", Style);
			if (!HasWhisker)
				ev.SetAttribute("haswhisker", "0");
			if (Image != null)
				ev.SetAttribute("image", Image);
		}

		#endregion
		/// <summary>
		/// Calls the public method named meth on each child in CompList through reflection. The
		/// notified-namespace list is stored on the application object, so nested dispatches see
		/// the outer call's list. Only the call that created the list clears it in the finally
		/// block.
		/// </summary>
		public void DispatchToComp(string meth, object[] par)
		{
			// With no children there is nothing to call and no shared list is created.
			if (CompList.Count == 0) return;
			// on get db by name is now directly invoked on common components because we need to give precedence on components that implements OnGetDBByName
			if (meth.Equals("OnGetDBByName")) return;
			// True only for the outermost dispatch, the one that created the shared list and must
			// remove it afterwards.
			bool FirstCompAlreadyNotified;
			System.Collections.ArrayList CompAlreadyNotified = null;
			// The shared list can sit on either of two entry point types, so both are checked when
			// reading, storing and clearing it.
			IWebEntryPoint app = GetApplication();
			if (app is WebEntryPoint) 
			{
				CompAlreadyNotified = ((WebEntryPoint)app).CompAlreadyNotified;
			}
			else if (app is com.obrivia.ws.WebEntryPoint)
			{
				CompAlreadyNotified = ((com.obrivia.ws.WebEntryPoint)app).CompAlreadyNotified;
			}
			if (CompAlreadyNotified == null) 
			{
				CompAlreadyNotified = new System.Collections.ArrayList();
				if (app is WebEntryPoint)
				{
					((WebEntryPoint)app).CompAlreadyNotified = CompAlreadyNotified;
				}
				else if (app is com.obrivia.ws.WebEntryPoint)
				{
					((com.obrivia.ws.WebEntryPoint)app).CompAlreadyNotified = CompAlreadyNotified;
				}
				FirstCompAlreadyNotified = true;
			}
			else 
			{
				FirstCompAlreadyNotified = false;
			}
			try
			{
			// A shared instance is skipped once its namespace is in the list, so a component
			// reachable from several owners runs once per dispatch. A non-shared instance is
			// called every time.
			foreach(WebEntryPoint wep in CompList)
				if (!wep.SharedInstance || CompAlreadyNotified.IndexOf(wep.CompNameSpace) == -1)
				{
					// The cache key joins namespace and method name, e.g. "Ns.InitApp". Only
					// methods that are found get cached, so a missing method is looked up again on
					// every dispatch.
					string methKey = wep.CompNameSpace + "." + meth;
					System.Reflection.MethodInfo md = (System.Reflection.MethodInfo)CompDispatchMethodsCache[methKey];
					if (md == null)
					{
						md = wep.GetType().GetMethod(meth);
						if (md != null)
						{
							CompDispatchMethodsCache[methKey] = md;
						}
					}
					if (md != null)
					{
						// The namespace is recorded before the InitApp check, so a component whose
						// InitApp is skipped still counts as notified.
						CompAlreadyNotified.Add(wep.CompNameSpace);
						if (meth == "InitApp") 
						{
							// I componenti non ereditano (come il LoginPopup)
							if (wep.InitAppDone) 
							{
								continue;
							}
							else 
							{
								// The flag is set before the call, so InitApp runs at most once
								// per component, even if the call throws.
								wep.InitAppDone = true;
							}
						}
						// Exceptions from the invoked method are wrapped by reflection and abort
						// the rest of the loop; the outermost call still clears the list.
						md.Invoke(wep, par);
					}
				}
			}
			finally
			{
			if (FirstCompAlreadyNotified) 
			{
				if (app is WebEntryPoint)
				{
					((WebEntryPoint)app).CompAlreadyNotified = null;
				}
				else if (app is com.obrivia.ws.WebEntryPoint)
				{
					((com.obrivia.ws.WebEntryPoint)app).CompAlreadyNotified = null;
				}
			}
			}
		}
		/// <summary>
		/// Calls the public method named meth on the owner, using CompOwner when it is set and
		/// CompOwnerNT otherwise. It does nothing when there is no owner or the owner has no such
		/// method.
		/// </summary>
		public void DispatchToOwner(string meth, object[] par)
		{
			if (CompOwner == null && CompOwnerNT == null) return;
			object owner = (CompOwner != null ? (object)CompOwner : CompOwnerNT);
			System.Reflection.MethodInfo md = owner.GetType().GetMethod(meth);
			if (md != null)
			{
				md.Invoke(owner, par);
			}
		}
		/// <summary>
		/// Sends the message up the chain until it reaches a component with no owner. That top
		/// component starts FireOnAppMessage with a new empty list, so every message gets its own
		/// notified set.
		/// </summary>
		public void SendAppMessage(IDVariant message, object param) 
		{
			if (CompOwner != null) 
			{
				CompOwner.SendAppMessage(message, param);
				return;
			}
			if (CompOwnerNT != null)
			{
				CompOwnerNT.SendAppMessage(message, param);
				return;
			}
			FireOnAppMessage(message, param, new System.Collections.ArrayList());
		}
		/// <summary>
		/// Walks the tree depth first, calling the parent before its children. A shared instance
		/// whose namespace is already in the list is skipped with its whole subtree. Every other
		/// visit records its namespace and then handles the message.
		/// </summary>
		public void FireOnAppMessage(IDVariant message, object param, System.Collections.ArrayList compAlreadyNotified) 
		{
			if (SharedInstance && compAlreadyNotified.IndexOf(CompNameSpace) != -1) return;
			compAlreadyNotified.Add(CompNameSpace);
			OnAppMessage(message, param);
			foreach(WebEntryPoint child in this.CompList)
				child.FireOnAppMessage(message, param, compAlreadyNotified);
		}
		/// <summary>
		/// An empty hook. Subclasses override it to react to messages sent through SendAppMessage.
		/// </summary>
		public virtual void OnAppMessage(IDVariant message, object param)
		{
		}

		/// <summary>
		/// Returns the key mask of the top owner. ListenKeys on a component that has an owner is
		/// never read here.
		/// </summary>
		public int KeyHandle() 
		{
			if (CompOwner == null)
				return ListenKeys;
			return CompOwner.KeyHandle();
		}
		/// <summary>
		/// Writes to the top owner, matching KeyHandle, so a component and its owners share one
		/// mask.
		/// </summary>
		public void set_KeyHandle(int keys)
		{
			if (CompOwner != null)
			{
				CompOwner.set_KeyHandle(keys);
			}
			else
				ListenKeys = keys;
		}
		/// <summary>
		/// A linear search that returns the first zone whose Position() matches, or null when none
		/// does.
		/// </summary>
		public ScreenZone ScreenZone(int position) 
		{
			foreach (ScreenZone sz in screenZones)
			{
				if (sz.Position() == position) 
				{
					return sz;
				}
			}
			return null;
		}
		/// <summary>
		/// A bitwise filter. With a mask of 6 (binary 110), KeySet 2 reaches OnKeyPress, but KeySet
		/// 1 gives 0 and is dropped.
		/// </summary>
		public virtual void FireKeyPress(int KeySet, int KeyCode)
		{
			if ((KeyHandle() & KeySet) == 0)
			{
				return;
			}
			OnKeyPress(new IDVariant((long)KeySet), new IDVariant((long)KeyCode));
		}
		/// <summary>
		/// The result is cached in iIsMobile, where -1 means not yet computed, and this file never
		/// resets it. The theme test is a case-insensitive prefix match, so "Mobile7" and "quadro"
		/// themes also count as mobile. Unlike IsBootstrap and IsIonic, this method does not
		/// consult CompOwner.
		/// </summary>
		public virtual bool IsMobile()
		{
			if (iIsMobile == -1)
			{
				iIsMobile = 0;
				// String.Compare with a length compares at most that many characters from each
				// string. A theme shorter than the prefix, such as "mob", therefore does not
				// match.
				if (String.Compare(ParamsObj().Theme, 0, "mobile", 0, 6, true) == 0)
				{
					iIsMobile = 1;
				} 
				else if (String.Compare(ParamsObj().Theme, 0, "quadro", 0, 6, true) == 0)
				{
					iIsMobile = 1;
				} 
				else if (String.Compare(ParamsObj().Theme, 0, "ionic", 0, 5, true) == 0)
				{
					iIsMobile = 1;
				} 
			}
			return iIsMobile == 1;
		}
		/// <summary>
		/// Components take the owner's answer, and only a top-level component reads the theme. The
		/// value is cached like IsMobile.
		/// </summary>
		public virtual bool IsBootstrap()
		{
			if (iIsBootsrap == -1)
			{
				iIsBootsrap = 0;
				if (CompOwner != null) 
				{
					iIsBootsrap = (CompOwner.IsBootstrap())?1:0;
				}
				else if (String.Compare(ParamsObj().Theme, 0, "bootstrap", 0, 9, true) == 0)
				{
					iIsBootsrap = 1;
				} 
			}
			return iIsBootsrap == 1;
		}
		/// <summary>
		/// Follows the same owner-first, cached rule as IsBootstrap, testing for the "ionic"
		/// prefix.
		/// </summary>
		public virtual bool IsIonic()
		{
			if (iIsIonic == -1)
			{
				iIsIonic = 0;
				if (CompOwner != null) 
				{
					iIsIonic = (CompOwner.IsIonic())?1:0;
				}
				else if (String.Compare(ParamsObj().Theme, 0, "ionic", 0, 5, true) == 0)
				{
					iIsIonic = 1;
				} 
			}
			return iIsIonic == 1;
		}
		/// <summary>
		/// Zones are turned off on smartphones even when the parameters enable them.
		/// </summary>
		public virtual bool UseZones()
		{
			return (ParamsObj().UseZones && !IsSmartPhone());
		}
		/// <summary>
		/// Returns true only for mobile themes. When both screen sizes are known it compares them
		/// with a fixed limit: 390x844 gives true, while 1024x768 gives false because 1024 is over
		/// 915.
		/// </summary>
		public virtual bool IsSmartPhone()
		{
			if (!IsMobile())
			{
				return false;
			}
			// only for compatibility with old application that did not had ScreenHeight and ScreenWidth
			if (ScreenHeight() == 0 || ScreenWidth() == 0)
			{
				// Used when either dimension is 0, that is, when the client sent no screen size.
				// The decision then falls back to the browser type.
				return (BrowserInfo() == BROWSER_IWATCH
					|| BrowserInfo() == BROWSER_IPHONE 
					|| BrowserInfo() == BROWSER_ANDF);
			}
			return ScreenHeight() <= 915 && ScreenWidth() <= 915;
		}
		/// <summary>
		/// This is the plain negation of IsSmartPhone, so a non-mobile desktop session also returns
		/// true.
		/// </summary>
		public virtual bool IsTablet()
		{
			return !IsSmartPhone();
		}
		/// <summary>
		/// Merges extra entries from application.manifest.custom in RealPath, when that file
		/// exists. Empty lines and lines starting with ';' are skipped. Lines are not trimmed, so a
		/// line of spaces or a padded name is added as it is.
		/// </summary>
		public virtual void AddCustomToManifest(System.Collections.ArrayList CachedFiles)
		{
			string customFileName = RealPath + "/application.manifest.custom";
			System.IO.FileInfo fi = new System.IO.FileInfo(customFileName);
			if (fi.Exists) 
			{
				string line;
				System.IO.StreamReader file = new System.IO.StreamReader(customFileName);
				while((line = file.ReadLine()) != null)
				{
					if (line.Length == 0 || line[0] == ';') continue;
					AddCaseInsensitive(CachedFiles, line);
				}
				file.Close();
			}
		}
		/// <summary>
		/// Adds txt unless an entry equal to it ignoring case is already there. Any text containing
		/// the custom manifest's own name is dropped, so that file is never listed. Duplicates
		/// added earlier with plain Add are left alone.
		/// </summary>
		public void AddCaseInsensitive(System.Collections.ArrayList List, string txt)
		{
			if (txt.IndexOf("application.manifest.custom") != -1) return;
			for(int i=0;i<List.Count;i++)
			{
				if (String.Compare((string)List[i], txt, true) == 0) return;
			}
			List.Add(txt);
		}
		/// <summary>
		/// Builds the list of resources the client caches offline, in a fixed order: core scripts,
		/// RD4 bundles, the welcome URL, custom files, the theme-specific set, constants, voice
		/// files, fonts, then custom entries. Only the custom entries are checked for duplicates.
		/// </summary>
		public virtual System.Collections.ArrayList GetManifestFileList()
		{
			System.Collections.ArrayList CachedFiles = new System.Collections.ArrayList();
			// questi qui sempre indipendentemente dal mobile/non mobile perche' sono richiesti nella IWel
			if (ParamsObj().ICDebug != 0) 
			{
				CachedFiles.Add("rd3.css");
				CachedFiles.Add("RD3/ClientMessages.js");
				CachedFiles.Add("RD3/ClientParams.js");
				CachedFiles.Add("RD3/DDManager.js");
				CachedFiles.Add("RD3/Desktop.js");
				CachedFiles.Add("RD3/GlobalObject.js");
				CachedFiles.Add("RD3/HashTable.js");
				CachedFiles.Add("RD3/KBManager.js");
				CachedFiles.Add("RD3/MessagePump.js");
				CachedFiles.Add("RD3/MessagePumpRD4.js");
				CachedFiles.Add("RD3/OWAMessagePump.js");
				CachedFiles.Add("RD3/ServerParams.js");
				CachedFiles.Add("RD3/Shell.js");
				CachedFiles.Add("RD3/TooltipManager.js");
				CachedFiles.Add("RD3/Debug/DebuggerItem.js");
				CachedFiles.Add("RD3/Debug/DebuggerManager.js");
				CachedFiles.Add("RD3/Events/ClientEvents.js");
				CachedFiles.Add("RD3/Events/IDEvent.js");
				CachedFiles.Add("RD3/GFX/GFX.js");
				CachedFiles.Add("RD3/GFX/GFXManager.js");
				CachedFiles.Add("RD3/GFX/IDScroll.js");
				CachedFiles.Add("RD3/Objects/ATimer.js");
				CachedFiles.Add("RD3/Objects/Book.js");
				CachedFiles.Add("RD3/Objects/BookBox.js");
				CachedFiles.Add("RD3/Objects/BookPage.js");
				CachedFiles.Add("RD3/Objects/BookSection.js");
				CachedFiles.Add("RD3/Objects/BookSpan.js");
				CachedFiles.Add("RD3/Objects/ButtonBar.js");
				CachedFiles.Add("RD3/Objects/CmdList.js");
				CachedFiles.Add("RD3/Objects/Command.js");
				CachedFiles.Add("RD3/Objects/Graph.js");
				CachedFiles.Add("RD3/Objects/IDCombo.js");
				CachedFiles.Add("RD3/Objects/IDEditor.js");
				CachedFiles.Add("RD3/Objects/IDPanel.js");
				CachedFiles.Add("RD3/Objects/IndHandler.js");
				CachedFiles.Add("RD3/Objects/Indicator.js");
				CachedFiles.Add("RD3/Objects/Message.js");
				CachedFiles.Add("RD3/Objects/MessageBox.js");
				CachedFiles.Add("RD3/Objects/MessageTooltip.js");
				CachedFiles.Add("RD3/Objects/PCell.js");
				CachedFiles.Add("RD3/Objects/PDFPrint.js");
				CachedFiles.Add("RD3/Objects/PField.js");
				CachedFiles.Add("RD3/Objects/PGroup.js");
				CachedFiles.Add("RD3/Objects/PListGroup.js");
				CachedFiles.Add("RD3/Objects/PopupControl.js");
				CachedFiles.Add("RD3/Objects/PopupDelay.js");
				CachedFiles.Add("RD3/Objects/PopupError.js");
				CachedFiles.Add("RD3/Objects/PopupFilter.js");
				CachedFiles.Add("RD3/Objects/PopupFrame.js");
				CachedFiles.Add("RD3/Objects/PopupPreview.js");
				CachedFiles.Add("RD3/Objects/PPage.js");
				CachedFiles.Add("RD3/Objects/PValue.js");
				CachedFiles.Add("RD3/Objects/ScreenZone.js");
				CachedFiles.Add("RD3/Objects/SubForm.js");
				CachedFiles.Add("RD3/Objects/Tab.js");
				CachedFiles.Add("RD3/Objects/TabbedView.js");
				CachedFiles.Add("RD3/Objects/Tree.js");
				CachedFiles.Add("RD3/Objects/TreeNode.js");
				CachedFiles.Add("RD3/Objects/TimerHandler.js");
				CachedFiles.Add("RD3/Objects/ValueList.js");
				CachedFiles.Add("RD3/Objects/ValueListItem.js");
				CachedFiles.Add("RD3/Objects/VisAttrList.js");
				CachedFiles.Add("RD3/Objects/VisAttrObj.js");
				CachedFiles.Add("RD3/Objects/VoiceHandler.js");
				CachedFiles.Add("RD3/Objects/WebEntryPoint.js");
				CachedFiles.Add("RD3/Objects/WebForm.js");
				CachedFiles.Add("RD3/Objects/WebFrame.js");
				CachedFiles.Add("maskedinp.js");
				CachedFiles.Add("calpopup.js");
			} 
			else
			{
				CachedFiles.Add("?WCI=RD3&WCE=GZ&FN=rd3_sm.css");
				CachedFiles.Add("?WCI=RD3&WCE=GZ&FN=RD3/full.js");
			}
			if (ParamsObj().UseRD4)
			{
				CachedFiles.Add("?WCI=RD3&WCE=GZ&FN=RD4/full.js");
				CachedFiles.Add("?WCI=RD3&WCE=GZ&FN=JScript/full.js");
			}
			if (iWelcomeURL.Length >= 0 ) 
			{
				CachedFiles.Add(iWelcomeURL);
			}
			CachedFiles.Add("custom.css");
			CachedFiles.Add("custom3.js");
			// The theme branches are exclusive, and they are checked in this order. Mobile, which
			// includes Ionic, comes before Bootstrap, and anything else falls to the desktop image
			// set.
			if (IsMobile())
			{
				if (IsIonic()) 
				{
					CachedFiles.Add("images/appiconm.png");
					CachedFiles.Add("res/css/extra.css");
					CachedFiles.Add("res/css/ionic.ios.min.css");
					CachedFiles.Add("res/css/ionic.md.min.css");
					CachedFiles.Add("res/fonts/ionicons.ttf");
					CachedFiles.Add("res/fonts/ionicons.woff");
					CachedFiles.Add("res/fonts/ionicons.woff2");
					CachedFiles.Add("res/fonts/roboto-bold.ttf");
					CachedFiles.Add("res/fonts/roboto-bold.woff");
					CachedFiles.Add("res/fonts/roboto-light.ttf");
					CachedFiles.Add("res/fonts/roboto-light.woff");
					CachedFiles.Add("res/fonts/roboto-medium.ttf");
					CachedFiles.Add("res/fonts/roboto-medium.woff");
					CachedFiles.Add("res/fonts/roboto-regular.ttf");
					CachedFiles.Add("res/fonts/roboto-regular.woff");
				}
				else 
				{
					CachedFiles.Add("images/detail.png");
					CachedFiles.Add("images/detailw.png");
					CachedFiles.Add("images/soter.gif");
					CachedFiles.Add("images/sotwa.gif");
					CachedFiles.Add("images/appiconm.png");
					CachedFiles.Add("images/chk0.png");
					CachedFiles.Add("images/chk1.png");
					CachedFiles.Add("images/tabsel.png");
					CachedFiles.Add("images/tabunsel.png");
					CachedFiles.Add("images/ajload.gif");
					CachedFiles.Add("images/lock.png");
					CachedFiles.Add("images/cancel.png");
					CachedFiles.Add("images/refresh.png");
					CachedFiles.Add("images/delete.png");
					CachedFiles.Add("images/new.png");
					CachedFiles.Add("images/update.png");
					CachedFiles.Add("images/mulsel.png");
					CachedFiles.Add("images/info_24.png");
					CachedFiles.Add("images/warn_24.png");
					CachedFiles.Add("images/stop_24.png");
					CachedFiles.Add("images/sortno.png");
					CachedFiles.Add("images/sortdn.png");
					CachedFiles.Add("images/sortup.png");
					CachedFiles.Add("chrome.css");
					CachedFiles.Add("safari.css");
					CachedFiles.Add("iphone.css");
					CachedFiles.Add("android.css");
					CachedFiles.Add("ie10.css");
					CachedFiles.Add("kitkat.css");
					if (String.Compare(ParamsObj().Theme, "mobile", true) == 0)
					{
						CachedFiles.Add("images/noform.png");
						CachedFiles.Add("images/notback.jpg");
						CachedFiles.Add("images/ss1.jpg");
						CachedFiles.Add("images/ss2.jpg");
						CachedFiles.Add("images/ss3.jpg");
						CachedFiles.Add("images/ss4.jpg");
						CachedFiles.Add("images/ss5.jpg");
						CachedFiles.Add("images/ss6.jpg");
						CachedFiles.Add("images/ss7.jpg");
					}
					else if (String.Compare(ParamsObj().Theme, "mobile7", true) == 0)
					{
						CachedFiles.Add("images/appiconie.png");
						CachedFiles.Add("images/tabsel-i.png");
						CachedFiles.Add("images/tabunsel-i.png");
						CachedFiles.Add("images/lock-i.png");
						CachedFiles.Add("images/cancel-i.png");
						CachedFiles.Add("images/refresh-i.png");
						CachedFiles.Add("images/delete-i.png");
						CachedFiles.Add("images/new-i.png");
						CachedFiles.Add("images/update-i.png");
						CachedFiles.Add("images/mulsel-i.png");
					} 
					else if (String.Compare(ParamsObj().Theme, "quadro", true) == 0)
					{
						CachedFiles.Add("images/appicons.png");
						CachedFiles.Add("images/backbtn.png");
					}
				}
			}
			else if (IsBootstrap())
			{
				CachedFiles.Add("qhelp1.gif");
				CachedFiles.Add("qhelp2.gif");
				CachedFiles.Add("qhelp3.jpg");
				CachedFiles.Add("res/css/bootstrap-datetimepicker.min.css");
				CachedFiles.Add("res/css/bootstrap-theme.min.css");
				CachedFiles.Add("res/css/bootstrap.min.css");
				CachedFiles.Add("res/css/font-awesome.min.css");
				CachedFiles.Add("res/js/jquery.min.js");
				CachedFiles.Add("res/js/bootstrap.min.js");
				CachedFiles.Add("res/js/ie10-viewport-bug-workaround.js");
				CachedFiles.Add("res/js/moment-with-locales.min.js");
				CachedFiles.Add("res/js/bootstrap-datetimepicker.min.js");
			}
			else 
			{
				CachedFiles.Add("images/warn2.gif");
				CachedFiles.Add("images/inde.gif");
				CachedFiles.Add("images/applhdr.gif");
				CachedFiles.Add("images/cmdslev1bg.gif");
				CachedFiles.Add("images/cmdslev1bg_hl.gif");
				CachedFiles.Add("images/flitembg.gif");
				CachedFiles.Add("images/flselitembg.gif");
				CachedFiles.Add("images/captionbg.gif");
				CachedFiles.Add("images/msgbg.gif");
				CachedFiles.Add("images/frmcaptionbg.gif");
				CachedFiles.Add("images/scrdx.gif");
				CachedFiles.Add("images/scrsx.gif");
				CachedFiles.Add("images/btnhover.gif");
				CachedFiles.Add("images/btn.gif");
				CachedFiles.Add("images/btn_sm.gif");
				CachedFiles.Add("images/btnhover_sm.gif");
				CachedFiles.Add("images/btndown_sm.gif");
				CachedFiles.Add("images/btndown.gif");
				CachedFiles.Add("images/btn_bk.gif");
				CachedFiles.Add("images/pancapbg.gif");
				CachedFiles.Add("images/soter.gif");
				CachedFiles.Add("images/sotwa.gif");
				CachedFiles.Add("images/prgbarbg.gif");
				CachedFiles.Add("images/wbottom.gif");
				CachedFiles.Add("images/wright.gif");
				CachedFiles.Add("images/prgbarfx.gif");
				CachedFiles.Add("images/tabbg.gif");
				CachedFiles.Add("images/wleft.gif");
				CachedFiles.Add("images/wtop.gif");
				CachedFiles.Add("images/wbl.gif");
				CachedFiles.Add("images/wbr.gif");
				CachedFiles.Add("images/wtl.gif");
				CachedFiles.Add("images/wtr.gif");
				CachedFiles.Add("images/clall-bg.gif");
				CachedFiles.Add("images/scrdn.gif");
				CachedFiles.Add("images/scrup.gif");
				CachedFiles.Add("images/captionbg17.gif");
				CachedFiles.Add("images/captionmodbg.gif");
				CachedFiles.Add("images/noflrd3.gif");
				CachedFiles.Add("images/dlgbgl.gif");
				CachedFiles.Add("images/blob.gif");
				CachedFiles.Add("images/t.gif");
				CachedFiles.Add("images/selflrd3.gif");
				CachedFiles.Add("images/find_sm.gif");
				CachedFiles.Add("images/cancel_sm.gif");
				CachedFiles.Add("images/lock_sm.gif");
				CachedFiles.Add("images/update_sm.gif");
				CachedFiles.Add("images/myes_sm.gif");
				CachedFiles.Add("images/unlk_sm.gif");
				CachedFiles.Add("images/tooltip_error.gif");
				CachedFiles.Add("images/tooltip_info.gif");
				CachedFiles.Add("images/tooltip_warning.gif");
				CachedFiles.Add("images/rs.gif");
				CachedFiles.Add("images/ppl.gif");
				CachedFiles.Add("images/upload.gif");
				CachedFiles.Add("images/delete_sm.gif");
				CachedFiles.Add("images/top_sm.gif");
				CachedFiles.Add("images/prev_sm.gif");
				CachedFiles.Add("images/next_sm.gif");
				CachedFiles.Add("images/bottom_sm.gif");
				CachedFiles.Add("images/search_sm.gif");
				CachedFiles.Add("images/new_sm.gif");
				CachedFiles.Add("images/dupl_sm.gif");
				CachedFiles.Add("calimages/prev.gif");
				CachedFiles.Add("calimages/next.gif");
				CachedFiles.Add("calimages/blank.gif");
				CachedFiles.Add("calimages/seldt.gif");
				CachedFiles.Add("calimages/close.gif");
				CachedFiles.Add("calimages/background.gif");
				CachedFiles.Add("calimages/up.gif");
				CachedFiles.Add("calimages/down.gif");
				CachedFiles.Add("calpopup.htm");
				CachedFiles.Add("qhelp1.gif");
				CachedFiles.Add("qhelp2.gif");
				CachedFiles.Add("qhelp3.jpg");
				CachedFiles.Add("calpopupip.htm");
				CachedFiles.Add("swfupload/swfupload.js");
				CachedFiles.Add("soundman/soundmanager2-nodebug-jsmin.js");
				CachedFiles.Add("images/appicon.png");
				CachedFiles.Add("images/startup.png");
				CachedFiles.Add("iphone.css");
			}
			CachedFiles.Add("?WCI=RD3&WCE=GZ&FN=rtcconst.ini");
			if (ParamsObj().EnableVoice)
			{
				CachedFiles.Add("?WCI=RD3&WCE=GZ&FN=prjVoice.xml");
				// The language is lowercased into the file name, so "EN" asks for "voice_en.xml".
				CachedFiles.Add("?WCI=RD3&WCE=GZ&FN=voice_" + GetAppLanguage().ToLower() + ".xml");
			}
			// font files
			AddFontsFileList(CachedFiles);
			AddCustomToManifest(CachedFiles);
			return CachedFiles;
		}
		/// <summary>
		/// Writes serviceWorker.json in RealPath as a JSON array of objects with url and
		/// lastModified. The file's time is formatted with the "r" (RFC1123) pattern. Any exception
		/// is recorded through DTTObj.AddException and is not rethrown.
		/// </summary>
		public virtual void CreateServiceWorker()
		{
			System.Collections.ArrayList CachedFiles = GetManifestFileList();
			string fileName = RealPath + "/serviceWorker.json";
			try 
			{
				// The writer overwrites the file, so it holds only the current JSON array.
				System.IO.TextWriter file = System.IO.TextWriter.Synchronized(new System.IO.StreamWriter(fileName, false, (System.Text.Encoding.UTF8)));
				file.WriteLine("[");
				for(int i=0;i<CachedFiles.Count;i++)
				{
					string fileUrl = (string)CachedFiles[i];
					string temp = fileUrl;
					if (!temp.StartsWith("http://") && !temp.StartsWith("https://"))
					{
						// For query-string entries, the physical path is what follows "FN=". For
						// example, "?WCI=RD3&WCE=GZ&FN=RD3/full.js" becomes "RD3/full.js". The url
						// field still keeps the full query string.
						int fnIndex = temp.IndexOf("FN=");
						if (fnIndex > 0)
						{
							temp = temp.Substring(fnIndex + 3);
						}
					}
					// A file that does not exist still gets an entry, with whatever time FileInfo
					// reports for a missing file.
					System.IO.FileInfo fi = new System.IO.FileInfo(RealPath + "/" + temp);
					file.Write("  {\"url\": \"" + fileUrl + "\", \"lastModified\": \"" + fi.LastWriteTime.ToString("r") + "\"}");
					// Every element except the last gets a comma, which keeps the array valid
					// JSON.
					file.WriteLine(i == CachedFiles.Count - 1 ? "" : ",");
				}
				file.Write("]");
				file.Flush();
				file.Close();
			}
			catch (System.Exception exc)
			{
				DTTObj.AddException("", "MainFrm.CreateServiceWorker", "Exception while creating service worker file", exc);
			}
		}
		/// <summary>
		/// Sets both offline flags and clears the welcome URL, which removes it from later manifest
		/// lists.
		/// </summary>
		public void EnableOffline() 
		{
			RD3EnableOWA = true;
			RD3CanOWA = true;
			set_WelcomeUrl("");
		}
		/// <summary>
		/// Components use the owner's map. The extension is lowercased before lookup, so "PNG"
		/// finds "image/png". The map is built on first use.
		/// </summary>
		public string GetMimeFromExtension(string ext)
		{
			if (CompOwner != null)
			{
				return CompOwner.GetMimeFromExtension(ext);
			}
			if (MimeMap == null) FillMimeMap();
			return MimeMap.get_Value(new IDVariant(ext.ToLower())).stringValue();
		}
		/// <summary>
		/// A reverse lookup by linear scan with a case-sensitive match. Several extensions share
		/// one type (jpe, jpg and jpeg all map to image/jpeg), so the key returned depends on the
		/// native map's key order. Returns "" when nothing matches.
		/// </summary>
		public string GetExtensionFromMime(string mime)
		{
			if (CompOwner != null)
			{
				return CompOwner.GetExtensionFromMime(mime);
			}
			if (MimeMap == null) FillMimeMap();
			foreach (string s in MimeMap.GetNative().Keys)
			{
				if (MimeMap.get_Value(new IDVariant(s)).stringValue().Equals(mime)) return s;
			}
			return "";
		}
		/// <summary>
		/// Replaces any existing map with a fresh one, so calling it again resets entries added
		/// elsewhere.
		/// </summary>
		public void FillMimeMap()
		{
			MimeMap = new IDMap();
			MimeMap.set_Value(new IDVariant("txt"),  new IDVariant("text/plain"));
			MimeMap.set_Value(new IDVariant("htm"),  new IDVariant("text/html"));
			MimeMap.set_Value(new IDVariant("html"),  new IDVariant("text/html"));
			MimeMap.set_Value(new IDVariant("css"),  new IDVariant("text/css"));
			MimeMap.set_Value(new IDVariant("bmp"),  new IDVariant("image/bmp"));
			MimeMap.set_Value(new IDVariant("png"),  new IDVariant("image/png"));
			MimeMap.set_Value(new IDVariant("gif"),  new IDVariant("image/gif"));
			MimeMap.set_Value(new IDVariant("jpe"),  new IDVariant("image/jpeg"));
			MimeMap.set_Value(new IDVariant("jpg"),  new IDVariant("image/jpeg"));
			MimeMap.set_Value(new IDVariant("jpeg"),  new IDVariant("image/jpeg"));
			MimeMap.set_Value(new IDVariant("tif"),  new IDVariant("image/tiff"));
			MimeMap.set_Value(new IDVariant("tiff"),  new IDVariant("image/tiff"));
			MimeMap.set_Value(new IDVariant("mp3"),  new IDVariant("audio/mpeg"));
			MimeMap.set_Value(new IDVariant("wav"),  new IDVariant("audio/wav"));
			MimeMap.set_Value(new IDVariant("avi"),  new IDVariant("video/avi"));
			MimeMap.set_Value(new IDVariant("mpeg"),  new IDVariant("video/mpeg"));
			MimeMap.set_Value(new IDVariant("asf"),  new IDVariant("video/x-ms-asf"));
			MimeMap.set_Value(new IDVariant("qt"),  new IDVariant("video/quicktime"));
			MimeMap.set_Value(new IDVariant("csv"),  new IDVariant("application/vnd.ms-excel"));
			MimeMap.set_Value(new IDVariant("xls"),  new IDVariant("application/vnd.ms-excel"));
			MimeMap.set_Value(new IDVariant("doc"),  new IDVariant("application/msword"));
			MimeMap.set_Value(new IDVariant("rtf"),  new IDVariant("application/msword"));
			MimeMap.set_Value(new IDVariant("pps"),  new IDVariant("application/vnd.ms-powerpoint"));
			MimeMap.set_Value(new IDVariant("ppt"),  new IDVariant("application/vnd.ms-powerpoint"));
			MimeMap.set_Value(new IDVariant("gz"),  new IDVariant("application/x-gzip"));
			MimeMap.set_Value(new IDVariant("gzip"),  new IDVariant("application/x-gzip"));
			MimeMap.set_Value(new IDVariant("js"),  new IDVariant("application/x-javascript"));
			MimeMap.set_Value(new IDVariant("swf"),  new IDVariant("application/x-shockwave-flash"));
			MimeMap.set_Value(new IDVariant("zip"),  new IDVariant("application/x-zip-compressed"));
			MimeMap.set_Value(new IDVariant("pdf"),  new IDVariant("application/pdf"));
			MimeMap.set_Value(new IDVariant("xlsx"),  new IDVariant("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
			MimeMap.set_Value(new IDVariant("ppsx"),  new IDVariant("application/vnd.openxmlformats-officedocument.presentationml.slideshow"));
			MimeMap.set_Value(new IDVariant("pptx"),  new IDVariant("application/vnd.openxmlformats-officedocument.presentationml.presentation"));
			MimeMap.set_Value(new IDVariant("docx"),  new IDVariant("application/vnd.openxmlformats-officedocument.wordprocessingml.document"));
			MimeMap.set_Value(new IDVariant("dotx"),  new IDVariant("application/vnd.openxmlformats-officedocument.wordprocessingml.template"));
		}
		/// <summary>
		/// Components forward to the top owner. Outside a request, the context comes from Parent().
		/// When no TraceManager is registered in application state, the event is silently dropped.
		/// </summary>
		public void TraceEvent(IDVariant Name, IDVariant Description, bool SendMail)
		{
			if (CompOwner != null) 
			{
				CompOwner.TraceEvent(Name, Description, SendMail);
				return;
			}
			System.Web.HttpContext C = 
				System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current : Parent();
			// Famosissima sincronizzazione su application per tutte le componenti.
			TraceManager TM = null;
			// Only the read from application state is under the lock. The trace call itself runs
			// outside it.
			lock(C.Application) 
			{
				TM = (TraceManager)C.Application["$TraceManager$"];
			}
			if (TM != null)
			{
				TM.TraceEvent(Name, Description, SendMail);
			}
		}
		/// <summary>
		/// Follows the same owner forwarding and manager lookup as TraceEvent. Errors are tagged
		/// "SS-" plus SessionName for server sessions, and with the HTTP session id otherwise.
		/// </summary>
		public void TraceError(System.Exception e)
		{
			if (CompOwner != null) 
			{
				CompOwner.TraceError(e);
				return;
			}
			System.Web.HttpContext C = 
				System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current : Parent();
			// Famosissima sincronizzazione su application per tutte le componenti.
			TraceManager TM = null;
			lock(C.Application) 
			{
				TM = (TraceManager)C.Application["$TraceManager$"];
			}
			if (TM != null) 
			{
				if (IsServerSession())
				{
					TM.TraceError("SS-" + SessionName, e);
				}
				else
				{
					TM.TraceError(C.Session.SessionID, e);
				}
			}
		}
		#region Sincronizer
		/// <summary>
		/// Handles a sync request. SYNCDATA is parsed, applied through SyncObject.SyncToLocal, and
		/// the reply is written to Out in the same format.
		/// </summary>
		public virtual void IWSync_UserEvent(string EventName)
		{
			int format = 0;
			// A missing or non-numeric FTR leaves format at 0, which is XML. A value of 1 selects
			// JSON.
			Int32.TryParse(GetParameter("FTR"), out format);
			XMLDoc syncMsg = new XMLDoc();
			syncMsg.LoadFromString(GetParameter("SYNCDATA"));
			XMLDoc resMsg = SyncObject.SyncToLocal(syncMsg, format);
			switch (format) 
			{
				case 0: 
					MainFrm.Response.ContentType = "text/xml";
					break;
				case 1:
					MainFrm.Response.ContentType = "application/json";
					break;
				// For any other format, the content type is left as it was, while SyncToLocal and
				// SaveToStream still receive the number.
				default:
					break;
			}
			// Allows a response to be read by a page from any origin.
			MainFrm.Response.AddHeader("Access-Control-Allow-Origin", "*");
			resMsg.SaveToStream(this.Out, format);
		}
		#endregion
		#region API Call
		/// <summary>
		/// An empty hook that subclasses override to handle these messages.
		/// </summary>
		public virtual void OnOwaMessage(IDVariant Message, XMLNode Root, IDVariant Skip)	
		{
		}
		#endregion
	}
}
