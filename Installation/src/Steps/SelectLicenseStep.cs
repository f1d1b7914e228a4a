#if NET || MONO
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

using Installation.Controls;
using Installation.Configuration;

using Se.AlteTec.Event;
using Se.AlteTec.Threading;

using Se.AlteTec.Installation;
using Se.AlteTec.License;

namespace Installation.Steps
{
	/// <summary>
	/// SelectLicenseStep.
	/// </summary>
	public class SelectLicenseStep : IInstallationWizardStep
	{
		private IInstallationWizardStep _nextStep = null;
		private IInstallationWizardStep _previousStep;

		private SelectLicenseControl _control;

		public IInstallationWizardStep NextStep
		{
			get { return _nextStep; }
			set { /* Read-only */ }
		}

		public IInstallationWizardStep PreviousStep
		{
			get { return _previousStep; }
			set { _previousStep = value; }
		}

		public string Heading
		{
			get { return "Select your license file"; }
		}

		public string Message
		{
			get { return "You can skip this step if you already have installed a valid license."; }
		}

		public string Message2
		{
			get { return null; }
		}

		public string SummaryText
		{
			get 
			{ 
				if(_control.SelectedLicenseFile.Length == 0)
				{
					return null;
				}

				return "License file: " + _control.SelectedLicenseFile;
			}
		}

		public Control Control
		{
			get { return _control; }
		}
		
		public SelectLicenseStep()
		{
			_control = new SelectLicenseControl();

			if(ConfigurationFactory.Current.InstallSettings_SelectCustomDatabase)
			{
				_nextStep = new SelectDatabaseControl();
			}
			if(NextStep != null)
			{
				NextStep.PreviousStep = this;
			}
		}

		public bool NextStepRequested()
		{
			_control.ValidateInput();

			return true;
		}

		public bool PreviousStepRequested()
		{
			return true;
		}

		public void Activated()
		{
			_control.Activated();
		}

		public void PerformInstallationStep(InstallationProcedureSteps step, BackgroundWorker worker)
		{
			switch(step)
			{
					// Merge the license files
				case InstallationProcedureSteps.MergeLicenses:
					if(
						ConfigurationFactory.Current.InstallSettings_PromptForLicenseFile &&
						(_control.SelectedLicenseFile.Length > 0)
						)
					{
						BackgroundWorkerMessage message = new BackgroundWorkerMessage();
						message.Title = "Merging license file";
						message.Success = true;
						message.MessageType = MessageTypes.Success;
						worker.SendMessage(message);

						try
						{
							LicenseFile licenseFile = LicenseFile.GetFromXmlFile(_control.SelectedLicenseFile);
							LicenseData license = licenseFile[ConfigurationFactory.Current.License_ProductName];
							license.ValidateSignature(LicenseRuntime.DefaultPublicKey);

							LicenseFile mergedLicenseFile;

							if (File.Exists(InstallationHelper.SelectedWebFolder.PhysicalPath + "\\beldaviaLicense.config"))
							{
								mergedLicenseFile = LicenseFile.GetFromXmlFile(InstallationHelper.SelectedWebFolder.PhysicalPath + "\\beldaviaLicense.config");
							}
							else if (File.Exists(InstallationHelper.SelectedWebFolder.PhysicalPath + "\\beldaviaLicense.xml"))
							{
								mergedLicenseFile = LicenseFile.GetFromXmlFile(InstallationHelper.SelectedWebFolder.PhysicalPath + "\\beldaviaLicense.xml");
							}
							else
							{
								mergedLicenseFile = new LicenseFile();
							}

							mergedLicenseFile.SetLicense(license);

							mergedLicenseFile.SaveToXmlFile(InstallationHelper.SelectedWebFolder.PhysicalPath + "\\beldaviaLicense.config");

							message.MessageType = MessageTypes.Verbose;
							worker.SendMessage(message);
						}
						catch (System.Exception ex)
						{
							message.MessageType = MessageTypes.Warning;
							message.Message = "Error(6): " + ex.Message + "\n\n" + ex.StackTrace;
							message.Success = false;
							worker.SendMessage(message);
						}
					}
					break;
			}
		}
	}
}
#endif
