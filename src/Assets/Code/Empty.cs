/*
 * Swaps a path terrain's material whenever Main's selected world changes, and moves the camera to
 * z -20.
 */
namespace Assets.Code {
  using com.beltelor.LORVARELLib.Reactive;
  using Models;
  using UnityEngine;

  public class Empty : MonoBehaviour {
    [SerializeField] Ferr2DT_PathTerrain path;

    ISubscription sub;

    void Awake() {
      Camera.main.transform.localPosition = new Vector3(0, 0, -20f);

      var main = FindObjectOfType<Main>();
      sub = main.selectedWorld.subscribe(
        w => { path.TerrainMaterial = w.binding.terrain; }
      );
    }

    /// <summary>
    /// Ends the subscription so later world changes stop touching this terrain.
    /// </summary>
    void OnDestroy() { sub.unsubscribe(); }
  }
}
