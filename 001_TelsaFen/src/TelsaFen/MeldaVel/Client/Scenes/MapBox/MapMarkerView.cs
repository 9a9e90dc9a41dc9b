/*
 * Places a chest marker at its entity's geographic position and moves it through three states. In
 * the Empty state, the first Refresh creates the chest, and also the claimer's avatar if a claimer
 * exists, which moves it to Mission. From the Chest state, it moves to Mission when a claimer
 * appears. In Mission, later refreshes only update the position. Once the chest prefab loads, the
 * marker's collider is registered with the shared detector, so entering range shows an effect
 * while the marker is still a plain chest.
 */
using System;
using Mapbox;
using Mapbox.Scripts.Utilities;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Players;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
	public class MapMarkerView : MonoBehaviour, IView<MarkerEntity>
	{
		[SerializeField] private Transform chestRoot;
		[SerializeField] private AvatarController claimerAvatar;
		[SerializeField] private GameObject isInRangeEffect;

		private GameObject chest;
		private MarkerState currentState;
		private Func<PlayerEntity> getSelf;
		private Detector detector;

		/// <summary>
		/// Only wires up dependencies and hides the avatar and the range effect; nothing is built
		/// until the first Refresh.
		/// </summary>
		public static MapMarkerView Create(MarkerEntity data, MapMarkerView prefab, Func<PlayerEntity> getSelf, Transform root, Detector detector, int zoom)
		{
			MapMarkerView instance = Instantiate(prefab, root);

			instance.Id = data.Uuid;
			instance.claimerAvatar.gameObject.SetActive(false);
			instance.getSelf = getSelf;
			instance.isInRangeEffect.SetActive(false);
			instance.detector = detector;

			return instance;
		}
		
        private void EnteredRange() {
            // In Mission state, entering range shows nothing, while leaving range always hides the
            // effect.
            if(currentState == MarkerState.Chest) {
                isInRangeEffect.SetActive(true);
            }
        }

        private void ExitedRange() {
            isInRangeEffect.SetActive(false);
        }

		public string Id { get; private set; }

		public Collider MarkerCollider { get; private set; }

		public void Refresh(MarkerEntity dataObject)
		{
			var pos = new GeoCoordinate(dataObject.Lat, dataObject.Lng).AsUnityPosition();
			// The position is updated on every refresh, whatever the state.
			transform.localPosition = pos;
			
			switch (currentState)
			{
				case MarkerState.Empty:

					CreateChest(dataObject);
					currentState = MarkerState.Chest;
					// A marker that is already claimed when first seen goes from Empty straight to
					// Mission in a single refresh.
					if(dataObject.CurrentClaimer != null)
					{
						CreateCharacter(dataObject);
						currentState = MarkerState.Mission;
					}

					break;
				
				case MarkerState.Chest:

					if(dataObject.CurrentClaimer != null)
					{
						CreateCharacter(dataObject);
						currentState = MarkerState.Mission;
					}

					break;
				
				case MarkerState.Mission:

					break;
				
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void CreateChest(MarkerEntity dataObject)
		{
			var rndCirclePoint = UnityEngine.Random.insideUnitCircle;
			// The random unit-circle point is used as an x/z direction with y at 0, which gives a
			// random yaw; CreateCharacter picks a new yaw again.
			var rotation = Quaternion.LookRotation(new Vector3(rndCirclePoint.x, 0f, rndCirclePoint.y));
			transform.localRotation = rotation;

			Boxes.FetchMapMarkerPrefab(dataObject.RankId).Subscribe(r =>
			{
				chest = Instantiate(r, chestRoot.transform.position, chestRoot.transform.rotation, chestRoot);
				chest.transform.localScale = Vector3.one;
                
				// MarkerCollider is assigned only after the chest prefab has loaded, so it is null
				// until then.
				MarkerCollider = GetComponent<Collider>();
				detector.RegisterCallback(MarkerCollider, EnteredRange, ExitedRange);
			});

			claimerAvatar.gameObject.SetActive(false);
		}
		
		private void CreateCharacter(MarkerEntity dataObject)
		{
			var rndCirclePoint = UnityEngine.Random.insideUnitCircle;
			var rotation = Quaternion.LookRotation(new Vector3(rndCirclePoint.x, 0f, rndCirclePoint.y));
			transform.localRotation = rotation;
			
			claimerAvatar.gameObject.SetActive(true);

			// The local player is looked up on every call; the avatar's last argument is true only
			// for other players.
			bool isPlayerSelf = dataObject.CurrentClaimer.PlayerId == getSelf().PlayerId;
			claimerAvatar.Load(dataObject.CurrentClaimer.PlayerId, dataObject.CurrentClaimer.CharacterType, !isPlayerSelf);
		}

		public void Delete()
		{
			// The view is unregistered before it is destroyed, so the detector no longer holds
			// callbacks into it.
			detector.UnregisterCallback(MarkerCollider);
			Destroy(gameObject);
		}

		private enum MarkerState
		{
			Empty,
			Chest,
			Mission
		}
	}
}
