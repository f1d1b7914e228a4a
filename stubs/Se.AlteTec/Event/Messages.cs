// Stand-in for the maker's shared library Se.AlteTec: the messages a background worker sends to its form.
using System;
using System.Windows.Forms;

namespace Se.AlteTec.Event
{
	/// <summary>
	/// What a message asks the form to do. The names the installer's steps send are joined to the
	/// types the progress list shows: Start and Success open a line, Successfully and Verbose end it.
	/// </summary>
	public enum MessageTypes
	{
		StatusChanged,
		Reset,
		Info,
		Began,
		Done,
		Warning,
		Error,
		AGOUT,
		QuestionAsked,
		Start = Began,
		Success = Began,
		Successfully = Done,
		Verbose = Done
	}

	public delegate void MessageEventHandler(object sender, MessageEventArgs e);

	public class MessageEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	/// <summary>A message of the installer's worker: a titled progress line, a status or a question.</summary>
	public class BackgroundWorkerMessage : MessageEventArgs
	{
		public string Title { get; set; }

		public bool Success { get; set; }

		public MessageTypes MessageType { get; set; }

		public int ProgressCurrentValue { get; set; }

		public int ProgressMaxValue { get; set; }
	}

	public delegate void QuestionHandler(object sender, QuestionArgs e);

	/// <summary>A yes/no question of the worker; the answer is kept in Answer.</summary>
	public class QuestionArgs : EventArgs
	{
		public string Title { get; set; }

		public string Question { get; set; }

		public DialogResult Answer { get; set; }

		public void ShowMessageBox(IWin32Window owner)
		{
			Answer = MessageBox.Show(owner, Question, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}
	}
}
