/*
 * Holds the shared constants for database kinds, data types, transformations and SQL clause slots,
 * along with static helpers that use them. Database kinds come in three forms: single-bit DBT_
 * flags, DBC_ masks that OR together the flags of one family, and sequential DBI_ indices. ClassDB
 * maps a flag to its family mask, and ToSql uses that mask to choose a literal style. SaveBlob and
 * LoadBlob are inverses built around a 16-byte header ("BLOB" plus a file extension) placed in
 * front of raw file bytes. GetTD and GetTI apply the TRANSF_ transformations in opposite
 * directions: one reads a source value, and the other writes an attachment value back into it.
 */
#pragma warning disable 1591

namespace com.obrivia.svc
{
    //***********************************************************
    // Static data 
    //***********************************************************
    public class Glb
    {
        /// <summary>
        /// Each DBT_ value is a distinct power of two, so one database kind is one bit and several
        /// kinds can be OR-ed into a mask. GetLIV and ClassDB, however, switch on exact single
        /// values.
        /// </summary>
        public const int DBT_ACCESS97 = 1;
        public const int DBT_ORACLE7 = 2;
        public const int DBT_ORACLE8 = 4;
        public const int DBT_SQLSRV6 = 8;
        public const int DBT_SQLSRV7 = 0x10;
        public const int DBT_ODBC = 0x20;
        public const int DBT_ACCESS2K = 0x40;
        public const int DBT_SQLSRV2K = 0x80;
        public const int DBT_SQLSRV05 = 0x100;
        public const int DBT_ORACLE9 = 0x200;
        public const int DBT_ORACLE10 = 0x400;
        public const int DBT_ORACLE11 = 0x800;
        public const int DBT_DB2400 = 0x1000;
        public const int DBT_DB2UDB = 0x2000;
        public const int DBT_POSTG8 = 0x4000;
        public const int DBT_MYSQL5 = 0x8000;

        /// <summary>
        /// Each DBC_ mask is the OR of the DBT_ bits in one family. For example, 0x41 =
        /// DBT_ACCESS97 (0x1) | DBT_ACCESS2K (0x40), and 0xe06 = 0x2|0x4|0x200|0x400|0x800 covers
        /// the five Oracle flags. So (DBType &amp; DBC_ORACLE) != 0 tests membership, and
        /// single-member families equal their one flag.
        /// </summary>
        public const int DBC_ACCESS = 0x41;
        public const int DBC_ORACLE = 0xe06;
        public const int DBC_ODBC = 0x20;
        public const int DBC_SQLSRV = 0x198;
        public const int DBC_DB2 = 0x3000;
        public const int DBC_POSTGRES = 0x4000;
        public const int DBC_MYSQL = 0x8000;

        /// <summary>
        /// DBI_ values number the same database kinds consecutively from 1 to 16, in the same order
        /// as the DBT_ bits, giving a dense index where the flags are sparse.
        /// </summary>
        public const int DBI_ACCESS97 = 1;
        public const int DBI_ORACLE7 = 2;
        public const int DBI_ORACLE8 = 3;
        public const int DBI_SQLSRV6 = 4;
        public const int DBI_SQLSRV7 = 5;
        public const int DBI_ODBC = 6;
        public const int DBI_ACCESS2K = 7;
        public const int DBI_SQLSRV2K = 8;
        public const int DBI_SQLSRV05 = 9;
        public const int DBI_ORACLE9 = 10;
        public const int DBI_ORACLE10 = 11;
        public const int DBI_ORACLE11 = 12;
        public const int DBI_DB2400 = 13;
        public const int DBI_DB2UDB = 14;
        public const int DBI_POSTG8 = 15;
        public const int DBI_MYSQL5 = 16;

        /// <summary>
        /// This is one past the highest DBI_ value, so an array of this length can be indexed by
        /// every DBI_ value, with slot 0 left unused.
        /// </summary>
        public const int DBT_MAXDBTYPES = 17;

        //***********************************************************
        // TRANSF_...: transformation types
        //***********************************************************
        public const int TRANSF_NULL = 0;
        /// <summary>
        /// GetTD and GetTI treat TRANSF_NULL and TRANSF_NONE alike, passing the value through
        /// unchanged.
        /// </summary>
        public const int TRANSF_NONE = 1;
        public const int TRANSF_TRIM = 2;
        public const int TRANSF_SUBSTR = 3;
        public const int TRANSF_ITOD = 4;
        public const int TRANSF_CTOD = 5;
        public const int TRANSF_C2TOI = 6;

