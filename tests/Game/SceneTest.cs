using Assets.Code;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game {
  public class SceneTest {
    public SceneTest() { Player.reset(); }

    static Main buildMain(params WorldBinding[] worlds) {
      var go = new GameObject("main");
      go.AddComponent<DataForGameType>().worlds = worlds;
      return go.AddComponent<Main>();
    }

    [Fact]
    public void levelAloneDrivesItsCarInTestMode() {
      Player.registerScene("Main", () => buildMain(new WorldBinding()));
      Car car = null;
      Ferr2DT_PathTerrain plain = null, tilted = null;
      Player.build(() => {
        new GameObject("level").AddComponent<Level>();
        car = Build.car<Car>(init: false);
        plain = new GameObject("plain").AddComponent<Ferr2DT_PathTerrain>();
        plain.createCollider = false;
        plain.transform.localRotation = Quaternion.Euler(10, 0, 0);
        tilted = new GameObject("tilted").AddComponent<Ferr2DT_PathTerrain>();
        tilted.gameObject.layer = 5;
        tilted.transform.localRotation = Quaternion.Euler(10, 20, 30);
      });
      var loads = 0;
      Level.onLoad = () => loads++;
      Input.setMouseButton(0, true);
      Player.frames(2);

      Assert.Equal(1, loads);
      Assert.Equal(18, plain.gameObject.layer);
      Assert.Equal(10, plain.transform.localEulerAngles.x, 3);
      Assert.Equal(5, tilted.gameObject.layer);
      var e = tilted.transform.localEulerAngles;
      Assert.Equal(0, e.x + e.y, 3);
      Assert.NotNull(Object.FindObjectOfType<Main>());
      var hinge = car.GetComponentInChildren<HingeJoint2D>();
      Assert.True(hinge.useMotor);
      Assert.Equal(1500, hinge.motor.motorSpeed);
      var force = car.body.force.x;
      Player.frame();
      Assert.Equal(force + 100, car.body.force.x);

      var trigger = car.body.GetComponent<Trigger2D>();
      var coin = Build.collider("coin");
      Player.message(trigger, "OnTriggerEnter2D", coin);
      Assert.False(coin.gameObject.activeSelf);
      Player.message(trigger, "OnTriggerEnter2D", Build.collider("finish"));
      Player.frame();
      Assert.Equal(force + 100, car.body.force.x);
    }

    [Fact]
    public void emptyFollowsWorldUntilDestroyed() {
      Ferr2DT_TerrainMaterial sand = new Ferr2DT_TerrainMaterial(), snow = new Ferr2DT_TerrainMaterial();
      Main main = null;
      Player.build(() => {
        new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
        main = buildMain(new WorldBinding { terrain = sand }, new WorldBinding { terrain = snow });
      });
      Ferr2DT_PathTerrain path = null;
      Empty empty = null;
      Player.build(() => {
        path = new GameObject("terrain").AddComponent<Ferr2DT_PathTerrain>();
        empty = path.gameObject.AddComponent<Empty>();
        Player.setField(empty, "path", path);
      });
      Assert.Same(sand, path.TerrainMaterial);
      Assert.Equal(new Vector3(0, 0, -20), Camera.main.transform.localPosition);
      main.selectedWorld.value = main.worlds[1];
      Assert.Same(snow, path.TerrainMaterial);

      Object.Destroy(empty);
      Player.frame();
      main.selectedWorld.value = main.worlds[0];
      Assert.Same(snow, path.TerrainMaterial);
    }

    [Fact]
    public void levelButtonLooksLockedOrPlayable() {
      LevelButton button = null;
      Text label = null;
      Image lockImage = null, background = null;
      Player.build(() => {
        var go = new GameObject("button");
        button = go.AddComponent<LevelButton>();
        go.AddComponent<UIDownScale>();
        go.AddComponent<SinusoidScale>();
        Player.setField(button, "label", label = Build.part(go, "label").AddComponent<Text>());
        Player.setField(button, "lockImage", lockImage = Build.part(go, "lock").AddComponent<Image>());
        Player.setField(button, "background", background = go.AddComponent<Image>());
      });
      var down = button.GetComponent<UIDownScale>();
      var sinus = button.GetComponent<SinusoidScale>();
      var binding = new WorldBinding { LBTextColor = Color.black, levelButtonImage = new Sprite(), lockIcon = new Sprite() };
      var world = new WorldModel(binding, 0);

      button.setWorld(world, 1);
      Assert.True(label.gameObject.activeSelf && down.enabled && sinus.enabled);
      Assert.False(lockImage.gameObject.activeSelf);
      Assert.Equal(Color.black, label.color);
      Assert.Equal(Color.white, background.color);
      Assert.Same(binding.levelButtonImage, background.sprite);
      Assert.Same(binding.lockIcon, lockImage.sprite);

      button.setWorld(world, 6);
      Assert.False(label.gameObject.activeSelf || down.enabled || sinus.enabled);
      Assert.True(lockImage.gameObject.activeSelf);
      Assert.Equal(0.5859375f, background.color.a);
      Assert.Equal(-0.125f, (float) Player.getField(sinus, "timeShift"), 5);

      var clicks = 0;
      button.onClick.subscribe(_ => clicks++);
      Pointer.click(button.gameObject);
      Assert.Equal(1, clicks);
    }
  }
}
