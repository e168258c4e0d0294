using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using com.obrivia;
using com.obrivia.ids;
using com.obrivia.idre;
using com.obrivia.idre.pdf;
using com.obrivia.idre.pdf.images;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>The scratch table rt_items (ten rows, one with accented letters) the books read and the temp folder they print to; both go at the end.</summary>
    public class ReportTable : IDisposable
    {
        public static readonly string Temp = Path.Combine(Path.GetTempPath(), "reptests");

        public ReportTable()
        {
            Run("drop table if exists rt_items; create table rt_items (id int primary key, code varchar(10), name varchar(40), qty int, price numeric(10,2)); " +
                "insert into rt_items values (1,'0101','Anchovy',5,1.50),(2,'0102','Basil',6,2.25),(3,'0103','Cumin',7,3.00),(4,'0104','Dill',8,4.75)," +
                "(5,'0105','Endive',9,5.10),(6,'0106','Crème brûlée',10,12.50),(7,'0107','Garlic',11,7.00),(8,'0108','Hyssop',12,8.40),(9,'0109','Juniper',13,9.99),(10,'0110','Kale',14,10.00)");
        }

        public void Dispose()
        {
            Run("drop table if exists rt_items");
            if (Directory.Exists(Temp)) Directory.Delete(Temp, true);
        }

        static void Run(string sql)
        {
            IDConnection c = new IDConnection();
            c.Open("Host=127.0.0.1;Port=5432;Database=obrivia", "obrivia", "obrivia", Glb.DBC_POSTGRES);
            c.Execute(sql);
            c.Close();
        }
    }

    /// <summary>
    /// The report engine, in-process, joined the way the application's generated code joins it:
    /// a book in a form previews in HTML and moves between pages, prints PDF and exports CSV;
    /// then the rules they rest on: page breaking across sections, the PDF file structure, TrueType widths.
    /// </summary>
    public class ReportTests : IClassFixture<ReportTable>
    {
        public class App : WebEntryPoint
        {
            public IDBObject Db;
            public override IDBObject GetDBObjByName(string n) { return n == "obrivia" ? Db : null; }
        }

        static readonly string Temp = ReportTable.Temp;
        static readonly string[] Names = { "Anchovy", "Basil", "Cumin", "Dill", "Endive", "Crème brûlée", "Garlic", "Hyssop", "Juniper", "Kale" };
        const string AllRows = "select * from rt_items order by id";
        const int BoxFlags = IDREGlb.FL_RPTBOX_VISIBLE | IDREGlb.FL_RPTBOX_TOPREVIEW | IDREGlb.FL_RPTBOX_TOPRINT;
        // OBook's command codes (CMD_*, NAV_*), as the toolbar and the application pass them.
        const int CmdPrint = 1, CmdNavigate = 2, NavFirst = 0, NavLast = 1, NavPrev = 2, NavNext = 3;

        /// <summary>The application object: one visual style (Arial 10, no background) and the database "obrivia", open.</summary>
        static App NewApp()
        {
            Directory.CreateDirectory(Temp);
            App w = new App();
            w.iParamsObj = new Params();
            w.set_TempPath(Temp);
            w.VisualStyleList.set_Size(2);
            VisAttrObj vs = new VisAttrObj();
            for (int i = 0; i < VisAttrObj.MAXELEMENTS; i++) { vs.iFont[i] = "Arial,,10"; vs.iColor[i] = -1; vs.iGradCol[i] = -1; vs.iGradDir[i] = 1; vs.iOpacity[i] = 100; vs.iAlignment[i] = 1; vs.iBorderType[i] = 1; }
            vs.iColor[1] = 0;
            w.VisualStyleList.set_VisualAttribute(1, vs);
            w.Db = new IDBObject("Server=127.0.0.1;Port=5432;Database=obrivia", "obrivia", "obrivia", Glb.DBC_POSTGRES);
            w.Db.DBO();
            return w;
        }

        /// <summary>
        /// A book in a form: an A4 page whose body box (2) is bodyHeight high (1/100 mm) and flows into
        /// itself on the next page, one report (3) over sql with a 6 mm detail section (4) showing name
        /// and price; with sections, also a page header (9) and a report footer (12) of fixed text.
        /// </summary>
        static OBook NewBook(App w, string sql, int bodyHeight, bool sections)
        {
            WebForm f = new WebForm(); f.MainFrm = w;
            OBook b = new OBook(f);
            CIDREObj r = new CIDREObj(b); b.BookObj = r;
            r.InitHTML();
            r.InitBook(IDREGlb.BOOKUM_MM, 0, "Items", w.IMDB, w.VisualStyleList);
            r.Book.SetMainFrm(w);
            r.InitMastro(1, IDREGlb.MASTRO_PT_A4, 21000, 29700, IDREGlb.BOOKUM_MM, IDREGlb.MASTRO_OR_PORTRAIT, IDREGlb.MASTRO_FM_NONE);
            r.InitMastroBox(1, 2, 1000, 1000, 19000, bodyHeight, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, 1, BoxFlags, 10, "", 1, -1);
            r.SetBoxNextBox(2, 2);
            r.InitReport(3, IDREGlb.FL_REPORT_VISIBLE);
            r.SetReportQuery(3, w.Db.DBO(), -1, sql, "");
            if (sections) Section(r, 9, IDREGlb.SECT_PAGEHEADER, "Item list");
            Section(r, 4, IDREGlb.SECT_DETAIL, "::name");
            r.InitReportBox(4, 7, 12500, 0, 4000, 600, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, 1, BoxFlags, 10, "", 1, -1);
            r.InitBoxSpan(7, 8, 1, IDREGlb.DT_NUM_FIXED, 10, 2, IDREGlb.FL_RPTSPAN_VISIBLE, "", "::price", 1);
            if (sections) Section(r, 12, IDREGlb.SECT_REPORTFOOTER, "End of list");
            r.set_PrintDestination(IDREGlb.PRN_SCREEN);
            return b;
        }

        /// <summary>Section id (6 mm, rendered into the body box) with box id+1 holding span id+2 of text.</summary>
        static void Section(CIDREObj r, int id, int type, string text)
        {
            r.InitSection(3, id, 600, 1, 0, type, 1, IDREGlb.FL_SECT_VISIBLE, "");
            r.SetSectionRendersInto(id, 2);
            r.InitReportBox(id, id + 1, 0, 0, 12000, 600, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, 1, BoxFlags, 10, "", 1, -1);
            r.InitBoxSpan(id + 1, id + 2, 1, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", text, 1);
        }

        /// <summary>The texts of the spans on the page the book shows, in order.</summary>
        static List<string> Shown(App w, OBook b)
        {
            return Regex.Matches(b.BookObj.Render(w, null), "<span[^>]*>(.*?)</span>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();
        }

        static string[] NamesOf(int from, int count) { return Names.Skip(from - 1).Take(count).ToArray(); }

        static string PdfText(string file)
        {
            var psi = new ProcessStartInfo("pdftotext", "-enc UTF-8 \"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            using (Process p = Process.Start(psi))
            {
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return s;
            }
        }

        /// <summary>
        /// The file is a PDF a reader can seek in: the header, an xref entry per object whose offset
        /// points at "n 0 obj", /Size matching, startxref pointing at the table, each stream as long as
        /// its /Length says.
        /// </summary>
        static void AssertPdfStructure(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            string s = Encoding.GetEncoding(28591).GetString(bytes); // one char per byte: indexes are offsets
            Assert.StartsWith("%PDF-1.", s);
            Assert.EndsWith("%%EOF", s.TrimEnd());
            int startxref = int.Parse(Regex.Match(s, @"startxref\s+(\d+)\s+%%EOF\s*$").Groups[1].Value);
            Assert.Equal("xref", s.Substring(startxref, 4));
            Match head = Regex.Match(s.Substring(startxref), @"^xref\s+0 (\d+)\s+");
            int count = int.Parse(head.Groups[1].Value);
            Assert.Equal(count, int.Parse(Regex.Match(s, @"/Size (\d+)").Groups[1].Value));
            int pos = startxref + head.Length;
            Assert.Equal("0000000000 65535 f", s.Substring(pos, 18));
            for (int id = 1; id < count; id++)
            {
                string entry = s.Substring(pos + 20 * id, 20);
                Assert.Matches(@"^\d{10} 00000 n\r\n$", entry);
                int off = int.Parse(entry.Substring(0, 10));
                Assert.True(s.Substring(off).StartsWith(id + " 0 obj"), "xref entry " + id + " points at offset " + off + ": " + s.Substring(off, Math.Min(20, s.Length - off)));
            }
            MatchCollection streams = Regex.Matches(s, @"/Length (\d+)[^\n]*\n(>>\s*)?stream\n");
            Assert.NotEmpty(streams);
            foreach (Match m in streams)
            {
                int len = int.Parse(m.Groups[1].Value), start = m.Index + m.Length;
                Assert.True(s.Substring(start + len).StartsWith("\nendstream"), "a stream of /Length " + len + " at " + start + " does not end there");
            }
        }

        // The book previews in HTML inside its form and moves between pages with the toolbar's
        // commands (first, next, last, previous): each page shows the rows that belong on it (4 a page).
        [Fact]
        public void BookPreviewsPagesAndMovesBetweenThem()
        {
            App w = NewApp();
            OBook b = NewBook(w, AllRows, 2400, false);
            Action<int, string[], int, bool> page = (n, names, total, conf) =>
            {
                List<string> shown = Shown(w, b);
                Assert.Equal(names, shown.Where((t, i) => i % 2 == 0).ToArray());
                Assert.Equal(n, b.BookObj.GetPageNumber());
                Assert.Equal(total, b.BookObj.GetTotalPagesNumber());
                Assert.Equal(conf, b.BookObj.GetTotalPagesNumberConf());
            };
            Assert.True(b.BookCommand(CmdNavigate, NavFirst, true));
            page(1, NamesOf(1, 4), 1, false);
            b.BookCommand(CmdNavigate, NavNext, true);
            page(2, NamesOf(5, 4), 2, false);
            Assert.Equal(12.5m, decimal.Parse(Shown(w, b)[3], System.Globalization.CultureInfo.InvariantCulture)); // the price beside Crème brûlée
            b.BookCommand(CmdNavigate, NavLast, true);
            page(3, NamesOf(9, 2), 3, true);
            b.BookCommand(CmdNavigate, NavPrev, true);
            page(2, NamesOf(5, 4), 3, true);
            b.BookCommand(CmdNavigate, NavFirst, true);
            page(1, NamesOf(1, 4), 3, true);
        }

        // The print command writes the whole book to a PDF in the temp folder and sends the browser
        // there; the file is well formed and holds every row's text, accented letters included, and the
        // widths of the Liberation font that stands for Arial. The preview goes on where it was.
        [Fact]
        public void BookPrintsPdfHoldingTheRows()
        {
            App w = NewApp();
            OBook b = NewBook(w, AllRows, 2400, false);
            b.BookCommand(CmdNavigate, NavFirst, true);
            b.BookCommand(CmdNavigate, NavNext, true);
            Assert.True(b.BookCommand(CmdPrint, 0, true));
            string file = b.BookObj.OutputFileName();
            Assert.Equal(Path.Combine(Temp, Path.GetFileName(file)), file);
            Assert.EndsWith(Path.GetFileName(file), w.RedirectTo().stringValue());
            AssertPdfStructure(file);
            string text = PdfText(file);
            Assert.Equal(3, text.Split('\f').Count(p => p.Trim().Length > 0));
            foreach (string n in Names) Assert.Contains(n, text);
            Assert.Contains("12.5", text);
            string pdf = File.ReadAllText(file, Encoding.GetEncoding(1252));
            Assert.Contains("/BaseFont /LiberationSans", pdf);
            // the /Widths of the used characters, from /FirstChar 32: "é" (0xE9) and "C" as Arial's
            string widthsRef = Regex.Match(pdf, @"/Widths (\d+) 0 R").Groups[1].Value;
            string[] widths = Regex.Match(pdf, "\n" + widthsRef + @" 0 obj\s*\[([^\]]*)\]").Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("556", widths['é' - 32]);
            Assert.Equal("722", widths['C' - 32]);
            Assert.Equal(2, b.BookObj.GetPageNumber());
            Assert.Equal(IDREGlb.PRN_SCREEN, b.BookObj.PrintDestination());
        }

        // The book's CSV export writes every column of the report's query, header first, in code
        // page 1252; each cell keeps its own column's type (a slip gave each column the next one's:
        // the text codes, followed by an integer column, came out as numbers with a tab appended).
        [Fact]
        public void BookExportsCsvWithEveryColumn()
        {
            App w = NewApp();
            OBook b = NewBook(w, AllRows, 2400, false);
            string file = b.ExportData(false, false);
            Assert.True(File.Exists(file), file);
            string[] lines = File.ReadAllLines(file, Encoding.GetEncoding(1252));
            string[] prices = { "1,5", "2,25", "3", "4,75", "5,1", "12,5", "7", "8,4", "9,99", "10" };
            string[] expected = new[] { "\"id\";\"code\";\"name\";\"qty\";\"price\"" }
                .Concat(Enumerable.Range(1, 10).Select(i => i + ";\"01" + i.ToString("00") + "\";\"" + Names[i - 1] + "\";" + (i + 4) + ";" + prices[i - 1])).ToArray();
            Assert.Equal(expected, lines);
        }

        // A book loaded from its XML definition (XMLui) through PrintReport finds its database by
        // name, prints to PDF and sends the browser to the file.
        [Fact]
        public void ReportFromXmlDefinitionPrintsPdf()
        {
            App w = NewApp();
            string xml = Path.Combine(Temp, "items.xml");
            string box = "Interline=\"0\" HorizontalResizeMode=\"1\" VerticalResizeMode=\"1\" VisualStyle1=\"\" ObjFlags=\"458752\" FontHeight=\"10\"";
            File.WriteAllText(xml, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Book GUID=\"B0000000-0000-0000-0000-000000000001\" Name=\"ItemList\" Code=\"ITEMLIST\" UOM=\"1\" ObjFlags=\"0\">" +
                "<Masterpage GUID=\"B0000000-0000-0000-0000-000000000002\" Name=\"Page\" Code=\"PAGE\" Type=\"3\" Size=\"21000\" Size_1=\"29700\" UOM=\"1\" Orientation=\"1\" Fitmode=\"1\">" +
                "<Box GUID=\"B0000000-0000-0000-0000-000000000003\" Name=\"Body\" Code=\"BODY\" Rect=\"1000\" Rect_1=\"1000\" Rect_2=\"19000\" Rect_3=\"2400\" " + box + " NextBox=\"B0000000-0000-0000-0000-000000000003\"/></Masterpage>" +
                "<Report GUID=\"B0000000-0000-0000-0000-000000000004\" Name=\"Items\" Code=\"ITEMS\" ObjFlags=\"131072\" SQL=\"select name from rt_items order by id\" DBName=\"obrivia\">" +
                "<Section GUID=\"B0000000-0000-0000-0000-000000000005\" Name=\"Detail\" Code=\"DETAIL\" Height=\"600\" columns=\"1\" Columnsdistance=\"0\" Type=\"4\" VisualStyle1=\"\" ObjFlags=\"65536\" DBFieldName=\"\" Linkedto=\"B0000000-0000-0000-0000-000000000003\">" +
                "<Box GUID=\"B0000000-0000-0000-0000-000000000006\" Name=\"Name\" Code=\"NAME\" Rect=\"0\" Rect_1=\"0\" Rect_2=\"12000\" Rect_3=\"600\" " + box + ">" +
                "<Span GUID=\"B0000000-0000-0000-0000-000000000007\" Name=\"NameSpan\" Code=\"NAMESPAN\" Datatype=\"5\" MaxLength=\"40\" Decimalplaces=\"0\" ObjFlags=\"268435456\" Text=\"::name\"/>" +
                "</Box></Section></Report></Book>", Encoding.UTF8);
            string file = w.PrintReport(xml).stringValue();
            Assert.True(File.Exists(file), "PrintReport gave '" + file + "'");
            Assert.EndsWith(Path.GetFileName(file), w.RedirectTo().stringValue());
            string text = PdfText(file);
            Assert.Equal(3, text.Split('\f').Count(p => p.Trim().Length > 0));
            foreach (string n in Names) Assert.Contains(n, text);
        }

        // Page breaking across sections: the page header opens every page that holds rows, the rows
        // fill the body box (header + 4 rows) and go on to the next page with none lost or repeated, and
        // the report footer follows the last row, on a page of its own when the last page is full.
        [Fact]
        public void PagesBreakAcrossSections()
        {
            App w = NewApp();
            var cases = new[] {
                new { Sql = AllRows, Pages = new[] { new[] { "Item list" }.Concat(NamesOf(1, 4)), new[] { "Item list" }.Concat(NamesOf(5, 4)), new[] { "Item list" }.Concat(NamesOf(9, 2)).Concat(new[] { "End of list" }) } },
                new { Sql = "select * from rt_items where id <= 8 order by id", Pages = new[] { new[] { "Item list" }.Concat(NamesOf(1, 4)), new[] { "Item list" }.Concat(NamesOf(5, 4)), new[] { "End of list" }.AsEnumerable() } } };
            foreach (var c in cases)
            {
                OBook b = NewBook(w, c.Sql, 3000, true);
                b.BookCommand(CmdNavigate, NavLast, true);
                Assert.Equal(c.Pages.Length, b.BookObj.GetTotalPagesNumber());
                for (int p = 1; p <= c.Pages.Length; p++)
                {
                    b.BookObj.PrintBook(p, p);
                    List<string> shown = Shown(w, b).Where(t => !Regex.IsMatch(t, @"^[\d.]+$")).ToList();
                    Assert.Equal(c.Pages[p - 1].ToArray(), shown.ToArray());
                }
            }
        }

        // Refreshing a page in the middle of the book while the last page stays cached keeps the
        // known total (a slip counted the cached pages down to 1).
        [Fact]
        public void RefreshingAMiddlePageKeepsTheTotal()
        {
            App w = NewApp();
            OBook b = NewBook(w, AllRows, 2400, false);
            b.BookCommand(CmdNavigate, NavLast, true);
            b.BookCommand(CmdNavigate, NavFirst, true);
            b.BookObj.RefreshBook(2, 2);
            Assert.Equal(3, b.BookObj.GetTotalPagesNumber());
        }

        // A detail section is selected by the value of the query's HASH column (a slip read the
        // column before it, so no row matched).
        [Fact]
        public void SectionIsSelectedByHash()
        {
            App w = NewApp();
            OBook b = NewBook(w, "select name, price, code as \"HASH\" from rt_items order by id", 2400, false);
            b.BookCommand(CmdNavigate, NavFirst, true);
            Assert.True(b.BookObj.ReportSelectSection(3, 4, new IDVariant("0103")));
        }

        // TrueType width lookup: the fonts the engine measures text with are read from Debian's
        // Liberation fonts (metric clones of Arial, so Arial's widths in 1/1000 em), "Arial" finds them by
        // family, and DejaVu's cmap (segments starting above 0x7FFF) reads too.
        [Fact]
        public void TrueTypeFontsGiveTheirWidths()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(com.obrivia.idre.VisAttrList).TypeHandle);
            PdfFont sans = new PdfFont();
            Assert.True(sans.Init("/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf", false));
            Assert.Equal(new long[] { 943, 222, 556, 556, 277 }, new[] { 'W', 'i', 'e', 'é', ' ' }.Select(ch => sans.GetCharWidth(ch)).ToArray());

            PdfFont arial = PdfFont.getFont("Arial", false, false), bold = PdfFont.getFont("Arial", true, false);
            Assert.Equal(277, arial.GetCharWidth('t'));
            Assert.True(bold.IsBold);
            Assert.Equal(333, bold.GetCharWidth('t'));

            PdfFont dejavu = new PdfFont();
            Assert.True(dejavu.Init("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", false));
            Assert.True(dejavu.GetCharWidth('W') > dejavu.GetCharWidth('i'));
            Assert.True(dejavu.GetCharWidth('i') > 0);
            Assert.Equal(dejavu.GetCharWidth('e'), dejavu.GetCharWidth('é'));
        }

        // The PDF writer's file structure holds over binary streams: a two-page document with an
        // embedded TrueType font and accented text keeps its xref offsets and stream lengths, and the
        // text reads back through the embedded font.
        [Fact]
        public void PdfWriterKeepsOffsetsOverEmbeddedFonts()
        {
            string file = Path.Combine(Temp, "writer.pdf");
            Directory.CreateDirectory(Temp);
            PdfDocument doc = new PdfDocument();
            int font = doc.AddFont("/usr/share/fonts/truetype/liberation/LiberationSerif-Regular.ttf", true);
            doc.AddPage(595, 842);
            doc.AddText("Crème brûlée à la carte", 72, 700, 400, 12, -1, font);
            doc.AddPage(595, 842);
            doc.AddText("Smörgåsbord", 72, 700, 400, 12, -1, font);
            Assert.Equal(0, doc.Save(file));
            AssertPdfStructure(file);
            string text = PdfText(file);
            Assert.Contains("Crème brûlée à la carte", text);
            Assert.Contains("Smörgåsbord", text);
            Assert.Contains("FontFile2", File.ReadAllText(file, Encoding.GetEncoding(1252)));
        }

        // The page's drawing reads back without errors: a rotation by zero opens and closes its own
        // save/restore pair, and a Bezier curve starts at its first point and ends at its last.
        [Fact]
        public void PdfWriterDrawsRotationAndCurveCleanly()
        {
            string file = Path.Combine(Temp, "curve.pdf");
            Directory.CreateDirectory(Temp);
            PdfDocument doc = new PdfDocument();
            doc.AddPage(595, 842);
            doc.SetRotation(0, 100, 100);
            doc.AddRectangle(50, 50, 100, 100);
            doc.UndoRotation();
            doc.AddBezier(100, 400, 150, 500, 250, 300, 300, 400);
            Assert.Equal(0, doc.Save(file));
            var psi = new ProcessStartInfo("pdftoppm", "-r 20 \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                p.StandardOutput.BaseStream.CopyTo(Stream.Null);
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal("", err);
            }
        }

        // A box's HTML-masked spans are shown in their place among the box's spans, each one
        // turned into its styled parts, also when one follows another.
        [Fact]
        public void HtmlSpansShowInTheirPlace()
        {
            App w = NewApp();
            OBook b = NewBook(w, "select * from rt_items where id = 1", 2400, false);
            b.BookObj.InitBoxSpan(7, 20, 1, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", "<b>salted</b> fillets", 1, -1, -1, "", "=");
            b.BookObj.InitBoxSpan(7, 21, 1, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", "<i>in oil</i>", 1, -1, -1, "", "=");
            b.BookObj.InitBoxSpan(7, 22, 1, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", "tin", 1);
            b.BookCommand(CmdNavigate, NavFirst, true);
            Assert.Equal(new[] { "Anchovy", "1.5", "salted", "fillets", "in oil", "tin" }, Shown(w, b).Select(t => t.Trim()).ToArray());
        }

        // A hidden span leaves an empty slot in its box; the box still shows its other spans.
        [Fact]
        public void HiddenSpanLeavesTheOthersShown()
        {
            App w = NewApp();
            OBook b = NewBook(w, "select * from rt_items where id = 1", 2400, false);
            b.BookObj.InitBoxSpan(7, 20, 1, IDREGlb.DT_CHAR, 80, 0, 0, "", "hidden", 1);
            b.BookObj.InitBoxSpan(7, 21, 1, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", "tin", 1);
            Assert.True(b.BookCommand(CmdNavigate, NavFirst, true));
            Assert.Equal(new[] { "Anchovy", "1.5", "tin" }, Shown(w, b).ToArray());
        }

        // The standard deviation and variance of a single price are left empty (a slip gave NaN).
        [Fact]
        public void DeviationOfOneValueIsEmpty()
        {
            App w = NewApp();
            OBook b = NewBook(w, "select * from rt_items where id = 1", 2400, true);
            b.BookCommand(CmdNavigate, NavFirst, true);
            Assert.Equal("", b.BookObj.GetAggrFunct(IDREGlb.AGGR_DEV, 12, "price").stringValue());
            Assert.Equal("", b.BookObj.GetAggrFunct(IDREGlb.AGGR_VAR, 12, "price").stringValue());
        }

        // A PNG of 16-bit samples with an alpha channel reads as its colours (a slip took every
        // pixel as three bytes): red, half transparent blue laid over white, green, transparent as white.
        [Fact]
        public void PngWithAlphaAnd16BitsReadsItsColours()
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x02, 0x10, 0x06, 0x00, 0x00, 0x00, 0x22, 0x26, 0xD1, 0x67,
                0x00, 0x00, 0x00, 0x19, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0x9F, 0x01, 0x08, 0x60, 0x64, 0x43, 0x03, 0x23, 0x84, 0x03, 0xC2, 0x8C, 0x8C, 0x20, 0x0C, 0x00, 0xDE, 0xF4, 0x0A, 0xFC, 0x1F, 0xD6, 0xDA, 0x29,
                0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
            Png image = new Png();
            image.Init(png, png.Length);
            Assert.Equal(new byte[] { 255, 0, 0, 127, 127, 255, 0, 255, 0, 255, 255, 255 }, image.Data);
        }

        // An interlaced 4x4 PNG (its pixels in the Adam7 passes, rows filtered against their pass
        // neighbours) reads each pixel in its place: x * 80, y * 80, (x + y) * 30.
        [Fact]
        public void InterlacedPngReadsItsPixelsInPlace()
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00, 0x00, 0x04, 0x00, 0x00, 0x00, 0x04, 0x08, 0x02, 0x00, 0x00, 0x01, 0x51, 0x94, 0x39, 0xBF,
                0x00, 0x00, 0x00, 0x2F, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x60, 0x60, 0x60, 0x60, 0x5C, 0xC0, 0x60, 0xC3, 0xC8, 0xB0, 0xC0, 0x06, 0x48, 0x31, 0x07, 0x30, 0xC8, 0x9D, 0x60, 0xF0, 0x66, 0x02, 0xF2,
                0x80, 0x88, 0x91, 0x21, 0x40, 0x0E, 0x28, 0x00, 0x41, 0x2C, 0x20, 0x31, 0x06, 0x39, 0x08, 0x02, 0x00, 0x0C, 0x90, 0x08, 0xC8, 0x48, 0xC7, 0x71, 0x30, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
            Png image = new Png();
            image.Init(png, png.Length);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    Assert.Equal(new byte[] { (byte)(x * 80), (byte)(y * 80), (byte)((x + y) * 30) }, image.Data.Skip((y * 4 + x) * 3).Take(3).ToArray());
        }

        // A keep-together box keeps the empty slot of its hidden span: the section's formatting
        // event reads the span after it, the box left out as a duplicate on the second row is
        // compared without it, and the page's boxes give their text (as the voice search reads them).
        [Fact]
        public void KeepTogetherBoxWithHiddenSpanIsRead()
        {
            App w = NewApp();
            OBook b = NewBook(w, "select * from rt_items where id <= 2", 2400, false);
            SpanReader f = new SpanReader(); f.MainFrm = w; b.Parent = f;
            b.BookObj.InitReportBox(4, 40, 6000, 0, 4000, 600, 0, IDREGlb.RSZ_NONE, IDREGlb.RSZ_NONE, 1, BoxFlags | IDREGlb.FL_RPTBOX_KEEPTOGETHER | IDREGlb.FL_RPTBOX_OMITDUPL, 10, "", 1, -1);
            b.BookObj.InitBoxSpan(40, 41, 1, IDREGlb.DT_CHAR, 80, 0, 0, "", "hidden", 1);
            b.BookObj.InitBoxSpan(40, 42, 1, IDREGlb.DT_CHAR, 80, 0, IDREGlb.FL_RPTSPAN_VISIBLE, "", "tin", 1);
            Assert.True(b.BookCommand(CmdNavigate, NavFirst, true));
            Assert.Equal("tin", f.Read);
            List<ARptBox> boxes = new List<ARptBox>();
            b.BookObj.Book.getPage(0).GetBoxesList(boxes);
            Assert.Contains("tin", string.Join(" ", boxes.Select(x => x.GetInnerText())));
        }

        class SpanReader : WebForm
        {
            public string Read = "";
            public override void OnAfterFormattingSection(OBook b, int id) { if (id == 4) Read += b.BookObj.SpanText(42); }
        }

        // The report's maximum over groups keeps the highest price when a later group has none
        // (a slip took the empty group's missing maximum as the highest).
        [Fact]
        public void MaximumOverGroupsSkipsAGroupWithoutValues()
        {
            App w = NewApp();
            OBook b = NewBook(w, "select name, case when id <= 5 then 'a' else 'b' end as grp, case when id <= 5 then price end as price from rt_items order by id", 2400, true);
            b.BookObj.InitSection(3, 50, 600, 1, 0, IDREGlb.SECT_GROUPHEADER, 1, IDREGlb.FL_SECT_VISIBLE, "grp");
            b.BookCommand(CmdNavigate, NavFirst, true);
            Assert.Equal(5.1, b.BookObj.GetAggrFunct(IDREGlb.AGGR_MAX, 12, "price").dblValue());
        }

        // A GIF whose graphic control block has no transparency but a nonzero transparent index is
        // valid and is read as an image.
        [Fact]
        public void GifWithoutTransparencyIsRead()
        {
            byte[] gif = { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0x80, 0, 0, 0xFF, 0xFF, 0xFF, 0, 0, 0,
                0x21, 0xF9, 4, 0, 0, 0, 5, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0, 0x3B };
            Assert.NotNull(PdfDocument.AddImage(gif, gif.Length));
        }
    }
}
