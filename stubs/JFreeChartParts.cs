// Stands in for JFreeChart's label, tooltip and URL generators (org.jfree.chart.labels, .urls) and its
// axes (org.jfree.chart.axis) as called by GraphDesignerJfreechart.cs; used by the plain renderer of
// JFreeChart.cs / JFreeChartPlot.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using org.jfree.data.category;
using org.jfree.data.general;
using org.jfree.data.xy;

namespace org.jfree.chart.urls
{
	public interface CategoryURLGenerator { string generateURL(CategoryDataset dataset, int series, int category); }
	public interface XYURLGenerator { string generateURL(XYDataset dataset, int series, int item); }
	public interface PieURLGenerator { string generateURL(PieDataset dataset, string key, int pieIndex); }

	/// <summary>One list of URLs per series, by item position.</summary>
	public class CustomCategoryURLGenerator : CategoryURLGenerator
	{
		private readonly List<java.util.List> urlSeries = new List<java.util.List>();
		public void addURLSeries(java.util.List urls) { urlSeries.Add(urls); }
		public string generateURL(CategoryDataset dataset, int series, int category)
		{
			if (series < urlSeries.Count && urlSeries[series] != null && category < urlSeries[series].size())
				return (string)urlSeries[series].get(category);
			return null;
		}
	}

	public class CustomXYURLGenerator : XYURLGenerator
	{
		private readonly List<java.util.List> urlSeries = new List<java.util.List>();
		public void addURLSeries(java.util.List urls) { urlSeries.Add(urls); }
		public string generateURL(XYDataset dataset, int series, int item)
		{
			if (series < urlSeries.Count && urlSeries[series] != null && item < urlSeries[series].size())
				return (string)urlSeries[series].get(item);
			return null;
		}
	}

	/// <summary>One map (section key to URL) per pie.</summary>
	public class CustomPieURLGenerator : PieURLGenerator
	{
		private readonly List<java.util.Map> urls = new List<java.util.Map>();
		public void addURLs(java.util.Map m) { urls.Add(m); }
		public string generateURL(PieDataset dataset, string key, int pieIndex)
		{
			return pieIndex < urls.Count ? (string)urls[pieIndex].get(key) : null;
		}
	}
}

namespace org.jfree.chart.labels
{
	public interface CategoryToolTipGenerator { string generateToolTip(CategoryDataset dataset, int row, int column); }
	public interface CategoryItemLabelGenerator { string generateLabel(CategoryDataset dataset, int row, int column); }
	public interface XYToolTipGenerator { string generateToolTip(XYDataset dataset, int series, int item); }
	public interface XYItemLabelGenerator { string generateLabel(XYDataset dataset, int series, int item); }
	public interface PieSectionLabelGenerator { string generateSectionLabel(PieDataset dataset, int item); }
	public interface PieToolTipGenerator { string generateToolTip(PieDataset dataset, int item); }

	internal static class Fmt
	{
		internal static string Num(double d) { return d.ToString("#,##0.###", CultureInfo.CurrentCulture); }
	}

	/// <summary>"(series, category) = value".</summary>
	public class StandardCategoryToolTipGenerator : CategoryToolTipGenerator
	{
		public string generateToolTip(CategoryDataset d, int row, int column)
		{
			// A series with no value for the category shows as 0 in this stub, here and in the
			// item label below. JFreeChart's generators show their null-value string, "-" by
			// default.
			return "(" + d.getRowKey(row) + ", " + d.getColumnKey(column) + ") = " + Fmt.Num(d.getValue(row, column) ?? 0);
		}
	}

	/// <summary>The value.</summary>
	public class StandardCategoryItemLabelGenerator : CategoryItemLabelGenerator
	{
		public string generateLabel(CategoryDataset d, int row, int column) { return Fmt.Num(d.getValue(row, column) ?? 0); }
	}

