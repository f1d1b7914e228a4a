/*
 * Exercises export and import of a published page whose properties point at image-bank files. The
 * constructor roots a web application in the test database's folder, sets HostingEnvironment's
 * state through reflection, registers the unified virtual path provider, starts PluginStartup,
 * then adds an album and two files. Export saves the page and runs DataExporter into a package
 * whose parts the first test reads. The import tests open a second ImageBankDatabase, which points
 * DataFactory at a new empty bank, and run DataImporter on that package. Because that switch is
 * process-wide, each import test calls _database.Configure() before the second database is
 * disposed, and Dispose undoes the hosting fields and HttpContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Packaging;
using System.Reflection;
using System.Web.Hosting;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Enterprise;
using EPiServer.SpecializedProperties;
using EPiServer.Web.Hosting;
using ImageStoreNET;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Data.Util;
using ImageStoreNET.Developer.WebControls;
using Xunit;
using Pages = EPiServer.DataFactory;

namespace Tests.ImageStoreNET
{
    /// <summary>
    /// Export and import of pages with image-bank properties, through the CMS stand-in's exporter and
    /// importer and the image bank's module, in a web application in the test's folder (whose
    /// /Global/ file root holds the mirroring folder).
    /// </summary>
    public class MirroringTests : IDisposable
    {
        /// <summary>
        /// A field initializer, so DataFactory is already configured when the constructor runs; its
        /// Folder also serves as the application's physical root.
        /// </summary>
        private readonly ImageBankDatabase _database = new ImageBankDatabase();
        /// <summary>
        /// Ids the bank gave the two files added in the constructor; the expected property texts in
        /// the export test are built from them.
        /// </summary>
        private readonly int _logo, _photo;

        public MirroringTests()
        {
            // Sets the application's physical path to the test folder and its virtual path to the
            // root, so paths under / resolve inside the folder.
            AppDomain.CurrentDomain.SetData(".appPath", _database.Folder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // The context's request is the Request class below, so MapPath lands in the test
            // folder.
            HttpContext.Current = new HttpContext(new Request(_database.Folder));
            // The stand-in's file system needs a hosted web application (Mono's HostingEnvironment),
            // with the default provider before it; both are undone after the test.
            Hosting(true, Activator.CreateInstance(typeof(HostingEnvironment).Assembly.GetType("System.Web.Hosting.DefaultVirtualPathProvider"), true));
            UnifiedVirtualPathProvider.Register();
            // Starts the image bank module with no application, as it would start at site startup.
            new PluginStartup().Init(null);

            // Album under album 1; its path /Press is what the export records and the import must
            // recreate.
            Album press = new Album("Press", 0);
            press.ParentAlbumId = 1;
            DataFactory.Instance.UpdateAlbum(press);
            // The two contents are 10 and 12 bytes long; the size recorded for the logo and the
            // import's size comparison both rest on these lengths.
            _logo = AddFile("logo.png", "logo bytes", press.Id, new DateTime(2009, 3, 1));
            _photo = AddFile("photo.jpg", "photo bytes!", press.Id, new DateTime(2009, 4, 1));
        }

        public void Dispose()
        {
            // Clears the hosting flag and provider set by reflection so later tests see an
            // unhosted environment, then deletes the database folder.
            Hosting(false, null);
            HttpContext.Current = null;
            _database.Dispose();
        }

        /// <summary>A request of the application in the folder, mapping its virtual paths into it.</summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string _folder;

            public Request(string folder) : base("/", folder, "", "", TextWriter.Null)
            {
                _folder = folder;
            }

            /// <summary>
            /// Drops leading slashes and combines the rest with the folder, so /Global/x maps to
            /// Global/x under it; no other form of virtual path is handled specially.
            /// </summary>
            public override string MapPath(string path)
            {
                return Path.Combine(_folder, path.TrimStart('/'));
            }
        }

        private static void Hosting(bool hosted, object provider)
        {
            // is_hosted and vpath_provider are non-public static fields of HostingEnvironment;
            // setting them makes it report a hosted application using the given provider.
            typeof(HostingEnvironment).GetField("is_hosted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, hosted);
            typeof(HostingEnvironment).GetField("vpath_provider", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, provider);
        }

        private static int AddFile(string name, string content, int albumId, DateTime added)
        {
            // The bytes go into the image folder under an s_ prefix before ImportFileIntoDatabase
            // records that stored name with the original name, date and album; the returned value
            // is the new record's id.
            File.WriteAllText(Path.Combine(DataFactory.Instance.ImageFolder.FullName, "s_" + name), content);
            return DataFactory.Instance.ImportFileIntoDatabase("s_" + name, name, added, albumId);
        }

        private PageReference SavePage()
        {
            PageData page = new PageData();
            page.PageName = "News";
            page.Property.Add("Picture", new ImageType());
            // Image property value: the handler URL with the id, then ~id~ and the alt text; the
            // export adds ~exp: and the file's package path at the end.
            page.Property["Picture"].Value = "/ImageStoreNET/Images/id_" + _logo + "/QuasaRoHandler.aspx~" + _logo + "~Our logo";
            page.Property.Add("Files", new PropertyQuasaRoFileList());
            // File-list value: comma-separated ids; on export each id is followed by exp: and its
            // package path, and every entry, the last one included, ends in a comma.
            page.Property["Files"].Value = _logo + "," + _photo;
            // An empty image-bank property goes out and comes back empty.
            page.Property.Add("Link", new PropertyQuasaRoURL());
            page.Property.Add("MainBody", new PropertyXhtmlString());
            // An img in rich text addressed by id_ with a w_40 step; the export rewrites the src
            // to carry ?exp= and the package path, and the import turns it back into id_ with the
            // new id and keeps w_40.
            page.Property["MainBody"].Value = "<p>See <img src=\"/ImageStoreNET/Images/id_" + _photo + "/w_40/QuasaRoHandler.aspx\" alt=\"x\" /></p>";
            return Pages.Instance.Save(page, SaveAction.Publish);
        }

        /// <summary>
        /// Reference of the page Export saved; the first test uses its ID to find the page's part.
        /// </summary>
        private PageReference _exported;

        private MemoryStream Export()
        {
            MemoryStream stream = new MemoryStream();
            _exported = SavePage();
            new DataExporter().Export(stream, new[] { _exported });
            // The copy is a new stream positioned at 0, ready for Package.Open or DataImporter to
            // read from the start.
            return new MemoryStream(stream.ToArray());
        }

        private static string Read(Package package, string part)
        {
            using (StreamReader reader = new StreamReader(package.GetPart(new Uri(part, UriKind.Relative)).GetStream()))
                return reader.ReadToEnd();
        }

        [Fact]
        public void ExportWritesTheImageFilesAndTheirRecordsIntoThePackage()
        {
            using (Package package = Package.Open(Export(), FileMode.Open, FileAccess.Read))
            {
                // Five parts in all, of which the test reads the two image files, the logo's
                // record and the page.
                Assert.Equal(5, package.GetParts().Count());
                Assert.Equal("logo bytes", Read(package, "/Global/Mirroring/s_logo.png"));
                Assert.Equal("photo bytes!", Read(package, "/Global/Mirroring/s_photo.jpg"));
                // Each image's record sits beside it as its stored name plus .xml and deserializes
                // to a MirroringXmlObject holding the album path, original name and size in bytes.
                MirroringXmlObject record = (MirroringXmlObject)new XmlSerializer(typeof(MirroringXmlObject))
                    .Deserialize(new StringReader(Read(package, "/Global/Mirroring/s_logo.png.xml")));
                Assert.Equal("/Press", record.AlbumPath);
                Assert.Equal("logo.png", record.OriginalFileName);
                Assert.Equal(10, record.FileSize);

                XmlDocument page = new XmlDocument();
                page.LoadXml(Read(package, "/pages/" + _exported.ID + ".xml"));
                // Only the end is checked: the handler URL before it stays as it was saved.
                Assert.EndsWith("~" + _logo + "~Our logo~exp:/Global/Mirroring/s_logo.png", page.SelectSingleNode("page/property[@name='Picture']").InnerText);
                Assert.Equal(_logo + "exp:/Global/Mirroring/s_logo.png," + _photo + "exp:/Global/Mirroring/s_photo.jpg,", page.SelectSingleNode("page/property[@name='Files']").InnerText);
                Assert.Contains("QuasaRoHandler.aspx?exp=/Global/Mirroring/s_photo.jpg", page.SelectSingleNode("page/property[@name='MainBody']").InnerText);
            }
        }

        [Fact]
        public void ImportBringsTheImagesIntoTheImageBankWithNewIds()
        {
            MemoryStream package = Export();
            using (ImageBankDatabase other = new ImageBankDatabase())
            {
                // The new bank gets first.gif first, which takes id 1, so the two imported files
                // are expected as 2 and 3.
                AddFile("first.gif", "x", 1, DateTime.Now);
                // Importing under page 1 returns the references of the pages it made; the first is
                // the imported News page.
                PageData page = Pages.Instance.GetPage(new DataImporter(package).Import(new PageReference(1))[0]);
                // Looked up by added date and original name, since the ids in this bank differ
                // from the source bank's.
                int logo = DataFactory.Instance.GetDataObjectId(new DateTime(2009, 3, 1), "logo.png");
                int photo = DataFactory.Instance.GetDataObjectId(new DateTime(2009, 4, 1), "photo.jpg");
                Assert.Equal(new[] { 2, 3 }, new[] { logo, photo });
                Assert.Equal("/ImageStoreNET/Images/id_2/QuasaRoHandler.aspx~2~Our logo", page["Picture"]);
                Assert.Equal("2,3,", page["Files"]);
                Assert.Null(page["Link"]);
                Assert.Equal("<p>See <img src=\"/ImageStoreNET/Images/id_3/w_40/QuasaRoHandler.aspx\" alt=\"x\" /></p>", page["MainBody"]);

                DataObject file;
                DataFactory.Instance.GetDataObject(photo, out file);
                Assert.Equal("/Press", file.Album.AlbumPath);
                // The stored file under its new name holds the exported bytes.
                Assert.Equal("photo bytes!", File.ReadAllText(Path.Combine(DataFactory.Instance.ImageFolder.FullName, file.Filename)));

                // Imported again, the images already there (same date, name and size) keep their ids.
                package.Position = 0;
                // The same package again: Files keeping 2 and 3 shows no new records, and three
                // files in the folder (first.gif, the logo and the photo) show no new copies.
                page = Pages.Instance.GetPage(new DataImporter(package).Import(new PageReference(1))[0]);
                Assert.Equal("2,3,", page["Files"]);
                Assert.Equal(3, Directory.GetFiles(DataFactory.Instance.ImageFolder.FullName).Length);
                // Points DataFactory back at the class's own database before other is disposed, so
                // Dispose later acts on it.
                _database.Configure();
            }
        }

        [Fact]
        public void ImportTakesAnImageAnewWhenItsContentChangedUnderTheSameStoredName()
        {
            MemoryStream package = Export();
            using (ImageBankDatabase other = new ImageBankDatabase())
            {
                // The photo as an earlier import brought it, before it changed at the source.
                int old = AddFile("photo.jpg", "old photo", 1, new DateTime(2009, 4, 1));
                // The existing record matches on date and original name, but its 9-byte content
                // differs from the package's 12 bytes, so the import has to store the photo as a
                // new record.
                PageData page = Pages.Instance.GetPage(new DataImporter(package).Import(new PageReference(1))[0]);
                // Files comes back as logo, photo, so the second entry holds the photo's id.
                int photo = int.Parse(((string)page["Files"]).Split(',')[1]);
                Assert.NotEqual(old, photo);
                DataObject file;
                DataFactory.Instance.GetDataObject(photo, out file);
                Assert.Equal("photo bytes!", File.ReadAllText(Path.Combine(DataFactory.Instance.ImageFolder.FullName, file.Filename)));
                _database.Configure();
            }
        }

        [Fact]
        public void AFileStoredImageAndAnImageNoLongerStoredArePassedOverOnTheWayOutAndIn()
        {
            PageData page = new PageData();
            page.Property.Add("MainBody", new PropertyXhtmlString());
            // Three images: one addressed by file name with st_ and cf_ steps and no id, the photo
            // by id, and id 999, for which the bank has no record.
            page.Property["MainBody"].Value = "<p><img src=\"/ImageStoreNET/Images/filename_e.png/st_2/cf_1/QuasaRoHandler.aspx\" />"
                + "<img src=\"/ImageStoreNET/Images/id_" + _photo + "/QuasaRoHandler.aspx\" />"
                + "<img src=\"/ImageStoreNET/Images/id_999/QuasaRoHandler.aspx\" /></p>";
            MemoryStream stream = new MemoryStream();
            new DataExporter().Export(stream, new[] { Pages.Instance.Save(page, SaveAction.Publish) });
            using (ImageBankDatabase other = new ImageBankDatabase())
            {
                // first.gif takes id 1, so the photo is expected to come in as id 2.
                AddFile("first.gif", "x", 1, DateTime.Now);
                page = Pages.Instance.GetPage(new DataImporter(new MemoryStream(stream.ToArray())).Import(new PageReference(1))[0]);
                // The file-stored image is left as it was, the photo has its new id, and the image
                // that was not there any more has none.
                Assert.Equal("<p><img src=\"/ImageStoreNET/Images/filename_e.png/st_2/cf_1/QuasaRoHandler.aspx\" />"
                    + "<img src=\"/ImageStoreNET/Images/id_2/QuasaRoHandler.aspx\" /><img src=\"/ImageStoreNET/Images/QuasaRoHandler.aspx\" /></p>", page["MainBody"]);
                _database.Configure();
            }
        }
    }
}
