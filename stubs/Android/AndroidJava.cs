// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJavaRunnable). The Java classes are small C# classes in stubs/Android marked with their
// Java name; calls, fields and proxy callbacks are dispatched by name and arguments, by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using AndroidJava;

namespace UnityEngine {
  public delegate void AndroidJavaRunnable();

  /// <summary>
  /// Unlike Unity's class, this one is not IDisposable and has no Dispose.
  /// </summary>
  public class AndroidJavaObject {
    internal readonly Type type;
    internal readonly object instance;

    public AndroidJavaObject(string className, params object[] args) {
      type = Java.find(className);
      instance = Java.construct(type, args);
    }

    internal AndroidJavaObject(Type type, object instance) {
      this.type = type;
      this.instance = instance;
    }

    public void Call(string methodName, params object[] args) { Java.invoke(type, instance, methodName, args); }
    public T Call<T>(string methodName, params object[] args) => Java.result<T>(Java.invoke(type, instance, methodName, args));
    public void CallStatic(string methodName, params object[] args) { Java.invoke(type, null, methodName, args); }
    public T CallStatic<T>(string methodName, params object[] args) => Java.result<T>(Java.invoke(type, null, methodName, args));
    public T Get<T>(string fieldName) => Java.result<T>(Java.field(type, instance, fieldName));
    public T GetStatic<T>(string fieldName) => Java.result<T>(Java.field(type, null, fieldName));

    public override string ToString() => instance?.ToString() ?? type.Name;
  }

  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(Java.find(className), null) {}
  }

  /// <summary>A C# object standing for a Java interface; Java calls it back by method name.</summary>
  public class AndroidJavaProxy {
    readonly string javaInterface;

    public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

    /// <summary>By default calls the C# method of that name that takes the arguments.</summary>
    public virtual AndroidJavaObject Invoke(string methodName, object[] args) =>
      Java.result<AndroidJavaObject>(Java.invoke(GetType(), this, methodName, args));

    public override string ToString() => $"{GetType().Name} ({javaInterface})";
  }
}

namespace AndroidJava {
  using UnityEngine;

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
  internal class JavaClassAttribute : Attribute {
    public readonly string name;
    public JavaClassAttribute(string name) { this.name = name; }
  }

  internal static class Java {
    /// <summary>
    /// Only classes in this assembly marked with JavaClass are known, so any other name, standard
    /// Java classes included, throws ClassNotFoundException.
    /// </summary>
    static readonly Dictionary<string, Type> classes = typeof(Java).Assembly.GetTypes()
      .Where(t => t.GetCustomAttribute<JavaClassAttribute>() != null)
      .ToDictionary(t => t.GetCustomAttribute<JavaClassAttribute>().name);

    /// <summary>
    /// A missing class, constructor, method or field throws a plain Exception naming the Java
    /// error, where Unity throws AndroidJavaException.
    /// </summary>
    internal static Type find(string name) =>
      classes.TryGetValue(name, out var t) ? t : throw new Exception("java.lang.ClassNotFoundException: " + name);

    internal static object construct(Type type, object[] args) {
      var (ctor, values) = match(type.GetConstructors(), args);
      if (ctor == null) throw new Exception($"java.lang.NoSuchMethodError: no constructor {type.Name}({args.Length} args)");
      return call(() => ((ConstructorInfo) ctor).Invoke(values));
    }

    internal static object invoke(Type type, object target, string name, object[] args) {
      var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
      var (method, values) = match(type.GetMethods(flags).Where(m => m.Name == name), args);
      if (method != null) return call(() => method.Invoke(target, values));
      if (target != null && name == "toString" && args.Length == 0) return target.ToString();
      throw new Exception($"java.lang.NoSuchMethodError: {type.Name}.{name}({args.Length} args)");
    }

    internal static object field(Type type, object target, string name) {
      var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
      var f = type.GetField(name, flags);
      if (f != null) return f.GetValue(target);
      var p = type.GetProperty(name, flags);
      if (p != null) return p.GetValue(target);
      throw new Exception($"java.lang.NoSuchFieldError: {type.Name}.{name}");
    }

    /// <summary>Java objects reach C# wrapped; strings and primitives as they are.</summary>
    internal static T result<T>(object r) {
      if (typeof(T) == typeof(AndroidJavaObject))
        return (T) (r == null || r is AndroidJavaObject ? r : new AndroidJavaObject(r.GetType(), r));
      return r is T t ? t : r == null ? default : (T) Convert.ChangeType(r, typeof(T));
    }

    /// <summary>Calls a C# listener handed to Java; none set is no call.</summary>
    internal static void callback(AndroidJavaProxy proxy, string method, params object[] args) {
      proxy?.Invoke(method, args.Select(a =>
        a == null || a is string || a.GetType().IsPrimitive ? a : result<AndroidJavaObject>(a)
      ).ToArray());
    }

    static (MethodBase, object[]) match(IEnumerable<MethodBase> candidates, object[] args) {
      foreach (var m in candidates) {
        var ps = m.GetParameters();
        if (ps.Length != args.Length) continue;
        var values = new object[args.Length];
        var fits = true;
        for (var i = 0; i < args.Length && fits; i++) fits = fit(ps[i].ParameterType, args[i], out values[i]);
        if (fits) return (m, values);
      }
      return (null, null);
    }

    /// <summary>A wrapped Java object is handed over as itself; numbers widen as in Java.</summary>
    static bool fit(Type p, object arg, out object value) {
      if (arg is AndroidJavaObject o && !typeof(AndroidJavaObject).IsAssignableFrom(p)) arg = o.instance;
      value = arg;
      if (arg == null) return !p.IsValueType;
      if (p.IsInstanceOfType(arg)) return true;
      var from = Type.GetTypeCode(arg.GetType());
      var to = Type.GetTypeCode(p);
      if (!p.IsPrimitive || from < TypeCode.SByte || to < TypeCode.SByte || from > to || to > TypeCode.Double) return false;
      value = Convert.ChangeType(arg, p);
      return true;
    }

    /// <summary>
    /// An exception from the invoked C# code is rethrown as itself with its stack, not wrapped as
    /// the AndroidJavaException Unity gives for a Java exception.
    /// </summary>
    static object call(Func<object> f) {
      try { return f(); }
      catch (TargetInvocationException e) {
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        throw;
      }
    }
  }
}
