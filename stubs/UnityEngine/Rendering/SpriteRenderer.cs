// Stand-in for UnityEngine's SpriteRenderer (UnityEngine.CoreModule): only what src/ uses.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        private Vector2? drawSize;

        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        // The drawn size in local units: the sprite's size until one is set.
        public Vector2 size
        {
            get => drawSize ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero);
            set => drawSize = value;
        }

        // World-space box of the drawn rectangle (centred on the sprite's pivot offset), through the transform.
        public override Bounds bounds
        {
            get
            {
                var local = sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
                var half = size / 2f;
                Vector2 center = local.center;
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                var z = transform.position.z;
                for (var i = 0; i < 4; i++)
                {
                    var corner = new Vector2(center.x + (i % 2 == 0 ? -half.x : half.x), center.y + (i < 2 ? -half.y : half.y));
                    var world = transform.TransformPoint(corner);
                    minX = Mathf.Min(minX, world.x);
                    minY = Mathf.Min(minY, world.y);
                    maxX = Mathf.Max(maxX, world.x);
                    maxY = Mathf.Max(maxY, world.y);
                }
                return new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, z), new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }
    }
}
