/*
 * Builds a Chart.js configuration as JSON text from tabular data and a set of chart settings.
 * Callers first size the series with setNumSeries, adjust labels, types, colours, ranges and
 * visual styles through the setters, then call drawGraph with a row set or an IMDB table.
 * drawGraph loads the first column as the X labels and the following columns as one value list per
 * series. CreateJS then walks those lists together with the stored settings and the
 * WebEntryPoint's visual styles, and stores the result so getGraphFile can read it back. All state
 * lives in instance fields, so one instance describes one chart at a time.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text;
namespace com.obrivia.ids
{
	/// <summary>
	/// Implements IAGraphLibrary. Most members are plain getters and setters over the fields below;
	/// only the data loaders and CreateJS combine them.
	/// </summary>
	public class GraphLibraryChartJs : IAGraphLibrary
	{
		/// <summary>
		/// Chart type codes accepted by setChartType and setSerieType. getChartTypeName turns them
		/// into Chart.js type names, and a code without a case there, such as LINE_3D, gives an
		/// empty name.
		/// </summary>
		private const int CHART_BAR=1;
		private const int LINE_3D=2;
		private const int CHART_LINE=3;
		private const int CHART_PIE=5;
		private const int CHART_DOUGHNUT=7;
		private const int CHART_SCATTER=11;
		private const int CHART_RADAR=13;
		private const int CHART_POLAR=14;
		private const int CHART_BUBBLE=15;

		/// <summary>
		/// HORIZONTAL and VERTICAL are the bar orientations read by getChartTypeName. LEFT to
		/// BOTTOM are the legend positions read by getLegendPositionName, which turns any other
		/// value into "none".
		/// </summary>
		private const int HORIZONTAL=0;
		private const int VERTICAL=1;

		private const int LEFT=2;
		private const int CTOP=3;
		private const int RIGHT=4;
		private const int BOTTOM=5;

		/// <summary>
		/// DBO_OK means success, and IMDB_BAD_TBL_DEF means a data source has fewer than series+1
		/// columns. ERROR is the level passed to AddMsg when the data types do not fit the chart.
		/// </summary>
		private const int DBO_OK=40;
		private const int IMDB_BAD_TBL_DEF=41;
		private const int ERROR=1;

		/// <summary>
		/// Indices passed to the VisAttrObj colour, font, border and flag lookups.
		/// GRAPH_SHOW_VALUES is tested as a bit mask against Flags().
		/// </summary>
		private const int FAXIS=1;
		private const int MAXIS=2;
		private const int AXIS_X=1;
		private const int GRAPH_TITLE=2;
		private const int GLEGEND=3;
		private const int BOXCOLOR=4;
		private const int GRAPH_BACKGROUND=6;
		private const int GLOBAL=7;
		private const int AXIS_X_TITLE=19;
		private const int AXIS_Y_TITLE=19;
		private const int MGRAPH_FONT=2;
		private const int MGRAPH_LEGEND=3;
		private const int AXIS_TITLE=6;
		private const int GLOBAL_BORDER=1;
		private const int NO_BORDER=1;
		private const int GRAPH_SHOW_VALUES=131072;

		/// <summary>
		/// IMDB field type codes that getIMDBDatatype translates into the type names CreateJS and
		/// checkDataType compare.
		/// </summary>
		private const int IMD_INT=1;
		private const int IMD_ARRAY=2;
		private const int IMD_NUMBER=3;
		private const int IMD_CURRENCY=4;
		private const int IMD_DATE=6;
		private const int IMD_TIME=7;
		private const int IMD_TIME_STAMP=8;
		private const int IMD_BOOL=11;

		/// <summary>
		/// Holds the generated JSON text after drawGraph, not a path. It becomes empty when
		/// CreateJS rejects the data types.
		/// </summary>
		public string GraphFile="";
		public string ChartJS;
		private WebEntryPoint w=null;
		public int IMDBDataSource=-1;
		/// <summary>
		/// Number of Y series. setNumSeries keeps it equal to the lengths of yValues and
		/// seriesDataType, and the loaders read exactly this many value columns.
		/// </summary>
		public int series=1;
		private string prefixString="";
		private int frame=1;

		private string titolo="";
		private string sottotitolo="";
		/// <summary>
		/// No type code matches 42, so unless setChartType is called the emitted "type" is an empty
		/// string.
		/// </summary>
		private int tipoGrafico=42;
		private bool asseXVisibile=true;
		private string asseXLabel="";
		private bool asseYVisibile=true;
		private string asseYLabel="";
		private string dualAsseYLabel="";
		private bool LegendaVisibile=true;
		private int posizioneLegenda=BOTTOM;
		private bool bordoVisibile=true;
		private double trasparenza=1;
		private bool visibilitàPunti=true;
		private bool tooltips=true;
		private int orientation=VERTICAL;

		/// <summary>
		/// Series labels. The array's length is what getNumSeries reports, and it is null until
		/// setNumSeries runs.
		/// </summary>
		internal String[] ColLabels;
		internal int[] SeriesTypes;
		internal bool[] SeriesDualYAxis;

		private bool autoRangeY=true;
		private bool autoRangeX=true;
		private bool dualAutoRangeY=true;

		/// <summary>
		/// X values in row order. Each yValues list holds one entry per X value for its series, so
		/// index i in every list belongs to the same row.
		/// </summary>
		private System.Collections.ArrayList xValues=new System.Collections.ArrayList();
		private string xDataType="";
		private System.Collections.ArrayList[] yValues=new System.Collections.ArrayList[1]{new System.Collections.ArrayList()};
		/// <summary>
		/// Type name per series from getChartDataType or getIMDBDatatype. It decides whether
		/// CreateJS quotes a value.
		/// </summary>
		private string[] seriesDataType=new string[1];

		private int formIdx=0;
		internal bool graficoMisto=false;
		internal bool graficoMisto3D=false;
		private int timePeriod=2;
		/// <summary>
		/// At -1 no cutout is emitted; only values above -1 reach cutoutPercentage, and only for
		/// doughnuts.
		/// </summary>
		private double ringHole=-1;
		/// <summary>
		/// Raw JSON text; when non-empty it replaces the whole generated options object.
		/// </summary>
		private string options="";

		private bool dualAsseYVisibile=false;
		/// <summary>
		/// -1 means no visual style. Any other value is looked up in the WebEntryPoint's
		/// VisualStyleList during CreateJS.
		/// </summary>
		private int visualStyleGrafico=-1;
		private int visualStyleAsseX=-1;
		private int visualStyleAsseY=-1;
		private int visualStyleAsseYDuale=-1;
		private int visualStylePieGraph=-1;
		private System.Collections.Hashtable explosions;
		internal bool mostraValori=false;
		private bool hyperlink=false;

		private int direzioneLabel=HORIZONTAL;
		private bool showPercentValues=false;
		private bool showYGrid=false;
		private bool showXGrid=false;

		private double MinValueX=0;
		private double MaxValueX=0;

		private double MinValueY=0;
		private double MaxValueY=0;

		private double dualMinValueY=0;
		private double dualMaxValueY=0;

		private bool stackedCharts=false;
		/// <summary>
		/// -1 per series means no style. setNumSeries creates this array, so setSerieVisualStyle
		/// needs that call first.
		/// </summary>
		private int[] seriesVisualStyle;
		/// <summary>
		/// One colour list per series. It starts as a single empty list until setNumSeries fills
		/// every series with the 30 default colours.
		/// </summary>
		private System.Collections.ArrayList[] serieColors= new System.Collections.ArrayList[]{ new System.Collections.ArrayList() };
		/// <summary>
		/// Set by setSerieColors; only the bubble branch of CreateJS checks it.
		/// </summary>
		private bool serieColorsCustom=false;

		public int width=800;
		public int heigth=600;

		public virtual void setTitleandSubtitle(string nome,string descrizione)
		{
			titolo=nome;
			sottotitolo=descrizione;
		}

		public virtual string getSubtitle()
		{
			return sottotitolo;
		}

		public virtual void setTitle(string titolo)
		{
			this.titolo=titolo;
		}

		public virtual string getTitle()
		{
			return titolo;
		}

		public virtual void setChartType(int tipo)
		{
			tipoGrafico=tipo;
		}

		public virtual int getChartType()
		{
			return tipoGrafico;
		}

		public virtual void setXAxisVisible(bool visibile)
		{
			asseXVisibile=visibile;
		}

		public virtual bool getXAxisVisible()
		{
			return asseXVisibile;
		}

		public virtual void setLabelXAxis(string label)
		{
			asseXLabel=label;
		}

		public virtual string getLabelXAxis()
		{
			return asseXLabel;
		}

		public virtual void setVisualStyleXAxis(int visualStyle)
		{
			visualStyleAsseX=visualStyle;
		}

		public virtual int getVisualStyleXAxis()
		{
			return visualStyleAsseX;
		}

		public virtual void setYAxisVisible(bool visibile)
		{
			asseYVisibile=visibile;
		}

		public virtual bool getYAxisVisible()
		{
			return asseYVisibile;
		}

		public virtual void setLabelYAxis(string label)
		{
			asseYLabel=label;
		}

		public virtual string getLabelYAxis()
		{
			return asseYLabel;
		}

		public virtual void setVisualStyleYAxis(int visualStyle)
		{
			visualStyleAsseY=visualStyle;
		}

		public virtual int getVisualStyleYAxis()
		{
			return visualStyleAsseY;
		}

		public virtual void setVisualStyleDualYAxis(int visualStyle)
		{
			visualStyleAsseYDuale=visualStyle;
		}

		public virtual int getVisualStyleDualYAxis()
		{
			return visualStyleAsseYDuale;
		}

		public virtual void  setDualYAxisVisible(bool visible)
		{
			dualAsseYVisibile=visible;
		}

		public virtual bool getDualYAxisVisible()
		{
			return dualAsseYVisibile;
		}

		public virtual void setDualLabelYAxis(string label)
		{
			dualAsseYLabel=label;
		}

		public virtual string getDualLabelYAxis()
		{
			return dualAsseYLabel;
		}

		public virtual void setVisualStyleChart(int visualStyle)
		{
			visualStyleGrafico=visualStyle;
		}

		/**
		 * Metodo: getVisualStyleChart
		 * @Return
		 */

		public virtual int getVisualStyleChart()
		{
			return visualStyleGrafico;
		}

		/// <summary>
		/// serieNum is 1-based. That series' list is replaced by the string form of each entry.
		/// serieColorsCustom turns on for the whole chart, which makes bubble points use these
		/// colours instead of the visual style's box colour.
		/// </summary>
		public virtual void setSerieColors(int serieNum,IDArray colors)
		{
			serieColors[serieNum-1].Clear();
			ArrayList colorArray=colors.GetNative();
			for(int i=0; i<colorArray.Count; i++){
				serieColors[serieNum-1].Add(colorArray[i].ToString());
			}
			serieColorsCustom=true;
		}

		/// <summary>
		/// Builds a new IDArray from the stored strings; adding to or removing from it does not
		/// change the series' colour list.
		/// </summary>
		public virtual IDArray getSerieColors(int serieNum)
		{
			IDArray colors=new IDArray();
			for(int i=0; i<serieColors[serieNum-1].Count; i++){
				colors.add_Value(new IDVariant(serieColors[serieNum-1][i].ToString()));
			}

			return colors;
		}

		public virtual void setRingHole(double holePerc)
		{
			ringHole=holePerc;
		}

		public virtual double getRingHole()
		{
			return ringHole;
		}

		/// <summary>
		/// Stores the size, reloads the data from the row set with ColLabels as the series names,
		/// and then regenerates the JSON.
		/// </summary>
		public virtual int drawGraph(IDCachedRowSet RS,int Width,int Height,int formato)
		{
			this.width=Width;
			this.heigth=Height;
			UpdateGraphRS(RS,ColLabels);
			return drawGraph();
		}

		/// <summary>
		/// Same sequence as the row-set overload, but the values come from the given IMDB table.
		/// </summary>
		public virtual int drawGraph(IMDBObj IMDB,int dataSource,int Width,int Height,int formato)
		{
			this.width=Width;
			this.heigth=Height;
			UpdateGrahpIMDB(IMDB,dataSource,ColLabels);
			return drawGraph();
		}

		public virtual string getGraphFile()
		{
			return GraphFile;
		}

		public virtual void setGraphFile(string gf)
		{
			GraphFile=gf;
		}

		/// <summary>
		/// Resizes the per-series arrays to Num. Labels, visual styles, types and dual-axis flags
		/// survive for indexes below both the old and the new length; new slots get "", -1, -1 and
		/// false. For example, going from 3 series to 2 keeps the first two labels. Values, data
		/// types, explosions and colours are rebuilt from scratch, so colours set earlier are
		/// replaced by the defaults. Call this before the per-series setters and before loading
		/// data.
		/// </summary>
		public virtual void setNumSeries(int Num)
		{
			String[] oldLabels=ColLabels;
			ColLabels=new String[Num];
			for(int c=0;c<Num;c++)
			{
				ColLabels[c]="";
			}

			int[] oldVS=seriesVisualStyle;
			seriesVisualStyle=new int[Num];
			for(int c=0;c<Num;c++)
			{
				seriesVisualStyle[c]=-1;
			}

			int[] oldT=SeriesTypes;
			SeriesTypes=new int[Num];
			for(int c=0;c<Num;c++)
			{
				SeriesTypes[c]=-1;
			}

			bool[] oldD2=SeriesDualYAxis;
			SeriesDualYAxis=new bool[Num];
			for(int c=0;c<Num;c++)
			{
				SeriesDualYAxis[c]=false;
			}

			if(oldLabels!=null)
			{
				for(int c=0;c<System.Math.Min(oldLabels.Length, ColLabels.Length);c++)
				{
					ColLabels[c]=oldLabels[c];
				}
			}

			if(oldVS!=null)
			{
				for(int c=0;c<System.Math.Min(oldVS.Length, seriesVisualStyle.Length);c++)
				{
					seriesVisualStyle[c]=oldVS[c];
				}
			}

			if(oldT!=null)
			{
				for(int c=0;c<System.Math.Min(oldT.Length, SeriesTypes.Length);c++)
				{
					SeriesTypes[c]=oldT[c];
				}
			}

			if(oldD2!=null)
			{
				for(int c=0;c<System.Math.Min(oldD2.Length, SeriesDualYAxis.Length);c++)
				{
					SeriesDualYAxis[c]=oldD2[c];
				}
			}

			// explosions is created only here, so setExplosion and getExplosion need setNumSeries
			// to have run.
			explosions=new System.Collections.Hashtable();

			yValues=new System.Collections.ArrayList[Num];
			for(int c=0;c<Num;c++)
			{
				yValues[c]=new System.Collections.ArrayList();
			}
			seriesDataType=new string[Num];
			series=Num;

			// Every series gets its own list of the 30 defaults, which CreateJS cycles through
			// with an index modulo the count.
			serieColors= new System.Collections.ArrayList[Num];
			string [] predefinito=new string[]{"rgb(80, 163, 225)", "rgb(133, 187, 68)", "rgb(235, 56, 159)", "rgb(86, 252, 248)", "rgb(170, 105, 232)",
			"rgb(34, 112, 76)","rgb(244, 79, 77)","rgb(76, 1, 231)","rgb(131, 3, 92)","rgb(152, 160, 67)","rgb(201, 97, 77)",
			"rgb(143, 208, 186)","rgb(186, 75, 22)","rgb(161, 155, 110)","rgb(173, 115, 36)","rgb(216, 192, 141)","rgb(35, 135, 247)",
			"rgb(152, 144, 107)","rgb(246, 41, 232)","rgb(225, 104, 53)","rgb(199, 171, 73)","rgb(67, 189, 91)","rgb(181, 223, 7)",
			"rgb(154, 146, 159)","rgb(144, 12, 96)","rgb(50, 83, 179)","rgb(221, 158, 140)","rgb(195, 169, 65)","rgb(205, 116, 24)",
			"rgb(118, 234, 202)"};
			for(int s=0; s<Num; s++){
				serieColors[s]=new System.Collections.ArrayList();
				for(int i=0; i<predefinito.Length;i++){
					serieColors[s].Add(predefinito[i]);
				}
			}
		}

		public virtual int getNumSeries()
		{
			if(ColLabels==null)
			{
				return 0;
			}
			return ColLabels.Length;
		}

		/// <summary>
		/// Num is 1-based. An index past the end, or a call made before setNumSeries, is ignored.
		/// </summary>
		public virtual void setSerieLabel(int Num,string Label)
		{
			if(ColLabels==null || ColLabels.Length<Num)
			{
				return;
			}
			ColLabels[Num-1]=Label;
		}

		public virtual string getSerieLabel(int Num)
		{
			if(Num>ColLabels.Length){return "";}
			return ColLabels[Num-1];
		}

		/// <summary>
		/// Num is 1-based and indexes past the end are ignored. LINE_3D also sets graficoMisto3D,
		/// which nothing in this class clears again.
		/// </summary>
		public virtual void setSerieType(int Num,int type)
		{
			if(SeriesTypes==null || SeriesTypes.Length<Num)
			{
				return;
			}
			SeriesTypes[Num-1]=type;
			if(type==LINE_3D){
				graficoMisto3D=true;
			}
		}

		/**
		* Metodo: getSerieType
		* @param num Posizione nell'array
		* @Return
		*/
		public virtual int getSerieType(int Num)
		{
			if(Num>SeriesTypes.Length)
			{
				return -1;
			}
			return SeriesTypes[Num-1];
		}

		/// <summary>
		/// Only indexes 1 to series are accepted. Turning the flag on also makes the dual Y axis
		/// visible; turning it off leaves the axis as it is.
		/// </summary>
		public virtual void setSerieDualYAxis(int Num,bool set)
		{
			if(ColLabels==null || Num<1 || Num>ColLabels.Length)
			{
				return;
			}
			SeriesDualYAxis[Num-1]=set;
			if(set)
			{
				setDualYAxisVisible(true);
			}
		}

		/**
		* Metodo: getSerieDualYAxis
		* @param num Posizione nell'array
		* @Return
		*/

		public virtual bool getSerieDualYAxis(int Num)
		{
			if(Num>ColLabels.Length)
			{
				return false;
			}
			return SeriesDualYAxis[Num-1];
		}

		public virtual void setSerieVisualStyle(int Num,int visualStyle)
		{
			seriesVisualStyle[Num-1]=visualStyle;
		}

		/**
		* Metodo: getSerieVisualStyle
		* @param num Posizione nell'array
		* @Return
		*/
		public virtual int getSerieVisualStyle(int Num)
		{
			return seriesVisualStyle[Num-1];
		}

		public virtual void setLegendVisible(bool visibile)
		{
			LegendaVisibile=visibile;
		}

		public virtual bool getLegendVisible()
		{
			return LegendaVisibile;
		}

		public virtual void setLegendPosition(int posizione)
		{
			posizioneLegenda=posizione;
		}

		public virtual int getLegendPosition()
		{
			return posizioneLegenda;
		}

		public virtual void setLabelOrientation(int orientation)
		{
			direzioneLabel=orientation;
		}

		public virtual int getLabelOrientation()
		{
			return direzioneLabel;
		}

		public virtual void setStackedChart(bool stacked)
		{
			this.stackedCharts=stacked;
		}

		public virtual bool getStackedChart()
		{
			return stackedCharts;
		}

		public virtual void setOutputFormat(int output)
		{
			// ignorato per ora
		}

		public virtual int getOutputFormat()
		{
			return -1; // ignorato per ora
		}

		/// <summary>
		/// Section 0 clears every entry and an amount of 0 removes one section, so the table only
		/// ever holds non-zero explosions.
		/// </summary>
		public virtual void setExplosion(int section,double explosion)
		{
			if(section==0)
			{
				explosions.Clear();
				return;
			}
			if(explosion==0)
			{
				explosions.Remove(section);
				return;
			}
			explosions[section]=explosion;
		}

		/// <summary>
		/// Negative or unknown sections give 0. Values are stored as boxed doubles, which the cast
		/// unboxes.
		/// </summary>
		public virtual double getExplosion(int section)
		{
			if(section<0)
			{
				return 0;
			}
			if(explosions.ContainsKey(section))
			{
				return (double)explosions[section];
			}
			return 0;
		}

		public virtual void setBorderVisible(bool visibile)
		{
			bordoVisibile=visibile;
		}

		public virtual System.Boolean getBorderVisible()
		{
			return bordoVisibile;
		}

		public virtual void setAlpha(double alpha)
		{
			trasparenza=alpha;
		}

		public virtual double getAlpha()
		{
			return trasparenza;
		}

		public virtual void setUrlString(string prefisso,int frameIndex,int formIndex)
		{
			this.prefixString=prefisso;
			frame=frameIndex;
			formIdx=formIndex;
		}

		public virtual void setHyperlink(bool cliccabile)
		{
			hyperlink=cliccabile;
		}

		public virtual bool getHyperlink()
		{
			return hyperlink;
		}

		public virtual void setTooltipsVisible(bool visibile)
		{
			tooltips=visibile;
		}

		public virtual bool getTooltipsVisible()
		{
			return tooltips;
		}

		public virtual void setShowPoints(bool visibile)
		{
			this.visibilitàPunti=visibile;
		}

		public virtual bool getShowPoints()
		{
			return visibilitàPunti;
		}

		public virtual void setOrientation(int orientamento)
		{
			orientation=orientamento;
		}

		public virtual int getOrientation()
		{
			return orientation;
		}

		public virtual void setPercentVisible(bool visibile)
		{
			this.showPercentValues=visibile;
		}

		public virtual bool getPercentVisible()
		{
			return showPercentValues;
		}

		public virtual void activateAutoRangeX()
		{
			autoRangeX=true;
		}

		public virtual bool AutoRangeX()
		{
			return autoRangeX;
		}

		public virtual void activateAutoRangeY()
		{
			autoRangeY=true;
		}

		public virtual bool AutoRangeY()
		{
			return autoRangeY;
		}

		public virtual void activateAutoRangeDualY()
		{
			dualAutoRangeY=true;
		}

		public virtual bool AutoRangeDualY()
		{
			return dualAutoRangeY;
		}

		/// <summary>
		/// Fixing a range turns auto-ranging off, which makes CreateJS emit min and max in the
		/// ticks. activateAutoRangeX turns it back on; the stored values are then kept but not
		/// emitted.
		/// </summary>
		public virtual void setRangeX(double minValue,double maxValue)
		{
			autoRangeX=false;
			MinValueX=minValue;
			MaxValueX=maxValue;
		}

		public virtual double maxValueX()
		{
			return MaxValueX;
		}

		public virtual double minValueX()
		{
			return MinValueX;
		}

		/// <summary>
		/// Works like setRangeX for the Y axis; activateAutoRangeY re-enables auto-ranging.
		/// </summary>
		public virtual void setRangeY(double minValue,double maxValue)
		{
			autoRangeY=false;
			this.MinValueY=minValue;
			this.MaxValueY=maxValue;
		}

		public virtual double maxValueY()
		{
			return MaxValueY;
		}

		public virtual double minValueY()
		{
			return MinValueY;
		}

		public virtual void setRangeDualY(double minValue,double maxValue)
		{
			dualAutoRangeY=false;
			this.dualMinValueY=minValue;
			this.dualMaxValueY=maxValue;
		}

		public virtual double maxValueDualY()
		{
			return dualMaxValueY;
		}

		public virtual double minValueDualY()
		{
			return dualMinValueY;
		}

		public virtual void setShowValueLabel(bool visibile)
		{
			mostraValori=visibile;
		}

		public virtual bool getShowValueLabel()
		{
			return mostraValori;
		}

		public virtual void setXGridVisible(bool visibile)
		{
			showXGrid=visibile;
		}

		public virtual bool getXGridVisible()
		{
			return showXGrid;
		}
		public virtual void setYGridVisible(bool visibile)
		{
			showYGrid=visibile;
		}

		public virtual bool getYGridVisible()
		{
			return showYGrid;
		}

		public virtual void setTimePeriod(int TimePeriod)
		{
			timePeriod=TimePeriod;
		}

		public virtual int getTimePeriod()
		{
			return timePeriod;
		}

		public virtual void setVisualStylePieGraph(int visualStyle)
		{
			visualStylePieGraph=visualStyle;
		}

		public virtual int getVisualStylePieGraph()
		{
			return visualStylePieGraph;
		}

		/// <summary>Restituisce l'oggetto grafico applicato. </summary>
		/// <remarks>Attenzione! Qualsiasi modifica sull'oggetto grafico potrebbe non essere congruente con le
		///          chiamate ai metodi di questa classe</remarks>
		/// <returns>Un oggetto grafico</returns>
		public virtual object getChartObject()
		{
			return null;
		}

		public virtual string getImageMap(string codice)
		{
			return "";
		}

		public virtual void setMainFrm(WebEntryPoint wep)
		{
			w=wep;
		}
		public virtual WebEntryPoint getMainFrm()
		{
			return w;
		}

		/// <summary>
		/// Loads column 1 as X and columns 2 to series+1 as the series values. Earlier values are
		/// cleared first, so a row set that is too narrow leaves the chart empty and returns
		/// IMDB_BAD_TBL_DEF; for example, series=2 needs at least 3 fields. Column types come from
		/// the metadata, and a null type counts as "string".
		/// </summary>
		public int UpdateGraphRS(IDCachedRowSet recordSet, String[] seriesName)
		{
			xValues.Clear();
			xDataType="";
			for(int c=0;c<yValues.Length;c++)
			{
				yValues[c].Clear();
			}
			for(int c=0;c<seriesDataType.Length;c++)
			{
				seriesDataType[c]="";
			}
			if(recordSet.GetNumFields()<series+1)
			{
				return IMDB_BAD_TBL_DEF;
			}
			IDCachedRowSetMetaData meta=(IDCachedRowSetMetaData) recordSet.getMetaData();
			xDataType=meta.getColumnType(1)!=null ? getChartDataType(meta.getColumnType(1).Name): "string";
			// c+1 is the 1-based column index; the loop stops after series columns, so extra
			// fields are ignored. With 5 fields and 2 series, only columns 2 and 3 are typed.
			for(int c=1;c<recordSet.GetNumFields();c++)
			{
				if(c>series)
				{
					break;
				}
				System.Type sDatatype=meta.getColumnType(c+1);
				seriesDataType[c-1]=sDatatype!=null ? getChartDataType(sDatatype.Name): "string";
			}
			// Reading starts from the first row. Each row adds one X value and one value per
			// series, which keeps all the lists the same length.
			recordSet.MoveFirst();
			while(!recordSet.EOF())
			{
				xValues.Add(recordSet.Get(1));
				for(int c=0;c<series;c++)
				{
					yValues[c].Add(recordSet.Get(c+2));
				}
				recordSet.MoveNext();
			}
			return DBO_OK;
		}

		/// <summary>
		/// Same flow as UpdateGraphRS but with 0-based IMDB fields: field 0 is X and fields 1 to
		/// series hold the series.
		/// </summary>
		public int UpdateGrahpIMDB(IMDBObj imdbObj,int IMDBDataSource,String[] seriesName)
		{
			xValues.Clear();
			xDataType="";
			for(int c=0;c<yValues.Length;c++)
			{
				yValues[c].Clear();
			}
			for(int c=0;c<seriesDataType.Length;c++)
			{
				seriesDataType[c]="";
			}
			if(imdbObj.TblNumField(IMDBDataSource)<series+1)
			{
				return IMDB_BAD_TBL_DEF;
			}
			xDataType=getIMDBDatatype(imdbObj.GetFldDataType(IMDBDataSource, 0));
			for(int c=0;c<series;c++)
			{
				string sDatatype=getIMDBDatatype(imdbObj.GetFldDataType(IMDBDataSource, c+1));
				seriesDataType[c]=sDatatype;
			}
			imdbObj.TblMoveFirst(IMDBDataSource,0);
			while(!imdbObj.Eof(IMDBDataSource,0))
			{
				xValues.Add(imdbObj.Value(IMDBDataSource,0,0));
				for(int c=0;c<series;c++)
				{
					yValues[c].Add(imdbObj.Value(IMDBDataSource,c+1,0));
				}
				imdbObj.TblMoveNext(IMDBDataSource,0);
			}
			return DBO_OK;
		}

		/// <summary>
		/// Builds the JSON from data and settings already loaded and stores it in GraphFile. The
		/// data loaders must run first, as both parameterised drawGraph overloads do.
		/// </summary>
		public virtual int drawGraph()
		{
			setGraphFile(CreateJS());
			return DBO_OK;
		}

		/**
		 * Metodo per la generazione dei testi javascript
		 * per ChartsJS
		 */
		public virtual string CreateJS()
		{
			// The top-level type name, and the name of each series that has its own type, come
			// from getChartTypeName.
			string typeName=getChartTypeName(tipoGrafico);

			System.Text.StringBuilder json=new System.Text.StringBuilder();

			json.Append("{\"type\": \""+typeName+"\",");
			json.Append("\"data\":{ \"labels\": [");

			//creazione dell'elenco X
			for(int i=0;i<xValues.Count;i++)
			{
				string xVal=ReplaceSpecialChars(xValues[i].ToString()).stringValue();
				json.Append("\""+xVal+"\"");
				if(i<xValues.Count-1)
				{
					json.Append(",");
				}
			}

			/*
			 * creazione delle labels (serie) e dei valori
			 */
			json.Append("], \"datasets\": [");

			/*
			 * caso particolare "bubble"
			 */
			if(tipoGrafico==CHART_BUBBLE) {
				// Bubble charts need numeric X and series types, as checked by checkDataType.
				// Otherwise a message is logged and an empty string is returned, which drawGraph
				// stores as GraphFile.
				if(!checkDataType("number")){
					w.DTTObj.AddMsg(ERROR,"",226,"GraphLibraryChartJs.CreateJs","Data type error");
					return "";
				}
				System.Collections.ArrayList valY=yValues[0];
				// One dataset per X value, each holding a single point. x comes from xValues, y
				// from the first series, and the radius from the second series when there is one,
				// else 10. For example, X 4 with series values 7 and 3 gives {"x": 4, "y": 7, "r":
				// 3}. All datasets share the first series' label.
				for(int i=0; i<xValues.Count; i++){
						json.Append("{\"label\":\""+ReplaceSpecialChars(ColLabels[0]).stringValue()+"\"");
						json.Append(", \"data\":[");
						System.Collections.ArrayList valR= null;
						if(yValues.Length>1){
							valR=yValues[1];
						}
						json.Append("{ \"x\": "+xValues[i]);
						// An empty value is written as null, so the key always has a JSON value
						// after the colon.
						json.Append(", \"y\": "+((valY[i].ToString().Length==0)? "null": valY[i]));
						json.Append(", \"r\": "+((valR!= null)? valR[i]: "10")+"}");
						json.Append("]");

						//se ci sono stili visuali, vengono inseriti gli attributi
						VisAttrObj va=null;
						if(seriesVisualStyle[0]!=-1){
							va=w.VisualStyleList.VisualAttribute(seriesVisualStyle[0]);
							if(!serieColorsCustom){
								//se non ci sono colori custom, viene usato il colore dello stile visuale
								json.Append(", \"backgroundColor\" : \""+Glb.GetWebColor(va.Color(BOXCOLOR))+"\"");
							}
							json.Append(", \"borderColor\":\""+Glb.GetWebColor(va.CBorColor(FAXIS))+"\"");
							// Border width is CBorWidth(FAXIS) divided by 4 and by 72, times 96,
							// floored and capped at 5. For example, 12 gives 4, while 20 gives
							// 6.67, which floors to 6 and is capped to 5. The same formula recurs
							// for datasets and grid lines below.
							double borWidth= Math.Floor((va.CBorWidth(FAXIS)/4d/72d)*96);
							//ricondurre il valore a misure tollerabili
							if(borWidth>5) borWidth=5;
							json.Append(", \"borderWidth\":"+borWidth);
						}
						//colori della sequenza
						//esiste la possibilità di passare un array di colori
						if(serieColorsCustom){
							// Custom colours override the style colour and cycle through the first
							// series' list by point index.
							System.Collections.ArrayList cols=serieColors[0];
							json.Append(", \"backgroundColor\" : \""+cols[i%cols.Count]+"\"");
						}

						json.Append("}");
						if(i<xValues.Count-1){
							json.Append(",");
						}
				}

			} else if(tipoGrafico==CHART_SCATTER)
			{
				// Scatter also needs numeric data. Each series becomes one dataset of {x, y}
				// points paired by index with xValues. The type name is "line", and the generated
				// options add showLines false.
				if(!checkDataType("number")){
					w.DTTObj.AddMsg(ERROR,"",227,"GraphLibraryChartJs.CreateJs","Data type error");
					return "";
				}
				for(int s=0; s<series; s++){
					json.Append("{\"data\":[");
					System.Collections.ArrayList val=yValues[s];
					for(int i=0; i<val.Count; i++){
						json.Append("{ \"x\": "+xValues[i]);
						json.Append(", \"y\": "+((val[i].ToString().Length==0)? "null": val[i])+"}");

						if(i<val.Count-1){
							json.Append(",");
						}
					}
					json.Append("]");

					VisAttrObj va=null;
					// Scatter datasets take colours only from a visual style; without one, no
					// colour keys are written.
					if(seriesVisualStyle[s]!=-1){
						va=w.VisualStyleList.VisualAttribute(seriesVisualStyle[s]);
						json.Append(", \"backgroundColor\" : \""+Glb.GetWebColor(va.Color(BOXCOLOR))+"\"");
						json.Append(", \"borderColor\":\""+Glb.GetWebColor(va.CBorColor(FAXIS))+"\"");
						double borWidth= Math.Floor((va.CBorWidth(FAXIS)/4d/72d)*96);
						//ricondurre il valore a misure tollerabili
						if(borWidth>5) borWidth=5;
						json.Append(", \"borderWidth\":"+borWidth);
					}

					json.Append("}");

					if(s!=series-1){
						json.Append(",");
					}
				}
			} else {
				// All other types produce one dataset per series, with its label, an optional own
				// type for mixed charts, and its values.
				for(int s=0; s<series; s++)
				{
					json.Append("{\"label\":\""+ReplaceSpecialChars(ColLabels[s]).stringValue()+"\"");

					/*
					 * controlla se esistono condizioni di serie-tipo Grafico: se esistono viene aggiunto l'attributo "type" alla dichiarazione dell'array
					 * dati della serie corrente
					 */
					if(SeriesTypes[s]!=-1)
					{
						json.Append(", \"type\": \""+getChartTypeName(SeriesTypes[s])+"\"");
					}

					json.Append(", \"data\":[");

					System.Collections.ArrayList val=yValues[s];
					for(int i=0; i<val.Count; i++){
						// Values are written according to the series data type. Strings are
						// escaped and quoted, date and time types are quoted as their ToString
						// text, and anything else is written bare, with empty text as null.
						if(seriesDataType[s]=="string"){
							json.Append("\""+ReplaceSpecialChars(val[i].ToString()).stringValue()+"\"");
						}else if(seriesDataType[s]=="date" || seriesDataType[s]=="datetime" || seriesDataType[s]=="timeofday"){
							json.Append("\""+val[i].ToString()+"\"");
						}else{
							json.Append((val[i].ToString().Length==0)? "null": val[i]);
						}


						if(i<val.Count-1){
							json.Append(",");
						}
					}

					json.Append("]");

					/*
					 * Nel caso in cui si viene a creare un grafico pie-like (o doughnut) allora colorare ogni SEZIONE del pie e
					 * non l'INTERO pie.
					 */
					if(tipoGrafico==CHART_PIE || tipoGrafico==CHART_DOUGHNUT) {
						// Pie and doughnut slices get one colour per X value from the series'
						// list, wrapping with modulo; with 30 colours, the 31st slice reuses the
						// first.
						json.Append(", \"backgroundColor\": [");
						System.Collections.ArrayList cols=serieColors[s];
						for(int i=0; i<xValues.Count; i++){
							json.Append("\""+cols[i%cols.Count]+"\"");

							if(i<xValues.Count-1){
								json.Append(",");
							}
						}
						json.Append("]");
					}

					VisAttrObj va=null;
					// A visual style sets the border colour and width, and also the area colour
					// except on pie and doughnut charts, where the per-slice array above is kept.
					// Without a style, stacked charts give each series one solid colour picked by
					// its series index.
					if(seriesVisualStyle[s]!=-1){
						va=w.VisualStyleList.VisualAttribute(seriesVisualStyle[s]);
						//il colore dell'area non viene popolato nel caso di torte ed affini
						if(tipoGrafico!=CHART_PIE && tipoGrafico!=CHART_DOUGHNUT){
							string areaCol=Glb.GetWebColor(va.Color(BOXCOLOR));
							json.Append(", \"backgroundColor\" : \""+areaCol+"\"");
						}
						json.Append(", \"borderColor\":\""+Glb.GetWebColor(va.CBorColor(FAXIS))+"\"");
						double borWidth= Math.Floor((va.CBorWidth(FAXIS)/4d/72d)*96);
						//ricondurre il valore a misure tollerabili
						if(borWidth>5){ borWidth=5;}
						json.Append(", \"borderWidth\":"+borWidth);
					} else if(stackedCharts){
						//colori per charts stacked
						System.Collections.ArrayList cols=serieColors[s];
						json.Append(", \"backgroundColor\" : \""+cols[s%cols.Count]+"\"");
					}

					json.Append("}");

					// The comma goes between datasets only, never after the last one.
					if(s!=series-1)
					{
						json.Append(",");
					}
					// chiusura della prima dichiarazione del dataset
				}
			}
			json.Append("]");
			/*
			 * visualizzazione metadati
			 */
			json.Append("},");

			// Non-empty custom options are inserted as given, so none of the title, axis, legend
			// or tooltip settings below are generated. The "custom" block is still added
			// afterwards.
			if(options!=null && options.Length>0){
				json.Append("\"options\": "+options);
			}else{
				json.Append("\"options\":{\"responsive\":false");
				/*
				 * generazione del titolo
				 */
				if(!titolo.Equals(""))
				{
					// The title block is written only when a title is set. Its font comes from the
					// chart visual style, or else a fixed Tahoma at size 8.
					json.Append(", \"title\":{");
					json.Append("\"display\": true,");
					json.Append("\"text\":\""+ReplaceSpecialChars(titolo).stringValue()+"\"");
					if(visualStyleGrafico!=-1)
					{
						VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleGrafico);
						Font ft=AGraph.getFont(va.Font(MGRAPH_FONT));
						json.Append(",\"fontFamily\":\""+ft.FontFamily.Name+"\"");
						json.Append(",\"fontSize\":"+ft.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)+"");
						json.Append(",\"fontColor\":\""+Glb.GetWebColor(va.Color(GRAPH_TITLE))+"\"");
					}
					else
					{
						json.Append(",\"fontFamily\": \"Tahoma\"");
						json.Append(",\"fontSize\": 8");
					}
					json.Append("}");
				} // END titolo

				if(tipoGrafico==CHART_SCATTER){
					json.Append(", \"showLines\" : false");
				}

				if(tipoGrafico==CHART_DOUGHNUT && ringHole>-1)
				{
					// Formatted with the invariant culture so a fractional hole uses a dot as the
					// decimal separator.
					json.Append(", \"cutoutPercentage\": " + ringHole.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}

				/*
				 * asse X (ascissa)
				 */
				json.Append(",\"scales\":{ \"xAxes\":[{");
				json.Append("\"display\":"+(asseXVisibile? "true": "false"));
				if(stackedCharts){
					json.Append(",\"stacked\": true");
				}

				/*
				 * Label dell'asse X
				 */
				if(asseXLabel.Length>0){
					json.Append(", \"scaleLabel\": { \"display\": true, \"labelString\": \""+ReplaceSpecialChars(asseXLabel).stringValue()+"\"");
					if(visualStyleGrafico!=-1){
						VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleGrafico);
						Font ft=AGraph.getFont(va.Font(AXIS_TITLE));
						json.Append(",\"fontFamily\": \""+ft.FontFamily.Name+"\"");
						json.Append(", \"fontSize\": "+ft.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)+"");
						json.Append(", \"fontColor\": \""+Glb.GetWebColor(va.Color(AXIS_X_TITLE))+"\"");
					}
					json.Append("}");
				}

				json.Append(", \"ticks\": {");
				if(!autoRangeX){
					// min and max are written only when auto-ranging is off. The comma before the
					// font keys is added only when they follow min and max, which keeps the ticks
					// object valid JSON.
					json.Append("\"min\": "+MinValueX.ToString(System.Globalization.CultureInfo.InvariantCulture));
					json.Append(", \"max\": "+MaxValueX.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				if(visualStyleAsseX!=-1)
				{
					if(!autoRangeX){json.Append(", ");} // aggiunge la virgola se necessario
					VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleAsseX);
					Font ft=AGraph.getFont(va.Font(AXIS_TITLE));
					json.Append("\"fontFamily\": \""+ft.FontFamily.Name+"\"");
					json.Append(", \"fontSize\": "+ft.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)+"");
					json.Append(", \"fontColor\": \""+Glb.GetWebColor(va.Color(AXIS_X))+"\"");
				}

				json.Append("}"); // end ticks

				/*
				 * grid lines x
				 */
				json.Append(", \"gridLines\": { \"display\":"+(showXGrid? "true": "false"));
				// X grid line colour, width and border come from the chart style only when the X
				// grid is shown.
				if(visualStyleGrafico!=-1 && showXGrid){
					VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleGrafico);
					json.Append(",\"color\" : \""+Glb.GetWebColor(va.CBorColor(FAXIS))+"\"");
					double borWidth= Math.Floor((va.CBorWidth(FAXIS)/4d/72d)*96);
					//ricondurre il valore a misure tollerabili
					if(borWidth>5) borWidth=5;
					json.Append(",\"lineWidth\" : "+borWidth);
					json.Append(",\"drawBorder\" : "+(va.BorderType(GLOBAL_BORDER)==NO_BORDER? "false": "true"));
				}

				json.Append("}");// end gridlines

				json.Append("}],");
				/*
				 * Asse Y (ordinata)
				 */
				json.Append("\"yAxes\": [{");
				json.Append("\"display\":"+(asseYVisibile? "true": "false"));
				if(stackedCharts){
					json.Append(",\"stacked\": true");
				}

				if(asseYLabel.Length>0){
					json.Append(", \"scaleLabel\": { \"display\": true, \"labelString\": \""+ReplaceSpecialChars(asseYLabel).stringValue()+"\"");
					if(visualStyleGrafico!=-1){
						VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleGrafico);
						Font ft=AGraph.getFont(va.Font(AXIS_TITLE));
						json.Append(",\"fontFamily\": \""+ft.FontFamily.Name+"\"");
						json.Append(", \"fontSize\": "+ft.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)+"");
						json.Append(", \"fontColor\": \""+Glb.GetWebColor(va.Color(AXIS_Y_TITLE))+"\"");
					}
					json.Append("}");
				}

				json.Append(", \"ticks\": {");
				if(!autoRangeY){
					json.Append("\"min\": "+MinValueY.ToString(System.Globalization.CultureInfo.InvariantCulture));
					json.Append(", \"max\": "+MaxValueY.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				if(visualStyleAsseY!=-1)
				{
					if(!autoRangeY){json.Append(", ");} // aggiunge la virgola se necessario
					VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleAsseY);
					Font ft=AGraph.getFont(va.Font(AXIS_TITLE));
					json.Append("\"fontFamily\": \""+ft.FontFamily.Name+"\"");
					json.Append(", \"fontSize\": "+ft.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)+"");
					json.Append(", \"fontColor\": \""+Glb.GetWebColor(va.Color(AXIS_X))+"\"");
				}

				json.Append("}");

				/*
				 * grid lines y
				 */
				json.Append(", \"gridLines\": { \"display\":"+(showYGrid? "true": "false"));
				// Y grid line styling uses the MAXIS border settings and is written whenever a
				// chart style is set, whether or not the Y grid is displayed.
				if(visualStyleGrafico!=-1)
				{
					VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleGrafico);
					json.Append(",\"color\" : \""+Glb.GetWebColor(va.CBorColor(MAXIS))+"\"");
					double borWidth= Math.Floor((va.CBorWidth(MAXIS)/4d/72d)*96);
					//ricondurre il valore a misure tollerabili
					if(borWidth>5) borWidth=5;
					json.Append(",\"lineWidth\" : "+borWidth);
					json.Append(",\"drawBorder\" : "+(va.BorderType(GLOBAL_BORDER)==NO_BORDER? "false": "true"));
				}

				json.Append("}");// end gridlines


				json.Append("}]");
				/*
				 * chiusura dell'asse Y e X
				 */

				json.Append("}"); // fine dello scenario "scales"


				//legenda
				json.Append(",\"legend\" : {");
				json.Append("\"display\" : "+(LegendaVisibile? "true": "false"));
				// The position comes from getLegendPositionName, so an unknown position value
				// gives "none".
				json.Append(",\"position\" : \""+getLegendPositionName()+"\"");

				if(visualStyleGrafico!=-1)
				{
					json.Append(", \"labels\" : {");
					VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleGrafico);
					Font ft=AGraph.getFont(va.Font(MGRAPH_LEGEND));
					json.Append("\"fontFamily\" : \""+ft.FontFamily.Name+"\"");
					json.Append(", \"fontSize\" : "+ft.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)+"");
					json.Append(", \"fontColor\" : \""+Glb.GetWebColor(va.Color(GLEGEND))+"\"");
					json.Append("}");
				}

				json.Append("}");

				//tooltips
				if(tooltips){
					// Written only when tooltips are on; nothing is emitted when they are off.
					json.Append(", \"Tooltip\" : {");
					json.Append("\"enabled\" : true");
					json.Append("}");
				}
				json.Append("}"); // fine dello scenario "options"
			}
			/*
			 * chiusura degli scenari
			 */

			/*
			 * parametri aggiuntivi non contenuti nell'oggetto "options"
			 */
			json.Append(", \"custom\": {");
			// The custom block is always present, and empty without a chart style. With a style,
			// it may carry showDataLabels when the GRAPH_SHOW_VALUES bit is set in Flags(), plus
			// the chart and overall background colours. The comma after showDataLabels is always
			// followed by chartBackgroundColor.
			if(visualStyleGrafico!=-1){
				VisAttrObj va=w.VisualStyleList.VisualAttribute(visualStyleGrafico);
				if((va.Flags() & GRAPH_SHOW_VALUES)>0){
					json.Append("\"showDataLabels\": true,");
				}
				json.Append("\"chartBackgroundColor\" : \""+Glb.GetWebColor(va.Color(GRAPH_BACKGROUND))+"\"");
				json.Append(",\"overallBackgroundColor\" : \""+Glb.GetWebColor(va.Color(GLOBAL))+"\"");
			}
			json.Append("}");

			// Closes the top-level object opened with "type".
			json.Append("}");

			return json.ToString();
		}

		public virtual void Render(WebEntryPoint w,string GraphCode)
		{
		}

		public IDVariant ReplaceSpecialChars(string str)
		{
			return ReplaceSpecialChars(new IDVariant(str));
		}

		/// <summary>
		/// Escapes text that is placed inside JSON string literals. Single quotes become an HTML
		/// entity, so the output can also sit inside a single-quoted attribute or script string.
		/// Backslashes, quotes and control characters are then escaped as JSON strings require.
		/// </summary>
		public IDVariant ReplaceSpecialChars(IDVariant str)
		{
			IDVariant finalString=IDL.Replace(str,new IDVariant("'"),new IDVariant("&#39;"));
			finalString=new IDVariant(XMLDoc.SafeJSON(finalString.stringValue()));
			return finalString;
		}

		/**
		 * Metodo: getChartTypeName
		 * Restituisce il nome del tipo del grafico.
		 * @param string tipo
		 * @Return string tipoGrafico
		 */

		public string getChartTypeName(int type)
		{
			string typeName="";
			// Horizontal orientation turns bar into "horizontalBar", and scatter maps to "line".
			// Codes without a case give "".
			switch(type){
				case CHART_BAR:
					typeName=orientation==HORIZONTAL? "horizontalBar": "bar";
					break;
				case CHART_LINE:
					typeName="line";
					break;
				case CHART_RADAR:
					typeName="radar";
					break;
				case CHART_POLAR:
					typeName="polarArea";
					break;
				case CHART_PIE:
					typeName="pie";
					break;
				case CHART_DOUGHNUT:
					typeName="doughnut";
					break;
				case CHART_BUBBLE:
					typeName="bubble";
					break;
				case CHART_SCATTER:
					typeName="line";
					break;
			}

			return typeName;
		}

		/// <summary>
		/// Maps a .NET type name from the row-set metadata. The listed integer and floating types
		/// become "number", Boolean becomes "boolean" and DateTime becomes "datetime". Anything
		/// else, such as String or Byte, becomes "string".
		/// </summary>
		public string getChartDataType(string type)
		{
			string dataType="string";
			switch(type){
				case "Int64":
				case "Int32":
				case "Int16":
				case "Decimal":
				case "Double":
				case "Single":
				case "UInt64":
				case "UInt32":
				case "UInt16":
					dataType="number";
					break;
				case "Boolean":
					dataType="boolean";
					break;
				case "DateTime":
					dataType="datetime";
					break;
			}

			return dataType;
		}

		/**
		 * Metodo: getLegendPositionName
		 * restituisce il nome della posizione della legenda.
		 * @Return string legendPosition
		 */

		public string getLegendPositionName()
		{
			string legendPosition="none";
			switch(posizioneLegenda){
				case BOTTOM:
					legendPosition="bottom";
					break;
				case CTOP:
					legendPosition="top";
					break;
				case RIGHT:
					legendPosition="right";
					break;
				case LEFT:
					legendPosition="left";
					break;
			}

			return legendPosition;
		}

		public string getIMDBDatatype(int type)
		{
			string dataType="string";
			// IMDB arrays count as numbers. Date, time and timestamp become date, timeofday and
			// datetime, which CreateJS quotes.
			switch(type){
				case IMD_INT:
				case IMD_ARRAY:
				case IMD_NUMBER:
				case IMD_CURRENCY:
					dataType="number";
					break;
				case IMD_DATE:
					dataType="date";
					break;
				case IMD_TIME:
					dataType="timeofday";
					break;
				case IMD_TIME_STAMP:
					dataType="datetime";
					break;
				case IMD_BOOL:
					dataType="boolean";
					break;
			}

			return dataType;
		}

		public String GraphOptions() {
			return options;
		}

		/// <summary>
		/// Setting null or "" makes CreateJS generate the options again.
		/// </summary>
		public void set_GraphOptions(string opt){
			options=opt;
		}

		/// <summary>
		/// True only when the X type and every series type equal datatype; the loop stops at the
		/// first mismatch. For example, numeric X with series types number and string gives false.
		/// </summary>
		public bool checkDataType(string datatype){
			bool state=true;
			state= xDataType==datatype? true: false;

			for(int d=0;d<seriesDataType.Length && state!=false;d++)
			{
				state= seriesDataType[d]==datatype? true: false;
			}

			return state;
		}

		public int getChartTypeCode(string typeName){
			return -1;
		}
	}
}
