using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class OptionExts {
    /// <summary>Null becomes none.</summary>
    public static Option<A> opt<A>(this A value) where A : class { return F.opt(value); }
    public static Option<A> some<A>(this A value) { return F.some(value); }

    public static Option<A> opt<A>(this bool condition, A value) { return condition ? F.some(value) : F.none<A>(); }
    public static Option<A> opt<A>(this bool condition, Fn<A> value) { return condition ? F.some(value()) : F.none<A>(); }
  }
}
