// Stand-in for the Unity engine: ray casts against the collider boxes in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const int kIgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            var hits = RaycastAll(ray);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        // Nearest first.
        public static RaycastHit[] RaycastAll(Ray ray) { return Cast(ray.origin, ray.direction, Vector3.zero); }

        // The capsule swept as the box around it.
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction)
        {
            Vector3 half = point2 - point1;
            half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z)) * 0.5f + Vector3.one * radius;
            return Cast((point1 + point2) * 0.5f, direction.normalized, half);
        }

        static RaycastHit[] Cast(Vector3 origin, Vector3 dir, Vector3 grow)
        {
            var hits = new List<RaycastHit>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                var c = (Collider)o;
                if (!c.enabled || !c.gameObject.activeInHierarchy || c.gameObject.layer == kIgnoreRaycastLayer) continue;
                Bounds b = c.bounds;
                float dist;
                if (HitBox(origin, dir, b.min - grow, b.max + grow, out dist))
                {
                    Vector3 p = origin + dir * dist, size = b.size;
                    var uv = new Vector2(size.x > 0f ? Mathf.Clamp01((p.x - b.min.x) / size.x) : 0f, size.y > 0f ? Mathf.Clamp01((p.y - b.min.y) / size.y) : 0f);
                    hits.Add(new RaycastHit { collider = c, distance = dist, point = p, textureCoord = uv });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Slab test; the distance is 0 when the origin is inside.
        static bool HitBox(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float dist)
        {
            float near = 0f, far = float.PositiveInfinity;
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
                // (a collider at NaN, as a position the engine would have refused, is met by no ray)
                if (!(near <= far)) return false;
            }
            dist = near;
            return true;
        }
    }
}
