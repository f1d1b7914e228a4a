namespace ImageStoreNET.Developer.Security
{
	/// <summary>
	/// Operation rights.
	/// </summary>
	public enum IVAccessLevel
	{
		/// <summary>
		/// Ignore any access specifications and show all albums and files.
		/// If no filters are set, all albums and files for Anonymous are shown.
		/// </summary>
		IgnoreAccess,
		/// <summary>
		/// Check read access for albums and files.
		/// </summary>
		ReadAccess
	}
}
