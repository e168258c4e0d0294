/*
 * Adapts the main web frame to each request and renders its chrome. BeginRequest reads the
 * User-Agent header once to set IEVer, BrowserClass and BrowserSubClass, and uses them to turn RD,
 * RD3, popups and the IDTag option on or off. It also settles GZIP support and completes a pending
 * OAuth2 callback. EndRequest sets cache headers, flushes buffered help output, frees locks and
 * closes connections. The event handlers route menu and form-list clicks to form activation or
 * unloading and then call RenderPage, which emits URLs built by UrlFor/UrlForEnc; the list links
 * carry the "A", "X" and "XX" event codes that IWFormList_UserEvent parses.
 */
using System;
using System.IO;
using System.Web;
using com.obrivia.doc;
namespace com.obrivia.ids
{
  public partial class WebEntryPoint : IWebEntryPoint
  {
    /// <summary>
    /// Runs at the start of each request. Browser detection depends on IEVer still being 0, so once
    /// any value is stored it is skipped on later calls to the same object.
    /// </summary>
    public virtual void BeginRequest()
    {
      // A null Request marks a call with no HTTP context, handled in the else branch.
      if (Request != null) {
        if (IEVer == 0) {
          String UserAgent = Request.Headers["User-Agent"];
          if (UserAgent != null) {
            int Pos, PosEnd;
            Pos = UserAgent.IndexOf("MSIE");
            // Both the "MSIE" token and a following ";" must be found for the IE branch to be
            // taken.
            PosEnd = UserAgent.IndexOf(";", Pos + 1);
            if (Pos > -1 && PosEnd > -1) {
              // The version is scaled by 100, so MajorVersion 8 plus MinorVersion 0.0 gives IEVer
              // 800.
              IEVer = (int)((Request.Browser.MajorVersion + Request.Browser.MinorVersion) * 100);
              if (IEVer == 0 && UserAgent.IndexOf("Shell") != -1) IEVer = 1000; //IE11?
              if (IEVer == 700 && UserAgent.IndexOf("Trident/6.0") != -1) IEVer = 1000; //IE11?
              // BrowserClass 1 is set only for IE 6 or later, and only when strict HTML
              // constraints are already on.
              if (IEVer >= 600 && ParamsObj().HtmlConstraints == 1) {
                BrowserClass=1;
              }
              DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected IE Version "+IEVer+" (User Agent = "+UserAgent+", Host = "+HostName+")");
            }
            else if ((UserAgent.IndexOf("Trident/7.0") != -1) || (UserAgent.IndexOf("Trident/8.0") != -1)) {
              // Trident 7 and 8 tokens without "MSIE" are mapped straight to 1100.
              IEVer = 1100; //IE11
              DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected IE Version "+IEVer+" (User Agent = "+UserAgent+", Host = "+HostName+")");
            }
            else if (UserAgent.IndexOf("Instant Developer") != -1) {
              IEVer = 700;
              DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected Instant Developer Wizard");
            }
            else {
              // -1 marks a browser other than IE; the branches below may raise it to 600 or 700 so
              // that the version gates later in this method treat it as capable.
              IEVer = -1;
              if (UserAgent.IndexOf("Firefox") != -1 || UserAgent.IndexOf("SymbianOS") != -1 || UserAgent.IndexOf("Safari") != -1 || UserAgent.IndexOf("iPhone") != -1 || UserAgent.IndexOf("iPad") != -1 || UserAgent.IndexOf("Opera") != -1 || UserAgent.IndexOf("Android") != -1) {
                // Class 2 groups every listed non-IE browser; each one also gets HtmlConstraints
                // forced to 1 at the end of this branch.
                BrowserClass=2;
                if (UserAgent.IndexOf("Firefox") != -1) {
                  Pos = UserAgent.IndexOf("Firefox/");
                  PosEnd = UserAgent.IndexOf(".", Pos);
                  int Version = 0;
                  try {
                    // For "Firefox/3.6", Pos + 8 skips "Firefox/", and the length PosEnd - Pos - 8
                    // is 1, so "3" is parsed and IEVer becomes 700. If parsing fails, Version
                    // stays 0 and IEVer stays -1.
                    Version = Int32.Parse(UserAgent.Substring(Pos + 8, PosEnd - Pos - 8));
                  } catch (Exception e) {}
                  if (Version >= 2) IEVer = 600;
                  if (Version >= 3) IEVer = 700;
                  DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected FFX Version "+Version+" (User Agent = "+UserAgent+", Host = "+HostName+")");
                }
                else if (UserAgent.IndexOf("SymbianOS") != -1) {
                  BrowserSubClass = 1; //SymbianOS/PocketIE
                  DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected SymbianOS (User Agent = "+UserAgent+", Host = "+HostName+")");
                }
                else if (UserAgent.IndexOf("Safari") != -1 || UserAgent.IndexOf("iPhone") != -1 || UserAgent.IndexOf("iPad") != -1 || UserAgent.IndexOf("Android") != -1) {
                  BrowserSubClass = 2; //Safari
                  // The "Version/" token decides between the desktop Chrome case, where it is
                  // absent, and the versioned Safari case below.
                  Pos = UserAgent.IndexOf("Version/");
                  // These mobile tokens are checked before the Chrome test, so an Android agent
                  // that also contains "Chrome" ends up here.
                  if (UserAgent.IndexOf("iPhone") != -1 || UserAgent.IndexOf("iPad") != -1 || UserAgent.IndexOf("Android") != -1) {
                    IEVer = 700;
                    ParamsObj().TruePopup = false; //Popup not handled in these browsers
                    DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected iPhone/iPad/Android safari browser (User Agent = "+UserAgent+", Host = "+HostName+")");
                  }
                  else if (Pos == -1 && UserAgent.IndexOf("Chrome") != -1) {
                    IEVer = 700;
                    ParamsObj().TruePopup = false; //Popup not handled in these browsers
                    if (UserAgent.IndexOf("Edge/") != -1) {
                      DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected Microsoft Edge (User Agent = "+UserAgent+", Host = "+HostName+")");
                    } else {
                      DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected Google Chrome (User Agent = "+UserAgent+", Host = "+HostName+")");
                    }
                  }
                  else {
                    // Without a "Version/" token, PosEnd is -1 and the Substring call throws; the
                    // catch leaves Version at 0, so none of the settings below change.
                    PosEnd = (Pos == -1) ? -1 : UserAgent.IndexOf(".", Pos);
                    int Version = 0;
                    try {
                      Version = Int32.Parse(UserAgent.Substring(Pos + 8, PosEnd - Pos - 8));
                    } catch (Exception e) {}
                    if (Version >= 3) {
                      // IDTag is turned off only for version 4, and only when RD is on but RD3 is
                      // off.
                      if (Version == 4 && ParamsObj().UseRD && !ParamsObj().UseRD3) {
                        ParamsObj().UseIDTag = false;
                        DTTObj.AddMsg(2, "", 160, "MainFrm.BeginRequest", "IDTag disabled due to a Safari4 limitation");
                      }
                      IEVer = 700;
                      ParamsObj().TruePopup = false; //Popup not handled in safari
                    }
                    DTTObj.AddMsg(3, "", 160, "MainFrm.BeginRequest", "Detected Safari Version "+Version+" (User Agent = "+UserAgent+", Host = "+HostName+")");
                  }
                }
                else if (UserAgent.IndexOf("Opera") != -1) {
                  // Pos + 8 skips "Version/", and the rest of the string is parsed as a double, so
                  // "Version/10.00" yields 10 and IEVer 700.
                  Pos = UserAgent.IndexOf("Version");
                  double Version = 0;
                  try {
                    Version = Double.Parse(UserAgent.Substring(Pos + 8));
                  } catch (Exception e) {}
                  if (Version >= 10) IEVer = 700;
                  // IDTag and true popups are turned off for every Opera version, not only 10 and
                  // later.
                  ParamsObj().UseIDTag = false;
                  DTTObj.AddMsg(2, "", 160, "MainFrm.BeginRequest", "IDTag disabled due to a Opera10 limitation");
                  ParamsObj().TruePopup = false; //Popup not handled in opera
                  BrowserSubClass = 3;
                }
                ParamsObj().HtmlConstraints = 1;
              }
              else {
                // Unrecognized agents keep IEVer -1 and BrowserClass unchanged, so the RD and RD3
                // checks below turn those features off.
                DTTObj.AddMsg(2, "", 160, "MainFrm.BeginRequest", "Browser not recognized (User Agent = "+UserAgent+", Host = "+HostName+")");
              }
            }
          }
          DumpVersions(false);
          // The host name falls back to the client address when no host name is reported.
          HostName = (Request.UserHostName != null) ? Request.UserHostName : Request.UserHostAddress;
          // RD3 needs IEVer 700 or more. The one exception is a class other than 2 at 600 or more,
          // so IE 6 keeps RD3 while a class-2 browser at 600 loses it.
          if (ParamsObj().UseRD3 && IEVer < 700) {
            bool DisableRD3 = true;
            if (BrowserClass != 2 && IEVer >= 600) DisableRD3 = false;
            if (DisableRD3) {
              DTTObj.AddMsg(3, "", 161, "MainFrm.BeginRequest", "RD3 disabled: this browser doesn't support it");
              ParamsObj().UseRD3 = false;
            }
          }
          // Any IEVer below 600, including -1, turns RD off.
          if (UseRD && IEVer < 600) {
            UseRD = false;
            DTTObj.AddMsg(3, "", 161, "MainFrm.BeginRequest", "RD has been disabled because your browser cannot support it");
          }
        }
        // GZipEnabled 1 means support is still unknown. It becomes -1 when accepted and 0 when
        // refused, so the check runs only once.
        if (GZipEnabled == 1) {
          if(Request.Headers["Accept-Encoding"] != null && Request.Headers["Accept-Encoding"].IndexOf("gzip") != -1 || Request.Headers["User-Agent"] != null && Request.Headers["User-Agent"].IndexOf("Instant Developer") != -1)
            GZipEnabled = -1;
          else {
            DTTObj.AddMsg(2, "", 161, "MainFrm.BeginRequest", "Your browser or proxy cannot accept GZIP communications");
            GZipEnabled = 0;
          }
        }
        // The OAuth2 callback is handled only when the session setting is "oauth2" and the query
        // string has a "code" value. The setting is cleared first, so a later request does not run
        // the callback again.
        if (GetSetting(new IDVariant("SES"), new IDVariant("IDCloud.OpenDrive")).stringValue().Equals("oauth2"))
        if(Request.QueryString != null && Request.QueryString["code"] != null) {
          SaveSetting(new IDVariant("SES"), new IDVariant("IDCloud.OpenDrive"), new IDVariant());
          // The query string is replayed as an AUTH command: its parameters are parsed with
          // CMD=AUTH in front, then OnCommand is raised.
          ExtractUrlParams2("CMD=AUTH&"+Request.QueryString);
          OnCommand(new IDVariant("AUTH"));
        }
        // A shutdown scheduled on the admin channel (SHUT) warns the browser sessions.
        CheckRestartWarning();
      }
      else {
        //For workflows
        IEVer = -1;
        // Version information is still dumped when there is no request, with IEVer fixed at -1.
        DumpVersions(false);
      }
      // The error state is cleared at the end of every BeginRequest, on both branches.
      ErrObj.ClearError();
    }
    /// <summary>
    /// Only the top-level frame, with no CompOwner, touches the response, help output, the progress
    /// file and locks. Dispatching to components, closing connections and disconnecting happen in
    /// every case, in that order.
    /// </summary>
    public virtual void EndRequest()
    {
      if (CompOwner == null) {
        if (Response != null) {
          // An Expires value of 0 is changed to -1; any other value is left alone.
          if (Response.Expires == 0) Response.Expires = -1;
          if (UseRD || ParamsObj().IWCacheControl.Equals("CACHE")) {
            // With RD or the "CACHE" setting, the default private cache control is replaced by
            // no-cache.
            if (Response.CacheControl == "private") Response.CacheControl = "no-cache";
          }
        }
        if (DTTObj.HelpGenerationActive && Response != null) {
          String HelpSrc;
          // While help generation is active, page output is collected in ResBuf. It is handed to
          // DTTObj, written to Out, and then the buffer is emptied for the next request.
          HelpSrc = ResBuf.ToString();
          DTTObj.SetHelpSrc(HelpSrc);
          Out.Write(HelpSrc);
          ResBuf.Length = 0;
        }
        // A leftover progress-bar file in the temp folder is deleted; any error during deletion is
        // ignored.
        if (File.Exists(MainFrm.TempPath() + Path.DirectorySeparatorChar + ProgrBarFileName())) {
          try {
            File.Delete(MainFrm.TempPath() + Path.DirectorySeparatorChar + ProgrBarFileName());
          } catch {}
        }
        MDOInit.ReleasePendingLocks(this);
        DTTObj.EndRequest();
      }
      DispatchToComp("EndRequest", new object[0]);
      CloseAllDBConnections();
      x_OnDisconnect();
    }
    /// <summary>
    /// Does nothing here; it is virtual, so a subclass can close its own connections during
    /// EndRequest.
    /// </summary>
    public virtual void CloseAllDBConnections() {
    }
    public virtual void IWApp_Respond()
    {
      IWApp_UserEvent("");
    }
    public virtual void IWApp_UserEvent(String EventName)
    {
      // An event named "SID<number>" with an optional "-H" flag starts recording. For "SID42-H",
      // "SID" is removed, help generation starts if enabled, and "-H" is removed, leaving 42 as
      // the session ID.
      if (DTTObj != null && EventName.Length > 3 && EventName.Substring(0,3).Equals("SID")) {
        DTTObj.RecordRunning = true;
        EventName = EventName.Substring(3);
        if (EventName.IndexOf("-H") != -1) {
          if (DTTObj.HelpGeneration) {
            DTTObj.HelpGenerationActive = true;
            DTTObj.CreateNewHelpItem();
          }
          EventName = IDL.Replace(new IDVariant(EventName), new IDVariant("-H"), new IDVariant("")).stringValue();
        }
        // A different nonzero session ID means an earlier recording was not closed. An HTML
        // warning page is written, the ASP.NET session is abandoned and nothing is rendered.
        if (DTTObj.SessionID != 0 && new IDVariant(EventName).intValue() != DTTObj.SessionID) {
          WriteStr("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">");
          WriteStr("<link rel=stylesheet type=\"text/css\" href=\"dtt.css\"></head>");
          WriteStr("<body>");
          WriteStr("<b>La sessione corrente non è stata chiusa correttamente. Avviare una nuova registrazione</b><br>");
          WriteStr("</body></html>");
          HttpContext.Current.Session.Abandon();
          return;
        }
        DTTObj.SessionID = new IDVariant(EventName).intValue();
      }
      // With RD3, an empty event and no WCI parameter, the RD3 state is reset before the full page
      // is rendered.
      if (ParamsObj().UseRD3 && EventName == "" && Request["WCI"] == null) RD3Reset();
      RenderPage();
    }
    public virtual String GetPageTitle()
    {
      String Ttl;
      // The title is the application caption followed by " - " and the active form's caption,
      // HTML-encoded.
      Ttl = Caption().stringValue();
      if (ActiveForm() != null) {
        Ttl = Ttl + " - " + ActiveForm().Caption();
      }
      return Glb.HTMLEncode(Ttl, false, true);
    }
    public virtual void RenderPage()
    {
    }
    /// <summary>
    /// Writes the list title row, the list rows, and a bottom row that has a validator link only
    /// when HtmlConstraints is 1.
    /// </summary>
    public virtual void RenderFormList()
    {
      WriteStr("<tr><td class=FLTitle>" + RTCObj.GetConst("BCEBD1D9-23E1-4087-9AE0-1FBE3143E84C", "Videate Aperte", true) + "</td></tr>");
      WriteStr("<tr><td id=FormList>");
      RenderFormListInternal();
      WriteStr("</td></tr>");
      //Validator Button
      if (ParamsObj().HtmlConstraints == 1) {
        WriteStr("<tr><td class=FLBottom id=FLBottom style=\"vertical-align:bottom\">");
        WriteStr("<a id=ValImg onclick=\"return OpenDoc('" + UrlFor(Glb.ITEM_W3C) +"','ValidateHTML','')\" href=\"\"><img src=\"images/valid-html401.gif\" alt=\"Valid HTML 4.01 Strict\" style=\"border:none\"></a>");
      }
      else {
        WriteStr("<tr><td class=FLBottom id=FLBottom><span style=\"height:1px;overflow:hidden\">&nbsp;</span>");
      }
      WriteStr("</td></tr>");
    }

    /// <summary>
    /// Each visible form with a non-empty caption gets a select link with event "A"+FormIdx. The
    /// classic theme also adds a close link with "X"+FormIdx. A "close all" link with "XX" follows.
    /// A "*" after the caption marks forms whose OpenAs is not 0.
    /// </summary>
    public virtual void RenderFormListInternal()
    {
      WriteStr("<table cellpadding=0 cellspacing=0 style=\"width:100%\">");
      if (StackForm.Count > 0) {
        System.Collections.IEnumerator FormIdx = StackForm.GetEnumerator();
        if (ParamsObj().Theme.Equals("classic")) {
          //First IE version
          while (FormIdx.MoveNext()) {
            WebForm Frm = (WebForm)FormIdx.Current;
            if (Frm.Visible && Frm.Caption().stringValue().Length > 0) {
              WriteStr("<tr><td class=FLItem><a " + DTTObj.GetDTTID(Frm.RTCGuid, "X") + "href=\"" + UrlForEnc(Glb.ITEM_FORMLIST, "X" + Frm.FormIdx) + "\"><img style=\"border:none\" src=\"images/closex.gif\" alt=\"\"></a>");
              WriteStr("<a " + DTTObj.GetDTTID(Frm.RTCGuid, "sel") + "href=\"" + UrlForEnc(Glb.ITEM_FORMLIST, "A" + Frm.FormIdx) + "\"> " + Glb.HTMLEncode(Frm.Caption().stringValue(), false, true) + (Frm.OpenAs!=0?"*":"") + " </a></td></tr>");
            }
          }
          if (StackForm.Count > 0) {
            WriteStr("<tr><td class=FLBottom><a " + DTTObj.GetDTTID("XX") + "href=\"" + UrlForEnc(Glb.ITEM_FORMLIST, "XX") + "\"><img style=\"border:none\" src=\"images/closex.gif\" alt=\"\"> " + RTCObj.GetConst("22771A06-0BFD-49B4-B853-FB17DD9E85D7", "Chiudi Tutto", true) + "</a></td></tr>");
          }
        }
        else {
          //Styled version
          WriteStr("<tr><td class=FLImg><img style=\"vertical-align:bottom\" src=\"images/trfl.gif\" alt=\"\"></td><td class=FLFirstItem>&nbsp;</td></tr>");
          // The styled layout marks the active form with a different image and class. Captions
          // over 40 characters are wrapped in an FLDiv element.
          while (FormIdx.MoveNext()) {
            WebForm Frm = (WebForm)FormIdx.Current;
            if (Frm.Visible && Frm.Caption().stringValue().Length > 0) {
              if (Frm == ActiveForm()) {
                WriteStr("<tr><td class=FLImg><img style=\"vertical-align:top\" src=\"images/selfl.gif\" alt=\"\"></td><td class=FLSelItem>");
              }
              else {
                WriteStr("<tr><td class=FLImg><img style=\"vertical-align:top\" src=\"images/nofl.gif\" alt=\"\"></td><td class=FLItem style=\"width:100%\">");
              }
              if (Frm.Caption().stringValue().Length > 40) {
                WriteStr("<div class=\"FLDiv\"><a " + DTTObj.GetDTTID(Frm.RTCGuid, "sel") + "href=\"" + UrlForEnc(Glb.ITEM_FORMLIST, "A" + Frm.FormIdx) + "\"> " + Glb.HTMLEncode(Frm.Caption().stringValue(), false, true) + (Frm.OpenAs!=0?"*":"") + " </a></div></td></tr>");
              }
              else {
                WriteStr("<a " + DTTObj.GetDTTID(Frm.RTCGuid, "sel") + "href=\"" + UrlForEnc(Glb.ITEM_FORMLIST, "A" + Frm.FormIdx) + "\"> " + Glb.HTMLEncode(Frm.Caption().stringValue(), false, true) + (Frm.OpenAs!=0?"*":"") + " </a></td></tr>");
              }
            }
          }
          WriteStr("<tr><td class=FLImg></td><td class=FLBottom style=\"border-bottom:0\">");
          WriteStr("<a " + DTTObj.GetDTTID("XX") + "href=\"" + UrlForEnc(Glb.ITEM_FORMLIST, "XX") + "\"><img style=\"vertical-align:middle;border:none; background-image:url(images/clall-bg.gif);\" src=\"images/clall.gif\" alt=\"\"> " + RTCObj.GetConst("22771A06-0BFD-49B4-B853-FB17DD9E85D7", "Chiudi Tutto", true) + "</a>");
          WriteStr("</td></tr>");
        }
      }
      else {
        // An empty form stack produces one placeholder row, so the table is never empty.
        WriteStr("<tr><td class=FLNoItem style=\"width:100%\"><span style=\"overflow:hidden;height:1px\">&nbsp;</span></td></tr>");
      }
      WriteStr("</table>");
    }

    public virtual void IWMenu_UserEvent(String EventName)
    {
      // When RefreshNextClick is set, the click is not run and the page is only rendered again.
      if (RefreshNextClick) {
        RenderPage();
      } else {
        if (EventName.Equals(".")) {
          // The "." event only flags the form area for redraw.
          RDForm = true;
        } else if (EventName.Equals("EXP")) {
          CmdObj.set_SuppressMenu(false);
          DTTObj.AddMsg(3, "", 3, "MainFrm.MenuHandler", "Expand command detected");
          DTTObj.SetRequestName("Expand Menu", "Expand menu", 50);
          DTTObj.AddTestItem("EXP", 80, "Main expand menu", "", "");
          DTTObj.AddHelpItem(0,0,0,0,"Mostra il menu principale");
          OnExpandMenu();
        } else if (EventName.Equals("CON")) {
          CmdObj.set_SuppressMenu(true);
          DTTObj.AddMsg(3, "", 4, "MainFrm.MenuHandler", "Collapse command detected");
          DTTObj.SetRequestName("Collapse Menu", "Collapse menu", 50);
          DTTObj.AddTestItem("CON", 80, "Main collapse menu", "", "");
          DTTObj.AddHelpItem(0,0,0,0,"Nascondi il menu principale");
          OnExpandMenu();
        } else {
          // Any other menu command runs only if the session role check passes; otherwise it is
          // logged and ignored.
          if (RolObj.CheckRole()) {
            CmdObj.UserEvent(EventName);
          } else {
            DTTObj.AddMsg(2, "", 5, "MainFrm.MenuHandler", "Unhandled menu command: undefined session role");
          }
        }
        // Under RD3 no full page is rendered from here.
        if (!ParamsObj().UseRD3) {
          RenderPage();
        }
      }
    }
    public virtual void IWFormList_UserEvent(String EventName)
    {
      if (RefreshNextClick) {
        RenderPage();
      } else {
        if (RolObj.CheckRole()) {
          // "XX" closes all forms. Other codes are a letter followed by the form index, so "A5"
          // brings form 5 to the front and "X5" unloads it.
          if (EventName.Equals("XX")) {
            HandleCloseAllEvent(null);
          } else {
            try {
              // A missing or bad index makes Parse throw; the empty catch skips the action and the
              // page is still rendered below.
              int FormIdx = Int32.Parse(EventName.Substring(1));
              WebForm Frm = GetFormByIndex(FormIdx);
              if (EventName.Substring(0,1).Equals("A")) {
                if (Frm != null) {
                  DTTObj.AddTestItem(Frm.RTCGuid, 12, "Select form", "", "sel");
                  DTTObj.AddHelpItem(0,0,0,0,"Attiva la videata " + Frm.Caption());
                }
                // BringToFront is called even when no form has that index; in that case it changes
                // nothing.
                BringToFront(FormIdx);
              }
              if (EventName.Substring(0,1).Equals("X")) {
                if (Frm != null) {
                  DTTObj.AddTestItem(Frm.RTCGuid, 11, "Close form", "", "X");
                  DTTObj.AddHelpItem(0,0,0,0,"Chiudi la videata " + Frm.Caption());
                }
                UnloadForm(FormIdx);
              }
            } catch {}
          }
        }
        RenderPage();
      }
    }
    public virtual void IWSbInd_UserEvent(String EventName)
    {
    }

    public virtual String UrlFor(String WebItem)
    {
      return UrlFor(WebItem, "");
    }
    public virtual String UrlFor(String WebItem, String Evn)
    {
      return UrlFor(WebItem, Evn, false);
    }
    /// <summary>
    /// Builds "AppName?WCI=item&amp;amp;WCE=event". WCU is added when URLData is set and NoWCU is
    /// false. For the DTT item, a SESSNAME request value is passed on, URI-escaped.
    /// </summary>
    public virtual String UrlFor(String WebItem, String Evn, bool NoWCU)
    {
      String Url;
      // The separators are written as "&amp;" because this URL is inserted into HTML attributes.
      Url = AppName + "?WCI=" + WebItem + "&amp;WCE=" + Evn;
      if (URLData.Length > 0 && !NoWCU) Url = Url + "&amp;WCU=" + URLData;
      if (WebItem.Equals(Glb.ITEM_DTT) && Request != null && Request["SESSNAME"] != null) Url = Url + "&amp;SESSNAME=" + Uri.EscapeDataString(Request["SESSNAME"]);
      return Url;
    }
    public virtual String UrlFor(String WebItem, String Evn, int FrameIndex)
    {
      // Adds the "#F<index>" fragment to the URL.
      return UrlFor(WebItem, Evn) + "#F" + FrameIndex;
    }
    public virtual String UrlForEnc(String WebItem, String Evn)
    {
      String Url;
      // Unlike UrlFor, WCE is left out when the event is empty, WCU is always added when URLData
      // is set, and no SESSNAME is passed on.
      Url = AppName + "?WCI=" + WebItem;
      if (Evn.Length > 0) Url = Url + "&amp;WCE=" + Evn;
      if (URLData.Length > 0) Url = Url + "&amp;WCU=" + URLData;
      return Url;
    }
    public virtual IDVariant UserRole()
    {
      return (RolObj.glbRole);
    }
    public virtual void set_UserRole(IDVariant v)
    {
      // Setting the role clears all enabled roles and then enables only the new one.
      RolObj.glbRole = v;
      RolObj.Clear();
      RolObj.EnableRole(v, true, false);
    }
    public virtual IDVariant UserName()
    {
      return (RolObj.glbUser);
    }
    public virtual void set_UserName(IDVariant v)
    {
      RolObj.glbUser = v;
      // A numeric user name is stored as DTTObj.UserID; any other value goes to DTTObj.Name
      // instead, and TryParse leaves UserID at 0.
      if (!Int32.TryParse(v.stringValue(),out DTTObj.UserID)) DTTObj.Name = v.stringValue();
      DTTObj.HelpName = v.stringValue();
    }
    public virtual IDVariant Caption()
    {
      // A component reads the caption from its owner; only the top-level frame keeps its own
      // caption.
      if (CompOwner == null) return new IDVariant(iCaption);
      else return CompOwner.Caption();
    }
    public virtual void set_Caption(IDVariant v)
    {
      if (CompOwner != null) CompOwner.set_Caption(v);
      else {
        // A redraw is requested only when the value really changes: RDHeader is set and
        // RD3Change(0) is called.
        if (!v.Equals(iCaption)) {
          iCaption.set(v);
          RDHeader = true;
          RD3Change(0);
        }
      }
    }
    public String Image()
    {
      if (CompOwner == null) return iImage;
      else return CompOwner.Image();
    }
    public void set_Image(String img)
    {
      if (CompOwner != null) CompOwner.set_Image(img);
      else  {
        // A change of image is reported with RD3Change(8); setting the same string again does
        // nothing.
        if (img != iImage) { iImage = img; RD3Change(8); }
      }
    }
    public virtual WebForm GetFormByIndex(int FormIdx)
    {
      return GetFormByIndex(FormIdx, null);
    }
    public virtual WebForm GetFormByIndex(int FormIdx, System.Collections.ArrayList FormList)
    {
      WebForm FrmRef;
      //Check for docked first, who knows?
      if (DockedForm() != null && DockedForm().FormIdx == FormIdx) return DockedForm();
      if (ActiveForm() != null && ActiveForm().FormIdx == FormIdx) return ActiveForm();
      System.Collections.IEnumerator FormIdxE;
      // The given list is searched if there is one, otherwise StackForm; null means no form has
      // that index.
      FormIdxE = (FormList == null) ? StackForm.GetEnumerator() : FormList.GetEnumerator();
      while (FormIdxE.MoveNext()) {
        FrmRef = (WebForm)FormIdxE.Current;
        if (FrmRef.FormIdx == FormIdx) return (FrmRef);
      }
      return (null);
    }
    public virtual WebForm CreateFormByIndex(int FormIdx)
    {
      // Always returns null in this class.
      return null;
    }
    public virtual void BringToFront(int FormIdx)
    {
      IDVariant Cancel;
      // An index of -1 deactivates the current form, clears the active form and restores the
      // frame's own help file.
      if (FormIdx == -1) {
        Cancel = new IDVariant();
        if (ActiveForm() != null) {
          WebForm OldFrm = ActiveForm();
          OldFrm.Form_Deactivate(Cancel);
          OldFrm.SubForm_Deactivate(Cancel);
        }
        set_ActiveForm(null);
        SetHelpFile(HelpFile);
        RD3Change(3);
      }
      WebForm FrmRef;
      FrmRef = GetFormByIndex(FormIdx);
      if (FrmRef != null) {
        if (!FrmRef.Visible) {
          DTTObj.AddMsg(2, "", 172, "MainFrm.BringToFront", "Form " + FrmRef.Caption() + " is not visible and I cannot bring it to front");
          return;
        }
        Cancel = new IDVariant();
        if (ActiveForm() != null) {
          WebForm PrevFrm = ActiveForm();
          PrevFrm.Form_Deactivate(Cancel);
          PrevFrm.SubForm_Deactivate(Cancel);
          // Deactivate handlers may set Cancel to refuse the switch.
          if (ActiveForm() != null && !ActiveForm().Visible) Cancel = IDVariant.FALSE; //Deactivate can close the form, in this case I need to undo deactivate
        }
        if (Cancel.isFalse()) {
          // A redraw is requested only when the active form really changes, or always on mobile.
          if (ActiveForm() != FrmRef || IsMobile()) {
            RDForm = true; //Not triggered by IWapp_UserEvent event
            RD3Change(3);
          }
          set_ActiveForm(FrmRef);
          SetHelpFile(ActiveForm().HelpFile);
          WebForm NewFrm = ActiveForm();
          NewFrm.Form_Activate();
          NewFrm.SubForm_Activate();
          // In the classic theme the activated form moves to the top of StackForm, so the form
          // list shows it first.
          if (ParamsObj().Theme.Equals("classic")) {
            StackForm.Remove(FrmRef);
            StackForm.Insert(0, FrmRef);
          }
        }
        else {
          // The refusing form stays active, but RD3 is still notified so the client view is
          // refreshed.
          DTTObj.AddMsg(3, "", 13, "MainFrm.BringToFront", "Form " + ActiveForm().Caption() + " refuses to deactivate (cancel := true)");
          RD3Change(3);
        }
      }
    }
    public virtual WebForm GetFormToFocus()
    {
      WebForm NewFocus;
      NewFocus = null;
      System.Collections.IEnumerator FormIdxE;
      FormIdxE = StackForm.GetEnumerator();
      while (FormIdxE.MoveNext()) {
        WebForm Frm;
        Frm = (WebForm)FormIdxE.Current;
        // Picks the visible, undocked form with WindowState other than 2 and the highest
        // ActivedTick. On a tie the earlier form in the stack is kept; if no form qualifies, null
        // is returned.
        if (Frm.Visible && !Frm.Docked && Frm.WindowState() != 2) {
          if (NewFocus == null || Frm.ActivedTick>NewFocus.ActivedTick) NewFocus = Frm;
        }
      }
      return NewFocus;
    }
    public virtual void UnloadForm(int FormIdx)
    {
      // Passes false as the second argument of the two-argument overload.
      UnloadForm(FormIdx, false);
    }
  }
}
