/*
 * Routes banner, interstitial and incentivized ad requests across the ad networks set up by the
 * config. The constructor registers every provider that a network's config yields and stores its
 * functions per network. It then keeps, for each configured ad type, a try count and an enumerator
 * over the network order. Each show or availability call walks that enumerator through
 * tryDifferentNetworks, which stops at the first network whose function succeeds and reports it to
 * analytics. Interstitials also wait out a cooldown measured in whole seconds of Time.time, and
 * after suicide no banners or interstitials are shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Smooth.Pools;
using UnityEngine;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Config;

public interface LORVARELAds {
  bool showBanner();
  void suicide();

  // try to show incentivized ad and provide a future to check when it closed.
  Option <Future<bool>> showIncentivized();

  bool showInterstitial();

  bool suicided { get; }
  bool interstitialShowing { get; }
  bool networkInitialized(AdNetwork network);
  Option<AdNetwork> isIncentivizedAvailable();
  /// <summary>
  /// Unlike the parameterless overload, this skips the availability check and is none when the
  /// network has no incentivized functions registered.
  /// </summary>
  Option<Future<bool>> showIncentivized(AdNetwork network);
}

public partial class LorvarelAdsImpl : LORVARELAds {
  /// <summary>
  /// Holds the try count, the banner type and the network enumerator. The enumerator lives in this
  /// field across calls, so each selection resumes wherever the previous one stopped.
  /// </summary>
  readonly Option <Tpl<int, BannerCfg.Type, IEnumerator<AdNetwork>>> banner;
  readonly Option <Tpl<int, IEnumerator<AdNetwork>>> interstitial;
  readonly Option<Tpl<int, IEnumerator<AdNetwork>>> incentivized;
  readonly int cooldownBetweenInterstitials;
  /// <summary>
  /// Time.time in whole seconds when an interstitial last showed successfully, or a seeded value
  /// before the first one.
  /// </summary>
  int lastInterstitial;
  public bool suicided { get; private set; }
  /// <summary>
  /// Starts as a no-op, and setup chains on each provider's refresh, so one call refreshes every
  /// registered interstitial network.
  /// </summary>
  Act refreshInterstitialFn = () => { };

  /// <summary>
  /// Borrowed sets are emptied by the reset delegate, so each selection starts with no networks
  /// visited.
  /// </summary>
  static readonly Pool<HashSet<AdNetwork>> visitedSetPool = new Pool<HashSet<AdNetwork>>(
      () => new HashSet<AdNetwork>(),
      a => a.Clear()
  );

  readonly HashSet<AdNetwork> initializedNetworks = new HashSet<AdNetwork>();

  /// <summary>
  /// Once any network is initialized network is added here with it's banner provider functions.
  /// </summary>
  readonly IDictionary<AdNetwork, BannerFns> bannerFns = new Dictionary<AdNetwork, BannerFns>();

  readonly IDictionary<AdNetwork, ShowInterstitialFn> showInterstitialFns =
    new Dictionary<AdNetwork, ShowInterstitialFn>();

  readonly IDictionary<AdNetwork, IncentivizedFns> incentivizedFns = new Dictionary<AdNetwork, IncentivizedFns>();

  public bool interstitialShowing { get; private set; }

  Option<AdNetwork> lastBannerNetwork = F.none<AdNetwork>();

  public LorvarelAdsImpl(LORVARELConfig config) {
    AdMobAdNet.apply(config).each(setup);
    AdBuddizAdNet.apply(config).each(setup);
    ChartboostAdNet.apply(config).each(setup);
    RevMobAdNet.apply(config).each(setup);
    UnityAdsAdNet.apply(config).each(setup);
    VungleAdNet.apply(config).each(setup);
    AdColonyAdNet.apply(config).each(setup);
    InMobiAdNet.apply(config).each(setup);
    AppLovinAdNet.apply(config).each(setup);
    SupersonicAdNet.apply(config).each(setup);
    // WapStart is registered twice, under two network keys, each with its own config section.
    WapStartAdNet.apply(AdNetwork.WapStart, config, config.wapStartCfg).each(setup);
    WapStartAdNet.apply(AdNetwork.WapStart2, config, config.wapStartCfg2).each(setup);
    MoPubAdNet.apply(config).each(setup);
    StartAppAdNet.apply(config).each(setup);
    SmaatoAdNet.apply(config).each(setup);
    SuperAwesomeAdNet.apply(config).each(setup);
    SuperAwesomeVideoAdNet.apply(config).each(setup);
    InLocoMediaAdNet.apply(config).each(setup);

    banner = config.banner.map(cfg => F.t(
      cfg.adNetworks.totalCount, cfg.type, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks)
    ));

    interstitial = config.interstitials.map(cfg => {
      // The refresh coroutine is started only when interstitials are configured.
      ASync.StartCoroutine(refreshInterstitials(cfg.refreshPeriod));
      return F.t(cfg.adNetworks.totalCount, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks));
    });

    incentivized = config.incentivized.map(cfg => F.t(
      cfg.adNetworks.totalCount, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks)
    ));

    // Seeds the cooldown so the first interstitial waits firstInterstitialDelay. With a delay of
    // 30 and a cooldown of 60 this is -30, so showing is allowed once Time.time reaches 30.
    // Without config it is int.MinValue and the cooldown is 0, so the sum does not overflow.
    lastInterstitial =
      config.interstitials.map(a => a.firstInterstitialDelay - a.cooldownBetweenInterstitials)
      .getOrElse(() => int.MinValue);

    this.cooldownBetweenInterstitials = config.interstitials.map(a => a.cooldownBetweenInterstitials).getOrElse(() => 0);
    
  }

  public bool networkInitialized(AdNetwork network) {
    return initializedNetworks.Contains(network);
  }

  public void suicide() {
    if (Log.isDebug) Log.rdebug("LORVARELAds suicided");
    hideBanner();
    suicided = true;
  }

  void setup(IAdNetworkProvider provider) {
    // A later provider for the same network replaces the earlier entry.
    provider.bannerFns.each(t => {
      bannerFns[provider.network] = t;
      if (Log.isDebug) Log.rdebug(string.Format("{0} banners initialized.", provider.network));
    });

    provider.interstitialFns.each(t => {
      refreshInterstitialFn = refreshInterstitialFn.andThen(() => t.refresh());
      showInterstitialFns[provider.network] = t.show;

      if (Log.isDebug) Log.rdebug(string.Format("{0} interstitials initialized.", provider.network));
    });

    provider.incentivizedFns.each(t => {
      incentivizedFns[provider.network] = t;

      if (Log.isDebug) Log.rdebug(string.Format("{0} incentivized initialized.", provider.network));
    });

    provider.imageInterstitialShowing.subscribe(showing => interstitialShowing = showing);
    // Both streams write the same flag, so the latest emission from either wins. Video also pauses
    // all audio while it shows.
    provider.videoInterstitialShowing.subscribe(showing => AudioListener.pause = interstitialShowing = showing);

    com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event("ad-network", "init", AdNetworkNames.name(provider.network));
    initializedNetworks.Add(provider.network);
  }

  public bool showBanner() {
    if (suicided) return false;

    hideBanner();

    // lastBannerNetwork becomes the network that showed, or none when every try failed.
    banner.each(t => lastBannerNetwork =
      tryDifferentNetworks(t._1, t._3, "banner",
        network => bannerFns.get(network).fold(
          () => false,
          bfns => bfns.show(t._2)
        )
      )
    );

    // This reports whether banners are configured, not whether one actually showed.
    return banner.isDefined;
  }

  IEnumerator refreshInterstitials(int period) {
    var wait = new WaitForSeconds(period);
    // The first refresh happens immediately, then once per period, for as long as the coroutine
    // runs.
    while (true) {
      if (Log.isDebug) Log.rdebug("Requested new interstitials");
      refreshInterstitialFn();
      yield return wait;
    }
  }

  /// <summary>
  /// Is any incentivized network available right now?
  /// </summary>
  public Option<AdNetwork> isIncentivizedAvailable() {
    var found = F.none<AdNetwork>();
    // Logging is off because this is a check, yet a success still goes through the shared
    // selection path and its analytics event.
    incentivized.each(t => found = tryDifferentNetworks(
      t._1, t._2, "incentivized", 
      network => incentivizedFns.get(network).fold(
        () => false,
        incFns => incFns.check()
      ), spamLog: false
    ));
    return found;
  }

  /// <summary>
  /// Picks the first available network and shows on it, so the result is none when nothing is
  /// available.
  /// </summary>
  public Option<Future<bool>> showIncentivized() =>
    isIncentivizedAvailable().flatMap(showIncentivized);

  public Option<Future<bool>> showIncentivized(AdNetwork network) =>
    incentivizedFns.get(network).flatMap(a => a.show());

  public bool showInterstitial() {
    if (suicided) return false;

    // With lastInterstitial 100 and a cooldown of 60, calls before Time.time 160 are refused.
    var lastPlusCooldown = lastInterstitial + cooldownBetweenInterstitials;
    var timeSinceStart = (int) Time.time;
    if (timeSinceStart < lastPlusCooldown) {
      if (Log.isDebug) Log.rdebug(string.Format(
        "Last interstitial shown at {0}, now is {1}, needed at least {2}",
        lastInterstitial, timeSinceStart, lastPlusCooldown
      ));
      return false;
    }

    interstitial.each(t =>
      tryDifferentNetworks(t._1, t._2, "interstitial",
        network => showInterstitialFns.get(network).fold(
          () => false,
          f => {
            var res = f();
            // Only a successful show restarts the cooldown, so a failed network does not block the
            // next request.
            if (res) lastInterstitial = (int) Time.time;
            return res;
          }
        )
      )
    );
    // True whenever interstitials are configured, even if no network showed.
    return interstitial.isDefined;
  }

  /// Tries different ad networks using tryFn, until tryFn returns true, or maxTries is completed.
  Option<AdNetwork> tryDifferentNetworks(int maxTries, IEnumerator<AdNetwork> networks, string purpose, 
  Fn<AdNetwork, bool> tryFn, bool spamLog = true) {
    // Duplicates yielded by the enumerator still count toward maxTries. For example, with maxTries
    // 3 and the order A, A, B, network A is tried, the second A uses up a try, and B gets the last
    // one.
    var found = F.none<AdNetwork>();
    var attempts = 0;
    var visited = visitedSetPool.Borrow();

    if (spamLog && Log.isDebug) Log.rdebug(string.Format("Trying to select Ad Network for {0}.", purpose));
    while (found.isEmpty && attempts < maxTries && networks.MoveNext()) {
      attempts++;
      var network = networks.Current;
      if (visited.Contains(network)) continue;
      visited.Add(network);
      if (spamLog && Log.isDebug)
        Log.rdebug(string.Format("Ad Network selection try {0} for {1}: {2}", attempts, purpose, network));
      if (tryFn(network))
        found = F.some(network);
      if (found.isDefined) {
        com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event(
          "ad-" + purpose, "show", AdNetworkNames.name(network)
        );
        if (Log.isDebug) Log.rdebug(string.Format("Selected {0} (try {1}) for {2}", networks.Current, attempts, purpose));
      }
    }
    if (found.isEmpty) {
      // The no-fill analytics event is sent only for interstitials.
      if (purpose == "interstitial") {
        com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event("ad-" + purpose, "no-fill");
      }
      if (spamLog && Log.isDebug) Log.rdebug(string.Format("Selection of {0} failed in {1} tries.", purpose, attempts));
    }
    // The set goes back to the pool on every path, so the next borrower reuses it.
    visitedSetPool.Release(visited);
    return found;
  }
}
