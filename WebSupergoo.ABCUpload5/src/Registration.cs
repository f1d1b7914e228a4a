namespace WebSupergoo.ABCUpload5 {
  using System.ComponentModel;

  /// <summary>
  /// The component's registration check. This build holds no serial validation, so no serial is
  /// accepted: the check refuses, and every job behind it stops with this exception.
  /// </summary>
  internal class Registration {
    /// <summary>
    /// Not registered, so not the lite registration either.
    /// </summary>
    public static bool IsLite {
      get { return false; }
    }

    public static void x4() {
      throw new LicenseException(typeof(ProgressModule), null, "The upload component is not registered: no valid serial.");
    }
  }
}
