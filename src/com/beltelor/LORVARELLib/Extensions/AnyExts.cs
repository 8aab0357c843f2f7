using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AnyExts {
    public static B mapVal<A, B>(this A a, Fn<A, B> f) { return f(a); }

    public static A tap<A>(this A a, Act<A> f) {
      f(a);
      return a;
    }
  }
}
