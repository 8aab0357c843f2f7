/*
 * Fetches and parses the game's remote configuration. apply first looks up the player's country by
 * racing three geocoding endpoints, each with a time limit, and treats a failed lookup as "no
 * country" rather than as an error. It then races the caller's config URLs, all given the same
 * query string carrying game, platform, country, versions and build type, and hands the first
 * config that loads to the private constructor. The constructor reads the "tlpgame" sub-config
 * into readonly fields for the ad networks, ad placements, purchases, links and offerwalls. Log
 * lines and analytics events record which endpoint answered and when fetching or parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.LORVARELGame.Utilities;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Net;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using StartApp;
using Config = com.beltelor.LORVARELLib.Configuration.Config;
using static com.beltelor.LORVARELLib.Functional.F;

public class LORVARELConfig {
  /// <summary>
  /// Sent to the server as the "cfg-ver" query parameter, so the server can tell which layout of
  /// the config this parser expects.
  /// </summary>
  private const int version = 17;
  
  /// <summary>
  /// Three endpoint URLs, numbered 1 to 3 by the index lambda; apply queries all of them in
  /// parallel and takes the first success.
  /// </summary>
  private static readonly string[] geocodingUrls = arrayFill(3, idx => $"http://{idx + 1}.geo.configservice.example/csv");
  /// <summary>
  /// Limit in seconds on each geocoding request, passed to geocode as its timeout.
  /// </summary>
  private const float geocodingTimeoutS = 10;

  /// <summary>
  /// Error a geocoding future fails with when its request runs past the limit; its message carries
  /// the URL and the limit.
  /// </summary>
  private class GeocodingExpiredException : Exception {
    public GeocodingExpiredException(string url, float timeoutS) : base($"{url} after {timeoutS}s") {}
  }

  public readonly AdmobCfg admob;
  public readonly AdBuddizCfg adBuddiz;
  public readonly UnityAdsCfg unityAds;
  public readonly AppLovinCfg appLovin;
  public readonly ChartboostCfg chartboost;
  public readonly RevMobCfg revmob;
  public readonly VungleCfg vungle;
  public readonly AdColonyCfg adColony;
  public readonly InMobiCfg inMobi;
  public readonly MoPubCfg moPub;
  public readonly StartAppCfg startApp;
  public readonly KidozCfg kidoz;
  public readonly SupersonicCfg supersonic;
  public readonly SmaatoCfg smaato;
  public readonly BatchCfg batch;
  public readonly IAPData iapData;
  public readonly SuperAwesomeCfg superAwesome;
  public readonly InLocoMediaCfg inLocoMedia;
  public readonly WapStartCfg wapStartCfg;
  public readonly WapStartCfg wapStartCfg2;

  /// <summary>
  /// Optional placements: none when the matching "ads.*" section is missing from the config, which
  /// makes the adNet*Enabled checks below return false.
  /// </summary>
  public readonly Option<InterstitialsCfg> interstitials;
  public readonly Option<IncentivizedCfg> incentivized;
  public readonly Option<BannerCfg> banner;
  public readonly OfferwallsCfg offerwalls;
  public readonly LinksCfg links;

  /// <summary>
  /// The whole fetched config, including keys outside "tlpgame" that this class does not parse.
  /// </summary>
  public readonly IConfig underlying;
  /// <summary>
  /// None when every geocoding endpoint failed or timed out.
  /// </summary>
  public readonly Option<GeocodeResult> geocodeResult;

  public readonly IAdsEnabledWhen adsEnabledWhen;

  /// <summary>
  /// On Android this comes from the purchase data; on other platforms it is already completed with
  /// false.
  /// </summary>
  public readonly Future<bool> noAdsPurchased;

  /// <summary>
  /// Fetches one endpoint's CSV reply and parses it into a GeocodeResult. The third argument to
  /// Future.timeout builds the error for a request that runs past the limit, and it logs the expiry
  /// before returning that error.
  /// </summary>
  public static Future<GeocodeResult> geocode(string geocodingUrl, float geocodingTimeout) => 
    Future.timeout(
      ASync.wwwFuture(new WWW(geocodingUrl))
           .map(www => {
              // Quotes are stripped before splitting, so a reply of "a","BC" becomes ["a", "BC"].
              var arr = www.text.Replace("\"", "").Split(',');
              // The first field is the IP and the second is the country code, lowercased, so "BC"
              // is stored as "bc". A reply with fewer than two fields throws here, which fails
              // this future.
              return new GeocodeResult(arr[0], arr[1].ToLowerInvariant());
            }),
      geocodingTimeout,
      () => {
        if (Log.isInfo) Log.info($"Geocoding expired after {geocodingTimeout}s to {geocodingUrl}");
        return new GeocodingExpiredException(geocodingUrl, geocodingTimeout);
      }
    );

  /// <summary>
  /// Entry point: geocode, then fetch config, then construct. The returned future fails with
  /// whatever error stops the chain; onFailure below logs it and sends an analytics event.
  /// </summary>
  public static Future<LORVARELConfig> apply(Client analytics, string[] urls) {
    // Pairs each result with the URL that produced it, so the completion handler can report which
    // endpoint won.
    var geocodeF =
      Future.firstOfSuccessful(
              geocodingUrls.Select(url => geocode(url, geocodingTimeoutS).map(result => t(result, url)))
            )
            .tap(_ => _.onComplete(@try => @try.voidFold(t => {
              if (Log.isInfo) Log.info($"Geocoding completed from {t._2}, value={t._1}");
              analytics.Event("geocoding", "geocoded", t._1.countryCode);
              analytics.Event("fetches", "geocoding", t._2);
            }, ex => analytics.Event("errors", "geocoding", "expired"))))
            .map(t => some(t._1))
            .recover(ex => some(none<GeocodeResult>()));

    // Runs only after geocoding has settled, because the country code is part of the config
    // request.
    var f = geocodeF.flatMap(geocode => {
      var queryStringEntries = list(
        t("game", GeneratedBuildInfo.productShortName),
        t("platform", Platform.name),
        t("subplatform", Platform.subname),
        t("country", geocode.fold("??", a => a.countryCode)),
        t("app-ver", com.beltelor.LORVARELGame.LORVARELGame.appVersion),
        t("cfg-ver", version.ToString()),
        t("build", Debug.isDebugBuild ? "debug" : "prod"),
        t("t", DateTime.Now.Ticks.ToString())
      );
      var qs = QueryString.build(queryStringEntries);
      // The same query string goes to every config URL; the first config that loads wins. Each
      // result is a triple of config, URL and geocode, so the constructor step can name the URL in
      // its error.
      return Future
       .firstOfSuccessful(
           urls.Select(url => $"{url}?{qs}")
               .Select(url => Config.apply(url, "application/json").map(cfg => t(cfg, url, geocode)))
        )
       .tap(_ => _.onSuccess(t => {
          Log.info($"Config fetched from {t._2}");
          analytics.Event("fetches", "config", t._2);
        }));
    });

    // The constructor throws on a missing key or bad value. That exception is wrapped with the URL
    // and raw config, so a parse failure can be told apart from a network failure in onFailure.
    var cfgF = f.map(configT =>
      configT.ua(
        (cfg, configUrl, geocode) => {
          try {
            var c = new LORVARELConfig(cfg, geocode);
            if (Log.isDebug) Log.rdebug($"Config created: {c}");
            Log.info("Config created.");
            return c;
          }
          catch (Exception ex) {
            throw new LORVARELConfigInitializationError($"Error while initializing LORVAREL config from {configUrl}: {cfg}", ex);
          }
        }
      ),
      "[LORVARELConfig.apply]"
    );
    // Content and initialization errors are logged at error level; other failures, such as network
    // errors, only at info. The "errors"/"config" analytics event is sent in both cases.
    cfgF.onFailure(ex => {
      if (ex is Config.ConfigContentError || ex is LORVARELConfigInitializationError) Log.error(ex);
      else if (Log.isInfo) Log.info("Config fetch failed with error: " + ex);
      analytics.Event("errors", "config");
    });

    return cfgF;
  }

  public class LORVARELConfigInitializationError : Exception {
    public LORVARELConfigInitializationError(string message, Exception innerException) : base(message, innerException) { }
  }
  
  /// <summary>
  /// Reads the "app-id" and "developer-id" pair. It is shared by the ad-network section and the
  /// offerwalls section, so both use the same two keys.
  /// </summary>
  private static StartAppCfg.Ids startAppIds(IConfig cfg) {
    return new StartAppCfg.Ids(cfg.getString("app-id"), cfg.getString("developer-id"));
  }

  /// <summary>
  /// Reads "&lt;name&gt;" as a screen percentage and converts it with percentToAbsolute. If that
  /// key is missing it falls back to "&lt;name&gt;-a", read as an absolute value. For example,
  /// "left": 10 gives pWidthToAbs(10), and with no "left" key "left-a" is used as it stands.
  /// </summary>
  private static float rectParam(IConfig cfg, string name, Fn<float, float> percentToAbsolute) =>
    cfg.optFloat(name).map(percentToAbsolute)
       .getOrElse(() =>cfg.getFloat(name + "-a"));

  /// <summary>
  /// Horizontal values (left, width) are converted against the screen width, and vertical values
  /// (top, height) against the screen height.
  /// </summary>
  private static Rect rect(IConfig cfg) {
    return new Rect(
      rectParam(cfg, "left", ScreenUtils.pWidthToAbs),
      rectParam(cfg, "top", ScreenUtils.pHeightToAbs),
      rectParam(cfg, "width", ScreenUtils.pWidthToAbs),
      rectParam(cfg, "height", ScreenUtils.pHeightToAbs)
    );
  }


  /// <summary>
  /// Country code is stored lowercased by geocode; apply sends it as the "country" query parameter.
  /// </summary>
  public struct GeocodeResult {
    public readonly string ip;
    public readonly string countryCode;

    public GeocodeResult(string ip, string countryCode) {
      this.ip = ip;
      this.countryCode = countryCode;
    }

    public override string ToString() {
      return $"GeocodeResult[{ip}, country={countryCode}]";
    }
  }

  /// <summary>
  /// Every value under "tlpgame" read with a get accessor is required; a missing key or an
  /// unrecognised enum string throws, and apply reports it as LORVARELConfigInitializationError.
  /// Only interstitials, incentivized and banner are optional sections, and those become none when
  /// absent.
  /// </summary>
  private LORVARELConfig(IConfig rootConfig, Option<GeocodeResult> geocodeResult) {
    this.underlying = rootConfig;
    // Everything the constructor parses sits under this key; a config without it throws here.
    var lorvarelCfg = rootConfig.getSubConfig("tlpgame");

    this.geocodeResult = geocodeResult;

    // Maps a network to its "ads.<name>" sub-config using AdNetworkNames.map. Each network section
    // below is read with getSubConfig, so each is required.
    Fn<AdNetwork, IConfig> adCfg = 
      network => lorvarelCfg.getSubConfig("ads." + AdNetworkNames.map[network]);

    admob = adCfg(AdNetwork.AdMob).mapVal(cfg => new AdmobCfg(
                                               cfg.getString("publisher-id"),
                                               cfg.getString("interstitial-id"),
                                               cfg.getString("banner-id"),
                                               cfg.optBool("child-directed")
                                             ));
    adBuddiz = adCfg(AdNetwork.AdBuddiz).mapVal(cfg => new AdBuddizCfg(
                                                 cfg.getString("publisher-key")
                                               ));
    unityAds = adCfg(AdNetwork.UnityAds).mapVal(cfg => new UnityAdsCfg(
                                                 cfg.getString("game-id"),
                                                 cfg.getString("zone-id"),
                                                 cfg.getString("inc-zone-id"),
                                                 cfg.getString("inc-reward-key")
                                               ));
    appLovin = adCfg(AdNetwork.AppLovin).mapVal(cfg => new AppLovinCfg(
                                                 cfg.getString("sdk-key")
                                               ));
    chartboost = adCfg(AdNetwork.Chartboost).mapVal(cfg => new ChartboostCfg(
                                                     cfg.getString("app-id"),
                                                     cfg.getString("app-signature")
                                                   ));
    // Requires a "banner-rects" section with "top" and "bottom" rectangles, each parsed by rect.
    revmob = adCfg(AdNetwork.RevMob).mapVal(cfg => {
      var rects = cfg.getSubConfig("banner-rects");
      return new RevMobCfg(cfg.getString("app-id"), rect(rects.getSubConfig("top")), rect(rects.getSubConfig("bottom")));
    });
    vungle = adCfg(AdNetwork.Vungle).mapVal(cfg => new VungleCfg(cfg.getString("app-id")));
    adColony = adCfg(AdNetwork.AdColony).mapVal(cfg => new AdColonyCfg(cfg.getString("app-id"), cfg.getString("zone-id")));
    inMobi = adCfg(AdNetwork.InMobi).mapVal(cfg => new InMobiCfg(
                                             cfg.getString("app-id"), cfg.optString("banner-app-id"),
                                             cfg.getInt("banner-refresh-interval"),
                                             cfg.getString("incentivized-id")
                                           ));
    moPub = adCfg(AdNetwork.MoPub).mapVal(cfg => new MoPubCfg(
                                           banner: cfg.getString("banner-id"),
                                           tabletBanner: cfg.getString("tablet-banner-id"),
                                           interstitial: cfg.getString("interstitial-id"),
                                           tabletInterstitial: cfg.getString("tablet-interstitial-id")
                                         ));
    // Banner type and interstitial mode are strings mapped to wrapper enums; an unlisted string
    // throws ArgumentException, which apply wraps as an initialization error.
    startApp = adCfg(AdNetwork.StartApp).mapVal(cfg => new StartAppCfg(
                                                 startAppIds(cfg),
                                                 cfg.getBool("enable-return-ads"),
                                                 cfg.getString("banner-type").mapVal(s => {
                                                   switch (s) {
                                                   case "auto": return StartAppWrapper.BannerType.AUTOMATIC;
                                                   case "standard": return StartAppWrapper.BannerType.STANDARD;
                                                   case "3d": return StartAppWrapper.BannerType.THREE_D;
                                                   default: throw new ArgumentException("Unknown startapp banner type: "+s);
                                                   }
                                                 }),
                                                 cfg.getString("interstitial-mode").mapVal(s => {
                                                   switch (s) {
                                                   case "auto": return StartAppWrapper.InterstitialMode.AUTOMATIC;
                                                   case "fullpage": return StartAppWrapper.InterstitialMode.FULLPAGE;
                                                   case "overlay": return StartAppWrapper.InterstitialMode.OVERLAY;
                                                   case "offerwall": return StartAppWrapper.InterstitialMode.OFFERWALL;
                                                   default: throw new ArgumentException("Unknown startapp interstitial mode: "+s);
                                                   }
                                                 })
                                               ));
    kidoz = adCfg(AdNetwork.Kidoz).mapVal(cfg => new KidozCfg(cfg.getString("publisher-id"), cfg.getString("security-token")));
    supersonic = adCfg(AdNetwork.Supersonic).mapVal(cfg => new SupersonicCfg(
                                                     cfg.getString("app-key"),
                                                     cfg.getString("incentivized-name"),
                                                     cfg.getString("video-name")
                                                   ));
    smaato = adCfg(AdNetwork.Smaato).mapVal(cfg => new SmaatoCfg(
                                             publisherId: cfg.getInt("publisher-id"),
                                             bannerId: cfg.getInt("banner-id"),
                                             interstitialId: cfg.getInt("interstitial-id"),
                                             bannerType: cfg.getString("banner-type").mapVal<SmaatoCfg.BannerType>(type => {
                                               switch (type) {
                                               case "all": return SmaatoCfg.BannerType.ALL;
                                               case "image": return SmaatoCfg.BannerType.IMAGE;
                                               case "rich-media": return SmaatoCfg.BannerType.RICH_MEDIA;
                                               case "text": return SmaatoCfg.BannerType.TEXT;
                                               default: throw new ArgumentException("Unknown banner type: "+type);
                                               }
                                             }),
                                             bannerKeywordList: cfg.optString("banner-keyword-list"),
                                             bannerSearchQuery: cfg.optString("banner-search-query"),
                                             bannerEnableCoppa: cfg.getBool("banner-enable-coppa"),
                                             bannerReloadFrequency: cfg.getInt("banner-reload-frequency").mapVal(i => (uint)(i >= 0 ? i : 0)),
                                             locationUpdate: cfg.getBool("location-update")
                                           ));
    superAwesome = adCfg(AdNetwork.SuperAwesome).mapVal(cfg => new SuperAwesomeCfg(
                                                         cfg.getString("banner-id"),
                                                         cfg.getString("interstitial-id"),
                                                         cfg.getInt("video-id"),
                                                         cfg.getInt("banner-refresh"),
                                                         cfg.getFloat("banner-height-percent"),
                                                         cfg.getFloat("interstitial-size-percent")
                                                       ));
    inLocoMedia = adCfg(AdNetwork.InLocoMedia).mapVal(cfg => new InLocoMediaCfg(
                                                       cfg.getString("app-id"), cfg.getString("app-secret")
                                                     ));

    // One reader shared by both WapStart sections, so "ads.<name>" for each of the two networks
    // needs the same set of keys.
    Fn<IConfig, WapStartCfg> wsCfg = cfg => new WapStartCfg(
      appId: cfg.getInt("app-id"),
      interstitialWidth: cfg.getInt("interstitial-width"),
      interstitialHeight: cfg.getInt("interstitial-height"),
      bannerWidth: cfg.getInt("banner-width"),
      bannerHeight: cfg.getInt("banner-height"),
      bannerTabletWidth: cfg.getInt("banner-tablet-width"),
      bannerTabletHeight: cfg.getInt("banner-tablet-height"),
      interstitialTypes: cfg.getIntList("interstitial-types").ToArray(),
      bannerTypes: cfg.getIntList("banner-types").ToArray()
    );
    wapStartCfg = adCfg(AdNetwork.WapStart).mapVal(wsCfg);
    wapStartCfg2 = adCfg(AdNetwork.WapStart2).mapVal(wsCfg);

    // Each optional placement builds its AdNetworkEmitter from its "services" sub-config; the
    // second argument labels the placement.
    interstitials = lorvarelCfg.optSubConfig("ads.interstitials").map(cfg => new InterstitialsCfg(
                       refreshPeriod: cfg.getInt("refresh-period"),
                       firstInterstitialDelay: cfg.getInt("first-interstitial-delay"),
                       cooldown: cfg.getInt("cooldown-between-interstitials"),
                       adNetworks: AdNetworkEmitter.apply(cfg.getSubConfig("services"), "interstitials")
                     ));
    incentivized = lorvarelCfg.optSubConfig("ads.incentivized").map(cfg => new IncentivizedCfg(
                      adNetworks: AdNetworkEmitter.apply(cfg.getSubConfig("services"), "incentivized")
                    ));
    // "type" must be "top" or "bottom"; any other value throws.
    banner = lorvarelCfg.optSubConfig("ads.banner").map(cfg => new BannerCfg(
                      type: cfg.getString("type").mapVal(v => {
                        switch (v) {
                        case "top": return BannerCfg.Type.Top;
                        case "bottom": return BannerCfg.Type.Bottom;
                        default: throw new Exception($"Unknown banner type: '{v}'");
                        }
                      }),
                     adNetworks: AdNetworkEmitter.apply(cfg.getSubConfig("services"), "banners")));

    iapData = lorvarelCfg.getSubConfig("iap.android").mapVal(cfg => new IAPData(
                                                         cfg.getString("public-key"),
                                                         cfg.getString("no-ads-sku")
                                                       ));
    // Picks the ads policy from the "value" key. Only "unlicensed" reads extra keys: the Android
    // public key and the license-check timeout in seconds.
    adsEnabledWhen = lorvarelCfg.getSubConfig("ads.enabled-when").mapVal<IConfig, IAdsEnabledWhen>(cfg => {
      switch (cfg.getString("value")) {
      case "never": return new AdsEnabledWhen.Never();
      case "always":
      case "if-not-purchased": return new AdsEnabledWhen.IfNotPurchased();
      case "unlicensed": return new AdsEnabledWhen.Unlicensed(
        cfg.getString("unlicensed.android-public-key"), cfg.getFloat("unlicensed.license-check-timeout-s")
      );
      default: throw new Exception($"Unknown 'ads enabled when': '{cfg}'");
      }
    });
    links = new LinksCfg(lorvarelCfg.getSubConfig("links"));
    // Depends on iapData, so it must stay after the iapData assignment above.
    noAdsPurchased = 
      Application.platform == RuntimePlatform.Android ? 
      iapData.noAdsPurchasedOnStart : 
      Future.successful(false);

    // Every entry in the "enabled" list needs a known "name" and a "weight"; an unknown name
    // throws. The list is copied into a read-only collection.
    offerwalls = lorvarelCfg.getSubConfig("offerwalls").mapVal(cfg => new OfferwallsCfg(
      startApp: startAppIds(cfg.getSubConfig("startapp")),
      enabled: cfg.getSubConfigList("enabled").Select(scfg => new OfferwallsCfg.OfferwallEntry(
        scfg.getString("name").mapVal<LORVARELOfferwallType>(name => {
          switch (name) {
          case "startapp": return LORVARELOfferwallType.StartApp;
          case "kidoz": return LORVARELOfferwallType.Kidoz;
          default: throw new ArgumentException("Unknown offerwall name: "+name);
          }
        }),
        scfg.getFloat("weight")
      )).ToList().AsReadOnly(),
      disableForNoAds: cfg.getBool("disable-for-no-ads")
    ));
  }

  /// <summary>
  /// Returns false when the banner section is absent; otherwise the result of predicate on that
  /// section's emitter. The interstitial and incentivized versions below follow the same rule.
  /// </summary>
  public bool adNetBannersEnabled(Fn<AdNetworkEmitter, bool> predicate) =>
    banner.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);

  public bool adNetInterstitialsEnabled(Fn<AdNetworkEmitter, bool> predicate) =>
    interstitials.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);

  public bool adNetIncentivizedEnabled(Fn<AdNetworkEmitter, bool> predicate) =>
    incentivized.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);


  /// <summary>
  /// Shortcut: true only if the banner section exists and its emitter reports this network as
  /// enabled.
  /// </summary>
  public bool adNetBannersEnabled(AdNetwork adNetwork) => 
    adNetBannersEnabled(a => a.networkEnabled(adNetwork));

  public bool adNetInterstitialsEnabled(AdNetwork adNetwork) => 
    adNetInterstitialsEnabled(a => a.networkEnabled(adNetwork));

  public bool adNetIncentivizedEnabled(AdNetwork adNetwork) => 
    adNetIncentivizedEnabled(a => a.networkEnabled(adNetwork));

  /// <summary>
  /// Used by the debug log in apply after construction; it prints each listed field's own string
  /// form followed by the full underlying config.
  /// </summary>
  public override string ToString() {
    return $"LORVARELConfig["
         + $"{nameof(admob)}: {admob}, "
         + $"{nameof(adBuddiz)}: {adBuddiz}, "
         + $"{nameof(unityAds)}: {unityAds}, "
         + $"{nameof(chartboost)}: {chartboost}, "
         + $"{nameof(revmob)}: {revmob}, "
         + $"{nameof(vungle)}: {vungle}, "
         + $"{nameof(adColony)}: {adColony}, "
         + $"{nameof(inMobi)}: {inMobi}, "
         + $"{nameof(moPub)}: {moPub}, "
         + $"{nameof(startApp)}: {startApp}, "
         + $"{nameof(smaato)}: {smaato}, "
         + $"{nameof(supersonic)}: {supersonic}, "
         + $"{nameof(batch)}: {batch}, "
         + $"{nameof(superAwesome)}: {superAwesome}, "
         + $"{nameof(inLocoMedia)}: {inLocoMedia}, "
         + $"{nameof(interstitials)}: {interstitials}, "
         + $"{nameof(incentivized)}: {incentivized}, "
         + $"{nameof(banner)}: {banner}, "
         + $"{nameof(adsEnabledWhen)}: {adsEnabledWhen}, "
         + $"{nameof(links)}: {links}, "
         + $"{nameof(underlying)}: {underlying}"
         + "]";
  }
}
