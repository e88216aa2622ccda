// Stand-in for UnityEngine's ParticleCollisionEvent (UnityEngine.ParticleSystemModule): only what src/ uses.
namespace UnityEngine
{
    // src/ only declares a list of them.
    public struct ParticleCollisionEvent
    {
    }
}
