/*
 * Builds one game-wide object that sets up error reporting, screen orientation, analytics, remote
 * configuration, ads, offerwalls and a loop that polls for incentivized ads. `setup` must run
 * exactly once before `instance` is read, unless auto-setup is enabled in settings, in which case
 * the first read of `instance` builds the object from settings. The constructor starts a
 * configuration future, and the ads and offerwall futures are chained from it, so neither resolves
 * before configuration does. Once ads resolve, a coroutine keeps an observable reference filled
 * with a callable that shows one incentivized ad. The IAP and input helpers read the current
 * values of these futures and treat a future that has not yet completed as absent.
 */
using System;
using System.Collections;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Functional.Matching;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using ChartboostSDK;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The constructor is private, so the only way to create an instance is through `setup`, which
  /// stores it in the static `_instance`.
  /// </summary>
  public class LORVARELGame {
    /********* ANALYTICS ********/
    public const string C_FETCHES = "fetches";
    public const string C_ERRORS = "errors";

    /********** NO-ADS **********/
    public const string C_NO_ADS = "no-ads-iap";

    public class ScreenName : IDimension { }

    public struct AnalyticsData {
      public readonly string trackingId, applicationName, applicationVersion;

      public AnalyticsData(string trackingId, string applicationName, string applicationVersion) {
        this.trackingId = trackingId;
        this.applicationName = applicationName;
        this.applicationVersion = applicationVersion;
      }
    }

    public struct ErrorReportingData {
      public readonly ErrorReporter.AppInfo appInfo;
      public readonly Option<SentryAPI.DSN> sentryDsn;

      public ErrorReportingData(ErrorReporter.AppInfo appInfo, Option<SentryAPI.DSN> sentryDsn) {
        this.appInfo = appInfo;
        this.sentryDsn = sentryDsn;
      }
    }

    #region Singleton and state

    // Initialized in once in a static constructor.
    public static readonly string appVersion;
    static LORVARELGame() {
      // On a platform that is neither the editor nor Android, neither branch assigns anything, so
      // `appVersion` stays null.
      if (Application.isEditor) appVersion = "editor";
      else if (Application.platform == RuntimePlatform.Android) appVersion = AndroidActivity.versionName;
      Log.info("App version: " + appVersion);
    }

    private static LORVARELGame _instance;

    public static LORVARELGame instance {
      get {
        // With auto-setup on, the first read calls `setup` with no batch config. Otherwise a read
        // before `setup` throws.
        if (_instance == null) {
          if (LORVARELSettings.LORVARELGameAutoSetup) {
            // Cannot pass default params when calling from unity events.
            setup(F.none<BatchCfg>());
          }
          else throw new Exception("Please call .setup() first!");
        }
        return _instance;
      }
    }

    public static bool initialized { get { return _instance != null; } }

    private const string PP_KEY_CLIENT_ID = "google-analytics-client-id";

    /// <summary>
    /// An empty stored string counts as missing. A random id is then generated and saved to
    /// PlayerPrefs, so later reads return the same id.
    /// </summary>
    public static string analyticsClientId {
      get {
        var rtn = PlayerPrefs.GetString(PP_KEY_CLIENT_ID, "");
        if (rtn == "") {
          rtn = ClientImpl.randomClientId;
          PlayerPrefs.SetString(PP_KEY_CLIENT_ID, rtn);
        }
        return rtn;
      }
    }

    public readonly Client analytics;
    public readonly bool portrait;
    public readonly ScreenOrientation[] screenOrientations;
    public readonly Future<LORVARELConfig> configuration;
    public readonly Future<LORVARELAds> ads;
    public readonly Future<LORVARELOfferwall> offerwall;

    #endregion

    #region Singleton init

    public static void setup(Option<BatchCfg> batchCfg) {
      setup(
        LORVARELSettings.portrait, LORVARELSettings.screenTimeout,
        LORVARELSettings.configurationUrls,
        LORVARELSettings.errorReportingData, LORVARELSettings.analytics, batchCfg
      );
    }

    public static LORVARELGame setup(
      bool portrait, int sleepTimeout, string[] configurationUrls,
      Option<ErrorReportingData> errorReportingData, Option<AnalyticsData> analyticsData,
      Option<BatchCfg> batchCfg
    ) {
      // A second call throws instead of replacing the existing instance. The fields derived from
      // the first setup stay in place.
      if (_instance != null) throw new Exception("Already initialized, please use .instance!");
      _instance = new LORVARELGame(
        portrait, sleepTimeout, configurationUrls, errorReportingData,
        analyticsData, batchCfg
      );
      return _instance;
    }

    // private => makes sure that constructor is not accessible from the outside.
    // readonly => makes sure readonly fields are not re-set. Note that they might be set later, if they were
    // initialized earlier.
    private LORVARELGame(
      bool portrait, int sleepTimeout, string[] configurationUrls,
      Option<ErrorReportingData> errorReportingData, Option<AnalyticsData> analyticsData,
      Option<BatchCfg> batchCfg
    ) {
      // The log level is applied first so that the debug checks later in this constructor use it.
      ReadLogLevel.read().each(l => Log.level = l);

      // A Sentry error handler is registered only when error reporting data is given and it holds
      // a DSN. The editor gets its own handler variant. Each handler carries the analytics client
      // id under the key AnalyticsClientId.
      errorReportingData.each(eData => {
        var extraData = new SentryAPI.ExtraData(add => add("AnalyticsClientId", analyticsClientId));
        var onError =
          eData.sentryDsn.map(dsn =>
            Application.isEditor
            ? SentryAPI.createEditorOnError("tlpgame", dsn, eData.appInfo, extraData)
            : SentryAPI.createOnError("tlpgame", dsn.reportingUrl, dsn.keys, eData.appInfo, extraData)
          );

        onError.each(f => {
          if (Log.isDebug) Log.rdebug("Registered sentry error reporter");
          ErrorReporter.registerToUnity(f, enableReporting: true);
        });
      });

      this.portrait = portrait;
      // Each mode allows two orientations, and the autorotate flags below permit only that pair.
      screenOrientations = portrait
        ? new[] { ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown }
        : new[] { ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight };
      Screen.autorotateToLandscapeLeft = !portrait;
      Screen.autorotateToLandscapeRight = !portrait;
      Screen.autorotateToPortrait = portrait;
      Screen.autorotateToPortraitUpsideDown = portrait;
      Screen.sleepTimeout = sleepTimeout;

      #region LORVAREL Game services

      // Without analytics data a no-op client is used, so `analytics` is never null and callers
      // such as `purchaseNoAds` can raise events without checking. It is assigned before
      // configuration because the configuration loader takes it.
      analytics = analyticsData.map(ad =>
        (Client) new ClientImpl(
          trackingId: ad.trackingId, clientId: analyticsClientId, appName: ad.applicationName, appVersion: ad.applicationVersion))
        .getOrElse(() => new ClientNoOpImpl());

      configuration = LORVARELConfig.apply(analytics, configurationUrls);
      
      // Batch support is initialized only when a batch config was given.
      batchCfg.each(BatchSupport.init);

      // yay for laziness!
      ads = configuration.flatMap(c =>
        // Always use no-op ads in editor.
        Application.isEditor
          ? Future.successful<LORVARELAds>(new LorvarelAdsLoggerImpl())
          : Match.match(c.adsEnabledWhen)
              .returning<Future<LORVARELAds>>()
              .when((AdsEnabledWhen.IfNotPurchased _) => Future.successful((LORVARELAds) new LorvarelAdsImpl(c)))
              .when((AdsEnabledWhen.Never _) => Future.successful((LORVARELAds) new LorvarelAdsNoOpImpl()))
              .when((AdsEnabledWhen.Unlicensed data) => checkLicense(c, data))
              .getOrElse(() => F.throws<Future<LORVARELAds>>(new ArgumentException("Unknown type: " + c.adsEnabledWhen)))
      );

      // Ads depend on configuration. The editor always gets the logging implementation. Elsewhere
      // `adsEnabledWhen` chooses real ads, no-op ads or a license check, and an unknown kind
      // throws inside the chained future. Once ads resolve, the incentivized polling coroutine
      // starts with that ads object.
      ads.onSuccess(a => ASync.StartCoroutine(incentivizedRoutine(a)));

      // disable offerwall if no ads are purchased
      offerwall = configuration
        .flatMap(cfg =>
          cfg.offerwalls.disableForNoAds
            ? cfg.noAdsPurchased.map(purchased => (!purchased).opt(cfg))
            : Future.successful(F.some(cfg))
        )
        .map(optCfg =>
        optCfg
          .flatMap(cfg =>
            cfg.offerwalls.randomType.flatMap<LORVARELOfferwall>(type => {
              // This is reached only when an offerwall is allowed. If `disableForNoAds` is set and
              // no-ads was purchased, the option is empty and the result falls back to
              // `NoOpOfferwall`. The same fallback applies when `randomType` picks nothing or the
              // chosen offerwall's `apply` returns nothing.
              switch (type) {
                case LORVARELOfferwallType.StartApp:
                  return StartAppOfferwall.apply(cfg.offerwalls.startAppIds);
                case LORVARELOfferwallType.Kidoz:
                  return KidozOfferwall.apply(cfg);
                default: 
                  throw new ArgumentException("Unknown offerwall type:" + type);
              }
            })
          )
          .getOrElse(NoOpOfferwall.instance)
      );

      // The handler is also called once with false right away, so the navigation bar is hidden at
      // startup as well as on every resume.
      ASync.onAppPause.subscribe(OnApplicationPause);
      OnApplicationPause(false);
      #endregion
    }

    void OnApplicationPause(bool paused) {
      // We can only reliably hide the navigation bar on resume, because on pause the app cannot be exited.
      if (!paused)
        AndroidView.hideNavigationBar(LORVARELSettings.androidUseStableLayout);
    }
    
    /// <summary>
    /// This only works on Android. A successful license check gives no-op ads, and any failure
    /// gives full ads. On other platforms it throws from inside the ads future chain.
    /// </summary>
    private static Future<LORVARELAds> checkLicense(LORVARELConfig config, AdsEnabledWhen.Unlicensed data) {
      if (Application.platform == RuntimePlatform.Android)
        return LVLChecker.check(data.timeoutS, data.androidPublicKey)
          .map(_ => {
            if (Log.isDebug) Log.rdebug("LVL reported that this is a legit copy.");
            return (LORVARELAds)new LorvarelAdsNoOpImpl();
          })
          .recover(e => {
            if (Log.isDebug) Log.rdebug(e);
            return F.some<LORVARELAds>(new LorvarelAdsImpl(config));
          });
      else
        throw new IllegalStateException("License checking on " + Application.platform + " is not implemented!");
    }
    #endregion

    #region IAP stuff
    public bool canPurchaseNoAds {
      get {
        switch (Application.platform) {
          case RuntimePlatform.Android: case RuntimePlatform.IPhonePlayer:
            // This is false until billing support has been determined.
            return TLPIAB.billingSupported.pureValue.getOrElse(false);
          default:
            return false;
        }
      }
    }

    /// <summary>
    /// Returns false when configuration has not loaded yet or the platform is unsupported.
    /// Returning true only means the purchase was started. The outcome arrives later through
    /// analytics events and, on success, by calling `suicide` on the ads.
    /// </summary>
    public bool purchaseNoAds(string screenName) {
      return configuration.pureValue.fold(
        () => false,
        config => {
          switch (Application.platform) {
            case RuntimePlatform.Android: case RuntimePlatform.IPhonePlayer:
              analytics.Event(C_NO_ADS, "try-purchase", screenName);
              TLPIAB.purchased(TLPIAB.purchaseProduct(config.iapData.noAdsSku)).onSuccess(purchased => {
                // A defined option means the purchase succeeded. An empty one is reported as an
                // error.
                if (purchased.isDefined) {
                  analytics.Event(C_NO_ADS, "success", screenName);
                  Log.info("No ads IAP bought, ads suiciding");
                  // We might not have shown ad yet => _ads might be null
                  ads.onSuccess(_ads => _ads.suicide());
                }
                else {
                  Log.info("No ads purchase failed");
                  analytics.Event(C_NO_ADS, "error", screenName);
                }
              });
              return true;
            default:
              Log.error("Unsupported platform for no ads IAP: " + Application.platform);
              return false;
          }
        }
      );
    }
    #endregion

    #region Various other stuff

    /// <summary>
    /// Because overlay adds trigger Time.timeScale = 0f
    /// when they are visible, adding this will allow us to
    /// disable button actions (but still show button in
    /// disabled state).
    /// </summary>
    public static bool disableInteractions {
      // This only applies on Android. Reading `instance` here can trigger auto-setup or throw.
      get {
        if (Application.platform == RuntimePlatform.Android) {
          // The foreach walks the completed ads value, which is zero or one object, so unresolved
          // ads never block interactions.
          foreach (var ads in instance.ads.pureValue) {
            // Interactions are blocked while a Chartboost impression is visible on an initialized
            // Chartboost network, or while an interstitial is showing.
            if (ads.networkInitialized(AdNetwork.Chartboost) && Chartboost.isImpressionVisible()) {
              return true;
            }
            if (ads.interstitialShowing) return true;
          }
        }
        return false;
      }
    }

    public static void OnGUI() {
      // This will disable active modal ads from working.
      GUI.enabled = GUI.enabled && !disableInteractions;
    }

    /* Because chartboost eats ESC key presses, we cannot use
     * Input.GetKeyDown(KeyCode.Escape) anymore, because
     * as said before ESC key presses do not reach our application.
     */
    public static bool ESCPressed {
      get {
        // Escape counts only when `onBackPressed` returns false. Because of short-circuiting,
        // `onBackPressed` is called only on a frame where Escape went down.
        return Input.GetKeyDown(KeyCode.Escape) && !CBExternal.onBackPressed();
      }
    }

    public bool adsShown {
      get {
        // do not show ads if the user purchased no ads
        var noAdsPurchasedOnStart = configuration.pureValue.flatMap(cfg => cfg.iapData.noAdsPurchasedOnStart.pureValue);
        // Ads that have not resolved count as suicided, so `adsShown` stays false until ads load
        // and remain active without a no-ads purchase.
        bool suicided = ads.pureValue.map(a => a.suicided).getOrElse(() => true);
        return !(noAdsPurchasedOnStart.getOrElse(false) || suicided);
      }
    }
    #endregion

    #region Incentivized ads
    /// <summary>
    /// Returns a future that tells whether the incentivized ad was shown successfully.
    /// </summary>
    public delegate Future<bool> ShowIncentivizedAd();
    
    /// <summary>
    /// Holds a one-shot callable while an incentivized ad is available, and is empty otherwise.
    /// </summary>
    readonly IRxRef<Option<ShowIncentivizedAd>> _incentivizedAdShower = 
      RxRef.a(F.none<ShowIncentivizedAd>());
    public IRxVal<Option<ShowIncentivizedAd>> incentivizedAdShower { get { return _incentivizedAdShower; } }

    /// <summary>
    /// Runs forever on the coroutine runner. Each pass fills an empty slot if the ads object
    /// reports an available network.
    /// </summary>
    IEnumerator incentivizedRoutine(LORVARELAds ads) {
      var nextDelay = 1f;
      while (true) {
        if (_incentivizedAdShower.value.isEmpty) {
          // Try to get random ad network.
          var adnOpt = ads.isIncentivizedAvailable();
          adnOpt.each(adn =>
            _incentivizedAdShower.value =
              F.some<ShowIncentivizedAd>(() => {
                // The slot is cleared before the ad is shown, so each callable works only once and
                // the routine refills the slot on a later pass.
                _incentivizedAdShower.value = F.none<ShowIncentivizedAd>();
                // If the network gives no future, the caller gets an already-completed false.
                return ads.showIncentivized(adn).getOrElse(Future.successful(false));
              })
          );
        }
        if (_incentivizedAdShower.value.isEmpty) {
          // The delay grows while nothing is found: 1 to 1.5 to 2.25 to 3.375, and so on, and
          // never goes above 60 seconds.
          nextDelay = Math.Min(nextDelay * 1.5f, 60f);
          if (Log.isDebug) Log.rdebug("Incentivized not found. Next try in: " + nextDelay);
        }
        else {
          // Once an ad is available the delay resets to one second, so the next search after that
          // ad is used starts fast again.
          nextDelay = 1f;
        }

        yield return new WaitForSeconds(nextDelay);
      }
    }
    #endregion
  }
}
