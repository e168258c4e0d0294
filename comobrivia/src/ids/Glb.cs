namespace com.obrivia.ids;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

public class Glb
{
	/// <summary>
	/// Maximum number of foreign keys</summary>
	public const int FKMaxNum = 12;

	/// <summary>
	/// Referenced by ChildRole</summary>
	public const int GlbRefModIdx = 1;

	/// <summary>
	/// COMMAND role</summary>
	public const int ROI_COMMAND = 1;

	/// <summary>
	/// CMDSET role</summary>
	public const int ROI_CMDSET = 2;

	/// <summary>
	/// PFIELD role</summary>
	public const int ROI_PFIELD = 3;

	/// <summary>
	/// PPAGE role</summary>
	public const int ROI_PPAGE = 4;

	/// <summary>
	/// PGROUP role</summary>
	public const int ROI_PGROUP = 5;

	/// <summary>
	/// PANEL role</summary>
	public const int ROI_PANEL = 6;

	/// <summary>
	/// TREEITEM role</summary>
	public const int ROI_TREEITEM = 7;

	/// <summary>
	/// QRYWL role</summary>
	public const int ROI_QRYWL = 8;

	/// <summary>
	/// REPORT  role</summary>
	public const int ROI_REPORT = 9;

	/// <summary>
	/// SECTION role</summary>
	public const int ROI_SECTION = 10;

	/// <summary>
	/// RPTBOX role</summary>
	public const int ROI_RPTBOX = 11;

	/// <summary>
	/// RPTSPAN role</summary>
	public const int ROI_RPTSPAN = 12;

	/// <summary>
	/// OBJECT role</summary>
	public const int ROI_OBJECT = 13;

	/// <summary>
	/// Access 97 DB type</summary>
	public const int DBT_ACCESS97 = 0x00000001;

	/// <summary>
	/// Oracle 7 DB type</summary>
	public const int DBT_ORACLE7 = 0x00000002;

	/// <summary>
	/// Oracle 8 DB type</summary>
	public const int DBT_ORACLE8 = 0x00000004;

	/// <summary>
	/// Sql Server 6 DB type</summary>
	public const int DBT_SQLSRV6 = 0x00000008;

	/// <summary>
	/// Sql Server 7 DB type</summary>
	public const int DBT_SQLSRV7 = 0x00000010;

	/// <summary>
	/// ODBC Data Source DB type</summary>
	public const int DBT_ODBC = 0x00000020;

	/// <summary>
	/// Access 2000 DB type</summary>
	public const int DBT_ACCESS2K = 0x00000040;

	/// <summary>
	/// Sql Server 2000 DB type</summary>
	public const int DBT_SQLSRV2K = 0x00000080;

	/// <summary>
	/// Sql Server 2005 DB type</summary>
	public const int DBT_SQLSRV05 = 0x00000100;

	/// <summary>
	/// Oracle 9i DB type</summary>
	public const int DBT_ORACLE9 = 0x00000200;

	/// <summary>
	/// Oracle 10g DB type</summary>
	public const int DBT_ORACLE10 = 0x00000400;

	/// <summary>
	/// Oracle 11g DB type</summary>
	public const int DBT_ORACLE11 = 0x00000800;

	/// <summary>
	/// DB2/400 DB type</summary>
	public const int DBT_DB2400 = 0x00001000;

	/// <summary>
	/// DB2/UDB DB type</summary>
	public const int DBT_DB2UDB = 0x00002000;

	/// <summary>
	/// PostgreSql 8 DB type</summary>
	public const int DBT_POSTG8 = 0x00004000;

	/// <summary>
	/// MySQL 5.0 DB type</summary>
	public const int DBT_MYSQL5 = 0x00008000;

	/// <summary>
	/// Sqlite3 DB type</summary>
	public const int DBT_SQLITE = 0x00010000;

	/// <summary>
	/// Access 97 DB type</summary>
	public const int DBI_ACCESS97 = 1;

	/// <summary>
	/// Oracle 7 DB type</summary>
	public const int DBI_ORACLE7 = 2;

	/// <summary>
	/// Oracle 8 DB type</summary>
	public const int DBI_ORACLE8 = 3;

	/// <summary>
	/// Sql Server 6 DB type</summary>
	public const int DBI_SQLSRV6 = 4;

	/// <summary>
	/// Sql Server 7 DB type</summary>
	public const int DBI_SQLSRV7 = 5;

	/// <summary>
	/// ODBC Data Source DB type</summary>
	public const int DBI_ODBC = 6;

	/// <summary>
	/// Access 2000 DB type</summary>
	public const int DBI_ACCESS2K = 7;

	/// <summary>
	/// Sql Server 2000 DB type</summary>
	public const int DBI_SQLSRV2K = 8;

	/// <summary>
	/// Sql Server 2005 DB type</summary>
	public const int DBI_SQLSRV05 = 9;

	/// <summary>
	/// Oracle 9i DB type</summary>
	public const int DBI_ORACLE9 = 10;

	/// <summary>
	/// Oracle 10g DB type</summary>
	public const int DBI_ORACLE10 = 11;

	/// <summary>
	/// Oracle 11g DB type</summary>
	public const int DBI_ORACLE11 = 12;

	/// <summary>
	/// DB2/400 DB type </summary>
	public const int DBI_DB2400 = 13;

	/// <summary>
	/// DB2/UDB DB type </summary>
	public const int DBI_DB2UDB = 14;

	/// <summary>
	/// PostgreSql 8 DB type</summary>
	public const int DBI_POSTG8 = 15;

	/// <summary>
	/// MySQL 5.0 DB type</summary>
	public const int DBI_MYSQL5 = 16;

	/// <summary>
	/// Sqlite 3DB type</summary>
	public const int DBI_SQLITE = 17;

	/// <summary>
	/// Maximum number of DB types</summary>
	public const int DBT_MAXDBTYPES = 18;

	/// <summary>
	/// Class Access</summary>
	public const int DBC_ACCESS = DBT_ACCESS97 | DBT_ACCESS2K;

	/// <summary>
	/// Class Oracle</summary>
	public const int DBC_ORACLE = DBT_ORACLE7 | DBT_ORACLE8 | DBT_ORACLE9 | DBT_ORACLE10 | DBT_ORACLE11;

	/// <summary>
	/// Class ODBC</summary>
	public const int DBC_ODBC = DBT_ODBC;

	/// <summary>
	/// Class Sql Server</summary>
	public const int DBC_SQLSRV = DBT_SQLSRV6 | DBT_SQLSRV7 | DBT_SQLSRV2K | DBT_SQLSRV05;

	/// <summary>
	/// Class DB2</summary>
	public const int DBC_DB2 = DBT_DB2400 | DBT_DB2UDB;

	/// <summary>
	/// Class PostgreSql</summary>
	public const int DBC_POSTGRES = DBT_POSTG8;

	/// <summary>
	/// Class MySQL</summary>
	public const int DBC_MYSQL = DBT_MYSQL5;

	/// <summary>
	/// Class Sqlite3</summary>
	public const int DBC_SQLITE = DBT_SQLITE;

	/// <summary>
	/// Transaction undo, modal object</summary>
	public const int OBJ_RECT = -2;

	/// <summary>
	/// Transaction undo, Panel object</summary>
	public const int OBJ_PANEL = -1;

	/// <summary>
	/// Transaction undo, Page object</summary>
	public const int OBJ_PAGE = 0;

	/// <summary>
	/// Transaction undo, Group object</summary>
	public const int OBJ_GROUP = 1;

	/// <summary>
	/// Transaction undo, Field object</summary>
	public const int OBJ_FIELD = 2;

	/// <summary>
	/// Transaction undo, Query object</summary>
	public const int OBJ_QUERY = 3;

	/// <summary>
	/// If Panel is not resizable it can not be resized</summary>
	public const int RESMODE_NONE = 1;

	/// <summary>
	/// Panel can be moved</summary>
	public const int RESMODE_MOVE = 2;

	/// <summary>
	/// Panel can be resized</summary>
	public const int RESMODE_STRETCH = 3;

	/// <summary>
	/// If Form Panel is not resizable it can not be resized</summary>
	public const int FRESMODE_NONE = 1;

	/// <summary>
	/// Panel can be only extended</summary>
	public const int FRESMODE_EXTEND = 2;

	/// <summary>
	/// Panel can be stretched</summary>
	public const int FRESMODE_STRETCH = 3;

	/// <summary>
	/// bit 16: User can enter query by example</summary>
	public const int PAN_QBEFORM = 0x00010000;

	/// <summary>
	/// bit 17: Scroll Panel Record by Record</summary>
	public const int PAN_SCROLLREC = 0x00020000;

	/// <summary>
	/// bit 18: Panel has associated form</summary>
	public const int PAN_HASFORM = 0x00040000;

	/// <summary>
	/// bit 19: Panel has associated list</summary>
	public const int PAN_HASLIST = 0x00080000;

	/// <summary>
	/// bit 20: Start in Form visualization</summary>
	public const int PAN_STARTFORM = 0x00100000;

	/// <summary>
	/// bit 21: Table support update</summary>
	public const int PAN_CANUPDATE = 0x00200000;

	/// <summary>
	/// bit 22: Table support delete</summary>
	public const int PAN_CANDELETE = 0x00400000;

	/// <summary>
	/// bit 23: Table support insert</summary>
	public const int PAN_CANINSERT = 0x00800000;

	/// <summary>
	/// bit 24: Table support select</summary>
	public const int PAN_CANSELECT = 0x01000000;

	/// <summary>
	/// bit 25: Autosave modified panel</summary>
	public const int PAN_AUTOSAVE = 0x02000000;

	/// <summary>
	/// bit 15: Use return for row/next field</summary>
	public const int PAN_USERETURN = 0x0008000;

	/// <summary>
	/// bit 14: Use tab for row/next field</summary>
	public const int PAN_USETAB = 0x00004000;

	/// <summary>
	/// bit 13: Content can be ordered</summary>
	public const int PAN_CANSORT = 0x00002000;

	/// <summary>
	/// bit 12: Content is always ordered</summary>
	public const int PAN_SORTALWAYS = 0x00001000;

	/// <summary>
	/// bit 10: Qbe uses SQL `like` operator</summary>
	public const int PAN_LIKESEARCH = 0x00000400;

	/// <summary>
	/// bit 9: New record is inserted at the end of the list</summary>
	public const int PAN_NEWINSMODE = 0x00000200;

	/// <summary>
	/// bit 8: Free wide table cache when script changes visibility to hide</summary>
	public const int PAN_FREEWHENHID = 0x00000100;

	/// <summary>
	/// bit 0-1: Like operator search starts with</summary>
	public const int PAN_LIKESTARTS = 0x00000001;

	/// <summary>
	/// bit 0-1: Like operator search contains</summary>
	public const int PAN_LIKECONTAINS = 0x00000002;

	/// <summary>
	/// Panel does not accept calls from WL</summary>
	public const int PS_NONE = 0;

	/// <summary>
	/// Panel accepts calls from WL and it is QBE</summary>
	public const int PS_QBE = 1;

	/// <summary>
	/// Panel accepts calls from WL and it is Data</summary>
	public const int PS_DATA = 2;

	/// <summary>
	/// Panel accepts calls from WL and it must be updated</summary>
	public const int PS_UPDATE = 3;

	/// <summary>
	/// Panel state must be set to QBE</summary>
	public const int INITST_SEARCH = 1;

	/// <summary>
	/// Panel state must be set to Data</summary>
	public const int INITST_DATA = 2;

	/// <summary>
	/// Panel state must be set to Insert</summary>
	public const int INITST_INSERT = 3;

	/// <summary>
	/// Panel state must be set to Insert but initialization command is Insert also</summary>
	public const int INITST_NEWROW = 4;

	/// <summary>
	/// Panel state must be set to Data and the consequence of CClick processing was a FIND of PSetFind type</summary>
	public const int INITST_SETFIND = 5;

	/// <summary>
	/// Panel state must be set to Data and the consequence of CClick processing was a FIND of PSetFindAll type</summary>
	public const int INITST_SETFINDAL = 6;

	/// <summary>
	/// Object is enabled</summary>
	public const int OBJ_ENABLED = 0x00000001;

	/// <summary>
	/// Object is visible</summary>
	public const int OBJ_VISIBLE = 0x00000002;

	/// <summary>
	/// Object is vertical</summary>
	public const int OBJ_VERTICAL = 0x00000004;

	/// <summary>
	/// Field is KEY</summary>
	public const int FLD_ISKEY = 0x00000800;

	/// <summary>
	/// Field is visible in List and can be used in Query in List</summary>
	public const int FLD_LISTLIST = 0x00010000;

	/// <summary>
	/// Field is visible in Form</summary>
	public const int FLD_INLIST = 0x00020000;

	/// <summary>
	/// Field is visible in Form</summary>
	public const int FLD_INFORM = 0x00040000;

	/// <summary>
	/// Field does not have a header in List</summary>
	public const int FLD_NOHDRLIST = 0x00080000;

	/// <summary>
	/// Field does not have a header in Form</summary>
	public const int FLD_NOHDRFORM = 0x00100000;

	/// <summary>
	/// Field has a vertical header in List</summary>
	public const int FLD_VERTHDRLIST = 0x00200000;

	/// <summary>
	/// Field has a vertical header in Form</summary>
	public const int FLD_VERTHDRFORM = 0x00400000;

	/// <summary>
	/// Field has automatic lookup</summary>
	public const int FLD_AUTOLOOKUP = 0x00800000;

	/// <summary>
	/// Activation script should not be started when user clicks on field</summary>
	public const int FLD_NOACTD = 0x01000000;

	/// <summary>
	/// Active field</summary>
	public const int FLD_ACTIVE = 0x02000000;

	/// <summary>
	/// Active field</summary>
	public const int FLD_SUPERACTIVE = 0x04000000;

	/// <summary>
	/// Field is aggregate (hide in search & list)</summary>
	public const int FLD_ISAGGR = 0x00008000;

	/// <summary>
	/// Field is optional (HTML reports)</summary>
	public const int FLD_ISOPT = 0x00004000;

	/// <summary>
	/// Field is description (HTML reports)</summary>
	public const int FLD_ISDESCR = 0x00002000;

	/// <summary>
	/// Field is activable</summary>
	public const int FLD_CANACTIVATE = 0x00001000;

	/// <summary>
	/// Object Panel is for list</summary>
	public const int PANEL_LIST = 0;

	/// <summary>
	/// Object Panel is for form</summary>
	public const int PANEL_FORM = 1;

	/// <summary>
	/// Form<->List</summary>
	public const int PCM_FORMLIST = 1;

	/// <summary>
	/// Search</summary>
	public const int PCM_SEARCH = 2;

