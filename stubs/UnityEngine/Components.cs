// Stand-in for Unity's built-in components: Camera, Renderer, Collider, Animator, AudioSource, ParticleSystem; they keep values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public sealed class Camera : Behaviour
  {
    public static Camera main
    {
      get
      {
        foreach (var o in Engine.LiveObjects(typeof(Camera)))
        {
          var c = (Camera) o;
          if (c.enabled && c.tag == "MainCamera") return c;
        }
        // When no enabled camera tagged MainCamera is live, this stub makes one and keeps it
        // across scene loads; Unity's Camera.main gives null then.
        var g = new GameObject("Main Camera") { tag = "MainCamera" };
        DontDestroyOnLoad(g);
        return g.AddComponent<Camera>();
      }
    }

    public static Camera current { get { return main; } }

    public float orthographicSize { get; set; } = 5f;

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
      // Returns the point unchanged here, as WorldToScreenPoint does; Unity maps between screen
      // pixels and world space through the camera.
      return position;
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
      return position;
    }

    public Vector3 WorldToViewportPoint(Vector3 position)
    {
      return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public Ray ScreenPointToRay(Vector3 position)
    {
      return new Ray(position, Vector3.forward);
    }
  }

  public class Renderer : Component
  {
    private Material[] mats = new Material[0];

    public bool enabled { get; set; } = true;
    public Material[] materials { get { return mats; } set { mats = value; } }
  }

  public class SkinnedMeshRenderer : Renderer
  {
  }

  public class Collider : Component
  {
    public bool enabled { get; set; } = true;
    internal virtual float Reach { get { return 0.5f; } }
  }

  public class CapsuleCollider : Collider
  {
    public float radius { get; set; } = 0.5f;
    internal override float Reach { get { return radius; } }
  }

  public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

  public sealed class CanvasRenderer : Component
  {
    public float alpha { get; private set; } = 1f;

    public void SetAlpha(float value) { alpha = value; }
  }

  public sealed class Animation : Behaviour
  {
    public bool isPlaying { get; private set; }

    public bool Play() { return isPlaying = true; }
    public void Stop() { isPlaying = false; }
  }

  public sealed class AndroidJavaClass
  {
    public AndroidJavaClass(string className)
    {
      throw new Exception("AndroidJavaClass: Java is only available on Android");
    }

    public void CallStatic(string methodName, params object[] args) {}
    public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
  }

  public class RuntimeAnimatorController : Object
  {
    /// <summary>
    /// Always empty in this stub; Unity lists the controller's clips.
    /// </summary>
    public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
  }

  public class AnimationClip : Object
  {
    public float length { get; set; }
  }

  public class Animator : Behaviour
  {
    private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

    public float speed { get; set; } = 1f;
    public RuntimeAnimatorController runtimeAnimatorController { get; set; }

    public void SetTrigger(string name) { parameters[name] = true; }
    public void SetBool(string name, bool value) { parameters[name] = value; }
    public void SetInteger(string name, int value) { parameters[name] = value; }

    public float GetTime() { return 0f; }
    public void SetTime(double time) {}
    public void ForceStateNormalizedTime(float normalizedTime) {}

    public int GetInteger(string name)
    {
      object v;
      return parameters.TryGetValue(name, out v) && v is int ? (int) v : 0;
    }
  }

  public class AnimationCurve
  {
    /// <summary>
    /// Always 0 in this stub; Unity interpolates between the curve's keys.
    /// </summary>
    public float Evaluate(float time) { return 0f; }
  }

  public sealed class AudioSource : Behaviour
  {
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
  }

  public sealed class ParticleSystem : Component
  {
    public struct Particle
    {
      public Vector3 position { get; set; }
      public float remainingLifetime { get; set; }
      public float startLifetime { get; set; }
    }

    public int particleCount { get { return 0; } }

    public int GetParticles(Particle[] particles) { return 0; }
    public void SetParticles(Particle[] particles, int size) {}
  }
}
