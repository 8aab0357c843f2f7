/*
 * Shrinks its object to the set factor on pointer down and restores the saved scale on pointer up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>Scales its object down while pressed and back on release.</summary>
  public class UIDownScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] float scale = 0.9f;

    Vector3 normalScale;
    bool pressed;

    public void OnPointerDown(PointerEventData eventData) {
      // A second down while pressed would save the already shrunk scale as normal, so it is
      // ignored.
      if (pressed) return;
      pressed = true;
      // The scale is saved at press time, so changes made between presses are kept.
      normalScale = transform.localScale;
      transform.localScale = normalScale * scale;
    }

    public void OnPointerUp(PointerEventData eventData) {
      if (!pressed) return;
      pressed = false;
      transform.localScale = normalScale;
    }
  }
}
