namespace WebSupergoo.ABCUpload5 {
  using System;
  using System.Web;

  /**
  * Provides progress information via a custom event.
  */
  public class ProgressModule: IHttpModule {
    /// <summary>The String module name</summary>
    public string ModuleName {
      get { return "ProgressModule"; }
    }
    /// <summary>Cleans up unnecessary resources before termination.</summary>
    public void Dispose() {}

    /// <summary>
    /// Recieves a delegate for progress information
    /// </summary>
    public delegate void UpdateProgressHandler(object source, EventArgs e);

    internal void RaiseProgress(int inID) {
      // The event is raised only when a handler is attached and the registration is not the lite
      // one; otherwise progress is tracked but never reported.
      if (UpdateProgress != null && !Registration.IsLite) {
        ProgressEventArgs arg = new ProgressEventArgs();
        arg.State = new Progress(inID);
        UpdateProgress(this, arg);
      }
    }

    /// <summary>
    /// Raised when progress information is updated
    /// </summary>
    public event ProgressModule.UpdateProgressHandler UpdateProgress;

    /// <summary>
    /// Initialize the module.
    /// </summary>
    /// <param name="context">An HttpApplication object that can be
    /// used to access application properties.</param>
    public void Init(HttpApplication context) {
      context.BeginRequest+=new EventHandler(this.Context_BeginRequest);
    }

    /// <summary>
    /// Called every time a new request is received.
    /// </summary>
    private void Context_BeginRequest(Object src, EventArgs e) {
      UploadConfig lc = UploadConfig.Instance;
      if (lc.Advanced.EnableProgressBar) {
        HttpApplication app = (HttpApplication)src;
        String query = app.Request.QueryString[lc.QueryFields.UploadIdField];
        String path = app.Request.QueryString[lc.QueryFields.DumpPath];
        // Requests carrying neither query field pass through untouched, so ordinary pages pay only
        // two query lookups.
        if (query != null || path != null) {
          ProgressState prog = RequestHandler.OpenSession(query);
          // Raised once before processing so listeners see the upload as started even if handling
          // fails at once.
          RaiseProgress(prog.ID);
          try {
            Registration.x4();
            TempFile.SetFolder(lc.Advanced.TempDirectory, true);
            RequestHandler.ProcessRequest(this, app, prog, lc, path);
          } catch (Exception ex) {
            if (UploadConfig.Instance.Advanced.LogExceptions) {
              Log.WriteException(ex);
            }
            // The failure text goes into the progress note and is raised again, so a client
            // polling progress learns why the upload stopped.
            prog.Note = String.Format(lc.Notes.ExceptionMessage, ex.Message);
            RaiseProgress(prog.ID);
            // Only access errors propagate to ASP.NET; every other failure is swallowed after
            // logging.
            if (ex is UnauthorizedAccessException) {
              throw ex;
            }
          } finally {
            // Runs on success and failure alike, so the session can be treated as done and later
            // purged.
            prog.Finished = true;
          }
        }
      }
    }
  }
}
