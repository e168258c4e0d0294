/*
 * Declares the integer enumerations shared across the InstDev namespace: command identifiers,
 * result codes, zero-based array indexes, one-based choice lists, and, per object kind, model,
 * flag, property and version numbers. Nothing here runs; the enums only fix numeric values. The
 * values follow bit layouts: every Models enum uses multiples of 256 below 65536, every Flags enum
 * uses single bits from 65536 upward, and most Properties enums use small numbers starting near
 * 32. So a model and the flags of the same kind never share a bit. No enum carries the Flags
 * attribute, so ToString on an OR-ed value prints a number rather than member names.
 */
namespace InstDev
{
    /// <summary>
    /// Values run upward from 33024 to 33195 but are not contiguous. There are gaps after 33063
    /// (next 33082), after 33096 (next 33106), at 33133–33134, and after 33135 (next 33184).
    /// Stepping through them with ++ or casting an arbitrary number in that range can produce an
    /// unnamed value, for which Enum.IsDefined returns false.
    /// </summary>
    public enum ActionIndexes
    {
        ID_OBJ_DUPLICATE = 33024,
        ID_OBJ_DELETE = 33025,
        ID_NEW_TABLE = 33026,
        ID_NEW_FIELD = 33027,
        ID_NEW_FOLDER = 33028,
        ID_INS_DEFAULT = 33029,
        ID_DB_IMPORT = 33030,
        ID_TBL_TKOWN = 33031,
        ID_NEW_ENUM = 33032,
        ID_NEW_CONST = 33033,
        ID_NEW_FUNCT = 33034,
        ID_NEW_PARAM = 33035,
        ID_NEW_VIEW = 33036,
        ID_NEW_EXPRFLD = 33037,
        ID_NEW_QWL = 33038,
        ID_NEW_QOL = 33039,
        ID_QOL_CHANGE = 33040,
        ID_QFL_DUPL = 33041,
        ID_NEW_PROC = 33042,
        ID_NEW_PARPROC = 33043,
        ID_NEW_VARLOC = 33044,
        ID_NEW_NOTES = 33045,
        ID_NEW_BNFLD = 33046,
        ID_NEW_BLKFLD = 33047,
        ID_NEW_BLKIF = 33048,
        ID_NEW_BLKWHL = 33049,
        ID_NEW_BLKELSE = 33050,
        ID_NEW_BLKFOR = 33051,
        ID_NEW_BLKBRK = 33052,
        ID_NEW_BLKRET = 33053,
        ID_NEW_BLKERR = 33054,
        ID_NEW_TRIGGER = 33055,
        ID_NEW_STMT = 33056,
        ID_NEW_DATABASE = 33057,
        ID_NEW_INDEX = 33058,
        ID_NEW_UNION = 33059,
        ID_NEW_SUBQRY = 33060,
        ID_QRY_CHANGE = 33061,
        ID_QFL_JOINON = 33062,
        ID_QFL_JOINOFF = 33063,
        ID_NEW_QOLGB = 33082,
        ID_ADD_ERRMSG = 33083,
        ID_ADD_SUBSET = 33084,
        ID_NEW_DOMAIN = 33085,
        ID_NEW_CHECK = 33086,
        ID_NEW_DEFAULT = 33087,
        ID_NEW_TBLCHK = 33088,
        ID_NEW_SUBAREA = 33089,
        ID_ADD_REFING = 33090,
        ID_ADD_REFED = 33091,
        ID_UPDATE_DB = 33092,
        ID_SQL_PURGE = 33093,
        ID_NEW_CLIAPP = 33094,
        ID_NEW_TEST = 33095,
        ID_NEW_VISATTR = 33096,
        ID_NEW_FORM = 33106,
        ID_NEW_CMDSET = 33107,
        ID_NEW_CMD = 33108,
        ID_NEW_CMDSEP = 33109,
        ID_CMD_RACTION = 33110,
        ID_NEW_PROPFRM = 33111,
        ID_NEW_INDICATOR = 33112,
        ID_NEW_TIMER = 33113,
        ID_NEW_BBAR = 33114,
        ID_NEW_PANEL = 33115,
        ID_NEW_LKPQRY = 33116,
        ID_NEW_PPAGE = 33117,
        ID_NEW_PGROUP = 33118,
        ID_NEW_VALSRC = 33119,
        ID_PAN_RECALC = 33120,
        ID_NEW_GRAPH = 33121,
        ID_NEW_TREE = 33122,
        ID_NEW_TREEITEM = 33123,
        ID_NEW_TABBED = 33124,
        ID_NEW_ROLE = 33125,
        ID_ROI_HIDDEN = 33126,
        ID_ROI_DISABLED = 33127,
        ID_PFL_RESLNK = 33128,
        ID_NEW_LIBRARY = 33129,
        ID_NEW_SRVAPP = 33130,
        ID_NEW_WEBAPP = 33131,
        ID_NEW_SRVOBJ = 33132,
        ID_PAN_ADDFLD = 33135,
        ID_ROI_CANSELECT = 33184,
        ID_ROI_CANUPDATE = 33185,
        ID_ROI_CANINSERT = 33186,
        ID_ROI_CANDELETE = 33187,
        ID_LIB_UPDATE = 33188,
        ID_PAN_CRES = 33189,
        ID_PAN_CTAB = 33190,
        ID_TBL_RELOWN = 33191,
        ID_NEW_SQWL = 33192,
        ID_COMMOUT = 33193,
        ID_UNCOMMENT = 33194,
        ID_QSL_CHANGE = 33195,
    }

