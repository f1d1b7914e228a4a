/*
 * Checks how remote sites are tested without a real remote site. An HttpListener on the loopback
 * interface, bound to a port found free just before, plays the remote web service and writes fixed
 * SOAP envelopes. TestClient or the TestRemoteSites page calls that listener while it runs its
 * GetContext calls on a Task, so the call under test and the answer run together. Each test waits
 * on that Task before it checks what the listener recorded. The third test swaps the process's
 * configuration system through reflection so the page sees a remote-sites section naming two
 * sites, and puts the old one back in finally.
 */
using System;
using System.Configuration;
using System.Configuration.Internal;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port; its number is read back
        /// and the probe is stopped so that a listener, or a client expecting refusal, can use it
        /// next.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The URL has no path or trailing slash, so the client must add the service path itself;
        /// the user name and password are what the first test expects to see as Basic credentials.
        /// </summary>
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
                // Serves exactly one request on a worker thread, because Test() blocks until the
                // reply arrives; the request's path, SOAPAction header and Authorization header
                // are joined with spaces into one string for the check after the call.
                Task answer = Task.Run(delegate
                {
                    HttpListenerContext context = listener.GetContext();
                    request = context.Request.Url.AbsolutePath + " " + context.Request.Headers["SOAPAction"] + " " + context.Request.Headers["Authorization"];
                    // A SOAP envelope whose TestResult element carries the text that Test() is
                    // expected to return unchanged.
                    byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                        "<TestResponse xmlns=\"http://schemas.episerver.com/WebServices/v4/\"><TestResult>Signed in as remote</TestResult></TestResponse></soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });
                Assert.Equal("Signed in as remote", new TestClient(Site(port), ServicePath).Test());
                // Waiting before reading request makes the worker thread's assignment visible here
                // and rethrows anything that failed inside the listener delegate.
                answer.Wait();
                // Expects the service path, the quoted SOAP action (service namespace followed by
                // the method name Test) and a Basic header holding base64 of "remote:remote1", the
                // site's UserName and Password joined by a colon.
                Assert.Equal(ServicePath + " \"http://schemas.episerver.com/WebServices/v4/Test\" Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("remote:remote1")), request);
            }
        }

        [Fact]
        public void AnUnreachableSiteOrAMissingAccountFailsAndNoSitesAreReportedAsSuch()
        {
            // Nothing listens on a port that FreePort has just released, so the connection is
            // refused and the client surfaces a WebException rather than a SOAP reply.
            Assert.Throws<WebException>(() => new TestClient(Site(FreePort()), ServicePath).Test());

            // The remote end refuses a call that carries no account.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "", "", TextWriter.Null));
            // The service runs in-process under a bare HttpContext whose request carries no
            // Authorization header, and must answer with a SoapException; clearing
            // HttpContext.Current in finally keeps that context from reaching later code.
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

        [Fact]
        public void TheReportShowsEachSitesReplyOrErrorAsText()
        {
            int port = FreePort();
            string file = Path.GetTempFileName();
            // A minimal configuration that declares the remote-sites section and lists the
            // listener twice, once without and once with a trailing slash, so both URL forms reach
            // the same listener.
            File.WriteAllText(file, "<configuration><configSections><section name=\"imageStoreNET.remoteSites\" type=\"ImageStoreNET.Classes.Data.RemoteSitesConfigurationSection, ImageStoreNET\" /></configSections>"
                + "<imageStoreNET.remoteSites><add url=\"http://127.0.0.1:" + port + "\" /><add url=\"http://127.0.0.1:" + port + "/\" /></imageStoreNET.remoteSites></configuration>");
            // ChangeConfigurationSystem is a non-public static method of ConfigurationManager;
            // invoking it makes Settings answer every section lookup, and the code keeps its
            // return value as the previous system to put back in finally.
            MethodInfo change = typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object before = change.Invoke(null, new object[] { new Settings(file) });
            try
            {
                using (HttpListener listener = new HttpListener())
                {
                    listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                    listener.Start();
                    // Answers two requests in the order they arrive, the first with a 200 and a
                    // TestResult, the second with a 500 and a SOAP fault; the checks do not depend
                    // on which site gets which answer.
                    Task answer = Task.Run(delegate
                    {
                        // Both texts are XML-escaped inside the envelope, so the values the client
                        // decodes contain literal tags.
                        Answer(listener.GetContext(), 200, "<TestResponse xmlns=\"http://schemas.episerver.com/WebServices/v4/\"><TestResult>Signed in as &lt;b&gt;remote&lt;/b&gt;</TestResult></TestResponse>");
                        Answer(listener.GetContext(), 500, "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>No user &lt;i&gt;remote&lt;/i&gt;</faultstring></soap:Fault>");
                    });
                    string report = new Report().Run();
                    answer.Wait();
                    // The report must escape what a site returns: the decoded <b> appears again as
                    // &lt;b&gt; inside a span, so markup from a reply shows as text.
                    Assert.Contains(">Signed in as &lt;b&gt;remote&lt;/b&gt;</span>", report);
                    // The fault's faultstring, as the SOAP client raises it, must appear escaped
                    // in the same way.
                    Assert.Contains(">No user &lt;i&gt;remote&lt;/i&gt;</span>", report);
                }
            }
            finally
            {
                // Restores the previous configuration system before the file it was read from is
                // deleted.
                change.Invoke(null, new object[] { before });
                File.Delete(file);
            }
        }

        /// <summary>
        /// Wraps body in a SOAP envelope and sends it with the given status; Close ends the
        /// response so the client's read completes.
        /// </summary>
        private static void Answer(HttpListenerContext context, int status, string body)
        {
            byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        /// <summary>The configuration in the given file, in place of the test run's.</summary>
        private class Settings : IInternalConfigSystem
        {
            private readonly Configuration _configuration;

            public Settings(string file)
            {
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = file;
                // Opens the given file as an exe configuration with no user-level files, to match
                // SupportsUserConfig returning false.
                _configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            }

            /// <summary>
            /// While Settings is installed, every section request made through ConfigurationManager
            /// is answered from the mapped file.
            /// </summary>
            public object GetSection(string configKey) { return _configuration.GetSection(configKey); }
            public void RefreshConfig(string sectionName) { }
            public bool SupportsUserConfig { get { return false; } }
        }

        /// <summary>The page with its label, loaded as a request would (the tests' configuration names no remote sites).</summary>
        private class Report : TestRemoteSites
        {
            public string Run()
            {
                // Page_Load writes into OutuptLabel, which a real page gets from its markup; a
                // fresh Label is set here so the returned text comes from this call alone.
                OutuptLabel = new Label();
                Page_Load(this, EventArgs.Empty);
                return OutuptLabel.Text;
            }
        }
    }
}
