using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

/// <summary>Shows nothing and counts as suicided: for players who get no ads.</summary>
public class LorvarelAdsNoOpImpl : LORVARELAds {
  public bool suicided { get { return true; } }
  public bool interstitialShowing { get { return false; } }
  public bool showBanner() { return false; }
  public void suicide() {}
  public bool showInterstitial() { return false; }
  public bool networkInitialized(AdNetwork network) { return false; }
  public Option<AdNetwork> isIncentivizedAvailable() { return F.none<AdNetwork>(); }
  public Option<Future<bool>> showIncentivized() { return F.none<Future<bool>>(); }
  public Option<Future<bool>> showIncentivized(AdNetwork network) { return F.none<Future<bool>>(); }
}

/// <summary>The editor's ads: logs each call and shows nothing.</summary>
public class LorvarelAdsLoggerImpl : LORVARELAds {
  public bool suicided { get; private set; }
  public bool interstitialShowing { get { return false; } }

  static void log(string call) { Log.info("[LorvarelAdsLoggerImpl] " + call); }

  public bool showBanner() {
    log("showBanner");
    return false;
  }

  public void suicide() {
    log("suicide");
    suicided = true;
  }

  public bool showInterstitial() {
    log("showInterstitial");
    return false;
  }

  public bool networkInitialized(AdNetwork network) { return false; }

  public Option<AdNetwork> isIncentivizedAvailable() { return F.none<AdNetwork>(); }

  public Option<Future<bool>> showIncentivized() {
    log("showIncentivized");
    return F.none<Future<bool>>();
  }

  public Option<Future<bool>> showIncentivized(AdNetwork network) {
    log("showIncentivized " + network);
    return F.none<Future<bool>>();
  }
}