    /// <summary>
    ///Categorie possibili di risultato del processo di elaborazione
    ///nella handler execRecord
    /// </summary>
    public enum ActionResultsTypes
    {
        /// <summary>
        /// AR_OK is 0, so default(ActionResultsTypes) and an uninitialised field of this type both
        /// read as AR_OK rather than as one of the abort codes.
        /// </summary>
        AR_OK = 0,
        AR_ABORT = 1,
        AR_ABORT_ALL = 2,
        AR_OK_BREAK = 3,
        AR_NOT_RECO = 4,
    }

    /// <summary>
    ///Indici per accedere all'allineamento delle celle
    ///della lista
    /// </summary>
    public enum AlignmentIndex
    {
        /// <summary>
        /// Zero-based and contiguous, so an array indexed by these members needs three elements,
        /// from VISALI_VALUE at 0 to VISALI_HDRFORM at 2.
        /// </summary>
        VISALI_VALUE = 0,
        VISALI_HDRLIST = 1,
        VISALI_HDRFORM = 2,
    }

    /// <summary>
    ///Tipi di allineamento delle celle
    /// </summary>
    public enum AlignmentTypes
    {
        /// <summary>
        /// Numbering starts at 1, so default(AlignmentTypes) is 0, which is not a named member. A
        /// zero read from storage or left uninitialised matches none of these cases.
        /// </summary>
        VISALN_AUTO = 1,
        VISALN_SX = 2,
        VISALN_CX = 3,
        VISALN_DX = 4,
        VISALN_JX = 5,
    }

    /// <summary>
    ///Costanti per l'attributo TYPE della tabella TROUTVIS
    /// </summary>
    public enum AuTypes
    {
        /// <summary>
        /// Zero-based, so AT_COMMAND is also the value an unset variable of this type holds.
        /// </summary>
        AT_COMMAND = 0,
        AT_PROPERTY = 1,
        AT_FLAG = 2,
    }

    public enum BldTypes
    {
        /// <summary>
        /// BT_NEW is 0 and is therefore the default of the type.
        /// </summary>
        BT_NEW = 0,
        BT_MODIFY = 1,
    }

    public enum BlockModels
    {
        /// <summary>
        /// Each model is an index times 256, placing it in bits 8–15. For example, BLK_IF is 1×256
        /// and BLK_CATCH is 9×256 = 2304. BLK_FOLDER is 0, the default.
        /// </summary>
        BLK_FOLDER = 0,
        BLK_IF = 256,
        BLK_WHILE = 512,
        BLK_ELSE = 768,
        BLK_FOR = 1024,
        BLK_BREAK = 1280,
        BLK_RETURN = 1536,
        BLK_ERROR = 1792,
        BLK_TRY = 2048,
        BLK_CATCH = 2304,
    }

    public enum BlockProperties
    {
        PR_BLK_COMPMASK = 65536,
    }

    public enum BookFlags
    {
        /// <summary>
        /// Unlike most other Flags enums, these bits start at 1048576 (bit 20) rather than 65536
        /// (bit 16). Each member is still a single bit, so members combine with OR and are tested
        /// with AND.
        /// </summary>
        FL_BOOK_PRECOUNT = 1048576,
        FL_BOOK_HIDEBORD = 2097152,
        FL_BOOK_TEMPLATE = 4194304,
    }

    /// <summary>
    ///Proprietà dei contenitori dei sorgenti
    /// </summary>
    public enum BookProperties
    {
        /// <summary>
        /// Property numbers are reused across enums; 37 here equals PR_CLI_TYPE and PR_CMD_CODE. A
        /// property number therefore identifies a property only together with its enum.
        /// </summary>
        PR_BOOK_UM = 37,
    }

    /// <summary>
    ///Tipi di unità di misura
    /// </summary>
    public enum BookUMTypes
    {
        /// <summary>
        /// One-based: 0 is not a unit, so a zeroed value names neither millimetres nor inches.
        /// </summary>
        BOOKUM_MM = 1,
        BOOKUM_INCH = 2,
    }

