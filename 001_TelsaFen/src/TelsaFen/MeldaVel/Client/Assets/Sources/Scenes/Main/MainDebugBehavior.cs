/*
 * Debug hooks that write preset values into the shared storage singleton so the rate-me and
 * related popups can be triggered on demand; the rate-me reset clears each field the rate-me
 * eligibility check tests except the collection rank, and Refresh asks the main behaviour to
 * redraw after such changes.
 */
using System;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Scenes.Main 
{
	internal class MainDebugBehavior : MonoBehaviour
	{
		[SerializeField]
		private MainBehaviour main;

		[SerializeField]
		private RateMePopupBehavior rateme;

        [SerializeField]
		private RectTransform debugButtons;

        public void SetLeague1InPrefs()
        {
	        Storage.LastLeagueRankId = 1;
        }

        public void SetCollection1InPrefs()
        {
	        Storage.LastCollectionRankId = 1;
        }

        public void SetWins2()
        {
	        Storage.WinsStreakSinceLastRateMePopupDuringSession = 2;
        }

        public void SetPlays10()
        {
	        Storage.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession = 10;
        }

        public void ClearRatemePrefs()
        {
	        Storage.WinsStreakSinceLastRateMePopupDuringSession = 0;
	        Storage.RateMePopupLastDiscardVersion = string.Empty;
	        Storage.RateMePopupLastPostponeTime = DateTime.MinValue;
	        Storage.RateMePopupComplete = false;
        }

        /// <summary>
        /// Resolved on every access, so each setter here writes to the same singleton the popups
        /// read.
        /// </summary>
        public IStorage Storage => StorageImpl.Instance;

        public void Refresh()
        {
	        main.Refresh();
        }
    }
}
