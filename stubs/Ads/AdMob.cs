// Stand-in for Prime31's AdMob plugin: a banner or interstitial request loads at once (or fails
// while `fill` is off); a shown interstitial is used up. Nothing is rendered.
using System;
using UnityEngine;

namespace Prime31 {
  public enum AdMobBanner { Phone_320x50, Tablet_728x90, SmartBanner }
  public enum AdMobLocation { TopCenter, BottomCenter }

  public static class AdMob {
    /// <summary>For tests: while false, every request fails for want of an ad.</summary>
    public static bool fill = true;
    public static bool? childDirected;
    public static string bannerId, interstitialId;
    public static bool bannerShown, interstitialReady;
    public static int interstitialsShown;

    public static event Action receivedAdEvent, interstitialReceivedAdEvent;
    public static event Action<string> failedToReceiveAdEvent, interstitialFailedToReceiveAdEvent;

    static AdMob() {
      Player.onReset += () => {
        fill = true; childDirected = null; bannerId = interstitialId = null;
        bannerShown = interstitialReady = false; interstitialsShown = 0;
        receivedAdEvent = interstitialReceivedAdEvent = null;
        failedToReceiveAdEvent = interstitialFailedToReceiveAdEvent = null;
      };
    }

    public static void setTagForChildDirectedTreatment(bool value) { childDirected = value; }

    public static void createBanner(string androidId, string iosId, AdMobBanner size, AdMobLocation location) {
      bannerId = androidId;
      bannerShown = fill;
      if (fill) receivedAdEvent?.Invoke();
      else failedToReceiveAdEvent?.Invoke("No fill");
    }

    public static void destroyBanner() { bannerShown = false; }

    public static void requestInterstital(string androidId, string iosId) {
      interstitialId = androidId;
      interstitialReady = fill;
      if (fill) interstitialReceivedAdEvent?.Invoke();
      else interstitialFailedToReceiveAdEvent?.Invoke("No fill");
    }

    public static bool isInterstitalReady() => interstitialReady;

    public static void displayInterstital() {
      if (!interstitialReady) return;
      interstitialReady = false;
      interstitialsShown++;
    }
  }
}
