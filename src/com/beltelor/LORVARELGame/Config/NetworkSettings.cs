namespace com.beltelor.LORVARELGame.Config {
  using com.beltelor.LORVARELLib.Functional;
  using StartApp;
  using UnityEngine;

  public struct AppLovinCfg {
    public readonly string sdkKey;
    public AppLovinCfg(string sdkKey) { this.sdkKey = sdkKey; }
    public override string ToString() { return $"AppLovin[sdkKey: {sdkKey}]"; }
  }

  public struct ChartboostCfg {
    public readonly string appId, appSignature;

    public ChartboostCfg(string appId, string appSignature) {
      this.appId = appId;
      this.appSignature = appSignature;
    }

    public override string ToString() { return $"Chartboost[appId: {appId}]"; }
  }

  public struct RevMobCfg {
    public readonly string appId;
    public readonly Rect topBannerRect, bottomBannerRect;

    public RevMobCfg(string appId, Rect topBannerRect, Rect bottomBannerRect) {
      this.appId = appId;
      this.topBannerRect = topBannerRect;
      this.bottomBannerRect = bottomBannerRect;
    }

    public override string ToString() { return $"RevMob[appId: {appId}, top: {topBannerRect}, bottom: {bottomBannerRect}]"; }
  }

  public struct VungleCfg {
    public readonly string appId;
    public VungleCfg(string appId) { this.appId = appId; }
    public override string ToString() { return $"Vungle[appId: {appId}]"; }
  }

  public struct AdColonyCfg {
    public readonly string appId, zoneId;

    public AdColonyCfg(string appId, string zoneId) {
      this.appId = appId;
      this.zoneId = zoneId;
    }

    public override string ToString() { return $"AdColony[appId: {appId}, zoneId: {zoneId}]"; }
  }

  public struct InMobiCfg {
    public readonly string appId;
    public readonly Option<string> bannerAppId;
    public readonly int bannerRefreshInterval;
    public readonly string incentivizedAppId;

    public InMobiCfg(string appId, Option<string> bannerAppId, int bannerRefreshInterval, string incentivizedAppId) {
      this.appId = appId;
      this.bannerAppId = bannerAppId;
      this.bannerRefreshInterval = bannerRefreshInterval;
      this.incentivizedAppId = incentivizedAppId;
    }

    public override string ToString() {
      return $"InMobi[appId: {appId}, bannerAppId: {bannerAppId}, bannerRefreshInterval: {bannerRefreshInterval}, incentivizedAppId: {incentivizedAppId}]";
    }
  }

  public struct MoPubCfg {
    public readonly string bannerAdId, tabletBannerAdId, interstitialAdId, tabletInterstitialAdId;

    public MoPubCfg(string banner, string tabletBanner, string interstitial, string tabletInterstitial) {
      bannerAdId = banner;
      tabletBannerAdId = tabletBanner;
      interstitialAdId = interstitial;
      tabletInterstitialAdId = tabletInterstitial;
    }

    public override string ToString() {
      return $"MoPub[banner: {bannerAdId}, tabletBanner: {tabletBannerAdId}, interstitial: {interstitialAdId}, tabletInterstitial: {tabletInterstitialAdId}]";
    }
  }

  public struct StartAppCfg {
    public struct Ids {
      public readonly string appId, developerId;

      public Ids(string appId, string developerId) {
        this.appId = appId;
        this.developerId = developerId;
      }

      public override string ToString() { return $"Ids[appId: {appId}, developerId: {developerId}]"; }
    }

    public readonly Ids ids;
    public readonly bool enableReturnAds;
    public readonly StartAppWrapper.BannerType bannerType;
    public readonly StartAppWrapper.InterstitialMode interstitialMode;

    public StartAppCfg(Ids ids, bool enableReturnAds, StartAppWrapper.BannerType bannerType, StartAppWrapper.InterstitialMode interstitialMode) {
      this.ids = ids;
      this.enableReturnAds = enableReturnAds;
      this.bannerType = bannerType;
      this.interstitialMode = interstitialMode;
    }

    public override string ToString() {
      return $"StartApp[{ids}, enableReturnAds: {enableReturnAds}, bannerType: {bannerType}, interstitialMode: {interstitialMode}]";
    }
  }

  public struct KidozCfg {
    public readonly string publisherID, securityToken;

    public KidozCfg(string publisherId, string securityToken) {
      publisherID = publisherId;
      this.securityToken = securityToken;
    }

    public override string ToString() { return $"Kidoz[publisherID: {publisherID}]"; }
  }

  public struct SupersonicCfg {
    public readonly string appKey, incentivizedName, videoName;

    public SupersonicCfg(string appKey, string incentivizedName, string videoName) {
      this.appKey = appKey;
      this.incentivizedName = incentivizedName;
      this.videoName = videoName;
    }

    public override string ToString() { return $"Supersonic[appKey: {appKey}, incentivizedName: {incentivizedName}, videoName: {videoName}]"; }
  }

  public struct SmaatoCfg {
    public enum BannerType { ALL, IMAGE, RICH_MEDIA, TEXT }

    public readonly int publisherId, bannerAdSpaceId, interstitialAdSpaceId;
    public readonly BannerType bannerType;
    public readonly Option<string> bannerKeywordList, bannerSearchQuery;
    public readonly bool bannerEnableCoppa, locationUpdate;
    public readonly uint bannerReloadFrequency;

    public SmaatoCfg(
      int publisherId, int bannerId, int interstitialId, BannerType bannerType,
      Option<string> bannerKeywordList, Option<string> bannerSearchQuery, bool bannerEnableCoppa,
      uint bannerReloadFrequency, bool locationUpdate
    ) {
      this.publisherId = publisherId;
      bannerAdSpaceId = bannerId;
      interstitialAdSpaceId = interstitialId;
      this.bannerType = bannerType;
      this.bannerKeywordList = bannerKeywordList;
      this.bannerSearchQuery = bannerSearchQuery;
      this.bannerEnableCoppa = bannerEnableCoppa;
      this.bannerReloadFrequency = bannerReloadFrequency;
      this.locationUpdate = locationUpdate;
    }

    public override string ToString() {
      return $"Smaato[publisherId: {publisherId}, bannerAdSpaceId: {bannerAdSpaceId}, interstitialAdSpaceId: {interstitialAdSpaceId}, " +
             $"bannerType: {bannerType}, bannerReloadFrequency: {bannerReloadFrequency}]";
    }
  }

  public struct SuperAwesomeCfg {
    public readonly string bannerId, interstitialId;
    public readonly int videoId, bannerRefresh;
    public readonly float bannerHeightPercent, interstitialSizePercent;

    public SuperAwesomeCfg(
      string bannerId, string interstitialId, int videoId, int bannerRefresh,
      float bannerHeightPercent, float interstitialSizePercent
    ) {
      this.bannerId = bannerId;
      this.interstitialId = interstitialId;
      this.videoId = videoId;
      this.bannerRefresh = bannerRefresh;
      this.bannerHeightPercent = bannerHeightPercent;
      this.interstitialSizePercent = interstitialSizePercent;
    }

    public override string ToString() { return $"SuperAwesome[bannerId: {bannerId}, interstitialId: {interstitialId}, videoId: {videoId}]"; }
  }

  public struct InLocoMediaCfg {
    public readonly string appId, appSecret;

    public InLocoMediaCfg(string appId, string appSecret) {
      this.appId = appId;
      this.appSecret = appSecret;
    }

    public override string ToString() { return $"InLocoMedia[appId: {appId}]"; }
  }

  public struct WapStartCfg {
    public readonly int appId, interstitialWidth, interstitialHeight, bannerWidth, bannerHeight,
      bannerTabletWidth, bannerTabletHeight;
    public readonly int[] interstitialTypes, bannerTypes;

    public WapStartCfg(
      int appId, int interstitialWidth, int interstitialHeight, int bannerWidth, int bannerHeight,
      int bannerTabletWidth, int bannerTabletHeight, int[] interstitialTypes, int[] bannerTypes
    ) {
      this.appId = appId;
      this.interstitialWidth = interstitialWidth;
      this.interstitialHeight = interstitialHeight;
      this.bannerWidth = bannerWidth;
      this.bannerHeight = bannerHeight;
      this.bannerTabletWidth = bannerTabletWidth;
      this.bannerTabletHeight = bannerTabletHeight;
      this.interstitialTypes = interstitialTypes;
      this.bannerTypes = bannerTypes;
    }

    public override string ToString() { return $"WapStart[appId: {appId}]"; }
  }
}
