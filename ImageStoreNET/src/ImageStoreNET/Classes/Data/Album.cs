using System;
using System.Collections.Generic;

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// An album of the image bank. Album 1 is the root; Id 0 means not stored yet (DataFactory.UpdateAlbum
    /// stores it and sets the id). Children, metadata fields and formats are read when first used.
    /// </summary>
    public class Album
    {
        private MetaDataList _metaData;

        public Album(string name, int id)
        {
            Name = name;
            Id = id;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int ParentAlbumId { get; set; }

        /// <summary>
        /// The names from the top album down to this one, as "/Top/Child"; the root album gives "".
        /// </summary>
        public string AlbumPath
        {
            get
            {
                if (ParentAlbumId <= 0) return "";
                Album parent = DataFactory.Instance.GetAlbum(ParentAlbumId);
                return (parent == null ? "" : parent.AlbumPath) + "/" + Name;
            }
        }

        public List<Album> ChildAlbums
        {
            get { return DataFactory.Instance.GetChildAlbums(Id); }
        }

        /// <summary>
        /// The metadata fields that files of this album carry; stored by DataFactory.UpdateAlbum.
        /// </summary>
        public MetaDataList MetaData
        {
            get
            {
                if (_metaData == null) _metaData = DataFactory.Instance.GetAlbumMetaData(Id);
                return _metaData;
            }
        }

        public ConversionFormatList ConversionFormats
        {
            get { return DataFactory.Instance.GetAlbumConversionFormats(Id); }
        }
    }
}
