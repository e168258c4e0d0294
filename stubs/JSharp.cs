// Stands in for the parts of the J# class library (vjslib: java.util, java.util.zip, java.io, java.awt,
// java.text) and of jp.ujihara.jsharp's JSharpConv that the runtime calls: GraphDesignerJfreechart.cs
// (collections, colours, strokes, number formats), DTTEngine.CompressStream (ZipOutputStream),
// the PNG decoder (Inflater) and Glb.IsJSharpAvailable (Deflater). Only the called members; the
// zip streams hand on to SharpZipLib, the rest to .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using SZ = ICSharpCode.SharpZipLib.Zip;
using SZC = ICSharpCode.SharpZipLib.Zip.Compression;

namespace java.util
{
	public interface List : IEnumerable
	{
		bool add(object o);
		object get(int index);
		int size();
	}

	public class ArrayList : List
	{
		private readonly System.Collections.ArrayList items = new System.Collections.ArrayList();
		public bool add(object o) { items.Add(o); return true; }
		public object get(int index) { return items[index]; }
		public int size() { return items.Count; }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	public interface Map
	{
		object put(object key, object value);
		object get(object key);
		int size();
	}

	/// <summary>put on an existing key replaces its value and returns the old one.</summary>
	public class HashMap : Map
	{
		private readonly Hashtable items = new Hashtable();
		public object put(object key, object value) { object old = items[key]; items[key] = value; return old; }
		public object get(object key) { return items[key]; }
		public int size() { return items.Count; }
	}
}

namespace java.io
{
	/// <summary>Java's signed bytes copied to and from .NET's.</summary>
	internal static class Bytes
	{
		internal static byte[] Of(sbyte[] b, int off, int len) { byte[] r = new byte[len]; Buffer.BlockCopy(b, off, r, 0, len); return r; }
		internal static void Into(byte[] src, int n, sbyte[] dst, int off) { Buffer.BlockCopy(src, 0, dst, off, n); }
	}

	public abstract class OutputStream
	{
		internal abstract System.IO.Stream Stream { get; }
		public virtual void write(sbyte[] b, int off, int len) { Stream.Write(Bytes.Of(b, off, len), 0, len); }
		public virtual void close() { Stream.Close(); }
	}

	public class FileOutputStream : OutputStream
	{
		private readonly System.IO.FileStream fs;
		public FileOutputStream(string name) { fs = new System.IO.FileStream(name, System.IO.FileMode.Create, System.IO.FileAccess.Write); }
		internal override System.IO.Stream Stream { get { return fs; } }
	}
}

namespace java.util.zip
{
	public class ZipEntry
	{
		internal readonly string name;
		public ZipEntry(string name) { this.name = name; }
		public string getName() { return name; }
	}

	/// <summary>Writes a zip archive onto another stream, entry by entry.</summary>
	public class ZipOutputStream : java.io.OutputStream
	{
		private readonly SZ.ZipOutputStream zs;
		public ZipOutputStream(java.io.OutputStream o) { zs = new SZ.ZipOutputStream(o.Stream); }
		internal override System.IO.Stream Stream { get { return zs; } }
		public void putNextEntry(ZipEntry e) { zs.PutNextEntry(new SZ.ZipEntry(e.name) { DateTime = DateTime.Now }); }
		public void closeEntry() { zs.CloseEntry(); }
		public override void close() { zs.Finish(); zs.Close(); }
	}

	/// <summary>zlib compressor.</summary>
	public class Deflater
	{
		private readonly SZC.Deflater d = new SZC.Deflater();
		public void setInput(sbyte[] b) { d.SetInput(java.io.Bytes.Of(b, 0, b.Length)); }
		public void finish() { d.Finish(); }
		public int deflate(sbyte[] b) { byte[] t = new byte[b.Length]; int n = d.Deflate(t); java.io.Bytes.Into(t, n, b, 0); return n; }
		public bool finished() { return d.IsFinished; }
		public void end() { d.Reset(); }
	}

