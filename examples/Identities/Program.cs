using System;
using Se.Beldavia.EPiServer.Data;

// Example of part 007: CMS users and groups from their SIDs, searched by ID and sorted.
class Program {
    static void Main() {
        EPiSidList members = new EPiSidList();
        members.Add(new EPiSid("bertil", IdentityType.EPiUserIdentity, null));
        EPiSidList sids = new EPiSidList();
        sids.Add(new EPiSid("cecilia", IdentityType.EPiUserIdentity, null));
        sids.Add(new EPiSid("Editors", IdentityType.EPiGroupIdentity, members));
        EPiIdentityList identities = new EPiIdentityList(sids);
        // Reads ID straight off the result, so this line throws a NullReferenceException if the
        // lookup returns null; bertil was added only as a member of the Editors group.
        Console.WriteLine("BERTIL found in a group: {0}", identities.GetIdentityById("BERTIL").ID);
        Console.WriteLine("bertil without groups: {0}", identities.GetIdentityById("bertil", false) == null ? "not found" : "found");
        identities.SortBy(EPiIdentitySortByFields.ID);
        for (int i = 0; i < identities.Count; i++)
            Console.WriteLine("{0} ({1})", identities[i].ID, identities[i].IdentityType);
    }
}
