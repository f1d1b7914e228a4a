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
        bool IsCurrentUserInRole(UserList groupList);
        User CurrentUser();
        User SystemUser();
        User Everyone();
        UserList GetUserRoles(string username);
        UserList GetAll();
        UserList Search(UserType type, bool builtin, string userName, string firstName, string lastName, string email, string company);
        UserList GetAnonymousList();
        bool IsCurrentUserAuthenticated();
        string GetImageFolderPath();
        string GetCurrentUserLanguage();
        bool HasValidEPiCreateLicense();
        Se.AlteTec.License.LicenseData GetEPiLicenseData();
    }
}
