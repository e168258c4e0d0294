/*
 * Holds three serializable kinds of session UI state: status-bar indicators, form messages and
 * roles. AIndicator and AMessage each write their own HTML and also produce RD3 XML. Their setters
 * mark changed properties in a bit array, and RD3RenderDifferences then writes either a full
 * element or a "chg" node holding only the marked properties, and clears the marks. ARole holds a
 * list of RoleItems. Apply matches each item to a command, panel, tree or book on a form, finds
 * the object's index from its GUID once and keeps it, then applies the item's flags. On
 * AIndicator, call set_AllowPWA before InitStatus, because turning PWA on replaces the state
 * arrays.
 */
namespace com.obrivia.ids {
	using System;
	using com.obrivia.doc;
	using System.Collections;
	using System.Security.Cryptography;
	using System.Web;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Status-bar indicator whose enabled, visible, text and image state can be kept per form (PWA
	/// on) or in one shared slot 0 (PWA off).
	/// </summary>
	[ Serializable() ]
	public sealed class AIndicator
	{
		// indicator styles
		private const int STYLE_TIME = 6;
		private const int STYLE_DATE = 7;

		public string	iGuid;		// Identificativo RTC
		public int		IdxForm;	// -1 common, 0 form corrente, > 0 form specificata
		public int		Index;		// position of the indicator
		public int		Width;		// width in pixel or 0 for unspecified or 1 for no-scroll
		public int		Alignment;	// none:0, left:1, center:2, right:3
		public string	ToolTip;
		public int		Style;		// link (default):1, text:2, time:6 or date:7
		public string	Code;		// special code (for button)

		/// <summary>
		/// When false, every per-form getter and setter maps the form index to slot 0, so the
		/// one-element default arrays are enough.
		/// </summary>
		internal bool iAllowPWA;    // to be set by the session !
		private bool RD3Changed;
		internal bool RD3NewObj;
		public bool bEnabled(int i) { return iEnabled[iAllowPWA ? i : 0]; }
		public void set_bEnabled(int i, bool b) { iEnabled[(iAllowPWA ? i : 0)]=b; RD3Change(RD3Glb.IND_ENABLED); }
		/// <summary>
		/// With PWA off, an indicator tied to one form (IdxForm &gt; 0) is hidden on every other
		/// form index. For example, IdxForm=2 gives false for i=3, while i=2 reads slot 0. An
		/// IdxForm of 0 or -1 reads slot 0 for every i.
		/// </summary>
		public bool bVisible(int i) { if (iAllowPWA) return iVisible[i]; return (IdxForm>0&&IdxForm!=i)?false:iVisible[0]; }
		public void set_bVisible(int i, bool b) { iVisible[(iAllowPWA ? i : 0)]=b; RD3Change(RD3Glb.IND_VISIBLE); }
		public string bText(int i) { return iText[(iAllowPWA ? i : 0)]; }
		public void set_bText(int i, string b) { iText[(iAllowPWA ? i : 0)]=b; RD3Change(RD3Glb.IND_TEXT); }
		public string bImage(int i) { return iImage[(iAllowPWA ? i : 0)]; }
		public void set_bImage(int i, string b) { iImage[(iAllowPWA ? i : 0)]=b; RD3Change(RD3Glb.IND_IMAGE); }
		/// <summary>
		/// Turning PWA on allocates MAX_FORMS+1 slots, so form indexes 0..MAX_FORMS are valid. The
		/// new arrays start at false or null, so earlier state is lost and InitStatus must run
		/// afterwards. Turning PWA off keeps the arrays but uses only slot 0.
		/// </summary>
		public void set_AllowPWA(WebEntryPoint w, bool b) 
		{
			iAllowPWA = b;
			if (b)
			{
				iEnabled=new bool[w.ParamsObj().MAX_FORMS+1];
				iVisible=new bool[w.ParamsObj().MAX_FORMS+1];
				iText=new string[w.ParamsObj().MAX_FORMS+1];
				iImage=new string[w.ParamsObj().MAX_FORMS+1];
			}
		}									// dipende dalla sessione

		/// <summary>
		/// Parallel arrays indexed by form. Their length is 1 until set_AllowPWA(w, true) enlarges
		/// them.
		/// </summary>
		internal bool[] iEnabled=new bool[1];		// "disabled"... [max_form]
		internal bool[] iVisible=new bool[1];		// hidden... [max_form]
		internal string[] iText=new string[1];		// defaulttext... [max_form]
		internal string[] iImage=new string[1];		// defaultimage... [max_form]

		/// <summary>
		/// IdxForm 0 or -1 writes every slot. Any other value writes only its own slot, or slot 0
		/// when PWA is off.
		/// </summary>
		public void InitStatus(bool bEnabled, bool bVisible, string bImage) {
			// Text is reset to "" in every slot written, so bText is not null for an initialized
			// slot.
			if(IdxForm<=0) {
				for(int i=0; i<iEnabled.Length; i++) {
					iEnabled[i]=bEnabled;
					iVisible[i]=bVisible;
					iImage[i]=bImage;
					iText[i]="";
				}
			} else
			if(iAllowPWA) {
				iVisible[IdxForm]=bVisible;
				iEnabled[IdxForm]=bEnabled;
				iImage[IdxForm]=bImage;
				iText[IdxForm]="";
			} else {
				iVisible[0]=bVisible;
				iEnabled[0]=bEnabled;
				iImage[0]=bImage;
				iText[0]="";
			}
		}

		/// <summary>
		/// Writes a single table cell for the form, or nothing at all when the indicator is hidden
		/// there.
		/// </summary>
		public void Render(int FormIdx, WebEntryPoint w) {
			if (bVisible(FormIdx)) {
				string ss = "";
				// Width 120 gives "width:120px". Width 1 gives "width:1px;white-space:nowrap".
				// Zero or a negative width writes no style attribute.
				if (Width>0) {
					ss = "width:"+Width+"px";
					if (Width==1) ss+=";white-space:nowrap";
				}
				w.WriteStr("<td class=SBInd title=\"" + Glb.HTMLEncode(ToolTip) + "\"");
				if (ss.Length>0) w.WriteStr(" style=\"" + ss + "\"");
				w.WriteStr(">");
				// The opening anchor here and the closing one below test the same bEnabled value,
				// so the tags stay paired. The link URL carries the indicator Code.
				if (bEnabled(FormIdx)) w.WriteStr("<a "+w.DTTObj.GetDTTID(iGuid, "")+"href=\"" + w.UrlForEnc(Glb.ITEM_SBIND,Code) + "\">");
				if (bImage(FormIdx).Length>0) {
					w.WriteStr("<img src=\"images/" + bImage(FormIdx) + "\" alt=\"\"> ");
				}
				// The time and date styles ignore the stored text. Every other style writes the
				// HTML-encoded text for the form.
				switch(Style) {
					case STYLE_TIME: w.WriteStr(DateTime.Now.ToString("HH:mm:ss")); break;
					case STYLE_DATE: w.WriteStr(DateTime.Now.ToString("dd-MM-yyyy")); break;
					default: w.WriteStr(Glb.HTMLEncode(bText(FormIdx), false, true)); break;
				}
				if (bEnabled(FormIdx)) w.WriteStr("</a>");
				w.WriteStr("</td>");
			}
		}
		
		// metodi di supporto RD3
		// restituisce il nome della classe per nuovo elemento o cambi event xml
		public string GetRD3Ident() { return GetRD3Name()+":"+Index; }
		private string GetRD3Name() { return "ind"; }
		// proprieta' delta rd3
		// restituisce il nome del modificatore sull'event xml
		// modifica il flag di cambiamento da trasmettere
		private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(RD3Glb.IND_MAXPROP);
		internal void RD3Change(int idx) { RD3Change(idx, true); }
		/// <summary>
		/// Passing false clears the property bit but still marks the object changed, so the next
		/// delta pass writes a "chg" node.
		/// </summary>
		internal void RD3Change(int idx, bool value) { RD3PropChg[idx] = value; RD3Changed=true;}
		// restituisce il nuovo nome del modificatore sul cambio
		// modifica il flag di cambiamento in ok (su quelli sollecitati o su quelli non default per nuovo elemento)
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)	{
			XMLNode t = null;
			if (fulltree ) 
				t = pnode.AddNewElement(GetRD3Name()); 
			if (t==null && RD3Changed)
				t = pnode.AddNewElement("chg"); 
			if (t!=null)
				t.SetAttribute("id",GetRD3Ident()); 
			bool r = RD3Changed;
			if (fulltree || RD3Changed) { 
				for (int i=0; i<RD3PropChg.Length; i++) 
					if (RD3PropChg[i] || fulltree) 
						SetRD3Property(i,t,fulltree); 
				RD3Changed=false;
				RD3PropChg.SetAll(false);
			}
			// The click setting goes out only in a full tree, and only when it differs from
			// Glb.CLICK_DFLT.
			if (fulltree && ClickEventDef != Glb.CLICK_DFLT)
				t.SetAttribute("clk",ClickEventDef.ToString());
			return r;
		}
		// dato un descrittore di proprieta' imposta la proprieta', se index<0 e nodef==true non serializza

		public int ClickEventDef=Glb.CLICK_DFLT; 

		/// <summary>
		/// With nodef true (a full tree), values equal to their default are skipped. With nodef
		/// false (a delta), the property is always written. The in-flight state properties are read
		/// from slot 0 only.
		/// </summary>
		public void SetRD3Property(int idx, XMLNode t, bool nodef) {
			switch(idx) {
				case RD3Glb.IND_IDXFORM:		// only on server creation
					if (IdxForm==0 && nodef) break;
					t.SetAttribute("frm",IdxForm.ToString());
					break;
				case RD3Glb.IND_WIDTH:		// not useful on the fly
					if (Width==0 && nodef) break;
					t.SetAttribute("wid",Width.ToString());
					break;
				case RD3Glb.IND_ALIGN:
					// Center (2) is the alignment treated as default for the XML.
					if (Alignment==2 && nodef) break;
					t.SetAttribute("ali",Alignment.ToString());
					break;
				case RD3Glb.IND_TOOLTIP:		
					if ((ToolTip==null || ToolTip=="") && nodef) break;
					t.SetAttribute("tip",ToolTip);
					break;
				case RD3Glb.IND_STYLE:		
					if (Style==Glb.STYLE_INVALID && nodef) break;
					t.SetAttribute("sty",Style.ToString());
					break;
				case RD3Glb.IND_ENABLED:		// in-flight
					if (bEnabled(0) && nodef) break;
					t.SetAttribute("ena",bEnabled(0) ? "1" : "0");
					break;
				case RD3Glb.IND_VISIBLE:		// in-flight
					if (bVisible(0) && nodef) break;
					t.SetAttribute("vis",bVisible(0) ? "1" : "0");
					break;
				case RD3Glb.IND_TEXT:			// in-flight
					if ((bText(0)==null || bText(0)=="") && nodef) break;
					t.SetAttribute("cap",bText(0));
					break;
				case RD3Glb.IND_IMAGE:		// in-flight
					if ((bImage(0)==null || bImage(0)=="") && nodef) break;
					t.SetAttribute("img",bImage(0));
					break;
			}
		} 
	}

