using System.Collections;
using System.IO;
using System.Xml;

namespace Installation.Configuration
{
	/// <summary>
	/// The installer's settings, read from InstallationSettings.xml beside the program. Each member
	/// is the element of the same name under the root; a list holds one child element per entry.
	/// </summary>
	public class ConfigurationFactory
	{
		public const string FileName = "InstallationSettings.xml";

		private static ConfigurationFactory _current = null;

		public static ConfigurationFactory Current
		{
			get
			{
				if (_current == null)
				{
					_current = new ConfigurationFactory(Path.Combine(Path.GetDirectoryName(typeof(ConfigurationFactory).Assembly.Location), FileName));
				}
				return _current;
			}
		}

		public string Title;
		public string ProductName;
		public string License_ProductName;
		public string GreetingMessage;
		public string LicenseMessage;
		public string InstallProcedure_Welcome_TitleRow_1;
		public string InstallProcedure_SelectWebServer_TitleRow_1;
		public string InstallProcedure_SelectWebServer_TitleRow_2;
		public string InstallProcedure_ReadyToInstall_TitleRow_2;
		public bool AllowCreateNewWebSite;
		public bool InstallSettings_PromptForLicenseFile;
		public bool InstallSettings_SelectCustomDatabase;
		/// <summary>Files to delete from the site, with {PhysicalPath} and {VirtualPath}.</summary>
		public string[] DeleteItems;
		/// <summary>Folders to create and open to the web site's account, with the same variables.</summary>
		public string[] Folders;
		/// <summary>The VirtualDirectorySettings of the virtual folders to create.</summary>
		public ArrayList VirtualDirectories = new ArrayList();
		/// <summary>What to merge into the site's web.config; its children stand for those of configuration.</summary>
		public XmlElement WebConfig;

		public ConfigurationFactory(string path)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			XmlElement root = document.DocumentElement;
			Title = Text(root, "Title");
			ProductName = Text(root, "ProductName");
			License_ProductName = Text(root, "License_ProductName");
			GreetingMessage = Text(root, "GreetingMessage");
			LicenseMessage = Text(root, "LicenseMessage");
			InstallProcedure_Welcome_TitleRow_1 = Text(root, "InstallProcedure_Welcome_TitleRow_1");
			InstallProcedure_SelectWebServer_TitleRow_1 = Text(root, "InstallProcedure_SelectWebServer_TitleRow_1");
			InstallProcedure_SelectWebServer_TitleRow_2 = Text(root, "InstallProcedure_SelectWebServer_TitleRow_2");
			InstallProcedure_ReadyToInstall_TitleRow_2 = Text(root, "InstallProcedure_ReadyToInstall_TitleRow_2");
			AllowCreateNewWebSite = Text(root, "AllowCreateNewWebSite") == "true";
			InstallSettings_PromptForLicenseFile = Text(root, "InstallSettings_PromptForLicenseFile") == "true";
			InstallSettings_SelectCustomDatabase = Text(root, "InstallSettings_SelectCustomDatabase") == "true";
			DeleteItems = List(root, "DeleteItems");
			Folders = List(root, "Folders");
			foreach (XmlElement virtualDirectory in root.SelectNodes("VirtualDirectories/*"))
			{
				VirtualDirectories.Add(new VirtualDirectorySettings(virtualDirectory));
			}
			WebConfig = root["WebConfig"];
		}

		private static string Text(XmlElement root, string name)
		{
			return root[name] == null ? null : root[name].InnerText;
		}

		internal static string[] List(XmlElement parent, string name)
		{
			if (parent[name] == null)
			{
				return null;
			}
			ArrayList items = new ArrayList();
			foreach (XmlElement item in parent[name].SelectNodes("*"))
			{
				items.Add(item.InnerText);
			}
			return (string[])items.ToArray(typeof(string));
		}
	}
}
