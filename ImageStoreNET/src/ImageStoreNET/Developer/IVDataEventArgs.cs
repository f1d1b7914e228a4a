using ImageStoreNET.CMS.Data;
namespace ImageStoreNET.Developer
{
	/// <summary>
	/// Represents the method that will handle some data events of the QuasaRo.
	/// </summary>
	public delegate void IVDataEventHandler(object source, IVDataEventArgs e);

	/// <summary>
	/// Carries the id of the file or album that a data event concerns.
	/// </summary>
	public class IVDataEventArgs : System.EventArgs
	{
		private int _id;

		public IVDataEventArgs(int id)
		{
			_id = id;
		}

		/// <summary>
		/// Gets the id of the file or album.
		/// </summary>
		public int Id
		{
			get { return _id; }
		}
	}
}
