using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Each collision of this object, when it starts and while it lasts.</summary>
  public class Collision2DObs : MonoBehaviour {
    readonly Subject<Collision2D> _collisionEnterStay = new Subject<Collision2D>();
    public IObservable<Collision2D> collisionEnterStay { get { return _collisionEnterStay; } }

    void OnCollisionEnter2D(Collision2D c) { _collisionEnterStay.push(c); }
    void OnCollisionStay2D(Collision2D c) { _collisionEnterStay.push(c); }
  }
}
