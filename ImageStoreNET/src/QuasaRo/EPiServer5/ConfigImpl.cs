using System.Web;
using EPiServer.Core;
using ImageStoreNET.CMS.EPiServerInterfaces;

namespace QuasaRo.EPiServer5
{
    /// <summary>
    /// The site's root and the CMS language texts for the image bank.
    /// </summary>
    public class ConfigImpl : IConfig
    {
        public string RootDir()
        {
            return VirtualPathUtility.AppendTrailingSlash(HttpRuntime.AppDomainAppVirtualPath ?? "/");
        }

        public string Translate(string key, string fallBack)
        {
            return LanguageManager.Instance.TranslateFallback(key, fallBack);
        }
    }
}
