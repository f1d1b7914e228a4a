/*
 * Runs a wizard-style installer in a fixed-size window. A chain of IInstallationWizardStep pages,
 * linked through NextStep and PreviousStep, is shown one page at a time in pa_content. After the
 * pages come a summary page built from each step's SummaryText and then a progress page. Next and
 * Back change _currentStep and _lastStep, and BeforeBackAndNextButtons picks the page to show from
 * that pair. Installing runs on a BackgroundWorker whose DoWork passes a fixed sequence of phases
 * to PerformInstallationProcedureSteps, and WorkerMessage turns the worker's messages into
 * progress list, label and bar updates or message boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Se.AlteTec;
using Se.AlteTec.Threading;
using Se.AlteTec.Event;
using Se.AlteTec.Installation;

namespace Installation {
	public class Installation : System.Windows.Forms.Form {
		private System.Windows.Forms.GroupBox GroupBox1;
		private System.Windows.Forms.Button NextButton;
		private System.Windows.Forms.Button BackButton;
		private System.Windows.Forms.Button bu_cancel;

		private System.Windows.Forms.Label InfoRow1;
		private System.Windows.Forms.Label InfoRow2;
		private System.Windows.Forms.ListBox ProgressListBox;
		private System.Windows.Forms.Panel ProgressPanel;
		private System.Windows.Forms.Label HeadingLabel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ProgressBar ProgressBar;
private System.Windows.Forms.Label ProgressLabel;
		private System.Windows.Forms.Panel pa_content;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Created anew when the progress page starts and null before that, which is why
		/// PerformInstallationProcedureSteps checks it before reading CancellationPending.
		/// </summary>
		public BackgroundWorker BGWorker = null;

		/// <summary>
		/// Set when the user confirms Cancel or when the worker is disposed. It lets the form close
		/// without asking again, and it makes the last Next press close the window.
		/// </summary>
		bool installationIsFinished = false;

		/// <summary>
		/// Page state: a non-null _currentStep shows that wizard page; a null _currentStep with a
		/// non-null _lastStep shows the summary; both null shows the progress page, or closes the
		/// form once installing is finished.
		/// </summary>
		IInstallationWizardStep _currentStep = null;
		IInstallationWizardStep _lastStep = null;
		/// <summary>
		/// Head of the step chain; the summary list and PerformInstallationProcedureSteps both walk
		/// from here along NextStep.
		/// </summary>
		IInstallationWizardStep _firstStep = null;


		public Installation() {
			this.InitializeComponent();

			// Register the routines for intalling the 
			// different packages used in the installation
			InstallationHelper.PerformInstallationProcedureStepsHandler = new PerformInstallationProcedureStepsHandler(this.PerformInstallationProcedureSteps);
			// Page switching is exposed through InstallationHelper as well, so code that can reach
			// the helper can move the wizard to any step.
			InstallationHelper.SetCurrentStepHandler = new SetCurrentStepHandler(this.SetCurrentStep);
			InstallationHelper.DefaultControl = this.NextButton;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>The main entry point for the application.</summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Installation());
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Installation));
			this.GroupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.InfoRow2 = new System.Windows.Forms.Label();
			this.InfoRow1 = new System.Windows.Forms.Label();
			this.HeadingLabel = new System.Windows.Forms.Label();
			this.NextButton = new System.Windows.Forms.Button();
			this.BackButton = new System.Windows.Forms.Button();
			this.bu_cancel = new System.Windows.Forms.Button();
			this.ProgressPanel = new System.Windows.Forms.Panel();
			this.ProgressLabel = new System.Windows.Forms.Label();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.ProgressListBox = new System.Windows.Forms.ListBox();
			this.pa_content = new System.Windows.Forms.Panel();
			this.GroupBox1.SuspendLayout();
			this.ProgressPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// GroupBox1
			// 
			this.GroupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.GroupBox1.Controls.Add(this.pictureBox1);
			this.GroupBox1.Controls.Add(this.InfoRow2);
			this.GroupBox1.Controls.Add(this.InfoRow1);
			this.GroupBox1.Controls.Add(this.HeadingLabel);
			this.GroupBox1.Location = new System.Drawing.Point(0, -8);
			this.GroupBox1.Name = "GroupBox1";
			this.GroupBox1.Size = new System.Drawing.Size(492, 88);
			this.GroupBox1.TabIndex = 1;
			this.GroupBox1.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(364, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(118, 40);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// InfoRow2
			// 
			this.InfoRow2.Location = new System.Drawing.Point(24, 56);
			this.InfoRow2.Name = "InfoRow2";
			this.InfoRow2.Size = new System.Drawing.Size(336, 16);
			this.InfoRow2.TabIndex = 2;
			this.InfoRow2.Text = "Choose an existing database or enter a name for a new database.";
			// 
			// InfoRow1
			// 
			this.InfoRow1.Location = new System.Drawing.Point(24, 40);
			this.InfoRow1.Name = "InfoRow1";
			this.InfoRow1.Size = new System.Drawing.Size(336, 16);
			this.InfoRow1.TabIndex = 1;
			this.InfoRow1.Text = "Select the SQL server where you want to store QuasaRo.";
			// 
			// HeadingLabel
			// 
			this.HeadingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HeadingLabel.Location = new System.Drawing.Point(8, 16);
			this.HeadingLabel.Name = "HeadingLabel";
			this.HeadingLabel.Size = new System.Drawing.Size(296, 16);
			this.HeadingLabel.TabIndex = 0;
			this.HeadingLabel.Text = "HeadingLabel";
			// 
			// NextButton
			// 
			this.NextButton.Location = new System.Drawing.Point(400, 304);
			this.NextButton.Name = "NextButton";
			this.NextButton.Size = new System.Drawing.Size(88, 24);
			this.NextButton.TabIndex = 7;
			this.NextButton.Text = "Next >";
			this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
			// 
			// BackButton
			// 
			this.BackButton.Location = new System.Drawing.Point(308, 304);
			this.BackButton.Name = "BackButton";
			this.BackButton.Size = new System.Drawing.Size(88, 24);
			this.BackButton.TabIndex = 8;
			this.BackButton.Text = "< Back";
			this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
			// 
			// bu_cancel
			// 
			this.bu_cancel.Location = new System.Drawing.Point(8, 304);
			this.bu_cancel.Name = "bu_cancel";
			this.bu_cancel.Size = new System.Drawing.Size(88, 24);
			this.bu_cancel.TabIndex = 9;
			this.bu_cancel.Text = "Cancel";
			this.bu_cancel.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Controls.Add(this.ProgressLabel);
			this.ProgressPanel.Controls.Add(this.ProgressBar);
			this.ProgressPanel.Controls.Add(this.ProgressListBox);
			this.ProgressPanel.Location = new System.Drawing.Point(40, 344);
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(484, 208);
			this.ProgressPanel.TabIndex = 8;
			// 
			// ProgressLabel
			// 
			this.ProgressLabel.Location = new System.Drawing.Point(8, 152);
			this.ProgressLabel.Name = "ProgressLabel";
			this.ProgressLabel.Size = new System.Drawing.Size(464, 23);
			this.ProgressLabel.TabIndex = 2;
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(8, 184);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(464, 16);
			this.ProgressBar.TabIndex = 1;
			// 
			// ProgressListBox
			// 
			this.ProgressListBox.HorizontalScrollbar = true;
			this.ProgressListBox.Location = new System.Drawing.Point(8, 8);
			this.ProgressListBox.Name = "ProgressListBox";
			this.ProgressListBox.Size = new System.Drawing.Size(468, 134);
			this.ProgressListBox.TabIndex = 0;
			// 
			// pa_content
			// 
			this.pa_content.Location = new System.Drawing.Point(8, 88);
			this.pa_content.Name = "pa_content";
			this.pa_content.Size = new System.Drawing.Size(476, 208);
			this.pa_content.TabIndex = 10;
			// 
			// Installation
			// 
			this.ClientSize = new System.Drawing.Size(532, 773);
			this.Controls.Add(this.GroupBox1);
			this.Controls.Add(this.ProgressPanel);
			this.Controls.Add(this.bu_cancel);
			this.Controls.Add(this.BackButton);
			this.Controls.Add(this.NextButton);
			this.Controls.Add(this.pa_content);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Installation";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EPiServer extension installer";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Installation_Closing);
			this.Load += new System.EventHandler(this.Installation_Load);
			this.Closed += new System.EventHandler(this.Installation_Closed);
			this.GroupBox1.ResumeLayout(false);
			this.ProgressPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Rebuilds the window for the current page state. It first hides the progress panel and
		/// empties pa_content, so only the chosen page's content is shown.
		/// </summary>
		private void BeforeBackAndNextButtons() {
			ProgressPanel.Visible = false;
			Cursor = Cursors.WaitCursor;
			pa_content.Controls.Clear();

			if (_currentStep != null) {
				BackButton.Enabled = _currentStep.PreviousStep != null;
				NextButton.Enabled = true;
				// An oversized control is shrunk to the panel and then centred. For example, a
				// 400-pixel-wide control in the 476-pixel panel gets Left = (476 - 400) / 2 = 38,
				// and a 500-pixel one is cut to 476 and gets Left 0.
				if (_currentStep.Control.Width > pa_content.Width) {
					_currentStep.Control.Width = pa_content.Width;
				}
				if (_currentStep.Control.Height > pa_content.Height) {
					_currentStep.Control.Height = pa_content.Height;
				}
				_currentStep.Control.Left = (pa_content.Width - _currentStep.Control.Width) / 2;
				_currentStep.Control.Top = (pa_content.Height - _currentStep.Control.Height) / 2;
				_currentStep.Control.Visible = true;
				pa_content.Controls.Add(_currentStep.Control);
				ShowInfo(_currentStep.Heading, _currentStep.Message, _currentStep.Message2);
				NextButton.Text = "Next >";
				NextButton.Focus();
				_currentStep.Activated();
				if (_currentStep.PreviousStep == null) {
					BackButton.Enabled = false;
				}
			} else if (_lastStep != null) {
				// Summary page, reached by Next on a step whose NextStep is null. The panel is
				// moved onto the content area and filled with one list line per '\n'-separated
				// part of each step's SummaryText, plus a blank line after each step; steps with
				// null or empty text add nothing.
				ProgressPanel.Left = 8;
				ProgressPanel.Top = 88;
				ProgressPanel.Visible = true;
				ProgressListBox.Items.Clear();
				IInstallationWizardStep step = _firstStep;
				while (step != null) {
					if (step.SummaryText != null && step.SummaryText.Length > 0) {
						string[] toAdd = step.SummaryText.Split('\n');
						foreach (string s in toAdd) {
							ProgressListBox.Items.Add(s);
						}
						ProgressListBox.Items.Add("");
					}
					step = step.NextStep;
				}
				ShowInfo("Ready to install", global::Installation.Configuration.ConfigurationFactory.Current.InstallProcedure_ReadyToInstall_TitleRow_2, "");
				NextButton.Focus();
				NextButton.Text = "Finish";
			}
			else if (!installationIsFinished) {
				
				// Progress page, reached by Next from the summary page because SetCurrentStep
				// copies the null _currentStep into _lastStep. Back and Cancel are hidden and Next
				// is disabled so the user cannot leave while the worker runs.
				ProgressPanel.Left = 8;
				ProgressPanel.Top = 88;
				ProgressPanel.Visible = true;
				ShowInfo("Progress", "", "");
				NextButton.Enabled = false;
				BackButton.Visible = false;
				bu_cancel.Visible = false;
				ProgressListBox.Items.Clear();

				// Each run gets a new worker with its events wired before RunWorkerAsync.
				// WorkerCompleted disposes it, and BGWorker_Disposed then switches the form to its
				// finished state.
				BGWorker = new BackgroundWorker();
				BGWorker.WorkerReportsProgress = true;
				BGWorker.DoWork += new DoWorkEventHandler(this.DoWork);
				BGWorker.Message += new MessageEventHandler(this.WorkerMessage);
				BGWorker.ProgressChanged += new ProgressChangedEventHandler(this.WorkerProgressChanged);
				BGWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.WorkerCompleted);
				BGWorker.Question += new QuestionHandler(this.BGWorker_Question);
				BGWorker.Disposed += new EventHandler(BGWorker_Disposed);
				BGWorker.RunWorkerAsync();
				return;
			}
			else {
				Close();
			}
		
			
			Cursor = Cursors.Arrow;
		}

		IInstallationWizardStep _stepReady = null;


		/// <summary>
		/// Runs one phase on every registered installation class and then on every wizard step in
		/// chain order. Cancellation is checked before the first call and after each call, so a
		/// cancel raised during one call skips the rest of the phase.
		/// </summary>
		private void PerformInstallationProcedureSteps(InstallationProcedureSteps step) {

			if (BGWorker != null && BGWorker.CancellationPending)
				return;

			foreach (InstallationBaseClass b in InstallationHelper.InstallationClasses) {
				b.PerformInstallationStep(step);
				if (BGWorker != null && BGWorker.CancellationPending) {
					return;
				}
			}


			IInstallationWizardStep ws = _firstStep;
			while (ws != null) {

				ws.PerformInstallationStep(step, this.BGWorker);
				ws = ws.NextStep;
				if (BGWorker != null && BGWorker.CancellationPending) {
					return;
				}
			}

		}


		/// <summary>
		/// Moving to null records the old page in _lastStep, which is how Back from the summary
		/// page knows where to return.
		/// </summary>
		private void SetCurrentStep(IInstallationWizardStep step) {
			_lastStep = _currentStep;
			_currentStep = step;
			BeforeBackAndNextButtons();
		}


		private void ShowInfo(string pHeading, string pTextRow1, string pTextRow2) {
			HeadingLabel.Text = pHeading;
			InfoRow1.Text = pTextRow1;
			InfoRow2.Text = pTextRow2;
		}

		private void Installation_Load(object sender, System.EventArgs e) {

			// Shrinks the window from its larger layout size so the progress panel, laid out below
			// the buttons, stays out of view until it is moved. Setting the minimum and maximum to
			// the same size stops resizing.
			this.ClientSize = new Size(491, 333);
			
			this.MinimumSize = base.Size;
			this.MaximumSize = base.Size;
			
			_firstStep = _currentStep = new global::Installation.Steps.IntroStep();

			

			// These handlers dereference BGWorker, which is null until the progress page starts.
			foreach (InstallationBaseClass b in InstallationHelper.InstallationClasses) {
				b.ErrorOccuredInInstallation += new InstallationStepEventHandler(this.InstallerClass_errorOccuredInInstallation);
				b.InstallationStepDone += new InstallationStepEventHandler(this.InstallerClass_installationStepDone);
				b.InstallationStepStarted += new InstallationStepEventHandler(this.InstallerClass_installationStepStarted);
				b.InstallationProgressMessage += new InstallationStepEventHandler(this.InstallerClass_progressMessage);
			}

			this.Text = global::Installation.Configuration.ConfigurationFactory.Current.Title;
			BeforeBackAndNextButtons();
		}

		/// <summary>
		/// Setting the flag before Close keeps Installation_Closing from asking a second time.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e) {
			if (ConfirmQuitApplication()) {
				installationIsFinished = true;
				Close();
			}
		}

		/// <summary>
		/// A step can refuse to move on by returning false from NextStepRequested. With no current
		/// step, newStep stays null and SetCurrentStep(null) moves to the progress page or closes
		/// the form. Any exception that is not an ErrorMessageException is wrapped in one before it
		/// is shown.
		/// </summary>
		private void NextButton_Click(object sender, System.EventArgs e) {
			try {
				Cursor = Cursors.WaitCursor;
				IInstallationWizardStep newStep = null;
				if (_currentStep != null) {
					if (!_currentStep.NextStepRequested()) {
						return;
					}
					newStep = _currentStep.NextStep;
				}
				this.SetCurrentStep(newStep);
			}
			catch (ErrorMessageException em) {
				em.ShowErrorMessage();
			}
			catch (Exception e2) {
				ErrorMessageException em = new ErrorMessageException("An error occurred", e2);
				em.ShowErrorMessage();
			}
			finally {
				Cursor = Cursors.Default;
			}
		}

		private void BackButton_Click(object sender, System.EventArgs e) {
			try {
				Cursor = Cursors.WaitCursor;

				// The summary page has no current step, so Back restores the one saved in
				// _lastStep.
				if (_currentStep == null) {
					_currentStep = _lastStep;
				}
				else {
					if (!_currentStep.PreviousStepRequested()) {
						return;
					}
					_lastStep = null;
					_currentStep = _currentStep.PreviousStep;
				}
				BeforeBackAndNextButtons();

			}
			catch (ErrorMessageException em) {
				em.ShowErrorMessage();
			}
			catch (Exception e2) {
				ErrorMessageException em = new ErrorMessageException("An error occurred", e2);
				em.ShowErrorMessage();
			}
			finally {
				Cursor = Cursors.Default;
			}
		}


		/// <summary>
		/// Each of the four class-event handlers copies Message, Title and Success into a new
		/// worker message with its own type. If the arguments are
		/// AdvancedInstallationStepEventArgs, their own BackgroundWorkerMessage replaces the built
		/// one entirely, type included.
		/// </summary>
		private void InstallerClass_errorOccuredInInstallation(InstallationBaseClass sender, InstallationStepEventArgs e) {
			Se.AlteTec.Event.BackgroundWorkerMessage bgWorkerMessage = new BackgroundWorkerMessage();
			bgWorkerMessage.Message = e.Message;
			bgWorkerMessage.Title = e.Title;
			bgWorkerMessage.Success = e.Success;
			if (e is AdvancedInstallationStepEventArgs) {
				bgWorkerMessage = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}
			else {
				bgWorkerMessage.MessageType = MessageTypes.Error;
			}
			BGWorker.SendMessage(bgWorkerMessage);
		}


		public void InstallerClass_progressMessage(InstallationBaseClass source, InstallationStepEventArgs e) {
			Se.AlteTec.Event.BackgroundWorkerMessage bgWorkerMessage = new BackgroundWorkerMessage();
			bgWorkerMessage.Message = e.Message;
			bgWorkerMessage.Title = e.Title;
			bgWorkerMessage.Success = e.Success;
			if (e is AdvancedInstallationStepEventArgs) {
				bgWorkerMessage = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}
			else {
				bgWorkerMessage.MessageType = MessageTypes.StatusChanged;
			}
			BGWorker.SendMessage(bgWorkerMessage);
		}

		private void InstallerClass_installationStepDone(InstallationBaseClass sender, InstallationStepEventArgs e) {
			Se.AlteTec.Event.BackgroundWorkerMessage bgWorkerMessage = new BackgroundWorkerMessage();
			bgWorkerMessage.Message = e.Message;
			bgWorkerMessage.Title = e.Title;
			bgWorkerMessage.Success = e.Success;
			if (e is AdvancedInstallationStepEventArgs) {
				bgWorkerMessage = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}
			else {
				bgWorkerMessage.MessageType = MessageTypes.Done;
			}
			BGWorker.SendMessage(bgWorkerMessage);
		}

		private void InstallerClass_installationStepStarted(InstallationBaseClass sender, InstallationStepEventArgs e) {
			Se.AlteTec.Event.BackgroundWorkerMessage bgWorkerMessage = new BackgroundWorkerMessage();
			bgWorkerMessage.Message = e.Message;
			bgWorkerMessage.Title = e.Title;
			bgWorkerMessage.Success = e.Success;
			bgWorkerMessage.MessageType = MessageTypes.Began;
			if (e is AdvancedInstallationStepEventArgs) {
				bgWorkerMessage = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}
			BGWorker.SendMessage(bgWorkerMessage);
		}

		/// <summary>
		/// Asks for confirmation unless installing finished or Cancel already confirmed. Once
		/// closing goes ahead, the per-user CustomDatabaseConnectionString value is deleted;
		/// passing false means a missing value does not throw, and any other error is ignored.
		/// </summary>
		private void Installation_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			if (!installationIsFinished && !ConfirmQuitApplication()) {
				e.Cancel = true;
			}
			else {
				try {
					Microsoft.Win32.RegistryKey key = Application.UserAppDataRegistry;
					if (key != null) {
						key.DeleteValue("CustomDatabaseConnectionString", false);
					}
				}
				catch {
				}
			}
		}

		private bool ConfirmQuitApplication() {
			return MessageBox.Show("Are you sure you want to end the installation.", "End installation?", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes;
		}

		/// <summary>
		/// Runs fourteen phases in a fixed order, from PreInstall to Cleanup, and stops after any
		/// phase that leaves a cancellation pending.
		/// </summary>
		private void DoWork(object sender, DoWorkEventArgs e) {
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.PreInstall);
			if (BGWorker.CancellationPending)
				return;
	
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.Install);
			if (BGWorker.CancellationPending)
				return;

			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.CreateConfig);
			if (BGWorker.CancellationPending)
				return;
	
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.WriteConfig);
			if (BGWorker.CancellationPending)
				return;
	
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.OnInstall);
			if (BGWorker.CancellationPending)
				return;
	
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.DatabaseExecute);
			if (BGWorker.CancellationPending)
				return;
	
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.CalculateSecurity);
			if (BGWorker.CancellationPending)
				return;
	
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.SetSecuritySettings);
			if (BGWorker.CancellationPending)
				return;		
				

			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.GUIChanges);
			if (BGWorker.CancellationPending)
				return;

		
			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.CopyFiles);
			if (BGWorker.CancellationPending)
				return;

			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.CreateFolder);
			if (BGWorker.CancellationPending)
				return;

			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.PostInstall);
			if (BGWorker.CancellationPending)
				return;

			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.Commit);
			if (BGWorker.CancellationPending)
				return;

			this.PerformInstallationProcedureSteps(InstallationProcedureSteps.Cleanup);
			if (BGWorker.CancellationPending)
				return;
		}

		/// <summary>
		/// Messages that are not a BackgroundWorkerMessage are ignored. Done, Warning and Error
		/// append text to the last list line, so they expect an earlier Began line. For example,
		/// '&lt;time&gt; - Copy files' becomes '&lt;time&gt; - Copy files - OK' when Done arrives
		/// with a null message and Success set to true.
		/// </summary>
		private void WorkerMessage(object sender, MessageEventArgs message) {
			
			Se.AlteTec.Event.BackgroundWorkerMessage bgWorkerMsg = message as Se.AlteTec.Event.BackgroundWorkerMessage;
			if (bgWorkerMsg != null) {
				switch (bgWorkerMsg.MessageType) {
				case Se.AlteTec.Event.MessageTypes.StatusChanged:
					this.ProgressBar.Value = bgWorkerMsg.ProgressCurrentValue;
					if (message.Message != null)
						this.ProgressLabel.Text = message.Message;
					break;
				case Se.AlteTec.Event.MessageTypes.Reset:
					this.ProgressBar.Value = 0;
					this.ProgressBar.Maximum = bgWorkerMsg.ProgressMaxValue;
					if (message.Message != null)
						this.ProgressLabel.Text = message.Message;
					break;
				case Se.AlteTec.Event.MessageTypes.Info:
					this.ProgressLabel.Text = message.Message;
					break;
				case Se.AlteTec.Event.MessageTypes.Done:
					this.ProgressListBox.Items[this.ProgressListBox.Items.Count-1] += " - " + (message.Message != null ? message.Message : (bgWorkerMsg.Success ? "OK" : "Error"));
					this.ProgressListBox.Update();
					break;
				case Se.AlteTec.Event.MessageTypes.Warning:
					this.ProgressListBox.Items[this.ProgressListBox.Items.Count-1] += " - " + (message.Message != null ? message.Message : "Error");
					// Warning shows an error box and then requests cancellation, so DoWork stops
					// after the current call. Error only shows the box, and installing continues.
					System.Windows.Forms.MessageBox.Show(this, message.Message, bgWorkerMsg.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					this.BGWorker.CancelAsync();
					break;					
				case Se.AlteTec.Event.MessageTypes.Error:
					this.ProgressListBox.Items[this.ProgressListBox.Items.Count-1] += " - " + (message.Message != null ? message.Message : "Error");
					System.Windows.Forms.MessageBox.Show(message.Message, bgWorkerMsg.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					break;					

				case Se.AlteTec.Event.MessageTypes.Began:
					int index = this.ProgressListBox.Items.Add(DateTime.Now + " - " +	bgWorkerMsg.Title);
					this.ProgressListBox.Update();
					this.ProgressListBox.SelectedIndex = index;
					break;
				case MessageTypes.AGOUT:
					// No is the default button; choosing it logs the abort and cancels the run.
					if (MessageBox.Show(this, message.Message, bgWorkerMsg.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No) {
						this.ProgressListBox.Items.Add(DateTime.Now + " - " + "Installation aborted");
						this.BGWorker.CancelAsync();
					}
					break;
				case Se.AlteTec.Event.MessageTypes.QuestionAsked:
					MessageBox.Show(message.Message, bgWorkerMsg.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
					break;

				}
			}
		}


		private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e) {
		}

		/// <summary>
		/// When picking the message, an error from DoWork takes precedence over cancellation.
		/// </summary>
		private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {

			this.Cursor = Cursors.Arrow;
			string caption = "Installation finished!", text = caption;
			MessageBoxIcon icon = MessageBoxIcon.Information;
			if (e.Error != null) {
				caption = "Installation failed!";
				text = "Installation failed: " + e.Error.Message;
				icon = MessageBoxIcon.Error;
			}
			else if (BGWorker.CancellationPending) {
				caption = text = "Installation aborted!";
				icon = MessageBoxIcon.Warning;
			}
			MessageBox.Show(text, caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			BGWorker.Dispose();

		}

		private void BGWorker_Question(object sender, QuestionArgs e) {
			e.ShowMessageBox(this);
			
		}


		/// <summary>
		/// Leaves both step fields null with installationIsFinished set, so the next press of the
		/// Close-labelled button reaches the branch that closes the form. Exceptions here are
		/// swallowed.
		/// </summary>
		void BGWorker_Disposed(object sender, EventArgs e) {

			try {
				this.installationIsFinished = true;
				_lastStep = null;
				_currentStep = null;
				NextButton.Text = "Close";
				this.ProgressPanel.Enabled = true;
				this.NextButton.Enabled = true;
				this.ProgressListBox.Enabled = true;
				this.ProgressListBox.ScrollAlwaysVisible = true;
			}
			catch {
			}
		}

		private void Installation_Closed(object sender, System.EventArgs e) {
		 
		}

	}

}
