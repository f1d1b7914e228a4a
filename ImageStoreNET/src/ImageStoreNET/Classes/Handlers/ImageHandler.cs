using System;
using System.IO;
using System.Web;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Util;

namespace ImageStoreNET.Classes.Handlers
{
    /// <summary>
    /// Finds the stored file of an image-bank URL, and serves it as the handler of QuasaRoHandler.aspx
    /// (register it in web.config for the path "*QuasaRoHandler.aspx"). The file is sent as stored.
    /// </summary>
    public class ImageHandler : IHttpHandler
    {
        private FileInfo _file;

        public FileInfo File { get { return _file; } }

        /// <summary>
        /// The file a URL names: a file name in the edited, external or original folder by its storage,
        /// else the stored file of its id; File is null when there is none. ArgumentException for a URL
        /// that is not the image bank's.
        /// </summary>
        public static ImageHandler ParseUrlAndGetImage(string url)
        {
            UrlBuilder builder = UrlBuilder.ParseUrl(url);
            if (builder == null) throw new ArgumentException("Not an image-bank URL: " + url);
            DataFactory factory = DataFactory.Instance;
            string path = null;
            if (!string.IsNullOrEmpty(builder.Filename))
            {
                DirectoryInfo folder = builder.StorageType == ImageStorageTypes.EditedImages ? factory.EditedImageFolder
                    : builder.StorageType == ImageStorageTypes.ExternalImages ? factory.ExternalImageFolder : factory.ImageFolder;
                path = Path.Combine(folder.FullName, Path.GetFileName(builder.Filename));
            }
            else
            {
                DataObject dataObject;
                factory.GetDataObject(builder.Id, out dataObject);
                if (dataObject != null) path = Path.Combine(factory.ImageFolder.FullName, dataObject.Filename);
            }
            ImageHandler image = new ImageHandler();
            if (path != null && System.IO.File.Exists(path)) image._file = new FileInfo(path);
            return image;
        }

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            ImageHandler image;
            try
            {
                image = ParseUrlAndGetImage(context.Request.Path);
            }
            catch (ArgumentException)
            {
                image = new ImageHandler();
            }
            if (image.File == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = MimeMapping.GetMimeMapping(image.File.Name);
            if (UrlBuilder.ParseUrl(context.Request.Path).Download)
                context.Response.AppendHeader("Content-Disposition", "attachment; filename=\"" + image.File.Name + "\"");
            context.Response.TransmitFile(image.File.FullName);
        }
    }
}