	/// <summary>zlib decompressor: input may come in several pieces (as PNG IDAT chunks do).</summary>
	public class Inflater
	{
		private readonly SZC.Inflater i = new SZC.Inflater();
		public void setInput(sbyte[] b) { i.SetInput(java.io.Bytes.Of(b, 0, b.Length)); }
		public int inflate(sbyte[] b, int off, int len)
		{
			if (len <= 0) return 0;
			byte[] t = new byte[len];
			int n = i.Inflate(t, 0, len);
			java.io.Bytes.Into(t, n, b, off);
			return n;
		}
		public bool finished() { return i.IsFinished; }
		public void end() { i.Reset(); }
	}
}

namespace java.awt
{
	/// <summary>Anything to paint with: a Color or a GradientPaint. A System.Drawing.Color converts to it.</summary>
	public abstract class Paint
	{
		internal abstract System.Drawing.Brush ToBrush(System.Drawing.RectangleF area, float alpha = 1f);
		internal static System.Drawing.Color Fade(System.Drawing.Color c, float alpha) { return alpha >= 1f ? c : System.Drawing.Color.FromArgb((int)(c.A * Math.Max(alpha, 0f)), c); }
		internal abstract System.Drawing.Color MainColor { get; }
		public static implicit operator Paint(System.Drawing.Color c) { return new Color(c); }
	}

	public class Color : Paint
	{
		internal readonly System.Drawing.Color c;
		public Color(int r, int g, int b) { c = System.Drawing.Color.FromArgb(r, g, b); }
		internal Color(System.Drawing.Color col) { c = col; }
		internal override System.Drawing.Color MainColor { get { return c; } }
		internal override System.Drawing.Brush ToBrush(System.Drawing.RectangleF area, float alpha = 1f) { return new System.Drawing.SolidBrush(Fade(c, alpha)); }
		public int getRed() { return c.R; }
		public int getGreen() { return c.G; }
		public int getBlue() { return c.B; }
	}

	/// <summary>A linear gradient from point 1 (colour 1) to point 2 (colour 2).</summary>
	public class GradientPaint : Paint
	{
		internal readonly float x1, y1, x2, y2;
		internal readonly Color c1, c2;
		public GradientPaint(float x1, float y1, Color color1, float x2, float y2, Color color2)
		{
			this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2; c1 = color1; c2 = color2;
		}
		internal override System.Drawing.Color MainColor { get { return c1.c; } }
		internal override System.Drawing.Brush ToBrush(System.Drawing.RectangleF area, float alpha = 1f)
		{
			if (x1 == x2 && y1 == y2) return new System.Drawing.SolidBrush(Fade(c1.c, alpha));
			return new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.PointF(x1, y1), new System.Drawing.PointF(x2, y2), Fade(c1.c, alpha), Fade(c2.c, alpha)) { WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY };
		}
	}

	public class Font
	{
		internal readonly System.Drawing.Font f;
		internal Font(System.Drawing.Font font) { f = font; }
		public static implicit operator Font(System.Drawing.Font font) { return font == null ? null : new Font(font); }
	}

	public class BasicStroke
	{
		public const int CAP_BUTT = 0;
		public const int JOIN_MITER = 0;
		internal readonly float width;
		internal readonly float[] dash;
		public BasicStroke(float width) { this.width = width; }
		public BasicStroke(float width, int cap, int join, float miterlimit, float[] dash, float dashPhase)
		{
			this.width = width;
			this.dash = dash;
		}
		internal System.Drawing.Pen ToPen(System.Drawing.Color c)
		{
			System.Drawing.Pen p = new System.Drawing.Pen(c, Math.Max(width, 0.1f));
			if (dash != null && dash.Length > 0)
			{
				float w = Math.Max(width, 1f);
				// Pen dashes are in multiples of the width, Java's in user units.
				float[] d = new float[dash.Length == 1 ? 2 : dash.Length];
				for (int k = 0; k < d.Length; k++) d[k] = Math.Max(dash[k % dash.Length] / w, 0.1f);
				p.DashPattern = d;
			}
			return p;
		}
	}
}

namespace java.text
{
	/// <summary>Number or percent format, with a limit on the fraction digits.</summary>
	public class NumberFormat
	{
		private readonly bool percent;
		private int maxFraction;
		private NumberFormat(bool percent, int maxFraction) { this.percent = percent; this.maxFraction = maxFraction; }
		public static NumberFormat getPercentInstance() { return new NumberFormat(true, 0); }
		public static NumberFormat getNumberInstance() { return new NumberFormat(false, 3); }
		public void setMaximumFractionDigits(int n) { maxFraction = n; }
		public string format(double d)
		{
			return (percent ? d * 100 : d).ToString("#,##0." + new string('#', maxFraction)).TrimEnd('.') + (percent ? "%" : "");
		}
	}
}

namespace jp.ujihara.jsharp
{
	/// <summary>Conversions between System.Drawing values and their java.awt counterparts.</summary>
	public static class JSharpConv
	{
		public static java.awt.Color ToColor(System.Drawing.Color c) { return new java.awt.Color(c); }
		public static java.awt.Font ToFont(System.Drawing.Font f) { return f; }
	}
}
