namespace com.beltelor.LORVARELGame.Config {
  using System.Collections.ObjectModel;
  using com.beltelor.LORVARELGame.Offerwalls;
  using com.beltelor.LORVARELLib.Concurrent;
  using com.beltelor.LORVARELLib.Configuration;
  using com.beltelor.LORVARELLib.Extensions;
  using com.beltelor.LORVARELLib.Functional;

  public struct BannerCfg {
    public enum Type { Top, Bottom }

    public readonly Type type;
    public readonly AdNetworkEmitter adNetworks;

    public BannerCfg(Type type, AdNetworkEmitter adNetworks) {
      this.type = type;
      this.adNetworks = adNetworks;
    }

    public override string ToString() { return $"BannerCfg[type: {type}, adNetworks: {adNetworks}]"; }
  }

  /// <summary>Periods, delays and cooldowns are in whole seconds.</summary>
  public struct InterstitialsCfg {
    public readonly int refreshPeriod, firstInterstitialDelay, cooldownBetweenInterstitials;
    public readonly AdNetworkEmitter adNetworks;

    public InterstitialsCfg(int refreshPeriod, int firstInterstitialDelay, int cooldown, AdNetworkEmitter adNetworks) {
      this.refreshPeriod = refreshPeriod;
      this.firstInterstitialDelay = firstInterstitialDelay;
      cooldownBetweenInterstitials = cooldown;
      this.adNetworks = adNetworks;
    }

    public override string ToString() {
      return $"InterstitialsCfg[refreshPeriod: {refreshPeriod}, firstInterstitialDelay: {firstInterstitialDelay}, " +
             $"cooldown: {cooldownBetweenInterstitials}, adNetworks: {adNetworks}]";
    }
  }

  public struct IncentivizedCfg {
    public readonly AdNetworkEmitter adNetworks;
    public IncentivizedCfg(AdNetworkEmitter adNetworks) { this.adNetworks = adNetworks; }
    public override string ToString() { return $"IncentivizedCfg[adNetworks: {adNetworks}]"; }
  }

  public class OfferwallsCfg {
    public struct OfferwallEntry {
      public readonly LORVARELOfferwallType type;
      public readonly float weight;

      public OfferwallEntry(LORVARELOfferwallType type, float weight) {
        this.type = type;
        this.weight = weight;
      }

      public override string ToString() { return $"{type}: {weight}"; }
    }

    public readonly StartAppCfg.Ids startAppIds;
    public readonly ReadOnlyCollection<OfferwallEntry> entries;
    public readonly bool disableForNoAds;

    public OfferwallsCfg(StartAppCfg.Ids startApp, ReadOnlyCollection<OfferwallEntry> enabled, bool disableForNoAds) {
      startAppIds = startApp;
      entries = enabled;
      this.disableForNoAds = disableForNoAds;
    }

    /// <summary>A type picked by the entries' weights; none when there are none.</summary>
    public Option<LORVARELOfferwallType> randomType {
      get { return entries.pickByWeight(e => e.weight, UnityEngine.Random.value).map(e => e.type); }
    }

    public override string ToString() {
      return $"OfferwallsCfg[startApp: {startAppIds}, entries: {string.Join(", ", entries)}, disableForNoAds: {disableForNoAds}]";
    }
  }

  /// <summary>The game's links section, kept as it came.</summary>
  public class LinksCfg {
    public readonly IConfig config;
    public LinksCfg(IConfig config) { this.config = config; }
    public override string ToString() { return $"LinksCfg[{config}]"; }
  }

  public class IAPData {
    public readonly string publicKey, noAdsSku;
    Future<bool> _noAdsPurchasedOnStart;

    public IAPData(string publicKey, string noAdsSku) {
      this.publicKey = publicKey;
      this.noAdsSku = noAdsSku;
    }

    /// <summary>Initializes TLPIAB with the public key once and asks whether no-ads is owned.</summary>
    public Future<bool> noAdsPurchasedOnStart {
      get {
        if (_noAdsPurchasedOnStart == null) {
          if (!TLPIAB.initialized) TLPIAB.init(publicKey);
          _noAdsPurchasedOnStart = TLPIAB.querySKUpurchased(noAdsSku);
        }
        return _noAdsPurchasedOnStart;
      }
    }

    public override string ToString() { return $"IAPData[noAdsSku: {noAdsSku}]"; }
  }

  public interface IAdsEnabledWhen {}

  public static class AdsEnabledWhen {
    public class Never : IAdsEnabledWhen {
      public override string ToString() { return "Never"; }
    }

    public class IfNotPurchased : IAdsEnabledWhen {
      public override string ToString() { return "IfNotPurchased"; }
    }

    /// <summary>Ads are shown unless the licence check says this copy is licensed.</summary>
    public class Unlicensed : IAdsEnabledWhen {
      public readonly string androidPublicKey;
      public readonly float timeoutS;

      public Unlicensed(string androidPublicKey, float timeoutS) {
        this.androidPublicKey = androidPublicKey;
        this.timeoutS = timeoutS;
      }

      public override string ToString() { return $"Unlicensed[timeoutS: {timeoutS}]"; }
    }
  }

  public struct BatchCfg {
    public readonly string apiKey;
    public BatchCfg(string apiKey) { this.apiKey = apiKey; }
    public override string ToString() { return $"BatchCfg[apiKey: {apiKey}]"; }
  }
}