	/// <summary>
	/// Find</summary>
	public const int PCM_FIND = 4;

	/// <summary>
	/// Insert</summary>
	public const int PCM_INSERT = 8;

	/// <summary>
	/// Delete</summary>
	public const int PCM_DELETE = 16;

	/// <summary>
	/// Cancel</summary>
	public const int PCM_CANCEL = 32;

	/// <summary>
	/// Requery</summary>
	public const int PCM_REQUERY = 64;

	/// <summary>
	/// Update</summary>
	public const int PCM_UPDATE = 128;

	/// <summary>
	/// Duplicate</summary>
	public const int PCM_DUPLICATE = 256;

	/// <summary>
	/// Lookup field address</summary>
	public const int PCM_LOOKUP = 512;

	/// <summary>
	/// Edit BLOB</summary>
	public const int PCM_BLOBEDIT = 1024;

	/// <summary>
	/// Delete BLOB</summary>
	public const int PCM_BLOBDELETE = 2048;

	/// <summary>
	/// New (from file) BLOB</summary>
	public const int PCM_BLOBNEW = 4096;

	/// <summary>
	/// Save BLOB as</summary>
	public const int PCM_BLOBSAVEAS = 8192;

	/// <summary>
	/// Print</summary>
	public const int PCM_PRINT = 16384;

	/// <summary>
	/// Group</summary>
	public const int PCM_GROUP = 32768;

	/// <summary>
	/// Attach Form</summary>
	public const int PCM_ATTACH = 65536;

	/// <summary>
	/// Export CSV</summary>
	public const int PCM_CSV = 131072;

	/// <summary>
	/// First Custom</summary>
	public const int PCM_CUSTOM1 = 262144;

	/// <summary>
	/// Second Custom</summary>
	public const int PCM_CUSTOM2 = 524288;

	/// <summary>
	/// Third Custom</summary>
	public const int PCM_CUSTOM3 = 1048576;

	/// <summary>
	/// Fourth Custom</summary>
	public const int PCM_CUSTOM4 = 2097152;

	/// <summary>
	/// Fifth Custom</summary>
	public const int PCM_CUSTOM5 = 4194304;

	/// <summary>
	/// Sixth Custom</summary>
	public const int PCM_CUSTOM6 = 8388608;

	/// <summary>
	/// Seventh Custom</summary>
	public const int PCM_CUSTOM7 = 16777216;

	/// <summary>
	/// Eighth Custom</summary>
	public const int PCM_CUSTOM8 = 33554432;

	/// <summary>
	/// Ninth Custom</summary>
	public const int PCM_CUSTOM9 = -1;

	/// <summary>
	/// Tenth Custom</summary>
	public const int PCM_CUSTOM10 = -2;

	/// <summary>
	/// Eleventh Custom</summary>
	public const int PCM_CUSTOM11 = -4;

	/// <summary>
	/// Twelfth Custom</summary>
	public const int PCM_CUSTOM12 = -8;

	/// <summary>
	/// Thirteenth Custom</summary>
	public const int PCM_CUSTOM13 = -16;

	/// <summary>
	/// Fourteenth Custom</summary>
	public const int PCM_CUSTOM14 = -32;

	/// <summary>
	/// Fifteenth Custom</summary>
	public const int PCM_CUSTOM15 = -64;

	/// <summary>
	/// Sixteenth Custom</summary>
	public const int PCM_CUSTOM16 = -128;

	/// <summary>
	/// Show navigation commands</summary>
	public const int PCM_NAVIGATION = 0x40000000;

	/// <summary>
	/// Query on List Visible fields</summary>
	public const int QRY_VISDEF = 0;

	/// <summary>
	/// Query on natural list field</summary>
	public const int QRY_VISNAT = 1;

	/// <summary>
	/// TabZone placed on top</summary>
	public const int TABOR_TOP = 1;

	/// <summary>
	/// TabZone placed on left</summary>
	public const int TABOR_LEFT = 2;

	/// <summary>
	/// TabZone placed on bottom</summary>
	public const int TABOR_BOTTOM = 3;

	/// <summary>
	/// TabZone placed on right</summary>
	public const int TABOR_RIGHT = 4;

	/// <summary>
	/// Column defines visual tab</summary>
	public const int SCRZONE_VISTAB = 0;

	/// <summary>
	/// Column defines Hidden tab</summary>
	public const int SCRZONE_HIDTAB = 1;

	/// <summary>
	/// Column defines automatic tab</summary>
	public const int SCRZONE_AUTTAB = 2;

	/// <summary>
	/// The Menu is in the left visible zone (pinned)</summary>
	public const int SCRZONE_PINNEDZONE = 0;

	/// <summary>
	/// The Menu is in the left visible zone (unpinned)</summary>
	public const int SCRZONE_UNPINNEDZONE = 1;

	/// <summary>
	/// The Menu is in the left hidden zone</summary>
	public const int SCRZONE_HIDDENZONE = 2;

	/// <summary>
	/// Menu Parameters</summary>
	public const int SCRZONE_SELECTEDMENU = -1;

	/// <summary>
	/// Menu Parameters</summary>
	public const int SCRZONE_SELECTEDNONE = -2;

	/// <summary>
	/// Left menu default behavior when swipe is None</summary>
	public const int SCRZONE_SWIPENONE = 1;

	/// <summary>
	/// Left menu default behavior when swipe is Collapsable</summary>
	public const int SCRZONE_SWIPECOLLAPSABLE = 2;

	/// <summary>
	/// Left menu default behavior when swipe is Hide</summary>
	public const int SCRZONE_SWIPEHIDE = 3;

	/// <summary>
	/// Left menu default behavior when some part is visible, pinned has been seleceted and the vertical size goes under the threshold</summary>
	public const int SCRZONE_VERTICALPOPOVER = 0;

	/// <summary>
	/// Left menu default behavior when some part is visible, pinned has been seleceted and the vertical size goes under the threshold</summary>
	public const int SCRZONE_VERTICALCOLLAPSE = 1;

	/// <summary>
	/// Left menu default behavior when some part is visible, pinned has been seleceted and the vertical size goes under the threshold</summary>
	public const int SCRZONE_VERTICALHIDE = 2;

	/// <summary>
	/// Left menu default behavior when some part is visible, pinned has been seleceted and the vertical size goes under the threshold</summary>
	public const int SCRZONE_VERTICALNOCHANGE = 3;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_FORMLIST = 1;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_SEARCH = 2;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_FIND = 3;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_INSERT = 4;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_DELETE = 5;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_CANCEL = 6;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_REQUERY = 7;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_UPDATE = 8;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_DUPLICATE = 9;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_LOOKUP = 10;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_BLOBEDIT = 11;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_BLOBDELETE = 12;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_BLOBNEW = 13;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_BLOBSAVEAS = 14;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_DUMMY = 15;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_ATTACH = 16;

	/// <summary>
	/// ID of the Object PCommands</summary>
	public const int PCI_CSV = 17;

	/// <summary>
	/// End of a Panel operation</summary>
	public const int PANOP_FIND = 1;

	/// <summary>
	/// End of a Panel operation</summary>
	public const int PANOP_UPDATE = 2;

	/// <summary>
	/// End of a Panel operation</summary>
	public const int PANOP_DELETE = 3;

	/// <summary>
	/// Modal window placed on parent</summary>
	public const int OPEN_MODALALT = -1;

	/// <summary>
	/// MDI window placed on parent</summary>
	public const int OPEN_MDI = 0;

	/// <summary>
	/// Window modal</summary>
	public const int OPEN_MODAL = 1;

	/// <summary>
	/// Window in popup</summary>
	public const int OPEN_POPUP = 2;

	/// <summary>
	/// No border around field</summary>
	public const int BORDER_NONE = 1;

	/// <summary>
	/// Thin border around field</summary>
	public const int BORDER_THIN = 2;

	/// <summary>
	/// Thick (3D) border around field</summary>
	public const int BORDER_THICK = 3;

	/// <summary>
	/// Visualize error as tooltip on mouse over</summary>
	public const int ERRTOOLTIP_OVER = 1;

	/// <summary>
	/// Visualize error as tooltip on focus</summary>
	public const int ERRTOOLTIP_FOCUS = 2;

	/// <summary>
	/// Immediate visualization of error as tooltip</summary>
	public const int ERRTOOLTIP_IMMEDIATE = 3;

	/// <summary>
	/// Client has title bar</summary>
	public const int CLIVISPROP_HASCAPTION = 0x00000001;

	/// <summary>
	/// Client has menu button</summary>
	public const int CLIVISPROP_MENUBTN = 0x00000002;

	/// <summary>
	/// Client has icon</summary>
	public const int CLIVISPROP_HASICON = 0x00000004;

	/// <summary>
	/// Client has title bar</summary>
	public const int CLIVISPROP_HASTITLE = 0x00000008;

	/// <summary>
	/// Client has also a command object</summary>
	public const int CLIVISPROP_COMMAND = 0x00000010;

	/// <summary>
	/// Client has close button</summary>
	public const int CLIVISPROP_CLOSEBTN = 0x00000020;

	/// <summary>
	/// Client has help button</summary>
	public const int CLIVISPROP_HELPBTN = 0x00000040;

	/// <summary>
	/// Client has debug button</summary>
	public const int CLIVISPROP_DEBUGBTN = 0x00000080;

	/// <summary>
	/// Client can be closed clicking on icon</summary>
	public const int CLIVISPROP_ICONCLK = 0x00000100;

	/// <summary>
	/// Client has Ajax indicator</summary>
	public const int CLIVISPROP_AJAXIND = 0x00000200;

	/// <summary>
	/// Client has toolbar</summary>
	public const int CLIVISPROP_TOOLBAR = 0x00000400;

	/// <summary>
	/// Client has statusbar</summary>
	public const int CLIVISPROP_STATUSBAR = 0x00000800;

	/// <summary>
	/// Form Panel has caption</summary>
	public const int FORMVISPROP_HASCAPTION = 0x00000001;

	/// <summary>
	/// Form is resizable</summary>
	public const int FORMVISPROP_RESIZABLE = 0x00000002;

	/// <summary>
	/// Form is movable</summary>
	public const int FORMVISPROP_MOVEABLE = 0x00000004;

	/// <summary>
	/// Form has minimize button</summary>
	public const int FORMVISPROP_MINBTN = 0x00000008;

	/// <summary>
	/// Form has maximize button</summary>
	public const int FORMVISPROP_MAXBTN = 0x00000010;

	/// <summary>
	/// Form has close button</summary>
	public const int FORMVISPROP_CLOSEBTN = 0x00000020;

	/// <summary>
	/// Form has confirm button</summary>
	public const int FORMVISPROP_CONFIRMBTN = 0x00000040;

	/// <summary>
	/// Form has help button </summary>
	public const int FORMVISPROP_HELPBTN = 0x00000080;

	/// <summary>
	/// Form has debug button</summary>
	public const int FORMVISPROP_DEBUGBTN = 0x00000100;

	/// <summary>
	/// Form has an icon</summary>
	public const int FORMVISPROP_HASICON = 0x00000200;

	/// <summary>
	/// Form could show Server messages</summary>
	public const int FORMVISPROP_SHOWMESS = 0x00000400;

	/// <summary>
	/// Form had backup button</summary>
	public const int FORMVISPROP_HASBACKBUT = 0x00000800;

	/// <summary>
	/// Field can be sorted</summary>
	public const int FLDVISPROP_CANSORT = 0x00000001;

	/// <summary>
	/// Field can be clustered</summary>
	public const int FLDVISPROP_AUTOCLUSTER = 0x00000002;

	/// <summary>
	/// Apply activation script on each key in master field list</summary>
	public const int FLDVISPROP_ONEACHKEY = 0x00000004;

	/// <summary>
	/// Display only icon (option icons excluded) or image (not the value)</summary>
	public const int FLDVISPROP_ONLYICON = 0x00000008;

	/// <summary>
	/// Show activation button (after a checkbox)</summary>
	public const int FLDVISPROP_SHOWACT = 0x00000010;

	/// <summary>
	/// Mandatory field</summary>
	public const int FLDVISPROP_MANDATORY = 0x00000020;

	/// <summary>
	/// Popup custom control</summary>
	public const int FLDVISPROP_POPUPCONTROL = 0x00000040;

	/// <summary>
	/// Open hyperlink in Popup</summary>
	public const int FLDVISPROP_HYPERLINK = 0x00000080;

	/// <summary>
	/// Export field names in Csv format

	/// </summary>
	public const int PFLVISPROP_EXPORTNAMES = 0x00000100;

	/// <summary>
	/// Automatically exits fileld when value is typed</summary>
	public const int PFLVISPROP_AUTOTAB = 0x00000200;

	/// <summary>
	/// Can be hidden in Form->List</summary>
	public const int PFLVISPROP_CANHDEINLST = 0x00001000;

	/// <summary>
	/// Panel starts hiding field in List</summary>
	public const int PFLVISPROP_HIDEINLIST = 0x00002000;

	/// <summary>
	/// Panel has highlighted row</summary>
	public const int PANVISPROP_HILITEROW = 0x00002000;

	/// <summary>
	/// Panel does not show page tabs</summary>
	public const int PANVISPROP_HIDEPAGES = 0x00004000;

	/// <summary>
	/// Sum function for aggregate field</summary>
	public const int FLDAGGRFUN_SUM = 1;

	/// <summary>
	/// Average function for aggregate field</summary>
	public const int FLDAGGRFUN_AVG = 2;

	/// <summary>
	/// Variance function for aggregate field</summary>
	public const int FLDAGGRFUN_VAR = 3;

	/// <summary>
	/// Std Dev function for aggregate field</summary>
	public const int FLDAGGRFUN_STDDEV = 4;

	/// <summary>
	/// Minimum function for aggregate field</summary>
	public const int FLDAGGRFUN_MIN = 5;

	/// <summary>
	/// Maximum function for aggregate field</summary>
	public const int FLDAGGRFUN_MAX = 6;

	/// <summary>
	/// Range (Types.WS>Max - Types.WS>Min) function for aggregate field</summary>
	public const int FLDAGGRFUN_RANGE = 7;

	/// <summary>
	/// `SELECT' index in the query list of a SELECT object</summary>
	public const int SQL_SELECT = 0;

	/// <summary>
	/// `FROM'   index in the query list of a SELECT object</summary>
	public const int SQL_FROM = 1;

	/// <summary>
	/// `WHERE'  index in the query list of a SELECT object</summary>
	public const int SQL_WHERE = 2;

	/// <summary>
	/// `GROUP BY' index in the query list of a SELECT object</summary>
	public const int SQL_GROUPBY = 3;

	/// <summary>
	/// `HAVING' index in the query list of a SELECT object</summary>
	public const int SQL_HAVING = 4;

