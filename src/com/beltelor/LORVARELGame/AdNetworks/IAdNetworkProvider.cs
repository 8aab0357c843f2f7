using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork {
    AdBuddiz, AdColony, AdMob, UnityAds, AppLovin, Chartboost, iAd, InMobi, RevMob, Vungle, MoPub,
    StartApp, Supersonic, Smaato, SuperAwesome, SuperAwesomeVideo, SupersonicVideo, InLocoMedia,
    WapStart, WapStart2, Kidoz
  }

  public delegate bool ShowBannerFn(BannerCfg.Type type);
  public delegate void HideBannerFn();
  public delegate void RefreshInterstitialFn();
  public delegate bool ShowInterstitialFn();
  /// <summary>None when no ad was started; else the future of whether it was watched through.</summary>
  public delegate Option<Future<bool>> ShowIncentivizedFn();
  public delegate bool HasIncentivizedFn();
  public delegate Future<bool> InternalShowIncentivizedFn();

  /// <summary>One ad network, with the functions of the ad formats it serves.</summary>
  public interface IAdNetworkProvider {
    AdNetwork network { get; }
    Option<BannerFns> bannerFns { get; }
    Option<InterstitialFns> interstitialFns { get; }
    Option<IncentivizedFns> incentivizedFns { get; }
    IRxVal<bool> imageInterstitialShowing { get; }
    IRxVal<bool> videoInterstitialShowing { get; }
  }
}
