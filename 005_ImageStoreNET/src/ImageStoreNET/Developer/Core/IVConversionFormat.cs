using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Util;

namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// A conversion format of the image bank, bound to one file.
	/// </summary>
	public class IVConversionFormat
	{
		private ConversionFormat _format;
		private int _fileId;

		internal IVConversionFormat(ConversionFormat format, int fileId)
		{
			_format = format;
			_fileId = fileId;
		}

		public int Id
		{
			get { return _format.ConversionFormatId; }
		}

		public string Name
		{
			get { return _format.Name; }
		}

		/// <summary>
		/// Gets the image bank URL of the file converted to this format.
		/// </summary>
		public string Url
		{
			get
			{
				UrlBuilder url = new UrlBuilder();
				url.Id = _fileId;
				url.ConversionFormatId = _format.ConversionFormatId;
				return url.ToString();
			}
		}
	}
}
