// Stand-in for the maker's shared library Se.AlteTec: an error that shows itself in a message box.
using System;
using System.Windows.Forms;

namespace Se.AlteTec
{
	/// <summary>An error with a title for the user, shown by ShowErrorMessage.</summary>
	public class ErrorMessageException : Exception
	{
		private readonly string _title;
		private readonly MessageBoxIcon _icon;

		/// <summary>An error whose text is the message of the error that caused it.</summary>
		public ErrorMessageException(string title, Exception innerException) : base(innerException.Message, innerException)
		{
			_title = title;
			_icon = MessageBoxIcon.Error;
		}

		public ErrorMessageException(string title, string message, MessageBoxIcon icon) : base(message)
		{
			_title = title;
			_icon = icon;
		}

		public void ShowErrorMessage()
		{
			MessageBox.Show(Message, _title, MessageBoxButtons.OK, _icon);
		}
	}
}
