using UnityEngine;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class GameObjectExts {
    /// <summary>The object's component of this type, added if it has none.</summary>
    public static T EnsureComponent<T>(this GameObject go) where T : Component {
      var c = go.GetComponent<T>();
      return c != null ? c : go.AddComponent<T>();
    }

    public static T getComponentInChildren<T>(this GameObject go, bool includeInactive) where T : Component {
      return go.GetComponentInChildren<T>(includeInactive);
    }
  }
}
