using System;
using System.Web;

namespace WebSupergoo.ABCUpload5
{
	/// <summary>
	/// Holds and processes uploaded data.
	/// </summary>
	public class Upload
	{
		private MultipartFormat.MultipartParser parser;
		private int codePage;
		private bool overwrite;
		private WebSupergoo.ABCUpload5.UploadedFileCollection files;

		/// <summary>
		/// Returns the context associated with this class.
		/// </summary>
		public System.Web.HttpContext Context					
		{
			get
			{
				try
				{
					return this.context;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		private System.Web.HttpContext context;

		/// <summary>
		/// Joins a new upload to the current request: its body is parsed into parts, each file
		/// spooled to a temporary file until Dispose.
		/// </summary>
		public Upload()
		{
			try
			{
				this.context = HttpContext.Current;
				this.codePage = this.context.Request.ContentEncoding.CodePage;
				this.parser = RequestHandler.Parse(this.context.Request.InputStream, this.codePage, true, null, null);
				this.files = new UploadedFileCollection(this.parser);
			}
			catch (Exception ex)
			{
				if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
				throw ex;
			}
		}

		/// <summary>
		/// Get/sets whether or not to overwrite when a file is saved.
		/// </summary>
		public bool Overwrite		
		{
			get
			{
				try
				{
					return this.overwrite;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
			set
			{
				try
				{
					this.overwrite = value;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Save this upload to a physical or virtual path.
		/// </summary>
		/// <param name="path"></param>
		public void Save(string path)			
		{
			try
			{
				// Relative paths are mapped to physical ones before writing, so a virtual path
				// such as "/uploads/a.dat" is resolved against the application root.
				path = ResolvePath(path);

				// Writes the entire raw request body, not individual parts; WriteStream restores
				// the stream position afterwards.
				FileHelper.WriteStream(path, this.overwrite, context.ApplicationInstance.Request.InputStream);
			}
			catch (Exception ex)
			{
				if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
				throw ex;
			}
		}
		
		public int CodePage				
		{
			get
			{
				try
				{
					return this.codePage;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
			set
			{
				try
				{
					this.codePage = value;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Collection of files in upload.
		/// </summary>
		public WebSupergoo.ABCUpload5.UploadedFileCollection Files				
		{
			get
			{
				try
				{
					return this.files;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Treats a path as virtual only when it has no drive colon, no backslash and no leading
		/// "//". Paths shorter than two characters make the indexing on the next lines throw.
		/// </summary>
		internal string ResolvePath(string path)		
		{
			// Try to convert virutal to physical path if not already one
			bool a = path.IndexOf(':') < 0;
			bool b = path.IndexOf('\\') < 0;
			bool c = (path[0] != '/' || path[1] != '/');

			if (a && b && c )
			{
				try
				{
					// - Extract filename and
					string d = PathHelper.GetVirtualFileName(path);
		
					//strip off filename to translate path
					path = path.Substring(0, path.Length - d.Length);
					// MapPath is given only the directory part, because the file need not exist
					// yet; the file name is appended again afterwards.
					path = this.Context.ApplicationInstance.Server.MapPath(path);
				
					// - Add it back on afterwards
					path = path + "\\" + d;
				}
				catch( Exception ex )
				{
					throw new Exception("Unable to map virtual to physical pathname.", ex );
				}			
			}

			// Check to see if the filename part is blank
			// This indicates that the Save() method has been supplied
			// with a directory instead of a file path
			if (PathHelper.GetFileName(path) == "")
			{
				throw new Exception("No file name provided.");
			}

			return path;
		}

		/// <summary>
		/// Releases any resources used by the Upload class instance.
		/// </summary>
		public void Dispose()		

		{
			try
			{
				if (this.parser != null)
				{
					this.parser.ReleaseParts();
				}
			}
			catch (Exception ex)
			{
				if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
				throw ex;
			}
		}

	}
}
