// Stand-in for the AppLovin Unity plugin: its default plugin records the SDK key and listener, shows
// and hides the banner, and a preloaded interstitial is ready at once (none while `fill` is off).
// Its events go to the listener object as the message onAppLovinEventReceived(event).
using UnityEngine;

public class AppLovin {
  /// <summary>For tests: while false, preloading finds no interstitial.</summary>
  public static bool fill = true;
  static AppLovin plugin = new AppLovin();

  public string sdkKey, adListener;
  public bool initialized, bannerShown, interstitialReady;
  public float bannerHorizontal, bannerVertical;
  public int interstitialsShown;

  static AppLovin() {
    Player.onReset += () => { fill = true; plugin = new AppLovin(); };
  }

  public static AppLovin getDefaultPlugin() => plugin;

  public void setSdkKey(string key) { sdkKey = key; }
  public void initializeSdk() { initialized = true; }
  public void setAdListener(string gameObjectName) { adListener = gameObjectName; }

  public void setAdPosition(float horizontal, float vertical) {
    bannerHorizontal = horizontal;
    bannerVertical = vertical;
  }

  void send(string ev) {
    foreach (var t in Object.FindObjectsOfType<Transform>())
      if (t.gameObject.name == adListener) t.gameObject.SendMessage("onAppLovinEventReceived", ev);
  }

  public void showAd() {
    bannerShown = true;
    send("DISPLAYEDBANNER");
  }

  public void hideAd() { bannerShown = false; }

  public void preloadInterstitial() {
    interstitialReady = fill;
    send(fill ? "LOADEDINTER" : "LOADINTERFAILED");
  }

  public bool hasPreloadedInterstitial() => interstitialReady;

  public void showInterstitial() {
    if (!interstitialReady) return;
    interstitialReady = false;
    interstitialsShown++;
    send("DISPLAYEDINTER");
    send("HIDDENINTER");
  }
}
