/*
 * Collects chart settings and tabular data, then turns them into a text fragment of jqPlot data
 * and options that is stored in GraphFile. Callers set options through the setter pairs and call
 * setNumSeries to size the per-series arrays. They then call one of the drawGraph overloads. Those
 * overloads record the size, copy rows from a cached row set or an in-memory table into xValues
 * and yValues, and call CreateJS. CreateJS reads every setting along with the visual styles looked
 * up through the WebEntryPoint given to setMainFrm. Labels and text values pass through
 * ReplaceSpecialChars before they are written into quoted literals.
 */
using System;
using System.Collections;
using System.Text;
using System.Drawing;

namespace com.obrivia.ids
{
	/// <summary>
	/// Settings persist across drawGraph calls, while each data load clears and refills xValues and
	/// yValues before reading rows.
	/// </summary>
	public class GraphLibraryJQPlot : IAGraphLibrary 
	{
		internal bool graficoMisto = false;
		internal bool graficoMisto3D = false;
		/// <summary>
		/// Receives the output of CreateJS on each drawGraph(): the data array and the options
		/// object joined by a comma.
		/// </summary>
		public String GraphFile="";
		public String ChartJS;
		public int IMDBDataSource = -1;
		/// <summary>
		/// Number of series that CreateJS and the loaders loop over. It is changed only by
		/// setNumSeries, which also resizes the per-series arrays and yValues to match.
		/// </summary>
		public int series = 1;
		private String prefixString="";
		private int frame = 1;
		private WebEntryPoint w = null;
		private String titolo="";
		private String sottotitolo="";
		/// <summary>
		/// Chart type code tested throughout the loaders and CreateJS; a single series can override
		/// it through SeriesTypes.
		/// </summary>
		private int tipoGrafico = 42;
		private bool asseXVisibile = true;
		private String asseXLabel="";
		private bool asseYVisibile = true;
		private String asseYLabel="";
		private bool dualAsseYVisibile = false;
		private String dualAsseYLabel="";
		private bool LegendaVisibile = true;
		private int posizioneLegenda = 5;
		/// <summary>
		/// These per-series arrays are indexed from zero, while the public setters take 1-based
		/// series numbers. They stay null until setNumSeries runs.
		/// </summary>
		internal String[] ColLabels;
		internal int[] SeriesTypes;
		internal bool[] SeriesDualYAxis;
		private double explosionPixel = 20;
		private bool bordoVisibile = true;
		private double trasparenza = 1;
		private bool visibilitàPunti = true;
		private bool tooltips = true;
		private int orientation = 1;
		private int formIdx;

		private bool showPercentValues = false;
		internal bool mostraValori = false;
		private bool showYGrid = false;
		private bool showXGrid = false;
		private bool autoRangeY = true;
		/// <summary>
		/// Used only when autoRangeY is false; setRangeY sets both values and clears that flag.
		/// </summary>
		private double MinValueY, MaxValueY;
		private bool dualAutoRangeY = true;
		private double dualMinValueY, dualMaxValueY;
		/// <summary>
		/// yValues[s] holds the Y values of series s, aligned by index with xValues. An empty
		/// IDVariant marks an X for which that series has no value.
		/// </summary>
		private ArrayList xValues = new ArrayList();
		private ArrayList[] yValues = {new ArrayList()};
		/// <summary>
		/// Maps a section number to true, and every marked section shares the single explosionPixel
		/// value. It is created by setNumSeries, so setExplosion needs that call first.
		/// </summary>
		private Hashtable explosions;
		private bool stackedCharts = false;
		private bool dualYAxis = false;
		/// <summary>
		/// Selects the date format for types 8 and 9: 0 gives year only, 1 gives month and year,
		/// and any other value gives the full date.
		/// </summary>
		private int timePeriod = 2;
		private bool hyperlink = false;
		private int visualStyleGrafico = -1;
		private int visualStyleAsseX = -1;
		private int visualStyleAsseY = -1;
		private int visualStyleAsseYDuale = -1;
		private int visualStylePieGraph = -1;
		private int direzioneLabel = 0;
		private int[]  seriesVisualStyle;
    public int width = 800;
    public int heigth = 600;

