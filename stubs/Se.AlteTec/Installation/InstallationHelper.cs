// Stand-in for the maker's shared library Se.AlteTec: what the installer's form, pages and plug-ins share.
using System.Collections;
using System.Windows.Forms;
using Se.AlteTec.DirectoryServices.IIs;

namespace Se.AlteTec.Installation
{
	public delegate void PerformInstallationProcedureStepsHandler(InstallationProcedureSteps step);

	public delegate void SetCurrentStepHandler(IInstallationWizardStep step);

	/// <summary>The installer's shared state: the chosen site and folder, its web.config and the form's handlers.</summary>
	public class InstallationHelper
	{
		public static PerformInstallationProcedureStepsHandler PerformInstallationProcedureStepsHandler;

		public static SetCurrentStepHandler SetCurrentStepHandler;

		/// <summary>The control that takes the focus, the form's Next button.</summary>
		public static Control DefaultControl;

		/// <summary>The registered installer plug-ins (InstallationBaseClass).</summary>
		public static readonly ArrayList InstallationClasses = new ArrayList();

		public static IIsWebServer SelectedWebServer;

		private static IIsWebFolder _selectedWebFolder;
		private static WebConfigurationUtil _webConfigurationUtil;

		/// <summary>The folder to install into; choosing another one drops the loaded web.config.</summary>
		public static IIsWebFolder SelectedWebFolder
		{
			get { return _selectedWebFolder; }
			set
			{
				_selectedWebFolder = value;
				_webConfigurationUtil = null;
			}
		}

		/// <summary>The web.config of the selected folder, read when first used.</summary>
		public static WebConfigurationUtil WebConfigurationUtil
		{
			get
			{
				if (_webConfigurationUtil == null)
				{
					_webConfigurationUtil = new WebConfigurationUtil(SelectedWebFolder.PhysicalPath);
				}
				return _webConfigurationUtil;
			}
		}

		public static void PerformInstallationProcedureSteps(InstallationProcedureSteps step)
		{
			PerformInstallationProcedureStepsHandler(step);
		}

		public static void SetCurrentStep(IInstallationWizardStep step)
		{
			SetCurrentStepHandler(step);
		}

		/// <summary>
		/// Replaces {PhysicalPath} and {VirtualPath} with those of the selected folder.
		/// </summary>
		public static string ExpandVariables(string value)
		{
			return value.Replace("{PhysicalPath}", SelectedWebFolder.PhysicalPath).Replace("{VirtualPath}", SelectedWebFolder.VirtualPath);
		}
	}
}
