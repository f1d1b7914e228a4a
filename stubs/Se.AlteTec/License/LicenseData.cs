// Stand-in for the maker's shared library Se.AlteTec: one signed product licence (only the members the parts call).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;

namespace Se.AlteTec.License
{
	/// <summary>
	/// A product licence: the product name, a licence number, named values and restrictions,
	/// signed by the maker with RSA over SHA-1.
	/// </summary>
	public class LicenseData
	{
		private readonly NameValueCollection _metaData = new NameValueCollection();
		private readonly ArrayList _restrictions = new ArrayList();

		public string Name { get; set; }

		public int LicenseId { get; set; }

		public NameValueCollection MetaData
		{
			get { return _metaData; }
		}

		/// <summary>Restrictions as text, each one as the licence file holds it.</summary>
		public ArrayList Restrictions
		{
			get { return _restrictions; }
		}

		/// <summary>The maker's signature over the other fields, base64; null when unsigned.</summary>
		public string Signature { get; set; }

		/// <summary>
		/// Throws a CryptographicException unless Signature is the signature of this licence's fields by
		/// the private half of publicKey.
		/// </summary>
		public void ValidateSignature(RSA publicKey)
		{
			bool valid = false;
			if (publicKey != null && Signature != null)
			{
				try
				{
					RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(publicKey);
					deformatter.SetHashAlgorithm("SHA1");
					using (SHA1 sha1 = SHA1.Create())
					{
						valid = deformatter.VerifySignature(sha1.ComputeHash(GetSignedData()), Convert.FromBase64String(Signature));
					}
				}
				catch (FormatException)
				{
				}
			}
			if (!valid)
			{
				throw new CryptographicException("The signature of the license for " + Name + " is not valid.");
			}
		}

		/// <summary>The signed bytes: every field but the signature, one per line, in file order.</summary>
		private byte[] GetSignedData()
		{
			StringBuilder data = new StringBuilder();
			data.Append(Name).Append('\n').Append(LicenseId).Append('\n');
			foreach (string key in _metaData.AllKeys)
			{
				data.Append(key).Append('=').Append(_metaData[key]).Append('\n');
			}
			foreach (object restriction in _restrictions)
			{
				data.Append(restriction).Append('\n');
			}
			return Encoding.UTF8.GetBytes(data.ToString());
		}
	}
}
