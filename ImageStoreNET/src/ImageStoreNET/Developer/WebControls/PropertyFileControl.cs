using EPiServer.Web.PropertyControls;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// Edits the id of the file that a PropertyQuasaRoFile holds.
	/// The value is typed or posted in the edit field; the file picker dialog is not part of this
	/// assembly.
	/// </summary>
	public class PropertyFileControl : PropertyNumberControl
	{
	}
}
