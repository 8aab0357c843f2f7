/*
 * Drives a boat-like body on each physics step. While the motor trigger reports active, it pushes
 * at that trigger's position along the trigger's right axis, adds a flat rightward force, and
 * damps both near maxSpeed. It also keeps the particle parent level. If the body stays flipped
 * past cantMoveDelaySeconds since it was last upright or moving, the body is tweened back to
 * rotation 0.
 */
using Assets.Code.Utils;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code {
  class BoatCar : BaseCar {
    [SerializeField]
    Trigger2DStay motorTrigger;
    [SerializeField]
    float forceRight = 100;
    [SerializeField]
    float motorForce = 100;
    [SerializeField]
    float maxSpeed = 20;
    [SerializeField]
    bool smoothMaxSpeed = false;
    [SerializeField]
    float smoothMaxSpeedWindow = 5;
    [SerializeField]
    float rotationThreshold = 80;

    [SerializeField]
    float cantMoveDelaySeconds = 4;
    [SerializeField]
    float movingVelocityThreshold = 5;

    [SerializeField]
    ParticleSystem motorParticles;
    [SerializeField]
    Transform particlesParent;
    bool flippedOver;
    float lastMoveTime;
    float lastOK;

    public override void updatePhysics (
      bool accelerate, bool backwards = false, float tilt = 0
    ) {
      var magnitude = body.velocity.magnitude;
      // Only rightward motion above maxSpeed cuts the throttle, so a body moving left is never
      // limited here.
      if (body.velocity.x > 0 && magnitude > maxSpeed) accelerate = false;

      var smoothness = 1f;
      if (accelerate && smoothMaxSpeed) {
        var maxSpeedStart = maxSpeed - smoothMaxSpeedWindow;
        if (magnitude > maxSpeedStart) {
          // With maxSpeed 20 and window 5, thrust starts fading at 15. A speed of 17.5 gives
          // smoothness 0.5, and Lerp clamps anything at 20 or more to 0.
          smoothness = Mathf.Lerp(1, 0, (magnitude - maxSpeedStart) / smoothMaxSpeedWindow);
        }
      }

      var rot = body.transform.eulerAngles.z;
      // eulerAngles.z lies in [0,360), so 180 counts as flipped and 300 (tilted 60 degrees the
      // other way) does not.
      flippedOver = rot >= 90 && rot <= 270;

      if (accelerate && motorTrigger.triggerActive && !flippedOver) {
        var direction = ((Vector2) motorTrigger.transform.TransformDirection(Vector3.right)).normalized;
        body.AddForceAtPosition(
          direction * (motorForce * smoothness), motorTrigger.transform.position
        );

        motorParticles.enableEmission = true;
      }
      else {
        motorParticles.enableEmission = false;
      }

      var q = particlesParent.eulerAngles;
      q.z = 0;
      // Zeroing z every step keeps the particles upright whatever the hull's tilt.
      particlesParent.eulerAngles = q;

      // A fast spin blocks the flat push but not the motor force above.
      var rotationTooBig = Mathf.Abs(body.angularVelocity) > rotationThreshold;
      if (accelerate && !flippedOver && !rotationTooBig) {
        body.AddForce(new Vector2(forceRight * smoothness, 0));
      }

      if (body.velocity.magnitude >= movingVelocityThreshold) {
        lastMoveTime = Time.time;
      }

      if (!flippedOver) {
        lastOK = Time.time;
      }
      else {
        var maxTime = Mathf.Max(lastOK, lastMoveTime);
        // Suppose the body flips at time 10 with no movement and the delay is 4. The tween starts
        // after 14, and resetting lastOK means a second attempt waits another 4 seconds.
        if (Time.time - maxTime > cantMoveDelaySeconds) {
          lastOK = Time.time;
          DOTween.To(
            () => body.rotation % 360,
            x => body.MoveRotation(x),
            0, 1
          );
        }
      }
    }

    public override void init (bool realPlayer = false) {
      // Set before base.init, because base.init runs updatePhysics, which compares against lastOK.
      lastOK = Time.time;
      base.init(realPlayer);
    }
  }
}
