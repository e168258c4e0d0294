/*
 * Builds and lays out a panel's fields, pages, groups and queries. SetSize allocates each
 * collection and links every element back to this panel. SetRect, SetNumRow and the value-list
 * setters then fill in geometry and per-field data, and the accessors expose counts and elements.
 * CalcLayout uses that data to place the list columns, work out the number of visible rows, and
 * resize every per-row buffer, error array and selection array to that count. NumRows is shared
 * state: the value-list methods walk exactly that many row buffers.
 */
namespace com.obrivia.ids {
using System;
using System.Collections;

//////////////////////////////////////////////////////////////////////////////
//	Panel class																//
//////////////////////////////////////////////////////////////////////////////

public sealed partial class IDPanel : com.obrivia.ids.WebFrame {

	/// <summary>
	/// The Rect is routed by ObjType: -2 becomes the panel bounds and the remembered resize size, 2
	/// and 1 go to the field or group at ObjIndex, and -1 stores the list area and resize modes and
	/// flags the list properties for redraw. Any other ObjType is ignored.
	/// </summary>
	public void SetRect(int ObjType, int ObjIndex, int PropType, int Left, int Top, int Width, int Height, int vHResMode, int vVResMode)
	{
		Rect r = new Rect();
		r.Left = Left;
		r.Width = Width;
		r.Height = Height;

		r.Top = Top;

		switch(ObjType)
		{
		case -2:
			BoundRect = r;
			LastResizeHeight = r.Height;
			LastResizeWidth = r.Width;
			break;
		case 2:
			Fields[ObjIndex].SetRect(PropType, r, vHResMode, vVResMode);
			break;
		case 1:
			Groups[ObjIndex].set_GrpRect(PropType, r);
			break;
		case -1:
			ListLeft = r.Left;
			ListTop = r.Top;
			ListWidth = r.Width;
			ListHeight = r.Height;
            HListResizeMode = vHResMode;
            VListResizeMode = vVResMode;
			RD3Change(19);
			RD3Change(20);
			RD3Change(21);
			RD3Change(22);
			RD3Change(25);
			RD3Change(24);
			break;
		}
	}

	/// <summary>
	/// Replaces the whole array for ObjType with Size new elements, each knowing its index and
	/// parent, so elements created earlier are dropped. Size 0 yields an empty array.
	/// </summary>
	public void SetSize(int ObjType, int Size)
	{
		int i;

		switch(ObjType)
		{
		case 2:
			Fields = new PField[Size];
			break;
		case 0:
			Pages = new PPage[Size];
			break;
		case 1:
			Groups = new PGroup[Size];
			break;
		case 3:
			Queries = new PQuery[Size];
			break;
		}

		for(i = 0; i < Size; i++)
		{	
			switch(ObjType)
			{
			case 2:
				Fields[i] = new PField();	
				Fields[i].Index = i;
				Fields[i].Parent = this;
				Fields[i].iMultiSelectionComboBox = MainFrm.ParamsObj().MultiSelectionComboBox;
				break;
			case 0:
				Pages[i] = new PPage();
				Pages[i].Index = i;
				Pages[i].Parent = this;
				break;
			case 1:
				Groups[i] = new PGroup();
				Groups[i].Index = i;
				Groups[i].Parent = this;
				Groups[i].Collapsible = MainFrm.ParamsObj().UseCollapsableGroups;
				break;
			case 3:
				Queries[i] = new PQuery();
				Queries[i].Index = i;
				Queries[i].Parent = this;
				break;
			}
		}
		
		// Only the first query of a mobile panel gets the larger fetch limit.
		if(MainFrm.IsMobile() && (ObjType == 3))
		{
			Queries[0].MaxRows = 1000; // JIDS-3440 increase to maximum fetched on a mobile panel
		}
	}

	/// <summary>
	/// Only Index -1 is handled; any other index does nothing.
	/// </summary>
	public void set_SetString(int Index, String Value)
	{
	    if (Index == -1)
	    {
	        MasterRowName = Value;
	    }
	}

	/// <summary>
	/// PanMode 0 reads the list design rect and any other value reads the form rect. RType 0-3
	/// picks Left, Top, Width or Height; any other RType returns an empty IDVariant.
	/// </summary>
	public IDVariant get_FieldDesignRect(int ObjIndex, int PanMode, int RType) {
		PField fld = Fields[ObjIndex];
		Rect r;
		if (PanMode == 0) {
			r = fld.DesignListRect;
		} else {
			r = fld.DesignFormRect;
		}
		IDVariant retVal = new IDVariant();
		switch (RType) {
		case 2: retVal = new IDVariant(r.Width);  break;
		case 3: retVal = new IDVariant(r.Height); break;
		case 0: retVal = new IDVariant(r.Left);   break;
		case 1: retVal = new IDVariant(r.Top);    break;
		}
		return retVal;
	}

