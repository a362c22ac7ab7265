// Stand-in for the Unity engine's physics: Rigidbody integration in the fixed step (no collision
// response), colliders with world bounds, ray and sphere casts against those bounds, Collision data for the
// contacts the host raises, and the Mesh whose bounds a MeshCollider uses.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// This stub never reads interpolation, unlike Unity, which then smooths the Transform
        /// between physics steps.
        /// </summary>
        public RigidbodyInterpolation interpolation;
        Vector3 deltaV, deltaW;
        Vector3? movePosition;

        /// <summary>The velocity change is applied at the next physics step.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => deltaV += Change(force, mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => deltaW += Change(torque, mode);

        Vector3 Change(Vector3 f, ForceMode mode) => mode switch
        {
            ForceMode.Force => f * (Time.fixedDeltaTime / mass),
            ForceMode.Acceleration => f * Time.fixedDeltaTime,
            ForceMode.Impulse => f / mass,
            _ => f
        };

        /// <summary>Moves the body there at the next physics step.</summary>
        public void MovePosition(Vector3 position) => movePosition = position;

        internal void Step(float dt)
        {
            if (movePosition.HasValue) transform.position = movePosition.Value;
            movePosition = null;
            var dv = deltaV;
            var dw = deltaW;
            deltaV = deltaW = Vector3.zero;
            if (isKinematic) return;
            velocity += dv;
            // No drag and no angular velocity cap are applied here, so a spin persists until
            // torque changes it, unlike Unity, whose rigidbodies default to an angular drag of
            // 0.05 and a maximum angular velocity of 7 radians per second.
            angularVelocity += dw;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity = Freeze(velocity, (int)constraints >> 1);
            angularVelocity = Freeze(angularVelocity, (int)constraints >> 4);
            transform.position += velocity * dt;
            if (angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
        }

        static Vector3 Freeze(Vector3 v, int bits) =>
            new Vector3((bits & 1) != 0 ? 0 : v.x, (bits & 2) != 0 ? 0 : v.y, (bits & 4) != 0 ? 0 : v.z);
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>(true);

        internal abstract Bounds LocalBounds { get; }

        /// <summary>The world box around the collider's local bounds; empty when disabled or inactive.</summary>
        public Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return default;
                var local = LocalBounds;
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    b.Encapsulate(transform.TransformPoint(corner));
                }
                return b;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * (2 * radius));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis of the height: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;

        internal override Bounds LocalBounds
        {
            get
            {
                float d = 2 * radius, h = Math.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        /// <summary>
        /// With no sharedMesh the bounds are an empty box at the object's position, which sphere
        /// casts can still hit in this stub, whereas Unity's MeshCollider without a mesh collides
        /// with nothing.
        /// </summary>
        internal override Bounds LocalBounds => sharedMesh == null ? default : sharedMesh.bounds;
    }

    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => dir;
            set => dir = value.normalized;
        }

    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.transform;
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    /// <summary>A contact as seen from one side: the other side's collider and body.</summary>
    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly int[] ignored = new int[32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignored[layer1] |= 1 << layer2;
                ignored[layer2] |= 1 << layer1;
            }
            else
            {
                ignored[layer1] &= ~(1 << layer2);
                ignored[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignored[layer1] & (1 << layer2)) != 0;

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            Array.Clear(ignored);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(new Ray(origin, direction), 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// The nearest enabled collider whose world bounds (grown by the radius) the ray enters within maxDistance;
        /// colliders the cast starts inside are not hit.
        /// </summary>
        static bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hit = default;
            bool triggers = query != QueryTriggerInteraction.Ignore;
            float best = maxDistance;
            foreach (var c in Runtime.colliders)
            {
                if (c.destroyed || c.IsAsset || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                // Casts test the collider's axis-aligned world box, not its shape, so spheres,
                // capsules, rotated boxes and meshes are hit where their boxes are and the normal
                // is a box face axis, unlike Unity, which uses the real shape.
                var b = c.bounds;
                // Growing the box by the radius keeps square corners, so sphere casts here can hit
                // near box corners where Unity's swept sphere would miss.
                b.extents += Vector3.one * radius;
                if (!Enter(ray, b, out float t, out var normal) || t > best) continue;
                best = t;
                var center = ray.origin + ray.direction * t;
                hit = new RaycastHit { distance = t, normal = normal, collider = c, point = radius > 0 ? Clamp(center, c.bounds) : center };
            }
            return hit.collider != null;
        }

        static bool Enter(Ray ray, Bounds b, out float t, out Vector3 normal)
        {
            t = 0;
            normal = Vector3.zero;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis), lo = Axis(b.min, axis), hi = Axis(b.max, axis);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    if (axis == 0) normal.x = -Math.Sign(d);
                    else if (axis == 1) normal.y = -Math.Sign(d);
                    else normal.z = -Math.Sign(d);
                }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            t = near;
            return near >= 0;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        static Vector3 Clamp(Vector3 p, Bounds b) =>
            new Vector3(Math.Clamp(p.x, b.min.x, b.max.x), Math.Clamp(p.y, b.min.y, b.max.y), Math.Clamp(p.z, b.min.z, b.max.z));

        /// <summary>
        /// Delivers OnTriggerEnter (either side a trigger) or OnCollisionEnter to both sides' objects and their
        /// bodies' objects, unless a collider is off or their layers ignore each other.
        /// </summary>
        internal static void Contact(Collider a, Collider b, Vector3 relativeVelocity)
        {
            foreach (var c in new[] { a, b })
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) return;
            if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) return;
            // This stub sends trigger and collision messages even when neither side has a
            // Rigidbody, unlike Unity, which raises them only when at least one side has one.
            bool trigger = a.isTrigger || b.isTrigger;
            // Only one contact point is made, a's box center clamped into b's box, unlike Unity,
            // which reports the shapes' real contact points.
            var point = Clamp(a.bounds.center, b.bounds);
            Deliver(a, b, trigger, relativeVelocity, point);
            Deliver(b, a, trigger, -relativeVelocity, point);
        }

        static void Deliver(Collider self, Collider other, bool trigger, Vector3 relativeVelocity, Vector3 point)
        {
            object arg = other;
            if (!trigger)
            {
                var normal = (self.bounds.center - point).normalized;
                arg = new Collision
                {
                    collider = other,
                    rigidbody = other.attachedRigidbody,
                    relativeVelocity = relativeVelocity,
                    contacts = new[] { new ContactPoint { point = point, normal = normal } }
                };
            }
            var body = self.attachedRigidbody;
            var targets = body != null && body.gameObject != self.gameObject ? new[] { self.gameObject, body.gameObject } : new[] { self.gameObject };
            foreach (var go in targets)
            foreach (var c in go.components.ToArray())
                if (c is Behaviour && !c.destroyed && go.activeInHierarchy) Runtime.Send(c, trigger ? "OnTriggerEnter" : "OnCollisionEnter", arg);
        }
    }
}
