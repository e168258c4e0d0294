/*
 * Exercises the example site end to end, then checks some internal rules of WebEntryPoint
 * directly. The integration tests share one SiteFixture from the xUnit "site" collection and open
 * fresh Browsers from it. Classic requests go through Get and form posts, while Rd3Session wraps
 * the XML event protocol and numbers each posted batch. Results are read by matching substrings or
 * regular expressions in the returned HTML or XML. The unit tests reach private members of
 * WebEntryPoint by reflection, or build a WebEntryPoint by hand and wire its params, engine,
 * command handler and roles objects before calling into them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using com.obrivia;
using com.obrivia.ids;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// The interface jobs of the example (its Tools menu, command set 4, and the files form):
    /// timer, message box/confirm/input box, uploads and blob downloads, roles,
    /// the error page, RD3 requests; then the rules they rest on (the RD token parsing of
    /// WebEntryPoint.AppEvents.cs, the role items).
    /// </summary>
    [Collection("site")]
    public class WebTests
    {
        /// <summary>
        /// Rd3Session sends this desktop browser agent on each of its requests, not only the first,
        /// so the whole session carries the same agent.
        /// </summary>
        const string Chrome = "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0.0.0 Safari/537.36";
        /// <summary>
        /// Injected by xUnit for the "site" collection; each test takes new Browsers from it rather
        /// than reusing one.
        /// </summary>
        readonly SiteFixture site;

        public WebTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// An RD3 session: the first request carries the RD3 query key and a browser's agent (the
        /// runtime turns RD3 off for unknown browsers); Post sends XML events as the RD3 client does.
        /// </summary>
        class Rd3Session
        {
            readonly Browser b;
            /// <summary>
            /// Numbers the rd3 envelopes; PostRaw pre-increments it, so the first post sends
            /// num="1" and the second num="2".
            /// </summary>
            int num;

            public Rd3Session(SiteFixture site)
            {
                b = site.NewBrowser();
                // The GET with RD3=1 opens the session; the title check fails the test at
                // construction if the example's page did not come back.
                Assert.Contains("<title>Obrivia Example</title>", Send(new HttpRequestMessage(HttpMethod.Get, "/?RD3=1")).Content.ReadAsStringAsync().Result);
            }

            HttpResponseMessage Send(HttpRequestMessage req)
            {
                // TryAddWithoutValidation lets the long agent string in as it is, without the
                // header parser checking its tokens.
                req.Headers.TryAddWithoutValidation("User-Agent", Chrome);
                return b.Send(req);
            }

            public HttpResponseMessage PostRaw(string events)
            {
                var req = new HttpRequestMessage(HttpMethod.Post, "/?WCI=RD3");
                // Wraps the events in an envelope; for example, "<refresh/>" on the second post
                // becomes <rd3 num="2"><refresh/></rd3>, sent as UTF-8 text/xml.
                req.Content = new StringContent("<rd3 num=\"" + (++num) + "\">" + events + "</rd3>", Encoding.UTF8, "text/xml");
                return Send(req);
            }

            public string Post(string events)
            {
                return PostRaw(events).Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Unlike Rd3Session.Send, this adds no User-Agent; the content object sets its own
        /// Content-Type, either form-urlencoded or multipart.
        /// </summary>
        static HttpResponseMessage PostForm(Browser b, string url, HttpContent content)
        {
            return b.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
        }

        static string Body(HttpResponseMessage r)
        {
            // .Result blocks on the async read; every test here runs synchronously.
            return r.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void Timer_TickRunsTheApplicationHandler()
        {
            var s = new Rd3Session(site);
            // Each tick of timer tim:1 changes the main window caption; within one session the
            // minute count rises from 1 to 2 on the second tick.
            Assert.Contains("<chg id=\"wep\" cap=\"Obrivia Example (1 min)\"", s.Post("<timer oid=\"tim:1\"/>"));
            Assert.Contains("cap=\"Obrivia Example (2 min)\"", s.Post("<timer oid=\"tim:1\"/>"));
        }

        [Fact]
        public void MessageBox_ConfirmAndInputBox_RoundTrips()
        {
            // classic: the message box shows once, on the next page
            Browser b = site.NewBrowser();
            b.Get("/");
            // In the classic interface, menu command M30 returns a page with the alert script; the
            // following plain GET has none, so the message shows only once.
            Assert.Contains("alert('Hello from the example');", b.Get("/?WCI=IWMenu&WCE=M30"));
            Assert.DoesNotContain("alert(", b.Get("/"));
            // RD3: the question goes out, the answer comes back (msgcfr) and the command runs on
            var s = new Rd3Session(site);
            // In these answers the confirm question carries type 2, the input question type 3 and
            // plain messages type 0.
            Assert.Contains("<msgbox id=\"Do you confirm?\" type=\"2\"", s.Post("<clk oid=\"cmd:31\"/>"));
            // msgcfr names the question by its text in obn and carries the reply in par1; the
            // command then goes on and sends its result message.
            Assert.Contains("<msgbox id=\"Confirmed\" type=\"0\"", s.Post("<msgcfr obn=\"Do you confirm?\" par1=\"Y\"/>"));
            Assert.Contains("<msgbox id=\"Your name?\" type=\"3\"", s.Post("<clk oid=\"cmd:32\"/>"));
            Assert.Contains("<msgbox id=\"Hello, Ada\" type=\"0\"", s.Post("<msgcfr obn=\"Your name?\" par1=\"Ada\"/>"));
        }

        [Fact]
        public void Files_UploadIntoABlobField_DownloadIt_AndUploadAFile()
        {
            string text = "webtests " + Guid.NewGuid();
            Browser b = site.NewBrowser();
            b.Get("/");
            // M35 opens the files form, whose HTML holds the row-0 inputs named F1C<digit>R0 that
            // the next post must send back.
            string page = b.Get("/?WCI=IWMenu&WCE=M35");
            // the upload button of the blob field, with the row's values as a browser posts them
            var fields = new List<KeyValuePair<string, string>>();
            // The pattern needs value to come before name= in the rendered tag; for example,
            // value="7" name=F1C1R0 adds the pair F1C1R0=7.
            foreach (Match m in Regex.Matches(page, "value=\"([^\"]*)\"\\s+name=(F1C\\dR0)"))
                fields.Add(new KeyValuePair<string, string>(m.Groups[2].Value, m.Groups[1].Value));
            // An image button posts its click point as name.x and name.y, and any coordinates will
            // do.
            fields.Add(new KeyValuePair<string, string>("uplblob1_2.x", "3"));
            fields.Add(new KeyValuePair<string, string>("uplblob1_2.y", "3"));
            page = Body(PostForm(b, "/?WCI=IWForm&WCE=F30", new FormUrlEncodedContent(fields)));
            // The blob upload button answers with a multipart form posting to IWUpload for the
            // same form F30; &amp; is the HTML-escaped &.
            Assert.Contains("action=\"?WCI=IWUpload&amp;WCE=F30\" enctype=\"multipart/form-data\"", page);
            var upload = new MultipartFormDataContent();
            // The file input's name, B followed by digits, is read from the upload page and used
            // as the part name, with note.txt as the file name.
            upload.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text)), Regex.Match(page, "type=\"file\"[^>]*name=(B\\d+)").Groups[1].Value, "note.txt");
            page = Body(PostForm(b, "/?WCI=IWUpload&WCE=F30", upload));
            Assert.Contains(text, page);
            // the blob streams back (IWBlob)
            string blob = Regex.Match(page, "\\?WCI=IWBlob&amp;WCE=(\\d+)").Groups[1].Value;
            HttpResponseMessage r = b.Send(new HttpRequestMessage(HttpMethod.Get, "/?WCI=IWBlob&WCE=" + blob + "&.pdf"));
            // Despite the .pdf suffix on the URL, the test expects text/plain and exactly the
            // uploaded text back.
            Assert.Equal("text/plain", r.Content.Headers.ContentType.MediaType);
            Assert.Equal(text, Body(r));
            var db = new IDConnection();
            // Connects to the local database directly, with Glb.DBT_POSTG8 choosing the database
            // type, to change the blob row outside the site.
            db.Open("Host=127.0.0.1;Port=5432;Database=obrivia;Username=obrivia;Password=obrivia", "", "", Glb.DBT_POSTG8);
            // Overwrites the content of file_id 1 with a fixed byte prefix followed by UTF-8 text,
            // so the row no longer holds this run's uploaded text.
            db.Execute("update web_files set content = decode('424c4f42747874000000000000000000', 'hex') || convert_to('Hello from a blob field', 'UTF8') where file_id = 1");
            db.Close(true);

            // a plain file upload (IWFiles) lands in the site's temp folder, served from there
            string name = "webtests-" + Guid.NewGuid().ToString("N") + ".txt";
            upload = new MultipartFormDataContent();
            upload.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text)), "file", name);
            // IWFiles with WCE=upload answers the bare text "ok" after the upload.
            Assert.Equal("ok", Body(PostForm(b, "/?WCI=IWFiles&WCE=upload", upload)));
            Assert.Equal(text, b.Get("/temp/" + name));
            // Removes the file from the example's temp folder on disk; a failing assert above
            // throws first and leaves the file in place.
            File.Delete(Path.Combine(ExampleDir(), "temp", name));
        }

        /// <summary>
        /// CallerFilePath fills file with this source file's path at compile time, so the result is
        /// the tests folder as it was when built.
        /// </summary>
        static string SourceDir([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }
        /// <summary>
        /// EXAMPLE_DIR, when set, replaces the default of ../example beside the tests folder.
        /// </summary>
        static string ExampleDir() { return Environment.GetEnvironmentVariable("EXAMPLE_DIR") ?? Path.Combine(SourceDir(), "..", "example"); }

        [Fact]
        public void Role_HidesTheAdministrationCommandAndRefusesItsClick()
        {
            Browser b = site.NewBrowser();
            string page = b.Get("/");
            Assert.Contains("WCE=M30", page);
            // For this session's role, the administration command M34 is left out of the menu
            // while M30 is rendered.
            Assert.DoesNotContain("WCE=M34", page);
            // Requesting M34 by URL anyway does not run it: no Administration alert comes back.
            Assert.DoesNotContain("alert('Administration')", b.Get("/?WCI=IWMenu&WCE=M34"));
            // Through RD3 the same command is reported both disabled and hidden.
            Assert.Contains("<chg id=\"cmd:34\" ena=\"0\" vis=\"0\"", new Rd3Session(site).Post("<refresh/>"));
        }

        [Fact]
        public void Error_InAnEventShowsTheErrorPage()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            string page = b.Get("/?WCI=IWMenu&WCE=M33");
            // The error page is recognized by its ErrTable class, the thrown message and the form
            // and event where it happened; the next GET shows the normal page again.
            Assert.Contains("class=ErrTable", page);
            Assert.Contains("The error command failed on purpose", page);
            Assert.Contains("MainFrm - CmdClickCB", page);
            Assert.DoesNotContain("class=ErrTable", b.Get("/"));
        }

        [Fact]
        public void Rd3_XmlEventsAnswerXmlDifferences()
        {
            var s = new Rd3Session(site);
            HttpResponseMessage r = s.PostRaw("<start/>");
            Assert.Equal("application/xml", r.Content.Headers.ContentType.MediaType);
            string xml = Body(r);
            Assert.Contains("<start>", xml);
            Assert.Contains("<wep id=\"wep\" cap=\"Obrivia Example\"", xml);
            Assert.Contains("<cmd id=\"cmd:1\" cap=\"Products\"", xml);
            // a menu click opens the form: one XML document holding the change
            xml = s.Post("<clk oid=\"cmd:1\"/>");
            // Assert.Single on the <?xml declarations checks that the answer is one XML document
            // and not two joined.
            Assert.Single(Regex.Matches(xml, "<\\?xml"));
            Assert.Contains("<chg id=\"wep\" act=\"frm:1\"", xml);
            // without the RD3 key the menu event renders the page itself: still one document
            Browser b = site.NewBrowser();
            b.Get("/");
            // This browser never opened with RD3=1, yet its RD3 post still gets one XML answer
            // that opens form 2.
            xml = Body(PostForm(b, "/?WCI=RD3", new StringContent("<rd3 num=\"1\"><clk oid=\"cmd:2\"/></rd3>", Encoding.UTF8, "text/xml")));
            Assert.Single(Regex.Matches(xml, "<\\?xml"));
            Assert.Contains("act=\"frm:2\"", xml);
        }

        // ---- the rules the jobs rest on ----

        static readonly MethodInfo GetTokenM = typeof(WebEntryPoint).GetMethod("GetToken", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly MethodInfo GetAllTokensM = typeof(WebEntryPoint).GetMethod("GetAllTokens", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo RDTokenF = typeof(WebEntryPoint).GetField("RDToken", BindingFlags.Instance | BindingFlags.NonPublic);

        [Fact]
        public void GetToken_ReadsOneValueOfAnAmpersandList()
        {
            var w = new WebEntryPoint();
            Func<string, string, string> get = (s, tk) => (string)GetTokenM.Invoke(w, new object[] { s, tk });
            Assert.Equal("20", get("a=1&sh=20&x=2", "sh"));
            Assert.Equal("2", get("a=1&sh=20&x=2", "x"));
            // A missing token and an empty value both give an empty string.
            Assert.Equal("", get("a=1&sh=20", "mw"));
            Assert.Equal("", get("a=&b=1", "a"));
        }

        [Fact]
        public void GetAllTokens_SplitsByDeclaredLengths_AndClearsTheOldTokens()
        {
            var w = new WebEntryPoint();
            var tokens = (Hashtable)RDTokenF.GetValue(w);
            tokens["OLD"] = "x";
            // The input repeats name:length:value; the length 5 lets B's value contain colons, and
            // C:0: gives C an empty value.
            GetAllTokensM.Invoke(w, new object[] { "A:3:abcB:5:x:y:zC:0:" });
            // OLD has been cleared, so only the three parsed tokens remain.
            Assert.Equal(3, tokens.Count);
            Assert.Equal("abc", tokens["A"]);
            Assert.Equal("x:y:z", tokens["B"]);
            Assert.Equal("", tokens["C"]);
            // numeric entities are decoded first: the lengths count the decoded text
            GetAllTokensM.Invoke(w, new object[] { "T:3:a&#38;b" });
            Assert.Equal("a&b", tokens["T"]);
        }

        class Probe : WebEntryPoint
        {
            public int Clicked;
            /// <summary>
            /// Records the index of the last command whose click got through to the application.
            /// </summary>
            public override void CmdClickCB(int CmdIdx) { Clicked = CmdIdx; }
        }

        [Fact]
        public void RoleItems_HideOrDisableCommands_AndAnUnknownRoleRefusesEvents()
        {
            var w = new Probe();
            // Sizes the tables for three commands in a single command set; the sets and commands
            // below are stored from index 1.
            w.iParamsObj = new Params { MAX_COMMANDS = 3, MAX_COMMAND_SETS = 1 };
            w.RTCObj = new RTCEngine();
            w.CmdObj = new CmdHandler(w);
            w.RolObj = new Roles(w);
            var set = new ACommand { Index = 1, Level = 1, IsCmdSet = true, IsMenu = true };
            set.SetNumCommands(3);
            set.InitStatus(true, true, false);
            w.CmdObj.CmdSets[1] = set;
            for (int i = 1; i <= 3; i++)
            {
                var c = new ACommand { Index = i, Level = 2, Parent = set, IsMenu = true };
                c.InitStatus(true, true, false);
                set.AddCommand(c);
                w.CmdObj.CmdLin[i] = c;
            }
            var clerk = new ARole { Code = new IDVariant("CLERK") };
            clerk.SetItemCount(2);
            // Command 3 gets no item, so the clerk role leaves it visible and enabled.
            clerk.SetItem(1, Glb.RTCFORM_MAINFRM, "", 1, Glb.ROI_COMMAND, 2); // visible, disabled
            clerk.SetItem(2, Glb.RTCFORM_MAINFRM, "", 2, Glb.ROI_COMMAND, 0); // hidden
            w.RolObj.iRoles = new[] { clerk };

            w.set_UserRole(new IDVariant("CLERK"));
            // ApplyRoles follows each change of role, and the status checks read index 0, the same
            // index passed here.
            w.RolObj.ApplyRoles(0, null);
            Assert.True(w.RolObj.CheckRole());
            Assert.True(w.CmdObj.CmdLin[1].bVisible(0));
            Assert.False(w.CmdObj.CmdLin[1].bEnabled(0));
            Assert.False(w.CmdObj.CmdLin[2].bVisible(0));
            w.CmdObj.UserEvent("M1");
            w.CmdObj.UserEvent("M2");
            // Clicks on the disabled M1 and the hidden M2 never reach CmdClickCB, so Clicked stays
            // 0; M3 then reaches it with index 3.
            Assert.Equal(0, w.Clicked);
            w.CmdObj.UserEvent("M3");
            Assert.Equal(3, w.Clicked);

            // a role that the table does not define leaves the session without a role
            w.set_UserRole(new IDVariant("GUEST"));
            w.RolObj.ApplyRoles(0, null);
            Assert.False(w.RolObj.CheckRole());
        }

        // An error of no known code on an Access 97 panel (its number reads 0) keeps its own message, not the duplicate-data one
        [Fact]
        public void ErrorHandler_UnknownErrorOfAnAccess97PanelIsNoDuplicate()
        {
            var w = new WebEntryPoint { iParamsObj = new Params(), RTCObj = new RTCEngine() };
            // Gives the entry point a parent HttpContext built from a request with an empty file
            // name, the local URL and an empty query.
            w.set_Parent(new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/", ""), new System.Web.HttpResponse(new StringWriter())));
            var err = new ErrorHandler(w);
            err.Init();
            err.PanelError(new IDPanel(w, new WebForm { MainFrm = w }, 1, "P"), null, Glb.DBT_ACCESS97, 0, "Form - P", new Exception("disk full"));
            // The description is the exception's own message, unchanged.
            Assert.Equal("disk full", err.ErrorDescription);
        }

        [Fact]
        public void Indicator_CommonToAllFormsInitializesEveryFormWithPwa()
        {
            var w = new WebEntryPoint { iParamsObj = new Params { MAX_FORMS = 3 } };
            // IdxForm -1 marks the indicator as common to all forms; with MAX_FORMS 3, forms 2 and
            // 3 both read the values passed to InitStatus.
            var ind = new AIndicator { IdxForm = -1 };
            ind.set_AllowPWA(w, true);
            ind.InitStatus(true, true, "ind.gif");
            Assert.True(ind.bVisible(2));
            Assert.Equal("ind.gif", ind.bImage(3));
        }

        [Fact]
        public void RefreshAllLookups_DropsEveryCachedEntryOfTheClass()
        {
            var w = new WebEntryPoint();
            w.LookupCache["ns.Order|ORD"] = new Hashtable();
            w.LookupCache["ns.Order|"] = new Hashtable();
            w.LookupCache["ns.Item|"] = new Hashtable();
            // Keys are the class name, a bar and a code that may be empty; both ns.Order entries
            // go whatever follows the bar, and only ns.Item| remains.
            w.RefreshAllLookups("ns.Order", null, true);
            Assert.Single(w.LookupCache.Keys);
            Assert.True(w.LookupCache.ContainsKey("ns.Item|"));
        }
    }
}
