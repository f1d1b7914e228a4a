/*
 * Rich text box that opens clicked links through the shell and, when entered, passes focus on to
 * DefaultFocusControl if one is set.
 */
using System;
using System.Windows.Forms;

namespace Installation.Controls
{
	public class InformationRichTextBox : System.Windows.Forms.RichTextBox
	{
		private Control _defaultFocusControl;
		public Control DefaultFocusControl
		{
			get
			{
				return _defaultFocusControl;
			}
			set
			{
				_defaultFocusControl=value;
			}
		}

		public InformationRichTextBox()
		{			
			this.LinkClicked+=new LinkClickedEventHandler(InformationRichTextBox_LinkClicked);
			this.Enter+=new EventHandler(InformationRichTextBox_Enter);
		}

		private void InformationRichTextBox_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			// The link text goes to Process.Start, which hands it to the shell's default handler.
			System.Diagnostics.Process.Start(e.LinkText);
		}

		private void InformationRichTextBox_Enter(object sender, EventArgs e)
		{
			// With no target set, focus stays in the box.
			if(DefaultFocusControl!=null)
				DefaultFocusControl.Focus();
		}
	}
}
