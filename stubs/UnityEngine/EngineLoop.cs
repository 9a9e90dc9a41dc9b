// Stand-in for Unity's player loop: the frame loop a host drives, behaviour lifecycle, coroutines, Invoke, Destroy, Instantiate and blank placeholders.
//
// Host contract:
//   EngineLoop.Frame()                    runs one frame; the thread that calls it is the main thread.
//   EngineLoop.RunUntil(done, seconds)    Frame() every ~5 ms until done() or the timeout; returns done().
//   EngineLoop.Post(action)               thread-safe; the action runs on the main thread in the next Frame().
//   EngineLoop.StartCoroutine(routine)    a coroutine owned by no behaviour.
//   EngineLoop.Reset()                    destroys all objects and scenes, clears SceneManager.SceneBuilders, posts and PlayerPrefs memory.
// A frame: posted actions, pending scene loads/unloads, Start, FixedUpdate, Update, Invoke, coroutines,
// LateUpdate, WaitForEndOfFrame coroutines, then the objects Destroy()ed are destroyed.
// Blank placeholders: a component added while a scene builder runs, or made for a Resources prefab, gets
// its null serialized fields filled (see Fill); GetComponent/GetComponentInChildren on a placeholder
// GameObject adds a blank component. A host presses a control with button.onClick.Invoke(), toggle.isOn,
// or by calling the IPointerDownHandler/IPointerUpHandler components of an object with a PointerEventData.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
  public static class EngineLoop
  {
    private static readonly object gate = new object();
    private static List<Action> posted = new List<Action>();
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static double lastFrame = -1;

    public static void Post(Action action)
    {
      lock (gate) posted.Add(action);
    }

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
      return Engine.StartCoroutine(null, routine, null);
    }

    internal static double Now { get { return clock.Elapsed.TotalSeconds; } }

    public static void Frame()
    {
      var now = Now;
      var dt = lastFrame < 0 ? 0.02f : (float) Math.Min(now - lastFrame, 0.3333);
      lastFrame = now;
      Time.Advance(dt);

      List<Action> actions;
      lock (gate)
      {
        actions = posted;
        posted = new List<Action>();
      }
      foreach (var a in actions) Engine.Safe(a);

      SceneManager.RunPending();

      var behaviours = Engine.Behaviours();
      foreach (var b in behaviours)
        if (!b.started && b.enableCalled && !b.destroyed)
        {
          b.started = true;
          Engine.Call(b, "Start");
        }
      // FixedUpdate runs exactly once per frame here, before Update; Unity calls it zero or more
      // times per frame at a fixed timestep.
      Engine.CallStarted(behaviours, "FixedUpdate");
      Physics.StepTriggers();
      Engine.CallStarted(behaviours, "Update");
      Engine.RunInvokes();
      Engine.StepCoroutines(false);
      Engine.CallStarted(behaviours, "LateUpdate");
      Engine.StepCoroutines(true);
      Engine.RunDestroys();
    }

    public static bool RunUntil(Func<bool> done, double timeoutSeconds)
    {
      var end = Now + timeoutSeconds;
      while (!done() && Now < end)
      {
        Frame();
        if (done()) break;
        Thread.Sleep(5);
      }
      return done();
    }

    private static int runs;

    // Work that a run left behind (a thread-pool timer, a late reply) does nothing in a later run.
    internal static Action ThisRun(Action action)
    {
      var run = runs;
      return () => { if (run == runs) action(); };
    }

    public static void Reset()
    {
      runs++;
      foreach (var g in Engine.Roots()) Engine.Safe(() => Engine.DestroyNow(g));
      Engine.Clear();
      SceneManager.Clear();
      lock (gate) posted.Clear();
      PlayerPrefs.Clear();
      Resources.cache.Clear();
      Physics.Clear();
    }
  }

  internal sealed class SceneData
  {
    private static int nextHandle;
    internal readonly int handle = ++nextHandle;
    internal string name;
    internal readonly List<GameObject> roots = new List<GameObject>();
  }

  internal sealed class InvokeEntry
  {
    internal MonoBehaviour owner;
    internal string method;
    internal float at, repeat;
  }

  internal static class Engine
  {
    internal const int FillDepth = 3;
    internal static readonly List<SceneData> scenes = new List<SceneData>();
    internal static SceneData active, building, loose;
    internal static readonly SceneData Persistent = new SceneData { name = "DontDestroyOnLoad" };
    internal static int suppress;
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
    private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
    private static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

    internal static bool Building { get { return building != null; } }

    // Engine types keep all their state; the game's own types keep only their serialized fields.
    private static bool Own(Type t)
    {
      return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine."));
    }

    internal static void Safe(Action a)
    {
      try { a(); }
      catch (Exception e) { Debug.LogException(e); }
    }

    internal static void Clear()
    {
      scenes.Clear();
      Persistent.roots.Clear();
      active = building = loose = null;
      suppress = 0;
      coroutines.Clear();
      invokes.Clear();
      doomed.Clear();
    }

    // ---- scenes and hierarchy ----

    internal static SceneData SceneForNewRoot()
    {
      if (building != null) return building;
      if (active != null) return active;
      if (loose == null)
      {
        loose = new SceneData { name = "" };
        scenes.Add(loose);
        active = loose;
      }
      return loose;
    }

    internal static void AddRoot(GameObject g, SceneData s)
    {
      g.sceneData = s;
      if (s != null) s.roots.Add(g);
    }

    internal static void MoveToScene(GameObject root, SceneData s)
    {
      if (root.sceneData != null) root.sceneData.roots.Remove(root);
      AddRoot(root, s);
    }

    internal static IEnumerable<GameObject> Roots()
    {
      var list = new List<GameObject>(Persistent.roots);
      foreach (var s in scenes) list.AddRange(s.roots);
      return list;
    }

    internal static IEnumerable<GameObject> AllGameObjects()
    {
      var list = new List<GameObject>();
      foreach (var r in Roots()) Walk(r, list);
      return list;
    }

    private static void Walk(GameObject g, List<GameObject> list)
    {
      list.Add(g);
      foreach (var c in g.transform.children) Walk(c.gameObject, list);
    }

    internal static string PathOf(GameObject g)
    {
      var p = g.transform.parent;
      return p == null ? g.name : PathOf(p.gameObject) + "/" + g.name;
    }

    internal static IEnumerable<Object> LiveObjects(Type type)
    {
      foreach (var g in AllGameObjects())
      {
        if (!g.activeInHierarchy) continue;
        if (type.IsInstanceOfType(g)) yield return g;
        foreach (var c in g.components.ToArray())
          if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
      }
    }

    internal static List<MonoBehaviour> Behaviours()
    {
      var list = new List<MonoBehaviour>();
      foreach (var g in AllGameObjects())
        if (g.activeInHierarchy)
          foreach (var c in g.components)
            if (c is MonoBehaviour) list.Add((MonoBehaviour) c);
      return list;
    }

    internal static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
    {
      if (!includeInactive && !g.activeInHierarchy) return;
      foreach (var c in g.components)
        if (!c.destroyed && c is T) list.Add((T) (object) c);
      foreach (var t in g.transform.children.ToArray()) Collect(t.gameObject, list, includeInactive);
    }

    internal static bool ActiveInHierarchy(GameObject g)
    {
      for (var t = g.transform; t != null; t = t.parentT)
      {
        var o = t.gameObject;
        if (!o.self || o.destroyed) return false;
        if (t.parentT == null) return !o.asset;
      }
      return false;
    }

    internal static void Reparent(GameObject g, Transform p)
    {
      var was = g.activeInHierarchy;
      var t = g.transform;
      if (t.parentT != null) t.parentT.children.Remove(t);
      else if (g.sceneData != null) g.sceneData.roots.Remove(g);
      var scene = t.root.gameObject.sceneData;
      t.parentT = p;
      g.sceneData = null;
      if (p != null)
      {
        p.children.Add(t);
        if (p.gameObject.asset) g.asset = true;
      }
      else AddRoot(g, scene ?? SceneForNewRoot());
      var now = g.activeInHierarchy;
      if (was == now) return;
      if (now) Activate(g);
      else Deactivate(g);
    }

    // ---- lifecycle ----

    // Children (where a scene's placeholders sit) wake before their parent, so a behaviour's Awake finds
    // the objects its fields refer to already awake.
    internal static void Activate(GameObject g)
    {
      if (suppress > 0) return;
      foreach (var t in g.transform.children.ToArray())
        if (t.gameObject.self && g.activeInHierarchy) Activate(t.gameObject);
      foreach (var c in g.components.ToArray())
      {
        var b = c as MonoBehaviour;
        if (b == null || b.destroyed) continue;
        if (!b.awoken)
        {
          b.awoken = true;
          Call(b, "Awake");
        }
        if (b.on && !b.enableCalled && !b.destroyed && g.activeInHierarchy)
        {
          b.enableCalled = true;
          Call(b, "OnEnable");
        }
      }
    }

    internal static void Deactivate(GameObject g)
    {
      if (suppress > 0) return;
      foreach (var c in g.components.ToArray())
      {
        var b = c as MonoBehaviour;
        if (b == null) continue;
        StopCoroutines(b, r => true);
        if (b.enableCalled)
        {
          b.enableCalled = false;
          Call(b, "OnDisable");
        }
      }
      foreach (var t in g.transform.children.ToArray())
        if (t.gameObject.self) Deactivate(t.gameObject);
    }

    internal static void EnabledChanged(Behaviour c)
    {
      var b = c as MonoBehaviour;
      if (b == null || suppress > 0 || !b.gameObject.activeInHierarchy) return;
      if (b.on && !b.enableCalled)
      {
        b.enableCalled = true;
        Call(b, "OnEnable");
      }
      else if (!b.on && b.enableCalled)
      {
        b.enableCalled = false;
        Call(b, "OnDisable");
      }
    }

    internal static Component AddComponent(GameObject g, Type type, int fill)
    {
      // Gives back the object's existing transform in this stub; Unity does not add a second
      // Transform, logs an error and returns null.
      if (type == typeof(Transform) || type == typeof(RectTransform)) return g.transform;
      var c = (Component) Activator.CreateInstance(type, true);
      c.go = g;
      g.components.Add(c);
      if (fill >= 0) Fill(c, fill, g);
      foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
        if (g.GetComponent(r.m_Type0) == null && !r.m_Type0.IsAbstract) AddComponent(g, r.m_Type0, fill);
      if (g.activeInHierarchy && suppress == 0 && c is MonoBehaviour)
      {
        var b = (MonoBehaviour) c;
        b.awoken = true;
        Call(b, "Awake");
        if (b.on && !b.destroyed && g.activeInHierarchy)
        {
          b.enableCalled = true;
          Call(b, "OnEnable");
        }
      }
      return c;
    }

    internal static void DestroyLater(Object o, float t)
    {
      doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
    }

    internal static void RunDestroys()
    {
      var due = doomed.FindAll(p => p.Value <= Time.time);
      doomed.RemoveAll(p => p.Value <= Time.time);
      foreach (var p in due)
        if (!p.Key.destroyed) DestroyNow(p.Key);
    }

    internal static void DestroyNow(Object o)
    {
      var g = o as GameObject;
      if (g != null)
      {
        if (g.destroyed) return;
        if (g.activeInHierarchy) Deactivate(g);
        DestroyTree(g);
        var t = g.transform;
        if (t.parentT != null) t.parentT.children.Remove(t);
        else if (g.sceneData != null) g.sceneData.roots.Remove(g);
        return;
      }
      var c = o as Component;
      if (c != null && c.go != null)
      {
        // Destroying a Transform destroys its whole GameObject in this stub; Unity refuses to
        // destroy a Transform and logs an error.
        if (c is Transform)
        {
          DestroyNow(c.go);
          return;
        }
        var b = c as MonoBehaviour;
        if (b != null)
        {
          StopCoroutines(b, r => true);
          invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
          if (b.enableCalled)
          {
            b.enableCalled = false;
            Call(b, "OnDisable");
          }
          if (b.awoken) Call(b, "OnDestroy");
        }
        c.go.components.Remove(c);
      }
      o.destroyed = true;
    }

    private static void DestroyTree(GameObject g)
    {
      foreach (var c in g.components.ToArray())
      {
        var b = c as MonoBehaviour;
        if (b != null)
        {
          StopCoroutines(b, r => true);
          invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
          if (b.awoken) Call(b, "OnDestroy");
        }
        c.destroyed = true;
      }
      foreach (var t in g.transform.children.ToArray()) DestroyTree(t.gameObject);
      g.destroyed = true;
    }

    // ---- reflection ----

    private static MethodInfo Find(Type type, string name, int args)
    {
      var key = Tuple.Create(type, name, args);
      MethodInfo m;
      lock (methods)
      {
        if (methods.TryGetValue(key, out m)) return m;
        for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
          foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (candidate.Name == name && candidate.GetParameters().Length == args)
            {
              m = candidate;
              break;
            }
        methods[key] = m;
      }
      return m;
    }

    internal static void CallStarted(List<MonoBehaviour> behaviours, string name)
    {
      foreach (var b in behaviours)
        if (b.started && b.enableCalled && !b.destroyed) Call(b, name);
    }

    internal static void Call(MonoBehaviour b, string name, object arg)
    {
      var m = Find(b.GetType(), name, 1);
      if (m == null || b.destroyed) return;
      try { m.Invoke(b, new[] { arg }); }
      catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    internal static void Call(MonoBehaviour b, string name)
    {
      var m = Find(b.GetType(), name, 0);
      if (m == null) return;
      try
      {
        var r = m.Invoke(b, null) as IEnumerator;
        // Any message method that returns an IEnumerator, Awake and Update included, starts as a
        // coroutine here; Unity allows this for Start but not for Awake or Update.
        if (r != null) StartCoroutine(b, r, null);
      }
      catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    internal static bool CallByName(Component c, string name, object value)
    {
      var m = Find(c.GetType(), name, 1) ?? Find(c.GetType(), name, 0);
      if (m == null) return false;
      try { m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null); }
      catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
      return true;
    }

    internal static object CallReturning(Component c, string name, object value)
    {
      var m = value == null ? Find(c.GetType(), name, 0) ?? Find(c.GetType(), name, 1) : Find(c.GetType(), name, 1);
      if (m == null)
      {
        Debug.LogError("Coroutine '" + name + "' couldn't be started!");
        return null;
      }
      return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
    }

    // ---- coroutines and Invoke ----

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
    {
      if (routine == null) return null;
      if (owner != null && !owner.gameObject.activeInHierarchy)
      {
        Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
        return null;
      }
      var co = new Coroutine { owner = owner, hostOwned = owner == null, method = method };
      co.stack.Push(routine);
      coroutines.Add(co);
      Step(co);
      return co;
    }

    internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
    {
      foreach (var co in coroutines.ToArray())
        if (!co.hostOwned && ReferenceEquals(co.owner, owner) && match(co)) Finish(co);
    }

    private static void Finish(Coroutine co)
    {
      co.done = true;
      coroutines.Remove(co);
    }

    internal static void StepCoroutines(bool endOfFrame)
    {
      foreach (var co in coroutines.ToArray())
      {
        if (co.done || co.endOfFrame != endOfFrame || (!endOfFrame && co.lastStep == Time.frameCount)) continue;
        if (!co.hostOwned && (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy))
        {
          Finish(co);
          continue;
        }
        if (Waiting(co)) continue;
        Step(co);
      }
    }

    private static bool Waiting(Coroutine co)
    {
      var w = co.wait;
      if (w == null) return false;
      if (w is WaitForSeconds) return Time.time < co.until;
      var c = w as Coroutine;
      if (c != null) return !c.done;
      var a = w as AsyncOperation;
      if (a != null) return !a.isDone;
      var y = w as CustomYieldInstruction;
      if (y != null) return y.keepWaiting;
      return false;
    }

    private static void Step(Coroutine co)
    {
      co.lastStep = Time.frameCount;
      co.wait = null;
      co.endOfFrame = false;
      while (co.stack.Count > 0)
      {
        var top = co.stack.Peek();
        bool more;
        try { more = top.MoveNext(); }
        catch (Exception e)
        {
          Debug.LogException(e);
          Finish(co);
          return;
        }
        if (co.done) return;
        if (!more)
        {
          co.stack.Pop();
          continue;
        }
        var y = top.Current;
        var s = y as WaitForSeconds;
        if (s != null) co.until = Time.time + s.seconds;
        if (y is WaitForEndOfFrame) co.endOfFrame = true;
        var nested = y as IEnumerator;
        if (nested != null && !(y is CustomYieldInstruction))
        {
          co.stack.Push(nested);
          continue;
        }
        co.wait = y;
        return;
      }
      Finish(co);
    }

    internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
    {
      invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
    }

    internal static void RunInvokes()
    {
      foreach (var i in invokes.ToArray())
      {
        if (i.at > Time.time || !invokes.Contains(i)) continue;
        if (i.owner.destroyed)
        {
          invokes.Remove(i);
          continue;
        }
        if (i.repeat < 0) invokes.Remove(i);
        else i.at += Math.Max(i.repeat, 0.001f);
        if (Find(i.owner.GetType(), i.method, 0) == null) Debug.LogError("Trying to Invoke method: " + i.method + " couldn't be called.");
        else CallByName(i.owner, i.method, null);
      }
    }

    // ---- Instantiate ----

    internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
    {
      if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
      var src = original as GameObject ?? (original as Component)?.gameObject;
      if (src == null)
      {
        var copy = original.ShallowCopy();
        copy.name = original.name + "(Clone)";
        return copy;
      }
      var map = new Dictionary<Object, Object>();
      GameObject root;
      suppress++;
      try
      {
        root = CopyTree(src, map);
        foreach (var pair in map)
          if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
        root.name = src.name + "(Clone)";
        AddRoot(root, SceneForNewRoot());
        if (parent != null) root.transform.SetParent(parent, false);
        if (pos.HasValue) root.transform.position = pos.Value;
        if (rot.HasValue) root.transform.rotation = rot.Value;
      }
      finally { suppress--; }
      if (root.activeInHierarchy) Activate(root);
      return original is GameObject ? root : map[original];
    }

    private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
    {
      var g = new GameObject(src.name, src.transform is RectTransform)
      {
        self = src.self, tag = src.tag, placeholder = src.placeholder, layer = src.layer
      };
      map[src] = g;
      map[src.transform] = g.transform;
      g.transform.CopyFrom(src.transform);
      foreach (var c in src.components)
      {
        if (c is Transform || c.destroyed) continue;
        var copy = (Component) Activator.CreateInstance(c.GetType(), true);
        copy.go = g;
        if (c is Behaviour) ((Behaviour) copy).on = ((Behaviour) c).on;
        g.components.Add(copy);
        map[c] = copy;
      }
      foreach (var t in src.transform.children)
      {
        var child = CopyTree(t.gameObject, map);
        child.transform.parentT = g.transform;
        g.transform.children.Add(child.transform);
      }
      return g;
    }

    private static IEnumerable<FieldInfo> Fields(Type type, bool serializedOnly)
    {
      for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (Own(t))
          {
            if (!serializedOnly && !f.IsInitOnly && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) yield return f;
            continue;
          }
          if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
          if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
          if (Serializable(f.FieldType)) yield return f;
        }
    }

    private static bool Serializable(Type t)
    {
      if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType()) && !t.GetElementType().IsArray;
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
      if (Own(t)) return !typeof(Events.UnityEventBase).IsAssignableFrom(t);
      return !t.IsGenericType && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
    }

    private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
      foreach (var f in Fields(src.GetType(), false)) f.SetValue(dst, Remap(f.GetValue(src), map, depth));
    }

    private static object Remap(object v, Dictionary<Object, Object> map, int depth)
    {
      if (v == null) return null;
      var o = v as Object;
      if (o != null)
      {
        Object m;
        return map.TryGetValue(o, out m) ? m : o;
      }
      var a = v as Array;
      if (a != null)
      {
        var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
        for (var i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth), i);
        return copy;
      }
      var t = v.GetType();
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
      {
        var list = (IList) Activator.CreateInstance(t);
        foreach (var e in (IList) v) list.Add(Remap(e, map, depth));
        return list;
      }
      if (!t.IsValueType && t != typeof(string) && depth < 5 && Serializable(t) && !Own(t) && t.GetConstructor(Type.EmptyTypes) != null)
      {
        var copy = Activator.CreateInstance(t);
        foreach (var f in Fields(t, true)) f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
        return copy;
      }
      return v;
    }

    // ---- blank placeholders ----

    private static readonly HashSet<Type> filling = new HashSet<Type>();

    // Gives null serialized fields what a scene or prefab would hold: "" for strings, empty arrays and
    // lists, new serializable objects, and blank engine objects. Game behaviours nest `depth` deep and
    // never inside one of their own type.
    internal static void Fill(object c, int depth, GameObject owner)
    {
      if (!filling.Add(c.GetType())) return;
      try
      {
        foreach (var f in Fields(c.GetType(), true)) FillField(c, f, depth, owner);
      }
      finally { filling.Remove(c.GetType()); }
    }

    private static void FillField(object c, FieldInfo f, int depth, GameObject owner)
    {
      // A list of scene objects holds as many blank ones as the component's serialized `<name>Count` says.
      var count = c.GetType().GetField(f.Name + "Count", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (f.GetValue(c) is List<GameObject> list && list.Count == 0 && count != null && count.FieldType == typeof(int))
        while (list.Count < (int) count.GetValue(c)) list.Add(NewPlaceholder(f.Name + list.Count, owner));
      if (f.GetValue(c) != null) return;
      var t = f.FieldType;
      if (t == typeof(string)) f.SetValue(c, "");
      else if (t.IsArray || t.IsGenericType)
      {
        // An inspector array of engine objects or serializable entries holds ten blank ones (pips, digits,
        // icons), a list of engine objects four (slots).
        var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        // A freshly added component's null arrays and lists stay empty in Unity, while this stub
        // fills them with blank items: ten for an array of engine objects or serializable entries,
        // four for a list of engine objects.
        var engine = typeof(Object).IsAssignableFrom(e) && (Own(e) || (depth > 0 && !filling.Contains(e)));
        var plain = t.IsArray && !typeof(Object).IsAssignableFrom(e) && e.IsDefined(typeof(SerializableAttribute), false) && !filling.Contains(e);
        var n = engine ? (t.IsArray ? 10 : 4) : plain ? 10 : 0;
        var items = t.IsArray ? Array.CreateInstance(e, n) : Activator.CreateInstance(t);
        var holder = engine ? NewPlaceholder(f.Name, owner) : null;
        for (var i = 0; i < n; i++)
        {
          object item = engine ? Blank(e, holder, f.Name + i, depth, false) : Activator.CreateInstance(e);
          if (plain) Fill(item, depth, owner);
          if (t.IsArray) ((IList) items)[i] = item;
          else ((IList) items).Add(item);
        }
        f.SetValue(c, items);
      }
      else if (typeof(Object).IsAssignableFrom(t))
      {
        // The scene or prefab file may point the field at a prefab (an asset: in no scene, no frame calls) or at the object's own root,
        // or hold its object hidden.
        string to;
        SceneManager.FieldRefs.TryGetValue(c.GetType().Name + "." + f.Name, out to);
        if (to == "own") f.SetValue(c, t == typeof(GameObject) ? (object) owner : owner.transform);
        else if (Own(t) || (depth > 0 && !filling.Contains(t))) f.SetValue(c, Blank(t, to == "prefab" ? null : owner, f.Name, depth));
        if (to == "hidden") ((f.GetValue(c) as Component)?.gameObject ?? (GameObject) f.GetValue(c)).SetActive(false);
      }
      else if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) != null && !filling.Contains(t))
      {
        var plain = Activator.CreateInstance(t);
        Fill(plain, depth, owner);
        f.SetValue(c, plain);
      }
    }

    internal static GameObject NewPlaceholder(string name, GameObject owner, bool panel = true)
    {
      var g = new GameObject(name, true) { placeholder = true };
      if (owner == null)
      {
        g.asset = true;
        return g;
      }
      // It sits in a blank panel of its own, not straight under the component that names it (items of
      // an inspector list sit side by side in theirs).
      var parent = panel ? NewPlaceholder(name + "Panel", owner, false) : owner;
      g.transform.parentT = parent.transform;
      parent.transform.children.Add(g.transform);
      g.asset = owner.asset;
      return g;
    }

    private static Object Blank(Type t, GameObject owner, string name, int depth, bool panel = true)
    {
      if (t == typeof(GameObject)) return NewPlaceholder(name, owner, panel);
      if (typeof(Transform).IsAssignableFrom(t)) return NewPlaceholder(name, owner, panel).transform;
      if (typeof(Component).IsAssignableFrom(t))
      {
        if (t.IsAbstract) return null;
        return AddComponent(NewPlaceholder(name, owner, panel), t, depth - 1);
      }
      var asset = BlankAsset(t);
      if (asset != null) asset.name = name;
      return asset;
    }

    internal static Object BlankAsset(Type t)
    {
      if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1);
      if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
      if (t == typeof(Object) || t == typeof(GameObject)) return NewPlaceholder("", null);
      if (t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
      return (Object) Activator.CreateInstance(t, true);
    }
  }
}
