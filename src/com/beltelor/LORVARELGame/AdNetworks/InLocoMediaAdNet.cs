/*
 * Builds an InLocoMedia provider for banners and interstitials when config enables either,
 * initializing the Android SDK through JNI calls on the UI thread. Banners are shown by resuming a
 * loaded banner and hidden by pausing it. Interstitials are held in one captured variable that
 * refresh creates and show consumes.
 */
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Utilities;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
	class InLocoMediaAdNet : BaseAdNetworkProvider {
		public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            Log.rdebug("inlocomedia banners apply 1");
			var bannerEnabled = config.adNetBannersEnabled(a => a.inLocoMediaEnabled);
			var interstitialEnabled = config.adNetInterstitialsEnabled(a => a.inLocoMediaEnabled);

			if (!bannerEnabled && !interstitialEnabled)
				return F.none<IAdNetworkProvider>();

            AndroidActivity.runOnUI(() => {
                var ubeeOptions = Droid.csjo(
					Droid.jc("in.ubee.api.UbeeOptions"), "getInstance", AndroidActivity.current
				);
                // The SDK options receive the app id and secret, and SDK logging follows
                // Log.isDebug.
                ubeeOptions.Call("setAdsKey", config.inLocoMedia.appId, config.inLocoMedia.appSecret);
				ubeeOptions.Call("setLogEnabled", Log.isDebug);
				new AndroidJavaClass("in.ubee.api.Ubee").CallStatic(
					"init", AndroidActivity.current, ubeeOptions
				);
			});

            Log.rdebug("inlocomedia banners apply 2");
			var bannerOpt = bannerEnabled.opt(() => {
                Log.rdebug("inlocomedia banners opt");
				var banner = new InLocoMediaBanner();
				return new BannerFns(
					show: type => {
						// Returns false without showing anything when the banner has not loaded
						// yet.
						if (banner.isLoaded()) { banner.onResume(); return true; }
						return false;
					},
					hide: banner.onPause
				);
			});

			InLocoMediaInterstitial interstitial = null;
			var inter = interstitialEnabled.opt(() => new InterstitialFns(
				refresh: () => {
					// A new interstitial is created only when none is held or the held one has
					// failed; otherwise the held one is kept.
					if (interstitial != null && !interstitial.hasFailed()) { Log.rdebug("InLocoMedia interstitial already loaded"); return; }
					if (Log.isDebug) Log.rdebug("Requesting InLocoMedia interstitial");
					interstitial = new InLocoMediaInterstitial();
				},
				show: () => {
					if (interstitial == null || !interstitial.isReady()) return false;
					interstitial.show();
					// Clearing after show makes the next refresh create a fresh interstitial and
					// keeps the same one from being shown twice.
					interstitial = null;
					return true;
				}	
			));

			return F.some<IAdNetworkProvider>(new InLocoMediaAdNet(
				AdNetwork.InLocoMedia,
				bannerFns: bannerOpt.orNull(),
				interstitialFns: inter.orNull()
			));
		}

		InLocoMediaAdNet(
			AdNetwork network,
			IRxVal<bool> imageInterstitialShowing = null,
			IRxVal<bool> videoInterstitialShowing = null,
			BannerFns bannerFns = null,
			InterstitialFns interstitialFns = null,
			IncentivizedFns incentivizedFns = null
		) : base(
			network, imageInterstitialShowing, videoInterstitialShowing, bannerFns,
			interstitialFns, incentivizedFns
		) { }
	}
}
