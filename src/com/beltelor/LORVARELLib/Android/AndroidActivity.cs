using System;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  /// <summary>The Unity player's current activity and what it tells about the app and device.</summary>
  public static class AndroidActivity {
    // android.content.res.Configuration
    const int SCREENLAYOUT_SIZE_MASK = 0x0f, SCREENLAYOUT_SIZE_LARGE = 3;

    static AndroidJavaObject _current;

    public static AndroidJavaObject current { get {
      return _current ?? (_current =
        Droid.jc("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"));
    } }

    public static AndroidJavaObject activity { get { return current; } }
    public static AndroidJavaObject context { get { return current; } }

    public static string packageName { get { return current.c<string>("getPackageName"); } }

    static AndroidJavaObject packageInfo { get {
      return current.cjo("getPackageManager").cjo("getPackageInfo", packageName, 0);
    } }

    public static int versionCode { get { return packageInfo.Get<int>("versionCode"); } }
    public static string versionName { get { return packageInfo.Get<string>("versionName"); } }

    /// <summary>Large and extra large screen layouts are tablets.</summary>
    public static bool isTablet { get {
      var screenLayout = current.cjo("getResources").cjo("getConfiguration").Get<int>("screenLayout");
      return (screenLayout & SCREENLAYOUT_SIZE_MASK) >= SCREENLAYOUT_SIZE_LARGE;
    } }

    /// <summary>Runs the action on Android's UI thread, not on Unity's main thread.</summary>
    public static void runOnUI(Action action) {
      current.Call("runOnUiThread", new AndroidJavaRunnable(action));
    }
  }
}
