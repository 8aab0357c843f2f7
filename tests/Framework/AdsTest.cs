/*
 * Each test starts the game through a Harness with an edited sample config and awaits its ads. It
 * then drives time with Player frames and checks the ad classes' static flags and counters, plus
 * the analytics events the Harness collects. The shown helper narrows those events to one format
 * as action/label pairs.
 */
using System.Linq;
using System.Text.Json.Nodes;
using AndroidJava;
using ChartboostSDK;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using Prime31;
using UnityEngine;
using Xunit;

namespace Tests.Framework {
  public class AdsTest {
    /// <summary>
    /// Strips the category and its slash, which is four characters more than the format ("ad-" plus
    /// "/"), so "ad-banner/show/admob" becomes "show/admob".
    /// </summary>
    static string[] shown(Harness h, string format) =>
      h.events.Where(e => e.StartsWith($"ad-{format}/")).Select(e => e.Substring(format.Length + 4)).ToArray();

    [Fact]
    public void bannersRotateOverTheConfiguredNetworksAndSuicideHidesTheBanner() {
      using (var h = new Harness(cfg => cfg["ads"]["banner"]["services"] = new JsonObject { ["admob"] = 1, ["inmobi"] = 1 })) {
        var ads = Harness.await(h.start().ads).value.get;
        Assert.True(ads.showBanner());
        Assert.True(ads.showBanner());
        // XOR: exactly one of the two networks has its banner up after the second call.
        Assert.True(AdMob.bannerShown ^ InMobiAndroid.bannerShown);
        ads.suicide();
        Assert.False(AdMob.bannerShown || InMobiAndroid.bannerShown);
        Assert.False(ads.showBanner());
        // Sorted because the test fixes which networks showed, not in which order.
        Assert.Equal(new[] { "show/admob", "show/inmobi" }, shown(h, "banner").OrderBy(s => s));
      }
    }

    [Fact]
    public void interstitialsWaitTheFirstDelayThenTheCooldownAndPassTheTurnOnNoAd() {
      using (var h = new Harness(cfg => {
        var i = cfg["ads"]["interstitials"];
        i["first-interstitial-delay"] = 30;
        i["refresh-period"] = 35;
        i["services"] = new JsonObject { ["admob"] = 1, ["mopub"] = 1 };
      })) {
        // AdMob gets no fill, so its turn is expected to log the "no-fill/" event below instead of
        // a show.
        AdMob.fill = false;
        var ads = Harness.await(h.start().ads).value.get;
        Assert.False(ads.showInterstitial());
        // Runs up to an absolute time of 30.5 s, whatever start-up used, just past the 30 s first
        // delay; the later calls then fall at 39.5, 41 and 51.5 s.
        Player.runFor(30.5f - Time.time);
        Assert.True(ads.showInterstitial());
        Player.runFor(9);
        Assert.False(ads.showInterstitial());
        Player.runFor(1.5f);
        Assert.True(ads.showInterstitial());
        Player.runFor(10.5f);
        Assert.True(ads.showInterstitial());
        // Three accepted calls but only two MoPub shows: the third accepted call is logged as
        // no-fill instead.
        Assert.Equal(2, MoPubAndroid.interstitialsShown);
        Assert.Equal(new[] { "show/mopub", "show/mopub", "no-fill/" }, shown(h, "interstitial"));
      }
    }

    [Fact]
    public void everyRewardedVideoNetworkInTurnCompletesItsFutureTrue() {
      using (var h = new Harness()) {
        var game = h.start();
        for (var i = 0; i < 12; i++) {
          // Waits up to 6000 frames for the shower option to fill before each of the twelve shows.
          for (var n = 0; game.incentivizedAdShower.value.isEmpty && n < 6000; n++) Player.frame();
          Assert.True(Harness.await(game.incentivizedAdShower.value.get()).value.get);
        }
        // Twelve shows spread over six distinct action/label pairs, so each network is expected to
        // be reached in turn.
        Assert.Equal(6, shown(h, "incentivized").Distinct().Count());
      }
    }

    /// <summary>Polls the network's rewarded video for up to a second of frames and shows it once ready.</summary>
    static Option<Future<bool>> showWhenReady(LORVARELAds ads, AdNetwork network) {
      var shown = ads.showIncentivized(network);
      for (var n = 0; shown.isEmpty && n < 60; n++) {
        Player.frame();
        shown = ads.showIncentivized(network);
      }
      return shown;
    }

    [Fact]
    public void aRewardedVideoClosedBeforeItsEndIsNotWatchedAndAFailedLoadIsTriedAgain() {
      using (var h = new Harness()) {
        // With AdBuddiz and InMobi's interstitial unfilled, the first AdBuddiz try must answer
        // none; fill is then restored so its retry can load.
        AdBuddizBinding.fill = IMInterstitial.fill = false;
        Chartboost.watchToEnd = Supersonic.watchToEnd = IMInterstitial.watchToEnd = false;
        var ads = Harness.await(h.start().ads).value.get;
        Assert.True(ads.showIncentivized(AdNetwork.AdBuddiz).isEmpty);
        AdBuddizBinding.fill = IMInterstitial.fill = true;
        foreach (var network in new[] { AdNetwork.Chartboost, AdNetwork.Supersonic, AdNetwork.InMobi })
          Assert.False(Harness.await(showWhenReady(ads, network).get).value.get, network.ToString());
        Assert.True(Harness.await(showWhenReady(ads, AdNetwork.AdBuddiz).get).value.get);
      }
    }

    [Fact]
    public void aProviderIsSetUpWhenItsNetworkServesAFormatAndIsNoneWhenNot() {
      string[] named = null;
      using (var h = new Harness(cfg => {
        foreach (var f in new[] { "banner", "interstitials" }) cfg["ads"][f]["services"].AsObject().Remove("admob");
        named = new[] { "banner", "interstitials", "incentivized" }
          .SelectMany(f => cfg["ads"][f]["services"].AsObject().Select(kv => kv.Key)).Distinct().ToArray();
      })) {
        var ads = Harness.await(h.start().ads).value.get;
        Assert.False(ads.networkInitialized(AdNetwork.AdMob));
        // AdMob's static settings stay null, which the test reads as its provider never being set
        // up.
        Assert.Null(AdMob.childDirected);
        Assert.Null(AdMob.interstitialId);
        foreach (var name in named.Where(n => n != "revmob"))
          Assert.True(ads.networkInitialized(AdNetworkNames.map.reverse[name]), name);
      }
    }
  }
}
