using System;
using com.obrivia;
using com.obrivia.ids;
using com.obrivia.idre;

namespace example
{
	/// <summary>
	/// A book over the products table, built as the IDE generates it: an A4 page whose body box
	/// flows into itself on the next page, one report over the products query with a page header,
	/// a detail row (name, price, stock) and a report footer. The product name is a hyperlink box
	/// (a click fires Activated) and the stock an active edit span (a change fires OnChangingSpan);
	/// the form shows the last event in its caption.
	/// </summary>
	[Serializable]
	public class ReportsBookForm : WebForm
	{
		// Visual styles of the book, in the application's list (a plain one and a hyperlink one)
		public const int VS_PLAIN = 40;
		public const int VS_LINK = 41;
		// Objects of the book: page, body box, report, sections, boxes and spans
		const int PAGE = 1, BODY = 2, RPT = 3, SEC_DETAIL = 4, BOX_NAME = 5, SPN_NAME = 6, BOX_PRICE = 7, SPN_PRICE = 8,
			SEC_HEADER = 9, BOX_HEADER = 10, SPN_HEADER = 11, BOX_STOCK = 12, SPN_STOCK = 13, SEC_FOOTER = 14, BOX_FOOTER = 15, SPN_FOOTER = 16;
		const int BoxFlags = IDREGlb.FL_RPTBOX_VISIBLE | IDREGlb.FL_RPTBOX_TOPREVIEW | IDREGlb.FL_RPTBOX_TOPRINT;

		public OBook ProductsBook;
		/// <summary>The last book event (shown in the caption).</summary>
		public string LastEvent = "";

		public ReportsBookForm()
		{
			FormIdx = App.FRM_REPORTBOOK;
			RTCGuid = "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4001";
		}

