/*
 * Two IMirroringProperty implementations read and rewrite the raw text of image properties during
 * mirroring: one for image-type values such as "url~id~alt", one for url values. An exported value
 * ends in "~exp:" followed by a path and file name. IsExported and IsImported test only for
 * "exp:", GetVirtualFilename returns what follows the last "exp:", and SetImageFileName replaces
 * any earlier suffix. SetNewId strips that suffix and points the url at a new file name or
 * database id. Several url-class methods leave values without "QuasaRoHandler.aspx" alone, and
 * only that class reads or sets conversion formats.
 */
using System;
using System.IO;
using System.Web;
using EPiServer.Core;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Handlers;
using ImageStoreNET.Classes.Util;
using ImageStoreNET.EPiServer5.Data;
using Se.AlteTec;

namespace QuasaRo.EPiServer5.Mirroring
{
    /// <summary>
    /// ImageType
    /// </summary>
    internal class MirroringPropertyImageType : IMirroringProperty
    {
        #region IMirroringProperty Members

        public DataObject GetDataObject(RawProperty rawProperty)
        {
            // The id of the parsed url selects the data object; dataObject starts null and is
            // returned as GetDataObject leaves it.
            UrlBuilder url = UrlBuilder.ParseUrl(rawProperty.Value);
            DataObject dataObject = null;
            DataFactory.Instance.GetDataObject(url.Id, out dataObject);
            return dataObject;
        }

        public FileInfo GetExportingFile(RawProperty rawProperty)
        {
            // The whole raw value, suffix included, is handed to ParseUrlAndGetImage, and the File
            // of its result is the file to export.
            return ImageHandler.ParseUrlAndGetImage(rawProperty.Value).File;
        }

        public string GetVirtualFilename(RawProperty rawProperty)
        {
            // virtual filename is last in stream. Seperated by exp:
            // format(IFile */PhlexPicture.png~-1~~exp:Mirroring/Pics/620/Raclette.png)
            string currentValue = rawProperty.Value;
            // Takes everything after the last "exp:"; for example
            // "...~exp:Mirroring/Pics/620/Raclette.png" gives "Mirroring/Pics/620/Raclette.png".
            return currentValue.Substring(currentValue.LastIndexOf("exp:") + 4);
        }

        public RawProperty SetNewId(RawProperty rawProperty, string newId)
        {
            string currentValue = rawProperty.Value;
            int newIdInt;
            // TryParse leaves newIdInt at 0 when newId is not a number; the number is used only in
            // the database branch.
            int.TryParse(newId, out newIdInt);

            // Remove virtual file
            if (currentValue.Contains("exp:"))
            {
                // Cuts one character before "exp:", which drops the '~' that SetImageFileName puts
                // in front of it.
                currentValue = currentValue.Substring(0, currentValue.IndexOf("exp:") - 1);
            }
            string additionalValue = "";
            // Everything from the first '?' or '~' onward is kept aside and appended after the
            // rewritten url, so any query part and the "~id~alt" fields survive the id change.
            int rest = currentValue.IndexOfAny(new char[] { '?', '~' });
            if (rest >= 0)
            {
                // For example "/a.png~12~Logo" splits into the url "/a.png" and the kept part
                // "~12~Logo".
                additionalValue = currentValue.Substring(rest);
                currentValue = currentValue.Substring(0, rest);
            }

            UrlBuilder url = UrlBuilder.ParseUrl(currentValue);
            // Non-database storage takes newId as the file name and id -1, and a matching "~id~"
            // field becomes "~-1~". Database storage keeps the file name and puts the parsed
            // number in both places; for example id 12 with newId "30" turns "~12~Logo" into
            // "~30~Logo".
            if (url.StorageType != ImageStorageTypes.Database)
            {
                // INTERNAL
                if (additionalValue.Contains("~" + url.Id + "~"))
                {
                    additionalValue = additionalValue.Replace("~" + url.Id + "~", "~-1~");
                }
                url.Filename = newId;
                url.Id = -1;
            }
            else
            {
                // DATABASE
                if (additionalValue.Contains("~" + url.Id + "~"))
                {
                    additionalValue = additionalValue.Replace("~" + url.Id + "~", "~" + newIdInt + "~");
                }
                url.Id = newIdInt;
            }
            // The rebuilt url plus the kept suffix becomes the new value; the exp part stays
            // removed.
            rawProperty.Value = url + additionalValue;
            return rawProperty;
        }

