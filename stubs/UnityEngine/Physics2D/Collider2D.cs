// Stand-in for UnityEngine's Collider2D (UnityEngine.Physics2DModule): only what src/ uses.
// Its world-space shapes (from the transform) are what Physics2D queries and the trigger step use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        // The rigidbody on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>(true);

        // World axis-aligned box of the shape; z is the transform's, with no depth.
        public Bounds bounds
        {
            get
            {
                var shapes = Shapes(AllSpace.Min, AllSpace.Max);
                if (shapes.Count == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Shape2D.Bounds(shapes, out var min, out var max);
                var center = (min + max) / 2f;
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), max - min);
            }
        }

        // The contacts of this collider found by the last fixed step (trigger overlaps included, so callers get a point).
        public int GetContacts(List<ContactPoint2D> contacts)
        {
            contacts.Clear();
            contacts.AddRange(Physics2D.ContactsOf(this));
            return contacts.Count;
        }

        internal bool IsLive => this && enabled && gameObject.activeInHierarchy;

        // World shapes of this collider; a collider made of many parts (a tilemap) may give only those near min..max.
        internal List<Shape2D> Shapes(Vector2 min, Vector2 max)
        {
            var shapes = new List<Shape2D>();
            AddShapes(shapes, min, max);
            return shapes;
        }

        internal abstract void AddShapes(List<Shape2D> shapes, Vector2 min, Vector2 max);

        internal Vector2 WorldPoint(Vector2 local) => transform.TransformPoint(new Vector3(local.x, local.y, 0f));

        internal static class AllSpace
        {
            public static readonly Vector2 Min = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
            public static readonly Vector2 Max = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        }
    }
}
