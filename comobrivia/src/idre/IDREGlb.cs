/*
 * Groups named integer codes by prefix: data types and their classes, output targets, alignments,
 * borders, colours, fonts, aggregates, paper sizes, section kinds and bit flags. Static helpers
 * map a data type to its class, to a size and to another numeric code, and one resizes an
 * ArrayList in place. Numbers repeat from group to group, so a value only has meaning when it is
 * read against its own group.
 */
using System;
using System.Collections;

namespace com.obrivia.idre
{
public sealed class IDREGlb
{
    /// <summary>
    /// The PR_VIS_ and PR_SPAN_ values are static readonly fields rather than constants, so they
    /// cannot be used as case labels or in other constant expressions. PR_VIS_COLORS, PR_USER and
    /// PR_SPAN_DOMAIN all equal 32.
    /// </summary>
    public static readonly int PR_VIS_COLORS = 32;
    /// <summary>
    /// Largest value an int can hold; GetADOSize returns it for both document types.
    /// </summary>
    public const int INT_MAX = 0x7FFFFFFF;
    public const int CLR_NONE = -1;
    public const int IMDB_CURSOR = 10;
    /// <summary>
    /// Horizontal alignment numbered from zero; the VISALN_ group below numbers its alignments from
    /// one instead.
    /// </summary>
    public const int DT_LEFT = 0;
    public const int DT_CENTER = 1;
    public const int DT_RIGHT = 2;
    /// <summary>
    /// PRN_ and DEV_ use the same values 0 to 3 for the targets they share, and PRN_ABCPDF at 4 has
    /// no DEV_ counterpart.
    /// </summary>
    public const int PRN_NONE = 0;
    public const int PRN_SCREEN = 1;
    public const int PRN_PRINTER = 2;
    public const int PRN_PDF = 3;
    public const int PRN_ABCPDF = 4;
    public const int DEV_NONE = 0;
    public const int DEV_SCREEN = 1;
    public const int DEV_PRINTER = 2;
    public const int DEV_PDF = 3;
    /// <summary>
    /// RECT_ codes start at one, while the RPTBOX_RECTI_ codes further down start at zero.
    /// </summary>
    public const int RECT_LEFT = 1;
    public const int RECT_TOP = 2;
    public const int RECT_WIDTH = 3;
    public const int RECT_HEIGHT = 4;
    /// <summary>
    /// Broad data type classes; ClassDT maps each DT_ code onto one of these.
    /// </summary>
    public const int DTC_NONE = 0;
    public const int DTC_NUMBER = 1;
    public const int DTC_CHAR = 2;
    public const int DTC_DATE = 3;
    public const int DTC_DOC = 4;
    public const int DTC_BOOL = 5;
    public const int DTC_OBJECT = 6;
    /// <summary>
    /// The values do not follow the listing order: DT_CHAR_FIXED is 12, after DT_BOOLEAN at 11, and
    /// DT_OBJECT is 13.
    /// </summary>
    public const int DT_UNSPEC = 0;
    public const int DT_NUM_INTEGER = 1;
    public const int DT_NUM_FLOAT = 2;
    public const int DT_NUM_FIXED = 3;
    public const int DT_NUM_CURRENCY = 4;
    public const int DT_CHAR = 5;
    public const int DT_CHAR_FIXED = 12;
    public const int DT_DATE = 6;
    public const int DT_TIME = 7;
    public const int DT_DATETIME = 8;
    public const int DT_DOC_TEXT = 9;
    public const int DT_DOC_OLE = 10;
    public const int DT_BOOLEAN = 11;
    public const int DT_OBJECT = 13;
    public const int PR_USER = 32;
    public const int RSZ_NONE = 1;
    public const int RSZ_MOVE = 2;
    public const int RSZ_STRETCH = 3;
    public const int STRTC_AUTO = 1;
    public const int STRTC_NONE = 2;
    public const int STRTC_FILL = 3;
    public const int STRTC_ENLARGE = 4;
    public const int STRTC_CROP = 5;
    /// <summary>
    /// Powers of two, so several can be OR-ed into one int and tested with a bitwise AND.
    /// </summary>
    public const int BCM_PRINT = 1;
    public const int BCM_NAVIGATION = 2;
    public const int BCM_CSV = 4;
    /// <summary>
    /// Each FL_VIS_ flag is a single bit from 0x10000 upward, so none of them falls in the lower
    /// sixteen bits of a value.
    /// </summary>
    public const int FL_VIS_PASSWORD = 0x10000;
    public const int FL_VIS_SHOWVALUE = 0x20000;
    public const int FL_VIS_SHOWDESCR = 0x40000;
    public const int FL_VIS_SHOWIMAGE = 0x80000;
    public const int FL_VIS_PREVFORM = 0x100000;
    public const int FL_VIS_HYPERLINK = 0x200000;
    public const int FL_VIS_EMBEDFONT = 0x400000;
    public const int FL_VIS_UNICODE = 0x800000;
    /// <summary>
    /// Colour codes numbered from 1 to 17.
    /// </summary>
    public const int VISCLR_FOREVALUE = 1;
    public const int VISCLR_FOREHEAD = 2;
    public const int VISCLR_FOREGROUP = 3;
    public const int VISCLR_BACKVALUE = 4;
    public const int VISCLR_ALTVALUE = 5;
    public const int VISCLR_BACKPANEL = 6;
    public const int VISCLR_BACKHEAD = 7;
    public const int VISCLR_BACKGROUP = 8;
    public const int VISCLR_HILIGHT = 9;
    public const int VISCLR_EDITING = 10;
    public const int VISCLR_BORDERS = 11;
    public const int VISCLR_BACKGRPFORM = 12;
    public const int VISCLR_FOREGRPFORM = 13;
    public const int VISCLR_BACKQBE = 14;
    public const int VISCLR_BACKREADONLY = 15;
    public const int VISCLR_HILIGHTREADONLY = 16;
    public const int VISCLR_BACKHEADFRM = 17;
    public static readonly int PR_VIS_FONTS = 33;
    public const int VISFNT_VALUE = 1;
    public const int VISFNT_HEAD = 2;
    public const int VISFNT_GROUP = 3;
    public static readonly int PR_VIS_BORDER = 34;
    public const int VISBRD_NONE = 1;
    public const int VISBRD_HORIZ = 2;
    public const int VISBRD_VERT = 3;
    public const int VISBRD_FRAME = 4;
    public const int VISBRD_SUNKEN = 5;
    public const int VISBRD_RAISED = 6;
    public const int VISBRD_ETCHED = 7;
    public const int VISBRD_BUMP = 8;
    public const int VISBRD_CUSTOM = 9;
    public const int VISBDI_VALUE = 1;
    public const int VISBDI_HEAD = 2;
    public const int VISBDI_GROUP = 3;
    public const int VISBDI_HDRFORM = 4;
    public const int VISBDI_GRPFORM = 5;
    public const int VISBDI_VALFORM = 6;
    /// <summary>
    /// Sides of a custom border, numbered clockwise starting from the top.
    /// </summary>
    public const int VISCBOR_TOP = 1;
    public const int VISCBOR_RIGHT = 2;
    public const int VISCBOR_BOTTOM = 3;
    public const int VISCBOR_LEFT = 4;
    public const int VISCTYP_SOLID = 1;
    public const int VISCTYP_DOTTED = 2;
    public const int VISCTYP_DASHED = 3;
    public const int VISCTYP_DOUBLE = 4;
    public static readonly int PR_VIS_OFFSET = 35;
    public const int VISGRADDIR_NONE = 1;
    public const int VISGRADDIR_HORIZ = 2;
    public const int VISGRADDIR_VERT = 3;
    public static readonly int PR_VIS_MASK = 36;
    public const int VISALN_AUTO = 1;
    public const int VISALN_SX = 2;
    public const int VISALN_CX = 3;
    public const int VISALN_DX = 4;
    public const int VISALN_JX = 5;
    public const int VISVALN_TOP = 1;
    public const int VISVALN_CENTER = 2;
    public const int VISVALN_BOTTOM = 3;
    public static readonly int PR_VIS_CONTROL = 37;
    public const int VISCTRL_AUTO = 1;
    public const int VISCTRL_EDIT = 2;
    public const int VISCTRL_COMBO = 3;
    public const int VISCTRL_CHECK = 4;
    public const int VISCTRL_OPTION = 5;
    public const int VISCTRL_BUTTON = 6;
    public const int VISCTRL_HTMLEDIT = 7;
    public static readonly int PR_VIS_ALIGN = 38;
    public const int VISALI_VALUE = 1;
    public const int VISALI_HDRLIST = 2;
    public const int VISALI_HDRFORM = 3;
    public static readonly int PR_SPAN_DOMAIN = 32;
    /// <summary>
    /// Aggregate codes run from 0 to 8, and AGGR_REC takes zero.
    /// </summary>
    public const int AGGR_REC = 0;
    public const int AGGR_SUM = 1;
    public const int AGGR_AVE = 2;
    public const int AGGR_VAR = 3;
    public const int AGGR_DEV = 4;
    public const int AGGR_CNT = 5;
    public const int AGGR_MIN = 6;
    public const int AGGR_MAX = 7;
    public const int AGGR_DSUM = 8;
    public const int FRM_NONE = 0;
    public const int FRM_SECTION = 1;
    public const int FRM_PAGE = 2;
    public const int FRM_SECTION_PERM = 3;
    public const int FRM_SECTION_AFT = 4;
    /// <summary>
    /// OBJ_UNKNOWN is minus one, so it cannot match an object kind from 0 to 5. OBJ_ENABLED and
    /// OBJ_VISIBLE are bit values that reuse 1 and 2.
    /// </summary>
    public const int OBJ_UNKNOWN = -1;
    public const int OBJ_BOOK = 0;
    public const int OBJ_MASTRO = 1;
    public const int OBJ_RPTBOX = 2;
    public const int OBJ_RPTSPAN = 3;
    public const int OBJ_REPORT = 4;
    public const int OBJ_SECTION = 5;
    public const int OBJ_ENABLED = 1;
    public const int OBJ_VISIBLE = 2;
    public const int WEBVALID_NONE = 0;
    public const int WEBVALID_STRICT = 1;
    public const int BRWCLS_IENORMAL = 0;
    public const int BRWCLS_IESTRICT = 1;
    public const int BRWCLS_FIREFOX = 2;
    public const int BOOKUM_MM = 1;
    public const int BOOKUM_INCH = 2;
    /// <summary>
    /// These book flags use the same bits as FL_VIS_PREVFORM and FL_VIS_HYPERLINK, so a flag word
    /// only makes sense against its own group.
    /// </summary>
    public const int FL_BOOK_PRECOUNT = 0x100000;
    public const int FL_BOOK_HIDEBORD = 0x200000;
    /// <summary>
    /// Paper type codes numbered from 1 to 16.
    /// </summary>
    public const int MASTRO_PT_CUSTOM = 1;
    public const int MASTRO_PT_A3 = 2;
    public const int MASTRO_PT_A4 = 3;
    public const int MASTRO_PT_A5 = 4;
    public const int MASTRO_PT_LETTER = 5;
    public const int MASTRO_PT_LEGAL = 6;
    public const int MASTRO_PT_EXECUTIVE = 7;
    public const int MASTRO_PT_FANFOLD_US = 8;
    public const int MASTRO_PT_FANFOLD_GER = 9;
    public const int MASTRO_PT_B5 = 10;
    public const int MASTRO_PT_ENVELOPE10 = 11;
    public const int MASTRO_PT_ENVELOPEDL = 12;
    public const int MASTRO_PT_ENVELOPEC5 = 13;
    public const int MASTRO_PT_ENVELOPEB5 = 14;
    public const int MASTRO_PT_ENVELOPEMONARCH = 15;
    public const int MASTRO_PT_ENVELOPEITALY = 16;
    public const int MASTRO_OR_PORTRAIT = 1;
    public const int MASTRO_OR_LANDSCAPE = 2;
    public const int MASTRO_FM_NONE = 1;
    public const int MASTRO_FM_WIDTH = 2;
    public const int MASTRO_FM_PAGE = 3;
    /// <summary>
    /// Eleven single-bit report box flags, from 0x10000 up to 0x4000000.
    /// </summary>
    public const int FL_RPTBOX_VISIBLE = 0x10000;
    public const int FL_RPTBOX_TOPREVIEW = 0x20000;
    public const int FL_RPTBOX_TOPRINT = 0x40000;
    public const int FL_RPTBOX_KEEPTOGETHER = 0x80000;
    public const int FL_RPTBOX_CLOSEBORDER = 0x100000;
    public const int FL_RPTBOX_OMITZERO = 0x200000;
    public const int FL_RPTBOX_OMITDUPL = 0x400000;
    public const int FL_RPTBOX_CANDRAG = 0x800000;
    public const int FL_RPTBOX_CANDROP = 0x1000000;
    public const int FL_RPTBOX_CANTRANS = 0x2000000;
    public const int FL_RPTBOX_CANSCROLL = 0x4000000;
    /// <summary>
    /// Bit values from 1 to 0x20 that can be combined.
    /// </summary>
    public const int BOXVISPROP_RESW = 1;
    public const int BOXVISPROP_RESH = 2;
    public const int BOXVISPROP_MOVEX = 4;
    public const int BOXVISPROP_MOVEY = 8;
    public const int BOXVISPROP_CANCELMOVE = 0x10;
    public const int BOXVISPROP_HYPERLINK = 0x20;
    /// <summary>
    /// Zero-based positions for x, y, width and height.
    /// </summary>
    public const int RPTBOX_RECTI_X = 0;
    public const int RPTBOX_RECTI_Y = 1;
    public const int RPTBOX_RECTI_WIDTH = 2;
    public const int RPTBOX_RECTI_HEIGHT = 3;
    public const int FL_REPORT_HIDEIFEMPTY = 0x10000;
    public const int FL_REPORT_VISIBLE = 0x20000;
    public const int FL_REPORT_ANYPAGE = 0x40000;
    /// <summary>
    /// Eleven single-bit section flags, from 0x10000 up to 0x4000000.
    /// </summary>
    public const int FL_SECT_VISIBLE = 0x10000;
    public const int FL_SECT_NEWPGAFTER = 0x20000;
    public const int FL_SECT_NEWPGBEFORE = 0x40000;
    public const int FL_SECT_KEEPTOGETHER = 0x80000;
    public const int FL_SECT_KEEPNEXT = 0x100000;
    public const int FL_SECT_HIDEEMPTY = 0x200000;
    public const int FL_SECT_VERTICAL = 0x400000;
    public const int FL_SECT_SHOWCHILD = 0x800000;
    public const int FL_SECT_OVERLAY = 0x1000000;
    public const int FL_SECT_SHOWNEWPAGE = 0x2000000;
    public const int FL_SECT_SHOWBOTTOMBOX = 0x4000000;
    /// <summary>
    /// Section kinds numbered 1 to 7, in order from report header down to report footer.
    /// </summary>
    public const int SECT_REPORTHEADER = 1;
    public const int SECT_PAGEHEADER = 2;
    public const int SECT_GROUPHEADER = 3;
    public const int SECT_DETAIL = 4;
    public const int SECT_GROUPFOOTER = 5;
    public const int SECT_PAGEFOOTER = 6;
    public const int SECT_REPORTFOOTER = 7;
    /// <summary>
    /// These span flags take bits 28 to 30. 0x40000000 is the highest single bit below the sign bit
    /// of an int.
    /// </summary>
    public const int FL_RPTSPAN_VISIBLE = 0x10000000;
    public const int FL_RPTSPAN_ENABLED = 0x20000000;
    public const int FL_RPTSPAN_ACTIVE = 0x40000000;

