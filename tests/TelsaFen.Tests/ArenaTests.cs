using System.Linq;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using Xunit;

namespace TelsaFen.Tests
{
  public class ArenaTests
  {
    private static Game ToArena(bool returningPlayer = true)
    {
      var game = new Game(returningPlayer);
      game.RunToScene("Main", 30);
      game.Tap("OnBattleClick");
      game.RunToScene("Arena");
      Assert.True(game.RunUntil(() => GameObject.Find("battleLayout") != null, 10), "the countdown did not end");
      return game;
    }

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
        game.Server.QueueWait = 2;
        game.RunToScene("Main", 30);
        game.Tap("OnBattleClick");
        game.RunToScene("Loading");
        game.RunToScene("Arena", 10);
        var requests = game.Server.Requests;
        Assert.Contains("POST /v1/battle/enqueue", requests);
        Assert.Equal(3, requests.Count(r => r == "GET /v1/battle/queue/query"));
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
        var card = GameObject.Find("ActiveCardPrefab(Clone)").GetComponent<ActiveCardBehaviour>();
        var skill = card.SpecEntity.Id;
        Play(game, card);
        Assert.True(game.RunUntil(() => game.Server.Actions.Any(a => a.SkillId == skill), 5), "no cast sent");
        game.Run(0.5);
        foreach (var c in ui.MetaCharacters)
          Assert.Equal(game.Server.Character(c.Key).Health, c.Value.Current.Health);

        game.Tap("OnEmoteRoflClick");
        Assert.True(game.RunUntil(() => game.Server.Actions.Any(a => a.SkillId == -5 && a.OptFlags == 1), 5), "no emote sent");

        game.Server.Concede(ui.MetaCharacters.Keys.First(k => k != tag));
        Assert.True(game.RunUntil(() => game.Screen().Contains("+ 10"), 10), "no rewards shown: " + game.Screen());
        Assert.Contains("Enemy Conceded!", game.Screen());
        Assert.Contains("GET /v1/player/self", game.Server.Requests);
        Assert.Contains("GET /v1/encounter/" + arenaId, game.Server.Requests);
        game.Tap("LoadMenu");
        game.RunToScene("Main");
        Assert.True(game.RunUntil(() => game.Screen().Contains("1050"), 10), "resources not updated: " + game.Screen());
      }
    }
  }
}
