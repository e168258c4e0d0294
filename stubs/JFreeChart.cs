// Stands in for JFreeChart (org.jfree.chart.*, org.jfree.ui) as called by GraphDesignerJfreechart.cs.
// A plain stand-in: the chart objects keep every setting the code hands them, and
// ChartUtilities.saveChartAsPNG/JPEG draws a plain image of the requested size with System.Drawing
// (background, title, legend, axes with ticks and labels, grid lines, the series as bars, lines,
// areas, points, pie sections or spider-web polygons), recording each drawn item's area, tooltip and
// URL in the ChartRenderingInfo so that ImageMapUtilities can write the HTML image map for clicks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SD = System.Drawing;
using org.jfree.chart.entity;
using org.jfree.chart.plot;
using org.jfree.chart.title;

namespace org.jfree.ui
{
	/// <summary>
	/// ChartFactory builds a plot with its axes and renderer, and ChartUtilities renders the chart
	/// onto a bitmap of the requested size and saves it. JFreeChart.draw first gives the title its
	/// strip at the top, then gives the legend its strip on its edge, and the plot takes whatever
	/// area is left. ImageMapUtilities.getImageMap walks the recorded entities from last to first,
	/// so the item drawn last, which lies on top, comes first in the map.
	/// </summary>
	public sealed class HorizontalAlignment
	{
		public static readonly HorizontalAlignment LEFT = new HorizontalAlignment(), CENTER = new HorizontalAlignment(), RIGHT = new HorizontalAlignment();
	}
	public sealed class RectangleAnchor
	{
		public static readonly RectangleAnchor CENTER = new RectangleAnchor();
	}
	public sealed class RectangleEdge
	{
		public static readonly RectangleEdge TOP = new RectangleEdge(), BOTTOM = new RectangleEdge(), LEFT = new RectangleEdge(), RIGHT = new RectangleEdge();
	}
	public class RectangleInsets
	{
		internal readonly double top, left, bottom, right;
		public RectangleInsets(double top, double left, double bottom, double right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
	}
	public sealed class GradientPaintTransformType
	{
		public static readonly GradientPaintTransformType HORIZONTAL = new GradientPaintTransformType(), VERTICAL = new GradientPaintTransformType();
	}
	/// <summary>Fits a gradient onto each bar it paints, along the given direction.</summary>
	public class StandardGradientPaintTransformer
	{
		internal readonly GradientPaintTransformType type;
		public StandardGradientPaintTransformer(GradientPaintTransformType type) { this.type = type; }
		internal java.awt.Paint transform(java.awt.Paint p, SD.RectangleF r)
		{
			java.awt.GradientPaint g = p as java.awt.GradientPaint;
			if (g == null) return p;
			return type == GradientPaintTransformType.HORIZONTAL
				? new java.awt.GradientPaint(r.Left, r.Top, g.c1, r.Right, r.Top, g.c2)
				: new java.awt.GradientPaint(r.Left, r.Top, g.c1, r.Left, r.Bottom, g.c2);
		}
	}
}

namespace org.jfree.chart.block
{
	public class BlockBorder { }
}

namespace org.jfree.chart.entity
{
	/// <summary>An area of the drawn image with its tooltip and URL (either may be null).</summary>
	public class ChartEntity
	{
		internal readonly string shape, coords, toolTip, url;
		internal ChartEntity(SD.RectangleF r, string toolTip, string url)
		{
			shape = "rect";
			coords = (int)r.Left + "," + (int)r.Top + "," + (int)Math.Ceiling(r.Right) + "," + (int)Math.Ceiling(r.Bottom);
			this.toolTip = toolTip; this.url = url;
		}
		internal ChartEntity(SD.PointF[] poly, string toolTip, string url)
		{
			shape = "poly";
			StringBuilder sb = new StringBuilder();
			foreach (SD.PointF p in poly) sb.Append(sb.Length > 0 ? "," : "").Append((int)p.X).Append(',').Append((int)p.Y);
			coords = sb.ToString();
			this.toolTip = toolTip; this.url = url;
		}
	}
}

namespace org.jfree.chart.imagemap
{
	public class StandardToolTipTagFragmentGenerator
	{
		public string generateToolTipFragment(string toolTipText) { return " title=\"" + System.Web.HttpUtility.HtmlAttributeEncode(toolTipText) + "\" alt=\"\""; }
	}
	public class StandardURLTagFragmentGenerator
	{
		public string generateURLFragment(string urlText) { return " href=\"" + urlText + "\""; }
	}
	public static class ImageMapUtilities
	{
		/// <summary>An HTML map named name with one area per recorded item (topmost first).</summary>
		public static string getImageMap(string name, org.jfree.chart.ChartRenderingInfo info, StandardToolTipTagFragmentGenerator toolTipGen, StandardURLTagFragmentGenerator urlGen)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<map id=\"").Append(name).Append("\" name=\"").Append(name).Append("\">\n");
			for (int i = info.entities.Count - 1; i >= 0; i--)
			{
				ChartEntity e = info.entities[i];
				string tag = (toolTipGen != null && e.toolTip != null ? toolTipGen.generateToolTipFragment(e.toolTip) : "")
					+ (urlGen != null && e.url != null ? urlGen.generateURLFragment(e.url) : "");
				if (tag.Length == 0) continue;
				if (urlGen == null || e.url == null) tag += " nohref=\"nohref\"";
				sb.Append("<area shape=\"").Append(e.shape).Append("\" coords=\"").Append(e.coords).Append('"').Append(tag).Append("/>\n");
			}
			return sb.Append("</map>").ToString();
		}
	}
}

