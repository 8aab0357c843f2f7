using System;
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>A one-to-one map, read by key or by value. A duplicate key or value is refused.</summary>
  public class BiMap<A, B> : IEnumerable<KeyValuePair<A, B>> {
    readonly Dictionary<A, B> forward;
    readonly Dictionary<B, A> backward;

    public BiMap() : this(new Dictionary<A, B>(), new Dictionary<B, A>()) {}

    BiMap(Dictionary<A, B> forward, Dictionary<B, A> backward) {
      this.forward = forward;
      this.backward = backward;
    }

    /// <summary>The same pairs, read by value; both views share one store.</summary>
    public BiMap<B, A> reverse { get { return new BiMap<B, A>(backward, forward); } }

    public B this[A key] { get { return forward[key]; } }

    public void Add(A key, B value) {
      if (forward.ContainsKey(key)) throw new ArgumentException($"Duplicate key '{key}' in BiMap");
      if (backward.ContainsKey(value)) throw new ArgumentException($"Duplicate value '{value}' in BiMap");
      forward.Add(key, value);
      backward.Add(value, key);
    }

    public IEnumerator<KeyValuePair<A, B>> GetEnumerator() { return forward.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }
}
