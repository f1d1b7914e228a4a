using System;
using ImageStoreNET.Classes.Data;

namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// One file of the image bank, read through the Developer API.
	/// </summary>
	public class IVFileData
	{
		private DataObject _dataObject;

		internal IVFileData(DataObject dataObject)
		{
			_dataObject = dataObject;
		}

		/// <summary>
		/// Loads the file with the given id.
		/// </summary>
		/// <exception cref="IVFileNotFoundException">No file has that id.</exception>
		public IVFileData(int fileId)
		{
			DataFactory.Instance.GetDataObject(fileId, out _dataObject);
			if (_dataObject == null)
				throw new IVFileNotFoundException("File " + fileId + " not found");
		}

		public int Id
		{
			get { return _dataObject.Id; }
		}

		public string Title
		{
			get { return _dataObject.MetaDataDefaultValue; }
		}

		public string AlbumName
		{
			get { return _dataObject.TranslatedAlbumName; }
		}

		public DateTime Created
		{
			get { return _dataObject.DateAdded; }
		}

		public string FileName
		{
			get { return _dataObject.OriginalFilename; }
		}

		public long Length
		{
			get { return _dataObject.PhysicalFileSize; }
		}

		public string Extension
		{
			get { return _dataObject.OriginalFileExtension; }
		}

		public int Width
		{
			get { return _dataObject.Width; }
		}

		public int Height
		{
			get { return _dataObject.Height; }
		}

		public bool IsImage
		{
			get { return _dataObject.IsImage; }
		}

		public IVCategoryCollection Categories
		{
			get
			{
				IVCategoryCollection categories = new IVCategoryCollection();
				foreach (Category category in _dataObject.Categories)
					categories.Add(new IVCategory(category));
				return categories;
			}
		}

		/// <summary>
		/// Gets the formats the file can be converted to: those of its album.
		/// </summary>
		public IVConversionFormatCollection ConversionFormats
		{
			get { return new IVConversionFormatCollection(_dataObject.Album.ConversionFormats, Id); }
		}
	}
}
