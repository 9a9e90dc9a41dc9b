/*
 * Keeps a single persistent instance: the first one to wake becomes Instance and survives scene
 * loads, while any later copy destroys its own GameObject at once.
 */
using TelsaFen.MeldaVel.Client.Scenes.Settings;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Auth;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace TelsaFen.MeldaVel.Client.Native
{
    public class GameCenterComponent : MonoBehaviour
    {
        private string currentPlayerId;
        
        public static GameCenterComponent Instance { get; private set; }
        /// <summary>
        /// Set in Awake to the same object as Instance.
        /// </summary>
        public GameCenterComponent Receiver { get; private set; }

        private ILocalUser gameCenterPlayer;

        private void Awake()
        {
            if (Instance != null)
            {
                // DestroyImmediate plus return stops the duplicate before it can overwrite
                // Instance.
                DestroyImmediate(gameObject);
                return;
            }

            Instance = this;
            Receiver = this;
            DontDestroyOnLoad(gameObject);
        }

        public void TryAuthorize(string playerId)
        {
        }

        public bool RequestVerificationSignature()
        {
            return false;
        }

        public void HandleMFGKIdentityVerificationSignature(string signature)
        { 
        }
    }
}
