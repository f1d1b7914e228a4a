/*
 * Holds one album record: its name, its parent album's id, and an id kept in two places, the
 * read-only base id and this class's own field.
 */
namespace QuasaRoOfficeData
{
    public class ExternAlbumData : ExternDataBase
    {
        private string _albumName;
        private int _parentAlbumId;
        /// <summary>
        /// Hides the base id field; the id constructor sets both, so a lookup through ExternDataList
        /// matches it too.
        /// </summary>
        private int _id;
        
        public string AlbumName
        {
            get
            {
                return _albumName;
            }
            set
            {
                _albumName = value;
            }
        }
        
        public int ParentAlbumId
        {
            get
            {
                return _parentAlbumId;
            }
            set
            {
                _parentAlbumId = value;
            }
        }
        
        public new int Id
        {
            get
            {
                return _id;
            }
            // The setter changes only this class's field. The base id is set only through the
            // constructor and keeps its value, so an album made by the parameterless constructor
            // still has a base id of 0 after Id is set here.
            set
            {
                _id = value;
            }
        }
        
        public ExternAlbumData()
        {
        }
        
        public ExternAlbumData(int id, string albumName, int parentId) : base(id)
        {
            _albumName = albumName;
            _parentAlbumId = parentId;
            _id = id;
        }
    }
}
