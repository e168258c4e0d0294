/*
 * Builds the HTML caption bar of a grid panel. Buttons, the caption text and an optional tip icon
 * are gathered into eleven per-zone string builders, and the zones are then written out in order,
 * each between its prefix and suffix. Each standard command is gated by IsCommandEnabled, the
 * panel status iStatus, bits of Flags and the document's modified state. The parent form's
 * OnRenderToolbar then sees that gate before the button is emitted. Custom commands come from
 * WebFrame.CustomCommands and skip that hook.
 */
namespace com.obrivia.ids
{
using System;
using System.Text;
using com.obrivia.doc;

/**Definisce un pannello di dati di tipo griglia.
@ingroup web
@nosubgrouping
*/
public sealed partial class IDPanel:WebFrame
{
	/// <summary>
	/// Writes the caption straight to w. When HasCaptionToolbar is 1, the zone at CommandZones[35]
	/// is emitted even when empty, so that the command toolbar can be rendered inside it.
	/// </summary>
	public void RenderCaption2( WebEntryPoint w,  WebForm Parent, bool InTabbed, int HasCaptionToolbar, String Caption)
	{
		// Eleven builders are indexed by zone number, but only indices 1 to 10 are written out by
		// the final loop.
		StringBuilder[] Captions=new StringBuilder[11];
		// The icon suffix is chosen once per render, and it is later compared again to pick the
		// "-small" CSS class variant.
		String bextra=Parent.Frames[FrIndex].UseSmallIcon(w) ? "_sm.gif" : ".gif";
		// With HtmlConstraints equal to 1 the class "abm" replaces the align attribute. For
		// example, small icons give class="abm toolbar-button-small".
		String InAbm=w.ParamsObj().HtmlConstraints==1 ? "class=\"abm toolbar-button"+(bextra=="_sm.gif" ? "-small" : "")+"\"" : "align=absmiddle class=\"toolbar-button"+(bextra=="_sm.gif" ? "-small" : "")+"\"";

		int i;
		for(i=0; i<11; ++i)
			Captions[i]=new StringBuilder();

		// The collapse toggle is not offered inside tabbed containers. The input name carries the
		// action and the frame index, so expanding frame 3 posts exp3.
		if(!InTabbed && Collapsable)
		{
			if(Collapsed)
				WebFrame.AppendToZone(Captions, WebFrame.CommandZones[32], "<input "+w.DTTObj.GetDTTID(iGuid, "exp")+"type=image "+InAbm+" name=exp"+FrIndex+" title=\""+w.RTCObj.GetConst("07F7A1CE-D5F3-415C-B18B-221D2A53B11B", "Mostra il riquadro", true)+"\" src=\"images/expand"+bextra+"\"> ");
			else
				WebFrame.AppendToZone(Captions, WebFrame.CommandZones[32], "<input "+w.DTTObj.GetDTTID(iGuid, "col")+"type=image "+InAbm+" name=col"+FrIndex+" title=\""+w.RTCObj.GetConst("F947D8CD-BBBB-408A-8BCD-F8FE88172649", "Nascondi il riquadro", true)+"\" src=\"images/collapse"+bextra+"\"> ");
		}
		// The lock button shows the current state and acts as a toggle. A locked panel shows the
		// lock image with name unl, and an unlocked one shows unlk with name lck. Both use the
		// same "lock" test id.
		if(Lockable)
			if(Locked())
				WebFrame.AppendToZone(Captions, WebFrame.CommandZones[33], "<input "+w.DTTObj.GetDTTID(iGuid, "lock")+"type=image "+InAbm+" name=unl"+FrIndex+" title=\""+MainFrm.RTCObj.GetConst("CC63539D-2E1F-46CB-AEF9-F1DD14EEFDBA", "Permetti di modificare i dati", true)+"\" src=\"images/lock"+bextra+"\">");
			else
				WebFrame.AppendToZone(Captions, WebFrame.CommandZones[33], "<input "+w.DTTObj.GetDTTID(iGuid, "lock")+"type=image "+InAbm+" name=lck"+FrIndex+" title=\""+MainFrm.RTCObj.GetConst("47E3DDC3-8074-42FD-9388-5227AF374A5D", "Blocca i dati", true)+"\" src=\"images/unlk"+bextra+"\">");

		// The caption text is added in every case, even when the panel is collapsed.
		WebFrame.AppendToZone(Captions, WebFrame.CommandZones[34], GetCaption(Caption,w));

		// The tip icon appears only in status 2 with a non-empty tip and a visible status bar. The
		// tip text is encoded with JSEncode2 because it is embedded in an inline script call.
		if(Status()==2 && QBETip.Length>0 && ShowStatusbar)
			WebFrame.AppendToZone(Captions, WebFrame.CommandZones[36], "&nbsp;<img id=QBET"+FrIndex+" "+"src=\"images/qbef.gif\" "+InAbm+" onmouseover=\"ShowTip("+FrIndex+","+Glb.JSEncode2(QBETip)+");\" onmouseout=\"HideTip("+FrIndex+")\" alt=\"\" style=\"background-image:none;\">");

		// All command buttons below are skipped when the panel is collapsed or its toolbar is
		// hidden.
		if(HasCaptionCommands() && !Collapsed && ShowToolbar)
		{
			IDDocument Document=null;
			DOMDObj MasterDO=null;
			bool Modified=false;
			bool SaveMasterDoc=true;

			// These values are computed only for document-object queries. Modified comes from the
			// collection when one exists, otherwise from the document. SaveMasterDoc is only
			// checked for a modified document and otherwise stays true.
			if(Queries[0]!=null && Queries[0].IsDO)
			{
				Document=GetDocument();

				if(Document!=null)
					MasterDO=Document.GetMD();
				if(Queries[0].IDColl!=null)
					Modified=Queries[0].IDColl.IsModified();
				else
				{
					if(Document!=null)
						Modified=Document.IsModified();
					if(Modified)
						SaveMasterDoc=CanSaveMasterDoc();
				}
			}

			// Navigation-type commands need status 2. When the query is a master document object
			// with unsaved changes, they also need AllowMasterPanelNav.
			bool NavOp=iStatus==2 && (AllowMasterPanelNav || !Queries[0].IsMasterDO || !Modified);
			// Paging appears only when there is more to page through. For example, 30 records with
			// NumRows 10 qualifies, and so does any current record number above 1.
			IDVariant CmdAllowed=new IDVariant(IsCommandEnabled(1073741824) && NavOp && (Queries[0].RecordCount() > NumRows || Queries[0].GetAttRecNumber() > 1));

			// CmdAllowed is read only after this call, so the value the parent leaves in it
			// decides whether the buttons are drawn.
			Parent.OnRenderToolbar(this, new IDVariant(1073741824L), CmdAllowed);
			if(CmdAllowed.isTrue())	//move
			{
				WebFrame.AppendToZone(Captions, GetCommandZones(1073741824), "<input "+w.DTTObj.GetDTTID(iGuid, "top")+"type=image "+InAbm+" name=top"+FrIndex+" title=\""+w.RTCObj.GetConst("E94579CB-4078-4A7d-803F-55E270FCACCD", "Vai all'inizio", true)+"\" src=\"images/top"+bextra+"\"> ");
				WebFrame.AppendToZone(Captions, GetCommandZones(1073741824), "<input "+w.DTTObj.GetDTTID(iGuid, "prev")+"type=image "+InAbm+" name=prev"+FrIndex+" title=\""+w.RTCObj.GetConst("6980AD68-ED7B-4072-AA7B-0D6E0601E0D3", "Pagina precedente", true)+"\" src=\"images/prev"+bextra+"\"> ");
				WebFrame.AppendToZone(Captions, GetCommandZones(1073741824), "<input "+w.DTTObj.GetDTTID(iGuid, "next")+"type=image "+InAbm+" name=next"+FrIndex+" title=\""+w.RTCObj.GetConst("1E96B37D-935E-490B-9D33-BB8644B53528", "Pagina successiva", true)+"\" src=\"images/next"+bextra+"\"> ");
				WebFrame.AppendToZone(Captions, GetCommandZones(1073741824), "<input "+w.DTTObj.GetDTTID(iGuid, "bottom")+"type=image "+InAbm+" name=bottom"+FrIndex+" title=\""+w.RTCObj.GetConst("45ED1144-48EE-4B32-852C-91FCCDF88930", "Vai alla fine", true)+"\" src=\"images/bottom"+bextra+"\">&nbsp;&nbsp;&nbsp;");
			}

			// Search needs Flags bit 16777216 and the same conditions as navigation.
			CmdAllowed=new IDVariant(IsCommandEnabled(2) && NavOp && (Flags & 16777216)>0);
			Parent.OnRenderToolbar(this, new IDVariant(2L), CmdAllowed);
			if(CmdAllowed.isTrue())	//save query
				WebFrame.AppendToZone(Captions, GetCommandZones(2), "<input "+w.DTTObj.GetDTTID(iGuid, "search")+"type=image "+InAbm+" name=search"+FrIndex+" title=\""+w.RTCObj.GetConst("27745E44-6434-4FD9-97FD-8A38D1B51D57", "Cerca i dati tramite i criteri di ricerca", true)+"\" src=\"images/search"+bextra+"\"> ");

			// Find is offered only in status 1, with the same Flags bit as search.
			CmdAllowed=new IDVariant(IsCommandEnabled(4) && iStatus==1 && (Flags & 16777216)>0);
			Parent.OnRenderToolbar(this, new IDVariant(4L), CmdAllowed);
			if(CmdAllowed.isTrue())	//fetch query
				WebFrame.AppendToZone(Captions, GetCommandZones(4), "<input "+w.DTTObj.GetDTTID(iGuid, "find")+"type=image "+InAbm+" name=find"+FrIndex+" title=\""+w.RTCObj.GetConst("B5D47A63-66DA-49F6-BF37-0D5762173EDE", "Trova i dati nel database", true)+"\" src=\"images/find"+bextra+"\"> ");

			// In status 1 the list toggle is hidden when bit 65536 is set. Otherwise PanelMode 0
			// needs bit 262144 and PanelMode 1 needs bit 524288.
			CmdAllowed=new IDVariant(IsCommandEnabled(1) && (iStatus!=1 || (Flags & 65536)==0) && (iStatus==1 || NavOp) && ((PanelMode==0 && (Flags & 262144)>0) || (PanelMode==1 && (Flags & 524288)>0)));
			Parent.OnRenderToolbar(this, new IDVariant(1L), CmdAllowed);
			// Under the "seattle" theme the icon follows the current layout: "list" when Layout()
			// is 1, otherwise "listf".
			if(CmdAllowed.isTrue())	//select
				if(MainFrm.ParamsObj().Theme.Equals("seattle"))
					WebFrame.AppendToZone(Captions, GetCommandZones(1), "<input "+w.DTTObj.GetDTTID(iGuid, "list")+"type=image "+InAbm+" name=list"+FrIndex+" title=\""+w.RTCObj.GetConst("2652029A-73A8-4CB0-BF89-3D0820FEF165", "Visualizza la lista o il dettaglio", true)+"\" src=\"images/"+(Layout()==1 ? "list" : "listf")+bextra+"\"> ");
				else
					WebFrame.AppendToZone(Captions, GetCommandZones(1), "<input "+w.DTTObj.GetDTTID(iGuid, "list")+"type=image "+InAbm+" name=list"+FrIndex+" title=\""+w.RTCObj.GetConst("2652029A-73A8-4CB0-BF89-3D0820FEF165", "Visualizza la lista o il dettaglio", true)+"\" src=\"images/list"+bextra+"\"> ");

			// Cancel is available in status 3 with bit 2097152 or 8388608, in status 1, or
			// whenever changes are pending.
			CmdAllowed=new IDVariant(IsCommandEnabled(32) && ((iStatus==3 && ((Flags & 2097152)>0 || (Flags & 8388608)>0)) || iStatus==1 || Modified));
			Parent.OnRenderToolbar(this, new IDVariant(32L), CmdAllowed);
			if(CmdAllowed.isTrue())	//cancel
				WebFrame.AppendToZone(Captions, GetCommandZones(32), "<input "+w.DTTObj.GetDTTID(iGuid, "cancel")+"type=image "+InAbm+" name=cancel"+FrIndex+" title=\""+w.RTCObj.GetConst("198FC43B-3EFC-4326-9E28-3077DD5C4107", "Annulla le modifiche", true)+"\" src=\"images/cancel"+bextra+"\"> ");

			// For document-object queries, refresh also needs a document template.
			CmdAllowed=new IDVariant(IsCommandEnabled(64) && (iStatus==3 || iStatus==2) && (!Queries[0].IsDO || Queries[0].DocTempl!=null));
			Parent.OnRenderToolbar(this, new IDVariant(64L), CmdAllowed);
			if(CmdAllowed.isTrue())	//refresh
				WebFrame.AppendToZone(Captions, GetCommandZones(64), "<input "+w.DTTObj.GetDTTID(iGuid, "refresh")+"type=image "+InAbm+" name=refresh"+FrIndex+" title=\""+w.RTCObj.GetConst("BF8E9457-11AB-4EAA-889E-9477F2380097", "Ricarica i dati dal database", true)+"\" src=\"images/refresh"+bextra+"\"> ");

			// Delete needs an unlocked panel in status 2 with Flags bit 4194304.
			CmdAllowed=new IDVariant(IsCommandEnabled(16) && !Locked() && iStatus==2 && (Flags & 4194304)>0);
			Parent.OnRenderToolbar(this, new IDVariant(16L), CmdAllowed);
			if(CmdAllowed.isTrue())	//delete
			{
				String s="<input "+w.DTTObj.GetDTTID(iGuid, "delete")+"type=image "+InAbm+" name=delete"+FrIndex+" title=\""+w.RTCObj.GetConst("3C3FA079-82BB-4F79-8352-A38E00BE0E4C", "Cancella la riga selezionata", true)+"\" src=\"images/delete"+bextra+"\"";

				// With RDStatus 0 the confirmation is an inline window.confirm, and a false answer
				// stops the click. Otherwise the message is placed in an isactive attribute
				// instead.
				if(ConfirmDelete)
					if(MainFrm.RDStatus==0)
						s+=" onclick=\"return window.confirm('"+w.RTCObj.GetConst("8B4A3A38-94D6-4FB0-AC8C-E954025FFE75", "Confermi la cancellazione?", true)+"');\"";
					else
						s+=" isactive=\""+w.RTCObj.GetConst("8B4A3A38-94D6-4FB0-AC8C-E954025FFE75", "Confermi la cancellazione?", true)+"\"";

				// The tag is closed only here, because an onclick or isactive attribute may have
				// been appended first.
				WebFrame.AppendToZone(Captions, GetCommandZones(16), s+">");
			}

			// Insert stays available on a locked panel when EnableInsertWhenLocked holds, or when
			// a document-object query has neither a document nor a collection yet.
			CmdAllowed=new IDVariant(IsCommandEnabled(8) && (!Locked() || (EnableInsertWhenLocked() || (Queries[0].IsDO && Queries[0].Document==null && Queries[0].IDColl==null))) && (iStatus==1 || NavOp) && (Flags & 8388608)>0);
			Parent.OnRenderToolbar(this, new IDVariant(8L), CmdAllowed);
			if(CmdAllowed.isTrue())	//insert
				WebFrame.AppendToZone(Captions, GetCommandZones(8), "<input "+w.DTTObj.GetDTTID(iGuid, "insert")+"type=image "+InAbm+" name=insert"+FrIndex+" title=\""+w.RTCObj.GetConst("894F3A97-E470-4524-AC63-6761FF30FEC8", "Vai ad una riga vuota per inserire un nuovo dato", true)+"\" src=\"images/new"+bextra+"\"> ");

			CmdAllowed=new IDVariant(IsCommandEnabled(256) && !Locked() && NavOp && (Flags & 8388608)>0);
			Parent.OnRenderToolbar(this, new IDVariant(256L), CmdAllowed);
			if(CmdAllowed.isTrue())	//duplicate
				WebFrame.AppendToZone(Captions, GetCommandZones(256), "<input "+w.DTTObj.GetDTTID(iGuid, "dupl")+"type=image "+InAbm+" name=dupl"+FrIndex+" title=\""+w.RTCObj.GetConst("CABC5476-EF69-4F9D-AC4A-11B26625A963", "Duplica la riga", true)+"\" src=\"images/dupl"+bextra+"\"> ");

			// Save is offered in status 2 or 3 with bit 2097152 or 8388608. It is also offered
			// when changes are pending and the master document may be saved.
			CmdAllowed=new IDVariant(IsCommandEnabled(128) && !Locked() && (((iStatus==3 || iStatus==2) && ((Flags & 2097152)>0 || (Flags & 8388608)>0)) || (Modified && SaveMasterDoc)));
			Parent.OnRenderToolbar(this, new IDVariant(128L), CmdAllowed);
			if(CmdAllowed.isTrue())
				WebFrame.AppendToZone(Captions, GetCommandZones(128), "<input "+w.DTTObj.GetDTTID(iGuid, "save")+"type=image "+InAbm+" name=save"+FrIndex+" title=\""+w.RTCObj.GetConst("2769ADE5-2860-4F74-907C-57F84D893EAE", "Registra le modifiche", true)+"\" src=\"images/update"+bextra+"\"> ");

			// Print needs MyBook to be set.
			CmdAllowed=new IDVariant(IsCommandEnabled(16384) && MyBook!=null && NavOp);
			Parent.OnRenderToolbar(this, new IDVariant(16384L), CmdAllowed);
			if(CmdAllowed.isTrue())	//print
				WebFrame.AppendToZone(Captions, GetCommandZones(16384), "<input "+w.DTTObj.GetDTTID(iGuid, "print")+"type=image "+InAbm+" name=print"+FrIndex+" title=\""+w.RTCObj.GetConst("AAE29D7E-7545-4115-9945-5CD74D125325", "Stampa il report", true)+"\" src=\"images/print"+bextra+"\"> ");

			// Export is offered only in PanelMode 0.
			CmdAllowed=new IDVariant(IsCommandEnabled(131072) && NavOp && PanelMode==0);
			Parent.OnRenderToolbar(this, new IDVariant(131072L), CmdAllowed);
			if(CmdAllowed.isTrue())	//export
				WebFrame.AppendToZone(Captions, GetCommandZones(131072), "<input "+w.DTTObj.GetDTTID(iGuid, "csv")+"type=image "+InAbm+" name=csv"+FrIndex+" title=\""+w.RTCObj.GetConst("58C9F7B6-E6E6-4BAB-B184-2D0C18569BF8", "Esporta i dati in Excel", true)+"\" src=\"images/csv"+bextra+"\"> ");

			// Document is tested first so that MasterDO, which is set only from a non-null
			// document, is read safely. Any bit in mask 252 qualifies, and documents still being
			// inserted are excluded.
			CmdAllowed=new IDVariant(IsCommandEnabled(65536) && Document!=null && (MasterDO.Services & 252)!=0 && !Document.Inserted());
			Parent.OnRenderToolbar(this, new IDVariant(65536L), CmdAllowed);
			if(CmdAllowed.isTrue())	//att
				WebFrame.AppendToZone(Captions, GetCommandZones(65536), "<input "+w.DTTObj.GetDTTID(iGuid, "att")+"type=image "+InAbm+" name=att"+FrIndex+" title=\""+w.RTCObj.GetConst("677C7F88-80DD-4483-9003-1268B5852F5C", "Gestisci Allegati", true)+"\" src=\"images/clip"+bextra+"\"> ");

			int j;
			int msk;
			// There are sixteen custom command slots. Slots 0 to 7 map to single bits 0x40000
			// through 0x2000000, and slots 8 to 15 map to the negative values -1, -2, -4 and so on
			// down to -128.
			for(j=0; j<16; j++)
			{
				msk=0;
				switch(j)
				{
					case 0:
						msk=0x00040000;
						break;
					case 1:
						msk=0x00080000;
						break;
					case 2:
						msk=0x00100000;
						break;
					case 3:
						msk=0x00200000;
						break;
					case 4:
						msk=0x00400000;
						break;
					case 5:
						msk=0x00800000;
						break;
					case 6:
						msk=0x01000000;
						break;
					case 7:
						msk=0x02000000;
						break;
					case 8:
						msk=-(1 << 0);
						break;
					case 9:
						msk=-(1 << 1);
						break;
					case 10:
						msk=-(1 << 2);
						break;
					case 11:
						msk=-(1 << 3);
						break;
					case 12:
						msk=-(1 << 4);
						break;
					case 13:
						msk=-(1 << 5);
						break;
					case 14:
						msk=-(1 << 6);
						break;
					case 15:
						msk=-(1 << 7);
						break;
				}

				// Custom buttons do not pass through OnRenderToolbar. The name is "cc", then the
				// slot number plus one, then FrIndex, so slot 0 on frame 2 is named cc12.
				if(IsCommandEnabled(msk) && WebFrame.CustomCommands[j]!=null)
					WebFrame.AppendToZone(Captions, GetCommandZones(msk), "<input "+w.DTTObj.GetDTTID(iGuid, "cc"+(j+1))+"type=image "+InAbm+" name=cc"+(j+1)+FrIndex+" title=\""+WebFrame.CustomCommands[j].ToolTip+"\" src=\"images/"+WebFrame.CustomCommands[j].Image+bextra+"\"> ");
			}
		}

		// Zone 0's prefix and suffix wrap all the emitted zones.
		w.WriteStr(WebFrame.TBZones[0].Prefix);

		int i2;
		// Zones are written in index order from 1 to 10, and empty zones are skipped unless they
		// host the caption toolbar.
		for(i2=1; i2<=10; ++i2)
			if(Captions[i2].Length > 0 || (HasCaptionToolbar==1 && i2==WebFrame.CommandZones[35]))
			{
				w.WriteStr(WebFrame.TBZones[i2].Prefix);
				w.WriteStr(Captions[i2].ToString());
				// The caption toolbar is rendered after the zone's own buttons and before the zone
				// suffix.
				if(HasCaptionToolbar==1 && i2==WebFrame.CommandZones[35])
					w.CmdObj.RenderCaptionToolbar(Parent.FormIdx, FrIndex, false);
				w.WriteStr(WebFrame.TBZones[i2].Suffix);
			}

		w.WriteStr(WebFrame.TBZones[0].Suffix);
	}
}
}
