using ImageStoreNET.Classes.Data;

namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// One album of the image bank, as a node of an album tree.
	/// </summary>
	public class IVAlbumData
	{
		private Album _album;

		internal IVAlbumData(Album album)
		{
			_album = album;
		}

		public int Id
		{
			get { return _album.Id; }
		}

		public int ParentAlbumId
		{
			get { return _album.ParentAlbumId; }
		}

		public string Name
		{
			get { return _album.Name; }
		}
	}
}
