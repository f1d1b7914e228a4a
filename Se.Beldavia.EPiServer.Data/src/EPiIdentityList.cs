using System;
using System.Collections;
using System.Security.Principal;

namespace Se.Beldavia.EPiServer.Data {
    /// <summary>
    /// This class represents a strongly typed collection of EPi identities.
    /// </summary>
    public class EPiIdentityList: CollectionBase {
        /// <summary>
        /// Initialize the collection.
        /// </summary>
        public EPiIdentityList() {
        }

        /// <summary>
        /// Initializes the collection from a list of SIDs.
        /// </summary>
        /// <param name="sids">The list of SIDs.</param>
        public EPiIdentityList(EPiSidList sids) {
            // SIDs become identities in list order, each wrapped in a new EPiIdentity. A null list
            // throws before anything is added.
            foreach (EPiSid sid in sids) {
                EPiIdentity identity = new EPiIdentity(sid);
                Add(identity);
            }
        }

        /// <summary>
        /// Provide the collection with the set of indexers.
        /// </summary>
        public EPiIdentity this[int i] {
            get { return (EPiIdentity)List[i]; }
            // Setting goes through OnValidate and OnSet, so a null or non-identity value throws
            // and the slot keeps its old item.
            set { List[i] = value; }
        }

        /// <summary>
        /// Provide a method to add EPiIdentity objects to the collection.
        /// </summary>
        public int Add(EPiIdentity ePiIdentity) {
            // Returns the new item's index, which equals the Count before the add.
            return List.Add(ePiIdentity);
        }

        /// <summary>
        /// Search the list for an identityby ID recursively.
        /// </summary>
        /// <param name="ID">The identity ID.</param>
        /// <returns>An identity or null.</returns>
        public EPiIdentity GetIdentityById(string ID) {
            return GetIdentityById(ID, 0, true);
        }

        /// <summary>
        /// Search the list for an identityby ID.
        /// </summary>
        /// <param name="ID">The identity ID.</param>
        /// <param name="recursive">True means that the search loops in sub groupes.</param>
        /// <returns>An identity or null.</returns>
        public EPiIdentity GetIdentityById(string ID, bool recursive) {
            return GetIdentityById(ID, 0, recursive);
        }

        /// <summary>
        /// Search the list for an identityby ID.
        /// </summary>
        /// <param name="ID">The identity ID.</param>
        /// <param name="depth">The current search depth.</param>
        /// <param name="recursive">True means that the search loops in sub groupes.</param>
        /// <returns>An identity or null.</returns>
        protected EPiIdentity GetIdentityById(string ID, int depth, bool recursive) {
            // Public overloads start at depth 0, so only this list (depth 0) and the direct groups
            // of its entries (depth 1) are searched. A call at depth 2 returns at once, so deeper
            // nesting or a cycle between groups is never followed.
            if (depth > 1)
                return null;
            for (int i = 0; i < Count; i++) {
                // Upper-casing both sides makes the match case-insensitive under the current
                // culture. A null ID, or an entry with a null ID, throws here when the list is not
                // empty.
                if (this[i].ID.ToUpper().Equals(ID.ToUpper()))
                    return this[i];
                // An entry is compared before its groups are searched, and the first hit in list
                // order wins.
                if ((recursive) && (this[i].IdentityType == IdentityType.EPiGroupIdentity)) {
                    EPiIdentity identity = this[i].Groups.GetIdentityById(ID, depth + 1, recursive);
                    if (null != identity)
                        return identity;
                }
            }
            // None matches
            return null;
        }

        /// <summary>
        /// Provide a method to remove EPiIdentity objects from the collection.
        /// </summary>
        public void Remove(EPiIdentity ePiIdentity) {
            // CollectionBase throws ArgumentException when no equal item is present.
            List.Remove(ePiIdentity);
        }

        /// <summary>
        /// Gets the index of an identity.
        /// </summary>
        /// <param name="ePiIdentity">An identity.</param>
        /// <returns>An index.</returns>
        public int GetIndex(EPiIdentity ePiIdentity) {
            for (int i = 0; i < Count; i++) {
                // This compares references, so an equal but distinct instance
                // gives -1.
                if (this[i] == ePiIdentity)
                    return i;
            }
            // None matches
            return -1;
        }

        /// <summary>
        /// Inserts the identity to the passed index.
        /// </summary>
        /// <param name="index">The desired index.</param>
        /// <param name="ePiIdentity">The identity.</param>
        public void Insert(int index, EPiIdentity ePiIdentity) {
            // Valid indexes are 0 to Count; Count appends.
            List.Insert(index, ePiIdentity);
        }

        /// <summary>
        /// Sorts the items by the choosen filed type.
        /// </summary>
        /// <param name="sortBy">The wanted filedtype to sort by.</param>
        public void SortBy(EPiIdentitySortByFields sortBy) {
            // Sorting works on InnerList, so no On* hooks run, and only the order changes.
            // ArrayList.Sort is not stable, so items with equal keys may swap.
            InnerList.Sort(new EPiIdentityListFiledComparer(sortBy));
        }
        
        /// <summary>
        /// Reverses the items in the collection.
        /// </summary>
        public void Reverse() {
            InnerList.Reverse();
        }

        /// <summary>
        /// Provide an event to prevent wrong type of inserts.
        /// </summary>
        protected override void OnInsert(Int32 index, Object value) {
            if (!(value is EPiIdentity))
                throw new ArgumentException("value must be of type EPiIdentity.", "value");
        }

        /// <summary>
        /// Provide an event to prevent wrong type of removals.
        /// </summary>
        protected override void OnRemove(Int32 index, Object value) {
            if (!(value is EPiIdentity))
                throw new ArgumentException("value must be of type EPiIdentity.", "value");
        }

        /// <summary>
        /// Provide an event to prevent wrong type of updates.
        /// </summary>
        protected override void OnSet(Int32 index, Object oldValue, Object newValue) {
            if (!(newValue is EPiIdentity))
                throw new ArgumentException("newValue must be of type EPiIdentity.", "newValue");
        }

        /// <summary>
        /// Provide an event to prevent wrong type of validations.
        /// </summary>
        protected override void OnValidate(Object value) {
            // Runs before OnInsert, OnRemove and OnSet on every change made through List, so null
            // is rejected here.
            if (!(value is EPiIdentity))
                throw new ArgumentException("value must be of type EPiIdentity.");
        }
    }
}
