/*
 * Builds the Vungle ad provider from config, or returns none when neither incentivized nor
 * interstitial ads are enabled for it. The Vungle event handlers registered in apply share two
 * captured values with the show functions: a reactive flag marking a video as playing, and the
 * pending incentivized future. Playing an ad sets the flag, and the viewed event clears it and
 * completes the pending future with true. Only the enabled ad kinds get function sets; the others
 * reach the constructor as null.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Extensions;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class VungleAdNet : BaseAdNetworkProvider {

    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var incentivizedEnabled = config.adNetIncentivizedEnabled(a => a.vungleEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.vungleEnabled);

      if (!incentivizedEnabled && !interstitialsEnabled)
        return F.none<IAdNetworkProvider>();

      var videoInterstitialPlaying = RxRef.a(false);
      Option<FutureImpl<bool>> videoWatched = F.none<FutureImpl<bool>>();
      
      Vungle.init(config.vungle.appId, config.vungle.appId);
      Fn<string, Action<string>> log = prefix => msg => 
        { if (Log.isDebug) Log.rdebug("Vungle " + prefix + ": " + msg); };
      Fn<string, Action> log0 = prefix => () =>
        { if (Log.isDebug) Log.rdebug("Vungle " + prefix); };
      Vungle.onAdStartedEvent += () => {
        videoInterstitialPlaying.value = true;
        log0("onAdStartedEvent")();
      };
      Vungle.onAdEndedEvent += log0("onAdEndedEvent");
      Vungle.onAdViewedEvent += (timeWatched, totalDuration) => {
        log("onAdViewedEvent")(string.Format("[watched:{0}] [total duration:{1}]", timeWatched, totalDuration));
        videoInterstitialPlaying.value = false;
        // Completes with true whatever the watched time, then empties the slot so a later view
        // event finds nothing to complete.
        videoWatched.each(f => f.completeSuccess(true));
        videoWatched = F.none<FutureImpl<bool>>();
      };

      var interstitial = interstitialsEnabled.opt(() => {
        // Refreshing does nothing; readiness is checked only when showing.
        RefreshInterstitialFn refresh = () => {};
        ShowInterstitialFn show = () => {
          // Returns false without playing when no advert is available, leaving the playing flag
          // unchanged.
          if (Vungle.isAdvertAvailable()) {
            videoInterstitialPlaying.value = true;
            Vungle.playAd(false, "");
            return true;
          }
          return false;
        };
        return new InterstitialFns(refresh, show);
      });

      var incentivized = incentivizedEnabled.opt(() => {
        return new IncentivizedFns(
          Vungle.isAdvertAvailable,
          () => {
            var future = new FutureImpl<bool>("VungleIncentivized");
            // The flag is set before playAd, so it already reads true before the started event
            // fires.
            videoInterstitialPlaying.value = true;
            // A second call before the view event replaces the pending future, completing the
            // earlier one with false.
            videoWatched.each(f => f.tryCompleteSuccess(false));
            videoWatched = F.some(future);
            Vungle.playAd(true, "");
            return future;
          }
        );
      });

      return F.some<IAdNetworkProvider>(
        new VungleAdNet(
          AdNetwork.Vungle,
          null,
          videoInterstitialPlaying,
          null,
          interstitialFns: interstitial.orNull(),
          incentivizedFns: incentivized.orNull()
        )
      );
    }
    
    /// <summary>
    /// Passes everything to the base class; apply leaves the image interstitial flag and the banner
    /// functions null.
    /// </summary>
    public VungleAdNet(
      AdNetwork network, 
      IRxVal<bool> imageInterstitialShowing = null, IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
    ) : base(network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) {
    }
  }
}
