// Stand-in for the EPiServer CMS 5 host: the site settings, read from the appSettings of the
// configuration ("EPiServer.SiteDisplayName").
using System.Configuration;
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

        /// <summary>The site's name; the web site's name when the configuration gives none.</summary>
        public string SiteDisplayName
        {
            get { return ConfigurationManager.AppSettings["EPiServer.SiteDisplayName"] ?? HostingEnvironment.SiteName ?? "EPiServer"; }
        }
    }
}
