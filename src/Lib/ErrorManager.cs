using System;
using System.Collections.Generic;

namespace WeldeMex.WelleRix.Lib {
  /// <summary>
  /// Collects the system errors raised while parse definitions are read or saved, so the
  /// caller can check them after the call instead of catching exceptions.
  /// </summary>
  public class ErrorManager {
    private readonly List<string> systemErrors = new List<string>();

    public void AddSystemError(Exception e) {
      this.systemErrors.Add(e.ToString());
    }

    public void AddSystemError(string message, string description) {
      this.systemErrors.Add(description + ": " + message);
    }

    public bool HasErrors() {
      return this.systemErrors.Count > 0;
    }
  }
}
