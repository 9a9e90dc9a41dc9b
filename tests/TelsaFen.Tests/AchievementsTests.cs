/*
 * Checks the achievements scene on the guest's seeded rewards. Cell finds a cell by its reward
 * title, and the tests tap handlers or call a cell's collect handler, then poll the screen for the
 * results. The first test collects a ready reward; the second sets reward progress on the server
 * before Start and checks the Main badge and the list.
 */
using System.Linq;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Achievements;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  public class AchievementsTests
  {
    private static AchievementCellBehaviour Cell(string title)
    {
      // Single fails the test if the title is missing or listed twice.
      return Front.Under<AchievementCellBehaviour>("rootLayer/scrollViewContent").Single(c => c.RewardSpecEntity.Title == title);
    }

    [Fact]
    public void CollectingAReadyRewardAppliesItsRankAndShowsTheGemsAndAStar()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        game.Tap("OnAchievementsClick");
        game.RunToScene("Achievements");
        Assert.True(game.RunUntil(() => Front.Under<AchievementCellBehaviour>("rootLayer/scrollViewContent").Count == 3));
        // The listing order is part of the check.
        Assert.Equal(new[] { "Winner", "Photographer", "Critic" }, Front.Under<AchievementCellBehaviour>("rootLayer/scrollViewContent").Select(c => c.RewardSpecEntity.Title));
        Assert.False(Host.Find(Cell("Photographer").transform, "applyButton").gameObject.activeSelf);
        // Winner's apply button is shown because it has a rank ready to collect; Photographer has
        // none.
        Assert.True(Host.Find(Cell("Winner").transform, "applyButton").gameObject.activeSelf);

        Cell("Winner").InnerOnCollectReceiver();
        // The gems text on the scene rises to 105 once the reward is paid.
        Assert.True(game.RunUntil(() => Front.Text("rootLayer/resource2Text") == "105"));
        game.RunUntil(() => Front.At("gemsPrefab").gameObject.activeSelf && Front.Under<AchievementCellBehaviour>("rootLayer/scrollViewContent")
          .Any(c => c.RewardSpecEntity.Title == "Winner" && Host.Find(c.transform, "progressText").GetComponent<Text>().text == "1/5"));
        Assert.True(Front.At("gemsPrefab").gameObject.activeSelf);
        var winner = Cell("Winner");
        Assert.Equal("1/5", Host.Find(winner.transform, "progressText").GetComponent<Text>().text);
        // Only the first of the first three stars is lit: one rank of Winner has been collected.
        Assert.Equal(new[] { true, false, false }, winner.GetComponentsInChildren<RankStarViewBehaviour>().Where(s => s.name.StartsWith("rankThreeItems")).Take(3)
          .Select(s => Host.Find(s.transform, "activeImage").gameObject.activeSelf));
      }
    }

    [Fact]
    public void WhenEveryAchievementIsBegunTheyAreStillListed()
    {
      using (var game = new Game(start: false))
      {
        // Every reward gets progress 1, so each one is begun.
        game.Server.Me.Rewards.ForEach(r => r.Current = 1);
        // Winner's every rank is collected; Main's badge counts only the two others.
        game.Server.Me.Rewards[0].Current = 10;
        game.Server.Me.Rewards[0].ReceivedCurrent = 3;
        game.Server.Me.Rewards[0].CompletedAt = 1;
        game.Start();
        Front.ToMain(game);
        // With Winner fully collected, the badge counts only the other two rewards, so it reads 2.
        Assert.True(game.RunUntil(() => Front.At("rootLayer/notifyRewardsLayout").gameObject.activeSelf && Front.Text("rootLayer/notifyRewardsCountText") == "2"));
        game.Tap("OnAchievementsClick");
        game.RunToScene("Achievements");
        // Counts only cells that have a player reward bound, so all three must be filled in.
        Assert.True(game.RunUntil(() => Front.Under<AchievementCellBehaviour>("rootLayer/scrollViewContent").Count(c => c.RewardEntity != null) == 3));
        game.Run(0.2);
        game.RunUntil(() => Front.At("rootLayer/scrollViewContent").gameObject.activeSelf);
        Assert.True(Front.At("rootLayer/scrollViewContent").gameObject.activeSelf);
        Assert.DoesNotContain("No Achievments.", game.Screen());
      }
    }
  }
}
