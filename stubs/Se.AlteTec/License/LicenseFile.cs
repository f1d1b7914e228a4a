// Stand-in for the maker's shared library Se.AlteTec: an XML file of product licences.
using System.Collections;
using System.Xml;

namespace Se.AlteTec.License
{
	/// <summary>
	/// The licences of several products in one XML file:
	/// &lt;licenses&gt;&lt;license name="" id="" signature=""&gt;&lt;metaData key="" value=""/&gt;&lt;restriction&gt;…&lt;/restriction&gt;&lt;/license&gt;&lt;/licenses&gt;
	/// </summary>
	public class LicenseFile
	{
		private readonly ArrayList _licenses = new ArrayList();

		/// <summary>The licence of the named product, or null.</summary>
		public LicenseData this[string productName]
		{
			get
			{
				foreach (LicenseData license in _licenses)
				{
					if (string.Compare(license.Name, productName, true) == 0)
					{
						return license;
					}
				}
				return null;
			}
		}

		/// <summary>Adds the licence, replacing the one of the same product.</summary>
		public void SetLicense(LicenseData license)
		{
			LicenseData old = this[license.Name];
			if (old != null)
			{
				_licenses.Remove(old);
			}
			_licenses.Add(license);
		}

		public static LicenseFile GetFromXmlFile(string path)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			LicenseFile file = new LicenseFile();
			foreach (XmlElement element in document.SelectNodes("/licenses/license"))
			{
				LicenseData license = new LicenseData();
				license.Name = element.GetAttribute("name");
				license.LicenseId = XmlConvert.ToInt32(element.GetAttribute("id"));
				license.Signature = element.HasAttribute("signature") ? element.GetAttribute("signature") : null;
				foreach (XmlElement value in element.SelectNodes("metaData"))
				{
					license.MetaData.Add(value.GetAttribute("key"), value.GetAttribute("value"));
				}
				foreach (XmlElement restriction in element.SelectNodes("restriction"))
				{
					license.Restrictions.Add(restriction.InnerText);
				}
				file._licenses.Add(license);
			}
			return file;
		}

		public void SaveToXmlFile(string path)
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("licenses"));
			foreach (LicenseData license in _licenses)
			{
				XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("license"));
				element.SetAttribute("name", license.Name);
				element.SetAttribute("id", XmlConvert.ToString(license.LicenseId));
				if (license.Signature != null)
				{
					element.SetAttribute("signature", license.Signature);
				}
				foreach (string key in license.MetaData.AllKeys)
				{
					XmlElement value = (XmlElement)element.AppendChild(document.CreateElement("metaData"));
					value.SetAttribute("key", key);
					value.SetAttribute("value", license.MetaData[key]);
				}
				foreach (object restriction in license.Restrictions)
				{
					element.AppendChild(document.CreateElement("restriction")).InnerText = restriction.ToString();
				}
			}
			document.Save(path);
		}
	}
}
