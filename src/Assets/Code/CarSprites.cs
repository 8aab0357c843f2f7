using UnityEngine;

namespace Assets.Code {
  /// <summary>A car's looks, kept apart from its physics; each part rides on its body.</summary>
  public class CarSprites : MonoBehaviour {
    [SerializeField] Transform body, leftWheel, rightWheel;

    public void init(BaseCar car) {
      transform.SetParent(car.transform, false);
      attach(body, car.body);
      attach(leftWheel, car.leftWheel);
      attach(rightWheel, car.rightWheel);
    }

    static void attach(Transform sprite, Rigidbody2D part) {
      if (sprite != null && part != null) sprite.SetParent(part.transform, false);
    }
  }
}
