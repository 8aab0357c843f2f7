// The host example: it plays the Unity player for the game. It builds what the scenes hold (scenes
// are not written), feeds input, moves the car's body by the forces the game applies (the player
// stand-in has no physics), ticks frames in real time, and starts the game by opening a level.
using System;
using System.Threading;
using Assets.Code;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using UnityEngine;
using UnityEngine.UI;

static class Program {
  static BaseCar car;
  static Collider2D coin;
  static Ferr2DT_PathTerrain ground;

  static void say(string what) { Console.WriteLine($"[host t={Time.time:F1}] {what}"); }

  static GameObject part(GameObject parent, string name, int layer = 0) {
    var go = new GameObject(name) { layer = layer };
    go.transform.SetParent(parent.transform, false);
    return go;
  }

  static Collider2D thing(string tag, float x) {
    var go = new GameObject(tag) { tag = tag };
    go.transform.position = new Vector3(x, 0, 0);
    return go.AddComponent<Collider2D>();
  }

  static Ferr2DT_PathTerrain terrain(string name, int layer, Quaternion rotation) {
    var t = new GameObject(name) { layer = layer }.AddComponent<Ferr2DT_PathTerrain>();
    t.transform.localRotation = rotation;
    return t;
  }

  static void buildLevel(string kind) {
    new GameObject("level").AddComponent<Level>();
    ground = terrain("ground", 0, Quaternion.identity);
    terrain("hill", 18, Quaternion.Euler(15, 0, 10));
    coin = thing("coin", 5);
    thing("finish", 500);

    var go = new GameObject(kind);
    car = kind == "boat" ? go.AddComponent<BoatCar>() : kind == "pony" ? go.AddComponent<PonyCar>() : (BaseCar) go.AddComponent<Car>();
    car.body = part(go, "body").AddComponent<Rigidbody2D>();
    Player.setField(car, "centerOfMass", car.body.transform);
    if (kind == "boat") {
      var motor = part(go, "motor").AddComponent<Trigger2DStay>();
      Player.setField(car, "motorTrigger", motor);
      Player.setField(car, "motorParticles", part(go, "foam").AddComponent<ParticleSystem>());
      Player.setField(car, "particlesParent", part(go, "particles").transform);
      return;
    }
    if (kind == "motorcycle") Player.setField(car, "isMotorcycle", true);
    part(go, "dust").AddComponent<ParticleSystem>();
    car.leftWheel = part(go, "leftwheel", 8).AddComponent<Rigidbody2D>();
    car.rightWheel = part(go, "rightwheel", 8).AddComponent<Rigidbody2D>();
    car.leftWheel.gameObject.AddComponent<HingeJoint2D>().useMotor = true;
    car.rightWheel.gameObject.AddComponent<HingeJoint2D>().useMotor = true;
  }

  static Ferr2DT_TerrainMaterial material(string name) { return new Ferr2DT_TerrainMaterial { name = name }; }

  static void buildMain() {
    new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
    var main = new GameObject("main");
    main.AddComponent<DataForGameType>().worlds = new[] {
      new WorldBinding { terrain = material("grass"), levelButtonImage = new Sprite(), lockIcon = new Sprite() },
      new WorldBinding { terrain = material("snow"), levelButtonImage = new Sprite(), lockIcon = new Sprite() }
    };
    main.AddComponent<Main>();
    Player.setField(new GameObject("background").AddComponent<Empty>(), "path", new GameObject("path").AddComponent<Ferr2DT_PathTerrain>());
    for (var i = 1; i <= 2; i++) {
      var button = new GameObject("level button " + i).AddComponent<LevelButton>();
      Player.setField(button, "label", part(button.gameObject, "label").AddComponent<Text>());
      Player.setField(button, "lockImage", part(button.gameObject, "lock").AddComponent<Image>());
      Player.setField(button, "background", button.gameObject.AddComponent<Image>());
    }
    var giftiz = new GameObject("giftiz").AddComponent<GiftizButton>();
    giftiz.image = giftiz.gameObject.AddComponent<Image>();
    giftiz.button = giftiz.gameObject.AddComponent<com.beltelor.LORVARELLib.Components.UIClickForwarder>();
  }

