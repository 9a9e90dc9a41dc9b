/*
 * Keeps an orthographic camera's size fitted to the screen, recomputing it whenever the resolution
 * differs from the last one seen.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map
{
    public class ScreenSizeBehaviour : MonoBehaviour
    {
        private int screenWidth;
        private int screenHeight;
        private Camera cam;

        public float defFOV = 500;

        void Start()
        {
            cam = GetComponent<Camera>();
            UpdateFOV();
        }

        private void UpdateFOV()
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;

            // In portrait the size is defFOV. Otherwise it is scaled by height over width, for
            // example 500 / 1920 * 1080 = 281.25.
            if (screenHeight > screenWidth)
            {
                cam.orthographicSize = defFOV;
            }
            else
            {
                cam.orthographicSize = defFOV / screenWidth * screenHeight;
            }

        }

        // Update is called once per frame
        void Update()
        {
            if (screenWidth != Screen.width || screenHeight != Screen.height)
            {
                UpdateFOV();
            }
        }
    }
}
