using ImageStoreNET.Classes.Data;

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

		public string Name
		{
			get { return _format.Name; }
		}
	}
}
