/*
 * Checks that the Ranks scene lists the leagues, then the collection ranks with the player's
 * progress, and that its failure path works. Texts<T> joins one named child label from each T
 * under a layout, so a whole column compares as one string. The second visit uses a stale token so
 * the loads fail: Retry replaces the alert with a new one, and Cancel on that alert returns to
 * Main.
 */
using System.Linq;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Ranks.Views;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  public class RanksTests
  {
    private static string Texts<T>(string layout, string field) where T : Component
    {
      return string.Join(" ", Front.Under<T>(layout).Select(c => Host.Find(c.transform, field).GetComponent<Text>().text));
    }

    [Fact]
    public void RanksListTheLeaguesWithTheirPointsThenTheCollectionRanksWithThePlayersProgress()
    {
      using (var game = new Game(start: false))
      {
        // 40 points are shown as "40/100" on the current rank cell.
        game.Server.Me.P.CollectionRank.CurrentPoints = 40;
        game.Start();
        Front.ToMain(game);
        game.Tap("OnLeaguesClick");
        game.RunToScene("Ranks");
        // Seven league cells are listed, the last being "Coming Soon".
        Assert.True(game.RunUntil(() => Front.Under<LeagueCellViewBehaviour>("leaguesLayer/scrollViewContent").Count == 7));
        Assert.Equal("League Of Forest League Of Frost League Of Fire League Of Sands League Of Poison League Of Water Coming Soon",
          Texts<LeagueCellViewBehaviour>("leaguesLayer/scrollViewContent", "titleText"));
        // StartsWith leaves the last cell's points text unchecked.
        Assert.StartsWith("0+ 100+ 200+ 300+ 400+ 500+", Texts<LeagueCellViewBehaviour>("leaguesLayer/scrollViewContent", "battleExpValueText"));

        game.Tap("OnCollectionRanksButtonClick");
        Assert.True(game.RunUntil(() => Front.At("collectionRanksLayer").gameObject.activeSelf && !Front.At("leaguesLayer").gameObject.activeSelf));
        game.Run(0.2);
        // The result is ignored because the three asserts below name the label that failed.
        game.RunUntil(() => Texts<CurrentCollectionRankCellBehaviour>("collectionRanksLayer/scrollViewContentLayout", "rankText") == "1"
          && Texts<CurrentCollectionRankCellBehaviour>("collectionRanksLayer/scrollViewContentLayout", "pointsSliderText") == "40/100"
          && Texts<CollectionRankCellBehaviour>("collectionRanksLayer/scrollViewContentLayout", "subtitlePointsText") == "100+ 200+ 300+ 400+");
        Assert.Equal("1", Texts<CurrentCollectionRankCellBehaviour>("collectionRanksLayer/scrollViewContentLayout", "rankText"));
        Assert.Equal("40/100", Texts<CurrentCollectionRankCellBehaviour>("collectionRanksLayer/scrollViewContentLayout", "pointsSliderText"));
        Assert.Equal("100+ 200+ 300+ 400+", Texts<CollectionRankCellBehaviour>("collectionRanksLayer/scrollViewContentLayout", "subtitlePointsText"));

        game.Tap("OnBackButtonClick");
        game.RunToScene("Main");

        // A second visit whose loads fail: Retry gives one alert, and its Cancel returns to Main.
        var token = StorageImpl.Instance.Token;
        StorageImpl.Instance.Token = "stale";
        game.Tap("OnLeaguesClick");
        game.RunToScene("Ranks");
        AlertLayerBehaviour alert = null;
        // The first alert is held so that the test can see it destroyed after Retry, through
        // Unity's null comparison, while a new alert appears.
        Assert.True(game.RunUntil(() => (alert = Object.FindObjectOfType<AlertLayerBehaviour>()) != null));
        MapTests.Alert("Retry");
        Assert.True(game.RunUntil(() => alert == null && MapTests.Alert() != null));
        // The token is restored before Cancel, and the final assert checks that no alert is still
        // shown once Main is reached.
        StorageImpl.Instance.Token = token;
        MapTests.Alert("Cancel");
        game.RunToScene("Main");
        Assert.Null(MapTests.Alert());
      }
    }
  }
}
