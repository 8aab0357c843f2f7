using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>A value to observe: a subscriber gets the current value, then each change.</summary>
  public interface IRxVal<A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public static class RxRef {
    public static RxRef<A> a<A>(A value) { return new RxRef<A>(value); }
  }

  public class RxRef<A> : IRxRef<A> {
    readonly Subject<A> changes = new Subject<A>();
    A _value;

    public RxRef(A value) { _value = value; }

    public A value {
      get { return _value; }
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        changes.push(value);
      }
    }

    public ISubscription subscribe(Act<A> onChange) {
      var subscription = changes.subscribe(onChange);
      onChange(_value);
      return subscription;
    }

    public override string ToString() { return "RxRef(" + _value + ")"; }
  }
}
