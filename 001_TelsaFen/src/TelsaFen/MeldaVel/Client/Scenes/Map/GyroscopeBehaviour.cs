using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map
{
    /// <summary>
    /// Turns the device gyroscope on while the AR view is shown.
    /// </summary>
    public class GyroscopeBehaviour : MonoBehaviour
    {
        public void EnableGyro()
        {
            Input.gyro.enabled = true;
        }

        public void DisableGyro()
        {
            Input.gyro.enabled = false;
        }
    }
}
