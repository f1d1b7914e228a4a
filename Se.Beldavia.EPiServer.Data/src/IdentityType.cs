namespace Se.Beldavia.EPiServer.Data {
    /// <summary>
    /// The kinds of EPi identity.
    /// </summary>
    public enum IdentityType {
        EPiUserIdentity,
        EPiGroupIdentity
    }
}
