using System;
using System.Collections;
using System.IO;
using System.Linq;
using com.obrivia;
using com.obrivia.ids;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// The core share of the runtime, in-process: data access on PostgreSQL and MariaDB,
    /// IMDB, mail, XML/JSON, files, DTT snapshots, remote database; then the rules they rest on.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Keys that pick the backend in Open; any other text falls into its last branch and opens
        /// MariaDB.
        /// </summary>
        const string Pg = "pg", My = "my", Lite = "lite";

        /// <summary>
        /// Returns an opened connection; the PostgreSQL and MariaDB cases need servers listening on
        /// the local host at their default ports, while SQLite uses a file in the temp folder that
        /// stays between runs.
        /// </summary>
        static IDConnection Open(string db)
        {
            IDConnection c = new IDConnection();
            if (db == Pg)
                c.Open("Host=127.0.0.1;Port=5432;Database=obrivia", "obrivia", "obrivia", Glb.DBT_POSTG8);
            else if (db == Lite)
                c.Open("Data Source=" + Path.Combine(Path.GetTempPath(), "ct_lite.db"), "", "", Glb.DBT_SQLITE);
            else
                c.Open("Server=127.0.0.1;Port=3306;Database=obrivia;SslMode=None", "obrivia", "obrivia", Glb.DBT_MYSQL5);
            return c;
        }

        /// <summary>A scratch table ct_NAME with three rows (id, name, amount, born), the third all NULL but id.</summary>
        static string Scratch(IDConnection c, string name)
        {
            // Callers pass a test-specific name with the backend appended, so the theories never
            // share a table.
            string t = "ct_" + name;
            // Dropping first removes a table left by an interrupted run, which would make the
            // create fail.
            c.Execute("drop table if exists " + t);
            // Only the column type of born differs: timestamp on PostgreSQL, datetime on MariaDB
            // and SQLite.
            c.Execute("create table " + t + " (id int primary key, name varchar(40), amount numeric(10,2), born " +
                      (c.DBType == Glb.DBT_POSTG8 ? "timestamp" : "datetime") + ")");
            // One statement serves both rows; ClearParameters empties the previous row's values
            // before the four placeholders get the next ones.
            IDPreparedStatement ps = new IDPreparedStatement();
            ps.SetCommand("insert into " + t + " (id, name, amount, born) values (?, ?, ?, ?)");
            // Row 2's name holds a quote and a question mark, which the parameter query in the
            // read test relies on.
            object[][] rows = {
                new object[] { 1L, "alpha", 10.5m, new DateTime(2020, 10, 15, 11, 18, 0) },
                new object[] { 2L, "it's ?", 20m, new DateTime(1999, 12, 31) } };
            foreach (object[] r in rows)
            {
                ps.ClearParameters();
                // convertObject turns the long, string, decimal and DateTime into typed variants,
                // bound in column order.
                foreach (object v in r) ps.AddParameter(IDVariant.convertObject(v));
                // False asks for no row set back; the parameter query elsewhere passes true to get
                // rows.
                c.ExecuteIDPS(ps, false);
            }
            // Row 3 sets only id, so its name, amount and born are NULL.
            c.Execute("insert into " + t + " (id) values (3)");
            return t;
        }

        static IDCachedRowSet Read(IDConnection c, string sql)
        {
            // On an empty result MoveFirst is skipped, leaving EOF true for the caller.
            IDCachedRowSet rs = c.OpenRS(sql);
            if (!rs.EOF()) rs.MoveFirst();
            return rs;
        }

        static string Names(IDCachedRowSet rs)
        {
            string s = "";
            // NULL names add an empty entry, so Scratch's rows give "alpha|it's ?||".
            for (rs.MoveFirst(); !rs.EOF(); rs.MoveNext()) s += rs.Get("name").stringValue() + "|";
            return s;
        }

        // Open, write with a prepared statement, read back typed values, a parameter query, the row limit
        [Theory, InlineData(Pg), InlineData(My), InlineData(Lite)]
        public void DataAccess_ReadsWhatPreparedStatementsWrote(string db)
        {
            IDConnection c = Open(db);
            string t = Scratch(c, "read_" + db);
            try
            {
                IDCachedRowSet rs = Read(c, "select id, name, amount, born from " + t + " order by id");
                // Three rows in id order; Read left the cursor on id 1.
                Assert.Equal(3, rs.RecordCount());
                Assert.Equal(1, rs.Get("id").intValue());
                Assert.Equal("alpha", rs.Get("name").stringValue());
                // numeric(10,2) comes back as the decimal 10.5 on every backend.
                Assert.Equal(10.5m, rs.Get("amount").decValue());
                Assert.Equal(new DateTime(2020, 10, 15, 11, 18, 0), rs.Get("born").dateValue());
                // The last row is id 3, where only id was written.
                rs.MoveLast();
                Assert.True(IDL.IsNull(rs.Get("name")) && IDL.IsNull(rs.Get("born")));

                IDPreparedStatement q = new IDPreparedStatement();
                // The first ? is inside quotes and stays a literal, so only the second one takes
                // the value 1: row 2 passes both tests, and row 3's NULL name fails the SQL
                // comparison, leaving one row.
                q.SetCommand("select name from " + t + " where name <> '?' and id > ? order by id");
                q.AddParameter(new IDVariant(1L));
                IDCachedRowSet f = c.ExecuteIDPS(q, true);
                Assert.Equal(1, f.RecordCount());
                // Get with a number reads by column position, counting from 1.
                Assert.Equal("it's ?", f.Get(1).stringValue());

                IDPreparedStatement nul = new IDPreparedStatement();
                nul.SetCommand("update " + t + " set amount = ?, born = ? where id = ?");
                // An empty IDVariant binds as SQL NULL, for both the numeric and the date column.
                nul.AddParameter(new IDVariant());
                nul.AddParameter(new IDVariant());
                nul.AddParameter(new IDVariant(1L));
                c.ExecuteIDPS(nul, false);
                // RecordsAffected counts the rows of the last statement: the one row with id 1.
                Assert.Equal(1, c.RecordsAffected());
                Assert.True(IDL.IsNull(Read(c, "select amount from " + t + " where id = 1").Get(1)));

                // Two caps the next query below the three rows the table holds.
                c.MaxRows = 2;
                Assert.Equal(2, c.OpenRS("select id from " + t).RecordCount());
                Assert.Equal(3, c.OpenRS("select id from " + t).RecordCount()); // the limit is for one query
            }
            finally { c.Execute("drop table " + t); c.Close(); }
        }

        // Update, insert and delete on a cached row set reach the table; a rolled back change does not
        [Theory, InlineData(Pg), InlineData(My), InlineData(Lite)]
        public void RowSet_AcceptChangesAndRollback(string db)
        {
            IDConnection c = Open(db);
            string t = Scratch(c, "rows_" + db);
            try
            {
                IDCachedRowSet rs = Read(c, "select id, name, amount, born from " + t + " order by id");
                // Changes stay in the cached row set until acceptChanges; here row 1 is renamed
                // and its amount set to NULL.
                rs.Set("name", new IDVariant("ALPHA"));
                rs.Set("amount", new IDVariant());
                rs.MoveNext();
                // Row 2 is marked deleted, not yet removed from the table.
                rs.deleteRow();
                // The insert row is a separate buffer: fields are set there, insertRow adds it,
                // moveToCurrentRow returns to the row before.
                rs.moveToInsertRow();
                rs.Set("id", new IDVariant(4L));
                rs.Set("name", new IDVariant("delta"));
                rs.Set("born", new IDVariant(new DateTime(2021, 1, 2, 3, 4, 5)));
                rs.insertRow();
                rs.moveToCurrentRow();
                // The update, delete and insert all reach the table through c in this one call.
                rs.acceptChanges(c);

                IDCachedRowSet back = Read(c, "select id, name, amount, born from " + t + " order by id");
                // Row 1 renamed, row 2 gone, row 3 with NULL name, row 4 new.
                Assert.Equal("ALPHA||delta|", Names(back));
                back.MoveFirst();
                Assert.True(IDL.IsNull(back.Get("amount")));
                back.MoveLast();
                Assert.Equal(new DateTime(2021, 1, 2, 3, 4, 5), back.Get("born").dateValue());

                c.BeginTrans();
                c.Execute("delete from " + t);
                // All three rows are deleted inside the transaction; the rollback brings them
                // back, so three rows are read again.
                Assert.Equal(3, c.RecordsAffected());
                c.RollbackTrans();
                Assert.Equal(3, Read(c, "select id from " + t).RecordCount());
            }
            finally { c.Execute("drop table " + t); c.Close(); }
        }

        // An update in a transaction of its own that fails partway (a key already there, after a changed row) writes nothing
        [Theory, InlineData(Pg), InlineData(My), InlineData(Lite)]
        public void RowSet_FailedAcceptChangesWritesNothing(string db)
        {
            IDConnection c = Open(db);
            string t = Scratch(c, "fail_" + db);
            try
            {
                IDCachedRowSet rs = Read(c, "select id, name, amount, born from " + t + " order by id");
                // Row 1 is changed first, then an inserted row reuses id 2, a key the table
                // already has, so the write fails after the update.
                rs.Set("name", new IDVariant("ALPHA"));
                rs.moveToInsertRow();
                rs.Set("id", new IDVariant(2L));
                rs.insertRow();
                rs.moveToCurrentRow();
                c.TransactionIsolation = 8; // the update runs in a transaction of its own
                Assert.ThrowsAny<Exception>(() => rs.acceptChanges(c));
                // Names are the originals: the update of row 1 was undone along with the failing
                // insert.
                Assert.Equal("alpha|it's ?||", Names(Read(c, "select name from " + t + " order by id")));
            }
            finally { c.Execute("drop table " + t); c.Close(); }
        }

        // The same connection API against the remote-database service stand-in
        [Fact]
        public void Remote_ConnectionRunsThroughTheService()
        {
            const string pwd = "remote-test";
            IDConnection local = Open(Pg);
            string t = Scratch(local, "remote");
            var crypter = new SimpleCrypter();
            using (var svc = new stubs.RemoteDbStandIn(s => crypter.Decrypt(pwd, s),
                       (cs, u, p, type) => new Npgsql.NpgsqlConnection(cs + ";Username=" + u + ";Password=" + p)))
            {
                try
                {
                    IDConnection c = new IDConnection();
                    // SetRemote comes before Open, so Open and every later call go through the
                    // service at svc.Url.
                    c.SetRemote(svc.Url, pwd);
                    Assert.True(c.Open("Host=127.0.0.1;Port=5432;Database=obrivia", "obrivia", "obrivia", Glb.DBT_POSTG8));
                    c.Execute("update " + t + " set name = 'beta' where id = 2");
                    // The update made through the service is visible on the next read through it.
                    IDCachedRowSet rs = Read(c, "select id, name from " + t + " order by id");
                    Assert.Equal("alpha|beta||", Names(rs));
                    rs.MoveFirst();
                    rs.Set("name", new IDVariant("first"));
                    rs.acceptChanges(c);
                    rs.Close();
                    c.Close();
                    // The plain local connection sees both changes, so the service wrote to the
                    // same table.
                    Assert.Equal("first|beta||", Names(Read(local, "select name from " + t + " order by id")));
                    // Calls records the operations the service received; opening must have
                    // produced Init.
                    Assert.Contains("Init", svc.Calls);
                }
                finally { local.Execute("drop table " + t); local.Close(); }
            }
        }

        // A schema read inside a transaction leaves the transaction open: what it wrote is committed
        [Fact]
        public void Schema_ReadInsideATransactionKeepsIt()
        {
            IDConnection c = Open(Pg);
            string t = Scratch(c, "schema");
            try
            {
                // An insert, a schema read and the commit run in that order in one transaction;
                // four rows after the commit show the schema read neither closed nor rolled back
                // the transaction.
                c.BeginTrans();
                c.Execute("insert into " + t + " (id) values (4)");
                Assert.NotNull(c.GetSchema(null, t));
                c.CommitTrans();
                Assert.Equal(4, Read(c, "select id from " + t).RecordCount());
            }
            finally { c.Execute("drop table " + t); c.Close(); }
        }

        // A blob set from a written stream holds the bytes written, not the stream's spare capacity
        [Fact]
        public void RowSet_BlobFromStreamKeepsItsBytes()
        {
            // A DataTable with one empty byte[] cell feeds populate, so this row set needs no
            // database.
            var dt = new System.Data.DataTable();
            dt.Columns.Add("data", typeof(byte[]));
            dt.Rows.Add(new byte[0]);
            var rs = new IDCachedRowSet(); rs.populate(dt); rs.MoveFirst();
            // The stream is written and not rewound; the cell must hold exactly the three written
            // bytes.
            var ms = new MemoryStream();
            ms.Write(new byte[] { 1, 2, 3 }, 0, 3);
            rs.updateBinaryStream(1, ms);
            Assert.Equal(new byte[] { 1, 2, 3 }, rs.Get(1).Value);
        }

        /// <summary>
        /// One table ITEMS with fields ID, NAME, QTY; field 0 is the identity, so each TblAddNew on
        /// cursor 0 numbers the row 1, 2, 3 and only NAME and QTY are set from the row data.
        /// </summary>
        static IMDBObj Imdb(params object[][] rows)
        {
            IMDBObj m = new IMDBObj();
            m.set_DBSize(1);
            m.set_TblCode(0, "ITEMS");
            m.set_TblNumField(0, 3);
            m.set_FldCode(0, 0, "ID");
            m.set_FldCode(0, 1, "NAME");
            m.set_FldCode(0, 2, "QTY");
            m.set_TblIdentityField(0, 0);
            foreach (object[] r in rows)
            {
                m.TblAddNew(0, 0);
                m.set_Value(0, 1, 0, IDVariant.convertObject(r[0]));
                m.set_Value(0, 2, 0, IDVariant.convertObject(r[1]));
            }
            return m;
        }

        /// <summary>
        /// Walks cursor cur from the first row to Eof, joining field fld with bars; moving this
        /// cursor leaves the others where they were.
        /// </summary>
        static string Column(IMDBObj m, int fld, int cur)
        {
            string s = "";
            for (m.TblMoveFirst(0, cur); !m.Eof(0, cur); m.TblMoveNext(0, cur)) s += m.Value(0, fld, cur).stringValue() + "|";
            return s;
        }

        // IMDB tables add rows (identity), keep cursors apart, sort, filter and find rows by bookmark
        [Fact]
        public void Imdb_AddSortFilterCursors()
        {
            // Rows b/20, a/30, c/10 get IDs 1, 2, 3 in insertion order.
            IMDBObj m = Imdb(new object[] { "b", 20L }, new object[] { "a", 30L }, new object[] { "c", 10L });
            Assert.Equal(3, m.TblNumRows(0));
            Assert.Equal(0, m.TblByCode("ITEMS", null));
            Assert.Equal(2, m.FldByCode(0, "QTY"));
            Assert.Equal("1|2|3|", Column(m, 0, 0));

            // Cursor 1 stops on the second row (a) and its bookmark is kept; cursor 2 goes to the
            // last row (c).
            m.TblMoveFirst(0, 1);
            m.TblMoveNext(0, 1);
            int bm = m.GetRowBookMark(0, 1);
            m.TblMoveLast(0, 2);
            Assert.Equal("a", m.Value(0, 1, 1).stringValue());
            Assert.Equal("c", m.Value(0, 1, 2).stringValue());

            // Sorting needs the three calls in order: init, add NAME as a key (true gives
            // ascending here), start.
            m.TblInitSort(0);
            m.TblSortBy(0, 1, true);
            m.TblStartSort(0);
            Assert.Equal("a|b|c|", Column(m, 1, 0));
            Assert.Equal("a", m.Value(0, 1, 1).stringValue()); // a cursor stays on its row
            // Cursor 3 leaves the last row and jumps back by bookmark to row a, whose QTY is 30.
            m.TblMoveLast(0, 3);
            Assert.True(m.TblGoToAbsoluteRow(0, 3, bm));
            Assert.Equal(30, m.Value(0, 2, 3).intValue());

            // Filtering on QTY hides rows: the cursor walk and TblNumRows both see only what
            // passes, in the current sort order.
            m.TblFilter(0, new ArrayList { 2 }, new ArrayList { new IDVariant(">20") }, 0, true, null);
            Assert.Equal("a|b|", Column(m, 1, 0));
            Assert.Equal(2, m.TblNumRows(0));
            // A new row gets ID 4, continuing after the highest identity while the filter is on.
            m.TblAddNew(0, 0);
            Assert.Equal(4, m.Value(0, 0, 0).intValue());
        }

        // IMDB sort by several fields and directions; filter by equality and by QBE alternatives; delete moves cursors on
        [Fact]
        public void Imdb_SortKeysFilterRulesAndDelete()
        {
            // Rows x/2, y/1, x/1, y/2 get IDs 1 to 4.
            IMDBObj m = Imdb(new object[] { "x", 2L }, new object[] { "y", 1L }, new object[] { "x", 1L }, new object[] { "y", 2L });
            m.TblInitSort(0);
            // NAME descending then QTY ascending: y/1 (2), y/2 (4), x/1 (3), x/2 (1), hence
            // "2|4|3|1|".
            m.TblSortBy(0, 1, false);
            m.TblSortBy(0, 2, true);
            m.TblStartSort(0);
            Assert.Equal("2|4|3|1|", Column(m, 0, 0));
            m.TblInitSort(0);
            m.TblStartSort(0);
            Assert.Equal("1|2|3|4|", Column(m, 0, 0)); // no sort fields: insertion order

            IMDBObj eq = Imdb(new object[] { "x", 2L }, new object[] { "y", 1L }, new object[] { "x", 1L });
            // With the flag false the values match by equality, on every listed field: only ID 3
            // is both x and 1.
            eq.TblFilter(0, new ArrayList { 1, 2 }, new ArrayList { new IDVariant("x"), new IDVariant(1L) }, 0, false, null);
            Assert.Equal("3|", Column(eq, 0, 0));

            IMDBObj qbe = Imdb(new object[] { "anna", 1L }, new object[] { "bruno", 1L }, new object[] { "carla", 1L });
            // With the flag true the value is read as a pattern: ; separates alternatives and * is
            // a wildcard, so anna and carla pass.
            qbe.TblFilter(0, new ArrayList { 1 }, new ArrayList { new IDVariant("an*;carla") }, 0, true, null);
            Assert.Equal("anna|carla|", Column(qbe, 1, 0));

            // Both cursors start on anna; deleting it through cursor 0 moves cursor 1 on to carla.
            qbe.TblMoveFirst(0, 0);
            qbe.TblMoveFirst(0, 1);
            qbe.TblDelete(0, 0);
            Assert.Equal("carla", qbe.Value(0, 1, 1).stringValue());
            // Deleting the last row leaves both cursors at Eof and the table empty.
            qbe.TblDelete(0, 1);
            Assert.True(qbe.Eof(0, 0) && qbe.Eof(0, 1));
            Assert.Equal(0, qbe.TblNumRows(0));
        }

        // IDMailer hands the message to the SMTP relay it is pointed at
        [Fact]
        public void Mail_ReachesTheRelay()
        {
            using (var smtp = new Stubs.SmtpStandIn())
            {
                string att = Path.GetTempFileName();
                File.WriteAllText(att, "attached text");
                IDMailer mail = new IDMailer();
                // The relay is given as host:port with no user or password.
                mail.SetRelayServer("127.0.0.1:" + smtp.Port, "", "");
                mail.FromAddress = "app@example.org";
                mail.AddToAddress("user@example.org");
                mail.AddReplyToAddress("help@example.org");
                mail.AddAttachment(att);
                mail.Subject = "Order 42";
                mail.Body = "Your order has shipped.";
                mail.SendMail();
                // The attachment is removed right after SendMail; the later check of its name
                // reads what the relay recorded.
                File.Delete(att);

                // Single fails unless exactly one message arrived.
                Stubs.SmtpMessage msg = smtp.Messages.Single();
                Assert.Equal("app@example.org", msg.From);
                // The envelope recipients hold the To address only; Reply-To appears just as a
                // header in the data.
                Assert.Equal(new[] { "user@example.org" }, msg.To);
                Assert.Contains("Subject: Order 42", msg.Data);
                Assert.Contains("Reply-To: help@example.org", msg.Data);
                Assert.Contains("Your order has shipped.", msg.Data);
                Assert.Contains(Path.GetFileName(att), msg.Data);
            }
        }

        // XMLDoc saves and loads files in XML and JSON; VBFiles writes, lists and reads files
        [Fact]
        public void Files_XmlJsonAndVBFiles()
        {
            // A fresh directory name per run keeps runs apart; the finally block removes it with
            // its contents.
            string dir = Path.Combine(Path.GetTempPath(), "ct_files_" + Guid.NewGuid().ToString("N"));
            Assert.True(VBFiles.MkDir(new IDVariant(dir)));
            try
            {
                XMLDoc doc = new XMLDoc();
                // Root element order with an attribute and two text children both named line, one
                // holding an ampersand.
                XMLNode root = doc.AddNewElement("order");
                root.SetAttribute("id", "42");
                root.AddTextNode("line", "pen");
                root.AddTextNode("line", "ink & paper");
                doc.Save(Path.Combine(dir, "o.xml"));
                // The same document saved a second time as JSON.
                doc.Save(Path.Combine(dir, "o.json"), XMLDoc.FT_JSON);

                XMLDoc x = new XMLDoc();
                x.Load(Path.Combine(dir, "o.xml"));
                Assert.Equal("42", x.GetRootNode().GetAttribute("id"));
                Assert.Equal(2, x.GetRootNode().SelectNodes("line").Count());
                // line[2] counts from 1, so it selects the second line, its ampersand restored on
                // load.
                Assert.Equal("ink & paper", x.GetRootNode().SelectSingleNode("line[2]").Value());

                XMLDoc j = new XMLDoc();
                j.Load(Path.Combine(dir, "o.json"), XMLDoc.FT_JSON);
                Assert.Equal("42", j.GetRootNode().GetAttribute("id"));
                // Loading the JSON and saving it again gives the same text the original document
                // saved.
                Assert.Equal(doc.SaveToString(XMLDoc.FT_JSON), j.SaveToString(XMLDoc.FT_JSON));

                XMLDoc s = new XMLDoc();
                // The input escapes a quote inside s and has an array l; the saved text is
                // compared character for character, spacing included.
                Assert.True(s.LoadFromString("{\"a\": {\"n\": 1.5, \"s\": \"x\\\"y\", \"l\": [1, 2]}}"));
                Assert.Equal("a", s.GetRootNode().Name());
                Assert.Equal("{ \"a\": {\"n\": 1.5, \"s\": \"x\\\"y\", \"l\": [ 1, 2 ] }}", s.SaveToString(XMLDoc.FT_JSON));
                // Mismatched tags make LoadFromString return false rather than throw.
                Assert.False(new XMLDoc().LoadFromString("<a><b></a>"));

                VBFiles f = new VBFiles();
                // FreeFile hands out a number that the following Open, WriteLine and Close calls
                // use to name the file.
                IDVariant n = f.FreeFile();
                string txt = Path.Combine(dir, "notes.txt");
                f.OpenForOutput(new IDVariant(txt), n);
                f.WriteLine(n, new IDVariant("uno"));
                f.WriteLine(n, new IDVariant("due è"));
                f.Close(n);
                // The extra true appends, so "tre" follows the two earlier lines instead of
                // replacing them.
                f.OpenForOutput(new IDVariant(txt), n = f.FreeFile(), true);
                f.WriteLine(n, new IDVariant("tre"));
                f.Close(n);
                f.OpenForInput(new IDVariant(txt), n = f.FreeFile());
                string read = "";
                while (!f.EOF(n)) read += f.ReadLine(n).stringValue() + "|";
                f.Close(n);
                Assert.Equal("uno|due è|tre|", read);

                // Dir with a pattern returns the first match; Dir with no argument continues that
                // listing and gives empty text when nothing is left.
                Assert.Equal("notes.txt", f.Dir(new IDVariant(dir + "/*.txt")).stringValue());
                Assert.Equal("", f.Dir().stringValue());
                // The extension is the text after the last dot, without the dot.
                Assert.Equal("json", VBFiles.FileExt(new IDVariant("o.x.json")).stringValue());
                // After the rename the old name no longer exists, and Kill deletes the renamed
                // file.
                Assert.True(VBFiles.Rename(new IDVariant(txt), new IDVariant(txt + ".bak")));
                Assert.False(VBFiles.FileExists(new IDVariant(txt)));
                Assert.True(VBFiles.Kill(new IDVariant(txt + ".bak")));
            }
            finally { Directory.Delete(dir, true); }
        }

        // A JSON array of one plain item is saved back as an array
        [Fact]
        public void Json_OneItemArrayStaysAnArray()
        {
            XMLDoc x = new XMLDoc();
            // Arrays of a single item, numeric or string, keep their brackets when saved.
            Assert.True(x.LoadFromString("{\"a\": {\"l\": [1], \"s\": [\"x\"]}}"));
            Assert.Equal("{ \"a\": {\"l\": [ 1 ], \"s\": [ \"x\" ] }}", x.SaveToString(XMLDoc.FT_JSON));
            // The same holds when the array sits directly in the root object.
            Assert.True(x.LoadFromString("{\"l\": [\"x\"]}"));
            Assert.Equal("{\"l\": [ \"x\" ] }", x.SaveToString(XMLDoc.FT_JSON));
        }

        // A debug session's snapshot, saved and loaded, saves again to the same XML
        [Fact]
        public void Dtt_SnapshotSavesAndLoads()
        {
            string f1 = Path.GetTempFileName(), f2 = Path.GetTempFileName();
            try
            {
                // The engine is set up as started, at statement level and with verbose messages,
                // before requests are added.
                DTTEngine dtt = new DTTEngine { Level = DTTEngine.LEV_STATEM, MsgLevel = DTTEngine.DTTMSG_VERB, DTTStarted = true, Name = "session 1" };
                // Each of the two requests gets a name, one warning message with value 10 times r,
                // and a token, then is closed with EndRequest.
                for (int r = 1; r <= 2; r++)
                {
                    dtt.AddRequest(null);
                    dtt.SetRequestName("Req" + r, "request " + r, 50);
                    dtt.AddMsg(DTTEngine.DTTMSG_WARN, "G" + r, 7, "Panel" + r, "rows read", new IDVariant(10L * r));
                    dtt.AddMsgToken("T" + r, "token", "v" + r);
                    dtt.EndRequest();
                }
                // TakeSnapshot writes to FixedDebugFile, here f1.
                dtt.FixedDebugFile = f1;
                dtt.TakeSnapshot(false, true);
                string xml = File.ReadAllText(f1);
                Assert.Contains("Req2", xml);
                Assert.Contains("rows read", xml);

                // A second engine loads f1 and saves to f2; the two files must match exactly, so
                // the session name, requests and messages survive the load.
                DTTEngine back = new DTTEngine { FixedDebugFile = f2 };
                back.LoadSnapshot(f1);
                Assert.Equal("session 1", back.Name);
                back.TakeSnapshot(false, true);
                Assert.Equal(xml, File.ReadAllText(f2));
            }
            finally { File.Delete(f1); File.Delete(f2); }
        }

        // IDVariant conversions: numbers from text in either notation, dates as day counts, back to text
        [Fact]
        public void Variant_Conversions()
        {
            // Both notations are read: dot-thousands with comma decimals and the reverse; a lone
            // comma is taken as the decimal separator.
            Assert.Equal(1234.5, new IDVariant("1.234,5", IDVariant.FLOAT).Value);
            Assert.Equal(1234.5, new IDVariant("1,234.5", IDVariant.FLOAT).Value);
            Assert.Equal(1.5, new IDVariant("1,5", IDVariant.FLOAT).Value);
            Assert.Equal(1234567L, new IDVariant("1.234.567", IDVariant.INTEGER).Value);
            // Text with decimals gives an integer cut toward zero: -2.9 becomes -2.
            Assert.Equal(-2L, new IDVariant("-2.9", IDVariant.INTEGER).Value);
            Assert.Equal(12.25m, new IDVariant("12.25", IDVariant.DECIMAL).Value);
            // Text that is not a number yields a NULL variant instead of an exception.
            Assert.Equal(IDVariant.NULL, new IDVariant("abc", IDVariant.INTEGER).Type);
            Assert.Equal(IDVariant.NULL, new IDVariant("abc", IDVariant.DECIMAL).Type);

            // Dates count days: 1970-01-01 is day 25569 and noon adds 0.5; intValue at 23:00 still
            // gives 25569, so the time part is cut, not rounded.
            Assert.Equal(25569.5, new IDVariant(new DateTime(1970, 1, 1, 12, 0, 0)).dblValue());
            Assert.Equal(25569, new IDVariant(new DateTime(1970, 1, 1, 23, 0, 0)).intValue());
            Assert.Equal(new DateTime(1970, 1, 2), new IDVariant(25570L).dateValue());
            // A fraction of .75 is three quarters of a day, 18:00.
            Assert.Equal(new DateTime(1970, 1, 1, 18, 0, 0), new IDVariant(25569.75).dateValue());
            // Text dates are read day first.
            Assert.Equal(new DateTime(2020, 10, 15, 10, 30, 0), new IDVariant("15/10/2020 10:30").dateValue());

            // Doubles print without trailing zeros; a date prints its time only when it has one,
            // as hh:mm.
            Assert.Equal("2.5", new IDVariant(2.50).stringValue());
            Assert.Equal("3", new IDVariant(3.0).stringValue());
            Assert.Equal("1234.56", new IDVariant(1234.56m).stringValue());
            Assert.Equal("-7", new IDVariant(-7L).stringValue());
            Assert.Equal("15/10/2020", new IDVariant(new DateTime(2020, 10, 15)).stringValue());
            Assert.Equal("15/10/2020 14:30", new IDVariant(new DateTime(2020, 10, 15, 14, 30, 0)).stringValue());
            Assert.Equal("14:30", IDL.ToTime(new IDVariant(14L), new IDVariant(30L), new IDVariant(0L)).stringValue());
            // A blob turns into this text and the same text read as BLOB gives the bytes back.
            Assert.Equal("AQID", new IDVariant(new byte[] { 1, 2, 3 }).stringValue());
            Assert.Equal(new byte[] { 1, 2, 3 }, new IDVariant("AQID", IDVariant.BLOB).Value);

            Assert.True(new IDVariant(true).booleanValue() && new IDVariant("1").isTrue() && new IDVariant(0L).isFalse());
            Assert.Equal(IDVariant.INTEGER, IDVariant.convertObject((short)4).Type);
            // A Guid converts to a STRING variant and DBNull to NULL.
            Assert.Equal(IDVariant.STRING, IDVariant.convertObject(Guid.Empty).Type);
            Assert.Equal(IDVariant.NULL, IDVariant.convertObject(DBNull.Value).Type);
        }

        // IDVariant comparisons: across numeric types, dates, strings, NULLs
        [Fact]
        public void Variant_Comparisons()
        {
            // Different numeric types compare by value: 2 is below 2.5, and 10.25 above 10.2.
            Assert.True(new IDVariant(2L).CompareTo(new IDVariant(2.5)) < 0);
            Assert.True(new IDVariant(10.25m).CompareTo(new IDVariant(10.2)) > 0);
            Assert.True(new IDVariant("10", IDVariant.INTEGER).Equals(new IDVariant(10L)));
            // Date comparison includes the time part.
            Assert.True(new IDVariant(new DateTime(2020, 1, 2)).CompareTo(new IDVariant(new DateTime(2020, 1, 1, 23, 0, 0))) > 0);
            Assert.True(new IDVariant("abc").CompareTo(new IDVariant("abd")) < 0);
            Assert.Equal(0, new IDVariant("ABC").CompareToIgnoreCase(new IDVariant("abc")));
            // Two NULLs are equal, but NULL equals neither an empty string nor zero.
            Assert.True(new IDVariant().Equals(new IDVariant()));
            Assert.False(new IDVariant().Equals(new IDVariant("")));
            Assert.False(new IDVariant(0L).Equals(new IDVariant()));
            // Byte arrays compare by content.
            Assert.True(new IDVariant(new byte[] { 1, 2 }).Equals(new IDVariant(new byte[] { 1, 2 })));
            Assert.False(new IDVariant(new byte[] { 1, 2 }).Equals(new IDVariant(new byte[] { 1, 3 })));
        }

        static IDVariant V(object o) { return IDVariant.convertObject(o); }
        /// <summary>
        /// Hour, minute and second default to 0, so D with three arguments is midnight.
        /// </summary>
        static IDVariant D(int y, int m, int d, int h = 0, int n = 0, int s = 0) { return new IDVariant(new DateTime(y, m, d, h, n, s)); }

        // IDL dates: building with carry-over, adding units, differences, parts, ISO text, parsing
        [Fact]
        public void Idl_Dates()
        {
            // Out-of-range parts carry over: month 14 of 2023 is February 2024, 29 February 2023
            // is 1 March, 32 December is 1 January.
            Assert.Equal(D(2024, 2, 1), IDL.ToDate(V(2023), V(14), V(1)));
            Assert.Equal(D(2023, 3, 1), IDL.ToDate(V(2023), V(2), V(29)));
            Assert.Equal(D(2024, 1, 1), IDL.ToDate(V(2023), V(12), V(32)));
            // Adding a month to 31 January 2020 clamps to the last day of February, which is 29 in
            // a leap year; a quarter from 30 January lands on 30 April.
            Assert.Equal(D(2020, 2, 29), IDL.DateAdd(V("m"), V(1), D(2020, 1, 31)));
            Assert.Equal(D(2021, 4, 30), IDL.DateAdd(V("q"), V(1), D(2021, 1, 30)));
            // "ww" adds weeks and "n" minutes: 90 minutes is 01:30.
            Assert.Equal(D(2020, 1, 15), IDL.DateAdd(V("ww"), V(2), D(2020, 1, 1)));
            Assert.Equal(D(2020, 1, 1, 1, 30), IDL.DateAdd(V("n"), V(90), D(2020, 1, 1)));
            // A number added to a date counts days, so 1.5 adds 36 hours; subtracting two dates
            // gives days as a double.
            Assert.Equal(D(2020, 1, 2, 12, 0), IDL.Add(D(2020, 1, 1), V(1.5)));
            Assert.Equal(D(2019, 12, 31), IDL.Sub(D(2020, 1, 1), V(1L)));
            Assert.Equal(1.5, IDL.Sub(D(2020, 1, 2, 12, 0), D(2020, 1, 1)).dblValue());
            // WeekDay numbers Sunday as 1.
            Assert.Equal(1, IDL.WeekDay(D(2023, 10, 15)).intValue()); // a Sunday
            // 2020 is a leap year, so 31 December is day 366.
            Assert.Equal(366, IDL.YearDay(D(2020, 12, 31)).intValue());
            Assert.Equal(D(2020, 10, 15), IDL.GetDate(D(2020, 10, 15, 11, 18, 5)));
            Assert.Equal(IDL.ToTime(V(11), V(18), V(5)), IDL.GetTime(D(1999, 1, 1, 11, 18, 5)));
            // Hour 25 wraps round to 01:00.
            Assert.Equal(IDL.ToTime(V(1), V(0), V(0)), IDL.ToTime(V(25), V(0), V(0)));

            IDVariant local = D(2010, 10, 15, 11, 18);
            // The ISO text ends in Z and, read back, gives the same local value.
            Assert.Equal(local, IDL.ISOStringToDate(IDL.DateToISOString(local)));
            Assert.EndsWith("Z", IDL.DateToISOString(local).stringValue());

            // Slash dates are read day first; the ISO form and an explicit mm/dd/yyyy mask give
            // the same date.
            Assert.Equal(D(2020, 3, 2), IDL.ToDateTime(V("2/3/2020")));
            Assert.Equal(D(2020, 3, 2), IDL.ToDateTime(V("2020-03-02")));
            Assert.Equal(D(2020, 3, 2), IDL.ToDateTime(V("03/02/2020"), V("mm/dd/yyyy")));
            Assert.Equal(D(2020, 3, 2, 7, 5, 9), IDL.ToDateTime(V("02/03/2020 07:05:09")));
            // Time-only text yields a time value; text that is not a date yields NULL.
            Assert.Equal(IDL.ToTime(V(0), V(0), V(0)), IDL.ToDateTime(V("00:00")));
            Assert.True(IDL.IsNull(IDL.ToDateTime(V("not a date"))));
            // 31 February does not exist, so IsDate is false.
            Assert.False(IDL.IsDate(V("31/02/2020")));
        }

        // IDL formats: number masks and separators, date masks, number to and from text
        [Fact]
        public void Idl_Formats()
        {
            // Without separators given, the mask prints comma thousands and a dot decimal.
            Assert.Equal("1,234.50", IDL.Format(V(1234.5m), V("#,##0.00")).stringValue());
            // The fourth and fifth arguments here make comma the decimal separator and dot the
            // thousands separator.
            Assert.Equal("1.234,50", IDL.Format(V(1234.5), V("#,##0.00"), null, V(","), V(".")).stringValue());
            Assert.Equal("0042", IDL.Format(V(42L), V("0000")).stringValue());
            // % is printed after the value; 12.5 is not multiplied by 100.
            Assert.Equal("12.5%", IDL.Format(V(12.5), V("0.0%")).stringValue());
            // Text input is read as a number and rounded to the mask: .567 becomes .57.
            Assert.Equal("1,234.57", IDL.Format(V("1234.567"), V("#,##0.00")).stringValue());
            Assert.Equal("15/10/2020 14:05", IDL.Format(D(2020, 10, 15, 14, 5), V("dd/mm/yyyy hh:nn")).stringValue());
            Assert.Equal("2020-10", IDL.Format(D(2020, 10, 15), V("yyyy-mm")).stringValue());
            // The last argument picks the culture used for month names.
            Assert.Equal("October", IDL.Format(D(2020, 10, 15), V("mmmm"), null, null, null, V("en-US")).stringValue());
            Assert.Equal("ottobre", IDL.Format(D(2020, 10, 15), V("mmmm"), null, null, null, V("it-IT")).stringValue());
            // An empty mask returns the value unchanged.
            Assert.Equal("abc", IDL.Format(V("abc"), V("")).stringValue());

            // With null the default separators are dot for thousands and comma for decimals; the
            // next call passes dot decimal and comma thousands.
            Assert.Equal("1.234,5", IDL.NumberToString(V(1234.5), null).stringValue());
            Assert.Equal("1,234,567", IDL.NumberToString(V(1234567L), null, V("."), V(",")).stringValue());
            Assert.Equal(1234.5, IDL.StringToNumber(V("1.234,5"), null).dblValue());
            Assert.Equal(1234.5, IDL.StringToNumber(V("1,234.5"), null, V("."), V(",")).dblValue());
            // Text that does not parse yields NULL.
            Assert.True(IDL.IsNull(IDL.StringToNumber(V("x1"), null)));

            // |1, |2, |3 are replaced by the following arguments in order.
            Assert.Equal("A", IDL.FormatMessage(V("|1"), V("A")).stringValue());
            Assert.Equal("a-b-c", IDL.FormatMessage(V("|1-|2-|3"), V("a"), V("b"), V("c")).stringValue());
            // Halves round away from zero: 1.25 to 1.3, -2.5 to -3, decimal 2.5 to 3.
            Assert.Equal(1.3, IDL.Round(V(1.25), V(1)).dblValue());
            Assert.Equal(-3.0, IDL.Round(V(-2.5), V(0)).dblValue());
            Assert.Equal(3m, IDL.Round(V(2.5m), V(0)).decValue());
            // Negative digits round to the left of the point: 1234 to hundreds is 1200.
            Assert.Equal(1200.0, IDL.Round(V(1234L), V(-2)).dblValue());
            // Trunc cuts without rounding: 1234.56 to one digit is 1234.5.
            Assert.Equal(1234.5, IDL.Trunc(V(1234.56), V(1)).dblValue());
        }

        // IDL strings: 1-based positions, clipping, padding
        [Fact]
        public void Idl_Strings()
        {
            IDVariant s = V("abcdef");
            // Positions count from 1: start 3, length 2 gives "cd"; a start past the end gives
            // empty text.
            Assert.Equal("cd", IDL.SubStr(s, V(3), V(2)).stringValue());
            Assert.Equal("", IDL.SubStr(s, V(9), V(2)).stringValue());
            Assert.Equal("ab", IDL.Left(s, V(2)).stringValue());
            Assert.Equal("ef", IDL.Right(s, V(2)).stringValue());
            // Asking for more characters than the string has returns the whole string.
            Assert.Equal("abcdef", IDL.Right(s, V(10)).stringValue());
            // Find returns a 1-based position, 0 when absent; with a start of 3 the b found is the
            // one at 5.
            Assert.Equal(3, IDL.Find(s, V("c")).intValue());
            Assert.Equal(0, IDL.Find(s, V("z")).intValue());
            Assert.Equal(5, IDL.Find(V("abcabc"), V("b"), V(3)).intValue());
            // ReverseFind returns the position of the last match: the second dot, at 4.
            Assert.Equal(4, IDL.ReverseFind(V("a.b.c"), V(".")).intValue());
            // true pads on the left with the given character; an empty fill character pads with
            // spaces, here on the right.
            Assert.Equal("00042", IDL.FillLR(V("42"), V(5), V("0"), true).stringValue());
            Assert.Equal("42   ", IDL.FillLR(V("42"), V(5), V(""), false).stringValue());
            // Whitespace trimming includes tabs and newlines; the two flags choose the left and
            // right ends.
            Assert.Equal("a b", IDL.Trim(V(" \ta b \n"), true, true).stringValue());
            Assert.Equal("x ", IDL.Trim(V("  x "), true, false).stringValue());
            // The expected result repeats only the first character of "ab", three times.
            Assert.Equal("aaa", IDL.Replicate(V("ab"), V(3)).stringValue());
            // CHR and ASCII map code 233 and the character both ways.
            Assert.Equal("é", IDL.CHR(V(233)).stringValue());
            Assert.Equal(233, IDL.ASCII(V("é")).intValue());
            // % matches any run of characters, as in SQL LIKE.
            Assert.True(IDL.Like(V("Rossi"), V("R%i")));
        }
    }
}
