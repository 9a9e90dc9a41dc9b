// Stand-in for Unity's Time and the things a coroutine can yield: Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation, CustomYieldInstruction.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public static class Time
  {
    public static float time { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float deltaTime { get; private set; }
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; private set; }
    public static float realtimeSinceStartup { get { return (float) EngineLoop.Now; } }

    internal static void Advance(float dt)
    {
      frameCount++;
      unscaledTime += dt;
      // No cap here; Unity limits deltaTime to Time.maximumDeltaTime.
      deltaTime = dt * timeScale;
      time += deltaTime;
    }
  }

  public class YieldInstruction
  {
  }

  public sealed class Coroutine : YieldInstruction
  {
    internal MonoBehaviour owner;
    internal bool hostOwned, done, endOfFrame;
    internal string method;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal float until;
    internal int lastStep;
  }

  public sealed class WaitForSeconds : YieldInstruction
  {
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
      this.seconds = seconds;
    }
  }

  public sealed class WaitForEndOfFrame : YieldInstruction
  {
  }

  public abstract class CustomYieldInstruction : IEnumerator
  {
    public abstract bool keepWaiting { get; }

    public object Current { get { return null; } }

    public bool MoveNext()
    {
      return keepWaiting;
    }

    public void Reset()
    {
    }
  }

  public class WaitForSecondsRealtime : CustomYieldInstruction
  {
    private readonly float seconds;
    private float until = -1;

    public WaitForSecondsRealtime(float time)
    {
      seconds = time;
    }

    public override bool keepWaiting
    {
      get
      {
        if (until < 0) until = Time.realtimeSinceStartup + seconds;
        if (Time.realtimeSinceStartup < until) return true;
        until = -1;
        return false;
      }
    }
  }

  public class AsyncOperation : YieldInstruction
  {
    public bool isDone { get; internal set; }
    /// <summary>
    /// Jumps from 0 to 1 in this stub; Unity reports partial progress while loading.
    /// </summary>
    public float progress { get { return isDone ? 1f : 0f; } }
  }

  public class ResourceRequest : AsyncOperation
  {
    public Object asset { get; internal set; }
  }

  public class AssetBundleRequest : AsyncOperation
  {
    public Object asset { get; internal set; }
  }
}
