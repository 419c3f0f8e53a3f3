// Stand-in for the engine's colliders: Collider, SphereCollider and BoxCollider as spheres and
// oriented boxes in world space, their Bounds, with the overlap and ray tests that the physics step
// (Physics.cs) uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [NonSerialized] internal readonly int id = Physics.NextId();
        // Colliders this one never touches (Physics.IgnoreCollision); kept on both colliders.
        [NonSerialized] internal readonly HashSet<Collider> ignored = new HashSet<Collider>();
        public bool enabled = true;
        public bool isTrigger;

        // The rigidbody on this object or the nearest one above it.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        // The collider's shape in world space now; a bare Collider has none and touches nothing.
        internal virtual bool GetShape(out Shape shape) { shape = default(Shape); return false; }

        // The world-axis box around the shape.
        public Bounds bounds
        {
            get
            {
                if (!GetShape(out Shape s)) return new Bounds { center = transform.position };
                return new Bounds { center = s.c, extents = new Vector3(s.Extent(Vector3.right), s.Extent(Vector3.up), s.Extent(Vector3.forward)) };
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        // The radius grows with the largest of the object's scales, as the engine's does.
        internal override bool GetShape(out Shape shape)
        {
            Vector3 k = transform.lossyScale;
            float scale = Mathf.Max(Mathf.Abs(k.x), Mathf.Abs(k.y), Mathf.Abs(k.z));
            shape = Shape.Sphere(transform.TransformPoint(center), Mathf.Abs(radius) * scale);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal override bool GetShape(out Shape shape)
        {
            Vector3 k = transform.lossyScale;
            Vector3 half = new Vector3(Mathf.Abs(size.x * k.x), Mathf.Abs(size.y * k.y), Mathf.Abs(size.z * k.z)) * 0.5f;
            shape = Shape.Box(transform.TransformPoint(center), transform.rotation, half);
            return true;
        }
    }

    // A sphere (centre c, radius r) or an oriented box (centre c, unit axes x, y, z, half extents h;
    // r is then the radius of its bounding sphere) in world space.
    internal struct Shape
    {
        public bool box;
        public Vector3 c, x, y, z, h;
        public float r;

        public static Shape Sphere(Vector3 centre, float radius) { return new Shape { c = centre, r = radius }; }
        public static Shape Box(Vector3 centre, Quaternion rotation, Vector3 half)
        {
            return new Shape
            {
                box = true, c = centre, h = half, r = half.magnitude,
                x = rotation * Vector3.right, y = rotation * Vector3.up, z = rotation * Vector3.forward
            };
        }

        Vector3 Axis(int i) { return i == 0 ? x : i == 1 ? y : z; }
        Vector3 ToLocal(Vector3 v) { return new Vector3(Vector3.Dot(v, x), Vector3.Dot(v, y), Vector3.Dot(v, z)); }
        Vector3 ToWorld(Vector3 l) { return c + x * l.x + y * l.y + z * l.z; }
        // Half the shape's length along a unit axis.
        internal float Extent(Vector3 axis)
        {
            if (!box) return r;
            return h.x * Mathf.Abs(Vector3.Dot(x, axis)) + h.y * Mathf.Abs(Vector3.Dot(y, axis)) + h.z * Mathf.Abs(Vector3.Dot(z, axis));
        }
        // The point of the shape (surface or inside) nearest to p.
        public Vector3 Closest(Vector3 p)
        {
            if (!box) return c + Vector3.ClampMagnitude(p - c, r);
            Vector3 l = ToLocal(p - c);
            return ToWorld(new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
        }

        // How deep a and b overlap (negative: how far apart they are, exactly for spheres and a
        // lower bound for boxes), the unit normal pointing from b toward a, and a point of the contact.
        public static float Contact(Shape a, Shape b, out Vector3 normal, out Vector3 point)
        {
            if (!a.box && !b.box)
            {
                Vector3 d = a.c - b.c;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : Vector3.up;
                float depth = a.r + b.r - dist;
                point = b.c + normal * (b.r - depth * 0.5f);
                return depth;
            }
            if (!a.box) return SphereBox(a, b, out normal, out point);
            if (!b.box)
            {
                float depth = SphereBox(b, a, out normal, out point);
                normal = -normal;
                return depth;
            }
            return BoxBox(a, b, out normal, out point);
        }

        // Sphere s against box b; the normal points from the box toward the sphere.
        static float SphereBox(Shape s, Shape b, out Vector3 normal, out Vector3 point)
        {
            Vector3 l = b.ToLocal(s.c - b.c);
            if (Mathf.Abs(l.x) > b.h.x || Mathf.Abs(l.y) > b.h.y || Mathf.Abs(l.z) > b.h.z)
            {
                point = b.Closest(s.c);
                Vector3 d = s.c - point;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : (s.c - b.c).normalized;
                return s.r - dist;
            }
            // The centre is inside: the sphere leaves through the nearest face.
            int face = 0;
            float gap = float.MaxValue;
            for (int i = 0; i < 3; i++)
                if (b.h[i] - Mathf.Abs(l[i]) < gap) { gap = b.h[i] - Mathf.Abs(l[i]); face = i; }
            normal = b.Axis(face) * (l[face] >= 0f ? 1f : -1f);
            point = s.c + normal * gap;
            return s.r + gap;
        }

        // Separating axes: the three face axes of each box and the nine cross products of their
        // edges. The axis of least overlap gives the depth and the normal.
        static float BoxBox(Shape a, Shape b, out Vector3 normal, out Vector3 point)
        {
            Vector3 between = a.c - b.c;
            float depth = float.MaxValue;
            normal = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
                float length = axis.magnitude;
                if (length < 1e-4f) continue;
                axis /= length;
                float along = Vector3.Dot(between, axis);
                float overlap = a.Extent(axis) + b.Extent(axis) - Mathf.Abs(along);
                if (overlap < depth) { depth = overlap; normal = along >= 0f ? axis : -axis; }
            }
            point = a.Closest(b.Closest(a.c));
            return depth;
        }

        // Where a ray from origin along the unit direction first enters the shape, within distance.
        // A ray that starts inside the shape does not hit it.
        public bool Ray(Vector3 origin, Vector3 direction, float distance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (!box)
            {
                Vector3 m = origin - c;
                float b = Vector3.Dot(m, direction), outside = Vector3.Dot(m, m) - r * r;
                if (outside <= 0f || b > 0f) return false;
                float disc = b * b - outside;
                if (disc < 0f) return false;
                t = -b - Mathf.Sqrt(disc);
                if (t > distance) return false;
                normal = (origin + direction * t - c).normalized;
                return true;
            }
            Vector3 o = ToLocal(origin - c), d = ToLocal(direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int face = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (Mathf.Abs(o[i]) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > near) { near = t1; face = i; }
                if (t2 < far) far = t2;
            }
            if (face < 0 || near > far || near < 0f || near > distance) return false;
            t = near;
            normal = Axis(face) * (d[face] > 0f ? -1f : 1f);
            return true;
        }
    }
}
