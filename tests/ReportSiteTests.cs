using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace comobrivia.Tests
{
	/// <summary>
	/// The books of the example over HTTP: the products book in its form (menu Reports,
	/// form 40) previews and moves between pages through its toolbar, classic and RD3, prints
	/// to a PDF that the browser is sent to, as does the XML definition through PrintReport;
	/// the books over an in-memory table and over documents (form 42).
	/// </summary>
	[Collection("site")]
	public class ReportSiteTests
	{
		readonly SiteFixture site;

		static readonly string[] Products = { "Chai", "Chang", "Aniseed Syrup", "Cajun Seasoning", "Gumbo Mix", "Boysenberry Spread", "Pavlova", "Teatime Biscuits",
			"Chocolate Biscuits", "Gorgonzola", "Mascarpone", "Mozzarella", "Ravioli", "Gnocchi", "Tagliatelle", "Lakkalikoori",
			"Outback Lager", "Sasquatch Ale", "Steeleye Stout", "Original Frankfurter Sauce" };

		public ReportSiteTests(SiteFixture site)
		{
			this.site = site;
		}

		/// <summary>The products book's form, opened from the menu in a new session.</summary>
		Browser OpenBook(out string page)
		{
			Browser b = site.NewBrowser();
			b.Get("/");
			page = b.Get("/?WCI=IWMenu&WCE=M40");
			return b;
		}

		/// <summary>Posts the form (toolbar buttons post "name.x"), as the page's form does.</summary>
		static string Post(Browser b, string fields)
		{
			var req = new HttpRequestMessage(HttpMethod.Post, "?WCI=IWForm&WCE=F40") { Content = new StringContent("IntSesNumber=0&" + fields, Encoding.UTF8, "application/x-www-form-urlencoded") };
			return b.Send(req).Content.ReadAsStringAsync().Result;
		}

		static string Button(string name)
		{
			return name + ".x=4&" + name + ".y=4";
		}

		/// <summary>The product names the page shows (the hyperlink boxes) and its "page n of m".</summary>
		static void AssertPage(string page, int from, int count, string pageOf)
		{
			Assert.Equal(Products.Skip(from - 1).Take(count).ToArray(), Regex.Matches(page, "<span class=VSV41>(.*?)</span>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray());
			Assert.Contains("<span class=PanInd>Pagina " + pageOf + "</span>", page);
		}

		/// <summary>The file the page sends the browser to (OpenDoc), downloaded, and its text.</summary>
		static string PdfOpened(Browser b, string page)
		{
			string url = Regex.Match(page, @"OpenDoc\('(temp/[^']+\.pdf)'").Groups[1].Value;
			Assert.NotEqual("", url);
			HttpResponseMessage resp = b.Send(new HttpRequestMessage(HttpMethod.Get, url));
			Assert.Equal(HttpStatusCode.OK, resp.StatusCode);
			byte[] pdf = resp.Content.ReadAsByteArrayAsync().Result;
			Assert.Equal("%PDF-", Encoding.ASCII.GetString(pdf, 0, 5));
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(file, pdf);
				var psi = new ProcessStartInfo("pdftotext", "-layout -enc UTF-8 \"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
				using (Process p = Process.Start(psi))
				{
					string text = p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					Assert.Equal(0, p.ExitCode);
					return text;
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		// The book previews its first page in the form (8 products under the page header); the
		// toolbar moves next, last (the report footer follows the last rows), previous and first; a
		// click on a product's box and a change of its stock reach the form's events (Activated,
		// OnChangingSpan: a refused change keeps the value); an RD3 booktb request moves the book too.
		[Fact]
		public void BookPreviewsAndMovesThroughItsToolbar()
		{
			string page;
			Browser b = OpenBook(out page);
			Assert.Contains("<span class=VSV40>Product list</span>", page);
			AssertPage(page, 1, 8, "1 di 1+");
			AssertPage(Post(b, Button("next1")), 9, 8, "2 di 2+");
			page = Post(b, Button("bottom1"));
			AssertPage(page, 17, 4, "3 di 3");
			Assert.Contains("<span class=VSV40>End of list</span>", page);
			AssertPage(Post(b, Button("prev1")), 9, 8, "2 di 3");
			page = Post(b, Button("top1"));
			AssertPage(page, 1, 8, "1 di 3");

			string box = Regex.Match(page, "<span class=VSV41>Aniseed Syrup</span><input type=image name=(F1B\\d+R\\d+)").Groups[1].Value;
			Assert.Contains("<title>Obrivia Example - Products report - box 5 clicked: Aniseed Syrup</title>", Post(b, box + ".x=3&" + box + ".y=3"));
			string stock = Regex.Match(page, "<textarea name=(\\w+)[^>]*>17</textarea>").Groups[1].Value; // Chang's
			page = Post(b, stock + "=77");
			Assert.Contains("- span 13 changed from 17 to 77</title>", page);
			Assert.Matches("name=" + stock + "[^>]*>77</textarea>", page);
			page = Post(b, stock + "=-5");
			Assert.Contains("- span 13 changed from 77 to -5 (refused)</title>", page);
			Assert.Matches("name=" + stock + "[^>]*>77</textarea>", page);

			var rd3 = new HttpRequestMessage(HttpMethod.Post, "?WCI=RD3") { Content = new StringContent("<rd3 num=\"1\"><booktb oid=\"book:1:40\" obn=\"goto\" par1=\"2\"/></rd3>", Encoding.UTF8, "text/xml") };
			string xml = b.Send(rd3).Content.ReadAsStringAsync().Result;
			Assert.Contains("<chg id=\"book:1:40\" pag=\"2\"", xml);
			Assert.Contains("txt=\"Gorgonzola\"", xml);
		}

		// The toolbar's print writes the whole book to a PDF in the temp folder and the page
		// sends the browser there: a PDF holding every product on its three pages, and the preview
		// stays where it was; the products list loaded from its XML definition (DB/products.rpt.xml,
		// menu Reports / Products PDF) through PrintReport prints every product with its price.
		[Fact]
		public void BookPrintsPdfFromTheFormAndFromItsXmlDefinition()
		{
			string page;
			Browser b = OpenBook(out page);
			Post(b, Button("next1"));
			page = Post(b, Button("print1"));
			Assert.Contains("<span class=VSV41>Gorgonzola</span>", page);
			string text = PdfOpened(b, page);
			Assert.Equal(3, text.Split('\f').Count(p => p.Trim().Length > 0));
			foreach (string n in Products)
				Assert.Contains(n, text);
			Assert.Matches(@"Original Frankfurter Sauce\s+13\s+32\s+End of list", text);

			text = PdfOpened(b, b.Get("/?WCI=IWMenu&WCE=M41"));
			foreach (string n in Products)
				Assert.Contains(n, text);
			Assert.Matches(@"Gumbo Mix\s+21\.35", text);
		}

		// A book over an in-memory table (the notes of the IMDB table NOTES) and one over documents:
		// the Order collection, each order with its lines (the Lines collection) in a sub-report.
		[Fact]
		public void BooksOverImdbTableAndDocuments()
		{
			Browser b = site.NewBrowser();
			b.Get("/");
			string page = b.Get("/?WCI=IWMenu&WCE=M42");
			string[] shown = Regex.Matches(page, "<span class=VSV40>(.*?)</span>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
			Assert.Equal(new[] { "1", "Prices are in euro", "2", "Discontinued products stay in the archive", "3", "Stock is counted every Monday", "4", "New categories need the manager's approval",
				"Alfreds Futterkiste", "1", "10", "18", "2", "5", "17.45",
				"Berglunds snabbköp", "1", "2", "32", "2", "4", "38", "3", "12", "10",
				"Chop-suey Chinese", "1", "24", "15" }, shown);
		}
	}
}
