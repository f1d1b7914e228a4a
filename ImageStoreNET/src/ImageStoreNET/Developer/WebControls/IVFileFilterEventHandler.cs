using System;
using ImageStoreNET.Developer.Filters;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// Delegate for the filter event.
	/// </summary>
	public delegate void IVFileFilterEventHandler(object sender, IVFileFilterEventArgs e);
}
