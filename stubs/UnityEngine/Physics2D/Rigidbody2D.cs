// Stand-in for UnityEngine's Rigidbody2D (UnityEngine.Physics2DModule): only what src/ uses.
// Physics2D.Simulate moves it by its velocity each fixed step; there is no collision response. Mass is taken as 1.
// Linear drag slows it as Box2D's damping does, and a body slower than Unity's sleep tolerance (0.01) comes to rest.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        private Vector2 m_Velocity;
        private Vector2 m_Force;

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        // Degrees per second.
        public float angularVelocity { get; set; }

        public float gravityScale { get; set; } = 1f;

        public float drag { get; set; }

        // A kinematic body still moves by its velocity but ignores forces.
        public bool isKinematic { get; set; }

        public RigidbodyConstraints2D constraints { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_Velocity += force;
            }
            else
            {
                m_Force += force;
            }
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                m_Velocity += m_Force * dt;
                m_Velocity *= 1f / (1f + dt * drag);
            }
            if (m_Velocity.sqrMagnitude < 0.0001f)
            {
                m_Velocity = Vector2.zero;
            }
            m_Force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                m_Velocity.x = 0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                m_Velocity.y = 0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0)
            {
                angularVelocity = 0f;
            }
            if (m_Velocity != Vector2.zero)
            {
                transform.position += (Vector3)(m_Velocity * dt);
            }
            if (angularVelocity != 0f)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, transform.eulerAngles.z + angularVelocity * dt);
            }
        }
    }
}
