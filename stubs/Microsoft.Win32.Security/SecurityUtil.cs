// Stand-in for the Windows access-control library Microsoft.Win32.Security, on this (Unix) machine:
// rights are the folder's permission bits.
using System;
using Mono.Unix;

namespace Microsoft.Win32.Security
{
	public class SecurityUtil
	{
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