	/// <summary>
	/// Same as the full overload, with every row refreshed after the item is added.
	/// </summary>
	public void SetValueListItem(int FldIndex, IDVariant Value, String Name, String Description, String Image, int VisIdx)
	{
		SetValueListItem(FldIndex, Value, Name, Description, Image, VisIdx, false);
	}

	/// <summary>
	/// Unless SkipUpdate is set, each of the NumRows row buffers re-resolves its value against the
	/// extended list. With SkipUpdate, the rows keep their previous matches.
	/// </summary>
	public void SetValueListItem(int FldIndex, IDVariant Value, String Name, String Description, String Image, int VisIdx, bool SkipUpdate)
	{
		Fields[FldIndex].AddVLItem(Value, Name, Description, Image, VisIdx);
		Fields[FldIndex].RD3Change(41);
		Fields[FldIndex].RDCaption = true;
		// we have to search all buffers
		if (!SkipUpdate) {
			for (int x = 0; x < NumRows; x++)
				Fields[FldIndex].bValues(x).SearchValueList();
		}
	}

	/// <summary>
	/// Each row's cached matches are emptied too, so no row still refers to items that were
	/// removed.
	/// </summary>
	public void ClearValueList(int FldIndex)
	{
		Fields[FldIndex].ValueList = new ArrayList();
				
		Fields[FldIndex].RDCaption = true;
		Fields[FldIndex].RD3Change(41);
		for (int i=0; i<this.NumRows; i++) {
			Fields[FldIndex].bValues(i).ValueListIndexes = new PVLItem[]{};
		} 
	}

	/// <summary>
	/// PropType 0 sets the list row count and any other value sets the form row count, each with
	/// its own redraw flag.
	/// </summary>
	public void SetNumRow(int ObjType, int ObjIndex, int PropType, int NumRow)
	{
		if (PropType == 0) {
			Fields[ObjIndex].ListNumRow = NumRow;
			Fields[ObjIndex].RD3Change(23);
		} else {
			Fields[ObjIndex].FormNumRow = NumRow;
			Fields[ObjIndex].RD3Change(35);
		}
	}

	/// <summary>
	/// The row selector reserves 20 units before the first list column, so the layout is recomputed
	/// at once.
	/// </summary>
	public void SetRowSelector(bool flag)
	{
		ShowRowSelector = flag;
		RD3Change(6);
		CalcLayout();
	}

	/// <summary>
	/// These counts need the array to be allocated first: SetSize allocates the other arrays, and
	/// CalcLayout builds MasterFields.
	/// </summary>
	public int UFields()
	{
		return Fields.Length;
	}

	public int UQueries()
	{
		return Queries.Length;
	}

	public int UPages()
	{
		return Pages.Length;
	}

	public int UGroups()
	{
		return Groups.Length;
	}

	public int UMaster()
	{
		return MasterFields.Length;
	}

	public PField bFields(int i)
	{
		return Fields[i];
	}

	public PQuery bQueries(int i)
	{
		return Queries[i];
	}

	public PField bMaster(int i)
	{
		return MasterFields[i];
	}

	public PGroup bGroups(int i)
	{
		return Groups[i];
	}

	public PPage bPages(int i)
	{
		return Pages[i];
	}