namespace org.jfree.chart
{
	/// <summary>Filled while a chart is drawn: the areas of its items.</summary>
	public class ChartRenderingInfo
	{
		internal readonly List<ChartEntity> entities = new List<ChartEntity>();
		internal void add(ChartEntity e) { entities.Add(e); }
	}

	public class JFreeChart
	{
		public static readonly java.awt.Font DEFAULT_TITLE_FONT = new SD.Font(SD.FontFamily.GenericSansSerif, 18, SD.FontStyle.Bold, SD.GraphicsUnit.Pixel);
		internal static readonly SD.Font DefaultFont = new SD.Font(SD.FontFamily.GenericSansSerif, 11, SD.GraphicsUnit.Pixel);

		private readonly Plot plot;
		private TextTitle title;
		private LegendTitle legend;
		private java.awt.Paint backgroundPaint = SD.Color.White;
		private java.awt.Paint borderPaint = SD.Color.Black;
		private bool borderVisible, antiAlias = true;

		public JFreeChart(string title, java.awt.Font titleFont, Plot plot, bool createLegend)
		{
			this.plot = plot;
			this.title = new TextTitle(title, titleFont);
			if (createLegend) legend = new LegendTitle(plot);
		}

		public void setAntiAlias(bool flag) { antiAlias = flag; }
		public Plot getPlot() { return plot; }
		public CategoryPlot getCategoryPlot() { return (CategoryPlot)plot; }
		public void setTitle(string text) { if (title == null) title = new TextTitle(text, DEFAULT_TITLE_FONT); else title.text = text; }
		public TextTitle getTitle() { return title; }
		public void setBackgroundPaint(java.awt.Paint p) { backgroundPaint = p; }
		public void setBorderVisible(bool visible) { borderVisible = visible; }
		public void setBorderPaint(java.awt.Paint p) { borderPaint = p; }
		public void removeLegend() { legend = null; }
		public void addLegend(LegendTitle l) { legend = l; }

