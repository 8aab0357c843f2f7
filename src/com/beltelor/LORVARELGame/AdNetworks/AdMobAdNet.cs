/*
 * Builds the AdMob provider for banners and interstitials, or returns none when both are disabled.
 * Each ad unit id is built by joining the configured publisher id and a unit id, and that one
 * string is passed as both id arguments of the SDK calls. Debug logging is attached to the banner
 * and interstitial load events, and the child-directed tag is sent only when config holds a value.
 * Banner show creates a banner whose size and position come from its type. Interstitial refresh
 * requests an ad only when none is loaded, and show displays one only when it is ready.
 */
using Prime31;
using System;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks
{
  class AdMobAdNet : BaseAdNetworkProvider
  {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var bannersApplicable = config
        .adNetBannersEnabled(a => a.admobEnabled);

      var interstitialsApplicable = config
        .adNetInterstitialsEnabled(a => a.admobEnabled);

      if (!bannersApplicable && !interstitialsApplicable)
        return F.none<IAdNetworkProvider>();

      var publisherId = config.admob.publisherId;
      // Example: publisher id "pub-1" and unit id "123" give "ca-app-pub-1/123".
      Func<string, string> fullId = id => "ca-app-" + publisherId + "/" + id;
      Func<string, Action<string>> log = 
        prefix => msg => { if (Log.isDebug) Log.rdebug($"AdMob {prefix}: {msg}"); };
      Func<string, Action> log0 = 
        prefix => () => { if (Log.isDebug) Log.rdebug($"AdMob {prefix}"); };
      var receivedAdEventCb = log0("receivedAdEvent");
      var failedToReceiveAdEventCb = log("failedToReceiveAdEvent");
      var interstitialReceivedAdEventCb = log0("interstitialReceivedAdEvent");
      var interstitialFailedToReceiveAdEventCb = log("interstitialFailedToReceiveAdEvent");
      AdMob.receivedAdEvent += receivedAdEventCb;
      AdMob.failedToReceiveAdEvent += failedToReceiveAdEventCb;
      AdMob.interstitialReceivedAdEvent += interstitialReceivedAdEventCb;
      AdMob.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEventCb;
      // each runs only when childDirected has a value; when it is unset, this code sends no tag at
      // all.
      config.admob.childDirected.each(childDirected => {
        if (Log.isDebug) Log.rdebug("Admob setTagForChildDirectedTreatment: " + childDirected);
        AdMob.setTagForChildDirectedTreatment(childDirected);
      });

      var bannerFns = bannersApplicable.opt(() => 
        new BannerFns(
          show: new ShowBannerFn(type => {
            var bannerId = fullId(config.admob.bannerId);
            var size = getBannerSize(type);
            var position = getBannerPosition(type);
            if (Log.isDebug) Log.rdebug($"Showing admob banner [size:{size}] [position:{position}] [id:{bannerId}]");
            // Runs on every show call, and destroyBanner below is used to hide.
            AdMob.createBanner(bannerId, bannerId, size, position);
            return true;
          }),
          hide: new HideBannerFn(AdMob.destroyBanner)
        )
      );
      var interstitialFns = interstitialsApplicable.opt(() => 
        new InterstitialFns(
          refresh: new RefreshInterstitialFn(() => {
            var id = fullId(config.admob.interstitialId);
            if (Log.isDebug) Log.rdebug("Requesting admob interstitial: " + id);
            // So repeated refresh calls request nothing while an interstitial is ready.
            if (AdMob.isInterstitalReady()) {
              if (Log.isDebug) Log.rdebug("Admob interstitial is already loaded");
            }
            else {
              AdMob.requestInterstital(id, id);
            }
          }),
          show: new ShowInterstitialFn(() => {
            if (AdMob.isInterstitalReady()) {
              AdMob.displayInterstital();
              return true;
            }
            return false;
          })));
      return F.some((IAdNetworkProvider) new AdMobAdNet(
        network: AdNetwork.AdMob,
        bannerFns: bannerFns.orNull(),
        interstitialFns: interstitialFns.orNull()
      ));
    }

    private AdMobAdNet(
      AdNetwork network,
      IRxVal<bool> imageInterstitialShowing = null,
      IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, 
      InterstitialFns interstitialFns = null, 
      IncentivizedFns incentivizedFns = null
    ) : base(network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns)
    {}

    /// <summary>
    /// Top banners have a fixed size chosen by isTablet, 728x90 on tablets and 320x50 otherwise,
    /// while bottom banners use the smart size; any other type throws.
    /// </summary>
    private static AdMobBanner getBannerSize(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top)
        return isTablet ? AdMobBanner.Tablet_728x90 : AdMobBanner.Phone_320x50;
      else if (type == BannerCfg.Type.Bottom)
        return AdMobBanner.SmartBanner;
      else throw new IllegalStateException("Unknown banner type: " + type);
    }

    /// <summary>
    /// Maps the same two banner types to top-centre or bottom-centre, and throws on any other type,
    /// like getBannerSize.
    /// </summary>
    private static AdMobLocation getBannerPosition(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top)
        return AdMobLocation.TopCenter;
      else if (type == BannerCfg.Type.Bottom)
        return AdMobLocation.BottomCenter;
      else throw new IllegalStateException("Unknown banner type: " + type);
    }
  }
}
