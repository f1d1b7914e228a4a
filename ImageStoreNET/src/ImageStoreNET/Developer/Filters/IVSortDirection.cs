namespace ImageStoreNET.Developer.Filters
{
	/// <summary>
	/// Description for the enum sorting.
	/// </summary>
	public enum IVSortDirection
	{
		/// <summary>
		/// Ascending
		/// </summary>
		Ascending,
		/// <summary>
		/// Descending
		/// </summary>
		Descending
	}
}
