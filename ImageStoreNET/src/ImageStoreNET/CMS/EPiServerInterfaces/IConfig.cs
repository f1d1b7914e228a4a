namespace ImageStoreNET.CMS.EPiServerInterfaces
{
    /// <summary>
    /// The site's root and language texts (QuasaRo.EPiServer5.ConfigImpl); DataFactory.Instance.IConfig.
    /// </summary>
    public interface IConfig
    {
        /// <summary>The site's virtual root, ending in "/".</summary>
        string RootDir();

        /// <summary>The text of a language key in the user's language, else fallBack.</summary>
        string Translate(string key, string fallBack);
    }
}
