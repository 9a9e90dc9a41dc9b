/*
 * Wraps the Appodeal SDK for rewarded video only: Initialize optionally registers callbacks,
 * starts the SDK with a per-platform key and requests an ad to be cached, which ShowRewardedVideo
 * later plays, returning the SDK's result.
 */
using AppodealAds.Unity.Common;
using AppodealAds.Unity.Api;
using UnityEngine;
using TelsaFen.MeldaVel.Client.Util;

public class Ads
{
    public static void Initialize(IRewardedVideoAdListener listener = null)
    {
        if (listener != null)
        {
            Appodeal.setRewardedVideoCallbacks(listener);
        }

        Appodeal.disableLocationPermissionCheck();
        Appodeal.initialize(AppodealKey(),
            Appodeal.REWARDED_VIDEO);

        Appodeal.cache(Appodeal.REWARDED_VIDEO);
        Appodeal.setLogging (true);
    }

    public static bool ShowRewardedVideo()
    {
        return Appodeal.show(Appodeal.REWARDED_VIDEO);
    }

    /// <summary>
    /// Chooses the key with RichUnity platform checks; any other platform gets an empty string.
    /// </summary>
    static string AppodealKey()
    {
        if (RichUnity.isAndroid())
        {
            return "YOUR_APPODEAL_ANDROID_APP_KEY";
        }
        else if (RichUnity.isApple())
        {
            return "YOUR_APPODEAL_IOS_APP_KEY";
        }

        return string.Empty;
    }
}
