using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Config;
using UnityEngine;
using Xunit;

namespace Tests.Framework {
  public class SetupTest {
    [Fact]
    public void configIsFetchedAndEveryConfiguredNetworkIsSetUp() {
      using (var h = new Harness()) {
        var game = h.start();
        var config = Harness.await(game.configuration).value.get;
        Assert.Equal("lt", config.geocodeResult.get.countryCode);
        Assert.Equal(BannerCfg.Type.Bottom, config.banner.get.type);
        var ads = Harness.await(game.ads).value.get;
        Assert.IsType<LorvarelAdsImpl>(ads);
        Assert.True(ads.networkInitialized(AdNetwork.AdMob));
        Assert.False(ads.networkInitialized(AdNetwork.RevMob));
        Assert.Contains("ad-network/init/inlocomedia", h.events);
      }
    }
  }
}
