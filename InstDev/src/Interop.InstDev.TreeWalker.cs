/*
 * Declares the managed view of a COM tree-walking object, plus a set of integer code enums defined
 * beside it. ITreeWalker is a COM import, so each call goes straight to the native object and no
 * managed logic runs. The enums only give names to numbers: object-type codes sit in the upper 16
 * bits, property codes start at 32, and several sets start at 1, so zero names no member.
 */
namespace InstDev
{
  using System;
  using System.Runtime.InteropServices;
 

  /// <summary>
  /// ComImport with this Guid binds the interface to the native object by its IID. For such an
  /// interface, the order of the declared methods fixes the vtable slots, so reordering or
  /// inserting methods would make calls reach the wrong native method. TypeLibType 4160 is FDual
  /// plus FDispatchable, so callers can also bind late through IDispatch using the DispId values
  /// below.
  /// </summary>
  [System.Runtime.InteropServices.ComImport()]
  [System.Runtime.InteropServices.TypeLibType((short)(4160))]
  [System.Runtime.InteropServices.Guid("EB01ADE3-6B42-11D3-92F9-16C28A000000")]
  public interface ITreeWalker
  {
    /// <summary>
    /// The C# compiler inserts these defaults at each call site that omits them. The default
    /// TypeMask of -65536 is 0xFFFF0000, which keeps only the upper 16 bits, where every
    /// ObjectTypes code lies. For example, OT_TABLE 0x40000 &amp; 0xFFFF0000 gives 0x40000.
    /// </summary>
    [System.Runtime.InteropServices.DispId(1)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void SetRoot([System.Runtime.InteropServices.In] int ObjID, [System.Runtime.InteropServices.In] int Type = 0, [System.Runtime.InteropServices.In] int TypeMask = -65536, [System.Runtime.InteropServices.In] short MaxLevels = 9999, [System.Runtime.InteropServices.In] int flFlt = 0);
    [System.Runtime.InteropServices.DispId(2)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    int GetNextObject();
    [System.Runtime.InteropServices.DispId(3)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Reset();
    [System.Runtime.InteropServices.DispId(4)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    bool Find([System.Runtime.InteropServices.In] int ObjID);
    [System.Runtime.InteropServices.DispId(5)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    int FindCount();
    [System.Runtime.InteropServices.DispId(6)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    int FindDerived([System.Runtime.InteropServices.In] int ObjID);
    [System.Runtime.InteropServices.DispId(7)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    int FindLinked([System.Runtime.InteropServices.In] int ObjID);
    [System.Runtime.InteropServices.DispId(8)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    int FindIndex([System.Runtime.InteropServices.In] int Index);
    /// <summary>
    /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT. In plus Out with ref
    /// means the caller's value is sent, and whatever the native side writes back replaces it.
    /// </summary>
    [System.Runtime.InteropServices.DispId(9)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetList([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object list);
  }

  /// <summary>
  /// Each member's value is its 1-based position shifted left by 16. OT_TABLE is 4th, so 4 &lt;&lt;
  /// 16 = 0x40000, and OT_RPTSPAN is 54th, so 0x36 &lt;&lt; 16 = 0x360000. The low 16 bits are
  /// always zero.
  /// </summary>
  public enum ObjectTypes
  {
    OT_FOLDER = 0x10000,
    OT_PROJECT = 0x20000,
    OT_DATABASE = 0x30000,
    OT_TABLE = 0x40000,
    OT_FIELD = 0x50000,
    OT_FK = 0x60000,
    OT_LIBRARY = 0x70000,
    OT_ENUM = 0x80000,
    OT_CONST = 0x90000,
    OT_FUNCT = 0xA0000,
    OT_PARAM = 0xB0000,
    OT_QUERY = 0xC0000,
    OT_QRYFL = 0xD0000,
    OT_QRYSL = 0xE0000,
    OT_QRYOL = 0xF0000,
    OT_QRYWL = 0x100000,
    OT_QRYFLREF = 0x110000,
    OT_FRMTOKEN = 0x120000,
    OT_PROC = 0x130000,
    OT_INDEX = 0x140000,
    OT_VARLOC = 0x150000,
    OT_NOTES = 0x160000,
    OT_BLOCK = 0x170000,
    OT_STMT = 0x180000,
    OT_FORMULA = 0x190000,
    OT_IDXFLD = 0x1A0000,
    OT_DOMAIN = 0x1B0000,
    OT_SUBAREA = 0x1C0000,
    OT_SUBITEM = 0x1D0000,
    OT_VISATTR = 0x1E0000,
    OT_TASK = 0x1F0000,
    OT_CLIAPP = 0x200000,
    OT_FORM = 0x210000,
    OT_CMDSET = 0x220000,
    OT_COMMAND = 0x230000,
    OT_INDICATOR = 0x240000,
    OT_TIMER = 0x250000,
    OT_FRMCONT = 0x260000,
    OT_BUTBAR = 0x270000,
    OT_PANEL = 0x280000,
    OT_PFIELD = 0x290000,
    OT_PGROUP = 0x2A0000,
    OT_GRAPH = 0x2B0000,
    OT_TREE = 0x2C0000,
    OT_TREEITEM = 0x2D0000,
    OT_TABBED = 0x2E0000,
    OT_ROLE = 0x2F0000,
    OT_ROLITEM = 0x300000,
    OT_BOOK = 0x310000,
    OT_REPORT = 0x320000,
    OT_MASTRO = 0x330000,
    OT_SECTION = 0x340000,
    OT_RPTBOX = 0x350000,
    OT_RPTSPAN = 0x360000,
  }

  /// <summary>
  /// Counts from 0, so the members can serve directly as zero-based indexes. VBREF_NAME is 6.
  /// </summary>
  public enum NameIndexes
  {
    NORMAL_NAME,
    FULL_NAME,
    REF_NAME,
    VB_NAME,
    DBOBJ_NAME,
    DISPL_NAME,
    VBREF_NAME,
  }

  /// <summary>
  /// Starts at 1, so default(IndicatorStyles), which is 0, matches no named member. The same holds
  /// for the other enums that begin at 1.
  /// </summary>
  public enum IndicatorStyles
  {
    INDSTY_NORMAL = 1,
    INDSTY_CAPS,
    INDSTY_NUM,
    INDSTY_INS,
    INDSTY_SCRL,
    INDSTY_TIME,
    INDSTY_DATE,
    INDSTY_KANA,
  }

  public enum InitialPanelStatus
  {
    INITST_SEARCH = 1,
    INITST_DATA,
    INITST_INSERT,
    INITST_NEWROW,
    INITST_SETFIND,
    INITST_SETFINDAL,
  }

  public enum MTSModes
  {
    MTSOBJ_NOMTS = 1,
    MTSOBJ_NOTRANS,
    MTSOBJ_REQTRANS,
    MTSOBJ_USETRANS,
    MTSOBJ_NEWTRANS,
  }

  public enum LookupTypes
  {
    TBLLKP_AUTO = 1,
    TBLLKP_COMBOLKP,
    TBLLKP_AUTOLKP,
    TBLLKP_WINDOWLKP,
  }

  public enum IndicatorWidth
  {
    INDWTY_CONTENT = 1,
    INDWTY_SPRING,
    INDWTY_FIXED,
  }

  /// <summary>
  /// These are single bits in the upper half and can be ORed together. Unique plus clustered gives
  /// 0x30000.
  /// </summary>
  public enum IdxFlags
  {
    FL_IDX_UNIQUE = 0x10000,
    FL_IDX_CLUST = 0x20000,
  }

  public enum MastroFMTypes
  {
    MASTRO_FM_NONE = 1,
    MASTRO_FM_WIDTH,
    MASTRO_FM_PAGE,
  }

  public enum MastroORTypes
  {
    MASTRO_OR_PORTRAIT = 1,
    MASTRO_OR_LANDSCAPE,
  }

  public enum MastroPTTypes
  {
    MASTRO_PT_CUSTOM = 1,
    MASTRO_PT_A3,
    MASTRO_PT_A4,
    MASTRO_PT_A5,
    MASTRO_PT_LETTER,
    MASTRO_PT_LEGAL,
    MASTRO_PT_EXECUTIVE,
    MASTRO_PT_FANFOLD_US,
    MASTRO_PT_FANFOLD_GER,
    MASTRO_PT_B5,
    MASTRO_PT_ENVELOPE10,
    MASTRO_PT_ENVELOPEDL,
    MASTRO_PT_ENVELOPEC5,
    MASTRO_PT_ENVELOPEB5,
    MASTRO_PT_ENVELOPEMONARCH,
    MASTRO_PT_ENVELOPEITALY,
  }

  public enum MastroDimIndexes
  {
    MSTDIMI_WIDTH,
    MSTDIMI_HEIGHT,
  }

  /// <summary>
  /// These are distinct bits, so Shift plus Control is 0xC. The enum has no Flags attribute, so
  /// ToString on a combined value prints the number rather than the names.
  /// </summary>
  public enum MkState
  {
    MK_SHIFT = 0x4,
    MK_CONTROL = 0x8,
    MK_ALT = 0x20,
  }

  public enum NotesVersions
  {
    VR_BN_TRIG = 2,
  }

  public enum ImportFlags
  {
    IF_TABLES = 0x1,
    IF_VIEWS = 0x2,
    IF_PROCS = 0x4,
  }

  /// <summary>
  /// The members are not listed in bit order. SYSMSG 0x80000 is a lower bit than ALLOWACT
  /// 0x4000000, yet every value is still a separate bit.
  /// </summary>
  public enum IndicatorFlags
  {
    FL_IND_VISIBLE = 0x10000,
    FL_IND_ENABLED = 0x20000,
    FL_IND_RIGHT = 0x40000,
    FL_IND_ALLOWACT = 0x4000000,
    FL_IND_SYSMSG = 0x80000,
  }

  /// <summary>
  /// Implicit numbering gives BORDER 33, and after the explicit 35 it gives WIDTHTYP 36 and ALIGN
  /// 37. The value 34 has no name.
  /// </summary>
  public enum IndicatorProperties
  {
    PR_IND_STYLE = 32,
    PR_IND_BORDER,
    PR_IND_WIDTH = 35,
    PR_IND_WIDTHTYP,
    PR_IND_ALIGN,
  }

  public enum MastroProperties
  {
    PR_MST_PAGETYPE = 32,
    PR_MST_DIM,
    PR_MST_UM,
    PR_MST_ORIENT,
    PR_MST_FITMODE,
  }

  public enum LibraryProperties
  {
    PR_LIB_TYPE = 32,
    PR_LIB_OBJNAME,
    PR_LIB_PROGID,
    PR_LIB_REFSTR,
    PR_LIB_EXTEND,
  }

  /// <summary>
  /// Starts at 9, so WARN is 10 and INFO is 11.
  /// </summary>
  public enum MsgTypes
  {
    II_STOP = 9,
    II_WARN,
    II_INFO,
  }
}
