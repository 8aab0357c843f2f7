/*
 * Shows StartApp offerwall ads on Android. The constructor builds the wrapper and a listener whose
 * received and failed callbacks run on the main thread, then requests the first ad. isReady
 * becomes true only when the received callback runs. show always reports through the base; with an
 * ad loaded, it clears isReady, displays the ad and requests the next one at once, so one ad keeps
 * loading between shows.
 */
namespace com.beltelor.LORVARELGame.Offerwalls {
  using com.beltelor.LORVARELGame.AdNetworks;
  using com.beltelor.LORVARELGame.Config;
  using com.beltelor.LORVARELLib.Concurrent;
  using StartApp;
  using Log = LORVARELLib.Logger.Log;
  using com.beltelor.LORVARELLib.Extensions;
  using UnityEngine;
  using com.beltelor.LORVARELLib.Functional;

  class StartAppOfferwall : LORVARELOfferwall {
    readonly StartAppWrapper wrapper;
    readonly StartAppAdEventListener listener;

    public static Option<LORVARELOfferwall> apply(StartAppCfg.Ids ids) {
      return (Application.platform == RuntimePlatform.Android).opt(
        () => new StartAppOfferwall(ids) as LORVARELOfferwall);
    }

    protected override string type { get { return "startapp"; } }

    public StartAppOfferwall(StartAppCfg.Ids ids) {
      Log.rdebug("StartApp offerwall created");
      wrapper = new StartAppWrapper(ids.appId, ids.developerId, false);
      listener = new StartAppAdEventListener(
        () => ASync.OnMainThread(() => {
          Log.rdebug("StartApp offerwall: received");
          isReady = true;
        }), () => ASync.OnMainThread(() => Log.rdebug("StartApp offerwall: failed to receive")));
      // we don't know if it has been received yet
      isReady = false;
      requestAd();
      Log.rdebug("StartApp offerwall: created");
    }

    public override void show() {
      base.show();
      if(!isReady) {
        Log.warn("StartApp offerwall: no ad ready, but show() called.");
      }
      else {
        Log.rdebug("StartApp offerwall: show()");
        // Cleared before the next request, so a show that comes before the next ad is received
        // only logs a warning.
        isReady = false;
        wrapper.showAd();
        requestAd();
      }
    }

    void requestAd() {
      wrapper.loadAd(StartAppWrapper.InterstitialMode.OFFERWALL, listener);
    }
  }
}
