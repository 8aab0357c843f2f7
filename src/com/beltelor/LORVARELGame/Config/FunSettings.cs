/*
 * Immutable value types that hold the identifiers for three ad networks. Each constructor copies
 * its arguments into readonly fields without checking them, so null or empty strings pass through
 * unchanged. ToString formats every field for logging.
 */
namespace com.beltelor.LORVARELGame.Config {
  using com.beltelor.LORVARELLib.Functional;

  /// <summary>
  /// Settings, which can be set by game config
  /// </summary>
  public struct AdmobCfg {
    public readonly string publisherId;
    public readonly string interstitialId;
    public readonly string bannerId;
    /// <summary>
    /// As an Option, this can also mean no setting at all, apart from true or false.
    /// </summary>
    public readonly Option<bool> childDirected;

    public AdmobCfg(string publisherId, string interstitialId, string bannerId,
      Option<bool> childDirected
    ) {
      this.publisherId = publisherId;
      this.interstitialId = interstitialId;
      this.bannerId = bannerId;
      this.childDirected = childDirected;
    }

    public override string ToString() {
      return $"publisherId: {publisherId}, interstitialId: {interstitialId}, bannerId: {bannerId}, childDirected: {childDirected}";
    }
  }

  public struct AdBuddizCfg {
    public readonly string publisherKey;

    public AdBuddizCfg(string publisherKey) {
      this.publisherKey = publisherKey;
    }

    /// <summary>
    /// Unlike AdmobCfg.ToString, this one and UnityAdsCfg's wrap the fields in the network name.
    /// </summary>
    public override string ToString() {
      return $"AdBuddiz[publisherKey: {publisherKey}]";
    }
  }

  public struct UnityAdsCfg {
    public readonly string gameId;
    public readonly string zoneId;
    public readonly string incZoneId;
    public readonly string incRewardKey;

    public UnityAdsCfg(string gameId, string zoneId, string incZoneId,
      string incRewardKey
    ) {
      this.incRewardKey = incRewardKey;
      this.incZoneId = incZoneId;
      this.zoneId = zoneId;
      this.gameId = gameId;
    }

    public override string ToString() {
      return $"UnityAds[gameId: {gameId}, zoneId: {zoneId}, incZoneId: {incZoneId}, incRewardKey: {incRewardKey}]";
    }
  }
}
