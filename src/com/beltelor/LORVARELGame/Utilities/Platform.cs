/*
 * Reports the running platform and its store as short lower-case strings.
 */
using UnityEngine;

namespace com.beltelor.LORVARELGame.Utilities {
  /// <summary>The running platform's name, and its store as the subname.</summary>
  public static class Platform {
    public static string name {
      get {
        if (Application.isEditor) return "editor";
        switch (Application.platform) {
          case RuntimePlatform.Android: return "android";
          case RuntimePlatform.IPhonePlayer: return "ios";
          // Any other platform gives its lower-cased enum name; RuntimePlatform.WindowsPlayer, for
          // example, gives "windowsplayer".
          default: return Application.platform.ToString().ToLower();
        }
      }
    }

    public static string subname {
      get {
        // There is no editor case here, so in the editor the platform is an editor one and this
        // gives "none".
        switch (Application.platform) {
          case RuntimePlatform.Android: return GeneratedBuildInfo.androidStore;
          case RuntimePlatform.IPhonePlayer: return "appstore";
          default: return "none";
        }
      }
    }
  }
}
