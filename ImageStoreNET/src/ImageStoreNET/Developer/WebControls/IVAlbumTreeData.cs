using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using ImageStoreNET.Developer.Core;
using System.ComponentModel;
using EPiServer;
using EPiServer.Core;
using Se.AlteTec;

namespace ImageStoreNET.Developer.WebControls
{
    /// <summary>
    /// Parent control that will provide the data for the editing environment.
    /// </summary>
    [
       ToolboxData("<{0}:IVAlbumTreeData runat=server></{0}:IVAlbumTreeData>"),
       ParseChildren(ChildrenAsProperties = true)
    ]
    public class IVAlbumTreeData : Control, IEnumerable
    {
        #region fields and constants
        private IVAlbumDataCollection _albumDataCollection    = null;
        internal static readonly string ALBUM_ID              = "_ivalbumid";
        internal static readonly string ALBUM_PROPERTY        = "_ivalbumproperty";
        internal static readonly string NR_OF_LEVELS          = "_ivnrOfLevels";
        internal static readonly string EXPAND_ALL            = "_ivexpandAll";
        internal static readonly string OPEN_ALBUM            = "_ivopenalbum";
        private  object _dataSource                           = null;
        #endregion

        #region properties
        /// <summary>
        /// Number of levels to show
        /// </summary>
        public int NumberOfLevels
        {
            get
            {
                // A non-empty request parameter overrides the value set in markup or code, so a
                // query string can change the tree per request. A non-numeric value falls back to
                // ViewState.
                if (String.IsNullOrEmpty(HttpContext.Current.Request[NR_OF_LEVELS]))
                    return (int)ViewState[NR_OF_LEVELS];
                else
                    return StringUtil.ToInt(HttpContext.Current.Request[NR_OF_LEVELS], (int)ViewState[NR_OF_LEVELS]);
            }
            set { ViewState[NR_OF_LEVELS] = value; }
        }

        /// <summary>
        /// Expand all albums in tree
        /// </summary>
        public bool ExpandAll
        {
            get { return (bool)ViewState[EXPAND_ALL]; }
            set { ViewState[EXPAND_ALL] = value; }
        }

        /// <summary>
        /// Open album. Album id that should be opened.
        /// </summary>
        public int OpenAlbum
        {
            get
            {
                // The request parameter takes precedence over ViewState, which lets a link mark
                // which album is open; a non-numeric value falls back to ViewState.
                if (String.IsNullOrEmpty(HttpContext.Current.Request[OPEN_ALBUM]))
                    return (int)ViewState[OPEN_ALBUM];
                else
                    return StringUtil.ToInt(HttpContext.Current.Request[OPEN_ALBUM], (int)ViewState[OPEN_ALBUM]);
            }
            set { ViewState[OPEN_ALBUM] = value; }
        }

        /// <summary>
        /// The ID of the album you would like to use to get subalbums from.
        /// </summary>
        [Bindable(true)]
        public int AlbumId
        {
            get
            {
                // The request parameter wins over ViewState, unless it is not a number;
                // ParseRootAlbum may still replace this value from the page property when
                // AlbumProperty is set.
                if (String.IsNullOrEmpty(HttpContext.Current.Request[ALBUM_ID]))
                    return (int)ViewState[ALBUM_ID];
                else
                    return StringUtil.ToInt(HttpContext.Current.Request[ALBUM_ID], (int)ViewState[ALBUM_ID]);
            }
            set { ViewState[ALBUM_ID] = value; }
        }

        /// <summary>
        /// The name of the page property that holds the ID of the root album.
        /// </summary>
        [Bindable(true)]
        public string AlbumProperty
        {
            get
            {
                // A request value for the property name takes precedence, so the page property
                // that is read can come from the URL.
                if (String.IsNullOrEmpty(HttpContext.Current.Request[ALBUM_PROPERTY]))
                    return ViewState[ALBUM_PROPERTY] as string;
                else
                    return HttpContext.Current.Request[ALBUM_PROPERTY];
            }
            set { ViewState[ALBUM_PROPERTY] = value; }
        }

        /// <summary>
        /// Gets or sets an arbitrary object alums that can be enumerated. 
        /// Typically a collection of IVAlbumData.
        /// </summary>
        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }
        #endregion

