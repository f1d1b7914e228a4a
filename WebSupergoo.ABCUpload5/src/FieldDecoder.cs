namespace WebSupergoo.ABCUpload5 {
  using System.Text;

  /// <summary>
  /// Decodes the raw bytes of a form field or file name with the request's code page (0 gives the
  /// system default).
  /// </summary>
  internal class FieldDecoder {
    public static string Decode(byte[] inData, int inCodePage) {
      if (inData == null) {
        return null;
      }
      return Encoding.GetEncoding(inCodePage).GetString(inData);
    }
  }
}
