/*
 * Exercises the client's battle flow end to end: each test builds a Game, drives it by taps,
 * pointer input and timed frame runs, and checks both what the screen shows and what the fake
 * server behind game.Server recorded, such as request lines, sent actions and character stats. The
 * helpers ToArena, CountDown and Play share the common path from the Main scene into a started
 * arena fight and a card press. Every test owns its Game through a using block, so each starts
 * from a fresh instance and disposes it at the end, even when an assert fails.
 */
using System.Linq;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  public class ArenaTests
  {
    /// <summary>
    /// Builds the game unstarted so the AR flag and the camera permission entry are written to
    /// storage before Start runs. It then goes from Main into Arena and waits out the countdown.
    /// The caller receives a live game and must dispose it.
    /// </summary>
    private static Game ToArena(bool ar = false)
    {
      var game = new Game(start: false);
      StorageImpl.Instance.ArBattleOn = ar;
      StorageImpl.Instance.SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, ar);
      game.Start();
      game.RunToScene("Main", 30);
      game.Tap("OnBattleClick");
      game.RunToScene("Arena");
      CountDown(game);
      return game;
    }

    /// <summary>
    /// Requires the countdown to be showing on entry, then waits for its object to disappear, so a
    /// missing countdown and a stuck one fail with different messages.
    /// </summary>
    private static void CountDown(Game game)
    {
      Assert.NotNull(GameObject.Find("countdownBg"));
      Assert.True(game.RunUntil(() => GameObject.Find("countdownBg") == null, 10), "the countdown did not end");
    }

    /// <summary>
    /// Renames the card first because Host.Pointer looks objects up by name. A press and a release
    /// 0.03 apart, with frames run between them, count as a tap.
    /// </summary>
    private static void Play(Game game, ActiveCardBehaviour card)
    {
      card.name = "played";
      Host.Pointer("played", true);
      game.Run(0.03);
      Host.Pointer("played", false);
    }

    [Fact]
    public void TheBattleButtonQueuesPollsAndOpensTheArena()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        game.Tap("OnBattleClick");
        game.RunToScene("Loading");
        game.RunToScene("Arena", 10);
        var requests = game.Server.Requests();
        Assert.Contains("POST /v1/battle/enqueue", requests);
        // Reaching Arena took four polls of the queue query, which the fake server answers only
        // after that many calls.
        Assert.Equal(4, requests.Count(r => r == "GET /v1/battle/queue/query"));
      }
    }

    [Fact]
    public void ACardPlayedEmoteAndOpponentsConcedeEndInTheRewardsReadBackAndMain()
    {
      using (var game = ToArena())
      {
        var tag = StorageImpl.Instance.BattleTag;
        var ui = game.Find<UILayerBehaviour>();
        var arenaId = StorageImpl.Instance.ArenaId;
        // Takes the first card in the hand; its SpecEntity id is what the server should receive as
        // the cast's SkillId.
        var card = GameObject.Find("ActiveCardPrefab(Clone)").GetComponent<ActiveCardBehaviour>();
        var skill = card.SpecEntity.Id;
        Play(game, card);
        Assert.True(game.RunUntil(() => game.Server.Actions.Any(a => a.SkillId == skill), 15), "no cast sent");
        // Waits until every character's client health matches the server's. The asserts after it
        // report the differing values if the wait timed out.
        game.RunUntil(() => ui.MetaCharacters.All(c => game.Server.Character(c.Key).Health == c.Value.Current.Health));
        foreach (var c in ui.MetaCharacters)
          Assert.Equal(game.Server.Character(c.Key).Health, c.Value.Current.Health);

        game.Tap("OnEmoteRoflClick");
        Assert.True(game.RunUntil(() => game.Server.Actions.Any(a => a.SkillId == -5 && a.OptFlags == 1), 15), "no emote sent");

        // Concedes for the first character whose key is not the player's own tag, which is the
        // opponent.
        game.Server.Concede(ui.MetaCharacters.Keys.First(k => k != tag));
        Assert.True(game.RunUntil(() => game.Screen().Contains("+ 10"), 10), "no rewards shown: " + game.Screen());
        // This wait carries no assert of its own; the three Contains asserts below report which of
        // the expected texts or requests never arrived.
        game.RunUntil(() => game.Screen().Contains("Enemy Conceded!") && game.Server.Requests().Contains("GET /v1/player/self") && game.Server.Requests().Contains("GET /v1/encounter/" + arenaId));
        Assert.Contains("Enemy Conceded!", game.Screen());
        Assert.Contains("GET /v1/player/self", game.Server.Requests());
        Assert.Contains("GET /v1/encounter/" + arenaId, game.Server.Requests());
        game.Tap("LoadMenu");
        game.RunToScene("Main");
        Assert.True(game.RunUntil(() => game.Screen().Contains("200"), 10), "resources not updated: " + game.Screen());
        // The win's 10 points reach collection rank 2: its popup shows the new rank.
        Assert.True(game.RunUntil(() => Host.Find(game.Find<CollectionRankLvlUpLayerBehaviour>().transform, "rankText").GetComponent<Text>().text == "2"), "no rank-up popup");
      }
    }

    [Fact]
    public void AFreshGuestFightsTutorialBattleOneWithTheScriptedHandHintsAndPuppetMoves()
    {
      // With returningPlayer false the client starts as a new guest, so it plays the story before
      // the first tutorial battle.
      using (var game = new Game(returningPlayer: false))
      {
        game.Server.BattleTime = 6000;
        game.RunToScene("Story", 15);
        game.Tap("OnStoryEnding");
        game.RunToScene("Arena", 20);
        CountDown(game);
        Assert.True(game.RunUntil(() => game.Screen().Contains("Tap an Ability to cast it."), 15), game.Screen());
        var card = GameObject.Find("ActiveCardPrefab(Clone)").GetComponent<ActiveCardBehaviour>();
        // The scripted tutorial hand deals only these skill ids.
        Assert.Contains(card.SpecEntity.Id, new[] { 1, 2, 13 });
        Play(game, card);
        Assert.True(game.RunUntil(() => game.Server.Actions.Any(a => a.SkillId == -4), 15), "no puppet move sent");
        Assert.True(game.RunUntil(() => game.Screen().Contains("1 / 5"), 10), "no training result: " + game.Screen());
        Assert.True(game.RunUntil(() => StorageImpl.Instance.TutorialStepCompleted(4) && StorageImpl.Instance.TutorialStepCompleted(15)));
        game.RunUntil(() => TutorialScenarios.BattleIdCurrent == 2);
        Assert.Equal(2, TutorialScenarios.BattleIdCurrent);
      }
    }

    [Fact]
    public void ASidewaysSwipeAcrossIdenticalCardsInTutorialBattleFourSendsACombo()
    {
      // Starts unstarted so the watched story, the completed tutorial steps and battle 4 are set
      // in storage before the client reads them at Start.
      using (var game = new Game(returningPlayer: false, start: false))
      {
        StorageImpl.Instance.IsMainStoryWatched = true;
        foreach (var step in new[] { 4, 15, 6, 0, 17, 25, 1, 19 }) StorageImpl.Instance.CompleteTutorialStep(step);
        TutorialScenarios.BattleIdCurrent = 4;
        game.Start();
        game.RunToScene("Main", 30);
        game.Tap("OnTutorialBattleClick");
        game.RunToScene("Arena");
        CountDown(game);
        // Renaming the first card found takes it out of the next Find, so the second line picks a
        // different card.
        GameObject.Find("ActiveCardPrefab(Clone)").name = "first";
        GameObject.Find("ActiveCardPrefab(Clone)").name = "second";
        // Press on the first card at x 100, move the pointer 300 to the right, enter the second
        // card, then release. That makes a sideways swipe across the two cards.
        Input.mousePosition = new Vector3(100, 100, 0);
        Host.Pointer("first", true);
        game.Run(0.03);
        Input.mousePosition = new Vector3(400, 100, 0);
        game.Run(0.03);
        Host.Enter("second");
        game.Run(0.03);
        Host.Pointer("first", false);
        Assert.True(game.RunUntil(() => game.Server.Actions.Any(a => a.SkillId == -6 && a.OptFlags == 2), 15), "no combo sent");
        // Gives the combo's effects time to land before health is compared with the server.
        game.Run(0.5);
        var ui = game.Find<UILayerBehaviour>();
        game.RunUntil(() => ui.MetaCharacters.All(c => game.Server.Character(c.Key).Health == c.Value.Current.Health));
        foreach (var c in ui.MetaCharacters)
          Assert.Equal(game.Server.Character(c.Key).Health, c.Value.Current.Health);
        // A tutorial battle is fought against the AI: it ends in the training panel.
        game.Tap("ConcedeRequest");
        Assert.True(game.RunUntil(() => game.Screen().Contains("Training Camp"), 10), "no training panel: " + game.Screen());
      }
    }

    [Fact]
    public void CastsSpendManaAndACardBeyondItIsRefused()
    {
      using (var game = ToArena())
      {
        var tag = StorageImpl.Instance.BattleTag;
        var self = game.Find<UILayerBehaviour>().MetaCharacters[tag].Current;
        var casts = 0;
        // Keeps casting while the player has at least 2 mana. The cap of 10 stops the loop if
        // casts never lower the resource.
        for (; self.Resource >= 2; casts++)
        {
          Assert.True(casts < 10, "the casts spend no mana");
          var card = GameObject.Find("ActiveCardPrefab(Clone)").GetComponent<ActiveCardBehaviour>();
          Play(game, card);
          // Renamed after the cast so the next Play cannot match this card again.
          card.name = "used";
          // A cast counts once the server holds more positive-skill actions than before and the
          // client's mana matches the server's.
          Assert.True(game.RunUntil(() => game.Server.Actions.Count(a => a.SkillId > 0) > casts && self.Resource == game.Server.Character(tag).Resource, 15), "no cast");
          game.Run(1.1); // the global cooldown
        }
        // Mana is now below 2, so this extra card must add no action to the server's list.
        Play(game, GameObject.Find("ActiveCardPrefab(Clone)").GetComponent<ActiveCardBehaviour>());
        game.Run(0.5);
        Assert.Equal(casts, game.Server.Actions.Count(a => a.SkillId > 0));
        // The cast history shows the newest three casts and hides the older ones.
        Assert.Equal(3, MapBoxTests.All<UsedSkillView>().Count(v => v.gameObject.activeSelf));
      }
    }

    [Fact]
    public void AnArBattleTracksTheFloorAndAPhotoEarnsItsReward()
    {
      using (var game = ToArena(ar: true))
      {
        // Tracking is started by hand here.
        Object.FindObjectOfType<ArenaArBehaviour>().StartTracking();
        game.Tap("OnTakePhotoClick");
        Assert.True(game.RunUntil(() => game.Server.Requests().Contains("PUT /v1/reward/type/4"), 15), "no photo reward asked");
      }
    }

    [Fact]
    public void ASmallDeckAlertsInsteadOfQueueingAndCancelDequeuesBackToMain()
    {
      using (var game = new Game())
      {
        // Trims the decks to 4 cards, below the 8 that the alert text asks for.
        game.Server.TrimDecks(4);
        game.RunToScene("Main", 30);
        game.Tap("OnBattleClick");
        game.RunUntil(() => GameObject.Find("AlertLayer(Clone)") != null);
        var alert = GameObject.Find("AlertLayer(Clone)");
        Assert.Contains("You need to have 8 cards in your deck to fight!", alert.GetComponentsInChildren<Text>(true).Select(t => t.text));
        Assert.Equal("Main", game.Scene);
        Assert.DoesNotContain("POST /v1/battle/enqueue", game.Server.Requests());
      }
      // A second, separate game checks that cancelling the queue sends the dequeue request.
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        game.Tap("OnBattleClick");
        game.RunToScene("Loading");
        Assert.True(game.RunUntil(() => game.Server.Requests().Contains("GET /v1/battle/queue/query"), 15), "no polling");
        game.Tap("OnActionButtonClick");
        game.RunToScene("Main");
        game.RunUntil(() => game.Server.Requests().Contains("PUT /v1/battle/dequeue"));
        Assert.Contains("PUT /v1/battle/dequeue", game.Server.Requests());
      }
    }

    [Fact]
    public void ConcedingEndsInYouConcededAndTheLostPanelWithTheServersRewards()
    {
      using (var game = ToArena())
      {
        game.Tap("ConcedeRequest");
        Assert.True(game.RunUntil(() => game.Screen().Contains("+ 0"), 10), "no result panel: " + game.Screen());
        Assert.Contains("You Conceded!", game.Screen());
        Assert.Contains("GET /v1/encounter/", string.Join("\n", game.Server.Requests()));
      }
    }

    [Fact]
    public void WhenTheTimeRunsOutTheFinalPacketComparesHealthAndShowsDefeat()
    {
      using (var game = new Game(start: false))
      {
        // The time limit is set before Start. No card is played, so the battle ends on the clock.
        game.Server.BattleTime = 5000;
        game.Start();
        game.RunToScene("Main", 30);
        game.Tap("OnBattleClick");
        game.RunToScene("Arena");
        Assert.True(game.RunUntil(() => game.Screen().Contains("Defeat!"), 10), "no defeat: " + game.Screen());
        Assert.True(game.RunUntil(() => game.Screen().Contains("+ 0"), 15), "no result panel: " + game.Screen());
      }
    }
  }
}
