namespace WebSupergoo.ABCUpload5 {
  using System;

  /// <summary>
  /// Carries the progress of an upload to the handlers of ProgressModule.UpdateProgress.
  /// </summary>
  public class ProgressEventArgs: EventArgs {
    public Progress State;
  }
}
