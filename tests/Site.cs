/*
 * Runs the pages in a real server for xUnit and gives the tests browser-like access to them.
 * SiteCollection makes one Site shared by every class marked [Collection("site")], so one server
 * and its in-memory site serve all of them, and changes made by one test are seen by the next. Get
 * and Post return the reply's text and set Status, which a test must read before its next request.
 * Post, Link and Row find things in the markup with regular expressions, so they depend on the
 * exact way the pages render hidden fields, links and table cells.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace MOSS.CustomAdminPages.EventHandlers.Tests
{
    // Starts ./serve.sh on a free port for the tests and stops it afterwards; the tests use the pages as a browser does.
    public class Site : IDisposable
    {
        private readonly Process serve;
        /// <summary>
        /// Holds the server's output and error lines; the handlers run on other threads, hence the
        /// lock. It is only shown when startup fails.
        /// </summary>
        private readonly StringBuilder log = new StringBuilder();
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        private readonly string root;

        public HttpStatusCode Status { get; private set; }

        public Site()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so
            // serve.sh can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            root = "http://127.0.0.1:" + port + "/_layouts/";

            ProcessStartInfo start = new ProcessStartInfo("bash", "serve.sh " + port);
            // Four folders up from the test binaries' folder, where serve.sh is run.
            start.WorkingDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            serve = Process.Start(start);
            serve.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            serve.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            serve.BeginOutputReadLine();
            serve.BeginErrorReadLine();

            // Polls once a second for up to three minutes, stopping early if serve.sh exits. A
            // failed connection while the server starts surfaces from .Result as an
            // AggregateException and is skipped. Any success status for ViewEHList.aspx ends
            // startup.
            for (DateTime end = DateTime.Now.AddMinutes(3); DateTime.Now < end && !serve.HasExited; Thread.Sleep(1000))
            {
                try
                {
                    if (client.GetAsync(root + "ViewEHList.aspx").Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
            }
            // Reached on timeout or exit: the process is stopped and its collected output goes
            // into the exception.
            Dispose();
            throw new Exception("serve.sh did not serve the pages:\n" + log);
        }

        public string Get(string page)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, root + page));
        }

        // Posts the form of the page at url, as html shows it, back with its hidden fields and the given names and values.
        public string Post(string url, string html, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Collects every hidden input, such as view state and __EVENTTARGET, decoding HTML
            // escapes in their values. It relies on the attribute order type, name, id, value.
            foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            }
            // Given pairs are applied after the hidden fields, so they override them. An odd
            // number of arguments fails on the missing value.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, root + url);
            request.Content = new FormUrlEncodedContent(form);
            return Send(request);
        }

        // The href of the link with the given text in the table row of the receiver of the given class.
        public static string Link(string html, string className, string text)
        {
            // Matches the class cell, then the nearest following link with that text. Without
            // Singleline, .*? stops at line ends, so the link must be on the same line as the
            // cell. HtmlDecode turns &amp; in the href back into &.
            Match m = Regex.Match(html, ">" + Regex.Escape(className) + "</TD>.*?<a href=\"([^\"]*)\">" + text + "</a>");
            Assert.True(m.Success, text + " link of " + className);
            return HttpUtility.HtmlDecode(m.Groups[1].Value);
        }

        // The start of the table row that ViewEHList.aspx shows for a receiver.
        public static string Row(string title, string className, string eventType, string sequence)
        {
            // For example, Row("Item", "X", "ItemAdded", "10000") gives four cells of class ms-vb2
            // holding those values in that order.
            return "<TD class='ms-vb2'>" + title + "</TD><TD class='ms-vb2'>" + className + "</TD><TD class='ms-vb2'>" + eventType + "</TD><TD class='ms-vb2'>" + sequence + "</TD>";
        }

        private string Send(HttpRequestMessage request)
        {
            // Error statuses do not throw here; the body of an error page is returned and Status
            // records the code.
            HttpResponseMessage response = client.SendAsync(request).Result;
            Status = response.StatusCode;
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // Sends SIGTERM to serve.sh, then waits up to 30 seconds for it to end.
            Process.Start("kill", "-TERM " + serve.Id).WaitForExit();
            serve.WaitForExit(30000);
        }
    }

    /// <summary>
    /// xUnit builds one Site for this collection, disposes it after the last test, and does not run
    /// the collection's tests in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
