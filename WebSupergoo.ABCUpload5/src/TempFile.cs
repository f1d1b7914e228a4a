namespace WebSupergoo.ABCUpload5 {
  using System;
  using System.IO;

  /// <summary>
  /// A temporary file that holds one uploaded file while the request is parsed; it is deleted
  /// when its part is released.
  /// </summary>
  internal class TempFile {
    static string folder = Path.GetTempPath();
    string path;
    Stream stream;

    /// <summary>
    /// Sets the folder of new temporary files; "" means the system temp folder. With inCreate a
    /// missing folder is made.
    /// </summary>
    public static void SetFolder(string inFolder, bool inCreate) {
      string f = (inFolder == null || inFolder == "") ? Path.GetTempPath() : inFolder;
      if (inCreate) {
        Directory.CreateDirectory(f);
      }
      folder = f;
    }

    /// <summary>
    /// Creates the file; IsOpen tells whether that succeeded.
    /// </summary>
    public TempFile() {
      try {
        this.path = Path.Combine(folder, "upload" + Guid.NewGuid().ToString("N") + ".tmp");
        this.stream = new FileStream(this.path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
      } catch {
        this.stream = null;
      }
    }

    /// <summary>The path of the file.</summary>
    public string FilePath {
      get { return this.path; }
    }

    public Stream Stream {
      get { return this.stream; }
    }

    public bool IsOpen {
      get { return this.stream != null; }
    }

    /// <summary>
    /// Flushes what was written and rewinds, so the file is read back from its start.
    /// </summary>
    public void Rewind() {
      this.stream.Flush();
      this.stream.Position = 0;
    }

    public void Delete() {
      if (this.stream != null) {
        this.stream.Close();
        this.stream = null;
      }
      File.Delete(this.path);
    }
  }
}
