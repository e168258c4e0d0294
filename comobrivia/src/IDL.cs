using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Threading;
using System.IO;
using System.IO.Compression;
using System.Net;
using com.obrivia.ids;
using com.obrivia.idre.pdf;
using System.Reflection;

namespace com.obrivia {
	/// <summary>
	/// Static helpers over IDVariant. String positions are 1-based unless noted, and date
	/// arithmetic counts in days. Unsupported types usually give a default IDVariant, which the
	/// checks here treat as null, instead of an exception.
	/// </summary>
	public sealed class IDL {
		public const int ID_INT = Glb.DT_NUM_INTEGER, ID_FLOAT = Glb.DT_NUM_FLOAT, ID_NUMERIC = Glb.DT_NUM_FIXED, ID_CURRENCY = Glb.DT_NUM_CURRENCY, ID_STRING = Glb.DT_CHAR, ID_PASSWORD = Glb.DT_CHAR_FIXED;
		public const int ID_DATE = Glb.DT_DATE, ID_TIME = Glb.DT_TIME, ID_DATETIME = Glb.DT_DATETIME, ID_MEMO = Glb.DT_DOC_TEXT, ID_BINARY = Glb.DT_DOC_OLE, ID_BOOL = Glb.DT_BOOLEAN, ID_OBJECT = Glb.DT_OBJECT;
		public const int REQ_XML = XMLDoc.FT_XML, REQ_JSON = XMLDoc.FT_JSON, RESPONSE_XML = XMLDoc.FT_XML;
		public const int ERR_OK = 40, ERR_MISSINGPARAMETER = 41; // what the graph libraries' UpdateGraphRS return
		// Utilities per le Formattazioni
		/// <summary>
		/// FMT_CHAR
		/// </summary>
		public const int FMT_CHAR = 0;
		/// <summary>
		/// FMT_NUM
		/// </summary>
		public const int FMT_NUM = 1;
		/// <summary>
		/// FMT_DAT1
		/// </summary>
		public const int FMT_DAT1 = 2;
		/// <summary>
		/// FMT_DAT2
		/// </summary>
		public const int FMT_DAT2 = 3;
		/// <summary>
		/// FMT_DAT3
		/// </summary>
		public const int FMT_DAT3 = 4;
		/// <summary>
		/// FMT_BOOL
		/// </summary>
		public const int FMT_BOOL = 5;
		/// <summary>
		/// FMT_DAT4
		/// </summary>
		public const int FMT_DAT4 = 6;
		/// <summary>
		/// FMT_DAT5
		/// </summary>
		public const int FMT_DAT5 = 7;
		/// <summary>
		/// FMT_DAT6
		/// </summary>
		public const int FMT_DAT6 = 8;
		/// <summary>
		/// Tipo numerico prevalente fra due valori
		/// </summary>
		internal static int NumericType(IDVariant i1, IDVariant i2) {
			// The operand with the larger VT_ code decides which arithmetic the callers use, so
			// results depend on how those codes are ordered.
			return (i1.Type > i2.Type) ? i1.Type : i2.Type;
		}
		/// <summary>
		/// Modulo Numerico
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <param name="i2">Valore 2</param>
		/// <returns>variant string</returns>
		public static IDVariant Mod(IDVariant i1, IDVariant i2) {
			// Both operands go through intValue before %. The sign follows the dividend, so -7 mod
			// 3 is -1, and a zero divisor throws DivideByZeroException.
			return new IDVariant(i1.intValue() % i2.intValue());
		}
		/// <summary>
		/// Pow
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <param name="i2">Valore 2</param>
		/// <returns>variant string</returns>
		public static IDVariant Pow(IDVariant i1, IDVariant i2) {
			// Always a double, even for integer inputs: Pow(2, 3) is 8.0.
			return new IDVariant(Math.Pow(i1.dblValue(), i2.dblValue()));
		}
		/// <summary>
		/// Moltiplicazione numerica
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <param name="i2">Valore 2</param>
		/// <returns>variant string</returns>
		public static IDVariant Mul(IDVariant i1, IDVariant i2) {
			switch (NumericType(i1, i2)) {
				case IDVariant.VT_DECIMAL:
					// The decimal branch throws OverflowException past decimal's range. The
					// integer branch multiplies two int values and does not widen the result.
					return new IDVariant(Decimal.Multiply(i1.decValue(), i2.decValue()));
				case IDVariant.VT_DOUBLE:
					return new IDVariant(i1.dblValue() * i2.dblValue());
				case IDVariant.VT_INTEGER:
					return new IDVariant(i1.intValue() * i2.intValue());
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Divisione Numerica
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <param name="i2">Valore 2</param>
		/// <returns>variant string</returns>
		public static IDVariant Div(IDVariant i1, IDVariant i2) {
			switch (NumericType(i1, i2)) {
				case IDVariant.VT_DECIMAL:
					// Dividing by zero throws DivideByZeroException in the decimal and integer
					// branches, and gives infinity or NaN in the double branch. Integer division
					// truncates toward zero: 7 / 2 is 3 and -7 / 2 is -3.
					return new IDVariant(Decimal.Divide(i1.decValue(), i2.decValue()));
				case IDVariant.VT_DOUBLE:
					return new IDVariant(i1.dblValue() / i2.dblValue());
				case IDVariant.VT_INTEGER:
					return new IDVariant(i1.intValue() / i2.intValue());
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Addizione Numerica
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <param name="i2">Valore 2</param>
		/// <returns>variant string</returns>
		public static IDVariant Add(IDVariant i1, IDVariant i2) {
			switch (NumericType(i1, i2)) {
				case IDVariant.VT_DECIMAL:
					return new IDVariant(Decimal.Add(i1.decValue(), i2.decValue()));
				case IDVariant.VT_DOUBLE:
					return new IDVariant(i1.dblValue() + i2.dblValue());
				case IDVariant.VT_INTEGER:
					return new IDVariant(i1.intValue() + i2.intValue());
				case IDVariant.VT_STRING:
					// When the wider type is string, both sides are concatenated as text.
					return new IDVariant(i1.stringValue() + i2.stringValue());
				case IDVariant.VT_DATETIME:
					DateTime d = i1.dateValue();
					// The second operand is a number of days, possibly fractional, and the date
					// must be the first operand. Days become milliseconds, then ticks at 10,000
					// per millisecond. With MILLISECONDS_PER_DAY at 86,400,000, adding 1.5 adds
					// 129,600,000 ms, which is 36 hours. Anything below a millisecond is dropped.
					long days = (long)(i2.dblValue() * Glb.MILLISECONDS_PER_DAY);
					return new IDVariant(new System.DateTime(d.Ticks + days * 10000));
				default:
					return new IDVariant();
			}
		}

		/// <summary>
		/// Sottrazione Numerica
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <param name="i2">Valore 2</param>
		/// <returns>variant string</returns>
		public static IDVariant Sub(IDVariant i1, IDVariant i2) {
			switch (NumericType(i1, i2)) {
				case IDVariant.VT_DECIMAL:
					return new IDVariant(Decimal.Subtract(i1.decValue(), i2.decValue()));
				case IDVariant.VT_DOUBLE:
					return new IDVariant(i1.dblValue() - i2.dblValue());
				case IDVariant.VT_INTEGER:
					return new IDVariant(i1.intValue() - i2.intValue());
				case IDVariant.VT_DATETIME:
					// Date minus date gives the gap in days as a double, so two dates 36 hours
					// apart give 1.5. Date minus a number goes back that many days, mirroring Add.
					if (i1.Type == IDVariant.VT_DATETIME && i2.Type == IDVariant.VT_DATETIME) {
						DateTime diff = i1.dateValue();
						return new IDVariant(((diff.Ticks - i2.dateValue().Ticks) / 10000) / (double)Glb.MILLISECONDS_PER_DAY);
					} else {
						DateTime s = i1.dateValue();
						long sub = (long)(i2.dblValue() * Glb.MILLISECONDS_PER_DAY);
						return new IDVariant(new DateTime(s.Ticks - sub * 10000));	
					}
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Negazione Numerica
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <returns>variant string</returns>
		public static IDVariant Neg(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_DECIMAL:
					return new IDVariant(Decimal.Negate(i1.decValue()));
				case IDVariant.VT_DOUBLE:
					return new IDVariant(-i1.dblValue());
				case IDVariant.VT_INTEGER:
					return new IDVariant(-i1.intValue());
				default:
					return new IDVariant();
			}
		}		
		/// <summary>
		/// Isnumber
		/// </summary>
		/// <param name="i1">Valore 1</param>
		/// <returns>variant string</returns>		
		public static bool IsNumber(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_STRING:
					// The copies are converted so the caller's value keeps its type. A string
					// counts as a number if it converts to either integer or double. Every
					// non-string type, null included, counts as a number.
					IDVariant dec = new IDVariant(i1);
					IDVariant dbl = new IDVariant(i1);
					dec.changeType(IDVariant.VT_INTEGER);
					dbl.changeType(IDVariant.VT_DOUBLE);
					return (dec.Type != IDVariant.VT_NULL || dbl.Type != IDVariant.VT_NULL);
				default:
					return true;
			}
		}
		/// <summary>
		/// Generatore di numeri casuali
		/// </summary>
		/// <returns>variant interger</returns>
		public static IDVariant Rnd() {
			// Uniform double in [0, 1) from the shared Glb.Random.
			return new IDVariant(Glb.Random.NextDouble());
		}
		/// <summary>
		/// Valore assoluto
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Abs(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_DECIMAL:
					return new IDVariant(Math.Abs(i1.decValue()));
				case IDVariant.VT_DOUBLE:
					return new IDVariant(Math.Abs(i1.dblValue()));
				case IDVariant.VT_INTEGER:
					return new IDVariant(Math.Abs(i1.intValue()));
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Int
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Int(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_DECIMAL:
					// Truncates toward zero in every branch: -2.7 gives -2. The double branch
					// returns a long-based variant.
					return new IDVariant(decimal.Truncate(i1.decValue()));
				case IDVariant.VT_DOUBLE:
					return new IDVariant((long)i1.dblValue());
				case IDVariant.VT_INTEGER:
					return i1;
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Ceiling
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Ceil(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_DOUBLE:
				case IDVariant.VT_DECIMAL:
					// Decimal input goes through double, so the result is a double and digits
					// beyond double precision are lost. Floor works the same way.
					return new IDVariant(Math.Ceiling(i1.dblValue()));
				case IDVariant.VT_INTEGER:
					return i1;
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Floor
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Floor(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_DOUBLE:
				case IDVariant.VT_DECIMAL:
					return new IDVariant(Math.Floor(i1.dblValue()));
				case IDVariant.VT_INTEGER:
					return i1;
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Round
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <param name="i2">Numero Decimali</param>
		/// <returns>variant interger</returns>
		public static IDVariant Round(IDVariant i1, IDVariant i2) {
			int inType = i1.Type;
			int dec = i2.intValue();
			// Decimal input with non-negative places rounds exactly, with halves away from zero:
			// 2.5 gives 3 and -2.5 gives -3, where Decimal.Round's default would give 2.
			if (inType == IDVariant.VT_DECIMAL && dec >= 0) {
					return new IDVariant(Decimal.Round(i1.decValue(),
																		 dec,
																		 MidpointRounding.AwayFromZero));
			}

			// Otherwise the value is scaled by 10^dec, rounded half away from zero through long,
			// and scaled back. A negative dec rounds to tens, hundreds and so on: 1234 with -2
			// gives 1200.
			double d = i1.dblValue();
			double pot = Math.Pow(10, dec);
			d *= pot;
			d = (long)Math.Round(d, MidpointRounding.AwayFromZero);
			d /= pot;

			Decimal dd;

			switch (inType) {
				case IDVariant.VT_DECIMAL:
					// Only a decimal with negative dec reaches here. The double result goes back
					// to decimal with no fractional places.
					dd = new decimal(d);
					return new IDVariant(Decimal.Round(dd, (dec > 0) ? dec : 0, MidpointRounding.AwayFromZero));
				default:
					return new IDVariant(d);
			}
		}
		/// <summary>
		/// Trunc
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <param name="i2">Numero Decimali</param>
		/// <returns>variant interger</returns>
		public static IDVariant Trunc(IDVariant i1, IDVariant i2) {
			IDVariant retVal;
			int inType = i1.Type;
			int dec = i2.intValue();

			// Truncates toward zero at dec places: 1234.56 with 1 gives 1234.5, and 1234 with -1
			// gives 1230.
			double pot = Math.Pow(10, dec);

			if (inType == IDVariant.VT_DECIMAL) {
				decimal d = i1.decValue();
				decimal divisor = new decimal(pot);
				d *= divisor;
				d = decimal.Truncate(d);
				d /= divisor;
				retVal = new IDVariant(d);
			} else {
				double dd = i1.dblValue();
				dd *= pot;
				dd = (long)dd;
				dd /= pot;
				retVal = new IDVariant(dd);
				// Converted back to the input type, so an integer input stays integer.
				retVal.changeType(i1.Type);
			}
			return retVal;
		}
		/// <summary>
		/// Sign
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Sign(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_DECIMAL:
					// Always an integer -1, 0 or 1.
					return new IDVariant((int)Math.Sign(i1.decValue()));
				case IDVariant.VT_DOUBLE:
					if (i1.dblValue() == 0)
						return new IDVariant(0);
					else
						if (i1.dblValue() > 0)
						return new IDVariant(1);
					else
						return new IDVariant(-1);
				case IDVariant.VT_INTEGER:
					if (i1.intValue() == 0)
						return new IDVariant(0);
					else
						if (i1.intValue() > 0)
						return new IDVariant(1);
					else
						return new IDVariant(-1);
				default:
					return new IDVariant();
			}
		}
		/// <summary>
		/// Radice Quadrata
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Sqrt(IDVariant i1) {
			// These Math wrappers take any input. Out-of-domain values give NaN or infinity, not
			// an exception.
			return new IDVariant(Math.Sqrt(i1.dblValue()));
		}
		/// <summary>
		/// Esponenziale
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Exp(IDVariant i1) {
			return new IDVariant(Math.Exp(i1.dblValue()));
		}
		/// <summary>
		/// Logaritmo
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Log(IDVariant i1) {
			return new IDVariant(Math.Log(i1.dblValue()));
		}
		/// <summary>
		/// Logaritmo in base 10
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Log10(IDVariant i1) {
			// Base-10 log is computed as ln(x)/ln(10), so zero gives negative infinity.
			return new IDVariant(Math.Log(i1.dblValue()) / Math.Log(10));
		}
		/// <summary>
		/// Seno
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Sin(IDVariant i1) {
			return new IDVariant(Math.Sin(i1.dblValue()));
		}
		/// <summary>
		/// Coseno
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Cos(IDVariant i1) {
			return new IDVariant(Math.Cos(i1.dblValue()));
		}
		/// <summary>
		/// Tan
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Tan(IDVariant i1) {
			return new IDVariant(Math.Tan(i1.dblValue()));
		}
		/// <summary>
		/// Arco Seno
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant ArcSin(IDVariant i1) {
			return new IDVariant(Math.Asin(i1.dblValue()));
		}
		/// <summary>
		/// Arco Coseno
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant ArcCos(IDVariant i1) {
			return new IDVariant(Math.Acos(i1.dblValue()));
		}
		/// <summary>
		/// Arco Tan
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant ArcTan(IDVariant i1) {
			return new IDVariant(Math.Atan(i1.dblValue()));
		}
		/// <summary>
		/// Cot
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Cot(IDVariant i1) {
			// The tangent of 0 is 0, so Cot(0) is positive infinity.
			return new IDVariant(1/Math.Tan(i1.dblValue()));
		}
		/// <summary>
		/// Seno Iperbolico
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Sinh(IDVariant i1) {
			double d = i1.dblValue();
			// Math.Exp overflows to infinity beyond about 709, so Sinh and Cosh become infinite
			// for large |x|.
			return new IDVariant( 0.5 * (Math.Exp(d) - Math.Exp(-d)) );
		}
		/// <summary>
		/// Coseno Iperbolico
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Cosh(IDVariant i1) {
			double d = i1.dblValue();
			return new IDVariant( 0.5 * (Math.Exp(d) + Math.Exp(-d)) );
		}
		/// <summary>
		/// Tan Iperbolica
		/// </summary>
		/// <param name="i1">Numero</param>
		/// <returns>variant interger</returns>
		public static IDVariant Tanh(IDVariant i1) {
			double d = i1.dblValue();
			return new IDVariant( (Math.Exp(2 * d) - 1) / (Math.Exp(2 * d) + 1) );
		}
		/// <summary>
		/// PI
		/// </summary>
		/// <returns>variant interger</returns>
		public static IDVariant PI() {
			return new IDVariant(Math.PI);
		}
		/// <summary>
		/// Converte il numero passato da Radianti a Gradi
		/// </summary>
		/// <param name="i1">Radianti</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToDegrees(IDVariant i1) {
			// Math.PI gives 180.
			return new IDVariant(i1.dblValue() * 360/(2*Math.PI));
		}
		/// <summary>
		/// Converte il numero passato da gradi a radianti
		/// </summary>
		/// <param name="i1">Gradi</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToRadians(IDVariant i1) {
			return new IDVariant(i1.dblValue() * 2 * Math.PI / 360);
		}
		/// <summary>
		/// Data e ora attuali, al secondo.
		/// </summary>
		/// <returns>variant interger</returns>
		public static IDVariant Now() {
			// Ticks / 10000 gives milliseconds, and subtracting n % 1000 drops the sub-second
			// part: 12:00:05.789 becomes 12:00:05.000. This is local server time.
			long n = System.DateTime.Now.Ticks/10000;
			n -= n % 1000;
			return new IDVariant(new DateTime(n * 10000));
		}
		/// <summary>
		/// Data Attuale.
		/// </summary>
		/// <returns>variant interger</returns>
		public static IDVariant Today() {
			long n = System.DateTime.Now.Ticks/10000;
			// Ticks count from midnight of 0001-01-01, so n % MILLISECONDS_PER_DAY is the time of
			// day, and removing it leaves local midnight.
			n -= n % Glb.MILLISECONDS_PER_DAY;
			return new IDVariant(new DateTime(n * 10000));
		}
		/// <summary>
		/// Ora attuale.
		/// </summary>
		/// <returns>variant interger</returns>
		public static IDVariant Time() {
			long n = System.DateTime.Now.Ticks/10000;
			// Keeps only the time of day in milliseconds and moves it onto a fixed anchor date
			// derived from Glb.BASE_DATE. ToTime uses the identical expression, so the two must
			// change together.
			n = (n % Glb.MILLISECONDS_PER_DAY)- Glb.BASE_DATE + 62135596800000L;
			return new IDVariant(new DateTime(n * 10000));
		}
		/// <summary>
		/// Crea una data a partire da una data scomposta in integer.
		/// </summary>
		/// <param name="y">Anno</param>
		/// <param name="m">Mese</param>
		/// <param name="d">Giorno</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToDate(IDVariant y, IDVariant m, IDVariant d) {
			int year, month, day;
			year = y.intValue();
			month = m.intValue();
			day = d.intValue();
			bool exitWhile = false;
			while (!exitWhile) {
				exitWhile = true;
				// Overflowing months and days are carried forward until the date is valid. (2023,
				// 14, 1) gives 2024-02-01 and (2023, 1, 32) gives 2023-02-01. (2023, 12, 32)
				// carries into 2024-01-01 on the second pass. A zero or negative part ends in
				// ArgumentOutOfRangeException.
				if (month > 12) {
					year += ((month - 1) / 12);
					month = ((month - 1) % 12) + 1;
				}
				if (day > DateTime.DaysInMonth(year, month)) {
					day -= DateTime.DaysInMonth(year, month);
					month += 1;
					exitWhile = false;
				}
			}
			IDVariant ret = new IDVariant(new DateTime(year, month, day));
			return ret;
		}

		/// <summary>
		/// Crea un'Ora a partire da una Ora scomposta in integer.
		/// </summary>
		/// <param name="h">Ore</param>
		/// <param name="m">Minuti</param>
		/// <param name="s">Secondi</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToTime(IDVariant h, IDVariant m, IDVariant s) {
			// Total seconds are turned into milliseconds and wrapped to one day, so 25:00:00
			// becomes 01:00:00. Example: 1, 30, 15 gives 5,415 s, or 5,415,000 ms. The anchor
			// expression must stay identical to Time().
			long n = (h.intValue() * 3600 + m.intValue() * 60 + s.intValue()) * 1000L;
			n = (n % Glb.MILLISECONDS_PER_DAY) - Glb.BASE_DATE + 62135596800000L;
			return new IDVariant(new DateTime(n * 10000));
		}
		/// <summary>
		/// Crea un DateTime partendo da data e tempo in integer.
		/// </summary>
		/// <param name="y">Anno</param>
		/// <param name="m">Mese</param>
		/// <param name="d">Giorno</param>
		/// <param name="h">Ore</param>
		/// <param name="i">Minuti</param>
		/// <param name="s">Secondi</param>
		/// <returns>variant interger</returns>
		public static IDVariant DateTimeEx(IDVariant y, IDVariant m, IDVariant d, IDVariant h, IDVariant i, IDVariant s) {
			// No normalisation here: any out-of-range part throws ArgumentOutOfRangeException from
			// the DateTime constructor.
			return new IDVariant(new DateTime(y.intValue(), m.intValue(), d.intValue(), h.intValue(), i.intValue(), s.intValue()));
		}
		/// <summary>
		/// Anno della data
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant Year(IDVariant d) {
			IDVariant ret = new IDVariant(d.dateValue().Year);
			return ret;
		}
		/// <summary>
		/// Mese della data
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant Month(IDVariant d) {
			IDVariant ret = new IDVariant(d.dateValue().Month);
			return ret;
		}
		/// <summary>
		/// Giorno del mese
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant Day(IDVariant d) {
			IDVariant ret = new IDVariant(d.dateValue().Day);
			return ret;
		}
		/// <summary>
		/// Ora della data
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant Hour(IDVariant d) {
			IDVariant ret = new IDVariant(d.dateValue().Hour);
			return ret;
		}
		/// <summary>
		/// Minuti dell'ora
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant Minute(IDVariant d) {
			IDVariant ret = new IDVariant(d.dateValue().Minute);
			return ret;
		}
		/// <summary>
		/// Secondi del minuto
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant Second(IDVariant d) {
			IDVariant ret = new IDVariant(d.dateValue().Second);
			return ret;
		}
		/// <summary>
		/// Giornodella settimana
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant WeekDay(IDVariant d) {
			// DayOfWeek numbers Sunday as 0, so the result runs from 1 for Sunday to 7 for
			// Saturday.
			IDVariant ret = new IDVariant((int)(d.dateValue().DayOfWeek + 1));
			return ret;
		}
		/// <summary>
		/// Giorno dell'anno
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant YearDay(IDVariant d) {
			IDVariant ret = new IDVariant(d.dateValue().DayOfYear);
			return ret;
		}
		/// <summary>
		/// Settimana dell'anno
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant Week(IDVariant d) {
			DateTime dt = d.dateValue();
			GregorianCalendar cal = new GregorianCalendar();
			// Week rule and first day of week come from the current thread culture, so the same
			// date can get a different number under it-IT and en-US.
			CalendarWeekRule calendarWeekRule = CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
			DayOfWeek firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek; 
			IDVariant ret = new IDVariant(cal.GetWeekOfYear(dt, calendarWeekRule, firstDayOfWeek));
			return ret;
		}
		/// <summary>
		/// Data da una data
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant GetDate(IDVariant d) {
			// Rebuilding through ToDate drops the time of day.
			return ToDate(Year(d), Month(d), Day(d));
		}
		/// <summary>
		/// Tempo da una data
		/// </summary>
		/// <param name="d">Data</param>
		/// <returns>variant interger</returns>
		public static IDVariant GetTime(IDVariant d) {
			// Goes through ToTime, so the original date is replaced by the fixed anchor date of
			// time-only values.
			return ToTime(Hour(d), Minute(d), Second(d));
		}
		/// <summary>
		/// IsDate
		/// </summary>
		/// <param name="i1">Stringa da vere se convertibile a data</param>
		/// <returns>variant interger</returns>
		public static bool IsDate(IDVariant i1) {
			switch (i1.Type) {
				case IDVariant.VT_STRING:
					IDVariant dat = ToDateTime(i1);
					// A string is a date when it parses to anything but DateTime.MinValue. Every
					// non-string type, null included, returns true.
					return (dat.Type == IDVariant.VT_DATETIME && dat.dateValue() != DateTime.MinValue);
				default:
					return true;
			}
		}
		/// <summary>
		/// DateAdd
		/// </summary>
		/// <param name="dp">yyyy-q-m-y-d (anno mese e giorno in modo dinamico) </param>
		/// <param name="n">numero della parte da massaggare</param>
		/// <param name="d">data su cui effettuare l'operaz</param>
		/// <returns>variant string</returns>
		public static IDVariant DateAdd(IDVariant dp, IDVariant n, IDVariant d) {
			String s = dp.stringValue();
			int u = n.intValue();
			DateTime dat = d.dateValue();
			// Unit codes are case-sensitive, and an unknown code returns the date unchanged. "m"
			// is months and "n" minutes. "y", "d" and "w" all add days, "ww" adds weeks, and "q"
			// adds three months. AddMonths clamps to the month end, so 31 January plus one month
			// is the last day of February.
			if (s.Equals("yyyy")) {
				dat = dat.AddYears(u);
			} else if (s.Equals("q")) {
				dat = dat.AddMonths(u * 3);
			} else if (s.Equals("m")) {
				dat = dat.AddMonths(u);
			} else if (s.Equals("y") || s.Equals("d") || s.Equals("w")) {
				dat = dat.AddDays(u);
			} else if (s.Equals("ww")) {
				dat = dat.AddDays(u * 7);
			} else if (s.Equals("h")) {
				dat = dat.AddHours(u);
			} else if (s.Equals("n")) {
				dat = dat.AddMinutes(u);
			} else if (s.Equals("s")) {
				dat = dat.AddSeconds(u);
			}
			IDVariant ret = new IDVariant(dat);
			return ret;
		}
		/// <summary>
		/// Completa una stringa a Sinistra
		/// </summary>
		/// <param name="Str">Stringa da Completare.</param>
		/// <param name="Length">Lunghezza complessiva</param>
		/// <param name="Filler">OPZIONALE: Carattere di default: spazio</param>
		/// <param name="IsLeft">true: completa le stringa a sinistra, fasle a destra</param>
		/// <returns>variant string</returns>
		public static IDVariant FillLR(IDVariant Str, IDVariant Length, IDVariant Filler, bool IsLeft) {
			string s = Str.stringValue();
			int max = Length.intValue();

			// Returns the input itself when it is already at least Length long. It is never
			// truncated.
			if (s.Length >= max)
				return Str;

			char c = ' ';
			// Only the first character of Filler is used, and an empty filler means a space.
			// ("42", 5, "0", left) gives "00042".
			if (Filler.stringValue().Length > 0)
				c = Filler.stringValue()[0];
			StringBuilder app = new StringBuilder(max - s.Length);
			int i;
			for (i = 0; i < max - s.Length; i++) {
				app.Append(c);
			}
			IDVariant ret;
			if (IsLeft) {
				ret = new IDVariant(app+""+s);
			} else {
				ret = new IDVariant(s+""+app);
			}
			return ret;
		}
		/// <summary>
		/// Cerca in una una snotropposta stringa un altra stringa
		//  Ritorna la posizione di Start nella stringa CharExpr, 0  non c'è.
		/// </summary>
		/// <param name="OrgStr">Stringa Principale</param>
		/// <param name="SrcStr">Stringa Secondaria da ricercare</param>
		/// <returns>variant interger</returns>
		public static IDVariant Find(IDVariant OrgStr, IDVariant SrcStr) {
			return Find(OrgStr, SrcStr, new IDVariant(0));
		}
		/// <summary>
		/// Cerca in una una snotropposta stringa un altra stringa
		//  Ritorna la posizione di Start nella stringa CharExpr, 0  non c'è.
		/// </summary>
		/// <param name="OrgStr">Stringa Principale</param>
		/// <param name="SrcStr">Stringa Secondaria da ricercare</param>
		/// <param name="StartPos">Da Dove partiamo a sercare</param>
		/// <returns>variant interger</returns>
		public static IDVariant Find(IDVariant OrgStr, IDVariant SrcStr, IDVariant StartPos) {
			int st = StartPos.intValue();
			// StartPos and the result are 1-based. A start of 0 or 1 searches from the beginning,
			// and a result of 0 means not found. A start past the end makes IndexOf throw, which
			// maps to 0. An empty search string matches at the start position itself.
			if (st > 0) st--;
			try {
				int indx = OrgStr.stringValue().IndexOf(SrcStr.stringValue(), st);
				return new IDVariant(indx + 1);
			} catch (Exception) {
				return new IDVariant(0);
			}
		}
		/// <summary>
		/// Cerca in una una snotropposta stringa un altra stringa
		//  Ritorna la posizione di Start nella stringa CharExpr, 0  non c'è. (Operazione Inversa)
		/// </summary>
		/// <param name="OrgStr">Stringa Principale</param>
		/// <param name="SrcStr">Stringa Secondaria da ricercare</param>
		/// <returns>variant interger</returns>
		public static IDVariant ReverseFind(IDVariant OrgStr, IDVariant SrcStr) {
			// The default start is the length, which becomes the last index after the 1-based
			// shift, so the whole string is searched: "a.b.c" searching "." gives 4.
			return ReverseFind(OrgStr, SrcStr, new IDVariant(OrgStr.stringValue().Length));		
		}
		/// <summary>
		/// Cerca in una una snotropposta stringa un altra stringa
		//  Ritorna la posizione di Start nella stringa CharExpr, 0  non c'è. (Operazione Inversa)
		/// </summary>
		/// <param name="OrgStr">Stringa Principale</param>
		/// <param name="SrcStr">Stringa Secondaria da ricercare</param>
		/// <param name="StartPos">Da Dove partiamo a sercare</param>
		/// <returns>variant interger</returns>
		public static IDVariant ReverseFind(IDVariant OrgStr, IDVariant SrcStr, IDVariant StartPos) {
			int st = StartPos.intValue();
			if (st > 0) st--;
			try {
				int indx = OrgStr.stringValue().LastIndexOf(SrcStr.stringValue(), st);
				return new IDVariant(indx + 1);
			} catch (Exception) {
				return new IDVariant(0);
			}
		}
		/// <summary>
		/// SubStr a partire da una posizione
		/// </summary>
		/// <param name="OrgStr">Stringa Principale</param>
		/// <param name="Start">Posizione di Partenza</param>
		/// <returns>variant string</returns>
		public static IDVariant SubStr(IDVariant OrgStr, IDVariant Start) {
			return SubStr(OrgStr, Start, new IDVariant(2147483647));
		}
		/// <summary>
		/// SubStr a partire da una posizione, per una certa lunghezza
		/// </summary>
		/// <param name="OrgStr">Stringa Principale</param>
		/// <param name="Start">Posizione di Partena</param>
		/// <param name="Length">Lunghezza</param>
		/// <returns>variant string</returns>
		public static IDVariant SubStr(IDVariant OrgStr, IDVariant Start, IDVariant Length) {
			int n = Length.intValue();
			String stringOrigin = OrgStr.stringValue();
			// Null input returns null before the Length check; a non-positive Length on non-null
			// input returns "".
			if (OrgStr.Type == IDVariant.VT_NULL) {
				return new IDVariant();
			}
			if (n <= 0) {
				return new IDVariant("");
			}
			int subStart = Start.intValue();
			if (subStart > 0)
				subStart--;
			// The end is computed in long, so Start plus Int32.MaxValue from the two-argument
			// overload cannot overflow. Positions are 1-based and a start of 0 acts as 1. A
			// negative start still counts against Length: (-3, 5) returns the first two
			// characters. SubStr("abcdef", 3, 2) gives "cd", and a start past the end gives "".
			int subEnd = (long)subStart + (long)n > int.MaxValue ? int.MaxValue : subStart + n;
			if (subStart < 0) subStart = 0;
			if (subEnd > stringOrigin.Length) subEnd = stringOrigin.Length;
			if (subStart > subEnd) subStart = subEnd;
			return new IDVariant(OrgStr.stringValue().Substring(subStart, subEnd - subStart));
		}
		/// <summary>
		/// Left di una certa stringa.
		/// </summary>
		/// <param name="OrgStr">Stringa Originale</param>
		/// <param name="Length">Lunghezza</param>
		/// <returns>variant string</returns>
		public static IDVariant Left(IDVariant OrgStr, IDVariant Length) {
			return SubStr(OrgStr, new IDVariant(1), Length);
		}
		/// <summary>
		/// Right di una certa stringa.
		/// </summary>
		/// <param name="OrgStr">Stringa Originale</param>
		/// <param name="Length">Lunghezza</param>
		/// <returns>variant string</returns>
		public static IDVariant Right(IDVariant OrgStr, IDVariant Length) {
			int n = Length.intValue();
			String stringOrigin = OrgStr.stringValue();
			if (n <= 0) {
				return new IDVariant("");
			}
			// The count becomes a 1-based start: "abcdef" with 2 gives start 5 and "ef". A count
			// above the length gives a start of zero or below, so the whole string is returned. A
			// non-positive count returns "" even for null input.
			int start = stringOrigin.Length - (n-1);
			return SubStr(OrgStr, new IDVariant(start));
		}
		/// <summary>
		/// Length.
		/// </summary>
		/// <param name="Str">Stringa</param>
		/// <returns>variant string</returns>
		public static IDVariant Length(IDVariant Str) {
			return new IDVariant(Str.stringValue().Length);
		}
		/// <summary>
		/// Minuscolo
		/// </summary>
		/// <param name="Str">Stringa</param>
		/// <returns>variant string</returns>
		public static IDVariant Lower(IDVariant Str) {
			// ToLower and ToUpper without a culture use the current thread culture.
			return new IDVariant(Str.stringValue().ToLower());
		}
		/// <summary>
		/// Maiuscolo
		/// </summary>
		/// <param name="Str">Stringa</param>
		/// <returns>variant string</returns>
		public static IDVariant Upper(IDVariant Str) {
			return new IDVariant(Str.stringValue().ToUpper());
		}
		/// <summary>
		/// Replace
		/// </summary>
		/// <param name="StrOrg">Stringa Originale</param>
		/// <param name="StrSrc">Stringa Sostituita</param>
		/// <param name="StrRep">Stringa Attuale</param>
		/// <returns>variant string</returns>
		public static IDVariant Replace(IDVariant StrOrg, IDVariant StrSrc, IDVariant StrRep) {
			String stringOrigin = StrOrg.stringValue();
			String stringSource = StrSrc.stringValue();
			String stringRep = StrRep.stringValue();
			// String.Replace throws ArgumentException when the search string is empty.
			return new IDVariant(stringOrigin.Replace(stringSource, stringRep));
		}
		/// <summary>
		/// Tronca gli spazi
		/// </summary>
		/// <param name="StrOrg">Stringa Originale</param>
		/// <param name="FlLeft">sx</param>
		/// <param name="FlRight">dx</param>
		/// <returns>variant string</returns>
		public static IDVariant Trim(IDVariant StrOrg, bool FlLeft, bool FlRight) {
			// Null stays null. Char.IsWhiteSpace also strips tabs and line breaks.
			if (StrOrg.Type == IDVariant.VT_NULL) {
				return new IDVariant();
			}
			StringBuilder stringOrigin = new StringBuilder(StrOrg.stringValue());
			if (FlRight) {
				while (stringOrigin.Length > 0 &&
									Char.IsWhiteSpace(stringOrigin[stringOrigin.Length - 1])) {
					// The count argument always evaluates to 1, so one trailing character is
					// removed per pass.
					stringOrigin.Remove(stringOrigin.Length - 1, stringOrigin.Length - (stringOrigin.Length - 1));
				} 
			}
			if (FlLeft) {
				while (stringOrigin.Length > 0 &&
									Char.IsWhiteSpace(stringOrigin[0])) {
					stringOrigin.Remove(0, 1);
				} 
			}
			return new IDVariant(stringOrigin.ToString());
		}
		/// <summary>
		/// Replicate di una stringa
		/// </summary>
		/// <param name="Char">Stringa da Replicare</param>
		/// <param name="Len">numero</param>
		/// <returns>variant string</returns>
		public static IDVariant Replicate(IDVariant Char, IDVariant Len) {
			String c = Char.stringValue();
			char app;
			// Only the first character is repeated, or a space when Char is empty. A count of zero
			// or less gives "". ("ab", 3) gives "aaa".
			if (c.Length > 0) {
				app = c[0];
			} else {
				app = ' ';
			}
			int n = Len.intValue();
			StringBuilder str = new StringBuilder();
			for (int i = 0; i < n; i++) {
				str.Append(app);
			}
			return new IDVariant(str.ToString());
		}
		/// <summary>
		/// Sostituzione di una certa stringa, a parita di posizione.
		/// </summary>
		/// <param name="StrOrg">Stringa Originale</param>
		/// <param name="Start">Inizio sostituzione</param>
		/// <param name="Length">Stringa da Sostituire</param>
		/// <param name="Source">Stringa Nuova</param>
		/// <returns>variant string</returns>
		public static IDVariant Substitute(IDVariant StrOrg, IDVariant Start, IDVariant Length, IDVariant Source) {
			StringBuilder ret = new StringBuilder(StrOrg.stringValue());
			String s = new StringBuilder(Source.stringValue()).ToString();
			int j = Start.intValue();
			int i = Length.intValue();
			// Start is a 0-based index here, unlike SubStr. The Length characters at Start are
			// replaced by Source, which may have a different length: ("abcdef", 1, 2, "XY") gives
			// "aXYdef". A window outside the string throws ArgumentOutOfRangeException.
			ret = ret.Replace(ret.ToString(j, (j+i)-j), s, j, (j+i)-j);
			return new IDVariant(ret.ToString());
		}
		/// <summary>
		/// ASCII di un carattere
		/// </summary>
		/// <param name="Cod">stringa</param>
		/// <returns>variant string</returns>
		public static IDVariant ASCII(IDVariant Cod) {
			String st = Cod.stringValue();
			// Only the first character is read. An empty string gives a default variant.
			if (st.Length > 0)
				return new IDVariant(PdfFont.WinAnsiDecode(st[0]));
			return new IDVariant();
		}
		/// <summary>
		/// CHAR di un codice ANSI
		/// </summary>
		/// <param name="Cod">intero</param>
		/// <returns>variant string</returns>
		public static IDVariant CHR(IDVariant Cod) {
			// Codes below 256 are decoded as one byte of the ANSI code page 1252 (the one ASC
			// reads back). Larger codes are Unicode code
			// points; ConvertFromUtf32 throws for surrogate values and values above 0x10FFFF.
			if (Cod.intValue() < 256) {
				byte[] Buffer = new byte[1] { (byte)Cod.intValue() };
				string TheChar = System.Text.Encoding.GetEncoding(1252).GetString(Buffer);
				return new IDVariant(TheChar);				
			} else {
				return new IDVariant(System.Char.ConvertFromUtf32(Cod.intValue()));
			}
		}
		/// <summary>
		/// Conversione Ad Integer
		/// </summary>
		/// <param name="i1">Valore</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToInteger(IDVariant i1){
			// Returns the same instance when no conversion is needed, so changing the result also
			// changes the argument. ToFloat and ToCurrency behave the same way.
			if (i1.Type == IDVariant.VT_INTEGER)
				return i1;
			return new IDVariant(i1.intValue());}
		/// <summary>
		/// Conversione Ad Float
		/// </summary>
		/// <param name="i1">Valore</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToFloat(IDVariant i1){
			if (i1.Type == IDVariant.VT_DOUBLE)
				return i1;
			return new IDVariant(i1.dblValue());}
		/// <summary>
		/// Conversione Ad Currency
		/// </summary>
		/// <param name="i1">Valore</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToCurrency(IDVariant i1){
			if (i1.Type == IDVariant.VT_DECIMAL)
				return i1;
			return new IDVariant(i1.decValue());}
		/// <summary>
		/// Converte un Valore in una data
		/// </summary>
		/// <param name="i1">Valore</param>
		/// <returns>Variant DateTine</returns>
		public static IDVariant ToDateTime(IDVariant i1) {
			return ToDateTime(i1, null);
		}
		/// <summary>
		/// Converte un Valore in una data
		/// </summary>
		/// <param name="i1">Valore</param>
		/// <param name="Mask">Mask (Opzionale)</param>
		/// <returns>Variant DateTine</returns>
		public static IDVariant ToDateTime(IDVariant i1, IDVariant Mask) {
			// Nei milioni di chiamate a ToDateTime
			// viene valutato il tipo come primissima operazione
			if (i1.Type == IDVariant.VT_DATETIME)
				return i1;
			// Se non è una Data E' Un String
			if (i1.Type == IDVariant.VT_STRING) {
				try {
					// Gli Spazi Vengono Considerati Null
					string s = i1.stringValue().Trim();
					if (s.Length == 0)
						return new IDVariant();
					// Culture Inglese "Americano"
					IFormatProvider culture = new CultureInfo("en-US", false);
					// Tento lo Smilitaglia  
					string s1 = null;
					string s2 = null;
					// The string is split at the first space into a date part and a time part.
					// With no space, any "/", "-" or "." makes the whole string a date part,
					// otherwise it is a time part. So "10:30" is parsed as a time, while "10.30"
					// is tried only as a date.
					if (s.IndexOf(" ") != -1) {
						s1 = s.Substring(0, s.IndexOf(" "));
						s2 = s.Substring(s.IndexOf(" ") + 1);
					} else if (s.IndexOf("/") != -1 || s.IndexOf("-") != -1 || s.IndexOf(".") != -1) {
						s1 = s;
					} else {
						s2 = s;
					}
					// DateTime.MinValue marks a part that did not parse, so an input that really
					// is 0001-01-01 counts as no date.
					DateTime d1 = DateTime.MinValue;
					DateTime d2 = DateTime.MinValue;
					bool flo = false;
					// Nuovi Formati
					if (s1 != null) {
						if (Mask != null) {
							try {
								// Mask letters are mapped to .NET specifiers in this order: m to M
								// (month), then n to m (minute), then h to H (24-hour). Swapping
								// the first two steps would turn minutes into months. Example:
								// "dd/mm/yyyy" becomes "dd/MM/yyyy". Only the date part is parsed
								// with the mask, and on a FormatException the standard patterns
								// below are tried.
								string tstInnerForm = Mask.stringValue().Replace('m', 'M');
								tstInnerForm = tstInnerForm.Replace('n', 'm');
								tstInnerForm = tstInnerForm.Replace('h', 'H');
								d1 = DateTime.ParseExact(s1, tstInnerForm, culture, DateTimeStyles.AllowWhiteSpaces);
							} catch (FormatException) {
							}
						}
						if (d1 == DateTime.MinValue) {
							// Parsing uses en-US with user overrides off, so "/" and ":" in the
							// patterns resolve to those same characters whatever the server
							// culture is. The first pattern that parses wins: DefaultDateMask
							// first, then the day-first patterns before the year-first ones. So
							// "02/03/2020" is 2 March unless DefaultDateMask matches it first.
							// DatePatterns is filled once, when IDL is first initialised, so a
							// later change to DefaultDateMask is not seen here.
							for (int i = 0; i < DatePatterns.Length; i++) {
								try {
									d1 = DateTime.ParseExact(s1, DatePatterns[i], culture, DateTimeStyles.AllowWhiteSpaces);
									break;
								} catch (FormatException) {}
							}
						}
					}
					if (s2 != null) {
						// Longer patterns come first, "H:m:s" before "H:m", so "10:30:15" keeps
						// its seconds. Only hour, minute and second are kept, and the date the
						// pattern defaults to is discarded.
						for (int i = 0; i < TimePatterns.Length; i++) {
							try {
								d2 = DateTime.ParseExact(s2, TimePatterns[i], culture, DateTimeStyles.AllowWhiteSpaces);
								d2 = new DateTime(1, 1, 1, d2.Hour, d2.Minute, d2.Second);
								// flo records that a time was parsed. A parsed midnight rebuilt on
								// 0001-01-01 equals DateTime.MinValue, which is also the "not
								// parsed" marker. Without this flag an input of "00:00" would be
								// rejected as unrecognised.
								flo = true;
								break;
							} catch (FormatException) { 
							
							}
						}
					}
					// Nessuna parte della stringa è stata riconosciuta
					if (d1 == DateTime.MinValue && d2 == DateTime.MinValue && ! flo) {
						return new IDVariant();
					}
					// Date and time are summed in milliseconds. d2 sits on 0001-01-01, so its
					// ticks are just the time of day. Anything below one millisecond is dropped.
					long d = 0;
					if (d1 != DateTime.MinValue) {
						d += d1.Ticks / 10000;
                    }
					if (d2 != DateTime.MinValue) {
						d += d2.Ticks / 10000;
                    }
					if (d1 == DateTime.MinValue) {
						if (d2 != DateTime.MinValue || flo) {
							// A time with no date is moved onto a fixed anchor date built from
							// 1970-01-01 and Glb.BASE_DATE, so time-only values share one date
							// part.
							d += new DateTime (1970, 1, 1).Ticks / 10000 - Glb.BASE_DATE;
                        }
                    }
					return new IDVariant(new DateTime(d * 10000));

				} catch (System.Exception) {
					// Any exception other than the FormatExceptions caught in the pattern loops
					// ends here and yields a null variant instead of propagating.
					return new IDVariant();
				}
			} else {
				return new IDVariant(i1.dateValue());
			}
		}
		/// <summary>
		/// Converte un Valore in stringa
		/// </summary>
		/// <param name="i1">Valore</param>
		/// <returns>variant interger</returns>
		public static IDVariant ToString(IDVariant i1) { 
			if (i1.Type == IDVariant.VT_STRING) return i1;
			return new IDVariant(i1.stringValue()); 
		}
		/// <summary>
		/// Converte un data in una stringa serializzabile in SOAP/XML 1.0
		/// Questo vuol dire ad esempio anche le classi .NET sanno interpretare il formato;
		/// </summary>
		/// <param name="dt">Valore</param>
		/// <returns>Variant stringa nel seguente formato 2010-10-15T11:18:00.000Z</returns>
		public static IDVariant DateToISOString (IDVariant dt) {
			DateTime d = dt.dateValue();
			// The value is converted to UTC first, so K writes "Z": a local 12:18 at UTC+1 gives
			// "...T11:18:00.000Z". ToUniversalTime treats an unspecified kind as local.
			return new IDVariant(d.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffK"));
		}
		/// <summary>
		/// Converte una stringa serializzata in formato SOAP/XML 1.0 in una Data
		/// </summary>
		/// <param name="s">stringa nel seguente formato 2010-10-15T11:18:00.000Z</param>
		/// <returns>Variant data (in locale)</returns>
		public static IDVariant ISOStringToDate (IDVariant s) {
			// The input must match exactly, including three fractional digits, or a
			// FormatException reaches the caller. A "Z" or offset suffix makes the result come
			// back in server local time.
			return new IDVariant(DateTime.ParseExact(s.stringValue(), "yyyy-MM-ddTHH:mm:ss.fffK", CultureInfo.InvariantCulture));
		}
		/// <summary>
		/// Gestisce i casi i provenienza di valori nulli resitutendo il valore mandato in ingresso
		/// </summary>
		/// <param name="i1">Valore in ingresso</param>
		/// <param name="i2">Valore restituito in caso di valore Null di i1</param>
		/// <returns>i1 se non è nullo -i2 se i1 è nullo</returns>
		public static IDVariant NullValue(IDVariant i1, IDVariant i2) {
			// Returns i2 itself, not a copy.
			if (i1.Type == IDVariant.VT_NULL)
				return i2;
			return i1;
		}
		/// <summary>
		/// Gestisce i casi i provenienza di valori nulli resitutendo il valore mandato in ingresso
		/// </summary>
		/// <param name="i1">Valore in ingresso</param>
		/// <returns>true se e' nullo</returns>
		public static bool IsNull(IDVariant i1) {
			return i1.Type == IDVariant.VT_NULL;
		}

		/// <summary>
		/// Converne un booleano in un IDVariant
		/// </summary>
		/// <param name="b">Valore</param>
		/// <returns>Variant bool</returns>
		public static IDVariant Btv(bool b) {
			// Returns the shared TRUE and FALSE instances. Changing a returned variant would
			// change every later result.
			return (b) ? IDVariant.TRUE : IDVariant.FALSE;
		}
		/// <summary>
		/// BlobSize 
		/// </summary>
		/// <param name="blob">blob</param>
		/// <returns>size</returns>
		public static int BlobSize(IDVariant blob) {
			if (blob.Type != IDVariant.VT_BLOB)
				return 0;
			// A non-blob type and a null payload both give 0.
			byte[] b = (byte[]) blob.Value;
			if (b != null)
				return b.Length;
			return 0;
		}
		/// <summary>
		/// Quote
		/// </summary>
		/// <param name="c">stringa</param>
		/// <returns>stringa</returns>
		public static string Quote(IDVariant c) {
			StringBuilder s = new StringBuilder(c.stringValue());
			for (int i = 0; i < s.Length; i++) {
				// Each single quote is doubled. Insert with i++ leaves i on the original quote,
				// and the loop step then moves past it, so no quote is visited twice. Example:
				// O'Brien becomes 'O''Brien'.
				if (s[i] == '\'')
					s.Insert(i++, '\'');
			}
			s.Insert(0, '\'');
			s.Append('\'');
			return s.ToString();
		}
		/// <summary>
		/// ConvertStringForSql
		/// </summary>
		/// <param name="Value">bool</param>
		/// <param name="fmt">fmt</param>
		/// <param name="dbo">dbo</param>
		/// <returns>stringa</returns>
		public static string CSql(bool Value, int fmt, IDConnection dbo) {
			return CSql(new IDVariant(Value), fmt, dbo, 0);
		}
		/// <summary>
		/// ConvertStringForSql
		/// </summary>
		/// <param name="Value">bool</param>
		/// <param name="fmt">fmt</param>
		/// <param name="dbo">dbo</param>
		/// <returns>stringa</returns>
		public static string CSql(IDVariant Value, int fmt, IDConnection dbo) {
			return CSql(Value, fmt, dbo, 0);
		}
		
		/// <summary>
		/// ConvertStringForSql
		/// </summary>
		/// <param name="Value">variant</param>
		/// <param name="fmt">fmt</param>
		/// <param name="dbo">dbo</param>
		/// <param name="IsUnicode">-1 disattiva l'unicode su chiamate per singolo campo</param>
		/// <returns>stringa</returns>
		public static string CSql(IDVariant Value, int fmt, IDConnection dbo, int IsUnicode) {
			// A null value yields the bare keyword NULL whatever fmt is.
			if (IsNull(Value)) {
				return "NULL";
			} 
			
			// Via Pre-Test
			bool Unicode = false;
			// The N prefix for Unicode literals is considered only for the two ClassDB values
			// tested here, and never when dbo is null. A Unicode connection gets it unless
			// IsUnicode is -1. A non-Unicode connection gets it only when IsUnicode is 1. Any
			// other IsUnicode value follows the connection.
			if (dbo != null) { if (Glb.ClassDB(dbo.DBType) == 408 || Glb.ClassDB(dbo.DBType) == 3590) {if (dbo.Unicode) {if (IsUnicode == -1) {Unicode = false;} else {Unicode = true;}} else {Unicode = IsUnicode == 1;}}}

			switch (fmt) {
				case IDL.FMT_CHAR: 
					return ((Unicode) ? "N" : "") + Quote(Value);
				case IDL.FMT_NUM:
					switch (Value.Type) {
						case IDVariant.VT_INTEGER:
						case IDVariant.VT_DECIMAL:
						case IDVariant.VT_DOUBLE:
							return Value.stringValue(); 
						default:
							// Non-numeric types are converted through dblValue before being
							// written.
							return new IDVariant(Value.dblValue()).stringValue(); ;
					} 
				case IDL.FMT_DAT1:
				case IDL.FMT_DAT2:
				case IDL.FMT_DAT3:
				case IDL.FMT_DAT4:
				case IDL.FMT_DAT5:
				case IDL.FMT_DAT6:
					string app = "";
					// The case labels are the raw values of FMT_DAT1 to FMT_DAT6 (2, 3, 4, 6, 7,
					// 8); 5 is FMT_BOOL. Quoted parts and backslash escapes are copied literally.
					// For 2007-11-11 17:21:11, FMT_DAT1 gives #2007-11-11 17:21:11#, FMT_DAT2
					// gives {ts '2007-11-11 17:21:11'}, and FMT_DAT3 gives
					// TO_TIMESTAMP('2007-11-11 17:21:11', 'YYYY-MM-DD HH24:MI:SS').
					switch (fmt) {
						case 2: //2007-11-11 17:21:11.000
							app = "#yyyy-MM-dd HH:mm:ss#";
							break;
						case 3:
							app = "{'ts' \\'yyyy-MM-dd HH:mm:ss\\'}";
							break;
						case 4:
							app = "'TO_TIMESTAMP'(\\'yyyy-MM-dd HH:mm:ss\\', \\''YYYY-MM-DD HH24:MI:SS\\'')";
							break;
						case 6:
							app = "'DATETIME'(\\'yyyy-MM-dd HH:mm:ss\\')";
							break;
						case 7:
							app = "'DATE'(\\'yyyy-MM-dd\\')";
							break;
						case 8:
							app = "'TIMESTAMP'(\\'yyyy-MM-dd HH:mm:ss\\')";
							break;
					}
					// A new DateTimeFormatInfo does not follow the server culture. The ":" in the
					// patterns is the time-separator placeholder, so it is pinned here to keep the
					// literal stable.
					DateTimeFormatInfo dtfForms = new DateTimeFormatInfo();
					dtfForms.TimeSeparator = ":";
					dtfForms.DateSeparator = "-";
					DateTime dt = Value.dateValue();
					return dt.ToString(app, dtfForms);
				case IDL.FMT_BOOL:
					// Booleans become a predicate, "1 = 1" or "0 = 1", usable only where a
					// condition is expected.
					if (Value.booleanValue()) {
						return "1 = 1";
					} else {
						return "0 = 1";
					}
				default:
					// Any other fmt gives an empty string.
					return "";
			}
		}
		/// <summary>
		/// Format
		/// </summary>
		/// <param name="Value">Value</param>
		/// <param name="Mask">Mask</param>
		/// <returns>Stringa Formattata I Numeri/ Le Date/ Gli altri</returns>
		public static IDVariant Format(IDVariant Value, IDVariant Mask) { return Format(Value, Mask, null); }
		public static IDVariant Format(IDVariant Value, IDVariant Mask, Object w) {
			return Format(Value, Mask, w, new IDVariant(), new IDVariant());
		}
		/// <summary>
		/// Format
		/// </summary>
		/// <param name="Value">Value</param>
		/// <param name="Mask">Mask</param>
		/// <param name="DecSeparator">Carattere Separatore dei decimali</param>
		/// <returns>Stringa Formattata I Numeri/ Le Date/ Gli altri</returns>
		public static IDVariant Format(IDVariant Value, IDVariant Mask, Object w, IDVariant DecSeparator) {
			return Format(Value, Mask, w, DecSeparator, new IDVariant()); 
		}

		/// <summary>
		/// Format
		/// </summary>
		/// <param name="Value">Value</param>
		/// <param name="Mask">Mask</param>
		/// <param name="DecSeparator">Carattere Separatore dei decimali</param>
		/// <param name="GroupSeparator">Carattere Separatore delle migliaia</param>
		/// <returns>Stringa Formattata I Numeri/ Le Date/ Gli altri</returns>
		public static IDVariant Format(IDVariant Value, IDVariant Mask, Object w, IDVariant DecSeparator, IDVariant GroupSeparator) {
			return Format(Value, Mask, w, DecSeparator, GroupSeparator, new IDVariant());
		}
		/// <summary>
		/// Format
		/// </summary>
		/// <param name="Value">Value</param>
		/// <param name="Mask">Mask</param>
		/// <param name="DecSeparator">Carattere Separatore dei decimali</param>
		/// <param name="GroupSeparator">Carattere Separatore delle migliaia</param>
		/// <param name="Language">Lingua (ita o eng)</param>
		/// <returns>Stringa Formattata I Numeri/ Le Date/ Gli altri</returns>
		public static IDVariant Format(IDVariant Value, IDVariant Mask, Object w, IDVariant DecSeparator, IDVariant GroupSeparator, IDVariant Language) {
			String Form;
			Form = Mask.stringValue();
			string s;
			string app;
			if (Form.Length > 0) {
				// A string is first tried as a number, converted to decimal, then as a date. The
				// conversion works on a copy, so the caller's variant is unchanged.
				if (Value.Type == IDVariant.VT_STRING) {
					IDVariant tmp = new IDVariant(Value);
					if (IsNumber(tmp)) {
						tmp.changeType(IDVariant.VT_DECIMAL);
					} else if (IsDate(tmp)) {
						tmp.changeType(IDVariant.VT_DATETIME);
					}
					Value = tmp;
				}
				switch (Value.Type) {
					case IDVariant.VT_INTEGER:
					case IDVariant.VT_DOUBLE:
					case IDVariant.VT_DECIMAL:
						try {
							string Sc, Sg;
							Sc = ".";
							Sg = ",";
							// Separators are chosen in this order: the explicit argument, then the
							// UseDecimalDot setting of whichever of the WebEntryPoint types
							// w is, then "." and ",". When taken from w, the group separator is
							// always the opposite of the decimal one.
							if (DecSeparator != null && DecSeparator.Type != IDVariant.VT_NULL) {
								Sc = DecSeparator.stringValue();
							} else {
								if (w != null) {
									if (w is WebEntryPoint) {
										Sc = ((WebEntryPoint)w).UseDecimalDot() ? "." : ",";
									}
									if (w is com.obrivia.ws.WebEntryPoint) {
										Sc = ((com.obrivia.ws.WebEntryPoint)w).UseDecimalDot() ? "." : ",";
									}
								}
							}
							if (GroupSeparator != null && GroupSeparator.Type != IDVariant.VT_NULL) {
								Sg = GroupSeparator.stringValue();
							} else {
								if (w != null) {
									if (w is WebEntryPoint) {
										Sg = ((WebEntryPoint)w).UseDecimalDot() ? "," : ".";
									}
									if (w is com.obrivia.ws.WebEntryPoint) {
										Sg = ((com.obrivia.ws.WebEntryPoint)w).UseDecimalDot() ? "," : ".";
									}
								}
							}
							NumberFormatInfo dfi = new NumberFormatInfo();
							dfi.CurrencyDecimalSeparator = Sc;
							dfi.CurrencyGroupSeparator = Sg;
							dfi.NumberDecimalSeparator = Sc;
							dfi.NumberGroupSeparator = Sg;


							s = "";
							// Bug solution (the placeholders for percentage is not recognized)
							string correctForm = Mask.stringValue().Replace("%", "__P__");
							switch (Value.Type) {
								case IDVariant.VT_DECIMAL:
									s = Value.decValue().ToString(correctForm, dfi);
									break;
								case IDVariant.VT_DOUBLE:
									s = Value.dblValue().ToString(correctForm, dfi);
									break;
								case IDVariant.VT_INTEGER :
									s = Value.longValue().ToString(correctForm, dfi);
									break;
							}
							return new IDVariant(s.ToString().Replace("__P__", "%"));
						} catch (Exception) {
							// Any formatting error returns the plain string of the value instead
							// of throwing.
							return new IDVariant(Value.stringValue());
						}
					case IDVariant.VT_DATETIME:
						try {
							// Same letter mapping as ToDateTime, in the same order: "dd/mm/yyyy
							// hh:nn" becomes "dd/MM/yyyy HH:mm".
							Form = Form.Replace('m', 'M');
							Form = Form.Replace('n', 'm');
							Form = Form.Replace('h', 'H');
							String sDtf; 
							// An explicit Language is used as a culture name. Otherwise "ITA" from
							// the ids WebEntryPoint selects it-IT, and anything else selects
							// en-US.
							if (Language.Type != IDVariant.VT_NULL) {
								sDtf = Language.stringValue();
							} else {
								if (w is  WebEntryPoint && ((WebEntryPoint)w).GetAppLanguage() == "ITA") {
									sDtf = "it-IT";
								} else {
									sDtf = "en-US";
								}
							}
							// A one-letter mask on its own is a .NET standard specifier, where "d"
							// means short date. A leading space turns it into a custom format in
							// which the letter is a single field, and the space is trimmed off
							// again: "d" on 15 October gives "15". This path formats with the
							// current thread culture, not with dtf.
							if (Form.Length == 1) {
								DateTime d1 = Value.dateValue();
								string r1 = (" " + Form).ToString();
								string rr1 = d1.ToString(r1);
								rr1 = rr1.ToString().Trim();
								return new IDVariant(rr1);
							}
							DateTimeFormatInfo dtf;
							try {
								dtf = new CultureInfo(sDtf).DateTimeFormat;
							} catch (Exception) {//arriva qui se la lingua passata non è trovata.
								// InvariantCulture's DateTimeFormat is read-only. It is cloned so
								// the separators set below do not throw.
								dtf = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
							}
							dtf.TimeSeparator = ":";
							// The output date separator follows DefaultDateMask, "/" if it
							// contains one and "-" otherwise, whatever culture was chosen.
							dtf.DateSeparator = (IDVariant.DefaultDateMask.IndexOf("/") == -1) ? "-" : "/";
							app = Value.dateValue().ToString(Form, dtf);
							return new IDVariant(app);
						} catch (Exception) {
							return new IDVariant(Value.stringValue());
						}
					default:
						// Not Managed
						return new IDVariant(Value.stringValue());
				}
			}
			// An empty mask returns the value's plain string.
			return new IDVariant(Value.stringValue());
		}

		/// <summary>
		/// StringToNumber
		/// </summary>
		/// <param name="StrValue">Stringa da Convertire in Numero</param>
		/// <returns>Decimale</returns>
		public static IDVariant StringToNumber(IDVariant StrValue, Object w) {
			return StringToNumber(StrValue, w, new IDVariant(), new IDVariant());
		}
		/// <summary>
		/// StringToNumber
		/// </summary>
		/// <param name="StrValue">Stringa da Convertire in Numero</param>
		/// <param name="DecSeparator">Carattere Separatore dei decimali</param>
		/// <returns>Decimale</returns>
		public static IDVariant StringToNumber(IDVariant StrValue, Object w, IDVariant DecSeparator) {
			return StringToNumber(StrValue, w, DecSeparator, new IDVariant());
		}

		/// <summary>
		/// StringToNumber
		/// </summary>
		/// <param name="StrValue">Stringa da Convertire in Numero</param>
		/// <param name="DecSeparator">Carattere Separatore dei decimali</param>
		/// <param name="GroupSeparator">Carattere Separatore delle migliaia</param>
		/// <returns>Decimale</returns>
		public static IDVariant StringToNumber(IDVariant StrValue, Object w, IDVariant DecSeparator, IDVariant GroupSeparator) {
			// Unlike Format, when w is none of the entry point types the defaults are a
			// comma for decimals and a dot for groups.
			bool UseDecimalDot = false;
			if (w is WebEntryPoint) {
				UseDecimalDot = ((WebEntryPoint)w).UseDecimalDot();
			} 
			if (w is com.obrivia.ws.WebEntryPoint) {
				UseDecimalDot = ((com.obrivia.ws.WebEntryPoint)w).UseDecimalDot();
			}
			String Sc = (DecSeparator != null && DecSeparator.Type != IDVariant.VT_NULL) ? DecSeparator.stringValue() : (UseDecimalDot) ? "." : ",";
			String Sg = (GroupSeparator != null && GroupSeparator.Type != IDVariant.VT_NULL) ? GroupSeparator.stringValue() : (UseDecimalDot) ? "," : ".";
			NumberFormatInfo dfi = new NumberFormatInfo();
			dfi.CurrencyDecimalSeparator = Sc;
			dfi.CurrencyGroupSeparator = Sg;
			dfi.NumberDecimalSeparator = Sc;
			dfi.NumberGroupSeparator = Sg;
			try {
				// Double.Parse with default styles accepts group separators and an exponent, so
				// with the defaults "1.234,5" gives 1234.5. The result is always a double. Only a
				// FormatException maps to null; other parse errors propagate.
				double d = Double.Parse(StrValue.stringValue(), dfi);
				return new IDVariant(d);
			} catch (System.FormatException){
				return new IDVariant();
			}
		}
		/// <summary>
		/// NumberToString
		/// </summary>
		/// <param name="Value">Valore da converire in Stringa</param>
		/// <returns>Stringa</returns>
		public static IDVariant NumberToString(IDVariant Value, Object w) {
			return NumberToString(Value, w, new IDVariant(), new IDVariant());
		}
		/// <summary>
		/// NumberToString
		/// </summary>
		/// <param name="Value">Valore da converire in Stringa</param>
		/// <param name="DecSeparator">Carattere Separatore dei decimali</param>
		/// <returns>Stringa</returns>
		public static IDVariant NumberToString(IDVariant Value, Object w, IDVariant DecSeparator) {
			return NumberToString(Value, w, DecSeparator, new IDVariant());
		}
		/// <summary>
		/// NumberToString
		/// </summary>
		/// <param name="Value">Valore da converire in Stringa</param>
		/// <param name="DecSeparator">Carattere Separatore dei decimali</param>
		/// <param name="GroupSeparator">Carattere Separatore delle migliaia</param>
		/// <returns>Stringa</returns>
		public static IDVariant NumberToString(IDVariant Value, Object w, IDVariant DecSeparator, IDVariant GroupSeparator) {
			bool UseDecimalDot = false;
			if (w is WebEntryPoint) {
				UseDecimalDot = ((WebEntryPoint)w).UseDecimalDot();
			} 
			if (w is com.obrivia.ws.WebEntryPoint) {
				UseDecimalDot = ((com.obrivia.ws.WebEntryPoint)w).UseDecimalDot();
			}
			String Sc = (DecSeparator != null && DecSeparator.Type != IDVariant.VT_NULL) ? DecSeparator.stringValue() : (UseDecimalDot) ? "." : ",";
			String Sg = (GroupSeparator != null && GroupSeparator.Type != IDVariant.VT_NULL) ? GroupSeparator.stringValue() : (UseDecimalDot) ? "," : ".";
			NumberFormatInfo dfi = new NumberFormatInfo();
			dfi.CurrencyDecimalSeparator = Sc;
			dfi.CurrencyGroupSeparator = Sg;
			dfi.NumberDecimalSeparator = Sc;
			dfi.NumberGroupSeparator = Sg;
			string s;
			int dec;
			switch (Value.Type) {
				case IDVariant.VT_INTEGER :
					int a = Value.intValue();
					s = a.ToString(dfi);
					break;
				case IDVariant.VT_DOUBLE:
					double b = Value.dblValue();
					s = b.ToString(dfi);
					break;
				case IDVariant.VT_DECIMAL : 
					decimal c = Value.decValue();
					s = c.ToString(dfi);
					break;
				default:
					s = Value.stringValue();
					break;
			}
			// This is a two-pass format. The default format shows how many decimals the value
			// carries; then "N" with that count adds group separators without changing the digits.
			// With "," as decimal separator, 1234.5 gives "1234,5", which has one decimal, and
			// then "1.234,5". The second pass is skipped when the group separator is empty.
			if (Sg.Length > 0) {
				dec = 0;
				//conta dei decimali
				if (s.IndexOf(Sc) != -1) {
					dec = s.Length - s.IndexOf(Sc) - 1;
				}
				//applica il formato N(n) per avere i separatori nel numeri aggiungendo i decimali contati
				switch (Value.Type) {
					case IDVariant.VT_INTEGER:
						s = Value.intValue().ToString("N" + dec.ToString(), dfi);
						break;
					case IDVariant.VT_DOUBLE:
						s = Value.dblValue().ToString("N" + dec.ToString(), dfi);
						break;
					case IDVariant.VT_DECIMAL:
						s = Value.decValue().ToString("N" + dec.ToString(), dfi);
						break;
					default:
						s = Value.stringValue();
						break;
				}
			}
			return new IDVariant(s);
		}
		/// <summary>
		/// Formatta un messaggio per il log
		/// </summary>
		/// <param name="Msg">messaggio</param>
		/// <param name="Par1">Par1</param>
		/// <param name="Par2">Par2</param>
		/// <param name="Par3">Par3</param>
		/// <param name="Par4">Par4</param>
		/// <param name="Par5">Par5</param>
		/// <param name="Par6">Par6</param>
		/// <returns>combinazione messaggio + parametri</returns>
		public static IDVariant FormatMessage(IDVariant Msg, IDVariant Par1, IDVariant Par2, IDVariant Par3, IDVariant Par4, IDVariant Par5, IDVariant Par6) {
			// Placeholders |1 to |6 are replaced in order on the text already substituted, so a
			// Par1 value containing "|2" is replaced by Par2 too. The shorter overloads pass empty
			// variants, not null, so their placeholders still go through Replace.
			if (Par1 != null)
				Msg = Replace(Msg, new IDVariant("|1"), Par1);
			if (Par2 != null)
				Msg = Replace(Msg, new IDVariant("|2"), Par2);
			if (Par3 != null)
				Msg = Replace(Msg, new IDVariant("|3"), Par3);
			if (Par4 != null)
				Msg = Replace(Msg, new IDVariant("|4"), Par4);
			if (Par5 != null)
				Msg = Replace(Msg, new IDVariant("|5"), Par5);
			if (Par6 != null)
				Msg = Replace(Msg, new IDVariant("|6"), Par6);
			return Msg;
		}
		/// <summary>
		/// Formatta un messaggio per il log
		/// </summary>
		/// <param name="Msg">messaggio</param>
		/// <param name="Par1">Par1</param>
		/// <param name="Par2">Par2</param>
		/// <param name="Par3">Par3</param>
		/// <param name="Par4">Par4</param>
		/// <param name="Par5">Par5</param>
		/// <returns>combinazione messaggio + parametri</returns>
		public static IDVariant FormatMessage(IDVariant Msg, IDVariant Par1, IDVariant Par2, IDVariant Par3, IDVariant Par4, IDVariant Par5) {
			return FormatMessage(Msg, Par1, Par2, Par3, Par4, Par5, new IDVariant());
		}
		/// <summary>
		/// Formatta un messaggio per il log
		/// </summary>
		/// <param name="Msg">messaggio</param>
		/// <param name="Par1">Par1</param>
		/// <param name="Par2">Par2</param>
		/// <param name="Par3">Par3</param>
		/// <param name="Par4">Par4</param>
		/// <returns>combinazione messaggio + parametri</returns>
		public static IDVariant FormatMessage(IDVariant Msg, IDVariant Par1, IDVariant Par2, IDVariant Par3, IDVariant Par4) {
			return FormatMessage(Msg, Par1, Par2, Par3, Par4, new IDVariant(), new IDVariant());
		}
		/// <summary>
		/// Formatta un messaggio per il log
		/// </summary>
		/// <param name="Msg">messaggio</param>
		/// <param name="Par1">Par1</param>
		/// <param name="Par2">Par2</param>
		/// <param name="Par3">Par3</param>
		/// <returns>combinazione messaggio + parametri</returns>
		public static IDVariant FormatMessage(IDVariant Msg, IDVariant Par1, IDVariant Par2, IDVariant Par3) {
			return FormatMessage(Msg, Par1, Par2, Par3, new IDVariant(), new IDVariant(), new IDVariant());
		}
		/// <summary>
		/// Formatta un messaggio per il log
		/// </summary>
		/// <param name="Msg">messaggio</param>
		/// <param name="Par1">Par1</param>
		/// <param name="Par2">Par2</param>
		/// <returns>combinazione messaggio + parametri</returns>
		public static IDVariant FormatMessage(IDVariant Msg, IDVariant Par1, IDVariant Par2) {
			return FormatMessage(Msg, Par1, Par2, new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant());
		}
		/// <summary>
		/// Formatta un messaggio per il log
		/// </summary>
		/// <param name="Msg">messaggio</param>
		/// <param name="Par1">Par1</param>
		/// <returns>combinazione messaggio + parametri</returns>
		public static IDVariant FormatMessage(IDVariant Msg, IDVariant Par1) { 
			return FormatMessage(Msg, Par1, new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant());
		}
		/// <summary>
		/// Formatta un messaggio per il log
		/// </summary>
		/// <param name="Msg">messaggio</param>
		/// <returns>combinazione messaggio + parametri</returns>
		public static IDVariant FormatMessage(IDVariant Msg) { 
			return FormatMessage(Msg, new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant(), new IDVariant());
		}

		/// <summary>
		/// Conversione Type .Net in DataType 
		/// </summary>
		/// <param name="vt">System.type</param>
		/// <returns>Glb.DT_X</returns>
		public static int Type2DT (Type vt) {
			int dt = 0;
			// Matches on Type.Name only, so the namespace is ignored and Nullable<T>, named
			// "Nullable`1", falls to the default. Boolean maps to DT_LONG.
			switch (vt.Name) {
				case "Boolean": 
				case "Byte": 
				case "SByte": 			
				case "Int16": 
				case "Int32": 
				case "Int64": 
				case "UInt16": 
				case "UInt32": 
				case "UInt64": 
					dt = Glb.DT_LONG;
					break;
				case "Decimal":		
					dt = Glb.DT_DECIMAL;
					break;
				case "Double":	
				case "Single":
					dt = Glb.DT_FLOAT;
					break;
				case "Currency":
					dt = Glb.DT_MONEY;
					break;
				case "String": 
				case "StringFixedLength": 
				case "AnsiString": 
				case "AnsiStringFixedLength": 
				case "Xml":
					dt = Glb.DT_CHAR;
					break;
				case "Date": 
					dt = Glb.DT_DATE;
					break;
				case "Time": 
				case "TimeSpan": 
					dt = Glb.DT_TIME;
					break;
				case "DateTime":
					dt = Glb.DT_DATETIME;
					break;
				case "Object":		
				case "Binary":		
				case "VarNumeric":	
				case "Byte[]":		
					dt = Glb.DT_BLOB;
					break;
				default: 
					// Unknown names return IDVariant.VT_NULL as the DT code.
					dt = IDVariant.VT_NULL;
					break;
			}
			return dt;
		}
		/// <summary>
		/// QBE
		/// </summary>
		/// <param name="val">valore</param>
		/// <param name="qbe">qbe</param>
		/// <param name="w">WEP</param>
		/// <returns>true se il valore matcha la regola in ingresso</returns>
		public static bool QbeMatch(IDVariant val, IDVariant qbe, WebEntryPoint w) {
			return QbeMatch(val, qbe, w, new IDVariant(";"), false);
		}
		/// <summary>
		/// QBE
		/// </summary>
		/// <param name="val">valore</param>
		/// <param name="qbe">qbe</param>
		/// <param name="w">WEP</param>
		/// <param name="sep">sep</param>
		/// <returns>true se il valore matcha la regola in ingresso</returns>
		public static bool QbeMatch(IDVariant val, IDVariant qbe, WebEntryPoint w, IDVariant sep) {
			return QbeMatch(val, qbe, w, sep, false);
		}
		/// <summary>
		/// QBE
		/// </summary>
		/// <param name="val">valore</param>
		/// <param name="qbe">qbe</param>
		/// <param name="w">WEP</param>
		/// <param name="sep">sep</param>
		/// <param name="isDocId">per il documentale</param>
		/// <returns>true se il valore matcha la regola in ingresso</returns>
		public static bool QbeMatch(IDVariant val, IDVariant qbe, WebEntryPoint w, IDVariant sep, bool isDocId) {
			// An empty filter matches every value.
			string tqbe = qbe.stringValue();
			if (tqbe.Length == 0) return true;

			string q;	
			int i = -1, j = -1;
			bool like = true;
			// A leading character with code 167 is removed and turns off wildcard matching for the
			// whole filter, so those terms are compared as they stand.
			if (tqbe[0] == (char)167) {
				tqbe = tqbe.Substring(1);
				like = false;
			}

			// With QBETrueLessThan set, ">" and "<" are strict; otherwise they include the bound.
			// Without w, the inclusive form and like mode 1 are used.
			bool viewEqual = w != null ? w.ParamsObj().QBETrueLessThan : false;
			int likeMode = w != null ? w.ParamsObj().PanelsLikeMode : 1;
			bool ret = false;
			// Terms are OR-ed: ret becomes true once any term matches, and an empty term adds
			// nothing. With ";" as separator, "rossi;bianchi" matches either name.
			do {
				bool result = false;
				// The separator is searched only when the whole filter does not start with "=", or
				// for document ids. A filter like "=a;b" is therefore one exact-match term that
				// contains the separator, and the loop runs once because i stays -1.
				if (tqbe[0] != '=' || isDocId) {
					i = tqbe.IndexOf(sep.stringValue(), i + 1);
				}
				if (i >= 0) {
					q = tqbe.Substring(j + 1, i - (j + 1));
				} else {
					q = tqbe.Substring(j + 1);
				}
				if (q.Length > 0) {
					result = true;
					// For document ids, every term becomes an exact match and the separator is
					// always honoured.
					if (isDocId) q = "=" + q;
					if (q.Length > 1 && q[0] == '>') {
						if (viewEqual) {
							result = val.Type != IDVariant.VT_NULL && val.CompareTo((object)(new IDVariant(q.Substring(1), val.Type))) > 0;
						} else {
							result = val.Type != IDVariant.VT_NULL && ! (val.CompareTo((object)(new IDVariant(q.Substring(1), val.Type))) < 0);
						}
						if (IDVariant.VT_DATETIME == val.Type) {
							// For dates, a partial bound uses its whole period and overrides the
							// plain comparison above. Strict ">2020" keeps values from 2021-01-01
							// on; inclusive keeps them from 2020-01-01.
							IDVariant gtvariant = ParsePartialDate(w, q.Substring(1), (viewEqual) ? 1 : 0);
							if (gtvariant.Type != IDVariant.VT_NULL) {
								result = val.CompareTo((object)gtvariant) >= 0;
							}
						}
					} else if (q.Length > 1 && q[0] == '<') {
						if (viewEqual) {
							result = val.Type != IDVariant.VT_NULL && val.CompareTo((object)(new IDVariant(q.Substring(1), val.Type))) < 0;
						} else {
							result = val.Type != IDVariant.VT_NULL && ! (val.CompareTo((object)(new IDVariant(q.Substring(1), val.Type))) > 0);
						}
						if (IDVariant.VT_DATETIME == val.Type) {
							// Mirrors the ">" case. Strict "<2020" keeps values before 2020-01-01;
							// inclusive keeps them before 2021-01-01.
							IDVariant levariant = ParsePartialDate(w, q.Substring(1), (viewEqual) ? 0 : 1);
							if (levariant.Type != IDVariant.VT_NULL) {
								result = val.CompareTo((object)levariant) < 0;
							}
						}
					} else if (q.Length == 1 && q[0] == '.') {
						// not empty
						result = val.stringValue().Length != 0;
					} else if (q.Length == 1 && q[0] == '!') {
						// empty
						result = val.Type == IDVariant.VT_NULL || val.stringValue().Length == 0;
					} else if (q.Length > 1 && q[0] == '#') {
						// different
						q = q.Substring(1);
						// This is the like match below with the result inverted.
						if (like && val.Type == IDVariant.VT_STRING) {
							if (q.IndexOf("*") == -1 && q.IndexOf("%") == -1) {
								q = ((likeMode == 2) ? "*" : "") + q + "*"; 
							}
							q = q.Replace('*', '%');
							String Val = val.stringValue().ToLower();
							String Qby = q.ToLower();
							Qby = "^" + Qby;
							Qby = Qby.Replace("[!", "[^");
							Qby = Qby.Replace("#", "\\d");
							Qby = Qby.Replace("?", ".");
							Qby = Qby.Replace("%", ".*");
							for (int k = 0;k < (Qby.Length - 2); k++) {
								if (Qby[k] == '[' && Qby[k+2] == ']') {
									Qby.Remove(k,1);
									Qby.Insert(k,"\\");
									Qby.Remove(k+2);
								}
							}
							Qby = Qby.Replace("(", "\\(");
							Qby = Qby.Replace(")", "\\)");
							Qby = Qby.Replace("[", "\\[");
							Qby = Qby.Replace("]", "\\]");
							Qby = Qby + "$";
							result = Regex.Matches(Val, Qby, RegexOptions.Multiline).Count == 0;
						} else {
							// For dates, a partial value excludes its whole period: "#2020" keeps
							// values before 2020-01-01 or from 2021-01-01 on.
							result = val.CompareTo((object)(new IDVariant(q, val.Type))) != 0;
							if (IDVariant.VT_DATETIME == val.Type) {
								IDVariant beqvariant = ParsePartialDate(w, q, 0);
								IDVariant eeqvariant = ParsePartialDate(w, q, 1);
								if (beqvariant.Type != IDVariant.VT_NULL) {
									result = val.CompareTo((object)beqvariant) < 0 || ! (val.CompareTo((object)eeqvariant) < 0);
								}
							}
						}
					} else if (q.Length > 1 && q[0] == '=') {
						// equals 
						result = val.Type != IDVariant.VT_NULL && val.CompareTo((object)(new IDVariant(q.Substring(1), val.Type))) == 0;
					} else if (IDVariant.VT_STRING == val.Type && q.Length > 1 && q[q.Length - 1] =='&') {
						// A trailing "&" compares SoundEx codes, so "Rupert&" matches "Robert".
						String str1 = val.stringValue();
						String str2 = q.Substring(0, q.Length - 1);
						result = IDL.SoundEx(str1) == IDL.SoundEx(str2);
					} else {
						// A term with a colon is tried as a range first. If no range rule applies,
						// it falls through to the exact match.
						int sep4Range = q.IndexOf(":");
						bool rangeMatched = false;
						if (sep4Range >= 0) {
							bool ishavedata = false;
							if (val.Type == IDVariant.VT_DATETIME) {
								ishavedata = true;
								// A partial bound starts at the beginning of its period (Add 0)
								// and ends before the start of the next period (Add 1). So
								// "2020:2021" selects from 2020-01-01 up to but not including
								// 2022-01-01.
								IDVariant rangevariant1 = ParsePartialDate(w, q.Substring(0, sep4Range), 0);
								IDVariant rangevariant2 = ParsePartialDate(w, q.Substring(sep4Range + 1), 1);
								bool iscompleteInDate = rangevariant1.Type != IDVariant.VT_NULL || rangevariant2.Type != IDVariant.VT_NULL;
								if (q.IndexOfAny(new char[]{'/', '-'}) != -1 || iscompleteInDate) {
									int i1;
									// For dates the colon also appears inside times, so the split
									// point moves to the last colon before the second date begins.
									// Example: "01/01/2020 10:00:31/12/2020" splits into
									// "01/01/2020 10:00" and "31/12/2020". A full-date bound is
									// compared inclusively.
									for (i1 = sep4Range + 1; i1 < q.Length; i1 ++) {
										if (q[i1] == ':') {
											sep4Range = i1;
										} else if (q[i1] == '/' || q[i1] == '-') {
											break;
										}
									}
									IDVariant var1 = new IDVariant(q.Substring(0, sep4Range));
									IDVariant var2 = new IDVariant(q.Substring(sep4Range + 1));
									if (rangevariant1.Type == IDVariant.VT_NULL) {
										var1.changeType(IDVariant.VT_DATETIME);
									}
									if (rangevariant2.Type == IDVariant.VT_NULL) {
										var2.changeType(IDVariant.VT_DATETIME);
									}
									if (var1.Type != IDVariant.VT_NULL && var2.Type != IDVariant.VT_NULL) {
										if (rangevariant1.Type == IDVariant.VT_NULL && rangevariant2.Type == IDVariant.VT_NULL) {
											result = val.CompareTo((object)var1) >= 0 && ! (val.CompareTo((object)var2) > 0 ) ;
										} else if (rangevariant1.Type == IDVariant.VT_NULL) {
											result = val.CompareTo((object)var1) >= 0;
											if (result) result = val.CompareTo((object)rangevariant2) < 0;
										} else if (rangevariant2.Type == IDVariant.VT_NULL) {
											result = val.CompareTo((object)rangevariant1) >= 0;
											if (result) result = val.CompareTo((object)var2) <= 0;
										} else {
											result = val.CompareTo((object)rangevariant1) >= 0;
											if (result) result = val.CompareTo((object)rangevariant2) < 0;
										}
									} else if (var1.Type != IDVariant.VT_NULL) {
										if (rangevariant1.Type == IDVariant.VT_NULL) {
											result = val.CompareTo((object)var1) >= 0;
										} else {
											result = val.CompareTo((object)rangevariant1) >= 0;
										}
									} else if (var2.Type != IDVariant.VT_NULL) {
										if (rangevariant2.Type == IDVariant.VT_NULL) {
											result = val.CompareTo((object)var2) <= 0;
										} else {
											result = val.CompareTo((object)rangevariant2) < 0;
										}
									}
									rangeMatched = true;
								} else {
									ArrayList seps = new ArrayList();
									for  (int i1 = 0; i1 < q.Length; i1 ++) {
										if (q[i1] == ':') {
											seps.Add(i1);
										}
									}
									// With no date separators, a lone time such as "10:00" has one
									// colon and is not a range. An odd count of three or more
									// colons splits at the middle one: "10:00:12:00" gives "10:00"
									// and "12:00". Any other count leaves rangeMatched false, and
									// the term falls through to the exact match.
									if (seps.Count > 2 && seps.Count % 2 == 1) {
										sep4Range = (int)seps[(seps.Count - 1) / 2];
										IDVariant var1 = new IDVariant(q.Substring(0, sep4Range), val.Type);
										IDVariant var2 = new IDVariant(q.Substring(sep4Range + 1), val.Type);
										if (var1.Type != IDVariant.VT_NULL && var2.Type != IDVariant.VT_NULL) {
											result = val.CompareTo((object)var1) >= 0 && ! (val.CompareTo((object)var2) > 0);
										} else if (var1.Type != IDVariant.VT_NULL) {
											result = val.CompareTo((object)var1) >= 0;
										} else if (var2.Type != IDVariant.VT_NULL) {
											result = val.CompareTo((object)var2) <= 0;
										}
										rangeMatched = true;
									} 
								}
							}
							if (! ishavedata) {
								if (val.Type == IDVariant.VT_NULL) {
									result = false;
								} else {
									// Non-date ranges are inclusive at both ends. "10:20" keeps 10
									// to 20, "10:" keeps values from 10 up, and ":20" keeps values
									// up to 20. A null value never matches a range.
									IDVariant var1 = new IDVariant(q.Substring(0, sep4Range), val.Type);
									IDVariant var2 = new IDVariant(q.Substring(sep4Range + 1), val.Type);
									if (var1.Type != IDVariant.VT_NULL && var2.Type != IDVariant.VT_NULL) {
										result = val.CompareTo((object)var1) >= 0 && ! (val.CompareTo((object)var2) > 0);
									} else if (var1.Type != IDVariant.VT_NULL) {
										result = val.CompareTo((object)var1) >= 0;
									} else if (var2.Type != IDVariant.VT_NULL) {
										result = val.CompareTo((object)var2) <= 0;
									}
								}
								rangeMatched = true;
							}
						}
						if (! rangeMatched) {
							// exact match
							bool time = q.IndexOf(" ") >= 0 && (q.IndexOf(":") >= 0 || q.IndexOf(".") >= 0);
							// Exact match for dates. A partial date selects its whole period, from
							// its start up to the start of the next one. A full date without a
							// time selects the whole day up to 23:59:59 inclusive. A date with a
							// time must be equal.
							IDVariant beginDate = ParsePartialDate(w, q, 0);
							IDVariant endDate = ParsePartialDate(w, q, 1);
							if (IDVariant.VT_DATETIME == val.Type && beginDate.Type != IDVariant.VT_NULL) {
								result = val.CompareTo((object)beginDate) >= 0 && val.CompareTo((object)endDate) < 0;
							} else if (IDVariant.VT_DATETIME == val.Type && ! time) {
								IDVariant bd = new IDVariant(q, val.Type);
								IDVariant ed = new IDVariant(q + " 23:59:59", val.Type);
								result = val.CompareTo((object)bd) >= 0 && ! (val.CompareTo((object)ed) > 0);
							} else if (like && val.Type == IDVariant.VT_STRING) {
								// A term without wildcards becomes a prefix pattern, or a contains
								// pattern when PanelsLikeMode is 2. So "ros" matches "Rossi" in
								// mode 1, and mode 2 also matches "Barosso". Both sides are
								// lowered, so case is ignored. "*" and "%" match any run, "?" one
								// character and "#" one digit.
								if (q.IndexOf("*") == -1 && q.IndexOf("%") == -1) {
									q = ((likeMode == 2) ? "*" : "") + q + "*"; 
								}
								q = q.Replace('*', '%');
								String Val = val.stringValue().ToLower();
								String Qby = q.ToLower();
								Qby = "^" + Qby;
								Qby = Qby.Replace("[!", "[^");
								Qby = Qby.Replace("#", "\\d");
								Qby = Qby.Replace("?", ".");
								Qby = Qby.Replace("%", ".*");
								for (int k = 0;k < (Qby.Length - 2); k++) {
									if (Qby[k] == '[' && Qby[k+2] == ']') {
										Qby.Remove(k,1);
										Qby.Insert(k,"\\");
										Qby.Remove(k+2);
									}
								}
								Qby = Qby.Replace("(", "\\(");
								Qby = Qby.Replace(")", "\\)");
								Qby = Qby.Replace("[", "\\[");
								Qby = Qby.Replace("]", "\\]");
								Qby = Qby + "$";
								result = Regex.Matches(Val, Qby, RegexOptions.Multiline).Count > 0;
							} else {
								result = val.Type != IDVariant.VT_NULL && val.CompareTo((object)(new IDVariant(q, val.Type))) == 0;
							}
						}
					}
				}
				// fine
				j = i;
				ret |= result;
			} while (i >= 0);
			
			return ret;
		}
		/// <summary>
		/// Four-character phonetic code. The first letter is kept, consonant groups are coded 1 to
		/// 6, and the code is padded with zeros. Vowels and other characters get no code and do not
		/// reset last, so equal codes separated by a vowel are written once. "Robert" and "Rupert"
		/// both give R163, "Lee" gives L000, and null or empty gives 0000.
		/// </summary>
		public static string SoundEx(String s) {
			StringBuilder soundex = new StringBuilder();
			if (s != null && s.Length > 0) {
				s = s.ToLower();
				soundex.Append(s.Substring(0, 1));
				String last = "";
				for (int i = 1; i < s.Length; i++) {
					char c = s[i];
					String curr = "";
					if ("bfpv".IndexOf(c) > -1) {
						curr = "1";
					} else if ("cgjkqsxz".IndexOf(c) > -1) {
						curr = "2";
					} else if ("dt".IndexOf(c) > -1) {
						curr = "3";
					} else if (c == 'l') {
						curr = "4";
					} else if ("mn".IndexOf(c) > -1) {
						curr = "5";
					} else if (c == 'r') {
						curr = "6";
					}
					if (curr != last) {
						soundex.Append(curr);
					}
					if (soundex.Length == 4) break;
					if (curr != "") last = curr;
				}
			}
			if (soundex.Length < 4) {
				soundex.Append(new String('0', 4 - soundex.Length));
			}
			return soundex.ToString().ToUpper();
		}
		/// <summary>
		/// Conversione DataType in VT 
		/// </summary>
		/// <param name="DataType">DT</param>
		/// <returns>int</returns>
		public static int DataType2IDVariantType(int DataType) {
			// DT_BOOL becomes an integer variant and DT_POINTER a string. Unlisted codes give
			// VT_NULL.
			switch (DataType) {
				case Glb.DT_BOOL:
				case Glb.DT_LONG:
					return IDVariant.VT_INTEGER;
				case Glb.DT_FLOAT:
					return IDVariant.VT_DOUBLE;
				case Glb.DT_DECIMAL:
				case Glb.DT_MONEY:
					return IDVariant.VT_DECIMAL;
				case Glb.DT_CHAR:
				case Glb.DT_POINTER:
				case Glb.DT_XML:
					return IDVariant.VT_STRING;
				case Glb.DT_DATE:
				case Glb.DT_TIME:
				case Glb.DT_DATETIME:
					return IDVariant.VT_DATETIME;
				case Glb.DT_BLOB:
					return IDVariant.VT_BLOB;
			}
			return IDVariant.VT_NULL;
		}
		/// <summary>
		/// ParsePartialDate
		/// </summary>
		/// <param name="w">WEP</param>
		/// <param name="s">stringaData</param>
		/// <returns>DATA o NULLA ( mai eccezione )</returns>
		public static IDVariant ParsePartialDate(WebEntryPoint w, String s) {
			return ParsePartialDate(w, s ,0);
		}
		/// <summary>
		/// ParsePartialDate
		/// </summary>
		/// <param name="w">WEP</param>
		/// <param name="s">stringaData</param>
		/// <param name="Add">Offset</param>
		/// <returns>DATA o NULLA ( mai eccezione )</returns>
		public static IDVariant ParsePartialDate(WebEntryPoint w, String s, int Add) {
			// Forms are tried in this order: a four-digit year; month/year or month-year; the
			// three day words read through RTCObj.GetConst with the defaults shown (today, one day
			// later, one day earlier); a month abbreviation alone, in the current year; an
			// abbreviation followed by a year. Without w only the numeric forms are tried. Any
			// exception gives null.
			try {
				IDVariant result = new IDVariant();
				Match m = Regex.Match(s, @"^\d{4}$");
				if (m.Length > 0) {
					result = ToDate(new IDVariant(s), new IDVariant(1), new IDVariant(1));
					// Add shifts the result by that many units of the matched form: years for a
					// bare year, months for month forms, days for the day words. Callers pass 1 to
					// get the exclusive end of a period. "2020" with Add 1 gives 2021-01-01, and
					// "3/2020" with Add 1 gives 2020-04-01.
					if (Add != 0) { 
						result = DateAdd(new IDVariant("yyyy"), new IDVariant(Add), result); 
					}
					return result;
				} 
				m = Regex.Match(s, @"^(\d{1,2})[\/-](\d{4})$");
				if (m.Length > 0) {
					result = ToDate(new IDVariant(m.Groups[2].Value), new IDVariant(m.Groups[1].Value), new IDVariant(1));
					if (Add != 0) { 
						result = DateAdd(new IDVariant("m"), new IDVariant(Add), result); 
					}
					return result;
				}
				if (w != null) {
					if (String.Compare(s, w.RTCObj.GetConst("982BE4E3-A288-4AD4-A4D6-426F4E62BEDB", "Oggi", false), true) == 0) {
						result = Today();
					} else if (String.Compare(s, w.RTCObj.GetConst("A4E7F53D-043D-435F-8089-E1C6495A13B0", "Domani", false), true) == 0) {
						result = DateAdd(new IDVariant("d"), new IDVariant(1), Today());
					} else if (String.Compare(s, w.RTCObj.GetConst("8052BA86-1C6A-4268-BABA-28CA9E6F94E7", "Ieri", false), true) == 0) {
						result = DateAdd(new IDVariant("d"), new IDVariant(-1), Today());
					}
					if (result.Type != IDVariant.VT_NULL) {
						if (Add != 0) { 
							result = DateAdd(new IDVariant("d"), new IDVariant(Add), result);
						}
						return result; 
					}
					// The list is ";"-separated and an entry's position gives its month number, so
					// it needs twelve entries in calendar order. Matching ignores case.
					String[] abbrs = w.RTCObj.GetConst("FC8AF728-7517-4b68-B213-80CAE61F3D90", "gen;feb;mar;apr;mag;giu;lug;ago;set;ott;nov;dic", false).Split(';');
					IDVariant year = Year(Today());
					for (int i = 0; i < abbrs.Length; i++) {
						if (String.Compare(s, abbrs[i], true) == 0) {
							result = ToDate(year, new IDVariant(i + 1), new IDVariant(1));
							if (Add != 0) { 
								result = DateAdd(new IDVariant("m"), new IDVariant(Add), result);
							}
							return result;
						}
					}
					m = Regex.Match(s, @"^([a-zA-Z]{3}) (\d{4})$");
					if (m.Length > 0) {
						String abbr = m.Groups[1].Value;
						String yyyy = m.Groups[2].Value;
						for (int i = 0; i < abbrs.Length; i++) {
							if (String.Compare(abbr, abbrs[i], true) == 0) {
								result = ToDate(new IDVariant(yyyy), new IDVariant(i + 1), new IDVariant(1));
								if (Add != 0) { 
									result = DateAdd(new IDVariant("m"), new IDVariant(Add), result);
								}
								return result;
							}
						}
					}
				}
			} catch (System.Exception) {} // non deve mai esplodere
			return new IDVariant();
		}
		/// <summary>
		/// HTTPRequest (Reflactor)
		/// </summary>
		/// <param name="MainFrm">MainFrm</param>
		/// <param name="Url">Url</param>
		/// <returns>variant stringa con la risposta & exception.</returns>
		public static IDVariant HttpRequest(object MainFrm, IDVariant Url) {
			return HttpRequest(MainFrm, Url, null, null, null);
		}
		/// <summary>
		/// HTTPRequest (Reflactor)
		/// </summary>
		/// <param name="MainFrm">MainFrm</param>
		/// <param name="Url">Url</param>
		/// <param name="Params">Opzioni (parametri)</param>
		/// <returns>variant stringa con la risposta & exception.</returns>
		public static IDVariant HttpRequest(object MainFrm, IDVariant Url, IDMap Params) {
			return HttpRequest(MainFrm, Url, Params, null, null);
		}

		/// <summary>
		/// HTTPRequest (Reflactor)
		/// </summary>
		/// <param name="MainFrm">MainFrm</param>
		/// <param name="Url">Url</param>
		/// <param name="Params">Opzioni (parametri)</param>
		/// <param name="Username">Username</param>
		/// <returns>variant stringa con la risposta & exception.</returns>
		public static IDVariant HttpRequest(object MainFrm, IDVariant Url, IDMap Params, IDVariant Username) {
			// This overload passes an empty password, so a Basic header is sent whenever Username
			// is non-null. The shorter overloads pass null and send none.
			return HttpRequest(MainFrm, Url, Params, Username, new IDVariant(""));
		}

		/// <summary>
		/// HTTPRequest (Reflactor)
		/// </summary>
		/// <param name="MainFrm">MainFrm</param>
		/// <param name="Url">Url</param>
		/// <param name="Params">Opzioni (parametri)</param>
		/// <param name="Username">Username</param>
		/// <param name="Password">Password</param>
		/// <returns>variant stringa con la risposta & exception.</returns>
		public static IDVariant HttpRequest(object MainFrm, IDVariant Url, IDMap Params, IDVariant Username, IDVariant Password) {
			// GET when Params is null, otherwise POST unless ID_TYPE names another method. Keys
			// starting with "ID_" are options for this method and are never sent. The others are
			// sent as key=value pairs, with only the value URL-encoded.
			String reqType = (Params == null) ? "GET" : "POST";
			if (Params != null) {
				String type = Params.get_Value(new IDVariant("ID_TYPE")).stringValue();
                if (type.Length > 0) { 
                    reqType = type;
                }
            }
			
			bool useDefaultTLS = false;

		
			StringBuilder strParams = new StringBuilder();
			if (Params != null) {
				IDArray keys = Params.GetKeys();
				for (int i = 0; i < keys.Size(); i++) {
					IDVariant key = keys.get_Value(new IDVariant(i));
					String stringKey = key.stringValue();
					if (stringKey == "ID_USEDEFTLS") {
						useDefaultTLS = true;
					} else if (! stringKey.StartsWith("ID_")) {
						if (strParams.Length != 0) {
							strParams.Append("&");
						}
						String stringValue = Params.get_Value(key).stringValue();
						strParams.Append(stringKey + "=" + HttpUtility.UrlEncode(stringValue));
					}
				}
			}
			String tempUrl = Url.stringValue();
			// A URL without a scheme is requested over plain http.
			if (! tempUrl.StartsWith("http://", true, null) && ! tempUrl.StartsWith("https://", true, null)) {
				tempUrl = "http://" + tempUrl;
			}
			if (! useDefaultTLS && tempUrl.StartsWith("https://", true, null)) {
				try {
					// ServicePointManager.SecurityProtocol is process-wide, so this assignment
					// also applies to every later HTTPS request in the application domain, not
					// only this one. An ID_USEDEFTLS key with any value skips it.
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // 3072
				} catch (Exception ex) {
					((IWebEntryPoint)MainFrm).getDTTObj().AddMsg(2, "", 656, "IDL.HTTPRequest", ex.Message);
				}
			}
			HttpWebRequest Req;
			if (!reqType.Equals("GET")) {
				if (Params != null) {
					if (strParams.Length > 0) {
						// With ID_BODY set, the body fills the request and the ordinary parameters
						// move to the query string. Without it, they form the body.
						if (Params.get_Value(new IDVariant("ID_BODY")).stringValue().Length > 0) {
							tempUrl = tempUrl + (tempUrl.IndexOf('?') == -1 ? "?" : "&") + strParams;
						}
					}
				}
				Req = (HttpWebRequest)WebRequest.Create(tempUrl);
			} else {
				Req = (HttpWebRequest)WebRequest.Create(tempUrl + (strParams.Length > 0 ? (tempUrl.IndexOf('?') == -1 ? "?" : "&") + strParams : ""));
			}
			if (Params != null) {
				IDVariant timeout = Params.get_Value(new IDVariant("ID_TIMEOUT"));
				if (timeout.Type != IDVariant.VT_NULL) {
					// ID_TIMEOUT is in seconds, while Timeout takes milliseconds, so 30 becomes
					// 30,000.
					Req.Timeout = timeout.intValue() * 1000;
				}
			}
			// An explicit ID_PROXYURL wins over ID_AUTOPROXY. Credentials are attached only when a
			// proxy user name is given.
			if (Params != null && Params.get_Value(new IDVariant("ID_PROXYURL")).Type != IDVariant.VT_NULL) {
				String url = Params.get_Value(new IDVariant("ID_PROXYURL")).stringValue();
				String username = Params.get_Value(new IDVariant("ID_PROXYUSERNAME")).stringValue();
				String password = Params.get_Value(new IDVariant("ID_PROXYPASSWORD")).stringValue();
				Req.Proxy = new WebProxy(url);
				if (username.Length > 0) {
					((WebProxy)Req.Proxy).Credentials = new NetworkCredential(username, password);
				}
			} else if (Params != null && Params.get_Value(new IDVariant("ID_AUTOPROXY")).intValue() != 0) {
				Req.Proxy = WebRequest.GetSystemWebProxy();
			}
			Req.Method = reqType;
			if (Username != null && Password != null) {
				// Basic authentication (RFC 2617): base64 di "userid:password"
				String username = Username.stringValue() + ":" + Password.stringValue();
				byte[] user = Encoding.UTF8.GetBytes(username);
				// The credentials are sent with the first request instead of after a 401
				// challenge. They are UTF-8 encoded before Base64.
				Req.Headers.Add("AUTHORIZATION", "Basic " + System.Convert.ToBase64String(user));
			}
			// gzip is always requested and AutomaticDecompression is not set, so the response is
			// unzipped by hand further down.
			Req.Headers.Add("Accept-Encoding: gzip");
			
			//Headers
			if (Params != null) {
				// ID_HEADERS may be a single string with one header per line, or an IDArray with
				// one header per entry.
				Object headers = Params.get_Object(new IDVariant("ID_HEADERS"));
				if (headers != null) {
					if (headers is IDVariant) {
						String h = ((IDVariant)headers).stringValue();
						if (h.Length > 0) {
							String[] hs = h.Split('\n');
							for (int i = 0; i < hs.Length; i++) {
								int j = hs[i].IndexOf(':');
								if (j != -1) {
									String key = hs[i].Substring(0, j).ToLower();
									String value = hs[i].Substring(j + 1);
									// Headers that HttpWebRequest exposes as properties cannot go
									// through Headers.Add, which throws ArgumentException for
									// them, so each is routed to its property. Keys are matched in
									// lower case. The value is everything after the first colon,
									// including any leading space.
									if (key == "accept") {
										Req.Accept = value;
									} else if (key == "connection") {
										Req.Connection = value;
									} else if (key == "content-length") {
										Req.ContentLength  = (new IDVariant(value)).longValue();
									} else if (key == "content-type") {
										Req.ContentType = value;
									} else if (key == "expect") {
										Req.Expect = value;
									} else if (key == "if-modified-since") {
										Req.IfModifiedSince = (new IDVariant(value)).dateValue();
									} else if (key == "referer") {
										Req.Referer = value;
									} else if (key == "transfer-encoding") {
										Req.TransferEncoding = value;
									} else if (key == "user-agent") {
										Req.UserAgent = value;
									} else if (key == "date") {
										// Date is a restricted header that WebHeaderCollection.Add
										// rejects. It is written through the non-public
										// AddWithoutValidate method looked up by reflection, so
										// this depends on that internal member existing in the
										// running framework.
										System.Reflection.MethodInfo mi = Req.Headers.GetType().GetMethod(
											"AddWithoutValidate", 
											BindingFlags.Instance | BindingFlags.NonPublic);
										mi.Invoke(Req.Headers, new Object[] {"Date", value});
									} else {
										//Must be sure all other header names are well formed
										Req.Headers.Add(hs[i]);
									}
								}
							}
						}
					} else if (headers is IDArray){
						IDArray hs = (IDArray)headers;
						if (hs.Size() > 0) {
							for (int i = 0; i < hs.Size(); i++) {
								String h = hs.get_Value(new IDVariant(i)).stringValue();
								int j = h.IndexOf(':');
								String key = h.Substring(0, j).ToLower();
								String value = h.Substring(j + 1);
								if (key == "accept") {
									Req.Accept = value;
								} else if (key == "connection") {
									Req.Connection = value;
								} else if (key == "content-length") {
									Req.ContentLength  = (new IDVariant(value)).longValue();
								} else if (key == "content-type") {
									Req.ContentType = value;
								} else if (key == "expect") {
									Req.Expect = value;
								} else if (key == "if-modified-since") {
									Req.IfModifiedSince = (new IDVariant(value)).dateValue();
								} else if (key == "referer") {
									Req.Referer = value;
								} else if (key == "transfer-encoding") {
									Req.TransferEncoding = value;
								} else if (key == "user-agent") {
									Req.UserAgent = value;
								} else if (key == "date") {
									System.Reflection.MethodInfo mi = Req.Headers.GetType().GetMethod(
										"AddWithoutValidate", 
										BindingFlags.Instance | BindingFlags.NonPublic);
									mi.Invoke(Req.Headers, new Object[] {"Date", value});
								} else {
									//Must be sure all other header names are well formed
									Req.Headers.Add(h);
								}
							}
						}
					}
				}
			}
			
			if (! reqType.Equals("GET")) {
				// With ID_POSTFILE the file is streamed as the body. A multipart body with a GUID
				// boundary is built when ID_BODY or ID_MULTITYPE is set. Otherwise the raw file is
				// sent with ID_BODYTYPE, or with application/octet-stream when that key is absent.
				if (Params != null && Params.get_Value(new IDVariant("ID_POSTFILE")).stringValue().Length > 0) {
					String body = Params.get_Value(new IDVariant("ID_BODY")).stringValue();
					String bodyType = Params.get_Value(new IDVariant("ID_BODYTYPE")).stringValue();
					String postFile = Params.get_Value(new IDVariant("ID_POSTFILE")).stringValue();
					String multipart = Params.get_Value(new IDVariant("ID_MULTITYPE")).stringValue();
					GUID boundary = new GUID();
					if (body.Length > 0) {
						if (multipart.Length > 0) {
							Req.ContentType = multipart + "; boundary=\"" + boundary.ToString() +"\"";
						} else {
							Req.ContentType = "multipart/related; boundary=\"" + boundary.ToString() +"\"";
						}
					} else if (multipart.Length > 0) {
						Req.ContentType = multipart + "; boundary=\"" + boundary.ToString() +"\"";
					} else if (Params.get_Value(new IDVariant("ID_BODYTYPE")).Type != IDVariant.VT_NULL) {
						Req.ContentType = bodyType;
					} else {
						Req.ContentType = "application/octet-stream";
					}
					using (Stream st1 = Req.GetRequestStream()) {
						if (body.Length > 0 || multipart.Length > 0) {
							String fileName = new FileStream(postFile, FileMode.Open, FileAccess.Read).Name;
							UTF8Encoding u8 = new UTF8Encoding();
							byte[] app1 = u8.GetBytes("--" + boundary.ToString() + "\r\n");
							st1.Write(app1, 0, app1.Length);
							app1 = u8.GetBytes("Content-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\n");
							st1.Write(app1, 0, app1.Length);
							if (body.Length > 0) {
								app1 = u8.GetBytes("Content-Type: " + bodyType + "\r\n\r\n");
								st1.Write(app1, 0, app1.Length);
								app1 = u8.GetBytes(body);
								st1.Write(app1, 0, app1.Length);
								app1 = u8.GetBytes("\r\n--" + boundary.ToString() + "\r\n");
								st1.Write(app1, 0, app1.Length);
							}
							app1 = u8.GetBytes("Content-Type: application/octet-stream\r\n\r\n");
							st1.Write(app1, 0, app1.Length);
						}
						// The file is copied in 4 KB chunks, never loaded whole.
						byte[] buf1 = new Byte[4096];
						FileStream fs1 = System.IO.File.OpenRead(postFile);
						BufferedStream bs1 = new BufferedStream(fs1);
						int x1;
						while ((x1 = bs1.Read(buf1, 0, buf1.Length)) > 0) {
							st1.Write(buf1, 0, x1);
						}
						bs1.Close();
						fs1.Close();
						if (body.Length > 0 || multipart.Length > 0) {
							UTF8Encoding u8 = new UTF8Encoding();
							byte[] app1 = u8.GetBytes("\r\n--" + boundary.ToString() + "--\r\n");
							st1.Write(app1, 0, app1.Length);
						}
					}
				} else {
					String bodyType = "";
					if (Params != null) {
						String body = Params.get_Value(new IDVariant("ID_BODY")).stringValue();
						bodyType = Params.get_Value(new IDVariant("ID_BODYTYPE")).stringValue();
						if (body.Length > 0) {
							strParams = new StringBuilder(body);
						}
					}
					if (strParams.Length > 0) {
						// ContentLength is set before GetRequestStream so the length goes out with
						// the request. The body is UTF-8 and defaults to form encoding.
						Req.ContentType = (bodyType.Length > 0) ? bodyType : "application/x-www-form-urlencoded";
						UTF8Encoding u8 = new UTF8Encoding();
						byte[] app1 = u8.GetBytes(strParams.ToString());
						Req.ContentLength = app1.Length;
						using (Stream st1 = Req.GetRequestStream()) {
							st1.Write(app1, 0, app1.Length);
						}
					}
				}
			}

			HttpWebResponse response = null;
			Stream responseStream = null;
			int responsecode = 0;

			// By default an HTTP error status rethrows the WebException to the caller. With
			// ID_NOERROR non-zero, the error response's code and body are returned as if it had
			// succeeded.
			bool noerror = (Params == null) || Params.get_Value(new IDVariant("ID_NOERROR")).intValue() == 0;
			
			//Property 
			try {
				try {
					response = (HttpWebResponse)Req.GetResponse();
					responsecode = (int)response.StatusCode;
					responseStream = response.GetResponseStream();
				} catch (WebException e) {
					try {
						response = (HttpWebResponse)e.Response;
						responsecode = (int)response.StatusCode;
						responseStream = response.GetResponseStream();	
					} catch (Exception) { }
					if (noerror) {
						throw e;
					}
				}
			} finally {
				// This block runs even when the exception is rethrown, so ID_RESPONSECODE is
				// always set, 0 when no response arrived. ID_HEADERS is replaced by the response
				// headers as "name:value" strings, but only when there is at least one. Request
				// headers left under that key are overwritten.
				try {
					if (Params != null) {
						Params.set_Value(new IDVariant("ID_RESPONSECODE"), new IDVariant(responsecode));
						IDArray headers = new IDArray();
						for (int i = 0; i < response.Headers.Count; i++) {
							headers.add_Value(new IDVariant(response.Headers.GetKey(i) + ":" + response.Headers[i]));
						}
						if (headers.Size() > 0) {
							Params.set_Object(new IDVariant("ID_HEADERS"), headers);
						}
					}
				} catch (Exception) {}
			}

			//Risultato
			if (responseStream == null) {
				// No response stream gives a null variant, for example when ID_NOERROR is set and
				// the request failed without a response.
				return new IDVariant();
			}
			
			// ContentLength is -1 when unknown, which still counts as non-zero, so gzip responses
			// without a length are decompressed too.
			if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip")  && response.ContentLength != 0) {
				responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
			}

			bool retTypeStr = (response.ContentType.Length == 0  || response.ContentType.StartsWith("text/") ||response.ContentType.StartsWith("application/json"));
			if (Params != null) {
				String retType = Params.get_Value(new IDVariant("ID_RESPONSETYPE")).stringValue();
				if (retType.Equals("TEXT")) {
					retTypeStr = true;
				} else if (retType.Equals("BLOB")) {
					retTypeStr =false;
				}
				if (Params.get_Value(new IDVariant("ID_SAVETO")).stringValue().Length > 0) {
					retTypeStr = false;
				}
			}
			
			if (retTypeStr) {
				// UTF-8 is the fallback. An unknown charset name is logged through the entry
				// point, and UTF-8 is kept.
				Encoding encode = Encoding.UTF8;
				String encoding = "";
				try {
					if (response.ContentEncoding != null && response.ContentEncoding != "") {
						encoding = response.ContentEncoding;
					}
					if (encoding.Equals("gzip")) encoding = ""; 
					if (encoding.Length == 0)
					if (response.CharacterSet != null && response.CharacterSet != "") {
						encoding = response.CharacterSet;
					}
					if (encoding.Length > 0) {
						encode = Encoding.GetEncoding(encoding);
					} 
				} catch (Exception e) {
					((IWebEntryPoint)MainFrm).getDTTObj().AddException("", "IDL::HttpRequest", "Wrong encoding: " + encoding + ", Url = " + Url, e);
				}
				StreamReader readStream = new StreamReader(responseStream, encode);
				IDVariant ret = new IDVariant(readStream.ReadToEnd());
				if ((Object)encode != (Object)Encoding.UTF8 && response.ContentType == "text/xml") {
					ret.Value = Encoding.UTF8.GetString(encode.GetBytes(ret.stringValue()));
				}
				responseStream.Close();
				return ret;
			} else {
				if (Params != null && Params.get_Value(new IDVariant("ID_SAVETO")).stringValue().Length > 0) {
					String s = Params.get_Value(new IDVariant("ID_SAVETO")).stringValue();
					BinaryWriter wr = new BinaryWriter(File.Create(s));
					Byte[] buf = new byte[4096];
					while (true) {
						int l = responseStream.Read(buf, 0, 4096);
						if (l == 0) break;
						wr.Write(buf, 0, l);
					}
					wr.Close();
					responseStream.Close();
					return new IDVariant(s);
				} else {
					bool useNativeBlob = false;
					if (MainFrm is com.obrivia.ids.WebEntryPoint) { useNativeBlob = ((WebEntryPoint)MainFrm).ParamsObj().NativeBlob; }
					if (MainFrm is com.obrivia.ws.WebEntryPoint) { useNativeBlob = ((com.obrivia.ws.WebEntryPoint)MainFrm).UseNativeBlob; }
					// The buffer starts at Content-Length, or 16 KB when the length is unknown.
					// When a chunk does not fit, it grows to at least double its size.
					int maxArrayLength = (int)((response.ContentLength > 0) ? response.ContentLength : 16384);
					byte[] buffer = null;
					int eof = 0;
					// Unless native blobs are in use, the array starts with a 16-byte header. It
					// holds the ASCII marker "BLOB", then the file extension without its dot (at
					// most 12 characters), padded with zeros. Data starts at offset 16. Example: a
					// path ending in report.pdf gives "BLOB", "pdf" and nine zero bytes.
					if (! useNativeBlob) {
						//allocazione
						buffer = new byte[maxArrayLength + 16];
						//magic header
						buffer[0] = (byte)'B';
						buffer[1] = (byte)'L';
						buffer[2] = (byte)'O';
						buffer[3] = (byte)'B';
						for (int i = 4; i < 16; i ++) {
							buffer[i] = 0x00;
						}
						//extension
						String ext = new System.IO.FileInfo(Req.RequestUri.AbsolutePath).Extension;
						//mime
						if (ext.Length == 0 && MainFrm != null && MainFrm is com.obrivia.ids.WebEntryPoint) {
							// When the URL path has no extension, it is taken from the content
							// type.
							ext = "." + ((WebEntryPoint)MainFrm).GetExtensionFromMime(response.ContentType);
						}
						//norm
						if (ext.Length > 0) ext = ext.Substring(1);
						//rule
						if (ext.Length > 12) ext = ext.Substring(0, 12);
						//write in header
						for (int i = 0; i < ext.Length; i++) {
							buffer[i + 4] = (byte)ext[i];
						}
						//offset
						eof = 16;
					} else {
						buffer = new byte[maxArrayLength];
						eof = 0;
					}
					byte[] app = new byte[4096];
					int l;
					while ((l = responseStream.Read(app, 0, 4096)) != 0) {
						if (eof + l > buffer.Length) {
							Array.Resize(ref buffer, Math.Max(buffer.Length * 2, eof + l));
						}
						Array.Copy(app, 0, buffer, eof, l);
						eof += l;
					}
					responseStream.Close();
					Array.Resize(ref buffer, eof);
					return new IDVariant(buffer);
				}
			}
		}
		/// <summary>
		/// Estrae il numero di errore se avvengono errori per funzionee SQL
		/// </summary>
		/// <param name="errorMessage">errorMessage</param>
		/// <returns>numero di errore oppure 0 se non lo trova</returns>
		public static IDVariant ErrorNumber(String errorMessage) {
			try {
				// Reads the integer before the first "-", so "1205 - Deadlock" gives 1205.
				// TryParse sets t to 0 on failure, so a non-numeric prefix gives 0, the same as no
				// "-" or a leading one.
				int pos = errorMessage.IndexOf('-');
				if (pos > 0) {
					String p = errorMessage.Substring(0, pos);
					int t = -1;
					Int32.TryParse(p.Trim(), out t);
					return new IDVariant(t);
				}
    		} catch (Exception) { }
			return new IDVariant(0);
		}
		/// <summary>
		/// Pausa il thread corrente
		/// </summary>
		/// <param name="millisecond">millisecondi</param>
		public static void Sleep(IDVariant millisecond) {
			Sleep(millisecond.intValue());
		}
		/// <summary>
		/// Pausa il thread corrente
		/// </summary>
		/// <param name="millisecond">millisecondi</param>
		public static void Sleep(int millisecond) {
			// Blocks the calling thread for the whole interval.
			System.Threading.Thread.Sleep(millisecond);
		}
		/// <summary>
		/// Simil-Like
		/// </summary>
		/// <param name="Str">Stringa</param>
		/// <param name="Criteria">Criterio</param>
		/// <returns>true se s matcha p</returns>
		public static bool Like(IDVariant Str, IDVariant Criteria) {
			String stringCriteria = Criteria.stringValue();
			if (stringCriteria.IndexOf('%') != -1) {
				stringCriteria = stringCriteria.Replace('%', '*');
			} 
			// Case-sensitive match of the whole string. "%" and "*" match any run, "?" exactly one
			// character, and "." is literal, so Like("report.txt", "*.txt") is true. With
			// Multiline, ^ and $ also match at line breaks, so one matching line is enough.
			return Regex.Matches(Str.stringValue(), "^" + stringCriteria.Replace(".", "\\.").Replace("*", "(.){0,}").Replace("?", "(.){1}") + "$", RegexOptions.Multiline).Count > 0;
		}
		
