using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription {
    void unsubscribe();
  }

  public interface IObservable<A> {
    ISubscription subscribe(Act<A> onChange);
  }

  public class Subscription : ISubscription {
    readonly Act onUnsubscribe;
    bool isSubscribed;

    public Subscription(Act onUnsubscribe) {
      this.onUnsubscribe = onUnsubscribe;
      isSubscribed = true;
    }

    public void unsubscribe() {
      if (!isSubscribed) return;
      isSubscribed = false;
      onUnsubscribe();
    }
  }

  /// <summary>Pushes each value to the subscribers it has at that moment.</summary>
  public class Subject<A> : IObservable<A> {
    readonly List<Act<A>> subscribers = new List<Act<A>>();

    public virtual ISubscription subscribe(Act<A> onChange) {
      subscribers.Add(onChange);
      return new Subscription(() => subscribers.Remove(onChange));
    }

    public void push(A value) {
      foreach (var subscriber in subscribers.ToArray())
        if (subscribers.Contains(subscriber)) subscriber(value);
    }
  }

  public static class ObservableExts {
    public static IObservable<A> filter<A>(this IObservable<A> observable, Fn<A, bool> predicate) {
      return new DerivedObservable<A>(
        push => observable.subscribe(a => { if (predicate(a)) push(a); })
      );
    }

    /// <summary>Emits what either of the two emits.</summary>
    public static IObservable<A> join<A>(this IObservable<A> observable, IObservable<A> other) {
      return new DerivedObservable<A>(push => {
        var s1 = observable.subscribe(push);
        var s2 = other.subscribe(push);
        return new Subscription(() => {
          s1.unsubscribe();
          s2.unsubscribe();
        });
      });
    }

    class DerivedObservable<A> : IObservable<A> {
      readonly Fn<Act<A>, ISubscription> subscribeToSource;
      public DerivedObservable(Fn<Act<A>, ISubscription> subscribeToSource) { this.subscribeToSource = subscribeToSource; }
      public ISubscription subscribe(Act<A> onChange) { return subscribeToSource(onChange); }
    }
  }
}
