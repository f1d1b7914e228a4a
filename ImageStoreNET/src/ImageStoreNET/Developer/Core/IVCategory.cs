using ImageStoreNET.Classes.Data;

namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// One category attached to a file.
	/// </summary>
	public class IVCategory
	{
		private Category _category;

		internal IVCategory(Category category)
		{
			_category = category;
		}

		public string Name
		{
			get { return _category.Name; }
		}
	}
}
