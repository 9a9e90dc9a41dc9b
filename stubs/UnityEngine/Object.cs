// Stand-in for Unity's object model: Object (with Unity's null rule), GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class Object
  {
    internal bool destroyed;
    private string objectName;

    public virtual string name { get { return objectName; } set { objectName = value; } }

    internal static bool IsNull(Object o)
    {
      return ReferenceEquals(o, null) || o.destroyed;
    }

    public static bool operator ==(Object a, Object b)
    {
      var an = IsNull(a);
      var bn = IsNull(b);
      return an || bn ? an && bn : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b)
    {
      return !(a == b);
    }

    public static implicit operator bool(Object o)
    {
      return !IsNull(o);
    }

    public override bool Equals(object other)
    {
      if (other is Object) return this == (Object) other;
      return other == null && destroyed;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override string ToString()
    {
      return name + " (" + GetType().FullName + ")";
    }

    internal Object ShallowCopy()
    {
      return (Object) MemberwiseClone();
    }

    public static T Instantiate<T>(T original) where T : Object
    {
      return (T) Engine.Clone(original, null, null, null);
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
      return (T) Engine.Clone(original, parent, null, null);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
      return (T) Engine.Clone(original, null, position, rotation);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
      return (T) Engine.Clone(original, parent, position, rotation);
    }

    public static void Destroy(Object obj)
    {
      Destroy(obj, 0f);
    }

    public static void Destroy(Object obj, float t)
    {
      if (!IsNull(obj)) Engine.DestroyLater(obj, t);
    }

    public static void DestroyImmediate(Object obj)
    {
      if (!IsNull(obj)) Engine.DestroyNow(obj);
    }

    /// <summary>
    /// allowDestroyingAssets is ignored here and the object is destroyed regardless. Unity refuses
    /// to destroy an asset unless this flag is true.
    /// </summary>
    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
    {
      DestroyImmediate(obj);
    }

    public static void DontDestroyOnLoad(Object target)
    {
      var go = target as GameObject ?? (target as Component)?.gameObject;
      if (!IsNull(go)) Engine.MoveToScene(go.transform.root.gameObject, Engine.Persistent);
    }

    public static T FindObjectOfType<T>() where T : Object
    {
      return (T) FindObjectOfType(typeof(T));
    }

    public static Object FindObjectOfType(Type type)
    {
      foreach (var o in Engine.LiveObjects(type)) return o;
      return null;
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
      return Engine.LiveObjects(typeof(T)).Cast<T>().ToArray();
    }
  }

  public sealed class GameObject : Object
  {
    internal readonly List<Component> components = new List<Component>();
    internal bool self = true;
    internal bool asset;
    internal bool placeholder;
    internal SceneData sceneData;
    private Transform tr;

    public GameObject(string name) : this(name, false)
    {
      // Made by a scene builder: it stands for the scene file's object, so it holds scene data too.
      placeholder = Engine.Building;
      Engine.AddRoot(this, Engine.SceneForNewRoot());
    }

    internal GameObject(string name, bool rect)
    {
      this.name = name;
      tag = "Untagged";
      tr = rect ? new RectTransform() : new Transform();
      tr.go = this;
      this.components.Add(tr);
    }

    public Transform transform { get { return tr; } }
    public GameObject gameObject { get { return this; } }

    /// <summary>The scene that holds this object's root.</summary>
    public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.Wrap(transform.root.gameObject.sceneData); } }

    public string tag { get; set; }
    public int layer { get; set; }
    public bool activeSelf { get { return self; } }
    public bool activeInHierarchy { get { return Engine.ActiveInHierarchy(this); } }

    public void SetActive(bool value)
    {
      if (self == value || destroyed) return;
      var was = activeInHierarchy;
      self = value;
      var now = activeInHierarchy;
      if (was == now) return;
      if (now) Engine.Activate(this);
      else Engine.Deactivate(this);
    }

    public T AddComponent<T>() where T : Component
    {
      return (T) AddComponent(typeof(T));
    }

    public Component AddComponent(Type componentType)
    {
      return Engine.AddComponent(this, componentType, Engine.Building ? Engine.FillDepth : -1);
    }

    public T GetComponent<T>()
    {
      return (T) (object) GetComponent(typeof(T));
    }

    internal Component GetComponent(Type type)
    {
      foreach (var c in components)
        if (!c.destroyed && type.IsInstanceOfType(c)) return c;
      // On a placeholder, a missing component of a concrete type is added blank and returned.
      // Unity returns null when the object lacks the component.
      if (placeholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        return Engine.AddComponent(this, type, Engine.FillDepth - 1);
      return null;
    }

    public T[] GetComponents<T>()
    {
      var list = new List<T>();
      foreach (var c in components)
        if (!c.destroyed && c is T) list.Add((T) (object) c);
      return list.ToArray();
    }

    public T GetComponentInChildren<T>()
    {
      var all = GetComponentsInChildren<T>(false);
      return all.Length > 0 || !placeholder ? all.FirstOrDefault() : GetComponent<T>();
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      var list = new List<T>();
      Engine.Collect(this, list, includeInactive);
      return list.ToArray();
    }

    // Stands in for the native side's UnitySendMessage (e.g. a permission answer).
    public void SendMessage(string methodName, object value = null)
    {
      var found = false;
      foreach (var c in components.ToArray())
        if (c is MonoBehaviour && !c.destroyed)
          found |= Engine.CallByName(c, methodName, value);
      if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public static GameObject Find(string name)
    {
      foreach (var g in Engine.AllGameObjects())
        if (g.activeInHierarchy && (g.name == name || (name.Contains("/") && Engine.PathOf(g).EndsWith(name.TrimStart('/')))))
          return g;
      return null;
    }

    /// <summary>
    /// When no active object carries the tag, this stub returns a new placeholder object. Unity
    /// returns null in that case, and throws if the tag is not defined.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag)
    {
      var all = FindGameObjectsWithTag(tag);
      // Scene data is not written: the tagged object a scene file would hold is a blank placeholder.
      return all.Length > 0 ? all[0] : new GameObject(tag) { tag = tag, placeholder = true };
    }

    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
      var list = new List<GameObject>();
      foreach (var g in Engine.AllGameObjects())
        if (g.activeInHierarchy && g.tag == tag) list.Add(g);
      return list.ToArray();
    }
  }

  public class Component : Object
  {
    internal GameObject go;

    public GameObject gameObject { get { return go; } }
    public Transform transform { get { return go == null ? null : go.transform; } }
    public override string name { get { return go == null ? null : go.name; } set { go.name = value; } }
    public string tag { get { return go.tag; } set { go.tag = value; } }

    public T GetComponent<T>()
    {
      return go.GetComponent<T>();
    }

    public T[] GetComponents<T>()
    {
      return go.GetComponents<T>();
    }

    public T GetComponentInChildren<T>()
    {
      return go.GetComponentInChildren<T>();
    }

    public T[] GetComponentsInChildren<T>()
    {
      return go.GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      return go.GetComponentsInChildren<T>(includeInactive);
    }
  }

  public class Behaviour : Component
  {
    internal bool on = true;

    public bool enabled
    {
      get { return on; }
      set
      {
        if (on == value) return;
        on = value;
        Engine.EnabledChanged(this);
      }
    }

    public bool isActiveAndEnabled { get { return on && go != null && go.activeInHierarchy; } }
  }

  public class MonoBehaviour : Behaviour
  {
    internal bool awoken, enableCalled, started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
      return Engine.StartCoroutine(this, routine, null);
    }

    public Coroutine StartCoroutine(string methodName, object value)
    {
      var routine = Engine.CallReturning(this, methodName, value) as IEnumerator;
      return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
    }

    public void StopCoroutine(Coroutine routine)
    {
      Engine.StopCoroutines(this, c => c == routine);
    }

    public void StopCoroutine(string methodName)
    {
      Engine.StopCoroutines(this, c => c.method == methodName);
    }

    public void StopAllCoroutines()
    {
      Engine.StopCoroutines(this, c => true);
    }

    public void Invoke(string methodName, float time)
    {
      Engine.AddInvoke(this, methodName, time, -1f);
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate)
    {
      Engine.AddInvoke(this, methodName, time, repeatRate);
    }

    public void CancelInvoke(string methodName)
    {
      Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public bool IsInvoking(string methodName)
    {
      return Engine.invokes.Exists(i => i.owner == this && i.method == methodName);
    }
  }
}
