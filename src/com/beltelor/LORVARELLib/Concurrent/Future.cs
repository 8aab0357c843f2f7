/*
 * Futures carry a result that arrives later; FutureImpl is both the reading side, Future, and the
 * writing side, Promise, of one result. The first completion stores the value under a lock and
 * then runs the listeners that waited, while later listeners run at once. map, flatMap and recover
 * each make a new FutureImpl and complete it from a listener on this one, so failures pass down a
 * chain unchanged. The static Future helpers build futures from an action, a ready value, a
 * timeout on another future, or a race of several.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>A value that arrives later, or the exception that came instead.</summary>
  public interface Future<A> {
    /// <summary>None while not completed.</summary>
    Option<Try<A>> value { get; }
    /// <summary>The value, if completed successfully.</summary>
    Option<A> pureValue { get; }
    /// <summary>Runs at once if already completed, else on completion.</summary>
    void onComplete(Act<Try<A>> action);
    void onSuccess(Act<A> action);
    void onFailure(Act<Exception> action);
    /// <summary>An exception thrown by the mapper fails the resulting future.</summary>
    Future<B> map<B>(Fn<A, B> mapper, string name = null);
    Future<B> flatMap<B>(Fn<A, Future<B>> mapper);
    /// <summary>A some from the recoverer turns a failure into a success; none keeps the failure.</summary>
    Future<A> recover(Fn<Exception, Option<A>> recoverer);
  }

  /// <summary>
  /// complete and its two short forms throw when a result is already set; the try forms return
  /// false then and leave the result as it was.
  /// </summary>
  public interface Promise<A> {
    void complete(Try<A> result);
    void completeSuccess(A value);
    void completeError(Exception error);
    bool tryComplete(Try<A> result);
    bool tryCompleteSuccess(A value);
    bool tryCompleteError(Exception error);
  }

  public class FutureImpl<A> : Future<A>, Promise<A> {
    readonly string debugName;
    readonly List<Act<Try<A>>> listeners = new List<Act<Try<A>>>();
    Option<Try<A>> _value;

    public FutureImpl(string debugName = null) { this.debugName = debugName; }

    /// <summary>
    /// Reads take the same lock as completion, so a reader never sees a half-written value.
    /// </summary>
    public Option<Try<A>> value { get { lock (listeners) return _value; } }
    public Option<A> pureValue { get { return value.flatMap(t => t.value); } }

    public void complete(Try<A> result) {
      if (!tryComplete(result))
        throw new IllegalStateException($"Future {debugName} is already completed with {_value}, tried {result}");
    }

    public void completeSuccess(A v) { complete(new Try<A>(v)); }
    public void completeError(Exception error) { complete(new Try<A>(error)); }

    public bool tryComplete(Try<A> result) {
      List<Act<Try<A>>> toRun;
      lock (listeners) {
        // Only the first completion counts; every later one is refused.
        if (_value.isDefined) return false;
        _value = F.some(result);
        // The listeners are copied and cleared under the lock and run outside it, so a listener
        // can add listeners or complete other futures without holding this lock.
        toRun = new List<Act<Try<A>>>(listeners);
        listeners.Clear();
      }
      foreach (var listener in toRun) listener(result);
      return true;
    }

    public bool tryCompleteSuccess(A v) { return tryComplete(new Try<A>(v)); }
    public bool tryCompleteError(Exception error) { return tryComplete(new Try<A>(error)); }

    public void onComplete(Act<Try<A>> action) {
      Option<Try<A>> current;
      lock (listeners) {
        current = _value;
        // Under the lock, an action is either queued for completion or sees the value already set,
        // so it runs once in both cases.
        if (current.isEmpty) listeners.Add(action);
      }
      current.each(action);
    }

    public void onSuccess(Act<A> action) { onComplete(t => t.value.each(action)); }
    public void onFailure(Act<Exception> action) { onComplete(t => t.exception.each(action)); }

    public Future<B> map<B>(Fn<A, B> mapper, string name = null) {
      var f = new FutureImpl<B>(name ?? debugName);
      onComplete(t => {
        // A failure passes to the mapped future unchanged and the mapper is not called.
        if (t.isError) f.completeError(t.exception.get);
        else {
          B mapped;
          try { mapped = mapper(t.value.get); }
          catch (Exception e) {
            f.completeError(e);
            return;
          }
          f.completeSuccess(mapped);
        }
      });
      return f;
    }

    public Future<B> flatMap<B>(Fn<A, Future<B>> mapper) {
      var f = new FutureImpl<B>(debugName);
      onComplete(t => {
        if (t.isError) f.completeError(t.exception.get);
        else {
          Future<B> next;
          try { next = mapper(t.value.get); }
          catch (Exception e) {
            f.completeError(e);
            return;
          }
          // The outer future completes with whatever the inner future gives, success or failure.
          next.onComplete(f.complete);
        }
      });
      return f;
    }

    public Future<A> recover(Fn<Exception, Option<A>> recoverer) {
      var f = new FutureImpl<A>(debugName);
      onComplete(t => {
        if (t.isSuccess) f.complete(t);
        else {
          Option<A> recovered;
          try { recovered = recoverer(t.exception.get); }
          catch (Exception e) {
            f.completeError(e);
            return;
          }
          // A none gives back the original failure t; a some v becomes a success with v.
          f.complete(recovered.fold(() => t, v => new Try<A>(v)));
        }
      });
      return f;
    }

    public override string ToString() { return $"Future[{debugName}]({value})"; }
  }

  public static class Future {
    /// <summary>The action gets the promise that completes the returned future.</summary>
    public static Future<A> a<A>(Act<Promise<A>> action) {
      // The action runs at once with the promise; it can complete it then or keep it to complete
      // later.
      var f = new FutureImpl<A>();
      action(f);
      return f;
    }

    public static Future<A> successful<A>(A value) {
      var f = new FutureImpl<A>();
      f.completeSuccess(value);
      return f;
    }

    /// <summary>
    /// Fails with the made exception when the future has not completed within the given seconds of
    /// game time.
    /// </summary>
    public static Future<A> timeout<A>(Future<A> future, float timeoutSeconds, Fn<Exception> onTimeout) {
      var f = new FutureImpl<A>();
      // The try form is needed because the timeout may already have failed f.
      future.onComplete(t => f.tryComplete(t));
      ASync.WithDelay(timeoutSeconds, () => {
        // When the source completes first, the value is set and the timeout does nothing.
        if (f.value.isEmpty) f.tryCompleteError(onTimeout());
      });
      return f;
    }

    /// <summary>
    /// The first future to succeed wins; the result fails only when every one has failed, with the
    /// last failure.
    /// </summary>
    public static Future<A> firstOfSuccessful<A>(IEnumerable<Future<A>> futures) {
      var list = futures.ToList();
      var f = new FutureImpl<A>();
      // With no futures nothing could ever complete the result, so it fails at once.
      if (list.Count == 0) {
        f.completeError(new ArgumentException("No futures given"));
        return f;
      }
      var failures = 0;
      foreach (var future in list)
        future.onComplete(t => t.voidFold(
          v => f.tryCompleteSuccess(v),
          e => {
            // Each failure counts; with 3 futures, the third failure completes the result with
            // that third exception, unless one has already succeeded.
            if (++failures == list.Count) f.tryCompleteError(e);
          }
        ));
      return f;
    }
  }
}
