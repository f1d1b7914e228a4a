using System;
using ImageStoreNET.Classes.Data;

namespace ImageStoreNET.Classes.Data.Util
{
    /// <summary>
    /// The XML record written beside each exported image file: what the importing site needs to
    /// find or recreate the image, its album, categories, metadata and conversion format.
    /// </summary>
    public class MirroringXmlObject
    {
        public string AlbumPath;
        public DateTime DateAdded;
        public string FileName;
        public string OriginalFileName;
        public long FileSize;
        public CategoryList CategoryCollection;
        public MetaDataList MetaDateCollection;
        public ConversionFormat ConversionFormat;
    }
}