    /// <summary>
    /// Maps a detailed DT_ code to its DTC_ class. For example, DT_DOC_TEXT (9) gives DTC_CHAR and
    /// DT_DOC_OLE (10) gives DTC_DOC. Any code not listed, including out-of-range ones, gives
    /// DTC_NONE.
    /// </summary>
    public static int ClassDT(int DataType)
    {
        switch (DataType)
        {
            case DT_NUM_INTEGER:
            case DT_NUM_FLOAT:
            case DT_NUM_FIXED:
            case DT_NUM_CURRENCY:             return DTC_NUMBER;
            case DT_DATE:
            case DT_TIME:
            case DT_DATETIME:                 return DTC_DATE;
            case DT_CHAR:
            case DT_DOC_TEXT:
            case DT_CHAR_FIXED:               return DTC_CHAR;
            case DT_DOC_OLE:                  return DTC_DOC;
            case DT_UNSPEC:                   return DTC_NONE;
            case DT_BOOLEAN:                  return DTC_BOOL;
            case DT_OBJECT:                   return DTC_OBJECT;
        }
        return DTC_NONE;
    }

    /// <summary>
    /// Numeric types are capped at 28. For example, a MaxLength of 10 stays 10 and a MaxLength of
    /// 30 becomes 28. Character, date and time types return MaxLength unchanged, both document
    /// types return INT_MAX, and boolean, object, unspecified or unknown types return 0.
    /// </summary>
    public static int GetADOSize(int DataType, int MaxLength)
    {
        switch (DataType)
        {
            case DT_NUM_INTEGER:
            case DT_NUM_FLOAT:
            case DT_NUM_FIXED:
            case DT_NUM_CURRENCY:             return (MaxLength < 29)? MaxLength : 28;
            case DT_CHAR:
            case DT_DATE:
            case DT_TIME:
            case DT_DATETIME:
            case DT_CHAR_FIXED:               return MaxLength;
            case DT_DOC_TEXT:
            case DT_DOC_OLE:                  return INT_MAX;
        }
        return 0;
    }

