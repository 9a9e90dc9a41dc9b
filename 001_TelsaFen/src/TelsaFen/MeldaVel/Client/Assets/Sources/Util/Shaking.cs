/*
 * Wobbles an object's local rotation around its starting rotation using Perlin noise. The angles
 * field scales each axis, strength scales the whole motion, and frequency sets how fast the noise
 * is sampled over time.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Util
{
    class Shaking : MonoBehaviour
    {
        Vector2 offset;
        Quaternion originalRotation;
        public float strength = 1f;
        public float frequency = 1f;
        public Vector3 angles = new Vector3(1, 0, 0);

        void Start()
        {
            // A large random offset gives each instance its own stretch of the noise field, so
            // several shakers don't move in step.
            offset = new Vector2(Random.value, Random.value) * 1000000;
            originalRotation = transform.localRotation;
        }

        void Update()
        {
            Vector2 p = offset + new Vector2(0, Time.time * frequency);

            // Perlin output lies roughly in 0..1, and this maps it to about -1..1; for example,
            // 0.75 becomes 0.5.
            float multiplier = Mathf.PerlinNoise(p.x, p.y) * 2 - 1;
            transform.localRotation = originalRotation * 
                                      Quaternion.Euler(angles * multiplier * strength);
        }
    }
}
