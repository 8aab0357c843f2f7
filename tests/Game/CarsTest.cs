using System;
using Assets.Code;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

namespace Tests.Game {
  static class Build {
    public static GameObject part(GameObject parent, string name) {
      var go = new GameObject(name);
      go.transform.SetParent(parent.transform);
      return go;
    }

    public static Collider2D collider(string tag) => new GameObject(tag) { tag = tag }.AddComponent<Collider2D>();

    /// <summary>A car with a body, a left wheel on a motor hinge and dust particles, set up as its prefab would be.</summary>
    public static T car<T>(bool init = true, Action<T> setup = null) where T : BaseCar {
      T car = null;
      Player.build(() => {
        var go = new GameObject("car");
        car = go.AddComponent<T>();
        car.body = part(go, "body").AddComponent<Rigidbody2D>();
        var wheel = part(go, "leftwheel");
        wheel.layer = 8;
        car.leftWheel = wheel.AddComponent<Rigidbody2D>();
        wheel.AddComponent<HingeJoint2D>().useMotor = true;
        part(go, "dust").AddComponent<ParticleSystem>();
        Player.setField(car, "centerOfMass", car.body.transform);
        setup?.Invoke(car);
      });
      if (init) {
        car.init();
        car.body.force = Vector2.zero;
      }
      return car;
    }
  }

  /// <summary>Runs the car's init from a component's Start, as Main's test mode does.</summary>
  class InitOnStart : MonoBehaviour {
    public BaseCar car;
    void Start() { car.init(); }
  }

  public class CarsTest {
    public CarsTest() { Player.reset(); }

    [Fact]
    public void carSpeedRules() {
      var car = Build.car<Car>();
      var hinge = car.GetComponentInChildren<HingeJoint2D>();
      car.body.velocity = new Vector2(21, 0);
      car.updatePhysics(true, false, 0);
      Assert.Equal(Vector2.zero, car.body.force);
      Assert.False(hinge.useMotor);

      car.body.velocity = new Vector2(-21, 0);
      car.updatePhysics(true, false, 0);
      Assert.Equal(new Vector2(100, 0), car.body.force);
      Assert.Equal(1500, hinge.motor.motorSpeed);

      Player.setField(car, "smoothMaxSpeed", true);
      car.body.force = Vector2.zero;
      car.body.velocity = new Vector2(17.5f, 0);
      car.updatePhysics(true, false, 0);
      Assert.Equal(new Vector2(50, 0), car.body.force);
      Assert.Equal(750, hinge.motor.motorSpeed);
    }

    [Fact]
    public void flippedAndStuckIsLost() {
      var car = Build.car<Car>();
      var moto = Build.car<Car>(setup: c => Player.setField(c, "isMotorcycle", true));
      car.body.rotation = moto.body.rotation = 95;
      Player.runFor(3.5f);
      Player.message(car.leftWheel.GetComponent<Collision2DObs>(), "OnCollisionStay2D",
        new Collision2D { collider = Build.collider("ground") });
      Player.runFor(3.9f);
      car.updatePhysics(false, false, 0);
      Assert.False(car.lost);

      Player.runFor(0.2f);
      car.updatePhysics(false, false, 0);
      moto.updatePhysics(false, false, 0);
      Assert.True(car.lost);
      Assert.False(moto.lost);
      moto.body.rotation = 180;
      moto.updatePhysics(false, false, 0);
      Assert.True(moto.lost);
    }

    [Fact]
    public void ponyCarUsesItsOwnFields() {
      var pony = Build.car<PonyCar>(setup: c => Player.setField(c, "maxSpeed", 10f));
      pony.body.velocity = new Vector2(15, 0);
      pony.updatePhysics(true, false, 0);
      Assert.Equal(Vector2.zero, pony.body.force);
    }

    [Fact]
    public void boatThrustsInWaterAndIsRighted() {
      var boat = Build.car<BoatCar>(setup: b => {
        var motor = Build.part(b.gameObject, "motor");
        Player.setField(b, "motorTrigger", motor.AddComponent<Trigger2DStay>());
        Player.setField(b, "motorParticles", b.GetComponentInChildren<ParticleSystem>());
        Player.setField(b, "particlesParent", motor.transform);
        Player.setField(b, "forceRight", 0f);
      });
      var trigger = boat.GetComponentInChildren<Trigger2DStay>();
      var particles = boat.GetComponentInChildren<ParticleSystem>(true);
      var water = Build.collider("water");
      boat.updatePhysics(true);
      Assert.Equal(Vector2.zero, boat.body.force);
      Player.message(trigger, "OnTriggerStay2D", water);
      boat.updatePhysics(true);
      Assert.Equal(new Vector2(100, 0), boat.body.force);
      Assert.True(particles.enableEmission);
      Player.message(trigger, "OnTriggerExit2D", water);
      boat.updatePhysics(true);
      Assert.Equal(new Vector2(100, 0), boat.body.force);
      Assert.False(particles.enableEmission);

      boat.body.rotation = 180;
      Player.runFor(3.9f);
      boat.updatePhysics(false);
      Player.frame();
      Assert.Equal(180, boat.body.rotation);
      Player.runFor(0.2f);
      boat.updatePhysics(false);
      Player.runFor(0.5f);
      Assert.InRange(boat.body.rotation, 85, 95);
      Player.runFor(0.6f);
      Assert.Equal(0, boat.body.rotation);
      Assert.Equal(0, boat.body.transform.eulerAngles.z, 3);
    }

    [Fact]
    public void coinOnceAndParticlesNextFrame() {
      var car = Build.car<Car>(init: false);
      car.gameObject.AddComponent<InitOnStart>().car = car;
      var dust = car.GetComponentInChildren<ParticleSystem>(true);
      Player.frame();
      Assert.False(dust.gameObject.activeSelf || dust.enableEmission);
      Player.frame();
      Assert.True(dust.gameObject.activeSelf && dust.enableEmission && dust.isPlaying);

      var coins = 0;
      car.coinTrigger.subscribe(c => {
        coins++;
        c.gameObject.SetActive(false);
      });
      var coin = Build.collider("coin");
      Player.message(car.body.GetComponent<Trigger2D>(), "OnTriggerEnter2D", coin);
      Player.message(car.leftWheel.GetComponent<Trigger2D>(), "OnTriggerEnter2D", coin);
      Assert.Equal(1, coins);
    }
  }
}
