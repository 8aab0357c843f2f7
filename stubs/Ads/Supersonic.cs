// Stand-in for the Supersonic Unity SDK (Supersonic.Agent, SupersonicEvents): after init an
// interstitial and a rewarded video are available (none while `fill` is off); shows play through
// (a rewarded video is closed before its end while `watchToEnd` is off).
using System;
using UnityEngine;

public class Supersonic {
  /// <summary>For tests: while false, nothing is available.</summary>
  public static bool fill = true;
  /// <summary>For tests: while false, the user closes a rewarded video before its end.</summary>
  public static bool watchToEnd = true;
  public static Supersonic Agent { get; private set; } = new Supersonic();

  public bool started, rewardedVideoInitialized, interstitialInitialized;
  public string appKey, userId, lastPlacement;
  public int interstitialsShown, rewardedVideosShown;

  static Supersonic() {
    Player.onReset += () => {
      fill = watchToEnd = true;
      Agent = new Supersonic();
      SupersonicEvents.onVideoEndEvent = SupersonicEvents.onVideoStartEvent = SupersonicEvents.onInterstitialAdClickedEvent =
        SupersonicEvents.onInterstitialAdClosedEvent = SupersonicEvents.onInterstitialShowSuccessEvent =
        SupersonicEvents.onRewardedVideoAdClosedEvent = null;
      SupersonicEvents.onVideoAvailabilityChangedEvent = SupersonicEvents.onInterstitialAvailabilityEvent = null;
      SupersonicEvents.onInterstitialInitFailEvent = SupersonicEvents.onInterstitialShowFailEvent =
        SupersonicEvents.onRewardedVideoAdRewardedEvent = SupersonicEvents.onRewardedVideoShowFailEvent = null;
    };
  }

  public void start() { started = true; }

  public void initRewardedVideo(string appKey, string userId) {
    this.appKey = appKey;
    this.userId = userId;
    rewardedVideoInitialized = true;
    SupersonicEvents.onVideoAvailabilityChangedEvent?.Invoke(isRewardedVideoAvailable());
  }

  public void initInterstitial(string appKey, string userId) {
    this.appKey = appKey;
    this.userId = userId;
    interstitialInitialized = true;
    SupersonicEvents.onInterstitialAvailabilityEvent?.Invoke(isInterstitialAdAvailalbe());
  }

  public bool isInterstitialAdAvailalbe() => interstitialInitialized && fill;

  public void showInterstitial() {
    if (!isInterstitialAdAvailalbe()) {
      SupersonicEvents.onInterstitialShowFailEvent?.Invoke("No ad available");
      return;
    }
    interstitialsShown++;
    SupersonicEvents.onInterstitialShowSuccessEvent?.Invoke();
    SupersonicEvents.onInterstitialAdClosedEvent?.Invoke();
  }

  public bool isRewardedVideoAvailable() => rewardedVideoInitialized && fill;

  public void showRewardedVideo(string placement) {
    if (!isRewardedVideoAvailable()) {
      SupersonicEvents.onRewardedVideoShowFailEvent?.Invoke("No ad available");
      return;
    }
    lastPlacement = placement;
    rewardedVideosShown++;
    SupersonicEvents.onVideoStartEvent?.Invoke();
    if (watchToEnd) {
      SupersonicEvents.onVideoEndEvent?.Invoke();
      SupersonicEvents.onRewardedVideoAdRewardedEvent?.Invoke(placement);
    }
    SupersonicEvents.onRewardedVideoAdClosedEvent?.Invoke();
  }
}

/// <summary>
/// No call here raises onInterstitialAdClickedEvent or onInterstitialInitFailEvent: nothing taps an
/// ad and init never fails.
/// </summary>
public class SupersonicEvents : MonoBehaviour {
  public static Action onVideoEndEvent, onVideoStartEvent, onInterstitialAdClickedEvent, onInterstitialAdClosedEvent,
    onInterstitialShowSuccessEvent, onRewardedVideoAdClosedEvent;
  public static Action<bool> onVideoAvailabilityChangedEvent, onInterstitialAvailabilityEvent;
  public static Action<string> onInterstitialInitFailEvent, onInterstitialShowFailEvent, onRewardedVideoAdRewardedEvent,
    onRewardedVideoShowFailEvent;
}
