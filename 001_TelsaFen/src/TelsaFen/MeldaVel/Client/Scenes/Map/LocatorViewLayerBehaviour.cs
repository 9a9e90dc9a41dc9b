/*
 * Shows the locator overlay. Render turns the layer on and fills the left and right images to the
 * same fraction. RenderFull switches between the shine image and the turn-around hint, and Hide
 * turns the layer off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Map
{
    public class LocatorViewLayerBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject layer;
        [SerializeField] private Image locatorImageRight;
        [SerializeField] private Image locatorImageLeft;
        [SerializeField] private Image turnAroundImage;

        [SerializeField] private GameObject shineImage;
        
        /// <summary>
        /// value is the Image fill fraction, from 0 (empty) to 1 (full), applied to both sides.
        /// </summary>
        public void Render(float value)
        {
            layer.SetActive(true);
            locatorImageLeft.fillAmount = value;
            locatorImageRight.fillAmount = value;
        }

        public void RenderFull(bool isFull)
        {
            shineImage.SetActive(isFull);
            turnAroundImage.gameObject.SetActive(!isFull);
        }

        public void Hide()
        {
            layer.SetActive(false);
        }
    }
}
