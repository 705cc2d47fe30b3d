// Stand-in for Unity's Physics: ray and sphere queries answered from the enabled colliders' world bounds (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        /// <summary>
        /// Stays at zero in this stub because CastAll never sets it. Unity fills it from the hit
        /// triangle for mesh collider hits.
        /// </summary>
        public Vector2 textureCoord { get; internal set; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> all = CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, true);
            int count = Math.Min(all.Count, results.Length);
            for (int i = 0; i < count; i++)
                results[i] = all[i];
            return count;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                Bounds b = c.bounds;
                // Tests against the collider's world AABB, so a point near the corner of a
                // sphere's or rotated box's bounds counts as touching. Unity tests the real shape
                // and would not.
                if ((Clamp(position, b.min, b.max) - position).sqrMagnitude <= radius * radius)
                    found.Add(c);
            }
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        }

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction query)
        {
            bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
                    continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0)
                    continue;
                if (c.isTrigger && !hitTriggers)
                    continue;
                yield return c;
            }
        }

        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            List<RaycastHit> all = CastAll(origin, direction, radius, maxDistance, layerMask, query, false);
            hitInfo = all.Count > 0 ? all[0] : new RaycastHit();
            return all.Count > 0;
        }

        // Sweeps a sphere (radius 0 = ray) against each candidate's world AABB, nearest first.
        // Colliders the sweep starts inside are left out, as Unity does, unless keepStartOverlaps
        // (the *All/NonAlloc forms), where they come first with distance 0, point zero and normal -direction.
        static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query, bool keepStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-8f)
                return hits;
            Vector3 dir = direction / length;
            foreach (Collider c in Candidates(layerMask, query))
            {
                Bounds b = c.bounds;
                // Growing the box by the radius on each axis sweeps a cube rather than a sphere.
                // Near edges and corners, hits come earlier, or come where Unity would report
                // none.
                Vector3 min = b.min - new Vector3(radius, radius, radius);
                Vector3 max = b.max + new Vector3(radius, radius, radius);
                float tEnter;
                int axis;
                bool inside;
                if (!Slab(origin, dir, min, max, out tEnter, out axis, out inside))
                    continue;
                RaycastHit hit = new RaycastHit();
                hit.m_Collider = c;
                if (inside)
                {
                    if (!keepStartOverlaps)
                        continue;
                    hit.distance = 0f;
                    hit.point = Vector3.zero;
                    hit.normal = -dir;
                    hits.Add(hit);
                    continue;
                }
                if (tEnter > maxDistance)
                    continue;
                // The normal is the face of the grown AABB that the ray entered, always an
                // axis-aligned unit vector. Unity gives the true surface normal, for example a
                // radial one on a sphere collider.
                float side = Axis(dir, axis) > 0f ? -1f : 1f;
                Vector3 normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
                Vector3 at = origin + dir * tEnter;
                hit.distance = tEnter;
                hit.normal = normal;
                hit.point = radius > 0f ? Clamp(at, b.min, b.max) : at;
                hits.Add(hit);
            }
            hits.Sort((a, b2) => a.distance.CompareTo(b2.distance));
            return hits;
        }

        static bool Slab(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float tEnter, out int enterAxis, out bool inside)
        {
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            enterAxis = 0;
            inside = false;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(origin, i), d = Axis(dir, i), lo = Axis(min, i), hi = Axis(max, i);
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tEnter) { tEnter = t1; enterAxis = i; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit)
                    return false;
            }
            if (tExit < 0f)
                return false;
            if (tEnter < 0f)
                inside = true;
            return true;
        }

        static float Axis(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Math.Min(Math.Max(p.x, min.x), max.x), Math.Min(Math.Max(p.y, min.y), max.y), Math.Min(Math.Max(p.z, min.z), max.z));
        }
    }
}
