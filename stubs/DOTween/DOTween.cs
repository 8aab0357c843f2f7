// Stand-in for DOTween (DG.Tweening): DOTween.To tweens a float linearly over the player's frames,
// driven by one hidden behaviour that lives across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
  public class Tweener {
    internal readonly Func<float> getter;
    internal readonly Action<float> setter;
    internal readonly float endValue, duration;
    internal float startValue, elapsed;
    internal bool started;

    internal Tweener(Func<float> getter, Action<float> setter, float endValue, float duration) {
      this.getter = getter;
      this.setter = setter;
      this.endValue = endValue;
      this.duration = duration;
    }

    /// <summary>Advances by the frame's time; true once finished.</summary>
    internal bool step(float seconds) {
      if (!started) {
        started = true;
        startValue = getter();
      }
      elapsed += seconds;
      var done = elapsed >= duration;
      setter(done ? endValue : Mathf.Lerp(startValue, endValue, elapsed / duration));
      return done;
    }
  }

  public static class DOTween {
    static readonly List<Tweener> tweens = new List<Tweener>();
    static Runner runner;

    static DOTween() { Player.onReset += tweens.Clear; }

    /// <summary>Starts on the next frame from the getter's value and reaches endValue after duration seconds.</summary>
    public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) {
      if (runner == null) {
        var go = new GameObject("DOTween");
        UnityEngine.Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<Runner>();
      }
      var t = new Tweener(getter, setter, endValue, duration);
      tweens.Add(t);
      return t;
    }

    class Runner : MonoBehaviour {
      void Update() {
        foreach (var t in tweens.ToArray())
          if (t.step(Time.deltaTime)) tweens.Remove(t);
      }
    }
  }
}
