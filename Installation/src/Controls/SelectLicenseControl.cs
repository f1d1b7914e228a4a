using System.IO;
using System.Windows.Forms;
using Se.AlteTec;

namespace Installation.Controls
{
	/// <summary>
	/// Wizard page content where the user picks a licence file, or leaves it empty to skip.
	/// </summary>
	public class SelectLicenseControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_licenseFile;
		private System.Windows.Forms.Button bu_browseLicenseFile;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;

		/// <summary>The chosen file, "" when none.</summary>
		public string SelectedLicenseFile
		{
			get
			{
				// Trimmed, so a name of only spaces counts as no file and skips the licence.
				return tb_licenseFile.Text.Trim();
			}
		}

		public SelectLicenseControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tb_licenseFile = new System.Windows.Forms.TextBox();
			this.bu_browseLicenseFile = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "License file:";
			// 
			// tb_licenseFile
			// 
			this.tb_licenseFile.Location = new System.Drawing.Point(0, 16);
			this.tb_licenseFile.Name = "tb_licenseFile";
			this.tb_licenseFile.Size = new System.Drawing.Size(288, 20);
			this.tb_licenseFile.TabIndex = 1;
			// 
			// bu_browseLicenseFile
			// 
			this.bu_browseLicenseFile.Location = new System.Drawing.Point(296, 16);
			this.bu_browseLicenseFile.Name = "bu_browseLicenseFile";
			this.bu_browseLicenseFile.Size = new System.Drawing.Size(88, 23);
			this.bu_browseLicenseFile.TabIndex = 2;
			this.bu_browseLicenseFile.Text = "Browse...";
			this.bu_browseLicenseFile.Click += new System.EventHandler(this.bu_browseLicenseFile_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "License files (*.config;*.xml)|*.config;*.xml|All files (*.*)|*.*";
			this.openFileDialog1.Title = "Select your license file";
			// 
			// SelectLicenseControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tb_licenseFile);
			this.Controls.Add(this.bu_browseLicenseFile);
			this.Name = "SelectLicenseControl";
			this.Size = new System.Drawing.Size(384, 64);
			this.ResumeLayout(false);
		}

		/// <summary>Throws when a file is named that does not exist; an empty name skips the licence.</summary>
		public void ValidateInput()
		{
			// Only existence is checked; the file's content is not read here.
			if (SelectedLicenseFile.Length > 0 && !File.Exists(SelectedLicenseFile))
			{
				throw new ErrorMessageException("License file not found", "The license file " + SelectedLicenseFile + " does not exist.", MessageBoxIcon.Information);
			}
		}

		public void Activated()
		{
			tb_licenseFile.Focus();
		}

		private void bu_browseLicenseFile_Click(object sender, System.EventArgs e)
		{
			// The text changes only on OK; Cancel keeps whatever was typed before.
			if (DialogResult.OK == openFileDialog1.ShowDialog(FindForm()))
				tb_licenseFile.Text = openFileDialog1.FileName;
		}
	}
}
