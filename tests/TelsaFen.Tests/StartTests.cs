using Xunit;

namespace TelsaFen.Tests
{
  public class StartTests
  {
    [Fact]
    public void InitLoadsThroughLoadingToMainWithTheServersResources()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        var screen = game.Screen();
        Assert.Contains("1000", screen);
        Assert.Contains("100", screen);
      }
    }
  }
}