    /// <summary>
    ///Indici dell'array dei bordi del
    ///campo di input
    /// </summary>
    public enum BorderIndexes
    {
        /// <summary>
        /// Zero-based indexes 0 to 5, so a border array addressed by them needs six slots.
        /// </summary>
        VISBDI_VALUE = 0,
        VISBDI_HEAD = 1,
        VISBDI_GROUP = 2,
        VISBDI_HDRFORM = 3,
        VISBDI_GRPFORM = 4,
        VISBDI_VALFORM = 5,
    }

    /// <summary>
    ///Tipi di linea per i bordi delle celle
    /// </summary>
    public enum BorderLineTypes
    {
        /// <summary>
        /// One-based line styles; 0 matches no member.
        /// </summary>
        VISCTYP_SOLID = 1,
        VISCTYP_DOTTED = 2,
        VISCTYP_DASHED = 3,
        VISCTYP_DOUBLE = 4,
    }

    /// <summary>
    ///Indici dell'array dei tipi di bordo
    ///del campo di input
    /// </summary>
    public enum BorderSideIndexes
    {
        /// <summary>
        /// Zero-based indexes 0 to 3, running top, right, bottom, left, so a per-side array needs
        /// four entries in that order.
        /// </summary>
        VISCBOR_TOP = 0,
        VISCBOR_RIGHT = 1,
        VISCBOR_BOTTOM = 2,
        VISCBOR_LEFT = 3,
    }

    /// <summary>
    ///Tipi di bordo visuale
    /// </summary>
    public enum BorderTypes
    {
        /// <summary>
        /// Starts at 1; VISBRD_NONE is an explicit member with value 1, while 0 is unnamed. Code
        /// testing for "no border" must compare with VISBRD_NONE, not with zero.
        /// </summary>
        VISBRD_NONE = 1,
        VISBRD_HORIZ = 2,
        VISBRD_VERT = 3,
        VISBRD_FRAME = 4,
        VISBRD_SUNKEN = 5,
        VISBRD_RAISED = 6,
        VISBRD_ETCHED = 7,
        VISBRD_BUMP = 8,
        VISBRD_CUSTOM = 9,
    }

    public enum ClientFlags
    {
        /// <summary>
        /// Consecutive single bits from 65536 (bit 16) to 524288 (bit 19), so all four combine
        /// without overlap, e.g. FL_CLI_BUTBAR | FL_CLI_GENRTC = 589824.
        /// </summary>
        FL_CLI_BUTBAR = 65536,
        FL_CLI_BUTNUM = 131072,
        FL_MTS_COMPAT = 262144,
        FL_CLI_GENRTC = 524288,
    }

    public enum ClientModels
    {
        /// <summary>
        /// Multiples of 256, with CLI_VB as 0 and the default.
        /// </summary>
        CLI_VB = 0,
        CLI_MTS = 256,
        CLI_WEB = 512,
    }

    public enum ClientProperties
    {
        /// <summary>
        /// Contiguous property numbers from 32 through 40.
        /// </summary>
        PR_CLI_TEMPLATE = 32,
        PR_CLI_OUTDIR = 33,
        PR_CLI_SPLASH = 34,
        PR_CLI_POSTOOLBAR = 35,
        PR_CLI_POSSTATBAR = 36,
        PR_CLI_TYPE = 37,
        PR_CLI_COMPMASK = 38,
        PR_CLI_TEMPCUST = 39,
        PR_CLI_HELPFILE = 40,
    }

    /// <summary>
    ///Tipi di clienti
    /// </summary>
    public enum ClientTypes
    {
        /// <summary>
        /// Powers of two from 1 to 128 with 16 skipped (CLT_SERVLET 8 is followed by CLT_JWS 32).
        /// Members can be OR-ed into a mask, e.g. CLT_VB | CLT_WEB = 5.
        /// </summary>
        CLT_VB = 1,
        CLT_MTS = 2,
        CLT_WEB = 4,
        CLT_SERVLET = 8,
        CLT_JWS = 32,
        CLT_CSHARP = 64,
        CLT_CSWS = 128,
    }

    /// <summary>
    ///Indici dell'array codici comandi
    /// </summary>
    public enum CodeIndexes
    {
        /// <summary>
        /// Zero-based and contiguous from 0 to 3, so an array of command codes indexed by these
        /// needs four entries.
        /// </summary>
        NORMAL_CODE = 0,
        SMART_CODE = 1,
        COMP_CODE = 2,
        CLOBJ_CODE = 3,
    }

