/*
 * Makes a touch effect follow the primary mouse button or touch. The effect is shown on press,
 * moved to the pointer's world x and y on each held frame while keeping its own z, and hidden on
 * release.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    using UnityEngine;

    public class TouchEffectBehaviour : MonoBehaviour
    {
        [SerializeField]
        private GameObject touchEffect;
        
        [SerializeField]
        private Camera camera;

        // Use this for initialization
        private void Start()
        {
        }
	
        // Update is called once per frame
        private void Update()
        {
            // The press, hold and release checks are independent, so on the press frame the effect
            // is both activated and moved.
            bool mouseButtonDown = Input.GetMouseButtonDown(0);


            if(mouseButtonDown)
            {
                touchEffect.SetActive(true);
            }

            if(Input.GetMouseButton(0))
            {
                Vector3 mousePos = this.camera.ScreenToWorldPoint(Input.mousePosition);
                touchEffect.transform.position = new Vector3(mousePos.x, mousePos.y, touchEffect.transform.position.z);
            }

            if(Input.GetMouseButtonUp(0))
            {
                touchEffect.SetActive(false);
            }
        }
    }
}
