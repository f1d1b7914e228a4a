using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Services.Protocols;
using System.Web.UI.WebControls;
using EPiServer.DataAbstraction;
using ImageStoreNET.Admin;
using ImageStoreNET.WS;
using Xunit;

namespace Tests.ImageStoreNET
{
    /// <summary>
    /// The admin page TestRemoteSites and the client it calls each remote site's web service with,
    /// against a listener on 127.0.0.1 that answers as a remote site would, and a port where nothing
    /// listens.
    /// </summary>
    public class MirroringRemoteSitesTests
    {
        private const string ServicePath = "/ImageStoreNET/WS/AuthenticationService/AuthenticationService.asmx";

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static RemoteSite Site(int port)
        {
            RemoteSite site = new RemoteSite();
            site.Url = "http://127.0.0.1:" + port;
            site.UserName = "remote";
            site.Password = "remote1";
            site.IsTrusted = true;
            return site;
        }

        [Fact]
        public void TestCallsTheRemoteServiceWithTheSitesAccountAndGivesItsReply()
        {
            int port = FreePort();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                string request = null;
                Task answer = Task.Run(delegate
                {
                    HttpListenerContext context = listener.GetContext();
                    request = context.Request.Url.AbsolutePath + " " + context.Request.Headers["SOAPAction"] + " " + context.Request.Headers["Authorization"];
                    byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                        "<TestResponse xmlns=\"http://schemas.episerver.com/WebServices/v4/\"><TestResult>Signed in as remote</TestResult></TestResponse></soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });
                Assert.Equal("Signed in as remote", new TestClient(Site(port), ServicePath).Test());
                answer.Wait();
                Assert.Equal(ServicePath + " \"http://schemas.episerver.com/WebServices/v4/Test\" Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("remote:remote1")), request);
            }
        }

        [Fact]
        public void AnUnreachableSiteOrAMissingAccountFailsAndNoSitesAreReportedAsSuch()
        {
            Assert.Throws<WebException>(() => new TestClient(Site(FreePort()), ServicePath).Test());

            // The remote end refuses a call that carries no account.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "", "", TextWriter.Null));
            try
            {
                Assert.Throws<SoapException>(() => new AuthenticationService().Test());
            }
            finally
            {
                HttpContext.Current = null;
            }

            Assert.Equal("No remote sites specified", new Report().Run());
        }

        /// <summary>The page with its label, loaded as a request would (the tests' configuration names no remote sites).</summary>
        private class Report : TestRemoteSites
        {
            public string Run()
            {
                OutuptLabel = new Label();
                Page_Load(this, EventArgs.Empty);
                return OutuptLabel.Text;
            }
        }
    }
}
