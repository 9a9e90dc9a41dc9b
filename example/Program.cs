// The start: plays Unity's part for the client. It fills the engine stand-in's scene table by the
// client's naming rule (scene X holds XBehaviour; the first scene also holds the persistent HudStateController),
// starts the server stand-in on the --local port, points the client at it, loads the first scene and runs
// the frame loop. Standard input stands in for the touch screen and the display (a TARGET is
// [PATH/]NAME[#N], see Pick; the front scene comes first, then what is shown outside it):
//   tap TARGET [ARG]    calls that public handler on a shown behaviour, else presses the shown button of that name or caption
//   press TARGET / release TARGET   presses or releases the pointer-handling object of that name
//   enter TARGET        the pointer moves onto that object;  move X Y   the pointer's screen position
//   type TEXT           types into the front scene's input field
//   screen              prints the shown texts
//   wait SECONDS        lets the frames run
//   quit
// Usage: dotnet run --project example -- [--local PORT] [SCENE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
  public static class Host
  {
    public static void FillSceneTable()
    {
      var behaviours = typeof(HudStateController).Assembly.GetTypes()
        .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Behaviour"))
        .GroupBy(t => t.Name.Substring(0, t.Name.Length - "Behaviour".Length))
        .Where(g => g.Count() == 1);
      foreach (var scene in behaviours)
      {
        var name = scene.Key;
        var type = scene.Single();
        SceneManager.SceneBuilders[name] = () =>
        {
          var root = new GameObject(name);
          if (UnityEngine.Object.FindObjectOfType<HudStateController>() == null)
          {
            new GameObject("HudStateController").AddComponent<HudStateController>();
            new GameObject("GooglePlayServices").AddComponent<TelsaFen.MeldaVel.Client.Native.GooglePlayServices>();
          }
          root.AddComponent(type);
          foreach (var row in SceneRows.Where(r => r[0] == name))
          {
            var at = Find(root.transform, row[1]);
            if (row.Length == 3)
            {
              at.SetParent(Find(root.transform, row[2]), false);
              continue;
            }
            for (var i = 0; i < int.Parse(row[3]); i++)
            {
              var cell = new GameObject(row[2]);
              cell.transform.SetParent(at, false);
              cell.AddComponent(ClientType(row[2]));
            }
          }
        };
      }
    }

    // A placeholder sits in a panel of its own ("<name>Panel/<name>"); a path names only the placeholders.
    public static Transform Find(Transform at, string path)
    {
      foreach (var name in path.Split('/'))
        if (at != null) at = at.Find(name) ?? at.Find(name + "Panel/" + name);
      return at;
    }

    private static Type ClientType(string name)
    {
      return typeof(HudStateController).Assembly.GetTypes().First(t => t.Name == name);
    }

    // What a scene file holds beyond blank placeholders: an object nested in another (scene, path below
    // the scene's root, new parent's path), or cells under a layout (scene, path, cell behaviour, count).
    private static readonly string[][] SceneRows =
    {
      new[] { "Purchases", "rootLayer/boxesSectionBehaviour/contentLayout", "PurchaseCardViewBehaviour", "3" },
      new[] { "Purchases", "rootLayer/resource1SectionBehaviour/contentLayout", "PurchaseCardViewBehaviour", "3" },
      new[] { "Purchases", "rootLayer/resource2SectionBehaviour/contentLayout", "PurchaseCardViewBehaviour", "6" },
      new[] { "Abilities", "editLayer/currentDeckLayout", "editLayer/contentScrollViewLayout" },
      new[] { "Abilities", "editLayer/collectionDeckLayout", "editLayer/contentScrollViewLayout" },
    };

    public static void UseLocalServer(int port)
    {
      StorageImpl.Instance.LocalEnv = true;
      PlayerPrefs.SetInt(Urls.LocalPortKey, port);
      PlayerPrefs.Save();
    }

    // The server stand-in runs in this process on that port and stops with it; one already serving there is used instead.
    public static void StartServer(int port)
    {
      try { new GameServer.Server(port).Start(); }
      catch (System.Net.HttpListenerException) { Console.WriteLine("using the server already on port " + port); }
    }

    // The scene HudStateController shows, else the one the client (SceneManager.LoadScene) or the command line loaded.
    public static Scene FrontScene()
    {
      var scene = SceneManager.GetSceneByName(HudStateController.CurrentSceneName);
      return scene.isLoaded ? scene : SceneManager.GetActiveScene();
    }

    // The front scene first, then what is shown outside it (alerts made in Init, objects kept across scenes).
    private static IEnumerable<T> InFront<T>() where T : Component
    {
      var scene = FrontScene();
      var front = scene.isLoaded ? scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(false)) : Enumerable.Empty<T>();
      return front.Concat(UnityEngine.Object.FindObjectsOfType<T>()).Distinct();
    }

    // A target is [PATH/]NAME[#N]: the N-th (from 1) shown match of NAME whose object lies under objects named
    // by the steps of PATH, in that order at any depth (e.g. notifyLayer/OnAllowClick, ActiveCardPrefab(Clone)#2).
    private static IEnumerable<T> Pick<T>(string target, Func<T, string, bool> match) where T : Component
    {
      var at = target.Split('#');
      var steps = at[0].Split('/');
      var under = new Regex("/" + string.Join("/(.*/)?", steps.Take(steps.Length - 1).Select(Regex.Escape)) + "/");
      return InFront<T>().Where(c => match(c, steps.Last()) && (steps.Length == 1 || under.IsMatch(PathOf(c.transform))))
        .Skip(at.Length > 1 ? int.Parse(at[1]) - 1 : 0).Take(1);
    }

    private static string PathOf(Transform t)
    {
      return t == null ? "/" : PathOf(t.parent) + t.name + "/";
    }

    // As in Unity's event system, an exception in a handler is logged and the frames go on.
    private static void Safe(Action call)
    {
      try { call(); }
      catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
    }

    // A handler of a shown behaviour (method is that of the match just picked), else a shown button of that name or caption (e.g. an alert's).
    public static bool Tap(string handler, string arg = null)
    {
      MethodInfo method = null;
      foreach (var behaviour in Pick<MonoBehaviour>(handler, (b, name) => (method = b.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance)) != null))
      {
        var parameters = method.GetParameters();
        var args = parameters.Select(p => arg == null ? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
          : Convert.ChangeType(arg, p.ParameterType)).ToArray();
        Safe(() => method.Invoke(behaviour, args));
        return true;
      }
      foreach (var button in Pick<Button>(handler, (b, name) => b.name == name || b.GetComponentsInChildren<Text>().Any(t => t.text == name)))
      {
        Safe(button.onClick.Invoke);
        return true;
      }
      return false;
    }

    public static bool Pointer(string name, bool down)
    {
      foreach (var target in Pick<Transform>(name, (t, n) => t.name == n))
      {
        var data = new PointerEventData(EventSystem.current);
        Input.SetMouseButton(0, down);
        foreach (var handler in target.GetComponents<MonoBehaviour>())
        {
          if (down && handler is IPointerDownHandler) Safe(() => ((IPointerDownHandler)handler).OnPointerDown(data));
          if (!down && handler is IPointerUpHandler) Safe(() => ((IPointerUpHandler)handler).OnPointerUp(data));
        }
        return true;
      }
      return false;
    }

    public static bool Enter(string name)
    {
      var target = Pick<Transform>(name, (t, n) => t.name == n).Select(t => t.gameObject).FirstOrDefault();
      if (target == null) return false;
      var data = new PointerEventData(EventSystem.current) { pointerEnter = target };
      foreach (var handler in target.GetComponents<IPointerEnterHandler>()) Safe(() => handler.OnPointerEnter(data));
      return true;
    }

    public static bool Type(string text)
    {
      var field = InFront<InputField>().FirstOrDefault();
      if (field == null) return false;
      field.text = text;
      return true;
    }

    public static List<string> Screen()
    {
      return InFront<Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToList();
    }
  }

  public static class Program
  {
    public static int Main(string[] args)
    {
      var port = 8080;
      var first = "Init";
      for (var i = 0; i < args.Length; i++)
      {
        if (args[i] == "--local") port = int.Parse(args[++i]);
        else first = args[i];
      }

      Host.FillSceneTable();
      Host.UseLocalServer(port);
      Host.StartServer(port);
      SceneManager.LoadSceneAsync(first, LoadSceneMode.Additive);

      var commands = new BlockingCollection<string>();
      new Thread(() =>
      {
        string line;
        while ((line = Console.ReadLine()) != null) commands.Add(line);
        commands.Add("quit");
      }) { IsBackground = true }.Start();

      var waitUntil = DateTime.MinValue;
      while (true)
      {
        EngineLoop.Frame();
        Thread.Sleep(10);
        string command;
        if (DateTime.UtcNow < waitUntil || !commands.TryTake(out command)) continue;
        var parts = command.Trim().Split(new[] { ' ' }, 2);
        var rest = parts.Length > 1 ? parts[1] : null;
        var done = true;
        switch (parts[0])
        {
          case "quit": return 0;
          case "tap":
            var tapArgs = (rest ?? "").Split(' ');
            done = Host.Tap(tapArgs[0], tapArgs.Length > 1 ? tapArgs[1] : null); break;
          case "press": done = Host.Pointer(rest, true); break;
          case "release": done = Host.Pointer(rest, false); break;
          case "enter": done = Host.Enter(rest); break;
          case "move":
            var xy = (rest ?? "0 0").Split(' ');
            Input.mousePosition = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0); break;
          case "type": done = Host.Type(rest ?? ""); break;
          case "screen":
            Console.WriteLine("--- " + Host.FrontScene().name + " ---");
            foreach (var text in Host.Screen()) Console.WriteLine(text);
            break;
          case "wait": waitUntil = DateTime.UtcNow.AddSeconds(double.Parse(rest ?? "1")); break;
          case "": break;
          default: done = false; break;
        }
        if (!done) Console.WriteLine("? " + command);
      }
    }
  }
}
