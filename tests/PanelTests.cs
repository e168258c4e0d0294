using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Npgsql;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// The panels over HTTP against the example site, as a browser posts their classic form:
    /// the products panel over PostgreSQL (list and form layout, pages, QBE, insert/edit/delete/cancel,
    /// the category lookup and the Yes/No value list, multi-selection, CSV export, grouping through RD3),
    /// the notes panel over the in-memory table NOTES and the categories panel over MariaDB.
    /// Scratch rows use the codes 9050-9059 and are removed at the end of each test.
    /// </summary>
    [Collection("site")]
    public class PanelTests
    {
        const string PgConn = "Host=127.0.0.1;Port=5432;Database=obrivia;Username=obrivia;Password=obrivia";
        const string MyConn = "Server=127.0.0.1;Port=3306;Database=obrivia;Uid=obrivia;Pwd=obrivia";
        // The panel's status shown beside its caption
        const string QbeStatus = "Inserisci criteri di ricerca";
        const string UpdatedStatus = "DATI MODIFICATI";
        readonly SiteFixture site;

        public PanelTests(SiteFixture site)
        {
            this.site = site;
        }

        // The rows of products in list layout (13 a page) and form layout (one record), moving
        // by pages and records; the cells have no painted background.
        [Fact]
        public void Products_ShowsRowsInListAndFormLayoutByPages()
        {
            List<string> names = Pg("select product_name from products order by product_id").Select(r => (string)r[0]).ToList();
            Page p = Page.Open(site, 1);
            Assert.Equal("Riga 1 di " + names.Count, p.Status(1));
            Assert.Equal(names.Take(13), p.Column(1, 1));
            Assert.Equal("1", p.Cell(1, 0, 0));
            Assert.DoesNotContain("background-color:#000000", p.Html);
            p.Post("next1");
            Assert.Equal(names.Skip(names.Count - 13), p.Column(1, 1)); // the last page ends with the last row
            p.Post("top1");
            Assert.Equal(names.Take(13), p.Column(1, 1));
            p.Post("list1");
            Assert.Equal(new[] { names[0] }, p.Column(1, 1));
            p.Post("next1");
            Assert.Equal(new[] { names[1] }, p.Column(1, 1));
            Assert.Equal("Riga 2 di " + names.Count, p.Status(1));
            p.Post("bottom1");
            Assert.Equal(new[] { names.Last() }, p.Column(1, 1));
        }

        // The QBE values filter the rows; no match gives the panel's message and the panel
        // goes back to QBE.
        [Fact]
        public void Products_SearchByExampleFiltersAndNoMatchGivesTheMessage()
        {
            Page p = Page.Open(site, 1);
            p.Post("search1");
            Assert.Equal(QbeStatus, p.Status(1));
            p.Post("find1", ("F1C1R0", "Ch*"));
            Assert.Equal(new[] { "Chai", "Chang", "Chocolate Biscuits" }, p.Column(1, 1));
            Assert.Equal("Riga 1 di 3", p.Status(1));
            p.Post("search1");
            p.Post("find1", ("F1C1R0", "Zzz"));
            Assert.Contains("alert('Nessun dato trovato.", p.Html);
            Assert.Equal(QbeStatus, p.Status(1));
            Assert.Equal("Zzz", p.Cell(1, 1, 0));
        }

        // The QBE clauses: ranges and comparisons (">x" takes x too), alternatives, wildcards, negation,
        // exact match, not null, value lists; each against the same condition asked of the table.
        [Fact]
        public void Qbe_CriteriaBuildTheirClauses()
        {
            Page p = Page.Open(site, 1);
            var cases = new (int col, string qbe, string where)[]
            {
                (4, ">32", "unit_price >= 32"),
                (4, "<9.2", "unit_price <= 9.2"),
                (4, "10:13", "unit_price between 10 and 13"),
                (1, "Chai;Chang", "product_name in ('Chai', 'Chang')"),
                (1, "ch*", "lower(product_name) like 'ch%'"),
                (1, "#*e*", "lower(product_name) not like '%e%'"),
                (1, "=Chai", "product_name = 'Chai'"),
                (5, "0", "units_in_stock = 0"),
                (6, "1", "discontinued = 1"),
            };
            foreach (var c in cases)
            {
                var data = Enumerable.Range(0, 7).Select(i => ("F1C" + i + "R0", i == c.col ? c.qbe : "")).ToArray();
                p.Post("search1");
                p.Post("find1", data);
                List<string> expected = Pg("select product_name from products where " + c.where + " order by product_id").Select(r => (string)r[0]).ToList();
                Assert.True(expected.Count > 0 && expected.Count <= 13, c.qbe);
                Assert.Equal(expected, p.Column(1, 1).Where(v => v.Length > 0));
                Assert.Equal("Riga 1 di " + expected.Count, p.Status(1));
            }
        }

        // Insert (value list and lookup field included), edit, delete change the table; cancel
        // drops a change that was not saved.
        [Fact]
        public void Products_InsertEditCancelDeleteChangeTheTable()
        {
            try
            {
                Page p = Page.Open(site, 1);
                p.Post("insert1");
                p.Post("save1", ("F1C0R0", "9050"), ("F1C1R0", "Scratch 9050"), ("F1C2R0", "3"), ("F1C4R0", "1.5"), ("F1C5R0", "7"), ("F1C6R0", "1"));
                Assert.Equal(new object[] { "Scratch 9050", 3, 1.5m, 7, (short)1 }, Pg("select product_name, category_id, unit_price, units_in_stock, discontinued from products where product_id = 9050").Single());
                int row = p.Column(1, 0).IndexOf("9050");
                Assert.Equal("Confections", p.Cell(1, 3, row));

                p.Post("save1", ("F1C1R" + row, "Scratch 9050 b"));
                Assert.Equal("Scratch 9050 b", Pg("select product_name from products where product_id = 9050").Single()[0]);

                p.Post(null, ("F1C1R" + row, "Not saved"));
                Assert.Equal(UpdatedStatus, p.Status(1));
                p.Post("cancel1");
                Assert.Equal("Scratch 9050 b", p.Cell(1, 1, row));
                Assert.Equal("Scratch 9050 b", Pg("select product_name from products where product_id = 9050").Single()[0]);

                p.Post("delete1");
                Assert.Empty(Pg("select 1 from products where product_id = 9050"));
                Assert.DoesNotContain("9050", p.Column(1, 0));
            }
            finally
            {
                Pg("delete from products where product_id between 9050 and 9059");
            }
        }

        // An empty required field (the product name) gives the field's error and the panel's
        // message, and nothing is written.
        [Fact]
        public void Products_EmptyRequiredFieldGivesTheErrorAndNoWrite()
        {
            try
            {
                Page p = Page.Open(site, 1);
                p.Post("insert1");
                p.Post("save1", ("F1C0R0", "9051"), ("F1C2R0", "2"));
                Assert.Contains("alert('Impossibile salvare i dati.", p.Html);
                Assert.Matches("name=F1C1R0 [^>]*title=\"E' necessario inserire un valore\"", p.Html);
                Assert.Equal(UpdatedStatus, p.Status(1));
                Assert.Empty(Pg("select 1 from products where product_id = 9051"));
            }
            finally
            {
                Pg("delete from products where product_id between 9050 and 9059");
            }
        }

        // The category name is decoded from categories for each row and follows a changed code
        // (an unknown code gives the lookup's error); the value list shows its names for the stored values.
        [Fact]
        public void Products_LookupDecodesTheCategoryAndTheValueListShowsItsNames()
        {
            Page p = Page.Open(site, 1);
            Dictionary<int, string> cat = Pg("select category_id, category_name from categories").ToDictionary(r => (int)r[0], r => (string)r[1]);
            List<object[]> rows = Pg("select category_id, discontinued from products order by product_id limit 13");
            for (int r = 0; r < rows.Count; r++)
            {
                Assert.Equal(cat[(int)rows[r][0]], p.Cell(1, 3, r));
                Assert.Equal(rows[r][1].ToString(), p.Cell(1, 6, r));
            }
            Assert.Contains("<option value=\"0\" selected>No<option value=\"1\">Yes</select>", p.Html);
            p.Post(null, ("F1C2R0", "4"));
            Assert.Equal("Dairy", p.Cell(1, 3, 0));
            p.Post(null, ("F1C2R0", "99"));
            Assert.Equal("", p.Cell(1, 3, 0));
            Assert.Matches("name=F1C2R0 [^>]*title=\"Il codice inserito nel campo Category non esiste\"", p.Html);
            p.Post("cancel1");
            Assert.Equal(cat[(int)rows[0][0]], p.Cell(1, 3, 0));
            Assert.Equal(rows[0][0], Pg("select category_id from products where product_id = 1").Single()[0]);
        }

        // The checked rows alone go to the CSV export, which the page then opens.
        [Fact]
        public void Products_MultiSelectionExportsTheCheckedRowsToCsv()
        {
            Page p = Page.Open(site, 1);
            p.Post("chks1");
            p.Post(null, ("CHK1R1", "on"), ("CHK1R3", "on"));
            Assert.Contains("name=CHK1R1 class=\"PanSelChk\"", p.Html);
            p.Post("csv1");
            Match m = Regex.Match(p.Html, "OpenDoc\\('(temp/[^']+\\.csv)'");
            Assert.True(m.Success, "the page opens the export");
            string[] lines = p.Browser.Get("/" + m.Groups[1].Value).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            List<object[]> rows = Pg("select product_id, product_name from products order by product_id limit 4");
            Assert.Equal(new[]
            {
                "Products;;",
                "\"Code\";\"Product\";\"Category\";\"Category name\";\"Price\";\"Stock\";\"Discontinued\"",
            }, lines.Take(2));
            Assert.Equal(new[] { rows[1], rows[3] }.Select(r => "\"" + r[0] + "\";\"" + r[1] + "\";"), lines.Skip(2).Select(l => l.Substring(0, l.IndexOf(';', l.IndexOf(';') + 1) + 1)));
        }

        // Grouping, through RD3 requests: the group command, then a click on the category's
        // caption, groups the rows by category, labelled by its decoded name, with the sums of price
        // and stock; the rows keep their decoded category.
        [Fact]
        public void Products_GroupingThroughRd3SumsEachCategory()
        {
            Page p = Page.Open(site, 1);
            p.Rd3("<pantb oid=\"pan:1:1\" obn=\"group\"/>");
            string xml = p.Rd3("<clk oid=\"fld:2:1:1\" par1=\"cap\" yck=\"10\"/>");
            List<object[]> sums = Pg("select c.category_name, sum(p.unit_price), sum(p.units_in_stock), count(*) from products p join categories c on c.category_id = p.category_id group by c.category_id, c.category_name order by c.category_id");
            MatchCollection groups = Regex.Matches(xml, "<lsg id=\"[^\"]*\" str=\"(\\d+)\" end=\"(\\d+)\" lvl=\"0\"[^>]* lbl=\"([^\"]*)\">\\s*<agr shw=\"Sum: ([^\"]*)\" fid=\"4\" />\\s*<agr shw=\"Sum: ([^\"]*)\" fid=\"5\" />");
            Assert.Equal(sums.Select(s => (string)s[0]), groups.Cast<Match>().Select(g => g.Groups[3].Value));
            int start = 1;
            for (int i = 0; i < sums.Count; i++)
            {
                GroupCollection g = groups[i].Groups;
                Assert.Equal(((decimal)sums[i][1]).ToString("0.##", CultureInfo.InvariantCulture), g[4].Value);
                Assert.Equal(sums[i][2].ToString(), g[5].Value);
                Assert.Equal(start, int.Parse(g[1].Value));
                Assert.Equal(start + Convert.ToInt32(sums[i][3]) - 1, int.Parse(g[2].Value));
                start += Convert.ToInt32(sums[i][3]);
            }
            Assert.Contains("<val id=\"val:1:3:1:1\" txt=\"" + sums[0][0] + "\" idx=\"1\" />", xml);
        }

        // The notes panel shows the rows of the in-memory table NOTES; a row selector moves the current row.
        [Fact]
        public void Notes_PanelShowsTheInMemoryTable()
        {
            Page p = Page.Open(site, 2);
            Assert.Equal(new[] { "Prices are in euro", "Discontinued products stay in the archive", "Stock is counted every Monday", "New categories need the manager's approval" }, p.Column(3, 1));
            Assert.Equal(new[] { "1", "2", "3", "4" }, p.Column(3, 0));
            Assert.Equal("Riga 1 di 4", p.Status(3));
            p.Post("S3R2");
            Assert.Equal("Riga 3 di 4", p.Status(3));
        }

        // The first search of a session over the notes panel finds only the matching note: the
        // IMDB's changes from the session's start are handled before its first form event.
        [Fact]
        public void Notes_FirstSearchOfTheSessionFilters()
        {
            Page p = Page.Open(site, 2);
            p.Post("search3");
            p.Post("find3", ("F3C1R0", "*Monday*"));
            Assert.Equal(new[] { "Stock is counted every Monday" }, p.Column(3, 1));
        }

        // The categories panel over MariaDB lists, searches, inserts, edits and deletes.
        [Fact]
        public void Categories_MariaDbPanelSearchesAndChangesTheTable()
        {
            try
            {
                List<string> names = My("select category_name from categories order by category_id").Select(r => (string)r[0]).ToList();
                Page p = Page.Open(site, 2);
                Assert.Equal(names, p.Column(2, 1));
                Assert.Equal("Riga 1 di " + names.Count, p.Status(2));
                p.Post("insert2");
                p.Post("save2", ("F2C0R0", "9050"), ("F2C1R0", "Scratch"), ("F2C2R0", "temp"));
                Assert.Equal(new object[] { "Scratch", "temp" }, My("select category_name, description from categories where category_id = 9050").Single());
                int row = p.Column(2, 0).IndexOf("9050");
                p.Post("save2", ("F2C1R" + row, "Scratch b"));
                Assert.Equal("Scratch b", My("select category_name from categories where category_id = 9050").Single()[0]);
                p.Post("delete2");
                Assert.Empty(My("select 1 from categories where category_id = 9050"));
                p.Post("search2");
                p.Post("find2", ("F2C1R0", "D*"), ("F2C2R0", ""));
                Assert.Equal(names.Where(n => n.StartsWith("D")), p.Column(2, 1));
            }
            finally
            {
                My("delete from categories where category_id between 9050 and 9059");
            }
        }

        // The layout save (IDPanel.Grouping.cs) where RTC is enabled: a list column resized through an RD3 request
        // is stored for the user in RTCU_PanelFields, and the user's next session shows it with that width.
        [Fact]
        public void Products_ResizedColumnIsSavedInRtcuAndReadBackByTheNextSession()
        {
            try
            {
                Page.Open(site, 1).Rd3("<rescol oid=\"fld:1:1:1\" par1=\"260\"/>");
                Assert.Equal(new object[] { 260, "Y", "N" }, Pg("select rtc_dim1, rtc_visible, rtc_hidden from rtcu_panelfields where rtc_guid = '7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A5F01' and rtc_language = '.' and rtc_group = 0 and rtc_user = 0").Single());
                Assert.Matches("name=F1C1R0 [^>]*width:261px", Page.Open(site, 1).Html);
            }
            finally
            {
                Pg("delete from rtcu_panelfields where rtc_guid like '7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A5F0%'");
            }
        }

        static List<object[]> Pg(string sql)
        {
            using (var c = new NpgsqlConnection(PgConn))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                    return Read(cmd.ExecuteReader());
            }
        }

        static List<object[]> My(string sql)
        {
            using (var c = new MySqlConnection(MyConn))
            {
                c.Open();
                using (var cmd = new MySqlCommand(sql, c))
                    return Read(cmd.ExecuteReader());
            }
        }

        static List<object[]> Read(System.Data.IDataReader r)
        {
            var rows = new List<object[]>();
            using (r)
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
            return rows;
        }

        /// <summary>
        /// The page a browser holds: it posts the page's form back with all its fields, as a browser
        /// submits it, some of them changed and an image button pressed.
        /// </summary>
        class Page
        {
            public readonly Browser Browser;
            public string Html;
            int rd3Num;

            Page(Browser b, string html)
            {
                Browser = b;
                Html = html;
            }

            /// <summary>A new session with the form opened by menu command Cmd.</summary>
            public static Page Open(SiteFixture site, int Cmd)
            {
                Browser b = site.NewBrowser();
                b.Get("/");
                return new Page(b, b.Get("/?WCI=IWMenu&WCE=M" + Cmd));
            }

            public void Post(string button, params (string name, string value)[] changes)
            {
                var data = new Dictionary<string, string>();
                foreach (Match m in Regex.Matches(Html, "<input ([^>]*)>"))
                {
                    string a = m.Groups[1].Value;
                    string name = Attr(a, "name"), type = Attr(a, "type") ?? "text";
                    if (name == null || type == "image" || (type == "checkbox" && !a.Contains(" checked")))
                        continue;
                    data[name] = WebUtility.HtmlDecode(Attr(a, "value") ?? (type == "checkbox" ? "on" : ""));
                }
                foreach (Match m in Regex.Matches(Html, "<select ([^>]*)>(.*?)</select>", RegexOptions.Singleline))
                    data[Attr(m.Groups[1].Value, "name")] = WebUtility.HtmlDecode(Regex.Match(m.Groups[2].Value, "<option value=\"([^\"]*)\" selected").Groups[1].Value);
                foreach (var c in changes)
                    data[c.name] = c.value;
                if (button != null)
                {
                    data[button + ".x"] = "3";
                    data[button + ".y"] = "3";
                }
                string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
                var req = new HttpRequestMessage(HttpMethod.Post, "/" + action) { Content = new FormUrlEncodedContent(data) };
                HttpResponseMessage resp = Browser.Send(req);
                Assert.Equal(HttpStatusCode.OK, resp.StatusCode);
                Html = resp.Content.ReadAsStringAsync().Result;
            }

            /// <summary>An RD3 request carrying the given events; answers the XML differences.</summary>
            public string Rd3(string events)
            {
                var req = new HttpRequestMessage(HttpMethod.Post, "/?WCI=RD3") { Content = new StringContent("<rd3 num=\"" + (++rd3Num) + "\">" + events + "</rd3>", Encoding.UTF8, "text/xml") };
                return Browser.Send(req).Content.ReadAsStringAsync().Result;
            }

            static string Attr(string attrs, string name)
            {
                Match m = Regex.Match(attrs, "(?:^|\\s)" + name + "=(?:\"([^\"]*)\"|([^\\s\"]+))");
                return m.Success ? (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : null;
            }

            /// <summary>The value of the cell of frame Fr, field Col, row Row: an input, a value list or a read-only text; null when absent.</summary>
            public string Cell(int Fr, int Col, int Row)
            {
                string id = "F" + Fr + "C" + Col + "R" + Row;
                Match m = Regex.Match(Html, "<input [^>]*value=\"([^\"]*)\"[^>]*name=" + id + "[ >]");
                if (m.Success)
                    return WebUtility.HtmlDecode(m.Groups[1].Value);
                m = Regex.Match(Html, "<select [^>]*name=" + id + " [^>]*>(.*?)</select>", RegexOptions.Singleline);
                if (m.Success)
                    return Regex.Match(m.Groups[1].Value, "<option value=\"([^\"]*)\" selected").Groups[1].Value;
                m = Regex.Match(Html, "<div id=" + id + " [^>]*>([^<]*)</div>");
                return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
            }

            /// <summary>The values of a field down the rows shown, the empty rows after the data left out.</summary>
            public List<string> Column(int Fr, int Col)
            {
                var l = new List<string>();
                for (string v; (v = Cell(Fr, Col, l.Count)) != null;)
                    l.Add(v);
                while (l.Count > 0 && l[l.Count - 1].Length == 0)
                    l.RemoveAt(l.Count - 1);
                return l;
            }

            /// <summary>The panel's status text beside its caption (its row, or its mode).</summary>
            public string Status(int Fr)
            {
                Match m = Regex.Match(Html, "name=col" + Fr + " .*?<span class=PanInd\\w*>([^<]*)</span>", RegexOptions.Singleline);
                return m.Groups[1].Value;
            }
        }
    }
}
