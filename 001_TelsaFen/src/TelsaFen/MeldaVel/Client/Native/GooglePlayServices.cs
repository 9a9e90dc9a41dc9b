/*
 * Signs the player in to Google Play Games and links that account to the game server. TryAuthorize
 * configures and activates the Play Games platform, then starts InnerTryAuthorize, which retries
 * sign-in until it gets an access token. TryConnect sends that token and the unbound player id to
 * the server. A reply with a new token replaces the stored credentials and reloads the game, and a
 * failure shows an alert.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using NGettext;

using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Settings;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Auth;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Native
{
    public class GooglePlayServices : MonoBehaviour
    {
        private string currentPlayerId;
        /// <summary>
        /// Counts retries for InnerTryAuthorize; nothing here resets it, so a later TryAuthorize
        /// continues from the earlier count.
        /// </summary>
        private int retryCount;

        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The check is retryCount &lt;= MaxRetryCount, so up to 9 retries follow the first
        /// attempt: at most 10 sign-in calls, one second apart.
        /// </summary>
        private const int MaxRetryCount = 8;

        public static GooglePlayServices Instance { get; private set; }

        private void Awake()
        {
            // Only the first instance survives; a duplicate is destroyed before it can replace
            // Instance.
            if (Instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void TryAuthorize(string playerId)
        {
		    // Stored for TryConnect, which sends it as UnboundPlayerId.
		    currentPlayerId = playerId;
		    
		    var catalog = Messages.UnsafeInstance().Catalog;
		    var permMessage = catalog.GetString("Confirm your account to save your progress acrcoss different devices.");
		    
		    PlayGamesClientConfiguration.Builder builder = new PlayGamesClientConfiguration.Builder();
		    builder.WithPermissionRationale(permMessage);
            builder.RequireGooglePlus();
		    // Initialization comes before Activate, and both come before the Authenticate call in
		    // InnerTryAuthorize, since Social.localUser goes through the activated platform.
		    PlayGamesPlatform.InitializeInstance(builder.Build());
		    
		    // recommended for debugging:
		    PlayGamesPlatform.DebugLogEnabled = Defines.IsDebug();

		    // Activate the Google Play Games platform
		    PlayGamesPlatform.Activate();
		    
		    InnerTryAuthorize();
        }

        private void InnerTryAuthorize()
        {
		    // The isSuccess flag is not read; only a non-empty access token counts as signed in.
		    Social.localUser.Authenticate((bool isSuccess) => 
		    {
		        var accessToken = PlayGamesPlatform.Instance.GetAccessToken();
		        Debug.Log($"GooglePlayServices::accessToken-> [{retryCount}]{(string.IsNullOrEmpty(accessToken) ? "<empty>" : "<received>")}");
		        if (!string.IsNullOrEmpty(accessToken))
		        {
		            TryConnect(Social.localUser, accessToken);
		        }
                else
                {
                    if (retryCount <= MaxRetryCount)
                    {
                        ++retryCount;
                        // The timer callback is moved to the main thread before Authenticate is
                        // called again.
                        Observable.Timer(RetryDelay).ObserveOnMainThread().Subscribe(r => { InnerTryAuthorize(); });
                    }
                }
            });
        }
        
        private void TryConnect(ILocalUser player, string accessToken)
        {
            StorageImpl storage = StorageImpl.Instance;
            var nounce = new GoogleNounceEntity()
            {
                AccessToken = accessToken,
                DisplayName = player.userName,
                OuterUserId = player.id
            };
			var auth = new AuthEntity()
			{
                Type = AccountType.Google,
                OuterPlayerId = player.id,            
                UnboundPlayerId = currentPlayerId,
                DisplayName = player.userName,
                GoogleNounce = nounce
			};
            Debug.Log("GooglePlayServices::TryConnect->" + auth.Type);
            Executor.Execute(new PutConnectGoogleRequest(auth)).Subscribe((AuthResultEntity res) =>
            {
                Debug.Log("GooglePlayServices::Result->" + res.PlayerIndexId);
                // Only a token that differs from the stored one triggers the switch; an unchanged
                // token leaves storage and the scene as they are.
                if (res.AccessToken != storage.Token)
                {
                    storage.PlayerIndexId = res.PlayerIndexId;
                    storage.Token = res.AccessToken;
                    storage.BattleKey = res.BattleKey;
                    // The linked account counts as past the tutorial, so the local tutorial flags
                    // are set to done before the reload.
                    storage.ShouldCompleteTutorialLocally = false;
                    storage.TutorialComplete = true;
                    HudStateController.LoadScene(typeof (Scenes.Loading.LoadingBehaviour));
                }
            }, (Exception ex) => {
                var catalog = Messages.UnsafeInstance().Catalog;
                // Looked up when the error arrives, so the dialog refreshes the settings screen
                // only if one exists at that moment.
                var behaviour =  FindObjectOfType<SettingsBehaviour>();
                var errormsg = catalog.GetString("Error while restoring your account");
                AlertLayerBehaviour.ShowDialog(errormsg, () => {
                    if (null != behaviour)
                    {
                        behaviour.ForceRefresh();
                    }
                }, Sounds.ErrorMessage);
                Debug.Log("GooglePlayServices::Error->" + HttpException.DefaultMessage(ex, catalog));
                Debug.LogWarning("PlayGamesPlatform::GooglePlayServices Ex: " + ex);
            });
        }
    }
}
