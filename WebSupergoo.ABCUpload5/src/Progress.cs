using System;
using System.Web;
using System.Security.Cryptography;

namespace WebSupergoo.ABCUpload5
{
	/// <summary>
	/// Holds and relays upload progress state.
	/// </summary>
	public class Progress 		
	{
		private int id;
		private ProgressState state;
		private int codePage;

		/// <summary>
		/// Default constructor is not supported.
		/// </summary>
		internal Progress()
		{
			throw new System.InvalidOperationException();
		}

		/// <summary>
		/// Initializes a new Progress class using an identifying string.
		/// </summary>
		public Progress(string ID)
		{
			// Called before any other setup in both constructors.
			Registration.x4();

			try
			{
				// Used passed in unique identifier.
				try {this.id = System.Convert.ToInt32(ID);}catch{this.id = 0;}
	
				// Save codepage.
				if (HttpContext.Current != null)
				{
					// The request's encoding is captured here so FileName can later decode
					// preloaded field bytes with the matching code page; outside a request the
					// code page is 0.
					this.codePage = HttpContext.Current.Request.ContentEncoding.CodePage;
				}
				else
				{
					this.codePage = 0;
				}

				// Start retrieving progress state.			
				this.state = SessionCache.GetSession(this.id);	
			}
			catch (Exception ex)
			{
				if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
				// Rethrowing with "throw ex" resets the stack trace to this method; every wrapper
				// in these classes follows the same log-then-rethrow pattern.
				throw ex;
			}

		}

		public string FileName
		{
			get
			{
				try
				{
					return FieldDecoder.Decode(this.state.Data, this.codePage);
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns true if upload has finished.
		/// </summary>
		public bool Finished
		{
			get
			{
				try
				{
					return this.state.Finished;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns the unique identifer for this particular upload.
		/// </summary>
		public int ID
		{
			get
			{
				try
				{
					return this.id;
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
					this.id = value;
	
					// Get access to shared state.
					this.state = SessionCache.GetSession(this.id);
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// The total number of seconds that the upload has been running for (including idle time).
		/// </summary> 
		public double ElapsedSeconds
		{
			get
			{
				try
				{
					return this.state.ElapsedMilliseconds / 1000.0;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns a list of current upload IDs.
		/// </summary>
		public static int[] IDs
		{
			get
			{
				try
				{
					return SessionCache.GetSessionIds();
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}		

		public Progress(int ID)
		{
			Registration.x4();

			try
			{
				// Used passed in unique identifier.
				this.id = ID;
	
				// Save codepage.
				if (HttpContext.Current != null)
				{
					this.codePage = HttpContext.Current.Request.ContentEncoding.CodePage;
				}
				else
				{
					this.codePage = 0;
				}

				// Start retrieving progress state.			
				this.state = SessionCache.GetSession(this.id);	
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
		/// Returns overall transfer rate in bytes/second.
		/// </summary>
		public double BytesPerSecondAverage
		{
			get
			{
				try
				{
					return this.state.BytesPerSecondAverage();
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns current transfer rate in bytes/second.
		/// </summary>
		public double BytesPerSecondCurrent
		{
			get
			{
				try
				{
					return this.state.BytesPerSecondCurrent();
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns total number of bytes that will be uploaded.
		/// </summary>
		public int BytesTotal
		{
			get
			{
				try
				{
					return this.state.BytesTotal;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns true if upload has started
		/// </summary>
		public bool Started
		{
			get
			{
				try
				{
					return this.state.Started;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns number of bytes uploaded so far.
		/// </summary>
		public int BytesDone
		{
			get
			{
				try
				{
					return this.state.BytesDone;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		public double SecondsLeft
		{
			get
			{
				try
				{
					return this.state.SecondsLeft();
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns complete percentage of upload.
		/// </summary>
		public double PercentDone
		{
			get
			{
				try
				{
					return this.state.PercentDone();
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

		/// <summary>
		/// A fresh random ID built from four non-zero random bytes. The highest byte shifted by 24
		/// can make the sum int.MinValue, and Math.Abs throws OverflowException on that value.
		/// </summary>
		public static int UniqueID()
		{
			try
			{
				byte[] buff = new byte[4];
				using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
					rng.GetNonZeroBytes(buff);
				return Math.Abs(buff[0] + (buff[1] << 8) + (buff[2] << 16) + (buff[3] << 24));
			}
			catch (Exception ex)
			{
				if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
				throw ex;
			}
		}

		/// <summary>
		/// Returns current user status message.
		/// </summary>
		public string Note
		{
			get 
			{
				try
				{
					return this.state.Note;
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
					this.state.Note = value;
				}
				catch (Exception ex)
				{
					if (UploadConfig.Instance.Advanced.LogExceptions) {Log.WriteException(ex);}
					throw ex;
				}
			}
		}

	}
}
