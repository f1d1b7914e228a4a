using System.Collections.Generic;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Developer.Core;
using ImageStoreNET.Developer.Security;

namespace ImageStoreNET.Developer
{
	/// <summary>
	/// The entry point of the Developer API: reads files and album trees of the image bank, and
	/// raises the data events that page developers subscribe to.
	/// </summary>
	public static class IVDataFactory
	{
		#region files

		/// <summary>
		/// Gets the file with the given id, or null when there is none.
		/// </summary>
		public static IVFileData GetFile(int fileId)
		{
			return GetFile(fileId, IVAccessLevel.ReadAccess);
		}

		/// <summary>
		/// Gets the file with the given id, or null when there is none. The image bank keeps no
		/// access rights on albums or files, so both access levels give the same files.
		/// </summary>
		public static IVFileData GetFile(int fileId, IVAccessLevel accessLevel)
		{
			DataObject dataObject;
			DataFactory.Instance.GetDataObject(fileId, out dataObject);
			return dataObject == null ? null : new IVFileData(dataObject);
		}

		#endregion

		#region albums

		/// <summary>
		/// Gets the album and all its descendants, parents before children, down to
		/// numberOfLevels levels below it (a negative number means all levels).
		/// </summary>
		public static IVAlbumDataCollection GetCompleteAlbumTree(int albumId, int numberOfLevels)
		{
			return GetTree(albumId, null, numberOfLevels);
		}

		/// <summary>
		/// Gets the album, its children, and the children of every album on the path down to
		/// openAlbumId, so that the open album and its children are shown; parents come before
		/// children, down to numberOfLevels levels (a negative number means all levels).
		/// </summary>
		public static IVAlbumDataCollection GetAlbumTree(int albumId, int openAlbumId, int numberOfLevels)
		{
			// The albums from the open one up to the root; empty when the open album lies
			// outside the tree.
			List<int> openPath = new List<int>();
			Album album = DataFactory.Instance.GetAlbum(openAlbumId);
			while (album != null && !openPath.Contains(album.Id))
			{
				openPath.Add(album.Id);
				if (album.Id == albumId)
					break;
				album = DataFactory.Instance.GetAlbum(album.ParentAlbumId);
			}
			if (!openPath.Contains(albumId))
				openPath.Clear();
			openPath.Add(albumId);
			return GetTree(albumId, openPath, numberOfLevels);
		}

		/// <summary>
		/// Lists the tree below albumId; with expand set, only the albums in it show their
		/// children.
		/// </summary>
		private static IVAlbumDataCollection GetTree(int albumId, List<int> expand, int numberOfLevels)
		{
			IVAlbumDataCollection albums = new IVAlbumDataCollection();
			Album root = DataFactory.Instance.GetAlbum(albumId);
			if (root != null)
			{
				albums.Add(new IVAlbumData(root));
				AddChildren(albums, root, expand, numberOfLevels);
			}
			return albums;
		}

		private static void AddChildren(IVAlbumDataCollection albums, Album parent, List<int> expand, int levelsLeft)
		{
			if (levelsLeft == 0 || (expand != null && !expand.Contains(parent.Id)))
				return;
			foreach (Album child in parent.ChildAlbums)
			{
				albums.Add(new IVAlbumData(child));
				AddChildren(albums, child, expand, levelsLeft - 1);
			}
		}

		#endregion

		#region events

		public static event IVDataEventHandler DeleteFileEvent;
		public static event IVDataEventHandler UploadFileEvent;
		public static event IVDataEventHandler BeforeAddFileEvent;
		public static event IVDataEventHandler AfterAddFileEvent;
		public static event IVDataEventHandler BeforeUpdateFileEvent;
		public static event IVDataEventHandler AfterUpdateFileEvent;
		public static event IVDataEventHandler DeleteAlbumEvent;
		public static event IVDataEventHandler NewAlbumEvent;
		public static event IVDataEventHandler UpdateAlbumEvent;
		public static event IVDataEventHandler BeforeInsertFile;

		private static void Raise(IVDataEventHandler handler, IVDataEventArgs e)
		{
			if (handler != null)
				handler(null, e);
		}

		internal static void OnDeleteFileEvent(IVDataEventArgs e) { Raise(DeleteFileEvent, e); }
		internal static void OnUploadFileEvent(IVDataEventArgs e) { Raise(UploadFileEvent, e); }
		internal static void OnBeforeAddFileEvent(IVDataEventArgs e) { Raise(BeforeAddFileEvent, e); }
		internal static void OnAfterAddFileEvent(IVDataEventArgs e) { Raise(AfterAddFileEvent, e); }
		internal static void OnBeforeUpdateFileEvent(IVDataEventArgs e) { Raise(BeforeUpdateFileEvent, e); }
		internal static void OnAfterUpdateFileEvent(IVDataEventArgs e) { Raise(AfterUpdateFileEvent, e); }
		internal static void OnDeleteAlbumEvent(IVDataEventArgs e) { Raise(DeleteAlbumEvent, e); }
		internal static void OnNewAlbumEvent(IVDataEventArgs e) { Raise(NewAlbumEvent, e); }
		internal static void OnUpdateAlbumEvent(IVDataEventArgs e) { Raise(UpdateAlbumEvent, e); }
		internal static void OnBeforeInsertFile(IVDataEventArgs e) { Raise(BeforeInsertFile, e); }

		#endregion
	}
}