        //***********************************************************
        // DT_...: data types
        //***********************************************************
        public const int DT_UNSPEC = 0;
        public const int DT_NUM_INTEGER = 1;
        public const int DT_NUM_FLOAT = 2;
        public const int DT_NUM_FIXED = 3;
        public const int DT_NUM_CURRENCY = 4;
        public const int DT_CHAR = 5;
        /// <summary>
        /// The values do not follow listing order: DT_CHAR_FIXED is 12, after DT_BOOLEAN's 11, and
        /// ClassDT puts it in DTC_CHAR alongside DT_CHAR.
        /// </summary>
        public const int DT_CHAR_FIXED = 12;
        public const int DT_DATE = 6;
        public const int DT_TIME = 7;
        public const int DT_DATETIME = 8;
        public const int DT_DOC_TEXT = 9;
        public const int DT_DOC_OLE = 10;
        public const int DT_BOOLEAN = 11;

        //***********************************************************
        // DTC_...: data type classes
        //***********************************************************
        public const int DTC_NUMBER = 1;
        public const int DTC_DATE = 2;
        public const int DTC_CHAR = 3;
        public const int DTC_DOC = 4;
        public const int DTC_BOOL = 5;
        public const int DTC_NONE = 6;

        //***********************************************************
        // SQL_...: types of SQL query strings
        //***********************************************************
        public const int SQL_SELECT = 0;
        public const int SQL_FROM = 1;
        public const int SQL_WHERE = 2;
        public const int SQL_GROUPBY = 3;
        public const int SQL_HAVING = 4;
        public const int SQL_ORDERBY = 5;
        public const int SQL_MAXQUERIES = 6;

        //***********************************************************
        // Other user-defined global data
        //***********************************************************
        public static int MAX_TIMERS;

        public static int ICDebug;
        public static int DemoMode;

        //***********************************************************
        // FUNCTION : ClassDT
        // PURPOSE  : returns the data type class from a given data type
        //***********************************************************
        public static int ClassDT(int DataType)
        {
            // Unknown values fall to the default and, like DT_UNSPEC, give DTC_NONE. DT_DOC_TEXT
            // counts as character data, while DT_DOC_OLE alone gives DTC_DOC.
            switch (DataType) {
                case DT_NUM_INTEGER:
                case DT_NUM_FLOAT:
                case DT_NUM_FIXED:
                case DT_NUM_CURRENCY:
                    return DTC_NUMBER;
                case DT_DATE:
                case DT_TIME:
                case DT_DATETIME:
                    return DTC_DATE;
                case DT_CHAR:
                case DT_DOC_TEXT:
                case DT_CHAR_FIXED:
                    return DTC_CHAR;
                case DT_DOC_OLE:
                    return DTC_DOC;
                case DT_UNSPEC:
                    return DTC_NONE;
                case DT_BOOLEAN:
                    return DTC_BOOL;
                default:
                    return DTC_NONE;
            }
          }

        //***********************************************************
        // FUNCTION : ToSql
        // PURPOSE  : translates an svc value into an SQL literal
        //***********************************************************
        public static System.String ToSql(IDVariant Value, int DBType, IDConnection DBO)
        {
            // Chooses the second IDL.CSql argument from the variant's own type. Character data
            // gets 0, fixed-point numbers vary by database family, and every other type, currency
            // included, gets 1.
            switch (Value.Type) {
                case DT_CHAR:
                    return IDL.CSql(Value, 0, DBO);
                case DT_NUM_FIXED:
                    // DBType is first reduced to its family mask, so DBT_ORACLE10 (0x400) becomes
                    // DBC_ORACLE and selects 4, the same as Postgres. Access selects 2, and all
                    // other families, including an unknown type that maps to 0, select 3.
                    switch (ClassDB(DBType)) {
                        case DBC_ACCESS :
                            return IDL.CSql(Value, 2, DBO);
                        case DBC_ORACLE :
                        case DBC_POSTGRES:
                            return IDL.CSql(Value, 4, DBO);
                        default :
                            return IDL.CSql(Value, 3, DBO);
                    }
                case DT_NUM_CURRENCY:
                default:
                    return IDL.CSql(Value, 1, DBO);
            }
        }