		/// <summary>The book's visual styles: Arial 10 on no background, one of them a hyperlink.</summary>
		public static void InitStyles(com.obrivia.ids.VisAttrList list)
		{
			for (int i = VS_PLAIN; i <= VS_LINK; i++)
			{
				VisAttrObj vs = new VisAttrObj();
				for (int j = 0; j < VisAttrObj.MAXELEMENTS; j++)
				{
					vs.iFont[j] = "Arial,,10";
					vs.iColor[j] = -1;
					vs.iGradCol[j] = -1;
					vs.iGradDir[j] = 1;
					vs.iOpacity[j] = 100;
					vs.iAlignment[j] = 1;
					vs.iBorderType[j] = 1;
				}
				vs.iColor[1] = 0;
				if (i == VS_LINK)
					vs.iFlags = IDREGlb.FL_VIS_HYPERLINK;
				list.set_VisualAttribute(i, vs);
			}
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			App app = (App)p;
			set_Caption(new IDVariant("Products report"));
			Frames = new AFrame[2];
			Frames[1] = new AFrame(1);
			Frames[1].Parent = this;
			Frames[1].Caption = "Products";

			InitStyles(app.VisualStyleList);
			ProductsBook = new OBook(this);
			ProductsBook.iGuid = "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4002";
			CIDREObj r = new CIDREObj(ProductsBook);
			ProductsBook.BookObj = r;
			r.InitHTML();
			r.InitBook(IDREGlb.BOOKUM_MM, 0, "Products", app.IMDB, app.VisualStyleList);
			r.Book.SetMainFrm(app);
			r.set_FrIndex(1);
			r.InitMastro(PAGE, IDREGlb.MASTRO_PT_A4, 21000, 29700, IDREGlb.BOOKUM_MM, IDREGlb.MASTRO_OR_PORTRAIT, IDREGlb.MASTRO_FM_NONE);
			r.InitMastroBox(PAGE, BODY, 1000, 1000, 19000, 5400, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, VS_PLAIN, BoxFlags, 10, "", 1, 0);
			r.SetBoxNextBox(BODY, BODY);
			r.InitReport(RPT, IDREGlb.FL_REPORT_VISIBLE);
			r.SetReportQuery(RPT, app.ExampleDB.GetDB(), -1, "select product_id, product_name, unit_price, units_in_stock from products order by product_id", "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4003");
			Section(r, SEC_HEADER, IDREGlb.SECT_PAGEHEADER, "Product list");
			r.InitSection(RPT, SEC_DETAIL, 600, 1, 0, IDREGlb.SECT_DETAIL, VS_PLAIN, IDREGlb.FL_SECT_VISIBLE, "");
			r.SetSectionRendersInto(SEC_DETAIL, BODY);
			r.InitReportBox(SEC_DETAIL, BOX_NAME, 0, 0, 9000, 600, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, VS_LINK, BoxFlags, 10, "", 1, 0);
			r.InitBoxSpan(BOX_NAME, SPN_NAME, VS_LINK, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", "::product_name", 1);
			r.InitReportBox(SEC_DETAIL, BOX_PRICE, 9500, 0, 3000, 600, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, VS_PLAIN, BoxFlags, 10, "", 1, 0);
			r.InitBoxSpan(BOX_PRICE, SPN_PRICE, VS_PLAIN, IDREGlb.DT_NUM_FIXED, 10, 2, IDREGlb.FL_RPTSPAN_VISIBLE, "", "::unit_price", 1);
			r.InitReportBox(SEC_DETAIL, BOX_STOCK, 13000, 0, 3000, 600, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, VS_PLAIN, BoxFlags, 10, "", 1, 0);
			r.InitBoxSpan(BOX_STOCK, SPN_STOCK, VS_PLAIN, IDREGlb.DT_NUM_INTEGER, 10, 0, IDREGlb.FL_RPTSPAN_VISIBLE | IDREGlb.FL_RPTSPAN_ENABLED | IDREGlb.FL_RPTSPAN_ACTIVE, "", "::units_in_stock", 1);
			Section(r, SEC_FOOTER, IDREGlb.SECT_REPORTFOOTER, "End of list");
			r.set_PrintDestination(IDREGlb.PRN_SCREEN);
			ProductsBook.Resize(800, 600);
			Frames[1].Content = ProductsBook;
			ProductsBook.BookCommand(2, 0);	// navigate to the first page
		}

		/// <summary>Section id (6 mm, rendered into the body box) with box id+1 holding span id+2 of text.</summary>
		static void Section(CIDREObj r, int id, int type, string text)
		{
			r.InitSection(RPT, id, 600, 1, 0, type, VS_PLAIN, IDREGlb.FL_SECT_VISIBLE, "");
			r.SetSectionRendersInto(id, BODY);
			r.InitReportBox(id, id + 1, 0, 0, 12000, 600, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, VS_PLAIN, BoxFlags, 10, "", 1, 0);
			r.InitBoxSpan(id + 1, id + 2, VS_PLAIN, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", text, 1);
		}

		void Show(string ev)
		{
			LastEvent = ev;
			set_Caption(new IDVariant("Products report - " + ev));
		}

		/// <summary>The book is about to read a closed connection: the application opens it.</summary>
		public override void OnConnecting(OBook SrcObj, IDConnection DBConn)
		{
			MainFrm.OpenConnection(DBConn);
		}

		/// <summary>A click on a product's name: the report stands on the clicked row.</summary>
		public override void Activated(OBook SrcObj, int ObjID, String BoxName)
		{
			Show("box " + ObjID + " clicked: " + SrcObj.BookObj.GetReportColumn(RPT, "product_name").stringValue());
		}

		/// <summary>A changed stock: negative numbers are refused.</summary>
		public override void OnChangingSpan(OBook SrcObj, int SpanIdx, IDVariant OldVal, IDVariant NewVal, IDVariant Cancel)
		{
			if (NewVal.intValue() < 0)
				Cancel.set(new IDVariant(-1));
			Show("span " + SpanIdx + " changed from " + OldVal.stringValue() + " to " + NewVal.stringValue() + (NewVal.intValue() < 0 ? " (refused)" : ""));
		}
	}
}