		/// <summary>Draws the whole chart into area, recording item areas in info (may be null).</summary>
		internal void draw(SD.Graphics g, SD.RectangleF area, ChartRenderingInfo info)
		{
			g.SmoothingMode = antiAlias ? SD.Drawing2D.SmoothingMode.AntiAlias : SD.Drawing2D.SmoothingMode.None;
			g.TextRenderingHint = antiAlias ? SD.Text.TextRenderingHint.AntiAlias : SD.Text.TextRenderingHint.SystemDefault;
			if (backgroundPaint != null)
				using (SD.Brush b = backgroundPaint.ToBrush(area)) g.FillRectangle(b, area);
			SD.RectangleF rest = SD.RectangleF.Inflate(area, -4, -4);
			if (title != null && !string.IsNullOrEmpty(title.text))
				rest = title.draw(g, rest);
			if (legend != null)
				rest = legend.draw(g, rest);
			plot.draw(g, rest, info);
			if (borderVisible && borderPaint != null)
				using (SD.Pen p = new SD.Pen(borderPaint.MainColor)) g.DrawRectangle(p, area.X, area.Y, area.Width - 1, area.Height - 1);
		}
	}

	public static class ChartFactory
	{
		/// <summary>
		/// The urls flag is ignored here, so category items get no URL. JFreeChart's factory sets a
		/// standard URL generator on the renderer when the flag is true.
		/// </summary>
		private static JFreeChart category(string title, string x, string y, org.jfree.data.category.CategoryDataset ds, PlotOrientation o, bool legend, bool tooltips, bool urls, org.jfree.chart.renderer.category.CategoryItemRenderer r)
		{
			CategoryPlot p = new CategoryPlot(ds, new org.jfree.chart.axis.CategoryAxis(x), new org.jfree.chart.axis.NumberAxis(y), r);
			p.setOrientation(o);
			if (tooltips) r.setBaseToolTipGenerator(new org.jfree.chart.labels.StandardCategoryToolTipGenerator());
			return new JFreeChart(title, JFreeChart.DEFAULT_TITLE_FONT, p, legend);
		}
		public static JFreeChart createAreaChart(string title, string x, string y, org.jfree.data.category.CategoryDataset ds, PlotOrientation o, bool legend, bool tooltips, bool urls)
		{ return category(title, x, y, ds, o, legend, tooltips, urls, new org.jfree.chart.renderer.category.AreaRenderer()); }
		public static JFreeChart createBarChart(string title, string x, string y, org.jfree.data.category.CategoryDataset ds, PlotOrientation o, bool legend, bool tooltips, bool urls)
		{ return category(title, x, y, ds, o, legend, tooltips, urls, new org.jfree.chart.renderer.category.BarRenderer()); }
		public static JFreeChart createBarChart3D(string title, string x, string y, org.jfree.data.category.CategoryDataset ds, PlotOrientation o, bool legend, bool tooltips, bool urls)
		{ return category(title, x, y, ds, o, legend, tooltips, urls, new org.jfree.chart.renderer.category.BarRenderer3D()); }
		public static JFreeChart createLineChart(string title, string x, string y, org.jfree.data.category.CategoryDataset ds, PlotOrientation o, bool legend, bool tooltips, bool urls)
		{
			org.jfree.chart.renderer.category.LineAndShapeRenderer r = new org.jfree.chart.renderer.category.LineAndShapeRenderer();
			r.setShapesVisible(false);
			return category(title, x, y, ds, o, legend, tooltips, urls, r);
		}

		private static JFreeChart pie(string title, PiePlot p, bool legend, bool tooltips)
		{
			if (tooltips) p.setToolTipGenerator(new org.jfree.chart.labels.StandardPieToolTipGenerator());
			return new JFreeChart(title, JFreeChart.DEFAULT_TITLE_FONT, p, legend);
		}
		/// <summary>
		/// The urls flag is not passed on here, so pie sections get no URL. JFreeChart's factory
		/// sets a standard pie URL generator when the flag is true.
		/// </summary>
		public static JFreeChart createPieChart(string title, org.jfree.data.general.PieDataset ds, bool legend, bool tooltips, bool urls) { return pie(title, new PiePlot(ds), legend, tooltips); }
		public static JFreeChart createPieChart3D(string title, org.jfree.data.general.PieDataset ds, bool legend, bool tooltips, bool urls) { return pie(title, new PiePlot3D(ds), legend, tooltips); }
		public static JFreeChart createRingChart(string title, org.jfree.data.general.PieDataset ds, bool legend, bool tooltips, bool urls) { return pie(title, new RingPlot(ds), legend, tooltips); }

