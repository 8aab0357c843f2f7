/*
 * Provides a Kidoz feed view as an offerwall, and only on Android when the config lists a Kidoz
 * entry; otherwise apply returns an empty option. The constructor builds the Kidoz component with
 * the configured ids, logs its ready events in debug builds, creates the feed view and marks
 * itself ready at once. show sends the base analytics event and then opens the feed.
 */
namespace com.beltelor.LORVARELGame.Offerwalls {
  using System.Linq;
  using com.beltelor.LORVARELGame.Config;
  using com.beltelor.LORVARELLib.Concurrent;
  using com.beltelor.LORVARELLib.Extensions;
  using com.beltelor.LORVARELLib.Functional;
  using com.beltelor.LORVARELLib.Logger;
  using KidozSDK;
  using UnityEngine;

  class KidozOfferwall : LORVARELOfferwall {
    public static Option<LORVARELOfferwall> apply(LORVARELConfig cfg) {
      var exists = cfg.offerwalls.entries.Any(entry => entry.type == LORVARELOfferwallType.Kidoz);
      return (Application.platform == RuntimePlatform.Android && exists).opt(
        () => new KidozOfferwall(cfg.kidoz) as LORVARELOfferwall);
    }

    protected override string type { get { return "kidoz"; } }

    public KidozOfferwall(KidozCfg cfg) {
      Log.rdebug("Kidoz offerwall created");
      var g = new GameObject();
      // Keeps the host object, and with it the Kidoz component, alive across scene loads.
      Object.DontDestroyOnLoad(g);
      var kidoz = g.AddComponent<Kidoz>();
      kidoz.PublisherID = cfg.publisherID;
      kidoz.SecurityToken = cfg.securityToken;
      kidoz.init();

      Kidoz.feedReady += s => {
        if(Log.isDebug) Log.rdebug("Kidoz feedReady: " + s);
      };
      Kidoz.panelReady += s => {
        if(Log.isDebug) Log.rdebug("Kidoz panelReady: " + s);
      };
      Kidoz.createFeedView();
      isReady = true;
    }

    public override void show() {
      Log.rdebug("Kidoz show created");
      base.show();
      Kidoz.showFeedView();
    }
  }
}
