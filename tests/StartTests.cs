using Xunit;

namespace comobrivia.Tests
{
    /// <summary>The start, and the menu and form list, over HTTP against the example site.</summary>
    [Collection("site")]
    public class StartTests
    {
        readonly SiteFixture site;

        public StartTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void Start_AnswersTheDesktopAndKeepsTheSession()
        {
            Browser b = site.NewBrowser();
            string page = b.Get("/");
            Assert.Contains("<title>Obrivia Example</title>", page);
            Assert.Contains("?WCI=IWMenu&amp;WCE=M1", page);
            Assert.Contains("id=FormList", page);
            Assert.DoesNotContain("WCE=A1", page);
            // The next request reaches the same application object: the form opened stays listed,
            // while another browser gets a desktop of its own.
            b.Get("/?WCI=IWMenu&WCE=M1");
            Assert.Contains("WCE=A1\"> Products", b.Get("/"));
            Assert.DoesNotContain("WCE=A1", site.NewBrowser().Get("/"));
        }

        [Fact]
        public void Menu_OpensFormsAndTheFormListBringsForwardAndCloses()
        {
            Browser b = site.NewBrowser();
            b.Get("/");
            b.Get("/?WCI=IWMenu&WCE=M1");
            string page = b.Get("/?WCI=IWMenu&WCE=M2");
            Assert.Contains("WCE=A1\"> Products", page);
            Assert.Contains("WCE=A2\"> Categories", page);
            Assert.Contains("<title>Obrivia Example - Categories</title>", page);
            Assert.Contains("<title>Obrivia Example - Products</title>", b.Get("/?WCI=IWFormList&WCE=A1"));
            page = b.Get("/?WCI=IWFormList&WCE=X1");
            Assert.DoesNotContain("WCE=A1", page);
            Assert.Contains("<title>Obrivia Example - Categories</title>", page);
            page = b.Get("/?WCI=IWFormList&WCE=XX");
            Assert.DoesNotContain("WCE=A2", page);
        }
    }
}
