using System;
namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// The exception that is thrown when some file is not found
	/// </summary>
	public class IVFileNotFoundException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IVFileNotFoundException"/> class.
		/// </summary>
        public IVFileNotFoundException()
			: base("IVFileData object not found")
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="IVFileNotFoundException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
        public IVFileNotFoundException(string message)
            : base(message)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="IVFileNotFoundException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
        public IVFileNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