	[ Serializable() ]
	internal sealed class AMessage
	{
		/// <summary>
		/// Type picks the default icon in Render. MSG_STOP is the type left out of full-tree XML.
		/// </summary>
		public const int MSG_INFO = 1;
		public const int MSG_WARN = 2;
		public const int MSG_STOP = 3;
		//
		public object			Source;						// frame richiedente del server
		public com.obrivia.doc.DOError SrcErr;
		public int				NumRow;            // riga per messaggi
		public string			Code="";					// stringa per mapping con help contestuale.
		public string			Text="";					// testo messaggio
		public string			Icon="";					// immagine per mostrare il messaggio
		public int				Type;							// tipo di messaggio INFO, WARN, ERROR
		public WebForm			Parent;						// il form che lo possiede
		/// <summary>
		/// A random value that makes the XML id "msg:&lt;RIndex&gt;". It must stay the same while
		/// the message is visible so later deltas reach the same client node.
		/// </summary>
		public int				RIndex= Glb.Random.Next();	// per il delta render  va mantenuto fino a che visibile
		public bool				AutoDelete=true;			// per il delta render  va mantenuto fino a che visibile
		public bool				Activable;					// se solo il messaggio io non lo faccio comparire
		/// <summary>
		/// Writes an optional icon and then a bold source label. When NumRow &gt; 0, it adds a row
		/// marker built by IDL.FormatMessage from a constant taken from RTCObj and the row number.
		/// The HTML-encoded text and a line break follow.
		/// </summary>
		internal void Render(WebEntryPoint w) 
		{
			string s = Icon;
			// An explicit Icon wins. Otherwise the Type chooses one, and an unknown Type leaves s
			// empty, so no image is written.
			if (Icon.Length==0) 
			{
				switch (Type) 
				{
					case MSG_INFO: s="minfo_sm.gif"; break;
					case MSG_WARN: s="mwarn_sm.gif";break;
					case MSG_STOP: s="mstop_sm.gif";break;
				}					
			}
			if (s.Length > 0) 
			{
				// HtmlConstraints 1 uses the CSS class in place of the align attribute.
				string style = (w.ParamsObj().HtmlConstraints==1 ? "class=abm" : "align=absmiddle");
				w.WriteStr("<img src=\"images/"+s+"\" "+style+" alt=\"\">&nbsp;");
			}
			w.WriteStr("<b>" + Glb.HTMLEncode(Source.ToString(),false,true));
			if (NumRow>0) 
			{
				w.WriteStr(" [");
				w.WriteStr(IDL.FormatMessage(new IDVariant(Parent.MainFrm.RTCObj.GetConst("156D9D40-97F9-461C-B8E5-347E75C471FB","Riga |1")),new IDVariant(NumRow)).stringValue());				
				w.WriteStr("]");
			}
			w.WriteStr(":</b> ");
			w.WriteStr(Glb.HTMLEncode(Text,false,true));
			w.WriteStr("<br>");
			// Marks the source error as shown once it has been written.
			if (SrcErr!=null) SrcErr.Shown=true;
		}
		
