// Stand-in for IIS, the host that the maker's wrapper Se.AlteTec.DirectoryServices.IIs administers.
// The web sites and their virtual folders are kept in a site list file: the file named by the
// environment variable IIS_SITES, else IIsSites.xml beside this assembly. Each has a real physical
// folder; a relative path is taken from the list's folder.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;

namespace Se.AlteTec.DirectoryServices.IIs
{
	/// <summary>How an application runs (IIS isolation modes).</summary>
	public enum ApplicationRunningMode
	{
		Pooled
	}

	/// <summary>A site binding "ip:port:host name"; the site list keeps its port and host name.</summary>
	public class ServerBinding
	{
		public ServerBinding(IPAddress ip, int port, string hostName)
		{
			Port = port;
			HostName = hostName;
		}

		public int Port { get; private set; }

		public string HostName { get; private set; }
	}

	/// <summary>The web service of a server: its sites.</summary>
	public class IIsWebService
	{
		private readonly string _serverName;
		private readonly string _listPath;
		private readonly XmlDocument _list = new XmlDocument();

		public IIsWebService(string serverName)
		{
			_serverName = serverName;
			_listPath = Environment.GetEnvironmentVariable("IIS_SITES");
			if (string.IsNullOrEmpty(_listPath))
			{
				_listPath = Path.Combine(Path.GetDirectoryName(typeof(IIsWebService).Assembly.Location), "IIsSites.xml");
			}
			_listPath = Path.GetFullPath(_listPath);
			if (File.Exists(_listPath))
			{
				_list.Load(_listPath);
			}
			else
			{
				_list.LoadXml("<sites/>");
			}
		}

		public string ServerName
		{
			get { return _serverName; }
		}

		public IIsWebServer[] WebServers
		{
			get
			{
				ArrayList servers = new ArrayList();
				foreach (XmlElement site in _list.DocumentElement.SelectNodes("site"))
				{
					servers.Add(new IIsWebServer(this, site));
				}
				return (IIsWebServer[])servers.ToArray(typeof(IIsWebServer));
			}
		}

		/// <summary>Adds a site with the next free id and saves the list.</summary>
		public IIsWebServer CreateNewSite(string serverComment, ServerBinding binding, string physicalPath)
		{
			int id = 1;
			foreach (XmlElement other in _list.DocumentElement.SelectNodes("site"))
			{
				id = Math.Max(id, XmlConvert.ToInt32(other.GetAttribute("id")) + 1);
			}
			XmlElement site = _list.CreateElement("site");
			site.SetAttribute("id", XmlConvert.ToString(id));
			site.SetAttribute("serverComment", serverComment);
			site.SetAttribute("path", physicalPath);
			site.SetAttribute("port", XmlConvert.ToString(binding.Port));
			site.SetAttribute("hostname", binding.HostName);
			_list.DocumentElement.AppendChild(site);
			Save();
			return new IIsWebServer(this, site);
		}

		internal string FullPath(string path)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(_listPath), path));
		}

		internal void Save()
		{
			_list.Save(_listPath);
		}
	}

	/// <summary>A web site.</summary>
	public class IIsWebServer
	{
		private readonly IIsWebService _service;
		private readonly XmlElement _site;
		private readonly IIsWebFolder _root;

		internal IIsWebServer(IIsWebService service, XmlElement site)
		{
			_service = service;
			_site = site;
			_root = new IIsWebFolder(this, site, "ROOT", service.FullPath(site.GetAttribute("path")), "/");
		}

		public IIsWebService IIsWebService
		{
			get { return _service; }
		}

		public int Id
		{
			get { return XmlConvert.ToInt32(_site.GetAttribute("id")); }
		}

		public string ServerComment
		{
			get { return _site.GetAttribute("serverComment"); }
		}

		/// <summary>The host name of the site's binding, or null when it has none.</summary>
		public string DefaultHostname
		{
			get { return _site.GetAttribute("hostname").Length > 0 ? _site.GetAttribute("hostname") : null; }
		}

		public int DefaultPort
		{
			get { return XmlConvert.ToInt32(_site.GetAttribute("port")); }
		}

		/// <summary>The site's root folder (the same object on every call).</summary>
		public IIsWebFolder RootVirtualDir
		{
			get { return _root; }
		}

		public bool WebFolderExists(string name)
		{
			return FindFolder(name) != null;
		}

		/// <summary>Adds the virtual folder, or points the one of that name at physicalPath, and saves the list.</summary>
		public IIsWebFolder CreateWebFolder(string name, string physicalPath)
		{
			XmlElement folder = FindFolder(name);
			if (folder == null)
			{
				folder = (XmlElement)_site.AppendChild(_site.OwnerDocument.CreateElement("folder"));
				folder.SetAttribute("name", name);
			}
			folder.SetAttribute("path", physicalPath);
			_service.Save();
			return Folder(folder);
		}

		internal IIsWebFolder Folder(XmlElement folder)
		{
			return new IIsWebFolder(this, folder, folder.GetAttribute("name"), _service.FullPath(folder.GetAttribute("path")), "/" + folder.GetAttribute("name"));
		}

		private XmlElement FindFolder(string name)
		{
			foreach (XmlElement folder in _site.SelectNodes("folder"))
			{
				if (string.Compare(folder.GetAttribute("name"), name, true) == 0)
				{
					return folder;
				}
			}
			return null;
		}
	}

	/// <summary>A virtual folder of a site, or the site's root.</summary>
	public class IIsWebFolder
	{
		private readonly IIsWebServer _server;
		private readonly XmlElement _element;
		private readonly string _name;
		private readonly string _physicalPath;
		private readonly string _virtualPath;

		internal IIsWebFolder(IIsWebServer server, XmlElement element, string name, string physicalPath, string virtualPath)
		{
			_server = server;
			_element = element;
			_name = name;
			_physicalPath = physicalPath;
			_virtualPath = virtualPath;
		}

		public string Name
		{
			get { return _name; }
		}

		public string PhysicalPath
		{
			get { return _physicalPath; }
		}

		public string VirtualPath
		{
			get { return _virtualPath; }
		}

		/// <summary>The virtual folders under this one (those of the site, for its root).</summary>
		public IIsWebFolder[] WebFolders
		{
			get
			{
				ArrayList folders = new ArrayList();
				foreach (XmlElement folder in _element.SelectNodes("folder"))
				{
					folders.Add(_server.Folder(folder));
				}
				return (IIsWebFolder[])folders.ToArray(typeof(IIsWebFolder));
			}
		}

		/// <summary>Makes the folder an application running in mode, and saves the list.</summary>
		public void CreateApplication(ApplicationRunningMode mode)
		{
			_element.SetAttribute("application", mode.ToString());
			_server.IIsWebService.Save();
		}
	}
}
