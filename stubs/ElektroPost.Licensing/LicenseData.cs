// Stand-in for ElektroPost.Licensing, the CMS maker's licence library: a licence is an XML file
// signed (XML-DSig) with the maker's private key and checked against its public key. No key and no
// licence come with the stand-in, so every licence it is asked to load is refused.
//   <license product="..." name="...">
//     <metadata key="LicenseNumber" value="..." />
//     <restriction><validTo>2010-12-31</validTo><ip>127.0.0.1</ip><mac>00-11-22-33-44-55</mac></restriction>
//     <Signature xmlns="http://www.w3.org/2000/09/xmldsig#">...</Signature>
//   </license>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using ElektroPost.Licensing.RestrictionTypes;

namespace ElektroPost.Licensing
{
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message) { }
    }

    public class LicenseData
    {
        private readonly NameValueCollection _metaData = new NameValueCollection();
        private readonly List<Restriction> _restrictions = new List<Restriction>();

        public string Name { get; private set; }

        public NameValueCollection MetaData
        {
            get { return _metaData; }
        }

        public IList<Restriction> Restrictions
        {
            get { return _restrictions; }
        }

        /// <summary>
        /// Reads the licence file (relative paths from the program's folder) for the product; throws
        /// LicenseException unless the file is signed with the key and names the product.
        /// </summary>
        public static LicenseData Load(string file, string product, RSA publicKey)
        {
            string path = Path.IsPathRooted(file) ? file : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            if (!File.Exists(path))
                throw new LicenseException("No licence file " + path);
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.Load(path);
            XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                throw new LicenseException("The licence is not signed");
            SignedXml signed = new SignedXml(document);
            signed.LoadXml((XmlElement)signatures[0]);
            if (!signed.CheckSignature(publicKey))
                throw new LicenseException("The licence signature is not valid");
            XmlElement root = document.DocumentElement;
            if (root.GetAttribute("product") != product)
                throw new LicenseException("The licence is not for " + product);

            LicenseData license = new LicenseData();
            license.Name = root.GetAttribute("name");
            foreach (XmlElement meta in root.SelectNodes("metadata"))
                license._metaData[meta.GetAttribute("key")] = meta.GetAttribute("value");
            foreach (XmlElement restriction in root.SelectNodes("restriction"))
                license._restrictions.Add(new Restriction(restriction));
            return license;
        }
    }

    /// <summary>One restriction of a licence; it holds when one of its entries validates.</summary>
    public class Restriction
    {
        private readonly List<RestrictionEntry> _entries = new List<RestrictionEntry>();

        internal Restriction(XmlElement element)
        {
            foreach (XmlElement entry in element.ChildNodes.OfType<XmlElement>())
            {
                if (entry.Name == "validTo")
                    _entries.Add(new ValidToRestriction(DateTime.Parse(entry.InnerText, CultureInfo.InvariantCulture)));
                else if (entry.Name == "ip")
                    _entries.Add(new IPRestriction(IPAddress.Parse(entry.InnerText)));
                else if (entry.Name == "mac")
                    _entries.Add(new MACRestriction(entry.InnerText));
            }
        }

        public IList<RestrictionEntry> Entries
        {
            get { return _entries; }
        }
    }

    public abstract class RestrictionEntry
    {
        /// <summary>Throws LicenseException when this machine or date is outside the entry.</summary>
        public abstract void Validate();
    }
}

namespace ElektroPost.Licensing.RestrictionTypes
{
    public class ValidToRestriction : RestrictionEntry
    {
        private readonly DateTime _validTo;

        public ValidToRestriction(DateTime validTo)
        {
            _validTo = validTo;
        }

        public override void Validate()
        {
            if (DateTime.Now.Date > _validTo.Date)
                throw new LicenseException("The licence expired on " + _validTo.ToShortDateString());
        }
    }

    public class IPRestriction : RestrictionEntry
    {
        private readonly IPAddress _address;

        public IPRestriction(IPAddress address)
        {
            _address = address;
        }

        public override void Validate()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.Equals(_address))
                        return;
                }
            }
            throw new LicenseException("The licence is not for IP address " + _address);
        }
    }

    public class MACRestriction : RestrictionEntry
    {
        private readonly string _mac;

        public MACRestriction(string mac)
        {
            _mac = mac.Replace("-", "").Replace(":", "").ToUpperInvariant();
        }

        public override void Validate()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.GetPhysicalAddress().ToString() == _mac)
                    return;
            }
            throw new LicenseException("The licence is not for MAC address " + _mac);
        }
    }
}
