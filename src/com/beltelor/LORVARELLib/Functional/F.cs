using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class F {
    public static readonly Unit unit = Unit.instance;

    public static Option<A> some<A>(A value) { return new Option<A>(value); }
    public static Option<A> none<A>() { return new Option<A>(); }
    /// <summary>Null becomes none.</summary>
    public static Option<A> opt<A>(A value) where A : class { return value == null ? none<A>() : some(value); }

    public static Tpl<A, B> t<A, B>(A a, B b) { return new Tpl<A, B>(a, b); }
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) { return new Tpl<A, B, C>(a, b, c); }

    public static List<A> list<A>(params A[] items) { return new List<A>(items); }
    public static List<A> emptyList<A>() { return new List<A>(); }

    public static A[] arrayFill<A>(int size, Fn<int, A> f) {
      var arr = new A[size];
      for (var idx = 0; idx < size; idx++) arr[idx] = f(idx);
      return arr;
    }

    /// <summary>Throws, typed as an expression of A.</summary>
    public static A throws<A>(Exception ex) { throw ex; }
  }
}
