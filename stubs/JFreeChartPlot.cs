// Stands in for JFreeChart's plots (org.jfree.chart.plot) and renderers (org.jfree.chart.renderer.*)
// as called by GraphDesignerJfreechart.cs. They keep every setting handed to them and draw a plain
// picture with System.Drawing: category plots (bars, stacked bars, lines, areas), XY and time plots
// (lines, points, bars), pie and ring plots, spider-web plots; each item's area goes into the
// ChartRenderingInfo with its tooltip and URL.
using System;
using System.Collections.Generic;
using System.Linq;
using SD = System.Drawing;
using org.jfree.chart.axis;
using org.jfree.chart.entity;
using org.jfree.chart.labels;
using org.jfree.chart.urls;
using org.jfree.data;
using org.jfree.data.category;
using org.jfree.data.general;
using org.jfree.data.xy;
using org.jfree.chart.renderer.category;
using org.jfree.chart.renderer.xy;

namespace org.jfree.chart.plot
{
	public sealed class PlotOrientation
	{
		public static readonly PlotOrientation VERTICAL = new PlotOrientation(), HORIZONTAL = new PlotOrientation();
	}

	/// <summary>Hands out the default series colours in turn.</summary>
	public class DefaultDrawingSupplier
	{
		private static readonly int[] Palette = { 0xFF5555, 0x5555FF, 0x55FF55, 0xFFFF55, 0xFF55FF, 0x55FFFF, 0xFFAFAF, 0x808080, 0xC00000, 0x0000C0, 0x00C000, 0xC0C000, 0xC000C0, 0x00C0C0, 0x404040 };
		/// <summary>
		/// Only paints are handed out in this stub; JFreeChart's DefaultDrawingSupplier also hands
		/// out outline paints, strokes and shapes in sequence.
		/// </summary>
		private int next;
		internal java.awt.Paint getNextPaint() { return SD.Color.FromArgb(unchecked((int)0xFF000000) | Palette[next++ % Palette.Length]); }
	}

	public abstract class Plot
	{
		internal java.awt.Paint backgroundPaint = SD.Color.White, outlinePaint = SD.Color.Gray;
		internal float backgroundAlpha = 1f, foregroundAlpha = 1f;
		internal DefaultDrawingSupplier supplier = new DefaultDrawingSupplier();
		internal static readonly SD.Font Small = new SD.Font(SD.FontFamily.GenericSansSerif, 10, SD.GraphicsUnit.Pixel);

		public void setBackgroundPaint(java.awt.Paint p) { backgroundPaint = p; }
		public void setBackgroundAlpha(float a) { backgroundAlpha = a; }
		public void setForegroundAlpha(float a) { foregroundAlpha = a; }
		public void setOutlinePaint(java.awt.Paint p) { outlinePaint = p; }
		public void setDrawingSupplier(DefaultDrawingSupplier s) { supplier = s; }

		internal abstract void draw(SD.Graphics g, SD.RectangleF area, org.jfree.chart.ChartRenderingInfo info);
		/// <summary>Label and paint of each legend item, in drawing order.</summary>
		internal abstract List<KeyValuePair<string, java.awt.Paint>> getLegendItems();

		internal void fillBackground(SD.Graphics g, SD.RectangleF r)
		{
			if (backgroundPaint != null)
				using (SD.Brush b = backgroundPaint.ToBrush(r, backgroundAlpha)) g.FillRectangle(b, r);
		}
		internal void drawOutline(SD.Graphics g, SD.RectangleF r)
		{
			if (outlinePaint != null)
				using (SD.Pen p = new SD.Pen(outlinePaint.MainColor)) g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
		}
		internal static void text(SD.Graphics g, string s, SD.Font f, java.awt.Paint p, float x, float y, float ax, float ay, float angle = 0)
		{
			if (string.IsNullOrEmpty(s)) return;
			SD.SizeF sz = g.MeasureString(s, f);
			SD.Drawing2D.GraphicsState st = g.Save();
			g.TranslateTransform(x, y);
			if (angle != 0) g.RotateTransform(angle);
			using (SD.Brush b = new SD.SolidBrush(p.MainColor)) g.DrawString(s, f, b, -sz.Width * ax, -sz.Height * ay);
			g.Restore(st);
		}
	}

	/// <summary>Maps domain and range values into the data area, for either orientation.</summary>
	internal class Geom
	{
		internal SD.RectangleF data;
		internal bool horiz;
		internal double d0, d1;
		internal Dictionary<int, Range> ranges = new Dictionary<int, Range>();
		internal float D(double d) { double t = (d - d0) / (d1 - d0); return horiz ? (float)(data.Top + t * data.Height) : (float)(data.Left + t * data.Width); }
		internal float V(double v, int axis) { Range r = ranges[axis]; double t = (v - r.Lower) / r.getLength(); return horiz ? (float)(data.Left + t * data.Width) : (float)(data.Bottom - t * data.Height); }
		internal SD.PointF P(double d, double v, int axis) { float a = D(d), b = V(v, axis); return horiz ? new SD.PointF(b, a) : new SD.PointF(a, b); }
		internal SD.RectangleF R(double dA, double dB, double vA, double vB, int axis)
		{
			SD.PointF p1 = P(dA, vA, axis), p2 = P(dB, vB, axis);
			return SD.RectangleF.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
		}
	}

	/// <summary>What category and XY plots share: orientation, grid lines, range axes and the layout.</summary>
	public abstract class AxisPlot : Plot
	{
		internal PlotOrientation orientation = PlotOrientation.VERTICAL;
		internal java.awt.Paint domainGridlinePaint = SD.Color.LightGray, rangeGridlinePaint = SD.Color.LightGray;
		internal java.awt.BasicStroke domainGridlineStroke = new java.awt.BasicStroke(0.5f), rangeGridlineStroke = new java.awt.BasicStroke(0.5f);
		internal bool domainGridlinesVisible = true, rangeGridlinesVisible = true;
		internal readonly SortedDictionary<int, ValueAxis> rangeAxes = new SortedDictionary<int, ValueAxis>();
		private readonly Dictionary<int, int> datasetAxis = new Dictionary<int, int>();

		public void setOrientation(PlotOrientation o) { orientation = o; }
		public void setDomainGridlinePaint(java.awt.Paint p) { domainGridlinePaint = p; }
		public void setRangeGridlinePaint(java.awt.Paint p) { rangeGridlinePaint = p; }
		public void setDomainGridlineStroke(java.awt.BasicStroke s) { domainGridlineStroke = s; }
		public void setRangeGridlineStroke(java.awt.BasicStroke s) { rangeGridlineStroke = s; }
		public void setDomainGridlinesVisible(bool v) { domainGridlinesVisible = v; }
		public void setRangeGridlinesVisible(bool v) { rangeGridlinesVisible = v; }
		public ValueAxis getRangeAxis() { return rangeAxes[0]; }
		public void setRangeAxis(int index, ValueAxis axis) { rangeAxes[index] = axis; }
		public void mapDatasetToRangeAxis(int dataset, int axis) { datasetAxis[dataset] = axis; }
		internal int axisOf(int dataset) { int a; return datasetAxis.TryGetValue(dataset, out a) && rangeAxes.ContainsKey(a) ? a : 0; }

