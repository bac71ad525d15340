// Stand-in for the engine's ParticleSystem: a component that emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
    }
}
