/*
 * Checks the no-ads purchase and the IAB calls. An unpaid or owned no_ads SKU decides ads and the
 * offerwall, error 6 query failures are retried, and purchase failures map to none or an error.
 */
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Offerwalls;
using OnePF;
using UnityEngine;
using Xunit;

namespace Tests.Framework {
  public class PurchaseTest {
    [Fact]
    public void unpaidNoAdsPurchaseKeepsAdsAndTheOfferwall() {
      using (var h = new Harness()) {
        var game = h.start();
        Assert.IsNotType<NoOpOfferwall>(Harness.await(game.offerwall).value.get);
        Assert.True(game.canPurchaseNoAds);
        Assert.True(game.purchaseNoAds("shop"));
        // Two frames let the purchase answer arrive.
        Player.frames(2);
        Assert.True(game.adsShown);
        Assert.Contains("no-ads-iap/error/shop", h.events);
      }
    }

    [Fact]
    public void ownedNoAdsSkuKillsAdsAndTheOfferwall() {
      using (var h = new Harness()) {
        // Marked owned before start, so start-up already sees it.
        OpenIAB.testMarkOwned("no_ads");
        var game = h.start();
        Assert.IsType<NoOpOfferwall>(Harness.await(game.offerwall).value.get);
        Assert.False(game.adsShown);
        Assert.True(game.purchaseNoAds("shop"));
        Player.frames(2);
        Assert.True(game.ads.pureValue.get.suicided);
        Assert.Contains("no-ads-iap/success/shop", h.events);
      }
    }

    [Fact]
    public void querySKUsRetriesOnError6ThenAnswersEmpty() {
      using (var h = new Harness()) {
        Harness.await(h.start().offerwall);
        const string error6 = "Query failed (response: 6:Error)";
        // Two failures are retried within the five seconds that follow.
        OpenIAB.testFailQueries(error6, 2);
        var answer = TLPIAB.querySKUs("coins");
        Player.runFor(5);
        Assert.Equal("coins", answer.value.get.value.get.Single().sku.Sku);

        // With five failures the answer is still pending at 7 s and arrives empty by 9 s, logged
        // as a querySKUs error.
        OpenIAB.testFailQueries(error6, 5);
        answer = TLPIAB.querySKUs("coins");
        Player.runFor(7);
        Assert.True(answer.value.isEmpty);
        Player.runFor(2);
        Assert.Empty(answer.value.get.value.get);
        Assert.Contains(h.events, e => e.StartsWith("TLPIAB/querySKUs error/") && e.Contains(error6));

        // Error 5 is not retried: the future fails.
        OpenIAB.testFailQueries("Query failed (response: 5:Developer Error)");
        Assert.True(Harness.await(TLPIAB.querySKUs("coins")).isError);
      }
    }

    [Fact]
    public void purchaseCancelAnswersNoneAndOtherErrorsFail() {
      using (var h = new Harness()) {
        Harness.await(h.start().offerwall);
        // Without a queued failure the purchase answers an empty option; a queued error 5 fails
        // it.
        Assert.True(Harness.await(TLPIAB.purchaseProduct("coins")).value.get.isEmpty);
        OpenIAB.testFailNextPurchase(5, "Developer Error");
        Assert.True(Harness.await(TLPIAB.purchaseProduct("coins")).isError);
      }
    }
  }
}
