using System;

namespace com.obrivia.idre
{
	/// <summary>
	/// Report engine codes that have no name in IDREGlb; the others point at IDREGlb.
	/// </summary>
	public sealed class ConstsIdre
	{
		// box click handling sent to the client: the three together (7) are the default, as for the other objects
		public const int BOX_ROW_LEFT = 1, BOX_ROW_SINGLE = 2, BOX_ROW_RIGHT = 4;
		// matrix sections are keyed by row id (no design section type has this value)
		public const int SUPTYPE_MATRIX = 8;
		// the mask that leaves a value unformatted, as HTML
		public const string VALUE_HTML_FIELD = "=";
		// DTT message codes, beside the literal ones of the same methods (485-499, 415, 506)
		public const int MSGCODE_NICE_BEGIN_SUBDIVSECTIONS = 485, MSGCODE_NICE_ADD_SUBDIVSECTIONS = 486, MSGCODE_NICE_SECTION_TO_END_CACHE = 487,
			MSGCODE_NICE_SUBBOX_KEEPTOGETHER = 494, MSGCODE_NICE_SPLITBOX_SUPSECTION_ADD = 495, MSGCODE_NICE_SPLITBOX_SUPSECTION_KEEP = 496,
			MSGCODE_NICE_SPLITBOX_SUCCESS = 497, MSGCODE_NICE_SPLITBOX_FAILED = 498, MSGCODE_NICE_GRAPH = 499,
			MSGCODE_USER_ONTRANSBOX = 415, MSGCODE_NICE_UNKNOWN_OBJECT = 506;
	}

	/// <summary>
	/// HTML renderer flags with no name in IDREGlb (bits no design flag uses).
	/// </summary>
	public sealed class IDConst
	{
		public const int RPT_BOLD_ACTIVE_FLAG = 0x8000000, RPT_BOLD_TOTAL_FLAG = 0x10000000;	// box
		public const int RPT_BOLD_VALIDATE_FLAG = 0x8000000;	// section
		public const int RTF_BROWSERANCHOR = 0x1000000, RTF_TOOLTIPOVERRIDE = 0x2000000;	// visual style
		public const int RPT_BOX = IDREGlb.VISBDI_VALUE;	// border and alignment of the box value (VISALI_VALUE is the same 1)
	}

	public sealed class FlagsConst
	{
		public const int JDRF_EnableSQLWrite = 0x80000;	// report flag after FL_REPORT_ANYPAGE
	}

	// book RD3 properties (OBook.SetRD3Property)
	public sealed class webscreens
	{
		public const int RD3_CHANGETYPE_RENDER = 2, RD3_CHANGETYPE_TOTALPAGES = 3, RD3_CHANGETYPE_LASTPAGE = 4;
	}

	public sealed class ConstsWeb
	{
		public const int FR_GRAPH = 0;	// frame index of a report graph when the book has none
	}

	public enum AFlags
	{
		RPTBOX_VISIBLE = IDREGlb.FL_RPTBOX_VISIBLE, RPTREPORT_VISIBLE = IDREGlb.FL_REPORT_VISIBLE,
		RPTSPAN_VISIBLE = IDREGlb.FL_RPTSPAN_VISIBLE, RPTSPAN_ENABLED = IDREGlb.FL_RPTSPAN_ENABLED, RPTSPAN_ACTIVE = IDREGlb.FL_RPTSPAN_ACTIVE,
		RPTSECTION_VISIBLE = IDREGlb.FL_SECT_VISIBLE, RPTSECTION_SHOW_CHILDREN = IDREGlb.FL_SECT_SHOWCHILD,
		RPTSECTION_REPEAT = IDREGlb.FL_SECT_SHOWNEWPAGE, RPTSECTION_VARIABLE = IDREGlb.FL_SECT_SHOWBOTTOMBOX
	}

	public enum PrintDestinations { PD_Printer = IDREGlb.PRN_NONE, PD_HTMLControl = IDREGlb.PRN_SCREEN, PD_WindowsSpooler = IDREGlb.PRN_PRINTER, PD_PDFFile = IDREGlb.PRN_PDF }

	public enum PrintEngines { PE_Screen = IDREGlb.DEV_SCREEN, PE_Sprinter = IDREGlb.DEV_PRINTER, PE_PDF = IDREGlb.DEV_PDF, PE_HTML, PE_HTMLPDF }
}