		public virtual void setTitleandSubtitle(String nome, String descrizione){
			titolo = nome;
			sottotitolo = descrizione;
		}
		public virtual String getSubtitle() {
			return sottotitolo;
		}
		public virtual void setTitle(String titolo) {
			this.titolo = titolo;
		}
		public virtual String getTitle() {
			return titolo;
		}
		public virtual void setChartType(int tipo) {
			tipoGrafico = tipo;
		}
		public virtual int getChartType() {
			return tipoGrafico;
		}
		public virtual void setXAxisVisible(bool visibile) {
			asseXVisibile = visibile;
		}
		public virtual bool getXAxisVisible() {
			return asseXVisibile;
		}    
		public virtual void setLabelXAxis(String label) {
			asseXLabel = label;
		}
		public virtual String getLabelXAxis() {
			return asseXLabel;
		}    
		public virtual void setVisualStyleXAxis(int visualStyle) {
			visualStyleAsseX = visualStyle;
		}
		public virtual int getVisualStyleXAxis() {
			return visualStyleAsseX;
		}    
		public virtual void setYAxisVisible(bool visibile) {
			asseYVisibile = visibile;
		}
		public virtual bool getYAxisVisible() {
			return asseYVisibile;
		}    
		public virtual void setLabelYAxis(String label) {
			asseYLabel = label;
		}	
		public virtual String getLabelYAxis() {
			return asseYLabel;
		}    
		public virtual void setVisualStyleYAxis(int visualStyle) {
			visualStyleAsseY = visualStyle;
		}
		public virtual int getVisualStyleYAxis() {
			return visualStyleAsseY;
		}    
		public virtual void setVisualStyleDualYAxis(int visualStyle) {
			visualStyleAsseYDuale =visualStyle;
		}
		public virtual int getVisualStyleDualYAxis() {
			return visualStyleAsseYDuale;
		}    
		public virtual void setDualYAxisVisible(bool visible) {
			dualAsseYVisibile = visible;
		}
		public virtual bool getDualYAxisVisible() {
			return dualAsseYVisibile;
		}
		public virtual void setDualLabelYAxis(String label) {
			dualAsseYLabel=label;
		}
		public virtual String getDualLabelYAxis() {
			return dualAsseYLabel;
		}
		public virtual void setVisualStyleChart(int visualStyle) {
			visualStyleGrafico = visualStyle;
		}
		public virtual int getVisualStyleChart() {
			return visualStyleGrafico;
		}	
		public virtual void setSerieColors(int serieNum, IDArray colors) {
		}
		public virtual IDArray getSerieColors(int serieNum) {
			return null;
		}
		public virtual void setRingHole(double holePerc) {}
		public virtual double getRingHole() { return -1;}
		/// <summary>
		/// Stores the requested size in width and heigth and refills xValues and yValues from the
		/// row set. It then builds the script into GraphFile through drawGraph(), whose status it
		/// returns.
		/// </summary>
		public virtual int drawGraph(IDCachedRowSet RS, int Width, int Height,  int formato) {
      width = Width;
      heigth = Height;
			UpdateGraphRS(RS, ColLabels);
			return drawGraph();
		}
		/// <summary>
		/// Same sequence as the row set overload, but it reads the in-memory table selected by
		/// dataSource, whose columns are 0-based.
		/// </summary>
		public virtual int drawGraph(IMDBObj IMDB, int dataSource, int Width, int Height, int formato) {
      width = Width;
      heigth = Height;
			UpdateGrahpIMDB(IMDB, dataSource, ColLabels);
			return drawGraph();
		}
		public virtual void setGraphFile(String gf) {
			GraphFile = gf;
		}
		public virtual String getGraphFile() {
			return GraphFile;
		}
		/// <summary>
		/// Resizes the four per-series arrays, keeping the entries that both sizes share. New slots
		/// get the defaults: empty label, style -1, type -1 and the primary Y axis. Going from 3 to
		/// 5 series keeps labels 1 to 3 and adds two empty ones; going to 2 drops the third.
		/// </summary>
		public virtual void setNumSeries(int Num)  {  
			String[] tempC = ColLabels;
			ColLabels = new String[Num];
			for (int i=0;i<Num;i++) {
				ColLabels[i] = "";
			}    
			int[] tempStyle = seriesVisualStyle;
			seriesVisualStyle = new int[Num];
			for (int i=0;i<Num;i++) {
				seriesVisualStyle[i] = -1;
			}    
			int[] tempType = SeriesTypes;
			SeriesTypes  = new int[Num];
			for (int i=0;i<Num;i++) {
				SeriesTypes[i] = -1;
			}    
			bool[] tempYAxis = SeriesDualYAxis;
			SeriesDualYAxis =  new bool[Num];
			for (int i=0;i<Num;i++) {
				SeriesDualYAxis[i] = false;
			}    
			if (tempC!=null) {
				for (int i=0;i<Math.Min(tempC.Length, ColLabels.Length);i++) {
					ColLabels[i] = tempC[i];
				}
			}
			if (tempStyle!=null) {
				for (int i=0;i<Math.Min(tempStyle.Length, seriesVisualStyle.Length);i++) {
					seriesVisualStyle[i] = tempStyle[i];
				}
			}
			if (tempType!=null) {
				for (int i=0;i<Math.Min(tempType.Length, SeriesTypes.Length);i++) {
					SeriesTypes[i] = tempType[i];
				}
			}
			if (tempYAxis!=null) {
				for (int i=0;i<Math.Min(tempYAxis.Length, SeriesDualYAxis.Length);i++) {
					SeriesDualYAxis[i] = tempYAxis[i];
				}
			}
			// Explosions and all Y data are discarded here, so data must be loaded again after
			// this call. yValues needs exactly series lists because the loaders index it by series
			// number.
			explosions = new Hashtable();
			yValues = new ArrayList[Num];
			for (int i=0;i<Num;i++) {
				yValues[i] = new ArrayList();
			} 
			series = Num;
		}
		public virtual int getNumSeries() {
			if (ColLabels == null) return 0;
			return ColLabels.Length;
		}
		/// <summary>
		/// Series numbers are 1-based; a number above the series count is ignored.
		/// </summary>
		public virtual void setSerieLabel(int Num, String Label) {
			if (ColLabels == null || ColLabels.Length < Num) return;
			ColLabels[Num-1] = Label;
		}
		public virtual String getSerieLabel(int Num) {
			if (Num > ColLabels.Length) {
				return "";
			}
			return ColLabels[Num-1];
		}
		/// <summary>
		/// A type other than -1 replaces the chart type for this series when CreateJS picks its
		/// renderer; type 2 also sets graficoMisto3D.
		/// </summary>
		public virtual void setSerieType(int Num, int type) {
			if (SeriesTypes == null || SeriesTypes.Length < Num) return;
			SeriesTypes[Num-1] = type;
			if (type==2) graficoMisto3D = true;
		}
		public virtual int getSerieType(int Num) {
			if (Num > SeriesTypes.Length) { return -1; }
			return SeriesTypes[Num-1];
		}
		/// <summary>
		/// Marking a series also turns on dualAsseYVisibile, which CreateJS needs, together with at
		/// least one marked series, before it writes y2axis. Clearing the mark leaves that
		/// visibility on.
		/// </summary>
		public virtual void setSerieDualYAxis(int Num, bool set ){
			if (ColLabels == null || Num<1 || Num>ColLabels.Length) return;
        SeriesDualYAxis[Num-1] = set;
      if (set) setDualYAxisVisible(true);
		}
		public virtual bool getSerieDualYAxis(int Num){
			if (Num > ColLabels.Length) {
				return false;
			}
			return SeriesDualYAxis[Num-1];
		}
		public virtual void setSerieVisualStyle(int Num, int visualStyle) {
			seriesVisualStyle[Num-1] = visualStyle;
		}
		public virtual int getSerieVisualStyle(int Num) {
			return seriesVisualStyle[Num-1];
		}
		public virtual void setLegendVisible(bool visibile) {
			LegendaVisibile = visibile;
		}
		public virtual bool getLegendVisible() {
			return LegendaVisibile;
		}	
		public virtual void setLegendPosition(int posizione) {
			posizioneLegenda = posizione;
		}
		public virtual int getLegendPosition() {
			return posizioneLegenda;
		}
		public virtual void setLabelOrientation(int orientation) {
			direzioneLabel = orientation;
		}
		public virtual int getLabelOrientation() {
			return direzioneLabel;
		}
		public virtual void setStackedChart(bool stacked) {
			stackedCharts = stacked;
		}
		public virtual bool getStackedChart() {
			return stackedCharts;
		}
		public virtual void setOutputFormat(int output) {
		}
		public virtual int getOutputFormat() {
			return -1;
		}
		/// <summary>
		/// Section 0 clears every mark, and explosion 0 unmarks one section. Any other value marks
		/// the section and overwrites the offset shared by all marked sections, so setExplosion(1,
		/// 10) then setExplosion(2, 30) leaves both at 30.
		/// </summary>
		public virtual void setExplosion(int section, double explosion) {
			if (section==0){
				explosions.Clear();
				return;
			}
			if (explosion==0) {
				explosions.Remove(section);
				return;
			}
			explosions[section]=true;
			explosionPixel = explosion;
		}
		public virtual double getExplosion(int section) {
			if (section>=explosions.Count || section < 0) return 0;
			if (explosions.ContainsKey(section)) return explosionPixel;
			return 0;
		}
		public virtual void setBorderVisible(bool visibile) {
			bordoVisibile = visibile;		
		}
		public virtual bool getBorderVisible() {
			return bordoVisibile;
		}
		public virtual void setAlpha(double alpha) {
			trasparenza = alpha;
		}
		public virtual double getAlpha() {
			return trasparenza;
		}
		public virtual void setUrlString(String prefisso, int frameIndex, int formIndex) {
			prefixString = prefisso;
			frame = frameIndex;
			formIdx=formIndex;
		}
		public virtual void setHyperlink(bool cliccabile) {
			hyperlink = cliccabile;
		}
		public virtual bool getHyperlink() {
			return hyperlink;
		}
		public virtual void setTooltipsVisible(bool visibile) {
			tooltips = visibile;
		}
		public virtual bool getTooltipsVisible() {
			return tooltips;
		}
		public virtual void setShowPoints(bool visibile) {
			visibilitàPunti = visibile;
		}
		public virtual bool getShowPoints() {
			return visibilitàPunti;
		}		
		public virtual void setOrientation(int orientamento) {
			orientation = orientamento;
		}
		public virtual int getOrientation() {
			return orientation;
		}
		public virtual void setPercentVisible(bool visibile) {
			showPercentValues = visibile;
		}
		public virtual bool getPercentVisible() {
			return showPercentValues;
		} 	
		public virtual void activateAutoRangeX() {
		}
		public virtual bool AutoRangeX() {
			return true;
		}
		/// <summary>
		/// Only resets the flag; the last bounds given to setRangeY stay stored and are still
		/// returned by minValueY and maxValueY.
		/// </summary>
		public virtual void activateAutoRangeY() {
			autoRangeY = true;
		}
		public virtual bool AutoRangeY()  {
			return autoRangeY;
		}	
		public virtual void activateAutoRangeDualY(){
			dualAutoRangeY = true;
		}
		public virtual bool AutoRangeDualY() {
			return dualAutoRangeY;
		}
		public virtual void setRangeX(double minValue, double maxValue) {
		}
		public virtual double maxValueX() {
			return 0;
		}
		public virtual double minValueX() {
			return 0;
		}
		/// <summary>
		/// Turns off automatic scaling, so CreateJS writes these bounds into the primary Y axis
		/// block.
		/// </summary>
		public virtual void setRangeY(double minValue, double maxValue) {
			autoRangeY = false;
			MinValueY = minValue;
			MaxValueY = maxValue;
		}
		public virtual double maxValueY() {
			return MaxValueY;
		}
		public virtual double minValueY() {
			return MinValueY;
		}
		public virtual void setRangeDualY(double minValue, double maxValue) {
			dualAutoRangeY = false;
			dualMinValueY = minValue;
			dualMaxValueY = maxValue;
		}
		public virtual double maxValueDualY() {
			return dualMaxValueY;
		}
		public virtual double minValueDualY() {
			return dualMinValueY;
		}
	
