/*
 * Resolves creature type ids into localized names and into icons and models loaded from Resources,
 * each path made by putting the type id into one of the path formats. Icon loads choose the self
 * or villain folder by a flag. All model loads share one path, fetched as a prefab behaviour, as a
 * GameObject, or synchronously. Missing assets come back as null with no log, unlike the sprite
 * loader in Commons.
 */
using System;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class Creatures
    {
        public const int DefaultPinId = 0;
        private const string SelfIconPathFormat = "Characters/SelfIcons/{0}";
        private const string VillainIconPathFormat = "Characters/VillainIcons/{0}";
        private const string CreatureModelPathFmt = "Characters/Models/{0}";

        public static string FetchNameByTypeId(int typeId)
        {
            ICatalog catalog = Messages.UnsafeInstance(null).Catalog;

            // Ids 1 to 8 have names; any other id, including 0, gets the generic fallback name.
            switch (typeId)
            {
                case 1:
                    return catalog.GetString("Teddy");
                case 2:
                    return catalog.GetString("Dadly");
                case 3:
                    return catalog.GetString("Fergus");
                case 4:
                    return catalog.GetString("Kipp");
                case 5:
                    return catalog.GetString("Thor");
                case 6:
                    return catalog.GetString("Roxy");
                case 7:
                    return catalog.GetString("Ernesto");
                case 8:
                    return catalog.GetString("Master Bo");
                default:
                    return catalog.GetString("Mysterious Arosaur");
            }
        }

        public static IObservable<Texture2D> FetchCreatureTextureForTypeId(int typeId, bool isVillain = false)
        {
            String resourcePath;
            // The flag only switches the folder: type 3 loads "Characters/VillainIcons/3" for a
            // villain and "Characters/SelfIcons/3" otherwise.
            if (isVillain)
                resourcePath = String.Format(VillainIconPathFormat, typeId);
            else
                resourcePath = String.Format(SelfIconPathFormat, typeId);

            return Resources.LoadAsync<Texture2D>(resourcePath)
                .AsObservable()
                .Select(r =>
                {
                    return ((ResourceRequest)r).asset as Texture2D;
                });
        }

        public static IObservable<Texture2D> FetchBattleIconForTypeId(int typeId, bool isVillain = false)
        {
            // Builds the same paths as FetchCreatureTextureForTypeId, so both return the same
            // textures.
            String resourcePath;
            if (isVillain)
                resourcePath = String.Format(VillainIconPathFormat, typeId);
            else
                resourcePath = String.Format(SelfIconPathFormat, typeId);

            return Resources.LoadAsync<Texture2D>(resourcePath)
                .AsObservable()
                .Select(r =>
                {
                    return ((ResourceRequest)r).asset as Texture2D;
                });
        }

        public static IObservable<Texture2D> FetchCreatureIcon(int typeId)
        {
            // Always the self icon, since isVillain keeps its default of false.
            return FetchCreatureTextureForTypeId(typeId);
        }

        /// <summary>
        /// The creature model from the same path as FetchCreatureModelById, as its behaviour.
        /// </summary>
        public static IObservable<CharacterPrefabBehaviour> FetchCreaturePrefab(int typeId)
        {
            return Resources.LoadAsync<CharacterPrefabBehaviour>(String.Format(CreatureModelPathFmt, typeId))
                .AsObservable()
                .Select(r => ((ResourceRequest)r).asset as CharacterPrefabBehaviour);
        }

        public static IObservable<GameObject> FetchCreatureModelById(int typeId)
        {
            string resourcePath = String.Format(CreatureModelPathFmt, typeId);

            return Resources.LoadAsync<GameObject>(resourcePath)
                .AsObservable()
                .Select(r =>
                {
                    return ((ResourceRequest)r).asset as GameObject;
                });
        }

        public static GameObject SyncFetchCreatureModelById(int typeId)
        {
            string resourcePath = String.Format(CreatureModelPathFmt, typeId);
            // Resources.Load blocks until the asset is loaded, which suits callers that cannot
            // wait on an observable. It returns null for a missing path.
            return Resources.Load<GameObject>(resourcePath);
        }
    }
}
