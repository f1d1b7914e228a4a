/*
 * Starts PluginStartup as an application would, with Init(null), and inspects what it leaves in
 * the CMS: handlers on the page events of the CMS DataFactory, read through reflection on its
 * non-public fields; scheduled jobs found through ScheduledJob.List; and the URL rewriter's
 * decisions. The module keeps a static _instanceCount, which the tests reset by reflection to act
 * as a fresh application domain, and the first module started after a reset does the wiring. The
 * static _started module is disposed and replaced on each Restart, so jobs are registered again
 * against the same job store.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using EPiServer.DataAbstraction;
using EPiServer.Web;
using ImageStoreNET;
using ImageStoreNET.Classes.Data;
using Xunit;
using Pages = EPiServer.DataFactory;

namespace Tests.ImageStoreNET {
    /// <summary>
    /// The image bank's HTTP module as the example site starts it (web.config lists it before the CMS's
    /// URL rewriter): its page handlers, its scheduled jobs in the CMS's job store, and its paths kept out
    /// of URL rewriting.
    /// </summary>
    public class SiteModuleTests : IDisposable {
        /// <summary>
        /// Names of the non-public fields behind the CMS DataFactory's page events, read by
        /// ModuleHandlers in this order.
        /// </summary>
        static readonly string[] PageEvents = { "CreatedPage", "SavedPage", "DeletedPage", "SavingPage" };
        readonly ImageBankDatabase _database = new ImageBankDatabase();

        public void Dispose() {
            _database.Dispose();
        }

        /// <summary>How many handlers of the module each page event of the CMS calls.</summary>
        static List<int> ModuleHandlers() {
            List<int> counts = new List<int>();
            foreach (string name in PageEvents) {
                // An event's backing field holds the combined delegate, or null when nothing
                // subscribed, which counts as zero handlers.
                Delegate handlers = (Delegate)typeof(Pages).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Pages.Instance);
                int count = 0;
                foreach (Delegate handler in handlers == null ? new Delegate[0] : handlers.GetInvocationList())
                    if (handler.Target is PluginStartup) count++;
                counts.Add(count);
            }
            return counts;
        }

        static List<int> Plus(List<int> counts, int n) {
            // Adds n to every count; for example [0, 0, 1, 0] with n 1 gives [1, 1, 2, 1].
            return counts.ConvertAll(delegate(int c) { return c + n; });
        }

        /// <summary>Forgets the modules that other tests started and left running, as a new application domain would.</summary>
        static void NewDomain() {
            // With the count at zero, the next Init acts as the first module's.
            typeof(PluginStartup).GetField("_instanceCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        }

        [Fact]
        public void TheFirstModuleWiresThePageHandlersOnceAndItsDisposeUnwiresThem() {
            NewDomain();
            // The checks compare against this baseline rather than zero, because modules from
            // other tests may still be subscribed.
            List<int> before = ModuleHandlers();
            PluginStartup first = new PluginStartup();
            first.Init(null);
            PluginStartup second = new PluginStartup();
            second.Init(null);
            // Two modules were started, but only the first adds one handler to each event.
            Assert.Equal(Plus(before, 1), ModuleHandlers());

            // The second module, which wired nothing, may be disposed first.
            second.Dispose();
            Assert.Equal(Plus(before, 1), ModuleHandlers());
            // Disposing the first module removes its handlers; a second Dispose finds nothing to
            // remove and leaves the counts as they were.
            first.Dispose();
            Assert.Equal(before, ModuleHandlers());
            first.Dispose();
            Assert.Equal(before, ModuleHandlers());
        }

        static List<ScheduledJob> Jobs(string typeName) {
            List<ScheduledJob> jobs = new List<ScheduledJob>();
            foreach (ScheduledJob job in ScheduledJob.List())
                if (job.TypeName == typeName) jobs.Add(job);
            return jobs;
        }

        /// <summary>
        /// Static, so each Restart, from any test instance, disposes the module the previous
        /// Restart started.
        /// </summary>
        static PluginStartup _started = new PluginStartup();

        /// <summary>Stops the module that this class started, and starts a new one, as a restarted site does.</summary>
        static void Restart() {
            _started.Dispose();
            NewDomain();
            _started = new PluginStartup();
            _started.Init(null);
        }

        [Fact]
        public void StartingTheModuleRegistersTheFiveJobsOnceAndRepairsThemOnTheNextStart() {
            Restart();
            // A second start must not add jobs beside those the first one registered, which
            // Assert.Single then checks for each type.
            Restart();
            string[] types = { "ConversionJob", "ImportJob", "CleanupJob", "ArchiverNotificationJob", "ShoppingJob" };
            foreach (string type in types)
                Assert.Single(Jobs("ImageStoreNET.Scheduler." + type));
            ScheduledJob cleanup = Jobs("ImageStoreNET.Scheduler.CleanupJob")[0];
            Assert.Equal("Execute", cleanup.MethodName);
            Assert.Equal(ScheduledIntervalType.Hours, cleanup.IntervalType);
            Assert.True(cleanup.IsEnabled && cleanup.IsStaticMethod);
            // GetJobId finds a job by method, type name and assembly name; an unknown type gives
            // Guid.Empty.
            Guid id = DataFactory.Instance.IScheduledJob.GetJobId("Execute", cleanup.TypeName, "ImageStoreNET");
            Assert.Equal(cleanup.ID, id);
            Assert.Equal(cleanup.NextExecution, DataFactory.Instance.IScheduledJob.NextExecution(id));
            Assert.Equal(Guid.Empty, DataFactory.Instance.IScheduledJob.GetJobId("Execute", "Other", "ImageStoreNET"));

            // A copy under the job's old name goes; a job whose settings were lost gets them back, and
            // an interval an administrator set is kept.
            ScheduledJob copy = Jobs("ImageStoreNET.Scheduler.CleanupJob")[0];
            // With ID set to Guid.Empty, Save stores the copy as a new job under the old name.
            copy.ID = Guid.Empty;
            copy.Name = "QuasaRo_CleanupJob";
            copy.Save();
            // The import job loses its interval, method and next run time.
            ScheduledJob import = Jobs("ImageStoreNET.Scheduler.ImportJob")[0];
            import.IntervalLength = 0;
            import.IntervalType = ScheduledIntervalType.None;
            import.MethodName = "Run";
            import.NextExecution = DateTime.MinValue;
            import.Save();
            ScheduledJob shopping = Jobs("ImageStoreNET.Scheduler.ShoppingJob")[0];
            // An administrator's change to the shopping job's interval length, which the next
            // start must leave alone.
            shopping.IntervalLength = 7;
            shopping.Save();
            Restart();

            // Only the original cleanup job, matched by ID, remains after the restart.
            Assert.Equal(new[] { cleanup.ID }, Jobs("ImageStoreNET.Scheduler.CleanupJob").ConvertAll(delegate(ScheduledJob j) { return j.ID; }));
            import = Jobs("ImageStoreNET.Scheduler.ImportJob")[0];
            // The lost settings are restored: every 5 weeks, method Execute, next run more than
            // nine minutes ahead.
            Assert.Equal(5, import.IntervalLength);
            Assert.Equal(ScheduledIntervalType.Weeks, import.IntervalType);
            Assert.Equal("Execute", import.MethodName);
            Assert.True(import.NextExecution > DateTime.Now.AddMinutes(9));
            Assert.Equal(7, Jobs("ImageStoreNET.Scheduler.ShoppingJob")[0].IntervalLength);
        }

        [Fact]
        public void ImageBankPathsAreKeptOutOfUrlRewriting() {
            new PluginStartup().Init(null);
            UrlRewriteModule rewriter = new UrlRewriteModule();
            rewriter.Init(new HttpApplication());

            EPiServer.UrlBuilder page = new EPiServer.UrlBuilder("/Cms.aspx?id=2");
            // A CMS page URL is still rewritten: the query's id moves into the path.
            Assert.True(rewriter.ConvertToExternal(page));
            Assert.Equal("/id/2/Cms.aspx", page.ToString());
            EPiServer.UrlBuilder image = new EPiServer.UrlBuilder("/ImageStoreNET/Images/id_3/QuasaRoHandler.aspx?id=2");
            // Under /ImageStoreNET/ the URL is left as it is, even with an id in the query.
            Assert.False(rewriter.ConvertToExternal(image));
            // Inward, a path that continues with imagestorenet in lower case, or with QuasaRo, is
            // refused, while an ordinary Images folder is still rewritten.
            Assert.False(rewriter.ConvertToInternal(new EPiServer.UrlBuilder("/id/2/imagestorenet/Images/id_3/QuasaRoHandler.aspx")));
            Assert.False(rewriter.ConvertToInternal(new EPiServer.UrlBuilder("/id/2/QuasaRo/Images/a.png")));
            Assert.True(rewriter.ConvertToInternal(new EPiServer.UrlBuilder("/id/2/Images/a.png")));

            // Rewriting HTML changes the page link and leaves the image URL untouched.
            string html = new HtmlRewriteToExternal(rewriter).RewriteHtml(
                "<a href=\"/Cms.aspx?id=2\">page</a><img src=\"/ImageStoreNET/Images/id_3/QuasaRoHandler.aspx?id=2\">");
            Assert.Equal("<a href=\"/id/2/Cms.aspx\">page</a><img src=\"/ImageStoreNET/Images/id_3/QuasaRoHandler.aspx?id=2\">", html);
        }
    }
}