  static void Main(string[] args) {
    var kind = args.Length > 0 ? args[0] : "car";
    Application.platform = RuntimePlatform.Android;
    Player.registerScene("Level", () => buildLevel(kind));
    Player.registerScene("Main", buildMain);
    say($"opening a level with a {kind}");
    Player.loadScene("Level");
    Input.setMouseButton(0, true);

    var flipped = false;
    bool bannerAsked = false, interstitialAsked = false, rewardedAsked = false, purchaseAsked = false, offerwallAsked = false;
    while (Time.time < 14) {
      var second = (int) Time.time;
      Player.frame();
      Thread.Sleep(15);
      if (Time.frameCount == 1) say($"the ground terrain is on layer {ground.gameObject.layer}");
      if (kind == "boat" && !flipped) Player.message(car.GetComponentInChildren<Trigger2DStay>(), "OnTriggerStay2D", coin);
      if (!flipped) {
        car.body.velocity += car.body.force * Time.deltaTime;
        car.body.transform.position += (Vector3) (car.body.velocity * Time.deltaTime);
      }
      car.body.force = Vector2.zero;
      if ((int) Time.time != second) {
        var p = car.body.transform.position;
        say($"car x={p.x:F1} speed={car.body.velocity.magnitude:F1} rotation={car.body.rotation:F0} lost={car.lost}");
      }

      if (second == 1 && coin.gameObject.activeSelf) {
        Player.message(car.body.GetComponent<Trigger2D>(), "OnTriggerEnter2D", coin);
        say($"touched a coin; still active: {coin.gameObject.activeSelf}");
      }
      var main = UnityEngine.Object.FindObjectOfType<Main>();
      if (second == 2 && main.selectedWorld.value == main.worlds[0]) {
        main.selectedWorld.value = main.worlds[1];
        var background = (Ferr2DT_PathTerrain) Player.getField(UnityEngine.Object.FindObjectOfType<Empty>(), "path");
        say($"world switched; the background terrain is now {background.TerrainMaterial.name}");
        var buttons = UnityEngine.Object.FindObjectsOfType<LevelButton>();
        for (var i = 0; i < buttons.Length; i++) {
          buttons[i].init(i + 1);
          buttons[i].setWorld(main.worlds[1], i + 1);
          say($"level button {i + 1}: locked={((Image) Player.getField(buttons[i], "lockImage")).gameObject.activeSelf}");
        }
        say($"giftiz button shown: {UnityEngine.Object.FindObjectOfType<GiftizButton>().image.enabled}");
      }
      if (second == 3 && !flipped) {
        flipped = true;
        car.body.velocity = Vector2.zero;
        car.body.rotation = 180;
        say("the car flips over and stops");
      }

      if (!LORVARELGame.initialized) continue;
      var game = LORVARELGame.instance;
      foreach (var ads in game.ads.pureValue) {
        if (!bannerAsked) {
          bannerAsked = true;
          say($"banner asked: {ads.showBanner()}");
        }
        if (!interstitialAsked && Time.time > 4) {
          interstitialAsked = true;
          say($"interstitial asked: {ads.showInterstitial()}");
        }
        foreach (var shower in game.incentivizedAdShower.value) {
          if (rewardedAsked) break;
          rewardedAsked = true;
          say("rewarded video asked");
          shower().onComplete(watched => say($"rewarded video watched: {watched}"));
        }
        if (!purchaseAsked && Time.time > 6) {
          purchaseAsked = true;
          say($"no-ads purchase can start: {game.canPurchaseNoAds}, started: {game.purchaseNoAds("host")}");
        }
      }
      foreach (var offerwall in game.offerwall.pureValue) {
        if (offerwallAsked || Time.time < 8) continue;
        offerwallAsked = true;
        say($"offerwall {offerwall.GetType().Name} ready={offerwall.isReady}; showing it");
        offerwall.show();
      }
    }
    say($"done; ads shown: {LORVARELGame.instance.adsShown}");
  }
}
