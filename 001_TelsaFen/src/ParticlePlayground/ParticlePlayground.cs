/*
 * Declares the callback signature that receives a single event particle.
 */
using UnityEngine;

namespace ParticlePlayground {
    #region	Event Particle

    public delegate void OnPlaygroundParticle(PlaygroundEventParticle particle);

    #endregion
}
