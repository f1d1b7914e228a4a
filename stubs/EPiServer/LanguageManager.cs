// Stand-in for the EPiServer CMS 5 host: translations from the language files of a folder. Each
// *.xml file holds <languages><language id="en"><Section><Key>text</Key></Section>...</language>;
// the key "/Section/Key" gives "text". The folder is ~/lang in a web site, else lang beside the
// program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web.Hosting;
using System.Xml;

namespace EPiServer.Core
{
    public class LanguageManager
    {
        private static LanguageManager _instance;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public LanguageManager(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                foreach (XmlElement language in document.SelectNodes("/languages/language"))
                    Read(language.GetAttribute("id"), "", language);
            }
        }

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LanguageManager(DefaultFolder());
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>The text of the key in the current UI language, else in English, else the fallback.</summary>
        public string TranslateFallback(string key, string fallback)
        {
            string text = Find(key, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? Find(key, "en");
            return text ?? fallback;
        }

        /// <summary>The text of the key in the given language, or the fallback when it has none.</summary>
        public string TranslateFallback(string key, string fallback, string language)
        {
            return Find(key, language) ?? fallback;
        }

        private string Find(string key, string language)
        {
            string text;
            return key != null && _texts.TryGetValue(language + ":" + key.TrimEnd('/'), out text) ? text : null;
        }

        private void Read(string language, string path, XmlElement element)
        {
            bool hasChildElements = false;
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                {
                    hasChildElements = true;
                    Read(language, path + "/" + child.Name, (XmlElement)child);
                }
            }
            if (!hasChildElements && path.Length > 0)
                _texts[language + ":" + path] = element.InnerText;
        }

        private static string DefaultFolder()
        {
            return HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/lang") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang");
        }
    }
}
