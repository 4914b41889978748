// Stand-in for Unity's physics, plain: Rigidbody integration (gravity, drag, forces in the four ForceModes,
// velocity, angular velocity), SphereCollider-on-body against BoxCollider contacts with OnCollisionEnter and
// a bounce by the box's bounciness, and Physics.Raycast against BoxColliders. Written from Unity's documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;

        public PhysicMaterial() { name = string.Empty; }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool isTrigger;
        PhysicMaterial m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public PhysicMaterial sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        /// <summary>The collider's material (made on first use when none is set).</summary>
        public PhysicMaterial material
        {
            get
            {
                if (m_Material == null) m_Material = new PhysicMaterial("Default (Instance)");
                return m_Material;
            }
            set { m_Material = value; }
        }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal float Bounciness { get { return m_Material == null ? 0f : m_Material.bounciness; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center = Vector3.zero;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>Closest point of the box to p (world), and whether p is inside; uses the box's full world transform.</summary>
        internal Vector3 ClosestPoint(Vector3 p, out bool inside, out Vector3 insideNormal)
        {
            Vector3 local = transform.InverseTransformPoint(p) - center;
            Vector3 h = size * 0.5f;
            Vector3 c = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            inside = c == local;
            insideNormal = Vector3.zero;
            if (inside)
            {
                // push out through the nearest face, measured in world units
                Vector3 s = transform.lossyScale;
                float dx = (h.x - Math.Abs(local.x)) * Math.Abs(s.x);
                float dy = (h.y - Math.Abs(local.y)) * Math.Abs(s.y);
                float dz = (h.z - Math.Abs(local.z)) * Math.Abs(s.z);
                Vector3 axis;
                if (dx <= dy && dx <= dz) { c.x = local.x >= 0 ? h.x : -h.x; axis = new Vector3(local.x >= 0 ? 1 : -1, 0, 0); }
                else if (dy <= dz) { c.y = local.y >= 0 ? h.y : -h.y; axis = new Vector3(0, local.y >= 0 ? 1 : -1, 0); }
                else { c.z = local.z >= 0 ? h.z : -h.z; axis = new Vector3(0, 0, local.z >= 0 ? 1 : -1); }
                insideNormal = transform.TransformDirection(axis).normalized;
            }
            return transform.TransformPoint(c + center);
        }

        /// <summary>Ray against the box in its local space (slab test); distance in world units.</summary>
        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            Vector3 h = size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axisHit = -1;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { h.x, h.y, h.z };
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
                if (t1 > tMin) { tMin = t1; axisHit = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMax < 0) return false;
            float t = tMin >= 0 ? tMin : 0f;
            if (t > maxDistance) return false;
            Vector3 localPoint = o + d * t;
            Vector3 n = Vector3.zero;
            if (axisHit == 0) n.x = -Math.Sign(dd[0]);
            if (axisHit == 1) n.y = -Math.Sign(dd[1]);
            if (axisHit == 2) n.z = -Math.Sign(dd[2]);
            hit.point = transform.TransformPoint(localPoint + center);
            hit.normal = transform.TransformDirection(n).normalized;
            hit.distance = (hit.point - ray.origin).magnitude;
            hit.collider = this;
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
        public bool useGravity = true;
        public bool isKinematic;
        public float maxAngularVelocity = 7f;
        [NonSerialized] internal Vector3 pendingVelocity;
        [NonSerialized] internal Vector3 pendingAngular;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            pendingVelocity += Change(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

        /// <summary>Inertia is taken as the mass (a unit inertia tensor scaled by mass).</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            pendingAngular += Change(torque, mode);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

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
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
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
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static HashSet<KeyValuePair<SphereCollider, BoxCollider>> touching = new HashSet<KeyValuePair<SphereCollider, BoxCollider>>();

        internal static void ResetState() { touching.Clear(); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        /// <summary>The nearest BoxCollider hit along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (BoxCollider box in Colliders<BoxCollider>())
            {
                RaycastHit h;
                if (box.Raycast(ray, maxDistance, out h) && (!any || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    any = true;
                }
            }
            return any;
        }

        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }

        static List<T> Colliders<T>() where T : Collider
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Host.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    T col = c as T;
                    if (col != null && !col.destroyed && col.enabled && !col.isTrigger) list.Add(col);
                }
            }
            return list;
        }

        /// <summary>One physics step: integrate every non-kinematic body, then sphere-box contacts.</summary>
        internal static void Step(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Rigidbody rb = c as Rigidbody;
                    if (rb != null && !rb.destroyed) bodies.Add(rb);
                }
            }
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic)
                {
                    rb.pendingVelocity = Vector3.zero;
                    rb.pendingAngular = Vector3.zero;
                    continue;
                }
                rb.velocity += rb.pendingVelocity;
                rb.angularVelocity += rb.pendingAngular;
                rb.pendingVelocity = Vector3.zero;
                rb.pendingAngular = Vector3.zero;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= 1f / (1f + rb.drag * dt);
                rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
                float w = rb.angularVelocity.magnitude;
                if (w > rb.maxAngularVelocity) { rb.angularVelocity *= rb.maxAngularVelocity / w; w = rb.maxAngularVelocity; }
                rb.transform.position = rb.transform.position + rb.velocity * dt;
                if (w > 0f)
                    rb.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity / w) * rb.transform.rotation;
            }
            Contacts(bodies);
        }

        static void Contacts(List<Rigidbody> bodies)
        {
            List<BoxCollider> boxes = Colliders<BoxCollider>();
            HashSet<KeyValuePair<SphereCollider, BoxCollider>> now = new HashSet<KeyValuePair<SphereCollider, BoxCollider>>();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic || rb.destroyed) continue;
                foreach (SphereCollider sphere in rb.gameObject.GetComponents<SphereCollider>())
                {
                    if (!sphere.enabled || sphere.isTrigger) continue;
                    foreach (BoxCollider box in boxes)
                    {
                        if (box.destroyed || box.gameObject == rb.gameObject || !box.gameObject.activeInHierarchy) continue;
                        if (rb.destroyed || !rb.gameObject.activeInHierarchy) break;
                        Vector3 c = sphere.WorldCenter;
                        float r = sphere.WorldRadius;
                        bool inside;
                        Vector3 insideNormal;
                        Vector3 p = box.ClosestPoint(c, out inside, out insideNormal);
                        Vector3 n;
                        float depth;
                        if (inside)
                        {
                            n = insideNormal;
                            depth = r + (p - c).magnitude;
                        }
                        else
                        {
                            Vector3 d = c - p;
                            float dist = d.magnitude;
                            if (dist >= r) continue;
                            n = dist > 1e-6f ? d / dist : Vector3.up;
                            depth = r - dist;
                        }
                        KeyValuePair<SphereCollider, BoxCollider> pair = new KeyValuePair<SphereCollider, BoxCollider>(sphere, box);
                        now.Add(pair);
                        // resolve: out of the box, velocity into the box reversed and scaled by its bounciness
                        rb.transform.position = rb.transform.position + n * depth;
                        Vector3 relative = rb.velocity;
                        float into = Vector3.Dot(rb.velocity, n);
                        if (into < 0f) rb.velocity -= n * into * (1f + box.Bounciness);
                        if (!touching.Contains(pair))
                        {
                            ContactPoint cp = new ContactPoint { point = p, normal = n, thisCollider = sphere, otherCollider = box };
                            Collision forSphere = new Collision { collider = box, rigidbody = box.attachedRigidbody, relativeVelocity = relative, contacts = new[] { cp } };
                            ContactPoint cp2 = new ContactPoint { point = p, normal = -n, thisCollider = box, otherCollider = sphere };
                            Collision forBox = new Collision { collider = sphere, rigidbody = rb, relativeVelocity = relative, contacts = new[] { cp2 } };
                            Host.SendToScripts(rb.gameObject, "OnCollisionEnter", forSphere, typeof(Collision));
                            if (!box.destroyed) Host.SendToScripts(box.gameObject, "OnCollisionEnter", forBox, typeof(Collision));
                        }
                    }
                }
            }
            touching = now;
        }
    }
}
