using System;
using System.Collections;
using System.Security.Principal;

namespace Se.Beldavia.EPiServer.Data {
    /// <summary>
    /// This class represents a strongly typed collection of EPi sids.
    /// </summary>
    public class EPiSidList: CollectionBase {
        /// <summary>
        /// Initialize the collection.
        /// </summary>
        public EPiSidList() {
        }

        /// <summary>
        /// Provide the collection with the set of indexers.
        /// </summary>
        public EPiSid this[int i] {
            get { return (EPiSid)List[i]; }
            // Setting goes through OnValidate and OnSet, so a null or non-SID value throws and the
            // slot keeps its old item.
            set { List[i] = value; }
        }

        /// <summary>
        /// Provide a method to add EPiSid objects to the collection.
        /// </summary>
        public int Add(EPiSid ePiSid) {
            // Returns the new item's index, which equals the Count before the add.
            return List.Add(ePiSid);
        }

        /// <summary>
        /// Provide a method to remove EPiSid objects from the collection.
        /// </summary>
        public void Remove(EPiSid ePiSid) {
            // CollectionBase throws ArgumentException when no equal item is present.
            List.Remove(ePiSid);
        }

        /// <summary>
        /// Gets the index of a SID.
        /// </summary>
        /// <param name="ePiSid">A SID.</param>
        /// <returns>An index.</returns>
        public int GetIndex(EPiSid ePiSid) {
            for (int i = 0; i < Count; i++) {
                // This compares references, so an equal but distinct SID gives
                // -1.
                if (this[i] == ePiSid)
                    return i;
            }
            // None matches
            return -1;
        }

        /// <summary>
        /// Inserts the SID to the passed index.
        /// </summary>
        /// <param name="index">The desired index.</param>
        /// <param name="ePiSid">The SID.</param>
        public void Insert(int index, EPiSid ePiSid) {
            // Valid indexes are 0 to Count; Count appends.
            List.Insert(index, ePiSid);
        }

        /// <summary>
        /// Provide an event to prevent wrong type of inserts.
        /// </summary>
        protected override void OnInsert(Int32 index, Object value) {
            if (!(value is EPiSid))
                throw new ArgumentException("value must be of type EPiSid.", "value");
        }

        /// <summary>
        /// Provide an event to prevent wrong type of removals.
        /// </summary>
        protected override void OnRemove(Int32 index, Object value) {
            if (!(value is EPiSid))
                throw new ArgumentException("value must be of type EPiSid.", "value");
        }

        /// <summary>
        /// Provide an event to prevent wrong type of updates.
        /// </summary>
        protected override void OnSet(Int32 index, Object oldValue, Object newValue) {
            if (!(newValue is EPiSid))
                throw new ArgumentException("newValue must be of type EPiSid.", "newValue");
        }

        /// <summary>
        /// Provide an event to prevent wrong type of validations.
        /// </summary>
        protected override void OnValidate(Object value) {
            // Runs before the other hooks on every change made through List, so null is rejected
            // here.
            if (!(value is EPiSid))
                throw new ArgumentException("value must be of type EPiSid.");
        }
    }
}
