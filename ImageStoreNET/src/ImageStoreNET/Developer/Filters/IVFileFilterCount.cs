using ImageStoreNET.Developer.Core;
using ImageStoreNET.Developer.WebControls;

namespace ImageStoreNET.Developer.Filters
{
	/// <summary>
	/// Filters files based on a simple count of maximum number
	/// of files that should pass through this filter.
	/// </summary>
	public class IVFileFilterCount
	{
		#region Constructors and Destructors

		public IVFileFilterCount(int count)
		{
			_count = count;
		}

		#endregion

		#region Fields

		private int _count;

		#endregion

		#region Properties

		/// <summary>
		/// Specifies how many files should be passed on. That is if 100
		/// images exist in the file list and the _count variable is set to
		/// 10, then only 10 files will be allowed through this filter.
		/// </summary>
		public int Count
		{
			get
			{
				return _count;
			}
			set
			{
				this._count = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Filters the sent information according to the count
		/// count property.
		/// </summary>
		/// <param name="sender">Sender. See <see cref="IVFileFilterEventHandler"/></param>
		/// <param name="e">EventArgs. See <see cref="IVFileFilterEventHandler"/></param>
		public void Filter(object sender, IVFileFilterEventArgs e)
		{
			// A count of zero or less turns the filter off and lets every file through.
			if (Count > 0)
			{
				IVFileDataCollection files = e.Files;
				// The list is trimmed in place so the caller sees the shorter list. For example,
				// 100 files with Count 10 means removing 90 starting at index 10.
				if (files.Count > Count)
				{
					// Remove from the count specific. Lucky for us, remove range
					// causes the list to shrink.
					files.RemoveRange(Count, (files.Count - Count));
				}
			}
		}

		#endregion
	}
}
