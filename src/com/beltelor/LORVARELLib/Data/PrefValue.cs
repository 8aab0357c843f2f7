using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  /// <summary>A value kept in PlayerPrefs under a key.</summary>
  public static class PrefValue {
    public class Val<A> {
      readonly string key;
      readonly A defaultValue;
      readonly Fn<string, A, A> get;
      readonly Act<string, A> set;

      internal Val(string key, A defaultValue, Fn<string, A, A> get, Act<string, A> set) {
        this.key = key;
        this.defaultValue = defaultValue;
        this.get = get;
        this.set = set;
      }

      /// <summary>The saved value, or the default when none is saved.</summary>
      public A read { get { return get(key, defaultValue); } }

      public void write(A value) {
        set(key, value);
        PlayerPrefs.Save();
      }
    }

    public static Val<bool> boolean(string key, bool defaultValue) {
      return new Val<bool>(
        key, defaultValue,
        (k, d) => PlayerPrefs.GetInt(k, d ? 1 : 0) != 0,
        (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0)
      );
    }
  }
}
