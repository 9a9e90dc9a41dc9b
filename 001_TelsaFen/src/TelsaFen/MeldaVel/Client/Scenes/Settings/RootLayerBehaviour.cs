/*
 * Shows and edits a set of boolean flags in StorageImpl: empty AI, forced guest, three environment
 * flags and tutorial completion. Render copies each stored flag into its toggle and animator, and
 * each value-changed handler writes its toggle's state back to storage. ClearPlayerPrefs clears
 * storage and re-renders so the toggles match the cleared values. OnClearBundles clears the
 * downloaded bundles and copies the included ones back. The back button only emits on
 * BackReceiver, and the caller decides what to do with it.
 */
using System;
using TelsaFen.MeldaVel.Client.Assets.Sources;

using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using TelsaFen.MeldaVel.Client.Settings;

using UniRx;
using UniRx.Triggers;

namespace TelsaFen.MeldaVel.Client.Scenes.Settings
{
    public class RootLayerBehaviour : MonoBehaviour

    {
        /// <summary>
        /// Animator trigger names. On and Off are used by the change handlers, and FastOn and
        /// FastOff by Render.
        /// </summary>
        private const string On = "On";
        private const string Off = "Off";
        private const string FastOn = "FastOn";
        private const string FastOff = "FastOff";

        [SerializeField] private Toggle emptyAiToggle;

        [SerializeField] private Animator emptyAiToggleAnimator;

        [SerializeField] private Toggle forceGuestToggle;

        [SerializeField] private Animator forceGuestToggleAnimator;

        [SerializeField] private Toggle localEnvToggle;

        [SerializeField] private Animator localEnvToggleAnimator;

        [SerializeField] private Toggle ptrEnvToggle;

        [SerializeField] private Animator ptrEnvToggleAnimator;

        [SerializeField] private Toggle eu1EnvToggle;

        [SerializeField] private Animator eu1EnvToggleAnimator;

        [SerializeField] private Toggle completeTutorialToggle;

        [SerializeField] private Animator completeTutorialToggleAnimator;

        /// <summary>
        /// Exposed as BackReceiver. It emits once for each call to OnInnerBackButtonClick.
        /// </summary>
        private readonly ISubject<Unit> onBackSubject = new Subject<Unit>();

        // Start is called before the first frame update
        void Start()
        {
            // Runs once, so the toggles match storage when the screen first appears.
            Render();
        }

        /// <summary>
        /// Reads every flag again from StorageImpl each time it is called, so it also works after
        /// storage changes, as in ClearPlayerPrefs. Each toggle gets its isOn value, is made
        /// active, and is sent the matching FastOn or FastOff trigger.
        /// </summary>
        public void Render()
        {
            var storageImpl = StorageImpl.Instance;
            if (storageImpl.EmptyAiEnabled)
            {
                emptyAiToggle.isOn = true;
                emptyAiToggle.gameObject.SetActive(true);
                emptyAiToggleAnimator.SetTrigger(FastOn);
            }
            else
            {
                emptyAiToggle.isOn = false;
                emptyAiToggle.gameObject.SetActive(true);
                emptyAiToggleAnimator.SetTrigger(FastOff);
            }

            if (storageImpl.ForceGuest)
            {
                forceGuestToggle.isOn = true;
                forceGuestToggle.gameObject.SetActive(true);
                forceGuestToggleAnimator.SetTrigger(FastOn);
            }
            else
            {
                forceGuestToggle.isOn = false;
                forceGuestToggle.gameObject.SetActive(true);
                forceGuestToggleAnimator.SetTrigger(FastOff);
            }

            // The three environment flags are read and written independently. Nothing in this
            // class turns one off when another is turned on, so more than one can be true at once.
            if (storageImpl.LocalEnv)
            {
                localEnvToggle.isOn = true;
                localEnvToggle.gameObject.SetActive(true);
                localEnvToggleAnimator.SetTrigger(FastOn);
            }
            else
            {
                localEnvToggle.isOn = false;
                localEnvToggle.gameObject.SetActive(true);
                localEnvToggleAnimator.SetTrigger(FastOff);
            }

            if (storageImpl.PtrEnv)
            {
                ptrEnvToggle.isOn = true;
                ptrEnvToggle.gameObject.SetActive(true);
                ptrEnvToggleAnimator.SetTrigger(FastOn);
            }
            else
            {
                ptrEnvToggle.isOn = false;
                ptrEnvToggle.gameObject.SetActive(true);
                ptrEnvToggleAnimator.SetTrigger(FastOff);
            }

            if (storageImpl.Eu1Env)
            {
                eu1EnvToggle.isOn = true;
                eu1EnvToggle.gameObject.SetActive(true);
                eu1EnvToggleAnimator.SetTrigger(FastOn);
            }
            else
            {
                eu1EnvToggle.isOn = false;
                eu1EnvToggle.gameObject.SetActive(true);
                eu1EnvToggleAnimator.SetTrigger(FastOff);
            }
            
            if (storageImpl.TutorialComplete)
            {
                completeTutorialToggle.isOn = true;
                completeTutorialToggle.gameObject.SetActive(true);
                completeTutorialToggleAnimator.SetTrigger(FastOn);
            }
            else
            {
                completeTutorialToggle.isOn = false;
                completeTutorialToggle.gameObject.SetActive(true);
                completeTutorialToggleAnimator.SetTrigger(FastOff);
            }
        }

