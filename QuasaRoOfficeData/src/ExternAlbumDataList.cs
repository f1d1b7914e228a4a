/*
 * Gives album-typed access over the base list. The indexer casts each stored item to
 * ExternAlbumData, and Add, Remove, Insert and GetIndex pass straight to the same validated inner
 * list.
 */
namespace QuasaRoOfficeData
{
	/// <summary>
	/// Summary description for ExternAlbumDataList.
	/// </summary>
	public class ExternAlbumDataList : ExternDataList
    {
		public ExternAlbumDataList()
        {
		}
		
		public new ExternAlbumData this[int i] 
        {
			get 
            {
				return (ExternAlbumData) List[i];
			}
			set 
            {
				List[i] = value;
			}
		}
		
		public int Add(ExternAlbumData data) 
        {
			return List.Add(data);
		}
		
		public void Remove(ExternAlbumData data) 
        {
			List.Remove(data);
		}
		
        public int GetIndex(ExternAlbumData data)
        {
            for(int i=0; i< this.Count; i++)
            {
                if (this[i] == data)
                {
                    return i;
                }
            }
            return -1;
        }

		public void Insert(int index, ExternAlbumData data) 
        {
			List.Insert(index, data);
		}

        /// <summary>
        /// Unlike the base GetById, this compares the album's own Id field, so an album whose Id
        /// was reassigned is found by the new value. It scans in order and returns the first match,
        /// or null.
        /// </summary>
        public new ExternAlbumData GetById(int id)
        {
            for(int i=0; i < this.Count; i++)
            {
                if (this[i].Id == id)
                {
                    return this[i];
                }
            }
            
            return null;
        }
    }
}
