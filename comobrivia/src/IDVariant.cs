/*
 * Implements a mutable tagged value that holds an integer (long), a double, a decimal, a DateTime,
 * a string or a byte array. The value is stored as a Type code plus an object Value that has to
 * match it. changeType is the hub: the typed getters, several constructors, CompareTo, GetHashCode
 * and the NULL handling all convert either a copy or the instance itself through it. It catches
 * every exception and leaves the variant NULL. Numbers and dates convert through a day count in
 * which whole numbers are days, fractions are time of day, and VB_DAY_OFFS shifts the origin. The
 * static masks and ConvertNullToValue are shared by all instances and read at conversion or
 * comparison time, so InitDefaultMasks changes every later string conversion.
 */
using System;
using System.Text;
using System.Globalization;

namespace com.obrivia
{
    /// <summary>
    /// IComparable is implemented by CompareTo(Object), whose cast means any argument that is not
    /// an IDVariant throws InvalidCastException, and a null argument fails when its Type is read.
    /// </summary>
    [Serializable]
    public sealed class IDVariant : System.IComparable
    {
        /// <summary>
        /// Type codes, whose numeric order matters: CompareTo converts both operands to the larger
        /// code, so an INTEGER compared with a STRING is compared as text and a FLOAT compared with
        /// a DATETIME is compared as a date.
        /// </summary>
        public const int NULL = 0;
        public const int INTEGER = 1;
        public const int FLOAT = 2;
        public const int DATETIME = 3;
        public const int DECIMAL = 4;
        public const int STRING = 5;
        public const int BLOB = 6;
        /// <summary>
        /// Aliases that resolve to the same codes: VT_DOUBLE and DOUBLE equal FLOAT, and EMPTY,
        /// UNDEFINED and the other NULL-named constants equal NULL.
        /// </summary>
        public const int VT_NULL = NULL, VT_INTEGER = INTEGER, VT_DOUBLE = FLOAT, VT_DATETIME = DATETIME, VT_DECIMAL = DECIMAL, VT_STRING = STRING, VT_BLOB = BLOB;
        public const int IDT_NULL = NULL, IDT_STRING = STRING, IDT_DATE = DATETIME, vNULL = NULL, vDATE = DATETIME, DOUBLE = FLOAT;
        public const int ID_NULL = NULL, VAR_NULL = NULL, VAR_STRING = STRING, C_VAR_NULL = NULL, EMPTY = NULL, UNDEFINED = NULL;
        /// <summary>
        /// Milliseconds in one day; multiplied by 10000 it gives the DateTime ticks per day used
        /// when a DATETIME becomes an INTEGER.
        /// </summary>
        public const long MILLIS_DAY = 86400000;
        /// <summary>
        /// Day-number offset added when a DateTime becomes a number. 25569 * MILLIS_DAY =
        /// 2209161600000, the millisecond constant subtracted in the reverse number-to-DATETIME
        /// conversions, so both directions use the same origin.
        /// </summary>
        public const long VB_DAY_OFFS = 25569;
        
        /// <summary>
        /// Read only by CompareTo when flVisualCodeCall is true: a NULL operand is then converted
        /// to the other operand's type default (0, 0.0, empty string, day-zero date) before
        /// comparing, instead of sorting after every value.
        /// </summary>
        public static bool ConvertNullToValue = false;
        /// <summary>
        /// Read by changeType each time a DATETIME becomes a STRING, and also for its date
        /// separator choice; set it through InitDefaultMasks so slot 0 of IDL.DatePatterns follows
        /// it.
        /// </summary>
        public static string DefaultDateMask = "dd/MM/yyyy";
        public static string DefaultTimeMask = "HH:mm";
        /// <summary>
        /// Booleans are stored as INTEGER -1 and 0. ToJSON prints true or false only for these two
        /// instances, found by reference comparison; other -1 and 0 values print as numbers.
        /// </summary>
        public static readonly IDVariant TRUE = new IDVariant(-1L);
        public static readonly IDVariant FALSE = new IDVariant(0L);
        
        //Store values
        public object Value;
        /// <summary>
        /// Value's runtime type must match Type: long for INTEGER, double for FLOAT, decimal for
        /// DECIMAL, DateTime for DATETIME, string for STRING, byte[] for BLOB, null for NULL.
        /// Conversions and comparisons cast Value on that assumption.
        /// </summary>
        public int Type; //Update Type before update Value!!!
        
        //Empty constructor; does not initialize value, not even to NULL.
        public IDVariant()
        {
            
        }
        
        // Construct a variant from an object of known type.

        public IDVariant(bool b)
        {
            // True is stored as -1, the same as TRUE, so booleanValue and isTrue read it as true
            // and numeric conversions give -1.
            Type = INTEGER;
            Value = b ? -1L : 0L;
        }
        
        public IDVariant(long intValue)
        {
            Type = INTEGER;
            Value = intValue;
        }
        
        public IDVariant(double fltValue)
        {
            Type = FLOAT;
            Value = fltValue;
        }
        
