/*
 * Pairs each ad network enum value with a lowercase string name in a bidirectional map, so lookups
 * work both by network and by name. The name extension gives a network's string. Video variants
 * and the second WapStart entry have their own hyphenated names.
 */
using com.beltelor.LORVARELLib.Collection;

namespace com.beltelor.LORVARELGame.AdNetworks
{
  public static class AdNetworkNames
  {
    public static readonly BiMap<AdNetwork, string> map =
      new BiMap<AdNetwork, string> {
        { AdNetwork.AdBuddiz, "adbuddiz" },
        { AdNetwork.AdColony, "adcolony" },
        { AdNetwork.AdMob, "admob" },
        { AdNetwork.UnityAds, "unityads" },
        { AdNetwork.AppLovin, "applovin" },
        { AdNetwork.Chartboost, "chartboost" },
        { AdNetwork.iAd, "iad" },
        { AdNetwork.InMobi, "inmobi" },
        { AdNetwork.RevMob, "revmob" },
        { AdNetwork.Vungle, "vungle" },
        { AdNetwork.MoPub, "mopub" },
        { AdNetwork.StartApp, "startapp" },
        { AdNetwork.Supersonic, "supersonic" },
        { AdNetwork.Smaato, "smaato" },
        { AdNetwork.SuperAwesome, "superawesome" },
        { AdNetwork.SuperAwesomeVideo, "superawesome-video" },
        { AdNetwork.SupersonicVideo, "supersonic-video" },
        { AdNetwork.InLocoMedia, "inlocomedia" },
        { AdNetwork.WapStart, "wapstart" },
        { AdNetwork.WapStart2, "wapstart-2" },
        { AdNetwork.Kidoz, "kidoz" },
      };

    /// <summary>
    /// A network must have an entry in the map above for this lookup to find its name.
    /// </summary>
    public static string name(this AdNetwork network) { return map[network]; }
  }
}
