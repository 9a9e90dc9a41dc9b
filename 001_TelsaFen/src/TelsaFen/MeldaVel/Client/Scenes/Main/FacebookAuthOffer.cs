/*
 * Shows a popup offering to link the player's account to Facebook and records the player's choice.
 * Render must run first: it stores the player used for the connect request and a one-shot close
 * callback. Each button handler runs its action, sends an analytics event, then hides the popup
 * through ClosePopup. IsEligibleForPopup and the postpone, discard and reset helpers share
 * persisted counters and timestamps in Storage, which decide whether the popup is offered again.
 */
using System;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Settings;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Auth;
using TelsaFen.MeldaVel.Protocol.Players;
using NGettext;
using UnityEngine;
using UnityEngine.UI;


namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    public class FacebookAuthOffer : MonoBehaviour
    {
        [SerializeField] 
        private RootLayerBehaviour rootLayer;
        
        [SerializeField] 
        private Text messageTextLine1;
        
        [SerializeField] 
        private Text messageTextLine2;
        
        [SerializeField] 
        private Text messageTextLine3;
        
        [SerializeField] 
        private Text nowButtontext;
        
        [SerializeField] 
        private Text laterButtontext;
        
        [SerializeField] 
        private Text neverButtontext;

        /// <summary>
        /// Set by Render and run at most once by ClosePopup, which then clears it, so a second
        /// ClosePopup in the same handler only hides the object again.
        /// </summary>
        private Action onClose;
        
        /// <summary>
        /// Set by Render and passed to the connect request in AuthFacebook, so Render must run
        /// before the connect button is clicked.
        /// </summary>
        private PlayerEntity currentPlayer;


        protected IStorage Storage
        {
            get { return StorageImpl.Instance; }
        }

        protected ICatalog Catalog
        {
            get { return Messages.UnsafeInstance().Catalog; }
        }

        public void Awake()
        {
            messageTextLine1.text = Catalog.GetString("Connect to Facebook:");
            messageTextLine2.text = Catalog.GetString("Play with friends,\nReceive a personal avatar");
            messageTextLine3.text = Catalog.GetString("Get 100 Gems!");
            nowButtontext.text = Catalog.GetString("Connect Facebook");
            laterButtontext.text = Catalog.GetString("Ask Later");
            neverButtontext.text = Catalog.GetString("Never Ask");
        }

        /// <summary>
        /// The finally block closes the popup whether starting the auth or sending statistics
        /// throws; errors are shown on the root layer.
        /// </summary>
        public void OnNowButtonClick()
        {
            try
            {
                AuthFacebook();
                SendStatistics("yes");
            }
            catch (Exception ex)
            {
                string message = HttpException.DefaultMessage(ex, Catalog);
                rootLayer.RenderError(message);
            }
            finally
            {
                ClosePopup();
            }
        }

        /// <summary>
        /// Auth returns at once and reports later through callbacks: success loads the loading
        /// scene, and failure renders an error after the popup has already closed. The caller's
        /// catch therefore sees only errors thrown while starting the request, and "yes" is
        /// recorded once the request starts, whatever its outcome.
        /// </summary>
        private void AuthFacebook()
        {
            rootLayer.RenderProgress();
            FacebookConnectProcessor.Auth(currentPlayer, Storage).
                WhenConnected((AuthResultEntity _) => HudStateController.LoadScene(typeof(Loading.LoadingBehaviour))).
                WhenException((Exception ex) => {
                    var message = HttpException.DefaultMessage(ex, Catalog);
                    rootLayer.RenderError(message);
                });
        }

        /// <summary>
        /// Resets the battle counter and stamps the postpone time, which keeps IsEligibleForPopup
        /// false for the next 24 hours.
        /// </summary>
        public void OnLaterButtonClick()
        {
            try
            {
                ClearEligibility();
                SetPostponeTime();
                SendStatistics("later");
            }
            catch (Exception ex)
            {
                string message = HttpException.DefaultMessage(ex, Catalog);
                rootLayer.RenderError(message);
            }
            finally
            {
                ClosePopup();
            }
        }

        /// <summary>
        /// Stores the running app version, so the popup stays suppressed until Application.version
        /// changes.
        /// </summary>
        public void OnNeverButtonClick()
        {
            try
            {
                ClearEligibility();
                SetNoPopupVersion();
                SendStatistics("no");
                ClosePopup();
            }
            catch (Exception ex)
            {
                string message = HttpException.DefaultMessage(ex, Catalog);
                rootLayer.RenderError(message);
            }
            finally
            {
                ClosePopup();
            }
        }

        /// <summary>
        /// Players already linked to Facebook are rejected first, then the 24-hour postpone window,
        /// the discarded version and an incomplete tutorial. Only then does the battle count
        /// decide. For example, a postpone 23 hours ago returns false, while one 25 hours ago with
        /// 10 battles played returns true.
        /// </summary>
        public bool IsEligibleForPopup(PlayerEntity player)
        {
            if (!player.PlayerFacebookId.IsNullOrEmpty())
                return false;
            if ((DateTime.UtcNow - Storage.FbAuthPopupLastPostponeTime).TotalHours < 24)
                return false;
            if (Storage.FbAuthPopupLastDiscardVersion == Application.version)
                return false;
            if (!Storage.TutorialComplete)
                return false;
            
            if (Storage.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession >= 10)
                return true;
            return false;
        }

        public void ClearEligibility()
        {
            Storage.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession = 0;
        }

        private void SetNoPopupVersion()
        {
            Storage.FbAuthPopupLastDiscardVersion = Application.version;
        }

        private void SetPostponeTime()
        {
            Storage.FbAuthPopupLastPostponeTime = DateTime.UtcNow;
        }

        private void ClosePopup()
        {
            gameObject.SetActive(false);
            if (onClose != null)
            {
                onClose();
                onClose = null;
            }
        }

        /// <summary>
        /// The counter is incremented before tracking, so the first response ever sent reports 1.
        /// </summary>
        private void SendStatistics(string response)
        {
            Storage.FbAuthPopupCounter++;
            AnalyticsWrapper.TrackFbAuthRequestResponse(response, Storage.FbAuthPopupCounter);
        }

        public void Render(PlayerEntity player, Action afterClose = null)
        {
            onClose = afterClose;
            currentPlayer = player;
        }
    }
}
