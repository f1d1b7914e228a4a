namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// Abstract interface for getting file objects.
	/// </summary>
	public interface IFileSource
	{
        /// <summary>
        /// Gets the current file.
        /// </summary>
		/// <value>The current file.</value>
        IVFileData CurrentFile
		{ 
			// Read-only; consumers cannot swap the file through this interface.
			get; 
		}
	}
}
