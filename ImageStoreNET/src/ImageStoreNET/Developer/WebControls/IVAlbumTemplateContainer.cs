using System.Web.UI;
using ImageStoreNET.Developer.Core;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// Holds one instance of an IVAlbumTree template; binding expressions reach the album
	/// through Container.DataItem.
	/// </summary>
	public class IVAlbumTemplateContainer : Control, INamingContainer
	{
		private IVAlbumData _dataItem;

		public IVAlbumTemplateContainer(IVAlbumData dataItem)
		{
			_dataItem = dataItem;
		}

		public IVAlbumData DataItem
		{
			get { return _dataItem; }
		}
	}
}
