// Stand-in for UnityEngine's ContactPoint2D (UnityEngine.Physics2DModule): only what src/ uses.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        internal ContactPoint2D(Collider2D collider, Vector2 point)
        {
            this.collider = collider;
            this.point = point;
        }

        // The other collider of the contact.
        public Collider2D collider { get; }

        public Vector2 point { get; }
    }
}
