namespace WebSupergoo.ABCUpload5 {
  using System.Collections;

  /// <summary>
  /// The file parts of an upload.
  /// </summary>
  public class UploadedFileCollection: ReadOnlyCollectionBase {
    internal UploadedFileCollection(MultipartFormat.MultipartParser inParser) {
      for (int xx=0; xx < inParser.PartCount; xx++) {
        if (inParser[xx].HasData) {
          this.InnerList.Add(inParser[xx]);
        }
      }
    }
  }
}
