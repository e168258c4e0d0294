namespace com.obrivia.ids
{
	/// <summary>
	/// Global definitions of RD3 internal elements.
	/// </summary>
	public class RD3Glb
	{

		/// <summary>
		/// Timer events on client side
		/// </summary>
		public const int EVENT_CLIENTSIDE = 0x1;
		/// <summary>
		/// Timer events on server side
		/// </summary>
		public const int EVENT_SERVERSIDE = 0x2;
		/// <summary>
		/// Immediate timer event. If repeats are not set, once event is processed
		/// remains in event list. If repeats are set, rate property is disregard
		/// and processed constantly (good to update display during tasks)
		///
		/// </summary>
		public const int EVENT_IMMEDIATE = 0x4;
		/// <summary>
		/// Event execution blocks gui interaction
		/// </summary>
		public const int EVENT_BLOCKING = 0x8;
		/// <summary>
		/// Attention flags for immediate events-on client side only
		/// </summary>
		public const int EVENT_URGENT = 0xF;
		/// <summary>
		/// Active event flags mask
		/// </summary>
		public const int EVENT_ACTIVE = 0x7;
		/// <summary>
		/// Deferred event flags mask
		/// </summary>
		public const int EVENT_DEFERRED = 0x3;

		/// <summary>
		/// Part border type
		/// </summary>
		public const int BORDER_NONE = 1;
		/// <summary>
		/// Part border type
		/// </summary>
		public const int BORDER_THIN = 2;
		/// <summary>
		/// Part border type
		/// </summary>
		public const int BORDER_THICK = 3;

		/// <summary>
		/// Key behavior code for form. Intercept only ENTER/ESC for current OCX
		/// </summary>
		public const int KEYS_ENTERESC = 1;
		/// <summary>
		/// Key behavior code for form. Intercept only arrow keys and standard movements
		/// </summary>
		public const int KEYS_MOVEMENT = 2;
		/// <summary>
		/// Key behavior code for form. Intercept only allow navigating with alphanumerical.
		/// </summary>
		public const int KEYS_ALPHANUMERICAL = 4;
		/// <summary>
		/// Window event properties values
		/// </summary>
		public const int WEP_CAPTION = 0; //strCaption
		public const int WEP_REFRESHINT = 1; //strRefreshInterval
		public const int WEP_WIDGETMODE = 2; //strWidgetmode
		public const int WEP_ACTIVEFORM = 3; //strActiveForm
		public const int WEP_USEDECIMALDOT = 4; //strUseDecimalDot
		public const int WEP_WELCOME = 5; //strWelcome
		public const int WEP_DEBUGTYPE = 6; //strDebugType
		public const int WEP_HELPFILE = 7; //strHelpFile
		public const int WEP_IMAGE = 8; //strImgHandler
		public const int WEP_CMDPROMPT = 9; //strCmdPrompt
		public const int WEP_PROGRESSFILE = 10; //strProgressFile
		public const int WEP_ENTRYPOINT = 11; //strEntryPoint
		public const int WEP_ENABLEGFX = 12; //strEnableGFX
		public const int WEP_MENUTYPE = 13; //strMenuType
		public const int WEP_ENABLESND = 14; //strIsSoundEnabled
		public const int WEP_SHOWLOGOFF = 15; //strShowLogoff
		public const int WEP_REFRESHLOC = 16; //strClientRefreshLoc
		public const int WEP_MENUWIDTH = 17; //strMenuWidth
		/// <summary>
		/// From here the trailing comments mark some entries as numeric. The names before this
		/// carry no such mark.
		/// </summary>
		public const int WEP_ACCENTCOLOR = 18; //(numeric) sysAccentColor
		public const int WEP_DEVICEMOTION = 19; // (numeric) AllowDeviceMotion
		/// <summary>
		/// Sits among the colour entries, so the colour codes 18, 21 to 26 are not one contiguous
		/// block. Code that loops over colours cannot assume a range.
		/// </summary>
		public const int WEP_VISPROP = 20; //window behaviour if not found
		public const int WEP_SECCOLOR = 21; //(numeric) sysSecondaryColor
		public const int WEP_DANGERCOLOR = 22; //(numeric) sysDangerColor
		public const int WEP_LIGHTCOLOR = 23; //(numeric) sysLightColor
		public const int WEP_DARKCOLOR = 24; //(numeric) sysDarkColor
		public const int WEP_BRIGHTCOLOR = 25; //(numeric) sysBrightColor
		public const int WEP_VIBRANTCOLOR = 26; //(numeric) sysVibrantColor
        /// <summary>
        /// The last numbered window property. Anything added after it must keep the run unbroken so
        /// WEP_MAXPROP stays one past the end.
        /// </summary>
        public const int WEP_RTCRESET = 27; //strRuleTableCacheReset 
        /// <summary>
        /// Equals the highest WEP_ index plus one, so it works as the count of window properties. A
        /// new property takes index 28 and this moves to 29.
        /// </summary>
        public const int WEP_MAXPROP = 28; //number of properties
        /// <summary>
		/// Generic properties in one visualization
		/// </summary>
		public const int VIS_CONTROLTYPE = 0; //(screen to print control) numCtrlType
		public const int VIS_MASK = 1; //strMask
		public const int VIS_ROWOFFSET = 2; //numRowOffset
		public const int VIS_FLAGS = 3; //numFlags
		public const int VIS_LETTERSPACING = 4; //numLetterSpace
		public const int VIS_WORDSPACING = 5; //numWordSpace
		public const int VIS_HORIZONTALSCALE = 6; //numHScale
		public const int VIS_DERIVED = 7; //strDerivedField
		public const int VIS_CURSOR = 8; //strCursor
		public const int VIS_HEADOFFSET = 9; //prtHeaderOffset
		public const int VIS_CLASSNAME = 10; //strClsName
		public const int VIS_CLASSHEADER = 11; //strHeader
		/// <summary>
		/// Count of visualization properties, one past VIS_HEADOFFSET (9) plus VIS_CLASSNAME and
		/// VIS_CLASSHEADER, giving 12.
		/// </summary>
		public const int VIS_MAXPROP = 12; //number of properties
		/// <summary>
		/// Command Handler properties
		/// </summary>
		public const int CMH_SUPPRMENU = 0; //Suppress the "Edit" menu
		/// <summary>
		/// The only command handler property is index 0, so the count is 1.
		/// </summary>
		public const int CMH_MAXPROP = 1; //number of direct descendants
		/// <summary>
		/// Command node properties.
		/// </summary>
		public const int CMD_IDXFORM = 0; //strIdxObj
		public const int CMD_CAPTION = 1; //strText
		public const int CMD_TOOLTIP = 2; //strToolTip
		public const int CMD_IDX = 3; //strIdxNode
		public const int CMD_EXPANDED = 4; //strExpanded
		public const int CMD_LEVEL = 5; //strLevelDeep
		public const int CMD_ISMENU = 6; //strIsMenu
		public const int CMD_ISTOOLBAR = 7; //strIsToolbar
		public const int CMD_SHOWNAMES = 8; //strShowNames
		public const int CMD_REQUIRECONFIRMATION = 9; //strRequireConfirmation
		public const int CMD_TOOLNAME = 10; //strToolName
		public const int CMD_IMAGE = 11; //strImage
		public const int CMD_CONFIRMTEXT = 12; //strConfirmText
		public const int CMD_ENABLED = 13; //strEnabled
		public const int CMD_VISIBLE = 14; //strVisible
		public const int CMD_TOOLCONT = 15; //strToolCont
		public const int CMD_FKNUM = 16; //strFuncKeyNum
		public const int CMD_CMDCODE = 17; //strCommandCode
		public const int CMD_WIDTH = 18; //strToolButtonWidth
		public const int CMD_TOOLHL = 19; //strHighlighted
		public const int CMD_ACCELL = 20; //strAccelerator
		public const int CMD_FORMLIST = 21; //strFormsList
		/// <summary>
		/// CMD_CANDRAG and CMD_CANDROP form a pair. The same drag and drop pair appears as
		/// WFR_DRAG/WFR_DROP and BOX_CANDRAG/BOX_CANDROP, each with its own index.
		/// </summary>
		public const int CMD_CANDRAG = 22; //strCanDrag - In SCZ menus this command can be dragged.
		public const int CMD_CANDROP = 23; //strCanDrop - In SCZ menus this command can be dropped.
		public const int CMD_BADGE = 24; //numBadge - number badgeas
		public const int CMD_CLASS = 25; //strClassName
		/// <summary>
		/// One past CMD_CLASS (25). Indices 0 to 25 are all used with no gaps, so a new entry goes
		/// at 26 and this becomes 27.
		/// </summary>
		public const int CMD_MAXPROP = 26; //no of direct descendant properties
		/// <summary>
		/// Indicator properties
		/// </summary>
		public const int IND_IDXFORM = 0; //strIdxObj
		public const int IND_WIDTH = 1; //numIdnWidth
		public const int IND_TOOLTIP = 2; //strToolTip
		public const int IND_STYLE = 3; //strIdnHack
		public const int IND_ENABLED = 4; //strEnableName
		public const int IND_VISIBLE = 5; //strVisibleName
		public const int IND_TEXT = 6; //strText
		public const int IND_IMAGE = 7; //strImage
		public const int IND_ALIGN = 8; //align
		/// <summary>
		/// One past IND_ALIGN (8). Indicator indices run 0 to 8 with no gaps.
		/// </summary>
		public const int IND_MAXPROP = 9; //no of direct descendant properties
		/// <summary>
		/// Timer properties
		/// </summary>
		public const int TIM_IDXFORM = 0; //strIdxObj
		public const int TIM_NUMTICKS = 1; //strNumTicks
		public const int TIM_INTERVAL = 2; //strInterval
		public const int TIM_ENABLED = 3; //strIsOn
		/// <summary>
		/// Timer properties use indices 0 to 3, so the count is 4.
		/// </summary>
		public const int TIM_MAXPROP = 4; //no of direct descendance
		// properties
		/// <summary>
		/// Form properties
		/// </summary>
		public const int FRM_IDXFORM = 0; //strIdxObj
		public const int FRM_CAPTION = 1; //strCaption
		public const int FRM_MODAL = 2; //strIsModal
		public const int FRM_DOCKED = 3; //strDocked
		public const int FRM_DOCKTYPE = 4; //strDocktype
		public const int FRM_VISIBLE = 5; //strVisible
		public const int FRM_TOOLBARPOS = 6; //strToolbarAlign
		public const int FRM_WINSTATE = 7; //strWindowState
		public const int FRM_FORMLEFT = 8; //strLeft
		public const int FRM_FORMTOP = 9; //strTop
		public const int FRM_FORMWIDTH = 10; //strWidth
		public const int FRM_FORMHEIGHT = 11; //strHeight
		public const int FRM_RESMODEW = 12; //strResModeW
		public const int FRM_RESMODEH = 13; //strResModeH
		public const int FRM_PREVIEW = 14; //strPreview
		public const int FRM_BORDERTYPE = 15; //strBorderType
		/// <summary>
		/// FRM_VISPROP, PAN_VISPROP, FLD_VISPROP, BOX_VISPROP and WEP_VISPROP share a purpose but
		/// each sits at a different index in its own table.
		/// </summary>
		public const int FRM_VISPROP = 16; //client visibility for subject not found
		public const int FRM_IMAGE = 17; //strImage
		public const int FRM_WEBCAPTION = 18; //strSessionCaption
		public const int FRM_BACKBUTTXT = 19; //alternative of default back button title
		public const int FRM_CLOSEONSEL = 20; //auto-dismiss form on select at runtime
		public const int FRM_CLASSNAME = 21; //strClassName
		public const int FRM_RELATEDTO = 22; //strRelatedTo
		public const int FRM_RELATEPOS = 23; //strRelatePosition
		/// <summary>
		/// One past FRM_RELATEPOS (23). Inserting a form property anywhere but the end would shift
		/// every later index.
		/// </summary>
		public const int FRM_MAXPROP = 24; //no of direct descendant properties
		/// <summary>
		/// Area panel properties
		/// </summary>
		public const int AFR_CAPTION = 0; //strCaption
		public const int AFR_VERTICAL = 1; //strVertical
		/// <summary>
		/// Although marked as not used, this slot must stay. Removing it would shift AFR_FRHIDDEN
		/// and every later index down by one.
		/// </summary>
		public const int AFR_WIDTH = 2; //strWidth-Not used, "attached" frames
		public const int AFR_HEIGHT = 3; //strHeight-Not used, "attached" frames
		public const int AFR_MINWIDTH = 4; //strMinWidth-Not used, "attached" frames
		public const int AFR_MINHEIGHT = 5; //strMinHeight-Not used, "attached" frames
		public const int AFR_MAXWIDTH = 6; //strMaxWidth-Not used, "attached" frames
		public const int AFR_MAXHEIGHT = 7; //strMaxHeight-Not used, "attached" frames
		public const int AFR_FRHIDDEN = 8; //strFrameHidden
		public const int AFR_USESMALLICON = 9; //strUseSmallIcon
		public const int AFR_CHILD1 = 10; //strChild1
		public const int AFR_CHILD2 = 11; //strChild2
		public const int AFR_FRBORDER = 12; //strFrBorder
		public const int AFR_ORGWIDTH = 13; //strOrgWidth - internal use
		public const int AFR_ORGHEIGHT = 14; //strOrgHeight - internal use
		public const int AFR_CLASSNAME = 15; //strClassName
		/// <summary>
		/// One past AFR_CLASSNAME (15). The unused size entries 2 to 7 still hold their indices,
		/// and the ones after them depend on that.
		/// </summary>
		public const int AFR_MAXPROP = 16; //no of direct descendant properties
		/// <summary>
		/// Web panel properties
		/// </summary>
		public const int WFR_VISIBLE = 1; //strVisible
		public const int WFR_COLLAPSED = 2; //strCollapsed
		public const int WFR_COLLAPSABLE = 3; //strCollapsable
		public const int WFR_LOCKED = 4; //strLocked
		public const int WFR_LOCKABLE = 5; //strLockable
		public const int WFR_IMAGE = 6; //strImage
		public const int WFR_SHOWSCROLLBAR = 7; //strShowScrollBar
		public const int WFR_DRAG = 8; //strCanDrag - In SCZ menus this panel can be dragged.
		public const int WFR_DROP = 9; //strCanDrop - In SCZ menus this panel can be dropped
		/// <summary>
		/// Not one past a list that starts at 0: it equals the last index (9) plus one, so it
		/// counts slot 0, which has no name. A loop from 0 to WFR_MAXPROPS-1 meets that empty slot
		/// first.
		/// </summary>
		public const int WFR_MAXPROPS = 10;
		/// <summary>																   	
		/// Panel Properties
		/// </summary>
		public const int PAN_PANELMODE = 0; //strPanelMode
		public const int PAN_STATUS = 1; //strStatus
		public const int PAN_NUMROWS = 2; //strRows
		public const int PAN_MAXHROW = 3; //strHrows
		public const int PAN_PANELPAGE = 4; //strFoldup
		public const int PAN_HEADERSIZE = 5; //strHeaderSize
		public const int PAN_SHOWROWSELECTOR = 6; //strRowSelector
		public const int PAN_SHOWMULTIPLESEL = 7; //strMultipleSel
		public const int PAN_ENABLEMULTIPLESEL = 8; //FlgSetMultipleSel
		public const int PAN_DYNAMICROWS = 9; //strDynamicRows
		public const int PAN_DYNAMICHEIGHT = 10; //strDynamicHeight
		public const int PAN_HASSCROLLBAR = 11; //strScrollbar
		public const int PAN_HASLIST = 12; //strList
		public const int PAN_HASFORM = 13; //strForm
		public const int PAN_CANUPDATE = 14; //strWrite
		public const int PAN_CANDELETE = 15; //strDelete
		public const int PAN_CANINSERT = 16; //strInsert
		public const int PAN_CANSEARCH = 17; //strQBE
		public const int PAN_CANSORT = 18; //strSort
		public const int PAN_LISTLEFT = 19; //strLeft
		public const int PAN_LISTTOP = 20; //strTop
		public const int PAN_LISTWIDTH = 21; //strWidth
		public const int PAN_LISTHEIGHT = 22; //strHeight
		public const int PAN_ACTUALROW = 23; //strActualRow
		public const int PAN_VRESMODE = 24; //strResModeV
		public const int PAN_HRESMODE = 25; //strResModeH
		public const int PAN_VISUALSTYLE = 26; //any - number of used pseudo style
		public const int PAN_FIXEDCOLS = 27; //strFixedColumns
		public const int PAN_QBETIP = 28; //strQBEMute
		/// <summary>
		/// Has no trailing field name, unlike its neighbours, but it still holds index 29 in the
		/// unbroken run.
		/// </summary>
		public const int PAN_SHOWTOOLBAR = 29;
		public const int PAN_SHOWSTATUSBAR = 30; //Show Status Bar
		public const int PAN_ACTUALPOSITION = 31; //strActualPosition
		public const int PAN_TOTALROWS = 32; //strTotalRows
		public const int PAN_ENABLEDCOMMANDS = 33; //strEnabledComands
		/// <summary>
		/// The trailing name differs in form from the str-prefixed names around it. Go by the
		/// constant's name when mapping it.
		/// </summary>
		public const int PAN_HASBOOK = 34; //UITestRec.Enabled
		public const int PAN_MASTER = 35; //strIsMaster
		public const int PAN_ADVTAB = 36; //strAdvTab
		public const int PAN_ACTIVATERIGHTCLICK = 37; //strActRCOnSel
		public const int PAN_INFOMSG = 38; //StrInfoMsg
		public const int PAN_SINGLEDOC = 39; //strRenderOneDoc
		public const int PAN_CONFIRMDEL = 40; //strConfirmDel
		public const int PAN_CMDBLOCK = 41; //strContext
		public const int PAN_REORDERCOLUMN = 42; //strReorderColumn
		public const int PAN_RESIZECOLUMN = 43; //strResizeColumn
		public const int PAN_SENDGROUPS = 44; //strGroups
		public const int PAN_GROUPING = 45; //strSortOrder
		public const int PAN_SHOWGROUPUI = 46; //strGroupSortUI
		public const int PAN_HLDELETE = 47; //HighlightDeleteButton
		public const int PAN_SELALLONLYVIS = 48; //RunEditorSelCrossAll
		public const int PAN_TIPONEACHROW = 49; //strTooltipOnEachRow
		public const int PAN_ENABLEINSERTLOCKED = 50; //strInsertOnLock
		public const int PAN_HASDOCTEMPLATE = 51; //strHasDocTemplate
		public const int PAN_VISPROP = 52; //client visibility for subject not found
		public const int PAN_LOADPOL = 53; //strLoadPhilos
		public const int PAN_PULLREF = 54; //strPullReferences
		public const int PAN_EXTENABLEDCOMMANDS = 55; //strExtEnabledComands
		public const int PAN_ENLISTQBE = 56; //strEnlistQBE
		public const int PAN_FLUIDPANEL = 57; //strAdjustHeightToRows
		/// <summary>
		/// One past PAN_FLUIDPANEL (57). Panel indices 0 to 57 are all taken.
		/// </summary>
		public const int PAN_MAXPROPS = 58; //no of direct descendant properties
		/// <summary>
		/// Field properties
		/// </summary>
		public const int FLD_INDEX = 0; //strIdxObj
		public const int FLD_VISIBLE = 1; //strFlgVisible
		public const int FLD_ENABLED = 2; //strFlgEnable
		/// <summary>
		/// FLD_VISATTR and the entries from FLD_PAGE to FLD_VALUELIST carry no field name comment.
		/// They still take their place in the unbroken 0 to 80 run.
		/// </summary>
		public const int FLD_VISATTR = 3;
		public const int FLD_LISTLIST = 4; //strFlgIsInList
		public const int FLD_CANACTIVATE = 5; //strFlgCanActivate
		public const int FLD_OPTIONAL = 6; //strFlgIsOptional
		public const int FLD_IMAGE = 7; //strImage
		public const int FLD_HEADER = 8; //strHeader
		public const int FLD_TOOLTIP = 9; //strToolTip
		public const int FLD_PAGE = 10;
		public const int FLD_GROUP = 11;
		public const int FLD_DATATYPE = 12;
		public const int FLD_MAXLENGTH = 13;
		public const int FLD_SORTMODE = 14;
		public const int FLD_INLIST = 15;
		public const int FLD_LISTHEADER = 16;
		public const int FLD_HDRLIST = 17;
		public const int FLD_HDRLISTABOVE = 18;
		public const int FLD_LISTLEFT = 19;
		public const int FLD_LISTTOP = 20;
		public const int FLD_LISTWIDTH = 21;
		public const int FLD_LISTHEIGHT = 22;
		public const int FLD_LISTNUMROWS = 23;
		public const int FLD_LISTHRESMODE = 24;
		public const int FLD_LISTVRESMODE = 25;
		public const int FLD_LISTHDRSIZE = 26;
		public const int FLD_INFORM = 27;
		public const int FLD_FORMHEADER = 28;
		public const int FLD_HDRFORM = 29;
		public const int FLD_HDRFORMABOVE = 30;
		public const int FLD_FORMLEFT = 31;
		public const int FLD_FORMTOP = 32;
		public const int FLD_FORMWIDTH = 33;
		public const int FLD_FORMHEIGHT = 34;
		public const int FLD_FORMNUMROWS = 35;
		public const int FLD_FORMHRESMODE = 36;
		public const int FLD_FORMVRESMODE = 37;
		public const int FLD_FORMHDRSIZE = 38;
		public const int FLD_IDXPANEL = 39;
		public const int FLD_SUBFRAME = 40;
		public const int FLD_VALUELIST = 41;
		public const int FLD_ACTWIDTH = 42; //strActWidth
		public const int FLD_ACTIMAGE = 43; //strActImage
		public const int FLD_TABORDER = 44; //strTabOrder
		public const int FLD_QVS = 45; //strQVS
		public const int FLD_EDITORTYPE = 46; //strEditorType
		public const int FLD_SCALE = 47; //strScale
		public const int FLD_CMDIDX = 48; //strProfileIdx
		public const int FLD_CAUSEVALIDATION = 49; //strCauseValidation
		public const int FLD_ACTIVABLEDISABLED = 50; //strActivableDisabled
		public const int FLD_CANSORT = 51; //strFlgCanSort
		public const int FLD_LKE = 52; //strLke
		public const int FLD_QBEENAB = 53; //strFlgQbeEnab
		public const int FLD_SUPERACTIVE = 54; //strFlgSuperActive
		public const int FLD_USEHL = 55; //strFlgUseHl
		public const int FLD_VISPROP = 56; //client vis. for subject not found
		public const int FLD_UNBOUND = 57; //strFlgIsUnboundField
		public const int FLD_COMBOMULTISEL = 58; //strFlgComboMultiSel
		public const int FLD_BACKCOLOR = 59; //strBackColor
		public const int FLD_FORECOLOR = 60; //strForeColor
		public const int FLD_FONTMOD = 61; //strFontMod
		public const int FLD_MASK = 62; //strMask
		public const int FLD_ALIGN = 63; //strAlign
		public const int FLD_USETEXTSELECTION = 64; //strFlgUseTextSelection
		public const int FLD_WATERMARK = 65; //strWatermark
		public const int FLD_IMGRESMODE = 66; //strFieldResModeImage
		public const int FLD_OPENCOMBO = 67; //strAutoOpenCombo
		public const int FLD_BADGE = 68; //numBadge
		public const int FLD_EDCOLORS = 69; //strColors
		public const int FLD_EDFONTS = 70; //strFonts
		public const int FLD_EDTOKENS = 71; //strTokens
		public const int FLD_EDTOOLBAR = 72; //strToolBar
		public const int FLD_EDCOMMANDS = 73; //strCommands
		public const int FLD_DEFFORMAT = 74; //strDefFormat
		public const int FLD_CLASSNAME = 75; //strClassName
		public const int FLD_POSDIMPERC = 76; //strPositionDimPerc
		public const int FLD_QBEFILTER = 77; //strQBEFilter
		public const int FLD_QBESENDCOMBO = 78; //strQBESendCombo
		public const int FLD_OPENQBEFILTERPOPUP = 79; //strOpenQBEFilterPopup
		public const int FLD_ROWBREAKBEFORE = 80; //strIsRowBreakBefore
		/// <summary>
		/// One past FLD_ROWBREAKBEFORE (80). This is the widest table here at 81 entries, and every
		/// index below it is used.
		/// </summary>
		public const int FLD_MAXPROPS = 81; //no of direct descendants
		/// <summary>
		/// Value properties
		/// </summary>
		public const int VAL_TEXT = 0; //strValue
		public const int VAL_ERRORTEXT = 1; //strErrString
		public const int VAL_ERRORTYPE = 2; //strErrType
		public const int VAL_ENABLED = 3; //strFlgEnable
		public const int VAL_VISIBLE = 4; //strFlgVisible
		public const int VAL_VISUALSTYLE = 5; //strVisualStyle
		public const int VAL_TOOLTIP = 6; //strToolTip
		public const int VAL_INDEX = 7; //strIdxObj
		public const int VAL_ROWSEL = 8; //strIsRowSelected
		public const int VAL_VALUELIST = 9; //strValueList
		public const int VAL_BACKCOLOR = 10; //strBackColor
		public const int VAL_FORECOLOR = 11; //strForeColor
		public const int VAL_FONTMOD = 12; //strFontMod
		public const int VAL_MASK = 13; //strMask
		public const int VAL_ALIGN = 14; //strAlign
		public const int VAL_BADGE = 15; //strBadge-decides the bubble hanging from the cell
		/// <summary>
		/// One past VAL_BADGE (15). Several names here repeat FLD_ names (BACKCOLOR, FORECOLOR,
		/// FONTMOD, MASK, ALIGN) at different indices, so one table's constant must never be used
		/// to index the other.
		/// </summary>
		public const int VAL_MAXPROPS = 16; //no of direct descendant properties
		/// <summary>
		/// Properties Page properties
		/// </summary>
		public const int PPG_STYLE = 0; //strPageStyle
		public const int PPG_VISUALSTYLE = 1; //strVisualStyle
		public const int PPG_FLAGS = 2; //strPageFlags
		public const int PPG_IMAGE = 3; //strPageImage
		public const int PPG_HEADER = 4; //strPageHeader
		public const int PPG_TOOLTIP = 5; //strToolTip
		public const int PPG_INDEX = 6; //strIdxObj
		public const int PPG_BADGE = 7; //strPageBadge
		/// <summary>
		/// Page property indices run 0 to 7. PPG_INDEX is 6 here, while the matching index in other
		/// tables is 0.
		/// </summary>
		public const int PPG_MAXPROPS = 8; //no of direct descendant properties
		/// <summary>
		/// Properties Page Row properties
		/// </summary>
		public const int PGR_PAGE = 0; //strPageNumber
		public const int PGR_VISUALSTYLE = 1; //strVisualStyle
		public const int PGR_FLAGS = 2; //strPageFlags
		public const int PGR_IMAGE = 3; //strPageImage
		public const int PGR_HEADER = 4; //strPageHeader
		public const int PGR_TOOLTIP = 5; //strToolTip
		public const int PGR_LISTLEFT = 6; //strListLeft
		public const int PGR_LISTTOP = 7; //strListTop
		public const int PGR_LISTWIDTH = 8; //strListWidth
		/// <summary>
		/// The constant name is spelled HEIGTH while its field is strListHeight. Code that refers
		/// to it must use the name as written.
		/// </summary>
		public const int PGR_LISTHEIGTH = 9; //strListHeight
		public const int PGR_FORMLEFT = 10; //strFormLeft
		public const int PGR_FORMTOP = 11; //strFormTop
		public const int PGR_FORMWIDTH = 12; //strFormWidth
		public const int PGR_FORMHEIGHT = 13; //strFormHeight
		public const int PGR_FORMHDRPOS = 14; //strForHdrPos
		/// <summary>
		/// Spelled LISTHDERPOS. It pairs with PGR_FORMHDRPOS at 14.
		/// </summary>
		public const int PGR_LISTHDERPOS = 15; //strListHdrPos
		public const int PGR_HEADERHEIGHT = 16; //strHdrHeight
		public const int PGR_HEADERWIDTH = 17; //strHeaderWidth
		public const int PGR_INLIST = 18; //strIsInList
		public const int PGR_COLLAPSIBLE = 19; //strCollapsible
		public const int PGR_COLLAPSED = 20; //strCollapsed
		public const int PGR_CLASSNAME = 21; //strClassName
		/// <summary>
		/// One past PGR_CLASSNAME (21). Page rows share their first six names with PPG_ but not
		/// their indices: PGR_PAGE takes slot 0.
		/// </summary>
		public const int PGR_MAXPROPS = 22; //no of direct descendant properties
		/// <summary>
		/// Message properties
		/// </summary>
		public const int MSG_CODE = 0; //strMsgCode
		public const int MSG_TEXT = 1; //strMsgText
		public const int MSG_ICON = 2; //strMsgIcon
		public const int MSG_TYPE = 3; //strMsgType
		public const int MSG_TEMPORARY = 4; //strMsgTemp
		/// <summary>
		/// Message properties use 0 to 4, so the count is 5.
		/// </summary>
		public const int MSG_MAXPROPS = 5; //no of direct descendant properties
		/// <summary>
		/// Tab Viewer properties
		/// </summary>
		public const int TBV_SELECTEDTAB = 0; //strSelectedTab
		public const int TBV_PLACEMENT = 1; //strPlacement
		public const int TBV_HIDDENTABS = 2; //strHiddenTabs
		public const int TBV_AUTOSIZE = 3; //strOrgAutoHeight
		/// <summary>
		/// Tab viewer indices run 0 to 3.
		/// </summary>
		public const int TBV_MAXPROPS = 4; //no of direct children properties
		/// <summary>
		/// Tab Item properties
		/// </summary>
		public const int TAB_CONTENT = 0; //strContent
		public const int TAB_IMAGE = 1; //strImage
		public const int TAB_HEADER = 2; //strHeader
		public const int TAB_TOOLTIP = 3; //strToolTip
		public const int TAB_STYLE = 4; //strStyle
		public const int TAB_BADGE = 5; //strTabBadge -decides the bubble showing in the desktop tab header
		/// <summary>
		/// Tab item indices run 0 to 5. TAB_BADGE is the last entry.
		/// </summary>
		public const int TAB_MAXPROPS = 6; //no of direct children properties
		/// <summary>
		/// Button Bar Properties
		/// </summary>
		public const int BBR_CMDSETIDX = 0; //strCmdSetIdx
		public const int BBR_VERTICAL = 1; //strVertical
		/// <summary>
		/// Button bar indices run 0 to 1.
		/// </summary>
		public const int BBR_MAXPROPS = 2; //no of direct children properties
		/// <summary>
		/// Tree Properties
		/// </summary>
		public const int TRE_SELECTEDNODE = 0; //"strSelectedNode
		public const int TRE_SELECTMULTI = 1; //strSelectMulti";
		public const int TRE_DRAGANDDROP = 2; //strDragAndDrop";
		public const int TRE_ACTIVATEONEXPAND = 3; //strActivateOnExpand";
		public const int TRE_CTXMENUIDX = 4; //strPopupIdxCmd";
		public const int TRE_ENABLED = 5; //strEnabled";
		public const int TRE_CHECKACTIVE = 6; //strCheckActive
		/// <summary>
		/// One past TRE_CHECKACTIVE (6).
		/// </summary>
		public const int TRE_MAXPROPS = 7; //no of direct descendant properties
		/// <summary>
		/// Tree Node Properties
		/// </summary>
		public const int TRN_ALREADYEXPANDED = 0; //strAlreadyExpanded
		public const int TRN_EXPANDED = 1; //strExpanded
		public const int TRN_CAPTION = 2; //strCaption
		public const int TRN_TOOLTIP = 3; //strToolTip
		public const int TRN_IMAGE = 4; //strImage
		public const int TRN_CANCHECK = 5; //strAcceptCheckBox
		public const int TRN_SELECTED = 6; //strSelected
		public const int TRN_BADGE = 7; //strTreeNodeBadge
		public const int TRN_CLASSNAME = 8; //strClassName
		/// <summary>
		/// One past TRN_CLASSNAME (8). Tree node indices are separate from the tree indices above
		/// even though both start at 0.
		/// </summary>
		public const int TRN_MAXPROPS = 9; //no of direct descendant properties
		/// <summary>
		/// Book Properties
		/// </summary>
		public const int BOK_SHOWTOOLBAR = 0; //strToolbar
		public const int BOK_SHOWSTATUSBAR = 1; //strStatusbar"
		public const int BOK_PAGENUM = 2; //strPageNum";
		public const int BOK_PAGETOTAL = 3; //strPageTotal";
		public const int BOK_PAGECONFIRMED = 4; //strPageConfirmed";
		public const int BOK_HIDEBORDER = 5; //strHideBorder";
		public const int BOK_ENABLEDCOMMANDS = 6; //strEnabledComands";
		public const int BOK_CACHESIZE = 7; //strCacheSize";
		public const int BOK_FIXEDWIDTH = 8; //strPageForceWidth";
		public const int BOK_FIXEDHEIGHT = 9; //strPageForceHeight";
		public const int BOK_SCROLLDIR = 10; //strPageScrollDir";
		public const int BOK_FORCESNAP = 11; //strForceSnap";
		public const int BOK_OPTIMIZEDOM = 12; //strOptimizeDom";
		/// <summary>
		/// One past BOK_OPTIMIZEDOM (12).
		/// </summary>
		public const int BOK_MAXPROPS = 13; //no of direct descendant properties
		/// <summary>
		/// Page Properties
		/// </summary>
		public const int PAG_PAGENUM = 0; //strPageNumber
		public const int PAG_UM = 1; //strUm
		public const int PAG_WIDTH = 2; //strWidth
		public const int PAG_HEIGHT = 3; //strHeight
		public const int PAG_FITMODE = 4; //strFitMode
		/// <summary>
		/// Page indices run 0 to 4. PAG_PAGENUM is at 0, while PGR_PAGE is also at 0 in its own
		/// table.
		/// </summary>
		public const int PAG_MAXPROPS = 5; //no of direct descendant properties
		/// <summary>
		/// Box properties
		/// </summary>
		public const int BOX_XPOS = 0; //strXPos
		public const int BOX_YPOS = 1; //strYPos
		public const int BOX_WIDTH = 2; //strWidth
		public const int BOX_HEIGHT = 3; //strHeight
		public const int BOX_VISATTR = 4; //strVisualAttribute
		public const int BOX_IMAGE = 5; //strImage
		public const int BOX_INTERLINE = 6; //strInterline
		public const int BOX_STRETCH = 7; //strFlgStretch
		public const int BOX_VISIBLE = 8; //strFlgVisible
		public const int BOX_CANDRAG = 9; //strCanDrag - In SCZ menus this item can be dragged.
		public const int BOX_CANDROP = 10; //strCanDrop - In SCZ menus this item can be dropped.
		/// <summary>
		/// Only column headers give this flag the meaning in its comment. The index is the same for
		/// every box.
		/// </summary>
		public const int BOX_CANTRANSFORM = 11; //strTransformableAsLink - In column headers indicates whether the header can be run
		public const int BOX_CANSCROLL = 12; //strCanScroll
		public const int BOX_TOOLTIP = 13; //strToolTip
		public const int BOX_GRAPHFILE = 14; //strGraphFile
		public const int BOX_GRAPHMAP = 15; //strMap
		public const int BOX_CANCLICK = 16; //strCanClick
		public const int BOX_VISPROP = 17; //client visibility for subject not found
		public const int BOX_SUBFORM = 18; //strSubFormIdx
		public const int BOX_BACKCOLOR = 19; //strBackColor
		public const int BOX_FORECOLOR = 20; //strForeColor
		public const int BOX_ALIGN = 21; //strAlign
		public const int BOX_FONTMOD = 22; //strFontMod
		public const int BOX_BADGE = 23; //strTabBadge - desides the bubble hanging from the corresponding tab
		public const int BOX_CLASSNAME = 24; //strClassName
		public const int BOX_VALIGN = 25; //strVerticalAlign
		/// <summary>
		/// One past BOX_VALIGN (25). Box indices 0 to 25 are all taken.
		/// </summary>
		public const int BOX_MAXPROPS = 26;
		/// <summary>
		/// Text properties
		/// </summary>
		public const int SPN_TEXT = 1; //strText
		public const int SPN_VALUE = 2; //strValue
		public const int SPN_VISATTR = 3; //strVisualAttribute
		public const int SPN_MAXLEN = 4; //strMaxLenght
		public const int SPN_VISIBLE = 5; //strFlgVisible
		public const int SPN_ENABLED = 6; //strFlgEnable
		public const int SPN_STRETCH = 7; //strStretchable
		public const int SPN_TOOLTIP = 8; //strToolTip
		public const int SPN_MIME = 9; //MimeType
		public const int SPN_HASIMAGE = 10; //FlgIsImage
		public const int SPN_VALUELIST = 11; //strValueList -normal value list
		public const int SPN_DATATYPE = 12; //strDataType - initial type of the label
		public const int SPN_SCALE = 13; //strScale - decimals to show on fields and functional labels
		public const int SPN_BACKCOLOR = 14; //strBackColor
		public const int SPN_FORECOLOR = 15; //strForeColor
		public const int SPN_FONTMOD = 16; //strFontMod
		public const int SPN_MASK = 17; //strMask
		public const int SPN_WATERMARK = 18; //watermark - only for parentless labels right now
		public const int SPN_CLASSNAME = 19; //strClassName
		/// <summary>
		/// Equals the last index (19) plus one, so the count includes the unnamed slot 0. That
		/// makes 20 slots for 19 named properties.
		/// </summary>
		public const int SPN_MAXPROPS = 20;
		/// <summary>
		/// Area Component properties
		/// </summary>
		public const int SEC_XPOS = 0; //strXPos
		public const int SEC_YPOS = 1; //strYPos
		public const int SEC_WIDTH = 2; //strWidth
		public const int SEC_HEIGHT = 3; //strHeight
		public const int SEC_VISATTR = 4; //strVisualAttribute
		public const int SEC_VISIBLE = 5; //strFlgVisible
		public const int SEC_NUMCOL = 6; //strNumCol
		public const int SEC_COLSPACE = 7; //strColSpace
		public const int SEC_MASTRO = 8; //strFlgMasterSize
		public const int SEC_RECNUM = 9; //strRecNum
		public const int SEC_OVERLAY = 10; //strFlgOnTop
		public const int SEC_CLASSNAME = 11; //strClassName
		/// <summary>
		/// One past SEC_CLASSNAME (11).
		/// </summary>
		public const int SEC_MAXPROPS = 12;
		//graphics properties
		public const int GRA_LIBRARY = 0; //strLibrary
		public const int GRA_FILE = 1; //strFile
		public const int GRA_CODICE = 2; //strCodice - InternalID
		public const int GRA_MAP = 3; //strMap
		public const int GRA_SWF = 4; //strFlgIsSwf
		public const int GRA_HEIGHT = 5; //strHeight
		public const int GRA_WIDTH = 6; //strWidth
		public const int GRA_ACTIVE = 7; //strActive
		public const int GRA_ERRTXT = 8; //internal use. UI Editor
		public const int GRA_EDITOR = 9; //internal use. UI Editor
		/// <summary>
		/// One past GRA_EDITOR (9). GRA_ERRTXT and GRA_EDITOR are internal but still counted.
		/// </summary>
		public const int GRA_MAXPROPS = 10; //We do not have direct descendance.
		/// <summary>
		/// Subframe properties.
		/// </summary>
		public const int SUF_HEIGHT = 0; //strWinHeight - Window Height requested by the 4GL application.
		public const int SUF_WIDTH = 1; //strWinWidth - Window Width requested by the 4GL application.
		/// <summary>
		/// Subframe indices run 0 to 1.
		/// </summary>
		public const int SUF_MAXPROPS = 2;
		/// <summary>
		/// 4GL Voice Properties.
		/// </summary>
		public const int VOICE_LISTENING = 0; //4GL Variable
		public const int VOICE_RESPONSE = 1; //Response emitted
		public const int VOICE_SAY = 2; //4GL Variable
		/// <summary>
		/// Voice indices run 0 to 2.
		/// </summary>
		public const int VOICE_MAXPROPS = 3; //No of directly nested properties.
		/// <summary>
		/// Desktop action elements
		/// </summary>
		public const int WEP_OBJ_SUPPRESSMENU = 1;
		public const int WEP_OBJ_MAINCAPTION = 2;
		public const int WEP_OBJ_HELPBUTTON = 3;
		public const int WEP_OBJ_DEBUGBUTTON = 4;
		public const int WEP_OBJ_CLOSEAPP = 5;
		public const int WEP_OBJ_STARTBUTTON = 6;
		public const int WEP_OBJ_CMDINPUT = 7;
		public const int WEP_OBJ_FORMLIST = 8;
		public const int WEP_OBJ_CLOSEALL = 9;
		/// <summary>
		/// UIScrollableZone properties declarations
		/// </summary>
		public const int SCZ_POSITION = 0; //strPosition - position of the start of main div
		public const int SCZ_TABVISIBILITY = 1; //strTabVisibility - north, default, hidden, hovered
		public const int SCZ_SHOWPIN = 2; //strShowPin - normal, mouse, none
		public const int SCZ_ZONESTATE = 3; //strState- normal, onlydockbar
		public const int SCZ_SELECTEDFORM = 4; //strSelectedForm
		public const int SCZ_ZONESIZE = 5; //strSize
		public const int SCZ_VERTICALBEHAVIOUR = 6; //strVerticalBehaviour - onlytop, stretch
		public const int SCZ_TABPOSITION = 7; //strTabPosition - top, center, bottom
		public const int SCZ_HASMENU = 8; //strHasMenu
		public const int SCZ_SWIPEMODE = 9; //strSwipeMode - Slide:Menu canggerable by drag, LeftBorder: Menu not changeable by drag, accepts drags from the left border
		/// <summary>
		/// One past SCZ_SWIPEMODE (9). The values listed in the trailing comments are the text
		/// settings each property accepts. They are not indices.
		/// </summary>
		public const int SCZ_MAXPROPS = 10; //number of properties
	}
}
