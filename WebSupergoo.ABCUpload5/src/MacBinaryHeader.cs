namespace WebSupergoo.ABCUpload5 {
  using System.IO;

  /// <summary>
  /// A file sent from a Mac: its data fork, resource fork, type and creator codes and the two
  /// Finder flag bytes.
  /// </summary>
  internal class MacBinaryHeader {
    public Stream DataFork;
    public Stream ResourceFork;
    public uint TypeCode;
    public uint CreatorCode;
    public byte FinderFlags1;
    public byte FinderFlags2;
  }
}