		private static JFreeChart xy(string title, org.jfree.chart.axis.ValueAxis x, string y, org.jfree.data.xy.XYDataset ds, PlotOrientation o, bool legend, bool tooltips, org.jfree.chart.renderer.xy.XYItemRenderer r)
		{
			org.jfree.chart.axis.NumberAxis ya = new org.jfree.chart.axis.NumberAxis(y);
			ya.autoRangeIncludesZero = false;
			XYPlot p = new XYPlot(ds, x, ya, r);
			p.setOrientation(o);
			if (tooltips) r.setToolTipGenerator(new org.jfree.chart.labels.StandardXYToolTipGenerator());
			return new JFreeChart(title, JFreeChart.DEFAULT_TITLE_FONT, p, legend);
		}
		/// <summary>
		/// The urls flag is ignored for these XY charts. JFreeChart's factory sets a standard XY
		/// URL generator when the flag is true.
		/// </summary>
		public static JFreeChart createTimeSeriesChart(string title, string x, string y, org.jfree.data.xy.XYDataset ds, bool legend, bool tooltips, bool urls)
		{ return xy(title, new org.jfree.chart.axis.DateAxis(x), y, ds, PlotOrientation.VERTICAL, legend, tooltips, new org.jfree.chart.renderer.xy.XYLineAndShapeRenderer(true, false)); }
		public static JFreeChart createXYLineChart(string title, string x, string y, org.jfree.data.xy.XYDataset ds, PlotOrientation o, bool legend, bool tooltips, bool urls)
		{ return xy(title, new org.jfree.chart.axis.NumberAxis(x) { autoRangeIncludesZero = false }, y, ds, o, legend, tooltips, new org.jfree.chart.renderer.xy.XYLineAndShapeRenderer(true, false)); }
		public static JFreeChart createScatterPlot(string title, string x, string y, org.jfree.data.xy.XYDataset ds, PlotOrientation o, bool legend, bool tooltips, bool urls)
		{ return xy(title, new org.jfree.chart.axis.NumberAxis(x) { autoRangeIncludesZero = false }, y, ds, o, legend, tooltips, new org.jfree.chart.renderer.xy.XYLineAndShapeRenderer(false, true)); }
	}

	public static class ChartUtilities
	{
		private static SD.Bitmap render(JFreeChart chart, int width, int height, ChartRenderingInfo info)
		{
			// A width or height below 1 gives a one-pixel bitmap here, while the chart is still
			// drawn into the area as given. In JFreeChart the image creation throws instead,
			// because its image needs positive sizes.
			SD.Bitmap bmp = new SD.Bitmap(Math.Max(width, 1), Math.Max(height, 1), SD.Imaging.PixelFormat.Format32bppArgb);
			using (SD.Graphics g = SD.Graphics.FromImage(bmp))
				chart.draw(g, new SD.RectangleF(0, 0, width, height), info);
			return bmp;
		}

		public static void saveChartAsPNG(FileInfo file, JFreeChart chart, int width, int height, ChartRenderingInfo info)
		{
			using (SD.Bitmap bmp = render(chart, width, height, info))
				bmp.Save(file.FullName, SD.Imaging.ImageFormat.Png);
		}

		/// <summary>quality from 0 to 1.</summary>
		public static void saveChartAsJPEG(FileInfo file, float quality, JFreeChart chart, int width, int height, ChartRenderingInfo info)
		{
			using (SD.Bitmap bmp = render(chart, width, height, info))
			{
				SD.Imaging.ImageCodecInfo codec = Array.Find(SD.Imaging.ImageCodecInfo.GetImageEncoders(), c => c.FormatID == SD.Imaging.ImageFormat.Jpeg.Guid);
				SD.Imaging.EncoderParameters ps = new SD.Imaging.EncoderParameters(1);
				ps.Param[0] = new SD.Imaging.EncoderParameter(SD.Imaging.Encoder.Quality, (long)(quality * 100));
				if (codec != null) bmp.Save(file.FullName, codec, ps);
				else bmp.Save(file.FullName, SD.Imaging.ImageFormat.Jpeg);
			}
		}
	}
}

