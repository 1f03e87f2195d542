// Stand-in for the Unity engine: the colliders (boxes for ray tests; nothing simulated).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The shape as a box in local space; false when it has none.
        internal virtual bool GetLocalBox(out Vector3 center, out Vector3 size) { center = size = Vector3.zero; return false; }

        // World axis-aligned box from the local box, the position and the scale of the transform chain.
        public Bounds bounds
        {
            get
            {
                Vector3 c, s;
                if (!GetLocalBox(out c, out s)) return new Bounds(transform.position, Vector3.zero);
                Vector3 scale = Vector3.one;
                for (Transform t = transform; t != null; t = t.parent) scale = Vector3.Scale(scale, t.localScale);
                s = Vector3.Scale(s, scale);
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(c, scale), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool GetLocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override bool GetLocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * radius * 2f; return true; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override bool GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = s = Vector3.zero;
            // With no mesh set, the one of the MeshFilter beside it.
            var mf = sharedMesh == null ? GetComponent<MeshFilter>() : null;
            Mesh mesh = sharedMesh ?? (mf != null ? mf.sharedMesh : null);
            if (mesh == null) return false;
            c = mesh.bounds.center; s = mesh.bounds.size;
            return true;
        }
    }
}