        public IDVariant(String strValue)
        {
            // A null string leaves Type at its default 0, which is NULL, so the result is a NULL
            // variant with a null Value, the same as the empty constructor.
            if (strValue != null)
            {
                Type = STRING;
                Value = strValue;
            }
        }
        
        public IDVariant(DateTime datValue)
        {
            // DateTime.MinValue acts as a null marker: passing it yields a NULL variant rather
            // than a DATETIME.
            if (datValue != DateTime.MinValue)
            {
                Type = DATETIME;
                Value = datValue;
            }
        }
        
        public IDVariant(decimal decValue)
        {
            // Decimal.MinValue likewise yields a NULL variant.
            if (decValue != Decimal.MinValue)
            {
                Type = DECIMAL;
                Value = decValue;
            }
        }
        
        //construct a variant from string with conversion to specified type
        public IDVariant(String iValue, int iType)
        {
            // The string is stored first and then converted, so parse failures end as NULL:
            // ("1.234,5", FLOAT) gives 1234.5 and ("abc", INTEGER) gives NULL.
            Type = STRING;
            Value = iValue;
            changeType(iType);
        }
        
        //construct a variant from double with conversion to specified type
        public IDVariant(double iValue, int iType)
        {
            // For example (2.7, INTEGER) truncates to 2 and (2.5, STRING) gives "2.5".
            Type = FLOAT;
            Value = iValue;
            changeType(iType);
        }
        
        //construct a variant from byte[]
        public IDVariant(byte[] b)
        {
            // The array is stored by reference, not copied, so later changes to it show through
            // this variant.
            Type = BLOB;
            Value = b;
        }
        
        //construct a variant from int with conversion to specified type (e.g. NULL)
        public IDVariant(int dummy, int type)
        {
            // A zero dummy leaves the variant NULL, so changeType produces the target type's
            // default: (0, STRING) gives "", (0, DATETIME) gives the day-zero date, and (0, NULL)
            // stays NULL. A nonzero dummy becomes an INTEGER first, so (7, STRING) gives "7".
            if (dummy != 0)
            {
                Type = INTEGER;
                Value = (long) dummy;
            }
            changeType(type);
        }
        
        //construct a variant from another variant (make a copy)
        public IDVariant(IDVariant iValue)
        {
            // Copies Type and the Value reference, so a BLOB copy shares the same byte array.
            // Conversions replace Value rather than altering it, which lets getters and CompareTo
            // convert copies without touching the original.
            Type = iValue.Type;
            Value = iValue.Value;
        }

        //construct a variant from another variant. OLD SYNTAX, DON'T USE!
        public IDVariant(IDVariant iValue, int DesiredType)
        {
            Type = iValue.Type;
            Value = iValue.Value;
            // Unlike the (int, int) constructor, a NULL source stays NULL instead of becoming the
            // target type's default.
            if (Type != NULL)
                changeType(DesiredType);
        }
        
        //this function returns "1" for "1.00000000"
        public string removeLeadingZeros(string vv)
        {
            // Strips trailing zeros after a decimal point, and the point itself when nothing else
            // follows it: "1.500" gives "1.5" and "1.000" gives "1". Strings without '.' are
            // returned unchanged.
            if (vv.IndexOf('.') > -1)
            {
                int i;
                for (i = vv.Length - 1; i >= 0; i--)
                {
                    // Reaching the point means only zeros followed it; stepping i back past it
                    // drops the point as well.
                    if (vv[i] == '.')
                    {
                        i--;
                        break;
                    }
                    else
                    {
                        if (vv[i] != '0')
                            break;
                    }
                }
                // i is -1 when the point is the first character, as in ".000", and the string is
                // then returned unchanged.
                if (i < vv.Length - 1 && i >= 0)
                    vv = vv.Substring(0, i + 1);
            }
            return vv;
        }
        
