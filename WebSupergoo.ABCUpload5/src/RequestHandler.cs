namespace WebSupergoo.ABCUpload5 {
  using System;
  using System.IO;
  using System.Web;

  /// <summary>
  /// Drives an upload request: opens its progress session and runs its body through the
  /// multipart parser chunk by chunk, updating and raising progress as it goes.
  /// </summary>
  internal class RequestHandler {
    /// <summary>
    /// Opens the progress session of an upload id; a missing or bad id maps to 0, as in Progress.
    /// </summary>
    public static ProgressState OpenSession(string inID) {
      int id;
      try {id = Convert.ToInt32(inID);}catch{id = 0;}
      return SessionCache.CreateSession(id);
    }

    /// <summary>
    /// Parses the request body with progress. With a dump path the files are spooled to temporary
    /// files and the rebuilt body is written to that (virtual) path.
    /// </summary>
    public static void ProcessRequest(ProgressModule inModule, HttpApplication inApp, ProgressState inProg, UploadConfig inConfig, string inDumpPath) {
      HttpRequest request = inApp.Request;
      Stream body = request.InputStream;
      inProg.Note = inConfig.Notes.TransferringMessage;
      MultipartFormat.MultipartParser parser = Parse(body, request.ContentEncoding.CodePage, inDumpPath != null, inModule, inProg);
      inProg.Note = inConfig.Notes.FinishingMessage;
      inProg.Data = parser.LastPartBytes;
      try {
        if (inDumpPath != null) {
          byte[] data = parser.ExportBytes((int)body.Length);
          FileHelper.WriteAllBytes(inApp.Server.MapPath(inDumpPath), false, data, 0, data.Length);
        }
      } finally {
        parser.ReleaseParts();
      }
      inModule.RaiseProgress(inProg.ID);
    }

    /// <summary>
    /// Feeds a request body to a new parser in chunks of the configured size, from its start; the
    /// stream position is put back. Without a progress session no progress is reported.
    /// </summary>
    internal static MultipartFormat.MultipartParser Parse(Stream inBody, int inCodePage, bool inDumpFiles, ProgressModule inModule, ProgressState inProg) {
      UploadConfig config = UploadConfig.Instance;
      MultipartFormat.MultipartParser parser = new MultipartFormat.MultipartParser(inCodePage, inDumpFiles, true, config.Advanced.Optimization);
      byte[] buffer = new byte[config.Advanced.ChunkSize > 0 ? config.Advanced.ChunkSize : 0x2000];
      long start = inBody.Position;
      int read, done = 0;
      inBody.Position = 0;
      while ((read = inBody.Read(buffer, 0, buffer.Length)) > 0) {
        byte[] chunk = new byte[read];
        Array.Copy(buffer, chunk, read);
        parser.ParseBuffer(chunk);
        done += read;
        if (inProg != null) {
          inProg.Update(done, (int)inBody.Length);
          inModule.RaiseProgress(inProg.ID);
        }
      }
      inBody.Position = start;
      return parser;
    }
  }
}
