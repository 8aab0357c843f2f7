// Stand-in for the Chartboost Unity SDK (ChartboostSDK): caching makes an interstitial or rewarded
// video ready (or fails while `fill` is off); a show plays through at once, firing its events (a
// rewarded video is dismissed before its end while `watchToEnd` is off).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
  public enum CBImpressionError { NoAdFound }

  public class CBLocation {
    public static readonly CBLocation Default = new CBLocation("Default");
    readonly string name;

    CBLocation(string name) { this.name = name; }

    public override string ToString() => name;
  }

  public class CBSettings {
    public static readonly CBSettings Instance = new CBSettings();
    public string iosAppId, iosAppSecret, androidAppId, androidAppSecret, amazonAppId, amazonAppSecret;
    public int androidPlatformIndex;

    public void SetIOSAppId(string id) { iosAppId = id; }
    public void SetIOSAppSecret(string secret) { iosAppSecret = secret; }
    public void SetAndroidAppId(string id) { androidAppId = id; }
    public void SetAndroidAppSecret(string secret) { androidAppSecret = secret; }
    public void SetAmazonAppId(string id) { amazonAppId = id; }
    public void SetAmazonAppSecret(string secret) { amazonAppSecret = secret; }
    public void SetAndroidPlatformIndex(int index) { androidPlatformIndex = index; }
  }

  public static class CBExternal {
    /// <summary>True when a Chartboost view was up and took the back press.</summary>
    public static bool onBackPressed() => Chartboost.isImpressionVisible();
  }

  public class Chartboost : MonoBehaviour {
    /// <summary>For tests: while false, every cache request fails with NoAdFound.</summary>
    public static bool fill = true;
    /// <summary>For tests: while false, the user dismisses a rewarded video before its end.</summary>
    public static bool watchToEnd = true;
    /// <summary>The reward a completed rewarded video reports, as the dashboard would set it.</summary>
    public static int reward = 1;
    public static bool autoCacheAds = true;
    public static int interstitialsShown, rewardedVideosShown;
    static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>(), rewardedVideos = new HashSet<CBLocation>();
    /// <summary>
    /// True only while a show's display callbacks run, so isImpressionVisible and
    /// CBExternal.onBackPressed report a visible ad only from inside those handlers; in the SDK the
    /// impression stays up until the user closes it.
    /// </summary>
    static bool impressionVisible;

    /// <summary>
    /// No call here raises any click, more-apps or in-play event, their load failures included, nor
    /// didFailToRecordClick or didPauseClickForConfirmation; in the SDK the click events follow a
    /// user's tap on the ad.
    /// </summary>
    public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial,
      didCacheInterstitial, didDisplayInterstitial, didDismissMoreApps, didCloseMoreApps, didClickMoreApps,
      didCacheMoreApps, didDisplayMoreApps, didDismissRewardedVideo, didCloseRewardedVideo,
      didClickRewardedVideo, didCacheRewardedVideo, didDisplayRewardedVideo, didCacheInPlay;
    public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadMoreApps,
      didFailToRecordClick, didFailToLoadRewardedVideo, didFailToLoadInPlay;
    public static event Action<CBLocation, int> didCompleteRewardedVideo;
    public static event Action didPauseClickForConfirmation;

    static Chartboost() {
      Player.onReset += () => {
        fill = watchToEnd = autoCacheAds = true; reward = 1; interstitialsShown = rewardedVideosShown = 0;
        interstitials.Clear(); rewardedVideos.Clear(); impressionVisible = false;
        didDismissInterstitial = didCloseInterstitial = didClickInterstitial = didCacheInterstitial =
          didDisplayInterstitial = didDismissMoreApps = didCloseMoreApps = didClickMoreApps = didCacheMoreApps =
          didDisplayMoreApps = didDismissRewardedVideo = didCloseRewardedVideo = didClickRewardedVideo =
          didCacheRewardedVideo = didDisplayRewardedVideo = didCacheInPlay = null;
        didFailToLoadInterstitial = didFailToLoadMoreApps = didFailToRecordClick = didFailToLoadRewardedVideo =
          didFailToLoadInPlay = null;
        didCompleteRewardedVideo = null;
        didPauseClickForConfirmation = null;
      };
    }

    public static void setAutoCacheAds(bool autoCache) { autoCacheAds = autoCache; }

    public static bool isImpressionVisible() => impressionVisible;

    public static bool hasInterstitial(CBLocation location) => interstitials.Contains(location);

    public static void cacheInterstitial(CBLocation location) {
      if (!fill) didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
      else if (interstitials.Add(location)) didCacheInterstitial?.Invoke(location);
    }

    public static void showInterstitial(CBLocation location) {
      if (!hasInterstitial(location)) cacheInterstitial(location);
      if (!interstitials.Remove(location)) return;
      interstitialsShown++;
      impressionVisible = true;
      didDisplayInterstitial?.Invoke(location);
      impressionVisible = false;
      didDismissInterstitial?.Invoke(location);
      didCloseInterstitial?.Invoke(location);
      if (autoCacheAds) cacheInterstitial(location);
    }

    public static bool hasRewardedVideo(CBLocation location) => rewardedVideos.Contains(location);

    public static void cacheRewardedVideo(CBLocation location) {
      if (!fill) didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound);
      else if (rewardedVideos.Add(location)) didCacheRewardedVideo?.Invoke(location);
    }

    public static void showRewardedVideo(CBLocation location) {
      if (!hasRewardedVideo(location)) cacheRewardedVideo(location);
      if (!rewardedVideos.Remove(location)) return;
      rewardedVideosShown++;
      impressionVisible = true;
      didDisplayRewardedVideo?.Invoke(location);
      if (watchToEnd) didCompleteRewardedVideo?.Invoke(location, reward);
      impressionVisible = false;
      didDismissRewardedVideo?.Invoke(location);
      didCloseRewardedVideo?.Invoke(location);
      if (autoCacheAds) cacheRewardedVideo(location);
    }
  }
}
