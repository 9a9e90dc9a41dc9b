/*
 * Checks and requests Android runtime permissions through a Java PermissionManager class and
 * relays the user's answer to C# callbacks. Request stores the allow and deny actions in static
 * fields. The OnAllow or OnDeny method on this persistent object then runs the matching action and
 * clears both. On other platforms every permission counts as granted, and onAllow runs at once.
 */
using System;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Auth;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Native
{
    public class AndroidPermissions : MonoBehaviour
    {
        private const string PackageClassName = "com.telsafen.meldavel.android.PermissionManager";

        /// <summary>
        /// Static, so only one request's callbacks are held at a time; a second Request before an
        /// answer replaces the first pair.
        /// </summary>
        private static Action onAllowCallback;
        private static Action onDenyCallback;
        private AndroidJavaClass permissionManager;

        public enum Permissions
        {
            ACCESS_COARSE_LOCATION,
            ACCESS_FINE_LOCATION,
            ADD_VOICEMAIL,
            BODY_SENSORS,
            CALL_PHONE,
            CAMERA,
            GET_ACCOUNTS,
            PROCESS_OUTGOING_CALLS,
            READ_CALENDAR,
            READ_CALL_LOG,
            READ_CONTACTS,
            READ_EXTERNAL_STORAGE,
            READ_PHONE_STATE,
            READ_SMS,
            RECEIVE_MMS,
            RECEIVE_SMS,
            RECEIVE_WAP_PUSH,
            RECORD_AUDIO,
            SEND_SMS,
            USE_SIP,
            WRITE_CALENDAR,
            WRITE_CALL_LOG,
            WRITE_CONTACTS,
            WRITE_EXTERNAL_STORAGE,
        }
        
        public AndroidPermissions()
        {
        }

        [UsedImplicitly]
        private void Awake()
        {
            // Keeps the object alive across scene loads, so its OnAllow and OnDeny methods outlive
            // scene changes.
            DontDestroyOnLoad(gameObject);
        }

        public static bool IsAllowed(Permissions permission)
        {
            if (RichUnity.isAndroid())
            {
                AndroidJavaClass managerClassName = new AndroidJavaClass(PackageClassName);
                return managerClassName.CallStatic<bool>("hasPermission", ToCompleteString(permission));
            }
            return true;
        }

        public static void Request(Permissions permission, Action onAllow = null, Action onDeny = null)
        {
            if (RichUnity.isAndroid())
            {
                // Runs onAllow directly only when the permission is held and a callback was given.
                // Otherwise it asks the Java side, including when the permission is held but
                // onAllow is null.
                if (IsAllowed(permission) && onAllow != null)
                {
                    onAllow();
                }
                else
                {
                    AndroidJavaClass managerClassName = new AndroidJavaClass(PackageClassName);
                    managerClassName.CallStatic("requestPermission", ToCompleteString(permission));
                    onAllowCallback = onAllow;
                    onDenyCallback = onDeny;
                }
            }
            else
            {
                onAllow?.Invoke();
            }
        }

        private static string ToCompleteString(Permissions permission)
            => "android.permission." + permission;

        [UsedImplicitly]
        private void OnAllow()
        {
            if (onAllowCallback != null)
            {
                onAllowCallback();
            }
            // Clearing after the call means each stored callback fires at most once.
            ResetCallBacks();
        }

        [UsedImplicitly]
        private void OnDeny()
        {
            if (onDenyCallback != null)
            {
                onDenyCallback();
            }
            ResetCallBacks();
        }

        private static void ResetCallBacks()
        {
            onDenyCallback = null;
            onAllowCallback = null;
        }
    }
}
