/*
 * Reads and changes the layout rectangles of the panel's bounding frame, list area, groups and
 * fields. It also handles multiple row selection, deleting and duplicating the selected rows, and
 * the field tab order. The set_ methods return early when the value is unchanged; otherwise they
 * mark the panel for redraw with set_RD, report the property through RD3Change, or both. Row
 * selection is kept in one of two places: the zero-based SelectedRows array, or, for DO panels,
 * each IDDocument's Selected flag, reached by positioning Queries[0].IDColl. IsRowSelected and
 * SetRowSelected hide this split, while ChangeSelection, MultipleDelete and MultipleDuplicate
 * build on them or read the same stores. Tab order is kept in two arrays, one per panel mode, that
 * map a position to a field Index; InitTabOrder fills them, VerifyTabOrder rebuilds them, and two
 * lookup methods read them.
 */
using System;
using System.Collections;
using com.obrivia.doc;
using System.Web;
using System.Collections.Generic;

namespace com.obrivia.ids
{
    public sealed partial class IDPanel : WebFrame
    {
        /// <summary>
        /// Returns one coordinate (RType) of the object chosen by ObjType and ObjIndex, in the
        /// layout for PanMode. Any combination not handled below falls through to 0. The bounding
        /// rectangle has only width and height. The panel returns its list-area values whatever
        /// PanMode is. Groups and fields return values from their own GrpRect or FldRect for that
        /// mode.
        /// </summary>
        public int ObjRect(int ObjType, int ObjIndex, int RType, int PanMode)
        {
            switch (ObjType)
            {
                case Glb.OBJ_RECT:

                    switch (RType)
                    {
                        case IDPanel.RT_WIDTH:
                            if (BoundRect == null)
                            {
                                // se non c'e' il bounding rectangle e non e' Ridisegno Dinamico per pannelli, questa property non dovrebbe
                                // essere usata e comunque non e' gestita
                                if (!MainFrm.ParamsObj().UseRD3)
                                    return 0;

                                // Under UseRD3, the frame the parent keeps at FrIndex stands in
                                // for the missing rectangle; it is the same frame that set_ObjRect
                                // updates.
                                return Parent.Frames[FrIndex].Width;
                            }
                            return BoundRect.Width;

                        case IDPanel.RT_HEIGHT:
                            if (BoundRect == null)
                            {
                                // se non c'e' il bounding rectangle e non e' Ridisegno Dinamico per pannelli, questa property non dovrebbe
                                // essere usata e comunque non e' gestita
                                if (!MainFrm.ParamsObj().UseRD3)
                                    return 0;

                                return Parent.Frames[FrIndex].Height;
                            }
                            return BoundRect.Height;
                    }
                    break;

                // The list area is held in four fields, so ObjIndex and PanMode play no part here.
                case Glb.OBJ_PANEL:

                    switch (RType)
                    {
                        case IDPanel.RT_LEFT:
                            return ListLeft;
                        case IDPanel.RT_TOP:
                            return ListTop;
                        case IDPanel.RT_WIDTH:
                            return ListWidth;
                        case IDPanel.RT_HEIGHT:
                            return ListHeight;
                    }
                    break;

                case Glb.OBJ_GROUP:

                    switch (RType)
                    {
                        case IDPanel.RT_LEFT:
                            return (Groups[ObjIndex].GrpRect(PanMode)).Left;
                        case IDPanel.RT_TOP:
                            return (Groups[ObjIndex].GrpRect(PanMode)).Top;
                        case IDPanel.RT_WIDTH:
                            return (Groups[ObjIndex].GrpRect(PanMode)).Width;
                        case IDPanel.RT_HEIGHT:
                            return (Groups[ObjIndex].GrpRect(PanMode)).Height;
                    }
                    break;

                case Glb.OBJ_FIELD:
                    switch (RType)
                    {
                        case IDPanel.RT_LEFT:
                            return (Fields[ObjIndex].FldRect(PanMode)).Left;
                        case IDPanel.RT_TOP:
                            return (Fields[ObjIndex].FldRect(PanMode)).Top;
                        case IDPanel.RT_WIDTH:
                            return ((Fields[ObjIndex].FldRect(PanMode)).Width);
                        case IDPanel.RT_HEIGHT:
                            return (Fields[ObjIndex].FldRect(PanMode)).Height;
                    }
                    break;
            }

            return 0;
        }



