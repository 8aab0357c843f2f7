/*
 * Pushes a unit onto an observable each time its object is clicked through Unity's event system.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>Turns a click on its object into an observable.</summary>
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> _onClick = new Subject<Unit>();
    public IObservable<Unit> onClick { get { return _onClick; } }

    /// <summary>
    /// The event data is dropped; listeners learn only that a click happened.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) { _onClick.push(F.unit); }
  }
}
