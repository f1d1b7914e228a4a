/*
 * Checks the list of security ids, which refuses anything that is not a non-null EPiSid. It also
 * checks the identity list built from those ids: lookup by id regardless of case, searching one
 * level into groups, and sorting.
 */
using System;
using System.Collections;
using Se.Beldavia.EPiServer.Data;
using Xunit;

namespace Tests {
    public class IdentityListTests {
        static EPiSidList Sids(params EPiSid[] sids) {
            EPiSidList list = new EPiSidList();
            foreach (EPiSid sid in sids)
                list.Add(sid);
            return list;
        }

        static EPiSid User(string id) {
            // A user identity with no members.
            return new EPiSid(id, IdentityType.EPiUserIdentity, null);
        }

        [Fact]
        public void SidListRefusesWhatIsNotASid() {
            EPiSidList sids = Sids(User("anna"));
            // Null, an item of another type added through the non-generic IList, and null set by
            // index are each refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => sids.Add(null));
            Assert.Throws<ArgumentException>(() => ((IList)sids).Add("anna"));
            Assert.Throws<ArgumentException>(() => sids[0] = null);
            // Removing a new sid whose id is already listed also throws, and the list keeps its
            // first item.
            Assert.Throws<ArgumentException>(() => sids.Remove(User("anna")));
            Assert.Equal("anna", sids[0].ID);
        }

        [Fact]
        public void IdentitiesAreBuiltFromSidsAndFoundByIdInsideGroups() {
            EPiSid editors = new EPiSid("Editors", IdentityType.EPiGroupIdentity, Sids(User("bertil"), User("cecilia")));
            // One identity per listed sid; the group's members are not counted.
            EPiIdentityList identities = new EPiIdentityList(Sids(User("anna"), editors));
            Assert.Equal(2, identities.Count);
            // Ids match regardless of case, and by default the members of a listed group are
            // searched too. Passing false limits the search to the listed identities.
            Assert.Equal("anna", identities.GetIdentityById("ANNA").ID);
            Assert.Equal("cecilia", identities.GetIdentityById("Cecilia").ID);
            Assert.Equal("cecilia", identities.GetIdentityById("cecilia", true).ID);
            Assert.Null(identities.GetIdentityById("cecilia", false));
            Assert.Null(identities.GetIdentityById("nobody"));
        }

        [Fact]
        public void SearchStopsBelowTheDirectGroups() {
            EPiSid inner = new EPiSid("Inner", IdentityType.EPiGroupIdentity, Sids(User("deep")));
            EPiSid outer = new EPiSid("Outer", IdentityType.EPiGroupIdentity, Sids(inner));
            EPiIdentityList identities = new EPiIdentityList(Sids(outer));
            // Only the members of directly listed groups are searched: Inner is found as a member
            // of Outer, but "deep" inside Inner is not.
            Assert.Equal("Inner", identities.GetIdentityById("inner").ID);
            Assert.Null(identities.GetIdentityById("deep"));
        }

        [Fact]
        public void SortsByEachFieldAndReverses() {
            EPiSid group = new EPiSid("admins", IdentityType.EPiGroupIdentity, null);
            EPiIdentityList identities = new EPiIdentityList(Sids(User("Cecilia"), group, User("bertil")));
            identities.SortBy(EPiIdentitySortByFields.ID);
            // The ID sort ignores case; an ordinal sort would put "Cecilia" first.
            Assert.Equal(new[] { "admins", "bertil", "Cecilia" }, Ids(identities));
            identities.Reverse();
            Assert.Equal(new[] { "Cecilia", "bertil", "admins" }, Ids(identities));
            identities.SortBy(EPiIdentitySortByFields.IdentityType);
            // Sorting by identity type puts the one group after the two users.
            Assert.Equal(IdentityType.EPiGroupIdentity, identities[2].IdentityType);
        }

        static string[] Ids(EPiIdentityList identities) {
            string[] ids = new string[identities.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = identities[i].ID;
            return ids;
        }
    }
}
