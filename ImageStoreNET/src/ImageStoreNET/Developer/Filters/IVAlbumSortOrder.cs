namespace ImageStoreNET.Developer.Filters
{
	/// <summary>
	/// Sort order for albums.
	/// </summary>
	public enum IVAlbumSortOrder
	{
		/// <summary>
		/// No sorting.
		/// </summary>
		None,
		/// <summary>
		/// Sorting on FilenameDescending
		/// </summary>
		FileNameDescending,
		/// <summary>
		/// Sorting on FilenameAscending
		/// </summary>
		FileNameAscending,
		/// <summary>
		/// Sorting on TitleDescending
		/// </summary>
		TitleDescending,
		/// <summary>
		/// Sorting on TitleAscending
		/// </summary>
		TitleAscending,
		/// <summary>
		/// Sorting on FileSizeDescending
		/// </summary>
		FileSizeDescending,
		/// <summary>
		/// Sorting on FileSizeAscending
		/// </summary>
		FileSizeAscending,
		/// <summary>
		/// Sorting on CreatedAscending
		/// </summary>
		CreatedAscending,
		/// <summary>
		/// Sorting on CreatedDescending
		/// </summary>
		CreatedDescending,
		/// <summary>
		/// Sorting on AlbumNameAscending
		/// </summary>
		AlbumNameAscending,
		/// <summary>
		/// Sorting on AlbumNameDescending
		/// </summary>
		AlbumNameDescending
	}
}
