/*
 * Names the sound prefabs kept under the Resources Sounds folder and loads one of them
 * asynchronously as a UniRx observable.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using TelsaFen.MeldaVel.Client.Settings;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class Sounds
    {
        /// <summary>
        /// Each constant is a bare prefab name rather than a full path; PreloadSoundPrefab adds the
        /// Sounds/ folder.
        /// </summary>
        public const string ButtonClick = "ButtonClickSoundPrefab";
        public const string CardClick = "CardClickSoundPrefab";
        public const string ManaDecrease = "DecreaseManaSoundPrefab";
        public const string SwipeCard = "SwipeCardSoundPrefab";
        public const string RechargeClick = "RechargeClickSoundPrefab";
        public const string TakePhotoClick = "TakePhotoSoundPrefab";
        public const string PurchaseComplete = "PurchaseCompletePrefab";
        public const string ErrorMessage = "ErrorSoundPrefab";
        public const string Notify = "NotifySoundPrefab";
        public const string NewArena = "NewArenaSoundPrefab";
        public const string BattleNotify = "BattleNotifySoundPrefab";
        public const string CollectionLvlUp = "CollectionLvlUpSoundPrefab";
        public const string RateMe = "RateMeSoundPrefab";

        private const string SoundsFolderPath = "Sounds/{0}";

        public static IObservable<GameObject> PreloadSoundPrefab(string prefabPath)
        {
            // Pass one of the constants above, e.g. ButtonClick gives
            // Sounds/ButtonClickSoundPrefab; the as cast turns a missing or non-GameObject asset
            // into null.
            string resourcePath = string.Format(SoundsFolderPath, prefabPath);
            return Resources.LoadAsync<GameObject>(resourcePath).AsObservable().Select(r =>
            {
                ResourceRequest request = r as ResourceRequest;
                return request.asset as GameObject;
            });
        }
    }
}
