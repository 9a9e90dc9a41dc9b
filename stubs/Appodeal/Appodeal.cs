// Stand-in for the Appodeal Unity plugin (AppodealAds.Unity): a cached rewarded video loads at once and, shown, plays through to its finished callback on the next frame.
namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 128;

        private static IRewardedVideoAdListener rewardedVideoListener;

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedVideoListener = listener;
        }

        public static void disableLocationPermissionCheck()
        {
        }

        public static void initialize(string appKey, int adTypes)
        {
        }

        public static void cache(int adTypes)
        {
            if (rewardedVideoListener != null && (adTypes & REWARDED_VIDEO) != 0)
            {
                rewardedVideoListener.onRewardedVideoLoaded();
            }
        }

        public static void setLogging(bool logging)
        {
        }

        /// <summary>
        /// Shows the video to its end: it plays after show returns, and on the next frame the
        /// listener hears shown, finished (one unit) and closed.
        /// </summary>
        public static bool show(int adTypes)
        {
            var listener = rewardedVideoListener;
            if (listener != null && (adTypes & REWARDED_VIDEO) != 0)
            {
                UnityEngine.EngineLoop.Post(() =>
                {
                    listener.onRewardedVideoShown();
                    listener.onRewardedVideoFinished(1, "local-test-video");
                    listener.onRewardedVideoClosed();
                });
            }

            return true;
        }
    }
}
