// Stand-in for the maker's shared library Se.AlteTec: merges settings into a site's web.config.
using System.IO;
using System.Xml;

namespace Se.AlteTec.Installation
{
	/// <summary>The web.config of a folder, read when made (an empty configuration when there is none).</summary>
	public class WebConfigurationUtil
	{
		private readonly XmlDocument _document = new XmlDocument();

		public WebConfigurationUtil(string folder)
		{
			string path = Path.Combine(folder, "web.config");
			if (File.Exists(path))
			{
				_document.Load(path);
			}
			else
			{
				_document.LoadXml("<configuration/>");
			}
		}

		/// <summary>
		/// Merges the children of data, which stands for the configuration element, into web.config:
		/// an element is matched by its name and its key, name or path attribute; a match takes the
		/// new attribute values and its children are merged in turn, anything else is added.
		/// </summary>
		public void MergeXmlData(XmlElement data)
		{
			Merge(data, _document.DocumentElement);
		}

		private void Merge(XmlElement source, XmlElement target)
		{
			foreach (XmlNode node in source.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
				{
					continue;
				}
				XmlElement match = FindMatch(target, child);
				if (match == null)
				{
					target.AppendChild(_document.ImportNode(child, true));
					continue;
				}
				foreach (XmlAttribute attribute in child.Attributes)
				{
					match.SetAttribute(attribute.Name, attribute.Value);
				}
				Merge(child, match);
			}
		}

		private static XmlElement FindMatch(XmlElement target, XmlElement child)
		{
			foreach (XmlNode node in target.ChildNodes)
			{
				XmlElement candidate = node as XmlElement;
				if (candidate != null && candidate.Name == child.Name
					&& candidate.GetAttribute("key") == child.GetAttribute("key")
					&& candidate.GetAttribute("name") == child.GetAttribute("name")
					&& candidate.GetAttribute("path") == child.GetAttribute("path"))
				{
					return candidate;
				}
			}
			return null;
		}

		/// <summary>Writes the merged web.config into folder.</summary>
		public void SaveWebConfigToFile(string folder)
		{
			_document.Save(Path.Combine(folder, "web.config"));
		}
	}
}
