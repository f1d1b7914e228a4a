using System.Xml;

namespace Installation.Configuration
{
	/// <summary>
	/// A virtual folder to create in the selected site: its name, its physical folder (Value, with
	/// variables) and the sub-folders to make there; attributes Name, Value, Overwrite,
	/// IsApplication, and a SubFolders element with one child per sub-folder.
	/// </summary>
	public class VirtualDirectorySettings
	{
		public string Name;
		public string Value;
		/// <summary>Create it even when the site already has a virtual folder of this name.</summary>
		public bool Overwrite;
		public bool IsApplication;
		public string[] SubFolders;

		public VirtualDirectorySettings(XmlElement element)
		{
			Name = element.GetAttribute("Name");
			Value = element.GetAttribute("Value");
			Overwrite = element.GetAttribute("Overwrite") == "true";
			IsApplication = element.GetAttribute("IsApplication") == "true";
			SubFolders = ConfigurationFactory.List(element, "SubFolders");
		}
	}
}
