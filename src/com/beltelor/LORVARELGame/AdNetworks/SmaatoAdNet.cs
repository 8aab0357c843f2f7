/*
 * Builds an optional Smaato ad provider from the config. It returns none unless banners or
 * interstitials are enabled and the app runs on Android. A GameObject hosting SomaEventManager
 * raises static plugin events, and those events drive a shared interstitialShowing flag and the
 * banner's local state flags. The banner functions set up the native banner view on the first show
 * and only reveal it on later shows. The interstitial functions wrap a SmaatoInterstitial, whose
 * Java listener proxy turns native callbacks into C# events.
 */
using System;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Config;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  internal class SmaatoAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var bannersEnabled = config.adNetBannersEnabled(a => a.smaatoEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.smaatoEnabled);
      // Both checks must pass: with either kind of ad enabled on a non-Android platform, apply
      // still returns none.
      if (!(bannersEnabled || interstitialsEnabled) || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();
      var cfg = config.smaato;

      // SomaEventManager is attached to a fresh GameObject so that a component exists to raise the
      // static events subscribed below.
      var go = new GameObject();
      go.AddComponent<SomaEventManager>();

      // Shared showing flag. Landing-page opens and interstitial willShow set it to true, and
      // landing-page closes and interstitial willClose set it to false. The base class receives it
      // as the image-interstitial flag.
      var interstitialShowing = RxRef.a(false);

      // These subscriptions only log; the banner closure below adds separate handlers that update
      // hasBanner on the same static events.
      SomaEventManager.onReceiveBannerEvent += logger0("Smaato", "onReceiveBannerEvent");
      SomaEventManager.noAdAvailableEvent += logger0("Smaato", "noAdAvailableEvent");
      SomaEventManager.onWillOpenLandingPageEvent +=
        logger0("Smaato", "onWillOpenLandingPageEvent")
        .andThenSys(() => interstitialShowing.value = true);

      SomaEventManager.onWillCloseLandingPageEvent +=
        logger0("Smaato", "onWillCloseLandingPageEvent")
        .andThenSys(() => interstitialShowing.value = false);

      var banners = bannersEnabled.opt(() => {
        var bannerInited = false;
        // A reload frequency of 0 leaves auto reload off. For example, 30 enables it and passes 30
        // to setAutoReloadFrequency on each show.
        var autoReload = cfg.bannerReloadFrequency != 0;
        var hasBanner = false;
        AndroidJavaObject parentView = null;

        // hasBanner becomes true when a banner arrives and false when no ad is available or a
        // landing page opens. After a click-through, show therefore returns false until a new
        // banner is received.
        SomaEventManager.onReceiveBannerEvent += () => { hasBanner = true; };
        SomaEventManager.noAdAvailableEvent += () => { hasBanner = false; };
        SomaEventManager.onWillOpenLandingPageEvent += () => { hasBanner = false; };

        // hide and show use parentView, which is only assigned once the queued init block has run
        // on the UI thread.
        Action hide = () => {
          SomaUnityPlugin.hideView();
          parentView.Call("setVisibility", 8);
        };

        Action show = () => {
          parentView.Call("setVisibility", 0);
          SomaUnityPlugin.showView();
        };

        return new BannerFns(
          type => {
            if (Log.isDebug) Log.rdebug(string.Format("Smaato: showing banner [position:{0}]", type));
            // The first call only queues initialisation and falls through to return false. Every
            // later call returns true only when hasBanner is set, so the position type passed on
            // the first call fixes the placement for good.
            if (!bannerInited) {
              bannerInited = true;
              AndroidActivity.runOnUI(() => {
                SomaUnityPlugin.initBannerView(
                  pubId: cfg.publisherId, adSpaceID: cfg.bannerAdSpaceId,
                  adSize: isTablet ? 2 : 0,
                  adPlacement:
                    type == BannerCfg.Type.Top 
                      ? 0 
                      : 1
                );

                // The banner view is read from the Java plugin's static mBannerView field so that
                // its parent view can be toggled by hide and show.
                var somaClass = new AndroidJavaClass("com.smaato.soma.SomaUnityPlugin");
                var somaBanner = somaClass.GetStatic<AndroidJavaObject>("mBannerView");
                parentView = somaBanner.cjo("getParent");
                somaBanner.Call("setScalingEnabled", false);

                SomaUnityPlugin.setAdType(convert(cfg.bannerType));
                cfg.bannerSearchQuery.each(SomaUnityPlugin.setSearchQuery);
                cfg.bannerKeywordList.each(SomaUnityPlugin.setKeywordList);
                SomaUnityPlugin.setCOPPA(cfg.bannerEnableCoppa);
                SomaUnityPlugin.setLocationUpdateEnabled(cfg.locationUpdate);

                // The first banner is requested and then hidden at once, so nothing appears until
                // a later show call finds hasBanner set.
                SomaUnityPlugin.asyncLoadNewBanner();
                hide();
              });
            }
            else {
              if (hasBanner) {
                AndroidActivity.runOnUI(() => {
                  show();
                  // Auto reload is re-armed on every visible show because the hide function turns
                  // it off.
                  SomaUnityPlugin.setAutoReloadFrequency((int) cfg.bannerReloadFrequency);
                  SomaUnityPlugin.setAutoReloadEnabled(autoReload);
                });
                return true;
              }
            }
            return false;
          },
          hide: () => {
            AndroidActivity.runOnUI(() => {
              hide();
              SomaUnityPlugin.setAutoReloadEnabled(false);
            });
          }
        );
      });

      var interstitials = interstitialsEnabled.opt(() => {
        var listener = new SmaatoInterstitialAdListener();
        listener.failedToLoadAd += logger0("Smaato interstitial", "failedToLoadAd");
        listener.readyToShow += logger0("Smaato interstitial", "readyToShow");
        listener.willOpenLandingPage += logger0("Smaato interstitial", "willOpenLandingPage");
        listener.willClose +=
          logger0("Smaato interstitial", "willClose")
          .andThenSys(() => interstitialShowing.value = false);
        listener.willShow +=
          logger0("Smaato interstitial", "willShow")
            .andThenSys(() => interstitialShowing.value = true);
        
        var interstitial = new SmaatoInterstitial(cfg, listener);
        return new InterstitialFns(
          refresh: () => {
            // only refresh if there's not an interstitial already
            if (!interstitial.isInterstitialReady) {
              Log.rdebug("Smaato: requesting interstitial");
              interstitial.load();
            }
          },
          show: () => {
            var isReady = interstitial.isInterstitialReady;
            if (Log.isDebug) Log.rdebug(string.Format("Smaato isInterstitialReady={0}", isReady));
            if (isReady) {
              Log.rdebug("Smaato: trying to show a ready interstitial");
              interstitial.show();
              return true;
            }
            else return false;
          }
        );
      });

      return F.some<IAdNetworkProvider>(new SmaatoAdNet(
        AdNetwork.Smaato,
        interstitialShowing,
        bannerFns: banners.orNull(),
        interstitialFns: interstitials.orNull()
      ));
    }

    /// <summary>
    /// Translates the config's banner type into the plugin's integer ad type. An unlisted value
    /// throws ArgumentException inside the banner init block.
    /// </summary>
    static int convert(SmaatoCfg.BannerType type) {
      switch (type) {
        case SmaatoCfg.BannerType.ALL: return 0;
        case SmaatoCfg.BannerType.IMAGE: return 1;
        case SmaatoCfg.BannerType.RICH_MEDIA: return 2;
        case SmaatoCfg.BannerType.TEXT: return 3;
        default: throw new ArgumentException("Unknown banner type: " + type);
      }
    }

    /// <summary>
    /// The constructor is private, so instances come only from apply, which passes no
    /// video-interstitial flag and no incentivized functions.
    /// </summary>
    SmaatoAdNet(
      AdNetwork network, IRxVal<bool> imageInterstitialShowing = null, 
      IRxVal<bool> videoInterstitialShowing = null, BannerFns bannerFns = null, 
      InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
    ) : base(
      network, imageInterstitialShowing, videoInterstitialShowing, 
      bannerFns, interstitialFns, incentivizedFns
    ) { }
  }

  /// <summary>
  /// The Java interstitial object is created asynchronously on the UI thread. Until that block
  /// runs, the interstitial field is null, show and load do nothing, and isInterstitialReady is
  /// false.
  /// </summary>
  public class SmaatoInterstitial {
    /** Interstitial we're holding this in, used when invoking methods **/
    AndroidJavaObject interstitial;

    public SmaatoInterstitial(SmaatoCfg cfg, SmaatoInterstitialAdListener listener) {
      AndroidActivity.runOnUI(() => {
        var newInterstitial = new AndroidJavaObject(
          "com.smaato.soma.interstitial.Interstitial", SomaUnityPlugin.activity
        );

        var adSettings = newInterstitial.Call<AndroidJavaObject>("getAdSettings");
        adSettings.Call("setPublisherId", (long) cfg.publisherId);
        adSettings.Call("setAdspaceId", (long) cfg.interstitialAdSpaceId);

        newInterstitial.Call("setLocationUpdateEnabled", cfg.locationUpdate);

        var userSettings = newInterstitial.Call<AndroidJavaObject>("getUserSettings");
        // The interstitial reuses the banner's COPPA, search query and keyword settings from the
        // config.
        userSettings.Call("setCOPPA", cfg.bannerEnableCoppa);
        cfg.bannerSearchQuery.each(s => userSettings.Call("setSearchQuery", s));
        cfg.bannerKeywordList.each(s => userSettings.Call("setKeywordList", s));

        // A null listener simply leaves the Java interstitial without a listener.
        if (listener != null) newInterstitial.Call("setInterstitialAdListener", listener);

        interstitial = newInterstitial;
      });
    }
    
    /** Shows the loaded interstitial **/
    public void show()
    { if (interstitial != null) AndroidActivity.runOnUI(() => interstitial.Call("show")); }

    /** Is interstitial loaded and ready to be shown **/
    public bool isInterstitialReady { get {
      // This queries the Java object directly on the calling thread rather than through runOnUI.
      return interstitial != null && interstitial.Call<bool>("isInterstitialReady");
    } }

    /** Starts loading new interstitial for this instance **/
    public void load() { 
      // Loading goes through the same asyncLoadNewBanner Java method name as the banner plugin.
      if (interstitial != null) AndroidActivity.runOnUI(() => interstitial.Call("asyncLoadNewBanner"));
    }
  }

  /// <summary>
  /// Proxies the Java InterstitialAdListener interface: Java calls these methods by name, and each
  /// one raises the matching C# event. invoke skips events that have no subscribers.
  /// </summary>
  public class SmaatoInterstitialAdListener : AndroidJavaProxy {
    public SmaatoInterstitialAdListener() : base("com.smaato.soma.interstitial.InterstitialAdListener") { }

    static void invoke(Action a) { if (a != null) a(); }

    public void onReadyToShow() { invoke(readyToShow); }
    public void onWillShow() { invoke(willShow); }
    public void onWillOpenLandingPage() { invoke(willOpenLandingPage); }
    public void onWillClose() { invoke(willClose); }
    public void onFailedToLoadAd() { invoke(failedToLoadAd); }

    public event Action readyToShow, willShow, willOpenLandingPage, willClose, failedToLoadAd;
  }
}
