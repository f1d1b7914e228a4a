// Stand-in for the maker's shared library Se.AlteTec (called members only).
using System;
using System.Web;
using System.Web.UI;

namespace Se.AlteTec.Web {
    /// <summary>
    /// Helpers for the client script that server controls write into a page.
    /// </summary>
    public static class JScriptUtil {
        /// <summary>
        /// Includes the client script that the type names, once per page however often it is
        /// called: a script element whose src is "Scripts/" plus the type's full name plus ".js"
        /// under the site's root, e.g. "/Scripts/Se.AlteTec.Web.JScript.Functions.js".
        /// </summary>
        /// <param name="key">The type that names the script.</param>
        /// <param name="page">The page that renders the include.</param>
        public static void RegisterClientScriptIncludeBlock(Type key, Page page) {
            string url = UriUtil.EnsureSlashAtEnd(HttpRuntime.AppDomainAppVirtualPath) + "Scripts/" + key.FullName + ".js";
            page.ClientScript.RegisterClientScriptInclude(key, key.FullName, url);
        }

        /// <summary>
        /// Writes a string as a JScript string literal, quoted and escaped so that it is safe
        /// inside a script element: "a'b" gives "\"a\\u0027b\"". null gives the literal null.
        /// </summary>
        /// <param name="value">The string.</param>
        public static string GetStringParameterAsJScript(string value) {
            if (value == null)
                return "null";
            return HttpUtility.JavaScriptStringEncode(value, true);
        }
    }
}
