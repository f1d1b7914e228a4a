// Stand-in for the Windows access-control library Microsoft.Win32.Security, on this (Unix) machine:
// rights are the folder's permission bits.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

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
	}
}
