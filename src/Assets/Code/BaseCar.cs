/*
 * Shared setup for a vehicle built from child Rigidbody2D parts. init merges trigger events from
 * every part into coin and finish streams and switches all parts to continuous collision. It hides
 * child particles, restarts them one frame later, and runs the subclass's updatePhysics twice
 * before play. Subclasses must fill every field their updatePhysics reads before calling
 * base.init, because init invokes it.
 */
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  public class BaseCar : MonoBehaviour {
    public CarSprites carSprites { get; private set; }

    [SerializeField]
    Transform centerOfMass;

    public Rigidbody2D body;
    public Rigidbody2D leftWheel;
    public Rigidbody2D rightWheel;
    public IObservable<Collider2D> finishTrigger, coinTrigger;

    public bool lost { get; protected set; }

    public virtual void updatePhysics (
      bool accelerate, bool goBack = false, float tilt = 0
    ) {}
    
    public virtual void init (bool realPlayer = false) {
      body.centerOfMass = centerOfMass.localPosition;
      var rigidbodies = gameObject.GetComponentsInChildren<Rigidbody2D>();
      // Each child rigidbody gets its own Trigger2D, and the enter streams are merged so a coin or
      // finish touching any part appears on one stream.
      var triggerObss = (
        from b in rigidbodies select b.gameObject.AddComponent<Trigger2D>().triggerEnter
      ).ToArray();
      var triggerEnter = joinObs(triggerObss);
      // A coin must still be active to count, so a coin already deactivated is ignored.
      coinTrigger = triggerEnter.filter(c => c.gameObject.activeSelf && c.CompareTag("coin"));
      finishTrigger = triggerEnter.filter(c => c.CompareTag("finish"));

      foreach (var rigidbody in rigidbodies) {
        rigidbody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
      }
      var particles = GetComponentsInChildren<ParticleSystem>();
      foreach (var particle in particles) {
        particle.enableEmission = false;
        particle.gameObject.SetActive(false);
      }

      // Particles stay inactive for this frame and are activated, re-enabled and played on the
      // next one.
      ASync.NextFrame(this, () => {
        foreach (var particle in particles) {
          particle.gameObject.SetActive(true);
          particle.enableEmission = true;
          particle.Play();
        }
      });

      // In Car, the first call sees accelerate differ from lastState and turns the motors on. The
      // second turns them off at speed 0, leaving lastState false.
      updatePhysics(true);
      updatePhysics(false);
    }

    /// <summary>
    /// Folds join left to right, starting from element 0. A single stream is returned unchanged,
    /// and an empty array throws IndexOutOfRangeException.
    /// </summary>
    public static IObservable<A> joinObs<A> (IObservable<A>[] observables) {
      return observables
        .Skip(1)
        .Aggregate(observables[0], (a, enter) => a.join(enter));
    }

    public void addSprites (CarSprites carSpritesPrefab) {
      carSprites = Instantiate(carSpritesPrefab);
      carSprites.init(this);
    }
  }
}
