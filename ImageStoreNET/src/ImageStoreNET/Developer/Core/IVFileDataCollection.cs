using System;
using System.Collections;
using System.Collections.Generic;
using ImageStoreNET.Classes.Data;

namespace ImageStoreNET.Developer.Core
{
    /// <summary>
    /// CollectionBase subclass typed to IVFileData; the On* hooks reject other types on calls made
    /// through List.
    /// </summary>
    public class IVFileDataCollection : CollectionBase
    {
        #region public properties

        public IVFileData this[int i]
        {
            get { return (IVFileData)List[i]; }
            set { List[i] = value; }
        }

        #endregion public properties

        #region constructors

        /// <summary>
        /// Creates an empty IVFileDataCollection
        /// </summary>
        public IVFileDataCollection() { }

        /// <summary>
        /// Creates an IVFileDataCollection with filedata from dataobjects in a datafactory 
        /// invoked datasearch.
        /// </summary>
        /// <param name="dataObjectList">A list of data objects returned by a datasearch</param>
        internal IVFileDataCollection(DataObjectList dataObjectList)
        {
            foreach (DataObject dataObject in dataObjectList)
            {
                //Fill the IVFileDataCollection with DataObjects from the DataFactory
                this.Add(new IVFileData(dataObject));
            }
        }
        #endregion constructors

        #region public functions

        /// <summary>
        /// Add a an <see cref="IVFileData"/> object to the collection,
        /// </summary>
        /// <param name="iVFileData">A <see cref="IVFileData"/> object</param>
        /// <returns></returns>
        public int Add(IVFileData iVFileData)
        {
            return List.Add(iVFileData);
        }

        /// <summary>
        /// Adds the elements of another IVFileDataCollection to the end of this IVFileDataCollection
        /// </summary>
        /// <param name="files">An <see cref="IVFileDataCollection">IVFileDataCollection</see> that 
        /// should be addded to the end of <b>this</b> IVFileDataCollection.</param>
        public void AddRange(IVFileDataCollection files)
        {
            // InnerList bypasses the OnInsert and OnValidate checks, so items added here are not
            // type checked.
            this.InnerList.AddRange(files);
        }

        /// <summary>
        /// Removes the first occurence of a specific IVFileData from the IVFileDataCollection.
        /// </summary>
        /// <param name="fileData">The <see cref="ImageStoreNET.Developer.Core.IVFileData">IVFileData</see> to 
        /// remove from the IVFileDataCollection.</param>
        public void Remove(IVFileData fileData)
        {
            this.List.Remove(fileData);
        }

        /// <summary>
        /// Removes a range of elements from the IVFileDataCollection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Goes through InnerList, so the OnRemove check is skipped.
            this.InnerList.RemoveRange(index, count);
        }
        /// <summary>
        /// Returns the index of the <paramref name="iVFileData"/> in the IVFileDataCollection
        /// </summary>
        /// <param name="iVFileData">A <see cref="ImageStoreNET.Developer.Core.IVFileData">IVFileData</see> object.</param>
        /// <returns>Index in the array, or -1 if not found.</returns>
        public int GetIndex(IVFileData iVFileData)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Compares by reference, so an equal but different instance is not found.
                if (this[i] == iVFileData)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Inserts a <paramref name="iVFileData"/> into the IVFileDataCollection at the affected index.
        /// </summary>
        /// <param name="index">The location to insert the element. </param>
        /// <param name="iVFileData">The <see cref="ImageStoreNET.Developer.Core.IVFileData">IVFileData</see> to 
        /// insert in the IVFileDataCollection at the specified index.</param>
        public void Insert(int index, IVFileData iVFileData)
        {
            this.List.Insert(index, iVFileData);
        }

        /// <summary>
        /// Sorts the IVFileData array with a given comparison specification.
        /// </summary>
        /// <param name="comparer">Comparison specification.</param>
        public void Sort(IComparer comparer)
        {
            // Sorts InnerList in place; the comparer must accept IVFileData items.
            InnerList.Sort(comparer);
        }
        #endregion public functions


        #region protected functions
        protected override void OnInsert(int index, Object value)
        {
            if (!(value is IVFileData))
                throw new ArgumentException("value must be of type IVFileData.", "value");
        }

        protected override void OnRemove(int index, Object value)
        {
            if (!(value is IVFileData))
                throw new ArgumentException("value must be of type IVFileData.", "value");
        }

        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            if (!(newValue is IVFileData))
                throw new ArgumentException("newValue must be of type IVFileData.", "newValue");
        }

        protected override void OnValidate(Object value)
        {
            if (!(value is IVFileData))
                throw new ArgumentException("value must be of type IVFileData.");
        }
        #endregion protected functions

    }
}