		/// <summary>Smallest and largest value drawn against each range axis.</summary>
		internal abstract Dictionary<int, double[]> dataRanges();
		internal abstract double[] domainRange();
		internal abstract float domainAxisSpace(SD.Graphics g);
		internal abstract IEnumerable<double> domainGridValues(Geom geom);
		internal abstract void drawDomainAxis(SD.Graphics g, Geom geom);
		internal abstract void renderAll(SD.Graphics g, Geom geom, org.jfree.chart.ChartRenderingInfo info);

		private float rangeAxisSpace(SD.Graphics g, ValueAxis a, Range r, float len)
		{
			if (!a.visible) return 4;
			List<double> t = a.ticks(r, len);
			float tick = 0;
			foreach (double v in t)
			{
				SD.SizeF s = g.MeasureString(a.tickLabel(v, t), a.tickLabelFont);
				tick = Math.Max(tick, orientation == PlotOrientation.VERTICAL ? s.Width : s.Height);
			}
			return tick + 8 + (string.IsNullOrEmpty(a.label) ? 0 : a.labelFont.GetHeight(g) + 4);
		}

		internal override void draw(SD.Graphics g, SD.RectangleF area, org.jfree.chart.ChartRenderingInfo info)
		{
			bool horiz = orientation == PlotOrientation.HORIZONTAL;
			Geom geom = new Geom { horiz = horiz };
			Dictionary<int, double[]> dr = dataRanges();
			foreach (KeyValuePair<int, ValueAxis> a in rangeAxes)
			{
				double[] mm = dr.ContainsKey(a.Key) ? dr[a.Key] : new[] { double.MaxValue, double.MinValue };
				geom.ranges[a.Key] = a.Value.resolve(mm[0], mm[1]);
			}
			double[] dom = domainRange();
			geom.d0 = dom[0]; geom.d1 = dom[1];
			float len = horiz ? area.Width : area.Height;
			float s0 = rangeAxisSpace(g, rangeAxes[0], geom.ranges[0], len);
			float s2 = rangeAxes.Keys.Where(k => k != 0).Sum(k => rangeAxisSpace(g, rangeAxes[k], geom.ranges[k], len));
			float ds = domainAxisSpace(g);
			SD.RectangleF d = horiz
				? SD.RectangleF.FromLTRB(area.Left + ds, area.Top + Math.Max(s2, 6), area.Right - 10, area.Bottom - s0)
				: SD.RectangleF.FromLTRB(area.Left + s0, area.Top + 6, area.Right - Math.Max(s2, 10), area.Bottom - ds);
			geom.data = new SD.RectangleF(d.X, d.Y, Math.Max(d.Width, 1), Math.Max(d.Height, 1));

			fillBackground(g, geom.data);
			SD.Region clip = g.Clip;
			g.SetClip(geom.data);
			if (rangeGridlinesVisible && rangeGridlinePaint != null)
				using (SD.Pen p = rangeGridlineStroke.ToPen(rangeGridlinePaint.MainColor))
					foreach (double v in rangeAxes[0].ticks(geom.ranges[0], len))
					{
						SD.PointF a = geom.P(geom.d0, v, 0), b = geom.P(geom.d1, v, 0);
						g.DrawLine(p, a, b);
					}
			if (domainGridlinesVisible && domainGridlinePaint != null)
				using (SD.Pen p = domainGridlineStroke.ToPen(domainGridlinePaint.MainColor))
					foreach (double v in domainGridValues(geom))
					{
						float c = geom.D(v);
						if (horiz) g.DrawLine(p, geom.data.Left, c, geom.data.Right, c);
						else g.DrawLine(p, c, geom.data.Top, c, geom.data.Bottom);
					}
			renderAll(g, geom, info);
			g.Clip = clip;
			drawOutline(g, geom.data);
			drawDomainAxis(g, geom);
			float offset = 0;
			foreach (KeyValuePair<int, ValueAxis> a in rangeAxes)
			{
				drawRangeAxis(g, a.Value, geom, a.Key, a.Key != 0, offset, len);
				if (a.Key != 0) offset += rangeAxisSpace(g, a.Value, geom.ranges[a.Key], len);
			}
		}

		private void drawRangeAxis(SD.Graphics g, ValueAxis a, Geom geom, int index, bool far, float offset, float len)
		{
			if (!a.visible) return;
			bool horiz = geom.horiz;
			SD.RectangleF d = geom.data;
			// The axis line runs along the left (far: right) edge, or the bottom (far: top) edge when horizontal.
			float edge = horiz ? (far ? d.Top - offset : d.Bottom) : (far ? d.Right + offset : d.Left);
			using (SD.Pen p = a.axisLineStroke.ToPen(a.axisLinePaint.MainColor))
				if (horiz) g.DrawLine(p, d.Left, edge, d.Right, edge); else g.DrawLine(p, edge, d.Top, edge, d.Bottom);
			List<double> t = a.ticks(geom.ranges[index], len);
			float tickMax = 0;
			using (SD.Pen tp = new SD.Pen(a.axisLinePaint.MainColor))
				foreach (double v in t)
				{
					float c = geom.V(v, index);
					string s = a.tickLabel(v, t);
					SD.SizeF sz = g.MeasureString(s, a.tickLabelFont);
					tickMax = Math.Max(tickMax, horiz ? sz.Height : sz.Width);
					if (horiz)
					{
						g.DrawLine(tp, c, edge, c, far ? edge - 4 : edge + 4);
						text(g, s, a.tickLabelFont, a.tickLabelPaint, c, far ? edge - 5 : edge + 5, 0.5f, far ? 1 : 0);
					}
					else
					{
						g.DrawLine(tp, far ? edge + 4 : edge - 4, c, edge, c);
						text(g, s, a.tickLabelFont, a.tickLabelPaint, far ? edge + 5 : edge - 5, c, far ? 0 : 1, 0.5f);
					}
				}
			if (horiz)
				text(g, a.label, a.labelFont, a.labelPaint, d.Left + d.Width / 2, far ? edge - tickMax - 8 : edge + tickMax + 8, 0.5f, far ? 1 : 0);
			else
				text(g, a.label, a.labelFont, a.labelPaint, far ? edge + tickMax + 8 : edge - tickMax - 8, d.Top + d.Height / 2, 0.5f, far ? 0 : 1, far ? 90 : -90);
		}
	}

	public class CategoryPlot : AxisPlot
	{
		private CategoryAxis domainAxis;
		internal readonly SortedDictionary<int, CategoryDataset> datasets = new SortedDictionary<int, CategoryDataset>();
		internal readonly SortedDictionary<int, CategoryItemRenderer> renderers = new SortedDictionary<int, CategoryItemRenderer>();

		public CategoryPlot(CategoryDataset dataset, CategoryAxis domainAxis, ValueAxis rangeAxis, CategoryItemRenderer renderer)
		{
			this.domainAxis = domainAxis;
			setRangeAxis(0, rangeAxis);
			datasets[0] = dataset;
			renderers[0] = renderer;
			domainGridlinesVisible = false;
		}

