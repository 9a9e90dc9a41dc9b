using TelsaFen.MeldaVel.Client.Scenes.MapBox;
using TelsaFen.MeldaVel.Protocol.Markers;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Scenes.MapBox
{
    /// <summary>
    /// Used to decouple map object controller from creation process.
    /// Does this object knows about it's parent style?
    /// By easiest way could be added "view controller" to MapMarker prefab instead of dependency injection
    /// and also has advantage of meta-model separation Presenter-ViewController-View.
    /// But it's a little bit overkill. So we decuple it only by C# part.
    /// </summary>
    internal class MapMarkerViewFactory : IViewFactory<MapMarkerView, MarkerEntity>
    {
        private readonly MapMarkerView markerPrefab;
        private readonly GameObject tutorialPinpointPrefab;
        private readonly Func<TelsaFen.MeldaVel.Protocol.Players.PlayerEntity> func;
        private readonly Transform markerRoot;
        private readonly Detector detector;
        private readonly int mapControllerZoom;

        public MapMarkerViewFactory(
            MapMarkerView markerPrefab, GameObject tutorialPinpointPrefab,
            Func<TelsaFen.MeldaVel.Protocol.Players.PlayerEntity> func, Transform markerRoot,
            Detector detector, int mapControllerZoom)
        {
            this.markerPrefab = markerPrefab;
            this.tutorialPinpointPrefab = tutorialPinpointPrefab;
            this.func = func;
            this.markerRoot = markerRoot;
            this.detector = detector;
            this.mapControllerZoom = mapControllerZoom;
        }

        public MapMarkerView Create(MarkerEntity model)
        {
            MapMarkerView markerView = MapMarkerView.Create(model, markerPrefab, func, markerRoot, detector, mapControllerZoom);

            if (model is TutorialMarkerEntity)
            {
                var tutorialPinpoint = Object.Instantiate(tutorialPinpointPrefab);
                // worldPositionStays false keeps the pinpoint's prefab-local transform relative to
                // the marker.
                tutorialPinpoint.transform.SetParent(markerView.transform, false);
            }

            return markerView;
        }

    }
}
