// Stand-in for the MoPub Unity plugin (MoPub, MoPubAndroid, MoPubManager): a created banner or a
// requested interstitial loads at once (or fails while `fill` is off); a shown interstitial is used up.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition { BottomCenter }

public static class MoPub {
  /// <summary>For tests: while false, banners and interstitials fail to load.</summary>
  public static bool fill = true;
  public static readonly HashSet<string> interstitials = new HashSet<string>();

  static MoPub() {
    Player.onReset += () => {
      fill = true; interstitials.Clear();
      MoPubAndroid.bannerAdUnitId = null; MoPubAndroid.bannerVisible = false; MoPubAndroid.interstitialsShown = 0;
      MoPubManager.onAdClickedEvent = MoPubManager.onAdCollapsedEvent = MoPubManager.onAdExpandedEvent =
        MoPubManager.onAdFailedEvent = MoPubManager.onInterstitialClickedEvent =
        MoPubManager.onInterstitialDismissedEvent = MoPubManager.onInterstitialFailedEvent =
        MoPubManager.onInterstitialLoadedEvent = MoPubManager.onInterstitialShownEvent = null;
      MoPubManager.onAdLoadedEvent = null;
      MoPubManager.onRewardedVideoLoadedEvent = MoPubManager.onRewardedVideoFailedEvent =
        MoPubManager.onRewardedVideoExpiredEvent = MoPubManager.onRewardedVideoFailedToPlayEvent =
        MoPubManager.onRewardedVideoReceivedRewardEvent = null;
    };
  }

  public static void requestInterstitialAd(string adUnitId, string keywords) {
    if (!fill) MoPubManager.onInterstitialFailedEvent?.Invoke();
    else if (interstitials.Add(adUnitId)) MoPubManager.onInterstitialLoadedEvent?.Invoke();
  }
}

public static class MoPubAndroid {
  /// <summary>The height in dp a loaded banner reports.</summary>
  const float bannerHeight = 50;
  public static string bannerAdUnitId;
  public static bool bannerVisible;
  public static int interstitialsShown;

  /// <summary>
  /// The position is ignored and nothing is drawn; the banner is only recorded by its ad unit id.
  /// </summary>
  public static void createBanner(string adUnitId, MoPubAdPosition position) {
    bannerAdUnitId = adUnitId;
    bannerVisible = true;
    if (MoPub.fill) MoPubManager.onAdLoadedEvent?.Invoke(bannerHeight);
    else MoPubManager.onAdFailedEvent?.Invoke();
  }

  public static void showBanner(bool show) { bannerVisible = show; }

  public static void showInterstitialAd(string adUnitId) {
    if (!MoPub.interstitials.Remove(adUnitId)) {
      MoPubManager.onInterstitialFailedEvent?.Invoke();
      return;
    }
    interstitialsShown++;
    MoPubManager.onInterstitialShownEvent?.Invoke();
    MoPubManager.onInterstitialDismissedEvent?.Invoke();
  }
}

public static class MoPubManager {
  /// <summary>
  /// No call here raises the click, expand or collapse events, nor any of the rewarded-video events
  /// declared below.
  /// </summary>
  public static Action onAdClickedEvent, onAdCollapsedEvent, onAdExpandedEvent, onAdFailedEvent,
    onInterstitialClickedEvent, onInterstitialDismissedEvent, onInterstitialFailedEvent,
    onInterstitialLoadedEvent, onInterstitialShownEvent;
  public static Action<float> onAdLoadedEvent;
  public static Action<string> onRewardedVideoLoadedEvent, onRewardedVideoFailedEvent, onRewardedVideoExpiredEvent,
    onRewardedVideoFailedToPlayEvent, onRewardedVideoReceivedRewardEvent;
}
