using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AnyExts {
    public static B mapVal<A, B>(this A a, Fn<A, B> f) { return f(a); }
    /// <summary>For strings, so that only the result type needs naming.</summary>
    public static B mapVal<B>(this string s, Fn<string, B> f) { return f(s); }

    public static A tap<A>(this A a, Act<A> f) {
      f(a);
      return a;
    }
  }
}
