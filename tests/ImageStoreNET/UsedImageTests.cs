/*
 * Tests the used-image records the image bank keeps for each page version. Saving pages with
 * inline images or file properties adds and drops records, and deleting a page clears them for all
 * its versions. ClearUsedImages removes the listed records of one version. Image list settings and
 * the configuration error come from the same store. Every test runs against its own
 * ImageBankDatabase, with the plugin started in the constructor after the database exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using EPiServer.Core;
using EPiServer.DataAccess;
using ImageStoreNET;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Developer.WebControls;
using Xunit;
using Pages = EPiServer.DataFactory;

namespace Tests.ImageStoreNET {
    public class UsedImageTests : IDisposable {
        readonly ImageBankDatabase _database = new ImageBankDatabase();

        public UsedImageTests() {
            new PluginStartup().Init(null);
        }

        public void Dispose() {
            _database.Dispose();
        }

        static string Img(int id) {
            return "<img src=\"/cms/ImageStoreNET/Images/id_" + id + "/QuasaRoHandler.aspx\" />";
        }

        /// <summary>
        /// Records here are formatted as record Id and image Id, so a record kept across saves
        /// shows the same Id afterwards.
        /// </summary>
        static List<string> Used(PageReference link) {
            UsedImageList images = new UsedImageList();
            DataFactory.Instance.GetUsedImages(link.ID, link.WorkID, images);
            List<string> found = new List<string>();
            foreach (UsedImage image in images)
                found.Add(image.Id + ":" + image.ImageId);
            return found;
        }

        [Fact]
        public void SavingAPageRecordsItsImagesKeepsTheUnchangedAndClearsTheGone() {
            PageData page = new PageData();
            page.Property.Add("MainBody", new PropertyLongString("<p>" + Img(5) + " and " + Img(7) + "</p>"));
            PageReference link = Pages.Instance.Save(page, SaveAction.Publish);
            List<string> first = Used(link);
            Assert.Equal(2, first.Count);
            // The record for image 5 comes first, as 5 comes first in the text.
            Assert.EndsWith(":5", first[0]);

            page = Pages.Instance.GetPage(link);
            page.Property["MainBody"].Value = Img(5) + Img(9);
            Pages.Instance.Save(page, SaveAction.Publish);
            List<string> second = Used(link);
            // Traced: the images go from 5 and 7 to 5 and 9. The record for 5 keeps its Id (equal
            // to first[0]), the record for 7 is gone, and a new record for 9 follows.
            Assert.Equal(new[] { first[0], second[1] }, second);
            Assert.EndsWith(":9", second[1]);
        }

        [Fact]
        public void AFilePropertyThatNamesAnotherImageRecordsTheNewOne() {
            PageData page = new PageData();
            page.Property.Add("Picture", new PropertyQuasaRoFile());
            page.Property["Picture"].Value = 12;
            PageReference link = Pages.Instance.Save(page, SaveAction.Publish);
            page = Pages.Instance.GetPage(link);
            // Changing the file property from 12 to 40 replaces its record, so only one remains.
            page.Property["Picture"].Value = 40;
            Pages.Instance.Save(page, SaveAction.Publish);
            List<string> used = Used(link);
            Assert.Single(used);
            Assert.EndsWith(":40", used[0]);
        }

        [Fact]
        public void DeletingAPageClearsTheImagesOfEveryVersion() {
            PageData page = new PageData();
            page.Property.Add("MainBody", new PropertyLongString(Img(5)));
            PageReference first = Pages.Instance.Save(page, SaveAction.Publish);
            page = Pages.Instance.GetPage(first);
            page.Property["MainBody"].Value = Img(6);
            // ForceNewVersion makes a second version with its own work ID; each version holds its
            // own single record.
            PageReference second = Pages.Instance.Save(page, SaveAction.ForceNewVersion);
            Assert.Single(Used(first));
            Assert.Single(Used(second));

            // Deleting through the first version's reference clears the records of both versions.
            Pages.Instance.Delete(first, true);
            Assert.Empty(Used(first));
            Assert.Empty(Used(second));
        }

        [Fact]
        public void ClearingAListRemovesOnlyItsReferencesOfThatVersion() {
            UsedImageList images = new UsedImageList();
            // The arguments line up with GetMatchingImage below: -1, page 40, work ID 1 or 2,
            // definition 3, then the image id and the URL.
            images.Add(new UsedImage(-1, 40, 1, 3, 5, "a"));
            images.Add(new UsedImage(-1, 40, 1, 3, 6, "b"));
            images.Add(new UsedImage(-1, 40, 2, 3, 5, "a"));
            DataFactory.Instance.UpdateUsedImages(images);
            UsedImageList stored = new UsedImageList();
            DataFactory.Instance.GetUsedImages(40, 1, stored);
            Assert.NotNull(stored.GetMatchingImage(-1, 40, 1, 3, "b"));
            // The same URL under definition 4 finds no match.
            Assert.Null(stored.GetMatchingImage(-1, 40, 1, 4, "b"));

            // With b taken out, the list holds only version 1's a; clearing deletes that a, leaves
            // b, and leaves version 2's a untouched.
            stored.Remove(stored.GetMatchingImage(-1, 40, 1, 3, "b"));
            DataFactory.Instance.ClearUsedImages(40, 1, stored);
            Assert.Equal(new[] { "b" }, Urls(40, 1));
            Assert.Equal(new[] { "a" }, Urls(40, 2));
        }

        /// <summary>
        /// URLs of one page version's records, in the order they are read back.
        /// </summary>
        static List<string> Urls(int pageId, int workPageId) {
            UsedImageList images = new UsedImageList();
            DataFactory.Instance.GetUsedImages(pageId, workPageId, images);
            List<string> urls = new List<string>();
            foreach (UsedImage image in images)
                urls.Add(image.Url);
            return urls;
        }

        [Fact]
        public void TheDatabaseIsMadeOnceAndKeptWhenTheSiteStartsAgain() {
            int listId = 0;
            // listId goes in as 0; the value that comes back through ref names the list read
            // below.
            DataFactory.Instance.UpdateImageList(40, 1, 3, ref listId, 4, 0, 2);
            // Configuring again stands for a site restart; the stored list and the root album must
            // still be there afterwards.
            _database.Configure();
            int cols, rows;
            byte thumbnails;
            Assert.True(DataFactory.Instance.GetImageList(listId, out cols, out rows, out thumbnails));
            Assert.Equal(4, cols);
            Assert.Equal("Root", DataFactory.Instance.RootAlbum.Name);

            // An unknown list id returns false, yet still fills the outs with defaults: 3 columns
            // and thumbnails 1.
            Assert.False(DataFactory.Instance.GetImageList(listId + 1, out cols, out rows, out thumbnails));
            Assert.Equal(3, cols);
            Assert.Equal(1, thumbnails);
        }

        [Fact]
        public void WithoutAConnectionStringTheImageBankSaysWhatIsMissing() {
            // Empty settings leave no connection string; the first data call then throws a
            // ConfigurationErrorsException naming the missing key.
            DataFactory.Configure(new NameValueCollection());
            Exception e = Assert.Throws<ConfigurationErrorsException>(() => DataFactory.Instance.GetUsedImages(1, 1, new UsedImageList()));
            Assert.Contains("ImageStoreNET.ConnectionString", e.Message);
        }
    }
}
