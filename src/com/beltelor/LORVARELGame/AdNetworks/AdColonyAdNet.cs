/*
 * Builds the AdColony provider, which offers only interstitial video ads; it returns none when
 * these are disabled in config. Otherwise it configures the SDK with the app version and the
 * configured app and zone ids, and attaches debug logging to availability, reward and video
 * events. The provider it returns has a refresh that does nothing and a show that always starts a
 * video ad.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks
{
  class AdColonyAdNet : BaseAdNetworkProvider
  {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var interstitialsApplicable = config
        .adNetInterstitialsEnabled(a => a.adcolonyEnabled);

      if (!interstitialsApplicable)
        return F.none<IAdNetworkProvider>();

      AdColony.Configure(LORVARELGame.appVersion, config.adColony.appId, config.adColony.zoneId);

      // log and log0 fix a prefix into a logger; log0 serves events that carry no payload, and
      // both check isDebug on every message.
      Func<string, Action<string>> log = 
        prefix => msg => { if (Log.isDebug) Log.rdebug($"AdColony {prefix}: {msg}"); };
      Func<string, Action> log0 =
        prefix => () => { if (Log.isDebug) Log.rdebug($"AdColony {prefix}"); };
      AdColony.OnAdAvailabilityChange += (available, zoneId) =>
        log("OnAdAvailabilityChange")($"[available:{available}] [zone id:{zoneId}]");

      AdColony.OnV4VCResult += (success, name, amount) =>
        log("OnV4VCResult")($"[success:{success}] [name:{name}] [amount:{amount}]");

      AdColony.OnVideoStarted += () =>
        log0("OnVideoStarted")();

      AdColony.OnVideoFinished += adShown =>
        log("OnVideoFinished")($"[ad shown:{adShown}]");

      return F.some((IAdNetworkProvider) new AdColonyAdNet(
        network: AdNetwork.AdColony,
        interstitialFns: new InterstitialFns(
          refresh: new RefreshInterstitialFn(() => {}),
          show: new ShowInterstitialFn(() => {
            // The result is always true; the availability events above are only logged, never
            // consulted here.
            AdColony.ShowVideoAd();
            return true;
          })
        )
      ));
    }

    public AdColonyAdNet(
      AdNetwork network,
      IRxVal<bool> imageInterstitialShowing = null,
      IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, 
      InterstitialFns interstitialFns = null, 
      IncentivizedFns incentivizedFns = null
    ) : base(network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns)
    {}
  }
}
