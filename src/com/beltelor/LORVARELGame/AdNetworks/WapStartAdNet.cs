/*
 * Builds an Android-backed provider for the given network from WapStartCfg, offering interstitials
 * and banners as the config enables them. The wapstart Java object is configured once with image
 * sizes and types. It is then shared by every interstitial and banner function, each of which
 * calls its Java methods by name.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class WapStartAdNet {
    public static Option<IAdNetworkProvider> apply(AdNetwork network, LORVARELConfig config, WapStartCfg cfg) {
      var interstitialsEnabled = config.adNetInterstitialsEnabled(network);
      var bannersEnabled = config.adNetBannersEnabled(network);
      var ip = config.geocodeResult.map(_ => _.ip);

      // A geocoded IP is required, so without one no provider is built even if ads are enabled.
      if(!(interstitialsEnabled || bannersEnabled) || ip.isEmpty) return F.none<IAdNetworkProvider>();

      var wapstart = Droid.jo("com.beltelor.wapstart.Wapstart", cfg.appId, ip.get);
      wapstart.Call("setInterstitialImageSize", cfg.interstitialWidth, cfg.interstitialHeight);
      wapstart.Call("setBannerImageSize", cfg.bannerWidth, cfg.bannerHeight);
      wapstart.Call("setTabletBannerImageSize", cfg.bannerTabletWidth, cfg.bannerTabletHeight);
      wapstart.Call("setInterstitialTypes", cfg.interstitialTypes);
      wapstart.Call("setBannerTypes", cfg.bannerTypes);

      var interstitialFns = interstitialsEnabled.opt(() => new InterstitialFns(
        refresh: () => wapstart.Call("cacheInterstitial"),
        show: () => wapstart.c<bool>("showInterstitial")
      ));
      var bannerFns = bannersEnabled.opt(() => new BannerFns(
        show: bannerType => {
          // A banner is cached before each show and again after each hide.
          wapstart.Call("cacheBanner");
          return wapstart.c<bool>("showBanner");
        },
        hide: () => {
          wapstart.Call("hideBanner");
          wapstart.Call("cacheBanner");
        }
      ));

      // The base class is used directly, with no showing flags.
      return F.some<IAdNetworkProvider>(new BaseAdNetworkProvider(
        network,
        bannerFns: bannerFns.orNull(),
        interstitialFns: interstitialFns.orNull()
      ));
    }
  }
}
