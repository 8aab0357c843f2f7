using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Threads {
  /// <summary>
  /// Runs actions given from any thread on the main thread, on its next frame. init() must be
  /// called on the main thread before the queue is pumped.
  /// </summary>
  public static class OnMainThread {
    static readonly Queue<Action> actions = new Queue<Action>();
    static Pump pump;

    public static void init() {
      if (pump != null) return;
      var go = new GameObject("OnMainThread");
      UnityEngine.Object.DontDestroyOnLoad(go);
      pump = go.AddComponent<Pump>();
    }

    public static void run(Action action) {
      lock (actions) actions.Enqueue(action);
    }

    class Pump : MonoBehaviour {
      void Update() {
        List<Action> toRun;
        lock (actions) {
          toRun = new List<Action>(actions);
          actions.Clear();
        }
        foreach (var action in toRun) {
          try { action(); }
          catch (Exception e) { Debug.LogException(e); }
        }
      }
    }
  }
}
