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
//   fix LAT LNG         the device's location fix at that latitude and longitude, stamped with the current time
//   net none|carrier|wifi   the device's network
//   reminders           lists the scheduled notifications: delay and text
//   toggle TARGET [HANDLER]   flips that toggle and calls its handler
//   look NAME           whether the front scene's objects of that name are shown (a toggle: on or off)
//   map                 lists the map's chests and players as the display shows them
//   marker N            taps the Nth object of that list
//   notify TEXT         a notification with that text arrives
//   notify-tap          the user taps the notification
//   quit
// Usage: dotnet run --project example -- [--local PORT] [SCENE]
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using TelsaFen.MeldaVel.Client.Scenes.MapBox;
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
            if (row.Length == 2)
            {
              at.gameObject.SetActive(false);
              continue;
            }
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
          if (name == "MapBox") MapBoxData(root.GetComponent<MapBoxBehaviour>());
        };
      }
      foreach (var row in FieldRows) SceneManager.FieldRefs[row[0]] = row[1];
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

    // What a scene file holds beyond blank placeholders: an object that starts hidden (scene, path below the
    // scene's root), an object nested in another (scene, path, new parent's path), or cells under a layout
    // (scene, path, cell behaviour, count).
    private static readonly string[][] SceneRows =
    {
      new[] { "Main", "rateMePopupLayer" },
      new[] { "Main", "fbAuthOffer" },
      new[] { "Main", "rootLayer/collectionRankLevelupBehavior" },
      new[] { "Main", "rootLayer/leagueUnlockLayerBehavior" },
      new[] { "MapBox", "markersDetector", "playerPositionRoot" },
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

    // As Unity's raycaster, a press misses an object whose CanvasGroup blocks no raycasts (e.g. a used card on its way out).
    public static bool Pointer(string name, bool down)
    {
      foreach (var target in Pick<Transform>(name, (t, n) => t.name == n).Where(t => !down || t.GetComponents<CanvasGroup>().All(g => g.blocksRaycasts)))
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

    // Fields a scene or prefab file points at a prefab (an asset) or at the object that carries the component, or holds hidden.
    private static readonly string[][] FieldRows =
    {
      new[] { "UILayerBehaviour.timedEffectPrefab", "prefab" },
      new[] { "ActiveCardBehaviour.root", "own" },
      new[] { "AchievementCellBehaviour.applyButton", "hidden" },
      new[] { "MapBoxBehaviour.markerPrefab", "prefab" },
      new[] { "MapBoxBehaviour.playerPrefab", "prefab" },
    };

    private static T FieldOf<T>(object o, string name)
    {
      return (T) o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    // What the MapBox scene file sets: the prefabs' physics layers and the player's collider, and the tile
    // tiers (a 611.5-unit tile at zoom 16 is one unit per metre).
    private static void MapBoxData(MapBoxBehaviour map)
    {
      FieldOf<MapMarkerView>(map, "markerPrefab").gameObject.layer = LayerMask.NameToLayer("MapMarker");
      FieldOf<MapPlayerView>(map, "playerPrefab").gameObject.layer = LayerMask.NameToLayer("MapPlayer");
      FieldOf<MapPlayerView>(map, "playerPrefab").gameObject.AddComponent<CapsuleCollider>();
      foreach (var tier in new[] { "topSettings", "midSettings", "lowSettings" })
      {
        var t = FieldOf<MapDetailsTierConfig>(FieldOf<TileController>(map, "tileController"), tier);
        t.TileSize = 611.5f;
        t.Zoom = 16;
        t.MetersToHorizon = 700;
      }
    }

    // The user flips the toggle, and its inspector event calls the handler.
    public static bool Toggle(string[] args)
    {
      var toggle = Pick<Toggle>(args[0], (t, n) => t.name == n).FirstOrDefault();
      if (toggle == null) return false;
      toggle.isOn = !toggle.isOn;
      return args.Length < 2 || Tap(args[1]);
    }

    public static bool Look(string name)
    {
      var found = FrontScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Where(t => t.name == name).ToList();
      foreach (var t in found)
      {
        var toggle = t.GetComponents<Toggle>().FirstOrDefault();
        Console.WriteLine(name + (t.gameObject.activeInHierarchy ? " shown" : " hidden") + (toggle == null ? "" : toggle.isOn ? " on" : " off"));
      }
      return found.Count > 0;
    }

    // The map's chests and players as the display shows them, each with the tap on it: Map's markers in
    // view (metres from the view's centre), or MapBox's views (metres from the player; a world unit is a Web Mercator metre).
    public static List<KeyValuePair<string, Action>> MapObjects()
    {
      var list = new List<KeyValuePair<string, Action>>();
      var map = FrontScene().name == "Map" ? OnlineMaps.instance : null;
      foreach (var m in map == null ? new OnlineMapsMarker[0] : map.markers.Where(m => m.inMapView).ToArray())
      {
        var east = OnlineMapsUtils.DistanceBetweenPointsD(map.position, new Vector2(m.position.x, map.position.y)) * 1000 * Math.Sign(m.position.x - map.position.x);
        var north = OnlineMapsUtils.DistanceBetweenPointsD(map.position, new Vector2(map.position.x, m.position.y)) * 1000 * Math.Sign(m.position.y - map.position.y);
        list.Add(new KeyValuePair<string, Action>($"{new[] { "you", "chest", "player" }[m.layer]} {east:0} m east {north:0} m north", () => map.control.Tap(m)));
      }
      foreach (var view in InFront<MonoBehaviour>().Where(b => b is MapMarkerView || b is MapPlayerView))
      {
        var d = (view.transform.position - FieldOf<Transform>(InFront<MapBoxBehaviour>().First(), "playerPositionRoot").position) * (float) Math.Cos(Input.location.lastData.latitude * Math.PI / 180);
        var at = Camera.main.WorldToScreenPoint(view.transform.position);
        list.Add(new KeyValuePair<string, Action>($"{(view is MapMarkerView ? "chest" : "player")} {d.x:0} m east {d.z:0} m north", () => EngineLoop.StartCoroutine(TapAt(at))));
      }
      return list;
    }

    private static IEnumerator TapAt(Vector3 screen)
    {
      Input.mousePosition = screen;
      Input.SetMouseButton(0, true);
      yield return null;
      yield return null;
      Input.SetMouseButton(0, false);
    }

    public static bool Marker(int n)
    {
      var shown = MapObjects();
      if (n < 1 || n > shown.Count) return false;
      Safe(shown[n - 1].Value);
      return true;
    }

    public static UTNotifications.ReceivedNotification LastNotification = new UTNotifications.ReceivedNotification("", "", 0, null, null, 0);

    public static void Notify(string text)
    {
      LastNotification = new UTNotifications.ReceivedNotification("TelsaFen", text, 1, null, null, 1);
      Safe(() => UTNotifications.Manager.Instance.RaiseNotificationsReceived(new[] { LastNotification }));
    }

    public static void NotifyTap()
    {
      Safe(() => UTNotifications.Manager.Instance.RaiseNotificationClicked(LastNotification));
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
          case "fix":
            var fix = rest.Split(' ');
            Input.location.lastData = new LocationInfo { latitude = float.Parse(fix[0]), longitude = float.Parse(fix[1]), horizontalAccuracy = 5, timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 }; break;
          case "net":
            var net = Array.IndexOf(new[] { "none", "carrier", "wifi" }, rest);
            done = net >= 0;
            if (done) Application.internetReachability = (NetworkReachability) net; break;
          case "reminders":
            foreach (var n in UTNotifications.Manager.Instance.Scheduled) Console.WriteLine("in " + n.Key + " s: " + n.Value.text);
            break;
          case "toggle": done = Host.Toggle(rest.Split(' ')); break;
          case "look": done = Host.Look(rest); break;
          case "map":
            var shown = Host.MapObjects();
            for (var n = 0; n < shown.Count; n++) Console.WriteLine(n + 1 + " " + shown[n].Key);
            break;
          case "marker": done = Host.Marker(int.Parse(rest)); break;
          case "notify": Host.Notify(rest ?? ""); break;
          case "notify-tap": Host.NotifyTap(); break;
          case "": break;
          default: done = false; break;
        }
        if (!done) Console.WriteLine("? " + command);
      }
    }
  }
}
