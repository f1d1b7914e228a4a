// Stand-in for ElektroPost.Licensing, the CMS maker's licence library. No key and no licence come with
// the stand-in, so every licence it is asked to load is refused; the restriction types are only the
// shapes the image bank names.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;

namespace ElektroPost.Licensing
{
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message) { }
    }

    public class LicenseData
    {
        private LicenseData() { }

        public string Name { get; private set; }

        public NameValueCollection MetaData { get; private set; }

        public IList<Restriction> Restrictions { get; private set; }

        /// <summary>
        /// Refuses every licence: throws LicenseException.
        /// </summary>
        public static LicenseData Load(string file, string product, RSA publicKey)
        {
            throw new LicenseException("No valid licence of " + product + " in " + file);
        }
    }

    /// <summary>One restriction of a licence; it holds when one of its entries validates.</summary>
    public class Restriction
    {
        private Restriction() { }

        public IList<RestrictionEntry> Entries { get; private set; }
    }

    public abstract class RestrictionEntry
    {
        /// <summary>Throws LicenseException when this machine or date is outside the entry.</summary>
        public abstract void Validate();
    }
}

namespace ElektroPost.Licensing.RestrictionTypes
{
    public abstract class ValidToRestriction : RestrictionEntry { }

    public abstract class IPRestriction : RestrictionEntry { }

    public abstract class MACRestriction : RestrictionEntry { }
}
