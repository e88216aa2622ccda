// Stand-in for UnityEngine's RaycastHit2D (UnityEngine.Physics2DModule): only what src/ uses.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private Collider2D m_Collider;
        private Vector2 m_Point;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            Distance = distance;
        }

        internal float Distance { get; }

        public Collider2D collider => m_Collider;

        public Vector2 point => m_Point;

        /// <summary>
        /// Always the collider's transform; Unity gives the attached Rigidbody2D's transform when
        /// there is one.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }
}
