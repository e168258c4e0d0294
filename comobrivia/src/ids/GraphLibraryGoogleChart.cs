/*
 * Builds one JSON string from chart settings and a table of rows. The string holds a chart type
 * name, a data table of cols and rows, and an options object in the form the Google Charts library
 * reads. Callers set the chart through the setters, call setNumSeries to size the per-series
 * arrays, then call a drawGraph overload. That overload copies the first column into xValues and
 * the next columns into yValues, and CreateJS turns that shared state into the string kept in
 * GraphFile. Visual style indices are resolved through the WebEntryPoint passed to setMainFrm, so
 * it must be set before drawing whenever any style index is other than -1.
 */
using System;

namespace com.obrivia.ids
{

    /// <summary>
    /// Setters only store values, and the JSON is rebuilt from scratch each time drawGraph runs, so
    /// changes made between draws show on the next draw. setNumSeries must come before the
    /// per-series setters and before any draw, because those methods and CreateJS index the arrays
    /// it creates.
    /// </summary>
    public class GraphLibraryGoogleChart : IAGraphLibrary
    {
        /// <summary>
        /// Chart type codes compared with tipoGrafico. getChartTypeName turns each into a chart
        /// class name and getChartTypeCode maps names back. The numbering has gaps, and any code
        /// not listed here yields an empty type name.
        /// </summary>
        private const int db_grafico_column = 1;
        private const int db_grafico_line = 3;
        private const int db_grafico_area = 4;
        private const int db_grafico_pie = 5;
        private const int db_grafico_pie3d = 6;
        private const int db_grafico_ring = 7;
        private const int db_grafico_timeline = 8;
        private const int db_grafico_scatter = 11;
        private const int db_grafico_bubble = 15;
        private const int db_grafico_calendar = 16;
        private const int db_grafico_candlestick = 17;
        private const int db_grafico_combo = 18;
        private const int db_grafico_steppedarea = 19;
        private const int db_grafico_table = 20;
        private const int db_grafico_treemap = 21;
        private const int db_grafico_gauge = 22;
        private const int db_grafico_geochart = 23;
        private const int db_grafico_histogram = 24;
        private const int db_grafico_orgchart = 25;

        /// <summary>
        /// Legend position codes read by getLegendPositionName; any other value, including 1, makes
        /// the legend position "none".
        /// </summary>
        private const int db_posizionelegenda_left = 2;
        private const int db_posizionelegenda_top = 3;
        private const int db_posizionelegenda_right = 4;
        private const int db_posizionelegenda_bottom = 5;

        /// <summary>
        /// Series type codes kept in SeriesTypes. getChartSeriesType gives a name only for SER_LINE
        /// and SER_BAR; SER_PIE3D instead sets graficoMisto3D in setSerieType.
        /// </summary>
        private const int SER_BAR = 1;
        private const int SER_PIE3D = 2;
        private const int SER_LINE = 3;

        /// <summary>
        /// Indices passed to the getters of a VisAttrObj (Font, Color, CBorColor, CBorWidth,
        /// BorderType). Values repeat across names, such as 1 for both AOF_BOTTOM_BORDER and
        /// AOF_BORDER_INVISIBLE, because each is used with a different getter or compared with its
        /// result.
        /// </summary>
        private const int AOF_BOTTOM_BORDER = 1;
        private const int AOF_LEFT_BORDER = 2;
        private const int AOF_BORDER_INVISIBLE = 1;
        private const int AOF_TITLE_FONT = 2;
        private const int AOF_TITLE_COLOR = 2;
        private const int AOF_KEY_FONT = 3;
        private const int AOF_KEY_COLOR = 3;
        private const int AOF_AXIS_FONT = 6;
        private const int AOF_BACKGROUND_ALT = 6;
        private const int AOF_BACKGROUND = 7;
        private const int AOF_BORCOLOR_BACK = 11;
        private const int AOF_BORCOLOR_ALT_BOTTOM = 19;

        /// <summary>
        /// Receives the JSON string built by CreateJS when the parameterless drawGraph runs; it
        /// stays empty until then.
        /// </summary>
        public String GraphFile = "";
        public String ChartJS;

        public int IMDBDataSource = - 1;
        /// <summary>
        /// Number of series. Every per-series loop in UpdateGraphRS, UpdateGrahpIMDB and CreateJS
        /// runs this many times, so it must not exceed the length of the arrays setNumSeries
        /// creates; setNumSeries sets both to the same count.
        /// </summary>
        public int series = 1;

        /// <summary>
        /// Overwritten by both drawGraph overloads from their Width and Height arguments.
        /// </summary>
        public int width = 800;
        public int heigth = 600;

        /// <summary>
        /// Source of VisualStyleList, through which CreateJS turns every visual style index into a
        /// VisAttrObj; set by setMainFrm.
        /// </summary>
        private WebEntryPoint w;

        private String prefixString = "";
        private int frame = 1;
        private int formIdx;

        /// <summary>
        /// Series labels, one per series, written as the label of each data column after the x
        /// column. Null until setNumSeries runs, and getNumSeries reports 0 in that state.
        /// </summary>
        internal String[] ColLabels;

        /// <summary>
        /// Per-series type codes and dual-axis flags, sized by setNumSeries and defaulted to -1 and
        /// false. A type of -1 leaves the series entry in the options without a "type".
        /// </summary>
        internal int[] SeriesTypes;
        internal bool[] SeriesDualYAxis;

        private String titolo = "";
        private String sottotitolo = "";

        /// <summary>
        /// 42 matches no chart type code, so getChartTypeName returns an empty name until
        /// setChartType stores a listed code or graficoMisto is set.
        /// </summary>
        private int tipoGrafico = 42;
        /// <summary>
        /// When true, getChartTypeName always answers ComboChart and CreateJS writes per-series
        /// types, whatever tipoGrafico holds.
        /// </summary>
        internal bool graficoMisto;
        internal bool graficoMisto3D;

        private bool asseXVisibile = true;
        private String asseXLabel = "";

        private bool asseYVisibile = true;
        private String asseYLabel = "";


        private String dualAsseYLabel = "";
        private bool dualAsseYVisibile = false;


        private bool LegendaVisibile = true;
        /// <summary>
        /// Legend position code, one of the db_posizionelegenda constants; the default writes
        /// "bottom".
        /// </summary>
        private int posizioneLegenda = db_posizionelegenda_bottom;


        private bool bordoVisibile = true;

        internal bool mostraValori = false;

        private double trasparenza = 1.0;
        private bool visibilitàPunti = true;
        private System.Collections.Hashtable explosions; //y->explodeValue
        private bool hyperlink = false;
        private bool tooltips = true;
        private int orientation = 1;

        private int direzioneLabel;
        private bool showPercentValues = false;
        private bool showYGrid = false;
        private bool showXGrid = false;

        /// <summary>
        /// Manual axis bounds, written to the options only while the matching autoRange flag is
        /// false. setRange* clears the flag, and activateAutoRange* sets it again without resetting
        /// the stored bounds.
        /// </summary>
        private double MinValueX;
        private bool autoRangeY = true;

