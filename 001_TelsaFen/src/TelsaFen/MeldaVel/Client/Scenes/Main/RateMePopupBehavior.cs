/*
 * Rate-me popup that decides from stored counters whether it may be shown and records the player's
 * answer. Each of the three buttons updates storage, reports the answer to analytics with a
 * running counter, then hides the popup and runs the callback given to Render. An exception thrown
 * along the way is shown through the root layer instead of propagating, and the popup closes
 * either way.
 */
using System;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
	public class RateMePopupBehavior : MonoBehaviour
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
        /// Set by Render and invoked at most once per Render by ClosePopup, which clears it after
        /// the call.
        /// </summary>
        private Action onClose;
        
        protected IStorage Storage => StorageImpl.Instance;
        protected ICatalog Catalog => Messages.UnsafeInstance().Catalog;

        public void Awake()
        {
	        messageTextLine1.text = Catalog.GetString("Enjoyed the battle?");
	        messageTextLine2.text = Catalog.GetString("We did too!");
	        messageTextLine3.text = Catalog.GetString("High five!");
	        nowButtontext.text = Catalog.GetString("Rate Now");
	        laterButtontext.text = Catalog.GetString("Ask Later");
	        neverButtontext.text = Catalog.GetString("Never Ask");
        }

        public void OnNowButtonClick()
        {
	        // Steps run in order, so a throw from the reward request or the store launch skips the
	        // completed flag and the statistics, while finally still closes the popup.
	        try
	        {
		        IssueReward();
		        OpenStore();
		        SetCompletedFlag();
		        SendStatistics("yes");
	        }
	        catch (Exception e)
	        {
		        rootLayer.RenderError(HttpException.DefaultMessage(e, Catalog));
	        }
	        finally
	        {
		        ClosePopup();
	        }
        }

        public void OnLaterButtonClick()
        {
	        // Resetting the win streak and stamping the postpone time blocks the popup for the
	        // next 24 hours and until the streak reaches 2 again.
	        try
	        {
		        ClearEligibility();
		        SetPostponeTime();
		        SendStatistics("later");
	        }
	        catch (Exception e)
	        {
		        rootLayer.RenderError(HttpException.DefaultMessage(e, Catalog));
	        }
	        finally
	        {
		        ClosePopup();
	        }
        }

        public void OnNeverButtonClick()
        {
	        try
	        {
		        ClearEligibility();
		        SetNoPopupVersion();
		        SendStatistics("no");
		        ClosePopup();
	        }
	        catch (Exception e)
	        {
		        rootLayer.RenderError(HttpException.DefaultMessage(e, Catalog));
	        }
	        finally
	        {
		        ClosePopup();
	        }
        }

        /// <summary>
        /// Completion, a postpone within 24 hours, or a decline on this exact app version each
        /// return false. Example: a postpone 10 hours ago gives 10 &lt; 24, so false; with
        /// DateTime.MinValue stored the gap is huge and the check passes. Otherwise it needs a
        /// streak of at least 2 and a collection rank of at least 3.
        /// </summary>
        public bool IsEligibleForPopup()
        {
	        if (Storage.RateMePopupComplete)
	        {
		        return false;
	        }
	        
	        if ((DateTime.UtcNow - Storage.RateMePopupLastPostponeTime).TotalHours < 24)
	        {
		        return false;
	        }
	        
	        if (Storage.RateMePopupLastDiscardVersion == Application.version)
	        {
		        return false;
	        }
	        
	        if (Storage.WinsStreakSinceLastRateMePopupDuringSession >= 2 && Storage.LastCollectionRankId >= 3)
	        {
		        return true;
	        }

	        return false;
        }

        public void ClearEligibility()
        {
	        Storage.WinsStreakSinceLastRateMePopupDuringSession = 0;
        }

        private void SetNoPopupVersion()
        {
	        Storage.RateMePopupLastDiscardVersion = Application.version;
        }

        private void SetPostponeTime()
        {
	        Storage.RateMePopupLastPostponeTime = DateTime.UtcNow;
        }
        
        private void SetCompletedFlag()
        {
	        Storage.RateMePopupComplete = true;
        }

        private void ClosePopup()
        {
	        gameObject.SetActive(false);
	        // The callback is cleared after running, so a repeated ClosePopup only hides the
	        // object again.
	        if (onClose != null)
	        {
		        onClose();
		        onClose = null;
	        }
        }

        private void SendStatistics(string response)
        {
	        // The counter is persisted and incremented before tracking, so a counter stored as 0
	        // is reported as 1.
	        Storage.RateMePopupCounter++;
            AnalyticsWrapper.TrackRateMeRequestResponse(response, Storage.RateMePopupCounter);
        }

        private void OpenStore()
        {
	        Application.OpenURL("market://details?id=com.telsafen.meldavel.root");
        }
        
        private void IssueReward()
        {
	        Executor.ExecuteRaw(new PutIssueLocalRewardRequest(10), true).FireAndForget();
        }

        /// <summary>
        /// Only stores the callback; showing the popup is left to the caller, and calling it with
        /// no argument clears any earlier callback.
        /// </summary>
        public void Render(Action afterClose = null)
        {
	        onClose = afterClose;
        }
    }
}
