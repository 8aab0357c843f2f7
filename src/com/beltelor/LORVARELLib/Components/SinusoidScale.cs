using UnityEngine;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>
  /// Pulses its object's scale around the scale it had when enabled; the time shift sets the phase
  /// so that objects side by side pulse one after another.
  /// </summary>
  public class SinusoidScale : MonoBehaviour {
    [SerializeField] float amplitude = 0.05f;
    [SerializeField] float periodSeconds = 1;

    float timeShift;
    Vector3 baseScale;

    public void setTimeShift(float shift) { timeShift = shift; }

    void OnEnable() { baseScale = transform.localScale; }
    void OnDisable() { transform.localScale = baseScale; }

    void Update() {
      var phase = (Time.time + timeShift) / periodSeconds * 2 * Mathf.PI;
      transform.localScale = baseScale * (1 + amplitude * Mathf.Sin(phase));
    }
  }
}