namespace org.jfree.chart.title
{
	public class TextTitle
	{
		internal string text;
		internal SD.Font font;
		internal java.awt.Paint paint = SD.Color.Black;
		internal org.jfree.ui.HorizontalAlignment alignment = org.jfree.ui.HorizontalAlignment.CENTER;
		internal TextTitle(string text, java.awt.Font font) { this.text = text; this.font = font != null ? font.f : org.jfree.chart.JFreeChart.DefaultFont; }
		public void setFont(java.awt.Font f) { font = f.f; }
		public void setPaint(java.awt.Paint p) { paint = p; }
		public void setHorizontalAlignment(org.jfree.ui.HorizontalAlignment a) { alignment = a; }

		/// <summary>Draws at the top of area and returns what is left below.</summary>
		internal SD.RectangleF draw(SD.Graphics g, SD.RectangleF area)
		{
			SD.SizeF sz = g.MeasureString(text, font, (int)area.Width);
			SD.StringFormat sf = new SD.StringFormat();
			sf.Alignment = alignment == org.jfree.ui.HorizontalAlignment.LEFT ? SD.StringAlignment.Near : alignment == org.jfree.ui.HorizontalAlignment.RIGHT ? SD.StringAlignment.Far : SD.StringAlignment.Center;
			using (SD.Brush b = new SD.SolidBrush(paint.MainColor))
				g.DrawString(text, font, b, new SD.RectangleF(area.X, area.Y, area.Width, sz.Height), sf);
			return new SD.RectangleF(area.X, area.Y + sz.Height + 4, area.Width, Math.Max(area.Height - sz.Height - 4, 1));
		}
	}

	/// <summary>The legend of a plot: one coloured box and label per series (or pie section).</summary>
	public class LegendTitle
	{
		private readonly Plot plot;
		private org.jfree.ui.RectangleEdge position = org.jfree.ui.RectangleEdge.BOTTOM;
		private SD.Font itemFont = org.jfree.chart.JFreeChart.DefaultFont;
		private java.awt.Paint itemPaint = SD.Color.Black;
		private java.awt.Paint backgroundPaint;
		private org.jfree.ui.RectangleInsets margin = new org.jfree.ui.RectangleInsets(1, 1, 1, 1);
		private org.jfree.chart.block.BlockBorder border;
		/// <summary>
		/// This value is stored but never read when the legend is drawn: each item always puts its
		/// box to the left of its label. In JFreeChart, this setting places the graphic within the
		/// item.
		/// </summary>
		private org.jfree.ui.RectangleAnchor graphicLocation = org.jfree.ui.RectangleAnchor.CENTER;

		public LegendTitle(Plot plot) { this.plot = plot; }
		public void setLegendItemGraphicLocation(org.jfree.ui.RectangleAnchor a) { graphicLocation = a; }
		public void setPosition(org.jfree.ui.RectangleEdge e) { position = e; }
		public void setItemFont(java.awt.Font f) { itemFont = f.f; }
		public void setItemPaint(java.awt.Paint p) { itemPaint = p; }
		public void setBackgroundPaint(java.awt.Paint p) { backgroundPaint = p; }
		public void setMargin(org.jfree.ui.RectangleInsets m) { margin = m; }
		public void setBorder(org.jfree.chart.block.BlockBorder b) { border = b; }