        private double MaxValueX;
        private bool autoRangeX = true;

        private double MinValueY;
        private double MaxValueY;

        private double dualMinValueY;
        private double dualMaxValueY;
        private bool dualAutoRangeY = true;

        private bool stackedCharts = false;
        /// <summary>
        /// Values of the first data column, one per row, in row order. yValues[i][x] belongs to the
        /// same row as xValues[x], and CreateJS relies on every yValues list having at least as
        /// many entries.
        /// </summary>
        private System.Collections.ArrayList xValues = new System.Collections.ArrayList();

        /// <summary>
        /// Cell type written for the x column: "string", "number", "boolean", "date", "datetime" or
        /// "timeofday". CreateJS uses it to choose how each x cell is written.
        /// </summary>
        private string xDataType = "";
        /// <summary>
        /// One list of cell values per series. setNumSeries replaces them with empty lists and the
        /// Update methods fill them.
        /// </summary>
        private System.Collections.ArrayList[] yValues = new System.Collections.ArrayList[] { new System.Collections.ArrayList() };
        /// <summary>
        /// Cell type per series, using the same words as xDataType. setNumSeries leaves its entries
        /// null, an Update call fills them, and CreateJS calls Equals on them, so data must be
        /// loaded after the series count is set and before CreateJS.
        /// </summary>
        private string[] seriesDataType = new string [1];
        private int timePeriod = 2;
        /// <summary>
        /// Visual style index per series, -1 for none. A series with a style gets an extra
        /// style-role column after its value column and a "color" in its series options.
        /// </summary>
        private int[] seriesVisualStyle;

        /// <summary>
        /// Fraction used as pieHole for ring charts; -1 means unset, which CreateJS turns into 0.4.
        /// </summary>
        private double ringHole = - 1;
        /// <summary>
        /// Raw JSON text for the options object. When it is not empty it is written as is and every
        /// generated option is skipped.
        /// </summary>
        private String options = "";

        /// <summary>
        /// Visual style indices for the whole chart and its axes, -1 meaning none. CreateJS reads
        /// only visualStyleGrafico, visualStyleAsseX and visualStyleAsseY.
        /// </summary>
        private int visualStyleGrafico = - 1;
        private int visualStyleAsseX = - 1;
        private int visualStyleAsseY = - 1;
        private int visualStyleAsseYDuale = - 1;
        private int visualStylePieGraph = - 1;


		/// <summary>
		/// Per-series lists of color strings. CreateJS reads only the first list, and only for pie,
		/// 3D pie, ring and bubble charts; setNumSeries replaces all lists with empty ones.
		/// </summary>
		private System.Collections.ArrayList[] serieColors = { new System.Collections.ArrayList() };

		/// <summary>
		/// The subtitle is stored and returned by getSubtitle, but CreateJS writes only the title
		/// into the options.
		/// </summary>
		public virtual void  setTitleandSubtitle(String nome, String descrizione)
        {
            titolo = nome;
            sottotitolo = descrizione;
        }

        public virtual String getSubtitle()
        {
            return sottotitolo;
        }

        public  virtual void setTitle(String titolo)
        {
            this.titolo = titolo;
        }

        public virtual String getTitle()
        {
            return titolo;
        }

        public virtual void setChartType(int tipo)
        {
            tipoGrafico = tipo;
        }

        public virtual int getChartType()
        {
            return tipoGrafico;
        }

        public virtual void setXAxisVisible(bool visibile)
        {
            asseXVisibile = visibile;
        }

        public virtual bool getXAxisVisible()
        {
            return asseXVisibile;
        }

        public virtual void setLabelXAxis(String label)
        {
            asseXLabel = label;
        }

        public virtual String getLabelXAxis()
        {
            return asseXLabel;
        }
        
        public virtual void setVisualStyleXAxis(int visualStyle)
        {
            visualStyleAsseX = visualStyle;
        }
       

        public virtual int getVisualStyleXAxis()
        {
            return visualStyleAsseX;
        }

        public virtual void setYAxisVisible(bool visibile)
        {
            asseYVisibile = visibile;
        }

        public virtual bool getYAxisVisible()
        {
            return asseYVisibile;
        }

        public virtual void setLabelYAxis(String label)
        {
            asseYLabel = label;
        }

        public virtual String getLabelYAxis()
        {
            return asseYLabel;
        }

        public virtual void setVisualStyleYAxis(int visualStyle)
        {
            visualStyleAsseY = visualStyle;
        }

        public virtual int getVisualStyleYAxis()
        {
            return visualStyleAsseY;
        }

        public virtual void setVisualStyleDualYAxis(int visualStyle)
        {
            visualStyleAsseYDuale = visualStyle;
        }

        public virtual int getVisualStyleDualYAxis()
        {
            return visualStyleAsseYDuale;
        }

        public virtual void setDualYAxisVisible(bool visible)
        {
            dualAsseYVisibile = visible;
        }

        public virtual bool getDualYAxisVisible()
        {
            return dualAsseYVisibile;
        }

        public virtual void setDualLabelYAxis(String label)
        {
            dualAsseYLabel = label;
        }

        public virtual String getDualLabelYAxis()
        {
            return dualAsseYLabel;
        }

        public virtual void setVisualStyleChart(int visualStyle)
        {
            visualStyleGrafico = visualStyle;
        }

        public virtual int getVisualStyleChart()
        {
            return visualStyleGrafico;
        }

		/// <summary>
		/// serieNum is 1-based, so series 1 uses serieColors[0]. Existing colors for that series
		/// are dropped first, then each element of the IDArray is stored through ToString in its
		/// original order.
		/// </summary>
		public virtual void setSerieColors(int serieNum, IDArray colors)
		{
			serieColors[serieNum - 1].Clear();

			System.Collections.ArrayList elements = colors.GetNative();
			for (int Index = 0; Index < elements.Count; Index++)
			{
				serieColors[serieNum - 1].Add(elements[Index].ToString());
            }
		}

		/// <summary>
		/// Builds a new IDArray from the stored strings, so changes to the result do not reach
		/// serieColors; serieNum is 1-based as in setSerieColors.
		/// </summary>
		public virtual IDArray getSerieColors(int serieNum)
		{
			IDArray colors = new IDArray();
			for (int Index = 0; Index < serieColors[serieNum - 1].Count; Index++)
			{
				colors.add_Value(new IDVariant(serieColors[serieNum - 1][Index].ToString()));
			}
			return colors;
		}

		public virtual void setRingHole(System.Double holePerc)
		{
			this.ringHole = holePerc;
		}

		public virtual System.Double getRingHole()
		{
			return ringHole;
		}

        /// <summary>
        /// Loads the rows of RS into the chart data, then builds the JSON. Whatever UpdateGraphRS
        /// returns, the JSON is built and 40 comes back; with too few fields the rows are empty
        /// because the data was cleared first.
        /// </summary>
        public virtual int drawGraph(IDCachedRowSet RS, int Width, int Height, int formato)
        {
            width = Width;
            heigth = Height;
            UpdateGraphRS(RS, ColLabels);
            return drawGraph();
        }

