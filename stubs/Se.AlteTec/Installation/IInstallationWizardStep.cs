// Stand-in for the maker's shared library Se.AlteTec: a page of the installation wizard.
using System.Windows.Forms;
using Se.AlteTec.Threading;

namespace Se.AlteTec.Installation
{
	/// <summary>A wizard page and its part in the installation phases.</summary>
	public interface IInstallationWizardStep
	{
		IInstallationWizardStep NextStep { get; set; }

		IInstallationWizardStep PreviousStep { get; set; }

		string Heading { get; }

		string Message { get; }

		string Message2 { get; }

		Control Control { get; }

		/// <summary>Lines for the "Ready to install" page, separated by \n; null for none.</summary>
		string SummaryText { get; }

		/// <summary>False, or an exception, keeps the user on the page.</summary>
		bool NextStepRequested();

		bool PreviousStepRequested();

		void Activated();

		void PerformInstallationStep(InstallationProcedureSteps step, BackgroundWorker worker);
	}
}
