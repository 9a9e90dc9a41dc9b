/*
 * Drives the leaderboard (Top) scene from Main and reads its rows back from the live scene
 * hierarchy. Rows turns each cell into its number and display name, with a star when its selection
 * image is active, so a test can compare the whole list as strings. One test switches tabs and
 * expects the Guest row selected in each. The other checks that the locked panel replaces the list
 * until the leaderboard tutorial step is stored.
 */
using System.Linq;
using TelsaFen.MeldaVel.Client.Scenes;
using TelsaFen.MeldaVel.Client.Scenes.Top.Views;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  public class TopTests
  {
    /// <summary>Each row as "place name", with a "*" after the selected one.</summary>
    private static string[] Rows()
    {
      // Only active cells are collected, while their texts and images are searched including
      // inactive children. Single throws if a cell has zero or several children with that name.
      return SceneManager.GetSceneByName("Top").GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<TopCellViewBehaviour>(false))
        .Select(c => c.GetComponentsInChildren<Text>(true).Single(t => t.name == "numberText").text + " "
          + c.GetComponentsInChildren<Text>(true).Single(t => t.name == "displayNameText").text
          + (c.GetComponentsInChildren<Image>(true).Single(i => i.name == "selectionImage").gameObject.activeSelf ? "*" : ""))
        .ToArray();
    }

    private static bool Shown(Game game, string panel)
    {
      return game.Find<Transform>(panel).gameObject.activeSelf;
    }

    [Fact]
    public void TheWorldCountryAndWeeklyTabsListPlayersWithTheOwnRowSelected()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        game.Tap("OnLeaderBoardClick");
        game.RunToScene("Top");
        Assert.True(Shown(game, "leaderboardPanel"));
        // RunUntil's result is ignored here, so if the rows never match, the Assert.Equal that
        // follows reports the rows actually shown.
        game.RunUntil(() => Rows().SequenceEqual(new[] { "1 Ayla", "2 Borin", "3 Cato", "4 Guest*" }));
        Assert.Equal(new[] { "1 Ayla", "2 Borin", "3 Cato", "4 Guest*" }, Rows());
        game.Tap("OnInnerCountryButtonClick");
        game.Run(1);
        game.RunUntil(() => Rows().SequenceEqual(new[] { "1 Ayla", "2 Cato", "3 Guest*" }));
        Assert.Equal(new[] { "1 Ayla", "2 Cato", "3 Guest*" }, Rows());
        game.Tap("OnInnerWeeklyButtonClick");
        game.Run(1);
        game.RunUntil(() => Rows().SequenceEqual(new[] { "1 Ayla", "2 Borin", "3 Cato", "4 Guest*" }));
        Assert.Equal(new[] { "1 Ayla", "2 Borin", "3 Cato", "4 Guest*" }, Rows());
        game.Tap("OnInnerRootBackButtonClick");
        game.RunToScene("Main");
      }
    }

    [Fact]
    public void TheLockedPanelShowsUntilTheLeaderboardStepIsDone()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        // This is cleared only after Main has loaded, so that loading still runs with the tutorial
        // complete.
        StorageImpl.Instance.TutorialComplete = false;
        game.Tap("OnLeaderBoardClick");
        game.RunToScene("Top");
        Assert.True(Shown(game, "blockedLeaderboardPanel"));
        Assert.False(Shown(game, "leaderboardPanel"));
        game.Tap("OnInnerRootBackButtonClick");
        game.RunToScene("Main");
        StorageImpl.Instance.CompleteTutorialStep(TutorialStep.LeaderboardOpen);
        game.Tap("OnLeaderBoardClick");
        game.RunToScene("Top");
        Assert.False(Shown(game, "blockedLeaderboardPanel"));
        Assert.True(Shown(game, "leaderboardPanel"));
      }
    }
  }
}
