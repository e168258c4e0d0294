using System;
using System.Collections;
using System.Text;
using System.Drawing;

namespace com.obrivia.ids
{
	//====================================================================================================
	// PUBLIC OBJECT AGraph
	//====================================================================================================
	/// <summary>
	/// This class represents a graphic control. 
	/// </summary>
	
	[Serializable()]
	public sealed class AGraph : WebFrame
	{
		#region Graph types
		/// <summary>This graph library is JFreeChart</summary>
		public const int JFREECHART = 1;
		/// <summary>This graph library is Fusioncharts (not used in web pages)</summary>
		public const int FUSIONCHART = 2;
		/// <summary>This graph library is an open source one</summary>
		public const int OPENSOURCECHART = 3;
		/// <summary>This graph library is an external one</summary>
		public const int EXTLIBRARY = 4;
		/// <summary>This graph library is JQPlot</summary>
		public const int JQPLOT = 5;
		/// <summary>This graph library is Chart.js</summary>
		public const int CHARTJS = 6;
		/// <summary>This graph library is Google Charts</summary>
		public const int GOOGLECHART = 7;
		/// <summary>This graph library is OxyWrapper</summary>
		public const int OXYPLOT = 8;

		/// <summary>This is a bar chart</summary>
		public const int BARCHART = 1;
		/// <summary>This is a 3D bar chart</summary>
		public const int BAR3DCHART = 2;
		/// <summary>This is a line chart</summary>
		public const int LINECHART = 3;
		/// <summary>This is an area chart</summary>
		public const int AREACHART = 4;
		/// <summary>This is a pie chart</summary>
		public const int PIECHART = 5;
		/// <summary>This is a 3D pie chart</summary>
		public const int PIE3DCHART = 6;
		/// <summary>This is a ring chart</summary>
		public const int RINGCHART = 7;		
		/// <summary>This is a timeline chart</summary>
		public const int TIMELINECHART = 8;	
		/// <summary>This is a timeline bar chart</summary>
		public const int TIMEBARCHART = 9;
		/// <summary>This is an xy line chart</summary>
		public const int XYLINECHART = 10;	
		/// <summary>This is a scatter chart</summary>
		public const int SCATTERCHART = 11;		
		/// <summary>This is a spiderweb chart</summary>
		public const int SPIDERWEBCHART = 12;		
		/// <summary>This is a radar chart</summary>
		public const int RADARCHART = 13;
		/// <summary>This is a polar area chart</summary>
		public const int POLARAREACHART = 14;
		/// <summary>This is a bubble chart</summary>
		public const int BUBBLECHART = 15;	
		/// <summary>This is a calendar chart</summary>
		public const int CALENDARCHART = 16;	
		/// <summary>This is a candlestick chart</summary>
		public const int CANDLESTICKCHART = 17;	
		/// <summary>This is a combo chart</summary>
		public const int COMBOCHART = 18;		
		/// <summary>This is a stepped area chart</summary>
		public const int STEPPEDAREACHART = 19;	
		/// <summary>This is a table chart</summary>
		public const int TABLECHART = 20;	
		/// <summary>This is a tree map chart</summary>
		public const int TREEMAPCHART = 21;	
		/// <summary>This is a gauge chart</summary>
		public const int GAUGE = 22;		
		/// <summary>This is a geo chart</summary>
		public const int GEOCHART = 23;		
		/// <summary>This is a histogram chart</summary>
		public const int HISTOGRAM = 24;		
		/// <summary>This is an org chart</summary>
		public const int ORGCHART = 25;		
		#endregion

		#region Chart flags (compatibility with Atlante)
		/// <summary>Compatibility flag added in Dynachart</summary>
		public const int FL_GRH_TOOLTIP			= 0x00100000;
		/// <summary>Compatibility flag added in Dynachart</summary>
		public const int FL_GRH_SHOWXAXIS   	= 0x00200000;
		/// <summary>Compatibility flag added in Dynachart</summary>
		public const int FL_GRH_SHOWYAXIS   	= 0x00400000;
		/// <summary>Compatibility flag added in Dynachart</summary>
		public const int FL_GRH_SHOWGRIDX   	= 0x00800000;
		/// <summary>Compatibility flag added in Dynachart</summary>
		public const int FL_GRH_SHOWGRIDY   	= 0x01000000;
		/// <summary>Compatibility flag added in Dynachart</summary>
		public const int FL_GRH_ACTIVE  		= 0x02000000;
		#endregion

		#region Other constants
		/// <summary>This is an horizontal bar chart</summary>
		public const int HORIZONTAL = 0;
		/// <summary>This is a vertical bar chart</summary>
		public const int VERTICAL = 1;

		/// <summary>The legend is not visible</summary>
		public const int NONE = 1;
		/// <summary>The legend is on the left</summary>
		public const int LEFT = 2;
		/// <summary>The legend is on the top</summary>
		public const int TOP = 3;
		/// <summary>The legend is on the right</summary>
		public const int RIGTH = 4;
		/// <summary>The legend is on the bottom</summary>
		public const int BOTTOM = 5;
		/// <summary>The legend is at the center of the pie</summary>
		public const int CENTER = 6;

		/// <summary>This is the returned code if the everything is ok</summary>
		public const int OK = 40;
		/// <summary>This is the returned code if the data that is returned is wrong</summary>
		public const int DATAERROR = 41;
		/// <summary>This is the returned code if the chart type is wrong</summary>
		public const int CHARTTYPEERROR = 42;
		/// <summary>This is the returned code if the an error happened and the chart can not be drawn</summary>
		public const int GENERICERROR = 43;
		/// <summary>This is the returned code if the library is not set</summary>
		public const int LIBRARYERROR = 44;
		/// <summary>This is the returned code if the current library in use can not use the selected image format to save the chart</summary>
		public const int FORMATNOTSUPPORTEDERROR = 45;

		/// <summary>This is a timeline chart divided in years</summary>
		public const int YEAR = 0;
		/// <summary>This is a timeline chart divided in months</summary>
		public const int MONTH = 1;
		/// <summary>This is a timeline chart divided in days</summary>
		public const int DAY = 2;
		/// <summary>This is a timeline chart divided in hours</summary>
		public const int HOUR = 3;
		/// <summary>This is a timeline chart divided in minutes</summary>
		public const int MINUTE = 4;
		/// <summary>This is a timeline chart divided in weeks</summary>
		public const int WEEK = 5;

		/// <summary>The chart is saved in jpeg format</summary>
		public const int JPG = 0;
		/// <summary>The chart is saved in png format</summary>
		public const int PNG = 1;
		#endregion

		#region RD3 property indexes
		/// <summary>
		/// Indexes into RD3PropChg. SetRD3Property maps each index to one short attribute name sent
		/// to the browser.
		/// </summary>
		private const int PRP_LIB = 0;
		private const int PRP_FILE = 1;
		private const int PRP_CODE = 2;
		private const int PRP_MAP = 3;
		private const int PRP_SWF = 4;
		private const int PRP_HEIGHT = 5;
		private const int PRP_WIDTH = 6;
		private const int PRP_ENABLED = 7;
		private const int PRP_ERROR = 8;
		private const int PRP_EDIT = 9;
		#endregion

		#region Fields
		internal ADynQuery QueryObj;
		public IAGraphLibrary libraryObj;
		/// <summary>
		/// Stays at LIBRARYERROR until a setLibrary call succeeds. The constructor selects CHARTJS
		/// right away.
		/// </summary>
		private int libraryUsed = LIBRARYERROR;
		public int IMDBDataSource = -1;
		public string GraphCode = "";
		private int outputFormat = PNG;
		private string prefix = "";
		private string GraErrTxt = null;
		/// <summary>
		/// One bit per PRP_ index from 0 to 9. A new property index needs this array to grow, or
		/// RD3Change will throw when it writes the bit.
		/// </summary>
		private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(10);
		/// <summary>
		/// Set by every RD3Change call and cleared only in RD3RenderDifferences, once the flagged
		/// properties have been written.
		/// </summary>
		private bool RD3Changed = false;

		public string ShowAnimationDef;
		/// <summary>
		/// 7 is treated as the default. RD3RenderDifferences leaves out the "clk" attribute while
		/// it keeps this value.
		/// </summary>
		public int ClickEventDef = 7;
		#endregion

