// Stand-in for the Unity engine's physics: rigidbodies moved by forces each fixed step, sphere
// colliders, sphere casts and collision-enter messages. Plain: spheres only, no gravity, no spin.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public float maxAngularVelocity = 7;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        Vector3 Change(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return force * Time.step / mass;
                case ForceMode.Acceleration: return force * Time.step;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += Change(force, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        /// <summary>
        /// Torque changes angular velocity by the same rule as force, through mass alone, where
        /// Unity scales it by the body's inertia tensor.
        /// </summary>
        void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += Change(torque, mode);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// Carries only the other collider and the impulse; Unity's Collision also gives contacts,
    /// relativeVelocity and the rigidbody.
    /// </summary>
    public class Collision
    {
        public Collider collider;
        public Vector3 impulse;

        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        static HashSet<Tuple<SphereCollider, SphereCollider>> contacts = new HashSet<Tuple<SphereCollider, SphereCollider>>();

        static List<SphereCollider> Colliders()
        {
            return Object.FindObjectsOfType<SphereCollider>().Where(c => c.enabled).ToList();
        }

        // The nearest sphere on the mask's layers that the swept sphere meets within maxDistance;
        // one it already overlaps at the start is not hit.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            Vector3 dir = direction.normalized;
            foreach (SphereCollider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 toCenter = c.transform.position - origin;
                float along = Vector3.Dot(toCenter, dir);
                float reach = radius + c.radius;
                float disc = reach * reach - (toCenter.sqrMagnitude - along * along);
                if (disc < 0) continue;
                float distance = along - (float)Math.Sqrt(disc);
                if (distance < 0 || distance > maxDistance || distance >= nearest) continue;
                nearest = distance;
                hitInfo.collider = c;
                hitInfo.point = c.transform.position + (origin + dir * distance - c.transform.position).normalized * c.radius;
            }
            return hitInfo.collider != null;
        }

        // One fixed step: drag and motion, then OnCollisionEnter to both sides of each pair of
        // spheres, one at least with a Rigidbody, that began to touch; the approach along the
        // normal is stopped and its momentum is the impulse.
        internal static void Simulate()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.velocity *= Mathf.Clamp(1 - body.drag * Time.step, 0, 1);
                body.transform.position += body.velocity * Time.step;
            }
            var touching = new HashSet<Tuple<SphereCollider, SphereCollider>>();
            List<SphereCollider> all = Colliders();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    SphereCollider a = all[i], b = all[j];
                    Rigidbody ra = a.GetComponent<Rigidbody>(), rb = b.GetComponent<Rigidbody>();
                    Vector3 d = b.transform.position - a.transform.position;
                    var pair = Tuple.Create(a, b);
                    if ((!ra && !rb) || d.magnitude >= a.radius + b.radius) continue;
                    touching.Add(pair);
                    if (contacts.Contains(pair)) continue;
                    Vector3 n = d.normalized;
                    float approach = Math.Max(0, Vector3.Dot((ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero), n));
                    float mass = !ra ? rb.mass : !rb ? ra.mass : ra.mass * rb.mass / (ra.mass + rb.mass);
                    Vector3 impulse = n * approach * mass;
                    if (ra) ra.velocity -= impulse / ra.mass;
                    if (rb) rb.velocity += impulse / rb.mass;
                    Host.Send(a.gameObject, "OnCollisionEnter", new Collision { collider = b, impulse = impulse });
                    Host.Send(b.gameObject, "OnCollisionEnter", new Collision { collider = a, impulse = impulse });
                }
            }
            contacts = touching;
        }
    }
}
