// Stand-in for Unity's UI package (UnityEngine.UI's Image and Text, UnityEngine.EventSystems' pointer
// events) and the engine's Sprite: plain values, nothing drawn. The host delivers pointer events.
using System;

namespace UnityEngine {
  public class Sprite : Object {}
}

namespace UnityEngine.UI {
  public class Graphic : Behaviour {
    public Color color = Color.white;
  }

  public class Image : Graphic {
    public Sprite sprite;
  }

  public class Text : Graphic {
    public string text = "";
  }
}

namespace UnityEngine.EventSystems {
  public interface IEventSystemHandler {}
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

  public class PointerEventData {}

  /// <summary>For the host: a pointer on an object reaches its enabled handlers, as in Unity.</summary>
  public static class Pointer {
    public static void click(GameObject go) { send<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e)); }
    public static void down(GameObject go) { send<IPointerDownHandler>(go, (h, e) => h.OnPointerDown(e)); }
    public static void up(GameObject go) { send<IPointerUpHandler>(go, (h, e) => h.OnPointerUp(e)); }

    static void send<T>(GameObject go, Action<T, PointerEventData> call) {
      var e = new PointerEventData();
      foreach (var h in go.GetComponents<T>())
        if (!(h is Behaviour b) || b.isActiveAndEnabled) call(h, e);
    }
  }
}
