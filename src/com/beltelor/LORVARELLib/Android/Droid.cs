/*
 * Wraps Unity's AndroidJavaClass and AndroidJavaObject construction and calls in short static and
 * extension methods. The AndroidActivity and AndroidView code chains these calls.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  /// <summary>Short forms of the AndroidJavaObject calls.</summary>
  public static class Droid {
    public static AndroidJavaClass javaClass(string className) {
      return new AndroidJavaClass(className);
    }

    /// <summary>
    /// Same as javaClass, under a shorter name.
    /// </summary>
    public static AndroidJavaClass jc(string className) { return javaClass(className); }

    public static AndroidJavaObject javaObject(string className, params object[] args) {
      return new AndroidJavaObject(className, args);
    }

    /// <summary>
    /// Same as javaObject; the arguments pass on as the constructor's arguments.
    /// </summary>
    public static AndroidJavaObject jo(string className, params object[] args) {
      return javaObject(className, args);
    }

    /// <summary>
    /// The type argument is the Java method's return type as Unity converts it, such as string or
    /// int.
    /// </summary>
    public static A c<A>(this AndroidJavaObject obj, string method, params object[] args) {
      return obj.Call<A>(method, args);
    }

    public static AndroidJavaObject cjo(this AndroidJavaObject obj, string method, params object[] args) {
      return obj.Call<AndroidJavaObject>(method, args);
    }

    /// <summary>
    /// Calls a static method of the object's Java class through the object.
    /// </summary>
    public static AndroidJavaObject csjo(this AndroidJavaObject obj, string method, params object[] args) {
      return obj.CallStatic<AndroidJavaObject>(method, args);
    }

    /// <summary>
    /// Builds an android.content.Intent whose only constructor argument is the action string.
    /// </summary>
    public static AndroidJavaObject intent(string action) {
      return javaObject("android.content.Intent", action);
    }
  }
}
