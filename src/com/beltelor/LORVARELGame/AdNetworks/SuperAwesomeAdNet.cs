/*
 * Builds an optional SuperAwesome provider on any platform when its banners or interstitials are
 * enabled. Each enabled kind instantiates a prefab from Resources, keeps it across scene loads and
 * configures the view component from config. Banner state is a single loaded flag. Interstitial
 * refresh and show are gated by loading and loaded flags plus a shared interstitialShowing flag,
 * which the provider also receives.
 */
using System;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using SuperAwesome;

namespace com.beltelor.LORVARELGame.AdNetworks {
  internal class SuperAwesomeAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var bannersEnabled = config.adNetBannersEnabled(a => a.superAwesomeEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.superAwesomeEnabled);
      // Unlike the other networks, there is no platform check here.
      if (!bannersEnabled && !interstitialsEnabled) return F.none<IAdNetworkProvider>();

      Action<string> logBanner = s => { if (Log.isDebug) Log.rdebug("[SuperAwesome] [Banner] " + s); };
      Action<string> logInterstitial = s => {
        if (Log.isDebug) Log.rdebug("[SuperAwesome] [Interstitial] " + s);
      };

      BannerFns banners = null;
      if (bannersEnabled) {
        // The prefab is loaded by name from Resources, and DontDestroyOnLoad keeps the instance
        // alive across scene changes.
        var prefab = Resources.Load<GameObject>("SuperAwesome Banner");
        var manager = UnityEngine.Object.Instantiate(prefab);
        UnityEngine.Object.DontDestroyOnLoad(manager);

        var banner = manager.GetComponentInChildren<SuperAwesome.BannerView>();
        banner.testMode = false;
        banner.placementID = config.superAwesome.bannerId;
        banner.refreshAfterSeconds = config.superAwesome.bannerRefresh;
        banner.targetHeightPercent = config.superAwesome.bannerHeightPercent;
        banner.OnBannerError += () => logBanner("OnBannerError");
        banner.OnBannerWasClicked += () => logBanner("OnBannerWasClicked");
        banner.OnBannerWasLoaded += () => logBanner("OnBannerWasLoaded");
        var loaded = false;
        // Once any banner has loaded, loaded stays true. When a load arrives while the banner is
        // showing, the DelayedLoad coroutine is started again.
        banner.OnBannerWasLoaded += () => {
          loaded = true;
          if (banner.isShowing()) {
            ASync.StartCoroutine(banner.DelayedLoad());
          }
        };

        banners = new BannerFns(
          show: type => {
            // show returns false until the first load event. Bottom chooses BOTTOM_RIGHT, and any
            // other type chooses TOP_RIGHT.
            if (loaded) {
              banner.layout = 
                type == BannerCfg.Type.Bottom 
                  ? BannerView.Layout.BOTTOM_RIGHT
                  : BannerView.Layout.TOP_RIGHT;
              banner.Show();
              ASync.StartCoroutine(banner.DelayedLoad());
              return true;
            }
            else return false;
          },
          hide: () => banner.Hide()
        );
      }

      // The flag is created even when interstitials are disabled, so the base class always
      // receives it.
      var interstitialShowing = RxRef.a(false);
      InterstitialFns interstitials = null;
      if (interstitialsEnabled) {
        var prefab = Resources.Load<GameObject>("SuperAwesome Interstitial");
        var manager = UnityEngine.Object.Instantiate(prefab);
        UnityEngine.Object.DontDestroyOnLoad(manager);

        var inter = manager.GetComponentInChildren<SuperAwesome.InterstitialView>();
        inter.testMode = false;
        inter.placementID = config.superAwesome.interstitialId;
        inter.targetSizePercent = config.superAwesome.interstitialSizePercent;
        inter.OnInterstitialError += () => logInterstitial("OnInterstitialError");
        inter.OnInterstitialWasClicked += () => logInterstitial("OnInterstitialWasClicked");
        inter.OnInterstitialWasClosed += () => logInterstitial("OnInterstitialWasClosed");
        inter.OnInterstitialWasLoaded += () => logInterstitial("OnInterstitialWasLoaded");
        inter.OnInterstitialWasOpened += () => logInterstitial("OnInterstitialWasOpened");
        inter.OnInterstitialWasOpened += () => interstitialShowing.value = true;
        inter.OnInterstitialWasClosed += () => interstitialShowing.value = false;

        var loaded = false;
        var loading = false;
        // An error clears only loading, so the next refresh retries while loaded stays false.
        inter.OnInterstitialWasLoaded += () => { loading = false; loaded = true; };
        inter.OnInterstitialError += () => { loading = false; };

        interstitials = new InterstitialFns(
          refresh: () => {
            // Ignore multiple refresh calls when loading/loaded/interstitial is showing
            if (loading || loaded || interstitialShowing.value) return;
            else {
              loading = true;
              inter.Load();              
            }
          },
          show: () => {
            // Example: refresh sets loading, the load event sets loaded, and show then clears
            // loaded. A refresh made while the ad is still open is ignored, and the next refresh
            // after the close event loads a fresh ad.
            if (loaded) {
              inter.Show();
              loaded = false;
              return true;
            }
            else return false;
          }
        );
      }
      
      return F.some<IAdNetworkProvider>(new SuperAwesomeAdNet(
        AdNetwork.SuperAwesome, interstitialShowing, bannerFns: banners, interstitialFns: interstitials
      ));
    }

    /// <summary>
    /// The constructor is private, so instances are built only through apply.
    /// </summary>
    SuperAwesomeAdNet(
      AdNetwork network, IRxVal<bool> imageInterstitialShowing = null, 
      IRxVal<bool> videoInterstitialShowing = null, BannerFns bannerFns = null, 
      InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
    ) : base(
      network, imageInterstitialShowing, videoInterstitialShowing, 
      bannerFns, interstitialFns, incentivizedFns
    ) { }

  }
}