	/// <summary>
	/// `ORDER BY' index in the query list of a SELECT object</summary>
	public const int SQL_ORDERBY = 5;

	/// <summary>
	/// Size of the query list of a SELECT object</summary>
	public const int SQL_MAXQUERIES = 6;

	/// <summary>
	/// Value foreground color</summary>
	public const int VISCLR_FOREVALUE = 1;

	/// <summary>
	/// Header foregorund color</summary>
	public const int VISCLR_FOREHEAD = 2;

	/// <summary>
	/// Group foreground color</summary>
	public const int VISCLR_FOREGROUP = 3;

	/// <summary>
	/// Value background color</summary>
	public const int VISCLR_BACKVALUE = 4;

	/// <summary>
	/// Alternative Value background color (grid)</summary>
	public const int VISCLR_ALTVALUE = 5;

	/// <summary>
	/// Background color of Rectangle and "empty area"</summary>
	public const int VISCLR_BACKPANEL = 6;

	/// <summary>
	/// Background color of a header</summary>
	public const int VISCLR_BACKHEAD = 7;

	/// <summary>
	/// Group background color</summary>
	public const int VISCLR_BACKGROUP = 8;

	/// <summary>
	/// Highlight color</summary>
	public const int VISCLR_HILIGHT = 9;

	/// <summary>
	/// Editing color (aggregate field)</summary>
	public const int VISCLR_EDITING = 10;

	/// <summary>
	/// Borders color</summary>
	public const int VISCLR_BORDERS = 11;

	/// <summary>
	/// Background of label group in forms</summary>
	public const int VISCLR_BACKGRPFORM = 12;

	/// <summary>
	/// Foreground of group name in forms</summary>
	public const int VISCLR_FOREGRPFORM = 13;

	/// <summary>
	/// Background of a QBE row</summary>
	public const int VISCLR_BACKQBE = 14;

	/// <summary>
	/// Background of Readonly Fields</summary>
	public const int VISCLR_BACKREADONLY = 15;

	/// <summary>
	/// Highlighted Readonly Fields</summary>
	public const int VISCLR_HILIGHTREADONLY = 16;

	/// <summary>
	/// Fords of Form headers</summary>
	public const int VISCLR_BACKHEADFORM = 17;

	/// <summary>
	/// Alternative value Readonly Fields</summary>
	public const int VISCLR_ALTREADONLY = 18;

	/// <summary>
	/// Header foregorund color if header is not necessary</summary>
	public const int VISCLR_FOREHEADNN = 19;

	/// <summary>
	/// Foreground of object when error occured</summary>
	public const int VISCLR_ERRVALUE = 20;

	/// <summary>
	/// Foreground of object when warning occured</summary>
	public const int VISCLR_WARNVALUE = 21;

	/// <summary>
	/// Background of object when error occured</summary>
	public const int VISCLR_ERRBACK = 22;

	/// <summary>
	/// Background of object when warning occured</summary>
	public const int VISCLR_WARNBACK = 23;

	/// <summary>
	/// Value font</summary>
	public const int VISFNT_VALUE = 1;

	/// <summary>
	/// Header font</summary>
	public const int VISFNT_HEAD = 2;

	/// <summary>
	/// Group Font</summary>
	public const int VISFNT_GROUP = 3;

	/// <summary>
	/// Font when error occured</summary>
	public const int VISFNT_ERR = 4;

	/// <summary>
	/// Font when warning occured</summary>
	public const int VISFNT_WARN = 5;

	/// <summary>
	/// Font if value cannot be null</summary>
	public const int VISFNT_NOTNULL = 6;

	/// <summary>
	/// Automatic visualization</summary>
	public const int VISCTRL_AUTO = 1;

	/// <summary>
	/// Edit control visualization</summary>
	public const int VISCTRL_EDIT = 2;

	/// <summary>
	/// Combo control visualization</summary>
	public const int VISCTRL_COMBO = 3;

	/// <summary>
	/// Check control visualization</summary>
	public const int VISCTRL_CHECK = 4;

	/// <summary>
	/// Option control visualization</summary>
	public const int VISCTRL_OPTION = 5;

	/// <summary>
	/// Button visualization</summary>
	public const int VISCTRL_BUTTON = 6;

	/// <summary>
	/// Html editor visualization</summary>
	public const int VISCTRL_HTMLEDIT = 7;

	/// <summary>
	/// Automatic align</summary>
	public const int VISALN_AUTO = 1;

	/// <summary>
	/// Visualization Align Left</summary>
	public const int VISALN_SX = 2;

	/// <summary>
	/// Visualization Align Centered</summary>
	public const int VISALN_CX = 3;

	/// <summary>
	/// Visualization Align Right</summary>
	public const int VISALN_DX = 4;

	/// <summary>
	/// Visualization Justify</summary>
	public const int VISALN_JX = 5;

	/// <summary>
	/// No border</summary>
	public const int VISBRD_NONE = 1;

	/// <summary>
	/// Horizontal border</summary>
	public const int VISBRD_HORIZ = 2;

	/// <summary>
	/// Vertica border</summary>
	public const int VISBRD_VERT = 3;

	/// <summary>
	/// Solid border</summary>
	public const int VISBRD_FRAME = 4;

	/// <summary>
	/// Sunek 3d border</summary>
	public const int VISBRD_SUNKEN = 5;

	/// <summary>
	/// Raised border</summary>
	public const int VISBRD_RAISED = 6;

	/// <summary>
	/// Etched border</summary>
	public const int VISBRD_ETCHED = 7;

	/// <summary>
	/// Bump border</summary>
	public const int VISBRD_BUMP = 8;

	/// <summary>
	/// Custom border (??)</summary>
	public const int VISBRD_CUSTOM = 9;

	/// <summary>
	/// Value border</summary>
	public const int VISBDI_VALUE = 1;

	/// <summary>
	/// Header border</summary>
	public const int VISBDI_HEAD = 2;

	/// <summary>
	/// Group border</summary>
	public const int VISBDI_GROUP = 3;

	/// <summary>
	/// Header border in form</summary>
	public const int VISBDI_HDRFORM = 4;

	/// <summary>
	/// Group border in form</summary>
	public const int VISBDI_GRPFORM = 5;

	/// <summary>
	/// Value border in form</summary>
	public const int VISBDI_VALFORM = 6;

	/// <summary>
	/// Aligned value</summary>
	public const int VISALI_VALUE = 1;

	/// <summary>
	/// Aligned header (list)</summary>
	public const int VISALI_HDRLIST = 2;

	/// <summary>
	/// Aligned header (form)</summary>
	public const int VISALI_HDRFORM = 3;

	/// <summary>
	/// No header group</summary>
	public const int HDRGRP_NOHDR = 1;

	/// <summary>
	/// On border</summary>
	public const int HDRGRP_ONBORDER = 2;

	/// <summary>
	/// Outer on border</summary>
	public const int HDRGRP_OUTER = 3;

	/// <summary>
	/// Inner on border</summary>
	public const int HDRGRP_INNER = 4;

	/// <summary>
	/// Show as password (*** instead of real text)</summary>
	public const int FL_VIS_PASSWORD = 0x00010000;

	/// <summary>
	/// Show value field</summary>
	public const int FL_VIS_SHOWVALUE = 0x00020000;

	/// <summary>
	/// Shoq description field</summary>
	public const int FL_VIS_SHOWDESCR = 0x00040000;

	/// <summary>
	/// Show image field</summary>
	public const int FL_VIS_SHOWIMAGE = 0x00080000;

	/// <summary>
	/// Show with hyperlink</summary>
	public const int FL_VIS_HYPERLINK = 0x00200000;

	/// <summary>
	/// Embed font</summary>
	public const int FL_VIS_EMBEDFONT = 0x00400000;

	/// <summary>
	/// Top side</summary>
	public const int VISCBOR_TOP = 1;

	/// <summary>
	/// Right side</summary>
	public const int VISCBOR_RIGHT = 2;

	/// <summary>
	/// Bottom side</summary>
	public const int VISCBOR_BOTTOM = 3;

	/// <summary>
	/// Left side</summary>
	public const int VISCBOR_LEFT = 4;

	/// <summary>
	/// Solid border</summary>
	public const int VISCTYP_SOLID = 1;

	/// <summary>
	/// Dotted border</summary>
	public const int VISCTYP_DOTTED = 2;

	/// <summary>
	/// Dashed border</summary>
	public const int VISCTYP_DASHED = 3;

	/// <summary>
	/// Double border</summary>
	public const int VISCTYP_DOUBLE = 4;

	/// <summary>
	/// No gradient</summary>
	public const int VISGRADDIR_NONE = 1;

	/// <summary>
	/// Horizontal gradient</summary>
	public const int VISGRADDIR_HORIZ = 2;

	/// <summary>
	/// Vertical gradient</summary>
	public const int VISGRADDIR_VERT = 3;

	/// <summary>
	/// Unspecified</summary>
	public const int DT_UNSPEC = 0;

	/// <summary>
	/// Numeric Integer</summary>
	public const int DT_NUM_INTEGER = 1;

	/// <summary>
	/// Numeric Floating Point</summary>
	public const int DT_NUM_FLOAT = 2;

	/// <summary>
	/// Numeric Fixed Point</summary>
	public const int DT_NUM_FIXED = 3;

	/// <summary>
	/// Numeric Fixed Point Currency</summary>
	public const int DT_NUM_CURRENCY = 4;

	/// <summary>
	/// Character varying</summary>
	public const int DT_CHAR = 5;

	/// <summary>
	/// Character fixed</summary>
	public const int DT_CHAR_FIXED = 12;

	/// <summary>
	/// Date</summary>
	public const int DT_DATE = 6;

	/// <summary>
	/// Time</summary>
	public const int DT_TIME = 7;

	/// <summary>
	/// Date & Time</summary>
	public const int DT_DATETIME = 8;

	/// <summary>
	/// Document text</summary>
	public const int DT_DOC_TEXT = 9;

	/// <summary>
	/// Document OLE (binary)</summary>
	public const int DT_DOC_OLE = 10;

	/// <summary>
	/// Boolean</summary>
	public const int DT_BOOLEAN = 11;

	/// <summary>
	/// Object</summary>
	public const int DT_OBJECT = 13;

	/// <summary>
	/// Class number (includes DT_INTEGER, DT_FLOAT)</summary>
	public const int DTC_NUMBER = 1;

	/// <summary>
	/// Class date (DT_DATE, DT_TIME, DT_DATETIME)</summary>
	public const int DTC_DATE = 2;

	/// <summary>
	/// Class character (DT_CHAR, DT_STRING, DT_TEXT)</summary>
	public const int DTC_CHAR = 3;

	/// <summary>
	/// Class Document (DT_DOC_TEXT, DT_DOC_OLE)</summary>
	public const int DTC_DOC = 4;

	/// <summary>
	/// Class boolean (DT_BOOLEAN)</summary>
	public const int DTC_BOOL = 5;

	/// <summary>
	/// None</summary>
	public const int DTC_NONE = 6;

	/// <summary>
	/// None</summary>
	public const int TRANSF_NULL = 0;

	/// <summary>
	/// No transformation</summary>
	public const int TRANSF_NONE = 1;

	/// <summary>
	/// Simple trim transformation</summary>
	public const int TRANSF_TRIM = 2;

	/// <summary>
	/// Substring transformation</summary>
	public const int TRANSF_SUBSTR = 3;

	/// <summary>
	/// Transformation from itol</summary>
	public const int TRANSF_ITOD = 4;

	/// <summary>
	/// Transformation from string to date</summary>
	public const int TRANSF_CTOD = 5;

	/// <summary>
	/// Substring transformation from data block as 2 bytes Intergers</summary>
	public const int TRANSF_C2TOI = 6;

	/// <summary>
	/// Maximum number of Panel strings</summary>
	public const int MAX_PANEL_STRING = 8;

	/// <summary>
	/// It is set in the Type attribute when the R_FA_FAAB row in the wide table
	/// refers to a master field of a master row</summary>
	public const int MASTER_ROWNAME = -1;

	/// <summary>
	/// CREATE_BUTTON coded level 4 subcode (Panel)</summary>
	public const int FRAMETYPE_BUTTON = 39;

	/// <summary>
	/// CREATE_BUTTON coded level 4 subcode (Panel)</summary>
	public const int FRAMETYPE_PANEL = 40;

	/// <summary>
	/// CREATE_BUTTON coded level 4 subcode (Graph)</summary>
	public const int FRAMETYPE_GRAPH = 43;

	/// <summary>
	/// CREATE_BUTTON coded level 4 subcode (Tree)</summary>
	public const int FRAMETYPE_TREE = 44;

	/// <summary>
	/// CREATE_BUTTON coded level 4 subcode (Tabbed)</summary>
	public const int FRAMETYPE_TABBED = 46;

	/// <summary>
	/// Not visualized forms</summary>
	public const int FORMDOCK_NONE = 1;

	/// <summary>
	/// Docked to the left</summary>
	public const int FORMDOCK_LEFT = 2;

	/// <summary>
	/// Docked to the right</summary>
	public const int FORMDOCK_RIGHT = 3;

	/// <summary>
	/// Docked to the top</summary>
	public const int FORMDOCK_TOP = 4;

	/// <summary>
	/// Docked to the bottom</summary>
	public const int FORMDOCK_BOTTOM = 5;

	/// <summary>
	/// Distance between header group and objects</summary>
	public const int HEADER_GAP = 4;

	/// <summary>
	/// Horizontal space on the right of Panel List to add Select Button (if present)</summary>
	public const int SELECT_OFFSET = 20;

	/// <summary>
	/// Horizontal space on the right of Panel List for Vertical Scrollbar</summary>
	public const int SCROLL_OFFSET = 18;

	/// <summary>
	/// Panel Horizontal Offset</summary>
	public const int PAN_OFFS_X = 8;

	/// <summary>
	/// Panel Vertical Offset</summary>
	public const int PAN_OFFS_Y = 24;

	/// <summary>
	/// Page Vertical Offset</summary>
	public const int PAN_OFFS_PAGEY = 20;

	/// <summary>
	/// Identificativo client per il messaggio di cursore</summary>
	public const int IMDB_CURSOR = 10;

	/// <summary>
	/// No reporting in browser (IE only)</summary>
	public const int RD_DISABLED = 0;

	/// <summary>
	/// reporting in browser with frames</summary>
	public const int RD_FRAMES = 1;

	/// <summary>
	/// reporting in browser without frames (active x)</summary>
	public const int RD_ACTIVE = 2;

	/// <summary>
	/// Standard, HTML 4.01 (IE)</summary>
	public const int WEBVALID_NONE = 0;

	/// <summary>
	/// Strict mode, XHTML 1.0 (IE, FF, Safari, Opera)</summary>
	public const int WEBVALID_STRICT = 1;

