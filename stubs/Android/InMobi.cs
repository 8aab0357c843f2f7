// Stand-in for InMobi's Java interstitial (com.inmobi.monetization.IMInterstitial): a load makes it
// ready (or fails while fill is off), a show plays through at once (dismissed before its end while
// watchToEnd is off); its listeners are called back by method name.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidJava {
  [JavaClass("com.inmobi.monetization.IMInterstitial")]
  public class IMInterstitial {
    public static bool fill = true, watchToEnd = true;
    public enum State { INIT, LOADING, READY, ACTIVE }
    public enum ErrorCode { NO_FILL }

    public readonly string appId;
    public readonly Dictionary<string, string> refTags = new Dictionary<string, string>();
    AndroidJavaProxy listener, incentivisedListener;
    State state = State.INIT;

    static IMInterstitial() { Player.onReset += () => fill = watchToEnd = true; }

    public IMInterstitial(Activity activity, string appId) { this.appId = appId; }

    public void setIMInterstitialListener(AndroidJavaProxy listener) { this.listener = listener; }
    public void setIMIncentivisedListener(AndroidJavaProxy listener) { incentivisedListener = listener; }
    public void setRefTagParam(string key, string value) { refTags[key] = value; }
    public State getState() => state;

    public void loadInterstitial() {
      state = State.LOADING;
      if (fill) {
        state = State.READY;
        Java.callback(listener, "onInterstitialLoaded", this);
      }
      else {
        state = State.INIT;
        Java.callback(listener, "onInterstitialFailed", this, ErrorCode.NO_FILL);
      }
    }

    public void show() {
      if (state != State.READY) return;
      state = State.ACTIVE;
      Java.callback(listener, "onShowInterstitialScreen", this);
      if (watchToEnd) Java.callback(incentivisedListener, "onIncentCompleted", this, new Dictionary<string, object>());
      Java.callback(listener, "onDismissInterstitialScreen", this);
      state = State.INIT;
    }
  }
}
