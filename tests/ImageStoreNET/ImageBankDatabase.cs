using System;
using System.Collections.Specialized;
using System.IO;
using ImageStoreNET.Classes.Data;

namespace Tests.ImageStoreNET {
    /// <summary>
    /// A new image-bank database and image folder in a temporary folder, set as the image bank's
    /// settings for the test; deleted afterwards.
    /// </summary>
    public class ImageBankDatabase : IDisposable {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "imagebank-" + Guid.NewGuid().ToString("N"));

        public ImageBankDatabase() {
            Directory.CreateDirectory(Folder);
            Configure();
        }

        /// <summary>Starts the image bank anew on this database, as a restarted site would.</summary>
        public void Configure() {
            NameValueCollection settings = new NameValueCollection();
            settings["ImageStoreNET.ConnectionString"] = "Data Source=" + Path.Combine(Folder, "imagebank.db");
            settings["ImageStoreNET.ImageFolder"] = Path.Combine(Folder, "images");
            settings["ImageStoreNET.MaxImageWidth"] = "150";
            settings["ImageStoreNET.ExportQuasaRoProperties"] = "true";
            settings["ImageStoreNET.MirroringVirtualPath"] = "/Global/Mirroring/";
            DataFactory.Configure(settings);
        }

        public void Dispose() {
            Directory.Delete(Folder, true);
        }
    }
}
