/*
 * Collects program settings as public mutable fields with their starting values; the class has no
 * methods, so callers read and assign the fields directly. It is marked serializable, so its
 * values can travel with serialized state, and any field without an initializer starts at the
 * type's default of zero or false. Related switches such as UseRD, UseRD3 and UseRD4 are separate
 * fields, set independently with no check between them.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using com.obrivia.ids;

namespace com.obrivia.ids {
[Serializable]
public class Params {
	/// <summary>
	/// The five MAX_ limits have no initializer, so each is zero until a caller assigns it.
	/// </summary>
	public int		 MAX_FORMS;
	public int		 MAX_INDICATORS;
	public int		 MAX_COMMANDS;
	public int		 MAX_COMMAND_SETS;
	public int		 MAX_TIMERS;
	public int		 ICDebug;
	public int		 DemoMode;
	/// <summary>
	/// Explicitly zero, which is the same value an uninitialized int field would hold.
	/// </summary>
	public int		 AutoDynRows		= 0;
	public int		 ActImgWidth;
	public bool		 NativeBlob			= false;
	public bool		 UseClientMask		= false;
	public bool		 UseDecimalDot		= false;
	public bool      UseFastRowSelector = true;
	public bool      PanelIsLockable    = true;
	/// <summary>
	/// The four error modes all start at zero, and nothing here ties one to another.
	/// </summary>
	public int       EditUpdErrorMode   = 0;
	public int       EditInsErrorMode   = 0;
	public int       FinalUpdErrorMode  = 0;
	public int       FinalInsErrorMode  = 0;
	public bool      ShowPanelMultiSelection = false;
	public bool      ActivePanelMultiSelection = false;
	public bool      SelectAllOnlyVisible = false;
	public bool      PanelQBEEmpty = false;
	public int       HtmlConstraints = 0;
	public int       ChangeRowDelay = 0;
	/// <summary>
	/// Starts false by default, while most neighboring display switches get an explicit value.
	/// </summary>
	public bool      ShowDisabledIcons;
	public bool      RightAlignedIcons = false;
	public bool      UseSmallIcon = true;
	public bool      UseCollapsableGroups = false;
	public bool      TooltipOnEachRow = false;
	public bool      EnableFrameResize = false;
	public bool      QBETrueLessThan;
	public bool      PanelEnableInsertWhenLocked = false;
	public bool      UseRD4 = false;
	public bool      EnableVoice = false;
	public bool      EnterChangeFocus = false;
	public bool      PanelRefreshOnSort = false;
	public int       PanelListQBE;
	public bool      ExportUTF8 = false;
	public bool      PanelLimitOnGetSmartLookup = false;
	public bool      PanelInvalidLkeToNull = false;
	public bool      PanelsRowHeightResize = false;
	public bool      InfoMessages = true;
	public string    Theme = "classic";
	/// <summary>
	/// The default masks start as empty strings rather than null, so string operations on them need
	/// no null check.
	/// </summary>
	public string    DefaultDateMask = "";
	public string    DefaultTimeMask = "";
	public string    DefaultCurrencyMask = "";
	public string    DefaultFloatMask = "";
	public bool      PanelConfirmDelete = true;
	public bool      PanelHighlightDelete = true;
	public bool      ShowFieldImageInValue = true;
	public bool      ShowDisabledFieldActivator = true;
	public bool      ConvertNullToValue = true;
	public bool      PanelsSortAlways = true;
	public string    IWCacheControl = "NONE";
	public string    AutoSaveType = "NONE";
	public bool      UseRD = true;
        public bool      UseRD3 = true;
	public bool      TruePopup = true;
	public bool      UseIDTag = true;
	public bool      ShowRD = true;
	public bool      UseFK = true;
	public bool      UseDoubleClick = true;
	/// <summary>
	/// -1 has every bit set in two's complement, so a bit test against either mask succeeds until a
	/// caller clears bits.
	/// </summary>
	public int       PanelCommandMask = -1;
	public int       PanelExtendedCommandMask = -1;
	public bool      EnablePanelMultiSelection = true;
	public string    HelpFeatures = "";
	public bool      UseCollapsableFrames = true;
	public string    SmartLookupIcon = "NO";
	public bool      AllowMasterPanelNav = true;
	public bool      PanelsLikeSearch = true;
	public int       ToolbarPosition = 2;
	public int       BorderType = 3;
	public int       TooltipErrorMode = 1;
	/// <summary>
	/// 102400 equals 100 × 1024.
	/// </summary>
	public int       MaxRequestSize = 102400;
	public bool      UseDynVS = true;
	public bool		 EnableGFX = true;
	public bool	     EnableSound = true;
	public bool		 EnableRichTooltip = true;
	public bool		 MultiSelectionComboBox = true;
	public bool      PanelFixActiveRowWhenScrolled = true;
	public bool      LKEDOAllProperties = true;
	public int       LoadingPolicy = 1;
	public bool      PullToRefresh = true;
	public bool      UseHTML5Upload = true;
	public bool      CompletePanelBorders = true;
	public bool      UseZones = true;
	public bool      UseIDEditor = true;
	public int       PanelsLikeMode = 1;
	public string    IonicDarkMode = "AUTO";
	public int       MaxLookupRows = 30;
	public bool      PanelInsertMaxScroll = true;
}

}
