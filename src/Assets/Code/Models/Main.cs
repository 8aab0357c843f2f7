using System;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Models {
  /// <summary>The game's main scene: its worlds, the selected one, and a test mode for a level opened alone.</summary>
  public class Main : MonoBehaviour {
    /// <summary>Runs once when Main starts, then is cleared.</summary>
    public static Action onLoad;

    public WorldModel[] worlds { get; private set; }
    /// <summary>The first of the scene's worlds until another is picked.</summary>
    public IRxRef<WorldModel> selectedWorld { get; private set; }

    Option<BaseCar> testCar;

    void Awake() {
      worlds = FindObjectOfType<DataForGameType>().worlds
        .Select((binding, i) => new WorldModel(binding, i)).ToArray();
      selectedWorld = RxRef.a(worlds[0]);
    }

    void Start() {
      if (!LORVARELGame.initialized) LORVARELGame.setup(F.none<BatchCfg>());

      if (onLoad != null) {
        onLoad();
        onLoad = null;
      }
    }

    /// <summary>Drives the level's car from input until it is lost or finishes.</summary>
    public void testMode() {
      var car = FindObjectOfType<BaseCar>();
      car.init(realPlayer: true);
      car.coinTrigger.subscribe(c => c.gameObject.SetActive(false));
      car.finishTrigger.subscribe(c => {
        if (testCar.isEmpty) return;
        testCar = F.none<BaseCar>();
        if (Log.isInfo) Log.info("Finish: " + car.name);
      });
      testCar = F.some(car);
    }

    void FixedUpdate() {
      testCar.each(car => {
        if (car == null || car.lost) testCar = F.none<BaseCar>();
        else car.updatePhysics(Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space));
      });
    }
  }
}
