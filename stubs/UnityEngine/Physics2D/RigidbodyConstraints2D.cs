// Stand-in for UnityEngine's RigidbodyConstraints2D (UnityEngine.Physics2DModule): only what src/ uses
// (None, FreezeAll; FreezeAll is made of the three freezes Rigidbody2D checks).
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezeAll = FreezePositionX | FreezePositionY | FreezeRotation
    }
}