        #region constructors
        public IVAlbumTreeData()
        {
            // These assignments seed ViewState so the getters never unbox null; a missing
            // ViewState entry would make the int and bool casts throw.
            AlbumId       = 0;
            // -1 is passed to the data factory as the level count when nothing else is set.
            NumberOfLevels = -1;
            ExpandAll     = false;
            OpenAlbum     = 0;
        }
        #endregion

        #region private functiones
        /// <summary>
        /// Adds the Albums to the collection.
        /// </summary>
        private void AddAlbums()
        {
            // override the AlbumId if AlbumProperty is set
            ParseRootAlbum();

            // The collection is built once and cached; DataBind resets it to null so a rebind
            // reloads albums.
            if (_albumDataCollection == null)
            {
                _albumDataCollection = new IVAlbumDataCollection();

                if (this.DataSource != null)
                {
                    // use custom handling of albums, that the user have set from the outside.

                    IEnumerator iEnumerator = ((IEnumerable)this.DataSource).GetEnumerator();
                    // The enumerator is reset before and after the copy so a DataSource enumerated
                    // elsewhere starts from the beginning; every item must be an IVAlbumData or
                    // the cast throws.
                    iEnumerator.Reset();

                    while (iEnumerator.MoveNext())
                        _albumDataCollection.Add((IVAlbumData)iEnumerator.Current);

                    iEnumerator.Reset();
                }
                else
                {
                    // An AlbumId of zero or less loads nothing, leaving an empty collection, and
                    // the tree then renders no output.
                    if (this.AlbumId > 0)
                    {
                        // ExpandAll loads every album down to NumberOfLevels; otherwise only the
                        // path needed to show OpenAlbum is fetched.
                        if (this.ExpandAll)
                            _albumDataCollection.AddRange(IVDataFactory.GetCompleteAlbumTree(this.AlbumId, NumberOfLevels));
                        else
                            _albumDataCollection.AddRange(IVDataFactory.GetAlbumTree(this.AlbumId, OpenAlbum, NumberOfLevels));
                    }
                }
            }
        }

        /// <summary>
        /// Ensures that we have a root album.
        /// </summary>
        private void ParseRootAlbum()
        {
            // using AlbumProperty handling to get correct albumid from pagedata
            if (AlbumProperty != null)
            {
                // The control must sit on an EPiServer.PageBase, otherwise this cast throws.
                PageData current = ((EPiServer.PageBase)this.Page).CurrentPage;

                object propertyValue = null;

                // A missing or unreadable page property is ignored, and AlbumId keeps its earlier
                // value.
                try
                {
                    propertyValue = current[AlbumProperty];
                }
                catch (Exception) { }

                if (AlbumProperty != null && propertyValue != null)
                {
                    // A property value that is not a boxed int is ignored, so AlbumId stays
                    // unchanged.
                    try
                    {
                        AlbumId = (int)propertyValue;
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region protected functiones
        /// <summary>
        /// Returns the underlying album data collection.
        /// </summary>
        protected IVAlbumDataCollection GetAlbums()
        {
            AddAlbums();
            return _albumDataCollection;
        }

        /// <summary>
        /// Databinds the control
        /// </summary>
        public override void DataBind()
        {
            // Dropping the cache forces AddAlbums to re-read the albums, so a changed DataSource
            // or AlbumId takes effect on this bind.
            _albumDataCollection = null;

            //Raising the DataBinding event
            this.OnDataBinding(System.EventArgs.Empty);

            //Removing the child controls
            this.Controls.Clear();

            //Removing existing viewstate
            this.ClearChildViewState();

            //Enusring that the CreateChildControls method build and databound the
            //child controls again
            this.ChildControlsCreated = false;

            //Creating the child controls
            this.CreateChildControls();

            //Marking the child controls as created
            this.ChildControlsCreated = true;

            //Tracking the changes of the ViewState
            this.TrackViewState();

            //Now the child controls are databound
            for (int i = 0; i < this.Controls.Count; i++)
                this.Controls[i].DataBind();
        }
        #endregion
        #region public functiones
        /// <summary>
        /// Used for list controls that we should bind to this control.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // Enumerating loads the albums on demand, so list controls can bind to this control
            // without calling DataBind first.
            AddAlbums();
            return _albumDataCollection.GetEnumerator();
        }
        #endregion
    }
}