		public void setDataset(CategoryDataset d) { datasets[0] = d; }
		public void setDataset(int index, CategoryDataset d) { datasets[index] = d; }
		public CategoryItemRenderer getRenderer() { return renderers[0]; }
		public void setRenderer(CategoryItemRenderer r) { renderers[0] = r; }
		public void setRenderer(int index, CategoryItemRenderer r) { renderers[index] = r; }
		public CategoryAxis getDomainAxis() { return domainAxis; }

		private IEnumerable<KeyValuePair<int, CategoryDataset>> drawn()
		{
			return datasets.Where(d => d.Value != null && (renderers.ContainsKey(d.Key) ? renderers[d.Key] : null) != null);
		}

		/// <summary>All categories of all datasets, in order of first appearance.</summary>
		internal List<string> categories()
		{
			List<string> l = new List<string>();
			foreach (KeyValuePair<int, CategoryDataset> d in drawn())
				for (int c = 0; c < d.Value.getColumnCount(); c++)
					if (!l.Contains(d.Value.getColumnKey(c))) l.Add(d.Value.getColumnKey(c));
			return l;
		}

		internal override Dictionary<int, double[]> dataRanges()
		{
			Dictionary<int, double[]> r = new Dictionary<int, double[]>();
			foreach (KeyValuePair<int, CategoryDataset> d in drawn())
			{
				int a = axisOf(d.Key);
				if (!r.ContainsKey(a)) r[a] = new[] { double.MaxValue, double.MinValue };
				bool stacked = renderers[d.Key].stacked;
				for (int c = 0; c < d.Value.getColumnCount(); c++)
				{
					double pos = 0, neg = 0;
					for (int s = 0; s < d.Value.getRowCount(); s++)
					{
						double? v = d.Value.getValue(s, c);
						if (v == null) continue;
						if (stacked) { if (v > 0) pos += v.Value; else neg += v.Value; }
						else { r[a][0] = Math.Min(r[a][0], v.Value); r[a][1] = Math.Max(r[a][1], v.Value); }
					}
					if (stacked) { r[a][0] = Math.Min(r[a][0], neg); r[a][1] = Math.Max(r[a][1], pos); }
				}
			}
			return r;
		}

		internal override double[] domainRange() { return new double[] { 0, Math.Max(categories().Count, 1) }; }

		internal override float domainAxisSpace(SD.Graphics g)
		{
			if (!domainAxis.visible) return 6;
			float m = 0;
			bool across = (domainAxis.positions == CategoryLabelPositions.UP_90) != (orientation == PlotOrientation.HORIZONTAL);
			foreach (string c in categories())
			{
				SD.SizeF s = g.MeasureString(c, domainAxis.tickLabelFont);
				m = Math.Max(m, across ? s.Width : s.Height);
			}
			return m + 8 + (string.IsNullOrEmpty(domainAxis.label) ? 0 : domainAxis.labelFont.GetHeight(g) + 4);
		}

		internal override IEnumerable<double> domainGridValues(Geom geom)
		{
			return Enumerable.Range(0, categories().Count).Select(i => i + 0.5);
		}

		internal override void drawDomainAxis(SD.Graphics g, Geom geom)
		{
			if (!domainAxis.visible) return;
			SD.RectangleF d = geom.data;
			using (SD.Pen p = domainAxis.axisLineStroke.ToPen(domainAxis.axisLinePaint.MainColor))
				if (geom.horiz) g.DrawLine(p, d.Left, d.Top, d.Left, d.Bottom); else g.DrawLine(p, d.Left, d.Bottom, d.Right, d.Bottom);
			List<string> cats = categories();
			float m = 0;
			bool up = domainAxis.positions == CategoryLabelPositions.UP_90;
			for (int i = 0; i < cats.Count; i++)
			{
				float c = geom.D(i + 0.5);
				SD.SizeF s = g.MeasureString(cats[i], domainAxis.tickLabelFont);
				if (geom.horiz)
				{
					m = Math.Max(m, up ? s.Height : s.Width);
					text(g, cats[i], domainAxis.tickLabelFont, domainAxis.tickLabelPaint, d.Left - 4, c, up ? 0.5f : 1, up ? 1 : 0.5f, up ? -90 : 0);
				}
				else
				{
					m = Math.Max(m, up ? s.Width : s.Height);
					text(g, cats[i], domainAxis.tickLabelFont, domainAxis.tickLabelPaint, c, d.Bottom + 4, up ? 1 : 0.5f, up ? 0.5f : 0, up ? -90 : 0);
				}
			}
			if (geom.horiz) text(g, domainAxis.label, domainAxis.labelFont, domainAxis.labelPaint, d.Left - m - 8, d.Top + d.Height / 2, 0.5f, 1, -90);
			else text(g, domainAxis.label, domainAxis.labelFont, domainAxis.labelPaint, d.Left + d.Width / 2, d.Bottom + m + 8, 0.5f, 0);
		}

		internal override void renderAll(SD.Graphics g, Geom geom, org.jfree.chart.ChartRenderingInfo info)
		{
			List<string> cats = categories();
			foreach (KeyValuePair<int, CategoryDataset> d in drawn())
				renderers[d.Key].drawItems(g, this, geom, d.Value, axisOf(d.Key), cats, info);
		}

		internal override List<KeyValuePair<string, java.awt.Paint>> getLegendItems()
		{
			List<KeyValuePair<string, java.awt.Paint>> l = new List<KeyValuePair<string, java.awt.Paint>>();
			foreach (KeyValuePair<int, CategoryDataset> d in drawn())
				for (int s = 0; s < d.Value.getRowCount(); s++)
					l.Add(new KeyValuePair<string, java.awt.Paint>(d.Value.getRowKey(s), renderers[d.Key].lookupSeriesPaint(s, supplier)));
			return l;
		}
	}

	public class XYPlot : AxisPlot
	{
		private ValueAxis domainAxis;
		/// <summary>
		/// These flags are kept, but nothing in this stub draws a crosshair. JFreeChart's XYPlot
		/// draws crosshair lines when they are set visible.
		/// </summary>
		internal bool domainCrosshairVisible, rangeCrosshairVisible;
		internal readonly SortedDictionary<int, XYDataset> datasets = new SortedDictionary<int, XYDataset>();
		internal readonly SortedDictionary<int, XYItemRenderer> renderers = new SortedDictionary<int, XYItemRenderer>();

		public XYPlot(XYDataset dataset, ValueAxis domainAxis, ValueAxis rangeAxis, XYItemRenderer renderer)
		{
			this.domainAxis = domainAxis;
			setRangeAxis(0, rangeAxis);
			datasets[0] = dataset;
			renderers[0] = renderer;
		}

		public void setDataset(XYDataset d) { datasets[0] = d; }
		public void setDataset(int index, XYDataset d) { datasets[index] = d; }
		public XYItemRenderer getRenderer() { return renderers[0]; }
		public void setRenderer(XYItemRenderer r) { renderers[0] = r; }
		public void setRenderer(int index, XYItemRenderer r) { renderers[index] = r; }
		public ValueAxis getDomainAxis() { return domainAxis; }
		public void setDomainCrosshairVisible(bool v) { domainCrosshairVisible = v; }
		public void setRangeCrosshairVisible(bool v) { rangeCrosshairVisible = v; }

		private IEnumerable<KeyValuePair<int, XYDataset>> drawn()
		{
			return datasets.Where(d => d.Value != null && (renderers.ContainsKey(d.Key) ? renderers[d.Key] : null) != null);
		}

