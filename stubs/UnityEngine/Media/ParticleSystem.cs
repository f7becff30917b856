// Stand-in for UnityEngine's ParticleSystem (part of the engine stand-in, see README): no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
    }
}
