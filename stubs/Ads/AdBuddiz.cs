// Stand-in for the AdBuddiz Unity SDK: caching loads an interstitial at once and again after each
// show, a rewarded-video fetch loads one video (both fail while `fill` is off); shows play through, a
// rewarded video's outcome arriving on the next frame as a plugin's message does.
using System;
using UnityEngine;

public static class AdBuddizBinding {
  public enum ABLogLevel { Info }

  /// <summary>For tests: while false, caching and fetching find no ad.</summary>
  public static bool fill = true;
  public static bool testMode, caching, adReady;
  public static ABLogLevel logLevel;
  public static string androidPublisherKey, iosPublisherKey;
  public static int adsShown;

  static AdBuddizBinding() {
    Player.onReset += () => {
      fill = true; testMode = caching = adReady = false; logLevel = default;
      androidPublisherKey = iosPublisherKey = null; adsShown = 0;
      RewardedVideo.ready = false; RewardedVideo.shown = 0;
      AdBuddizManager.didCacheAd = AdBuddizManager.didClick = AdBuddizManager.didHideAd = AdBuddizManager.didShowAd = null;
      AdBuddizManager.didFailToShowAd = null;
      AdBuddizRewardedVideoManager.didFetch = AdBuddizRewardedVideoManager.didComplete = null;
      AdBuddizRewardedVideoManager.didNotComplete = null;
      AdBuddizRewardedVideoManager.didFail = null;
    };
  }

  public static void SetTestModeActive() { testMode = true; }
  public static void SetLogLevel(ABLogLevel level) { logLevel = level; }
  public static void SetAndroidPublisherKey(string key) { androidPublisherKey = key; }
  public static void SetIOSPublisherKey(string key) { iosPublisherKey = key; }

  public static void CacheAds() {
    caching = true;
    cache();
  }

  static void cache() {
    if (adReady) return;
    adReady = fill;
    if (fill) AdBuddizManager.didCacheAd?.Invoke();
  }

  public static bool IsReadyToShowAd() => adReady;

  public static void ShowAd() {
    if (!adReady) {
      AdBuddizManager.didFailToShowAd?.Invoke("NO_MORE_AVAILABLE_ADS");
      return;
    }
    adReady = false;
    adsShown++;
    AdBuddizManager.didShowAd?.Invoke();
    AdBuddizManager.didHideAd?.Invoke();
    if (caching) cache();
  }

  public static class RewardedVideo {
    public static bool ready;
    public static int shown;

    public static void Fetch() {
      ready = fill;
      if (fill) AdBuddizRewardedVideoManager.didFetch?.Invoke();
      else AdBuddizRewardedVideoManager.didFail?.Invoke("NO_MORE_AVAILABLE_ADS");
    }

    public static bool IsReadyToShow() => ready;

    public static void Show() {
      if (!ready) {
        AdBuddizRewardedVideoManager.didFail?.Invoke("NO_MORE_AVAILABLE_ADS");
        return;
      }
      ready = false;
      shown++;
      AndroidJava.UnityPlayer.sendMessage(() => AdBuddizRewardedVideoManager.didComplete?.Invoke());
    }
  }
}

public static class AdBuddizManager {
  public static Action didCacheAd, didClick, didHideAd, didShowAd;
  public static Action<string> didFailToShowAd;
}

public static class AdBuddizRewardedVideoManager {
  public static Action didFetch, didComplete, didNotComplete;
  public static Action<string> didFail;
}
