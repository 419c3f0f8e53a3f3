// Stand-in for the engine's physics: rigidbodies moved by forces and velocity, the step that finds
// overlapping colliders and sends OnTriggerEnter/Stay/Exit and OnCollisionEnter, layer and pair
// ignoring, and rays and lines. The collider shapes are in Colliders.cs.
//
// Conventions: a contact's normal points from the other collider toward this one (away from the
// other's surface). Collision.relativeVelocity is this body's velocity minus the other's (a collider
// without a rigidbody stands still). Collision.impactForceSum is the impulse this body receives
// when the approach along the normal is stopped: reduced mass times closing speed, along the normal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        [NonSerialized] internal readonly int id = Physics.NextId();
        [NonSerialized] Vector3 linear, angular;
        // What was added since the last step: steady pushes (per second) and instant changes.
        [NonSerialized] Vector3 push, kick, twist, spin;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public bool useGravity = true;
        public bool isKinematic;

        public Vector3 velocity { get { return linear; } set { linear = value; } }
        // Radians per second about a world axis.
        public Vector3 angularVelocity { get { return angular; } set { angular = value; } }
        internal float inverseMass { get { return 1f / Mathf.Max(mass, 1e-7f); } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { Add(force, mode, ref push, ref kick); }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
        // The inertia is taken as the mass about every axis.
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) { Add(torque, mode, ref twist, ref spin); }
        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque)); }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        void Add(Vector3 v, ForceMode mode, ref Vector3 steady, ref Vector3 instant)
        {
            switch (mode)
            {
                case ForceMode.Force: steady += v * inverseMass; break;
                case ForceMode.Acceleration: steady += v; break;
                case ForceMode.Impulse: instant += v * inverseMass; break;
                default: instant += v; break;
            }
        }

        // One fixed step: what was added and gravity change the velocities, drag slows them, and
        // the transform moves and turns by them.
        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                linear += kick + (push + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
                angular += spin + twist * dt;
                linear *= Mathf.Max(0f, 1f - dt * drag);
                angular = Vector3.ClampMagnitude(angular * Mathf.Max(0f, 1f - dt * angularDrag), maxAngularVelocity);
                transform.position += linear * dt;
                float rate = angular.magnitude;
                if (rate > 0f) transform.rotation = Quaternion.AngleAxis(rate * dt * Mathf.Rad2Deg, angular / rate) * transform.rotation;
            }
            push = kick = twist = spin = Vector3.zero;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
        public Vector3 relativeVelocity;
        public Vector3 impactForceSum;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        // As the engine has it: the hit rigidbody's transform, or the collider's where it has none.
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);   // all but layer 2, Ignore Raycast
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        // Bodies that touch stay touching while no further apart than this, so that a body resting
        // against another (pushed out to the surface each step) does not enter again and again.
        const float Skin = 0.05f;

        static int lastId;
        static readonly int[] ignoredLayers = new int[32];   // bit b of [a]: layers a and b ignore each other
        static Dictionary<(int, int), Pair> triggers = new Dictionary<(int, int), Pair>();
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        // A collider as one step or query sees it. Its actor is its rigidbody, or itself without one.
        sealed class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Shape shape;
            public int actor { get { return (object)body != null ? body.id : collider.id; } }
            public bool dynamic { get { return (object)body != null && !body.isKinematic; } }
            public float inverseMass { get { return dynamic ? body.inverseMass : 0f; } }
            public Vector3 velocity { get { return (object)body != null ? body.velocity : Vector3.zero; } }
        }
        sealed class Pair { public Entry a, b; public float depth; public Vector3 normal, point; }   // normal from b toward a

        internal static int NextId() { return ++lastId; }

        // Forgets the layer matrix and who touches whom, for a fresh engine.
        internal static void Reset()
        {
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            triggers.Clear();
            touching.Clear();
        }

        public static void IgnoreLayerCollision(int a, int b) { IgnoreLayerCollision(a, b, true); }
        public static void IgnoreLayerCollision(int a, int b, bool ignore)
        {
            if (a < 0 || a > 31 || b < 0 || b > 31) throw new ArgumentException("Layer numbers must be between 0 and 31");
            if (ignore) { ignoredLayers[a] |= 1 << b; ignoredLayers[b] |= 1 << a; }
            else { ignoredLayers[a] &= ~(1 << b); ignoredLayers[b] &= ~(1 << a); }
        }
        public static void IgnoreCollision(Collider a, Collider b)
        {
            if (a == null || b == null) return;
            a.ignored.RemoveWhere(c => c.destroyed);
            b.ignored.RemoveWhere(c => c.destroyed);
            a.ignored.Add(b);
            b.ignored.Add(a);
        }

        // ---- the step ----
        // One fixed step of the world: called by the runtime after FixedUpdate.
        internal static void Simulate(float dt)
        {
            List<GameObject> scene = Runtime.SceneObjects();
            foreach (GameObject go in scene)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Rigidbody body && !body.destroyed) body.Step(dt);

            Dictionary<(int, int), Pair> nowTriggers = new Dictionary<(int, int), Pair>();
            Dictionary<(int, int), List<Pair>> contacts = new Dictionary<(int, int), List<Pair>>();
            foreach ((Entry a, Entry b) in Candidates(Gather(~0, true)))
            {
                if (ReferenceEquals(a.body, b.body) || Ignores(a.collider, b.collider)) continue;
                if (a.collider.isTrigger || b.collider.isTrigger)
                {
                    if (Shape.Contact(a.shape, b.shape, out _, out _) > 0f)
                        nowTriggers[Key(a.collider.id, b.collider.id)] = a.collider.id < b.collider.id ? new Pair { a = a, b = b } : new Pair { a = b, b = a };
                    continue;
                }
                if (!a.dynamic && !b.dynamic) continue;
                Pair p = a.actor < b.actor ? new Pair { a = a, b = b } : new Pair { a = b, b = a };
                (int, int) key = (p.a.actor, p.b.actor);
                p.depth = Shape.Contact(p.a.shape, p.b.shape, out p.normal, out p.point);
                if (p.depth <= (touching.Contains(key) ? -Skin : 0f)) continue;
                if (!contacts.TryGetValue(key, out List<Pair> list)) contacts[key] = list = new List<Pair>();
                list.Add(p);
            }

            List<(GameObject, string, object)> messages = new List<(GameObject, string, object)>();
            foreach (KeyValuePair<(int, int), Pair> old in triggers)
                if (!nowTriggers.ContainsKey(old.Key)) TriggerMessages(messages, "OnTriggerExit", old.Value);
            foreach (KeyValuePair<(int, int), Pair> now in nowTriggers)
                TriggerMessages(messages, triggers.ContainsKey(now.Key) ? "OnTriggerStay" : "OnTriggerEnter", now.Value);
            triggers = nowTriggers;

            // One collision a pair of bodies, with a contact for each pair of their colliders that
            // touch, deepest first; the deepest separates them.
            foreach (KeyValuePair<(int, int), List<Pair>> group in contacts)
            {
                List<Pair> list = group.Value;
                list.Sort((p, q) => q.depth.CompareTo(p.depth));
                if (!touching.Contains(group.Key))
                {
                    Pair first = list[0];
                    float closing = Vector3.Dot(first.a.velocity - first.b.velocity, first.normal);
                    float impulse = closing < 0f ? -closing / (first.a.inverseMass + first.b.inverseMass) : 0f;
                    CollisionMessages(messages, list, true, impulse);
                    CollisionMessages(messages, list, false, impulse);
                }
                if (list[0].depth > 0f) Separate(list[0]);
            }
            touching = new HashSet<(int, int)>(contacts.Keys);

            foreach ((GameObject go, string name, object arg) in messages)
                if (go != null) Runtime.SendMessage(go, name, arg, false);
        }

        static (int, int) Key(int a, int b) { return a < b ? (a, b) : (b, a); }

        static bool Ignores(Collider a, Collider b)
        {
            return ((ignoredLayers[a.gameObject.layer & 31] >> (b.gameObject.layer & 31)) & 1) != 0 || a.ignored.Contains(b);
        }

        // The enabled colliders on active objects in the mask's layers.
        static List<Entry> Gather(int layerMask, bool bodies)
        {
            List<Entry> list = new List<Entry>();
            foreach (Collider col in Runtime.colliders)
            {
                GameObject go = col.gameObject;
                if (((layerMask >> (go.layer & 31)) & 1) == 0 || !col.enabled || col.destroyed || !go.activeInHierarchy || Runtime.IsAsset(go)) continue;
                if (col.GetShape(out Shape shape))
                    list.Add(new Entry { collider = col, shape = shape, body = bodies ? col.attachedRigidbody : null });
            }
            return list;
        }

        // Pairs whose bounding spheres come within Skin of each other, found by sweeping along x.
        static IEnumerable<(Entry, Entry)> Candidates(List<Entry> entries)
        {
            entries.Sort((p, q) => (p.shape.c.x - p.shape.r).CompareTo(q.shape.c.x - q.shape.r));
            for (int i = 0; i < entries.Count; i++)
            {
                Shape s = entries[i].shape;
                for (int j = i + 1; j < entries.Count && entries[j].shape.c.x - entries[j].shape.r <= s.c.x + s.r + Skin; j++)
                {
                    Shape t = entries[j].shape;
                    float reach = s.r + t.r + Skin;
                    if ((s.c - t.c).sqrMagnitude <= reach * reach) yield return (entries[i], entries[j]);
                }
            }
        }

        // A message goes to the collider's object and to its rigidbody's object when that is another.
        static void Targets(List<(GameObject, string, object)> messages, Entry e, string name, object arg)
        {
            messages.Add((e.collider.gameObject, name, arg));
            if ((object)e.body != null && e.body.gameObject != e.collider.gameObject) messages.Add((e.body.gameObject, name, arg));
        }

        static void TriggerMessages(List<(GameObject, string, object)> messages, string name, Pair p)
        {
            Targets(messages, p.a, name, p.b.collider);
            Targets(messages, p.b, name, p.a.collider);
        }

        static void CollisionMessages(List<(GameObject, string, object)> messages, List<Pair> list, bool sideA, float impulse)
        {
            Entry self = sideA ? list[0].a : list[0].b, other = sideA ? list[0].b : list[0].a;
            ContactPoint[] points = list.Select(p => new ContactPoint
            {
                point = p.point,
                normal = sideA ? p.normal : -p.normal,
                thisCollider = sideA ? p.a.collider : p.b.collider,
                otherCollider = sideA ? p.b.collider : p.a.collider
            }).ToArray();
            Collision collision = new Collision
            {
                collider = other.collider,
                contacts = points,
                relativeVelocity = self.velocity - other.velocity,
                impactForceSum = points[0].normal * impulse
            };
            // To the body's object (or the lone collider's) and to each of this side's touching colliders.
            GameObject actor = (object)self.body != null ? self.body.gameObject : self.collider.gameObject;
            messages.Add((actor, "OnCollisionEnter", collision));
            foreach (GameObject go in points.Select(c => c.thisCollider.gameObject).Distinct())
                if (go != actor) messages.Add((go, "OnCollisionEnter", collision));
        }

        // Pushes the moving bodies apart along the normal, in inverse proportion to their masses, and
        // takes away the velocity with which they approach each other (no bounce).
        static void Separate(Pair p)
        {
            float ia = p.a.inverseMass, ib = p.b.inverseMass, sum = ia + ib;
            if (sum <= 0f) return;
            if (ia > 0f) p.a.body.transform.position += p.normal * (p.depth * ia / sum);
            if (ib > 0f) p.b.body.transform.position -= p.normal * (p.depth * ib / sum);
            float closing = Vector3.Dot(p.a.velocity - p.b.velocity, p.normal);
            if (closing >= 0f) return;
            float j = -closing / sum;
            if (ia > 0f) p.a.body.velocity += p.normal * (j * ia);
            if (ib > 0f) p.b.body.velocity -= p.normal * (j * ib);
        }

        // ---- queries: rays hit every enabled collider in the mask, triggers too ----
        public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, out _, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Raycast(origin, direction, out _, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        // Every collider the ray enters within distance, nearest first; a ray starting inside a
        // collider does not hit it.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-6f) return hits.ToArray();
            Vector3 unit = direction / length;
            foreach (Entry e in Gather(layermask, false))
                if (e.shape.Ray(origin, unit, distance, out float t, out Vector3 normal))
                    hits.Add(new RaycastHit { point = origin + unit * t, normal = normal, distance = t, collider = e.collider });
            hits.Sort((p, q) => p.distance.CompareTo(q.distance));
            return hits.ToArray();
        }
        public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, out _, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask);
        }
    }
}
