// Stand-in for UnityEngine's BoxCollider2D (UnityEngine.Physics2DModule): a box of size around offset, placed by the
// transform's position, rotation and scale. src/ only names Collider2D; this is the box shape the scenes use.
using System.Collections.Generic;

namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override void AddShapes(List<Shape2D> shapes, Vector2 min, Vector2 max)
        {
            var h = size / 2f;
            shapes.Add(Shape2D.Polygon(
                WorldPoint(offset + new Vector2(-h.x, -h.y)),
                WorldPoint(offset + new Vector2(h.x, -h.y)),
                WorldPoint(offset + new Vector2(h.x, h.y)),
                WorldPoint(offset + new Vector2(-h.x, h.y))));
        }
    }
}
