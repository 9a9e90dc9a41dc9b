// Stand-in for UnityEngine.SceneManagement: scenes are built by name from a table the host fills.
//
// Host contract:
//   SceneManager.SceneBuilders["Name"] = () => { var go = new GameObject("Name"); go.AddComponent<NameBehaviour>(); };
//   SceneManager.FieldRefs["Type.field"] = "prefab" | "own" | "hidden"   the scene or prefab file points that field at a prefab
//     (its placeholder is an asset) or at the object that carries the component, or holds that field's object hidden.
// LoadScene/LoadSceneAsync("Name") runs the builder during a later Frame(). While it runs, every root
// GameObject created belongs to the scene being loaded and stands for the scene file's object (GetComponent<T>
// on it adds a blank T it lacks), and each component added gets blank placeholders
// in its null serialized engine-object fields. After the builder returns the scene's objects get
// Awake/OnEnable, sceneLoaded is raised and the AsyncOperation completes. The first scene loaded becomes
// the active scene. An unknown name logs an error and the operation never completes.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
  public enum LoadSceneMode { Single, Additive }

  public struct Scene : IEquatable<Scene>
  {
    internal int handle;

    internal SceneData Data
    {
      get
      {
        var h = handle;
        return h == 0 ? null : Engine.Persistent.handle == h ? Engine.Persistent : Engine.scenes.Find(s => s.handle == h);
      }
    }

    public string name { get { return Data == null ? null : Data.name; } }
    public bool isLoaded { get { return Data != null; } }

    public GameObject[] GetRootGameObjects()
    {
      return Data == null ? new GameObject[0] : Data.roots.ToArray();
    }

    public bool Equals(Scene other)
    {
      return handle == other.handle;
    }

    public override bool Equals(object other)
    {
      return other is Scene && Equals((Scene) other);
    }

    public override int GetHashCode()
    {
      return handle;
    }

    public static bool operator ==(Scene a, Scene b)
    {
      return a.handle == b.handle;
    }

    public static bool operator !=(Scene a, Scene b)
    {
      return a.handle != b.handle;
    }
  }

  public static class SceneManager
  {
    public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
    public static readonly Dictionary<string, string> FieldRefs = new Dictionary<string, string>();

    private static readonly List<Action> pending = new List<Action>();

    public static event Action<Scene, LoadSceneMode> sceneLoaded;

    public static Scene GetActiveScene()
    {
      return Wrap(Engine.active);
    }

    public static Scene GetSceneByName(string name)
    {
      return Wrap(Engine.scenes.Find(s => s.name == name));
    }

    public static void LoadScene(string sceneName)
    {
      LoadSceneAsync(sceneName, LoadSceneMode.Single);
    }

    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
      return LoadSceneAsync(sceneName, LoadSceneMode.Single);
    }

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
      var op = new AsyncOperation();
      pending.Add(() => Build(sceneName, mode, op));
      return op;
    }

    public static AsyncOperation UnloadSceneAsync(Scene scene)
    {
      var op = new AsyncOperation();
      var data = scene.Data;
      if (data == null) return null;
      pending.Add(() =>
      {
        Unload(data);
        op.isDone = true;
      });
      return op;
    }

    public static AsyncOperation UnloadSceneAsync(string sceneName)
    {
      return UnloadSceneAsync(GetSceneByName(sceneName));
    }

    internal static Scene Wrap(SceneData s)
    {
      return new Scene { handle = s == null ? 0 : s.handle };
    }

    private static void Unload(SceneData data)
    {
      foreach (var root in data.roots.ToArray()) Engine.DestroyNow(root);
      Engine.scenes.Remove(data);
      if (Engine.active == data) Engine.active = Engine.scenes.Count > 0 ? Engine.scenes[0] : null;
    }

    private static void Build(string sceneName, LoadSceneMode mode, AsyncOperation op)
    {
      Action builder;
      if (!SceneBuilders.TryGetValue(sceneName, out builder))
      {
        Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        return;
      }
      if (mode == LoadSceneMode.Single)
        foreach (var s in Engine.scenes.ToArray()) Unload(s);
      var data = new SceneData { name = sceneName };
      Engine.scenes.Add(data);
      if (Engine.active == null || Engine.active == Engine.loose) Engine.active = data;
      Engine.building = data;
      Engine.suppress++;
      try { builder(); }
      catch (Exception e) { Debug.LogException(e); }
      finally
      {
        Engine.suppress--;
        Engine.building = null;
      }
      foreach (var root in data.roots.ToArray())
        if (root.activeInHierarchy) Engine.Activate(root);
      var loaded = sceneLoaded;
      if (loaded != null) Engine.Safe(() => loaded(Wrap(data), mode));
      op.isDone = true;
    }

    internal static void RunPending()
    {
      var now = pending.ToArray();
      pending.Clear();
      foreach (var a in now) Engine.Safe(a);
    }

    internal static void Clear()
    {
      SceneBuilders.Clear();
      pending.Clear();
      sceneLoaded = null;
    }
  }
}
