/*
 * Tests the two link-editor plug-ins against a real image bank. The field initializer creates the
 * database before the constructor body runs. The constructor then adds album Press, writes a
 * 10-byte source file and imports it as a.png. Each test hands a plug-in URLs through ValidateURL
 * and checks the hidden inputs, scripts, button and display label it produces. AssertPluginWorks
 * holds the checks common to both plug-in types. Other tests chain a good URL with a bad one, or
 * break the bank, to show how earlier state and failures are handled.
 */
using System;
using System.IO;
using DradeRa.Edit.Beldavia.DradeRa;
using ImageStoreNET.Classes.Data;
using QuasaRoLinkEditorPlugin;
using Tests.ImageStoreNET;
using Xunit;

namespace Tests.LinkEditor
{
    /// <summary>
    /// Part 003's link-editor plug-ins, handed URLs as the CMS's dialog does, against an image bank
    /// made by the test that holds a.png in the album Press.
    /// </summary>
    public class LinkEditorPluginTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance per test and calls Dispose afterwards, so every test
        /// gets its own bank holding one image.
        /// </summary>
        private readonly ImageBankDatabase _database = new ImageBankDatabase();
        /// <summary>
        /// Id returned by the import; the tests build URLs and expected labels from it.
        /// </summary>
        private readonly int _image;

        public LinkEditorPluginTests()
        {
            Album press = new Album("Press", 0);
            press.ParentAlbumId = 1;
            DataFactory.Instance.UpdateAlbum(press);
            // The import below needs this file to exist in the image folder. The second name
            // passed to it, a.png, is the one that appears in the label "Press/a.png [id]".
            File.WriteAllBytes(Path.Combine(DataFactory.Instance.ImageFolder.FullName, "sa.png"), new byte[10]);
            _image = DataFactory.Instance.ImportFileIntoDatabase("sa.png", "a.png", DateTime.Now, press.Id);
        }

        public void Dispose()
        {
            _database.Dispose();
        }

        private string ImageUrl(int id)
        {
            // For example, id 5 gives "/ImageStoreNET/Images/id_5/QuasaRoHandler.aspx".
            return "/ImageStoreNET/Images/id_" + id + "/QuasaRoHandler.aspx";
        }

        /// <summary>
        /// Carries a filename instead of an id; the plug-ins must still accept it and label it
        /// "[Edited image]".
        /// </summary>
        private const string EditedImageUrl = "/ImageStoreNET/Images/filename_edited_4.jpg/QuasaRoHandler.aspx";

        /// <summary>A plug-in on an image-bank URL, an edited image's URL and a URL of another site.</summary>
        private void AssertPluginWorks(IBeldaviaLinkEditorPlugin plugin, string name, int dialogMode)
        {
            // Every element id and script function checked below is prefixed with name, so both
            // plug-in types are covered by one set of checks.
            Assert.True(plugin.ValidateURL(ImageUrl(_image)));
            Assert.Contains("id='" + name + "HiddenQuasaRoImageIDInputID' value='" + _image + "'", plugin.CustomInvisibleHTML);
            Assert.Contains("id='" + name + "HiddenIVURL' value=\"" + ImageUrl(_image) + "\"", plugin.CustomInvisibleHTML);
            Assert.Equal("Press/a.png [" + _image + "]", plugin.DisplayValue);
            Assert.Contains("id=\"" + name + "ControlButton\"", plugin.ControlButton);
            Assert.Contains("onclick=\"" + name + "OpenQuasaRo()\"", plugin.ControlButton);
            Assert.Contains("function " + name + "OpenQuasaRo(){", plugin.CustomScripts);
            // The dialog mode is 3 for the information plug-in and 5 for the target plug-in.
            Assert.Contains("ApplicationMode2=" + dialogMode + "'", plugin.CustomScripts);
            Assert.Contains("document.getElementById( '" + name + "DisplayValueInput' )", plugin.CustomScripts);
            Assert.Contains("if( img.ID > 0 ){", plugin.CustomScripts);
            Assert.Equal("\r\n" + name + "InitControls();\r\n", plugin.InitializingScriptCalls);

            // A fresh instance, made through the public parameterless constructor, keeps state
            // from the previous ValidateURL call out of the next check.
            plugin = (IBeldaviaLinkEditorPlugin)Activator.CreateInstance(plugin.GetType());
            Assert.True(plugin.ValidateURL(EditedImageUrl));
            Assert.Equal("[Edited image]", plugin.DisplayValue);

            plugin = (IBeldaviaLinkEditorPlugin)Activator.CreateInstance(plugin.GetType());
            // A URL of another site is refused, leaving no label and a hidden image id of 0.
            Assert.False(plugin.ValidateURL("http://www.example.com/images/a.png"));
            Assert.Null(plugin.DisplayValue);
            Assert.Contains("value='0'", plugin.CustomInvisibleHTML);
        }

