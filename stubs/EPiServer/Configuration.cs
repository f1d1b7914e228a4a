// Stand-in for the EPiServer CMS 5 host: the site settings.
using System.Web.Hosting;

namespace EPiServer.Configuration
{
    public class Settings
    {
        private static readonly Settings _instance = new Settings();

        public static Settings Instance
        {
            get { return _instance; }
        }

        /// <summary>The site's name: the web site's name.</summary>
        public string SiteDisplayName
        {
            get { return HostingEnvironment.SiteName ?? "EPiServer"; }
        }
    }
}
