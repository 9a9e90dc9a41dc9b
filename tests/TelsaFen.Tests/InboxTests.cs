/*
 * Checks the inbox scene against the server's seeded messages. Cells lists the inbox cells in
 * scene order, AlertButtons finds alert buttons by caption, and NoticeShown tells whether the
 * empty-list notice is up. The tests reply to, delete and accept messages through the handlers of
 * the cells and of the message layer, then check the server's inbox and logged requests.
 */
using System.Linq;
using TelsaFen.MeldaVel.Client.Scenes.Inbox;
using TelsaFen.MeldaVel.Client.Scenes.Inbox.Views;
using TelsaFen.MeldaVel.Protocol.Players;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  public class InboxTests
  {
    private static InboxCellBehaviour[] Cells()
    {
      // Only active cells are returned, in hierarchy order, so the index used below is the
      // position shown on screen.
      return SceneManager.GetSceneByName("Inbox").GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<InboxCellBehaviour>(false)).ToArray();
    }

    private static void Open(Game game)
    {
      game.RunToScene("Main", 30);
      game.Tap("OnInboxClick");
      game.RunToScene("Inbox");
      // Fails with a message if the list stays empty for the whole default wait.
      Assert.True(game.RunUntil(() => Cells().Length > 0), "no messages listed");
    }

    /// <summary>Active alert buttons of that caption; alerts sit in the first scene.</summary>
    private static Button[] AlertButtons(string caption)
    {
      // Searches the active scene; only buttons under active objects are returned, since false is
      // passed.
      return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Button>(false))
        .Where(b => b.GetComponentInChildren<Text>().text == caption).ToArray();
    }

    private static bool NoticeShown(Game game)
    {
      // Game.Find includes inactive objects, so the notice is found even while hidden.
      return game.Find<Text>("noticeText").gameObject.activeSelf;
    }

    [Fact]
    public void InboxListsNewestFirstOpensRepliesDeletesAndAcceptsABattle()
    {
      using (var game = new Game())
      {
        Open(game);
        // Newest first: the private message, then the battle, then the notice.
        Assert.Equal(new[] { "InboxPrivateMessagePrefab(Clone)", "InboxPrivateBattlePrefab(Clone)", "InboxNotifyPrefab(Clone)" }, Cells().Select(c => c.name));
        Assert.False(NoticeShown(game));

        // Index 2 is the notice.
        Cells()[2].OnInnerClick();
        var layer = game.Find<MessageLayerBehaviour>();
        Assert.True(layer.gameObject.activeSelf);
        Assert.Contains("Welcome to the arena!", layer.GetComponentsInChildren<Text>(false).Select(t => t.text));
        layer.OnInnerCancelClick();

        // Index 0 is the private message from p-3; the guest g-1 replies to it.
        Cells()[0].OnInnerApplyClick();
        game.Find<InputField>().text = "See you there";
        layer.OnInnerApplyClick();
        game.Run(1);
        game.RunUntil(() => game.Server.InboxOf("p-3").Any(m => m.SenderPlayerId == "g-1" && m.Message == "See you there"));
        Assert.Contains(game.Server.InboxOf("p-3"), m => m.SenderPlayerId == "g-1" && m.Message == "See you there");

        // Ok on a viewed message sends nothing, not the earlier reply's text.
        Cells()[0].OnInnerClick();
        layer.OnInnerApplyClick();
        Cells()[0].OnInnerCancelClick();
        game.Run(1);
        game.RunUntil(() => Cells().Select(c => c.name).SequenceEqual(new[] { "InboxPrivateBattlePrefab(Clone)", "InboxNotifyPrefab(Clone)" }));
        Assert.Equal(new[] { "InboxPrivateBattlePrefab(Clone)", "InboxNotifyPrefab(Clone)" }, Cells().Select(c => c.name));
        // The server still holds exactly one copy of the reply.
        Assert.Single(game.Server.InboxOf("p-3"), m => m.Message == "See you there");

        // Accepting the battle goes to Loading and enqueues the guest for the battle.
        Cells()[0].OnInnerApplyClick();
        Assert.True(game.RunUntil(() => game.Scene == "Loading"));
        Assert.Contains("Waiting for opponent to accept the battle.", game.Screen());
        Assert.True(game.RunUntil(() => game.Server.Requests().Contains("POST /v1/battle/enqueue")));
      }
    }

    [Fact]
    public void AnEmptiedInboxShowsTheNoticeAndALaterMessageHidesIt()
    {
      using (var game = new Game())
      {
        // With the notices removed, only the two deletable messages are left.
        game.Server.InboxOf("g-1").RemoveAll(m => m.MessageType == PlayerMessageType.NotifyType);
        Open(game);
        Cells()[0].OnInnerCancelClick();
        game.Run(1);
        game.RunUntil(() => Cells().Length == 1);
        Cells()[0].OnInnerCancelClick();
        game.Run(1);
        game.RunUntil(() => Cells().Length == 0 && NoticeShown(game));
        Assert.Empty(Cells());
        Assert.True(NoticeShown(game));

        game.Tap("OnInnerBackClick");
        game.RunToScene("Main");
        // Added on the server while Main is shown, so reopening the inbox must load it afresh.
        game.Server.InboxOf("g-1").Add(new PlayerMessageEntity { MessageType = PlayerMessageType.PrivateType, Message = "Again?", SenderPlayerId = "p-2", MessageUuid = "msg-9", At = 1 });
        game.Tap("OnInboxClick");
        game.RunToScene("Inbox");
        Assert.True(game.RunUntil(() => Cells().Length == 1), "the new message is not listed");
        Assert.False(NoticeShown(game));
      }
    }
  

    [Fact]
    public void AReplyWithoutTextAndDeletingANoticeSendNothing()
    {
      using (var game = new Game())
      {
        Open(game);
        Cells()[0].OnInnerApplyClick();
        var layer = game.Find<MessageLayerBehaviour>();
        layer.OnInnerApplyClick();
        Assert.False(layer.gameObject.activeSelf);
        // Index 2 is the notice; deleting it is refused, so all three cells remain.
        Cells()[2].OnInnerCancelClick();
        game.Run(1);
        Assert.Equal(3, Cells().Length);
        // Neither a delete nor a private reply was sent.
        Assert.DoesNotContain(game.Server.Requests(), r => r.StartsWith("DELETE") || r.EndsWith("/private"));
      }
    }
  

    [Fact]
    public void AFailedLoadOffersRetryAndCancelWhichCloseTheAlert()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        // Stopping the server makes the inbox load fail, which raises the alert.
        game.Server.Dispose();
        game.Tap("OnInboxClick");
        game.RunToScene("Inbox");
        Assert.True(game.RunUntil(() => AlertButtons("Retry").Length > 0));
        AlertButtons("Retry").Single().onClick.Invoke();
        game.Run(1);
        game.RunUntil(() => AlertButtons("Cancel").Length == 1);
        var cancel = AlertButtons("Cancel").Single();
        cancel.onClick.Invoke();
        game.RunToScene("Main");
        // UnityEngine.Object's == counts a destroyed object as null, so this checks that the
        // alert's button was destroyed.
        Assert.True(cancel == null);
      }
    }
  }
}
