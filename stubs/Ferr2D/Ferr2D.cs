// Stand-in for the Ferr2D terrain package: a path terrain keeps its material and collider flag;
// no mesh or collider is built.
using UnityEngine;

public class Ferr2DT_TerrainMaterial : Object {}

public class Ferr2DT_PathTerrain : MonoBehaviour {
  public Ferr2DT_TerrainMaterial TerrainMaterial;
  public bool createCollider = true;
}
