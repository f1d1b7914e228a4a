namespace Se.Beldavia.EPiServer.Data {
    /// <summary>
    /// The fields an EPiIdentityList can be sorted by.
    /// </summary>
    public enum EPiIdentitySortByFields {
        ID,
        IdentityType
    }
}
