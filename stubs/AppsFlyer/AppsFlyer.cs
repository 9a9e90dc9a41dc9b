// Stand-in for the AppsFlyer Unity plugin: settings and tracked events are taken and dropped.
public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setIsDebug(bool isDebug)
    {
    }

    public static void setAppID(string appId)
    {
    }

    public static void init(string devKey)
    {
    }

    public static void trackAppLaunch()
    {
    }
}
