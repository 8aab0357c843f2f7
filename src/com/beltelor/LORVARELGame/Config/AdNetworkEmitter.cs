using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Configuration;

namespace com.beltelor.LORVARELGame.Config {
  /// <summary>
  /// The networks that serve one ad format, each repeated by the number of turns it gets, read from
  /// a "services" section that maps network names to turns, e.g. { "admob": 2, "vungle": 1 }.
  /// </summary>
  public class AdNetworkEmitter {
    public readonly string name;
    readonly AdNetwork[] turns;

    AdNetworkEmitter(string name, AdNetwork[] turns) {
      this.name = name;
      this.turns = turns;
    }

    public static AdNetworkEmitter apply(IConfig servicesCfg, string name) {
      var turns = AdNetworkNames.map
        .SelectMany(kv => Enumerable.Repeat(kv.Key, servicesCfg.optInt(kv.Value).getOrElse(0)))
        .ToArray();
      return new AdNetworkEmitter(name, turns);
    }

    public int totalCount { get { return turns.Length; } }

    /// <summary>A random place in the rotation to start from.</summary>
    public StartIndex startIndex { get { return new StartIndex(UnityEngine.Random.Range(0, turns.Length)); } }

    public struct StartIndex {
      public readonly int index;
      public StartIndex(int index) { this.index = index; }

      /// <summary>An endless rotation over the emitter's turns; empty when it has none.</summary>
      public IEnumerator<AdNetwork> GetEnumerator(AdNetworkEmitter emitter) {
        for (var i = index; emitter.turns.Length > 0; i = (i + 1) % emitter.turns.Length)
          yield return emitter.turns[i];
      }
    }

    public bool networkEnabled(AdNetwork network) { return turns.Contains(network); }

    public bool admobEnabled { get { return networkEnabled(AdNetwork.AdMob); } }
    public bool adbuddizEnabled { get { return networkEnabled(AdNetwork.AdBuddiz); } }
    public bool adcolonyEnabled { get { return networkEnabled(AdNetwork.AdColony); } }
    public bool unityAdsEnabled { get { return networkEnabled(AdNetwork.UnityAds); } }
    public bool appLovinEnabled { get { return networkEnabled(AdNetwork.AppLovin); } }
    public bool chartboostEnabled { get { return networkEnabled(AdNetwork.Chartboost); } }
    public bool inMobiEnabled { get { return networkEnabled(AdNetwork.InMobi); } }
    public bool revmobEnabled { get { return networkEnabled(AdNetwork.RevMob); } }
    public bool vungleEnabled { get { return networkEnabled(AdNetwork.Vungle); } }
    public bool startAppEnabled { get { return networkEnabled(AdNetwork.StartApp); } }
    public bool supersonicEnabled { get { return networkEnabled(AdNetwork.Supersonic); } }
    public bool supersonicVideoEnabled { get { return networkEnabled(AdNetwork.SupersonicVideo); } }
    public bool smaatoEnabled { get { return networkEnabled(AdNetwork.Smaato); } }
    public bool superAwesomeEnabled { get { return networkEnabled(AdNetwork.SuperAwesome); } }
    public bool inLocoMediaEnabled { get { return networkEnabled(AdNetwork.InLocoMedia); } }

    public override string ToString() { return $"AdNetworkEmitter[{name}: {string.Join(", ", turns)}]"; }
  }
}
