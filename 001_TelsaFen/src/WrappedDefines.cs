/*
 * Combines compile-time flags with editor and debug-build checks into the switches the client
 * reads, and holds the Facebook permission list.
 */
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;

public static class Defines
{
    private static class Settings
    {
        public const bool InnerPurchasesEnabled = false;

        public const bool ApnsSandboxEnabled = false;

        public const bool AnalyticsEnabled = true;

        public const bool ForcePtrServer = false;
    }

    /// <summary>
    /// Editor and debug builds turn this on regardless of the flag.
    /// </summary>
    public static bool InnerPurchasesEnabled()
    {
        return RichUnity.IsAnyEditor() || Debug.isDebugBuild || Settings.InnerPurchasesEnabled;
    }

    public static bool ApnsSandboxEnabled()
    {
        return RichUnity.IsAnyEditor() || Debug.isDebugBuild || Settings.ApnsSandboxEnabled;
    }

    /// <summary>
    /// The reverse of the others: true only in a non-editor, non-debug build with the flag on, so
    /// editor and debug builds send no analytics.
    /// </summary>
    public static bool AnalyticsEnabled()
    {
        return !RichUnity.IsAnyEditor() && !Debug.isDebugBuild && Settings.AnalyticsEnabled;
    }

    public static bool IsDebug()
    {
        return RichUnity.IsAnyEditor() || Debug.isDebugBuild;
    }

    public static bool IsForcePtrEnabled()
    {
        return Settings.ForcePtrServer;
    }
}

public static class Permissons
{
    public static readonly System.Collections.Generic.List<string> Facebook =
        new System.Collections.Generic.List<string>() { "public_profile", "email" };
}
