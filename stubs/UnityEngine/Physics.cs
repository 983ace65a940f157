// A plain stand-in for the Unity engine (no Unity here): no physics world. The host reports what a
// physics engine would: one ground collider that downward rays hit, wheels' contact and rpm, and
// contacts (it sends OnTriggerEnter, OnCollisionEnter... with SendMessage); every other ray hits
// nothing. Bodies keep their settings and each physics step moves a body that is not kinematic by
// its velocity.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        /// <summary>The ground, set by the host: a downward ray that reaches its height (its transform's y) hits it.</summary>
        public static Collider ground;

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance, ~0);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance, ~0);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask,
                                   QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            // The trigger setting q is ignored here, unlike Unity, which uses it to decide whether
            // trigger colliders are hit.
            hit = default;
            direction = direction.normalized;
            if (!ground || direction.y >= 0 || (layerMask & 1 << ground.gameObject.layer) == 0) return false;
            float distance = (ground.transform.position.y - origin.y) / direction.y;
            if (distance < 0 || distance > maxDistance) return false;
            hit = new RaycastHit { collider = ground, point = origin + direction * distance, normal = Vector3.up, distance = distance };
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                // No gravity is added even when useGravity is true, unlike Unity, which
                // accelerates such bodies downward each step.
                if (rb.isKinematic) continue;
                rb.transform.position += rb.velocity * dt;
                float w = rb.angularVelocity.magnitude;
                if (w > 1e-6f) rb.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        Vector3 _angular;
        public Vector3 angularVelocity { get { return _angular; } set { _angular = Vector3.ClampMagnitude(value, maxAngularVelocity); } }
        public float mass { get; set; } = 1;
        public Vector3 centerOfMass { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7;

        static Vector3 Change(Vector3 f, ForceMode mode, float mass) =>
            mode == ForceMode.Force ? f / mass * Time.fixedDeltaTime :
            mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime :
            mode == ForceMode.Impulse ? f / mass : f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode, mass); }
        /// <summary>
        /// The torque is divided by mass rather than by the inertia tensor that Unity uses, and
        /// centerOfMass plays no part.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(transform.rotation * torque, mode, mass); }
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        PhysicMaterial instance;
        // Reading material gives this collider its own copy, named "name (Instance)".
        public PhysicMaterial material
        {
            get
            {
                if (instance == null)
                {
                    var src = sharedMaterial ?? new PhysicMaterial("Default");
                    instance = new PhysicMaterial(src.name + " (Instance)") { dynamicFriction = src.dynamicFriction };
                }
                return instance;
            }
            set { sharedMaterial = value; instance = null; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public struct JointSpring { public float spring, damper; }
    public struct WheelFrictionCurve { public float stiffness; }

    // Keeps its settings; the host reports its contact with the ground and its rpm.
    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; }
        public float mass { get; set; } = 20;
        public float motorTorque { get; set; }
        public float steerAngle { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1 };
        public bool isGrounded { get; set; }
        public float rpm { get; set; }
        /// <summary>
        /// This returns the collider's own transform, while Unity's pose includes the wheel's
        /// suspension travel and spin.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position; quat = transform.rotation; }
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point) { this.point = point; normal = Vector3.up; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>What the physics engine would hand to OnCollisionEnter; the host makes it.</summary>
    public class Collision
    {
        public Collision(Collider other, Vector3 impulse, params ContactPoint[] contacts)
        {
            collider = other; this.impulse = impulse; this.contacts = contacts;
        }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector3 impulse { get; }
        public ContactPoint[] contacts { get; }
    }
}
