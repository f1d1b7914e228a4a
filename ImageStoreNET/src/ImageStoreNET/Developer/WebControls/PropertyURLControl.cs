using EPiServer.Web.PropertyControls;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// Edits the image bank URL that a PropertyQuasaRoURL holds.
	/// The value is typed or posted in the edit field; the file picker dialog is not part of this
	/// assembly.
	/// </summary>
	public class PropertyURLControl : PropertyStringControl
	{
	}
}