        /// <summary>
        /// Changes one coordinate of an object and keeps the dependent objects consistent. Moving
        /// the list area carries its list columns and their groups, moving a group carries its
        /// fields, and changing a field can shift later list columns and grow the field's group.
        /// Nothing happens when ObjRect already reports NewValue. Otherwise the redraw flag is set
        /// before any branch runs, including branches that then change nothing.
        /// </summary>
        public void set_ObjRect(int ObjType, int ObjIndex, int RType, int PanMode, int NewValue)
        {
            int v,w;
            // delta is the signed change of the edited coordinate, used to carry other objects
            // along. It stays 0 when a branch does not set it, and the follow-up shifts then leave
            // positions where they are.
            int delta = 0;
            // r is a scratch rectangle reused for each read-modify-write through
            // FldRect/set_FldRect and GrpRect/set_GrpRect.
            Rect r = new Rect();

            // The comparison goes through the getter, so a combination the getter reports as 0 is
            // skipped when NewValue is 0.
            if (ObjRect(ObjType, ObjIndex, RType, PanMode) == NewValue)
                return;

            set_RD(true);
            bool GroupBoxAss;

            switch (ObjType)
            {
                case Glb.OBJ_RECT:

                    switch (RType)
                    {
                        case IDPanel.RT_WIDTH:
                            if (BoundRect != null)
                                BoundRect.Width = NewValue;
                            // se stiamo usando Ridisegno Dinamico si propaga la modifica in locale al panel manager, 
                            // anche se in questo momento la property modificata e' in uso lato server (ci sara' un successivo 
                            // messaggio col nuovo valore)
                            if (MainFrm.ParamsObj().UseRD3)
                            {
                                // The frame's width is updated locally, and each change in this
                                // block is reported to RD3Change with its own code.
                                Parent.Frames[FrIndex].Width = NewValue;
                                Parent.Frames[FrIndex].RD3Change(2);

                                //##0006933: [M28300-9] Minimo rilevato
                                if (Parent.Frames[FrIndex].MinWidth == Parent.Frames[FrIndex].MaxWidth && Parent.Frames[FrIndex].MinWidth !=0)
                                {
                                    // When the frame's minimum and maximum width are equal and
                                    // nonzero the width is pinned, so both limits follow the new
                                    // width. Example: min = max = 300 with NewValue 350 gives min
                                    // = max = 350. Limits that are 0 or that differ are left
                                    // alone.
                                    Parent.Frames[FrIndex].MinWidth = NewValue;
                                    Parent.Frames[FrIndex].MaxWidth = NewValue;
                                    Parent.Frames[FrIndex].RD3Change(4);
                                    Parent.Frames[FrIndex].RD3Change(6);
                                }
                            }
                            break;

                        case IDPanel.RT_HEIGHT:
                            if (BoundRect != null)
                                BoundRect.Height = NewValue;
                            // se stiamo usando Ridisegno Dinamico si propaga la modifica in locale al panel manager, 
                            // anche se in questo momento la property modificata e' in uso lato server (ci sara' un successivo 
                            // messaggio col nuovo valore)
                            if (MainFrm.ParamsObj().UseRD3)
                            {
                                // Height mirrors the width case, using the height limits and their
                                // own RD3Change codes.
                                Parent.Frames[FrIndex].Height = NewValue;
                                Parent.Frames[FrIndex].RD3Change(3);

                                //##0006933: [M28300-9] Minimo rilevato
                                if (Parent.Frames[FrIndex].MinHeight == Parent.Frames[FrIndex].MaxHeight && Parent.Frames[FrIndex].MinHeight !=0)
                                {
                                    Parent.Frames[FrIndex].MinHeight = NewValue;
                                    Parent.Frames[FrIndex].MaxHeight = NewValue;
                                    Parent.Frames[FrIndex].RD3Change(5);
                                    Parent.Frames[FrIndex].RD3Change(7);
                                }
                            }
                            break;
                    }
                    break;

                case Glb.OBJ_PANEL:

                    // List-area coordinates apply only in list mode. In any other mode the call
                    // returns here after set_RD has already run, and CalcLayout is not reached.
                    if (PanMode != Glb.PANEL_LIST) // il modo deve essere PM_LIST
                        return;

                    switch (RType)
                    {
                        case IDPanel.RT_LEFT:
                            // Unlike RT_TOP, a left change does not shift any fields or groups
                            // directly here.
                            ListLeft = NewValue;
                            RD3Change(PROP_LISTLEFT);
                            break;

                        case IDPanel.RT_TOP:
                            // Example: ListTop 100 set to 130 gives delta 30. Each field with both
                            // FLD_INLIST and FLD_LISTLIST then moves its list Top down by 30, for
                            // instance from 150 to 180.
                            delta = NewValue - ListTop;
                            ListTop = NewValue;
                            RD3Change(PROP_LISTTOP);

                            // prima di spostare campi e gruppi li scorro per controllare se ce ne sono
                            // di spostati con list->true e form->true 
                            for (v = 0; v < Fields.Length; v++) 
                            {
                                if (((Fields[v].Flags & Glb.FLD_INLIST) != 0) && ((Fields[v].Flags & Glb.FLD_LISTLIST) != 0)) //CQ 17998
                                {
                                    r = Fields[v].FldRect(PanMode);
                                    r.Top = r.Top + delta;
                                    Fields[v].set_FldRect(PanMode,r);
                                }
                            }
                            // A group moves when at least one field with both flags belongs to it.
                            // The break after the first match moves each group once, however many
                            // of its fields qualify.
                            for (v = 0; v < Groups.Length; v++) 
                            {
                                for (w = 0; w < Fields.Length; w++) 
                                {
                                    if (Fields[w].Group == v && ((Fields[w].Flags & Glb.FLD_INLIST) != 0) && ((Fields[w].Flags & Glb.FLD_LISTLIST) != 0)) //CQ 17998
                                    {
                                        r = Groups[v].GrpRect(PanMode);
                                        r.Top = r.Top + delta;
                                        if (PanMode == Glb.PANEL_LIST)
                                        {
                                            // Left is reduced by 20 when ShowRowSelector is on, as
                                            // before each list-mode set_GrpRect call in this
                                            // method.
                                            r.Left = r.Left - (ShowRowSelector ? 20 : 0);
                                        }
                                        Groups[v].set_GrpRect(PanMode,r);
                                        break;
                                    }
                                }
                            }
                            break;

                        // ListHeight is stored and reported. RT_WIDTH has no case for the panel,
                        // so a panel width change goes straight to the relayout below.
                        case IDPanel.RT_HEIGHT:
                            ListHeight = NewValue;
                            RD3Change(PROP_LISTHEIGHT);
                            break;
                    }
                    // Rearrangiamento dei campi e dei gruppi
                    CalcLayout();
                    ScrollRecBy(0, MainFrm);

                    break;

                case Glb.OBJ_GROUP:

                    // Indica se nel pannello c'e' almeno un campo in lista
                    GroupBoxAss = false;
                    if (PanMode == Glb.PANEL_LIST) // il modo deve essere PM_LIST
                    {
                        for (v = 0; v < Fields.Length; v++) 
                        {
                            if (Fields[v].Group == ObjIndex 
                                && ((Fields[v].Flags & Glb.FLD_INLIST) != 0) // il campo e' un campo da visualizzare list
                                && ((Fields[v].Flags & Glb.FLD_LISTLIST) == 0)) // Il campo e' visibile in lista ma non in form
                            {
                                GroupBoxAss = true;
                                break;
                            }
                        }
                    }
                    // In form mode the group's rectangle is always edited. In list mode it is
                    // edited only for a group holding a list field without FLD_LISTLIST, or for a
                    // height change; otherwise only the redraw flag changes.
                    if ((PanMode == Glb.PANEL_FORM) ||
                        (PanMode == Glb.PANEL_LIST && 
                           (GroupBoxAss || // cq 15537: e' un gruppo assoc 1-* o tall, trattare il gruppo come se fosse un foglio di lavoro
                            RType == IDPanel.RT_HEIGHT))) // CQ 11109
                    {
                        r = Groups[ObjIndex].GrpRect(PanMode);
                        switch (RType)
                        {
                            case IDPanel.RT_LEFT:
                                // Example: group Left 50 set to 80 gives delta 30. Below, every
                                // field of the group moves right by 30, so a field at 60 ends at
                                // 90 and keeps its offset from the group corner.
                                delta = NewValue - r.Left;
                                r.Left = NewValue;
                                break;

                            case IDPanel.RT_TOP:
                                delta = NewValue - r.Top;
                                r.Top = NewValue;
                                break;

                            case IDPanel.RT_WIDTH:
                                // Width and height record a delta as well, but they only resize
                                // the group; member fields are shifted only for left and top.
                                delta = NewValue - r.Width;
                                r.Width = NewValue;
                                break;

                            case IDPanel.RT_HEIGHT:
                                delta = NewValue - r.Height;
                                r.Height = NewValue;
                                break;
                        }
                        if (PanMode == Glb.PANEL_LIST)
                        {
                            r.Left = r.Left - (ShowRowSelector ? 20 : 0);
                        }
                        Groups[ObjIndex].set_GrpRect(PanMode, r);

                        // spostiamo anche i campi del gruppo con left e top rispetto all'angolo del gruppo
                        if (RType == IDPanel.RT_LEFT || RType == IDPanel.RT_TOP)
                        {
                            for (v = 0; v < Fields.Length; v++) 
                            {
                                if (Fields[v].Group == ObjIndex) 
                                {
                                    r = Fields[v].FldRect(PanMode);
                                    if (RType == IDPanel.RT_LEFT)
                                        r.Left = r.Left + delta;
                                    else
                                        r.Top = r.Top + delta;

                                    if (PanMode == Glb.PANEL_LIST)
                                    {
                                        r.Left = r.Left - (ShowRowSelector ? 20 : 0);
                                    }
                                    Fields[v].set_FldRect(PanMode,r);
                                }
                            }
                        }
                    }
                    break;

                case Glb.OBJ_FIELD:
                    // r starts as the field's rectangle in PanMode and is always written back
                    // below, even when no case changed it.
                    r = Fields[ObjIndex].FldRect(PanMode);
                    switch (RType)
                    {
                        case IDPanel.RT_LEFT:
                            // Left, top and height are edited in form mode, or in list mode for a
                            // field that is in the list but lacks FLD_LISTLIST. For a list field
                            // with FLD_LISTLIST they stay as they were and delta stays 0.
                            if (PanMode == Glb.PANEL_FORM || (PanMode == Glb.PANEL_LIST && 
                                ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                                ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) == 0))) //CQ 17998
                            {
                                delta = NewValue - r.Left;
                                r.Left = NewValue;
                            }
                            break;

                        case IDPanel.RT_TOP:
                            if (PanMode == Glb.PANEL_FORM || (PanMode == Glb.PANEL_LIST && 
                                ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                                ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) == 0))) //CQ 17998
                            {
                                delta = NewValue - r.Top;
                                r.Top = NewValue;
                            }
                            break;

