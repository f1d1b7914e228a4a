using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using EPiServer.Web.WebControls;
using EPiServer.Core;
using EPiServer.PlugIn;
using ImageStoreNET.Developer.Core;
using System.Collections;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// An QuasaRo specific property list container property that could be inserted on page types.
	/// 
	/// The property will store the internal binary ids of the QuasaRo image in the database,
	/// each id separated by a comma.
	/// </summary>
	[PageDefinitionTypePlugIn]
	public class PropertyQuasaRoFileList : PropertyLongString, IEnumerable
	{

		PropertyFileListControl fileListControl;

		public PropertyQuasaRoFileList()
		{
			fileListControl = new PropertyFileListControl();
		}
		int[] _fileIds;
		/// <summary>
		/// Parses the comma separated value once and caches it; a null value always gives an empty
		/// array. Entries are converted with StringUtil.ToInt, so one entry is kept per item, in
		/// order.
		/// </summary>
		internal int[] FileIds
		{
			get
			{
				if (this._fileIds == null && this.Value != null)
				{
					string tEntries = this.Value.ToString();
					string[] tAllIds = tEntries.Split(',');

					this._fileIds = new int[tAllIds.Length];

					for (int i = 0; i < tAllIds.Length; i++)
					{
						this._fileIds[i] = Se.AlteTec.StringUtil.ToInt(tAllIds[i]);
					}

					if (this._fileIds == null)
						this._fileIds = new int[0];
				}
				else if (this.Value == null)
				{
					this._fileIds = new int[0];
				}
				return this._fileIds;
			}
		}

		IVFileDataCollection _files;
		/// <summary>
		/// Loads the files for positive ids, skipping ids whose lookup throws or returns null, so
		/// the collection can be shorter than FileIds.
		/// </summary>
		IVFileDataCollection Files
		{
			get
			{
				if (_files == null)
				{
					_files = new IVFileDataCollection();
					if (this.FileIds != null)
					{
						for (int i = 0; i < this.FileIds.Length; i++)
						{
							if (this.FileIds[i] > 0)
							{
								try
								{
                                    IVFileData file = IVDataFactory.GetFile(this.FileIds[i]);
									if (file != null)
										_files.Add(file);
								}
								catch
								{
									//if the file is missing or an id is wrong just skip it.
								}
							}
						}
					}
				}
				return _files;
			}
		}

		public override IPropertyControl CreatePropertyControl()
		{
			if (fileListControl != null)
			{
				return fileListControl;
			}

			return new PropertyFileListControl();
		}

		#region IEnumerable Members

		/// <summary>
		/// Enumerating the property yields the loaded files, not the raw ids.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.Files.GetEnumerator();
		}

		#endregion

	}
}
