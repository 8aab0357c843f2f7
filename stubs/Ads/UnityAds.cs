// Stand-in for Unity Ads (UnityEngine.Advertisements): after Initialize every zone is ready (none
// while `fill` is off); a show plays through at once and reports Finished, or Failed when not ready.
using System;

namespace UnityEngine.Advertisements {
  public enum ShowResult { Failed, Finished }

  public class ShowOptions {
    public Action<ShowResult> resultCallback { get; set; }
  }

  public static class Advertisement {
    /// <summary>For tests: while false, no zone is ready.</summary>
    public static bool fill = true;
    public static string gameId;
    public static bool testMode, isInitialized;
    public static int shows;

    static Advertisement() {
      Player.onReset += () => { fill = true; gameId = null; testMode = isInitialized = false; shows = 0; };
    }

    public static void Initialize(string gameId, bool testMode) {
      Advertisement.gameId = gameId;
      Advertisement.testMode = testMode;
      isInitialized = true;
    }

    public static bool IsReady(string zoneId) => isInitialized && fill;

    public static void Show(string zoneId, ShowOptions options) {
      var ready = IsReady(zoneId);
      if (ready) shows++;
      options?.resultCallback?.Invoke(ready ? ShowResult.Finished : ShowResult.Failed);
    }
  }
}
