/*
 * Prepares a loaded level: without a Main it additively loads the Main scene in test mode, then
 * fixes path terrain layers and rotations and runs a one-shot static callback.
 */
namespace Assets.Code {
  using System;
  using Models;
  using com.beltelor.LORVARELLib.Logger;
  using UnityEngine;

  public class Level : MonoBehaviour {
    public static Action onLoad;

    void Start() {
      var main = FindObjectOfType<Main>();
      if (main == null) {
        testMode();
      }
      var terrains = FindObjectsOfType<Ferr2DT_PathTerrain>();

      foreach (var t in terrains) {
        if (t.gameObject.layer == 0) t.gameObject.layer = 18;

        if (!t.createCollider) continue;

        var rot = t.transform.localRotation.eulerAngles;
        // Colliding terrain is flattened to its z rotation, e.g. (10, 0, 45) becomes (0, 0, 45).
        if (rot.x != 0 || rot.y != 0) {
          if (Log.isInfo)
            Log.info($"Bad terrain rotation: {t.name}, x={rot.x} y={rot.y}");
          t.transform.localRotation =
            Quaternion.Euler(new Vector3(0, 0, rot.z));
        }
      }

      if (onLoad != null) {
        onLoad();
        // Cleared so the static callback runs only once.
        onLoad = null;
      }
    }

    void testMode() {
      Main.onLoad = () => {
        var main = FindObjectOfType<Main>();
        main.testMode();
      };
      Application.LoadLevelAdditive("Main");
    }

    public float bottomLineZ = 0;
  }
}
