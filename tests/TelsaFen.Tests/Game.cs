using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelsaFen.Tests
{
  /// <summary>
  /// One run of the game as the example starts it: the server stand-in in-process, the example's
  /// scene table, LocalEnv on, and the engine's frame loop driven by the test.
  /// </summary>
  public sealed class Game : IDisposable
  {
    public readonly GameServer.Server Server;

    /// <param name="returningPlayer">a player who watched the story and finished the tutorial</param>
    public Game(bool returningPlayer = true, bool start = true)
    {
      EngineLoop.Reset();
      File.Delete("playerprefs.json");
      typeof(HudStateController).GetProperty("CurrentSceneName").SetValue(null, null);
      typeof(HudStateController).GetField("purchasesReturnType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      UTNotifications.Manager.Instance.Scheduled.Clear();
      Server = new GameServer.Server(0);
      Server.Start();
      Host.FillSceneTable();
      Host.UseLocalServer(Server.HttpPort);
      if (returningPlayer)
      {
        StorageImpl.Instance.IsMainStoryWatched = true;
        StorageImpl.Instance.TutorialComplete = true;
      }
      if (start) Start();
    }

    public void Start(string scene = "Init")
    {
      SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
    }

    /// <summary>Quits and starts again from Init: a new run of the player with the saved PlayerPrefs.</summary>
    public void Restart()
    {
      EngineLoop.Reset();
      typeof(HudStateController).GetProperty("CurrentSceneName").SetValue(null, null);
      Host.FillSceneTable();
      Start();
    }

    public string Scene { get { return HudStateController.CurrentSceneName; } }

    public bool RunUntil(Func<bool> done, double seconds = 20)
    {
      return EngineLoop.RunUntil(done, seconds);
    }

    public void RunToScene(string name, double seconds = 20)
    {
      Assert.True(RunUntil(() => Scene == name, seconds), "scene " + name + " not reached; at " + Scene);
      Run(0.5);
    }

    public void Run(double seconds)
    {
      var end = DateTime.UtcNow.AddSeconds(seconds);
      RunUntil(() => DateTime.UtcNow >= end, seconds + 1);
    }

    public void Tap(string handler, string arg = null)
    {
      Assert.True(Host.Tap(handler, arg), handler + " not found on " + Scene);
    }

    public T Find<T>(string name = null) where T : Component
    {
      return SceneManager.GetSceneByName(Scene).GetRootGameObjects()
        .SelectMany(r => r.GetComponentsInChildren<T>(true)).FirstOrDefault(c => name == null || c.name == name);
    }

    public string Screen()
    {
      return string.Join("\n", Host.Screen());
    }

    public void Dispose()
    {
      EngineLoop.Reset();
      Server.Dispose();
    }
  }
}
