namespace QuasaRoOfficeData
{
	/// <summary>
	/// Summary description for ExternImageData.
	/// </summary>
	public class ExternImageData : ExternDataBase
    {
        string _filename;
        int _id;
        /// <summary>
        /// Can be null when no list of conversion formats has been set.
        /// </summary>
        ExternConversioFormatData[] _conversioFormats;
        /// <summary>
        /// Filename without extension
        /// </summary>
        public string Filename
        {
            get
            {
                return _filename;
            }
            set
            {
                _filename = value;
            }
        }

        /// <summary>
        /// Hides the base id, which the id constructor sets to the same value; ExternImageDataList.GetById
        /// reads this one.
        /// </summary>
        public new int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Returns the stored array itself, so changes to its items show through this object.
        /// </summary>
        public ExternConversioFormatData[] ConversionFormats
        {
            get
            {
                return _conversioFormats;
            }
            set
            {
                _conversioFormats = value;
            }
        }

		/// <summary>
		/// The file name is stored as given.
		/// </summary>
		public ExternImageData(int id, string fileName) : base(id)
		{
            _filename = fileName;
            _id = id;
        }
        
        public ExternImageData()
        {
		}
	}
}
