using System;

namespace com.obrivia.idre
{
	/// <summary>
	/// Rectangle in internal units: x, y of the top left corner, width and height.
	/// </summary>
	[Serializable]
	public class CRect
	{
		public int x, y, width, height;

		public CRect()
		{
		}

		public CRect(int l, int t, int r, int b)
		{
			x = l; y = t; width = r - l; height = b - t;
		}

		public CRect(CRect r) : this(r.left(), r.top(), r.right(), r.bottom())
		{
		}

		public int left() { return x; }
		public int top() { return y; }
		public int right() { return x + width; }
		public int bottom() { return y + height; }

		// moving an edge keeps the opposite one
		public void setLeft(int v) { width += x - v; x = v; }
		public void setTop(int v) { height += y - v; y = v; }
		public void setRight(int v) { width = v - x; }
		public void setBottom(int v) { height = v - y; }
		public void setWidth(int v) { width = v; }

		public void Deflate(int t, int l, int b, int r)
		{
			x += l; y += t; width -= l + r; height -= t + b;
		}

		/// <summary>
		/// Becomes the intersection of a and b (empty when they do not overlap).
		/// </summary>
		public void Intersect(CRect a, CRect b)
		{
			int l = Math.Max(a.left(), b.left()), t = Math.Max(a.top(), b.top());
			int r = Math.Min(a.right(), b.right()), bo = Math.Min(a.bottom(), b.bottom());
			if (r <= l || bo <= t)
				l = t = r = bo = 0;
			x = l; y = t; width = r - l; height = bo - t;
		}
	}

	/// <summary>
	/// Rectangle in points or pixels: x, y of the top left corner, width and height.
	/// </summary>
	[Serializable]
	public class CFloatRect
	{
		public float x, y, width, height;

		public CFloatRect(float l, float t, float r, float b)
		{
			x = l; y = t; width = r - l; height = b - t;
		}

		public float left() { return x; }
		public float top() { return y; }
		public float right() { return x + width; }
		public float bottom() { return y + height; }
	}
}