                        case IDPanel.RT_WIDTH:
                            // Width is edited in every mode. It is the only case that sets delta
                            // for a list field with FLD_LISTLIST, so it is the change that drives
                            // the column shifts below. Example: width 100 set to 120 gives delta
                            // 20.
                            delta = NewValue - r.Width;
                            r.Width = NewValue;
                            break;

                        case IDPanel.RT_HEIGHT:
                            if (PanMode == Glb.PANEL_FORM || (PanMode == Glb.PANEL_LIST && 
                                ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                                ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) == 0))) //CQ 17998
                            {
                                delta = NewValue - r.Height;
                                r.Height = NewValue;
                            }
                            break;
                    }
                    // The row-selector reduction of Left is applied to this field's rectangle only
                    // for list fields without FLD_LISTLIST.
                    if (PanMode == Glb.PANEL_LIST && 
                        ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                        ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) == 0)) //CQ 17998
                    {
                        r.Left = r.Left - (ShowRowSelector ? 20 : 0);
                    }
                    Fields[ObjIndex].set_FldRect(PanMode,r);
                    
                    // For a list field with FLD_LISTLIST, every later field in the Fields array
                    // with both flags has its Left moved by delta. With the example above, a later
                    // column at Left 200 moves to 220. Array order, not the Left value, decides
                    // which fields move; fields before ObjIndex never move.
                    if (PanMode == Glb.PANEL_LIST && 
                        ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) 
                        && ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) != 0)) //CQ 17998
                    {
                        // spostiamo anche tutti gli altri campi che hanno left piu' grande di quello attuale	
                        // (piu' a destra) seguendo il movimento del campo attuale                      
                        for (v = ObjIndex + 1; v < Fields.Length; v++) 
                        {
                            if (((Fields[v].Flags & Glb.FLD_INLIST) != 0) && ((Fields[v].Flags & Glb.FLD_LISTLIST) != 0))//CQ 17998
                            {
                                r = Fields[v].FldRect(PanMode);
                                r.Left = r.Left + delta;
                                Fields[v].set_FldRect(PanMode,r);
                            }
                        }
                        // spostiamo allo stesso modo tutti i gruppi con left piu' grande del gruppo attuale
                        for (v = 0; v < Groups.Length; v++) 
                        {
                            // si prende il primo campo appartenente al gruppo								
                            for (w = ObjIndex + 1; w < Fields.Length; w++) 
                            {
                                // A group other than the edited field's own is shifted once,
                                // thanks to the break, when any field after ObjIndex with both
                                // flags belongs to it. The field's own group is handled separately
                                // below.
                                if (Fields[w].Group == v && Fields[ObjIndex].Group != v && ((Fields[w].Flags & Glb.FLD_INLIST) != 0) && ((Fields[w].Flags & Glb.FLD_LISTLIST) != 0))//CQ 17998
                                {
                                    r = Groups[v].GrpRect(PanMode);
                                    r.Left = r.Left + delta;
                                    if (PanMode == Glb.PANEL_LIST)
                                    {
                                            r.Left = r.Left - (ShowRowSelector ? 20 : 0);
                                    }
                                    Groups[v].set_GrpRect(PanMode,r);
                                    break;
                                }
                            }
                        }
                    }

                    // Se il campo appartiene ad un gruppo, se necessario si allarga il gruppo
                    if (Fields[ObjIndex].Group != -1)
                    {
                        // The field's own group is adjusted for the same RType. For a list field
                        // with FLD_LISTLIST it moves or grows by delta, which only the width case
                        // makes nonzero. Otherwise the group is only ever enlarged to contain the
                        // field, never shrunk.
                        r = Groups[Fields[ObjIndex].Group].GrpRect(PanMode);
                        switch (RType)
                        {
                            case IDPanel.RT_LEFT:

                                if ((PanMode == Glb.PANEL_LIST) && 
                                    ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                                    ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) != 0)) //CQ 17998
                                {
                                    r.Left = r.Left + delta;
                                }
                                else
                                {
                                    // FldRect is read again after the set_FldRect above, so this
                                    // check uses the field's new rectangle.
                                    if (Fields[ObjIndex].FldRect(PanMode).Left < r.Left)
                                    {
                                        r.Left = Fields[ObjIndex].FldRect(PanMode).Left;
                                    }
                                }
                                break;

                            case IDPanel.RT_TOP:

                                if ((PanMode == Glb.PANEL_LIST) && 
                                    ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                                    ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) != 0))//CQ 17998
                                {
                                    r.Top = r.Top + delta;
                                }
                                else
                                {
                                    if (Fields[ObjIndex].FldRect(PanMode).Top < r.Top)
                                    {
                                        r.Top = Fields[ObjIndex].FldRect(PanMode).Top;
                                    }
                                }
                                break;

                            case IDPanel.RT_WIDTH:

                                if ((PanMode == Glb.PANEL_LIST) && 
                                    ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                                    ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) != 0))//CQ 17998
                                {
                                    r.Width = r.Width + delta;
                                }

                                else if ((Fields[ObjIndex].FldRect(PanMode).Left + Fields[ObjIndex].FldRect(PanMode).Width) > (r.Left + r.Width))
                                {
                                    // Example: a group with Left 10 and Width 100 ends at 110. A
                                    // field at Left 50 with Width 80 ends at 130, so the group
                                    // Width becomes 120 to reach the same right edge.
                                    r.Width = Fields[ObjIndex].FldRect(PanMode).Left + Fields[ObjIndex].FldRect(PanMode).Width - r.Left;
                                }
                                break;

                            case IDPanel.RT_HEIGHT:

                                if ((PanMode == Glb.PANEL_LIST) 
                                    && ((Fields[ObjIndex].Flags & Glb.FLD_INLIST) != 0) && 
                                    ((Fields[ObjIndex].Flags & Glb.FLD_LISTLIST) != 0))//CQ 17998
                                {
                                    r.Height = r.Height + delta;
                                }
                                else if ((Fields[ObjIndex].FldRect(PanMode).Top + Fields[ObjIndex].FldRect(PanMode).Height) > (r.Top + r.Height))
                                {
                                    // The bottom edge follows the same rule: Height becomes the
                                    // field's bottom minus the group Top when the field reaches
                                    // further down.
                                    r.Height = Fields[ObjIndex].FldRect(PanMode).Top + Fields[ObjIndex].FldRect(PanMode).Height - r.Top;
                                }
                                break;
                        }
                        if (PanMode == Glb.PANEL_LIST)
                        {
                            r.Left = r.Left - (ShowRowSelector ? 20 : 0);
                        }
                        Groups[Fields[ObjIndex].Group].set_GrpRect(PanMode, r);
                    }
                    break;
            }
        }

        public bool EnableInsertWhenLocked() 
        { 
	        return iEnableInsertWhenLocked; 
        }

        public void set_EnableInsertWhenLocked(bool NewValue) 
        { 
	        if (iEnableInsertWhenLocked != NewValue) 
	        {
		        iEnableInsertWhenLocked= NewValue; 
		        set_RD(true); 
		        RD3Change(PROP_ENABLEINSERTWHENLOCKED);
	        }
        }

        public bool EnableMultipleSel() 
        { 
            return iEnableMultipleSel; 
        }

        public void set_EnableMultipleSel(bool NewValue) 
        { 
	        if (EnableMultipleSel() != NewValue) 
	        {
		        // Disabling first hides the multiple selection, and this must happen while
		        // iEnableMultipleSel is still true, because set_ShowMultipleSel returns at once
		        // when multiple selection is disabled.
		        if (NewValue == false)
			        set_ShowMultipleSel(false);

		        iEnableMultipleSel= NewValue; 
		        set_RD(true); 
		        RD3Change(PROP_ENABLEMSEL);
	        }
        }
        public bool ShowMultipleSel() 
        {
           return ShowMultipleSel(true); 
        }

        /// <summary>
        /// With flCheckLayout false, the stored flag is returned as long as multiple selection is
        /// enabled. With true, the panel must also be in list mode, so in form mode the result is
        /// false.
        /// </summary>
        public bool ShowMultipleSel(bool flCheckLayout) 
        {
	        if (EnableMultipleSel()) 
	        {
		        if (!flCheckLayout)
			        return iShowMultipleSel;

		        if (PanelMode == Glb.PANEL_LIST)
			        return iShowMultipleSel;
	        }
	        return false;
        }

        public void set_ShowMultipleSel(bool NewValue) 
        { 
           set_ShowMultipleSel(NewValue, false); 
        }

        public void set_ShowMultipleSel(bool NewValue, bool UserOperation) 
        {
            // The early exit compares against the layout-checked getter. Outside list mode
            // ShowMultipleSel() is false, so a request to hide is ignored there, while a request
            // to show goes on to the event.
            if (!EnableMultipleSel() || NewValue == ShowMultipleSel())
                return;

            IDVariant pvCancel = new IDVariant(false);
            if (MainFrm != null)
                MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 63, "IDPanel.OnShowMultipleSelection", "Panel " + GetDTTCaption() + ": fire OnShowMultipleSelection event");
            // The parent's handler receives the new value, a cancel flag that starts false, and
            // whether the user caused the change. Setting the flag keeps the old value.
            Parent.OnShowMultipleSelection(this, new IDVariant(NewValue), pvCancel, new IDVariant(UserOperation));

            if (pvCancel.isFalse())
                iShowMultipleSel = NewValue;
            else
            {
                if (MainFrm != null)
                    MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 77, "IDPanel.OnShowMultipleSelection", "Panel " + GetDTTCaption() + ": ShowMultipleSelection canceled");
                    
            }
	        // The redraw and the RD3 property change are issued whether or not the change was
	        // cancelled.
	        set_RD(true);
	        RD3Change(PROP_SHOWMSEL);
        }

        public bool ActiveMultipleSel() 
        { 
	        // The active state counts only when multiple selection is enabled and the panel is in
	        // list mode, whatever iActiveMultipleSel holds.
	        return EnableMultipleSel() && iActiveMultipleSel && PanelMode == Glb.PANEL_LIST;
        }

        public void set_ActiveMultipleSel(bool NewValue) 
        { 
	        // The comparison uses the effective value, and only set_RD follows; no RD3Change call
	        // is made for this property.
	        if (EnableMultipleSel() && NewValue != ActiveMultipleSel()) 
	        {
		        iActiveMultipleSel= NewValue; 
		        set_RD(true);
	        }
        }

        public bool SelectAllOnlyVisible() 
        {
	        return iSelectAllOnlyVisible;
        }

        public void set_SelectAllOnlyVisible(bool NewValue) 
        { 
	        if (SelectAllOnlyVisible() != NewValue) 
	        {
		        // Unlike the other setters here, this one reports the change through RD3Change
		        // without calling set_RD.
		        iSelectAllOnlyVisible= NewValue; 
		        RD3Change(PROP_SELECTALL);
	        }
        }

        public bool IsRowSelected() 
        {
	        return IsRowSelected(-1); 
        }

        /// <summary>
        /// NumRow is a 1-based record number, and -1 means the row under the list cursor. The
        /// result is false for rows at 0 or below, for DO rows beyond RecordCount or without a
        /// document, and when reading throws.
        /// </summary>
        public bool IsRowSelected(int NumRow) 
        {
	        try
	        {
		        // Se NumRow==-1 si prende la riga visualizzata (la riga del cursore in lista)
		        if (NumRow == -1) 
		        {
			        // While a row is being validated, ValidatingRow takes the place of AttR as the
			        // offset from the first visible record. If GetAttRecNumber is below 1, NumRow
			        // stays -1 and the result is false. Example: first visible record 11 with
			        // offset 2 gives row 13.
			        if (ValidatingRow != -1)
			        {
				        if (Queries[0].GetAttRecNumber() >= 1)
					        NumRow = Queries[0].GetAttRecNumber()+ValidatingRow;
			        }
			        else
				        NumRow = Queries[0].GetAttRecNumber()+ AttR;	
		        }

		        // Outside DO, SelectedRows is zero-based, so record NumRow is read at index NumRow
		        // - 1.
		        if (NumRow > 0)
		        {
			        // Se si è in DO, il dato è il valore DOCollection.Selected relativo al documento 
			        if (IsDO())
			        {
				        if (NumRow <= Queries[0].RecordCount() && Queries[0].IDColl != null)
				        {
					        // The collection is positioned in UI mode, which is switched on only
					        // for the lookup and switched back off if it was off, so the caller's
					        // mode is preserved.
					        bool OldUIMode= Queries[0].IDColl.UIMode();
					        if (!OldUIMode)
						        Queries[0].IDColl.set_UIMode(true);
					        Queries[0].IDColl.set_AbsolutePosition(NumRow);
					        IDDocument Obj = Queries[0].IDColl.GetAt();
					        if (!OldUIMode)
						        Queries[0].IDColl.set_UIMode( false);
					        if (Obj != null)
						        return Obj.Selected();
				        }
			        }
			        else
				        return this.SelectedRows[NumRow - 1];
		        }
	        }
	        catch (Exception e)
	        {
		        if (MainFrm != null)
			        MainFrm.DTTObj.AddMsg(1, iGuid, 191, "IDPanel.IsRowSelected", "Panel " + GetDTTCaption() + ": can't read the " + (NumRow != -1 ? "row " + NumRow : "current row") + " selected property - " + e.Message);
	        }

	        return false;
        }

        public void SetRowSelected(bool sel)
        {
	        SetRowSelected(sel, -1, true);
        }

        public void SetRowSelected(bool sel, int NumRow) 
        { 
	        SetRowSelected(sel, NumRow, true); 
        }

        /// <summary>
        /// Changes the selection of one record, firing the selection-change event first; rd3
        /// decides whether a "mulsel" event for that row is queued. Nothing happens when the row
        /// already has the requested state or resolves to 0 or less.
        /// </summary>
        public void SetRowSelected(bool sel, int NumRow, bool rd3)
        {
	        try
	        {
		        // Se NumRow==-1 si prende la riga visualizzata (la riga del cursore in lista)
		        if (NumRow == -1) 
		        {
			        if (ValidatingRow != -1)
			        {
				        if (Queries[0].GetAttRecNumber() >= 1)
					        NumRow = Queries[0].GetAttRecNumber()+ValidatingRow;
			        }
			        else
				        NumRow = Queries[0].GetAttRecNumber()+ AttR;	
		        }

		        if (NumRow > 0 && IsRowSelected(NumRow) != sel) 
		        {
			        IDVariant flCancel = new IDVariant(0L);
			        // The handler may set flCancel. Only while it stays false is the new state
			        // stored: in the document's Selected flag for DO panels, or in SelectedRows
			        // otherwise.
			        FireOnChangeSelection(NumRow, sel, false, false, flCancel);
			        if (flCancel.isFalse() == true)
			        {
				        // Se si è in DO, il dato è il valore DOCollection.Selected relativo al documento 
				        if (IsDO())
				        {
					        if (NumRow <= Queries[0].RecordCount() && Queries[0].IDColl != null)
					        {
						        bool OldUIMode= Queries[0].IDColl.UIMode();
						        if (!OldUIMode)
							        Queries[0].IDColl.set_UIMode(true);
						        Queries[0].IDColl.set_AbsolutePosition(NumRow);
						        IDDocument Obj = Queries[0].IDColl.GetAt();
						        if (!OldUIMode)
							        Queries[0].IDColl.set_UIMode(false);
						        if (Obj != null)
							        Obj.set_Selected(sel);
					        }
				        }
				        else
					        this.SelectedRows[NumRow - 1]= sel;
			        }
			        // The queued event carries the state the row actually ends in: sel when
			        // accepted, or the opposite, which is the unchanged old state, when cancelled.
			        if (rd3)
			        {
				        RD3Event rd3Event= MainFrm.RD3AddEvent("mulsel", GetRD3Ident());
				        rd3Event.SetAttribute("row",NumRow.ToString());
				        if (flCancel.isFalse())
					        rd3Event.SetAttribute("value",(sel?"1":"0"));
				        else
					        rd3Event.SetAttribute("value",(!sel?"1":"0"));
			        }
                    // The row's slot on the visible page is NumRow minus the first visible record
                    // number. The slot is marked for redraw only when it lies in 0..NumRows-1,
                    // whether cancelled or not. Example: first visible 11 and NumRows 10 mark slot
                    // 4 for row 15, and nothing for row 25.
                    if (NumRow - Queries[0].GetAttRecNumber() >= 0 && NumRow - Queries[0].GetAttRecNumber() < NumRows)
				        this.RDRowSel[NumRow - Queries[0].GetAttRecNumber()]= true;
		        }
	        }
	        catch (Exception e)
	        {
                if (MainFrm != null)
                    MainFrm.DTTObj.AddMsg(1, iGuid, 192, "IDPanel.SetRowSelected", "Panel " + GetDTTCaption() + ": can't " + (sel ? "select" : "deselect") + " the " + (NumRow != -1 ? "row " + NumRow : "current row") + " - " + e.Message);
	        }
        }

        /// <summary>
        /// sel 1 asks to toggle each row, 0 to clear each row, and any other value to select each
        /// row. One "mulsel" event with row -1 carries the request as a whole. Rows are then
        /// changed locally without their own events, and a per-row event is queued only where the
        /// resulting state differs from the requested one, because the row was outside the window
        /// or the change was cancelled.
        /// </summary>
        public void ChangeSelection(int sel)
        {
	        RD3Event rd3Event= MainFrm.RD3AddEvent("mulsel", GetRD3Ident());
	        rd3Event.SetAttribute("row", "-1");
	        rd3Event.SetAttribute("value",sel.ToString());

	        // Tutto in locale
	        for (int t=1 ; t<=Queries[0].RecordCount() ; t++)
	        {
		        // For toggling, val is computed from the state before the change.
		        bool val= (sel==1 ? !IsRowSelected(t) : (sel==0 ? false : true));
		        // With SelectAllOnlyVisible set, only the visible window changes: from
		        // ActualPosition() - AttR through NumRows records. Example: ActualPosition 15,
		        // AttR 4 and NumRows 10 cover records 11 to 20.
		        if (!this.SelectAllOnlyVisible() || (t >= this.ActualPosition() - this.AttR && t < this.ActualPosition() - this.AttR + this.NumRows))
			        this.SetRowSelected(val, t, false);

		        if (val != IsRowSelected(t))
		        {
			        RD3Event rd3Event1= MainFrm.RD3AddEvent("mulsel", GetRD3Ident());
			        rd3Event1.SetAttribute("row",t.ToString());
			        rd3Event1.SetAttribute("value",(IsRowSelected(t)?"1":"0"));
		        }
	        }

            IDVariant flCancel = new IDVariant(0L);
            // A single selection-change event for row -1 closes the operation, and its cancel flag
            // is not checked afterwards.
            FireOnChangeSelection(-1, false, true, false, flCancel);

            // mettiamo tutte le righe a true
            SetRDRowSel(-1, true);
        }

        /// <summary>
        /// Deletes every selected row, then restores the view near the previous position. DO panels
        /// mark the selected documents deleted and, for a master DO, save the collection, undoing
        /// the marks when saving fails. Other panels delete record by record through DeleteRecord.
        /// </summary>
        public void MultipleDelete(WebEntryPoint w) 
        {
	        // memorizza posizione record corrente
	        int CurPos = Queries[0].GetAttRecNumber();
	        // CurPos and AttRecPos keep the first visible record and the cursor offset, because
	        // the loops below scroll and move AttR.
	        int AttRecPos = AttR;

	        // Delete fatta direttamente sugli oggetti DO
	        if (IsDO())
	        {
		        // Deleta i DO selezionati
		        IDCollection Coll = Queries[0].IDColl;
		        if (Coll != null)
		        {
			        if (MainFrm.ParamsObj().UseRD3)
				        Parent.RemovePanelTempMsg(this);

			        // t counts every document in collection order, selected or not. It is passed
			        // to UpdateIMDB and held in ValidatingRow while BeforeDelete fires, so
			        // IsRowSelected and SetRowSelected called with -1 during the event resolve to
			        // that offset.
			        int t= 0;
			        foreach (IDDocument doc in Coll.GetCollection())
			        {
				        if (doc.Selected())
				        {
					        Queries[0].UpdateIMDB(t, true, false, true);
                            ValidatingRow = t; 
                            IDVariant flCancel = new IDVariant();
                            FireBeforeDelete(flCancel);
					        if (flCancel.isTrue())
                            {
                                if (MainFrm != null)
                                    MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, 79, "IDPanel.DeleteRecord", "Panel " + GetDTTCaption() + ": record delete canceled");	
                            }
                            else
                                doc.set_Deleted(true);
				        }
				        t++;
			        }
                    // ValidatingRow goes back to -1 so that later row lookups use AttR again.
                    ValidatingRow = -1;
			        // Solo se panel manager, fa la delete su db
			        if (Queries[0].IsMasterDO)
			        {
				        bool OK;
				        try
				        {
					        // A save that throws counts as a failed save.
					        OK= Coll.SaveToDB();
				        }
				        catch (Exception)
				        {
					        OK= false;
				        }
				        if (OK)
				        {
					        if (Queries[0].DocTempl != null)
						        Coll.PurgeDeleted();
				        }
				        else // ripristina
				        {
					        // On failure, deleted documents are made visible so the walk can reach
					        // them. Each one that is still selected is undeleted, and the deleted
					        // view is switched off again afterwards.
					        Coll.set_ShowDeleted(true);
					        Coll.MoveFirst();
					        while (Coll.GetAt() != null)
					        {
						        IDDocument Doc= Coll.GetAt();
						        if (Doc.Selected())
							        Doc.set_Deleted(false);
						        Coll.MoveNext();
					        }
					        Coll.set_ShowDeleted(false);
				        }
			        }
		        }
		        ScrollRecTo(CurPos, w);
	        }

	        // Delete fatta sul DB
	        else
	        {
		        for (int n = 0; n < SelectedRows.Length; n++) 
		        {
			        if (SelectedRows[n])
			        {
				        // Each selected record is scrolled to the top row and made current with
				        // AttR 0 before DeleteRecord. A successful delete decrements n, so the
				        // same index is checked again on the next pass.
				        ScrollRecTo(n+1, w);	// porta il record alla prima riga
				        AttR= 0;
				        Queries[0].UpdateIMDB(AttR, true, false, true);
				        if (DeleteRecord(w, true))
					        n--;
			        }
		        }
	        }

            if (SortingList != null && SortingList.Count > 0)
                EnableSorting(); 

	        ClearRD3Cache();

	        AttR= AttRecPos;

	        // controlla se si sta cancellando l'ultimo record di db
	        int i1= CurPos;
	        int i2= Queries[0].RecordCount();
	        // If the saved page would reach past the last record, it is pulled back so that it
	        // ends on the last record. Example: 25 records, NumRows 10 and CurPos 20 give CurPos
	        // 16, showing records 16 to 25.
	        if (i1+NumRows >= i2) 
		        CurPos= i2-NumRows+1;

	        ScrollRecTo(CurPos, w);
	        i1= Queries[0].GetAttRecNumber();
	        i2= Queries[0].RecordCount();
	        // When the page starts at record 1 and the restored cursor offset is at or past the
	        // record count, the input moves to the last record, at offset count - 1.
	        if (i1==1 && AttR>=i2)
		        SetInput(i2-1, FocusedColumn(), (int) EFocusPriority.PRIO_SET, false);
	        
	        Queries[0].UpdateIMDB(AttR, true, false, true) ;

	        SetInfoMessage(w.RTCObj.GetConst("108F1F2C-659E-4780-91F3-776EFC76C7F9","Le righe selezionate sono state cancellate come richiesto."));

	        // The delete sound plays only for panels not on IMDB, and among those only for non-DO
	        // or master DO panels.
	        if (IsIMDB()==false)
	        {
                // CQ53585
                // Se si tratta di DO lavoro collegato a IMDB (reporting) non riprodurre il "delete". E’ lo stesso comportamento 
                // di C++ dove se si tratta di un DO non si riproduce il "delete" mentre se non è un DO non dovrebbe nemmeno
                // entrare perché "IsIMDB()==false".
                if (!IsDO() || Queries[0].IsMasterDO)
		            MainFrm.SoundAction("play", "delete");
	        }			
	        UpdateDynRows(Queries[0].RecordCount());
        }

        /// <summary>
        /// Copies the selected rows into new rows. It refuses to run while Status() is PS_DATA,
        /// logging a warning instead.
        /// </summary>
        public void MultipleDuplicate(WebEntryPoint w) 
        {
            if (Status() == Glb.PS_DATA)             
            {
                if (MainFrm != null)
                    MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN, iGuid, 193, "IDPanel.MultipleDuplicate", "Panel " + GetDTTCaption() + ": duplicate not done (status = UPDATED)");
                return;
            }
	        if (!IsDO())
	        {
		        ArrayList mulvalues = new ArrayList();
		        for (int n = 0; n < SelectedRows.Length; n++) 
		        {
			        if (SelectedRows[n])
			        {
				        ArrayList rowValues = new ArrayList();
				        mulvalues.Add(rowValues);
				        // trovatoStr ensures that, per row, only the first character-class key
				        // field gets the " (Copy)" suffix.
				        bool trovatoStr= false;
				        for (int t=0 ; t<UMaster() ; t++)
				        {
					        // Unbound fields and the auto-increment field get an empty value, so
					        // each row list keeps exactly one entry per master field, in
					        // MasterFields order, as the copy loop below expects.
					        if (MasterFields[t].Unbound==false && MasterFields[t].Index != Queries[0].AIFieldIndex)
					        {
						        // The query is scrolled to record n + 1 before each value is read.
						        // The value comes from the IMDB data source when one is set,
						        // otherwise from the recordset, and becomes an empty value when
						        // that read throws.
						        Queries[0].ScrollTo(n + 1);
						        IDVariant value;
						        if (Queries[0].IMDBDataSource > -1)
						        {
							        value= IMDB.Value(Queries[0].IMDBDataSource, MasterFields[t].GetIMDBIdx(), 0);
						        }
						        else
						        {
							        try
							        {
								        value= Queries[0].RS.Get(MasterFields[t].GetRSIdx(Queries[0].RS));
							        }
							        catch (Exception)
							        {
								        value= new IDVariant();
							        }
						        }
						        // The suffix is added only when MaxLength leaves room for its 7
						        // characters. Example: with MaxLength 20, key "AB12" (4
						        // characters) becomes "AB12 (Copy)", while a 15-character key is
						        // copied unchanged.
						        if (!trovatoStr && (MasterFields[t].Flags & Glb.FLD_ISKEY) != 0 && Glb.ClassDT(MasterFields[t].DataType)==Glb.DTC_CHAR && MasterFields[t].MaxLength >= (value.stringValue().Length + 7))
						        {
							        trovatoStr= true;
							        rowValues.Add(new IDVariant(value + " (Copy)"));
						        }
						        else
							        rowValues.Add(value);
					        }
					        else
						        rowValues.Add(new IDVariant());
				        }
			        }
		        }
                if (MainFrm.ParamsObj().PanelInsertMaxScroll)
                    ScrollRecTo(int.MaxValue, MainFrm);
                else
                {
                    // Without PanelInsertMaxScroll, the page is scrolled so the new rows fit at
                    // its bottom. Example: 20 records, 3 copies and NumRows 10 scroll to record
                    // 14, showing 14 to 23, where 21 to 23 are empty.
                    if (Queries[0].RecordCount() + mulvalues.Count > NumRows)
                        ScrollRecTo(Queries[0].RecordCount() + mulvalues.Count + 1 - NumRows, w);
                    else
                        ScrollRecTo(0, w);
                }
                // rec is the page offset of the first row after the last record, clamped to
                // 0..NumRows-1. With the example above, 20 - 14 + 1 = 7, which is the row of
                // record 21.
                int rec = Queries[0].RecordCount() - Queries[0].GetAttRecNumber() + 1;
                if (rec < 0)
                    rec = 0;
                if (rec > NumRows - 1)
                    rec = NumRows - 1;		// Right Justified
		        AttR= rec;
		        Queries[0].UpdateIMDB(AttR, true, true, true);
		        SetInput();
		        int k= 1;
		        foreach (ArrayList values in mulvalues)
		        {
			        int t= 0;
			        foreach (IDVariant value in values)
			        {
				        // Copy k goes into row AttR + k - 1 through SetNewValue, field by field in
				        // MasterFields order.
				        MasterFields[t].bValues(AttR + k - 1).SetNewValue(value);
				        t++;
			        }
			        // Copying stops at the last visible row. Any copies left over are dropped, and
			        // a warning logs how many were done.
			        if (AttR + k - 1 == NumRows - 1)
			        {
				        if (mulvalues.Count != k)
				        {
                            if (MainFrm != null)
                                MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_WARN, iGuid, 194, "IDPanel.MultipleDuplicate", "Panel " + GetDTTCaption() + ": can't duplicate all rows because there are not enough empty rows in the panel (" + mulvalues.Count + " rows to be duplicated and only " + k + " duplicated)");
					        break;
				        }
			        }
			        k++;
		        }

		        Queries[0].UpdateIMDB(AttR, true, true, true);
		        SetModified(w);
		        ReValidate();
	        }
	        else
	        {
                if (MainFrm.ParamsObj().PanelInsertMaxScroll)
                    ScrollRecTo(int.MaxValue, MainFrm);
                else
                {
                    // Seleziona dai doc selezionati quelli da duplicare
                    int selDoc = 0;
                    // In DO mode the number of selected documents feeds the same scroll
                    // arithmetic. The count is taken with UIMode on, and UIMode is left off
                    // afterwards.
                    if (Queries[0].IDColl != null)
                    {
                        Queries[0].IDColl.set_UIMode(true);
                        Queries[0].IDColl.MoveFirst();
                        while (Queries[0].IDColl.GetAt() != null)
                        {
                            IDDocument Obj = Queries[0].IDColl.GetAt();
                            if (Obj.Selected())
                                selDoc++;
                            Queries[0].IDColl.MoveNext();
                        }
                        Queries[0].IDColl.set_UIMode(false);
                    }
                    if (Queries[0].RecordCount() + selDoc > NumRows)
                        ScrollRecTo(Queries[0].RecordCount() + selDoc + 1 - NumRows, MainFrm);
                }
		        int rec = Queries[0].RecordCount() - Queries[0].GetAttRecNumber() + 1;
                if (rec < 0)
                    rec = 0;
                if (rec > NumRows - 1)
                    rec = NumRows - 1;		// Right Justified
		        AttR= rec;
		        Queries[0].UpdateIMDB(AttR, true, true, true);
		        SetInput();
		        IDCollection Coll= Queries[0].IDColl;
		        if (Coll != null)
		        {
			        Coll.set_UIMode(true);
			        Coll.MoveFirst();
			        while (Coll.GetAt() != null)
			        {
				        IDDocument Obj= Coll.GetAt();
				        if (Obj.Selected())
				        {
					        // Each selected document is duplicated and added to the collection. An
					        // exception from Add is ignored and the walk goes on.
					        IDDocument newdoc= Obj.Duplicate(9999);
					        try
					        {
						        Coll.Add(newdoc);
					        }
					        catch (Exception)
					        {
					        }
				        }
				        Coll.MoveNext();
			        }
			        Coll.set_UIMode(false);
		        }
	        }
        }

        /// <summary>
        /// Advanced tab order counts as enabled only when both the list and the form arrays exist.
        /// SetTabOrder creates each array on first use, so setting up a single mode is not enough.
        /// </summary>
        public bool IsAdvTabOrderEnabled()
        {
            if (FormTabOrder == null || ListTabOrder == null)
                return false;

            return true;
        }

        /// <summary>
        /// Records that position TabOrder in the given mode holds the field whose Index is
        /// FldIndex; any mode other than form writes the list array. A new array gets UFields() + 1
        /// entries.
        /// </summary>
        public void SetTabOrder(int FldIndex, int TabOrder, int PanMode)
        {
            if (PanMode == Glb.PANEL_FORM)
            {
                if (FormTabOrder == null)
                    FormTabOrder = new int[UFields() + 1];
                FormTabOrder[TabOrder] = FldIndex;
            }
            else
            {
                if (ListTabOrder == null)
                    ListTabOrder = new int[UFields() + 1];
                ListTabOrder[TabOrder] = FldIndex;
            }
        }

        /// <summary>
        /// Maps a tab position to the field Index at that position; the parameter is a position
        /// despite its name. Without advanced tab order the value is returned unchanged.
        /// </summary>
        public int GetTabOrderFieldIdx(int FldIndex, int PanMode)
        {
            if (IsAdvTabOrderEnabled())
            {
                if (PanMode == Glb.PANEL_FORM)
                    return FormTabOrder[FldIndex];
                else
                    return ListTabOrder[FldIndex];
            }
            return FldIndex;
        }


        /// <summary>
        /// Reverse lookup: scans the mode's array for the field Index and returns its position, or
        /// the array length when the Index is absent. Without advanced tab order the value is
        /// returned unchanged.
        /// </summary>
        public int GetFieldIdxTabOrder(int FldIndex, int PanMode)
        {
            if (IsAdvTabOrderEnabled())
            {
                int fieldIdx = 0;
                for (fieldIdx = 0; fieldIdx < (PanMode == Glb.PANEL_LIST ? ListTabOrder.Length : FormTabOrder.Length); fieldIdx++)
                {
                    if ((PanMode == Glb.PANEL_LIST ? ListTabOrder[fieldIdx] : FormTabOrder[fieldIdx]) == FldIndex)
                        break;
                }
                return fieldIdx;
            }
            else
                return FldIndex;
        }

        /// <summary>
        /// Builds both arrays from the Fields order. Field 0 and every field shown in list or form
        /// take the first positions, then the remaining fields follow. Example: fields 0 hidden, 1
        /// shown, 2 hidden and 3 shown get positions 0, 1, 3 and 2. Both modes get the same order,
        /// since either visibility flag counts in each.
        /// </summary>
        public void InitTabOrder()
        {
            for (int panMode = Glb.PANEL_LIST; panMode <= Glb.PANEL_FORM; panMode++)
            {
                int tabOrder = 0;
                for (int i = 0; i < Fields.Length; i++) 
                {
                    if (i == 0 || 
                        (Fields[i].Flags & Glb.FLD_INLIST) != 0 || 
                        (Fields[i].Flags & Glb.FLD_INFORM) != 0) 
                    {
                        SetTabOrder(Fields[i].Index, tabOrder++, panMode);
                    }
                }
                for (int i = 1; i < Fields.Length; i++) 
                {
                    if ((Fields[i].Flags & Glb.FLD_INLIST) == 0 && 
                        (Fields[i].Flags & Glb.FLD_INFORM) == 0) 
                    {
                        SetTabOrder(Fields[i].Index, tabOrder++, panMode);
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers tab positions per mode into 0..n-1 without gaps, keeping the current relative
        /// order. Visible fields, plus field 0, are insertion-sorted by their current position, and
        /// hidden fields follow in array order. Example: current positions 0, 5 and 2 for three
        /// visible fields become 0, 2 and 1.
        /// </summary>
        public void VerifyTabOrder()
        {
            for (int panMode = Glb.PANEL_LIST; panMode <= Glb.PANEL_FORM; panMode++)
            {
                List<PField> tabOrderFields = new List<PField>();
                List<PField> invTabOrderFields = new List<PField>();
                for (int i = 0; i < Fields.Length; i++) 
                {
                    if (i == 0 || 
                        (Fields[i].Flags & Glb.FLD_INLIST) != 0 || 
                        (Fields[i].Flags & Glb.FLD_INFORM) != 0) 
                    {
                        int idx = 0;
                        for (; idx < tabOrderFields.Count; idx++)
                        {
                            // The break on a strictly greater position places a field after others
                            // with the same position, so ties keep the Fields order. Every
                            // position is read before any is written, because SetTabOrder runs
                            // only once the list is complete.
                            if (GetFieldIdxTabOrder(tabOrderFields[idx].Index, panMode) > GetFieldIdxTabOrder(Fields[i].Index, panMode))
                                break;
                        }
                        tabOrderFields.Insert(idx, Fields[i]);
                    }
                    else
                    {
                        invTabOrderFields.Add(Fields[i]);
                    }
                }
                tabOrderFields.AddRange(invTabOrderFields);
                for (int i = 0; i < tabOrderFields.Count; i++) 
                {
                    SetTabOrder(tabOrderFields[i].Index, i, panMode);
                }
            }
        }

        /// <summary>
        /// These overloads default to no target field (-1) and list mode.
        /// </summary>
        public void MoveField(int FldIndex)
        {
            MoveField(FldIndex, -1, Glb.PANEL_LIST);
        }

        public void MoveField(int FldIndex, int BeforeFieldIndex)
        {
            MoveField(FldIndex, BeforeFieldIndex, Glb.PANEL_LIST);
        }
    }

}