        public bool IsImported(RawProperty rawProperty)
        {
            // A value counts as imported exactly when it has no "exp:", so IsImported and
            // IsExported always return opposite results.
            return !rawProperty.Value.Contains("exp:");
        }

        public bool IsExported(RawProperty rawProperty)
        {
            return rawProperty.Value.Contains("exp:");
        }

        public RawProperty SetImageFileName(RawProperty rawProperty, string filename)
        {
            string value = rawProperty.Value;
            if (value != null)
            {
                // there is already an exportfile on the property so remove the old one
                if (value.Contains("exp:"))
                {
                    // Cuts one character before "exp:", so the old '~' goes too and is added back
                    // with the new suffix; a null value is returned unchanged.
                    value = value.Substring(0, value.IndexOf("exp:") - 1);
                }
                rawProperty.Value = value + "~exp:" + UriUtil.EnsureSlashAtEnd(DataFactory.Instance.MirroringVirtualPath) +
                                    filename;
            }
            return rawProperty;
        }


        public ImageStorageTypes GetImportImageStorageTypes(RawProperty rawProperty)
        {
            string value = rawProperty.Value;
            if (value.Contains("exp:"))
            {
                // The exp suffix and any query part are cut off before parsing. Only Internal
                // storage is reported as Internal; any other type counts as Database.
                value = value.Substring(0, value.IndexOf("exp:") - 1);
            }
            if (value.Contains("?"))
            {
                value = value.Substring(0, value.IndexOf("?"));
            }
            UrlBuilder url = UrlBuilder.ParseUrl(value);
            if (url.StorageType == ImageStorageTypes.Internal)
            {
                return ImageStorageTypes.Internal;
            }
            return ImageStorageTypes.Database;
        }

        public ConversionFormat GetExportConversionFormat(RawProperty rawProperty)
        {
            // Image-type values return no conversion format.
            return null;
        }

        public RawProperty SetImportConversionFormat(RawProperty rawProperty, int formatId)
        {
            // The format id is ignored and the property is returned unchanged.
            return rawProperty;
        }

        #endregion
    }

    /// <summary>
    /// ImageURLType
    /// </summary>
    internal class MirroringPropertyURL : IMirroringProperty
    {
        #region IMirroringProperty Members

        /// <summary>
        /// We check if RawProperty is really an quasaro property
        /// </summary>
        public DataObject GetDataObject(RawProperty rawProperty)
        {
            string currentValue = rawProperty.Value;

            // Values that do not point at QuasaRoHandler.aspx are ordinary links, so they yield
            // no data object and no export file.
            if (!currentValue.Contains("QuasaRoHandler.aspx"))
            {
                return null;
            }
            // Parses the full value, including any exp suffix, to get the id.
            UrlBuilder url = UrlBuilder.ParseUrl(rawProperty.Value);
            DataObject dataObject = null;
            DataFactory.Instance.GetDataObject(url.Id, out dataObject);
            return dataObject;
        }

        /// <summary>
        /// We check if RawProperty is really an quasaro property
        /// </summary>
        public FileInfo GetExportingFile(RawProperty rawProperty)
        {
            string currentValue = rawProperty.Value;

            if (!currentValue.Contains("QuasaRoHandler.aspx"))
            {
                return null;
            }
            return ImageHandler.ParseUrlAndGetImage(rawProperty.Value).File;
        }

        public string GetVirtualFilename(RawProperty rawProperty)
        {
            string virtualFilename = null;
            // Unlike the image-type class, a value without "exp:" gives null instead of a
            // substring.
            if (IsExported(rawProperty))
            {
                // virtual filename is last in stream. Seperated by exp:
                // format(DialogHandler.ashx?id=3944~~exp:Mirroring/Pics/620/Raclette.png)
                string currentValue = rawProperty.Value;
                virtualFilename = currentValue.Substring(currentValue.LastIndexOf("exp:") + 4);
            }
            return virtualFilename;
        }

