// Stand-in for the Kidoz Unity SDK (KidozSDK.Kidoz): init records the publisher's ids, a created
// feed view is ready at once (not while `fill` is off) and can then be shown.
using System;
using UnityEngine;

namespace KidozSDK {
  public class Kidoz : MonoBehaviour {
    /// <summary>For tests: while false, the feed view never gets ready.</summary>
    public static bool fill = true;
    public static bool feedViewReady;
    public static int feedViewShows;
    static Kidoz initialized;

    public string PublisherID, SecurityToken;

    public static event Action<string> feedReady, panelReady;

    static Kidoz() {
      Player.onReset += () => {
        fill = true; feedViewReady = false; feedViewShows = 0; initialized = null;
        feedReady = panelReady = null;
      };
    }

    public void init() { initialized = this; }

    public static void createFeedView() {
      if (initialized == null || !fill) return;
      feedViewReady = true;
      feedReady?.Invoke(string.Empty);
    }

    public static void showFeedView() {
      if (feedViewReady) feedViewShows++;
    }
  }
}