    /// <summary>
    ///Indici dell'array colori visuali
    /// </summary>
    public enum ColorIndexes
    {
        /// <summary>
        /// Contiguous indexes 0 through 22, so a colour array addressed by them needs 23 elements.
        /// Adding a member at the end requires enlarging such arrays.
        /// </summary>
        VISCLR_FOREVALUE = 0,
        VISCLR_FOREHEAD = 1,
        VISCLR_FOREGROUP = 2,
        VISCLR_BACKVALUE = 3,
        VISCLR_ALTVALUE = 4,
        VISCLR_BACKPANEL = 5,
        VISCLR_BACKHEAD = 6,
        VISCLR_BACKGROUP = 7,
        VISCLR_HILIGHT = 8,
        VISCLR_EDITING = 9,
        VISCLR_BORDERS = 10,
        VISCLR_BACKGRPFORM = 11,
        VISCLR_FOREGRPFORM = 12,
        VISCLR_BACKQBE = 13,
        VISCLR_BACKREADONLY = 14,
        VISCLR_HILIGHTREADONLY = 15,
        VISCLR_BACKHEADFRM = 16,
        VISCLR_ALTREADONLY = 17,
        VISCLR_FOREHEADNN = 18,
        VISCLR_ERRVALUE = 19,
        VISCLR_WARNVALUE = 20,
        VISCLR_ERRBACK = 21,
        VISCLR_WARNBACK = 22,
    }

    public enum CommandFlags
    {
        /// <summary>
        /// Single bits from 65536 (bit 16) to 536870912 (bit 29). Bit 25 (33554432) is not used by
        /// any member.
        /// </summary>
        FL_CMD_VISIBLE = 65536,
        FL_CMD_ENABLED = 131072,
        FL_CMD_TOOLBAR = 262144,
        FL_CMD_MENUBAR = 524288,
        FL_CMD_CHECKED = 1048576,
        FL_CMD_FKSHIFT = 2097152,
        FL_CMD_FKCTRL = 4194304,
        FL_CMD_POPUP = 8388608,
        FL_CMD_RACTION = 16777216,
        FL_CMD_ALLOWACT = 67108864,
        FL_CMD_AUTOTOOL = 134217728,
        FL_CMD_DEFAULT = 268435456,
        FL_CMD_CANCEL = 536870912,
    }

    public enum CommandModels
    {
        /// <summary>
        /// CMD_COMMAND is 0; CMD_SEPARATOR sits in the model bits at 256.
        /// </summary>
        CMD_COMMAND = 0,
        CMD_SEPARATOR = 256,
    }

    public enum CommandProperties
    {
        /// <summary>
        /// Property numbers 32, 33, 35, 36 and 37; 34 has no member.
        /// </summary>
        PR_CMD_ACCEL = 32,
        PR_CMD_FKEY = 33,
        PR_CMD_ACTION = 35,
        PR_CMD_TOOLNAME = 36,
        PR_CMD_CODE = 37,
    }

    public enum CommandSetFlags
    {
        /// <summary>
        /// Single bits from bit 16 to bit 21, plus FL_CSET_ALLOWACT at bit 26. That is the same bit
        /// value as FL_CMD_ALLOWACT in CommandFlags.
        /// </summary>
        FL_CSET_VISIBLE = 65536,
        FL_CSET_ENABLED = 131072,
        FL_CSET_TOOLBAR = 262144,
        FL_CSET_MENUBAR = 524288,
        FL_CSET_TOOLNAMES = 1048576,
        FL_CSET_WINLIST = 2097152,
        FL_CSET_ALLOWACT = 67108864,
    }

    public enum CommandSetProperties
    {
        PR_CSET_ACCEL = 32,
    }

    /// <summary>
    ///Valori per l'attributo di versione separatori comandi
    /// </summary>
    public enum CommandVersions
    {
        /// <summary>
        /// The separator version value is 2, the same number as VR_CST_DEFINE.
        /// </summary>
        VR_CMD_SEPARATOR = 2,
    }

    /// <summary>
    ///Tipi delle costanti
    /// </summary>
    public enum ConstModels
    {
        /// <summary>
        /// CONST_CONST is 0 and the default; CONST_DEFINE takes the first model bit, 256.
        /// </summary>
        CONST_CONST = 0,
        CONST_DEFINE = 256,
    }

    public enum ConstVersions
    {
        VR_CST_DEFINE = 2,
    }

    /// <summary>
    ///Tipi di controllo visuale di input
    /// </summary>
    public enum ControlTypes
    {
        /// <summary>
        /// One-based; VISCTRL_AUTO is 1, so a zeroed value is not automatic selection.
        /// </summary>
        VISCTRL_AUTO = 1,
        VISCTRL_EDIT = 2,
        VISCTRL_COMBO = 3,
        VISCTRL_CHECK = 4,
        VISCTRL_OPTION = 5,
    }

