// Stand-in for the Vungle Unity SDK: after init an ad is available (none while `fill` is off); a
// played ad runs through at once: started, viewed in full, ended.
using System;
using UnityEngine;

public static class Vungle {
  /// <summary>For tests: while false, no ad is available.</summary>
  public static bool fill = true;
  /// <summary>The length of an ad, reported as watched in full.</summary>
  public static double adSeconds = 15;
  public static string androidAppId, iosAppId;
  public static int adsPlayed;

  public static event Action onAdStartedEvent, onAdEndedEvent;
  public static event Action<double, double> onAdViewedEvent;

  static Vungle() {
    Player.onReset += () => {
      fill = true; adSeconds = 15; androidAppId = iosAppId = null; adsPlayed = 0;
      onAdStartedEvent = onAdEndedEvent = null; onAdViewedEvent = null;
    };
  }

  public static void init(string androidAppId, string iosAppId) {
    Vungle.androidAppId = androidAppId;
    Vungle.iosAppId = iosAppId;
  }

  public static bool isAdvertAvailable() => androidAppId != null && fill;

  public static void playAd(bool incentivized, string user) {
    if (!isAdvertAvailable()) return;
    adsPlayed++;
    onAdStartedEvent?.Invoke();
    onAdViewedEvent?.Invoke(adSeconds, adSeconds);
    onAdEndedEvent?.Invoke();
  }
}
