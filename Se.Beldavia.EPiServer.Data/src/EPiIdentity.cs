using System;

namespace Se.Beldavia.EPiServer.Data {
    /// <summary>
    /// A CMS user or group resolved from its SID; a group holds its members in Groups.
    /// </summary>
    public class EPiIdentity {
        private EPiSid _sid;
        private EPiIdentityList _groups;

        /// <summary>
        /// Resolves a SID into an identity.
        /// </summary>
        /// <param name="sid">The SID.</param>
        public EPiIdentity(EPiSid sid) {
            _sid = sid;
        }

        /// <summary>
        /// The identity ID.
        /// </summary>
        public string ID {
            get { return _sid.ID; }
        }

        /// <summary>
        /// User or group.
        /// </summary>
        public IdentityType IdentityType {
            get { return _sid.IdentityType; }
        }

        /// <summary>
        /// The members of a group, as identities; empty for a user.
        /// </summary>
        public EPiIdentityList Groups {
            get {
                if (_groups == null)
                    _groups = new EPiIdentityList(_sid.Members);
                return _groups;
            }
        }
    }
}