		internal override Dictionary<int, double[]> dataRanges()
		{
			Dictionary<int, double[]> r = new Dictionary<int, double[]>();
			foreach (KeyValuePair<int, XYDataset> d in drawn())
			{
				int a = axisOf(d.Key);
				if (!r.ContainsKey(a)) r[a] = new[] { double.MaxValue, double.MinValue };
				for (int s = 0; s < d.Value.getSeriesCount(); s++)
					for (int i = 0; i < d.Value.getItemCount(s); i++)
					{
						double v = d.Value.getYValue(s, i);
						r[a][0] = Math.Min(r[a][0], v); r[a][1] = Math.Max(r[a][1], v);
					}
				if (renderers[d.Key] is XYBarRenderer) { r[a][0] = Math.Min(r[a][0], 0); r[a][1] = Math.Max(r[a][1], 0); }
			}
			return r;
		}

		/// <summary>Smallest gap between two x values, the width a bar may take.</summary>
		internal double barSpan()
		{
			List<double> xs = new List<double>();
			foreach (KeyValuePair<int, XYDataset> d in drawn())
				for (int s = 0; s < d.Value.getSeriesCount(); s++)
					for (int i = 0; i < d.Value.getItemCount(s); i++) xs.Add(d.Value.getXValue(s, i));
			xs = xs.Distinct().OrderBy(x => x).ToList();
			double gap = double.MaxValue;
			for (int i = 1; i < xs.Count; i++) gap = Math.Min(gap, xs[i] - xs[i - 1]);
			return gap == double.MaxValue ? 1 : gap;
		}

		internal override double[] domainRange()
		{
			double min = double.MaxValue, max = double.MinValue;
			bool bars = false;
			foreach (KeyValuePair<int, XYDataset> d in drawn())
			{
				bars |= renderers[d.Key] is XYBarRenderer;
				for (int s = 0; s < d.Value.getSeriesCount(); s++)
					for (int i = 0; i < d.Value.getItemCount(s); i++)
					{
						double x = d.Value.getXValue(s, i);
						min = Math.Min(min, x); max = Math.Max(max, x);
					}
			}
			if (bars && min <= max) { double h = barSpan() / 2; min -= h; max += h; }
			Range r = domainAxis.resolve(min, max);
			return new[] { r.Lower, r.Upper };
		}

		internal override float domainAxisSpace(SD.Graphics g)
		{
			if (!domainAxis.visible) return 6;
			float h = domainAxis.tickLabelFont.GetHeight(g);
			if (domainAxis.verticalTickLabels != (orientation == PlotOrientation.HORIZONTAL)) h = g.MeasureString("00-MMM-0000", domainAxis.tickLabelFont).Width;
			return h + 8 + (string.IsNullOrEmpty(domainAxis.label) ? 0 : domainAxis.labelFont.GetHeight(g) + 4);
		}

		internal override IEnumerable<double> domainGridValues(Geom geom)
		{
			return domainAxis.ticks(new Range(geom.d0, geom.d1), geom.horiz ? geom.data.Height : geom.data.Width);
		}

		internal override void drawDomainAxis(SD.Graphics g, Geom geom)
		{
			if (!domainAxis.visible) return;
			SD.RectangleF d = geom.data;
			using (SD.Pen p = domainAxis.axisLineStroke.ToPen(domainAxis.axisLinePaint.MainColor))
				if (geom.horiz) g.DrawLine(p, d.Left, d.Top, d.Left, d.Bottom); else g.DrawLine(p, d.Left, d.Bottom, d.Right, d.Bottom);
			List<double> t = domainGridValues(geom).ToList();
			bool vert = domainAxis.verticalTickLabels;
			float m = 0;
			foreach (double v in t)
			{
				float c = geom.D(v);
				string s = domainAxis.tickLabel(v, t);
				SD.SizeF sz = g.MeasureString(s, domainAxis.tickLabelFont);
				if (geom.horiz)
				{
					m = Math.Max(m, vert ? sz.Height : sz.Width);
					text(g, s, domainAxis.tickLabelFont, domainAxis.tickLabelPaint, d.Left - 4, c, vert ? 0.5f : 1, vert ? 1 : 0.5f, vert ? -90 : 0);
				}
				else
				{
					m = Math.Max(m, vert ? sz.Width : sz.Height);
					text(g, s, domainAxis.tickLabelFont, domainAxis.tickLabelPaint, c, d.Bottom + 4, vert ? 1 : 0.5f, vert ? 0.5f : 0, vert ? -90 : 0);
				}
			}
			if (geom.horiz) text(g, domainAxis.label, domainAxis.labelFont, domainAxis.labelPaint, d.Left - m - 8, d.Top + d.Height / 2, 0.5f, 1, -90);
			else text(g, domainAxis.label, domainAxis.labelFont, domainAxis.labelPaint, d.Left + d.Width / 2, d.Bottom + m + 8, 0.5f, 0);
		}

		internal override void renderAll(SD.Graphics g, Geom geom, org.jfree.chart.ChartRenderingInfo info)
		{
			foreach (KeyValuePair<int, XYDataset> d in drawn())
				renderers[d.Key].drawItems(g, this, geom, d.Value, axisOf(d.Key), info);
		}

		internal override List<KeyValuePair<string, java.awt.Paint>> getLegendItems()
		{
			List<KeyValuePair<string, java.awt.Paint>> l = new List<KeyValuePair<string, java.awt.Paint>>();
			foreach (KeyValuePair<int, XYDataset> d in drawn())
				for (int s = 0; s < d.Value.getSeriesCount(); s++)
					l.Add(new KeyValuePair<string, java.awt.Paint>(d.Value.getSeriesKey(s), renderers[d.Key].lookupSeriesPaint(s, supplier)));
			return l;
		}
	}

	/// <summary>A pie: sections clockwise from twelve o'clock, labelled outside.</summary>
	public class PiePlot : Plot
	{
		private PieDataset dataset;
		private readonly Dictionary<int, double> explode = new Dictionary<int, double>();
		private PieSectionLabelGenerator labelGenerator = new StandardPieSectionLabelGenerator("{0}");
		private SD.Font labelFont = new SD.Font(SD.FontFamily.GenericSansSerif, 10, SD.GraphicsUnit.Pixel);
		private java.awt.Paint labelPaint = SD.Color.Black, labelBackgroundPaint = SD.Color.FromArgb(255, 255, 192);
		private PieURLGenerator urlGenerator;
		private PieToolTipGenerator toolTipGenerator;
		private readonly Dictionary<string, java.awt.Paint> sectionPaint = new Dictionary<string, java.awt.Paint>();
		private DefaultDrawingSupplier paintsFrom;
		/// <summary>Share of the radius left open in the middle (rings).</summary>
		internal virtual double hole { get { return 0; } }

		public PiePlot(PieDataset dataset) { this.dataset = dataset; outlinePaint = null; }
		public void setDataset(PieDataset d) { dataset = d; }
		public void setExplodePercent(int section, double percent) { explode[section] = percent; }
		public void setLabelGenerator(PieSectionLabelGenerator g) { labelGenerator = g; }
		public void setLabelFont(java.awt.Font f) { labelFont = f.f; }
		public void setLabelPaint(java.awt.Paint p) { labelPaint = p; }
		public void setLabelBackgroundPaint(java.awt.Paint p) { labelBackgroundPaint = p; }
		public void setURLGenerator(PieURLGenerator g) { urlGenerator = g; }
		public void setToolTipGenerator(PieToolTipGenerator g) { toolTipGenerator = g; }

