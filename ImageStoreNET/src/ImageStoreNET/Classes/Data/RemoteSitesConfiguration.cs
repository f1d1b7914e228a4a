/*
 * Maps the imageStoreNET.remoteSites section to typed objects: the section hands its default
 * collection out through Sites, and the collection builds one RemoteSitesConfigurationElement per
 * add entry and keys each by its url. Each element's values are read back from the configuration
 * on every property get.
 */
using System.Configuration;

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// The configuration section imageStoreNET.remoteSites: the other sites of the image bank, each
    /// an &lt;add name="" url="" userName="" password="" /&gt;. Declare it in configSections with the
    /// type "ImageStoreNET.Classes.Data.RemoteSitesConfigurationSection, ImageStoreNET".
    /// </summary>
    public class RemoteSitesConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "imageStoreNET.remoteSites";

        /// <summary>
        /// The empty name with IsDefaultCollection lets the add entries stand directly inside the
        /// section, with no wrapping element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public RemoteSitesConfigurationElementCollection Sites
        {
            get { return (RemoteSitesConfigurationElementCollection)base[""]; }
        }
    }

    public class RemoteSitesConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new RemoteSitesConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The url, not the name, is each site's key within the collection.
            return ((RemoteSitesConfigurationElement)element).Url;
        }
    }

    public class RemoteSitesConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("name")]
        public string Name { get { return (string)base["name"]; } }

        /// <summary>
        /// Being required, an add entry with no url makes reading the section fail with a
        /// configuration error.
        /// </summary>
        [ConfigurationProperty("url", IsRequired = true, IsKey = true)]
        public string Url { get { return (string)base["url"]; } }

        [ConfigurationProperty("userName")]
        public string UserName { get { return (string)base["userName"]; } }

        [ConfigurationProperty("password")]
        public string Password { get { return (string)base["password"]; } }
    }
}
