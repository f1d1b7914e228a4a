// Stand-in for the EPiServer CMS 5 host: the page store (DataFactory) with its page events, the
// page base class and the host's URL type. Pages are kept in memory, one copy per page version.
using System;
using System.Collections.Generic;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;

namespace EPiServer
{
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(PageReference pageLink, PageData page)
        {
            PageLink = pageLink;
            Page = page;
        }

        public PageData Page { get; private set; }
        public PageReference PageLink { get; private set; }
    }

    /// <summary>
    /// The page store. Saving a page without an id creates it (CreatingPage, CreatedPage); saving one
    /// with an id stores that version again, or a new version with SaveAction.ForceNewVersion
    /// (SavingPage, SavedPage). Handlers of the "-ing" events may change the page before it is stored.
    /// </summary>
    public class DataFactory
    {
        private static readonly DataFactory _instance = new DataFactory();
        private readonly Dictionary<int, PageData> _pages = new Dictionary<int, PageData>();
        private readonly Dictionary<string, PageData> _versions = new Dictionary<string, PageData>();
        private readonly Dictionary<string, int> _definitions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int _lastPageId = 1;
        private int _lastWorkId;

        public static DataFactory Instance
        {
            get { return _instance; }
        }

        public event PageEventHandler CreatingPage;
        public event PageEventHandler CreatedPage;
        public event PageEventHandler SavingPage;
        public event PageEventHandler SavedPage;
        public event PageEventHandler DeletedPage;

        /// <summary>
        /// The stored page (a copy); a reference with a WorkID gives that version, one without it
        /// the latest. Null when there is no such page.
        /// </summary>
        public PageData GetPage(PageReference pageLink)
        {
            return GetPage(pageLink, AccessLevel.Read);
        }

        public PageData GetPage(PageReference pageLink, AccessLevel access)
        {
            if (pageLink == null)
                return null;
            PageData page;
            lock (_pages)
            {
                if (pageLink.WorkID > 0)
                    _versions.TryGetValue(pageLink.ID + "_" + pageLink.WorkID, out page);
                else
                    _pages.TryGetValue(pageLink.ID, out page);
            }
            return page == null ? null : page.Copy();
        }

        /// <summary>
        /// The latest version of each page whose ParentLink is the given page.
        /// </summary>
        public List<PageData> GetChildren(PageReference pageLink)
        {
            List<PageData> children = new List<PageData>();
            lock (_pages)
            {
                foreach (PageData page in _pages.Values)
                {
                    if (page.ParentLink != null && page.ParentLink.ID == pageLink.ID)
                        children.Add(page.Copy());
                }
            }
            children.Sort(delegate(PageData a, PageData b) { return a.PageLink.ID.CompareTo(b.PageLink.ID); });
            return children;
        }

        public PageReference Save(PageData page, SaveAction action)
        {
            return Save(page, action, AccessLevel.Read);
        }

        public PageReference Save(PageData page, SaveAction action, AccessLevel access)
        {
            if (page == null)
                throw new ArgumentNullException("page");
            bool isNew = PageReference.IsNullOrEmpty(page.PageLink);
            PageEventHandler before = isNew ? CreatingPage : SavingPage;
            if (before != null)
                before(this, new PageEventArgs(page.PageLink, page));

            lock (_pages)
            {
                if (isNew)
                    page.PageLink = new PageReference(++_lastPageId, ++_lastWorkId);
                else if ((action & SaveAction.ForceNewVersion) != 0 || page.PageLink.WorkID <= 0)
                    page.PageLink = new PageReference(page.PageLink.ID, ++_lastWorkId);
                PageData stored = page.Copy();
                _versions[stored.PageLink.ID + "_" + stored.PageLink.WorkID] = stored;
                _pages[stored.PageLink.ID] = stored;
            }

            PageEventHandler after = isNew ? CreatedPage : SavedPage;
            if (after != null)
                after(this, new PageEventArgs(page.PageLink, page));
            return page.PageLink;
        }

        /// <summary>
        /// Removes the page with all its versions and raises DeletedPage.
        /// </summary>
        public void Delete(PageReference pageLink, bool forceDelete)
        {
            PageData page;
            lock (_pages)
            {
                if (!_pages.TryGetValue(pageLink.ID, out page))
                    throw new ArgumentException("No page with id " + pageLink.ID, "pageLink");
                _pages.Remove(pageLink.ID);
                List<string> keys = new List<string>(_versions.Keys);
                foreach (string key in keys)
                {
                    if (key.StartsWith(pageLink.ID + "_"))
                        _versions.Remove(key);
                }
            }
            PageEventHandler handler = DeletedPage;
            if (handler != null)
                handler(this, new PageEventArgs(new PageReference(pageLink.ID), page));
        }

        /// <summary>
        /// The page definition id of a property name: one id per name, given out on first use.
        /// </summary>
        internal int GetPageDefinitionID(string propertyName)
        {
            lock (_definitions)
            {
                int id;
                if (!_definitions.TryGetValue(propertyName ?? "", out id))
                {
                    id = _definitions.Count + 1;
                    _definitions[propertyName ?? ""] = id;
                }
                return id;
            }
        }
    }

    /// <summary>
    /// A template page showing one CMS page: the one set in CurrentPage, or else the page whose id
    /// is in the request parameter "id".
    /// </summary>
    public class PageBase : System.Web.UI.Page
    {
        private PageData _currentPage;

        public PageData CurrentPage
        {
            get
            {
                if (_currentPage == null)
                {
                    int id;
                    if (int.TryParse(Request["id"], out id) && id > 0)
                        _currentPage = DataFactory.Instance.GetPage(new PageReference(id));
                }
                return _currentPage;
            }
            set { _currentPage = value; }
        }
    }

    /// <summary>
    /// A URL split into path and query, as the rewrite events hand it on.
    /// </summary>
    public class UrlBuilder
    {
        public UrlBuilder(string url)
        {
            url = url ?? "";
            int q = url.IndexOf('?');
            Path = q < 0 ? url : url.Substring(0, q);
            Query = q < 0 ? "" : url.Substring(q);
        }

        public string Path { get; set; }

        /// <summary>The query string with its leading '?', or empty.</summary>
        public string Query { get; set; }

        public override string ToString()
        {
            return Path + Query;
        }
    }
}

namespace EPiServer.DataAccess
{
    [Flags]
    public enum SaveAction
    {
        Publish = 4,
        ForceNewVersion = 0x80
    }
}
