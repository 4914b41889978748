// Stand-in for Unity's physics, plain: Rigidbody integration (gravity, drag, forces in the four ForceModes,
// velocity, angular velocity), SphereCollider-on-body against BoxCollider contacts with OnCollisionEnter and
// a bounce by the box's bounciness, and Physics.Raycast against BoxColliders. Written from Unity's documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates a small part of Unity's physics: each step integrates non-kinematic bodies, pushes
    /// their own sphere colliders out of box colliders and bounces them, and raycasts test only box
    /// colliders.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;

        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        PhysicMaterial m_Material;

        /// <summary>
        /// The getter returns the stored material, or null if none was set, while Unity's
        /// Collider.material getter clones a shared material for this collider.
        /// </summary>
        public PhysicMaterial material { get { return m_Material; } set { m_Material = value; } }

        internal float Bounciness { get { return m_Material == null ? 0f : m_Material.bounciness; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    /// <summary>A box collider's world placement, taken once per physics step (rotation and scale of the whole hierarchy).</summary>
    internal struct BoxShape
    {
        internal BoxCollider box;
        Vector3 pos;
        Quaternion rot;
        Quaternion inv;
        Vector3 scale;
        Vector3 half;

        internal BoxShape(BoxCollider box)
        {
            this.box = box;
            Transform t = box.transform;
            pos = t.position;
            rot = t.rotation;
            inv = Quaternion.Inverse(rot);
            scale = t.lossyScale;
            half = box.size * 0.5f;
        }

        Vector3 ToLocal(Vector3 p)
        {
            Vector3 v = inv * (p - pos);
            return new Vector3(Div(v.x, scale.x), Div(v.y, scale.y), Div(v.z, scale.z)) - box.center;
        }

        Vector3 ToWorld(Vector3 l) { return pos + rot * Vector3.Scale(scale, l + box.center); }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>Closest point of the box to p (world), and whether p is inside (then the normal of the nearest face).</summary>
        internal Vector3 ClosestPoint(Vector3 p, out bool inside, out Vector3 insideNormal)
        {
            Vector3 local = ToLocal(p);
            Vector3 h = half;
            Vector3 c = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            inside = c == local;
            insideNormal = Vector3.zero;
            if (inside)
            {
                // push out through the nearest face, measured in world units
                float dx = (h.x - Math.Abs(local.x)) * Math.Abs(scale.x);
                float dy = (h.y - Math.Abs(local.y)) * Math.Abs(scale.y);
                float dz = (h.z - Math.Abs(local.z)) * Math.Abs(scale.z);
                Vector3 axis;
                if (dx <= dy && dx <= dz) { c.x = local.x >= 0 ? h.x : -h.x; axis = new Vector3(local.x >= 0 ? 1 : -1, 0, 0); }
                else if (dy <= dz) { c.y = local.y >= 0 ? h.y : -h.y; axis = new Vector3(0, local.y >= 0 ? 1 : -1, 0); }
                else { c.z = local.z >= 0 ? h.z : -h.z; axis = new Vector3(0, 0, local.z >= 0 ? 1 : -1); }
                insideNormal = (rot * axis).normalized;
            }
            return ToWorld(c);
        }

        /// <summary>Ray against the box in its local space (slab test); distance in world units.</summary>
        internal bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 o = ToLocal(ray.origin);
            Vector3 d = ToLocal(ray.origin + ray.direction) - o;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { half.x, half.y, half.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-12f)
                {
                    if (oo[i] < -hh[i] || oo[i] > hh[i]) return false;
                    continue;
                }
                float t1 = (-hh[i] - oo[i]) / dd[i];
                float t2 = (hh[i] - oo[i]) / dd[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMax < 0) return false;
            // A ray that starts inside a box hits it here at distance 0, since tMin is negative
            // and t becomes 0, while Unity's raycasts do not detect a collider that the origin is
            // inside.
            float t = tMin >= 0 ? tMin : 0f;
            hit.point = ToWorld(o + d * t);
            hit.distance = (hit.point - ray.origin).magnitude;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public float maxAngularVelocity = 7f;
        [NonSerialized] internal Vector3 pendingVelocity;
        [NonSerialized] internal Vector3 pendingAngular;

        /// <summary>
        /// This is read-only here, while Unity's Rigidbody.position can also be set.
        /// </summary>
        public Vector3 position { get { return transform.position; } }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            pendingVelocity += Change(new Vector3(x, y, z), mode);
        }

        /// <summary>Inertia is taken as the mass (a unit inertia tensor scaled by mass).</summary>
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            pendingAngular += Change(new Vector3(x, y, z), mode);
        }

        // velocity change this force makes over one physics step
        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: return f * dt / mass;
                case ForceMode.Acceleration: return f * dt;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }
    }

    /// <summary>
    /// This holds only the collider that was hit, while Unity's Collision also carries contact
    /// points, relative velocity and the rigidbody.
    /// </summary>
    public class Collision
    {
        public Collider collider;

        public GameObject gameObject { get { return collider.gameObject; } }
    }

    /// <summary>
    /// Only point and distance are filled here, while Unity's RaycastHit also gives the normal and
    /// the collider that was hit.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float BounceThreshold = 2f;

        static HashSet<(SphereCollider, BoxCollider)> touching = new HashSet<(SphereCollider, BoxCollider)>(PairComparer.Instance);

        internal static void ResetState() { touching.Clear(); }

        /// <summary>The nearest BoxCollider hit along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (BoxShape box in ActiveBoxes())
            {
                RaycastHit h;
                if (box.Raycast(ray, out h) && (!any || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    any = true;
                }
            }
            return any;
        }

        static List<BoxShape> ActiveBoxes()
        {
            List<BoxShape> list = new List<BoxShape>();
            foreach (BoxCollider box in Host.boxes)
                if (!box.destroyed && box.gameObject.activeInHierarchy) list.Add(new BoxShape(box));
            return list;
        }

        /// <summary>One physics step: integrate every non-kinematic body, resolve sphere-box contacts, then
        /// send OnCollisionEnter for the contacts that began. Each body moves in world space on its own (as a
        /// ragdoll's bones do): new poses are worked out for all bodies first and written parents first, so
        /// moving a body never drags the bodies under it.</summary>
        internal static void Step(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Rigidbody rb in Host.bodies)
            {
                if (rb.destroyed) continue;
                if (rb.isKinematic)
                {
                    rb.pendingVelocity = Vector3.zero;
                    rb.pendingAngular = Vector3.zero;
                    continue;
                }
                if (rb.gameObject.activeInHierarchy) bodies.Add(rb);
            }
            Dictionary<Rigidbody, int> depth = new Dictionary<Rigidbody, int>();
            foreach (Rigidbody rb in bodies) depth[rb] = Depth(rb.transform);
            bodies.Sort((a, b) => depth[a].CompareTo(depth[b]));

            Vector3[] positions = new Vector3[bodies.Count];
            Quaternion[] rotations = new Quaternion[bodies.Count];
            Vector3[] approach = new Vector3[bodies.Count];
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody rb = bodies[i];
                approach[i] = rb.velocity;
                rb.velocity += rb.pendingVelocity;
                rb.angularVelocity += rb.pendingAngular;
                rb.pendingVelocity = Vector3.zero;
                rb.pendingAngular = Vector3.zero;
                // Gravity acts on every non-kinematic body, because this stub has no useGravity
                // switch like the one on Unity's Rigidbody.
                rb.velocity += gravity * dt;
                rb.velocity *= 1f / (1f + rb.drag * dt);
                rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
                float w = rb.angularVelocity.magnitude;
                if (w > rb.maxAngularVelocity) { rb.angularVelocity *= rb.maxAngularVelocity / w; w = rb.maxAngularVelocity; }
                positions[i] = rb.transform.position + rb.velocity * dt;
                rotations[i] = rb.transform.rotation;
                if (w > 0f) rotations[i] = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity / w) * rotations[i];
            }

            List<KeyValuePair<Collision, GameObject>> began = Contacts(bodies, positions, approach);

            for (int i = 0; i < bodies.Count; i++)
            {
                bodies[i].transform.position = positions[i];
                bodies[i].transform.rotation = rotations[i];
            }
            // Only OnCollisionEnter is sent here, while Unity also sends OnCollisionStay and
            // OnCollisionExit.
            foreach (KeyValuePair<Collision, GameObject> e in began)
                if (Object.IsAlive(e.Value)) Host.SendToScripts(e.Value, "OnCollisionEnter", e.Key, typeof(Collision));
        }

        sealed class PairComparer : IEqualityComparer<(SphereCollider, BoxCollider)>
        {
            internal static readonly PairComparer Instance = new PairComparer();
            public bool Equals((SphereCollider, BoxCollider) a, (SphereCollider, BoxCollider) b) { return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2); }
            public int GetHashCode((SphereCollider, BoxCollider) p) { return p.Item1.GetInstanceID() * 31 + p.Item2.GetInstanceID(); }
        }

        static int Depth(Transform t)
        {
            int d = 0;
            for (Transform p = t.parent; !ReferenceEquals(p, null); p = p.parent) d++;
            return d;
        }

        /// <summary>Pushes each body's spheres out of the boxes (on its new pose) and turns its velocity into
        /// the box round by the box's bounciness; answers the collisions that began, for both objects.</summary>
        static List<KeyValuePair<Collision, GameObject>> Contacts(List<Rigidbody> bodies, Vector3[] positions, Vector3[] approach)
        {
            List<KeyValuePair<Collision, GameObject>> began = new List<KeyValuePair<Collision, GameObject>>();
            List<BoxShape> boxes = ActiveBoxes();
            HashSet<(SphereCollider, BoxCollider)> now = new HashSet<(SphereCollider, BoxCollider)>(PairComparer.Instance);
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody rb = bodies[i];
                Vector3 scale = rb.transform.lossyScale;
                float maxScale = Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
                // Only sphere colliders on the body's own object are tested, while Unity also
                // counts colliders on children that have no Rigidbody of their own as part of the
                // body.
                foreach (Component comp in rb.gameObject.components)
                {
                    SphereCollider sphere = comp as SphereCollider;
                    if (sphere == null || sphere.destroyed) continue;
                    Vector3 c = positions[i];
                    float r = sphere.radius * maxScale;
                    foreach (BoxShape shape in boxes)
                    {
                        BoxCollider box = shape.box;
                        if (box.gameObject == rb.gameObject) continue;
                        bool inside;
                        Vector3 insideNormal;
                        Vector3 p = shape.ClosestPoint(c, out inside, out insideNormal);
                        Vector3 n;
                        float push;
                        if (inside)
                        {
                            n = insideNormal;
                            push = r + (p - c).magnitude;
                        }
                        else
                        {
                            Vector3 d = c - p;
                            float dist = d.magnitude;
                            if (dist >= r) continue;
                            n = dist > 1e-6f ? d / dist : Vector3.up;
                            push = r - dist;
                        }
                        (SphereCollider, BoxCollider) pair = (sphere, box);
                        now.Add(pair);
                        positions[i] += n * push;
                        c += n * push;
                        float into = Vector3.Dot(rb.velocity, n);
                        // as Unity's Physics.bounceThreshold (2): a body that came in slower than that (at the start
                        // of the step, before this step's forces) comes to rest instead of bouncing
                        bool bounces = Vector3.Dot(approach[i], n) < -BounceThreshold;
                        // The bounce uses the box's bounciness alone and keeps the sliding part of
                        // the velocity, while Unity combines both colliders' materials (averaging
                        // by default) and applies friction.
                        if (into < 0f) rb.velocity -= n * into * (1f + (bounces ? box.Bounciness : 0f));
                        if (!touching.Contains(pair))
                        {
                            began.Add(new KeyValuePair<Collision, GameObject>(new Collision { collider = box }, rb.gameObject));
                            began.Add(new KeyValuePair<Collision, GameObject>(new Collision { collider = sphere }, box.gameObject));
                        }
                    }
                }
            }
            touching = now;
            return began;
        }
    }
}
