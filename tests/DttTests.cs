using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using com.obrivia;
using com.obrivia.ids;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// The debug window, and test recording and replay with help sessions, over HTTP against
    /// the example site, whose web.config turns the debug engine on (src/Dtt.cs). The recorded
    /// sessions live in MariaDB (DTTSessions, example/dtt_mysql.sql); the test creates their rows as
    /// the IDE would, and removes them.
    /// </summary>
    [Collection("site")]
    public class DttTests
    {
        const string Products = "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C02", Categories = "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C03";
        readonly SiteFixture site;

        public DttTests(SiteFixture site)
        {
            this.site = site;
        }

        static IDConnection Db()
        {
            IDConnection c = new IDConnection();
            c.Open("Server=127.0.0.1;Port=3306;Database=obrivia;SslMode=None", "obrivia", "obrivia", Glb.DBT_MYSQL5);
            return c;
        }

        /// <summary>Inserts a row and gives its new id.</summary>
        static int Insert(IDConnection c, string sql, params object[] values)
        {
            IDPreparedStatement ps = new IDPreparedStatement();
            ps.SetCommand(sql);
            foreach (object v in values) ps.AddParameter(IDVariant.convertObject(v));
            c.ExecuteIDPS(ps, false);
            return Value(c, "select last_insert_id()").intValue();
        }

        static IDVariant Value(IDConnection c, string sql)
        {
            IDCachedRowSet rs = c.OpenRS(sql);
            if (rs.EOF()) return new IDVariant();
            rs.MoveFirst();
            return rs.Get(1);
        }

        /// <summary>Waits until the query answers a value: a session's end is saved when ASP.NET ends it, after the request.</summary>
        static IDVariant WaitFor(IDConnection c, string sql)
        {
            IDVariant v = new IDVariant();
            for (int i = 0; i < 100 && v.Type == IDVariant.NULL; i++)
            {
                Thread.Sleep(100);
                v = Value(c, sql);
            }
            return v;
        }

        /// <summary>
        /// Records a session in the DTTSessions row the IDE made: SID opens the recording, the menu
        /// opens products then categories, and a new recording (SID0) ends this one, which saves it.
        /// </summary>
        int Record(IDConnection c, string suffix)
        {
            int id = Insert(c, "insert into DTTSessions (SessStart, SessName) values (?, ?)", DateTime.Now, "dtttests");
            Browser b = site.NewBrowser();
            b.Get("/?WCI=IWApp&WCE=SID" + id + suffix);
            b.Get("/?WCI=IWMenu&WCE=M1");
            b.Get("/?WCI=IWMenu&WCE=M2");
            b.Get("/?WCI=IWApp&WCE=SID0");
            Assert.Equal(IDVariant.BLOB, WaitFor(c, "select SessSnapshot from DTTSessions where SessID = " + id).Type);
            return id;
        }

        /// <summary>What the test player does for ClickObject(id): follows the link of that id in the page.</summary>
        static string Click(Browser b, string page, string id)
        {
            Match m = Regex.Match(page, "<a id=\"" + id + "\" href=\"([^\"]*)\"");
            Assert.True(m.Success, "no link " + id);
            return b.Get("/" + WebUtility.HtmlDecode(m.Groups[1].Value));
        }

        // After a few requests the debug window lists them (not its own) and shows their trace
        [Fact]
        public void DebugWindow_ShowsTheTraceOfTheLastRequests()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            b.Get("/?WCI=IWMenu&WCE=M1");
            b.Get("/?WCI=IWMenu&WCE=M2");
            Assert.Contains("<frame name=\"ItemList\" src=\"?WCI=IWDTT&amp;WCE=Req\"", b.Get("/?WCI=IWDTT"));
            string list = b.Get("/?WCI=IWDTT&WCE=Req");
            Assert.Contains("javascript:showreq('2')\"><span id=\"R2\">Menu Products</span>", list);
            Assert.Contains("javascript:showreq('3')\"><span id=\"R3\">Menu Categories</span>", list);
            Assert.DoesNotContain("id=\"R4\"", b.Get("/?WCI=IWDTT&WCE=Req"));
            Assert.Contains("WCE=REQREF3", b.Get("/?WCI=IWDTT&WCE=3"));
            string items = b.Get("/?WCI=IWDTT&WCE=REQREF3");
            Assert.Contains("Command&nbsp;Categories&nbsp;received", items);
            Assert.Contains("from&nbsp;categories&nbsp;A", items);      // the panel's query on MariaDB
            Assert.Contains("<td>Beverages</td>", items);              // and the rows it read
            Assert.Contains("Request ID: 3 - Name: Menu Categories", b.Get("/?WCI=IWDTT&WCE=REQTOP3"));
            // the window's script, as its pages call it
            Assert.Contains("function showreq(", b.Get("/dtt.js"));
        }

        // A recorded session is replayed: the player's steps are the recorded clicks; the replay
        // session, when it ends, is compared with the recording (result saved, up to the test execution)
        // and the debug window shows the two side by side
        [Fact]
        public void Test_RecordsAndReplaysASession()
        {
            IDConnection c = Db();
            int rec = 0, run = 0, suite = 0, exec = 0;
            try
            {
                rec = Record(c, "");
                suite = Insert(c, "insert into DTTTestSuite (SuiteProcName) values (?)", DBNull.Value);
                exec = Insert(c, "insert into DTTTestExec (TEResult) values (?)", 0L);
                run = Insert(c, "insert into DTTSessions (SessStart, SessName, SessTestSrc, SessSuite, SessTE) values (?, ?, ?, ?, ?)",
                    DateTime.Now, "dtttests", (long)rec, (long)suite, (long)exec);

                Browser b = site.NewBrowser();
                Assert.Contains("name=\"Control\" src=\"?WCI=IWTest&amp;WCE=CPP" + run + "\"", b.Get("/?WCI=IWTest&WCE=P" + run));
                string cp = b.Get("/?WCI=IWTest&WCE=CPP" + run);
                Assert.Contains("<script language=\"javascript\" src=\"dttest.js\"></script>", cp);
                Assert.Matches(new Regex("case 1:\\s*ClickObject\\('" + Products + "'\\);.*?case 2:\\s*ClickObject\\('" + Categories + "'\\);", RegexOptions.Singleline), cp);

                string page = b.Get("/?WCI=IWApp&WCE=");
                page = Click(b, page, Products);
                Assert.Contains("<title>Obrivia Example - Products</title>", page);
                Click(b, page, Categories);
                b.Get("/?WCI=IWApp&WCE=SID0");
                IDVariant result = WaitFor(c, "select SessResult from DTTSessions where SessID = " + run);
                Assert.Equal(IDVariant.INTEGER, result.Type);
                Assert.Equal(result.intValue(), Value(c, "select TEResult from DTTTestExec where TEID = " + exec).intValue());

                Browser d = site.NewBrowser();
                Assert.Contains("<title>Debug Window</title>", d.Get("/?WCI=IWTest&WCE=TS" + rec + "-" + run));
                string list = d.Get("/?WCI=IWDTT&WCE=Req");
                Assert.Contains("<span id=\"R2\">Menu Products</span>", list);      // the same as recorded
                Assert.Contains("<span id=\"R3\">Menu Categories</span>", list);
                Assert.Contains("name=\"ReqChk\"", d.Get("/?WCI=IWDTT&WCE=2"));
            }
            finally
            {
                c.Execute("delete from DTTSessions where SessID in (" + rec + ", " + run + ")");
                c.Execute("delete from DTTTestSuite where SuiteID = " + suite);
                c.Execute("delete from DTTTestExec where TEID = " + exec);
                c.Close();
            }
        }

        // Comparing a session with itself, collapsing item 3 of a request shows the request again
        // and hides only that item's block, not the items after it
        [Fact]
        public void DebugWindow_CollapsesAnItemOfTheComparedRequest()
        {
            IDConnection c = Db();
            int rec = 0;
            try
            {
                rec = Record(c, "");
                Browser d = site.NewBrowser();
                d.Get("/?WCI=IWTest&WCE=TS" + rec + "-" + rec);
                Assert.Contains("<body onscroll=\"javascript:onBodyScroll()\"><div id=dblk1 ", d.Get("/?WCI=IWDTT&WCE=CMPIT3REF2"));
                Assert.Contains("<div id=dblk4 ", d.Get("/?WCI=IWDTT&WCE=REQCHK2"));
            }
            finally
            {
                c.Execute("delete from DTTSessions where SessID = " + rec);
                c.Close();
            }
        }

        // A session recorded with help (-H) plays back page by page: each page's steps and
        // texts, and the page the user saw
        [Fact]
        public void Help_PlaysARecordedSessionPageByPage()
        {
            IDConnection c = Db();
            int rec = 0;
            try
            {
                rec = Record(c, "-H");
                Browser b = site.NewBrowser();
                Assert.Contains("name=\"Control\" src=\"?WCI=IWHelp&amp;WCE=CPP" + rec + "\"", b.Get("/?WCI=IWHelp&WCE=P" + rec));
                string cp = b.Get("/?WCI=IWHelp&WCE=CPP" + rec);
                Assert.Contains("ClickObject('" + Products + "');", cp);
                Assert.Contains("name=\"itTXT1\" value=\"Clicca sulla voce di menu Products\"", cp);
                Assert.Contains("name=\"ReqID\" value='1'", cp);
                Assert.Contains("<a id=\"" + Products + "\"", b.Get("/?WCI=IWHelp&WCE=Req"));

                var next = new HttpRequestMessage(HttpMethod.Post, "/?WCI=IWHelp&WCE=CP")
                {
                    Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "RunMode", "P" }, { "ReqID", "2" } })
                };
                cp = b.Send(next).Content.ReadAsStringAsync().Result;
                Assert.Contains("ClickObject('" + Categories + "');", cp);
                Assert.DoesNotContain(Products, cp);
                Assert.Contains("<title>Obrivia Example - Products</title>", b.Get("/?WCI=IWHelp&WCE=Req"));
            }
            finally
            {
                c.Execute("delete from DTTSessions where SessID = " + rec);
                c.Close();
            }
        }
    }
}
