using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Whether any collider stays in this object's triggers.</summary>
  public class Trigger2DStay : MonoBehaviour {
    readonly HashSet<Collider2D> inside = new HashSet<Collider2D>();

    public bool triggerActive { get { return inside.Count > 0; } }

    void OnTriggerStay2D(Collider2D other) { inside.Add(other); }
    void OnTriggerExit2D(Collider2D other) { inside.Remove(other); }
  }
}
