// Stand-in for the engine's physics: rigidbodies, colliders, collisions and rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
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
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
        public void AddTorque(Vector3 torque) { }
        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque)); }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }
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
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        // One fixed step of the world: called by the runtime after FixedUpdate.
        internal static void Simulate(float dt) { }

        public static void IgnoreLayerCollision(int a, int b) { IgnoreLayerCollision(a, b, true); }
        public static void IgnoreLayerCollision(int a, int b, bool ignore) { }
        public static void IgnoreCollision(Collider a, Collider b) { }

        public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, out _, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Raycast(origin, direction, out _, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, distance, layerMask);
            hitInfo = default(RaycastHit);
            if (hits.Length == 0) return false;
            hitInfo = hits[0];
            foreach (RaycastHit h in hits) if (h.distance < hitInfo.distance) hitInfo = h;
            return true;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask)
        {
            return new RaycastHit[0];
        }
        public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, out _, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask);
        }
    }
}
