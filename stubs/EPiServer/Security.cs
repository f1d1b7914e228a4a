// Stand-in for the EPiServer CMS 5 host: access levels, the current principal and the virtual roles
// Everyone and Anonymous, on top of ASP.NET's user and role store (System.Web.Security).
using System;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;

namespace EPiServer.Security
{
    public enum AccessLevel
    {
        /// <summary>No access check: the call is made with no rights needed.</summary>
        NoAccess = 0,
        Read = 1
    }

    public static class EveryoneRole
    {
        public static string RoleName
        {
            get { return "Everyone"; }
        }
    }

    public static class AnonymousRole
    {
        public static string RoleName
        {
            get { return "Anonymous"; }
        }
    }

    /// <summary>
    /// The user of the request (or thread). Its principal is in the role Everyone, in Anonymous
    /// when not signed in, and in the roles the role store gives it.
    /// </summary>
    public class PrincipalInfo
    {
        private PrincipalInfo(IPrincipal principal)
        {
            Principal = principal;
        }

        public IPrincipal Principal { get; private set; }

        /// <summary>The user name; empty when not signed in.</summary>
        public string Name
        {
            get { return Principal.Identity.IsAuthenticated ? Principal.Identity.Name : ""; }
        }

        public static PrincipalInfo Current
        {
            get { return new PrincipalInfo(CurrentPrincipal); }
        }

        public static IPrincipal CurrentPrincipal
        {
            get
            {
                IPrincipal principal = HttpContext.Current != null ? HttpContext.Current.User : Thread.CurrentPrincipal;
                if (principal == null)
                    principal = new GenericPrincipal(new GenericIdentity(""), new string[0]);
                return new VirtualRolePrincipal(principal);
            }
        }

        /// <summary>A principal for the named user, with the roles the role store gives that user.</summary>
        public static IPrincipal CreatePrincipal(string username)
        {
            string[] roles = Roles.Enabled && !string.IsNullOrEmpty(username) ? Roles.GetRolesForUser(username) : new string[0];
            return new VirtualRolePrincipal(new GenericPrincipal(new GenericIdentity(username ?? ""), roles));
        }

        private class VirtualRolePrincipal : IPrincipal
        {
            private readonly IPrincipal _inner;

            public VirtualRolePrincipal(IPrincipal inner)
            {
                _inner = inner;
            }

            public IIdentity Identity
            {
                get { return _inner.Identity; }
            }

            public bool IsInRole(string role)
            {
                if (string.Equals(role, EveryoneRole.RoleName, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (string.Equals(role, AnonymousRole.RoleName, StringComparison.OrdinalIgnoreCase))
                    return !_inner.Identity.IsAuthenticated;
                return _inner.IsInRole(role);
            }
        }
    }
}