	/// <summary>
	/// div</summary>
	public const int WEBSTY_DIV = 0;

	/// <summary>
	/// input</summary>
	public const int WEBSTY_INP = 1;

	/// <summary>
	/// span</summary>
	public const int WEBSTY_SPAN = 2;

	/// <summary>
	/// select</summary>
	public const int WEBSTY_SEL = 3;

	/// <summary>
	/// text</summary>
	public const int WEBSTY_TEXT = 4;

	/// <summary>
	/// Standard (IE)</summary>
	public const int BRWCLS_IENORMAL = 0;

	/// <summary>
	/// Strict mode (IE)</summary>
	public const int BRWCLS_IESTRICT = 1;

	/// <summary>
	/// Standard (FireFox)</summary>
	public const int BRWCLS_FIREFOX = 2;

	/// <summary>
	/// No scale needed</summary>
	public const int BRWSCL_NONE = 0;

	/// <summary>
	/// Symbian scale</summary>
	public const int BRWSCL_SYMBIAN = 1;

	/// <summary>
	/// Safari scale</summary>
	public const int BRWSCL_SAFARI = 2;

	/// <summary>
	/// Opera scale</summary>
	public const int BRWSCL_OPERA = 3;

	/// <summary>
	/// Internet Explorer</summary>
	public const int ENG_IE = 1;

	/// <summary>
	/// Mozilla</summary>
	public const int ENG_MOZ = 2;

	/// <summary>
	/// None</summary>
	public const int FORMTOOL_NONE = 0;

	/// <summary>
	/// Left</summary>
	public const int FORMTOOL_LEFT = 1;

	/// <summary>
	/// Right</summary>
	public const int FORMTOOL_RIGHT = 2;

	/// <summary>
	/// Distributed</summary>
	public const int FORMTOOL_DISTRUB = 3;

	/// <summary>
	/// Normal</summary>
	public const int WS_NORMAL = 0;

	/// <summary>
	/// Maximized</summary>
	public const int WS_MAXIMIZE = 1;

	/// <summary>
	/// Minimized</summary>
	public const int WS_MINIMIZE = 2;

	/// <summary>
	/// No scrollbar</summary>
	public const int FORMSCROLL_NONE = 0;

	/// <summary>
	/// Horizontal scrollbar</summary>
	public const int FORMSCROLL_HORIZ = 1;

	/// <summary>
	/// Vertical scrollbar</summary>
	public const int FORMSCROLL_VERT = 2;

	/// <summary>
	/// Both scrollbars</summary>
	public const int FORMSCROLL_BOTH = 3;

	/// <summary>
	/// LeftSideBar</summary>
	public const int MENUTYPE_LEFTSB = 1;

	/// <summary>
	/// RightSideBar</summary>
	public const int MENUTYPE_RIGHTSB = 2;

	/// <summary>
	/// MenuBar</summary>
	public const int MENUTYPE_MENUBAR = 3;

	/// <summary>
	/// TaskBar</summary>
	public const int MENUTYPE_TASKBAR = 4;

	/// <summary>
	/// Grouped (groups of first level nodes expanded</summary>
	public const int MENUTYPE_GROUPED = 5;

	/// <summary>
	/// Grouped (groups of first level nodes expanded (collapsing a node)</summary>
	public const int MENUTYPE_GROUPEDR = 6;

	/// <summary>
	/// Empty List does not support QBE</summary>
	public const int LISTQBE_NO = 0;

	/// <summary>
	/// Empty List supports QBE in header</summary>
	public const int LISTQBE_HEADER = -1;

	/// <summary>
	/// Empty List supports QBE in data</summary>
	public const int LISTQBE_ROW = -2;

	// Dark mode support
	public const string DARKMODE_YES = "YES";

	public const string DARKMODE_NO = "NO";

	public const string DARKMODE_AUTO = "AUTO";

	
	public static int GetBrEngine(int bc)
	{
		// Unknown browser classes are treated as IE.
		switch (bc) {
		case BRWCLS_IENORMAL:
		case BRWCLS_IESTRICT:
			return ENG_IE;

		case BRWCLS_FIREFOX:
			return ENG_MOZ;
		}
		return ENG_IE;
	}

	// Converts a color integer value to a hex string to be used in CSS
	public static string GetWebColor(int Color)
	{
		// -1 is the marker for no colour. WebColorToInt maps "transparent" back to -1.
		if (Color == -1) {
			return "transparent";
		}
		// The stored colour keeps red in the low byte and blue in the third byte, so red and blue
		// are swapped and any alpha byte is dropped. For example 0x0000FF becomes 0xFF0000 and the
		// result is "#ff0000".
		int cBGR = ((Color & 0x000000ff) << 16) | (Color & 0x0000FF00) | ((Color & 0x00ff0000) >> 16);

		String sHex = System.Convert.ToString(cBGR, 16);
		String sPad = "";
		// Convert.ToString drops leading zeros, so the hex is padded on the left to six digits.
		// For example 0x00FF00 gives "ff00", which becomes "#00ff00".
		while (sPad.Length < (6 - sHex.Length)){ sPad += "0"; }
		return "#" + sPad + sHex;
	}

	// Converts a font definition in family,style,size format
	// into a font definition in family,size,attributes
	public static string GetWebFont(string FontDef)
	{
		String cFont = "";
		int p1, p2;
		p1 = FontDef.IndexOf(',');
		p2 = FontDef.IndexOf(',', p1 + 1);

		// Both commas must exist and the family cannot be empty, otherwise the result is "". The
		// output starts with ';' so it can be appended to an existing style.
		if (p1 > 0 && p2 > 0) {
			System.String fFamily, fStyle, fSize;
			fFamily = FontDef.Substring(0, p1);
			fStyle = FontDef.Substring(p1 + 1, p2 - p1);
			fSize = FontDef.Substring(p2 + 1);

			cFont = ";font-family:" + fFamily + ";font-size:" + fSize + "pt";
			// The style letters are matched anywhere in the middle part. Because of the Substring
			// length, that part also includes the second comma.
			if (fStyle.IndexOf('B') > -1) {
				cFont += ";font-weight:bold";
			}

			if (fStyle.IndexOf('I') > -1) {
				cFont += ";font-style:italic";
			}

			if (fStyle.IndexOf('S') > -1) {
				cFont += ";text-decoration:line-through";
			}

			if (fStyle.IndexOf('U') > -1) {
				cFont += ";text-decoration:underline";
			}
		}

		return cFont;
	}

	// Converts a color gradient definition (integers) in MS Filter (HTML4)
	public static string GetWebGradient(int StartCol, int EndCol, int Direction)
	{
		if (StartCol != -1 && EndCol != -1) {
			// Both colours must be set, -1 meaning none. A horizontal direction maps to
			// GradientType 1 and anything else maps to 0.
			return ("filter: progid:DXImageTransform.Microsoft.Gradient(" + "GradientType=" + (Direction == VISGRADDIR_HORIZ ? 1 : 0) + ", StartColorStr=" + GetWebColor(StartCol) + ", EndColorStr=" + GetWebColor(EndCol) + ")");
		}

		return "";
	}

	// Converts a value from 0 to 100 in IE filter tag (HTML4)
	public static string GetWebOpacity(int op)
	{
		// 100 or more means fully opaque, so no filter is written.
		if (op < 100) {
			return "filter: Alpha(opacity=" + op + ")";
		}

		return "";
	}

	// Returns the data type class
	public static int ClassDT(int DataType)
	{
		switch (DataType) {
		case DT_NUM_INTEGER:
		case DT_NUM_FLOAT:
		case DT_NUM_FIXED:
		case DT_NUM_CURRENCY:
			return DTC_NUMBER;

		case DT_DATE:
		case DT_TIME:
		case DT_DATETIME:
			return DTC_DATE;

		case DT_CHAR:
		case DT_DOC_TEXT:
		case DT_CHAR_FIXED:
			return DTC_CHAR;

		case DT_DOC_OLE:
			return DTC_DOC;

		case DT_BOOLEAN:
			return DTC_BOOL;

		default:
			return DTC_NONE;
		}
	}

	// Converts an IDVariant value to String suitable to use to compose
	// a SQL statement
	// Used to convert value of parameters "?"
	// Character Strings are double quotes " replaced with two double quotes ""
	// Date/Time depends on database configuration (None, Access, Oracle, ODBC, MSSQL)
	public static string ToSql(IDVariant Value, int DBType, IDConnection DBO)
	{
		return ToSql(Value, DBType, DBO, 0);
	}

	public static string ToSql(IDVariant Value, int DBType, IDConnection DBO, int IsUnicode)
	{
		// The mode number passed to IDL.CSql depends on the value type and, for dates, on the
		// database class. Strings always use mode 0 and non-dates use mode 1.
		switch (Value.Type)
		{
		case IDVariant.STRING:
			return IDL.CSql(Value, 0, DBO, IsUnicode);

		case IDVariant.DATETIME:
			switch (ClassDB(DBType))
			{
			case DBC_ACCESS:
				return IDL.CSql(Value, 2, DBO, IsUnicode);

			case DBC_ORACLE:
			case DBC_POSTGRES:
				return IDL.CSql(Value, 4, DBO, IsUnicode);

			case DBC_SQLITE:
				return IDL.CSql(Value, 6, DBO, IsUnicode);

			case DBC_DB2:
				// DB2/400 uses mode 7 only when the connection asks for AS400 dates. Other DB2
				// cases use mode 3.
				return IDL.CSql(Value, (DBType == DBT_DB2400 && DBO.UseAS400Date) ? 7 : 3, DBO, IsUnicode);
			}
			// SQL Server, MySQL, ODBC and unknown classes all use mode 3.
			return IDL.CSql(Value, 3, DBO, IsUnicode);

		default:
			return IDL.CSql(Value, 1, DBO, IsUnicode);
		}
	}

	// Converts a border definition in Html 4.01 (Style) that can be used in
	// Html 4.01 and XHTML
	public static string WebBorderStyle(int Border, bool flGroup)
	{
		String cBorder = "border-style:";
		// Custom and unknown border types give "border-style:" with no value.
		switch (Border) {
		case VISBRD_NONE:
			cBorder += "none;";
			break;

		case VISBRD_HORIZ:
		case VISBRD_VERT:
		case VISBRD_FRAME:
			cBorder += "solid;";
			switch (Border) {
			case VISBRD_FRAME:
				cBorder += "border-width:1px;";
				break;

			case VISBRD_VERT:
				// Group vertical borders draw only the left side, while field vertical borders
				// draw both sides. Horizontal borders go on top for groups and on the bottom for
				// fields.
				if (flGroup) {
					cBorder += "border-width:0px 0px 0px 1px;";
				} else {
					cBorder += "border-width:0px 1px 0px 1px;";
				}
				break;

			case VISBRD_HORIZ:
				if (flGroup) {
					cBorder += "border-width:1px 0px 0px 0px;";
				} else {
					cBorder += "border-width:0px 0px 1px 0px;";
				}
				break;
			}
			break;

		case VISBRD_RAISED:
			cBorder += "outset;";
			cBorder += "border-width:2px;";
			cBorder += "border-color:white;";
			break;

		case VISBRD_SUNKEN:
			cBorder += "inset;";
			cBorder += "border-width:2px;";
			cBorder += "border-color:white;";
			break;

		case VISBRD_ETCHED:
			cBorder += "groove;";
			cBorder += "border-width:2px;";
			cBorder += "border-color:white;";
			break;

		case VISBRD_BUMP:
			cBorder += "ridge;";
			cBorder += "border-width:2px;";
			cBorder += "border-color:white;";
			break;
		}

		return cBorder;
	}

	// Converts a justify definition in Html 4.01 (Style) that can be used in
	// Html 4.01 and XHTML
	public static string WebTextAlign(int aln, int DefAln)
	{
		// Automatic alignment uses the caller's default. A value that is still unknown gives
		// "text-align:" with no value.
		if (aln == VISALN_AUTO) {
			aln = DefAln;
		}
		String cAlign = "text-align:";
		switch (aln) {
		case VISALN_SX:
			cAlign += "left;";
			break;

		case VISALN_CX:
			cAlign += "center;";
			break;

		case VISALN_DX:
			cAlign += "right;";
			break;

		case VISALN_JX:
			cAlign += "justify;";
			break;
		}

		return cAlign;
	}

	// Crystal Report Helper functions

	// Adds a new Crystal Report Formula to the formulas for a CSharp
	// generated report
	public static string AddCRFormula(string StrFormulas, string Name, string Formula)
	{
		// Formulas are joined with "||". Each entry adds its own separator at the end.
		return (StrFormulas + Name + "= " + Formula + "||");
	}

	// Internal functions that converts a SQLWhere clause into
	// a clause usable with the RTE version of of a Crystal Report
	public static IDVariant SQLWhereClause(IDVariant WhereClause)
	{
		String scClause = WhereClause.stringValue();

		// A clause shorter than 3 characters is replaced by "1=1", which is always true. Otherwise
		// the first 6 characters are dropped as the "WHERE " prefix.
		if (scClause.Length < 3) {
			return new IDVariant("1=1");
		} else {
			// strip the "WHERE " prefix
			return new IDVariant(scClause.Substring(6));
		}
	}

	/* Glb utilities */