		public virtual void setShowValueLabel(bool visibile) { 
			mostraValori = visibile;
		}
		public virtual bool getShowValueLabel() {
			return mostraValori;
		} 	
		public virtual void setXGridVisible(bool visibile) {
			showXGrid = visibile;
		}
		public virtual bool getXGridVisible() {
			return showXGrid;
		}	
		public virtual void setYGridVisible(bool visibile) { 
			showYGrid = visibile;
		}
		public virtual bool getYGridVisible() {
			return showYGrid;
		}
		public virtual void setTimePeriod(int TimePeriod) {
			timePeriod = TimePeriod;
		}
		public virtual int getTimePeriod() {
			return timePeriod;
		}
		public virtual void setVisualStylePieGraph(int visualStyle) {
		   visualStylePieGraph = visualStyle;
		}
		public virtual int getVisualStylePieGraph() {
			return visualStylePieGraph;
		}
		public virtual object getChartObject() {
			return null;	
		}
		public virtual String getImageMap(String codice) {
			return "";
		}	
		public virtual void setMainFrm(WebEntryPoint wep) {
			w = wep;
		}
		public virtual WebEntryPoint getMainFrm() {
			return w;
		}
		/// <summary>
		/// Field numbers here are 1-based. When the row set has fewer than series+1 fields, the
		/// method returns ERR_MISSINGPARAMETER with the data already cleared. Types 5, 6 and 7 read
		/// one series from fields 1 and 2. Types 10 and 11 read one X/Y field pair per series.
		/// Every other type uses field 1 as the shared X for all series.
		/// </summary>
		public int UpdateGraphRS(IDCachedRowSet recordSet, String[] seriesName) {
      xValues.Clear();
			for (int i=0; i < yValues.Length; i++) {
				yValues[i].Clear();
			}	
			if (recordSet.GetNumFields() < series+1) return IDL.ERR_MISSINGPARAMETER;
      if (tipoGrafico == 6 ||
          tipoGrafico == 5 ||
          tipoGrafico == 7) {
				recordSet.MoveFirst();
				while (!recordSet.EOF()) {
					xValues.Add(recordSet.Get(1));
					yValues[0].Add(recordSet.Get(2));
					recordSet.MoveNext();	
				}     
				return IDL.ERR_OK;
			}  
			if (tipoGrafico == 11 ||
          tipoGrafico == 10) {
				// Pairs need series*2 fields: series i reads X from field 2i-1 and Y from field
				// 2i, so 2 series use fields 1-2 and 3-4.
				if (recordSet.GetNumFields() < series*2) return IDL.ERR_MISSINGPARAMETER;
				// Builds one lookup per series from X to Y, plus the union of all X values. If
				// series 1 has X 1 and 3 and series 2 has X 2 and 3, the sorted axis is 1, 2, 3
				// and series 1 gets an empty IDVariant at 2.
				Hashtable[] th = new Hashtable[series];
				ArrayList asseX = new ArrayList();
				for (int i=1;i<=series;i++) {
					th[i-1]= new Hashtable();
					recordSet.MoveFirst();
					while (!recordSet.EOF()) {
						double valore = recordSet.Get(i*2-1).dblValue();
						// Contains compares boxed doubles by value, so an X shared by several rows
						// or series is added once.
						if (!asseX.Contains(valore)) {
							asseX.Add(valore);
						}
						// A series with the same X value twice keeps the Y of its last row.
						th[i-1][valore] = recordSet.Get(i*2);
						recordSet.MoveNext();
					}	
				}
				asseX.Sort();
				foreach (double xCord in asseX) {
					xValues.Add(new IDVariant(xCord));
					for (int i=0; i<series; i++) {
						double tempX = xCord;
						if (th[i].ContainsKey(tempX)) {
							yValues[i].Add(th[i][tempX]);
						} else {  
							yValues[i].Add(new IDVariant());
						}
					}
				}  
			} else {		
				// The row set is walked once per series. X values are collected only on the first
				// pass, so xValues ends with one entry per row, aligned with each yValues list.
				for (int i=1;i<=series;i++) {
					recordSet.MoveFirst();
					while (!recordSet.EOF()) {
						if (i==1) {    
							xValues.Add(recordSet.Get(1));
						}
						yValues[i-1].Add(recordSet.Get(i+1));
						recordSet.MoveNext();
					}	
				}    
			}
			return IDL.ERR_OK;
		}
		/// <summary>
		/// Mirrors UpdateGraphRS with 0-based columns. Column 0 is X and column i is the Y of
		/// series i; in the pair layout, series i uses columns 2i-2 and 2i-1.
		/// </summary>
		public int UpdateGrahpIMDB(IMDBObj imdbObj, int IMDBDataSource, String[] seriesName) {
      xValues.Clear();
			for (int i=0; i < yValues.Length; i++) {
				yValues[i].Clear();
			}	
			if (imdbObj.TblNumField(IMDBDataSource) < series+1) return IDL.ERR_MISSINGPARAMETER;
      if (tipoGrafico == 6 ||
          tipoGrafico == 5 ||
          tipoGrafico == 7) {
				
				imdbObj.TblMoveFirst(IMDBDataSource, 0);
				while (!imdbObj.Eof(IMDBDataSource, 0)) {
					xValues.Add(imdbObj.Value(IMDBDataSource,0, 0));
					yValues[0].Add(imdbObj.Value(IMDBDataSource,1, 0));
					imdbObj.TblMoveNext(IMDBDataSource, 0);
				} 				
				return IDL.ERR_OK;
			
			}  
			if (tipoGrafico == 11 ||
          tipoGrafico == 10) {
       
				if (imdbObj.TblNumField(IMDBDataSource) < series*2) return IDL.ERR_MISSINGPARAMETER;
				Hashtable[] th = new Hashtable[series];
				ArrayList asseX = new ArrayList();
				for (int i=1;i<=series;i++) {
					th[i-1]= new Hashtable();
					imdbObj.TblMoveFirst(IMDBDataSource, 0);
					while (!imdbObj.Eof(IMDBDataSource, 0)) {
						double valore = imdbObj.Value(IMDBDataSource,i*2-2, 0).dblValue();
						if (!asseX.Contains(valore)) {
							asseX.Add(valore);
						}
						th[i-1][valore] = imdbObj.Value(IMDBDataSource,i*2-1, 0);
						imdbObj.TblMoveNext(IMDBDataSource, 0);
					}	
				}
				asseX.Sort();
				foreach (double xCord in asseX) {
					xValues.Add(new IDVariant(xCord));
					for (int i = 1; i <= series; i++) {
						if (th[i-1].ContainsKey(xCord)) {
							yValues[i-1].Add(th[i-1][xCord]);
						} else {
							yValues[i-1].Add(new IDVariant());
						}
					}
				}  
			}	else {		
				for (int i=1;i<=series;i++) {
					imdbObj.TblMoveFirst(IMDBDataSource, 0);
					while (!imdbObj.Eof(IMDBDataSource, 0)) {
						if (i==1) {    
							xValues.Add(imdbObj.Value(IMDBDataSource, 0, 0));
						}
						yValues[i-1].Add(imdbObj.Value(IMDBDataSource, i, 0));
						imdbObj.TblMoveNext(IMDBDataSource, 0);
					}	
				}    
			}
			return IDL.ERR_OK;	
		}
		