		private java.awt.Paint paintOf(string key)
		{
			if (paintsFrom != supplier) { sectionPaint.Clear(); paintsFrom = supplier; }
			java.awt.Paint p;
			if (!sectionPaint.TryGetValue(key, out p)) sectionPaint[key] = p = supplier.getNextPaint();
			return p;
		}

		internal override List<KeyValuePair<string, java.awt.Paint>> getLegendItems()
		{
			List<KeyValuePair<string, java.awt.Paint>> l = new List<KeyValuePair<string, java.awt.Paint>>();
			for (int i = 0; i < dataset.getItemCount(); i++)
				l.Add(new KeyValuePair<string, java.awt.Paint>(dataset.getKey(i), paintOf(dataset.getKey(i))));
			return l;
		}

		internal override void draw(SD.Graphics g, SD.RectangleF area, org.jfree.chart.ChartRenderingInfo info)
		{
			fillBackground(g, area);
			drawOutline(g, area);
			double total = 0;
			for (int i = 0; i < dataset.getItemCount(); i++) total += Math.Max(dataset.getValue(i), 0);
			float r = Math.Min(area.Width * 0.6f, area.Height * 0.8f) / 2;
			SD.PointF c = new SD.PointF(area.X + area.Width / 2, area.Y + area.Height / 2);
			if (total <= 0 || r < 2) return;
			double angle = -90;
			for (int i = 0; i < dataset.getItemCount(); i++)
			{
				double v = Math.Max(dataset.getValue(i), 0);
				if (v == 0) continue;
				double sweep = v / total * 360, mid = (angle + sweep / 2) * Math.PI / 180;
				double ex; explode.TryGetValue(i, out ex);
				SD.PointF cc = new SD.PointF(c.X + (float)(Math.Cos(mid) * r * ex), c.Y + (float)(Math.Sin(mid) * r * ex));
				List<SD.PointF> poly = new List<SD.PointF>();
				for (int k = 0; k <= 16; k++)
				{
					double a = (angle + sweep * k / 16) * Math.PI / 180;
					poly.Add(new SD.PointF(cc.X + (float)(Math.Cos(a) * r), cc.Y + (float)(Math.Sin(a) * r)));
				}
				for (int k = 16; k >= 0 && hole > 0; k--)
				{
					double a = (angle + sweep * k / 16) * Math.PI / 180;
					poly.Add(new SD.PointF(cc.X + (float)(Math.Cos(a) * r * hole), cc.Y + (float)(Math.Sin(a) * r * hole)));
				}
				if (hole <= 0) poly.Add(cc);
				SD.RectangleF box = new SD.RectangleF(cc.X - r, cc.Y - r, 2 * r, 2 * r);
				using (SD.Brush b = paintOf(dataset.getKey(i)).ToBrush(box, foregroundAlpha))
					g.FillPolygon(b, poly.ToArray());
				g.DrawPolygon(SD.Pens.White, poly.ToArray());
				if (info != null)
					info.add(new ChartEntity(poly.ToArray(), toolTipGenerator != null ? toolTipGenerator.generateToolTip(dataset, i) : null, urlGenerator != null ? urlGenerator.generateURL(dataset, dataset.getKey(i), 0) : null));
				if (labelGenerator != null)
				{
					string s = labelGenerator.generateSectionLabel(dataset, i);
					float lx = c.X + (float)(Math.Cos(mid) * r * 1.15), ly = c.Y + (float)(Math.Sin(mid) * r * 1.15);
					SD.SizeF sz = g.MeasureString(s, labelFont);
					float ax = Math.Cos(mid) >= 0 ? 0 : 1;
					SD.RectangleF lr = new SD.RectangleF(lx - sz.Width * ax, ly - sz.Height / 2, sz.Width, sz.Height);
					if (labelBackgroundPaint != null) using (SD.Brush b = labelBackgroundPaint.ToBrush(lr)) g.FillRectangle(b, lr);
					g.DrawLine(SD.Pens.Gray, c.X + (float)(Math.Cos(mid) * r), c.Y + (float)(Math.Sin(mid) * r), lx, ly);
					text(g, s, labelFont, labelPaint, lx, ly, ax, 0.5f);
				}
				angle += sweep;
			}
		}
	}

	public class PiePlot3D : PiePlot
	{
		/// <summary>
		/// This draws exactly as the flat PiePlot does, where JFreeChart's PiePlot3D draws the pie
		/// with depth.
		/// </summary>
		public PiePlot3D(PieDataset dataset) : base(dataset) { }
	}

	public class RingPlot : PiePlot
	{
		public RingPlot(PieDataset dataset) : base(dataset) { }
		internal override double hole { get { return 0.8; } }
	}

	/// <summary>A radar: one spoke per category, one polygon per series.</summary>
	public class SpiderWebPlot : Plot
	{
		private CategoryDataset dataset;
		private CategoryURLGenerator urlGenerator;
		private CategoryToolTipGenerator toolTipGenerator;
		private SD.Font labelFont = new SD.Font(SD.FontFamily.GenericSansSerif, 10, SD.GraphicsUnit.Pixel);
		private java.awt.Paint labelPaint = SD.Color.Black;
		private readonly Dictionary<int, java.awt.Paint> seriesPaint = new Dictionary<int, java.awt.Paint>();

		public SpiderWebPlot(CategoryDataset dataset) { this.dataset = dataset; }
		public void setDataset(CategoryDataset d) { dataset = d; }
		public void setURLGenerator(CategoryURLGenerator g) { urlGenerator = g; }
		public void setTooltipGenerator(CategoryToolTipGenerator g) { toolTipGenerator = g; }
		public void setLabelFont(java.awt.Font f) { labelFont = f.f; }
		public void setLabelPaint(java.awt.Paint p) { labelPaint = p; }
		public void setSeriesPaint(int series, java.awt.Paint p) { seriesPaint[series] = p; }

		private readonly Dictionary<int, java.awt.Paint> autoPaint = new Dictionary<int, java.awt.Paint>();
		private DefaultDrawingSupplier autoFrom;

		/// <summary>Each series' own paint, else one from the supplier (kept per supplier).</summary>
		private List<java.awt.Paint> paints()
		{
			if (autoFrom != supplier) { autoPaint.Clear(); autoFrom = supplier; }
			List<java.awt.Paint> l = new List<java.awt.Paint>();
			for (int i = 0; i < dataset.getRowCount(); i++)
			{
				if (seriesPaint.ContainsKey(i)) { l.Add(seriesPaint[i]); continue; }
				if (!autoPaint.ContainsKey(i)) autoPaint[i] = supplier.getNextPaint();
				l.Add(autoPaint[i]);
			}
			return l;
		}

		internal override List<KeyValuePair<string, java.awt.Paint>> getLegendItems()
		{
			List<java.awt.Paint> p = paints();
			return Enumerable.Range(0, dataset.getRowCount()).Select(i => new KeyValuePair<string, java.awt.Paint>(dataset.getRowKey(i), p[i])).ToList();
		}

