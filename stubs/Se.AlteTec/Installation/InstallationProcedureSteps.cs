// Stand-in for the maker's shared library Se.AlteTec: the phases of an installation.
namespace Se.AlteTec.Installation
{
	/// <summary>
	/// The phases the installer's worker runs, in its order, then the names its wizard steps handle.
	/// Each of these is joined to the worker phase it runs in, in an order in which each finds what
	/// the earlier ones made: files are copied before web.config is merged and saved, and the licence,
	/// whose refusal stops the rest, is merged last.
	/// </summary>
	public enum InstallationProcedureSteps
	{
		PreInstall,
		Install,
		CreateConfig,
		WriteConfig,
		OnInstall,
		DatabaseExecute,
		CalculateSecurity,
		SetSecuritySettings,
		GUIChanges,
		CopyFiles,
		CreateFolder,
		PostInstall,
		Commit,
		Cleanup,
		Start,
		All,
		End,
		DeleteFiles = PreInstall,
		CreateVirtualDirectories = Install,
		ConfigureConfigFiles = CreateConfig,
		SaveWebConfig = WriteConfig,
		CreateFolders = CreateFolder,
		MergeLicenses = PostInstall
	}
}
