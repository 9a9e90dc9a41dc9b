/*
 * Runs the augmented-reality chest reveal on the map. Enabling it turns on the gyroscope, turns
 * targetRotationtransform to a random yaw, subscribes to native screenshot events and resets the
 * UI to its tap-to-start state; disabling removes those subscriptions and turns the gyroscope off.
 * The caller creates the chest with CreateChest and then calls RenderAR. UI events then start
 * tracking, take a photo, publish the reward through OpenReceiver, or end the session and return
 * to the map.
 */
using System;
using System.Collections;
using Kudan.AR;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Util;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TelsaFen.MeldaVel.Client.Scenes.Map
{
    public class AugmentedBehaviour : MonoBehaviour
    {
        [SerializeField] 
        private KudanTracker kudanTracker;
        
        [SerializeField] 
        private TrackingMethodMarkerless markerlessTracking;
        
        [SerializeField]
        private AugmentedLayerBehaviour layer;
        
        [SerializeField]
        private Transform markerlessTransform;
        
        [SerializeField]
        private GyroscopeBehaviour gyroscope;
        
        [SerializeField]
        private MapBehaviour mapBehaviour;
        
        [SerializeField]
        private LocatorViewLayerBehaviour locatorLayer;
        
        [SerializeField]
        private Transform deviceTransform;

        [SerializeField]
        private TutorialLayerBehaviour tutorialLayerBehaviour;
        
        [SerializeField]
        private LookAtControll lookAtControll;

        [SerializeField]
        private Transform targetRotationtransform;

        [SerializeField]
        private Transform randomTarget;

        [SerializeField]
        private Transform arrowPointer;

        [SerializeField]
        private Material pointerMaterial;

        [SerializeField]
        private Color redColor;

        [SerializeField]
        private Color greenColor;
        
        private GameObject currentRenderObject;

        private bool isTracked;
        
        private const float LocatorAcceptableDelta = 10f;

        /// <summary>
        /// Passed to NativeToolkit.SaveScreenshot as the file name prefix for saved photos.
        /// </summary>
        private const string PhotoNamePrefix = "LoA";

        private float randomAngle;

        /// <summary>
        /// Emits once each time OnTakeRewardEvent is called; exposed as OpenReceiver.
        /// </summary>
        private readonly ISubject<Unit> onOpenSubject = new Subject<Unit>();

        private void OnEnable()
        {
            gyroscope.EnableGyro();
            GererateRandomTargetPosition();
            // These subscriptions are matched by the removals in OnDisable, so repeated enable
            // cycles do not stack handlers.
            NativeToolkit.OnScreenshotTaken += OnScreenshotTaken;
            NativeToolkit.OnScreenshotSaved += OnScreenshotSaved;
            
            layer.ShowTapButton();
            arrowPointer.gameObject.SetActive(false);
            locatorLayer.Hide();
            locatorLayer.gameObject.SetActive(false);
        }

        private void Start()
        {

        }

        private void Update()
        {
            UpdateImpl();
        }

        private void OnDisable()
        {
            NativeToolkit.OnScreenshotTaken -= OnScreenshotTaken;
            NativeToolkit.OnScreenshotSaved -= OnScreenshotSaved;
            
            gyroscope.DisableGyro();
        }

        /// <summary>
        /// Activating this object runs OnEnable if it was inactive. The layer receives the chest
        /// from the most recent CreateChest, so CreateChest must run first.
        /// </summary>
        public void RenderAR(GameObject renderObject)
        {
            gameObject.SetActive(true);

            layer.RenderLayer(currentRenderObject);
        }

        /// <summary>
        /// The new instance is placed at the world origin with no rotation.
        /// </summary>
        public void CreateChest(GameObject renderObject)
        {
            currentRenderObject = Instantiate(renderObject, Vector3.zero, Quaternion.identity);
        }
        
        public void Hide()
        {
            isTracked = false;
            gameObject.SetActive(false);
            layer.RenderResultsLayer();
        }

        private void GererateRandomTargetPosition()
        {
            // With int arguments, Random.Range excludes the upper bound, so the yaw is a whole
            // number of degrees from 0 to 359.
            randomAngle = Random.Range(0, 360);
            targetRotationtransform.localEulerAngles = new Vector3(0, randomAngle, 0);
        }

        /// <summary>
        /// Waits half a second after tracking starts, then corrects the look-at rotation and
        /// reveals the reward.
        /// </summary>
        private IEnumerator EnableTarget()
        {
            yield return new WaitForSeconds(.5f);
            lookAtControll.CorrectRotation();
            layer.RenderReward();
        }

        private void UpdateImpl()
        {
        }

        /// <summary>
        /// Hides the tap button, reads a floor pose from the tracker and starts tracking at that
        /// pose before the delayed reveal.
        /// </summary>
        private void StartTrackingImpl()
        {
            isTracked = true;
            layer.HideTapButton();
            Vector3 pos;
            Quaternion rot;
            kudanTracker.FloorPlaceGetPose(out pos, out rot);
            kudanTracker.ArbiTrackStart(pos, rot);
            StartCoroutine(EnableTarget());
        }

        /// <summary>
        /// Deactivating this object runs OnDisable and stops a pending EnableTarget coroutine. The
        /// results layer, the look-at object and the map are then updated.
        /// </summary>
        private void EndTrackingImpl()
        {
            isTracked = false;

            layer.ShowTapButton();

            gameObject.SetActive(false);

            layer.RenderResultsLayer();

            lookAtControll.gameObject.SetActive(false);

            mapBehaviour.ShowMap();
        }

        public IObservable<Unit> OpenReceiver { get { return onOpenSubject; } }

        public void OnStartTrackingEvent()
        {
            StartTrackingImpl();
        }

        public void OnBackEvent()
        {
            EndTrackingImpl();
        }

        /// <summary>
        /// Switches the layer to the photo layout before the save is requested; OnScreenshotTaken
        /// switches it back and shares the image.
        /// </summary>
        public void OnTakePhoto()
        {
            AudioPlayer.Instance.PlayPreloaded("TakePhotoSoundPrefab");
            layer.RenderTakeScreenshot();
            NativeToolkit.SaveScreenshot(PhotoNamePrefix, "MyScreenshots");
            AnalyticsWrapper.TrackExecutePhoto();
        }

        public void OnTakeRewardEvent()
        {
            onOpenSubject.OnNext(Unit.Default);
        }

        public void OnScreenshotSaved(string obj)
        {
        }

        public void OnScreenshotTaken(Texture2D obj)
        {
            layer.RenderScreenshotTaken();
            NativeSharing.ShareImage(obj);
        }

        public GameObject CurrentRenderObject { get { return currentRenderObject; } }
    }
}
