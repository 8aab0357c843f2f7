/*
 * Holds a clickable image and three logo sprites; on Awake it hides the image and disables
 * clicking.
 */
namespace Assets.Code {
  using com.beltelor.LORVARELLib.Components;
  using UnityEngine;
  using UnityEngine.UI;

  public class GiftizButton : MonoBehaviour {
    public UIClickForwarder button;
    public Image image;
    public Sprite logoNaked, logoBadge, logoWarning;

    void Awake() {
      image.enabled = false;
      button.enabled = false;
    }
  }
}
