/*
 * Controls a wheeled body. init collects motorised wheel, hinge and slider joints and subscribes
 * to wheel collision streams that stamp contact times. Each updatePhysics call derives a speed
 * factor from top-speed, slow-start and front-wheel rules, writes it into the joint motors, pushes
 * the body right, and sets lost once the car stays flipped without wheel contact or movement.
 * Motorcycle mode adds mud particles and, for the real player, forwards collision forces.
 */
using System;
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code {
  class Car : BaseCar {
    [SerializeField]
    float wheelSpeed = 1500, wheelForce = 50;
    [SerializeField]
    float forceRight = 100;
    [SerializeField]
    float rotationForce = 0;
    [SerializeField]
    float maxSpeed = 20;
    [SerializeField]
    bool smoothMaxSpeed = false;
    [SerializeField]
    float smoothMaxSpeedWindow = 5;

    /// <summary>
    /// Receives values from MotorcycleCollision2DForce on every rigidbody, but only for a
    /// real-player motorcycle.
    /// </summary>
    [NonSerialized]
    public Subject<float> collisionForcesWithTerrain = new Subject<float>();

    [SerializeField]
    float cantMoveDelaySeconds = 4;
    [SerializeField]
    float movingVelocityThreshold = 3;

    [SerializeField]
    bool isMotorcycle = false;

    [SerializeField]
    bool smoothSpeedup = false;
    [SerializeField]
    float smoothSpeedupThreshold = 0;
    [SerializeField]
    float smoothSpeedupRatio = 0.1f;

    [SerializeField]
    bool disableMotorOnHighSpeed = false;

    [SerializeField]
    bool lowerSpeedWhenFrontWheelNotTouching = false;
    [SerializeField]
    float lowerSpeedDelay = 0.1f;
    [SerializeField]
    float lowerSpeedAngularVelocityThreshold = 20;
    [SerializeField]
    float lowerSpeedRatio = 0.5f;

    WheelJoint2D[] wheelJoints;
    HingeJoint2D[] hingeJoints;
    SliderJoint2D[] sliders;
    Rigidbody2D[] wheels;
    HingeJoint2D leftWheelJoint;

    /// <summary>
    /// The accelerate value from the previous call, used to skip motor rewrites when nothing
    /// toggled.
    /// </summary>
    bool lastState;

    [NonSerialized]
    public float lastWheelCollision;
    float lastWheelLeftCollision;
    bool flippedOver;
    float lastMoveTime;

    bool doMud;
    ParticleSystem mudParticles;

    public override void updatePhysics (
      bool accelerate, bool goBack, float tilt
    ) {
      var magnitude = body.velocity.magnitude;
      var rightVelocity = Vector3.Dot(
        body.transform.right.normalized, body.velocity
      );
      var angularVelocity = body.angularVelocity;
      
      // Moving left at any speed never cuts the throttle here.
      if (body.velocity.x > 0 && magnitude > maxSpeed) accelerate = false;

      var smoothness = 1f;
      var lowerSpeedMod = 1f;
      if (accelerate && smoothMaxSpeed) {
        var maxSpeedStart = maxSpeed - smoothMaxSpeedWindow;
        if (magnitude > maxSpeedStart) {
          smoothness = Mathf.Lerp(1, 0, (magnitude - maxSpeedStart) / smoothMaxSpeedWindow);
        }
      }
      if (accelerate && smoothSpeedup) {
        // With threshold 10 and ratio 0.1, a forward speed of 5 gives Lerp(0.1, 1, 0.5) = 0.55,
        // and reversing clamps to 0.1. The smaller of this and the top-speed factor wins.
        if (rightVelocity < smoothSpeedupThreshold) {
          smoothness = Math.Min(
            smoothness, Mathf.Lerp(
              smoothSpeedupRatio, 1, rightVelocity / smoothSpeedupThreshold
            )
          );
        }
      }

      if (lowerSpeedWhenFrontWheelNotTouching) {
        // Applies when the left wheel has had no contact for lowerSpeedDelay and the body turns
        // counterclockwise faster than the threshold.
        if (Time.time - lastWheelLeftCollision > lowerSpeedDelay &&
            angularVelocity > lowerSpeedAngularVelocityThreshold) {
          lowerSpeedMod = Math.Min(lowerSpeedMod, lowerSpeedRatio);
        }
      }

      // Wheel joints get the negative value and hinges its negation. For example, 1500 × 0.5 × 0.5
      // gives −375 and 375.
      var finalWheelSpeed = accelerate ? -wheelSpeed * smoothness * lowerSpeedMod : 0;

      // Without these three flags, motors are rewritten only on the call where accelerate toggles.
      if (lastState != accelerate || smoothMaxSpeed || smoothSpeedup || disableMotorOnHighSpeed) {
        for (var i = 0; i < wheelJoints.Length; i++) {
          var j = wheelJoints[i];
          // JointMotor2D is a struct, so it is copied, edited and assigned back; editing j.motor
          // in place would not compile.
          var motor = j.motor;
          motor.motorSpeed = finalWheelSpeed;
          motor.maxMotorTorque = wheelForce;
          j.motor = motor;

          var use = accelerate;
          // The motor is left off when the joint already turns past its target in the motor's
          // direction, e.g. −400 < −375.
          if (disableMotorOnHighSpeed && j.jointSpeed < finalWheelSpeed) {
            use = false;
          }
          j.useMotor = use;
        }

        for (var i = 0; i < hingeJoints.Length; i++) {
          var j = hingeJoints[i];
          var motor = j.motor;
          motor.motorSpeed = -finalWheelSpeed;
          motor.maxMotorTorque = wheelForce;
          j.motor = motor;

          var use = accelerate;
          if (disableMotorOnHighSpeed && j.jointSpeed > -finalWheelSpeed) {
            use = false;
          }
          j.useMotor = use;
        }
      }

      for (var i = 0; i < sliders.Length; i++) {
        var j = sliders[i];
        var motor = j.motor;
        motor.maxMotorTorque = 100;
        motor.motorSpeed = j.jointTranslation * 100;
        j.motor = motor;
        // useMotor is cleared on every call, so the sliders picked at init run unpowered after the
        // first step.
        j.useMotor = false;
      }

      var rot = body.transform.eulerAngles.z;
      if (!isMotorcycle) {
        flippedOver = rot >= 90 && rot <= 270;  
      }
      else {
        // Motorcycles count as flipped only between 100 and 240 degrees.
        flippedOver = rot >= 100 && rot <= 240;
      }

      if (accelerate) {
        if (!flippedOver) {
          body.AddForce(new Vector2(forceRight * smoothness, 0));
          if (!Mathf.Approximately(rotationForce, 0) &&
              Math.Sign(rotationForce) != Math.Sign(angularVelocity)) {
            body.AddTorque(rotationForce);
          }
        }
      }

      if (body.velocity.magnitude >= movingVelocityThreshold) {
        lastMoveTime = Time.time;
      }

      if (flippedOver &&
          Time.time - Math.Max(lastWheelCollision, lastMoveTime) > cantMoveDelaySeconds) {
        lost = true;
      }

      if (isMotorcycle && mudParticles != null) {
        // doMud is set by left-wheel contact with layer 18 and consumed here. A jointSpeed of 500
        // gives an emission rate of 100.
        mudParticles.enableEmission = doMud;
        mudParticles.emissionRate = Mathf.Abs(leftWheelJoint.jointSpeed) / 5;
        doMud = false;
      }

      lastState = accelerate;
    }

    public override void init (bool realPlayer = false) {
      // The arrays must be filled before base.init, which calls updatePhysics.
      wheelJoints = gameObject.GetComponentsInChildren<WheelJoint2D>().Where(c => c.useMotor).ToArray();
      hingeJoints = gameObject.GetComponentsInChildren<HingeJoint2D>().Where(
        c => c.useMotor && c.gameObject.name.Contains("wheel")
      ).ToArray();

      foreach (var hingeJoint2D in hingeJoints) {
        var s = hingeJoint2D.gameObject.name.ToLower();
        if (s.Contains("left")) {
          leftWheelJoint = hingeJoint2D;
        }
      }

      sliders = gameObject.GetComponentsInChildren<SliderJoint2D>().Where(c => c.useMotor).ToArray();

      var rigidbodies = gameObject.GetComponentsInChildren<Rigidbody2D>();
      wheels = rigidbodies.Where(
        b => b.gameObject.layer == 8 || b.gameObject.layer == 17).ToArray();

      var onCollisionEntered2DObs = (
        from c in wheels select c.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
      ).ToArray();

      var obsAll = joinObs(onCollisionEntered2DObs);
      if (lowerSpeedWhenFrontWheelNotTouching) {
        // Requires a hinge whose name contains "left"; otherwise leftWheelJoint is null here.
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>()
          .collisionEnterStay.subscribe(c => lastWheelLeftCollision = Time.time);
      }

      if (isMotorcycle) {
        mudParticles = gameObject.getComponentInChildren<ParticleSystem>(true);
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>()
          .collisionEnterStay.subscribe(c => {
            if (c.gameObject.layer == 18) doMud = true;
          });

        if (realPlayer) {
          foreach (var rigidbody in rigidbodies) {
            rigidbody.gameObject.EnsureComponent<MotorcycleCollision2DForce>()
              .collisionForce.subscribe(collisionForcesWithTerrain.push);
          }
        }
      }

      lastWheelCollision = Time.time;
      obsAll.subscribe(c => lastWheelCollision = Time.time);

      base.init(realPlayer);
    }
  }
}
