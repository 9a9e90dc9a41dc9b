/*
 * Loads chest art from Resources by rank id, a map pin texture and a chest prefab, each as a UniRx
 * observable.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using TelsaFen.MeldaVel.Client.Settings;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class Meta
    {
        private const string ChestPinTexturePathFmt = "Chests/MapIcons/{0}";
        private const string ChestPrefabPathFmt = "Chests/Prefabs/{0}";

        public static IObservable<Texture2D> FetchChestPinTextureForRankId(int rankId)
        {
            // Rank 2, for example, reads Chests/MapIcons/2; a missing or wrongly typed asset comes
            // out as null through the as cast.
            string resourcePath = string.Format(ChestPinTexturePathFmt, rankId);
            return Resources.LoadAsync<Texture2D>(resourcePath).AsObservable().Select(r =>
            {
                ResourceRequest request = r as ResourceRequest;
                return request.asset as Texture2D;
            });
        }
        
        public static IObservable<GameObject> FetchChestPrefabForRankId(int rankId)
        {
            string resourcePath = string.Format(ChestPrefabPathFmt, rankId);
            return Resources.LoadAsync<GameObject>(resourcePath).AsObservable().Select(r =>
            {
                ResourceRequest request = r as ResourceRequest;
                return request.asset as GameObject;
            });
        }
    }
}