    /// <summary>
    ///Servizi delle classi
    /// </summary>
    public enum DOServiceTypes
    {
        /// <summary>
        /// Powers of two from 1 to 256 with none skipped. Any set of services fits in nine bits,
        /// e.g. SRV_DOCID | SRV_LOCKING = 65.
        /// </summary>
        SRV_DOCID = 1,
        SRV_EXTPROP = 2,
        SRV_ATTACH = 4,
        SRV_COMMENT = 8,
        SRV_DOMAIN = 16,
        SRV_USERINFO = 32,
        SRV_LOCKING = 64,
        SRV_LDELETE = 128,
        SRV_FACTORY = 256,
    }

    public enum DataImportTypes
    {
        /// <summary>
        /// Zero-based, so DIT_EMPTY is the default value.
        /// </summary>
        DIT_EMPTY = 0,
        DIT_MANTAIN = 1,
        DIT_TEST = 2,
        DIT_IMPORT = 3,
    }

    /// <summary>
    ///Tipi di dati
    /// </summary>
    public enum DataTypes
    {
        /// <summary>
        /// Declaration order is not numeric order: DT_CHAR_FIXED is 12 but sits after DT_CHAR (5).
        /// Enum.GetValues returns members sorted by value, so DT_CHAR_FIXED comes after DT_BOOLEAN
        /// (11) and before DT_OBJECT (13) in that list.
        /// </summary>
        DT_UNSPEC = 0,
        DT_NUM_INTEGER = 1,
        DT_NUM_FLOAT = 2,
        DT_NUM_FIXED = 3,
        DT_NUM_CURRENCY = 4,
        DT_CHAR = 5,
        DT_CHAR_FIXED = 12,
        DT_DATE = 6,
        DT_TIME = 7,
        DT_DATETIME = 8,
        DT_DOC_TEXT = 9,
        DT_DOC_OLE = 10,
        DT_BOOLEAN = 11,
        DT_OBJECT = 13,
    }

    public enum DatabaseFlags
    {
        /// <summary>
        /// Single bits 16 to 20 and 22; bit 21 (2097152) is not used.
        /// </summary>
        FL_DB_SAVEPWD = 65536,
        FL_DB_ALLOWSPC = 131072,
        FL_DB_USEQUOTE = 262144,
        FL_DB_GENRTC = 524288,
        FL_DB_HOSTRTC = 1048576,
        FL_DB_UNICODE = 4194304,
    }

    /// <summary>
    ///proprietà del database
    /// </summary>
    public enum DatabaseProperties
    {
        /// <summary>
        /// Numbers from 32 to 38, then 41 to 43; 39 and 40 have no member.
        /// </summary>
        PR_DB_DBID = 32,
        PR_DB_SRVID = 33,
        PR_DB_SRVTYP = 34,
        PR_DB_USERID = 35,
        PR_DB_PASSWD = 36,
        PR_DB_NAMLEN = 37,
        PR_DB_COMMSK = 38,
        PR_DB_WORKPATH = 41,
        PR_DB_CUSTOMCS = 42,
        PR_DB_JAVACS = 43,
    }

    /// <summary>
    ///tipi database
    /// </summary>
    public enum DatabaseTypes
    {
        /// <summary>
        /// One bit per database type from 1 to 32768, with no gaps. A set of supported types
        /// therefore fits in 16 bits, e.g. DBT_ORACLE8 | DBT_SQLSRV2K = 132.
        /// </summary>
        DBT_ACCESS97 = 1,
        DBT_ORACLE7 = 2,
        DBT_ORACLE8 = 4,
        DBT_SQLSRV6 = 8,
        DBT_SQLSRV7 = 16,
        DBT_ODBC = 32,
        DBT_ACCESS2K = 64,
        DBT_SQLSRV2K = 128,
        DBT_SQLSRV05 = 256,
        DBT_ORACLE9 = 512,
        DBT_ORACLE10 = 1024,
        DBT_ORACLE11 = 2048,
        DBT_DB2400 = 4096,
        DBT_DB2UDB = 8192,
        DBT_POSTG8 = 16384,
        DBT_MYSQL5 = 32768,
    }

    public enum DomainFlags
    {
        /// <summary>
        /// Bits start at 131072 (bit 17); bit 16 (65536) is not used by any member.
        /// </summary>
        FL_DOM_ISOPT = 131072,
        FL_DOM_HASDEFAULT = 262144,
        FL_DOM_CHANGENULL = 524288,
        FL_DOM_CHANGEDEF = 1048576,
    }

