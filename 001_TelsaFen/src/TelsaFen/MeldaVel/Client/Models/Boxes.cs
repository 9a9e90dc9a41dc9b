/*
 * Builds the box and chest presentation for the client: localized titles and descriptions from box
 * definitions, plus async loads of icons and prefabs from Unity Resources paths. Each path is
 * formed by putting a rank id into one of the format constants below. Sprite loads go through
 * Commons.SpriteAsync, which logs and emits null for a missing asset, while the chest and map
 * marker loads emit null silently. The description combines the gold range with ability counts
 * that the two range helpers sum over the three rank ranges.
 */
using System;
using TelsaFen.MeldaVel.Client.Scenes.Purchases.Views;
using TelsaFen.MeldaVel.Protocol.Meta;
using NGettext;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class Boxes
    {
        /// <summary>
        /// Each format takes the rank id as its only argument, so rank 3 on this one gives
        /// "Ui/Commons/Boxes/3". The assets must sit under a Resources folder for the loaders to
        /// find them.
        /// </summary>
        public const string BoxIconPathFmt = "Ui/Commons/Boxes/{0}";
        public const string BoxPurchaseIconFmt = "Ui/Commons/Boxes/Purchases/{0}";
        public const string Resource1PurchaseIconFmt = "Ui/Scenes/Purchases/Resource1/{0}";
        public const string Resource2PurchaseIconFmt = "Ui/Scenes/Purchases/Resource2/{0}";
        public const string ChestPrefabPathFmt = "Chests/Prefabs/{0}";
        public const string MapMarkerPrefabPathFmt = "Chests/MapMarkers/{0}";

        public static string TitleForRankId(int boxRankId, ICatalog catalog)
        {
            // Only ranks 1, 4, 5 and 6 have names; any other id, e.g. 2, falls through to the
            // translated "Rank" plus the number, giving "Rank 2".
            if (1 == boxRankId)
                return catalog.GetString("Wooden");
            if (4 == boxRankId)
                return catalog.GetString("Golden");
            if (5 == boxRankId)
                return catalog.GetString("Platinum");
            if (6 == boxRankId)
                return catalog.GetString("Mystical");

            return catalog.GetString("Rank") + " " + boxRankId;
        }

        public static IObservable<Sprite> FetchBoxIconForRank(int boxRankId)
        {
            return Commons.SpriteAsync(String.Format(BoxIconPathFmt, boxRankId));
        }

        public static IObservable<Sprite> FetchBoxPurchaseIconForRank(int boxRankId)
        {
            return Commons.SpriteAsync(String.Format(BoxPurchaseIconFmt, boxRankId));
        }

        public static IObservable<Sprite> FetchResource1PurchaseIconForRank(int resource1RankId)
        {
            return Commons.SpriteAsync(String.Format(Resource1PurchaseIconFmt, resource1RankId));
        }

        public static IObservable<Sprite> FetchResource2PurchaseIconForRank(int resource2RankId)
        {
            return Commons.SpriteAsync(String.Format(Resource2PurchaseIconFmt, resource2RankId));
        }

        /// <summary>
        /// The chest model with its flip animation, e.g. rank 2 loads "Chests/Prefabs/2".
        /// </summary>
        public static IObservable<FlipBoxViewBehaviour> FetchChestPrefabForRankId(int boxRankId)
        {
            // The as-cast yields null when nothing of that type exists at the path, and the
            // observable still emits that null.
            return Resources.LoadAsync<FlipBoxViewBehaviour>(String.Format(ChestPrefabPathFmt, boxRankId))
                .AsObservable()
                .Select(r => ((ResourceRequest)r).asset as FlipBoxViewBehaviour);
        }

        /// <summary>
        /// The chest shown on the Mapbox map, e.g. rank 2 loads "Chests/MapMarkers/2".
        /// </summary>
        public static IObservable<GameObject> FetchMapMarkerPrefab(int boxRankId)
        {
            return Resources.LoadAsync<GameObject>(String.Format(MapMarkerPrefabPathFmt, boxRankId))
                .AsObservable()
                .Select(r => ((ResourceRequest)r).asset as GameObject);
        }

        /// <summary>
        /// Gold and ability ranges of the box, plus a line on rare abilities when at least one is
        /// guaranteed.
        /// </summary>
        public static string GetBoxDescription(BoxDefEntity contents, ICatalog catalog)
        {
            var valueRange = contents.Resource1Value;
            var abilitiyRange = CountAbilitiesRange(contents);
            var r2R3AbilitiyRange = CountR2R3AbilitiesRange(contents);

            string description;
            // Equal bounds pick the single-count message, e.g. R1 1-1 with R2 and R3 at 0-0 gives
            // "1 abilitiy(es)". The message strings are catalog keys, so editing their text breaks
            // the translation lookup.
            if (abilitiyRange.Min == abilitiyRange.Max)
            {
                description = string.Format(catalog.GetString("Contains {0}-{1} of gold and {2} abilitiy(es)."),
                    valueRange.Min, valueRange.Max, abilitiyRange.Max);
            }
            else
            {
                description = string.Format(catalog.GetString("Contains {0}-{1} of gold and {2}-{3} abilities."),
                    valueRange.Min, valueRange.Max, abilitiyRange.Min, abilitiyRange.Max);
            }

            // The rare line appears only when at least one R2 or R3 ability is guaranteed, and it
            // prints the upper bound: R2 1-2 and R3 0-1 give min 1 and max 3, so the line reads "3
            // will be rare or better."
            if (r2R3AbilitiyRange.Min != 0)
            {
                description += " " + string.Format(catalog.GetString("{0} will be rare or better."), r2R3AbilitiyRange.Max);
            }
            return description;
        }

        public static IntRangeEntity CountAbilitiesRange(this BoxDefEntity entity)
        {
            // Each bound is summed on its own, so R1 0-2, R2 1-1 and R3 0-1 give 1-4.
            int min = entity.R1Value.Min + entity.R2Value.Min + entity.R3Value.Min;
            int max = entity.R1Value.Max + entity.R2Value.Max + entity.R3Value.Max;
            return new IntRangeEntity(min, max);
        }

        public static IntRangeEntity CountR2R3AbilitiesRange(this BoxDefEntity entity)
        {
            int min = entity.R2Value.Min + entity.R3Value.Min;
            int max = entity.R2Value.Max + entity.R3Value.Max;
            return new IntRangeEntity(min, max);
        }

        public static int Resource1AmountOfRank(this Resource1Entity entity, int resource1Rank)
        {
            // Ranks 1 and 2 map to their own fields, and any other value, including 0 or a
            // negative, reads the R3 field. Resource1CostOfRank below follows the same mapping.
            if (1 == resource1Rank)
                return entity.R1Value;
            if (2 == resource1Rank)
                return entity.R2Value;
            return entity.R3Value;
        }

        public static int Resource1CostOfRank(this Resource1Entity entity, int resource1Rank)
        {
            if (1 == resource1Rank)
                return entity.R1ValueResource2Cost;
            if (2 == resource1Rank)
                return entity.R2ValueResource2Cost;
            return entity.R3ValueResource2Cost;
        }
    }
}
