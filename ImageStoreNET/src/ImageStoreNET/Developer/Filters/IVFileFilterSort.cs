using System;
using System.Collections.Generic;
using ImageStoreNET.Developer.Core;
using System.Collections;

namespace ImageStoreNET.Developer.Filters {
    /// <summary>
    /// Sorts a file list; to be used as event handler for the IVPager
    /// </summary>
    public class IVFileFilterSort : IComparer {
        private IVFileSortBy _sortBy;
        private IVSortDirection _sortDirection;

        /// <summary>
        /// Settings by which criterion to sort by
        /// </summary>
        public IVFileSortBy SortBy {
            get { return _sortBy; }
            set { _sortBy = value; }
        }
        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        /// <value>The sort direction.</value>
        public IVSortDirection SortDirection {
            get { return _sortDirection; }
            set { _sortDirection = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IVFileFilterSort"/> class.
        /// </summary>
        public IVFileFilterSort() : this(IVFileSortBy.Title, IVSortDirection.Ascending) { 
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="IVFileFilterSort"/> class.
        /// </summary>
        /// <param name="sortBy">The sort by.</param>
        /// <param name="sortDirection">The sort direction.</param>
        public IVFileFilterSort( IVFileSortBy sortBy, IVSortDirection sortDirection ) {
            _sortBy = sortBy;
            _sortDirection = sortDirection;
        }

        /// <summary>
        /// Use this method as the event handler for the OnFiler-event in the IVPager
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ImageStoreNET.Developer.Filters.IVFileFilterEventArgs"/> instance containing the event data.</param>
        public void Filter( object sender, IVFileFilterEventArgs e ) {
            // Sorts in place using this object's criteria; None leaves the order as it is.
            if( SortBy != IVFileSortBy.None )
                e.Files.Sort( this );
        }

        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public int Compare( object x, object y ) {
            if( x is IVFileData && y is IVFileData )
                return Compare( ( IVFileData ) x, ( IVFileData ) y );

            // Non-file objects compare as equal, so their places after sorting are not fixed.
            return 0;
        }
        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public int Compare( IVFileData x, IVFileData y ) {
            int result;

            // Nulls sort first when ascending; descending moves them to the end.
            if( x == null && y == null )
                result = 0;
            else if( x == null )
                result = -1;
            else if( y == null )
                result = 1;
            else {
                switch( SortBy ) {
                    case IVFileSortBy.Title:
                        // Throws when x's title is null, as do the other string keys below.
                        result = x.Title.CompareTo( y.Title );
                        break;
                    case IVFileSortBy.AlbumName:
                        // Ties on album name fall back to title, so files sort by title within
                        // each album.
                        result = x.AlbumName.CompareTo( y.AlbumName );
                        if( result == 0 )
                            result = x.Title.CompareTo( y.Title );
                        break;
                    case IVFileSortBy.Created:
                        result = x.Created.CompareTo( y.Created );
                        break;
                    case IVFileSortBy.FileName:
                        result = x.FileName.CompareTo( y.FileName );
                        break;
                    case IVFileSortBy.FileSize:
                        result = x.Length.CompareTo( y.Length );
                        break;
                    case IVFileSortBy.FileExtension:
                        result = x.Extension.CompareTo( y.Extension );
                        break;
                    case IVFileSortBy.Width:
                        result = x.Width.CompareTo( y.Width );
                        break;
                    case IVFileSortBy.Height:
                        result = x.Height.CompareTo( y.Height );
                        break;
                    case IVFileSortBy.IsImage:
                        result = x.IsImage.CompareTo( y.IsImage );
                        break;
                    default:
                        result = x.Title.CompareTo( y.Title );
                        break;
                }
            }

            // Applied after the null handling, so descending also reverses where nulls go.
            if( SortDirection == IVSortDirection.Descending )
                result = -result;

            return result;
        }
    }
}
