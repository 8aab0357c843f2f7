// Stand-in for the game's Java SuperAwesome video adapter (com.beltelor.superawesome.SAVideo): a load
// makes a video ready unless fill is off; a show plays it through at once.
using UnityEngine;

namespace AndroidJava {
  [JavaClass("com.beltelor.superawesome.SAVideo")]
  public class SAVideo {
    public static bool fill = true;
    public readonly int videoId;
    public readonly bool sendWeeBump;
    bool ready;

    static SAVideo() { Player.onReset += () => fill = true; }

    public SAVideo(int videoId, bool sendWeeBump) {
      this.videoId = videoId;
      this.sendWeeBump = sendWeeBump;
    }

    public void loadAd() { ready = fill; }

    public bool showAd() {
      if (!ready) return false;
      ready = false;
      return true;
    }
  }
}
