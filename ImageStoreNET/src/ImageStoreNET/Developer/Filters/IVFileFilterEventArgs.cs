using System;
using ImageStoreNET.Developer.Core;

namespace ImageStoreNET.Developer.Filters {
    /// <summary>
    /// Filters a file list; can be used to sort the list of files
    /// </summary>
    public class IVFileFilterEventArgs : EventArgs {
        /// <summary>
        /// Null when built with the parameterless constructor, so Filter below would then throw.
        /// </summary>
        private IVFileDataCollection _files;

        /// <summary>
        /// A list of files
        /// </summary>
        public IVFileDataCollection Files {
            get { return _files; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="IVFileFilterEventArgs"/> class.
        /// </summary>
        public IVFileFilterEventArgs() :
            this( null ) { 
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="IVFileFilterEventArgs"/> class.
        /// </summary>
        /// <param name="files">The files.</param>
        public IVFileFilterEventArgs( IVFileDataCollection files ) {
            // Kept by reference; the sorter works on this very collection so the pager shows the
            // new order.
            _files = files;
        }
    }
}
