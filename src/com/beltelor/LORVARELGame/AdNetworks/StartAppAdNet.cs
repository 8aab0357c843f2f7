/*
 * Builds an optional StartApp ad provider on Android when StartApp banners or interstitials are
 * enabled. A single StartAppWrapper serves both ad kinds. The banner functions remember the last
 * requested position so that hide can remove that banner. The interstitial functions rely on a
 * hasInterstitial flag that the load listener sets and show clears. The two structs at the end
 * adapt Act delegates to the wrapper's listener interfaces.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

using BannerPosition = StartApp.StartAppWrapper.BannerPosition;
using AdDisplayListener = StartApp.StartAppWrapper.AdDisplayListener;
using AdEventListener = StartApp.StartAppWrapper.AdEventListener;

namespace com.beltelor.LORVARELGame.AdNetworks {
  using System;
  using com.beltelor.LORVARELLib.Concurrent;
  using com.beltelor.LORVARELLib.Logger;
  using Config;
  using UnityEngine;
  using com.beltelor.LORVARELLib.Reactive;

  using Type = Config.BannerCfg.Type;

  internal class StartAppAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var bannersEnabled = config.adNetBannersEnabled(a => a.startAppEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.startAppEnabled);
      if (!(bannersEnabled || interstitialsEnabled) || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();
      var cfg = config.startApp;

      var ads = new StartApp.StartAppWrapper(cfg.ids.appId, cfg.ids.developerId, cfg.enableReturnAds);
      
      // This holds the position of the most recent show, so calling hide before any show does
      // nothing.
      var lastType = F.none<Type>();

      var banners = bannersEnabled.opt(() =>
        new BannerFns(
          type => {
            lastType = F.some(type);
            if (Log.isDebug) Log.rdebug(string.Format("StartApp: showing banner [type:{0}, position:{1}]", cfg.bannerType, type));
            // Banner show always reports success without waiting for a load result.
            ads.addBanner(cfg.bannerType, convert(type));
            return true;
          },
          hide: () => lastType.each(t => ads.removeBanner(convert(t)))
        )
      );
      
      // The flag is set by receiveAd and cleared by show. A failed load leaves it unchanged.
      var hasInterstitial = false;

      var interstitialLoadListener = new StartAppAdEventListener(
        receiveAd: () => {
          if (Log.isDebug) Log.rdebug(string.Format("StartApp: received interstitial: {0}", cfg.interstitialMode));
          hasInterstitial = true;
        },
        failedToReceiveAd: () => {
          if (Log.isDebug) Log.rdebug(string.Format("StartApp: failed to receive interstitial: {0}", cfg.interstitialMode));
        }
      );

      var interstitialShowListener = new StartAppAdDisplayListener(
        onAdHidden: () => Log.rdebug("StartApp: interstitial hidden"),
        onAdDisplayed: () => Log.rdebug("StartApp: interstitial displayed"),
        onAdClicked: () => Log.rdebug("StartApp: interstitial clicked")
      );

      var interstitials = interstitialsEnabled.opt(() =>
        new InterstitialFns(
          refresh: () => {
            if (Log.isDebug) Log.rdebug(string.Format("StartApp: requesting interstitial: {0}", cfg.interstitialMode));
            // refresh requests a new ad even when one is already held.
            ads.loadAd(cfg.interstitialMode, interstitialLoadListener);
          },
          show: () => {
            if (hasInterstitial) {
              // The flag is cleared before showing, so a second show returns false until another
              // receiveAd arrives.
              hasInterstitial = false;
              ads.showAd(interstitialShowListener);
              return true;
            }
            return false;
          }
        )
      );

      // No showing flags are passed, so the base class receives null for both.
      return F.some<IAdNetworkProvider>(new StartAppAdNet(
        AdNetwork.StartApp,
        bannerFns: banners.orNull(),
        interstitialFns: interstitials.orNull()
      ));
    }
    
    /// <summary>
    /// Top maps to TOP and Bottom maps to BOTTOM; any other value throws ArgumentException from
    /// inside banner show or hide.
    /// </summary>
    static BannerPosition convert(Type type) {
      switch (type) {
        case Type.Top: return BannerPosition.TOP;
        case Type.Bottom: return BannerPosition.BOTTOM;
        default: throw new ArgumentException("Unknown banner type: " + type);
      }
    }

    StartAppAdNet(
      AdNetwork network, IRxVal<bool> imageInterstitialShowing = null, 
      IRxVal<bool> videoInterstitialShowing = null, BannerFns bannerFns = null, 
      InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null) 
    : base(
      network, imageInterstitialShowing, videoInterstitialShowing,
      bannerFns, interstitialFns, incentivizedFns
    ) { }
}

/// <summary>
/// Each callback invokes its delegate directly, so both delegates must be non-null.
/// </summary>
public struct StartAppAdEventListener : AdEventListener {
    readonly Act receiveAd, failedToReceiveAd;
    public StartAppAdEventListener(Act receiveAd, Act failedToReceiveAd) : this() {
      this.receiveAd = receiveAd;
      this.failedToReceiveAd = failedToReceiveAd;
    }
    public void onReceiveAd() { receiveAd(); }
    public void onFailedToReceiveAd() { failedToReceiveAd(); }
  }

  /// <summary>
  /// Same pattern as the event listener: each of the three display callbacks calls its stored
  /// delegate without a null check.
  /// </summary>
  public struct StartAppAdDisplayListener : AdDisplayListener {
    readonly Act onAdHidden, onAdDisplayed, onAdClicked;

    public StartAppAdDisplayListener(Act onAdHidden, Act onAdDisplayed, Act onAdClicked) : this() {
      this.onAdHidden = onAdHidden;
      this.onAdDisplayed = onAdDisplayed;
      this.onAdClicked = onAdClicked;
    }

    public void adHidden() { onAdHidden(); }
    public void adDisplayed() { onAdDisplayed(); }
    public void adClicked() { onAdClicked(); }
  }
}