	/// <summary>
	/// Checks if any of the client windows is updated</summary>
	public static bool IsFormUpdated(AFrame[] Frames)
	{
		// Index 0 of Frames is never checked; only slots 1 and up are scanned. Empty slots and
		// content that is not an IDPanel are skipped.
		for (int i = 1; i < Frames.Length; i++) {
			if (Frames[i].Content != null && (object)Frames[i].Content is IDPanel && ((IDPanel)(object)Frames[i].Content).IsContentModified()) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Checks if any of the client windows has a field in error</summary>
	public static bool IsFormInError(AFrame[] Frames)
	{
		for (int i = 1; i < Frames.Length; i++) {
			if (Frames[i].Content != null && (object)Frames[i].Content is IDPanel && ((IDPanel)(object)Frames[i].Content).IsContentInError()) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Updates all the updated windows</summary>
	public static void UpdateForm(AFrame[] Frames)
	{
		for (int i = 1; i < Frames.Length; i++) {
			if (Frames[i].Content != null && (object)Frames[i].Content is IDPanel && ((IDPanel)(object)Frames[i].Content).IsContentModified()) {
				((IDPanel)(object)Frames[i].Content).PanelCommand(PCM_UPDATE);
			}
		}
	}

	/// <summary>
	/// Releases all pessiistic locks</summary>
	public static void ReleaseForm(AFrame[] Frames)
	{
		for (int i = 1; i < Frames.Length; i++) {
			if (Frames[i].Content != null && (object)Frames[i].Content is IDPanel) {
				((IDPanel)(object)Frames[i].Content).ReleaseLock();
			}
		}
	}

	/// <summary>
	/// Checks form roles.
	/// Check if the object identified by ID has read/write role</summary>
	/// <param>ID Alias of the object</param>
	/// <param>RoleBuf Hash Table containing role</param>
	/// <return>Current status for function</return>
	public static bool CheckFrmRole(string ID, Hashtable RoleBuf)
	{
		object x;
		x = RoleBuf[ID];
		if (x == null) {
			return false;
		} else {
			// A role value of zero or more means access is granted. A missing ID means no access.
			return ((((int)(x)) >= 0));
		}
	}

	/// <summary>
	/// Save the BLOB data in the download path</summary>
	/// <param>Blob BLOB data to save</param>
	/// <return>Full (URL) path to the resource</return>
	public static IDVariant SaveBlob(object w, IDVariant Blob)
	{
		return SaveBlob(w, Blob, new IDVariant());
	}

	public static IDVariant SaveBlob(object w, IDVariant Blob, IDVariant StrPath)
	{
		return SaveBlob(w, Blob, StrPath, null);
	}

	public static IDVariant SaveBlob(object w, IDVariant Blob, IDVariant StrPath, IDVariant FileName)
	{
		return SaveBlob(w, Blob, StrPath, FileName, false);
	}

	public static IDVariant SaveBlob(object w, IDVariant Blob, IDVariant StrPath, IDVariant FileName, bool ToBase64)
	{
		if (Blob.Type != IDVariant.BLOB) {
			if (Blob.Type == IDVariant.NULL) {
				((IWebEntryPoint)w).getDTTObj().AddMsg(DTTEngine.DTTMSG_ERROR, "", 200, "Glb.SaveBlob", ": Blob is NULL");
			} else {
				((IWebEntryPoint)w).getDTTObj().AddMsg(DTTEngine.DTTMSG_ERROR, "", 200, "Glb.SaveBlob", ": Invalid data type (not a BLOB)");
			}
			return new IDVariant("");
		}
		// An empty byte array is reported as empty_blob() and gives "", just like a null or
		// non-blob value.
		if (((byte[])Blob.Value).Length == 0) {
			((IWebEntryPoint)w).getDTTObj().AddMsg(DTTEngine.DTTMSG_ERROR, "", 200, "Glb.SaveBlob", ": Blob is empty_blob()");
			return new IDVariant("");
		}

		MemoryStream InputStream;
		InputStream = new MemoryStream(((byte[])Blob.Value));
		return new IDVariant(SaveBlob(w, InputStream, StrPath.stringValue(), FileName == null ? null : FileName.stringValue(), ToBase64));
	}

	internal static String SaveBlob(object w, Stream s, String StrPath, String FileName)
	{
		return SaveBlob(w, s, StrPath, FileName, false);
	}

	internal static String SaveBlob(object w, Stream s, String StrPath, String FileName, bool ToBase64)
	{
		// uses first 16 bytes for BLOB header

		byte[] BLOBBuf = new byte[16];
		bool NativeBlob = false;
		String currdir = Directory.GetCurrentDirectory();

		// Only one entry point type is expected. If w matched more than one, the last matching
		// check would decide NativeBlob and the folder.
		if (w is WebEntryPoint) {
			NativeBlob = ((WebEntryPoint)w).ParamsObj().NativeBlob;
			currdir = ((WebEntryPoint)w).TempPath();
		}

		if (w is com.obrivia.ws.WebEntryPoint) {
			NativeBlob = ((com.obrivia.ws.WebEntryPoint)w).UseNativeBlob;
			currdir = ((com.obrivia.ws.WebEntryPoint)w).TempPath();
		}


		try 
		{
			// A non-native blob must start with a 16-byte header. Anything shorter is rejected
			// before the header is read.
			if (!NativeBlob && s.Length - s.Position < 16) {
				((IWebEntryPoint)w).getDTTObj().AddMsg(DTTEngine.DTTMSG_ERROR, "", 200, "Glb.SaveBlob", ": Blob is not Native and length is " + (s.Length - s.Position) + " bytes (expected 16)");
				return "";
			}
			if (!NativeBlob) {
				s.Read(BLOBBuf, 0, BLOBBuf.Length);
			}

			// The first four header bytes must hold the ASCII "BLOB" marker, as the error message
			// below says. Native blobs have no header and skip this check.
			if (NativeBlob || (BLOBBuf[0] == (byte)0x42 && BLOBBuf[1] == (byte)0x4c && BLOBBuf[2] == (byte)0x4f && BLOBBuf[3] == (byte)0x42)) {
				// BLOB
				String ext;
				if (NativeBlob) {
					ext = "bin";
				} else {
					StringBuilder stringBuilder = new StringBuilder();
					// Header bytes 4 to 15 hold the file extension, up to 12 characters, ended
					// early by a zero byte. This matches the layout LoadBlob writes.
					for (int i = 4; i < 16; i++) {
						if (BLOBBuf[i] == (byte)0) {
							break;
						}
						stringBuilder.Append((char)BLOBBuf[i]);
					}
					ext = stringBuilder.ToString();
				}

				// The stream has already moved past the header, so the data URI holds only the
				// payload. A MIME type is looked up only for the WebEntryPoint type; every other
				// caller gets application/octet-stream.
				if (ToBase64) {
					StringBuilder ret = new StringBuilder();
					ret.Append("data:");
					String mime = null;
					if (w is WebEntryPoint) {
						mime = ((WebEntryPoint)w).GetMimeType(ext);
					}
					if (mime == null) {
						mime = "application/octet-stream";
					}
					ret.Append(mime);
					ret.Append(";base64,");
					MemoryStream b64Buffer = new MemoryStream();
					Stream b64Inp = new BufferedStream(s);
					byte[] b = new byte[4096];
					int b64n;

					// Reads the input byte stream

					while ((b64n = b64Inp.Read(b, 0, b.Length)) > 0) {
						b64Buffer.Write(b, 0, b64n);
					}
					b64Buffer.Close();
					ret.Append(System.Convert.ToBase64String(b64Buffer.ToArray(), Base64FormattingOptions.None));
					return ret.ToString();
				}

				// try to save to file

				if (StrPath == null || StrPath.Length == 0) {
					// With no target folder, the entry point's temp path is used. Without an entry
					// point, the current directory is used.
					StrPath = currdir;
				}

				// Drop one trailing separator, because one is added again when the full path is
				// built.
				if (StrPath.Length > 0 && StrPath[StrPath.Length - 1] == Path.DirectorySeparatorChar) {
					StrPath = StrPath.Substring(0, StrPath.Length - 1);
				}

				if (FileName == null || FileName.Length == 0) {
					// Pick random names until no file with that name and extension exists in the
					// folder. The shared Random instance is used.
					do {
						FileName = ("BLOB" + (int)(Glb.Random.NextDouble() * Int32.MaxValue));
					} while (File.Exists(StrPath + Path.DirectorySeparatorChar + FileName + "." + ext));
				}

				// The extension is added only when the name has no dot. A caller name such as
				// "a.b" keeps its own suffix.
				if (FileName.IndexOf('.') == -1) {
					FileName = FileName + "." + ext;
				}

				String FullPath = StrPath + Path.DirectorySeparatorChar + FileName;

				// FileMode.Create overwrites a file that already has this name.
				Stream otpStream = new FileStream(FullPath, FileMode.Create);
				Stream inp = new BufferedStream(s);
				byte[] buffer = new byte[4096];
				int nx;

				while ((nx = inp.Read(buffer, 0, buffer.Length)) > 0) {
					otpStream.Write(buffer, 0, nx);
				}
				otpStream.Close();

				return FullPath;
			} else {
				((IWebEntryPoint)w).getDTTObj().AddMsg(DTTEngine.DTTMSG_ERROR, "", 200, "Glb.SaveBlob", ": NativeBlob is false but data does not start with \"BLOB\"");
				return "";
			}
		} catch (Exception e) {
			((IWebEntryPoint)w).getDTTObj().AddException("", "Glb.SaveBlob", "Can't save BLOB", e);
			return "";
		}
	}

	/// <summary>
	/// Loads a file and converts it to BLOB format</summary>
	/// <param>FileName Path of file to load</param>
	/// <return>BLOB data</return>
	public static IDVariant LoadBlob(object w, IDVariant FileName)
	{
		return new IDVariant(LoadBlob(w, FileName.stringValue()));
	}

	public static byte[] LoadBlob(object w, String FileName)
	{
		try {
			// http and https sources are fetched as a raw blob and returned without adding a
			// header.
			if (FileName.StartsWith("http:") || FileName.StartsWith("https:")) {
				// It is not a local file
				// try HttpRequest
				IDMap dict = new IDMap();
				dict.set_Value(new IDVariant("ID_TYPE"), new IDVariant("GET"));
				dict.set_Value(new IDVariant("ID_RESPONSETYPE"), new IDVariant("BLOB"));
				IDVariant R = IDL.HttpRequest(w, new IDVariant(FileName), dict);
				return (byte[])R.Value;
			}
			bool NativeBlob = false;
			if (w is WebEntryPoint) {
				NativeBlob = ((WebEntryPoint)w).ParamsObj().NativeBlob;
			}
			if (w is com.obrivia.ws.WebEntryPoint) {
				NativeBlob = ((com.obrivia.ws.WebEntryPoint)w).UseNativeBlob;
			}
			byte[] header = new byte[16];

			Stream inp;
			if (FileName.StartsWith("data:"))
			{
				// Skip past ";base64," (seven characters plus the semicolon). For
				// "data:image/png;base64,AAAA" the semicolon is at index 14, so decoding starts at
				// index 22.
				String datastr = FileName.Substring(FileName.IndexOf(";") + "base64,".Length + 1);
				inp = new MemoryStream(System.Convert.FromBase64CharArray(datastr.ToCharArray(), 0, datastr.Length));
			}
			else
			{
				inp = new FileStream(FileName, FileMode.Open, FileAccess.Read);
			}
			// Capacity is the remaining input plus 16 bytes, which leaves room for the header.
			MemoryStream buffer = new MemoryStream((int)(inp.Length - inp.Position) + 16);
			Stream blobInp = new BufferedStream(inp);

			// Writes the header

			if (!NativeBlob) {
				//write ID
				header[0] = (byte)0x42;
				header[1] = (byte)0x4c;
				header[2] = (byte)0x4F;
				header[3] = (byte)0x42;

				for (int i = 4; i < 16; i++) {
					header[i] = (byte)0;
				}

				// writes extension
				String ext = "";
				if (FileName.StartsWith("data:"))
				{
					// The MIME type is the text between "data:" and the first semicolon. It is
					// mapped to an extension only for the WebEntryPoint type; otherwise the
					// extension stays empty.
					String mimeType = FileName.Substring("data:".Length, FileName.IndexOf(";") - "data:".Length);
					if ((w != null) && (w is WebEntryPoint))
					{
						ext = ((WebEntryPoint)w).GetExtensionFromMime(mimeType);
					}
				}
				else
				{
					// Only the last path segment is used, split at either slash, so a dot in a
					// folder name is not taken as the extension.
					FileName = FileName.Substring(Math.Max(FileName.LastIndexOf("/"), FileName.LastIndexOf("\\")) + 1);
					int p;
					p = FileName.LastIndexOf('.');
					if (p > -1) {
						ext = FileName.Substring(p + 1);
					}
				}
				// Cut the extension to 12 characters so it fits header bytes 4 to 15. The byte
				// cast keeps only the low byte of each character.
				if (ext.Length > 12) {
					ext = ext.Substring(0, 12);
				}
				for (int i = 0; i < ext.Length; i++) {
					header[i + 4] = (byte)ext[i];
				}
				buffer.Write(header, 0, header.Length);
			}

			// Reads the input byte stream

			byte[] b = new byte[4096];
			int n;

			while ((n = blobInp.Read(b, 0, b.Length)) > 0) {
				buffer.Write(b, 0, n);
			}
			inp.Close();
			blobInp.Close();
			return buffer.ToArray();
		} catch (Exception e) {
			((IWebEntryPoint)w).getDTTObj().AddException("", "Glb.LoadBlob", "Can't load BLOB", e);
			// The error is logged and then thrown again, so callers still see the failure.
			throw e;
		}
	}

	/// <summary>
	/// Loads a BLOB from a file and updates BLOB in result set</summary>
	public static void LoadBlob(WebEntryPoint w, IDCachedRowSet RS, int RSIndex, String FileName, IDConnection con)
	{
		// Loads Blob

		FileStream inp = new FileStream(FileName, FileMode.Open, FileAccess.Read);
		MemoryStream buffer = new MemoryStream((int)(inp.Length - inp.Position) + 16);
		BufferedStream blobInp = new BufferedStream(inp);
		byte[] header = new byte[16];

		// Writes the header

		if (!w.ParamsObj().NativeBlob) {
			//write ID
			header[0] = (byte)0x42;
			header[1] = (byte)0x4c;
			header[2] = (byte)0x4F;
			header[3] = (byte)0x42;

			for (int i = 4; i < 16; i++) {
				header[i] = (byte)0;
			}

			// writes extension
			String ext = "";
			// Same header layout as the other LoadBlob: the "BLOB" marker, then up to 12 extension
			// bytes, with the rest zero.
			FileName = FileName.Substring(Math.Max(FileName.LastIndexOf("/"), FileName.LastIndexOf("\\")) + 1);
			int p;
			p = FileName.LastIndexOf('.');
			if (p > -1) {
				ext = FileName.Substring(p + 1);
			}
			if (ext.Length > 12) {
				ext = ext.Substring(0, 12);
			}
			for (int i = 0; i < ext.Length; i++) {
				header[i + 4] = (byte)ext[i];
			}

			buffer.Write(header, 0, header.Length);
		}

		// Reads the input byte stream

		byte[] b = new byte[4096];
		int n;

		while ((n = blobInp.Read(b, 0, b.Length)) > 0) {
			buffer.Write(b, 0, n);
		}

		inp.Close();
		blobInp.Close();

		// The column is overwritten with header plus data, and the row is updated and accepted
		// through con in one step.
		RS.updateBinaryStream(RSIndex, buffer);
		RS.updateRow();
		RS.acceptChanges(con);
	}

	/// <summary>
	/// File IO auxiliary functions</summary>
	public static bool CopyFile(String destName, String srcName)
	{
		BufferedStream inp = null;
		BufferedStream otp = null;

		try {
			// creates the streams

			byte[] b = new byte[512];
			inp = new BufferedStream(new FileStream(srcName, FileMode.Open, FileAccess.Read));
			otp = new BufferedStream(new FileStream(destName, FileMode.Create));

			// reads the input stream and writes to output

			int n;
			while ((n = inp.Read(b, 0, b.Length)) > 0) {
				otp.Write(b, 0, n);
			}
		} catch (Exception) {
			// Any error during the copy gives false, but the finally block still closes the
			// streams and tries to copy the timestamps.
			return false;
		} finally {
			// closes files but keeps copy date

			try {
				if (inp != null) {
					inp.Close();
				}
				if (otp != null) {
					otp.Close();
				}

				FileInfo srcFI = new FileInfo(srcName);
				FileInfo destFI = new FileInfo(destName);
				// The copy keeps the source's creation, write and access times. A failure here is
				// ignored and the method still returns true.
				destFI.CreationTime = srcFI.CreationTime;
				destFI.LastWriteTime = srcFI.LastWriteTime;
				destFI.LastAccessTime = srcFI.LastAccessTime;
			} catch (IOException) {
			}
		}
		return true;
	}

	/// <summary>
	/// Converts a UTF-8 represented XML string to an HTML string.
	/// Embedded non ascii characters become &#xxx;. CR LF become BR elements.
	/// Markup-sensitive characters become entities.
	/// </summary>
	public static string HTMLEncode(IDVariant value)
	{
		// call intended to encode a string value as HTML
		return HTMLEncode(value, false, false);
	}

	public static string HTMLEncode(IDVariant value, bool flCRLF, bool flKeepHTMLTags)
	{
		String s;

		// convert value to String
		s = value.stringValue();

		// call intended to encode a string value as HTML
		return HTMLEncode(s, flCRLF, flKeepHTMLTags);
	}

	public static string HTMLEncode(String value)
	{
		// call intended to encode a string value as HTML
		return HTMLEncode(value, false, false);
	}

	public static string HTMLEncode(String value, bool flCRLF)
	{
		// call intended to encode a string value as HTML
		return HTMLEncode(value, flCRLF, false);
	}

	public static string HTMLEncode(string value, bool flCRLF, bool flKeepHTMLTags)
	{
		return HTMLEncode(value, flCRLF, flKeepHTMLTags, false);
	}

	public static string HTMLEncode(String value, bool flCRLF, bool flKeepHTMLTags, bool flRemoveIllegalXMLChars)
	{
		if (value == null) {
			return ("");
		}

		StringBuilder s = new StringBuilder();

		for (int i = 0; i < value.Length; i++) {
			char c;

			// get character
			c = value[i];

			// When flRemoveIllegalXMLChars is set, only tab, LF, CR and the ranges 32..0xD7FF and
			// 0xE000..0xFFFD are kept. All other characters, including lone surrogate halves, are
			// dropped.
			if (!flRemoveIllegalXMLChars || c == 9 || c == 10 || c == 13 || c >= 32 && c <= 55295 || c >= 57344 && c <= 65533) {
				if (flKeepHTMLTags) {
					// only encode non ASCII characters
					if (c > 126) {
						// In keep-tags mode only characters above 126 are encoded, as decimal
						// entities. For example 'é' (233) becomes "&#233;". Markup characters pass
						// through unchanged.
						s.Append("&#" + (int)c + ";");
					} else {
						s.Append(c);
					}
				} else {
					switch (c) {
					case (char)10:
						if (flCRLF) {
							s.Append("<br>");
						} else {
							s.Append(c);
						}
						break;
					case (char)13:
						if (flCRLF) {
							// When line breaks become <br>, CR is dropped, so CR LF produces a
							// single <br>.
							break;
						} else {
							s.Append(c);
						}
						break;

					case (char)34:
						s.Append("&quot;");
						break;
					case (char)38:
						s.Append("&amp;");
						break;
					case (char)60:
						s.Append("&lt;");
						break;
					case (char)62:
						s.Append("&gt;");
						break;

					default:
						// Every character above 126 is written as a decimal entity, whatever the
						// page encoding.
						if (c > 126) {
							s.Append("&#" + (int)c + ";");
						} else {
							s.Append(c);
						}
						break;
					}
				}
			}
		}

		return s.ToString();
	}
	
	// This function use SECURITY by OBSCURITY.
	// Rd will convert back the codes.
	// No risk to open the server to direct JavaScript injection attack because that 
	// is rejected in the first call with the function Glb.HTMLEncode
	public static string HTMLEncodeRD2(string value)
	{
		if (value == null)
			return "";

		StringBuilder s = new StringBuilder();

		for (int i = 0; i < value.Length; i++)
		{
			char c;

			// get character
			c = value[i];

			// Only characters above 255 are escaped, as %u plus four hex digits. For example
			// U+20AC becomes "%u20ac". Latin-1 characters pass through unchanged.
			if (c > 255)
			{
				s.Append("%u" + ((int)c).ToString("x4"));
			}
			else
			{
				s.Append(c);
			}
		}

		return s.ToString();
	}
	
	

	/// <summary>
	/// Converts an HTML or XML Strings that encoded by HTMLEncode to its original value
	/// The special strings "&lt;" "&gt;" "&quot;" "&amp;" "&apos;" are
	/// converted to the corresponding char '<', '>', '"', '&', '\'', respectively.
	/// For special securiy reason we need to convert ALL tokens when the robot records (where used?)
	/// </summary>
	public static string HTMLDecode(string value)
	{
		return Glb.HTMLDecode(value, false);
	}

	public static string HTMLDecode(string value, bool flAllToken)
	{
		// check if value is null
		if (value == null) {
			return "";
		}

		StringBuilder s = new StringBuilder();

	   for (int i=0; i<value.Length; i++)
			{
			char c;

		   // get character
		   c = value[i];

			// check if it is an accent encoded character
			if (c == '&' && i<value.Length-1 && value[i+1] == '#')
				{
				// Collect the digits of a numeric entity up to its semicolon. "&#65;" gives 'A'
				// and "&#x41;" also gives 'A'.
				StringBuilder t = new StringBuilder();
				bool flValid = false;

				// advance pointer
				i += 2;

				// get token up to semi-colon in StringBuilder
				for (; i<value.Length; i++)
					{
					// check if it is not a semi-colon
					if (value[i] != ';') {
						// add to token
						t.Append(value[i]);
					} else {
						flValid = (t.Length > 0);
						break;
					}
				}

				// check if we found a token, write out corresponding character
				if (flValid)
				{
					try 
					{
						// check if we are dealing with a hexadecimal value
						if (t.ToString().ToLower().StartsWith("x"))
							s.Append((char) System.Int32.Parse(t.ToString().Substring(1), System.Globalization.NumberStyles.HexNumber));
						else
							s.Append((char) System.Int32.Parse(t.ToString()));
					} catch (Exception) {
						// A number that cannot be parsed is treated like a missing semicolon, so
						// the text is copied literally.
						flValid = false;
					}
				}

				// check if something was wrong with encoded character and that we need to start backing up
				if (flValid == false)
				{
					// add starting & to s
					s.Append(c);

					// back up to first character after & again
					i -= (t.Length + 2);
				}
			} else if (flAllToken && (c == '&') && (value.Length > (i + 3)) && (value.Substring(i, 4) == "&lt;")) {
				s.Append('<');
				i += 3;
			} else if (flAllToken && (c == '&') && (value.Length > (i + 3)) && (value.Substring(i, 4) == "&gt;")) {
				s.Append('>');
				i += 3;
			} else if (flAllToken && (c == '&') && (value.Length > (i + 5)) && (value.Substring(i, 6) == "&quot;")) {
				s.Append('"');
				i += 5;
			} else if (flAllToken && (c == '&') && (value.Length > (i + 4)) && (value.Substring(i, 5) == "&amp;")) {
				s.Append('&');
				i += 4;
			} else {
				s.Append(c);
			}
		}

		return (s.ToString());
	}

	/// <summary>
	/// Converts a normal string to a JavaScript encoded String
	/// Official Java Script Escaping Sequences in Strings are:
	/// \' \" \& \\ \n \r \t \b \f \v
	/// NOTA this function doesn't treat the \r \b \f \v as the interpreter would do.
	/// these characters are removed, not escaped.
	/// </summary>
	/// <param name="value"> String value to encode.
	/// </param>
	/// <returns> the javaScript encoded String.
	/// </returns>
	public static string JSEncode(string value)
	{
		return JSEncode(value, "\'");
	}

	public static IDVariant JSEncode(IDVariant value)
	{
		return new IDVariant(JSEncode(value.stringValue()));
	}

	public static IDVariant JSEncode(IDVariant value, string quotestr)
	{
		return new IDVariant(JSEncode(value.stringValue(), quotestr));
	}

	public static string JSEncode(string value, string quotestr)
	{
		// The capacity is a guess of 20% growth from escaping. It is only a starting size.
		StringBuilder s = new StringBuilder((int)(value.Length * 1.2));

		// The quote string wraps the result. Only backslash, LF and the single quote are escaped,
		// whatever quotestr is.
		s.Append(quotestr);
		for (int i = 0; i < value.Length; i++) {
			char c;

			// get character
			c = value[i];

			switch (c) {
			// CR is dropped, so CR LF becomes a single "\n".
			case '\r':
				// remove, but don't insert space!
				break;
			case '\\':
				s.Append('\\');
				s.Append('\\');
				break;
			case '\n':
				s.Append('\\');
				s.Append('n');
				break;
			case '\'':
				s.Append('\\');
				s.Append('\'');
				break;
			default:
				s.Append(c);
				break;
			}
		}

		s.Append(quotestr);
		return (s.ToString());
	}

	public static string JSEncode2(IDVariant value)
	{
		return JSEncode2(value.stringValue());
	}

	public static string JSEncode2(string value)
	{
		return JSEncode2(value, "\'");
	}

	public static string JSEncode2(IDVariant value, string quotestr)
	{
		return JSEncode2(value.stringValue(), quotestr);
	}

	/// <summary>
	/// Convert non ASCII characters to paired UTF-16 values for JavaScript
	/// </summary>
	public static string JSEncode2(string value, string quotestr)
	{
		if (value == null) {
			return ("");
		}

		value = JSEncode(value, quotestr);

		StringBuilder s = new StringBuilder();

		for (int i = 0; i < value.Length; i++) {
			char c;

			// get character
			c = value[i];

			if (c > 126) {
				s.Append("\\u" + ((int)c).ToString("x4"));
			} else {
				s.Append(c);
			}
		}

		return (s.ToString());
	}

	public static string URLDecode(string s)
	{
		return Glb.URLDecode(s, "utf-8");
	}

	public static string URLDecode(string s, string encoding)
	{
		return HttpUtility.UrlDecode(s, Encoding.GetEncoding(encoding));
	}

	public static string URLEncode(string s)
	{
		return Glb.URLEncode(s, "utf-8");
	}
	
	// using rules defined here: http://www.rackspace.com/knowledge_center/article/what-url-encoding-chart-of-common-codes
	public static string URLEncode(string s, string encoding)
	{
		return HttpUtility.UrlEncode(s, Encoding.GetEncoding(encoding));
	}

	/// <summary>
	/// Gets the Last Inserted Value for identity fields</summary>
	public static IDVariant GetLIV(IDConnection DB, int DBType, String AITable, String AIField)
	{
		String stmt = "";
		switch (DBType) {
		case DBT_ACCESS97:
		case DBT_ODBC:
			// Access 97 and ODBC have no identity query here, so the current maximum of the column
			// is used instead.
			stmt = ("select max(" + AIField + ") from " + AITable);
			break;
		case DBT_SQLSRV6:
		case DBT_SQLSRV7:
		case DBT_SQLSRV2K:
		case DBT_SQLSRV05:
		case DBT_ACCESS2K:
			stmt = "select @@identity as ident";
			break;
		case DBT_ORACLE7:
		case DBT_ORACLE8:
		case DBT_ORACLE9:
		case DBT_ORACLE10:
		case DBT_ORACLE11:
			// The sequence is named TABLE_FIELD, or just TABLE when AIField is empty, and currval
			// reads it.
			stmt = ("select " + AITable + (AIField.Length > 0 ? "_" + AIField : "") + ".currval from dual");
			break;
		case DBT_DB2400:
			// The table name is upper-cased and its quotes are doubled before it goes into the
			// string literal.
			stmt = ("select ZZ_VAL from ZZ_SEQUENCE where ZZ_SEQ='" + AITable.ToUpper().Replace("'", "''") + "'");
			break;
		case DBT_DB2UDB:
			stmt = ("select IDENTITY_VAL_LOCAL() from " + AITable.ToUpper() + " fetch first 1 row only");
			break;
		case DBT_POSTG8:
			// The sequence name is TABLE_FIELD_seq. With an empty AIField it is just the table
			// name.
			stmt = "select currval('" + (AITable + (AIField.Length > 0 ? "_" + AIField + "_seq" : "")).Replace("'", "''") + "');";
			break;
		case DBT_MYSQL5:
			stmt = "select LAST_INSERT_ID()";
			break;
		case DBT_SQLITE:
			stmt = "select last_insert_rowid()";
			break;
		}
		// A DBType that is not listed leaves the statement empty and gives a null variant. Query
		// errors are written to stderr and also give a null variant.
		if (stmt.Length > 0) {
			try 
			{
				IDVariant Val;
				Val = new IDVariant();
				IDCachedRowSet RS;
				RS = DB.OpenRSR(stmt);
				if (!RS.EOF()) {
					Val = RS.Get(1);
				}
				RS.Close();
				return Val;
			} catch (Exception e) {
				Console.Error.WriteLine("[Glb::GetLIV] Can't get Last Inserted Value: " + e.Message + "\n" + e.StackTrace);
				Console.Error.Flush();
			}
		}
		return new IDVariant();
	}

	/// <summary>
	/// Converts a DBType to a DBClass</summary>
	public static int ClassDB(int DBType)
	{
		switch (DBType) {
		case DBT_ACCESS97:
		case DBT_ACCESS2K:
			return DBC_ACCESS;

		case DBT_SQLSRV6:
		case DBT_SQLSRV7:
		case DBT_SQLSRV2K:
		case DBT_SQLSRV05:
			return DBC_SQLSRV;

		case DBT_ORACLE7:
		case DBT_ORACLE8:
		case DBT_ORACLE9:
		case DBT_ORACLE10:
		case DBT_ORACLE11:
			return DBC_ORACLE;

		case DBT_DB2400:
		case DBT_DB2UDB:
			return DBC_DB2;

		case DBT_POSTG8:
			return DBC_POSTGRES;

		case DBT_MYSQL5:
			return DBC_MYSQL;

		case DBT_SQLITE:
			return DBC_SQLITE;

		case DBT_ODBC:
			return DBC_ODBC;
		}
		// 0 means unknown. Callers switching on the class then fall to their default branch.
		return 0;
	}

	/// <summary>
	/// Return the parameters type prefix ("@" for Access, SQLServer and DB2/UDB, "?" for MySQL, ":" for others)</summary>
	public static string ParamsPrefixDB(int DBType)
	{
		switch (Glb.ClassDB(DBType)) {
		case Glb.DBC_ACCESS:
		case Glb.DBC_SQLSRV:
			return "@";
		case Glb.DBC_DB2:
			// Inside the DB2 class only DB2/UDB uses "@". DB2/400 uses ":".
			if (DBType == DBT_DB2UDB) {
				return "@";
			}
			else {
				return ":";
			}
		case Glb.DBC_ODBC:
		case Glb.DBC_ORACLE:
		case Glb.DBC_POSTGRES:
			return ":";
		case Glb.DBC_MYSQL:
			return "?";
		}
		return ":";
	}

	/// <summary>
	/// Output transformation</summary>
	public static IDVariant GetTD(IDVariant SrcValue, int Transf, String TrFormat, int TrOffset, int TrMaxLen)
	{
		IDVariant Value = null;

		//O attribute is null the output is empty
		if (SrcValue.Type == IDVariant.NULL) {
			// A null input always gives a null output, whatever the transformation.
			return new IDVariant();
		}

		switch (Transf) {
		case Glb.TRANSF_NULL:
		case Glb.TRANSF_NONE:
			Value = new IDVariant(SrcValue);
			break;

		case Glb.TRANSF_TRIM:
			Value = IDL.Trim(SrcValue, true, true);
			break;

		case Glb.TRANSF_SUBSTR:
			Value = IDL.SubStr(SrcValue, new IDVariant((long)TrOffset), new IDVariant((long)TrMaxLen));
			break;

		case Glb.TRANSF_ITOD:
			int itd;
			itd = SrcValue.intValue();
			// Zero is treated as no date and gives null.
			if (itd == 0) {
				return new IDVariant();
			}
			if (String.Compare(TrFormat, "YYYYMMDD", true) == 0) {
				// The integer is read as year*10000 + month*100 + day. For example 1234 gives year
				// 0, month 12, day 34, and IDL.ToDate then has to deal with that.
				Value = IDL.ToDate(new IDVariant((long)(itd / 10000)), new IDVariant((long)((itd % 10000) / 100)), new IDVariant((long)(itd % 100)));
			} else if (String.Compare(TrFormat, "YYMMDD", true) == 0) {
				// A two-digit year is always placed in the 1900s: a year part of 5 becomes 1905.
				Value = IDL.ToDate(new IDVariant((long)(itd / 10000 + 1900)), new IDVariant((long)((itd % 10000) / 100)), new IDVariant((long)(itd % 100)));
			} else {
				Value = new IDVariant(SrcValue);
				Value.changeType(IDVariant.DATETIME);
			}
			break;

		case Glb.TRANSF_CTOD: //Convert date to .NET dateTime!!!!!
			String s;
			s = SrcValue.stringValue();
			String dateFormat;
			dateFormat = TrFormat;
			// The stored format is mapped to .NET letters: 'm' to 'M', 'Y' to 'y' and 'D' to 'd'.
			// ParseExact throws when the text does not match, and that is not caught here.
			dateFormat = dateFormat.Replace('m','M');
			dateFormat = dateFormat.Replace('Y', 'y');
			dateFormat = dateFormat.Replace('D', 'd');
			System.DateTime dt;
			dt = DateTime.ParseExact(s, dateFormat, null);
			Value = new IDVariant(dt);
			break;

		case Glb.TRANSF_C2TOI:
			String s2;
			int it;
			s2 = SrcValue.stringValue();
			if (s2.Length > TrOffset) {
				// TrOffset is 1-based. The character at TrOffset is the low byte and the next one
				// is the high byte. Characters 0x34 and 0x12 give 0x1234 = 4660. The string must
				// be longer than TrOffset, otherwise the result is null.
				it = (int)(s2[TrOffset - 1] + 256 * s2[TrOffset]);
				Value = new IDVariant((long)it);
			}
			break;
		}
		// Cases that produce nothing, and unknown transformations, return a null variant rather
		// than null.
		if (Value == null) {
			Value = new IDVariant();
		}
		return Value;
	}

	/// <summary>
	/// Function for updating AREAEDAT area with values in live records</summary>
	public static IDVariant GetTI(IDVariant SrcValue, IDVariant AttValue, int Transf, String TrFormat, int TrOffset, int TrMaxLen)
	{
		switch (Transf) {
		case Glb.TRANSF_NULL:
		case Glb.TRANSF_NONE:
		// These transformations store the attribute value as it is. Trim is not undone.
		case Glb.TRANSF_TRIM:
			return AttValue;

		case Glb.TRANSF_SUBSTR:
			String s = SrcValue.stringValue();
			String as_Renamed = AttValue.stringValue();
			// Pad the source up to the offset and the new value up to the width, then splice. For
			// example, "ABCDEFG" with offset 3, width 2 and value "xy" gives "ABxyEFG".
			while (s.Length < TrOffset - 1) {
				s = s + " ";
			}
			while (as_Renamed.Length < TrMaxLen) {
				as_Renamed = as_Renamed + " ";
			}
			String sg = s.Substring(0, TrOffset - 1);
			sg += as_Renamed.Substring(0, TrMaxLen);
			// The tail after the replaced slice is kept only when the source reaches past it.
			if (s.Length > TrOffset + TrMaxLen - 1) {
				sg += s.Substring(TrOffset + TrMaxLen - 1);
			}
			return new IDVariant(sg);

		case Glb.TRANSF_ITOD:
			if (AttValue.Type == IDVariant.NULL) {
				// This is the inverse of GetTD, where 0 stands for no date.
				return new IDVariant((long)0);
			}
			System.DateTime didt = AttValue.dateValue();
			if (String.Compare(TrFormat, "YYYYMMDD", true) == 0) {
				return new IDVariant((long)(didt.Year * 10000 + didt.Month * 100 + didt.Day));
			} else if (String.Compare(TrFormat, "YYMMDD", true) == 0) {
				// This is the inverse of the YYMMDD read: year minus 1900, so 1905 becomes 5.
				return new IDVariant((long)((didt.Year - 1900) * 10000 + didt.Month * 100 + didt.Day));
			} else {
				IDVariant v;
				v = new IDVariant(AttValue);
				v.changeType(IDVariant.INTEGER);
				return v;
			}

		case Glb.TRANSF_CTOD:
			return IDL.Format(AttValue, new IDVariant(TrFormat));

		case Glb.TRANSF_C2TOI:
			StringBuilder sbsg = new StringBuilder(SrcValue.stringValue());
			int it = AttValue.intValue();
			// Pad with spaces until index TrOffset exists. Then write the low byte at TrOffset-1
			// and the high byte at TrOffset, mirroring GetTD. For example 4660 writes 0x34 and
			// then 0x12.
			for (; sbsg.Length - 1 < TrOffset; sbsg.Append(' ')) {
			}
			sbsg[TrOffset - 1] = (char)(it % 256);
			sbsg[TrOffset] = (char)(it / 256);
			return new IDVariant(sbsg.ToString());
		}
		return new IDVariant(AttValue);
	}

	/// <summary>
	/// Function that deliberately causes error in case JSharp.dll is not available.
	/// </summary>
	private static void UseJSharp()
	{
		//Causes an error in case J# is not installed such that IsJSharpAvailable is set accordingly
		new java.util.zip.Deflater();
	}

	/// <summary>
	/// Indicates whether or not J# is installed (J# needed for certain modules, e.g. PDFPrint)
	/// </summary>
	public static bool IsJSharpAvailable()
	{
		// Only a missing file or DLL counts as "not available". Any other exception from the probe
		// goes to the caller.
		try {
			UseJSharp();
			return true;
		} catch (System.IO.FileNotFoundException) {
			return false;
		} catch (System.DllNotFoundException) {
			return false;
		}
	}

	// Search N consecutive null objects in an object array. Start from a position
	internal static int GetObjects(object[] a, int n, int start)
	{
		int c = 0;
		int p = 0;
		// Slot 0 is never searched, so a return of 0 always means not found. Finding 2 nulls in
		// [x, y, null, null] returns 2.
		for (int i = Math.Max(1, start); i < a.Length; i++) {
			if (a[i] == null) {
				if (c == 0) {
					c = i;
				}
				p++;
				if (p == n) {
					return c;
				}
			} else {
				// A non-null slot resets the run, so the nulls found must be consecutive.
				c = 0;
				p = 0;
			}
		}
		return 0;
	}

	//
	// Not definitive HTML discriminator test
	//
	public static bool IsHTML(string txt)
	{
		int i;

		if (txt.Length == 0) {
			return false;
		}
		// Text with none of '<', '>' or '&' is never treated as HTML.
		bool isHTML = (txt.IndexOfAny(new char[]{'<', '>', '&'}) != -1);
		bool inTag = false;
		for (i = 0; i < txt.Length; i++) {
			if (txt[i] == '<') {
				// A '<' counts only if it opens a tag: a letter or '/' must follow, and no tag may
				// already be open. "a < b" is plain text.
				if (!inTag && (i + 1) < txt.Length && (Char.IsLetter(txt[i + 1]) || txt[i + 1] == '/')) {
					inTag = true;
				}
				else
				{
					isHTML = false;
					break;
				}
			} else if (txt[i] == '>') {
				if (inTag) {
					inTag = false;
				} else {
					isHTML = false;
					break;
				}
			} else if (txt[i] == '&') {
				// An '&' makes the text plain if a space comes before a ';'. When a ';' is found,
				// the scan jumps to it. An '&' with neither a space nor a ';' after it is
				// accepted.
				for (int j = i + 1; j < txt.Length; j++) {
					if (txt[j] == ' ') {
						isHTML = false;
						break;
					} else if (txt[j] == ';') {
						i = j;
						break;
					}
				}
				if (!isHTML) {
					break;
				}
			}
		}
		if (isHTML) {
			// A tag left open at the end means the text is not HTML.
			if (inTag) {
				isHTML = false;
			}
		}

		return isHTML;
	}

	//
	// Starting from IDS 2.0 Color is managed as BGR. R G B and Trasparency
	//
	public static int RGB(int r, int g, int b)
	{
		return (Glb.RGB(r, g, b, 100));
	}
	
	public static int RGB(int r, int g, int b, int a)
	{
		// Red and blue swap places, so the int holds BGR. The alpha slot carries the percentage, 0
		// to 100, that BGRToARGB later scales. Any part above 255 makes FromArgb throw.
		return (Color.FromArgb(a, b, g, r).ToArgb());
	}

	public static int BGRToARGB(int color)
	{
		int R;
		int G;
		int B;
		int A;
		
		R = (((System.Int32)color) & 0x000000FF);
		G = (((System.Int32)color) & 0x0000FF00) >> 8;
		B = (((System.Int32)color) & 0x00FF0000) >> 16;
		// The top byte is read through Int64 so that masking 0xFF000000 does not sign-extend.
		A = (int)((((System.Int64)color) & 0xFF000000L) >> 24);
		
		//Genero un valore da 0 a 255
		//Range di A da 0% a 100% (0 a 100)
		A = (int)System.Math.Floor(A * 2.55);
		if (A > 255)
			A = 255;
		
		return Color.FromArgb(A, R, G, B).ToArgb();
	}

	public static int HSB(int h, double s, double b)
	{
		// The inputs must be h in 0..360 and s and b in 0..1, otherwise the call throws before any
		// conversion.
		if (h < 0 || h > 360)
			throw new System.ArgumentOutOfRangeException ("h", h, "The parameter Hue is out of range 0-360");
		if (s < 0 || s > 1)
			throw new System.ArgumentOutOfRangeException ("s", s, "The parameter Saturation is out of range 0-1");
		if (b < 0 || b > 1)
			throw new System.ArgumentOutOfRangeException ("b", b, "The parameter Brightness is out of range 0-1");
		
		double R = b;
		double G = b;
		double B = b;
		
		if (s != 0d)
		{
			double max = b;
			double dif = b * s;
			double min = b - dif;

			// Each 60-degree sector fixes one channel at max and one at min, and the third moves
			// linearly between them. For example h=0, s=1, b=1 gives (1,0,0), which becomes
			// RGB(255,0,0).
			if (h < 60)
			{
				R = max;
				G = h * dif / 60 + min;
				B = min;
			} else if ((h < 120)) {
				R = -(h - 120) * dif / 60 + min;
				G = max;
				B = min;
			} else if ((h < 180)) {
				R = min;
				G = max;
				B = (h - 120) * dif / 60 + min;
			} else if ((h < 240)) {
				R = min;
				G = -(h - 240) * dif / 60 + min;
				B = max;
			} else if ((h < 300)) {
				R = (h - 240) * dif / 60 + min;
				G = min;
				B = max;
			} else if ((h <= 360)) {
				R = max;
				G = min;
				B = -(h - 360) * dif / 60 + min;
			} else {
				R = 0;
				G = 0;
				B = 0;
			}
		}
		
		// Channels are rounded to 0..255 and stored as BGR at full alpha.
		return Glb.RGB(System.Convert.ToInt32(R * 255), System.Convert.ToInt32(G * 255), System.Convert.ToInt32(B * 255));
	}
	
	// Converter from RGB to HSB (or HSV)
	// This code of this function is available from http://java.sun.com with the same name
	// RETURN VALUE: float array where [0] -> Hue [1] -> Saturation [2] -> Brighness
	public static float[] RGBtoHSB(int r, int g, int b)
	{
		float hue, saturation, brightness;
		float[] hsbvals = new float[3];
		int cmax = (r > g) ? r : g;
		if (b > cmax)
			cmax = b;
		int cmin = (r < g) ? r : g;
		if (b < cmin)
			cmin = b;

		brightness = ((float) cmax) / 255.0f;
		if (cmax != 0)
			saturation = ((float) (cmax - cmin)) / ((float) cmax);
		else
			saturation = 0;
		// Grey has no hue, so the hue is reported as 0.
		if (saturation == 0)
			hue = 0;
		else
		{
			float redc = ((float) (cmax - r)) / ((float) (cmax - cmin));
			float greenc = ((float) (cmax - g)) / ((float) (cmax - cmin));
			float bluec = ((float) (cmax - b)) / ((float) (cmax - cmin));
			if (r == cmax)
				hue = bluec - greenc;
			else if (g == cmax)
				hue = 2.0f + redc - bluec;
			else
				hue = 4.0f + greenc - redc;
			// The hue is a fraction of a full turn in 0..1. GetColorHue multiplies it by 360.
			hue = hue / 6.0f;
			if (hue < 0)
				hue = hue + 1.0f;
		}
		hsbvals[0] = hue;
		hsbvals[1] = saturation;
		hsbvals[2] = brightness;
		return hsbvals;
	}
		
	public static int GetColorRed(int color)
	{
		return Color.FromArgb(Glb.BGRToARGB(color)).R;
	}
	
	public static int GetColorGreen(int color)
	{
		return Color.FromArgb(Glb.BGRToARGB(color)).G;
	}
	
	public static int GetColorBlue(int color)
	{
		return Color.FromArgb(Glb.BGRToARGB(color)).B;
	}
	
	public static int GetColorHue(int color)
	{
		Color c = Color.FromArgb(Glb.BGRToARGB(color));
		// The fraction is cut to whole degrees, so 0.5 gives 180.
		return (int) (Glb.RGBtoHSB(c.R, c.G, c.B)[0] * 360);
	}
	
	public static float GetColorSaturation(int color)
	{
		Color c = Color.FromArgb(Glb.BGRToARGB(color));
		return Glb.RGBtoHSB(c.R, c.G, c.B)[1];
	}
	
	public static float GetColorBrightness(int color)
	{
		Color c = Color.FromArgb(Glb.BGRToARGB(color));
		return Glb.RGBtoHSB(c.R, c.G, c.B)[2];
	}

	public static int WebColorToInt(String WebName)
	{
		if (WebName.Equals("transparent"))
		{
			return -1;
		}
		
		// "#RRGGBB" is parsed as a hex int with alpha 0. Only R, G and B are used, and they are
		// stored as BGR at alpha 100. "transparent" is the only non-hex name accepted.
		Color c = Color.FromArgb(Int32.Parse(WebName.Replace("#", ""), NumberStyles.AllowHexSpecifier));
		return Glb.RGB((int) c.R, (int) c.G, (int) c.B);
	}

	public static string ToRelativeUrl(IWebEntryPoint w, string absolutePath)
	{
		string ret;
		if (absolutePath.StartsWith(w.TempPath()))
		{
			// The +1 skips the separator after the root. Backslashes become '/' so the result can
			// be used as a URL.
			ret = "temp/" + absolutePath.Substring(w.TempPath().Length + 1);
		}
		else if (absolutePath.StartsWith(w.getRealPath()))
		{
			ret = absolutePath.Substring(w.getRealPath().Length + 1);
		}
		else
		{
			// A path outside both roots is returned unchanged.
			return absolutePath;
		}
		return ret.Replace('\\', '/');
	}

	public static string ToAbsolutePath(IWebEntryPoint w, string relativeUrl)
	{
		string absolutePath = "";
		if (relativeUrl.StartsWith("temp/") || relativeUrl.StartsWith("temp\\"))
		{
			// Drop the 5-character "temp/" or "temp\" prefix and re-root it under the temp path.
			absolutePath = w.TempPath() + Path.DirectorySeparatorChar + relativeUrl.Substring(5);
		}
		else
		{
			absolutePath = w.getRealPath() + Path.DirectorySeparatorChar + relativeUrl;
		}
		return absolutePath.Replace('/', Path.DirectorySeparatorChar);
	}

	/// <summary>
	/// The application's URL as the browser reaches it: scheme, host, the port unless it is the
	/// scheme's default (defPort), the application path and, with defDoc, the page.
	/// </summary>
	public static string GetAppUrl(bool defDoc, bool defPort)
	{
		HttpRequest req = HttpContext.Current.Request;
		if (req == null)
			return "";

		string scheme = req.Url.Scheme + "://";
		string host = req.Url.Host;

		string appUrl = scheme + host;
		if (req.Url.Port > 0)
		{
			if (defPort)
			{
				if ((req.Url.Scheme == "http" && req.Url.Port != 80) || 
					(req.Url.Scheme == "https" && req.Url.Port != 443))
					appUrl += ":" + req.Url.Port;
			}
		}
		appUrl += req.ApplicationPath;

		if (!appUrl.EndsWith("/"))
			appUrl += "/";
		
		if (defDoc)
			appUrl += req.FilePath.Substring(req.FilePath.LastIndexOf("/") + 1);

		return appUrl;
	}

	public static String ITEM_MENU = "IWMenu";
	public static String ITEM_SBIND = "IWSbInd";
	public static String ITEM_FORM = "IWForm";
	public static String ITEM_BLOB = "IWBlob";
	public static String ITEM_FORMLIST = "IWFormList";
	public static String ITEM_UPLOAD = "IWUpload";
	public static String ITEM_FILES = "IWFiles";
	public static String ITEM_TREE_EXP = "IWTreeExp";
	public static String ITEM_TREE_CLICK = "IWTreeClick";
	public static String ITEM_TREE_DROP = "IWTreeDrop";
	public static String ITEM_GRAPH_CLICK = "IWGraphClick";
	public static String ITEM_APP = "IWApp";
	public static String ITEM_LOGIN = "IWLogin";
	public static String ITEM_LOGOFF = "IWLogoff";
	public static String ITEM_DTT = "IWDTT";
	public static String ITEM_TEST = "IWTest";
	public static String ITEM_HELP = "IWHelp";
	public static String ITEM_FRAMES = "IWFrames";
	public static String ITEM_RD = "IWRD";
	public static String ITEM_RD3 = "RD3";
	public static String ITEM_W3C = "IW3C";
	public static String ITEM_STREAM = "IWStream";
	public static String ITEM_SYNC = "SYNC";
	public static String ITEM_OWA = "OWA";
	public static String ITEM_OAUTH = "OAUTH";
	public static String ITEM_QUERY = "QUERY";
	public static String ITEM_SSCMD = "SSCMD";

	/// <summary>
	/// Shared by all callers. It is used to pick unique blob file names. Its calls are locked,
	/// because concurrent requests share it and System.Random is not thread-safe.
	/// </summary>
	public static Random Random = new SyncRandom();

	private sealed class SyncRandom : Random {
		public override int Next() { lock (this) return base.Next(); }
		public override int Next(int maxValue) { lock (this) return base.Next(maxValue); }
		public override int Next(int minValue, int maxValue) { lock (this) return base.Next(minValue, maxValue); }
		public override double NextDouble() { lock (this) return base.NextDouble(); }
		public override void NextBytes(byte[] buffer) { lock (this) base.NextBytes(buffer); }
	}

	// ---------------------------------------------------------------------------------------
	// Constants that the callers name and that were not written down; each value is the one the
	// callers already use as a literal, or the one named in the comments beside them.
	// ---------------------------------------------------------------------------------------

	// Form opening modes (WebForm.OpenAs: 0 in its own frame, anything else as a modal/popup)
	public const int FRM_MAIN = 0;
	public const int FRM_MODAL = 1;
	public const int FRM_POPUP = 2;

	// Docking of a form (WebForm.DockType; dynq tests 2 and 3 as the side docks)
	public const int DOCKE_LEFT = 2;
	public const int DOCKE_RIGHT = 3;

	// Remote-differences status of a request (WebEntryPoint.RDStatus; 2 is RD_INSESSION)
	public const int RD_NONE = 0;
	public const int RD_SENT = 1;
	public const int RD_RESPONSE = 2;

	// Alert kinds (WebEntryPoint.AlertType; 0 means no pending alert)
	public const int ALERT_NONE = 0;
	public const int ALERT_MESSAGE = 1;
	public const int ALERT_CONFIRM = 2;
	public const int ALERT_INPUTBOX = 3;

	// Browser class (WebEntryPoint.BrowserClass) of a client that wants plain "\n" line ends
	public const int BROWSER_JAVA = 4;

	// Debug messages: DTTEngine levels and the codes of the messages of MainFrm
	public const int DTT_ERROR = DTTEngine.DTTMSG_ERROR;
	public const int DTT_MSG = DTTEngine.DTTMSG_INFO;
	public const int DTT_SPAZIO = 50;
	public const int DTT_MODULE_SENDTOBROWSER = 173;
	public const int DTT_MODULE_DUMPVERSIONS = 174;

	// Generic result codes (XMLui.LoadFromXML answers 0 when the book was loaded)
	public const int OK = 0;
	public const int ERR_CONTROLLED_ERROR = IDVariant.INTEGER;
	public const int VAR_EMPTY = IDVariant.NULL;

	// Book print destinations: 1 preview, 3 PDF file (CIDREObj.OpenMultiPDF)
	public const int CI_PREVIEW = 1;
	public const int CI_DIRECTPRINTER = 3;

	// Reasons of OnTableSubstitution
	public const int DMBR_FOR_JOIN = 0;
	public const int DMBR_FOR_TABLE = 1;

	// Dates: milliseconds of a day and the 1899-12-30 base of time-only values, in ms before 1970
	public const long MILLISECONDS_PER_DAY = IDVariant.MILLIS_DAY;
	public const long BASE_DATE = IDVariant.VB_DAY_OFFS * IDVariant.MILLIS_DAY;

	// Data types as .NET types map to them (IDL.Type2DT / DataType2IDVariantType)
	public const int DT_LONG = DT_NUM_INTEGER;
	public const int DT_FLOAT = DT_NUM_FLOAT;
	public const int DT_DECIMAL = DT_NUM_FIXED;
	public const int DT_MONEY = DT_NUM_CURRENCY;
	public const int DT_XML = DT_DOC_TEXT;
	public const int DT_BLOB = DT_DOC_OLE;
	public const int DT_BOOL = DT_BOOLEAN;
	public const int DT_POINTER = DT_OBJECT;
	public const int IDT_STR_FIXED = DT_CHAR_FIXED;
	public const int IDT_DATE_MANDATORY = DT_DATE;

	// Data types of panel fields (PField.DataType)
	public const int TYP_INTEGER = DT_NUM_INTEGER;
	public const int TYP_SINGLE = DT_NUM_FLOAT;
	public const int TYP_DOUBLE = DT_NUM_FIXED;
	public const int TYP_CURRENCY = DT_NUM_CURRENCY;
	public const int TYP_STRING = DT_CHAR;
	public const int TYP_DATE = DT_DATE;
	public const int TYP_TIME = DT_TIME;
	public const int TYP_DATETIME = DT_DATETIME;
	public const int TYP_TEXT = DT_DOC_TEXT;
	public const int TYP_BLOB = DT_DOC_OLE;

	// Data type classes, as ClassDT answers them
	public const int DT_INT = DTC_NUMBER;
	public const int DT_NUMERIC = DTC_NUMBER;
	public const int DT_STR = DTC_CHAR;
	public const int DT_STRING = DTC_CHAR;
	public const int TP_STR = DTC_CHAR;
	public const int DATA_CLASS_NUM = DTC_NUMBER;
	public const int DATA_CLASS_DATE = DTC_DATE;
	public const int DATA_CLASS_STR = DTC_CHAR;

	// Database classes, as ClassDB answers them
	public const int dbClassMSAccess = DBC_ACCESS;
	public const int dbClassSQLServer = DBC_SQLSRV;
	public const int dbClassOracle = DBC_ORACLE;
	public const int dbClassDB2 = DBC_DB2;
	public const int dbClassPostgreSQL = DBC_POSTGRES;
	public const int dbClassMySQL = DBC_MYSQL;
	public const int dbClassSQLite3 = DBC_SQLITE;

	// Database kinds that this runtime does not connect to (no DBI_, no class)
	public const int DBT_INFORMIX = 0x00020000;
	public const int DBT_CLOUDSCAPE = 0x00040000;
	public const int DBT_CLOUDSCAPERMI = 0x00080000;

	// Document loading and saving levels, and the reasons of a sync pass
	public const int DO_ORIG_MAXLEVEL = 9999;
	public const int DO_DONTLOADUI = 0;
	public const int DO_DONTREGISTER = 0;
	public const int DO_ALWAYSREFRESH = 1;
	public const int UPD_UPLOAD = 1;
	public const int UPD_DOWNLOAD = 2;
	public const int MAX_LOG_CONTENT = 4096;

	// Panel fields: flags, editor types and the "not set" value of a cell's own attributes
	public const int FLD_VALUESOURCE = 0x00000400;
	public const int CMPF_DO = 0x00000001;
	public const int CMPF_ALTHEADER = 0x00000002;
	public const int CMPF_DONOTUSE = 0x00000004;
	public const int EDT_NONE = 0;
	public const int EDT_MEMO = 1;
	public const int VAL_CLEAR = -1;
	public const int UF_MULTIPLE_SELECT = 0x00000100;

	// RD3 properties of a panel value (the VAL_ table of RD3Glb) and its events
	public const int RD3_ATT_TXT = RD3Glb.VAL_TEXT;
	public const int RD3_ATT_ERR = RD3Glb.VAL_ERRORTEXT;
	public const int RD3_ATT_ETY = RD3Glb.VAL_ERRORTYPE;
	public const int RD3_ATT_ENA = RD3Glb.VAL_ENABLED;
	public const int RD3_DEF_VIS = RD3Glb.VAL_VISIBLE;
	public const int RD3_ATT_STY = RD3Glb.VAL_VISUALSTYLE;
	public const int RD3_ATT_TIP = RD3Glb.VAL_TOOLTIP;
	public const int RD3_ATT_IDX = RD3Glb.VAL_INDEX;
	public const int RD3_ATT_RSE = RD3Glb.VAL_ROWSEL;
	public const int RD3_ATT_VLS = RD3Glb.VAL_VALUELIST;
	public const int RD3_ATT_BKC = RD3Glb.VAL_BACKCOLOR;
	public const int RD3_ATT_FRC = RD3Glb.VAL_FORECOLOR;
	public const int RD3_ATT_FTM = RD3Glb.VAL_FONTMOD;
	public const int RD3_ATT_MSK = RD3Glb.VAL_MASK;
	public const int RD3_ATT_ALN = RD3Glb.VAL_ALIGN;
	public const int RD3_ATT_BDG = RD3Glb.VAL_BADGE;
	public const string RD3_EVT_MULSEL = "mulsel";

	// Permission bits of a role item (Roles.ConfigureRoles builds them from the RTC_ columns)
	public const int RTCROLE_PROPERTIES_ENABLED = 1;
	public const int RTCROLE_PROPERTIES_VISIBLE = 2;
	public const int RTCROLE_PANEL_PROPERTIES_CAN_UPDATE = 2097152;
	public const int RTCROLE_PANEL_PROPERTIES_CAN_DELETE = 4194304;
	public const int RTCROLE_PANEL_PROPERTIES_CAN_INSERT = 8388608;
	public const int RTCROLE_PANEL_PROPERTIES_CAN_SELECT = 16777216;

	// Indicators and messages
	public const int CLICK_DFLT = 0;
	public const int STYLE_INVALID = -1;
	public const int RTCFORM_MAINFRM = 0;

	// Codes of the graph's debug messages
	public const int CMSG_GEN_0072 = 72;
	public const int CMSG_GEN_0107 = 107;
	public const int CMSG_GEN_0108 = 108;
	public const int CMSG_GRA_0205 = 205;
}
