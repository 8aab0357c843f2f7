/*
 * Builds an AppLovin ad provider from config. When banners or interstitials are enabled for
 * AppLovin and the app is not running in the editor, it sets the SDK key, initializes the SDK and
 * creates a callbacks GameObject. It then wraps the plugin's banner and interstitial calls in
 * BannerFns and InterstitialFns. Every closure captures the one plugin instance, so the closures
 * are only usable after apply has finished these setup steps.
 */
using System;
using Assets.Vendor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Utilities;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.AdNetworks {
	class AppLovinAdNet : BaseAdNetworkProvider
	{
		static bool adNetworkEnabled(AdNetworkEmitter e) { return e.appLovinEnabled; }

		public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
			var bannerEnabled = config.adNetBannersEnabled(adNetworkEnabled);
			var interstitialEnabled = config.adNetInterstitialsEnabled(adNetworkEnabled);

			// Returns none, with no SDK calls, when both ad kinds are disabled or when running in
			// the Unity editor.
			if (!(bannerEnabled || interstitialEnabled) || Application.isEditor) 
				return F.none<IAdNetworkProvider>();

			var appLovin = AppLovin.getDefaultPlugin();
			appLovin.setSdkKey(config.appLovin.sdkKey);
			appLovin.initializeSdk();

			var obj = new GameObject("applovin callbacks");
			obj.AddComponent<AppLovinCallbacks>();
			// Passes the name of the object that carries AppLovinCallbacks, not the object itself.
			appLovin.setAdListener(obj.name);

			// fns use "lazy" vals because they capture `appLovin` instance and `appLovin` instance needs to be initialized
			// by this class factory to be valid.
			var banner = bannerEnabled.opt(() => {
				ShowBannerFn show =
					type => {
						// An unknown banner type throws here. The BannerFns wrapper catches the
						// exception, logs it and reports false instead of true.
						var pos = getBannerPosition(type);
						Log.rdebug($"Showing applovin banner [position:{pos}]");
						appLovin.setAdPosition(pos.horizontal, pos.vertical);
						appLovin.showAd();
						return true;
					};
				return new BannerFns(
					show: show,
					hide: appLovin.hideAd
				);
			});
			
			var interstitial = interstitialEnabled.opt(() => new InterstitialFns(
				refresh: () => {
					Log.rdebug("Requesting applovin interstitial.");
					appLovin.preloadInterstitial();
				},
				show: () => {
					// Returns false until a refresh has preloaded an interstitial, so a refresh
					// must come before a show can succeed.
					if (appLovin.hasPreloadedInterstitial()) {
						appLovin.showInterstitial();
						return true;
					}
					return false;
				}
			));

			return F.some<IAdNetworkProvider>(new AppLovinAdNet(
				AdNetwork.AppLovin,
				bannerFns: banner.orNull(), interstitialFns: interstitial.orNull()
			));
		}

		private AppLovinAdNet(
			AdNetwork network,
			IRxVal<bool> imageInterstitialShowing=null,
			IRxVal<bool> videoInterstitialShowing=null,
			BannerFns bannerFns=null,
			InterstitialFns interstitialFns=null,
			IncentivizedFns incentivizedFns=null
		) : base(
			network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns
		) {
		}

		struct BannerPosition {
			public readonly float horizontal, vertical;

			public BannerPosition(float horizontal, float vertical) {
				this.horizontal = horizontal;
				this.vertical = vertical;
			}

			public override string ToString() { return $"BannerPosition[horizontal: {horizontal}, vertical: {vertical}]"; }
		}

		/// <summary>
		/// Maps Top and Bottom to fixed position pairs that are passed to setAdPosition. Any other
		/// type throws IllegalStateException.
		/// </summary>
		static BannerPosition getBannerPosition(BannerCfg.Type type) {
			if (type == BannerCfg.Type.Top) return new BannerPosition(-10000f, -40000f);
			if (type == BannerCfg.Type.Bottom) return new BannerPosition(-10000f, -50000f);
			throw new IllegalStateException("Unknown banner type: " + type);
		}
	}
}
