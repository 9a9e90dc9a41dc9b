/*
 * Drives the shop scene: its listings, a gem-priced chest opened card by card, gold bought with
 * gems, a declined store purchase, the tutorial block, and a failed purchase alert. Cells collects
 * the card views under a section's contentLayout. Texts joins one named child label from each card
 * with spaces, so a whole section's names or prices compare as one string. Balances are read from
 * resource1Text, which holds gold, and resource2Text, which holds gems.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Purchases.Views;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  public class PurchasesTests
  {
    private static List<PurchaseCardViewBehaviour> Cells(string section)
    {
      return Front.Under<PurchaseCardViewBehaviour>("rootLayer/" + section + "/contentLayout");
    }

    private static string Texts(string section, string field)
    {
      // Host.Find looks up the named child under each card's transform.
      return string.Join(" ", Cells(section).Select(c => Host.Find(c.transform, field).GetComponent<Text>().text));
    }

    [Fact]
    public void ShopListsItsGoodsSellsAChestCardByCardAndGoldForGemsButGemsForMoneyAreNotPaid()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        game.Tap("OnShopClick");
        game.RunToScene("Purchases");
        // A gems label of "100" shows the shop has loaded its data.
        Assert.True(game.RunUntil(() => Front.Text("rootLayer/resource2Text") == "100"));
        Assert.Equal("Golden Platinum Mystical", Texts("boxesSectionBehaviour", "nameText"));
        Assert.Equal("80 100 120", Texts("boxesSectionBehaviour", "priceText"));
        Assert.Equal("100 500 1200", Texts("resource1SectionBehaviour", "nameText"));
        Assert.Equal("10 45 100", Texts("resource1SectionBehaviour", "priceText"));
        Assert.Equal("80 500 1200 2500 6500 14000", Texts("resource2SectionBehaviour", "nameText"));

        // A chest for 80 gems opens card by card: 200 gold, 4 gems, then its abilities.
        Cells("boxesSectionBehaviour")[0].OnInnerItemClick();
        // A purchase is made in two steps: select a card, then confirm in its reward dialog.
        game.Tap("OnInnerPurchaseRewardClick");
        Assert.True(game.RunUntil(() => Front.At("rewardLayer").gameObject.activeSelf));
        game.Run(1);
        var cards = new List<string>();
        // Four taps record four cards. Only the first two are asserted, because the rest are
        // abilities.
        for (var i = 0; i < 4; i++)
        {
          game.Tap("OnChestClick");
          cards.Add(Front.Text("rewardLayer/card/titleText") + " " + Front.Text("rewardLayer/card/countText"));
        }
        Assert.Equal(new[] { "Gold x200", "Gems x4" }, cards.Take(2));
        game.Tap("OnChestClick");
        // One more tap ends the chest. Gems are 100 - 80 + 4 = 24, and gold is 150 + 200 = 350.
        Assert.True(game.RunUntil(() => Front.Text("rootLayer/resource2Text") == "24"));
        Assert.Equal("350", Front.Text("rootLayer/resource1Text"));

        // 100 gold for 10 gems.
        Cells("resource1SectionBehaviour")[0].OnInnerItemClick();
        game.Tap("OnInnerPurchaseRewardClick");
        // 100 gold for 10 gems: gold is 350 + 100 = 450, and gems are 24 - 10 = 14.
        Assert.True(game.RunUntil(() => Front.Text("rootLayer/resource1Text") == "450"));
        Assert.Equal("14", Front.Text("rootLayer/resource2Text"));

        // 80 gems for money: the store declines, the failure is logged and nothing is granted.
        var log = new StringWriter();
        var console = Console.Out;
        // Console output is captured to see the store failure, and it is restored in finally so
        // that later tests write to the real console.
        Console.SetOut(log);
        try
        {
          Cells("resource2SectionBehaviour")[0].OnInnerItemClick();
          game.RunUntil(() => log.ToString().Contains("Store::Purchase::Failure") && Front.At("rootLayer/scrollViewLayout").gameObject.activeSelf);
        }
        finally { Console.SetOut(console); }
        Assert.Contains("Store::Purchase::Failure", log.ToString());
        Assert.True(Front.At("rootLayer/scrollViewLayout").gameObject.activeSelf);
        Assert.Equal("14", Front.Text("rootLayer/resource2Text"));
        // Both the label and the server still hold 14, so nothing was granted.
        Assert.Equal(14, game.Server.Me.P.Resource2);
      }
    }

    [Fact]
    public void ShopStaysBlockedUntilItsTutorialStepThenListsItsGoods()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        // Clearing the flag after Main is reached makes the shop blocked the next time it is
        // entered.
        StorageImpl.Instance.TutorialComplete = false;
        game.Tap("OnShopClick");
        game.RunToScene("Purchases");
        game.RunUntil(() => Front.Text("rootLayer/titleText") == "The Shop will become available after you complete the tutorial.");
        Assert.Equal("The Shop will become available after you complete the tutorial.", Front.Text("rootLayer/titleText"));
        Assert.True(Front.At("rootLayer/shopBlockedLayout").gameObject.activeSelf);
        // The gems label stays empty while the shop is blocked.
        Assert.Equal("", Front.Text("rootLayer/resource2Text"));

        // Completing step 13 unblocks the shop from its next entry on.
        StorageImpl.Instance.CompleteTutorialStep(13);
        game.Tap("OnBackButtonClick");
        game.RunToScene("Main");
        game.Tap("OnShopClick");
        game.RunToScene("Purchases");
        game.RunUntil(() => Front.Text("rootLayer/titleText") == "Shop");
        Assert.Equal("Shop", Front.Text("rootLayer/titleText"));
        Assert.True(game.RunUntil(() => Front.Text("rootLayer/resource2Text") == "100"));
      }
    }

    [Fact]
    public void AFailedPurchaseOffersCancelAndRetryAndCancelLeavesTheShop()
    {
      using (var game = new Game())
      {
        Front.ToMain(game);
        game.Tap("OnShopClick");
        game.RunToScene("Purchases");
        Assert.True(game.RunUntil(() => Front.Text("rootLayer/resource2Text") == "100"));
        // The server is disposed only after the listing has loaded, so that only the purchase
        // request fails.
        game.Server.Dispose();
        Cells("resource1SectionBehaviour")[0].OnInnerItemClick();
        game.Tap("OnInnerPurchaseRewardClick");
        List<Button> buttons = null;
        Assert.True(game.RunUntil(() => (buttons = Front.AlertButtons()) != null));
        Assert.Equal(new[] { "Cancel", "Retry" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));
        // Cancel is the first button, and it leaves the shop for Main.
        buttons[0].onClick.Invoke();
        game.RunToScene("Main");
      }
    }
  }
}
