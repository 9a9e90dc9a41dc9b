// Stand-in for Unity's object model: Object (with Unity's null rule), GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using SceneManagement = UnityEngine.SceneManagement;

namespace UnityEngine
{
  public enum HideFlags { None = 0, HideAndDontSave = 61 }

  public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

  public class Object
  {
    internal bool destroyed;
    private string objectName;

    public virtual string name { get { return objectName; } set { objectName = value; } }
    public HideFlags hideFlags { get; set; }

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

    public int GetInstanceID()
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

    public static Object Instantiate(Object original)
    {
      return Engine.Clone(original, null, false, null, null);
    }

    public static Object Instantiate(Object original, Transform parent)
    {
      return Engine.Clone(original, parent, false, null, null);
    }

    public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
    {
      return Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
      return Engine.Clone(original, null, false, position, rotation);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
    {
      return Engine.Clone(original, parent, false, position, rotation);
    }

    public static T Instantiate<T>(T original) where T : Object
    {
      return (T) Instantiate((Object) original);
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
      return (T) Instantiate((Object) original, parent);
    }

    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
    {
      return (T) Instantiate((Object) original, parent, worldPositionStays);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
      return (T) Instantiate((Object) original, position, rotation);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
      return (T) Instantiate((Object) original, position, rotation, parent);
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
      foreach (var o in Engine.LiveObjects(type, false)) return o;
      return null;
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
      var list = new List<T>();
      foreach (var o in Engine.LiveObjects(typeof(T), false)) list.Add((T) o);
      return list.ToArray();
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

    public GameObject() : this("New Game Object") {}

    public GameObject(string name) : this(name, new Type[0]) {}

    public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
    {
      Engine.AddRoot(this, Engine.SceneForNewRoot());
      foreach (var t in components)
        if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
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
    public string tag { get; set; }
    public int layer { get; set; }
    public bool activeSelf { get { return self; } }
    public bool activeInHierarchy { get { return Engine.ActiveInHierarchy(this); } }
    public SceneManagement.Scene scene { get { return Engine.SceneOf(this); } }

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

    public bool CompareTag(string t)
    {
      return tag == t;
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

    public Component GetComponent(Type type)
    {
      foreach (var c in components)
        if (!c.destroyed && type.IsInstanceOfType(c)) return c;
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
      return GetComponentInChildren<T>(false);
    }

    public T GetComponentInChildren<T>(bool includeInactive)
    {
      var all = GetComponentsInChildren<T>(includeInactive);
      return all.Length > 0 ? all[0] : default(T);
    }

    public T[] GetComponentsInChildren<T>()
    {
      return GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      var list = new List<T>();
      Engine.Collect(this, list, includeInactive);
      return list.ToArray();
    }

    public T GetComponentInParent<T>()
    {
      for (var t = tr; t != null; t = t.parent)
      {
        var c = t.gameObject.GetComponents<T>();
        if (c.Length > 0) return c[0];
      }
      return default(T);
    }

    public void SendMessage(string methodName)
    {
      SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, object value)
    {
      SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, SendMessageOptions options)
    {
      SendMessage(methodName, null, options);
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      var found = false;
      foreach (var c in components.ToArray())
        if (c is MonoBehaviour && !c.destroyed)
          found |= Engine.CallByName(c, methodName, value);
      if (!found && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public static GameObject Find(string name)
    {
      foreach (var g in Engine.AllGameObjects())
        if (g.activeInHierarchy && (g.name == name || (name.Contains("/") && Engine.PathOf(g).EndsWith(name.TrimStart('/')))))
          return g;
      return null;
    }

    public static GameObject FindWithTag(string tag)
    {
      return FindGameObjectWithTag(tag);
    }

    public static GameObject FindGameObjectWithTag(string tag)
    {
      var all = FindGameObjectsWithTag(tag);
      return all.Length > 0 ? all[0] : null;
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

    public bool CompareTag(string t)
    {
      return go.tag == t;
    }

    public T GetComponent<T>()
    {
      return go.GetComponent<T>();
    }

    public Component GetComponent(Type type)
    {
      return go.GetComponent(type);
    }

    public T[] GetComponents<T>()
    {
      return go.GetComponents<T>();
    }

    public T GetComponentInChildren<T>()
    {
      return go.GetComponentInChildren<T>();
    }

    public T GetComponentInChildren<T>(bool includeInactive)
    {
      return go.GetComponentInChildren<T>(includeInactive);
    }

    public T[] GetComponentsInChildren<T>()
    {
      return go.GetComponentsInChildren<T>();
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      return go.GetComponentsInChildren<T>(includeInactive);
    }

    public T GetComponentInParent<T>()
    {
      return go.GetComponentInParent<T>();
    }

    public void SendMessage(string methodName)
    {
      go.SendMessage(methodName);
    }

    public void SendMessage(string methodName, object value)
    {
      go.SendMessage(methodName, value);
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      go.SendMessage(methodName, value, options);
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

    public bool useGUILayout { get; set; }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
      return Engine.StartCoroutine(this, routine, null);
    }

    public Coroutine StartCoroutine(string methodName)
    {
      return StartCoroutine(methodName, null);
    }

    public Coroutine StartCoroutine(string methodName, object value)
    {
      var routine = Engine.CallReturning(this, methodName, value) as IEnumerator;
      return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
    }

    public void StopCoroutine(IEnumerator routine)
    {
      Engine.StopCoroutines(this, c => c.root == routine);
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

    public void CancelInvoke()
    {
      Engine.invokes.RemoveAll(i => i.owner == this);
    }

    public void CancelInvoke(string methodName)
    {
      Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public bool IsInvoking(string methodName)
    {
      return Engine.invokes.Exists(i => i.owner == this && i.method == methodName);
    }

    public static void print(object message)
    {
      Debug.Log(message);
    }
  }
}
