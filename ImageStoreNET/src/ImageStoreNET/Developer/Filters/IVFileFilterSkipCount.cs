using ImageStoreNET.Developer.Core;

namespace ImageStoreNET.Developer.Filters
{
	/// <summary>
	/// List filter that drops the first SkipCount files from the collection in place.
	/// </summary>
	public class IVFileFilterSkipCount
	{
		private int _skipCount;

		/// <summary>
		/// Gets or sets the skip count.
		/// </summary>
		/// <value>The skip count.</value>
		public int SkipCount
		{
			get { return _skipCount; }
			set { _skipCount = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IVFileFilterSkipCount"/> class.
		/// </summary>
		/// <param name="skipCount">The number of files to skip</param>
		public IVFileFilterSkipCount(int skipCount)
		{
			this._skipCount = skipCount;
		}

		/// <summary>
		/// Skips the specified number of images in the list
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="IVFileFilterEventArgs"/> instance containing the event data.</param>
		public void Filter(object sender, IVFileFilterEventArgs e)
		{
			// Zero or negative counts leave the list unchanged.
			if (this.SkipCount > 0)
			{
                IVFileDataCollection files = e.Files;
				// With 10 files and a count of 3, files 0 to 2 are removed and 7 remain; when the
				// count equals or exceeds the size the list is emptied.
				if (files.Count > this.SkipCount)
				{
					files.RemoveRange(0,this.SkipCount);
				}else
				{
					files.Clear();
				}
			}
		}
	}
}
