/*
 * Exercises a running example site over HTTP and, in a second class, the web entry point in
 * process with hand-built HttpContext objects. Browser traffic goes through a cookie-keeping
 * Session, while admin messages are posted from a separate client with no cookies, encrypted with
 * the password and optionally addressed to one session id. Several tests open their own database
 * connection to seed or check rows and remove them in finally blocks. Site-wide state is restored
 * the same way: a scheduled shutdown is undone, the server session abandoned, the static admin
 * password and an application key reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Xml;
using com.obrivia;
using com.obrivia.ids;
using InstDev;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// The server side of the interface web part, against the example site: server sessions
    ///, the admin channel and its trace, the offline manifest and service worker,
    /// the SOAP entry and its client, translations from the database, a component loaded
    /// from its library; then the rules they rest on.
    /// </summary>
    [Collection("site")]
    public class WebServiceTests
    {
        /// <summary>
        /// Must match what the site decrypts with; Admin encrypts with it by default, and a
        /// different password gets an empty answer.
        /// </summary>
        const string Password = "example-admin";    // the example's appSetting ComPassword
        const string AppGuid = "6D3B9E20-4A7C-4F18-B2E5-8C1D0A9F3E00";
        const string FormListTitle = "BCEBD1D9-23E1-4087-9AE0-1FBE3143E84C";
        const string ScratchForm = "0E5B7C3A-9D21-4F60-8B4E-WEBSERVICETST";
        /// <summary>
        /// Shared by the "site" collection, so these tests reuse one running site and are not run
        /// in parallel with the collection's other classes.
        /// </summary>
        readonly SiteFixture site;

        public WebServiceTests(SiteFixture site)
        {
            this.site = site;
        }

        static string SourceDir([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }
        /// <summary>
        /// EXAMPLE_DIR overrides the default, which is the example folder beside this source file's
        /// directory, found through CallerFilePath at compile time.
        /// </summary>
        static string SiteDir { get { return Environment.GetEnvironmentVariable("EXAMPLE_DIR") ?? Path.Combine(SourceDir(), "..", "example"); } }

        /// <summary>A browser whose session id the admin channel can name.</summary>
        class Session
        {
            /// <summary>
            /// The handler stores ASP.NET's session cookie here, so consecutive Get calls stay in
            /// one server session and Id can read it back.
            /// </summary>
            readonly CookieContainer cookies = new CookieContainer();
            readonly HttpClient client;
            readonly Uri baseUri;

            public Session(string baseUrl)
            {
                baseUri = new Uri(baseUrl);
                client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = baseUri, Timeout = TimeSpan.FromSeconds(60) };
            }

            public string Get(string path) { return client.GetStringAsync(path).Result; }
            public HttpResponseMessage Send(HttpRequestMessage req) { return client.SendAsync(req).Result; }
            /// <summary>
            /// Before any request has set the session cookie the indexer gives null, so Id throws;
            /// call Get at least once first.
            /// </summary>
            public string Id { get { return cookies.GetCookies(baseUri)["ASP.NET_SessionId"].Value; } }
        }

        /// <summary>A message on the admin channel: $$Message$$ encrypted with the password, for one session or all.</summary>
        string Admin(string message, string sessionId = null, string password = Password)
        {
            // The plain message never travels; the site decrypts the form field with its own
            // password.
            var form = new Dictionary<string, string> { { "$$Message$$", new SimpleCrypter().Encrypt(password, message) } };
            // Without $$SessID$$ the message is for the site as a whole, for example NUMSES counts
            // every session.
            if (sessionId != null)
                form["$$SessID$$"] = sessionId;
            // A fresh client with no cookie container, so the admin post itself carries no browser
            // session.
            using (var c = new HttpClient())
                return c.PostAsync(site.BaseUrl, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        XmlElement TraceSession(string sessionId, bool fullDebug)
        {
            var xml = new XmlDocument();
            // The message is comma separated: TRACE, a fixed 60, then 1 or 0 for the full debug
            // trace, and a trailing comma.
            xml.LoadXml(Admin("TRACE," + "60," + (fullDebug ? 1 : 0) + ","));
            // FirstOrDefault gives null when the trace lists no session with that id, which is why
            // callers use ?. on the result.
            return xml.SelectNodes("/TRACE/SESSION").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("SessionID") == sessionId);
        }

        static string Wait(Func<string> f, string expected)
        {
            string s = null;
            // Polls at most 50 times. The Sleep sits in the iteration part, so it also runs after
            // a matching call: a first-try match still costs 100 ms, and the worst case is about 5
            // seconds. If nothing matches, the last value is returned and the caller's assertion
            // shows it.
            for (int i = 0; i < 50 && s != expected; i++, Thread.Sleep(100))
                s = f();
            return s;
        }

        [Fact]
        public void ServerSession_RunsInTheBackgroundIsListedAndEnded()
        {
            var b = new Session(site.BaseUrl);
            Assert.Contains("Server session EXAMPLE started", b.Get("/?CMD=SERVERSESSION"));
            try
            {
                // A second start request in the same browser must not start another; the message
                // names the existing one.
                Assert.Contains("Server session EXAMPLE is already running", b.Get("/?CMD=SERVERSESSION"));
                // The server session is addressed through the admin channel by its fixed id, and
                // NUMSES answers 1 for a live session.
                Assert.Equal("1", Admin("NUMSES", "SS-EXAMPLE"));
                // It ticks with no browser behind it: the trace counts its passes.
                Thread.Sleep(300);
                // The NumReq value is taken after a short pause so that the later reading, 500 ms
                // on, can be compared against it.
                int n1 = int.Parse(TraceSession("SS-EXAMPLE", false).GetAttribute("NumReq"));
                Thread.Sleep(500);
                XmlElement s = TraceSession("SS-EXAMPLE", false);
                Assert.Equal("SS-EXAMPLE", s.GetAttribute("UserName"));
                Assert.True(int.Parse(s.GetAttribute("NumReq")) > n1);
            }
            finally
            {
                // Runs even if an assertion fails, so the background session never outlives the
                // test.
                Assert.Equal("OK", Admin("ABANDON", "SS-EXAMPLE"));
            }
            // The end is not immediate, so the not-found answer is polled for rather than read
            // once.
            Assert.Equal("Session with ID = SS-EXAMPLE not found", Wait(() => Admin("NUMSES", "SS-EXAMPLE"), "Session with ID = SS-EXAMPLE not found"));
            // The trace still lists the session after it has gone, now with status 2.
            Assert.Equal("2", Wait(() => TraceSession("SS-EXAMPLE", false)?.GetAttribute("Status"), "2"));   // dead
        }

        [Fact]
        public void AdminChannel_CountsSchedulesShutdownAndAbandons()
        {
            var b = new Session(site.BaseUrl);
            b.Get("/");
            b.Get("/?CMD=PRODUCTS");
            // Without a session id the count covers all sessions of the site, at least the one
            // just made.
            Assert.True(int.Parse(Admin("NUMSES")) >= 1);
            Assert.Equal("1", Admin("NUMSES", b.Id));
            // A shutdown scheduled in ten minutes warns the sessions; its undo takes it back.
            string at = DateTime.Now.AddMinutes(10).ToString("ddMMyyyy HHmmss");
            try
            {
                Assert.StartsWith("ShutDown scheduled at", Admin("SHUT" + at));
                // The warning reaches the browser on its next page, in the site's Italian text.
                Assert.Contains("riavviata tra 10 minuti", b.Get("/"));
            }
            finally
            {
                // Undone in finally, so a failed assertion does not leave the shared site set to
                // shut down.
                Assert.Equal("Undo ShutDown completed", Admin("SHUTUNDO"));
            }
            // A time two hours out is refused with "ShutDown not scheduled", so nothing needs
            // undoing here.
            Assert.StartsWith("ShutDown not scheduled", Admin("SHUT" + DateTime.Now.AddHours(2).ToString("ddMMyyyy HHmmss")));
            // Abandoned, the session is gone: the next request starts a new application.
            Assert.Equal("OK", Admin("ABANDON", b.Id));
            Assert.Equal("Session with ID = " + b.Id + " not found", Admin("NUMSES", b.Id));
            // The products form opened before the abandon (link WCE=A1) is not in the new page.
            Assert.DoesNotContain("WCE=A1\"> Products", b.Get("/"));
        }

        [Fact]
        public void AdminChannel_RefusesMessagesOfAnotherPassword()
        {
            // Messages encrypted with any other password, the empty one included, get an empty
            // body rather than an error text.
            Assert.Equal("", Admin("NUMSES", null, "not-the-password"));
            Assert.Equal("", Admin("SHUTUNDO", null, ""));
            // With the right password an unknown id answers the not-found text, so the empty
            // answers above come from the password alone.
            Assert.Equal("Session with ID = nosuch not found", Admin("NUMSES", "nosuch"));
        }

        [Fact]
        public void Trace_AnswersTheSessionsWithTheirRequestsOnce()
        {
            var b = new Session(site.BaseUrl);
            b.Get("/");
            b.Get("/?CMD=PRODUCTS");
            // Full debug is requested, which fills the DTT/Request children checked below.
            XmlElement s = TraceSession(b.Id, true);
            Assert.Equal("user", s.GetAttribute("UserName"));
            // NumReq counts both Gets of this browser, and status 0 marks a live session, where 2
            // marks a dead one.
            Assert.Equal("2", s.GetAttribute("NumReq"));
            Assert.Equal("0", s.GetAttribute("Status"));
            Assert.True(s.SelectNodes("DTT/Request").Count >= 2);
            // The requests of the debug trace are answered once.
            Assert.Equal(0, TraceSession(b.Id, true).SelectNodes("DTT/Request").Count);
        }

        [Fact]
        public void Offline_ManifestListsTheFilesAndTheServiceWorkerIsWrittenOnce()
        {
            string css = Path.Combine(SiteDir, "example.css");
            string hash;
            // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes gives
            // the form the manifest's hash attribute is compared with.
            using (var md5 = MD5.Create())
                hash = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(css))).Replace("-", "");
            var flist = new XmlDocument();
            flist.LoadXml(new Session(site.BaseUrl).Get("/?WCI=OWA&WCE=FLIST"));
            Assert.Equal(AppGuid, flist.DocumentElement.GetAttribute("ID"));
            Assert.Equal("1", flist.DocumentElement.GetAttribute("Type"));
            XmlElement f = flist.DocumentElement.ChildNodes.Cast<XmlElement>().Single(e => e.GetAttribute("name") == "example.css");
            Assert.Equal(hash, f.GetAttribute("hash"));

            string json = Path.Combine(SiteDir, "serviceWorker.json");
            File.Delete(json);
            var b = new Session(site.BaseUrl);
            HttpResponseMessage r = b.Send(new HttpRequestMessage(HttpMethod.Get, "/?WCI=RD3&WCE=SW"));
            string sw = r.Content.ReadAsStringAsync().Result;
            Assert.StartsWith("const precachingItems = [", sw);
            // Each precached file carries its last write time in RFC 1123 form, the "r" format.
            Assert.Contains("{\"url\": \"example.css\", \"lastModified\": \"" + File.GetLastWriteTime(css).ToString("r") + "\"}", sw);
            Assert.Contains("const cacheName = \"" + AppGuid + "\";", sw);
            Assert.Contains("self.addEventListener(\"install\"", sw);
            Assert.True(File.Exists(json));
            // The same script again: the browser's copy (its ETag) stands.
            var again = new HttpRequestMessage(HttpMethod.Get, "/?WCI=RD3&WCE=SW");
            // TryAddWithoutValidation takes the ETag tag as sent, quotes included; the site must
            // answer 304 with no body.
            again.Headers.TryAddWithoutValidation("If-None-Match", r.Headers.ETag.Tag);
            Assert.Equal(HttpStatusCode.NotModified, b.Send(again).StatusCode);
        }

        [Fact]
        public void Soap_RunsADocumentMethodAndMovesFilesThroughIDWebService()
        {
            var ws = new com.obrivia.ws.IDWebService { Url = site.BaseUrl + "ExampleService.asmx" };
            var docXml = new IDVariant("");
            // The document is sent as XML with its method, class and an argument list; docXml is
            // filled in by the call with the document's XML afterwards.
            object name = ws.ID_DOExecute("<Product PRODUCT_ID=\"7\" PRODUCT_NAME=\"Widget\" UNIT_PRICE=\"2.5\"/>", "GetName", "Product", new object[] { 1 }, true, docXml);
            Assert.Contains("Widget", (string)name);
            Assert.Contains("PRODUCT_NAME=\"Widget\"", docXml.stringValue());

            // A unique temporary folder per run keeps parallel or repeated runs from reading each
            // other's files.
            string dir = Path.Combine(Path.GetTempPath(), "wst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            IDVariant sent = null;
            try
            {
                string src = Path.Combine(dir, "note.txt");
                File.WriteAllText(src, "sent over SOAP");
                // SendFile returns the name the site stored the file under, keeping the .txt
                // extension.
                sent = ws.SendFile(new IDVariant(src));
                Assert.EndsWith(".txt", sent.stringValue());
                // ReceiveFile copies that stored file into dir and returns the local path of the
                // copy.
                IDVariant back = ws.ReceiveFile(new IDVariant(dir), sent);
                Assert.Equal("sent over SOAP", File.ReadAllText(back.stringValue()));
                // Files outside the site are not handed out.
                Assert.Equal(IDVariant.NULL, ws.ReceiveFile(new IDVariant(dir), new IDVariant("/etc/hostname")).Type);
            }
            finally
            {
                // Deletes the stored copy by the returned name; skipped if the send failed or gave
                // NULL.
                if (sent != null && sent.Type != IDVariant.NULL) File.Delete(sent.stringValue());
                Directory.Delete(dir, true);
            }
        }

        // The service's documents reach the example's database: a load answers the order's row, a new order's save adds its row
        [Fact]
        public void Soap_LoadsAndSavesAnOrderInTheExampleDatabase()
        {
            var ws = new com.obrivia.ws.IDWebService { Url = site.BaseUrl + "ExampleService.asmx" };
            var docXml = new IDVariant("");
            ws.ID_DOExecute("<Order ORDER_ID=\"1\"/>", "LoadFromDB", "Order", new object[0], true, docXml);
            Assert.Contains("CUSTOMER=\"Alfreds Futterkiste\"", docXml.stringValue());

            var db = new IDConnection();
            // A connection of its own, outside the web service, so the row check does not go
            // through the code under test.
            db.Open("Host=127.0.0.1;Port=5432;Database=obrivia;Username=obrivia;Password=obrivia", "", "", Glb.DBT_POSTG8);
            try
            {
                // do_inserted marks the document as new; the call answers true when the save
                // succeeds.
                Assert.Equal(true, ws.ID_DOExecute("<Order CUSTOMER=\"wstests soap\" ORDER_DATE=\"2024-06-01\" do_inserted=\"True\"/>", "SaveToDB", "Order", new object[0], false, docXml));
                Assert.False(db.OpenRS("select order_id from orders where customer = 'wstests soap'").EOF());
            }
            finally
            {
                // Rows are removed by the test's customer name, so a rerun starts with none.
                db.Execute("delete from orders where customer = 'wstests soap'");
                db.Close(true);
            }
        }

        // A load of an order that is not there fails, and each failed call still gives its connection back
        [Fact]
        public void Soap_FailedLoadGivesItsConnectionBack()
        {
            var ws = new com.obrivia.ws.IDWebService { Url = site.BaseUrl + "ExampleService.asmx" };
            // A negative random id finds no order, and its digits let the activity query below
            // match only this run's statements.
            string id = "-" + new Random().Next(1000000, 9999999);
            // Each of the three loads must fail with some exception.
            for (int i = 0; i < 3; i++)
                Assert.ThrowsAny<Exception>(() => ws.ID_DOExecute("<Order ORDER_ID=\"" + id + "\"/>", "LoadFromDB", "Order", new object[0], true, new IDVariant("")));

            var db = new IDConnection();
            db.Open("Host=127.0.0.1;Port=5432;Database=obrivia;Username=obrivia;Password=obrivia", "", "", Glb.DBT_POSTG8);
            try
            {
                IDPreparedStatement q = new IDPreparedStatement();
                // pg_stat_activity lists the server's backends with their last query text;
                // pg_backend_pid() excludes this checking connection.
                q.SetCommand("select pid from pg_stat_activity where query like ? and pid <> pg_backend_pid()");
                q.AddParameter(new IDVariant("%" + id + "%"));
                // After three failed loads exactly one other backend shows the id, so the failed
                // calls did not each keep a connection of their own.
                Assert.Equal(1, db.ExecuteIDPS(q, true).RecordCount());
            }
            finally
            {
                db.Close(true);
            }
        }

        [Fact]
        public void Rtc_TranslatesTheConstantsFromTheDatabase()
        {
            var b = new Session(site.BaseUrl);
            // The form list title reaches the page already translated, not as the default passed
            // in code.
            Assert.Contains("<td class=FLTitle>Open forms</td>", b.Get("/"));
            Assert.Contains("<title>Obrivia Example - Products</title>", b.Get("/?CMD=PRODUCTS"));
        }

        [Fact]
        public void Rtc_ValuesOfTheUsersLanguageWinAndTheDefaultStandsElsewhere()
        {
            var db = new IDConnection();
            db.Open("Host=127.0.0.1;Port=5432;Database=obrivia", "obrivia", "obrivia", Glb.DBT_POSTG8);
            // The engine is built in process over a bare entry point, so only the language set on
            // its roles object steers the lookup.
            var w = new WebEntryPoint();
            w.RolObj = new Roles(w);
            w.RolObj.glbLanguage = "ZZT";
            var rtc = new RTCEngine { MainFrm = w, DB = db, AppGuid = AppGuid };
            try
            {
                var ps = new IDPreparedStatement();
                // Group 0 and user 0 make the row apply to the language as a whole.
                ps.SetCommand("insert into RTCU_Constants (RTC_Guid, RTC_Language, RTC_Group, RTC_User, RTC_Value) values (?, 'ZZT', 0, 0, 'Offene Formulare')");
                ps.AddParameter(new IDVariant(FormListTitle));
                db.ExecuteIDPS(ps, false);
                Assert.Equal("Videate Aperte", rtc.GetConst(FormListTitle, "Videate Aperte"));   // not enabled
                rtc.Enabled = true;
                Assert.Equal("Offene Formulare", rtc.GetConst(FormListTitle, "Videate Aperte"));
                // With language "." the ZZT row no longer applies, and "Open forms" is returned
                // instead of the passed default.
                w.RolObj.glbLanguage = ".";
                Assert.Equal("Open forms", rtc.GetConst(FormListTitle, "Videate Aperte"));
                // A guid with no row falls back to the default given.
                Assert.Equal("default", rtc.GetConst("00000000-0000-0000-0000-000000000000", "default"));
                Assert.Equal(5, rtc.GetConst(FormListTitle, 5));   // not a number

                // A form's settings: its design row, with the caption changed for the user's language.
                db.Execute("insert into RTC_Forms (RTC_Guid, RTC_Form, RTC_Sequence, RTC_Name, RTC_Icon, RTC_HelpFile, RTC_Docking, RTC_Dim1, RTC_Dim2, RTC_ResMode1, RTC_ResMode2, RTC_Border, RTC_ToolPos, " +
                    "RTC_HasCaption, RTC_Resizable, RTC_Moveable, RTC_MinBtn, RTC_MaxBtn, RTC_CloseBtn, RTC_ConfBtn, RTC_HelpBtn, RTC_DebugBtn, RTC_HasIcon, RTC_ShowMessages) values " +
                    "('" + ScratchForm + "', '" + ScratchForm + "', 1, 'Scratch', '', 'help.htm', 0, 640, 480, 1, 2, 1, 1, 'Y', 'Y', 'Y', 'N', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y', 'Y')");
                // Only the name is overridden for ZZT; the other columns come from the RTC_Forms
                // row.
                db.Execute("insert into RTCU_Forms (RTC_Guid, RTC_Language, RTC_Group, RTC_User, RTC_Name) values ('" + ScratchForm + "', 'ZZT', 0, 0, 'Kratzer')");
                w.RolObj.glbLanguage = "ZZT";
                var f = new WebForm { MainFrm = w, RTCGuid = ScratchForm };
                // SelectForm runs before ConfigureForm, which then applies that form's settings to
                // the WebForm.
                rtc.SelectForm(ScratchForm);
                rtc.ConfigureForm(f);
                Assert.Equal("Kratzer", f.Caption().stringValue());
                Assert.Equal(640, f.DesignWidth);
                Assert.Equal("help.htm", f.HelpFile);
                // The design row has RTC_MinBtn 'N', and bit 8 of iVisualFlags stays clear
                // accordingly.
                Assert.Equal(0, f.iVisualFlags & 8);   // no minimize button
            }
            finally
            {
                db.Execute("delete from RTCU_Forms where RTC_Guid = '" + ScratchForm + "'");
                db.Execute("delete from RTC_Forms where RTC_Guid = '" + ScratchForm + "'");
                // Removes every ZZT constant, which includes the one inserted at the start.
                db.Execute("delete from RTCU_Constants where RTC_Language = 'ZZT'");
                db.Close();
            }
        }

        [Fact]
        public void Component_OpensItsFormFromItsLibraryOnce()
        {
            var b = new Session(site.BaseUrl);
            b.Get("/");
            // The component's form names its class and a start count of 1.
            Assert.Contains("Component form (examplecomp.Component, started 1)", b.Get("/?CMD=COMPONENT"));
            // The component stays attached: the next form comes from the same instance.
            string page = b.Get("/?CMD=COMPONENT");
            // A second request must not raise the count, so the loaded component is reused within
            // the session.
            Assert.DoesNotContain("started 2", page);
            Assert.Contains("Component form (examplecomp.Component, started 1)", page);
        }

        [Fact]
        public void Component_AndProductsOpenTogetherAndSwitchThroughTheFormList()
        {
            var b = new Session(site.BaseUrl);
            b.Get("/");
            b.Get("/?CMD=COMPONENT");
            string page = b.Get("/?CMD=PRODUCTS");
            Assert.Contains("<title>Obrivia Example - Products</title>", page);
            // With the products form in front, the form list still offers the component form under
            // index A65537.
            Assert.Contains("WCE=A65537\"> Component form", page);
            // Following that link brings the component form to the front.
            Assert.Contains("<title>Obrivia Example - Component form", b.Get("/?WCI=IWFormList&WCE=A65537"));
        }
    }

    /// <summary>
    /// In-process: the IDE link through the IDE's stand-in, and the admin channel's refusals.
    /// </summary>
    public class IdeLinkAndAdminChannelTests
    {
        /// <summary>
        /// Records each CBT event as its eight values joined by pipes, then lets the base handling
        /// run.
        /// </summary>
        class App : WebEntryPoint
        {
            public readonly List<string> Events = new List<string>();

            /// <summary>
            /// Sets the Params object the entry point expects, since there is no site to create it.
            /// </summary>
            public App() { iParamsObj = new Params(); }

            public override void OnCBTEvent(IDVariant EventClass, IDVariant EventType, IDVariant ObjID, IDVariant ViewID, IDVariant Par1, IDVariant Par2, IDVariant Par3, IDVariant Par4)
            {
                Events.Add(string.Join("|", new[] { EventClass, EventType, ObjID, ViewID, Par1, Par2, Par3, Par4 }.Select(v => v.stringValue())));
                base.OnCBTEvent(EventClass, EventType, ObjID, ViewID, Par1, Par2, Par3, Par4);
            }
        }

        static HttpContext NewContext(string query, StringWriter output)
        {
            // The query string is the third argument; the response writes into output, so callers
            // read what the handler wrote.
            return new HttpContext(new HttpRequest("", "http://127.0.0.1/", query), new HttpResponse(output));
        }

        [Fact]
        public void IdeLink_ConnectsToTheStandInPassesItsEventsAndIsReleasedOnDisconnect()
        {
            HttpContext ctx = NewContext("", new StringWriter());
            var w = new App();
            w.set_Parent(ctx);
            // An empty type name means no IDE link, so INDE_X reads null.
            ctx.Application["InstDev.PGIDX"] = "";
            try
            {
                Assert.Null(w.INDE_X);
                // The value is a type name followed by its assembly, and the next read of INDE_X
                // creates that type.
                ctx.Application["InstDev.PGIDX"] = "InstDev.PGIDXStandIn, stubs";
                var ide = Assert.IsType<PGIDXStandIn>(w.INDE_X);
                // Once created, the link is kept and returned on later reads.
                Assert.Same(ide, w.INDE_X);
                ide.RaiseCBTEvent("CLS", "TYPE", "OBJ", "VIEW", "p1", "p2", "p3", "p4");
                Assert.Equal(new[] { "CLS|TYPE|OBJ|VIEW|p1|p2|p3|p4" }, w.Events);
                ide.Disconnect();
                // Disconnecting clears the stored link on the entry point.
                Assert.Null(w.iINDE_X);
                ide.RaiseCBTEvent("CLS", "AFTER", "", "", "", "", "", "");
                // Events raised after the disconnect are not recorded.
                Assert.Single(w.Events);
                Assert.NotSame(ide, w.INDE_X);   // the next read connects again
            }
            finally
            {
                // Application state outlives this test, so the key is removed.
                ctx.Application.Remove("InstDev.PGIDX");
            }
        }

        [Fact]
        public void AdminChannel_AnswersOnlyWithItsPasswordSet()
        {
            string Ask(string password)
            {
                var output = new StringWriter();
                string msg = new SimpleCrypter().Encrypt(password, "NUMSES");
                // The message is URL-encoded because it is carried in the request's query string.
                WebEntryPoint.HandleComRequest(NewContext("$$Message$$=" + HttpUtility.UrlEncode(msg), output));
                return output.ToString();
            }
            // The password is static and shared, so the current value is saved and restored in
            // finally.
            string old = WebEntryPoint.ComPassword();
            try
            {
                WebEntryPoint.set_ComPassword("");
                // With no password set, even a message encrypted with the empty password gets an
                // empty answer.
                Assert.Equal("", Ask(""));
                WebEntryPoint.set_ComPassword("secret");
                // With a password set the request is answered, and this process has no sessions,
                // so the count is 0.
                Assert.Equal("0", Ask("secret"));
            }
            finally
            {
                WebEntryPoint.set_ComPassword(old);
            }
        }
    }
}
