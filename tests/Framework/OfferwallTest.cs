/*
 * Checks which offerwall the weighted config picks on each platform, and that StartApp's offerwall
 * is ready again after a show.
 */
using com.beltelor.LORVARELGame.Offerwalls;
using StartApp;
using UnityEngine;
using Xunit;

namespace Tests.Framework {
  public class OfferwallTest {
    /// <summary>
    /// Sets the weights of the first two enabled entries, taken as StartApp and Kidoz; the Harness
    /// is disposed before the picked offerwall is returned.
    /// </summary>
    static LORVARELOfferwall picked(int startApp, int kidoz, RuntimePlatform platform = RuntimePlatform.Android) {
      using (var h = new Harness(c => {
        c["offerwalls"]["enabled"][0]["weight"] = startApp;
        c["offerwalls"]["enabled"][1]["weight"] = kidoz;
      }, platform)) return Harness.await(h.start().offerwall).value.get;
    }

    [Fact]
    public void weightsPickEachTypeAndOtherPlatformsGetNone() {
      Assert.IsType<KidozOfferwall>(picked(0, 1));
      foreach (var w in new[] { 0, 1 }) Assert.IsType<NoOpOfferwall>(picked(w, 1 - w, RuntimePlatform.IPhonePlayer));
      Assert.IsType<NoOpOfferwall>(picked(0, 0));
    }

    [Fact]
    public void startAppOfferwallShowsAndLoadsTheNext() {
      using (var h = new Harness(c => c["offerwalls"]["enabled"][1]["weight"] = 0)) {
        var offerwall = Harness.await(h.start().offerwall).value.get;
        Assert.IsType<StartAppOfferwall>(offerwall);
        // Frames let the offerwall load; the one after show checks that the next one loaded.
        Player.frame();
        Assert.True(offerwall.isReady);
        offerwall.show();
        Assert.Equal(1, StartAppWrapper.adsShown);
        Player.frame();
        Assert.True(offerwall.isReady);
        Assert.Contains("offerwall/show-startapp/ready", h.events);
      }
    }
  }
}
