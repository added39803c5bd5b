// Stand-in for the Unity engine: colliders and Physics raycasts against their real geometry
// (boxes and mesh triangles). No rigid-body simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Shape that rays can hit.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The Rigidbody on this object or its nearest ancestor holding one (a compound collider's body); null when none.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    foreach (Component c in t.gameObject.m_lstComponents)
                    {
                        if (c is Rigidbody) return (Rigidbody)c;
                    }
                }
                return null;
            }
        }

        /// <summary>World-space box around the shape.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>Nearest hit of the ray on this collider within maxDistance.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            Vector3 n;
            if (!enabled || !IntersectWorld(ray, out d, out n) || d > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(d), n, d);
            return true;
        }

        /// <summary>Ray test in world space: distance along the ray and the surface normal.</summary>
        internal virtual bool IntersectWorld(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>Runs a local-space test for ray and brings the hit back to world space.</summary>
        internal bool IntersectLocal(Ray ray, Func<Vector3, Vector3, Vector3Hit> localTest, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Matrix4x4 l2w = transform.localToWorldMatrix;
            Matrix4x4 w2l = l2w.inverse;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin);
            Vector3 dir = w2l.MultiplyVector(ray.direction);
            Vector3Hit hit = localTest(o, dir);
            if (!hit.m_bHit) return false;
            Vector3 worldPoint = l2w.MultiplyPoint3x4(o + dir * hit.m_fT);
            distance = Vector3.Distance(ray.origin, worldPoint);
            normal = w2l.transpose.MultiplyVector(hit.m_vNormal).normalized;
            return true;
        }

        internal struct Vector3Hit
        {
            public bool m_bHit;
            public float m_fT;
            public Vector3 m_vNormal;
        }
    }

    /// <summary>A body the colliders under it belong to; nothing is simulated (only mouse messages go to its object).</summary>
    public class Rigidbody : Component
    {
    }

    /// <summary>A box given by center and size in local space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds { get { return Physics.TransformBounds(new Bounds(center, size), transform.localToWorldMatrix); } }

        internal override bool IntersectWorld(Ray ray, out float distance, out Vector3 normal)
        {
            Bounds b = new Bounds(center, size);
            return IntersectLocal(ray, (o, d) =>
            {
                Vector3Hit h = new Vector3Hit();
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                int axis = -1;
                float sign = 0f;
                Vector3 lo = b.min, hi = b.max;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(d[i]) < 1E-12f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) return h;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    float s = -1f;
                    if (t1 > t2)
                    {
                        float tmp = t1;
                        t1 = t2;
                        t2 = tmp;
                        s = 1f;
                    }
                    if (t1 > tMin)
                    {
                        tMin = t1;
                        axis = i;
                        sign = s;
                    }
                    tMax = Mathf.Min(tMax, t2);
                    if (tMin > tMax) return h;
                }
                // Unity reports no hit for rays that start inside a collider.
                if (tMin < 0f || axis < 0) return h;
                h.m_bHit = true;
                h.m_fT = tMin;
                Vector3 n = Vector3.zero;
                n[axis] = sign;
                h.m_vNormal = n;
                return h;
            }, out distance, out normal);
        }
    }

    /// <summary>Collides with the triangles of a mesh.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        public override Bounds bounds
        {
            get { return sharedMesh == null ? base.bounds : Physics.TransformBounds(sharedMesh.bounds, transform.localToWorldMatrix); }
        }

        internal override bool IntersectWorld(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] tris = sharedMesh.triangles;
            return IntersectLocal(ray, (o, d) =>
            {
                Vector3Hit best = new Vector3Hit();
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                    float t;
                    if (Physics.RayTriangle(o, d, a, b, c, out t) && (!best.m_bHit || t < best.m_fT))
                    {
                        best.m_bHit = true;
                        best.m_fT = t;
                        best.m_vNormal = Vector3.Cross(b - a, c - a).normalized;
                    }
                }
                return best;
            }, out distance, out normal);
        }
    }

    /// <summary>An upright capsule that moves by Move, stopped by the scene's colliders along its centre line.</summary>
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public float skinWidth { get; set; } = 0.08f;
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Moves by motion as far as the colliders let it. Sideways, rays at the step height, the middle and the head
        /// stop it radius short of a wall, and it slides along the wall with the rest (Sides). Down, a ray from the
        /// centre stands its bottom on the ground (Below: isGrounded); up, one stops its top under a ceiling (Above).
        /// Colliders of layers set to ignore its layer (Physics.IgnoreLayerCollision) are passed through.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            float fHalf = Mathf.Max(height * 0.5f, radius);
            Vector3 side = new Vector3(motion.x, 0f, motion.z);
            for (int nTry = 0; nTry < 2 && side.sqrMagnitude > 1E-12f; nTry++)
            {
                Vector3 c = transform.position + center;
                float fLen = side.magnitude;
                Vector3 dir = side / fLen;
                RaycastHit nearest = new RaycastHit();
                foreach (float fHeight in new[] { -fHalf + Mathf.Min(stepOffset, fHalf), 0f, fHalf - radius })
                {
                    RaycastHit hit;
                    if (Physics.CastFor(this, new Ray(c + Vector3.up * fHeight, dir), fLen + radius, out hit)
                        && (nearest.collider == null || hit.distance < nearest.distance))
                    {
                        nearest = hit;
                    }
                }
                if (nearest.collider == null)
                {
                    transform.position += side;
                    break;
                }
                flags |= CollisionFlags.Sides;
                Vector3 reach = dir * Mathf.Max(0f, nearest.distance - radius);
                transform.position += reach;
                Vector3 n = new Vector3(nearest.normal.x, 0f, nearest.normal.z).normalized;
                side -= reach;
                side -= n * Vector3.Dot(side, n);
            }
            if (motion.y != 0f)
            {
                Vector3 c = transform.position + center;
                Vector3 dir = motion.y < 0f ? Vector3.down : Vector3.up;
                float fDist = Mathf.Abs(motion.y);
                RaycastHit hit;
                if (Physics.CastFor(this, new Ray(c, dir), fHalf + fDist + skinWidth, out hit))
                {
                    fDist = Mathf.Min(fDist, Mathf.Max(0f, hit.distance - fHalf));
                    flags |= motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                }
                transform.position += dir * fDist;
            }
            isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>Where a ray hit a collider.</summary>
    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
    }

    /// <summary>Ray queries against the scene's colliders.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        private static readonly bool[,] s_abIgnore = new bool[32, 32];

        /// <summary>Every hit of the ray on active, enabled colliders of the layers in layerMask, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object o in Engine.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (!c.enabled) continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float d;
                Vector3 n;
                if (c.IntersectWorld(ray, out d, out n) && d <= maxDistance)
                {
                    hits.Add(new RaycastHit(c, ray.GetPoint(d), n, d));
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Nearest hit of the ray; false when nothing is hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }

        /// <summary>Nearest hit of the ray on a collider that self collides with (its own layer not ignored against it).</summary>
        internal static bool CastFor(Collider self, Ray ray, float maxDistance, out RaycastHit hitInfo)
        {
            foreach (RaycastHit hit in RaycastAll(ray, maxDistance, ~0))
            {
                if (hit.collider != self && !s_abIgnore[self.gameObject.layer, hit.collider.gameObject.layer])
                {
                    hitInfo = hit;
                    return true;
                }
            }
            hitInfo = new RaycastHit();
            return false;
        }

        /// <summary>Collisions between the two layers are ignored by CharacterController.Move.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return;
            s_abIgnore[layer1, layer2] = ignore;
            s_abIgnore[layer2, layer1] = ignore;
        }

        /// <summary>Möller–Trumbore ray/triangle test, front faces only (Unity's default); t along dir.</summary>
        internal static bool RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t)
        {
            t = 0f;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            // det > 0: the ray meets the front face (clockwise winding, as Unity's).
            if (det < 1E-12f) return false;
            float inv = 1f / det;
            Vector3 s = o - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f) return false;
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(d, q) * inv;
            if (v < 0f || u + v > 1f) return false;
            t = Vector3.Dot(e2, q) * inv;
            return t >= 0f;
        }

        /// <summary>The world box around a local box transformed by m.</summary>
        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 lo = local.min, hi = local.max;
            Bounds result = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 p = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
                result.Encapsulate(m.MultiplyPoint3x4(p));
            }
            return result;
        }
    }
}
