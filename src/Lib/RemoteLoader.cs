/*
 * Declares a MarshalByRefObject whose instances cross application domains by reference; LoadIDA is
 * empty.
 */
using System;

namespace WeldeMex.WelleRix.Lib {
  public class RemoteLoader : MarshalByRefObject {
    public RemoteLoader() {
    }

    public void LoadIDA() {
    }
  }
}
