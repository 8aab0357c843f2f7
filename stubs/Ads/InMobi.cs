// Stand-in for the C# side of InMobi's Unity plugin (InMobiAndroid, InMobiAndroidManager): init
// records the app id, a created banner loads at once (or fails while `fill` is off).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum IMErrorCode { NO_FILL }
public enum InMobiAdSize { BANNER, LEADERBOARD }
public enum InMobiAdPosition { TOP_CENTER, BOTTOM_CENTER }

public static class InMobiAndroid {
  /// <summary>For tests: while false, banner requests fail with NO_FILL.</summary>
  public static bool fill = true;
  public static string appId, bannerAppId;
  public static bool bannerShown;

  static InMobiAndroid() {
    Player.onReset += () => {
      fill = true; appId = bannerAppId = null; bannerShown = false;
      InMobiAndroidManager.onBannerInteractionEvent = InMobiAndroidManager.onInterstitialInteractionEvent = null;
      InMobiAndroidManager.onBannerRequestFailedEvent = InMobiAndroidManager.onInterstitialFailedEvent = null;
      InMobiAndroidManager.onBannerRequestSucceededEvent = InMobiAndroidManager.onDismissBannerScreenEvent =
        InMobiAndroidManager.onDismissInterstitialScreenEvent = InMobiAndroidManager.onInterstitialLoadedEvent =
        InMobiAndroidManager.onLeaveApplicationEvent = InMobiAndroidManager.onShowBannerScreenEvent =
        InMobiAndroidManager.onShowInterstitialScreenEvent = null;
    };
  }

  public static void init(string appId, Dictionary<string, string> extras) {
    InMobiAndroid.appId = appId;
  }

  /// <summary>
  /// Position, size and refreshInterval are ignored and no refresh ever follows; no call here
  /// raises a banner interaction event or any interstitial event.
  /// </summary>
  public static void createBanner(InMobiAdPosition position, string appId, InMobiAdSize size, int refreshInterval) {
    bannerAppId = appId;
    bannerShown = fill;
    if (fill) InMobiAndroidManager.onBannerRequestSucceededEvent?.Invoke();
    else InMobiAndroidManager.onBannerRequestFailedEvent?.Invoke(IMErrorCode.NO_FILL);
  }

  public static void destroyBanner() { bannerShown = false; }
}

public static class InMobiAndroidManager {
  public static Action<Dictionary<string, object>> onBannerInteractionEvent, onInterstitialInteractionEvent;
  public static Action<IMErrorCode> onBannerRequestFailedEvent, onInterstitialFailedEvent;
  public static Action onBannerRequestSucceededEvent, onDismissBannerScreenEvent, onDismissInterstitialScreenEvent,
    onInterstitialLoadedEvent, onLeaveApplicationEvent, onShowBannerScreenEvent, onShowInterstitialScreenEvent;
}
