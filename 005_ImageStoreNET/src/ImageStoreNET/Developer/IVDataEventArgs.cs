using ImageStoreNET.CMS.Data;
namespace ImageStoreNET.Developer
{
	/// <summary>
	/// Represents the method that will handle some data events of the QuasaRo.
	/// </summary>
	public delegate void IVDataEventHandler(object source, IVDataEventArgs e);
}
