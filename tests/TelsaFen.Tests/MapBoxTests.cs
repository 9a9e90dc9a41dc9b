/*
 * Drives the MapBox scene end to end through the Game harness. Each test sets the location with
 * Walk, builds a returning player's Game and can edit the server's state before the test drives
 * any frame. It then goes from Main to MapBox and waits until three chest views and three player
 * views carry ids. Steps tap world points with the mouse, press UI handlers by name and read the
 * server's private fields by reflection through MapTests.State and Me. The tests treat server
 * marks 0, 1 and 2 as the chest in range, the far chest and the rival-claimed chest.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using TelsaFen.MeldaVel.Client.Scenes.MapBox;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TelsaFen.Tests.MapTests;

namespace TelsaFen.Tests
{
  public class MapBoxTests
  {
    /// <summary>
    /// Walk puts the location here before each Game is built, so the player starts at this point.
    /// </summary>
    private const float Lat = 52.52f, Lng = 13.405f;

    /// <summary>
    /// The true argument includes inactive components. Only roots of the scene that
    /// HudStateController reports as current are searched, so views in other additively loaded
    /// scenes are not counted. The result is an empty array when nothing matches.
    /// </summary>
    internal static T[] All<T>()
    {
      return SceneManager.GetSceneByName(HudStateController.CurrentSceneName).GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).ToArray();
    }

    /// <summary>
    /// GetField returns null for an unknown name, so a wrong name fails with
    /// NullReferenceException. A value of another type fails with InvalidCastException.
    /// </summary>
    private static T Field<T>(object o, string name)
    {
      return (T) o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// Walk must come before new Game so the first location read already sees these coordinates.
    /// serverState runs after the server has started and before any frame, so the client's first
    /// fetch sees the edited state.
    /// </summary>
    private static Game OpenMapBox(System.Action<Game> serverState = null)
    {
      Walk(Lat, Lng);
      var game = new Game();
      serverState?.Invoke(game);
      game.RunToScene("Main", 30);
      HudStateController.LoadScene(typeof(MapBoxBehaviour));
      game.RunToScene("MapBox");
      game.Run(2);
      // Views with a null Id are not bound to a server object and are left out. RunUntil's result
      // is not checked, so a timeout only shows up later when a lookup such as Chest fails.
      game.RunUntil(() => All<MapMarkerView>().Count(v => v.Id != null) == 3 && All<MapPlayerView>().Count(v => v.Id != null) == 3);
      return game;
    }

    // With a drag, the pointer goes that far from the point and back before it is released.
    private static void TapAt(Game game, Vector3 world, Vector3 drag = default)
    {
      // WorldToScreenPoint gives pixel x and y with depth in z, and the vector is fed to the mouse
      // position as is.
      var at = Camera.main.WorldToScreenPoint(world);
      Input.mousePosition = at;
      Input.SetMouseButton(0, true);
      // The button is held for 0.1 s of frames so the map sees a press before any move.
      game.Run(0.1);
      if (drag != Vector3.zero)
      {
        Input.mousePosition = at + drag;
        game.Run(0.1);
        Input.mousePosition = at;
        game.Run(0.1);
      }
      Input.SetMouseButton(0, false);
      // The 0.5 s after release lets the tap's panel or scene change begin before the caller reads
      // the screen.
      game.Run(0.5);
    }

    private static MapMarkerView Chest(string uuid)
    {
      // Single throws when no view or more than one carries the id, so this also checks that the
      // chest is shown exactly once.
      return All<MapMarkerView>().Single(v => v.Id == uuid);
    }

    private static string Uuid(Game game, int i)
    {
      // Follows the server's private marks list to entry i, then its M object, then that object's
      // Uuid. The index is the server's list order.
      return (string) State(State(((IList) State(game.Server, "marks"))[i], "M"), "Uuid");
    }

    [Fact]
    public void AChestInRangeOpensThroughTheClaimPanelTheArSceneAndTheRewardScene()
    {
      using (var game = OpenMapBox())
      {
        var uuid = Uuid(game, 0);
        // A drag of 100 px and back (5 mm is 63 px at the stand-in's 320 dpi) turns the map and taps nothing.
        TapAt(game, Chest(uuid).transform.position, new Vector3(100, 0, 0));
        // The drag must not open the chest panel, whose text contains "Find".
        Assert.DoesNotContain("Find", game.Screen());
        // The view's position is read again because the drag may have turned the map.
        TapAt(game, Chest(uuid).transform.position);
        game.RunUntil(() => game.Screen().Contains("Find"));
        Assert.Contains("Find", game.Screen());
        game.Tap("OnClaimReward");
        game.Run(0.5);
        game.Tap("OnInnerApplyClick");
        // The claim panel's apply button leads into the AR scene, where tracking must start before
        // the reward can be taken.
        game.RunToScene("TreasureAR");
        game.Tap("OnStartTrackingEvent");
        game.Run(1);
        game.Tap("OnTakeRewardEvent");
        game.RunToScene("BoxReward");
        // P is the server's profile: Resource1 is gold and must rise above its starting 150.
        // Energy must end at 18.
        var me = State(Me(game), "P");
        Assert.True((int) State(me, "Resource1") > 150);
        Assert.Equal(18, (int) State(State(me, "Energy"), "CurrentEnergy"));
        // Each OnChestClick shows the next reward card (gold, then the ability), and the third one
        // returns to MapBox.
        game.Tap("OnChestClick");
        Assert.Contains("Gold", game.Screen());
        game.Tap("OnChestClick");
        Assert.Contains("Ability 1", game.Screen());
        game.Tap("OnChestClick");
        game.RunToScene("MapBox");
        // Once the map is back, the opened chest no longer has a view.
        Assert.DoesNotContain(All<MapMarkerView>(), v => v.Id == uuid);
        // The AR step must not leave the camera permission prompt on screen.
        Assert.DoesNotContain("Allow access to camera", game.Screen());
      }
    }

    [Fact]
    public void WalkingMovesThePlayerAndTheTilesAndFetchesMarkersWithTheAdaptingRadius()
    {
      using (var game = OpenMapBox())
      {
        var map = game.Find<MapBoxBehaviour>();
        // The player's position root is a private field of the map behaviour, and its world
        // position is the baseline for the walk.
        var player = Field<Transform>(map, "playerPositionRoot");
        var start = player.position;
        // This is the smallest tile x among loaded tiles. Walking east must shift it by exactly
        // two.
        var tile = All<Mapbox.MeshGeneration.Data.UnityTile>().Min(t => t.TileCoordinate.x);
        // The scan radius starts at 384 and is read through the private markerController field.
        Assert.Equal(384f, (float) State(Field<object>(map, "markerController"), "ScanRadius"));
        Assert.Equal(3, All<MapMarkerView>().Count(v => v.Id != null));
        Assert.Equal(3, All<MapPlayerView>().Count(v => v.Id != null));

        // At latitude 52.52, 0.01° of longitude is about 1113 m × cos 52.52° ≈ 678 m east.
        Walk(Lat, Lng + 0.01f);
        // Moving east raises world x. The walk must move the player root more than 1000 units
        // within 15 s.
        Assert.True(game.RunUntil(() => player.position.x - start.x > 1000, 15));
        game.Run(0.5);
        // Three conditions must hold together: the tile window has moved two tiles east, the
        // server's Lng is within 0.00005° of the new value, and mark 0's view is within 50 units
        // of the new point.
        game.RunUntil(() => All<Mapbox.MeshGeneration.Data.UnityTile>().Min(t => t.TileCoordinate.x) == tile + 2 && System.Math.Abs((double) State(Me(game), "Lng") - (Lng + 0.01f)) < 0.00005
          && All<MapMarkerView>().Any(v => v.Id == Uuid(game, 0) && Vector3.Distance(v.transform.position, new Mapbox.GeoCoordinate(Lat, Lng + 0.01f).AsUnityPosition()) <= 50));
        Assert.Equal(tile + 2, All<Mapbox.MeshGeneration.Data.UnityTile>().Min(t => t.TileCoordinate.x));
        // The precision argument 4 compares to four decimal places.
        Assert.Equal(Lng + 0.01f, (double) State(Me(game), "Lng"), 4);
        Assert.InRange(Vector3.Distance(Chest(Uuid(game, 0)).transform.position, new Mapbox.GeoCoordinate(Lat, Lng + 0.01f).AsUnityPosition()), 0, 50);
      }
    }

    [Fact]
    public void AFarChestStartsAMissionWithAFreeCreatureWhoseClaimIsSpedUpWithGemsAndOpened()
    {
      using (var game = OpenMapBox())
      {
        // Mark 1 is out of range, so tapping it offers a mission ("Send") instead of opening it.
        var uuid = Uuid(game, 1);
        TapAt(game, Chest(uuid).transform.position);
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("Send"));
        Assert.Contains("Send", game.Screen());
        game.Tap("OnStartMissionClick");
        game.Run(1);
        // The claim is only known to be stored once the server's mark 1 has a CurrentClaimer.
        game.RunUntil(() => State(State(((IList) State(game.Server, "marks"))[1], "M"), "CurrentClaimer") != null);
        var claimer = State(State(((IList) State(game.Server, "marks"))[1], "M"), "CurrentClaimer");
        // The mission is sent with the creature last selected in local storage.
        Assert.Equal(StorageImpl.Instance.LastSelectedCreatureId, (long) State(claimer, "CreatureIndexId"));

        // The claim's countdown shows the real time left of the 10-minute mission.
        TapAt(game, Chest(uuid).transform.position);
        game.Run(1);
        // "00:09:5" matches any time from 00:09:50 to 00:09:59 left on the clock.
        game.RunUntil(() => game.Screen().Contains("Speed Up") && game.Screen().Contains("00:09:5"));
        Assert.Contains("Speed Up", game.Screen());
        Assert.Contains("00:09:5", game.Screen());
        game.Tap("OnFinishMissionClick");
        game.RunToScene("BoxReward");
        var me = State(Me(game), "P");
        // The 100 gems that the finished-mission test keeps drop to 80 with the speed-up, and the
        // opened chest adds gold.
        Assert.Equal(80, (int) State(me, "Resource2"));
        Assert.True((int) State(me, "Resource1") > 150);
      }
    }

    [Fact]
    public void ARivalsClaimIsTakenOverForItsGems()
    {
      using (var game = OpenMapBox())
      {
        // The world holds one rival's claim, on the third chest.
        var chest = State(((IList) State(game.Server, "marks"))[2], "M");
        var view = Chest((string) State(chest, "Uuid"));
        // The rival's claim has reached the client once the chest view's private claimerAvatar
        // object is active.
        Assert.True(game.RunUntil(() => Field<Component>(view, "claimerAvatar").gameObject.activeSelf));
        TapAt(game, Chest((string) State(chest, "Uuid")).transform.position);
        game.Run(0.5);
        game.Tap("OnStartMissionClick");
        game.Run(1);
        // The takeover has landed once gems fall from 100 to 70 and the server's claimer on the
        // chest is g-1.
        game.RunUntil(() => (int) State(State(Me(game), "P"), "Resource2") == 70 && (string) State(State(chest, "CurrentClaimer"), "PlayerId") == "g-1");
        var me = State(Me(game), "P");
        Assert.Equal(70, (int) State(me, "Resource2"));
        Assert.Equal("g-1", State(State(chest, "CurrentClaimer"), "PlayerId"));

        // The chest shows the player's own mission at once.
        TapAt(game, Chest((string) State(chest, "Uuid")).transform.position);
        // On a timeout, the screen text is passed as the failure message.
        Assert.True(game.RunUntil(() => game.Screen().Contains("Speed Up"), 5), game.Screen());
      }
    }

    [Fact]
    public void MissingEnergyIsToppedUpWithGemsAndTheChestOpened()
    {
      // Energy is set to 0 on the server before the first frame, so the chest panel hits the
      // no-energy path.
      using (var game = OpenMapBox(g => SetEnergy(g, 0)))
      {
        TapAt(game, Chest(Uuid(game, 0)).transform.position);
        game.RunUntil(() => game.Screen().Contains("Find"));
        game.Tap("OnClaimReward");
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("You need 2 more energy to open this rewards chest."));
        Assert.Contains("You need 2 more energy to open this rewards chest.", game.Screen());
        // The refresh handler is called directly on the behaviour instead of being tapped by name.
        game.Find<TelsaFen.MeldaVel.Client.Scenes.Map.Views.NoEnergyLayerBehaviour>().OnInnerRefreshClick();
        game.Run(1);
        game.RunUntil(() => game.Screen().Contains("Find"));
        Assert.Contains("Find", game.Screen());
        game.Tap("OnClaimReward");
        game.Run(1);
        // The top-up costs 2 gems (100 to 98), and opening the chest then spends the energy
        // bought, leaving 0.
        game.RunUntil(() => (int) State(State(Me(game), "P"), "Resource2") == 98 && (int) State(State(State(Me(game), "P"), "Energy"), "CurrentEnergy") == 0 && (int) State(State(Me(game), "P"), "Resource1") > 150);
        var me = State(Me(game), "P");
        Assert.Equal(98, (int) State(me, "Resource2"));
        Assert.Equal(0, (int) State(State(me, "Energy"), "CurrentEnergy"));
        Assert.True((int) State(me, "Resource1") > 150);
      }
    }

    [Fact]
    public void ANearbyPlayerIsSentAMessageOrChallenged()
    {
      using (var game = OpenMapBox())
      {
        // Single also checks that exactly one player view carries p-2.
        var ayla = All<MapPlayerView>().Single(v => v.Id == "p-2");
        TapAt(game, ayla.transform.position);
        game.Find<PlayerMarkerBehaviour>().OnInnerMessageClick();
        Assert.True(Example.Host.Type("Meet at the bridge"));
        game.Find<TelsaFen.MeldaVel.Client.Scenes.Inbox.MessageLayerBehaviour>().OnInnerApplyClick();
        game.Run(1);
        game.RunUntil(() => game.Server.InboxOf("p-2").Any(m => m.Message == "Meet at the bridge"));
        var inbox = ((IList) State(((IList) State(game.Server, "accs"))[1], "Inbox")).Cast<object>();
        Assert.Contains(inbox, m => (string) State(m, "Message") == "Meet at the bridge");

        // A second message from the same panel goes out once.
        TapAt(game, ayla.transform.position);
        game.Find<PlayerMarkerBehaviour>().OnInnerMessageClick();
        Assert.True(Example.Host.Type("Or at the mill"));
        game.Find<TelsaFen.MeldaVel.Client.Scenes.Inbox.MessageLayerBehaviour>().OnInnerApplyClick();
        // The wait is expected to time out after 2 s because no duplicate arrives. Assert.Single
        // then checks that exactly one copy was delivered.
        game.RunUntil(() => game.Server.InboxOf("p-2").Count(m => m.Message == "Or at the mill") > 1, 2);
        Assert.Single(game.Server.InboxOf("p-2"), m => m.Message == "Or at the mill");

        TapAt(game, ayla.transform.position);
        game.Find<PlayerMarkerBehaviour>().OnInnerBattleClick();
        game.RunToScene("Loading");
        // The challenge is confirmed by p-2 appearing among the values of the server's
        // queued.Players dictionary.
        game.RunUntil(() => ((IDictionary) State(State(game.Server, "queued"), "Players")).Values.Cast<object>().Any(q => (string) State(State(q, "Player"), "PlayerId") == "p-2"));
        var queued = ((IDictionary) State(State(game.Server, "queued"), "Players")).Values.Cast<object>();
        Assert.Contains(queued, q => (string) State(State(q, "Player"), "PlayerId") == "p-2");
      }
    }

    [Fact]
    public void AnEnergyTopUpWithTooFewGemsSendsToTheShop()
    {
      using (var game = OpenMapBox(g =>
      {
        // Both edits reach the server before the first frame: no energy, and 1 gem, too few for
        // the top-up.
        SetEnergy(g, 0);
        State(Me(g), "P").GetType().GetProperty("Resource2").SetValue(State(Me(g), "P"), 1);
      }))
      {
        TapAt(game, Chest(Uuid(game, 0)).transform.position);
        game.RunUntil(() => game.Screen().Contains("Find"));
        game.Tap("OnClaimReward");
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("You need 2 more energy to open this rewards chest."));
        game.Find<TelsaFen.MeldaVel.Client.Scenes.Map.Views.NoEnergyLayerBehaviour>().OnInnerRefreshClick();
        game.RunUntil(() => Alert() != null);
        // Alert("Ok") returns the message and presses Ok, which leads on to the shop.
        Assert.Equal("You’re out of Gems. Visit the Shop to get some more", Alert("Ok"));
        game.RunToScene("Purchases");
        // The failed top-up leaves energy at 0.
        Assert.Equal(0, (int) State(State(State(Me(game), "P"), "Energy"), "CurrentEnergy"));
      }
    }

    [Fact]
    public void AFinishedMissionOpensWithoutTheSpeedUpPrice()
    {
      // The lambda runs inside OpenMapBox, so the chest is captured here for the test body.
      object chest = null;
      using (var game = OpenMapBox(g =>
      {
        chest = State(((IList) State(g.Server, "marks"))[1], "M");
        // EndsAt lies before the current Unix time, so the claimed mission is already over when
        // the map loads.
        chest.GetType().GetProperty("CurrentClaimer").SetValue(chest, new TelsaFen.MeldaVel.Protocol.Markers.MarkerClaimerEntity
        {
          PlayerId = "g-1", PlayerIndexId = 1, CharacterType = 1, CreatureIndexId = 105, EndsAt = TelsaFen.MeldaVel.Client.Util.RichTime.UnixTime() - 1000, Resource2 = 20
        });
      }))
      {
        TapAt(game, Chest((string) State(chest, "Uuid")).transform.position);
        game.Run(0.5);
        // A finished mission offers "Open" instead of "Speed Up".
        game.RunUntil(() => game.Screen().Contains("Open"));
        Assert.Contains("Open", game.Screen());
        game.Tap("OnFinishMissionClick");
        game.RunToScene("BoxReward");
        var me = State(Me(game), "P");
        // No gems are spent: Resource2 stays at 100 while the chest still pays gold.
        Assert.Equal(100, (int) State(me, "Resource2"));
        Assert.True((int) State(me, "Resource1") > 150);
      }
    }
  }
}
