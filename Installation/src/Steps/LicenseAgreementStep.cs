#if NET || MONO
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
	/// LicenseAgreementStep.
	/// </summary>
	public class LicenseAgreementStep : IInstallationWizardStep
	{
		private SelectWebSiteControl _nextStep;
		private IInstallationWizardStep _previousStep;
		private LicenseAgreementControl _control;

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
			get { return "Read License agreement"; }
		}

		public string Message
		{
			get { return null; }
		}

		public string Message2
		{
			get { return null; }
		}

		public Control Control
		{
			get { return _control; }
		}
		
		public string SummaryText
		{
			get { return null; }
		}

		public LicenseAgreementStep()
		{
			_control = new LicenseAgreementControl();
			_control.LicenseAgreement = ConfigurationFactory.Current.LicenseMessage;
			_nextStep = new SelectWebSiteControl();
			_nextStep.PreviousStep = this;
		}

		public bool NextStepRequested()
		{
			return true;
		}

		public bool PreviousStepRequested()
		{
			return true;
		}

		public bool PerformInstallationAction()
		{
			return true;
		}

		public void Activated()
		{
			_control.Activated();
		}

		public void PerformInstallationStep(InstallationProcedureSteps step, BackgroundWorker worker)
		{
			// No action
		}
	}
}
#endif
