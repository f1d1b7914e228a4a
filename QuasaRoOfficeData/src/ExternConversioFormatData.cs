namespace QuasaRoOfficeData
{
    /// <summary>
    /// Summary description for ExternConversioFormatData.
    /// </summary>
    public class ExternConversioFormatData : ExternDataBase
    {
        /// <summary>
        /// Hides the base id; the id constructor sets both, so ExternDataList.GetById, which reads
        /// the base Id, finds the item.
        /// </summary>
        private int _id;
        private string _translatedName;
        
        public ExternConversioFormatData(int id, string translatedName) : base(id)
        {
            _id = id;
            _translatedName = translatedName;
        }
        
        public ExternConversioFormatData()
        {
        }
        
        /// <summary>
        /// new rather than override, so code holding an ExternDataBase reads the base id, which the
        /// id constructor sets to the same value.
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
        
        public string TranslatedName
        {
            get
            {
                return _translatedName;
            }
            set
            {
                _translatedName = value;
            }
        }
    }
}
