using System;
using System.Collections;
using System.IO;

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// One file stored in the image bank: its record, its album, categories and metadata values.
    /// </summary>
    public class DataObject
    {
        private Album _album;
        private CategoryList _categories;
        private MetaDataList _metaData;

        public int Id { get; set; }
        public int AlbumId { get; set; }
        /// <summary>The name of the file in the image folder.</summary>
        public string Filename { get; set; }
        /// <summary>The name the file had when it was added.</summary>
        public string OriginalFilename { get; set; }
        public DateTime DateAdded { get; set; }
        public long PhysicalFileSize { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>The extension of the original name, without the dot ("" when it has none).</summary>
        public string OriginalFileExtension
        {
            get { return Path.GetExtension(OriginalFilename ?? "").TrimStart('.'); }
        }

        public bool IsImage
        {
            get { return Array.IndexOf(new string[] { "jpg", "jpeg", "gif", "png", "bmp", "tif", "tiff" }, OriginalFileExtension.ToLower()) >= 0; }
        }

        public Album Album
        {
            get
            {
                if (_album == null) _album = DataFactory.Instance.GetAlbum(AlbumId);
                return _album;
            }
        }

        public string TranslatedAlbumName
        {
            get { return Album == null ? "" : Album.Name; }
        }

        public CategoryList Categories
        {
            get
            {
                if (_categories == null) _categories = DataFactory.Instance.GetImageCategories(Id);
                return _categories;
            }
        }

        /// <summary>
        /// The file's metadata fields, each with the file's value.
        /// </summary>
        public MetaDataList MetaData
        {
            get
            {
                if (_metaData == null) _metaData = DataFactory.Instance.GetImageMetaData(Id);
                return _metaData;
            }
        }

        /// <summary>
        /// The text that stands for the file: the first value of a field used as alt text, else
        /// the original file name.
        /// </summary>
        public string MetaDataDefaultValue
        {
            get
            {
                foreach (MetaData metaData in MetaData)
                {
                    if (metaData.UseAsAltText && !string.IsNullOrEmpty(metaData.Value)) return metaData.Value;
                }
                return OriginalFilename;
            }
        }
    }

    public class DataObjectList : CollectionBase
    {
        public DataObject this[int index]
        {
            get { return (DataObject)List[index]; }
        }

        public int Add(DataObject dataObject)
        {
            return List.Add(dataObject);
        }

        public DataObject GetDataObjectById(int id)
        {
            foreach (DataObject dataObject in List)
            {
                if (dataObject.Id == id) return dataObject;
            }
            return null;
        }
    }
}
