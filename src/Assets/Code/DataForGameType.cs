using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using Text = UnityEngine.UI.Text;

namespace Assets.Code {
  /// <summary>
  /// Per-game-type settings set in the inspector: the worlds and the background music.
  /// </summary>
  public class DataForGameType : MonoBehaviour {
    public WorldBinding[] worlds;
    public AudioClip backgroundAudio;
  }
}
