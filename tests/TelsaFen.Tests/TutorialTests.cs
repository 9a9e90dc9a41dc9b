using System.Linq;
using System.Reflection;
using TelsaFen.MeldaVel.Client.Scenes.Ranks.Views;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using Xunit;

namespace TelsaFen.Tests
{
  public class TutorialTests
  {
    /// <summary>The overlay's bubble text ("" when hidden) and the object its pointer is on (null when none), or null when the overlay is hidden.</summary>
    private static (string Text, UnityEngine.GameObject Target)? Overlay(string layer)
    {
      if (!Front.At(layer + "/root").gameObject.activeInHierarchy) return null;
      var bubble = Front.At(layer + "/bubbleObject").gameObject.activeInHierarchy ? Front.Text(layer + "/tutorialText") : "";
      var pointer = Front.At(layer + "/pointerBehaviour").GetComponent<TutorialPointerLayerBehaviour>();
      var target = (PointerTargetEntity)typeof(TutorialPointerLayerBehaviour).GetField("currentTarget", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pointer);
      return (bubble, Front.At(layer + "/pointerObject").gameObject.activeInHierarchy ? target?.SenderGameobject : null);
    }

    [Fact]
    public void RootStepsOfMainTheMapAndTheDeckShowTheirTextsAndPointersInOrderAndAreStoredAsDone()
    {
      MapTests.Walk(52.52f, 13.405f);
      using (var game = new Game(start: false))
      {
        // After the first tutorial battle, with an ability that the starter box did not hold.
        StorageImpl.Instance.TutorialComplete = false;
        StorageImpl.Instance.CompleteTutorialStep(4);
        StorageImpl.Instance.CompleteTutorialStep(15);
        TutorialScenarios.BattleIdCurrent = 2;
        game.Start();
        Front.ToMain(game);
        StorageImpl.Instance.CurrentAbilitiesIds = StorageImpl.Instance.CurrentAbilitiesIds.Where(id => id != 99).ToList();
        Assert.True(game.RunUntil(() => Overlay("rootLayer/tutorialLayerBehaviour")?.Target != null));
        var main = Overlay("rootLayer/tutorialLayerBehaviour").Value;
        Assert.Equal("Let’s go on a treasure hunt!", main.Text);
        Assert.Equal("mapButton", main.Target.name);

        // The map's step points at the tutorial chest; its reward stores steps 23 and 5.
        game.Tap("OnMapClick");
        game.RunToScene("Map");
        Assert.True(game.RunUntil(() => Overlay("tutorialLayerBehaviour")?.Target != null));
        var map = Overlay("tutorialLayerBehaviour").Value;
        Assert.Equal("There’s a chest right nearby! Tap to open it.", map.Text);
        Assert.Equal("pulseActivePrefab(Clone)", map.Target.name);
        // The chest stands 16 m beside the player and is bought as the tutorial box of rank 1 (7 gold, no gems, no energy).
        var chest = OnlineMaps.instance.markers.Single(m => m.layer == 1);
        Assert.Equal(16, OnlineMapsUtils.DistanceBetweenPointsD(chest.position, new UnityEngine.Vector2(13.405f, 52.52f)) * 1000, 0);
        var me = game.Server.Me.P;
        var energy = me.Energy.CurrentEnergy;
        MapTests.Click(chest);
        game.Run(0.5);
        game.Tap("OnInnerOpenRewardClick");
        game.Find<PermissionsLayerBehaviour>().OnInnerApplyClick();
        game.Run(0.5);
        game.Tap("OnTakeRewardEvent");
        Assert.True(game.RunUntil(() => StorageImpl.Instance.TutorialStepCompleted(TutorialScenarios.MapStep1Id)));
        Assert.True(game.RunUntil(() => StorageImpl.Instance.TutorialStepCompleted(5)));
        Assert.Equal(150 + 7, me.Resource1);
        Assert.Equal(100, me.Resource2);
        Assert.Equal(energy, me.Energy.CurrentEnergy);

        // Back in Main the next step points at the deck.
        game.Tap("LoadMenuScene");
        game.RunToScene("Main");
        Assert.True(game.RunUntil(() => Overlay("rootLayer/tutorialLayerBehaviour")?.Target?.name == "editCurrentDeckButton"));
        main = Overlay("rootLayer/tutorialLayerBehaviour").Value;
        Assert.Equal("You got a new Ability! Learn what it’s capable of in the description.", main.Text);
        Assert.Equal("editCurrentDeckButton", main.Target.name);
        game.Tap("OnCollectionClick");
        Assert.True(StorageImpl.Instance.TutorialStepCompleted(6));

        // In the deck the pointer is on the new ability; its details store step 25.
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Overlay("editLayer/tutorialLayerbehaviour")?.Target != null));
        var card = Overlay("editLayer/tutorialLayerbehaviour").Value.Target.GetComponent<StandardCardViewBehaviour>();
        Assert.Equal(99, card.CurrentAbility.Id);
        card.OnInnerButtonClick();
        Assert.True(StorageImpl.Instance.TutorialStepCompleted(TutorialScenarios.DeckStep1Id));
        game.Run(0.3);
        game.Tap("OnInnerBackButtonClick");

        // Then it points at a card that can be upgraded; the upgrade stores step 27 (and 9).
        Assert.True(game.RunUntil(() => Overlay("editLayer/tutorialLayerbehaviour")?.Target != null));
        Overlay("editLayer/tutorialLayerbehaviour").Value.Target.GetComponent<StandardCardViewBehaviour>().OnInnerButtonClick();
        game.Run(0.3);
        game.Tap("OnInnerUpgradeButtonClick");
        Assert.True(game.RunUntil(() => StorageImpl.Instance.TutorialStepCompleted(TutorialScenarios.DeckStep2Id)));
        Assert.True(game.RunUntil(() => StorageImpl.Instance.TutorialStepCompleted(9)));
      }
    }
  }
}
