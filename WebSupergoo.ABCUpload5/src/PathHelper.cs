namespace WebSupergoo.ABCUpload5 {
  /// <summary>
  /// File-name parts of paths; "" when a path ends in a separator.
  /// </summary>
  internal class PathHelper {
    public static string GetFileName(string inPath) {
      return inPath.Substring(inPath.LastIndexOfAny(new char[] {'\\', '/'})+1);
    }

    public static string GetVirtualFileName(string inVirtualPath) {
      return inVirtualPath.Substring(inVirtualPath.LastIndexOf('/')+1);
    }
  }
}
