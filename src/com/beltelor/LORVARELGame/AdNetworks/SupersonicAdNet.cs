/*
 * Builds the Supersonic ad providers from config on Android and iOS. Three flags are read: image
 * interstitials and incentivized video come from supersonicEnabled, and video interstitials from
 * supersonicVideoEnabled. If any flag is on, the SDK is started and log handlers are attached. A
 * Supersonic provider carries the image interstitial and incentivized functions. A separate
 * SupersonicVideo provider shows a rewarded video as an interstitial.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class SupersonicAdNet : BaseAdNetworkProvider {
    public static IList<IAdNetworkProvider> apply(LORVARELConfig config) {
      var imageInterstitialsEnabled = config.adNetInterstitialsEnabled(a => a.supersonicEnabled);
      var videoIncentivizedsEnabled = config.adNetIncentivizedEnabled(a => a.supersonicEnabled);
      var videoInterstitialsEnabled = config.adNetInterstitialsEnabled(a => a.supersonicVideoEnabled);

      // Other platforms get no providers even when the flags are on, though the flags are still
      // read first.
      if(
        Application.platform != RuntimePlatform.Android &&
        Application.platform != RuntimePlatform.IPhonePlayer
      ) return new List<IAdNetworkProvider>();

      var providers = new List<IAdNetworkProvider>();

      var cfg = config.supersonic;
      if (imageInterstitialsEnabled || videoIncentivizedsEnabled || videoInterstitialsEnabled) {
        Log.rdebug("Initializing SuperSonic AdNet");
        // A new GameObject hosts a SupersonicEvents component, and the handlers below attach to
        // that class's static events.
        new GameObject().AddComponent<SupersonicEvents>();
        Supersonic.Agent.start();

        // Init events
        SupersonicEvents.onVideoAvailabilityChangedEvent += p => logger0("Supersonic", "onVideoAvailabilityChangedEvent: " + p)();
        SupersonicEvents.onVideoEndEvent += logger0("Supersonic", "onVideoEndEvent");
        SupersonicEvents.onVideoStartEvent += logger0("Supersonic", "onVideoStartEvent");
        SupersonicEvents.onInterstitialAdClickedEvent += logger0("Supersonic", "onInterstitialAdClickedEvent");
        SupersonicEvents.onInterstitialAdClosedEvent += logger0("Supersonic", "onInterstitialAdClosedEvent");
        SupersonicEvents.onInterstitialAvailabilityEvent += p => logger0("Supersonic", "onInterstitialAvailabilityEvent: " + p)();
        SupersonicEvents.onInterstitialInitFailEvent += p => logger0("Supersonic", "onInterstitialInitFailEvent: " + p)();
        SupersonicEvents.onInterstitialShowFailEvent += p => logger0("Supersonic", "onInterstitialShowFailEvent: " + p)();
        SupersonicEvents.onInterstitialShowSuccessEvent += logger0("Supersonic", "onInterstitialShowSuccessEvent");
        
        if (videoIncentivizedsEnabled || videoInterstitialsEnabled) {
          // Rewarded video is initialised for video interstitials too, because that provider also
          // shows rewarded videos.
          Supersonic.Agent.initRewardedVideo(cfg.appKey, LORVARELGame.analyticsClientId);
        }
        
        if (imageInterstitialsEnabled || videoIncentivizedsEnabled) {
          var interstitialFns = imageInterstitialsEnabled.opt(() => {
              Supersonic.Agent.initInterstitial(cfg.appKey, LORVARELGame.analyticsClientId);
              return new InterstitialFns(
                  refresh: () => {},
                  show: () => {
                      // Show reports false, without showing anything, when no interstitial is
                      // available.
                      if (Supersonic.Agent.isInterstitialAdAvailalbe()) {
                          Supersonic.Agent.showInterstitial();
                          return true;
                      } else
                          return false;
                  }
              );
          });
          var incentivizedFns = videoIncentivizedsEnabled.opt(() => {
            // Holds the future of the rewarded video now showing, and is shared by the show
            // function and by the reward, close and failure handlers below.
            Option<FutureImpl<bool>> incentivizedVideoWatched = F.none<FutureImpl<bool>>();
            SupersonicEvents.onRewardedVideoAdRewardedEvent += placement => {
              // A reward completes the future with true and clears the slot, so the close event
              // that follows finds nothing to complete.
              incentivizedVideoWatched.each(f => f.completeSuccess(true));
              incentivizedVideoWatched = F.none<FutureImpl<bool>>();
            };
            // A video closed or failed before its reward, or replaced by a new show, completes
            // with false.
            Act notWatched = () => {
              incentivizedVideoWatched.each(f => f.tryCompleteSuccess(false));
              incentivizedVideoWatched = F.none<FutureImpl<bool>>();
            };
            SupersonicEvents.onRewardedVideoAdClosedEvent += () => notWatched();
            SupersonicEvents.onRewardedVideoShowFailEvent += error => notWatched();
            return new IncentivizedFns(
              check: () => Supersonic.Agent.isRewardedVideoAvailable(),
              show: () => {
                  // When no video is available, the caller gets an already completed false and
                  // nothing is shown.
                  if (Supersonic.Agent.isRewardedVideoAvailable()) {
                      var f = new FutureImpl<bool>(debugName: "SupersonicIncentivized");
                      // Any pending earlier show is resolved before the new future takes the slot,
                      // so two shows without a close give false to the first.
                      notWatched();
                      incentivizedVideoWatched = F.some(f);
                      Supersonic.Agent.showRewardedVideo(cfg.incentivizedName);
                      return f;
                  }
                  else
                      return Future.successful(false);
              }
            );
          });
          // Both kinds go into one Supersonic provider, and a disabled kind is passed as null.
          providers.Add(
            new SupersonicAdNet(
              AdNetwork.Supersonic,
              interstitialFns: interstitialFns.orNull(),
              incentivizedFns: incentivizedFns.orNull()
            )
          );
        }
        
        // Shows a rewarded video under videoName and tracks no reward for it.
        if (videoInterstitialsEnabled) {
          var interstitialFns = new InterstitialFns(
              refresh: () => {},
              show: () => {
                  if (Supersonic.Agent.isRewardedVideoAvailable()) {
                    Supersonic.Agent.showRewardedVideo(cfg.videoName);
                    return true;
                  }
                  else
                    return false;
              }
          );
          providers.Add(
              new SupersonicAdNet(
                  AdNetwork.SupersonicVideo,
                  interstitialFns: interstitialFns
              )
          );
        }
      }

      // The list is empty when all three flags are off.
      return providers;
    }

    /// <summary>
    /// Reached only from apply, and forwards every argument to the base provider.
    /// </summary>
    SupersonicAdNet(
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
