// Stand-in for the maker's shared library Se.AlteTec: an installer plug-in for one package.
using System;
using Se.AlteTec.DirectoryServices.IIs;
using Se.AlteTec.Event;

namespace Se.AlteTec.Installation
{
	public delegate void InstallationStepEventHandler(InstallationBaseClass sender, InstallationStepEventArgs e);

	public class InstallationStepEventArgs : EventArgs
	{
		public string Message { get; set; }

		public string Title { get; set; }

		public bool Success { get; set; }
	}

	/// <summary>Step event args that carry the whole worker message to send.</summary>
	public class AdvancedInstallationStepEventArgs : InstallationStepEventArgs
	{
		public BackgroundWorkerMessage BackgroundWorkerMessage { get; set; }
	}

	/// <summary>
	/// An installer plug-in registered in InstallationHelper.InstallationClasses. By default it keeps
	/// every web site and folder, accepts any choice and does nothing in a phase.
	/// </summary>
	public class InstallationBaseClass
	{
		public event InstallationStepEventHandler ErrorOccuredInInstallation;
		public event InstallationStepEventHandler InstallationStepDone;
		public event InstallationStepEventHandler InstallationStepStarted;
		public event InstallationStepEventHandler InstallationProgressMessage;

		public virtual void PerformInstallationStep(InstallationProcedureSteps step)
		{
		}

		public virtual IIsWebServer[] FilterWebServers(IIsWebServer[] servers)
		{
			return servers;
		}

		public virtual IIsWebFolder[] FilterWebFolders(IIsWebFolder[] folders)
		{
			return folders;
		}

		/// <summary>Throws when the plug-in cannot be installed into this site and folder.</summary>
		public virtual void ValidateSelectedWebServer(IIsWebServer server, IIsWebFolder folder)
		{
		}
	}
}
