// Stand-in for Unity's built-in physics (Physics, colliders, Rigidbody, CharacterController, LayerMask): a plain
// replacement for this project's tests (axis-aligned boxes, no collision response), not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }
    public enum RigidbodyInterpolation { None, Interpolate }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        static Collider() => Physics.Hook();
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 WorldSize(Vector3 scale);
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // Builds the box from position, lossy scale and the collider's size only and
                // ignores rotation, so a rotated collider keeps a box aligned with the world axes,
                // while Unity's bounds enclose the rotated shape. Raycast, CheckSphere, Move and
                // the trigger and contact passes all work on these boxes.
                return new Bounds(transform.position + Vector3.Scale(LocalCenter, s), WorldSize(new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
            }
        }
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
        internal static Vector3 Capsule(float radius, float height, Vector3 s)
        {
            float d = 2 * radius * Math.Max(s.x, s.z);
            return new Vector3(d, Math.Max(height * s.y, 2 * radius * s.y), d);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 WorldSize(Vector3 s) { Vector3 v = Vector3.Scale(size, s); return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 WorldSize(Vector3 s) => Vector3.one * (2 * radius * Math.Max(s.x, Math.Max(s.y, s.z)));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 WorldSize(Vector3 s) => Capsule(radius, height, s);
    }

    public class MeshCollider : Collider
    {
        public Vector3 size = Vector3.one; // host-set mesh extent (no meshes here)
        internal override Vector3 LocalCenter => Vector3.zero;
        internal override Vector3 WorldSize(Vector3 s) => Vector3.Scale(size, s);
    }

    public class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f;
        public Vector3 center;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        Vector3 frameMotion;
        int frame = -1;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 WorldSize(Vector3 s) => Capsule(radius, height, s);

        // Moves freely except that a downward move stops on the top of a solid collider under the capsule.
        public void Move(Vector3 motion)
        {
            // Returns nothing, where Unity's Move returns CollisionFlags. Walls and ceilings never
            // block the motion here, and step offset, slope limit and skin width play no part,
            // unlike Unity's controller.
            if (!Live) return;
            Vector3 from = transform.position, to = from + motion;
            bool grounded = false;
            if (motion.y < 0)
            {
                Bounds b = bounds;
                float oldBottom = b.min.y, bottom = oldBottom + motion.y;
                b.center += new Vector3(motion.x, 0, motion.z);
                foreach (Collider c in Physics.Colliders())
                {
                    if (c.isTrigger || c.transform.IsChildOf(transform)) continue;
                    Bounds o = c.bounds;
                    if (o.max.y >= bottom && o.max.y <= oldBottom + 0.01f && b.min.x < o.max.x && b.max.x > o.min.x && b.min.z < o.max.z && b.max.z > o.min.z)
                    { bottom = o.max.y; grounded = true; }
                }
                to.y = from.y + bottom - oldBottom;
            }
            transform.position = to;
            isGrounded = grounded;
            if (frame != Time.frameCount) { frame = Time.frameCount; frameMotion = Vector3.zero; }
            frameMotion += to - from;
            velocity = Time.deltaTime > 0 ? frameMotion / Time.deltaTime : Vector3.zero;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public Vector3 velocity, angularVelocity;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        Vector3 acceleration, velocityChange, angularAcceleration;

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Sets the transform at once, while Unity applies MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) acceleration += force / mass;
            else if (mode == ForceMode.Acceleration) acceleration += force;
            else if (mode == ForceMode.Impulse) velocityChange += force / mass;
            else velocityChange += force;
        }
        /// <summary>
        /// Divides by mass alone, while Unity applies torque through the body's inertia tensor and
        /// also accepts a ForceMode.
        /// </summary>
        public void AddTorque(Vector3 torque) => angularAcceleration += torque / mass;

        internal override void EngineFixedStep(float dt)
        {
            if (!isKinematic)
            {
                velocity += acceleration * dt + velocityChange + (useGravity ? Physics.gravity * dt : Vector3.zero);
                velocity *= Mathf.Clamp01(1f - drag * dt);
                // Angular damping uses a fixed 0.05 per second, Unity's default angularDrag, which
                // this stub offers no way to change.
                angularVelocity = freezeRotation ? Vector3.zero : (angularVelocity + angularAcceleration * dt) * Mathf.Clamp01(1f - 0.05f * dt);
                transform.position += velocity * dt;
                float w = angularVelocity.magnitude;
                if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
            }
            acceleration = velocityChange = angularAcceleration = Vector3.zero;
        }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider c, Vector3 p, Vector3 n, float d) { collider = c; point = p; normal = n; distance = d; }
        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public float distance { get; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public class Collision
    {
        internal Collision(Collider self, Collider other)
        {
            collider = other;
            relativeVelocity = Velocity(other) - Velocity(self);
            float a = Mass(self), b = Mass(other);
            // The impulse is the relative velocity times the pair's reduced mass, or the other
            // side's mass when one side has no dynamic body. Unity reports the impulse its solver
            // applied, so the two values will differ.
            impulse = relativeVelocity * (float.IsInfinity(a) ? b : float.IsInfinity(b) ? a : a * b / (a + b));
        }
        static Rigidbody Dynamic(Collider c) { Rigidbody r = c.attachedRigidbody; return r != null && !r.isKinematic ? r : null; }
        static Vector3 Velocity(Collider c) => Dynamic(c)?.velocity ?? (c as CharacterController)?.velocity ?? Vector3.zero;
        static float Mass(Collider c) => Dynamic(c)?.mass ?? float.PositiveInfinity;
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Vector3 relativeVelocity { get; }
        public Vector3 impulse { get; }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask() { Builtins(); EngineLoop.Resetting += Builtins; }
        static void Builtins()
        {
            Array.Clear(names);
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }
        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static void AddLayer(string name, int index) => names[index] = name;
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static readonly Vector3 earth = new Vector3(0, -9.81f, 0);
        public static Vector3 gravity { get; set; } = earth;
        static readonly HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>(), contacts = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            EngineLoop.FixedStepped += Step;
            EngineLoop.Resetting += () => { gravity = earth; triggers.Clear(); contacts.Clear(); };
        }
        internal static void Hook() { }

        internal static IEnumerable<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.Live);
        static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction q) =>
            Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

        // Colliders that contain the origin are not hit, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0) return false;
            float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
            {
                Bounds b = c.bounds;
                float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-9f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) tOut = float.NegativeInfinity;
                        continue;
                    }
                    float t0 = (lo[i] - o[i]) / dir[i], t1 = (hi[i] - o[i]) / dir[i];
                    if (t0 > t1) (t0, t1) = (t1, t0);
                    if (t0 > tIn) { tIn = t0; axis = i; }
                    tOut = Math.Min(tOut, t1);
                }
                if (axis < 0 || tIn < 0 || tIn > tOut || tIn > maxDistance || (hitInfo.collider != null && tIn >= hitInfo.distance)) continue;
                float[] n = new float[3];
                n[axis] = -Math.Sign(dir[axis]);
                hitInfo = new RaycastHit(c, origin + d * tIn, new Vector3(n[0], n[1], n[2]), tIn);
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Query(layerMask, queryTriggerInteraction).Any(c => c.bounds.SqrDistance(position) <= radius * radius);

        static void Step()
        {
            Collider[] all = Colliders().ToArray();
            Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            var nowTriggers = new HashSet<(Collider, Collider)>();
            var nowContacts = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb) || ra?.detectCollisions == false || rb?.detectCollisions == false
                        || !a.bounds.Intersects(b.bounds)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (ra != null || rb != null || a is CharacterController || b is CharacterController) nowTriggers.Add(key);
                    }
                    else if (ra?.isKinematic == false || rb?.isKinematic == false) nowContacts.Add(key);
                }
            var messages = new List<(Collider, Collider, string)>();
            Changes(triggers, nowTriggers, "OnTrigger", messages);
            Changes(contacts, nowContacts, "OnCollision", messages);
            foreach (var (a, b, message) in messages) { Send(a, b, message); Send(b, a, message); }
        }

        // Exit only for pairs that stopped overlapping; a disabled or destroyed collider sends none, as in Unity.
        static void Changes(HashSet<(Collider, Collider)> before, HashSet<(Collider, Collider)> now, string kind, List<(Collider, Collider, string)> messages)
        {
            foreach (var (a, b) in now) messages.Add((a, b, kind + (before.Contains((a, b)) ? "Stay" : "Enter")));
            foreach (var (a, b) in before) if (!now.Contains((a, b)) && a.Live && b.Live) messages.Add((a, b, kind + "Exit"));
            before.Clear();
            before.UnionWith(now);
        }

        static void Send(Collider self, Collider other, string message)
        {
            if (self == null || other == null) return;
            object arg = message.StartsWith("OnTrigger") ? other : new Collision(self, other);
            self.gameObject.SendEngineMessage(message, arg);
            Rigidbody r = self.attachedRigidbody;
            if (r != null && r.gameObject != self.gameObject) r.gameObject.SendEngineMessage(message, arg);
        }
    }
}