    /// <summary>
    /// Returns a numeric code per data type. Integer and boolean share 1, fixed and currency share
    /// 4, the three date and time types give 3, the three text types give 5, and DT_DOC_OLE,
    /// DT_OBJECT, DT_UNSPEC and unknown codes give 0.
    /// </summary>
    public static int GetOLEType(int DataType)
    {
        switch (DataType)
        {
            case DT_NUM_INTEGER:
            case DT_BOOLEAN:				   return 1;
            case DT_NUM_FLOAT:		           return 2;
            case DT_NUM_FIXED:
            case DT_NUM_CURRENCY:              return 4;
            case DT_DATE:
            case DT_TIME:
            case DT_DATETIME:                  return 3;
            case DT_CHAR:
            case DT_DOC_TEXT:
            case DT_CHAR_FIXED:                return 5;
        }
        return 0;
    }

    /// <summary>
    /// Grows or shrinks Arr in place to exactly NewSize items. Removal trims from the end, and
    /// growth appends nulls. Example: with Count 5 and NewSize 3, the loop runs for i = 5 and 4 and
    /// removes two items. NewSize must not be negative, because removal would then reach
    /// RemoveAt(-1) and throw.
    /// </summary>
    public static void SetArraySize(ArrayList Arr, int NewSize)
    {
        // When the size already matches, the method returns before Capacity is reset.
        if (NewSize == Arr.Count)
            return;
        if (NewSize<Arr.Count)
        {
            for (int i=Arr.Count; i>NewSize;i--)
                Arr.RemoveAt(Arr.Count - 1);
        }
        else
        {
            for (int i=Arr.Count; i<NewSize;i++)
                Arr.Add(null);
        }
        // Capacity can only be set to NewSize because Count now equals it; setting it below Count
        // would throw.
        Arr.Capacity = NewSize;
    }
}

}
