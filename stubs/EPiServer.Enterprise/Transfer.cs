// Stand-in for the EPiServer CMS 5 host (assembly EPiServer.Enterprise): export and import of pages
// in a package (a zip package: one part "/pages/<id>.xml" per page, plus the files added to the
// transfer). Each property passes the export or import event, whose handlers may change it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Web.Hosting;
using System.Xml;
using EPiServer.Core;
using EPiServer.Core.Transfer;
using EPiServer.DataAccess;
using EPiServer.Security;

namespace EPiServer.Enterprise
{
    public class DataExporter
    {
        private ZipPackage _package;
        private readonly FileTransfer _fileTransfer = new FileTransfer();

        /// <summary>Raised for each exported property, with the exporter as sender.</summary>
        public static event EventHandler<TransformPropertyEventArgs> ExportPropertyEvent;

        /// <summary>When true, the files added to FileTransfer are left out of the package.</summary>
        public bool ExcludeFiles { get; set; }

        public FileTransfer FileTransfer
        {
            get { return _fileTransfer; }
        }

        /// <summary>Writes the pages, with their properties as the event handlers leave them, into a package on the stream.</summary>
        public void Export(Stream stream, IEnumerable<PageReference> pages)
        {
            _package = (ZipPackage)Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            try
            {
                foreach (PageReference pageLink in pages)
                {
                    PageData page = DataFactory.Instance.GetPage(pageLink, AccessLevel.NoAccess);
                    XmlDocument document = new XmlDocument();
                    XmlElement pageElement = document.CreateElement("page");
                    pageElement.SetAttribute("name", page.PageName ?? "");
                    document.AppendChild(pageElement);
                    foreach (PropertyData property in page.Property)
                    {
                        RawProperty raw = new RawProperty();
                        raw.Name = property.Name;
                        raw.DisplayName = property.Name;
                        raw.TypeName = property.GetType().FullName;
                        raw.Value = property.Value == null ? null : property.ToString();
                        TransformPropertyEventArgs e = new TransformPropertyEventArgs(raw, null);
                        OnExportProperty(e);
                        XmlElement element = document.CreateElement("property");
                        element.SetAttribute("name", e.PropertySource.Name);
                        element.SetAttribute("type", e.PropertySource.TypeName);
                        element.SetAttribute("assembly", property.GetType().Assembly.GetName().Name);
                        if (e.PropertySource.Value != null)
                            element.InnerText = e.PropertySource.Value;
                        else
                            element.SetAttribute("null", "true");
                        pageElement.AppendChild(element);
                    }
                    PackagePart part = _package.CreatePart(new Uri("/pages/" + pageLink.ID + ".xml", UriKind.Relative), "text/xml");
                    using (Stream partStream = part.GetStream(FileMode.Create, FileAccess.Write))
                        document.Save(partStream);
                }
                if (!ExcludeFiles)
                {
                    foreach (string virtualPath in _fileTransfer.Files)
                    {
                        Uri uri = new Uri(virtualPath, UriKind.Relative);
                        if (_package.PartExists(uri))
                            continue;
                        PackagePart part = _package.CreatePart(uri, "application/octet-stream");
                        using (Stream input = HostingEnvironment.VirtualPathProvider.GetFile(virtualPath).Open())
                        using (Stream output = part.GetStream(FileMode.Create, FileAccess.Write))
                            input.CopyTo(output);
                    }
                }
            }
            finally
            {
                _package.Close();
                _package = null;
            }
        }