		/// <summary>
		/// http://en.wikipedia.org/wiki/Base64#Implementations_and_history
		/// </summary>
		/// <param name="str">stringa in ingresso</param>
		/// <returns>stringa codificata in base64</returns>
		public static string Base64Encode(string str) {
			// UTF-8 is used on both sides, so non-ASCII text round-trips through Base64Decode.
			return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
		}
		/// <summary>
		/// http://en.wikipedia.org/wiki/Base64#Implementations_and_history
		/// </summary>
		/// <param name="str">stringa in ingresso</param>
		/// <returns>stringa decodificata da base64</returns>
		public static string Base64Decode(string str) {
			// Invalid Base64 input throws FormatException.
			return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(str));
		}
		/// <summary>
		/// http://en.wikipedia.org/wiki/Base64#Implementations_and_history
		/// </summary>
		/// <param name="filepath">file in ingresso</param>
		/// <returns>stringa codificata in base64</returns>
		public static string Base64FromFile(string filepath) {
			// The whole file is read into memory before encoding.
			System.IO.FileStream fs = System.IO.File.OpenRead(filepath);
			byte[] bin = new byte[fs.Length];
			fs.Read(bin, 0, bin.Length);
			fs.Close();
			return (System.Convert.ToBase64String(bin));
		}
		/// <summary>
		/// http://en.wikipedia.org/wiki/Base64#Implementations_and_history
		/// </summary>
		/// <param name="base64">stringa codificata in base64</param>
		/// <param name="filepath">file in uscita</param>
		public static void Base64ToFile(string base64, string filepath) {
			System.IO.FileStream fs = System.IO.File.Create(filepath);
			byte[] bin = System.Convert.FromBase64String(base64);
			fs.Write(bin, 0, bin.Length);
			fs.Close();
		}

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/system.web.script.serialization.javascriptserializer.deserializeobject.aspx
		/// </summary>
		/// <param name="json">stringa in ingresso</param>
		/// <returns>oggetto IDArray o IDMap</returns>
		public static object ParseJSON(string json) {
			// JavaScriptSerializer is created and called through reflection, so
			// System.Web.Extensions must be loadable at run time.
			Assembly assem = Assembly.LoadWithPartialName("System.Web.Extensions");
			object ja = assem.CreateInstance("System.Web.Script.Serialization.JavaScriptSerializer", true, BindingFlags.CreateInstance, null, null, null, null);
			MethodInfo mi = ja.GetType().GetMethod("DeserializeObject", new Type[]{typeof(string)});
			// http://stackoverflow.com/questions/170246/problem-with-deserializing-with-javascriptserializer
			PropertyInfo pi = ja.GetType().GetProperty("MaxJsonLength", BindingFlags.Instance | BindingFlags.Public);
			// The serializer's default MaxJsonLength of 2,097,152 characters would reject larger
			// documents. It is raised to 100,000,000 when the property is writable.
			if (pi != null && pi.CanWrite) {
				pi.SetValue(ja, 100000000, null);			
			}
			// DeserializeObject returns dictionaries for objects and object arrays for arrays.
			// JSON_Parse wraps them into IDMap and IDArray.
			return mi.Invoke(ja, new object[]{json});
		}
		
