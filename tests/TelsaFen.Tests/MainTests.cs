/*
 * Exercises the Main hub: the player header, the creature pager with unlock and selection, rank-up
 * popups, refresh failure, navigation, notification registration, location and country reporting,
 * and the rate-me and Facebook offers. Most tests set server data or StorageImpl counters before
 * Start, run to Main, then poll with RunUntil because hub requests complete on later frames or
 * worker threads. Screen() is split into lines so that a label such as "50" matches as a whole
 * line, not as a substring. Changes made after boot reach the hub through MainBehaviour.Refresh,
 * which fetches the player again.
 */
using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UTNotifications;
using Xunit;

namespace TelsaFen.Tests
{
  public class MainTests
  {
    [Fact]
    public void TheHubShowsThePlayerAndPagesUnlocksAndSelectsCreatures()
    {
      using (var game = new Game(start: false))
      {
        var me = game.Server.Me;
        game.Start();
        game.RunToScene("Main", 30);
        var texts = new[] { "150", "100", "Guest", "Forest", "1", "TEDDY" };
        // The result of RunUntil is ignored here because the loop below asserts each label
        // separately and names the one that is missing.
        game.RunUntil(() => texts.All(t => game.Screen().Split('\n').Contains(t)));
        var screen = game.Screen().Split('\n');
        foreach (var text in texts) Assert.Contains(text, screen);
        var first = me.Creatures[0].Id;
        // Once the hub has loaded, the server records the first owned creature as selected.
        Assert.True(game.RunUntil(() => me.Selected == first));

        // The next cell is a locked type (2, 50 gems): unlocking it selects the new creature.
        game.Tap("OnNextCreatureClick");
        var layer = game.Find<RootLayerBehaviour>();
        // The wait is on the layer's current type rather than on screen text, because the pager
        // moves over several frames.
        Assert.True(game.RunUntil(() => layer.CurrentCreatureTypeId == 2));
        game.Tap("OnUnlockClick");
        // After the unlock there are two creatures, the new one is selected, and the gems label
        // reads 100 - 50 = "50".
        Assert.True(game.RunUntil(() => me.Creatures.Count == 2 && me.Selected == me.Creatures[1].Id && game.Screen().Split('\n').Contains("50")), game.Screen());
        Assert.Contains("POST /v1/creature/unlock/2", game.Server.Requests());

        // Unlocking the type again is refused.
        game.Tap("OnUnlockClick");
        // The refusal comes back as an alert, which is read and then answered through the
        // MapTests.Alert helpers.
        Assert.True(game.RunUntil(() => MapTests.Alert() == "Forbidden. Uptade your game or contact our support."));
        MapTests.Alert("Retry");
        // The refused unlock leaves the count at two.
        Assert.Equal(2, me.Creatures.Count);
        Assert.True(game.RunUntil(() => game.Screen().Split('\n').Contains("50")));
        game.Run(1); // the pager settles; its selection requests run on worker threads and may land out of order

        // Paging back to the first creature sends that selection.
        game.Tap("OnNextCreatureClick");
        Assert.True(game.RunUntil(() => me.Selected == first));

        // Type 3 costs 100 gems, more than the 50 left: the shop opens.
        game.Tap("OnNextCreatureClick");
        Assert.True(game.RunUntil(() => layer.CurrentCreatureTypeId == 3));
        game.Tap("OnUnlockClick");
        // A cost of 100 against 50 gems held means the unlock opens Purchases instead of
        // unlocking, so the count stays 2.
        game.RunToScene("Purchases");
        Assert.Equal(2, me.Creatures.Count);
      }
    }

    [Fact]
    public void ARaisedCollectionRankThenLeagueShowTheirPopups()
    {
      using (var game = new Game(start: false))
      {
        // Stored last ranks of 1 against server ranks of 2 make both rank-up popups due.
        StorageImpl.Instance.LastCollectionRankId = 1;
        StorageImpl.Instance.LastLeagueRankId = 1;
        game.Server.Me.P.CollectionRank.Current.RankId = 2;
        game.Server.Me.P.EloRank.Current.LeagueId = 2;
        game.Start();
        game.RunToScene("Main", 30);
        var lvlUp = game.Find<CollectionRankLvlUpLayerBehaviour>();
        Assert.True(game.RunUntil(() => lvlUp.gameObject.activeSelf));
        // The popups come one at a time, so the league text is absent while the collection popup
        // is open.
        Assert.DoesNotContain("You have entered", game.Screen());

        game.Tap("OnInnerCloseClick");
        Assert.True(game.RunUntil(() => game.Screen().Contains("You have entered")), game.Screen());
        Assert.False(lvlUp.gameObject.activeSelf);
        // The result is ignored because the two asserts below name which stored rank failed to
        // reach 2.
        game.RunUntil(() => StorageImpl.Instance.LastCollectionRankId == 2 && StorageImpl.Instance.LastLeagueRankId == 2);
        Assert.Equal(2, StorageImpl.Instance.LastCollectionRankId);
        Assert.Equal(2, StorageImpl.Instance.LastLeagueRankId);

        // A second rank-up in the same session shows its popup too.
        game.Server.Me.P.CollectionRank.Current.RankId = 3;
        // Refresh fetches the raised rank, and the popup shows again with storage moving to 3.
        game.Find<MainBehaviour>().Refresh();
        Assert.True(game.RunUntil(() => StorageImpl.Instance.LastCollectionRankId == 3 && lvlUp.gameObject.activeSelf), game.Screen());
      }
    }