		//------------------------------------------------------------------------------------------
		// AGraph: class constructor.
		//------------------------------------------------------------------------------------------
		public AGraph(WebForm p) : base(p)
		{
			// The query object is created before the library, because the update methods read its
			// recordset whatever library is used.
			QueryObj = new ADynQuery(this);
			// libraryObj is still null here, so nothing is copied from a previous library. The new
			// library receives MainFrm.
			setLibrary(CHARTJS);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Init: Initialize the graph during the load of the page.
		//------------------------------------------------------------------------------------------
		public void Init(WebForm p) {
			Parent = p;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.GetCaption: Returns the Caption of this Graph.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public string GetCaption() {
			// Falls back to the control code when FrIndex is unset (-1) or falls outside the
			// parent's frame list.
			if ((FrIndex != -1) && (FrIndex < Parent.Frames.Length))
				return Parent.Frames[FrIndex].Caption;
			return Code;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Description: Returns the description of this Graph.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public string Description() {
			if (libraryObj == null)
				return "";
			return libraryObj.getSubtitle();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_TitleDescription: Sets the title and description of this Graph.
		// Arguments:
		//		nome - the title
		//		descrizione - the description
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_TitleDescription(string nome, string descrizione) {
			if (libraryObj != null) {
				string actual_title = libraryObj.getTitle();
				string actual_subtitle = libraryObj.getSubtitle();

				// The redraw flags are raised only when the text differs. The values are passed to
				// the library even when they are the same.
				if ((!actual_title.Equals(nome)) ||
					(!actual_subtitle.Equals(descrizione))) {
					// Every visual setter marks the image file, the code and the click map
					// together, because a redrawn image needs a new file and a matching map.
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setTitleandSubtitle(nome, descrizione);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Title: Returns the title of this Graph.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public string Title() {
			if (libraryObj == null)
				return "";
			return libraryObj.getTitle();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Title: Sets the title of this Graph.
		// Arguments:
		//		titolo - the title of this Graph.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Title(string titolo) {
			if (libraryObj != null) {
				string actual_title = libraryObj.getTitle();

				if (!actual_title.Equals(titolo)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setTitle(titolo);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.ChartType: Returns the kind of chart of this Graph.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int ChartType() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getChartType();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_ChartType: Sets the kind of chart of this Graph.
		// Arguments:
		//		tipo - the kind of this chart
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_ChartType(int tipo) {
			set_ChartType(tipo, false);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_ChartType: Sets the kind of chart of this Graph.
		// Arguments:
		//		tipo - the kind of this chart
		//      skipChange - do not set the flag for a possible redraw of the chart
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_ChartType(int tipo, bool skipChange) {
			if (libraryObj != null) {
				int actual_type = libraryObj.getChartType();

				// The type is changed even when skipChange is true. skipChange only stops the
				// redraw flags from being raised.
				if (actual_type != tipo) {
					libraryObj.setChartType(tipo);
					if (skipChange) // do not set the flag fro a possible redraw
						return;
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
					// A chart type change also flags PRP_SWF. That attribute is written only for
					// the Flash-based library.
					RD3Change(PRP_SWF);
				}
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.AxisXVisible: Returns if the X Axis is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool AxisXVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getXAxisVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_AxisXVisible: Sets if the X Axis is visible.
		// Arguments:
		//		visibile - if the X Axis is visible or not
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_AxisXVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getXAxisVisible();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setXAxisVisible(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.LabelAxisX: Returns the label of the X Axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public string LabelAxisX() {
			if (libraryObj == null)
				return "";
			return libraryObj.getLabelXAxis();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_LabelAxisX: Sets the label of the X Axis.
		// Arguments:
		//		titolo - the label of the X Axis.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_LabelAxisX(string label) {
			if (libraryObj != null) {
				string actual_label = libraryObj.getLabelXAxis();

				if (!actual_label.Equals(label)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setLabelXAxis(label);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.GridXVisible: Returns if grid of the X Axis is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool GridXVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getXGridVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_GridXVisible: Sets if grid of the X Axis is visible.
		// Arguments:
		//		visibile - if grid of the X Axis is visible
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_GridXVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getXGridVisible();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setXGridVisible(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.VisualStyleAxisX: Returns the kind of visual style used to draw the X Axis
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int VisualStyleAxisX() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getVisualStyleXAxis();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_VisualStyleAxisX: Sets the kind of visual style used to draw the X Axis.
		// Arguments:
		//		visualStyle - kind of visual style used to draw the X Axis
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_VisualStyleAxisX(int visualStyle) {
			if (libraryObj != null) {
				int actual_visualStyle = libraryObj.getVisualStyleXAxis();

				if (actual_visualStyle != visualStyle) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setVisualStyleXAxis(visualStyle);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.AxisYVisible: Returns if the Y Axis is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool AxisYVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getYAxisVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_AxisYVisible: Sets if the Y Axis is visible.
		// Arguments:
		//		visibile - if the Y Axis is visible or not
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_AxisYVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getYAxisVisible();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setYAxisVisible(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.LabelAxisY: Returns the label of the Y Axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public string LabelAxisY() {
			if (libraryObj == null)
				return "";
			return libraryObj.getLabelYAxis();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_LabelAxisY: Sets the label of the Y Axis.
		// Arguments:
		//		titolo - the label of the Y Axis.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_LabelAxisY(string label) {
			if (libraryObj != null) {
				string actual_label = libraryObj.getLabelYAxis();

				if (!actual_label.Equals(label)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setLabelYAxis(label);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.GridYVisible: Returns if grid of the Y Axis is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool GridYVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getYGridVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_GridYVisible: Sets if grid of the Y Axis is visible.
		// Arguments:
		//		visibile - if grid of the Y Axis is visible
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_GridYVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getYGridVisible();
				if (actual_visible != visibile){
				set_RD(true);
				RD3Change(PRP_FILE);
				RD3Change(PRP_CODE);
				RD3Change(PRP_MAP);
				}
				libraryObj.setYGridVisible(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.VisualStyleAxisY: Returns the kind of visual style used to draw the Y Axis
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int VisualStyleAxisY() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getVisualStyleYAxis();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_VisualStyleAxisY: Sets the kind of visual style used to draw the Y Axis.
		// Arguments:
		//		visualStyle - kind of visual style used to draw the Y Axis
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_VisualStyleAxisY(int visualStyle) {
			if (libraryObj != null) {
				int actual_visualStyle = libraryObj.getVisualStyleYAxis();

				if (actual_visualStyle != visualStyle) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setVisualStyleYAxis(visualStyle);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.LabelDualAxisY: Returns the label of the DualY Axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public string LabelDualAxisY() {
			if (libraryObj == null)
				return "";
			return libraryObj.getDualLabelYAxis();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_LabelDualAxisY: Sets the label of the DualY Axis.
		// Arguments:
		//		titolo - the label of the DualY Axis.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_LabelDualAxisY(string label) {
			if (libraryObj != null) {
				string actual_label = libraryObj.getDualLabelYAxis();

				if (!actual_label.Equals(label)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setDualLabelYAxis(label);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.DualAxisYVisible: Returns if the DualY Axis is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool DualAxisYVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getDualYAxisVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_DualAxisYVisible: Sets if the DualY Axis is visible.
		// Arguments:
		//		visibile - if the DualY Axis is visible or not
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_DualAxisYVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getDualYAxisVisible();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setDualYAxisVisible(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.VisualStyleDualAxisY: Returns the kind of visual style used to draw the DualY Axis
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int VisualStyleDualAxisY() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getVisualStyleDualYAxis();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_VisualStyleDualAxisY: Sets the kind of visual style used to draw the DualY Axis.
		// Arguments:
		//		visualStyle - kind of visual style used to draw the DualY Axis
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_VisualStyleDualAxisY(int visualStyle) {
			if (libraryObj != null) {
				int actual_visualStyle = libraryObj.getVisualStyleDualYAxis();

				if (actual_visualStyle != visualStyle) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setVisualStyleDualYAxis(visualStyle);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.VisualStyleChart: Returns the kind of visual style used to draw the Graph
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int VisualStyleChart() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getVisualStyleChart();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_VisualStyleChart: Sets the kind of visual style used to draw the Graph.
		// Arguments:
		//		visualStyle - kind of visual style used to draw the Graph
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_VisualStyleChart(int visualStyle) {
			if (libraryObj != null) {
				int actual_visualStyle = libraryObj.getVisualStyleChart();

				if (actual_visualStyle != visualStyle) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setVisualStyleChart(visualStyle);
				// One style value is applied to the chart, both axes and the pie at once. It
				// overwrites any style set earlier on those parts one at a time.
				libraryObj.setVisualStyleXAxis(visualStyle);
				libraryObj.setVisualStyleYAxis(visualStyle);
				libraryObj.setVisualStylePieGraph(visualStyle);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.BorderVisible: Returns if the Border of the Graph is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool BorderVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getBorderVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_BorderVisible: Sets if the Border of the Graph is visible.
		// Arguments:
		//		visibile - if the Border of the Graph is visible
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_BorderVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getBorderVisible();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setBorderVisible(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Alpha: Returns the alpha value.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double Alpha() {
			if (libraryObj == null)
				return 0;
			return libraryObj.getAlpha();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Alpha: Sets the alpha value.
		// Arguments:
		//		alpha - the alpha value
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Alpha(double alpha) {
			if (libraryObj != null) {
				double actual_alpha = libraryObj.getAlpha();

				if (actual_alpha != alpha) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setAlpha(alpha);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Orientation: Returns if the Bar chart is vertical or horizontal.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int Orientation() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getOrientation();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Orientation: Sets if the Bar chart is vertical or horizontal.
		// Arguments:
		//		orientation - horizontal or vertical
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Orientation(int orientation) {
			if (libraryObj != null) {
				int actual_orientation = libraryObj.getOrientation();

				if (actual_orientation != orientation) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setOrientation(orientation);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.VisualStylePieGraph: Returns the kind of visual style used to draw the PieGraph
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int VisualStylePieGraph() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getVisualStylePieGraph();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_VisualStylePieGraph: Sets the kind of visual style used to draw the PieGraph.
		// Arguments:
		//		visualStyle - kind of visual style used to draw the PieGraph
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_VisualStylePieGraph(int style) {
			if (libraryObj != null) {
				int actual_style = libraryObj.getVisualStylePieGraph();

				if (actual_style != style) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setVisualStylePieGraph(style);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.PiePercentVisible: Returns if the percentage on a PieGraph is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool PiePercentVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getPercentVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_PiePercentVisible: Sets if the percentage on a PieGraph is visible.
		// Arguments:
		//		visibile - if the percentage on a PieGraph is visible or not
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_PiePercentVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getPercentVisible();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setPercentVisible(visibile);
			}			
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SerieColors: Returns an array containing the colors of a serie.
		// Arguments:
		//		serieNum - which serie to get the colors from
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public IDArray SerieColors(int serieNum) {
			if (libraryObj == null)
				return null;
			return libraryObj.getSerieColors(serieNum);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_SerieColors: Sets the colors associated with a serie.
		// Arguments:
		//		serieNum - which serie this colors are associated with
		//		serieList - an array containing the colors of a serie
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_SerieColors(int serieNum, IDArray serieColors) {
			if (libraryObj != null) {
				IDArray actual_serieColors = libraryObj.getSerieColors(serieNum);

				// Only a missing colour array, or one whose length differs, triggers a redraw.
				// Same-length arrays with different colours are stored without raising the flags.
				if ((actual_serieColors == null) ||
					(actual_serieColors.Size() != serieColors.Size())) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setSerieColors(serieNum, serieColors);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.RingHole: Returns the central hole dimension percent value in a Ring chart.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double RingHole() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getRingHole();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_RingHole: Sets the central hole dimension percent value in a Ring chart.
		// Arguments:
		//		holePerc - central hole dimension percent value
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_RingHole(double holePerc) {
			if (libraryObj != null) {
				double actual_holePerc = libraryObj.getRingHole();

				if (actual_holePerc != holePerc) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setRingHole(holePerc);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.AutoRangeX: Returns if the X Axis is in automatic range mode.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool AutoRangeX() {
			if (libraryObj == null)
				return false;
			return libraryObj.AutoRangeX();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.activateAutoRangeX: Set the X Axis in automatic range mode.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public void activateAutoRangeX() {
			if (libraryObj != null) {
				if (!libraryObj.AutoRangeX()) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.activateAutoRangeX();
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.AutoRangeY: Returns if the Y Axis is in automatic range mode.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool AutoRangeY() {
			if (libraryObj == null)
				return false;
			return libraryObj.AutoRangeY();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.activateAutoRangeY: Set the Y Axis in automatic range mode.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public void activateAutoRangeY() {
			if (libraryObj != null) {
				if (!libraryObj.AutoRangeY()) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.activateAutoRangeY();
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.AutoRangeDualY: Returns if the DualY Axis is in automatic range mode.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool AutoRangeDualY() {
			if (libraryObj == null)
				return false;
			return libraryObj.AutoRangeDualY();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.activateAutoRangeDualY: Set the DualY Axis in automatic range mode.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public void activateAutoRangeDualY() {
			if (libraryObj != null) {
				if (!libraryObj.AutoRangeDualY()) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.activateAutoRangeDualY();
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.minValueX: Returns the minimum value for the X axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double minValueX() {
			if (libraryObj == null)
				return -1;
			return libraryObj.minValueX();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.maxValueX: Returns the maximum value for the X axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double maxValueX() {
			if (libraryObj == null)
				return -1;
			return libraryObj.maxValueX();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_RangeX: Sets the minimum and maximum values for the X axis.
		// Arguments:
		//		minValue - minimum value for the X axis
		//      maxValue - maximum value for the X axis
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_RangeX(double minValue, double maxValue) {
			if (libraryObj != null) {
				double actual_minValue = libraryObj.minValueX();
				double actual_maxValue = libraryObj.maxValueX();

				if ((actual_minValue != minValue) ||
					(actual_maxValue != maxValue)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setRangeX(minValue, maxValue);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.minValueY: Returns the minimum value for the Y axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double minValueY() {
			if (libraryObj == null)
				return -1;
			return libraryObj.minValueY();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.maxValueY: Returns the maximum value for the Y axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double maxValueY() {
			if (libraryObj == null)
				return -1;
			return libraryObj.maxValueY();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_RangeY: Sets the minimum and maximum values for the Y axis.
		// Arguments:
		//		minValue - minimum value for the Y axis
		//      maxValue - maximum value for the Y axis
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_RangeY(double minValue, double maxValue) {
			if (libraryObj != null) {
				double actual_minValue = libraryObj.minValueY();
				double actual_maxValue = libraryObj.maxValueY();

				if ((actual_minValue != minValue) ||
					(actual_maxValue != maxValue)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setRangeY(minValue, maxValue);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.minValueDualY: Returns the minimum value for the DualY axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double minValueDualY() {
			if (libraryObj == null)
				return -1;
			return libraryObj.minValueDualY();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.maxValueDualY: Returns the maximum value for the DualY axis.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public double maxValueDualY() {
			if (libraryObj == null)
				return -1;
			return libraryObj.maxValueDualY();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_RangeDualY: Sets the minimum and maximum values for the DualY axis.
		// Arguments:
		//		minValue - minimum value for the DualY axis
		//      maxValue - maximum value for the DualY axis
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_RangeDualY(double minValue, double maxValue) {
			if (libraryObj != null) {
				double actual_minValue = libraryObj.minValueDualY();
				double actual_maxValue = libraryObj.maxValueDualY();

				if ((actual_minValue != minValue) ||
					(actual_maxValue != maxValue)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setRangeDualY(minValue, maxValue);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.NumSeries: Returns the number of series in this chart.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int NumSeries() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getNumSeries();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_NumSeries: Sets the number of series in this chart. 
		// Arguments:
		//		Num - the number of series
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_NumSeries(int Num) {
			if (libraryObj != null) {
				int actual_Num = libraryObj.getNumSeries();

				if (actual_Num != Num) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setNumSeries(Num);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SerieLabel: Returns the label of a serie.
		// Arguments:
		//		Num - the serie number that has to be looked up
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public string SerieLabel(int Num) {
			if (libraryObj == null)
				return "";
			return libraryObj.getSerieLabel(Num);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_SerieLabel: Sets the label of a serie.
		// Arguments:
		//		Num - the serie number for which to set the label
		//		Label - the label of the serie
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_SerieLabel(int Num, string Label) {
			if (libraryObj != null) {
				string actual_Label = libraryObj.getSerieLabel(Num);

				if (!actual_Label.Equals(Label)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setSerieLabel(Num, Label);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SerieType: Returns the type of a serie.
		// Arguments:
		//		Num - the serie number that has to be looked up
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public int SerieType(int Num) {
			if (libraryObj == null)
				return -1;
			return libraryObj.getSerieType(Num);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_SerieType: Sets the type of a serie.
		// Arguments:
		//		Num - the serie number for which to set the type
		//		type - the type of the serie
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_SerieType(int Num, int type) {
			if (libraryObj != null) {
				int actual_type = libraryObj.getSerieType(Num);

				if (actual_type != type) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
					// Series type and dual-axis changes flag PRP_SWF as well, like a chart type
					// change.
					RD3Change(PRP_SWF);
				}
				libraryObj.setSerieType(Num, type);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SerieDualAxis: Returns if a serie is associated to this chart's DualY axis.
		// Arguments:
		//		Num - the serie number
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public bool SerieDualAxis(int Num) {
			if (libraryObj == null)
				return false;
			return libraryObj.getSerieDualYAxis(Num);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_SerieDualAxis: Sets if a serie is associated to this chart's DualY axis.
		// Arguments:
		//		Num - the serie number for which to set the information
		//		b - if the serie is associated to this chart's DualY axis
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_SerieDualAxis(int Num, bool set) {
			if (libraryObj != null) {
				bool actual_set = libraryObj.getSerieDualYAxis(Num);

				if (actual_set != set) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
					RD3Change(PRP_SWF);
				}
				libraryObj.setSerieDualYAxis(Num, set);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.LabelOrientation: Returns the orientation of the label.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int LabelOrientation() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getLabelOrientation();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_LabelOrientation: Sets the orientation of the label.
		// Arguments:
		//		orientation - label orientation
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_LabelOrientation(int orientation) {
			if (libraryObj != null) {
				int actual_orientation = libraryObj.getLabelOrientation();

				if (actual_orientation != orientation) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setLabelOrientation(orientation);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Height: Sets the height of this Graph.
		// Arguments:
		//		h - the height of this Graph.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public override void set_Height(int h) {
			if (Height != h) { 
				set_RD(true);
				RD3Change(PRP_FILE);
				RD3Change(PRP_CODE);
				RD3Change(PRP_MAP);
				// Height and width changes also send the new size ("ghe", "gwi") and redraw the
				// graph after the base size is stored.
				RD3Change(PRP_HEIGHT);
				base.set_Height(h);
				this.UpdateGraph(Parent.MainFrm); 
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Width: Sets the Width of this Graph.
		// Arguments:
		//		w - the Width of this Graph.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public override void set_Width(int w) {
			if (Width != w) { 
				set_RD(true);
				RD3Change(PRP_FILE);
				RD3Change(PRP_CODE);
				RD3Change(PRP_MAP);
				RD3Change(PRP_WIDTH);
				base.set_Width(w);
				this.UpdateGraph(Parent.MainFrm); 
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.VisualStyleSerie: Returns the kind of visual style used to draw this serie
		// Arguments:
		//		Num - the serie number that has to be looked up
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public int VisualStyleSerie(int Num) {
			if (libraryObj == null)
				return -1;
			return libraryObj.getSerieVisualStyle(Num);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_VisualStyleSerie: Sets the kind of visual style used to draw this serie.
		// Arguments:
		//		Num - the serie number for which to set the visual style
		//		visualStyle - kind of visual style used to draw this serie
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_VisualStyleSerie(int Num, int visualStyle) {
			if (libraryObj != null) {
				int actual_visualStyle = libraryObj.getSerieVisualStyle(Num);

				if (actual_visualStyle != visualStyle) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setSerieVisualStyle(Num, visualStyle);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.LegendVisible: Returns if this chart's legend is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool LegendVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getLegendVisible();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_LegendVisible: Sets if this chart's legend is visible.
		// Arguments:
		//		visibile - if this chart's legend is visible
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_LegendVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getLegendVisible();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setLegendVisible(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.LegendPosition: Returns the position of this chart's legend.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int LegendPosition() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getLegendPosition();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_LegendPosition: Sets the position of this chart's legend.
		// Arguments:
		//		posizione - the position of this chart's legend
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_LegendPosition(int posizione) {
			if (libraryObj != null) {
				// A redraw is flagged whenever the legend is currently hidden, even when the
				// position does not change.
				bool actual_visible = libraryObj.getLegendVisible();
				int actual_posizione = libraryObj.getLegendPosition();

				if ((!actual_visible) ||
					(actual_posizione != posizione)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				// Passing NONE hides the legend. Any other position makes it visible, so this
				// setter also drives visibility.
				bool visible = (posizione != NONE);
				libraryObj.setLegendVisible(visible);
				libraryObj.setLegendPosition(posizione);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.StackedChart: Returns if this is a stacked chart.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool StackedChart() {
			if (libraryObj == null)
				return false;
			return libraryObj.getStackedChart();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_StackedChart: Sets if this is a stacked chart.
		// Arguments:
		//		stacked - if this is a stacked chart
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_StackedChart(bool stacked) {
			if (libraryObj != null) {
				bool actual_stacked = libraryObj.getStackedChart();

				if (actual_stacked != stacked) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
					RD3Change(PRP_SWF);
				}
				libraryObj.setStackedChart(stacked);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Explosion: Returns the dimension of the Explosion of a slice of a Pie chart.
		// Arguments:
		//		section - the section of Pie chart
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public double Explosion(int section) {
			if (libraryObj == null)
				return 0;
			return libraryObj.getExplosion(section);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Explosion: Sets the dimension of the Explosion of a slice of a Pie chart.
		// Arguments:
		//		section - the section of Pie chart
		//		explosion - the dimension of the Explosion
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Explosion(int section, double explosion) {
			if (libraryObj != null) {
				double actual_explosion = libraryObj.getExplosion(section);

				if (actual_explosion != explosion) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setExplosion(section, explosion);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.ShowShapes: Returns if the shape of a serie of timeline chart is visible.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool ShowShapes() {
			if (libraryObj == null)
				return false;
			return libraryObj.getShowPoints();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_ShowShapes: Sets if the shape of a serie of timeline chart is visible.
		// Arguments:
		//		visibile - if the shape of a serie of timeline chart is visible
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_ShowShapes(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getShowPoints();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setShowPoints(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.LabelValuesVisible: Returns if the value label on each point is shown.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool LabelValuesVisible() {
			if (libraryObj == null)
				return false;
			return libraryObj.getShowValueLabel();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_LabelValuesVisible: Sets if the value label on each point is shown.
		// Arguments:
		//		visibile - if the value label on each point is shown
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_LabelValuesVisible(bool visibile) {
			if (libraryObj != null) {
				bool actual_visible = libraryObj.getShowValueLabel();

				if (actual_visible != visibile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setShowValueLabel(visibile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.TimePeriod: Returns the kind of visualisation of timeline chart.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int TimePeriod() {
			if (libraryObj == null)
				return -1;
			return libraryObj.getTimePeriod();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_TimePeriod: Sets the kind of visualisation of timeline chart.
		// Arguments:
		//		timePeriod - kind of visualisation of timeline chart
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_TimePeriod(int timePeriod) {
			if (libraryObj != null) {
				int actual_timePeriod = libraryObj.getTimePeriod();

				if (actual_timePeriod != timePeriod) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setTimePeriod(timePeriod);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Hyperlink: Returns if this Graph is sensitive to being clicked
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public bool Hyperlink() {
			if (libraryObj == null)
				return false;
			return libraryObj.getHyperlink();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Hyperlink: Sets if this Graph is sensitive to being clicked.
		// Arguments:
		//		cliccabile - if this Graph is sensitive to being clicked
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Hyperlink(bool cliccabile) {
			set_Hyperlink(cliccabile, false);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Hyperlink: Sets if this Graph is sensitive to being clicked.
		// Arguments:
		//		cliccabile	- if this Graph is sensitive to being clicked
		//		framework	- true if called by internal framework
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Hyperlink(bool cliccabile, bool framework) {
			if (libraryObj != null) {
				bool actual_cliccabile = libraryObj.getHyperlink();

				if (actual_cliccabile != cliccabile) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
					// Clickability also changes the "ena" attribute, and the same value is copied
					// to Enabled.
					RD3Change(PRP_ENABLED);
				}
				libraryObj.setHyperlink(cliccabile);
				Enabled = cliccabile;
				// Only JFreeChart redraws immediately, because its click map is baked into the
				// drawn image. Calls flagged as framework calls (set_Flags) skip the redraw.
				if ((libraryUsed == JFREECHART) && (!framework))
					UpdateGraph(Parent.MainFrm);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.OutputFormat: Returns the image format used to save the chart.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int OutputFormat(int format) {
			// The argument is ignored. The stored format is returned.
			return outputFormat;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_OutputFormat: Sets the image format used to save the chart.
		// Arguments:
		//		format - the image format used to save the chart
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_OutputFormat(int format) {
			if (outputFormat != format) {
				set_RD(true);
				RD3Change(PRP_FILE);
				RD3Change(PRP_CODE);
				RD3Change(PRP_MAP);
			}
			outputFormat = format;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getLibrary: Gets the current library used.
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public int getLibrary() {
			return libraryUsed;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.setLibrary: Sets the current library used.
		// Arguments:
		//		library - a constant representing the library that will be used.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void setLibrary(int library) {
			// The old library is kept so its settings can be copied onto the new one once it has
			// been created.
			IAGraphLibrary temp = libraryObj;

			if (library == JFREECHART) {
				libraryObj = new GraphLibraryJFreeChart();
			}
			if (library == FUSIONCHART) {
				libraryObj = new GraphLibraryFusionChart();
			}
			if (library == JQPLOT) {
				libraryObj = new GraphLibraryJQPlot();
			}
			if (library == CHARTJS) {
				libraryObj = new GraphLibraryChartJs();
			}
			if (library == GOOGLECHART) {
				libraryObj = new GraphLibraryGoogleChart();
			}
			if (library == OXYPLOT) {
				// The OxyWrapper assembly is loaded by its simple name at run time, so the program
				// still runs when it is not deployed.
				try {
					System.Reflection.Assembly myDll = System.Reflection.Assembly.LoadWithPartialName("OxyWrapper");
					object[] x = null;
					libraryObj = (IAGraphLibrary) myDll.CreateInstance("com.obrivia.ext.OxyWrapper",false,System.Reflection.BindingFlags.CreateInstance, null, null, null, x);
				}
				catch (Exception) {
					// On a load failure the library number is still recorded and libraryObj is
					// left null. UpdateGraph checks this pair to report a missing OxyWrapper.
					libraryUsed = library;
					libraryObj = null;
				}
			}
			// Every property that depends on the library is flagged, including "lib", so the
			// browser switches renderer.
			if (libraryObj != null) {
				set_RD(true);
				RD3Change(PRP_FILE);
				RD3Change(PRP_CODE);
				RD3Change(PRP_MAP);
				RD3Change(PRP_SWF);
				RD3Change(PRP_LIB);

				// libraryUsed is updated only after an instance exists (except in the OxyWrapper
				// failure case above).
				libraryUsed = library;

				// The new library needs the main entry point before it can draw or resolve paths.
				libraryObj.setMainFrm(MainFrm);

				// Settings carry over, so switching library keeps the title, axes, series and so
				// on.
				if (temp != null)
					copyFrom(temp,libraryObj);
			}
			else
				MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_ERROR, iGuid, Glb.CMSG_GEN_0107, "AGraph.setLibrary", "Unsupported library type");
		}
		//------------------------------------------------------------------------------------------
		// AGraph.setLibrary: Sets the current library used with an external library.
		// Arguments:
		//		libraryName - the path of this external library.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void setLibrary(string libraryName) {
			IAGraphLibrary temp = libraryObj;
			// The external variant flags all library properties up front and always sets
			// EXTLIBRARY.
			set_RD(true);
			RD3Change(PRP_FILE);
			RD3Change(PRP_CODE);
			RD3Change(PRP_MAP);
			RD3Change(PRP_SWF);
			RD3Change(PRP_LIB);
			
			libraryUsed = EXTLIBRARY;
			// The type name is looked up case-insensitively in the calling assembly.
			libraryObj = (IAGraphLibrary)System.Reflection.Assembly.GetCallingAssembly().CreateInstance(libraryName,true);
			libraryObj.setMainFrm(Parent.MainFrm);
			
			if (temp != null)
				copyFrom(temp, libraryObj);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getChartObject: Returns the chart object of the library used to draw the chart
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public object getChartObject() {
			if (libraryObj == null)
				return null;
			return libraryObj.getChartObject();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getGraphFile: Returns the graph file name used to view this Graph
		// Arguments: NONE.
		//------------------------------------------------------------------------------------------
		public string getGraphFile() {
			if (libraryObj == null)
				return "";
			return libraryObj.getGraphFile();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.setGraphFile: Sets the graph file name used to view this Graph for JFreeChart.
		// Arguments:
		//		GraphFile - the path of the jpeg or swf file that contains the graph
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void setGraphFile(string GraphFile) {
			if (libraryObj != null) {
				string actual_GraphFile = libraryObj.getGraphFile();

				if (!actual_GraphFile.Equals(GraphFile)) {
					set_RD(true);
					RD3Change(PRP_FILE);
					RD3Change(PRP_CODE);
					RD3Change(PRP_MAP);
				}
				libraryObj.setGraphFile(GraphFile);
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SetQuery: Sets the query and associated connection to use when rendering a graph connected to database.
		// Arguments:
		//	SQL		: The SQL string that specifies fields and data.
		//	CN		: The parent connection to use for the query.
		//	w		: The current WebEntryPoint instance.
		//  guid	: The guid to be set in the Diagnostics object.
		// Return Values:
		//	An integer value representing the success(OK) or failure of the execution.
		//------------------------------------------------------------------------------------------
		public int SetQuery(StringBuilder SQL,IDConnection CN,WebEntryPoint w,String guid) {
			QueryObj.SetQuery(SQL.ToString(), CN, w);
			QueryObj.iGuid = guid;
			return OK;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SetIMDBTable: Sets the IMDB table to use when rendering a graph connected to an IMDB table.
		// Arguments:
		//	TblIdx		: The IMDB table to use.
		// Return Values:
		//	An integer value representing the success(OK) or failure of the execution.
		//------------------------------------------------------------------------------------------
		public int SetIMDBTable(int TblIdx) {
			QueryObj.IMDBTable = TblIdx;
			return OK;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.UpdateGraph: Re-render the graph.
		// Arguments:
		//	w		: The current WebEntryPoint instance.
		// Return Values:
		//	An integer value representing the success(OK) or failure of the execution.
		//------------------------------------------------------------------------------------------
		public int UpdateGraph(WebEntryPoint w) {
			return UpdateGraph(w, false);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.UpdateGraph: Re-render the graph.
		// Arguments:
		//	w		: The current WebEntryPoint instance.
		//  flForceRequery : Force a data query.
		// Return Values:
		//	An integer value representing the success(OK) or failure of the execution.
		//------------------------------------------------------------------------------------------
		public int UpdateGraph(WebEntryPoint w, bool flForceRequery)
		{
			// Hidden or collapsed graphs are skipped and OK is returned, so no image is produced
			// until the graph is shown.
			if ((!Visible) || (Collapsed)) {
				w.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, Glb.CMSG_GEN_0072, "AGraph.UpdateGraph", "Graph " + GetCaption() + ": update not performed (the graph is either invisible, collapsed or not exposed)");
				return OK;
			}

			// Every exception raised while drawing is turned into a log entry and an error text
			// for the browser. The method always returns OK.
			try {
				if (IMDBDataSource == -1)
					UpdateGraphDB(w, iGuid, flForceRequery);
				else
					UpdateGraphIMDB(w, flForceRequery);
			}
			catch (Exception e) {
				// Message to be written in log file
				string errorTxt = "";
				// Message to be shown in IJWebRenderer window for localhost calls
				string errorHtmlLocalHost = "";
				// Message to be shown in IJWebRenderer window for remote calls
				string errorHtmlRemote = "";
				
				// A type initialisation failure is reported as the missing JCommon library.
				if (e is System.TypeInitializationException) {
					errorTxt = "Missing graphic library (file JCommon.dll not found in the application BIN directory)";
					errorHtmlLocalHost = "<br><br>Some graphic libraries are missing.<br><br>File jcommon.dll not found in the application BIN directory";
					errorHtmlRemote = "<br><br>Some graphic libraries are missing.<br><br>Contact the provider of the application and report this error";
				}
				else if ((e is System.IO.FileNotFoundException) || (e is System.DllNotFoundException)) {
					string fileName = "";
					if (e is System.IO.FileNotFoundException)
						fileName = ((System.IO.FileNotFoundException) e).FileName;
					else if (e is System.DllNotFoundException)
						fileName = ((System.DllNotFoundException) e).TypeName;
					// Keeps only the simple assembly name from a display name. For example
					// "vjslib, Version=..., Culture=neutral" becomes "vjslib".
					if (fileName.IndexOf(",") != -1)
						fileName = fileName.Substring(0, fileName.IndexOf(",")).Trim();
					// The comparison ignores case, so "VJSLib" matches too.
					if (string.Compare(fileName, "vjslib", true) == 0) {
						errorTxt = "J# framework not installed (you can download it from here: http://www.microsoft.com/downloads/details.aspx?familyid=f72c74b3-ed0e-4af8-ae63-2f0e42501be1&displaylang=en)";
						errorHtmlLocalHost = "<br><br>J# framework not installed.<br><br>You can download it from <a href=\"http://www.microsoft.com/downloads/details.aspx?familyid=f72c74b3-ed0e-4af8-ae63-2f0e42501be1&displaylang=en\" target=_new>here</a>";
						errorHtmlRemote = "<br><br>J# framework not installed";
					} else {
						errorTxt = "Missing graphic library (file " + fileName + ".dll not found in the application BIN directory)";
						errorHtmlLocalHost = "<br><br>Some graphic libraries are missing.<br><br>File " + fileName + ".dll not found in the application BIN directory";
						errorHtmlRemote = "<br><br>Some graphic libraries are missing.<br><br>Contact the provider of the application and report this error";
					}
				}
				else if ((libraryUsed == OXYPLOT) && (libraryObj == null)) {
					errorTxt = "Unable to load OxyWrapper.dll or some of its dependencies";
					errorHtmlLocalHost = "<br><br>Unable to load OxyWrapper.dll or some of its dependencies";
					errorHtmlRemote = "<br><br>Some graphic libraries are missing.<br><br>Contact the provider of the application and report this error";
				}
				else {
					errorTxt = "Internal error while creating image";
					errorHtmlLocalHost = "<br><br>Internal error while creating image.<br><br>" + e.Message;
					errorHtmlRemote = "<br><br>Internal error while creating image.<br><br>Contact the provider of the application and report this error";
				}
				if (errorTxt.Length > 0) {
					w.DTTObj.AddMsg(DTTEngine.DTTMSG_ERROR, iGuid, Glb.CMSG_GEN_0072, "AGraph.UpdateGraph", "Graph " + GetCaption() + ": " + errorTxt);
					w.DTTObj.AddException(iGuid, "AGraph.UpdateGraph", "", e);
				}
				if ((errorHtmlLocalHost.Length > 0) && (w.Request != null) && (w.Request.UserHostAddress.Equals("127.0.0.1")))
					GraErrTxt = errorHtmlLocalHost;
				else if (errorHtmlRemote.Length > 0)
					GraErrTxt = errorHtmlRemote;
				// A non-empty error text flags PRP_ERROR so "ger" is sent with the next
				// differences.
				if (GraErrTxt.Length > 0)
					RD3Change(PRP_ERROR);
			}
			return OK;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.UpdateGraphDB: Refreshes the data used to draw the graph, if it is connected to database.
		//  and then re-render the graphic.
		// Arguments:
		//	w		: The current WebEntryPoint instance.
		//	guidParent		: The guid to be set in the Diagnostics object.
		//  flRequery : Re-execute the query?
		// Return Values:
		//	Nothing
		//------------------------------------------------------------------------------------------
		private bool UpdateGraphDB(WebEntryPoint w, string guidParent, bool flRequery)
		{
			// A closed recordset always forces the query to run again.
			if (!QueryObj.RS.IsOpen())
				flRequery = true;
			// A change in query parameters also forces a requery.
			flRequery |= QueryObj.UpdateParam(w, flRequery);
			// The redraw flags are raised only when the requery actually finds data.
			if ((flRequery == true) && QueryObj.FindData(w, "Graph " + Code)) {
				// Something is different. Need a redraw
				set_RD(true);
				RD3Change(PRP_FILE);
				RD3Change(PRP_CODE);
				RD3Change(PRP_MAP);
			}
			// Drawing happens only when a redraw is pending or a requery was asked for. Otherwise
			// the previous file is kept.
			if ((iRD == true) || (flRequery == true)) {
				// No rows means an empty file name, so no image is shown and nothing is drawn.
				if (QueryObj.RS.RecordCount() == 0) {
					libraryObj.setGraphFile("");
					return true;
				}

				// The click URL prefix is stored, because copyFrom reuses it when the library
				// changes.
				prefix = w.UrlFor(Glb.ITEM_GRAPH_CLICK);

				libraryObj.setUrlString(prefix, FrIndex, Parent.FormIdx);
				libraryObj.setOutputFormat(outputFormat);

				// Each draw writes to a new random name "GRA" plus a number from 0 to 2147483647
				// in the temp folder, so a browser never gets a cached old image.
				libraryObj.setGraphFile(w.TempPath() + System.IO.Path.DirectorySeparatorChar + "GRA" + (int)(Glb.Random.NextDouble() * 2147483647.0));

				int w1 = Width;
				int h1 = Height;
				// With RD3 the drawing area is 4 pixels smaller in each direction. For example
				// 300x200 becomes 296x196.
				if (w.ParamsObj().UseRD3) {
					w1 -= 4;
					h1 -= 4;
				}
				// A size of 4 or less under RD3, or a zero or negative size, skips drawing but
				// keeps the new file name.
				if ((w1 > 0) && (h1 > 0)) {
					libraryObj.drawGraph(QueryObj.RS, w1, h1, outputFormat);
					string fileName = libraryObj.getGraphFile();
					// The drawn file is registered as a temp file of the request.
					if (fileName.Length > 0)
						w.TempFiles.Add(fileName);
				}
			}
			return true;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.UpdateGraphIMDB: Refreshes the data used to draw the graph, if it is connected to IMDB,
		//  and then re-render the graphic.
		// Arguments:
		//	w		:	The current WebEntryPoint instance.
		//  flRequery : Re-execute the query?
		// Return Values:
		//	Nothing
		//------------------------------------------------------------------------------------------
		private bool UpdateGraphIMDB(WebEntryPoint w, bool flRequery)
		{
			IMDBObj idb = Parent.IMDB;

			// A cursor move in the source table counts as a change and forces a redraw.
			if (idb.TblModified(IMDBDataSource, 1) == true)
				flRequery = true;
			if (flRequery == true) {
				// Something is different. Need a redraw
				set_RD(true);
				RD3Change(PRP_FILE);
				RD3Change(PRP_CODE);
				RD3Change(PRP_MAP);
			}
			if ((iRD == true) || (flRequery == true)) {
				// An empty IMDB table clears the file name, the same way an empty recordset does.
				if (idb.TblNumRows(IMDBDataSource) == 0) {
					libraryObj.setGraphFile("");
					return true;
				}

				prefix = w.UrlFor(Glb.ITEM_GRAPH_CLICK);

				libraryObj.setUrlString(prefix, FrIndex, Parent.FormIdx);
				libraryObj.setOutputFormat(outputFormat);

				libraryObj.setGraphFile(w.TempPath() + System.IO.Path.DirectorySeparatorChar + "GRA" + (int)(Glb.Random.NextDouble() * 2147483647.0));

				int w1 = Width;
				int h1 = Height;
				if (w.ParamsObj().UseRD3) {
					w1 -= 4;
					h1 -= 4;
				}
				if ((w1 > 0) && (h1 > 0)) {
					// Same flow as the database path, but data is read from the IMDB table given
					// by IMDBDataSource.
					libraryObj.drawGraph(idb, IMDBDataSource, w1, h1, outputFormat);
					string fileName = libraryObj.getGraphFile();
					if (fileName.Length > 0)
						w.TempFiles.Add(fileName);
				}
			}
			return true;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SelectPoint: Select a data point.
		// Arguments:
		//	nPoint	: The index of the point to select.
		//  IMDB	: The instance of the current IMDB database.
		//  w		: The current WebEntryPoint instance.
		// Return Values:
		//	Nothing
		//------------------------------------------------------------------------------------------
		public void SelectPoint(int nPoint, IMDBObj IMDB, WebEntryPoint w) 
		{
			// Graphs fed by a query let the query object select the row.
			if (IMDBDataSource == -1) {
				QueryObj.SelectRow(nPoint, IMDB, w);
				return;
			}
			// Points are 1-based. The cursor moves to the first row and then nPoint-1 rows on, so
			// point 1 is the first row and 0 or less also stays on the first row.
			IMDB.TblMoveFirst(IMDBDataSource, 0);
			for (int i = 1; i < nPoint; i++)
				IMDB.TblMoveNext(IMDBDataSource, 0);
			// Copies field j of the selected row into field j of the table in QueryObj.IMDBTable,
			// which is assumed to have at least as many fields.
			for (int j = 0; j < IMDB.TblNumField(IMDBDataSource); j++)
				IMDB.set_Value(QueryObj.IMDBTable, j, 0, IMDB.Value(IMDBDataSource, j, 0));
		}
		//------------------------------------------------------------------------------------------
		// AGraph.Render: Renders this Graph
		// Invoked By: WebForm.Render()
		// Arguments: 
		//	w		: The web entry point of the current execution thread.
		//	pForm	: The form within which the widget has to be rendered.
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public override void Render(WebEntryPoint w, WebForm pForm)
		{
			if (libraryObj != null) {
				libraryObj.Render(w, GraphCode);
				// Redraw state is cleared once the library has produced its output.
				ResetRD();
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Legenda: Sets if the legend has to be shown and its position.
		// Arguments:
		//		legenda - the position of this chart's legend
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Legenda(int legenda) {
			// Compatibility with version 5
			if (legenda == NONE)
				set_LegendVisible(false);
			else
			{
                // Shows the legend first, then places it. set_LegendPosition would also make it
                // visible.
                set_LegendVisible(true);
				set_LegendPosition(legenda); 
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_Flags: Sets the chart flags.
		// Arguments:
		//		flags - the flag settings to be used
		// Return Values: NONE.
		//------------------------------------------------------------------------------------------
		public void set_Flags(int flags) {
			// Compatibility with version 5
			set_AxisXVisible((flags & FL_GRH_SHOWXAXIS) > 0);
			// A flag that is not set hides the matching axis or grid. Every call sets all four,
			// not just the flags it contains.
			set_AxisYVisible((flags & FL_GRH_SHOWYAXIS) > 0);
			set_GridXVisible((flags & FL_GRH_SHOWGRIDX) > 0);
			// FL_GRH_TOOLTIP is not read here.
			set_GridYVisible((flags & FL_GRH_SHOWGRIDY) > 0);
			// Compatibility with version 5
			set_Hyperlink((flags & FL_GRH_ACTIVE) > 0,true);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getFont: Converts a font string into a System.Drawing.Font object
		// Arguments:
		//		fontString - the font string to convert
		// Return Values: The font created from the given font string
		//------------------------------------------------------------------------------------------
		public static System.Drawing.Font getFont(string fontString) {
			try {
                // Expected form is "name,style,size", for example "Arial,BI,10". Any other number
                // of parts gives the system default font.
                string[] elements = fontString.Split(new char[] { ',' });
				if (elements.Length == 3) {
					FontStyle style = FontStyle.Regular;

					// Order matters: "BI" is tested last so it wins over the plain "B" and "I"
					// checks. S and U are then added anywhere in the text. For example "BIU" gives
					// Bold, Italic and Underline.
					if (elements[1].StartsWith("B"))
						style = FontStyle.Bold;
					if (elements[1].StartsWith("I"))
						style = FontStyle.Italic;
					if (elements[1].StartsWith("BI"))
						style = FontStyle.Bold | FontStyle.Italic;
					if (elements[1].Contains("S"))
						style |= FontStyle.Strikeout;
					if (elements[1].Contains("U"))
						style |= FontStyle.Underline;

					// The size must be a whole number. "10.5" fails to parse and the catch returns
					// the default font.
					return new Font(elements[0], (float) int.Parse(elements[2]), style);
				} else
                    return SystemFonts.DefaultFont;
			} catch (Exception) {
                return SystemFonts.DefaultFont;
			}
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getColor: Converts a color integer into a System.Drawing.Color
		// Arguments:
		//		color - an int representing a color
		// Return Values: The color created from the given integer
		//------------------------------------------------------------------------------------------
		public static System.Drawing.Color getColor(int color) {
			return getColor(color, 255);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getColor: Converts a color integer into a System.Drawing.Color
		// Arguments:
		//		color - an int representing a color
		//		opacity - the alpha value of the color
		// Return Values: The color created from the given integer
		//------------------------------------------------------------------------------------------
		public static System.Drawing.Color getColor(int color, int opacity) {
			// -1 means fully transparent white.
			if (color == -1)
				return System.Drawing.Color.FromArgb(0, 255, 255, 255);
			else
				return System.Drawing.Color.FromArgb(opacity, color & 0xff, (color & 0xff00) >> 8, (color & 0xff0000) >> 16);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.FireGraphClick: Called when user click on a graph element
		// Invoked By: WebEntryPoint.Execute()
		// Arguments:
		//		Point - the point that was clicked on
		//		w - the current WebEntryPoint instance
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		public void FireGraphClick(string Point, WebEntryPoint w) {
			int pointNum = 0;
			int seriesNum = 0;

			// The point code skips its first character, reads the series from characters 1-2,
			// skips character 3 and reads the point from the rest. For example "S01_5" gives
			// series 1, point 5. Shorter codes or non-digits throw.
			seriesNum = int.Parse(Point.Substring(1, 2));
			pointNum = int.Parse(Point.Substring(4));
			// Selects the row before the form handler runs, so the handler sees the clicked record
			// as current.
			SelectPoint(pointNum, Parent.IMDB, w);
			
			w.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, Glb.CMSG_GEN_0108, "AGraph.FireGraphClick","Graph " + ToString() + ": Fire GraphClick event");
			
			Parent.OnGraphClick(this, new IDVariant((long)seriesNum), new IDVariant((long)pointNum));
		}
		//------------------------------------------------------------------------------------------
		// AGraph.copyFrom: Copy all the values of the source library to the destination one
		// Arguments:
		//		source - the source library
		//		destination - the destination library
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		public void copyFrom(IAGraphLibrary source, IAGraphLibrary destination) {
			destination.setTitle(source.getTitle());
			destination.setChartType(source.getChartType());
			destination.setNumSeries(source.getNumSeries());
			destination.setLegendVisible(source.getLegendVisible());
			destination.setLegendPosition(source.getLegendPosition());
			destination.setBorderVisible(source.getBorderVisible());
			destination.setAlpha(source.getAlpha());
			destination.setTooltipsVisible(source.getTooltipsVisible());
			destination.setOrientation(source.getOrientation());
			destination.setShowPoints(source.getShowPoints());
			destination.setShowValueLabel(source.getShowValueLabel());
			destination.setTimePeriod(source.getTimePeriod());
			// The URL is rebuilt from this graph's stored prefix, not read from the source
			// library.
			destination.setUrlString(prefix, FrIndex, Parent.FormIdx);
			destination.setHyperlink(source.getHyperlink());
			destination.setVisualStyleChart(source.getVisualStyleChart());
			destination.setStackedChart(source.getStackedChart());

			destination.setLabelXAxis(source.getLabelXAxis());
			destination.setVisualStyleXAxis(source.getVisualStyleXAxis());
			destination.setLabelOrientation(source.getLabelOrientation());
			destination.setXAxisVisible(source.getXAxisVisible());
			// Fixed ranges are copied only when the source is not auto-ranging. Otherwise the
			// destination keeps its own default.
			if (!source.AutoRangeX())
				destination.setRangeX(source.minValueX(), source.maxValueX());
			destination.setXGridVisible(source.getXGridVisible());

			destination.setLabelYAxis(source.getLabelYAxis());
			destination.setVisualStyleYAxis(source.getVisualStyleYAxis());
			destination.setYAxisVisible(source.getYAxisVisible());
			if (!source.AutoRangeY())
				destination.setRangeY(source.minValueY(), source.maxValueY());
			destination.setYGridVisible(source.getYGridVisible());

			destination.setVisualStylePieGraph(source.getVisualStylePieGraph());
			destination.setPercentVisible(source.getPercentVisible());

			string fileName = source.getGraphFile();
			// The extension is removed so the new library can append its own format. For example
			// "GRA123.png" becomes "GRA123".
			if (fileName.LastIndexOf('.') != -1)
				fileName = fileName.Remove(fileName.LastIndexOf('.'));
			destination.setGraphFile(fileName);

			// Series are numbered from 1 to getNumSeries(). The series count is copied earlier, so
			// the destination already has room for them.
			for (int i = 1; i <= source.getNumSeries(); i++)
				destination.setSerieLabel(i, source.getSerieLabel(i));

			for (int i = 1; i <= source.getNumSeries(); i++)
				destination.setExplosion(i, source.getExplosion(i));

			for (int i = 1; i <= source.getNumSeries(); i++)
				destination.setSerieVisualStyle(i, source.getSerieVisualStyle(i));

			for (int i = 1; i <= source.getNumSeries(); i++)
				destination.setSerieType(i, source.getSerieType(i));

			// Dual-axis settings are copied after the series types.
			destination.setDualYAxisVisible(source.getDualYAxisVisible());
			destination.setDualLabelYAxis(source.getDualLabelYAxis());

			for (int i = 1; i <= source.getNumSeries(); i++)
				destination.setSerieDualYAxis(i, source.getSerieDualYAxis(i));
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getWebFileName: Returns the file name of the image needed to show the chart in a web page
		// Arguments:
		//		w - the web entry point object
		// Return Values: the file name of the image needed to show the chart in a web page
		//------------------------------------------------------------------------------------------
		public string getWebFileName(WebEntryPoint w) {
			// Updates without forcing a requery, so a file is drawn only when a redraw is pending
			// or the data is new.
			if (libraryObj != null) {
				if (IMDBDataSource == -1)
					UpdateGraphDB(w, iGuid, false);
				else
					UpdateGraphIMDB(w, false);
				return libraryObj.getGraphFile();
			}
			return "";
		}
		//------------------------------------------------------------------------------------------
		// AGraph.GetRD3Name: Returns the RD3 name of this object
		// Invoked By: ARD3Object.RD3RenderDifferences()
		// Arguments: NONE
		// Return Values: the RD3 name of this object
		//------------------------------------------------------------------------------------------
		internal override string GetRD3Name() {
			return "gra";
		}
		//------------------------------------------------------------------------------------------
		// AGraph.RD3Change: Tell RD3 that a given property has been changed
		// Invoked By: Properties of this object and child objects
		// Arguments:
		//		idx - the index of the property that has to be set as changed
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		internal void RD3Change(int idx) {
			RD3Change(idx, true);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.RD3Change: Tell RD3 that a given property has been changed
		// Invoked By: Properties of this object and child objects
		// Arguments:
		//		idx - the index of the property that has to be set as changed
		//		value - the value of the property that has to be set as changed
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		internal void RD3Change(int idx, bool value) {
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.RD3RenderDifferences: Fills the inputted XML node with the new values of changed properties
		// Invoked By: GenAppServer.PreparePage()
		// Arguments:
		//		mynode - the already initialized node (or null) with a changes XML tag as name
		//		pnode - the XML node inside which we will have to append the information
		//		fulltree - indicates if we need to add the XML tags for all the properties
		// Return Values: the inputted node modified to host all the new values of changed properties
		//------------------------------------------------------------------------------------------
		internal override XMLNode RD3RenderDifferences(XMLNode mynode, XMLNode pnode, bool fulltree) {
			// Captures RD3Changed before the base call and before this method clears it, so a
			// change to this object alone still counts as a child change when the return value is
			// decided.
			bool is_child_changed = RD3Changed;
			// The base class may create the "chg" node itself. If it does, that node is reused
			// below instead of adding a second one.
			XMLNode n = base.RD3RenderDifferences(mynode, pnode, fulltree);
			if (mynode == null)
				mynode = n;
			is_child_changed |= (n != null);
			// A "chg" node is created here only when the base added none and one of this graph's
			// own properties is flagged. The node carries the RD3 identifier so the browser can
			// match it.
			if ((mynode == null) && RD3Changed) {
				mynode = pnode.AddNewElement("chg");
				mynode.SetAttribute("id", GetRD3Ident());
				n = mynode;
			}
			// With fulltree every property index is written, whatever its flag. Otherwise only the
			// flagged ones are written. Flags are cleared afterwards in both cases, so each change
			// is sent once.
			if (fulltree || RD3Changed) {
				for (int i = 0; i < RD3PropChg.Length; i++)
					if (RD3PropChg[i] || fulltree)
						SetRD3Property(i, mynode, fulltree);
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}
			if (fulltree) {
				// The click setting is sent only when it differs from 7, the value it starts with.
				// The animation setting is sent only when it has been assigned.
				if (ClickEventDef != 7)
					mynode.SetAttribute("clk", ClickEventDef.ToString());
				if (ShowAnimationDef != null)
					mynode.SetAttribute("sha", ShowAnimationDef);
			}
			// Clears the redraw state after the differences are built. Render does the same after
			// drawing.
			ResetRD();
			// Returns null when neither this graph nor the base produced changes, so the caller
			// adds nothing for this object.
			if (!is_child_changed)
				return null;
			return n;
		}
		//------------------------------------------------------------------------------------------
		// AGraph.SetRD3Property: Fills the inputted XML node with the new values of a given property and
		//	clear the property* RD flags
		// Invoked By: AGraph.RD3RenderDifferences()
		// Arguments:
		//		idx - the index of the property
		//		t - the XML node inside which we will have to set the information
		//		nodef - no default values set if true
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		private void SetRD3Property(int idx, XMLNode t, bool nodef) {
			switch (idx) {
			case PRP_LIB:
				t.SetAttribute("lib", this.getLibrary().ToString()); break;
			case PRP_ENABLED:
				t.SetAttribute("ena", Enabled ? "1" : "0"); break;
			case PRP_FILE:
				// Sends the image path as a URL relative to the application.
				t.SetAttribute("fil", Glb.ToRelativeUrl(MainFrm, libraryObj.getGraphFile())); break;
			case PRP_CODE:
				// The form index is appended so the same graph code on different forms gives
				// distinct ids. The map below uses the same id.
				t.SetAttribute("cod", GraphCode + "_" + Parent.FormIdx); break;
			case PRP_MAP:
				try {
					// Building the click map may need the JFreeChart support libraries. Any
					// failure is reported as the missing JCommon library.
					t.SetAttribute("map", libraryObj.getImageMap(GraphCode + "_" + Parent.FormIdx));
				}
				catch (Exception e) {
  				    //libreria mancante
					MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_ERROR, iGuid, Glb.CMSG_GEN_0072, "AGraph.UpdateGraph", "Graph " + GetCaption() + ": Missing graphic library (file JCommon.dll not found in the application BIN directory)");
					MainFrm.DTTObj.AddException(iGuid, "AGraph.UpdateGraph", "", e);
					if (MainFrm.Request.UserHostAddress.Equals("127.0.0.1"))
                        GraErrTxt = "<br><br>Some graphic libraries are missing.<br><br>File jcommon.dll not found in the application BIN directory";
					else
						GraErrTxt = "<br><br>Some graphic libraries are missing.<br><br>Contact the provider of the application and report this error";
					// Flags the error attribute. If PRP_ERROR was already passed in this loop, it
					// goes out with the next set of differences.
					RD3Change(PRP_ERROR);
				}
				break;
			case PRP_SWF:
				// "swf" is written only for the Flash-based library. For all others the flag
				// produces no attribute.
				if (libraryObj is GraphLibraryFusionChart)
					t.SetAttribute("swf", ((GraphLibraryFusionChart) libraryObj).GetFlashFileName());
				break;
			case PRP_HEIGHT:
				t.SetAttribute("ghe", Height.ToString()); break;
			case PRP_WIDTH:
				t.SetAttribute("gwi", Width.ToString()); break;
			case PRP_ERROR:
				// An empty or unset error text writes no attribute.
				if ((GraErrTxt != null) && (GraErrTxt != ""))
					t.SetAttribute("ger", GraErrTxt);
				break;
			case PRP_EDIT:
				// Sent once after ShowEditor, because the flag is cleared with the others; a full
				// tree without it leaves the editor closed.
				if (RD3PropChg[PRP_EDIT])
					t.SetAttribute("ged", "1");
				break;
			}
		}

		// Quando si ridimensiona l'immagine dovremmo perdere le proporzioni
		// Quando si ridimensiona il grafico, occorre far si che crei una nuova immagine
		internal override void RD3Resize(int w, int h, string t) {
			// The size reported by the browser is stored directly, without the set_Height path, so
			// it is not echoed back as a setter change.
			Height = h;
			Width = w;
			RD3Change(PRP_HEIGHT);
			RD3Change(PRP_WIDTH);
			RD3Change(PRP_MAP);
			// Resizing forces a requery and a redraw, so the image is built at the new size
			// instead of being stretched.
			UpdateGraph(MainFrm, true);
			base.RD3Resize(w,h,t);
		}

		// Quando alla webform sono associati eventi Mouse
		internal override bool RD3RawClick(int btn, int x, int y, int xb, int yb, bool dbl, XMLNode node) {
			String s = node.GetAttribute("par4");
			int seriesNum = -1;
			int pointNum = -1;
			// An empty "par4" means the click missed every data point. Series and point are then
			// passed as -1.
			if (s != "") {
				// Same code layout as in FireGraphClick: series in characters 1-2, point from
				// character 4 on.
				seriesNum = Int32.Parse(s.Substring(1, 2));
				pointNum = Int32.Parse(s.Substring(4));
			}

			IDVariant res = new IDVariant();
			if (MainFrm != null) {
				String s1 = dbl ? "OnMouseDoubleClick" : "OnMouseClick";
				// The diagnostics request name and the log entry are written only when a main
				// entry point exists.
				MainFrm.DTTObj.SetRequestName
					(s1,"Graph" + Code + " " + s1, 10);
				MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_INFO, iGuid, Glb.CMSG_GRA_0205,
					"Graph." + s1,
					"Graph " + Code + ": firing event " + s1);
			}

			if (dbl)
				Parent.OnMouseDoubleClick(this, new IDVariant((long)btn), new IDVariant((long)x), new IDVariant((long)y), new IDVariant((long)xb), new IDVariant((long)yb), new IDVariant((long)seriesNum), new IDVariant((long)pointNum), res);
			else
				Parent.OnMouseClick(this, new IDVariant((long)btn), new IDVariant((long)x), new IDVariant((long)y), new IDVariant((long)xb), new IDVariant((long)yb), new IDVariant((long)seriesNum), new IDVariant((long)pointNum), res);
			// Returns the handler's result flag to the caller.
			return res.isTrue();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.GraphOptions: returns a string containing all the 'free' options
		// Arguments: NONE.
		// Return Values: the string containing the free options
		//------------------------------------------------------------------------------------------
		public string GraphOptions() {
			return libraryObj.GraphOptions();
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_GraphOptions: sets a string containing all the 'free' options
		// Arguments:
		//		options - the string containing the free options
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		public void set_GraphOptions(string options) {
			set_GraphOptions(options, false);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.set_GraphOptions: sets a string containing all the 'free' options
		// Arguments:
		//		options - the string containing the free options
		//		skipChange - do not set the flag for a possible redraw of the chart
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		public void set_GraphOptions(string options, bool skipChange) {
			// The options always go to the library. Unless skipChange is set, only the image file
			// is flagged, not the code or the map.
			libraryObj.set_GraphOptions(options);
			if (skipChange) // do not set the flag for a possible redraw
				return;
			set_RD(true);
			RD3Change(PRP_FILE);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.ShowEditor: Set the graph to show the editor
		// Arguments: NONE.
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		public void ShowEditor() {
			// Only flags the editor attribute. The graph is not redrawn.
			RD3Change(PRP_EDIT);
		}
		//------------------------------------------------------------------------------------------
		// AGraph.getChartTypeCode: Retuns the number of a chart type, given its name
		// Arguments:
		//		chartTypeName - the name of the chart type
		// Return Values: NONE
		//------------------------------------------------------------------------------------------
		public int getChartTypeCode(string chartTypeName) {
			return libraryObj.getChartTypeCode(chartTypeName);
		}
	}
}
