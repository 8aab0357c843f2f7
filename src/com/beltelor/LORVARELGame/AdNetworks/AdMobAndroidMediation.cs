/*
 * Wraps several Android ad SDKs behind IAdNetworkProvider. Each static apply reads the config's
 * enable flags for one network, returns none when no format is enabled, and otherwise builds
 * BannerFns, InterstitialFns or IncentivizedFns closures around that SDK's calls. Native ad
 * objects are created on the Android UI thread through AndroidActivity.runOnUI, and a volatile
 * loaded flag written after the Java handle tells Unity-side code when that handle may be used.
 * AndroidJavaProxy listeners receive SDK callbacks by method name and set loaded or failed flags
 * that isReady and hasFailed poll. Rewarded completion is queued to the main thread and returned
 * as a Future.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Threads;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// Owns one native interstitial for a single load-and-show cycle. The constructor only schedules
  /// creation, so right after construction loaded is false and the Java handle is null until the UI
  /// runnable has run.
  /// </summary>
  class InmobiInterstitial {
    /// <summary>
    /// Written on the UI thread and read from the Unity thread. Because loaded is volatile and
    /// written after this field, a reader that sees loaded as true also sees the handle.
    /// </summary>
    volatile AndroidJavaObject interstitial;
    public volatile bool loaded;
    public IncentivisedListener incListener;
    public InterstitialListener interstitialListener;
    readonly string id;

    public InmobiInterstitial(string id, bool isIncentivized) {
      this.id = id;
      // Only rewarded instances get an IncentivisedListener. For plain interstitials incListener
      // stays null, so InterstitialListener.incentivisedListener is null and its dismiss handling
      // is skipped.
      if (isIncentivized) {
        this.incListener = new IncentivisedListener();
      }
      // The listener is built on the caller's thread before the load is scheduled, so hasFailed
      // can read it at any time and loadInterstitial has it ready to attach.
      this.interstitialListener = new InterstitialListener(id) { incentivisedListener = incListener };
      AndroidActivity.runOnUI(loadInterstitial);
    }

    void loadInterstitial() {
      var interstitial = new AndroidJavaObject("com.inmobi.monetization.IMInterstitial", AndroidActivity.current, this.id);
      // Both listeners are attached before loadInterstitial is called, so callbacks fired during
      // the load reach them.
      if (this.incListener != null) {
        interstitial.Call("setIMIncentivisedListener", this.incListener);
      }
      interstitial.Call("setIMInterstitialListener", this.interstitialListener);
      interstitial.Call("setRefTagParam", "tp", "unity");
      interstitial.Call("loadInterstitial");
      // The handle is published before loaded is set, which is the order isReady, hasFailed and
      // InMobiAdNet's show guard rely on.
      this.interstitial = interstitial;
      this.loaded = true;
    }

    /// <summary>
    /// Does not check loaded itself; InMobiAdNet calls it only after isReady or a loaded check.
    /// </summary>
    public void show() {
      AndroidActivity.runOnUI(() => this.interstitial.Call("show"));
    }

    /// <summary>
    /// Calls into Java on the caller's thread and needs interstitial to be non-null, so callers
    /// must check loaded first as isReady does.
    /// </summary>
    public string getState() {
      return this.interstitial.Call<AndroidJavaObject>("getState").Call<string>("toString").ToLower();
    }

    public bool isReady() {
      // Short-circuiting on loaded keeps getState from touching a null handle. The SDK state name
      // is lowercased, so a READY state compares equal to "ready".
      return this.loaded && this.getState() == "ready";
    }

    public bool hasFailed() {
      // A failure counts only once the Java object exists. failed is never reset, so InMobiAdNet
      // replaces a failed instance rather than reusing it.
      return this.loaded && this.interstitialListener.failed;
    }
  }

  /// <summary>
  /// Turns rewarded callbacks into a one-shot Future&lt;bool&gt;: true when onIncentCompleted
  /// arrives, false when the screen is dismissed first. Both results are queued through
  /// OnMainThread.run, so the one queued first is the one applied on the main thread.
  /// </summary>
  class IncentivisedListener : AndroidJavaProxy {
    public Future<bool> completed => _completed;
    readonly FutureImpl<bool> _completed = new FutureImpl<bool>("InMobiIncentivized");

    public IncentivisedListener() : base("com.inmobi.monetization.IMIncentivisedListener") {}

    /// <summary>A dismiss without onIncentCompleted before it completes the future with false.</summary>
    public void dismissed() => OnMainThread.run(() => _completed.tryCompleteSuccess(false));
    
    /// <summary>
    /// Called from the Java side. Completion is queued to the main thread; for example, a
    /// completion followed by a dismiss yields true, and the later false does not replace it.
    /// </summary>
    public void onIncentCompleted(AndroidJavaObject paramIMInterstitial, AndroidJavaObject paramMap) {
      OnMainThread.run(() => {
        Log.rdebug("Inmobi onIncentCompleted main thread");
        _completed.tryCompleteSuccess(true);
      });

      // This log line runs on the calling Java thread, not on the main thread.
      if (Log.isDebug) Log.rdebug(
        $"Inmobi onIncentCompleted: {paramIMInterstitial.Call<string>("toString")}"
      );
    }
  }

  /// <summary>
  /// Every interface method arrives through Invoke by name. Only the failure, load and dismiss
  /// names are acted on; all others are only logged. Null is returned because the handled callbacks
  /// need no result.
  /// </summary>
  class InterstitialListener : AndroidJavaProxy {
    readonly string name;
    /// <summary>
    /// Plain fields written from the Java callback thread. This loaded means the SDK reported a
    /// load, unlike InmobiInterstitial.loaded, which only means the Java object exists.
    /// </summary>
    public bool loaded, failed;
    public IncentivisedListener incentivisedListener;

    public InterstitialListener(string name) : base("com.inmobi.monetization.IMInterstitialListener") {
      this.name = name;
    }

    public override AndroidJavaObject Invoke(string methodName, object[] args) {
      if (Log.isDebug) Log.rdebug(
        $"Inmobi interstitial event for {this.name} : " + methodName
      );
      if (methodName == "onInterstitialFailed") {
        // args[1] is taken to be the error object; it is only converted to a string for the log.
        if (Log.isDebug) Log.rdebug(
          $"Inmobi failed code: {((AndroidJavaObject) args[1]).Call<string>("toString")}");
        this.failed = true;
      }
      if (methodName == "onInterstitialLoaded") {
        this.loaded = true;
      }
      // Null-conditional because plain interstitials have no rewarded listener to notify.
      if (methodName == "onDismissInterstitialScreen") this.incentivisedListener?.dismissed();
      return null;
    }
  }
  /// <summary>
  /// Creates an ad view on the UI thread, adds it to the activity window's decor view, starts a
  /// load and then pauses it. The banner therefore starts paused until onResume is called.
  /// </summary>
  class InLocoMediaBanner {
    volatile AndroidJavaObject adView;
    public volatile bool loaded;

    public InLocoMediaBanner() {
      AndroidActivity.runOnUI(() => {
        var adView = Droid.jo("in.ubee.api.ads.AdView", AndroidActivity.context);
        adView.Call("setType", Droid.jc("in.ubee.api.ads.AdType").GetStatic<AndroidJavaObject>("SMART_BANNER"));

        var layoutParams = Droid.jo("android.widget.FrameLayout$LayoutParams", -2, -2, 81);
        Droid.cjo(Droid.cjo(AndroidActivity.current, "getWindow"), "getDecorView").Call("addView", adView, layoutParams);

        this.adView = adView;
        // loaded must be set before loadAd and onPause, because both return early while it is
        // false.
        this.loaded = true;
        this.loadAd();
        this.onPause();
      });
    }

    public void loadAd() {
      if (this.loaded) {
        AndroidActivity.runOnUI(() => {
          this.adView.Call("loadAd");
        });
      }
    }

    public bool isLoaded() {
      if (!this.loaded) {
        return false;
      }
      // Queries the Java view synchronously on the caller's thread; it returns false before the UI
      // runnable has run.
      return Droid.c<bool>(this.adView, "isLoaded");
    }

    public void onPause() {
      // Does nothing until the constructor's runnable has run. The pause and the visibility change
      // are queued together on the UI thread.
      if (!this.loaded) return;
      AndroidActivity.runOnUI(() => {
        this.adView.Call("onPause");
        this.adView.Call("setVisibility", 8);
      });
    }

    public void onResume() {
      // Reverses onPause by resuming the view and changing its visibility back, again only after
      // the view exists.
      if (!this.loaded) return;
      AndroidActivity.runOnUI(() => {
        this.adView.Call("onResume");
        this.adView.Call("setVisibility", 0);
      });
    }
  }

  /// <summary>
  /// Same lifecycle as InmobiInterstitial, but readiness comes from the listener's onAdReady flag
  /// instead of a state query on the Java object.
  /// </summary>
  class InLocoMediaInterstitial {
    volatile AndroidJavaObject interstitialAd;
    public volatile bool loaded;
    public InLocoMediaInterstitialListener interstitialListener;

    public InLocoMediaInterstitial() {
      this.interstitialListener = new InLocoMediaInterstitialListener();
      AndroidActivity.runOnUI(this.loadInterstitial);
    }

    void loadInterstitial() {
      var interstitial = Droid.jo("in.ubee.api.ads.interstitial.InterstitialAd", AndroidActivity.context);
      // The C# proxy is handed to a Java adapter object, and that adapter is what the ad receives
      // as its listener.
      var nativeListener = Droid.jo("com.beltelor.inlocomedia_unity_adapter.InterstitialListener", this.interstitialListener);
      interstitial.Call("setInterstitialAdListener", nativeListener);
      interstitial.Call("loadAd");

      this.interstitialAd = interstitial;
      this.loaded = true;
    }

    public void show() {
      // Silently does nothing before the Java object exists.
      if (this.loaded) AndroidActivity.runOnUI(() => this.interstitialAd.Call("show"));
    }

    public bool isReady() {
      // Requires both that the Java object exists and that the listener has seen onAdReady.
      return this.loaded && this.interstitialListener.loaded;
    }

    public bool hasFailed() {
      return this.loaded && this.interstitialListener.failed;
    }
  }

  class InLocoMediaInterstitialListener : AndroidJavaProxy {
    public bool loaded, failed;

    public InLocoMediaInterstitialListener() : 
      base("com.beltelor.inlocomedia_unity_adapter.InterstitialListenerInterface") {}

    /// <summary>
    /// Acts only on onAdError and onAdReady; every other callback is only logged.
    /// </summary>
    public override AndroidJavaObject Invoke(string methodName, object[] args) {
      if (Log.isDebug) Log.rdebug(
        $"InLocoMedia interstitial event : {methodName}");
      if (methodName == "onAdError") {
        if (Log.isDebug) Log.rdebug(
            $"InLocoMedia interstitial failed code: {((AndroidJavaObject)args[1]).Call<string>("toString")}");
        this.failed = true;
      }
      if (methodName == "onAdReady") {
        this.loaded = true;
      }
      return null;
    }
  }

  class InMobiAdNet : BaseAdNetworkProvider {
    const string NET_NAME = "InMobi";

    /// <summary>
    /// Each format is enabled separately through the config. With all three off nothing is set up
    /// and none is returned; otherwise the logger handlers are attached, InMobiAndroid.init runs,
    /// and each enabled format gets its closures.
    /// </summary>
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var showBanner = config.adNetBannersEnabled(a => a.inMobiEnabled);
      var showInterstitial = config.adNetInterstitialsEnabled(a => a.inMobiEnabled);
      var showIncentivized = config.adNetIncentivizedEnabled(a => a.inMobiEnabled);
      if (!showBanner && !showInterstitial && !showIncentivized) return F.none<IAdNetworkProvider>();

      // Logging
      InMobiAndroidManager.onBannerInteractionEvent += logger<Dictionary<string, object>>(NET_NAME, "onBannerInteractionEvent");
      InMobiAndroidManager.onBannerRequestFailedEvent += logger<IMErrorCode>(NET_NAME, "onBannerRequestFailedEvent");
      InMobiAndroidManager.onBannerRequestSucceededEvent += logger0(NET_NAME, "onBannerRequestSucceededEvent");
      InMobiAndroidManager.onDismissBannerScreenEvent += logger0(NET_NAME, "onDismissBannerScreenEvent");
      InMobiAndroidManager.onDismissInterstitialScreenEvent += logger0(NET_NAME, "onDismissInterstitialScreenEvent");
      InMobiAndroidManager.onInterstitialFailedEvent += logger<IMErrorCode>(NET_NAME, "onInterstitialFailedEvent");
      InMobiAndroidManager.onInterstitialInteractionEvent += logger<Dictionary<string, object>>(NET_NAME, "onInterstitialInteractionEvent");
      InMobiAndroidManager.onInterstitialLoadedEvent += logger0(NET_NAME, "onInterstitialLoadedEvent");
      InMobiAndroidManager.onLeaveApplicationEvent += logger0(NET_NAME, "onLeaveApplicationEvent");
      InMobiAndroidManager.onShowBannerScreenEvent += logger0(NET_NAME, "onShowBannerScreenEvent");
      InMobiAndroidManager.onShowInterstitialScreenEvent += logger0(NET_NAME, "onShowInterstitialScreenEvent");

      // init banner
      InMobiAndroid.init(config.inMobi.appId, null);

      // The banner show closure creates a banner sized for the orientation at the requested edge.
      // It returns true right after creation, without waiting for a load result.
      var bannerFns = showBanner.opt(() => {
        return new BannerFns(
          (BannerCfg.Type type) => {
            var tmpSize = getBannerSize();
            var tmpPos = getBannerPosition(type);
            // bannerAppId is optional and falls back to the main appId.
            var tmpAppId = Option.getOrElse(config.inMobi.bannerAppId, config.inMobi.appId);

            if (Log.isDebug) Log.rdebug($"Showing inmobi banner [size:{tmpSize}] [position:{tmpPos}] [app id:{config.inMobi.appId}] " +
                  $"[refresh interval:{config.inMobi.bannerRefreshInterval}]");
            InMobiAndroid.createBanner(tmpPos, tmpAppId, tmpSize, config.inMobi.bannerRefreshInterval);
            return true;
          },
          InMobiAndroid.destroyBanner
        );
      });

      // init interstitial
      InmobiInterstitial interstitial = null;
      // interstitial is a local captured by both closures. Refresh creates an instance when there
      // is none or the current one failed; show clears it after showing. Example: refresh creates
      // A, A fails, refresh replaces it with B, B becomes ready, show clears it, and the next
      // refresh creates C.
      var interstitialFns = showInterstitial.opt(() => 
        new InterstitialFns(
          () => {
            // An instance that is still loading counts as present here, so repeated refreshes do
            // not stack requests.
            if (interstitial != null && !interstitial.hasFailed()) {
              Log.rdebug("Inmobi interstitial already loaded");
            } else {
              if (Log.isDebug) Log.rdebug($"Requesting InMobi interstitial: {config.inMobi.appId}");
              interstitial = new InmobiInterstitial(config.inMobi.appId, false);
            }
          },
          () => {
            if (interstitial == null) return false;
            // A successful show drops the reference, so the shown ad is never shown again.
            if (interstitial.isReady()) {
              interstitial.show();
              interstitial = null;
              return true;
            }
            else {
              return false;
            }
          }
        )
      );

      // init incentivized
      InmobiInterstitial incentivized = null;
      // Replaces the shared incentivized reference with a new rewarded instance that uses
      // incentivizedAppId.
      Act loadIncentivized = () => {
        incentivized =
          new InmobiInterstitial(config.inMobi.incentivizedAppId, true);
      };
      // Preloading at setup lets the first readiness check succeed without waiting for an extra
      // round.
      if (showIncentivized) {
        loadIncentivized();
      }

      var incentivizedFns = showIncentivized.opt(() =>
        new IncentivizedFns(
          () => {
            // A null here means no rewarded ad has been requested yet, and a failed one is not
            // retried by InMobi; one is started and false is returned because it cannot be ready
            // on the same call.
            if (incentivized == null || incentivized.hasFailed()) {
              // was loaded after used
              loadIncentivized();
              return false;
            }
            return incentivized.isReady();
          },
          () => {
            // Guards only on the Java object existing, not on isReady; a missing or uncreated ad
            // resolves immediately to false.
            if (incentivized == null || !incentivized.loaded) {
              return Future.successful(false);
            }
            incentivized.show();
            // The listener is captured before loadIncentivized swaps the reference, so the
            // returned future belongs to the ad being shown, not to the next one.
            var listener = incentivized.incListener;
            // The next rewarded ad starts loading while the current one is on screen.
            loadIncentivized(); // load next ad
            return listener.completed;
          }
        )
      );

      return F.some<IAdNetworkProvider>(
        new InMobiAdNet(
          AdNetwork.InMobi, bannerFns: bannerFns.orNull(), interstitialFns: interstitialFns.orNull(),
          incentivizedFns: incentivizedFns.orNull()
        )
      );
    }

    InMobiAdNet(AdNetwork network,
      com.beltelor.LORVARELLib.Reactive.IRxVal<bool> imageInterstitialShowing = null,
      com.beltelor.LORVARELLib.Reactive.IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null,
      InterstitialFns interstitialFns = null,
      IncentivizedFns incentivizedFns = null
    ) : base(network, imageInterstitialShowing, videoInterstitialShowing,
        bannerFns, interstitialFns, incentivizedFns
    ) {}

    static InMobiAdSize getBannerSize() {
      // Portrait uses BANNER; any other orientation uses LEADERBOARD.
      return LORVARELSettings.portrait ?
          InMobiAdSize.BANNER :
          InMobiAdSize.LEADERBOARD;
    }

    static InMobiAdPosition getBannerPosition(com.beltelor.LORVARELGame.Config.BannerCfg.Type type) {
      // Only Top and Bottom are mapped. Any other type throws, and the exception surfaces from the
      // banner show closure.
      if (type == com.beltelor.LORVARELGame.Config.BannerCfg.Type.Top) return InMobiAdPosition.TOP_CENTER;
      if (type == com.beltelor.LORVARELGame.Config.BannerCfg.Type.Bottom) return InMobiAdPosition.BOTTOM_CENTER;
      throw new IllegalStateException("Unknown banner type: " + type);
    }
  }

  class MoPubAdNet {
    const AdNetwork AD_NETWORK = AdNetwork.MoPub;

    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var showBanner = config.adNetBannersEnabled(AD_NETWORK);
      var showInterstitial = config.adNetInterstitialsEnabled(AD_NETWORK);
      if (!showBanner && !showInterstitial) return F.none<IAdNetworkProvider>();
      // Debug logging handlers are attached only if debug is on when apply runs. The inner check
      // repeats the test each time a handler fires.
      if (Log.isDebug) {
        Action<string> log = msg => { if (Log.isDebug) Log.rdebug("MoPub: " + msg); };

        MoPubManager.onAdClickedEvent += () => log("onAdClickedEvent");
        MoPubManager.onAdCollapsedEvent += () => log("onAdCollapsedEvent");
        MoPubManager.onAdExpandedEvent += () => log("onAdExpandedEvent");
        MoPubManager.onAdFailedEvent += () => log("onAdFailedEvent");
        MoPubManager.onAdLoadedEvent += height => log("onAdLoadedEvent " + height);
        MoPubManager.onInterstitialClickedEvent += () => log("onInterstitialClickedEvent");
        MoPubManager.onInterstitialDismissedEvent += () => log("onInterstitialDismissedEvent");
        MoPubManager.onInterstitialFailedEvent += () => log("onInterstitialFailedEvent");
        MoPubManager.onInterstitialLoadedEvent += () => log("onInterstitialLoadedEvent");
        MoPubManager.onInterstitialShownEvent += () => log("onInterstitialShownEvent");
        MoPubManager.onRewardedVideoLoadedEvent += s => log("onRewardedVideoLoadedEvent : " + s);
        MoPubManager.onRewardedVideoFailedEvent += s => log("onRewardedVideoFailedEvent : "+ s);
        MoPubManager.onRewardedVideoExpiredEvent += s => log("onRewardedVideoExpiredEvent : "+ s);
        MoPubManager.onRewardedVideoFailedToPlayEvent += s => log("onRewardedVideoFailedToPlayEvent : "+ s);
        MoPubManager.onRewardedVideoReceivedRewardEvent += s => log("onRewardedVideoReceivedRewardEvent : "+ s);
      }

      // init banner
      var bannerFns = showBanner.opt(() => {
        // bannerLoaded is set by the load event and cleared by the failure event. The banner show
        // closure polls it.
        var bannerLoaded = false;
        MoPubManager.onAdLoadedEvent += height => { bannerLoaded = true; };
        MoPubManager.onAdFailedEvent += () => { bannerLoaded = false; };
        if (Log.isDebug) Log.rdebug($"Creating mopub banner [type:{MoPubAdPosition.BottomCenter}, tablet:{BaseAdNetworkProvider.isTablet}]");
        // The tablet flag selects the ad unit. The banner is created at the bottom centre and then
        // hidden on the UI thread until show is called.
        MoPubAndroid.createBanner(BaseAdNetworkProvider.isTablet ? config.moPub.tabletBannerAdId : config.moPub.bannerAdId, MoPubAdPosition.BottomCenter);
        AndroidActivity.runOnUI(() => MoPubAndroid.showBanner(false));
        return new BannerFns(
          type => {
            // Show returns false until the first load event, so the caller can try again later.
            if (bannerLoaded) {
              MoPubAndroid.showBanner(true);
              return true;
            }
            else {
              return false;
            }
          },
          () => MoPubAndroid.showBanner(false)
        );
      });

      // init interstitial
      var interstitialFns = showInterstitial.opt(() => {
        // The same ad unit id is used for requesting and for showing.
        var adUnitId = BaseAdNetworkProvider.isTablet ? config.moPub.tabletInterstitialAdId : config.moPub.interstitialAdId;
        var interstitialLoaded = false;
        // The flag goes true on load and false once the ad is shown, so after each show the next
        // refresh requests a new ad.
        MoPubManager.onInterstitialLoadedEvent += () => { interstitialLoaded = true; };
        MoPubManager.onInterstitialShownEvent += () => { interstitialLoaded = false; };

        return new InterstitialFns(
          () => {
            if (Log.isDebug) Log.rdebug($"Requesting mopub interstitial: tablet={BaseAdNetworkProvider.isTablet}");
            // While an ad is loaded, refresh only logs and makes no new request.
            if (interstitialLoaded) {
              Log.rdebug("Mopub interstitial already loaded");
            }
            else
              MoPub.requestInterstitialAd(
              adUnitId,
              ""
            );
          },
          () => {
            if (interstitialLoaded) {
              MoPubAndroid.showInterstitialAd(adUnitId);
              return true;
            }
            else {
              return false;
            }
          }
        );
      });

      // No showing observables and no rewarded functions are supplied for this network.
      return F.some<IAdNetworkProvider>(
        new BaseAdNetworkProvider(
          AD_NETWORK, null, null, bannerFns.orNull(), interstitialFns.orNull(), null
        )
      );
    }
  }

  /// <summary>
  /// Turns fullscreen ad events into observables. Only received and displayed events with the
  /// Fullscreen type push to the subjects; every other event, and any other type, is only logged.
  /// </summary>
  class RevMobCallbacks : MonoBehaviour {
    readonly Subject<Unit> _interstitialReceived = new Subject<Unit>();
    public com.beltelor.LORVARELLib.Reactive.IObservable<Unit> interstitialReceived => _interstitialReceived;
    readonly Subject<Unit> _interstitialShown = new Subject<Unit>();
    public com.beltelor.LORVARELLib.Reactive.IObservable<Unit> interstitialShown => _interstitialShown;

    public const string AD_TYPE_BANNER = "Banner";
    public const string AD_TYPE_FULLSCREEN = "Fullscreen";

    static void log(string type, string msg) {
      if (Log.isDebug) Log.rdebug($"RevMob {type}: {msg}");
    }

    protected void AdDidReceive(string revMobAdType) {
      log("AdDidReceive", revMobAdType);
      if(revMobAdType == AD_TYPE_FULLSCREEN) _interstitialReceived.push(F.unit);
    }

    protected void AdDidFail(string revMobAdType) {
      log("AdDidFail", revMobAdType);
    }

    protected void AdDisplayed(string revMobAdType) {
      log("AdDisplayed", revMobAdType);
      if (revMobAdType == AD_TYPE_FULLSCREEN) _interstitialShown.push(F.unit);
    }

    protected void UserClickedInTheAd(string revMobAdType) {
      log("UserClickedInTheAd", revMobAdType);
    }

    protected void UserClosedTheAd(string revMobAdType) {
      log("UserClosedTheAd", revMobAdType);
    }

    protected void InstallDidReceive(string message) {
      log("InstallDidReceive", message);
    }

    protected void InstallDidFail(string message) {
      log("InstallDidFail", message);
    }
  }

  class RevMobAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var doShowBanner = config.adNetBannersEnabled(a => a.revmobEnabled);
      var doShowInterstitial = config.adNetInterstitialsEnabled(a => a.revmobEnabled);
      // Returns none when neither banners nor interstitials are enabled, or when running inside
      // the editor.
      if (!(doShowBanner || doShowInterstitial) || Application.isEditor)
        return F.none<IAdNetworkProvider>();

      return F.none<IAdNetworkProvider>();
    }

    /// <summary>
    /// Set by the received callback and cleared by the shown callback. The constructor's wrappers
    /// read it.
    /// </summary>
    bool interstitialReady;

    RevMobAdNet(RevMobCallbacks callbacks,
      AdNetwork network,
      BannerFns bannerFns = null, InterstitialFns interstitialFns = null
    ) : base(network, bannerFns: bannerFns) {
      // Example: a fullscreen ad is received, so the flag becomes true and refresh is skipped; it
      // is displayed, so the flag becomes false and the next refresh calls the wrapped refresh
      // again.
      callbacks.interstitialReceived.subscribe(_ => interstitialReady = true);
      callbacks.interstitialShown.subscribe(_ => interstitialReady = false);
      // Wraps the given interstitial functions when present. Refresh forwards only while no ad is
      // ready, and show forwards only while one is ready, returning false otherwise without
      // calling the wrapped show.
      this.interstitialFns = Option.map(F.opt(interstitialFns), (InterstitialFns fns) => new InterstitialFns(
        refresh: () => { if (!this.interstitialReady) fns.refresh(); },
        show: () => this.interstitialReady && fns.show()
      ));
    }
  }
}
