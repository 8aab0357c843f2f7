// Stand-in for Smaato's Unity plugin (SomaUnityPlugin, SomaEventManager). It drives the Java banner
// stand-in (stubs/Android/Smaato.cs), which answers a load on the next frame through
// SomaEventManager's events. Loads fill unless fill is off.
using System;
using AndroidJava;
using UnityEngine;

public static class SomaUnityPlugin {
  public static bool fill = true;

  static SomaUnityPlugin() { Player.onReset += () => fill = true; }

  public static AndroidJavaObject activity =>
    new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

  static SomaBannerView banner => SomaJavaPlugin.mBannerView;

  /// <summary>The banner view goes into a container added to the activity's decor view.</summary>
  public static void initBannerView(long pubId, long adSpaceID, int adSize, int adPlacement) {
    var container = new View();
    container.addView(SomaJavaPlugin.mBannerView = new SomaBannerView {
      publisherId = pubId, adSpaceId = adSpaceID, adSize = adSize, adPlacement = adPlacement
    }, null);
    UnityPlayer.currentActivity.decorView.addView(container, null);
  }

  public static void setAdType(int type) { banner.adType = type; }
  public static void setSearchQuery(string query) { banner.searchQuery = query; }
  public static void setKeywordList(string keywords) { banner.keywordList = keywords; }
  public static void setCOPPA(bool coppa) { banner.coppa = coppa; }
  public static void setLocationUpdateEnabled(bool enabled) { banner.locationUpdate = enabled; }
  public static void asyncLoadNewBanner() { banner.load(); }
  public static void showView() { banner.setVisibility(View.VISIBLE); }
  public static void hideView() { banner.setVisibility(View.GONE); }
  public static void setAutoReloadFrequency(int seconds) { banner.autoReloadFrequency = seconds; }
  public static void setAutoReloadEnabled(bool enabled) { banner.autoReload = enabled; }
}

public class SomaEventManager : MonoBehaviour {
  public static event Action onReceiveBannerEvent, noAdAvailableEvent, onWillOpenLandingPageEvent, onWillCloseLandingPageEvent;

  internal static void bannerLoaded(bool filled) { (filled ? onReceiveBannerEvent : noAdAvailableEvent)?.Invoke(); }
}