        /// <summary>
        /// Each handler plays the On or Off trigger for its toggle and saves the toggle's current
        /// isOn value to its own StorageImpl flag. This one handles EmptyAiEnabled.
        /// </summary>
        public void OnEmptyAiToggleValueChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (emptyAiToggle.isOn)
            {
                emptyAiToggleAnimator.SetTrigger(On);
                storageImpl.EmptyAiEnabled = true;
            }
            else
            {
                emptyAiToggleAnimator.SetTrigger(Off);
                storageImpl.EmptyAiEnabled = false;
            }
        }

        public void OnForceGuestValueChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (forceGuestToggle.isOn)
            {
                forceGuestToggleAnimator.SetTrigger(On);
                storageImpl.ForceGuest = true;
            }
            else
            {
                forceGuestToggleAnimator.SetTrigger(Off);
                storageImpl.ForceGuest = false;
            }
        }

        public void OnLocalEnvValueChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (localEnvToggle.isOn)
            {
                localEnvToggleAnimator.SetTrigger(On);
                storageImpl.LocalEnv = true;
            }
            else
            {
                localEnvToggleAnimator.SetTrigger(Off);
                storageImpl.LocalEnv = false;
            }
        }

        /// <summary>
        /// Writes PtrEnv from ptrEnvToggle.
        /// </summary>
        public void OnPrtEnvValueChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (ptrEnvToggle.isOn)
            {
                ptrEnvToggleAnimator.SetTrigger(On);
                storageImpl.PtrEnv = true;
            }
            else
            {
                ptrEnvToggleAnimator.SetTrigger(Off);
                storageImpl.PtrEnv = false;
            }
        }

        public void OnEu1EnvValueChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (eu1EnvToggle.isOn)
            {
                eu1EnvToggleAnimator.SetTrigger(On);
                storageImpl.Eu1Env = true;
            }
            else
            {
                eu1EnvToggleAnimator.SetTrigger(Off);
                storageImpl.Eu1Env = false;
            }
        }

        /// <summary>
        /// Saving the toggle state sets TutorialComplete directly, in either direction.
        /// </summary>
        public void OnCompleteTutorialValueChanged()
        {
            var storageImpl = StorageImpl.Instance;
            if (completeTutorialToggle.isOn)
            {
                completeTutorialToggleAnimator.SetTrigger(On);
                storageImpl.TutorialComplete = true;
            }
            else
            {
                completeTutorialToggleAnimator.SetTrigger(Off);
                storageImpl.TutorialComplete = false;
            }
        }

        /// <summary>
        /// Render must come after Clear so the toggles show whatever the flags read once storage is
        /// cleared.
        /// </summary>
        public void ClearPlayerPrefs()
        {
            StorageImpl.Instance.Clear();
            this.Render();
        }

        public void OnInnerBackButtonClick()
        {
            // Only emits a signal; whoever subscribes to BackReceiver decides what happens next.
            this.onBackSubject.OnNext(Unit.Default);
        }

        public IObservable<Unit> BackReceiver
        {
            get { return this.onBackSubject; }
        }

        public void OnClearBundles()
        {
            // Clearing comes first, so the copy of the included bundles is not then removed by the
            // clear.
            BundleDownloader.ClearBundles();
            BundleDownloader.CopyIncludedBundles();
        }
    }
}
