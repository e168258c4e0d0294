using System;
using System.Data.OracleClient;
using System.Text.RegularExpressions;
using System.Web;
using com.obrivia.doc;
using com.obrivia.idre;
using com.obrivia.ids;

namespace com.obrivia.ids
{
  public sealed partial class IDPanel : WebFrame
  {
    public void UpdateDynRows(int n) // n < 0 means 'use the last dynamic number of rows'
		{
			// Lists without dynamic rows, and VLIST panels, get back the heights saved on the
			// first resize. Nothing is restored until OriginalListHeight has been set.
			if ((DynamicRows == 0) || (PanelMode == Glb.PANEL_LIST))
			{
				if ((OriginalListHeight > 0) && (BoundRect != null))
				{
					ListHeight = OriginalListHeight;
					BoundRect.Height = OriginalBoundHeight;
					RD3Change(PROP_LISTHEIGHT);
					Parent.Frames[FrIndex].RD3Change(RD3Glb.AFR_HEIGHT);
				}
				if ((DynamicHeight) && (Parent != null) && (Parent.Frames[FrIndex].OriginalHeight > 0))
				{
					Parent.Frames[FrIndex].FixedHeight = Parent.Frames[FrIndex].OriginalHeight;
				}
				return;
			}

			// FIX 2011 - con mobile o jsp 4, la lista si allarga permettendo
			// l'inserimento di un nuovo record
			if ((DesignListHeight == IDConstants.LSTH_WRAP_CONTENT) &&
				(IsFluidPanel())) {
				// A wrap-content design height on a fluid panel is replaced by the current list
				// height.
				DesignListHeight = ListHeight;
			}			

			if (n > -1) // number of records
      {
				bool IsNP = ((Flags & Glb.PAN_CANINSERT) != 0);
				if (MainFrm.IsMobile()) {

					// L'utente puo' aggiungere un record solo se il pannello e' lockable, 
					// e' non bloccato (ovvero non si e' cliccato 'Abilita Update') e la
					// proprietà Panel.LockInsert = .F.
					if ((Flags & Glb.PAN_NEWINSMODE) == 0) {
						IsNP = IsNP && !Locked();
					}
					else {
						// Se il pannello e' lockable e non e' grid e la proprietà 
						// 'Panel.LockInsert = .T.' , ovvero il pannello, con 
						// l'inserimento abilitato, e' sempre bloccato, allora l'utente
						// non puo' aggiungere un nuovo record.
						if (iLockable() && (this.PanelMode == Glb.PANEL_FORM)
							 && ((Flags & Glb.PAN_NEWINSMODE) != 0)) {
							 IsNP = false;
						}
					}
				}
        // FIX Bootstrap: evita che se la ListHeight é fissata dall'utente
        // aggiunga un record quando ho raggiunto il massimo numero di righe
        // di un panel a lista
        if (MainFrm.IsBootstrap() && this.PanelMode == Glb.PANEL_FORM){
          // Bootstrap form panels never size an extra insert row.
          IsNP = false;
        }
				if (IsNP) {
				  // When the records already fill every dynamic row, mobile and fluid panels grow
				  // DynamicRows by one so the insert row is not cut off by the cap below. The
				  // final false stops SetDynRows from calling back into this method.
				  if (DynamicRows == n) {
						if (MainFrm.IsMobile() ||
							IsFluidPanel()) {
              SetDynRows(n + 1, DynamicHeight, false);
						}
					}
          // One more row than there are records is sized, so the empty insert row fits below the
          // last record; it is then capped at DynamicRows on the next line.
          n++;
        }
        // n is kept between 1 and DynamicRows, so an empty result still gets one row of height.
        // LastDynRows then holds the value for calls with n < 0.
        if (n > DynamicRows) n = DynamicRows;
        if (n < 1) n = 1;
        LastDynRows = n;
       }
			else if (LastDynRows > 0) // retrieve number of records from cache
				n = LastDynRows;
			else // use last number of records and set it as current
				n = NumRows;

      // Redraw is only requested when the row count changes, or on the first pass, before the
      // original heights are saved.
      if ((n != NumRows) || (OriginalListHeight == 0))
      {
        set_RD(true);
        RD3Change(PROP_LISTHEIGHT);
        RD3Change(PROP_LISTTOP);	// this is needed if height grows and we are in the upper-most, outlined frame in jsp4
        Parent.Frames[FrIndex].RD3Change(RD3Glb.AFR_HEIGHT);
      }
      // The design-time heights are saved once, before ListHeight is overwritten below, so the
      // early return above can restore them.
      if ((OriginalListHeight == 0) && (BoundRect != null))
      {
        OriginalListHeight = ListHeight;
        OriginalBoundHeight = BoundRect.Height;
      }
      // Worked example: with HeaderSize 20, OffsetRow() 1, MaxHRow 18, OffsetHeader() 0 and n 5,
      // the list is 20 + 1 + 5 * (18 + 1) + 0 = 116 high.
      ListHeight = HeaderSize + OffsetRow() + n * (this.MaxHRow + OffsetRow()) + OffsetHeader();
			//MOBILE MOBILE-STD
			//Bootstrap
			if (!MainFrm.IsBootstrap() && (!MainFrm.IsMobile()) &&
				(!IsFluidPanel()) &&
				(UseListQBERow())) {
        ListHeight += MaxHRow;
      }
      // The layout is recalculated before the frame height is set, because the frame height below
      // reads ListTop.
      CalcLayout();
      if (DynamicHeight && Parent != null)
      {
        // The frame's design height is saved once so that it can be restored when dynamic rows are
        // turned off.
        if (Parent.Frames[FrIndex].OriginalHeight == 0)
          Parent.Frames[FrIndex].OriginalHeight = Parent.Frames[FrIndex].FixedHeight;
        // FIX pm 19.2: libera Height se IDPanel é TRUE (PM233655)
        Parent.Frames[FrIndex].FixedHeight = ListTop + ListHeight + Glb.PAN_OFFS_Y;
        // The RD3 renderer gets 12 more pixels of frame height, plus 4 more for any theme other
        // than "seattle".
        if (MainFrm.ParamsObj().UseRD3)
        {
          Parent.Frames[FrIndex].FixedHeight += 12;
          if (!MainFrm.ParamsObj().Theme.Equals("seattle"))
            Parent.Frames[FrIndex].FixedHeight += 4;
        }
        Parent.Frames[FrIndex].Height = Parent.Frames[FrIndex].FixedHeight;
        if (BoundRect != null)
          BoundRect.Height = ListTop + ListHeight + Glb.PAN_OFFS_Y;
      }
    }

