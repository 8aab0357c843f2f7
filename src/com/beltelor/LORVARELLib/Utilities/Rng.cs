/*
 * Random helpers built on UnityEngine.Random.value: a float scaled into a range, a chance test,
 * and a split of 1 into size random parts.
 */
using com.beltelor.LORVARELLib.Extensions;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class Rng {
    /// <summary>Random number within range.</summary>
    /// <param name="from">Inclusive.</param>
    /// <param name="to">Inclusive.</param>
    public static float range(float from, float to) {
      return (to - from)*UnityEngine.Random.value + from;
    }

    // Equal or less
    public static bool chance(float chance) {
      return UnityEngine.Random.value <= chance;
    }

    public static float[] distribution(uint size) {
      var arr = new float[size];
      var acc = 1f;
      for (var i = 0u; i < size; i++) {
        arr[i] = range(0, acc);
        // Each part is drawn from what remains, so a first part of 0.6 leaves range(0, 0.4) for
        // the next.
        acc -= arr[i];
      }
      // The remainder is added to the last part so that all parts sum to 1 before shuffling.
      arr[size - 1] += acc;
      arr.Shuffle();
      return arr;
    }
  }
}
