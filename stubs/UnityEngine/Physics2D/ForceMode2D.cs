// Stand-in for UnityEngine's ForceMode2D (UnityEngine.Physics2DModule).
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }
}
