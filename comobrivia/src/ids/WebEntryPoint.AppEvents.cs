/*
 * Renders the frameset page for the web entry point and handles each incoming request:
 * IWRD_UserEvent reads the ss, ace, pd and keys parameters into fields and RDToken, then passes
 * the event to DispatchWCI, which routes it by WCI to a per-item handler. GetToken parses
 * "name=value&" strings, and GetAllTokens parses length-prefixed "name:len:value" records. Confirm
 * and input boxes work through ConfStack: the first call records the message and returns an empty
 * IDVariant. The answer, stored by IWRD_UserEvent while AlertType is not ALERT_NONE, is returned
 * on a later call with the same text. The many On* methods forward their arguments by name through
 * DispatchToComp.
 */
using System;
using System.Web;
using System.Collections;
using System.Collections;
using com.obrivia.idre;
namespace com.obrivia.ids {
public partial class WebEntryPoint : IWebEntryPoint
{

   /// <summary>
   /// Writes the outer two-frame page whose Main frame loads UrlFor(Glb.ITEM_APP, ""), so the
   /// application item request is what fills the page; the RD frame is the second row.
   /// </summary>
   public virtual void RenderFrames ()  {bool AskPopup=false;
    // SendHtml sets DisableRender after writing its own output; clearing it here means only one
    // render is skipped.
    if (DisableRender) {
      DisableRender = false;
      return;
    }
    RDStatus=Glb.RD_SENT;
    // AskPopup holds only when TruePopup is on, a form is active, IEVer is at least 600 and that
    // form was not opened as FRM_MAIN; it then adds SCROLLING=NO to the Main frame.
    if ((ParamsObj().TruePopup && ActiveForm()!=null && IEVer >= 600 && ActiveForm().OpenAs!=Glb.FRM_MAIN)) AskPopup=true;
    WriteStr("<html>");
    WriteStr("<head>");
    WriteStr("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
    WriteStr("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=EmulateIE7\" />");
    if (ParamsObj().IWCacheControl.Equals("CACHE") || UseRD) { WriteStr("<meta http-equiv=\"Pragma\" CONTENT=\"no-cache\">");
     WriteStr("<meta http-equiv=\"Expires\" CONTENT=\"-1\">"); }
    WriteStr("<title>");
    WriteStr(this.GetPageTitle());
    WriteStr("</title>");
    // With ShowRD the RD frame gets a 20-pixel row and a border; otherwise its row height is 0, so
    // it exists but is not visible.
    if (ParamsObj().ShowRD) { WriteStr("<frameset rows=\"*, 20\">");
     this.WriteStr("<frame name=\"Main\" src=\"" + this.UrlFor(Glb.ITEM_APP, "") +  // Plugin per tutte le pagine principali
        "\" FRAMEBORDER=0 " + (AskPopup ? "SCROLLING=NO" : "") + ">");
      WriteStr("<frame name=\"RD\" FRAMEBORDER=1>"); }
    else { WriteStr("<frameset rows=\"*, 0\">");
     this.WriteStr("<frame name=\"Main\" src=\"" + this.UrlFor(Glb.ITEM_APP, "") +  // Plugin per tutte le pagine principali
        "\" NORESIZE FRAMEBORDER=0 " + (AskPopup ? "SCROLLING=NO" : "") + ">");
      WriteStr("<frame name=\"RD\" NORESIZE FRAMEBORDER=0 SCROLLING=NO>"); }
    WriteStr("</frameset></html>");
    // Resets the per-response flags after the frameset is written, so the next response starts
    // from cleared state.
    this.ResetRD();
  }
   public virtual void RenderDockedForm ()  {
    if (DockedForm() != null && DockedForm().Visible) { DockedForm().Render(); }
  }
   /// <summary>
   /// Clears the per-response flags and counters on this object, the command object and the active
   /// and docked forms.
   /// </summary>
   public virtual void ResetRD ()  {
    this.RDHeader = false;
    this.RDForm = false;
    this.RDDockForm = false;
    this.RDSB = false;
    this.ResCount = 0;
    this.ResTotal = 0;
    // RDToken is kept while an alert is pending, so values parsed with the request that raised it
    // stay readable through GetParameter.
    if (AlertType() == Glb.ALERT_NONE) {
      this.RDToken.Clear();
    }
    this.CmdObj.ResetRD();
    if (this.ActiveForm() != null) { this.ActiveForm().ResetRD(); }
    if (this.DockedForm() != null) { this.DockedForm().ResetRD(); }
    // An error in ErrObj sets RDForm back to true, so the form stays flagged after the reset.
    if (this.ErrObj.IsError()) { this.RDForm = true; }
  }
   /// <summary>
   /// Runs the same request path as a user event, with an empty event name.
   /// </summary>
   public virtual void IWRD_Respond ()  {
    this.IWRD_UserEvent("");
  }
   public virtual void IWRD_UserEvent (string EventName)  {string StrVal0;
    // If no frameset has been sent yet (RDStatus is RD_NONE) and UseRD3 is off, the reply is a
    // small page that reloads the top window. This causes the full frameset to be requested, and
    // nothing else is processed.
    if (RDStatus == Glb.RD_NONE && !ParamsObj().UseRD3) {
      Out.Write("<html>");
      Out.Write("<head>");
      Out.Write("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">");
      Out.Write("<script language=\"javascript\" type=\"text/javascript\">");
      Out.Write("top.location.reload(true);");
      Out.Write("</script></head></html>");
      return; }
    // RD_RESPONSE is the status that CanUseIDTag requires.
    if (RDStatus != Glb.RD_NONE) { RDStatus=Glb.RD_RESPONSE; }
    // The normal path parses the request. The else branch handles the user's answer to a pending
    // alert.
    if (AlertType() == Glb.ALERT_NONE) {
    iwrd_ss = Request["ss"];
    iwrd_ace = Request["ace"];
    iwrd_pd = Request["pd"];
    // Missing parameters become empty strings, so the GetToken and Equals calls below never see
    // null.
    if (iwrd_ss == null) { iwrd_ss = "" ; }
    if (iwrd_ace == null) { iwrd_ace = "" ; }
    if (iwrd_pd == null) { iwrd_pd = "" ; }
    // ss is an '&'-separated list. For example, "WCI=a&WCE=b&WCU=c" gives iwrd_wci "a", iwrd_wce
    // "b" and iwrd_wcu "c"; an absent name gives "".
    iwrd_wci = GetToken(iwrd_ss, "WCI" );
    iwrd_wce = GetToken(iwrd_ss, "WCE" );
    iwrd_wcu = GetToken(iwrd_ss, "WCU" );
    // keys starts with three '0'/'1' flags for Shift, Ctrl and Alt. For example, "101" sets Shift
    // and Alt, and a value shorter than three characters clears all three.
    StrVal0 = Request["keys"];
    // Shift-Ctrl-Alt
    if (StrVal0 != null && StrVal0.Length >= 3) { set_ShiftKey((StrVal0[0] == '1')); set_CtrlKey((StrVal0[1] == '1')); set_AltKey((StrVal0[2] == '1')); }
    else { set_ShiftKey( false ); set_CtrlKey( false ); set_AltKey( false ); }
    // A missing sh, sw or mw token makes GetToken return "", and int.Parse then throws
    // FormatException. Parsing stops at that point, so if sh fails, sw and mw also stay 0.
    int shVal = 0;
    int swVal = 0;
    int mwVal = 0;
    if (StrVal0 != null)
    {
        try
        {
            shVal = int.Parse(GetToken(StrVal0, "sh"));
            swVal = int.Parse(GetToken(StrVal0, "sw"));
            mwVal = int.Parse(GetToken(StrVal0, "mw"));
        }
        catch (System.FormatException) { }
    }
    // Only values above 10 change MenuW, so a missing mw (0) leaves it as it was.
    if (mwVal > 10) MenuW = mwVal;
    // Resizes only when a reported size is non-zero and differs from the current one. For example,
    // sw=1024, sh=0 with ScreenW 800 calls ResizeClient(1024, 0, true), which returns at once
    // because the height is 0.
    if ((((swVal != 0) && (swVal != ScreenW()))) || (((shVal != 0) && (shVal != ScreenH())))) {
      ResizeClient(swVal , shVal , true); }
    // GetAllTokens clears RDToken before refilling it from pd, so ACE must be added after this
    // call.
    this.GetAllTokens(iwrd_pd);
    this.RDToken["ACE"] = iwrd_ace; // Added for Ace Cmd   21-06-2010
     // Drag-and-drop events arrive in WCE as "DD:" followed by a type character at index 3; the
     // payload is read from index 5.
     if (iwrd_wce.Length > 3 && iwrd_wce.Substring(0, 3).Equals("DD:")) {
        string Data = iwrd_wce.Substring(5);
        // Type 'D' carries "source:destination" ids.
        if (iwrd_wce[3] == 'D') {
            this.RDToken["DDSrcID"] = Data.Substring(0, Data.IndexOf(":"));
            Data = Data.Substring(Data.IndexOf(":") + 1);
            this.RDToken["DDDstID"] = Data;
            this.DTTObj.SetRequestName("Box Drop", "Box Drop", Glb.DTT_SPAZIO);
        } else if (iwrd_wce[3] == 'T') {
            this.RDToken["DDTrID"] = Data.Substring(0, Data.IndexOf(":"));
            Data = Data.Substring(Data.IndexOf(":") + 1);
            if (!Data.Substring(0, Data.IndexOf(":")).Equals("")) {
                this.RDToken["DDNewX"] = Data.Substring(0, Data.IndexOf(":"));
            }
            Data = Data.Substring(Data.IndexOf(":") + 1);
            if (!Data.Substring(0, Data.IndexOf(":")).Equals("")) {
                this.RDToken["DDNewY"] = Data.Substring(0, Data.IndexOf(":"));
            }
            Data = Data.Substring(Data.IndexOf(":") + 1);
            if (!Data.Substring(0, Data.IndexOf(":")).Equals("")) {
                this.RDToken["DDNewW"] = Data.Substring(0, Data.IndexOf(":"));
            }
            Data = Data.Substring(Data.IndexOf(":") + 1);
            if (!Data.Equals("")) {
                this.RDToken["DDNewH"] = Data;
            }
            this.DTTObj.SetRequestName("Box Transform", "Box Transform", Glb.DTT_SPAZIO);

        }
    }
    } else { // LoadConfirm
      // The answer arrives in ss. It is HTML-decoded and stored in ConfStack under the pending
      // AlertMessage text, which is where MessageConfirmEx and InputBox look it up when called
      // again with that text.
      var strVal = Request["ss"];
      if (strVal == null) strVal = "";
      strVal = Glb.HTMLDecode(strVal);
      this.DTTObj.SetRequestName("User Response (" + (strVal.Length > 6 ? (strVal.Substring(6) + "...") : strVal) + ")", "User has answered " + strVal, Glb.DTT_SPAZIO); this.ConfStack[this.AlertMessage().stringValue()] = strVal; this.set_AlertMessage(new IDVariant()); }
    // Reset in both branches, so the next request takes the normal parsing path.
    this.set_AlertType(Glb.ALERT_NONE);
    this.SetUrlData(iwrd_wcu);
    // When pd carried data and the event is not for IWForm, IWForm_UserEvent runs with "." before
    // the real dispatch, provided a form is active or docked.
    if (!iwrd_pd.Equals("") && !iwrd_wci.Equals("IWForm")) {
      if (this.ActiveForm() != null || this.DockedForm() != null) {
        this.IWForm_UserEvent("."); } }
    // For ITEM_RD, WCE is read as a form index and that form is unloaded. RDPopupClosedForcibly is
    // true only during the unload, the popup flags are cleared, and IWApp_Respond builds the
    // reply.
    if (iwrd_wci.Equals(Glb.ITEM_RD)) { this.RDPopupClosedForcibly = true; this.UnloadForm(new IDVariant(iwrd_wce).intValue()); this.RDPopupClosedForcibly = false; this.RDClosePopup = false; this.RDDelayPopup = false; this.IWApp_Respond(); }
    else { this.DispatchWCI(iwrd_wci, iwrd_wce); }
  }

   /// <summary>
   /// Hands a request to the handler its WCI names (WCE is the event): the entry calls it for
   /// each request, IWRD_UserEvent for the one carried inside an RD request.
   /// </summary>
   public virtual void DispatchWCI (string wci, string wce)  {
    // Any WCI not listed, including "", falls through to IWApp_Respond. Called from
    // IWRD_UserEvent, wci is never null because GetToken returns at least "".
    if (wci.Equals(Glb.ITEM_APP)) { this.IWApp_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_MENU)) { this.IWMenu_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_SBIND)) { this.IWSbInd_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_FORM)) { this.IWForm_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_BLOB)) { this.IWBlob_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_UPLOAD)) { this.IWUpload_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_FILES)) { this.IWFiles_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_FORMLIST)) { this.IWFormList_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_TREE_EXP)) { this.IWTreeExp_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_TREE_CLICK)) { this.IWTreeClick_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_TREE_DROP)) { this.IWTreeDrop_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_GRAPH_CLICK)) { this.IWGraphClick_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_DTT)) { this.IWDTT_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_TEST)) { this.IWTest_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_LOGOFF)) { this.IWLogoff_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_W3C)) { this.IW3C_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_SYNC)) { this.IWSync_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_OAUTH)) { this.IWOAuth_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_RD3)) { this.IWRD3_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_HELP)) { this.IWHelp_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_LOGIN)) { this.IWLogin_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_FRAMES)) { this.IWFrames_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_STREAM)) { this.IWStream_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_OWA)) { this.IWOwa_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_QUERY)) { this.IWQuery_UserEvent(wce); }
    else if (wci.Equals(Glb.ITEM_SSCMD)) { this.IWSSCmd_UserEvent(wce); }
    else { this.IWApp_Respond(); }
  }

   /// <summary>
   /// Returns the text after the first "tk=" up to the next '&amp;' or the end, or "" when "tk=" is
   /// absent. For example, with s="a=1&amp;b=22": tk "a" finds '&amp;' at 3 and returns
   /// Substring(2,1)="1"; tk "b" finds no '&amp;', so endidx is 8 and it returns
   /// Substring(6,2)="22".
   /// </summary>
   internal virtual string GetToken (String s, String tk)  {
    int idx;
    idx = s.IndexOf(tk + "=");
    if (idx != -1) {
      int endidx = s.Substring(idx).IndexOf("&");
      if (endidx == -1) { endidx = s.Length; } else { endidx += idx; }
      string val = s.Substring(idx + tk.Length+1,(endidx)-(idx + tk.Length+1));
      return val;
    }
    return "";
  }
   /// <summary>
   /// Replaces RDToken with records of the form "name:len:value". The value is taken as exactly len
   /// characters, so it may contain ':'. For example, "A:3:x:yB:0:" gives A="x:y", then B="".
   /// Parsing stops when no ':' remains.
   /// </summary>
   internal virtual void GetAllTokens (string s)  {
    int idx;
    this.RDToken.Clear();
    idx = 0;
    s = Glb.HTMLDecode(s);
    // For BROWSER_JAVA, line ends are folded to LF before parsing, so lengths are counted on LF,
    // and each value gets CRLF back afterwards.
    if (BrowserClass == Glb.BROWSER_JAVA) { s = s.Replace("\r\n", "\n"); }
    while (s.Length >= 1) {
      idx = s.IndexOf(":");
      if (idx != -1) {
        int idx2 = s.Substring(idx + 1).IndexOf(":") + idx + 1;
        if (idx2 > 0) {
          int Len = new IDVariant(s.Substring(idx + 1,idx2 - (idx + 1))).intValue();
          string VarName = s.Substring(0,idx);
          string VarValue = s.Substring((idx2+1), Len);
          if (this.BrowserClass == Glb.BROWSER_JAVA) { VarValue = VarValue.Replace("\n", "\r\n"); }
          this.RDToken[VarName] = VarValue;
          idx = idx2 + Len + 1;
          s = s.Substring(idx);
        } else {
          s = ""; } }
      else { s = ""; } } }
  /// <summary>
  /// While RDToken holds any entry, names are looked up only there; Request is used only when
  /// RDToken is empty.
  /// </summary>
  public virtual string GetParameter (string s)  {
    if (RDToken.Count > 0) {
      return (string)this.RDToken[s]; }
    else { return this.Request[s]; } }
   public virtual Boolean CanUseIDTag ()  {
    // True only with UseIDTag on, RDStatus at RD_RESPONSE (set by IWRD_UserEvent) and IEVer above
    // 550.
    if (ParamsObj().UseIDTag && RDStatus == Glb.RD_RESPONSE && IEVer > 550) { return true; }
    return false;
  }
  /// <summary>
  /// Gives a second copy of a form its own index: FormIdx plus the first multiple of 65536 not used
  /// by a live form. For example, FormIdx 12 with 65548 taken becomes 131084. Timers and command
  /// sets/lines are then opened for that index, sharing one CmdMap across both CmdObj calls.
  /// Subforms are neither stacked nor announced with an RD3 "open" event.
  /// </summary>
  public void AddMultipleForm (WebForm f, Boolean flSubForm)  {int Offset = 65536;int NewIdx;WebForm OldForm = null;int BaseIdx;
    ArrayList LiveForms = GetLiveForms();
    BaseIdx = f.FormIdx;
    do {
      NewIdx = BaseIdx + Offset;
      OldForm = GetFormByIndex(NewIdx, LiveForms);
      Offset += 65536;
    } while (OldForm != null);
    f.FormIdx = NewIdx;
    f.ActivedTick = ClickCounter() + 1;
    if (!flSubForm) { StackForm.Insert(0, f); }
    f.BaseTimerIdx = TimerObj.OpenMultipleForm(NewIdx);
    ArrayList CmdMap = new ArrayList();
    f.BaseCmdSetIdx = CmdObj.OpenMultipleFormCS(NewIdx, CmdMap);
    f.BaseCmdLinIdx = CmdObj.OpenMultipleFormCL(NewIdx, CmdMap);
    if (!flSubForm) { RD3AddEvent("open", "frm:" + f.FormIdx); }
  }
  public Boolean LateDBTableSubstitution()
  {
    // The value is kept on CompOwner when one exists, otherwise on this object; the setter follows
    // the same rule.
    if (CompOwner == null) return iLateDBTableSubstitution; else return CompOwner.LateDBTableSubstitution();
  }
  public void set_LateDBTableSubstitution(bool newVal)
  {
    if (CompOwner != null) CompOwner.set_LateDBTableSubstitution(newVal);
    else iLateDBTableSubstitution = newVal;
  }
  /// <summary>
  /// Replaces each "$$(prev,join,src,reason)$$" marker left by TableSubst with the table it
  /// resolves to now. For example, "$$(A,B,T,1)$$" yields Args "A,B,T,1". A non-numeric reason
  /// becomes 0.
  /// </summary>
  internal String HandleTableSubst(String Qry, int QryType)
  {
    if (LateDBTableSubstitution())
    {
      // Cerca le sintassi $$(,,,X)$$
      int x = Qry.IndexOf("$$(");
      int y = -1;
      if (x != -1) y = Qry.IndexOf(")$$", x);
      while (x != -1 && y != -1)
      {
        // Parsing dell'Args
        string Args = Qry.Substring(x, y - x + 1);
        Args = Args.Substring(3, Args.Length - 3 - 1);
        string[] Split = Args.Split(',');
        string PreviousTable = Split[0];
        string JoinType = Split[1];
        string SrcTable = Split[2];
        int Reason = 0;
        int.TryParse(Split[3],out Reason);
        // InitializingQueries is turned off during the call so that TableSubst resolves the name
        // instead of emitting the marker again. Its old value is then restored.
        Boolean oldInitQry = this.InitializingQueries;
        this.InitializingQueries = false;
        String DstTable = this.TableSubst(PreviousTable, JoinType, SrcTable, Reason, QryType);
        this.InitializingQueries = oldInitQry;
        // Aggiorno query
        Qry = Qry.Substring(0, x) + DstTable + Qry.Substring(y + 3);
        // Prossimo
        x = Qry.IndexOf("$$(", x);
        if (x != -1) y = Qry.IndexOf(")$$", x); else y = -1;
      }
    }
    return Qry;
  }
   /// <summary>
   /// The shorter NewAssistance overloads pass "" for each missing trailing argument.
   /// </summary>
   public virtual void NewAssistance (string TWServer, string Text, int AssistPriority, string AssistType)  {
    this.NewAssistance(TWServer, Text, AssistPriority, AssistType, "", "", "");
  }
   public virtual void NewAssistance (string TWServer, string Text, int AssistPriority, string AssistType, string MotivazioneUrgenza)  {
    this.NewAssistance(TWServer, Text, AssistPriority, AssistType, MotivazioneUrgenza, "", "");
  }
   public virtual void NewAssistance (string TWServer, string Text, int AssistPriority, string AssistType, string MotivazioneUrgenza, string NomeCognome)  {
    this.NewAssistance(TWServer, Text, AssistPriority, AssistType, MotivazioneUrgenza, NomeCognome, "");
  }
   /// <summary>
   /// Builds a query-string URL from the given values, the project guid, the revision and the
   /// active form caption (plus its RTCGuid when set). It then sets it as a redirect opened in a
   /// new window.
   /// </summary>
   public virtual void NewAssistance (string TWServer, string Text, int AssistPriority, string AssistType, string MotivazioneUrgenza, string NomeCognome, string Telefono)  {
    string Url="";
    string ModuleName="";
    if (this.ActiveForm() != null) {
      ModuleName = this.ActiveForm().Caption().stringValue();
      if (!this.ActiveForm().RTCGuid.Equals("")) { ModuleName += " - " + ActiveForm().RTCGuid; } }
    Url = "http://" + TWServer;
    Url += "?CMD=TeamWorks";
    Url += "&Panel=Segnalazione";
    Url += "&PrjGUID=" + RTCObj.PrjGuid;
    Url += "&Modulo=" + ModuleName;
    Url += "&Versione=" + RevNum;
    Url += "&NomeCognome=" + NomeCognome;
    Url += "&Telefono=" + Telefono;
    Url += "&TestoSegnalazione=" + Text;
    Url += "&MotivazioneUrgenza=" + MotivazioneUrgenza;
    Url += "&PrSegnalazione=" + AssistPriority;
    Url += "&TipoSegnalazione=" + AssistType;
    this.set_RedirectTo(new IDVariant(Url));
    this.set_RedirectNewWindow(true);
  }
   public virtual Params ParamsObj ()  {
    return this.iParamsObj;
  }
   /// <summary>
   /// A status code of -1 and an empty content type leave the response defaults unchanged, because
   /// only values above 0 and non-empty types are applied.
   /// </summary>
   public virtual void SendHtml (string Text)  {
    this.SendHtml(Text, -1);
  }
   public virtual void SendHtml (string Text, int StatusCode)  {
    this.SendHtml(Text, StatusCode, "");
  }
   public virtual void SendHtml (string Text, int StatusCode, string ContentType)  {
    // Output goes to the Web API writer first, then to CompOwner. Only the standalone case writes
    // to Out.
    if (WebApiObject.IsWebApiRequest) {
      WebApiObject.WriteResponse(StatusCode, Text, ContentType);
      return;
    }
    if (CompOwner != null) {
      CompOwner.SendHtml(Text, StatusCode, ContentType);
      return; }
    // Out is null before request handling starts, so the call is logged to DTTObj and ignored.
    if (Out == null) {
      this.DTTObj.AddMsg(1, "", Glb.DTT_MODULE_SENDTOBROWSER, "MainFrm.SendToBrowser", "Cannot use when initializing, use it when handling OnCommand event");
      return; }
    Response.AddHeader("Access-Control-Allow-Origin", "*");
    Out.Write(Text);
    // Makes the next RenderFrames skip writing the frameset over this output.
    DisableRender = true;
    if (StatusCode > 0) { Response.StatusCode = StatusCode; }
    if (ContentType != null && ContentType.Length > 0) { Response.ContentType = ContentType; }
  }
   /// <summary>
   /// This and the other On* hooks below pack their arguments into an array and forward them by
   /// name through DispatchToComp.
   /// </summary>
   public virtual void OnSendHelpMail (IDMailer Mailer, IDVariant AutoEmail, IDVariant Cancel)  {
    string FnNameVar = "OnSendHelpMail";
    object[] FnParameters = { Mailer, AutoEmail, Cancel };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void AfterHelpSession (IDVariant SessionID, IDVariant RunMode, IDVariant HelpErrors, IDVariant UserID, IDVariant OutputStr)  {
    string FnNameVar = "AfterHelpSession";
    object[] FnParameters = { SessionID, RunMode, HelpErrors, UserID, OutputStr };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnExpandMenu ()  {
    string FnNameVar = "OnExpandMenu";
    object[] FnParameters = {  };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnOpenPopup (ACommand SrcObj, IDVariant Direction, IDVariant Cancel)  {
    string FnNameVar = "OnOpenPopup";
    object[] FnParameters = { SrcObj, Direction, Cancel };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnCmdSetCommand (ACommand SrcObj, IDVariant CmdIdx, IDVariant ChildIdx, IDVariant Cancel)  {
    string FnNameVar = "OnCmdSetCommand";
    object[] FnParameters = { SrcObj, CmdIdx, ChildIdx, Cancel };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void GlobalCmdSetCommand (ACommand CmdSet, ACommand Cmd, IDVariant Cancel)  {
    string FnNameVar = "GlobalCmdSetCommand";
    object[] FnParameters = { CmdSet, Cmd, Cancel };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnGetDBByName (IDVariant DBName)  {
  }
   /// <summary>
   /// Returns null when no database object matches the name. GetDBObjByName in this class always
   /// returns null, so a subclass override is needed for any result.
   /// </summary>
   public IDConnection GetDBByName (string Name)  {IDBObject dbObj;
    dbObj = GetDBObjByName(Name);
    if (dbObj == null) return null;
    return dbObj.GetDB();
  }
   public virtual IDBObject GetDBObjByName (string Name)  {
    return null;
  }
   public virtual void OnCmdSetChangeExpand (ACommand SrcObj, IDVariant Expand, IDVariant Cancel)  {
    string FnNameVar = "OnCmdSetChangeExpand";
    object[] FnParameters = { SrcObj, Expand, Cancel };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnKeyPress (IDVariant KeySet, IDVariant KeyCode)  {
    string FnNameVar = "OnKeyPress";
    object[] FnParameters = { KeySet, KeyCode };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnCmdSetGeneralDrag (ACommand SrcObj, IDVariant DragInfo, IDVariant CmdIdx, IDVariant ChildIdx)  {
    string FnNameVar = "OnCmdSetGeneralDrag";
    object[] FnParameters = { SrcObj, DragInfo, CmdIdx, ChildIdx };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnCmdSetGeneralDrop (ACommand SrcObj, IDVariant DragInfo, IDVariant CmdIdx, IDVariant ChildIdx)  {
    string FnNameVar = "OnCmdSetGeneralDrop";
    object[] FnParameters = { SrcObj, DragInfo, CmdIdx, ChildIdx };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnSynchronize (IDVariant Username, IDVariant Password, IDVariant ClientDomain, IDVariant TS, IDVariant Cancel)  {
    string FnNameVar = "OnSynchronize";
    object[] FnParameters = { Username, Password, ClientDomain, TS, Cancel };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnSyncQuery (IDVariant Command, IDArray Params, IDVariant ClientDomain, IDCachedRowSet Result)  {
    string FnNameVar = "OnSyncQuery";
    object[] FnParameters = { Command, Params, ClientDomain, Result };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnSyncFilter (IDVariant ClientDomain, IDVariant Filter)  {
    string FnNameVar = "OnSyncFilter";
    object[] FnParameters = { ClientDomain, Filter };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void OnEndSynchronization (IDVariant Success, IDVariant SkipRefreshUI, IDArray TablesChanged)  {
    string FnNameVar = "OnEndSynchronization";
    object[] FnParameters = { Success, SkipRefreshUI, TablesChanged };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   /// <summary>
   /// During query initialization with late substitution on, returns a marker for HandleTableSubst
   /// to resolve later. Otherwise it wraps the arguments in IDVariants, calls OnTableSubstitution,
   /// and reads back SrcTable when Reason is DMBR_FOR_TABLE, or JoinType for any other reason.
   /// </summary>
   public string TableSubst (string PreviousTable, string JoinType, string SrcTable, int Reason, int QryType)  {
      if (LateDBTableSubstitution() && InitializingQueries)
      {
        return "$$(" + PreviousTable + "," + JoinType + "," + SrcTable + "," + Reason + ")$$";
      }
    IDVariant PreviousTableVar = new IDVariant(PreviousTable);
    IDVariant JoinTypeVar = new IDVariant(JoinType);
    IDVariant SrcTableVar = new IDVariant(SrcTable);
    IDVariant ReasonVar = new IDVariant(Reason);
    IDVariant QryTypeVar = new IDVariant(QryType);
    this.OnTableSubstitution(PreviousTableVar, JoinTypeVar, SrcTableVar, ReasonVar, QryTypeVar);
    if (Reason == Glb.DMBR_FOR_TABLE)
    {
      return SrcTableVar.stringValue();
    }
    else
    {
      return JoinTypeVar.stringValue();
    }
  }
   public virtual void OnTableSubstitution (IDVariant PreviousTable, IDVariant JoinType, IDVariant SrcTable, IDVariant Reason, IDVariant QryType)  {
    string FnNameVar = "OnTableSubstitution";
    object[] FnParameters = { PreviousTable, JoinType, SrcTable, Reason, QryType };
    this.DispatchToComp(FnNameVar, FnParameters);
  }
   public virtual void FireAfterLogin ()  {
  }
   /// <summary>
   /// An unanswered confirm returns an empty IDVariant, whose boolean value is what the caller
   /// gets.
   /// </summary>
   public virtual Boolean MessageConfirm (IDVariant Text)  {
    return MessageConfirmEx(Text).booleanValue();
  }
   public virtual IDVariant MessageConfirmEx (IDVariant Text)  {
    return MessageConfirmEx(Text, new IDVariant());
  }
   /// <summary>
   /// Line ends are folded to LF so the ConfStack key matches the AlertMessage text under which
   /// IWRD_UserEvent stores the answer. A stored "Y" or "N" becomes a boolean, and any other answer
   /// is returned as a string.
   /// </summary>
   public virtual IDVariant MessageConfirmEx (IDVariant Text, IDVariant Options)  {String MessageVal;string StrVal;
    MessageVal = Text.ToString();
    MessageVal = MessageVal.Replace("\r\n", "\n");
    MessageVal = MessageVal.Replace("\r", "\n");
    StrVal = (string) this.ConfStack[MessageVal];
    if (StrVal != null) {
      if (StrVal.Equals("Y")) { return new IDVariant(true); }
      else if (StrVal.Equals("N")) { return new IDVariant(false); }
      return new IDVariant(StrVal); }
    this.set_AlertMessage(new IDVariant(MessageVal));
    this.set_AlertType(Glb.ALERT_CONFIRM);
    // With UseRD3, a "msgbox" event is queued unless one with the same text is already queued, so
    // repeated calls in one request show a single box.
    if (ParamsObj().UseRD3) {
        this.set_hasConfirm(true);
        bool emptyMsgbox = false;
        for (int i=0 ; i<RD3Events.Count && !emptyMsgbox ; i++) {
            RD3Event ev = (RD3Event)RD3Events[i];
            if (ev.Name.Equals("msgbox") && ev.Ident.Equals(this.AlertMessage().stringValue())) {
              emptyMsgbox = true;
            }
        }
        if (!emptyMsgbox) {
            RD3Event rd3ev = RD3AddEvent("msgbox", this.AlertMessage().stringValue());
            rd3ev.CanSendInFulltree = true;
            rd3ev.SetAttribute("type", "" + Glb.ALERT_CONFIRM);
            if (VoiceCommandExecuted) rd3ev.SetAttribute("voice", "1");
            if (Options != null && Options.Type != Glb.VAR_EMPTY) rd3ev.SetAttribute("opts", Options.stringValue());
        }
      this.set_AlertMessage(new IDVariant());
    }
    return new IDVariant();
  }
   /// <summary>
   /// Like MessageConfirmEx, but the answer is always returned as a string. Only CRLF is folded,
   /// and the RD3 "msgbox" event is queued without a duplicate check.
   /// </summary>
   public virtual IDVariant InputBox (IDVariant Text)  {String MessageVal;string StrVal;
    MessageVal = Text.ToString();
    MessageVal = MessageVal.Replace("\r\n", "\n");
    StrVal = (string) this.ConfStack[MessageVal];
    if (StrVal != null) {
      return new IDVariant(StrVal); }
    this.set_AlertMessage(new IDVariant(MessageVal));
    this.set_AlertType(Glb.ALERT_INPUTBOX);
    if (ParamsObj().UseRD3) {
        this.set_hasConfirm(true);
        RD3Event rd3ev = RD3AddEvent("msgbox", this.AlertMessage().stringValue());
        rd3ev.CanSendInFulltree = true;
        rd3ev.SetAttribute("type", "" + Glb.ALERT_INPUTBOX);
        if (VoiceCommandExecuted) rd3ev.SetAttribute("voice", "1");
        this.set_AlertMessage(new IDVariant());
    }
    return new IDVariant();
  }
   /// <summary>
   /// Compares IDVer with the library version string set just below. The result is logged to DTTObj
   /// as a message or an error and printed to the console; with flCmd it is also shown as the alert
   /// message.
   /// </summary>
   public virtual IDVariant DumpVersions (Boolean flCmd)  {IDVariant Msg;String IJVer;Boolean OK;String VersionMsg;
    IJVer = "21.5.8300";
    OK = IDVer.Equals(IJVer);
    VersionMsg = (OK ? "OK - " : "WARNING - ") + "ID Version: " + IDVer + ", IJLIB Version: " + IJVer;
    DTTObj.AddMsg(OK ? Glb.DTT_MSG : Glb.DTT_ERROR, "", Glb.DTT_MODULE_DUMPVERSIONS, "MainFrm.DumpVersions", VersionMsg);
    System.Console.Out.WriteLine(VersionMsg);
    System.Console.Out.Flush();
    Msg = new IDVariant(VersionMsg);
    if (flCmd) this.set_AlertMessage(Msg);
    return Msg;
  }
   /// <summary>
   /// Does nothing under UseRD3 or when either size is 0.
   /// </summary>
   public virtual void ResizeClient (int NewWidth, int NewHeight, Boolean flDocked)  {int oldW,oldH;
    if (ParamsObj().UseRD3) return;
    if (NewWidth == 0) return;
    if (NewHeight == 0) return;
    // For a true popup, the screen size is set to the new values only while the active form
    // resizes, then restored, so the main screen size is unchanged.
    if (ParamsObj().TruePopup && ActiveForm() != null && ActiveForm().OpenAs != Glb.FRM_MAIN) {
      oldW=ScreenW();
      oldH=ScreenH();
      this.set_ScreenW(NewWidth);
      this.set_ScreenH(NewHeight);
      this.ActiveForm().Resize(NewWidth, NewHeight);
      this.set_ScreenW(oldW);
      this.set_ScreenH(oldH);
      if (!ParamsObj().UseRD3) {
      this.set_ScreenHeight(this.ScreenH());
      this.set_ScreenWidth(this.ScreenW()); }
      return; }
    IEnumerator FormEnum = StackForm.GetEnumerator();
    Object Obj;
    WebForm frm;
    while (FormEnum.MoveNext())
    {
      Obj = FormEnum.Current;
      frm = (WebForm)Obj;
      frm.Resize(NewWidth, NewHeight);
    }
    oldW = NewWidth;
    oldH = NewHeight;
    // A docked form is resized along one axis only. Left and right docks get height 0, and any
    // other dock gets width 0; for example, 1024x768 with a left dock calls Resize(1024, 0).
    if (this.DockedForm() != null) {
      if (flDocked) {
	if (this.DockedForm().DockType == Glb.DOCKE_LEFT || this.DockedForm().DockType == Glb.DOCKE_RIGHT) {
	  NewHeight = 0; }
	else { NewWidth = 0; }
	this.DockedForm().Resize(NewWidth, NewHeight); } }
    this.set_ScreenW(oldW);
    this.set_ScreenH(oldH);
    if (!ParamsObj().UseRD3) {
    this.set_ScreenHeight(this.ScreenH());
    this.set_ScreenWidth(this.ScreenW()); }
  }
   /// <summary>
   /// The shorter PrintReport overloads default the missing strings to "" and NewWindow to true.
   /// </summary>
   public virtual IDVariant PrintReport (string RepFile)  {
    return PrintReport(RepFile, "");
  }
   public virtual IDVariant PrintReport (string RepFile, string WhereClause)  {
    return PrintReport(RepFile, WhereClause, "");
  }
   public virtual IDVariant PrintReport (string RepFile, string WhereClause, string UserID)  {
    return PrintReport(RepFile, WhereClause, UserID, "");
  }
   public virtual IDVariant PrintReport (string RepFile, string WhereClause, string UserID, string Password)  {
    return PrintReport(RepFile, WhereClause, UserID, Password, "");
  }
   public virtual IDVariant PrintReport (string RepFile, string WhereClause, string UserID, string Password, string Formulas)  {
    return PrintReport(RepFile, WhereClause, UserID, Password, Formulas, true);
  }
   /// <summary>
   /// Only file names ending in ".XML" (any case) are printed; any other name returns an empty
   /// IDVariant. A temporary form, book and report object are built, the XML is loaded, and the
   /// book is printed. The output file is then set as a redirect.
   /// </summary>
   public virtual IDVariant PrintReport (string RepFile, string WhereClause, string UserID, string Password, string Formulas, Boolean NewWindow)  {int Result;
    if (RepFile.ToUpper().EndsWith(".XML")) {
      WebForm Frm = new WebForm();
      Frm.MainFrm = this;
      OBook Book = new OBook(Frm);
      com.obrivia.idre.CIDREObj IDREObj = new com.obrivia.idre.CIDREObj(Book);
      Book.BookObj = IDREObj;
      IDREObj.InitHTML();
      Result = XMLui.LoadFromXML(IDREObj, this, RepFile, true);
      if (Result == Glb.OK) {
        // The where clause is applied with index -1, and only when it is non-empty.
        if (!WhereClause.Equals("")) IDREObj.SetReportWhereClause(-1, WhereClause); // compatibilità
        IDREObj.set_PrintDestination(Glb.CI_DIRECTPRINTER);
        IDREObj.PrintBook(1, -1);
        this.set_RedirectTo(new IDVariant(IDREObj.GetWebFileName()));
        this.set_RedirectNewWindow(NewWindow);
        return new IDVariant(IDREObj.OutputFileName()); }
      // A failed load returns the load result tagged as ERR_CONTROLLED_ERROR.
      return new IDVariant(Result, Glb.ERR_CONTROLLED_ERROR); }
    return new IDVariant();
  }

   public virtual void ShowMultipleForm (WebForm f, int OpenAs)  {
    ShowMultipleForm(f, OpenAs, null);
  }
   public virtual void ShowMultipleForm (WebForm f, int OpenAs, object parentObj)  {WebForm ParentForm=null;int NewOwner=0;
    if (f.IMDB == null) f.SetMainFrm(f.MainFrm, this.IMDB);
    // POPUP falls back to MAIN when RDLevel is below 3.
    if (OpenAs == Glb.FRM_POPUP && this.RDLevel() < 3) OpenAs = Glb.FRM_MAIN;
    // The owner is the parent form's index. The parent is the active form for non-main openings,
    // or parentObj when it is a WebForm; a docked parent is dropped for MAIN opens except on a
    // smartphone. A non-main form with no parent gets owner 32767.
    if (OpenAs != Glb.FRM_MAIN || IsMobile()) {
      ParentForm = (OpenAs!=Glb.FRM_MAIN ? ActiveForm() : null);
      if (parentObj != null && parentObj is WebForm) { ParentForm = (WebForm)parentObj; }
      if (ParentForm != null && ParentForm.Docked && OpenAs == Glb.FRM_MAIN && !IsSmartPhone()) { ParentForm = null; }
      if (ParentForm != null) { NewOwner = ParentForm.FormIdx; } else { if (OpenAs!=Glb.FRM_MAIN) { NewOwner=32767; } } }
    if (OpenAs != Glb.FRM_MAIN) {
        // Setting the OpenAs for open form event
        foreach (RD3Event ev in RD3Events) {
            if (ev.Name.Equals("open") && ev.Ident.Equals(f.GetRD3Ident())) {
                ev.SetAttribute("openas", OpenAs.ToString());
            }
        }
    }
    f.OpenAs = OpenAs;
    f.Owner = NewOwner;
    f.Visible = true;
    // The back-button text is the parent's caption only when both forms open as MAIN and neither
    // is docked.
    if (ParentForm != null && ParentForm.OpenAs == Glb.FRM_MAIN && OpenAs == Glb.FRM_MAIN && !f.Docked && !ParentForm.Docked) {
      f.set_BackButTxt(ParentForm.Caption().stringValue()); }
    if (OpenAs == Glb.FRM_MAIN && f.Docked && UseZones() && this.ScreenZone(f.DockType) != null) {
        this.ScreenZone(f.DockType).set_SelectedForm(f.FormIdx);
    }
    BringToFront(f.FormIdx);
    // With TruePopup and UseRD on, a non-main form on IEVer at least 600 requests a popup. If a
    // popup close is already pending, the opening is marked as delayed.
    if (ParamsObj().TruePopup && UseRD) {
        if (OpenAs != Glb.FRM_MAIN && IEVer >= 600) { this.RDOpenPopup = true; }
        if (this.RDClosePopup) { this.RDDelayPopup = true; } } }
}

}
