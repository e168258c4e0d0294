using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using com.obrivia;
using com.obrivia.ids;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// The other frames over HTTP against the example site: the catalogue tree, the tabbed view
    /// with its button bar and sub-form, the graph over a query in each client library, the REST
    /// front, voice commands, the PDF print queue; the progress bar in-process.
    /// </summary>
    [Collection("site")]
    public class FrameTests
    {
        readonly SiteFixture site;

        public FrameTests(SiteFixture site)
        {
            this.site = site;
        }

        static string Post(Browser b, string url, string form)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded") };
            return b.Send(req).Content.ReadAsStringAsync().Result;
        }

        /// <summary>An RD3 request carrying the given events; the answer's XML differences.</summary>
        static XmlDocument Rd3(Browser b, string events)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, "/?WCI=RD3") { Content = new StringContent("<?xml version=\"1.0\"?><rd3 num=\"1\">" + events + "</rd3>", Encoding.UTF8, "text/xml") };
            var doc = new XmlDocument();
            doc.LoadXml(b.Send(req).Content.ReadAsStringAsync().Result);
            return doc;
        }

        /// <summary>The attribute of the last element with that id in an RD3 answer ("" when none carries it).</summary>
        static string Attr(XmlDocument doc, string id, string name)
        {
            string v = "";
            foreach (XmlElement e in doc.SelectNodes("//*[@id='" + id + "'][@" + name + "]"))
                v = e.GetAttribute(name);
            return v;
        }

        static string Voice(Browser b, string text)
        {
            return Attr(Rd3(b, "<voice par1=\"txt\" par2=\"" + text + "\"/>"), "voice", "rsp");
        }

        // The categories are the first level; expanding one loads its products (the query takes the category
        // from the IMDB row the tree set); a click reaches the form's NodeClick; a drop reaches OnTreeDropNode.
        [Fact]
        public void Tree_ExpandsANodeFromTheDatabaseAndHandlesClickAndDrop()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            string page = b.Get("/?WCI=IWMenu&WCE=M10");
            Assert.Contains("WCE=01T000012\">Condiments</a>", page);
            Assert.DoesNotContain("Aniseed Syrup", page);
            page = b.Get("/?WCI=IWTreeExp&WCE=01T000012");
            Assert.Matches("Condiments.*WCE=01T000021\">Aniseed Syrup<.*WCE=01T000022\">Cajun Seasoning<.*WCE=01T000023\">Gumbo Mix<.*Confections", page);
            Assert.DoesNotContain(">Chai<", page);
            page = b.Get("/?WCI=IWTreeClick&WCE=01T000023");
            Assert.Contains("<title>Obrivia Example - Catalogue tree - product Gumbo Mix</title>", page);
            // RD3: Cajun Seasoning (hash = its product_id 4) dropped on Beverages (category 1)
            XmlDocument xml = Rd3(b, "<drp oid=\"trn:T000011:1:10\" obn=\"trn:T000022:1:10\"/>");
            Assert.Equal("Catalogue tree - dropped 4 on 1", Attr(xml, "frm:10", "cap"));
        }

        // The button bar's "Next page" and a tab click switch the page, in HTML and through RD3; the second
        // page is a sub-form holding the categories form.
        [Fact]
        public void Tabs_SwitchPagesByTabAndButtonBarAndShowTheSubForm()
        {
            const string Selected = "class=SelTabView>&nbsp;&nbsp;<span[^>]*>";
            Browser b = site.NewBrowser();
            b.Get("/");
            string page = b.Get("/?WCI=IWMenu&WCE=M11");
            Assert.Matches(Selected + "Chart<", page);
            Assert.Contains("name=\"M13\" value=\"Next page\"", page);
            Assert.Matches(Selected + "Categories<", Post(b, "/?WCI=IWForm&WCE=F11", "M13=x"));
            Assert.Matches(Selected + "Chart<", Post(b, "/?WCI=IWForm&WCE=F11", "page2_1.x=1&page2_1.y=1"));

            Assert.Equal("2", Attr(Rd3(b, "<tab oid=\"tab:4:11\" obn=\"tbv:2:11\"/>"), "tbv:2:11", "sel"));
            Assert.Equal("1", Attr(Rd3(b, "<btb obn=\"cmd:12\"/>"), "tbv:2:11", "sel"));
            XmlDocument full = Rd3(b, "<start/>");
            XmlNode suf = full.SelectSingleNode("//suf[@id='suf:4:11']");
            Assert.NotNull(suf);
            Assert.NotNull(suf.SelectSingleNode("frm[@id='frm:2']/pan[@id='pan:2:2']//val[@txt='Beverages']"));
        }

        // The graph over the categories query (X = name, series = product count and average price) in
        // ChartJs (the default), JQPlot, GoogleChart and FusionChart; a click on a point reaches OnGraphClick.
        [Fact]
        public void Graph_EmitsTheQuerySeriesInEachLibraryAndHandlesAClick()
        {
            const string Labels = "\"Beverages\",\"Condiments\",\"Confections\",\"Dairy\",\"Grains\"";
            const string Counts = "6,5,3,3,3", Prices = "17,18.27,11.95,26.433333333333333,23.166666666666667";
            Browser b = site.NewBrowser();
            b.Get("/");
            b.Get("/?WCI=IWMenu&WCE=M11");
            XmlDocument xml = Rd3(b, "<start/>");
            Assert.Equal("6", Attr(xml, "gra:3:11", "lib"));
            string fil = Attr(xml, "gra:3:11", "fil");
            Assert.Contains("\"labels\": [" + Labels + "]", fil);
            Assert.Contains("{\"label\":\"Products\", \"data\":[" + Counts + "]},{\"label\":\"Average price\", \"data\":[" + Prices + "]}", fil);

            xml = Rd3(b, "<btb obn=\"cmd:15\"/>");
            Assert.Equal("5", Attr(xml, "gra:3:11", "lib"));
            fil = Attr(xml, "gra:3:11", "fil");
            Assert.StartsWith("[[" + Counts + "],[" + Prices + "]]", fil);
            Assert.Contains("ticks: [" + Labels.Replace('"', '\'') + "]", fil);

            xml = Rd3(b, "<btb obn=\"cmd:15\"/>");
            Assert.Equal("7", Attr(xml, "gra:3:11", "lib"));
            Assert.Contains("{\"c\": [{\"v\": \"Dairy\"},{\"v\": 3},{\"v\": 26.433333333333333}]}", Attr(xml, "gra:3:11", "fil"));

            xml = Rd3(b, "<btb obn=\"cmd:15\"/>");
            Assert.Equal("2", Attr(xml, "gra:3:11", "lib"));
            Assert.Equal("MSColumn2D.swf", Attr(xml, "gra:3:11", "swf"));
            var chart = new XmlDocument();
            chart.LoadXml(b.Get("/" + Attr(xml, "gra:3:11", "fil")).TrimStart('\uFEFF'));
            Assert.Equal("Condiments", chart.SelectSingleNode("/chart/categories/category[2]/@label").Value);
            XmlNode set = chart.SelectSingleNode("/chart/dataset[@seriesName='Average price']/set[4]");
            Assert.Equal("26.433333333333333", set.Attributes["value"].Value);
            // the point's link is the click: its row goes to TGRA, the form shows it
            Assert.Contains("<title>Obrivia Example - Tabs, graph and button bar - clicked Dairy (series 2, point 4)</title>", b.Get("/" + set.Attributes["link"].Value));
            Assert.Equal("Tabs, graph and button bar - clicked Condiments (series 1, point 2)",
                Attr(Rd3(b, "<graclk oid=\"gra:3:11\" obn=\"S01_2\"/>"), "frm:11", "cap"));
        }

        // A REST request reaches WebApiHandler, which answers the service's metadata (EDMX).
        [Fact]
        public void WebApi_AnswersMetadata()
        {
            HttpResponseMessage r = site.NewBrowser().Send(new HttpRequestMessage(HttpMethod.Get, "/$metadata"));
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            Assert.Equal("text/xml", r.Content.Headers.ContentType.MediaType);
            // read as an XML client reads it: from the bytes, by its declaration
            var doc = new XmlDocument();
            doc.Load(r.Content.ReadAsStreamAsync().Result);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("edmx", "http://docs.oasis-open.org/odata/ns/edmx");
            Assert.NotNull(doc.SelectSingleNode("/edmx:Edmx/edmx:DataServices", ns));
        }

        // A spoken command is matched against the command words (DB/voice_eng.xml) and the application's
        // objects (DB/prjVoice.xml): "open" runs the menu command of the named object, "close" closes the
        // active form, "go bottom" moves the panel on screen to its last row; words matching nothing are not
        // understood.
        [Fact]
        public void Voice_CommandsRunActionsAndNavigate()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            Assert.Equal("Catalogue tree opened", Voice(b, "open the catalogue tree"));
            Assert.Contains("WCE=A10\"> Catalogue tree", b.Get("/"));
            Assert.Equal("Catalogue tree closed", Voice(b, "close"));
            Assert.DoesNotContain("WCE=A10", b.Get("/"));
            Assert.Equal("Mi dispiace, non ho capito.", Voice(b, "blah blah"));

            b.Get("/?WCI=IWMenu&WCE=M1");
            string tot = Attr(Rd3(b, "<start/>"), "pan:1:1", "tot");
            XmlDocument xml = Rd3(b, "<voice par1=\"txt\" par2=\"go bottom\"/>");
            Assert.Equal("Moved to the last row of Products", Attr(xml, "voice", "rsp"));
            Assert.NotNull(xml.SelectSingleNode("//val[@id='val:" + tot + ":0:1:1']"));
        }

        // A field search from the last row wraps round to the first row, which holds Chai (Chang, on row 2,
        // matches "chai" only by its prefix); a number word mixed with letters is not a row number.
        [Fact]
        public void Voice_FieldSearchFromTheLastRowReachesTheFirstAndSkipsMixedNumberWords()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            b.Get("/?WCI=IWMenu&WCE=M1");
            Rd3(b, "<start/>");
            Assert.Equal("Moved to the last row of Products", Voice(b, "go bottom"));
            Assert.Equal("Field 1 of Products", Voice(b, "go field chai"));
            Assert.Equal("Mi dispiace, non ho capito.", Voice(b, "go row 3rd"));
        }

        // A write on a panel whose update command is off is not understood, though the panel could be
        // unlocked: it stays locked and its Code keeps its value (the example's application object, in-process).
        [Fact]
        public void Voice_WriteIsNotUnderstoodOnAPanelWithoutUpdateRights()
        {
            WebEntryPoint w = DocumentTests.NewApp();
            w.RealPath = Path.Combine(Path.GetDirectoryName(w.GetType().Assembly.Location), "..");
            w.VoiceObj.Init();
            w.Show(1, Glb.FRM_MAIN, null);
            IDPanel p = (IDPanel)w.ActiveForm().Frames[1].Content;
            p.SetCommandEnabled(Glb.PCM_UPDATE, false);
            p.set_Locked(true);
            string code = p.FieldText(0);
            Assert.Equal("Mi dispiace, non ho capito.", w.VoiceObj.Matching("write 42"));
            Assert.True(p.Locked());
            Assert.Equal(code, p.FieldText(0));
        }

        // The print command queues its PDF (AddPDFPrint), the products list printed to a file of its own;
        // the page hands it to the browser's PrintPDF (RenderPDFPrints, defined in example.js) once, and the next page deletes the
        // printed auto-delete file.
        [Fact]
        public void PdfPrint_IsHandedToTheBrowserOnceThenDeleted()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            b.Get("/?WCI=IWMenu&WCE=M11");
            string page = Post(b, "/?WCI=IWForm&WCE=F11", "M14=x");
            Assert.Contains("function PrintPDF(file, msg, fromPage, toPage, fitToPaper, printDlg)", b.Get("/example.js"));
            string pdf = Regex.Match(page, @"PrintPDF\('(temp/[^']+\.pdf)','Products',1,1,true,false\);").Groups[1].Value;
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, b.Send(new HttpRequestMessage(HttpMethod.Get, "/" + pdf)).Content.ReadAsByteArrayAsync().Result);
            var psi = new ProcessStartInfo("pdftotext", "\"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
                Assert.Matches(@"Chai[\s\S]*Original Frankfurter Sauce", p.StandardOutput.ReadToEnd());
            File.Delete(file);
            Assert.DoesNotContain("PrintPDF(", b.Get("/"));
            Assert.NotEqual(HttpStatusCode.OK, b.Send(new HttpRequestMessage(HttpMethod.Get, "/" + pdf)).StatusCode);
        }

        // The progress bar of a request keeps its state in a temp XML file the browser polls; a ".kill"
        // file beside it aborts the phase.
        [Fact]
        public void ProgressBar_TracksThePhaseInItsFileAndAborts()
        {
            string dir = Path.Combine(Path.GetTempPath(), "frt-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var w = new WebEntryPoint();
                w.iParamsObj = new Params();
                w.set_TempPath(dir);
                string file = Path.Combine(dir, w.ProgrBarFileName());
                w.StartPhase(4, "Preparing", true);
                Assert.Equal(new[] { "0", "4", "-1", "Preparing" }, Values(file));
                Assert.True(w.TrackPhase(-1, -1));
                Assert.Equal("1", Values(file)[0]);
                Assert.True(w.TrackPhase(9, -1));
                Assert.Equal("4", Values(file)[0]);
                File.WriteAllText(file + ".kill", "");
                Assert.False(w.TrackPhase(-1, -1));
                Assert.False(File.Exists(file));
                Assert.False(File.Exists(file + ".kill"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // Series building: an XY chart merges the series' X values into one axis, a series missing a point gets
        // an empty value there; JQPlot drops those points and must pair each kept Y with its own X.
        [Fact]
        public void GraphJQPlot_XYSeriesKeepTheirOwnXWhereAnotherSeriesHasPoints()
        {
            var db = new IMDBObj();
            db.set_DBSize(1);
            db.set_TblCode(0, "XY");
            db.set_TblNumField(0, 4);
            string[] codes = { "X1", "Y1", "X2", "Y2" };
            for (int i = 0; i < 4; i++)
            {
                db.set_FldCode(0, i, codes[i]);
                db.SetFldParams(0, i, Glb.DT_NUM_INTEGER, 10, 0);
            }
            int[][] rows = { new[] { 1, 10, 2, 200 }, new[] { 2, 20, 3, 300 } };
            foreach (int[] r in rows)
            {
                db.TblAddNew(0, 0);
                for (int i = 0; i < 4; i++)
                    db.set_Value(0, i, 0, new IDVariant(r[i]));
            }
            var lib = new GraphLibraryJQPlot();
            lib.setChartType(AGraph.XYLINECHART);
            lib.setNumSeries(2);
            lib.drawGraph(db, 0, 300, 200, 0);
            Assert.StartsWith("[[[1,10],[2,20]],[[2,200],[3,300]]]", lib.getGraphFile());
        }

        // A label with a line break is written as a JSON escape, so the Google chart's JSON stays valid.
        [Fact]
        public void GraphGoogleChart_EscapesALineBreakInALabel()
        {
            var db = new IMDBObj();
            db.set_DBSize(1);
            db.set_TblCode(0, "XY");
            db.set_TblNumField(0, 2);
            db.set_FldCode(0, 0, "NAME");
            db.SetFldParams(0, 0, Glb.DT_CHAR, 20, 0);
            db.set_FldCode(0, 1, "QTY");
            db.SetFldParams(0, 1, Glb.DT_NUM_INTEGER, 10, 0);
            db.TblAddNew(0, 0);
            db.set_Value(0, 0, 0, new IDVariant("Soft\ndrinks"));
            db.set_Value(0, 1, 0, new IDVariant(6));
            var lib = new GraphLibraryGoogleChart();
            lib.setNumSeries(1);
            lib.drawGraph(db, 0, 300, 200, 0);
            Assert.Contains("{\"v\": \"Soft\\u000adrinks\"}", lib.getGraphFile());
        }

        // An XY series holding the same X twice is drawn with the Y of its last row there, in JQPlot and
        // FusionChart.
        [Fact]
        public void GraphXY_ASeriesWithAnXTwiceKeepsTheYOfItsLastRow()
        {
            IMDBObj db = Table(new[] { "X1", "Y1", "X2", "Y2" }, new[] { new[] { 1, 10, 1, 100 }, new[] { 2, 20, 2, 200 }, new[] { 1, 30, 3, 300 } });
            var jq = new GraphLibraryJQPlot();
            jq.setChartType(AGraph.XYLINECHART);
            jq.setNumSeries(2);
            jq.drawGraph(db, 0, 300, 200, 0);
            Assert.StartsWith("[[[1,30],[2,20]],[[1,100],[2,200],[3,300]]]", jq.getGraphFile());
            var fc = new GraphLibraryFusionChart();
            fc.setChartType(AGraph.SCATTERCHART);
            fc.setNumSeries(2);
            fc.setGraphFile(Path.GetTempFileName());
            fc.drawGraph(db, 0, 300, 200, 0);
            var chart = new XmlDocument();
            chart.Load(fc.getGraphFile());
            File.Delete(fc.getGraphFile());
            Assert.Equal("30", chart.SelectSingleNode("/chart/dataset[1]/set[@x='1']/@y").Value);
        }

        // A graph the application resizes is drawn at its new size (under RD3, 4 pixels less for the frame).
        [Fact]
        public void Graph_IsDrawnAtTheWidthItIsGiven()
        {
            string dir = Path.Combine(Path.GetTempPath(), "frt-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var w = new WebEntryPoint();
                w.iParamsObj = new Params();
                w.set_TempPath(dir);
                var f = new WebForm { MainFrm = w, IMDB = Table(new[] { "X", "Y" }, new[] { new[] { 1, 10 }, new[] { 2, 20 } }) };
                f.Frames = new AFrame[] { null, new AFrame(1) };
                f.Frames[1].Parent = f;
                var g = new AGraph(f) { FrIndex = 1, IMDBDataSource = 0, Width = 300, Height = 200 };
                g.set_ChartType(AGraph.BARCHART);
                g.setLibrary(AGraph.JFREECHART);
                g.set_Width(400);
                byte[] png = File.ReadAllBytes(g.libraryObj.getGraphFile());
                Assert.Equal(396, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A synonym's word groups may be spread over several children, each with ";"-separated groups: every
        // child is read, and an empty one adds nothing.
        [Fact]
        public void Voice_SynonymReadsTheGroupsOfEveryChild()
        {
            var doc = new XMLDoc();
            doc.LoadFromString("<Command><Synonym><Words>go;bottom</Words><Words>now,immediately</Words><Words/></Synonym></Command>");
            var cmd = new VoiceCommand();
            Assert.True(System.Threading.Tasks.Task.Run(() => cmd.Init(doc.GetRootNode())).Wait(5000));
            var unknown = new List<VoiceWord>();
            Assert.Equal(1f, cmd.Match(new WebEntryPoint(), new List<VoiceWord> { new VoiceWord("go"), new VoiceWord("bottom"), new VoiceWord("immediately") }, unknown));
            Assert.Empty(unknown);
        }

        // A range date field given as month and year ("febbraio 2024"), or as a bare year, takes its words,
        // so the next field gets only the words after them.
        [Fact]
        public void Voice_RangeMonthYearConsumesItsTwoWords()
        {
            var date = new VoiceParameter { Type = 6 };
            var text = new VoiceParameter();
            Assert.Equal(2, VoiceParameter.checkFieldsText(new WebEntryPoint { RTCObj = new RTCEngine() }, new List<VoiceWord> { new VoiceWord("febbraio"), new VoiceWord("2024"), new VoiceWord("chai") }, new List<VoiceParameter> { date, text }, new System.Collections.Hashtable(), true));
            Assert.Equal("feb 2024", date.text[0].Word);
            Assert.Equal(new[] { "chai" }, text.text.ConvertAll(v => v.Word));
            // A bare year takes its one word.
            date = new VoiceParameter { Type = 6 };
            text = new VoiceParameter();
            Assert.Equal(2, VoiceParameter.checkFieldsText(new WebEntryPoint { RTCObj = new RTCEngine() }, new List<VoiceWord> { new VoiceWord("2024"), new VoiceWord("chai") }, new List<VoiceParameter> { date, text }, new System.Collections.Hashtable(), true));
            Assert.Equal(new[] { "chai" }, text.text.ConvertAll(v => v.Word));
        }

        /// <summary>An IMDB table of integer fields with the given codes, holding the given rows.</summary>
        static IMDBObj Table(string[] codes, int[][] rows)
        {
            var db = new IMDBObj();
            db.set_DBSize(1);
            db.set_TblCode(0, "T");
            db.set_TblNumField(0, codes.Length);
            for (int i = 0; i < codes.Length; i++)
            {
                db.set_FldCode(0, i, codes[i]);
                db.SetFldParams(0, i, Glb.DT_NUM_INTEGER, 10, 0);
            }
            foreach (int[] r in rows)
            {
                db.TblAddNew(0, 0);
                for (int i = 0; i < codes.Length; i++)
                    db.set_Value(0, i, 0, new IDVariant(r[i]));
            }
            return db;
        }

        static string[] Values(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            var v = new List<string>();
            foreach (string n in new[] { "PRESENT", "TOTAL", "CANABORT", "MESSAGE" })
                v.Add(doc.SelectSingleNode("/ROOT/" + n).InnerText);
            return v.ToArray();
        }
    }
}
