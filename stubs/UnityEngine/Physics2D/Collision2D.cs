// Stand-in for UnityEngine's Collision2D (UnityEngine.Physics2DModule): only what src/ uses.
namespace UnityEngine
{
    public class Collision2D
    {
        internal Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        // The other collider, and its GameObject.
        public Collider2D collider { get; }

        public GameObject gameObject => collider.gameObject;
    }
}
