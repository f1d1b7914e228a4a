using System;

namespace Se.Beldavia.EPiServer.Data {
    /// <summary>
    /// The security identifier of a CMS user or group: its ID, its kind and, for a group, the SIDs of its members.
    /// </summary>
    public class EPiSid {
        private string _id;
        private IdentityType _identityType;
        private EPiSidList _members;

        /// <summary>
        /// Initializes a SID.
        /// </summary>
        /// <param name="id">The identity ID.</param>
        /// <param name="identityType">User or group.</param>
        /// <param name="members">The SIDs of a group's members, or null.</param>
        public EPiSid(string id, IdentityType identityType, EPiSidList members) {
            _id = id;
            _identityType = identityType;
            _members = members;
        }

        /// <summary>
        /// The identity ID.
        /// </summary>
        public string ID {
            get { return _id; }
        }

        /// <summary>
        /// User or group.
        /// </summary>
        public IdentityType IdentityType {
            get { return _identityType; }
        }

        /// <summary>
        /// The SIDs of a group's members; never null.
        /// </summary>
        public EPiSidList Members {
            get { return _members ?? new EPiSidList(); }
        }
    }
}
