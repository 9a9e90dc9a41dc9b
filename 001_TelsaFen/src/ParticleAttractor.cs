/*
 * Each frame, pulls a particle system's live particles toward a target transform and writes them
 * back. The pull strength comes from a curve evaluated over each particle's normalized age.
 */
using UnityEngine;

/// <summary>
/// Behaviour for attracting particles.
/// </summary>
public class ParticleAttractor : MonoBehaviour {

  [SerializeField]
  private Transform AttractTo;

  [SerializeField]
  private AnimationCurve intensity;

  [SerializeField]
  new private ParticleSystem particleSystem;

  private void Update() {
    var particles = new ParticleSystem.Particle[particleSystem.particleCount];
    int count = particleSystem.GetParticles(particles);

    for (int current = 0; current < count; current++) {
      // Phase runs from 0 at birth to 1 at death. With 1 s left of a 4 s lifetime, phase is 1 -
      // 0.25 = 0.75. Lerp clamps strength to 0..1, and a strength of 1 snaps the particle onto the
      // target.
      float phase = 1f - (particles[current].remainingLifetime /
          particles[current].startLifetime);
      float strength = intensity.Evaluate(phase);
      particles[current].position = Vector3.Lerp(particles[current].position,
        AttractTo.position, strength);
    }

    particleSystem.SetParticles(particles, count);
  }
} // class ParticleAttractor