        /// <summary>
        /// Same flow as the recordset overload, reading table dataSource of the IMDB object. It
        /// returns 40 from the parameterless drawGraph, whatever UpdateGrahpIMDB returned.
        /// </summary>
        public virtual int drawGraph(IMDBObj IMDB, int dataSource, int Width, int Height, int formato)
        {
            width = Width;
            heigth = Height;
            UpdateGrahpIMDB(IMDB, dataSource, ColLabels);
            return drawGraph();
        }

        public virtual System.String getGraphFile()
        {
            return GraphFile;
        }

        public virtual void setGraphFile(System.String gf)
        {
            GraphFile = gf;
        }

        /// <summary>
        /// Resizes every per-series array to Num and keeps the settings of series present in both
        /// sizes. Going from 3 to 2 keeps the labels, styles, types and dual-axis flags of series 1
        /// and 2. Going from 2 to 4 keeps those two and fills series 3 and 4 with "", -1, -1 and
        /// false.
        /// </summary>
        public virtual void setNumSeries(int Num)
        {
            //Salva i valori precedenti
            System.String[] oldColLabels = ColLabels;
            int[] oldVisAttributes = seriesVisualStyle;
            int[] oldSeriesTypes = SeriesTypes;
            bool[] oldColAxis = SeriesDualYAxis;
            
            //Resetta i vettori ai nuovi valori
            ColLabels = new System.String[Num];
			for (int i = 0; i < (Num); i++)
                ColLabels[i] = "";

            seriesVisualStyle = new int[Num];
            for (int i1 = 0; i1 < (Num); i1++)
                seriesVisualStyle[i1] =  - 1;

            SeriesTypes = new int[Num];
            for (int i4 = 0; i4 < (Num); i4++)
                SeriesTypes[i4] =  - 1;

            SeriesDualYAxis = new bool[Num];
            for (int i5 = 0; i5 < (Num); i5++)
                SeriesDualYAxis[i5] =  false;
            
            //Copia nuovamente i valori precedenti nei vettori resettati
            if(oldColLabels != null)
            {
                for(int i = 0; i < System.Math.Min(oldColLabels.Length, ColLabels.Length); i++)
                {
                    ColLabels[i] = oldColLabels[i];
                }
            }
            if(oldVisAttributes != null)
            {
                for(int i = 0; i < System.Math.Min(oldVisAttributes.Length, seriesVisualStyle.Length); i++)
                {
                    seriesVisualStyle[i] = oldVisAttributes[i];
                }
            }
            if(oldSeriesTypes != null)
            {
                for(int i = 0; i < System.Math.Min(oldSeriesTypes.Length, SeriesTypes.Length); i++)
                {
                    SeriesTypes[i] = oldSeriesTypes[i];
                }
            }
            if(oldColAxis != null)
            {
                for(int i = 0; i < System.Math.Min(oldColAxis.Length, SeriesDualYAxis.Length); i++)
                {
                    SeriesDualYAxis[i] = oldColAxis[i];
                }
            }
            
            // Explosions, y values, data types and colors start over for any count, so data must
            // be loaded and colors set again after this call.
            explosions = new System.Collections.Hashtable(); 
            
			yValues = new System.Collections.ArrayList[Num]; 
			for (int i = 0; i < Num; i++)
			{
				yValues[i] = new System.Collections.ArrayList();
			}
			
			seriesDataType = new string [Num]; 

			// The series count used by all drawing loops changes here together with the array
			// sizes, keeping both in step.
			series = Num;
			serieColors = new System.Collections.ArrayList[Num];
			for (int i = 0; i < Num; i++)
			{
				serieColors[i] = new System.Collections.ArrayList();
			}
		}

        /// <summary>
        /// Reports the length of ColLabels rather than the series field. Both match after
        /// setNumSeries, and 0 comes back before it has ever run.
        /// </summary>
        public virtual int getNumSeries()
        {
            if (ColLabels == null)
                return 0;
            return ColLabels.Length;
        }

        /// <summary>
        /// Num is 1-based; a Num above the series count, or a call before setNumSeries, is ignored
        /// without error.
        /// </summary>
        public virtual void setSerieLabel(int Num, System.String Label)
        {
            if (ColLabels == null || ColLabels.Length < Num)
                return;
            ColLabels[Num - 1] = Label;
        }

        /// <summary>
        /// Num is 1-based; a Num above the series count gives an empty label instead of an
        /// exception.
        /// </summary>
        public virtual System.String getSerieLabel(int Num)
        {
            if (Num > ColLabels.Length)
                return "";

            return ColLabels[Num - 1];
        }

        /// <summary>
        /// Num is 1-based and the call is ignored if Num is above the series count or comes before
        /// setNumSeries. Setting SER_PIE3D also sets graficoMisto3D, which this method never
        /// clears.
        /// </summary>
        public virtual void  setSerieType(int Num, int type)
        {
            if (SeriesTypes == null || SeriesTypes.Length < Num)
				return;
				
            SeriesTypes[Num - 1] = type;
            if(type == SER_PIE3D)
            {
                graficoMisto3D = true;
            }
        }
        /// <summary>
        /// Returns -1 for a Num above the series count, the same value setNumSeries gives an unset
        /// series.
        /// </summary>
        public virtual int getSerieType(int Num)
        {
            if (Num > SeriesTypes.Length)
                return -1;

            return SeriesTypes[Num - 1];
        }

		/// <summary>
		/// A Num outside 1 to the series count is ignored. Putting a series on the dual axis also
		/// makes the dual axis visible; taking it off leaves that visibility as it was, even if no
		/// series uses the axis any more.
		/// </summary>
		public virtual void  setSerieDualYAxis(int Num, bool set)
		{
			if ((ColLabels == null) || (Num < 1) || (Num > ColLabels.Length))
				return ;
			SeriesDualYAxis[Num - 1] = set;
			if (set)
				setDualYAxisVisible(true);
		}

        public virtual bool getSerieDualYAxis(int Num)
        {
            if (Num > ColLabels.Length)
                return false;

            return SeriesDualYAxis[Num - 1];
        }

        /// <summary>
        /// Num is 1-based. Unlike the label and type setters there is no range check here, so Num
        /// must lie between 1 and the series count.
        /// </summary>
        public virtual void  setSerieVisualStyle(int Num, int visualStyle)
        {
            seriesVisualStyle[Num - 1] = visualStyle;
        }

        public virtual int getSerieVisualStyle(int Num)
        {
           return seriesVisualStyle[Num - 1];
        }

        public virtual void setLegendVisible(bool visibile)
        {
            LegendaVisibile = visibile;
        }

        public virtual bool getLegendVisible()
        {
            return LegendaVisibile;
        }

        /// <summary>
        /// Stores a db_posizionelegenda code; getLegendPositionName maps unknown codes to "none",
        /// which hides the legend.
        /// </summary>
        public virtual void setLegendPosition(int posizione)
        {
            posizioneLegenda = posizione;
        }

