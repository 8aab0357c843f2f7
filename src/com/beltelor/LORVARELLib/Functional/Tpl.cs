namespace com.beltelor.LORVARELLib.Functional {
  public struct Tpl<A, B> {
    public readonly A _1;
    public readonly B _2;

    public Tpl(A a, B b) {
      _1 = a;
      _2 = b;
    }

    public R ua<R>(Fn<A, B, R> f) { return f(_1, _2); }
    public override string ToString() { return "(" + _1 + ", " + _2 + ")"; }
  }

  public struct Tpl<A, B, C> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;

    public Tpl(A a, B b, C c) {
      _1 = a;
      _2 = b;
      _3 = c;
    }

    public R ua<R>(Fn<A, B, C, R> f) { return f(_1, _2, _3); }
    public override string ToString() { return "(" + _1 + ", " + _2 + ", " + _3 + ")"; }
  }
}
