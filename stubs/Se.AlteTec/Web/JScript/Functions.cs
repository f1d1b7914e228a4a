// Stand-in for the maker's shared library Se.AlteTec (called members only).
namespace Se.AlteTec.Web.JScript {
    /// <summary>
    /// Names the library's shared client-script functions, for
    /// <see cref="Se.AlteTec.Web.JScriptUtil.RegisterClientScriptIncludeBlock"/>. The script itself
    /// is not part of this stand-in.
    /// </summary>
    public class Functions {
    }
}
