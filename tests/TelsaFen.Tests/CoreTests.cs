/*
 * Checks request building, error reporting and stored settings without the scenes. Two tests need
 * no running game; the error test uses Game only for its server and frame loop.
 */
using System;
using System.IO;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Protocol;
using UnityEngine;
using Xunit;

namespace TelsaFen.Tests
{
  public class CoreTests
  {
#pragma warning disable CS0612
    /// <summary>
    /// CS0612 is the compiler warning for members marked Obsolete without a message; it is turned
    /// off around this test only.
    /// </summary>
    [Fact]
    public void ARequestsUrlQueryAndHeadersFollowItsAttributesAndTheForcedRoot()
    {
      // The given root replaces the request's own host, the token becomes a Bearer header and the
      // language becomes Accept-Language.
      var authorized = new PutLscRequest(7).ToWebRequest("tok", "de-DE", "http://localhost:1");
      Assert.Equal("http://localhost:1/v1/player/selected/creature/self?id=7", authorized.RequestUri.ToString());
      Assert.Equal("PUT", authorized.Method);
      Assert.Equal("Bearer tok", authorized.Headers["Authorization"]);
      Assert.Equal("de-DE", authorized.Headers["Accept-Language"]);

      // A null root keeps the request's own address, and this request sends neither the token nor
      // a language header.
      var open = new GetCountryRequest("10.0.0.1").ToWebRequest("tok", "", null);
      Assert.Equal("https://freegeoip.net/xml/10.0.0.1", open.RequestUri.ToString());
      Assert.Null(open.Headers["Authorization"]);
      Assert.Null(open.Headers["Accept-Language"]);
      Assert.Equal("https://api.ipify.org/?format=text", new GetIpRequest().ToWebRequest().RequestUri.ToString());

      Assert.Equal("http://localhost:1/xml/10.0.0.1", new GetCountryRequest("10.0.0.1").ToUnityWebRequest(null, null, "http://localhost:1").url);
    }
#pragma warning restore CS0612

    [Fact]
    public void ANon200ReplyReachesTheSubscriberAsHttpExceptionWithTheServersErrorEntity()
    {
      using (var game = new Game(start: false))
      {
        Exception error = null;
        // No login has happened, so the server replies 401 and the error callback receives it.
        new GetSelfRequest().Execute().Subscribe(_ => { }, e => error = e);
        Assert.True(game.RunUntil(() => error != null));
        var http = Assert.IsType<HttpException>(error);
        Assert.Equal(401, http.Code);
        Assert.IsType<ErrorEntity>(HttpException.GetErrorEntity(error));
        Assert.True(HttpException.IsUnauthorized(error));
      }
    }

    [Fact]
    public void StorageImplKeepsAValueAcrossANewInstance()
    {
      // The prefs file is deleted before and after, so no other test sees NL; the Reset between
      // the write and the read makes the new StorageImpl load from the file.
      EngineLoop.Reset();
      File.Delete("playerprefs.json");
      StorageImpl.Instance.LastCountryCode = "NL";
      EngineLoop.Reset();
      Assert.Equal("NL", new StorageImpl().LastCountryCode);
      File.Delete("playerprefs.json");
    }
  }
}
