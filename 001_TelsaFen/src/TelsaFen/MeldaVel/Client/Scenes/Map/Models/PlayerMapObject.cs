using TelsaFen.MeldaVel.Protocol.Markers;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map.Models
{
    /// <summary>
    /// Map object for another player, keyed by PlayerId and drawn larger than place markers.
    /// </summary>
    public class PlayerMapObject : MapObject<PlayerMarkerEntity>
    {
        public const float PlayerMapObjectScale = 0.7f;

        /// <summary>
        /// 생성한 인스턴스를 반환한다.
        /// </summary>
        /// <param name="entity">PlayerMarkerEntity</param>
        /// <param name="api">OnlineMaps</param>
        /// <param name="uiRoot">Transform</param>
        /// <param name="layer">MapLayer</param>
        /// <param name="pulse">GameObject</param>
        /// <param name="pulseActive">GameObject</param>
        /// <returns>Player 맵 오브젝트 인스턴스를 반환한다.</returns>
        public static PlayerMapObject NewInstance(PlayerMarkerEntity entity, OnlineMaps api, Transform uiRoot,
                                                  MapLayer layer, GameObject pulse = null,
                                                  GameObject pulseActive = null)
        {
            // Longitude first, latitude second, as Online Maps expects; precision is reduced to
            // float.
            var p = new Vector2((float)entity.Lng, (float)entity.Lat);

            return Initialize(new PlayerMapObject(), entity, api, p, PlayerMapObjectScale,
                              uiRoot, (int)layer, pulse, pulseActive);
        }

        public static string ObjectIdFor(PlayerMarkerEntity entity)
        {
            return entity.PlayerId;
        }

        /// <summary>
        /// Entity 의 PlayerId 를 리턴한다.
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
