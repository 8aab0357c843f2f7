using System.Collections;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary>
  /// The static constructor starts both coroutines on first access to any member.
  /// </summary>
  public static class FPS {
    public const float intervalSeconds = 0.5f;
    static readonly RxRef<float> _fps = RxRef.a(-1f);
    public static IRxVal<float> fps { get { return _fps; } }
    static float accum = 0;
    static int frames = 0;

    static FPS() {
      ASync.StartCoroutine(update());
      ASync.StartCoroutine(calculate());
    }

    static IEnumerator update() {
      while (true) {
        // deltaTime is scaled, so multiplying by timeScale gives the real rate. For example,
        // timeScale 0.5 and deltaTime 0.0083 give about 60. A paused frame (deltaTime 0) has no
        // rate and is not counted.
        if (Time.deltaTime > 0) {
          accum += Time.timeScale / Time.deltaTime;
          ++frames;
        }
        yield return null;
      }
    }

    static IEnumerator calculate() {
      var wait = new WaitForSeconds(intervalSeconds);
      while (true) {
        // Publishes the mean of the per-frame rates collected since the last run, every 0.5 s,
        // then resets the sums.
        _fps.value = accum / frames;
        accum = 0;
        frames = 0;
        yield return wait;
      }
    }
  }
}
