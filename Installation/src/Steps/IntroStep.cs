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
	/// IntroStep.
	/// </summary>
	public class IntroStep : IInstallationWizardStep
	{
		private LicenseAgreementStep _nextStep;
		private IntroControl _control;

		public IInstallationWizardStep NextStep
		{
			get { return _nextStep; }
			set { /* Read-only */ }
		}

		public IInstallationWizardStep PreviousStep
		{
			get { return null; }
			set { /* Read-only */ }
		}

		public string Heading
		{
			get { return ConfigurationFactory.Current.InstallProcedure_Welcome_TitleRow_1; }
		}

		public string Message
		{
			get { return string.Empty; }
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

		public IntroStep()
		{
			_control = new IntroControl();
			_control.GreetingMessage = ConfigurationFactory.Current.GreetingMessage;

			_nextStep = new LicenseAgreementStep();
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
