/*
 * Renders an admin status page that goes through the configured remote sites and writes one line
 * per site into a label. For each site it calls the remote authentication web service's Test
 * operation with that site's credentials. A reply is shown in green and any failure in red.
 * TestClient is the SOAP client the page uses; its endpoint is the site's base url followed by a
 * service path.
 */
using System;
using System.Web;
using ImageStoreNET.Classes.Data;
using System.Web.Services;
using System.Web.UI.WebControls;
using EPiServer.DataAbstraction;

namespace ImageStoreNET.Admin
{
    public class TestRemoteSites : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label OutuptLabel;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The label is cleared on every load, postbacks included, so results from earlier
            // requests never pile up.
            RemoteSitesConfigurationElementCollection remoteSites = DataFactory.Instance.RemoteSites;
            OutuptLabel.Text = "";

            if (remoteSites.Count > 0)
            {
                foreach (RemoteSitesConfigurationElement remoteSite in remoteSites)
                {
                    RemoteSite site = new RemoteSite();
                    site.Url = remoteSite.Url;
                    site.Name = remoteSite.Name;
                    site.UserName = remoteSite.UserName;
                    site.Password = remoteSite.Password;
                    site.IsTrusted = true;

                    // The url goes into the label as configured; the remote site's reply and the
                    // exception text are HTML encoded.
                    OutuptLabel.Text += remoteSite.Url + ": ";

                    try
                    {
                        TestClient authInfo = new TestClient(site, "/ImageStoreNET/WS/AuthenticationService/AuthenticationService.asmx");
                        OutuptLabel.Text += "<span style=\"color:green;\">" + HttpUtility.HtmlEncode(authInfo.Test()) + "</span><br />";
                    }
                    catch (Exception ie)
                    {
                        // Each site has its own try/catch, so a connection, authentication or SOAP
                        // failure on one site is reported and the remaining sites are still
                        // tested.
                        OutuptLabel.Text += "<span style=\"color:red;\">" + HttpUtility.HtmlEncode(ie.Message) + "</span><br />";
                    }
                    OutuptLabel.Text += "";
                }
            }
            else
            {
                // This assigns rather than appends, because the label was cleared above.
                OutuptLabel.Text = "No remote sites specified";
            }
        }
    }

    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "CacheServiceSoap", Namespace = "http://schemas.episerver.com/WebServices/v4/")]
    public class TestClient : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        public TestClient(RemoteSite site, string ServicePath)
        {
            // With a null site nothing is configured and the client keeps no Url of its own.
            if (site != null)
            {
                this.Url = site.Url + ServicePath;
                // Sends the credentials with the first request instead of waiting for an
                // authentication challenge.
                this.PreAuthenticate = true;
                // The runtime cast only succeeds if the RemoteSite instance implements
                // ICredentials; otherwise it throws InvalidCastException here.
                this.Credentials = (System.Net.ICredentials)site;
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.episerver.com/WebServices/v4/Test")]
        public string Test()
        {
            // Invoke posts a parameterless Test request to Url and returns the deserialized return
            // values; the as cast turns a non-string first value into null.
            object[] results = this.Invoke("Test", new object[0]);
            return results[0] as string;
        }
    }
}
