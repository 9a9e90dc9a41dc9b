using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Settings
{
  /// <summary>
  /// The stored environment flags pick the API root and the battle host, in the order LocalEnv,
  /// PtrEnv, Eu1Env; with none set the default root of BaseHttpRequest is used. LocalEnv is this
  /// machine, on the port stored under LocalPortKey (8080 when none is stored).
  /// </summary>
  public static class Urls
  {
    public const string LocalPortKey = "local_env_port";
    public const int DefaultLocalPort = 8080;

    public static string ActiveHttpApi(IStorage storage)
    {
      if (storage.LocalEnv)
        return "http://localhost:" + PlayerPrefs.GetInt(LocalPortKey, DefaultLocalPort);
      if (storage.PtrEnv)
        return "https://ptr.game-api.example";
      return storage.Eu1Env ? "https://eu1.game-api.example" : "https://eu.game-api.example";
    }

    /// <summary>
    /// {0} is the battle node id.
    /// </summary>
    public static string ActiveBattleHostFmt(IStorage storage)
    {
      if (storage.LocalEnv)
        return "localhost";
      if (storage.PtrEnv)
        return "node{0}.ptr.game-api.example";
      return storage.Eu1Env ? "node{0}.eu1.game-api.example" : "node{0}.eu.game-api.example";
    }

    public static bool IsPtrEnabled(IStorage storage)
    {
      return !storage.LocalEnv && storage.PtrEnv;
    }
  }
}
