/*
 * Keeps typed key-value arguments in a GameObject that survives scene loads, so one scene can
 * store values before loading another scene that reads them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes {

  public class ArgsBehaviour : MonoBehaviour {
    private static GameObject instance;

    public const string ArgsObjectName = "__mf_scene_args";

    public Dictionary<string, bool> BoolArgs { get; set; }
    public Dictionary<string, int> IntArgs { get; set; }
    public Dictionary<string, long> LongArgs { get; set; }
    public Dictionary<string, string> StringArgs { get; set; }
    public Dictionary<string, object> ObjectArgs { get; set; }

    /// <summary>
    /// The dictionaries stay null until Clear runs or a caller assigns them.
    /// </summary>
    public void Clear() {
      BoolArgs = new Dictionary<string, bool>();
      IntArgs = new Dictionary<string, int>();
      LongArgs = new Dictionary<string, long>();
      StringArgs = new Dictionary<string, string>();
      ObjectArgs = new Dictionary<string, object>();
    }

    /// <summary>
    /// The ObjectArgs value under key as T, or default(T) when it is missing or of another type.
    /// </summary>
    public T GetObject<T>(string key) {
      // Checks ObjectArgs for null first, so a read before Clear or assignment returns default(T)
      // instead of throwing.
      return ObjectArgs != null && ObjectArgs.TryGetValue(key, out var value) && value is T result ? result : default(T);
    }

    public static ArgsBehaviour Instance {
      get {
        // Unity's null check is also true for a destroyed object, so a destroyed holder is
        // recreated. DontDestroyOnLoad keeps the holder and its arguments alive across scene
        // loads.
        if (null == instance) {
          instance = new GameObject(ArgsObjectName);
          instance.AddComponent<ArgsBehaviour>();
          GameObject.DontDestroyOnLoad(instance);
        }
        return instance.GetComponent<ArgsBehaviour>();
      }
    }

  } // class ArgsBehavior
}