    [Fact]
    public void AFailedRefreshShowsTheErrorAlertWhoseRetryLoadsTheHubAgain()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        var token = StorageImpl.Instance.Token;
        // The real token is kept for later, and the stale one makes the refresh fail with "Not
        // authorized.".
        StorageImpl.Instance.Token = "stale";
        game.Find<MainBehaviour>().Refresh();
        Button retry = null;
        // Buttons are collected from the active scene's roots, active ones only, and the alert's
        // button is picked by its label text.
        Func<Button[]> buttons = () => SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Button>(false)).ToArray();
        Assert.True(game.RunUntil(() => (retry = buttons().FirstOrDefault(b => b.GetComponentInChildren<Text>().text == "Retry")) != null));
        Assert.Contains(SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Text>(false)), t => t.text == "Not authorized.");

        StorageImpl.Instance.Token = token;
        // Changing Resource1 to 777 before the retry proves that the retry fetched the player
        // again.
        game.Server.Me.P.Resource1 = 777;
        retry.onClick.Invoke();
        Assert.True(game.RunUntil(() => game.Screen().Split('\n').Contains("777")));
      }
    }

    [Fact]
    public void EveryNavigationButtonOpensItsScene()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        // Each handler is paired with the scene it opens; two different buttons lead to Abilities.
        foreach (var (handler, scene) in new[] { ("OnLeaguesClick", "Ranks"), ("OnSettingsClick", "Settings"), ("OnCollectionClick", "Abilities"),
          ("OnChangeCreatureClick", "Abilities"), ("OnShopClick", "Purchases"), ("OnLeaderBoardClick", "Top"), ("OnAchievementsClick", "Achievements"),
          ("OnMapClick", "Map"), ("OnInboxClick", "Inbox") })
        {
          game.Tap(handler);
          game.RunToScene(scene);
          // The test returns to Main through HudStateController directly, so the loop does not
          // depend on each scene's own back handler.
          HudStateController.LoadScene<MainBehaviour>();
          game.RunToScene("Main");
        }
      }
    }

    [Fact]
    public void NotificationsRegisterScheduleTheRemindersAndAClickOpensInbox()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        Assert.Null(game.Server.Me.Notify);
        game.Find<RootLayerBehaviour>().NotifyPermissionsLayerBehaviour.OnInnerApplyClick();
        // Registration happens only after the permission layer's apply; the token sent equals
        // Manager.RegistrationId.
        Assert.True(game.RunUntil(() => game.Server.Me.Notify != null));
        Assert.Equal(Manager.RegistrationId, game.Server.Me.Notify.TokenContent);
        // Keys are sorted because only the set of scheduled reminders matters, not the order in
        // which they were scheduled.
        game.RunUntil(() => Manager.Instance.Scheduled.Select(n => n.Key).OrderBy(k => k).SequenceEqual(new[] { 86400, 259200 }));
        Assert.Equal(new[] { 86400, 259200 }, Manager.Instance.Scheduled.Select(n => n.Key).OrderBy(k => k));

        // A simulated click on a received notification leads to the Inbox scene.
        Manager.Instance.RaiseNotificationClicked(new ReceivedNotification("Hey", "A message", 1, null, null, 0));
        game.RunToScene("Inbox");

        // Back on Main the handlers are attached once more, so the token is sent once more.
        var registered = game.Server.Requests().Count(r => r == "PUT /v1/notify/register/self");
        game.Tap("OnInnerBackClick");
        game.RunToScene("Main");
        // This wait is expected to run out. It gives a duplicate register request time to arrive
        // before the exact count is asserted.
        game.RunUntil(() => game.Server.Requests().Count(r => r == "PUT /v1/notify/register/self") > registered + 1, 2);
        Assert.Equal(registered + 1, game.Server.Requests().Count(r => r == "PUT /v1/notify/register/self"));
      }
    }

    [Fact]
    public void DeclinedNotificationsStayUnregisteredOnTheNextVisit()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        // Declining the permission, then restarting, leaves no reminders scheduled and no token
        // sent.
        game.Find<RootLayerBehaviour>().NotifyPermissionsLayerBehaviour.OnInnerDeclineClick();
        game.Restart();
        game.RunToScene("Main", 30);
        Assert.Empty(Manager.Instance.Scheduled);
        Assert.Null(game.Server.Me.Notify);
      }
    }

    [Fact]
    public void MainSendsThePositionAndTheCountryThatTheLookupFinds()
    {
      // The device location is static state shared with other tests, so it is restored in finally.
      var device = Input.location.lastData;
      Input.location.lastData = new LocationInfo { latitude = 52.52f, longitude = 13.4f, timestamp = 1 };
      try
      {
        using (var game = new Game())
        {
          game.RunToScene("Main", 30);
          Assert.True(game.RunUntil(() => game.Server.Me.HasPos));
          // Positions are compared to two decimal places because the floats set above are read
          // back as doubles.
          Assert.Equal(52.52, game.Server.Me.Lat, 2);
          Assert.Equal(13.4, game.Server.Me.Lng, 2);

          // The ip and country hosts resolve to the server stand-in: the code found is sent and stored.
          Assert.True(game.RunUntil(() => StorageImpl.Instance.LastCountryCode == "US"));
          Assert.Contains("PUT /v1/player/country/US", game.Server.Requests());
        }
      }
      finally
      {
        Input.location.lastData = device;
      }
      // The parser returns the CountryCode element's text, and null when that element is absent.
      Assert.Equal("DE", GetCountryRequest.ParseCountryCodeOrNull("<Response><IP>10.0.0.1</IP><CountryCode>DE</CountryCode></Response>"));
      Assert.Null(GetCountryRequest.ParseCountryCodeOrNull("<Response><IP>10.0.0.1</IP></Response>"));
    }

    [Fact]
    public void RateMeAndFacebookOfferShowOnTheirCountersAndRateNowIssuesTheReward()
    {
      using (var game = new Game(start: false))
      {
        var storage = StorageImpl.Instance;
        // With rank 3 both on the server and in storage, no rank-up popup gets in the way of the
        // offers.
        game.Server.Me.P.CollectionRank.Current.RankId = 3;
        storage.LastCollectionRankId = 3;
        // With a win streak of 1 and 9 battles, neither popup is due; raising them to 2 and 10
        // makes both show on the next Refresh.
        storage.WinsStreakSinceLastRateMePopupDuringSession = 1;
        storage.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession = 9;
        game.Start();
        game.RunToScene("Main", 30);
        var main = game.Find<MainBehaviour>();
        var rateMe = game.Find<RateMePopupBehavior>();
        var fbOffer = game.Find<FacebookAuthOffer>();
        main.Refresh();
        // A second of frames passes first so that the negative asserts are meaningful.
        game.Run(1);
        Assert.False(rateMe.gameObject.activeSelf);
        Assert.False(fbOffer.gameObject.activeSelf);

        storage.WinsStreakSinceLastRateMePopupDuringSession = 2;
        storage.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession = 10;
        main.Refresh();
        Assert.True(game.RunUntil(() => rateMe.gameObject.activeSelf && fbOffer.gameObject.activeSelf));
        Assert.Contains("Enjoyed the battle?", game.Screen());
        Assert.Contains("Get 100 Gems!", game.Screen());

        rateMe.OnNowButtonClick();
        // Rate now claims reward type 10 on the server, which moves its Current value to 1.
        Assert.True(game.RunUntil(() => game.Server.Me.Rewards.Single(r => r.Spec.Id == 10).Current == 1));
        Assert.Contains("PUT /v1/reward/type/10", game.Server.Requests());
        game.RunUntil(() => !rateMe.gameObject.activeSelf && storage.RateMePopupComplete);
        Assert.False(rateMe.gameObject.activeSelf);
        Assert.True(storage.RateMePopupComplete);
      }
    }

    [Fact]
    public void NeverAskKeepsTheFacebookOfferAwayAfterTenMoreBattles()
    {
      using (var game = new Game(start: false))
      {
        // A counter of 10 makes the Facebook offer due on the first visit to Main.
        StorageImpl.Instance.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession = 10;
        game.Start();
        Front.ToMain(game);
        var fbOffer = game.Find<FacebookAuthOffer>();
        fbOffer.OnNeverButtonClick();
        // The counter is set back to 10 so that only the never-ask choice can keep the offer
        // hidden.
        StorageImpl.Instance.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession = 10;
        var refreshes = game.Server.Requests().Count(r => r == "GET /v1/player/self");
        game.Find<MainBehaviour>().Refresh();
        // The test waits for the refresh's player fetch, plus one more second, before asserting
        // the offer stayed hidden.
        game.RunUntil(() => game.Server.Requests().Count(r => r == "GET /v1/player/self") > refreshes);
        game.Run(1);
        Assert.False(fbOffer.gameObject.activeSelf);
      }
    }
  }
}
