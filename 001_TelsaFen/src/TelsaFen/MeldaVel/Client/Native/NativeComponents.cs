/*
 * Forwards authorization to GooglePlayServices.Instance, which stays null until that component's
 * Awake has run.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Native
{
    public class NativeComponents
    {
        public NativeComponents()
        {
        }

        public static void TryAuthorize(string playerId)
        {
            GooglePlayServices.Instance.TryAuthorize(playerId);
        }
    }
}