		internal override void draw(SD.Graphics g, SD.RectangleF area, org.jfree.chart.ChartRenderingInfo info)
		{
			fillBackground(g, area);
			drawOutline(g, area);
			int n = dataset.getColumnCount();
			if (n == 0) return;
			double max = 0;
			for (int s = 0; s < dataset.getRowCount(); s++)
				for (int c = 0; c < n; c++) max = Math.Max(max, dataset.getValue(s, c) ?? 0);
			if (max <= 0) max = 1;
			float r = Math.Min(area.Width, area.Height) * 0.35f;
			SD.PointF ctr = new SD.PointF(area.X + area.Width / 2, area.Y + area.Height / 2);
			Func<int, double, SD.PointF> at = (c, f) =>
			{
				double a = (-90 + 360.0 * c / n) * Math.PI / 180;
				return new SD.PointF(ctr.X + (float)(Math.Cos(a) * r * f), ctr.Y + (float)(Math.Sin(a) * r * f));
			};
			using (SD.Pen axisPen = new SD.Pen(outlinePaint != null ? outlinePaint.MainColor : SD.Color.Gray))
				for (int c = 0; c < n; c++)
				{
					g.DrawLine(axisPen, ctr, at(c, 1));
					SD.PointF lp = at(c, 1.08);
					text(g, dataset.getColumnKey(c), labelFont, labelPaint, lp.X, lp.Y, lp.X < ctr.X - 1 ? 1 : lp.X > ctr.X + 1 ? 0 : 0.5f, lp.Y < ctr.Y ? 1 : 0);
				}
			List<java.awt.Paint> paint = paints();
			for (int s = 0; s < dataset.getRowCount(); s++)
			{
				// A missing value puts its point at the centre of the polygon here, where
				// JFreeChart's SpiderWebPlot leaves such a point out.
				SD.PointF[] pts = Enumerable.Range(0, n).Select(c => at(c, (dataset.getValue(s, c) ?? 0) / max)).ToArray();
				using (SD.Pen p = new SD.Pen(paint[s].MainColor, 2)) g.DrawPolygon(p, pts);
				using (SD.Brush b = paint[s].ToBrush(area, 0.25f * foregroundAlpha)) g.FillPolygon(b, pts);
				for (int c = 0; c < n; c++)
				{
					if (dataset.getValue(s, c) == null) continue;
					SD.RectangleF box = new SD.RectangleF(pts[c].X - 3, pts[c].Y - 3, 6, 6);
					using (SD.Brush b = paint[s].ToBrush(box)) g.FillRectangle(b, box);
					if (info != null)
						info.add(new ChartEntity(box, toolTipGenerator != null ? toolTipGenerator.generateToolTip(dataset, s, c) : null, urlGenerator != null ? urlGenerator.generateURL(dataset, s, c) : null));
				}
			}
		}
	}
}

namespace org.jfree.chart.renderer
{
	/// <summary>What every renderer keeps per series: paints, strokes, outlines and item labels.</summary>
	public abstract class AbstractRenderer
	{
		private readonly Dictionary<int, java.awt.Paint> seriesPaint = new Dictionary<int, java.awt.Paint>(), seriesOutlinePaint = new Dictionary<int, java.awt.Paint>(), seriesItemLabelPaint = new Dictionary<int, java.awt.Paint>();
		private readonly Dictionary<int, java.awt.BasicStroke> seriesStroke = new Dictionary<int, java.awt.BasicStroke>(), seriesOutlineStroke = new Dictionary<int, java.awt.BasicStroke>();
		private readonly Dictionary<int, SD.Font> seriesItemLabelFont = new Dictionary<int, SD.Font>();
		private readonly Dictionary<int, bool> seriesItemLabelsVisible = new Dictionary<int, bool>();
		private bool baseItemLabelsVisible;
		private readonly Dictionary<int, java.awt.Paint> autoPaint = new Dictionary<int, java.awt.Paint>();
		private org.jfree.chart.plot.DefaultDrawingSupplier autoFrom;

		public void setSeriesPaint(int series, java.awt.Paint p) { seriesPaint[series] = p; }
		public void setSeriesOutlinePaint(int series, java.awt.Paint p) { seriesOutlinePaint[series] = p; }
		public void setSeriesStroke(int series, java.awt.BasicStroke s) { seriesStroke[series] = s; }
		public void setSeriesOutlineStroke(int series, java.awt.BasicStroke s) { seriesOutlineStroke[series] = s; }
		public void setSeriesItemLabelFont(int series, java.awt.Font f) { seriesItemLabelFont[series] = f.f; }
		public void setSeriesItemLabelPaint(int series, java.awt.Paint p) { seriesItemLabelPaint[series] = p; }
		public void setSeriesItemLabelsVisible(int series, bool v) { seriesItemLabelsVisible[series] = v; }
		public void setBaseItemLabelsVisible(bool v) { baseItemLabelsVisible = v; }

		/// <summary>The series' own paint, else the next one from the plot's supplier (kept per supplier).</summary>
		internal java.awt.Paint lookupSeriesPaint(int series, org.jfree.chart.plot.DefaultDrawingSupplier supplier)
		{
			java.awt.Paint p;
			if (seriesPaint.TryGetValue(series, out p) && p != null) return p;
			if (autoFrom != supplier) { autoPaint.Clear(); autoFrom = supplier; }
			if (!autoPaint.TryGetValue(series, out p)) autoPaint[series] = p = supplier.getNextPaint();
			return p;
		}
		internal java.awt.BasicStroke lookupSeriesStroke(int series) { java.awt.BasicStroke s; return seriesStroke.TryGetValue(series, out s) ? s : new java.awt.BasicStroke(1); }
		internal java.awt.BasicStroke lookupSeriesOutlineStroke(int series) { java.awt.BasicStroke s; return seriesOutlineStroke.TryGetValue(series, out s) ? s : new java.awt.BasicStroke(1); }
		internal java.awt.Paint lookupSeriesOutlinePaint(int series) { java.awt.Paint p; return seriesOutlinePaint.TryGetValue(series, out p) ? p : SD.Color.Gray; }
		internal bool isSeriesItemLabelsVisible(int series) { bool v; return seriesItemLabelsVisible.TryGetValue(series, out v) ? v : baseItemLabelsVisible; }

		internal void drawItemLabel(SD.Graphics g, int series, string label, SD.PointF at)
		{
			SD.Font f; java.awt.Paint p;
			if (!seriesItemLabelFont.TryGetValue(series, out f)) f = org.jfree.chart.plot.Plot.Small;
			if (!seriesItemLabelPaint.TryGetValue(series, out p)) p = SD.Color.Black;
			org.jfree.chart.plot.Plot.text(g, label, f, p, at.X, at.Y - 2, 0.5f, 1);
		}

		internal static void fill(SD.Graphics g, java.awt.Paint p, SD.RectangleF r, float alpha)
		{
			using (SD.Brush b = p.ToBrush(r, alpha)) g.FillRectangle(b, r);
		}
	}
}

namespace org.jfree.chart.renderer.category
{
	using org.jfree.chart.plot;

