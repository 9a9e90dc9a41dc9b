/*
 * Builds player markers for the map. Each PlayerMarkerEntity is passed to MapPlayerView.Create
 * together with the prefab, parent transform and zoom level fixed at construction, so callers
 * creating views through IViewFactory need no reference to those settings.
 */
using TelsaFen.MeldaVel.Client.Scenes.MapBox;
using TelsaFen.MeldaVel.Protocol.Markers;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Scenes.MapBox
{
    internal class MapPlayerViewFactory : IViewFactory<MapPlayerView, PlayerMarkerEntity>
    {
        private readonly MapPlayerView markerPrefab;
        private readonly Transform markerRoot;
        private readonly int mapControllerZoom;

        public MapPlayerViewFactory(MapPlayerView markerPrefab, Transform markerRoot, int mapControllerZoom)
        {
            this.markerPrefab = markerPrefab;
            this.markerRoot = markerRoot;
            this.mapControllerZoom = mapControllerZoom;
        }

        public MapPlayerView Create(PlayerMarkerEntity model)
        {
            return MapPlayerView.Create(model, markerPrefab, markerRoot, mapControllerZoom);
        }

    }
}
