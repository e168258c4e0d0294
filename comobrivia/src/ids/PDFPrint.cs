/*
 * Holds the settings and result flags of one PDF print job as public fields, with fit-to-paper on
 * by default.
 */
using System;

namespace com.obrivia.ids
{
	public sealed class PDFPrint
	{
		public int FromPage;
		public int ToPage;
		public String PDFFile = "";
		public bool AutoDelete;
		public bool PrintDlg;
		public bool FitToPaper = true;
		public bool Printed;
		public bool Rendered;
		public String MsgText = "";

		public PDFPrint()
		{}
	}
}
