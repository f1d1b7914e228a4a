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
    /// Creates the file; x2 tells whether that succeeded.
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
    public string x0 {
      get { return this.path; }
    }

    public Stream x1 {
      get { return this.stream; }
    }

    public bool x2 {
      get { return this.stream != null; }
    }

    /// <summary>
    /// Flushes what was written and rewinds, so the file is read back from its start.
    /// </summary>
    public void x6() {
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
