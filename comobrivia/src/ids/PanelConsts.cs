using System;

namespace com.obrivia.ids
{
	/// <summary>
	/// The panel constants that have no other name in the runtime (the rest point at Glb,
	/// RD3Glb and DTTEngine). Error type of a value: valid, error, warning to acknowledge, no data.
	/// </summary>
	public sealed class IDValidation
	{
		public const int VAL_VALID = 0;
		public const int VAL_ERR = 1;
		public const int VAL_WARN = 2;
		public const int VAL_NODATA = 3;
	}

	/// <summary>
	/// The second argument of PanelCommand(Glb.PCM_NAVIGATION, ...): first, last, next page,
	/// previous page, or a position the caller sets afterwards.
	/// </summary>
	public enum ENavCmdType
	{
		CT_FIRST = 0,
		CT_LAST = 1,
		CT_NEXT = 2,
		CT_PREV = 3,
		CT_GOTO = 4
	}

	/// <summary>
	/// Focus priority of SetInput against WebForm.FocusPriority (0 none): an ordinary move
	/// (also used for validation errors), or one that wins over it.
	/// </summary>
	public enum EFocusPriority
	{
		PRIO_SET = 1,
		PRIO_FORCE = 2
	}

	/// <summary>
	/// Element and attribute names of a panel value in the RD3 XML, and the value-list kinds.
	/// </summary>
	public sealed class IDRenderDifferences
	{
		public const string RD3_PAR_VAL = "val";
		public const string RD3_PAR_VLS = "vls";
		public const string RD3_ATT_ID = "id";
		public const string RD3_ATT_TXT = "txt";
		public const string RD3_ATT_ERR = "err";
		public const string RD3_ATT_ETY = "ety";
		public const string RD3_ATT_ENA = "ena";
		public const string RD3_ATT_VIS = "vis";
		public const string RD3_ATT_STY = "sty";
		public const string RD3_ATT_TIP = "tip";
		public const string RD3_ATT_IDX = "idx";
		public const string RD3_ATT_RSE = "rse";
		public const string RD3_ATT_ROW = "row";
		public const string RD3_ATT_VALUE = "value";
		public const string RD3_ATT_BKC = "bkc";
		public const string RD3_ATT_FRC = "frc";
		public const string RD3_ATT_MSK = "msk";
		public const string RD3_ATT_FTM = "ftm";
		public const string RD3_ATT_ALN = "aln";
		public const string RD3_ATT_BDG = "bdg";
		public const string RD3_ATT_TYP = "typ";
		public const string RD3_ATT_URL = "url";
		public const string RD3_ATT_MIME = "mim";
		public const string RD3_ATT_MIME_TYPE = "mty";
		public const string RD3_MIME_UPL = "upl";
		public const string RD3_MIME_TEXT = "txt";
		public const string RD3_MIME_IMG = "img";
		public const string RD3_MIME_SIZ = "siz";
		public const string RD3_MIME_EMP = "emp";
		public const string RD3_TXT_ALL = "all";
		public const int RD3_VALLIST_LKE = 1;
		public const int RD3_VALLIST_VALUESRC = 2;
		public const int RD3_VALLIST_LISTVALUE = 3;
	}

	/// <summary>
	/// Field constants: the defaults a full RD3 tree leaves out, and the visual flags with a
	/// side effect (row select makes the field super active, clearing the activator removes it).
	/// </summary>
	public sealed class Consts
	{
		public const int CN_CALC_WIDTH = -9999;
		public const int CN_HRE_IMAGERESMODE_TOSCALE = 1;
		public const int CN_MAX_FIELD_LENGTH = 0;
		public const int CN_INVALID_VISUAL_FLAGS = 0;
		public const int CN_BGC_DEFAULT_COLOR = -2;
		public const int CN_FRC_DEFAULT_COLOR = -2;
		public const int CN_FLD_WAS_HOTCB_CLICK = 0x00000004;
		public const int CN_FLD_CLICK_ON_HEADER = 0x00000008;
		public const int CN_FLG_ROW_SELECT = 0x00000400;
		public const int CN_FLG_IS_FIELD_ACTIVATOR = 0x00000800;
		public const int CN_DTT_NOISRUNNABLE = 64;
	}

