/*
 * Base record whose id is read-only and is set only by the int constructor; the parameterless
 * constructor leaves it at 0.
 */
namespace QuasaRoOfficeData
{
    /// <summary>
    /// Summary description for ExternDataBase.
    /// </summary>
    public class ExternDataBase
    {
        private int _id;
        
        public int Id
        {
            get
            {
                return _id;
            }
        }
        
        public ExternDataBase()
        {
        }
        
        public ExternDataBase(int id)
        {
            _id = id;
        }
    }
}
