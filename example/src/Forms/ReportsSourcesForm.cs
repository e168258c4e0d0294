using System;
using com.obrivia;
using com.obrivia.ids;
using com.obrivia.idre;

namespace example
{
	/// <summary>
	/// Two books over other data sources, one above the other: the notes of the in-memory table
	/// NOTES (frame 2), and the orders (Order documents) each with the lines of its Lines
	/// collection in a sub-report (frame 3).
	/// </summary>
	[Serializable]
	public class ReportsSourcesForm : WebForm
	{
		const int VS = ReportsBookForm.VS_PLAIN;
		const int BoxFlags = IDREGlb.FL_RPTBOX_VISIBLE | IDREGlb.FL_RPTBOX_TOPREVIEW | IDREGlb.FL_RPTBOX_TOPRINT;

		public OBook NotesBook;
		public OBook OrdersBook;

		public ReportsSourcesForm()
		{
			FormIdx = App.FRM_REPORTSOURCES;
			RTCGuid = "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4201";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			App app = (App)p;
			set_Caption(new IDVariant("Notes and orders"));
			Frames = new AFrame[4];
			for (int i = 1; i < 4; i++)
			{
				Frames[i] = new AFrame(i);
				Frames[i].Parent = this;
			}
			Frames[1].Vertical = true;
			Frames[1].ChildFrame1 = Frames[2];
			Frames[1].ChildFrame2 = Frames[3];
			Frames[2].Caption = "Notes";
			Frames[3].Caption = "Orders";
			ReportsBookForm.InitStyles(app.VisualStyleList);

			// Notes: one report over the IMDB table, a detail row (number and text)
			CIDREObj r = NewBook(app, 2, "Notes", out NotesBook, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4202");
			r.InitReport(3, IDREGlb.FL_REPORT_VISIBLE);
			r.SetReportQuery(3, null, ExampleImdb.TBL_NOTES, "", "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4203");
			r.InitSection(3, 4, 600, 1, 0, IDREGlb.SECT_DETAIL, VS, IDREGlb.FL_SECT_VISIBLE, "");
			r.SetSectionRendersInto(4, 2);
			Box(r, 4, 5, 0, 1500, 600, IDREGlb.DT_NUM_INTEGER, "::note_id");
			Box(r, 4, 7, 2000, 15000, 600, IDREGlb.DT_CHAR, "::note_text");
			Start(NotesBook, r);

			// Orders: a report over the Order documents (customer), its detail box holding a
			// sub-report over the lines of each order (line, quantity, price)
			r = NewBook(app, 3, "Orders", out OrdersBook, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4204");
			r.InitReport(3, IDREGlb.FL_REPORT_VISIBLE);
			r.SetReportQueryDO(3, "Order", true, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4205");
			r.AddReportQueryColumnDO(3, "ORDER_ID");
			r.AddReportQueryColumnDO(3, "CUSTOMER");
			r.AddReportOrderByColumnDO(3, Order.ORDER_ID);
			r.InitSection(3, 4, 2400, 1, 0, IDREGlb.SECT_DETAIL, VS, IDREGlb.FL_SECT_VISIBLE, "");
			r.SetSectionRendersInto(4, 2);
			Box(r, 4, 5, 0, 12000, 600, IDREGlb.DT_CHAR, "::CUSTOMER");
			r.InitReportBox(4, 9, 1000, 600, 15000, 1800, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_STRETCH, VS, BoxFlags, 10, "", 1, 0);
			r.InitReport(10, IDREGlb.FL_REPORT_VISIBLE);
			r.SetReportQueryDO(10, "OrderLine", false, "9E4A1C70-3B5D-4E2F-8A61-5C7D9B0E4206");
			r.AddReportQueryColumnDO(10, "LINE_NO");
			r.AddReportQueryColumnDO(10, "QUANTITY");
			r.AddReportQueryColumnDO(10, "UNIT_PRICE");
			r.SetSubReportBox(10, 9);
			r.InitSection(10, 11, 600, 1, 0, IDREGlb.SECT_DETAIL, VS, IDREGlb.FL_SECT_VISIBLE, "");
			r.SetSectionRendersInto(11, 9);
			Box(r, 11, 12, 0, 2000, 600, IDREGlb.DT_NUM_INTEGER, "::LINE_NO");
			Box(r, 11, 14, 2500, 3000, 600, IDREGlb.DT_NUM_INTEGER, "::QUANTITY");
			Box(r, 11, 16, 6000, 3000, 600, IDREGlb.DT_NUM_FIXED, "::UNIT_PRICE");
			Start(OrdersBook, r);
		}

		/// <summary>A book in frame fr: an A4 page whose body box (2) flows into itself.</summary>
		CIDREObj NewBook(App app, int fr, string name, out OBook book, string guid)
		{
			book = new OBook(this);
			book.iGuid = guid;
			CIDREObj r = new CIDREObj(book);
			book.BookObj = r;
			r.InitHTML();
			r.InitBook(IDREGlb.BOOKUM_MM, 0, name, app.IMDB, app.VisualStyleList);
			r.Book.SetMainFrm(app);
			r.set_FrIndex(fr);
			r.InitMastro(1, IDREGlb.MASTRO_PT_A4, 21000, 29700, IDREGlb.BOOKUM_MM, IDREGlb.MASTRO_OR_PORTRAIT, IDREGlb.MASTRO_FM_NONE);
			r.InitMastroBox(1, 2, 1000, 1000, 19000, 27000, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, VS, BoxFlags, 10, "", 1, 0);
			r.SetBoxNextBox(2, 2);
			return r;
		}

		/// <summary>Box id in section sec, holding span id+1 of the given type and text.</summary>
		static void Box(CIDREObj r, int sec, int id, int x, int w, int h, int type, string text)
		{
			r.InitReportBox(sec, id, x, 0, w, h, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, VS, BoxFlags, 10, "", 1, 0);
			r.InitBoxSpan(id, id + 1, VS, type, 80, type == IDREGlb.DT_NUM_FIXED ? 2 : 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", text, 1);
		}

		void Start(OBook book, CIDREObj r)
		{
			r.set_PrintDestination(IDREGlb.PRN_SCREEN);
			book.Resize(800, 300);
			Frames[r.FrIndex()].Content = book;
			book.BookCommand(2, 0);	// navigate to the first page
		}
	}
}
