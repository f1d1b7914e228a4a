using System;
using System.Collections;

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// One image reference held by a property of a CMS page version. Id is the stored row, -1 when
    /// the reference is not stored yet.
    /// </summary>
    public class UsedImage
    {
        private int _id;
        private int _pageId;
        private int _workPageId;
        private int _pageDefinitionId;
        private int _imageId;
        private string _url;

        public UsedImage(int id, int pageId, int workPageId, int pageDefinitionId, int imageId, string url)
        {
            _id = id;
            _pageId = pageId;
            _workPageId = workPageId;
            _pageDefinitionId = pageDefinitionId;
            _imageId = imageId;
            _url = url;
        }

        public int Id { get { return _id; } }
        public int PageId { get { return _pageId; } }
        public int WorkPageId { get { return _workPageId; } }
        public int PageDefinitionId { get { return _pageDefinitionId; } }
        public int ImageId { get { return _imageId; } }
        public string Url { get { return _url; } }
    }

    public class UsedImageList : CollectionBase
    {
        public UsedImage this[int index]
        {
            get { return (UsedImage)List[index]; }
        }

        public int Add(UsedImage usedImage)
        {
            return List.Add(usedImage);
        }

        public void Remove(UsedImage usedImage)
        {
            List.Remove(usedImage);
        }

        /// <summary>
        /// The first reference of the same page version, property and URL; id -1 matches any row.
        /// </summary>
        public UsedImage GetMatchingImage(int id, int pageId, int workPageId, int pageDefinitionId, string url)
        {
            foreach (UsedImage image in List)
            {
                if ((id == -1 || image.Id == id) && image.PageId == pageId && image.WorkPageId == workPageId
                    && image.PageDefinitionId == pageDefinitionId && image.Url == url)
                {
                    return image;
                }
            }
            return null;
        }
    }
}
