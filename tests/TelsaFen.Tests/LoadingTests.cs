/*
 * Drives the client's loading flow against the in-process test server and checks it through the
 * requests that server records, which are strings in the form "METHOD path". Each test builds a
 * Game, runs frames until a scene is reached or a condition holds, and then asserts on request
 * counts, stored settings or screen text. Tests that must change server data before the client
 * boots pass start: false and call Start afterwards. Restart boots again with storage kept, which
 * is how second-launch behaviour is checked. Failure cases either list requests in Server.Failing
 * or dispose the server, then tap the retry handler.
 */
using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Assets.Sources;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;
using Xunit;

namespace TelsaFen.Tests
{
  public class LoadingTests
  {
    [Fact]
    public void AGuestSignsInOnceAndTheSecondStartSkipsSignIn()
    {
      using (var game = new Game())
      {
        game.RunToScene("Main", 30);
        Assert.Equal(1, game.Server.Requests().Count(c => c == "POST /v1/auth"));
        // The initial box purchase can land after Main is shown, so the test waits for it before
        // asserting exactly one.
        game.RunUntil(() => game.Server.Requests().Count(c => c == "PUT /v1/purchase/box/initial") == 1);
        Assert.Equal(1, game.Server.Requests().Count(c => c == "PUT /v1/purchase/box/initial"));
        Assert.Equal(game.Server.Me.P.Id, StorageImpl.Instance.PlayerIndexId);
        Assert.True(StorageImpl.Instance.Authorized);

        // Player fetches are counted before the restart so the final assert proves the second
        // launch fetched the player again.
        var players = game.Server.Requests().Count(c => c == "GET /v1/player/self");
        game.Restart();
        game.RunToScene("Main", 30);
        Assert.Equal(1, game.Server.Requests().Count(c => c == "POST /v1/auth"));
        Assert.True(game.RunUntil(() => game.Server.Requests().Count(c => c == "GET /v1/player/self") > players));
      }
    }

    [Fact]
    public void AfterTheTutorialAMissingLeagueBundleIsDownloadedOnceAndItsArenaLoadsFromIt()
    {
      // Clearing stored bundles first makes league 2's bundle missing, so the download path runs.
      BundleDownloader.ClearBundles();
      using (var game = new Game(start: false))
      {
        game.Server.Me.P.EloRank.Current.LeagueId = 2;
        game.Start();
        game.RunToScene("Main", 30);
        game.Restart();
        game.RunToScene("Main", 30);
        // There is one bundle-list request per launch, two in all, but only one arena download:
        // the second launch reuses the bundle already on disk.
        Assert.Equal(2, game.Server.Requests().Count(c => c == "GET /v1/bundles/league/2"));
        Assert.Equal(1, game.Server.Requests().Count(c => c == "GET /v1/bundles/league/2/arena"));
        GameObject arena = null;
        // The prefab arrives through Subscribe on a later frame, so the test runs frames until the
        // callback has set arena.
        Leagues.FetchArenaPrefabForLeagueId(2).Subscribe(a => arena = a);
        Assert.True(game.RunUntil(() => arena != null));
        Assert.Equal("2", arena.name);
      }
    }

    [Fact]
    public void AFailedCreaturesOrBundleListRequestShowsTheErrorAndRetry()
    {
      BundleDownloader.ClearBundles();
      using (var game = new Game(start: false))
      {
        game.Server.Me.P.EloRank.Current.LeagueId = 2;
        // Each request is made to fail in turn on the same game, and Restart makes every pass load
        // from the start.
        foreach (var failing in new[] { "GET /v1/creatures/self", "GET /v1/bundles/league/2" })
        {
          game.Server.Failing = new[] { failing };
          game.Restart();
          Assert.True(game.RunUntil(() => game.Screen().Contains("Retry")), failing + "\n" + game.Screen());
          Assert.Equal("Loading", game.Scene);
          // Clearing Failing before tapping retry lets the retried load reach Main.
          game.Server.Failing = new string[0];
          game.Tap("OnActionButtonClick");
          game.RunToScene("Main", 30);
        }
      }
    }

    [Fact]
    public void WithTheServerDownTheErrorAndRetryShowAndRetryLoadsOnceItIsUp()
    {
      using (var game = new Game(start: false))
      {
        // The port is kept so that a new server can listen where the client already sends its
        // requests.
        var port = game.Server.HttpPort;
        game.Server.Dispose();
        game.Start();
        Assert.True(game.RunUntil(() => game.Screen().Contains("Retry")), game.Screen());
        Assert.Contains("Something happened with your internet connection. Try a bit later.", game.Screen());
        Assert.Equal("Loading", game.Scene);

        // The new server's request log starts empty, so an auth request in it proves the retry ran
        // after the server came back.
        using (var server = new GameServer.Server(port))
        {
          server.Start();
          game.Tap("OnActionButtonClick");
          game.RunToScene("Main", 30);
          Assert.Contains("POST /v1/auth", server.Requests());
        }
      }
    }
  }
}
