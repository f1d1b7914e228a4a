/*
 * Holds upload settings in one shared instance created at type initialization. Each of the three
 * sections is built on first access and then cached, its constructor reading one configuration
 * section through HttpContext.Current.GetConfig, so that first access needs a current HTTP
 * context. A missing section, a missing key, or a value that fails to convert leaves the field's
 * coded default in place.
 */
using System;
using System.Web;
using System.Collections;
using System.Runtime.CompilerServices;

namespace WebSupergoo.ABCUpload5
{
	/// <summary>
	/// Reads upload settings from the application configuration.
	/// </summary>
	internal class UploadConfig
	{
		private UploadConfig.AdvancedConfig advanced;
		private UploadConfig.QueryFieldsConfig queryFields;
		private UploadConfig.NotesConfig notes;

		/// <summary>
		/// Any failure, including a null dictionary or absent key, is swallowed and the passed
		/// default returned; a present key yields its ToString text.
		/// </summary>
		private static string GetString(System.Collections.IDictionary theConfig, string inKey, string inDefault)
		{
			try{inDefault = theConfig[inKey].ToString();}catch{}
			return inDefault;
		}

		
		public UploadConfig.QueryFieldsConfig QueryFields

			{
			get
			{
				// Built once and cached, so configuration changes made later are not seen by this
				// instance.
				if (this.queryFields == null)
				{
					this.queryFields = new UploadConfig.QueryFieldsConfig();
				}
				return this.queryFields;
			}
		}

		/// <summary>
		/// The section fields stay null until their getters run, so no configuration is read during
		/// type initialization.
		/// </summary>
		private static UploadConfig instance = new UploadConfig();				
		public UploadConfig.NotesConfig Notes

		{
			get
			{
				if (this.notes == null)
				{
					this.notes = new UploadConfig.NotesConfig();
				}
				return this.notes;
			}
		}

		public UploadConfig.AdvancedConfig Advanced

			{
			get
			{
				if (this.advanced == null)
				{
					this.advanced = new UploadConfig.AdvancedConfig();
				}
				return this.advanced;
			}
		}


		private static int GetInt(System.Collections.IDictionary theConfig, string inKey, int inDefault)
		{
			// Text "16384" gives 16384; text such as "16k" or a number beyond the Int32 range
			// throws and keeps the default.
			try{inDefault = System.Convert.ToInt32(theConfig[inKey].ToString());}catch{}
			return inDefault;
		}

		
		private UploadConfig()
		
		{
			this.advanced = null;
			this.queryFields = null;
			this.notes = null;
		}




		private static bool GetBool(System.Collections.IDictionary theConfig, string inKey, bool inDefault)
		{
			// Convert.ToBoolean accepts "true" or "false" in any case; text such as "yes" or "1"
			// throws and keeps the default.
			try{inDefault = System.Convert.ToBoolean(theConfig[inKey].ToString());}catch{}
			return inDefault;
		}

		public static UploadConfig Instance

		{
			get
			{
				return instance;
			}
		}


		public class QueryFieldsConfig
		{
			public string DumpPath = "";
			public string UploadIdField = "UploadID";

			/// <summary>
			/// UploadIdField stays "UploadID" and DumpPath stays blank unless the section supplies
			/// uploadID or dumpPath.
			/// </summary>
			public QueryFieldsConfig()
			{
				string a = "websupergoo.abcupload/queryfields";
				System.Collections.IDictionary b = (System.Collections.IDictionary) System.Web.HttpContext.Current.GetConfig(a);
				this.UploadIdField = GetString(b, "uploadID", this.UploadIdField);
				this.DumpPath = GetString(b, "dumpPath", this.DumpPath);
			}
		}

		public class AdvancedConfig
		{
			public bool LogExceptions = false;
			public bool EnableLargeUploads = false;
			public string TempDirectory = "";
			public bool FixCorruptUploads = true;
			public bool MultiThreaded = true;
			public int ChunkSize = 0x2000;
			public bool EnableProgressBar = true;
			public string Serial = "";
			public bool Optimization = true;

			/// <summary>
			/// Each field is overwritten only by a convertible value of the matching key; with
			/// chunkSize absent, ChunkSize keeps 0x2000, that is 8192.
			/// </summary>
			public AdvancedConfig()
			{
				string a = "websupergoo.abcupload/advanced";
				System.Collections.IDictionary b = (System.Collections.IDictionary) System.Web.HttpContext.Current.GetConfig(a);
				this.EnableProgressBar = GetBool(b, "enableProgressBar", this.EnableProgressBar);
				this.FixCorruptUploads = GetBool(b, "fixCorruptUploads", this.FixCorruptUploads);
				this.EnableLargeUploads = GetBool(b, "enableLargeUploads", this.EnableLargeUploads);
				this.MultiThreaded = GetBool(b, "multiThreaded", this.MultiThreaded);
				this.Optimization = GetBool(b, "optimization", this.Optimization);
				this.ChunkSize = UploadConfig.GetInt(b, "chunkSize", this.ChunkSize);
				this.TempDirectory = GetString(b, "tempDirectory", this.TempDirectory);
				this.LogExceptions = GetBool(b, "logExceptions", this.LogExceptions);
				this.Serial = GetString(b, "serial", this.Serial);
			}
		}

		public class NotesConfig
		{
			public string GettingSizeMessage = "Getting upload size...";
			public string FinishingMessage = "Finishing...";
			public string ConnectingMessage = "Connecting...";
			public string PreloadingMessage = "Getting preloaded data...";
			public string ExceptionMessage = "An error occurred. {0}";
			public string TransferringMessage = "Transferring data...";
			public string CheckingSizeMessage = "Checking upload size...";
			public string UploadStoppedMessage = "Upload stopped unexpectedly...";
			public string UploadTooLargeMessage = "Upload size is greater than the maximum allowed...";

			/// <summary>
			/// Messages are replaced key by key from the notes section; a configured exception text
			/// holds a {0} placeholder only if it includes one itself.
			/// </summary>
			public NotesConfig()
			{
				string a = "websupergoo.abcupload/notes";
				System.Collections.IDictionary b = (System.Collections.IDictionary) System.Web.HttpContext.Current.GetConfig(a);
				this.ExceptionMessage = GetString(b, "exception", this.ExceptionMessage);
				this.ConnectingMessage = GetString(b, "connecting", this.ConnectingMessage);
				this.GettingSizeMessage = GetString(b, "gettingSize", this.GettingSizeMessage);
				this.CheckingSizeMessage = GetString(b, "checkingSize", this.CheckingSizeMessage);
				this.PreloadingMessage = GetString(b, "preloading", this.PreloadingMessage);
				this.TransferringMessage = GetString(b, "transferring", this.TransferringMessage);
				this.FinishingMessage = GetString(b, "finishing", this.FinishingMessage);
				this.UploadStoppedMessage = GetString(b, "uploadStopped", this.UploadStoppedMessage);
				this.UploadTooLargeMessage = GetString(b, "uploadTooLarge", this.UploadTooLargeMessage);
			}
		}
	}
}
