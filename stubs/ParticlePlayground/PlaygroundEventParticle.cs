// Stand-in for Particle Playground's PlaygroundEventParticle, which the client's src/ParticlePlayground/ParticlePlayground.cs names.
namespace ParticlePlayground
{
    public class PlaygroundEventParticle
    {
    }
}
