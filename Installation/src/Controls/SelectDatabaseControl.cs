/*
 * Collects a SQL server and a database name as one step of the installation wizard. SummaryText
 * and ConnectionString both read the trimmed text of the two boxes. NextStepRequested throws an
 * ErrorMessageException unless both boxes hold text, and otherwise stores ConnectionString in the
 * user's application registry key before accepting the step. This step names no next step, and
 * PerformInstallationStep does nothing.
 */
using System.Windows.Forms;
using Se.AlteTec;
using Se.AlteTec.Installation;

namespace Installation.Controls
{
	/// <summary>
	/// Wizard page where the user names the SQL server and the database of the image bank. Next
	/// keeps the connection string in the user's registry value CustomDatabaseConnectionString,
	/// which the form clears when it closes.
	/// </summary>
	public class SelectDatabaseControl : System.Windows.Forms.UserControl, IInstallationWizardStep
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_server;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_database;
		private IInstallationWizardStep _previousStep;

		public IInstallationWizardStep NextStep
		{
			// Always null, so this page names no following step; the setter ignores any value.
			get { return null; }
			set { /* Read-only */ }
		}

		public IInstallationWizardStep PreviousStep
		{
			get { return _previousStep; }
			set { _previousStep = value; }
		}

		public string Heading
		{
			get { return "Select database"; }
		}

		public string Message
		{
			get { return "Select the SQL server where you want to store QuasaRo."; }
		}

		public string Message2
		{
			get { return "Choose an existing database or enter a name for a new database."; }
		}

		public string SummaryText
		{
			get { return "SQL server: " + tb_server.Text.Trim() + "\nDatabase: " + tb_database.Text.Trim(); }
		}

		public Control Control
		{
			get { return this; }
		}

		/// <summary>The connection string of the chosen server and database, with Windows authentication.</summary>
		public string ConnectionString
		{
			// Trim drops surrounding spaces: server " db01 " and database "Images" give Data
			// Source=db01;Initial Catalog=Images;Integrated Security=SSPI.
			get { return "Data Source=" + tb_server.Text.Trim() + ";Initial Catalog=" + tb_database.Text.Trim() + ";Integrated Security=SSPI"; }
		}

		public SelectDatabaseControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tb_server = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tb_database = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "SQL server:";
			// 
			// tb_server
			// 
			this.tb_server.Location = new System.Drawing.Point(96, 0);
			this.tb_server.Name = "tb_server";
			this.tb_server.Size = new System.Drawing.Size(288, 20);
			this.tb_server.TabIndex = 1;
			this.tb_server.Text = "localhost";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Database:";
			// 
			// tb_database
			// 
			this.tb_database.Location = new System.Drawing.Point(96, 32);
			this.tb_database.Name = "tb_database";
			this.tb_database.Size = new System.Drawing.Size(288, 20);
			this.tb_database.TabIndex = 3;
			// 
			// SelectDatabaseControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tb_server);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tb_database);
			this.Name = "SelectDatabaseControl";
			this.Size = new System.Drawing.Size(384, 64);
			this.ResumeLayout(false);
		}

		/// <summary>Both names are needed; the connection string is then kept for the installation.</summary>
		public bool NextStepRequested()
		{
			if (tb_server.Text.Trim().Length == 0 || tb_database.Text.Trim().Length == 0)
			{
				throw new ErrorMessageException("Select database", "Enter the SQL server and the name of the database.", MessageBoxIcon.Information);
			}
			// Written only after the check above passes, so an empty name never reaches the
			// registry; returning true accepts the step.
			Application.UserAppDataRegistry.SetValue("CustomDatabaseConnectionString", ConnectionString);
			return true;
		}

		public bool PreviousStepRequested()
		{
			return true;
		}

		public void Activated()
		{
			tb_server.Focus();
		}

		/// <summary>
		/// Left empty: this page only gathers input and does no work during installation steps.
		/// </summary>
		public void PerformInstallationStep(InstallationProcedureSteps step, Se.AlteTec.Threading.BackgroundWorker worker)
		{
		}
	}
}
