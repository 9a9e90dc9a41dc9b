/*
 * Maps league ids to localized display names and loads each league's art. Titles come from the
 * message catalog. The arena prefab comes from a downloaded asset bundle, and cell backgrounds,
 * icons and entrance overlays come from Resources by formatted path. Each loader returns a UniRx
 * observable of the asset, with null standing for an asset that is absent or of another type.
 */
using System;
using NGettext;
using UnityEngine;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class Leagues
    {
        public const string LeagueArenaDefaultName = "Arena";
        public const int AugnemtedLayerId = 0;
        /// <summary>
        /// Id 1 is the first case in the title switches below, so the default league shows as
        /// Forest.
        /// </summary>
        public const int DefaultLeagueId = 1;

        /// <summary>
        /// Each format takes the league id, e.g. id 3 gives Ui/Leagues/CellBg3; the two
        /// LeagueEntrance paths hold the larger entrance-screen art.
        /// </summary>
        private const string LeagueBgFmt = "Ui/Leagues/CellBg{0}";
        private const string LeagueOverlayBgFmt = "Ui/Scenes/Main/LeagueEntrance/BgId{0}";
        private const string LeagueIconFmt = "Ui/Leagues/Icon{0}";
        private const string LeagueBigIconFmt = "Ui/Scenes/Main/LeagueEntrance/IconId{0}";

        private static string arenaBunnleNameFmt = "arena{0}";

        /// <summary>
        /// Ids 1 to 6 map to fixed English keys that the catalog translates, and the key itself
        /// comes back when no translation exists; any other id, including 0 or a negative, gets the
        /// Unknown League key.
        /// </summary>
        public static string FetchTitleById(int id)
        {
            ICatalog catalog = Util.Messages.UnsafeInstance().Catalog;

            switch (id)
            {
                case 1:
                    return catalog.GetString("League Of Forest");
                case 2:
                    return catalog.GetString("League Of Frost");
                case 3:
                    return catalog.GetString("League Of Fire");
                case 4:
                    return catalog.GetString("League Of Sands");
                case 5:
                    return catalog.GetString("League Of Poison");
                case 6:
                    return catalog.GetString("League Of Water");

                default:
                    return catalog.GetString("Unknown League");
            }
        }

        /// <summary>
        /// Same id mapping as FetchTitleById but with one-word names, falling back to Unknown for
        /// ids outside 1 to 6.
        /// </summary>
        public static string FetchShortTitleById(int id)
        {
            ICatalog catalog = Util.Messages.UnsafeInstance().Catalog;

            switch (id)
            {
                case 1:
                    return catalog.GetString("Forest");
                case 2:
                    return catalog.GetString("Frost");
                case 3:
                    return catalog.GetString("Fire");
                case 4:
                    return catalog.GetString("Sands");
                case 5:
                    return catalog.GetString("Poison");
                case 6:
                    return catalog.GetString("Water");

                default:
                    return catalog.GetString("Unknown");
            }
        }
        
        /// <summary>
        /// Waits for the league's arena bundle, then asynchronously loads the GameObject named
        /// after the id, e.g. asset "4" for league 4. A null bundle short-circuits to a single null
        /// value instead of a load, so subscribers must handle null.
        /// </summary>
        public static IObservable<GameObject> FetchArenaPrefabForLeagueId(int leagueId)
        {
            IObservable<AssetBundle> bundleObs = Assets.Sources.BundleDownloader.GetLoadedArenaBundle(leagueId);
            return bundleObs.AsObservable().ContinueWith(bundle => bundle == null 
                ? Observable.Return<GameObject>(null) 
                : bundle.LoadAssetAsync<GameObject>(leagueId.ToString()).AsObservable().Select(ls => ((AssetBundleRequest) ls).asset as GameObject)
            );
        }

        /// <summary>
        /// The as cast yields null when the path holds no Sprite, so a missing background reaches
        /// subscribers as null rather than as an error.
        /// </summary>
        public static IObservable<Sprite> FetchCellBackgroundForLeagueId(int leagueId)
        {
            string resourcePath = string.Format(LeagueBgFmt, leagueId);
            return Resources.LoadAsync<Sprite>(resourcePath).AsObservable().Select(r =>
            {
                ResourceRequest request = r as ResourceRequest;
                return request.asset as Sprite;
            });
        }

        public static IObservable<Sprite> FetchIconLeagueId(int leagueId, bool isBig = false)
        {
            // isBig switches from the Ui/Leagues/Icon{id} sprite to the LeagueEntrance IconId{id}
            // sprite.
            string resourcePath = isBig ? string.Format(LeagueBigIconFmt, leagueId) : string.Format(LeagueIconFmt, leagueId);
            return Resources.LoadAsync<Sprite>(resourcePath).AsObservable().Select(r =>
            {
                ResourceRequest request = r as ResourceRequest;
                return request.asset as Sprite;
            });
        }

        public static IObservable<Sprite> FetchOverlayBgLeagueId(int leagueId)
        {
            string resourcePath = string.Format(LeagueOverlayBgFmt, leagueId);
            return Resources.LoadAsync<Sprite>(resourcePath).AsObservable().Select(r =>
                {
                    ResourceRequest request = r as ResourceRequest;
                    return request.asset as Sprite;
                }
            );
        }
    }
}
