// Stand-in for the SuperAwesome Unity SDK (BannerView, InterstitialView and the two prefabs holding
// them, registered for Resources.Load): ads load at once (or fail while `fill` is off); nothing is drawn.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SuperAwesome {
  public abstract class AdView : MonoBehaviour {
    /// <summary>For tests: while false, every load fails.</summary>
    public static bool fill = true;
    /// <summary>
    /// testMode is stored but nothing here reads it.
    /// </summary>
    public bool testMode;
    public string placementID;

#pragma warning disable CA2255
    [ModuleInitializer]
    internal static void registerPrefabs() {
      Resources.register("SuperAwesome Banner", () => prefab<BannerView>("SuperAwesome Banner"));
      Resources.register("SuperAwesome Interstitial", () => prefab<InterstitialView>("SuperAwesome Interstitial"));
      Player.onReset += () => fill = true;
    }

    static GameObject prefab<T>(string name) where T : AdView {
      var root = new GameObject(name);
      var view = new GameObject(typeof(T).Name);
      view.transform.SetParent(root.transform, false);
      Player.asset(root);
      view.AddComponent<T>();
      return root;
    }
  }

  public class BannerView : AdView {
    public enum Layout { TOP_RIGHT, BOTTOM_RIGHT }

    public Layout layout;
    public int refreshAfterSeconds;
    public float targetHeightPercent;
    public int loads;
    bool showing;

    /// <summary>
    /// No call here raises OnBannerWasClicked.
    /// </summary>
    public event Action OnBannerError, OnBannerWasClicked, OnBannerWasLoaded;

    void Start() { load(); }

    void load() {
      if (!fill) {
        OnBannerError?.Invoke();
        return;
      }
      loads++;
      OnBannerWasLoaded?.Invoke();
    }

    public IEnumerator DelayedLoad() {
      yield return new WaitForSeconds(refreshAfterSeconds);
      load();
    }

    public bool isShowing() => showing;
    public void Show() { showing = true; }
    public void Hide() { showing = false; }
  }

  public class InterstitialView : AdView {
    public float targetSizePercent;
    public int shows;
    bool loaded;

    /// <summary>
    /// No call here raises OnInterstitialWasClicked.
    /// </summary>
    public event Action OnInterstitialError, OnInterstitialWasClicked, OnInterstitialWasClosed,
      OnInterstitialWasLoaded, OnInterstitialWasOpened;

    public void Load() {
      loaded = fill;
      if (fill) OnInterstitialWasLoaded?.Invoke();
      else OnInterstitialError?.Invoke();
    }

    public void Show() {
      if (!loaded) {
        OnInterstitialError?.Invoke();
        return;
      }
      loaded = false;
      shows++;
      OnInterstitialWasOpened?.Invoke();
      OnInterstitialWasClosed?.Invoke();
    }
  }
}