	/// <summary>
	/// Values the field rendering and resizing code compares against: mask characters, field
	/// and panel flags with no Glb name, and a few style indexes.
	/// </summary>
	public sealed class G
	{
		public const char AC_UPPER = '>';
		public const char AC_LOWER = '<';
		public const char AC_ALPHA = 'A';
		public const char AC_DIGIT = '9';
		public const char AC_SPEC = '&';
		public const int BROWSER_LEGACY = Glb.BRWCLS_IENORMAL;
		public const int SDI_DESIGN = 0;
		public const int DE_ST_FRAME_BG = Glb.VISCLR_BACKPANEL;
		public const int EDTAV_FCK = 1;
		public const int SUBFRAME_TYPE = Glb.DT_DOC_OLE;
		public const int MIN_LIST_WIDTH = 10;
		public const int VS_FLAG_SEEN_AS_STARS = Glb.FL_VIS_PASSWORD;
		public const int FLD_HIDDEN_ALL = Glb.OBJ_VISIBLE;
		public const int FLD_LIST_SHOW_ON = Glb.FLD_INLIST;
		public const int FLD_LIST_RESIZE = Glb.FLD_INLIST;
		public const int FLD_FORM_RESIZE = Glb.FLD_INFORM;
		public const int FLD_READ_ONLY = Glb.FLD_ISDESCR;
		public const int FLD_LIST_READONLY_PRN = Glb.FLD_VERTHDRLIST;
		public const int FLD_FORM_READONLY_PRN = Glb.FLD_VERTHDRFORM;
		public const int FLD_CONDENSED_FORM = Glb.FLD_ISOPT;
		public const int FLD_COMBO_DEFAULT = 16384;
		public const int PNL_DIRECT_ACCESS = Glb.PAN_USERETURN;
		public const int PNL_QUICK_SEARCH = Glb.PAN_USETAB;
	}

	/// <summary>
	/// Panel constants with no Glb name: debug message numbers, report preview margins, list
	/// height modes and field flags of the tab order.
	/// </summary>
	public sealed class IDConstants
	{
		public const int DTT_FLOW_IDPANEL_LOCK = 310;
		public const int DTT_FLOW_IDPANEL_ONCHANGELOCKINGCANX = 311;
		public const int DTT_FLOW_IDPANEL_ONCHANGEMODIFCANX = 312;
		public const int DTT_FLOW_IDPANEL_ONPRINT = 313;
		public const int DTT_FLOW_IDPANEL_PRINTCANX = 314;
		public const int DTT_SYNT_NOTSTATUSDATA = 315;
		public const int FLD_SEPARATOR = 0x00000010;
		public const int FLD_COLUMNBREAK = 0x00000020;
		public const int LSTH_WRAP_CONTENT = -1;
		public const int PREV_WINDOW_HIDE = 0;
		public const int PREV_WINDOW_SHOW = 2;
		public const int PREV_WINDOW_SEPARATOR = 4;
		public const int PREV_MARGIN_HIDE = 0;
		public const int PREV_MARGIN_SHOW = 16;
	}

	/// <summary>
	/// Numbers of the panel's debug messages (the ObjType of DTTEngine.AddMsg).
	/// </summary>
	public sealed class DTTMessages
	{
		public const int PNL_COMMAND = 320;
		public const int PNL_COMMAND_CANCEL = 321;
		public const int PNL_CANT_GO_TO_QBE_LIST = 322;
		public const int PNL_CANT_SET_LAYOUT = 323;
		public const int PNL_SET_LAYOUT = 324;
		public const int PNL_SET_LAYOUT_CANCEL = 325;
		public const int PNL_PAGE_CLICK_START = 326;
		public const int PNL_PAGE_CLICK_CANCEL = 327;
		public const int PNL_REFRESH_LOOKUP = 328;
	}

	public enum DTTInfo
	{
		PANEL_UPDATE_NOT_PERFORMED_FREEZED = 330,
		PANEL_UPDATE_NOT_PERFORMED_HIDDEN = 331,
		PANEL_AUTO_SAVE = 332,
		PANEL_UPDATE_NOT_POSSIBLE_ON_THIS_REC = 333,
		PANEL_UPDATEPANEL_HANDLING_INITSTATUS = 334
	}

	/// <summary>
	/// The query kinds WebEntryPoint.HandleTableSubst passes on to OnTableSubstitution (0 is
	/// any other query).
	/// </summary>
	public sealed class IDT
	{
		public const int TBLSUBST_QUERY_FIND = 1;
		public const int TBLSUBST_QUERY_LOOKUP = 2;
		public const int TBLSUBST_QUERY_VSOURCE = 3;
		public const int TBLSUBST_QUERY_LKE = 4;
	}
}
