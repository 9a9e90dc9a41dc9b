using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Scenes.Top.Views;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace TelsaFen.Tests
{
  public class TopTests
  {
    private readonly ITestOutputHelper output;
    public TopTests(ITestOutputHelper output) { this.output = output; }

    private void Dump(Game game, string tab)
    {
      output.WriteLine("== " + tab + " " + game.Find<Text>("blockedLeaderboardText").gameObject.activeInHierarchy);
      foreach (var c in UnityEngine.SceneManagement.SceneManager.GetSceneByName("Top").GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<TopCellViewBehaviour>(true)))
        output.WriteLine(c.name + " " + string.Join(",", c.GetComponentsInChildren<Text>(true).Select(t => t.name + "=" + t.text)) + " sel=" + c.GetComponentsInChildren<Image>(true).First(i => i.name == "selectionImage").gameObject.activeSelf);
    }

    [Fact]
    public void Explore()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        game.Tap("OnLeaderBoardClick");
        game.RunToScene("Top");
        output.WriteLine(game.Screen());
        Dump(game, "world");
        game.Tap("OnInnerCountryButtonClick");
        game.Run(1);
        Dump(game, "country " + StorageImpl.Instance.LastCountryCode);
        game.Tap("OnInnerWeeklyButtonClick");
        game.Run(1);
        Dump(game, "weekly");
        game.Tap("OnInnerRootBackButtonClick");
        game.RunToScene("Main");
      }
    }
  }
}