        public virtual int getLegendPosition()
        {
            return posizioneLegenda;
        }

        public virtual void setLabelOrientation(int orientation)
        {
            direzioneLabel = orientation;
        }

        public virtual int getLabelOrientation()
        {
            return direzioneLabel;
        }

        public virtual void setStackedChart(bool stacked)
        {
            stackedCharts = stacked;
        }

        public virtual bool getStackedChart()
        {
            return stackedCharts;
        }

        public virtual void setOutputFormat(int output)
        {
            
        }

        public virtual int getOutputFormat()
        {
            return - 1;
        }
        
        public virtual void setExplosion(int section, System.Double explosion)
        {
        }

        public virtual System.Double getExplosion(int section)
        {            
            return - 1;
        }
     
        public virtual void setBorderVisible(bool visibile)
        {
            bordoVisibile = visibile;
        }

        public virtual bool getBorderVisible()
        {
            return bordoVisibile;
        }

        public virtual void setAlpha(System.Double alpha)
        {
            trasparenza = alpha;
        }

        public virtual System.Double getAlpha()
        {
            return trasparenza;
        }     
        
        public virtual void setUrlString(System.String prefisso, int frameIndex, int formIndex)
        {
            prefixString = prefisso;
            frame = frameIndex;
            formIdx = formIndex;
        }

        public virtual void setHyperlink(bool cliccabile)
        {
            hyperlink = cliccabile;
        }

        public virtual bool getHyperlink()
        {
            return hyperlink;
        }

        public virtual void setTooltipsVisible(bool visibile)
        {
            tooltips = visibile;
        }

        public virtual bool getTooltipsVisible()
        {
            return tooltips;
        }

        public virtual void setShowPoints(bool visibile)
        {
            visibilitàPunti = visibile;
        }

        public virtual bool getShowPoints()
        {
            return visibilitàPunti;
        }

        public virtual void setOrientation(int orientamento)
        {
            orientation = orientamento;
        }

        public virtual int getOrientation()
        {
            return orientation;
        }

		public virtual void setPercentVisible(bool visibile)
		{
			showPercentValues = visibile;
		}

        public virtual bool getPercentVisible()
        {
            return showPercentValues;
        }

        /// <summary>
        /// Re-enables the automatic range; the bounds from setRangeX stay stored but are no longer
        /// written.
        /// </summary>
        public virtual void activateAutoRangeX()
        {
            autoRangeX = true;
        }

        public virtual bool AutoRangeX()
        {
            return autoRangeX;
        }

        public virtual void activateAutoRangeY()
        {
            autoRangeY = true;
        }

        public virtual bool AutoRangeY()
        {
            return autoRangeY;
        }

        public virtual void activateAutoRangeDualY()
        {
            dualAutoRangeY = true;
        }

        public virtual bool AutoRangeDualY()
        {
            return dualAutoRangeY;
        }

        /// <summary>
        /// Switches off the automatic range and stores the bounds CreateJS writes as hAxis minValue
        /// and maxValue.
        /// </summary>
        public virtual void  setRangeX(System.Double minValue, System.Double maxValue)
        {
            autoRangeX = false;
            MinValueX = minValue;
            MaxValueX = maxValue;
        }

        public virtual System.Double maxValueX()
        {
            return MaxValueX;
        }

        public virtual System.Double minValueX()
        {
            return MinValueX;
        }

        /// <summary>
        /// Like setRangeX for the vertical axis: clears autoRangeY and stores the vAxis minValue
        /// and maxValue.
        /// </summary>
        public virtual void  setRangeY(System.Double minValue, System.Double maxValue)
        {
            autoRangeY = false;
            MinValueY = minValue;
            MaxValueY = maxValue;
        }

        public virtual System.Double maxValueY()
        {
            return MaxValueY;
        }

        public virtual System.Double minValueY()
        {
            return MinValueY;
        }

        public virtual void setRangeDualY(System.Double minValue, System.Double maxValue)
        {
            dualAutoRangeY = false;
            dualMinValueY = minValue;
            dualMaxValueY = maxValue;
        }

        public virtual System.Double maxValueDualY()
        {
            return dualMaxValueY;
        }

        public virtual System.Double minValueDualY()
        {
            return dualMinValueY;
        }

        public virtual void setShowValueLabel(bool visibile)
        {
            mostraValori = visibile;
        }
        public virtual bool getShowValueLabel()
        {
            return mostraValori;
        }

		public virtual void  setXGridVisible(bool visibile)
		{
			showXGrid = visibile;
		}

        public virtual bool getXGridVisible()
        {
            return showXGrid;
        }

        public virtual void  setYGridVisible(bool visibile)
        {
            showYGrid = visibile;
        }

        public virtual bool getYGridVisible()
        {
            return showYGrid;
        }

        public virtual void setTimePeriod(int TimePeriod)
        {
            timePeriod = TimePeriod;
        }

        public virtual int getTimePeriod()
        {
            return timePeriod;
		}

        public virtual void setVisualStylePieGraph(int visualStyle)
        {
            visualStylePieGraph = visualStyle;
        }

        public virtual int getVisualStylePieGraph()
        {
            return visualStylePieGraph;
        }

        public virtual object getChartObject()
        {
            return null;
        }

        public virtual System.String getImageMap(System.String codice)
        {
            return "";
        }

        public virtual void setMainFrm(WebEntryPoint wep)
        {
            w = wep;
        }
        public virtual WebEntryPoint getMainFrm()
        {
            return w;
        }

        /*
        * Update the data read from recordset, series are separated in differents arrays
        */
        public int UpdateGraphRS(IDCachedRowSet recordSet, System.String[] seriesName)
        {
            // Clears the previous load first, so even a call that fails the field check leaves no
            // old rows behind.
            xValues.Clear();
            xDataType = "";
            for (int i = 0; i < yValues.Length; i++)
            {
                yValues[i].Clear();
            }
            for (int i = 0; i < seriesDataType.Length; i++)
            {
                seriesDataType[i] = "";
            }
            
            // The recordset needs one x column plus one column per series. With 2 series it needs
            // at least 3 fields; otherwise 41 is returned and nothing is read.
            if (recordSet.GetNumFields() < series + 1)
            {
                return 41;
            }
			IDCachedRowSetMetaData rsMetaData = recordSet.getMetaData();
			// Column indices are 1-based here. Column 1 supplies the x values, and a column
			// without a type is treated as text.
			xDataType = rsMetaData.getColumnType(1) != null ? getChartDataType(rsMetaData.getColumnType(1).Name) : "string";
            
            // Series i takes its type from column i + 1. The break stops at the series count, so
            // extra columns are ignored.
            for (int i = 1; i < recordSet.GetNumFields(); i++)
            {
                if (i > series)
                    break;
                
                System.Type aType = rsMetaData.getColumnType(i + 1);
                seriesDataType[i - 1] = aType != null ? getChartDataType(aType.Name) : "string";
            }

            // Reads every row from the first. Column 1 goes to xValues and columns 2 to series + 1
            // go to yValues[0] onward, so each list grows by one entry per row.
            recordSet.MoveFirst();
            while (!recordSet.EOF())
            {
                xValues.Add(recordSet.Get(1));
                for (int i = 0; i < series; i++)
                {
                    yValues[i].Add(recordSet.Get(i + 2));
                }
                recordSet.MoveNext();
            }
            return 40;
        }

