// Stand-in for the maker's shared library Se.AlteTec (called members only).
namespace Se.AlteTec {
    /// <summary>
    /// Helpers for virtual paths and URLs.
    /// </summary>
    public static class UriUtil {
        /// <summary>
        /// Gives the path with exactly the one "/" it needs at its end, so that a file name can be
        /// appended: "/mirror" and "/mirror/" both give "/mirror/"; null or empty gives "/".
        /// </summary>
        /// <param name="path">A virtual path or URL.</param>
        public static string EnsureSlashAtEnd(string path) {
            if (path == null || path.Length == 0)
                return "/";
            return path.EndsWith("/") ? path : path + "/";
        }
    }
}
