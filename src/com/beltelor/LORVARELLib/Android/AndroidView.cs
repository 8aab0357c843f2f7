/*
 * Puts the Android window into sticky immersive mode. It builds the system UI flags and hands the
 * call to Android's UI thread through AndroidActivity.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class AndroidView {
    // android.view.View
    const int
      SYSTEM_UI_FLAG_HIDE_NAVIGATION = 0x2,
      SYSTEM_UI_FLAG_FULLSCREEN = 0x4,
      SYSTEM_UI_FLAG_LAYOUT_STABLE = 0x100,
      SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 0x200,
      SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 0x400,
      SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 0x1000;

    /// <summary>
    /// Hides the navigation and status bars in sticky immersive mode. Does nothing off Android.
    /// </summary>
    public static void hideNavigationBar(bool useStableLayout) {
      // Off Android there is no Java activity to call, so the method returns before touching it.
      if (Application.platform != RuntimePlatform.Android) return;
      var flags =
        SYSTEM_UI_FLAG_HIDE_NAVIGATION | SYSTEM_UI_FLAG_FULLSCREEN | SYSTEM_UI_FLAG_IMMERSIVE_STICKY |
        SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION | SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN;
      // The stable layout keeps the content laid out as if the bars were shown, so it does not
      // jump when they reappear.
      if (useStableLayout) flags |= SYSTEM_UI_FLAG_LAYOUT_STABLE;
      // The decor view belongs to Android's UI thread, so the flags are set there and not from
      // Unity's thread.
      AndroidActivity.runOnUI(() =>
        AndroidActivity.current.cjo("getWindow").cjo("getDecorView").Call("setSystemUiVisibility", flags)
      );
    }
  }
}
