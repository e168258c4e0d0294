using System;
using System.IO;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The report jobs of the example (command set 5): a form with a book over the products table
	/// (src/Forms/ReportsBookForm.cs), and the products list printed to PDF from its XML definition
	/// (DB/products.rpt.xml) through PrintReport; a form with books over an in-memory table and over
	/// documents (src/Forms/ReportsSourcesForm.cs).
	/// </summary>
	public partial class App
	{
		public const int FRM_REPORTBOOK = 40;
		public const int FRM_REPORTSOURCES = 42;
		public const int CMS_REPORTS = 5;
		public const int CMD_REPORTBOOK = 40;
		public const int CMD_XMLREPORT = 41;
		public const int CMD_REPORTSOURCES = 42;

		private void InitReports()
		{
			ACommand cms = AddCommandSet(CMS_REPORTS, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4010", "ReportsMenu", "Reports", "Books and printed reports", 3);
			AddCommand(cms, CMD_REPORTBOOK, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4011", "REPORTBOOK", "Products report", "Opens the book of the products");
			AddCommand(cms, CMD_XMLREPORT, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4012", "XMLREPORT", "Products PDF", "Prints the products list from its XML definition");
			AddCommand(cms, CMD_REPORTSOURCES, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4013", "REPORTSOURCES", "Notes and orders", "Opens the books over the notes (IMDB) and the orders (documents)");
		}

		private void ReportsCmdClick(int CmdIdx)
		{
			switch (CmdIdx)
			{
				case CMD_REPORTBOOK:
					Show(FRM_REPORTBOOK, Glb.FRM_MAIN);
					break;
				case CMD_REPORTSOURCES:
					Show(FRM_REPORTSOURCES, Glb.FRM_MAIN);
					break;
				case CMD_XMLREPORT:
					PrintProducts();
					break;
			}
		}

		/// <summary>
		/// Prints the products list from its XML definition to a PDF of its own in temp, where the page is sent (RedirectTo);
		/// its boxes take their fonts from the application's visual styles, which the books fill.
		/// </summary>
		public void PrintProducts()
		{
			ReportsBookForm.InitStyles(VisualStyleList);
			PrintReport(RealPath + Path.DirectorySeparatorChar + "DB" + Path.DirectorySeparatorChar + "products.rpt.xml");
		}
	}
}
