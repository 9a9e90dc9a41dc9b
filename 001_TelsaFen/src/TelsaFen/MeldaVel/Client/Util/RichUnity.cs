/*
 * Platform checks built on Application.platform, plus a caller-printing method.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichUnity
    {
        public static bool IsAnyEditor()
        {
            // Only the macOS, Linux and Windows editors count as editors.
            return Application.platform == RuntimePlatform.OSXEditor ||
                   Application.platform == RuntimePlatform.LinuxEditor ||
                   Application.platform == RuntimePlatform.WindowsEditor;
        }

        public static bool isAndroid()
        {
            return Application.platform == RuntimePlatform.Android;
        }

        public static bool isApple()
        {
            // Only the iOS player counts; macOS players return false.
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }

        public static void PrintCaller(string notice = null)
        {
        }
    }
}