	public abstract class CategoryItemRenderer : org.jfree.chart.renderer.AbstractRenderer
	{
		internal CategoryURLGenerator urlGenerator;
		internal CategoryToolTipGenerator toolTipGenerator;
		internal CategoryItemLabelGenerator labelGenerator;
		public void setBaseItemURLGenerator(CategoryURLGenerator g) { urlGenerator = g; }
		public void setBaseToolTipGenerator(CategoryToolTipGenerator g) { toolTipGenerator = g; }
		public void setBaseItemLabelGenerator(CategoryItemLabelGenerator g) { labelGenerator = g; }
		internal virtual bool stacked { get { return false; } }

		/// <summary>Draws every value of the dataset; cats is the plot's category order.</summary>
		internal abstract void drawItems(SD.Graphics g, CategoryPlot plot, Geom geom, CategoryDataset ds, int axis, List<string> cats, org.jfree.chart.ChartRenderingInfo info);

		internal void item(SD.Graphics g, CategoryDataset ds, int s, int c, SD.RectangleF area, SD.PointF labelAt, org.jfree.chart.ChartRenderingInfo info)
		{
			if (info != null)
				info.add(new ChartEntity(area, toolTipGenerator != null ? toolTipGenerator.generateToolTip(ds, s, c) : null, urlGenerator != null ? urlGenerator.generateURL(ds, s, c) : null));
			if (labelGenerator != null && isSeriesItemLabelsVisible(s))
				drawItemLabel(g, s, labelGenerator.generateLabel(ds, s, c), labelAt);
		}
	}

	/// <summary>Bars side by side within each category (stacked: one on the other).</summary>
	public class BarRenderer : CategoryItemRenderer
	{
		internal org.jfree.ui.StandardGradientPaintTransformer transformer = new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.VERTICAL);
		internal bool drawBarOutline;
		public void setGradientPaintTransformer(org.jfree.ui.StandardGradientPaintTransformer t) { transformer = t; }
		public void setDrawBarOutline(bool draw) { drawBarOutline = draw; }

		internal override void drawItems(SD.Graphics g, CategoryPlot plot, Geom geom, CategoryDataset ds, int axis, List<string> cats, org.jfree.chart.ChartRenderingInfo info)
		{
			int rows = ds.getRowCount();
			for (int c = 0; c < ds.getColumnCount(); c++)
			{
				int ci = cats.IndexOf(ds.getColumnKey(c));
				double pos = 0, neg = 0;
				for (int s = 0; s < rows; s++)
				{
					double? v = ds.getValue(s, c);
					if (v == null) continue;
					double a0 = ci + 0.1, a1 = ci + 0.9, b0 = 0, b1 = v.Value;
					if (stacked) { if (v >= 0) { b0 = pos; pos += v.Value; b1 = pos; } else { b0 = neg; neg += v.Value; b1 = neg; } }
					else { double w = 0.8 / rows; a0 = ci + 0.1 + s * w; a1 = a0 + w; }
					SD.RectangleF r = geom.R(a0, a1, b0, b1, axis);
					java.awt.Paint p = lookupSeriesPaint(s, plot.supplier);
					fill(g, transformer != null ? transformer.transform(p, r) : p, r, plot.foregroundAlpha);
					if (drawBarOutline)
						using (SD.Pen pen = lookupSeriesOutlineStroke(s).ToPen(lookupSeriesOutlinePaint(s).MainColor)) g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
					item(g, ds, s, c, r, geom.horiz ? new SD.PointF(r.Right + 12, r.Y + r.Height / 2) : new SD.PointF(r.X + r.Width / 2, r.Top), info);
				}
			}
		}
	}

	public class StackedBarRenderer : BarRenderer
	{
		internal override bool stacked { get { return true; } }
	}

	/// <summary>
	/// There is no 3D effect here: bars draw as in BarRenderer, where JFreeChart's BarRenderer3D
	/// adds offset sides and tops.
	/// </summary>
	public class BarRenderer3D : BarRenderer { }

	public class StackedBarRenderer3D : BarRenderer3D
	{
		/// <summary>
		/// This stacks as StackedBarRenderer does, likewise without the 3D offset of JFreeChart's
		/// class.
		/// </summary>
		internal override bool stacked { get { return true; } }
	}

	/// <summary>One line per series through the category centres, with optional shapes.</summary>
	public class LineAndShapeRenderer : CategoryItemRenderer
	{
		/// <summary>
		/// drawOutlines and useFillPaint are stored but never read by drawItems. Shapes are always
		/// squares filled in the series paint, while JFreeChart takes the shape sequence from the
		/// drawing supplier and honours both flags.
		/// </summary>
		internal bool shapesVisible = true, drawOutlines = true, useFillPaint;
		public void setShapesVisible(bool v) { shapesVisible = v; }
		public void setDrawOutlines(bool v) { drawOutlines = v; }
		public void setUseFillPaint(bool v) { useFillPaint = v; }

		internal override void drawItems(SD.Graphics g, CategoryPlot plot, Geom geom, CategoryDataset ds, int axis, List<string> cats, org.jfree.chart.ChartRenderingInfo info)
		{
			for (int s = 0; s < ds.getRowCount(); s++)
			{
				java.awt.Paint p = lookupSeriesPaint(s, plot.supplier);
				SD.PointF? last = null;
				for (int c = 0; c < ds.getColumnCount(); c++)
				{
					double? v = ds.getValue(s, c);
					if (v == null) { last = null; continue; }
					SD.PointF pt = geom.P(cats.IndexOf(ds.getColumnKey(c)) + 0.5, v.Value, axis);
					if (last != null)
						using (SD.Pen pen = lookupSeriesStroke(s).ToPen(java.awt.Paint.Fade(p.MainColor, plot.foregroundAlpha))) g.DrawLine(pen, last.Value, pt);
					last = pt;
				}
				for (int c = 0; c < ds.getColumnCount(); c++)
				{
					double? v = ds.getValue(s, c);
					if (v == null) continue;
					SD.PointF pt = geom.P(cats.IndexOf(ds.getColumnKey(c)) + 0.5, v.Value, axis);
					SD.RectangleF box = new SD.RectangleF(pt.X - 3, pt.Y - 3, 6, 6);
					if (shapesVisible) fill(g, p, box, plot.foregroundAlpha);
					item(g, ds, s, c, box, new SD.PointF(pt.X, pt.Y - 3), info);
				}
			}
		}
	}

	/// <summary>Each series filled from the base line (stacked: from the series below).</summary>
	public class AreaRenderer : CategoryItemRenderer
	{
		internal override void drawItems(SD.Graphics g, CategoryPlot plot, Geom geom, CategoryDataset ds, int axis, List<string> cats, org.jfree.chart.ChartRenderingInfo info)
		{
			int n = ds.getColumnCount();
			double[] basev = new double[n];
			for (int s = 0; s < ds.getRowCount(); s++)
			{
				List<SD.PointF> top = new List<SD.PointF>(), bottom = new List<SD.PointF>();
				double[] tops = new double[n];
				for (int c = 0; c < n; c++)
				{
					// A missing value counts as 0 and is drawn into the filled area. JFreeChart's
					// unstacked AreaRenderer draws nothing for a null item.
					double v = ds.getValue(s, c) ?? 0, d = cats.IndexOf(ds.getColumnKey(c)) + 0.5;
					double b = stacked ? basev[c] : 0;
					tops[c] = b + v;
					top.Add(geom.P(d, b + v, axis));
					bottom.Insert(0, geom.P(d, b, axis));
				}
				if (n == 1) { top.Insert(0, geom.P(cats.IndexOf(ds.getColumnKey(0)) + 0.1, tops[0], axis)); bottom.Add(geom.P(cats.IndexOf(ds.getColumnKey(0)) + 0.1, stacked ? basev[0] : 0, axis)); }
				if (n > 0)
					using (SD.Brush br = lookupSeriesPaint(s, plot.supplier).ToBrush(geom.data, plot.foregroundAlpha))
						g.FillPolygon(br, top.Concat(bottom).ToArray());
				for (int c = 0; c < n; c++)
				{
					if (ds.getValue(s, c) == null) continue;
					SD.PointF pt = geom.P(cats.IndexOf(ds.getColumnKey(c)) + 0.5, tops[c], axis);
					item(g, ds, s, c, new SD.RectangleF(pt.X - 3, pt.Y - 3, 6, 6), pt, info);
				}
				if (stacked) basev = tops;
			}
		}
	}

	public class StackedAreaRenderer : AreaRenderer
	{
		internal override bool stacked { get { return true; } }
	}
}

