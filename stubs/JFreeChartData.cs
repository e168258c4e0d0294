// Stands in for JFreeChart's datasets (org.jfree.data.*) as filled by GraphDesignerJfreechart.cs:
// category, pie, XY and time-series datasets that keep what the code hands them, in insertion order,
// for the plain renderer of JFreeChart.cs.
using System;
using System.Collections.Generic;

namespace org.jfree.data
{
	/// <summary>A closed range of values.</summary>
	public class Range
	{
		public readonly double Lower, Upper;
		/// <summary>
		/// There is no check on the bounds in this stub. JFreeChart's Range throws
		/// IllegalArgumentException when lower is greater than upper.
		/// </summary>
		public Range(double lower, double upper) { Lower = lower; Upper = upper; }
		public double getLength() { return Upper - Lower; }
	}
}

namespace org.jfree.data.general
{
	public interface Dataset { }

	public interface PieDataset : Dataset
	{
		int getItemCount();
		string getKey(int item);
		double getValue(int item);
	}

	/// <summary>Sections in insertion order; setValue on a known key replaces its value in place.</summary>
	public class DefaultPieDataset : PieDataset
	{
		private readonly List<string> keys = new List<string>();
		private readonly List<double> values = new List<double>();
		public void setValue(string key, double value)
		{
			int i = keys.IndexOf(key);
			if (i < 0) { keys.Add(key); values.Add(value); }
			else values[i] = value;
		}
		public int getItemCount() { return keys.Count; }
		public string getKey(int item) { return keys[item]; }
		public double getValue(int item) { return values[item]; }
	}
}

namespace org.jfree.data.category
{
	public interface CategoryDataset : org.jfree.data.general.Dataset
	{
		int getRowCount();
		int getColumnCount();
		string getRowKey(int row);
		string getColumnKey(int column);
		/// <summary>null where the series has no value for the category.</summary>
		double? getValue(int row, int column);
	}

	/// <summary>Values by series (row) and category (column), both kept in insertion order.</summary>
	public class DefaultCategoryDataset : CategoryDataset
	{
		private readonly List<string> rows = new List<string>();
		private readonly List<string> columns = new List<string>();
		private readonly Dictionary<string, double> values = new Dictionary<string, double>();

		public void addValue(double value, string rowKey, string columnKey)
		{
			if (!rows.Contains(rowKey)) rows.Add(rowKey);
			if (!columns.Contains(columnKey)) columns.Add(columnKey);
			values[rowKey + "\u0001" + columnKey] = value;
		}
		public java.util.List getColumnKeys()
		{
			java.util.ArrayList l = new java.util.ArrayList();
			foreach (string c in columns) l.add(c);
			return l;
		}
		public int getRowCount() { return rows.Count; }
		public int getColumnCount() { return columns.Count; }
		public string getRowKey(int row) { return rows[row]; }
		public string getColumnKey(int column) { return columns[column]; }
		public double? getValue(int row, int column)
		{
			double v;
			return values.TryGetValue(rows[row] + "\u0001" + columns[column], out v) ? v : (double?)null;
		}
	}
}

namespace org.jfree.data.xy
{
	public interface XYDataset : org.jfree.data.general.Dataset
	{
		int getSeriesCount();
		string getSeriesKey(int series);
		int getItemCount(int series);
		double getXValue(int series, int item);
		double getYValue(int series, int item);
	}

	public class XYSeries
	{
		internal readonly string key;
		private readonly bool autoSort, allowDuplicateXValues;
		internal readonly List<KeyValuePair<double, double>> items = new List<KeyValuePair<double, double>>();
		public XYSeries(string key, bool autoSort, bool allowDuplicateXValues)
		{
			this.key = key; this.autoSort = autoSort; this.allowDuplicateXValues = allowDuplicateXValues;
		}
		public void add(double x, double y)
		{
			// A repeated x value throws ArgumentException in this stub, where JFreeChart's
			// XYSeries throws its SeriesException.
			if (!allowDuplicateXValues && items.Exists(p => p.Key == x))
				throw new ArgumentException("X-value already exists: " + x);
			items.Add(new KeyValuePair<double, double>(x, y));
			// Sorting the whole list after each add is not stable in .NET, so items that share an
			// x value may change order. JFreeChart inserts each new item after any existing items
			// with the same x.
			if (autoSort) items.Sort((a, b) => a.Key.CompareTo(b.Key));
		}
	}

	public class XYSeriesCollection : XYDataset
	{
		private readonly List<XYSeries> series = new List<XYSeries>();
		public void addSeries(XYSeries s) { series.Add(s); }
		public int getSeriesCount() { return series.Count; }
		public string getSeriesKey(int s) { return series[s].key; }
		public int getItemCount(int s) { return series[s].items.Count; }
		public double getXValue(int s, int i) { return series[s].items[i].Key; }
		public double getYValue(int s, int i) { return series[s].items[i].Value; }
	}
}

