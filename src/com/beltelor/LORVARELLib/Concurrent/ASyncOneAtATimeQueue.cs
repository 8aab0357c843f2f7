/*
 * Keeps a queue of parameter and future pairs and a running flag. query enqueues; runNext takes
 * the head, hands its promise to execute, and starts the next pair once that promise completes.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// Runs one query at a time: a query made while another runs waits its turn, in order.
  /// </summary>
  public class ASyncOneAtATimeQueue<Params, Return> {
    readonly string name;
    readonly Act<Params, Promise<Return>> execute;
    readonly Queue<Tpl<Params, FutureImpl<Return>>> queue = new Queue<Tpl<Params, FutureImpl<Return>>>();
    bool running;

    public ASyncOneAtATimeQueue(string name, Act<Params, Promise<Return>> execute) {
      this.name = name;
      this.execute = execute;
    }

    public Future<Return> query(Params p) {
      var f = new FutureImpl<Return>(name);
      queue.Enqueue(F.t(p, f));
      // When nothing runs, the new query starts at once; otherwise the running query's completion
      // starts it.
      if (!running) runNext();
      return f;
    }

    void runNext() {
      if (queue.Count == 0) {
        running = false;
        return;
      }
      running = true;
      var next = queue.Dequeue();
      // The listener is attached before execute, so a promise completed inside execute still
      // starts the next query.
      next._2.onComplete(_ => runNext());
      if (Log.isDebug) Log.rdebug($"{name}: running query {next._1}");
      // A throw fails this query's future, which through the listener moves the queue on; the try
      // form leaves a future that execute already completed as it was.
      try { execute(next._1, next._2); }
      catch (Exception e) { next._2.tryCompleteError(e); }
    }
  }
}
