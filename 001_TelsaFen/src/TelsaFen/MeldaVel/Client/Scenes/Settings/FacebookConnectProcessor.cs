/*
 * Links the current player's account to Facebook through a chain of callbacks, then stores the
 * session values the server returns. Calling Auth starts the Facebook login at once. A successful
 * login triggers a Graph "/me" request, then a picture request, and finally a PUT to the game
 * server. Each step saves its results in instance fields that the next step reads. The server
 * reply goes to the handlers set with WhenConnected and WhenException, so register them right
 * after Auth. Disconnect is a separate static path that logs out of Facebook and resets the stored
 * session values.
 */
using Facebook.MiniJSON;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Protocol.Auth;
using TelsaFen.MeldaVel.Protocol.Players;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using JetBrains.Annotations;
using UniRx;
using Executor = TelsaFen.MeldaVel.Client.Net.Http.Executor;

namespace TelsaFen.MeldaVel.Client.Scenes.Settings
{
    public class FacebookConnectProcessor
    {
        /// <summary>
        /// These are filled in one callback after another: the login sets the id and token, the
        /// profile sets the name and email, and the picture sets the URL. OnFacebookInnerRegister
        /// reads all of them.
        /// </summary>
        private string facebookUserId;
        private string facebookAccessToken;
        private string facebookDisplayName;
        private string facebookEmail;
        private string facebookImageUrl;

        private readonly PlayerEntity currentPlayer;
        private readonly IStorage storage;

        /// <summary>
        /// Private, so Auth is the only way to create one. Login begins inside the constructor, so
        /// the rest of the chain runs from Facebook callbacks after this returns.
        /// </summary>
        private FacebookConnectProcessor(PlayerEntity currentPlayer, IStorage storage)
        {
            this.currentPlayer = currentPlayer;
            this.storage = storage;
            FB.LogInWithReadPermissions(Permissons.Facebook, OnFacebookLoginCallback);
        }

        /// <summary>
        /// Checks both arguments before the constructor starts the Facebook login, so a null
        /// argument throws before any login begins.
        /// </summary>
        public static FacebookConnectProcessor Auth([NotNull] PlayerEntity currentPlayer, [NotNull] IStorage storage)
        {
            if (currentPlayer == null) { throw new ArgumentNullException("currentPlayer"); }
            if (storage == null) { throw new ArgumentNullException("storage"); }
            var processor = new FacebookConnectProcessor(currentPlayer, storage);
            return processor;
        }

        private Action<AuthResultEntity> onConnected;

        public FacebookConnectProcessor WhenConnected(Action<AuthResultEntity> whenConnected)
        {
            // A null handler becomes a no-op, so onConnected can be called without a null check.
            // The method returns this so it can be chained after Auth.
            onConnected = whenConnected ?? (_ => { });
            return this;
        }

        private Action<Exception> onException;

        public FacebookConnectProcessor WhenException(Action<Exception> whenException)
        {
            // Passed to Subscribe as the error handler for the server request. A null handler is
            // replaced with a no-op, as in WhenConnected.
            onException = whenException ?? (_ => { });
            return this;
        }

        private void OnFacebookLoginCallback(ILoginResult result)
        {
            // A cancelled or failed login, or one with no token, stops the chain here. Neither
            // onConnected nor onException is called in that case.
            if (result == null || result.AccessToken == null || !string.IsNullOrEmpty(result.Error))
            {
                return;
            }
            facebookUserId = result.AccessToken.UserId;
            facebookAccessToken = result.AccessToken.TokenString;
            // The fields parameter limits the "/me" response to the id, name, picture and email
            // keys that the profile callback reads.
            var formData = new Dictionary<string, string>()
            {
                {"access_token", result.AccessToken.TokenString},
                {"fields", "id,name,picture,email"}
            };

            FB.API("/me", HttpMethod.GET, OnFacebookProfileCallback, formData);
        }

        private void OnFacebookProfileCallback(IGraphResult result)
        {
            Dictionary<string, object> profile = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (profile != null)
            {
                facebookDisplayName = profile["name"].ToString();
                facebookEmail = profile["email"].ToString();

                // For a user id of "42" this builds "/42/picture". The user id comes from the
                // login step.
                string pictureRequestUri = "/" + facebookUserId + "/picture";
                // With redirect set to "0", the Graph API returns JSON describing the image rather
                // than redirecting to it. That is why the callback can parse a "data" object.
                Dictionary<string, string> picformData = new Dictionary<string, string>
                {
                    {"access_token", facebookAccessToken},
                    {"redirect", "0"},
                    {"type", "large"}
                };
                FB.API(pictureRequestUri, HttpMethod.GET, OnFacebookPictureCallback, picformData);
            }
        }

        private void OnFacebookPictureCallback(IGraphResult result)
        {
            Dictionary<string, object> profile = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (profile != null)
            {
                // The response is expected to look like {"data":{"url":...}}. If "data" is not a
                // dictionary, registration is skipped.
                var data = profile["data"] as Dictionary<string, object>;
                if (data != null)
                {
                    facebookImageUrl = data["url"].ToString();
                    OnFacebookInnerRegister();
                }
            }
        }

        private void OnFacebookInnerRegister()
        {
            var facebookNounce = new FacebookNounceEntity
            {
                AccessToken = facebookAccessToken,
                OuterUserId = facebookUserId,
                DisplayName = facebookDisplayName,
                Email = facebookEmail,
                ImageUrl = facebookImageUrl
            };

            var auth = new AuthEntity
            {
                Type = AccountType.Facebook,
                OuterPlayerId = facebookUserId,
                UnboundPlayerId = currentPlayer.PlayerId,
                DisplayName = facebookDisplayName,
                FacebookNounce = facebookNounce
            };

            var request = new PutConnectFacebookRequest(auth);
            // On success, the index id, token and battle key are written to storage before
            // onConnected runs, so the handler sees the new session. Request errors go to
            // onException.
            Executor.Execute<AuthResultEntity>(request, true).Subscribe(r =>
            {
                storage.PlayerIndexId = r.PlayerIndexId;
                storage.Token = r.AccessToken;
                storage.BattleKey = r.BattleKey;
                AnalyticsWrapper.TrackResource2RewardAquire(100);
                onConnected(r);
            }, onException);
        }

        /// <summary>
        /// Does not need a processor instance. It logs out of Facebook and resets the index id to 0
        /// and the token and battle key to empty strings.
        /// </summary>
        public static void Disconnect(IStorage storage)
        {
            FB.LogOut();
            storage.PlayerIndexId = 0L;
            storage.Token = string.Empty;
            storage.BattleKey = string.Empty;
        }
    }
}
