using System;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger {
  /// <summary>Levelled logging, printed through Unity's Debug.</summary>
  public static class Log {
    public enum Level : byte { NONE, ERROR, WARN, INFO, DEBUG }

    public static Level level = Level.INFO;

    public static bool isDebug { get { return level >= Level.DEBUG; } }
    public static bool isInfo { get { return level >= Level.INFO; } }

    /// <summary>Debug logging that stays in release builds.</summary>
    public static void rdebug(object o) { if (isDebug) Debug.Log("[DEBUG]> " + o); }
    public static void info(object o) { if (isInfo) Debug.Log("[INFO]> " + o); }
    public static void warn(object o) { if (level >= Level.WARN) Debug.LogWarning("[WARN]> " + o); }

    /// <summary>An exception goes to Unity as an exception, so error reporting sees it.</summary>
    public static void error(object o) {
      if (level < Level.ERROR) return;
      var e = o as Exception;
      if (e != null) Debug.LogException(e);
      else Debug.LogError("[ERROR]> " + o);
    }
  }

  public static class ReadLogLevel {
    public const string PREF_KEY = "log-level";

    /// <summary>The level the user saved, if any.</summary>
    public static Option<Log.Level> read() {
      Log.Level l;
      var saved = PlayerPrefs.GetString(PREF_KEY, "");
      return saved != "" && Enum.TryParse(saved, true, out l) ? F.some(l) : F.none<Log.Level>();
    }
  }
}
