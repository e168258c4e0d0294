using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using com.obrivia;
using com.obrivia.ids;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// Starts the FTP/SFTP peers of this machine (stubs/peers.sh: vsftpd on 2121, sshd on 2222,
    /// user stubftp) for the outside-code tests, and stops them at the end. Its folder keeps the
    /// SSH key and the APNs certificates between runs: peers.sh makes them once, and has Mono trust
    /// the server certificate once (cert-sync with a second CN=localhost certificate can leave the
    /// store without either).
    /// </summary>
    public class PeersFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "comobrivia-peers");

        public PeersFixture() { Run("start"); }

        public void Dispose() { Run("stop"); }

        void Run(string cmd, [CallerFilePath] string here = "")
        {
            string script = Path.Combine(Path.GetDirectoryName(here), "..", "stubs", "peers.sh");
            using (var p = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" " + cmd + " \"" + Dir + "\"") { UseShellExecute = false }))
                p.WaitForExit();
        }
    }

    /// <summary>
    /// The runtime's code that hands on to outside code, as an application calls it:
    /// GraphLibraryJFreeChart, FileMangler, IDZip, IDFTP, IDNotification.
    /// IDConnection.SetRemote is in CoreTests.
    /// </summary>
    public class OutsideCodeTests : IClassFixture<PeersFixture>, IDisposable
    {
        readonly PeersFixture peers;
        readonly List<string> dirs = new List<string>();

        public OutsideCodeTests(PeersFixture peers) { this.peers = peers; }

        public void Dispose()
        {
            foreach (string d in dirs) try { Directory.Delete(d, true); } catch (IOException) { }
        }

        /// <summary>An application object that records the OnFileUploaded events IDFTP fires.</summary>
        class App : WebEntryPoint
        {
            readonly List<string> transfers = new List<string>();

            public App() { iParamsObj = new Params(); }

            public override void OnFileUploaded(IDVariant EventName, IDVariant FileName, IDVariant ContentLength, IDVariant ContentType, IDVariant SaveTo, WebForm Form, IDPanel Panel, IDVariant Field)
            {
                lock (transfers) { transfers.Add(EventName.stringValue() + " " + FileName.stringValue() + " " + ContentLength.stringValue()); Monitor.PulseAll(transfers); }
            }

            /// <summary>The n-th event (1-based), waiting for it up to 30 s.</summary>
            public string Transfer(int n)
            {
                lock (transfers)
                {
                    while (transfers.Count < n)
                        if (!Monitor.Wait(transfers, 30000)) return "no event";
                    return transfers[n - 1];
                }
            }
        }

        static IDVariant V(object o) { return IDVariant.convertObject(o); }

        string NewDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "oct-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            dirs.Add(d);
            return d;
        }

        static string PdfText(string file)
        {
            var psi = new ProcessStartInfo("pdftotext", "-layout \"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return s;
            }
        }

        /// <summary>A one-page PDF with a text field of each name.</summary>
        static void MakeForm(string path, params string[] fields)
        {
            var doc = new Document();
            PdfWriter wr = PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.Open();
            doc.Add(new Paragraph("Form"));
            float y = 700;
            foreach (string f in fields)
            {
                wr.AddAnnotation(new TextField(wr, new Rectangle(100, y, 300, y + 20), f).GetTextField());
                y -= 40;
            }
            doc.Close();
        }

        // A graph set to JFreeChart writes a PNG of the requested size and a click map
        [Fact]
        public void Graph_JFreeChartWritesPngAndClickMap()
        {
            var dt = new DataTable();
            dt.Columns.Add("CAT", typeof(string)); dt.Columns.Add("V1", typeof(double)); dt.Columns.Add("V2", typeof(double));
            dt.Rows.Add("Jan", 10, 4); dt.Rows.Add("Feb", 14, 8); dt.Rows.Add("Mar", 7, 11);
            var rs = new IDCachedRowSet(); rs.populate(dt);

            var lib = new GraphLibraryJFreeChart();
            lib.setMainFrm(new App());
            lib.setChartType(1);
            lib.setNumSeries(2); lib.setSerieLabel(1, "Sales"); lib.setSerieLabel(2, "Costs");
            lib.setTitle("Sales"); lib.setHyperlink(true);
            lib.setUrlString("?WCI=IWGraphClick&WCE=", 3, 1);
            lib.setOutputFormat(1);
            lib.setGraphFile(Path.Combine(NewDir(), "graph"));
            Assert.Equal(40, lib.drawGraph(rs, 420, 280, 1));

            Assert.EndsWith(".png", lib.getGraphFile());
            byte[] png = File.ReadAllBytes(lib.getGraphFile());
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            Func<int, int> be = o => (png[o] << 24) | (png[o + 1] << 16) | (png[o + 2] << 8) | png[o + 3];
            Assert.Equal(420, be(16));
            Assert.Equal(280, be(20));
            string map = lib.getImageMap("G1");
            Assert.Contains("<map id=\"G1\"", map);
            // one clickable area a value, each naming frame 3, its series and its category
            Assert.Equal(6, map.Split(new[] { "<area " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("href=\"?WCI=IWGraphClick&WCE=03S02I3\"", map);
        }

        // A category that comes twice in a series is drawn once, linked to its last row
        [Fact]
        public void Graph_JFreeChartTakesARepeatedCategory()
        {
            var dt = new DataTable();
            dt.Columns.Add("CAT", typeof(string)); dt.Columns.Add("V1", typeof(double));
            dt.Rows.Add("Jan", 10); dt.Rows.Add("Feb", 14); dt.Rows.Add("Jan", 7);
            var rs = new IDCachedRowSet(); rs.populate(dt);

            var lib = new GraphLibraryJFreeChart();
            lib.setMainFrm(new App());
            lib.setChartType(1);
            lib.setNumSeries(1); lib.setSerieLabel(1, "Sales");
            lib.setHyperlink(true);
            lib.setUrlString("?WCI=IWGraphClick&WCE=", 3, 1);
            lib.setOutputFormat(1);
            lib.setGraphFile(Path.Combine(NewDir(), "graph"));
            Assert.Equal(40, lib.drawGraph(rs, 420, 280, 1));
            string map = lib.getImageMap("G1");
            Assert.Equal(2, map.Split(new[] { "<area " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("href=\"?WCI=IWGraphClick&WCE=03S01I3\"", map);
        }

        // RTF bookmarks are filled, also one whose tag straddles the 4 KB read buffer and one
        // that ends the template
        [Fact]
        public void Mangler_FillsRtfBookmarks()
        {
            string dir = NewDir(), tpl = Path.Combine(dir, "t.rtf"), output = Path.Combine(dir, "o.rtf");
            string head = @"{\rtf1\ansi " + new string('x', 4073) + "Dear ";
            File.WriteAllText(tpl, head + @"{\*\bkmkstart Nome}XXX{\*\bkmkend Nome}, welcome.\par Bye {\*\bkmkstart Nome}YYY{\*\bkmkend Nome}}");
            var fm = new FileMangler(new App());
            fm.AddParameter("Nome", new IDVariant("Mario"));
            Assert.Equal(0, fm.TranslateFile(tpl, output));
            Assert.Equal(head + @"Mario, welcome.\par Bye Mario}", File.ReadAllText(output));
        }

        // An end tag that straddles the 4 KB read buffer while a bookmark is open is still found, a file or
        // string that ends in the start of a tag keeps it, and a string with accented letters is read to its end
        [Fact]
        public void Mangler_TagsCutByTheBufferOrTheEnd()
        {
            string dir = NewDir(), tpl = Path.Combine(dir, "t.txt"), output = Path.Combine(dir, "o.txt");
            File.WriteAllText(tpl, @"{\rtf1 {\*\bkmkstart Nome}" + new string('y', 4074) + @"{\*\bkmkend Nome} {");
            var fm = new FileMangler(new App());
            fm.AddParameter("Nome", new IDVariant("Mario"));
            Assert.Equal(0, fm.TranslateFile(tpl, output));
            Assert.Equal(@"{\rtf1 Mario {", File.ReadAllText(output));
            IDVariant s = null;
            var t = new Thread(() => s = fm.TranslateString(new IDVariant(@"città {\*\bkmkstart Nome}X{\*\bkmkend Nome} {"))) { IsBackground = true };
            t.Start();
            Assert.True(t.Join(10000));
            Assert.Equal("città Mario {", s.stringValue());
        }

        // a bookmark holding inner bookmarks is written once per record of its row set
        [Fact]
        public void Mangler_RepeatsRtfBookmarkForEachRecord()
        {
            string dir = NewDir(), tpl = Path.Combine(dir, "t.rtf"), output = Path.Combine(dir, "o.rtf");
            File.WriteAllText(tpl, @"{\rtf1 Items:{\*\bkmkstart Items} [{\*\bkmkstart NAME}n{\*\bkmkend NAME} x{\*\bkmkstart QTY}q{\*\bkmkend QTY}]{\*\bkmkend Items} end}");
            var dt = new DataTable();
            dt.Columns.Add("NAME"); dt.Columns.Add("QTY", typeof(int));
            dt.Rows.Add("alpha", 1); dt.Rows.Add("beta", 2);
            var rs = new IDCachedRowSet(); rs.populate(dt);
            var fm = new FileMangler(new App());
            fm.AddRecordset("Items", rs);
            Assert.Equal(0, fm.TranslateFile(tpl, output));
            Assert.Equal(@"{\rtf1 Items: [alpha x1] [beta x2] end}", File.ReadAllText(output));
        }

        // A missing RTF template answers 1 and its exception is recorded in the debug trace
        [Fact]
        public void Mangler_MissingTemplateAnswersOne()
        {
            string dir = NewDir();
            var w = new App();
            DTTEngine dtt = w.getDTTObj();
            dtt.Level = DTTEngine.LEV_STATEM; dtt.DTTStarted = true; dtt.FixedDebugFile = Path.Combine(dir, "dtt.xml");
            dtt.AddRequest(null);
            Assert.Equal(1, new FileMangler(w).TranslateFile(Path.Combine(dir, "none.rtf"), Path.Combine(dir, "o.rtf")));
            dtt.EndRequest();
            dtt.TakeSnapshot(false, true);
            Assert.Contains("none.rtf", File.ReadAllText(dtt.FixedDebugFile));
        }

        // A PDF form is filled (only the field of that name) and flattened
        [Fact]
        public void Mangler_FillsAndFlattensPdfForm()
        {
            string dir = NewDir(), form = Path.Combine(dir, "form.pdf"), filled = Path.Combine(dir, "filled.pdf");
            MakeForm(form, "Nome", "NomeBreve");
            var fm = new FileMangler(new App());
            fm.AddParameter("Nome", new IDVariant("Mario Rossi"));
            Assert.Equal(0, fm.TranslateFile(form, filled));
            Assert.Empty(new PdfReader(filled).AcroFields.Fields.Keys);
            string text = PdfText(filled);
            Assert.Single(text.Split(new[] { "Mario Rossi" }, StringSplitOptions.None).Skip(1));
        }

        // An RTF document becomes a PDF through the office suite; PDFs are joined
        [Fact]
        public void Mangler_ConvertsRtfToPdfAndJoins()
        {
            string dir = NewDir(), rtf = Path.Combine(dir, "doc.rtf"), pdf = Path.Combine(dir, "doc.pdf"),
                form = Path.Combine(dir, "form.pdf"), joined = Path.Combine(dir, "joined.pdf");
            File.WriteAllText(rtf, @"{\rtf1\ansi Converted by the office suite.\par}");
            var fm = new FileMangler(new App());
            Assert.Equal(0, fm.OORtfToPdf(rtf, pdf));
            MakeForm(form, "X");
            var list = new IDArray();
            list.set_Value(V(0L), V(pdf));
            list.set_Value(V(1L), V(form));
            fm.ConcatPdfFile(list, V(joined));
            Assert.Equal(2, new PdfReader(joined).NumberOfPages);
            string text = PdfText(joined);
            Assert.Contains("Converted by the office suite.", text);
            Assert.Contains("Form", text);
        }

        // A row set is written as CSV under the given folder
        [Fact]
        public void Mangler_WritesCsv()
        {
            var dt = new DataTable();
            dt.Columns.Add("NAME"); dt.Columns.Add("QTY", typeof(int));
            dt.Rows.Add("alpha", 1); dt.Rows.Add("beta", 2);
            var rs = new IDCachedRowSet(); rs.populate(dt);
            var w = new App();
            string dir = NewDir();
            string file = new FileMangler(w).writeCSV(w, rs, dir).stringValue();
            Assert.Equal(dir, Path.GetDirectoryName(file));
            Assert.Equal(new[] { "\"NAME\";\"QTY\"", "\"alpha\";1", "\"beta\";2" }, File.ReadAllLines(file));
        }

        // IDZip zips a folder with a password and unzips it
        [Fact]
        public void Zip_ZipsAndUnzipsWithPassword()
        {
            string dir = NewDir(), src = Path.Combine(dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "sub", "x.txt"), "zip me");
            string zip = IDZip.Zip(new App(), src, Path.Combine(dir, "a.zip"), "secret");
            IDZip.Unzip(zip, Path.Combine(dir, "out") + "/", "secret");
            Assert.Equal("zip me", File.ReadAllText(Path.Combine(dir, "out", "sub", "x.txt")));
        }

        // the archive is really protected: a wrong password is refused
        [Fact]
        public void Zip_WrongPasswordIsRefused()
        {
            string dir = NewDir(), src = Path.Combine(dir, "x.txt");
            File.WriteAllText(src, "zip me");
            string zip = IDZip.Zip(new App(), src, Path.Combine(dir, "a.zip"), "secret");
            Assert.ThrowsAny<Exception>(() => IDZip.Unzip(zip, Path.Combine(dir, "out") + "/", "wrong"));
        }

        /// <summary>Runs a call that may meet the end of the previous async transfer.</summary>
        static void AfterAsync(Action a)
        {
            for (int i = 0; ; i++)
                try { a(); return; }
                catch (Exception e) when (e.Message == "Another async operation is pending" && i < 100) { Thread.Sleep(50); }
        }

        // IDFTP uploads, lists and downloads (in the background, firing OnFileUploaded)
        // over FTP, SFTP with a password and SFTP with a key
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void Ftp_UploadsListsAndDownloads(bool ssh, bool key)
        {
            var w = new App();
            string dir = NewDir(), up = Path.Combine(dir, "up.txt"), down = Path.Combine(dir, "down.txt");
            string remote = "oct" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt";
            File.WriteAllText(up, "hello over " + (ssh ? "sftp" : "ftp"));
            var f = new IDFTP(w);
            f.set_UseSSH(ssh);
            if (key) f.sshKey = Path.Combine(peers.Dir, "id_rsa");
            f.Connect(V("127.0.0.1"), V("stubftp"), V(key ? "keypw" : "stubpw"), V(10L), V(ssh ? 2222L : 2121L));
            try
            {
                f.PutFile(w, V(up), V(remote), false);
                f.ChangeRemoteDir(V("."));
                long size = -2;
                for (int i = 0; i < f.GetNumFiles().intValue(); i++)
                    if (f.GetFileName(V((long)i)).stringValue() == remote) size = f.GetFileSize(V((long)i)).longValue();
                Assert.Equal(new FileInfo(up).Length, size);

                f.GetFile(w, V(remote), V(down), true);
                Assert.Equal("GET down.txt " + new FileInfo(up).Length, w.Transfer(1));
                Assert.Equal(File.ReadAllText(up), File.ReadAllText(down));
            }
            finally
            {
                AfterAsync(() => f.DeleteRemoteFile(V(remote)));
                f.Disconnect();
            }
        }

        // a background transfer that fails still fires OnFileUploaded, with size -1
        [Fact]
        public void Ftp_FailedBackgroundTransferReportsMinusOne()
        {
            var w = new App();
            var f = new IDFTP(w);
            f.Connect(V("127.0.0.1"), V("stubftp"), V("stubpw"), V(10L), V(2121L));
            try
            {
                f.GetFile(w, V("no-such-file.txt"), V(Path.Combine(NewDir(), "none.txt")), true);
                Assert.Equal("GET none.txt -1", w.Transfer(1));
            }
            finally { AfterAsync(() => f.Disconnect()); }
        }

        static string Hex(string s) { return BitConverter.ToString(Encoding.UTF8.GetBytes(s)).Replace("-", ""); }

        static void PointAt(stubs.PushServiceStandIn ps)
        {
            IDNotification.FcmUrl = ps.Url + "fcm/send";
            IDNotification.WnsTokenUrl = ps.Url + "accesstoken.srf";
            IDNotification.ChromeUrl = ps.Url + "gcm_for_chrome/v1/messages";
            IDNotification.GoogleTokenUrl = ps.Url + "o/oauth2/token";
            IDNotification.ApnsHost = "localhost";
            IDNotification.ApnsPort = ps.ApnsPort;
        }

        // One Send reaches APNs, FCM, WNS and Chrome with each device id and the message
        [Fact]
        public void Notification_SendsToEachService()
        {
            using (var ps = new stubs.PushServiceStandIn())
            {
                ps.StartApns(Path.Combine(peers.Dir, "apns-server.pfx"), "pw");
                PointAt(ps);
                var n = new IDNotification
                {
                    Message = "Hello push", Title = "T", ImagePath = "img.png", ApiKey = "k", AccessToken = "tok",
                    CertificatePath = Path.Combine(peers.Dir, "apns-client.pfx"), CertificatePassword = "pw",
                    DNID = "apn_0aff01,AND_" + Hex("fcmdevice") + ",WIN_" + Hex(ps.Url + "wns/channel1") + ",CHR_" + Hex("chromechan")
                };
                n.Send(new App());
                var got = ps.Requests;
                Assert.Contains(got, r => r.Service == "APNS" && r.DeviceToken == "0aff01" && r.Body.Contains("Hello push"));
                Assert.Contains(got, r => r.Service == "FCM" && r.Body.Contains("\"fcmdevice\"") && r.Body.Contains("Hello push"));
                Assert.Contains(got, r => r.Service == "WNS" && r.Path == "/wns/channel1" && r.Body.Contains("Hello push"));
                Assert.Contains(got, r => r.Service == "CHROME" && r.Body.Contains("chromechan") && r.Body.Contains("Hello push"));
            }
        }

        // a device that can't be served is named in Send's error, and the others are still sent
        [Fact]
        public void Notification_FailedDeviceIsReportedOthersSent()
        {
            using (var ps = new stubs.PushServiceStandIn())
            {
                PointAt(ps);
                string chrome = "CHR_" + Hex("chromechan");
                var n = new IDNotification { Message = "Hello push", ImagePath = "img.png", ApiKey = "k", AccessToken = "tok", DNID = chrome + ",AND_" + Hex("fcmdevice") };
                Exception e = Assert.ThrowsAny<Exception>(() => n.Send(new App()));
                Assert.Equal("Failed to send notifications to: " + chrome, e.Message);
                Assert.Equal("Missing Title", n.FailedDevices[V(chrome)].stringValue());
                Assert.Contains(ps.Requests, r => r.Service == "FCM" && r.Body.Contains("\"fcmdevice\""));
            }
        }
    }
}
