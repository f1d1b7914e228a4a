using System;
using ImageStoreNET.Classes.Data;
using System.Collections;
namespace ImageStoreNET.Developer.Core {
    /// <summary>
    /// A conversion format collection
    /// </summary>
    public class IVConversionFormatCollection :CollectionBase  { 
        /// <summary>
        /// Gets the conversion format on the specified index.
        /// </summary>
        /// <value></value>
        public IVConversionFormat this[int i] {
            get { return (IVConversionFormat) List[i]; }
        }

        /// <summary>
        /// Gets the conversion format with the specified name.
        /// </summary>
        public IVConversionFormat this[string name] {
            get {
                // Linear scan returning the first case-insensitive match, so with duplicate names
                // later entries are never returned.
                foreach( IVConversionFormat current in List )
                    if( current.Name.ToLower().Equals( name.ToLower() ) )
                        return current;

                // Null, not an exception, when no format has the name.
                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IVConversionFormatCollection"/> class.
        /// </summary>
        internal IVConversionFormatCollection() {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="IVConversionFormatCollection"/> class.
        /// </summary>
        /// <param name="conversionFormatList">The conversion format list.</param>
        internal IVConversionFormatCollection( ConversionFormatList conversionFormatList, int fileId) {
            // Every format is bound to the same file id, so one collection always describes a
            // single file.
            foreach( ConversionFormat format in conversionFormatList )
                Add( new IVConversionFormat(format, fileId) );
        }


        /// <summary>
        /// Adds the specified conversion format.
        /// </summary>
        /// <param name="conversionFormat">The conversion format.</param>
        /// <returns></returns>
        internal int Add( IVConversionFormat conversionFormat ) {
            return List.Add( conversionFormat );
        }
        /// <summary>
        /// Removes the specified conversion format.
        /// </summary>
        /// <param name="conversionFormat">The conversion format.</param>
        internal void Remove( IVConversionFormat conversionFormat ) {
            List.Remove( conversionFormat );
        }
        /// <summary>
        /// Gets the index for the specified conversion format.
        /// </summary>
        /// <param name="conversionFormat">The conversion format.</param>
        /// <returns></returns>
        internal int GetIndex( IVConversionFormat conversionFormat ) {
            // Compares by reference, so an equal but separate format object gives -1.
            for( int i = 0; i < Count; i++ ) {
                if( this[i] == conversionFormat ) {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Inserts the specified conversion format.
        /// </summary>
        /// <param name="index">The position where the conversion format should be placed.</param>
        /// <param name="conversionFormat">The conversion format.</param>
        internal void Insert( int index, IVConversionFormat conversionFormat ) {
            List.Insert( index, conversionFormat );
        }


        /// <summary>
        /// Checks that only conversion format-objects are passed in
        /// </summary>
        protected override void OnInsert( int index, object value ) {
            // CollectionBase runs these hooks before changing its list, so a wrong type throws and
            // leaves the collection unchanged.
            if( !( value is IVConversionFormat ) )
                throw new ArgumentException( "value must be of type IVConversionFormat.", "value" );
        }
        /// <summary>
        /// Checks that only conversion format-objects are passed in
        /// </summary>
        protected override void OnRemove( int index, object value ) {
            if( !( value is IVConversionFormat ) )
                throw new ArgumentException( "value must be of type IVConversionFormat.", "value" );
        }
        /// <summary>
        /// Checks that only conversion format-objects are passed in
        /// </summary>
        protected override void OnSet( int index, object oldValue, object newValue ) {
            if( !( newValue is IVConversionFormat ) )
                throw new ArgumentException( "newValue must be of type IVConversionFormat.", "newValue" );
        }
        /// <summary>
        /// Checks that only conversion format-objects are passed in
        /// </summary>
        protected override void OnValidate( object value ) {
            // Also runs on Add, Remove and Contains, which keeps the casts in the indexers from
            // failing.
            if( !( value is IVConversionFormat ) )
                throw new ArgumentException( "value must be of type IVConversionFormat." );
        }
    }
}
