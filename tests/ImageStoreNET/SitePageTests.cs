/*
 * Drives CMS template pages and the image bank's data adapters end to end. Tests build PageData
 * with image bank property types, then render it or save it through the CMS after the plugin's
 * startup has run. They check the used-image records, the rendered HTML, or the inline image URLs
 * rewritten on save. The constructor points the app domain's path data at a fresh database folder
 * and runs PluginStartup. Dispose clears the request context and thread principal that tests set,
 * then disposes the database. Template builds a page of Property controls, Process pushes it
 * through a request life cycle into a string, and Used reads back the recorded images.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.SpecializedProperties;
using EPiServer.Web.WebControls;
using ImageStoreNET;
using ImageStoreNET.CMS.Data;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Developer.WebControls;
using Xunit;
using Pages = EPiServer.DataFactory;

namespace Tests.ImageStoreNET {
    /// <summary>
    /// The example site's CMS page (example/Cms.aspx): a template page with the properties' edit and view
    /// controls, saved through the CMS with the image bank's module started, and the CMS adapters the image
    /// bank's DataFactory makes.
    /// </summary>
    public class SitePageTests : IDisposable {
        /// <summary>
        /// Virtual path prefix of image bank URLs; every expected URL below is built on it.
        /// </summary>
        const string Bank = "/ImageStoreNET/Images/";
        /// <summary>
        /// xUnit makes a new class instance for every test, so each test gets its own database
        /// folder and store.
        /// </summary>
        readonly ImageBankDatabase _database = new ImageBankDatabase();

        public SitePageTests() {
            // Set before PluginStartup.Init so the plugin starts with this test's folder as the
            // application path and "/" as its virtual root, which RootDir later reports.
            AppDomain.CurrentDomain.SetData(".appPath", _database.Folder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            new PluginStartup().Init(null);
        }

        public void Dispose() {
            // Process and the adapter test set the static request context and the thread
            // principal; resetting them keeps both from leaking into the next test on this thread.
            HttpContext.Current = null;
            // A GenericIdentity with an empty name is unauthenticated, so later code on the thread
            // sees an anonymous user.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            _database.Dispose();
        }

        /// <summary>A template page showing the page's properties, in edit or view mode, as Cms.aspx does.</summary>
        static EPiServer.PageBase Template(PageData page, RenderType mode, params Property[] fields) {
            // The Property controls sit inside an HtmlForm because edit mode renders TextBox
            // inputs, and ASP.NET refuses to render those outside a server form.
            EPiServer.PageBase template = new EPiServer.PageBase();
            template.CurrentPage = page;
            HtmlForm form = new HtmlForm();
            template.Controls.Add(form);
            foreach (Property field in fields) {
                // The render type is set before the control joins the form, so each field already
                // knows whether to build edit inputs or view output when the page creates its
                // children.
                field.RenderType = mode;
                form.Controls.Add(field);
            }
            return template;
        }

        static Property Field(string name) {
            Property field = new Property();
            field.PropertyName = name;
            return field;
        }

        /// <summary>Runs the page through its life cycle as a request does, and gives its output.</summary>
        static string Process(Page page) {
            StringWriter output = new StringWriter();
            // ProcessRequest needs a live HttpContext; the response writes into the StringWriter,
            // so the rendered HTML can be returned as a string.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/Cms.aspx", ""), new HttpResponse(output));
            // Runs the page through Init, Load, PreRender and Render in order, so PreRender
            // handlers fire after the controls exist but before any output.
            page.ProcessRequest(HttpContext.Current);
            return output.ToString();
        }

        /// <summary>
        /// Reads the records of one page version, keyed by page ID and work ID, and formats each as
        /// "PageDefinitionId:ImageId" so asserts can see which property referenced which image.
        /// </summary>
        static List<string> Used(PageReference link) {
            UsedImageList images = new UsedImageList();
            DataFactory.Instance.GetUsedImages(link.ID, link.WorkID, images);
            List<string> found = new List<string>();
            foreach (UsedImage image in images)
                found.Add(image.PageDefinitionId + ":" + image.ImageId);
            return found;
        }

        [Fact]
        public void APageCreatedFromTheEditFieldsRecordsTheImagesOfEachPropertyType() {
            // Five properties, one for each image bank property type plus a second URL property
            // whose value points outside the bank.
            PageData page = new PageData();
            page.Property.Add("Picture", new ImageType());
            page.Property.Add("PageImage", new PropertyImageUrl());
            page.Property.Add("Files", new PropertyQuasaRoFileList());
            page.Property.Add("Link", new PropertyQuasaRoURL());
            page.Property.Add("Elsewhere", new PropertyQuasaRoURL());
            Property[] fields = { Field("Picture"), Field("PageImage"), Field("Files"), Field("Link"), Field("Elsewhere") };
            EPiServer.PageBase edit = Template(page, RenderType.Edit, fields);
            // What the user typed in the fields, then the Save button's click.
            edit.PreRender += delegate {
                ((TextBox)edit.FindControl("Picture")).Text = Bank + "id_5/QuasaRoHandler.aspx~5~Logo";
                ((TextBox)edit.FindControl("PageImage")).Text = Bank + "id_6/QuasaRoHandler.aspx";
                ((TextBox)edit.FindControl("Files")).Text = "7,x,8";
                ((TextBox)edit.FindControl("Link")).Text = Bank + "id_9/w_20/QuasaRoHandler.aspx";
                ((TextBox)edit.FindControl("Elsewhere")).Text = "http://example.com/a.png";
                // ApplyEditChanges copies each TextBox's text into its page property; it must run
                // before Save, or the page is saved with its old empty values.
                foreach (Property field in fields)
                    field.ApplyEditChanges();
                // Saving inside PreRender stands for the Save click, at a point where the controls
                // exist and hold the typed text.
                Pages.Instance.Save(page, SaveAction.Publish);
            };
            Process(edit);

            // PageDefinitionID values are assigned by the save, so they are read only after
            // Process.
            int picture = page.Property["Picture"].PageDefinitionID, image = page.Property["PageImage"].PageDefinitionID;
            int files = page.Property["Files"].PageDefinitionID, link = page.Property["Link"].PageDefinitionID;
            // Traced: the image type and page-image URL give 5 and 6 from their id_ segments; the
            // file list "7,x,8" gives 7 and 8, with the non-numeric x skipped; the bank link gives
            // 9 despite its w_20 segment; the outside URL gives no record.
            Assert.Equal(new[] { picture + ":5", image + ":6", files + ":7", files + ":8", link + ":9" }, Used(page.PageLink));
            // The file list is stored as typed, x included; only the used-image records skip it.
            Assert.Equal("7,x,8", Pages.Instance.GetPage(page.PageLink)["Files"]);
        }

        [Fact]
        public void TheImageTypeIsEditedInItsHiddenFieldAndShownAsAnImgWithTheTagsAttributes() {
            PageData page = new PageData();
            page.Property.Add("Picture", new ImageType());
            // The image type value here is the image URL, "~", the image id, "~", then the alt
            // text.
            page.Property["Picture"].Value = Bank + "id_5/QuasaRoHandler.aspx~5~Our logo";
            // Empty keeps no value, so its edit preview shows the placeholder image.
            page.Property.Add("Empty", new ImageType());
            Property picture = Field("Picture");
            EPiServer.PageBase edit = Template(page, RenderType.Edit, picture);
            string html = Process(edit);
            // In edit mode the preview img gets an s_512 segment after the id, and an element id
            // of "img_" plus the property name.
            Assert.Contains("<img src=\"" + Bank + "id_5/s_512/QuasaRoHandler.aspx\" id=\"img_Picture\"", html);
            // The whole value sits in an input named after the property, while its alt text part
            // is copied into a separate tb_altText input.
            Assert.Contains("value=\"" + Bank + "id_5/QuasaRoHandler.aspx~5~Our logo\" name=\"Picture\"", html);
            Assert.Contains("value=\"Our logo\" name=\"tb_altText\"", html);

            ((TextBox)edit.FindControl("Picture")).Text = Bank + "id_6/QuasaRoHandler.aspx~6~New";
            // The typed text goes back into the page property unchanged, tilde parts included.
            picture.ApplyEditChanges();
            Assert.Equal(Bank + "id_6/QuasaRoHandler.aspx~6~New", page["Picture"]);
            // With no value, the preview falls back to NoImage.gif under the bank path.
            Assert.Contains("<img src=\"" + Bank + "NoImage.gif\" id=\"img_Empty\"", Process(Template(page, RenderType.Edit, Field("Empty"))));

            picture = Field("Picture");
            // In view mode these attributes become URL segments rather than plain HTML attributes
            // on the img.
            picture.Attributes["imagewidth"] = "120";
            picture.Attributes["imageheight"] = "80";
            picture.Attributes["keepaspectratio"] = "false";
            picture.Attributes["imageformat"] = "watermark";
            picture.Attributes["class"] = " framed ";
            html = Process(Template(page, RenderType.Default, picture, Field("Empty")));
            // Traced: imagewidth 120 gives w_120, imageheight 80 gives h_80, keepaspectratio false
            // gives ar_0, and imageformat watermark gives ft_256. The class is trimmed onto the
            // img, and alt comes from the value's last "~" part. All the attributes are still
            // echoed on the outer span. Empty renders nested empty spans and no img.
            Assert.Contains("<span imagewidth=\"120\" imageheight=\"80\" keepaspectratio=\"false\" imageformat=\"watermark\" class=\" framed \"><span>"
                + "<img src=\"" + Bank + "id_6/w_120/h_80/ar_0/ft_256/QuasaRoHandler.aspx\" alt=\"New\" class=\"framed\" /></span></span><span><span></span></span>", html);

            picture = Field("Picture");
            // An explicit alt attribute replaces the stored alt text; with no format attribute the
            // URL gets ft_1.
            picture.Attributes["alt"] = "Given";
            html = Process(Template(page, RenderType.Default, picture));
            Assert.Contains("<img src=\"" + Bank + "id_6/ft_1/QuasaRoHandler.aspx\" alt=\"Given\" />", html);
        }

        /// <summary>
        /// Saves HTML into an XHTML property twice under fresh image bank settings and returns the
        /// text stored by the second save. The first save is asserted to leave the HTML as written,
        /// so any rewriting in the result comes from the second save.
        /// </summary>
        string SaveTwice(string html, bool allowOverride) {
            NameValueCollection settings = new NameValueCollection();
            // A new database file name on each call, so two calls in one test share no records.
            settings["ImageStoreNET.ConnectionString"] = "Data Source=" + Path.Combine(_database.Folder, Guid.NewGuid().ToString("N") + ".db");
            // The maximum shown size is 150 by 100; AllowOverrideMaxImageSize decides whether
            // larger CSS pixel sizes are kept.
            settings["ImageStoreNET.MaxImageWidth"] = "150";
            settings["ImageStoreNET.MaxImageHeight"] = "100";
            settings["ImageStoreNET.AllowOverrideMaxImageSize"] = allowOverride.ToString();
            DataFactory.Configure(settings);
            PageData page = new PageData();
            page.Property.Add("MainBody", new PropertyXhtmlString());
            page.Property["MainBody"].Value = html;
            // Save returns the new version's reference; reading the page back gives the values as
            // stored.
            page = Pages.Instance.GetPage(Pages.Instance.Save(page, SaveAction.Publish));
            Assert.Equal(html, page["MainBody"]);
            return (string)Pages.Instance.GetPage(Pages.Instance.Save(page, SaveAction.Publish))["MainBody"];
        }

        [Fact]
        public void InlineImageSizesAreClampedOnlyWhenGivenInCssPixelsAndOverridingIsNotAllowed() {
            string html = "<p><img width=\"400\" height=\"300\" src=\"" + Bank + "id_3/QuasaRoHandler.aspx\">"
                + "<img style=\"HEIGHT: 250px; width: 50%\" width=\"90\" src=\"" + Bank + "id_4/QuasaRoHandler.aspx\">"
                + "<img style=\"width: 400px\" src=\"" + Bank + "id_5/QuasaRoHandler.aspx\"><img width=\"90\" src=\"/a.png\"></p>";
            // Traced: the first img has only width and height attributes, so 400 and 300 become
            // w_400/h_300/ar_0 without clamping. The second has CSS HEIGHT 250px, clamped to the
            // 100 maximum as h_100; its percent width and width attribute add no w_ segment. The
            // third has CSS width 400px, clamped to w_150. The /a.png img is outside the bank and
            // left alone.
            Assert.Equal("<p><img width=\"400\" height=\"300\" src=\"" + Bank + "id_3/w_400/h_300/ar_0/QuasaRoHandler.aspx\">"
                + "<img style=\"HEIGHT: 250px; width: 50%\" width=\"90\" src=\"" + Bank + "id_4/h_100/ar_0/QuasaRoHandler.aspx\">"
                + "<img style=\"width: 400px\" src=\"" + Bank + "id_5/w_150/ar_0/QuasaRoHandler.aspx\"><img width=\"90\" src=\"/a.png\"></p>", SaveTwice(html, false));
            // With overriding allowed, the CSS width of 400px is kept as w_400.
            Assert.Contains(Bank + "id_5/w_400/ar_0/QuasaRoHandler.aspx", SaveTwice(html, true));

            // A width attribute of 0 and no CSS size leave the markup exactly as written.
            string plain = "<p><img src=\"" + Bank + "id_3/QuasaRoHandler.aspx\" width=\"0\"></p>";
            Assert.Equal(plain, SaveTwice(plain, false));
        }

        /// <summary>
        /// The site's users and roles as example/web.config keeps them (Mono's SQLite membership and role
        /// providers, on a store in the test's folder with the tables example/Global.asax makes), with anna in
        /// Editors, in place of the machine's providers; Dispose puts those back.
        /// </summary>
        class SiteUsers : IDisposable {
            /// <summary>
            /// Static plus NonPublic reaches the private static fields of Membership and Roles that
            /// are read and written below.
            /// </summary>
            static readonly System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
            /// <summary>
            /// The provider in place before the swap, captured when the field is initialized
            /// (before the constructor body runs) so Dispose can restore it.
            /// </summary>
            readonly MembershipProvider _users = Membership.Provider;

            public SiteUsers(string folder) {
                // DataDirectory set to the folder lets a connection string using |DataDirectory|
                // resolve into it.
                AppDomain.CurrentDomain.SetData("DataDirectory", folder);
                // The tables are created before the providers are made: one for users, one for
                // roles, and one joining them, each keyed by application name.
                using (DbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection()) {
                    connection.ConnectionString = "Data Source=" + Path.Combine(folder, "aspnetdb.sqlite");
                    connection.Open();
                    DbCommand command = connection.CreateCommand();
                    command.CommandText =
                        "CREATE TABLE Users (pId character(36) PRIMARY KEY, Username varchar(255) NOT NULL, ApplicationName varchar(255) NOT NULL," +
                        " Email varchar(128), Comment varchar(128), Password varchar(255) NOT NULL, PasswordQuestion varchar(255), PasswordAnswer varchar(255)," +
                        " IsApproved boolean, LastActivityDate datetime, LastLoginDate datetime, LastPasswordChangedDate datetime, CreationDate datetime," +
                        " IsOnLine boolean, IsLockedOut boolean, LastLockedOutDate datetime, FailedPasswordAttemptCount integer, FailedPasswordAttemptWindowStart datetime," +
                        " FailedPasswordAnswerAttemptCount integer, FailedPasswordAnswerAttemptWindowStart datetime, UNIQUE (Username, ApplicationName));" +
                        "CREATE TABLE Roles (Rolename varchar(255) NOT NULL, ApplicationName varchar(255) NOT NULL, PRIMARY KEY (Rolename, ApplicationName));" +
                        "CREATE TABLE UsersInRoles (Username varchar(255) NOT NULL, Rolename varchar(255) NOT NULL, ApplicationName varchar(255) NOT NULL," +
                        " PRIMARY KEY (Username, Rolename, ApplicationName));";
                    command.ExecuteNonQuery();
                }
                NameValueCollection settings = new NameValueCollection();
                settings["connectionStringName"] = "LocalSqliteServer";
                settings["applicationName"] = "/";
                // The SQLite providers are internal types in System.Web, so they are found by name
                // and built through their nonpublic constructor (the true argument).
                MembershipProvider users = (MembershipProvider)Activator.CreateInstance(typeof(Membership).Assembly.GetType("System.Web.Security.SqliteMembershipProvider"), true);
                // It gets a copy, so whatever Initialize does to its collection leaves the
                // settings intact for the role provider.
                users.Initialize("SiteUsers", new NameValueCollection(settings));
                // Writing Membership's private field makes Membership.Provider return this
                // provider.
                typeof(Membership).GetField("provider", Static).SetValue(null, users);
                // Roles calls throw while the role manager is disabled, so it is enabled before
                // CreateRole and AddUserToRole.
                Roles.Enabled = true;
                RoleProvider roles = (RoleProvider)Activator.CreateInstance(typeof(Roles).Assembly.GetType("System.Web.Security.SqliteRoleProvider"), true);
                // The role provider is named after the role manager configuration's default
                // provider, read from Roles' private config field.
                roles.Initialize(((System.Web.Configuration.RoleManagerSection)typeof(Roles).GetField("config", Static).GetValue(null)).DefaultProvider, settings);
                RoleProviderCollection providers = new RoleProviderCollection();
                providers.Add(roles);
                // Replacing the collection leaves this provider as the only one Roles can find.
                typeof(Roles).GetField("providersCollection", Static).SetValue(null, providers);
                Roles.CreateRole("Editors");
                Roles.AddUserToRole("anna", "Editors");
            }

            public void Dispose() {
                // Restores the saved membership provider; the role collection is cleared and Roles
                // disabled, so no role provider remains for later tests.
                typeof(Membership).GetField("provider", Static).SetValue(null, _users);
                typeof(Roles).GetField("providersCollection", Static).SetValue(null, null);
                Roles.Enabled = false;
            }
        }

        [Fact]
        public void TheSecurityAdapterTellsRolesFromUsersAndFindsARoleByItsPrefixedName() {
            NameValueCollection settings = new NameValueCollection();
            // With UserPrefix "ext_", names the adapter returns carry the prefix, and names given
            // to it are expected to carry it.
            settings["ImageStoreNET.UserPrefix"] = "ext_";
            DataFactory.Configure(settings);
            using (new SiteUsers(_database.Folder)) {
                UserList roles = DataFactory.Instance.ISecurity.GetUserRoles("ext_anna");
                // The user's roles come back prefixed, Editors then Everyone, and are marked as
                // roles rather than users.
                Assert.Equal(new[] { "ext_Editors", "ext_Everyone" }, new[] { roles[0].Name, roles[1].Name });
                Assert.False(roles[0].IsUser);
                User editors = DataFactory.Instance.ISecurity.GetUser("ext_Editors");
                // The name is compared first, so a null result fails this assert with a readable
                // value rather than a NullReferenceException on the next line.
                Assert.Equal("ext_Editors", editors == null ? null : editors.Name);
                Assert.False(editors.IsUser);
                // An unknown role name gives null.
                Assert.Null(DataFactory.Instance.ISecurity.GetUser("ext_Writers"));
            }
        }

        [Fact]
        public void TheCmsAdaptersThatTheDataFactoryMakesAnswerForThePageTheUserAndTheTexts() {
            PageData page = new PageData();
            page.Property.Add("File", new PropertyQuasaRoFile());
            // A file property holding image id 4; Name is a plain string property that holds no
            // number.
            page.Property["File"].Value = 4;
            page.Property.Add("Name", new PropertyString("x"));
            // Saving through the adapter records the file property's image, as the next assert
            // shows.
            DataFactory.Instance.IPage.SavePageNoAccess(page);
            Assert.Equal(new[] { page.Property["File"].PageDefinitionID + ":4" }, Used(page.PageLink));
            EPiServer.PageBase template = new EPiServer.PageBase();
            // The reference carries only the ID; the asserts show the adapter reports both the
            // saved page's ID and its work ID.
            template.CurrentPage = DataFactory.Instance.IPage.GetPageNoAccess(new EPiServer.Core.PageReference(page.PageLink.ID));
            Assert.Equal(page.PageLink.ID, DataFactory.Instance.IPage.GetCurrentPageId(template));
            Assert.Equal(page.PageLink.WorkID, DataFactory.Instance.IPage.GetWorkPageId(template));
            Assert.Equal(4, DataFactory.Instance.IPage.GetIntValue(template, "File"));
            // GetIntValue gives 0 for a property whose value is not a number, and for a property
            // that does not exist.
            Assert.Equal(0, DataFactory.Instance.IPage.GetIntValue(template, "Name"));
            Assert.Equal(0, DataFactory.Instance.IPage.GetIntValue(template, "Missing"));
            Assert.Equal(page.Property["File"].PageDefinitionID, DataFactory.Instance.IPage.GetPageDefinitionID(template, "File"));

            // The user of the request: anonymous, then a signed-in editor.
            Assert.Equal("Anonymous", DataFactory.Instance.ISecurity.CurrentUser().Name);
            Assert.False(DataFactory.Instance.ISecurity.IsCurrentUserAuthenticated());
            // The adapter reads the thread principal, so setting it signs the test user in with
            // the Editors role.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("anna"), new[] { "Editors" });
            Assert.Equal("anna", DataFactory.Instance.ISecurity.CurrentUser().Name);
            Assert.True(DataFactory.Instance.ISecurity.IsCurrentUserAuthenticated());
            UserList groups = new UserList();
            groups.Add(new global::ImageStoreNET.EPiServer5.Data.UserImpl("Writers", false));
            // A list holding only an unknown role does not match; once Everyone is added, the
            // current user matches.
            Assert.False(DataFactory.Instance.ISecurity.IsCurrentUserInRole(groups));
            groups.Add(DataFactory.Instance.ISecurity.Everyone());
            Assert.True(DataFactory.Instance.ISecurity.IsCurrentUserInRole(groups));
            UserList anonymous = DataFactory.Instance.ISecurity.GetAnonymousList();
            // The anonymous list holds Everyone, then Anonymous, and the first is a role.
            Assert.Equal(new[] { "Everyone", "Anonymous" }, new[] { anonymous[0].Name, anonymous[1].Name });
            Assert.False(anonymous[0].IsUser);

            // The CMS's Create+ licence stays in force: the stand-in has no key, so it is refused.
            Assert.False(DataFactory.Instance.ISecurity.HasValidEPiCreateLicense());
            // Reading the licence data fails with some exception; the exact type is not checked.
            Assert.ThrowsAny<Exception>(delegate { DataFactory.Instance.ISecurity.GetEPiLicenseData(); });

            // Texts in the user's language, else English, else the fallback.
            File.WriteAllText(Path.Combine(_database.Folder, "texts.xml"),
                "<languages><language id=\"en\"><ImageStoreEPi><Edit><GetButton>Choose</GetButton><DisableButton>Clear</DisableButton></Edit></ImageStoreEPi></language>"
                + "<language id=\"sv\"><ImageStoreEPi><Edit><GetButton>Välj</GetButton></Edit></ImageStoreEPi></language></languages>");
            // The UI culture and the LanguageManager singleton are changed below; finally restores
            // both so later tests see the defaults.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try {
                // A LanguageManager over the database folder, where texts.xml was just written.
                LanguageManager.Instance = new LanguageManager(_database.Folder);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("sv-SE");
                // Traced with Swedish UI: GetButton has a Swedish text; DisableButton exists only
                // in English, so "Clear"; Other exists nowhere, so the fallback "-".
                Assert.Equal("Välj", DataFactory.Instance.IConfig.Translate("/ImageStoreEPi/Edit/GetButton", "-"));
                Assert.Equal("Clear", DataFactory.Instance.IConfig.Translate("/ImageStoreEPi/Edit/DisableButton", "-"));
                Assert.Equal("-", DataFactory.Instance.IConfig.Translate("/ImageStoreEPi/Edit/Other", "-"));
                Assert.Equal("/", DataFactory.Instance.IConfig.RootDir());
            } finally {
                Thread.CurrentThread.CurrentUICulture = culture;
                LanguageManager.Instance = null;
            }
        }
    }
}
