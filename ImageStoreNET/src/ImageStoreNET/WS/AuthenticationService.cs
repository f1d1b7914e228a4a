using System;
using System.Text;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace ImageStoreNET.WS
{
    /// <summary>
    /// The web service that the admin page TestRemoteSites calls on each remote site
    /// (WS/AuthenticationService/AuthenticationService.asmx): Test answers with the user that the
    /// caller's credentials (HTTP Basic, sent with the request) sign in as on this site, and fails
    /// when they are missing or wrong.
    /// </summary>
    [WebService(Namespace = "http://schemas.episerver.com/WebServices/v4/")]
    public class AuthenticationService : WebService
    {
        [WebMethod]
        public string Test()
        {
            string header = Context.Request.Headers["Authorization"];
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string[] account = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new char[] { ':' }, 2);
                if (account.Length == 2 && Membership.ValidateUser(account[0], account[1]))
                    return "Signed in as " + account[0];
            }
            throw new SoapException("Unknown user or wrong password", SoapException.ClientFaultCode);
        }
    }
}
