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
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/Default.aspx";
            process = Process.Start(new ProcessStartInfo("bash", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/run") + " " + port) { UseShellExecute = false });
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
            return client.SendAsync(request).Result;
        }

        public string Text(Dictionary<string, string> form, string forwardedFor)
        {
            return HttpUtility.HtmlDecode(Send(form, forwardedFor).Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Opens the page in this session and posts a client callback with its view state.
        /// </summary>
        public string Callback(string parameter, string name)
        {
            Send(null, null);
            string page = Text(null, null);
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

            Assert.Equal("/Default.aspx", new ExampleClient(server).Send(null, null).Headers.Location.OriginalString);
            Assert.Equal("redirect|/Default.aspx", new ExampleClient(server).Text(callback, null));
        }

        [Fact]
        public void NoteTextGoesThroughTheSession()
        {
            ExampleClient session = new ExampleClient(server);
            session.Send(null, null);
            string page = session.Text(null, null);

            Assert.Contains("note: script|ShowNote('info', 'Note', 'Example',true);", page);
            Assert.Contains("note text: Remember to save", page);
        }

        [Fact]
        public void ClientAddressIsFirstForwardedElseRemote()
        {
            ExampleClient session = new ExampleClient(server);
            session.Send(null, null);

            Assert.Contains("ip: 10.1.2.3<", session.Text(null, "10.1.2.3, 10.0.0.1"));
            Assert.Contains("ip: 127.0.0.1<", session.Text(null, null));
        }

        [Fact]
        public void CallbackClosesOrSavesTheEditedField()
        {
            ExampleClient session = new ExampleClient(server);

            Assert.EndsWith("|script|closeWindow('close');", session.Callback("close", null));
            Assert.EndsWith("|script|window.parent.hdnField.Set('PopupResult', 'Bob');window.parent.popupWin.Hide();", session.Callback("dialogSave", "Bob"));
            Assert.EndsWith("|error|Name is required", session.Callback("dialogSave", ""));
        }
    }
}
