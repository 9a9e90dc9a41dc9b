/*
 * Fills the victory screen. Render shows the player's name or "Unknown", the league, point gains
 * shown as "+" with the absolute value, and levelling progress. It also pins the effect object to
 * the main camera, or destroys it when there is none. RenderEmpty is the tutorial variant: it
 * hides the point rows and shows progress out of five battles. Presses on the action button are
 * forwarded through OnActionClickReceiver.
 */
using System;
using TelsaFen.Models;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Encounters;
using TelsaFen.MeldaVel.Protocol.Players;
using NGettext;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena.Views
{
    public class WinLayerViewBehaviour : MonoBehaviour
    {
        [SerializeField] private Text playerText;
        [SerializeField] private Text leagueText;
        [SerializeField] private Slider progressSlider;
        [SerializeField] private Text progressText;
        [SerializeField] private Text collectionPointsValueText;
        [SerializeField] private Text collectionPointsNoticeText;
        [SerializeField] private Text battleExpValueText;
        [SerializeField] private Text battleExpNoticeText;
        [SerializeField] private Text actionText;
        [SerializeField] private GameObject effectObject;
        [SerializeField] private Image battleIconContainer;
        [SerializeField] private Sprite tutorialIcon;
        [SerializeField] private Sprite swordlIcon;

        private readonly ISubject<Unit> onActionClickSubject = new Subject<Unit>();

        public void Render(PlayerEntity player, EncounterEntity encounter)
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            var display = string.IsNullOrEmpty(player.DisplayName) ? catalog.GetString("Unknown") : player.DisplayName;
            actionText.text = catalog.GetString("Continue");
            playerText.text = display;
            leagueText.text = Leagues.FetchTitleById(player.EloRank.Current.LeagueId);
            battleIconContainer.sprite = swordlIcon;
            // Math.Abs makes a negative diff still read as a gain, so -12 shows "+ 12".
            collectionPointsValueText.text = "+ " + Math.Abs(encounter.Result.CollectionPointsDiff);
            collectionPointsNoticeText.text = catalog.GetString("Collection Points");
            battleExpValueText.text = "+ " + Math.Abs(encounter.Result.EloPointsDiff);
            battleExpNoticeText.text = catalog.GetString("Battle Experience");
            // The effect is reparented to the camera with a zeroed local position and rotation so
            // it follows the view. Without a main camera it is destroyed instead.
            if (Camera.main != null)
            {
                var cameraTransform = Camera.main.transform;
                if (cameraTransform)
                {
                    effectObject.transform.SetParent(cameraTransform);
                    effectObject.transform.localPosition = Vector3.zero;
                    effectObject.transform.localEulerAngles = Vector3.zero;
                }    
            }
            else
            {
                Destroy(effectObject);
            }
            // The league-based calculator writes both the progress label and the slider.
            LevellingProgressCalculator.ForLeague(player.EloRank).Display(progressText, progressSlider);
        }

        public void RenderEmpty()
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            actionText.text = catalog.GetString("Continue");
            playerText.text = catalog.GetString("Training");
            leagueText.text = catalog.GetString("Training Camp");
            collectionPointsValueText.transform.parent.gameObject.SetActive(false);
            battleExpValueText.transform.parent.gameObject.SetActive(false);
            battleIconContainer.sprite = tutorialIcon;
            // BattleIdCurrent minus one counts completed tutorial battles. For example, 3 shows "2
            // / 5" and a slider value of 0.4.
            progressText.text = (Tutorial.TutorialScenarios.BattleIdCurrent - 1) + " / 5";
            progressSlider.value = (Tutorial.TutorialScenarios.BattleIdCurrent - 1) / 5f;
        }

        public void DisableEffects()
        {
            effectObject.SetActive(false);
        }
        
        /// <summary>
        /// Handler for the action button that emits one Unit to subscribers.
        /// </summary>
        public void OnInnerActionClick()
        {
            onActionClickSubject.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnActionClickReceiver
        {
            get { return onActionClickSubject; }
        }
    }
}
