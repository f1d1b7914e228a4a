using System.Web.UI;
using ImageStoreNET.Developer.Core;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// Holds one instance of the IVCategoryList item template; binding expressions reach the
	/// category through Container.DataItem.
	/// </summary>
	public class IVCategoryTemplateContainer : Control, INamingContainer
	{
		private IVCategory _dataItem;

		public IVCategoryTemplateContainer(IVCategory dataItem)
		{
			_dataItem = dataItem;
		}

		public IVCategory DataItem
		{
			get { return _dataItem; }
		}
	}
}