    public void SetDynRows(int n, bool f) 
    {
      SetDynRows(n, f, true);
    }

    public void SetDynRows(int n, bool f, bool update)
    {
      // Nothing is done when the row count is unchanged, so repeated calls with the same n do not
      // force a redraw.
      if (DynamicRows != n)
      {
        DynamicRows = n;
        DynamicHeight = f;
        // OrgDynRows keeps the first non-zero DynamicRows value, since it is only set while still
        // 0.
        if (OrgDynRows == 0)
          OrgDynRows = DynamicRows;
        set_RD(true);			// force refresh
        RD3Change(PROP_DYNROWS);
        RD3Change(PROP_DYNHEIGHT);
        // The rows are only re-sized while the panel shows data. Callers inside UpdateDynRows pass
        // false to avoid recursion.
        if (update && (Status() == Glb.PS_DATA))
        {
          UpdateDynRows(Queries[0].RecordCount());
          ScrollRecTo(Queries[0].GetAttRecNumber(), this.MainFrm);
        }
        if (DynamicRows > 0)	// jsp4 server-side only
          if (VListResizeMode != Glb.RESMODE_STRETCH)
          {
            VListResizeMode = Glb.RESMODE_STRETCH;
            RD3Change(PROP_VLISTRESIZEMODE);
          }
      }
    }

    // returna l'indice del campo nel panel
    public int FindField(string FieldName) {
      return FindField(FieldName, -999);
    }
    /// <summary>
    /// -999 means "any panel index". A null name returns -1, and so does a name that no field has.
    /// </summary>
    public int FindField(string FieldName, int IdxPanel) {
      if (FieldName == null) return -1;
      for (int q = 0; q < Fields.Length; q++) {
        if (Fields[q].Code.Equals(FieldName))
          if (IdxPanel == -999 || Fields[q].IdxPanel == IdxPanel) return q;
      }
      return -1;
    }

    //transactions with document manager callbacks
    public string FieldCode(int MstFieldIndex)
    {
      return bMaster(MstFieldIndex).Code; 
    }

    public bool IsNewRow() 
    {
      return this.IsNewRow(-1);
    }

    // is nrow or, if omitted, ValidatingRow (then AttR) the new row?
    public bool IsNewRow(int nrow) 
    {
      int R = nrow;
      if (R == -1) R = ValidatingRow;
      if (R == -1) R = AttR;
      int NRecs = Queries[0].RecordCount();
      int RActPos = Queries[0].GetAttRecNumber() + R;
      return (RActPos > NRecs);
    }

