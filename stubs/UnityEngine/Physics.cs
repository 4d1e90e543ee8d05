// Stand-in for the Unity engine API used by the game's scripts (colliders, rigidbodies, raycasts); not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Each collider has a world shape: a segment a-b swept by a radius (sphere, capsule) or an oriented box.
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual bool Capsule(out Vector3 a, out Vector3 b, out float r) { a = b = Vector3.zero; r = 0; return false; }
        internal virtual bool Box(out Vector3 c, out Quaternion q, out Vector3 e) { c = e = Vector3.zero; q = Quaternion.identity; return false; }

        internal float Radius(float r)
        {
            Vector3 s = transform.lossyScale;
            return r * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
        internal bool LocalBox(Vector3 center, Vector3 size, out Vector3 c, out Quaternion q, out Vector3 e)
        {
            c = transform.TransformPoint(center);
            q = transform.rotation;
            Vector3 h = Vector3.Scale(size * 0.5f, transform.lossyScale);
            e = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            return true;
        }
        internal Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.par) { Rigidbody r = t.go.GetComponent<Rigidbody>(); if (r != null) return r; }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override bool Box(out Vector3 c, out Quaternion q, out Vector3 e) { return LocalBox(center, size, out c, out q, out e); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override bool Capsule(out Vector3 a, out Vector3 b, out float r) { a = b = transform.TransformPoint(center); r = Radius(radius); return true; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override bool Capsule(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.fwd;
            float half = Math.Max(0f, height * 0.5f - radius);
            a = transform.TransformPoint(center - axis * half);
            b = transform.TransformPoint(center + axis * half);
            r = Radius(radius);
            return true;
        }
    }

    // Treated as the box of its mesh's bounds (a unit box when the object has no mesh).
    public class MeshCollider : Collider
    {
        public bool convex;
        internal override bool Box(out Vector3 c, out Quaternion q, out Vector3 e)
        {
            MeshFilter f = go.GetComponent<MeshFilter>();
            Bounds b = f != null && f.mesh != null ? f.mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            return LocalBox(b.center, b.size, out c, out q, out e);
        }
    }

    // A wheel is a suspension ray, not a solid: rays and overlaps pass it.
    public class WheelCollider : Collider { }

    /// <summary>
    /// Only Force and Impulse exist in this stub; Unity's ForceMode also has Acceleration and
    /// VelocityChange.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    // Moves its transform by velocity and gravity each step, unless kinematic.
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag;
        public bool useGravity = true, isKinematic;
        public CollisionDetectionMode collisionDetectionMode;
        /// <summary>
        /// This stub returns the transform's position, unlike Unity, which returns the world
        /// position of the body's center of mass and takes its centerOfMass offset into account.
        /// </summary>
        public Vector3 worldCenterOfMass { get { return transform.position; } }

        /// <summary>
        /// This stub changes velocity at once and scales a Force by Time.deltaTime, unlike Unity,
        /// which collects the force and applies it over the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force / mass * (mode == ForceMode.Impulse ? 1f : Time.deltaTime); }
        /// <summary>
        /// This stub divides torque by mass, unlike Unity, which uses the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += torque / mass * (mode == ForceMode.Impulse ? 1f : Time.deltaTime); }

        internal void Move(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            if (drag > 0) velocity *= Math.Max(0f, 1f - drag * dt);
            Transform t = transform;
            // This stub moves the position with no collision response, so solid bodies pass
            // through each other, unlike Unity, which pushes touching bodies apart.
            t.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0) t.rotation = Quaternion.AngleAxis(w * dt * Helpers.Rad2Deg, angularVelocity) * t.rotation;
        }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        /// <summary>
        /// This stub's gravity is fixed, unlike Unity's Physics.gravity, which scripts can set.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        const int DefaultRaycastLayers = ~(1 << 2);
        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static readonly HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();
        static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// This stub has no ignore flag, so an ignored pair stays ignored until Reset, unlike
        /// Unity, whose third argument can turn collision back on.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
            ignored.Add(new KeyValuePair<Collider, Collider>(collider2, collider1));
        }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
        }
        internal static void Reset()
        {
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            ignored.Clear();
            contacts.Clear();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
        }
        // The nearest enabled collider of an active object on a layer in the mask; a ray starting inside a collider passes it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            bool hit = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & 1 << c.go.layer) == 0) continue;
                Vector3 n;
                float t = RayHit(c, origin, d, out n);
                if (t < 0 || t > distance || hit && t >= hitInfo.distance) continue;
                hit = true;
                hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
            }
            return hit;
        }

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.objects)
                if (go.activeSelf) foreach (Component c in go.comps) if (c is Collider && ((Collider)c).enabled) list.Add((Collider)c);
            return list;
        }

        static float RayHit(Collider col, Vector3 o, Vector3 d, out Vector3 n)
        {
            Vector3 a, b, c, e;
            Quaternion q;
            float r;
            n = Vector3.zero;
            if (col.Capsule(out a, out b, out r))
            {
                float best = -1;
                foreach (Vector3 s in new[] { a, b })
                {
                    float t = RaySphere(o, d, s, r);
                    if (t >= 0 && (best < 0 || t < best)) { best = t; n = (o + d * t - s).normalized; }
                }
                float len = (b - a).magnitude;
                if (len > 1e-6f)
                {
                    Vector3 u = (b - a) / len, m = o - a;
                    Vector3 dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
                    float A = Vector3.Dot(dp, dp), B = 2 * Vector3.Dot(dp, mp), C = Vector3.Dot(mp, mp) - r * r, disc = B * B - 4 * A * C;
                    if (A > 1e-9f && disc >= 0 && C > 0)
                    {
                        float t = (-B - (float)Math.Sqrt(disc)) / (2 * A), s = Vector3.Dot(m + d * t, u);
                        if (t >= 0 && s >= 0 && s <= len && (best < 0 || t < best))
                        {
                            best = t;
                            n = (o + d * t - (a + u * s)).normalized;
                        }
                    }
                }
                return best;
            }
            if (!col.Box(out c, out q, out e)) return -1;
            Quaternion inv = Quaternion.Inverse(q);
            Vector3 lo = inv * (o - c), ld = inv * d;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0;
            float sign = 1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-9f) { if (Math.Abs(lo[i]) > e[i]) return -1; continue; }
                float t1 = (-e[i] - lo[i]) / ld[i], t2 = (e[i] - lo[i]) / ld[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = ld[i] > 0 ? -1 : 1; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            if (tmin < 0) return -1;
            n = q * new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            return tmin;
        }

        static float RaySphere(Vector3 o, Vector3 d, Vector3 center, float r)
        {
            Vector3 m = o - center;
            float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - r * r;
            if (c <= 0 || b > 0) return -1;
            float disc = b * b - c;
            return disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
        }

        // One physics step: bodies move, then new overlaps report OnTriggerEnter / OnCollisionEnter to both objects.
        internal static void Simulate(float dt)
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.activeSelf) foreach (Component c in go.comps.ToArray()) if (c is Rigidbody && !((Rigidbody)c).isKinematic) ((Rigidbody)c).Move(dt);
            List<Collider> cols = Colliders();
            Rigidbody[] bodies = cols.ConvertAll(c => c.body).ToArray();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null || ReferenceEquals(ra, rb)) continue;
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    KeyValuePair<Collider, Collider> key = new KeyValuePair<Collider, Collider>(a, b);
                    if (ignoredLayers[a.go.layer, b.go.layer] || ignored.Contains(key) || !Overlap(a, b)) continue;
                    now.Add(key);
                    if (!contacts.Contains(key)) entered.Add(key);
                }
            contacts = now;
            // This stub sends only OnTriggerEnter and OnCollisionEnter, unlike Unity, which also
            // sends the Stay and Exit messages as contacts go on and end.
            foreach (KeyValuePair<Collider, Collider> p in entered)
            {
                if (p.Key.isTrigger || p.Value.isTrigger)
                {
                    Engine.Send(p.Key.go, "OnTriggerEnter", p.Value, true, SendMessageOptions.DontRequireReceiver);
                    Engine.Send(p.Value.go, "OnTriggerEnter", p.Key, true, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    // This stub's Collision has only the other collider and its object, unlike
                    // Unity's, which also carries contact points, relative velocity and impulse.
                    Engine.Send(p.Key.go, "OnCollisionEnter", new Collision { collider = p.Value, gameObject = p.Value.go }, true, SendMessageOptions.DontRequireReceiver);
                    Engine.Send(p.Value.go, "OnCollisionEnter", new Collision { collider = p.Key, gameObject = p.Key.go }, true, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        static bool Overlap(Collider x, Collider y)
        {
            Vector3 a1, b1, a2, b2, c1, e1, c2, e2;
            Quaternion q1, q2;
            float r1, r2;
            bool s1 = x.Capsule(out a1, out b1, out r1), s2 = y.Capsule(out a2, out b2, out r2);
            if (s1 && s2) return SegmentDistance(a1, b1, a2, b2) <= r1 + r2;
            bool k1 = x.Box(out c1, out q1, out e1), k2 = y.Box(out c2, out q2, out e2);
            if (s1 && k2) return BoxTouches(c2, q2, e2, a1, b1, r1);
            if (k1 && s2) return BoxTouches(c1, q1, e1, a2, b2, r2);
            return k1 && k2 && BoxesOverlap(c1, q1, e1, c2, q2, e2);
        }

        static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s, t;
            if (a <= 1e-9f && e <= 1e-9f) return r.magnitude;
            if (a <= 1e-9f) { s = 0; t = Mathf.Clamp(f / e, 0, 1); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-9f) { t = 0; s = Mathf.Clamp(-c / a, 0, 1); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-9f ? Mathf.Clamp((b * f - c * e) / den, 0, 1) : 0;
                    t = (b * s + f) / e;
                    if (t < 0) { t = 0; s = Mathf.Clamp(-c / a, 0, 1); }
                    else if (t > 1) { t = 1; s = Mathf.Clamp((b - c) / a, 0, 1); }
                }
            }
            return (p1 + d1 * s - (p2 + d2 * t)).magnitude;
        }

        // Points along the segment against the box (exact for a sphere).
        static bool BoxTouches(Vector3 c, Quaternion q, Vector3 e, Vector3 a, Vector3 b, float r)
        {
            Quaternion inv = Quaternion.Inverse(q);
            int n = (a - b).sqrMagnitude < 1e-12f ? 0 : 8;
            for (int i = 0; i <= n; i++)
            {
                Vector3 p = inv * (Vector3.Lerp(a, b, n == 0 ? 0 : (float)i / n) - c);
                Vector3 k = new Vector3(Mathf.Clamp(p.x, -e.x, e.x), Mathf.Clamp(p.y, -e.y, e.y), Mathf.Clamp(p.z, -e.z, e.z));
                if ((p - k).sqrMagnitude <= r * r) return true;
            }
            return false;
        }

        // Separating axis test of two oriented boxes.
        static bool BoxesOverlap(Vector3 c1, Quaternion q1, Vector3 e1, Vector3 c2, Quaternion q2, Vector3 e2)
        {
            Vector3[] u = { q1 * Vector3.right, q1 * Vector3.up, q1 * Vector3.fwd }, v = { q2 * Vector3.right, q2 * Vector3.up, q2 * Vector3.fwd };
            List<Vector3> axes = new List<Vector3>(u);
            axes.AddRange(v);
            foreach (Vector3 x in u) foreach (Vector3 y in v) { Vector3 z = Vector3.Cross(x, y); if (z.sqrMagnitude > 1e-8f) axes.Add(z.normalized); }
            Vector3 d = c2 - c1;
            foreach (Vector3 l in axes)
            {
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++) { ra += e1[i] * Math.Abs(Vector3.Dot(u[i], l)); rb += e2[i] * Math.Abs(Vector3.Dot(v[i], l)); }
                if (Math.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
            }
            return true;
        }
    }
}