	/// <summary>"series: (x, y)", x as a date for the time-series instance.</summary>
	public class StandardXYToolTipGenerator : XYToolTipGenerator
	{
		private readonly bool dates;
		public StandardXYToolTipGenerator() { }
		private StandardXYToolTipGenerator(bool dates) { this.dates = dates; }
		public static StandardXYToolTipGenerator getTimeSeriesInstance() { return new StandardXYToolTipGenerator(true); }
		public string generateToolTip(XYDataset d, int series, int item)
		{
			double x = d.getXValue(series, item);
			// The time-series instance formats x as a date only. JFreeChart's uses
			// DateFormat.getInstance(), which gives a short date with a time.
			string xs = dates ? org.jfree.chart.axis.DateAxis.ToDate(x).ToString("d-MMM-yyyy", CultureInfo.CurrentCulture) : Fmt.Num(x);
			return d.getSeriesKey(series) + ": (" + xs + ", " + Fmt.Num(d.getYValue(series, item)) + ")";
		}
	}

	public class StandardXYItemLabelGenerator : XYItemLabelGenerator
	{
		public string generateLabel(XYDataset d, int series, int item) { return Fmt.Num(d.getYValue(series, item)); }
	}

	/// <summary>Format with {0} key, {1} value, {2} percent of the total.</summary>
	public class StandardPieSectionLabelGenerator : PieSectionLabelGenerator, PieToolTipGenerator
	{
		private readonly string format;
		private readonly java.text.NumberFormat numberFormat, percentFormat;
		public StandardPieSectionLabelGenerator(string labelFormat) : this(labelFormat, java.text.NumberFormat.getNumberInstance(), java.text.NumberFormat.getPercentInstance()) { }
		public StandardPieSectionLabelGenerator(string labelFormat, java.text.NumberFormat numberFormat, java.text.NumberFormat percentFormat)
		{
			format = labelFormat; this.numberFormat = numberFormat; this.percentFormat = percentFormat;
		}
		public string generateSectionLabel(PieDataset d, int item)
		{
			double total = 0;
			for (int i = 0; i < d.getItemCount(); i++) total += Math.Max(d.getValue(i), 0);
			double v = d.getValue(item);
			// Only {0}, {1} and {2} are replaced, by plain text substitution. JFreeChart formats
			// with java.text.MessageFormat, which also fills {3} with the total and handles
			// quoting and format types.
			return format.Replace("{0}", d.getKey(item)).Replace("{1}", numberFormat.format(v)).Replace("{2}", percentFormat.format(total > 0 ? v / total : 0));
		}
		public string generateToolTip(PieDataset d, int item) { return generateSectionLabel(d, item); }
	}

	/// <summary>"key: (value, percent)".</summary>
	public class StandardPieToolTipGenerator : StandardPieSectionLabelGenerator
	{
		public StandardPieToolTipGenerator() : base("{0}: ({1}, {2})") { }
	}
}

namespace org.jfree.chart.axis
{
	public sealed class CategoryLabelPositions
	{
		/// <summary>
		/// Only these two positions exist in this stub; JFreeChart also offers UP_45, DOWN_45 and
		/// DOWN_90.
		/// </summary>
		public static readonly CategoryLabelPositions STANDARD = new CategoryLabelPositions(), UP_90 = new CategoryLabelPositions();
	}