namespace org.jfree.data.time
{
	/// <summary>A period of time; X values are its middle, in milliseconds since 1970 (UTC as given).</summary>
	public abstract class RegularTimePeriod : IComparable
	{
		internal DateTime start;
		internal abstract DateTime End { get; }
		internal double Middle { get { return (start.Ticks + (End.Ticks - start.Ticks) / 2 - Epoch) / 10000.0; } }
		internal static readonly long Epoch = new DateTime(1970, 1, 1).Ticks;
		public int CompareTo(object o) { return start.CompareTo(((RegularTimePeriod)o).start); }
		public override bool Equals(object o) { return o != null && o.GetType() == GetType() && ((RegularTimePeriod)o).start == start; }
		public override int GetHashCode() { return start.GetHashCode(); }
	}

	public class Year : RegularTimePeriod
	{
		public Year(int year) { start = new DateTime(year, 1, 1); }
		internal override DateTime End { get { return start.AddYears(1); } }
		public override string ToString() { return start.Year.ToString(); }
	}

	public class Month : RegularTimePeriod
	{
		public Month(int month, int year) { start = new DateTime(year, month, 1); }
		internal override DateTime End { get { return start.AddMonths(1); } }
		public override string ToString() { return start.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture); }
	}

	public class Week : RegularTimePeriod
	{
		/// <summary>The week (Monday to Sunday) holding the given day.</summary>
		public Week(DateTime d) { start = d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7)); }
		internal override DateTime End { get { return start.AddDays(7); } }
		public override string ToString()
		{
			return "Week " + System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(start, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday) + ", " + start.Year;
		}
	}

	public class Day : RegularTimePeriod
	{
		public Day(int day, int month, int year) { start = new DateTime(year, month, day); }
		internal override DateTime End { get { return start.AddDays(1); } }
		public override string ToString() { return start.ToString("d-MMMM-yyyy", System.Globalization.CultureInfo.InvariantCulture); }
	}

	public class Hour : RegularTimePeriod
	{
		public Hour(int hour, int day, int month, int year) { start = new DateTime(year, month, day, hour, 0, 0); }
		internal override DateTime End { get { return start.AddHours(1); } }
		public override string ToString() { return start.ToString("[H,d/M/yyyy]", System.Globalization.CultureInfo.InvariantCulture); }
	}

	public class Minute : RegularTimePeriod
	{
		public Minute(int minute, int hour, int day, int month, int year) { start = new DateTime(year, month, day, hour, minute, 0); }
		internal override DateTime End { get { return start.AddMinutes(1); } }
		public override string ToString() { return start.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture); }
	}

	/// <summary>Values by period, kept sorted; only periods of the class given at construction are taken.</summary>
	public class TimeSeries
	{
		internal readonly string key;
		private readonly Type periodClass;
		internal readonly List<KeyValuePair<RegularTimePeriod, double>> items = new List<KeyValuePair<RegularTimePeriod, double>>();
		public TimeSeries(string name, Type timePeriodClass) { key = name; periodClass = timePeriodClass; }
		public void add(RegularTimePeriod period, double value)
		{
			// Both checks throw ArgumentException with JFreeChart's wording, where JFreeChart's
			// TimeSeries throws its SeriesException.
			if (period.GetType() != periodClass)
				throw new ArgumentException("You are trying to add data where the time period class is " + period.GetType().Name + ", but the TimeSeries is expecting an instance of " + periodClass.Name + ".");
			if (items.Exists(p => p.Key.Equals(period)))
				throw new ArgumentException("You are attempting to add an observation for the time period " + period + " but the series already contains an observation for that time period.");
			items.Add(new KeyValuePair<RegularTimePeriod, double>(period, value));
			items.Sort((a, b) => a.Key.CompareTo(b.Key));
		}
		public int getItemCount() { return items.Count; }
		/// <summary>
		/// A period that is not in the series gives -1 in this stub. JFreeChart's getIndex returns
		/// the binary-search result, a negative number that encodes where the period would be
		/// inserted.
		/// </summary>
		public int getIndex(RegularTimePeriod period) { return items.FindIndex(p => p.Key.Equals(period)); }
	}

	public class TimeSeriesCollection : org.jfree.data.xy.XYDataset
	{
		private readonly List<TimeSeries> series = new List<TimeSeries>();
		public void addSeries(TimeSeries s) { series.Add(s); }
		public int getSeriesCount() { return series.Count; }
		public TimeSeries getSeries(int s) { return series[s]; }
		public string getSeriesKey(int s) { return series[s].key; }
		public int getItemCount(int s) { return series[s].items.Count; }
		public double getXValue(int s, int i) { return series[s].items[i].Key.Middle; }
		public double getYValue(int s, int i) { return series[s].items[i].Value; }
		internal RegularTimePeriod getPeriod(int s, int i) { return series[s].items[i].Key; }
	}
}
