// Stand-in for the AdColony Unity SDK: configuring makes each zone's video available (none while
// `fill` is off); a shown video plays through at once.
using System;
using UnityEngine;

public static class AdColony {
  /// <summary>For tests: while false, no zone has a video.</summary>
  public static bool fill = true;
  public static string appVersion, appId;
  public static string[] zoneIds;
  public static int videosShown;

  public static event Action<bool, string> OnAdAvailabilityChange;
  public static event Action<bool, string, int> OnV4VCResult;
  public static event Action OnVideoStarted;
  public static event Action<bool> OnVideoFinished;

  static AdColony() {
    Player.onReset += () => {
      fill = true; appVersion = appId = null; zoneIds = null; videosShown = 0;
      OnAdAvailabilityChange = null; OnV4VCResult = null; OnVideoStarted = null; OnVideoFinished = null;
    };
  }

  public static void Configure(string appVersion, string appId, params string[] zoneIds) {
    AdColony.appVersion = appVersion;
    AdColony.appId = appId;
    AdColony.zoneIds = zoneIds;
    foreach (var zone in zoneIds) OnAdAvailabilityChange?.Invoke(fill, zone);
  }

  public static void ShowVideoAd() {
    var available = appId != null && fill;
    if (available) {
      videosShown++;
      OnVideoStarted?.Invoke();
    }
    OnVideoFinished?.Invoke(available);
  }
}
