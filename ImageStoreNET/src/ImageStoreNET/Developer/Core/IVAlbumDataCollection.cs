using System;
using System.Collections;

namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// A list of albums, parents before their children when it comes from IVDataFactory.
	/// </summary>
	public class IVAlbumDataCollection : CollectionBase
	{
		public IVAlbumData this[int i]
		{
			get { return (IVAlbumData)List[i]; }
		}

		public int Add(IVAlbumData albumData)
		{
			return List.Add(albumData);
		}

		/// <summary>
		/// Adds the albums of another collection to the end of this one.
		/// </summary>
		public void AddRange(IVAlbumDataCollection albums)
		{
			foreach (IVAlbumData album in albums)
				Add(album);
		}

		protected override void OnValidate(Object value)
		{
			if (!(value is IVAlbumData))
				throw new ArgumentException("value must be of type IVAlbumData.");
		}
	}
}