        //***********************************************************
        // FUNCTION : SQLWhereClause
        // PURPOSE  : creates the string representing the sql where
        //            clause
        //***********************************************************
        public static IDVariant SQLWhereClause(IDVariant WhereClause) {
            // Inputs shorter than three characters give the always-true condition "1=1". Longer
            // ones lose their first six characters, so "where a=1" becomes "a=1".
            System.String w = WhereClause.stringValue();
            if (w.Length < 3) {
                return new IDVariant("1=1");
            } else {
                return new IDVariant(w.Substring(6));
            }
        }

        //***********************************************************
        // FUNCTION : SaveBlob
        // PURPOSE  : saves a blob to a server file and returns the file name
        //***********************************************************
        public static IDVariant SaveBlob(WebEntryPoint w, IDVariant Blob) {
            // The WebEntryPoint overloads ignore that argument and forward to the matching
            // overload without it.
            return SaveBlob(Blob);
        }
        public static IDVariant SaveBlob(IDVariant Blob) {
            // An empty variant as the path makes the stream overload fall back to the temporary
            // directory, and a null name makes it generate one.
            return SaveBlob(Blob, new IDVariant(), (IDVariant) null);
        }
        public static IDVariant SaveBlob(WebEntryPoint w, IDVariant Blob, IDVariant StrPath) {
            return SaveBlob(Blob, StrPath);
        }
        public static IDVariant SaveBlob(IDVariant Blob, IDVariant StrPath) {
            return SaveBlob(Blob, StrPath, (IDVariant) null);
        }
        public static IDVariant SaveBlob(WebEntryPoint w, IDVariant Blob, IDVariant StrPath, IDVariant FileName) {
            return SaveBlob(Blob, StrPath, FileName);
        }
        public static IDVariant SaveBlob(IDVariant Blob, IDVariant StrPath, IDVariant FileName) {
            // Only a variant whose Type is 6 has its Value read as a byte array; any other type
            // yields an empty variant without touching the disk. A null FileName is passed on as a
            // null string, so a name gets generated.
            if (Blob.Type != 6) return new IDVariant();

            System.IO.MemoryStream streamBlob = new System.IO.MemoryStream((byte[]) Blob.Value);
            return new IDVariant(SaveBlob(streamBlob, StrPath.stringValue(), FileName == null ? null : FileName.stringValue()));
        }

