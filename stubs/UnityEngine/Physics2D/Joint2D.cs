// Stand-in for UnityEngine's Joint2D (UnityEngine.Physics2DModule): src/ only names it (OnJointBreak2D's parameter).
// Joints never break here.
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
    }
}
