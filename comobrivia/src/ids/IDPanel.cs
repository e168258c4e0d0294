/*
 * Holds the state of one data panel inside a web form and implements its page, layout, command and
 * focus handling. The constructor copies defaults from the entry point's ParamsObj(), and most
 * setters store a value and call RD3Change with a property index so the change is flagged. Page
 * changes, layout changes and commands first fire the parent form's OnChangePage, OnChangeLayout
 * or OnPanelCommand handler, and a handler that sets SkipDefault cancels the default work.
 * Queries[0] is the main query that drives scrolling and record counts, while AttR is the active
 * row inside the visible window of NumRows rows. SetInput picks the focused row and field,
 * arbitrating competing requests through the parent's FocusPriority and recording the result in
 * Parent.ActiveElement.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using com.obrivia;
using com.obrivia.doc;
using com.obrivia.idre;

namespace com.obrivia.ids
{
	[Serializable]
	public sealed partial class IDPanel:WebFrame
	{
		public const int EM_MSGBOX = 0;
		public const int EM_MESSAGE = 1;
		public const int EM_FIELD = 2;
		public const int EM_NONE = 3;
		public const int RT_LEFT = 0;
		public const int RT_TOP = 1;
		public const int RT_WIDTH = 2;
		public const int RT_HEIGHT = 3;
		internal const int BLOB_HEADER_LENGTH = 16;
		internal const int BLOB_STREAM_BUFFER = 16384;
		/// <summary>
		/// Panel status, starting at PS_NONE in the constructor; set_Layout only switches mode in
		/// PS_DATA or PS_QBE, and in PS_UPDATE it only flags the row properties.
		/// </summary>
		internal int iStatus;
		/// <summary>
		/// Bit mask tested against PAN_HASLIST, PAN_HASFORM and PAN_CANSELECT to decide which
		/// layouts and list QBE modes are allowed.
		/// </summary>
		public int Flags;
		/// <summary>
		/// Size of the visible row window; SetInput rejects rows outside 0..NumRows-1 and
		/// navigation uses it as the page step.
		/// </summary>
		public int NumRows;
		public int MaxHRow;
		/// <summary>
		/// Index of the active page in Pages, written by set_Page after the OnChangePage handler
		/// has not cancelled.
		/// </summary>
		public int PanelPage;
		public int HeaderSize;
		public int DynamicRows;
		public bool DynamicHeight;
		public bool Freezed;
		public int InitStatus;
		public int NumPagPerLine;
		public bool QBEEmpty;
		internal bool DisableNotification;
		internal bool DisableChangeRow;
		public int ListLeft;
		public int ListTop;
		public int ListWidth;
		public int ListHeight;
		internal int OriginalListHeight;
		internal int OriginalBoundHeight;
		internal int LastDynRows;
		internal int OrgDynRows;
		/// <summary>
		/// Active row as an offset inside the visible window, so the record shown there is
		/// Queries[0].ActualPosition + AttR; form mode forces it back to 0.
		/// </summary>
		public int AttR;
		/// <summary>
		/// AttR saved when leaving list mode for form mode; restored on mobile, Bootstrap or fluid
		/// panels when returning to the list.
		/// </summary>
		internal int ListR;
		internal int VListResizeMode;
		internal int HListResizeMode;
		internal int LastColumnStretched;
		internal int LastResizeWidth;
		internal int LastResizeHeight;
		internal int LastDeltaY;
		internal int iVisualStyle;
		/// <summary>
		/// Indexed in the same way as the C part of Parent.ActiveElement, so a column number there
		/// is a position in this array.
		/// </summary>
		internal PField[] Fields;
		internal PPage[] Pages;
		internal PGroup[] Groups;
		/// <summary>
		/// Queries[0] is the main query the panel scrolls and fills; RefreshLookup treats every
		/// entry from index 1 on as a lookup query with its own lookup buffer.
		/// </summary>
		internal PQuery[] Queries;
		internal PField[] MasterFields;
		internal PField[] PresentFields;
		internal string[] RowErrors;
		internal int InfoPriority;
		internal Rect BoundRect = null;
		internal bool AutoSaveSamFl;
		internal bool NeedAutoSave;
		public bool FinalUpdate = false;
		public int EditUpdErrorMode;
		public int EditInsErrorMode;
		public int FinalUpdErrorMode;
		public int FinalInsErrorMode;
		internal int iFixedCols;
		internal int LeftOffs;
		internal int LastLeftOffs;
		internal IMDBObj IMDB = null;
		internal int MstTblIndex;
		internal int mMstTblIndex;
		internal bool MasterDocMod = false;
		internal IDDocument LastExtDoc = null;
		internal DOMDObj LastExtSchema = null;
		public bool UseIMDB;
		public VisAttrList VS;
		new internal CIDREObj MyBook = null;
		internal IDDocument LastMasterDocument = null;
		public int MasterPanelIdx;
		public string MasterPanelCode = null;
		internal bool WasHidden = false;
		internal int RDStatus;
		internal bool RDScrollbar = false;
		internal bool RDScrolltips = false;
		internal bool MustUpdateScrollTip = false;
		internal int[] iRowUpdateCount;
		internal bool iEnableInsertWhenLocked;
		public bool RefreshOnSort;
		internal int MaxRowsOrg;
		internal bool iEnableMultipleSel;
		internal bool iShowMultipleSel;
		internal bool iActiveMultipleSel;
		internal bool[] SelectedRows;
		internal bool iSelectAllOnlyVisible;
		public int[] FormTabOrder;
		public int[] ListTabOrder;
		public PField FirstListFld;
		public PField LastListFld;
		public bool ActivateRightClick;
		internal bool iEnabledGrouping;
		internal bool iShowGroups;
		internal PListGroup GroupRoot;
		/// <summary>
		/// Set by each PanelCommand branch except PCM_GROUP to tell whether row positions must be
		/// resent after the command.
		/// </summary>
		internal bool SendPositions = false;
		internal bool ForceSendPosition;
		internal bool DisableLookups;
		private bool RD3Changed = false;
		/// <summary>
		/// Reallocated by RefreshDynProp with one bit per record plus one per visible row, or a
		/// single bit in QBE status.
		/// </summary>
		internal BitArray RD3ListCache = null;
		internal BitArray RD3FormCache = null;
		internal int[] RD3UpdateCount;
		public string ChangeLayoutAnimationDef;
		public string QBETipAnimationDef;
		internal bool RD3Validate = false;
		private BitArray RD3PropChg = new BitArray(58);
		private bool RD3ChangeSel = false;
		private bool RD3SendChange = false;
		private bool RD3Sendmulti = false;
		private bool RD3ChangeListVis = false;
		internal bool ReorderColumn;
		internal bool ResizeColumn;
		public int RowSelectEventDef = (int) RD3Glb.EVENT_ACTIVE;
		public int ScrollEventDef = (int) RD3Glb.EVENT_ACTIVE;
		public int ToolbarEventDef = (int) RD3Glb.EVENT_ACTIVE;
		public int PageClickEventDef = (int) RD3Glb.EVENT_ACTIVE;
		public int MultiSelEventDef = (int) RD3Glb.EVENT_DEFERRED;
		public int FocusEventDef = (int) RD3Glb.EVENT_CLIENTSIDE;
		public int TextSelectionEventDef = (int) RD3Glb.EVENT_DEFERRED;
		public int MouseOverEventDef = (int) RD3Glb.EVENT_CLIENTSIDE;
		public bool TooltipOnEachRow;
		public bool ResOnlyVisFlds;
		internal int iVisualFlags;
		public int iUseListQBE;
		public bool FluidPanel;
		public int Enabled = 1;
		public int DesignFlags = - 1;
		public int RoleFlags = - 1;
		public int PanelMode = - 1;
		public bool ShowToolbar = true;
		public bool ShowStatusbar = true;
		public bool ShowRowSelector = true;
		/// <summary>
		/// Record position of the first visible list row, saved when switching to form mode;
		/// positions start at 1, as the act2 == 1 test in CT_PREV shows.
		/// </summary>
		internal int ListP = 1;
		/// <summary>
		/// DynamicRows saved when leaving the list; -1 means nothing was saved and SetDynRows is
		/// skipped on return.
		/// </summary>
		internal int ListDyn = - 1;
		internal ArrayList SortingList = new ArrayList();
		internal bool[] RDRowSel = new bool[0];
		public int ValidatingRow = - 1;
		internal string IndText = "";
		internal string MasterRowName = "";
		internal int EnabledCommands = - 1;
		internal int ExtendedEnabledCommands = - 1;
		public bool ConfirmDelete = true;
		public bool HighlightDelete = true;
		public int iDetailCollection = - 1;
		public int RDRow = - 1;
		internal StringBuilder ScrollTip = new StringBuilder();
		internal int ScrollPos = - 1;
		public int ScrollTipRate = - 1;
		public string QBETip = "";
		public string QBETipText = "";
		public IDVariant ExportLabel = new IDVariant();
		internal ArrayList GroupingList = new ArrayList();
		private int BlockingCommands = (int) Glb.PCM_FIND | (int) Glb.PCM_DELETE | (int) Glb.PCM_REQUERY | (int) Glb.PCM_UPDATE | (int) Glb.PCM_PRINT | (int) Glb.PCM_ATTACH | (int) Glb.PCM_CSV;
		public int iLoadingPolicy = 1;
		public bool iPullToRefresh = true;
		public bool iSearchInContent = true;
		public int iSearchBoxMobileFld = - 1;
		public int DesignListHeight = - 100;
		/// <summary>
		/// When false, PanelCommand refuses navigation while a modified master document is loaded.
		/// </summary>
		public bool AllowMasterPanelNav = true;
		
		/// <summary>
		/// Copies the error modes, command masks, multi-selection, QBE and loading defaults from
		/// w.ParamsObj(), so every panel starts from the application parameters before design
		/// settings are applied.
		/// </summary>
		public IDPanel(WebEntryPoint w, WebForm p, int idx, System.String c):base(p)
		{
			iStatus = (int) Glb.PS_NONE;
			InitStatus = (int) Glb.INITST_SEARCH;
			MainFrm = w;
			VS = w.VisualStyleList;
			Parent = p;
			FrIndex = idx;
			Code = c;
			
			EditUpdErrorMode = w.ParamsObj().EditUpdErrorMode;
			EditInsErrorMode = w.ParamsObj().EditInsErrorMode;
			FinalUpdErrorMode = w.ParamsObj().FinalUpdErrorMode;
			FinalInsErrorMode = w.ParamsObj().FinalInsErrorMode;
			
			EnabledCommands = w.ParamsObj().PanelCommandMask;
			ExtendedEnabledCommands = w.ParamsObj().PanelExtendedCommandMask;
			iEnableMultipleSel = w.ParamsObj().EnablePanelMultiSelection;
			iShowMultipleSel = w.ParamsObj().ShowPanelMultiSelection;
			iActiveMultipleSel = w.ParamsObj().ActivePanelMultiSelection;
			ConfirmDelete = w.ParamsObj().PanelConfirmDelete;
			QBEEmpty = w.ParamsObj().PanelQBEEmpty;
			HighlightDelete = w.ParamsObj().PanelHighlightDelete;
			iSelectAllOnlyVisible = w.ParamsObj().SelectAllOnlyVisible;
			TooltipOnEachRow = w.ParamsObj().TooltipOnEachRow;
			iEnableInsertWhenLocked = w.ParamsObj().PanelEnableInsertWhenLocked;
			iLoadingPolicy = w.ParamsObj().LoadingPolicy;
			iPullToRefresh = w.ParamsObj().PullToRefresh;
			RefreshOnSort = w.ParamsObj().PanelRefreshOnSort;
			iUseListQBE = w.ParamsObj().PanelListQBE;
			// Any list QBE mode other than LISTQBE_NO overrides the parameter and forces QBEEmpty
			// to false.
			if (iUseListQBE != (int) Glb.LISTQBE_NO)
			{
				QBEEmpty = false;
			}
			set_FluidList(w.ParamsObj().PanelsRowHeightResize);
			
			// The panel is unlocked at creation unless the form was opened with OpenAs -2, the
			// panel is not lockable, or the client is mobile.
			if (p.OpenAs != -2 && Lockable && !MainFrm.IsMobile())
			{
				iLocked = false;
			}
			
			AllowMasterPanelNav = w.ParamsObj().AllowMasterPanelNav;
		}
		
		/// <summary>
		/// Matches the requested code case-sensitively against Code or, when set, iGuid; returns
		/// null otherwise. iCode must not be null because Equals is called on it.
		/// </summary>
		public override WebFrame SearchObject(System.String iCode)
		{
			if (iCode.Equals(Code) || ((iGuid != null && iGuid.Equals(iCode))))
				return this;
			return null;
		}
		
		/// <summary> Metodo che permette di inviare i messaggi info anche in R3
		/// 
		/// </summary>
		public void set_ShowInfoMessages(bool value)
		{
			// Switching messages off clears the current info message before the flag changes;
			// switching them on leaves the existing message as it is.
			if (ShowInfoMessages && !value)
			{
				SetInfoMessage("");
			}
			ShowInfoMessages = value;
			RD3Change(38);
		}
		
		public int Page()
		{
			return PanelPage;
		}
		
		/// <summary> Modalità di caricamento dei record
		/// 
		/// </summary>
		public void set_LoadingPolicy(int NewValue)
		{
			// Only a real change flags PROP_LOADINGPOLICY, so setting the same value again sends
			// nothing.
			if (iLoadingPolicy != NewValue)
			{
				iLoadingPolicy = NewValue;
				RD3Change((int) PROP_LOADINGPOLICY);
			}
		}
		
		public int LoadingPolicy()
		{
			return iLoadingPolicy;
		}
		
		/// <summary> Se abilitato consente la funzionalità di pull to refresh
		/// </summary>
		public void set_PullToRefresh(bool NewValue)
		{
			if (iPullToRefresh != NewValue)
			{
				iPullToRefresh = NewValue;
				RD3Change((int) PROP_PULLTOREFRESH);
			}
		}
		
		public bool PullToRefresh()
		{
			return iPullToRefresh;
		}
		
		
		/// <summary> Se abilitato consente la ricerca nel contenuto
		/// </summary>
		public void set_SearchInContent(bool NewValue)
		{
			// Unlike the other setters, this one only stores the value and raises no RD3 change.
			if (iSearchInContent != NewValue)
			{
				iSearchInContent = NewValue;
			}
		}
		
		public bool SearchInContent()
		{
			return iSearchInContent;
		}

		/// <summary> Tipo di QBE sulla lista
		/// </summary>
		public void set_UseListQBE(int NewValue)
		{
			// The old value is kept to detect whether the row variant of list QBE is entered or
			// left.
			int oldValue = iUseListQBE;
			if (iUseListQBE != NewValue)
			{
				iUseListQBE = NewValue;
				RD3Change((int) PROP_USELISTQBE);
				// A full CalcLayout runs only when switching to or from LISTQBE_ROW; changes among
				// the other modes only flag the property.
				if (oldValue == (int) Glb.LISTQBE_ROW || NewValue == (int) Glb.LISTQBE_ROW)
				{
					CalcLayout();
				}
			}
		}
		
		public int UseListQBE()
		{
			return iUseListQBE;
		}

		/// <summary> Controlla se il panel corrente abilita QBE nel listmode
		///
		/// </summary>
		public bool UseListQBEEnabled()
		{
			// Example: a desktop panel with LISTQBE_HEADER and PAN_CANSELECT gives true; the same
			// panel on a mobile client that isn't Ionic gives false.
			return ((!MainFrm.IsMobile() || MainFrm.IsIonic()) && (iUseListQBE != (int) Glb.LISTQBE_NO) && ((Flags & Glb.PAN_CANSELECT) > 0));
		}

		/// <summary> Controlla se il panel corrente abilita QBE in header
		/// </summary>
		public bool UseListQBEHeader()
		{
			return ((iUseListQBE == (int) Glb.LISTQBE_HEADER) && ((Flags & Glb.PAN_CANSELECT) > 0));
		}

		/// <summary> Controlla se il panel corrente abilita QBE in row
		/// </summary>
		public bool UseListQBERow()
		{
			return ((iUseListQBE == (int) Glb.LISTQBE_ROW) && ((Flags & Glb.PAN_CANSELECT) > 0));
		}

		/// <summary>
		/// NewValue must be a valid Pages index, since its Header is read for the trace message
		/// whenever the page actually changes.
		/// </summary>
		public void set_Page(int NewValue)
		{
			IDVariant SkipDefault = new IDVariant();
			if (PanelPage != NewValue)
			{
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_PAGE_CLICK_START, "IDPanel.OnChangePage", "Panel " + GetDTTCaption() + ": active page changing to " + Pages[NewValue].Header + "; fire OnChangePage event");
				Parent.OnChangePage(this, new IDVariant((long) NewValue), SkipDefault);
			}
			// When the page is unchanged the handler isn't called, SkipDefault stays false, and
			// layout and input are still recalculated but set_RD is not called.
			if (SkipDefault.isFalse())
			{
				if (PanelPage != NewValue)
					set_RD(true);
				PanelPage = NewValue;
				RD3Change((int) PROP_PAGE);
				CalcLayout();
				SetInput();
			}
			else if (MainFrm != null)
				MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_PAGE_CLICK_CANCEL, "IDPanel.OnChangePage", "Panel " + GetDTTCaption() + ": page changing canceled");
		}
		
		public int Layout()
		{
			return PanelMode;
		}
		
		/// <summary>
		/// NewValue 0 requires a list defined at design time and 1 requires a form; otherwise the
		/// call only logs and returns.
		/// </summary>
		public void set_Layout(int NewValue)
		{
			IDVariant SkipDefault = new IDVariant();
			if ((NewValue == 0 && (Flags & Glb.PAN_HASLIST) == 0) || (NewValue == 1 && (Flags & Glb.PAN_HASFORM) == 0))
			{
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(2, iGuid, DTTMessages.PNL_CANT_SET_LAYOUT, "IDPanel.Layout", "Panel " + GetDTTCaption() + ": can't change layout to " + ((NewValue == 1)?"Form":"List") + " because it has not been defined at design time");
				return ;
			}
			
			// The layout switch happens only in data or QBE status; in update status the mode is
			// kept and only the active row properties are flagged.
			if (iStatus == (int) Glb.PS_DATA || iStatus == (int) Glb.PS_QBE)
			{
				if (PanelMode != NewValue)
				{
					if (MainFrm != null)
						MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_SET_LAYOUT, "IDPanel.OnChangeLayout", "Panel " + GetDTTCaption() + ": changing layout; fire OnChangeLayout event");
					Parent.OnChangeLayout(this, new IDVariant((long) NewValue), SkipDefault);
					if (SkipDefault.isFalse())
					{
						// When leaving the list for the form, the window start, active row and
						// dynamic rows are saved, and the list scrolls by AttR so the active
						// record becomes the first row. Example: ListP 21 and AttR 3 scroll by 3,
						// and the form shows record 24 with AttR 0.
						if (PanelMode == (int) Glb.PANEL_LIST && iStatus == (int) Glb.PS_DATA)
						{
							// Va in Form
							ListP = Queries[0].ActualPosition;
							ListR = AttR;
							ListDyn = DynamicRows;
							
							if (AttR > 0 || (IsPanelFixActiveRowWhenScrolled() && AttR != 0))
							{
								int oldr = AttR;
								AttR = 0;
								ScrollRecBy(oldr, MainFrm);
							}
							AttR = 0;
							RD3Change((int) PROP_ROW);
						}
						PanelMode = NewValue;
						UpdateDynRows(- 1);
						CalcLayout();
						RD3Change((int) PROP_MODE);
						// tg is the current record number; on mobile, Bootstrap or fluid panels
						// returning to the list restores the saved window start, active row and
						// dynamic rows instead.
						int tg = Queries[0].GetAttRecNumber();
						if (MainFrm.IsMobile() || MainFrm.IsBootstrap() || IsFluidPanel())
						{
							if (NewValue == (int) Glb.PANEL_LIST)
							{
								tg = ListP;
								AttR = ListR;
								if (ListDyn != - 1)
									SetDynRows(ListDyn, DynamicHeight);
							}
						}
						
						// Rebuilds the window around tg. Example with NumRows 10 and ListP 1: tg
						// 15 gives 14 >= 10, so AttR is 9 and the window starts at 6; tg 8 on
						// desktop keeps the window at 1 with AttR 7.
						if (PanelMode == (int) Glb.PANEL_LIST && iStatus == (int) Glb.PS_DATA)
						{
							// Sul Mobile si sposta il puntamento solo quando la precedente vista era la Form
							if (tg - ListP >= NumRows)
							{
								AttR = NumRows - 1;
								tg = tg - AttR;
							}
							else if (tg - ListP < 0)
								AttR = 0;
							else if (!MainFrm.IsMobile() && !MainFrm.IsBootstrap() && !IsFluidPanel())
							{
								AttR = tg - ListP;
								tg = ListP;
							}
							// A target beyond the last record is clamped to RecordCount with AttR
							// 0.
							if (tg > Queries[0].RecordCount())
							{
								tg = Queries[0].RecordCount();
								AttR = 0;
							}
							RD3Change((int) PROP_ROW);
						}
						Queries[0].ScrollTo(tg);
						UpdateDynRows(Queries[0].RecordCount());
						
						// In data status the messages of the panel and of every field are cleared
						// before refilling, and PROP_COUNT is flagged only if the refill changed
						// the record count.
						if (iStatus == (int) Glb.PS_DATA)
						{
							Parent.ClearMessages(this, null, - 1);
							for (int i = 0; i < Fields.Length; i++)
								Parent.ClearMessages(Fields[i], null, - 1);
							int oldRecCount = Queries[0].RecordCount();
							Queries[0].FillPanel(MainFrm);
							if (Queries[0].RecordCount() != oldRecCount)
								RD3Change((int) PROP_COUNT);
						}
						if (MustUpdateScrollTip)
							RefreshScrollTips();
						
						ReValidate();
						
						// Resetting the form's FocusPriority lets the SetInput below compete from
						// a cleared priority instead of being outranked by an earlier request.
						if (HasFocus())
							Parent.FocusPriority = 0;
						SetInput(- 1, FocusedColumn(), (int) EFocusPriority.PRIO_SET, true);
						set_RD(true);
					}
					else if (MainFrm != null)
						MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_SET_LAYOUT_CANCEL, "IDPanel.OnChangeLayout", "Panel " + GetDTTCaption() + ": layout change canceled");
				}
			}
			else if (iStatus == (int) Glb.PS_UPDATE)
			{
				// In update status a layout request changes nothing but flags the active row and
				// row properties.
				if (PanelMode != NewValue)
				{
					RD3Change((int) PROP_ACTIVEROW);
					RD3Change((int) PROP_ROW);
				}
			}
		}
		
		public void RefreshLookup()
		{
			RefreshLookup(null, null);
		}
		
		/// <summary> Overload di RefreshLookup() che permette di specificare la tabella/classe
		/// della quale ri-eseguire la validazione
		/// </summary>
		public void RefreshLookup(System.String ClassName, System.String TableName)
		{
			// With lookups disabled the call returns before logging or clearing anything.
			if (DisableLookups)
				return ;
			
			if (TableName == null && ClassName == null)
				MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_REFRESH_LOOKUP, "IDPanel.RefreshLookup", "Panel " + GetDTTCaption() + ": refreshing all lookups");
			else
			{
				if (ClassName != null)
					MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_REFRESH_LOOKUP, "IDPanel.RefreshLookup", "Panel " + GetDTTCaption() + ": refreshing " + ClassName + " class lookups");
				if (TableName != null)
					MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_REFRESH_LOOKUP, "IDPanel.RefreshLookup", "Panel " + GetDTTCaption() + ": refreshing " + TableName + " table lookups");
			}
			
			// Lookup queries start at index 1; with both names null every lookup buffer is
			// cleared, otherwise only queries whose MstTableName equals either name, ignoring
			// case.
			for (int i = 1; i < Queries.Length; i++)
			{
				bool bIsValid = false;
				if (ClassName == null && TableName == null)
					bIsValid = true;
				else if (ClassName != null && Queries[i].MstTableName != null && System.String.Compare(ClassName, Queries[i].MstTableName, true) == 0)
					bIsValid = true;
				else if (TableName != null && Queries[i].MstTableName != null && System.String.Compare(TableName, Queries[i].MstTableName, true) == 0)
					bIsValid = true;
				if (bIsValid)
					Queries[i].ClearLookupBuffer();
			}
			
			// The main query then reloads lookups for all rows, which refills from the cleared
			// buffers.
			Queries[0].DoUpdateLookups(- 1, MainFrm);
		}
		
		/// <summary> These methods re-evaluate all dynamic properties (PatchObj). It should
		/// be called every time the session doc changes. It can be called on both
		/// initialized or finalized components, even if the finalized ones will
		/// normally have no need to re-evaluate their PatchObjs, because the calls will be
		/// re-calculate them while the component is re-initialized. However, the call
		/// may prove necessary in some particular cases.
		/// </summary>
		public void RefreshDynProp()
		{
			// Revalidation runs first; with RD3 both caches are replaced by new all-false arrays,
			// discarding earlier cached state. Example: 50 records and 10 rows give 60 bits each.
			ReValidate();
			if (MainFrm.ParamsObj().UseRD3)
			{
				int arrSize = 1;
				if (Status() != (int) Glb.PS_QBE)
					arrSize = Queries[0].RecordCount() + NumRows;
				RD3ListCache = new BitArray(arrSize);
				RD3FormCache = new BitArray(arrSize);
			}
		}
		
		
		/// <summary> Executes the given Panel command, possibly with a specific parameter
		/// (e.g. PNLCMD_ENTERQBE may run the current QBE only.)
		/// It is thought to be invoked by the object's methods only, it to execute the
		/// command requested by the UIA userflags. Scripts must NOT execute command
		/// by this method but should use the proper methods that are available.
		/// Returns false when the OnPanelCommand event cancelled the command
		/// executed as a consequence of a user action.
		/// </summary>
		public bool PanelCommand(int CmdIdx)
		{
			// Defaults to CT_FIRST as the navigation type and to a command not started by the
			// user.
			return PanelCommand(CmdIdx, (int) ENavCmdType.CT_FIRST, false);
		}
		
		public bool PanelCommand(int CmdIdx, int CmdType)
		{
			return PanelCommand(CmdIdx, CmdType, false);
		}
		
		/// <summary>
		/// Fires OnPanelCommand first and returns false if the handler cancels, or if navigation is
		/// blocked on a modified master document, or if QBE is requested while list QBE is enabled;
		/// every other path, including an unknown CmdIdx, returns true.
		/// </summary>
		public bool PanelCommand(int CmdIdx, int CmdType, bool flUser)
		{
			IDVariant SkipDefault = new IDVariant();
			if (MainFrm != null)
				MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_COMMAND, "IDPanel.OnPanelCommand", "Panel " + GetDTTCaption() + ": received command " + DecodeCommand(CmdIdx) + "; fire OnPanelCommand event" + ((flUser)?" (USER operation)":""));
			Parent.OnPanelCommand(this, new IDVariant((long) CmdIdx), SkipDefault, new IDVariant(flUser));
			if (SkipDefault.isTrue())
			{
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(3, iGuid, DTTMessages.PNL_COMMAND_CANCEL, "IDPanel.OnPanelCommand", "Panel " + GetDTTCaption() + ": command canceled");
				return false;
			}
			
			if (CmdIdx == (int) Glb.PCM_NAVIGATION && !AllowMasterPanelNav)
			{
				if (Queries[0] != null && Queries[0].IsDO && Queries[0].IsMasterDO)
				{
					// The modified state comes from the DO collection when there is one, otherwise
					// from the current document; with neither, navigation is allowed.
					bool ismod = false;
					if (Queries[0].IDColl != null)
					{
						ismod = Queries[0].IDColl.IsModified();
					}
					else
					{
						IDDocument doc = GetDocument();
						if (doc != null)
							ismod = doc.IsModified();
					}
					
					if (ismod)
					{
						if (MainFrm != null)
							MainFrm.DTTObj.AddMsg(2, iGuid, DTTMessages.PNL_COMMAND_CANCEL, "IDPanel.OnPanelCommand", "Panel " + GetDTTCaption() + ": can't navigate (master document has changed and AllowMasterPanelNav parameter is false)");
						return false;
					}
				}
			}
			
			switch (CmdIdx)
			{
				
				case (int) Glb.PCM_NAVIGATION: 
					// Navigazione
					
					switch (CmdType)
					{
						
						case (int) ENavCmdType.CT_FIRST: 
							ScrollRecTo(0, MainFrm);
							SetInput(0, FocusedColumn(), (int) EFocusPriority.PRIO_SET, false);
							SendPositions = true;
							break;
						
						// In form mode the last record is targeted; in the list the window starts
						// NumRows - 1 records before the end. Example: 95 records and 10 rows
						// start at 86, with the last record on row 9.
						case (int) ENavCmdType.CT_LAST: 
							if (PanelMode == (int) Glb.PANEL_FORM)
								ScrollRecTo(Queries[0].RecordCount(), MainFrm);
							else
							{
								ScrollRecTo(Queries[0].RecordCount() - NumRows + 1, MainFrm);
								SetInput(NumRows - 1, FocusedColumn(), (int) EFocusPriority.PRIO_SET, false);
							}
							SendPositions = true;
							LoadMoreRows();
							break;
						
						case (int) ENavCmdType.CT_NEXT: 
							// The step keeps one row of overlap in a list page and is 1 when only
							// one row is shown.
							int p = NumRows - ((NumRows > 1)?1:0);
							int act = Queries[0].ActualPosition;
							int count = Queries[0].RecordCount();
							
							// A step that would run past the end is replaced by a jump to the last
							// full page. Example: 95 records, 10 rows, position 80 gives 80 + 9 +
							// 10 = 99 > 95, so the window moves to 86; at position 70 it scrolls
							// by 9 to 79.
							if (act + p + NumRows > count)
							{
								ScrollRecTo(count - NumRows + 1, MainFrm);
								if (PanelMode == (int) Glb.PANEL_LIST && AttR != NumRows - 1 && act > count - NumRows)
									SetInput(NumRows - 1, FocusedColumn(), (int) EFocusPriority.PRIO_SET, false);
							}
							else if (p > 0)
								ScrollRecBy(p, MainFrm);
							
							// With the active row fixed while scrolling, an AttR pushed outside
							// the window is clamped to its first or last row.
							if (IsPanelFixActiveRowWhenScrolled() && PanelMode == (int) Glb.PANEL_LIST && AttR < 0)
								set_SelectedRow(0);
							else if (IsPanelFixActiveRowWhenScrolled() && PanelMode == (int) Glb.PANEL_LIST && AttR >= NumRows)
								set_SelectedRow(NumRows - 1);
							
							SendPositions = true;
							
							// Reaching the end of the loaded records asks for more rows.
							if (Queries[0].ActualPosition + NumRows >= Queries[0].RecordCount())
							{
								LoadMoreRows();
							}
							
							break;
						
						case (int) ENavCmdType.CT_PREV: 
							int p2 = NumRows - ((NumRows > 1)?1:0);
							int act2 = Queries[0].ActualPosition;
							ScrollRecBy(- p2, MainFrm);
							
							// When already at the first record, a further Previous moves focus to
							// the top row instead.
							if (PanelMode == (int) Glb.PANEL_LIST && AttR > 0 && act2 == 1)
								SetInput(0, FocusedColumn(), (int) EFocusPriority.PRIO_SET, false);
							
							if (IsPanelFixActiveRowWhenScrolled() && PanelMode == (int) Glb.PANEL_LIST && AttR < 0)
								set_SelectedRow(0);
							else if (IsPanelFixActiveRowWhenScrolled() && PanelMode == (int) Glb.PANEL_LIST && AttR >= NumRows)
								set_SelectedRow(NumRows - 1);
							
							SendPositions = true;
							break;
					}
					break;

				case (int) Glb.PCM_FIND: 
					// Ricerca
					FindData(MainFrm, false, false);
					SetInput();
					SendPositions = true;
					break;

				case (int) Glb.PCM_SEARCH: 
					// Entra in QBE
					if (UseListQBEEnabled())
					{
						// QBE status is refused while list QBE is enabled, because searching then
						// happens inside the list.
						if (MainFrm != null)
							MainFrm.DTTObj.AddMsg(2, iGuid, DTTMessages.PNL_CANT_GO_TO_QBE_LIST, "IDPanel.PanelCommand", "Panel " + GetDTTCaption() + ": can't go into QBE status beacause listQBE <> NO");
						return false;
					}
					else
					{
						if (Queries[0].IsDO && Queries[0].IsMasterDO && Queries[0].DocTempl == null)
							SetDocumentClass(0, Queries[0].MstTableName);
					}
					
					// A saved original row limit is restored before entering QBE.
					if (MaxRowsOrg > 0)
						SetMaxRows(MaxRowsOrg);
					
					EnterQBE();
					SetInput();
					SendPositions = true;
					break;

				case (int) Glb.PCM_DELETE: 
					if (EnableMultipleSel() && ShowMultipleSel())
						MultipleDelete(MainFrm);
					else
						DeleteRecord(MainFrm);
					SendPositions = false;
					if (GroupingEnabled() && ShowGroups() && GroupRoot != null && Status() != (int) Glb.PS_QBE)
						RefreshGrouping(false);
					break;
				
				case (int) Glb.PCM_REQUERY: 
					RefreshQuery(MainFrm);
					if (GroupingEnabled() && ShowGroups() && GroupRoot != null && Status() != (int) Glb.PS_QBE)
						RefreshGrouping(false);
					SendPositions = false;
					break;
				
				case (int) Glb.PCM_CANCEL: 
					// Whether the row is new must be read before CancelUpdate, which discards that
					// state; on mobile a cancelled new row returns to the list.
					bool fnewrowCancelUpdate = IsNewRow(AttR);
					if (!fnewrowCancelUpdate && Queries[0].IsDO)
					{
						IDDocument doc = GetDocument(AttR);
						if (doc != null)
						{
							fnewrowCancelUpdate = doc.Inserted();
						}
					}
					
					CancelUpdate(MainFrm);
					if (iLockable() && MainFrm.IsMobile() && Status() == (int) Glb.PS_DATA)
					{
						set_Locked(true);
						if (fnewrowCancelUpdate && (Flags & Glb.PAN_HASLIST) != 0)
						{
							set_Layout((int) Glb.PANEL_LIST);
						}
					}
					SendPositions = false;
					break;
				
				case (int) Glb.PCM_UPDATE: 
					UpdateRecords(MainFrm);
					if (iLockable() && MainFrm.IsMobile() && Status() == (int) Glb.PS_DATA)
					{
						set_Locked(true);
					}
					SendPositions = false;
					break;
				
				case (int) Glb.PCM_INSERT: 
					GoInsertRecord(MainFrm);
					SendPositions = true;
					break;
				
				case (int) Glb.PCM_DUPLICATE: 
					if (EnableMultipleSel() && ShowMultipleSel())
					{
						// Selected rows are counted either from SelectedRows or, for a DO panel,
						// from the documents of the collection walked in UI mode.
						int cntduplic = 0;
						if (!IsDO())
						{
							for (int i = 0; i < SelectedRows.Length; i++)
							{
								cntduplic += (SelectedRows[i]) ? 1 : 0;
							}
						}
						else
						{
							IDCollection idc = Queries[0].IDColl;
							if (idc != null)
							{
								idc.set_UIMode(true);
								idc.MoveFirst();
								while (idc.GetAt() != null)
								{
									IDDocument doc = idc.GetAt();
									cntduplic += (doc.Selected()) ? 1 : 0;
									idc.MoveNext();
								}
								idc.set_UIMode(false);
							}
						}
						
						// With RD3 and no selected row nothing is duplicated; without RD3
						// MultipleDuplicate is called whatever the count.
						if (cntduplic == 0 && MainFrm.ParamsObj().UseRD3)
						{
							SendPositions = true;
							break;
						}
						
						MultipleDuplicate(MainFrm);
					}
					else
						DuplicateRecord(MainFrm);
					SendPositions = true;
					break;
				
				case (int) Glb.PCM_PRINT: 
					PrintBook(MainFrm);
					SendPositions = false;
					break;
				
				case (int) Glb.PCM_FORMLIST: 
					// Toggles between list and form through set_Layout, so the same layout checks
					// and events apply.
					int n = (PanelMode == (int) Glb.PANEL_LIST)?(int) Glb.PANEL_FORM:(int) Glb.PANEL_LIST;
					set_Layout(n);
					SendPositions = true;
					break;
				
				case (int) Glb.PCM_ATTACH: 
					OpenAttachmentForm();
					SendPositions = false;
					break;
				
				case (int) Glb.PCM_CSV: 
					if (EnableMultipleSel() && ShowMultipleSel())
					{
						int cntexport = 0;
						if (!IsDO())
						{
							for (int i = 0; i < SelectedRows.Length; i++)
							{
								cntexport += (SelectedRows[i]) ? 1 : 0;
							}
						}
						else
						{
							IDCollection idc = Queries[0].IDColl;
							if (idc != null)
							{
								idc.set_UIMode(true);
								idc.MoveFirst();
								while (idc.GetAt() != null)
								{
									IDDocument doc = idc.GetAt();
									cntexport += (doc.Selected()) ? 1 : 0;
									idc.MoveNext();
								}
								idc.set_UIMode(false);
							}
						}
						
						// With RD3, multi-selection shown and nothing selected, the export is
						// skipped; without multi-selection the whole data is exported.
						if (cntexport == 0 && MainFrm.ParamsObj().UseRD3)
						{
							SendPositions = false;
							break;
						}
					}
					
					ExportData();
					SendPositions = false;
					break;
				
				case (int) Glb.PCM_GROUP: 
					HandleGrouping();
					break;
			
			}
			return true;
		}
		
		
		/// <summary> Imposta il campo con focus, in quale componente è specificato da Parent.ActiveElement
		/// e PanelPage se la proprietà Container.ActivePage è uguale a Form.
		/// NewRow / NewCol specificano la riga e colonna dove spostarsi, ma solo se Prio >= Parent.FocusPriority.
		/// Se non specificato il default esegue il setting immediatamente e forza NewRow
		/// ad AttR se = -1. In più, se FlSkipDisabled = true e c'è bisogno
		/// di spostarsi, si sposta sul primo campo enabled.
		/// </summary>
		public void SetInput()
		{
			// Default request: active row, first field in tab order, PRIO_SET priority, disabled
			// fields skipped, no forcing.
			SetInput(- 1, - 1, (int) EFocusPriority.PRIO_SET, true, false);
		}
		
		public void SetInput(int NewRow, int NewCol, int Prio)
		{
			SetInput(NewRow, NewCol, Prio, true, false);
		}
		
		public void SetInput(int NewRow, int NewCol, int Prio, bool FlSkipDisabled)
		{
			SetInput(NewRow, NewCol, Prio, FlSkipDisabled, false);
		}
		
		/// <summary>
		/// Requests at or below PRIO_SET are ignored for hidden, collapsed or unexposed panels; a
		/// request wins if forced, of higher priority than Parent.FocusPriority, or of equal
		/// priority on the active row.
		/// </summary>
		public void SetInput(int NewRow, int NewCol, int Prio, bool FlSkipDisabled, bool flForce)
		{
			// I campi nascosti non vanno presi per ovvi motivi!
			if (Prio <= (int) EFocusPriority.PRIO_SET)
			{
				if (!Visible || Collapsed || !Exposed())
					return ;
			}

			if (Parent != null)
			{
				if (flForce || (Prio > Parent.FocusPriority || (Prio == Parent.FocusPriority && NewRow == AttR)))
				{
					if (NewRow == - 1)
						NewRow = AttR;

					// A row outside the visible window ends the call without touching focus or
					// selection.
					if (NewRow < 0 || NewRow >= NumRows)
					{
						return ;
					}

					// Without a column the first field in tab order is used, and skipping of
					// disabled fields is switched on.
					if (NewCol == - 1)
					{
						NewCol = GetTabOrderFieldIdx(0, PanelMode);
						if (!FlSkipDisabled)
							FlSkipDisabled = true;
					}

					if (FlSkipDisabled)
					{
						// The scan starts at NewCol and, with advanced tab order, maps each later
						// position through the tab order; the first present field that is enabled,
						// or an enabled button outside the list on desktop, is chosen.
						int p = NewCol;
						int firstvlfld = -1;
						bool bset = false;
						for (; p < Fields.Length; p++)
						{
							int q = p;
							if (IsAdvTabOrderEnabled() && p != NewCol)
							{
								q = GetTabOrderFieldIdx(p, PanelMode);
							}
							if (Fields[q].IsPresent())
							{
								if (Fields[q].IsEnabled(NewRow) || (Fields[q].IsEnabledButton() && PanelMode != (int) Glb.PANEL_LIST && !MainFrm.IsMobile()))
								{
									NewCol = q;
									bset = true;
									break;
								}
							}
							else
							{
								continue;
							}
							// Remembers the first present field with an empty ValueList that was
							// not chosen, as the last fallback.
							if (Fields[q].IsPresent() && Fields[q].ValueList.Count == 0 && firstvlfld == -1)
							{
								firstvlfld = q;
							}
						}
						if (!bset)
						{
							// Second pass from the start of the tab order, looking for a present,
							// visible, read-only field.
							p = 0;
							for (; p < Fields.Length; p++)
							{
								int q = GetTabOrderFieldIdx(p, PanelMode);
								if (Fields[q].IsPresent() && Fields[q].IsVisible(NewRow) && Fields[q].IsReadOnly(Fields[q].VisualStyle, NewRow))
								{
									NewCol = p;
									bset = true;
									break;
								}
							}
						}
						if (!bset && firstvlfld > -1)
						{
							NewCol = firstvlfld;
						}
					}
					// FocusPriority is raised to Prio before the check below, so within it only
					// Prio == PRIO_SET and the row decide.
					Parent.FocusPriority = Prio;
					bool bsetactive = true;
					if (Prio == (int) EFocusPriority.PRIO_SET && Prio == Parent.FocusPriority && NewRow == AttR)
					{
						String actelm = Parent.ActiveElement;
						// ActiveElement has the form F<frame>C<column>R<row>. Example: "F2C5R0"
						// gives frame 2, column 5, row 0.
						if (actelm.Length > 5 && actelm.StartsWith("F"))
						{
							int poss = actelm.IndexOf("C");
							int posr = actelm.IndexOf("R");
							try
							{
								// A malformed string or invalid index throws and is swallowed,
								// leaving bsetactive true.
								int oFrm = System.Int32.Parse(actelm.Substring(1, (poss) - (1)));
								int oCol = System.Int32.Parse(actelm.Substring(poss + 1, (posr) - (poss + 1)));
								int oRow = System.Int32.Parse(actelm.Substring(posr + 1));
								IDPanel oPanel = (IDPanel) Parent.Frames[oFrm].Content;
								PField oField = oPanel.bFields(oCol);
								PValue oValue = oField.bValues(oRow);
								if (oValue.GetErrorType() != (int) IDValidation.VAL_VALID && oFrm == FrIndex)
									bsetactive = false;
							}
							catch (System.Exception)
							{ }
						}
					}
					// A field of this panel that holds an invalid value keeps the active element,
					// so focus stays on the error.
					if (bsetactive)
					{
						Parent.ActiveElement = "F" + FrIndex + "C" + NewCol + "R" + NewRow;
					}
					
					
					// The row is selected even when the active element was kept.
					set_SelectedRow(NewRow);
					return ;
				}
			}
		}
	}
}