    public void CalcLayout() 
    { 
	int c, i, j;
	int GCL=-1;

	// PanelMode -1 means no mode has been chosen yet, so the mode, visibility and like-search
	// flags are set up only on this first pass.
	if(PanelMode == -1)
	{
	    if(((Flags&262144) > 0) && (Flags&1048576) > 0 || ((Flags & 524288) == 0))
		PanelMode = 1;
	    else
		PanelMode = 0;
            this.Visible = (this.Flags&2)==0? false:true;

	    //init qbe field
	    for(j=0; j<Fields.Length; j++)
	    {
		PField f = Fields[j];
		// Like search starts on only when the global parameter is set and the data type class is
		// 3. The checks below can turn it off.
		f.QBELike = MainFrm.ParamsObj().PanelsLikeSearch && (Glb.ClassDT(f.DataType) == 3);
		
		if (Queries[0] != null && Queries[0].IsDO && f.IdxPanel == 0) {
			int doIdx = f.GetDOIdx(Queries[0].DocTempl);
			if (doIdx > 0) {
				com.obrivia.doc.DOMDProp pMdProp = Queries[0].DocTempl.GetMD().GetProp(doIdx);
				// continue skips the remaining checks for this field, so QBELike keeps its initial
				// value when the document property has no DB code.
				if (pMdProp.DBCode == null || pMdProp.DBCode.Length == 0) continue;
			}
		}

		//disable QBELike style for master fields containing XDLDOMDValueLists
		//i.e. so called dependant valuelists where the valuelist itself is a formular
		if (f.IdxPanel == 0) {
			// Master fields with a value list, and fields that a later query depends on through
			// FieldIndex, never use like search.
			if ((f.Flags & 8388608) != 0 || f.ValueList.Count > 0) {
				f.QBELike = false;
			} else {
				//params like valuelists using dependencies
				for (int k=1; k<UQueries(); k++) 
					if (bQueries(k).FieldIndex == f.Index) f.QBELike = false; 

			}
		} else if (f.IdxPanel > -1 && (f.Flags & 1) != 0) {
			//match internal parameters
			if (Queries[f.IdxPanel].LKEParams != null) {
				// For a lookup field, every field used as a lookup parameter has like search
				// turned off.
				System.Collections.IEnumerator e = Queries[f.IdxPanel].LKEParams.GetEnumerator(); 
				while(e.MoveNext()) {
					Fields[((PLookupParam)e.Current).FldIdx].QBELike = false;
				}	
			}
		}
	    }
	    
	    if (GroupingEnabled() && ShowGroups() && SortingList.Count > 0) {
		set_ShowGroups(true);
	    }
	}

	FirstListFld=null;
	LastListFld=null;
	int OrigMaxHRow = MaxHRow;
	MaxHRow = 0;
	// Columns are placed left to right after the optional selector. Example: selector on, ListLeft
	// 10, widths 100 and 50 give ListLefts 30 and 130 and ScrollPos 180.
	c = (ShowRowSelector ? 20 : 0);
	
	int OldPanelMode = PanelMode;
	// PanelMode is forced to 0 so tab order follows list order; the real mode is restored after
	// the loop.
	PanelMode = 0;

	for(i=0; i<Fields.Length; i++)
	{
	    j = GetTabOrderFieldIdx(i, PanelMode);

	    if (Fields[j].IsPresent() && ((Fields[j].Flags & 131072)!=0) && ((Fields[j].Flags&65536)>0)) 
	    {
	        int w = Fields[j].ListWidth;
	        Fields[j].ListLeft = c+ListLeft;	// optimize so far we fill everything from left
	        c = c + w;
	        ScrollPos = c + ListLeft;
            

	        if(Fields[j].ListHeight > MaxHRow)
	        	MaxHRow = Fields[j].ListHeight;

	        // A group's list position is taken from the first column of each run of its fields,
	        // minus the selector width.
	        if((Fields[j].Group!=-1) && (Fields[j].Group!=GCL))
	        {
	    		Groups[Fields[j].Group].ListLeft = Fields[j].ListLeft-(ShowRowSelector ? 20 : 0);
	    		GCL = Fields[j].Group;
	        }
	        // Get first field for list view CTRL+RETURN enter mode

	        if(Fields[j].IdxPanel!=-1)
	        {
	        	if(FirstListFld == null)
	        		FirstListFld = Fields[j];
	        	LastListFld = Fields[j];
	        }
	    }
	}
	if (OrigMaxHRow != MaxHRow) RD3Change(3);
	PanelMode = OldPanelMode;
		
	int NumRowsOld = NumRows;
	// NumRows restarts at 1 when it is zero, in form mode, or when any list column exists, and the
	// loop below can then raise it.
	if(NumRows == 0 || PanelMode == 1 || MaxHRow > 0)
	  NumRows = 1;

	if(MaxHRow > 0)
	{
	    int R;
	    int Br;
	    for(i=0; i<Fields.Length; i++)
	    {
		Br = 0;
		if (!MainFrm.IsBootstrap() && !MainFrm.IsMobile() && !IsFluidPanel() && UseListQBERow())
		    Br = MaxHRow;
	        R = 1;		//JIDS-3934 NumRows must be >= 1 (could be 0 for fluid panels)
		if((PanelMode == 0) && ((Fields[i].Flags & 131072)!=0) && (Fields[i].IdxPanel >= 0) && ((Fields[i].Flags&65536)>0))
		{
		    // Br reserves one row height for the QBE row. Example: ListHeight 200, field at the
		    // list top, Br 0, MaxHRow 20, OffsetRow 0 gives (200-0-0-20)/20+1 = 10 rows.
		    R = (ListHeight-(Fields[i].ListTop-ListTop)-Br-MaxHRow) / (MaxHRow+OffsetRow())+1;
	            R = R > 1 ? R : 1;
		}

                NumRows = NumRows > R ? NumRows : R;
	    }
	}

	if(NumRowsOld != NumRows) RD3Change(2);

	for(i=0; i<Fields.Length; i++)
	{
	  Fields[i].set_BuffSize(NumRows);
	}

	// Rows that remain keep their error text and selection; new rows start with "" and false.
	string[] newErrors = new string[NumRows];
	for (i=0; i<NumRows; i++) {
		if (RowErrors != null && i<RowErrors.Length && RowErrors[i] != null) {
			newErrors[i] = RowErrors[i];
		} else {
			newErrors[i] = "";
		}
	}
	RowErrors = newErrors;

	
	bool[] RowSel = new bool[NumRows];
	for (i=0; i<NumRows; i++) {
		if (RDRowSel != null && i<RDRowSel.Length) RowSel[i] = RDRowSel[i];
	}
	RDRowSel = RowSel;

	// The counters are rebuilt as -1 only when the row count changes; otherwise the existing
	// values are kept.
	if (iRowUpdateCount == null || iRowUpdateCount.Length != NumRows) {
		iRowUpdateCount = new int[NumRows];
		for (i=0; i<NumRows; i++) iRowUpdateCount[i] = -1;
	}

	// An active row past the new count resets to 0 unless the panel keeps it fixed. With dynamic
	// rows, the query then reloads from that row.
	if(AttR >= NumRows && !IsPanelFixActiveRowWhenScrolled())
	{
		AttR = 0;
	        if(DynamicRows > 0)
			Queries[0].UpdateIMDB(AttR, true, true, true);
	}

		// Counting first and filling in a second pass makes both arrays exactly sized. MstCol is a
		// field's position among the present master fields.
		int SCount = 0;		// counter of visible master fields
		int SCountL = 0;	// counter of master fields
		for(i=0; i<Fields.Length; i++) {
			if(Fields[i].IsPresent() && Fields[i].IdxPanel == 0) SCount++;
			if(Fields[i].IdxPanel == 0) SCountL++;
		}
		// initialize master fields first
		MasterFields = new PField[SCountL];
		// initialize present fields for list
		PresentFields = new PField[SCount];


		SCount = 0;
		SCountL = 0;
		for(i=0; i<Fields.Length; i++) 
		{
		  Fields[i].UpdateSubFrame();
		  if(Fields[i].IsPresent() && Fields[i].IdxPanel == 0) {	
			PresentFields[SCount] = Fields[i];
			Fields[i].MstCol = SCount;
			SCount++;
		  }
		  if(Fields[i].IdxPanel == 0) {
			MasterFields[SCountL] = Fields[i];
			SCountL++;
		  }
		  // A group takes its page from the last of its fields in array order.
		  if(Fields[i].Group > -1) Groups[Fields[i].Group].Page = Fields[i].Page;
		}

		if (iStatus == 0) {
			if (Parent != null && Parent.OpenAs != 0)
				Parent.CloseOnSelection = isSimpleList();

			//Enable Dynamic Rows if parameter is set and is a simple LIST or a mobile panel
			if(DynamicRows == 0 && MainFrm.ParamsObj().AutoDynRows > 0) {
				if(isSimpleList() || MainFrm.IsMobile() || MainFrm.IsBootstrap() || IsFluidPanel()) {
					SetDynRows(MainFrm.ParamsObj().AutoDynRows, !(MainFrm.IsBootstrap() || IsFluidPanel()));
				}
			}
			
			int iOldInitStatus = InitStatus;

			// InitStatus 5 or 6 triggers one UpdatePanel run with both statuses set to 1, followed
			// by SaveQBE(1). The previous InitStatus is restored before entering QBE.
			if (InitStatus == 5 || InitStatus == 6) {
				InitStatus = 1;
				iStatus = 1;
				UpdatePanel(MainFrm);
				iStatus = 0;
				SaveQBE(1);
			}
			InitStatus = iOldInitStatus;
			EnterQBE();
		}

		UpdateIndicator(false);
	}
}
}
