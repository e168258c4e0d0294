using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xunit;

namespace comobrivia.Tests
{
    /// <summary>
    /// Starts the example site (example/start.sh: fastcgi-mono-server4 behind nginx on 127.0.0.1)
    /// once for the test run; each test talks to it over HTTP as a browser would.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public readonly string BaseUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";
        static readonly string Root = Path.GetFullPath(Path.Combine(SourceDir(), ".."));
        /// <summary>The site's folder: the repository's example/, or EXAMPLE_DIR (a built copy of it).</summary>
        static readonly string Example = Environment.GetEnvironmentVariable("EXAMPLE_DIR") ?? Path.Combine(Root, "example");

        public SiteFixture()
        {
            Run(Path.Combine(Example, "start.sh"));
        }

        public void Dispose()
        {
            Run(Path.Combine(Example, "stop.sh"));
        }

        static string SourceDir([CallerFilePath] string file = "")
        {
            return Path.GetDirectoryName(file);
        }

        static void Run(string script)
        {
            var psi = new ProcessStartInfo("bash", script) { WorkingDirectory = Example, UseShellExecute = false };
            psi.EnvironmentVariables["NO_BUILD"] = "1";
            using (var p = Process.Start(psi))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException(script + " failed with exit code " + p.ExitCode);
            }
        }

        /// <summary>A new browser: its own cookie jar, so its own session.</summary>
        public Browser NewBrowser()
        {
            return new Browser(BaseUrl);
        }
    }

    public class Browser
    {
        readonly HttpClient client;

        public Browser(string baseUrl)
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(baseUrl), Timeout = TimeSpan.FromSeconds(60) };
        }

        public string Get(string pathAndQuery)
        {
            return client.GetStringAsync(pathAndQuery).Result;
        }

        public HttpResponseMessage Send(HttpRequestMessage req)
        {
            return client.SendAsync(req).Result;
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
