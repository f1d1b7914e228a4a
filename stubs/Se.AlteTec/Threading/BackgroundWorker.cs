// Stand-in for the maker's shared library Se.AlteTec: a worker thread that reports to the thread that started it.
using System;
using System.ComponentModel;
using System.Threading;
using Se.AlteTec.Event;

namespace Se.AlteTec.Threading
{
	public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);

	public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

	public delegate void RunWorkerCompletedEventHandler(object sender, RunWorkerCompletedEventArgs e);

	public class DoWorkEventArgs : EventArgs
	{
	}

	public class ProgressChangedEventArgs : EventArgs
	{
	}

	public class RunWorkerCompletedEventArgs : EventArgs
	{
		public RunWorkerCompletedEventArgs(Exception error)
		{
			Error = error;
		}

		/// <summary>What ended DoWork, or null.</summary>
		public Exception Error { get; private set; }
	}

	/// <summary>
	/// Runs DoWork on its own thread. SendMessage raises Message on the thread that called
	/// RunWorkerAsync (the form's thread) and waits for it; RunWorkerCompleted is raised there too.
	/// Before RunWorkerAsync, SendMessage raises Message on the caller's thread.
	/// </summary>
	public class BackgroundWorker : Component
	{
		private SynchronizationContext _context;
		private volatile bool _cancellationPending;

		public event DoWorkEventHandler DoWork;
		public event MessageEventHandler Message;
		public event ProgressChangedEventHandler ProgressChanged;
		public event RunWorkerCompletedEventHandler RunWorkerCompleted;
		public event QuestionHandler Question;

		public bool WorkerReportsProgress { get; set; }

		public bool CancellationPending
		{
			get { return _cancellationPending; }
		}

		public void CancelAsync()
		{
			_cancellationPending = true;
		}

		public void RunWorkerAsync()
		{
			_context = SynchronizationContext.Current ?? new SynchronizationContext();
			Thread thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Run()
		{
			Exception error = null;
			try
			{
				if (DoWork != null)
				{
					DoWork(this, new DoWorkEventArgs());
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
			_context.Post(delegate
			{
				if (RunWorkerCompleted != null)
				{
					RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(error));
				}
			}, null);
		}

		public void SendMessage(MessageEventArgs message)
		{
			SendOrPostCallback raise = delegate
			{
				if (Message != null)
				{
					Message(this, message);
				}
			};
			if (_context == null)
			{
				raise(null);
			}
			else
			{
				_context.Send(raise, null);
			}
		}
	}
}
