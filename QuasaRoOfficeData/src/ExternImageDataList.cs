/*
 * Image-typed counterpart of the base list. Its indexer casts stored items to ExternImageData, and
 * its add, remove, insert and index methods work on the same inner list and the same validation
 * hooks.
 */
namespace QuasaRoOfficeData
{
	/// <summary>
	/// Summary description for ExternImageDataList.
	/// </summary>
	public class ExternImageDataList : ExternDataList
    {
		public ExternImageDataList()
        {
		}
        
		public new ExternImageData this[int i] 
        {
			get 
            {
				return (ExternImageData) List[i];
			}
			set 
            {
				List[i] = value;
			}
		}
		
		public int Add(ExternImageData data) 
        {
			return List.Add(data);
		}
		
		public void Remove(ExternImageData data) 
        {
			List.Remove(data);
		}
		
        public int GetIndex(ExternImageData data)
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

		public void Insert(int index, ExternImageData data) 
        {
			List.Insert(index, data);
		}

        public new ExternImageData GetById(int id)
        {
            for(int i=0; i < this.Count; i++)
            {
                // Reads ExternImageData.Id, the image's own field, not the base Id that
                // ExternDataList.GetById reads. The two agree for images built with the id
                // constructor until Id is reassigned.
                if (this[i].Id == id)
                {
                    return this[i];
                }
            }
            
            return null;
        }
    }
}
