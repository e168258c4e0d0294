/*
 * Declares the contract a chart component exposes to the rest of the program. Most members come in
 * get and set pairs that hold chart settings: type, title, axes, grids, legend, labels, per-series
 * options, colors, ranges and output format. The interface itself imposes no call order. Output
 * comes from Render or from the two drawGraph overloads, which take a data source and dimensions.
 */
namespace com.obrivia.ids
{
    public interface IAGraphLibrary
    {
        /// <summary>
        /// The three activateAutoRange calls pair with the AutoRangeX, AutoRangeY and
        /// AutoRangeDualY queries. Explicit limits are set with setRangeX, setRangeY and
        /// setRangeDualY, each taking a minimum then a maximum, and are read back through the
        /// minValue and maxValue getters.
        /// </summary>
        void activateAutoRangeX();
        void activateAutoRangeY();
        void activateAutoRangeDualY();
        bool AutoRangeX();
        bool AutoRangeY();
        bool AutoRangeDualY();
        object getChartObject();
        int getChartType();
        int getChartTypeCode(string chartTypeName);
        bool getDualYAxisVisible();
        bool getBorderVisible();
        /// <summary>
        /// Explosion is stored per section, so getExplosion and setExplosion must be given the same
        /// section index to refer to the same value.
        /// </summary>
        double getExplosion(int section);
        string getGraphFile();
        string GraphOptions();
        bool getHyperlink();
        string getImageMap(string codice);
        bool getLegendVisible();
        int getLegendPosition();
        string getLabelXAxis();
        int getLabelOrientation();
        string getLabelYAxis();
        string getDualLabelYAxis();
        WebEntryPoint getMainFrm();
        double getAlpha();
        int getNumSeries();
        int getOrientation();
        int getOutputFormat();
        double getRingHole();
        bool getPercentVisible();
        bool getShowPoints();
        bool getShowValueLabel();
        /// <summary>
        /// Per-series settings are read and written by the integer index passed as Num or serieNum,
        /// so a getter and its setter must use the same index for the same series.
        /// </summary>
        string getSerieLabel(int Num);
        bool getSerieDualYAxis(int Num);
        int getSerieType(int Num);
        int getSerieVisualStyle(int Num);
        IDArray getSerieColors(int serieNum);
        bool getStackedChart();
        string getSubtitle();
        string getTitle();
        int getTimePeriod();
        bool getTooltipsVisible();
        int getVisualStyleChart();
        int getVisualStyleXAxis();
        int getVisualStyleYAxis();
        int getVisualStyleDualYAxis();
        bool getXAxisVisible();
        bool getXGridVisible();
        bool getYAxisVisible();
        bool getYGridVisible();
        int getVisualStylePieGraph();
        double maxValueDualY();
        double maxValueX();
        double maxValueY();
        double minValueDualY();
        double minValueX();
        double minValueY();
        /// <summary>
        /// Render takes a WebEntryPoint as an argument, separately from the one held through
        /// getMainFrm and setMainFrm.
        /// </summary>
        void Render(WebEntryPoint w, string GraphCode);
        void setAlpha(double alpha);
        void setBorderVisible(bool visibile);
        void setChartType(int tipo);
        void setExplosion(int section, double explosion);
        void setGraphFile(string gf);
        void setDualYAxisVisible(bool visible);
        void setHyperlink(bool cliccabile);
        void setLabelXAxis(string label);
        void setLabelOrientation(int orientation);
        void setLabelYAxis(string label);
        void setDualLabelYAxis(string label);
        void setLegendVisible(bool visibile);
        void setLegendPosition(int posizione);
        void setMainFrm(WebEntryPoint w);
        void setNumSeries(int Num);
        void setOrientation(int orientation);
        void setOutputFormat(int output);
        void setPercentVisible(bool visibile);
        void setRangeX(double minValue, double maxValue);
        void setRangeY(double minValue, double maxValue);
        void setRangeDualY(double minValue, double maxValue);
        void setRingHole(double holePerc);
        void setShowPoints(bool visibile);
        void setShowValueLabel(bool visibile);
        void setSerieLabel(int Num, string Label);
        void setSerieDualYAxis(int Num, bool @set);
        void setSerieType(int Num, int type);
        void setSerieVisualStyle(int Num, int visualStyle);
        void setSerieColors(int serieNum, IDArray colors);
        void setStackedChart(bool stacked);
        void setTitle(string titolo);
        void setTitleandSubtitle(string nome, string descrizione);
        void setTimePeriod(int timePeriod);
        void setTooltipsVisible(bool visibile);
        /// <summary>
        /// Takes a prefix string plus frame and form indexes.
        /// </summary>
        void setUrlString(string prefisso, int frameIndex, int formIndex);
        void setVisualStyleChart(int visualStyle);
        void setVisualStyleXAxis(int visualStyle);
        void setVisualStyleYAxis(int visualStyle);
        void setVisualStyleDualYAxis(int visualStyle);
        void setVisualStylePieGraph(int style);
        void setXAxisVisible(bool visibile);
        void setXGridVisible(bool visibile);
        void setYAxisVisible(bool visibile);
        void setYGridVisible(bool visibile);
        /// <summary>
        /// One overload reads rows from an IDCachedRowSet. The other reads from an IMDBObj, with an
        /// integer dataSource choosing the source. Both take width, height and format and return an
        /// int.
        /// </summary>
        int drawGraph(IDCachedRowSet RS, int width, int height, int formato);
        int drawGraph(IMDBObj IMDB, int dataSource, int width, int height, int formato);
        /// <summary>
        /// Write counterpart of GraphOptions; both carry the options as a single string.
        /// </summary>
        void set_GraphOptions(string opt);
    }
}
