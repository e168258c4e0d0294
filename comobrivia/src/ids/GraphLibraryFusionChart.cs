/*
 * Builds an XML chart description from tabular data, saves it to a file that a Flash chart movie
 * reads, and writes the HTML that embeds that movie. Callers set options through the get/set pairs
 * and call setNumSeries to size the per-series arrays. They call setMainFrm before drawing
 * whenever a visual style or hyperlinks are used. A drawGraph overload taking a data source loads
 * X values and one Y list per series from a record set or an in-memory table, then the
 * parameterless drawGraph rebuilds the chart element and saves the document. GetFlashFileName
 * reads flags that drawGraph sets, so Render, which calls it, belongs after drawGraph.
 */
namespace com.obrivia.ids
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Web;
	using System.Xml.Serialization;

	/// <summary>
	/// Keeps chart options in fields and regenerates the XML on each draw; one instance owns one
	/// document and one chart element, which later draws reuse.
	/// </summary>
	public class GraphLibraryFusionChart : IAGraphLibrary
	{
		/// <summary>
		/// XML document saved by drawGraph; the constructor gives it a chart root element that
		/// chartNode holds and getChartObject hands out.
		/// </summary>
		public XMLDoc document;
		public XMLNode chartNode;
		private WebEntryPoint w;
		/// <summary>
		/// Series labels indexed from 0, while the public accessors take 1-based series numbers;
		/// getNumSeries reports its length and drawGraph indexes it up to series - 1, so
		/// setNumSeries must have sized it.
		/// </summary>
		internal string[] ColLabels;
		/// <summary>
		/// Per-series type codes, -1 when unset; drawGraph turns codes 1, 2, 3, 8, 9 and 10 into a
		/// render-as value and marks the chart as mixed.
		/// </summary>
		internal int[] SeriesTypes;
		/// <summary>
		/// Per-series flag that puts the series on the secondary Y axis; drawGraph derives
		/// dualYAxis from it.
		/// </summary>
		internal bool[] SeriesDualYAxis;
		
		/// <summary>
		/// Form index placed in the RD3 click handler name.
		/// </summary>
		private int formIdx;
		/// <summary>
		/// Set by drawGraph when a series has one of the handled type codes and not cleared there,
		/// so it stays true for later draws on the same instance; GetFlashFileName uses it to
		/// choose combination movies.
		/// </summary>
		internal bool graficoMisto = false;
		internal bool graficoMisto3D = false;
		internal bool mostraValori = false;
		/// <summary>
		/// Pie sections to pull out, keyed by boxed 1-based section number with value true;
		/// setNumSeries creates the table, so setExplosion and getExplosion need that call first.
		/// </summary>
		private Hashtable explosions;
		private bool hyperlink = false;
		// orientamento delle label dell'asse x
		private int direzioneLabel = 0;

		private bool showPercentValues = true;
		private bool showYGrid = false;
		private bool showXGrid = false;
		private double MinValueY;
		private double MaxValueY;
		private double dualMinValueY;
		private double dualMaxValueY;
		private bool stackedCharts = false;
		/// <summary>
		/// Recomputed by each drawGraph: cleared, then set when any drawn series is on the
		/// secondary axis; GetFlashFileName reads it.
		/// </summary>
		private bool dualYAxis = false;
		/// <summary>
		/// Visual style index per series, -1 for none; drawGraph looks any other value up in the
		/// main window's style list.
		/// </summary>
		private int[] seriesVisualStyle;
		// =========       Default values in case they are not specified =========
		public string GraphFile = "";
		public int IMDBDataSource = - 1;
		/// <summary>
		/// Number of series the loaders read and drawGraph emits; setNumSeries keeps it equal to
		/// the per-series array lengths, but drawGraph sets it to 1 for types 5, 6 and 7 and
		/// nothing here restores it.
		/// </summary>
		public int series = 1;
		/// <summary>
		/// Start of each point link when the main window does not use RD; drawGraph appends the
		/// frame, series and point codes.
		/// </summary>
		private string prefixString = "";
		/// <summary>
		/// Frame index written into every click code, with a leading 0 when it is 9 or less.
		/// </summary>
		private int frame = 1;
		private string titolo = "";
		private string sottotitolo = "";
		/// <summary>
		/// Chart type code; the default 42 matches none of the cases drawGraph or GetFlashFileName
		/// handle, so a type has to be set before drawing.
		/// </summary>
		private int tipoGrafico = 42;
		private bool asseXVisibile = true;
		private string asseXLabel = "";
		private bool asseYVisibile = true;
		private string asseYLabel = "";
		private bool dualAsseYVisibile = true;
		private string dualAsseYLabel = "";
		private bool LegendaVisibile = true;
		/// <summary>
		/// Legend position code; drawGraph maps 5 to BOTTOM and 4 to RIGHT and writes no position
		/// for other values.
		/// </summary>
		private int posizioneLegenda = 5;
		/// <summary>
		/// One slicing distance shared by all exploded sections: each setExplosion with a non-zero
		/// distance overwrites it, and drawGraph writes it as slicingDistance for types 5, 6 and 7.
		/// </summary>
		private double explosionPixel = 20.0;
		private bool bordoVisibile = true;
		/// <summary>
		/// Fill opacity as a fraction; drawGraph multiplies it by 100, so the default 1 becomes
		/// plotFillAlpha 100 and 0.5 becomes 50.
		/// </summary>
		private double trasparenza = 1;
		private bool visibilitàPunti = true;
		private bool tooltips = true;
		/// <summary>
		/// Read through getOrientation: for types 1, 2 and 9 without a dual axis or mixed series, 0
		/// selects bar movies and 1 column movies; it also sets the angle of three-direction
		/// gradient series fills.
		/// </summary>
		private int orientation = 1;
		private bool autoRangeY = true;
		private bool dualAutoRangeY = true;
		/// <summary>
		/// One X value per loaded row, shared by all series; each list in yValues lines up with it
		/// by position.
		/// </summary>
		private ArrayList xValues = new ArrayList();
		private ArrayList[] yValues = new ArrayList[] { new ArrayList() };
		/// <summary>
		/// A value of -1 in any of these style indices skips the matching styling block in
		/// drawGraph.
		/// </summary>
		private int visualStyleGrafico = - 1;
		private int visualStyleAsseX = - 1;
		private int visualStyleAsseY = - 1;
		private int visualStyleAsseYDuale = - 1;
		private int visualStylePieGraph = - 1;
		/// <summary>
		/// Size written into the embedding object by Render; the drawGraph overloads that take a
		/// data source overwrite it.
		/// </summary>
		public int width = 800;
		public int heigth = 600;
		/// <summary>
		/// The document and its chart root are created only here; later draws reuse this element
		/// instead of making a new one.
		/// </summary>
		public GraphLibraryFusionChart()
		{
			document = new XMLDoc();
			chartNode = document.AddNewElement("chart");
		}
		/// <summary>Setta il titolo ed il sottotitolo</summary>
		/// <param name="nome">il titolo</param>
		/// <param name="descrizione">il sottotitolo</param>
		public virtual void setTitleandSubtitle(string nome, string descrizione)
		{
			titolo = nome;
			sottotitolo = descrizione;
		}
		public virtual string getSubtitle()
		{
			return sottotitolo;
		}
		public virtual void setTitle(string titolo)
		{
			this.titolo = titolo;
		}
		public virtual string getTitle()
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
		
		//---------------------  XAxis ---------------------\\
		public virtual void setXAxisVisible(bool visibile)
		{
			asseXVisibile = visibile;
		}
		public virtual bool getXAxisVisible()
		{
			return asseXVisibile;
		}
		public virtual void setLabelXAxis(string label)
		{
			asseXLabel = label;
		}
		public virtual string getLabelXAxis()
		{
			return asseXLabel;
		}
		public virtual void  setVisualStyleXAxis(int visualStyle)
		{
			visualStyleAsseX = visualStyle;
		}
		public virtual int getVisualStyleXAxis()
		{
			return visualStyleAsseX;
		}
		
		//---------------------  YAxis ---------------------\\
		public virtual void setYAxisVisible(bool visibile)
		{
			asseYVisibile = visibile;
		}
		public virtual bool getYAxisVisible()
		{
			return asseYVisibile;
		}
		public virtual void setLabelYAxis(string label)
		{
			asseYLabel = label;
		}
		public virtual string getLabelYAxis()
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
		public virtual void setDualLabelYAxis(string label)
		{
			dualAsseYLabel = label;
		}
		public virtual string getDualLabelYAxis()
		{
			return dualAsseYLabel;
		}

		/// <summary>Setta la visualita del grafico</summary>
		/// <param name="visualStyle">l'indice del visualstyle</param>
		public virtual void setVisualStyleChart(int visualStyle)
		{
			visualStyleGrafico = visualStyle; 
		}
		public virtual int getVisualStyleChart()
		{
			return visualStyleGrafico;
		}
		public virtual void setSerieColors(int serieNum, IDArray colors)
		{
		}
		public virtual IDArray getSerieColors(int serieNum)
		{
			return null;
		}
		
		public virtual void setRingHole(double holePerc)
		{
		}
		public virtual double getRingHole()
		{
			return (-1);
		}
		/// <summary>
		/// Stores the requested size, reloads X and Y values from the record set using the current
		/// type and series count, then rebuilds and saves the XML; the value returned is
		/// drawGraph's, not the loader's.
		/// </summary>
		public virtual int drawGraph(IDCachedRowSet RS, int Width, int Height, int formato)
		{
			width = Width;
			heigth = Height;
			UpdateGraphRS(RS, ColLabels);
			return drawGraph();
		}

		/// <summary>Crea il grafico con i dati in una imdb</summary>
		/// <param name="IMDB">il database in memoria dove sono presenti i dati </param>
		/// <param name="dataSource">l'indice della tabella dove sono presenti i dati </param>
		/// <param name="Width">la larghezza del grafico</param>
		/// <param name="Height">l'altezza del grafico</param>
		/// <param name="formato">indica il formato di output</param>
		public virtual int drawGraph(IMDBObj IMDB, int dataSource, int Width, int Height, int formato)
		{
			// Same sequence as the record-set overload, reading table dataSource of the in-memory
			// database.
			width = Width;
			heigth = Height;
			UpdateGrahpIMDB(IMDB, dataSource, ColLabels);
			return drawGraph();
		}
		/// <summary>
		/// Adds the .xml extension unless the name is empty or already has it: chart becomes
		/// chart.xml, chart.xml stays as it is. With an empty name Render writes nothing.
		/// </summary>
		public virtual void setGraphFile(string gf)
		{
			GraphFile = gf;
			if(GraphFile.Length > 0 && ! GraphFile.EndsWith(".xml"))
			{
				GraphFile = GraphFile + ".xml";
			}
		}
		public virtual string getGraphFile()
		{
			return GraphFile;
		}
		/// <summary>
		/// Resizes the four per-series arrays to Num, copying old entries up to the shorter length
		/// and filling new slots with an empty label, style -1, type -1 and no dual axis; growing
		/// from 3 to 5 keeps entries 1 to 3. Loaded Y values and explosions are discarded whether
		/// the count grows or shrinks, so data must be reloaded after this call.
		/// </summary>
		public virtual void setNumSeries(int Num)
		{
			// preservo i vecchi valori
			string[] labels = ColLabels;
			ColLabels = new string[Num];
			for (int i = 0; i < Num; i++)
				ColLabels[i] = "";
			int[] tmpStyle = seriesVisualStyle;
			seriesVisualStyle = new int[Num];
			for (int i = 0; i < Num; i++)
				seriesVisualStyle[i] = - 1;
			int[] tmpTypes = SeriesTypes;
			SeriesTypes = new int[Num];
			for (int i = 0; i < Num; i++)
				SeriesTypes[i] = - 1;
			
			bool[] tmpDualYAxis = SeriesDualYAxis;
			SeriesDualYAxis = new bool[Num];
			for (int i = 0; i < Num; i++)
				SeriesDualYAxis[i] = false;

			// sono sicuro di non perdere informazione
			if (labels != null)
			{
				for (int i = 0; i < System.Math.Min(labels.Length, ColLabels.Length); i++)
				{
					ColLabels[i] = labels[i];
				}
			}
			if (tmpStyle != null)
			{
				for (int i = 0; i < System.Math.Min(tmpStyle.Length, seriesVisualStyle.Length); i++)
				{
					seriesVisualStyle[i] = tmpStyle[i];
				}
			}
			if (tmpTypes != null)
			{
				for (int i = 0; i < System.Math.Min(tmpTypes.Length, SeriesTypes.Length); i++)
				{
					SeriesTypes[i] = tmpTypes[i];
				}
			}
			if (tmpDualYAxis != null)
			{
				for (int i = 0; i < System.Math.Min(tmpDualYAxis.Length, SeriesDualYAxis.Length); i++)
				{
					SeriesDualYAxis[i] = tmpDualYAxis[i];
				}
			}
			// Explosion choices are dropped on every call, even when Num is unchanged.
			explosions = new Hashtable();
			
			// Y lists are recreated empty; xValues stays as it is until the next load clears it.
			yValues = new ArrayList[Num];
			for (int i = 0; i < Num; i++)
				yValues[i] = new ArrayList();
			
			series = Num;
		}
		/// <summary>
		/// Returns the label array length, 0 before setNumSeries; after a pie draw has forced
		/// series to 1, this can differ from series.
		/// </summary>
		public virtual int getNumSeries()
		{
			if (ColLabels == null)
			  return 0;
			return ColLabels.Length;
		}
		/// <summary>
		/// Num is 1-based; numbers above the series count are ignored.
		/// </summary>
		public virtual void  setSerieLabel(int Num, string Label)
		{
			if (ColLabels == null || ColLabels.Length < Num)
			   return;
			ColLabels[Num - 1] = Label;
		}
		public virtual string getSerieLabel(int Num)
		{
			if (Num > ColLabels.Length)
				return "";
			return ColLabels[Num - 1];
		}
		
		///<summary>Setta il tipo delle serie del grafico</summary>
		///<param name="serieNum">a che serie assegnare il tipo</param>
		///<param name="type">indica il tipo di serie</param>
		public virtual void setSerieType(int Num, int type)
		{
			if (SeriesTypes == null || SeriesTypes.Length < Num)
				return;
			SeriesTypes[Num - 1] = type;
			if (type == 2)
			{
				graficoMisto3D = true;
			}
		}

		///<summary>Ritorna il tipo della serie spicificata</summary>
		///<param name="serieNum">il numero della seris è comprende fra {1..n}</param>
		public virtual int getSerieType(int Num)
		{
			if (Num > SeriesTypes.Length)
				return - 1;
			return SeriesTypes[Num - 1];
		}
		/// <summary>
		/// Num is checked against the label array, which setNumSeries keeps the same length as
		/// SeriesDualYAxis.
		/// </summary>
		public virtual void setSerieDualYAxis(int Num, bool set)
		{
			if (ColLabels == null || Num < 1 || Num > ColLabels.Length)
				return ;
			SeriesDualYAxis[Num - 1] = set; 
		}
		public virtual bool getSerieDualYAxis(int Num)
		{
			if (Num > ColLabels.Length)
				return false; 
			return SeriesDualYAxis[Num - 1]; 
		}
		/// <summary>
		/// Unlike the other per-series setters this has no bounds check, so Num must be between 1
		/// and the series count.
		/// </summary>
		public virtual void setSerieVisualStyle(int Num, int visualStyle)
		{
			seriesVisualStyle[Num - 1] = visualStyle;
		}
		public virtual int getSerieVisualStyle(int Num)
		{
			return seriesVisualStyle[Num - 1];
		}

		/// <summary>Mostra o nasconde la legenda</summary>
		public virtual void setLegendVisible(bool visibile)
		{
			LegendaVisibile = visibile;
		}
		public virtual bool getLegendVisible()
		{
			return LegendaVisibile;
		}
        public virtual void setLegendPosition(int posizione)
		{
			posizioneLegenda = posizione;
		}
		public virtual int getLegendPosition()
		{
			return posizioneLegenda;
		}

		/// <summary>Setta il senso di leggibilita delle label dell'asse x</summary>
		/// <param name="orientation">indica il senso di lettura di queste label.
		/// <br> 0 = Staggered
		/// <br> 1 = Vertical
		/// <br> 2 = Auto</param>
		public virtual void setLabelOrientation(int orientation)
		{
			direzioneLabel = orientation;
		}
		public virtual int getLabelOrientation()
		{
			return direzioneLabel;
		}
		
		/// <summary>Imposta la visualizzazione in pila delle serie</summary>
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
			return -1;
		}

		/// <summary>Setta le sezioni che vengono distaccate dal centro</summary>
		/// <param name="section">indica quale sezione staccare <br> 0 = nessuna sezione e ripulisce il valore
		/// precedentemente impostato 
		/// <br> 1..n = la sezione che deve essere distaccata dal resto del diagramma
		/// </param>
		/// <param name="explosion">di quanto pixel deve essere distaccato dal centro maggiore di 10<br>
		/// quando impostato a 0 toglie ogni explosion</param>
		public virtual void setExplosion(int section, double explosion)
		{
			if (section == 0)
			{
				explosions.Clear();
				return ;
			}
			if (explosion == 0.0)
			{
				explosions.Remove((object) section);
				return ;
			}
			explosions[(object) section] = true;
			this.explosionPixel = explosion;
		}
		/// <summary>
		/// Returns the shared distance for any marked section and 0 otherwise, so the result is the
		/// last distance set, not necessarily the one given for this section.
		/// </summary>
		public virtual double getExplosion(int section)
		{
			if (section < 0)
				return 0.0;
			if (explosions.ContainsKey((object) section))
				return this.explosionPixel;
			return 0.0;
		}
		
		///<summary>Mostra o nasconde il perimetro del grafico</summary>
		///<param name="visibile">true se si vuole visualizzare il perimetro false altrimenti</param>
		public virtual void setBorderVisible(bool visibile)
		{
			bordoVisibile = visibile;
		}

		/// <summary>Ritorna true se il bordo del grafico e' visibile</summary>
		public virtual bool getBorderVisible()
		{
			return bordoVisibile;
		}
		public virtual void setAlpha(double alpha)
		{
			trasparenza = alpha;
		}
		public virtual double getAlpha()
		{
			return trasparenza;
		}
		/// <summary>permette la creazione di url cliccabili nel grafico</summary>
		public virtual void setUrlString(string prefisso, int frameIndex, int formIndex)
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

		/// <summary>Abilita o disabilita il tooltips</summary>
		/// <param name="visibile">true abilitato/ false disabilitato</param>
		public virtual void setTooltipsVisible(bool visibile)
		{
			tooltips = visibile;
		}
		public virtual bool getTooltipsVisible()
		{
			return tooltips;
		}
		
		/// <summary>Mostra o nasconde i puntini nei grafici a linea</summary>
		public virtual void setShowPoints(bool visibile)
		{
			visibilitàPunti = visibile;
		}
		public virtual bool getShowPoints()
		{
			return visibilitàPunti;
		}
		
		/// <summary>imposta l'orientamento del grafico <br>
		/// 0 = Verticale
		/// 1 = Orizzontale -> default</summary>
		public virtual void setOrientation(int orientamento)
		{
			orientation = orientamento;
		}
		public virtual int getOrientation()
		{
			return orientation;
		}

		/// <summary>Imposta la visibilita dei valori in percentuale</summary>
		public virtual void setPercentVisible(bool visibile)
		{
			showPercentValues = visibile;
		}
		public virtual bool getPercentVisible()
		{
			return showPercentValues;
		}
		
		
		/// <summary>
		/// X range calls have no effect, and AutoRangeX always reports true.
		/// </summary>
		public virtual void activateAutoRangeX()
		{
		}
		public virtual bool AutoRangeX()
		{
			return true;
		}
			
		/// <summary>imposta il range automatico della Y</summary>
		public virtual void activateAutoRangeY()
		{
			autoRangeY = true;
		}
		
		/// <summary>Ritorna true se il range automatico sulla Y e' attivo</summary>
		public virtual bool AutoRangeY()
		{
			return autoRangeY;
		}
		
		/// <summary>imposta il range automatico della Y2</summary>
		public virtual void activateAutoRangeDualY()
		{
			dualAutoRangeY = true;
		}
		
		/// <summary>Ritorna true se il range automatico sulla Y' attivo</summary>
		public virtual bool AutoRangeDualY()
		{
			return dualAutoRangeY;
		}
		
		public virtual void setRangeX(double minValue, double maxValue)
		{
		}
		public virtual double maxValueX()
		{
			return 0;
		}
		public virtual double minValueX()
		{
			return 0; 
		}

		/// <summary>Imposta il range dell'asse y</summary>
		public virtual void setRangeY(double minValue, double maxValue)
		{
			autoRangeY = false;
			MinValueY = minValue;
			MaxValueY = maxValue;
		}
		public virtual double maxValueY()
		{
			return MaxValueY;
		}
		public virtual double minValueY()
		{
			return MinValueY;
		}
		
		/// <summary>Imposta il range dell'asse y secondario</summary>
		public virtual void setRangeDualY(double minValue, double maxValue)
		{
			dualAutoRangeY = false;
			dualMinValueY = minValue;
			dualMaxValueY = maxValue;
		}
		public virtual double maxValueDualY()
		{
			return dualMaxValueY;
		}
		public virtual double minValueDualY()
		{
			return dualMinValueY;
		}

		/// <summary> Mostra o nasconde i valori delle serie</summary>
		/// <param name="visibile">se true i valori della serie sono visibili</param>
		public virtual void setShowValueLabel(bool visibile)
		{
			mostraValori = visibile;
		}
		public virtual bool getShowValueLabel()
		{
			return mostraValori;
		}
		
		/// <summary>Mostra o nasconde la griglia orizzontale</summary>
		public virtual void setXGridVisible(bool visibile)
		{
			showXGrid = visibile;
		}
		public virtual bool getXGridVisible()
		{
			return showXGrid;
		}

		/// <summary>Mostra o nasconde la griglia verticale</summary>
		public virtual void setYGridVisible(bool visibile)
		{
			showYGrid = visibile;
		}
		public virtual bool getYGridVisible()
		{
			return showYGrid;
		}
		
		public virtual void setTimePeriod(int TimePeriod)
		{
		}
		public virtual int getTimePeriod()
		{
			return 2;
		}

		/// <summary>Imposta le caratteristiche di colore e font associate al pie graph</summary>
		/// <param name="visualStyle">l'indice del visualstyle</param>
		public virtual void setVisualStylePieGraph(int visualStyle)
		{
			visualStylePieGraph = visualStyle;
		}
		public virtual int getVisualStylePieGraph()
		{
			return visualStylePieGraph;
		}
		/// <summary>
		/// Returns the chart root element, whose children drawGraph rebuilds on each call.
		/// </summary>
		public virtual object getChartObject()
		{
			return chartNode;
		}
		public virtual string getImageMap(string codice)
		{
			return "";
		}
		/// <summary>Puntatore alla finestra principale</summary>
		/// <param name="wep">puntatore alla finestra principale</param>
		public virtual void setMainFrm(WebEntryPoint wep)
		{
			w = wep;
            if (w.IsMobile())
                setBorderVisible(false);
		}
		public virtual WebEntryPoint getMainFrm()
		{
			return w;
		}
	    
	    /// <summary>
	    /// Clears the stored values and refills them from the record set, reading its fields
	    /// 1-based. Returns 41 without loading when there are fewer than series + 1 fields, else
	    /// 40. Types 5, 6 and 7 read only fields 1 and 2; types 10 and 11 read a field pair per
	    /// series and merge the X values; other types share field 1 as X and read series i from
	    /// field i + 1.
	    /// </summary>
	    public int UpdateGraphRS(IDCachedRowSet recordSet, string[] seriesName)
		{
			// Clearing comes before the field-count check, so a 41 return leaves no stale data
			// behind.
			xValues.Clear();
			for(int i = 0; i < yValues.Length; i++)
			  yValues[i].Clear();
			if (recordSet.GetNumFields() < series + 1)
			{
				return 41;
			}
			
			// caso speciale: grafici a torta e a ciambella: uso solo la colonna 1, con valori X in colonna 1 e valori Y in colonna 2
			if (tipoGrafico == 6 || tipoGrafico == 5 || tipoGrafico == 7)
			{
				// Each row adds one slice: field 1 as its label and field 2 as its value in the
				// first series list.
				recordSet.MoveFirst();
				while (! recordSet.EOF())
				{
					xValues.Add(recordSet.Get(1));
					yValues[0].Add(recordSet.Get(2));
					recordSet.MoveNext();
				}
				return 40;
			}
			// Paired layout: series i takes X from field 2i - 1 and Y from field 2i, so two series
			// need four fields.
			if (tipoGrafico == 11 || tipoGrafico == 10)
			{
				if (recordSet.GetNumFields() < series * 2)
				{
					return 41;
				}
				IDictionary[] curves = new IDictionary[series];
				
				// Union of X values across all series, kept unique through boxed double equality
				// and sorted below.
				ArrayList allValues = new ArrayList();
				
				for (int i = 1; i <= series; i++)
				{
					// Each curves entry maps X to Y for one series; the record set is scanned once
					// per series.
					curves[i - 1] = new Hashtable();
					recordSet.MoveFirst();
					while (! recordSet.EOF())
					{
						double riga = recordSet.Get(i * 2 - 1).dblValue();
						if (! (allValues.Contains(riga)))
							allValues.Add(riga);
						// When the same X value appears twice within one series, its last row
						// is kept.
						curves[i - 1][riga] = recordSet.Get(i * 2);
						recordSet.MoveNext();
					}
				}
				// After sorting, each X yields one Y per series, with an empty IDVariant where a
				// series has no row for it. With X values 1 and 3 in series 1 and 2 and 3 in
				// series 2, xValues becomes 1, 2, 3; series 1 gets y, empty, y and series 2 gets
				// empty, y, y.
				allValues.Sort();
				
				foreach (double riga in allValues)
				{
					xValues.Add(new IDVariant(riga));
					for (int i = 0; i < series; i++)
					{
						double key = riga;
						if (curves[i].Contains(key))
						{
							yValues[i].Add(curves[i][key]);
						}
						else
						{
							yValues[i].Add(new IDVariant());
						}
					}
				}
			}
			else
			{
				// Shared-X layout: the set is scanned once per series and only the first pass adds
				// X values, so each Y list ends up as long as xValues.
				for (int i = 1; i <= series; i++)
				{
					recordSet.MoveFirst();
					while (! recordSet.EOF())
					{
						if (i == 1)
						{
							xValues.Add(recordSet.Get(1));
						}
						yValues[i - 1].Add(recordSet.Get(i + 1));
						recordSet.MoveNext();
					}
				}
			}
			return 40;
		}
	    
	    /// <summary> Associa il grafico ad un IMDB</summary>
		/// <param name="IMDBDataSource">Indice della tabella interessata nell'IMDB
		/// </param>
		public int UpdateGrahpIMDB(IMDBObj imdbObj, int IMDBDataSource, string[] seriesName)
		{
			xValues.Clear();
			for(int i = 0; i < yValues.Length; i++)
				yValues[i].Clear();
			if (imdbObj.TblNumField(IMDBDataSource) < series + 1)
			{
				return 41;
			}
			
			if (tipoGrafico == 6 || tipoGrafico == 5 || tipoGrafico == 7)
			{
				imdbObj.TblMoveFirst(IMDBDataSource,0);
				while (! imdbObj.Eof(IMDBDataSource,0))
				{
					xValues.Add(imdbObj.Value(IMDBDataSource,0,0));
					yValues[0].Add(imdbObj.Value(IMDBDataSource,1,0));
					imdbObj.TblMoveNext(IMDBDataSource,0);
				}
				return 40;
			}
			
			if (tipoGrafico == 11 || tipoGrafico == 10)
			{
				if (imdbObj.TblNumField(IMDBDataSource) < series * 2)
				{
					return 41;
				}
				IDictionary[] curves = new IDictionary[series];
				
				ArrayList allValues = new ArrayList();
				for (int i = 1; i <= this.series; i++)
				{
					curves[i - 1] = new Hashtable();
					imdbObj.TblMoveFirst(IMDBDataSource,0);
					while (! imdbObj.Eof(IMDBDataSource,0))
					{
						double riga = imdbObj.Value(IMDBDataSource,i * 2 - 2,0).dblValue();
						if (! (allValues.Contains(riga)))
							allValues.Add(riga);
                        curves[i - 1][riga] = imdbObj.Value(IMDBDataSource, i * 2 - 1, 0);
						imdbObj.TblMoveNext(IMDBDataSource,0);
					}
				}
				
				allValues.Sort();
				
				foreach (double riga in allValues)
				{
					xValues.Add(new IDVariant(riga));
					for (int i = 1; i <= series; i++)
					{
						if (curves[i - 1].Contains(riga))
						{
                            yValues[i - 1].Add(curves[i - 1][riga]);
						}
						else
						{
                            yValues[i - 1].Add(new IDVariant());
						}
					}
				}
			}
			else
			{
				for (int i = 1; i <= this.series; i++)
				{
					imdbObj.TblMoveFirst(IMDBDataSource,0);
					
					while (! imdbObj.Eof(IMDBDataSource,0))
					{
						if (i == 1)
						{
							xValues.Add(imdbObj.Value(IMDBDataSource,0,0));
						}
						yValues[i - 1].Add(imdbObj.Value(IMDBDataSource,i,0));
                        imdbObj.TblMoveNext(IMDBDataSource, 0);
                    }
				}
			}
			return 40;
		}
	    
	    /// <summary>
	    /// Rebuilds the chart from stored state in this order: chart attributes, categories,
	    /// datasets or pie sets, styles, then grid lines. It then saves the document to GraphFile
	    /// and returns 40. Multi-series types need setNumSeries first, and styles or hyperlinks
	    /// need setMainFrm.
	    /// </summary>
	    public virtual int drawGraph()
		{
			// Removes the children left by the previous draw, so categories, datasets and styles
			// are not duplicated.
			chartNode = resetNodes(chartNode);
			chartNode.SetAttribute("caption", titolo);
			chartNode.SetAttribute("subCaption", sottotitolo);
			// Several of these flags write an attribute only in their non-default state and write
			// nothing otherwise.
			if (!asseXVisibile) chartNode.SetAttribute("showLabels","0");
			chartNode.SetAttribute("xAxisName", asseXLabel);
			chartNode.SetAttribute("yAxisName", asseYLabel);
			chartNode.SetAttribute("PYAxisName", asseYLabel);
			chartNode.SetAttribute("SYAxisName", dualAsseYLabel);
			// A chart visual style overrides this value later, because that block writes
			// showValues again from the style flag.
			if (!mostraValori) chartNode.SetAttribute("showValues","0"); else chartNode.SetAttribute("showValues","1");
			if (!LegendaVisibile) chartNode.SetAttribute("showLegend","0");
			if (posizioneLegenda == 5) chartNode.SetAttribute("legendPosition","BOTTOM");
			if (posizioneLegenda == 4) chartNode.SetAttribute("legendPosition","RIGHT");
			if (!bordoVisibile) chartNode.SetAttribute("showBorder","0");
			chartNode.SetAttribute("plotFillAlpha",""+ (trasparenza * 100));
			if (!hyperlink) chartNode.SetAttribute("drawAnchors","0");
			if (!this.tooltips) chartNode.SetAttribute("showToolTip","0");
            if (!showPercentValues) chartNode.SetAttribute("showPercentValues", "0");
            if (!asseYVisibile) chartNode.SetAttribute("showYAxisValues", "0");
            if (!dualAsseYVisibile) chartNode.SetAttribute("showSYAxisValues", "0");
            if (!showYGrid) chartNode.SetAttribute("divLineAlpha", "0");
			// Manual bounds are formatted with the invariant culture, so 2.5 is written as 2.5
			// whatever the server's decimal separator.
			if (!autoRangeY) {
				chartNode.SetAttribute("adjustDiv","0");
				chartNode.SetAttribute("yAxisMaxValue",MaxValueY.ToString(System.Globalization.CultureInfo.InvariantCulture));
				chartNode.SetAttribute("yAxisMinValue",MinValueY.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
            else chartNode.SetAttribute("adjustDiv", "1");
            
			// Creo la lista delle categorie
			if (tipoGrafico == 4 || tipoGrafico == 2 || tipoGrafico == 1 || tipoGrafico == 9 || tipoGrafico == 8 || tipoGrafico == 10 || tipoGrafico == 3)
			{
				XMLNode categories = chartNode.AddNewElement("categories");			
				foreach (IDVariant objX in xValues)
				{
					XMLNode category = categories.AddNewElement("category");
					category.SetAttribute("label",objX.stringValue());
				}
			}
			

            // Type 11 categories carry the X value both as label and as x position, plus a
            // vertical line that showXGrid switches on or off.
            if (tipoGrafico == 11)
            {
                XMLNode categories = chartNode.AddNewElement("categories");
                foreach (IDVariant objX in xValues)
                {
                    XMLNode category = categories.AddNewElement("category");
                    category.SetAttribute("label", objX.stringValue());
                    category.SetAttribute("x", objX.stringValue());
               //    Serve per evidenziare le osservazioni sull'asse delle X
              	   if (showXGrid) category.SetAttribute("showVerticalLine","1");
			       else category.SetAttribute("showVerticalLine","0");
                }
                // Visualizzazione delle griglie verticali
                if (this.visualStyleGrafico != - 1) 
                {
                    // The vertical line look comes from the chart style: border color 2, with
                    // alpha 0 when that color is -1, thickness from border width 1 and dashes from
                    // border type 1.
                    VisAttrObj visAttrVerticalLine = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
			        categories.SetAttribute("verticalLineColor",Glb.GetWebColor(visAttrVerticalLine.CBorColor(2)).Substring(1));
                    if (visAttrVerticalLine.CBorColor(2) == - 1) categories.SetAttribute("verticalLineAlpha","0");
			        // Width 12 gives floor(12 / 4 / 72 * 96) = 4; width 20 gives 6, which is
			        // capped to 5.
			        double grSpessor = System.Math.Floor((visAttrVerticalLine.CBorWidth(1) / 4.0 / 72.0) * 96.0);
			        if (grSpessor > 5) grSpessor = 5;
			        categories.SetAttribute("verticalLineThickness",""+ grSpessor);
			        // Border type 3 gives dashes of length 3 and type 2 dashes of length 1, both
			        // with a gap of 2.
			        if (visAttrVerticalLine.CBorType(1) == 3) 
			        {
                        categories.SetAttribute("verticalLineDashed", "1");
                        categories.SetAttribute("verticalLineDashLen", "3");
                        categories.SetAttribute("verticalLineDashGap", "2");
                    }
			        if (visAttrVerticalLine.CBorType(1) == 2) 
			        {
                        categories.SetAttribute("verticalLineDashed", "1");
                        categories.SetAttribute("verticalLineDashLen", "1");
                        categories.SetAttribute("verticalLineDashGap", "2");
                    }
                }
            }

			// slicingDistance is written for these types even when no section is exploded, and the
			// forced single series stays in the field after this call.
			if (tipoGrafico == 6 || tipoGrafico == 5 || tipoGrafico == 7)
			{
				chartNode.SetAttribute("slicingDistance",""+ this.explosionPixel);
				// per i grafici a torta e ciambella forzo un unica serie anche se ce ne sono di piu
				series = 1;
			}


			// Cleared on each draw so that the movie chosen for a secondary axis follows the
			// current series flags.
			this.dualYAxis = false;
			// Creo l'insieme dei dati
			if (tipoGrafico == 4 || tipoGrafico == 2 || tipoGrafico == 1 || tipoGrafico == 9 || tipoGrafico == 8 || tipoGrafico == 10 || tipoGrafico == 11 || tipoGrafico == 3)
			{
				
				// One dataset per series; ColLabels, seriesVisualStyle, SeriesDualYAxis and
				// SeriesTypes are indexed by i, so each must hold at least series entries.
				for (int i = 0; i < series; i++)
				{
					XMLNode dataset = chartNode.AddNewElement("dataset");
					dataset.SetAttribute("seriesName",ColLabels[i]);

					if (seriesVisualStyle[i] != -1) 
					{
                        VisAttrObj visAttrSeries = w.VisualStyleList.VisualAttribute(seriesVisualStyle[i]);
						// Gradient direction 1 gives a solid color, 2 a two-color fill at angle 0,
						// and 3 a two-color fill at 270 or 90 depending on orientation.
						// Substring(1) drops the first character of each GetWebColor result.
						if (visAttrSeries.GradDir(4) == 1) dataset.SetAttribute("color",Glb.GetWebColor(visAttrSeries.Color(4)).Substring(1));
						if (visAttrSeries.GradDir(4) == 2) 
						{
							// plotFillAngle and the dash settings below are chart-wide attributes,
							// so when several series have styles the last one written wins.
							chartNode.SetAttribute("plotFillAngle","0");
							dataset.SetAttribute("color",Glb.GetWebColor(visAttrSeries.Color(4)).Substring(1) + "," + Glb.GetWebColor(visAttrSeries.GradCol(4)).Substring(1));
						}
						if (visAttrSeries.GradDir(4) == 3) 
						{
							if (getOrientation() == 1) chartNode.SetAttribute("plotFillAngle","270");
							if (getOrientation() == 0) chartNode.SetAttribute("plotFillAngle","90");
							dataset.SetAttribute("color",Glb.GetWebColor(visAttrSeries.Color(4)).Substring(1) + "," + Glb.GetWebColor(visAttrSeries.GradCol(4)).Substring(1));
						}
						if (visAttrSeries.CBorType(1) == 3) 
						{
							dataset.SetAttribute("dashed","1");
							chartNode.SetAttribute("lineDashLen","3");
							chartNode.SetAttribute("lineDashGap","2");
							chartNode.SetAttribute("plotBorderDashed","1");
							chartNode.SetAttribute("plotBorderDashLen","3");
							chartNode.SetAttribute("plotBorderDashGap","2");
						}
						if (visAttrSeries.CBorType(1) == 2) 
						{
							dataset.SetAttribute("dashed","1");
							chartNode.SetAttribute("lineDashLen","1");
							chartNode.SetAttribute("lineDashGap","2");
							chartNode.SetAttribute("plotBorderDashed","1");
							chartNode.SetAttribute("plotBorderDashLen","1");
							chartNode.SetAttribute("plotBorderDashGap","2");
						}
						if (visAttrSeries.CBorType(1) == 1 || visAttrSeries.CBorType(1) == 4) 
						{
							dataset.SetAttribute("dashed","0");
						}
						// Per-series value labels follow flag bit 131072 of the series style and
						// are written only when the series has a style.
						if ((visAttrSeries.Flags() & 131072) > 0) dataset.SetAttribute("showValues","1"); else dataset.SetAttribute("showValues","0");
					}
					// serie dualY
					if (SeriesDualYAxis[i])
					{
						dataset.SetAttribute("parentYAxis", "S");
						dualYAxis = true;
					}
					// idx is the 1-based point position; it builds the click code and, for type
					// 11, picks the matching X value.
					int idx = 1;
					foreach (IDVariant objY in yValues[i])
					{
						XMLNode set = dataset.AddNewElement("set");
						if (tipoGrafico != 11)
						{
							set.SetAttribute("value",objY.stringValue());
						}
						else 
						{
							set.SetAttribute("y",objY.stringValue());
							// Each type 11 point pairs its Y with the X at the same position,
							// which the paired loaders keep aligned.
							set.SetAttribute("x", ((IDVariant) xValues[idx - 1]).stringValue());
						}
						// For frame 3, the second series and the fifth point, the code is 03S02I5:
						// frame and series are padded to two digits and the point number is not.
						// The RD3 form passes S02I5 and carries frame and form in the handler
						// name.
						if (hyperlink)
						{
                            if (w.UseRD)
                            {
                                // Without RD3 the link posts back an IWGraphClick event; with RD3
                                // it calls the desktop manager's OnGraphClick handler.
                                if (!w.ParamsObj().UseRD3)
                                {
                                    set.SetAttribute("link", "javascript:pb('WCI=IWGraphClick&WCE="
                                                          + (frame <= 9 ? "0" : "") + frame
                                                          + "S" + ((i + 1 <= 9 ? "0" : "") + (i + 1))
                                                          + "I" + idx + "')");
                                }
                                else
                                {
                                    set.SetAttribute("link", "javascript:RD3_DesktopManager.CallEventHandler('gra:" + frame + ":" + formIdx + "', 'OnGraphClick', null,'"
                                                          + "S" + ((i + 1 <= 9 ? "0" : "") + (i + 1))
                                                          + "I" + idx
                                                          + "');");
                                }
                            }
                            else
                            {
                                // Turns each &amp; back into &; the field itself is changed, so
                                // later draws start from the converted prefix.
                                prefixString = prefixString.Replace("&amp;", "&");
                                set.SetAttribute("link", prefixString
                                                + (frame <= 9 ? "0" : "") + frame
                                                + "S" + ((i + 1 <= 9 ? "0" : "") + (i + 1))
                                                + "I" + idx);
                            }
						}
						idx++;
					}
					// The chart type sets a default render-as, and a series type of 1, 2, 3, 8, 9
					// or 10 then overrides it and marks the chart mixed. Datasets of types 4 and
					// 11 get no render-as from the chart type.
					if (tipoGrafico == 3 || tipoGrafico == 10 || tipoGrafico == 8) dataset.SetAttribute("renderAs","Line");
					if (tipoGrafico == 1 || tipoGrafico == 2 || tipoGrafico == 9) dataset.SetAttribute("renderAs","Column");
					if (SeriesTypes[i] == 1) { graficoMisto = true;
						dataset.SetAttribute("renderAs","Column");
					}
					if (SeriesTypes[i] == 2) { graficoMisto = true;
						dataset.SetAttribute("renderAs","Column");
					}
					if (SeriesTypes[i] == 3) { graficoMisto = true;
						dataset.SetAttribute("renderAs","Line");
					}
					if (SeriesTypes[i] == 8) { graficoMisto = true;
						dataset.SetAttribute("renderAs","Line");
					}
					if (SeriesTypes[i] == 9) { graficoMisto = true;
						dataset.SetAttribute("renderAs","Column");
					}
					if (SeriesTypes[i] == 10) { graficoMisto = true;
						dataset.SetAttribute("renderAs","Line");
					}
				}
			}
			// if tipografico == pie || ring || pie3d
			if (tipoGrafico == 6 || tipoGrafico == 5 || tipoGrafico == 7)
			{
				// finisco di impostare i parametri per i grafici a torta
				int idx = 1;
				// Pie sets go directly under the chart element, each with the label of the X at
				// the same position and its value from the first series.
				foreach (IDVariant objY in yValues[0])
				{
					XMLNode set = chartNode.AddNewElement("set");
					
					set.SetAttribute("label",((IDVariant) xValues[idx - 1]).stringValue());
					set.SetAttribute("value",objY.stringValue());
					
					if (hyperlink)
					{
                        if (w.UseRD)
                        {
                            if (!w.ParamsObj().UseRD3)
                            {
                                // Pie links use the fixed series code S01 in every branch.
                                set.SetAttribute("link", "javascript:pb('WCI=IWGraphClick&WCE="
                                                         + (frame <= 9 ? "0" : "") + frame
                                                         + "S01I" + idx + "')");
                            }
                            else
                            {
                                set.SetAttribute("link", "javascript:RD3_DesktopManager.CallEventHandler('gra:" + frame + ":" + formIdx + "', 'OnGraphClick', null,'"
                                                          + "S01I" + idx
                                                          + "');");
                            }
                        }
                        else
                        {
                            prefixString = prefixString.Replace("&amp;", "&");
                            set.SetAttribute("link", prefixString
                                                + (frame <= 9 ? "0" : "") + frame
                                                + "S01I" + idx);
                        }
					}
					// le explosion
					if (explosions.Contains(idx))
					{
						set.SetAttribute("isSliced","1");
					}
					idx++;
				}
			}
			chartNode.SetAttribute("connectNullData","1");
			// label staggerd, vertical, auto
			if (direzioneLabel == 0) chartNode.SetAttribute("labelDisplay","Stagger");
			if (direzioneLabel == 1) chartNode.SetAttribute("labelDisplay","Rotate");
			
			//Visualizzazione degli styles
			XMLNode stylesNode = chartNode.AddNewElement("styles");
			XMLNode definitionNode = stylesNode.AddNewElement("definition");
			XMLNode applicationNode = stylesNode.AddNewElement("application");
			
			//Visualizzazione del grafico
			if (this.visualStyleGrafico != - 1) 
			{
                // Canvas fill uses index 6 and the outer background index 7, each with direction 1
                // solid, 2 two colors at angle 0 and 3 two colors at angle 90; border type 1 hides
                // the border, otherwise color 11 sets its color.
                VisAttrObj visAttrGraph = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
                // Sfondo del grafico
                if (visAttrGraph.GradDir(6) == 1) //fill con colore
                        chartNode.SetAttribute("canvasbgColor", Glb.GetWebColor(visAttrGraph.Color(6)).Substring(1));
				if (visAttrGraph.GradDir(6) == 2) 
				{
					chartNode.SetAttribute("canvasbgColor", Glb.GetWebColor(visAttrGraph.Color(6)).Substring(1) + "," + Glb.GetWebColor(visAttrGraph.GradCol(6)).Substring(1));
					chartNode.SetAttribute("canvasBgAngle","0");
				}
				if (visAttrGraph.GradDir(6) == 3) 
				{
					chartNode.SetAttribute("canvasbgColor", Glb.GetWebColor(visAttrGraph.Color(6)).Substring(1) + "," + Glb.GetWebColor(visAttrGraph.GradCol(6)).Substring(1));
					chartNode.SetAttribute("canvasBgAngle","90");
				}
                if (visAttrGraph.GradDir(7) == 1) // fill search area
                        chartNode.SetAttribute("bgColor", Glb.GetWebColor(visAttrGraph.Color(7)).Substring(1));
				if (visAttrGraph.GradDir(7) == 2) 
				{
					chartNode.SetAttribute("bgColor", Glb.GetWebColor(visAttrGraph.Color(7)).Substring(1) + "," + Glb.GetWebColor(visAttrGraph.GradCol(7)).Substring(1));
					chartNode.SetAttribute("bgAngle","0");
				}
				if (visAttrGraph.GradDir(7) == 3) 
				{
					chartNode.SetAttribute("bgColor", Glb.GetWebColor(visAttrGraph.Color(7)).Substring(1) + "," + Glb.GetWebColor(visAttrGraph.GradCol(7)).Substring(1));
					chartNode.SetAttribute("bgAngle","90");
				}
                // Colore bordi area dati se è none lo faccio escludere da palette.bg la non gestisce il colore chartBorder
                if (visAttrGraph.BorderType(1) == 1) chartNode.SetAttribute("showBorder", "0");
                else chartNode.SetAttribute("borderColor", Glb.GetWebColor(visAttrGraph.Color(11)).Substring(1)); 

				// Title font and color come from index 2, legend and data value font and color
				// from index 3, and the legend background from color 8.
				Font chartTitleFont = AGraph.getFont(visAttrGraph.Font(2));
				createStyle(definitionNode,"titoloStyle",chartTitleFont,Glb.GetWebColor(visAttrGraph.Color(2)).Substring(1));
				createApplication(applicationNode,"Caption","titoloStyle");
                
                Font chartLegendFont = AGraph.getFont(visAttrGraph.Font(3));
				createStyle(definitionNode,"legendaStyle",chartLegendFont,Glb.GetWebColor(visAttrGraph.Color(3)).Substring(1));
				createApplication(applicationNode,"Legend","legendaStyle");
				createApplication(applicationNode,"DataValues","legendaStyle");
				chartNode.SetAttribute("legendBgColor",Glb.GetWebColor(visAttrGraph.Color(8)).Substring(1));
                // Replaces the showValues written from mostraValori near the top with the chart
                // style flag.
                if ((visAttrGraph.Flags() & 131072) > 0) chartNode.SetAttribute("showValues","1"); else chartNode.SetAttribute("showValues","0");
			}
			//Visualizzazione dell'asse x
			if (this.visualStyleAsseX != - 1) 
			{
				// Each axis block uses font 6 with color 19 for the axis name, and font 1 with
				// color 1 for value labels, or color 3 when color 1 is -1.
				VisAttrObj visAttrAxisX = w.VisualStyleList.VisualAttribute(visualStyleAsseX);
				Font axisFont = AGraph.getFont(visAttrAxisX.Font(6));
				createStyle(definitionNode,"asseXStyle",axisFont, Glb.GetWebColor(visAttrAxisX.Color(19)).Substring(1));
				createApplication(applicationNode,"XAxisName","asseXStyle");
				visAttrAxisX = w.VisualStyleList.VisualAttribute(visualStyleAsseX);
				if (visAttrAxisX.Color(1) == - 1) 
					createStyle(definitionNode,"asseXValuesStyle",AGraph.getFont(visAttrAxisX.Font(1)), Glb.GetWebColor(visAttrAxisX.Color(3)).Substring(1));
				else
					createStyle(definitionNode,"asseXValuesStyle",AGraph.getFont(visAttrAxisX.Font(1)), Glb.GetWebColor(visAttrAxisX.Color(1)).Substring(1));
				createApplication(applicationNode,"DataLabels","asseXValuesStyle");
			}
			//Visualizzazione dell'asse y
			if (this.visualStyleAsseY != - 1) 
			{
				VisAttrObj visAttrAxisY = w.VisualStyleList.VisualAttribute(visualStyleAsseY);
				Font axisFont = AGraph.getFont(visAttrAxisY.Font(6));
				createStyle(definitionNode,"asseYStyle",axisFont, Glb.GetWebColor(visAttrAxisY.Color(19)).Substring(1));
				createApplication(applicationNode,"YAxisName","asseYStyle");
				createApplication(applicationNode,"PYAxisName","asseYStyle");
				visAttrAxisY = w.VisualStyleList.VisualAttribute(visualStyleAsseY);
				if (visAttrAxisY.Color(1) == - 1) 
					createStyle(definitionNode,"asseYValuesStyle",AGraph.getFont(visAttrAxisY.Font(1)), Glb.GetWebColor(visAttrAxisY.Color(3)).Substring(1));
				else 
					createStyle(definitionNode,"asseYValuesStyle",AGraph.getFont(visAttrAxisY.Font(1)), Glb.GetWebColor(visAttrAxisY.Color(1)).Substring(1));
				// DataValues may already have legendaStyle applied above; when both styles are
				// set, both apply elements are written.
				createApplication(applicationNode,"DataValues","asseYValuesStyle");
			}
            //Visualizzazione dell'asse ydx
            if (this.visualStyleAsseYDuale != - 1) 
            {
                VisAttrObj visAttrAxisYD = w.VisualStyleList.VisualAttribute(visualStyleAsseYDuale);
                Font axisFont = AGraph.getFont(visAttrAxisYD.Font(6));
                createStyle(definitionNode, "dualAsseYStyle", axisFont, Glb.GetWebColor(visAttrAxisYD.Color(19)).Substring(1));
                createApplication(applicationNode,"SYAxisName","dualAsseYStyle");
                visAttrAxisYD = w.VisualStyleList.VisualAttribute(visualStyleAsseYDuale);
                if (visAttrAxisYD.Color(1) == -1)
                    createStyle(definitionNode, "dualAsseYValuesStyle", AGraph.getFont(visAttrAxisYD.Font(1)), Glb.GetWebColor(visAttrAxisYD.Color(3)).Substring(1));
			    else
             	    createStyle(definitionNode, "dualAsseYValuesStyle", AGraph.getFont(visAttrAxisYD.Font(1)), Glb.GetWebColor(visAttrAxisYD.Color(1)).Substring(1));
                // Secondary-axis values use SDataValues, so they stay apart from the primary
                // DataValues style.
                createApplication(applicationNode,"SDataValues","dualAsseYValuesStyle");
            }

			// Custom commands
			if (this.visualStyleGrafico != -1) 
			{
				// Grid lines take border color 1 but are hidden when border color 2 is -1;
				// thickness and dashes follow the same rules as the type 11 vertical lines.
				VisAttrObj visAttrGraph = w.VisualStyleList.VisualAttribute(visualStyleGrafico);
				chartNode.SetAttribute("divLineColor",Glb.GetWebColor(visAttrGraph.CBorColor(1)).Substring(1));
				if (visAttrGraph.CBorColor(2) == - 1) chartNode.SetAttribute("divLineAlpha","0");
				double grSpessor = System.Math.Floor((visAttrGraph.CBorWidth(1) / 4.0 / 72.0) * 96.0);
				if (grSpessor > 5) grSpessor = 5;
                chartNode.SetAttribute("divLineThickness", "" + grSpessor);
                if (visAttrGraph.CBorType(1) == 3) {
                    chartNode.SetAttribute("divLineIsDashed", "1");
                    chartNode.SetAttribute("divLineDashLen", "3");
                    chartNode.SetAttribute("divLineDashGap", "2");
                }
                if (visAttrGraph.CBorType(1) == 2) {
                    chartNode.SetAttribute("divLineIsDashed", "1");
                    chartNode.SetAttribute("divLineDashLen", "1");
                    chartNode.SetAttribute("divLineDashGap", "2");
                }
                if (visAttrGraph.CBorType(1) == 1 || visAttrGraph.CBorType(1) == 4) {
                    chartNode.SetAttribute("divLineIsDashed", "0");
                }
			}
            // Saved only after every element is built; Render points the movie at this file.
            document.Save(GraphFile);
            return 40;
        }
	    
	    /// <summary>
	    /// Writes one font style definition: family name, size in points, the given color, and 1 or
	    /// 0 for bold, italic and underline.
	    /// </summary>
	    public void createStyle(XMLNode definition, string name, Font font,string color)
		{
			XMLNode cStyle = definition.AddNewElement("style");
			cStyle.SetAttribute("name",name);
			cStyle.SetAttribute("type","font");
			cStyle.SetAttribute("font",font.FontFamily.Name);
			cStyle.SetAttribute("size",""+ font.SizeInPoints);
			cStyle.SetAttribute("color",color);
			if (font.Bold) cStyle.SetAttribute("bold","1"); else cStyle.SetAttribute("bold","0");
			if (font.Italic) cStyle.SetAttribute("italic","1"); else cStyle.SetAttribute("italic","0");
			if (font.Underline) cStyle.SetAttribute("underline","1"); else cStyle.SetAttribute("underline","0");
		}
	    
	    /// <summary>
	    /// Links a named style to a chart object through one apply element; the style name has to
	    /// match one given to createStyle.
	    /// </summary>
	    public void createApplication(XMLNode application, string toObject, string styles)
		{
			XMLNode cStyle = application.AddNewElement("apply");
			cStyle.SetAttribute("toObject",toObject);
			cStyle.SetAttribute("styles",styles);
		}
	    
	     /// <summary>
	     /// Writes an object element that loads the movie for the current type and passes the XML
	     /// file's relative URL as dataURL. Call it after drawGraph, because the movie name depends
	     /// on flags drawGraph sets. Nothing is written when no graph file is set.
	     /// </summary>
	     public virtual void  Render(WebEntryPoint w,string GraphCode)
		{
			if (GraphFile.Length == 0)
				return ;
			string tcFileName = Glb.ToRelativeUrl(w,GraphFile);
			string swfFileName = GetFlashFileName();
			w.WriteStr(@"<object type='application/x-shockwave-flash' data='"+swfFileName+"' width='"+width+"' height='"+heigth+"'  id='"+GraphCode+"' >");
			w.WriteStr("<param name='movie' value='" + swfFileName + "' />");
			w.WriteStr("<param name='FlashVars' value='&dataURL=" + tcFileName + "' />");
			w.WriteStr("<param name='quality' value='high' />");
			w.WriteStr("</object>");
		}
	    
	    /// <summary>
	    /// Walks the children of the given node, removes categories, dataset, set and styles
	    /// elements, and returns the same node.
	    /// </summary>
	    public XMLNode resetNodes(XMLNode chartN)
		{
			chartN.Reset();
			while (chartN.HasNextNode())
			{
				XMLNode tmpNode = chartN.GetNextNode(); 
				if (tmpNode.Name().Equals("categories")) chartN.RemoveNode(tmpNode);
				if (tmpNode.Name().Equals("dataset")) chartN.RemoveNode(tmpNode);
				if (tmpNode.Name().Equals("set")) chartN.RemoveNode(tmpNode);
				if (tmpNode.Name().Equals("styles")) chartN.RemoveNode(tmpNode);
			}
			return chartN;
		}
	    /// <summary>Ritorna il nome del file flash associato al tipo del grafico</summary>
		public string GetFlashFileName()
		{
			string retVal = "";
			
			switch(getChartType())
			{
					
				case 4:
					if (stackedCharts)
						retVal = "StackedArea2D.swf"; 
                    else
                    	retVal = "MSArea.swf";
                    break;
				
				// Types 1 and 9 share these rules. With a secondary axis only stacking matters.
				// Otherwise a mixed chart gets a combination movie whatever the orientation, and a
				// plain one gets a bar movie for orientation 0 or a column movie for 1. Any other
				// orientation on a plain chart leaves the name empty.
				case 1:
					if (! dualYAxis)
					{
						if (getOrientation() == 0 && ! stackedCharts && ! graficoMisto)
							retVal = "MSBar2D.swf";
						if (getOrientation() == 1 && ! stackedCharts && ! graficoMisto)
							retVal = "MSColumn2D.swf";
						if (getOrientation() == 0 && stackedCharts && ! graficoMisto)
							retVal = "StackedBar2D.swf";
						if (getOrientation() == 1 && stackedCharts && ! graficoMisto)
							retVal = "StackedColumn2D.swf";
						if (! stackedCharts && graficoMisto)
							retVal = "MSCombiDY2D.swf"; 
						if (stackedCharts && graficoMisto)
							retVal = "MSStackedColumn2DLineDY.swf";
					}
					else
					{
						if (! stackedCharts)
							retVal = "MSCombiDY2D.swf"; 
						if (stackedCharts)
							retVal = "MSStackedColumn2DLineDY.swf";
					}

					break;
					
				// Type 2 follows the same rules with 3D movies.
				case 2:
					if (! dualYAxis)
					{
						if (getOrientation() == 0 && ! stackedCharts && ! graficoMisto)
							retVal = "MSBar3D.swf";
						if (getOrientation() == 1 && ! stackedCharts && ! graficoMisto)
							retVal = "MSColumn3D.swf";
						if (getOrientation() == 0 && stackedCharts && ! graficoMisto)
							retVal = "StackedBar3D.swf";
						if (getOrientation() == 1 && stackedCharts && ! graficoMisto)
							retVal = "StackedColumn3D.swf";
						if (! stackedCharts && graficoMisto)
							retVal = "MSColumn3DLineDY.swf";
						if (stackedCharts && graficoMisto)
							retVal = "StackedColumn3DLineDY.swf";
					}
					else
					{
						if (! stackedCharts)
							retVal = "MSColumn3DLineDY.swf"; 
						if (stackedCharts)
							retVal = "StackedColumn3DLineDY.swf";
					}

					break;
					
				// Types 3 and 8 always use combination movies, chosen only by stacking.
				case 3:
					if (! stackedCharts)
						retVal = "MSCombiDY2D.swf"; 
					if (stackedCharts)
						retVal = "MSStackedColumn2DLineDY.swf";
					break;
					
				case 5:
					retVal = "Pie2D.swf";
					break;
					
				case 6:
					retVal = "Pie3D.swf";
					break;
					
				case 7:
					retVal = "Doughnut3D.swf";
					break;
					
				
				case 9:
					if (! dualYAxis)
					{
						if (getOrientation() == 0 && ! stackedCharts && ! graficoMisto)
							retVal = "MSBar2D.swf";
						if (getOrientation() == 1 && ! stackedCharts && ! graficoMisto)
							retVal = "MSColumn2D.swf";
						if (getOrientation() == 0 && stackedCharts && ! graficoMisto)
							retVal = "StackedBar2D.swf";
						if (getOrientation() == 1 && stackedCharts && ! graficoMisto)
							retVal = "StackedColumn2D.swf";
						if (! stackedCharts && graficoMisto)
							retVal = "MSCombiDY2D.swf"; 
						if (stackedCharts && graficoMisto)
							retVal = "MSStackedColumn2DLineDY.swf";
					}
					else
					{
						if (! stackedCharts)
							retVal = "MSCombiDY2D.swf"; 
						if (stackedCharts)
							retVal = "MSStackedColumn2DLineDY.swf";
						
					}
					break;
					
				case 8:
					if (! stackedCharts)
						retVal = "MSCombiDY2D.swf"; 
					if (stackedCharts)
						retVal = "MSStackedColumn2DLineDY.swf";
					break;
					
                
                case 11:
					retVal = "Scatter.swf";
					break;
        
                case 10:
					retVal = "MSLine.swf";
					break;
            
                case 12:
					retVal = "MSArea.swf";
					break;
            
            }
			return retVal;
		}
	    
	    public string GraphOptions() { return null; }
		public void  set_GraphOptions(string opt) { }
	    
		public int getChartTypeCode(string typeName)
		{
			return -1;
		}
	}

}
