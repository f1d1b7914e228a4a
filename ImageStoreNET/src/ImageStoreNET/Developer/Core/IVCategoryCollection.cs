/*
 * Holds a file's categories in a list that takes only IVCategory items.
 */
using System;
using System.Collections;

namespace ImageStoreNET.Developer.Core
{
	/// <summary>
	/// The categories of a file.
	/// </summary>
	public class IVCategoryCollection : CollectionBase
	{
		public IVCategory this[int i]
		{
			get { return (IVCategory)List[i]; }
		}

		public int Add(IVCategory category)
		{
			return List.Add(category);
		}

		/// <summary>
		/// Runs before each insert or set; any value that is not an IVCategory throws and is not
		/// stored.
		/// </summary>
		protected override void OnValidate(Object value)
		{
			if (!(value is IVCategory))
				throw new ArgumentException("value must be of type IVCategory.");
		}
	}
}
