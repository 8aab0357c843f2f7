/*
 * Builds an interstitial-only provider backed by a Java SAVideo object, or none when video
 * interstitials are disabled. refresh forwards to the Java loadAd method. show returns the boolean
 * that showAd gives back. BaseAdNetworkProvider is used directly, without any showing flag.
 */
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  internal class SuperAwesomeVideoAdNet {
    const AdNetwork AD_NETWORK = AdNetwork.SuperAwesomeVideo;
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var interstitialsEnabled = config.adNetInterstitialsEnabled(AdNetwork.SuperAwesomeVideo);
      if (!interstitialsEnabled) {
        return F.none<IAdNetworkProvider>();
      }

      // This false value is passed as the second SAVideo constructor argument, after the video id.
      var sendWeeBump = false;
      var saVideo = Droid.jo(
        "com.beltelor.superawesome.SAVideo", 
        config.superAwesome.videoId, sendWeeBump
      );

      var interstitials = new InterstitialFns(
        refresh: () => saVideo.Call("loadAd"), 
        show: () => saVideo.Call<bool>("showAd")
      );
      return F.some<IAdNetworkProvider>(new BaseAdNetworkProvider(
        AdNetwork.SuperAwesomeVideo, interstitialFns: interstitials
      ));
    }
  }
}
