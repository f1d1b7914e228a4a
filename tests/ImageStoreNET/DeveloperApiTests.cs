/*
 * Builds a fresh image bank for each test, with a web application rooted in its folder. Each test
 * drives part of the Developer API against it: the album tree, file data and categories, file list
 * filters, the image list property, the mirroring record and the event hooks. The constructor
 * makes the albums and files and keeps their ids for the tests. Dispose clears the current context
 * and then the bank. xUnit makes a new instance for each test, so no test sees another test's
 * changes.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer.Core;
using ImageStoreNET;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Developer;
using ImageStoreNET.Developer.Core;
using ImageStoreNET.Developer.Filters;
using ImageStoreNET.Developer.WebControls;
using System.Xml.Serialization;
using ImageStoreNET.Classes.Data.Util;
using QuasaRo.EPiServer5;
using QuasaRo.EPiServer5.Mirroring;
using Xunit;

namespace Tests.ImageStoreNET
{
    /// <summary>
    /// The Developer API and the image list property against an image bank made by the test:
    /// albums Root > Press > Logos and Root > Staff; files a.png (Press), b.jpg and c.pdf (Logos).
    /// </summary>
    public class DeveloperApiTests : IDisposable
    {
        /// <summary>
        /// Owns the bank and its folder; disposed along with the test.
        /// </summary>
        private readonly ImageBankDatabase _database = new ImageBankDatabase();
        /// <summary>
        /// Press and Staff hang under the root album, id 1, and Logos hangs under Press.
        /// </summary>
        private readonly Album _press, _logos, _staff;
        /// <summary>
        /// Ids of the three files. Their sizes (30, 10, 20) and added times differ, so each sort
        /// gives its own order: by size descending a, c, b; by time ascending b, c, a.
        /// </summary>
        private readonly int _a, _b, _c;

        public DeveloperApiTests()
        {
            // A web application in the test's folder, for the pages that the controls sit on.
            AppDomain.CurrentDomain.SetData(".appPath", _database.Folder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Controls and pages read HttpContext.Current, so it is set before any of them is
            // made.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));

            _press = AddAlbum("Press", 1);
            _logos = AddAlbum("Logos", _press.Id);
            _staff = AddAlbum("Staff", 1);
            _a = AddFile("a.png", 30, _press.Id, new DateTime(2009, 3, 1));
            _b = AddFile("b.jpg", 10, _logos.Id, new DateTime(2009, 1, 1));
            _c = AddFile("c.pdf", 20, _logos.Id, new DateTime(2009, 2, 1));
        }

        public void Dispose()
        {
            // Cleared so the context of this test does not outlive it.
            HttpContext.Current = null;
            _database.Dispose();
        }

        private static Album AddAlbum(string name, int parentId)
        {
            // The tests read the album's Id after UpdateAlbum, as the parent of the next album and
            // as the open album.
            Album album = new Album(name, 0);
            album.ParentAlbumId = parentId;
            DataFactory.Instance.UpdateAlbum(album);
            return album;
        }

        private static int AddFile(string name, int size, int albumId, DateTime added)
        {
            // Writes a zero-filled file of the given size under "s" plus the name, then imports it
            // with the plain name as its title; the import returns the new file id.
            string stored = "s" + name;
            File.WriteAllBytes(Path.Combine(DataFactory.Instance.ImageFolder.FullName, stored), new byte[size]);
            return DataFactory.Instance.ImportFileIntoDatabase(stored, name, added, albumId);
        }

        private static string Render(Control control)
        {
            StringWriter text = new StringWriter();
            // Renders only the control's markup, with no page life cycle, so the control must be
            // data bound first.
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        /// <summary>Runs the page through its life cycle as a request would, and gives its output.</summary>
        private static string Process(Page page)
        {
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(output));
            // ProcessRequest runs every stage, PreRender handlers included. Flush pushes the
            // buffered response into the writer before it is read.
            page.ProcessRequest(context);
            context.Response.Flush();
            return output.ToString();
        }

        private static ITemplate Template(string format)
        {
            // Each instance adds one literal, with {0} filled by the name of the container's album
            // or category; only those two container types are used here.
            return new CompiledTemplateBuilder(delegate(Control c)
            {
                IVAlbumTemplateContainer album = c as IVAlbumTemplateContainer;
                IVCategoryTemplateContainer category = c as IVCategoryTemplateContainer;
                c.Controls.Add(new LiteralControl(string.Format(format, album != null ? album.DataItem.Name : category.DataItem.Name)));
            });
        }

        [Fact]
        public void AlbumTreeShowsTheTreeOrThePathToTheOpenAlbum()
        {
            IVAlbumTree tree = new IVAlbumTree();
            // Root is the top of the tree.
            tree.AlbumId = 1;
            tree.HeaderTemplate = Template("[{0}]");
            tree.ItemTemplate = Template("{0};");
            tree.SelectedItemTemplate = Template("*{0};");
            tree.ItemIndentTemplate = Template("(");
            tree.ItemUnindentTemplate = Template(")");
            tree.OpenAlbum = _press.Id;
            tree.DataBind();
            // The header shows the top album, and indent and unindent wrap each level of children.
            // The open album is marked with "*", and only the top and the open album are expanded,
            // so Logos appears only under Press.
            Assert.Equal("[Root](*Press;(Logos;)Staff;)", Render(tree));

            tree.OpenAlbum = _staff.Id;
            tree.DataBind();
            // Opening Staff collapses Press, so Logos disappears.
            Assert.Equal("[Root](Press;*Staff;)", Render(tree));

            // A page property can name the top album; ExpandAll opens every album below it.
            PageData page = new PageData();
            page.Property.Add("Album", new PropertyNumber(_press.Id));
            EPiServer.PageBase host = new EPiServer.PageBase();
            host.CurrentPage = page;
            // The tree must sit on a page with a CurrentPage for AlbumProperty to be read. The
            // album named by the property then replaces AlbumId as the top.
            host.Controls.Add(tree);
            tree.AlbumProperty = "Album";
            tree.ExpandAll = true;
            tree.DataBind();
            Assert.Equal("[Press](Logos;)", Render(tree));

            // A depth of -1 gives all four albums, root included. A depth of 1 leaves out Logos,
            // giving 3. An unknown top gives an empty list.
            Assert.Equal(4, IVDataFactory.GetCompleteAlbumTree(1, -1).Count);
            Assert.Equal(3, IVDataFactory.GetCompleteAlbumTree(1, 1).Count);
            Assert.Equal(0, IVDataFactory.GetCompleteAlbumTree(999, -1).Count);
            // An open album outside the tree leaves only the top level open.
            Assert.Equal(2, IVDataFactory.GetAlbumTree(_press.Id, _staff.Id, -1).Count);
        }

        [Fact]
        public void FileCarriesItsCategoriesAndItsAlbumsConversionFormats()
        {
            DataFactory.Instance.UpdateCategory(-1, "Brand");
            CategoryList categories = new CategoryList();
            // Every category in the bank is given to b.jpg.
            foreach (Category category in DataFactory.Instance.Categories)
                categories.Add(category);
            DataFactory.Instance.UpdateImageCategories(_b, categories);
            ConversionFormat print = new ConversionFormat(0, "Print", global::ImageStoreNET.Classes.Util.ConversionFormatTypes.Jpeg, 800, 600, 300, true, false, false, null, 90);
            // The format is saved before the link below, which uses its ConversionFormatId.
            DataFactory.Instance.SetConversionFormat(print);
            // Links the format to the Logos album directly in the database, so files in Logos
            // carry it.
            DataFactory.Instance.Execute("INSERT INTO AlbumConversionFormat (AlbumId, ConversionFormatId) VALUES (@a, @c)", "@a", _logos.Id, "@c", print.ConversionFormatId);

            IVFileData file = IVDataFactory.GetFile(_b);
            Assert.Equal("b.jpg", file.Title);
            Assert.Equal("Logos", file.AlbumName);
            Assert.Equal("Brand", file.Categories[0].Name);
            // Formats are looked up by name regardless of case, and a name that is not linked
            // gives null.
            Assert.Equal("Print", file.ConversionFormats["PRINT"].Name);
            Assert.Null(file.ConversionFormats["Web"]);
            // The album name, the file name, then the id in brackets.
            Assert.Equal("Logos/b.jpg [" + _b + "]", new PageImpl().GetAlbumAndName(_b));

            IVCategoryList list = new IVCategoryList();
            list.FileId = _b;
            list.ItemTemplate = Template("<{0}>");
            list.DataBind();
            // FileId alone binds the list to that file's categories.
            Assert.Equal("<Brand>", Render(list));
            // With no file id, data source or file source around it, the list is empty.
            list = new IVCategoryList();
            list.ItemTemplate = Template("<{0}>");
            list.DataBind();
            Assert.Equal("", Render(list));

            // For an unknown id, the factory and the page helper give null, while the IVFileData
            // constructor throws.
            Assert.Null(IVDataFactory.GetFile(999));
            Assert.Null(new PageImpl().GetAlbumAndName(999));
            Assert.Throws<IVFileNotFoundException>(delegate { new IVFileData(999); });
        }

        [Fact]
        public void FileListFiltersSortCountAndSkip()
        {
            PropertyQuasaRoFileList property = new PropertyQuasaRoFileList();
            // The value lists ids separated by commas. The unknown id 999, the non-number and the
            // empty last entry yield no file, which leaves a, c, b in their listed order.
            property.Value = _a + ",999,x," + _c + "," + _b + ",";
            IVFileDataCollection files = new IVFileDataCollection();
            foreach (IVFileData file in property)
                files.Add(file);
            // The filters change the collection held by the args in place, so files shows each
            // result.
            IVFileFilterEventArgs e = new IVFileFilterEventArgs(files);

            // Sorting by None keeps the current order.
            new IVFileFilterSort(IVFileSortBy.None, IVSortDirection.Ascending).Filter(this, e);
            Assert.Equal(new[] { _a, _c, _b }, Ids(files));
            // Sizes 30, 20 and 10 bytes.
            new IVFileFilterSort(IVFileSortBy.FileSize, IVSortDirection.Descending).Filter(this, e);
            Assert.Equal(new[] { _a, _c, _b }, Ids(files));
            // Earliest first: b, then c, then a.
            new IVFileFilterSort(IVFileSortBy.Created, IVSortDirection.Ascending).Filter(this, e);
            Assert.Equal(new[] { _b, _c, _a }, Ids(files));
            // Logos sorts before Press, so b and c come ahead of a.
            new IVFileFilterSort(IVFileSortBy.AlbumName, IVSortDirection.Ascending).Filter(this, e);
            Assert.Equal(new[] { _b, _c, _a }, Ids(files));

            // The skip filter drops the first n files, and the count filter keeps only the first
            // n.
            new IVFileFilterSkipCount(1).Filter(this, e);
            Assert.Equal(new[] { _c, _a }, Ids(files));
            new IVFileFilterCount(1).Filter(this, e);
            Assert.Equal(new[] { _c }, Ids(files));
            // Together these leave nothing; what each does alone on this list is not checked.
            new IVFileFilterCount(0).Filter(this, e);
            new IVFileFilterSkipCount(5).Filter(this, e);
            Assert.Empty(files);
        }

        private static int[] Ids(IVFileDataCollection files)
        {
            int[] ids = new int[files.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = files[i].Id;
            return ids;
        }

        [Fact]
        public void ImageListIsStoredFromTheEditorAndShownWithItsImagesAndMetaData()
        {
            // A metadata field named Caption. Its value on b.jpg contains markup, which the view
            // is later expected to encode.
            MetaData caption = new MetaData(-1, "Caption", "", false, false, true, false, false, 1, -1);
            DataFactory.Instance.UpdateMetaData(caption);
            MetaDataList values = new MetaDataList();
            MetaData value = caption.Copy();
            value.Value = "Our <logo>";
            values.Add(value);
            DataFactory.Instance.UpdateImageMetadata(_b, values);

            // Another page's list, which the new list must not take over.
            int otherList = 0;
            // otherList receives the id of this list. The page saved below must get a list of its
            // own rather than take over this one.
            DataFactory.Instance.UpdateImageList(99, 1, 3, ref otherList, 4, 0, 1);

            PageData page = new PageData();
            page.PageName = "Gallery";
            PropertyImageList property = new PropertyImageList();
            page.Property.Add("Images", property);
            // The edit control gets its property, edit mode, and a form on a page with a
            // CurrentPage, as in the editor.
            PropertyImageListControl editor = (PropertyImageListControl)property.CreatePropertyControl();
            editor.PropertyData = property;
            editor.RenderType = RenderType.Edit;
            EPiServer.PageBase editPage = new EPiServer.PageBase();
            editPage.CurrentPage = page;
            HtmlForm form = new HtmlForm();
            editPage.Controls.Add(form);
            form.Controls.Add(editor);
            // The editor's fields as the browser posts them back, and the save button's click,
            // which comes after the controls are loaded.
            editPage.PreRender += delegate
            {
                ((TextBox)editor.FindControl("tb_nrOfCols")).Text = "1";
                ((HtmlInputHidden)editor.FindControl("hi_viewThumbnail")).Value = "2";
                ((HtmlInputHidden)editor.FindControl("hi_selectedImages")).Value = _b + "," + _a;
                ((HtmlInputHidden)editor.FindControl("hi_selectedMetaData")).Value = caption.MetaDataId.ToString();
                // The list is stored on the publish save. Afterwards it belongs to this page, with
                // these settings and the images in the posted order.
                editor.ApplyEditChanges();
                EPiServer.DataFactory.Instance.Save(page, EPiServer.DataAccess.SaveAction.Publish);
            };
            // The life cycle raises PreRender, which runs the edit and the save.
            Process(editPage);
            // A later save, after the editor's request has ended, leaves the list as it is.
            PageData other = new PageData();
            EPiServer.DataFactory.Instance.Save(other, EPiServer.DataAccess.SaveAction.Publish);
            EPiServer.DataFactory.Instance.Save(other, EPiServer.DataAccess.SaveAction.Publish);

            // After the save, the property's Number holds the id of its list.
            int listId = property.Number;
            int cols, rows;
            byte thumbnails;
            Assert.True(DataFactory.Instance.GetImageList(listId, out cols, out rows, out thumbnails));
            Assert.Equal(1, cols);
            Assert.Equal(2, thumbnails);
            // Scalar returns the database's long, hence the casts. The new list belongs to the
            // saved page, and page 99 keeps its own list.
            Assert.Equal((long)page.PageLink.ID, DataFactory.Instance.Scalar("SELECT PageId FROM ImageList WHERE Id = @id", "@id", listId));
            Assert.Equal(99L, DataFactory.Instance.Scalar("SELECT PageId FROM ImageList WHERE Id = @id", "@id", otherList));
            DataObjectList images = new DataObjectList();
            DataFactory.Instance.GetImageListImages(listId, images);
            // The images come back in the posted order, b before a.
            Assert.Equal(new[] { _b, _a }, new[] { images[0].Id, images[1].Id });

            ImageListProperty view = new ImageListProperty();
            view.PropertyName = "Images";
            EPiServer.PageBase viewPage = new EPiServer.PageBase();
            viewPage.CurrentPage = page;
            viewPage.Controls.Add(view);
            // The view finds the property by name on the current page.
            string html = Process(viewPage);
            // The caption is HTML-encoded in the output.
            Assert.Contains("Our &lt;logo&gt;", html);
            // One row per image, since the list has one column.
            Assert.Equal(3, html.Split(new[] { "<img" }, StringSplitOptions.None).Length);

            // No number of columns puts the images in one row.
            DataFactory.Instance.UpdateImageList(page.PageLink.ID, 0, 0, ref listId, 0, 0, 2);
            // A fresh page and view show the changed list in a second request.
            viewPage = new EPiServer.PageBase();
            viewPage.CurrentPage = page;
            viewPage.Controls.Add(view = new ImageListProperty { PropertyName = "Images" });
            // There are still two images, now in a single row.
            Assert.Equal(3, Process(viewPage).Split(new[] { "<img" }, StringSplitOptions.None).Length);
        }

        [Fact]
        public void MirroringRecordRoundTripsAndHooksFollowThePropertyType()
        {
            DataFactory.Instance.UpdateCategory(-1, "Brand");
            // Gives b.jpg every category in the bank, Brand among them.
            DataFactory.Instance.UpdateImageCategories(_b, DataFactory.Instance.Categories);
            MetaData caption = new MetaData(-1, "Caption", "", false, false, true, false, false, 2, -1);
            DataFactory.Instance.UpdateMetaData(caption);
            MetaDataList values = new MetaDataList();
            // Here the value is set on the caption definition itself.
            caption.Value = "Logo";
            values.Add(caption);
            DataFactory.Instance.UpdateImageMetadata(_b, values);

            DataObject file;
            DataFactory.Instance.GetDataObject(_b, out file);
            // The record takes the file's album path, categories and metadata, and the bank's
            // small thumbnail format.
            MirroringXmlObject record = new MirroringXmlObject();
            record.AlbumPath = file.Album.AlbumPath;
            record.CategoryCollection = file.Categories;
            record.MetaDateCollection = file.MetaData;
            record.ConversionFormat = DataFactory.Instance.SmallThumbnailFormat;
            XmlSerializer serializer = new XmlSerializer(typeof(MirroringXmlObject));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, record);
            // An XmlSerializer round trip; each field must survive it.
            MirroringXmlObject read = (MirroringXmlObject)serializer.Deserialize(new StringReader(xml.ToString()));
            // The path starts below the root album, with a leading slash.
            Assert.Equal("/Press/Logos", read.AlbumPath);
            Assert.Equal("Brand", read.CategoryCollection[0].Name);
            Assert.Equal("Logo", read.MetaDateCollection[0].Value);
            // The metadata type id given in the constructor survives, as does the thumbnail width
            // of 100.
            Assert.Equal(2, read.MetaDateCollection[0].MetaDataType.MetaDataTypeId);
            Assert.Equal(100, read.ConversionFormat.Width);

            RawProperty raw = new RawProperty();
            raw.TypeName = "ImageStoreNET.ImageType";
            // The factory gives a mirroring handler for the image type and for the file list
            // property, and null for the single file property.
            Assert.NotNull(MirroringPropertyFactory.GetProperty(raw));
            raw.TypeName = "ImageStoreNET.Developer.WebControls.PropertyQuasaRoFileList";
            Assert.NotNull(MirroringPropertyFactory.GetProperty(raw));
            raw.TypeName = "ImageStoreNET.Developer.WebControls.PropertyQuasaRoFile";
            Assert.Null(MirroringPropertyFactory.GetProperty(raw));
        }

        [Fact]
        public void EventFactoryRaisesTheDeveloperEvents()
        {
            int raised = 0;
            // Adds up the id of each event that reaches the handler, so the total shows which
            // raises were heard.
            IVDataEventHandler handler = delegate(object source, IVDataEventArgs e) { raised += e.Id; };
            IVDataFactory.DeleteAlbumEvent += handler;
            // DelteAlbum raises DeleteAlbumEvent; NewAlbum raises a different event, which this
            // handler is not attached to.
            new EventFactoryImpl().DelteAlbum(new IVDataEventArgs(7));
            new EventFactoryImpl().NewAlbum(new IVDataEventArgs(5));
            IVDataFactory.DeleteAlbumEvent -= handler;
            // After removal the handler no longer hears the event, so the total stays at 7.
            new EventFactoryImpl().DelteAlbum(new IVDataEventArgs(7));
            Assert.Equal(7, raised);
        }
    }
}