		// metodi di supporto RD3
		// restituisce il nome della classe per nuovo elemento o cambi event xml
		public string GetRD3Ident() { return GetRD3Name()+":"+RIndex; }
		private string GetRD3Name() { return "msg"; }
		// proprieta' delta rd3
		// restituisce il nome del modificatore sull'event xml
		// modifica il flag di cambiamento da trasmettere
		private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(RD3Glb.MSG_MAXPROPS);
		internal void RD3Change(int idx) { RD3Change(idx, true); }
		internal void RD3Change(int idx, bool value) { RD3PropChg[idx] = value; RD3Changed=true;}
		// restituisce il nuovo nome del modificatore sul cambio
		// modifica il flag di cambiamento in ok (su quelli sollecitati o su quelli non default per nuovo elemento)
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)	{
			XMLNode t = null;
			if (fulltree ) t = pnode.AddNewElement(GetRD3Name()); 
			if (t==null && RD3Changed) t = pnode.AddNewElement("chg"); 
			if (t!=null) t.SetAttribute("id",GetRD3Ident()); 
			bool r = RD3Changed;
			if (fulltree || RD3Changed) { 
				for (int i=0; i<RD3PropChg.Length; i++) 
					if (RD3PropChg[i] || fulltree) 
						SetRD3Property(i,t,fulltree); 
				RD3Changed=false;
				RD3PropChg.SetAll(false);
			}
			RD3Rendered=true;
			return r;
		}
		internal bool RD3Rendered;
		private bool RD3Changed;
		
