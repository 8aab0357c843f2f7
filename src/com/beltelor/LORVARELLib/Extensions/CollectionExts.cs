using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class CollectionExts {
    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) {
      V value;
      return dict.TryGetValue(key, out value) ? F.some(value) : F.none<V>();
    }

    public static Option<A> find<A>(this IEnumerable<A> enumerable, Fn<A, bool> predicate) {
      foreach (var a in enumerable) if (predicate(a)) return F.some(a);
      return F.none<A>();
    }

    public static void each<A>(this IEnumerable<A> enumerable, Act<A> f) {
      foreach (var a in enumerable) f(a);
    }

    public static string asString<A>(this IEnumerable<A> enumerable) {
      return "[" + string.Join(", ", enumerable.Select(a => Convert.ToString(a))) + "]";
    }

    /// <summary>
    /// The item found at the fraction (0..1) of the items' total weight; none when no item has weight.
    /// </summary>
    public static Option<A> pickByWeight<A>(this IList<A> items, Fn<A, float> weight, double fraction) {
      var point = fraction * items.Sum(a => weight(a));
      var last = F.none<A>();
      foreach (var item in items) {
        if (weight(item) <= 0) continue;
        last = F.some(item);
        if (point < weight(item)) break;
        point -= weight(item);
      }
      return last;
    }

    /// <summary>Fisher-Yates shuffle in place, over UnityEngine.Random.</summary>
    public static void Shuffle<A>(this IList<A> list) {
      for (var i = list.Count - 1; i > 0; i--) {
        var j = (int) (UnityEngine.Random.value * (i + 1));
        if (j > i) j = i;
        var tmp = list[i];
        list[i] = list[j];
        list[j] = tmp;
      }
    }
  }
}
