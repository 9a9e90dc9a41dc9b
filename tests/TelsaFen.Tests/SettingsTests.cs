using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace TelsaFen.Tests
{
  public class SettingsTests
  {
    private readonly ITestOutputHelper output;
    public SettingsTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Explore()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        game.Tap("OnSettingsClick");
        game.RunToScene("Settings");
        game.Find<Toggle>("soundToggle").isOn = false;
        game.Tap("OnSoundToggleChanged");
        game.Find<Toggle>("arToggle").isOn = false;
        game.Tap("OnArToogleChanged");
        game.Tap("OnInnerTryRestoreGoogleAccount");
        game.Run(1);
        output.WriteLine(string.Join("\n", game.Server.Requests()));
        game.Tap("OnBackButtonClick");
        game.RunToScene("Main");
        game.Tap("OnSettingsClick");
        game.RunToScene("Settings");
        output.WriteLine("sound " + game.Find<Toggle>("soundToggle").isOn + " ar " + game.Find<Toggle>("arToggle").isOn + " digits " + game.Find<Toggle>("digitsToggle").isOn);
        for (int i = 0; i < 7; i++) game.Tap("OnVersionTextClick");
        game.Run(0.2);
        output.WriteLine(game.Screen());
        game.Find<Toggle>("emptyAiToggle").isOn = true;
        game.Tap("OnEmptyAiToggleValueChanged");
        output.WriteLine("emptyai " + StorageImpl.Instance.EmptyAiEnabled);
        game.Tap("OnInnerBackButtonClick");
        game.Run(0.2);
        output.WriteLine(game.Screen());
      }
    }
  }
}
