using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Vendor.LORVARELGame.AdNetworks {
  /// <summary>Receives AppLovin's messages, sent to the object named as its ad listener, and logs them.</summary>
  public class AppLovinCallbacks : MonoBehaviour {
    void onAppLovinEventReceived(string ev) {
      if (Log.isDebug) Log.rdebug("AppLovin event: " + ev);
    }
  }
}
