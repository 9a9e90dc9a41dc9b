/*
 * Sets the server player's two resources before starting the game, then checks that Main shows
 * each value as its own screen line.
 */
using System.Linq;
using Xunit;

namespace TelsaFen.Tests
{
  public class StartTests
  {
    [Fact]
    public void InitLoadsThroughLoadingToMainWithTheServersResources()
    {
      using (var game = new Game(start: false))
      {
        // These are assigned before game.Start() is called.
        game.Server.Me.P.Resource1 = 1234;
        game.Server.Me.P.Resource2 = 56;
        game.Start();
        game.RunToScene("Main", 30);
        game.RunUntil(() => game.Screen().Split('\n').Contains("1234") && game.Screen().Split('\n').Contains("56"));
        var screen = game.Screen().Split('\n');
        Assert.Contains("1234", screen);
        Assert.Contains("56", screen);
      }
    }
  }
}
