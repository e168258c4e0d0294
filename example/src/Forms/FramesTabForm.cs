using System;
using System.Text;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// A tabbed view with two pages (a graph over a query, a sub-form showing the categories
	/// form) above a button bar whose commands move between the pages.
	/// Frames: 1 = the whole form, split in 2 (the tabbed view) over 5 (the button bar);
	/// 3 and 4 are the pages of the tabbed view.
	/// </summary>
	[Serializable]
	public class FramesTabForm : WebForm
	{
		public OTabView Tabs;
		public AGraph PriceGraph;
		public ASubForm CatSubForm;
		public OButBar Bar;
		/// <summary>The last graph click (series and point), shown in the caption.</summary>
		public string LastClick = "";

		public FramesTabForm()
		{
			FormIdx = App.FRM_TABS;
			RTCGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D2E01";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			App app = (App)p;
			set_Caption(new IDVariant("Tabs, graph and button bar"));
			Frames = new AFrame[6];
			for (int i = 1; i < Frames.Length; i++)
			{
				Frames[i] = new AFrame(i);
				Frames[i].Parent = this;
			}
			// Frame 1: frame 2 above frame 5
			Frames[1].Vertical = true;
			Frames[1].ChildFrame1 = Frames[2];
			Frames[1].ChildFrame2 = Frames[5];
			Frames[2].Caption = "Pages";
			Frames[3].Caption = "Chart";
			Frames[4].Caption = "Categories";
			Frames[5].Caption = "Commands";

			// Page 1: graph over a query (X = category, series 1 = products, series 2 = average price)
			PriceGraph = new AGraph(this);
			PriceGraph.FrIndex = 3;
			PriceGraph.Code = "PriceGraph";
			PriceGraph.GraphCode = "PriceGraph";
			PriceGraph.iGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D2E02";
			PriceGraph.Width = 500;
			PriceGraph.Height = 300;
			PriceGraph.set_ChartType(AGraph.BARCHART);
			PriceGraph.set_NumSeries(2);
			PriceGraph.set_SerieLabel(1, "Products");
			PriceGraph.set_SerieLabel(2, "Average price");
			PriceGraph.set_Hyperlink(true);
			PriceGraph.SetQuery(new StringBuilder("select c.category_name, count(p.product_id) as products, avg(p.unit_price) as avgprice "
				+ "from categories c join products p on p.category_id = c.category_id group by c.category_id, c.category_name order by c.category_id"),
				app.ExampleDB.GetDB(), p, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D2E03");
			// A clicked point's row goes to the IMDB table TGRA
			PriceGraph.SetIMDBTable(ExampleImdb.TBL_TGRA);
			Frames[3].Content = PriceGraph;
			Frames[3].InTabbed = true;

			// Page 2: the categories form inside this one
			CatSubForm = new ASubForm(this);
			CatSubForm.FrIndex = 4;
			CatSubForm.Code = "CatSubForm";
			CatSubForm.iGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D2E04";
			CatSubForm.Width = 500;
			CatSubForm.Height = 300;
			Frames[4].Content = CatSubForm;
			Frames[4].InTabbed = true;
			CatSubForm.Init(new CategoriesForm(), p);

			// The tabbed view
			Tabs = new OTabView(this);
			Tabs.FrIndex = 2;
			Tabs.Code = "Pages";
			Tabs.iGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D2E05";
			Frames[2].Content = Tabs;
			Tabs.SetItemCount(2);
			Tabs.SetItem(1, Frames[3], 0, "", "", "");
			Tabs.SetItem(2, Frames[4], 0, "", "", "");
			Tabs.SelectTab(1, false);

			// The button bar shows the command set CMS_BAR
			Bar = new OButBar(this);
			Bar.FrIndex = 5;
			Bar.Code = "Bar";
			Bar.iGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D2E06";
			Bar.CSetIndex = App.CMS_FRAMES;
			Frames[5].Content = Bar;

			// Fill the controls now: later requests refresh them when the IMDB changes
			UpdateControls();
		}

		public override void UpdateControls()
		{
			PriceGraph.UpdateGraph(MainFrm);
			base.UpdateControls();
		}

		/// <summary>The button bar's commands.</summary>
		public override void CmdClickCB(int CmdIdx)
		{
			switch (CmdIdx)
			{
				case App.CMD_NEXTPAGE:
					Tabs.MoveNext();
					break;
				case App.CMD_PREVPAGE:
					Tabs.MovePrev();
					break;
				case App.CMD_PRINT:
					// A long job reports its progress (the progress bar), then queues its PDF: the products
					// list, printed to a file of its own, goes to the print queue instead of the page
					MainFrm.StartPhase(3, "Preparing the print", false);
					for (int i = 1; i <= 3; i++)
						MainFrm.TrackPhase(i, -1);
					((App)MainFrm).PrintProducts();
					MainFrm.AddPDFPrint(MainFrm.RedirectTo().stringValue(), "Products", 1, 1, true, true, false);
					MainFrm.set_RedirectTo(new IDVariant());
					break;
				case App.CMD_LIBRARY:
					// ChartJs -> JQPlot -> GoogleChart -> FusionChart -> JFreeChart -> ChartJs
					int lib = PriceGraph.getLibrary();
					PriceGraph.setLibrary(lib == AGraph.CHARTJS ? AGraph.JQPLOT : lib == AGraph.JQPLOT ? AGraph.GOOGLECHART
						: lib == AGraph.GOOGLECHART ? AGraph.FUSIONCHART : lib == AGraph.FUSIONCHART ? AGraph.JFREECHART : AGraph.CHARTJS);
					PriceGraph.UpdateGraph(MainFrm, true);
					break;
			}
		}

		public override void OnGraphClick(WebFrame SrcObj, IDVariant Serie, IDVariant Point)
		{
			LastClick = Serie.stringValue() + "/" + Point.stringValue();
			set_Caption(new IDVariant("Tabs, graph and button bar - clicked " + IMDB.Value(ExampleImdb.TBL_TGRA, 0, 0).stringValue()
				+ " (series " + Serie.stringValue() + ", point " + Point.stringValue() + ")"));
		}
	}
}
