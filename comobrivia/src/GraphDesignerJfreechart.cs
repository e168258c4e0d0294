/*
 * Builds a JFreeChart chart from stored styling options and row data, writes it as a PNG or JPEG
 * file and produces an HTML image map for its clickable areas. setChartType comes first: it
 * creates the chart object, an empty dataset of the matching kind and a URL generator.
 * UpdateGraphRS or UpdateGrahpIMDB then empties the dataset, reads the rows, feeds each series to
 * the add methods and builds one click URL per item. A series with its own chart type or on the
 * secondary Y axis gets a separate dataset and generator in the parallel Series arrays, which the
 * caller must fill beforehand. drawGraph picks the draw method for the type, which applies every
 * style setting, layers the separate datasets onto the plot from index 2 and saves the file,
 * filling the rendering info that getImageMap reads.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using jp.ujihara.jsharp;
using org.jfree.chart;
using org.jfree.data.general;
using org.jfree.ui;
using org.jfree.chart.plot;
using org.jfree.data.time;
using org.jfree.data.category;
using org.jfree.data.xy;
using org.jfree.chart.renderer.xy;
using org.jfree.chart.axis;
using org.jfree.chart.renderer.category;
using org.jfree.chart.labels;
using org.jfree.chart.urls;
using org.jfree.data;
using org.jfree.chart.title;
using org.jfree.chart.imagemap;
using java.awt;
using com.obrivia;
using System.Collections.Generic;
using java.util;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using ArrayList = System.Collections.ArrayList;
using Hashtable = System.Collections.Hashtable;
using List = java.util.List;

/// <summary>
/// Summary description for GraphDesignerJFreeChart.
/// </summary>
public class GraphDesignerJFreeChart 
{
	/// <summary>
	/// The codes this designer is handed: chart types, formats, orientations, legend positions and
	/// time periods as AGraph numbers them; line styles as the visual styles' border types.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// Chart type codes switched on by setChartType, resetDataset, drawGraph and both update
		/// methods; in SeriesGraphTypes the value -1 means a series follows the main chart type and
		/// lives in the main dataset.
		/// </summary>
		public const int BAR_CHART=1, BAR_CHART3D=2, LINE_CHART=3, AREA_CHART=4, PIE_CHART=5, PIE3D_CHART=6, RING_CHART=7;
		public const int TIME_CHART=8, WEEK_CHART=9, XY_LINE_CHART=10, SCATTER_CHART=11, RADAR_CHART=12;
		/// <summary>
		/// setOutputFormat turns any value other than these two into PNG, so the draw methods
		/// always run one of the two save calls.
		/// </summary>
		public const int JPEG=0, PNG=1;
		/// <summary>
		/// ORIZZONTALE and VERTICALE share the values of HORIZONTAL and VERTICAL; the first pair is
		/// compared with direzioneLabel, the second with orientation.
		/// </summary>
		public const int HORIZONTAL=0, VERTICAL=1, ORIZZONTALE=0, VERTICALE=1;
		public const int GRADIENT_HORIZONTAL=0, GRADIENT_VERTICAL=1;
		/// <summary>
		/// Legend positions, mapped to RectangleEdge values in every draw method; a value matching
		/// none of the four leaves the LegendTitle at the position it was built with.
		/// </summary>
		public const int LEFT=2, UP=3, RIGHT=4, DOWN=5;
		/// <summary>
		/// Period codes for addTimeSerie and periodoDi; with a code outside this set addTimeSerie
		/// adds no points and periodoDi returns null.
		/// </summary>
		public const int YEAR=0, MONTH=1, DAY=2, HOUR=3, MINUTE=4, WEEK=5;
		/// <summary>
		/// Line style codes: TRATTEGGIATO uses the shared dash array with miter limit 10,
		/// PUNTEGGIATO a 2-unit dash with miter limit 2, SOLID and DEFAULTSTROKE both a plain
		/// stroke of the set width; any other value leaves the stroke as it was.
		/// </summary>
		public const int SOLID=1, PUNTEGGIATO=2, TRATTEGGIATO=3, DEFAULTSTROKE=4;
	}

	/* Variabili private */
	internal string asseX="";
	internal string asseY="";
	/// <summary>
	/// Label of the secondary range axis, which the draw methods create only when at least one
	/// SerieDoppioAsse entry is true.
	/// </summary>
	internal string dualAsseY="";
	internal string titolo="";
	internal string sottotitolo="";
	internal bool legend=true;
	internal bool tooltips=true;
	internal bool hyperlink;
	/// <summary>
	/// Set by setChartType; every update and draw method branches on it, and resetDataset uses it
	/// to pick the new dataset kind.
	/// </summary>
	internal int chartType;
	/// <summary>
	/// Plot background colour; its alpha byte also becomes the plot's background alpha when no end
	/// colour is set.
	/// </summary>
	internal Color coloreSfondo=Color.White;
	/// <summary>
	/// Empty means the plot background is filled with coloreSfondo alone; any other colour makes
	/// the draw methods build a GradientPaint from coloreSfondo to this colour.
	/// </summary>
	internal Color coloreEndSfondo=Color.Empty;
	internal int direzioneGradienteSfondo=Constants.GRADIENT_VERTICAL;// 0 orizzontale, 1 verticale (default)
	/// <summary>
	/// Background of the whole chart image; like the plot background it becomes a gradient only
	/// when coloreSfondoEsternoEnd is not Empty.
	/// </summary>
	internal Color coloreSfondoEsterno=Color.White;
	internal Color coloreSfondoEsternoEnd=Color.Empty;
	internal int direzioneSfondoEsternoGradiente=Constants.GRADIENT_VERTICAL;// 0 orizzontale, 1 verticale (default)
	internal Color coloreFont= Color.Black;
	internal Font chartFont;
	/// <summary>
	/// The dataset bound to plot index 0. Its concrete type follows the chart type:
	/// DefaultCategoryDataset, DefaultPieDataset, TimeSeriesCollection or XYSeriesCollection. Every
	/// use casts it, and resetDataset swaps it for an empty one on each update.
	/// </summary>
	internal Object data;
	/// <summary>
	/// The JFreeChart instance, held as object and cast where used; only setChartType creates it,
	/// so resetDataset and the draw methods fail with a null reference if they run first.
	/// </summary>
	internal object chart;
	/// <summary>
	/// In drawCategoryGraph, chooses the stacked area, bar or 3D bar renderer for the main dataset
	/// instead of the plain one.
	/// </summary>
	internal bool stackedCharts;
	/// <summary>
	/// Series number (int) to java.awt.Paint, either a converted solid colour or a GradientPaint.
	/// Its keys drive the per-series style loops of the draw methods, so only a series with a
	/// colour gets its line style, width and label settings applied.
	/// </summary>
	internal Hashtable seriesColor=new Hashtable();
	/// <summary>
	/// Foreground alpha of the plot, kept between 0 and 1 by setTrasparenza.
	/// </summary>
	internal float alpha=1f;
	/// <summary>
	/// Line style code per series number. The style loops unbox this table, seriesLineWidth,
	/// seriesValueFont, seriesValueColor and, for outlined bars, seriesBorderColor for every key of
	/// seriesColor, so each key needs an entry in each of them.
	/// </summary>
	internal Hashtable seriesLineStyle=new Hashtable();
	/// <summary>
	/// Line width per series number, stored as a boxed float and cast back to float when strokes
	/// are built.
	/// </summary>
	internal Hashtable seriesLineWidth=new Hashtable();
	internal Hashtable seriesValueFont=new Hashtable();
	internal Hashtable seriesValueColor=new Hashtable();
	/// <summary>
	/// Outline colour per series number, used only where the style loops draw bar outlines.
	/// </summary>
	internal Hashtable seriesBorderColor=new Hashtable();
	internal bool bordoVisibile=true;
	internal Color coloreBordo=Color.Black;
	/// <summary>
	/// Null keeps JFreeChart's own title alignment; setAllineamentoTitolo sets it only for codes 2,
	/// 6 and 4.
	/// </summary>
	internal Object allineamentoTitolo=null;	
	/// <summary>
	/// Collects the drawn entities and their areas when a chart is saved. Each update method
	/// replaces it, each save fills it and getImageMap reads it, so the image map describes the
	/// last saved image.
	/// </summary>
	private Object chartRenderingInfo;
	internal int formato=Constants.PNG;
	/// <summary>
	/// Form index written into the javascript form of the click URLs.
	/// </summary>
	private int formIndex;
	/// <summary>
	/// Prefix of every plain click URL built by the update methods.
	/// </summary>
	private string prefisso="";
	/// <summary>
	/// Frame number written into every click URL, zero-padded to two digits when it is 9 or less.
	/// </summary>
	private int frameIndex=1;
	internal bool showGrigliaX=true;
	internal bool showGrigliaY=true;
	internal Color grigliaColorX=Color.Gray;
	internal Color grigliaColorY=Color.Gray;
	internal int posizioneLegenda=Constants.DOWN;
	internal Font legendaFont;
	internal Color legendaColor=Color.Black;
	internal Color legendaSfondo=Color.White;
	internal Font titoloFont;
	internal Color titoloColor=Color.Black;
	internal Font asseXFont;
	internal Color asseXColoreCaratteri=Color.Black;
	internal Font asseYFont;
	internal Color asseYColoreCaratteri=Color.Black;
	internal Font dualAsseYFont;
	internal Color dualAsseYColoreCaratteri=Color.Black;
	/// <summary>
	/// False by default, so the secondary Y axis, when created, stays hidden unless this is set.
	/// </summary>
	internal bool dualAsseYVisibile;
	internal int orientation=Constants.VERTICAL;
	internal bool asseXVisibile=true;
	internal bool asseYVisibile=true;
	/// <summary>
	/// The X range settings are applied only by drawXYGraph; category and time charts always use
	/// their own domain axis range.
	/// </summary>
	internal bool autorangeX=true;
	internal double minValueX;
	internal double maxValueX;
	internal bool autorangeY=true;
	internal double minValueY;
	internal double maxValueY;
	internal bool dualAutorangeY=true;
	internal double dualMinValueY;
	internal double dualMaxValueY;
	internal bool mostraShapes=true;
	/// <summary>
	/// Defaults to 1, the MONTH code. The update methods pass it as the time scale to addTimeSerie
	/// and periodoDi reads it too, so both group dates the same way.
	/// </summary>
	internal int timePeriod=1;
	internal bool globalMostraValori=false;
	/// <summary>
	/// Per-series value-label flags: -1 defers to globalMostraValori, 1 shows the labels and any
	/// other value hides them. The style loops index it both by series number and by the series'
	/// index inside its renderer, so it must cover every series number.
	/// </summary>
	internal int[] mostraValori=null;
	internal Font labelFont;
	internal Color labelFontColor=Color.Black;
	private Color labelBackColor=Color.White;
	internal Font ValueAsseXFont;
	internal Color ValueAsseXColor=Color.Black;
	internal Font ValueAsseYFont;
	internal Color ValueAsseYColor=Color.Black;
	internal Font dualValueAsseYFont;
	internal Color dualValueAsseYColor=Color.Black;
	internal Color ColoreAsseX=Color.Black;
	internal Color ColoreAsseY=Color.Black;
	internal Color dualColoreAsseY=Color.Black;
	internal int direzioneLabel=Constants.ORIZZONTALE;
	/// <summary>
	/// URL generator of the main dataset, of the kind matching it; the update methods add one URL
	/// list per main series in series order, and the draw methods attach it only when hyperlink is
	/// set.
	/// </summary>
	internal object urlGenerator;
	internal Hashtable mixedDataset=new Hashtable();
	internal Hashtable dualDataset=new Hashtable();
	/// <summary>
	/// Recomputed by each draw method from SerieDoppioAsse before the secondary axis is built.
	/// </summary>
	internal bool doppioAsseY;
	internal float spessoreLineaAsseX=1;
	internal float spessoreLineaAsseY=1;
	internal float dualSpessoreLineaAsseY=1;
	internal float spessoreLineaGrigliaX=1;
	internal float spessoreLineaGrigliaY=1;
	internal int stileLineaAsseX=Constants.SOLID;
	internal int stileLineaAsseY=Constants.SOLID;
	internal int dualStileLineaAsseY=Constants.SOLID;
	internal int stileLineaGrigliaX=Constants.SOLID;
	internal int stileLineaGrigliaY=Constants.SOLID;
	/// <summary>
	/// A single-element dash array makes dashes and gaps the same length, here 5 units each; it is
	/// shared by every dashed stroke.
	/// </summary>
	internal float[] dash={5.0f};
	/// <summary>
	/// Parallel arrays indexed by series number. A series whose SeriesGraphTypes entry is not -1,
	/// or whose SerieDoppioAsse entry is true, keeps its own dataset, URL generator and renderer
	/// here instead of joining the main dataset. They are indexed without null checks, so they must
	/// be set before any data is added.
	/// </summary>
	internal object[] SeriesDataset=null;
	internal int[] SeriesGraphTypes=null;
	internal object[] SeriesURLGenerator=null;
	internal object[] SeriesRenderer=null;
	/// <summary>
	/// True sends the series to its own dataset, mapped to range axis 2 when drawn.
	/// </summary>
	internal bool[] SerieDoppioAsse=null;
	/// <summary>
	/// Length of the internalIndex arrays built by the style loops, so every key in seriesColor
	/// must be below it.
	/// </summary>
	internal int numSeries=0;
	/// <summary>
	/// Host entry point: every error message goes through its DTTObj, and its flags choose the
	/// javascript form of the click URLs. setMainFrm must run before any add, update or draw that
	/// can log.
	/// </summary>
	private com.obrivia.ids.WebEntryPoint w;
	/// <summary>
	/// Pie section index (int) to explode percent (double), read by drawPieGraph.
	/// </summary>
	internal Hashtable explosion=new Hashtable();
	internal bool mostraPercentuale=false;

	public GraphDesignerJFreeChart()
	{
		// Created here so getImageMap and the save methods have a rendering info object before the
		// first update replaces it.
		chartRenderingInfo=new org.jfree.chart.ChartRenderingInfo();
	}

	public void init()
	{

	}

	/// <summary>
	/// Stores the host; on a mobile client the chart border is turned off, which a later
	/// setBordoVisibile call can undo.
	/// </summary>
	public void setMainFrm(com.obrivia.ids.WebEntryPoint wep)
	{
		w=wep;
        if (w.IsMobile())
        {
            setBordoVisibile(false);
        }
            

	}

	public void setLabelAsseX(string nomeX)
	{
		asseX=nomeX;

	}

	public string getLabelAsseX()
	{
		return asseX;
	}

	public void setLabelAsseY(string nomeY)
	{
		asseY=nomeY;

	}

	public string getLabelAsseY()
	{
		return asseY;
	}

	public void setTitoloGrafico(string titoloGraph)
	{
		titolo=titoloGraph;
	}

	public string getTitoloGrafico()
	{
		return titolo;
	}

	/// <summary>
	/// Maps the numeric alignment codes 2, 6 and 4 to left, centre and right; any other code keeps
	/// whatever alignment was stored before.
	/// </summary>
	public void setAllineamentoTitolo(int allineamento)
	{
		if(allineamento==2)
			allineamentoTitolo=HorizontalAlignment.LEFT;
		if(allineamento==6)
			allineamentoTitolo=HorizontalAlignment.CENTER;
		if(allineamento==4)
			allineamentoTitolo=HorizontalAlignment.RIGHT;
	}

	public void setBordoVisibile(bool visibile)
	{
		bordoVisibile=visibile;
	}

	public bool getBordoVisibile()
	{
		return bordoVisibile;
	}

	public void setColoreBordo(Color colore)
	{
		coloreBordo=colore;
	}

	public Color getColoreBordo()
	{
		return coloreBordo;
	}

	/// <summary>
	/// Controls point shapes, their outlines and fill paint on the line renderers of category, time
	/// and XY charts.
	/// </summary>
	public void setVisibilitaForme(bool visibile)
	{
		mostraShapes=visibile;
	}

	public void setLegendaVisibile(bool legenda)
	{
		legend=legenda;
	}

	public bool getLegendaVisibile()
	{
		return legend;
	}

	public void setTooltipVisibile(bool tooltip)
	{
		tooltips=tooltip;
	}

	public bool getTooltipVisibile()
	{
		return tooltips;
	}

	public void setColoreSfondoGrafico(System.Drawing.Color backgroundColor)
	{
		coloreSfondo = backgroundColor;
	}

	public Color getColoreSfondoGrafico()
	{
		return coloreSfondo;
	}

	public void setHyperlink(bool visibile)
	{
		hyperlink=visibile;
	}

	public Font getFontGrafico()
	{	
		return chartFont;
	}

	public void setSottotitolo(string sottoT)
	{
		sottotitolo=sottoT;
	}

	public void setAsseXvisibile(bool visibile)
	{
		asseXVisibile=visibile;
	}

	public void setAsseYvisibile(bool visibile)
	{
		asseYVisibile=visibile;
	}

	public void setGrigliaXVisible(bool visible)
	{
	
		showGrigliaX=visible;
	}

	public void setGrigliaYVisible(bool visible)
	{
		showGrigliaY=visible;
	}

	public void setGrigliaColorX(Color color)
	{
		grigliaColorX=color;
	}

	public void setGrigliaColorY(Color color)
	{
		grigliaColorY=color;
	}

	public void setPosizioneLegenda(int posizione)
	{
		posizioneLegenda=posizione;
	}

	public void setLegendaFont(Font legenda)
	{
		legendaFont=legenda;
	}

	public void setLegendaSfondoColor(Color color)
	{
		legendaSfondo=color;
	}

	public void setTitoloFont(Font titolo)
	{
		titoloFont=titolo;
	}

	public void setAsseXFont(Font asseX)
	{
		asseXFont=asseX;
	}

	public void setAsseYFont(Font asseY)
	{
		asseYFont=asseY;
	}

	public void setTitoloColor(Color c)
	{
		titoloColor=c;
	}

	public void setLegendaFontColor(Color c)
	{
		legendaColor=c;
	}

	public void setAsseXFontColor(Color c)
	{
		asseXColoreCaratteri=c;
	}

	public void setAsseYFontColor(Color c)
	{
		asseYColoreCaratteri=c;
	}

	public string getTitolo()
	{
		return titolo;
	}

	public void setOrientation(int direction)
	{
		orientation=direction;
	}

	public void setLabelFont(Font font)
	{
		labelFont=font;
	}

	public void setLabelFontColor(Color fontColor)
	{
		labelFontColor=fontColor;
	}

	public void setLabelBackgroundColor(Color labelColor)
	{
		labelBackColor=labelColor;
	}

	public void setMostraPercentuale(bool mostra)
	{
		mostraPercentuale=mostra;
	}

	public void activateAutoRangeX()
	{
		autorangeX=true;
	}

	public void activateAutoRangeY()
	{
		autorangeY=true;
	}

	public void activateAutoRangeDualY()
	{
		dualAutorangeY=true;
	}

	/// <summary>
	/// Turning autorange off makes drawXYGraph apply this fixed domain range; the values are not
	/// checked against each other.
	/// </summary>
	public void setRangeX(double minValue,double maxValue)
	{
		autorangeX=false;
		minValueX=minValue;
		maxValueX=maxValue;
	}

	/// <summary>
	/// Used by the category, time and XY draw methods; activateAutoRangeY switches back to
	/// automatic scaling.
	/// </summary>
	public void setRangeY(double minValue, double maxValue)
	{
		autorangeY=false;
		minValueY=minValue;
		maxValueY=maxValue;
	}

	/// <summary>
	/// Applies only to the secondary axis, which exists only when some series is on it.
	/// </summary>
	public void setRangeDualY(double minValue, double maxValue)
	{
		dualAutorangeY=false;
		dualMinValueY=minValue;
		dualMaxValueY=maxValue;
	}

	public void setFontValoriAsseX(Font valoriAsseX,Color colorValoriAsseX)
	{
		ValueAsseXFont=valoriAsseX;
		ValueAsseXColor=colorValoriAsseX;
	}

	public Color getColorValoriAsseX()
	{
		return ValueAsseXColor;
	}

	public Font getFontValoriAsseX()
	{
		return ValueAsseXFont;
	}

	public void setFontValoriAsseY(Font valoriAsseY,Color colorValoriAsseY)
	{
		ValueAsseYFont=valoriAsseY;
		ValueAsseYColor=colorValoriAsseY;
	}

	public Color getColorValoriAsseY()
	{
		return ValueAsseYColor;
	}

	public Font getFontValoriAsseY()
	{
		return ValueAsseYFont;
	}

	/// <summary>
	/// One font for title, legend, axis labels and pie or item labels; the tick label fonts set by
	/// setFontValoriAsseX and setFontValoriAsseY are separate.
	/// </summary>
	public void setFontGrafico(Font font)
	{
		chartFont=font;
		legendaFont=font;
		titoloFont=font;
		asseXFont=font;
		asseYFont=font;
		labelFont=font;
	}

	/// <summary>
	/// Clamps to the 0 to 1 range JFreeChart expects for alpha, for example 1.5 becomes 1 and -0.2
	/// becomes 0.
	/// </summary>
	public void setTrasparenza(float Alpha)
	{
		if(Alpha<0)
			Alpha=0;
		if(Alpha>1)
			Alpha=1;
		alpha=Alpha;
	}

	/// <summary>
	/// Builds an HTML map named codice from the entities recorded by the last save. The URL and
	/// tooltip fragment generators are created only when hyperlink or tooltips is on and are passed
	/// as null otherwise. Any exception while building the map yields an empty string.
	/// </summary>
	public string getImageMap(String codice)
	{
		// get a ChartRenderingInfo instance containing details of chart layout
		ChartRenderingInfo info = (ChartRenderingInfo) chartRenderingInfo;
		StandardURLTagFragmentGenerator url = null;
		if (hyperlink)
			url = new StandardURLTagFragmentGenerator();
		StandardToolTipTagFragmentGenerator tooltips = null;
		if(this.tooltips)
			tooltips = new StandardToolTipTagFragmentGenerator();
		
		// outputs the complete HTML image map string below...
		try
		{
			return ImageMapUtilities.getImageMap(codice, info, tooltips, url);
		}
		catch(Exception)
		{
			return "";
		}
	}

	public void setTitoloFont(Font font,Color color)
	{
		titoloFont=font;
		titoloColor=color;
	}

	public void setLegendaFont(Font font,Color color)
	{
		legendaFont=font;
		legendaColor=color;
	}

	public void setAsseXFont(Font font,Color color)
	{
		asseXFont=font;
		asseXColoreCaratteri=color;
	}

	public void setAsseYFont(Font font,Color color)
	{
		asseYFont=font;
		asseYColoreCaratteri=color;
	}

	/// <summary>
	/// Sets the prefix, frame number and form index that the update methods combine into every
	/// click URL, so it must run before the data is loaded.
	/// </summary>
	public void setUrlString(string prefix,int numFrame,int formIdx)
	{
		prefisso=prefix;
		frameIndex=numFrame;
		formIndex=formIdx;
	}

	public void setPieLabel(Font label,Color fontColor, Color labelBackgroundColor)
	{
		labelFont=label;
		labelFontColor=fontColor;
		labelBackColor=labelBackgroundColor;
	}

	/// <summary>
	/// For example format 7 is stored as PNG.
	/// </summary>
	public void setOutputFormat(int format)
	{
		formato=format;
		if (formato != Constants.PNG && formato != Constants.JPEG)
			formato=Constants.PNG;
	}

	public int getType()
	{
		return chartType;
	}

	/// <summary>
	/// Section -1 clears every explosion; any other section stores its percent, overwriting an
	/// earlier one for the same section.
	/// </summary>
	public void setExplosion(int section,double percent)
	{
		if(section==-1)
		{
			explosion.Clear();
			return;
		}
		explosion[section]=percent;
	}

	/// <summary>
	/// Sections never set report 0, the same value drawPieGraph gives them.
	/// </summary>
	public double getExplosion(int section)
	{
		if(explosion.ContainsKey(section))
		{
			return (double)explosion[section];
		}
		else 
			return 0;
	}

	public void setMostraValori(bool visible)
	{
		globalMostraValori=visible;
	}

	public void setTimePeriod(int period)
	{
		timePeriod=period;
	}

	public Object getChart()
	{
		return chart;
	}

	public void setSerieColor(int serie,Color color)
	{
		// Stored converted to an AWT colour, because the style loops pass the table values
		// straight to the renderers as java.awt.Paint.
		seriesColor[serie]=JSharpConv.ToColor(color);
	}
	/// <summary>
	/// Direction of the last gradient set on any series; the draw methods use it for the gradient
	/// transformer of every bar renderer, so all bars share one direction.
	/// </summary>
	private int globalGradientDirection=Constants.GRADIENT_VERTICAL;
	/// <summary>
	/// Builds an AWT GradientPaint from point (1,1) to (length,1) for horizontal or (1,length) for
	/// vertical; for example length 200 vertical runs from y=1 to y=200. Only the RGB parts of the
	/// colours are passed, so their alpha is dropped, and a direction code matching neither
	/// constant stores nothing.
	/// </summary>
	public void setSerieColor(int serie,Color startColor,Color endColor,int gradientDirection,int length)
	{
		if(gradientDirection==Constants.GRADIENT_HORIZONTAL)
		{
			globalGradientDirection=Constants.GRADIENT_HORIZONTAL;
			java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,new java.awt.Color(startColor.R,startColor.G,startColor.B),length,1,new java.awt.Color(endColor.R,endColor.G,endColor.B));
			
			seriesColor[serie]=gradientColor;
		}
		if(gradientDirection==Constants.GRADIENT_VERTICAL)
		{
			globalGradientDirection=Constants.GRADIENT_VERTICAL;
			java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,new java.awt.Color(startColor.R,startColor.G,startColor.B),1,length,new java.awt.Color(endColor.R,endColor.G,endColor.B));
			seriesColor[serie]=gradientColor;
		}

	}

	/// <summary>
	/// Each case creates the dataset, URL generator and chart together so their kinds match.
	/// Legend, tooltips and URLs are turned off here because the draw methods add them from the
	/// stored settings, and the title and axis labels passed now are set again at draw time. A code
	/// outside the cases leaves chart and data as they were.
	/// </summary>
	public void setChartType(int graphType)
	{
		chartType=graphType;
		switch(chartType)
		{
			case Constants.AREA_CHART:
				data=new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				chart=ChartFactory.createAreaChart(titolo,asseX,asseY,(DefaultCategoryDataset)data, PlotOrientation.VERTICAL,false, // include legend 
					false, // tooltips 
					false); // URLs 
				break;

			case Constants.BAR_CHART3D:
				data=new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				chart=org.jfree.chart.ChartFactory.createBarChart3D(titolo,asseX,asseY,(DefaultCategoryDataset)data,PlotOrientation.VERTICAL,false,false,false);
				break;
			
			case Constants.BAR_CHART:
				data=new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				chart=ChartFactory.createBarChart(titolo,asseX,asseY,(DefaultCategoryDataset)data, PlotOrientation.VERTICAL,false, // include legend 
					false, // tooltips 
					false); // URLs 
				break;

			case Constants.LINE_CHART:
				data=new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				chart=ChartFactory.createLineChart(titolo,asseX,asseY,(DefaultCategoryDataset)data,PlotOrientation.VERTICAL,false, // include legend 
					false, // tooltips 
					false); // URLs 
				break;

			// The radar chart is assembled by hand around a SpiderWebPlot, without a legend;
			// disegnaSpiderWebChart adds one later if asked.
			case Constants.RADAR_CHART:
				data=new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				SpiderWebPlot plot=new SpiderWebPlot((DefaultCategoryDataset)data);
				chart=new JFreeChart(titolo,JFreeChart.DEFAULT_TITLE_FONT,plot,false);
				break;

			case Constants.PIE_CHART:
				data=new DefaultPieDataset();
				urlGenerator=new CustomPieURLGenerator();
				chart=ChartFactory.createPieChart(titolo,(DefaultPieDataset)data,false,// include legend 
					false, // tooltips 
					false); // URLs 
				break;

			case Constants.PIE3D_CHART:
				data=new DefaultPieDataset();
				urlGenerator=new CustomPieURLGenerator();
				chart=ChartFactory.createPieChart3D(titolo,(DefaultPieDataset)data,false,// include legend 
					false, // tooltips 
					false); // URLs 
				break;

			case Constants.RING_CHART:
				data=new DefaultPieDataset();
				urlGenerator=new CustomPieURLGenerator();
				chart= ChartFactory.createRingChart(titolo,(DefaultPieDataset)data,false,false,false); // URLs 
				break;

			// Week and time charts start identical; they differ only in the renderers
			// drawTimeGraph installs.
			case Constants.WEEK_CHART:
				data=new TimeSeriesCollection();
				urlGenerator =new CustomXYURLGenerator();
				chart=ChartFactory.createTimeSeriesChart(titolo,asseX,asseY,(TimeSeriesCollection)data,false,// include legend 
					false, // tooltips 
					false); // URLs 
				break;

			case Constants.TIME_CHART:
				data=new TimeSeriesCollection();
				urlGenerator=new CustomXYURLGenerator();
				chart=ChartFactory.createTimeSeriesChart(titolo,asseX,asseY,(TimeSeriesCollection)data,false, // include legend 
					false, // tooltips 
					false); // URLs 
				break;

			case Constants.XY_LINE_CHART:
				data=new XYSeriesCollection();
				urlGenerator=new CustomXYURLGenerator();
				chart=ChartFactory.createXYLineChart(titolo,asseX,asseY,(XYDataset)data,PlotOrientation.VERTICAL,false, // include legend 
					false, // tooltips 
					false); // URLs 
				break;

			case Constants.SCATTER_CHART:
				data=new XYSeriesCollection();
				urlGenerator=new CustomXYURLGenerator();
				chart=ChartFactory.createScatterPlot(titolo,asseX,asseY,(XYDataset)data,PlotOrientation.VERTICAL,false,false,false);
				break;

		}
		((JFreeChart)chart).setAntiAlias(true);
	}

	public int getChartType()
	{
		return chartType;
	}

	/// <summary>
	/// The new dataset's kind follows the stored chartType, so setChartType must have run. Each
	/// case gives the plot a fresh empty dataset at index 0 and a fresh URL generator, so an update
	/// never appends to earlier data; layers at index 2 and up are replaced when the next draw sets
	/// them again.
	/// </summary>
	public void resetDataset(int graphType)
	{
		switch (chartType)
		{
			case Constants.AREA_CHART :
				data = new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				org.jfree.chart.plot.CategoryPlot areaPlot = ((JFreeChart)chart).getCategoryPlot();
				areaPlot.setDataset((DefaultCategoryDataset)data);
				break;
		case Constants.BAR_CHART3D :
				data = new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				org.jfree.chart.plot.CategoryPlot barPlot = ((JFreeChart)chart).getCategoryPlot();
				barPlot.setDataset((DefaultCategoryDataset)data);
				break;
		case Constants.BAR_CHART :
				data = new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				org.jfree.chart.plot.CategoryPlot simpleplot = ((JFreeChart)chart).getCategoryPlot();
				simpleplot.setDataset((DefaultCategoryDataset)data);
				break;
		case Constants.LINE_CHART :
				data = new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				org.jfree.chart.plot.CategoryPlot lineplot = ((JFreeChart)chart).getCategoryPlot();
				lineplot.setDataset((DefaultCategoryDataset)data);
				break;

		case Constants.RADAR_CHART:
				data=new DefaultCategoryDataset();
				urlGenerator=new CustomCategoryURLGenerator();
				SpiderWebPlot radarplot =(SpiderWebPlot) ((JFreeChart)chart).getPlot();
				radarplot.setDataset((DefaultCategoryDataset)data);
				break;
		case Constants.PIE_CHART:
				data= new DefaultPieDataset();
				urlGenerator=new CustomPieURLGenerator();
				PiePlot piePlot=(PiePlot)((JFreeChart)chart).getPlot();
				piePlot.setDataset((DefaultPieDataset)data);
				break;
		case Constants.PIE3D_CHART:
				data= new DefaultPieDataset();
				urlGenerator=new CustomPieURLGenerator();
				PiePlot3D piePlot3D=(PiePlot3D)((JFreeChart)chart).getPlot();
				piePlot3D.setDataset((DefaultPieDataset)data);			
				break;

		case Constants.RING_CHART:
				data=new DefaultPieDataset();
				urlGenerator=new CustomPieURLGenerator();
				RingPlot ringPlot=(RingPlot)((JFreeChart)chart).getPlot();
				ringPlot.setDataset((DefaultPieDataset)data);
				break;

		case Constants.WEEK_CHART:
				data=new TimeSeriesCollection();
				urlGenerator=new CustomXYURLGenerator();
				XYPlot weekPlot=(XYPlot)((JFreeChart)chart).getPlot();
				weekPlot.setDataset((TimeSeriesCollection)data);
				break;

		case Constants.TIME_CHART:
				data=new TimeSeriesCollection();
				urlGenerator=new CustomXYURLGenerator();
				XYPlot timePlot=(XYPlot)((JFreeChart)chart).getPlot();
				timePlot.setDataset((TimeSeriesCollection)data);
				break;

		case Constants.XY_LINE_CHART:
				data=new XYSeriesCollection();
				urlGenerator=new CustomXYURLGenerator();
				XYPlot xyPlot=(XYPlot)((JFreeChart)chart).getPlot();
				xyPlot.setDataset((XYSeriesCollection)data);
					break;

		case Constants.SCATTER_CHART:
				data=new XYSeriesCollection();
				urlGenerator=new CustomXYURLGenerator();
				XYPlot panel=(XYPlot)((JFreeChart)chart).getPlot();
				panel.setDataset((XYSeriesCollection)data);
				break;

		}
	}

	/// <summary>
	/// Returns 41 after logging when the value and category arrays differ in length, 40 otherwise.
	/// DefaultCategoryDataset.addValue replaces an existing row and column pair, so a category
	/// repeated in one series keeps its last value, for example values 3 and 5 under category A
	/// give A=5. Columns keep the order in which categories first appear in the dataset.
	/// </summary>
	public int addCategorySerie(int index,string nomeSerie, double[] valori,string[] nomigruppi)
	{
		if(valori.Length!=nomigruppi.Length)
		{
			w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::addCategorySerie","Wrong data: category column and value column have different length for serie " + nomeSerie);
			return 41;
		}
		// A series on the main type and main axis becomes a row of the shared dataset; any other
		// gets a one-series dataset in SeriesDataset for the draw methods to layer on the plot.
		if(SeriesGraphTypes[index]==-1 && !SerieDoppioAsse[index])
		{
		
			for(int i=0;i<valori.Length;i++)
			{
				((DefaultCategoryDataset)data).addValue(valori[i],nomeSerie,nomigruppi[i]);
			}	
		}
		else
		{
			DefaultCategoryDataset dataset=new DefaultCategoryDataset();

			for(int i=0;i<valori.Length;i++)
			{
				dataset.addValue(valori[i],nomeSerie,nomigruppi[i]);
			}	
			SeriesDataset[index]=dataset;
		}

		return 40;
	}
	/// <summary>
	/// Returns 41 after logging on a length mismatch. setValue on an existing label replaces its
	/// value in place, so a repeated label keeps its first position and its last value.
	/// </summary>
	public int addPieData(String[] etichette, double[] valori)
	{
		if(etichette.Length!=valori.Length)
		{
			w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::addPieData","Wrong data: category column and value column have different length");
			return 41;
		}
		for(int i=0;i<etichette.Length;i++)
		{
			((DefaultPieDataset)data).setValue(etichette[i], valori[i]);
		}
		return 40;
	}
	/// <summary>
	/// Returns 41 after logging on a length mismatch. The code picks the period class matching
	/// TimeScale, starting from Day; a code outside the six adds no points. Each point is added
	/// under the period holding its date, and TimeSeries.add rejects a second point in the same
	/// period, which the empty catch drops, so the first row of each period wins.
	/// </summary>
	public int addTimeSerie(int index,String nomeSerie, int TimeScale, DateTime[]dates, double[]vals)
	{
		if(dates.Length!=vals.Length)
		{
			w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::addTimeSerie","Wrong data: category column and value column have different length for serie " + nomeSerie);
			return 41;
		}
		Type timescale;
		timescale=typeof(Day);
		if(TimeScale==(int)Constants.YEAR)
			timescale=typeof(Year);
		if(TimeScale==(int)Constants.MONTH)
			timescale=typeof(Month);
		if(TimeScale==(int)Constants.DAY)
			timescale=typeof(Day);
		if(TimeScale==(int)Constants.HOUR)
			timescale=typeof(Hour);
		if(TimeScale==(int)Constants.MINUTE)
			timescale=typeof(Minute);
		if(TimeScale==(int)Constants.WEEK)
			timescale=typeof(Week);
		TimeSeries series=new TimeSeries(nomeSerie,timescale);
			for(int i=0;i<dates.Length;i++)
			{
				try
				{
					if(TimeScale==Constants.YEAR)
						series.add(new Year(dates[i].Year),vals[i]);
					if(TimeScale==Constants.MONTH)
						series.add(new Month(dates[i].Month,dates[i].Year),vals[i]);
					if(TimeScale==Constants.DAY)
						series.add(new Day(dates[i].Day,dates[i].Month,dates[i].Year),vals[i]);
					if(TimeScale==Constants.HOUR)
						series.add(new Hour(dates[i].Hour,dates[i].Day,dates[i].Month,dates[i].Year),vals[i]);
					if(TimeScale==Constants.MINUTE)
						series.add(new Minute(dates[i].Minute,dates[i].Hour,dates[i].Day,dates[i].Month,dates[i].Year),vals[i]);
					if(TimeScale==Constants.WEEK)
						series.add(new Week(dates[i]),vals[i]);
				}
				catch(Exception)
				{}
			}
			if(SeriesGraphTypes[index]==-1 && !SerieDoppioAsse[index])
			{
				((TimeSeriesCollection)data).addSeries(series);
			}
			else
			{
				TimeSeriesCollection dataset=new TimeSeriesCollection();
				dataset.addSeries(series);
				SeriesDataset[index]=dataset;
			}
		return 40;
	}
	/// <summary>
	/// Maps a date to the period chosen by timePeriod, the same grouping addTimeSerie uses, so
	/// allineaURL can find the item a row became; an unknown code gives null.
	/// </summary>
	private RegularTimePeriod periodoDi(DateTime d)
	{
		if(timePeriod==Constants.YEAR)
			return new Year(d.Year);
		if(timePeriod==Constants.MONTH)
			return new Month(d.Month,d.Year);
		if(timePeriod==Constants.DAY)
			return new Day(d.Day,d.Month,d.Year);
		if(timePeriod==Constants.HOUR)
			return new Hour(d.Hour,d.Day,d.Month,d.Year);
		if(timePeriod==Constants.MINUTE)
			return new Minute(d.Minute,d.Hour,d.Day,d.Month,d.Year);
		if(timePeriod==Constants.WEEK)
			return new Week(d);
		return null;
	}

	// Reorders the row URLs to follow the items of the series just added, keeping the first row of
	// each period.
	private java.util.List allineaURL(int index, java.util.List urlList, ArrayList date)
	{
		// Reads from the same collection addTimeSerie wrote to for this series.
		TimeSeriesCollection coll=(SeriesGraphTypes[index]==-1 && !SerieDoppioAsse[index])?(TimeSeriesCollection)data:(TimeSeriesCollection)SeriesDataset[index];
		// The series just added is the last of the collection: the latest addition to the main
		// collection, or the only series of a separate one.
		TimeSeries series=coll.getSeries(coll.getSeriesCount()-1);
		// One slot per item, because TimeSeries keeps items sorted by period and the URL generator
		// is indexed by item, not by row.
		string[] urls=new string[series.getItemCount()];
		for(int i=0;i<date.Count;i++)
		{
			try
			{
				// For example with monthly periods and rows dated 20 Jan, 5 Feb and 3 Jan, the
				// items are Jan (0) and Feb (1); the first row fills slot 0, the second slot 1,
				// and the third is skipped because slot 0 is taken. A date not found gives a
				// negative index, and any exception drops that row.
				int k=series.getIndex(periodoDi((DateTime)date[i]));
				if(k>=0 && urls[k]==null)
					urls[k]=(string)urlList.get(i);
			}
			catch(Exception)
			{}
		}
		java.util.List ordered=new java.util.ArrayList();
		for(int k=0;k<urls.Length;k++)
			ordered.add(urls[k]==null?"":urls[k]);
		return ordered;
	}

	/// <summary>
	/// Returns 41 after logging on a length mismatch. The XYSeries is built unsorted and with
	/// duplicate X values allowed, so items stay in row order and the URL list built by the update
	/// methods lines up with item indexes without reordering. A point that add rejects is dropped
	/// by the empty catch.
	/// </summary>
	public int addXYSerie(int index, String nomeserie, double[] valoriX, double[] valoriY)
	{
		if(valoriX.Length!=valoriY.Length)
		{
			w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::addXYSerie","Wrong data: category column and value column have different length for serie " + nomeserie);
			return 41;
		}
		XYSeries series=new XYSeries(nomeserie,false,true); 
		for(int i=0;i<valoriX.Length;i++)
		{
			try
			{
				series.add(valoriX[i],valoriY[i]);
			}
			catch(Exception)
			{}
		}
		// Same routing as the other add methods: main type and main axis join the shared
		// collection, anything else gets its own collection in SeriesDataset.
		if(SeriesGraphTypes[index]==-1 && !SerieDoppioAsse[index])
		{
			((XYSeriesCollection)data).addSeries(series);
		}
		else
		{
			XYSeriesCollection dataset=new XYSeriesCollection();
			dataset.addSeries(series);
			SeriesDataset[index]=dataset;
		}
		return 40;
	}

	/// <summary>
	/// Returns the chosen draw method's result, or 42 after logging for a type no method handles.
	/// </summary>
	public int drawGraph(string fileName,int width,int height)
	{
		JFreeChart jfchart= (JFreeChart)chart;
		Plot plot=jfchart.getPlot();

		// A fresh drawing supplier restarts JFreeChart's automatic series colours and shapes on
		// every draw.
		plot.setDrawingSupplier(new org.jfree.chart.plot.DefaultDrawingSupplier());
		if(chartType==Constants.AREA_CHART || chartType==Constants.BAR_CHART3D ||chartType==Constants.BAR_CHART || chartType==Constants.LINE_CHART || chartType==Constants.RADAR_CHART)
			return drawCategoryGraph(fileName,width,height);
		if(chartType==Constants.PIE_CHART||chartType==Constants.PIE3D_CHART ||chartType==Constants.RING_CHART)
			return drawPieGraph(fileName,width,height);
		if(chartType==Constants.WEEK_CHART||chartType==Constants.TIME_CHART)
			return drawTimeGraph(fileName,width,height);
		if(chartType==Constants.XY_LINE_CHART||chartType==Constants.SCATTER_CHART)
			return drawXYGraph(fileName,width,height);
		w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::drawGraph","Unsupported graph type");
		return 42;
	}

	/// <summary>
	/// Sets up a bar, 3D bar, line, area or radar chart; radar leaves for disegnaSpiderWebChart
	/// once the outer background is set. Extra series become plot layers from index 2, then a loop
	/// styles each coloured series on its renderer before the file is saved.
	/// </summary>
	public int drawCategoryGraph(string fileName, int width, int height)
	{
		// Orientation codes other than HORIZONTAL draw vertically.
		PlotOrientation orient=PlotOrientation.VERTICAL;
		if(orientation==Constants.HORIZONTAL)
			orient=PlotOrientation.HORIZONTAL;
		else
			orient=PlotOrientation.VERTICAL;
		JFreeChart jfchart=(JFreeChart)chart;
		// The index-0 renderer is replaced on each draw for area and bar types, so settings from
		// an earlier draw do not carry over; line and radar keep the renderer their factory
		// created.
		if(chartType==Constants.AREA_CHART)
		{
			if(stackedCharts)
			{
				((org.jfree.chart.plot.CategoryPlot)jfchart.getPlot()).setRenderer(new StackedAreaRenderer());	
			}
			else
			{
				((org.jfree.chart.plot.CategoryPlot)jfchart.getPlot()).setRenderer(new AreaRenderer());	
			}
			
		}
		if(chartType==Constants.BAR_CHART)
		{
			if(stackedCharts)
			{
				((org.jfree.chart.plot.CategoryPlot)jfchart.getPlot()).setRenderer(new StackedBarRenderer());	
			}
			else
			{
				((org.jfree.chart.plot.CategoryPlot)jfchart.getPlot()).setRenderer(new BarRenderer());	
			}
			
		}
		if(chartType==Constants.BAR_CHART3D)
		{
			if(stackedCharts)
			{
				((org.jfree.chart.plot.CategoryPlot)jfchart.getPlot()).setRenderer(new StackedBarRenderer3D());	
			}
			else
			{
				((org.jfree.chart.plot.CategoryPlot)jfchart.getPlot()).setRenderer(new BarRenderer3D());	
			}
		}
		jfchart.setTitle(titolo);
		// Empty end colour means a solid outer background. Otherwise the gradient starts at (1,1)
		// and ends at the image width or height, for example at x=600 for a 600-pixel-wide
		// horizontal gradient.
		if(coloreSfondoEsternoEnd==System.Drawing.Color.Empty)
		{
			jfchart.setBackgroundPaint(coloreSfondoEsterno);
		}
		else
		{
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),width,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),1,height,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
		}
		// SpiderWebPlot is not a CategoryPlot, so radar charts must leave before the category plot
		// is read below.
		if(chartType==Constants.RADAR_CHART)
		{
			int ris=disegnaSpiderWebChart(chart,fileName,height,width);
			return ris;
		}
		jfchart.setBorderVisible(bordoVisibile);
		jfchart.setBorderPaint(coloreBordo);
		 
		CategoryPlot categoryPlot =jfchart.getCategoryPlot();
		categoryPlot.setOrientation(orient);

		// One alpha for all the plot's renderers, from setTrasparenza.
		categoryPlot.setForegroundAlpha(alpha);
		if(coloreEndSfondo==System.Drawing.Color.Empty)
		{
			
			categoryPlot.setBackgroundPaint(coloreSfondo);
			// Converts the colour's alpha byte to the 0 to 1 range, for example A=128 gives about
			// 0.502 and A=0 gives 0.
			categoryPlot.setBackgroundAlpha(Convert.ToInt32(coloreSfondo.A)>0?Convert.ToInt32(coloreSfondo.A)/255f:0);
		}
		else
		{
			if(direzioneGradienteSfondo==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),width,1,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				categoryPlot.setBackgroundPaint(gradientColor);
			}
			if(direzioneGradienteSfondo==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),1,height,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				categoryPlot.setBackgroundPaint(gradientColor);
			}
		}
		categoryPlot.setDomainGridlinePaint(grigliaColorX);
		categoryPlot.setRangeGridlinePaint(grigliaColorY);
		// Exactly one of the three stroke branches can match a style code; other codes keep the
		// gridline stroke already on the plot.
		if(stileLineaGrigliaX==Constants.TRATTEGGIATO)
		{
			categoryPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
		}
		if(stileLineaGrigliaX==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			categoryPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaGrigliaX==Constants.SOLID||stileLineaGrigliaX==Constants.DEFAULTSTROKE)
		{
			categoryPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX));
		}

		if(stileLineaGrigliaY==Constants.TRATTEGGIATO)
		{
			categoryPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
		}
		if(stileLineaGrigliaY==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			categoryPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaGrigliaY==Constants.SOLID||stileLineaGrigliaY==Constants.DEFAULTSTROKE)
		{
			categoryPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY));
		}
		categoryPlot.setDomainGridlinesVisible(showGrigliaX);
		categoryPlot.setRangeGridlinesVisible(showGrigliaY);


		// The title font changes only when one was set; its colour is always applied.
		TextTitle chartTitle=jfchart.getTitle();
		if(titoloFont!=null)
			chartTitle.setFont(titoloFont);
		chartTitle.setPaint(titoloColor);
		if(allineamentoTitolo!=null)
			chartTitle.setHorizontalAlignment((org.jfree.ui.HorizontalAlignment)allineamentoTitolo);
		// The old legend is removed first so repeated draws do not stack legends; the new one
		// takes its items from the plot.
		if(legend)
		{
			jfchart.removeLegend();
			LegendTitle legendTitle=new LegendTitle(categoryPlot);
			legendTitle.setLegendItemGraphicLocation(RectangleAnchor.CENTER);
			if(posizioneLegenda==Constants.DOWN)
				legendTitle.setPosition(RectangleEdge.BOTTOM);
			if(posizioneLegenda==Constants.UP)
				legendTitle.setPosition(RectangleEdge.TOP);
			if(posizioneLegenda==Constants.LEFT)
				legendTitle.setPosition(RectangleEdge.LEFT);
			if(posizioneLegenda==Constants.RIGHT)
				legendTitle.setPosition(RectangleEdge.RIGHT);
			if(legendaFont!=null)
				legendTitle.setItemFont(legendaFont);
			legendTitle.setItemPaint(legendaColor);
			legendTitle.setBackgroundPaint(legendaSfondo);
			// A 1-unit margin and a default block border frame the legend on all four sides.
			legendTitle.setMargin(new RectangleInsets(1,1,1,1));
			legendTitle.setBorder(new org.jfree.chart.block.BlockBorder());
			jfchart.addLegend(legendTitle);

		}
		else
		{
			jfchart.removeLegend();
		}
		// Axis label and tick label settings come from separate fields: asseX and asseXFont for
		// the label, ValueAsseXFont and ValueAsseXColor for the ticks.
		CategoryAxis domainAxis=categoryPlot.getDomainAxis();
		domainAxis.setLabel(asseX);
		if(asseXFont!=null)
			domainAxis.setLabelFont(asseXFont);
		domainAxis.setLabelPaint(asseXColoreCaratteri);
		
		if(ValueAsseXFont!=null)
			domainAxis.setTickLabelFont(ValueAsseXFont);
		domainAxis.setTickLabelPaint(ValueAsseXColor);
		domainAxis.setAxisLinePaint(ColoreAsseX);
		// VERTICALE rotates category labels by 90 degrees; any other value uses the standard
		// positions.
		if(direzioneLabel==Constants.VERTICALE)
		{
			domainAxis.setCategoryLabelPositions(org.jfree.chart.axis.CategoryLabelPositions.UP_90);

		}
		else
		{
			domainAxis.setCategoryLabelPositions(org.jfree.chart.axis.CategoryLabelPositions.STANDARD);
		}
		if(stileLineaAsseX==Constants.TRATTEGGIATO)
		{
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
		}
		if(stileLineaAsseX==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaAsseX==Constants.SOLID||stileLineaAsseX==Constants.DEFAULTSTROKE)
		{
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX));
		}
		domainAxis.setVisible(asseXVisibile);
		/*Value axis ASSE Y*/

		NumberAxis rangeAxis=(NumberAxis)categoryPlot.getRangeAxis();
		// The factory category charts create a NumberAxis, which this cast relies on.
		rangeAxis.setLabel(asseY);
		if(asseYFont!=null)
			rangeAxis.setLabelFont(asseYFont);
		rangeAxis.setLabelPaint(asseYColoreCaratteri);
		if(ValueAsseYFont!=null)
			rangeAxis.setTickLabelFont(ValueAsseYFont);
		rangeAxis.setTickLabelPaint(ValueAsseYColor);
		rangeAxis.setAxisLinePaint(ColoreAsseY);
		if(stileLineaAsseY==Constants.TRATTEGGIATO)
		{
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
		}
		if(stileLineaAsseY==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaAsseY==Constants.SOLID||stileLineaAsseY==Constants.DEFAULTSTROKE)
		{
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY));
		}
		rangeAxis.setVisible(asseYVisibile);
		// A fixed range replaces autoscaling only after setRangeY; activateAutoRangeY restores it.
		if(autorangeY==false)
		{
			rangeAxis.setRange(minValueY,maxValueY);
		}
		else
		{
			rangeAxis.setAutoRange(true);
		}
		// Any single series on the secondary axis is enough to build it.
		doppioAsseY = false;
		for(int i=0;i<SerieDoppioAsse.Length;i++)
		{
			if(SerieDoppioAsse[i])
				doppioAsseY=true;
		}
		if (doppioAsseY)
		{
			// The secondary axis is built from the dual settings alone and placed at range axis
			// index 2, the index used by every mapDatasetToRangeAxis call below.
			NumberAxis rangeAxis2=new NumberAxis();
			rangeAxis2.setLabel(dualAsseY);
			if(dualAsseYFont!=null)
				rangeAxis2.setLabelFont(dualAsseYFont);
			rangeAxis2.setLabelPaint(dualAsseYColoreCaratteri);
			if(dualValueAsseYFont!=null)
				rangeAxis2.setTickLabelFont(dualValueAsseYFont);
			rangeAxis2.setTickLabelPaint(dualValueAsseYColor);
			rangeAxis2.setAxisLinePaint(dualColoreAsseY);
			if(dualStileLineaAsseY==Constants.TRATTEGGIATO)
			{
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
			}
			if(dualStileLineaAsseY==Constants.PUNTEGGIATO)
			{
				float[] dash1={2.0f};
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
			}
			if(dualStileLineaAsseY==Constants.SOLID||dualStileLineaAsseY==Constants.DEFAULTSTROKE)
			{
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY));
			}
			rangeAxis2.setVisible(dualAsseYVisibile);
			if(dualAutorangeY==false)
			{
				rangeAxis2.setRange(dualMinValueY,dualMaxValueY);
			}
			else
			{
				rangeAxis2.setAutoRange(true);
			}
			categoryPlot.setRangeAxis(2,rangeAxis2);
		}
		// Extra layers start at index 2 and take consecutive indexes in series order. For example
		// with types {-1, LINE_CHART, -1} and secondary-axis flags {false, false, true}, series 1
		// goes to index 2 and series 2 to index 3 on axis 2.
		int n=2;
		//Aggiungo i Dataset

		for(int i=0;i<SeriesGraphTypes.Length;i++)
		{
			// A series of its own category type gets a renderer of that type and its own URL
			// generator; a non-category type is layered only when the series is on the secondary
			// axis.
			if(SeriesGraphTypes[i]==Constants.BAR_CHART||SeriesGraphTypes[i]==Constants.BAR_CHART3D||SeriesGraphTypes[i]==Constants.LINE_CHART||SeriesGraphTypes[i]==Constants.AREA_CHART)
			{
				categoryPlot.setDataset(n,(DefaultCategoryDataset)SeriesDataset[i]);	
				
				CategoryItemRenderer jrenderer=null;
				if(SeriesGraphTypes[i]==Constants.BAR_CHART)
				{
					jrenderer=new BarRenderer();
				}
				if(SeriesGraphTypes[i]==Constants.BAR_CHART3D)
				{
					jrenderer=new BarRenderer3D();
				}
				if(SeriesGraphTypes[i]==Constants.LINE_CHART)
				{
					jrenderer=new LineAndShapeRenderer();
					((org.jfree.chart.renderer.category.LineAndShapeRenderer)jrenderer).setShapesVisible(mostraShapes);
					((org.jfree.chart.renderer.category.LineAndShapeRenderer)jrenderer).setDrawOutlines(mostraShapes);
					((org.jfree.chart.renderer.category.LineAndShapeRenderer)jrenderer).setUseFillPaint(mostraShapes);
				}
				if(SeriesGraphTypes[i]==Constants.AREA_CHART)
				{
					jrenderer=new AreaRenderer();
				}				
				jrenderer.setBaseItemURLGenerator((CategoryURLGenerator)SeriesURLGenerator[i]);
				categoryPlot.setRenderer(n,jrenderer);
				// Saved so the style loop below styles this series on the renderer that draws it.
				SeriesRenderer[i]=jrenderer;
				if(SerieDoppioAsse[i])
				{
					categoryPlot.mapDatasetToRangeAxis(n,2);
				}
				n++;
			}
			else if(SerieDoppioAsse[i])
			{
				
				// A series on the secondary axis with no type of its own is drawn by a renderer
				// matching the main chart type.
				categoryPlot.setDataset(n,(DefaultCategoryDataset)SeriesDataset[i]);
				categoryPlot.mapDatasetToRangeAxis(n,2);
				CategoryItemRenderer serieRenderer=null;
				if(chartType==Constants.BAR_CHART)
				{
					serieRenderer=new BarRenderer();
				}
				if(chartType==Constants.BAR_CHART3D)
				{
					serieRenderer=new BarRenderer3D();
				}
				if(chartType==Constants.LINE_CHART)
				{
					serieRenderer=new org.jfree.chart.renderer.category.LineAndShapeRenderer();
					((LineAndShapeRenderer)serieRenderer).setShapesVisible(mostraShapes);
					((LineAndShapeRenderer)serieRenderer).setDrawOutlines(mostraShapes);
					((LineAndShapeRenderer)serieRenderer).setUseFillPaint(mostraShapes);
				}
				if(chartType==Constants.AREA_CHART)
				{
					serieRenderer=new AreaRenderer();
				}
				serieRenderer.setBaseItemURLGenerator((CategoryURLGenerator)SeriesURLGenerator[i]);
				categoryPlot.setRenderer(n,serieRenderer);
				SeriesRenderer[i]=serieRenderer;
				n++;
			}
		}
	
		CategoryItemRenderer renderer=categoryPlot.getRenderer();
		IDictionaryEnumerator enumerator= seriesColor.GetEnumerator();
		enumerator.Reset();
		// Maps each series to its index inside its renderer. Main-dataset series are numbered 0,
		// 1, 2 in series order, while a series in its own dataset is alone there and gets 0; for
		// example types {-1, BAR_CHART, -1} with no secondary axis give {0, 0, 1}.
		int[] internalIndex=new int[numSeries];
		int counter=0;
		for(int i=0;i<numSeries;i++)
		{
			internalIndex[i]=counter;
			if(SeriesGraphTypes[i]!=-1 ||SerieDoppioAsse[i])
			{
				internalIndex[i]=0;
			}
			else
			{
				counter++;
			}
		}
		// Hashtable order is not fixed, but each entry is handled on its own, so the order does
		// not change the result.
		while(enumerator.MoveNext())
		{
			int ind=internalIndex[(int)enumerator.Key];
			// A separately layered series is styled on its saved renderer at index 0; a main
			// series on the index-0 renderer at its internal index.
			if(SeriesGraphTypes[(int)enumerator.Key]!=-1||SerieDoppioAsse[(int)enumerator.Key])
			{
				renderer=(CategoryItemRenderer)SeriesRenderer[(int)enumerator.Key];
				ind=0;
			}
			else
			{
				renderer=categoryPlot.getRenderer();
			}
			// Covers 3D and stacked bars too, since those renderers extend BarRenderer; the
			// transformer refits each bar's gradient to the bar in the direction last chosen.
			if(renderer is BarRenderer)
			{
				org.jfree.ui.StandardGradientPaintTransformer tr=null;
				if(globalGradientDirection==Constants.GRADIENT_HORIZONTAL)
				{
					tr=new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.HORIZONTAL);
				}
				else
				{
					tr=new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.VERTICAL);
				}
				((org.jfree.chart.renderer.category.BarRenderer)renderer).setGradientPaintTransformer(tr);
				
			}
			renderer.setSeriesPaint(ind,(java.awt.Paint)enumerator.Value);
			if((int)seriesLineStyle[(int)enumerator.Key]==Constants.TRATTEGGIATO)
			{
				// The outline branch runs when the series is drawn as bars, either following a bar
				// main chart or having its own bar type that differs from the main one; in the
				// else branch the dash goes on the series line stroke.
				if(((chartType==Constants.BAR_CHART|| chartType==Constants.BAR_CHART3D )&& SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART3D && chartType!=Constants.BAR_CHART3D)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART&&chartType!=Constants.BAR_CHART))
				{
					if((chartType==Constants.BAR_CHART3D && SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART3D && chartType!=Constants.BAR_CHART3D))
					{
						BarRenderer3D rend3D=(BarRenderer3D)renderer;
						rend3D.setDrawBarOutline(true);	
					}
					if((chartType==Constants.BAR_CHART && SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART && chartType!=Constants.BAR_CHART))
					{
						BarRenderer rend=(BarRenderer)renderer;
						rend.setDrawBarOutline(true);	
					}

					// The width and border colour tables must hold entries for this key, since
					// both are unboxed.
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					renderer.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
					renderer.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
				}
				else
				{
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					renderer.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));

				}
			}
			if((int)seriesLineStyle[(int)enumerator.Key]==Constants.PUNTEGGIATO)
			{
				if(((chartType==Constants.BAR_CHART|| chartType==Constants.BAR_CHART3D )&& SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART3D && chartType!=Constants.BAR_CHART3D)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART&&chartType!=Constants.BAR_CHART))
				{
					if((chartType==Constants.BAR_CHART3D && SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART3D && chartType!=Constants.BAR_CHART3D))
					{
						BarRenderer3D rend3D=(BarRenderer3D)renderer;
						rend3D.setDrawBarOutline(true);	
					}
					if((chartType==Constants.BAR_CHART && SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART && chartType!=Constants.BAR_CHART))
					{
						BarRenderer rend=(BarRenderer)renderer;
						rend.setDrawBarOutline(true);	
					}

					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					float[] dash1={2.0f};
					renderer.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
					renderer.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
				}
				else
				{
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					float[] dash1={2.0f};
					renderer.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
	
				}

			}
			if((int)seriesLineStyle[(int)enumerator.Key]==Constants.SOLID||(int)seriesLineStyle[(int)enumerator.Key]==Constants.DEFAULTSTROKE)
			{
				if(((chartType==Constants.BAR_CHART|| chartType==Constants.BAR_CHART3D )&& SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART3D && chartType!=Constants.BAR_CHART3D)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART&&chartType!=Constants.BAR_CHART))
				{
					if((chartType==Constants.BAR_CHART3D && SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART3D && chartType!=Constants.BAR_CHART3D))
					{
						BarRenderer3D rend3D=(BarRenderer3D)renderer;
						rend3D.setDrawBarOutline(true);	
					}
					if((chartType==Constants.BAR_CHART && SeriesGraphTypes[(int)enumerator.Key]==-1)||(SeriesGraphTypes[(int)enumerator.Key]==Constants.BAR_CHART && chartType!=Constants.BAR_CHART))
					{
						BarRenderer rend=(BarRenderer)renderer;
						rend.setDrawBarOutline(true);	
					}
					
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					renderer.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea));
					renderer.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
				}
				else
				{
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					renderer.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea));
				}
			}
			Font labFont=(Font)seriesValueFont[(int)enumerator.Key];
			renderer.setSeriesItemLabelFont(ind,JSharpConv.ToFont(labFont));
			Color cc=(Color)seriesValueColor[(int)enumerator.Key];
			renderer.setSeriesItemLabelPaint(ind,(java.awt.Paint)JSharpConv.ToColor(cc));
			
			// This -1 test reads mostraValori at the renderer-local index ind, while the show or
			// hide flag below reads it at the series number.
			if(mostraValori[ind]==-1)
			{
				
				renderer.setBaseItemLabelGenerator(new StandardCategoryItemLabelGenerator());
				renderer.setBaseItemLabelsVisible(globalMostraValori);	

			}				
			else
			{
				renderer.setBaseItemLabelGenerator(new StandardCategoryItemLabelGenerator());
				
				if(mostraValori[(int)enumerator.Key]==1)
				{
					renderer.setSeriesItemLabelsVisible(ind,true);	
				}
				else
				{
					renderer.setSeriesItemLabelsVisible(ind,false);

				}
				
			}
		}
		// Only the main renderer gets the hyperlink and tooltip generators; layered renderers got
		// their URL generators when the layers were added.
		renderer=categoryPlot.getRenderer();
		if(hyperlink)
			renderer.setBaseItemURLGenerator((CategoryURLGenerator)((CustomCategoryURLGenerator)urlGenerator));
		if(tooltips)
			renderer.setBaseToolTipGenerator(new StandardCategoryToolTipGenerator());
		if(chartType==Constants.LINE_CHART)
		{
			org.jfree.chart.renderer.category.LineAndShapeRenderer lineRenderer=(org.jfree.chart.renderer.category.LineAndShapeRenderer)categoryPlot.getRenderer();
			lineRenderer.setShapesVisible(mostraShapes);
			lineRenderer.setDrawOutlines(mostraShapes);
			lineRenderer.setUseFillPaint(mostraShapes);
		}
		// This sets the main renderer's base flag; series-level label visibility set in the loop
		// above takes precedence over it in JFreeChart.
		if(globalMostraValori)
		{
			categoryPlot.getRenderer().setBaseItemLabelGenerator( new StandardCategoryItemLabelGenerator());
			categoryPlot.getRenderer().setBaseItemLabelsVisible( true );			
		}
		else
		{
			categoryPlot.getRenderer().setBaseItemLabelsVisible( false );
		}
		// Stays -1 only if formato holds neither format code.
		int esito=-1;
		if (formato == Constants.JPEG)
		{
			esito=saveChartToJPG(chart,fileName, width, height);
		}
		if (formato == Constants.PNG)
		{
			esito=saveChartToPNG(chart, fileName, width, height);
		}
		return esito;
	}

	/// <summary>
	/// Pie, 3D pie and ring charts share this path; they have no axes, gridlines, orientation or
	/// layered series, and style comes from the plot's label, explosion and background settings.
	/// </summary>
	public int drawPieGraph(string fileName,int width,int height)
	{
		JFreeChart jfchart=(JFreeChart)chart;
		jfchart.setTitle(titolo);
		if(coloreSfondoEsternoEnd==System.Drawing.Color.Empty)
		{
			jfchart.setBackgroundPaint(coloreSfondoEsterno);
		}
		else
		{
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),width,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),1,height,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
		}
		jfchart.setBorderVisible(bordoVisibile);
		jfchart.setBorderPaint(coloreBordo);

		/*Title*/

		TextTitle chartTitle = jfchart.getTitle ();
		if (titoloFont != null)
			chartTitle.setFont (titoloFont);
		chartTitle.setPaint (titoloColor);
		if (allineamentoTitolo != null)
			chartTitle.setHorizontalAlignment ((org.jfree.ui.HorizontalAlignment) allineamentoTitolo);

		// As in the other draw methods, the legend is removed before a new one is built from the
		// pie plot.
		if(legend)
		{
			jfchart.removeLegend();
			org.jfree.chart.title.LegendTitle legendTitle=new LegendTitle((PiePlot)jfchart.getPlot());
			legendTitle.setLegendItemGraphicLocation(RectangleAnchor.CENTER);
			if(posizioneLegenda==Constants.DOWN)
				legendTitle.setPosition(RectangleEdge.BOTTOM);
			if(posizioneLegenda==Constants.UP)
				legendTitle.setPosition(RectangleEdge.TOP);
			if(posizioneLegenda==Constants.LEFT)
				legendTitle.setPosition(RectangleEdge.LEFT);
			if(posizioneLegenda==Constants.RIGHT)
				legendTitle.setPosition(RectangleEdge.RIGHT);
			if(legendaFont!=null)
				legendTitle.setItemFont(legendaFont);
			legendTitle.setItemPaint(legendaColor);
			legendTitle.setBackgroundPaint(legendaSfondo);
			legendTitle.setMargin(new RectangleInsets(1,1,1,1));
			legendTitle.setBorder(new org.jfree.chart.block.BlockBorder());
			jfchart.addLegend(legendTitle);
			
		}
		else
		{
			jfchart.removeLegend();

		}
		PiePlot piePlot=(PiePlot)jfchart.getPlot();
		if(coloreEndSfondo==System.Drawing.Color.Empty)
		{
			piePlot.setBackgroundPaint(coloreSfondo);
			// Same alpha conversion as the category chart, for example A=255 gives 1.
			piePlot.setBackgroundAlpha(Convert.ToInt32(coloreSfondo.A)>0?Convert.ToInt32(coloreSfondo.A)/255f:0);
		}
		else
		{
			if(direzioneGradienteSfondo==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),width,1,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				piePlot.setBackgroundPaint(gradientColor);
			}
			if(direzioneGradienteSfondo==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),1,height,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				piePlot.setBackgroundPaint(gradientColor);
			}
		}
		// Every section gets a value, so an explosion cleared since the last draw returns to 0;
		// for example explosion {1: 0.3} on three sections gives 0, 0.3 and 0.
		int count=((DefaultPieDataset)data).getItemCount();
		for(int i=0;i<count;i++)
		{
			if(explosion.ContainsKey(i))
				piePlot.setExplodePercent(i,(double)explosion[i]);
			else
				piePlot.setExplodePercent(i,0);
		}

		piePlot.setForegroundAlpha(alpha);
		// Labels read "name = value (percent)" with up to two percent decimals, for example "A =
		// 25 (12.5%)" in an English locale; without percentages they read "name = value".
		if(mostraPercentuale)
		{
			java.text.NumberFormat percentFormat=java.text.NumberFormat.getPercentInstance();
			percentFormat.setMaximumFractionDigits(2);
			piePlot.setLabelGenerator(new StandardPieSectionLabelGenerator("{0} = {1} ({2})",java.text.NumberFormat.getNumberInstance(),percentFormat));
		}
		else
			piePlot.setLabelGenerator(new StandardPieSectionLabelGenerator("{0} = {1}"));
		if(labelFont!=null)
			piePlot.setLabelFont(labelFont);
		piePlot.setLabelPaint(labelFontColor);
		piePlot.setLabelBackgroundPaint(labelBackColor);
		// The pie URL generator holds the label-to-URL map the update methods gave it.
		if(hyperlink)
			piePlot.setURLGenerator((CustomPieURLGenerator)urlGenerator);
		if(tooltips)
			piePlot.setToolTipGenerator(new StandardPieToolTipGenerator());
		int esito=-1;
		if (formato == Constants.JPEG)
		{
			esito=saveChartToJPG(chart,fileName, width, height);
		}
		if (formato == Constants.PNG)
		{
			esito=saveChartToPNG(chart, fileName, width, height);
		}
		return esito;
	}

	/// <summary>
	/// Sets up a time or week chart. Here the extra datasets are layered before the axes are
	/// styled, week charts get clustered bars for the main series, and each chart type runs its own
	/// per-series style loop before the file is saved.
	/// </summary>
	public int drawTimeGraph(string fileName, int width, int height)
	{
		PlotOrientation orient=PlotOrientation.VERTICAL;
		if(orientation==Constants.HORIZONTAL)
			orient=PlotOrientation.HORIZONTAL;
		else
			orient=PlotOrientation.VERTICAL;
		JFreeChart jfchart=(JFreeChart)chart;
		
		jfchart.setTitle(titolo);
		if(coloreSfondoEsternoEnd==System.Drawing.Color.Empty)
		{
			jfchart.setBackgroundPaint(coloreSfondoEsterno);
		}
		else
		{
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),width,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),1,height,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
		}
		jfchart.setBorderVisible(bordoVisibile);
		jfchart.setBorderPaint(coloreBordo);
		/*Title*/

		TextTitle chartTitle=jfchart.getTitle();
		if(titoloFont!=null)
			chartTitle.setFont(titoloFont);
		chartTitle.setPaint(titoloColor);
		if(allineamentoTitolo!=null)
			chartTitle.setHorizontalAlignment((org.jfree.ui.HorizontalAlignment)allineamentoTitolo);

		if(legend)
		{
			jfchart.removeLegend();
			org.jfree.chart.title.LegendTitle legendTitle=new LegendTitle(jfchart.getPlot());
			legendTitle.setLegendItemGraphicLocation(RectangleAnchor.CENTER);
			if(posizioneLegenda==Constants.DOWN)
				legendTitle.setPosition(RectangleEdge.BOTTOM);
			if(posizioneLegenda==Constants.UP)
				legendTitle.setPosition(RectangleEdge.TOP);
			if(posizioneLegenda==Constants.LEFT)
				legendTitle.setPosition(RectangleEdge.LEFT);
			if(posizioneLegenda==Constants.RIGHT)
				legendTitle.setPosition(RectangleEdge.RIGHT);
			if(legendaFont!=null)
				legendTitle.setItemFont(legendaFont);
			legendTitle.setItemPaint(legendaColor);
			legendTitle.setBackgroundPaint(legendaSfondo);
			legendTitle.setMargin(new RectangleInsets(1,1,1,1));
			legendTitle.setBorder(new org.jfree.chart.block.BlockBorder());
			jfchart.addLegend(legendTitle);

		}
		else
		{
			jfchart.removeLegend();
		}
		// Time charts come from the factory with an XYPlot, which this cast relies on.
		XYPlot xyPlot=(XYPlot)jfchart.getPlot();
		xyPlot.setOrientation(orient);

		// Colore Sfondo
		if(coloreEndSfondo==System.Drawing.Color.Empty)
		{
			
			xyPlot.setBackgroundPaint(coloreSfondo);
			xyPlot.setBackgroundAlpha(Convert.ToInt32(coloreSfondo.A)>0?Convert.ToInt32(coloreSfondo.A)/255f:0);
		}
		else
		{
			if(direzioneGradienteSfondo==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),width,1,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				xyPlot.setBackgroundPaint(gradientColor);
			}
			if(direzioneGradienteSfondo==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),1,height,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				xyPlot.setBackgroundPaint(gradientColor);
			}
		}
		if(stileLineaGrigliaX==Constants.TRATTEGGIATO)
		{
			xyPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
		}
		if(stileLineaGrigliaX==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			xyPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaGrigliaX==Constants.SOLID||stileLineaGrigliaX==Constants.DEFAULTSTROKE)
		{
			xyPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX));
		}

		if(stileLineaGrigliaY==Constants.TRATTEGGIATO)
		{
			xyPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
		}
		if(stileLineaGrigliaY==Constants.PUNTEGGIATO)
		{
		    float[] dash1={2.0f};
			xyPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaGrigliaY==Constants.SOLID||stileLineaGrigliaY==Constants.DEFAULTSTROKE)
		{
			xyPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY));
		}
		xyPlot.setDomainGridlinePaint(grigliaColorX);
		xyPlot.setRangeGridlinePaint(grigliaColorY);
		xyPlot.setDomainGridlinesVisible(showGrigliaX);
		xyPlot.setRangeGridlinesVisible(showGrigliaY);
		// Crosshairs on both axes are always enabled for time charts.
		xyPlot.setDomainCrosshairVisible(true);
		xyPlot.setRangeCrosshairVisible(true);

		// Layers start at index 2, as in the category chart; a TIME_CHART series is drawn with
		// lines and shapes, a WEEK_CHART series with bars.
		int n=2;
		//Aggiungo i Dataset

		for(int i=0;i<SeriesGraphTypes.Length;i++)
		{
			if(SeriesGraphTypes[i]==Constants.TIME_CHART || SeriesGraphTypes[i]==Constants.WEEK_CHART)
			{
				xyPlot.setDataset(n,(TimeSeriesCollection)SeriesDataset[i]);	
				
				XYItemRenderer jrenderer=null;
				if(SeriesGraphTypes[i]==Constants.WEEK_CHART)
				{
					jrenderer=new XYBarRenderer();
				}
				if(SeriesGraphTypes[i]==Constants.TIME_CHART)
				{
					jrenderer= new XYLineAndShapeRenderer();
					((XYLineAndShapeRenderer)jrenderer).setBaseShapesVisible(mostraShapes);
					((XYLineAndShapeRenderer)jrenderer).setBaseShapesFilled(mostraShapes);
				}
				// Each layered renderer gets its own URL generator, built by the update methods
				// from the URLs reordered by allineaURL.
				jrenderer.setURLGenerator((XYURLGenerator)SeriesURLGenerator[i]);
				xyPlot.setRenderer(n,jrenderer);
				SeriesRenderer[i]=jrenderer;
				if(SerieDoppioAsse[i])
				{
					xyPlot.mapDatasetToRangeAxis(n,2); 
				}
				n++;
			}
			else if(SerieDoppioAsse[i])
			{

				// A secondary-axis series without its own type follows the main chart type's
				// renderer.
				xyPlot.setDataset(n,(TimeSeriesCollection)SeriesDataset[i]);
				xyPlot.mapDatasetToRangeAxis(n,2);
				XYItemRenderer serieRenderer=null;
				if(chartType==Constants.WEEK_CHART)
				{
					serieRenderer= new XYBarRenderer();
				}
				if(chartType==Constants.TIME_CHART)
				{
					serieRenderer=new XYLineAndShapeRenderer();
					((XYLineAndShapeRenderer)serieRenderer).setBaseShapesVisible(mostraShapes);
					((XYLineAndShapeRenderer)serieRenderer).setBaseShapesFilled(mostraShapes);
				}
				serieRenderer.setURLGenerator((XYURLGenerator)SeriesURLGenerator[i]);
				xyPlot.setRenderer(n,serieRenderer);
				SeriesRenderer[i]=serieRenderer;
				n++;
			}
		}
		// In a week chart the main series are drawn as clustered bars, side by side within each
		// period; in this loop main series get bar outlines and separately layered TIME_CHART
		// series get line strokes.
		if(chartType==Constants.WEEK_CHART)
		{
			xyPlot.setRenderer(new ClusteredXYBarRenderer());
			XYItemRenderer rend= (ClusteredXYBarRenderer)xyPlot.getRenderer();
			IDictionaryEnumerator enumerator= seriesColor.GetEnumerator();
			enumerator.Reset();
			((ClusteredXYBarRenderer)rend).setDrawBarOutline(true);
			// Same internal index mapping as in drawCategoryGraph: main series numbered in order,
			// separately layered series at 0.
			int[] internalIndex=new int[numSeries];
			int counter=0;
			for(int i=0;i<numSeries;i++)
			{
				internalIndex[i]=counter;
				if(SeriesGraphTypes[i]!=-1 ||SerieDoppioAsse[i])
				{
					internalIndex[i]=0;
				}
				else
				{
					counter++;
				}
			}
			while(enumerator.MoveNext())
			{
				// A series with its own renderer is styled at index 0 of that renderer.
				int ind=internalIndex[(int)enumerator.Key];
				if(SeriesGraphTypes[(int)enumerator.Key]!=-1||SerieDoppioAsse[(int)enumerator.Key])
				{
					rend=(XYItemRenderer)SeriesRenderer[(int)enumerator.Key];
					ind=0;
				}
				else
				{
					rend=(ClusteredXYBarRenderer)xyPlot.getRenderer();
				}
				// Layered XYBarRenderer series are not ClusteredXYBarRenderer, so only the main
				// bars get the gradient transformer.
				if(rend is ClusteredXYBarRenderer)
				{
					org.jfree.ui.StandardGradientPaintTransformer tr=null;
					if(globalGradientDirection==Constants.GRADIENT_HORIZONTAL)
					{
						tr=new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.HORIZONTAL);
					}
					else
					{
						tr=new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.VERTICAL);
					}
					((ClusteredXYBarRenderer)rend).setGradientPaintTransformer(tr);
				}
				rend.setSeriesPaint(ind,(java.awt.Paint)enumerator.Value);
				if((int)seriesLineStyle[(int)enumerator.Key]==Constants.TRATTEGGIATO)
				{
					// Main series here are bars, so the dash goes on their outline in the border
					// colour; a layered TIME_CHART series gets it as its line stroke.
					if(SeriesGraphTypes[(int)enumerator.Key]==-1)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
						rend.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
					}
					if(SeriesGraphTypes[(int)enumerator.Key]==Constants.TIME_CHART)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
					}
				}
				if((int)seriesLineStyle[(int)enumerator.Key]==Constants.PUNTEGGIATO)
				{
					if(SeriesGraphTypes[(int)enumerator.Key]==-1)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						float[] dash1={2.0f};
						rend.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
						rend.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
					}
					if(SeriesGraphTypes[(int)enumerator.Key]==Constants.TIME_CHART)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						float[] dash1={2.0f};
						rend.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
					}
				}
				if((int)seriesLineStyle[(int)enumerator.Key]==Constants.SOLID||(int)seriesLineStyle[(int)enumerator.Key]==Constants.DEFAULTSTROKE)
				{
					if(SeriesGraphTypes[(int)enumerator.Key]==-1)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea));
						rend.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
					}
					if(SeriesGraphTypes[(int)enumerator.Key]==Constants.TIME_CHART)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea));
					}
				}
				Font labFont=(Font)seriesValueFont[(int)enumerator.Key];
				rend.setSeriesItemLabelFont(ind,JSharpConv.ToFont(labFont));
				Color cc=(Color)seriesValueColor[(int)enumerator.Key];
				rend.setSeriesItemLabelPaint(ind,(java.awt.Paint)JSharpConv.ToColor(cc));

				// As in the category chart, the -1 test reads the renderer-local index while the
				// visibility flag reads the series number.
				if(mostraValori[ind]==-1)
				{
				
					rend.setBaseItemLabelGenerator(new StandardXYItemLabelGenerator());
					rend.setBaseItemLabelsVisible(globalMostraValori);	

				}				
				else
				{
					rend.setBaseItemLabelGenerator(new StandardXYItemLabelGenerator());
				
					if(mostraValori[(int)enumerator.Key]==1)
					{
						rend.setSeriesItemLabelsVisible(ind,true);	
					}
					else
					{
						rend.setSeriesItemLabelsVisible(ind,false);

					}
				
				}
			}
			// The main clustered renderer gets the hyperlink generator and the time series tooltip
			// format.
			rend=(ClusteredXYBarRenderer)xyPlot.getRenderer();
			if(hyperlink)
				rend.setURLGenerator((XYURLGenerator)((CustomXYURLGenerator)urlGenerator));
			if(tooltips)
				rend.setToolTipGenerator(StandardXYToolTipGenerator.getTimeSeriesInstance());
		}

		//Dominio Asse X
		ValueAxis domainAxis=xyPlot.getDomainAxis();
		domainAxis.setLabel(asseX);
		if(asseXFont!=null)
			domainAxis.setLabelFont(asseXFont);
		domainAxis.setLabelPaint(asseXColoreCaratteri);
	
		if(ValueAsseXFont!=null)
			domainAxis.setTickLabelFont(ValueAsseXFont);
		domainAxis.setTickLabelPaint(ValueAsseXColor);
		domainAxis.setAxisLinePaint(ColoreAsseX);
		// Time axes have no category label positions, so VERTICALE turns the tick labels vertical
		// instead.
		if(direzioneLabel==Constants.VERTICALE)
		{
			domainAxis.setVerticalTickLabels(true); 
			
		}
		else
		{
			domainAxis.setVerticalTickLabels(false); 
		}

		if(stileLineaAsseX==Constants.TRATTEGGIATO)
		{
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));

		}
		if(stileLineaAsseX==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaAsseX==Constants.SOLID||stileLineaAsseX==Constants.DEFAULTSTROKE)
		{
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX));
		}
		domainAxis.setVisible(asseXVisibile);
		// Asse Y

		NumberAxis rangeAxis=(NumberAxis)xyPlot.getRangeAxis();
		rangeAxis.setLabel(asseY);
		if(asseYFont!=null)
			rangeAxis.setLabelFont(asseYFont);
		rangeAxis.setLabelPaint(asseYColoreCaratteri);
		rangeAxis.setTickLabelPaint(ValueAsseYColor);
		if(ValueAsseYFont!=null)
			rangeAxis.setTickLabelFont(ValueAsseYFont);
		rangeAxis.setAxisLinePaint(ColoreAsseY);
		if(stileLineaAsseY==Constants.TRATTEGGIATO)
		{
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));

		}
		if(stileLineaAsseY==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaAsseY==Constants.SOLID||stileLineaAsseY==Constants.DEFAULTSTROKE)
		{
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY));
		}
		rangeAxis.setVisible(asseYVisibile);
		// Only the Y range can be fixed for time charts; the date axis always autoscales.
		if(autorangeY==false)
		{
			rangeAxis.setRange(minValueY,maxValueY);
		}
		else
		{
			rangeAxis.setAutoRange(true);
		}
		// Same secondary axis rule and construction as in drawCategoryGraph.
		doppioAsseY = false;
		for(int i=0;i<SerieDoppioAsse.Length;i++)
		{
			if(SerieDoppioAsse[i])
				doppioAsseY=true;
		}
		if (doppioAsseY)
		{
			NumberAxis rangeAxis2=new NumberAxis();
			rangeAxis2.setLabel(dualAsseY);
			if(dualAsseYFont!=null)
				rangeAxis2.setLabelFont(dualAsseYFont);
			rangeAxis2.setLabelPaint(dualAsseYColoreCaratteri);
			if(dualValueAsseYFont!=null)
				rangeAxis2.setTickLabelFont(dualValueAsseYFont);
			rangeAxis2.setTickLabelPaint(dualValueAsseYColor);
			rangeAxis2.setAxisLinePaint(dualColoreAsseY);
			if(dualStileLineaAsseY==Constants.TRATTEGGIATO)
			{
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
			}
			if(dualStileLineaAsseY==Constants.PUNTEGGIATO)
			{
				float[] dash1={2.0f};
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
			}
			if(dualStileLineaAsseY==Constants.SOLID||dualStileLineaAsseY==Constants.DEFAULTSTROKE)
			{
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY));
			}
			rangeAxis2.setVisible(dualAsseYVisibile);
			if(dualAutorangeY==false)
			{
				rangeAxis2.setRange(dualMinValueY,dualMaxValueY);
			}
			else
			{
				rangeAxis2.setAutoRange(true);
			}
			xyPlot.setRangeAxis(2,rangeAxis2);
		}
		// Aggiunto gestione rendering grafici
		if(chartType==Constants.TIME_CHART)
		{
			// For a time chart the main renderer is the factory's line and shape renderer; the
			// style loop below mirrors the week loop with roles swapped, strokes for main series
			// and outlines for layered WEEK_CHART series.
			XYItemRenderer rend=xyPlot.getRenderer();
			if(rend is XYLineAndShapeRenderer)
			{
				XYLineAndShapeRenderer lineRenderer=(XYLineAndShapeRenderer)rend;
				lineRenderer.setBaseShapesVisible(mostraShapes);
				lineRenderer.setBaseShapesFilled(mostraShapes);
			}
			IDictionaryEnumerator enumerator= seriesColor.GetEnumerator();
			enumerator.Reset();
			int[] internalIndex=new int[numSeries];
			int counter=0;
			for(int i=0;i<numSeries;i++)
			{
				internalIndex[i]=counter;
				if(SeriesGraphTypes[i]!=-1 ||SerieDoppioAsse[i])
				{
					internalIndex[i]=0;
				}
				else
				{
					counter++;
				}
			}
			while(enumerator.MoveNext())
			{
				int ind=internalIndex[(int)enumerator.Key];
				if(SeriesGraphTypes[(int)enumerator.Key]!=-1||SerieDoppioAsse[(int)enumerator.Key])
				{
					rend=(XYItemRenderer)SeriesRenderer[(int)enumerator.Key];
					ind=0;
				}
				else
				{
					rend=xyPlot.getRenderer();
				}
				// No renderer in a time chart is a ClusteredXYBarRenderer, so this branch does not
				// apply here.
				if(rend is ClusteredXYBarRenderer)
				{
					org.jfree.ui.StandardGradientPaintTransformer tr=null;
					if(globalGradientDirection==Constants.GRADIENT_HORIZONTAL)
					{
						tr=new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.HORIZONTAL);
					}
					else
					{
						tr=new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.VERTICAL);
					}
					((ClusteredXYBarRenderer)rend).setGradientPaintTransformer(tr);
				}
				rend.setSeriesPaint(ind,(java.awt.Paint)enumerator.Value);
				if((int)seriesLineStyle[(int)enumerator.Key]==Constants.TRATTEGGIATO)
				{
					if(SeriesGraphTypes[(int)enumerator.Key]==-1)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));

					}
					if(SeriesGraphTypes[(int)enumerator.Key]==Constants.WEEK_CHART)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
						rend.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
					}
				}
				if((int)seriesLineStyle[(int)enumerator.Key]==Constants.PUNTEGGIATO)
				{
					if(SeriesGraphTypes[(int)enumerator.Key]==-1)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						float[] dash1={2.0f};
						rend.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));

					}
					if(SeriesGraphTypes[(int)enumerator.Key]==Constants.WEEK_CHART)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						float[] dash1={2.0f};
						rend.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
						rend.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
					}
				}
				if((int)seriesLineStyle[(int)enumerator.Key]==Constants.SOLID||(int)seriesLineStyle[(int)enumerator.Key]==Constants.DEFAULTSTROKE)
				{
					if(SeriesGraphTypes[(int)enumerator.Key]==-1)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea));

					}
					if(SeriesGraphTypes[(int)enumerator.Key]==Constants.WEEK_CHART)
					{
						float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
						rend.setSeriesOutlineStroke(ind,new BasicStroke(ampiezzaLinea));
						rend.setSeriesOutlinePaint(ind,(java.awt.Paint)JSharpConv.ToColor((Color)seriesBorderColor[(int)enumerator.Key]));
					}
				}
				Font labFont=(Font)seriesValueFont[(int)enumerator.Key];
				rend.setSeriesItemLabelFont(ind,JSharpConv.ToFont(labFont));
				Color cc=(Color)seriesValueColor[(int)enumerator.Key];
				rend.setSeriesItemLabelPaint(ind,(java.awt.Paint)JSharpConv.ToColor(cc));

				if(mostraValori[ind]==-1)
				{
				
					rend.setBaseItemLabelGenerator(new StandardXYItemLabelGenerator());
					rend.setBaseItemLabelsVisible(globalMostraValori);	

				}				
				else
				{
					rend.setBaseItemLabelGenerator(new StandardXYItemLabelGenerator());
				
					if(mostraValori[(int)enumerator.Key]==1)
					{
						rend.setSeriesItemLabelsVisible(ind,true);	
					}
					else
					{
						rend.setSeriesItemLabelsVisible(ind,false);

					}
				
				}
			}
			rend=xyPlot.getRenderer();
			if(hyperlink)
				rend.setURLGenerator((XYURLGenerator)((CustomXYURLGenerator)urlGenerator));
			if(tooltips)
				rend.setToolTipGenerator(StandardXYToolTipGenerator.getTimeSeriesInstance());
		}
		// Base label visibility for the main renderer, overridden by any series-level flags set in
		// the loops.
		if(globalMostraValori)
		{
			xyPlot.getRenderer().setBaseItemLabelGenerator( new StandardXYItemLabelGenerator());
			xyPlot.getRenderer().setBaseItemLabelsVisible( true );			
		}
		else
		{
			xyPlot.getRenderer().setBaseItemLabelsVisible( false );

		}

		int esito=-1;
		if (formato == Constants.JPEG)
		{
			esito=saveChartToJPG(chart,fileName, width, height);
		}
		if (formato == Constants.PNG)
		{
			esito=saveChartToPNG(chart, fileName, width, height);
		}
		return esito;

	}

	/// <summary>
	/// Sets up an XY line or scatter chart. Unlike the time chart, the axes are styled before the
	/// extra datasets are layered, the X range can be fixed, and every series gets a line stroke
	/// since no bars appear.
	/// </summary>
	public int drawXYGraph(string fileName, int width, int height)
	{
		PlotOrientation orient=PlotOrientation.VERTICAL;
		if(orientation==Constants.HORIZONTAL)
			orient=PlotOrientation.HORIZONTAL;
		else
			orient=PlotOrientation.VERTICAL;
		JFreeChart jfchart=(JFreeChart)chart;
		
		jfchart.setTitle(titolo);
		if(coloreSfondoEsternoEnd==System.Drawing.Color.Empty)
		{
			jfchart.setBackgroundPaint(coloreSfondoEsterno);
		}
		else
		{
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),width,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),1,height,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
		}
		jfchart.setBorderVisible(bordoVisibile);
		jfchart.setBorderPaint(coloreBordo);
		/*Title*/

			TextTitle chartTitle=jfchart.getTitle();
			if(titoloFont!=null)
				chartTitle.setFont(titoloFont);
			chartTitle.setPaint(titoloColor);
			if(allineamentoTitolo!=null)
				chartTitle.setHorizontalAlignment((org.jfree.ui.HorizontalAlignment)allineamentoTitolo);

			if(legend)
			{
				jfchart.removeLegend();
				
				LegendTitle legendTitle=new LegendTitle(jfchart.getPlot());
				legendTitle.setLegendItemGraphicLocation(RectangleAnchor.CENTER);
				if(posizioneLegenda==Constants.DOWN)
					legendTitle.setPosition(RectangleEdge.BOTTOM);
				if(posizioneLegenda==Constants.UP)
					legendTitle.setPosition(RectangleEdge.TOP);
				if(posizioneLegenda==Constants.LEFT)
					legendTitle.setPosition(RectangleEdge.LEFT);
				if(posizioneLegenda==Constants.RIGHT)
					legendTitle.setPosition(RectangleEdge.RIGHT);
				if(legendaFont!=null)
					legendTitle.setItemFont(legendaFont);
				legendTitle.setItemPaint(legendaColor);
				legendTitle.setBackgroundPaint(legendaSfondo);
				legendTitle.setMargin(new RectangleInsets(1,1,1,1));
				legendTitle.setBorder(new org.jfree.chart.block.BlockBorder());
				jfchart.addLegend(legendTitle);

			}
			else
			{
				jfchart.removeLegend();
			}
			XYPlot xyPlot=(XYPlot)jfchart.getPlot();
			xyPlot.setOrientation(orient);

		// Colore Sfondo
		if(coloreEndSfondo==System.Drawing.Color.Empty)
		{
			
			xyPlot.setBackgroundPaint(coloreSfondo);
			xyPlot.setBackgroundAlpha(Convert.ToInt32(coloreSfondo.A)>0?Convert.ToInt32(coloreSfondo.A)/255f:0);
		}
		else
		{
			if(direzioneGradienteSfondo==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),width,1,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				xyPlot.setBackgroundPaint(gradientColor);
			}
			if(direzioneGradienteSfondo==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),1,height,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				xyPlot.setBackgroundPaint(gradientColor);
			}
		}
			if(stileLineaGrigliaX==Constants.TRATTEGGIATO)
			{
				xyPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
			}
		if(stileLineaGrigliaX==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			xyPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaGrigliaX==Constants.SOLID||stileLineaGrigliaX==Constants.DEFAULTSTROKE)
		{
			xyPlot.setDomainGridlineStroke(new BasicStroke(spessoreLineaGrigliaX));
		}

		if(stileLineaGrigliaY==Constants.TRATTEGGIATO)
		{
			xyPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
		}
		if(stileLineaGrigliaY==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			xyPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaGrigliaY==Constants.SOLID||stileLineaGrigliaY==Constants.DEFAULTSTROKE)
		{
			xyPlot.setRangeGridlineStroke(new BasicStroke(spessoreLineaGrigliaY));
		}
		

			xyPlot.setDomainGridlinePaint(grigliaColorX);
			xyPlot.setRangeGridlinePaint(grigliaColorY);
			xyPlot.setDomainGridlinesVisible(showGrigliaX);
			xyPlot.setRangeGridlinesVisible(showGrigliaY);
			xyPlot.setDomainCrosshairVisible(true);
			xyPlot.setRangeCrosshairVisible(true);

		//Dominio Asse X
		ValueAxis domainAxis=xyPlot.getDomainAxis();
		domainAxis.setLabel(asseX);
		if(asseXFont!=null)
			domainAxis.setLabelFont(asseXFont);
		domainAxis.setLabelPaint(asseXColoreCaratteri);
		domainAxis.setTickLabelPaint(ValueAsseXColor);
		if(ValueAsseXFont!=null)
			domainAxis.setTickLabelFont(ValueAsseXFont);
		domainAxis.setAxisLinePaint(ColoreAsseX);
		if(direzioneLabel==Constants.VERTICALE)
		{
			domainAxis.setVerticalTickLabels(true); 
			
		}
		else
		{
			domainAxis.setVerticalTickLabels(false); 
		}

		if(stileLineaAsseX==Constants.TRATTEGGIATO)
		{
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));

		}
		if(stileLineaAsseX==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaAsseX==Constants.SOLID||stileLineaAsseX==Constants.DEFAULTSTROKE)
		{
			domainAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseX));
		}
		domainAxis.setVisible(asseXVisibile);
		// The only draw method that applies setRangeX.
		if(autorangeX==false)
		{
			domainAxis.setRange(minValueX,maxValueX);
		}
		else
		{
			domainAxis.setAutoRange(true);
		}

		// Asse Y

		NumberAxis rangeAxis=(NumberAxis)xyPlot.getRangeAxis();
		rangeAxis.setLabel(asseY);
		if(asseYFont!=null)
			rangeAxis.setLabelFont(asseYFont);
		rangeAxis.setLabelPaint(asseYColoreCaratteri);
		rangeAxis.setTickLabelPaint(ValueAsseYColor);
		if(ValueAsseYFont!=null)
			rangeAxis.setTickLabelFont(ValueAsseYFont);
		rangeAxis.setAxisLinePaint(ColoreAsseY);
		if(stileLineaAsseY==Constants.TRATTEGGIATO)
		{
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));

		}
		if(stileLineaAsseY==Constants.PUNTEGGIATO)
		{
			float[] dash1={2.0f};
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
		}
		if(stileLineaAsseY==Constants.SOLID||stileLineaAsseY==Constants.DEFAULTSTROKE)
		{
			rangeAxis.setAxisLineStroke(new BasicStroke(spessoreLineaAsseY));
		}
		rangeAxis.setVisible(asseYVisibile);
		if(autorangeY==false)
		{
			rangeAxis.setRange(minValueY,maxValueY);
		}
		else
		{
			rangeAxis.setAutoRange(true);
		}
		doppioAsseY = false;
		for(int i=0;i<SerieDoppioAsse.Length;i++)
		{
			if(SerieDoppioAsse[i])
				doppioAsseY=true;
		}
		if (doppioAsseY)
		{
			NumberAxis rangeAxis2=new NumberAxis();
			rangeAxis2.setLabel(dualAsseY);
			if(dualAsseYFont!=null)
				rangeAxis2.setLabelFont(dualAsseYFont);
			rangeAxis2.setLabelPaint(dualAsseYColoreCaratteri);
			if(dualValueAsseYFont!=null)
				rangeAxis2.setTickLabelFont(dualValueAsseYFont);
			rangeAxis2.setTickLabelPaint(dualValueAsseYColor);
			rangeAxis2.setAxisLinePaint(dualColoreAsseY);
			if(dualStileLineaAsseY==Constants.TRATTEGGIATO)
			{
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
			}
			if(dualStileLineaAsseY==Constants.PUNTEGGIATO)
			{
				float[] dash1={2.0f};
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
			}
			if(dualStileLineaAsseY==Constants.SOLID||dualStileLineaAsseY==Constants.DEFAULTSTROKE)
			{
				rangeAxis2.setAxisLineStroke(new BasicStroke(dualSpessoreLineaAsseY));
			}
			rangeAxis2.setVisible(dualAsseYVisibile);
			if(dualAutorangeY==false)
			{
				rangeAxis2.setRange(dualMinValueY,dualMaxValueY);
			}
			else
			{
				rangeAxis2.setAutoRange(true);
			}
			xyPlot.setRangeAxis(2,rangeAxis2);
		}
		// Layers from index 2 in series order, as in the other draw methods.
		int n=2;
		//Aggiungo i Dataset

		for(int i=0;i<SeriesGraphTypes.Length;i++)
		{
			if(SeriesGraphTypes[i]==Constants.XY_LINE_CHART||SeriesGraphTypes[i]==Constants.SCATTER_CHART)
			{
				xyPlot.setDataset(n,(XYSeriesCollection)SeriesDataset[i]);	
				XYItemRenderer jrenderer=null;
				
				if(SeriesGraphTypes[i]==Constants.SCATTER_CHART)
				{
					// Lines off and shapes on, which draws the series as plain points.
					jrenderer= new XYLineAndShapeRenderer(false,true);
				}
				if(SeriesGraphTypes[i]==Constants.XY_LINE_CHART)
				{
					// The shape flags on the line renderer all follow mostraShapes, so points and
					// their outlines appear or vanish together.
					jrenderer=new org.jfree.chart.renderer.xy.XYLineAndShapeRenderer();
					((XYLineAndShapeRenderer)jrenderer).setBaseShapesVisible(mostraShapes);
					((XYLineAndShapeRenderer)jrenderer).setBaseShapesFilled(mostraShapes);
					((XYLineAndShapeRenderer)jrenderer).setShapesVisible(mostraShapes);
					((XYLineAndShapeRenderer)jrenderer).setDrawOutlines(mostraShapes);
					((XYLineAndShapeRenderer)jrenderer).setUseFillPaint(mostraShapes);
				}
				jrenderer.setURLGenerator((XYURLGenerator)SeriesURLGenerator[i]);
				xyPlot.setRenderer(n,jrenderer);
				SeriesRenderer[i]=jrenderer;
				if(SerieDoppioAsse[i])
				{
					xyPlot.mapDatasetToRangeAxis(n,2); 
				}
				n++;
			}
			else if(SerieDoppioAsse[i])
			{

				xyPlot.setDataset(n,(XYSeriesCollection)SeriesDataset[i]);
				xyPlot.mapDatasetToRangeAxis(n,2);
				XYItemRenderer serieRenderer=null;
				// A secondary-axis series without its own type follows the main chart type, with
				// the same renderer choices as above.
				if(chartType==Constants.SCATTER_CHART)
				{
					serieRenderer=new XYLineAndShapeRenderer(false,true);
				}
				if(chartType==Constants.XY_LINE_CHART)
				{
					serieRenderer=new XYLineAndShapeRenderer();
					((XYLineAndShapeRenderer)serieRenderer).setBaseShapesVisible(mostraShapes);
					((XYLineAndShapeRenderer)serieRenderer).setBaseShapesFilled(mostraShapes);
					((XYLineAndShapeRenderer)serieRenderer).setShapesVisible(mostraShapes);
					((XYLineAndShapeRenderer)serieRenderer).setDrawOutlines(mostraShapes);
					((XYLineAndShapeRenderer)serieRenderer).setUseFillPaint(mostraShapes);
				}
				serieRenderer.setURLGenerator((XYURLGenerator)SeriesURLGenerator[i]);
				xyPlot.setRenderer(n,serieRenderer);
				SeriesRenderer[i]=serieRenderer;
				n++;
			}
		}
		XYItemRenderer renderer=xyPlot.getRenderer();
		IDictionaryEnumerator enumerator= seriesColor.GetEnumerator();
		enumerator.Reset();
		// Same internal index mapping as the other style loops.
		int[] internalIndex=new int[numSeries];
		int counter=0;
		for(int i=0;i<numSeries;i++)
		{
			internalIndex[i]=counter;
			if(SeriesGraphTypes[i]!=-1 ||SerieDoppioAsse[i])
			{
				internalIndex[i]=0;
			}
			else
			{
				counter++;
			}
		}
		while(enumerator.MoveNext())
		{
			int ind=internalIndex[(int)enumerator.Key];
			if(SeriesGraphTypes[(int)enumerator.Key]!=-1||SerieDoppioAsse[(int)enumerator.Key])
			{
				renderer=(XYItemRenderer)SeriesRenderer[(int)enumerator.Key];
				ind=0;
			}
			else
			{
				renderer=xyPlot.getRenderer();
			}
			renderer.setSeriesPaint(ind,(java.awt.Paint)enumerator.Value);
			// All XY series are lines or points, so each style sets the series stroke, for example
			// style TRATTEGGIATO with width 2 gives a 2-unit dashed line.
			if((int)seriesLineStyle[(int)enumerator.Key]==Constants.TRATTEGGIATO)
			{
				
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					renderer.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,10.0f,dash,0));
			}
			if((int)seriesLineStyle[(int)enumerator.Key]==Constants.PUNTEGGIATO)
			{
				
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					float[] dash1={2.0f};
					renderer.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea,BasicStroke.CAP_BUTT,BasicStroke.JOIN_MITER,2.0f,dash1,0));
			}
			if((int)seriesLineStyle[(int)enumerator.Key]==Constants.SOLID||(int)seriesLineStyle[(int)enumerator.Key]==Constants.DEFAULTSTROKE)
			{
				
					float ampiezzaLinea=(float)seriesLineWidth[(int)enumerator.Key];
					renderer.setSeriesStroke(ind,new BasicStroke(ampiezzaLinea));
			}
			Font labFont=(Font)seriesValueFont[(int)enumerator.Key];
			renderer.setSeriesItemLabelFont(ind,JSharpConv.ToFont(labFont));
			Color col=(Color)seriesValueColor[(int)enumerator.Key];
			renderer.setSeriesItemLabelPaint(ind,(java.awt.Paint)JSharpConv.ToColor(col));
			// As in the other loops, the -1 test reads the renderer-local index and the flag reads
			// the series number.
			if(mostraValori[ind]==-1)
			{
				renderer.setBaseItemLabelGenerator(new StandardXYItemLabelGenerator());
				renderer.setBaseItemLabelsVisible(globalMostraValori);	
			}				
			else
			{
				renderer.setBaseItemLabelGenerator(new StandardXYItemLabelGenerator());
				if(mostraValori[(int)enumerator.Key]==1)
				{
					renderer.setSeriesItemLabelsVisible(ind,true);	

				}
				else
				{
					renderer.setSeriesItemLabelsVisible(ind,false);
				}				
			}
		}
		// Hyperlinks and the standard XY tooltip go on the main renderer only.
		renderer=xyPlot.getRenderer();
		if(hyperlink)
			renderer.setURLGenerator((XYURLGenerator)((CustomXYURLGenerator)urlGenerator));
		if(tooltips)
			renderer.setToolTipGenerator(new StandardXYToolTipGenerator());
		// For XY line charts the factory renderer is a line and shape renderer, which this cast
		// relies on; scatter charts keep the factory's own shape settings.
		if(chartType==Constants.XY_LINE_CHART)
		{
			org.jfree.chart.renderer.xy.XYLineAndShapeRenderer lineRenderer=(org.jfree.chart.renderer.xy.XYLineAndShapeRenderer)xyPlot.getRenderer();
			lineRenderer.setShapesVisible(mostraShapes);
			lineRenderer.setDrawOutlines(mostraShapes);
			lineRenderer.setUseFillPaint(mostraShapes);
		}
		if(globalMostraValori)
		{
			xyPlot.getRenderer().setBaseItemLabelGenerator( new StandardXYItemLabelGenerator());
			xyPlot.getRenderer().setBaseItemLabelsVisible( true );			
		}
		else
		{
			xyPlot.getRenderer().setBaseItemLabelsVisible( false );

		}

		int esito=-1;
		if (formato == Constants.JPEG)
		{
			esito=saveChartToJPG(chart,fileName, width, height);
		}
		if (formato ==Constants.PNG)
		{
			esito=saveChartToPNG(chart, fileName, width, height);
		}
		return esito;
	}

	/// <summary>
	/// Writes the chart at full JPEG quality (1.0) and records its entities in the shared rendering
	/// info for getImageMap. It returns 40 once the call completes; any exception from writing goes
	/// to the caller.
	/// </summary>
	public int saveChartToJPG(object chart, string fileName, int width, int height)
	{
		org.jfree.chart.ChartRenderingInfo info = (org.jfree.chart.ChartRenderingInfo) chartRenderingInfo;
		JFreeChart jfchart= (JFreeChart)chart;
		org.jfree.chart.ChartUtilities.saveChartAsJPEG(new FileInfo(fileName),1.0f,jfchart,width,height,info);
		return 40;
	}

	/// <summary>
	/// Same as the JPEG path but writes PNG, filling the same rendering info.
	/// </summary>
	public int saveChartToPNG(object chart, string fileName,int width, int height)
	{
		org.jfree.chart.ChartRenderingInfo info = (org.jfree.chart.ChartRenderingInfo) chartRenderingInfo;
		JFreeChart jfchart= (JFreeChart)chart;
		org.jfree.chart.ChartUtilities.saveChartAsPNG(new FileInfo(fileName),jfchart,width,height,info);
		return 40;
	}

	/// <summary>
	/// The height comes before the width here, and drawCategoryGraph passes them in that order.
	/// With no end colour the outer background is plain white, and the border is painted with
	/// coloreSfondoEsterno. Only the main dataset is drawn, with series colours but no line styles
	/// or value labels.
	/// </summary>
	public int disegnaSpiderWebChart(object chart,string path, int altezza, int larghezza)
	{
		JFreeChart jfchart= (JFreeChart)chart;
		jfchart.setTitle(titolo);
		if(coloreSfondoEsternoEnd==System.Drawing.Color.Empty)
		{
			jfchart.setBackgroundPaint(System.Drawing.Color.White);
		}
		else
		{
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),larghezza,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
			if(direzioneSfondoEsternoGradiente==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColorExt=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsterno),1,altezza,(java.awt.Color)JSharpConv.ToColor(coloreSfondoEsternoEnd));
				jfchart.setBackgroundPaint(gradientColorExt);
			}
		}
		jfchart.setBorderVisible(bordoVisibile);
		jfchart.setBorderPaint(coloreSfondoEsterno);
		
		/*Grafico*/
		
		SpiderWebPlot radarplot=(SpiderWebPlot)jfchart.getPlot();
		// The radar plot takes the main category URL generator and a category tooltip generator
		// directly, as it has no renderer.
		if(hyperlink)
			radarplot.setURLGenerator((CategoryURLGenerator)urlGenerator);
		if(tooltips)
			radarplot.setTooltipGenerator(new StandardCategoryToolTipGenerator());
		if(coloreEndSfondo==System.Drawing.Color.Empty)
		{
			radarplot.setBackgroundPaint(coloreSfondo);
			radarplot.setBackgroundAlpha(Convert.ToInt32(coloreSfondo.A)>0?Convert.ToInt32(coloreSfondo.A)/255f:0);
		}
		else
		{
			if(direzioneGradienteSfondo==Constants.GRADIENT_HORIZONTAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),larghezza,1,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				radarplot.setBackgroundPaint(gradientColor);
			}
			if(direzioneGradienteSfondo==Constants.GRADIENT_VERTICAL)
			{
				java.awt.GradientPaint gradientColor=new java.awt.GradientPaint(1,1,(java.awt.Color)JSharpConv.ToColor(coloreSfondo),1,altezza,(java.awt.Color)JSharpConv.ToColor(coloreEndSfondo));
				radarplot.setBackgroundPaint(gradientColor);
			}
		}

		/*Title*/

		TextTitle chartTitle=jfchart.getTitle();
		if(titoloFont!=null)
			chartTitle.setFont(titoloFont);
		chartTitle.setPaint(titoloColor);
		if(allineamentoTitolo!=null)
			chartTitle.setHorizontalAlignment((org.jfree.ui.HorizontalAlignment)allineamentoTitolo);

		if(legend)
		{
			jfchart.removeLegend();
			LegendTitle legendTitle=new LegendTitle((SpiderWebPlot)jfchart.getPlot());
			if(posizioneLegenda==Constants.DOWN)
				legendTitle.setPosition(RectangleEdge.BOTTOM);
			if(posizioneLegenda==Constants.UP)
				legendTitle.setPosition(RectangleEdge.TOP);
			if(posizioneLegenda==Constants.LEFT)
				legendTitle.setPosition(RectangleEdge.LEFT);
			if(posizioneLegenda==Constants.RIGHT)
				legendTitle.setPosition(RectangleEdge.RIGHT);
			if(legendaFont!=null)
				legendTitle.setItemFont(legendaFont);
			legendTitle.setItemPaint(legendaColor);
			legendTitle.setBackgroundPaint(legendaSfondo);
			legendTitle.setMargin(new RectangleInsets(1,1,1,1));
			legendTitle.setBorder(new org.jfree.chart.block.BlockBorder());
			jfchart.addLegend(legendTitle);

		}
		else
		{
			jfchart.removeLegend();
		}
		// The spokes' category labels reuse the X axis label font and colour, and the plot outline
		// the X axis colour.
		if(asseXFont!=null)
			radarplot.setLabelFont(asseXFont);
		radarplot.setLabelPaint(asseXColoreCaratteri);
		radarplot.setOutlinePaint(ColoreAsseX);
		
		// Colours are keyed directly by series number, since the radar plot draws every series
		// from one dataset.
		IDictionaryEnumerator enumerator= seriesColor.GetEnumerator();
		enumerator.Reset();
		while(enumerator.MoveNext())
		{
			radarplot.setSeriesPaint((int)enumerator.Key,(java.awt.Paint)enumerator.Value);
		}
		
		// save Chart as JPEG or PNG
		int esito=-1;
		if (formato == Constants.JPEG)
		{
			esito=saveChartToJPG(chart,path, larghezza, altezza);
		}
		if (formato == Constants.PNG)
		{
			esito=saveChartToPNG(chart, path, larghezza, altezza);
		}
		return esito;
	}

	/// <summary>
	/// Loads a record set, read with 1-based columns, into the current chart type and builds its
	/// click URLs. The rendering info and dataset are replaced first, so each call starts empty.
	/// Rows with a null or non-numeric value are logged and skipped, but the row counter still
	/// advances, so each URL carries the row's number in the record set. Returns 40, or 41 for too
	/// few pie columns or a chart type not handled.
	/// </summary>
	public int UpdateGraphRS(com.obrivia.IDCachedRowSet recordSet, string[] seriesName)
	{
		chartRenderingInfo=new org.jfree.chart.ChartRenderingInfo();
		resetDataset(chartType);
		if(chartType==Constants.PIE_CHART||chartType==Constants.PIE3D_CHART||chartType==Constants.RING_CHART)
		{
			HashMap mapURL=new HashMap();
			int ind=1;
			ArrayList labelList=new ArrayList();
			ArrayList valueList=new ArrayList();
			recordSet.MoveFirst();
			while(!recordSet.EOF())
			{
				// Checked on each row, so a record set with no rows skips it, adds no data and
				// still returns 40.
				if(recordSet.GetNumFields()<2)
				{
					return 41;
				}
				com.obrivia.IDVariant val=recordSet.Get(1);
				com.obrivia.IDVariant val2=recordSet.Get(2);
				if(val.Value!=null&&val2.Value!=null)
				{
					double test=0; 
					if(Double.TryParse(""+val2.Value,out test))
					{
						
						labelList.Add(val.stringValue());
						valueList.Add(val2.dblValue());
						string csClick= prefisso + (frameIndex<=9?"0":"")+frameIndex+"S01I"+ind;
						if(w.UseRD && w.ParamsObj().UseRD3)
							csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S01I"+ind+"');";
						// Keyed by label, so a repeated label keeps the URL of its last row,
						// matching the value kept by addPieData.
						mapURL.put(val.stringValue(),csClick);
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": invalid number");
					}
				}
				else
				{
					w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": value or label is NULL");
				}
				recordSet.MoveNext();
				ind++;
			}
			addPieData((string[])labelList.ToArray(typeof(string)),(double[])valueList.ToArray(typeof(double)));
			((CustomPieURLGenerator)urlGenerator).addURLs(mapURL);
			return 40;
		}
		if(chartType==Constants.XY_LINE_CHART || chartType==Constants.SCATTER_CHART)
		{
			// Each XY series reads two columns: series j uses columns 2j+1 for X and 2j+2 for Y,
			// for example series 1 uses columns 3 and 4. Every series rescans all rows.
			int idIndex=1;
			for(int j=0;j<seriesName.Length;j++)
			{
				java.util.List urlList=new java.util.ArrayList();
				int ind=1;
				ArrayList listaX=new ArrayList();
				ArrayList listaY=new ArrayList();
				recordSet.MoveFirst();
				while(!recordSet.EOF())
				{
					com.obrivia.IDVariant val=recordSet.Get(idIndex);
					com.obrivia.IDVariant val2=recordSet.Get(idIndex+1);
					if(val2.Value!=null&&val.Value!=null)
					{
						double test=0;
						double test2=0;
						if(Double.TryParse(""+val2.Value,out test)&& Double.TryParse(""+val.Value,out test2))
						{
							listaX.Add(val.dblValue());
							listaY.Add(val2.dblValue());
							// The series id is j+1 padded to two digits up to 9, so the second
							// series gives ids like S02I5.
							string csClick= prefisso+(frameIndex<=9?"0":"")+frameIndex+"S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind;
							if(w.UseRD && w.ParamsObj().UseRD3)
								csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind+"');";
							urlList.add(csClick);
						}
						else
						{
							w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": invalid number");
						}
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": value or label is NULL");
					}
					ind++;
					// Esegue la prossima riga
					recordSet.MoveNext();
				}
				// The URL list was built in the same row order as the points, which addXYSerie
				// keeps unsorted.
				addXYSerie(j,seriesName[j],(double[])listaX.ToArray(typeof(double)),(double[]) listaY.ToArray(typeof(double)));
				idIndex=idIndex+2;
				// URLs go to the same place as the data: the main generator for main series,
				// otherwise a new generator stored for the layered renderer.
				if(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])
				{
					((CustomXYURLGenerator)urlGenerator).addURLSeries(urlList);
				}
				else
				{
					CustomXYURLGenerator cgen=new CustomXYURLGenerator();
					cgen.addURLSeries(urlList);
					SeriesURLGenerator[j]=cgen;
				}
			}
			return 40;
		}
		if(chartType==Constants.WEEK_CHART|| chartType==Constants.TIME_CHART)
		{
			// Column 1 holds the dates and series j reads its values from column j+2.
			int idIndex=2;
			for(int j=0;j<seriesName.Length;j++)
			{
				java.util.List urlList=new java.util.ArrayList();
				int ind=1;
				ArrayList date=new ArrayList();
				ArrayList valoridata=new ArrayList();
				recordSet.MoveFirst();
				while(!recordSet.EOF())
				{
					com.obrivia.IDVariant valdate=recordSet.Get(1);
					com.obrivia.IDVariant val2=recordSet.Get(idIndex);
					if(val2.Value!=null&&valdate.Value!=null)
					{
						double test=0;
						System.DateTime testd=new System.DateTime();
						// The date is checked through its string form before dateValue is read.
						if(Double.TryParse(""+val2.Value,out test) && System.DateTime.TryParse(""+valdate.Value,out testd))
						{
							date.Add(valdate.dateValue());
							valoridata.Add(val2.dblValue());
							string csClick= prefisso+(frameIndex<=9?"0":"")+frameIndex+"S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind;
							if(w.UseRD && w.ParamsObj().UseRD3)
							{
								csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind+"');";
							}
							urlList.add(csClick);
						}
						else
						{
							w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": invalid number or date");
						}
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": value or label is NULL");
					}
					ind++;
					// Esegue la prossima riga
					recordSet.MoveNext();
				}
				addTimeSerie(j,seriesName[j],(int)timePeriod,(System.DateTime[])date.ToArray(typeof(System.DateTime)),(double[])valoridata.ToArray(typeof(double)));
				// Time series sort their items by period, so the row-order URL list is rearranged
				// to item order here.
				urlList=allineaURL(j,urlList,date);
				idIndex++;
				if(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])
				{
					((CustomXYURLGenerator)urlGenerator).addURLSeries(urlList);
				}
				else
				{
					CustomXYURLGenerator cgen=new CustomXYURLGenerator();
					cgen.addURLSeries(urlList);
					SeriesURLGenerator[j]=cgen;
				}
			}
			return 40;
		}
		if(chartType==Constants.AREA_CHART|| chartType==Constants.BAR_CHART|| chartType== Constants.BAR_CHART3D||chartType==Constants.LINE_CHART || chartType==Constants.RADAR_CHART)
		{
			// Column 1 holds the category labels and series j reads its values from column j+2.
			int idIndex=2;
			// Label-to-URL tables, one per series, kept until all series are added so the column
			// order is known.
			Hashtable[] ValoriURL=new Hashtable[seriesName.Length];
			for(int j=0;j<seriesName.Length;j++)
			{
				Hashtable hashtabInner=new Hashtable();
				int ind=1;
				ArrayList serie=new ArrayList();
				ArrayList valoriserie=new ArrayList();
				recordSet.MoveFirst();
				while(!recordSet.EOF())
				{
					com.obrivia.IDVariant valserie=recordSet.Get(1);
					com.obrivia.IDVariant valyy=recordSet.Get(idIndex);
					if(valyy.Value!=null&&valserie.Value!=null)
					{
						double test=0;
						if(Double.TryParse(""+valyy.Value,out test))
						{
							serie.Add(valyy.dblValue());
							valoriserie.Add(valserie.stringValue());
							string csClick= ""+prefisso+(frameIndex<=9?"0":"")+frameIndex+"S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind;
							if(w.UseRD && w.ParamsObj().UseRD3)
							{
								csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind+"');";
							}
							// A category label appearing twice in one series keeps the URL of
							// its last row, like its value.
							hashtabInner[valserie.stringValue()]=csClick;
						}
						else
						{
							w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": invalid number");
						}
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Row "+ind+": value or label is NULL");
					}
					ind++;
					// Esegue la prossima riga
					recordSet.MoveNext();
				}
				addCategorySerie(j,seriesName[j],(double[])serie.ToArray(typeof(double)),(string[])valoriserie.ToArray(typeof(string)));
				idIndex++;
				ValoriURL[j]=hashtabInner;
			}
			// URLs must follow the column order of the series' dataset, not row order. After all
			// series are added, the distinct category keys give that order.
			List mainLabels=((DefaultCategoryDataset)data).getColumnKeys();
			for(int j=0;j<seriesName.Length;j++)
			{
				// A layered series has its own dataset, so its URLs follow that dataset's columns.
				// For example if series 0 has A and B and series 1 has B and C in the main
				// dataset, the columns are A, B, C and series 0's URLs are url, url and an empty
				// string.
				List distinctLabels=(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])?mainLabels:((DefaultCategoryDataset)SeriesDataset[j]).getColumnKeys();
				java.util.ArrayList urlserie=new java.util.ArrayList();
				for(int i=0;i<distinctLabels.size();i++)
				{
				
					// Keys are looked up by their string form, the same form used when the table
					// was filled.
					if(ValoriURL[j][distinctLabels.get(i).ToString()]==null)
					{
						urlserie.add("");
					}
					else
					{
						string mapcur=ValoriURL[j][distinctLabels.get(i).ToString()].ToString();

						urlserie.add(mapcur);
					}
				}
				if(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])
				{
					((CustomCategoryURLGenerator)urlGenerator).addURLSeries(urlserie);
				}
				else
				{
					CustomCategoryURLGenerator cgen=new CustomCategoryURLGenerator();
					cgen.addURLSeries(urlserie);
					SeriesURLGenerator[j]=cgen;
				}
			}
			return 40;

		}
		// Reached only for a chart type none of the branches handles.
		w.DTTObj.AddMsg(1,"",100,"GraphDesignerJFreeChart::UpdateGraphRS","Invalid database data");
		return 41;

	}

	/// <summary>
	/// Same process as UpdateGraphRS for an in-memory table: fields are 0-based and rows are walked
	/// with TblMoveFirst and TblMoveNext on table IMDBDataSource. Pie charts read fields 0 and 1,
	/// XY series j fields 2j and 2j+1, and time and category series j field j+1 beside field 0.
	/// Returns 40, or 41 on the same conditions.
	/// </summary>
	public int UpdateGrahpIMDB(com.obrivia.IMDBObj imdbObj,int IMDBDataSource,string[] seriesName)
	{
		// Both the rendering info and the dataset start fresh, so a repeated update replaces the
		// data rather than adding to it.
		chartRenderingInfo=new org.jfree.chart.ChartRenderingInfo();
		resetDataset(chartType);
		if(chartType==Constants.PIE_CHART||chartType==Constants.PIE3D_CHART||chartType==Constants.RING_CHART)
		{
			HashMap mapURL=new HashMap();
			int ind=1;
			ArrayList labelList=new ArrayList();
			ArrayList valueList=new ArrayList();
			imdbObj.TblMoveFirst(IMDBDataSource,0);
			while(!imdbObj.Eof(IMDBDataSource,0))
			{
				// Checked on each row; an empty table adds no data and returns 40.
				if(imdbObj.TblNumField(IMDBDataSource)<2)
				{
					return 41;
				}
				com.obrivia.IDVariant val=imdbObj.Value(IMDBDataSource,0,0);
				com.obrivia.IDVariant val2=imdbObj.Value(IMDBDataSource,1,0);
				if(val.Value!=null&&val2.Value!=null)
				{
					double test=0; 
					if(Double.TryParse(""+val2.Value,out test))
					{
						
						labelList.Add(val.stringValue());
						valueList.Add(val2.dblValue());
						// Same URL format as the record set path, with series id S01 for every pie
						// section.
						string csClick= prefisso+(frameIndex<=9?"0":"")+frameIndex+"S01I"+ind;
						if(w.UseRD && w.ParamsObj().UseRD3)
							csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S01I"+ind+"');";
						mapURL.put(val.stringValue(),csClick);
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": invalid number");
					}
				}
				else
				{
					w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": value or label is NULL");
				}
				imdbObj.TblMoveNext(IMDBDataSource,0);
				ind++;
			}
			addPieData((string[])labelList.ToArray(typeof(string)),(double[])valueList.ToArray(typeof(double)));
			((CustomPieURLGenerator)urlGenerator).addURLs(mapURL);
			return 40;
		}
		if(chartType==Constants.XY_LINE_CHART || chartType==Constants.SCATTER_CHART)
		{
			// Field indexes start at 0 here, so series 0 reads X from field 0 and Y from field 1.
			int idIndex=0;
			for(int j=0;j<seriesName.Length;j++)
			{
				java.util.List urlList=new java.util.ArrayList();
				int ind=1;
				ArrayList listaX=new ArrayList();
				ArrayList listaY=new ArrayList();
				imdbObj.TblMoveFirst(IMDBDataSource,0);
				while(!imdbObj.Eof(IMDBDataSource,0))
				{
					com.obrivia.IDVariant val=imdbObj.Value(IMDBDataSource,idIndex,0);
					com.obrivia.IDVariant val2=imdbObj.Value(IMDBDataSource,idIndex+1,0);
					if(val2.Value!=null&&val.Value!=null)
					{
						double test=0;
						// Both numbers parse into the same variable; only the success of each
						// parse matters.
						if(Double.TryParse(""+val2.Value,out test) && Double.TryParse(""+val.Value,out test))
						{
							listaX.Add(val.dblValue());
							listaY.Add(val2.dblValue());
							string csClick= prefisso+(frameIndex<=9?"0":"")+frameIndex+"S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind;
							if(w.UseRD && w.ParamsObj().UseRD3)
								csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind+"');";
							urlList.add(csClick);
						}
						else
						{
							w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": invalid number");
						}
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": value or label is NULL");
					}
					ind++;
					// Esegue la prossima riga
					imdbObj.TblMoveNext(IMDBDataSource,0);
				}
				addXYSerie(j,seriesName[j],(double[])listaX.ToArray(typeof(double)),(double[]) listaY.ToArray(typeof(double)));
				idIndex=idIndex+2;
				if(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])
				{
					((CustomXYURLGenerator)urlGenerator).addURLSeries(urlList);
				}
				else
				{
					CustomXYURLGenerator cgen=new CustomXYURLGenerator();
					cgen.addURLSeries(urlList);
					SeriesURLGenerator[j]=cgen;
				}
			}
			return 40;
		}
		if(chartType==Constants.WEEK_CHART|| chartType==Constants.TIME_CHART)
		{
			// Field 0 holds the dates; series j reads field j+1.
			int idIndex=1;
			for(int j=0;j<seriesName.Length;j++)
			{
				java.util.List urlList=new java.util.ArrayList();
				int ind=1;
				ArrayList date=new ArrayList();
				ArrayList valoridata=new ArrayList();
				imdbObj.TblMoveFirst(IMDBDataSource,0);
				while(!imdbObj.Eof(IMDBDataSource,0))
				{
					com.obrivia.IDVariant valdate=imdbObj.Value(IMDBDataSource,0,0);
					com.obrivia.IDVariant val2=imdbObj.Value(IMDBDataSource,idIndex,0);
					if(val2.Value!=null&&valdate.Value!=null)
					{
						double test=0;
						System.DateTime testd=new System.DateTime();
						if(Double.TryParse(""+val2.Value,out test) && System.DateTime.TryParse(""+valdate.Value,out testd))
						{
							date.Add(valdate.dateValue());
							valoridata.Add(val2.dblValue());
							string csClick= prefisso+(frameIndex<=9?"0":"")+frameIndex+"S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind;
							if(w.UseRD && w.ParamsObj().UseRD3)
							{
								csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind+"');";
							}
							urlList.add(csClick);
						}
						else
						{
							w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": invalid number or date");
						}
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": value or label is NULL");
					}
					ind++;
					// Esegue la prossima riga
					imdbObj.TblMoveNext(IMDBDataSource,0);
				}
				addTimeSerie(j,seriesName[j],(int)timePeriod,(System.DateTime[])date.ToArray(typeof(System.DateTime)),(double[])valoridata.ToArray(typeof(double)));
				// Reorders the URLs to follow the time series items, as in the record set path.
				urlList=allineaURL(j,urlList,date);
				idIndex++;
				if(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])
				{
					((CustomXYURLGenerator)urlGenerator).addURLSeries(urlList);
				}
				else
				{
					CustomXYURLGenerator cgen=new CustomXYURLGenerator();
					cgen.addURLSeries(urlList);
					SeriesURLGenerator[j]=cgen;
				}
			}
			return 40;
		}
		if(chartType==Constants.AREA_CHART|| chartType==Constants.BAR_CHART|| chartType== Constants.BAR_CHART3D||chartType==Constants.LINE_CHART || chartType==Constants.RADAR_CHART)
		{
			// Field 0 holds the category labels; series j reads field j+1.
			int idIndex=1;
			Hashtable[] ValoriURL=new Hashtable[seriesName.Length];
			for(int j=0;j<seriesName.Length;j++)
			{
				Hashtable hashtabInner=new Hashtable();
				int ind=1;
				ArrayList serie=new ArrayList();
				ArrayList valoriserie=new ArrayList();
				imdbObj.TblMoveFirst(IMDBDataSource,0);
				while(!imdbObj.Eof(IMDBDataSource,0))
				{
					com.obrivia.IDVariant valserie=imdbObj.Value(IMDBDataSource,0,0);
					com.obrivia.IDVariant valyy=imdbObj.Value(IMDBDataSource,idIndex,0);
					if(valyy.Value!=null&&valserie.Value!=null)
					{
						double test=0;
						if(Double.TryParse(""+valyy.Value,out test))
						{
							serie.Add(valyy.dblValue());
							valoriserie.Add(valserie.stringValue());
							string csClick= ""+prefisso+(frameIndex<=9?"0":"")+frameIndex+"S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind;
							if(w.UseRD && w.ParamsObj().UseRD3)
							{
								csClick="javascript:RD3_DesktopManager.CallEventHandler('gra:"+frameIndex+":"+formIndex+"', 'OnGraphClick', null,'S"+((j+1)<=9?"0":"")+(j+1)+"I"+ind+"');";
							}
							hashtabInner[valserie.stringValue()]=csClick;
						}
						else
						{
							w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": invalid number");
						}
					}
					else
					{
						w.DTTObj.AddMsg(2,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Row "+ind+": value or label is NULL");
					}
					ind++;
					// Esegue la prossima riga
					imdbObj.TblMoveNext(IMDBDataSource,0);
				}
				addCategorySerie(j,seriesName[j],(double[])serie.ToArray(typeof(double)),(string[])valoriserie.ToArray(typeof(string)));
				idIndex++;
				ValoriURL[j]=hashtabInner;
			}
			// As in UpdateGraphRS, the main dataset's column keys fix the URL order of every main
			// series.
			List mainLabels=((DefaultCategoryDataset)data).getColumnKeys();
			for(int j=0;j<seriesName.Length;j++)
			{
				List distinctLabels=(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])?mainLabels:((DefaultCategoryDataset)SeriesDataset[j]).getColumnKeys();
				java.util.ArrayList urlserie=new java.util.ArrayList();
				for(int i=0;i<distinctLabels.size();i++)
				{
				
					if(ValoriURL[j][distinctLabels.get(i).ToString()]==null)
					{
						urlserie.add("");
					}
					else
					{
						string mapcur=ValoriURL[j][distinctLabels.get(i).ToString()].ToString();

						urlserie.add(mapcur);
					}
				}
				if(SeriesGraphTypes[j]==-1 && !SerieDoppioAsse[j])
				{
					((CustomCategoryURLGenerator)urlGenerator).addURLSeries(urlserie);
				}
				else
				{
					CustomCategoryURLGenerator cgen=new CustomCategoryURLGenerator();
					cgen.addURLSeries(urlserie);
					SeriesURLGenerator[j]=cgen;
				}
			}
			return 40;

		}
		// Reached only for a chart type none of the branches handles.
		w.DTTObj.AddMsg(1,"",100,"GraphDesignerJFreeChart::UpdateGraphIMDB","Invalid IMDB data");
		return 41;

	}
}
