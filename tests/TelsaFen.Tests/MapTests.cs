/*
 * Drives the OnlineMaps-based Map scene, reached from Main's map button, through the Game harness.
 * It also holds the reflection, location and alert helpers that MapBoxTests and TutorialTests
 * import. Each test sets the location with Walk, builds a returning player's Game and writes the
 * server's energy before any frame. It then taps into Map and waits for chest markers on layer 1;
 * players are on layer 2. Steps click markers directly, press handlers by name or call layer
 * behaviours, and check the server's private state for gold (Resource1), gems (Resource2), energy,
 * claims, inboxes and the battle queue.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using TelsaFen.MeldaVel.Client.Scenes.Inbox;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using UnityEngine;
using Xunit;

namespace TelsaFen.Tests
{
  public class MapTests
  {
    /// <summary>
    /// Walk puts the location here before each Game is built.
    /// </summary>
    private const float Lat = 52.52f, Lng = 13.405f;

    /// <summary>A field of the server stand-in's state.</summary>
    internal static object State(object o, string name)
    {
      // Non-public and public instance members are both searched.
      const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
      var f = o.GetType().GetField(name, all);
      // A field wins over a property of the same name. If neither exists, GetProperty returns null
      // and the read fails with NullReferenceException.
      return f != null ? f.GetValue(o) : o.GetType().GetProperty(name, all).GetValue(o);
    }

    internal static object Me(Game game)
    {
      // This is the server's record of the player, carrying P (profile), Lat, Lng, HasPos and
      // Visible.
      return game.Server.Me;
    }

    internal static void Walk(float lat, float lng)
    {
      // Only the engine's last location sample changes. The game reads it on later frames, not at
      // once.
      Input.location.lastData = new LocationInfo { latitude = lat, longitude = lng };
    }

    /// <summary>Walks there and waits until the server has the new position and the map a chest in range.</summary>
    private static void WalkTo(Game game, float lat, float lng)
    {
      Walk(lat, lng);
      var map = game.Find<TelsaFen.MeldaVel.Client.Scenes.Map.MapBehaviour>();
      // The server must hold the new latitude to within 1e-5° and the map's private objectsInRange
      // list must be non-empty. The assert fails after the default 20 s.
      Assert.True(game.RunUntil(() => System.Math.Abs((double) State(Me(game), "Lat") - lat) < 1e-5 && ((IList) State(map, "objectsInRange")).Count > 0));
    }

    /// <summary>
    /// With tutorialBattle above 0, the tutorial is reopened and that battle selected in Main,
    /// before the map button is tapped.
    /// </summary>
    private static Game OpenMap(int energy = 20, int tutorialBattle = 0)
    {
      Walk(Lat, Lng);
      var game = new Game();
      // Energy is written right after the Game is built and before any frame, so the client's
      // first read sees it.
      SetEnergy(game, energy);
      game.RunToScene("Main", 30);
      if (tutorialBattle > 0)
      {
        StorageImpl.Instance.TutorialComplete = false;
        TutorialScenarios.BattleIdCurrent = tutorialBattle;
      }
      game.Tap("OnMapClick");
      game.RunToScene("Map");
      game.Run(2.5);
      // The wait for at least one chest marker is not asserted. A missing chest fails later in
      // MarkerAt.
      game.RunUntil(() => Shown(1) > 0);
      return game;
    }

    internal static void SetEnergy(Game game, int energy)
    {
      var e = State(State(Me(game), "P"), "Energy");
      e.GetType().GetProperty("CurrentEnergy").SetValue(e, energy);
    }

    private static int Shown(int layer)
    {
      // Layer 1 holds chest markers and layer 2 holds player markers.
      return OnlineMaps.instance.markers.Count(m => m.layer == layer);
    }

    [Fact]
    public void MapSendsThePositionShowsChestsAndPlayersRefetchesAfterAWalkAndSendsTheVisibility()
    {
      using (var game = OpenMap())
      {
        var me = Me(game);
        game.RunUntil(() => (bool) State(me, "HasPos") && Shown(1) == 3 && Shown(2) == 3);
        // The precision argument 3 compares to three decimal places.
        Assert.Equal(Lat, (double) State(me, "Lat"), 3);
        Assert.Equal(Lng, (double) State(me, "Lng"), 3);
        Assert.Equal(3, Shown(1));
        Assert.Equal(3, Shown(2));

        // A new chest on the server shows only once the player has walked more than 10 m.
        var marks = (IList) State(game.Server, "marks");
        // The mark is built with the server's private NewMark factory and appended to its marks
        // list.
        marks.Add(game.Server.GetType().GetMethod("NewMark", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game.Server, new object[] { 1, 0.0001, 0.0001 }));
        // 0.00005° of latitude is about 5.6 m, under the 10 m threshold, so no refetch happens and
        // three chests stay shown.
        Walk(Lat + 0.00005f, Lng);
        game.Run(2);
        Assert.Equal(3, Shown(1));
        // Walk is absolute, so this point is 0.0002° (about 22 m) from the start, past the
        // threshold.
        Walk(Lat + 0.0002f, Lng);
        game.Run(2);
        game.RunUntil(() => Shown(1) == 4);
        Assert.Equal(4, Shown(1));

        // IsVisible must be set before the toggle handler runs, because the handler reads it.
        game.Find<TelsaFen.MeldaVel.Client.Scenes.Map.MapLayerBehaviour>().IsVisible = false;
        game.Tap("OnVisibilityToggleValueChanged");
        game.Run(1);
        game.RunUntil(() => !(bool) State(me, "Visible") && Shown(2) == 0);
        // The choice is stored locally as well as on the server.
        Assert.False(StorageImpl.Instance.VisibleOnMap);
        Assert.False((bool) State(me, "Visible"));
        Assert.Equal(0, Shown(2));
      }
    }

    internal static OnlineMapsMarker MarkerAt(float lat, float lng)
    {
      // Vector2 takes (lng, lat) because x is longitude. First throws when no chest marker is
      // shown.
      return OnlineMaps.instance.markers.Where(m => m.layer == 1)
        .OrderBy(m => OnlineMapsUtils.DistanceBetweenPointsD(m.position, new Vector2(lng, lat))).First();
    }

    internal static void Click(OnlineMapsMarker marker)
    {
      // The marker's click delegate is called with the marker itself, bypassing screen hit
      // testing.
      marker.OnClick(marker);
    }

    [Fact]
    public void AChestInRangeOpensThroughArAndItsRewardIsShownCardByCard()
    {
      using (var game = OpenMap())
      {
        var chest = State(((IList) State(game.Server, "marks"))[0], "M");
        var uuid = (string) State(chest, "Uuid");
        // The first chest is reached by walking about 22 m north, and the marker nearest that
        // point is clicked.
        WalkTo(game, Lat + 0.0002f, Lng);
        Click(MarkerAt(Lat + 0.0002f, Lng));
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("Find"));
        Assert.Contains("Find", game.Screen());
        game.Tap("OnInnerOpenRewardClick");
        game.Find<PermissionsLayerBehaviour>().OnInnerApplyClick();
        game.Run(0.5);
        game.Tap("OnStartTrackingEvent");
        game.Tap("OnTakeRewardEvent");
        game.Run(1);
        var me = State(Me(game), "P");
        // Gold above 150 and the card prompt together show that the server paid out and the reward
        // scene is ready.
        game.RunUntil(() => (int) State(me, "Resource1") > 150 && game.Screen().Contains("Tap the chest to get rewards"));
        Assert.True((int) State(me, "Resource1") > 150);
        game.Tap("OnChestClick");
        Assert.Contains("Gold", game.Screen());
        game.Tap("OnChestClick");
        Assert.Contains("Ability 1", game.Screen());
        game.Tap("OnChestClick");
        game.Run(1);
        var layer = game.Find<TelsaFen.MeldaVel.Client.Scenes.Map.MapLayerBehaviour>();
        // After the last card, the map layer no longer lists the opened chest's uuid.
        game.RunUntil(() => !layer.ContainsMarker(uuid));
        Assert.False(layer.ContainsMarker(uuid));

        // A player can still be tapped after the chest is opened.
        Assert.True(game.RunUntil(() => layer.gameObject.activeSelf && Shown(2) == 3));
        Click(OnlineMaps.instance.markers.First(m => m.layer == 2));
        // A non-null CurrentMarker shows the player panel opened for the tapped marker.
        Assert.True(game.RunUntil(() => game.Find<PlayerMarkerBehaviour>().CurrentMarker != null));
      }
    }

    [Fact]
    public void AnOutOfRangeChestIsClaimedWithTheSelectedCreatureAndTheClaimSpedUpWithGems()
    {
      using (var game = OpenMap())
      {
        var chest = State(((IList) State(game.Server, "marks"))[1], "M");
        // 0.001° of longitude is about 68 m east at this latitude, out of range, so the panel
        // offers "Send".
        Click(MarkerAt(Lat, Lng + 0.001f));
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("Send"));
        Assert.Contains("Send", game.Screen());
        game.Tap("OnInnerClaimClick");
        game.Run(1);
        game.RunUntil(() => State(chest, "CurrentClaimer") != null);
        var claimer = State(chest, "CurrentClaimer");
        Assert.Equal(StorageImpl.Instance.LastSelectedCreatureId, (long) State(claimer, "CreatureIndexId"));

        Click(MarkerAt(Lat, Lng + 0.001f));
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("Speed Up"));
        Assert.Contains("Speed Up", game.Screen());
        var me = State(Me(game), "P");
        // Gold is saved before the speed-up so that the reward can be measured against it.
        var gold = (int) State(me, "Resource1");
        game.Tap("OnInnerClaimClick");
        game.Run(1.5);
        // The speed-up costs 20 gems (100 to 80), and the reward must add gold.
        game.RunUntil(() => (int) State(me, "Resource2") == 80 && (int) State(me, "Resource1") > gold && game.Screen().Contains("Tap the chest to get rewards"));
        Assert.Equal(80, (int) State(me, "Resource2"));
        Assert.True((int) State(me, "Resource1") > gold);

        // The map refetches its markers when the reward screen closes, and the opened chest is gone.
        var layer = game.Find<TelsaFen.MeldaVel.Client.Scenes.Map.MapLayerBehaviour>();
        // The loop taps the reward card until the map layer is active again. It stops after 10
        // taps, and Tap fails if the handler is gone.
        for (var i = 0; i < 10 && !layer.gameObject.activeSelf; i++) game.Tap("OnChestClick");
        game.RunUntil(() => !layer.ContainsMarker((string) State(chest, "Uuid")));
        Assert.False(layer.ContainsMarker((string) State(chest, "Uuid")));
      }
    }

    [Fact]
    public void MissingEnergyIsBoughtWithGemsOrAnAdAndItsRechargeNotificationScheduled()
    {
      // Any earlier notification with this id is cancelled before the check below relies on it.
      UTNotifications.Manager.Instance.CancelNotification(8192);
      using (var game = OpenMap(0))
      {
        var me = State(Me(game), "P");
        WalkTo(game, Lat + 0.0002f, Lng);
        Click(MarkerAt(Lat + 0.0002f, Lng));
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("You need 2 more energy to open this rewards chest."));
        Assert.Contains("You need 2 more energy to open this rewards chest.", game.Screen());
        game.Find<NoEnergyLayerBehaviour>().OnInnerRefreshClick();
        game.Run(1);
        // Gems drop 100 to 98 and energy reaches 2. A notification with this id must be scheduled
        // under the key 300 × 18 = 5400.
        game.RunUntil(() => (int) State(me, "Resource2") == 98 && (int) State(State(me, "Energy"), "CurrentEnergy") == 2 && UTNotifications.Manager.Instance.Scheduled.Any(n => n.Value.id == 8192 && n.Key == 300 * 18));
        Assert.Equal(98, (int) State(me, "Resource2"));
        Assert.Equal(2, (int) State(State(me, "Energy"), "CurrentEnergy"));
        Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.Value.id == 8192 && n.Key == 300 * 18);

        SetEnergy(game, 0);
        var map = game.Find<TelsaFen.MeldaVel.Client.Scenes.Map.MapLayerBehaviour>();
        // The client re-reads the server's profile after energy is zeroed. The chest is clicked
        // only after the refresh ends, so the panel sees no energy.
        map.RefreshPlayerSelf();
        Assert.True(game.RunUntil(() => !map.IsSelfRefreshing));
        Click(MarkerAt(Lat + 0.0002f, Lng));
        game.Run(0.5);
        // The ad path raises energy to 5 without spending gems.
        game.Find<NoEnergyLayerBehaviour>().OnInnerAdsClick();
        game.Run(1);
        game.RunUntil(() => (int) State(State(me, "Energy"), "CurrentEnergy") == 5);
        Assert.Equal(5, (int) State(State(me, "Energy"), "CurrentEnergy"));

        // A second ad is shown as well.
        SetEnergy(game, 0);
        map.RefreshPlayerSelf();
        Assert.True(game.RunUntil(() => !map.IsSelfRefreshing));
        Click(MarkerAt(Lat + 0.0002f, Lng));
        game.Run(0.5);
        game.Find<NoEnergyLayerBehaviour>().OnInnerAdsClick();
        Assert.True(game.RunUntil(() => (int) State(State(me, "Energy"), "CurrentEnergy") == 5));
      }
    }

    [Fact]
    public void ANearbyPlayerGetsAMessageInTheirInboxOrAChallengeThroughTheQueue()
    {
      using (var game = OpenMap())
      {
        // The second server account is the one whose inbox the message must reach.
        var ayla = ((IList) State(game.Server, "accs"))[1];
        game.RunUntil(() => Shown(2) == 3);
        var players = OnlineMaps.instance.markers.Where(m => m.layer == 2).ToList();
        // This picks the player marker nearest a point 0.0003° east and 0.0005° north of the
        // start, with Vector2 in (lng, lat) order.
        var near = players.OrderBy(m => OnlineMapsUtils.DistanceBetweenPointsD(m.position, new Vector2(Lng + 0.0003f, Lat + 0.0005f))).First();
        Click(near);
        game.Run(0.5);
        game.Find<PlayerMarkerBehaviour>().OnInnerMessageClick();
        Assert.True(Example.Host.Type("See you at the fountain"));
        game.Find<MessageLayerBehaviour>().OnInnerApplyClick();
        game.Run(1);
        game.RunUntil(() => game.Server.InboxOf("p-2").Any(m => m.Message == "See you at the fountain"));
        Assert.Contains(((IList) State(ayla, "Inbox")).Cast<object>(), m => (string) State(m, "Message") == "See you at the fountain");

        Click(near);
        game.Run(0.5);
        game.Find<PlayerMarkerBehaviour>().OnInnerBattleClick();
        game.RunToScene("Loading");
        game.RunUntil(() => ((IDictionary) State(State(game.Server, "queued"), "Players")).Values.Cast<object>().Any(q => (string) State(State(q, "Player"), "PlayerId") == "p-2"));
        var queued = ((IDictionary) State(State(game.Server, "queued"), "Players")).Values.Cast<object>();
        Assert.Contains(queued, q => (string) State(State(q, "Player"), "PlayerId") == "p-2");
      }
    }

    /// <summary>The open alert's message, after pressing its button of that caption when one is given.</summary>
    internal static string Alert(string press = null)
    {
      // FindObjectOfType returns only an active alert, so a closed alert reads as null.
      var alert = Object.FindObjectOfType<AlertLayerBehaviour>();
      if (alert == null) return null;
      // The first Text under the alert is taken as its message. It is read before any button is
      // pressed, because the press may close the alert.
      var text = alert.GetComponentInChildren<UnityEngine.UI.Text>().text;
      // Only active buttons are searched, and First throws when no caption equals press.
      if (press != null) alert.GetComponentsInChildren<UnityEngine.UI.Button>(false).First(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text == press).onClick.Invoke();
      return text;
    }

    [Fact]
    public void ASpeedUpWithTooFewGemsOpensTheShop()
    {
      using (var game = OpenMap())
      {
        // The server is left with 10 gems, fewer than the 20 a speed-up costs in the test above.
        State(Me(game), "P").GetType().GetProperty("Resource2").SetValue(State(Me(game), "P"), 10);
        Click(MarkerAt(Lat, Lng + 0.001f));
        game.Run(0.5);
        game.Tap("OnInnerClaimClick");
        game.Run(1);
        game.RunUntil(() => State(State(((IList) State(game.Server, "marks"))[1], "M"), "CurrentClaimer") != null);
        Click(MarkerAt(Lat, Lng + 0.001f));
        game.Run(0.5);
        game.RunUntil(() => game.Screen().Contains("Speed Up"));
        Assert.Contains("Speed Up", game.Screen());
        game.Tap("OnInnerClaimClick");
        // Lacking gems, the speed-up leads to the Purchases scene instead of the reward.
        game.RunToScene("Purchases");
      }
    }

    [Fact]
    public void AChestTheServerRefusesEndsInTheMovingTooFastAlert()
    {
      using (var game = OpenMap())
      {
        WalkTo(game, Lat + 0.0002f, Lng);
        // Energy is zeroed after the walk, so the server refuses the opening at the take-reward
        // step.
        SetEnergy(game, 0);
        Click(MarkerAt(Lat + 0.0002f, Lng));
        game.Run(0.5);
        game.Tap("OnInnerOpenRewardClick");
        game.Find<PermissionsLayerBehaviour>().OnInnerApplyClick();
        game.Run(0.5);
        game.Tap("OnTakeRewardEvent");
        game.Run(2);
        game.RunUntil(() => Alert() != null);
        Assert.Equal("Ooops. Maybe you are moving too fast or too far from the chest. Try again.", Alert("Close"));
        // The refused chest pays nothing, so gold stays at its starting 150.
        Assert.Equal(150, (int) State(State(Me(game), "P"), "Resource1"));
      }
    }
  }
}
