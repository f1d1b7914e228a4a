// Stand-in for the Windows access-control library Microsoft.Win32.Security, on this (Unix) machine:
// rights are the folder's permission bits.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Mono.Unix;

namespace Microsoft.Win32.Security
{
	public class SecurityUtil
	{
		[DllImport("libc", SetLastError = true)]
		private static extern int chmod(string path, uint mode);

		/// <summary>
		/// Gives the account all rights on the folder. The Everyone group is every user: the folder
		/// becomes readable, writable and searchable by all (mode 777).
		/// </summary>
		public static void AddAllRightsForSidToFolder(string accountName, string folderPath)
		{
			if (string.Compare(accountName, "Everyone", true) != 0)
			{
				throw new NotSupportedException("Only the Everyone group can be given rights here, not " + accountName + ".");
			}
			if (chmod(folderPath, Convert.ToUInt32("777", 8)) != 0)
			{
				throw new Win32Exception(Marshal.GetLastWin32Error(), "Cannot give everyone all rights on " + folderPath);
			}
		}

		/// <summary>
		/// Gives the account the rights to read and change the folder's content. NETWORK SERVICE, the
		/// web site's worker account, is here the account the site runs as, the folder's owner: the
		/// owner may read, write and search it; the others keep what they had.
		/// </summary>
		public static void AddModifyRightsForSidToFolder(string accountName, string folderPath)
		{
			if (string.Compare(accountName, "NETWORK SERVICE", true) != 0)
			{
				throw new NotSupportedException("Only the web site's account NETWORK SERVICE can be given rights here, not " + accountName + ".");
			}
			UnixDirectoryInfo folder = new UnixDirectoryInfo(folderPath);
			folder.FileAccessPermissions |= FileAccessPermissions.UserReadWriteExecute;
		}
	}
}
