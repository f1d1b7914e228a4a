namespace ImageStoreNET.Developer.Filters
{
	/// <summary>
	/// Filter definition for sorting
	/// </summary>
	public enum IVFileSortBy
	{
		/// <summary>
		/// No sorting performed
		/// </summary>
		None,
		/// <summary>
		/// Sorting on filename
		/// </summary>
		FileName,
		/// <summary>
		/// Sorting on title
		/// </summary>
		Title,
		/// <summary>
		/// Sorting on filesize
		/// </summary>
		FileSize,
		/// <summary>
		/// Sorting on filedate
		/// </summary>
		Created,
		/// <summary>
		/// Sorting on album name
		/// </summary>
		AlbumName,
		/// <summary>
		/// Sorting on extension name
		/// </summary>
		FileExtension,
		/// <summary>
		/// Sorting on key whether we have an image or not
		/// </summary>
		IsImage,
		/// <summary>
		/// Sorting on image width
		/// </summary>
		Width,
		/// <summary>
		/// Sorting on image height
		/// </summary>
		Height
	}
}
