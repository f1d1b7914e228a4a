using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using ImageStoreNET.Classes.Data;

namespace ImageStoreNET.Classes.Util
{
    /// <summary>
    /// An image-bank URL: {root}ImageStoreNET/Images/{settings}/QuasaRoHandler.aspx, where each
    /// setting that differs from its default is one path segment "name_value" in a fixed order:
    /// id (file id), filename (file name), st (storage), cf (conversion format), s (scopes), w, h, dpi, q
    /// (compression quality), ar_0 (aspect ratio not kept), um_1 (unsharp mask), dl_1 (download),
    /// icc (profile) and ft (format type). The settings sit in the path, so that a query such as the
    /// mirroring "?exp=" can follow the handler name.
    /// </summary>
    public class UrlBuilder
    {
        private const string Folder = "ImageStoreNET/Images/";
        private const string Handler = "QuasaRoHandler.aspx";
        private static readonly Regex Reference = new Regex(@"[^\s""'<>()=?#~]*/" + Folder + @"[^\s""'<>?#~]*?" + Regex.Escape(Handler), RegexOptions.IgnoreCase);

        private string _prefix;

        public UrlBuilder()
        {
            Id = -1;
            PreserveAspectRatio = true;
            StorageType = ImageStorageTypes.Database;
        }

        public int Id { get; set; }
        public string Filename { get; set; }
        public ImageStorageTypes StorageType { get; set; }
        public int ConversionFormatId { get; set; }
        public ImageScopes Scope { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Dpi { get; set; }
        public int CompressionQuality { get; set; }
        public bool PreserveAspectRatio { get; set; }
        public bool UnsharpMask { get; set; }
        public bool Download { get; set; }
        public string ICCProfile { get; set; }
        public ConversionFormatTypes ConversionFormatType { get; set; }

        public void AddImageScope(ImageScopes scope)
        {
            Scope |= scope;
        }

        public bool HasScope(ImageScopes scope)
        {
            return (Scope & scope) == scope;
        }

        /// <summary>
        /// Reads an image-bank URL, absolute or relative; anything from a "?", "#" or "~" on is not
        /// part of it. Null when the text is not an image-bank URL.
        /// </summary>
        public static UrlBuilder ParseUrl(string url)
        {
            if (url == null) return null;
            int end = url.IndexOfAny(new char[] { '?', '#', '~' });
            string path = (end >= 0 ? url.Substring(0, end) : url).Trim();
            int folder = path.IndexOf("/" + Folder, StringComparison.OrdinalIgnoreCase);
            if (folder < 0 || !path.EndsWith("/" + Handler, StringComparison.OrdinalIgnoreCase)) return null;
            UrlBuilder builder = new UrlBuilder();
            builder._prefix = path.Substring(0, folder + 1 + Folder.Length);
            string settings = path.Substring(builder._prefix.Length, path.Length - builder._prefix.Length - Handler.Length);
            foreach (string segment in settings.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = segment.IndexOf('_');
                if (separator <= 0 || !builder.Set(segment.Substring(0, separator), Uri.UnescapeDataString(segment.Substring(separator + 1)))) return null;
            }
            return builder;
        }

        private bool Set(string name, string value)
        {
            int number;
            bool isNumber = int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            switch (name)
            {
                case "filename": Filename = value; return true;
                case "icc": ICCProfile = value; return true;
                case "id": Id = number; break;
                case "st": StorageType = (ImageStorageTypes)number; break;
                case "cf": ConversionFormatId = number; break;
                case "s": Scope = (ImageScopes)number; break;
                case "w": Width = number; break;
                case "h": Height = number; break;
                case "dpi": Dpi = number; break;
                case "q": CompressionQuality = number; break;
                case "ar": PreserveAspectRatio = number != 0; break;
                case "um": UnsharpMask = number != 0; break;
                case "dl": Download = number != 0; break;
                case "ft": ConversionFormatType = (ConversionFormatTypes)number; break;
                default: return false;
            }
            return isNumber;
        }

        /// <summary>
        /// Every image-bank URL in a text or HTML, in order; an empty array when there is none.
        /// </summary>
        public static UrlBuilder[] ParseDataForImageReferences(string data)
        {
            List<UrlBuilder> found = new List<UrlBuilder>();
            if (!string.IsNullOrEmpty(data))
            {
                foreach (Match match in Reference.Matches(data))
                {
                    UrlBuilder builder = ParseUrl(match.Value);
                    if (builder != null) found.Add(builder);
                }
            }
            return found.ToArray();
        }

        public override string ToString()
        {
            StringBuilder url = new StringBuilder(_prefix ?? DataFactory.Instance.IConfig.RootDir() + Folder);
            Append(url, "id", Id > 0, Id);
            Append(url, "filename", !string.IsNullOrEmpty(Filename), Escape(Filename));
            Append(url, "st", StorageType != ImageStorageTypes.Database, (int)StorageType);
            Append(url, "cf", ConversionFormatId > 0, ConversionFormatId);
            Append(url, "s", Scope != ImageScopes.None, (int)Scope);
            Append(url, "w", Width > 0, Width);
            Append(url, "h", Height > 0, Height);
            Append(url, "dpi", Dpi > 0, Dpi);
            Append(url, "q", CompressionQuality > 0, CompressionQuality);
            Append(url, "ar", !PreserveAspectRatio, 0);
            Append(url, "um", UnsharpMask, 1);
            Append(url, "dl", Download, 1);
            Append(url, "icc", !string.IsNullOrEmpty(ICCProfile), Escape(ICCProfile));
            Append(url, "ft", ConversionFormatType != ConversionFormatTypes.None, (int)ConversionFormatType);
            return url.Append(Handler).ToString();
        }

        private static void Append(StringBuilder url, string name, bool isSet, object value)
        {
            if (isSet) url.Append(name).Append('_').Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append('/');
        }

        private static string Escape(string value)
        {
            return value == null ? null : Uri.EscapeDataString(value).Replace("~", "%7E");
        }
    }
}