    /// <summary>
    ///Azioni ammesse per il drag & drop
    /// </summary>
    public enum DropEffects
    {
        /// <summary>
        /// DROPEFFECT_NONE is 0 and the others are single bits, so combinations such as copy plus
        /// move give 3.
        /// </summary>
        DROPEFFECT_NONE = 0,
        DROPEFFECT_COPY = 1,
        DROPEFFECT_MOVE = 2,
        DROPEFFECT_LINK = 4,
    }

    public enum EnumFlags
    {
        /// <summary>
        /// Consecutive single bits 16 through 19.
        /// </summary>
        FL_ENUM_MIXTYP = 65536,
        FL_ENUM_DUPVAL = 131072,
        FL_ENUM_INCVAL = 262144,
        FL_ENUM_GENRTC = 524288,
    }

    public enum EnumModels
    {
        /// <summary>
        /// ENUM_SET is 0 and the default; ENUM_SUBSET is 256.
        /// </summary>
        ENUM_SET = 0,
        ENUM_SUBSET = 256,
    }

    /// <summary>
    ///azioni chiave esterna
    /// </summary>
    public enum FKActions
    {
        /// <summary>
        /// One-based rule codes; 0 is not a rule.
        /// </summary>
        FKA_RESTRICT = 1,
        FKA_CASCADE = 2,
        FKA_SETDEFAULT = 3,
        FKA_NOACTION = 4,
    }

    public enum FKFlags
    {
        /// <summary>
        /// Consecutive single bits 16 through 22.
        /// </summary>
        FL_FK_ISKEY = 65536,
        FL_FK_ISOPT = 131072,
        FL_FK_INDEX = 262144,
        FL_FK_SHARE = 524288,
        FL_FK_TRIG = 1048576,
        FL_FK_CHKPAR = 2097152,
        FL_FK_CHKCLD = 4194304,
    }

    /// <summary>
    ///proprietà delle FK
    /// </summary>
    public enum FKProperties
    {
        /// <summary>
        /// Numbering starts at 33; no member has 32.
        /// </summary>
        PR_FK_UPDRULE = 33,
        PR_FK_DELRULE = 34,
    }

    public enum FieldFlags
    {
        /// <summary>
        /// Consecutive single bits 16 through 19, matching the positions used by other Flags enums.
        /// </summary>
        FL_FLD_ISKEY = 65536,
        FL_FLD_ISOPT = 131072,
        FL_FLD_HASDEFAULT = 262144,
        FL_FLD_AUTOINCR = 524288,
    }

    public enum FieldProperties
    {
        PR_FLD_DOMAIN = 32,
        PR_FLD_TRANSF = 33,
        PR_FLD_FORMAT = 34,
        PR_FLD_OFFSET = 35,
    }

    /// <summary>
    ///Indici dell'array di fonti
    /// </summary>
    public enum FontIndexes
    {
        /// <summary>
        /// Zero-based indexes 0 to 5, so a font array needs six entries.
        /// </summary>
        VISFNT_VALUE = 0,
        VISFNT_HEAD = 1,
        VISFNT_GROUP = 2,
        VISFNT_ERR = 3,
        VISFNT_WARN = 4,
        VISFNT_NOTNULL = 5,
    }

    /// <summary>
    ///indici di allineamento testo carattere
    /// </summary>
    public enum FontNumCarIndex
    {
        /// <summary>
        /// Zero-based indexes 0 to 2.
        /// </summary>
        VISCNF_LETTSPA = 0,
        VISCNF_WORDSPA = 1,
        VISCNF_HORSCAL = 2,
    }

    /// <summary>
    ///Modi di docking ammissibili
    /// </summary>
    public enum FormDockTypes
    {
        /// <summary>
        /// One-based; FORMDOCK_NONE is 1, so 0 is not "no docking".
        /// </summary>
        FORMDOCK_NONE = 1,
        FORMDOCK_LEFT = 2,
        FORMDOCK_RIGHT = 3,
        FORMDOCK_TOP = 4,
        FORMDOCK_BOTTOM = 5,
    }

    public enum FormFlags
    {
        /// <summary>
        /// Holds both FL_FORM_ and FL_CLS_ members as consecutive single bits 16 through 21 in one
        /// enum, so they cannot be set independently of each other's positions.
        /// </summary>
        FL_FORM_MDICHILD = 65536,
        FL_CLS_PUBLIC = 131072,
        FL_CLS_DOCORI = 262144,
        FL_FORM_MULTIPLE = 524288,
        FL_FORM_LOCKW = 1048576,
        FL_FORM_LOCKH = 2097152,
    }

    public enum FormModels
    {
        /// <summary>
        /// Models at 0, 256 and 512; FORM_NORMAL is the default.
        /// </summary>
        FORM_NORMAL = 0,
        FORM_LOOKUP = 256,
        FORM_CLASS = 512,
    }

