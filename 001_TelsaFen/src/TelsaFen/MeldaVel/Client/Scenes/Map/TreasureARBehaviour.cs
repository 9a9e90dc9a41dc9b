/*
 * Shows a purchased reward chest in an augmented-reality view and hands off to the reward scene
 * when the chest is taken. On enable it reads the purchase and the next scene type from the scene
 * arguments. It then fetches a chest prefab for the purchase's box rank and parents it, hidden,
 * under a holder chosen by gyroscope support. The start-tracking event anchors the tracker at the
 * floor pose and, half a second later, turns the chest to face the camera and reveals it. Photo
 * handling saves a screenshot and shares the captured image, through screenshot events subscribed
 * on enable and removed on disable.
 */
using System;
using System.Collections;
using Kudan.AR;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Scenes.MapBox;
using TelsaFen.MeldaVel.Client.Scenes.Purchases.Views;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Purchases;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map {
    public class TreasureARBehaviour : BaseBehaviour
    {
        [SerializeField] private KudanTracker kudanTracker;
        [SerializeField] private AugmentedLayerBehaviour layer;
        [SerializeField] private GameObject rewardHolder;
        [SerializeField] private GameObject noKudanrewardHolder;
        [SerializeField] private Camera kudanCamera;
        
        private const string PhotoNamePrefix = "LoA";
        
        private Type nextSceneType;
        private PurchaseEntity purchaceEntity;

        /// <summary>
        /// Depends only on device gyroscope support, not on whether the tracker is running.
        /// </summary>
        public bool KudanEnabled {
            get {
                return SystemInfo.supportsGyroscope;
            }
        }
        
        /// <summary>
        /// InstantiateBox and EnableTarget both go through this, so they act on the same holder
        /// because gyroscope support does not change at run time.
        /// </summary>
        private GameObject Holder {
            get {
                return KudanEnabled ? rewardHolder : noKudanrewardHolder;
            }
        }
        
        private void OnEnable()
        {
            // Without a purchase entity under this key, purchaceEntity is null, and the chest
            // fetch below falls back to rank 1.
            purchaceEntity = Args.GetObject<PurchaseEntity>("__mf_purchaceEntity");
            nextSceneType = Args.GetObject<Type>("__mf_next_scene");
            
            // The subscription is not stored, so nothing cancels it if the component is disabled
            // before the prefab arrives.
            Boxes.FetchChestPrefabForRankId(purchaceEntity?.BoxRankId ?? 1).Subscribe(InstantiateBox);

            Input.gyro.enabled = true;
            
            // These handlers are removed in OnDisable, so enabling the component again does not
            // add them twice.
            NativeToolkit.OnScreenshotTaken += OnScreenshotTaken;
            NativeToolkit.OnScreenshotSaved += OnScreenshotSaved;
            
            layer.ShowTapButton();
        }
        
        private void InstantiateBox(FlipBoxViewBehaviour rewardPrefab) {
            var box = Instantiate(rewardPrefab, Vector3.zero, Quaternion.identity);
            
            box.Render(true);
            box.SetTransform(Holder.transform);
            
            // The chest stays hidden until EnableTarget activates the holder after tracking
            // starts.
            Holder.SetActive(false);
        }

        private void OnDisable()
        {
            NativeToolkit.OnScreenshotTaken -= OnScreenshotTaken;
            NativeToolkit.OnScreenshotSaved -= OnScreenshotSaved;
            
            Input.gyro.enabled = false;
        }

        private IEnumerator EnableTarget()
        {
            yield return new WaitForSeconds(0.5f);
            
            Holder.transform.LookAt(kudanCamera.transform.position);
            // Keeps only the yaw from LookAt, so the chest stays upright even when the camera is
            // above or below it.
            Holder.transform.localEulerAngles = new Vector3(0, Holder.transform.localEulerAngles.y, 0);
            Holder.SetActive(true);
            
            layer.EnableTakeRewardInvisibleButton();
        }

        private void StartTrackingImpl()
        {
            layer.HideTapButton();
            
            // Because of the finally block, the chest is revealed even if getting the floor pose
            // or starting tracking throws; the exception still propagates afterwards.
            try
            {
                Vector3 position;
                Quaternion rotation;

                kudanTracker.FloorPlaceGetPose(out position, out rotation);
                kudanTracker.ArbiTrackStart(position, rotation);
            }
            finally
            {
                StartCoroutine(EnableTarget());
            }
        }

        private void EndTrackingImpl()
        {
            HudStateController.LoadScene(typeof(MapBoxBehaviour), null, null, false);
        }

        public void OnStartTrackingEvent() {
            StartTrackingImpl();
        }
        
        public void OnBackEvent()
        {
            EndTrackingImpl();
        }

        #region Photo

        public void OnTakePhoto() {
            AudioPlayer.Instance.PlayPreloaded("TakePhotoSoundPrefab");
            
            layer.RenderTakeScreenshot();
            
            // The outcome arrives through OnScreenshotTaken and OnScreenshotSaved, which were
            // subscribed in OnEnable.
            NativeToolkit.SaveScreenshot(PhotoNamePrefix, "MyScreenshots", "jpg", default(Rect));
        }
        
        #endregion
        
        #region Reward

        public void OnTakeRewardEvent() {
            HudStateController.LoadBoxRewardScene(purchaceEntity, nextSceneType);
        }

        public void OnScreenshotSaved(string obj) {
        }

        public void OnScreenshotTaken(Texture2D screenShot) {
            layer.RenderScreenshotTaken();
            
            NativeSharing.ShareImage(screenShot);
        }

        #endregion
    }
}
