using System;
using System.Collections;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>Coroutine helpers over one hidden behaviour that lives across scene loads.</summary>
  public static class ASync {
    static ASyncHelperBehaviour _behaviour;
    static readonly Subject<bool> _onAppPause = new Subject<bool>();

    /// <summary>Pushes true when the app pauses and false when it resumes.</summary>
    public static Reactive.IObservable<bool> onAppPause { get { return _onAppPause; } }

    static ASyncHelperBehaviour behaviour {
      get {
        if (_behaviour == null) {
          var go = new GameObject("ASync helper");
          UnityEngine.Object.DontDestroyOnLoad(go);
          _behaviour = go.AddComponent<ASyncHelperBehaviour>();
          Threads.OnMainThread.init();
        }
        return _behaviour;
      }
    }

    public static Coroutine StartCoroutine(IEnumerator coroutine) {
      return behaviour.StartCoroutine(coroutine);
    }

    public static Coroutine NextFrame(MonoBehaviour behaviour, Action action) {
      return behaviour.StartCoroutine(nextFrameEnumerator(action));
    }

    static IEnumerator nextFrameEnumerator(Action action) {
      yield return null;
      action();
    }

    /// <summary>Runs the action after the given seconds of game time.</summary>
    public static Coroutine WithDelay(float seconds, Action action) {
      return StartCoroutine(withDelayEnumerator(seconds, action));
    }

    static IEnumerator withDelayEnumerator(float seconds, Action action) {
      yield return new WaitForSeconds(seconds);
      action();
    }

    public static void OnMainThread(Action action) { Threads.OnMainThread.run(action); }

    /// <summary>Succeeds with the finished request, or fails with WWWException on its error.</summary>
    public static Future<WWW> wwwFuture(WWW www) {
      var f = new FutureImpl<WWW>("wwwFuture " + www.url);
      StartCoroutine(wwwEnumerator(www, f));
      return f;
    }

    static IEnumerator wwwEnumerator(WWW www, Promise<WWW> promise) {
      while (!www.isDone) yield return null;
      if (string.IsNullOrEmpty(www.error)) promise.completeSuccess(www);
      else promise.completeError(new WWWException(www));
    }

    class ASyncHelperBehaviour : MonoBehaviour {
      void OnApplicationPause(bool paused) { _onAppPause.push(paused); }
    }
  }
}
