// Stand-in for Unity's 2D physics (Rigidbody2D, Collider2D, Collision2D, the 2D joints) and its
// ParticleSystem: plain values the host sets, forces the code applies summed for the host to read.
// No simulation, nothing drawn.
namespace UnityEngine {
  public enum CollisionDetectionMode2D { Discrete, Continuous }

  public class Rigidbody2D : Component {
    float _rotation;
    public Vector2 velocity, centerOfMass;
    public float angularVelocity;
    public CollisionDetectionMode2D collisionDetectionMode;

    /// <summary>For the host: the sums of what AddForce(AtPosition) and AddTorque applied.</summary>
    public Vector2 force;
    public float torque;
    /// <summary>For the host: where AddForceAtPosition last pushed.</summary>
    public Vector2 forcePosition;

    /// <summary>Degrees; shown in the transform's eulerAngles.z (0..360).</summary>
    public float rotation {
      get => _rotation;
      set {
        _rotation = value;
        var e = transform.eulerAngles;
        transform.eulerAngles = new Vector3(e.x, e.y, value);
      }
    }

    public void AddForce(Vector2 f) { force += f; }
    public void AddTorque(float t) { torque += t; }

    public void AddForceAtPosition(Vector2 f, Vector2 position) {
      force += f;
      forcePosition = position;
    }

    public void MoveRotation(float angle) { rotation = angle; }
  }

  public class Collider2D : Behaviour {}

  /// <summary>What a collision message carries; the host makes it.</summary>
  public class Collision2D {
    public Collider2D collider;
    public Vector2 relativeVelocity;
    public GameObject gameObject => collider.gameObject;
  }

  public struct JointMotor2D {
    public float motorSpeed, maxMotorTorque;
  }

  public class Joint2D : Behaviour {
    public JointMotor2D motor;
    public bool useMotor;
    /// <summary>Set by the host, as the simulation would.</summary>
    public float jointSpeed;
  }

  public class HingeJoint2D : Joint2D {}

  public class WheelJoint2D : Joint2D {
    public float jointTranslation;
  }

  public class SliderJoint2D : Joint2D {
    public float jointTranslation;
  }

  public class ParticleSystem : Component {
    public bool enableEmission = true;
    public float emissionRate = 10;
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
  }
}
