// Stand-in for the StartApp Unity wrapper (StartApp.StartAppWrapper): banners are recorded by
// position, a loaded ad arrives at once (or fails while `fill` is off), a shown ad plays through.
using System.Collections.Generic;
using UnityEngine;

namespace StartApp {
  public class StartAppWrapper {
    public enum BannerType { AUTOMATIC, STANDARD, THREE_D }
    public enum BannerPosition { BOTTOM, TOP }
    public enum InterstitialMode { AUTOMATIC, FULLPAGE, OVERLAY, OFFERWALL }

    public interface AdEventListener {
      void onReceiveAd();
      void onFailedToReceiveAd();
    }

    public interface AdDisplayListener {
      void adHidden();
      void adDisplayed();
      void adClicked();
    }

    /// <summary>For tests: while false, every load fails.</summary>
    public static bool fill = true;
    public static string appId, developerId;
    public static bool enableReturnAds;
    public static readonly Dictionary<BannerPosition, BannerType> banners = new Dictionary<BannerPosition, BannerType>();
    public static int adsShown;
    bool loaded;

    static StartAppWrapper() {
      Player.onReset += () => {
        fill = true; appId = developerId = null; enableReturnAds = false; banners.Clear(); adsShown = 0;
      };
    }

    public StartAppWrapper(string appId, string developerId, bool enableReturnAds) {
      StartAppWrapper.appId = appId;
      StartAppWrapper.developerId = developerId;
      StartAppWrapper.enableReturnAds = enableReturnAds;
    }

    public void addBanner(BannerType type, BannerPosition position) { banners[position] = type; }

    public void removeBanner(BannerPosition position) { banners.Remove(position); }

    /// <summary>
    /// The interstitial mode is ignored; every mode loads the same ad.
    /// </summary>
    public void loadAd(InterstitialMode mode, AdEventListener listener) {
      loaded = fill;
      if (fill) listener.onReceiveAd();
      else listener.onFailedToReceiveAd();
    }

    public void showAd(AdDisplayListener listener = null) {
      if (!loaded) return;
      loaded = false;
      adsShown++;
      // adClicked is never called, since nothing here taps the ad.
      listener?.adDisplayed();
      listener?.adHidden();
    }
  }
}
