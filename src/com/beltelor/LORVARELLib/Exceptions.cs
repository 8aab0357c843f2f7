/*
 * Two exceptions: one for states the code treats as unreachable, and one that keeps the failed WWW
 * and takes its error text as its message.
 */
using System;
using UnityEngine;

namespace com.beltelor.LORVARELLib {
  class IllegalStateException : Exception {
    public IllegalStateException() : base("How did I get here?") {}
    public IllegalStateException(string message) : base(message) {}
  }

  public class WWWException : Exception {
    public readonly WWW www;
    public WWWException(WWW www) : base(www.error) { this.www = www; }
  }
}
