/*
 * Drives one level-select button: Awake exposes a click stream, init sets its number, and setWorld
 * styles it from the world's bindings and shows the label or a lock depending on whether level i
 * is playable.
 */
namespace Assets.Code {
  using com.beltelor.LORVARELLib.Components;
  using com.beltelor.LORVARELLib.Extensions;
  using com.beltelor.LORVARELLib.Functional;
  using com.beltelor.LORVARELLib.Reactive;
  using Models;
  using UnityEngine;
  using UnityEngine.UI;

  internal class LevelButton : MonoBehaviour {
    [SerializeField] Text label;
    [SerializeField] Image lockImage;
    [SerializeField] Image background;

    public IObservable<Unit> onClick;

    public void Awake() {
      onClick = gameObject.AddComponent<UIClickForwarder>().onClick;
    }

    public void init(int number) { label.text = number.ToString(); }

    public void setWorld(WorldModel world, int i) {
      label.color = world.binding.LBTextColor;
      background.sprite = world.binding.levelButtonImage;
      // Falls back to the general lock icon when no level-select one is set.
      lockImage.sprite = world.binding.lockIconLevelSelect != null
        ? world.binding.lockIconLevelSelect
        : world.binding.lockIcon;

      var isActive = world.canPlayLevel(i);

      label.gameObject.SetActive(isActive);
      lockImage.gameObject.SetActive(!isActive);
      // Each optional component is only changed when present.
      F.opt(gameObject.GetComponent<UIDownScale>())
        .each(c => c.enabled = isActive);
      F.opt(gameObject.GetComponent<SinusoidScale>()).each(c => {
        c.enabled = isActive;
        // Offset grows with (i-1)%4 and integer (i-1)/4, e.g. i=6 gives (0.25 + 1/6) * -0.3 =
        // -0.125.
        c.setTimeShift(((i - 1) % 4 / 4f + (i - 1) / 4 / 6f) * -0.3f);
      });

      // Locked buttons are dimmed to about 59% alpha.
      background.color = isActive ? Color.white : Color.white.withAlpha(0.5859375f);
    }
  }
}