	/// <summary>What every axis keeps: label, fonts, paints, line and visibility.</summary>
	public abstract class Axis
	{
		internal string label;
		internal System.Drawing.Font labelFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 12, System.Drawing.GraphicsUnit.Pixel);
		internal System.Drawing.Font tickLabelFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10, System.Drawing.GraphicsUnit.Pixel);
		internal java.awt.Paint labelPaint = System.Drawing.Color.Black, tickLabelPaint = System.Drawing.Color.DimGray, axisLinePaint = System.Drawing.Color.Gray;
		internal java.awt.BasicStroke axisLineStroke = new java.awt.BasicStroke(1);
		internal bool visible = true;
		protected Axis(string label) { this.label = label; }
		public void setLabel(string l) { label = l; }
		public void setLabelFont(java.awt.Font f) { labelFont = f.f; }
		public void setLabelPaint(java.awt.Paint p) { labelPaint = p; }
		public void setTickLabelFont(java.awt.Font f) { tickLabelFont = f.f; }
		public void setTickLabelPaint(java.awt.Paint p) { tickLabelPaint = p; }
		public void setAxisLinePaint(java.awt.Paint p) { axisLinePaint = p; }
		public void setAxisLineStroke(java.awt.BasicStroke s) { axisLineStroke = s; }
		public void setVisible(bool v) { visible = v; }
	}

	public class CategoryAxis : Axis
	{
		internal CategoryLabelPositions positions = CategoryLabelPositions.STANDARD;
		public CategoryAxis(string label) : base(label) { }
		public void setCategoryLabelPositions(CategoryLabelPositions p) { positions = p; }
	}

	public abstract class ValueAxis : Axis
	{
		internal bool autoRange = true, verticalTickLabels;
		internal bool autoRangeIncludesZero = true;
		private double lower, upper = 1;
		protected ValueAxis(string label) : base(label) { }
		/// <summary>
		/// Any bounds are accepted here, and resolve then shows lower to lower + 1 when upper is
		/// not above lower. JFreeChart throws IllegalArgumentException for a range whose length is
		/// not positive.
		/// </summary>
		public void setRange(double lower, double upper) { autoRange = false; this.lower = lower; this.upper = upper; }
		public void setAutoRange(bool auto) { autoRange = auto; }
		public void setVerticalTickLabels(bool flag) { verticalTickLabels = flag; }

		/// <summary>The range shown for data from min to max: the fixed range, or the data's with a margin.</summary>
		internal org.jfree.data.Range resolve(double min, double max)
		{
			if (!autoRange) return new org.jfree.data.Range(lower, upper > lower ? upper : lower + 1);
			if (min > max) { min = 0; max = 1; }
			if (autoRangeIncludesZero) { min = Math.Min(min, 0); max = Math.Max(max, 0); }
			if (max - min < 1e-12) { double d = Math.Abs(max) > 0 ? Math.Abs(max) * 0.1 : 1; min -= d; max += d; }
			double m = (max - min) * 0.05;
			return new org.jfree.data.Range(autoRangeIncludesZero && min == 0 ? 0 : min - m, autoRangeIncludesZero && max == 0 ? 0 : max + m);
		}

		/// <summary>Tick values at a round step, about one per 50 pixels.</summary>
		internal virtual List<double> ticks(org.jfree.data.Range r, float pixels)
		{
			double raw = r.getLength() / Math.Max(2, Math.Floor(pixels / 50));
			double exp = Math.Pow(10, Math.Floor(Math.Log10(raw))), f = raw / exp;
			double step = (f < 1.5 ? 1 : f < 3 ? 2 : f < 7 ? 5 : 10) * exp;
			List<double> l = new List<double>();
			for (double v = Math.Ceiling(r.Lower / step) * step; v <= r.Upper + step * 1e-9 && l.Count < 200; v += step)
				l.Add(Math.Abs(v) < step * 1e-9 ? 0 : v);
			return l;
		}

		internal virtual string tickLabel(double v, List<double> ticks) { return v.ToString("#,##0.########", CultureInfo.CurrentCulture); }
	}

	public class NumberAxis : ValueAxis
	{
		public NumberAxis() : base(null) { }
		public NumberAxis(string label) : base(label) { }
	}

	/// <summary>A value axis over milliseconds since 1970, labelled with dates.</summary>
	public class DateAxis : ValueAxis
	{
		public DateAxis(string label) : base(label) { autoRangeIncludesZero = false; }
		internal static DateTime ToDate(double ms) { return new DateTime(org.jfree.data.time.RegularTimePeriod.Epoch + (long)(ms * 10000)); }

		internal override List<double> ticks(org.jfree.data.Range r, float pixels)
		{
			double day = 86400000.0, raw = r.getLength() / Math.Max(2, Math.Floor(pixels / 70));
			double[] steps = { 60000, 300000, 900000, 3600000, 6 * 3600000.0, day, 7 * day, 30.4375 * day, 91.3 * day, 365.25 * day };
			double step = Array.Find(steps, s => s >= raw);
			if (step == 0) step = Math.Ceiling(raw / (365.25 * day)) * 365.25 * day;
			List<double> l = new List<double>();
			for (double v = Math.Ceiling(r.Lower / step) * step; v <= r.Upper && l.Count < 200; v += step) l.Add(v);
			return l;
		}

		internal override string tickLabel(double v, List<double> ticks)
		{
			double span = ticks.Count > 1 ? ticks[1] - ticks[0] : 86400000.0;
			return ToDate(v).ToString(span < 86400000.0 ? "HH:mm" : span < 28 * 86400000.0 ? "d-MMM" : span < 365 * 86400000.0 ? "MMM-yyyy" : "yyyy", CultureInfo.CurrentCulture);
		}
	}
}
