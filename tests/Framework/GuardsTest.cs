/*
 * Guards around the framework: setup runs once, AB tests report through analytics only when
 * allowed, and interactions are turned off while an interstitial shows.
 */
using System;
using System.Text.Json.Nodes;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;

namespace Tests.Framework {
  public class GuardsTest {
    [Fact]
    public void setupRunsOnce() {
      using (var h = new Harness(platform: RuntimePlatform.LinuxPlayer)) {
        var game = h.start();
        // A second setup throws and leaves the first instance in place.
        Assert.Throws<Exception>(() => LORVARELGame.setup(F.none<BatchCfg>()));
        Assert.Same(game, LORVARELGame.instance);
      }
    }

    [Fact]
    public void abTestSendsItsEventsUnlessAnalyticsAreOff() {
      // A factory, because a JsonNode can have only one parent, so the same object cannot go under
      // two keys. Weight 0 for a and 1 for b, so the events expect variant b.
      Func<JsonObject> variants = () => new JsonObject { ["variants"] = new JsonArray(
        new JsonObject { ["name"] = "a", ["weight"] = 0 }, new JsonObject { ["name"] = "b", ["weight"] = 1 }) };
      using (var h = new Harness(c => {
        c["ab"] = variants();
        c["ab-quiet"] = variants();
        c["ab-quiet"]["use-analytics"] = false;
      }, RuntimePlatform.LinuxPlayer)) {
        var cfg = Harness.await(h.start().configuration).value.get.underlying;
        // The path starts with tlpgame because Harness edits the config under that key.
        var ab = ABTestWithGA.a("colour", cfg.getSubConfig("tlpgame.ab"));
        ab.registerView();
        ab.registerAction("tap");
        var quiet = ABTestWithGA.a("quiet", cfg.getSubConfig("tlpgame.ab-quiet"));
        quiet.registerView();
        quiet.registerAction("tap");
        var events = h.events;
        Assert.Contains("AB colour/b/AB View", events);
        Assert.Contains("AB colour/b/tap", events);
        Assert.DoesNotContain(events, e => e.StartsWith("AB quiet"));
      }
    }

    [Fact]
    public void interactionsAreDisabledWhileAnInterstitialShows() {
      using (var h = new Harness(c => c["ads"]["interstitials"]["services"] = new JsonObject { ["vungle"] = 1 })) {
        var ads = Harness.await(h.start().ads).value.get;
        Player.runFor(2);
        bool? during = null;
        // Records the flag while the ad starts and runs OnGUI then, so GUI.enabled shows its
        // effect.
        Vungle.onAdStartedEvent += () => {
          during = LORVARELGame.disableInteractions;
          LORVARELGame.OnGUI();
        };
        Assert.False(LORVARELGame.disableInteractions);
        Assert.True(ads.showInterstitial());
        Assert.True(during);
        Assert.False(GUI.enabled);
        // The flag is cleared once showInterstitial returns, while GUI.enabled keeps what OnGUI
        // set during the ad.
        Assert.False(LORVARELGame.disableInteractions);
      }
    }
  }
}
