/*
 * Builds the image-bank URL for a file id. Each public method picks an image scope and a download
 * flag, and GetUrl sets these with the id on a new UrlBuilder and returns its ToString result.
 */
namespace ImageStoreNET.Classes.Util
{
    /// <summary>
    /// The image-bank URLs of a file for showing and downloading it.
    /// </summary>
    public static class UrlFactory
    {
        public static string GetSmallThumbnailUrl(int id)
        {
            return GetUrl(id, ImageScopes.SmallThumbnail, false);
        }

        public static string GetBigThumbnailUrl(int id)
        {
            return GetUrl(id, ImageScopes.BigThumbnail, false);
        }

        public static string GetDownloadUrl(int id)
        {
            // A download asks for no image scope, so ImageScopes.None is passed with the download
            // flag set.
            return GetUrl(id, ImageScopes.None, true);
        }

        private static string GetUrl(int id, ImageScopes scope, bool download)
        {
            UrlBuilder url = new UrlBuilder();
            url.Id = id;
            url.Scope = scope;
            url.Download = download;
            return url.ToString();
        }
    }
}