        /// <summary>
        /// Does the same work as UpdateGraphRS for a table in an IMDBObj, where field indices are
        /// 0-based: field 0 holds x and fields 1 to series hold the series.
        /// </summary>
        public int UpdateGrahpIMDB(IMDBObj imdbObj, int IMDBDataSource, System.String[] seriesName)
        {
            xValues.Clear();
            xDataType = "";
            for (int i = 0; i < yValues.Length; i++)
            {
                yValues[i].Clear();
            }
            for (int i = 0; i < seriesDataType.Length; i++)
            {
                seriesDataType[i] = "";
            }

            // Needs series + 1 fields in the table; otherwise returns 41 after the data has been
            // cleared.
            if (imdbObj.TblNumField(IMDBDataSource) < series + 1)
            {
                return 41;
            }

			// Field types go through getIMDBDatatype, so this path can produce date and timeofday
			// cells, which the recordset path never does.
			xDataType = getIMDBDatatype(imdbObj.GetFldDataType(IMDBDataSource, 0));
            for (int i = 0; i < series; i++)
            {
				System.String serType = getIMDBDatatype(imdbObj.GetFldDataType(IMDBDataSource, i + 1));
                seriesDataType[i] = serType;
            }

            // Walks table IMDBDataSource from its first row, reading the value of each needed
            // field and advancing until Eof.
            imdbObj.TblMoveFirst(IMDBDataSource, 0);
            while (!imdbObj.Eof(IMDBDataSource, 0))
            {
                xValues.Add(imdbObj.Value(IMDBDataSource, 0, 0));
                for (int i = 0; i < series; i++)
                {
                    yValues[i].Add(imdbObj.Value(IMDBDataSource, i + 1, 0));
                }
                imdbObj.TblMoveNext(IMDBDataSource, 0);
            }

            return 40;
        }

        /// <summary>
        /// Stores the built JSON in GraphFile and always reports 40.
        /// </summary>
        public virtual int drawGraph()
        {
            setGraphFile(CreateJS());
            return 40;
        }

