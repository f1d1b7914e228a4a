// Stand-in for the maker's shared library Se.AlteTec: the key that licences are checked against.
using System.Security.Cryptography;

namespace Se.AlteTec.License
{
	/// <summary>Licence settings of the running program.</summary>
	public class LicenseRuntime
	{
		/// <summary>
		/// The maker's public key. It is not part of this replacement and none is made, so it is null
		/// and LicenseData.ValidateSignature refuses every licence.
		/// </summary>
		public static RSA DefaultPublicKey
		{
			get { return null; }
		}
	}
}
