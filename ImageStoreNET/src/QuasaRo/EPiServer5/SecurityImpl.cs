/*
 * Implements the security interface over the ASP.NET Membership and Roles providers and the
 * EPiServer current principal, returning users and roles as UserImpl objects in UserList
 * collections. Names from the store may carry a configured user prefix, which is stripped before
 * principal and role lookups. The user and site prefixes are read from DataFactory on first use
 * and then cached per instance. The class also builds theme icon paths and checks the EPiServer
 * Create license against a public key embedded in the EPiServer assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;

using EPiServer.Security;

using ImageStoreNET.CMS.Data;
using ImageStoreNET.CMS.EPiServerInterfaces;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Developer;
using ImageStoreNET.EPiServer5.Data;

using ElektroPost.Licensing;
using System.Web.Security;

namespace QuasaRo.EPiServer5
{
    public class SecurityImpl : ISecurity
    {
        /// <summary>
        /// Null means not yet loaded; an empty string is a valid cached value, so the DataFactory
        /// lookup runs once per instance.
        /// </summary>
        private string _userPrefix;
        private string _sitePrefix;

        public string UserPrefix()
        {
            if (_userPrefix == null)
            {
                _userPrefix = DataFactory.Instance.UserPrefix;
            }

            return _userPrefix;
        }

        public string SitePrefix()
        {
            if (_sitePrefix == null)
            {
                _sitePrefix = DataFactory.Instance.SitePrefix;
            }

            return _sitePrefix;
        }

        public bool IsCurrentUserInRole(UserList groupList)
        {

            IPrincipal principal = PrincipalInfo.CurrentPrincipal;

            String strGroup;
            foreach (User group in groupList)
            {
                // The empty check matters because String.Replace throws ArgumentException for an
                // empty search string. Replace removes every occurrence, not only a leading one:
                // with prefix "X", "XSales" becomes "Sales".
                if (UserPrefix() == "")
                    strGroup = group.Name;
                else
                    strGroup = group.Name.Replace(UserPrefix(), "");
                // Returns on the first matching group; an empty list gives false.
                if (principal.IsInRole(strGroup))
                {
                    // Current user is member of group
                    return true;
                }
            }
            return false;
        }

        public User CurrentUser()
        {
            // A principal with a null or empty name is treated as the anonymous role.
            if (string.IsNullOrEmpty(PrincipalInfo.Current.Name)) 
                return Anonymous();

            return new UserImpl(PrincipalInfo.Current.Name);
        }

        public User Anonymous()
        {
            return new UserImpl(AnonymousRole.RoleName);
        }
        public User SystemUser()
        {
            return new UserImpl("SYSTEM");
        }

        public User ImportUser()
        {
            return new UserImpl("IMPORT");
        }
        public User Everyone()
        {
            // In this class roles are built with false as the second argument, as in
            // GetAll(UserType.Role), and users with the one-argument form.
            return new UserImpl(EveryoneRole.RoleName, false);
        }

        public User GetUnknownUser(string username)
        {
            // Only a display placeholder; the name is not looked up, so "bob" gives "Unknown user
            // [bob]".
            return new UserImpl("Unknown user [" + username + "]");
        }

        public User GetUser(string name)
        {
            User user;
            IPrincipal principal;

            if (UserPrefix() == "")
                principal = PrincipalInfo.CreatePrincipal(name);
            else
                principal = PrincipalInfo.CreatePrincipal(name.Replace(UserPrefix(), ""));

            // If no membership user matches, this falls back to a role of that name. It returns
            // null when the name is neither a user nor a role, nor Everyone or Anonymous.
            user = GetUser(principal);
            // The role is looked up by the stripped name, as the principal was built.
            if (user == null && Roles.RoleExists(principal.Identity.Name))
                user = new UserImpl(principal.Identity.Name, false);

            return user;
        }

        public User GetUser(IPrincipal principal)
        {
            MembershipUser membershipUser = Membership.GetUser(principal.Identity.Name);
            // Everyone and Anonymous have no membership record, so they are accepted by name; any
            // other name without a membership user gives null.
            if (membershipUser == null && !EveryoneRole.RoleName.Equals(principal.Identity.Name) && !AnonymousRole.RoleName.Equals(principal.Identity.Name))
                return null;

            return new UserImpl(principal.Identity.Name);
        }

        public UserList GetUserRoles(string username)
        {
            UserList foundUserRoles = new UserList();

            string strName = username;
            // Unlike the == "" checks elsewhere, IsNullOrEmpty also skips stripping for a null
            // prefix.
            if (!String.IsNullOrEmpty(UserPrefix()))
                strName = username.Replace(UserPrefix(), "");

            string[] roles = Roles.GetRolesForUser(strName);
            foreach (string role in roles)
            {
                foundUserRoles.Add(new UserImpl(role, false));
            }

            // Ensures every role list holds Everyone once, even when the role provider does not
            // report it; the check is by role name.
            if (!foundUserRoles.Contains(EveryoneRole.RoleName))
                foundUserRoles.Add(Everyone());


            return foundUserRoles;
        }
        public UserList GetUsersForGroup(string ivGroup)
        {
            UserList userList = new UserList();

            // The group name is passed without prefix stripping, and each member is built as a
            // user, not a role.
            string[] users = Roles.GetUsersInRole(ivGroup);
            foreach (string username in users)
            {
                userList.Add(new UserImpl(username));
            }

            return userList;
        }

        public UserList GetAll()
        {
            UserList users = new UserList();

            // Users come first in the combined list, then roles.
            users.AddRange(GetAll(UserType.User));
            users.AddRange(GetAll(UserType.Role));

            return users;
        }

        public UserList GetAll(UserType userType)
        {
            UserList result = new UserList();
            switch (userType)
            {
                case UserType.User:
                    MembershipUserCollection users = Membership.GetAllUsers();
                    foreach (MembershipUser user in users)
                    {
                        result.Add(new UserImpl(user));
                    }
                    break;

                case UserType.Role:
                    string[] roleFields = Roles.GetAllRoles();
                    foreach (string roleName in roleFields)
                    {
                        result.Add(new UserImpl(roleName, false));
                    }
                    break;

                default:
                    // Any UserType other than User or Role throws rather than giving an empty
                    // list.
                    throw new NotImplementedException("GetAll is not implemented for UserType =" + userType);
            }

            return result;
        }

        public UserList Search(UserType type, bool builtin, string userName, string firstName, string lastName, string email, string company)
        {
            UserList result = new UserList();

            // Matches from the email search are added first, then matches from the name search, so
            // a user found by both appears twice.
            if (email != null)
            {
                MembershipUserCollection usersFound = Membership.FindUsersByEmail(email);
                foreach (MembershipUser user in usersFound)
                {
                    result.Add(GetUser(user.UserName));
                }
            }

            if (userName != null)
            {
                MembershipUserCollection usersFound = Membership.FindUsersByName(userName);
                foreach (MembershipUser user in usersFound)
                {
                    result.Add(GetUser(user.UserName));
                }
            }

            return result;
        }

        public UserList GetAnonymousList()
        {
            UserList result = new UserList();
            result.Add(Everyone());
            result.Add(Anonymous());
            return result;
        }

        public bool IsCurrentUserAuthenticated()
        {
            return PrincipalInfo.Current.Principal.Identity.IsAuthenticated;
        }

        public string GetUserIcon(UserType userType)
        {
            ConfigImpl configImpl = new ConfigImpl();
            // The subfolder is appended directly to RootDir: with a RootDir of /app/ the user icon
            // is /app/App_Themes/Default/Images/SecurityTypes/User.gif.
            string strRootDir = configImpl.RootDir() + "App_Themes/Default/Images/SecurityTypes/";

            switch (userType)
            {
                case UserType.User:
                    return strRootDir + "User.gif";

                case UserType.Role:
                    return strRootDir + "Role.gif";
                default:
                    throw new NotImplementedException("GetUserIcon(UserType) is not implemented for UserType " + userType);
            }
        }

        public string GetImageFolderPath()
        {
            // Returned without RootDir, unlike the paths built in GetUserIcon.
            return "App_Themes/Default/Images/";
        }

        public string GetCurrentUserLanguage()
        {
            // A culture name such as "en-US"; for the invariant culture it is empty.
            return System.Globalization.CultureInfo.CurrentUICulture.Name;
        }

        public bool HasValidEPiCreateLicense()
        {
            // Any exception while loading or checking the license, such as a missing config or
            // resource, makes the method return false.
            try
            {
                LicenseData creatLicense = GetCreateLicense();
                if (creatLicense == null)
                    return false;

                // Within one restriction only MAC, IP and ValidTo entries are checked, and the
                // first entry that validates passes the restriction. A restriction fails only if
                // such entries were checked and none validated. For example, [IP fails, MAC
                // passes] passes, [IP fails] alone fails the license, and a restriction with none
                // of these types leaves isValid null and is ignored.
                foreach (Restriction restriction in creatLicense.Restrictions)
                {
                    bool? isValid = null;

                    foreach (RestrictionEntry entry in restriction.Entries)
                    {
                        // GetType() is compared exactly, so subclasses of these restriction types
                        // are not checked.
                        if (entry.GetType() == typeof(ElektroPost.Licensing.RestrictionTypes.MACRestriction)
                            || entry.GetType() == typeof(ElektroPost.Licensing.RestrictionTypes.IPRestriction)
                            || entry.GetType() == typeof(ElektroPost.Licensing.RestrictionTypes.ValidToRestriction))
                        {
                            try
                            {
                                // Validate reports failure by throwing; returning normally counts
                                // as valid.
                                entry.Validate();
                                isValid = true;
                                break;
                            }
                            catch
                            {
                                isValid = false;
                            }
                        }
                    }

                    if (isValid.HasValue && !isValid.Value)
                        return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public Se.AlteTec.License.LicenseData GetEPiLicenseData()
        {
            Se.AlteTec.License.LicenseData licenseData = new Se.AlteTec.License.LicenseData();
            LicenseData beldaviaLicenseData = GetCreateLicense();
            licenseData.Name = beldaviaLicenseData.Name;
            // A null license from GetCreateLicense throws on the Name access above, and int.Parse
            // throws if LicenseNumber is not an integer.
            licenseData.LicenseId = int.Parse(beldaviaLicenseData.MetaData["LicenseNumber"]);
            // Clears any default entries, so only the three copied keys remain; restrictions are
            // cleared and none are copied.
            licenseData.MetaData.Clear();
            licenseData.MetaData.Add("LicenseType", beldaviaLicenseData.MetaData["LicenseType"]);
            licenseData.MetaData.Add("LicensedCompany", beldaviaLicenseData.MetaData["LicensedCompany"]);
            licenseData.MetaData.Add("LicensedTo", beldaviaLicenseData.MetaData["LicensedTo"]);
            licenseData.Restrictions.Clear();

            return licenseData;
        }

        private LicenseData GetCreateLicense()
        {
            // Assembly.Load throws if the EPiServer assembly cannot be found, and that exception
            // ends up as false in HasValidEPiCreateLicense.
            System.Reflection.Assembly assemblyEPi = System.Reflection.Assembly.Load("EPiServer");
            // The true argument lets the reader detect the encoding from a byte order mark.
            System.IO.StreamReader streamReader = new System.IO.StreamReader(
                assemblyEPi.GetManifestResourceStream("EPiServer.Resources.licensekey.LicensePublicKey.xml"), true);
            string strXmlKey = streamReader.ReadToEnd();
            streamReader.Close();
            System.Security.Cryptography.CspParameters rsaKeyInfo = new System.Security.Cryptography.CspParameters();
            // The machine key store lets the RSA provider work without a loaded user profile, as
            // under a service account.
            rsaKeyInfo.Flags = System.Security.Cryptography.CspProviderFlags.UseMachineKeyStore;
            System.Security.Cryptography.RSA publicKey = new System.Security.Cryptography.RSACryptoServiceProvider(rsaKeyInfo);
            publicKey.FromXmlString(strXmlKey);
            return LicenseData.Load("EPiServerCreate.config", "EPiServerCreate+", publicKey);
        }
    }
}
