// The start: plays Unity's part for the client. It fills the engine stand-in's scene table by the
// client's naming rule (scene X holds XBehaviour; Init also holds the persistent HudStateController),
// points the client at this machine, loads the first scene and runs the frame loop. Standard input
// stands in for the touch screen and the display:
//   tap HANDLER [ARG]   calls the public handler of that name on the front scene's behaviours
//   press NAME / release NAME   presses or releases the pointer-handling object of that name
//   enter NAME          the pointer moves onto that object;  move X Y   the pointer's screen position
//   type TEXT           types into the front scene's input field
//   screen              prints the visible texts of the front scene
//   wait SECONDS        lets the frames run
//   quit
// Usage: dotnet run --project example -- [--local PORT] [SCENE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
          if (name == "Init")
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
      // The country lookup's hosts resolve to the server stand-in, which answers both.
      foreach (var host in new[] { "api.ipify.org", "freegeoip.net" }) UnityEngine.Networking.UnityWebRequest.Hosts[host] = "http://127.0.0.1:" + port;
    }

    public static Scene FrontScene()
    {
      return SceneManager.GetSceneByName(HudStateController.CurrentSceneName ?? "Init");
    }

    private static IEnumerable<T> InFront<T>() where T : Component
    {
      var scene = FrontScene();
      if (!scene.isLoaded) return Enumerable.Empty<T>();
      return scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(false));
    }

    public static bool Tap(string handler, string arg = null)
    {
      foreach (var behaviour in InFront<MonoBehaviour>())
      {
        var method = behaviour.GetType().GetMethod(handler, BindingFlags.Public | BindingFlags.Instance);
        if (method == null) continue;
        var parameters = method.GetParameters();
        var args = parameters.Select(p => arg == null ? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
          : Convert.ChangeType(arg, p.ParameterType)).ToArray();
        method.Invoke(behaviour, args);
        return true;
      }
      return false;
    }

    public static bool Pointer(string name, bool down)
    {
      // A prefab instance the code made itself may sit outside the front scene's hierarchy.
      var made = GameObject.Find(name);
      foreach (var target in InFront<Transform>().Where(t => t.name == name).Concat(made == null ? new Transform[0] : new[] { made.transform }).Take(1))
      {
        var data = new PointerEventData(EventSystem.current);
        Input.SetMouseButton(0, down);
        foreach (var handler in target.GetComponents<MonoBehaviour>())
        {
          if (down && handler is IPointerDownHandler) ((IPointerDownHandler)handler).OnPointerDown(data);
          if (!down && handler is IPointerUpHandler) ((IPointerUpHandler)handler).OnPointerUp(data);
        }
        return true;
      }
      return false;
    }

    public static bool Enter(string name)
    {
      var target = GameObject.Find(name);
      if (target == null) return false;
      var data = new PointerEventData(EventSystem.current) { pointerEnter = target };
      foreach (var handler in target.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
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
            Console.WriteLine("--- " + HudStateController.CurrentSceneName + " ---");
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
