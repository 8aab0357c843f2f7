// Stand-in for the game's Java WapStart adapter (com.beltelor.wapstart.Wapstart): caching makes an
// interstitial or banner ready unless fill is off; an interstitial show plays through at once.
using UnityEngine;

namespace AndroidJava {
  [JavaClass("com.beltelor.wapstart.Wapstart")]
  public class Wapstart {
    public static bool fill = true;
    public readonly int appId;
    public readonly string ip;
    public int interstitialWidth, interstitialHeight, bannerWidth, bannerHeight, tabletBannerWidth, tabletBannerHeight;
    public int[] interstitialTypes, bannerTypes;
    public bool bannerShowing;
    bool interstitialCached, bannerCached;

    static Wapstart() { Player.onReset += () => fill = true; }

    public Wapstart(int appId, string ip) {
      this.appId = appId;
      this.ip = ip;
    }

    public void setInterstitialImageSize(int width, int height) { interstitialWidth = width; interstitialHeight = height; }
    public void setBannerImageSize(int width, int height) { bannerWidth = width; bannerHeight = height; }
    public void setTabletBannerImageSize(int width, int height) { tabletBannerWidth = width; tabletBannerHeight = height; }
    public void setInterstitialTypes(int[] types) { interstitialTypes = types; }
    public void setBannerTypes(int[] types) { bannerTypes = types; }

    public void cacheInterstitial() { interstitialCached = fill; }

    public bool showInterstitial() {
      if (!interstitialCached) return false;
      interstitialCached = false;
      return true;
    }

    public void cacheBanner() { bannerCached = fill; }
    public bool showBanner() => bannerShowing = bannerCached;
    public void hideBanner() { bannerShowing = false; }
  }
}
