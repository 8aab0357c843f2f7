/*
 * Builds a Chartboost provider for interstitials and rewarded videos, only on Android or iOS
 * players and only when config enables at least one of them. It writes credentials into
 * CBSettings, adds the Chartboost component on a new GameObject, and subscribes logging handlers
 * to the SDK's static events. It then subscribes state handlers that track a cached interstitial,
 * a shared flag for a video on screen, and the pending rewarded-video future. The InterstitialFns
 * and IncentivizedFns closures read and write that captured state.
 */
using System;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Utilities;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using ChartboostSDK;
using UnityEngine;
using Logger = com.beltelor.LORVARELLib.Logger.Log;

namespace com.beltelor.LORVARELGame.AdNetworks {
	/// <summary>
	/// See http://answers.unity3d.com/questions/782679/chartboost-sdk-v5-in-unity-wiki-instructions.html#answers
	/// for hints how adnetworks work in Unity.
	/// </summary>
	class ChartboostAdNet : BaseAdNetworkProvider {
		public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
			var incentivizedEnabled = config.adNetIncentivizedEnabled(a => a.chartboostEnabled);
			var interstitialEnabled = config.adNetInterstitialsEnabled(a => a.chartboostEnabled);

			// Returns none before any SDK setup when both ad kinds are off or when the player is
			// neither Android nor iPhone.
			if (!(incentivizedEnabled || interstitialEnabled) || !(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
				return F.none<IAdNetworkProvider>();

			// log formats a message together with the event name. log0 ignores the location and
			// logs only the event name.
			Fn<string, Action<string>> log = prefix => msg => Logger.rdebug($"Chartboost {prefix}: {msg}");
			Fn<string, Action<CBLocation>> log0 = prefix => _ => Logger.rdebug($"Chartboost {prefix}");

			CBSettings.Instance.SetIOSAppId(config.chartboost.appId);
			CBSettings.Instance.SetIOSAppSecret(config.chartboost.appSignature);
			CBSettings.Instance.SetAndroidAppId(config.chartboost.appId);
			CBSettings.Instance.SetAndroidAppSecret(config.chartboost.appSignature);
			CBSettings.Instance.SetAmazonAppId(config.chartboost.appId);
			CBSettings.Instance.SetAmazonAppSecret(config.chartboost.appSignature);
			// Uses platform index 1 when the platform subname is amazon and 0 otherwise. The same
			// app id and signature are set for all three stores.
			CBSettings.Instance.SetAndroidPlatformIndex(Platform.subname == "amazon" ? 1 : 0);

			#region image interstitial init

			var go = new GameObject("Chartboost");
			go.AddComponent<Chartboost>();

			// Becomes the provider's videoInterstitialShowing flag. It is set true when an
			// interstitial is shown or a rewarded video displays, and false when either one is
			// closed.
			var videoInterstitialPlaying = RxRef.a(false);

			Action<CBLocation, CBImpressionError> handleFailedToLoadInterstitial =
				(a, err) => log("didFailToLoadInterstitialEvent")(err.ToString());

			Chartboost.didFailToLoadInterstitial += handleFailedToLoadInterstitial;
			Chartboost.didDismissInterstitial += log0("didDismissInterstitial");
			Chartboost.didCloseInterstitial += log0("didCloseInterstitial");
			Chartboost.didCloseInterstitial += delegate {
				videoInterstitialPlaying.value = false;
			};

			Chartboost.didClickInterstitial += log0("didClickInterstitial");
			Chartboost.didCacheInterstitial += log0("didCacheInterstitial");
			Chartboost.didDisplayInterstitial += log0("didDisplayInterstitial");
			Chartboost.didFailToLoadMoreApps += (a, err) => log("didFailToLoadMoreAppsEvent")(err.ToString());
			Chartboost.didDismissMoreApps += log0("didDismissMoreApps");
			Chartboost.didCloseMoreApps += log0("didCloseMoreApps");
			Chartboost.didClickMoreApps += log0("didClickMoreApps");
			Chartboost.didCacheMoreApps += log0("didCacheMoreApps");
			Chartboost.didDisplayMoreApps += log0("didDisplayMoreApps");
			Chartboost.didFailToRecordClick += (a, err) => log("didFailToRecordClick")(err.ToString());
			Chartboost.didFailToLoadRewardedVideo += (a, err) => log("didFailToLoadRewardedVideo")(err.ToString());
			Chartboost.didDismissRewardedVideo += log0("didDismissRewardedVideo");
			Chartboost.didCloseRewardedVideo += log0("didCloseRewardedVideo");
			Chartboost.didCloseRewardedVideo += delegate {
				videoInterstitialPlaying.value = false;
			};
			Chartboost.didClickRewardedVideo += log0("didClickRewardedVideo");
			Chartboost.didCacheRewardedVideo += log0("didCacheRewardedVideo");

			Chartboost.didCompleteRewardedVideo += (loc, __) => log0("didCompleteRewardedVideo")(loc);
			Chartboost.didDisplayRewardedVideo += loc => log0("didDisplayRewardedVideo")(loc);
			Chartboost.didDisplayRewardedVideo += delegate { videoInterstitialPlaying.value = true; };
			Chartboost.didCacheInPlay += loc => log0("didCacheInPlay")(loc);
			Chartboost.didFailToLoadInPlay += (loc, err) => log("didFailToLoadInPlay")(err.ToString());
			Chartboost.didPauseClickForConfirmation += () => log("didPauseClickForConfirmation")("");

			#endregion

			#region interstitial init

			// With auto caching off, ads are cached only by the explicit cacheInterstitial and
			// cacheRewardedVideo calls below.
			Chartboost.setAutoCacheAds(false);

			// Local record of a cached interstitial. The cache event sets it, and a load failure
			// or a display clears it. show reads this flag, not the SDK's hasInterstitial.
			bool hasInterstitial = false;
			Chartboost.didCacheInterstitial += delegate { hasInterstitial = true; };
			Chartboost.didFailToLoadInterstitial += (loc, _) => hasInterstitial = false;
			Chartboost.didDisplayInterstitial += delegate { hasInterstitial = false; };

			var interstitial = interstitialEnabled.opt(() => new InterstitialFns(
				refresh: () => {
					// Requests a cache only when the SDK reports no interstitial at the default
					// location.
					if (!Chartboost.hasInterstitial(CBLocation.Default))
						Chartboost.cacheInterstitial(CBLocation.Default);
				},
				show: () => {
					if (!hasInterstitial) return false;
					// The flag goes true before showing, and the didCloseInterstitial handler sets
					// it back to false.
					videoInterstitialPlaying.value = true;
					Chartboost.showInterstitial(CBLocation.Default);
					return true;
				}
			));

			#endregion

			#region incentivized init

			// Future of the rewarded video currently shown. A completion event resolves it with
			// true; a dismiss before that, or a new show replacing it, resolves it with false.
			var incentivizedVideoWatched = F.none<FutureImpl<bool>>();

			Chartboost.didCompleteRewardedVideo += (loc, reward) => {
				// Clearing the option after resolving means a later dismiss for the same video
				// finds none and leaves the true result in place.
				incentivizedVideoWatched.each(f => f.completeSuccess(true));
				incentivizedVideoWatched = F.none<FutureImpl<bool>>();
			};
			Chartboost.didDismissRewardedVideo += loc => {
				incentivizedVideoWatched.each(f => f.tryCompleteSuccess(false));
				incentivizedVideoWatched = F.none<FutureImpl<bool>>();
			};
			// After a dismissal a new rewarded video is cached at once, since auto caching is off.
			Chartboost.didDismissRewardedVideo += loc => Chartboost.cacheRewardedVideo(CBLocation.Default);

			var incentivized = incentivizedEnabled.opt(() => new IncentivizedFns(
				check: () => {
					// A missing video triggers a cache request and reports false, so a later check
					// can succeed once caching finishes.
					if (Chartboost.hasRewardedVideo(CBLocation.Default)) return true;
					Chartboost.cacheRewardedVideo(CBLocation.Default);
					return false;
				},
				show: () => {
					// Only reached through IncentivizedFns.show after check has returned true.
					var videoWatchedFuture = new FutureImpl<bool>("ChartboostIncentivized");
					incentivizedVideoWatched.each(f => f.tryCompleteSuccess(false));
					incentivizedVideoWatched = F.some(videoWatchedFuture);
					Chartboost.showRewardedVideo(CBLocation.Default);
					return videoWatchedFuture;
				}
			));

			#endregion

			// The video flag goes into the base constructor's video slot. No banner functions are
			// given, so bannerFns is none.
			return F.some<IAdNetworkProvider>(new ChartboostAdNet(
				AdNetwork.Chartboost,
				videoInterstitialPlaying: videoInterstitialPlaying,
				interstitialFns: interstitial.orNull(), incentivizedFns: incentivized.orNull()
			));
		}

		private ChartboostAdNet(
			AdNetwork network,
			IRxVal<bool> imageInterstitialShowing = null,
			IRxVal<bool> videoInterstitialPlaying = null,
			BannerFns bannerFns = null, InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
		) : base(
			network, imageInterstitialShowing, videoInterstitialPlaying, bannerFns, interstitialFns, incentivizedFns
		) {
			chartboostAndroidHandling();
		}

		void chartboostAndroidHandling() {
		}
	}
}
