using com.beltelor.LORVARELLib.Extensions;

public partial class LorvarelAdsImpl {
  /// <summary>Hides the banner of the network that last showed one.</summary>
  public void hideBanner() {
    lastBannerNetwork.each(network => bannerFns.get(network).each(fns => fns.hide()));
  }
}
