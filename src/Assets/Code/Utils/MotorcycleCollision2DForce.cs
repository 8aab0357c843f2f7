using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>The force of each hit this object takes: the speed at which the two bodies met.</summary>
  public class MotorcycleCollision2DForce : MonoBehaviour {
    readonly Subject<float> _collisionForce = new Subject<float>();
    public IObservable<float> collisionForce { get { return _collisionForce; } }

    void OnCollisionEnter2D(Collision2D c) { _collisionForce.push(c.relativeVelocity.magnitude); }
  }
}
