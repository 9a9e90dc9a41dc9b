/*
 * Keeps the map tiles around the player's current tile loaded, to a detail tier chosen from device
 * memory. UpdateTiles rebuilds only when the player moves to another tile. A rebuild creates or
 * reuses the tiles whose centres lie within the horizon distance, destroys the rest, and sets a
 * count of the tiles still awaited. Image-load callbacks lower that count, retrying failed tiles a
 * limited number of times. AllRequestedTilesLoaded fires each time the count reaches zero or
 * below. Awake must run before UpdateTiles, because it picks the settings, creates the tile
 * dictionary and initialises the visualization with a cached file source.
 */
using System;
using System.Collections.Generic;
using Mapbox;
using Mapbox.MeshGeneration;
using Mapbox.MeshGeneration.Data;
using Mapbox.MeshGeneration.Enums;
using Mapbox.Scripts.Utilities;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox {
    /// <summary>
    /// One detail tier: Zoom sets the tile grid, and MetersToHorizon is the radius of the tiles
    /// that are kept.
    /// </summary>
    [Serializable]
    public class MapDetailsTierConfig
    {
        [SerializeField] public float TileSize;
        
        public MapVisualization MapVisualization = null;
        public int Zoom = 0;
        public int MetersToHorizon = 0;
    }
    
    public class TileController : MonoBehaviour
    {
        [SerializeField] private MapDetailsTierConfig topSettings;
        [SerializeField] private MapDetailsTierConfig midSettings;
        [SerializeField] private MapDetailsTierConfig lowSettings;

        [SerializeField] private GameObject root;
        
        private IFileSource fileSource;
        /// <summary>
        /// Keyed by (x, y, zoom); integer-valued floats compare exactly, so lookups by key are
        /// reliable.
        /// </summary>
        private Dictionary<Vector3, UnityTile> tiles;
        private Vector2 prevOriginTileIndex;
        /// <summary>
        /// Failed attempts left per tile; the entry is removed when the tile loads.
        /// </summary>
        private readonly Dictionary<UnityTile, int> reloadAtempsCount = new Dictionary<UnityTile, int>();
        
        /// <summary>
        /// Set per rebuild and adjusted by tile callbacks; it can go below zero when callbacks from
        /// an earlier rebuild arrive late.
        /// </summary>
        private int awaitedTiles = 0;
        
        public MapDetailsTierConfig Settings { get; private set; }

        public event Action AllRequestedTilesLoaded;   
        
        private const int ReloadAttempts = 5;

        public void Awake()
        {
            fileSource = new CachedTileSource(SingletonBehaviour<MapboxConvenience>.Instance.FileSource);

            Settings = SelectSettings();
            
            tiles = new Dictionary<Vector3, UnityTile>();

            Settings.MapVisualization.Initialize(this, fileSource);
        }

        /// <summary>
        /// systemMemorySize is in megabytes: for example, 2048 selects the top tier, 1000 the mid
        /// tier and 400 the low tier.
        /// </summary>
        private MapDetailsTierConfig SelectSettings() {
            if (SystemInfo.systemMemorySize >= 1500) {
                Debug.Log($"MAP GRAPHICS: TOP");

                return topSettings;
            } 
            
            if (SystemInfo.systemMemorySize >= 500) {
                Debug.Log($"MAP GRAPHICS: MID");

                return midSettings;
            } 
             
            Debug.Log($"MAP GRAPHICS: LOW");

            return lowSettings;
        }

        private void CreateNearbyTilesAndDestroyFar(GeoCoordinate coords)
        {
            // Coordinates can change between map load to OnEnable, so don't simply move this to Awake.
            root.transform.localScale = Vector3.one * MapConfig.Instance.WorldScaleFactor;

            // Despite the name, this holds Web Mercator metres, which are converted to a tile
            // index on the next line.
            var originTileIndex = Conversions.LatLonToMeters(coords.Latitude, coords.Longitude);
            var originTile = Conversions.MetersToTile(originTileIndex, Settings.Zoom);
            var originRect = Conversions.TileBounds(originTile, Settings.Zoom);

            // For example, a 500 m horizon with 150 m tiles gives ceil(3.33) = 4, so a 9×9 square
            // of 81 candidate tiles.
            int tilesToHorizon = Mathf.CeilToInt(Settings.MetersToHorizon / originRect.width);
         
            var originTileX = (int)originTile.x;
            var originTileY = (int)originTile.y;

            int minX = originTileX - tilesToHorizon;
            int maxX = originTileX + tilesToHorizon;
            int minY = originTileY - tilesToHorizon;
            int maxY = originTileY + tilesToHorizon;

            var tilesToKeep = new HashSet<UnityTile>();
            var tilesToDestroy = new HashSet<UnityTile>(tiles.Values); // Fill with all tiles, remove later if not used
            
            // The count starts at the whole square; the corners outside the circle are subtracted
            // as the loop skips them.
            awaitedTiles = (maxX - minX + 1) * (maxY - minY + 1);
            
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    // Compares squared distances between tile centres in metres, which avoids a
                    // square root.
                    if ((Conversions.TileBounds(new Vector2(x, y), Settings.Zoom).center - originRect.center).sqrMagnitude > Settings.MetersToHorizon * Settings.MetersToHorizon) {
                        awaitedTiles = awaitedTiles - 1;
                        FireAllRequestedTilesLoadedIfTrue();

                        continue;
                    }

                    // A reused tile reports its state at once through the callback, so a tile that
                    // has already loaded counts as settled immediately.
                    var currentTile = GetOrCreateTile(Settings.Zoom, x, y, TileOnSatelliteDataChanged);
                    
                    tilesToKeep.Add(currentTile);
                }
            }

            // What is left is every tile outside the new circle, including tiles from earlier
            // rebuilds.
            tilesToDestroy.ExceptWith(tilesToKeep);

            foreach (var t in tilesToDestroy)
            {
                tiles.Remove(t.TileCoordinate);
                Destroy(t.gameObject);
            }
        }

        private void TileOnSatelliteDataChanged(UnityTile tile) {
            // Tiles that have not started or are still loading have not settled and do not change
            // the count.
            if ((tile.ImageDataState == TilePropertyState.None) || (tile.ImageDataState == TilePropertyState.Loading)) {
                return;
            }

            // Each settled result, error or not, counts once; an error that is retried is added
            // back, so the tile counts only when it finally settles.
            awaitedTiles = awaitedTiles - 1;

            if (tile.ImageDataState == TilePropertyState.Error) {
                if (reloadAtempsCount.ContainsKey(tile)) {
                    // The first error stores 5 without subtracting, and each later error subtracts
                    // 1, so the tile is dropped at its sixth error, after five retries.
                    reloadAtempsCount[tile] = reloadAtempsCount[tile] - 1;
                } else {
                    reloadAtempsCount[tile] = ReloadAttempts;
                }
                
                if (reloadAtempsCount[tile] <= 0) {
                    Debug.LogError("TOO MANY RETRIES - JUST FORGET IT");
                    FireAllRequestedTilesLoadedIfTrue();
                    
                    return;
                }

                // Resetting the state and showing the tile again requests a reload, and the count
                // is raised back because the tile is awaited again.
                tile.ImageDataState = TilePropertyState.None;
                awaitedTiles = awaitedTiles + 1;
                Settings.MapVisualization.ShowTile(tile);

                return;
            }

            // A success clears the retry budget, so a later failure starts again from 5.
            reloadAtempsCount.Remove(tile);

            FireAllRequestedTilesLoadedIfTrue();
            
            if (awaitedTiles < 0) {
                Debug.LogWarning("AWAITED TILES < 0 - THIS IS WEIRD");
            }
        }
        
        private void FireAllRequestedTilesLoadedIfTrue() {
            if (awaitedTiles > 0) {
                return;
            }
            
            AllRequestedTilesLoaded?.Invoke();
        }

        public void UpdateTiles(GeoCoordinate coords) {
            // Find the tile that we're on. If we're on a different tile than before, rebuild the nearby tiles.

            var originTileIndex = Conversions.LatLonToMeters(coords.Latitude, coords.Longitude);
            var originTile = Conversions.MetersToTile(originTileIndex, Settings.Zoom);

            // OnDisable resets the stored index to zero, so the first update after enabling
            // rebuilds unless the player is on tile (0,0).
            if (prevOriginTileIndex != originTile)
            {
                prevOriginTileIndex = originTile;
                CreateNearbyTilesAndDestroyFar(coords);
            }
        }

        private void OnDisable() {
            prevOriginTileIndex = Vector2.zero;
        }

        private UnityTile GetOrCreateTile(int zoom, int x, int y, Action<UnityTile> onTileDataFetched)
        {
            var vectorKey = new Vector3(x, y, zoom);
            
            if (tiles.ContainsKey(vectorKey))
            {
                var existingTile = tiles[vectorKey];

                onTileDataFetched(existingTile);
                
                return existingTile;
            }

            var currentTileObject = new GameObject($"[{zoom}]Tile-{x}|{y}");
            var currentTile = currentTileObject.AddComponent<UnityTile>();
            
            currentTile.ImageDataLoaded += onTileDataFetched;
            
            currentTile.transform.SetParent(root.transform, false);
            currentTile.Zoom = zoom;
            currentTile.TileCoordinate = vectorKey;
            currentTile.Rect = Conversions.TileBounds(currentTile.TileCoordinate, zoom);
            // The ratio of metres per pixel at the equator to that at the tile's latitude; at 60°
            // latitude it is about 2.
            currentTile.RelativeScale = Conversions.GetTileScaleInMeters(0, zoom) / Conversions.GetTileScaleInMeters((float) Conversions.MetersToLatLon(currentTile.Rect.center).Latitude, zoom);
            
            // Placed in metres relative to the reference tile; the root's scale, set during
            // rebuild, converts these to world units.
            currentTile.transform.localPosition = new Vector3(
                currentTile.Rect.center.x - MapConfig.Instance.ReferenceTileRect.center.x,
                0,
                currentTile.Rect.center.y - MapConfig.Instance.ReferenceTileRect.center.y
            );
            
            // The tile is registered before the visualization is asked to load it.
            tiles.Add(currentTile.TileCoordinate, currentTile);
            
            Settings.MapVisualization.ShowTile(currentTile);

            return currentTile;
        }
    }
}
