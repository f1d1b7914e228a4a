using System;

namespace WebSupergoo.ABCUpload5
{
	internal class ProgressState
	{
		/// <summary>
		/// Current working offset in circular buffer.
		/// </summary>
		private int offset;
		/// <summary>
		/// Message describing progress state.
		/// </summary>
		private string note;
		/// <summary>
		/// Arrays contains number of bytes uploaded at given times.
		/// </summary>
		private int[] byteCounts;
		/// <summary>
		/// Has upload started.
		/// </summary>
		private bool started;
		/// <summary>
		/// Has the upload completed.
		/// </summary>
		private bool finished;
		/// <summary>
		/// Times that bytes were uploaded.
		/// </summary>
		private DateTime[] times;
		/// <summary>
		/// Last time state was examined.
		/// </summary>
		private DateTime lastAccess;
		/// <summary>
		/// Time that upload started.
		/// </summary>
		private DateTime startTime;
		/// <summary>
		/// Preloaded data.
		/// </summary>
		private byte[] data;
		/// <summary>
		/// Unique identifier.
		/// </summary>
		private int id;
		/// <summary>
		/// Total number of bytes to upload.
		/// </summary>
		private int bytesTotal;
		/// <summary>
		/// Number of bytes uploaded so far.
		/// </summary>
		private int bytesDone;

		/// <summary>
		/// Returns the number of bytes that have been uploaded so far.
		/// </summary>
		public int BytesDone 
		{
			get 
			{
				Touch();
				return this.bytesDone;
			}
		}

		/// <summary>
		/// Updates this state with new data.
		/// </summary>
		/// <param name="inDone"></param>
		/// <param name="inTotal"></param>
		public void Update(int inDone, int inTotal)
		{
			// Records the increment, not the running total, so the circular buffer holds
			// per-update byte deltas for the current-rate window.
			int d = inDone - this.bytesDone;
			this.bytesDone = inDone;
			this.bytesTotal = inTotal;
			this.started = true;
			this.lastAccess = System.DateTime.Now;
			this.times[this.offset] = this.lastAccess;
			this.byteCounts[this.offset] = d;
			// Wraps to the start, so the buffer always keeps the most recent times.Length samples.
			if (++this.offset >= this.times.Length)
			{
				this.offset = 0;
			}
		}

		/// <summary>
		/// Returns true if upload has started.
		/// </summary>
		public bool Started 
		{
			get 
			{
				Touch();
				return this.started;
			}
		}

		/// <summary>
		/// Get/sets whether upload has finished.
		/// </summary>
		public bool Finished
		{
			get 
			{
				Touch();
				return this.finished;
			}
			set
			{
				this.finished = value;
			}
		}

		/// <summary>
		/// Measures time from the oldest slot, the one after the newest, to the newest slot, and
		/// divides the bytes summed over all slots by it. With 8 slots spanning 2 s and 80000 bytes
		/// recorded, the rate is 40000 B/s. Before the buffer first fills, the unused slots hold
		/// the creation time.
		/// </summary>
		public double BytesPerSecondCurrent()
		{
			double d = 0.0;
			// The newest sample sits just behind offset, wrapping to the last slot when offset is
			// 0.
			int startTimeOffset = (offset - 1 < 0) ? (times.Length - 1) : offset - 1;
			int endTimeOffset = (startTimeOffset + 1 >= times.Length) ? 0 : startTimeOffset + 1;
			double seconds = times[startTimeOffset].Subtract(times[endTimeOffset]).TotalSeconds;
			if (seconds > 0.0)
			{
				int b = 0;
				for (int e = 0, f = byteCounts.Length; e < f; e++)
				{
					b += byteCounts[e];
				}
				d = (double) b / seconds;
			}
			return d;
		}

		
		/// <summary>
		/// Returns the number of bytes expected to upload.
		/// </summary>
		public int BytesTotal 
		{
			get 
			{
				this.Touch();
				return this.bytesTotal;
			}
		}

