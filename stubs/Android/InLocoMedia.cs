// Stand-in for InLocoMedia's Java SDK (in.ubee.*: UbeeOptions, Ubee, ads.AdView, ads.AdType,
// ads.interstitial.InterstitialAd) and the game's adapter listener
// (com.beltelor.inlocomedia_unity_adapter.InterstitialListener). A load fills unless Ubee.fill is off.
using UnityEngine;

namespace AndroidJava {
  [JavaClass("in.ubee.api.UbeeOptions")]
  public class UbeeOptions {
    static readonly UbeeOptions instance = new UbeeOptions();
    public string adsKey, adsSecret;
    public bool logEnabled;

    public static UbeeOptions getInstance(Activity context) => instance;
    public void setAdsKey(string key, string secret) {
      adsKey = key;
      adsSecret = secret;
    }
    public void setLogEnabled(bool enabled) { logEnabled = enabled; }
  }

  [JavaClass("in.ubee.api.Ubee")]
  public static class Ubee {
    public static bool fill = true;
    public static UbeeOptions options;

    static Ubee() { Player.onReset += () => fill = true; }

    public static void init(Activity context, UbeeOptions options) { Ubee.options = options; }
  }

  [JavaClass("in.ubee.api.ads.AdType")]
  public enum AdType { SMART_BANNER }

  [JavaClass("in.ubee.api.ads.AdView")]
  public class UbeeAdView : View {
    public AdType type;
    public bool loaded, paused;

    public UbeeAdView(Activity context) {}

    public void setType(AdType type) { this.type = type; }
    public void loadAd() { loaded = Ubee.fill; }
    public bool isLoaded() => loaded;
    public void onPause() { paused = true; }
    public void onResume() { paused = false; }
  }

  [JavaClass("in.ubee.api.ads.interstitial.InterstitialAd")]
  public class UbeeInterstitialAd {
    public enum AdError { NO_FILL }
    InLocoInterstitialListener listener;
    bool ready;

    public UbeeInterstitialAd(Activity context) {}

    public void setInterstitialAdListener(InLocoInterstitialListener listener) { this.listener = listener; }

    /// <summary>
    /// The listener hears onAdReady or onAdError before loadAd returns, while the SDK's
    /// interstitial answers only after fetching an ad over the network.
    /// </summary>
    public void loadAd() {
      ready = Ubee.fill;
      if (ready) listener?.on("onAdReady", this);
      else listener?.on("onAdError", this, AdError.NO_FILL);
    }

    /// <summary>
    /// onAdOpened and onAdClosed both fire inside show, whereas the SDK's interstitial stays open
    /// until the user closes it.
    /// </summary>
    public void show() {
      if (!ready) return;
      ready = false;
      listener?.on("onAdOpened", this);
      listener?.on("onAdClosed", this);
    }
  }

  /// <summary>The adapter forwards each Java callback to the C# listener by name.</summary>
  [JavaClass("com.beltelor.inlocomedia_unity_adapter.InterstitialListener")]
  public class InLocoInterstitialListener {
    readonly AndroidJavaProxy listener;
    public InLocoInterstitialListener(AndroidJavaProxy listener) { this.listener = listener; }
    internal void on(string method, params object[] args) { Java.callback(listener, method, args); }
  }
}