		// dato un descrittore di proprieta' imposta la proprieta', se index<0 e nodef==true non serializza
		public void SetRD3Property(int idx, XMLNode t, bool nodef) {
			switch(idx) {
				case RD3Glb.MSG_CODE:				// in-flight
					if (Code.Length==0 && nodef) break;		
					t.SetAttribute("cod",Code);
					break;
				case RD3Glb.MSG_TEXT:				// in-flight
					if (Text.Equals("")) {
						t.SetAttribute("txt","");
						break;
					}
					string s="<b>";
					// For a field source, the label gets the frame caption when the frame is
					// tabbed or a sub-frame, and the page header when the field sits on a page.
					// For example, caption A, header B, source C and row 0 give "<b>A - B - C:</b>
					// text".
					if (Source is PField) {
						PField pf = (PField)Source;
						AFrame f = pf.Parent.Parent.Frames[pf.Parent.FrIndex];
						if (f.InTabbed || f.IsSubFrame) s+=f.Caption+" - ";
						if (pf.Page!=-1) s+=pf.Parent.Pages[pf.Page].Header+" - ";
					}
					if (Source is com.obrivia.doc.DOMDProp)
						s += ((com.obrivia.doc.DOMDProp)Source).UIName;
					else
						s += Source.ToString();
					if (NumRow>0) {
						s+=" [";
						s+=IDL.FormatMessage(new IDVariant(Parent.MainFrm.RTCObj.GetConst("156D9D40-97F9-461C-B8E5-347E75C471FB","Riga |1")),new IDVariant(NumRow)).stringValue();
						s+="]";
					}
					s+=":</b> ";
					s+=Text;
					t.SetAttribute("txt",s);
					break;
				case RD3Glb.MSG_ICON:				// in-flight
					if (Icon.Length==0 && nodef) break;		
					t.SetAttribute("img",Icon);
					break;
				case RD3Glb.MSG_TYPE:					// in-flight
					// MSG_STOP is the type treated as default, and AutoDelete true is the default
					// temporary setting below.
					if (Type==MSG_STOP && nodef) break;		
					t.SetAttribute("typ",Type.ToString());
					break;
				case RD3Glb.MSG_TEMPORARY:					// in-flight
					if (AutoDelete && nodef) break;		
					t.SetAttribute("tem",AutoDelete ? "1":"0");
					break;
			}
		} 
	}
	/// <summary>
	/// One role rule. A non-empty oGuid or fGuid means that link is still unresolved. Apply clears
	/// each one once it has been used and keeps the index it found in RObj or iForm.
	/// </summary>
	[ Serializable() ]
	internal sealed class RoleItems {
		internal string		oGuid="";		// RTCGuid dell'oggetto nel backup
		internal string		fGuid="";       // RTCGuid della form che lo contiene nel backup
		internal int		iForm;			// indice della form che lo contiene all'arrivo
		internal string		PObj;           // Nome dell'oggetto !!!indice della form che lo contiene all'arrivo
		internal int		RObj;           // indice
		internal int		Type;           // tipo di prop
		internal int		Flags;          // valore della prop
	}
	/// <summary>
	/// Named set of role rules. Apply is called per form and applies the rules whose form index
	/// matches.
	/// </summary>
	[ Serializable() ]
	public sealed class ARole {
		public ARole		Parent;
		public IDVariant	Code;
		public string		iGuid;
		/// <summary>
		/// Starts empty. SetItemCount creates items in slots 1..n and leaves slot 0 null.
		/// AddRTCItem appends one item at the end.
		/// </summary>
		internal RoleItems[] Items = new RoleItems[0];

		/// <summary>
		/// Any n &lt;= 0 leaves Items unchanged. A positive n replaces every existing item.
		/// </summary>
		public void SetItemCount(int n) {
			if (n>0) {
				Items=new RoleItems[n+1];
				for(int aa=1; aa<Items.Length; aa++) Items[aa]=new RoleItems();
			}
		}
		/// <summary>
		/// Fills an item by position without setting oGuid or fGuid. Those stay "", so Apply uses
		/// RObj directly with no GUID search.
		/// </summary>
		public void SetItem(int n, int f, string p, int r, int t, int fl) {
			Items[n].PObj=p;
			Items[n].iForm=f;
			Items[n].RObj=r;
			Items[n].Type=t;
			Items[n].Flags=fl;
		}
		/// <summary>
		/// For each item, Apply first binds it to this form by GUID if needed. It then checks the
		/// form index and resolves the object GUID to an index, caching the result. Next it logs
		/// the rule through DTTObj.AddParameter and applies the flags to the object. Lookup
		/// failures are collected and logged after the loop.
		/// </summary>
		public void Apply(int iForm, WebForm TheForm, WebEntryPoint MainFrm) {
			int a;
			int zz;
			ArrayList errStr = new ArrayList();
			string fName = (iForm==Glb.RTCFORM_MAINFRM ? "MainFrm" : TheForm.Caption().ToString());
			MainFrm.DTTObj.AddMsg(3,"",117,"ARole.Apply","Applying role "+Code+" to form "+fName);
			for(a=0; a<Items.Length; a++) {
				if (Items[a]!=null) {
					// Items added with a form GUID start at iForm -1, so they match no form until
					// this binding runs. Clearing fGuid means later calls match by index alone.
					if (iForm>0 && Items[a].fGuid.Length > 0 && TheForm.RTCGuid.Equals(Items[a].fGuid)) {
						Items[a].iForm = TheForm.FormIdx;
						Items[a].fGuid="";
					}
					// Form indexes above 65535 are reduced modulo 65536, e.g. 65539 becomes 3.
					if (iForm>65535) iForm%=65536;				// anche PA !
						if (Items[a].iForm==iForm) {
						switch (Items[a].Type) {
							case Glb.ROI_COMMAND :
								// Commands are searched from index 1. If no match is found, RObj
								// stays -1 and oGuid is cleared anyway, so later Apply calls skip
								// the item at the continue with no further error.
								if (Items[a].oGuid.Length > 0) {
									Items[a].RObj = -1;
									for(zz=1; zz<MainFrm.CmdObj.CmdLin.Length; zz++) {
										if (Items[a].oGuid.Equals(MainFrm.CmdObj.CmdLin[zz].iGuid)) {
											Items[a].RObj = zz;
											break;
										}
									}
									if (Items[a].RObj == -1)
										errStr.Add("Command "+Items[a].oGuid+" not found");
									Items[a].oGuid="";
								}
								if (Items[a].RObj == -1) continue;	// se capita... solita cretinata con le form non definite
								MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Command "+MainFrm.CmdObj.CmdLin[Items[a].RObj].Caption,DecodeFlags(Items[a].Flags,false));
								// Flag bits 1 and 2 are passed to the command as two separate
								// booleans.
								MainFrm.CmdObj.CommandApplyRole(Items[a].RObj, (Items[a].Flags & 1)!=0, (Items[a].Flags & 2)!=0);
								break;
							case Glb.ROI_CMDSET : 
								if (Items[a].oGuid.Length > 0) {
									Items[a].RObj = -1;
									for(zz=1; zz<MainFrm.CmdObj.CmdSets.Length; zz++) {
										if (Items[a].oGuid.Equals(MainFrm.CmdObj.CmdSets[zz].iGuid)) {
											Items[a].RObj = zz;
											break;
										}
									}
									if (Items[a].RObj == -1)
										errStr.Add("Command Set "+Items[a].oGuid+" not found");
									Items[a].oGuid="";
								}
								if (Items[a].RObj == -1) continue;	// se capita... solita cretinata con le form non definite
								MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Command set "+MainFrm.CmdObj.CmdSets[Items[a].RObj].Caption,DecodeFlags(Items[a].Flags,false));
								MainFrm.CmdObj.CmdSetApplyRole(Items[a].RObj, (Items[a].Flags & 1)!=0, (Items[a].Flags & 2)!=0);
								break;
							case Glb.ROI_PPAGE : 
								IDPanel pn = (IDPanel)SearchObject(Items[a].PObj, TheForm);
								if (pn != null)	{
									if (Items[a].oGuid.Length > 0) {
										Items[a].RObj = -1;
										// Panel pages, groups and fields are searched from index
										// 0, while commands, command sets and tree items start at
										// 1.
										for(zz=0; zz<pn.UPages(); zz++) {
											if (Items[a].oGuid.Equals(pn.GetRTCGuid(Glb.OBJ_PAGE,zz))) {
												Items[a].RObj = zz;
												break;
											}
										}
										if (Items[a].RObj == -1)
											errStr.Add("Panel Page "+Items[a].oGuid+" not found");
										Items[a].oGuid="";
									}
									if (Items[a].RObj == -1) continue;	// se capita... solita cretinata con le form non definite
									MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Panel page "+pn.bPages(Items[a].RObj).Header,DecodeFlags(Items[a].Flags,false));
									pn.SetRoleFlags(Glb.OBJ_PAGE, Items[a].RObj, Items[a].Flags, Glb.RTCROLE_PROPERTIES_ENABLED | Glb.RTCROLE_PROPERTIES_VISIBLE); 
								} else errStr.Add("Panel "+Items[a].PObj+" not found in the form "+fName);
								break;
							case Glb.ROI_PGROUP : 
								pn = (IDPanel)SearchObject(Items[a].PObj, TheForm);
								if (pn != null)	{
									if (Items[a].oGuid.Length > 0) {
										Items[a].RObj = -1;
										for(zz=0; zz<pn.UGroups(); zz++) {
											if (Items[a].oGuid.Equals(pn.GetRTCGuid(Glb.OBJ_GROUP, zz))) {
												Items[a].RObj = zz;
												break;
											}
										}
										if (Items[a].RObj == -1)
											errStr.Add("Panel Group "+Items[a].oGuid+" not found");
										Items[a].oGuid="";
									}
									if (Items[a].RObj == -1) continue;	// se capita... solita cretinata con le form non definite
									MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Panel group "+pn.bGroups(Items[a].RObj).Header,DecodeFlags(Items[a].Flags,false));
									pn.SetRoleFlags(Glb.OBJ_GROUP, Items[a].RObj, Items[a].Flags, Glb.RTCROLE_PROPERTIES_ENABLED | Glb.RTCROLE_PROPERTIES_VISIBLE); 
								} else errStr.Add("Panel "+Items[a].PObj+" not found in the form "+fName);
								break;
							case Glb.ROI_PFIELD :
								pn = (IDPanel)SearchObject(Items[a].PObj, TheForm);
								if (pn != null)	{
									if (Items[a].oGuid.Length > 0) {
										Items[a].RObj = -1;
										for(zz=0; zz<pn.UFields(); zz++) {
											if (Items[a].oGuid.Equals(pn.GetRTCGuid(Glb.OBJ_FIELD,zz))) {
												Items[a].RObj = zz;
												break;
											}
										}
										if (Items[a].RObj == -1)
											errStr.Add("Panel Field "+Items[a].oGuid+" not found");
										Items[a].oGuid="";
									}
									if (Items[a].RObj == -1) continue;	// se capita... solita cretinata con le form non definite
									MainFrm.DTTObj.AddParameter("",Items[a].fGuid,
										"Panel field "+pn.bFields(Items[a].RObj).GetDTTCaption(),
										DecodeFlags(Items[a].Flags,false));
									pn.SetRoleFlags(Glb.OBJ_FIELD, Items[a].RObj, Items[a].Flags, Glb.RTCROLE_PROPERTIES_ENABLED | Glb.RTCROLE_PROPERTIES_VISIBLE);
								} else errStr.Add("Panel "+Items[a].PObj+" not found in the form "+fName);
								break;
							case Glb.ROI_PANEL : 
								pn = (IDPanel)SearchObject(Items[a].PObj, TheForm);
								if (pn != null) {
									MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Panel "+pn.GetDTTCaption(),DecodeFlags(Items[a].Flags,true));
									// The whole panel uses object type -1, and its mask adds the
									// four data-access permissions to visibility. DecodeFlags runs
									// in panel mode to match.
									pn.SetRoleFlags(-1, 0, Items[a].Flags, Glb.RTCROLE_PROPERTIES_VISIBLE | Glb.RTCROLE_PANEL_PROPERTIES_CAN_SELECT | Glb.RTCROLE_PANEL_PROPERTIES_CAN_UPDATE | Glb.RTCROLE_PANEL_PROPERTIES_CAN_DELETE | Glb.RTCROLE_PANEL_PROPERTIES_CAN_INSERT); 
								} else errStr.Add("Panel "+Items[a].PObj+" not found in the form "+fName);
								break;
							case Glb.ROI_TREEITEM : 
								ATree tt = (ATree)SearchObject(Items[a].PObj, TheForm);
								if (tt != null) {
									if (Items[a].oGuid.Length > 0) {
										Items[a].RObj = -1;
										// Tree items are searched from index 1 through the end of
										// ItemList.
										for(zz=1; zz<tt.ItemList.Length; zz++) {
											if (Items[a].oGuid.Equals(tt.GetItem(zz).iGuid)) {
												Items[a].RObj = zz;
												break;
											}
										}
										if (Items[a].RObj == -1)
											errStr.Add("Tree Item "+Items[a].oGuid+" not found");
										Items[a].oGuid="";
									}
									if (Items[a].RObj == -1) continue;	// se capita... solita cretinata con le form non definite
									MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Tree item "+tt.GetItem(Items[a].RObj).Name,DecodeFlags(Items[a].Flags,false));
									tt.SetRoleFlags(Items[a].RObj, Items[a].Flags, Glb.RTCROLE_PROPERTIES_VISIBLE | Glb.RTCROLE_PROPERTIES_ENABLED); 
								}  else errStr.Add("Tree "+Items[a].PObj+" not found in the form "+fName);
								break;
							case Glb.ROI_QRYWL : 
								// Stores the item's form index under PObj, which AddRTCItem set to
								// the object GUID. This only happens when Apply runs for
								// RTCFORM_MAINFRM.
								MainFrm.QwlRoles[Items[a].PObj] = Items[a].iForm;
								break;
							case Glb.ROI_REPORT:
							case Glb.ROI_SECTION:
							case Glb.ROI_RPTBOX:
							case Glb.ROI_RPTSPAN: 
								// Book objects are numbered from 1 to GetNumObjects inclusive. An
								// item that cannot be resolved is skipped by the RObj check, not
								// by continue.
								com.obrivia.idre.CIDREObj bk = TheForm.SearchBook(Items[a].PObj);
								if (bk != null) {
									if (Items[a].oGuid.Length > 0) {
										Items[a].RObj = -1;
										for(zz=1; zz<=bk.GetNumObjects(); zz++) {
											if (bk.GetRTCGuid(zz).Equals(Items[a].oGuid)) {
												Items[a].RObj = zz;
												break;
											}
										}
										if (Items[a].RObj == -1)
											errStr.Add("Object "+Items[a].oGuid+" not found in book "+bk.GetName());
										Items[a].oGuid="";
									}
									if (Items[a].RObj != -1) {
										switch (Items[a].Type) {
											case Glb.ROI_REPORT: 
												MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Book report "+bk.GetName()+"."+Items[a].RObj,DecodeFlags(Items[a].Flags,false));
												break;
											case Glb.ROI_SECTION: 
												MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Book section "+bk.GetName()+"."+Items[a].RObj,DecodeFlags(Items[a].Flags,false));
												break;
											case Glb.ROI_RPTBOX: 
												MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Book box "+bk.GetName()+"."+Items[a].RObj,DecodeFlags(Items[a].Flags,false));
												break;
											case Glb.ROI_RPTSPAN: 
												MainFrm.DTTObj.AddParameter("",Items[a].fGuid,"Book span "+bk.GetName()+"."+Items[a].RObj,DecodeFlags(Items[a].Flags,false));
												break;
										}
										bk.SetRoleFlags(Items[a].RObj, Items[a].Flags, Glb.RTCROLE_PROPERTIES_ENABLED | Glb.RTCROLE_PROPERTIES_VISIBLE); 
									}
								}  else errStr.Add("Book "+Items[a].PObj+" not found in the form "+fName);
								break;
						}
					}
				}
			}
			// Each collected error is logged as its own message once every item has been
			// processed.
			if (errStr.Count > 0) {
				IEnumerator myEnumerator = errStr.GetEnumerator();
				while ( myEnumerator.MoveNext() ) {
					MainFrm.DTTObj.AddMsg(1,"",118,"ARole.Apply","Role "+Code+": "+((string)myEnumerator.Current));
				}
			}
		}
		/// <summary>
		/// Searches the form's frames from index 1, skipping frames with no content, and returns
		/// the first match or null.
		/// </summary>
		public WebFrame SearchObject(string ObjCode, WebForm TheForm) {
			WebFrame v;
			AFrame Aframe;
			for(int i=1; i<TheForm.Frames.Length; i++) {
				Aframe = TheForm.Frames[i];
				if (Aframe.Content!=null && (v = Aframe.Content.SearchObject(ObjCode))!=null) 
					return v;
			}
			return null;
		}
		/// <summary>
		/// Appends one item by copying the array into one that is a slot longer. A form GUID sets
		/// iForm to -1 until Apply binds it, and an empty form GUID leaves iForm at 0. Query-list
		/// items are bound to the main form and keyed by their object GUID.
		/// </summary>
		public void AddRTCItem(string oGuid, string fGuid, string PObj, int t, int fl) {
			RoleItems[] n = new RoleItems[Items.Length+1];
			for (int i=0; i<Items.Length; i++)
				n[i]=Items[i];
			Items=n;
			RoleItems r=new RoleItems();
			Items[Items.Length-1]=r;
			r.fGuid=fGuid;
			r.oGuid=oGuid;
			r.Type=t;									// Tipo di oggetto ritagliato fuori
			r.Flags=fl; 
			r.PObj=PObj; 
			if (r.fGuid.Length > 0)
				r.iForm = -1;							// se ho il RTC guid allora si perdera' in backup.ApplyRole
			if (r.Type == Glb.ROI_QRYWL) {
				r.iForm = Glb.RTCFORM_MAINFRM;
				r.PObj = r.oGuid;
			}
		}
		/// <summary>
		/// Builds the log text for a flag set. In non-panel mode, a value with only the enabled bit
		/// gives "Enabled Hidden". In panel mode, the select and visible bits give "CanSelect
		/// Visible".
		/// </summary>
		private IDVariant DecodeFlags(long fl, bool flIsPanel) {
			string r="";
			if (!flIsPanel) {
				if ((fl & Glb.RTCROLE_PROPERTIES_ENABLED) > 0) r="Enabled "; else r="Disabled ";
				if ((fl & Glb.RTCROLE_PROPERTIES_VISIBLE) > 0) r+="Visible";
				else r+="Hidden";
			} else {
				if ((fl & Glb.RTCROLE_PANEL_PROPERTIES_CAN_SELECT) > 0) r+="CanSelect ";
				if ((fl & Glb.RTCROLE_PANEL_PROPERTIES_CAN_UPDATE) > 0) r+="CanUpdate ";
				if ((fl & Glb.RTCROLE_PANEL_PROPERTIES_CAN_DELETE) > 0) r+="CanDelete ";
				if ((fl & Glb.RTCROLE_PANEL_PROPERTIES_CAN_INSERT) > 0) r+="CanInsert ";
				if ((fl & Glb.RTCROLE_PROPERTIES_VISIBLE) > 0) r += "Visible"; else r += "Hidden";
			}
			return new IDVariant(r);
		}
	}
}
