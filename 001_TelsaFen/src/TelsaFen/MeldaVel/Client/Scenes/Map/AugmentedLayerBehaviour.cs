/*
 * Drives the overlay of the AR chest scene: the tap-to-start button, the reward holder and its
 * invisible button, and the swap between the normal and photo layouts. Start localizes both notice
 * texts once from the message catalog. RenderLayer attaches a chest to rewardHolder and shows the
 * root. RenderReward reveals the holder and may record an analytics step, and RenderResultsLayer
 * hides the root, holder and reward button together.
 */
using TelsaFen.MeldaVel.Client.Scenes.Purchases.Views;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using NGettext;
using UnityEngine;
using UnityEngine.UI;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using Messages = TelsaFen.MeldaVel.Client.Util.Messages;

namespace TelsaFen.MeldaVel.Client.Scenes.Map
{
    public class AugmentedLayerBehaviour : MonoBehaviour
    {
        [SerializeField] 
        private Button tapToEnableButton;

        [SerializeField]
        private GameObject rewardHolder;

        [SerializeField]
        private GameObject rewardButton;

        [SerializeField]
        private GameObject root;
     
        [SerializeField]
        private GameObject photoLayout;

        [SerializeField]
        private GameObject augmentedLayout;

        [SerializeField]
        private Text noticeText;

        [SerializeField]
        private Text revealNoticeText;

        private void Start()
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;

            // Both labels are looked up with the same catalog key.
            noticeText.text = catalog.GetString("Tap to reveal the chest");
            revealNoticeText.text = catalog.GetString("Tap to reveal the chest");
        }

        public void ShowTapButton()   
        {
            tapToEnableButton.gameObject.SetActive(true);
        }

        public void HideTapButton()
        {
            tapToEnableButton.gameObject.SetActive(false);
        }

        public void RenderLayer(GameObject rewardObject)
        {
            // rewardObject must carry FlipBoxViewBehaviour; otherwise GetComponent returns null
            // and the next line throws NullReferenceException.
            FlipBoxViewBehaviour flipBoxViewBehaviour = rewardObject.GetComponent<FlipBoxViewBehaviour>();
            flipBoxViewBehaviour.SetTransform(rewardHolder.transform);
            flipBoxViewBehaviour.Render(true);

            root.SetActive(true);
        }

        /// <summary>
        /// Paired with RenderScreenshotTaken, which restores the two layouts to their previous
        /// state.
        /// </summary>
        public void RenderTakeScreenshot()
        {
            GameObjects.NotActive(augmentedLayout);
            GameObjects.Active(photoLayout);
        }
        
        public void RenderScreenshotTaken()
        {
            GameObjects.Active(augmentedLayout);
            GameObjects.NotActive(photoLayout);
        }

        public void RenderReward()
        {
            rewardHolder.SetActive(true);

            // A step is recorded only once the tutorial is marked complete. The step comes from
            // BattleIdCurrent - 1: battle 3 gives case 2 and step 27, and values outside 1 to 4
            // record nothing.
            if (StorageImpl.Instance.TutorialComplete)
            {
                switch(TutorialScenarios.BattleIdCurrent - 1)
                {
                    case 1: 
                        AnalyticsWrapper.TrackV2TutorialStep(13);
                        break;
                        
                    case 2: 
                        AnalyticsWrapper.TrackV2TutorialStep(27);
                        break;
                    case 3:
                        AnalyticsWrapper.TrackV2TutorialStep(40);
                        break;
                    case 4:
                        AnalyticsWrapper.TrackV2TutorialStep(58);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the transparent button over the chest that takes the reward.
        /// </summary>
        public void EnableTakeRewardInvisibleButton()
        {
            rewardButton.SetActive(true);
        }

        public void RenderResultsLayer()
        {
            root.SetActive(false);

            rewardHolder.SetActive(false);

            rewardButton.SetActive(false);
        }
    }
}
