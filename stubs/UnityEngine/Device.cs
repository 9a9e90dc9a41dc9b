// Stand-in for Unity's device and runtime services: Debug, Application, SystemInfo, PlayerPrefs, Screen, Input (location, compass, gyro, mouse) and settings.
//
// Host contract: a fix is given by setting Input.location.lastData (a LocationInfo with settable fields);
// Input.location.Start() switches status to Failed unless isEnabledByUser, else to Running once there is a
// fix and Initializing until then (the first fix then makes it Running). Application.internetReachability,
// Input.compass.trueHeading/headingAccuracy, Input.gyro.gravity, Input.mousePosition
// and Input.SetMouseButton(button, down) are settable likewise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
  public static class Debug
  {
    public static bool isDebugBuild { get { return false; } }

    public static void Log(object message)
    {
      Console.WriteLine(message);
    }

    public static void LogFormat(string format, params object[] args)
    {
      Log(string.Format(format, args));
    }

    public static void LogWarning(object message)
    {
      Console.WriteLine("Warning: " + message);
    }

    public static void LogError(object message)
    {
      Console.WriteLine("Error: " + message);
    }

    public static void LogException(Exception exception)
    {
      Console.WriteLine("Exception: " + exception);
    }
  }

  public enum RuntimePlatform
  {
    OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
    LinuxPlayer = 13, LinuxEditor = 16
  }

  public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

  public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

  public static class Application
  {
    /// <summary>
    /// Fixed to LinuxPlayer in this stub; Unity reports the platform that is actually running.
    /// </summary>
    public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    public static string version { get { return "1.0"; } }
    public static int targetFrameRate { get; set; } = -1;
    public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    /// <summary>
    /// The working directory in this stub; Unity gives a per-application data folder.
    /// </summary>
    public static string persistentDataPath { get { return Directory.GetCurrentDirectory(); } }
    public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

    public static void OpenURL(string url)
    {
      // Only logs the URL in this stub; Unity opens it.
      Debug.Log("Application.OpenURL " + url);
    }
  }

  public static class SystemInfo
  {
    public static int systemMemorySize { get { return 2048; } }
    public static bool supportsGyroscope { get { return false; } }

    public static string deviceUniqueIdentifier
    {
      get
      {
        // Made by hashing the working directory path, so it stays the same for one directory;
        // Unity gives an identifier of the device.
        using (var sha = SHA1.Create())
          return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(Directory.GetCurrentDirectory()))).ToLowerInvariant();
      }
    }
  }

  public static class PlayerPrefs
  {
    /// <summary>
    /// A relative path, so prefs live in a JSON file in the working directory and reach disk only
    /// on Save; Unity also writes them when the application quits.
    /// </summary>
    private const string FileName = "playerprefs.json";
    private static Dictionary<string, string> values;

    private static Dictionary<string, string> Values
    {
      get
      {
        if (values == null)
          values = File.Exists(FileName)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
            : new Dictionary<string, string>();
        return values;
      }
    }

    private static string Get(string key, char type)
    {
      string v;
      return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
      var v = Get(key, 'i');
      return v == null ? defaultValue : int.Parse(v);
    }

    public static string GetString(string key, string defaultValue = "")
    {
      return Get(key, 's') ?? defaultValue;
    }

    public static void SetInt(string key, int value)
    {
      Values[key] = "i" + value;
    }

    public static void SetString(string key, string value)
    {
      Values[key] = "s" + value;
    }

    public static void DeleteKey(string key)
    {
      Values.Remove(key);
    }

    public static void DeleteAll()
    {
      Values.Clear();
    }

    public static void Save()
    {
      File.WriteAllText(FileName, JsonSerializer.Serialize(Values));
    }

    // The next read loads the saved file again, as a new run of the player does.
    internal static void Clear()
    {
      values = null;
    }
  }

  public static class Screen
  {
    public static int width { get; private set; } = 1080;
    public static int height { get; private set; } = 1920;
    public static float dpi { get { return 320f; } }

    public static void SetResolution(int w, int h, bool fullscreen)
    {
      width = w;
      height = h;
    }
  }

  public static class QualitySettings
  {
    /// <summary>
    /// Ignores its arguments in this stub; Unity switches the quality level.
    /// </summary>
    public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
    {
    }
  }

  public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

  public struct LocationInfo
  {
    public float latitude { get; set; }
    public float longitude { get; set; }
    public float altitude { get; set; }
    public float horizontalAccuracy { get; set; }
    public double timestamp { get; set; }
  }

  public class LocationService
  {
    private LocationInfo data;
    private bool hasFix;

    public bool isEnabledByUser { get; set; } = true;
    public LocationServiceStatus status { get; set; }

    public LocationInfo lastData
    {
      get { return data; }
      set
      {
        data = value;
        hasFix = true;
        if (status == LocationServiceStatus.Initializing) status = LocationServiceStatus.Running;
      }
    }

    public void Start()
    {
      status = !isEnabledByUser ? LocationServiceStatus.Failed : hasFix ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;
    }

    public void Stop()
    {
      status = LocationServiceStatus.Stopped;
    }
  }

  public class Compass
  {
    public bool enabled { get; set; }
    public float trueHeading { get; set; }
    public float headingAccuracy { get; set; }
  }

  public class Gyroscope
  {
    public bool enabled { get; set; }
    public Vector3 gravity { get; set; } = new Vector3(0, 0, -1);
  }

  public enum KeyCode { None = 0, A = 97, D = 100, E = 101, Q = 113, S = 115, W = 119 }

  public static class Input
  {
    private static readonly bool[] held = new bool[3];
    private static readonly bool[] now = new bool[3];
    private static readonly bool[] before = new bool[3];
    private static int seenFrame;

    public static readonly LocationService location = new LocationService();
    public static readonly Compass compass = new Compass();
    public static readonly Gyroscope gyro = new Gyroscope();
    public static Vector3 mousePosition { get; set; }
    /// <summary>
    /// Always 0 here, and GetKey is always false; Unity reports real touches and keys.
    /// </summary>
    public static int touchCount { get { return 0; } }

    public static void SetMouseButton(int button, bool down)
    {
      held[button] = down;
    }

    // A frame sees the buttons as they were set before it, and compares them with the frame before.
    private static void Sync()
    {
      if (seenFrame == Time.frameCount) return;
      seenFrame = Time.frameCount;
      Array.Copy(now, before, now.Length);
      Array.Copy(held, now, held.Length);
    }

    public static bool GetMouseButton(int button)
    {
      Sync();
      return now[button];
    }

    public static bool GetMouseButtonDown(int button)
    {
      Sync();
      return now[button] && !before[button];
    }

    public static bool GetMouseButtonUp(int button)
    {
      Sync();
      return !now[button] && before[button];
    }

    public static bool GetKey(KeyCode key)
    {
      return false;
    }
  }

  public static class Handheld
  {
    public static void Vibrate()
    {
      Debug.Log("Handheld.Vibrate");
    }
  }

  public static class AudioListener
  {
    public static float volume { get; set; } = 1f;
  }

  public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

  public static class RenderSettings
  {
    public static bool fog { get; set; }
    public static FogMode fogMode { get; set; }
    public static Color fogColor { get; set; }
    public static float fogStartDistance { get; set; }
    public static float fogEndDistance { get; set; }
    public static Material skybox { get; set; }
    public static Rendering.AmbientMode ambientMode { get; set; }
    public static Color ambientLight { get; set; }
    public static Color ambientSkyColor { get; set; }
    public static Color ambientEquatorColor { get; set; }
    public static Color ambientGroundColor { get; set; }
  }

  public static class Social
  {
    public static SocialPlatforms.ILocalUser localUser { get; } = new SocialPlatforms.LocalUser();
  }
}

namespace UnityEngine.Rendering
{
  public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine.SocialPlatforms
{
  public interface ILocalUser
  {
    string userName { get; }
    string id { get; }
    void Authenticate(Action<bool> callback);
  }

  internal sealed class LocalUser : ILocalUser
  {
    public string userName { get { return "Player"; } }
    public string id { get { return "0"; } }
    public void Authenticate(Action<bool> callback)
    {
      // Always reports failure in this stub; Unity's social platform can sign the user in.
      callback(false);
    }
  }
}
