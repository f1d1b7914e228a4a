namespace WebSupergoo.ABCUpload5 {
  using System;
  using System.Diagnostics;

  /// <summary>
  /// Writes the component's messages to the trace listeners of the application.
  /// </summary>
  internal class Log {
    public static void Write(string inMessage) {
      Trace.WriteLine(inMessage, "WebSupergoo.ABCUpload5");
    }

    public static void WriteException(Exception inException) {
      Write(inException.ToString());
    }
  }
}
