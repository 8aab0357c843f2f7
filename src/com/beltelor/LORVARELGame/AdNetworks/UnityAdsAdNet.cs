/*
 * Builds one Unity Ads provider when interstitials or incentivized ads are enabled, and
 * initialises the SDK with the game id first. Interstitials show the zoneId zone and only log the
 * result. Incentivized ads show incZoneId and return a future of whether the ad finished. A shared
 * reactive flag marks the incentivized video as showing and is handed to the base as
 * videoInterstitialShowing.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine.Advertisements;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class UnityAdsAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var incentivizedEnabled = config.adNetIncentivizedEnabled(a => a.unityAdsEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.unityAdsEnabled);
      
      // Returns before Initialize, so the SDK is left alone when both kinds are off.
      if (!incentivizedEnabled && !interstitialsEnabled) return F.none<IAdNetworkProvider>();
      var incentivizedShowing = RxRef.a(false);

      // The second argument turns test mode off.
      Advertisement.Initialize(config.unityAds.gameId, false);

      var interstitialFns = interstitialsEnabled.opt(() => {
        return new InterstitialFns(
          refresh: () => { },
          show: () => {
            // Returns false, without showing anything, when the zone is not ready.
            if (Advertisement.IsReady(config.unityAds.zoneId)) {
              var zone = config.unityAds.zoneId;
              var opts = new ShowOptions {
                resultCallback = result => {
                  if (Log.isDebug) Log.rdebug($"Unity Ads Interstitial result: {result}");
                }
              };
              Advertisement.Show(zone, opts);
              return true;
            }
            else
              return false;
          }
        );
      });
      // Readiness of the incentivized zone is exposed through check.
      var incentivizedFns = incentivizedEnabled.opt(
        () => new IncentivizedFns(
          check: () => Advertisement.IsReady(config.unityAds.incZoneId),
          show: () => {
            var f = new FutureImpl<bool>(debugName: "ApplifierIncentivized");
            var zone = config.unityAds.incZoneId;
            var opts = new ShowOptions {
              resultCallback = result => {
                if (Log.isDebug) Log.rdebug($"Unity Ads Incentivized result: {result}");
                incentivizedShowing.value = false;
                // Only Finished counts as watched, so Skipped and Failed complete with false.
                f.completeSuccess(result == ShowResult.Finished);
              }
            };
            // The flag is set before Show and cleared in the result callback, so it stays true for
            // the whole display.
            incentivizedShowing.value = true;
            Advertisement.Show(zone, opts);
            return f;
          }
        )
      );
      return F.some<IAdNetworkProvider>(new UnityAdsAdNet(
        AdNetwork.UnityAds,
        videoInterstitialShowing: incentivizedShowing,
        interstitialFns: interstitialFns.orNull(),
        incentivizedFns: incentivizedFns.orNull()
      ));
    }

    UnityAdsAdNet(
      AdNetwork network,
      IRxVal<bool> imageInterstitialShowing = null,
      IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null,
      InterstitialFns interstitialFns = null,
      IncentivizedFns incentivizedFns = null
    ) : base(
      network, imageInterstitialShowing, videoInterstitialShowing,
      bannerFns, interstitialFns, incentivizedFns
    ) {}
  }
}
