namespace com.beltelor.LORVARELLib.Functional.Matching {
  public static class Match {
    public static Matcher<A> match<A>(A value) { return new Matcher<A>(value); }
  }

  public struct Matcher<A> {
    readonly A value;
    public Matcher(A value) { this.value = value; }
    public ReturningMatcher<A, R> returning<R>() { return new ReturningMatcher<A, R>(value, F.none<R>()); }
  }

  /// <summary>The first case whose type fits the value wins.</summary>
  public struct ReturningMatcher<A, R> {
    readonly A value;
    readonly Option<R> result;

    public ReturningMatcher(A value, Option<R> result) {
      this.value = value;
      this.result = result;
    }

    public ReturningMatcher<A, R> when<B>(Fn<B, R> onMatch) where B : A {
      if (result.isEmpty && value is B) return new ReturningMatcher<A, R>(value, F.some(onMatch((B) (object) value)));
      return this;
    }

    public R getOrElse(Fn<R> orElse) { return result.getOrElse(orElse); }
  }
}
