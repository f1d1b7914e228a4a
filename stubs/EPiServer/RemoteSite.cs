// Stand-in for the EPiServer CMS 5 host: a remote site of the CMS, whose account is handed to web
// service calls made to it (a trusted site sends its user name and password).
using System;
using System.Net;

namespace EPiServer.DataAbstraction
{
    public class RemoteSite : ICredentials
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsTrusted { get; set; }

        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            return IsTrusted ? new NetworkCredential(UserName, Password) : null;
        }
    }
}
