/*
 * Receives rewarded video callbacks from the Appodeal SDK and shows the video once it has loaded.
 * When playback finishes, it asks the server to refresh the player's energy, logging each step.
 */
using System;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Protocol;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    internal class RewardedVideoAdListener : AppodealAds.Unity.Common.IRewardedVideoAdListener
    {
        private bool isAdsShowing = false;

        public void onRewardedVideoLoaded()
        {
            Debug.Log("ADS::onRewardedVideoLoaded");
            // isAdsShowing is only ever set here, so only the first load on this instance shows a
            // video.
            if (!isAdsShowing)
            {
                Ads.ShowRewardedVideo();
                isAdsShowing = true;
            }
        }

        public void onRewardedVideoFailedToLoad()
        {
            Debug.LogWarning("ADS::onRewardedVideoFailedToLoad");
        }

        public void onRewardedVideoShown()
        {
            Debug.Log("ADS::onRewardedVideoShown");
        }

        public void onRewardedVideoFinished(int amount, string videoName)
        {
            Debug.Log("ADS::onRewardedVideoFinished");

            // Server errors are logged. OnAdFinished runs only after a successful response and has
            // an empty body.
            var request = new PutAdsRefreshEnergyRequest();
            Executor.Execute(request, true).Subscribe(r =>
            {
                Debug.Log("ADS::onRewardedVideoFinished - ENERGY ADDED");
                OnAdFinished();
            }, Debug.LogException);
        }

        private static void OnAdFinished()
        {
        }

        public void onRewardedVideoClosed()
        {
            Debug.Log("ADS::onRewardedVideoClosed");
        }
    }
}
