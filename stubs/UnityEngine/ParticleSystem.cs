// Stand-in for the Unity engine: ParticleSystem (draws nothing, so no particle is ever alive).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float rate = 10f;
        public int particleCount => 0;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public float rate { get => system.rate; set => system.rate = value; }
        }
    }
}