    /// <summary>
    ///Proprietà delle finestre
    /// </summary>
    public enum FormProperties
    {
        /// <summary>
        /// Numbers 32 and 34 to 41; 33 has no member. PR_CLS_ and PR_DO_ members share this enum
        /// with PR_FORM_ members.
        /// </summary>
        PR_FORM_TEMPLATE = 32,
        PR_CLS_MTSMODE = 34,
        PR_FORM_DOCKING = 35,
        PR_FORM_HELPFILE = 36,
        PR_FORM_DIM = 37,
        PR_FORM_SOURCE = 38,
        PR_DO_SERVICES = 39,
        PR_FORM_RESMODE = 40,
        PR_DO_IMPLEMENTS = 41,
    }

    /// <summary>
    ///Flags delle formule
    /// </summary>
    public enum FormulaFlags
    {
        /// <summary>
        /// Consecutive single bits 16 through 22.
        /// </summary>
        FL_FRM_TEXTNAME = 65536,
        FL_FRM_TEXTDESCR = 131072,
        FL_FRM_ALLOWSET = 262144,
        FL_FRM_ISVALID = 524288,
        FL_FRM_BOOLEAN = 1048576,
        FL_FRM_NULLABLE = 2097152,
        FL_FRM_ROLE = 4194304,
    }

    /// <summary>
    ///Tipi di formula nell'outline
    /// </summary>
    public enum FormulaModels
    {
        /// <summary>
        /// Models at 0, 256 and 512; FRM_NORMAL is the default.
        /// </summary>
        FRM_NORMAL = 0,
        FRM_PROPERTY = 256,
        FRM_QRYWL = 512,
    }

    public enum FrameContFlags
    {
        FL_FRC_VERT = 65536,
    }

    public enum FrameContProperties
    {
        /// <summary>
        /// Contiguous property numbers from 32 to 35.
        /// </summary>
        PR_FRC_XP = 32,
        PR_FRC_YP = 33,
        PR_FRC_WIDTH = 34,
        PR_FRC_HEIGHT = 35,
    }

    public enum FrameFlags
    {
        /// <summary>
        /// Consecutive single bits 16 through 19.
        /// </summary>
        FL_FRAME_VISIBLE = 65536,
        FL_FRAME_ENABLED = 131072,
        FL_FRAME_FIXWIDTH = 262144,
        FL_FRAME_FIXHEIGHT = 524288,
    }

    public enum FrameProperties
    {
        /// <summary>
        /// Contiguous property numbers from 32 to 36.
        /// </summary>
        PR_FRAME_CONT = 32,
        PR_FRAME_MINWIDTH = 33,
        PR_FRAME_MINHEIGHT = 34,
        PR_FRAME_MAXWIDTH = 35,
        PR_FRAME_MAXHEIGHT = 36,
    }

    public enum FrmTokenFlags
    {
        /// <summary>
        /// Consecutive single bits 16 through 18.
        /// </summary>
        FL_FTK_ISVALID = 65536,
        FL_FTK_ISOPT = 131072,
        FL_FTK_OUTER = 262144,
    }

    /// <summary>
    ///Stati delle funzioni (aggregazione)
    /// </summary>
    public enum FunctAggrStates
    {
        /// <summary>
        /// Three-state value centred on zero. FNC_UNKAGGR is 0 and therefore the default, so an
        /// unset state reads as unknown rather than as aggregate or not aggregate.
        /// </summary>
        FNC_NOTAGGR = -1,
        FNC_UNKAGGR = 0,
        FNC_ISAGGR = 1,
    }

    public enum FunctFlags
    {
        /// <summary>
        /// Bits 16 to 22, then 29 to 31; bits 23 to 28 have no member.
        /// </summary>
        FL_FUN_ISAGGR = 65536,
        FL_FUN_LINKRT = 131072,
        FL_FUN_EVSTUB = 262144,
        FL_FUN_PUBLIC = 524288,
        FL_FUN_GLOBAL = 1048576,
        FL_FUN_CASTRT = 2097152,
        FL_FUN_NOERRHND = 4194304,
        FL_FUN_STATIC = 536870912,
        FL_FUN_RECURR = 1073741824,
        /// <summary>
        /// The top bit of the signed int underlying type. 1 &lt;&lt; 31 equals 0x80000000, which as
        /// int is -2147483648, so this flag makes any value containing it negative.
        /// </summary>
        FL_FUN_USEPROC = -2147483648,
    }

    /// <summary>
    ///Priorità delle funzioni
    /// </summary>
    public enum FunctPriorities
    {
        /// <summary>
        /// Ascending from 1 to 6, so comparing the integer values orders priorities, e.g.
        /// FNCP_PRODUCT (5) &gt; FNCP_SUM (4).
        /// </summary>
        FNCP_LOWER = 1,
        FNCP_BOOLEAN = 2,
        FNCP_RELATION = 3,
        FNCP_SUM = 4,
        FNCP_PRODUCT = 5,
        FNCP_HIGHER = 6,
    }