		/// <summary>Draws on its edge of area and returns what is left for the plot.</summary>
		internal SD.RectangleF draw(SD.Graphics g, SD.RectangleF area)
		{
			List<KeyValuePair<string, java.awt.Paint>> items = plot.getLegendItems();
			if (items.Count == 0) return area;
			float box = itemFont.GetHeight(g) * 0.7f, pad = 6;
			bool horizontal = position == org.jfree.ui.RectangleEdge.TOP || position == org.jfree.ui.RectangleEdge.BOTTOM;
			List<SD.SizeF> sizes = new List<SD.SizeF>();
			foreach (KeyValuePair<string, java.awt.Paint> it in items)
			{
				SD.SizeF s = g.MeasureString(it.Key, itemFont);
				sizes.Add(new SD.SizeF(s.Width + box + 4, s.Height));
			}
			float lineH = sizes[0].Height, w = 0, h = 0;
			// Lay the items out in rows (top/bottom) or in one column (left/right).
			List<SD.PointF> at = new List<SD.PointF>();
			float x = 0, y = 0, maxW = horizontal ? area.Width - 2 * pad : area.Width / 3;
			foreach (SD.SizeF s in sizes)
			{
				if (horizontal && x > 0 && x + s.Width > maxW) { x = 0; y += lineH; }
				at.Add(new SD.PointF(x, y));
				if (horizontal) x += s.Width + pad; else y += lineH;
				w = Math.Max(w, horizontal ? x : s.Width);
				h = horizontal ? y + lineH : y;
			}
			w += (float)(margin.left + margin.right) + pad; h += (float)(margin.top + margin.bottom) + 2;
			SD.RectangleF lr, rest;
			if (position == org.jfree.ui.RectangleEdge.TOP) { lr = new SD.RectangleF(area.X + (area.Width - w) / 2, area.Y, w, h); rest = new SD.RectangleF(area.X, area.Y + h + 4, area.Width, area.Height - h - 4); }
			else if (position == org.jfree.ui.RectangleEdge.LEFT) { lr = new SD.RectangleF(area.X, area.Y + (area.Height - h) / 2, w, h); rest = new SD.RectangleF(area.X + w + 4, area.Y, area.Width - w - 4, area.Height); }
			else if (position == org.jfree.ui.RectangleEdge.RIGHT) { lr = new SD.RectangleF(area.Right - w, area.Y + (area.Height - h) / 2, w, h); rest = new SD.RectangleF(area.X, area.Y, area.Width - w - 4, area.Height); }
			else { lr = new SD.RectangleF(area.X + (area.Width - w) / 2, area.Bottom - h, w, h); rest = new SD.RectangleF(area.X, area.Y, area.Width, area.Height - h - 4); }
			if (backgroundPaint != null) using (SD.Brush b = backgroundPaint.ToBrush(lr)) g.FillRectangle(b, lr);
			// Any border is drawn as a thin black rectangle here, whatever the BlockBorder was
			// built with. In JFreeChart, a BlockBorder carries its own paint and insets.
			if (border != null) g.DrawRectangle(SD.Pens.Black, lr.X, lr.Y, lr.Width, lr.Height);
			using (SD.Brush tb = new SD.SolidBrush(itemPaint.MainColor))
				for (int i = 0; i < items.Count; i++)
				{
					float ix = lr.X + (float)margin.left + pad / 2 + at[i].X, iy = lr.Y + (float)margin.top + 1 + at[i].Y;
					SD.RectangleF br = new SD.RectangleF(ix, iy + (lineH - box) / 2, box, box);
					// A gradient is shown from its start to its end colour across the box.
					java.awt.GradientPaint gp = items[i].Value as java.awt.GradientPaint;
					java.awt.Paint p = gp == null ? items[i].Value : new java.awt.GradientPaint(br.Left, br.Top, gp.c1, br.Left, br.Bottom, gp.c2);
					using (SD.Brush b = p.ToBrush(br)) g.FillRectangle(b, br);
					g.DrawString(items[i].Key, itemFont, tb, ix + box + 4, iy);
				}
			return new SD.RectangleF(rest.X, rest.Y, Math.Max(rest.Width, 1), Math.Max(rest.Height, 1));
		}
	}
}
