/*
 * Builds the AdBuddiz ad provider from config, or returns none when neither interstitials nor
 * rewarded (incentivized) ads are enabled for it. When either is enabled, it sets up the SDK for
 * the whole app: test mode in debug builds, the Info log level, and the same publisher key for
 * Android and iOS. With debug logging on, it also hooks each listed SDK event to a prefixed log
 * line. Interstitial show checks readiness before showing. The rewarded functions share a loading
 * flag and the current show's future with the SDK event handlers. As a result, repeated checks
 * start at most one fetch, and a show's future is completed by a later complete, not-complete or
 * fail event.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks
{
  class AdBuddizAdNet : BaseAdNetworkProvider
  {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var interstitialsApplicable = config
        .adNetInterstitialsEnabled(a => a.adbuddizEnabled);

      var incentivizedApplicable =
        config.adNetIncentivizedEnabled(a => a.adbuddizEnabled);

      // When both flags are false, nothing in the SDK is configured or subscribed.
      if (!interstitialsApplicable && !incentivizedApplicable)
        return F.none<IAdNetworkProvider>();

      if (Log.isDebug) {
        // The inner isDebug check runs again each time an event fires, so handlers registered here
        // stop logging if debug is turned off later.
        Action<string> log = s => { if (Log.isDebug) Log.rdebug("[AdBuddiz] " + s); };
        Action<string> logRewarded = s => { if (Log.isDebug) Log.rdebug("[AdBuddiz] Rewarded: " + s); };
        AdBuddizManager.didCacheAd += () => log("didCacheAd");
        AdBuddizManager.didClick += () => log("didClick");
        AdBuddizManager.didFailToShowAd += err => log("didFailToShowAd " + err);
        AdBuddizManager.didHideAd += () => log("didHideAd");
        AdBuddizManager.didShowAd += () => log("didShowAd");

        AdBuddizRewardedVideoManager.didFetch += () => logRewarded("didFetch");
        AdBuddizRewardedVideoManager.didFail += error => logRewarded("didFail: " + error);
        AdBuddizRewardedVideoManager.didComplete += () => logRewarded("didComplete");
        AdBuddizRewardedVideoManager.didNotComplete += () => logRewarded("didNotComplete");
      }

      if (UnityEngine.Debug.isDebugBuild) {
        AdBuddizBinding.SetTestModeActive();
      }
      AdBuddizBinding.SetLogLevel(AdBuddizBinding.ABLogLevel.Info);
      AdBuddizBinding.SetAndroidPublisherKey(config.adBuddiz.publisherKey);
      AdBuddizBinding.SetIOSPublisherKey(config.adBuddiz.publisherKey);

      // opt runs the lambda only when the flag is true, so ads are cached only when interstitials
      // are enabled; otherwise the option is empty and becomes null below.
      var interstitialFns = interstitialsApplicable.opt(() => {
        AdBuddizBinding.CacheAds();
        return new InterstitialFns(
          refresh: new RefreshInterstitialFn(() => {   }),
          show: new ShowInterstitialFn(() => {
            // Exceptions from the readiness check or from ShowAd are logged and reported as false,
            // so the caller never sees the exception.
            try {
              if (AdBuddizBinding.IsReadyToShowAd()) {
                AdBuddizBinding.ShowAd();
                return true;
              }
            }
            catch (Exception e) {
              if (Log.isDebug) Log.rdebug("Exception in AdBuddizBinding.IsReadyToShowAd() " + e);
            }
            return false;
          })
        );
      });
      var incentivizedFns = incentivizedApplicable.opt(() => {
        // Holds the future of the most recent show, and the handlers below complete whatever it
        // holds; tryCompleteSuccess lets only the first event settle it. Before any show it is
        // empty, so events are ignored.
        Option<FutureImpl<bool>> futureOpt = default(Option<FutureImpl<bool>>);
        var loading = false;
        // A failed fetch clears loading, so the next check starts a new fetch.
        AdBuddizRewardedVideoManager.didFail += error => {
          loading = false;
          futureOpt.each(f => f.tryCompleteSuccess(false));
        };
        AdBuddizRewardedVideoManager.didComplete += () => futureOpt.each(f => f.tryCompleteSuccess(true));
        AdBuddizRewardedVideoManager.didNotComplete += () => futureOpt.each(f => f.tryCompleteSuccess(false));
        Func<bool> rewardedReady = () => {
          try {
            return AdBuddizBinding.RewardedVideo.IsReadyToShow();
          } catch (Exception e) {
            if (Log.isDebug) Log.rdebug("Exception in AdBuddizBinding.RewardedVideo.IsReadyToShow() : " + e);
          }
          return false;
        };
        return new IncentivizedFns(
          check: new HasIncentivizedFn(() => {
            // Only one fetch is started until the next show or failure, because polling the check
            // must not restart loading.
            if (!loading) {
              loading = true;
              AdBuddizBinding.RewardedVideo.Fetch();
            }
            return rewardedReady();
          }),
          show: new InternalShowIncentivizedFn(() => {
            // Cleared before showing, so the next check fetches another video.
            loading = false;
            AdBuddizBinding.RewardedVideo.Show();
            // Each show gets a new future that replaces the previous one; it resolves true on
            // didComplete and false on didNotComplete or didFail.
            var future = new FutureImpl<bool>("AdBuddiz incentivized");
            futureOpt = F.some(future);
            return future;
          })
        );
      });
      // A disabled ad kind is passed to the constructor as null functions.
      return F.some(
        (IAdNetworkProvider) new AdBuddizAdNet(
          network: AdNetwork.AdBuddiz,
          interstitialFns: interstitialFns.orNull(),
          incentivizedFns: incentivizedFns.orNull()
        )
      );
    }

    public AdBuddizAdNet(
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