    //DesignManager
    public override void set_Visible(bool v) 
    {
      // The panel cannot be made visible unless its role allows it, so the requested value is
      // masked first.
      v &= ((RoleFlags & Glb.OBJ_VISIBLE) != 0);
      if (Visible != v)
      {
        base.set_Visible(v);
        set_RD(true);
		    
        // Sub-frames hosted by fields follow the panel's visibility.
        for (int i = 0; i < Fields.Length; i++)
          if (Fields[i].SubFrame > 0)
            Parent.Frames[Fields[i].SubFrame].Content.set_Visible(v);
		
        if (Parent != null)
          if (Parent.Frames[FrIndex].InTabbed)
            if (Parent.Frames[Parent.Frames[FrIndex].TabIdx] != null)
              ((OTabView) Parent.Frames[Parent.Frames[FrIndex].TabIdx].Content).ChangeItemVisibility(FrIndex, MainFrm);
      }
    }
    public override void set_Collapsed(bool c) 
    {
      if (Collapsed != c)
      {
		// it's not a good idea to avoid sending this to the
		// client - in the case one also changes visibility of the panel!
        // FIX Apr 2007 pm 11.2: serve svuotare cache e navigation bar! (PM478306)
        base.set_Collapsed(c);
		    
        // The base call may refuse the change, so the state is checked again before anything
        // follows from it.
        if (Collapsed == c)
        {
          set_RD(true);
          for (int i = 0; i < Fields.Length; i++)
            if (Fields[i].SubFrame > 0)
              Parent.Frames[Fields[i].SubFrame].Content.set_Collapsed(c);
        }
      }
    }
    public override Rect GetContentSize()
    {
      Rect RColTot = new Rect();
      Rect R = new Rect();
      for (int i = 0; i < Fields.Length; i++)
        if (Fields[i].IsPresent())
        {
          // The value and header rects are both included, and the result never shrinks below the
          // current BoundRect. The result also becomes the new BoundRect.
          R = Fields[i].GetValueRect(PanelMode, 0);	// AttR is always 0 relative to panel def. // DON'T change it to GetCurRow()!
          if (R.Left + R.Width > RColTot.Width) RColTot.Width = R.Left + R.Width;
          if (R.Top + R.Height > RColTot.Height) RColTot.Height = R.Top + R.Height;

          R = Fields[i].GetHeaderRect(PanelMode);
          if (R.Left + R.Width > RColTot.Width) RColTot.Width = R.Left + R.Width;
          if (R.Top + R.Height > RColTot.Height) RColTot.Height = R.Top + R.Height;
        }
      RColTot.Width = RColTot.Width + Glb.HEADER_GAP;
      RColTot.Height = RColTot.Height + Glb.HEADER_GAP;
      if (BoundRect != null)
      {
        if (RColTot.Height < BoundRect.Height)
          RColTot.Height = BoundRect.Height;
        if (RColTot.Width < BoundRect.Width)
          RColTot.Width = BoundRect.Width;
      }
      BoundRect = RColTot;
      return RColTot;
    }

    public override bool Locked()
    {
      // A document panel with neither a document nor a collection is always reported as locked,
      // whatever iLocked says.
      if (this.Queries[0].IsDO)
      {
        if (this.Queries[0].Document == null && this.Queries[0].IDColl == null) //when Document is null means no record selected
          return true; //considero il pannello sempre chiuso
      }
      return iLocked;
    }

    // implementato quando abbiamo clickato sul pulsante di lock nel panel (ShowInfoMessage and Lockable)
    public override void set_Locked(bool v) 
    {
      // When unchanged, the method returns before the OnChangeLocking event fires. A handler sets
      // blk to true to cancel the change.
      if (v == iLocked) return;
      IDVariant blk = new IDVariant();

      if (MainFrm != null)
      {
        MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, IDConstants.DTT_FLOW_IDPANEL_LOCK, "IDPanel.SetLocked", "Panel " + GetDTTCaption() + ": " + (v ? "locking" : "unlocking") + "; fire OnChangeLocking event");
      }

      this.Parent.OnChangeLocking(this, new IDVariant(v), blk);

      if (blk.isTrue())
      {
        if (MainFrm != null)
          MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, IDConstants.DTT_FLOW_IDPANEL_ONCHANGELOCKINGCANX, "IDPanel.SetLocked", "Panel " + GetDTTCaption() + ": " + (v ? "locking" : "unlocking") + " canceled");
        return;
      }
		
      // permetto la gestione linkkata anche ai documenti
      bool docu = Queries[0].IsDO;
      if (docu)
      {
        // A document panel without data cannot be unlocked.
        if (Queries[0].Document == null && Queries[0].IDColl == null && !v)
        {
          if (MainFrm != null)
            MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, IDConstants.DTT_FLOW_IDPANEL_ONCHANGELOCKINGCANX, "IDPanel.SetLocked", "Panel " + GetDTTCaption() + ": cannot unlock a NULL document panel");
          return;
        }

