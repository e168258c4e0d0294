/*
 * Adapts a chart-library interface onto a GraphDesignerJFreeChart instance. Almost every setter
 * and getter forwards straight to a designer field or method, so the designer holds the real chart
 * state. The class keeps only a few values of its own: series labels, visual style indexes for
 * each series and chart part, the time period and the output file name. Visual style setters look
 * up attribute records through the WebEntryPoint passed to setMainFrm and turn their colors, fonts
 * and line widths into designer settings, so setMainFrm must come before them. setNumSeries sizes
 * every per-series array and must precede the 1-based series setters; drawGraph then pushes data
 * and renders to GraphFile, and Render writes the HTML that shows it.
 */
using System;
using System.IO;
using System.Web;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace com.obrivia.ids
{
	public class GraphLibraryJFreeChart : IAGraphLibrary
	{
	     /// <summary>
	     /// Win32 LoadLibrary, called only by the static constructor to load a native DLL by full
	     /// path; the returned handle is ignored.
	     /// </summary>
	     [DllImport("kernel32", SetLastError=true)]
	     private static extern IntPtr LoadLibrary(string lpFileName); 
	
		/// <summary>
		/// Each instance owns its own designer, which holds nearly all the chart settings these
		/// accessors read and write.
		/// </summary>
		public GraphLibraryJFreeChart()
		{
			designer = new GraphDesignerJFreeChart();
		}
		
		/// <summary>
		/// Runs once per AppDomain, before the type is first used. When Glb reports the J# runtime
		/// unavailable, it builds the full path of vjsnativ.dll in a framework folder next to the
		/// System directory and loads it into the process. Any exception is swallowed so type
		/// initialization still completes; a throw here would leave the class unusable behind a
		/// TypeInitializationException.
		/// </summary>
		static GraphLibraryJFreeChart() // module level initializer 
		{
			if(!Glb.IsJSharpAvailable())  // kludge to auto-preload JSharp native interop-jcom.dll if missing in system32 
			{
				try
				{
					// This is the System folder plus a relative ".." segment; GetFullPath on the
					// next line collapses it into an absolute directory.
					string tmp = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System),@"..\Microsoft.NET\Framework\v2.0.50727");
					tmp = System.IO.Path.GetFullPath(tmp);
					tmp = System.IO.Path.Combine(tmp,"vjsnativ.dll");
					// The library is loaded only if the file exists at that path.
					if(System.IO.File.Exists(tmp))
						LoadLibrary(tmp);
				}
				catch(System.Exception)
				{}
			}
		}

		private GraphDesignerJFreeChart designer;
		/// <summary>
		/// Output image path. setGraphFile appends an extension that matches the current output
		/// format, and an empty value makes Render write nothing.
		/// </summary>
		public string GraphFile = "";
		/// <summary>
		/// Source of visual style lookups and of relative URLs. It is null until setMainFrm runs,
		/// so any visual style setter given an index other than -1 depends on that call.
		/// </summary>
		private WebEntryPoint MainFrm;
		
		/// <summary>
		/// Series labels. Their length is the series count that getNumSeries reports and the bound
		/// the series setters check. Null until setNumSeries.
		/// </summary>
		internal string[] ColLabels = null;
		/// <summary>
		/// Stored here and copied onto the designer only inside drawGraph.
		/// </summary>
		private int timePeriod = 2;
		/// <summary>
		/// A 1-based series number Num maps to index Num - 1; -1 marks a series with no style
		/// applied.
		/// </summary>
		private int[] seriesVisualStyle;
		/// <summary>
		/// -1 means no style applied; each getter returns the last index passed, including -1.
		/// </summary>
		private int visualStyleGrafico = -1;
		private int visualStyleAsseX = -1;
		private int visualStyleAsseY = -1;
		private int visualStyleAsseYDuale = -1;
		private int visualStylePieGraph = -1;		
		
		public void setTitleandSubtitle(string nome, string descrizione)
		{
			designer.titolo = nome;
			designer.sottotitolo = descrizione;
		}
		
		public string getSubtitle()
		{
			return designer.sottotitolo;
		}
		
		public void setTitle(string titolo)
		{
			designer.titolo = titolo;
		}
		
		public string getTitle()
		{
			return designer.titolo;
		}
		
		public void setChartType(int tipo)
		{
			designer.setChartType(tipo);
		}
		
		public int getChartType()
		{
			return designer.chartType;
		}
		  
		public void setXAxisVisible(bool visibile)
		{
			designer.asseXVisibile = visibile;
		}
		
		public bool getXAxisVisible()
		{
			return designer.asseXVisibile;
		}
		
		public void setLabelXAxis(string label)
		{
			designer.asseX = label;
		}
		
		public string getLabelXAxis()
		{
			return designer.asseX;
		}
		
		public void setYAxisVisible(bool visibile)
		{
			designer.asseYVisibile = visibile;
		}
		
		public bool getYAxisVisible()
		{
			return designer.asseYVisibile;
		}
		
		public void setLabelYAxis(string label)
		{
			designer.asseY = label;
		}
		
		public string getLabelYAxis()
		{
			return designer.asseY;
		}
		
		public void setDualLabelYAxis(string label)
		{
			designer.dualAsseY = label;
		}
		
		public string getDualLabelYAxis()
		{
			return designer.dualAsseY;
		}
		
		public void setLegendVisible(bool visibile)
		{
			designer.legend = visibile;
		}
		
		public bool getLegendVisible()
		{
			return designer.legend;
		}
		
		public void setLegendPosition(int posizione)
		{
			designer.posizioneLegenda = posizione;
		}
		
		public int getLegendPosition()
		{
			return designer.posizioneLegenda;
		}
		
		public void setBorderVisible(bool visibile)
		{	
			designer.bordoVisibile = visibile;
		}
		
		public bool getBorderVisible()
		{
			return designer.bordoVisibile;
		}
		
		public void setLabelOrientation(int orientation)
		{
			designer.direzioneLabel = orientation;
		}
		
		public int getLabelOrientation()
		{
			return designer.direzioneLabel;
		}
		
		public void setStackedChart(bool stacked)
		{
			designer.stackedCharts = stacked;
		}
		
		public bool getStackedChart()
		{
			return designer.stackedCharts;
		}
		
		/// <summary>
		/// The designer takes a float, so any precision beyond float is lost in the cast.
		/// </summary>
		public void setAlpha(double alpha)
		{
			designer.setTrasparenza((float)alpha);
		}
		
		public double getAlpha()
		{
			return designer.alpha;
		}
		
		public void setUrlString(string prefisso, int frameIndex, int formIndex)
		{
			designer.setUrlString(prefisso, frameIndex, formIndex);
		}
		
		public void setHyperlink(bool cliccabile)
		{
			designer.hyperlink = cliccabile;
		}
		
		public bool getHyperlink()
		{
			return designer.hyperlink;
		}
		
		public void setTooltipsVisible(bool visibile)
		{
			designer.tooltips = visibile;
		}
		
		public bool getTooltipsVisible()
		{
			return designer.tooltips;
		}
		
		public void setOutputFormat(int output)
		{
			designer.formato = output;
		}
		
		public int getOutputFormat()
		{
			return designer.formato;
		}
		
		public void setShowPoints(bool visibile)
		{
			designer.mostraShapes = visibile;
		}
		
		public bool getShowPoints()
		{
			return designer.mostraShapes;
		}
		
		public void setOrientation(int orientation)
		{
			designer.orientation = orientation;
		}
		
		public int getOrientation()
		{
			return designer.orientation;
		}
		
		public void setPercentVisible(bool visibile)
		{
			designer.mostraPercentuale = visibile;
		}
		
		public bool getPercentVisible()
		{
			return designer.mostraPercentuale;
		}
		
		public void activateAutoRangeX()
		{
			designer.activateAutoRangeX();
		}
		
		public bool AutoRangeX()
		{
			return designer.autorangeX;
		}
		
		public void activateAutoRangeY()
		{
			designer.activateAutoRangeY();
		}
		
		public bool AutoRangeY()
		{
			return designer.autorangeY;
		}
		
		public void activateAutoRangeDualY()
		{
			designer.activateAutoRangeDualY();
		}
		
		public bool AutoRangeDualY()
		{
			return designer.dualAutorangeY;
		}
		
		public void setRangeX(double minValue, double maxValue)
		{
			designer.setRangeX(minValue, maxValue);
		}
		
		public double maxValueX()
		{
			return designer.maxValueX;
		}
		
		public double minValueX()
		{
			return designer.minValueX;
		}
		
		public void setRangeY(double minValue, double maxValue)
		{
			designer.setRangeY(minValue, maxValue);
		}
		
		public double maxValueY()
		{
			return designer.maxValueY;
		}
		
		public double minValueY()
		{
			return designer.minValueY;
		}
		
		public void setRangeDualY(double minValue, double maxValue)
		{
			designer.setRangeDualY(minValue, maxValue);
		}
		
		public double maxValueDualY()
		{
			return designer.dualMaxValueY;
		}
		
		public double minValueDualY()
		{
			return designer.dualMinValueY;
		}
		
		public void setShowValueLabel(bool visibile)
		{
			designer.globalMostraValori = visibile;
		}
		
		public bool getShowValueLabel()
		{
			return designer.globalMostraValori;
		}
		
		public void setXGridVisible(bool visibile)
		{
			designer.showGrigliaX = visibile;
		}
		
		public bool getXGridVisible()
		{
			return designer.showGrigliaX;
		}
		
		public void setYGridVisible(bool visibile)
		{
			designer.showGrigliaY = visibile;
		}
		
		public bool getYGridVisible()
		{
			return designer.showGrigliaY;
		}
		
		public void setTimePeriod(int TimePeriod) 
		{
			timePeriod = TimePeriod;
		}
		
		public int getTimePeriod() 
		{
			return timePeriod;
		}
		
		public object getChartObject()
		{
			return designer.getChart();
		}

		
		// ------------------ Image Control public Methods ------------------

		public string getImageMap(string codice)
		{
			return designer.getImageMap(codice);
		}
		
		/// <summary>
		/// Passing -1 only records the index, and the axis fonts and colors set by an earlier style
		/// stay as they were. Any other index fetches the record from MainFrm's style list and
		/// applies it.
		/// </summary>
		public void setVisualStyleXAxis(int visualStyle)
		{
			if(visualStyle == -1)
			{
				visualStyleAsseX = visualStyle;
			}
			else
			{
				
				VisAttrObj vao = MainFrm.VisualStyleList.VisualAttribute(visualStyle);
				// Color slot 19 wins when it is set; -1 there makes the axis label color fall back
				// to slot 3.
				if(vao.Color(19) == -1)
				{
					designer.asseXColoreCaratteri = AGraph.getColor( vao.Color(3));
				}
				else
				{
					designer.asseXColoreCaratteri = AGraph.getColor( vao.Color(19) );	
				}
				
				designer.asseXFont = AGraph.getFont( vao.Font(6) );
				designer.ValueAsseXFont = AGraph.getFont( vao.Font(1) );
				designer.ValueAsseXColor = AGraph.getColor( vao.Color(1) );
			
				visualStyleAsseX = visualStyle;
			}
		}
		
		public int getVisualStyleXAxis()
		{
			return visualStyleAsseX;
		}
		
		/// <summary>
		/// Same mapping as setVisualStyleXAxis, written to the Y axis fields.
		/// </summary>
		public void setVisualStyleYAxis(int visualStyle)
		{
			if(visualStyle == -1)
			{
				visualStyleAsseY = visualStyle;
			}	
			else
			{
				VisAttrObj vao = MainFrm.VisualStyleList.VisualAttribute(visualStyle);
				if(vao.Color(19) == -1)
				{
					designer.asseYColoreCaratteri = AGraph.getColor( vao.Color(3));
				}
				else
				{
					designer.asseYColoreCaratteri = AGraph.getColor( vao.Color(19) );	
				}
				
				designer.asseYFont = AGraph.getFont( vao.Font(6) );
				designer.ValueAsseYFont = AGraph.getFont( vao.Font(1) );
				designer.ValueAsseYColor = AGraph.getColor( vao.Color(1) );
				
				visualStyleAsseY = visualStyle;
			}
		}
		
		public int getVisualStyleYAxis()
		{
			return visualStyleAsseY;
		}
		
		/// <summary>
		/// Same mapping again, written to the designer's dual Y axis fields.
		/// </summary>
		public void setVisualStyleDualYAxis(int visualStyle)
		{
			if(visualStyle == -1)
			{
				visualStyleAsseYDuale = visualStyle;
			}	
			else
			{
			
				VisAttrObj vao = MainFrm.VisualStyleList.VisualAttribute(visualStyle);
				
				if(vao.Color(19) == -1)
				{
					designer.dualAsseYColoreCaratteri = AGraph.getColor( vao.Color(3));
				}
				else
				{
					designer.dualAsseYColoreCaratteri = AGraph.getColor( vao.Color(19) );	
				}
				
				designer.dualAsseYFont = AGraph.getFont( vao.Font(6) );
				designer.dualValueAsseYFont = AGraph.getFont( vao.Font(1) );
				designer.dualValueAsseYColor = AGraph.getColor( vao.Color(1) );
					
				visualStyleAsseYDuale = visualStyle;
				
			}

		}
		
		public int getVisualStyleDualYAxis()
		{
			return visualStyleAsseYDuale;
		}

		
		/// <summary>
		/// Applies the style to the chart as a whole: plot and outer backgrounds with optional
		/// gradients, border, title, legend, grid lines, axis lines and the value-label switch. It
		/// overwrites grid visibility and globalMostraValori. Calls to setXGridVisible,
		/// setYGridVisible or setShowValueLabel made before it can be undone, while calls made
		/// after it win.
		/// </summary>
		public void setVisualStyleChart(int visualStyle)
		{
			if(visualStyle == -1)
			{
				visualStyleGrafico = visualStyle;
			}
			else
			{
				VisAttrObj vao = MainFrm.VisualStyleList.VisualAttribute(visualStyle);
				
				//controllo se trasparenza e' attiva   visualStyle.Opacity
				
				int opacity = (int)(2.55f * vao.Opacity(6));
					
				// Opacity is the style's value scaled by 2.55 and truncated, so 100 gives 255 and
				// 50 gives 127. The result becomes the alpha of the background color.
				designer.coloreSfondo = AGraph.getColor( vao.Color(6), (int)opacity );
				
				// GradDir 1 clears the end color so no gradient is drawn, and 2 and 3 set an end
				// color with direction 0 or 1. Any other value leaves the previous end color and
				// direction in place.
				if(vao.GradDir(6) == 1) // non c'e' gradiente
				{
					designer.coloreEndSfondo = System.Drawing.Color.Empty;
				}
				if(vao.GradDir(6) == 2) // gradiente orizzontale
				{
					designer.coloreEndSfondo = AGraph.getColor( vao.GradCol(6) );
					designer.direzioneGradienteSfondo = 0;
				}
				if(vao.GradDir(6) == 3) // gradiente verticale
				{
					designer.coloreEndSfondo = AGraph.getColor( vao.GradCol(6) );
					designer.direzioneGradienteSfondo = 1;
				}
				
				
				
				// The outer background uses the same three gradient cases, but its color is built
				// without an alpha value.
				designer.coloreSfondoEsterno = AGraph.getColor( vao.Color(7) );
								
				if(vao.GradDir(7) == 1) // non c'e' gradiente
				{
					designer.coloreSfondoEsternoEnd = System.Drawing.Color.Empty;
				}
				if(vao.GradDir(7) == 2) // gradiente orizzontale
				{
					designer.coloreSfondoEsternoEnd = AGraph.getColor( vao.GradCol(7) );
					designer.direzioneSfondoEsternoGradiente = 0;
				}
				if(vao.GradDir(7) == 3) // gradiente verticale
				{
					designer.coloreSfondoEsternoEnd = AGraph.getColor( vao.GradCol(7) );
					designer.direzioneSfondoEsternoGradiente = 1;
				}
				
				
				// Border type 1 hides the border. Any other type only sets the border color and
				// does not turn visibility back on.
				if(vao.BorderType(1) == 1) // non c'e' bordo
				{
					designer.setBordoVisibile(false);
				}
				else
				{
					designer.coloreBordo = AGraph.getColor( vao.Color(11) );
				
				}
				designer.titoloFont = AGraph.getFont( vao.Font(2) );
				
				// Alignment value 3 maps to 6 and 4 maps to 4; every other value gives 2.
				int ali = 2;
				int a = vao.Alignment(2);
				if(a == 3)
				{
					ali = 6;
				}
				if(a == 4)
				{
					ali = 4;
				}
				
				designer.setAllineamentoTitolo(ali);
				designer.titoloColor = AGraph.getColor( vao.Color(2) );
				
				designer.legendaFont = AGraph.getFont( vao.Font(3) );	
				designer.legendaColor = AGraph.getColor( vao.Color(3) );
				designer.legendaSfondo = AGraph.getColor( vao.Color(8) );
					
				// The index is recorded before the grid and axis settings below, so it is stored
				// even if a later step throws.
				visualStyleGrafico = visualStyle;
				
				
				// sfondo griglia
				
				if(vao.CBorColor(1) != -1)
				{
					// A border color of -1 in slot 1 hides the Y grid instead of coloring it; slot
					// 2 does the same for the X grid.
					designer.grigliaColorY = AGraph.getColor( vao.CBorColor(1) );
				}
				else
				{
					designer.showGrigliaY = false;
				}	
				
				if(vao.CBorColor(2) != -1)
				{
					designer.grigliaColorX = AGraph.getColor( vao.CBorColor(2) );
				}
				else
				{
					designer.showGrigliaX = false;
				}
				
				designer.ColoreAsseX = AGraph.getColor( vao.CBorColor(3) );
				designer.ColoreAsseY = AGraph.getColor( vao.CBorColor(4) );

				designer.stileLineaGrigliaX = vao.CBorType(2);
				// The width is divided by 4 and then converted from points to pixels at 96 per
				// inch: 8 gives 2, and 2 / 72 * 96 gives about 2.67.
				designer.spessoreLineaGrigliaX = (float)(vao.CBorWidth(2)/4f/72f*96f); //spessore point
				designer.stileLineaGrigliaY = vao.CBorType(1);
				designer.spessoreLineaGrigliaY = (float)(vao.CBorWidth(1)/4f/72f*96f); //spessore point
				designer.stileLineaAsseX = vao.CBorType(3);
				designer.spessoreLineaAsseX = (float)(vao.CBorWidth(3)/4f/72f*96f); //spessore point
				designer.stileLineaAsseY = vao.CBorType(4);
				designer.spessoreLineaAsseY = (float)(vao.CBorWidth(4)/4f/72f*96f); //spessore point
				
				// Flag bit 0x00020000 turns on value labels for the whole chart, and a clear bit
				// turns them off, replacing any earlier setShowValueLabel choice.
				if((vao.Flags() & 0x00020000) > 0)
					designer.globalMostraValori = true;
				else
					designer.globalMostraValori = false;
				
			}
		}
		
		public int getVisualStyleChart()
		{
			return visualStyleGrafico;
		}
		
		/// <summary>
		/// The colors are accepted and ignored; getSerieColors returns null for every series.
		/// </summary>
		public void setSerieColors(int serieNum, IDArray colors)
		{}
		
		public IDArray getSerieColors(int serieNum)
		{ return null; }

		/// <summary>
		/// Ring hole settings are ignored and read back as -1. Both methods are virtual, so a
		/// subclass can supply them.
		/// </summary>
		public virtual void setRingHole(double holePerc) {}
		
		public virtual double getRingHole()  {	return -1;	}
		
		/// <summary>
		/// Pie labels take their font, color and background from font slot 3 and color slots 3 and
		/// 8; -1 only records the index.
		/// </summary>
		public void setVisualStylePieGraph(int visualStyle)
		{
			
			if(visualStyle == -1)
			{
				visualStylePieGraph = visualStyle;
			}
			else
			{
				VisAttrObj vao = MainFrm.VisualStyleList.VisualAttribute(visualStyle);
				
				designer.setPieLabel( AGraph.getFont(vao.Font(3)),
							AGraph.getColor( vao.Color(3)),
							AGraph.getColor( vao.Color(8)) );
				
				visualStylePieGraph = visualStyle;
				
			}
			
		}
		
		public int getVisualStylePieGraph()
		{
			return visualStylePieGraph;
		}

		/// <summary>
		/// Num is 1-based and indexes arrays sized by setNumSeries, so it must lie between 1 and
		/// the series count.
		/// </summary>
		public void setSerieVisualStyle(int Num, int visualStyle)
		{
			if(visualStyle == -1)
			{
				seriesVisualStyle[ Num -1 ] = visualStyle;
			}
			else
			{	

				VisAttrObj vao = MainFrm.VisualStyleList.VisualAttribute(visualStyle);
				
				// Fill color follows the same gradient cases as the backgrounds. 1 gives a plain
				// color; 2 and 3 give a gradient toward the style's gradient color, with direction
				// 0 or 1.
				if(vao.GradDir(4) == 1) // non c'e' gradiente
				{
					((GraphDesignerJFreeChart)designer).setSerieColor(Num -1, AGraph.getColor( vao.Color(4) ));
				}
				if(vao.GradDir(4) == 2) // gradiente orizzontale
					((GraphDesignerJFreeChart)designer).setSerieColor(Num -1, AGraph.getColor( vao.Color(4) ), 
						AGraph.getColor( vao.GradCol(4) ), 0, 400);
				
				if(vao.GradDir(4) == 3) // gradiente verticale
					((GraphDesignerJFreeChart)designer).setSerieColor(Num -1, AGraph.getColor( vao.Color(4) ), 
						AGraph.getColor( vao.GradCol(4) ), 1, 400);
				
				// Each per-series dictionary entry is added on first use and replaced after that,
				// so applying a style twice to one series does not throw on a duplicate key.
				if(!((GraphDesignerJFreeChart)designer).seriesLineStyle.ContainsKey(Num -1) )
				{
					((GraphDesignerJFreeChart)designer).seriesLineStyle.Add(Num -1, vao.CBorType(1));
				}
				else
				{
					((GraphDesignerJFreeChart)designer).seriesLineStyle[Num -1] = vao.CBorType(1);
				}
				
				if(!((GraphDesignerJFreeChart)designer).seriesLineWidth.ContainsKey(Num -1) )
				{
					((GraphDesignerJFreeChart)designer).seriesLineWidth.Add(Num -1, (float)(vao.CBorWidth(1)/4/72f*96f));
				}
				else
				{
					((GraphDesignerJFreeChart)designer).seriesLineWidth[Num -1] = (float)(vao.CBorWidth(1)/4/72f*96f);
				}
				
				if(!((GraphDesignerJFreeChart)designer).seriesValueColor.ContainsKey(Num -1) )
				{
					((GraphDesignerJFreeChart)designer).seriesValueColor.Add(Num -1, AGraph.getColor( vao.Color(1)));
				}
				else
				{
					((GraphDesignerJFreeChart)designer).seriesValueColor[Num -1] = AGraph.getColor( vao.Color(1) );
				}
				
				if(!((GraphDesignerJFreeChart)designer).seriesValueFont.ContainsKey(Num -1) )
				{
					((GraphDesignerJFreeChart)designer).seriesValueFont.Add(Num -1, AGraph.getFont(vao.Font(1) ));
				}
				else
				{
					((GraphDesignerJFreeChart)designer).seriesValueFont[Num -1] = AGraph.getFont( vao.Font(1) );
				}
				
				if(!((GraphDesignerJFreeChart)designer).seriesBorderColor.ContainsKey(Num -1) )
				{
					((GraphDesignerJFreeChart)designer).seriesBorderColor.Add(Num -1, AGraph.getColor(vao.CBorColor(1)));
				}
				else
				{
					((GraphDesignerJFreeChart)designer).seriesBorderColor[Num -1] = AGraph.getColor(vao.CBorColor(1) );
				}
				
				seriesVisualStyle[ Num -1 ] = visualStyle;
				
				// The series value-label flag becomes 1 or 0 from the same bit that
				// setVisualStyleChart reads; setNumSeries fills it with -1 before any style is
				// applied.
				if((vao.Flags() & 0x00020000) > 0)
					designer.mostraValori[Num-1] = 1;
				else
					designer.mostraValori[Num-1] = 0;
			
			}

		}
		
		public int getSerieVisualStyle(int Num)
		{
			return seriesVisualStyle[ Num -1 ];
		}
		
		/// <summary>
		/// The format and time period must reach the designer before the dataset is built and
		/// drawn. The image goes to GraphFile, whose extension was chosen from the format in effect
		/// when setGraphFile ran, not from the formato passed here.
		/// </summary>
		public int drawGraph(IDCachedRowSet RS, int width, int height, int formato)
		{
			designer.setOutputFormat(formato);
			designer.timePeriod = timePeriod;
			designer.UpdateGraphRS(RS, ColLabels);
			return designer.drawGraph(GraphFile, width, height);
		}
		
		/// <summary>
		/// Same sequence as the row set overload, but the data comes from IMDB and dataSource.
		/// </summary>
		public int drawGraph(IMDBObj IMDB, int dataSource, int width, int height, int formato)
		{
			designer.setOutputFormat(formato);
			designer.timePeriod = timePeriod;
			designer.UpdateGrahpIMDB(IMDB, dataSource, ColLabels);
			return designer.drawGraph(GraphFile, width, height);
		}
		
		/// <summary>
		/// Resizes all per-series state to Num entries. Labels, visual styles, series types, dual
		/// axis flags and value-label flags keep their old values for the first min(old, new)
		/// series and take defaults after that. Datasets, URL generators, renderers and series
		/// colors are always reset. Going from 3 to 5 series keeps series 1-3 and gives series 4-5
		/// an empty label, style -1, type -1, no dual axis and value flag -1; going from 5 to 2
		/// drops series 3-5.
		/// </summary>
		public void setNumSeries(int Num)
		{
			designer.numSeries =  Num;
			designer.seriesColor.Clear();
			
			string[] temp = ColLabels;
			ColLabels = new string[Num];
			for(int i = 0; i < Num; i++)
			{
				ColLabels[i] = "";
			}
			int[] temp2 = seriesVisualStyle;
			seriesVisualStyle = new int[Num];
			for(int i = 0; i < Num; i++)
			{
				seriesVisualStyle[i] = -1;
			}
			designer.SeriesDataset = new object[Num];
			for(int i = 0; i < Num; i++)
			{
				designer.SeriesDataset[i] = null;
			}
			designer.SeriesURLGenerator = new object[Num];
			for(int i = 0; i < Num; i++)
			{
				designer.SeriesURLGenerator[i] = null;
			}
			designer.SeriesRenderer =  new object[Num];
			for(int i = 0; i < Num; i++)
			{
				designer.SeriesRenderer[i] = null;
			}
			int[] temp5 = designer.SeriesGraphTypes;
			designer.SeriesGraphTypes = new int[Num];
			for(int i = 0; i < Num; i++)
			{
				designer.SeriesGraphTypes[i] = -1;
			}
			bool[] temp6 = designer.SerieDoppioAsse;
			designer.SerieDoppioAsse = new bool[Num];
			for(int i = 0; i < Num; i++)
			{
				designer.SerieDoppioAsse[i] = false;
			}
			int[] temp7 = designer.mostraValori;
			designer.mostraValori = new int[Num];
			for(int i = 0; i < Num; i++)
			{
				designer.mostraValori[i] = -1;
			}
			
			// vecchie serie ripristinate
			if(temp != null)
			{
				for(int i = 0; i < System.Math.Min(temp.Length,ColLabels.Length); i++)
				{
					ColLabels[i] = temp[i];
				}
			}
			
			if(temp2 != null)
			{
				for(int i = 0; i < System.Math.Min(temp2.Length,seriesVisualStyle.Length); i++)
				{
					seriesVisualStyle[i] = temp2[i];
				}
			}
			if(temp5 != null)
			{
				for(int i = 0; i < System.Math.Min(temp5.Length,designer.SeriesGraphTypes.Length); i++)
				{
					designer.SeriesGraphTypes[i] = temp5[i];
				}
			}
			if(temp6 != null)
			{
				for(int i = 0; i < System.Math.Min(temp6.Length,designer.SerieDoppioAsse.Length); i++)
				{
					designer.SerieDoppioAsse[i] = temp6[i];
				}
			}
			if(temp7 != null)
			{
				for(int i = 0; i < System.Math.Min(temp7.Length,designer.mostraValori.Length); i++)
				{
					designer.mostraValori[i] = temp7[i];
				}
			}
			
		}

		/// <summary>
		/// Returns 0 before setNumSeries, and the label count after it.
		/// </summary>
		public int getNumSeries()
		{
			if(ColLabels == null)
			{
				return 0;
			}
			return ColLabels.Length;
		}
		
		/// <summary>
		/// A Num out of range, or no series yet, makes the call a silent no-op. Num is 1-based, so
		/// 1 addresses ColLabels[0].
		/// </summary>
		public void setSerieLabel(int Num, string Label)
		{
			if(ColLabels == null)
				return;
			
			if(Num < 1 || Num > ColLabels.Length)
				return;
			ColLabels[Num - 1] = Label;
		}

		/// <summary>
		/// A Num above the count gives "". Num must be at least 1, and setNumSeries must have run.
		/// </summary>
		public string getSerieLabel(int Num)
		{
			if(Num > ColLabels.Length)
			{
				return "";
			}
			return ColLabels[Num - 1];
		}
		
		/// <summary>
		/// Same 1-based guard as setSerieLabel.
		/// </summary>
		public void setSerieType(int Num, int type)
		{
			if(ColLabels == null)
				return;
			
			if(Num < 1 || Num > ColLabels.Length)
				return;
			designer.SeriesGraphTypes[Num - 1] = type;
		}
		
		/// <summary>
		/// A Num above the count gives -1; otherwise the stored type is returned, which stays -1
		/// until setSerieType changes it.
		/// </summary>
		public int getSerieType(int Num)
		{
			if(Num > ColLabels.Length)
			{
				return -1;
			}
			return designer.SeriesGraphTypes[Num - 1];
		}
		
		/// <summary>
		/// Same 1-based guard as setSerieLabel.
		/// </summary>
		public void setSerieDualYAxis(int Num, bool set)
		{
			if(ColLabels == null)
				return;
			
			if(Num < 1 || Num > ColLabels.Length)
				return;
			designer.SerieDoppioAsse[Num - 1] = set;
		}
		
		/// <summary>
		/// A Num above the count gives false; otherwise the stored flag is returned.
		/// </summary>
		public bool getSerieDualYAxis(int Num)
		{
			if(Num > ColLabels.Length)
			{
				return false;
			}
			return designer.SerieDoppioAsse[Num -1];
		}
		
		public void setDualYAxisVisible(bool visible)
		{
			designer.dualAsseYVisibile = visible;
		}
		
		public bool getDualYAxisVisible()
		{
			return designer.dualAsseYVisibile; 
		}
		

		
		/// <summary>
		/// Section is 1-based and passed on as section - 1, and negative values are ignored.
		/// Section 0 calls the designer with -1 twice, first with 0 and then with the given
		/// explosion. Section 3 with 0.2 becomes setExplosion(2, 0.2).
		/// </summary>
		public void setExplosion(int section, double explosion)
		{
			if(section < 0)
				return;
			
			if(section == 0)
			{
				designer.setExplosion(-1, 0);
			}
			designer.setExplosion(section - 1, explosion);
		}
		
		public double getExplosion(int section)
		{ 
			return designer.getExplosion(section); 
		}
		
		/// <summary>
		/// The extension depends on designer.formato at the time of this call, so setOutputFormat
		/// should come first. With format 1, "chart" becomes "chart.png" and "chart.png" stays
		/// unchanged. Other format values and an empty name get no extension.
		/// </summary>
		public void setGraphFile(string gf)
		{
			GraphFile = gf;
			if(GraphFile.Length > 0)
			{
				if(designer.formato == 0 && ! GraphFile.EndsWith(".jpg"))
				{
					GraphFile = GraphFile + ".jpg";
				}
				
				if(designer.formato == 1 && ! GraphFile.EndsWith(".png"))
				{
					GraphFile = GraphFile + ".png";
				}
			}
		}
		
		public string getGraphFile()
		{
			return GraphFile;
		}
		
		/// <summary>
		/// The same entry point is also passed on to the designer.
		/// </summary>
		public void setMainFrm(WebEntryPoint wep)
		{
			MainFrm = wep;
			designer.setMainFrm(wep);
		}
		
		public WebEntryPoint getMainFrm()
		{
			return MainFrm;
		}
		

		/// <summary>
		/// Writes nothing when no file is set. The image URL is made relative through MainFrm,
		/// while the markup goes to w. With hyperlinks on, the img tag names GraphCode as its
		/// usemap and the designer's image map for that same code follows it, so the two names
		/// match.
		/// </summary>
		public void Render(WebEntryPoint w, string GraphCode)
		{
			if(GraphFile.Length == 0)
				return;
			string tmp = Glb.ToRelativeUrl(MainFrm, GraphFile);
			if(designer.hyperlink)
			{
				w.WriteStr("<img class=Graph src=\"" + tmp + "\" alt=\"\" usemap=\"#" + GraphCode + "\">");
				w.WriteStr(this.getImageMap(GraphCode));
			}
			else
				w.WriteStr("<img class=Graph src=\"" + tmp + "\" alt=\"\">");
		}

		/// <summary>
		/// No options string is supported: GraphOptions returns null, set_GraphOptions ignores its
		/// input and getChartTypeCode answers -1 for any name.
		/// </summary>
		public string GraphOptions()
		{
			return null;
		}

		public void set_GraphOptions(string opt)
		{
		}
		
		public int getChartTypeCode(string typeName)  { 	return -1; }
	}
}
