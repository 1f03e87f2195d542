// Stand-in for the Unity engine: ray casts against the collider boxes in the scene, and the trigger messages of overlapping boxes.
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

        // The trigger pairs that overlapped at the last step: a collider of a rigid body's object and a trigger (either one a trigger).
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        // After the physics step: OnTriggerEnter / OnTriggerExit (with the other collider) to both objects of a pair whose boxes began / ceased to overlap.
        internal static void SendTriggers()
        {
            var now = new HashSet<(Collider, Collider)>();
            Rigidbody.s_All.RemoveAll(r => r == null);
            var bodies = Rigidbody.s_All.FindAll(r => r.gameObject.activeInHierarchy);
            var all = bodies.Count == 0 ? new Collider[0] : Object.FindObjectsOfType<Collider>();
            foreach (var body in bodies)
                foreach (var a in body.GetComponents<Collider>())
                {
                    if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
                    foreach (var b in all)
                        if (b != a && b.gameObject != a.gameObject && (a.isTrigger || b.isTrigger) && b.enabled && b.gameObject.activeInHierarchy && Overlap(a.bounds, b.bounds)) now.Add((a, b));
                }
            foreach (var pair in now)
                if (s_Touching.Add(pair)) Send(pair, "OnTriggerEnter");
            foreach (var pair in new List<(Collider, Collider)>(s_Touching))
                if (!now.Contains(pair)) { s_Touching.Remove(pair); Send(pair, "OnTriggerExit"); }
        }

        static void Send((Collider, Collider) pair, string message)
        {
            if (pair.Item1 != null && pair.Item2 != null) pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            if (pair.Item1 != null && pair.Item2 != null) pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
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
