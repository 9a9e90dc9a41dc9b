using TelsaFen.MeldaVel.Protocol.Markers;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map.Models
{
    /// <summary>
    /// Map object for a treasure marker, keyed by its Uuid.
    /// </summary>
    public class MarkerMapObject : MapObject<MarkerEntity>
    {
        private const float MarkerMapObjectScale = 0.5f;

        /// <summary>
        /// 생성한 인스턴스를 반환한다.
        /// </summary>
        /// <param name="entity">MarkerEntity</param>
        /// <param name="api">OnlineMaps</param>
        /// <param name="uiRoot">Transform</param>
        /// <param name="layer">MapLayer</param>
        /// <param name="pulse">GameObject</param>
        /// <param name="pulseActive">GameObject</param>
        /// <returns>Marker 맵 오브젝트 인스턴스를 반환한다.</returns>
        public static MarkerMapObject NewInstance(MarkerEntity entity, OnlineMaps api, Transform uiRoot,
                                                  int layer, GameObject pulse = null, GameObject pulseActive = null)
        {
            // Online Maps positions are x = longitude, y = latitude; the doubles are narrowed to
            // float here.
            var p = new Vector2((float)entity.Lng, (float)entity.Lat);

            return Initialize(new MarkerMapObject(), entity, api, p, MarkerMapObjectScale,
                              uiRoot, layer, pulse, pulseActive);
        }

        public static string ObjectIdFor(MarkerEntity entity)
        {
            return entity.Uuid;
        }

        /// <summary>
        /// Entity 의 uuid 를 리턴한다.
        /// </summary>
        public override string ObjectId
        {
            get
            {
                return ObjectIdFor(Entity);
            }
        }
    }
}
