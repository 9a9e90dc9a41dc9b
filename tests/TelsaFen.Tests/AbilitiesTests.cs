/*
 * Drives the ability deck editor end to end through Game. Front finds objects in the front scene
 * by their path below its roots, and Card and Deck read the cards under the editor's layouts. Each
 * test taps handlers or calls card handlers directly, runs the frame loop, then checks screen
 * texts and the server's stored player data. Each test builds its own Game in a using block, so
 * Dispose resets the loop and stops the server before the next test. Tests that change server data
 * pass start: false and call Start only after the change.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Abilities.Views;
using TelsaFen.MeldaVel.Client.Scenes.Ranks.Views;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  /// <summary>The front scene's objects by their path below the scene's root (scene placeholders are named after their fields).</summary>
  internal static class Front
  {
    /// <summary>Runs from the start to Main with its player shown.</summary>
    public static void ToMain(Game game)
    {
      // RunToScene waits up to 30 seconds for Main and then runs half a second more; the Guest
      // check then polls for up to the default 20 seconds.
      game.RunToScene("Main", 30);
      Assert.True(game.RunUntil(() => game.Screen().Contains("Guest")));
    }

    public static Transform At(string path)
    {
      // Each root is searched in turn and the first hit is returned; First throws
      // InvalidOperationException when no root holds the path, which fails the calling test.
      return Host.FrontScene().GetRootGameObjects().Select(r => Host.Find(r.transform, path)).First(t => t != null);
    }

    public static string Text(string path)
    {
      return At(path).GetComponent<Text>().text;
    }

    public static List<T> Under<T>(string path) where T : Component
    {
      // Passing false skips inactive children, so hidden cards or rows are never counted; the
      // object at the path itself is included if it has a T.
      return At(path).GetComponentsInChildren<T>(false).ToList();
    }

    /// <summary>The buttons of the alert last shown (alerts open in the first scene, Init), or null while none is.</summary>
    public static List<Button> AlertButtons()
    {
      // Every AlertLayerBehaviour on the roots of Init is collected and the last one in root order
      // is taken; when there is none, LastOrDefault gives null.
      var alert = SceneManager.GetSceneByName("Init").GetRootGameObjects().SelectMany(g => g.GetComponents<AlertLayerBehaviour>()).LastOrDefault();
      // Only buttons whose own GameObject is switched on are kept, so hidden choices of the alert
      // do not appear in the list.
      return alert == null ? null : alert.GetComponentsInChildren<Button>().Where(b => b.gameObject.activeSelf).ToList();
    }
  }

  public class AbilitiesTests
  {
    private static StandardCardViewBehaviour Card(string layout, long abilityId)
    {
      // Single throws when no card, or more than one card, under that layout has this ability id,
      // so a duplicated card also fails the test.
      return Front.Under<StandardCardViewBehaviour>("editLayer/contentScrollViewLayout/" + layout).Single(c => c.CurrentAbility.Id == abilityId);
    }

    private static List<long> Deck()
    {
      // Ids come in the layout's child order; empty slots are EmptyCardViewBehaviour, not
      // StandardCardViewBehaviour, so they are left out of the count.
      return Front.Under<StandardCardViewBehaviour>("editLayer/contentScrollViewLayout/currentDeckLayout").Select(c => c.CurrentAbility.Id).ToList();
    }

    [Fact]
    public void DeckEditorFillsAnEmptySlotSwapsACardAndSavesTheDeckOnBack()
    {
      using (var game = new Game(start: false))
      {
        // This is the server's live list. With start: false, removing an entry here before Start
        // means the first load already sees four abilities and one empty slot.
        var deck = game.Server.Me.Creatures[0].ActiveAbilities;
        var removed = deck.Last();
        deck.Remove(removed);
        game.Start();
        Front.ToMain(game);
        game.Tap("OnCollectionClick");
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Deck().Count == 4));
        var first = Deck()[0];

        // The collection's ability 99 (type 3, an attack) goes into the empty slot; its details show rank, type and effects.
        Card("collectionDeckLayout", 99).OnInnerButtonClick();
        game.Run(0.3);
        // The result is not asserted here; the Assert.Equal calls below report the actual texts if
        // the wait ran out.
        game.RunUntil(() => Front.Text("abilityDetailsLayer/rankText") == "Rank 1" && Front.Text("abilityDetailsLayer/typeText") == "Attack");
        Assert.Equal("Rank 1", Front.Text("abilityDetailsLayer/rankText"));
        Assert.Equal("Attack", Front.Text("abilityDetailsLayer/typeText"));
        Assert.Equal("ENEMY", Host.Find(Front.Under<AbilityEffectViewBehaviour>("abilityDetailsLayer/effectsContentLayout").Single().transform, "targetValueText").GetComponent<Text>().text);
        // The details' action button followed by the empty slot's button places ability 99 in the
        // slot, taking the deck from 4 to 5 cards.
        game.Tap("OnInnerActionClick");
        Front.Under<EmptyCardViewBehaviour>("editLayer/contentScrollViewLayout/currentDeckLayout").Single().OnInnerButtonClick();
        game.Run(0.5);
        game.RunUntil(() => Deck().Count == 5 && Deck().Contains(99L));
        Assert.Equal(5, Deck().Count);
        Assert.Contains(99L, Deck());

        // The removed one takes the first card's place.
        Card("collectionDeckLayout", removed).OnInnerButtonClick();
        game.Run(0.3);
        game.Tap("OnInnerActionClick");
        // Here the target is the first card, so the removed ability should end up at index 0 and
        // the first ability should leave the deck.
        Card("currentDeckLayout", first).OnInnerButtonClick();
        game.Run(0.5);
        game.RunUntil(() => Deck().FirstOrDefault() == removed);
        Assert.Equal(removed, Deck()[0]);

        // Keeps the current card instances, so that after reopening the test can tell newly built
        // cards from these ones.
        var shown = Front.Under<StandardCardViewBehaviour>("editLayer/contentScrollViewLayout/currentDeckLayout");
        game.Tap("OnBackButtonClick");
        game.RunToScene("Main");
        // The deck is saved on leaving the editor, so the server's list is polled until it holds
        // the new set of abilities.
        game.RunUntil(() => !game.Server.Me.Creatures[0].ActiveAbilities.Contains(first) && game.Server.Me.Creatures[0].ActiveAbilities.Contains(removed) && game.Server.Me.Creatures[0].ActiveAbilities.Contains(99L));
        var saved = game.Server.Me.Creatures[0].ActiveAbilities;
        Assert.DoesNotContain(first, saved);
        Assert.Contains(removed, saved);
        Assert.Contains(99L, saved);

        game.Tap("OnCollectionClick");
        game.RunToScene("Abilities");
        // All 5 cards must be instances not in shown, which proves the editor rebuilt the deck
        // from the saved data rather than keeping old views.
        Assert.True(game.RunUntil(() => Front.Under<StandardCardViewBehaviour>("editLayer/contentScrollViewLayout/currentDeckLayout").Count(c => !shown.Contains(c)) == 5));
        // Both sides are sorted, so only which ids are present is compared, not their order.
        Assert.Equal(saved.OrderBy(x => x), Deck().OrderBy(x => x));
      }
    }

    [Fact]
    public void ChangeCreatureOpensTheCreaturesDeckAndBackReturnsToMain()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        game.Tap("OnChangeCreatureClick");
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Deck().Count == 5));
        game.Tap("OnBackButtonClick");
        game.RunToScene("Main");
      }
    }

    [Fact]
    public void UpgradeShortOfGoldBuysTheMissingGoldWithGemsThenPaysTheUpgrade()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        game.Tap("OnCollectionClick");
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Deck().Count == 5));
        // The guest's 150 gold pays one upgrade and leaves 50.
        Card("currentDeckLayout", Deck()[0]).OnInnerButtonClick();
        game.Run(0.3);
        game.Tap("OnInnerUpgradeButtonClick");
        Assert.True(game.RunUntil(() => Front.Text("abilityDetailsLayer/resource1Text") == "50"));
        game.Tap("OnInnerBackButtonClick");
        game.Run(0.3);
        var id = Deck()[1];

        Card("currentDeckLayout", id).OnInnerButtonClick();
        game.Run(0.3);
        game.RunUntil(() => Front.Text("abilityDetailsLayer/upgradePriceText") == "100");
        Assert.Equal("100", Front.Text("abilityDetailsLayer/upgradePriceText"));
        game.Tap("OnInnerUpgradeButtonClick");
        // Shown because the 50 gold in hand is under the 100 price.
        Assert.True(game.RunUntil(() => Front.Text("abilityDetailsLayer/buyInstantGoldBehavior/priceInGemsText") == "5"));
        game.Tap("OnBuyButtonClick");
        Assert.True(game.RunUntil(() => Front.Text("abilityDetailsLayer/resource2Text") == "95"));
        Assert.Equal("100", Front.Text("abilityDetailsLayer/resource1Text"));

        game.Tap("OnInnerUpgradeButtonClick");
        Assert.True(game.RunUntil(() => Front.Text("abilityDetailsLayer/resource1Text") == "0"));
        game.Run(0.5);
        // Both the screen and the server's ability record must reach rank 2; the asserts below
        // give the exact failing value.
        game.RunUntil(() => Front.Text("abilityDetailsLayer/rankText") == "Rank 2" && game.Server.Me.Abilities.Single(a => a.Id == id).CurrentRank.Rank == 2);
        Assert.Equal("Rank 2", Front.Text("abilityDetailsLayer/rankText"));
        Assert.Equal(2, game.Server.Me.Abilities.Single(a => a.Id == id).CurrentRank.Rank);
      }
    }

    [Fact]
    public void UpgradeShortOfGoldAndGemsOpensTheShop()
    {
      using (var game = new Game(start: false))
      {
        // 50 gold is half the 100 upgrade price and 1 gem is under the 5-gem price of the missing
        // gold, so the buy button turns into a link to the shop.
        game.Server.Me.P.Resource1 = 50;
        game.Server.Me.P.Resource2 = 1;
        game.Start();
        Front.ToMain(game);
        game.Tap("OnCollectionClick");
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Deck().Count == 5));
        Card("currentDeckLayout", Deck()[0]).OnInnerButtonClick();
        game.Run(0.3);
        game.Tap("OnInnerUpgradeButtonClick");
        Assert.True(game.RunUntil(() => Front.Text("abilityDetailsLayer/buyInstantGoldBehavior/priceInGemsText") == "5"));
        Assert.Equal("Buy gems", Front.Text("abilityDetailsLayer/buyInstantGoldBehavior/buttonText"));
        game.Tap("OnBuyButtonClick");

        // The popup loads the shop by itself (not through HudStateController), in place of every scene.
        Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("Purchases").isLoaded && Host.Find(SceneManager.GetSceneByName("Purchases").GetRootGameObjects()[0].transform, "rootLayer/resource2Text").GetComponent<Text>().text == "1"));
        game.RunUntil(() => !SceneManager.GetSceneByName("Abilities").isLoaded);
        Assert.False(SceneManager.GetSceneByName("Abilities").isLoaded);
        // Gold is unchanged at 50, so nothing was bought on the way to the shop.
        Assert.Equal(50, game.Server.Me.P.Resource1);
        // The back handler is called directly on the shop's first root; it returns to Main, not to
        // the Abilities scene that was unloaded.
        SceneManager.GetSceneByName("Purchases").GetRootGameObjects()[0].GetComponent<TelsaFen.MeldaVel.Client.Scenes.Purchases.PurchasesBehaviour>().OnBackButtonClick();
        game.RunToScene("Main");
        Assert.Contains("Guest", game.Screen());
      }
    }

    [Fact]
    public void ErrorAfterTheDetailsOffersCancelAndRetryAndCancelGoesBackToMain()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        game.Tap("OnCollectionClick");
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Deck().Count == 5));
        Card("currentDeckLayout", Deck()[0]).OnInnerButtonClick();
        game.Run(0.3);
        // With the server stopped, the next request made by the editor fails and raises the alert.
        game.Server.Dispose();
        game.Tap("OnInnerBackButtonClick");
        List<Button> buttons = null;
        Assert.True(game.RunUntil(() => (buttons = Front.AlertButtons()) != null));
        // The order is checked here, so buttons[0] below is Cancel.
        Assert.Equal(new[] { "Cancel", "Retry" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));
        buttons[0].onClick.Invoke();
        game.RunToScene("Main");
      }
    }

    [Fact]
    public void DetailsOfAnAbilityNotOwnedShowRankOneWithoutProgressOrToDeck()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        game.Tap("OnCollectionClick");
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Deck().Count == 5));
        // Ability 1004 is in the collection but not owned by the guest.
        Card("collectionDeckLayout", 1004).OnInnerButtonClick();
        game.Run(0.3);
        game.RunUntil(() => Front.Text("abilityDetailsLayer/rankText") == "Rank 1" && Front.Text("abilityDetailsLayer/typeText") == "Debuff");
        Assert.Equal("Rank 1", Front.Text("abilityDetailsLayer/rankText"));
        Assert.Equal("Debuff", Front.Text("abilityDetailsLayer/typeText"));
        Assert.False(Front.At("abilityDetailsLayer/rankSlider").gameObject.activeSelf);
        Assert.False(Front.At("abilityDetailsLayer/actionButton").gameObject.activeSelf);

        // An owned card opened next shows its progress again.
        game.Tap("OnInnerBackButtonClick");
        game.Run(0.3);
        Card("currentDeckLayout", Deck()[0]).OnInnerButtonClick();
        // The slider must be shown again, so state hidden for the unowned card must not carry over
        // to the next one.
        Assert.True(game.RunUntil(() => Front.At("abilityDetailsLayer/rankSlider").gameObject.activeSelf));
      }
    }
  }
}
