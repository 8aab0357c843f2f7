/*
 * Defines exception-guarded wrappers around ad SDK calls and the base provider that holds them.
 * Each wrapper catches any exception from the wrapped delegate, logs it, and falls back to false
 * or none, so a failing SDK call surfaces as "no ad" instead of propagating. BaseAdNetworkProvider
 * stores these wrappers as Options and supplies default reactive flags. It also provides static
 * helpers for tablet detection and for debug loggers used by the concrete networks.
 */
using System;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Logger = com.beltelor.LORVARELLib.Logger.Log;

namespace com.beltelor.LORVARELGame.AdNetworks {
	public class BannerFns {
		public readonly ShowBannerFn show;
		public readonly HideBannerFn hide;

		public BannerFns(ShowBannerFn show, HideBannerFn hide) {
			this.show = type => {
				try {
					return show(type);
				}
				catch (Exception e) {
					Logger.error(e);
					return false;
				}
			};
			this.hide = () => {
				try {
					hide();
				}
				catch (Exception e) {
					Logger.error(e);
				}
			};
		}
	}

	public class InterstitialFns {
		public readonly RefreshInterstitialFn refresh;
		public readonly ShowInterstitialFn show;

		public InterstitialFns(RefreshInterstitialFn refresh, ShowInterstitialFn show) {
			this.refresh = () => {
				try {
					refresh();
				}
				catch (Exception e) {
					Logger.error(e);
				}
			};
			this.show = () => {
				try {
					return show();
				}
				catch (Exception e) {
					Logger.error(e);
					return false;
				}
			};
		}
	}

	public class IncentivizedFns {
		public readonly ShowIncentivizedFn show;
		public readonly HasIncentivizedFn check;

		internal IncentivizedFns(HasIncentivizedFn check, InternalShowIncentivizedFn show) {
			this.check = () => {
				try {
					return check();
				}
				catch (Exception e) {
					Logger.error(e);
					return false;
				}
			};
			this.show = () => {
				try {
					// Calls the raw check parameter, not the wrapped field, so an exception in
					// check is caught by this block. The video is shown only when check returns
					// true, which gives some(future); otherwise the result is none.
					return check() ? F.some(show()) : F.none<Future<bool>>();
				}
				catch (Exception e) {
					Logger.error(e);
					return F.none<Future<bool>>();
				}
			};
		}
	}
	
	class BaseAdNetworkProvider : IAdNetworkProvider {
		public AdNetwork network { get; private set; }

		public Option<BannerFns> bannerFns { get; protected set; }

		public IRxVal<bool> imageInterstitialShowing { get; private set; }

		public IRxVal<bool> videoInterstitialShowing { get; private set; }

		public Option<InterstitialFns> interstitialFns { get; protected set; }

		public Option<IncentivizedFns> incentivizedFns { get; protected set; }

		public static bool isTablet {
			get {
			    if (Application.platform == RuntimePlatform.Android) {
			        return com.beltelor.LORVARELLib.Android.AndroidActivity.isTablet;
			    }
			    else {
			        // Estimates the screen diagonal in inches from pixels divided by dpi. For
			        // example, 1080x1920 at 440 dpi gives about 2.45 by 4.36 inches, a diagonal
			        // near 5.0, which is below 6, so the device is not a tablet.
			        var width = Screen.width / Screen.dpi;
			        var height = Screen.height / Screen.dpi;
			        // Pythagoras theorem.
			        var screenSize = Mathf.Sqrt(width * width + height * height);
					
			        Logger.rdebug(
			            $"isTablet: w={Screen.width} h={Screen.height} xdpi={Screen.dpi} ydpi={Screen.dpi} " +
			            $"size={screenSize} divw={width} divh={height}"
			        );

			        return screenSize >= 6;
			    }
			}
		}

		/// <summary>
		/// Returns an action that logs each value as network|prefix: value at debug level.
		/// </summary>
		public static Action<A> logger<A>(string network, string prefix) {
			return a => Logger.rdebug($"{network}|{prefix}: {a}");
		}

		public static Action<string> loggerS(string network, string prefix) { return logger<string>(network, prefix); }

		public static Action<bool> loggerB(string network, string prefix) { return logger<bool>(network, prefix); }

		public static Action logger0(string network, string prefix) {
			return () => Logger.rdebug($"{network}|{prefix}");
		}

		public BaseAdNetworkProvider(
			AdNetwork network,
			IRxVal<bool> imageInterstitialShowing = null,
			IRxVal<bool> videoInterstitialShowing = null,
			BannerFns bannerFns = null,
			InterstitialFns interstitialFns = null,
			IncentivizedFns incentivizedFns = null
		) {
			this.network = network;
			// Missing reactive flags default to a ref holding false, and null function sets become
			// none, so these properties start out non-null.
			this.imageInterstitialShowing = imageInterstitialShowing ?? RxRef.a(false);
			this.videoInterstitialShowing = videoInterstitialShowing ?? RxRef.a(false);
			this.bannerFns = F.opt(bannerFns);
			this.interstitialFns = F.opt(interstitialFns);
			this.incentivizedFns = F.opt(incentivizedFns);
		}
	}
}