		/// <summary>
		/// Builds the script with CreateJS and stores it through setGraphFile before returning
		/// ERR_OK.
		/// </summary>
		public virtual int drawGraph() {
			setGraphFile(CreateJS());
			return IDL.ERR_OK;
		}
		/// <summary>
		/// Builds two comma-separated parts: an array with one inner array per series, then a
		/// jqPlot options object. The object has title, axes, grid, seriesDefaults and series
		/// settings, plus legend and highlighter when enabled. It needs the arrays from
		/// setNumSeries. For any style index other than -1 it looks the style up through the
		/// WebEntryPoint given to setMainFrm.
		/// </summary>
		public virtual String CreateJS(){
			StringBuilder sb = new StringBuilder();
			sb.Append("[");
			for (int s=0;s<series;s++)
			{
				sb.Append(((s!=0) ? "," : "") + "[");
				// count is the number of points written so far and decides the comma; pos is the
				// index into xValues. The two differ only for types 10 and 11, where null Y values
				// are skipped, so the pair form reads X by pos.
				int count=0, pos=-1;
				foreach (IDVariant varY in yValues[s])
				{
					pos++;
					// For types 10 and 11 a missing Y drops the point, leaving a gap in that
					// series. Other types write it as null, so every series keeps one entry per X.
					if (varY.Type != IDVariant.VT_NULL || (tipoGrafico != 10 &&
                                         tipoGrafico != 11))
					{
						string yVal = varY.stringValue();
						// Non-numeric values become quoted, escaped strings, and a null Y is then
						// replaced by the literal null.
						if (!IDL.IsNumber(varY)) yVal = "'"+ReplaceSpecialChars(yVal).stringValue()+"'";
						if (varY.Type == IDVariant.VT_NULL) yVal = "null";
						sb.Append(((count!=0) ? "," : ""));
						// Types 10 and 11 write [x,y] with the numeric X unquoted. Types 8 and 9
						// write a quoted formatted date, and 5, 6 and 7 write a quoted label with
						// its value. Other types write only the Y; types 1 to 4 take their labels
						// from the X axis ticks.
						if (tipoGrafico==10 ||
                tipoGrafico == 11) 
						  sb.Append("[" + ReplaceSpecialChars(((IDVariant)xValues[pos]).stringValue()) + "," + yVal + "]");
						else if( tipoGrafico == 8 ||
                       tipoGrafico == 9){
							IDVariant vX = new IDVariant((IDVariant)xValues[count]);
							IDVariant format = new IDVariant("mm/dd/yyyy");
							// timePeriod 0 formats as yyyy, 1 as mm/yyyy and any other value as
							// mm/dd/yyyy; the tick formatString further down is also chosen by
							// timePeriod.
							if (timePeriod == 1) format = new IDVariant("mm/yyyy");
							if (timePeriod == 0) format = new IDVariant("yyyy");
							vX = IDL.Format(vX, format, null);
							sb.Append("['" + ReplaceSpecialChars(vX.stringValue()) + "'," + yVal + "]");
						} else if( tipoGrafico==5 ||
                       tipoGrafico == 6 ||
                       tipoGrafico == 7 ){
						  sb.Append("['" + ReplaceSpecialChars(((IDVariant)xValues[count]).stringValue()) + "'," + yVal + "]");
						} else {
							sb.Append(yVal);
						}
						count ++;
					}
				}
				sb.Append("]");
			}
			sb.Append("]");
			sb.Append(", {");
			sb.Append("stackSeries: "+((stackedCharts) ? "true" : "false") + ", ");
			
			sb.Append("title: {");
			sb.Append("text: '"+ReplaceSpecialChars(titolo).stringValue()+"',");
			// The title is hidden when titolo is empty. Without a visual style it falls back to
			// Tahoma 8pt.
			sb.Append("show: "+((titolo.Equals("")) ? "false" : "true")+"");
			if (visualStyleGrafico!=-1)
			{
				VisAttrObj v = w.VisualStyleList.VisualAttribute(visualStyleGrafico);	
				Font fCurr = AGraph.getFont(v.Font(VisAttrObj.CAPTIONWIN));
				sb.Append(",fontFamily: '"+fCurr.FontFamily.Name+"',");
				sb.Append("fontSize: '"+fCurr.SizeInPoints+"pt' ,");
				sb.Append("textColor: '"+Glb.GetWebColor(v.Color(VisAttrObj.CAPTIONWIN))+"'");
				string align = "left";
				int actualAlignment = v.Alignment(VisAttrObj.CAPTIONWIN);
				if(actualAlignment== VisAttrObj.ALIGNCENTER) align = "center";
				if(actualAlignment== VisAttrObj.ALIGNRIGHT) align = "right";
				sb.Append(", textAlign: '"+align+"'");
			} else {
				sb.Append(",fontFamily: 'Tahoma'");
				sb.Append(",fontSize: '8pt'");
			}
			sb.Append("},");
			
			sb.Append("axes: {");
			
			// With orientation 1 the category block is keyed xaxis. Any other value swaps the
			// keys, which matches the horizontal barDirection written in the series block.
			sb.Append(((orientation==1) ? "xaxis:" : "yaxis:") + " {");
			sb.Append("show: "+((!asseXVisibile) ? "false" : "true" )+",");
			sb.Append("label: '"+ReplaceSpecialChars(asseXLabel).stringValue()+"',");
			sb.Append("showLabel: true");
			// Types 1 to 4 use a category axis whose ticks are the X values in order, because
			// their series data holds only Y values.
			if( tipoGrafico==2 ||
          tipoGrafico == 1 ||
          tipoGrafico == 4 ||
          tipoGrafico == 3 ) {			
					sb.Append(",ticks: [");
					for (int i=0; i<xValues.Count; i++) {
						sb.Append(((i!=0) ? "," : "") + "'" + ReplaceSpecialChars((IDVariant)xValues[i]).stringValue() + "'");
					}
					sb.Append("]");
					sb.Append(", renderer: $.jqplot.CategoryAxisRenderer");	
			} else if(tipoGrafico==9 || tipoGrafico == 8) {
				sb.Append(", renderer: $.jqplot.DateAxisRenderer");
			}
			// A nonzero direzioneLabel is written as the tick angle and selects the canvas tick
			// renderer; angle 0 keeps the plain tick renderer.
			if (direzioneLabel != 0) {
				sb.Append(",tickRenderer: $.jqplot.CanvasAxisTickRenderer");
			} else {
				sb.Append(",tickRenderer: $.jqplot.AxisTickRenderer");
			}
			sb.Append(",tickOptions : {");
			sb.Append("angle: "+direzioneLabel);
			if (tipoGrafico == 9 || tipoGrafico == 8) {
				string formatDate = "%d/%m/%Y";
				if (timePeriod == 0) formatDate = "%Y";
				if (timePeriod == 1) formatDate = "%m/%Y";
				sb.Append(",formatString:'"+formatDate+"'");
			} 
			// Both branches close tickOptions themselves before opening labelOptions, so that
			// brace has to stay inside each branch.
			if (visualStyleAsseX != -1)
			{
				VisAttrObj v = w.VisualStyleList.VisualAttribute(visualStyleAsseX);	
				int attr = 1;
				int element = VisAttrObj.BODYTEXT;
				Font fBody = AGraph.getFont(v.Font(attr));
				sb.Append(",fontFamily: '"+fBody.FontFamily.Name+"',");
				sb.Append("fontSize: '"+fBody.SizeInPoints+"pt' ,");
				sb.Append("textColor: '"+Glb.GetWebColor(v.Color(element))+"'");
				sb.Append("}");
				attr = VisAttrObj.ShapesLINE;				
				element = VisAttrObj.DATALABELS;
				Font fData = AGraph.getFont(v.Font(attr));
				sb.Append(",labelOptions : {");
				sb.Append("fontFamily: '"+fData.FontFamily.Name+"',");
				sb.Append("fontSize: '"+fData.SizeInPoints+"pt' ,");
				sb.Append("textColor: '"+Glb.GetWebColor(v.Color(element))+"'");
				sb.Append("}");
			} else {
				sb.Append(",fontFamily: 'Tahoma'");
				sb.Append(",fontSize: '8pt'");
				sb.Append("}");
				sb.Append(",labelOptions : {");
				sb.Append("fontFamily: 'Tahoma'");
				sb.Append(",fontSize: '8pt'");
				sb.Append("}");
			}
			sb.Append("},");
			
			sb.Append(((orientation==1) ? "yaxis:" : "xaxis:") + " {");
			sb.Append("showTicks: "+((!asseYVisibile) ? "false" : "true" )+",");
			sb.Append("label: '"+ReplaceSpecialChars(asseYLabel).stringValue()+"',");
			sb.Append("showLabel: true,");
			sb.Append("labelRenderer: $.jqplot.CanvasAxisLabelRenderer");
			if (visualStyleAsseY!=-1) {
				VisAttrObj v = w.VisualStyleList.VisualAttribute(visualStyleAsseY);	
				sb.Append(", tickOptions : {");
				int attr = 1;
				int element = VisAttrObj.BODYTEXT;
				Font fBody = AGraph.getFont(v.Font(attr));
				sb.Append("fontFamily: '"+fBody.FontFamily.Name+"',");
				sb.Append("fontSize: '"+fBody.SizeInPoints+"pt' ,");
				sb.Append("textColor: '"+Glb.GetWebColor(v.Color(element))+"'");
				sb.Append("}");
				attr = VisAttrObj.ShapesLINE;				
				element = VisAttrObj.DATALABELS;
				Font fData = AGraph.getFont(v.Font(attr));
				sb.Append(",labelOptions : {");
				sb.Append("fontFamily: '"+fData.FontFamily.Name+"',");
				sb.Append("fontSize: '"+fData.SizeInPoints+"pt' ,");
				sb.Append("textColor: '"+Glb.GetWebColor(v.Color(element))+"'");
				sb.Append("}");
			} else {
				sb.Append(", tickOptions : {");
				sb.Append("fontFamily: 'Tahoma'");
				sb.Append(",fontSize: '8pt'");
				sb.Append("}");
				sb.Append(",labelOptions : {");
				sb.Append("fontFamily: 'Tahoma'");
				sb.Append(",fontSize: '8pt'");
				sb.Append("}");
			}
			// Bounds are written as quoted strings in the invariant culture, so the decimal
			// separator is a dot: 1234.5 becomes '1234.5' even under a comma-decimal culture.
			if (!autoRangeY) {
				sb.Append(", min: '"+MinValueY.ToString(System.Globalization.CultureInfo.InvariantCulture)+"',");
				sb.Append("max: '"+MaxValueY.ToString(System.Globalization.CultureInfo.InvariantCulture)+"',");
				sb.Append("autoscale: false");
			}
			sb.Append("}");
	
			// check dual y axis
			dualYAxis = false;
			// Recomputed on every call from the per-series flags, so moving every series back to
			// the primary axis removes y2axis on the next build.
			for (int i = 0; i < SeriesDualYAxis.Length; i++) {
				dualYAxis |= SeriesDualYAxis[i];
			} 
			// The secondary axis block is written only when some series uses it and
			// dualAsseYVisibile is on.
			if (dualYAxis && dualAsseYVisibile) {
				sb.Append(",y2axis: {");
				sb.Append("show: "+((!dualAsseYVisibile) ? "false" : "true" )+",");
				sb.Append("label: '"+ReplaceSpecialChars(dualAsseYLabel).stringValue()+"',");
				sb.Append("showLabel: true,");
				sb.Append("labelRenderer: $.jqplot.CanvasAxisLabelRenderer");
				if (visualStyleAsseYDuale!=-1) {
					VisAttrObj v = w.VisualStyleList.VisualAttribute(visualStyleAsseYDuale);	
					sb.Append(", tickOptions : {");
					int attr = 1;
					int element = VisAttrObj.BODYTEXT;
					Font fBody = AGraph.getFont(v.Font(attr));
					sb.Append("fontFamily: '"+fBody.FontFamily.Name+"',");
					sb.Append("fontSize: '"+fBody.SizeInPoints+"pt' ,");
					sb.Append("textColor: '"+Glb.GetWebColor(v.Color(element))+"'");
					sb.Append("}");
					attr = VisAttrObj.ShapesLINE;				
					element = VisAttrObj.DATALABELS;
					Font fData = AGraph.getFont(v.Font(attr));
					sb.Append(",labelOptions : {");
					sb.Append("fontFamily: '"+fData.FontFamily.Name+"',");
					sb.Append("fontSize: '"+fData.SizeInPoints+"pt' ,");
					sb.Append("textColor: '"+Glb.GetWebColor(v.Color(element))+"'");
					sb.Append("}");
				} else {
					sb.Append(", tickOptions : {");
					sb.Append("fontFamily: 'Tahoma'");
					sb.Append(",fontSize: '8pt'");
					sb.Append("}");
					sb.Append(",labelOptions : {");
					sb.Append("fontFamily: 'Tahoma'");
					sb.Append(",fontSize: '8pt'");
					sb.Append("}");
				}   
				sb.Append("}");
			}		
			sb.Append("},");

			sb.Append("grid: {");
			sb.Append("drawGridlines : "+((!showYGrid) ? "false" : "true"));
			if (visualStyleGrafico != -1)
			{
	  		VisAttrObj v = w.VisualStyleList.VisualAttribute(visualStyleGrafico);	
				sb.Append(", gridLineColor : '"+Glb.GetWebColor(v.CBorColor(VisAttrObj.LEFTBORDER))+"',");
				// The border width is divided by 4, converted from points to pixels at 96/72,
				// floored and capped at 5. A width of 12 gives 3 and then 4, while 24 gives 8,
				// which is capped to 5.
				double this_width = Math.Floor((v.CBorWidth(VisAttrObj.LEFTBORDER) /(double)4 / 72) * 96);
				if (this_width > 5) this_width = 5;
				sb.Append("gridLineWidth: "+this_width+",");
				sb.Append("background : '"+Glb.GetWebColor(v.Color(VisAttrObj.CANVAS))+"',");
				sb.Append("drawBorder : "+((v.BorderType(VisAttrObj.LEFTBORDER) == VisAttrObj.NONE_BORDER) ? "false" : "true")+",");
				sb.Append("borderColor : '"+Glb.GetWebColor(v.Color(VisAttrObj.CANVASBORDER))+"'");
			}  
			sb.Append("},");
   
			// Positions 3, 2 and 4 map to the locations n, w and e. Every other value, including
			// the default 5, gives s, and the legend always goes outside the grid.
			if (LegendaVisibile) {
				sb.Append("legend: {");		
				sb.Append("show  : "+((!LegendaVisibile) ? "false" : "true")+",");	 
				String placement = "s";
				switch (posizioneLegenda) {
				case 3 :
					placement = "n";
					break;
				case 2 :
					placement = "w";
					break;
				case 4 :                                                                            
					placement = "e";
					break;
				}   
				sb.Append("placement: 'outsideGrid',");	 
				sb.Append("location :'"+placement+"'");
				// Types 5, 6 and 7 keep the default legend. Others use the enhanced renderer, laid
				// out in a single row when the location is s or n.
				if (tipoGrafico != 5 &&
            tipoGrafico != 6 &&
            tipoGrafico != 7 ) {
					sb.Append(",renderer: $.jqplot.EnhancedLegendRenderer");
					if (posizioneLegenda == 5 || posizioneLegenda == 3) {
						sb.Append(",rendererOptions: {numberRows:1}");
					}
				}
				if (visualStyleGrafico!=-1) {
					VisAttrObj v = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
					Font fCurr = AGraph.getFont(v.Font(VisAttrObj.LEGEND));
					sb.Append(", fontFamily: '"+fCurr.FontFamily.Name+"',");
					sb.Append("fontSize: '"+fCurr.SizeInPoints+"pt' ,");
					sb.Append("textColor: '"+Glb.GetWebColor(v.Color(VisAttrObj.LEGEND))+"', ");
					sb.Append("background: '"+Glb.GetWebColor(v.Color(VisAttrObj.LEGENDBACKGR))+"'");
				}
	 
				sb.Append("},");
			}
			
			// The hover highlighter is left out for types 4 to 7 and when tooltips are off.
			if (tooltips && 
          tipoGrafico != 5 &&
          tipoGrafico != 7 && 
          tipoGrafico != 6 &&
          tipoGrafico != 4) {
				sb.Append("highlighter: {");
				sb.Append("show  : true");  
				sb.Append("},");    
			}

			sb.Append("seriesDefaults: {");
			if (visualStyleGrafico != -1) {
	  		VisAttrObj v = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
				// Point labels on every series follow the VALUESONLINE flag of the chart style;
				// without a style, seriesDefaults stays empty.
				sb.Append("pointLabels: { show: "+(((v.Flags() & VisAttrObj.VALUESONLINE)>0) ? "true" : "false")+", location:'n'}");
      } 
			sb.Append("},");
      
			sb.Append("series:[");
			for (int s=0;s<series;s++)
			{
				// A per-series type other than -1 overrides the chart type, so one chart can mix
				// renderers, such as bars next to a filled area.
				int fSerTip = tipoGrafico;
				if (SeriesTypes[s] != -1) {
					fSerTip = SeriesTypes[s];
				}
				sb.Append(((s!=0) ? "," : ""));
				sb.Append("{");
				sb.Append("show : true,");
				sb.Append("xaxis : 'xaxis',");
				// Series flagged through setSerieDualYAxis are bound to y2axis.
				sb.Append("yaxis : '"+(SeriesDualYAxis[s] ? "y2axis" : "yaxis")+"',");
				sb.Append("label : '"+ReplaceSpecialChars(ColLabels[s]).stringValue()+"'");
				VisAttrObj v = null;
				if(seriesVisualStyle[s] != -1) {
					v = w.VisualStyleList.VisualAttribute(seriesVisualStyle[s]);	
					sb.Append(",color :'"+Glb.GetWebColor(v.Color(VisAttrObj.GRAPHICHIGH))+"'");
				}
				// Type 4 becomes a filled area, drawn at 0.7 alpha without shadow unless stacked.
				// Types 1, 2 and 9 use bars oriented by orientation; 5 and 6 use pies and 7 a
				// donut, labelled by percent or by value. Type 10 and unlisted types add no
				// renderer, so jqPlot uses its default.
				switch (fSerTip) {
				case 4 :                                                                                    
					sb.Append(",fill: true");
					if (!stackedCharts) {
						sb.Append(",fillAlpha:0.7, shadow:false");
					}
					break;
				case 1 :
				case 2 :
				case 9 :
					sb.Append(",renderer : $.jqplot.BarRenderer,");
					sb.Append("rendererOptions : {");
					sb.Append("barDirection: '"+((orientation==1) ? "vertical" : "horizontal")+"'");
					sb.Append("}");
					break;
				case 5 :
				case 6 :
					sb.Append(",renderer : $.jqplot.PieRenderer,");
					sb.Append("rendererOptions : {");
					sb.Append("fill: true,");					
					sb.Append("dataLabels: '"+(showPercentValues ? "percent" : "value")+"'");
					if (visualStyleGrafico != -1) {
						VisAttrObj visAttr = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
				  	if ((visAttr.Flags() & VisAttrObj.VALUESONLINE)>0) {
							sb.Append(",showDataLabels: true");
						}
					}
					sb.Append("}");
					break;
				case 7 :
					sb.Append(",renderer : $.jqplot.DonutRenderer,");
					sb.Append("rendererOptions : {");
					sb.Append("fill: true,");					
					sb.Append("dataLabels: '"+(showPercentValues ? "percent" : "value")+"'");
					if (visualStyleGrafico != -1) {
		  		  VisAttrObj visAttr = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
						if ((visAttr.Flags() & VisAttrObj.VALUESONLINE)>0) {
							sb.Append(",showDataLabels: true");
						}
					}
					sb.Append("}");
					break;
				case 10 :
					break;
				}
				sb.Append("}");
			}
			sb.Append("]");
			sb.Append("}");
			
			return sb.ToString();
		}
		public virtual void Render(WebEntryPoint w, String GraphCode) {}  
		
