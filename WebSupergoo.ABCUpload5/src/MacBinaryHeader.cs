namespace WebSupergoo.ABCUpload5 {
  using System.IO;

  /// <summary>
  /// A file sent from a Mac: its data fork, resource fork, type and creator codes and the two
  /// Finder flag bytes.
  /// </summary>
  internal class MacBinaryHeader {
    public Stream x0;
    public Stream dn;
    public uint x3;
    public uint x4;
    public byte x5;
    public byte x6;
  }
}
