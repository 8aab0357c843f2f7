using UnityEngine;

namespace Assets.Code.Models {
  /// <summary>A world of levels and the player's saved progress in it.</summary>
  public class WorldModel {
    public readonly WorldBinding binding;
    readonly int index;

    public WorldModel(WorldBinding binding, int index) {
      this.binding = binding;
      this.index = index;
    }

    int unlockedLevels { get { return PlayerPrefs.GetInt("world" + index + ".unlockedLevels", 1); } }

    /// <summary>Levels count from 1; the first is always open.</summary>
    public bool canPlayLevel(int level) { return level <= unlockedLevels; }
  }
}
