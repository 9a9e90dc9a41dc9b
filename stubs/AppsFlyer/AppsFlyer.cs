// Stand-in for the AppsFlyer Unity plugin: settings are kept and tracked events recorded in AppsFlyer.Events instead of being sent.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static readonly List<string> Events = new List<string>();

    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static bool IsDebug { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setIsDebug(bool isDebug)
    {
        IsDebug = isDebug;
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    public static void init(string devKey)
    {
        DevKey = devKey;
    }

    public static void trackAppLaunch()
    {
        Events.Add("app_launch");
    }
}
