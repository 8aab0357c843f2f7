using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Threads;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Xunit;

namespace Tests.Lib {
  public class RuntimeTest {
    public RuntimeTest() { Player.reset(); }

    [Fact]
    public void fpsPublishesMeanRateScaledByTimeScale() {
      Time.timeScale = 0.5f;
      var published = new List<float>();
      FPS.fps.subscribe(published.Add);
      Player.runFor(0.5f);
      Assert.Equal(60f, FPS.fps.value, 1);
      Assert.Equal(2, published.Count);
      Time.timeScale = 0;
      Player.frames(3);
      Time.timeScale = 0.5f;
      Player.runFor(0.5f);
      Assert.Equal(60f, FPS.fps.value, 1);
    }

    [Fact]
    public void timeoutFailsOnlyWhenTimeRunsOut() {
      var slow = new FutureImpl<int>();
      var fast = new FutureImpl<int>();
      var timeouts = 0;
      var slowT = Future.timeout(slow, 1, () => { timeouts++; return new TimeoutException(); });
      var fastT = Future.timeout(fast, 1, () => { timeouts++; return new TimeoutException(); });
      fast.completeSuccess(3);
      Player.runFor(1.1f);
      Assert.IsType<TimeoutException>(slowT.value.get.exception.get);
      Assert.Equal(F.some(3), fastT.pureValue);
      Assert.Equal(1, timeouts);
    }

    [Fact]
    public void firstOfSuccessfulAndRecover() {
      var a = new FutureImpl<int>();
      var b = new FutureImpl<int>();
      var first = Future.firstOfSuccessful(new Future<int>[] { a, b });
      a.completeError(new Exception("a"));
      Assert.True(first.value.isEmpty);
      b.completeSuccess(2);
      Assert.Equal(F.some(2), first.pureValue);

      var x = new FutureImpl<int>();
      var y = new FutureImpl<int>();
      var allFail = Future.firstOfSuccessful(new Future<int>[] { x, y });
      x.completeError(new Exception("x"));
      y.completeError(new Exception("y"));
      Assert.Equal("y", allFail.value.get.exception.get.Message);
      Assert.Equal(F.some(5), allFail.recover(e => F.some(5)).pureValue);
      Assert.Equal("y", allFail.recover(e => F.none<int>()).value.get.exception.get.Message);
    }

    [Fact]
    public void oneAtATimeQueueRunsInOrder() {
      var started = new List<string>();
      var promises = new List<Promise<string>>();
      var queue = new ASyncOneAtATimeQueue<string, string>("q", (p, promise) => {
        started.Add(p);
        promises.Add(promise);
      });
      var f1 = queue.query("1");
      var f2 = queue.query("2");
      Assert.Equal(new[] { "1" }, started);
      promises[0].completeSuccess("one");
      Assert.Equal(new[] { "1", "2" }, started);
      promises[1].completeSuccess("two");
      Assert.Equal(F.some("one"), f1.pureValue);
      Assert.Equal(F.some("two"), f2.pureValue);
    }

    [Fact]
    public void rxRefGivesCurrentThenChanges() {
      var rx = RxRef.a(1);
      var seen = new List<int>();
      var sub = rx.subscribe(seen.Add);
      rx.value = 2;
      rx.value = 2;
      sub.unsubscribe();
      rx.value = 3;
      Assert.Equal(new[] { 1, 2 }, seen);
    }

    [Fact]
    public void nextFrameAndWithDelayRunOnTheirFrame() {
      int nextFrameAt = -1, delayedAt = -1;
      Player.frame();
      ASync.NextFrame(new GameObject().AddComponent<Assets.Code.Utils.Trigger2D>(), () => nextFrameAt = Time.frameCount);
      ASync.WithDelay(0.5f, () => delayedAt = Time.frameCount);
      Player.runFor(1);
      Assert.Equal(2, nextFrameAt);
      Assert.Equal(31, delayedAt);
    }

    [Fact]
    public void onMainThreadRunsOnNextFrame() {
      OnMainThread.init();
      var ranAt = -1;
      Task.Run(() => OnMainThread.run(() => ranAt = Time.frameCount)).Wait();
      Assert.Equal(-1, ranAt);
      Player.frame();
      Assert.Equal(1, ranAt);
    }
  }
}