        //converts this IDVariant to a specified datatype
        public bool changeType(int NewType)
        {
            //save old type value
            int oldtype = Type;
            

            // Converting to the current type returns at once, so NULL to NULL or STRING to STRING
            // leaves Value untouched.
            if (Type == NewType)
            {
                return true;
            }

            // Parsing and formatting use this fixed format rather than the current culture: '.' as
            // decimal mark, and 15 decimal digits for "f" formatting, which removeLeadingZeros
            // later trims.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.CurrencyDecimalSeparator = ".";
            nfi.CurrencyGroupSeparator = ",";
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberGroupSeparator = ",";
            nfi.NumberDecimalDigits = 15; //increasing from default 2 to 15
            nfi.CurrencyDecimalDigits = 15; //increasing from default 2 to 15

            // TimeSeparator is fixed to ':' so the ':' placeholder in time masks prints as
            // written.
            DateTimeFormatInfo dti = new DateTimeFormatInfo();
            dti.TimeSeparator = ":";

            //1. find mask -> if not "/", then default sep.= "-";
            dti.DateSeparator = DefaultDateMask.IndexOf("/") == -1 ? "-" : "/";

            // Type is switched before Value is rebuilt. Branches that cannot parse reset both
            // fields to NULL, and the outer catch does the same for any exception.
            Type = NewType;
            
            try
            {
                double dtemp, dtemp2;
                String stemp;
                IDVariant ivtemp;

                // An unknown NewType goes to the default branch: Value becomes null while Type
                // keeps NewType. NULL goes there too and ends as a plain NULL.
                switch (NewType)
                {
                    default:
                        Value = null;
                        break;
                    //if type is INTEGER, do:
                    case INTEGER:
                        switch (oldtype)
                        {
                            // NULL, BLOB and unknown sources become 0.
                            default:
                                Value = 0L;
                                break;
                            case FLOAT:
                                // The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
                                Value = (long) (double) Value;
                                break;
                            case DECIMAL:
                                // An out-of-range decimal throws OverflowException here, and the
                                // outer catch turns that into NULL.
                                Value = (long) (decimal) Value;
                                break;
                            case DATETIME:
                                // Subtracting almost a whole day before dividing makes negative
                                // tick counts round down instead of toward zero. dayTicks = -1
                                // gives (-1 - 863999999999) / 864000000000 = -1, so the result is
                                // VB_DAY_OFFS - 1, the previous day.
                                long dayTicks = ((DateTime) Value).Ticks - 621355968000000000;
                                Value = (dayTicks >= 0 ? dayTicks : dayTicks - (MILLIS_DAY*10000 - 1)) / (MILLIS_DAY*10000) + VB_DAY_OFFS;
                                break;
                            case STRING:
                                // The text is normalised by AdjustFloatDots, parsed as a double
                                // and truncated, so "1,234.9" gives 1234. Text that does not parse
                                // makes the variant NULL rather than 0.
                                if (Double.TryParse(AdjustFloatDots((String) Value), NumberStyles.Float, nfi,
                                                    out dtemp))
                                    Value = (long) dtemp;
                                else
                                {
                                    Value = null;
                                    Type = NULL;
                                }
                                break;
                        }
                        break;
                    case FLOAT:
                        switch (oldtype)
                        {
                            default:
                                Value = 0.0;
                                break;
                            case INTEGER:
                                Value = (double) ((long) Value);
                                break;
                            case DECIMAL:
                                Value = (double) ((decimal) Value);
                                break;
                            case DATETIME:
                                // Uses the same day count as the INTEGER branch but without
                                // flooring, so the time of day stays as a fraction: noon on day
                                // 25569 gives 25569.5.
                                Value = (((DateTime) Value).Ticks - 621355968000000000)/10000.0/86400000 + 25569;
                                break;
                            case STRING:
                                //test, convert from value; if could not parse value, then set value to NULL
                                if (Double.TryParse(AdjustFloatDots((String) Value), NumberStyles.Float, nfi,
                                                    out dtemp2))
                                    Value = dtemp2;
                                else
                                {
                                    Value = null;
                                    Type = NULL;
                                }
                                break;
                        }
                        break;
                    case DECIMAL:
                        switch (oldtype)
                        {
                            default:
                                Value = new Decimal(0);
                                break;
                            case INTEGER:
                                Value = new Decimal((long) Value);
                                break;
                            case FLOAT:
                                // new Decimal(double) throws OverflowException for NaN, infinity
                                // or values beyond decimal range, and the outer catch turns those
                                // into NULL.
                                Value = new Decimal((double) Value);
                                break;
                            case DATETIME:
                                Value = new Decimal((((DateTime) Value).Ticks - 621355968000000000)/10000.0/86400000 + 25569);
                                break;
                            case STRING:
                                // Only FormatException is caught here. An OverflowException from a
                                // too-large number reaches the outer catch, which also gives NULL
                                // but writes an error line.
                                try
                                {
                                    Value = Decimal.Parse(AdjustFloatDots((String) Value), nfi);
                                }
                                catch (FormatException)
                                {
                                    Value = null;
                                    Type = NULL;
                                }
                                break;
                        }
                        break;

                    case DATETIME:
                        switch (oldtype)
                        {
                            default:
                                // 599264352000000000 equals 621355968000000000 - 2209161600000 *
                                // 10000, the date that day number 0 converts to. NULL and BLOB
                                // sources therefore become the day-zero date.
                                Value = new DateTime(599264352000000000);
                                break;
                            case INTEGER:
                                // This reverses the day count: days become milliseconds,
                                // VB_DAY_OFFS in milliseconds is removed, and the tick origin is
                                // added back. Day 1 gives the day-zero date plus 24 hours.
                                Value = new DateTime(((long) Value*86400000 - 2209161600000)*10000
                                                     + 621355968000000000);
                                break;
                            case DECIMAL:
                                // Fractions of a day are kept to the millisecond, and anything
                                // smaller is dropped by the long cast: 1.5 gives the day-zero date
                                // plus one day and 12 hours.
                                Value = new DateTime(((long) (((decimal) Value)*new Decimal(86400000))
                                                      - 2209161600000)*10000 + 621355968000000000);
                                break;
                            case FLOAT:
                                // Same as the DECIMAL branch: 0.25 gives the day-zero date at
                                // 06:00.
                                Value = new DateTime(((long) ((double) Value*86400000.0) - 2209161600000)*10000
                                                     + 621355968000000000);
                                break;
                            case STRING:
                                // Parsing is left to IDL.ToDateTime. Its result is used only when
                                // it reports DATETIME; otherwise the variant becomes NULL.
                                stemp = (String) Value;
                                ivtemp = new IDVariant(stemp);
                                ivtemp = IDL.ToDateTime(ivtemp);
                                if (ivtemp.Type == DATETIME)
                                {
                                    Value = ivtemp.Value;
                                    Type = DATETIME;
                                }
                                else
                                {
                                    Value = null;
                                    Type = NULL;
                                }
                                break;
                        }
                        break;
                    case STRING:
                        switch (oldtype)
                        {
                            default:
                                // NULL and unknown sources become the empty string, so stringValue
                                // returns "" for a NULL variant.
                                Value = "";
                                break;
                            case INTEGER:
                                Value = ((long) Value).ToString();
                                break;
                            case DECIMAL:
                                // The "f" format uses nfi's 15 decimal digits and inserts no group
                                // separators, so 2.5 becomes "2.500000000000000" and then "2.5".
                                Value = removeLeadingZeros(((decimal) Value).ToString("f", nfi));
                                break;
                            case FLOAT:
                                Value = removeLeadingZeros(((double) Value).ToString("f", nfi));
                                break;
                            case DATETIME:
                                // A value on the day-zero date, which is what FLOAT values from 0
                                // up to 1 convert to, prints only the time. A value at midnight
                                // prints only the date. Anything else prints both masks separated
                                // by a space.
                                if (
                                    ((DateTime) Value).Date.Equals(
                                        new DateTime(1899,
                                                     12,
                                                     30)))
                                    Value = ((DateTime) Value).ToString(
                                        DefaultTimeMask,
                                        dti);
                                else if (
                                    ((DateTime) Value).TimeOfDay.Equals(
                                        new TimeSpan(0,
                                                     0,
                                                     0)))
                                    Value = ((DateTime) Value).ToString(
                                        DefaultDateMask,
                                        dti);
                                else
                                    Value = ((DateTime) Value).ToString(
                                        DefaultDateMask +
                                        " " + DefaultTimeMask,
                                        dti);
                                break;
                            //---------------
                            case BLOB:
                                // Base64 without line breaks, which the BLOB branch below decodes
                                // again.
                                Value = Convert.ToBase64String((byte[]) Value, Base64FormattingOptions.None);
                                break;
                        }
                        break;
                    case BLOB:
                        switch (oldtype)
                        {
                            // Only a STRING source is decoded. Text that is not valid Base64
                            // throws FormatException and ends as NULL.
                            case STRING:
                                Value = Convert.FromBase64String((string) Value);
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Type already holds NewType here, so the message shows the original code, the
                // current Value and the requested code.
                Console.Error.WriteLine("[IDVariant::changeType] Cannot convert type " + oldtype + "," + Value +
                                        " to type " + Type + ". Error is: " + e);
                Console.Error.Flush();
                Value = null;
                Type = NULL;
            }
            // Every path returns true, including failures, so callers must check Type for NULL to
            // detect a failed conversion.
            return true;
        }

        /// <summary>
        /// The lowercase equals and compareTo overloads forward unchanged to Equals and CompareTo.
        /// </summary>
        public bool equals(Object o)
        {
            return Equals(o, false);
        }

        public bool equals(Object o, bool flVisualCodeCall)
        {
            return Equals(o, flVisualCodeCall);
        }

        public override bool Equals(Object o)
        {
            return Equals(o, false);
        }
        
        public bool Equals(Object o, bool flVisualCodeCall)
        {
            // Equality means comparison after type promotion: 1 equals "1", 1 equals 1.0, and two
            // NULLs are equal.
            return CompareTo(o, flVisualCodeCall) == 0;
        }
        
        public override int GetHashCode()
        {
            // Hashes the integer conversion of a copy: "2.7" and 2.9 both hash to 2, and NULL,
            // BLOB and unparsable strings hash to 0. The cast to int keeps only the low 32 bits.
            IDVariant v1 = new IDVariant(this);
            v1.changeType(INTEGER);
            return (int) v1.longValue(); // Hash based on the long value.
        }

        public int compareTo(Object o)
        {
            return CompareTo(o, false);
        }

        public int compareTo(Object o, bool flVisualCodeCall)
        {
            return CompareTo(o, flVisualCodeCall);
        }

        public int CompareTo(Object o)
        {
            return CompareTo(o, false);
        }
        
        public int CompareTo(Object o, bool flVisualCodeCall)
        {
            int newtype;
            
            // iv1 is the argument and iv2 is this. Every typed comparison below calls iv2's
            // CompareTo on iv1, so the sign describes this relative to o.
            IDVariant iv1 = (IDVariant) o;
            IDVariant iv2 = this;
            
            // Without the visual-code conversion, NULL sorts after every value: a NULL this
            // against a value gives 1, and a value against a NULL argument gives -1.
            if ((iv1.Type == NULL) || (iv2.Type == NULL))
            {
                //If either value is NULL, then check for both to be NULL
                if (iv1.Type == iv2.Type) //both are NULL
                    return 0;
                    //Visual code calls use special processing of NULL values with different rules:
                    //1. If both IDVariants are NULL - then return "equal",
                    //2. In other cases - NULLs are converted to contents of opposite IDVariant
                else if (flVisualCodeCall && ConvertNullToValue)
                {
                    //Convert null to value
                    if (iv1.Type == NULL)
                    {
                        // Copies are converted so neither operand changes. NULL converted to a
                        // type yields that type's default, so with ConvertNullToValue NULL equals
                        // 0, 0.0 or "".
                        iv1 = new IDVariant(iv1);
                        iv1.changeType(iv2.Type);
                    }
                    else
                    {
                        iv2 = new IDVariant(iv2);
                        iv2.changeType(iv1.Type);
                    }
                    // Both operands now have non-NULL types, so this call, made with
                    // flVisualCodeCall false, goes straight to the typed comparison.
                    return iv2.compareTo(iv1);
                }
                else //If not both, then NULL is greater, i.e. sorted after not NULL values
                    if (iv1.Type == NULL)
                        return -1;
                    else
                        return 1;
            }

            //if isn't this type, convert to it
            newtype = iv1.Type > iv2.Type ? iv1.Type : iv2.Type;

            // The operand with the lower code is converted, on a copy, to the higher code. 5
            // against "10" compares "5" with "10" as strings and comes out greater, while 5
            // against 10.0 compares as doubles.
            if (iv1.Type != newtype)
            {
                iv1 = new IDVariant(iv1);
                iv1.changeType(newtype);
            }
            if (iv2.Type != newtype)
            {
                iv2 = new IDVariant(iv2);
                iv2.changeType(newtype);
            }

            switch (newtype)
            {
                case INTEGER:
                    return ((long) iv2.Value).CompareTo((long) iv1.Value);
                case FLOAT:
                    return ((double) iv2.Value).CompareTo((double) iv1.Value);
                case DECIMAL:
                    return ((decimal) iv2.Value).CompareTo((decimal) iv1.Value);
                case DATETIME:
                    return ((DateTime) iv2.Value).CompareTo((DateTime) iv1.Value);
                case STRING:
                    // String.CompareTo is culture-sensitive and case-sensitive;
                    // CompareToIgnoreCase offers the case-insensitive route.
                    return ((String) iv2.Value).CompareTo((String) iv1.Value);
                case BLOB: //Compare entries from the blobs (for order by support, also for reorganize etc.)
                    // BLOBs are compared for equality only. The result is 0 when both are null or
                    // have identical bytes and 1 otherwise, never -1.
                    byte[] blob1 = (byte[]) iv1.Value;
                    byte[] blob2 = (byte[]) iv2.Value;
                    if (blob1 == null && blob2 == null)
                        return 0;
                    if ((blob1 == null) != (blob2 == null))
                        return 1;
                    if (blob1.Length != blob2.Length)
                        return 1;

                    for (int i = 0; i < blob1.Length; i++)
                    {
                        if (blob1[i] != blob2[i])
                            return 1;
                    }
                    return 0;
                default:
                    // Unknown type codes always compare as equal.
                    return 0;
            }
        }

        public int CompareToIgnoreCase(IDVariant v)
        {
            // Only two non-null STRING values are compared ignoring case. Any other pair,
            // including a string against a number, goes through CompareTo with its promotion and
            // NULL rules.
            if (Type == STRING && v.Type == STRING && Value != null && v.Value != null)
                return String.Compare((String) Value, (String) v.Value, true);
            else
                return CompareTo(v);
        }

        //return value of variant as an int
        public int intValue()
        {
            // The cast to int keeps only the low 32 bits of the long in the default unchecked
            // context.
            if (Type == INTEGER)
                return (int) (long) Value;
            // The converted copy ends as INTEGER, or as NULL for unparsable text. Calling intValue
            // on a NULL copy converts it once more, to 0, so "abc" gives 0 and the recursion stops
            // after at most two steps.
            IDVariant t = new IDVariant(this);
            t.changeType(INTEGER);
            return t.intValue();
        }

        //return value of variant as a long
        public long longValue()
        {
            if (Type == INTEGER)
                return (long) Value;
            IDVariant t = new IDVariant(this);
            t.changeType(INTEGER);
            return t.longValue();
        }

        //return value of variant as double
        public double dblValue()
        {
            // Same pattern as intValue: NULL and unparsable text give 0.0.
            if (Type == FLOAT)
                return (double) Value;
            IDVariant t = new IDVariant(this);
            t.changeType(FLOAT);
            return t.dblValue();
        }
        public decimal decValue()
        {
            // Same pattern: NULL gives 0, and text is parsed after AdjustFloatDots.
            if (Type == DECIMAL)
                return (decimal) Value;
            IDVariant t = new IDVariant(this);
            t.changeType(DECIMAL);
            return t.decValue();
        }

        //return value of variant as DateTime
        public DateTime dateValue()
        {
            // NULL, BLOB and unparsable text all end as the day-zero date, not DateTime.MinValue.
            if (Type == DATETIME)
                return (DateTime) Value;
            IDVariant t = new IDVariant(this);
            t.changeType(DATETIME);
            return t.dateValue();
        }

        //return value of variant as a String
        public String stringValue()
        {
            // Unlike the other getters this does not recurse: the converted copy's Value is
            // returned directly, so if the conversion throws, the copy is NULL and null is
            // returned.
            if (Type == STRING)
                return (String) Value;
            IDVariant t = new IDVariant(this);
            t.changeType(STRING);
            return (String) t.Value;
        }
        
        public bool booleanValue()
        {
            // Any nonzero integer is true. Text is truncated first, so "0.5" is false and "2.5" is
            // true; NULL is false.
            if (Type == INTEGER)
                return (long) Value != 0L;
            IDVariant t = new IDVariant(this);
            t.changeType(INTEGER);
            return t.longValue() != 0L;
        }
        
        //return value of variant in readable format
        public override string ToString()
        {
            return stringValue();
        }
        
        //harmonized VisualCAFE Function
        public bool isTrue()
        {
            // The negation of isFalse, so NULL and unparsable text count as false.
            return !isFalse();
        }
        
        //harmonized VisualCAFE Function
        public bool isFalse()
        {
            return intValue() == 0;
        }
        
        //Static factory method to create IDVariant from C# object
        public static IDVariant convertObject(object o)
        {
            // null and DBNull.Value both map to a NULL variant.
            if (o == null || o == DBNull.Value)
                return new IDVariant();
            // An IDVariant argument is returned as the same instance, not a copy, so changes to
            // the result affect the caller's object.
            if (o is IDVariant)
                return (IDVariant) o;
            if (o is String)
                return new IDVariant((String) o);
            // All integral types become INTEGER (long). A ulong above long.MaxValue wraps to a
            // negative number in the default unchecked context.
            if (o is short)
                return new IDVariant((long) ((short) o));
            if (o is ushort)
                return new IDVariant((long) ((ushort) o));
            if (o is int)
                return new IDVariant((long) ((int) o));
            if (o is uint)
                return new IDVariant((long) ((uint) o));
            if (o is long)
                return new IDVariant((long) o);
            if (o is ulong)
                return new IDVariant((long) ((ulong) o));
            // Decimal.MinValue, like DateTime.MinValue below, becomes NULL through the
            // constructors.
            if (o is decimal)
                return new IDVariant((decimal) o);
            if (o is double)
                return new IDVariant((double) o);
            if (o is float)
                return new IDVariant((double) ((float) o));
            if (o is DateTime)
                return new IDVariant((DateTime) o);
            // Booleans become INTEGER -1 or 0.
            if (o is Boolean)
                return new IDVariant((Boolean) o);

            //character array is stored as string
            if (o is char[]) 
                return new IDVariant((new String((char[])o)));

            //this is usually casted to BLOB
            if (o is byte[])
                return new IDVariant((byte[]) o);

            //byte and sbyte are also NUMERIC
            if (o is Byte)
                return new IDVariant((long) (Byte) o);
            // A Guid becomes its standard text. A TimeSpan's milliseconds are added to
            // 621355968000000000 / 10000 - 2209161600000, the day-zero date in milliseconds, so 90
            // minutes becomes the day-zero date at 01:30, which stringValue prints as time only;
            // sub-millisecond ticks are dropped.
            if (o is sbyte)
                return new IDVariant((long) (sbyte) o);

            //Guid type is handled as STRING
            if (o.GetType().FullName.Equals("System.Guid"))
                return new IDVariant(((Guid)o).ToString());
            
            //TimeSpan is handled as DATETIME from 1970-01-01
            if (o is TimeSpan)
                return new IDVariant(new DateTime((((TimeSpan) o).Ticks/10000 + new DateTime(1970, 1, 1).Ticks/10000 - 2209161600000L)*10000));

            //DateTimeOffset is handled as DATETIME; it is accessed only through a separate method
            //so that a missing runtime support can be caught here
            if (o.GetType().ToString().Equals("System.DateTimeOffset"))
            {
                // Both catches write to the error stream and return the text "?DateTimeOffset?" as
                // a STRING variant instead of throwing.
                try
                {
                    return DateTimeOffset2IDVariant(o);
                }
                catch (System.IO.FileNotFoundException)
                {
                    Console.Error.WriteLine("[IDVariant::convertObject] Can't locate DateTimeOffset class. You should install .NET SP1 in order to use SqlServer2008 'datetimeoffset' type.");
                    Console.Error.Flush();
                    return new IDVariant("?DateTimeOffset?");
                }
                catch (System.DllNotFoundException)
                {
                    Console.Error.WriteLine("[IDVariant::convertObject] Can't locate DateTimeOffset class. You should install .NET SP1 in order to use SqlServer2008 'datetimeoffset' type.");
                    Console.Error.Flush();
                    return new IDVariant("?DateTimeOffset?");
                }
            }

            // Any other type is logged and returned as a STRING holding its full type name between
            // question marks, so the caller gets a value rather than an exception.
            string type = o.GetType().FullName;
            Console.Error.WriteLine("[IDVariant::convertObject] Cannot convert from class: " + type + ", object is " + o);
            Console.Error.Flush();
            return new IDVariant("?" + type + "?");
        }

        //This method isolates the direct use of the DateTimeOffset type, which is only available starting from .NET3 SP1.
        private static IDVariant DateTimeOffset2IDVariant(object o)
        {
            // DateTimeOffset.Ticks counts the clock time of the value, so the offset itself is
            // discarded.
            return new IDVariant(new DateTime(((DateTimeOffset) o).Ticks));
        }
        
        //the set method
        public void set(IDVariant Src)
        {
            // Shares Src's Value reference, as the copy constructor does.
            Type = Src.Type;
            Value = Src.Value;
        }

        //the set method
        public void set(bool b)
        {
            Type = INTEGER;
            Value = b ? -1L : 0L;
        }
        
        //Return an IDVariant type code for some .NET class
        public static int GetIDVariantType(Type DtType)
        {
            // Only exact matches of these seven types are mapped; Int64, Single, Boolean and every
            // other type give NULL.
            if (DtType == System.Type.GetType("System.Decimal")) return DECIMAL;
            if (DtType == System.Type.GetType("System.Int32")) return INTEGER;
            if (DtType == System.Type.GetType("System.Double")) return FLOAT;
            if (DtType == System.Type.GetType("System.Guid")) return STRING;
            if (DtType == System.Type.GetType("System.String")) return STRING;
            if (DtType == System.Type.GetType("System.DateTime")) return DATETIME;
            if (DtType == System.Type.GetType("System.Byte[]")) return BLOB;
            return NULL;
        }

        /// <summary>
        /// Narrows values for SOAP: INTEGER to Int32, keeping the low 32 bits, and FLOAT to Single,
        /// losing precision. BLOB, NULL and unknown codes give null.
        /// </summary>
        public Object GetSOAPobj()
        {
            switch (Type)
            {
                case INTEGER:
                    return (System.Int32) (long) Value;
                case FLOAT:
                    return (Single) (double) Value;
                case DECIMAL:
                    return (decimal) Value;
                case DATETIME:
                case STRING:
                    return Value;
                default:
                    return null;
            }
        }
        
        public static void InitDefaultMasks(string DefDate, string DefTime)
        {
            // Converts the mask notation: in the date mask 'm' becomes the .NET month 'M', and in
            // the time mask 'n' becomes minutes 'm' and 'h' becomes 24-hour 'H'. "dd/mm/yyyy" and
            // "hh:nn" become "dd/MM/yyyy" and "HH:mm".
            DefDate = DefDate.Replace('m', 'M');
            DefTime = DefTime.Replace('n', 'm');
            DefTime = DefTime.Replace('h', 'H');
            DefaultDateMask = DefDate;
            DefaultTimeMask = DefTime;
            // Slot 0 of IDL's pattern arrays is overwritten with the same masks, keeping them in
            // step with the masks used for string output.
            IDL.DatePatterns[0] = DefaultDateMask;
            IDL.TimePatterns[0] = DefaultTimeMask;
        }

        private String AdjustFloatDots(String v)
        {
            // Normalises a number so that '.' is the only decimal mark and no group marks remain,
            // taking whichever of '.' and ',' comes last as the decimal mark.
            StringBuilder vvSB = new StringBuilder(v.Length);
            //first parse if US or FR format
            int idx_dot = -1, idx_com = -1, cnt_dot = 0, cnt_com = 0;
            // Counts each kind of mark and records the position of its last occurrence.
            for (int i = 0; i < v.Length; i++)
            {
                if (v[i] == '.')
                {
                    cnt_dot++;
                    idx_dot = i;
                }
                if (v[i] == ',')
                {
                    cnt_com++;
                    idx_com = i;
                }
            }
            //if dot comes AFTER last comma (i.e. ",66.6"), remove all commas
            if (vvSB.Length == 0 && idx_dot > idx_com && cnt_com > 0)
                for (int i = 0; i < v.Length; i++)
                {
                    // "1,234.5" gives "1234.5". The vvSB.Length == 0 tests mean each later rule
                    // runs only if no earlier rule produced output.
                    if (v[i] == ',') continue;
                    vvSB.Append(v[i]);
                }
            //if comma comes AFTER last dot (i.e. ".66,6"), replace dots to commas and remove orig. commas
            if (vvSB.Length == 0 && idx_com > idx_dot && cnt_dot > 0)
                for (int i = 0; i < v.Length; i++)
                {
                    // "1.234,5" gives "1234.5".
                    if (v[i] == '.')
                        continue;
                    vvSB.Append(v[i] == ',' ? '.' : v[i]);
                }

            //finally round up... if there's more than 1 decimal mark, antiparse it
            if (vvSB.Length == 0)
            {
                // A single mark of either kind is taken as the decimal mark, so "3,5" gives "3.5"
                // and "1,234" gives "1.234". Several marks of one kind, as in "1,234,567", are all
                // removed, giving "1234567"; text with no marks is copied unchanged.
                if (cnt_dot + cnt_com == 1)
                {
                    //original & TMWEBBROWSER fix for ',' decimal points
                    vvSB.Append(v);
                    if (cnt_com == 1) vvSB.Replace(',', '.');
                }
                else
                    for (int i = 0; i < v.Length; i++)
                    {
                        if (v[i] == '.' || v[i] == ',') continue;
                        vvSB.Append(v[i]);
                    }
            }
            return vvSB.ToString();
        }

        public String getDebugInfo(int detailLevel, /*nullable*/ String extra)
        {
            StringBuilder sb = new StringBuilder();
            // The value goes through ToString, so numbers and dates appear in their stringValue
            // form, XML-escaped. extra is appended without escaping, and a null extra adds
            // nothing.
            String encoded = encodeTextForXml(ToString());
            sb.Append("<idvariant type=\"").Append(Type).
                Append("\" value=\"").
                Append(encoded).Append("\" extra=\"").
                    Append(extra).
                Append("\"/>");
            return sb.ToString();
        }

        public static String encodeTextForXml(String text)
        {
            // bad and rep are parallel arrays: bad[k] is encoded as rep[k].
            char[] bad = new char[]{'&','<','>','\'','%','\"'};
            String[] rep = new String[]{"&amp;", "&lt;", "&gt;", "&apos;", "&#37;", "&quot;"};
            // The decoding runs in array order, so "&amp;lt;" first becomes "&lt;" and then "<",
            // and the loop below turns it into "&lt;" rather than "&amp;lt;".
            String encoded = text;
            // Existing entities are decoded first so that text already encoded is not encoded
            // twice, e.g. "&amp;" stays "&amp;".
            for (int c = 0; c < rep.Length; c++)
                encoded = encoded.Replace(rep[c], "" + bad[c]); // prevent re-encodings
            // After each replacement l jumps past the inserted entity so that its own '&' is not
            // encoded again.
            StringBuilder sbu = new StringBuilder(encoded);
            for (int l = 0; l < sbu.Length ; l++)
            {
                for (int k = 0; k < bad.Length; k++)
                {
                    if (sbu.ToString().ToCharArray()[l] == bad[k])
                    {
                        sbu.Replace("" + bad[k], "" + rep[k], l, 1);
                        l += rep[k].Length-1;
                        break;
                    }
                    else if (sbu.ToString().ToCharArray()[l] > 128)
                    {
                        // Characters above code 128 become decimal character references, for
                        // example 'é' (233) becomes "&#233;"; each UTF-16 unit is encoded
                        // separately.
                        String rep2 = "&#" + (int) sbu.ToString().ToCharArray()[l] + ";";
                        sbu.Replace("" + sbu.ToString().ToCharArray()[l], rep2, l, 1);
                        l += rep2.Length - 1;
                        break;
                    }
                }
            }
            return sbu.ToString();
        }

        /// <summary>
        /// Put IDVariant to JSON - the usual, unquoted form depending on its type. 
        /// </summary>
        /// <param name="sb">StringBuilder to append the JSON text to</param>
        /// <returns>The same StringBuilder</returns>
        public StringBuilder ToJSON(StringBuilder sb)
        {
            // Each type writes a single JSON token, and only DATETIME and STRING values are
            // quoted.
            switch (Type)
            {
                case NULL:
                case BLOB:
                    return sb.Append("null");
                case INTEGER:
                    // Reference comparison against the static TRUE and FALSE instances. Other
                    // INTEGER values, including new IDVariant(true), fall through to the plain
                    // number at the end.
                    if (this == TRUE) return sb.Append("true");
                    if (this == FALSE) return sb.Append("false");
                    break;
          case FLOAT:
          case DECIMAL:
            // A separate format with empty group separators. "f" with 15 digits followed by
            // removeLeadingZeros turns 0.1 into "0.1" and 3.0 into "3".
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.CurrencyDecimalSeparator = ".";
            nfi.CurrencyGroupSeparator = "";
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberGroupSeparator = ""; 
            nfi.NumberDecimalDigits = 15; //increasing from default 2 to 15
            nfi.CurrencyDecimalDigits = 15; //increasing from default 2 to 15
            String result = Type == FLOAT ? ((double) Value).ToString("f", nfi) : ((decimal) Value).ToString("f", nfi);
            return sb.Append(removeLeadingZeros(result));
          case DATETIME:  
            // Dates are written as a quoted string produced by IDL.DateToISOString.
            return sb.Append("\"").Append(IDL.DateToISOString(this).stringValue()).Append("\"");
          case STRING:
                    // Strings pass through XMLDoc.SafeJSON before being quoted.
                    return sb.Append("\"").Append(XMLDoc.SafeJSON((String)Value)).Append("\"");
          }
          // Reached by INTEGER values other than TRUE and FALSE, written as plain longs, and by
          // unknown type codes.
          return sb.Append(Value.ToString());
        }
    } //End of public final class IDVariant
} // namespace com.obrivia
