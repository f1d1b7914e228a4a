/*
 * Serves as the image bank's data layer: it holds the settings and CMS adapters and does the reads
 * and writes against the SQLite database. Each operation opens its own connection through Open,
 * which on first use per instance loads the embedded schema into an empty database. Command binds
 * name/value parameter pairs, and Execute, Scalar, Insert, Query and ExecuteAll build on it.
 * Replace operations delete the old link rows and reinsert them inside one ExecuteAll transaction,
 * and the file and album writes then raise IEventFactory events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;
using ImageStoreNET.CMS;
using ImageStoreNET.CMS.Data;
using ImageStoreNET.CMS.EPiServerInterfaces;
using ImageStoreNET.Developer;
using QuasaRo.EPiServer5;

// The tests start the factory on their own settings through DataFactory.Configure.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// The image bank's data and configuration service, one per application. Settings come from the
    /// site's appSettings, each named "ImageStoreNET.&lt;name&gt;": ConnectionString (a SQLite connection
    /// string, e.g. "Data Source=/srv/site/App_Data/imagebank.db"), ImageFolder (where the files are
    /// kept), UserPrefix, SitePrefix, MirroringVirtualPath, ExportQuasaRoProperties, MaxImageWidth,
    /// MaxImageHeight, AllowOverrideMaxImageSize. The database gets the schema in sql/schema.sql when it is new.
    /// </summary>
    public class DataFactory
    {
        /// <summary>
        /// Every key is looked up as this prefix plus the short name, so Setting("ImageFolder")
        /// reads the key ImageStoreNET.ImageFolder.
        /// </summary>
        private const string SettingPrefix = "ImageStoreNET.";
        /// <summary>
        /// Guards both the lazy creation in Instance and the replacement in Configure, so the two
        /// never race on _instance.
        /// </summary>
        private static readonly object _instanceLock = new object();
        private static DataFactory _instance;

        /// <summary>
        /// A private copy of the settings, taken at construction; later changes to the source
        /// collection do not reach this instance.
        /// </summary>
        private readonly NameValueCollection _settings;
        /// <summary>
        /// A per-instance lock around the one-time schema check in Open, so two first requests
        /// cannot both load the schema.
        /// </summary>
        private readonly object _schemaLock = new object();
        /// <summary>
        /// Set once the schema check has run; after that Open skips the table count, so a database
        /// emptied later is not rebuilt by this instance.
        /// </summary>
        private bool _databaseReady;
        /// <summary>
        /// The adapters are made on first use by the properties below and kept for the life of this
        /// instance.
        /// </summary>
        private ISecurity _security;
        private IConfig _config;
        private IPage _page;
        private IScheduledJob _scheduledJob;
        private IIVEventFactory _eventFactory;

        /// <summary>
        /// Instances come only from Instance or Configure.
        /// </summary>
        private DataFactory(NameValueCollection settings)
        {
            _settings = new NameValueCollection(settings);
        }

        /// <summary>
        /// The first access reads ConfigurationManager.AppSettings; later accesses return the same
        /// object until Configure replaces it.
        /// </summary>
        public static DataFactory Instance
        {
            get
            {
                lock (_instanceLock)
                {
                    if (_instance == null) _instance = new DataFactory(ConfigurationManager.AppSettings);
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Starts a new instance on the given settings instead of the site's appSettings.
        /// </summary>
        internal static void Configure(NameValueCollection settings)
        {
            // Callers already holding the old instance keep its settings and adapters; only later
            // reads of Instance see the new one.
            lock (_instanceLock)
            {
                _instance = new DataFactory(settings);
            }
        }

        #region CMS adapters

        /// <summary>
        /// The ?? assignment creates each adapter on first access and stores it, so later calls
        /// reuse one object per DataFactory.
        /// </summary>
        public ISecurity ISecurity { get { return _security ?? (_security = new SecurityImpl()); } }
        public IConfig IConfig { get { return _config ?? (_config = new ConfigImpl()); } }
        public IPage IPage { get { return _page ?? (_page = new PageImpl()); } }
        public IScheduledJob IScheduledJob { get { return _scheduledJob ?? (_scheduledJob = new ScheduledJobImpl()); } }
        public IIVEventFactory IEventFactory { get { return _eventFactory ?? (_eventFactory = new EventFactoryImpl()); } }

        #endregion

        #region Settings

        /// <summary>
        /// Returns null when the key is absent; the typed helpers below turn that into 0 or false.
        /// </summary>
        private string Setting(string name)
        {
            return _settings[SettingPrefix + name];
        }

        private int IntSetting(string name)
        {
            // A missing or non-numeric value gives 0, e.g. "abc" or an absent key; "1200" gives
            // 1200.
            int value;
            return int.TryParse(Setting(name), out value) ? value : 0;
        }

        private bool BoolSetting(string name)
        {
            // bool.TryParse accepts "true" or "True" but not "1"; anything it cannot parse counts
            // as false.
            bool value;
            return bool.TryParse(Setting(name), out value) && value;
        }

        public static string NoImageUrl
        {
            // RootDir ends in "/", so a root of "/" gives "/ImageStoreNET/Images/NoImage.gif".
            get { return Instance.IConfig.RootDir() + "ImageStoreNET/Images/NoImage.gif"; }
        }

        /// <summary>
        /// Both prefixes fall back to "" when unset, unlike MirroringVirtualPath, which stays null.
        /// </summary>
        public string UserPrefix { get { return Setting("UserPrefix") ?? ""; } }
        public string SitePrefix { get { return Setting("SitePrefix") ?? ""; } }
        public string MirroringVirtualPath { get { return Setting("MirroringVirtualPath"); } }
        public bool ExportQuasaRoProperties { get { return BoolSetting("ExportQuasaRoProperties"); } }
        /// <summary>The largest width delivered; 0 means no limit.</summary>
        public int MaxImageWidth { get { return IntSetting("MaxImageWidth"); } }
        /// <summary>The largest height delivered; 0 means no limit.</summary>
        public int MaxImageHeight { get { return IntSetting("MaxImageHeight"); } }
        public bool AllowOverrideMaxImageSize { get { return BoolSetting("AllowOverrideMaxImageSize"); } }
        /// <summary>
        /// Asks the security adapter on every access; nothing is cached here.
        /// </summary>
        public User SystemUser { get { return ISecurity.SystemUser(); } }

        public RemoteSitesConfigurationElementCollection RemoteSites
        {
            get
            {
                // A missing section, or one of another type, gives an empty collection, so callers
                // can enumerate the result without a null check.
                RemoteSitesConfigurationSection section = ConfigurationManager.GetSection(RemoteSitesConfigurationSection.SectionName) as RemoteSitesConfigurationSection;
                return section != null ? section.Sites : new RemoteSitesConfigurationElementCollection();
            }
        }

        /// <summary>The folder of the stored files (setting ImageFolder), made when missing.</summary>
        public DirectoryInfo ImageFolder
        {
            get
            {
                string folder = Setting("ImageFolder");
                // Throws instead of falling back to a default folder, so a missing setting
                // surfaces on the first file access.
                if (string.IsNullOrEmpty(folder)) throw new ConfigurationErrorsException("The setting " + SettingPrefix + "ImageFolder is missing");
                // CreateDirectory also returns the folder when it already exists, so each access
                // both ensures the folder exists and returns it.
                return Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Each access makes the subfolder under ImageFolder through CreateSubdirectory if it is
        /// missing.
        /// </summary>
        public DirectoryInfo EditedImageFolder { get { return ImageFolder.CreateSubdirectory("Edited"); } }
        public DirectoryInfo ExternalImageFolder { get { return ImageFolder.CreateSubdirectory("External"); } }
        public DirectoryInfo TempImageFolder { get { return ImageFolder.CreateSubdirectory("Temp"); } }
        public DirectoryInfo ShoppingOrderFolder { get { return ImageFolder.CreateSubdirectory("ShoppingOrders"); } }

        #endregion

        #region Database access

        /// <summary>
        /// An open connection to the database; a new database first gets the embedded sql/schema.sql.
        /// </summary>
        private SqliteConnection Open()
        {
            // Read on every call, so the connection string is checked on each database access
            // rather than at startup.
            string connectionString = Setting("ConnectionString");
            if (string.IsNullOrEmpty(connectionString)) throw new ConfigurationErrorsException("The setting " + SettingPrefix + "ConnectionString is missing");
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            // The lock lets only one thread run the first check-and-create; the others wait and
            // then find _databaseReady set.
            lock (_schemaLock)
            {
                if (!_databaseReady)
                {
                    // Counting tables in sqlite_master tells a new, empty database from one that
                    // already has a table; the schema is loaded only when the count is 0.
                    if (Convert.ToInt32(Command(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'").ExecuteScalar()) == 0)
                    {
                        // The transaction keeps a schema script that fails partway from leaving
                        // some tables behind; on an exception it is disposed without a commit.
                        using (SqliteTransaction transaction = connection.BeginTransaction())
                        using (StreamReader reader = new StreamReader(typeof(DataFactory).Assembly.GetManifestResourceStream("sql.schema.sql")))
                        {
                            Command(connection, reader.ReadToEnd()).ExecuteNonQuery();
                            transaction.Commit();
                        }
                    }
                    // Set even when tables already existed, so the count runs once per instance;
                    // an exception above leaves it false, and the next Open tries again.
                    _databaseReady = true;
                }
            }
            // The caller owns the open connection and must dispose it; the helpers below do so
            // with using.
            return connection;
        }

        /// <summary>
        /// A command with its parameters given as name, value pairs ("@id", 4, ...).
        /// </summary>
        private static SqliteCommand Command(SqliteConnection connection, string sql, params object[] parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            // Parameters come as name/value pairs, so i steps by 2: ("@id", 4, "@name", "x") binds
            // @id=4 and @name='x'. The count must therefore be even.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                // A null value is bound as DBNull.Value, which the SQL sees as NULL.
                command.Parameters.Add(new SqliteParameter((string)parameters[i], parameters[i + 1] ?? DBNull.Value));
            }
            return command;
        }

        /// <summary>
        /// Each helper opens and closes its own connection, so separate calls never share a
        /// transaction; ExecuteAll is how statements are grouped. Execute returns the number of
        /// rows changed, which UpdateImageList relies on.
        /// </summary>
        internal int Execute(string sql, params object[] parameters)
        {
            using (SqliteConnection connection = Open())
            {
                return Command(connection, sql, parameters).ExecuteNonQuery();
            }
        }

        internal object Scalar(string sql, params object[] parameters)
        {
            using (SqliteConnection connection = Open())
            {
                // ExecuteScalar returns the first column of the first row, or null when the query
                // returns no rows, as GetDataObjectId relies on.
                return Command(connection, sql, parameters).ExecuteScalar();
            }
        }

        /// <summary>
        /// Inserts a row and gives its new id.
        /// </summary>
        internal int Insert(string sql, params object[] parameters)
        {
            // The appended last_insert_rowid() runs in the same command on the same connection, so
            // it returns the id of this insert.
            return Convert.ToInt32(Scalar(sql + "; SELECT last_insert_rowid();", parameters));
        }

        /// <summary>
        /// Every row is read into the list before the connection closes, so read must copy values
        /// out of the record rather than keep the record.
        /// </summary>
        internal List<T> Query<T>(string sql, Func<IDataRecord, T> read, params object[] parameters)
        {
            List<T> rows = new List<T>();
            using (SqliteConnection connection = Open())
            using (IDataReader reader = Command(connection, sql, parameters).ExecuteReader())
            {
                while (reader.Read()) rows.Add(read(reader));
            }
            return rows;
        }

        /// <summary>
        /// Runs the statements in one transaction, each as (sql, parameters).
        /// </summary>
        internal void ExecuteAll(List<KeyValuePair<string, object[]>> statements)
        {
            using (SqliteConnection connection = Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                // Statements run in list order, so a DELETE placed first clears the old rows
                // before the INSERTs add the new ones.
                foreach (KeyValuePair<string, object[]> statement in statements)
                {
                    Command(connection, statement.Key, statement.Value).ExecuteNonQuery();
                }
                // If any statement throws, Commit is never reached and disposing the transaction
                // undoes the earlier statements; an empty list commits nothing.
                transaction.Commit();
            }
        }

        /// <summary>
        /// A NULL column reads as 0 here, as null in Text and as false in Bool.
        /// </summary>
        private static int Int(IDataRecord record, string column)
        {
            object value = record[column];
            return value is DBNull ? 0 : Convert.ToInt32(value);
        }

        private static string Text(IDataRecord record, string column)
        {
            object value = record[column];
            return value is DBNull ? null : Convert.ToString(value);
        }

        private static bool Bool(IDataRecord record, string column)
        {
            return Int(record, column) != 0;
        }

        /// <summary>
        /// Dates are stored as text in this layout, with seven fractional digits, so a lookup by
        /// DateAdded must match to the tick and parsing needs exactly this form.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        #endregion

        #region Used images

        /// <summary>
        /// Fills in the stored image references of a page version.
        /// </summary>
        public void GetUsedImages(int pageId, int workPageId, UsedImageList images)
        {
            // Appends to images without clearing it first; rows come back in Id order.
            foreach (UsedImage image in Query("SELECT * FROM UsedImage WHERE PageId = @page AND WorkPageId = @work ORDER BY Id",
                r => new UsedImage(Int(r, "Id"), Int(r, "PageId"), Int(r, "WorkPageId"), Int(r, "PageDefinitionId"), Int(r, "ImageId"), Text(r, "Url")),
                "@page", pageId, "@work", workPageId))
            {
                images.Add(image);
            }
        }

        /// <summary>
        /// Stores each reference as a new row.
        /// </summary>
        public void UpdateUsedImages(UsedImageList images)
        {
            // Each reference becomes an INSERT, never an update, so storing the same list twice
            // gives duplicate rows.
            List<KeyValuePair<string, object[]>> statements = new List<KeyValuePair<string, object[]>>();
            foreach (UsedImage image in images)
            {
                // A null Url is stored as "", the same value ClearUsedImages compares a null Url
                // against.
                statements.Add(new KeyValuePair<string, object[]>(
                    "INSERT INTO UsedImage (PageId, WorkPageId, PageDefinitionId, ImageId, Url) VALUES (@page, @work, @definition, @image, @url)",
                    new object[] { "@page", image.PageId, "@work", image.WorkPageId, "@definition", image.PageDefinitionId, "@image", image.ImageId, "@url", image.Url ?? "" }));
            }
            ExecuteAll(statements);
        }

        /// <summary>
        /// Deletes the given references of a page version: all of them when images is null, and
        /// those of every version when workPageId is -1.
        /// </summary>
        public void ClearUsedImages(int pageId, int workPageId, UsedImageList images)
        {
            // With @work = -1 the OR is true for every row of the page, so all its versions match;
            // any other value selects only that version.
            const string pageVersion = "DELETE FROM UsedImage WHERE PageId = @page AND (@work = -1 OR WorkPageId = @work)";
            if (images == null)
            {
                Execute(pageVersion, "@page", pageId, "@work", workPageId);
                return;
            }
            // An empty list gives no statements and deletes nothing, unlike null, which deletes
            // the whole version.
            List<KeyValuePair<string, object[]>> statements = new List<KeyValuePair<string, object[]>>();
            foreach (UsedImage image in images)
            {
                // A reference with an Id above 0 is deleted by its row id. One with Id 0 or less
                // is matched by definition, image and Url instead: Id 0, definition 12, image 40,
                // Url "" deletes every such row of the version.
                statements.Add(new KeyValuePair<string, object[]>(
                    pageVersion + " AND (Id = @id OR (@id <= 0 AND PageDefinitionId = @definition AND ImageId = @image AND Url = @url))",
                    new object[] { "@page", pageId, "@work", workPageId, "@id", image.Id, "@definition", image.PageDefinitionId, "@image", image.ImageId, "@url", image.Url ?? "" }));
            }
            ExecuteAll(statements);
        }

        #endregion

        #region Image lists

        /// <summary>
        /// Gives the version id of the page as it is published; leaves workPageId as it is when the
        /// page is not found.
        /// </summary>
        public void GetPublishedWorkPageId(int pageId, ref int workPageId)
        {
            EPiServer.Core.PageData page = IPage.GetPageNoAccess(new EPiServer.Core.PageReference(pageId));
            // The WorkPageID of the loaded page is written back as the published version id.
            if (page != null) workPageId = page.WorkPageID;
        }

        /// <summary>
        /// Reads the options of a list. A list that is not stored gives the editor's defaults
        /// (3 columns, 0 rows, small thumbnails) and false.
        /// </summary>
        public bool GetImageList(int listId, out int cols, out int rows, out byte viewThumbnailType)
        {
            // The defaults are written before the query, so the out values are set even when the
            // list is missing.
            cols = 3;
            rows = 0;
            viewThumbnailType = 1;
            List<int[]> found = Query("SELECT Cols, Rows, ViewThumbnailType FROM ImageList WHERE Id = @id",
                r => new int[] { Int(r, "Cols"), Int(r, "Rows"), Int(r, "ViewThumbnailType") }, "@id", listId);
            if (found.Count == 0) return false;
            cols = found[0][0];
            rows = found[0][1];
            // The stored integer is narrowed to a byte to fit the out parameter.
            viewThumbnailType = (byte)found[0][2];
            return true;
        }

        public void GetImageListImages(int listId, DataObjectList images)
        {
            // Keeps every file, whether or not it is an image.
            GetImageListImages(listId, images, false);
        }

        /// <summary>
        /// Fills in the files of a list in their order; with onlyImages, files that are not images
        /// (which have no thumbnail to show) are left out.
        /// </summary>
        public void GetImageListImages(int listId, DataObjectList images, bool onlyImages)
        {
            // The inner join drops list entries whose DataObject row is gone, and SortOrder gives
            // the editor's order; files are appended to images.
            foreach (DataObject dataObject in Query("SELECT d.* FROM ImageListImage l JOIN DataObject d ON d.Id = l.DataObjectId WHERE l.ImageListId = @id ORDER BY l.SortOrder",
                ReadDataObject, "@id", listId))
            {
                if (!onlyImages || dataObject.IsImage) images.Add(dataObject);
            }
        }

        public void GetSelectedMetaData(int listId, MetaDataList metaData)
        {
            // Appends the fields in the list's SortOrder; as with the images, links to missing
            // MetaData rows drop out of the join.
            foreach (MetaData field in Query("SELECT m.* FROM ImageListMetaData l JOIN MetaData m ON m.Id = l.MetaDataId WHERE l.ImageListId = @id ORDER BY l.SortOrder",
                ReadMetaData, "@id", listId))
            {
                metaData.Add(field);
            }
        }

        /// <summary>
        /// Stores the options of a list: a stored list is updated, else a new one is made and its id
        /// given back in listId.
        /// </summary>
        public bool UpdateImageList(int pageId, int workPageId, int pageDefinitionId, ref int listId, int cols, int rows, int viewThumbnailType)
        {
            // Updates only when listId is positive and its row exists; an id whose row is gone,
            // e.g. 7, falls through and is replaced by a new id.
            if (listId > 0 && Execute("UPDATE ImageList SET Cols = @cols, Rows = @rows, ViewThumbnailType = @thumb WHERE Id = @id",
                "@cols", cols, "@rows", rows, "@thumb", viewThumbnailType, "@id", listId) > 0)
            {
                return true;
            }
            // A new list is bound to the given page version at once; the method returns true on
            // both paths.
            listId = Insert("INSERT INTO ImageList (PageId, WorkPageId, PageDefinitionId, Cols, Rows, ViewThumbnailType) VALUES (@page, @work, @definition, @cols, @rows, @thumb)",
                "@page", pageId, "@work", workPageId, "@definition", pageDefinitionId, "@cols", cols, "@rows", rows, "@thumb", viewThumbnailType);
            return true;
        }

        /// <summary>
        /// Replaces the metadata fields shown by a list, in the given order; ids below 1 are skipped.
        /// </summary>
        public void SetSelectedMetaData(int listId, int[] metaDataIds)
        {
            SetListItems("ImageListMetaData", "MetaDataId", listId, metaDataIds);
        }

        /// <summary>
        /// Replaces the files of a list, in the given order; ids below 1 are skipped.
        /// </summary>
        public void SetSelectedImages(int listId, int[] imageIds)
        {
            SetListItems("ImageListImage", "DataObjectId", listId, imageIds);
        }

        /// <summary>
        /// table and column are concatenated into the SQL, so only the fixed names passed by the
        /// two callers above belong here.
        /// </summary>
        private void SetListItems(string table, string column, int listId, int[] ids)
        {
            List<KeyValuePair<string, object[]>> statements = new List<KeyValuePair<string, object[]>>();
            // The DELETE runs first in the same transaction, so the list is either replaced in
            // full or left as it was.
            statements.Add(new KeyValuePair<string, object[]>("DELETE FROM " + table + " WHERE ImageListId = @list", new object[] { "@list", listId }));
            for (int i = 0; i < ids.Length; i++)
            {
                // SortOrder is the array index, so skipped ids leave gaps: { 5, 0, 9 } stores 5 at
                // order 0 and 9 at order 2. Readers only sort by it.
                if (ids[i] <= 0) continue;
                statements.Add(new KeyValuePair<string, object[]>("INSERT INTO " + table + " (ImageListId, SortOrder, " + column + ") VALUES (@list, @order, @id)",
                    new object[] { "@list", listId, "@order", i, "@id", ids[i] }));
            }
            ExecuteAll(statements);
        }

        /// <summary>
        /// Binds a stored list to the page version that holds it.
        /// </summary>
        public void SetImageListPageIDs(int listId, int pageId, int workPageId)
        {
            // An id with no row changes nothing and raises no error.
            Execute("UPDATE ImageList SET PageId = @page, WorkPageId = @work WHERE Id = @id", "@page", pageId, "@work", workPageId, "@id", listId);
        }

        #endregion

        #region Files

        private static DataObject ReadDataObject(IDataRecord r)
        {
            // Only these columns are read into the DataObject; its other members keep their
            // defaults.
            DataObject dataObject = new DataObject();
            dataObject.Id = Int(r, "Id");
            dataObject.AlbumId = Int(r, "AlbumId");
            dataObject.Filename = Text(r, "Filename");
            dataObject.OriginalFilename = Text(r, "OriginalFilename");
            // Parsing fails unless DateAdded is text in DateFormat, the form
            // ImportFileIntoDatabase writes.
            dataObject.DateAdded = DateTime.ParseExact(Text(r, "DateAdded"), DateFormat, CultureInfo.InvariantCulture);
            dataObject.PhysicalFileSize = Convert.ToInt64(r["PhysicalFileSize"]);
            dataObject.Width = Int(r, "Width");
            dataObject.Height = Int(r, "Height");
            return dataObject;
        }

        /// <summary>
        /// Reads a stored file; null when there is none with that id.
        /// </summary>
        public void GetDataObject(int id, out DataObject dataObject)
        {
            List<DataObject> found = Query("SELECT * FROM DataObject WHERE Id = @id", ReadDataObject, "@id", id);
            // Takes the first row when one is found.
            dataObject = found.Count > 0 ? found[0] : null;
        }

        /// <summary>
        /// The id of the file added at that time under that name, or -1.
        /// </summary>
        public int GetDataObjectId(DateTime dateAdded, string originalFilename)
        {
            // The date is formatted exactly as it is stored, so only an entry with that same tick
            // and name matches; ORDER BY Id LIMIT 1 picks the lowest id when several do.
            object id = Scalar("SELECT Id FROM DataObject WHERE DateAdded = @date AND OriginalFilename = @name ORDER BY Id LIMIT 1",
                "@date", dateAdded.ToString(DateFormat, CultureInfo.InvariantCulture), "@name", originalFilename);
            // Scalar returns null when no row matches, and that becomes -1.
            return id == null ? -1 : Convert.ToInt32(id);
        }

        /// <summary>
        /// Whether a stored file already has that name in the image folder.
        /// </summary>
        public bool PathExist(string filename)
        {
            // Checks the database rows only, not the disk, so a file lying in the folder without a
            // row counts as free.
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM DataObject WHERE Filename = @name", "@name", filename)) > 0;
        }

        /// <summary>
        /// Records a file that lies in the image folder under filename, in the given album, gives
        /// its new id and raises AfterAddFile.
        /// </summary>
        public int ImportFileIntoDatabase(string filename, string originalFilename, DateTime dateAdded, int albumId)
        {
            // filename is relative to ImageFolder, and the file must already be there; this method
            // only records it.
            FileInfo file = new FileInfo(Path.Combine(ImageFolder.FullName, filename));
            if (!file.Exists) throw new FileNotFoundException("The file is not in the image folder", file.FullName);
            int width = 0, height = 0;
            try
            {
                // The using block disposes the loaded image, so the file is not held open once its
                // size is read.
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(file.FullName))
                {
                    width = image.Width;
                    height = image.Height;
                }
            }
            catch (Exception) { } // not a picture: no size
            // The size is the byte length on disk, and the date is stored as DateFormat text so
            // that GetDataObjectId can find it again.
            int id = Insert("INSERT INTO DataObject (AlbumId, Filename, OriginalFilename, DateAdded, PhysicalFileSize, Width, Height) VALUES (@album, @name, @original, @date, @size, @width, @height)",
                "@album", albumId, "@name", filename, "@original", originalFilename,
                "@date", dateAdded.ToString(DateFormat, CultureInfo.InvariantCulture), "@size", file.Length, "@width", width, "@height", height);
            // The event is raised after the row exists, so handlers can read it by the new id.
            IEventFactory.AfterAddFile(new IVDataEventArgs(id));
            return id;
        }

        #endregion

        #region Categories

        /// <summary>All categories, by name.</summary>
        public CategoryList Categories
        {
            get
            {
                CategoryList categories = new CategoryList();
                // A new list is built on each access, sorted by name.
                foreach (Category category in Query("SELECT * FROM Category ORDER BY Name", r => new Category(Int(r, "Id"), Text(r, "Name")))) categories.Add(category);
                return categories;
            }
        }

        /// <summary>
        /// Renames a category, or makes a new one when id is -1.
        /// </summary>
        public void UpdateCategory(int id, string name)
        {
            // Only -1 inserts; any other id, 0 included, updates, and changes nothing when no row
            // has that id.
            if (id == -1) Insert("INSERT INTO Category (Name) VALUES (@name)", "@name", name);
            else Execute("UPDATE Category SET Name = @name WHERE Id = @id", "@name", name, "@id", id);
        }

        internal CategoryList GetImageCategories(int dataObjectId)
        {
            CategoryList categories = new CategoryList();
            // The file's categories come back sorted by name; link rows without a matching
            // category drop out of the join.
            foreach (Category category in Query("SELECT c.* FROM DataObjectCategory d JOIN Category c ON c.Id = d.CategoryId WHERE d.DataObjectId = @id ORDER BY c.Name",
                r => new Category(Int(r, "Id"), Text(r, "Name")), "@id", dataObjectId))
            {
                categories.Add(category);
            }
            return categories;
        }

        /// <summary>
        /// Replaces the categories of a file and raises AfterUpdateFile.
        /// </summary>
        public void UpdateImageCategories(int dataObjectId, CategoryList categories)
        {
            List<KeyValuePair<string, object[]>> statements = new List<KeyValuePair<string, object[]>>();
            // Deleting first makes this a full replace: an empty list removes every category from
            // the file.
            statements.Add(new KeyValuePair<string, object[]>("DELETE FROM DataObjectCategory WHERE DataObjectId = @id", new object[] { "@id", dataObjectId }));
            foreach (Category category in categories)
            {
                // OR IGNORE skips a row that breaks a table constraint, such as a repeated
                // category if the table rejects duplicates, instead of rolling back the whole
                // replace.
                statements.Add(new KeyValuePair<string, object[]>("INSERT OR IGNORE INTO DataObjectCategory (DataObjectId, CategoryId) VALUES (@id, @category)",
                    new object[] { "@id", dataObjectId, "@category", category.Id }));
            }
            ExecuteAll(statements);
            // Raised only after the transaction commits; an exception in ExecuteAll skips it.
            IEventFactory.AfterUpdateFile(new IVDataEventArgs(dataObjectId));
        }

        #endregion

        #region Metadata

        private static MetaData ReadMetaData(IDataRecord r)
        {
            // NULL flags read as false and NULL numbers as 0 through the helpers.
            return new MetaData(Int(r, "Id"), Text(r, "Name"), Text(r, "Description"), Bool(r, "MustBeEntered"), Bool(r, "AlbumMustBeEntered"),
                Bool(r, "UseAsAltText"), Bool(r, "UseAsSystemAltText"), Bool(r, "DefaultShow"), Int(r, "MetaDataTypeId"), Int(r, "SortOrder"));
        }

        /// <summary>
        /// Every metadata field of the image bank, read anew on each call.
        /// </summary>
        public MetaDataList MetaData
        {
            get
            {
                MetaDataList fields = new MetaDataList();
                // Sorted by SortOrder, with Id breaking ties.
                foreach (MetaData metaDataField in Query("SELECT * FROM MetaData ORDER BY SortOrder, Id", ReadMetaData)) fields.Add(metaDataField);
                return fields;
            }
        }

        /// <summary>
        /// Stores a field: a new one (id 0 or less) gets its id set.
        /// </summary>
        public void UpdateMetaData(MetaData field)
        {
            // One value array serves both branches, and the INSERT leaves @id unused; a field
            // without a MetaDataType is stored with type id 1.
            object[] values = { "@name", field.Name, "@description", field.Description, "@must", field.MustBeEntered, "@albumMust", field.AlbumMustBeEntered,
                "@alt", field.UseAsAltText, "@systemAlt", field.UseAsSystemAltText, "@show", field.DefaultShow,
                "@type", field.MetaDataType == null ? 1 : field.MetaDataType.MetaDataTypeId, "@order", field.SortOrder, "@id", field.MetaDataId };
            // A positive id updates in place, even when no row has it; an id of 0 or less inserts
            // and writes the new id back into field.MetaDataId.
            if (field.MetaDataId > 0)
            {
                Execute("UPDATE MetaData SET Name = @name, Description = @description, MustBeEntered = @must, AlbumMustBeEntered = @albumMust, UseAsAltText = @alt, " +
                    "UseAsSystemAltText = @systemAlt, DefaultShow = @show, MetaDataTypeId = @type, SortOrder = @order WHERE Id = @id", values);
            }
            else
            {
                field.MetaDataId = Insert("INSERT INTO MetaData (Name, Description, MustBeEntered, AlbumMustBeEntered, UseAsAltText, UseAsSystemAltText, DefaultShow, MetaDataTypeId, SortOrder) " +
                    "VALUES (@name, @description, @must, @albumMust, @alt, @systemAlt, @show, @type, @order)", values);
            }
        }

        internal MetaDataList GetImageMetaData(int dataObjectId)
        {
            MetaDataList fields = new MetaDataList();
            // Adds the Value stored for this file on top of each field's definition.
            foreach (MetaData field in Query("SELECT m.*, d.Value FROM DataObjectMetaData d JOIN MetaData m ON m.Id = d.MetaDataId WHERE d.DataObjectId = @id ORDER BY m.SortOrder, m.Id",
                r => { MetaData field = ReadMetaData(r); field.Value = Text(r, "Value"); return field; }, "@id", dataObjectId))
            {
                fields.Add(field);
            }
            return fields;
        }

        /// <summary>
        /// Replaces the metadata values of a file with the fields and values of the list and raises
        /// AfterUpdateFile.
        /// </summary>
        public void UpdateImageMetadata(int dataObjectId, MetaDataList metaData)
        {
            List<KeyValuePair<string, object[]>> statements = new List<KeyValuePair<string, object[]>>();
            // The file's old values are deleted first, so fields missing from the list lose their
            // values.
            statements.Add(new KeyValuePair<string, object[]>("DELETE FROM DataObjectMetaData WHERE DataObjectId = @id", new object[] { "@id", dataObjectId }));
            foreach (MetaData field in metaData)
            {
                // OR REPLACE lets a later entry for the same field overwrite an earlier one when a
                // table key conflicts; a null Value is stored as NULL.
                statements.Add(new KeyValuePair<string, object[]>("INSERT OR REPLACE INTO DataObjectMetaData (DataObjectId, MetaDataId, Value) VALUES (@id, @field, @value)",
                    new object[] { "@id", dataObjectId, "@field", field.MetaDataId, "@value", field.Value }));
            }
            ExecuteAll(statements);
            IEventFactory.AfterUpdateFile(new IVDataEventArgs(dataObjectId));
        }

        #endregion

        #region Albums

        private static Album ReadAlbum(IDataRecord r)
        {
            // Only the name, id and parent are read; Album loads its metadata and formats when
            // they are first used.
            Album album = new Album(Text(r, "Name"), Int(r, "Id"));
            album.ParentAlbumId = Int(r, "ParentAlbumId");
            return album;
        }

        /// <summary>The album at the top of the tree (id 1).</summary>
        public Album RootAlbum { get { return GetAlbum(1); } }

        internal Album GetAlbum(int id)
        {
            List<Album> found = Query("SELECT * FROM Album WHERE Id = @id", ReadAlbum, "@id", id);
            // Returns null when no album has the id.
            return found.Count > 0 ? found[0] : null;
        }

        internal List<Album> GetChildAlbums(int parentAlbumId)
        {
            // Id <> @id keeps an album that names itself as its parent from being listed as its
            // own child; children sort by name, with id breaking ties.
            return Query("SELECT * FROM Album WHERE ParentAlbumId = @id AND Id <> @id ORDER BY Name, Id", ReadAlbum, "@id", parentAlbumId);
        }

        internal MetaDataList GetAlbumMetaData(int albumId)
        {
            MetaDataList fields = new MetaDataList();
            foreach (MetaData field in Query("SELECT m.* FROM AlbumMetaData a JOIN MetaData m ON m.Id = a.MetaDataId WHERE a.AlbumId = @id ORDER BY m.SortOrder, m.Id",
                ReadMetaData, "@id", albumId))
            {
                fields.Add(field);
            }
            return fields;
        }

        internal ConversionFormatList GetAlbumConversionFormats(int albumId)
        {
            // A new list is read on each call, and Album.ConversionFormats calls this on every
            // access.
            return ReadConversionFormats("SELECT c.* FROM AlbumConversionFormat a JOIN ConversionFormat c ON c.Id = a.ConversionFormatId WHERE a.AlbumId = @id ORDER BY c.Id", "@id", albumId);
        }

        /// <summary>
        /// Stores an album with its metadata fields; a new one (id 0 or less) gets its id set. Raises
        /// NewAlbum or UpdateAlbum.
        /// </summary>
        public void UpdateAlbum(Album album)
        {
            // An id of 0 or less marks an album that is not stored yet.
            bool isNew = album.Id <= 0;
            if (!isNew)
            {
                // The album row is written outside the transaction below, so a failing metadata
                // replace still leaves the name and parent saved.
                Execute("UPDATE Album SET Name = @name, ParentAlbumId = @parent WHERE Id = @id", "@name", album.Name, "@parent", album.ParentAlbumId, "@id", album.Id);
            }
            else
            {
                // The new id is set before album.MetaData is read below, so a new album whose
                // MetaData was never touched loads the links of its new id, of which there are
                // none.
                album.Id = Insert("INSERT INTO Album (Name, ParentAlbumId) VALUES (@name, @parent)", "@name", album.Name, "@parent", album.ParentAlbumId);
            }
            List<KeyValuePair<string, object[]>> statements = new List<KeyValuePair<string, object[]>>();
            statements.Add(new KeyValuePair<string, object[]>("DELETE FROM AlbumMetaData WHERE AlbumId = @id", new object[] { "@id", album.Id }));
            // For a stored album whose MetaData was never read, this loads the stored fields and
            // writes them back unchanged; for one already read, the cached and possibly edited
            // list is what gets saved.
            foreach (MetaData field in album.MetaData)
            {
                statements.Add(new KeyValuePair<string, object[]>("INSERT OR IGNORE INTO AlbumMetaData (AlbumId, MetaDataId) VALUES (@id, @field)",
                    new object[] { "@id", album.Id, "@field", field.MetaDataId }));
            }
            ExecuteAll(statements);
            // The event follows the commit and carries the album's id, whether new or existing.
            if (isNew) IEventFactory.NewAlbum(new IVDataEventArgs(album.Id));
            else IEventFactory.UpdateAlbum(new IVDataEventArgs(album.Id));
        }

        #endregion

        #region Conversion formats

        private ConversionFormatList ReadConversionFormats(string sql, params object[] parameters)
        {
            ConversionFormatList formats = new ConversionFormatList();
            // The stored integer is cast straight to ConversionFormatTypes, matching the (int)
            // cast that SetConversionFormat stores.
            foreach (ConversionFormat format in Query(sql, r => new ConversionFormat(Int(r, "Id"), Text(r, "Name"), (ImageStoreNET.Classes.Util.ConversionFormatTypes)Int(r, "ConversionFormatType"),
                Int(r, "Height"), Int(r, "Width"), Int(r, "Dpi"), Bool(r, "KeepAspectRatio"), Bool(r, "UnsharpMask"), Bool(r, "IsSystemFormat"),
                Text(r, "ICCProfile"), Int(r, "CompressionQuality")), parameters))
            {
                formats.Add(format);
            }
            return formats;
        }

        /// <summary>Every conversion format, the system ones included.</summary>
        public ConversionFormatList AllConversionFormats
        {
            // Each access reads the table again, so each thumbnail property below does a full
            // read.
            get { return ReadConversionFormats("SELECT * FROM ConversionFormat ORDER BY Id"); }
        }

        /// <summary>
        /// Looked up by name among all formats; null when no format has that name.
        /// </summary>
        public ConversionFormat IconThumbnailFormat { get { return AllConversionFormats.GetConversionFormatByName("IconThumbnail"); } }
        public ConversionFormat SmallThumbnailFormat { get { return AllConversionFormats.GetConversionFormatByName("SmallThumbnail"); } }
        public ConversionFormat BigThumbnailFormat { get { return AllConversionFormats.GetConversionFormatByName("BigThumbnail"); } }

        /// <summary>
        /// Stores a format; a new one (id 0 or less) gets its id set.
        /// </summary>
        public void SetConversionFormat(ConversionFormat format)
        {
            object[] values = { "@name", format.Name, "@type", (int)format.ConversionFormatType, "@height", format.Height, "@width", format.Width, "@dpi", format.DPI,
                "@keep", format.KeepAspectRatio, "@unsharp", format.UnsharpMask, "@system", format.IsSystemFormat, "@icc", format.ICCProfile,
                "@quality", format.CompressionQuality, "@id", format.ConversionFormatId };
            // A positive id updates in place; an id of 0 or less inserts and writes the new id
            // back into the format.
            if (format.ConversionFormatId > 0)
            {
                Execute("UPDATE ConversionFormat SET Name = @name, ConversionFormatType = @type, Height = @height, Width = @width, Dpi = @dpi, KeepAspectRatio = @keep, " +
                    "UnsharpMask = @unsharp, IsSystemFormat = @system, ICCProfile = @icc, CompressionQuality = @quality WHERE Id = @id", values);
            }
            else
            {
                format.ConversionFormatId = Insert("INSERT INTO ConversionFormat (Name, ConversionFormatType, Height, Width, Dpi, KeepAspectRatio, UnsharpMask, IsSystemFormat, ICCProfile, CompressionQuality) " +
                    "VALUES (@name, @type, @height, @width, @dpi, @keep, @unsharp, @system, @icc, @quality)", values);
            }
        }

        #endregion
    }
}
