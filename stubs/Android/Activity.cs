// Stand-in for the Java side of the Unity player on Android: com.unity3d.player.UnityPlayer with its
// current activity (package info, window and decor view, configuration, runOnUiThread, bindService),
// android.content.Context, Intent and FrameLayout$LayoutParams. Tests set the activity's values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidJava {
  [JavaClass("com.unity3d.player.UnityPlayer")]
  public static class UnityPlayer {
    public static readonly Activity currentActivity = new Activity();
    static readonly List<Action> messages = new List<Action>();

    static UnityPlayer() {
      Player.afterFrame += deliver;
      Player.onReset += () => {
        lock (messages) messages.Clear();
        currentActivity.reset();
      };
    }

    /// <summary>As UnitySendMessage: the action reaches the C# side on the next frame.</summary>
    internal static void sendMessage(Action action) { lock (messages) messages.Add(action); }

    static void deliver() {
      List<Action> now;
      lock (messages) {
        now = new List<Action>(messages);
        messages.Clear();
      }
      foreach (var action in now) {
        try { action(); }
        catch (Exception e) { Debug.LogException(e); }
      }
    }
  }

  public class Activity {
    public string packageName, versionName;
    public int versionCode;
    public bool tablet;
    public View decorView { get; private set; }

    internal Activity() { reset(); }

    internal void reset() {
      packageName = Application.bundleIdentifier;
      versionName = Application.version;
      // Starts at a fixed 1 rather than the app's own version code; tests set it.
      versionCode = 1;
      tablet = false;
      decorView = new View();
    }

    public string getPackageName() => packageName;
    public PackageManager getPackageManager() => new PackageManager(this);
    public Window getWindow() => new Window(decorView);
    public Configuration getResources() => new Configuration(tablet);

    /// <summary>The UI thread runs the action at once; what it throws is logged, not passed on.</summary>
    public void runOnUiThread(AndroidJavaRunnable runnable) {
      try { runnable(); }
      catch (Exception e) { Debug.LogException(e); }
    }

    /// <summary>Only the licensing service is there to bind.</summary>
    public bool bindService(Intent service, AndroidJavaProxy connection, int flags) {
      if (service.action != LicensingService.ACTION) return false;
      Java.callback(connection, "onServiceConnected", new ComponentName("com.android.vending", service.action), new LicensingService());
      return true;
    }
  }

  public class ComponentName {
    readonly string package, cls;
    public ComponentName(string package, string cls) { this.package = package; this.cls = cls; }
    public override string ToString() => $"ComponentInfo{{{package}/{cls}}}";
  }

  public class PackageManager {
    readonly Activity activity;
    internal PackageManager(Activity activity) { this.activity = activity; }

    public PackageInfo getPackageInfo(string packageName, int flags) {
      // Only the activity's own package is known; any other name throws NameNotFoundException,
      // even one a device would have installed.
      if (packageName != activity.packageName)
        throw new Exception("android.content.pm.PackageManager$NameNotFoundException: " + packageName);
      return new PackageInfo { packageName = packageName, versionCode = activity.versionCode, versionName = activity.versionName };
    }
  }

  public class PackageInfo {
    public string packageName, versionName;
    public int versionCode;
  }

  /// <summary>Resources and their configuration in one: screenLayout's size bits say large for a tablet.</summary>
  public class Configuration {
    public readonly int screenLayout;
    /// <summary>
    /// Only the size bits are set: 3 is SCREENLAYOUT_SIZE_LARGE, 2 is SCREENLAYOUT_SIZE_NORMAL.
    /// </summary>
    internal Configuration(bool tablet) { screenLayout = tablet ? 3 : 2; }
    public Configuration getConfiguration() => this;
  }

  public class Window {
    readonly View decorView;
    internal Window(View decorView) { this.decorView = decorView; }
    public View getDecorView() => decorView;
  }

  public class View {
    public const int VISIBLE = 0, GONE = 8;
    public int visibility, systemUiVisibility;
    public View parent { get; private set; }
    public FrameLayoutParams layout { get; private set; }
    public readonly List<View> children = new List<View>();

    public void setVisibility(int visibility) { this.visibility = visibility; }
    public void setSystemUiVisibility(int flags) { systemUiVisibility = flags; }
    public View getParent() => parent;

    /// <summary>
    /// A child that already has a parent is taken without the IllegalStateException Android throws,
    /// and it stays in its former parent's children too.
    /// </summary>
    public void addView(View child, FrameLayoutParams layout) {
      child.parent = this;
      child.layout = layout;
      children.Add(child);
    }
  }

  [JavaClass("android.content.Context")]
  public static class Context {
    public const int BIND_AUTO_CREATE = 1;
  }

  [JavaClass("android.content.Intent")]
  public class Intent {
    public readonly string action;
    public Intent(string action) { this.action = action; }
  }

  [JavaClass("android.widget.FrameLayout$LayoutParams")]
  public class FrameLayoutParams {
    public readonly int width, height, gravity;
    public FrameLayoutParams(int width, int height, int gravity) {
      this.width = width;
      this.height = height;
      this.gravity = gravity;
    }
  }
}
