namespace ImageStoreNET.Developer.Filters
{
	/// <summary>
	/// Search conditions (and or or)
	/// </summary>
	public enum IVSearchConditions
	{
		/// <summary>
		/// And
		/// </summary>
		And,
		/// <summary>
		/// Or
		/// </summary>
		Or
	}
}
