// Stand-in for the Unity engine: the renderers (state only; nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        int m_InstancedBy;

        public bool enabled { get; set; } = true;
        // Seen by a camera: its box lies in an enabled camera's view (the game hurries what walks out of sight).
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy && Camera.Sees(bounds); } }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_InstancedBy = 0; } }

        // Reading gives this renderer its own copy of the shared material, once.
        public Material material
        {
            get
            {
                if (m_Material != null && m_InstancedBy != GetInstanceID())
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_InstancedBy = GetInstanceID();
                }
                return m_Material;
            }
            set { m_Material = value; m_InstancedBy = GetInstanceID(); }
        }

        // The mesh's box moved to the world by the transform position and scale.
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds();
                Vector3 s = Vector3.one;
                for (Transform t = transform; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
                Vector3 size = Vector3.Scale(local.size, s);
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(local.center, s), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public bool useLightProbes { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
    }
}
