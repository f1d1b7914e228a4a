/*
 * Wizard step that collects a description, a folder and an optional hostname, then creates the web
 * site when the user moves forward. Activated clears the boxes, and Browse fills the path box from
 * a folder dialog. NextStepRequested makes sure the folder exists and creates the site through
 * SelectWebSiteControl.WebService. It keeps the returned server in CreatedServer for later steps
 * to read, and reports failures by throwing ApplicationException.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using Se.AlteTec.DirectoryServices.IIs;
using Se.AlteTec.Installation;
using Se.AlteTec.IO;

namespace Installation.Controls 
{
	public class CreateNewWebSiteControl : System.Windows.Forms.UserControl, IInstallationWizardStep
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_description;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_path;
		private System.Windows.Forms.Button bu_browsePath;
		private System.Windows.Forms.TextBox tb_hostname;
		private System.Windows.Forms.Label label3;
		private IInstallationWizardStep _nextStep;
		private IInstallationWizardStep _previousStep;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		/// <summary>
		/// Stays null until NextStepRequested succeeds, and each later successful call replaces it.
		/// </summary>
		private IIsWebServer _createdServer;
		public IInstallationWizardStep NextStep
		{
			get
			{ 
				return _nextStep;
			}
			set
			{
				_nextStep = value;
			}
		}
		
		public IInstallationWizardStep PreviousStep
		{
			get
			{
				return _previousStep;
			}
			set
			{
				_previousStep = value;
			}
		}
		
		public string Heading
		{
			get
			{
				return "Create a new Website";
			}
		}
		
		public string Message
		{
			get
			{
				return "Enter the description and physical path of the new website";
			}
		}

		public string Message2
		{
			get
			{
				return "Hostname is optional";
			}
		}
		public string SummaryText
		{
			get
			{
				return null;
			}
		}
		public Control Control
		{
			get
			{
				return this;
			}
		}

		public IIsWebServer CreatedServer
		{
			get
			{
				return _createdServer;
			}
			set
			{
				_createdServer = value;
			}
		}

		public CreateNewWebSiteControl() : this( null )
		{
		}

		private System.ComponentModel.Container components = null;

		public CreateNewWebSiteControl(System.ComponentModel.IContainer container)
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

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tb_description = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tb_path = new System.Windows.Forms.TextBox();
			this.bu_browsePath = new System.Windows.Forms.Button();
			this.tb_hostname = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Description";
			// 
			// tb_description
			// 
			this.tb_description.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tb_description.Location = new System.Drawing.Point(112, 0);
			this.tb_description.Name = "tb_description";
			this.tb_description.Size = new System.Drawing.Size(272, 20);
			this.tb_description.TabIndex = 1;
			this.tb_description.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Path";
			// 
			// tb_path
			// 
			this.tb_path.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tb_path.Location = new System.Drawing.Point(112, 24);
			this.tb_path.Name = "tb_path";
			this.tb_path.Size = new System.Drawing.Size(192, 20);
			this.tb_path.TabIndex = 7;
			this.tb_path.Text = "";
			// 
			// bu_browsePath
			// 
			this.bu_browsePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bu_browsePath.Location = new System.Drawing.Point(309, 24);
			this.bu_browsePath.Name = "bu_browsePath";
			this.bu_browsePath.TabIndex = 8;
			this.bu_browsePath.Text = "Browse...";
			this.bu_browsePath.Click += new System.EventHandler(this.bu_browsePath_Click);
			// 
			// tb_hostname
			// 
			this.tb_hostname.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tb_hostname.Location = new System.Drawing.Point(112, 48);
			this.tb_hostname.Name = "tb_hostname";
			this.tb_hostname.Size = new System.Drawing.Size(272, 20);
			this.tb_hostname.TabIndex = 9;
			this.tb_hostname.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(112, 23);
			this.label3.TabIndex = 10;
			this.label3.Text = "Hostname (optional)";
			// 
			// folderBrowserDialog1
			// 
			this.folderBrowserDialog1.Description = "Select root folder for new website";
			this.folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.MyComputer;
			// 
			// CreateNewWebSiteControl
			// 
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tb_hostname);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tb_path);
			this.Controls.Add(this.bu_browsePath);
			this.Controls.Add(this.tb_description);
			this.Controls.Add(this.label1);
			this.Name = "CreateNewWebSiteControl";
			this.Size = new System.Drawing.Size(384, 184);
			this.ResumeLayout(false);
		}
		public bool NextStepRequested()
		{
			string siteName=tb_description.Text;
			string physicalPath=tb_path.Text;
			// Only the hostname is trimmed, so whitespace-only input becomes empty; the
			// description and path are used as typed.
			string hostname=tb_hostname.Text.Trim();
			// An empty path box makes the DirectoryInfo constructor throw ArgumentException before
			// any check below runs.
			DirectoryInfo physicalDirectory=new DirectoryInfo(physicalPath);
			if( physicalDirectory == null )
				throw new ApplicationException( string.Format( "Illegal path {0}", physicalPath ) );
			if( !physicalDirectory.Exists )
				IOUtil.CreateDirectoryRecursive( physicalDirectory );
			// DirectoryInfo caches its state after the first Exists read, so without Refresh the
			// next check would still see a just-created folder as missing.
			physicalDirectory.Refresh();
			if( !physicalDirectory.Exists )
				throw new ApplicationException( string.Format( "Directory {0} doesn't exists", physicalDirectory.FullName ) );
			
			// The binding listens on every local address at port 80, with the trimmed hostname as
			// its third part.
			ServerBinding defaultBinding=new ServerBinding( IPAddress.Any, 80, hostname );
			_createdServer=SelectWebSiteControl.WebService.CreateNewSite( siteName, defaultBinding, physicalDirectory.FullName );
			if( _createdServer == null )
				throw new ApplicationException( string.Format( "Error creating website {0} in folder {1} with hostname {2}", siteName, physicalDirectory.FullName, hostname ) );

			// Each failure above throws, so a true result means the site was created.
			return true;
		}
		public bool PreviousStepRequested()
		{
			return true;
		}
		public void Activated()
		{
			tb_description.Text="";
			tb_hostname.Text="";
			tb_path.Text="";
			tb_description.Focus();
		}
		public void PerformInstallationStep( InstallationProcedureSteps step, Se.AlteTec.Threading.BackgroundWorker worker )
		{
		}

		private void bu_browsePath_Click(object sender, System.EventArgs e)
		{
			// Seeding SelectedPath opens the dialog at the typed folder; an empty box keeps the
			// dialog's previous selection.
			if( tb_path.Text.Length > 0 )
				folderBrowserDialog1.SelectedPath=tb_path.Text;
			// Cancelling leaves the path box unchanged.
			if( DialogResult.OK == folderBrowserDialog1.ShowDialog( FindForm() ) )
				tb_path.Text=folderBrowserDialog1.SelectedPath;
		}
	}
}
