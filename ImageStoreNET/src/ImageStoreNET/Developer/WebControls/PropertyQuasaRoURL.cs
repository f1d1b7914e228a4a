using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using EPiServer.Web.WebControls;
using EPiServer.Core;
using EPiServer.PlugIn;
using ImageStoreNET.CMS;
using ImageStoreNET.Classes.Util;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// An QuasaRo specific property that could be inserted on page types.
	/// This property uses a special filebrowser control for selecting the files.
	/// 
	/// The property will store the URL of the QuasaRo image.
	/// </summary>
	[PageDefinitionTypePlugIn]
	public class PropertyQuasaRoURL : PropertyString, IQuasaRoTraceableContent
	{
		/// <summary>
		/// One control instance is made per property and returned on every CreatePropertyControl
		/// call.
		/// </summary>
		PropertyURLControl urlControl;

		List<string> _usedFileURLList;
		/// <summary>
		/// Holds the stored URL only when it parses as an image bank URL; otherwise the list stays
		/// null and the page records no reference. The result is cached after the first parse.
		/// </summary>
		public List<string> UsedFileURLList
		{
			get
			{
				if (_usedFileURLList == null)
				{
					if (this.String != null)
					{
						UrlBuilder urlBuilder = UrlBuilder.ParseUrl(this.String);
						if (urlBuilder != null)
						{
							_usedFileURLList = new List<string>();
							_usedFileURLList.Add(this.String);
						}
					}
				}
				return _usedFileURLList;
			}
		}


		public PropertyQuasaRoURL()
		{
			urlControl = new PropertyURLControl();
		}

		public string ValueString
		{
			get
			{
				return this.String;
			}
			set
			{
				this.String = value;
			}
		}

		public override IPropertyControl CreatePropertyControl()
		{
			if (urlControl != null)
			{
				return urlControl;
			}

			// Reached only when the field is null; the constructor always sets it.
			return new PropertyURLControl();
		}
	}
}
