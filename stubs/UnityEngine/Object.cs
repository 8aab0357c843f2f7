// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): a plain scene graph. Objects live in the Player's scene;
// Unity's messages (Awake, Start, Update, OnDestroy, ...) are found by name, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public partial class Object {
    string _name;
    internal bool destroyed;

    public string name {
      get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : _name; }
      set {
        if (this is Component c && !ReferenceEquals(c.gameObject, null)) c.gameObject.name = value;
        else _name = value;
      }
    }

    /// <summary>Like Unity, a destroyed object compares equal to null.</summary>
    public static bool operator ==(Object a, Object b) {
      var aNull = ReferenceEquals(a, null) || a.destroyed;
      var bNull = ReferenceEquals(b, null) || b.destroyed;
      if (aNull || bNull) return aNull && bNull;
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => $"{name} ({GetType().Name})";

    internal Object shallowClone() => (Object) MemberwiseClone();

    public static T Instantiate<T>(T original) where T : Object => (T) Player.instantiate(original);
    public static Object Instantiate(Object original) => Player.instantiate(original);

    public static void DontDestroyOnLoad(Object target) {
      var go = target as GameObject ?? (target as Component)?.gameObject;
      // A child object makes its root persistent here; Unity honours the call only for a root
      // object or a component on one, and warns otherwise.
      if (go != null) go.transform.root.gameObject.persistent = true;
    }

    /// <summary>Destroyed at the end of the frame, as in Unity.</summary>
    public static void Destroy(Object obj) { Player.destroy(obj, immediate: false); }

    public static T FindObjectOfType<T>() where T : Object => (T) FindObjectOfType(typeof(T));
    public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

    public static Object[] FindObjectsOfType(Type type) =>
      Player.liveObjects
        .Where(go => go.activeInHierarchy)
        .SelectMany(go => go.components)
        .Where(c => type.IsInstanceOfType(c) && !c.destroyed)
        .Cast<Object>()
        .ToArray();
  }

  public sealed partial class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    bool _activeSelf = true;
    internal bool persistent, isAsset;
    /// <summary>
    /// Any string is accepted here, while Unity throws when the tag set is not defined in the
    /// project.
    /// </summary>
    public string tag = "Untagged";
    public int layer;

    public GameObject() : this("New Game Object") {}

    GameObject(GameObject source) {
      name = source.name;
      tag = source.tag;
      layer = source.layer;
      _activeSelf = source._activeSelf;
    }

    internal GameObject cloneEmpty() => new GameObject(this);

    public GameObject(string name) {
      this.name = name;
      attach(new Transform());
      Player.register(this);
    }

    public Transform transform => (Transform) components[0];
    public GameObject gameObject => this;

    public bool activeSelf => _activeSelf;
    public bool activeInHierarchy =>
      _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
      if (_activeSelf == value) return;
      var wasActive = activeInHierarchy;
      _activeSelf = value;
      if (!wasActive && activeInHierarchy) Player.activated(this);
      else if (wasActive && !activeInHierarchy) Player.deactivated(this);
    }

    public bool CompareTag(string t) => tag == t;

    internal void attach(Component c) {
      c.gameObject = this;
      components.Add(c);
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

    public Component AddComponent(Type type) {
      var c = (Component) Activator.CreateInstance(type, nonPublic: true);
      attach(c);
      Player.added(c);
      return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false) =>
      GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
      hierarchy(includeInactive).SelectMany(go => go.components.OfType<T>()).ToArray();

    internal IEnumerable<GameObject> hierarchy(bool includeInactive) {
      if (!includeInactive && !activeInHierarchy) yield break;
      yield return this;
      foreach (var child in transform.children.ToList())
        foreach (var go in child.gameObject.hierarchy(includeInactive)) yield return go;
    }

    public void SendMessage(string methodName, object value = null) {
      foreach (var c in components.ToList())
        if (c is MonoBehaviour) Player.message(c, methodName, value == null ? new object[0] : new[] { value });
    }
  }

  public partial class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }

    public bool CompareTag(string t) => gameObject.CompareTag(t);
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
  }

  public partial class Behaviour : Component {
    bool _enabled = true;
    public bool enabled {
      get => _enabled;
      set {
        if (_enabled == value) return;
        _enabled = value;
        if (this is MonoBehaviour && gameObject.activeInHierarchy && !destroyed)
          Player.message(this, value ? "OnEnable" : "OnDisable");
      }
    }
    public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
  }

  public partial class MonoBehaviour : Behaviour {
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine) => Player.startCoroutine(this, routine);
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
  }

  public partial class Transform : Component {
    Transform _parent;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent {
      get => _parent;
      set => SetParent(value, true);
    }

    public void SetParent(Transform newParent, bool worldPositionStays = true) {
      var pos = position;
      var rot = rotation;
      _parent?.children.Remove(this);
      _parent = newParent;
      newParent?.children.Add(this);
      // Only world position and rotation are kept; Unity with worldPositionStays also adjusts
      // localScale to keep the world scale.
      if (worldPositionStays) {
        position = pos;
        rotation = rot;
      }
    }

    internal Transform cloneDetached() {
      var t = (Transform) shallowClone();
      t._parent = null;
      t.children = new List<Transform>();
      return t;
    }

    public Transform root => _parent == null ? this : _parent.root;

    public Vector3 position {
      get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
      set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }

    public Quaternion rotation {
      get => _parent == null ? localRotation : _parent.rotation * localRotation;
      set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 eulerAngles {
      get => rotation.eulerAngles;
      set => rotation = Quaternion.Euler(value);
    }

    public Vector3 localEulerAngles {
      get => localRotation.eulerAngles;
      set => localRotation = Quaternion.Euler(value);
    }

    public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

    public Vector3 right => rotation * Vector3.right;

    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

    public Vector3 InverseTransformPoint(Vector3 point) {
      var local = Quaternion.Inverse(rotation) * (point - position);
      var s = lossyScale;
      return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
    }
  }

  public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object waitingOn;
    internal bool done, stopped;
    internal int yieldedInFrame;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
      this.owner = owner;
      stack.Push(routine);
    }
  }

  public class YieldInstruction {}

  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute {}
}
