/*
 * Drives a loading screen with a hint or status line, a progress slider and readout, an error
 * action button and a mobile-carrier download dialog. Update either shows summed megabytes of a
 * tracked bundle list or, when none is tracked, estimates progress from elapsed time against an
 * expected duration, raised by an externally set floor. Callers switch modes with
 * StartTrackingBundles and StopTrackingBundles, restart the estimate with ClearProgress and raise
 * the floor with the Show methods. Start must run before anything reads the catalog.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Assets.Sources.Bundles;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Loading
{
    public class RootLayerBehaviour : MonoBehaviour
    {
        private readonly List<string> hintMessages = new List<string>();

        [SerializeField]
        private Text outputText;

        [SerializeField]
        private Slider progressSlider;

        [SerializeField]
        private Text progressText;

        [SerializeField]
        private Button actionButton;

        [SerializeField]
        private GameObject carrierDownloadDialog;

        [SerializeField]
        private Button carrierAllowButton;

        [SerializeField]
        private Button carrierCancelButton;

        [SerializeField]
        private Button matchmakingCancelButton;

        /// <summary>
        /// Floor for the time-based estimate, set only to 0, 0.99 or 1 by ClearProgress and the
        /// Show methods.
        /// </summary>
        private float externalProgress;

        /// <summary>
        /// Caller's list, summed again each frame, so progress the caller records on its items
        /// shows on the next Update; null selects the time-based mode.
        /// </summary>
        private IList<BundleDownloadModel> bundleProgress;
        private float referenceLoadingTime = 12.0f;
        private ICatalog catalog;
        /// <summary>
        /// Time.time the estimate counts from; it stays 0 until ClearProgress is called, so until
        /// then the estimate counts from startup.
        /// </summary>
        private float progressStartTime;

        /// <summary>
        /// The int overload of Random.Range excludes its upper bound, so every index is valid; an
        /// empty list yields an empty string.
        /// </summary>
        private string RandomHint =>
            (hintMessages.Count == 0 ? string.Empty : hintMessages[Random.Range(0, hintMessages.Count)]);

        private void InitializeHints()
        {
            this.hintMessages.Add(this.catalog.GetString("Every Arosaur possesses a unique Mystical ability."));
            this.hintMessages.Add(this.catalog.GetString("Unique Mystical abilities are more effective than Rare or Common."));
            this.hintMessages.Add(this.catalog.GetString("Special Attacks cost only One Mana, folding the Abilities you have swiped through."));
            this.hintMessages.Add(this.catalog.GetString("Special Attack’s damage increases depending on how many Abilities you have used for it."));
            this.hintMessages.Add(this.catalog.GetString("Even if you don’t have enough mana to use an ability, you can always perform a Special Attack consisting of those abilities."));
            this.hintMessages.Add(this.catalog.GetString("Reducing the opponent's armor makes your attacks much more effective."));
            this.hintMessages.Add(this.catalog.GetString("If the opponent have reduced your attack, the best choice is to use defensive abilities to reduce as much incoming damage as possible."));
            this.hintMessages.Add(this.catalog.GetString("Special Attack’s damage is increased by your Collection Level."));
            this.hintMessages.Add(this.catalog.GetString("To perform a Special Attack simply swipe through identical Abilities with your finger."));
        }

        [UsedImplicitly]
        void Start()
        {
            var messages = Messages.UnsafeInstance();
            this.catalog = messages.Catalog;

            // Must follow the catalog assignment, since every hint is looked up through it.
            InitializeHints();

            // Text already present, set in the scene or by a call made before Start, is kept
            // rather than replaced by a hint.
            if (this.outputText.text.IsNullOrEmpty())
            {
                this.outputText.text = this.RandomHint;
            }

            if (null != this.carrierAllowButton && null != this.carrierCancelButton)
            {
                this.carrierAllowButton.SetText(this.catalog.GetString("Ok"));
                this.carrierCancelButton.SetText(this.catalog.GetString("Cancel"));
            }
        }

        /// <summary>
        /// Starts tracking bundles download via the progress
        /// </summary>
        /// <param name="newProgress"></param>
        public void StartTrackingBundles(IList<BundleDownloadModel> newProgress)
        {
            this.bundleProgress = newProgress;
        }

        /// <summary> Stops tracking bundles download </summary>
        public void StopTrackingBundles()
        {
            this.bundleProgress = null;
        }

        /// <summary>
        /// Renders a progress message
        /// </summary>
        /// <param name="message"></param>
        public void RenderProgressMessage(string message)
        {
            // Empty or null falls back to a random hint; HideDownloadViaCarrierDialog relies on
            // this by passing string.Empty.
            if (string.IsNullOrEmpty(message))
            {
                message = this.RandomHint;
            }

            if (this.outputText != null)
            {
                this.outputText.text = message;
            }

            // Progress mode shows the slider and hides the action button, the reverse of
            // RenderError; both toggles are skipped when no action button is assigned.
            if (null != this.actionButton)
            {
                GameObjects.Active(this.progressSlider.gameObject);
                GameObjects.NotActive(this.actionButton.gameObject);
            }
        }

        /// <summary>
        /// Renders an error message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isButtonShowing"></param>
        /// <param name="actionMessage"></param>
        public void RenderError(string message, bool isButtonShowing = false, string actionMessage = "")
        {
            if (this.outputText != null)
            {
                this.outputText.text = message;
            }

            if (null != this.actionButton)
            {
                GameObjects.Active(this.actionButton.gameObject);
                GameObjects.NotActive(this.progressSlider.gameObject);
                this.actionButton.SetText(actionMessage);
            }
        }

        [UsedImplicitly]
        void Update()
        {
            if (null != this.bundleProgress)
            {
                var downloaded = this.bundleProgress.Sum(bp => bp.Progress);
                var total = this.bundleProgress.Sum(bp => bp.TotalMb);
                var progress = downloaded / total;

                // Overwrites the output line every frame while tracking, so hints or errors set
                // meanwhile do not stay visible.
                this.outputText.text = this.catalog.GetString("Hold on a bit, we're downloading new and very awesome content for you.");
                this.progressSlider.value = progress;
                // Two decimals each: 10 of 40 Mb reads "10.00/40.00 Mb".
                this.progressText.text = string.Format(this.catalog.GetString("{0:0.00}/{1:0.00} Mb"), downloaded, total);
                // Moving the start time forward by each frame's duration holds elapsed time still,
                // so the estimate resumes where it stood once tracking stops.
                this.progressStartTime += Time.deltaTime;
            }
            else
            {
                var timeProgress = (Time.time - this.progressStartTime) * (1f / this.referenceLoadingTime);
                // Time alone never passes 99%: with 12 s expected, 6 s gives 0.5 and 13 s gives
                // 0.99; only a floor of 1 reaches 100%.
                var progress = Mathf.Max(Mathf.Clamp(timeProgress, 0f, 0.99f), this.externalProgress);

                this.progressSlider.value = progress;
                this.progressText.text = (int)(this.progressSlider.value * 100f) + "%";
            }
        }

        /// <summary>
        /// Ensures that DownloadViaCarrier dialog is shown with a proper text
        /// and other components are hidden
        /// </summary>
        /// <param name="totalMb"></param>
        public void ShowDownloadViaCarrierDialog(int totalMb)
        {
            GameObjects.Active(this.carrierDownloadDialog);
            // Both the action button and the slider are hidden while the dialog is up;
            // HideDownloadViaCarrierDialog brings the slider back.
            GameObjects.NotActive(this.actionButton.gameObject, this.progressSlider.gameObject);

            var messageTemplate = this.catalog.GetString("An update ({0:0} Mb) is about to be downloaded via mobile carrier. Would you like to continue?");

            if (this.outputText != null)
            {
                this.outputText.text = string.Format(messageTemplate, totalMb);
            }
        }

        /// <summary>
        /// Hides DownloadViaCarrier dialog
        /// </summary>
        public void HideDownloadViaCarrierDialog()
        {
            GameObjects.NotActive(this.carrierDownloadDialog);
            GameObjects.Active(this.progressSlider.gameObject);
            // An empty message restores a random hint and, when an action button is assigned,
            // keeps that button hidden.
            this.RenderProgressMessage(string.Empty);
        }

        /// <summary>
        /// Clears & starts a new progress with a null bundles
        /// </summary>
        /// <param name="expectedTime">expected loading time in seconds</param>
        public void ClearProgress(float expectedTime = 12.0f)
        {
            // Also resets the floor, so a 99% or 100% mark from an earlier load does not carry
            // over.
            this.referenceLoadingTime = expectedTime;

            this.externalProgress = 0f;
            this.progressStartTime = Time.time;
        }

        /// <summary>
        ///  Shows 99% progress if a scene is loaded
        /// </summary>
        /// <param name="p">scene loading progress</param>
        public void Show99PercentIfSceneLoaded(float p)
        {
            // Any scene progress above 0.89 pins the floor at 0.99; lower values leave it
            // unchanged.
            if (p > 0.89)
            {
                this.externalProgress = 0.99f;
            }
        }

        /// <summary>
        /// Shows 100% progress
        /// </summary>
        public void Show100PercentProgress()
        {
            this.externalProgress = 1f;
        }

        public void SetCancelButtonActive(bool isActive)
        {
            // Used without a null check, unlike the other optional buttons, so this button must be
            // assigned before the call.
            this.matchmakingCancelButton.gameObject.SetActive(isActive);
        }
    }
}
