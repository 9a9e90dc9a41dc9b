/*
 * Keeps a Toggle's visuals in step with its state. When on, it shows the enabled-state objects and
 * hides the disabled ones; when off, it does the reverse. An animator trigger plays to match. Init
 * sets the starting state with the Fast triggers and then listens for value changes, which fire
 * the normal On and Off triggers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.UI.Components
{
    [RequireComponent(typeof(Toggle))]
    public class RichToggle: MonoBehaviour
    {
        [SerializeField] 
        public Transform enabledStateObjects;

        [SerializeField] 
        public Transform disabledStateObjects;

        [SerializeField] 
        public Animator toggleAnimator;

        /// <summary>
        /// Each call adds one more listener to onValueChanged, so calling Init repeatedly makes
        /// PrettyToggle run several times per change.
        /// </summary>
        public void Init(bool shouldBeOn)
        {
            Toggle toggle = GetComponent<Toggle>();
            if (shouldBeOn == true)
            {
                // isOn is set before the listener is added below, so this starting value doesn't
                // fire PrettyToggle's animated On trigger.
                toggle.isOn = true;   
                enabledStateObjects.gameObject.SetActive(true);
                disabledStateObjects.gameObject.SetActive(false);
                toggleAnimator.SetTrigger("FastOn");
            }
            else
            {
                // As in the on branch, the listener is added only afterwards, so only the FastOff
                // trigger plays here.
                toggle.isOn = false;
                enabledStateObjects.gameObject.SetActive(false);
                disabledStateObjects.gameObject.SetActive(true);
                toggleAnimator.SetTrigger("FastOff");
            }
            toggle.onValueChanged.AddListener(PrettyToggle);
        }

        /// <summary>
        /// Runs on every user or code change of the toggle after Init, switching the two object
        /// groups and firing the On or Off trigger.
        /// </summary>
        private void PrettyToggle(bool newValue)
        {
            if (newValue == true)
            {
                enabledStateObjects.gameObject.SetActive(true);
                disabledStateObjects.gameObject.SetActive(false);
                toggleAnimator.SetTrigger("On");
            }
            else
            {
                enabledStateObjects.gameObject.SetActive(false);
                disabledStateObjects.gameObject.SetActive(true);
                toggleAnimator.SetTrigger("Off");
            }
        }
    }
}