        [Fact]
        public void InformationPluginPicksAnImageForTheContentImage()
        {
            LinkEditorInformationPlugin plugin = new LinkEditorInformationPlugin();
            AssertPluginWorks(plugin, "QuasaRoLinkEditorInformationImagePlugin", 3);
            Assert.Equal(BeldaviaLinkEditorPluginType.Information, plugin.PluginType);
            Assert.Contains("linkContentImageAltTextInput", plugin.CustomScripts);
            Assert.Equal("QuasaRo Image", plugin.ShortDescription);
        }

        [Fact]
        public void TargetPluginMakesAnImageTheLinkTarget()
        {
            LinkEditorTargetPlugin plugin = new LinkEditorTargetPlugin();
            AssertPluginWorks(plugin, "QuasaRoLinkEditorTargetImagePlugin", 5);
            Assert.Equal(BeldaviaLinkEditorPluginType.Target, plugin.PluginType);
            Assert.DoesNotContain("linkContentImageAltTextInput", plugin.CustomScripts);
        }

        [Fact]
        public void AFailedUrlAfterAGoodOneGivesNoImage()
        {
            // Uses the same instance for both calls, so a failed URL must clear the image accepted
            // just before it instead of keeping it.
            foreach (LinkEditorPluginBase plugin in new LinkEditorPluginBase[] { new LinkEditorInformationPlugin(), new LinkEditorTargetPlugin() })
            {
                Assert.True(plugin.ValidateURL(ImageUrl(_image)));
                // "id_x" has the right shape but no numeric id.
                Assert.False(plugin.ValidateURL("/ImageStoreNET/Images/id_x/QuasaRoHandler.aspx"));
                Assert.Null(plugin.DisplayValue);
                Assert.Contains("HiddenQuasaRoImageIDInputID' value='0'", plugin.CustomInvisibleHTML);
            }
        }

        [Fact]
        public void AnImageMissingFromTheBankHasNoLabelAndAFailingBankShowsItsError()
        {
            LinkEditorInformationPlugin missing = new LinkEditorInformationPlugin();
            // A well-formed URL is accepted even when its id is absent from the bank, which holds
            // only the one imported image; the label is then null.
            Assert.True(missing.ValidateURL(ImageUrl(_image + 100)));
            Assert.Null(missing.DisplayValue);

            LinkEditorTargetPlugin failing = new LinkEditorTargetPlugin();
            Assert.True(failing.ValidateURL(ImageUrl(_image)));
            // Replacing the database file with a directory of the same name makes the bank fail
            // after Configure. The check passes only if DisplayValue queries the bank when it is
            // read, after this break.
            Directory.Delete(_database.Folder, true);
            Directory.CreateDirectory(Path.Combine(_database.Folder, "imagebank.db"));
            _database.Configure();
            Assert.False(string.IsNullOrEmpty(failing.DisplayValue));
            Assert.DoesNotContain("[" + _image + "]", failing.DisplayValue);
        }
    }
}
