/*
 * Declares the user, role and licence queries the image bank makes of the CMS through
 * DataFactory.ISecurity, which creates the adapter on first use. Users and roles come back as the
 * image bank's own User and UserList types. GetUser takes either a name or an IPrincipal.
 */
using System.Security.Principal;
using ImageStoreNET.CMS.Data;

namespace ImageStoreNET.CMS.EPiServerInterfaces
{
    /// <summary>
    /// The image bank's users, roles and licence over the CMS (QuasaRo.EPiServer5.SecurityImpl);
    /// DataFactory.Instance.ISecurity.
    /// </summary>
    public interface ISecurity
    {
        string UserPrefix();
        string SitePrefix();
        bool IsCurrentUserInRole(UserList groupList);
        User CurrentUser();
        User Anonymous();
        User SystemUser();
        User ImportUser();
        User Everyone();
        User GetUnknownUser(string username);
        User GetUser(string name);
        User GetUser(IPrincipal principal);
        UserList GetUserRoles(string username);
        UserList GetUsersForGroup(string ivGroup);
        UserList GetAll();
        /// <summary>
        /// Passing a UserType narrows the listing to users only or to roles only.
        /// </summary>
        UserList GetAll(UserType userType);
        UserList Search(UserType type, bool builtin, string userName, string firstName, string lastName, string email, string company);
        UserList GetAnonymousList();
        bool IsCurrentUserAuthenticated();
        string GetUserIcon(UserType userType);
        string GetImageFolderPath();
        string GetCurrentUserLanguage();
        bool HasValidEPiCreateLicense();
        Se.AlteTec.License.LicenseData GetEPiLicenseData();
    }
}
