/*
 * Drives an AR overlay's camera, tap and correct buttons, and notice label from scene-assigned
 * references. Start fills the notice text from the message catalog. The other methods switch the
 * camera or show and hide whole button objects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
	public class AugmentedLayerBehaviour : MonoBehaviour
	{
        [SerializeField] private Camera renderingCamera;
        [SerializeField] private Button tapToEnableButton;
        [SerializeField] private Button correctButton;
        [SerializeField] private Text noticeText;

		void Start () {
			// The notice text is set only here, once, so later catalog changes do not reach it.
			var catalog = Util.Messages.UnsafeInstance(null).Catalog;
			noticeText.text = catalog.GetString("Tap To Enable AR");
		}

        public void SetCameraEnabled(bool isEnabled)
        {
            // The camera is written only when its state differs.
            if (renderingCamera.enabled != isEnabled)
            {
                renderingCamera.enabled = isEnabled;
            }
        }

        public void ShowTapButton()
        {
            // Activating the GameObject shows or hides the button together with its children.
            tapToEnableButton.gameObject.SetActive(true);
        }
        public void HideTapButton()
        {
            tapToEnableButton.gameObject.SetActive(false);
        }

        public void ShowCorrectButton()
        {
            correctButton.gameObject.SetActive(true);
        }

        public void HideCorrectButton()
        {
            correctButton.gameObject.SetActive(false);
        }
	}
}