		/// <summary>
		/// Get/sets preloaded data.
		/// </summary>
		public byte[] Data
		{
			get 
			{
				this.Touch();
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}

		/// <summary>
		/// A state counts as stale after 60 seconds with no Touch or Update. Every property read
		/// touches it, so polling keeps it alive.
		/// </summary>
		public bool IsStale()
		{
			System.DateTime a = this.lastAccess.AddSeconds(60.0);
			return (DateTime.Compare(a, DateTime.Now) < 0);
		}

		/// <summary>
		/// Returns the percent done as a whole number between 0 and 100.
		/// </summary>
		/// <returns></returns>
		public double PercentDone()
		{
			double b = 0.0;
			// Only 100 once finished with all bytes counted; otherwise progress tops out at 95, so
			// completion is shown only after the finish step.
			if ((bytesDone == bytesTotal) && finished)
			{
				b = 100;
			}
			else if (bytesTotal > 0)
			{
				// For example, 500 of 1000 bytes gives 47.5, which is truncated to 47 below.
				b = (double) bytesDone / (double) bytesTotal * 95.0;
			}
			return (int)b;
		}
		
		
		

		
		/// <summary>
		/// Get/sets current message describing state of upload process.
		/// </summary>
		public string Note
		{
			get 
			{
				this.Touch();
				return this.note;
			}
			set
			{
				this.note = value;
			}
		}

		/// <summary>
		/// Extrapolates linearly from elapsed time. After 10 s with 250 of 1000 bytes done, the
		/// total estimate is 4 times 10 s, so 30 s are left. Returns 0 before any bytes arrive.
		/// </summary>
		public double SecondsLeft()
		{
			double b = 0.0;
			double d = this.ElapsedMilliseconds;
			if (this.bytesDone > 0)
			{
				b = ((double) this.bytesTotal / (double) this.bytesDone * d) - d;
			}
			return (b / 1000.0);
		}

		public void Touch()
		{
			this.lastAccess = System.DateTime.Now;
		}


		public ProgressState(int inID, string inNote, int inChunkSize)
		{
			this.id = inID;
			this.bytesTotal = 0;
			this.bytesDone = 0;
			this.started = false;
			this.finished = false;
			this.startTime = System.DateTime.Now;
			this.lastAccess = System.DateTime.Now;
			this.note = inNote;
			this.data = new byte[0];

			// Compute the number of items required in the buffer.
			int len = 1;
			// The window spans roughly 64 KiB of transfer. A chunk of 8192 gives 8 slots, and a
			// chunk of 0 or 64 KiB or more gives a single slot, which keeps the current rate at 0.
			if (inChunkSize > 0 && inChunkSize < 0x10000)
			{
				len = 0x10000 / inChunkSize;
			}

			//Create array with n buckets for storing time stamps and buffer size at bucket time.
			this.offset = 0;
			// Every slot starts at the creation time, so the rate stays 0 until enough real
			// samples span a positive interval.
			this.times = new System.DateTime[len];
			for (int i=0; i < len; i++)
			{
				this.times[i] = this.lastAccess;
			}
			this.byteCounts = new int[len];
			for (int i=0; i < len; i++)
			{
				this.byteCounts[i] = 0;
			}
		}




		
		/// <summary>
		/// Returns the total time that the upload has been running in milliseconds.
		/// </summary>
		public double ElapsedMilliseconds 
		{
			get 
			{
				this.Touch();
				System.TimeSpan a = System.DateTime.Now.Subtract(this.startTime);
				return a.TotalMilliseconds;
			}
		}

		public double BytesPerSecondAverage()
		{
			double b = 0.0;
			double d = (this.ElapsedMilliseconds / 1000.0);
			if (d > 0)
			{
				b = ((double) this.bytesDone / d);
			}
			return b;
		}

		/// <summary>
		/// Returns unique identifier.
		/// </summary>
		public int ID
		{
			get 
			{
				return this.id;
			}
		}

		


	}
}
