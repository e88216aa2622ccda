// Stand-in for UnityEngine's Sprite (UnityEngine.CoreModule): only what src/ uses.
namespace UnityEngine
{
    // An asset: the host or the data gives its pixel rect; nothing is drawn.
    public class Sprite : Object
    {
        public Rect rect { get; set; }

        // Pixels per world unit and the pivot (normalised in the rect), set by the host or the data, give the
        // sprite's local bounds (used by SpriteRenderer).
        public float pixelsPerUnit { get; set; } = 100f;

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        internal Bounds bounds
        {
            get
            {
                var size = new Vector2(rect.width, rect.height) / pixelsPerUnit;
                var center = new Vector2((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y);
                return new Bounds(center, size);
            }
        }
    }
}