        /// <summary>
        /// We check if RawProperty is really an quasaro property
        /// </summary>
        public RawProperty SetNewId(RawProperty rawProperty, string newId)
        {
            string currentValue = rawProperty.Value;

            if (!currentValue.Contains("QuasaRoHandler.aspx"))
            {
                return rawProperty;
            }
            int newIdInt;
            // TryParse leaves newIdInt at 0 when newId is not a number.
            int.TryParse(newId, out newIdInt);

            if (currentValue.Contains("exp:"))
            {
                currentValue = currentValue.Substring(0, currentValue.IndexOf("exp:") - 1);
            }

            UrlBuilder url = UrlBuilder.ParseUrl(currentValue);

            // Internal storage takes newId as the file name with id -1; any other storage clears
            // the file name and uses the parsed number. The value is rebuilt from url.ToString()
            // alone, and the exp suffix is dropped.
            if (url.StorageType == ImageStorageTypes.Internal)
            {
                // INTERNAL
                url.Filename = newId;
                url.Id = -1;
            }
            else
            {
                // DATABASE
                url.Filename = "";
                url.Id = newIdInt;
            }
            rawProperty.Value = url.ToString();
            return rawProperty;
        }

        public bool IsImported(RawProperty rawProperty)
        {
            return !rawProperty.Value.Contains("exp:");
        }

        public bool IsExported(RawProperty rawProperty)
        {
            return rawProperty.Value.Contains("exp:");
        }

        public RawProperty SetImageFileName(RawProperty rawProperty, string filename)
        {
            // Only handler urls get the exp suffix; empty, null or other values are returned as
            // they are.
            if (!string.IsNullOrEmpty(rawProperty.Value) && rawProperty.Value.Contains("QuasaRoHandler.aspx"))
            {
                string value = rawProperty.Value;

                // there is already an exportfile on the property so remove the old one
                if (value.Contains("exp:"))
                {
                    value = value.Substring(0, value.IndexOf("exp:") - 1);
                }

                rawProperty.Value = value + "~exp:" +
                                    UriUtil.EnsureSlashAtEnd(DataFactory.Instance.MirroringVirtualPath) + filename;
            }
            return rawProperty;
        }


        public ImageStorageTypes GetImportImageStorageTypes(RawProperty rawProperty)
        {
            if (!string.IsNullOrEmpty(rawProperty.Value) && rawProperty.Value.Contains("QuasaRoHandler.aspx"))
            {
                string value = rawProperty.Value;
                UrlBuilder url = UrlBuilder.ParseUrl(value);
                // Only a handler url that parses as Internal reports Internal; every other value,
                // including empty ones, reports Database. The exp suffix is not stripped before
                // parsing here.
                if (url.StorageType == ImageStorageTypes.Internal)
                {
                    return ImageStorageTypes.Internal;
                }
            }
            return ImageStorageTypes.Database;
        }

        public ConversionFormat GetExportConversionFormat(RawProperty rawProperty)
        {
            if (!string.IsNullOrEmpty(rawProperty.Value) && rawProperty.Value.Contains("QuasaRoHandler.aspx"))
            {
                string currentValue = rawProperty.Value;
                UrlBuilder url = UrlBuilder.ParseUrl(currentValue);

                // A positive format id in the url looks up the data object by the url id and
                // returns the album format with that id. With no positive id or no match the
                // result is null.
                if (url.ConversionFormatId > 0)
                {
                    DataObject dataObject;
                    DataFactory.Instance.GetDataObject(url.Id, out dataObject);
                    foreach (ConversionFormat format in dataObject.Album.ConversionFormats)
                    {
                        if (format.ConversionFormatId == url.ConversionFormatId)
                        {
                            return format;
                        }
                    }
                }
            }
            return null;
        }

        public RawProperty SetImportConversionFormat(RawProperty rawProperty, int formatId)
        {
            // A format id of zero or less leaves the value unchanged. Otherwise the exp suffix is
            // removed and the url is rebuilt with the new format id.
            if (formatId > 0)
            {
                string currentValue = rawProperty.Value;

                if (currentValue.Contains("exp:"))
                {
                    currentValue = currentValue.Substring(0, currentValue.IndexOf("exp:") - 1);
                }

                UrlBuilder url = UrlBuilder.ParseUrl(currentValue);
                url.ConversionFormatId = formatId;
                rawProperty.Value = url.ToString();
            }
            return rawProperty;
        }

        #endregion
    }
}
