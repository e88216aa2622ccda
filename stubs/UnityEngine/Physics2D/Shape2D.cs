// Stand-in helper for UnityEngine's 2D physics (UnityEngine.Physics2DModule): world-space shapes of the colliders and
// the geometry the queries and the trigger step need. Internal; not part of Unity's API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A circle (Points == null) or a convex polygon with counter-clockwise points, in world space.
    internal sealed class Shape2D
    {
        public Vector2 Center;
        public float Radius;
        public Vector2[] Points;
        public Vector2 Min;
        public Vector2 Max;

        public static Shape2D Circle(Vector2 center, float radius)
        {
            var s = new Shape2D { Center = center, Radius = Math.Abs(radius) };
            s.Min = new Vector2(center.x - s.Radius, center.y - s.Radius);
            s.Max = new Vector2(center.x + s.Radius, center.y + s.Radius);
            return s;
        }

        public static Shape2D Polygon(params Vector2[] points)
        {
            var area = 0f;
            for (var i = 0; i < points.Length; i++)
            {
                var a = points[i];
                var b = points[(i + 1) % points.Length];
                area += a.x * b.y - b.x * a.y;
            }
            if (area < 0f)
            {
                Array.Reverse(points); // a negative scale mirrors the shape
            }
            var s = new Shape2D { Points = points, Min = points[0], Max = points[0] };
            var sum = Vector2.zero;
            foreach (var p in points)
            {
                s.Min = new Vector2(Math.Min(s.Min.x, p.x), Math.Min(s.Min.y, p.y));
                s.Max = new Vector2(Math.Max(s.Max.x, p.x), Math.Max(s.Max.y, p.y));
                sum += p;
            }
            s.Center = sum / points.Length;
            return s;
        }

        public bool AabbOverlaps(Vector2 min, Vector2 max)
        {
            return Min.x <= max.x && Max.x >= min.x && Min.y <= max.y && Max.y >= min.y;
        }

        private Vector2 Normal(int i)
        {
            var e = Points[(i + 1) % Points.Length] - Points[i];
            return new Vector2(e.y, -e.x).normalized; // outward for counter-clockwise points
        }

        public bool Contains(Vector2 p)
        {
            if (Points == null)
            {
                return (p - Center).sqrMagnitude <= Radius * Radius;
            }
            for (var i = 0; i < Points.Length; i++)
            {
                if (Vector2.Dot(p - Points[i], Normal(i)) > 1e-6f)
                {
                    return false;
                }
            }
            return true;
        }

        public Vector2 ClosestPoint(Vector2 p)
        {
            if (Contains(p))
            {
                return p;
            }
            if (Points == null)
            {
                return Center + (p - Center).normalized * Radius;
            }
            var best = Points[0];
            var bestDistance = float.PositiveInfinity;
            for (var i = 0; i < Points.Length; i++)
            {
                var q = ClosestOnSegment(Points[i], Points[(i + 1) % Points.Length], p);
                var d = (q - p).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = q;
                }
            }
            return best;
        }

        private static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            var ab = b - a;
            var len = ab.sqrMagnitude;
            var t = len > 0f ? Math.Clamp(Vector2.Dot(p - a, ab) / len, 0f, 1f) : 0f;
            return a + ab * t;
        }

        // Touching counts as overlapping.
        public bool Overlaps(Shape2D other)
        {
            if (!AabbOverlaps(other.Min, other.Max))
            {
                return false;
            }
            if (Points == null && other.Points == null)
            {
                var r = Radius + other.Radius;
                return (Center - other.Center).sqrMagnitude <= r * r;
            }
            if (Points == null || other.Points == null)
            {
                var circle = Points == null ? this : other;
                var polygon = Points == null ? other : this;
                return (polygon.ClosestPoint(circle.Center) - circle.Center).sqrMagnitude <= circle.Radius * circle.Radius;
            }
            return !HasSeparatingAxis(this, other) && !HasSeparatingAxis(other, this);
        }

        private static bool HasSeparatingAxis(Shape2D a, Shape2D b)
        {
            for (var i = 0; i < a.Points.Length; i++)
            {
                var n = a.Normal(i);
                var limit = Vector2.Dot(a.Points[i], n);
                var nearest = float.PositiveInfinity;
                foreach (var p in b.Points)
                {
                    nearest = Math.Min(nearest, Vector2.Dot(p, n));
                }
                if (nearest > limit + 1e-6f)
                {
                    return true;
                }
            }
            return false;
        }

        // Ray from origin along a unit direction; a ray starting inside hits at distance 0 with the normal against it.
        public bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = -direction;
            if (Contains(origin))
            {
                return true;
            }
            if (direction == Vector2.zero)
            {
                return false;
            }
            if (Points == null)
            {
                return RayCircle(origin, direction, Center, Radius, maxDistance, out distance, out normal);
            }
            // Clip the ray against every edge's half plane.
            var enter = 0f;
            var exit = maxDistance;
            for (var i = 0; i < Points.Length; i++)
            {
                var n = Normal(i);
                var num = Vector2.Dot(Points[i] - origin, n);
                var den = Vector2.Dot(direction, n);
                if (Math.Abs(den) < 1e-9f)
                {
                    if (num < 0f)
                    {
                        return false;
                    }
                    continue;
                }
                var t = num / den;
                if (den < 0f && t > enter)
                {
                    enter = t;
                    normal = n;
                }
                else if (den > 0f && t < exit)
                {
                    exit = t;
                }
                if (enter > exit)
                {
                    return false;
                }
            }
            distance = enter;
            return true;
        }

        private static bool RayCircle(Vector2 origin, Vector2 direction, Vector2 center, float radius, float maxDistance,
            out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = Vector2.zero;
            var m = origin - center;
            var b = Vector2.Dot(m, direction);
            var c = m.sqrMagnitude - radius * radius;
            var disc = b * b - c;
            if (disc < 0f)
            {
                return false;
            }
            var t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            distance = t;
            normal = (origin + direction * t - center).normalized;
            return true;
        }

        // Sweeps a circle along a unit direction: the ray against this shape grown by the radius.
        public bool CircleCast(Vector2 origin, float radius, Vector2 direction, float maxDistance, out float distance,
            out Vector2 normal)
        {
            distance = 0f;
            normal = -direction;
            if (Overlaps(Circle(origin, radius)))
            {
                return true;
            }
            if (direction == Vector2.zero)
            {
                return false;
            }
            if (Points == null)
            {
                return RayCircle(origin, direction, Center, Radius + radius, maxDistance, out distance, out normal);
            }
            var found = false;
            distance = maxDistance;
            for (var i = 0; i < Points.Length; i++)
            {
                if (RayCircle(origin, direction, Points[i], radius, distance, out var t, out var n))
                {
                    found = true;
                    distance = t;
                    normal = n;
                }
                var edgeNormal = Normal(i);
                var a = Points[i] + edgeNormal * radius;
                var b = Points[(i + 1) % Points.Length] + edgeNormal * radius;
                if (RaySegment(origin, direction, a, b, distance, out t))
                {
                    found = true;
                    distance = t;
                    normal = edgeNormal;
                }
            }
            return found;
        }

        private static bool RaySegment(Vector2 origin, Vector2 direction, Vector2 a, Vector2 b, float maxDistance,
            out float distance)
        {
            distance = 0f;
            var e = b - a;
            var den = direction.x * e.y - direction.y * e.x;
            if (Math.Abs(den) < 1e-9f)
            {
                return false;
            }
            var w = a - origin;
            var t = (w.x * e.y - w.y * e.x) / den;
            var u = (w.x * direction.y - w.y * direction.x) / den;
            if (t < 0f || t > maxDistance || u < 0f || u > 1f)
            {
                return false;
            }
            distance = t;
            return true;
        }

        public static void Bounds(List<Shape2D> shapes, out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
            foreach (var s in shapes)
            {
                min = new Vector2(Math.Min(min.x, s.Min.x), Math.Min(min.y, s.Min.y));
                max = new Vector2(Math.Max(max.x, s.Max.x), Math.Max(max.y, s.Max.y));
            }
        }
    }
}
