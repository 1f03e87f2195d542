// Stand-in for the Unity engine: the mesh (geometry kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color32[] m_Colors = new Color32[0];
        int[] m_Triangles = new int[0];

        public Bounds bounds { get; private set; }

        public void SetVertices(List<Vector3> v) { m_Vertices = v.ToArray(); RecalculateBounds(); }
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) m_UV = v.ToArray(); }
        public void SetColors(List<Color32> c) { m_Colors = c.ToArray(); }
        public void SetTriangles(List<int> t, int submesh) { m_Triangles = t.ToArray(); }

        // Nothing is uploaded: the mesh stays as it is.
        public void UploadMeshData(bool markNoLongerReadable) { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Nothing is lit here, so there are no normals to keep.
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }
}
