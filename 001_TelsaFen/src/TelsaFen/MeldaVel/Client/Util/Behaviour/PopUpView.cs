/*
 * Popup shown by PopUpManager: RenderMessage sets its text, and OnCloseEvent destroys the whole
 * popup object.
 */
namespace TelsaFen.MeldaVel.Client.Util.Behaviour
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PopUpView : MonoBehaviour
    {
        [SerializeField]
        private Text errorText;

        public void RenderMessage(string message)
        {
            this.errorText.text = message;
        }

        public void OnCloseEvent()
        {
            Destroy(this.gameObject) ;
        }
    }
}
