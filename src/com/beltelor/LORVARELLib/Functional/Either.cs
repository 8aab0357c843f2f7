namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>A left value (usually an error) or a right value.</summary>
  public struct Either<A, B> {
    readonly A left;
    readonly B right;
    public readonly bool isRight;

    Either(A left, B right, bool isRight) {
      this.left = left;
      this.right = right;
      this.isRight = isRight;
    }

    public static Either<A, B> Left(A value) { return new Either<A, B>(value, default(B), false); }
    public static Either<A, B> Right(B value) { return new Either<A, B>(default(A), value, true); }

    public R fold<R>(Fn<A, R> onLeft, Fn<B, R> onRight) { return isRight ? onRight(right) : onLeft(left); }

    public override string ToString() { return isRight ? "Right(" + right + ")" : "Left(" + left + ")"; }
  }
}