		/// <summary>
		/// Wraps a plain string so titles and labels are escaped the same way as row values.
		/// </summary>
		public IDVariant ReplaceSpecialChars(String str) {
			return ReplaceSpecialChars(new IDVariant(str));
		}
		
		public IDVariant ReplaceSpecialChars(IDVariant str) {
			IDVariant newStr = IDL.Replace(str, new IDVariant("\\"), new IDVariant("\\\\"));
			newStr = IDL.Replace(newStr, new IDVariant("'"), new IDVariant("&#39;"));
			newStr = IDL.Replace(newStr, new IDVariant("\""), new IDVariant("\\\""));
			newStr = IDL.Replace(newStr, new IDVariant("\r"), new IDVariant("\\r"));
			newStr = IDL.Replace(newStr, new IDVariant("\n"), new IDVariant("\\n"));
			newStr = IDL.Replace(newStr, new IDVariant("<"), new IDVariant("\\u003C"));
			newStr = IDL.Replace(newStr, new IDVariant(">"), new IDVariant("\\u003E"));
			newStr = IDL.Replace(newStr, new IDVariant("\u2028"), new IDVariant("\\u2028"));
			newStr = IDL.Replace(newStr, new IDVariant("\u2029"), new IDVariant("\\u2029"));
			return newStr;
		}
		public String GraphOptions() { return null; }
		public void set_GraphOptions(String opt) {}
		public int getChartTypeCode(String typeName) { return -1; }


   } 


}