        // A modified document keeps its panel unlocked, so pending edits are not shut away.
        if (v) 
        {
          com.obrivia.doc.IDDocument Doc = GetDocument();
          if (Doc != null)
            if (Doc.IsModified()) // se e' stato modificato non lo chiudo
            {
              if (MainFrm != null)
                MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, IDConstants.DTT_FLOW_IDPANEL_ONCHANGEMODIFCANX, "IDPanel.SetLocked", "Panel " + GetDTTCaption() + ": can't be locked (document is modified!)");
              return;
            }
        }

        // Locking a master document panel cascades to every non-master document panel in the same
        // form, except on mobile.
        if (Queries[0].IsMasterDO && !MainFrm.IsMobile())
        {
          for (int i = 0; i < Parent.Frames.Length; i++)
            if (Parent.Frames[i] != null && Parent.Frames[i].Content != null && Parent.Frames[i].Content != this && Parent.Frames[i].Content is IDPanel)
            {
              IDPanel p = (IDPanel)Parent.Frames[i].Content;
              if (p.Queries[0].IsDO && !p.Queries[0].IsMasterDO)
                p.set_Locked(v);
            }
        }
      }
      else
      { //if its not a document and you want to unlock: first of all 
        //(as in the opposite situation) you verify if there are no documents
        //updating, then you lock the else panels and main panel
        if (!v)
        {
          // Unlocking a non-document panel first locks every other lockable panel, and stops if
          // one of them is updated and cannot be locked.
          if (!CanBeUnlocked())
          {
            if (MainFrm != null)
              MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, IDConstants.DTT_FLOW_IDPANEL_ONCHANGEMODIFCANX, "IDPanel.SetLocked", "Panel " + GetDTTCaption() + ": can't be unlocked (there is an UPDATED panel that can't be locked)");
            return;
          }

          for (int i = 0; i < Parent.Frames.Length; i++)
            if (Parent.Frames[i] != null && Parent.Frames[i].Content != null && Parent.Frames[i].Content != this && Parent.Frames[i].Content is IDPanel)
            {
              IDPanel p = (IDPanel)Parent.Frames[i].Content;
              if (p.Lockable) //you could have some unlocking (h2o) even though the panel isn't a document
                p.set_Locked(true);
            }
        }
      }
      

      // The new state is stored only after every cancel check above has passed. The row sizing
      // then runs again, because insert-row space depends on Locked().
      iLocked = v;
      set_RD(true);
      RD3FrameChange(RD3Glb.WFR_LOCKED);

      // 65536 is a raw flag bit, tested as it stands.
      if (((Flags & 65536) != 0) && MainFrm.IsBootstrap()
          && (((Flags & Glb.PAN_NEWINSMODE) != 0)) && this.PanelMode == Glb.PANEL_FORM) //sets the display of the panel based on the locked state
        set_Layout(1);
        
      UpdateDynRows(Queries[0].RecordCount()); //fa la set e poi vedi se cmq ha bisogno di cambiare qualcosa (anche per il server side)

      if (Lockable)
      {
        // manteniamo le vecchie costanti nella DB per non dover usare
        // il costruttore a 3 parametri
        // questa o' una specie di traduzione
			String htmlConfAlign = //#CM369582
				(MainFrm.ParamsObj().HtmlConstraints == 1)
				? "class=abm" //#CM369583
				: "align=absmiddle"; //#CM369584

        // The hint text is read through RTCObj with a fixed key and an Italian default. The image
        // tag's align attribute depends on whether the HTML 5 constraint is set.
        if (Locked()) {
				//Bootstrap
			SetInfoMessage(
			  this.MainFrm.RTCObj.GetConst("5D4E319E-B352-4196-AC50-1EA42CE3BC70", 
				"Ora NON è possibile modificare i dati" +  //#CM369585
				", premi il tasto <img " +  //#CM369586
				htmlConfAlign +  //#CM369587
				" src=\"images/lock_sm.gif\" alt=\"\"> per modificarli.")); //#CM369588
        }
        else {
			//Bootstrap
			SetInfoMessage(
			  this.MainFrm.RTCObj.GetConst("12862811-7F29-4CDE-A9A3-EF9C3A2A669F",
				"Ora è possibile modificare i dati" + //#CM369589
				", premi il tasto <img " + //#CM369590
				htmlConfAlign +
				" src=\"images/unlk_sm.gif\" alt=\"\"> per bloccare il pannello.")); //#CM369592
        }
      }
    }

    public override string ToString()
    {
      // Frame 0 has no caption used here, so the MasterRowName is returned for it.
      if (FrIndex > 0)
        return Parent.Frames[FrIndex].Caption;
      return MasterRowName; // bisognerebbe avere un Name usato da myapp per ogni IDPanel (SINGLE>BOOKPAN NAME) solo per myapp
    }
	
    internal bool isSimpleList() {
      if (PanelMode == Glb.PANEL_LIST)
        return false;
      // A panel counts as a simple list when no present, non-separator field has an initialized
      // panel index. VLIST panels never count.
      for (int i = 0; i < Fields.Length; i++)
        if (Fields[i].IsPresent() && (Fields[i].Flags & IDConstants.FLD_SEPARATOR) == 0 && Fields[i].IdxPanel > -1)
          return false;
      return true;
    }

    internal void SetInfoMessage(String Text) { //defaults Priority to 1
      SetInfoMessage(Text, 1);
    }

    /** 
      * Given a panel a string and a priority 
      * it set the information string below the panel itself.
      * 
      * @see PanelMode
      *           
      * @param Text The string to be displayed
      * @param Priority The priority of the info message, the higher the priority is the lower the chance to be overwritten, if 0 it is overwritten
      */
    internal void SetInfoMessage(String Text, int Priority)
    {
      // When info messages are off, the text is not shown. It is only traced, together with the
      // text as a parameter.
      if (ShowInfoMessages == true)
      {
        SetInfoMessage(1, Text, Priority);
      }
      else
      {
        MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 86, "IDPanel.SetInfoMessage", "Panel " + GetDTTCaption() + ": can't add info message (Panel.ShowInfoMessage = FALSE)");
        MainFrm.DTTObj.AddParameter(iGuid, iGuid, "Message", new IDVariant(Text));
      }
    }
    
 
    public void SetInfoMessage(int Type, String Text, int Priority)
    {
      // An empty text clears the message, even on a hidden panel, but only when its priority is at
      // least the current one.
      if (Text == null || Text.Equals(""))
      {
        if (InfoPriority <= Priority)
        {
          InfoPriority = Priority;
          this.Parent.SetMessage(this, Type, Text, "", "INFO", 0, false);
        }
      }
      // metto la condizione cosi non schiaccio il messaggio del campo
      // FIX - pm 12.2
      else if ((this.Visible) && (!this.Collapsed) && (this.Exposed()) && (InfoPriority <= Priority))
      {
        InfoPriority = Priority;
        this.Parent.SetMessage(this, Type, Text, "", "INFO", 0, false);
      }
    }

    public int ActualPosition() {
      return this.ActualPosition(false);
    }
    /// <summary>
    /// VCE is ignored. The result is the block start plus the active row.
    /// </summary>
    public int ActualPosition(bool VCE)
    {
      return Queries[0].GetAttRecNumber() + AttR;
    }

    public void set_ActualPosition(int n) {
      this.set_ActualPosition(false, n);
    }
    public void set_ActualPosition(bool VCE, int n) //this doesn't exist in jsp4 or documentmanager
    {
      int di = -1;
      // Moving is refused unless the panel shows data. The refusal is traced.
      if (Status() != Glb.PS_DATA)
      {
        if (MainFrm != null)
          MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_ERROR, "", IDConstants.DTT_SYNT_NOTSTATUSDATA, "IDPanel.ActualPosition", "Panel " + GetDTTCaption() + " - Cannot set Actual Position while Status != DATA");
        return;
      }
			
      if (VCE)
			{
        ForceSendPosition = true;
      }
      
      // fix per xml/documentmanager
      if (IsShowingGrouping() && !DisableLookups)
      {
        ScrollRecTo(n, this.MainFrm);
        return;
      }
      
      int AttPos = Queries[0].GetAttRecNumber();
      // The target is inside the loaded block, so only the relative row changes. The old row's
      // values are written back first.
      if ((n >= AttPos) && (n < AttPos + NumRows))		// navigating in the current block
      {
        if (n - AttPos != AttR) // relative number
        {
          di = n - AttPos;
          Queries[0].UpdateIMDB(AttR, true, true, false);
        }
      }
      else
      {
        ScrollRecTo(n, MainFrm);
        set_RDCaption(true);
        // After scrolling, the row is relative to the new block start. When AttR is past NumRows,
        // di becomes the last row.
        di = n - Queries[0].GetAttRecNumber();	// attenzione: relative pos e' attpos - 1!
        if (AttR >= NumRows)
          di = NumRows - 1;
      }
      if (di > -1)
        set_SelectedRow(di);
    }

    public int SelectedRow() { //get_SelectedRow()
      return this.SelectedRow(false);
    }
    public int SelectedRow(bool VCE) 
    {
      return AttR;
    }

    public void set_SelectedRow(int nr) {
      this.set_SelectedRow(false, nr);
    }
    public void set_SelectedRow(bool VCE, int nr) {
      int OldRow = this.AttR;
      AttR = nr;
	  // "PanelFixActiveRowWhenScrolled"
			if (!this.IsPanelFixActiveRowWhenScrolled())
			{
				// Unless the active row may stay outside the block while scrolling, an
				// out-of-range row is reset to 0.
				if ((AttR >= NumRows) || (AttR < 0))
					AttR = 0;
			}
      if (AttR >= 0 && AttR < NumRows) {
        // While a row is being validated, the in-memory values are not reloaded.
        if (AttR != OldRow && ValidatingRow == -1) {
          Queries[0].UpdateIMDB(AttR, true, true, true);
        }
        if (AttR != OldRow) {
          // A change of row drops a low focus priority to 0 before the input focus moves.
          if (Parent.FocusPriority <= 1) Parent.FocusPriority = 0;
          SetInput();
        }
      }
      RD3Change(PROP_SHOWRSEL);
      if (VCE) {
        ForceSendPosition = true;
      }
    }

    public int GetValidatingRow() 
    {
      return ValidatingRow;
    }

    public int GetNumRows() 
    {
      return Queries[0].RecordCount();
    }

    public IDVariant GetValueAt(int FldIdx, int NRow) 
    {
      // NRow is 1-based here, unlike bValues.
      return Fields[FldIdx].bValues(NRow - 1).Value;
    }

		//HASINT
    public IDVariant GetLastValue(int FldIdx) 
    {
            // The value is read from the row being validated, when there is one, otherwise from
            // the active row.
            return Fields[FldIdx].bValues((ValidatingRow == -1) ? AttR : ValidatingRow).LastValue;
    }

    public IDVariant GetOrgValue(int FldIdx) 
    {
            return Fields[FldIdx].bValues((ValidatingRow == -1) ? AttR : ValidatingRow).OrgValue;
    }

    /// <summary>
    /// A master document can only be saved when no other document panel in the form is in update
    /// status.
    /// </summary>
    internal bool CanSaveMasterDoc() {
      for (int i = 0; i < Parent.Frames.Length; i++) {
        if (Parent.Frames[i] != null)
          if (Parent.Frames[i].Content != null) {
            if (Parent.Frames[i].Content is IDPanel) {
              IDPanel p = (IDPanel)Parent.Frames[i].Content;
              if (p != this && p.Queries[0].IsDO) {
                if (p.Status() == Glb.PS_UPDATE)
                  return false;
              }
            }
          }
      }
      return true;
    }

    public override bool Exposed() {
      // A panel is not exposed while its frame is hidden, and the cached flag is cleared to match.
      if (iExposed && !Parent.Frames[FrIndex].Exposed)
        iExposed = false;
      return base.Exposed();
    }

    public override void set_Exposed(bool l) {
      if (l && (!Exposed())) {
        // When another panel holds the focus and is hidden, the focus moves here. When it is still
        // exposed, the focus is left where it is.
        for (int i = 1; i < Parent.Frames.Length; i++)
          if (Parent.Frames[i] != null && Parent.Frames[i].Content != null && Parent.Frames[i].Content is IDPanel)
            if (Parent.Frames[i].Content != this)
              if (((IDPanel)Parent.Frames[i].Content).HasFocus()) {
                if (Parent.Frames[i].Content.Exposed())
                  break;
                this.SetInput();
                break;
              }
      }
      base.set_Exposed(l);
      // Sub-frames hosted by present fields follow the exposed state.
      for (int i = 0; i < Fields.Length; i++)
        if (Fields[i].SubFrame > 0 && Fields[i].IsPresent()) {
          Parent.Frames[Fields[i].SubFrame].Exposed = l;
          Parent.Frames[Fields[i].SubFrame].Content.set_Exposed(l);
        }
    }

    // RTC interface
    public string GetRTCGuid(int ObjType, int ObjIndex)
    {
      switch (ObjType) {
      case Glb.OBJ_PAGE:
        return Pages[ObjIndex].iGuid;
      case Glb.OBJ_GROUP:
        return Groups[ObjIndex].iGuid;
      case Glb.OBJ_FIELD:
        return Fields[ObjIndex].iGuid;
      default:
        return iGuid;
      }
    }
    public void SetRTCGuid(int ObjType, int ObjIndex, string NewValue)
    {
      switch (ObjType) {
      case Glb.OBJ_PAGE:
        Pages[ObjIndex].iGuid = NewValue; break;
      case Glb.OBJ_GROUP:
        Groups[ObjIndex].iGuid = NewValue; break;
      case Glb.OBJ_FIELD:
        Fields[ObjIndex].iGuid = NewValue; break;
      default:
        iGuid = NewValue; break;
      }
    }

    public void SetBook(com.obrivia.idre.CIDREObj b)
    {
      MyBook = b;
    }

    public void PrintBook(WebEntryPoint w)
    {
      if (MyBook == null)
        return;

      IDVariant DefaultBook = new IDVariant();
      IDVariant PrintMode = new IDVariant((long)IDREGlb.PRN_PDF);
      IDVariant RecalcBook = new IDVariant(true);
      if (MainFrm != null)
        MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, IDConstants.DTT_FLOW_IDPANEL_ONPRINT, "IDPanel.PrintBook", "Panel " + GetDTTCaption() + ": Fire OnPrint Event");

			// Event handlers can cancel the print through DefaultBook, and can change the
			// destination and the recalc choice.
			this.Parent.OnPrint(this, DefaultBook, PrintMode, RecalcBook);
      
      if (DefaultBook.isFalse())
      {
        MyBook.set_PrintDestination(PrintMode.intValue());
        //FIX 12.1
        //Optimization to prevent the use of the last whereclause in the book

        // Fix bind documenti
        bool Bound = false;
        if (Queries[0].IsDO)
        {
          // A document panel binds its document or collection to the first report directly, but
          // only when that report reads the same master table.
          CReport CurReport = (CReport)MyBook.Book.ReportsList[0];
          // perche' faccia la bind deve essere stesso dse
          if (CurReport.DSE is CDSEDO && ((CDSEDO) CurReport.DSE).MstTableName.Equals(Queries[0].MstTableName))
          {
            if (Queries[0].IDColl != null)
              MyBook.set_ReportCollection(CurReport.GetID(), Queries[0].IDColl);
            else
              MyBook.set_ReportDocument(CurReport.GetID(), Queries[0].Document);
            Bound = true;
          }
        }
        if (!Bound)
        {
          // The first 6 characters of LastWhereClause are dropped before reuse. A clause of 6
          // characters or fewer becomes empty. When RecalcBook is false, both the where clause and
          // the order are cleared.
          String NewWhClause = RecalcBook.isTrue() && Queries[0].LastWhereClause.Length > 6 ? 
            Queries[0].LastWhereClause.Substring(6) : "";
          String OrderBy = RecalcBook.isTrue() ? SortingListStr() : "";
          MyBook.SetReportWhereClause(-1, NewWhClause, OrderBy, false);
        }

        if (PrintMode.intValue() == IDREGlb.PRN_PDF)
        {
          MyBook.PrintBook(1, -1);
          w.set_RedirectTo(new IDVariant(MyBook.GetWebFileName()));
          w.set_RedirectNewWindow(true);
        }
        else if (PrintMode.intValue() == IDREGlb.PRN_SCREEN &&
          Parent.FormWidth > 0 && Parent.FormHeight > 0)
        {
          //if the Main Frame has a fixed W & H, apply it to the Report
          //if this panel is used in a multipanel form, this doesn't happen!
          int NonContentW;
          // Example: the preview gets the form size minus the border or margin width, on both
          // axes.
          if (MainFrm.iParamsObj.UseRD3)
            NonContentW = (MyBook.HideBorder() ? IDConstants.PREV_WINDOW_HIDE : IDConstants.PREV_WINDOW_SHOW) + IDConstants.PREV_WINDOW_SEPARATOR;
          else
            NonContentW = MyBook.HideBorder() ? IDConstants.PREV_MARGIN_HIDE : IDConstants.PREV_MARGIN_SHOW;
          MyBook.SetSize(Parent.FormWidth - NonContentW, Parent.FormHeight - NonContentW);
          MyBook.PrintBook(IDREGlb.PRN_SCREEN, 1);
        }
        else // printer/file
          MyBook.PrintBook(IDREGlb.PRN_SCREEN, 1);
      }
      else if (MainFrm != null)
        MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, IDConstants.DTT_FLOW_IDPANEL_PRINTCANX, "IDPanel.PrintBook", "Panel " + GetDTTCaption() + ": print canceled");
    }

    public string GetDTTCaption() 
    {
      return ToString();
    }

    public string DecodeStatus(int Status) 
    {
      switch(Status)
      {
        case Glb.PS_DATA: return "Data";
        case Glb.PS_QBE: return "QBE";
        case Glb.PS_UPDATE: return "Updated";
        default: return "" + Status;
      }
    }
    internal string DecodeCommand(int CmdIdx) 
    {
      switch (CmdIdx)
      {
        case Glb.PCM_FIND: return "Find";
        case Glb.PCM_SEARCH:   return "Search";
        case Glb.PCM_DELETE: return "Delete";
        case Glb.PCM_REQUERY: return "Re-query";
        case Glb.PCM_CANCEL: return "Cancel";
        case Glb.PCM_UPDATE: return "Update";
        case Glb.PCM_INSERT: return "Insert";
        case Glb.PCM_DUPLICATE: return "Duplicate";
        case Glb.PCM_PRINT: return "Print";
        case Glb.PCM_GROUP: return "Group";
        case Glb.PCM_FORMLIST:
          return (PanelMode == Glb.PANEL_FORM) ? "Form" : "List";
        case Glb.PCM_NAVIGATION: return "Navigate";
        case Glb.PCM_CSV: return "Export";
        default: return "" + CmdIdx;
      }
    }

    internal void DTTTrace(WebEntryPoint w)
    {
      String Caption = "";
      String Text1 = "";
      String Text2 = "";
      if (w.DTTObj.AddTraceItem(iGuid, DTTEngine.TRC_ITPANEL, "Panel.Render", ""))
      {
        Caption = Parent.Frames[FrIndex].Caption;
        if (!IndText.Equals("") && ShowStatusbar && !Collapsed)
        { // IndText è la parte di testo "numero riga"
          Caption = Caption + ": " + IndText;
        }

        Text1 = "NF=" + Fields.Length + " LAY=" + PanelMode + " U=" + ((Flags & Glb.PAN_CANUPDATE) != 0 ? -1 : 0) + " D=" + ((Flags & Glb.PAN_CANDELETE) != 0 ? -1 : 0) + " I=" + ((Flags & Glb.PAN_CANINSERT) != 0 ? -1 : 0) + " S=" + ((Flags & Glb.PAN_CANSELECT) != 0 ? -1 : 0) + " L=" + (Locked() ? -1 : 0) + " ST=" + iStatus + " NR=" + Queries[0].RecordCount() + " AP=" + Queries[0].GetAttRecNumber() + " AR=" + AttR + " PG=" + PanelPage + " V=" + (Visible ? -1 : 0) + " C=" + (Collapsed ? -1 : 0) + " E=" + (Exposed() ? -1 : 0);
        if (PanelMode == Glb.PANEL_LIST)
        {
          Rect TR = GetBoundRect();
          Text1 += " TW=" + TR.Width + " TH=" + TR.Height;
        }

        Text2 = " ERR=";
        for (int i = 0; i < NumRows; i++)
          Text2 += RowErrors[i] + "§";

        w.DTTObj.AddTraceToken(iGuid, DTTEngine.TRC_PANCAPTION, "Panel.Caption", Caption, Text1 + Text2);

        int StartRow = 0;
        int StopRow = NumRows;
        bool PrintRow = true;
        // A value of 1 traces only the active row, and VLIST panels do the same for any value
        // above 1. Otherwise the first TraceRecToDump rows are traced, never more than NumRows.
        if (w.DTTObj.TraceRecToDump == 1 || (w.DTTObj.TraceRecToDump > 1 && PanelMode == Glb.PANEL_LIST))
        {
          StartRow = AttR;
          StopRow = AttR;
          if (IsPanelFixActiveRowWhenScrolled() && (AttR < 0 || AttR >= NumRows))
          {
            PrintRow = false;
          }
        }
        else if (w.DTTObj.TraceRecToDump > 1)
          StopRow = (StopRow < w.DTTObj.TraceRecToDump ? StopRow : w.DTTObj.TraceRecToDump) - 1;
        if (PrintRow == true)
        { // vero nel caso normale (e ci entro sempre)
          if (w.DTTObj.TraceRecToDump > 0)
          {
            for (int k = StartRow; k <= StopRow; k++)
              for (int i = 0; i < Fields.Length; i++) {
                Text1 = "E=" + ((Fields[i].IsEnabled(k)) ? -1 : 0) + " V=" +
                  ((Fields[i].IsVisible(k)) ? -1 : 0) + " P=" +
                  ((Fields[i].IsPresent()) ? -1 : 0) + " VS=" +
                  Fields[i].GetVisualStyle(k) + " PI=" + Fields[i].IdxPanel;

                if (Fields[i].IsVisible(k) && PanelMode == Glb.PANEL_LIST)
                { // pan1173: non loggare le dimensioni delle colonne di un panel a form (ez e a blocchi)
                  Rect R = Fields[i].GetValueRect(PanelMode, AttR);
                  Text1 += " X=" + R.Left + " Y=" + R.Top + " H=" + R.Height + " W=" + R.Width;

                  if (Fields[i].IdxPanel != -1 && ((Fields[i].Flags & IDConstants.FLD_COLUMNBREAK) == 0))
                  {
                    R = Fields[i].GetHeaderRect(PanelMode);
                    Text1 += " HX=" + R.Left + " HY=" + R.Top + " HH=" + R.Height + " HW=" + R.Width;
                  }
                }

                if (Fields[i].bValues(k).IsError())
                  Text1 += " ERR=" + Fields[i].bValues(k).GetErrorText();

                // BLOB values are traced as the text "BLOB", not as content.
                w.DTTObj.AddTraceToken(iGuid, DTTEngine.TRC_PANFLDVALUE, (Fields[i].IdxPanel == -1) ? Fields[i].Header : ((PanelMode == Glb.PANEL_FORM) ? Fields[i].AbbrHeaderList : Fields[i].AbbrHeaderForm), (Fields[i].DataType == Glb.DT_DOC_OLE) ? new IDVariant("BLOB") : Fields[i].bValues(k).Value, Text1);
              }
          }
        }
      }
    }

    //Prerequisiti:Document=CurDoc, Document.IsModified false
    //Trigger: Document=AnotherDoc
    public void SetQueryDocument(int QryIndex, com.obrivia.doc.IDDocument Document,
      bool MasterPanel) {
      // The active row is saved here and put back after the new query, when it still lies inside
      // the block.
      int SavedPos = AttR;
      if (QryIndex == 0) {
        // A pending update is cancelled only when a different document is set.
        if (this.Status() == Glb.PS_UPDATE) {
					if (Queries[QryIndex].Document != Document) {
            CancelUpdate(MainFrm);
					}
        }
				if (this.Status() == Glb.PS_DATA) {
          set_Status(Glb.PS_QBE);
        }
        // The panel goes through QBE, so FindData below reloads it. The old document or collection
        // is then detached from the panel.
        this.SaveQBE(3);
        if (Queries[QryIndex].IDColl != null)
          Queries[QryIndex].IDColl.UIPanel = null;
        if (Queries[QryIndex].Document != null)
          Queries[QryIndex].Document.UIPanel = null;
      }

      Queries[QryIndex].Document = Document;
      Queries[QryIndex].IDColl = null;
      Queries[QryIndex].DocTempl = null;

      if (QryIndex == 0) {
        if (Queries[QryIndex].Document != null)
          Queries[QryIndex].Document.UIPanel = this;
        RD3Change(PROP_HASDOCTEMPLATE);

        if (MasterPanel != Queries[0].IsMasterDO)
          RD3Change(PROP_IDMASTER);
        Queries[0].IsMasterDO = MasterPanel;

        // Non-master document panels lose locking and info messages, except on mobile, where
        // Lockable is kept.
        if (MasterPanel == false) {
          if (Lockable && !MainFrm.IsMobile()) {
            Lockable = false;
            RD3FrameChange(RD3Glb.WFR_LOCKABLE);
          }
          if (ShowInfoMessages)
              set_ShowInfoMessages(false);
        } else if (Document != null)
          iImage = Document.GetIcon();
      }
      if (Document != null)
        Document.set_UIBound(true);

      if (QryIndex == 0) {
        FindData(MainFrm, false, false);
        if (SavedPos >= 0 && SavedPos < NumRows)
          AttR = SavedPos;
      }
    }

    //Prerequisiti:Document=CurDoc, Document.IsModified false
    //Trigger: Document=<nothing>
    public void SetQueryCollection(int QryIndex, com.obrivia.doc.IDCollection IDColl) {
      SetQueryCollection(QryIndex, IDColl, false);
    }
  } // class IDPanel
} // namespace com.obrivia.ids
