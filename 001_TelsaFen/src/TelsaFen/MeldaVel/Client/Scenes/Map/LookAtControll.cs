using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map
{
    /// <summary>
    /// Turns this object about the vertical axis to face the target, so the chest stands upright
    /// facing the camera.
    /// </summary>
    public class LookAtControll : MonoBehaviour
    {
        [SerializeField]
        private Transform target;

        public void CorrectRotation()
        {
            transform.LookAt(target.position);
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        }
    }
}
