// Stand-in for UnityEngine's CircleCollider2D (UnityEngine.Physics2DModule): only what src/ uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        // The radius grows with the larger of the transform's x / y scale.
        internal override void AddShapes(List<Shape2D> shapes, Vector2 min, Vector2 max)
        {
            var scale = transform.lossyScale;
            shapes.Add(Shape2D.Circle(WorldPoint(offset), radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y))));
        }
    }
}
