/*
 * A wizard step that lets the user pick a local IIS web site and an optional virtual folder, then
 * performs the install work for that choice. The constructor starts a background thread that loads
 * and filters the server list into the shared _servers field. Activated waits for that thread to
 * clear its own field, binds the servers to the site combo, and a selection change there refills
 * the folder combo. NextStepRequested validates the choice, publishes it to InstallationHelper and
 * runs the procedure steps. PerformInstallationStep handles individual named steps and reports
 * progress through the worker it is given.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Se.AlteTec;
using Se.AlteTec.Installation ;

using Installation.Configuration ;
using Se.AlteTec.DirectoryServices.IIs;

namespace Installation.Controls
{
	/// <summary>
	/// Summary description for SelectWebSiteControl.
	/// </summary>
	public class SelectWebSiteControl : System.Windows.Forms.UserControl, IInstallationWizardStep
	{
		/// <summary>
		/// Chains with a null container, so the control is not registered with any container.
		/// </summary>
		public SelectWebSiteControl() : this( null )
		{
		}
		public SelectWebSiteControl( IContainer container )
		{
			if ( container != null )
			{
				container.Add( this );
			}

			// This call is required by the Win Form Designer.
			InitializeComponent();

			// Loading starts before the selection panel is ever shown, so the user first sees the
			// centred "Loading" group box.
			RefreshWebServers();
			bu_createNewSite.Visible = ConfigurationFactory.Current.AllowCreateNewWebSite;
			// At most one follow-up step is built, and the license step wins over the database
			// step. NextStep tests the same two settings in the same order, so it returns the
			// instance created here.
			if ( ConfigurationFactory.Current.InstallSettings_PromptForLicenseFile )
			{
				_selectLicenseStep = new global::Installation.Steps.SelectLicenseStep() ;
			}
			else if ( ConfigurationFactory.Current.InstallSettings_SelectCustomDatabase )
			{
				_selectDatabaseStep = new SelectDatabaseControl();
			}

			// Links the chosen follow-up step back to this one so the wizard can return here.
			if ( NextStep != null )
			{
				NextStep.PreviousStep = this ;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.ComboBox EPiServerVirtualComboBox;
		private System.Windows.Forms.ComboBox EPiServerURLComboBox;
		private System.Windows.Forms.Label Label11;
		private System.Windows.Forms.Label Label9;
		private System.Windows.Forms.Button bu_createNewSite;
		private System.Windows.Forms.GroupBox LoadingInfoGroupBox;
		private System.Windows.Forms.Label Label14;
		private System.Windows.Forms.Panel panel1;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.EPiServerVirtualComboBox = new System.Windows.Forms.ComboBox();
			this.EPiServerURLComboBox = new System.Windows.Forms.ComboBox();
			this.Label11 = new System.Windows.Forms.Label();
			this.Label9 = new System.Windows.Forms.Label();
			this.bu_createNewSite = new System.Windows.Forms.Button();
			this.LoadingInfoGroupBox = new System.Windows.Forms.GroupBox();
			this.Label14 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.LoadingInfoGroupBox.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// EPiServerVirtualComboBox
			// 
			this.EPiServerVirtualComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.EPiServerVirtualComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.EPiServerVirtualComboBox.Location = new System.Drawing.Point(104, 24);
			this.EPiServerVirtualComboBox.Name = "EPiServerVirtualComboBox";
			this.EPiServerVirtualComboBox.Size = new System.Drawing.Size(264, 21);
			this.EPiServerVirtualComboBox.TabIndex = 9;
			// 
			// EPiServerURLComboBox
			// 
			this.EPiServerURLComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.EPiServerURLComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.EPiServerURLComboBox.Location = new System.Drawing.Point(104, 0);
			this.EPiServerURLComboBox.Name = "EPiServerURLComboBox";
			this.EPiServerURLComboBox.Size = new System.Drawing.Size(264, 21);
			this.EPiServerURLComboBox.TabIndex = 8;
			this.EPiServerURLComboBox.SelectedIndexChanged += new System.EventHandler(this.EPiServerURLComboBox_SelectedIndexChanged);
			// 
			// Label11
			// 
			this.Label11.Location = new System.Drawing.Point(8, 26);
			this.Label11.Name = "Label11";
			this.Label11.Size = new System.Drawing.Size(80, 16);
			this.Label11.TabIndex = 10;
			this.Label11.Text = "Virtual Folder:";
			// 
			// Label9
			// 
			this.Label9.Location = new System.Drawing.Point(8, 2);
			this.Label9.Name = "Label9";
			this.Label9.Size = new System.Drawing.Size(80, 16);
			this.Label9.TabIndex = 7;
			this.Label9.Text = "Web Site:";
			// 
			// bu_createNewSite
			// 
			this.bu_createNewSite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bu_createNewSite.Location = new System.Drawing.Point(272, 56);
			this.bu_createNewSite.Name = "bu_createNewSite";
			this.bu_createNewSite.Size = new System.Drawing.Size(96, 23);
			this.bu_createNewSite.TabIndex = 11;
			this.bu_createNewSite.Text = "Create new site";
			this.bu_createNewSite.Click += new System.EventHandler(this.bu_createNewSite_Click);
			// 
			// LoadingInfoGroupBox
			// 
			this.LoadingInfoGroupBox.Controls.Add(this.Label14);
			this.LoadingInfoGroupBox.Location = new System.Drawing.Point(80, 96);
			this.LoadingInfoGroupBox.Name = "LoadingInfoGroupBox";
			this.LoadingInfoGroupBox.Size = new System.Drawing.Size(208, 64);
			this.LoadingInfoGroupBox.TabIndex = 13;
			this.LoadingInfoGroupBox.TabStop = false;
			this.LoadingInfoGroupBox.Visible = false;
			// 
			// Label14
			// 
			this.Label14.Location = new System.Drawing.Point(24, 24);
			this.Label14.Name = "Label14";
			this.Label14.Size = new System.Drawing.Size(160, 24);
			this.Label14.TabIndex = 1;
			this.Label14.Text = "Loading, please wait...";
			this.Label14.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.EPiServerVirtualComboBox);
			this.panel1.Controls.Add(this.EPiServerURLComboBox);
			this.panel1.Controls.Add(this.Label11);
			this.panel1.Controls.Add(this.Label9);
			this.panel1.Controls.Add(this.bu_createNewSite);
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(368, 80);
			this.panel1.TabIndex = 14;
			this.panel1.Visible = false;
			// 
			// SelectWebSiteControl
			// 
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.LoadingInfoGroupBox);
			this.Name = "SelectWebSiteControl";
			this.Size = new System.Drawing.Size(392, 176);
			this.LoadingInfoGroupBox.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	
		#region Web Properties

		internal static string ServerName
		{
			// The machine's own name, so the web service always targets the local IIS.
			get{ return System.Windows.Forms.SystemInformation.ComputerName ; }
		}

		internal static IIsWebService WebService 
		{
			get
			{
				// Created on first use and then kept in the static _webService field, which every
				// instance of this control shares.
				if ( _webService == null ) 
				{
					_webService = new IIsWebService( ServerName ) ;
				}

				return _webService ;
			}
		}

		/// <summary>
		/// Stays null until ValidateSelectedWebsite runs; it then holds either the site's root
		/// folder or the chosen subfolder.
		/// </summary>
		private IIsWebFolder _selectedWebFolder = null ;
		public IIsWebServer SelectedWebServer
		{
			get{ return _selectedWebServer ; }
		}

		public IIsWebFolder SelectedWebFolder
		{
			get{ return  _selectedWebFolder ; }
		}
		#endregion

		#region IWizardState Members

		public bool IsWebServersLoading
		{
			get
			{ 
				// True from the moment RefreshWebServers creates the thread until
				// PopulateWebServers clears the field at its end.
				return th_fillIISCombobox != null ;
			}
		}
		public IInstallationWizardStep NextStep
		{
			get
			{
				if ( ConfigurationFactory.Current.InstallSettings_PromptForLicenseFile )
				{
					return _selectLicenseStep;
				}
				else if ( ConfigurationFactory.Current.InstallSettings_SelectCustomDatabase )
				{
					return _selectDatabaseStep;
				}

				return null;
			}
			// Assignments are ignored; the next step depends only on configuration.
			set{}
		}


		private IInstallationWizardStep _previousStep = null ;
		public IInstallationWizardStep PreviousStep
		{
			get{ return _previousStep ;}
			set
			{ _previousStep = value ;	}
		}

		public string Heading
		{
			get
			{
				return ConfigurationFactory.Current.InstallProcedure_SelectWebServer_TitleRow_1 ;
			}
		}

		public string Message
		{
			get
			{
				return ConfigurationFactory.Current.InstallProcedure_SelectWebServer_TitleRow_2 ;
			}
		}

		public string Message2
		{
			get{ return null ; }
		}

		public Control Control
		{
			get{ return this ; }
		}

		Control currentControl = null ;
		IIsWebServer _selectedWebServer = null ;			
		private IIsWebServer[] _servers = null ;

		Thread th_fillIISCombobox = null ;			

		private CreateNewWebSiteControl _createNewSiteStep = null ;
		public string SummaryText
		{
			get
			{
				// Needs a prior successful ValidateSelectedWebsite; before that SelectedWebServer
				// is null and this line throws a NullReferenceException.
				string returnValue = "Selected web server: " + SelectedWebServer.ServerComment ; 

				// A reference comparison: the folder line is added only when the selected folder
				// is a different object from the root virtual directory.
				if ( SelectedWebFolder != SelectedWebServer.RootVirtualDir )
				{
					returnValue += "\nSelected web folder: " + SelectedWebFolder.Name ;
				}

				returnValue += "\nInstallation folder: " + SelectedWebFolder.PhysicalPath ;

				return returnValue ;
			}
		}
		#endregion


		/// <summary>
		/// Hides whichever control was shown last, then centres the new one using half the size
		/// difference. For this 392x176 control and the 208x64 group box, Top is (176-64)/2 = 56
		/// and Left is (392-208)/2 = 92.
		/// </summary>
		private void CenterAndShowControl( Control c )
		{
			if ( currentControl != null ) 
			{
				currentControl.Visible = false ;
			}

			c.Top = ( int ) ( ( this.Height - c.Height ) / 2.0 );
			c.Left = ( int ) ( ( this.Width - c.Width ) / 2.0 );
			currentControl = c ;

			c.Visible = true ;
			

		}
		

		/// <summary>
		/// Normally runs on the background thread. Each installation class may narrow the list in
		/// turn, with one class's output feeding the next. A class that throws is skipped and
		/// leaves the list as it was. If reading WebServers throws, _servers keeps its previous
		/// value, which is null on the first load.
		/// </summary>
		void PopulateWebServers()
		{
			
			try
			{
				_servers = WebService.WebServers ;
				foreach ( InstallationBaseClass ibc in InstallationHelper.InstallationClasses )
				{
					try
					{
						_servers = ibc.FilterWebServers( _servers ) ;
					}
					catch
					{
					}
				}
			}
			catch
			{
			}

			// Reached even after failures because every exception is swallowed. Clearing the field
			// is what ends the wait loop in Activated.
			th_fillIISCombobox = null ;
		}


		/// <summary>
		/// Runs on the UI thread when the site selection changes. Unlike server filtering, an
		/// exception from any folder filter aborts the whole fill, and the catch leaves the folder
		/// combo empty.
		/// </summary>
		private void FillServerVirtualCombo()
		{
			EPiServerVirtualComboBox.Text = "" ;
			try
			{
				if ( EPiServerURLComboBox.SelectedItem != null 
					&& EPiServerURLComboBox.SelectedItem is IIsWebServer  )
				{
					IIsWebServer webServer = ( IIsWebServer ) EPiServerURLComboBox.SelectedItem ;

					EPiServerVirtualComboBox.DisplayMember = "Name";
					IIsWebFolder[] webFolders = ( IIsWebFolder[] ) webServer.RootVirtualDir.WebFolders ;
					foreach ( Se.AlteTec.Installation.InstallationBaseClass ibc in Se.AlteTec.Installation.InstallationHelper.InstallationClasses ) 
					{
						webFolders = ( IIsWebFolder[] ) ibc.FilterWebFolders( webFolders ) ;
					}

					ArrayList newComboBoxSource = Se.AlteTec.Collections.NameObjectItem.CreateArrayList( webFolders , "Name" ) ;
					Se.AlteTec.Collections.NameObjectItem noi = new Se.AlteTec.Collections.NameObjectItem( "", null ) ;
					// A blank first entry with a null value lets the user choose no subfolder.
					// ValidateSelectedWebsite then falls back to the site's root folder.
					newComboBoxSource.Insert( 0, noi ) ;
					EPiServerVirtualComboBox.DataSource = newComboBoxSource ;
				}						
			}
			catch
			{
				EPiServerVirtualComboBox.DataSource = null ;
				EPiServerVirtualComboBox.Text = "" ;
			}
		}

		
			
		public void RefreshWebServers()
		{
			

			// Ensures only one loader thread exists at a time; a call made while loading does
			// nothing.
			if ( ! IsWebServersLoading ) 
			{
				// If we are not already loading servers.
				CenterAndShowControl( LoadingInfoGroupBox );

				th_fillIISCombobox = new Thread( new ThreadStart( this.PopulateWebServers ) ) ;
				th_fillIISCombobox.Start( );
			}
		}
		
		public void Activated() 
		{				
			// Polls every 100 ms and blocks the UI thread until the loader finishes.
			while ( IsWebServersLoading )
			{
				Thread.Sleep( 100 );
			}

			// Remembered so that rebinding the DataSource below does not lose the user's choice.
			IIsWebServer preValue = EPiServerURLComboBox.SelectedItem as IIsWebServer ;
			// A site created by the create-new-site step is appended to the end of the list and
			// becomes the selection. For example, with 3 servers a 4-slot array is built and the
			// new site goes into index 3. CreatedServer is then reset so a later activation does
			// not append it twice.
			if ( _createNewSiteStep != null  
				&& _createNewSiteStep.CreatedServer != null ) 
			{				
				int lengthValue = 0 ;
				if ( _servers != null ) lengthValue = _servers.Length ;
				IIsWebServer[] newValue = new IIsWebServer[lengthValue + 1] ;
				if ( _servers != null ) Array.Copy( _servers, 0, newValue, 0, _servers.Length ) ;
				newValue[newValue.Length-1] = _createNewSiteStep.CreatedServer ; 
				_servers = newValue ;
				preValue = _createNewSiteStep.CreatedServer ; 
				_createNewSiteStep.CreatedServer = null ;
			}

			// The warning appears only when creating a site is not allowed. When it is allowed, an
			// empty list is left so the user can create a new site.
			if ( ! ConfigurationFactory.Current.AllowCreateNewWebSite ) {
				if ( _servers == null || _servers.Length == 0 ) 
				{
					MessageBox.Show( "No suitable WebServers where found on the system. Please check documentation for minimum requirements." , "No suitable webservers found") ;
				}
			}
			EPiServerURLComboBox.DisplayMember = "ServerComment";
			
			// If binding throws, the servers are reloaded synchronously on the UI thread and bound
			// again. A second failure propagates to the caller.
			try 
			{
				EPiServerURLComboBox.DataSource = _servers ;
			}
			catch 
			{
				CenterAndShowControl( LoadingInfoGroupBox );
				PopulateWebServers( );
				EPiServerURLComboBox.DataSource = _servers ;								
			}
			EPiServerURLComboBox.SelectedItem = preValue;
			CenterAndShowControl( panel1 );
			
			EPiServerURLComboBox.Focus();

			

		}	

		#region Wizard Methods
		
		/// <summary>
		/// Throws ErrorMessageException when no site is chosen. The folder defaults to the root and
		/// is replaced only when the folder combo holds an item whose Value is a web folder. Every
		/// installation class must accept the pair, and the first rejection is wrapped. The chosen
		/// folder's physical path must also exist on disk.
		/// </summary>
		public void ValidateSelectedWebsite() 
		{
			if ( EPiServerURLComboBox.SelectedItem == null 
				|| ! ( EPiServerURLComboBox.SelectedItem is IIsWebServer ) ) 
			{
				throw new ErrorMessageException( "Select web site" , "You must select a web site.", MessageBoxIcon.Information ) ;
			}

			_selectedWebServer = ( IIsWebServer ) EPiServerURLComboBox.SelectedItem ;		
			
			_selectedWebFolder = SelectedWebServer.RootVirtualDir ;

			// When the folder combo has no DataSource, SelectedItem is null and the root folder is
			// kept.
			Se.AlteTec.Collections.NameObjectItem noi = (Se.AlteTec.Collections.NameObjectItem)EPiServerVirtualComboBox.SelectedItem ;
			if ( noi != null && noi.Value is Se.AlteTec.DirectoryServices.IIs.IIsWebFolder ) 
			{
				_selectedWebFolder = noi.Value as IIsWebFolder ;
			}

			try 
			{
				foreach ( InstallationBaseClass ibc in InstallationHelper.InstallationClasses ) 
				{
					ibc.ValidateSelectedWebServer( SelectedWebServer, SelectedWebFolder ) ;
				}
			}	
			catch ( Exception ex )
			{
				throw new ErrorMessageException( "Incompatiable WebServer", ex ) ;
			}


			if ( ! System.IO.Directory.Exists( SelectedWebFolder.PhysicalPath ) )
			{
				throw new ErrorMessageException( "Virtual path nonexistent", "The virtual path " + SelectedWebFolder.PhysicalPath + " does not exists." , MessageBoxIcon.Information ) ;
			}		
		}

		private global::Installation.Steps.SelectLicenseStep _selectLicenseStep = null ;
		private SelectDatabaseControl _selectDatabaseStep = null ;
		public bool NextStepRequested() 
		{

			// Runs before publishing, so a validation exception leaves InstallationHelper's
			// selection unchanged and the wizard stays on this step.
			ValidateSelectedWebsite() ;
			
			InstallationHelper.SelectedWebFolder = SelectedWebFolder ;
			InstallationHelper.SelectedWebServer = SelectedWebServer;
						
			// The Start procedure runs before All, and only after the selection has been published
			// to InstallationHelper.
			InstallationHelper.PerformInstallationProcedureSteps(  InstallationProcedureSteps.Start ) ;			
			InstallationHelper.PerformInstallationProcedureSteps( InstallationProcedureSteps.All ) ;						

			return true ;


		}

		public bool PreviousStepRequested() 
		{			 
			// Going back from this step is always allowed.
			return true ;
		}

		public void PerformInstallationStep( InstallationProcedureSteps step, Se.AlteTec.Threading.BackgroundWorker worker ) 
		{
			switch ( step )
			{	
				// This case also copies the product files: the copy block below runs after the
				// deletions unless cancellation is pending.
				case InstallationProcedureSteps.DeleteFiles :
				{
					if ( ConfigurationFactory.Current.DeleteItems != null 
						&& ConfigurationFactory.Current.DeleteItems.Length > 0 ) {
						Se.AlteTec.Event.BackgroundWorkerMessage bwMessage = new Se.AlteTec.Event.BackgroundWorkerMessage( ) ;
						bwMessage.Title = "Delete outdated files" ;
						bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Start ; 
						bwMessage.Success = true ;
						worker.SendMessage( bwMessage );

						foreach ( string file  in ConfigurationFactory.Current.DeleteItems ) 
						{
							string value = file ;
							if ( value != null ) 
							{
								try 
								{
									value = Se.AlteTec.Installation.InstallationHelper.ExpandVariables( value ) ;
									System.IO.FileInfo f = new System.IO.FileInfo( value ) ;
									if ( f.Exists )
									{
										// Clears attributes such as read-only first, because
										// FileInfo.Delete fails on a read-only file.
										f.Attributes = 0 ;
										f.Delete() ;
									}
								}
								catch ( Exception ex ) 
								{
									// One message object is reused, so after any failed delete
									// Success stays false and the final "Successfully" message is
									// skipped. The loop still goes on with the remaining files.
									bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Error ;
									bwMessage.Message = "Error deleting file " + value + ".\n" + ex.Message  + "\n\n" + ex.StackTrace ;
									bwMessage.Success = false ;
									worker.SendMessage( bwMessage ) ;
								}
							}
						}
						if ( bwMessage.Success )
						{
							bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Successfully ;
							worker.SendMessage( bwMessage );
						}
					}
					// Cancellation is checked only here, between deleting and copying.
					if ( worker.CancellationPending ) return ;

					{
						Se.AlteTec.Event.BackgroundWorkerMessage bwMessage = new Se.AlteTec.Event.BackgroundWorkerMessage( ) ;
						bwMessage.Title = "Copy files" ;
						bwMessage.Success = true;
						bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Start ; 
						worker.SendMessage( bwMessage );
						try 
						{
							ArrayList failedCopies = new ArrayList(); 
							// Copies the Files\www folder under the installer's startup path into
							// the selected folder's physical path. Paths that fail to copy are
							// collected in failedCopies rather than thrown.
							Se.AlteTec.IO.IOUtil.CopyDirectory( System.IO.Path.Combine( System.Windows.Forms.Application.StartupPath, "Files", "www" ) , InstallationHelper.SelectedWebFolder.PhysicalPath , true , true, failedCopies );
							if ( failedCopies.Count > 0 )
							{							
								// Turns the failures into one error, for example "2 files failed
								// to copy:" followed by each path on its own line.
								string errorMessage = failedCopies.Count.ToString() + " files failed to copy:" ;
								for ( int i = 0 ; i < failedCopies.Count ; i++ ) 
								{
									errorMessage += System.Environment.NewLine + (string) failedCopies[i] ;
								}
								throw new Exception( errorMessage );
							}
							bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Successfully ;
							worker.SendMessage( bwMessage );
						}
						catch ( Exception ex ) 
						{
							bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Error ;
							bwMessage.Message = "Error(2): " + ex.Message  + "\n\n" + ex.StackTrace ;
							bwMessage.Success = false ;
							worker.SendMessage( bwMessage ) ;
						}
					}
					break ;
				}
				
				case InstallationProcedureSteps.CreateFolders :
				{
					if ( ConfigurationFactory.Current.Folders != null && ConfigurationFactory.Current.Folders.Length > 0 ) 
					{
						Se.AlteTec.Event.BackgroundWorkerMessage bwMessage = new Se.AlteTec.Event.BackgroundWorkerMessage( ) ;
						bwMessage.Success = true;
						bwMessage.Title = "Creating folders" ;
						bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Start;
						worker.SendMessage( bwMessage );
						try 
						{
							// The first folder that fails to be created or given rights stops all
							// the remaining folders.
							foreach ( string newFolder in ConfigurationFactory.Current.Folders ) 
							{
								string newFolderExpanded = InstallationHelper.ExpandVariables( newFolder );

								Directory.CreateDirectory( newFolderExpanded ) ;								
								SetRightsForFolder( newFolderExpanded ) ;
							}
							bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Successfully ;
							worker.SendMessage( bwMessage );
						}
						catch ( Exception ex ) 
						{
							bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Error ;
							bwMessage.Message = "Error(3): " + ex.Message  + "\n\n" + ex.StackTrace ;
							bwMessage.Success = false ;
							worker.SendMessage( bwMessage ) ;
						}
						
					}
					break ;
				}
				
				case InstallationProcedureSteps.CreateVirtualDirectories :
				{
					// Unlike Folders and DeleteItems, this collection is not checked for null.
					if ( ConfigurationFactory.Current.VirtualDirectories.Count > 0 ) 
					{
						Se.AlteTec.Event.BackgroundWorkerMessage bwMessage = new Se.AlteTec.Event.BackgroundWorkerMessage( ) ;
						bwMessage.Title = "Create virtual directories" ;
						bwMessage.Success = true;

						bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Start;
						worker.SendMessage( bwMessage );

						try 
						{
							foreach ( VirtualDirectorySettings virtualDir in ConfigurationFactory.Current.VirtualDirectories ) 
							{
								//If overwrite or doesn't exist -> Create
								if ( virtualDir.Overwrite || ! InstallationHelper.SelectedWebServer.WebFolderExists( virtualDir.Name ) )
								{
									// Value is the physical directory after variable expansion,
									// while Name becomes the IIS folder name.
									string vd = InstallationHelper.ExpandVariables( virtualDir.Value ) ;								
									//Create folder if it doesn't exist
									Directory.CreateDirectory( vd ) ;
									SetRightsForFolder( vd ) ;

									//Create subfolders
									if ( virtualDir.SubFolders != null )
									{
										foreach ( string subfolder in virtualDir.SubFolders ) 
										{
											// Subfolders are joined to the expanded directory with
											// a forward slash.
											Directory.CreateDirectory( vd + "/" + subfolder ) ;
											SetRightsForFolder( vd + "/" + subfolder ) ;
										}
									}

									//Create virtual dir
									IIsWebFolder createdFolder = InstallationHelper.SelectedWebServer.CreateWebFolder( virtualDir.Name, vd ) ;

									//Create application
									if ( virtualDir.IsApplication )
									{
										// Only virtual directories flagged as applications get an
										// application, created in pooled mode.
										createdFolder.CreateApplication( ApplicationRunningMode.Pooled ) ;
									}
								}
							}
							bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Successfully ;
							worker.SendMessage( bwMessage );
						}
						catch ( Exception ex ) 
						{
							// The error title identifies the target site. With host h, server S,
							// id 1, port 80 and virtual path /app it reads "Create virtual
							// directories on h(S(1):80/app)".
							string hostName = "<No hostname set>";
							if ( InstallationHelper.SelectedWebServer.DefaultHostname != null ) 
							{
								hostName = InstallationHelper.SelectedWebServer.DefaultHostname ;
							}
							bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Error ;
							bwMessage.Title = "Create virtual directories on " + hostName + "(" 
								+ InstallationHelper.SelectedWebServer.IIsWebService.ServerName + "(" 
								+ InstallationHelper.SelectedWebServer.Id + "):" + InstallationHelper.SelectedWebServer.DefaultPort
								+ InstallationHelper.SelectedWebFolder.VirtualPath  + ")" ;
							bwMessage.Message = "Error(4): " + ex.Message  + "\n\n" + ex.StackTrace ;
							bwMessage.Success = false ;
							worker.SendMessage( bwMessage ) ;
						}
					}
					break ;
				}

				case InstallationProcedureSteps.ConfigureConfigFiles :
				{
					// Runs whether or not any web config element is configured.
					Se.AlteTec.Event.BackgroundWorkerMessage bwMessage = new Se.AlteTec.Event.BackgroundWorkerMessage( ) ;
					bwMessage.Success = true;
					bwMessage.Title = "Configure " + ConfigurationFactory.Current.ProductName ;
					bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Start;
					worker.SendMessage( bwMessage );

					try 
					{
						// Cancelling here returns after the Start message has been sent, with no
						// closing message.
						if ( worker.CancellationPending ) return ;
						System.Xml.XmlElement webConfigElem = ConfigurationFactory.Current.WebConfig ;

						if ( webConfigElem != null ) 
						{
							// Variables are expanded inside the element's inner XML before it is
							// merged into the web.config held by WebConfigurationUtil. Writing
							// that file happens separately in the SaveWebConfig step.
							string innerValue = webConfigElem.InnerXml ;
							innerValue = InstallationHelper.ExpandVariables( innerValue ) ;
							webConfigElem.InnerXml = innerValue ;
							//Merge with existing web.config
							InstallationHelper.WebConfigurationUtil.MergeXmlData( webConfigElem ) ;
						}
						
						bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Successfully ;
						bwMessage.Message = null ;
						bwMessage.Success = true;
						worker.SendMessage( bwMessage );
					}
					catch ( Exception ex ) 
					{
						bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Error ;
						bwMessage.Message = "Error(5): " + ex.Message  + "\n\n" + ex.StackTrace ;
						bwMessage.Success = false ;
						worker.SendMessage( bwMessage ) ;
					}
					break ;
				}

				case InstallationProcedureSteps.SaveWebConfig :
				{
					// Now we have to save the web.config
					try 
					{
						// Saves to the selected folder's physical path. This step sends a message
						// only when it fails.
						InstallationHelper.WebConfigurationUtil.SaveWebConfigToFile( InstallationHelper.SelectedWebFolder.PhysicalPath ) ;
					}
					catch ( Exception ex ) 
					{
						Se.AlteTec.Event.BackgroundWorkerMessage bwMessage = new Se.AlteTec.Event.BackgroundWorkerMessage( ) ;
						bwMessage.Title = "Saving web.config" ;
						bwMessage.MessageType = Se.AlteTec.Event.MessageTypes.Error ;
						bwMessage.Message = "Error(5): " + ex.Message  + "\n\n" + ex.StackTrace ;
						bwMessage.Success = false ;
						worker.SendMessage( bwMessage ) ;
					}
					break ;
				}

				// These steps need no work from this control.
				case InstallationProcedureSteps.Start :
				case InstallationProcedureSteps.End : 
				default : 
				{		
					break ;
				}
			}
		}


		/// <summary>
		/// Gives the web site's worker account (NETWORK SERVICE, the identity of the pooled worker
		/// process) modify rights on a folder, which the image bank writes into.
		/// </summary>
		private void SetRightsForFolder( string FolderName )
		{
			Microsoft.Win32.Security.SecurityUtil.AddModifyRightsForSidToFolder( "NETWORK SERVICE", FolderName );			
		}

		# endregion

		private static IIsWebService _webService = null ;

		/// <summary>
		/// Shows a wait cursor while the folder list is rebuilt; the finally block restores it even
		/// if the fill throws.
		/// </summary>
		private void EPiServerURLComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try 
			{				
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor ;
				FillServerVirtualCombo() ;
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default ;
			}
		}

		private void bu_createNewSite_Click(object sender, System.EventArgs e)
		{
			// A new create-site control is made on each click, with both its next and previous
			// steps pointing back here. Its CreatedServer is picked up by Activated when this step
			// is shown again.
			_createNewSiteStep = new CreateNewWebSiteControl() ;
			_createNewSiteStep.NextStep = this ;
			_createNewSiteStep.PreviousStep = this ;
			InstallationHelper.SetCurrentStep( _createNewSiteStep ) ;
		}
    
	}
}