        /// <summary>
        /// Expects the layout LoadBlob produces: a 16-byte header of "BLOB" followed by an ASCII
        /// file extension, zero-padded, then the raw file bytes. Returns the full path of the
        /// written file, or "" when the header is short or wrong, the extension is unusable, or
        /// anything throws.
        /// </summary>
        internal static System.String SaveBlob(System.IO.Stream s, System.String StrPath, System.String FileName) {
            byte[] buf = new byte[16];
            try {
                // Reading starts from the beginning regardless of the stream's current position.
                // Fewer than 16 bytes in total means there is no complete header.
                s.Seek(0, System.IO.SeekOrigin.Begin);
                if (s.Length - s.Position < buf.Length) return "";
                s.Read(buf, 0, buf.Length);
                if (buf[0] == 'B' && buf[1] == 'L' && buf[2] == 'O' && buf[3] == 'B') { // BLOB: ...
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // The extension runs from byte 4 up to the first zero byte, at most 12
                    // characters; a header built from "report.pdf" yields "pdf".
                    for (int i = 4; i < buf.Length; ++i) {
                        if (buf[i] == 0) break;
                        sb.Append((char) buf[i]);
                    }
                    System.String StrExt = sb.ToString();
                    // An extension containing invalid file name characters or any path or volume
                    // separator is rejected, so the name built below stays a single file inside
                    // StrPath.
                    if (StrExt.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0
                        || StrExt.IndexOf(System.IO.Path.DirectorySeparatorChar) >= 0
                        || StrExt.IndexOf(System.IO.Path.AltDirectorySeparatorChar) >= 0
                        || StrExt.IndexOf(System.IO.Path.VolumeSeparatorChar) >= 0)
                        return "";

                    if (StrPath == null || StrPath.Length == 0) {
                        StrPath = System.IO.Path.GetTempPath();
                        // The trailing separator is trimmed because one is always inserted between
                        // the directory and the file name below.
                        if (StrPath.Length > 0 && StrPath[StrPath.Length-1] == System.IO.Path.DirectorySeparatorChar)
                            StrPath = StrPath.Substring(0, StrPath.Length-1);
                    }

                    if (FileName == null || FileName.Length == 0) { // generate a unique file name
                        // Draws names of the form "BLOB" plus Random.NextDouble() times
                        // 2147483647, truncated to int, until no file with that name and extension
                        // exists. A caller-given name is used as is, and FileMode.Create
                        // overwrites an existing file of that name.
                        do {
                            FileName = "BLOB" + (int) (com.obrivia.ids.Glb.Random.NextDouble() * 2147483647.0);
                        } while (System.IO.File.Exists(StrPath + System.IO.Path.DirectorySeparatorChar + FileName + "." + StrExt));
                    }

                    System.String fname = StrPath + System.IO.Path.DirectorySeparatorChar + FileName + "." + StrExt;
                    System.IO.FileStream fileOut = new System.IO.FileStream(fname, System.IO.FileMode.Create,System.IO.FileAccess.Write);
                    // The header has already been consumed, so copying starts at offset 16 and the
                    // written file holds only the payload.
                    System.IO.BufferedStream streamIn = new System.IO.BufferedStream(s);

                    byte[] g = new byte[4096];
                    int bytesRead;
                    while ((bytesRead = streamIn.Read(g, 0, g.Length)) > 0)
                        fileOut.Write(g, 0, bytesRead);
                    fileOut.Close();

                    return fname;
                }

                return "";
            }
            catch (System.Exception e) {
                // Every failure is reported to standard error and turned into an empty string
                // instead of an exception.
                System.Console.Error.WriteLine(e.Message + "\n" + e.StackTrace);
                System.Console.Error.Flush(); return "";
            }
        }

        //***********************************************************
        // FUNCTION : LoadBlob
        // PURPOSE  : loads a blob from a server file 
        //***********************************************************
        public static IDVariant LoadBlob (WebEntryPoint w, IDVariant FileName) {
            // Ignores the WebEntryPoint and forwards to the overload that takes only the name.
            return LoadBlob(FileName);
        }
        public static IDVariant LoadBlob (IDVariant FileName) {
            return new IDVariant(LoadBlob(FileName.stringValue()));
        }
        /// <summary>
        /// Builds the byte layout SaveBlob reads back: "BLOB", then the text after the last '.' of
        /// FileName as the extension, zero padding to 16 bytes, then the whole file. For
        /// "data/report.pdf" the header is "BLOB", "pdf" and nine zero bytes; a name with no dot
        /// gets an empty extension.
        /// </summary>
        internal static byte[] LoadBlob(System.String FileName) {
            byte[] buf = new byte[16];
            try {
                System.IO.FileStream fileIn = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                // The capacity reserves room for the file's remaining bytes plus the 16-byte
                // header.
                System.IO.MemoryStream streamBlob = new System.IO.MemoryStream((int) (fileIn.Length - fileIn.Position) + 16);
                System.IO.BufferedStream streamIn = new System.IO.BufferedStream(fileIn);

                buf[0] = (byte) 'B'; buf[1] = (byte) 'L'; buf[2] = (byte) 'O'; buf[3] = (byte) 'B';
                for (int i = 4; i < 16; ++i) buf[i] = (byte) 0;
                System.String StrExt = "";
                int j = FileName.LastIndexOf('.');
                if (j > -1) StrExt = FileName.Substring(j+1);
                // Each extension character is stored as its low byte. Only 12 header bytes follow
                // "BLOB", so a longer extension runs past the buffer; that exception, like a
                // missing file, lands in the catch and yields an empty array.
                for (int i = 0; i < StrExt.Length; ++i) buf[i+4] = (byte) StrExt[i];
                streamBlob.Write(buf, 0, buf.Length);

                byte[] g = new byte[4096];
                int bytesRead;
                while ((bytesRead = streamIn.Read(g, 0, g.Length)) > 0)
                    streamBlob.Write(g, 0, bytesRead);
                fileIn.Close(); streamIn.Close();
                return streamBlob.ToArray();
            } 
            catch (System.Exception e) {
                System.Console.Error.WriteLine(e.Message + "\n" + e.StackTrace);
                System.Console.Error.Flush(); return new byte[0];
            } 
        }

