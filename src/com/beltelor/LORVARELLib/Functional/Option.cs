using System;
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class Option {
    public static Option<B> map<A, B>(Option<A> opt, Fn<A, B> f) { return opt.map(f); }
    public static A getOrElse<A>(Option<A> opt, A orElse) { return opt.getOrElse(orElse); }
  }

  /// <summary>A value or none; the default value is none.</summary>
  public struct Option<A> : IEnumerable<A>, IEquatable<Option<A>> {
    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public bool isDefined { get { return isSome; } }
    public bool isEmpty { get { return !isSome; } }

    public A get {
      get {
        if (!isSome) throw new InvalidOperationException("#get on none!");
        return value;
      }
    }

    public Option<B> map<B>(Fn<A, B> f) { return isSome ? new Option<B>(f(value)) : new Option<B>(); }
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) { return isSome ? f(value) : new Option<B>(); }
    public Option<A> filter(Fn<A, bool> predicate) { return isSome && predicate(value) ? this : new Option<A>(); }

    public B fold<B>(B ifEmpty, Fn<A, B> ifSome) { return isSome ? ifSome(value) : ifEmpty; }
    public B fold<B>(Fn<B> ifEmpty, Fn<A, B> ifSome) { return isSome ? ifSome(value) : ifEmpty(); }

    public A getOrElse(A orElse) { return isSome ? value : orElse; }
    public A getOrElse(Fn<A> orElse) { return isSome ? value : orElse(); }

    public void each(Act<A> f) { if (isSome) f(value); }

    public Option<A> tap(Act<A> f) {
      each(f);
      return this;
    }

    public A orNull() { return isSome ? value : default(A); }

    public IEnumerator<A> GetEnumerator() { if (isSome) yield return value; }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    public bool Equals(Option<A> other) {
      return isSome == other.isSome && (!isSome || EqualityComparer<A>.Default.Equals(value, other.value));
    }
    public override bool Equals(object obj) { return obj is Option<A> && Equals((Option<A>) obj); }
    public override int GetHashCode() { return isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0; }

    public override string ToString() { return isSome ? "Some(" + value + ")" : "None"; }
  }
}
