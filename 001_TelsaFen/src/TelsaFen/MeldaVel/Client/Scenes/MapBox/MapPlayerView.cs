/*
 * Shows another player on the map as an avatar plus a creature model chosen by character type.
 * Create sets a random facing and places the player at its first position with no motion. Each
 * Refresh starts a new move from wherever the view currently is to the new position, and swaps the
 * creature if the type changed. Update interpolates that move over one second from the refresh
 * time, facing the direction of travel, and sends the creature a movement speed while it moves.
 */
using System;
using Mapbox;
using Mapbox.Scripts.Utilities;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Protocol.Markers;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
	public class MapPlayerView : MonoBehaviour, IView<PlayerMarkerEntity>
	{
		[SerializeField] private AvatarController avatar;
		
		private CharacterPrefabBehaviour currentCreature;
        /// <summary>
        /// Defaults to 0, so a first Refresh with character type 0 loads no creature.
        /// </summary>
        private int currentCreatureId;
        
		private Vector3 oldPosition;
		private Vector3 newPosition;

		private float lastRefreshTime;

		public static MapPlayerView Create(PlayerMarkerEntity data, MapPlayerView prefab, Transform root, int zoom)
		{
			var instance = Instantiate(prefab, root);

			instance.Id = data.PlayerId;
			instance.avatar.Load(data.PlayerId, 0, true);

			var rndCirclePoint = UnityEngine.Random.insideUnitCircle;
			Quaternion rotation = Quaternion.LookRotation(new Vector3(rndCirclePoint.x, 0f, rndCirclePoint.y));
            
			instance.oldPosition = instance.newPosition = new GeoCoordinate(data.Lat, data.Lng).AsUnityPosition();
			instance.transform.localRotation = rotation;
			instance.transform.localPosition = instance.newPosition;

			return instance;
		}

        /// <summary>
        /// Loads are asynchronous; the id check in the callback drops stale results, so after
        /// switching from type 2 to type 5, a late prefab for type 2 is ignored.
        /// </summary>
        private void InstantiateNewCreature(int creatureId) {
            if(currentCreature) {
                Destroy(currentCreature.gameObject);
            }

            currentCreatureId = creatureId;
            
            Creatures.FetchCreaturePrefab(creatureId).Subscribe(r => {
                if(creatureId != currentCreatureId) {
                    return;
                }
                if(currentCreature) {
                    Destroy(currentCreature.gameObject);
                }
                currentCreature = Instantiate(r, transform.position, transform.rotation, transform);
                currentCreature.InitForMap();
            });
        }
        
		public string Id { get; private set; }

		public void Refresh(PlayerMarkerEntity dataObject)
		{
            if(currentCreatureId != dataObject.CharacterType) {
                InstantiateNewCreature(dataObject.CharacterType);
            }
            
			// The move starts from the current interpolated position, not the previous target, so
			// a refresh in mid-move continues without a jump.
			oldPosition = transform.localPosition;
			newPosition = new GeoCoordinate(dataObject.Lat, dataObject.Lng).AsUnityPosition();
			lastRefreshTime = Time.time;
		}

		private void Update()
		{
			if (newPosition == oldPosition)
			{
				transform.localPosition = newPosition;
                
                if(currentCreature) {
                    currentCreature.SetMapMovementSpeed(0.0f);
                }
			}
			else
			{
				transform.rotation = Quaternion.LookRotation(newPosition - oldPosition, Vector3.up);

				float timePassed = Time.time - lastRefreshTime;

				// Lerp clamps its factor to 0..1, so every move takes one second whatever its
				// length; 0.5 s after a refresh the view is halfway.
				transform.localPosition = Vector3.Lerp(oldPosition, newPosition, timePassed);

                if(currentCreature) {
                    // Over a one-second move the distance equals the speed. After arrival,
                    // oldPosition still differs from newPosition, so this branch keeps running and
                    // reports 0.
                    currentCreature.SetMapMovementSpeed(timePassed < 1.0f ? (newPosition - oldPosition).magnitude : 0.0f);
                }
			}
		}

		public void Delete()
		{
			Destroy(gameObject);
		}
	}
}
