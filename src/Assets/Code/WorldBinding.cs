using System;
using UnityEngine;

namespace Assets.Code {
  /// <summary>How a world looks: its terrain and its level buttons, set in the inspector.</summary>
  [Serializable]
  public class WorldBinding {
    public Ferr2DT_TerrainMaterial terrain;
    public Color LBTextColor = Color.white;
    public Sprite levelButtonImage, lockIcon, lockIconLevelSelect;
  }
}
