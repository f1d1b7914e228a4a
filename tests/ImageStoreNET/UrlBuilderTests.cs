/*
 * Checks UrlBuilder, which reads and prints image bank URLs. These are paths of key_value segments
 * (id_, s_, w_, h_ and others) ending in the handler name. A parsed URL exposes its segments as
 * properties and prints back unchanged. Text that is not an image URL parses to null, and a scan
 * of a text collects its bank references. Saving a page writes the shown sizes of its inline
 * images into their URLs.
 */
using EPiServer.Core;
using EPiServer.DataAccess;
using ImageStoreNET;
using ImageStoreNET.Classes.Util;
using Xunit;
using Pages = EPiServer.DataFactory;

namespace Tests.ImageStoreNET {
    public class UrlBuilderTests {
        const string Url = "http://site/cms/ImageStoreNET/Images/id_12/s_512/w_100/QuasaRoHandler.aspx";

        [Fact]
        public void AnImageUrlIsReadChangedAndPrintedBack() {
            // The id_12 and w_100 segments give Id 12 and Width 100; printing without changes
            // reproduces the input string.
            UrlBuilder url = UrlBuilder.ParseUrl(Url);
            Assert.Equal(12, url.Id);
            Assert.True(url.HasScope(ImageScopes.EpiServer));
            Assert.Equal(100, url.Width);
            Assert.Equal(Url, url.ToString());

            url.Height = 80;
            url.PreserveAspectRatio = false;
            // A file name containing a space and "~" must survive a print and parse round trip.
            url.Filename = "a b~1.jpg";
            UrlBuilder again = UrlBuilder.ParseUrl(url.ToString());
            Assert.Equal(url.ToString(), again.ToString());
            Assert.Equal(80, again.Height);
            Assert.False(again.PreserveAspectRatio);
            Assert.Equal("a b~1.jpg", again.Filename);
        }

        [Fact]
        public void WhatIsNotAnImageUrlGivesNull() {
            Assert.Null(UrlBuilder.ParseUrl(null));
            Assert.Null(UrlBuilder.ParseUrl("/cms/Templates/Page.aspx?id=3"));
            // A non-numeric id, or a segment key the parser does not know, makes the whole URL
            // give null.
            Assert.Null(UrlBuilder.ParseUrl("/cms/ImageStoreNET/Images/id_x/QuasaRoHandler.aspx"));
            Assert.Null(UrlBuilder.ParseUrl("/cms/ImageStoreNET/Images/zz_1/QuasaRoHandler.aspx"));
            // A query string after the handler name does not stop the parse.
            Assert.Equal(4, UrlBuilder.ParseUrl("/ImageStoreNET/Images/id_4/QuasaRoHandler.aspx?exp=Mirroring/a.png").Id);
        }

        [Fact]
        public void EveryImageReferenceInATextIsFound() {
            string html = "<p><img src=\"/cms/ImageStoreNET/Images/id_3/QuasaRoHandler.aspx\" /><img src=\"/cms/logo.png\" />"
                + "<a href='http://site/ImageStoreNET/Images/id_8/dl_1/QuasaRoHandler.aspx'>get</a></p> /ImageStoreNET/Images/id_9/QuasaRoHandler.aspx~9~alt";
            UrlBuilder[] found = UrlBuilder.ParseDataForImageReferences(html);
            // Found in text order: an img src, an anchor href whose dl_1 segment sets Download,
            // and a bare path followed by "~id~alt"; logo.png is skipped. Null input gives an
            // empty array, not null.
            Assert.Equal(new[] { 3, 8, 9 }, System.Array.ConvertAll(found, u => u.Id));
            Assert.True(found[1].Download);
            Assert.Empty(UrlBuilder.ParseDataForImageReferences(null));
        }

        [Fact]
        public void SavingAPageWritesTheShownSizeOfItsImagesIntoTheirUrls() {
            // This class has no fixture, so the test makes its own database and runs startup after
            // it.
            using (new ImageBankDatabase()) {
                new PluginStartup().Init(null);
                PageData page = new PageData();
                page.Property.Add("MainBody", new PropertyLongString());
                // The page is saved once empty, then filled and saved again; the rewriting is
                // checked on that second save.
                page = Pages.Instance.GetPage(Pages.Instance.Save(page, SaveAction.Publish));
                page.Property["MainBody"].Value =
                    "<img style=\"width: 400px\" src=\"/ImageStoreNET/Images/id_3/QuasaRoHandler.aspx\"><img src=\"/ImageStoreNET/Images/id_4/QuasaRoHandler.aspx\">";
                PageReference link = Pages.Instance.Save(page, SaveAction.Publish);
                string saved = (string)Pages.Instance.GetPage(link).Property["MainBody"].Value;
                // The CSS width of 400px is clamped to w_150 with ar_0, while the image with no
                // size keeps its plain URL.
                Assert.Contains("/ImageStoreNET/Images/id_3/w_150/ar_0/QuasaRoHandler.aspx", saved);
                Assert.Contains("/ImageStoreNET/Images/id_4/QuasaRoHandler.aspx", saved);
            }
        }
    }
}