    public enum FunctProperties
    {
        /// <summary>
        /// Contiguous property numbers from 32 to 35.
        /// </summary>
        PR_FUN_RTYPE = 32,
        PR_FUN_FTYPE = 33,
        PR_FUN_PRIOR = 34,
        PR_FUN_TEXT = 35,
    }

    /// <summary>
    ///Tipi di funzioni
    /// </summary>
    public enum FunctTypes
    {
        /// <summary>
        /// One-based; 0 is not a function type.
        /// </summary>
        FNCT_FUNCTION = 1,
        FNCT_OPERATOR = 2,
        FNCT_PROCEDURE = 3,
        FNCT_EVENT = 4,
        FNCT_PROPERTY = 5,
    }

    /// <summary>
    ///Modi di gradazione della casella
    /// </summary>
    public enum GradDirTypes
    {
        /// <summary>
        /// One-based; VISGRADDIR_NONE is 1, so 0 is unnamed.
        /// </summary>
        VISGRADDIR_NONE = 1,
        VISGRADDIR_HORIZ = 2,
        VISGRADDIR_VERT = 3,
    }

    public enum GraphFlags
    {
        /// <summary>
        /// Single bits from 1048576 (bit 20) to 33554432 (bit 25), consecutive.
        /// </summary>
        FL_GRH_TOOLTIP = 1048576,
        FL_GRH_SHOWXAXIS = 2097152,
        FL_GRH_SHOWYAXIS = 4194304,
        FL_GRH_SHOWGRIDX = 8388608,
        FL_GRH_SHOWGRIDY = 16777216,
        FL_GRH_ACTIVE = 33554432,
    }

    /// <summary>
    ///Tipi di legenda grafici
    /// </summary>
    public enum GraphLegendType
    {
        /// <summary>
        /// One-based; GRALEG_NONE is 1, so 0 is unnamed.
        /// </summary>
        GRALEG_NONE = 1,
        GRALEG_LEFT = 2,
        GRALEG_TOP = 3,
        GRALEG_RIGTH = 4,
        GRALEG_BOTTOM = 5,
    }

    /// <summary>
    ///Proprietà dei controlli grafici
    /// </summary>
    public enum GraphProperties
    {
        /// <summary>
        /// Numbers start at 38 and run contiguously to 42.
        /// </summary>
        PR_GRH_NUMCOL = 38,
        PR_GRH_TYPE = 39,
        PR_GRH_NAMEX = 40,
        PR_GRH_NAMEY = 41,
        PR_GRH_LEGTYPE = 42,
    }

    /// <summary>
    ///tipi di grafico
    /// </summary>
    public enum GraphType
    {
        /// <summary>
        /// One-based and contiguous up to 12; 0 matches no chart type.
        /// </summary>
        GRATYP_BAR = 1,
        GRATYP_BAR3D = 2,
        GRATYP_LINE = 3,
        GRATYP_AREA = 4,
        GRATYP_PIE = 5,
        GRATYP_PIE3D = 6,
        GRATYP_RING = 7,
        GRATYP_TIMELINE = 8,
        GRATYP_TIMEBAR = 9,
        GRATYP_XYLINE = 10,
        GRATYP_SCATTER = 11,
        GRATYP_SPIDERWEB = 12,
    }

    /// <summary>
    ///valori posizione dell'intestazione del gruppo
    /// </summary>
    public enum HeaderGroupPositions
    {
        /// <summary>
        /// Zero-based; HDRGRI_LIST is 0 and the default.
        /// </summary>
        HDRGRI_LIST = 0,
        HDRGRI_FORM = 1,
    }

    /// <summary>
    ///Valori per il tipo intestazione del gruppo
    /// </summary>
    public enum HeaderGroupTypes
    {
        /// <summary>
        /// One-based; HDRGRP_NOHDR is 1, so 0 is unnamed.
        /// </summary>
        HDRGRP_NOHDR = 1,
        HDRGRP_ONBORDER = 2,
        HDRGRP_OUTER = 3,
        HDRGRP_INNER = 4,
    }

    /// <summary>
    ///tipi procedura di help
    /// </summary>
    public enum HelperTypes
    {
        /// <summary>
        /// Single bits 1, 2, 4 and 8, so any combination of helper types fits in four bits, e.g.
        /// HWT_PROPERTY | HWT_CODE = 9.
        /// </summary>
        HWT_PROPERTY = 1,
        HWT_GRAPH = 2,
        HWT_DETAIL = 4,
        HWT_CODE = 8,
    }
}
