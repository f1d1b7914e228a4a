using System;
using System.Collections;

namespace Se.Beldavia.EPiServer.Data {
    /// <summary>
    /// Compares two identities by the choosen field.
    /// </summary>
    public class EPiIdentityListFiledComparer: IComparer {
        private EPiIdentitySortByFields _sortBy;

        /// <summary>
        /// Initializes the comparer.
        /// </summary>
        /// <param name="sortBy">The field to compare.</param>
        public EPiIdentityListFiledComparer(EPiIdentitySortByFields sortBy) {
            _sortBy = sortBy;
        }

        /// <summary>
        /// Compares two identities; IDs compare case-insensitively.
        /// </summary>
        public int Compare(object x, object y) {
            EPiIdentity a = (EPiIdentity)x;
            EPiIdentity b = (EPiIdentity)y;
            if (_sortBy == EPiIdentitySortByFields.IdentityType)
                return a.IdentityType.CompareTo(b.IdentityType);
            return String.Compare(a.ID, b.ID, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
