/*
 * Covers the Settings scene: the account line, toggles persisting across visits, Google and
 * Facebook linking, the hidden developer panel, and a failed Facebook link. ToSettings boots a
 * fresh game into Settings and hands it to the caller's using block, which disposes it. Flip
 * changes a toggle and then invokes its handler by name. The Facebook tests log out in finally so
 * that login state does not carry over into other tests.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  public class SettingsTests
  {
    private static Game ToSettings()
    {
      var game = new Game();
      game.RunToScene("Main", 30);
      game.Tap("OnSettingsClick");
      game.RunToScene("Settings");
      return game;
    }

    /// <summary>Flips the named toggle and calls its handler, as the inspector's toggle event would.</summary>
    private static void Flip(Game game, string toggle, string handler)
    {
      var t = game.Find<Toggle>(toggle);
      t.isOn = !t.isOn;
      game.Tap(handler);
    }

    [Fact]
    public void SettingsShowsTheAccountKeepsTheTogglesLinksFacebookAndGoesBack()
    {
      using (var game = ToSettings())
      {
        try
        {
          // The account line loads after the scene, so the test waits for it.
          game.RunUntil(() => game.Screen().Contains("1/g-1"));
          Assert.Contains("1/g-1", game.Screen());
          Assert.Contains("Version: 19", game.Screen());

          Flip(game, "soundToggle", "OnSoundToggleChanged");
          Flip(game, "digitsToggle", "OnBattleDetailsDigitsToggleChanged");
          Flip(game, "vibrationIsOnToggle", "OnVibrationToggleChanged");
          Flip(game, "arToggle", "OnArToogleChanged");
          game.Tap("OnBackButtonClick");
          game.RunToScene("Main");
          game.Tap("OnSettingsClick");
          game.RunToScene("Settings");
          // Leaving and re-entering Settings makes the toggles load from storage, so these values
          // show the flips were stored; AR off is also seen as IsDenyCameraUsage.
          Assert.Equal(new[] { false, true, false, false }, new[] { "soundToggle", "digitsToggle", "vibrationIsOnToggle", "arToggle" }.Select(n => game.Find<Toggle>(n).isOn));
          Assert.True(StorageImpl.Instance.IsDenyCameraUsage);

          // The game-center button sends the Google connect request.
          game.Tap("OnInnerGameCenterButtonClick");
          game.Run(1);
          game.RunUntil(() => game.Server.Requests().Contains("PUT /v1/auth/connect/google"));
          Assert.Contains("PUT /v1/auth/connect/google", game.Server.Requests());

          var token = StorageImpl.Instance.Token;
          // With a stale token, the Facebook link passes through Loading to Main and ends with the
          // token the player had before.
          StorageImpl.Instance.Token = "stale";
          game.Tap("OnInnerFacebookButtonClick");
          game.RunToScene("Loading");
          game.RunToScene("Main");
          game.RunUntil(() => game.Server.Requests().Contains("PUT /v1/auth/connect/facebook"));
          Assert.Contains("PUT /v1/auth/connect/facebook", game.Server.Requests());
          Assert.Equal(token, StorageImpl.Instance.Token);
          // 200 gems means the 100 gems from the link were added to the 100 the player started
          // with.
          Assert.True(game.RunUntil(() => game.Screen().Split('\n').Contains("200")), "no 100 gems for the link: " + game.Screen());
          game.Tap("OnSettingsClick");
          game.RunToScene("Settings");
          game.RunUntil(() => !game.Find<Button>("facebookButton").gameObject.activeSelf);
          Assert.False(game.Find<Button>("facebookButton").gameObject.activeSelf);
        }
        finally
        {
          FB.LogOut();
        }
      }
    }
  

    [Fact]
    public void TheDeveloperPanelOpensOnTheSeventhTapStoresItsTogglesAndClearsStorageAndBundles()
    {
      using (var game = ToSettings())
      {
        // Six taps leave the developer panel closed, and the seventh opens it.
        for (int i = 0; i < 6; i++) game.Tap("OnVersionTextClick");
        Assert.False(game.Find<Transform>("rootLayer").gameObject.activeSelf);
        game.Tap("OnVersionTextClick");
        game.Run(0.2);
        game.RunUntil(() => game.Find<Transform>("rootLayer").gameObject.activeSelf);
        Assert.True(game.Find<Transform>("rootLayer").gameObject.activeSelf);
        Assert.False(game.Find<Transform>("publicRootLayer").gameObject.activeSelf);

        Flip(game, "emptyAiToggle", "OnEmptyAiToggleValueChanged");
        Flip(game, "forceGuestToggle", "OnForceGuestValueChanged");
        Flip(game, "ptrEnvToggle", "OnPrtEnvValueChanged");
        Flip(game, "eu1EnvToggle", "OnEu1EnvValueChanged");
        Assert.True(StorageImpl.Instance.EmptyAiEnabled && StorageImpl.Instance.ForceGuest && StorageImpl.Instance.PtrEnv && StorageImpl.Instance.Eu1Env);
        // Flipping this toggle leaves TutorialComplete false.
        Flip(game, "completeTutorialToggle", "OnCompleteTutorialValueChanged");
        Assert.False(StorageImpl.Instance.TutorialComplete);

        var bundles = Path.Combine(Application.persistentDataPath, "Bundles");
        Directory.CreateDirectory(bundles);
        // An extra bundle file is written so that clearing can be seen to remove it while arena0
        // and arena1 remain.
        File.WriteAllText(Path.Combine(bundles, "arena9"), "");
        game.Tap("OnClearBundles");
        Assert.Equal(new[] { "arena0", "arena1" }, Directory.GetFiles(bundles).Select(Path.GetFileName).OrderBy(n => n));

        game.Tap("ClearPlayerPrefs");
        // Clearing PlayerPrefs resets both the stored flags and the panel's toggles.
        Assert.False(StorageImpl.Instance.Authorized || StorageImpl.Instance.LocalEnv || StorageImpl.Instance.EmptyAiEnabled);
        Assert.False(game.Find<Toggle>("emptyAiToggle").isOn || game.Find<Toggle>("localEnvToggle").isOn);

        game.Tap("OnInnerBackButtonClick");
        Assert.True(game.Find<Transform>("publicRootLayer").gameObject.activeSelf);
        Assert.False(game.Find<Transform>("rootLayer").gameObject.activeSelf);
      }
    }

    [Fact]
    public void AFailedFacebookLinkShowsTheErrorWhoseOkReturnsToMain()
    {
      using (var game = ToSettings())
      {
        try
        {
          // With the server gone, the link fails and shows an alert whose button is labelled "Ok".
          game.Server.Dispose();
          game.Tap("OnInnerFacebookButtonClick");
          game.Run(1);
          game.RunUntil(() => SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Button>(false)).Any(b => b.GetComponentInChildren<Text>().text == "Ok"));
          var ok = SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Button>(false))
            .Single(b => b.GetComponentInChildren<Text>().text == "Ok");
          ok.onClick.Invoke();
          game.RunToScene("Main");
          // Unity's overloaded equality reports the button as null once the Settings scene it
          // belonged to has been unloaded.
          Assert.True(ok == null);
        }
        finally
        {
          FB.LogOut();
        }
      }
    }
  }
}
