using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Scenes.Inbox.Views;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace TelsaFen.Tests
{
  public class InboxTests
  {
    private readonly ITestOutputHelper output;
    public InboxTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Explore()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        game.Tap("OnInboxClick");
        game.RunToScene("Inbox");
        output.WriteLine(game.Screen());
        foreach (var c in UnityEngine.SceneManagement.SceneManager.GetSceneByName("Inbox").GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<InboxCellBehaviour>(true))) output.WriteLine("cell " + c.name);
        output.WriteLine("sel " + StorageImpl.Instance.LastSelectedCreatureId);
        game.Find<InboxCellBehaviour>("InboxNotifyPrefab(Clone)").OnInnerClick();
        game.Run(0.2);
        output.WriteLine("VIEW\n" + game.Screen());
        game.Find<TelsaFen.MeldaVel.Client.Scenes.Inbox.MessageLayerBehaviour>().OnInnerCancelClick();
        game.Find<InboxCellBehaviour>("InboxPrivateMessagePrefab(Clone)").OnInnerApplyClick();
        game.Run(0.2);
        output.WriteLine("REPLY\n" + game.Screen());
        game.Find<InputField>().text = "See you there";
        game.Find<TelsaFen.MeldaVel.Client.Scenes.Inbox.MessageLayerBehaviour>().OnInnerApplyClick();
        game.Run(1);
        output.WriteLine("p3 inbox: " + string.Join("|", game.Server.InboxOf("p-3").Select(m => m.SenderPlayerId + ":" + m.Message)));
        game.Find<InboxCellBehaviour>("InboxPrivateMessagePrefab(Clone)").OnInnerCancelClick();
        game.Run(1);
        output.WriteLine("DELETED\n" + game.Screen());
        game.Find<InboxCellBehaviour>("InboxPrivateBattlePrefab(Clone)").OnInnerApplyClick();
        game.Run(1);
        output.WriteLine(game.Scene + "\n" + game.Screen());
        game.Run(5);
        output.WriteLine(game.Scene + "\n" + string.Join("\n", game.Server.Requests()));
      }
    }
  }
}
