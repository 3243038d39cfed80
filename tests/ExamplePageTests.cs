/*
 * Runs the example page in a real server process shared by all tests of the class. Each client is
 * its own cookie session that sees redirects as they are. The tests check the redirect of new
 * sessions, the note text passed through the session, the client address and the three callback
 * outcomes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace ZALLAFEN.DXWebForm.Engine.Tests
{
    /// <summary>
    /// Serves example/ with example/run on a free port for as long as the tests need it.
    /// </summary>
    public class ExampleServer : IDisposable
    {
        private readonly Process process;

        public ExampleServer()
        {
            // Port 0 lets the system pick a free port; the listener is stopped again so that
            // example/run can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/Default.aspx";
            process = Process.Start(new ProcessStartInfo("bash", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/run") + " " + port) { UseShellExecute = false });
            // Polls up to 120 times, one second apart. The server counts as ready once a fresh
            // session's GET is answered with 302. Connection failures surface as
            // AggregateException from Send and only mean another wait.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (new ExampleClient(this).Send(null, null).StatusCode == HttpStatusCode.Found)
                        return;
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
            throw new TimeoutException("example/run did not answer");
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// A browser session of its own: it keeps its cookies and does not follow redirects.
    /// </summary>
    public class ExampleClient
    {
        private readonly ExampleServer server;
        /// <summary>
        /// Redirects are not followed, so the 302 and its Location stay visible. The cookie
        /// container keeps the session, so later requests from this client belong to it.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });

        public ExampleClient(ExampleServer server)
        {
            this.server = server;
        }

        public HttpResponseMessage Send(Dictionary<string, string> form, string forwardedFor)
        {
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, server.Url);
            if (form != null)
                request.Content = new FormUrlEncodedContent(form);
            if (forwardedFor != null)
                request.Headers.Add("X-Forwarded-For", forwardedFor);
            // Blocks on the result, so a network error arrives wrapped in an AggregateException.
            return client.SendAsync(request).Result;
        }

        public string Text(Dictionary<string, string> form, string forwardedFor)
        {
            // Undoes the page's HtmlEncode, so assertions compare the plain text.
            return HttpUtility.HtmlDecode(Send(form, forwardedFor).Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Starts the session, whose first request is redirected, and gives the page.
        /// </summary>
        public string Open(string forwardedFor)
        {
            // The first request of a session only gets the redirect and the session cookie; the
            // second renders the page.
            Send(null, null);
            return Text(null, forwardedFor);
        }

        /// <summary>
        /// Posts a client callback with the view state of a page of this session.
        /// </summary>
        public string Callback(string page, string parameter, string name)
        {
            // The view state is scraped from the hidden field; if the page has none, the match
            // gives an empty string.
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "__VIEWSTATE", Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)").Groups[1].Value },
                { "__CALLBACKID", "Callback" },
                { "__CALLBACKPARAM", parameter }
            };
            if (name != null)
                form["Grid$Edit0$GridValue_Name"] = name;
            return Text(form, null);
        }
    }

    public class ExamplePageTests : IClassFixture<ExampleServer>
    {
        private readonly ExampleServer server;

        public ExamplePageTests(ExampleServer server)
        {
            this.server = server;
        }

        [Fact]
        public void NewSessionIsRedirected()
        {
            Dictionary<string, string> callback = new Dictionary<string, string> { { "__VIEWSTATE", "" }, { "__CALLBACKID", "Callback" }, { "__CALLBACKPARAM", "close" } };

            // Each client is a new session: a GET gets a Location header, and a callback gets the
            // "redirect|" text written by RedirectOnCallback.
            Assert.Equal("/Default.aspx", new ExampleClient(server).Send(null, null).Headers.Location.OriginalString);
            Assert.Equal("redirect|/Default.aspx", new ExampleClient(server).Text(callback, null));
        }

        [Fact]
        public void NoteTextGoesThroughTheSession()
        {
            string page = new ExampleClient(server).Open(null);

            Assert.Contains("note: script|ShowNote('info', 'Note', 'Example',true);", page);
            Assert.Contains("note text: Remember to save", page);
        }

        [Fact]
        public void ClientAddressIsFirstForwardedElseRemote()
        {
            ExampleClient session = new ExampleClient(server);

            Assert.Contains("ip: 10.1.2.3<", session.Open("10.1.2.3, 10.0.0.1"));
            Assert.Contains("ip: 127.0.0.1<", session.Text(null, null));
        }

        [Fact]
        public void CallbackClosesOrSavesTheEditedField()
        {
            ExampleClient session = new ExampleClient(server);
            string page = session.Open(null);

            // One page's view state serves all three callbacks. EndsWith skips the text that comes
            // before the result in a callback response.
            Assert.EndsWith("|script|closeWindow('close');", session.Callback(page, "close", null));
            Assert.EndsWith("|script|window.parent.hdnField.Set('PopupResult', 'Bob');window.parent.popupWin.Hide();", session.Callback(page, "dialogSave", "Bob"));
            Assert.EndsWith("|error|Name is required", session.Callback(page, "dialogSave", ""));
        }
    }
}
