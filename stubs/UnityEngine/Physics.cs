// Stand-in for Unity's Physics queries: rays, sphere casts and line casts against the BoxColliders
// of active GameObjects whose layer is in the mask. A box is axis-aligned in world space:
// transform.position + center, size times the lossy scale; the rotation is ignored. As in Unity a
// cast does not hit a box it starts inside.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal void WorldBox(float grow, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            Vector3 c = t.position + Vector3.Scale(center, t.lossyScale);
            // For a sphere cast the box grows by the radius on every axis, a square-cornered
            // bound. Near edges and corners it reports contact sooner and farther out than Unity's
            // exact sphere-against-box test.
            Vector3 half = Vector3.Scale(size, s) * 0.5f + new Vector3(grow, grow, grow);
            min = c - half;
            max = c + half;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        // The hit point is the point of the box nearest the sphere's centre at contact.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, Math.Max(0f, radius), direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = end - start;
            return Cast(start, 0f, d, out hitInfo, d.magnitude, layerMask);
        }

        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f || maxDistance < 0f) return false;
            bool found = false;
            foreach (GameObject g in GameObject.scene)
            {
                if ((layerMask & (1 << g.layer)) == 0 || !g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    BoxCollider box = c as BoxCollider;
                    if (box == null || !box.enabled) continue;
                    Vector3 min, max;
                    box.WorldBox(radius, out min, out max);
                    float t;
                    Vector3 normal;
                    if (!RayBox(origin, dir, min, max, out t, out normal) || t > maxDistance) continue;
                    if (found && t >= hitInfo.distance) continue;
                    found = true;
                    Vector3 p = origin + dir * t;
                    if (radius > 0f)
                    {
                        Vector3 bmin, bmax;
                        box.WorldBox(0f, out bmin, out bmax);
                        p = new Vector3(Mathf.Clamp(p.x, bmin.x, bmax.x), Mathf.Clamp(p.y, bmin.y, bmax.y), Mathf.Clamp(p.z, bmin.z, bmax.z));
                    }
                    hitInfo = new RaycastHit { point = p, normal = normal, distance = t, collider = box };
                }
            }
            return found;
        }

        // Slab test; only entries at t >= 0 count (a ray starting inside the box misses it).
        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out Vector3 normal)
        {
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Math.Abs(da) < 1e-12f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            return tEnter >= 0f;
        }
    }
}
