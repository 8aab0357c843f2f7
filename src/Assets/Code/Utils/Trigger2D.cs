using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Each collider entering this object's triggers.</summary>
  public class Trigger2D : MonoBehaviour {
    readonly Subject<Collider2D> _triggerEnter = new Subject<Collider2D>();
    public IObservable<Collider2D> triggerEnter { get { return _triggerEnter; } }

    void OnTriggerEnter2D(Collider2D other) { _triggerEnter.push(other); }
  }
}
