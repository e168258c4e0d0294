/*
 * Exercises the example's Order, OrderLine, Product and Contact documents end to end, against one
 * database and a running site. xUnit builds a fresh instance per test, so the constructor and
 * Dispose bracket each test. The constructor opens a direct connection and notes the highest sync
 * row id. Dispose deletes orders whose customer starts with "doctests" and the sync rows written
 * since, so scratch rows must use that prefix. In-process tests build an application object with
 * NewApp and go through the Set and Get helpers. HTTP tests post forms scraped by Inputs and Post,
 * or send JSON, SYNC packets and OAuth requests; Rows flattens query results so assertions compare
 * plain strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using com.obrivia;
using com.obrivia.doc;
using com.obrivia.ids;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// The documents of the example (src/Documents.cs: Order with its Lines, OrderLine,
    /// Product, Contact): loaded and saved in-process through the example's application object and over HTTP
    /// (the panel over the Order collection), the REST web API, a SYNC request, a
    /// Contact kept by an OData service (stubs/ODataStandIn.cs) after the OAuth callback.
    /// Scratch orders have a customer starting with "doctests" and are removed.
    /// </summary>
    [Collection("site")]
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// The same database the application object is pointed at in NewApp, so rows the documents
        /// write are visible to Rows and removed by Dispose.
        /// </summary>
        const string Pg = "Host=127.0.0.1;Port=5432;Database=obrivia;Username=obrivia;Password=obrivia";
        /// <summary>
        /// Shared across the "site" collection, whose tests xUnit does not run in parallel; it
        /// hands out browsers bound to the running site.
        /// </summary>
        readonly SiteFixture site;
        /// <summary>
        /// A connection of the test's own, used to check and clean rows independently of the
        /// documents under test.
        /// </summary>
        readonly IDConnection db = new IDConnection();
        /// <summary>
        /// Highest zz_sync id when the test began, kept as text so Dispose can append it to its
        /// delete statement.
        /// </summary>
        readonly string syncFrom;

        public DocumentTests(SiteFixture site)
        {
            this.site = site;
            // Opened here and closed in Dispose, so every test has a live connection for Rows and
            // Execute.
            db.Open(Pg, "", "", Glb.DBT_POSTG8);
            // Taken before the test body runs, so every sync row with a higher id was recorded by
            // this test's saves.
            syncFrom = Rows("select max(id) from zz_sync");
        }

        public void Dispose()
        {
            // Child order lines are not deleted here; tests that insert lines through documents
            // delete them or rely on their order being deleted.
            db.Execute("delete from orders where customer like 'doctests%'");
            db.Execute("delete from zz_sync where id > " + syncFrom); // the variations this test's saves recorded
            // Closes the connection opened in the constructor; the argument is passed through as
            // the library expects.
            db.Close(true);
        }

        /// <summary>
        /// The compiler fills the file path of this source at the call site, so the default example
        /// folder is found relative to the tests folder, not to the working directory.
        /// </summary>
        static string SourceDir([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

        /// <summary>The example's application object (example.App, from the site's bin/), on the example database.</summary>
        internal static WebEntryPoint NewApp()
        {
            // EXAMPLE_DIR wins when set; otherwise the example folder is taken as a sibling of
            // this source file's folder.
            string dir = Environment.GetEnvironmentVariable("EXAMPLE_DIR") ?? Path.Combine(SourceDir(), "..", "example");
            Assembly a = Assembly.LoadFrom(Path.GetFullPath(Path.Combine(dir, "bin", "example.dll")));
            // The type is created by name through reflection, so a missing example.App gives a
            // null type and fails here.
            WebEntryPoint w = (WebEntryPoint)Activator.CreateInstance(a.GetType("example.App"));
            // Points the application's ExampleDB object at the test database before any document
            // is created from it.
            w.GetDBObjByName("ExampleDB").ConnectionString = Pg;
            return w;
        }

        /// <summary>
        /// Wraps a plain CLR value in the library's variant type used by every property setter.
        /// </summary>
        static IDVariant V(object o) { return IDVariant.convertObject(o); }
        static IDVariant Get(IDDocument d, string prop) { return d.GetPropByIndex(d.GetPropertyIndex(prop)); }
        /// <summary>
        /// A null argument becomes an empty variant, which the tests use to store NULL (see NOTES
        /// at the update step and UNIT_PRICE in the serializer test).
        /// </summary>
        static void Set(IDDocument d, string prop, object v) { d.SetPropByIndex(d.GetPropertyIndex(prop), v == null ? new IDVariant() : V(v)); }
        /// <summary>
        /// Returns the error text the last validation left on the property, or null when it has
        /// none.
        /// </summary>
        static string Err(IDDocument d, string prop) { return d.GetPropError(d.GetPropertyIndex(prop)); }
        /// <summary>
        /// The collection at index 1, which these tests use as an order's lines.
        /// </summary>
        static IDCollection Lines(IDDocument order) { return order.GetCollByIndex(1); }

        /// <summary>
        /// Runs a query on the test's own connection and returns all rows as one string: fields
        /// joined by "|" and rows by ";". Two rows (1, 8) and (2, 3) give "1|8;2|3"; no rows give
        /// "", and a NULL field reads as "", as the NOTES assertions expect.
        /// </summary>
        string Rows(string sql)
        {
            IDCachedRowSet rs = db.OpenRS(sql);
            var rows = new List<string>();
            // MoveFirst is called only when the set has a row, so an empty result skips the loop
            // and yields "".
            if (!rs.EOF()) rs.MoveFirst();
            // Fields are numbered from 1, hence Range(1, count).
            for (; !rs.EOF(); rs.MoveNext())
                rows.Add(string.Join("|", Enumerable.Range(1, rs.GetNumFields()).Select(i => rs.Get(i).stringValue())));
            return string.Join(";", rows);
        }

        /// <summary>
        /// Builds a detached order line; it gets its order key only when added to an order's Lines
        /// and saved.
        /// </summary>
        static IDDocument NewLine(WebEntryPoint w, int no, int product, int qty)
        {
            IDDocument l = w.CreateDocument("OrderLine");
            // Init comes before the setters so the document starts from its defaults rather than
            // an unset state.
            l.Init();
            Set(l, "LINE_NO", no);
            Set(l, "PRODUCT_ID", product);
            Set(l, "QUANTITY", qty);
            return l;
        }

        /// <summary>
        /// Sets only the key, then loads; no Init is needed because LoadFromDB fills every property
        /// from the row.
        /// </summary>
        static IDDocument LoadOrder(WebEntryPoint w, int id)
        {
            IDDocument o = w.CreateDocument("Order");
            Set(o, "ORDER_ID", id);
            o.LoadFromDB();
            return o;
        }

        // Load by key, validate, insert with children, update, delete, all through SaveToDB
        [Fact]
        public void Order_LoadsValidatesAndSavesWithItsLines()
        {
            WebEntryPoint w = NewApp();
            // Order 2 is a sample row of the example database; its lines come back in the
            // collection's load order, checked by the product ids.
            IDDocument o2 = LoadOrder(w, 2);
            Assert.True(o2.Loaded());
            Assert.Equal("Berglunds snabbköp", Get(o2, "CUSTOMER").stringValue());
            Assert.Equal(new DateTime(2024, 3, 4), Get(o2, "ORDER_DATE").dateValue());
            // Product ids of the lines in collection order give "11,14,3" for order 2.
            Assert.Equal("11,14,3", string.Join(",", Lines(o2).GetCollection().Cast<IDDocument>().Select(l => Get(l, "PRODUCT_ID").stringValue())));

            // A new order: the customer is required (its DOError), the number comes from the database
            IDDocument o = w.CreateDocument("Order");
            // Init gives the new order its defaults; the order date then equals today, as the row
            // check after saving shows.
            o.Init();
            Lines(o).Add(NewLine(w, 1, 3, 7));
            Lines(o).Add(NewLine(w, 2, 7, 1));
            // Validation fails on the empty required customer, and SaveToDB fails for the same
            // reason without writing anything.
            Assert.False(o.Validate());
            Assert.Equal("E' necessario inserire un valore", Err(o, "CUSTOMER"));
            Assert.False(o.SaveToDB());
            Set(o, "CUSTOMER", "doctests O'Brien");
            Set(o, "NOTES", "first");
            // The assertion message shows the document's collected errors when the save fails.
            Assert.True(o.SaveToDB(), MDOInit.GetDocErrors(o));
            // The key is filled back into the document after the insert, because the number comes
            // from the database.
            int id = Get(o, "ORDER_ID").intValue();
            // The sample holds orders up to 3, so a fresh key must be above that.
            Assert.True(id > 3);
            // The apostrophe in the customer reaches the row unchanged, so the value is stored as
            // data rather than spliced into SQL.
            Assert.Equal("doctests O'Brien|" + DateTime.Today.ToString("yyyy-MM-dd") + "|first", Rows("select customer, to_char(order_date, 'YYYY-MM-DD'), notes from orders where order_id = " + id));
            // Both lines carry the new order key, so the children were written after their master
            // got its number.
            Assert.Equal(id + "|1|3|7;" + id + "|2|7|1", Rows("select order_id, line_no, product_id, quantity from order_lines where order_id = " + id + " order by line_no"));

            // Update the master (a value to NULL), update one line, delete the other
            Set(o, "NOTES", null);
            // Both references are taken before l2 is marked deleted, since the save removes it.
            IDDocument l1 = (IDDocument)Lines(o).GetCollection()[0], l2 = (IDDocument)Lines(o).GetCollection()[1];
            Set(l1, "QUANTITY", 8);
            l2.set_Deleted(true);
            Assert.True(o.SaveToDB(), MDOInit.GetDocErrors(o));
            Assert.Equal("", Rows("select notes from orders where order_id = " + id));
            Assert.Equal("1|8", Rows("select line_no, quantity from order_lines where order_id = " + id));

            // One transaction: a line the database refuses (a second line 1) leaves the master as it was
            Set(o, "NOTES", "not saved");
            // A second line numbered 1 duplicates the (ORDER_ID, LINE_NO) key already in the
            // table, so the database refuses the insert.
            Lines(o).Add(NewLine(w, 1, 11, 1));
            Assert.False(o.SaveToDB());
            Assert.Equal("", Rows("select notes from orders where order_id = " + id));
            Assert.Equal("1|8", Rows("select line_no, quantity from order_lines where order_id = " + id));

            // Delete the order and its lines
            IDDocument d = LoadOrder(w, id);
            // Each line is marked deleted before the order so that one save removes children and
            // master together.
            foreach (IDDocument l in Lines(d).GetCollection()) l.set_Deleted(true);
            d.set_Deleted(true);
            Assert.True(d.SaveToDB(), MDOInit.GetDocErrors(d));
            // Both counts in one query: 0 orders and 0 lines gives "0|0".
            Assert.Equal("0|0", Rows("select (select count(*) from orders where order_id = " + id + "), (select count(*) from order_lines where order_id = " + id + ")"));
        }

        // A collection loaded by example, a line's lookup, a duplicate saved as a new order
        [Fact]
        public void Orders_ByExampleLookupAndDuplicate()
        {
            WebEntryPoint w = NewApp();
            IDDocument qbe = w.CreateDocument("Order");
            // "B*" is an example value; the star stands for any ending, so only customers starting
            // with B match.
            Set(qbe, "CUSTOMER", "B*");
            IDCollection c = new IDCollection();
            // The true and 2 arguments ask for the orders with their lines, as the inline note
            // says; the return value is the number of documents loaded.
            Assert.Equal(1, qbe.LoadCollectionBE(c, true, 2)); // the orders, and their lines
            IDDocument b = (IDDocument)c.GetCollection()[0];
            Assert.Equal(2, Get(b, "ORDER_ID").intValue());
            Assert.Equal(3, Lines(b).Count());

            IDDocument line = (IDDocument)Lines(b).GetCollection()[0];
            // Loads the Product this line refers to through its PRODUCT_ID link.
            IDDocument product = line.GetLinkedDocument(true, "Product");
            // The expected name is read from the products table, so the check holds whatever the
            // sample names are.
            Assert.Equal(Rows("select product_name from products where product_id = 11"), Get(product, "PRODUCT_NAME").stringValue());

            IDDocument src = LoadOrder(w, 1);
            // The copy keeps order 1's lines; 9999 is passed as it stands.
            IDDocument dup = src.Duplicate(9999);
            Set(dup, "CUSTOMER", "doctests duplicate");
            // Saved as a new order: the copy gets a key of its own and its lines are inserted
            // under it.
            Assert.True(dup.SaveToDB(), MDOInit.GetDocErrors(dup));
            int id = Get(dup, "ORDER_ID").intValue();
            Assert.NotEqual(1, id);
            Assert.Equal("1|1|10;2|7|5", Rows("select line_no, product_id, quantity from order_lines where order_id = " + id + " order by line_no"));
            // Order 1's own lines are unchanged, so duplicating and saving did not move or alter
            // the source rows.
            Assert.Equal("1|1|10;2|7|5", Rows("select line_no, product_id, quantity from order_lines where order_id = 1 order by line_no"));
        }

        // The rules: validation by data class, DNA and serializer round trips
        [Fact]
        public void Validation_CatchesEachDataClass()
        {
            WebEntryPoint w = NewApp();
            IDDocument o = w.CreateDocument("Order");
            o.Init();
            // 61 characters, one over the 60 the customer's error message names.
            Set(o, "CUSTOMER", new string('x', 61));
            // A string that cannot be read as a date; the error text quotes it back in brackets.
            Set(o, "ORDER_DATE", "not a date");
            IDDocument l = NewLine(w, 1, 3, 1);
            // A quantity that is not a number, checked only later because lines wait for a valid
            // order.
            Set(l, "QUANTITY", "many");
            Lines(o).Add(l);
            Assert.False(o.Validate());
            Assert.Contains("60", Err(o, "CUSTOMER"));
            Assert.Contains("[not a date]", Err(o, "ORDER_DATE"));
            // NOTES has no error: null rather than an empty string.
            Assert.Null(Err(o, "NOTES"));
            // The lines are checked once their order is valid
            Set(o, "CUSTOMER", "doctests ok");
            Set(o, "ORDER_DATE", new DateTime(2024, 5, 1));
            // The order itself is now valid, so validation reaches the lines and fails on the
            // quantity.
            Assert.False(o.Validate());
            Assert.Contains("[many]", Err(l, "QUANTITY"));
            Set(l, "QUANTITY", 2);
            Assert.True(o.Validate(), MDOInit.GetDocErrors(o));
            // The line's check: its product must exist
            Set(l, "PRODUCT_ID", 999);
            Assert.False(o.SaveToDB());
            Assert.NotNull(Err(l, "PRODUCT_ID"));
            // The failed save inserted no order row.
            Assert.Equal("0", Rows("select count(*) from orders where customer = 'doctests ok'"));
        }

        [Fact]
        public void Dna_FindsTheDocumentAgain()
        {
            WebEntryPoint w = NewApp();
            // The second line of order 2, whose key is ORDER_ID 2 and LINE_NO 2.
            IDDocument line = (IDDocument)Lines(LoadOrder(w, 2)).GetCollection()[1];
            IDVariant dna = line.GetDNA();
            // The DNA carries the document's type and key, so a new document of the right class is
            // built and loaded from it.
            IDDocument again = w.GetFromDNA(dna, false, 0);
            Assert.Equal("OrderLine", again.GetType().Name);
            // Key, product and quantity read back as "2|2|14|4", so the document was loaded from
            // the database, not only keyed.
            Assert.Equal("2|2|14|4", string.Join("|", new[] { "ORDER_ID", "LINE_NO", "PRODUCT_ID", "QUANTITY" }.Select(p => Get(again, p).stringValue())));
            Assert.Equal("Berglunds snabbköp", Get(w.GetFromDNA(LoadOrder(w, 2).GetDNA(), false, 0), "CUSTOMER").stringValue());
        }

        [Fact]
        public void Serializer_RoundTripsXmlAndJson()
        {
            WebEntryPoint w = NewApp();
            IDDocument o = LoadOrder(w, 1);
            // Angle brackets, ampersand, double quotes, a non-ASCII letter and a newline each need
            // escaping in XML or JSON.
            Set(o, "NOTES", "a <b> & \"c\" ö\nnext");
            // A NULL unit price on the second line must come back as NULL, not as zero or an empty
            // string.
            Set((IDDocument)Lines(o).GetCollection()[1], "UNIT_PRICE", null);
            // One pass writes XML, the other passes the extra arguments that select JSON; both are
            // read back through LoadFromXML.
            foreach (bool json in new[] { false, true })
            {
                // 9999 is passed as it stands in both calls.
                string s = json ? o.SaveToXML(false, "", 9999, 1, true) : o.SaveToXML(false, "", 9999);
                IDDocument r = w.CreateDocument("Order");
                // The reader must use the same format flag as the writer.
                Assert.True(json ? r.LoadFromXML(s, false, 1, true) : r.LoadFromXML(s, false));
                foreach (string p in new[] { "ORDER_ID", "CUSTOMER", "ORDER_DATE", "NOTES" })
                    Assert.Equal(Get(o, p).stringValue(), Get(r, p).stringValue());
                Assert.Equal(2, Lines(r).Count());
                IDDocument rl = (IDDocument)Lines(r).GetCollection()[0];
                // The first line's unit price survives as the decimal 18.
                Assert.Equal(18m, Get(rl, "UNIT_PRICE").decValue());
                Assert.True(IDL.IsNull(Get((IDDocument)Lines(r).GetCollection()[1], "UNIT_PRICE")));
                // Writing the reloaded document gives the same text, so nothing is lost or
                // reordered by a round trip.
                Assert.Equal(s, json ? r.SaveToXML(false, "", 9999, 1, true) : r.SaveToXML(false, "", 9999));
            }
        }

        // ---- over HTTP ----

        /// <summary>The inputs of a page's form (text, hidden, textarea) with their values, as a browser posts them.</summary>
        static Dictionary<string, string> Inputs(string page)
        {
            // Later inputs with the same name overwrite earlier ones.
            var d = new Dictionary<string, string>();
            // Matches each input tag; textareas are not matched by this pattern.
            foreach (Match m in Regex.Matches(page, "<input([^>]*)>"))
            {
                string a = m.Groups[1].Value;
                // Reads the type whether or not it is quoted; an input with no type gives an empty
                // string and is kept.
                string type = Regex.Match(a, "type=\"?([a-z]+)").Groups[1].Value;
                // The name may be quoted (group 2) or bare up to a space or '>' (group 1).
                Match n = Regex.Match(a, "name=(\"([^\"]*)\"|[^ >]+)");
                // Buttons and choice inputs are left out, since a browser posts them only when
                // pressed or checked.
                if (!n.Success || new[] { "image", "checkbox", "radio", "button", "submit", "file" }.Contains(type))
                    continue;
                Match v = Regex.Match(a, "value=\"([^\"]*)\"");
                // A value such as "a&amp;b" is stored as "a&b", since the form encoder escapes it
                // again; an input without a value posts "".
                d[n.Groups[2].Success ? n.Groups[2].Value : n.Groups[1].Value] = v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
            }
            return d;
        }

        /// <summary>Posts the page's form with some inputs changed and an image button pressed; gives the next page.</summary>
        static string Post(Browser b, string page, string button, params string[] changes)
        {
            // changes must come in name, value pairs; each pair replaces or adds one field.
            var d = Inputs(page);
            for (int i = 0; i < changes.Length; i += 2)
                d[changes[i]] = changes[i + 1];
            // An image button is posted as its name with .x and .y click coordinates, which is how
            // the site tells which button was pressed.
            d[button + ".x"] = "1";
            d[button + ".y"] = "1";
            // The action is taken from the form named theform and HTML-decoded, since ampersands
            // in it appear as entities.
            string action = WebUtility.HtmlDecode(Regex.Match(page, "<form[^>]*name=theform[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            // The action is relative, so a "/" is put before it to resolve against the browser's
            // base address.
            var req = new HttpRequestMessage(HttpMethod.Post, "/" + action) { Content = new FormUrlEncodedContent(d) };
            return b.Send(req).Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// The text of the panel's status span, whose class starts with PanInd; "" when the page
        /// has none.
        /// </summary>
        static string Status(string page) { return Regex.Match(page, "<span class=PanInd[A-Za-z]*>([^<]*)<").Groups[1].Value; }
        /// <summary>
        /// The HTML-decoded value of the input whose value attribute comes just before
        /// name=&lt;name&gt;; "" when no such input is found.
        /// </summary>
        static string Value(string page, string name) { return WebUtility.HtmlDecode(Regex.Match(page, "value=\"([^\"]*)\" +name=" + name + "[ >]").Groups[1].Value); }

        // The panel bound to the Order collection shows it, searches by example and saves a change
        [Fact]
        public void Panel_ShowsSearchesAndSavesTheOrders()
        {
            // The row is inserted directly, bypassing the documents, so the panel must find a row
            // it did not create.
            db.Execute("insert into orders (customer, order_date, notes) values ('doctests panel', date '2024-06-01', 'before')");
            Browser b = site.NewBrowser();
            // The root page is fetched first so the browser holds a session before opening the
            // menu item.
            b.Get("/");
            string page = b.Get("/?WCI=IWMenu&WCE=M20");
            Assert.Contains("<title>Obrivia Example - Orders</title>", page);
            Assert.Equal("Alfreds Futterkiste", Value(page, "F1C1R0"));
            // Pressing search puts the panel into search mode; pressing find with the customer
            // field set to "doctests*" searches by example.
            page = Post(b, page, "search1");
            page = Post(b, page, "find1", "F1C1R0", "doctests*");
            // The status reports one row of one, so only the scratch order matched.
            Assert.Equal("Riga 1 di 1", Status(page));
            // The date is shown in the panel's day/month/year format.
            Assert.Equal("01/06/2024", Value(page, "F1C2R0"));
            // Changing the notes field and pressing save writes through the Order document to the
            // table.
            page = Post(b, page, "save1", "F1C3R0", "after");
            Assert.Equal("after", Rows("select notes from orders where customer = 'doctests panel'"));
            // The required customer left empty: the document refuses it and the row stays
            page = Post(b, page, "save1", "F1C1R0", "");
            Assert.Contains("title=\"E' necessario inserire un valore\"", page);
            // The row is still there under its old customer, so the refused save changed nothing.
            Assert.Equal("1", Rows("select count(*) from orders where customer = 'doctests panel'"));
        }

        /// <summary>
        /// A body, when given, is sent as UTF-8 JSON; without one the request has no content.
        /// </summary>
        static HttpResponseMessage Send(Browser b, HttpMethod m, string url, string json = null)
        {
            var req = new HttpRequestMessage(m, url);
            if (json != null)
                req.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return b.Send(req);
        }

        // The REST web API reads a document as JSON and XML, writes one with POST, PUT and DELETE
        [Fact]
        public void WebApi_ReadsAndWritesOrders()
        {
            Browser b = site.NewBrowser();
            string json = b.Get("/Order/1");
            // The JSON answer carries the order's properties by name with a space after each
            // colon.
            Assert.Contains("\"CUSTOMER\": \"Alfreds Futterkiste\"", json);
            // Lines are nested objects that also carry the order key and unit price.
            Assert.Contains("{\"ORDER_ID\": 1, \"LINE_NO\": 2, \"PRODUCT_ID\": 7, \"QUANTITY\": 5, \"UNIT_PRICE\": 17.45 }", json);

            // The .xml suffix on the type selects XML instead of JSON.
            HttpResponseMessage r = Send(b, HttpMethod.Get, "/Order.xml/2");
            var x = new XmlDocument();
            // Loading from the stream lets the parser take the encoding from the answer itself, so
            // the non-ASCII customer must be encoded consistently.
            x.Load(r.Content.ReadAsStreamAsync().Result); // as an XML client reads the answer
            // Properties are attributes of the root Order element; lines sit under Lines as
            // OrderLine elements.
            Assert.Equal("Berglunds snabbköp", x.DocumentElement.GetAttribute("CUSTOMER"));
            Assert.Equal(3, x.SelectNodes("/Order/Lines/OrderLine").Count);

            // POST creates the order with its one line from a JSON object keyed by the document
            // type.
            r = Send(b, HttpMethod.Post, "/Order", "{\"Order\":{\"CUSTOMER\":\"doctests rest\",\"ORDER_DATE\":\"2024-05-01\",\"Lines\":[{\"LINE_NO\":1,\"PRODUCT_ID\":3,\"QUANTITY\":2}]}}");
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            string id = Rows("select order_id from orders where customer = 'doctests rest'");
            // The answer body is the new key, matched against the row the insert created.
            Assert.Equal(id, r.Content.ReadAsStringAsync().Result.Trim());
            Assert.Equal("1|3|2", Rows("select line_no, product_id, quantity from order_lines where order_id = " + id));

            // PUT carries only the key and NOTES; the assertion below shows customer and date keep
            // their stored values.
            r = Send(b, HttpMethod.Put, "/Order", "{\"Order\":{\"ORDER_ID\":" + id + ",\"NOTES\":\"put\"}}");
            Assert.True(r.IsSuccessStatusCode, r.Content.ReadAsStringAsync().Result);
            Assert.Equal("doctests rest|2024-05-01|put", Rows("select customer, to_char(order_date, 'YYYY-MM-DD'), notes from orders where order_id = " + id));

            // DELETE by key in the path removes the order.
            r = Send(b, HttpMethod.Delete, "/Order/" + id);
            Assert.True(r.IsSuccessStatusCode);
            Assert.Equal("0", Rows("select count(*) from orders where order_id = " + id));

            var md = new XmlDocument();
            // The metadata is an OData CSDL document, so its elements are looked up in the edm
            // namespace.
            md.Load(Send(b, HttpMethod.Get, "/$metadata").Content.ReadAsStreamAsync().Result);
            var ns = new XmlNamespaceManager(md.NameTable);
            ns.AddNamespace("e", "http://docs.oasis-open.org/odata/ns/edm");
            // OrderLine's key lists ORDER_ID then LINE_NO, in that order.
            Assert.Equal("ORDER_ID,LINE_NO", string.Join(",", md.SelectNodes("//e:EntityType[@Name='OrderLine']/e:Key/e:PropertyRef/@Name", ns).Cast<XmlNode>().Select(n => n.Value)));
            Assert.NotNull(md.SelectSingleNode("//e:EntityType[@Name='Order']/e:NavigationProperty[@Name='Lines']", ns));
        }

        static string Sync(Browser b, string packet)
        {
            // A SYNC packet is posted as the form field SYNCDATA to the SYNC entry.
            var req = new HttpRequestMessage(HttpMethod.Post, "/?WCI=SYNC") { Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "SYNCDATA", packet } }) };
            return b.Send(req).Content.ReadAsStringAsync().Result;
        }

        // A SYNC request gets the variations ZZ_SYNC recorded after a save, and applies those it carries
        [Fact]
        public void Sync_ExchangesTheVariations()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            // Taken before the POST, so the variation the insert records has a higher id.
            string from = Rows("select max(id) from zz_sync");
            Send(b, HttpMethod.Post, "/Order", "{\"Order\":{\"CUSTOMER\":\"doctests sync\",\"ORDER_DATE\":\"2024-05-02\"}}");
            string id = Rows("select order_id from orders where customer = 'doctests sync'");

            var x = new XmlDocument();
            // The packet asks for at most 100 variations recorded after from.
            x.LoadXml(Sync(b, "<ss username=\"u\" password=\"\" dom=\"\" lastdoc=\"\" ts=\"\" from=\"" + from + "\" max=\"100\"></ss>"));
            // The variation is found by its DNA, the document type and key, in the form
            // {"Order",id}.
            XmlElement v = (XmlElement)x.SelectSingleNode("/ss/do[@ss_dna='{\"Order\"," + id + "}']");
            Assert.NotNull(v);
            // The status recorded for the order the POST inserted.
            Assert.Equal("I", v.GetAttribute("ss_stt"));
            Assert.Equal("doctests sync", v.GetAttribute("CUSTOMER"));
            // maxid is the highest id sent, here the newest row, so the next request can start
            // from it.
            Assert.Equal(Rows("select max(id) from zz_sync"), x.DocumentElement.GetAttribute("maxid"));

            // A variation from the client: the order changes
            string answer = Sync(b, "<ss username=\"u\" password=\"\" dom=\"\" lastdoc=\"\" ts=\"\" from=\"" + x.DocumentElement.GetAttribute("maxid") + "\" max=\"100\">"
                + "<do ss_id=\"7\" ss_dna=\"{&quot;Order&quot;," + id + "}\" ss_stt=\"U\" ORDER_ID=\"" + id + "\" CUSTOMER=\"doctests sync\" ORDER_DATE=\"2024-05-02 00:00:00\" NOTES=\"from the client\" /></ss>");
            // An answer without an error attribute means the server applied the client's
            // variation.
            Assert.DoesNotContain("error=", answer);
            Assert.Equal("from the client", Rows("select notes from orders where order_id = " + id));
        }

        // A client's SYNC run answered by another entry of the site (its RD3 XML) ends, failed, instead of asking again forever
        [Fact]
        public void SyncToServer_EndsOnAnAnswerThatIsNoSync()
        {
            WebEntryPoint w = NewApp();
            // The sync object uses the example database for its own bookkeeping.
            w.SyncObject.SetSyncDB(w.GetDBObjByName("ExampleDB"));
            // RD3 answers with XML that is not a SYNC reply, the case under test.
            w.SyncObject.ServerURL = site.BaseUrl + "?WCI=RD3";
            // Run on a task so a run that keeps asking can be cut off by the timeout below.
            var run = System.Threading.Tasks.Task.Run(() => w.SyncObject.SyncToServer(false));
            Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "the SYNC run asks again forever");
            // The run must end and report failure.
            Assert.False(run.Result);
        }

        // An order locked by one SYNC user (each SYNC request is a session of its own) is refused to another until released
        [Fact]
        public void Lock_IsRefusedToAnotherUserUntilReleased()
        {
            db.Execute("insert into orders (customer, order_date) values ('doctests lock', date '2024-06-01')");
            // The DNA's quotes are escaped because it goes into an XML attribute.
            string dna = "&quot;Order&quot;," + Rows("select order_id from orders where customer = 'doctests lock'");
            // Each call uses a new browser, so each SYNC request is its own session; it returns
            // the one-character ris attribute of the answer.
            Func<string, string, string> lockAs = (user, get) => Regex.Match(Sync(site.NewBrowser(),
                "<gl username=\"" + user + "\" password=\"\" dom=\"\" get=\"" + get + "\" dna=\"" + dna + "\"></gl>"), "ris=\"(.)\"").Groups[1].Value;
            // u1 takes the lock (1); u2 is then refused (0); u1 with get 0 releases it (1); u2 now
            // gets it (1).
            Assert.Equal("1", lockAs("u1", "1"));
            Assert.Equal("0", lockAs("u2", "1"));
            Assert.Equal("1", lockAs("u1", "0"));
            Assert.Equal("1", lockAs("u2", "1"));
        }

        // After the OAuth callback the Contact documents load and save through the OData service
        [Fact]
        public void Contacts_ThroughTheODataServiceAfterOAuth()
        {
            using (var svc = new stubs.ODataStandIn(8391, "odata", "Contacts", "ID", "example", "example-secret"))
            {
                // Add returns the new contact's key; later contacts get the following keys, so the
                // third added is ada + 2.
                long ada = svc.Add(new Dictionary<string, object> { { "Name", "Ada Lovelace" }, { "Email", "ada@example.org" }, { "City", "London" } });
                svc.Add(new Dictionary<string, object> { { "Name", "Alan Turing" }, { "Email", "alan@example.org" }, { "City", "Wilmslow" } });
                Browser b = site.NewBrowser();
                b.Get("/");
                string page = b.Get("/?WCI=IWMenu&WCE=M21");
                // Without a token the page asks the service nothing, so no contact appears and no
                // /odata/ request is logged.
                Assert.DoesNotContain("Ada Lovelace", page); // no token yet: nothing is asked of the service
                Assert.DoesNotContain(svc.Requests, q => q.Contains("/odata/"));

                // The page sends the browser to the authorization server, which sends it back to the application's callback with a code
                page = b.Get(Regex.Match(page, "location.href='([^']*)'").Groups[1].Value);
                Assert.Contains(svc.Requests, q => q.StartsWith("POST /oauth/token"));

                // Search by example on the name field with a trailing star, as for orders.
                page = Post(b, page, "search1");
                page = Post(b, page, "find1", "F1C1R0", "Ada*");
                Assert.Equal("Riga 1 di 1", Status(page));
                Assert.Equal("London", Value(page, "F1C3R0"));
                // Saving a changed city updates that contact in the service and leaves its name as
                // it was.
                page = Post(b, page, "save1", "F1C3R0", "Paris");
                Assert.Equal("Paris", svc.Get(ada)["City"]);
                Assert.Equal("Ada Lovelace", svc.Get(ada)["Name"]);

                // insert opens a new row; save with name and email sends a POST to the Contacts
                // set.
                page = Post(b, page, "insert1");
                page = Post(b, page, "save1", "F1C1R0", "Grace Hopper", "F1C2R0", "grace@example.org");
                Assert.Contains(svc.Requests, q => q == "POST /odata/Contacts");
                Assert.Equal("Grace Hopper", svc.Get(ada + 2)["Name"]);
            }
        }

        // The contacts of a given value (not by example) are asked of the OData service with its "eq"
        [Fact]
        public void Contacts_LoadByValueThroughTheODataService()
        {
            using (var svc = new stubs.ODataStandIn(8391, "odata", "Contacts", "ID", "example", "example-secret"))
            {
                svc.Add(new Dictionary<string, object> { { "Name", "Ada Lovelace" }, { "Email", "ada@example.org" }, { "City", "London" } });
                svc.Add(new Dictionary<string, object> { { "Name", "Alan Turing" }, { "Email", "alan@example.org" }, { "City", "Wilmslow" } });
                // The session's connector, with a token from the service's OAuth server as the OAuth callback gets it
                var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:8391/") };
                string code = Regex.Match(http.GetAsync("oauth/authorize?response_type=code&client_id=example&redirect_uri=x").Result.Headers.Location.ToString(), "code=(\\w+)").Groups[1].Value;
                // Exchanges the code for a token with the authorization_code grant, as the
                // callback does.
                string token = http.PostAsync("oauth/token", new FormUrlEncodedContent(new Dictionary<string, string> { { "grant_type", "authorization_code" }, { "code", code }, { "client_id", "example" }, { "client_secret", "example-secret" } })).Result.Content.ReadAsStringAsync().Result;
                WebEntryPoint w = NewApp();
                // Registers the connector for this service URL on the application, with the token
                // already set, so no browser round trip is needed.
                IOTConnector.set_ServiceConnector(w, "http://127.0.0.1:8391/odata", new IOTConnector { RedirectUri = site.BaseUrl, AuthorizationEndpoint = "http://127.0.0.1:8391/oauth/authorize",
                    TokenEndpoint = "http://127.0.0.1:8391/oauth/token", AccessToken = Regex.Match(token, "\"access_token\":\"(\\w+)\"").Groups[1].Value });

                IDDocument c = w.CreateDocument("Contact");
                // A value set without a star, loaded with the by-example flag false, is asked of
                // the service as an exact match.
                Set(c, "NAME", "Alan Turing");
                IDCollection found = new IDCollection();
                // Only the contact with that exact name is found, and its city comes from the
                // service.
                Assert.Equal(1, c.LoadCollectionBE(found, false, 0));
                Assert.Equal("Wilmslow", Get((IDDocument)found.GetCollection()[0], "CITY").stringValue());
            }
        }

    }
}
