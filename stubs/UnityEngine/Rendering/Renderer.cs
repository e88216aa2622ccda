// Stand-in for UnityEngine's Renderer (UnityEngine.CoreModule): only what src/ uses.
namespace UnityEngine
{
    // Nothing is drawn; a renderer keeps what is set on it.
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        // World-space box of what is drawn: a point at the transform for a renderer without a shape.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
}