namespace org.jfree.chart.renderer.xy
{
	using org.jfree.chart.plot;

	public abstract class XYItemRenderer : org.jfree.chart.renderer.AbstractRenderer
	{
		internal XYURLGenerator urlGenerator;
		internal XYToolTipGenerator toolTipGenerator;
		internal XYItemLabelGenerator labelGenerator;
		public void setURLGenerator(XYURLGenerator g) { urlGenerator = g; }
		public void setToolTipGenerator(XYToolTipGenerator g) { toolTipGenerator = g; }
		public void setBaseItemLabelGenerator(XYItemLabelGenerator g) { labelGenerator = g; }

		internal abstract void drawItems(SD.Graphics g, XYPlot plot, Geom geom, XYDataset ds, int axis, org.jfree.chart.ChartRenderingInfo info);

		internal void item(SD.Graphics g, XYDataset ds, int s, int i, SD.RectangleF area, SD.PointF labelAt, org.jfree.chart.ChartRenderingInfo info)
		{
			if (info != null)
				info.add(new ChartEntity(area, toolTipGenerator != null ? toolTipGenerator.generateToolTip(ds, s, i) : null, urlGenerator != null ? urlGenerator.generateURL(ds, s, i) : null));
			if (labelGenerator != null && isSeriesItemLabelsVisible(s))
				drawItemLabel(g, s, labelGenerator.generateLabel(ds, s, i), labelAt);
		}
	}

	/// <summary>Lines between the points of each series and/or a shape at each point.</summary>
	public class XYLineAndShapeRenderer : XYItemRenderer
	{
		private readonly bool lines;
		/// <summary>
		/// drawOutlines and useFillPaint are never read here. Each shape is a 6-pixel square,
		/// filled or outlined in the series paint, where JFreeChart takes shapes from the drawing
		/// supplier and honours both flags.
		/// </summary>
		internal bool baseShapesVisible, baseShapesFilled = true, drawOutlines = true, useFillPaint;
		internal bool? shapesVisible;
		public XYLineAndShapeRenderer() : this(true, true) { }
		public XYLineAndShapeRenderer(bool lines, bool shapes) { this.lines = lines; baseShapesVisible = shapes; }
		public void setBaseShapesVisible(bool v) { baseShapesVisible = v; }
		public void setBaseShapesFilled(bool v) { baseShapesFilled = v; }
		public void setShapesVisible(bool v) { shapesVisible = v; }
		public void setDrawOutlines(bool v) { drawOutlines = v; }
		public void setUseFillPaint(bool v) { useFillPaint = v; }

		internal override void drawItems(SD.Graphics g, XYPlot plot, Geom geom, XYDataset ds, int axis, org.jfree.chart.ChartRenderingInfo info)
		{
			bool shapes = shapesVisible ?? baseShapesVisible;
			for (int s = 0; s < ds.getSeriesCount(); s++)
			{
				java.awt.Paint p = lookupSeriesPaint(s, plot.supplier);
				SD.PointF[] pts = Enumerable.Range(0, ds.getItemCount(s)).Select(i => geom.P(ds.getXValue(s, i), ds.getYValue(s, i), axis)).ToArray();
				if (lines && pts.Length > 1)
					using (SD.Pen pen = lookupSeriesStroke(s).ToPen(java.awt.Paint.Fade(p.MainColor, plot.foregroundAlpha))) g.DrawLines(pen, pts);
				for (int i = 0; i < pts.Length; i++)
				{
					SD.RectangleF box = new SD.RectangleF(pts[i].X - 3, pts[i].Y - 3, 6, 6);
					if (shapes)
					{
						if (baseShapesFilled) fill(g, p, box, plot.foregroundAlpha);
						else using (SD.Pen pen = new SD.Pen(p.MainColor)) g.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
					}
					item(g, ds, s, i, box, new SD.PointF(pts[i].X, pts[i].Y - 3), info);
				}
			}
		}
	}

	/// <summary>A bar from zero at each x value.</summary>
	public class XYBarRenderer : XYItemRenderer
	{
		internal org.jfree.ui.StandardGradientPaintTransformer transformer = new org.jfree.ui.StandardGradientPaintTransformer(org.jfree.ui.GradientPaintTransformType.VERTICAL);
		internal bool drawBarOutline;
		public void setGradientPaintTransformer(org.jfree.ui.StandardGradientPaintTransformer t) { transformer = t; }
		public void setDrawBarOutline(bool draw) { drawBarOutline = draw; }
		internal virtual bool clustered { get { return false; } }

		internal override void drawItems(SD.Graphics g, XYPlot plot, Geom geom, XYDataset ds, int axis, org.jfree.chart.ChartRenderingInfo info)
		{
			// Bars take 80% of the smallest x gap here. JFreeChart's XYBarRenderer defaults to a
			// margin of 0 and takes each bar's width from the dataset's x interval.
			double span = plot.barSpan() * 0.8;
			int n = ds.getSeriesCount();
			for (int s = 0; s < n; s++)
			{
				java.awt.Paint p = lookupSeriesPaint(s, plot.supplier);
				for (int i = 0; i < ds.getItemCount(s); i++)
				{
					double x = ds.getXValue(s, i), a0 = x - span / 2, a1 = x + span / 2;
					if (clustered) { a0 = x - span / 2 + s * span / n; a1 = a0 + span / n; }
					SD.RectangleF r = geom.R(a0, a1, 0, ds.getYValue(s, i), axis);
					fill(g, transformer != null ? transformer.transform(p, r) : p, r, plot.foregroundAlpha);
					if (drawBarOutline)
						using (SD.Pen pen = lookupSeriesOutlineStroke(s).ToPen(lookupSeriesOutlinePaint(s).MainColor)) g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
					item(g, ds, s, i, r, new SD.PointF(r.X + r.Width / 2, r.Top), info);
				}
			}
		}
	}

	/// <summary>The bars of the series side by side at each x value.</summary>
	public class ClusteredXYBarRenderer : XYBarRenderer
	{
		internal override bool clustered { get { return true; } }
	}
}
