/*
 * Inspector-filled holder for world bindings and background audio.
 */
using UnityEngine;

using Text = UnityEngine.UI.Text;

namespace Assets.Code {
  public class DataForGameType : MonoBehaviour {
    public WorldBinding[] worlds;
    public AudioClip backgroundAudio;
  }
}