        //***********************************************************
        // FUNCTION : CopyFile
        // PURPOSE  : copies a file includong file date and time
        //***********************************************************
        public static bool CopyFile(System.String destName, System.String srcName) {
            // The streams are declared outside the try so the finally block can close whichever
            // ones were opened.
            System.IO.BufferedStream streamIn = null;
            System.IO.BufferedStream streamOut = null;

            try {
                byte[] g = new byte[512];
                int bytesRead;
                streamIn = new System.IO.BufferedStream(new System.IO.FileStream(srcName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                streamOut = new System.IO.BufferedStream(new System.IO.FileStream(destName, System.IO.FileMode.Create));
                // Copies in 512-byte chunks. Any failure while opening or copying returns false,
                // but the finally block still runs first.
                while ((bytesRead = streamIn.Read(g, 0, g.Length)) > 0)
                    streamOut.Write(g, 0, bytesRead);
            } catch (System.Exception) {
                return false;
            } finally { // set the date and time
                // Times are copied only after both streams are closed, because closing the output
                // flushes its buffer and would otherwise update the last write time. This block
                // also runs after a failed copy, and only IOException is swallowed here.
                try {
                    if (streamIn != null) streamIn.Close();
                    if (streamOut != null) streamOut.Close();
                    System.IO.FileInfo srcFile = new System.IO.FileInfo(srcName);
                    System.IO.FileInfo destFile = new System.IO.FileInfo(destName);
                    destFile.CreationTime = srcFile.CreationTime;
                    destFile.LastWriteTime = srcFile.LastWriteTime;
                    destFile.LastAccessTime = srcFile.LastAccessTime;
                } catch (System.IO.IOException) {}
            }

            return true;
        }

	    // get last inserted value 
        public static IDVariant GetLIV(IDConnection DB, int DBType, System.String AITable, System.String AIField) {
            // Builds a query that reads the last generated key for the exact DBType. Types not
            // listed, or several flags OR-ed together, leave sql empty, and the method returns an
            // empty variant without querying.
            System.String sql = "";
            switch (DBType) {
                case DBT_ACCESS97:
                case DBT_ODBC:
                    // For these types, the table's maximum value of AIField serves as the last
                    // inserted value.
                    sql = "select max(" + AIField + ") from " + AITable;
                    break;
                case DBT_SQLSRV6:
                case DBT_SQLSRV7:
                case DBT_ACCESS2K:
                    sql = "select @@identity as ident";
                    break;
                case DBT_ORACLE7:
                case DBT_ORACLE8:
                case DBT_ORACLE9:
                case DBT_ORACLE10:
                case DBT_ORACLE11:
                    // Reads the current value of a sequence named after the table and field: table
                    // ORDERS and field ID give "select ORDERS_ID.currval from dual", and an empty
                    // field uses the table name alone.
                    sql = "select " + AITable + ((AIField.Length > 0) ? ("_" + AIField) : "") + ".currval from dual";
                    break;
                case DBT_SQLSRV2K:
                case DBT_SQLSRV05:
                    sql = "select scope_identity()";
                    break;
                case DBT_DB2400:
                case DBT_DB2UDB:
                    // Looks the value up in a ZZ_SEQUENCE row keyed by the upper-cased table name,
                    // with single quotes doubled inside the literal.
                    sql = "select ZZ_VAL from ZZ_SEQUENCE where ZZ_SEQ='" + AITable.ToUpper().Replace("'", "''") + "'";
                    break;
                case DBT_POSTG8:
                    sql = "select lastval()";
                    break;
                case DBT_MYSQL5:
                    sql = "select LAST_INSERT_ID()";
                    break;
            }
            if (sql.Length > 0) {
                try {
                    IDVariant n = new IDVariant();
                    IDCachedRowSet st = DB.OpenRSR(sql);
                    // Takes column 1 of the first row; no rows leaves the empty variant. A
                    // DbException is logged to standard error and also gives an empty variant,
                    // while other exceptions propagate.
                    if (!st.EOF()) n = st.Get(1);
                    st.Close();
                    return n;
                } catch (System.Data.Common.DbException e) {
                    System.Console.Error.WriteLine(e.Message + "\n" + e.StackTrace);
                    System.Console.Error.Flush();
                }
            }
            return new IDVariant();
        }

        public static int ClassDB(int DBType)
        {
            // Maps one DBT_ flag to its DBC_ family mask. Unknown values and combined flags return
            // 0, which matches no family.
            switch (DBType) {
                case DBT_ACCESS97:
                case DBT_ACCESS2K:
                    return DBC_ACCESS;
                case DBT_SQLSRV6:
                case DBT_SQLSRV7:
                case DBT_SQLSRV2K:
                case DBT_SQLSRV05:
                    return DBC_SQLSRV;
                case DBT_ORACLE7:
                case DBT_ORACLE8:
                case DBT_ORACLE9:
                case DBT_ORACLE10:
                case DBT_ORACLE11:
                    return DBC_ORACLE;
                case DBT_DB2400:
                case DBT_DB2UDB:
                    return DBC_DB2;
                case DBT_POSTG8:
                    return DBC_POSTGRES;
                case DBT_MYSQL5:
                    return DBC_MYSQL;
                case DBT_ODBC:
                    return DBC_ODBC;
                default:
                    return 0;
            }
        }
        
        // translates a Value from the transformation TransF with 
        // optional Format, Offset, MaxLen into a new value
        public static IDVariant GetTD(IDVariant SrcValue, int Transf, System.String TrFormat, int TrOffset, int TrMaxLen) {
            // Tvar stays null on paths that produce no value, and the end of the method turns that
            // into an empty variant.
            IDVariant Tvar = null;

            // An unspecified source always gives an empty variant, whatever the transformation.
            if (SrcValue.Type == Glb.DT_UNSPEC) return new IDVariant();

            switch (Transf) {
                case TRANSF_NULL:
                case TRANSF_NONE:
                    Tvar = new IDVariant(SrcValue);
                    break;
                case TRANSF_TRIM:
                    // TRIM trims both sides; SUBSTR passes the offset and maximum length to
                    // IDL.SubStr as integer variants.
                    Tvar = IDL.Trim(SrcValue, true, true);
                    break;
                case TRANSF_SUBSTR:
                    Tvar = IDL.SubStr(SrcValue, new IDVariant((long) TrOffset), new IDVariant((long) TrMaxLen));
                    break;
                case TRANSF_ITOD:
                    int Di = SrcValue.intValue();
                    // The integer holds a date as digits, and format names compare
                    // case-insensitively. With YYYYMMDD, 12345678 splits into 1234, 56 and 78 for
                    // year, month and day. With YYMMDD the year part gets 1900 added, so 123456
                    // gives 1912, 34 and 56.
                    if (System.String.Compare(TrFormat, "YYYYMMDD", true) == 0) {
                        Tvar = IDL.ToDate(new IDVariant((long) (Di / 10000)), new IDVariant((long) ((Di % 10000) / 100)), new IDVariant((long) (Di % 100)));
                    }
                    else if (System.String.Compare(TrFormat, "YYMMDD", true) == 0) { // problem: 1900-01-01
                        Tvar = IDL.ToDate(new IDVariant((long) (Di / 10000 + 1900)), new IDVariant((long) ((Di % 10000) / 100)), new IDVariant((long) (Di % 100)));
                    } else {
                        // Any other format copies the value and converts it to type 3, which is
                        // the value of DT_NUM_FIXED.
                        Tvar = new IDVariant(SrcValue);
                        Tvar.changeType(3);
		            }
                    break;
                case TRANSF_CTOD:
                    System.String line = SrcValue.stringValue();
                    System.String format = TrFormat;
                    // Adapts the format to .NET custom date patterns, where month is 'M', year 'y'
                    // and day 'd', so "YYYYmmDD" becomes "yyyyMMdd". A string that doesn't match
                    // makes ParseExact throw, and nothing here catches it.
                    format = format.Replace('m', 'M');
                    format = format.Replace('Y', 'y');
                    format = format.Replace('D', 'd');                   
                    System.DateTime date = System.DateTime.ParseExact(line, format, null);
                    Tvar = new IDVariant(date);
                    break;
                case TRANSF_C2TOI:
                    System.String L = SrcValue.stringValue();
                    // TrOffset is 1-based: the characters at 0-based TrOffset-1 and TrOffset form
                    // a 16-bit number, low byte first. So "AB" with offset 1 gives 65 + 66*256 =
                    // 16961. A string too short for both characters leaves the result empty.
                    if (L.Length > TrOffset) {
                        int c = (L[TrOffset-1] + (L[TrOffset] * 256));
                        Tvar = new IDVariant((long) c);
                    }
                    break;
            }
            if (Tvar == null) Tvar = new IDVariant();
            return Tvar;
        }

        // translates a MailAttachment or a DBAttachment value into a value for a desired data type
        public static IDVariant GetTI(IDVariant SrcValue, IDVariant AttValue, int Transf, System.String TrFormat, int TrOffset, int TrMaxLen) {
            // Works in the reverse direction of GetTD, building the value to store from an
            // attachment value, sometimes merged into the existing SrcValue. Transformations not
            // listed return a copy of AttValue.
            switch (Transf) {
                case TRANSF_NULL:
                case TRANSF_NONE:
                case TRANSF_TRIM:
                    // These three return the same AttValue instance rather than a copy, so no
                    // trimming happens in this direction.
                    return AttValue;
                case TRANSF_SUBSTR: // new feature in OS7: partial string as value
                    // Overwrites TrMaxLen characters of SrcValue starting at 1-based TrOffset with
                    // AttValue, padding both with spaces as needed. "abcdef", offset 3, length 2
                    // and "XY" give "ab" + "XY" + "ef" = "abXYef"; a longer AttValue is cut to
                    // TrMaxLen.
                    System.String S1 = SrcValue.stringValue();
                    System.String S2 = AttValue.stringValue();
                    for (; S1.Length < TrOffset - 1; S1 += " ") ;
                    for (; S2.Length < TrMaxLen; S2 += " ") ;
                    System.String S3 = S1.Substring(0, TrOffset - 1);
                    S3 += S2.Substring(0, TrMaxLen);
                    if (S1.Length > TrOffset + TrMaxLen - 1) S3 += S1.Substring(TrOffset + TrMaxLen - 1);
                    return new IDVariant(S3);
                case TRANSF_ITOD:
                    // transform a date value from 2000-01-01 to INT-date by a begin date as format
                    if (AttValue.Type == Glb.DT_UNSPEC) return new IDVariant();
                    // Packs the date back into digits, inverting GetTD: year*10000 + month*100 +
                    // day, with 1900 subtracted from the year for YYMMDD. Other formats convert
                    // the value to DT_NUM_INTEGER.
                    System.DateTime dt = AttValue.dateValue();
                    if (System.String.Compare(TrFormat, "YYYYMMDD", true) == 0) {
                        return new IDVariant((long) (dt.Year * 10000 + dt.Month * 100 + dt.Day));
                    }
                    else if (System.String.Compare(TrFormat, "YYMMDD", true) == 0) { // problem: 1900-01-01
                        return new IDVariant((long)((dt.Year - 1900) * 10000 + dt.Month * 100 + dt.Day));
                    } else {
                        IDVariant Tvar = new IDVariant(AttValue);
                        Tvar.changeType(DT_NUM_INTEGER);
                        return Tvar;
                    }
                case TRANSF_CTOD:
                    // Turns the value into text through IDL.Format with TrFormat, the reverse of
                    // the parse done in GetTD.
                    return IDL.Format(AttValue, new IDVariant(TrFormat), null);
                case TRANSF_C2TOI:
                    // Writes the number into the characters at 0-based TrOffset-1 and TrOffset,
                    // low byte first, padding SrcValue with spaces to fit. So 16961 becomes
                    // (char)65 'A' followed by (char)66 'B', inverting GetTD.
                    System.Text.StringBuilder S = new System.Text.StringBuilder(SrcValue.stringValue());
                    int c = AttValue.intValue();
                    while (S.Length < TrOffset + 1) S.Append(' ');
                    S[TrOffset-1] = (char) (c % 256);
                    S[TrOffset] = (char) (c / 256);
                    return new IDVariant(S.ToString());
            }
            return new IDVariant(AttValue);
        }

    }
    
}
