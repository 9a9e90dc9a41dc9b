/*
 * Drives the settings screen. Start fills in localized labels, and Render(player) sets
 * account-dependent buttons and the toggle states from the player and StorageImpl. The
 * toggle-change handlers write each user choice back to StorageImpl, and the sound handler also
 * sets the global audio volume. RenderProgress switches between the content and a progress view.
 * RenderError shows an alert whose Ok button closes it and signals AlertApplyReceiver. The code
 * that calls Render and subscribes to the receiver lives outside this class.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Text.RegularExpressions;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using Facebook.Unity;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.Scenes.Settings
{
    public class PublicRootLayerBehaviour : MonoBehaviour
    {
        [SerializeField] private Text titleText;

        [SerializeField] private Text generalSectionText;

        [SerializeField] private Text soundToggleText;
        [SerializeField] private Text digitsToggleText;
        [SerializeField] private Text vibrationToggleText;
        [SerializeField] private Text arToggleText;

        [SerializeField] private Toggle soundToggle;
        [SerializeField] private Animator soundToggleAnimator;

        [SerializeField]
        private Toggle digitsToggle;

        [SerializeField]
        private Animator digitsToggleAnimator;

        [SerializeField]
        private Toggle arToggle;

        [SerializeField]
        private Animator arToggleAnimator;

        [SerializeField]
        private Text accountSectionText;

        [SerializeField] private Text accountInfoText;

        [SerializeField]
        private Text socialNoticeText;

        [SerializeField] private GameObject guestWarningLayout;
        [SerializeField] private Text guestWarningText;

        [SerializeField] private Text versionText;

        [SerializeField] private Button facebookButton;
        [SerializeField] private Button gameCenterButton;

        [SerializeField] private Button googleAccountButton;

        [SerializeField] private Toggle vibrationIsOnToggle;
        [SerializeField] private Animator vibrationIsOnToggleAnimator;

        [SerializeField] private GameObject contentLayout;
        [SerializeField] private GameObject infProgressLayout;

        /// <summary>
        /// The alert created by RenderError. It is kept so that OnInnerAlertApplyClick can destroy
        /// it.
        /// </summary>
        private GameObject currentAlertLayer;

        /// <summary>
        /// Exposed read-only through AlertApplyReceiver. It emits once for each Ok click on an
        /// error alert.
        /// </summary>
        private readonly ISubject<Unit> onAlertApplySubject = new Subject<Unit>();

        /// <summary>
        /// These are unanchored, case-sensitive searches. "g123" matches GoogleIdRegex and "G:77"
        /// matches AppleIdRegex, but "G:77" does not match GoogleIdRegex.
        /// </summary>
        private static readonly Regex GoogleIdRegex = new Regex("g[0-9]+");
        private static readonly Regex AppleIdRegex = new Regex("G:[0-9]+");

        // Start is called before the first frame update
        private void Start()
        {
            // Only static labels are set here. Values that depend on the player are set later by
            // Render.
            var textCatalog = Messages.UnsafeInstance().Catalog;
            this.titleText.text = textCatalog.GetString("Settings");

            this.generalSectionText.text = textCatalog.GetString("General").ToUpper();

            this.accountSectionText.text = textCatalog.GetString("Account").ToUpper();
            this.socialNoticeText.text = textCatalog.GetString("Connect Account").ToUpper();

            this.soundToggleText.text = textCatalog.GetString("Sound");
            this.digitsToggleText.text = textCatalog.GetString("Digits");
            this.vibrationToggleText.text = textCatalog.GetString("Vibration");
            this.arToggleText.text = textCatalog.GetString("AR Mode");

            // If the Facebook SDK is not initialized, the button is disabled and shows an error
            // label. Render can still show or hide it.
            if (!FB.IsInitialized)
            {
                this.facebookButton.SetText(textCatalog.GetString("Facebook Error"));
                this.facebookButton.interactable = false;
            }

            this.guestWarningText.text = textCatalog.GetString("You are logged in as a guest." +
                "Please connect your account to social media to save your progress and have access to your account on all devices.");
        }

        public void Render(PlayerEntity player)
        {
            var textCatalog = Messages.UnsafeInstance().Catalog;

            // For Id 5 and PlayerId "g123", this shows "5/g123".
            accountInfoText.text = player.Id + "/" + player.PlayerId;
            // The number shown after the localized "Version" label is a literal in this line, not
            // a value read at runtime.
            versionText.text = textCatalog.GetString("Version") + ": " + 19;

            if (player.IsGuest())
            {
                guestWarningLayout.Active();
            }
            else
            {
                guestWarningLayout.NotActive();
            }

            // Facebook connect is offered only while the player has no Facebook id.
            if (string.IsNullOrEmpty(player.PlayerFacebookId))
            {
                facebookButton.gameObject.Active();
            }
            else
            {
                facebookButton.gameObject.NotActive();
            }

            // The Google button appears only on Android, when the PlayerId has no "g"+digits match
            // and no Facebook id is linked. So a player with PlayerId "g123", or any player linked
            // to Facebook, does not see it.
            if (!GoogleIdRegex.IsMatch(player.PlayerId) && string.IsNullOrEmpty(player.PlayerFacebookId) &&
                RichUnity.isAndroid())
            {
                googleAccountButton.gameObject.Active();
            }
            else
            {
                googleAccountButton.gameObject.NotActive();
            }

            // Uses the same rule as the Google button, but with the "G:"+digits pattern and Apple
            // platforms.
            if (!AppleIdRegex.IsMatch(player.PlayerId) && string.IsNullOrEmpty(player.PlayerFacebookId) &&
                RichUnity.isApple())
            {
                gameCenterButton.gameObject.Active();
            }
            else
            {
                gameCenterButton.gameObject.NotActive();
            }

            // Each toggle is set from storage and made active. The FastOn/FastOff triggers are
            // used here, while the user-change handlers below use On/Off.
            var storageImpl = StorageImpl.Instance;
            if (storageImpl.SoundEnabled)
            {
                soundToggle.isOn = true;
                soundToggle.gameObject.SetActive(true);
                soundToggleAnimator.SetTrigger("FastOn");
            }
            else
            {
                soundToggle.isOn = false;
                soundToggle.gameObject.SetActive(true);
                soundToggleAnimator.SetTrigger("FastOff");
            }

            if (storageImpl.BattleDetailsDigits)
            {
                digitsToggle.isOn = true;
                digitsToggle.gameObject.SetActive(true);
                digitsToggleAnimator.SetTrigger("FastOn");
            }
            else
            {
                digitsToggle.isOn = false;
                digitsToggle.gameObject.SetActive(true);
                digitsToggleAnimator.SetTrigger("FastOff");
            }

            if (storageImpl.VibrationIsOn)
            {
                vibrationIsOnToggle.isOn = true;
                vibrationIsOnToggle.gameObject.SetActive(true);
                vibrationIsOnToggleAnimator.SetTrigger("FastOn");
            }
            else
            {
                vibrationIsOnToggle.isOn = false;
                vibrationIsOnToggle.gameObject.SetActive(true);
                vibrationIsOnToggleAnimator.SetTrigger("FastOff");
            }
            
            // This flag is stored inverted: the AR toggle is on when camera usage is not denied.
            if (!storageImpl.IsDenyCameraUsage)
            {
                arToggle.isOn = true;
                arToggle.gameObject.SetActive(true);
                arToggleAnimator.SetTrigger("FastOn");
            }
            else
            {
                arToggle.isOn = false;
                arToggle.gameObject.SetActive(true);
                arToggleAnimator.SetTrigger("FastOff");
            }

            // Hides any progress view that is still showing, so the rendered content is visible.
            RenderProgress(false);
        }

        /// <summary>
        /// Exactly one of the two layouts is active after each call. true shows progress and false
        /// shows content.
        /// </summary>
        public void RenderProgress(bool isActive)
        {
            if (isActive)
            {
                this.contentLayout.NotActive();
                this.infProgressLayout.Active();
            }
            else
            {
                this.contentLayout.Active();
                this.infProgressLayout.NotActive();
            }
        }

        /// <summary>
        /// The alert has a single localized Ok action. The alert object is kept in
        /// currentAlertLayer so the click handler can destroy it.
        /// </summary>
        public void RenderError(string message)
        {
            var textCatalog = Messages.UnsafeInstance().Catalog;
            var actions = new System.Collections.Generic.Dictionary<string, Action>()
            {
                {textCatalog.GetString("Ok"), OnInnerAlertApplyClick}
            };
            this.currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
            AlertLayerBehaviour.ApplyText(this.currentAlertLayer, message);
            AlertLayerBehaviour.ApplyActions(this.currentAlertLayer, actions);
        }

        /// <summary>
        /// Besides saving the choice, this changes AudioListener.volume right away: 0.9 when on and
        /// 0 when off. Render only sets the toggle and does not touch the volume.
        /// </summary>
        public void OnSoundToggleChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (soundToggle.isOn)
            {
                soundToggleAnimator.SetTrigger("On");
                storageImpl.SoundEnabled = true;

                AudioListener.volume = 0.9f;
            }
            else
            {
                soundToggleAnimator.SetTrigger("Off");
                storageImpl.SoundEnabled = false;
                AudioListener.volume = 0f;
            }
        }

        public void OnBattleDetailsDigitsToggleChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (digitsToggle.isOn)
            {
                digitsToggleAnimator.SetTrigger("On");
                storageImpl.BattleDetailsDigits = true;
            }
            else
            {
                digitsToggleAnimator.SetTrigger("Off");
                storageImpl.BattleDetailsDigits = false;
            }
        }

        public void OnVibrationToggleChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (vibrationIsOnToggle.isOn)
            {
                vibrationIsOnToggleAnimator.SetTrigger("On");
                storageImpl.VibrationIsOn = true;
            }
            else
            {
                vibrationIsOnToggleAnimator.SetTrigger("Off");
                storageImpl.VibrationIsOn = false;
            }
        }
        
        /// <summary>
        /// Inverted mapping: turning the AR toggle on clears IsDenyCameraUsage, and turning it off
        /// sets it.
        /// </summary>
        public void OnArToogleChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (arToggle.isOn)
            {
                arToggleAnimator.SetTrigger("On");
                storageImpl.IsDenyCameraUsage = false;
            }
            else
            {
                arToggleAnimator.SetTrigger("Off");
                storageImpl.IsDenyCameraUsage = true;
            }
        }

        public IObservable<Unit> AlertApplyReceiver
        {
            get { return onAlertApplySubject; }
        }

        /// <summary>
        /// Destroys the alert before notifying subscribers, so they run after the alert has been
        /// removed.
        /// </summary>
        private void OnInnerAlertApplyClick()
        {
            Destroy(this.currentAlertLayer);
            onAlertApplySubject.OnNext(Unit.Default);
        }
    }
}
