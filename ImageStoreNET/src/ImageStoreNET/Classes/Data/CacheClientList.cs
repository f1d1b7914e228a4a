/*
 * Keeps a list of TestClient objects (aliased as CacheClient) on top of CollectionBase. The typed
 * indexer and Add cast to and from the untyped inner List. The OnInsert, OnSet, OnRemove and
 * OnValidate hooks throw ArgumentException for anything that is not a CacheClient, including null.
 */
using System;
using System.Collections;
using CacheClient = ImageStoreNET.Admin.TestClient;

namespace ImageStoreNET.Classes.Data
{
	/// <summary>
	/// Typed list of CacheClient items.
	/// </summary>
	public class CacheClientList : CollectionBase
	{
		#region Constructors and Destructors

		public CacheClientList()
		{
		}

		#endregion

		#region Properties

		public CacheClient this[int i]
		{
			get
			{
				// Stored items are CacheClient, since the hooks below reject anything else, so the
				// cast succeeds; an index outside 0..Count-1 throws from the inner list.
				return (CacheClient) this.List[i];
			}
			set
			{
				this.List[i] = value;
			}
		}

		#endregion

		#region Methods

		public int Add(CacheClient cacheClient)
		{
			// Returns the zero-based position the client was stored at.
			return this.List.Add(cacheClient);
		}

		protected override void OnInsert(int index, object value)
		{
			if(!(value is CacheClient))
			{
				throw new ArgumentException("value must be of type CacheClient.", "value");
			}
		}

		protected override void OnRemove(int index, object value)
		{
			if(!(value is CacheClient))
			{
				throw new ArgumentException("value must be of type CacheClient.", "value");
			}
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if(!(newValue is CacheClient))
			{
				throw new ArgumentException("newValue must be of type CacheClient.", "newValue");
			}
		}

		protected override void OnValidate(object value)
		{
			if(!(value is CacheClient))
			{
				throw new ArgumentException("value must be of type CacheClient.");
			}
		}

		#endregion
	}
}