        protected virtual void OnExportProperty(TransformPropertyEventArgs e)
        {
            EventHandler<TransformPropertyEventArgs> handler = ExportPropertyEvent;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>The files (virtual paths) that an export carries besides its pages.</summary>
    public class FileTransfer
    {
        private readonly List<string> _files = new List<string>();

        public void AddFile(string virtualPath)
        {
            if (!_files.Contains(virtualPath))
                _files.Add(virtualPath);
        }

        public IList<string> Files
        {
            get { return _files.AsReadOnly(); }
        }
    }

    public class DataImporter
    {
        private byte[] _data;

        /// <summary>Raised for each imported property, with the importer as sender.</summary>
        public static event EventHandler<TransformPropertyEventArgs> ImportPropertyEvent;

        public DataImporter() { }

        public DataImporter(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            _data = copy.ToArray();
        }

        /// <summary>The package being imported (a new read-only stream on each call).</summary>
        public Stream Stream
        {
            get { return _data == null ? null : new MemoryStream(_data, false); }
        }

        /// <summary>
        /// Creates the pages of the package under the given parent, each property with the value its
        /// event handlers leave in PropertySource, and returns the new pages. Files in the package
        /// are written to the site where it has them.
        /// </summary>
        public List<PageReference> Import(PageReference parent)
        {
            List<PageReference> created = new List<PageReference>();
            using (Package package = Package.Open(Stream, FileMode.Open, FileAccess.Read))
            {
                foreach (PackagePart part in package.GetParts())
                {
                    string path = part.Uri.OriginalString;
                    if (!path.StartsWith("/pages/"))
                    {
                        ImportFile(part);
                        continue;
                    }
                    XmlDocument document = new XmlDocument();
                    using (Stream partStream = part.GetStream(FileMode.Open, FileAccess.Read))
                        document.Load(partStream);
                    PageData page = new PageData();
                    page.ParentLink = parent;
                    page.PageName = document.DocumentElement.GetAttribute("name");
                    foreach (XmlElement element in document.DocumentElement.SelectNodes("property"))
                    {
                        RawProperty source = new RawProperty();
                        source.Name = element.GetAttribute("name");
                        source.DisplayName = source.Name;
                        source.TypeName = element.GetAttribute("type");
                        source.Value = element.GetAttribute("null") == "true" ? null : element.InnerText;
                        RawProperty destination = new RawProperty();
                        destination.Name = source.Name;
                        destination.TypeName = source.TypeName;
                        destination.Value = source.Value;
                        TransformPropertyEventArgs e = new TransformPropertyEventArgs(source, destination);
                        OnImportProperty(e);
                        Type type = Type.GetType(source.TypeName + ", " + element.GetAttribute("assembly"), false) ?? typeof(PropertyLongString);
                        PropertyData property = (PropertyData)Activator.CreateInstance(type);
                        property.Value = e.PropertySource.Value;
                        page.Property.Add(source.Name, property);
                    }
                    created.Add(DataFactory.Instance.Save(page, SaveAction.Publish, AccessLevel.NoAccess));
                }
            }
            return created;
        }

        private static void ImportFile(PackagePart part)
        {
            if (!HostingEnvironment.IsHosted)
                return;
            string target = HostingEnvironment.MapPath(part.Uri.OriginalString);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (Stream input = part.GetStream(FileMode.Open, FileAccess.Read))
            using (Stream output = File.Create(target))
                input.CopyTo(output);
        }

        protected virtual void OnImportProperty(TransformPropertyEventArgs e)
        {
            EventHandler<TransformPropertyEventArgs> handler = ImportPropertyEvent;
            if (handler != null)
                handler(this, e);
        }
    }
}

namespace EPiServer.Enterprise.Mirroring
{
    /// <summary>Gives the mirroring exporter the destinations it sends to.</summary>
    public class DestinationFactory { }

    /// <summary>The exporter of a mirroring job; it raises its own export event instead of DataExporter's.</summary>
    internal class MirroringDataExporter : DataExporter
    {
        public MirroringDataExporter(DestinationFactory destinationFactory) { }

        public new event EventHandler<TransformPropertyEventArgs> ExportPropertyEvent;

        protected override void OnExportProperty(TransformPropertyEventArgs e)
        {
            EventHandler<TransformPropertyEventArgs> handler = ExportPropertyEvent;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>The importer of a mirroring job; it raises its own import event instead of DataImporter's.</summary>
    internal class MirroringDataImporter : DataImporter
    {
        public new event EventHandler<TransformPropertyEventArgs> ImportPropertyEvent;

        protected override void OnImportProperty(TransformPropertyEventArgs e)
        {
            EventHandler<TransformPropertyEventArgs> handler = ImportPropertyEvent;
            if (handler != null)
                handler(this, e);
        }
    }
}
