/*
 * Shows greeting text in a read-only, borderless InformationRichTextBox that fills the control,
 * and GreetingMessage reads and writes that box's text directly. Activated points the box's focus
 * target at InstallationHelper.DefaultControl, so clicking or tabbing into the greeting moves
 * focus there instead of leaving a caret in the message.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Se.AlteTec.Installation;

namespace Installation.Controls
{
	public class IntroControl : System.Windows.Forms.UserControl
	{
		private InformationRichTextBox rtb_greetingMessage;
		public string GreetingMessage
		{
			get
			{
				return rtb_greetingMessage.Text;
			}
			set
			{
				rtb_greetingMessage.Text=value;
			}
		}

		public IntroControl() : this( null )
		{
		}

		private System.ComponentModel.Container components = null;

		public IntroControl(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			if( container != null )
				container.Add(this);

			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rtb_greetingMessage = new global::Installation.Controls.InformationRichTextBox();
			this.SuspendLayout();
			// 
			// rtb_greetingMessage
			// 
			this.rtb_greetingMessage.BackColor = System.Drawing.SystemColors.Control;
			this.rtb_greetingMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtb_greetingMessage.Cursor = System.Windows.Forms.Cursors.Default;
			this.rtb_greetingMessage.DefaultFocusControl = null;
			this.rtb_greetingMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtb_greetingMessage.Location = new System.Drawing.Point(0, 0);
			this.rtb_greetingMessage.Name = "rtb_greetingMessage";
			this.rtb_greetingMessage.ReadOnly = true;
			this.rtb_greetingMessage.Size = new System.Drawing.Size(464, 184);
			this.rtb_greetingMessage.TabIndex = 5;
			this.rtb_greetingMessage.Text = "GreetingMessage";
			// 
			// IntroControl
			// 
			this.Controls.Add(this.rtb_greetingMessage);
			this.Name = "IntroControl";
			this.Size = new System.Drawing.Size(464, 184);
			this.ResumeLayout(false);

		}
		#endregion	
		/// <summary>
		/// Sets the target on each call, so it follows whichever control InstallationHelper holds
		/// at that moment.
		/// </summary>
		public void Activated()
		{
			rtb_greetingMessage.DefaultFocusControl=InstallationHelper.DefaultControl; ;
		}
	}
}
