/*
 * Runs the markerless AR placement for the arena using the Kudan tracker. Start switches the
 * tracker to markerless mode, and the gyroscope is on only while the component is enabled. Before
 * tracking starts, Update shows the tap button only for a certain device tilt. StartTracking
 * starts ArbiTrack at the floor pose and, half a second later, turns the target toward the camera
 * and enables the layer's camera. Disabling the component or calling EndTracking stops tracking.
 */
using System.Collections;
using Kudan.AR;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
	public class ArenaArBehaviour : MonoBehaviour
	{
		#pragma warning disable 649
		[SerializeField] private KudanTracker kudanTracker;
		[SerializeField] private TrackingMethodMarkerless markerlessTracking;
		[SerializeField] private Transform kudanCamera;
		[SerializeField] private AugmentedLayerBehaviour layer;
		[SerializeField] private Transform kudanTarget;
		[SerializeField] private GameObject kudanDriver;
		[SerializeField] private SlamAdapterBehaviour slamAdapter;
		#pragma warning restore 649
        
		private bool isTracked;
        
		private void OnEnable()
		{
			Input.gyro.enabled = true;
		}

		private void Start()
		{
			StartImpl ();
		}

		private void Update()
		{
			UpdateImpl();
		}

		private void OnDisable()
		{
			Input.gyro.enabled = false;
            
			EndTrackingImpl ();
		}

		public void StartTracking()
		{
			StartTrackingImpl ();
		}

		public void EndTracking()
		{
			EndTrackingImpl ();
		}

		private IEnumerator EnableTarget ()
		{
			yield return new WaitForSeconds (0.5f);
			kudanTarget.LookAt (kudanCamera);
			// Keeps only the yaw of the look-at rotation, offset by 210 degrees, with x and z
			// zeroed so the target stays level.
			kudanTarget.localEulerAngles = new Vector3 (0, kudanTarget.localEulerAngles.y + 210, 0);
			// The camera-to-target distance is handed to the SLAM adapter once the target is
			// placed.
			slamAdapter.DistKoeffModifier = Vector3.Distance (kudanCamera.position, kudanTarget.position);
			layer.SetCameraEnabled (true);
		}

		// 
		// Internal Impl
		// 
		private void StartImpl()
		{
			kudanTracker.ChangeTrackingMethod (markerlessTracking);
		}

		private void UpdateImpl()
		{
			if (!isTracked) {
				var grav = Input.gyro.gravity;
				// The tap button shows only while gravity's z component is strictly between -0.8
				// and -0.3, and it is hidden otherwise.
				if (grav.z > -0.8f && grav.z < -0.3f)
				{
					layer.ShowTapButton();
				}
				else
				{
					layer.HideTapButton();
				}
			} else {
				// Once tracking, every frame hides the tap button and shows the correct button.
				layer.HideTapButton ();
				layer.ShowCorrectButton ();
			}
		}

		private void StartTrackingImpl()
		{
			isTracked = true;
			Vector3 position;
			Quaternion rotation;
			// The floor pose is read first and becomes the anchor pose for ArbiTrack.
			kudanTracker.FloorPlaceGetPose (out position, out rotation);
			kudanTracker.ArbiTrackStart (position, rotation);
			StartCoroutine (EnableTarget ());
		}

		private void EndTrackingImpl()
		{
			isTracked = false;
			kudanTracker.StopTracking ();
		}
	}
}