		/// <summary>
		/// parse
		/// </summary>
		/// <param name="json">stringa JSON in ingresso</param>
		/// <returns>oggetto IDMap o IDArray</returns>
		public static object JSON_Parse(string json) {
			return IDMap.Wrap(ParseJSON(json));
		}
		/// <summary>
		/// stringify
		/// </summary>
		/// <param name="obj">oggetto in ingresso</param>
		/// <returns>stringa JSON</returns>
		public static string JSON_Stringify(object obj) {
			StringBuilder buf = new StringBuilder();
			// Any type other than IDMap, IDArray or IDVariant gives an empty string.
			if (obj is IDMap) {
				((IDMap)obj).ToJSON(buf);
			} else if (obj is IDArray) {
				((IDArray)obj).ToJSON(buf);
			} else if (obj is IDVariant) {
				((IDVariant)obj).ToJSON(buf);
			}
			return buf.ToString();
		}
		/// <summary>
		/// LikeEscape
		/// </summary>
		/// <param name="DBType">pred</param>
		/// <param name="pattern">pattern</param>
		/// <param name="escape">escape</param>
		public static void LikeEscape(int DBType, IDVariant pattern, IDVariant escape) {
			// Changes pattern and escape in place. A non-string pattern is left alone.
			if (pattern.Type != IDVariant.VT_STRING)
				return;
			// For this DB class, special characters are wrapped in brackets instead, and no escape
			// clause is set: "50%_x" becomes "50[%][_]x". "[" is replaced first so the brackets
			// added afterwards are not wrapped again.
			if (Glb.ClassDB(DBType) == 65) {
				pattern.Value = ((string)pattern.Value).Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
				return;
			}
			// The backslash must stay first in this list. Escaping it after "%" and "_" would
			// double the backslashes just added for them. Example: "50%_off" becomes "50\%\_off",
			// with escape set to " escape '\'". A pattern with nothing to escape leaves escape
			// untouched.
			IDArray EscapeForLikeOperator = new IDArray();
			// Aggiunta '\'; 
			EscapeForLikeOperator.add_Value(new IDVariant(@"\")); 
			EscapeForLikeOperator.add_Value(new IDVariant("%"));
			EscapeForLikeOperator.add_Value(new IDVariant("_"));
			// These two DB classes also escape "[".
			if (Glb.ClassDB(DBType) == 12288 || Glb.ClassDB(DBType) == 408) {
				EscapeForLikeOperator.add_Value(new IDVariant("["));
			}
			for (int i = 0; i < EscapeForLikeOperator.Size(); i++) {
				string EscapedChar = EscapeForLikeOperator.get_Value(new IDVariant(i)).stringValue();
				if (pattern.stringValue().Contains(EscapedChar)) {
					pattern.Value = pattern.stringValue().Replace(EscapedChar, @"\" + EscapedChar);
					escape.Type = IDVariant.VT_STRING;
					escape.Value = " escape '\\'"; 
				}
			}
		}
		
		//Mai usarla al di fuori della libreria
		/// <summary>
		/// DatePatterns
		/// </summary>
		internal static string[] DatePatterns = new string[] {IDVariant.DefaultDateMask, "d/M/yyyy", "d-M-yyyy", "d/M/yy", "d-M-yy", "yyyy/M/d", "yyyy-M-d"};
		/// <summary>
		/// TimePatterns
		/// </summary>
		internal static string[] TimePatterns = new string[] { IDVariant.DefaultTimeMask, "H:m:s", "H.m.s", "H:m", "H.m"};
	}
}
