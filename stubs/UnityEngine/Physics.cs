// Stand-in for UnityEngine's physics, with no physics engine behind it: box colliders have world
// bounds, rigidbodies move by their velocity (no gravity, nothing pushes back), each fixed step sends
// trigger and collision messages for overlapping boxes, and Physics.Raycast hits the nearest box.
// Wheel colliders take part in nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The axis-aligned box around the rotated, scaled box.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 e = Vector3.Scale(transform.lossyScale, size) * 0.5f;
                Quaternion r = transform.rotation;
                Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), ext * 2f);
            }
        }
    }

    public class WheelCollider : Collider
    {
        public float brakeTorque;
        public float motorTorque;
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        bool kinematic;
        /// <summary>Made kinematic, a body is put to sleep with its velocities set to 0, as in PhysX.</summary>
        public bool isKinematic
        {
            get { return kinematic; }
            set { if (value) { velocity = Vector3.zero; angularVelocity = Vector3.zero; } kinematic = value; }
        }
        public float mass = 1f;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// Sets the position at once, while Unity's MovePosition applies the move during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Velocity changes at once instead of at the next physics step as in Unity; the modes
            // scale as Unity's do, so a Force of 10 on a 2 kg body adds 10 / 2 * 0.02 = 0.1.
            if (!isKinematic) velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? force * Scale(mode) : force / mass * Scale(mode);
        }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            // Force and Impulse torque are divided by mass here, whereas Unity divides torque by
            // the body's inertia tensor.
            if (!isKinematic) angularVelocity += mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? torque * Scale(mode) : torque / mass * Scale(mode);
        }
        static float Scale(ForceMode mode) { return mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { touching.Clear(); }

        static List<Collider> Colliders()
        {
            return Host.LiveObjects(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && !(c is WheelCollider)).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray.origin, ray.direction, out hit, maxDistance); }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, out RaycastHit hit, Mathf.Infinity); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                // Triggers are always skipped, unlike Unity, where raycasts hit triggers by
                // default; each collider is also tested only as its axis-aligned bounds.
                if (c.isTrigger || !c.bounds.IntersectRay(ray, out float d) || d > best) continue;
                best = d;
                found = true;
                // The normal is just the reversed ray direction, not the surface normal that Unity
                // reports.
                hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
            }
            return found;
        }

        /// <summary>One fixed step: move the rigidbodies, then send the overlap messages.</summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Host.LiveObjects(typeof(Rigidbody)).Cast<Rigidbody>())
            {
                if (body.isKinematic) continue;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
                if (body.angularVelocity != Vector3.zero)
                    body.transform.rotation = Quaternion.Euler(body.angularVelocity * (Time.fixedDeltaTime * Mathf.Rad2Deg)) * body.transform.rotation;
            }
            List<Collider> all = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Trigger messages go out even when neither collider has a rigidbody, unlike
                    // Unity, which needs a rigidbody on one of the two.
                    if (!trigger && !Moving(ra) && !Moving(rb)) continue;
                    now.Add((a, b));
                    bool enter = !touching.Contains((a, b));
                    if (trigger)
                    {
                        Deliver(a, "OnTrigger" + (enter ? "Enter" : "Stay"), b);
                        Deliver(b, "OnTrigger" + (enter ? "Enter" : "Stay"), a);
                    }
                    else
                    {
                        Deliver(a, "OnCollision" + (enter ? "Enter" : "Stay"), Contact(a, b));
                        Deliver(b, "OnCollision" + (enter ? "Enter" : "Stay"), Contact(b, a));
                    }
                }
            foreach ((Collider a, Collider b) in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2))
            {
                bool trigger = a.isTrigger || b.isTrigger;
                Deliver(a, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger ? (object)b : Contact(a, b));
                Deliver(b, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger ? (object)a : Contact(b, a));
            }
            touching = now;
        }

        static bool Moving(Rigidbody r) { return r != null && !r.isKinematic; }

        static Collision Contact(Collider self, Collider other)
        {
            Bounds a = self.bounds, b = other.bounds;
            Vector3 point = b.ClosestPoint(a.center);
            Vector3 normal = (a.center - point).normalized;
            Rigidbody ra = self.attachedRigidbody, rb = other.attachedRigidbody;
            Vector3 rel = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero);
            return new Collision
            {
                collider = other,
                relativeVelocity = rel,
                contacts = new[] { new ContactPoint { point = point, normal = normal == Vector3.zero ? Vector3.up : normal, thisCollider = self, otherCollider = other } }
            };
        }

        /// <summary>To the collider's own object, and to its rigidbody's object when that is another.</summary>
        static void Deliver(Collider c, string message, object arg)
        {
            if (!c) return;
            Host.SendToObject(c.gameObject, message, arg);
            Rigidbody body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) Host.SendToObject(body.gameObject, message, arg);
        }
    }
}
