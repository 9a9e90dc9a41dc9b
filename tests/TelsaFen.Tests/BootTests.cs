/*
 * Checks that a first start waits before Story, pages through it, goes on to Loading and records
 * the story as watched.
 */
using TelsaFen.MeldaVel.Client.Settings;
using Xunit;

namespace TelsaFen.Tests
{
  public class BootTests
  {
    [Fact]
    public void AFirstStartWaitsASecondThenShowsTheStoryPagesAndGoesOnToLoading()
    {
      using (var game = new Game(returningPlayer: false))
      {
        // 0.6 seconds is under the one-second wait, so Story must not be current yet.
        game.Run(0.6);
        Assert.NotEqual("Story", game.Scene);
        game.RunToScene("Story", 15);
        game.Tap("StartPage");
        Assert.Contains("Aroland", game.Screen());
        game.Tap("SwitchPage");
        game.Tap("StartPage");
        Assert.Contains("Arosaur!", game.Screen());
        game.Tap("OnStoryEnding");
        game.RunToScene("Loading", 15);
        Assert.True(StorageImpl.Instance.IsMainStoryWatched);
      }
    }
  }
}
