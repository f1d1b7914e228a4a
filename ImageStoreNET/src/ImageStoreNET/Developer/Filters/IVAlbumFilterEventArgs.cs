using System;
using ImageStoreNET.Developer.Core;

namespace ImageStoreNET.Developer.Filters {
    /// <summary>
    /// Filters an album list; 
    /// </summary>
    public class IVAlbumFilterEventArgs : EventArgs {
        /// <summary>
        /// Stays null when built with the parameterless constructor, so handlers must check Albums
        /// before using it.
        /// </summary>
        private IVAlbumDataCollection _albums;

        /// <summary>
        /// A list of albums
        /// </summary>
        public IVAlbumDataCollection Albums {
            get { return _albums; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="IVAlbumFilterEventArgs"/> class.
        /// </summary>
        public IVAlbumFilterEventArgs() :
            this( null ) { 
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="IVAlbumFilterEventArgs"/> class.
        /// </summary>
        /// <param name="albums">The files.</param>
        public IVAlbumFilterEventArgs( IVAlbumDataCollection albums ) {
            // The collection is kept by reference, so a handler that sorts or trims it changes the
            // list the sender reads back.
            _albums = albums;
        }
    }
}
