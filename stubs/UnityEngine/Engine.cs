// Stand-in for the Unity engine's static services (Time, Application, Screen, PlayerPrefs, Debug,
// Input, GUI, Resources, AudioListener, Camera): plain values the host sets, PlayerPrefs kept in
// memory, Debug printing to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
  public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
  public enum LogType { Error, Assert, Warning, Log, Exception }
  public enum KeyCode { Escape = 27, Space = 32 }

  public static class Time {
    public static float time, deltaTime;
    public static float timeScale = 1;
    public static int frameCount;

    internal static void reset() {
      time = deltaTime = 0;
      timeScale = 1;
      frameCount = 0;
    }
  }

  public static partial class Application {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    public static bool isEditor;
    public static string bundleIdentifier = "com.example.game";
    public static string version = "1.0";
    public static string productName = "Game";
    public static event LogCallback logMessageReceived;

    public static void LoadLevelAdditive(string name) { Player.queueSceneLoad(name, additive: true); }

    internal static void log(string condition, string stackTrace, LogType type) {
      logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    internal static void reset() {
      platform = RuntimePlatform.LinuxPlayer;
      isEditor = false;
      logMessageReceived = null;
    }
  }

  public static partial class Screen {
    public static int width, height;
    public static float dpi;
    public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
    public static int sleepTimeout;

    static Screen() { reset(); }

    internal static void reset() {
      width = 1280;
      height = 720;
      dpi = 320;
      sleepTimeout = 0;
      autorotateToLandscapeLeft = autorotateToLandscapeRight = autorotateToPortrait = autorotateToPortraitUpsideDown = true;
    }
  }

  public static class PlayerPrefs {
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    static T get<T>(string key, T defaultValue) {
      lock (values) return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
    }

    static void set(string key, object value) { lock (values) values[key] = value; }

    public static string GetString(string key, string defaultValue = "") => get(key, defaultValue);
    public static int GetInt(string key, int defaultValue = 0) => get(key, defaultValue);
    public static void SetString(string key, string value) { set(key, value); }
    public static void SetInt(string key, int value) { set(key, value); }
    public static void DeleteAll() { lock (values) values.Clear(); }
    /// <summary>
    /// Does nothing: values live only in memory for the run, while Unity's Save writes them to
    /// disk.
    /// </summary>
    public static void Save() {}
  }

  public static partial class Debug {
    public static bool isDebugBuild = true;
    /// <summary>What the player prints; the console by default.</summary>
    public static Action<string> output = Console.WriteLine;

    static void write(LogType type, string message, string stackTrace) {
      output?.Invoke(type == LogType.Log ? message : $"{type}: {message}");
      Application.log(message, stackTrace, type);
    }

    public static void Log(object message) { write(LogType.Log, Convert.ToString(message), Environment.StackTrace); }
    public static void LogWarning(object message) { write(LogType.Warning, Convert.ToString(message), Environment.StackTrace); }
    public static void LogError(object message) { write(LogType.Error, Convert.ToString(message), Environment.StackTrace); }

    public static void LogException(Exception exception) {
      write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");
    }
  }

  public static partial class Input {
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
    static readonly HashSet<int> mouseHeld = new HashSet<int>();
    static int downFrame = -1;

    /// <summary>For the host: holds a key or releases it.</summary>
    public static void setKey(KeyCode key, bool pressed) {
      if (pressed && held.Add(key)) {
        if (downFrame != Time.frameCount) down.Clear();
        downFrame = Time.frameCount;
        down.Add(key);
      }
      else if (!pressed) held.Remove(key);
    }

    /// <summary>For the host: holds a mouse button or releases it.</summary>
    public static void setMouseButton(int button, bool pressed) {
      if (pressed) mouseHeld.Add(button);
      else mouseHeld.Remove(button);
    }

    public static bool GetKey(KeyCode key) => held.Contains(key);
    /// <summary>True in the frame the key went down.</summary>
    public static bool GetKeyDown(KeyCode key) => downFrame == Time.frameCount && down.Contains(key);
    public static bool GetMouseButton(int button) => mouseHeld.Contains(button);

    internal static void reset() {
      held.Clear();
      down.Clear();
      mouseHeld.Clear();
      downFrame = -1;
    }
  }

  public static class GUI {
    public static bool enabled = true;
  }

  public static partial class Resources {
    static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();

    /// <summary>For stand-ins and the host: what Load answers for a path.</summary>
    public static void register(string path, Func<Object> asset) { assets[path] = asset; }

    public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var f) ? f() as T : null;
  }

  public static class AudioListener {
    public static bool pause;
  }

  public class AudioClip : Object {}

  public partial class Camera : Behaviour {
    public static Camera main {
      get {
        // Any camera tagged MainCamera on an active object can be returned, even a disabled one;
        // Unity's Camera.main takes only an enabled camera.
        foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
        return null;
      }
    }
  }
}
