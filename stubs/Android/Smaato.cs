// Stand-in for Smaato's Java side: com.smaato.soma.SomaUnityPlugin's static mBannerView (driven by
// the C# SomaUnityPlugin in stubs/Smaato) and com.smaato.soma.interstitial.Interstitial with its ad
// and user settings. Loads fill unless SomaUnityPlugin.fill is off; a show plays through at once.
using UnityEngine;

namespace AndroidJava {
  [JavaClass("com.smaato.soma.SomaUnityPlugin")]
  public static class SomaJavaPlugin {
    public static SomaBannerView mBannerView;
    static SomaJavaPlugin() { Player.onReset += () => mBannerView = null; }
  }

  public class SomaBannerView : View {
    public long publisherId, adSpaceId;
    public int adSize, adPlacement, adType, autoReloadFrequency;
    public string searchQuery, keywordList;
    public bool coppa, locationUpdate, autoReload, scalingEnabled = true, hasAd;

    public void setScalingEnabled(bool enabled) { scalingEnabled = enabled; }

    internal void load() {
      hasAd = SomaUnityPlugin.fill;
      UnityPlayer.sendMessage(() => SomaEventManager.bannerLoaded(hasAd));
    }
  }

  [JavaClass("com.smaato.soma.interstitial.Interstitial")]
  public class SomaInterstitial {
    public class AdSettings {
      public long publisherId, adspaceId;
      public void setPublisherId(long id) { publisherId = id; }
      public void setAdspaceId(long id) { adspaceId = id; }
    }

    public class UserSettings {
      public bool coppa;
      public string searchQuery, keywordList;
      public void setCOPPA(bool coppa) { this.coppa = coppa; }
      public void setSearchQuery(string query) { searchQuery = query; }
      public void setKeywordList(string keywords) { keywordList = keywords; }
    }

    public readonly AdSettings adSettings = new AdSettings();
    public readonly UserSettings userSettings = new UserSettings();
    public bool locationUpdateEnabled;
    AndroidJavaProxy listener;
    bool ready;

    public SomaInterstitial(Activity activity) {}

    public AdSettings getAdSettings() => adSettings;
    public UserSettings getUserSettings() => userSettings;
    public void setLocationUpdateEnabled(bool enabled) { locationUpdateEnabled = enabled; }
    public void setInterstitialAdListener(AndroidJavaProxy listener) { this.listener = listener; }
    public bool isInterstitialReady() => ready;

    /// <summary>
    /// onReadyToShow or onFailedToLoadAd reaches the listener before this returns, unlike Smaato's
    /// interstitial, which calls back after its network fetch.
    /// </summary>
    public void asyncLoadNewBanner() {
      ready = SomaUnityPlugin.fill;
      Java.callback(listener, ready ? "onReadyToShow" : "onFailedToLoadAd");
    }

    public void show() {
      if (!ready) return;
      ready = false;
      Java.callback(listener, "onWillShow");
      Java.callback(listener, "onWillClose");
    }
  }
}
