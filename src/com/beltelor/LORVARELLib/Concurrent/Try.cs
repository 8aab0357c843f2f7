/*
 * Holds either a value or an exception in one struct, with option views and a fold that runs one
 * of two actions.
 */
using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>A value or the exception that came instead.</summary>
  public struct Try<A> {
    readonly A _value;
    readonly Exception _exception;

    public Try(A value) {
      _value = value;
      _exception = null;
    }

    public Try(Exception exception) {
      _value = default(A);
      _exception = exception;
    }

    /// <summary>
    /// Success is decided only by the exception being null, so a success may hold a null or default
    /// value.
    /// </summary>
    public bool isSuccess { get { return _exception == null; } }
    public bool isError { get { return _exception != null; } }
    public Option<A> value { get { return isSuccess ? F.some(_value) : F.none<A>(); } }
    public Option<Exception> exception { get { return F.opt(_exception); } }

    /// <summary>
    /// Exactly one of the two actions runs, chosen by isSuccess.
    /// </summary>
    public void voidFold(Act<A> onValue, Act<Exception> onException) {
      if (isSuccess) onValue(_value);
      else onException(_exception);
    }

    public override string ToString() { return isSuccess ? "Success(" + _value + ")" : "Error(" + _exception + ")"; }
  }
}