        /// <summary>
        /// Writes the JSON in three parts: the chart type name, a data object whose cols and rows
        /// must line up cell for cell, and an options object. Each series has its value column,
        /// then a style-role column if it has a visual style, then an annotation-role column if
        /// mostraValori is set. Every row writes its cells in that same order, so the cols loop and
        /// the rows loop must change together.
        /// </summary>
        public virtual System.String CreateJS()
        {
            VisAttrObj asob;
            // Chart-wide visual style. When it is null, the title, axis-title and legend text
            // styles, the gridline colors of shown grids and the background settings are left out.
            if (visualStyleGrafico != - 1)
                asob = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
            else
                asob = null;

			System.Text.StringBuilder chartJS = new System.Text.StringBuilder();
            chartJS.Append("{\"type\": \"" + getChartTypeName(tipoGrafico) + "\"");
            chartJS.Append(",\"data\": {");
            chartJS.Append("\"cols\": [");            
            // The x column is labelled with the x-axis title and typed with xDataType from the
            // last Update call.
            chartJS.Append("{\"label\": \"" + ReplaceSpecialChars(asseXLabel).stringValue() + "\", \"type\": \"" + xDataType + "\"}, "); //x-axis
            for (int i = 0; i < series; i ++)
            {
                chartJS.Append("{\"label\":\"" + ReplaceSpecialChars(ColLabels[i]).stringValue() + "\"");
                chartJS.Append(", \"type\": \"" + seriesDataType[i] + "\"}");
                // Role columns follow their value column so they apply to that series. With 2
                // styled series and mostraValori set, cols holds 1 + 2 × 3 = 7 columns.
                if (seriesVisualStyle[i] != - 1)
                {
                    chartJS.Append(", {\"type\": \"string\", \"p\":{\"role\":\"style\"}}");
                }
				if (mostraValori)
				{
			        chartJS.Append(", {\"type\": \"string\", \"p\":{\"role\":\"annotation\"}}");
				}
                if (i != series - 1)
                {
                    chartJS.Append(",");
                }
            }
            chartJS.Append("]"); //close cols
            chartJS.Append(", \"rows\": [");

            // One row object per x value. Rows are driven by xValues, so each series list must
            // hold at least xValues.Count entries.
            for (int x=0; x<xValues.Count; x++) {
                chartJS.Append("{\"c\": [");
                //x-axis
                if (xDataType.Equals("string"))
                {
                    // Text cells are quoted and passed through ReplaceSpecialChars, so quotes and
                    // apostrophes in the data cannot break the JSON.
                    chartJS.Append("{\"v\": \"" + ReplaceSpecialChars(xValues[x].ToString()).stringValue() + "\"},");
				} else if (xDataType.Equals("date") || xDataType.Equals("datetime") || xDataType.Equals("timeofday"))
				{
					// Date-like x values are read as IDVariant dates and written in the Date(...)
					// string form with the month made 0-based: March becomes 2, January 0.
					System.DateTime date  = ((IDVariant)xValues[x]).dateValue();
					System.String aDate = date.Year + "," + (date.Month - 1) + "," + date.Day + "," + date.Hour + "," + date.Minute + "," + date.Second + "," + date.Millisecond;
			        chartJS.Append("{\"v\": \"Date("+ aDate +")\"},");
				}
				else
				{
					// Other types, numbers and booleans, are written unquoted from ToString.
					chartJS.Append("{\"v\": " + xValues[x].ToString() + "},");
				}

                //Series
                for (int i=0; i<series; i++) {
                    System.Collections.ArrayList yValuesSerie = yValues[i];
					if (seriesDataType[i].Equals("string")) {
                        chartJS.Append("{\"v\": \"" + ReplaceSpecialChars(yValuesSerie[x].ToString()).stringValue() + "\"}");
					} else if (seriesDataType[i].Equals("date") || seriesDataType[i].Equals("datetime") || seriesDataType[i].Equals("timeofday"))
					{
					    // Date-like series values are parsed from their string form, not read as
					    // IDVariant dates, then written in the same Date(...) form with a 0-based
					    // month.
					    System.DateTime a_datetime  = System.DateTime.Parse(yValuesSerie[x].ToString());
						System.String aDatetime = a_datetime.Year + "," + (a_datetime.Month - 1) + "," + a_datetime.Day + "," + a_datetime.Hour + "," + a_datetime.Minute + "," + a_datetime.Second + "," + a_datetime.Millisecond;
				        chartJS.Append("{\"v\": \"Date("+ aDatetime +")\"}");
					}
					else {
                        // An empty value becomes a JSON null, so a missing number leaves a gap
                        // instead of an invalid token.
                        chartJS.Append("{\"v\": " + ((yValuesSerie[x].ToString().Length == 0) ? "null" : yValuesSerie[x]) + "}");
                    }
					// Style cell for the style-role column added to cols, built from the border
					// color and border width of the series visual style.
					if (seriesVisualStyle[i] != - 1)
					{
						VisAttrObj vao = w.VisualStyleList.VisualAttribute(seriesVisualStyle[i]);
						chartJS.Append(",{\"v\": \"stroke-color: " + Glb.GetWebColor(vao.CBorColor(1)) + ";");
					    // The border width is divided by 4, turned from points into pixels (× 96 /
					    // 72), floored and capped at 5. A width of 9 gives 2.25 pt, which becomes
					    // 3 px; a width of 24 gives 8, which is capped to 5. The gridlines use the
					    // same formula.
					    double strokewidth = System.Math.Floor((double) (vao.CBorWidth(1) / 4.0 / 72.0) * 96.0);
					    if (strokewidth > 5) { strokewidth = 5; }
					    chartJS.Append("stroke-width:" + strokewidth + "\"}");
					}
                    // Annotation cell for the annotation-role column, holding the value as text so
                    // it is shown next to the point.
                    if (mostraValori)
                    {
                        //<annotation text property>
                        chartJS.Append(", {\"v\": \"" + ReplaceSpecialChars(yValuesSerie[x].ToString()).stringValue() +"\"}");
                    }
                    if (i<series-1) {
                        chartJS.Append(",");
                    }
                }
                chartJS.Append("]}"); //close row
                if (x<xValues.Count-1) {
                    chartJS.Append(",");
                }
            }
            // Closes rows and data. The options part always follows, so the root object always has
            // type, data and options.
            chartJS.Append("]}, "); //close rows & data

            // Non-empty raw options replace the whole generated options object, so every setting
            // below is ignored, including title, axes and legend.
            if (options != null && options.Length > 0)
            {
                chartJS.Append("\"options\": " + options);
            }
            else
            {
                chartJS.Append("\"options\": {");
                
                //Bar in various colors
                if (tipoGrafico == db_grafico_pie ||
                    tipoGrafico == db_grafico_pie3d ||
                    tipoGrafico == db_grafico_ring ||
                    tipoGrafico == db_grafico_bubble)
                {
					// assume series 1 only
					System.Collections.ArrayList colors = serieColors[0];
					if (colors.Count > 0)
					{
						chartJS.Append("\"colors\":[");
						// One color per x value, reused in turn: with 3 colors and 5 values the
						// indices are 0, 1, 2, 0, 1. With no colors stored, the colors key is left
						// out.
						for (int x=0; x<xValues.Count; x++) {
							chartJS.Append("\"" + colors[x % colors.Count] + "\"");
		                    if (x < xValues.Count - 1)
		                    {
		                        chartJS.Append(",");
		                    }
		                }
		                chartJS.Append("],");
					}
                }
                
                //Series parameters
                chartJS.Append("\"series\": [");
                // One object per series, even an empty one, keeps the series options matched by
                // position to the series columns.
                for (int i = 0; i < series; i++) {
                    chartJS.Append("{");
                    bool aggiunta = false;
                    // Per-series types are written only for mixed or combo charts, and only when
                    // the series type is not -1. A type without a name, such as SER_PIE3D, writes
                    // an empty string.
                    if (graficoMisto || tipoGrafico == db_grafico_combo)
                    {
                        if (SeriesTypes[i] > - 1)
                        {
                            chartJS.Append("\"type\": \"" + getChartSeriesType(SeriesTypes[i]) + "\"");
                            aggiunta = true;
                        }
                    }
                    // A series color comes from color index 4 of its visual style; pie, 3D pie and
                    // ring charts skip it and take slice colors only from the colors list above.
                    // aggiunta tells whether a type was already written and a comma is needed.
                    if (seriesVisualStyle[i] != - 1 && tipoGrafico != db_grafico_pie && tipoGrafico != db_grafico_pie3d && tipoGrafico != db_grafico_ring)
                    {
                        VisAttrObj vao = w.VisualStyleList.VisualAttribute(seriesVisualStyle[i]);
						String color = Glb.GetWebColor(vao.Color(4));
                        if (aggiunta)
                        {
                            chartJS.Append(",");
                        }
                        chartJS.Append("\"color\": \"" + color + "\"");
                    }
                    chartJS.Append("}");
                    
                    if (i < series - 1)
                    {
                        chartJS.Append(",");
                    }
                }
                chartJS.Append("]"); //close series

                // Only the title is written, and it goes through ReplaceSpecialChars like all text
                // taken from settings.
                chartJS.Append(",\"title\": \"" + ReplaceSpecialChars(titolo).stringValue() + "\"");
                if (asob != null)
                {
                    // The title font and color come from the chart visual style, with the font
                    // size written in points.
                    System.Drawing.Font f = AGraph.getFont(asob.Font(AOF_TITLE_FONT));
                    chartJS.Append(",\"titleTextStyle\": {");
                    chartJS.Append("\"fontName\":\"" + f.FontFamily.Name + "\"");
                    chartJS.Append(",\"fontSize\":" + f.SizeInPoints);
                    chartJS.Append(",\"color\":\"" + Glb.GetWebColor(asob.Color(AOF_TITLE_COLOR)) + "\"");
                    chartJS.Append("}");
                }

                //X Axis options
                chartJS.Append(",\"hAxis\": {");
                // A hidden axis gets only textPosition none, so its title, range, gridlines and
                // text style are all left out.
                if (! asseXVisibile)
                {
                    chartJS.Append("\"textPosition\": \"none\"");
                }
                else
                {
                    chartJS.Append("\"title\": \"" + ReplaceSpecialChars(asseXLabel).stringValue() + "\"");
                    if (asob != null)
                    {
                        System.Drawing.Font f = AGraph.getFont(asob.Font(AOF_AXIS_FONT));
                        chartJS.Append(",\"titleTextStyle\": {");
                        chartJS.Append("\"fontName\": \"" + f.FontFamily.Name + "\"");
                        chartJS.Append(", \"fontSize\": " + f.SizeInPoints);
                        chartJS.Append(", \"color\": \"" + Glb.GetWebColor(asob.Color(AOF_BORCOLOR_ALT_BOTTOM)) + "\"}");
                    }

					if (!autoRangeX)
					{
	                    // Invariant culture keeps a dot as decimal separator, so 2.5 is written
	                    // 2.5 and not 2,5, which would break the JSON on servers with a comma
	                    // culture.
	                    chartJS.Append(", \"minValue\":" + MinValueX.ToString(System.Globalization.CultureInfo.InvariantCulture));
	                    chartJS.Append(", \"maxValue\":" + MaxValueX.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}

					chartJS.Append(",\"gridlines\": {");
					// Hidden gridlines are made transparent rather than removed. Shown gridlines
					// without a chart visual style get an empty object, which leaves the library
					// defaults.
					if (!showXGrid)
					{
                        chartJS.Append("\"color\": \"transparent\"");
					} else if (asob != null) {
                        chartJS.Append("\"color\" : \"" + Glb.GetWebColor(asob.CBorColor(AOF_BOTTOM_BORDER)) + "\"");
                        double strokewidth = System.Math.Floor((double) (asob.CBorWidth(AOF_BOTTOM_BORDER) / 4.0 / 72.0) * 96.0);
                        if (strokewidth > 5) { strokewidth = 5; }
                        chartJS.Append(",\"lineWidth\" : " + strokewidth);
                        // drawBorder is false only when the bottom border type equals
                        // AOF_BORDER_INVISIBLE.
                        chartJS.Append(",\"drawBorder\" : " + ((asob.BorderType(AOF_BOTTOM_BORDER) == AOF_BORDER_INVISIBLE) ? "false" : "true")); 
					}
                    chartJS.Append("}");

                    // Tick label font and color come from slot 1 of the axis visual style, which
                    // is separate from the chart visual style used for the axis title.
                    if (visualStyleAsseX != - 1)
                    {
                        VisAttrObj aAsseX = w.VisualStyleList.VisualAttribute(visualStyleAsseX);
                        int ASSE_X_FONT = 1;
                        int ASSE_X_FONT_COLOR = 1;
                        System.Drawing.Font ft = AGraph.getFont(aAsseX.Font(ASSE_X_FONT));
                        chartJS.Append(", \"textStyle\": {");
                        chartJS.Append("\"fontName\": \"" + ft.FontFamily.Name + "\",");
                        chartJS.Append("\"fontSize\": " + ft.SizeInPoints + ",");
                        chartJS.Append("\"color\": \"" + Glb.GetWebColor(aAsseX.Color(ASSE_X_FONT_COLOR)) + "\"");
                        chartJS.Append("}");
                    }
				}
                chartJS.Append("}"); //close hAxis
                
                //Y Axis options
                chartJS.Append(",\"vAxis\": {");
                // The vertical axis is built like hAxis from asseYVisibile, asseYLabel, the Y
                // range, showYGrid and visualStyleAsseY, with gridline color and width taken from
                // the left border.
                if (! asseYVisibile)
                {
                    chartJS.Append("\"textPosition\": \"none\"");
                }
                else
                {
                    chartJS.Append("\"title\": \"" + ReplaceSpecialChars(asseYLabel).stringValue() + "\"");
                    if (asob != null)
                    {
                        System.Drawing.Font f = AGraph.getFont(asob.Font(AOF_AXIS_FONT));
                        chartJS.Append(",\"titleTextStyle\": {");
                        chartJS.Append("\"fontName\": \"" + f.FontFamily.Name + "\"");
                        chartJS.Append(", \"fontSize\": " + f.SizeInPoints);
                        chartJS.Append(", \"color\": \"" + Glb.GetWebColor(asob.Color(AOF_BORCOLOR_ALT_BOTTOM)) + "\"}");
                    }

                    if (!autoRangeY)
					{
						chartJS.Append(", \"minValue\":" + MinValueY.ToString(System.Globalization.CultureInfo.InvariantCulture));
						chartJS.Append(", \"maxValue\":" + MaxValueY.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}

					chartJS.Append(",\"gridlines\": {");
					if (!showYGrid)
					{
                        chartJS.Append("\"color\": \"transparent\"");
					} else if (asob != null) {
                        chartJS.Append("\"color\" : \"" + Glb.GetWebColor(asob.CBorColor(AOF_LEFT_BORDER)) + "\"");
                        double strokewidth = System.Math.Floor((double) (asob.CBorWidth(AOF_LEFT_BORDER) / 4.0 / 72.0) * 96.0);
                        if (strokewidth > 5) { strokewidth = 5; }
                        chartJS.Append(",\"lineWidth\" : " + strokewidth);
                        chartJS.Append(",\"drawBorder\" : " + ((asob.BorderType(AOF_BOTTOM_BORDER) == AOF_BORDER_INVISIBLE) ? "false" : "true")); 
					}
                    chartJS.Append("}");

                    if (visualStyleAsseY != - 1)
                    {
                        VisAttrObj aAsseY = w.VisualStyleList.VisualAttribute(visualStyleAsseY);
                        int ASSE_Y_FONT = 1;
                        int ASSE_Y_FONT_COLOR = 1;
                        System.Drawing.Font ft = AGraph.getFont(aAsseY.Font(ASSE_Y_FONT));
                        chartJS.Append(", \"textStyle\": {");
                        chartJS.Append("\"fontName\": \"" + ft.FontFamily.Name + "\",");
                        chartJS.Append("\"fontSize\": " + ft.SizeInPoints + ",");
                        chartJS.Append("\"color\": \"" + Glb.GetWebColor(aAsseY.Color(ASSE_Y_FONT_COLOR)) + "\"");
                        chartJS.Append("}");
                    }
				}
                chartJS.Append("}"); //close vAxis
                
                //Legend options
                chartJS.Append(", \"legend\": {");
                // getLegendPositionName gives "none" for any code other than the four positions.
                chartJS.Append("\"position\": \"" + getLegendPositionName() + "\"");
                if (posizioneLegenda == db_posizionelegenda_left)
                {
                    chartJS.Append(", \"targetAxisIndex\": 1");
                }
                if (asob != null)
                {
                    chartJS.Append(", \"textStyle\" : {");
                    System.Drawing.Font ft = AGraph.getFont(asob.Font(AOF_KEY_FONT));
                    chartJS.Append("\"fontName\" : \"" + ft.FontFamily.Name + "\"");
                    chartJS.Append(", \"fontSize\" : " + ft.SizeInPoints);
                    chartJS.Append(", \"color\" : \"" + Glb.GetWebColor(asob.Color(AOF_KEY_COLOR)) + "\"");
                    chartJS.Append("}");
                }
                chartJS.Append("}");

                //Tooltips
                if (tooltips)
                {
                    // Tooltips appear on focus when enabled and never appear when disabled.
                    chartJS.Append(", \"tooltip\" : {\"trigger\": \"focus\"}");
                }
                else {
                    chartJS.Append(", \"tooltip\" : {\"trigger\": \"none\"}");
                }
                
                //Background options
                if (asob != null)
                {
                    // The plot area and the outer background take different colors from the chart
                    // visual style, and the outer border width is fixed at 2.
                    chartJS.Append(", \"chartArea\": {");
                    chartJS.Append("\"backgroundColor\": {\"fill\": \"" + Glb.GetWebColor(asob.Color(AOF_BACKGROUND_ALT)) + "\"");
                    chartJS.Append("}}");
                    
                    chartJS.Append(", \"backgroundColor\": {");
                    chartJS.Append("\"fill\" : \"" + Glb.GetWebColor(asob.Color(AOF_BACKGROUND)) + "\"");
                    chartJS.Append(", \"stroke\": \"" + Glb.GetWebColor(asob.Color(AOF_BORCOLOR_BACK)) + "\"");
                    chartJS.Append(", \"strokeWidth\": " + 2);
                    chartJS.Append("}");
                }

				// isStacked is always written, as true or false.
				chartJS.Append(",\"isStacked\":" + (stackedCharts ? "true" : "false"));
				
                if (tipoGrafico == db_grafico_ring)
                {
                    // Any ringHole above -1 is used as is, including 0, while the default -1 gives
                    // 0.4. The en-GB culture writes a dot as decimal separator, so 0.4 stays 0.4
                    // in the JSON.
                    double hole = ringHole > - 1 ? ringHole : 0.4;
                    chartJS.Append(", \"pieHole\": " + hole.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-GB")));
                }
				// 3D pie charts share the PieChart type name and differ here only by is3D.
				if (tipoGrafico == db_grafico_pie3d)
				{
                    chartJS.Append(", \"is3D\": true");
                }
                
                chartJS.Append("}"); //close options
            }
            chartJS.Append("}"); //close root object
            return chartJS.ToString();
        }

		public virtual void  Render(WebEntryPoint w, System.String GraphCode)
        {}

        /// <summary>
        /// Wraps a plain string so it can take the IDVariant path below.
        /// </summary>
        public IDVariant ReplaceSpecialChars(System.String str)
        {
            return ReplaceSpecialChars(new IDVariant(str));
        }
        public IDVariant ReplaceSpecialChars(IDVariant str)
        {
            IDVariant reply;
            // Apostrophes are replaced with the &#39; entity before the JSON escape, so l'anno
            // becomes l&#39;anno and the result can sit inside a double-quoted JSON string.
            reply = IDL.Replace(str, new IDVariant("'"), new IDVariant("&#39;"));
            // Backslashes, quotes and control characters are escaped as JSON strings require.
            reply = new IDVariant(XMLDoc.SafeJSON(reply.stringValue()));
            return reply;
        }

		public System.String getChartTypeName(int type)
		{
			System.String reply = "";

			// A mixed chart is always ComboChart whatever the type code. Otherwise an unlisted
			// code, such as the default 42, yields an empty name.
			if (graficoMisto)
			{
                reply = "ComboChart";
            }
            else
            {
				switch (type)
                {
                    case db_grafico_column:
                        reply = "ColumnChart";
                        break;
                    case db_grafico_line:
                        reply = "LineChart";
                        break;
                    case db_grafico_area:
                        reply = "AreaChart";
                        break;
                    case db_grafico_bubble:
                        reply = "BubbleChart";
                        break;
                    case db_grafico_calendar:
                        reply = "Calendar";
                        break;
                    case db_grafico_candlestick:
                        reply = "CandlestickChart";
                        break;
                    case db_grafico_combo:
                        reply = "ComboChart";
                        break;
                    // Pie, 3D pie and ring share one name; CreateJS tells them apart through is3D
                    // and pieHole.
                    case db_grafico_pie:
                    case db_grafico_pie3d:
                    case db_grafico_ring:
                        reply = "PieChart";
                        break;
                    case db_grafico_scatter:
                        reply = "ScatterChart";
                        break;
                    case db_grafico_steppedarea:
                        reply = "SteppedAreaChart";
                        break;
                    case db_grafico_table:
                        reply = "Table";
                        break;
                    case db_grafico_timeline:
                        reply = "Timeline";
                        break;
                    case db_grafico_treemap:
                        reply = "TreeMap";
                        break;
                    case db_grafico_gauge:
                        reply = "Gauge";
                        break;
                    case db_grafico_geochart:
                        reply = "GeoChart";
                        break;
                    case db_grafico_histogram:
                        reply = "Histogram";
                        break;
                    case db_grafico_orgchart:
                        reply = "OrgChart";
                        break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Reverse of getChartTypeName. PieChart maps back only to the plain pie code, and an
        /// unknown name gives -1.
        /// </summary>
        public int getChartTypeCode(System.String typeName)
        {
            int reply = - 1;
            
            switch(typeName)
            {
                case "ColumnChart": reply = db_grafico_column; break;
                case "LineChart": reply = db_grafico_line; break;
                case "AreaChart": reply = db_grafico_area; break;
                case "BubbleChart": reply = db_grafico_bubble; break;
                case "Calendar": reply = db_grafico_calendar; break;
                case "CandlestickChart": reply = db_grafico_candlestick; break;
                case "ComboChart": reply = db_grafico_combo; break;
                case "PieChart": reply = db_grafico_pie; break;
                case "ScatterChart": reply = db_grafico_scatter; break;
                case "SteppedAreaChart": reply = db_grafico_steppedarea; break;
                case "Table": reply = db_grafico_table; break;
                case "Timeline": reply = db_grafico_timeline; break;
                case "TreeMap": reply = db_grafico_treemap; break;
                case "Gauge": reply = db_grafico_gauge; break;
                case "GeoChart": reply = db_grafico_geochart; break;
                case "Histogram": reply = db_grafico_histogram; break;
                case "OrgChart": reply = db_grafico_orgchart; break;
            }

            return reply;
        }

        /// <summary>
        /// Unlisted codes, including SER_PIE3D and -1, give an empty string.
        /// </summary>
        public System.String getChartSeriesType(int type)
        {
            System.String reply = "";

            switch(type)
            {
                case SER_LINE: reply = "line"; break;
                case SER_BAR: reply = "bars"; break;
            }

            return reply;
        }
        
		/// <summary>
		/// Maps a .NET type name (Type.Name, not the full name) to a cell type. Numeric types give
		/// number, Boolean gives boolean and DateTime gives datetime; anything else, such as String
		/// or Byte, gives string.
		/// </summary>
		public System.String getChartDataType(System.String type)
		{
            //string, number, boolean, date, datetime, timeofday
            System.String reply = "string";

            switch(type)
            {
                case "Int64":
                case "Int32":
                case "Int16":
                case "Decimal":
                case "Double":
                case "Single":
                case "UInt64":
                case "UInt32":
                case "UInt16":
                    reply = "number";
                    break;
                case "Boolean":
                    reply = "boolean";
                    break;
                case "DateTime":
                    reply = "datetime";
                    break;
            }

            return reply;
        }

        public System.String getLegendPositionName()
        {
            System.String reply = "none";
            switch(posizioneLegenda)
            {
                case db_posizionelegenda_bottom: reply = "bottom"; break;
                case db_posizionelegenda_top: reply = "top"; break;
                case db_posizionelegenda_right: reply = "right"; break;
                case db_posizionelegenda_left: reply = "left"; break;
            }

            return reply;
        }

        /// <summary>
        /// Maps field type codes from GetFldDataType to cell types as listed here: codes 1 to 4
        /// give number, and any code not listed gives string.
        /// </summary>
        public System.String getIMDBDatatype(int type)
        {
            System.String reply = "string";

            switch(type)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    reply = "number"; break;
                case 6: reply = "date"; break;
                case 7: reply = "timeofday"; break;
                case 8: reply = "datetime"; break;
                case 11: reply = "boolean"; break;
            }

            return reply;
        }
        
		public System.String GraphOptions()
		{
            return options;
        }

        /// <summary>
        /// Stores raw options JSON that CreateJS writes unchanged, so it must be a complete JSON
        /// object.
        /// </summary>
        public void set_GraphOptions(System.String opt)
        {
            options = opt;
        }

    }
}
