/*
 * Wraps one entity as an OnlineMaps marker, plus optional pulse effects parented under a shared
 * holder object. A subclass constructs an instance and passes it through Initialize, which adds
 * the marker, places the holder at the marker's world position and registers the click handler.
 * Callers then drive the object as the map changes. Update and OnMapsPositionChanged keep the
 * holder on the marker, CheckIfReady swaps the pulse effects and raises range events, and
 * UpdateInfoFrom stores a distance that SetToolTip later prints. DestroySelf removes the holder,
 * the marker and both effects.
 */
using System;
using System.Globalization;
using TelsaFen.MeldaVel.Protocol.Markers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Map.Models
{
    /// <summary>
    /// 맵 오브젝트의 추상 클래스 이다.
    /// </summary>
    /// <typeparam name="T">엔터티 타입</typeparam>
    public abstract class MapObject<T>
    {
        /// <summary>
        /// Name given to every effects holder created in Initialize.
        /// </summary>
        public const string Name = "MarkerEffect";

        public const float SmoothSpeed = 0.5f;

        public OnlineMapsMarker Marker { get; private set; }

        public Vector2 RealPosition { get; set; }

        public T Entity { get; private set; }

        private GameObject effectsHolder;

        private GameObject pulseEffect;
        private GameObject pulseActiveEffect;

        private RectTransform root;

        private bool inRange;
        private double distance;

        private readonly ISubject<MapObject<T>> onInRangeSubject = new Subject<MapObject<T>>();

        private readonly ISubject<MapObject<T>> onOutOfRangeSubject = new Subject<MapObject<T>>();

        private readonly ISubject<MapObject<T>> onClickToOpenSubject = new Subject<MapObject<T>>();

        public IObservable<MapObject<T>> OnInRangeReceiver
        {
            get { return onInRangeSubject; }
        }

        public IObservable<MapObject<T>> OnOutOfRangeReceiver
        {
            get { return onOutOfRangeSubject; }
        }

        public IObservable<MapObject<T>> OnClickToOpenReceiver
        {
            get { return onClickToOpenSubject; }
        }

        /// <summary>
        /// Object Id 를 리턴한다.
        /// </summary>
        public abstract string ObjectId { get; }

        protected MapObject()
        {
        }

        /// <summary>
        /// Fills a freshly constructed instance and returns it typed as the subclass V, so factory
        /// methods can return their own type. uiRoot is cast to RectTransform here and used later
        /// by SetToolTip, so any other Transform makes the cast throw. Both effects are optional.
        /// The active effect starts hidden, while the plain pulse keeps whatever active state it
        /// had.
        /// </summary>
        protected static V Initialize<V>(V mapObject, T entity, OnlineMaps api, Vector2 position,
                                         float scale, Transform uiRoot, int layer = 0, GameObject pulse = null,
                                         GameObject pulseActive = null) where V : MapObject<T>
        {
            mapObject.root = (RectTransform) uiRoot;

            mapObject.Entity = entity;

            mapObject.effectsHolder = new GameObject(Name);
            mapObject.effectsHolder.transform.parent = api.transform;

            // The marker is created without a texture and with an empty label; its scale and
            // centre alignment are set right after.
            mapObject.Marker = api.AddMarker(position, layer, null, string.Empty);

            mapObject.RealPosition = position;
            mapObject.Marker.scale = scale;
            mapObject.Marker.align = OnlineMapsAlign.Center;

            // Clicks on the marker are republished through OnClickToOpenReceiver.
            mapObject.Marker.OnClick += mapObject.OnMarkerClick;

            // Placed once here. Afterwards only Update and OnMapsPositionChanged move the holder,
            // and both do so only when a pulse effect was given.
            mapObject.effectsHolder.transform.position =
                OnlineMapsTileSetControl.instance.GetWorldPosition(mapObject.Marker.position);

            if (null != pulse)
            {
                mapObject.pulseEffect = pulse;
                mapObject.pulseEffect.transform.parent = mapObject.effectsHolder.transform;
                mapObject.pulseEffect.transform.localPosition = Vector3.zero;
            }

            if (null != pulseActive)
            {
                mapObject.pulseActiveEffect = pulseActive;
                mapObject.pulseActiveEffect.transform.parent = mapObject.effectsHolder.transform;
                mapObject.pulseActiveEffect.transform.localPosition = Vector3.zero;
                mapObject.pulseActiveEffect.SetActive(false);
            }

            return mapObject;
        }

        /// <summary>
        /// 입력된 포인트로부터 떨어진 거리를 계산하여 리턴한다.
        /// </summary>
        /// <param name="point">기준 포인트</param>
        public double DistanceFrom(Vector2 point)
        {
            return OnlineMapsUtils.DistanceBetweenPointsD(point, Marker.position);
        }

        /// <summary>
        /// 지정된 Text UI 에 툴팁메세지를 출력하도록 업데이트한다.
        /// </summary>
        /// <param name="text"></param>
        public void SetToolTip(Text text)
        {
            Vector2 pos;
            // Projects the holder's world position to the screen with Camera.main, converts that
            // point into root's local space with a null camera, and moves the text there.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(root, new Vector2(ScreenPosition.x, ScreenPosition.y)
                                                                    , null, out pos);
            text.transform.localPosition = new Vector3(pos.x, pos.y);
            text.transform.localEulerAngles = new Vector3(0, 0, 0);
            // Prints the value last stored by UpdateInfoFrom, so that method must run first;
            // otherwise the text reads "0 M".
            text.text = distance.ToString(CultureInfo.InvariantCulture) + " M";
        }

        /// <summary>
        /// 현재 오브젝트로부터 입력포인트까지 떨어진 거리를 계산하여 내부에 저장한다.
        /// </summary>
        public void UpdateInfoFrom(Vector2 point)
        {
            // Scales the distance by 1000 and rounds it to a whole number. For example, 0.1234
            // becomes 123.4 and is stored as 123.
            distance = Mathf.RoundToInt((float) (DistanceFrom(point)*1000));
        }

        public void Update()
        {
            // Without a pulse effect, the holder stays where Initialize put it.
            if (null != pulseEffect)
            {
                effectsHolder.transform.position =
                    OnlineMapsTileSetControl.instance.GetWorldPosition(Marker.position);
            }
        }

        /// <summary>
        /// 회전각도를 업데이트한다.
        /// </summary>
        public void UpdateAngle(float angle)
        {
            Marker.rotation = angle;
        }

        /// <summary>
        /// 이동가능거리 이내에 있는지 체크하여 이펙트 발동여부를 체크한다.
        /// </summary>
        public void CheckIfReady(Vector2 point, double range)
        {
            // When the entity is a MarkerEntity with a current claimer, the whole check is
            // skipped, and inRange and both effects keep their previous states.
            var distanceFromCenter = OnlineMapsUtils.DistanceBetweenPointsD(point, Marker.position);
            var stopEvent = false;
            if (null != Entity && Entity is MarkerEntity)
            {
                stopEvent = null != (Entity as MarkerEntity).CurrentClaimer;
            }


            if (stopEvent)
            {
                return;
            }
            // Only a distance strictly below range counts as inside. While inside, the in-range
            // event fires on every call, not only on entry, and the active pulse replaces the
            // plain one.
            if (distanceFromCenter < range)
            {
                inRange = true;

                if (pulseEffect != null)
                {
                    pulseEffect.SetActive(false);
                }

                if (pulseActiveEffect != null)
                {
                    pulseActiveEffect.SetActive(true);
                }

                onInRangeSubject.OnNext(this);
            }
            else
            {
                // The out-of-range event and the swap back to the plain pulse happen only on the
                // call that leaves the range, because inRange is cleared here.
                if (inRange)
                {
                    inRange = false;

                    if (pulseEffect != null)
                    {
                        pulseEffect.SetActive(true);
                    }

                    if (pulseActiveEffect != null)
                    {
                        pulseActiveEffect.SetActive(false);
                    }

                    onOutOfRangeSubject.OnNext(this);
                }
            }
        }

        /// <summary>
        /// 자기 파괴
        /// </summary>
        public void DestroySelf()
        {
            // Nothing is destroyed while Marker is null. The marker is removed from the map only
            // while an OnlineMaps instance still exists.
            if (Marker != null)
            {
                UnityEngine.Object.Destroy(effectsHolder);
                if (OnlineMaps.instance)
                {
                    OnlineMaps.instance.RemoveMarker(Marker, true);
                }

                if (pulseActiveEffect)
                {
                    UnityEngine.Object.Destroy(pulseActiveEffect);
                }

                if (pulseEffect)
                {
                    UnityEngine.Object.Destroy(pulseEffect);
                }
            }
        }

        /// <summary>
        /// Throws if there is no main camera.
        /// </summary>
        private Vector3 ScreenPosition
        {
            get { return Camera.main.WorldToScreenPoint(effectsHolder.transform.position); }
        }

        //===============================================================================
        // Control
        //===============================================================================
        private void OnMarkerClick(OnlineMapsMarkerBase markerBase)
        {
            onClickToOpenSubject.OnNext(this);
        }

        /// <summary>
        /// Hides the holder while the marker is outside the visible map and moves it back onto the
        /// marker. Like Update, it does nothing without a pulse effect.
        /// </summary>
        public void OnMapsPositionChanged()
        {
            if (null != pulseEffect)
            {
                effectsHolder.SetActive(Marker.inMapView);
                effectsHolder.transform.position =
                    OnlineMapsTileSetControl.instance.GetWorldPosition(Marker.position);
            }
        }
    }
}
